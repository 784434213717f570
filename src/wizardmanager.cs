/*
 * Runs a modal, multi-page wizard inside AutoCAD: a dialog is attached with SetDialog, panels are
 * registered in order with AddPanel, and RunWizard shows the first panel and opens the dialog
 * modally over the main window. Button clicks move an index over the panel list, either by one
 * step or by jumping to a panel named by the current panel, and InitPanel swaps the shown control,
 * sets button states and updates the title. Closing without finishing may ask the user to confirm;
 * a refusal returns to the current panel, while a confirmed quit closes and, if empty, deletes the
 * extraction output file. The most recently constructed manager is reachable through the static
 * Instance until it is disposed.
 */
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Autodesk.Windows;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Internal;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.DataExtraction;
    using Autodesk.AutoCAD.DataExtraction.Internal;

    public class WizardManager : IDisposable
    {
        #region Misc
        /// <summary>
        /// Win32 EnableWindow from User32.dll; EndWizard uses it to turn input back on for the
        /// AutoCAD main window.
        /// </summary>
        [DllImport("User32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);
        #endregion
        enum NavigateType
        {
            back,
            next,
        }
        /// <summary>
        /// Set to true only by Wizard_NavigateFinish. While it is false, Wizard_Closing runs its
        /// quit handling, and RunWizard refuses to restart a wizard whose index has already moved
        /// off -1.
        /// </summary>
        bool complete = false;
        /// <summary>
        /// Position in wizardPanels of the panel on screen; -1 means RunWizard has not run. Every
        /// button handler indexes wizardPanels with it directly, so it must be in range whenever a
        /// button can be clicked.
        /// </summary>
        int wizardIndex = -1;
        IWizardDialog wizardDialog;
        /// <summary>
        /// Panels in the order they were added; this order drives one-step Next and Previous moves
        /// and the "n of Count" numbers in the title.
        /// </summary>
        ArrayList wizardPanels = new ArrayList();
        /// <summary>
        /// Maps each navigation panel's NavigateName to that panel so named jumps can find it;
        /// AddPanel rejects a second panel with the same name.
        /// </summary>
        Hashtable wizardPanelNameMap = new Hashtable();

        ExtractionManager dataExtractionManager = new ExtractionManager();
        private bool m_dirty;
        /// <summary>
        /// Assigned by the constructor and cleared by Dispose, so Instance returns the last
        /// constructed manager, or null once any manager has been disposed.
        /// </summary>
        static WizardManager m_me;


        public WizardManager()
        {
            m_me = this;
            dataExtractionManager.ParentWizard = this;
        }

        public void Dispose()
        {
            // Dispose of all panels
            foreach (WizardPanelWithNavigation iter in wizardPanels)
            {
                // Each stored panel is cast to WizardPanelWithNavigation for disposal, and null
                // entries are skipped.
                if (iter != null)
                    iter.Dispose();
            }
            wizardPanels.Clear();

            dataExtractionManager.Dispose();
            m_me = null;
        }

        public static WizardManager Instance
        {
            get
            {
                return m_me;
            }
        }

        #region Environment Wrapper
        public static string CurrentDwgFileName
        {
            get
            {
                // With no open document there is no drawing to name, so an empty string is
                // returned before any system variable is read.
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 0)
                {
                    return "";
                }

                string dwgname = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DWGNAME") as string;
                string dwgprefix = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DWGPREFIX") as string;

                // DWGPREFIX gives the drawing's folder and DWGNAME its file name; Path.Combine
                // joins them into one full path.
                return Path.Combine(dwgprefix, dwgname);
            }
        }
		#endregion

        /// <summary>
        /// Wizard_Closing shows the quit prompt only while this flag is true; when it is false, an
        /// unfinished wizard closes without asking.
        /// </summary>
        public bool Dirty { get { return m_dirty; } set { m_dirty = value; } }

        public void SetDialog(WizardBase dialog)
        {
            // The dialog must implement IWizardDialog and supply Previous, Next and Finish buttons
            // and a UI root, or an exception is thrown before any handler is attached. The four
            // button clicks and the form's Closing event are then routed to this manager.
            IWizardDialog wizDialog = dialog as IWizardDialog;
            if (wizDialog != null)
            {
                if (wizDialog.NavigatePrevious == null)
                    throw new System.Exception("Wizard dialogs must have a Previous Button");
                if (wizDialog.NavigateNext == null)
                    throw new System.Exception("Wizard dialogs must have a Next Button");
                if (wizDialog.NavigateFinish == null)
                    throw new System.Exception("Wizard dialogs must have a Finish Button");
                if (wizDialog.UIRoot == null)
                    throw new System.Exception("Wizard dialogs must have a non null UI Root");
            }
            else
            {
                throw new System.Exception("Wizard dialogs must support IWizardDialog");
            }

            wizardDialog = wizDialog;
            wizardDialog.NavigatePrevious.Click +=new EventHandler(Wizard_NavigatePrevious);
            wizardDialog.NavigateNext.Click +=new EventHandler(Wizard_NavigateNext);
            wizardDialog.NavigateCancel.Click += new EventHandler(Wizard_NavigateCancel);
            wizardDialog.NavigateFinish.Click +=new EventHandler(Wizard_NavigateFinish);

            dialog.Closing += new CancelEventHandler(Wizard_Closing);
        }

        /// <summary>
        /// A panel is added to the wizard.
        /// </summary>
        /// <param name="pnl"></param>
        public void AddPanel(Control pnl)
        {
            // Every panel must implement IWizardPanel; implementing IWizardNavigation is optional,
            // and only such panels are registered by name for jumps. A duplicate NavigateName
            // throws before the panel is added, so the list and the name map never disagree.
            IWizardPanel wizardPanel = pnl as IWizardPanel;
            IWizardNavigation wizardNavigation = pnl as IWizardNavigation;
           
            if (wizardPanel == null)
            {
                throw new System.Exception("Wizard panels must support IWizardPanel");
            }

            if (wizardNavigation != null)
            {
                if (wizardPanelNameMap.ContainsKey(wizardNavigation.NavigateName))
                    throw new System.Exception("Wizard Navigation Panels can't share names");
                wizardPanelNameMap[wizardNavigation.NavigateName] = wizardNavigation;
            }

            wizardPanels.Add(wizardPanel);
        }
        
        /// <summary>
        /// Runs on every close of the dialog, including the one Finish triggers; when complete is
        /// true nothing here happens.
        /// </summary>
        public void Wizard_Closing(object sender, CancelEventArgs e)
        {
            if(!complete)
            {
                // Starts as Yes so that when Dirty is false the close goes ahead as if the user
                // had confirmed.
                TaskDialogResult res = TaskDialogResult.Yes;
                TaskDialog td = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                    AcadTaskDialogs.AcDxWizardQuitWizard, null);
                // If the task dialog cannot be loaded, the close proceeds unconfirmed and the
                // output-file cleanup below does not run.
                if (td == null)
                    return;

                if (Dirty)
                {
                    IntPtr hwndParent = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
                    // The prompt is owned by the wizard form when that form raised the event,
                    // otherwise by the AutoCAD main window.
                    if (sender is WizardBase) hwndParent = ((WizardBase)sender).Handle; 

                    res = (TaskDialogResult)td.Show(hwndParent);
                }
                // Any answer other than Yes cancels the close and re-shows the current panel
                // through InitPanel with back semantics, so the panel's BackPanel runs again.
                if (res != TaskDialogResult.Yes)
                {
                    // Going back a panel
                    Control ctrl = wizardPanels[wizardIndex] as Control;
                    if (ctrl != null)
                    {
                        InitPanel(ctrl, NavigateType.back);
                    }

                    e.Cancel = true;
                    return;
                }
                else
                {
                    // User really want to exit wizard, so we have to do some close file operation here.
                    if (dataExtractionManager.WizardData.IsCreateDxeFile && dataExtractionManager.Stream != null)
                    {
                        if (dataExtractionManager.Stream is FileStream)
                        {
                            FileStream fs = dataExtractionManager.Stream as FileStream;
                            fs.Close();

                            // Judge whether need to delete it or not.
                            FileInfo fi = new FileInfo(fs.Name);
                            if (fi.Length == 0)
                            {
                                fi.Delete();
                            }
                        }
                    }
                }
            }
        }

        public bool Complete { get { return complete; } }
        public IWizardDialog WizardBase { get { return wizardDialog; } }
        public ArrayList Panels { get { return wizardPanels; } }

        public ExtractionManager DataExtractionManager { get { return dataExtractionManager; } }

        public void Wizard_NavigateFinish(object sender, EventArgs e)
        {
            // The current panel may veto finishing through TryFinish. Otherwise the panels are
            // removed from the UI root, complete is set and the form is closed.
            DesignablePanelWithNavigation panel = wizardPanels[wizardIndex] as DesignablePanelWithNavigation;
            if (panel != null)
            {
                if (!panel.TryFinish())
                {
                    return;
                }
            }

            wizardDialog.UIRoot.Controls.Clear();
            // Must be set before Close, because Close raises Closing and Wizard_Closing checks
            // this flag to skip the quit prompt and the file cleanup.
            complete = true;

            (wizardDialog as Form).Close();
        }
        public void Wizard_NavigateCancel(object sender, EventArgs e)
        {
            // Once the panel allows cancelling, the form is closed with complete still false, so
            // Wizard_Closing can ask for confirmation and may keep the wizard open.
            DesignablePanelWithNavigation panel = wizardPanels[wizardIndex] as DesignablePanelWithNavigation;
            if (panel != null)
            {
                if (!panel.TryCancel())
                {
                    return;
                }
            }

            (wizardDialog as Form).Close();
        }
        public void Wizard_NavigateNext(object sender, EventArgs e)
        {
            // The current panel's TryNext can block the move entirely. A panel using named
            // navigation jumps to the panel registered under its NavigateNextTarget; any other
            // panel advances by one.
            DesignablePanelWithNavigation panel = wizardPanels[wizardIndex] as DesignablePanelWithNavigation;
            if (panel != null)
            {
                if (!panel.TryNext())
                {
                    return;
                }
            }

            IWizardNavigation navigationController = wizardPanels[wizardIndex] as IWizardNavigation;
            if (navigationController != null && navigationController.SupportNamedNavigation)
            {
                if (wizardPanelNameMap.ContainsKey(navigationController.NavigateNextTarget))
                {
                    wizardIndex = wizardPanels.IndexOf(wizardPanelNameMap[navigationController.NavigateNextTarget]);
                }
                else
                {
                    // An unknown target is reported through DebugUtil.Assert and then handled as a
                    // step past the last panel, which finishes the wizard below.
                    DebugUtil.Assert(false, "Unable to find next target: " + navigationController.NavigateNextTarget);
                    wizardIndex = wizardPanels.Count;
                }
            }
            else
            {
                wizardIndex++;
            }

            // Going past the last panel finishes the wizard, through the last panel, instead of
            // showing a page.
            if (wizardIndex == wizardPanels.Count)
            {
                // The index is pulled back to the last panel so that Wizard_NavigateFinish asks
                // that panel's TryFinish; with 4 panels, index 4 becomes 3. If TryFinish refuses,
                // the last panel stays shown.
                wizardIndex = wizardPanels.Count - 1;
                Wizard_NavigateFinish(sender, e);
                return;
            }

            Control ctrl = wizardPanels[wizardIndex] as Control;
            if (ctrl!= null)
            {
                InitPanel(ctrl, NavigateType.next);
                if (wizardDialog != null)
                {
                    wizardDialog.NavigateNext.Focus();
                }
            }
        }

        public void Wizard_NavigatePrevious(object sender, EventArgs e)
        {
            // Mirrors Wizard_NavigateNext, except that an unknown named target, or the first panel
            // without named navigation, leaves the index unchanged and shows nothing new instead
            // of finishing.
            DesignablePanelWithNavigation panel = wizardPanels[wizardIndex] as DesignablePanelWithNavigation;
            if (panel != null)
            {
                if (!panel.TryPrevious())
                {
                    return;
                }
            }

            IWizardNavigation navigationController = wizardPanels[wizardIndex] as IWizardNavigation;
            if (navigationController != null && navigationController.SupportNamedNavigation)
            {
                if (wizardPanelNameMap.ContainsKey(navigationController.NavigatePreviousTarget))
                {
                    wizardIndex = wizardPanels.IndexOf(wizardPanelNameMap[navigationController.NavigatePreviousTarget]);
                }
                else
                {
                    return;
                }
            }
            else if (wizardIndex > 0)
            {
                wizardIndex--;
            }
            else
            {
                return;
            }

            Control ctrl = wizardPanels[wizardIndex] as Control;
            if (ctrl != null)
            {
                InitPanel(ctrl, NavigateType.back);
                if (wizardDialog != null)
                {
                    wizardDialog.NavigatePrevious.Focus();
                }
            }
        }

        public void RunWizard()
        {
            // Requires at least one panel. A manager can run again only after a run that
            // completed; a started, unfinished run throws.
            if (wizardPanels.Count == 0)
                throw new System.Exception("Must add panels to the wizard");
            
            if (wizardIndex != -1 && !complete)
                throw new System.Exception("Wizard has already been started");

            // Resetting the flag and index lets a completed wizard start over at the first panel.
            complete = false;
            wizardIndex = 0;
            Control ctrl = wizardPanels[wizardIndex] as Control;
            if (ctrl != null)
            {
                InitPanel(ctrl, NavigateType.next);
            }
            // The using block disposes the dialog once the modal call returns, so a later run
            // needs a new dialog from SetDialog.
            using(WizardBase dialog = wizardDialog as WizardBase)
            {
                dialog.Parent = Control.FromHandle(Autodesk.AutoCAD.ApplicationServices.Core.
                    Application.MainWindow.Handle);
                // ShowModalDialog blocks until the wizard form closes, so RunWizard returns only
                // after Finish, Cancel or another close has gone through Wizard_Closing.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(Autodesk.AutoCAD.ApplicationServices.Core.
                    Application.MainWindow.Handle, dialog, false);
            }
        }

        /// <summary>
        /// Save current dwg if it is unnamed yet.
        /// </summary>
        public bool SaveCurrentDwgBeforeExtract()
        {
            try
            {
                // DWGTITLED is 0 for a drawing never saved under a name. In that case the user is
                // prompted and the method returns false whatever is chosen; true comes back only
                // for a named drawing.
                short dwgtitled = (short)Autodesk.AutoCAD.ApplicationServices.Core.
                    Application.GetSystemVariable("DWGTITLED");

                if (dwgtitled == 0)
                {
                    TaskDialog td = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                        AcadTaskDialogs.AcDxWizardUnsavedDrawing, null);
                    if (td == null)
                        return false;

                    int result = td.Show(Autodesk.AutoCAD.ApplicationServices.Core.
                        Application.MainWindow.Handle);

                    if (AcadTaskDialogs.AcDxWizardUnsavedDrawing_SaveDrawingButon == result)
                    {
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.
                            Application.DocumentManager.MdiActiveDocument;
                        new FileSaveEventListener(doc);
                        // The SAVEAS command is queued to the document rather than run inline, so
                        // false is returned before the drawing is saved; the listener is attached
                        // first so it is in place when the save happens.
                        doc.SendStringToExecute("_saveas\n", true, false, false);
                    }

                    return false;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // A user break while reading the variable or showing the prompt yields false; any
                // other AutoCAD error is rethrown to the caller.
                if (ex.ErrorStatus == ErrorStatus.UserBreak)
                    return false;

                throw ex;
            }

            return true;
        }

        /// <param name="wizardPanel"></param>
        /// <param name="navType"></param>
        private void InitPanel(Control wizardPanel, NavigateType navType)
        {
            // Replaces whatever the UI root shows with this panel, docked to fill it. Next takes
            // its enabled state from EnableNavigateNext and its visibility from ShowNavigateNext,
            // while Previous and Finish each use one flag for both.
            wizardPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            IWizardPanel panelInfo = wizardPanel as IWizardPanel;

            wizardDialog.UIRoot.Controls.Clear();
            wizardDialog.NavigatePrevious.Enabled = panelInfo.ShowNavigatePrevious;
            wizardDialog.NavigatePrevious.Visible = panelInfo.ShowNavigatePrevious;

            wizardDialog.NavigateNext.Enabled = panelInfo.EnableNavigateNext;
            wizardDialog.NavigateNext.Visible = panelInfo.ShowNavigateNext;
            wizardDialog.NavigateFinish.Enabled = panelInfo.ShowNavigateFinish;
            wizardDialog.NavigateFinish.Visible = panelInfo.ShowNavigateFinish;
            wizardDialog.UIRoot.Controls.Add(wizardPanel);

            // InitPanel runs on the panel when it is reached forward or at the start, BackPanel
            // when it is reached by Previous or re-shown after a refused close.
            if (navType == NavigateType.next)
            {
                panelInfo.InitPanel();
            }
            else if (navType == NavigateType.back)
            {
                panelInfo.BackPanel();
            }

            IWizardNavigation panelNavigationInfo = wizardPanel as IWizardNavigation;
            // The title uses a 1-based panel number, so the third of five panels shows 3 and 5.
            // Every shown panel must also implement IWizardNavigation, since its NavigateName is
            // read here.
            int panelIndex = Panels.IndexOf(panelInfo) + 1;
            wizardDialog.UIRoot.Parent.Text = String.Format(LocalResources.GetString(
                "WizardTitle.FormatString"), panelNavigationInfo.NavigateName,
                panelIndex, Panels.Count);
        }
        
        /// <summary>
        /// Re-enables mouse and keyboard input to the AutoCAD main window through the Win32
        /// EnableWindow call.
        /// </summary>
        public void EndWizard()
        {
            EnableWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, true);
        }
    }

    // Allows the use of a wizard dialog including where to put navigation buttons and root
    // user interface
    public interface IWizardDialog
    {
        Button NavigatePrevious { get; }
        Button NavigateNext { get; }
        Button NavigateFinish { get; }
        Button NavigateCancel { get; }
        /// <summary>
        /// Hosts the current panel; InitPanel writes the window title into UIRoot's Parent, so
        /// UIRoot must sit inside a parent control.
        /// </summary>
        System.Windows.Forms.Panel UIRoot { get; }
    }

    public interface IWizardNavigation
    {
        /// <summary>
        /// When true, Next and Previous look up NavigateNextTarget or NavigatePreviousTarget among
        /// the registered NavigateName values instead of stepping by one.
        /// </summary>
        bool SupportNamedNavigation { get; }
        string NavigateName { get; }
        string NavigatePreviousTarget { get; }
        string NavigateNextTarget { get; }
    }

    // Controls whether a panel is allowed to show certain navigation features.
    // Note: For panels that derive from DesignablePanelWithNavigation the previous and next buttons
    // are determined by DesignablePanelWithNavigation
    public interface IWizardPanel
    {
        bool ShowNavigatePrevious { get; }
        bool ShowNavigateNext { get; }
        bool EnableNavigateNext { get; }
        bool ShowNavigateFinish { get; }
        bool ShowNavigateCancel { get; }

        void InitPanel();
        void BackPanel();
    }
}
