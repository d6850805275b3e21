// Stand-in for the maker's library-editor model base (ATSIICore.Library.Model.LibraryModel): a named list of
// library items with one selected by index; the derived model supplies the items and the operations on them.
using System.Collections;

namespace ATSIICore.Library.Model
{
    public abstract class LibraryModel
    {
        protected LibraryModel()
        {
            ItemListIndex = -1;
        }

        /// <summary>The index of the selected item in GetItemNames(); -1 for none. It is not checked.</summary>
        public int ItemListIndex { get; set; }

        public abstract void RenameLibraryItem(string currentName, string newName);

        /// <summary>The file dialog filter ("label|pattern|...") for importing or exporting.</summary>
        public abstract string GetFileFilterString(bool forImport);

        /// <summary>The item names as last loaded by ReloadItemNames.</summary>
        public abstract ArrayList GetItemNames();

        public abstract void ReloadItemNames();

        /// <summary>The kind of library, for messages and titles.</summary>
        public abstract string GetLibraryType();

        public abstract void RemoveLibraryItem(string name);

        public abstract bool CanRemoveLibraryItem(string name);

        /// <summary>Whether the selected item is an online (PantoneLive) palette.</summary>
        public abstract bool IsPantoneLive();

        public virtual bool IsItemSelectionListSelected
        {
            get { return ItemListIndex >= 0 && ItemListIndex < GetItemNames().Count; }
        }

        public virtual bool CanRemoveSelectedItem()
        {
            return CanRemoveLibraryItem(SelectedItemName);
        }

        public virtual void RemoveSelectedItem()
        {
            RemoveLibraryItem(SelectedItemName);
        }

        public virtual bool IsItemInLibrary(string name)
        {
            return GetItemNames().Contains(name);
        }

        private string SelectedItemName
        {
            get { return (string)GetItemNames()[ItemListIndex]; }
        }
    }
}
