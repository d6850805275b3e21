using LibraryUI;
using System;
using System.Drawing;
using System.Windows.Forms;
using AlraLio.UI;
using AlraLio.UI.Scalable.Control;
using AlraLio.UI.TigerStudio;
using AlraLio.UI.TigerStudio.Buttons;

namespace TargetLibrary
{
	public partial class DlgDuplicateTargetLibrary
	{
		private ScalableLabel m_lblUpdateToXRGA;

		private ScalableLabel _conversionNote;

		private BtnActionHighlighted m_btnOK;

		private Checkbox m_btnUpdateToXRGA;

		private LibraryUI.NameUserControl m_txtbxEnterName;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(DlgDuplicateTargetLibrary));
			this.m_txtbxEnterName = new LibraryUI.NameUserControl();
			this.m_lblUpdateToXRGA = new ScalableLabel();
			this._conversionNote = new ScalableLabel();
			this.m_btnOK = new BtnActionHighlighted();
			this.m_btnUpdateToXRGA = new Checkbox();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.m_txtbxEnterName, "m_txtbxEnterName");
			this.m_txtbxEnterName.BackColor = Color.FromArgb(196, 204, 210);
			this.m_txtbxEnterName.BackGroundImageSelected = null;
			this.m_txtbxEnterName.BackGroundImageUnSelected = null;
			this.m_txtbxEnterName.ItemName = "";
			this.m_txtbxEnterName.ItemNameTextBoxEnabled = true;
			this.m_txtbxEnterName.Name = "m_txtbxEnterName";
			this.m_txtbxEnterName.NameDescription = "New Target Library Name";
			this.m_txtbxEnterName.Selected = false;
			componentResourceManager.ApplyResources(this.m_lblUpdateToXRGA, "m_lblUpdateToXRGA");
			this.m_lblUpdateToXRGA.BackColor = Color.FromArgb(196, 204, 210);
			this.m_lblUpdateToXRGA.BorderColor = Color.Red;
			this.m_lblUpdateToXRGA.CausesValidation = false;
			this.m_lblUpdateToXRGA.ForeColor = Color.FromArgb(91, 91, 91);
			this.m_lblUpdateToXRGA.Name = "m_lblUpdateToXRGA";
			this.m_lblUpdateToXRGA.PaintBorder = false;
			this.m_lblUpdateToXRGA.AlraLioFontSize = EFontSize.Biggest;
			this.m_lblUpdateToXRGA.AlraLioFontStyle = EFontStyle.Bold;
			this.m_lblUpdateToXRGA.AlraLioFontType = EFontType.MyriadPro;
			this.m_lblUpdateToXRGA.Click += new EventHandler(this.m_lblUpdateToXRGA_Click);
			componentResourceManager.ApplyResources(this._conversionNote, "_conversionNote");
			this._conversionNote.BackColor = Color.FromArgb(196, 204, 210);
			this._conversionNote.BorderColor = Color.Red;
			this._conversionNote.CausesValidation = false;
			this._conversionNote.ForeColor = Color.FromArgb(91, 91, 91);
			this._conversionNote.Name = "_conversionNote";
			this._conversionNote.PaintBorder = false;
			this._conversionNote.AlraLioFontSize = EFontSize.Big;
			this._conversionNote.AlraLioFontStyle = EFontStyle.Bold;
			this._conversionNote.AlraLioFontType = EFontType.MyriadPro;
			this._conversionNote.Click += new EventHandler(this._conversionNote_Click);
			componentResourceManager.ApplyResources(this.m_btnOK, "m_btnOK");
			this.m_btnOK.BackColor = Color.White;
			this.m_btnOK.ForeColor = Color.White;
			this.m_btnOK.Icon = null;
			this.m_btnOK.IconLocation = new Point(0, 0);
			this.m_btnOK.IconSize = new Size(0, 0);
			this.m_btnOK.InActive = false;
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Selected = false;
			this.m_btnOK.TextVerticalCentered = true;
			this.m_btnOK.TransparentColor = Color.FromArgb(255, 0, 0);
			this.m_btnOK.AlraLioFontSize = EFontSize.Bigger;
			this.m_btnOK.AlraLioFontStyle = EFontStyle.Bold;
			this.m_btnOK.AlraLioFontType = EFontType.MyriadPro;
			this.m_btnOK.Click += new EventHandler(this.OnOKClicked);
			componentResourceManager.ApplyResources(this.m_btnUpdateToXRGA, "m_btnUpdateToXRGA");
			this.m_btnUpdateToXRGA.BackColor = Color.FromArgb(196, 204, 210);
			this.m_btnUpdateToXRGA.BackGroundImageSelected = null;
			this.m_btnUpdateToXRGA.BackGroundImageUnSelected = null;
			this.m_btnUpdateToXRGA.IsChecked = false;
			this.m_btnUpdateToXRGA.IsEnabled = true;
			this.m_btnUpdateToXRGA.Name = "m_btnUpdateToXRGA";
			this.m_btnUpdateToXRGA.Selected = false;
			this.m_btnUpdateToXRGA.Load += new EventHandler(this.m_btnUpdateToXRGA_Load);
			base.CenterPanelVisible = true;
			componentResourceManager.ApplyResources(this, "$this");
			base.CloseVisible = true;
			base.Controls.Add(this.m_btnUpdateToXRGA);
			base.Controls.Add(this.m_btnOK);
			base.Controls.Add(this._conversionNote);
			base.Controls.Add(this.m_lblUpdateToXRGA);
			base.Controls.Add(this.m_txtbxEnterName);
			base.Name = "DlgDuplicateTargetLibrary";
			base.Controls.SetChildIndex(this.m_txtbxEnterName, 0);
			base.Controls.SetChildIndex(this.m_lblUpdateToXRGA, 0);
			base.Controls.SetChildIndex(this._conversionNote, 0);
			base.Controls.SetChildIndex(this.m_btnOK, 0);
			base.Controls.SetChildIndex(this.m_btnUpdateToXRGA, 0);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
