/*
 * A two-list picker for targets. The constructor's targets fill the available box once
 * LoadAvailableTargetsList is called. Clicking an available entry disables it and adds a new item
 * for the same target to the chosen box, and clicking a chosen entry removes it and re-enables the
 * original. Three dictionaries tie the boxes together. Save copies the chosen targets into
 * _newTargetList, which GetChosenTargets returns, and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ATSIICore.Targets;
using AlraLio.UI;
using AlraLio.UI.TigerStudio;
using AlraLio.UI.TigerStudio.ListBox;
using AlraLio.Utility;

namespace TarTolEditor.View
{
    public partial class FrmTargetChooser : FrmTemplate
    {
        /// <summary>
        /// This holds the caller's list itself, not a copy, as given to the constructor.
        /// </summary>
        private readonly List<Target> _originalTargetList;
        private List<Target> _newTargetList = new List<Target>();

        /// <summary>
        /// Maps each item in the available box to its target.
        /// </summary>
        private readonly IDictionary<ListBoxItem, Target> _availableTargets =
            new Dictionary<ListBoxItem, Target>();

        /// <summary>
        /// Maps each item in the chosen box to its target; this is what Save reads.
        /// </summary>
        private readonly IDictionary<ListBoxItem, Target> _chosenTargets =
            new Dictionary<ListBoxItem, Target>();

        /// <summary>
        /// This is the reverse link from a chosen target back to its disabled item in the available
        /// box, used to re-enable that item on removal.
        /// </summary>
        private readonly IDictionary<Target, ListBoxItem> _disabledTargets =
            new Dictionary<Target, ListBoxItem>();

        public FrmTargetChooser(List<Target> targets)
        {
            _originalTargetList = targets;
            InitializeComponent();
            // Let FrmTemplate handle screen size and layout
            CloseVisible = true;
            HelpVisible = true;
            InfoVisible = false;
            CenterPanelVisible = true;
            AdjustFormToUsersResolution();
        }

        public void LoadAvailableTargetsList()
        {
            SynchronizedInvokeHelper.ExecuteOnCreateThread(this, () =>
            {
                _availableTargets.Clear();

                // Initialize target lists
                foreach (var target in _originalTargetList)
                {
                    // Each target gets its own item, and that item is the dictionary key.
                    var item = new ListBoxItem(target.TargetColor);
                    _availableTargets.Add(item, target);
                    _lstBoxAvailable.AddItem(item);
                }
            });
        }

        public List<Target> GetChosenTargets()
        {
            return _newTargetList;
        }

        private void OnAvailableTargetSelected(ListBoxItem item)
        {
            SynchronizedInvokeHelper.ExecuteOnCreateThread(this, () =>
            {
                // This clears the click highlight first, so the row is unhighlighted even when the
                // click is ignored.
                item.Selected = false;

                // Look up target and validate
                var target = _availableTargets[item];
                if (target == null)
                {
                    return;
                }

                // A disabled item is already chosen, so clicking it again adds nothing.
                if (!item.Enabled)
                {
                    return;
                }

                item.Enabled = false;
                _disabledTargets.Add(target, item);

                // Create new chosen target item
                var chosenItem = new ListBoxItem(target.TargetColor);
                _lstBoxChosen.AddItem(chosenItem);
                _chosenTargets.Add(chosenItem, target);

                // The repaint shows the item's new disabled state.
                _lstBoxAvailable.Refresh();
            });
        }

        private void OnChosenTargetSelected(ListBoxItem item)
        {
            SynchronizedInvokeHelper.ExecuteOnCreateThread(this, () =>
            {
                // Look up target and validate
                var target = _chosenTargets[item];
                if (target == null)
                {
                    return;
                }

                // Remove from chosen list
                _lstBoxChosen.RemoveItem(item);
                _chosenTargets.Remove(item);

                // Re-enable from available list
                var availableItem = _disabledTargets[target];
                if (availableItem == null)
                {
                    return;
                }

                availableItem.Enabled = true;
                _disabledTargets.Remove(target);
                _lstBoxAvailable.Refresh();
            });
        }

        private void OnAllDownSelected(object sender, EventArgs e)
        {
            SynchronizedInvokeHelper.ExecuteOnCreateThread(this, () =>
            {
                // Reset data structures
                _lstBoxChosen.ClearItems();
                _chosenTargets.Clear();
                _disabledTargets.Clear();

                var chosenItemList = new List<ListBoxItem>();

                // Process available items
                foreach (var item in _availableTargets.Keys)
                {
                    // Disable in available list
                    item.Enabled = false;

                    // Add to disabled list if target exists
                    var target = _availableTargets[item];
                    if (target != null)
                    {
                        _disabledTargets.Add(target, item);
                    }

                    // Create new chosen item
                    var chosenItem = new ListBoxItem(target.TargetColor);
                    chosenItemList.Add(chosenItem);
                    _chosenTargets.Add(chosenItem, target);
                }

                // Update UI
                _lstBoxChosen.AddItems(chosenItemList);
                _lstBoxChosen.Refresh();
                _lstBoxAvailable.Refresh();
            });
        }

        private void OnAllUpSelected(object sender, EventArgs e)
        {
            SynchronizedInvokeHelper.ExecuteOnCreateThread(this, () =>
            {
                // Reset chosen list
                _lstBoxChosen.ClearItems();
                _chosenTargets.Clear();
                _disabledTargets.Clear();

                // Re-enable all available items
                foreach (var item in _availableTargets.Keys)
                {
                    item.Enabled = true;
                }

                _lstBoxAvailable.Refresh();
            });
        }

        private void OnCancelSelected(object sender, EventArgs e)
        {
            // Cancel leaves _newTargetList as the last save left it.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnSaveClicked(object sender, EventArgs e)
        {
            // Reset chosen targets list
            _newTargetList.Clear();

            // Add all chosen targets to new list
            foreach (var item in _chosenTargets.Keys)
            {
                var target = _chosenTargets[item];
                _newTargetList.Add(target);
            }

            // Close dialog with OK result
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
