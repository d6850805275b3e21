/*
 * View contract for choosing a library name: OK, Cancel and selection events, a typed new name,
 * the list of existing libraries with the selected one, and closing with a dialog result.
 */
using System;
using System.Collections.Generic;
using AlraLio.Utility;
using System.Windows.Forms;

namespace TargetLibrary
{
    public interface ILibraryNameChooserView
    {
        #region Events

        event GenericEventHandler OkButtonClicked;

        event GenericEventHandler CancelClicked;

        event GenericEventHandler LibrarySelected;

        #endregion

        #region Properties

        String NewLibraryName { get; set; }

        #endregion

        #region Methods

        void SetExistingLibraries(IList<string> libraries);

        String SelectedLibraryName {get;}

        void CloseDialog();

        void SetDialogResult(DialogResult result);

        #endregion
    }
}
