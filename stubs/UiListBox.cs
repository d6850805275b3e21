// Stand-in for the maker's list box (AlraLio.UI.TigerStudio.ListBox): a titled list of items drawn one per row,
// with a scroll bar when they do not fit. Clicking an enabled item selects it (alone) and raises
// ListBoxItemClicked; a disabled item is drawn greyed and ignores clicks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ATSIICore.Targets;

namespace AlraLio.UI.TigerStudio.ListBox
{
    /// <summary>One row of a ScalableListBox; items compare by reference.</summary>
    public class ListBoxItem
    {
        public ListBoxItem(string text)
        {
            Text = text;
            Enabled = true;
        }

        /// <summary>An item showing the colour's name.</summary>
        public ListBoxItem(TargetColor targetColor)
            : this(targetColor.ColorName)
        {
        }

        internal string Text { get; }

        public bool Selected { get; set; }

        public bool Enabled { get; set; }
    }

    public class ScalableListBox : System.Windows.Forms.Control
    {
        private readonly List<ListBoxItem> _items = new List<ListBoxItem>();
        private readonly VScrollBar _scrollBar = new VScrollBar();
        private string _title = string.Empty;
        private bool _selected;
        private Image _imageSelected;
        private Image _imageUnSelected;

        public event Action<ListBoxItem> ListBoxItemClicked;

        public ScalableListBox()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.ResizeRedraw, true);
            Font = AlraLioFonts.Create(EFontType.MyriadPro, EFontSize.Body, EFontStyle.Regular);
            _scrollBar.Dock = DockStyle.Right;
            _scrollBar.Visible = false;
            _scrollBar.ValueChanged += (sender, e) => Invalidate();
            Controls.Add(_scrollBar);
        }

        /// <summary>The heading drawn above the rows; none when empty.</summary>
        public string ListBoxTitle
        {
            get { return _title; }
            set
            {
                _title = value ?? string.Empty;
                UpdateScrollBar();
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

        public void ClearItems()
        {
            _items.Clear();
            ItemsChanged();
        }

        public void AddItem(ListBoxItem item)
        {
            _items.Add(item);
            ItemsChanged();
        }

        public void AddItems(List<ListBoxItem> items)
        {
            _items.AddRange(items);
            ItemsChanged();
        }

        public void RemoveItem(ListBoxItem item)
        {
            _items.Remove(item);
            ItemsChanged();
        }

        private int RowHeight
        {
            get { return Font.Height + 12; }
        }

        private int TitleHeight
        {
            get { return _title.Length == 0 ? 0 : Font.Height + 14; }
        }

        private int VisibleRows
        {
            get { return Math.Max(1, (ClientSize.Height - TitleHeight) / RowHeight); }
        }

        private void ItemsChanged()
        {
            UpdateScrollBar();
            Invalidate();
        }

        private void UpdateScrollBar()
        {
            int visibleRows = VisibleRows;
            _scrollBar.Visible = _items.Count > visibleRows;
            _scrollBar.Maximum = Math.Max(0, _items.Count - 1);
            _scrollBar.LargeChange = visibleRows;
            _scrollBar.SmallChange = 1;
            _scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Value, _items.Count - visibleRows));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBar();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_scrollBar.Visible)
            {
                int value = _scrollBar.Value - Math.Sign(e.Delta) * 3;
                _scrollBar.Value = Math.Max(0, Math.Min(value, _items.Count - VisibleRows));
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Y < TitleHeight)
            {
                return;
            }
            int index = FirstRow + (e.Y - TitleHeight) / RowHeight;
            if (index >= _items.Count || !_items[index].Enabled)
            {
                return;
            }
            ListBoxItem clicked = _items[index];
            foreach (ListBoxItem item in _items)
            {
                item.Selected = item == clicked;
            }
            Invalidate();
            ListBoxItemClicked?.Invoke(clicked);
        }

        private int FirstRow
        {
            get { return _scrollBar.Visible ? _scrollBar.Value : 0; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int width = ClientSize.Width - (_scrollBar.Visible ? _scrollBar.Width : 0);
            if (TitleHeight > 0)
            {
                using (var titleFont = new Font(Font, FontStyle.Bold))
                {
                    TextRenderer.DrawText(e.Graphics, _title, titleFont, new Rectangle(8, 0, width - 8, TitleHeight), ForeColor,
                                          TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
                e.Graphics.DrawLine(Pens.Gray, 0, TitleHeight - 1, width, TitleHeight - 1);
            }
            for (int index = FirstRow; index < _items.Count; index++)
            {
                var row = new Rectangle(0, TitleHeight + (index - FirstRow) * RowHeight, width, RowHeight);
                if (row.Top >= ClientSize.Height)
                {
                    break;
                }
                ListBoxItem item = _items[index];
                Color textColor = item.Enabled ? ForeColor : SystemColors.GrayText;
                if (item.Selected && item.Enabled)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, row);
                    textColor = SystemColors.HighlightText;
                }
                TextRenderer.DrawText(e.Graphics, item.Text, Font, new Rectangle(row.Left + 8, row.Top, row.Width - 16, row.Height), textColor,
                                      TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                e.Graphics.DrawLine(Pens.LightGray, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
            }
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
        }
    }
}
