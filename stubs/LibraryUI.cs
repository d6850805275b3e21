// Stand-in for the maker's library-editor controls (LibraryUI): the list of a library's items, the name field
// (a description label above a text box), and the factory that builds name fields for the name dialog.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using AlraLio.UI;

namespace LibraryUI
{
    /// <summary>A field holding an item's name.</summary>
    public interface INameUserControl
    {
        string ItemName { get; set; }
    }

    /// <summary>Builds the name field the name dialog (GenericGUI.Forms.FrmEditName) shows.</summary>
    public class UIFactory
    {
        /// <param name="title">The name dialog's title.</param>
        /// <param name="itemName">The name shown at first.</param>
        /// <param name="label">The description above the text box.</param>
        /// <param name="itemNameEditable">Whether the name can be typed in.</param>
        /// <param name="buttonText">The text of the dialog's accepting button.</param>
        public virtual INameUserControl CreateNameUserControl(string title, string itemName, string label, bool itemNameEditable, string buttonText)
        {
            var control = new NameUserControl();
            control.Title = title;
            control.DoneButtonText = buttonText;
            control.NameDescription = label;
            control.ItemName = itemName;
            control.ItemNameTextBoxEnabled = itemNameEditable;
            return control;
        }

        /// <summary>A name field described as "New name", accepted with "OK" (for renaming).</summary>
        public virtual INameUserControl CreateNameUserControl(string title, string itemName, bool itemNameEditable)
        {
            return CreateNameUserControl(title, itemName, "New name", itemNameEditable, "OK");
        }
    }

    /// <summary>A description label above a text box holding the name.</summary>
    public class NameUserControl : UserControl, INameUserControl
    {
        private readonly Label _description = new Label();
        private readonly TextBox _textBox = new TextBox();
        private EFontSize _editFontSize = EFontSize.Body;
        private EFontStyle _editFontStyle = EFontStyle.Regular;
        private int _textXOffset;
        private bool _selected;
        private Image _imageSelected;
        private Image _imageUnSelected;

        public NameUserControl()
        {
            _description.AutoSize = false;
            _description.TextAlign = ContentAlignment.BottomLeft;
            _description.Font = AlraLioFonts.Create(EFontType.MyriadPro, EFontSize.Body, EFontStyle.Bold);
            _textBox.Font = AlraLioFonts.Create(EFontType.MyriadPro, _editFontSize, _editFontStyle);
            Controls.Add(_textBox);
            Controls.Add(_description);
            Size = new Size(358, 80);
        }

        /// <summary>The title of the name dialog that shows this field.</summary>
        internal string Title { get; set; }

        /// <summary>The text of that dialog's accepting button.</summary>
        internal string DoneButtonText { get; set; }

        public string ItemName
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        public bool ItemNameTextBoxEnabled
        {
            get { return _textBox.Enabled; }
            set { _textBox.Enabled = value; }
        }

        public string NameDescription
        {
            set { _description.Text = value; }
        }

        /// <summary>Picks which of the two background images is shown.</summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                BackgroundImage = _selected ? _imageSelected : _imageUnSelected;
            }
        }

        public Image BackGroundImageSelected
        {
            set
            {
                _imageSelected = value;
                Selected = _selected;
            }
        }

        public Image BackGroundImageUnSelected
        {
            set
            {
                _imageUnSelected = value;
                Selected = _selected;
            }
        }

        public void SetEditBoxFontSize(EFontSize size)
        {
            _editFontSize = size;
            _textBox.Font = AlraLioFonts.Create(EFontType.MyriadPro, _editFontSize, _editFontStyle);
            PerformLayout();
        }

        public void SetEditBoxFontStyle(EFontStyle style)
        {
            _editFontStyle = style;
            _textBox.Font = AlraLioFonts.Create(EFontType.MyriadPro, _editFontSize, _editFontStyle);
            PerformLayout();
        }

        /// <summary>Indents the label and the text box by the given number of pixels.</summary>
        public void SetTextXOffset(int offset)
        {
            _textXOffset = offset;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int width = Math.Max(0, ClientSize.Width - _textXOffset);
            _description.Bounds = new Rectangle(_textXOffset, 0, width, _description.Font.Height + 8);
            _textBox.Bounds = new Rectangle(_textXOffset, _description.Bottom + 4, width, _textBox.PreferredHeight);
        }
    }

    /// <summary>The list of a library's items; the window it lives in owns the editor's dialogs.</summary>
    public interface ILibraryUserControl : IWin32Window
    {
        /// <summary>Raised when the user selects an item, with its index (-1 for none).</summary>
        event Action<int> SelectionChanged;

        /// <summary>Shows the names and selects the one at indexToSelect (none when out of range).</summary>
        void ReloadSelectionList(ArrayList list, int indexToSelect);
    }

    public class LibraryUserControl : UserControl, ILibraryUserControl
    {
        private readonly ListBox _listBox = new ListBox();
        private bool _reloading;

        public event Action<int> SelectionChanged;

        public LibraryUserControl()
        {
            _listBox.Name = "_listBox";
            _listBox.Dock = DockStyle.Fill;
            _listBox.IntegralHeight = false;
            _listBox.BackColor = Color.White;
            _listBox.Font = AlraLioFonts.Create(EFontType.MyriadPro, EFontSize.Body, EFontStyle.Regular);
            _listBox.SelectedIndexChanged += OnSelectedIndexChanged;
            Controls.Add(_listBox);
        }

        public virtual void ReloadSelectionList(ArrayList list, int indexToSelect)
        {
            _reloading = true;
            try
            {
                _listBox.BeginUpdate();
                _listBox.Items.Clear();
                foreach (object item in list)
                {
                    _listBox.Items.Add(item);
                }
                _listBox.EndUpdate();
                _listBox.SelectedIndex = indexToSelect >= 0 && indexToSelect < list.Count ? indexToSelect : -1;
            }
            finally
            {
                _reloading = false;
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_reloading)
            {
                SelectionChanged?.Invoke(_listBox.SelectedIndex);
            }
        }
    }
}
