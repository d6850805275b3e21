// Stand-in for the maker's name dialog (GenericGUI.Forms.FrmEditName): hosts a name field built by
// LibraryUI.UIFactory, with its title and accepting button, and a Cancel button.
using System.Drawing;
using System.Windows.Forms;
using LibraryUI;

namespace GenericGUI.Forms
{
    public class FrmEditName : Form
    {
        private readonly INameUserControl _nameControl;

        /// <param name="nameControl">The name field; it must be a Control (UIFactory builds NameUserControls).</param>
        public FrmEditName(INameUserControl nameControl)
        {
            _nameControl = nameControl;
            var nameUserControl = nameControl as NameUserControl;
            var field = (Control)nameControl;
            field.Location = new Point(12, 12);
            field.Size = new Size(396, 64);

            var ok = new Button();
            ok.Text = nameUserControl?.DoneButtonText ?? "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(252, 92);
            var cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(333, 92);

            Text = nameUserControl?.Title ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 130);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { field, ok, cancel });
        }

        public string ItemName
        {
            get { return _nameControl.ItemName; }
            set { _nameControl.ItemName = value; }
        }
    }
}
