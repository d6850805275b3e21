/*
 * Exercises the editor's library jobs through a TargetLibraryController subclass that exposes its
 * create, rename and delete handlers. The model and ColorDataStore underneath are rebuilt before
 * every test. No dialog ever opens: AnsweringShower feeds queued names to the name form, gives a
 * fixed yes/no answer and records error texts. The name-chooser and duplicate views are plain
 * classes whose Pick, Ok and Cancel raise the events that a presenter subscribed to when it was
 * constructed. So each test builds the presenter before clicking the view, and results are checked
 * in both the model's list and the store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ATSIICore;
using ATSIICore.Data;
using ATSIICore.DefaultSettings;
using ATSIICore.TargetTolerance;
using ATSIICore.Targets;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using AlraLio.Help.UI;
using AlraLio.UI.TigerStudio.ListBox;
using AlraLio.Utility;
using AlraLio.Utility.Application;
using AlraLio.Utility.IniFile;
using GenericGUI;
using GenericGUI.Forms;
using LibraryUI;
using NUnit.Framework;
using TargetLibrary.Data;
using TarTolEditor.View;

namespace TargetLibrary
{
    /// <summary>
    /// The window's jobs (create, rename, delete, duplicate) through the controller, the model and the one store,
    /// joined as Program joins them; only the dialogs are answered by the test.
    /// </summary>
    [TestFixture]
    public class TestEditorJobs
    {
        /// <summary>
        /// Every field is rebuilt in SetUp, so no library or queued answer from one test reaches
        /// another.
        /// </summary>
        private ColorDataStore _store;
        private TargetLibraryModel _model;
        private AnsweringShower _shower;
        private Jobs _jobs;
        private DefaultTargetGenerator _generator;

        [SetUp]
        public void SetUp()
        {
            _store = new ColorDataStore();
            // The model writes into _store, which is the same store the asserts read.
            _model = new TargetLibraryModel(new ColorDataStoreFactory(_store), _store, EIllumObs.D50_2, EDensityStatus.DS_T, null,
                new ConfigurationSettings(), null, new TargetImportLogic(), EApplicationType.InkAccess, new List<string>());
            _shower = new AnsweringShower();
            var settings = new DefaultSettingsDataSource(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultSettings.ini"));
            _generator = new DefaultTargetGenerator(new DefaultTargetFactory(settings, new DefaultValidPrintContrast()), new TarTolTargetCalculator(1));
            var ini = new TestingINIFileFactory();
            // The importer and the duplicate model are null because these tests call only Create,
            // Rename and Delete on the controller. The duplicate dialog is exercised through its
            // own presenter instead.
            _jobs = new Jobs(new LibraryUserControl(), new ATSIICore.Editors.EditorActionsViewMock(), _model, _shower, new HelpEvent(), new UIFactory(), null,
                new ATS2IniFile(ini), new InstrumentOptions(ini), new PressToolOptionsFromIniFile(ini), null);
        }

        private void Select(string libraryName)
        {
            // GetItemNames gives the names in list order, so the index selects that library; a
            // name that is not listed gives -1.
            _model.ItemListIndex = _model.GetItemNames().IndexOf(libraryName);
        }

        private static List<ColorData> Lab()
        {
            // A single Lab-only measurement under M0, with no spectra.
            return new List<ColorData> { new ColorData(new CIELABCOORD(50, 10, -10), EIllumObs.D50_2, EDensityStatus.DS_T, ECalSpaceType.Lab, DeviceMeasurementCondition.M0) };
        }

        private void StoreTarget(string libraryName, string colorName)
        {
            // The group's name is the library's name. TestRename and TestDuplicate show the target
            // landing in, and being grouped under, that library.
            var color = TargetColor.CreateSolid(colorName, new TemplateColorGroup { Name = libraryName }, 0, null, Lab());
            _model.StoreTarget(_generator.GenerateDefaultTargetInkForTargetColor(color));
        }

        /// <summary>The duplicate dialog's presenter and model for Lib A, with a view that the test clicks.</summary>
        private DuplicateView OpenDuplicateDialog()
        {
            // The presenter is not kept in a variable. It acts only through the view's events,
            // which it subscribed to in its constructor, so the view must be clicked only after
            // this method returns.
            var duplicateModel = new DuplicateTargetLibraryModel(_store, new PromptForUnknownCalStandard(), new ImportTargetColorDataConverter(),
                new StoreTargetsModel(_model, new TargetImportLogic()));
            duplicateModel.SetSelectedSourceLibrary("Lib A");
            var view = new DuplicateView();
            new DuplicateTargetLibraryPresenter(duplicateModel, view, _shower);
            return view;
        }

        [Test]
        public void TestCreateRefusesEmptyAndExistingNames()
        {
            // Each Create opens one name dialog, and each dialog dequeues exactly one name, so one
            // name is queued per call.
            _shower.Names.Enqueue("Lib A");
            Assert.AreEqual("Lib A", _jobs.Create());
            _shower.Names.Enqueue("  ");
            _shower.Names.Enqueue("Lib A");
            // A name of only spaces and the already existing Lib A are both refused: each gives
            // string.Empty and records one error, hence the count of 2.
            Assert.AreEqual(string.Empty, _jobs.Create());
            Assert.AreEqual(string.Empty, _jobs.Create());

            // The model's list and the store are both checked, so a refused name has reached
            // neither.
            Assert.AreEqual(new ArrayList { "Lib A" }, _model.GetItemNames());
            Assert.AreEqual(new ArrayList { "Lib A" }, _store.ListTargetLibraryNames());
            Assert.AreEqual(2, _shower.Errors.Count);
        }

        [Test]
        public void TestRename()
        {
            _model.CreateTargetLibrary("Lib B", null, 0, null, 0);
            StoreTarget("Lib B", "Cyan");
            // Select indexes into GetItemNames, so the list is reloaded first to include the
            // library just created.
            _jobs.ReloadSelectionList();
            Select("Lib B");
            _shower.Names.Enqueue("Lib C");
            // Renaming moves the targets along with the library, Cyan ends up under Lib C, and the
            // selection follows the new name.
            _jobs.Rename();

            Assert.AreEqual(new ArrayList { "Lib C" }, _model.GetItemNames());
            Assert.AreEqual("Lib C", _model.GetSelectedLibraryName());
            Assert.AreEqual(new ArrayList { "Cyan" }, _store.ListTargetNames("Lib C"));
        }

        [Test]
        public void TestDeleteAsksFirst()
        {
            _model.CreateTargetLibrary("Lib A", null, 0, null, 0);
            _model.CreateTargetLibrary("Lib C", null, 0, null, 0);
            StoreTarget("Lib A", "Cyan");
            _jobs.ReloadSelectionList();
            Select("Lib A");
            // With Answer false, the yes/no question is declined and Delete changes nothing.
            _shower.Answer = false;
            _jobs.Delete();
            Assert.AreEqual(new ArrayList { "Lib A", "Lib C" }, _model.GetItemNames());

            // Lib A is selected again, so the second Delete acts on it whatever the first call did
            // to the selection.
            Select("Lib A");
            _shower.Answer = true;
            _jobs.Delete();
            Assert.AreEqual(new ArrayList { "Lib C" }, _model.GetItemNames());
            Assert.AreEqual(new ArrayList { "Lib C" }, _store.ListTargetLibraryNames());
        }

        [Test]
        public void TestDuplicate()
        {
            _model.CreateTargetLibrary("Lib A", null, 0, null, 0);
            StoreTarget("Lib A", "Cyan");
            StoreTarget("Lib A", "Magenta");
            // An overprint has no colour data of its own, only its inks have.
            var group = new TemplateColorGroup { Name = "Lib A" };
            // The overprint is built from two inks of group Lib A, each with its own Lab list, and
            // is named after them as Cyan+Magenta.
            _model.StoreTarget(_generator.GenerateDefaultTargetOverprintForTargetColor(
                TargetColor.CreateOverprint(group, "Cyan", group, 0, null, Lab(), "Magenta", group, 0, null, Lab())));
            var view = OpenDuplicateDialog();
            // On construction, the presenter fills the name field with "Copy of " followed by the
            // source library's name.
            Assert.AreEqual("Copy of Lib A", view.NewLibraryName);

            // Ok sets the name and raises OkButtonClicked. The presenter answers by copying Lib A
            // into Lib B and setting the result to OK.
            view.Ok("Lib B");
            Assert.AreEqual(DialogResult.OK, view.Result);
            // The copy keeps the source's order of Cyan, Magenta and Cyan+Magenta, and the source
            // library is left as it was.
            Assert.AreEqual(new ArrayList { "Cyan", "Magenta", "Cyan+Magenta" }, _store.ListTargetNames("Lib B"));
            Assert.AreEqual(new ArrayList { "Cyan", "Magenta", "Cyan+Magenta" }, _store.ListTargetNames("Lib A"));
            // The copy is regrouped: the source's Cyan still names Lib A while the copy's Cyan
            // names Lib B.
            Assert.AreEqual("Lib A", _store.LoadTarget("Cyan", "Lib A").TargetColor.ColorGroupName);
            Assert.AreEqual("Lib B", _store.LoadTarget("Cyan", "Lib B").TargetColor.ColorGroupName);
        }

        [Test]
        public void TestDuplicateNameErrors()
        {
            _model.CreateTargetLibrary("Lib A", null, 0, null, 0);
            var view = OpenDuplicateDialog();

            // An empty name and an existing name each record an error and leave Result at None;
            // the store still holds only Lib A.
            view.Ok("");
            view.Ok("Lib A");
            Assert.AreEqual(new[] { "[  ] is not a valid target library name.",
                                    "A target library named [ Lib A ] already exists.Please choose a different name." }, _shower.Errors);
            Assert.AreEqual(DialogResult.None, view.Result);
            Assert.AreEqual(new ArrayList { "Lib A" }, _store.ListTargetLibraryNames());
        }

        [Test]
        public void TestLibraryNameChooser()
        {
            _model.CreateTargetLibrary("Lib A", null, 0, null, 0);
            // Online is created with a non-null second argument and 1, and it is left out of
            // view.Libraries, which lists only Lib A.
            _model.CreateTargetLibrary("Online", "palette-1", 1, null, 0);
            var answers = new List<string>();
            // There are three runs, each with a fresh model, view and presenter: picking an
            // existing library, entering a new name, and cancelling.
            foreach (var choose in new Action<NameChooserView>[] { v => v.Pick("Lib A"), v => v.Ok("Lib B"), v => v.Cancel() })
            {
                var model = new LibraryNameChooserModel(_store, "From File");
                var view = new NameChooserView();
                new LibraryNameChooserPresenter(model, view, _shower);
                Assert.AreEqual(new[] { "Lib A" }, view.Libraries);
                Assert.AreEqual("From File", view.NewLibraryName);
                choose(view);
                // Result and the chosen name are joined, so a cancelled run with no name gives
                // "Cancel " with a trailing space.
                answers.Add(view.Result + " " + model.GetSelectedLibraryName());
            }
            Assert.AreEqual(new[] { "OK Lib A", "OK Lib B", "Cancel " }, answers);
        }

        [Test]
        public void TestTargetChooserWithTwoTargetsOfOneName()
        {
            // Both targets are named Orange, so the final assert checks that the correct one of
            // the pair is re-enabled.
            var targets = new List<Target>();
            for (int i = 0; i < 2; i++)
            {
                targets.Add(_generator.GenerateDefaultTargetInkForTargetColor(TargetColor.CreateSolid("Orange", null, 0, null, Lab())));
            }
            using (var chooser = new FrmTargetChooser(targets))
            {
                chooser.LoadAvailableTargetsList();
                // Reads a private dictionary field by name through reflection. Renaming
                // _availableTargets or _chosenTargets in FrmTargetChooser breaks this test at run
                // time, not at compile time.
                Func<string, List<ListBoxItem>> items = name =>
                    ((IDictionary<ListBoxItem, Target>)typeof(FrmTargetChooser).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chooser)).Keys.ToList();
                // Calls a private handler by name, with the list item as its only argument.
                Action<string, ListBoxItem> click = (handler, item) =>
                    typeof(FrmTargetChooser).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chooser, new object[] { item });
                var available = items("_availableTargets");
                // Clicking each available item fills the chosen list with two entries.
                available.ForEach(item => click("OnAvailableTargetSelected", item));
                Assert.AreEqual(2, items("_chosenTargets").Count);
                click("OnChosenTargetSelected", items("_chosenTargets")[1]);
                // The first available item stays disabled because it is still chosen; the second
                // is enabled again after its chosen copy was clicked.
                Assert.AreEqual(new[] { false, true }, available.Select(item => item.Enabled).ToArray());
            }
        }

        /// <summary>The controller with its handlers callable, as the window's buttons call them.</summary>
        private class Jobs : TargetLibraryController
        {
            public Jobs(ILibraryUserControl userControl, ATSIICore.Editors.IEditorActionsView actionsView, TargetLibraryModel model,
                ShowerWaitDialog shower, HelpEvent helpEvent, UIFactory uiFactory, ITargetLibraryImporter importer, ATS2IniFile ats2IniFile,
                InstrumentOptions instrumentOptions, IMeasurementOptions measurementOptions, DuplicateTargetLibraryModel duplicateModel)
                : base(userControl, actionsView, model, shower, helpEvent, uiFactory, importer, ats2IniFile, instrumentOptions, measurementOptions, duplicateModel)
            {
            }

            /// <summary>
            /// Returns the name of the library created, or string.Empty when the name is refused,
            /// as TestCreateRefusesEmptyAndExistingNames shows.
            /// </summary>
            public string Create() { return CreateEventHandler(); }
            public void Rename() { RenameEventHandler(); }
            public void Delete() { DeleteEventHandler(); }
        }

        /// <summary>Answers the name dialog with the queued names and every question with Answer; records errors.</summary>
        private class AnsweringShower : ShowerWaitDialog
        {
            /// <summary>
            /// Each name dialog dequeues one name, and an empty queue makes Dequeue throw
            /// InvalidOperationException.
            /// </summary>
            public readonly Queue<string> Names = new Queue<string>();
            public readonly List<string> Errors = new List<string>();
            public bool Answer;

            /// <summary>
            /// Passes null where Program passes the main window.
            /// </summary>
            public AnsweringShower() : base(null)
            {
            }

            public override DialogResult PopupDialogAndBlock(Form form)
            {
                ((FrmEditName)form).ItemName = Names.Dequeue();
                return DialogResult.OK;
            }

            public override bool PopupYesNoMessageBox(string message, string title) { return Answer; }
            public override void PopupErrorMessageBox(Exception exception) { Errors.Add(exception.Message); }
            public override void PopupErrorMessageBox(string text, string detail) { Errors.Add(text + detail); }
        }

        private class NameChooserView : ILibraryNameChooserView
        {
            /// <summary>
            /// The events are raised without a null check, so calling Pick, Ok or Cancel before a
            /// presenter subscribes throws NullReferenceException.
            /// </summary>
            public event GenericEventHandler OkButtonClicked;
            public event GenericEventHandler CancelClicked;
            public event GenericEventHandler LibrarySelected;
            public string NewLibraryName { get; set; }
            public string SelectedLibraryName { get; private set; }
            /// <summary>
            /// Filled by the presenter through SetExistingLibraries.
            /// </summary>
            public IList<string> Libraries;
            /// <summary>
            /// Stays None until the presenter calls SetDialogResult.
            /// </summary>
            public DialogResult Result = DialogResult.None;

            public void Pick(string name)
            {
                // The selection is set before the event fires, so the presenter reads the pick
                // while handling LibrarySelected.
                SelectedLibraryName = name;
                LibrarySelected();
            }

            public void Ok(string name)
            {
                // The name is set before the event fires, so the presenter validates the new name
                // while handling OkButtonClicked.
                NewLibraryName = name;
                OkButtonClicked();
            }

            public void Cancel() { CancelClicked(); }
            public void SetExistingLibraries(IList<string> libraries) { Libraries = libraries; }
            /// <summary>
            /// CloseDialog does nothing, so the tests judge the outcome by Result rather than by a
            /// closed window.
            /// </summary>
            public void CloseDialog() { }
            public void SetDialogResult(DialogResult result) { Result = result; }
        }

        private class DuplicateView : IDuplicateTargetLibraryView
        {
            public event GenericEventHandler OkButtonClicked;
            public event GenericEventHandler CancelClicked;
            public string NewLibraryName { get; set; }
            public bool ConvertToXRGA { get; set; }
            public DialogResult Result = DialogResult.None;

            public void Ok(string name)
            {
                // As in NameChooserView, the name is in place before OkButtonClicked reaches the
                // presenter.
                NewLibraryName = name;
                OkButtonClicked();
            }

            public void CloseDialog() { }
            public void SetDialogResult(DialogResult result) { Result = result; }
        }
    }
}
