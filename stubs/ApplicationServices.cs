// Host stand-in (not the real host): the Autodesk.AutoCAD.ApplicationServices API that the plug-in calls: the
// application's context menus and modal dialogs, and the open documents with their drawing and editor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Application
    {
        /// <summary>The context menus registered per object class, in the order they were added.</summary>
        internal static readonly List<KeyValuePair<RXClass, ContextMenuExtension>> ObjectContextMenus = new List<KeyValuePair<RXClass, ContextMenuExtension>>();

        public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow, bool persistSizeAndPosition) { return formToShow.ShowDialog(); }
        public static DialogResult ShowModalDialog(Form owner, Form formToShow, bool persistSizeAndPosition) { return formToShow.ShowDialog(owner); }
        public static void AddObjectContextMenuExtension(RXClass rxClass, ContextMenuExtension menuExtension) { ObjectContextMenus.Add(new KeyValuePair<RXClass, ContextMenuExtension>(rxClass, menuExtension)); }
        public static void RemoveObjectContextMenuExtension(RXClass rxClass, ContextMenuExtension menuExtension) { ObjectContextMenus.Remove(new KeyValuePair<RXClass, ContextMenuExtension>(rxClass, menuExtension)); }
        public static DocumentManager DocumentManager { get; } = new DocumentManager();
    }

    public class Document
    {
        static int untitled;
        readonly string untitledName;

        /// <summary>Opens the drawing file, or a new drawing (named DrawingN.dwg until it is saved) when the name is null.</summary>
        internal Document(string fileName)
        {
            Database = fileName == null ? new Database() : Database.Open(fileName);
            if (fileName == null)
                untitledName = "Drawing" + ++untitled + ".dwg";
            Editor = new Editor(this);
        }

        public Editor Editor { get; }
        public Database Database { get; }

        /// <summary>The drawing's full file name; an untitled drawing's is its name in the current folder.</summary>
        internal string Name { get { return Database.FileName ?? Path.Combine(Environment.CurrentDirectory, untitledName); } }

        /// <summary>The objects picked before a command: the pickfirst set.</summary>
        internal readonly List<ObjectId> PickFirst = new List<ObjectId>();

        /// <summary>The stand-in runs one command at a time on one thread, so the lock has nothing to hold.</summary>
        public IDisposable LockDocument() { return new DocumentLock(); }

        sealed class DocumentLock : IDisposable
        {
            public void Dispose() { }
        }

        /// <summary>Queues the string as typed input: it runs at the command line once the current command ends.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) { HostProgram.Queue(command); }
    }

    public class DocumentManager
    {
        internal readonly List<Document> Documents = new List<Document>();
        public int Count { get { return Documents.Count; } }
        public Document MdiActiveDocument { get { return Documents.Count == 0 ? null : Documents[Documents.Count - 1]; } }
    }

}
