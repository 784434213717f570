/*
 * Looks up the plug-in's localized strings by name, through one ResourceManager built from the
 * resources bound to this class's type.
 */
using System.Resources;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// The plug-in's string table (LocalResources.resx).
    /// </summary>
    public static class LocalResources
    {
        static readonly ResourceManager resources = new ResourceManager(typeof(LocalResources));

        public static string GetString(string name) { return resources.GetString(name); }
    }
}
