/*
 * Collects a new library name and a conversion choice through IDuplicateTargetLibraryView.
 * Property getters read the controls directly, while setters run on the thread that created the
 * dialog via SynchronizedInvokeHelper. The OK button and the window's close button only raise
 * events; the result and closing are applied from outside through SetDialogResult and CloseDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlraLio.UI.Scalable.Control;
using AlraLio.UI.TigerStudio;
using AlraLio.UI.TigerStudio.Buttons;
using AlraLio.Utility;

namespace TargetLibrary
{
	public partial class DlgDuplicateTargetLibrary : FrmTemplate, IDuplicateTargetLibraryView
	{
		public string NewLibraryName
		{
			get
			{
				return this.m_txtbxEnterName.ItemName;
			}
			set
			{
				SynchronizedInvokeHelper.ExecuteOnCreateThread(this, delegate
				{
					this.m_txtbxEnterName.ItemName = value;
				});
			}
		}

		public bool ConvertToXRGA
		{
			get
			{
				return this.m_btnUpdateToXRGA.IsChecked;
			}
			set
			{
				SynchronizedInvokeHelper.ExecuteOnCreateThread(this, delegate
				{
					this.m_btnUpdateToXRGA.IsChecked = value;
				});
			}
		}

		public event GenericEventHandler OkButtonClicked;

		public event GenericEventHandler CancelClicked;

		public DlgDuplicateTargetLibrary()
		{
			InitializeComponent();
			// This replaces the designer's fixed English description with the localized resource
			// string.
			m_txtbxEnterName.NameDescription = ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("NewTargetLibraryName");
			_conversionNote.TextAlign = ContentAlignment.TopLeft;
			base.CenterPanelVisible = true;
			base.HelpVisible = false;
			base.CloseVisible = true;
			// This routes the template's close button to CancelClicked, so closing the window is
			// reported the same way as cancelling.
			CloseAction += OnCloseClicked;
			AdjustFormToUsersResolution();
		}

		public void CloseDialog()
		{
			Close();
		}

		public void SetDialogResult(DialogResult result)
		{
			base.DialogResult = result;
		}

		private void OnOKClicked(object sender, EventArgs e)
		{
			GenericEventHandlerHelper.FireEvent(this.OkButtonClicked);
			// Selected is cleared after the OK handlers have run, so the button does not stay
			// highlighted if the dialog remains open.
			this.m_btnOK.Selected = false;
		}

		private void OnCancelClicked()
		{
			GenericEventHandlerHelper.FireEvent(this.CancelClicked);
		}

		private void OnCloseClicked()
		{
			GenericEventHandlerHelper.FireEvent(this.CancelClicked);
		}

		private void m_btnUpdateToXRGA_Load(object sender, EventArgs e)
		{
		}

		private void m_lblUpdateToXRGA_Click(object sender, EventArgs e)
		{
		}

		private void _conversionNote_Click(object sender, EventArgs e)
		{
		}
	}
}
