// Host stand-in (not the real host): the Autodesk.Windows API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.Windows
{
    public class ActiveTaskDialog
    {
        public void EnableButton(int buttonId, bool enable) { throw new NotImplementedException("ActiveTaskDialog.EnableButton"); }
    }

    public class TaskDialog
    {
        public TaskDialogCallback Callback { get { throw new NotImplementedException("TaskDialog.Callback"); } set { throw new NotImplementedException("TaskDialog.Callback"); } }
        public static TaskDialog CreateFromFile(string source, string name, Dictionary<string, string> symbols) { throw new NotImplementedException("TaskDialog.CreateFromFile"); }
        public int Show(IntPtr owner) { throw new NotImplementedException("TaskDialog.Show"); }
    }

    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    public class TaskDialogCallbackArgs
    {
        public TaskDialogNotification Notification { get { throw new NotImplementedException("TaskDialogCallbackArgs.Notification"); } }
        public bool VerificationFlagChecked { get { throw new NotImplementedException("TaskDialogCallbackArgs.VerificationFlagChecked"); } }
    }

    public enum TaskDialogNotification
    {
        VerificationClicked
    }

    public enum TaskDialogResult
    {
        Yes, No, Cancel
    }

}
