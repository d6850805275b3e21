/*
 * Wires the target library editor by hand and runs it. One ColorDataStore sits under the model,
 * the duplicate-name checker and the duplicate dialog's model. The same serializer, CxF3 builder,
 * import logic, settings, generator and prompts are shared across the four import logics.
 * TargetLibraryImporter receives those logics as an array, together with the shower, the
 * configuration and a name prompter tied to the main window. The controller is built last, once
 * the list and the action buttons are on the form, and Application.Run blocks until the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ATSIICore;
using ATSIICore.Data;
using ATSIICore.DefaultSettings;
using ATSIICore.Editors;
using ATSIICore.Targets;
using ATSIICore.TargetTolerance;
using AlraLio.Help.UI;
using AlraLio.Utility.Cxf;
using AlraLio.Utility.CxF2;
using AlraLio.Utility.CxF3;
using AlraLio.Utility.IniFile;
using GenericGUI;
using LibraryUI;
using TargetLibrary.Data;
using TargetLibrary.Import;

namespace TargetLibrary
{
    /// <summary>
    /// Starts the target library editor: builds the store, the model, the importers and the
    /// controller, and shows the library list with its action buttons in one window.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs its UI thread in a single-threaded apartment, for example for the
        /// clipboard and the common dialogs.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            var window = new Form { Text = "Target Library", Width = 560, Height = 420 };
            var store = new ColorDataStore();
            var factory = new ColorDataStoreFactory(store);
            // The same illuminant/observer and density status go to the model, the .mif and CxF
            // logics and the name prompter.
            var illumObs = ATSIIConstants.EILLUM;
            var densityStatus = ATSIIConstants.EDENSITYSTATUS;
            var applicationType = AlraLio.Utility.Application.EApplicationType.InkAccess;
            // A single shower, given the main window, serves the importer, the duplicate-name
            // checker and the controller.
            var shower = new ShowerWaitDialog(window);
            var licence = new ConfigurationSettings();
            var targetImportLogic = new TargetImportLogic();
            var serializer = new TtlTargetSerializer();
            var cxf3Builder = new Cxf3PaletteBuilder();
            var model = new TargetLibraryModel(factory, store, illumObs, densityStatus, serializer, licence, cxf3Builder,
                                               targetImportLogic, applicationType, new List<string>());

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var settings = new DefaultSettingsDataSource(Path.Combine(folder, "DefaultSettings.ini"));
            var generator = new DefaultTargetGenerator(new DefaultTargetFactory(settings, new DefaultValidPrintContrast()), new TarTolTargetCalculator(1));
            var calStandardPrompt = new PromptForUnknownCalStandard();
            var converter = new ImportTargetColorDataConverter();
            // The checker reads the same store that the model writes into.
            var duplicateNameChecker = new ImportTargetDuplicateNameChecker(store, shower);
            // One validator serves both the .mif and the CxF logics, while the .ttl logic and the
            // CGATS importer are given the model directly.
            var validator = new MifAndCxfTargetValidator(model, targetImportLogic, converter, duplicateNameChecker);
            var importer = new TargetLibraryImporter(new ILibraryImportLogic[]
                {
                    new XmlLibraryImportLogic(serializer, model, targetImportLogic, converter, duplicateNameChecker, calStandardPrompt),
                    new MifLibraryImportLogic(generator, validator, illumObs, densityStatus, calStandardPrompt),
                    new CxfLibraryImportLogic(generator, new CxfParser(), new Cxf2PaletteBuilder(), cxf3Builder, validator, illumObs, densityStatus,
                                              new Cxf3ExactManagerImport(generator, new Cxf3ExactGrayBalanceImport())),
                    new CGATSTargetImporter(settings, generator, model)
                }, shower, licence, new TargetLibraryNamePrompter(window, factory, illumObs, densityStatus, applicationType));
            var duplicateModel = new DuplicateTargetLibraryModel(store, calStandardPrompt, converter, new StoreTargetsModel(model, targetImportLogic));

            // The ini files live in a TargetLibrary folder under the user's roaming application
            // data.
            var iniFiles = new INIFileFactory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TargetLibrary"));
            var list = new LibraryUserControl { Dock = DockStyle.Fill };
            var actions = new EditorActionsView { Dock = DockStyle.Right };
            // Windows Forms docks the control added last first. The actions panel therefore takes
            // the right edge and the list fills what remains; reversing the two Add calls would
            // put the list under the panel.
            window.Controls.Add(list);
            window.Controls.Add(actions);
            new TargetLibraryController(list, actions, model, shower, new HelpEvent(), new UIFactory(), importer,
                                        new ATS2IniFile(iniFiles), new InstrumentOptions(iniFiles), new PressToolOptionsFromIniFile(iniFiles), duplicateModel);
            // Shows the window and returns only once it is closed.
            Application.Run(window);
        }
    }
}
