// Stand-in for the maker's editor action bar (ATSIICore.Editors): a column of the seven action buttons. Each
// button's enabled state is the matching property, and a click raises the matching event.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ATSIICore.Editors
{
    public class EditorActionsView : UserControl, IEditorActionsView
    {
        private readonly Button _create;
        private readonly Button _edit;
        private readonly Button _rename;
        private readonly Button _delete;
        private readonly Button _duplicate;
        private readonly Button _import;
        private readonly Button _export;

        public event EventHandler CreateClicked;
        public event EventHandler EditClicked;
        public event EventHandler RenameClicked;
        public event EventHandler DeleteClicked;
        public event EventHandler DuplicateClicked;
        public event EventHandler ImportClicked;
        public event EventHandler ExportClicked;

        /// <summary>Buttons of 110 x 32 pixels, 40 pixels apart, from (10, 10) down, in the order below.</summary>
        public EditorActionsView()
        {
            _create = AddButton("Create", e => CreateClicked?.Invoke(this, e));
            _edit = AddButton("Edit", e => EditClicked?.Invoke(this, e));
            _rename = AddButton("Rename", e => RenameClicked?.Invoke(this, e));
            _delete = AddButton("Delete", e => DeleteClicked?.Invoke(this, e));
            _duplicate = AddButton("Duplicate", e => DuplicateClicked?.Invoke(this, e));
            _import = AddButton("Import", e => ImportClicked?.Invoke(this, e));
            _export = AddButton("Export", e => ExportClicked?.Invoke(this, e));
            Size = new Size(130, 10 + Controls.Count * 40);
        }

        public bool CreateEnabled
        {
            get { return _create.Enabled; }
            set { _create.Enabled = value; }
        }

        public bool EditEnabled
        {
            get { return _edit.Enabled; }
            set { _edit.Enabled = value; }
        }

        public bool DeleteEnabled
        {
            get { return _delete.Enabled; }
            set { _delete.Enabled = value; }
        }

        public bool ExportEnabled
        {
            get { return _export.Enabled; }
            set { _export.Enabled = value; }
        }

        public bool DuplicateEnabled
        {
            get { return _duplicate.Enabled; }
            set { _duplicate.Enabled = value; }
        }

        public bool RenameEnabled
        {
            get { return _rename.Enabled; }
            set { _rename.Enabled = value; }
        }

        public bool ImportEnabled
        {
            get { return _import.Enabled; }
            set { _import.Enabled = value; }
        }

        private Button AddButton(string text, Action<EventArgs> raise)
        {
            var button = new Button();
            button.Name = "_" + text.ToLowerInvariant();
            button.Text = text;
            button.Bounds = new Rectangle(10, 10 + Controls.Count * 40, 110, 32);
            button.Click += (sender, e) => raise(e);
            Controls.Add(button);
            return button;
        }
    }
}
