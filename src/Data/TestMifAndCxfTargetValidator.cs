/*
 * NUnit tests of MifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets that use strict
 * record/replay mocks. Every test first expects Initialize on both the color data converter and
 * the duplicate name checker. The first pass checks every target's color name through
 * IsInvalidColorName, and any invalid name throws ApplicationException before anything is stored.
 * The second pass handles each target in turn: it sets the library name, may ask about converting
 * the cal standard type to XRGA, checks for an existing target with the same name, and may ask
 * about replacing it. The answers to those prompts decide whether the target is converted and
 * whether it is stored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ATSIICore;
using ATSIICore.Data;
using ATSIICore.Targets;
using NUnit.Framework;
using TargetLibrary.Data;
using AlraLio.Utility.Rhino;

namespace TargetLibrary.Data
{
   [TestFixture]
   public class TestMifAndCxfTargetValidator : MockTestClass
   {
      private ILibraryImportSupportModel _libraryImportSupportModelMock;
      private TargetImportLogic _targetImportLogicMock;
      private MifAndCxfTargetValidator _mifAndCxfTargetValidator;
      private TargetInk _targetInkMock1;
      private TargetInk _targetInkMock2;
      private TargetColor _targetColorMock1;
      private TargetColor _targetColorMock2;
      /// <summary>
      /// Mock that decides whether a target's cal standard type needs converting, asks the user,
      /// and converts the target to XRGA.
      /// </summary>
      private IImportTargetColorDataConverter _colorDataConverter;
      /// <summary>
      /// Mock that reports whether a color name already exists in the library and asks whether to
      /// replace it.
      /// </summary>
      private IImportTargetDuplicateNameChecker _duplicateNameCheckerMock;

      /// <summary>
      /// New mocks and a new validator for each test, so expectations recorded in one test never
      /// carry over into another.
      /// </summary>
      protected override void SetupImpl()
      {
         _libraryImportSupportModelMock = Mocks.CreateMock<ILibraryImportSupportModel>();
         _targetImportLogicMock = Mocks.CreateMock<TargetImportLogic>();
         _colorDataConverter = Mocks.CreateMock<IImportTargetColorDataConverter>();
         _duplicateNameCheckerMock = Mocks.CreateMock<IImportTargetDuplicateNameChecker>();

         _mifAndCxfTargetValidator = new MifAndCxfTargetValidator(_libraryImportSupportModelMock, 
            _targetImportLogicMock, _colorDataConverter, _duplicateNameCheckerMock);

         _targetInkMock1 = Mocks.CreateMock<TargetInk>();
         _targetInkMock2 = Mocks.CreateMock<TargetInk>();

         _targetColorMock1 = Mocks.CreateMock<TargetColor>();
         _targetColorMock2 = Mocks.CreateMock<TargetColor>();
      }

      /// <summary>
      /// The first name is invalid and nothing is recorded for the second target. So the validator
      /// must throw at the first invalid name without reading the second target.
      /// </summary>
      [Test]
      [ExpectedException(typeof(ApplicationException))]
      public void TestValidateAndStoreMifOrCxfTargetsFirstInvalidColor()
      {
         // Both Initialize calls are expected in every test, before any target is examined.
         _colorDataConverter.Initialize();
         _duplicateNameCheckerMock.Initialize();
         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My First Color")).Return(true);

         ReplayAndVerify(() =>
         {
            var targetList = new List<Target>();
            targetList.Add(_targetInkMock1);
            targetList.Add(_targetInkMock2);
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets("My Library", targetList);
         });
      }
      /// <summary>
      /// The first name passes and the second fails. SetLibraryNameOnTarget and StoreTarget are not
      /// recorded, so the valid first target must not be stored either. This shows that all names
      /// are checked before any target is processed.
      /// </summary>
      [Test]
      [ExpectedException(typeof(ApplicationException))]
      public void TestValidateAndStoreMifOrCxfTargetsSecondInvalidColor()
      {
         _colorDataConverter.Initialize();
         _duplicateNameCheckerMock.Initialize();
         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My First Color")).Return(false);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My Second Color")).Return(true);

         ReplayAndVerify(() =>
         {
            var targetList = new List<Target>();
            targetList.Add(_targetInkMock1);
            targetList.Add(_targetInkMock2);
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets("My Library", targetList);
         });
      }


      /// <summary>
      /// Happy path: both targets are valid and new. The first needs no conversion, and the second
      /// is converted after a Yes.
      /// </summary>
      [Test]
      public void TestValidateAndStoreMifOrCxfTargets()
      {
         _colorDataConverter.Initialize();
         _duplicateNameCheckerMock.Initialize();
         // Each Expect.Call counts as a single call by default. TargetColor and ColorName are
         // recorded again for the store pass, so the validator reads them exactly twice per
         // target, once for each pass.
         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My First Color")).Return(false);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My Second Color")).Return(false);

         // Calling in record mode records an expected void call, so the library name must be set
         // on each target.
         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock1, "My Library");
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock1)).Return(false);

         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_duplicateNameCheckerMock.DoesTargetAlreadyExist("My First Color", "My Library")).Return(false);
         _libraryImportSupportModelMock.StoreTarget(_targetInkMock1);

         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock2, "My Library");
         // A target that needs conversion is asked about it, and a Yes answer leads to
         // ConvertTargetToXRGA before the duplicate check.
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock2)).Return(true);
         Expect.Call(_colorDataConverter.PromptForCalStandardTypeConversion(_targetInkMock2)).Return(DialogResult.Yes);
         _colorDataConverter.ConvertTargetToXRGA(_targetInkMock2);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         Expect.Call(_duplicateNameCheckerMock.DoesTargetAlreadyExist("My Second Color", "My Library")).Return(false);
         _libraryImportSupportModelMock.StoreTarget(_targetInkMock2);

         ReplayAndVerify(() =>
         {
            var targetList = new List<Target>();
            targetList.Add(_targetInkMock1);
            targetList.Add(_targetInkMock2);
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets("My Library", targetList);
         });
      }

      /// <summary>
      /// The second target already exists and the user declines to replace it, so only the first
      /// target is stored.
      /// </summary>
      [Test]
      public void TestValidateAndStoreMifOrCxfTargetsSkipDuplicateTarget()
      {
         _colorDataConverter.Initialize();
         _duplicateNameCheckerMock.Initialize();
         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My First Color")).Return(false);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My Second Color")).Return(false);

         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock1, "My Library");
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock1)).Return(false);

         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_duplicateNameCheckerMock.DoesTargetAlreadyExist("My First Color", "My Library")).Return(false);
         _libraryImportSupportModelMock.StoreTarget(_targetInkMock1);

         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock2, "My Library");
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock2)).Return(true);
         Expect.Call(_colorDataConverter.PromptForCalStandardTypeConversion(_targetInkMock2)).Return(DialogResult.Yes);
         _colorDataConverter.ConvertTargetToXRGA(_targetInkMock2);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         // PromptToReplace is reached only because DoesTargetAlreadyExist returns true. With No,
         // no StoreTarget is recorded for this target, so storing it would fail the test.
         Expect.Call(_duplicateNameCheckerMock.DoesTargetAlreadyExist("My Second Color", "My Library")).Return(true);
         Expect.Call(_duplicateNameCheckerMock.PromptToReplace("My Second Color", "My Library")).Return(DialogResult.No);

         ReplayAndVerify(() =>
         {
            var targetList = new List<Target>();
            targetList.Add(_targetInkMock1);
            targetList.Add(_targetInkMock2);
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets("My Library", targetList);
         });
      }


      /// <summary>
      /// Same as the skip case, except the user answers Yes to the replace prompt.
      /// </summary>
      [Test]
      public void TestValidateAndStoreMifOrCxfTargetsPromptForDuplicateTargetReplace()
      {
         _colorDataConverter.Initialize();
         _duplicateNameCheckerMock.Initialize();
         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My First Color")).Return(false);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My Second Color")).Return(false);

         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock1, "My Library");
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock1)).Return(false);

         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_duplicateNameCheckerMock.DoesTargetAlreadyExist("My First Color", "My Library")).Return(false);
         _libraryImportSupportModelMock.StoreTarget(_targetInkMock1);

         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock2, "My Library");
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock2)).Return(true);
         Expect.Call(_colorDataConverter.PromptForCalStandardTypeConversion(_targetInkMock2)).Return(DialogResult.Yes);
         _colorDataConverter.ConvertTargetToXRGA(_targetInkMock2);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         Expect.Call(_duplicateNameCheckerMock.DoesTargetAlreadyExist("My Second Color", "My Library")).Return(true);
         // A Yes to the replace prompt leads to StoreTarget for the duplicate, just as for a new
         // target.
         Expect.Call(_duplicateNameCheckerMock.PromptToReplace("My Second Color", "My Library")).Return(DialogResult.Yes);
          _libraryImportSupportModelMock.StoreTarget(_targetInkMock2);

         ReplayAndVerify(() =>
         {
            var targetList = new List<Target>();
            targetList.Add(_targetInkMock1);
            targetList.Add(_targetInkMock2);
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets("My Library", targetList);
         });
      }

      /// <summary>
      /// Exercises the other answers to the conversion prompt: No for the first target and Cancel
      /// for the second.
      /// </summary>
      [Test]
      public void TestValidateAndStoreMifOrCxfTargetsConversionOptions()
      {
         _colorDataConverter.Initialize();
         _duplicateNameCheckerMock.Initialize();
         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My First Color")).Return(false);

         Expect.Call(_targetInkMock2.TargetColor).Return(_targetColorMock2);
         Expect.Call(_targetColorMock2.ColorName).Return("My Second Color");
         Expect.Call(_libraryImportSupportModelMock.IsInvalidColorName("My Second Color")).Return(false);

         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock1, "My Library");
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock1)).Return(true);
         // With No, ConvertTargetToXRGA is not expected, yet the target still goes through the
         // duplicate check and is stored unconverted.
         Expect.Call(_colorDataConverter.PromptForCalStandardTypeConversion(_targetInkMock1)).Return(DialogResult.No);

         Expect.Call(_targetInkMock1.TargetColor).Return(_targetColorMock1);
         Expect.Call(_targetColorMock1.ColorName).Return("My First Color");
         Expect.Call(_duplicateNameCheckerMock.DoesTargetAlreadyExist("My First Color", "My Library")).Return(false);
         _libraryImportSupportModelMock.StoreTarget(_targetInkMock1);

         _targetImportLogicMock.SetLibraryNameOnTarget(_targetInkMock2, "My Library");
         Expect.Call(_colorDataConverter.DoesTargetNeedCalStandardTypeConversion(_targetInkMock2)).Return(true);
         // With Cancel, nothing further is recorded for this target. It is neither checked for
         // duplicates nor stored, and no exception is expected.
         Expect.Call(_colorDataConverter.PromptForCalStandardTypeConversion(_targetInkMock2)).Return(DialogResult.Cancel);

         ReplayAndVerify(() =>
         {
            var targetList = new List<Target>();
            targetList.Add(_targetInkMock1);
            targetList.Add(_targetInkMock2);
            _mifAndCxfTargetValidator.ValidateAndStoreMifOrCxfTargets("My Library", targetList);
         });
      }
   }
}
