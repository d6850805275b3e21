/*
 * Shows a modal dialog in which the user picks a library name, then returns that name. The
 * template color data source is built once in the constructor and reused by every prompt. Each
 * call builds a new view, model and presenter and runs the dialog on the owner form's thread
 * through Invoke. It returns the model's selected name when the dialog closes with OK, and an
 * empty string otherwise.
 */
using System.Windows.Forms;
using ATSIICore.ColorLibrary;
using GenericGUI;
using TargetLibrary.Data;
using AlraLio.ColorEnumerations;
using AlraLio.Localization;
using AlraLio.Utility.Application;

namespace TargetLibrary.Data
{
   public class TargetLibraryNamePrompter : ITargetLibraryNamePrompter
   {
      private readonly IWin32Window _owner;
      private readonly ColorDataSource _colorDataSource;
      private DlgLibraryNameChooser _view;

      public TargetLibraryNamePrompter(IWin32Window owner, ColorDataSourceFactory factory, 
         EIllumObs illumObs, EDensityStatus densityStatus,
         EApplicationType applicationType)
      {
         _owner = owner;
         // Created once here, so every later prompt shares the same template data source instead
         // of building its own.
         _colorDataSource = factory.CreateTemplateColorDataSource(illumObs, densityStatus, applicationType);
      }

      #region Implementation of ITargetLibraryNamePrompter

      public string PromptForLibraryName(string initialLibraryName)
      {
         _view = new DlgLibraryNameChooser();
         var shower = new Shower(_owner);
         var model = new LibraryNameChooserModel(_colorDataSource, initialLibraryName);
         new LibraryNameChooserPresenter(model, _view, shower);
         System.Action action = () =>
         {
            // TopMost keeps the chooser above other windows while it is shown modally over the
            // owner.
            _view.TopMost = true;
            _view.ShowDialog(_owner);
            _view.Dispose();
         };
         ((Form)_owner).Invoke(action);
         return _view.DialogResult == DialogResult.OK ? model.GetSelectedLibraryName() : "";
      }

      #endregion
   }
}
