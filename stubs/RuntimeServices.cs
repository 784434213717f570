// Host stand-in (not the real host): the Autodesk.AutoCAD.Runtime API that the plug-in calls. Members that no host issue has filled yet
// throw NotImplementedException naming themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal.Calculator;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Runtime
{
    public class DynamicLinker
    {
        public bool LoadModule(string fileName, bool printIt, bool asCmd) { throw new NotImplementedException("DynamicLinker.LoadModule"); }
    }

    public class LenientResourceManager : System.Resources.ResourceManager
    {
        public LenientResourceManager(Type resourceSource) { throw new NotImplementedException("LenientResourceManager..ctor"); }
    }

    public enum ReservedStringEnumType
    {
        Data
    }

    public class ServiceDictionary
    {
        public bool Contains(string serviceName) { throw new NotImplementedException("ServiceDictionary.Contains"); }
    }

    public static class SystemObjects
    {
        public static ServiceDictionary ServiceDictionary { get { throw new NotImplementedException("SystemObjects.ServiceDictionary"); } }
        public static DynamicLinker DynamicLinker { get { throw new NotImplementedException("SystemObjects.DynamicLinker"); } }
    }

    public static class Utilities
    {
        public static string GetReservedString(ReservedStringEnumType type, bool localized) { throw new NotImplementedException("Utilities.GetReservedString"); }
        public static string TranslateReservedString(string name) { throw new NotImplementedException("Utilities.TranslateReservedString"); }
    }
}
