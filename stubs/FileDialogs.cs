// Host stand-in (not the real host): the Autodesk.AutoCAD.Windows file dialogs, application icon and main window
// that the plug-in calls. The host's file dialogs run over the Windows Forms ones: the extensions "a;b" become the
// filter, the default name gives the start folder and file, the flags with a Windows Forms equivalent are mapped,
// and each dialog name remembers the last folder used under it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags
        {
            AllowMultiple = 0x1, NoReadOnlyReturn = 0x2, DoNotTransferRemoteFiles = 0x4, ForceFileSystem = 0x8, NoShortcutTranslation = 0x10,
            NoDereferenceLinks = 0x20, DefaultIsFolder = 0x80, NoUrls = 0x200,
            /// <summary>A folder is chosen, not a file.</summary>
            AllowFoldersOnly = 0x800
        }

        readonly string title, defaultName, extension, dialogName;
        readonly OpenFileDialogFlags flags;
        string[] filenames = new string[0];

        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialog.OpenFileDialogFlags flags)
        {
            this.title = title; this.defaultName = defaultName; this.extension = extension; this.dialogName = dialogName; this.flags = flags;
        }

        public DialogResult ShowDialog()
        {
            DialogResult result;
            if ((flags & OpenFileDialogFlags.AllowFoldersOnly) != 0)
                using (var dlg = new FolderBrowserDialog { Description = title })
                {
                    string folder, file;
                    HostFileDialogs.Start(defaultName, dialogName, out folder, out file);
                    dlg.SelectedPath = folder;
                    result = dlg.ShowDialog();
                    if (result == DialogResult.OK)
                        filenames = new[] { dlg.SelectedPath };
                }
            else
                using (var dlg = new System.Windows.Forms.OpenFileDialog())
                {
                    dlg.Multiselect = (flags & OpenFileDialogFlags.AllowMultiple) != 0;
                    dlg.DereferenceLinks = (flags & OpenFileDialogFlags.NoDereferenceLinks) == 0;
                    result = HostFileDialogs.Show(dlg, title, defaultName, extension, dialogName, true);
                    filenames = dlg.FileNames;
                }
            if (result == DialogResult.OK)
                HostFileDialogs.Remember(dialogName, filenames[0], (flags & OpenFileDialogFlags.AllowFoldersOnly) != 0);
            return result;
        }

        /// <summary>The file (or folder) chosen; "" before one is chosen.</summary>
        public string Filename { get { return filenames.Length > 0 ? filenames[0] : ""; } }
        public string[] GetFilenames() { return (string[])filenames.Clone(); }
    }

    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags
        {
            NoUrls = 0x1, NoDereferenceLinks = 0x2, OverwritePrompt = 0x4, DoNotTransferRemoteFiles = 0x8, NoFtpSites = 0x10, NoReadOnlyReturn = 0x20,
            ShowPreview = 0x40, ForceFileSystem = 0x80, NoShortcutTranslation = 0x100, NoTestFileCreate = 0x200
        }

        readonly string title, defaultName, extension, dialogName;
        readonly SaveFileDialogFlags flags;
        string filename = "";

        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialog.SaveFileDialogFlags flags)
        {
            this.title = title; this.defaultName = defaultName; this.extension = extension; this.dialogName = dialogName; this.flags = flags;
        }

        public DialogResult ShowDialog()
        {
            using (var dlg = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.OverwritePrompt = (flags & SaveFileDialogFlags.OverwritePrompt) != 0;
                dlg.DereferenceLinks = (flags & SaveFileDialogFlags.NoDereferenceLinks) == 0;
                DialogResult result = HostFileDialogs.Show(dlg, title, defaultName, extension, dialogName, false);
                if (result == DialogResult.OK)
                {
                    filename = dlg.FileName;
                    HostFileDialogs.Remember(dialogName, filename, false);
                }
                return result;
            }
        }

        /// <summary>The file chosen; "" before one is chosen.</summary>
        public string Filename { get { return filename; } }
    }

    /// <summary>What the host's file dialogs share.</summary>
    static class HostFileDialogs
    {
        /// <summary>The last folder chosen in each named dialog.</summary>
        static readonly Dictionary<string, string> lastFolders = new Dictionary<string, string>();

        /// <summary>The start folder and file: from the default name (a folder, or a file), else the dialog's last folder.</summary>
        internal static void Start(string defaultName, string dialogName, out string folder, out string file)
        {
            folder = file = "";
            string name = (defaultName ?? "").Replace('\\', Path.DirectorySeparatorChar);
            if (Directory.Exists(name))
                folder = name;
            else if (name.Length > 0)
            {
                folder = Path.GetDirectoryName(name) ?? "";
                file = Path.GetFileName(name);
            }
            if (folder.Length == 0 && dialogName != null)
                lastFolders.TryGetValue(dialogName, out folder);
        }

        internal static void Remember(string dialogName, string chosen, bool isFolder)
        {
            if (dialogName != null)
                lastFolders[dialogName] = isFolder ? chosen : Path.GetDirectoryName(chosen);
        }

        /// <summary>
        /// Filter "a;b": for opening, all of them first and then each; for saving, each, the first the default (or the
        /// default name's). Shows the dialog.
        /// </summary>
        internal static DialogResult Show(FileDialog dlg, string title, string defaultName, string extension, string dialogName, bool open)
        {
            string folder, file;
            Start(defaultName, dialogName, out folder, out file);
            string[] exts = (extension ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim().TrimStart('.')).ToArray();
            var filters = exts.Select(e => e.ToUpperInvariant() + " files (*." + e + ")|*." + e).ToList();
            if (open && exts.Length > 1)
                filters.Insert(0, "All supported files (" + string.Join(";", exts.Select(e => "*." + e)) + ")|" + string.Join(";", exts.Select(e => "*." + e)));
            dlg.Title = title;
            dlg.Filter = string.Join("|", filters);
            if (exts.Length > 0)
            {
                dlg.DefaultExt = exts[0];
                int index = Array.FindIndex(exts, e => string.Equals("." + e, Path.GetExtension(file), StringComparison.OrdinalIgnoreCase));
                dlg.FilterIndex = open || index < 0 ? 1 : index + 1;
            }
            dlg.AddExtension = true;
            dlg.InitialDirectory = folder;
            dlg.FileName = file;
            return dlg.ShowDialog();
        }
    }

    public static class Visuals
    {
        public static Icon ApplicationIcon { get { return SystemIcons.Application; } }
    }

    /// <summary>
    /// The host's main window: a hidden native window, created on first use. Like the host's own window it belongs to
    /// no Windows Forms control (the NativeWindow lets go of it), so Control.FromHandle gives null for it.
    /// </summary>
    public class Window
    {
        IntPtr handle;

        internal Window() { }

        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    var window = new NativeWindow();
                    window.CreateHandle(new CreateParams { Caption = "Host stand-in" });
                    handle = window.Handle;
                    window.ReleaseHandle();
                }
                return handle;
            }
        }
    }
}
