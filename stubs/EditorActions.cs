// Stand-in for the maker's editor framework (ATSIICore.Editors): the action buttons' view.
using System;

namespace ATSIICore.Editors
{
    /// <summary>The editor's action buttons: their enabled state, and a click event per action.</summary>
    public interface IEditorActionsView
    {
        bool CreateEnabled { get; set; }
        bool EditEnabled { get; set; }
        bool DeleteEnabled { get; set; }
        bool ExportEnabled { get; set; }
        bool DuplicateEnabled { get; set; }
        bool RenameEnabled { get; set; }
        bool ImportEnabled { get; set; }

        event EventHandler CreateClicked;
        event EventHandler EditClicked;
        event EventHandler RenameClicked;
        event EventHandler DeleteClicked;
        event EventHandler DuplicateClicked;
        event EventHandler ImportClicked;
        event EventHandler ExportClicked;
    }
}
