/*
 * Connects the library-name chooser view to its model. It fills the view with the existing
 * libraries and the default name, then waits for one of three events: clicking an existing
 * library, pressing OK with a typed name, or cancelling. Each handler records a name in the model,
 * sets the dialog result, detaches all listeners and closes the view, so only the first event is
 * acted on.
 */
using System;
using System.Windows.Forms;
using ATSIICore;
using GenericGUI;
using AlraLio.Utility;

namespace TargetLibrary
{
    public class LibraryNameChooserPresenter
    {
        private readonly ILibraryNameChooserModel _model;
        private readonly ILibraryNameChooserView _view;
        private readonly Shower _shower;

        public LibraryNameChooserPresenter(ILibraryNameChooserModel model, ILibraryNameChooserView view, Shower shower)
        {
            _model = model;
            _view = view;
            _shower = shower;
            InitView();
            InitListeners();
        }

        private void InitListeners()
        {
            _view.CancelClicked += OnCancelClicked;
            _view.OkButtonClicked += OnOkClicked;
            _view.LibrarySelected += OnLibrarySelected;
        }

        private void DetachListeners()
        {
            _view.CancelClicked -= OnCancelClicked;
            _view.OkButtonClicked -= OnOkClicked;
            _view.LibrarySelected -= OnLibrarySelected;
        }

        private void OnLibrarySelected()
        {
            try
            {
                // A click on a list item ends the dialog at once with OK, with no separate
                // confirmation step.
                _model.SetSelectedLibraryName(_view.SelectedLibraryName);
                _view.SetDialogResult(DialogResult.OK);
                DetachListeners();
                _view.CloseDialog();
            }
            catch (Exception ex)
            {
                _shower.PopupErrorMessageBox(ex);
            }
        }
        
        private void OnOkClicked()
        {
            try
            {
                // The typed name is stored exactly as entered, without trimming or validation.
                _model.SetSelectedLibraryName(_view.NewLibraryName);
                _view.SetDialogResult(DialogResult.OK);
                DetachListeners();
                _view.CloseDialog();
            }
            catch (Exception ex)
            {
                _shower.PopupErrorMessageBox(ex);
            }
        }

        private void OnCancelClicked()
        {
            try
            {
                // Clears any earlier choice, so after a cancel the model holds an empty string.
                _model.SetSelectedLibraryName("");
                _view.SetDialogResult(DialogResult.Cancel);
                DetachListeners();
                _view.CloseDialog();
            }
            catch (Exception ex)
            {
                _shower.PopupErrorMessageBox(ex);
            }
        }

        private void InitView()
        {
            _view.SetExistingLibraries(_model.GetTargetLibraryList());
            _view.NewLibraryName = _model.GetDefaultLibraryName();
        }
    }
}
