// Stand-in for the maker's dialog helpers (GenericGUI): message boxes, file dialogs, modal forms, and a wait
// window shown while a long task runs on the calling (UI) thread.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GenericGUI
{
    /// <summary>Shows dialogs owned by the window given to the constructor (none when null).</summary>
    public class Shower
    {
        private readonly IWin32Window _owner;

        public Shower(IWin32Window owner)
        {
            _owner = owner;
        }

        public virtual bool PopupYesNoMessageBox(string message, string title)
        {
            return MessageBox.Show(_owner, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public virtual void PopupErrorMessageBox(Exception exception)
        {
            MessageBox.Show(_owner, exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>Shows the text, and below it the detail when there is one.</summary>
        public virtual void PopupErrorMessageBox(string errorText, string errorDetail)
        {
            string message = string.IsNullOrEmpty(errorDetail) ? errorText : errorText + Environment.NewLine + Environment.NewLine + errorDetail;
            MessageBox.Show(_owner, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public virtual void PopupMessageBox(string message)
        {
            MessageBox.Show(_owner, message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>A save dialog offering the default file name; null when cancelled.</summary>
        public virtual string PopupExportFileDialogWithDefaultFileName(string fileFilter, string defaultFileName)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Title = "Export";
                dialog.Filter = fileFilter;
                dialog.FileName = defaultFileName;
                return dialog.ShowDialog(_owner) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>An open dialog choosing any number of files, starting in the folder given; null when cancelled.</summary>
        public virtual string[] PopupImportFilesDialog(string fileFilter, string libraryType, string importDirectory)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = "Import " + libraryType;
                dialog.Filter = fileFilter;
                dialog.Multiselect = true;
                dialog.InitialDirectory = importDirectory;
                return dialog.ShowDialog(_owner) == DialogResult.OK ? dialog.FileNames : null;
            }
        }

        /// <summary>Shows the form modally and returns how it was closed.</summary>
        public virtual DialogResult PopupDialogAndBlock(Form form)
        {
            return form.ShowDialog(_owner);
        }

        /// <summary>
        /// Asks a yes/no question with an "Apply to all" check box; the box's state is written to
        /// applyToAll. Returns DialogResult.Yes or DialogResult.No.
        /// </summary>
        public DialogResult PopupYesNoApplyToAllMessageBox(string message, ref bool applyToAll)
        {
            using (var form = new Form())
            {
                var text = new Label();
                text.Text = message;
                text.Location = new Point(16, 16);
                text.Size = TextRenderer.MeasureText(message, form.Font, new Size(400, 0), TextFormatFlags.WordBreak);
                var applyToAllBox = new CheckBox();
                applyToAllBox.Text = "Apply to all";
                applyToAllBox.Checked = applyToAll;
                applyToAllBox.Location = new Point(16, text.Bottom + 16);
                applyToAllBox.AutoSize = true;
                var yes = new Button();
                yes.Text = "Yes";
                yes.DialogResult = DialogResult.Yes;
                var no = new Button();
                no.Text = "No";
                no.DialogResult = DialogResult.No;
                int width = Math.Max(text.Right, 200) + 16;
                no.Location = new Point(width - no.Width - 16, applyToAllBox.Bottom + 16);
                yes.Location = new Point(no.Left - yes.Width - 8, no.Top);

                form.Text = "Question";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.ControlBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(width, no.Bottom + 16);
                form.AcceptButton = yes;
                form.CancelButton = no;
                form.Controls.AddRange(new Control[] { text, applyToAllBox, yes, no });

                DialogResult result = form.ShowDialog(_owner);
                applyToAll = applyToAllBox.Checked;
                return result;
            }
        }
    }

    /// <summary>A Shower that can also show a wait window while a long task runs.</summary>
    public class ShowerWaitDialog : Shower
    {
        public ShowerWaitDialog()
            : base(null)
        {
        }

        public ShowerWaitDialog(IWin32Window owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Runs task.DoTask(arg) on the calling thread while a small window shows the title. The window
        /// closes when the task ends; an exception from the task reaches the caller unchanged.
        /// </summary>
        public virtual void ShowWaitDialog(ILongTask task, object arg, string title)
        {
            using (var window = new Form())
            {
                var text = new Label();
                text.Text = title;
                text.Dock = DockStyle.Fill;
                text.TextAlign = ContentAlignment.MiddleCenter;
                window.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                window.ControlBox = false;
                window.ShowInTaskbar = false;
                window.StartPosition = FormStartPosition.CenterScreen;
                window.ClientSize = new Size(320, 80);
                window.Text = "Please wait";
                window.Controls.Add(text);
                window.Show();
                // Lets the window appear and paint before the task holds the thread.
                Application.DoEvents();
                try
                {
                    task.DoTask(arg);
                }
                finally
                {
                    window.Close();
                }
            }
        }
    }

    /// <summary>Work that a wait dialog runs.</summary>
    public interface ILongTask
    {
        void DoTask(object arg);
    }

    /// <summary>A long task made from a delegate.</summary>
    public class GenericLongTask : ILongTask
    {
        private readonly Action<object> _action;

        public GenericLongTask(Action<object> action)
        {
            _action = action;
        }

        public void DoTask(object arg)
        {
            _action(arg);
        }
    }
}
