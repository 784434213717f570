// Host stand-in (not the real host): the Autodesk.AutoCAD.Internal API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.AutoCAD.Internal
{
    public static class AcadTaskDialogs
    {
        public static string Source() { throw new NotImplementedException("AcadTaskDialogs.Source"); }
        public static string AcDxWizardQuitWizard { get { throw new NotImplementedException("AcadTaskDialogs.AcDxWizardQuitWizard"); } }
        public static string AcDxWizardUnsavedDrawing { get { throw new NotImplementedException("AcadTaskDialogs.AcDxWizardUnsavedDrawing"); } }
        public static int AcDxWizardUnsavedDrawing_SaveDrawingButon { get { throw new NotImplementedException("AcadTaskDialogs.AcDxWizardUnsavedDrawing_SaveDrawingButon"); } }
        public static string AcDxWizardDataExtractionFilesNotFound { get { throw new NotImplementedException("AcadTaskDialogs.AcDxWizardDataExtractionFilesNotFound"); } }
        public static string AcDxWizardRemoveDrawings { get { throw new NotImplementedException("AcadTaskDialogs.AcDxWizardRemoveDrawings"); } }
        public static string AcDxWizardRemoveFolder { get { throw new NotImplementedException("AcadTaskDialogs.AcDxWizardRemoveFolder"); } }
        public static string AcDxWizardRemoveDrawing { get { throw new NotImplementedException("AcadTaskDialogs.AcDxWizardRemoveDrawing"); } }
        public static void ShowInvalidNameEmptyNameTD(string title, string name, IntPtr owner) { throw new NotImplementedException("AcadTaskDialogs.ShowInvalidNameEmptyNameTD"); }
        public static void ShowInvalidNameUnsupportedCharactersTD(string title, string name, IntPtr owner) { throw new NotImplementedException("AcadTaskDialogs.ShowInvalidNameUnsupportedCharactersTD"); }
        public static void ShowDuplicateNameErrorTD(string title, string name, IntPtr owner) { throw new NotImplementedException("AcadTaskDialogs.ShowDuplicateNameErrorTD"); }
    }

    public static class AcSmUtils
    {
        public static void GetDrawingsFromSheetSet(string sheetSetFile, Hashtable drawings) { throw new NotImplementedException("AcSmUtils.GetDrawingsFromSheetSet"); }
    }

    public static class DebugUtil
    {
        public static void Assert(bool condition) { throw new NotImplementedException("DebugUtil.Assert"); }
        public static void Assert(bool condition, string message) { throw new NotImplementedException("DebugUtil.Assert"); }
        public static void Assert(bool condition, string message, string detail) { throw new NotImplementedException("DebugUtil.Assert"); }
        public static bool Verify(bool condition) { throw new NotImplementedException("DebugUtil.Verify"); }
    }

    public class TableStylePreview : System.Windows.Forms.Control
    {
        public TableStylePreview() { throw new NotImplementedException("TableStylePreview..ctor"); }
        public int NumColumns { get { throw new NotImplementedException("TableStylePreview.NumColumns"); } set { throw new NotImplementedException("TableStylePreview.NumColumns"); } }
        public int NumRows { get { throw new NotImplementedException("TableStylePreview.NumRows"); } set { throw new NotImplementedException("TableStylePreview.NumRows"); } }
        public string TitleText { get { throw new NotImplementedException("TableStylePreview.TitleText"); } set { throw new NotImplementedException("TableStylePreview.TitleText"); } }
        public string HeaderText { get { throw new NotImplementedException("TableStylePreview.HeaderText"); } set { throw new NotImplementedException("TableStylePreview.HeaderText"); } }
        public string DataText { get { throw new NotImplementedException("TableStylePreview.DataText"); } set { throw new NotImplementedException("TableStylePreview.DataText"); } }
        public ObjectId TableStyle { get { throw new NotImplementedException("TableStylePreview.TableStyle"); } set { throw new NotImplementedException("TableStylePreview.TableStyle"); } }
        public Table Table { get { throw new NotImplementedException("TableStylePreview.Table"); } }
        public void InitializeTable() { throw new NotImplementedException("TableStylePreview.InitializeTable"); }
        public void ShowTablePreview(bool show) { throw new NotImplementedException("TableStylePreview.ShowTablePreview"); }
        public void EnablePreview(bool enable) { throw new NotImplementedException("TableStylePreview.EnablePreview"); }
    }

    public enum UndoBoundaryEnum
    {
        Front, Back
    }

    public static class Utils
    {
        public static void WriteUndoBoundary(Database db, UndoBoundaryEnum boundary, string commandName) { throw new NotImplementedException("Utils.WriteUndoBoundary"); }
        public static void EnableFloatingWindows(bool enable) { throw new NotImplementedException("Utils.EnableFloatingWindows"); }
        public static Point2d GetTextExtents(ObjectId textStyleId, string text, double height) { throw new NotImplementedException("Utils.GetTextExtents"); }
        public static bool AreFilesSame(string file1, string file2) { throw new NotImplementedException("Utils.AreFilesSame"); }
        public static void InvokeTableStyleDialog() { throw new NotImplementedException("Utils.InvokeTableStyleDialog"); }
        public static DialogResult InvokeDataTypeDialog(DataType dataType, UnitType unitType, string format, object arg4, int arg5, Form owner, string title, string helpTopic, out DataType newDataType, out UnitType newUnitType, out string newFormat) { throw new NotImplementedException("Utils.InvokeDataTypeDialog"); }
        public static DialogResult InvokeDataLinkManagerDialog(Database db, int flags, Form owner, ref ObjectId dataLinkId) { throw new NotImplementedException("Utils.InvokeDataLinkManagerDialog"); }
    }

}
