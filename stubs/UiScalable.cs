// Stand-in for the maker's scalable controls (AlraLio.UI.Scalable.Control): a label with the maker's font
// settings and an optional border, and a check box drawn as a single box.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlraLio.UI.Scalable.Control
{
    public class ScalableLabel : Label
    {
        private EFontSize _fontSize = EFontSize.Normal;
        private EFontStyle _fontStyle = EFontStyle.Regular;
        private EFontType _fontType = EFontType.MyriadPro;

        public Color BorderColor { get; set; }

        /// <summary>Draws a one-pixel border in BorderColor.</summary>
        public bool PaintBorder { get; set; }

        public EFontSize AlraLioFontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                Font = AlraLioFonts.Create(_fontType, _fontSize, _fontStyle);
            }
        }

        public EFontStyle AlraLioFontStyle
        {
            get { return _fontStyle; }
            set
            {
                _fontStyle = value;
                Font = AlraLioFonts.Create(_fontType, _fontSize, _fontStyle);
            }
        }

        public EFontType AlraLioFontType
        {
            get { return _fontType; }
            set
            {
                _fontType = value;
                Font = AlraLioFonts.Create(_fontType, _fontSize, _fontStyle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (PaintBorder)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, BorderColor, ButtonBorderStyle.Solid);
            }
        }
    }

    /// <summary>A check box without text (a label beside it names it); a click or the space bar toggles it.</summary>
    public class Checkbox : UserControl
    {
        private bool _isChecked;
        private bool _isEnabled = true;
        private bool _selected;
        private Image _imageSelected;
        private Image _imageUnSelected;

        public Checkbox()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            Size = new Size(28, 28);
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                Invalidate();
            }
        }

        /// <summary>False shows the box greyed and ignores clicks.</summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                Invalidate();
            }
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

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Focus();
            Toggle();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space)
            {
                Toggle();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int side = Math.Min(ClientSize.Width, ClientSize.Height) - 2;
            var box = new Rectangle((ClientSize.Width - side) / 2, (ClientSize.Height - side) / 2, side, side);
            ButtonState state = _isChecked ? ButtonState.Checked : ButtonState.Normal;
            if (!_isEnabled)
            {
                state |= ButtonState.Inactive;
            }
            ControlPaint.DrawCheckBox(e.Graphics, box, state | ButtonState.Flat);
        }

        private void Toggle()
        {
            if (_isEnabled)
            {
                IsChecked = !_isChecked;
            }
        }
    }
}
