// Host stand-in (not the real host): the Autodesk.AutoCAD.EditorInput API that the plug-in calls. The editor is
// the command line: messages go to standard output, and prompts read typed input through HostProgram.ReadInput
// (queued input first). An empty answer takes the default; the end of input cancels. Objects are picked by
// typing their handles; points are typed as x,y or x,y,z.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        readonly Document document;

        internal Editor(Document document) { this.document = document; }

        /// <summary>Asks for the point where the jig's entity goes: the jig samples the typed point and updates its entity.</summary>
        public PromptResult Drag(EntityJig jig)
        {
            var prompts = new JigPrompts();
            jig.Sample(prompts);
            if (prompts.Last.Status == PromptStatus.OK)
                jig.Apply();
            return prompts.Last;
        }

        /// <summary>The pickfirst set: the objects picked before the command (the host's PICK command).</summary>
        public PromptSelectionResult SelectImplied()
        {
            ObjectId[] ids = document.PickFirst.Where(id => id.IsValid && !id.IsErased).ToArray();
            return new PromptSelectionResult(ids.Length > 0 ? PromptStatus.OK : PromptStatus.Error, ids);
        }

        public PromptSelectionResult GetSelection() { return GetSelection(new PromptSelectionOptions(), null); }
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) { return GetSelection(options, null); }

        /// <summary>Asks for the handles of entities of the drawing; an empty answer selects nothing (PromptStatus.Error).</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            string answer = HostProgram.ReadInput("Select objects (handles): ", false);
            if (answer == null)
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            var ids = new List<ObjectId>();
            foreach (string handle in answer.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ObjectId id = document.Database.EntityId(handle);
                if (id.IsNull)
                    Console.WriteLine("No entity has the handle " + handle + ".");
                else if (options.AllowDuplicates || !ids.Contains(id))
                    ids.Add(id);
            }
            return new PromptSelectionResult(ids.Count > 0 ? PromptStatus.OK : PromptStatus.Error, ids.ToArray());
        }

        /// <summary>Asks for one of the keywords; a keyword may be typed in part, and an empty answer takes the default (PromptStatus.None without one).</summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string answer = HostProgram.ReadInput(options.Message, true);
                if (answer == null)
                    return new PromptResult(PromptStatus.Cancel, null);
                if (answer.Length == 0)
                    return new PromptResult(options.Keywords.Default != null ? PromptStatus.OK : PromptStatus.None, options.Keywords.Default);
                string keyword = options.Match(answer);
                if (keyword != null)
                    return new PromptResult(PromptStatus.OK, keyword);
                Console.WriteLine("Invalid option keyword.");
            }
        }

        /// <summary>Asks for a string, which ends at a space unless spaces are allowed; an empty answer takes the default.</summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            string prompt = options.Message ?? "";
            if (!string.IsNullOrEmpty(options.DefaultValue))
                prompt = prompt.TrimEnd(' ', ':') + " <" + options.DefaultValue + ">: ";
            string answer = HostProgram.ReadInput(prompt, !options.AllowSpaces);
            if (answer == null)
                return new PromptResult(PromptStatus.Cancel, null);
            return new PromptResult(PromptStatus.OK, answer.Length == 0 && options.DefaultValue != null ? options.DefaultValue : answer);
        }

        /// <summary>Writes the message, formatted with the parameters when there are any.</summary>
        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        }
    }

    public static class EditorExtension
    {
        /// <summary>Lets the user work in the drawing from a modal dialog: the dialog is disabled until the result is disposed.</summary>
        public static IDisposable StartUserInteraction(Editor editor, Control modalForm) { return new UserInteraction(modalForm.FindForm() ?? modalForm); }

        sealed class UserInteraction : IDisposable
        {
            readonly Control dialog;
            internal UserInteraction(Control dialog) { this.dialog = dialog; dialog.Enabled = false; }
            public void Dispose() { dialog.Enabled = true; }
        }
    }

    public abstract class EntityJig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        public Entity Entity { get; }
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();

        internal SamplerStatus Sample(JigPrompts prompts) { return Sampler(prompts); }
        internal bool Apply() { return Update(); }
    }

    public class JigPromptPointOptions
    {
        public JigPromptPointOptions() { }
        public string Message { get; set; }
        public UserInputControls UserInputControls { get; set; }
    }

    public class JigPrompts
    {
        /// <summary>The result of the last prompt.</summary>
        internal PromptResult Last { get; private set; }

        /// <summary>Asks for a point as x,y or x,y,z; an empty answer is PromptStatus.None when the options accept it.</summary>
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            while (true)
            {
                string answer = HostProgram.ReadInput(options.Message ?? "Point: ", false);
                PromptPointResult result = null;
                if (answer == null)
                    result = new PromptPointResult(PromptStatus.Cancel, default(Point3d));
                else if (answer.Trim().Length == 0 && (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0)
                    result = new PromptPointResult(PromptStatus.None, default(Point3d));
                else
                {
                    double[] xyz = answer.Split(',').Select(t => double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN).ToArray();
                    if ((xyz.Length == 2 || xyz.Length == 3) && !xyz.Any(double.IsNaN))
                        result = new PromptPointResult(PromptStatus.OK, new Point3d(xyz[0], xyz[1], xyz.Length == 3 ? xyz[2] : 0));
                    else
                        Console.WriteLine("A point is typed as x,y or x,y,z.");
                }
                if (result != null)
                    return (PromptPointResult)(Last = result);
            }
        }
    }

    public class KeywordCollection
    {
        public string Default { get; set; }
    }

    /// <summary>
    /// A keyword prompt: the message shows the keywords as [Yes/No]; the global keywords ("Yes No") are what the
    /// answer returns, matched by position with those the message shows.
    /// </summary>
    public class PromptKeywordOptions
    {
        readonly string[] global, local;

        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords ?? "";
            global = (globalKeywords ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int open = Message.IndexOf('['), close = Message.IndexOf(']', Math.Max(open, 0));
            string[] shown = open >= 0 && close > open ? Message.Substring(open + 1, close - open - 1).Split('/') : new string[0];
            local = shown.Length == global.Length ? shown : global;
        }

        internal string Message { get; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();

        /// <summary>The global keyword the answer names, whole or as the start of exactly one keyword; else null.</summary>
        internal string Match(string answer)
        {
            for (int i = 0; i < global.Length; i++)
                if (string.Equals(answer, global[i], StringComparison.OrdinalIgnoreCase) || string.Equals(answer, local[i], StringComparison.OrdinalIgnoreCase))
                    return global[i];
            int[] starts = Enumerable.Range(0, global.Length).Where(i => answer.Length > 0 && local[i].StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToArray();
            return starts.Length == 1 ? global[starts[0]] : null;
        }
    }

    public class PromptPointResult : Autodesk.AutoCAD.EditorInput.PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptSelectionOptions
    {
        public bool AllowDuplicates { get; set; }
        public bool SelectEverythingInAperture { get; set; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, ObjectId[] ids) { Status = status; Value = ids == null ? null : new SelectionSet(ids); }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public enum PromptStatus
    {
        OK, Cancel, None, Error
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message) { Message = message; }
        internal string Message { get; }
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; }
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
        readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public ObjectId[] GetObjectIds() { return (ObjectId[])ids.Clone(); }
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 1, GovernedByOrthoMode = 2, NullResponseAccepted = 4, NoZeroResponseAccepted = 8, NoNegativeResponseAccepted = 16
    }

}
