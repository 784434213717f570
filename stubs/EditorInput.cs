// Host stand-in (not the real host): the Autodesk.AutoCAD.EditorInput API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public PromptResult Drag(EntityJig jig) { throw new NotImplementedException("Editor.Drag"); }
        public PromptSelectionResult SelectImplied() { throw new NotImplementedException("Editor.SelectImplied"); }
        public PromptSelectionResult GetSelection() { throw new NotImplementedException("Editor.GetSelection"); }
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) { throw new NotImplementedException("Editor.GetSelection"); }
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter) { throw new NotImplementedException("Editor.GetSelection"); }
        public PromptResult GetKeywords(PromptKeywordOptions options) { throw new NotImplementedException("Editor.GetKeywords"); }
        public PromptResult GetString(PromptStringOptions options) { throw new NotImplementedException("Editor.GetString"); }
        public void WriteMessage(string message, params object[] parameter) { throw new NotImplementedException("Editor.WriteMessage"); }
    }

    public static class EditorExtension
    {
        public static IDisposable StartUserInteraction(Editor editor, Control modalForm) { throw new NotImplementedException("EditorExtension.StartUserInteraction"); }
    }

    public abstract class EntityJig
    {
        protected EntityJig(Entity entity) { throw new NotImplementedException("EntityJig..ctor"); }
        public Entity Entity { get { throw new NotImplementedException("EntityJig.Entity"); } }
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();
    }

    public class JigPromptPointOptions
    {
        public JigPromptPointOptions() { throw new NotImplementedException("JigPromptPointOptions..ctor"); }
        public string Message { get { throw new NotImplementedException("JigPromptPointOptions.Message"); } set { throw new NotImplementedException("JigPromptPointOptions.Message"); } }
        public UserInputControls UserInputControls { get { throw new NotImplementedException("JigPromptPointOptions.UserInputControls"); } set { throw new NotImplementedException("JigPromptPointOptions.UserInputControls"); } }
    }

    public class JigPrompts
    {
        public PromptPointResult AcquirePoint(JigPromptPointOptions options) { throw new NotImplementedException("JigPrompts.AcquirePoint"); }
    }

    public class KeywordCollection
    {
        public string Default { get { throw new NotImplementedException("KeywordCollection.Default"); } set { throw new NotImplementedException("KeywordCollection.Default"); } }
    }

    public class PromptKeywordOptions
    {
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) { throw new NotImplementedException("PromptKeywordOptions..ctor"); }
        public KeywordCollection Keywords { get { throw new NotImplementedException("PromptKeywordOptions.Keywords"); } }
    }

    public class PromptPointResult : Autodesk.AutoCAD.EditorInput.PromptResult
    {
        public Point3d Value { get { throw new NotImplementedException("PromptPointResult.Value"); } }
    }

    public class PromptResult
    {
        public PromptStatus Status { get { throw new NotImplementedException("PromptResult.Status"); } }
        public string StringResult { get { throw new NotImplementedException("PromptResult.StringResult"); } }
    }

    public class PromptSelectionOptions
    {
        public bool AllowDuplicates { get { throw new NotImplementedException("PromptSelectionOptions.AllowDuplicates"); } set { throw new NotImplementedException("PromptSelectionOptions.AllowDuplicates"); } }
        public bool SelectEverythingInAperture { get { throw new NotImplementedException("PromptSelectionOptions.SelectEverythingInAperture"); } set { throw new NotImplementedException("PromptSelectionOptions.SelectEverythingInAperture"); } }
    }

    public class PromptSelectionResult
    {
        public PromptStatus Status { get { throw new NotImplementedException("PromptSelectionResult.Status"); } }
        public SelectionSet Value { get { throw new NotImplementedException("PromptSelectionResult.Value"); } }
    }

    public enum PromptStatus
    {
        OK
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message) { throw new NotImplementedException("PromptStringOptions..ctor"); }
        public bool AllowSpaces { get { throw new NotImplementedException("PromptStringOptions.AllowSpaces"); } set { throw new NotImplementedException("PromptStringOptions.AllowSpaces"); } }
        public string DefaultValue { get { throw new NotImplementedException("PromptStringOptions.DefaultValue"); } set { throw new NotImplementedException("PromptStringOptions.DefaultValue"); } }
    }

    public enum SamplerStatus
    {
        OK, NoChange
    }

    public class SelectionFilter
    {
    }

    public class SelectionSet
    {
        public ObjectId[] GetObjectIds() { throw new NotImplementedException("SelectionSet.GetObjectIds"); }
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 1, GovernedByOrthoMode = 2, NullResponseAccepted = 4, NoZeroResponseAccepted = 8, NoNegativeResponseAccepted = 16
    }

}
