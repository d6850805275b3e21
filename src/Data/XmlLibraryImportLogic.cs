/*
 * Imports target libraries from ttl files. ImportTargets deserializes the file and takes the
 * library name from the first target's color group. ValidateAndStoreTargets then stores the
 * targets under a given library name, in two passes through ImportXmlTargets: first the targets
 * whose type TargetImportLogic supports, then, only if some target is still unstored, the
 * unsupported ones. On the way a target may be given a calibration standard, converted to XRGA or
 * skipped, and an existing name needs a Yes before it is replaced. The storedTargets list is
 * shared by both passes so that no target is stored twice.
 */
using System;
using System.Collections.Generic;
using ATSIICore;
using ATSIICore.Data;
using ATSIICore.Targets;
using AlraLio.ColorEnumerations;
using AlraLio.Localization;
using AlraLio.Utility;

namespace TargetLibrary.Data
{
	public class XmlLibraryImportLogic : ILibraryImportLogic
	{
		private readonly ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]> _targetsSerializer;
		private readonly ILibraryImportSupportModel _libraryImportSupportModel;
		private readonly TargetImportLogic _targetImportLogic;
		private readonly IImportTargetColorDataConverter _targetColorDataConverter;
		private readonly IImportTargetDuplicateNameChecker _targetDuplicateNameChecker;
		private readonly IPromptForUnknownCalStandard _promptForUnknownCalStandard;
		private const string TTLExtension = ".ttl";
		/// <summary>
		/// A target with this calibration space type needs the user to choose one. If the prompt
		/// answers with this same value, the target is skipped.
		/// </summary>
		private const ECalSpaceType UnknownCalSpaceType = ECalSpaceType.UNKNOWN;

		public XmlLibraryImportLogic(ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]> targetsSerializer,
		                             ILibraryImportSupportModel libraryImportSupportModel,
		                             TargetImportLogic targetImportLogic,
		                             IImportTargetColorDataConverter targetColorDataConverter,
		                             IImportTargetDuplicateNameChecker targetDuplicateNameChecker,
		                             IPromptForUnknownCalStandard promptForUnknownCalStandard)
		{
			_targetsSerializer = targetsSerializer;
			_libraryImportSupportModel = libraryImportSupportModel;
			_targetImportLogic = targetImportLogic;
			_targetColorDataConverter = targetColorDataConverter;
			_targetDuplicateNameChecker = targetDuplicateNameChecker;
			_promptForUnknownCalStandard = promptForUnknownCalStandard;
		}

		#region ILibraryImportLogic Members

		public string SupportedExtension
		{
			get { return TTLExtension; }
		}

		public string PromptMessage
		{
			get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Importing a target library file may take a few seconds.  Would you like to continue?"); }
		}

		public string PromptTitle
		{
			get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Import Target Library"); }
		}

		public string ProgressMessage
		{
			get { return ResourceBundleTargetLibrary.GetResourceBundleTargetLibrary().GetString("Importing Target Library ..."); }
		}

		public List<Target> ImportTargets(string fileName, out string libraryName, bool isG7Target = false)
		{
			// The out parameter must be assigned on every path. It stays null when the file yields
			// no targets.
			libraryName = null;

			Target[] deserialized = _targetsSerializer.Deserialize(fileName);

			if (deserialized != null && deserialized.Length > 0)
			{
				// Example: three targets, the first with ColorGroupName "Inks", give libraryName
				// "Inks"; the color groups of the other targets are not read.
				libraryName = deserialized[0].TargetColor.ColorGroupName;
			}

			// Never returns null: a null result from the serializer becomes an empty list.
			return deserialized == null ? new List<Target>() : new List<Target>(deserialized);
		}

		public void ValidateAndStoreTargets(string targetLibraryName, List<Target> targets)
		{
			List<Target> storedTargets = new List<Target>();
			// The three collaborators are initialized once per call, before either pass.
			_targetColorDataConverter.Initialize();

			_targetDuplicateNameChecker.Initialize();
			_promptForUnknownCalStandard.Initialize();

			ImportXmlTargets(targetLibraryName, targets, storedTargets, true);

			// Example: five targets, four supported and all four stored, give 4 < 5, so the second
			// pass runs for the unsupported one. A supported target skipped in the first pass is
			// not retried, because the second pass only takes unsupported types.
			if (storedTargets.Count < targets.Count)
			{
				ImportXmlTargets(targetLibraryName, targets, storedTargets, false);
			}
		}

		#endregion

		private void ImportXmlTargets(string targetLibraryName, IEnumerable<Target> targets, ICollection<Target> storedTargets,
			bool validSupportedReturnValue)
		{
			foreach (Target target in targets)
			{
				// Skips targets already stored and targets whose supported result differs from the
				// pass being run.
				if (!storedTargets.Contains(target) && _targetImportLogic.IsTargetTypeSupported(target) == validSupportedReturnValue)
				{
					// Only in the supported pass is an UNKNOWN calibration space asked of the
					// user, by color name. An UNKNOWN answer leaves the target unstored.
					if (validSupportedReturnValue && target.TargetColor.GetCalibrationSpaceType() == UnknownCalSpaceType)
					{
						var newCalSpaceType = _promptForUnknownCalStandard.PromptForColor(target.TargetColor.ColorName);
						
						if (newCalSpaceType == UnknownCalSpaceType)
						{
							continue;
						}
						// The chosen type is set on every color data entry of the target.
						target.TargetColor.ColorDataList.ForEach(cd => cd.SetCalibrationSpaceType(newCalSpaceType));
					}
					
					if (_targetColorDataConverter.DoesTargetNeedCalStandardTypeConversion(target))
					{
						// Cancel skips the target, Yes converts it to XRGA before it is stored,
						// and any other answer stores it unconverted.
						var dlgResult = _targetColorDataConverter.PromptForCalStandardTypeConversion(target);

						if (dlgResult == System.Windows.Forms.DialogResult.Cancel)
						{
							continue;
						}

						if (dlgResult == System.Windows.Forms.DialogResult.Yes)
						{
							_targetColorDataConverter.ConvertTargetToXRGA(target);
						}
					}

					// PromptToReplace is called only when the name already exists in the library.
					// The target is stored if its name is new or the answer is Yes.
					if (!_targetDuplicateNameChecker.DoesTargetAlreadyExist(target.TargetColor.ColorName,
						targetLibraryName) || _targetDuplicateNameChecker.PromptToReplace(target.TargetColor.ColorName,
							targetLibraryName) == System.Windows.Forms.DialogResult.Yes)
					{
						StoreTarget(targetLibraryName, storedTargets, target);
					}
				}
			}
		}

		/// <summary>
		/// Sets the target's library name before handing it to the support model, then records the
		/// target so later checks skip it.
		/// </summary>
		private void StoreTarget(string targetLibraryName, ICollection<Target> storedTargets, Target target)
		{
			_targetImportLogic.SetLibraryNameOnTarget(target, targetLibraryName);
			_libraryImportSupportModel.StoreTarget(target);
			storedTargets.Add(target);
		}
	}
}
