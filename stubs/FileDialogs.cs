// Host stand-in (not the real host): the Autodesk.AutoCAD.Windows API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.AutoCAD.Windows
{
    public class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags
        {
            AllowMultiple = 1, NoReadOnlyReturn = 2, DoNotTransferRemoteFiles = 4, DefaultIsFolder = 8, ForceFileSystem = 16, NoShortcutTranslation = 32, NoUrls = 64, NoDereferenceLinks = 128
        }
        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialog.OpenFileDialogFlags flags) { throw new NotImplementedException("OpenFileDialog..ctor"); }
        public DialogResult ShowDialog() { throw new NotImplementedException("OpenFileDialog.ShowDialog"); }
        public string Filename { get { throw new NotImplementedException("OpenFileDialog.Filename"); } }
        public string[] GetFilenames() { throw new NotImplementedException("OpenFileDialog.GetFilenames"); }
    }

    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags
        {
            NoUrls = 1, NoDereferenceLinks = 2, OverwritePrompt = 4, DoNotTransferRemoteFiles = 8, NoFtpSites = 16, NoReadOnlyReturn = 32, ShowPreview = 64, ForceFileSystem = 128, NoShortcutTranslation = 256, NoTestFileCreate = 512
        }
        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialog.SaveFileDialogFlags flags) { throw new NotImplementedException("SaveFileDialog..ctor"); }
        public DialogResult ShowDialog() { throw new NotImplementedException("SaveFileDialog.ShowDialog"); }
        public string Filename { get { throw new NotImplementedException("SaveFileDialog.Filename"); } }
    }

    public static class Visuals
    {
        public static Icon ApplicationIcon { get { throw new NotImplementedException("Visuals.ApplicationIcon"); } }
    }

    public class Window
    {
        public IntPtr Handle { get { throw new NotImplementedException("Window.Handle"); } }
    }
}
