namespace TarTolEditor.View
{
    partial class FrmTargetChooser
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private AlraLio.UI.TigerStudio.ListBox.ScalableListBox _lstBoxChosen;
        private AlraLio.UI.TigerStudio.ListBox.ScalableListBox _lstBoxAvailable;
        private AlraLio.UI.TigerStudio.Buttons.BtnActionHighlighted _btnSave;
        private AlraLio.UI.TigerStudio.Buttons.BtnAllDown _btnAllDown;
        private AlraLio.UI.TigerStudio.Buttons.BtnAllUp _btnAllUp;
        private AlraLio.UI.TigerStudio.Buttons.BtnAction _btnCancel;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTargetChooser));
            this._lstBoxChosen = new AlraLio.UI.TigerStudio.ListBox.ScalableListBox();
            this._lstBoxAvailable = new AlraLio.UI.TigerStudio.ListBox.ScalableListBox();
            this._btnSave = new AlraLio.UI.TigerStudio.Buttons.BtnActionHighlighted();
            this._btnAllDown = new AlraLio.UI.TigerStudio.Buttons.BtnAllDown();
            this._btnAllUp = new AlraLio.UI.TigerStudio.Buttons.BtnAllUp();
            this._btnCancel = new AlraLio.UI.TigerStudio.Buttons.BtnAction();
            this.SuspendLayout();

            /*
             * _lstBoxChosen
             */
            this._lstBoxChosen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            this._lstBoxChosen.BackGroundImageSelected = null;
            this._lstBoxChosen.BackGroundImageUnSelected = null;
            resources.ApplyResources(this._lstBoxChosen, "_lstBoxChosen");
            this._lstBoxChosen.Name = "_lstBoxChosen";
            this._lstBoxChosen.Selected = false;
            this._lstBoxChosen.ListBoxItemClicked += new System.Action<AlraLio.UI.TigerStudio.ListBox.ListBoxItem>(this.OnChosenTargetSelected);

            /*
             * _lstBoxAvailable
             */
            this._lstBoxAvailable.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            this._lstBoxAvailable.BackGroundImageSelected = null;
            this._lstBoxAvailable.BackGroundImageUnSelected = null;
            resources.ApplyResources(this._lstBoxAvailable, "_lstBoxAvailable");
            this._lstBoxAvailable.Name = "_lstBoxAvailable";
            this._lstBoxAvailable.Selected = false;
            this._lstBoxAvailable.ListBoxItemClicked += new System.Action<AlraLio.UI.TigerStudio.ListBox.ListBoxItem>(this.OnAvailableTargetSelected);

            /*
             * _btnSave
             */
            resources.ApplyResources(this._btnSave, "_btnSave");
            this._btnSave.BackColor = System.Drawing.Color.White;
            this._btnSave.ForeColor = System.Drawing.Color.White;
            this._btnSave.Icon = null;
            this._btnSave.IconLocation = new System.Drawing.Point(0, 0);
            this._btnSave.IconSize = new System.Drawing.Size(0, 0);
            this._btnSave.InActive = false;
            this._btnSave.Name = "_btnSave";
            this._btnSave.Selected = false;
            this._btnSave.TextVerticalCentered = true;
            this._btnSave.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this._btnSave.AlraLioFontSize = AlraLio.UI.EFontSize.Bigger;
            this._btnSave.AlraLioFontStyle = AlraLio.UI.EFontStyle.Bold;
            this._btnSave.AlraLioFontType = AlraLio.UI.EFontType.MyriadPro;
            this._btnSave.Click += new System.EventHandler(this.OnSaveClicked);

            /*
             * _btnAllDown
             */
            resources.ApplyResources(this._btnAllDown, "_btnAllDown");
            this._btnAllDown.BackColor = System.Drawing.Color.Transparent;
            this._btnAllDown.Icon = null;
            this._btnAllDown.IconLocation = new System.Drawing.Point(0, 0);
            this._btnAllDown.IconSize = new System.Drawing.Size(0, 0);
            this._btnAllDown.InActive = false;
            this._btnAllDown.Name = "_btnAllDown";
            this._btnAllDown.Selected = false;
            this._btnAllDown.TextVerticalCentered = true;
            this._btnAllDown.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this._btnAllDown.AlraLioFontSize = AlraLio.UI.EFontSize.Normal;
            this._btnAllDown.AlraLioFontStyle = AlraLio.UI.EFontStyle.Regular;
            this._btnAllDown.AlraLioFontType = AlraLio.UI.EFontType.MyriadPro;
            this._btnAllDown.Click += new System.EventHandler(this.OnAllDownSelected);

            /*
             * _btnAllUp
             */
            resources.ApplyResources(this._btnAllUp, "_btnAllUp");
            this._btnAllUp.BackColor = System.Drawing.Color.Transparent;
            this._btnAllUp.Icon = null;
            this._btnAllUp.IconLocation = new System.Drawing.Point(0, 0);
            this._btnAllUp.IconSize = new System.Drawing.Size(0, 0);
            this._btnAllUp.InActive = false;
            this._btnAllUp.Name = "_btnAllUp";
            this._btnAllUp.Selected = false;
            this._btnAllUp.TextVerticalCentered = true;
            this._btnAllUp.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this._btnAllUp.AlraLioFontSize = AlraLio.UI.EFontSize.Small;
            this._btnAllUp.AlraLioFontStyle = AlraLio.UI.EFontStyle.Regular;
            this._btnAllUp.AlraLioFontType = AlraLio.UI.EFontType.MyriadPro;
            this._btnAllUp.Click += new System.EventHandler(this.OnAllUpSelected);

            /*
             * _btnCancel
             */
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(204)))), ((int)(((byte)(210)))));
            this._btnCancel.ForeColor = System.Drawing.Color.White;
            this._btnCancel.Icon = null;
            this._btnCancel.IconLocation = new System.Drawing.Point(0, 0);
            this._btnCancel.IconSize = new System.Drawing.Size(0, 0);
            this._btnCancel.InActive = false;
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Selected = false;
            this._btnCancel.TextVerticalCentered = true;
            this._btnCancel.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this._btnCancel.AlraLioFontSize = AlraLio.UI.EFontSize.Bigger;
            this._btnCancel.AlraLioFontStyle = AlraLio.UI.EFontStyle.Bold;
            this._btnCancel.AlraLioFontType = AlraLio.UI.EFontType.MyriadPro;
            this._btnCancel.Click += new System.EventHandler(this.OnCancelSelected);

            /*
             * FrmTargetChooser
             */
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CenterPanelVisible = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnAllUp);
            this.Controls.Add(this._btnAllDown);
            this.Controls.Add(this._lstBoxChosen);
            this.Controls.Add(this._lstBoxAvailable);
            this.Controls.Add(this._btnSave);
            this.Name = "FrmTargetChooser";
            this.Controls.SetChildIndex(this._btnSave, 0);
            this.Controls.SetChildIndex(this._lstBoxAvailable, 0);
            this.Controls.SetChildIndex(this._lstBoxChosen, 0);
            this.Controls.SetChildIndex(this._btnAllDown, 0);
            this.Controls.SetChildIndex(this._btnAllUp, 0);
            this.Controls.SetChildIndex(this._btnCancel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
