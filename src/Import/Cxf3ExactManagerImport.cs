/*
 * Reads a CxF3 file and turns its color objects into one flat array of ink, paper, overprint and
 * gray-balance targets. The object collection is scanned twice. The first pass builds solid and
 * paper targets from the default generator and fills in their density, TVI and delta E values from
 * the patch data and the custom-resources XML. The second pass builds overprint and process
 * targets, which look up their component solids by color name in the first pass's list, so the
 * passes must run in that order. Measurement conditions, density status and illuminant/observer
 * come from file-information tags shared by every object.
 */
namespace TargetLibrary.Import
{
  using com.colorexchangeformat.v3;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Xml.Linq;
  using ATSIICore;
  using ATSIICore.Targets;
  using ATSIICore.Utility;
  using ColorBar;
  using AlraLio.ColorMath;
  using AlraLio.ColorEnumerations;
  using AlraLio.ColorEnumerations.ColorStructs;
  using AlraLio.Utility.CxF3;

  /// <summary>
  /// The manager class for importing CxF3 (exact) target libraries
  /// </summary>
  public class Cxf3ExactManagerImport : ICxf3ExactManagerImport
  {
    /// <summary>
    /// Supplies every target with its default tolerance set; the import then overwrites only the
    /// values the file provides.
    /// </summary>
    private readonly DefaultTargetGenerator _defaultTargetGenerator;
    /// <summary>
    /// Used only for process patches, to name the three solid inks that make up a gray-balance
    /// patch.
    /// </summary>
    private readonly Cxf3ExactGrayBalanceImport _graybalanceImport;

    /// <summary>
    /// The constructor for Cxf3ExactManagerImport class
    /// </summary>
    /// <param name="defaultTargetGenerator">Generator to insert the default values for a target</param>
    /// <param name="graybalanceImport">solid colors finder to determine graybalance inks</param>
    public Cxf3ExactManagerImport(DefaultTargetGenerator defaultTargetGenerator, Cxf3ExactGrayBalanceImport graybalanceImport)
    {
      _defaultTargetGenerator = defaultTargetGenerator;
      _graybalanceImport = graybalanceImport;
    }

    /// <summary>
    /// Build a target library from a CxF3 exact file
    /// </summary>
    /// <param name="filename">The full path to the cxf file</param>
    /// <returns>The generated targets</returns>
    public Target[] BuildTargetLibrary(string filename)
    {
      // The color group is named after the file, so "C:\libs\Press.cxf" becomes "Press", and every
      // target built below shares that group name.
      var colorGroupName = Path.GetFileNameWithoutExtension(filename);
      var cxf = new CxF();
      Cxf3PaletteUtil.AssertNoLmxError(cxf.loadFile(filename), false);
      var resources = cxf.Resources;
      // The custom resources are read from the file again as XML, separately from the CxF object
      // model, and are the only source of delta E and TVI tolerances.
      var customResources = Cxf3ExactUtils.GetCustomResourcesXMLElement(filename);
      var colorObjects = resources.ObjectCollection;

      // Solids and paper must be built first, because the non-solid pass resolves its ink names
      // against this list.
      var targetList = this.BuildSolidAndPaperTargetList(colorObjects, cxf, customResources, colorGroupName);
      var nonSolidColors = this.BuildNonSolidTargetList(colorObjects, cxf, colorGroupName, targetList);
      // The result keeps solids and paper ahead of overprints and gray balances, each group in
      // file order.
      targetList.AddRange(nonSolidColors);

      return targetList.ToArray();
    }

    /// <summary>
    /// Skips every object that is not Solid or Paper. Each kept object becomes a TargetColor, then
    /// a default target, which is then patched in place. The loop index is passed on so the density
    /// setters can reread the same object.
    /// </summary>
    private List<Target> BuildSolidAndPaperTargetList(ObjectCollection colorObjects, CxF cxf, XElement customResources, string colorGroupName)
    {
      List<Target> targets = new List<Target>();
      for (uint i = 0; i < colorObjects.size_Object(); i++)
      {
        var cxfPatchType = Cxf3ExactUtils.GetColorObjectPatchType(colorObjects.get_Object(i));
        // Overprint and process objects are skipped here and handled by BuildNonSolidTargetList.
        if (!cxfPatchType.In(EPatchType.Solid, EPatchType.Paper))
        {
          continue;
        }

        var tc = this.CreateSolidTargetColor(cxf, colorObjects.get_Object(i), colorGroupName);

        switch (cxfPatchType)
        {
          case EPatchType.Solid:
            var targetInk = _defaultTargetGenerator.GenerateDefaultTargetInkForTargetColor(tc);
            // These three setters are independent, and each only overwrites values the generator
            // already created for a measurement condition.
            SetDensityTargetIfAvailable(colorObjects, targetInk, i);
            SetTVITargetValuesIfAvailable(colorObjects, customResources, targetInk);
            SetDeltaEToleranceIfAvailable(customResources, targetInk);
            targets.Add(targetInk);
            break;
          case EPatchType.Paper:
            var targetPaper = _defaultTargetGenerator.GenerateDefaultTargetPaperForTargetColor(tc);
            SetDensityTargetPaperIfAvailable(colorObjects, targetPaper, i);
            SetPaperDeltaEToleranceIfAvailable(customResources, targetPaper);
            targets.Add(targetPaper);
            break;
        }
      }

      return targets;
    }

    /// <summary>
    /// Builds the lookup key from the ink name and tint, so ink "Spot A" at tint 50 is looked up as
    /// "Spot A_50%".
    /// </summary>
    private static double GetTVIToleranceIfAvailable(string colorName, XElement customResources, int tintPercentage)
    {
      var xmlRef = string.Format("{0}_{1}%", colorName, tintPercentage);
      return Cxf3ExactUtils.GetTVIToleranceFromCustomResourcesFor(xmlRef, customResources);
    }

    /// <summary>
    /// Reads one delta E value for the ink and uses it as the control tolerance, with half of it as
    /// the action tolerance. For example, 4 gives control 4 and action 2. A value of zero or less,
    /// which includes the case where nothing is found, leaves the defaults untouched.
    /// </summary>
    private static void SetDeltaEToleranceIfAvailable(XElement customResources, TargetInk targetInk)
    {
      var deltaE = Cxf3ExactUtils.GetDeltaEFromCustomResourcesFor(targetInk.TargetColor.ColorName, customResources);
      if (deltaE <= 0)
      {
        return;
      }

      foreach (var mc in targetInk.TargetColor.GetSupportedMeasurementConditions())
      {
        // Conditions are selected by whether a DeltaE00 tolerance exists. The four delta E
        // variants below are then set together, so they stay consistent for that condition.
        if (!targetInk.HasSolidTarTol(EAttributeType.DeltaE00, mc))
        {
          continue;
        }

        var actionTolerance = deltaE / 2;
        var controlTolerance = deltaE;

        targetInk.GetSolidTarTol(EAttributeType.DeltaE_Lab, mc).ActionTolerance = actionTolerance;
        targetInk.GetSolidTarTol(EAttributeType.DeltaE_Lab, mc).ControlTolerance = controlTolerance;
        targetInk.GetSolidTarTol(EAttributeType.DeltaE_Lab_ab, mc).ActionTolerance = actionTolerance;
        targetInk.GetSolidTarTol(EAttributeType.DeltaE_Lab_ab, mc).ControlTolerance = controlTolerance;
        targetInk.GetSolidTarTol(EAttributeType.DeltaE_Lab_L, mc).ActionTolerance = actionTolerance;
        targetInk.GetSolidTarTol(EAttributeType.DeltaE_Lab_L, mc).ControlTolerance = controlTolerance;
        targetInk.GetSolidTarTol(EAttributeType.DeltaE00, mc).ActionTolerance = actionTolerance;
        targetInk.GetSolidTarTol(EAttributeType.DeltaE00, mc).ControlTolerance = controlTolerance;
      }
    }

    /// <summary>
    /// Paper counterpart of SetDeltaEToleranceIfAvailable, with the same gate on DeltaE00 and the
    /// same half/full split. The values are written through GetTarTolData on the paper's own color.
    /// </summary>
    private static void SetPaperDeltaEToleranceIfAvailable(XElement customResources, TargetPaper targetPaper)
    {
      var deltaE = Cxf3ExactUtils.GetDeltaEFromCustomResourcesFor(targetPaper.TargetColor.ColorName, customResources);
      if (deltaE <= 0)
      {
        return;
      }

      foreach (var mc in targetPaper.TargetColor.GetSupportedMeasurementConditions())
      {
        if (!targetPaper.HasPaperTarTol(EAttributeType.DeltaE00, mc))
        {
          continue;
        }

        var actionTolerance = deltaE / 2;
        var controlTolerance = deltaE;

        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE_Lab, mc).ActionTolerance = actionTolerance;
        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE_Lab, mc).ControlTolerance = controlTolerance;
        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE_Lab_ab, mc).ActionTolerance = actionTolerance;
        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE_Lab_ab, mc).ControlTolerance = controlTolerance;
        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE_Lab_L, mc).ActionTolerance = actionTolerance;
        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE_Lab_L, mc).ControlTolerance = controlTolerance;
        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE00, mc).ActionTolerance = actionTolerance;
        targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.DeltaE00, mc).ControlTolerance = controlTolerance;
      }
    }

    /// <summary>
    /// For each measurement condition, sets the TVI target of every tint that has a matching tint
    /// patch in the file, along with an optional tolerance from custom resources. The remaining
    /// tints are then filled by linear interpolation between the nearest known tints. Conditions
    /// with no tint found in the file keep their defaults entirely.
    /// </summary>
    private static void SetTVITargetValuesIfAvailable(ObjectCollection colorObjects, XElement customResources, TargetInk targetInk)
    {
      foreach (var mc in targetInk.TargetColor.GetSupportedMeasurementConditions())
      {
        //make sure the tint tolerance targets at 0 and 100 are correct
        var targetOrderedTvis = new Dictionary<int, double> { { 0, 0 }, { 100, 100 } };

        var hasTintTargets = false;

        foreach (var tintPercentage in targetInk.TintPercentages)
        {
          if (!targetInk.HasTintTarTol(tintPercentage, EAttributeType.ColorBarTVI, mc))
          {
            continue;
          }

          var tvi = GetTVITargetFor(targetInk.TargetColor.ColorName, colorObjects, tintPercentage);
          // GetTVITargetFor returns -1 when no patch matches, so non-positive values mean "not in
          // the file".
          if (tvi <= 0)
          {
            continue;
          }

          targetOrderedTvis.Add(tintPercentage, tvi);
          var tarTolData = targetInk.GetTintTarTol(tintPercentage, EAttributeType.ColorBarTVI, mc);
          // The tolerance set retrieved here is modified and then written back with SetTintTarTol,
          // so the changes are stored even if the getter returns a copy.
          tarTolData.Target = tvi;

          var tvitol = GetTVIToleranceIfAvailable(targetInk.TargetColor.ColorName, customResources, tintPercentage);
          if (tvitol > 0)
          {
            tarTolData.ControlTolerance = tvitol;
            tarTolData.ActionTolerance = tvitol / 2;
          }

          targetInk.SetTintTarTol(tintPercentage, EAttributeType.ColorBarTVI, mc, tarTolData);
          hasTintTargets = true;
        }

        if (!hasTintTargets)
        {
          continue;
        }

        //interpolate the targets of the remaining tints between the nearest lower and higher known values
        foreach (var tintPercentage in targetInk.TintPercentages)
        {
          if (targetOrderedTvis.ContainsKey(tintPercentage))
          {
            continue;
          }

          // ToList passes a fresh copy of the keys, so the sorting inside the helpers does not
          // touch the dictionary.
          var lowerTint = GetNextLowest(targetOrderedTvis.Keys.ToList(), tintPercentage);
          var higherTint = GetNextHighest(targetOrderedTvis.Keys.ToList(), tintPercentage);
          // Linear interpolation between neighbouring known tints. For example, with known values
          // {0:0, 50:68, 100:100}, tint 25 gives (68-0)*(25-0)/(50-0)+0 = 34. The values are
          // doubles, so the integer tint differences do not truncate the result.
          var interpolatedTvi = (targetOrderedTvis[higherTint] - targetOrderedTvis[lowerTint]) * (tintPercentage - lowerTint) / (higherTint - lowerTint) + targetOrderedTvis[lowerTint];
          var tintTarTol = targetInk.GetTintTarTol(tintPercentage, EAttributeType.ColorBarTVI, mc);
          tintTarTol.Target = interpolatedTvi;
          targetInk.SetTintTarTol(tintPercentage, EAttributeType.ColorBarTVI, mc, tintTarTol);
        }
      }
    }

    /// <summary>
    /// Sorts descending and takes the first key below the tint. If none is below, FirstOrDefault
    /// yields 0, which matches the seeded 0% anchor.
    /// </summary>
    private static int GetNextLowest(List<int> allTints, int tintPercentage)
    {
      allTints.Sort();
      allTints.Reverse();
      return allTints.FirstOrDefault(tint => tint < tintPercentage);
    }

    /// <summary>
    /// Returns the smallest key above the tint, or 100 if none is above, which matches the seeded
    /// 100% anchor.
    /// </summary>
    private static int GetNextHighest(List<int> allTints, int tintPercentage)
    {
      allTints.Sort();
      foreach (var tint in allTints)
      {
        if (tint > tintPercentage) return tint;
      }
      return 100;
    }

    /// <summary>
    /// Copies the density stored on the solid's own CxF object into the Density target of each
    /// condition that already has one. Nothing changes if the object carries no density.
    /// </summary>
    private static void SetDensityTargetIfAvailable(ObjectCollection colorObjects, TargetInk targetInk, uint i)
    {
      foreach (var mc in targetInk.TargetColor.GetSupportedMeasurementConditions())
      {
        if (!HasSolidInkDensity(colorObjects.get_Object(i)) || !targetInk.HasSolidTarTol(EAttributeType.Density, mc))
        {
          continue;
        }

        var tarTol = targetInk.GetTarTolData(targetInk.TargetColor, EAttributeType.Density, mc);
        tarTol.Target = GetSolidInkDensity(colorObjects.get_Object(i));
        targetInk.SetTarTolData(targetInk.TargetColor, EAttributeType.Density, mc, tarTol);
      }
    }

    /// <summary>
    /// Paper counterpart of SetDensityTargetIfAvailable. It reads the density from the paper object
    /// and gates on HasPaperTarTol instead of HasSolidTarTol.
    /// </summary>
    private static void SetDensityTargetPaperIfAvailable(ObjectCollection colorObjects, TargetPaper targetPaper, uint i)
    {
      foreach (var mc in targetPaper.TargetColor.GetSupportedMeasurementConditions())
      {
        if (!HasSolidInkDensity(colorObjects.get_Object(i)) || !targetPaper.HasPaperTarTol(EAttributeType.Density, mc))
        {
          continue;
        }

        var tarTol = targetPaper.GetTarTolData(targetPaper.TargetColor, EAttributeType.Density, mc);
        tarTol.Target = GetSolidInkDensity(colorObjects.get_Object(i));
        targetPaper.SetTarTolData(targetPaper.TargetColor, EAttributeType.Density, mc, tarTol);
      }
    }

    private static bool HasSolidInkDensity(com.colorexchangeformat.v3.Object colorObject)
    {
      // A missing object or missing color values counts as "no density" rather than an error.
      if (colorObject?.ColorValues == null)
      {
        return false;
      }

      return Cxf3ExactUtils.HasDensityFromColorValues(colorObject.ColorValues);
    }

    /// <summary>
    /// Finds the tint patch whose patch-settings tags name this solid as "Ink One" and whose "Real
    /// Tint Percentage" equals the tint's text form, for example "50" for 50. Its "Target Dot Area"
    /// is then parsed as the TVI. The first match wins, and -1 signals that no patch matched or
    /// parsed.
    /// </summary>
    private static double GetTVITargetFor(string solidInkObjectName, ObjectCollection colorObjects, int tintPercent)
    {
      for (uint i = 0; i < colorObjects.size_Object(); i++)
      {
        var currentObject = colorObjects.get_Object(i);
        // The tint is compared as a string, so a tag written as "50.0" does not match tint 50.
        // double.TryParse uses the current culture.
        if (Cxf3ExactUtils.GetPatchSettingsTagCollectionTagValueOrEmpty(currentObject, "Ink One").Equals(solidInkObjectName) &&
          Cxf3ExactUtils.GetPatchSettingsTagCollectionTagValueOrEmpty(currentObject, "Real Tint Percentage").Equals(tintPercent.ToString()) &&
          double.TryParse(Cxf3ExactUtils.GetPatchSettingsTagCollectionTagValueOrEmpty(currentObject, "Target Dot Area"), out var tvi))
        {
          return tvi;
        }
      }

      return -1;
    }

    private static double GetSolidInkDensity(com.colorexchangeformat.v3.Object colorObject)
    {
      return Cxf3ExactUtils.GetDensityFromColorValues(colorObject.ColorValues);
    }

    /// <summary>
    /// Builds the collection of non solid targets for the colorGroup's color collection.
    /// </summary>
    /// <param name="colorObjects">Collection of cxf objects.</param>
    /// <param name="cxf">CXF data handler.</param>
    /// <param name="colorGroupName">Name of the colorgroup.</param>
    /// <param name="solidTargets">List of solid targets required by overprints.</param>
    /// <returns>The collection of non solid targets.</returns>
    private List<Target> BuildNonSolidTargetList(ObjectCollection colorObjects, CxF cxf, string colorGroupName, List<Target> solidTargets)
    {
      // Only Overprint and Process objects produce targets here, in file order. The solidTargets
      // list is read but never changed.
      var nonSolidTargets = new List<Target>();
      for (uint i = 0; i < colorObjects.size_Object(); i++)
      {
        var patchType = Cxf3ExactUtils.GetColorObjectPatchType(colorObjects.get_Object(i));
        if (!patchType.In(EPatchType.Overprint, EPatchType.Process))
        {
          continue;
        }

        switch (patchType)
        {
          case EPatchType.Overprint:
            nonSolidTargets.Add(CreateOverprint(cxf, colorGroupName, colorObjects.get_Object(i), solidTargets));
            break;
          case EPatchType.Process:
            nonSolidTargets.Add(CreateGraybalance(cxf, colorGroupName, colorObjects.get_Object(i), solidTargets));
            break;
        }
      }

      return nonSolidTargets;
    }

    /// <summary>
    ///   Creates the overprint.
    /// </summary>
    /// <param name="cxf">CxF input file</param>
    /// <param name="colorGroupName">Name of the color group.</param>
    /// <param name="colorObject">cxf color item to convert.</param>
    /// <param name="solidTargets">List of solid targets required by overprints.</param>
    /// <returns>overprint with colordata.</returns>
    private TargetOverprint CreateOverprint(CxF cxf, string colorGroupName, com.colorexchangeformat.v3.Object colorObject, List<Target> solidTargets)
    {
      //Find the two solid colors
      var inkOneName = Cxf3ExactUtils.GetInkNameFromNonSolid(colorObject, ESolidInkNum.InkOne);
      // First throws if no solid of this name was built in the first pass, so both inks of an
      // overprint must exist as solid objects in the same file.
      var inkOne = GetTargetColorForColorName(solidTargets, inkOneName);

      var inkTwoName = Cxf3ExactUtils.GetInkNameFromNonSolid(colorObject, ESolidInkNum.InkTwo);
      var inkTwo = GetTargetColorForColorName(solidTargets, inkTwoName);

      var tg = new TemplateColorGroup { Name = colorGroupName };
      // The overprint is named from its two inks, so "A" and "B" give "A+B".
      var combinedInkName = string.Format("{0}+{1}", inkOneName, inkTwoName);
      // The color is created with an Error density response as a placeholder. The next line
      // replaces it with a response derived from the two component inks.
      var tc = new TargetColor(null, inkOne, inkTwo, null, tg, combinedInkName, EPatchType.Overprint, EDensityResponse.Error, -1, -1, -1);

      tc.SetDeterminedDensityResponse();

      var ret = _defaultTargetGenerator.GenerateDefaultTargetOverprintForTargetColor(tc);

      var lab = Cxf3ExactUtils.LabFromColorValues(colorObject.ColorValues);
      // Lab targets are set only for the file's colorimetric measurement condition. Any other
      // conditions keep the generator's defaults.
      ret.GetOverprintLTarTol(GetColorimetricMeasurementCondition(cxf)).Target = lab.L;
      ret.GetOverprintATarTol(GetColorimetricMeasurementCondition(cxf)).Target = lab.a;
      ret.GetOverprintBTarTol(GetColorimetricMeasurementCondition(cxf)).Target = lab.b;

      return ret;
    }

    /// <summary>
    ///   Creates the graybalance.
    /// </summary>
    /// <param name="cxf">CxF input file</param>
    /// <param name="colorGroupName">Name of the color group.</param>
    /// <param name="colorObject">cxf color item to convert.</param>
    /// <param name="solidTargets">List of solid targets required by overprints.</param>
    /// <returns>graybalance with colordata.</returns>
    private TargetGrayBalance CreateGraybalance(CxF cxf, string colorGroupName, com.colorexchangeformat.v3.Object colorObject, List<Target> solidTargets)
    {
      var tintPercentage = Cxf3ExactUtils.GetGrayBalancePercentage(colorObject);

      // The three inks are resolved from the whole file, not from this patch, so every process
      // patch uses the same ink trio. At least three names are needed for the indexing below.
      var inkNames = _graybalanceImport.FindProcessSolids(cxf);
      var inkOne = solidTargets.First(ink => ink.TargetColor.ColorName == inkNames[0]).TargetColor;
      var inkTwo = solidTargets.First(ink => ink.TargetColor.ColorName == inkNames[1]).TargetColor;
      var inkThree = solidTargets.First(ink => ink.TargetColor.ColorName == inkNames[2]).TargetColor;

      var tg = new TemplateColorGroup { Name = colorGroupName };
      // The name repeats the patch's tint for each ink, so inks A, B, C at 50 give
      // "A_50%+B_50%+C_50%".
      var combinedInkName = string.Format("{0}_{3}%+{1}_{3}%+{2}_{3}%", inkNames[0], inkNames[1], inkNames[2], tintPercentage);
      // The same tint percentage is applied to all three inks.
      var tc = new TargetColor(null, inkOne, inkTwo, inkThree, tg, combinedInkName, EPatchType.Process, EDensityResponse.Undefined, tintPercentage, tintPercentage, tintPercentage);

      var ret = _defaultTargetGenerator.GenerateDefaultTargetGrayBalanceForTargetColor(tc);

      var lab = Cxf3ExactUtils.LabFromColorValues(colorObject.ColorValues);
      // As with overprints, only the colorimetric condition receives the measured Lab values.
      ret.GetGrayBalanceLTarTol(GetColorimetricMeasurementCondition(cxf)).Target = lab.L;
      ret.GetGrayBalanceATarTol(GetColorimetricMeasurementCondition(cxf)).Target = lab.a;
      ret.GetGrayBalanceBTarTol(GetColorimetricMeasurementCondition(cxf)).Target = lab.b;

      return ret;
    }

    /// <summary>
    /// Makes a quick linq query to get the target that matches the colorname.
    /// </summary>
    /// <param name="solidTargets">The targets.</param>
    /// <param name="inkName">The colorname.</param>
    /// <returns>A target color for the given colorName</returns>
    private static TargetColor GetTargetColorForColorName(List<Target> solidTargets, string inkName)
    {
      // Matches on the exact color name and returns the first hit. It throws if none is found.
      return solidTargets.First(t => t.TargetColor.ColorName == inkName).TargetColor;
    }

    /// <summary>
    /// Creates solid target color.
    /// </summary>
    /// <param name="cxf">CxF input file</param>
    /// <param name="colorObject">cxf color item to convert.</param>
    /// <param name="colorGroupName">Name of the color group.</param>
    /// <returns>TargetColor with TargetColordata.</returns>
    private TargetColor CreateSolidTargetColor(CxF cxf, com.colorexchangeformat.v3.Object colorObject, string colorGroupName)
    {
      // A solid or paper color carries exactly one ColorData, built from this object's own
      // measurement, and no component inks.
      var colordata = new List<ColorData> { this.BuildColorData(cxf, colorObject) };
      var cg = new TemplateColorGroup { Name = colorGroupName };

      var patchType = Cxf3ExactUtils.GetColorObjectPatchType(colorObject);
      var colorName = colorObject.Name;
      // Paper gets an Undefined density response. Solids get a response computed from their color
      // data.
      var densityResponse = DetermineDensityResponse(colordata[0], patchType);

      return new TargetColor(colordata, null, null, null, cg, colorName, patchType, densityResponse, -1, -1, -1);
    }

    private EDensityResponse DetermineDensityResponse(ColorData cd, EPatchType patchType)
    {
      if (patchType == EPatchType.Paper)
      {
        return EDensityResponse.Undefined;
      }

      return ColorLibIIIEx.DetermineDensityResponse(cd);
    }

    /// <summary>
    /// Builds the target color data.
    /// </summary>
    /// <param name="cxf">CxF input file</param>
    /// <param name="colorObject">The color object item.</param>
    /// <returns>A colordata item from the colorobject.</returns>
    private ColorData BuildColorData(CxF cxf, com.colorexchangeformat.v3.Object colorObject)
    {
      // Picks one of three ColorData forms. Spectral data plus Lab uses the spectral+Lab form,
      // spectral data alone uses the spectral form, and no spectral data uses the Lab-only form.
      // The spectral forms also derive densities from the reflectances.
      ColorData cd;
      var refls = GetColorObjectRefls(colorObject.ColorValues);
      if (refls != null)
      {
        if (HasLabData(colorObject))
        {
          cd = BuildReflLabColorData(cxf, colorObject, refls, GetLabData(colorObject));
        }
        else
        {
          cd = BuildReflColorData(cxf, colorObject, refls);
        }
      }
      else
      {
        cd = BuildLabColorData(cxf, colorObject);
      }

      return cd;
    }

    private static CIELABCOORD GetLabData(com.colorexchangeformat.v3.Object colorObject)
    {
      return Cxf3ExactUtils.LabFromColorValues(colorObject.ColorValues);
    }

    /// <summary>
    /// Detects Lab data by trying the conversion and treating any exception as "no Lab". A null
    /// object or missing color values also count as no Lab.
    /// </summary>
    private static bool HasLabData(com.colorexchangeformat.v3.Object colorObject)
    {
      if (colorObject?.ColorValues == null)
      {
        return false;
      }

      try
      {
        Cxf3ExactUtils.LabFromColorValues(colorObject.ColorValues);
        return true;
      }
      catch (System.Exception)
      {
        return false;
      }
    }

    private ColorData BuildReflColorData(CxF cxf, com.colorexchangeformat.v3.Object colorObject, double[] refls)
    {
      var cs = GetCalSpaceForObject(cxf, colorObject);
      // The density status, illuminant/observer and measurement conditions come from file-level
      // tags, so every object in the file is interpreted with the same settings.
      var densityStatus = Cxf3ExactUtils.GetDensityStatus(Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "DensityStatus"));
      // The tag is expected to hold two parts separated by '/', passed as the first and second
      // arguments of GetIllumObs. A value without '/' makes obs[1] throw.
      var obs = Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "Illuminant Observer").Split('/');
      var io = ATSIIUtility.GetIllumObs(obs[0], obs[1]);
      // Densities are computed from the reflectances using the file's density status, rather than
      // read from the object.
      var dens = ColorLib.ReflToDensities(refls, null, densityStatus);
      return new ColorData(refls, dens.v, dens.c, dens.m, dens.y, io, densityStatus, cs, GetColorimetricMeasurementCondition(cxf), GetDensitometricMeasurementCondition(cxf));
    }

    private static DeviceMeasurementCondition GetColorimetricMeasurementCondition(CxF cxf)
    {
      return Cxf3ExactUtils.MeasurementConditionFromString(Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "ColorMeasCond"));
    }

    private static DeviceMeasurementCondition GetDensitometricMeasurementCondition(CxF cxf)
    {
      return Cxf3ExactUtils.MeasurementConditionFromString(Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "DensMeasCond"));
    }

    /// <summary>
    /// Returns null when the object has no reflectance spectrum. BuildColorData uses that null to
    /// fall back to Lab-only color data.
    /// </summary>
    private static double[] GetColorObjectRefls(ColorValues colorValues)
    {
      var reflSpec = Cxf3ExactUtils.ReflSpecFromColorValues(colorValues);
      if (reflSpec != null)
      {
        return Cxf3ExactUtils.ReflsFromReflectanceSpectrum(reflSpec);
      }

      return null;
    }

    /// <summary>
    /// Same inputs as BuildReflColorData plus the supplied Lab, passed to a different ColorData
    /// constructor with its own argument order.
    /// </summary>
    private static ColorData BuildReflLabColorData(CxF cxf, com.colorexchangeformat.v3.Object colorObject, double[] refls, CIELABCOORD lab)
    {
      var cs = GetCalSpaceForObject(cxf, colorObject);
      var densityStatus = Cxf3ExactUtils.GetDensityStatus(Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "DensityStatus"));
      var obs = Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "Illuminant Observer").Split('/');
      var io = ATSIIUtility.GetIllumObs(obs[0], obs[1]);
      var dens = ColorLib.ReflToDensities(refls, null, densityStatus);
      return new ColorData(refls, cs, GetColorimetricMeasurementCondition(cxf), GetDensitometricMeasurementCondition(cxf), dens.v, dens.c, dens.m, dens.y, densityStatus, io, lab);
    }

    private static ColorData BuildLabColorData(CxF cxf, com.colorexchangeformat.v3.Object colorObject)
    {
      var cs = GetCalSpaceForObject(cxf, colorObject);
      var densityStatus = Cxf3ExactUtils.GetDensityStatus(Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "DensityStatus"));
      var obs = Cxf3ExactUtils.FileInformationTagValueForName(cxf.FileInformation, "Illuminant Observer").Split('/');
      var io = ATSIIUtility.GetIllumObs(obs[0], obs[1]);
      // The Lab-only form receives no reflectances, no densities and no colorimetric measurement
      // condition, only the densitometric one.
      return new ColorData(Cxf3ExactUtils.LabFromColorValues(colorObject.ColorValues), io, densityStatus, cs, GetDensitometricMeasurementCondition(cxf));
    }

    /// <summary>
    /// Matches the object's color specification ID against the file's specification collection with
    /// a linear scan. The first match's calibration standard sets the calibration space.
    /// </summary>
    private static ECalSpaceType GetCalSpaceForObject(CxF cxf, com.colorexchangeformat.v3.Object colorObject)
    {
      var specs = cxf.Resources.ColorSpecificationCollection;
      var specID = Cxf3ExactUtils.GetColorSpecID(colorObject);

      for (uint i = 0; i < specs.size_ColorSpecification(); i++)
      {
        if (specs.get_ColorSpecification(i).Id == specID)
        {
          return Cxf3PaletteUtil.SetCalibrationStandardForCxfString(specs.get_ColorSpecification(i).MeasurementSpec.CalibrationStandard);
        }
      }

      // An object that refers to a specification missing from the file stops the whole import with
      // this exception.
      throw new System.ApplicationException("Can not find measurement spec for specID: " + specID);
    }
  }
}
