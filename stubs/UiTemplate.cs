// Stand-in for the maker's dialog template (AlraLio.UI.TigerStudio.FrmTemplate): a borderless window with a
// title at the top, a close button in the top right corner and a grey centre panel behind the dialog's own
// controls. Layout: a 70-pixel header (title, close button), the centre panel, a 70-pixel footer for the
// dialog's buttons. The dialogs place their controls on the form itself, in front of the panel.
using System;
using System.Drawing;
using System.Windows.Forms;
using AlraLio.Utility;

namespace AlraLio.UI.TigerStudio
{
    public class FrmTemplate : Form
    {
        private const int HeaderHeight = 70;
        private const int FooterHeight = 70;

        private readonly Label _title = new Label();
        private readonly Button _close = new Button();
        private readonly Panel _centerPanel = new Panel();
        private Size _titleMinimumSize;
        private float _scale = 1f;

        /// <summary>
        /// Raised by the close button. Without a listener the button closes the form with
        /// DialogResult.Cancel.
        /// </summary>
        public event GenericEventHandler CloseAction;

        public FrmTemplate()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.White;
            Font = AlraLioFonts.Create(EFontType.MyriadPro, EFontSize.Body, EFontStyle.Regular);

            _title.Name = "_title";
            _title.Location = new Point(20, 20);
            _title.Font = AlraLioFonts.Create(EFontType.MyriadPro, EFontSize.Biggest, EFontStyle.Bold);

            _close.Name = "_close";
            _close.Text = "X";
            _close.FlatStyle = FlatStyle.Flat;
            _close.Font = AlraLioFonts.Create(EFontType.MyriadPro, EFontSize.Normal, EFontStyle.Bold);
            _close.Size = new Size(32, 32);
            _close.Visible = false;
            _close.Click += (sender, e) => OnCloseClicked();

            _centerPanel.Name = "_centerPanel";
            _centerPanel.BackColor = Color.FromArgb(196, 204, 210);
            _centerPanel.Visible = false;

            Controls.Add(_close);
            Controls.Add(_title);
            Controls.Add(_centerPanel);
        }

        public bool CenterPanelVisible
        {
            set { _centerPanel.Visible = value; }
        }

        public bool CloseVisible
        {
            set { _close.Visible = value; }
        }

        /// <summary>This program has no help pages, so no help button is ever shown.</summary>
        public bool HelpVisible
        {
            set { }
        }

        /// <summary>This program has no info pages, so no info button is ever shown.</summary>
        public bool InfoVisible
        {
            set { }
        }

        /// <summary>The title shown at the top (the form's Text).</summary>
        public string TitleText
        {
            set { Text = value; }
        }

        /// <summary>The title's smallest size; a longer title grows beyond it.</summary>
        public void SetTitleTextSize(Size size)
        {
            _titleMinimumSize = size;
            PerformLayout();
        }

        public void SetTitleTextLocation(Point location)
        {
            _title.Location = location;
        }

        /// <summary>
        /// Shrinks the form, its controls and their fonts to fit the screen's working area (less a
        /// 20-pixel margin on each side) when the form is larger.
        /// </summary>
        public void AdjustFormToUsersResolution()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            float factor = Math.Min(1f, Math.Min((area.Width - 40f) / Width, (area.Height - 40f) / Height));
            if (factor < 1f)
            {
                _scale *= factor;
                Scale(new SizeF(factor, factor));
                ScaleFonts(this, factor);
            }
        }

        /// <summary>Children first, so that each reads its font before its parent's changes.</summary>
        private static void ScaleFonts(System.Windows.Forms.Control control, float factor)
        {
            foreach (System.Windows.Forms.Control child in control.Controls)
            {
                ScaleFonts(child, factor);
            }
            control.Font = new Font(control.Font.FontFamily, control.Font.Size * factor, control.Font.Style);
        }

        /// <summary>Keeps the whole form on the screen, wherever its start position put it.</summary>
        protected override void OnShown(EventArgs e)
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            Location = new Point(Math.Max(area.Left, Math.Min(Left, area.Right - Width)), Math.Max(area.Top, Math.Min(Top, area.Bottom - Height)));
            base.OnShown(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _title.Text = Text;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Size titleSize = TextRenderer.MeasureText(_title.Text, _title.Font);
            _title.Size = new Size(Math.Max(titleSize.Width, _titleMinimumSize.Width), Math.Max(titleSize.Height, _titleMinimumSize.Height));
            int header = (int)(HeaderHeight * _scale);
            int footer = (int)(FooterHeight * _scale);
            _close.Location = new Point(ClientSize.Width - _close.Width - header / 4, header / 4);
            _centerPanel.Bounds = new Rectangle(0, header, ClientSize.Width, Math.Max(0, ClientSize.Height - header - footer));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
        }

        private void OnCloseClicked()
        {
            if (CloseAction != null)
            {
                CloseAction();
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
    }
}
