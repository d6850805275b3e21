/*
 * View contract for the duplicate library dialog: OK and Cancel events, the new name and XRGA
 * option, and closing with a dialog result.
 */
using System;
using AlraLio.Utility;
using System.Windows.Forms;
using ATSIICore;

namespace TargetLibrary
{
	public interface IDuplicateTargetLibraryView
	{
		#region Events


		event GenericEventHandler OkButtonClicked;

		event GenericEventHandler CancelClicked;

		#endregion

		#region Properties

		String NewLibraryName
		{
			get ;
			set ;
		}

        bool ConvertToXRGA
        {
            get ;
            set ;
        }

		#endregion

		#region Methods

		void CloseDialog();
		#endregion
			void SetDialogResult(DialogResult result);
	}
}
