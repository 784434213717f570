/*
 * Runs data extraction from the AutoCAD command line, driving the one ExtractionManager held in
 * dxMan. DoDxUiAndExtract prompts for a settings file, or '~' for a file dialog through
 * BrowseLoadTemplate, and loads it into the wizard data and settings. It then checks that the
 * listed drawings exist. When the file carries the template extension, it asks where to save a
 * settings copy and opens that stream before extracting. It then populates the type, property and
 * report tables, writes the saved settings if a stream is open and calls Finish, closing the
 * stream on every exit path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DataExtraction;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;
using SaveFileDialog = Autodesk.AutoCAD.Windows.SaveFileDialog;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class DXCommandLine
    {
        /// <summary>
        /// Mirrors the flag bits that shlwapi's PathGetCharType returns; a character can carry
        /// several, so tests use a bitwise AND.
        /// </summary>
        public enum CharTypeFlags : uint
        {
            Invalid =       0,
            LongFileName =  1,
            ShortFileName = 2,
            Wildcard =      4,
            Separator =     8
        }
        [DllImport("shlwapi.dll", EntryPoint = "PathGetCharType")]
        private static extern CharTypeFlags PathGetCharType(char ch);

        internal const string KeywordsSource = "Objects Currentdwg Selectdwg Template";
        internal const string DxKeywordsSource = "Objects Selectdwg Template";
        /// <summary>
        /// YesKW and NoKW must match entries of this list, because the overwrite prompt's switch
        /// compares the chosen keyword with them.
        /// </summary>
        internal const string KeywordsYesNo = "Yes No";
        internal const string KeywordsOutput = "Csv Txt Xls Mdb";
        internal const string NoKW = "No";
        internal const string YesKW = "Yes";

        /// <summary>
        /// One manager per instance; the load, save and extraction steps all read and write its
        /// settings, wizard data and stream.
        /// </summary>
        internal ExtractionManager dxMan;

        public DXCommandLine()
        {
            dxMan = new ExtractionManager();

            // The command line can't insert tables after extraction, so turn that off.
            dxMan.WizardData.OutputPanelData.IsInsertTable = false;
        }

        //---------------------------------------------------------------------
        public void DoDxUiAndExtract()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            dxMan.WizardData.IsUsingTemplate = true;

            //
            // Get the template file name
            //
            bool hasTemplateFileName = false;
            // Loops until a file loads. Empty input, a missing file or an unreadable one asks
            // again, while a cancelled prompt or cancelled dialog ends the command.
            while (!hasTemplateFileName)
            {
                PromptStringOptions peTemplateFile = new PromptStringOptions(LocalResources.GetString("IDS_GETDXE_PROMPT"));
                peTemplateFile.AllowSpaces = true;

                PromptResult prTemplateFile = ed.GetString(peTemplateFile);

                // stop unless the input was accepted
                if (PromptStatus.OK != prTemplateFile.Status)
                    return;

                if (0 == prTemplateFile.StringResult.Length)
                    continue;

                // A lone '~' opens the file dialog instead; the dialog loads the file itself, so
                // success ends this loop directly.
                if (1 == prTemplateFile.StringResult.Length && "~" == prTemplateFile.StringResult)
                {
                    if (true == BrowseLoadTemplate(dxMan))
                    {
                        hasTemplateFileName = true;
                        continue;
                    }
                    return;
                }

                if (true != checkFile(prTemplateFile.StringResult))
                    continue;

                // Load the DXE file
                IDxExtractionSettings template = dxMan.LoadDxFile(prTemplateFile.StringResult);
                // LoadDxFile returns null for a file it cannot read. On success the template fills
                // both the wizard data and the manager's own settings object, whose Filename the
                // save step below reads.
                if (null != template)
                {
                    dxMan.WizardData.Load(template);

                    DxExtractionSettings dxSettings = (DxExtractionSettings)dxMan.ExtractionSettings;
                    dxSettings.CopyFrom(template);
                    hasTemplateFileName = true;
                    continue;
                }

                ed.WriteMessage(LocalResources.GetString("TemplateBad"));
            }

            // Any drawing listed by the settings that cannot be found stops the command before any
            // stream is opened.
            System.Collections.Generic.List<String> missing = dxMan.ValidateDxDrawingList();
            if (0 < missing.Count)
            {
                ed.WriteMessage(LocalResources.GetString("Template.FilesNotFound.CommandLine"));
                return;
            }
            //
            // Check if user want to save file (if original load is "dxe")
            //
            if (!DxUtil.IsStringValid(dxMan.ExtractionSettings.Filename))
            {
                // A settings object without a usable file name ends the command here, before
                // extraction.
                return;
            }
            bool bSave = false;
            FileInfo fiSource = new FileInfo(dxMan.ExtractionSettings.Filename);
            // Only a file with the template extension, compared ignoring case, leads to the save
            // prompt; its default answer is the same path with the extraction settings extension.
            if (0 == string.Compare(fiSource.Extension, Template.Extension(), true))
            {
                bSave = true;
                string szSaveFile = Path.ChangeExtension(fiSource.FullName, DxExtractionSettings.Extension());

                String sFmt = LocalResources.GetString("CommandLine.SavePrompt.Format");
                PromptStringOptions peSaveFile = new PromptStringOptions(sFmt);
                peSaveFile.AllowSpaces = true;
                peSaveFile.DefaultValue = szSaveFile;

                // Each pass asks once: break accepts szSaveFile, continue asks again, and return
                // ends the whole command.
                do
                {
                    PromptResult prSaveFile = ed.GetString(peSaveFile);
                    // stop unless the input was accepted
                    if (PromptStatus.OK != prSaveFile.Status)
                        return;

                    szSaveFile = prSaveFile.StringResult;
                    if (0 == szSaveFile.Length)
                        continue;

                    // A browsed name goes straight to opening the stream, without
                    // ValidateOutputFilename or the overwrite question.
                    if ("~" == szSaveFile)
                    {
                        szSaveFile = BrowseSaveTemplate();
                        if (null == szSaveFile)
                            return;
                        break;
                    }

                    // ValidateOutputFilename may append the default extension to szSaveFile, so
                    // the existence check below sees the final name.
                    if (ValidateOutputFilename(ref szSaveFile) != true)
                        continue;

                    FileInfo fiDest = new FileInfo(szSaveFile);
                    if (fiDest.Exists)
                    {
                        // File already exists.  Overwrite?
                        PromptKeywordOptions pkoYesNo = new PromptKeywordOptions(LocalResources.GetString("CommandLine.OverwritePrompt") + LocalResources.GetString("IDS_YESNO_KEYWORDS_PROMPT"), KeywordsYesNo);
                        // Pressing Enter picks Yes.
                        pkoYesNo.Keywords.Default = YesKW;

                        prSaveFile = ed.GetKeywords(pkoYesNo);
                        if (PromptStatus.OK != prSaveFile.Status)
                            return;

                        // Inside the switch, break only leaves the switch, so Yes reaches the
                        // loop's break and keeps the name; No's continue re-runs the do-while and
                        // asks again.
                        switch (prSaveFile.StringResult)
                        {
                            case YesKW:
                                break;
                            case NoKW:
                                continue;
                            default:
                                return;
                        }
                    }
                    break;
                } while (true);

                // The save stream is opened before extraction, so a file that cannot be opened
                // stops the command before any table is populated.
                try
                {
                    dxMan.OpenStream(szSaveFile);
                }
                catch (Exception)
                {
                    ed.WriteMessage(LocalResources.GetString("CommandLine.SaveFailure"));
                    if (null != dxMan.Stream)
                        dxMan.CloseStream();
                    return;
                }
            }
            //
            // Do the rest of the extraction
            //
            try
            {
                // The three tables are filled in this order, before the settings are saved and
                // before Finish is called.
                dxMan.PopulateTypeTable(true);
                dxMan.PopulatePropertyTable(true);
                dxMan.PopulateReportTable(true);

                // Do any specified saving
                if (bSave && null != dxMan.Stream)
                {
                    // WizardData.Save copies the wizard state into the settings object, which is
                    // then written to the stream opened above.
                    try
                    {
                        DxExtractionSettings dxSettings = (DxExtractionSettings)dxMan.ExtractionSettings;
                        dxMan.WizardData.Save(dxSettings);

                        // The stream was opened without truncating; a shorter file would keep
                        // the old file's tail.
                        dxMan.Stream.SetLength(0);
                        dxSettings.Save(dxMan.Stream);
                        dxMan.CloseStream();
                    }
                    catch (Exception)
                    {
                        ed.WriteMessage(LocalResources.GetString("CommandLine.SaveFailure"));
                        // This return still passes through the finally block, which closes the
                        // stream left open by the failed save.
                        return;
                    }
                }

                dxMan.Finish(true);
            }
            catch (Exception ex)
            {
                // Any failure in population, saving setup or Finish is asserted and its message
                // echoed to the command line; the finally block still closes the stream.
                DebugUtil.Assert(false, ex.Message);
                ed.WriteMessage(ex.Message);
                return;
            }
            finally
            {
                if (null != dxMan.Stream)
                {
                    dxMan.CloseStream();
                } // Release the stream if we're still hanging on to it
            }
        }

        //-----------------------------------------------------------------------------
        private string BrowseSaveTemplate()
        {
            try
            {
                SaveFileDialog.SaveFileDialogFlags nOptions = SaveFileDialog.SaveFileDialogFlags.ForceFileSystem |
                        SaveFileDialog.SaveFileDialogFlags.NoShortcutTranslation |
                        SaveFileDialog.SaveFileDialogFlags.NoTestFileCreate;

                // The dialog starts in the user's Personal folder, with a trailing backslash added
                // when missing.
                string szInitialFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                if (!(szInitialFolder.EndsWith(@"\")))
                {
                    szInitialFolder += @"\";
                }

                SaveFileDialog dlg = new SaveFileDialog(LocalResources.GetString("SaveDataExtractionDialog"), szInitialFolder, "dxe", "AcDxSaveDxDialog", nOptions);

                // Both cancel and any exception give null, which DoDxUiAndExtract treats as ending
                // the command.
                if (DialogResult.Cancel == dlg.ShowDialog())
                {
                    // user cancelled, no file to return
                    return null;
                }

                return dlg.Filename;
            }
            catch (System.IO.IOException eException)
            {
                DebugUtil.Assert(false, eException.Message);
                return null;
            }
            catch (Exception eException)
            {
                DebugUtil.Assert(false, eException.Message);
                return null;
            }
        }

        //--------------------------------------------------------------------------
        internal static bool checkFile(string strFileName)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // File.Exists also gives false for null, empty or malformed names, so they get the
            // same message.
            if (false == File.Exists(strFileName))
            {
                ed.WriteMessage(LocalResources.GetString("InvalidName"));
                return false;
            }
            return true;
        }

        //-----------------------------------------------------------------------------
        internal static bool BrowseLoadTemplate(ExtractionManager em)
        {
            OpenFileDialog.OpenFileDialogFlags nOptions = OpenFileDialog.OpenFileDialogFlags.ForceFileSystem |
                    OpenFileDialog.OpenFileDialogFlags.NoShortcutTranslation |
                    OpenFileDialog.OpenFileDialogFlags.NoUrls |
                    OpenFileDialog.OpenFileDialogFlags.NoDereferenceLinks;

            // Offers dxe and blk files. The dialog reopens after each file that fails to load,
            // until one loads (true) or the user cancels (false).
            OpenFileDialog openDialog = new OpenFileDialog(LocalResources.GetString("OpenDialog"), "", "dxe;blk", "AcDxBeginPanel",
                                                           nOptions);
            bool looping = true;
            while (looping)
            {
                if (DialogResult.OK == openDialog.ShowDialog())
                {

                    IDxExtractionSettings template = em.LoadDxFile(openDialog.Filename);
                    if (template != null)
                    {
                        em.WizardData.Load(template);

                        DxExtractionSettings dxSettings = (DxExtractionSettings)em.ExtractionSettings;
                        dxSettings.CopyFrom(template);
                        looping = false;
                        return true;
                    }
                    // Shows the load error in a message box titled with the product name, then the
                    // loop reopens the dialog.
                    MessageBox.Show(LocalResources.GetString("TemplateBad"), String.Format(LocalResources.GetString("MsgTitle"), HostApplicationServices.Current.Product.ToString()), MessageBoxButtons.OK);
                }
                else
                {
                    looping = false;
                }
            }
            return false;
        }

        //-----------------------------------------------------------------------
        //
        // Returns true if the input is a legal path, false otherwise; a name without an extension
        // gets the .dxe extension.
        //
        private bool ValidateOutputFilename(ref string sUserInput)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                // Check that the filename string has a valid file extension, put a file extension on it if not
                //
                string sExt = Path.GetExtension(sUserInput);
                CharTypeFlags ctfType;

                // sExt was read from the unchanged input, so a name like report gets the default
                // extension appended while report.csv keeps its own.
                string sFilename = sUserInput;

                // Reject names that contain wildcard characters
                foreach (char ch in sFilename.ToCharArray())
                {
                    // PathGetCharType classifies one character; any wildcard such as '*' or '?'
                    // rejects the name, so out*.csv returns false.
                    ctfType = PathGetCharType(ch);
                    if ( (ctfType & CharTypeFlags.Wildcard) != 0 )
                    {
                        return false;
                    }

                }

                // The FileInfo constructor throws for malformed or too long paths, caught below as
                // a false result.
                FileInfo fi = new FileInfo(sFilename);
                // A name ending in a directory separator, such as C:\data\, has an empty Name and
                // is rejected.
                if (("" == fi.Name))
                {
                    return false;
                }
                else
                {
                    // The default extension is added to the caller's name.
                    if ("" == sExt)
                    {
                        // Default to .dxe
                        sUserInput = sFilename + DxExtractionSettings.Extension();
                    }
                }
            }
            catch (PathTooLongException)
            {
                // Each caught exception means the path cannot be used, so the caller's prompt asks
                // again instead of the command failing.
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        //---------------------------------------------------------------------
        private void SaveDxeFile(string filename)
        {
            // Writes the wizard data into the settings and then into filename, truncating first so
            // no old bytes remain; the stream is not closed here.
            DxExtractionSettings ds = (DxExtractionSettings)dxMan.ExtractionSettings;

            dxMan.WizardData.Save(ds);

            dxMan.OpenStream(filename);

            dxMan.Stream.SetLength(0);
            ds.Save(dxMan.Stream);
        }

    }
}
