/*
 * Drives the duplicate-library dialog. It fills the view with the model's default name and XRGA
 * choice, then handles OK and cancel. On OK it checks that the trimmed name is non-empty and then
 * that it is unique. It then stores the options in the model and runs CreateDuplicateLibrary
 * through a wait dialog before closing with an OK result. An exception in either handler is shown
 * in an error box instead of closing the dialog.
 */
using System;
using System.Windows.Forms;
using ATSIICore;
using AlraLio.Utility;
using GenericGUI;
using AlraLio.Localization;

namespace TargetLibrary
{
    public class DuplicateTargetLibraryPresenter
    {
        private readonly IDuplicateTargetLibraryModel _model;
        private readonly IDuplicateTargetLibraryView _view;
        private readonly Shower _shower;

        public DuplicateTargetLibraryPresenter(IDuplicateTargetLibraryModel model, 
                                                IDuplicateTargetLibraryView view,
                                                Shower shower)
        {
            _model = model;
            _view = view;
            _shower = shower;

            InitView();
            InitListeners();
        }

        private void InitView()
        {
            _view.NewLibraryName = _model.GetDefaultDuplicateLibraryName();
            // Matches the model's own default of converting to XRGA.
            _view.ConvertToXRGA = true;
        }

        private void InitListeners()
        {
            _view.OkButtonClicked += OnOkClicked;
            _view.CancelClicked += OnCancelClicked;
        }

        private void DetachListeners()
        {
            _view.OkButtonClicked -= OnOkClicked;
            _view.CancelClicked -= OnCancelClicked;
        }

        private void OnOkClicked()
        {
            try
            {
                if (_model.IsLibraryNameValid(_view.NewLibraryName.Trim()))
                {
                    if (_model.IsLibraryNameUnique(_view.NewLibraryName.Trim()))
                    {
                        _model.SetDuplicateLibraryOptions(_view.NewLibraryName.Trim(), _view.ConvertToXRGA);
                        ((ShowerWaitDialog)_shower).ShowWaitDialog(new DuplicateLibraryLongTask(), _model,
                                               ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary()
                                                   .GetString("DuplicatingTargetLibrary"));
                        _view.SetDialogResult(DialogResult.OK);
                        Close();
                    }
                    else
                    {
                        DisplayDuplicateLibraryNameError();
                    }
                }
                else
                {
                    DisplayInvalidLibraryNameError();
                }
            }
            catch (Exception ex)
            {
                _shower.PopupErrorMessageBox(ex);
            }
        }

        private void DisplayInvalidLibraryNameError()
        {
            // Shows the name as the user typed it, without the trim applied during validation.
            _shower.PopupErrorMessageBox(string.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("InvalidTargetLibraryName"), _view.NewLibraryName), "");
        }

        private void DisplayDuplicateLibraryNameError()
        {
            _shower.PopupErrorMessageBox(string.Format(ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("DuplicateTargetLibraryName"), _view.NewLibraryName), ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("PleaseChooseADifferentName"));
        }
        
        private void OnCancelClicked()
        {
            try
            {
                _view.SetDialogResult(DialogResult.Cancel);
                Close();
            }
            catch (Exception ex)
            {
                _shower.PopupErrorMessageBox(ex);
            }
        }

        private void Close()
        {
            // Listeners are removed first, so no further view events reach this presenter once the
            // dialog is closing.
            DetachListeners();
            _view.CloseDialog();
        }

        private class DuplicateLibraryLongTask : ILongTask
        {
            /// <summary>
            /// Casts its argument back to the model, so it works only when ShowWaitDialog hands
            /// over the object it was given.
            /// </summary>
            public void DoTask(object obj)
            {
                ((IDuplicateTargetLibraryModel)obj).CreateDuplicateLibrary();
            }
        }
    }
}
