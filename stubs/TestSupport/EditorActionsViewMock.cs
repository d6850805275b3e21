// Test stand-in from the maker's editor framework (ATSIICore.Editors): an action-buttons view that only
// stores the enabled states; its click events are never raised.
using System;

namespace ATSIICore.Editors
{
    public class EditorActionsViewMock : IEditorActionsView
    {
        public bool CreateEnabled { get; set; }
        public bool EditEnabled { get; set; }
        public bool DeleteEnabled { get; set; }
        public bool ExportEnabled { get; set; }
        public bool DuplicateEnabled { get; set; }
        public bool RenameEnabled { get; set; }
        public bool ImportEnabled { get; set; }

        public event EventHandler CreateClicked;
        public event EventHandler EditClicked;
        public event EventHandler RenameClicked;
        public event EventHandler DeleteClicked;
        public event EventHandler DuplicateClicked;
        public event EventHandler ImportClicked;
        public event EventHandler ExportClicked;
    }
}
