// Stand-in for the maker's library-editor controller base (ATSIICore.Library.LibraryController): joins the item
// list, the action buttons and the model. It wires each button to its handler and the list's selection to the
// model, keeps the list in step with the model, renames items, and asks the user for good item names.
using System;
using System.Collections;
using System.Windows.Forms;
using ATSIICore.Editors;
using ATSIICore.Library.Model;
using AlraLio.Help.UI;
using GenericGUI;
using GenericGUI.Forms;
using LibraryUI;

namespace ATSIICore.Library
{
    public abstract class LibraryController
    {
        protected LibraryModel m_model;
        protected Shower m_shower;
        protected ILibraryUserControl m_userControl;
        protected ATS2IniFile _ats2INIFile;
        protected IMeasurementOptions _measurementOptions;

        /// <summary>Set by the rename handler so the renamed item stays selected after the reload.</summary>
        private string _nameToSelect;

        /// <summary>Wires the buttons and the list, then shows the model's items and sets the buttons.</summary>
        protected LibraryController(ILibraryUserControl userControl, IEditorActionsView actionsView, LibraryModel model,
            Shower shower, HelpEvent helpEvent, ATS2IniFile ats2INIFile, InstrumentOptions instrumentOptions,
            IMeasurementOptions measurementOptions)
        {
            m_userControl = userControl;
            ActionsView = actionsView;
            m_model = model;
            m_shower = shower;
            _ats2INIFile = ats2INIFile;
            _measurementOptions = measurementOptions;

            actionsView.CreateClicked += (sender, e) => CreateEventHandler();
            actionsView.EditClicked += (sender, e) => EditEventHandler();
            actionsView.RenameClicked += (sender, e) => RenameEventHandler();
            actionsView.DeleteClicked += (sender, e) => DeleteEventHandler();
            actionsView.DuplicateClicked += (sender, e) => DuplicateEventHandler();
            actionsView.ImportClicked += (sender, e) => ImportEventHandler();
            actionsView.ExportClicked += (sender, e) => ExportEventHandler();
            userControl.SelectionChanged += OnSelectionChanged;

            ReloadSelectionList();
            RefreshWidgetsEnabled();
        }

        protected IEditorActionsView ActionsView { get; private set; }

        /// <summary>Whether this controller serves the given kind of editor.</summary>
        protected abstract bool IsMatchingEditorType(EEditorType editorType);

        /// <summary>Creates an item; returns its name, or an empty string when nothing was created.</summary>
        protected abstract string CreateEventHandler();

        protected abstract void EditEventHandler();

        protected abstract void DuplicateEventHandler();

        protected abstract void DeleteEventHandler();

        protected abstract void ImportEventHandler();

        protected abstract void ExportEventHandler();

        /// <summary>Sets which buttons are enabled, from the model's selection.</summary>
        protected abstract void RefreshWidgetsEnabled();

        /// <summary>The factory of the rename handler's name field.</summary>
        protected virtual UIFactory CreateUIFactory()
        {
            return new UIFactory();
        }

        /// <summary>
        /// Reloads the model's items and shows them. The item selected before stays selected when it is
        /// still there; otherwise nothing is selected.
        /// </summary>
        public virtual void ReloadSelectionList()
        {
            string nameToSelect = _nameToSelect ?? SelectedItemName();
            _nameToSelect = null;
            m_model.ReloadItemNames();
            ArrayList names = m_model.GetItemNames();
            int index = nameToSelect == null ? -1 : names.IndexOf(nameToSelect);
            m_model.ItemListIndex = index;
            m_userControl.ReloadSelectionList(names, index);
        }

        /// <summary>Asks for a new name of the selected item, renames it and reloads the list.</summary>
        protected virtual void RenameEventHandler()
        {
            string oldName = SelectedItemName();
            if (oldName == null)
            {
                return;
            }
            string title = "Rename: " + m_model.GetLibraryType();
            INameUserControl nameControl = CreateUIFactory().CreateNameUserControl(title, oldName, true);
            if (!GetGoodItemNameInformation(nameControl))
            {
                return;
            }
            try
            {
                m_model.RenameLibraryItem(oldName, nameControl.ItemName);
                _nameToSelect = nameControl.ItemName;
                ReloadSelectionList();
                RefreshWidgetsEnabled();
            }
            catch (Exception exception)
            {
                m_shower.PopupErrorMessageBox(exception);
            }
        }

        /// <summary>
        /// Shows the name field in the name dialog. False when the dialog is cancelled, and, after telling
        /// the user why, when the name (without surrounding blanks) is empty or already in the list.
        /// </summary>
        protected virtual bool GetGoodItemNameInformation(INameUserControl nameControl)
        {
            var form = new FrmEditName(nameControl);
            DialogResult result = m_shower.PopupDialogAndBlock(form);
            // The field outlives the dialog: the caller reads the name from it afterwards.
            form.Controls.Remove((Control)nameControl);
            form.Dispose();
            if (result != DialogResult.OK)
            {
                return false;
            }
            string name = (nameControl.ItemName ?? string.Empty).Trim();
            nameControl.ItemName = name;
            if (name.Length == 0)
            {
                m_shower.PopupErrorMessageBox("Please enter a name.", string.Empty);
                return false;
            }
            if (m_model.IsItemInLibrary(name))
            {
                m_shower.PopupErrorMessageBox("The name [ " + name + " ] is already in use.", "Please choose a different name.");
                return false;
            }
            return true;
        }

        private void OnSelectionChanged(int index)
        {
            m_model.ItemListIndex = index;
            RefreshWidgetsEnabled();
        }

        /// <summary>The name at the model's selected index, or null when the index is outside the list.</summary>
        private string SelectedItemName()
        {
            ArrayList names = m_model.GetItemNames();
            int index = m_model.ItemListIndex;
            return index >= 0 && index < names.Count ? (string)names[index] : null;
        }
    }
}
