// Host stand-in (not the real host): the Autodesk.AutoCAD.Runtime services that the plug-in calls: the service
// dictionary, the module loader, a lenient resource manager and the reserved strings of table cell styles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Loads host modules; the stand-in has none, its services are built in.</summary>
    public class DynamicLinker
    {
        internal DynamicLinker() { }

        /// <summary>No module is known to the stand-in: false, with a message when <paramref name="printIt"/>.</summary>
        public bool LoadModule(string fileName, bool printIt, bool asCmd)
        {
            if (printIt)
                Console.WriteLine("\nUnable to load " + fileName + ": the host stand-in has no loadable modules.");
            return false;
        }
    }

    /// <summary>A resource manager over the resources of a type, where a missing resource is null.</summary>
    public class LenientResourceManager : System.Resources.ResourceManager
    {
        public LenientResourceManager(Type resourceSource) : base(resourceSource) { }

        public override string GetString(string name, CultureInfo culture)
        {
            try { return base.GetString(name, culture); }
            catch (MissingManifestResourceException) { return null; }
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            try { return base.GetObject(name, culture); }
            catch (MissingManifestResourceException) { return null; }
        }
    }

    public enum ReservedStringEnumType
    {
        Data
    }

    /// <summary>The services the host has registered.</summary>
    public class ServiceDictionary
    {
        /// <summary>The stand-in's built-in services: data links and tables (stubs/DatabaseServices.cs).</summary>
        static readonly HashSet<string> services = new HashSet<string> { "AcadDataLink", "AcadAcTable" };

        internal ServiceDictionary() { }

        public bool Contains(string serviceName) { return services.Contains(serviceName); }
    }

    public static class SystemObjects
    {
        public static ServiceDictionary ServiceDictionary { get; } = new ServiceDictionary();
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public static class Utilities
    {
        /// <summary>The reserved name: the global one, e.g. the data cell style "_DATA", or its display name "Data".</summary>
        public static string GetReservedString(ReservedStringEnumType type, bool localized) { return localized ? type.ToString() : "_" + type.ToString().ToUpperInvariant(); }

        /// <summary>
        /// The display name of a name: the reserved cell styles' global names "_Title", "_Header", "_Data" (any case)
        /// show as "Title", "Header", "Data", the table's own "_Table" style is not shown (""), other names unchanged.
        /// </summary>
        public static string TranslateReservedString(string name)
        {
            foreach (string reserved in new[] { "Title", "Header", "Data", "Table" })
                if (string.Equals(name, "_" + reserved, StringComparison.OrdinalIgnoreCase))
                    return reserved == "Table" ? "" : reserved;
            return name;
        }
    }
}
