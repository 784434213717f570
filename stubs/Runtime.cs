// Host stand-in (not the real host): the Autodesk.AutoCAD.Runtime API that the plug-in calls: the command and
// extension attributes the start reads, object classes and the host's errors.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public enum CommandFlags
    {
        NoBlockEditor
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : System.Attribute
    {
        /// <summary>
        /// Only the global name is kept in this stub; the group name, localized name id, flags and
        /// help topic are ignored, unlike AutoCAD, whose attribute exposes each of them as a
        /// property.
        /// </summary>
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags, string helpTopic) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    public enum ErrorStatus
    {
        UserBreak, NoDatabase, FileNotFound
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ExtensionApplicationAttribute : System.Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public class RXClass
    {
        internal RXClass(Type type) { Type = type; }
        internal Type Type { get; }
    }

    public class RXObject
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

        public static RXClass GetClass(Type type)
        {
            RXClass rxClass;
            if (!classes.TryGetValue(type, out rxClass))
                classes[type] = rxClass = new RXClass(type);
            return rxClass;
        }
    }
}
