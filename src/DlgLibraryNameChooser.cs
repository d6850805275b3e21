/*
 * Dialog that lets the user either type a new library name or pick one of the existing libraries
 * from a list, and exposes the choice through ILibraryNameChooserView. InitializeComponent builds
 * the controls and wires their clicks. The constructor then fixes sizes and positions and applies
 * fonts and localized text. The OK button, the close action and a click on a list item each raise
 * a parameterless event, and the listener reads NewLibraryName or SelectedLibraryName to learn the
 * result. _existingLibraries maps each shown name to its list item, so the selected item can be
 * turned back into a name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LibraryUI;
using AlraLio.UI;
using AlraLio.UI.Scalable.Control;
using AlraLio.UI.TigerStudio;
using AlraLio.UI.TigerStudio.Buttons;
using AlraLio.UI.TigerStudio.ListBox;
using AlraLio.Utility;

namespace TargetLibrary
{
    public class DlgLibraryNameChooser : FrmTemplate, ILibraryNameChooserView 
    {
        private LibraryUI.NameUserControl m_txtbxEnterName;
        private BtnActionHighlighted m_btnOK;
        private ScalableListBox m_lbxExistingLibraries;
        private ScalableLabel m_lblMeasure;

        /// <summary>
        /// SetExistingLibraries keeps this map in step with the list box, and SelectedLibraryName
        /// searches its values for the selected item.
        /// </summary>
        private readonly IDictionary<string, ListBoxItem> _existingLibraries = new Dictionary<string, ListBoxItem>();

        public event GenericEventHandler OkButtonClicked;
        public event GenericEventHandler CancelClicked;
        public event GenericEventHandler LibrarySelected;

        public DlgLibraryNameChooser()
        {
            // This must run first, because the later calls size and style controls that exist only
            // after it has created them.
            InitializeComponent();

            // Replaces the sizes and locations applied from resources in InitializeComponent with
            // fixed pixel values.
            FixJapaneseLayout();

            m_txtbxEnterName.SetEditBoxFontSize(EFontSize.Header6);
            m_txtbxEnterName.SetEditBoxFontStyle(EFontStyle.Semibold);
            m_txtbxEnterName.SetTextXOffset(3);

            TitleText = ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("TargetLibraryName");
            m_txtbxEnterName.NameDescription = ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("NewTargetLibraryName");
            m_lbxExistingLibraries.ListBoxTitle = 
                ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("ExistingLibraries");

            CenterPanelVisible = true;
            CloseVisible = true;
            HelpVisible = false;

            AdjustFormToUsersResolution();
            // Closing through the form's close action is reported as CancelClicked, so a listener
            // handles it like any other cancel.
            CloseAction += OnCloseClicked;
        }

        private void FixJapaneseLayout()
        {
            Size = new System.Drawing.Size( 696, 800 );
            m_btnOK.Size = new System.Drawing.Size( 186, 44 );
            m_lblMeasure.Size = new System.Drawing.Size( 567, 71 );
            m_lbxExistingLibraries.Size = new System.Drawing.Size( 510, 439 );
            m_txtbxEnterName.Size = new System.Drawing.Size( 358, 122 );
            SetTitleTextSize(new System.Drawing.Size( 173, 21 ));
            m_btnOK.Location = new System.Drawing.Point(498, 744);
            m_lblMeasure.Location = new System.Drawing.Point(36, 91);
            m_lblMeasure.TextAlign = ContentAlignment.TopLeft;
            m_lbxExistingLibraries.Location = new System.Drawing.Point(93, 276);
            m_txtbxEnterName.Location = new System.Drawing.Point(71, 165);
            SetTitleTextLocation(new System.Drawing.Point(20, 20));
        }

        public string NewLibraryName
        {
            get { return m_txtbxEnterName.ItemName; }
            // The assignment is marshalled onto the thread that created the form, so a presenter
            // may set the name from another thread.
            set { SynchronizedInvokeHelper.ExecuteOnCreateThread(
                  this, new MethodInvoker(delegate { m_txtbxEnterName.ItemName = value; })); }
        }

        public void SetExistingLibraries(IList<string> libraries)
        {
            // Both the map and the list are cleared before refilling, so a second call replaces
            // the entries rather than appending to them. Dictionary.Add throws if libraries
            // contains the same name twice.
            SynchronizedInvokeHelper.ExecuteOnCreateThread(this, new MethodInvoker(delegate
                    {
                        _existingLibraries.Clear();
                        m_lbxExistingLibraries.ClearItems();
                        foreach (string libraryName in libraries)
                        {
                            var listBoxItem = new ListBoxItem(libraryName);
                            _existingLibraries.Add(libraryName, listBoxItem);
                            m_lbxExistingLibraries.AddItem(listBoxItem);
                        }
                    }));
        }

        public string SelectedLibraryName
        {
            get
            {
                // Returns the key of the first selected entry in dictionary order, or an empty
                // string when no item is selected.
                foreach (var targetLibrary in _existingLibraries.Where(entry => entry.Value.Selected))
                {
                    return targetLibrary.Key;
                }
                return "";
            }
        }

        public void CloseDialog()
        {
            Close();
        }

        public void SetDialogResult(DialogResult result)
        {
            DialogResult = result;
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager( typeof( DlgLibraryNameChooser ) );
            m_txtbxEnterName = new LibraryUI.NameUserControl();
            m_lblMeasure = new ScalableLabel();
            m_btnOK = new BtnActionHighlighted();
            m_lbxExistingLibraries = new ScalableListBox();
            SuspendLayout();
            
            resources.ApplyResources(m_txtbxEnterName, "m_txtbxEnterName");
            m_txtbxEnterName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(204)))), ((int)(((byte)(210)))));
            m_txtbxEnterName.BackGroundImageSelected = null;
            m_txtbxEnterName.BackGroundImageUnSelected = null;
            m_txtbxEnterName.ItemName = "";
            m_txtbxEnterName.ItemNameTextBoxEnabled = true;
            m_txtbxEnterName.Name = "m_txtbxEnterName";
            m_txtbxEnterName.NameDescription = "New Target Library Name";
            m_txtbxEnterName.Selected = false;
            resources.ApplyResources(m_lblMeasure, "m_lblMeasure");
            m_lblMeasure.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(204)))), ((int)(((byte)(210)))));
            m_lblMeasure.BorderColor = System.Drawing.Color.Red;
            m_lblMeasure.CausesValidation = false;
            m_lblMeasure.ForeColor = System.Drawing.Color.Black;
            m_lblMeasure.Name = "m_lblMeasure";
            m_lblMeasure.PaintBorder = false;
            m_lblMeasure.AlraLioFontSize = ((AlraLio.UI.EFontSize)(AlraLio.UI.EFontSize.Header6));
            m_lblMeasure.AlraLioFontStyle = ((AlraLio.UI.EFontStyle)(AlraLio.UI.EFontStyle.Semibold));
            m_lblMeasure.AlraLioFontType = ((AlraLio.UI.EFontType)(AlraLio.UI.EFontType.TrimSans));
            resources.ApplyResources(m_btnOK, "m_btnOK");
            m_btnOK.BackColor = System.Drawing.Color.White;
            m_btnOK.ForeColor = System.Drawing.Color.White;
            m_btnOK.Icon = null;
            m_btnOK.IconLocation = new System.Drawing.Point(0, 0);
            m_btnOK.IconSize = new System.Drawing.Size(0, 0);
            m_btnOK.InActive = false;
            m_btnOK.Name = "m_btnOK";
            m_btnOK.Selected = false;
            m_btnOK.TextVerticalCentered = true;
            m_btnOK.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            m_btnOK.AlraLioFontSize = ((AlraLio.UI.EFontSize)(AlraLio.UI.EFontSize.Body));
            m_btnOK.AlraLioFontStyle = ((AlraLio.UI.EFontStyle)(AlraLio.UI.EFontStyle.Semibold));
            m_btnOK.AlraLioFontType = ((AlraLio.UI.EFontType)(AlraLio.UI.EFontType.TrimSans));
            m_btnOK.Click += new System.EventHandler(OnOKClicked);
            resources.ApplyResources(m_lbxExistingLibraries, "m_lbxExistingLibraries");
            m_lbxExistingLibraries.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            m_lbxExistingLibraries.BackGroundImageSelected = null;
            m_lbxExistingLibraries.BackGroundImageUnSelected = null;
            m_lbxExistingLibraries.Name = "m_lbxExistingLibraries";
            m_lbxExistingLibraries.Selected = false;
            m_lbxExistingLibraries.ListBoxItemClicked += new System.Action<AlraLio.UI.TigerStudio.ListBox.ListBoxItem>(SelectedExistingLibraryIndexChangedEventHandler);
            CenterPanelVisible = true;
            resources.ApplyResources(this, "$this");
            CloseVisible = true;
            Controls.Add(m_lbxExistingLibraries);
            Controls.Add(m_btnOK);
            Controls.Add(m_lblMeasure);
            Controls.Add(m_txtbxEnterName);
            Name = "DlgLibraryNameChooser";
            
            Controls.SetChildIndex(m_txtbxEnterName, 0);
            Controls.SetChildIndex(m_lblMeasure, 0);
            Controls.SetChildIndex(m_btnOK, 0);
            Controls.SetChildIndex(m_lbxExistingLibraries, 0);
            ResumeLayout(false);
            PerformLayout();
        }

        private void OnOKClicked(object sender, EventArgs e)
        {
            GenericEventHandlerHelper.FireEvent(OkButtonClicked);
        }

        private void OnCloseClicked()
        {
            GenericEventHandlerHelper.FireEvent(CancelClicked); 
        }

        /// <summary>
        /// The clicked item itself is ignored; listeners read SelectedLibraryName instead.
        /// </summary>
        private void SelectedExistingLibraryIndexChangedEventHandler(ListBoxItem obj)
        {
            GenericEventHandlerHelper.FireEvent(LibrarySelected);
        }
    }
}
