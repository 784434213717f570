// Host stand-in (not the real host): the Autodesk.AutoCAD.DataExtraction API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.AutoCAD.DataExtraction
{
    public class BlockAttributePropertyDescriptor
    {
    }

    public class DxDrawingDataExtractor
    {
        public bool IsDrawingHaveSameUnits() { throw new NotImplementedException("DxDrawingDataExtractor.IsDrawingHaveSameUnits"); }
    }

    public class DxErrorEventArgs
    {
    }

    public delegate void DxErrorHandler(object sender, DxErrorEventArgs e);

    public class DxExtractionSettings : Autodesk.AutoCAD.DataExtraction.IDxExtractionSettings
    {
        public DxExtractionSettings() { throw new NotImplementedException("DxExtractionSettings..ctor"); }
        public static IDxExtractionSettings FromTemplate(Template template) { throw new NotImplementedException("DxExtractionSettings.FromTemplate"); }
        public static IDxExtractionSettings FromTemplate(Template template, bool flag) { throw new NotImplementedException("DxExtractionSettings.FromTemplate"); }
        public static IDxExtractionSettings FromFile(string fileName) { throw new NotImplementedException("DxExtractionSettings.FromFile"); }
        public static string Extension() { throw new NotImplementedException("DxExtractionSettings.Extension"); }
        public string Filename { get { throw new NotImplementedException("DxExtractionSettings.Filename"); } }
        public IDxOutputSettings OutputSettings { get { throw new NotImplementedException("DxExtractionSettings.OutputSettings"); } }
        public IDxDrawingDataExtractor DrawingDataExtractor { get { throw new NotImplementedException("DxExtractionSettings.DrawingDataExtractor"); } }
        public void Save(Stream stream) { throw new NotImplementedException("DxExtractionSettings.Save"); }
        public void CopyFrom(IDxExtractionSettings other) { throw new NotImplementedException("DxExtractionSettings.CopyFrom"); }
        public void AdjustFileReferencesPerNewDxeFileName(string newFileName) { throw new NotImplementedException("DxExtractionSettings.AdjustFileReferencesPerNewDxeFileName"); }
    }

    public class DxFileList
    {
        public IDxFileReference[] Files { get { throw new NotImplementedException("DxFileList.Files"); } }
        public IDxFolder[] Folders { get { throw new NotImplementedException("DxFileList.Folders"); } }
        public void AddFile(IDxFileReference file) { throw new NotImplementedException("DxFileList.AddFile"); }
        public void AddFolder(IDxFolder folder) { throw new NotImplementedException("DxFileList.AddFolder"); }
        public void RemoveFile(IDxFileReference file) { throw new NotImplementedException("DxFileList.RemoveFile"); }
        public void RemoveFolder(IDxFolder folder) { throw new NotImplementedException("DxFileList.RemoveFolder"); }
    }

    public class DxFileReference : Autodesk.AutoCAD.DataExtraction.IDxFileReference
    {
        public DxFileReference(string rootDirectory, string fileName) { throw new NotImplementedException("DxFileReference..ctor"); }
        public string Resolve(string rootDirectory) { throw new NotImplementedException("DxFileReference.Resolve"); }
    }

    public class DxFolder : Autodesk.AutoCAD.DataExtraction.IDxFolder
    {
        public DxFolder(IDxFileReference folder, string wildcardPattern, bool includeSubFolders, bool usingWildcard, bool liveFolder) { throw new NotImplementedException("DxFolder..ctor"); }
        public IDxFileReference Folder { get { throw new NotImplementedException("DxFolder.Folder"); } }
        public bool LiveFolder { get { throw new NotImplementedException("DxFolder.LiveFolder"); } }
        public bool UsingWildcard { get { throw new NotImplementedException("DxFolder.UsingWildcard"); } }
        public string WildcardPattern { get { throw new NotImplementedException("DxFolder.WildcardPattern"); } }
        public bool IncludeSubFolders { get { throw new NotImplementedException("DxFolder.IncludeSubFolders"); } }
        public List<IDxFileReference> SelectedFiles { get { throw new NotImplementedException("DxFolder.SelectedFiles"); } }
        public List<IDxFileReference> UnSelectedFiles { get { throw new NotImplementedException("DxFolder.UnSelectedFiles"); } }
        public IEnumerator<FileInfo> GetEnumerator(string rootDirectory) { throw new NotImplementedException("DxFolder.GetEnumerator"); }
    }

    public class DxNotificationManager
    {
        public static DxNotificationManager GetNotificationManager() { throw new NotImplementedException("DxNotificationManager.GetNotificationManager"); }
        public void AddDocument(Document doc) { throw new NotImplementedException("DxNotificationManager.AddDocument"); }
    }

    public class DxOutputSettings : Autodesk.AutoCAD.DataExtraction.IDxOutputSettings
    {
        public string DataCellStyle { get { throw new NotImplementedException("DxOutputSettings.DataCellStyle"); } set { throw new NotImplementedException("DxOutputSettings.DataCellStyle"); } }
        public string HeaderCellStyle { get { throw new NotImplementedException("DxOutputSettings.HeaderCellStyle"); } set { throw new NotImplementedException("DxOutputSettings.HeaderCellStyle"); } }
        public string TitleCellStyle { get { throw new NotImplementedException("DxOutputSettings.TitleCellStyle"); } set { throw new NotImplementedException("DxOutputSettings.TitleCellStyle"); } }
        public bool ManuallySetupTable { get { throw new NotImplementedException("DxOutputSettings.ManuallySetupTable"); } set { throw new NotImplementedException("DxOutputSettings.ManuallySetupTable"); } }
        public string TableStyleName { get { throw new NotImplementedException("DxOutputSettings.TableStyleName"); } set { throw new NotImplementedException("DxOutputSettings.TableStyleName"); } }
        public ObjectId TableStyleId { get { throw new NotImplementedException("DxOutputSettings.TableStyleId"); } set { throw new NotImplementedException("DxOutputSettings.TableStyleId"); } }
        public string TableTitle { get { throw new NotImplementedException("DxOutputSettings.TableTitle"); } set { throw new NotImplementedException("DxOutputSettings.TableTitle"); } }
        public bool UsePropertyNameAsColumnHeader { get { throw new NotImplementedException("DxOutputSettings.UsePropertyNameAsColumnHeader"); } set { throw new NotImplementedException("DxOutputSettings.UsePropertyNameAsColumnHeader"); } }
    }

    public class DxProgressEventArgs
    {
        public bool NonUniformBlock { get { throw new NotImplementedException("DxProgressEventArgs.NonUniformBlock"); } set { throw new NotImplementedException("DxProgressEventArgs.NonUniformBlock"); } }
        public bool CancelExport { get { throw new NotImplementedException("DxProgressEventArgs.CancelExport"); } set { throw new NotImplementedException("DxProgressEventArgs.CancelExport"); } }
        public string FileName { get { throw new NotImplementedException("DxProgressEventArgs.FileName"); } }
        public int CurFileNum { get { throw new NotImplementedException("DxProgressEventArgs.CurFileNum"); } }
        public int TotalFileNum { get { throw new NotImplementedException("DxProgressEventArgs.TotalFileNum"); } }
    }

    public delegate void DxProgressHandler(object sender, DxProgressEventArgs e);

    public class DxTableWrapper
    {
        public static DxTableWrapper Create(ObjectId id) { throw new NotImplementedException("DxTableWrapper.Create"); }
        public static bool IsDxTable(ObjectId id) { throw new NotImplementedException("DxTableWrapper.IsDxTable"); }
        public ObjectId Table { get { throw new NotImplementedException("DxTableWrapper.Table"); } }
        public Template Template { get { throw new NotImplementedException("DxTableWrapper.Template"); } }
        public void ClearData() { throw new NotImplementedException("DxTableWrapper.ClearData"); }
    }

    public class DxTableWrapper2
    {
        public static bool IsDxTable(ObjectId id) { throw new NotImplementedException("DxTableWrapper2.IsDxTable"); }
    }

    public static class DxUtil
    {
        public static string GetDatabaseFilename(Database db) { throw new NotImplementedException("DxUtil.GetDatabaseFilename"); }
        public static bool IsStringValid(string s) { throw new NotImplementedException("DxUtil.IsStringValid"); }
        public static void DrawingDataExtractor_OnError(object sender, DxErrorEventArgs e) { throw new NotImplementedException("DxUtil.DrawingDataExtractor_OnError"); }
    }

    [Flags]
    public enum ExtractFlags
    {
        DxBlockUseModelSpaceOnly = 1, DxBlockIncludeNested = 2, DxBlockCountXrefBlocks = 4, DxBlockIncludeXref = 8
    }

    public interface IDxDrawingDataExtractor
    {
        IDxDrawingDataExtractorSettings Settings { get; }
        event DxProgressHandler OnProgress;
        event DxErrorHandler OnError;
        bool DiscoverTypesAndProperties(string rootDirectory);
        List<IDxTypeDescriptor> DiscoveredTypesAndProperties { get; }
        bool ExtractData(string rootDirectory);
        DataTable ExtractedData { get; }
    }

    public interface IDxDrawingDataExtractorSettings
    {
        DxFileList DrawingList { get; set; }
        List<Handle> SelectedObjects { get; set; }
        ExtractFlags ExtractFlags { get; set; }
        Hashtable BlockToImageMap { get; }
        void SetSelectedTypesAndProperties(List<IDxTypeDescriptor> types, List<string> selectedTypes, List<string> selectedProperties);
    }

    public interface IDxExtractionSettings
    {
        string Filename { get; }
        IDxOutputSettings OutputSettings { get; }
        IDxDrawingDataExtractor DrawingDataExtractor { get; }
    }

    public interface IDxFileReference
    {
        string Resolve(string rootDirectory);
    }

    public interface IDxFolder
    {
        IDxFileReference Folder { get; }
        bool LiveFolder { get; }
        bool UsingWildcard { get; }
        string WildcardPattern { get; }
        bool IncludeSubFolders { get; }
        List<IDxFileReference> SelectedFiles { get; }
        IEnumerator<FileInfo> GetEnumerator(string rootDirectory);
    }

    public interface IDxOutputSettings
    {
        string DataCellStyle { get; set; }
        string HeaderCellStyle { get; set; }
        string TitleCellStyle { get; set; }
        bool ManuallySetupTable { get; set; }
        string TableStyleName { get; set; }
        ObjectId TableStyleId { get; set; }
        string TableTitle { get; set; }
        bool UsePropertyNameAsColumnHeader { get; set; }
    }

    public interface IDxPropertyDescriptor
    {
        object PropertyDescriptor { get; }
        string GlobalName { get; }
        string DisplayName { get; set; }
        string Category { get; }
        Type PropertyType { get; }
    }

    public interface IDxTypeDescriptor
    {
        Type Type { get; }
        Dictionary<string, IDxPropertyDescriptor> PropertyMap { get; }
        bool IsInUse { get; }
        string GlobalName { get; }
        string DisplayName { get; }
    }

    public class ReadOnlyTransaction : System.IDisposable
    {
        public ReadOnlyTransaction(Database db) { throw new NotImplementedException("ReadOnlyTransaction..ctor"); }
        public DBObject GetObject(ObjectId id) { throw new NotImplementedException("ReadOnlyTransaction.GetObject"); }
        public void Dispose() { throw new NotImplementedException("ReadOnlyTransaction.Dispose"); }
    }

    public class Template
    {
        public static string Extension() { throw new NotImplementedException("Template.Extension"); }
        public static Template FromFile(string fileName) { throw new NotImplementedException("Template.FromFile"); }
    }
}
