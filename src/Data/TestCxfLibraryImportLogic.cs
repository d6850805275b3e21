/*
 * NUnit tests of CxfLibraryImportLogic that use strict record/replay mocks. SetupImpl builds new
 * mocks and a new logic object before each test. Each test records expected calls, then runs the
 * real call inside ReplayAndVerify, which fails on any unexpected call or any expected call that
 * never happens. The import tests pin down a fallback chain: the CxF3 palette builder is read
 * first, then the CxF2 builder, then the CxF1 parser. Each later reader is used only when the
 * earlier one returned no palettes. The last test checks that validation and storing are handed
 * whole to the validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATSIICore;
using ATSIICore.Data;
using ATSIICore.Targets;
using NUnit.Framework;
using TargetLibrary.Data;
using TargetLibrary.Import;
using AlraLio.ColorEnumerations;
using AlraLio.Utility;
using AlraLio.Utility.Cxf;
using AlraLio.Utility.CxF2;
using AlraLio.Utility.Rhino;

namespace TargetLibrary.Data
{
   [TestFixture]
   public class TestCxfLibraryImportLogic : MockTestClass
   {
      private DefaultTargetGenerator _defaultTargetGeneratorMock;
      private CxfParser _cxf1ParserMock;
      /// <summary>
      /// Two separate mocks of the same interface, placed in the CxF2 and CxF3 constructor slots,
      /// so a test can tell which reader the logic used.
      /// </summary>
      private AlraLio.Utility.CxF2.ICxfPaletteBuilder _cxf2PaletteBuilderMock;
      private AlraLio.Utility.CxF2.ICxfPaletteBuilder _cxf3PaletteBuilderMock;
      private IMifAndCxfTargetValidator _mifAndCxfTargetValidatorMock;
      private CxfLibraryImportLogic _cxfLibraryImportLogic;
      private TargetInk _targetInkMock1;
      private TargetInk _targetInkMock2;
      private ICxf3ExactManagerImport _cxf3ExactBuilder;

      protected override void SetupImpl()
      {
         _defaultTargetGeneratorMock = Mocks.CreateMock<DefaultTargetGenerator>();
         _cxf1ParserMock = Mocks.CreateMock<CxfParser>();
         _cxf2PaletteBuilderMock = Mocks.CreateMock<AlraLio.Utility.CxF2.ICxfPaletteBuilder>();
         _mifAndCxfTargetValidatorMock = Mocks.CreateMock<IMifAndCxfTargetValidator>();
         _cxf3PaletteBuilderMock = Mocks.CreateMock<AlraLio.Utility.CxF2.ICxfPaletteBuilder>();
         _cxf3ExactBuilder = Mocks.CreateMock<ICxf3ExactManagerImport>();

         // The constructor argument order matters: the first palette-builder mock fills the CxF2
         // slot and the second fills the CxF3 slot. The illuminant/observer and density status are
         // fixed at D50_2 and ISOCompA.
         _cxfLibraryImportLogic = new CxfLibraryImportLogic(_defaultTargetGeneratorMock, _cxf1ParserMock,
            _cxf2PaletteBuilderMock, _cxf3PaletteBuilderMock, _mifAndCxfTargetValidatorMock,
            EIllumObs.D50_2, EDensityStatus.ISOCompA, _cxf3ExactBuilder);

         _targetInkMock1 = Mocks.CreateMock<TargetInk>();
         _targetInkMock2 = Mocks.CreateMock<TargetInk>();
      }

      [Test]
      public void TestStringMethods()
      {
         // Each check only requires that the text contains "cxf" in any letter case, so the
         // wording can change as long as that stays.
         Assert.IsTrue(_cxfLibraryImportLogic.SupportedExtension.ToLower().Contains("cxf"));
         Assert.IsTrue(_cxfLibraryImportLogic.PromptMessage.ToLower().Contains("cxf"));
         Assert.IsTrue(_cxfLibraryImportLogic.PromptTitle.ToLower().Contains("cxf"));
         Assert.IsTrue(_cxfLibraryImportLogic.ProgressMessage.ToLower().Contains("cxf"));
      }

      [Test]
      public void TestImportTargetsInvalidFile()
      {
         // An empty array from CxF3 makes the logic fall through to CxF2. An empty CxF2 result
         // then falls through to the CxF1 parser, which is why all three are recorded.
         Expect.Call(_cxf3PaletteBuilderMock.Read("My File", "My File"))
            .Return(new CxfPalette[] { }); // return nothing

         Expect.Call(_cxf2PaletteBuilderMock.Read("My File", "My File"))
            .Return(new CxfPalette[] { }); // return nothing

         // Calling Load in record mode records it as an expected void call. A null from
         // NextSampleSet ends the CxF1 read with no sample sets, so the import yields an empty
         // list.
         _cxf1ParserMock.Load("My File");
         Expect.Call(_cxf1ParserMock.NextSampleSet()).Return(null); // return nothing
         ReplayAndVerify(() =>
         {
            string libraryName;
            var targets = _cxfLibraryImportLogic.ImportTargets("My File", out libraryName, false);
            Assert.AreEqual(0, targets.Count);
         });
      }

      [Test]
      public void TestImportTargetsCxF2()
      {
         Expect.Call(_cxf3PaletteBuilderMock.Read("My File", "My File"))
            .Return(new CxfPalette[] { }); // return nothing

         // The reflectance array is checked later by value against what the logic put into the
         // generated TargetColor.
         var refls1 = new double[31];
         var sample1 = new CxfSample("My Palette", refls1, ECalSpaceType.XRGA, EIllumObs.D50_2, DeviceMeasurementCondition.NotAssigned);
         var paletteCxF2 = new CxfPalette("My Palette", new[] { sample1 });

         Expect.Call(_cxf2PaletteBuilderMock.Read("My File", "My File"))
            .Return(new[] { paletteCxF2 });

         // IgnoreArguments plus Do lets the delegate inspect whichever TargetColor the logic
         // builds and return a chosen ink. The sample and the palette share the name "My Palette",
         // so this test does not show which of the two feeds the group name and which feeds the
         // color name.
         Expect.Call(_defaultTargetGeneratorMock.GenerateDefaultTargetInkForTargetColor(null))
            .IgnoreArguments()
            .Do((GenerateDefaultTargetInkForTargetColorDelegate)
                (targetColor =>
                {
                   Assert.AreEqual("My Palette", targetColor.ColorGroupName);
                   Assert.AreEqual("My Palette", targetColor.ColorName);
                   Assert.AreEqual(refls1, targetColor.ColorDataList.First().GetRefls());
                   return _targetInkMock1;
                }));
         ReplayAndVerify(() =>
         {
            string libraryName;
            var targets = _cxfLibraryImportLogic.ImportTargets("My File", out libraryName, false);
            Assert.AreEqual(1, targets.Count);
            Assert.AreSame(_targetInkMock1, targets[0]);
            // One palette with one sample yields one target, and the out library name is taken as
            // "My Palette".
            Assert.AreEqual("My Palette", libraryName);
         });
      }

      [Test]
      public void TestImportTargetsCxF3()
      {
         // Nothing is recorded for CxF2 or CxF1, so the strict mocks fail the test if the logic
         // reads them once CxF3 has returned a palette.
         var refls1 = new double[31];
         var sample1 = new CxfSample("My Palette", refls1, ECalSpaceType.XRGA, EIllumObs.D50_2, DeviceMeasurementCondition.NotAssigned);
         var paletteCxF3 = new CxfPalette("My Palette", new[] { sample1 });

         Expect.Call(_cxf3PaletteBuilderMock.Read("My File", "My File"))
            .Return(new[] { paletteCxF3 });

         Expect.Call(_defaultTargetGeneratorMock.GenerateDefaultTargetInkForTargetColor(null))
            .IgnoreArguments()
            .Do((GenerateDefaultTargetInkForTargetColorDelegate)
                (targetColor =>
                {
                   Assert.AreEqual("My Palette", targetColor.ColorGroupName);
                   Assert.AreEqual("My Palette", targetColor.ColorName);
                   Assert.AreEqual(refls1, targetColor.ColorDataList.First().GetRefls());
                   return _targetInkMock1;
                }));
         ReplayAndVerify(() =>
         {
            string libraryName;
            var targets = _cxfLibraryImportLogic.ImportTargets("My File", out libraryName, false);
            Assert.AreEqual(1, targets.Count);
            Assert.AreSame(_targetInkMock1, targets[0]);
            Assert.AreEqual("My Palette", libraryName);
         });
      }

      [Test]
      public void TestValidateAndStoreTargets()
      {
         var targets = new List<Target>();
         targets.Add(_targetInkMock1);
         targets.Add(_targetInkMock2);

         // Recorded as an expected void call, so the test passes only if the same library name and
         // the same list are forwarded to the validator.
         _mifAndCxfTargetValidatorMock.ValidateAndStoreMifOrCxfTargets("My Library", targets);

         ReplayAndVerify(() =>
         {
            _cxfLibraryImportLogic.ValidateAndStoreTargets("My Library", targets);
         });
      }

      /// <summary>
      /// A delegate with the generator's signature, needed to cast the lambda passed to Do.
      /// </summary>
      private delegate TargetInk GenerateDefaultTargetInkForTargetColorDelegate(TargetColor targetColor);
   }
}
