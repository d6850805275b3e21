/*
 * Runs the create, duplicate, delete, import and export actions of a library list screen for
 * target libraries, and sets which action buttons are enabled. Each action handler asks the user
 * through the shower (prompts, dialogs, wait dialogs), calls into the target library model, and on
 * success calls ReloadListAndRefreshWidgets so the list and buttons match the model again. The
 * same model object is handed to the base class and also kept in _targetLibraryModel, and the
 * shower is also kept as _showerWaitDialog. Errors from the model are caught in each handler and
 * shown as message boxes rather than passed up. A nested NUnit fixture checks these paths with
 * hand-written mocks and Rhino Mocks expectations.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ATSIICore;
using ATSIICore.Editors;
using ATSIICore.Library;
using GenericGUI;
using GenericGUI.Forms;
using LibraryUI;
using NUnit.Framework;
using TargetLibrary.Data;
using Rhino.Mocks;
using Rhino.Mocks.Constraints;
using AlraLio.Help.UI;
using AlraLio.Utility.IniFile;
using AlraLio.Utility.Rhino;

namespace TargetLibrary
{
    public class TargetLibraryController : LibraryController, IValidLibraryNameDeterminer
    {
        #region Overrides

        /// <summary>
        /// Lets the base class decide whether an editor type belongs to this controller; only the
        /// target library editor type matches.
        /// </summary>
        protected override bool IsMatchingEditorType(EEditorType editorType)
        {
            return editorType == EEditorType.TargetLibraryEditor;
        }

        /// <summary>
        /// Asks for a name in a name dialog and creates an empty library with it. Returns the new
        /// name on success. Returns an empty string if the name step returns false or if creation
        /// throws; in the throwing case the error is shown and the list is not reloaded.
        /// </summary>
        protected override string CreateEventHandler()
        {
            AlraLio.Localization.ResourceBundle resourceBundle = ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary();
            String title = String.Format(resourceBundle.GetString("Create: {0}"), m_model.GetLibraryType());
            String strLabel = resourceBundle.GetString("TargetLibraryName");
            String strButton = resourceBundle.GetString("Finish");
            // The trailing true and the button text go to the five-argument overload; the test
            // expects the exact texts "Create: Target Library", "" and "Target Library Name", and
            // a "Finish" button.
            INameUserControl nameControl = _uiFactory.CreateNameUserControl(title, String.Empty, strLabel, true, strButton);
            // GetGoodItemNameInformation is overridable, so the tests can replace it and push a
            // chosen name into the control.
            if (GetGoodItemNameInformation(nameControl))
            {
                try
                {
                    // Only the name comes from the user; the other four arguments are always null
                    // or 0 here, and the test mock records them.
                    _targetLibraryModel.CreateTargetLibrary(nameControl.ItemName, null, 0, null, 0);
                    // Runs only after creation succeeds, so a failed create leaves the list and
                    // button counts unchanged, as testCreateEventHandler_Error checks.
                    ReloadListAndRefreshWidgets();
                    return nameControl.ItemName;
                }
                catch (Exception exception)
                {
                    m_shower.PopupErrorMessageBox(exception);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Typed reference to the same model the base class receives, used for target-library-only
        /// calls such as CreateTargetLibrary, IsLastRemoveComplete and WriteLibrary.
        /// </summary>
        private readonly TargetLibraryModel _targetLibraryModel;
        /// <summary>
        /// The same object passed to the base as the shower, kept with its concrete type so
        /// ShowWaitDialog can be called without a cast.
        /// </summary>
        private readonly ShowerWaitDialog _showerWaitDialog;
        private readonly UIFactory _uiFactory;
        private readonly ITargetLibraryImporter _targetLibraryImporter;
        /// <summary>
        /// Shared state for the duplicate dialog; its selected source library is set before each
        /// duplicate dialog is shown. The test controller passes null here.
        /// </summary>
        private readonly DuplicateTargetLibraryModel _duplicateTargetLibraryModel;

        /// <summary>
        /// Reloads the selection list first and then recomputes button states, so the enabled flags
        /// are based on the freshly loaded selection.
        /// </summary>
        private void ReloadListAndRefreshWidgets()
        {
            this.ReloadSelectionList();
            this.RefreshWidgetsEnabled();
        }

        protected override void EditEventHandler()
        {
        }

        /// <summary>
        /// Opens the duplicate dialog for the selected library and reloads the list only if the
        /// dialog closes with OK. Any exception, including one from the dialog or presenter, is
        /// shown as an error box.
        /// </summary>
        protected override void DuplicateEventHandler()
        {
            try
            {
                DlgDuplicateTargetLibrary dlgTargetLibrary = new DlgDuplicateTargetLibrary();
                // If the base model is not a TargetLibraryModel, no dialog is shown and the
                // handler only disposes the unused dialog.
                if (m_model is TargetLibraryModel)
                {
                    TargetLibraryModel model = ((TargetLibraryModel)m_model);
                    string sourceLibrary = model.GetSelectedLibraryName();
                    // The source library must be set on the shared duplicate model before the
                    // presenter and dialog use it.
                    _duplicateTargetLibraryModel.SetSelectedSourceLibrary(sourceLibrary);
                    // The presenter instance is not kept; it is given the model, dialog and shower
                    // before the dialog is shown.
                    new DuplicateTargetLibraryPresenter(_duplicateTargetLibraryModel, dlgTargetLibrary, m_shower);
                    if (dlgTargetLibrary.ShowDialog(m_userControl) == System.Windows.Forms.DialogResult.OK)
                    {
                        ReloadListAndRefreshWidgets();
                    }
                }
                // Reached only when no exception occurred above; on an exception the catch block
                // runs instead.
                dlgTargetLibrary.Dispose();
            }
            catch (Exception exception)
            {
                m_shower.PopupErrorMessageBox(exception);
            }
        }

        /// <summary>
        /// Deletes the selected library after a yes/no confirmation, running the removal inside a
        /// wait dialog. The handler does nothing without a selection. A No answer skips removal and
        /// reload. After a Yes the list is reloaded, even if removal threw.
        /// </summary>
        protected override void DeleteEventHandler()
        {
            if (this.m_model.IsItemSelectionListSelected)
            {
                string strLibraryType = this.m_model.GetLibraryType();
                // The display name is the entry at ItemListIndex in the model's item name list;
                // the delete tests add one name and set the index to 0 so this lookup succeeds.
                string strLibraryName = (string)this.m_model.GetItemNames()[this.m_model.ItemListIndex];
                if (this.m_shower.PopupYesNoMessageBox(
                    string.Format(
                        ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString(
                            "Delete operation will attempt to permanently delete {0} [ {1} ]. All Targets found in this library that are not part of a Project Template will also be deleted. The library will remain if all Targets could not be deleted. Are you sure you want to continue?"),
                        strLibraryType,
                        strLibraryName),
                    ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Delete Confirmation")))
                {
                    // ShowWaitDialog gets DeleteLibraryLongTask and m_model; the task casts that
                    // object back to TargetLibraryModel and calls RemoveSelectedItem on it.
                    try
                    {
                        ((ShowerWaitDialog)this.m_shower).ShowWaitDialog(new DeleteLibraryLongTask(), this.m_model,
                                                     ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().
                                                         GetString("Deleting Target Library"));
                        // Checked after the wait dialog returns, so it depends on the removal
                        // having finished by then. A partial removal (some targets kept) leaves
                        // the library, and the user is told with a plain message box rather than
                        // an error.
                        if (!_targetLibraryModel.IsLastRemoveComplete())
                        {
                            m_shower.PopupMessageBox(String.Format(
                                                         ResourceBundleTargetLibrary.
                                                             GetResourceBundleTargetLibrary().GetString(
                                                             "Could not remove {0} [ {1} ] because some Targets were not able to be removed.  Unused Targets have been deleted."),
                                                         strLibraryType, strLibraryName));
                        }
                    }
                    catch (Exception exception)
                    {
                        this.m_shower.PopupErrorMessageBox(exception);
                    }
                    // Outside the try block so the list is refreshed both after success and after
                    // a removal error. testDeleteEventHandler_Error checks that reload and refresh
                    // each ran once.
                    ReloadListAndRefreshWidgets();
                }
            }
        }

        /// <summary>
        /// Lets the user pick one or more files and imports them one by one. A null result from the
        /// file dialog means cancel and nothing happens. A failure in one file is reported and the
        /// loop moves on to the next file.
        /// </summary>
        protected override void ImportEventHandler()
        {
            string strFileFilter = m_model.GetFileFilterString(true);
            string strLibraryType = m_model.GetLibraryType();
            // The starting folder comes from the INI settings; the import tests expect it to be an
            // empty string with the testing INI factory.
            string strImportDirectory = _ats2INIFile.GetImportFileDirectory();
            string[] straImportFileNames = m_shower.PopupImportFilesDialog(strFileFilter, strLibraryType, strImportDirectory);
            if (straImportFileNames != null)
            {
                foreach (string strSourceFile in straImportFileNames)
                {
                    // Stored before the import is tried, so the last chosen file's directory is
                    // kept even if that import fails.
                    _ats2INIFile.SetImportFileDirectory(strSourceFile);

                    try
                    {
                        // The controller passes itself, which implements
                        // IValidLibraryNameDeterminer, so the importer has access to
                        // GetValidLibraryName for name clashes.
                        _targetLibraryImporter.ImportFile(strSourceFile, this);
                        // Runs after each successful file, so with three files that all import,
                        // the list is reloaded three times.
                        this.ReloadListAndRefreshWidgets();
                    }
                    catch (Exception exception)
                    {
                        // Uses the two-string error box: the text is the "Could not import"
                        // message plus a line break and the exception message, and the detail is
                        // the stack trace.
                        this.m_shower.PopupErrorMessageBox(
                          String.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Could not import [ {0} ]"), strSourceFile)
                          + "\r\n" + exception.Message, exception.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Wait-dialog task for delete; the object passed to DoTask must be a TargetLibraryModel or
        /// the cast throws.
        /// </summary>
        private class DeleteLibraryLongTask : ILongTask
        {
            public void DoTask(object obj)
            {
                ((TargetLibraryModel)obj).RemoveSelectedItem();
            }
        }

        /// <summary>
        /// Resolves an import name clash. If the name is not in the library it is returned
        /// unchanged. If it is, a Yes answer opens the rename dialog and a No answer returns null.
        /// Example: importing "Inks" when "Inks" exists and answering No gives null.
        /// </summary>
        public string GetValidLibraryName(string targetLibraryName)
        {
            if (m_model.IsItemInLibrary(targetLibraryName))
            {
                var resourceBundle = ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary();
                if (this.m_shower.PopupYesNoMessageBox(
                    string.Format(
                        resourceBundle.GetString(
                            "Target library [ {0} ] already exists.  Would you like to specify a different name for the imported library?"),
                        targetLibraryName), resourceBundle.GetString("Duplicate Target Library")))
                {
                    // Can itself return null when the name step in GetChangedTargetLibraryName
                    // returns false, so callers must handle null on both branches.
                    targetLibraryName = GetChangedTargetLibraryName(targetLibraryName);
                }
                else
                {
                    targetLibraryName = null;
                }
            }
            return targetLibraryName;
        }

        /// <summary>
        /// Shows a rename dialog pre-filled with the clashing name, using the three-argument
        /// overload. Returns the name the user entered, or null if the name step returns false.
        /// </summary>
        private string GetChangedTargetLibraryName(string libraryName)
        {
            string title = String.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Rename: {0}"), m_model.GetLibraryType());
            INameUserControl nameControl = _uiFactory.CreateNameUserControl(title, libraryName, true);
            if (GetGoodItemNameInformation(nameControl))
            {
                return nameControl.ItemName;
            }
            return null;
        }

        /// <summary>
        /// Exports the selected library to a file the user picks, with the library name as the
        /// default file name. A null file name means cancel, and no wait dialog is shown. Write
        /// errors are caught and shown as an error box.
        /// </summary>
        protected override void ExportEventHandler()
        {
            string strSelectedLibraryName = _targetLibraryModel.GetSelectedLibraryName();
            var fileName = m_shower.PopupExportFileDialogWithDefaultFileName(m_model.GetFileFilterString(false), strSelectedLibraryName);
            if (fileName != null)
            {
                try
                {
                    // The work runs inside the wait dialog; the lambda ignores its argument, which
                    // is why null is passed as the task object. The test shower runs the task at
                    // once, so an exception from the write reaches this catch.
                    _showerWaitDialog.ShowWaitDialog(new GenericLongTask(a =>
                    {
                        // The format is picked from the extension without regard to case:
                        // "Lib.CXF" and "lib.cxf" both take the .cxf branch, and any other name,
                        // such as "lib.ttl", goes to WriteLibrary.
                        if (fileName.ToLower().EndsWith(".cxf"))
                        {
                            // The .cxf writer also needs the system colorimetric measurement
                            // condition from the measurement options.
                            _targetLibraryModel.WriteCxfLibrary(strSelectedLibraryName, fileName, _measurementOptions.GetSystemColorimetricMeasurementCondition());
                        }
                        else
                        {
                            _targetLibraryModel.WriteLibrary(strSelectedLibraryName, fileName);
                        }
                    }), null, ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Exporting Target Library ...")
                    );
                }
                catch (Exception exception)
                {
                    this.m_shower.PopupErrorMessageBox(exception);
                }
            }
        }
        #endregion

        /// <summary>
        /// Passes the shared dependencies to the base class and keeps the target-library-specific
        /// ones. The same targetLibraryModel and shower objects are stored both in the base class
        /// and in the typed fields below.
        /// </summary>
        public TargetLibraryController(
            ILibraryUserControl userControl,
            IEditorActionsView actionsView,
            TargetLibraryModel targetLibraryModel,
            ShowerWaitDialog shower,
            HelpEvent helpEvent,
            UIFactory uiFactory,
            ITargetLibraryImporter targetLibraryImporter,
            ATS2IniFile ats2INIFile,
            InstrumentOptions instrumentOptions,
            IMeasurementOptions measurementOptions,
            DuplicateTargetLibraryModel duplicateTargetLibraryModel)
            : base(userControl, actionsView, targetLibraryModel, shower, helpEvent, ats2INIFile, instrumentOptions, measurementOptions)
        {
            _targetLibraryModel = targetLibraryModel;
            _showerWaitDialog = shower;
            _uiFactory = uiFactory;
            _targetLibraryImporter = targetLibraryImporter;
            _duplicateTargetLibraryModel = duplicateTargetLibraryModel;
        }

        /// <summary>
        /// Sets the action button states from the current selection. Create and Import are on and
        /// Edit is off in every case. With a selection, Delete follows CanRemoveSelectedItem, and
        /// Export and Duplicate follow CanExportSelectedItem. Without a selection, Delete, Export,
        /// Duplicate and Rename are off.
        /// </summary>
        protected override void RefreshWidgetsEnabled()
        {
            bool bSelected = this.m_model.IsItemSelectionListSelected;

            this.ActionsView.CreateEnabled = true;
            this.ActionsView.EditEnabled = false;

            if (bSelected)
            {
                this.ActionsView.DeleteEnabled = this.m_model.CanRemoveSelectedItem();
                // The null check means Export and Duplicate stay off when no typed model is held.
                // Example: selected, CanExportSelectedItem false, so Export and Duplicate are both
                // off while Rename is on.
                bool bEnabled = _targetLibraryModel != null && _targetLibraryModel.CanExportSelectedItem;
                this.ActionsView.ExportEnabled = bEnabled;
                this.ActionsView.DuplicateEnabled = bEnabled;

                // When the model reports the selected library as the special kind checked by this
                // call, Rename, Delete, Export and Duplicate are all forced off; only Import stays
                // on, along with Create.
                if (_targetLibraryModel != null && _targetLibraryModel.IsPantoneLive())
                {
                    ActionsView.RenameEnabled = false;
                    ActionsView.DeleteEnabled = false;
                    ActionsView.ExportEnabled = false;
                    ActionsView.DuplicateEnabled = false;
                    ActionsView.ImportEnabled = true;
                    // The early return skips the final lines that would turn Rename back on for a
                    // selection.
                    return;
                }
            }
            else
            {
                this.ActionsView.DeleteEnabled = false;
                this.ActionsView.ExportEnabled = false;
                this.ActionsView.DuplicateEnabled = false;
            }

            // Rename follows the selection alone: on whenever something is selected and this point
            // is reached.
            this.ActionsView.RenameEnabled = bSelected;
            this.ActionsView.ImportEnabled = true;
        }

        /// <summary>
        /// Tests the controller with hand-written mocks for the model, shower and list control, and
        /// Rhino Mocks for the UI factory, name control and importer. MockTestClass provides the
        /// Mocks repository, SetupImpl and ReplayAndVerify.
        /// </summary>
        [TestFixture]
        public class TargetLibraryControllerTest : MockTestClass
        {
            #region Mocks

            public class LibraryUserControlMock : LibraryUserControl
            {
                #region LibraryUserControl Implementation
                public ArrayList m_arrayListSelectionList;
                /// <summary>
                /// Records the list instead of showing it, so tests can inspect what the controller
                /// reloaded.
                /// </summary>
                public override void ReloadSelectionList(ArrayList list, int iIndexToSelect)
                {
                    this.m_arrayListSelectionList = list;
                }
                #endregion
            }

            /// <summary>
            /// Model mock whose public fields set return values and record calls. Exceptions stored
            /// in the m_ex... fields are thrown by the matching method so tests can drive error
            /// paths.
            /// </summary>
            public class TargetLibraryModelMock : TargetLibraryModel
            {
                public bool m_bCanRemoveSelectedItem = true;
                public bool m_bIsLastRemoveComplete = false;
                public bool m_bIsItemSelectionListSelected = false;
                public int m_iReloadItemNamesCalled = 0;
                public bool m_bRemoveSelectedItemCalled = false;
                public Exception m_exRemoveSelectedItem = null;
                public ArrayList m_arrGetItemNames = new ArrayList();
                public string m_strCreateTargetLibraryName;
                public string PLPaletteOID;
                public int PLVersion;
                public int PLStatus;
                public Exception m_exCreateTargetLibrary = null;
                public string m_selectedLibraryName;
                public string m_writeLibraryName;
                public string m_writeLibraryFileName;
                public Exception m_WriteLibraryException = null;

                public override bool IsLastRemoveComplete()
                {
                    return m_bIsLastRemoveComplete;
                }

                public override bool IsItemSelectionListSelected
                {
                    get { return this.m_bIsItemSelectionListSelected; }
                }

                public override bool CanRemoveSelectedItem()
                {
                    return m_bCanRemoveSelectedItem;
                }

                public override void ReloadItemNames()
                {
                    m_iReloadItemNamesCalled++;
                }

                /// <summary>
                /// Throws before setting the called flag, so a failing removal leaves
                /// m_bRemoveSelectedItemCalled false, as testDeleteEventHandler_Error asserts.
                /// </summary>
                public override void RemoveSelectedItem()
                {
                    if (m_exRemoveSelectedItem != null)
                    {
                        throw m_exRemoveSelectedItem;
                    }

                    this.m_bRemoveSelectedItemCalled = true;
                }

                public override ArrayList GetItemNames()
                {
                    return m_arrGetItemNames;
                }

                /// <summary>
                /// Throws before recording anything, so after a failing create
                /// m_strCreateTargetLibraryName stays null.
                /// </summary>
                public override void CreateTargetLibrary(string strLibraryName, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus)
                {
                    if (m_exCreateTargetLibrary != null)
                    {
                        throw m_exCreateTargetLibrary;
                    }

                    m_strCreateTargetLibraryName = strLibraryName;
                    this.PLPaletteOID = plPaletteOID;
                    this.PLVersion = plVersion;
                    this.PLStatus = plStatus;
                }

                public override string GetSelectedLibraryName()
                {
                    return m_selectedLibraryName;
                }

                /// <summary>
                /// Records the arguments before throwing, so the export error test can still check
                /// which library and file were used.
                /// </summary>
                public override void WriteLibrary(string libraryName, string fileName)
                {
                    m_writeLibraryName = libraryName;
                    m_writeLibraryFileName = fileName;
                    if (m_WriteLibraryException != null)
                    {
                        throw m_WriteLibraryException;
                    }
                }

                public string IsItemInLibrary_name;
                public bool IsItemInLibrary_Return;
                public override bool IsItemInLibrary(string name)
                {
                    IsItemInLibrary_name = name;
                    return IsItemInLibrary_Return;
                }

                public bool CanExportSelectedItem_Return;
                public override bool CanExportSelectedItem
                {
                    get { return CanExportSelectedItem_Return; }
                }

                /// <summary>
                /// Same filter for import and export; tests compare the shower's recorded filter
                /// against this value.
                /// </summary>
                public override string GetFileFilterString(bool bForImport)
                {
                    return "Target Tolerance Library files (*.ttl)|*.ttl|Mif Files (*.mif)|*.mif|CxF and CxF2 Files (*.cxf)|*.cxf";
                }
            }

            /// <summary>
            /// Shower mock that records calls and returns preset answers instead of showing
            /// windows.
            /// </summary>
            public class ShowerMock : ShowerWaitDialog
            {
                public int m_iShowWaitDialogCalled;
                public bool m_bPopupDialogAndBlockCalled = false;
                public Form m_poppedUpForm = null;
                public string m_changeName = null;
                public bool m_bYesNoResult = false;
                public bool m_bPopupYesNoMessageBoxCalled = false;
                public Exception m_exPopupErrorMessageBox = null;

                /// <summary>
                /// Base is given null; none of the overridden members below use the base state.
                /// </summary>
                public ShowerMock()
                    : base(null)
                {
                }

                /// <summary>
                /// Runs the task at once on the calling thread, so exceptions from the task reach
                /// the controller's catch blocks and results are ready on return.
                /// </summary>
                public override void ShowWaitDialog(ILongTask longTask, object obj, string strTitle)
                {
                    this.m_iShowWaitDialogCalled++;
                    longTask.DoTask(obj);
                }

                /// <summary>
                /// Simulates a user typing m_changeName into a rename form and pressing OK.
                /// </summary>
                public override DialogResult PopupDialogAndBlock(Form form)
                {
                    if (form is FrmEditName)
                    {
                        (form as FrmEditName).ItemName = m_changeName;
                    }
                    this.m_bPopupDialogAndBlockCalled = true;
                    this.m_poppedUpForm = form;
                    return DialogResult.OK;
                }

                public override bool PopupYesNoMessageBox(string message, string title)
                {
                    m_bPopupYesNoMessageBoxCalled = true;
                    return m_bYesNoResult;
                }

                /// <summary>
                /// Keeps the exception so tests can check it is the very instance thrown by the
                /// model.
                /// </summary>
                public override void PopupErrorMessageBox(Exception ex)
                {
                    m_exPopupErrorMessageBox = ex;
                }

                public string PopupErrorMessageBox_strErrorText;
                public string PopupErrorMessageBox_strErrorDetail;
                public override void PopupErrorMessageBox(string strErrorText, string strErrorDetail)
                {
                    PopupErrorMessageBox_strErrorText = strErrorText;
                    PopupErrorMessageBox_strErrorDetail = strErrorDetail;
                }

                public int m_iPopupMessageBoxCalled = 0;
                public override void PopupMessageBox(string message)
                {
                    m_iPopupMessageBoxCalled++;
                }

                public string m_exportFName;
                public string m_exportFileFilter;
                public string m_exportDefaultFileName;
                /// <summary>
                /// Returns m_exportFName as the chosen file; leaving it null simulates cancel.
                /// </summary>
                public override string PopupExportFileDialogWithDefaultFileName(string fileFilter, string strDefaultFileName)
                {
                    this.m_exportFileFilter = fileFilter;
                    this.m_exportDefaultFileName = strDefaultFileName;
                    return m_exportFName;
                }

                public string[] m_importFNames;
                public string m_importFileFilter;
                public string m_importLibraryType;
                public string m_importDirectory;
                /// <summary>
                /// Returns m_importFNames as the chosen files; leaving it null simulates cancel.
                /// </summary>
                public override string[] PopupImportFilesDialog(string fileFilter, string libraryType, string importDirectory)
                {
                    this.m_importFileFilter = fileFilter;
                    this.m_importLibraryType = libraryType;
                    this.m_importDirectory = importDirectory;
                    return m_importFNames;
                }
            }

            /// <summary>
            /// Controller subclass that replaces the name step and counts reloads and refreshes
            /// while still running the real code. It passes null as the duplicate model.
            /// </summary>
            public class TargetLibraryControllerMock : TargetLibraryController
            {
                public INameUserControl m_nameCheckedUserControl;
                public bool m_bGetGoodItemNameInformationVal = true;
                public string m_strNewName;
                public int m_RefreshWidgetsEnabled = 0;
                public int m_ReloadSelectionList = 0;

                public TargetLibraryControllerMock(ILibraryUserControl userControl, IEditorActionsView actionsView,
                    TargetLibraryModel model, ShowerWaitDialog shower, HelpEvent helpEvent, UIFactory uiFactory, ITargetLibraryImporter targetLibraryImporter, ATS2IniFile ats2INIFile, InstrumentOptions instrumentOptions, IMeasurementOptions measurementOptions)
                    : base(userControl, actionsView, model, shower, helpEvent, uiFactory, targetLibraryImporter, ats2INIFile, instrumentOptions, measurementOptions, null)
                {

                }

                /// <summary>
                /// Stands in for the name dialog: it records the control, writes m_strNewName into
                /// it when set, and returns the preset result.
                /// </summary>
                protected override bool GetGoodItemNameInformation(INameUserControl nameControl)
                {
                    m_nameCheckedUserControl = nameControl;
                    if (m_strNewName != null)
                    {
                        nameControl.ItemName = m_strNewName;
                    }
                    return m_bGetGoodItemNameInformationVal;
                }

                protected override void RefreshWidgetsEnabled()
                {
                    m_RefreshWidgetsEnabled++;
                    base.RefreshWidgetsEnabled();
                }

                public override void ReloadSelectionList()
                {
                    m_ReloadSelectionList++;
                    base.ReloadSelectionList();
                }
            }

            public class HelpEventMock : HelpEvent
            {
            }

            /// <summary>
            /// Accepts only a tint of 75; nothing else in these tests refers to it.
            /// </summary>
            [Serializable]
            internal class ValidPrintContrastMock : IValidPrintContrast
            {
                public bool IsValidPrintContrast(int iTint)
                {
                    return iTint == 75;
                }
            }
            #endregion

            private LibraryUserControlMock m_libraryUserControlMock;
            private EditorActionsViewMock _actionsViewMock;
            private TargetLibraryModelMock m_modelMock;
            private ShowerMock m_showerMock;
            private HelpEvent m_helpEvent;
            private UIFactory _uiFactoryMock;
            private TargetLibraryControllerMock m_controller;
            private INameUserControl _nameUserControlMock;
            private ITargetLibraryImporter _targetLibraryImporterMock;
            private ATS2IniFile m_ats2INIFile;
            private InstrumentOptions m_instrumentOptions;
            private IMeasurementOptions _measurementOptions;

            /// <summary>
            /// Builds fresh mocks and a new controller before each test. The counters are reset
            /// after construction, so tests measure only calls made by the handler under test.
            /// </summary>
            protected override void SetupImpl()
            {
                m_libraryUserControlMock = new LibraryUserControlMock();
                _actionsViewMock = new EditorActionsViewMock();
                m_modelMock = new TargetLibraryModelMock();
                m_showerMock = new ShowerMock();
                m_helpEvent = new HelpEventMock();
                // Rhino Mocks objects start in record mode; expectations set before
                // ReplayAndVerify are checked when it runs.
                _uiFactoryMock = Mocks.CreateMock<UIFactory>();
                _targetLibraryImporterMock = Mocks.CreateMock<ITargetLibraryImporter>();
                // One testing INI factory backs the INI file, instrument options and measurement
                // options.
                var testingINIFileFactory = new TestingINIFileFactory();
                m_ats2INIFile = new ATS2IniFile(testingINIFileFactory);
                m_instrumentOptions = new InstrumentOptions(testingINIFileFactory);
                _measurementOptions = new PressToolOptionsFromIniFile(testingINIFileFactory);
                m_controller = new TargetLibraryControllerMock(m_libraryUserControlMock, _actionsViewMock, m_modelMock, m_showerMock, m_helpEvent, _uiFactoryMock, _targetLibraryImporterMock, m_ats2INIFile, m_instrumentOptions, _measurementOptions);
                _nameUserControlMock = Mocks.CreateMock<INameUserControl>();
                m_controller.m_ReloadSelectionList = 0;
                m_controller.m_RefreshWidgetsEnabled = 0;
            }

            /// <summary>
            /// The test expects building the controller to reload the model's item names exactly
            /// once.
            /// </summary>
            [Test]
            public void TestConstructor()
            {
                Assert.AreEqual(1, m_modelMock.m_iReloadItemNamesCalled);
            }

            /// <summary>
            /// Expected button states with no selection: only Create and Import are on.
            /// </summary>
            private void AssertRefreshWidgetsNothingSelected()
            {
                Assert.IsTrue(_actionsViewMock.CreateEnabled);
                Assert.IsFalse(_actionsViewMock.DeleteEnabled);
                Assert.IsFalse(_actionsViewMock.EditEnabled);
                Assert.IsFalse(_actionsViewMock.DuplicateEnabled);
                Assert.IsFalse(_actionsViewMock.RenameEnabled);
                Assert.IsTrue(_actionsViewMock.ImportEnabled);
                Assert.IsFalse(_actionsViewMock.ExportEnabled);
            }

            /// <summary>
            /// Expected button states with a selection that can be exported; only Delete varies,
            /// taking the expected value passed in.
            /// </summary>
            private void AssertRefreshWidgetsSelected(bool bDelete)
            {
                Assert.IsTrue(_actionsViewMock.CreateEnabled);
                Assert.AreEqual(bDelete, _actionsViewMock.DeleteEnabled);
                Assert.IsFalse(_actionsViewMock.EditEnabled);
                Assert.IsTrue(_actionsViewMock.DuplicateEnabled);
                Assert.IsTrue(_actionsViewMock.RenameEnabled);
                Assert.IsTrue(_actionsViewMock.ImportEnabled);
                Assert.IsTrue(_actionsViewMock.ExportEnabled);
            }

            [Test]
            public void testRefreshWidgets_NothingSelected()
            {
                m_modelMock.m_bIsItemSelectionListSelected = false;

                m_controller.RefreshWidgetsEnabled();

                AssertRefreshWidgetsNothingSelected();
            }

            [Test]
            public void testRefreshWidgets_Selected()
            {
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.CanExportSelectedItem_Return = true;

                m_controller.RefreshWidgetsEnabled();

                AssertRefreshWidgetsSelected(true);
            }

            [Test]
            public void testRefreshWidgets_Selected_CannotDelete()
            {
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_bCanRemoveSelectedItem = false;
                m_modelMock.CanExportSelectedItem_Return = true;

                m_controller.RefreshWidgetsEnabled();

                AssertRefreshWidgetsSelected(false);
            }

            /// <summary>
            /// Records the expected factory call and makes the name step return "different lib
            /// name". True expects the five-argument create overload with exact texts; false
            /// expects the three-argument rename overload with any non-null title and name.
            /// </summary>
            private void SetUpRenameToGoodName(TargetLibraryControllerMock controller, bool expectSetDoneButtonText)
            {
                if (expectSetDoneButtonText)
                {
                    Expect.Call(_uiFactoryMock.CreateNameUserControl("Create: Target Library", "", "Target Library Name", true, "Finish")).Return(_nameUserControlMock);
                }
                else
                {
                    Expect.Call(_uiFactoryMock.CreateNameUserControl(null, null, true)).Return(_nameUserControlMock).Constraints(Is.NotNull(), Is.NotNull(), Is.Equal(true));
                }
                controller.m_bGetGoodItemNameInformationVal = true;
                controller.m_strNewName = "different lib name";
                _nameUserControlMock.ItemName = "different lib name";
                // Makes ItemName on the name control mock act as a plain get/set property instead
                // of a recorded expectation.
                LastCall.PropertyBehavior();
            }

            /// <summary>
            /// A good name leads to a create with that name and one reload plus one refresh.
            /// </summary>
            [Test]
            public void testCreateEventHandler()
            {
                int iReloadSelectionListCalled = m_controller.m_ReloadSelectionList;
                int iRefreshWidgetsEnabled = m_controller.m_RefreshWidgetsEnabled;

                SetUpRenameToGoodName(m_controller, true);

                ReplayAndVerify(() =>
                {
                    m_controller.CreateEventHandler();
                });

                Assert.AreEqual("different lib name", m_modelMock.m_strCreateTargetLibraryName);
                Assert.AreEqual(iReloadSelectionListCalled + 1, m_controller.m_ReloadSelectionList);
                Assert.AreEqual(iRefreshWidgetsEnabled + 1, m_controller.m_RefreshWidgetsEnabled);
            }

            /// <summary>
            /// A failing create shows the model's exception, records no name and does not reload.
            /// </summary>
            [Test]
            public void testCreateEventHandler_Error()
            {
                int iReloadSelectionListCalled = m_controller.m_ReloadSelectionList;
                int iRefreshWidgetsEnabled = m_controller.m_RefreshWidgetsEnabled;
                m_modelMock.m_exCreateTargetLibrary = new Exception("gotcha");

                SetUpRenameToGoodName(m_controller, true);

                ReplayAndVerify(() =>
                {
                    m_controller.CreateEventHandler();
                });

                Assert.IsNull(m_modelMock.m_strCreateTargetLibraryName);
                Assert.AreEqual(iReloadSelectionListCalled, m_controller.m_ReloadSelectionList);
                Assert.AreEqual(iRefreshWidgetsEnabled, m_controller.m_RefreshWidgetsEnabled);
                Assert.AreSame(m_modelMock.m_exCreateTargetLibrary, m_showerMock.m_exPopupErrorMessageBox);
            }

            /// <summary>
            /// Full removal: one wait dialog, one reload and refresh, and no partial-removal
            /// message.
            /// </summary>
            [Test]
            public void testDeleteEventHandler_Complete()
            {
                m_modelMock.m_bIsLastRemoveComplete = true;
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_arrGetItemNames.Add("Element");
                m_modelMock.ItemListIndex = 0;

                int iRefreshWidgetsEnabled = m_controller.m_RefreshWidgetsEnabled;
                int iReloadSelectionListCalled = m_controller.m_ReloadSelectionList;

                m_showerMock.m_bYesNoResult = true;

                m_controller.DeleteEventHandler();

                Assert.IsTrue(m_modelMock.m_bRemoveSelectedItemCalled);
                Assert.AreEqual(iReloadSelectionListCalled + 1, m_controller.m_ReloadSelectionList);
                Assert.AreEqual(iRefreshWidgetsEnabled + 1, m_controller.m_RefreshWidgetsEnabled);
                Assert.IsTrue(m_showerMock.m_bPopupYesNoMessageBoxCalled);
                Assert.AreEqual(1, m_showerMock.m_iShowWaitDialogCalled);
                Assert.AreEqual(0, m_showerMock.m_iPopupMessageBoxCalled);
            }

            /// <summary>
            /// Partial removal: the same flow as the complete case, plus one plain message box.
            /// </summary>
            [Test]
            public void testDeleteEventHandler_NotComplete()
            {
                m_modelMock.m_bIsLastRemoveComplete = false;
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_arrGetItemNames.Add("Element");
                m_modelMock.ItemListIndex = 0;

                int iRefreshWidgetsEnabled = m_controller.m_RefreshWidgetsEnabled;
                int iReloadSelectionListCalled = m_controller.m_ReloadSelectionList;

                m_showerMock.m_bYesNoResult = true;

                m_controller.DeleteEventHandler();

                Assert.IsTrue(m_modelMock.m_bRemoveSelectedItemCalled);
                Assert.AreEqual(iReloadSelectionListCalled + 1, m_controller.m_ReloadSelectionList);
                Assert.AreEqual(iRefreshWidgetsEnabled + 1, m_controller.m_RefreshWidgetsEnabled);
                Assert.IsTrue(m_showerMock.m_bPopupYesNoMessageBoxCalled);
                Assert.AreEqual(1, m_showerMock.m_iShowWaitDialogCalled);
                Assert.AreEqual(1, m_showerMock.m_iPopupMessageBoxCalled);
            }

            /// <summary>
            /// With no selection nothing happens: no prompt, no wait dialog and no reload.
            /// </summary>
            [Test]
            public void testDeleteEventHandler_NoItemSelected()
            {
                m_modelMock.m_bIsItemSelectionListSelected = false;
                m_modelMock.m_arrGetItemNames.Add("Element");
                m_modelMock.ItemListIndex = 0;

                int iRefreshWidgetsEnabled = m_controller.m_RefreshWidgetsEnabled;
                int iReloadSelectionListCalled = m_controller.m_ReloadSelectionList;

                m_showerMock.m_bYesNoResult = true;

                m_controller.DeleteEventHandler();

                Assert.IsFalse(m_modelMock.m_bRemoveSelectedItemCalled);
                Assert.AreEqual(iReloadSelectionListCalled, m_controller.m_ReloadSelectionList);
                Assert.AreEqual(iRefreshWidgetsEnabled, m_controller.m_RefreshWidgetsEnabled);
                Assert.IsFalse(m_showerMock.m_bPopupYesNoMessageBoxCalled);
                Assert.AreEqual(0, m_showerMock.m_iShowWaitDialogCalled);
                Assert.AreEqual(0, m_showerMock.m_iPopupMessageBoxCalled);
            }

            /// <summary>
            /// Answering No stops after the prompt: no removal, no wait dialog and no reload.
            /// </summary>
            [Test]
            public void testDeleteEventHandler_NoResponseOnPopup()
            {
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_arrGetItemNames.Add("Element");
                m_modelMock.ItemListIndex = 0;

                int iRefreshWidgetsEnabled = m_controller.m_RefreshWidgetsEnabled;
                int iReloadSelectionListCalled = m_controller.m_ReloadSelectionList;

                m_showerMock.m_bYesNoResult = false;

                m_controller.DeleteEventHandler();

                Assert.IsFalse(m_modelMock.m_bRemoveSelectedItemCalled);
                Assert.AreEqual(iReloadSelectionListCalled, m_controller.m_ReloadSelectionList);
                Assert.AreEqual(iRefreshWidgetsEnabled, m_controller.m_RefreshWidgetsEnabled);
                Assert.IsTrue(m_showerMock.m_bPopupYesNoMessageBoxCalled);
                Assert.AreEqual(0, m_showerMock.m_iShowWaitDialogCalled);
                Assert.AreEqual(0, m_showerMock.m_iPopupMessageBoxCalled);
            }


            /// <summary>
            /// A throwing removal is shown as an error, but the list is still reloaded once.
            /// </summary>
            [Test]
            public void testDeleteEventHandler_Error()
            {
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_arrGetItemNames.Add("Element");
                m_modelMock.ItemListIndex = 0;

                int iRefreshWidgetsEnabled = m_controller.m_RefreshWidgetsEnabled;
                int iReloadSelectionListCalled = m_controller.m_ReloadSelectionList;

                m_showerMock.m_bYesNoResult = true;

                m_modelMock.m_exRemoveSelectedItem = new Exception("gotcha");

                m_controller.DeleteEventHandler();

                Assert.IsFalse(m_modelMock.m_bRemoveSelectedItemCalled);
                Assert.AreEqual(iReloadSelectionListCalled + 1, m_controller.m_ReloadSelectionList);
                Assert.AreEqual(iRefreshWidgetsEnabled + 1, m_controller.m_RefreshWidgetsEnabled);
                Assert.IsTrue(m_showerMock.m_bPopupYesNoMessageBoxCalled);
                Assert.AreSame(m_modelMock.m_exRemoveSelectedItem, m_showerMock.m_exPopupErrorMessageBox);
                Assert.AreEqual(1, m_showerMock.m_iShowWaitDialogCalled);
                Assert.AreEqual(0, m_showerMock.m_iPopupMessageBoxCalled);
            }

            /// <summary>
            /// Cancelling the file dialog skips the wait dialog and the write, but the filter and
            /// default name are still passed to the dialog.
            /// </summary>
            [Test]
            public void Test_ExportEventHandler_Cancelled()
            {
                m_showerMock.m_exportFName = null;
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_selectedLibraryName = "My Library";

                m_controller.ExportEventHandler();

                Assert.AreEqual(m_modelMock.GetFileFilterString(false), m_showerMock.m_exportFileFilter);
                Assert.AreEqual("My Library", m_showerMock.m_exportDefaultFileName);
                Assert.AreEqual(0, m_showerMock.m_iShowWaitDialogCalled);
                Assert.IsNull(m_modelMock.m_writeLibraryName);
                Assert.IsNull(m_modelMock.m_writeLibraryFileName);
            }

            /// <summary>
            /// A throwing write still ran once inside the wait dialog with the chosen names, and
            /// its exception is shown.
            /// </summary>
            [Test]
            public void Test_ExportEventHandler_Errors()
            {
                m_showerMock.m_exportFName = "bogusFileName";
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_selectedLibraryName = "My Library";
                Exception exception = new Exception("Kaboom");
                m_modelMock.m_WriteLibraryException = exception;

                m_controller.ExportEventHandler();

                Assert.AreEqual(m_modelMock.GetFileFilterString(false), m_showerMock.m_exportFileFilter);
                Assert.AreEqual("My Library", m_showerMock.m_exportDefaultFileName);
                Assert.AreEqual(1, m_showerMock.m_iShowWaitDialogCalled);
                Assert.AreEqual("My Library", m_modelMock.m_writeLibraryName);
                Assert.AreEqual("bogusFileName", m_modelMock.m_writeLibraryFileName);
                Assert.AreSame(exception, m_showerMock.m_exPopupErrorMessageBox);
            }
            /// <summary>
            /// A non-.cxf file name goes to WriteLibrary with the selected library and the chosen
            /// file.
            /// </summary>
            [Test]
            public void Test_ExportEventHandler()
            {
                m_showerMock.m_exportFName = "bogusFileName";
                m_modelMock.m_bIsItemSelectionListSelected = true;
                m_modelMock.m_selectedLibraryName = "My Library";

                m_controller.ExportEventHandler();

                Assert.AreEqual(m_modelMock.GetFileFilterString(false), m_showerMock.m_exportFileFilter);
                Assert.AreEqual("My Library", m_showerMock.m_exportDefaultFileName);
                Assert.AreEqual(1, m_showerMock.m_iShowWaitDialogCalled);
                Assert.AreEqual("My Library", m_modelMock.m_writeLibraryName);
                Assert.AreEqual("bogusFileName", m_modelMock.m_writeLibraryFileName);
            }

            /// <summary>
            /// Cancelling the import dialog checks only the arguments given to the dialog; the
            /// empty directory comes from the testing INI file.
            /// </summary>
            [Test]
            public void Test_ImportEventHandler_Cancelled()
            {
                m_showerMock.m_importFNames = null;

                m_controller.ImportEventHandler();

                Assert.AreEqual(m_modelMock.GetFileFilterString(true), m_showerMock.m_importFileFilter);
                Assert.AreEqual(m_modelMock.GetLibraryType(), m_showerMock.m_importLibraryType);
                Assert.AreEqual("", m_showerMock.m_importDirectory);
            }

            /// <summary>
            /// The importer mock throws for the single file, and the two-string error box must
            /// receive both text and detail.
            /// </summary>
            [Test]
            public void Test_ImportEventHandler_ImportThrows()
            {
                m_showerMock.m_importFNames = new string[] { "first file" };
                _targetLibraryImporterMock.ImportFile("first file", m_controller);
                LastCall.Throw(new Exception("Kaboom"));

                ReplayAndVerify(() =>
                {
                    m_controller.ImportEventHandler();
                });

                Assert.AreEqual(m_modelMock.GetFileFilterString(true), m_showerMock.m_importFileFilter);
                Assert.AreEqual(m_modelMock.GetLibraryType(), m_showerMock.m_importLibraryType);
                Assert.AreEqual("", m_showerMock.m_importDirectory);
                Assert.IsNotNull(m_showerMock.PopupErrorMessageBox_strErrorText);
                Assert.IsNotNull(m_showerMock.PopupErrorMessageBox_strErrorDetail);
            }

            /// <summary>
            /// A successful single-file import must not show any error box; ReplayAndVerify checks
            /// the importer was called with the file name and the controller.
            /// </summary>
            [Test]
            public void Test_ImportEventHandler()
            {
                m_showerMock.m_importFNames = new string[] { "first file" };
                _targetLibraryImporterMock.ImportFile("first file", m_controller);

                ReplayAndVerify(() =>
                {
                    m_controller.ImportEventHandler();
                });

                Assert.AreEqual(m_modelMock.GetFileFilterString(true), m_showerMock.m_importFileFilter);
                Assert.AreEqual(m_modelMock.GetLibraryType(), m_showerMock.m_importLibraryType);
                Assert.AreEqual("", m_showerMock.m_importDirectory);
                Assert.IsNull(m_showerMock.PopupErrorMessageBox_strErrorText);
                Assert.IsNull(m_showerMock.PopupErrorMessageBox_strErrorDetail);
            }

        }
    }
}
