/*
 * Reads colour data out of a parsed CxF3 document and out of the same file's raw XML. Extension
 * methods walk the generated CxF3 objects through their size_/get_ accessor pairs to pull out
 * reflectance spectra, CIELab values, density and "Patch Settings" tags. The tag lookups feed the
 * patch-type, ink-name and graybalance helpers. Separately, the file text is parsed again with
 * LINQ to XML to reach the CustomResources block, where QCSet entries matching a target name are
 * searched for TVI and delta E tolerances. Unknown codes throw ApplicationException, while missing
 * tolerances return -1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using com.colorexchangeformat.v3;

using AlraLio.ColorEnumerations;
using ColorStructs = AlraLio.ColorEnumerations.ColorStructs;

using Object = com.colorexchangeformat.v3.Object;

namespace TargetLibrary.Import
{
    /// <summary>
    /// Stateless helpers; the only shared data are the constant element names and XML namespaces
    /// below.
    /// </summary>
    internal static class Cxf3ExactUtils
    {
        private const string CustomResourcesName = "CustomResources";
        private const string ExactTolerancingName = "eXactTolerancing";
        
        /// <summary>
        /// Combined with local names to build XNames, so elements only match when they carry
        /// exactly these namespace URIs.
        /// </summary>
        private static readonly XNamespace CxfNamespace = "http://colorexchangeformat.com/CxF3-core";
        private static readonly XNamespace ExactTolerancingNamespace = "http://colorexchangeformat.com/CxF3-eXactTolerancing";

        /// <summary>
        /// Linear scan where the first tag whose Name matches (ordinal, case-sensitive) wins; a
        /// missing tag throws rather than returning null.
        /// </summary>
        public static string FileInformationTagValueForName(this FileInformation fi, string tagName)
        {
            for (uint i = 0; i < fi.size_Tag(); i++)
            {
                if (fi.get_Tag(i).Name == tagName)
                    return fi.get_Tag(i).Value;
            }
            throw new ApplicationException("Tag not found in FileInformation: " + tagName);
        }

        /// <summary>
        /// Case-sensitive and limited to three conditions, so "m0" or "M2" throws.
        /// </summary>
        public static DeviceMeasurementCondition MeasurementConditionFromString(string measCond)
        {
            switch (measCond)
            {
                case "M0":
                    return DeviceMeasurementCondition.DMC_M0;
                case "M1":
                    return DeviceMeasurementCondition.DMC_M1;
                case "M3":
                    return DeviceMeasurementCondition.DMC_M3;
                default:
                    throw new ApplicationException("MeasurementCondition: [" + measCond + "] not supported");
            }
        }

        public static EDensityStatus GetDensityStatus(string densityStatus)
        {
            // Uppercased with the invariant culture so "Spectral" and "spectral" both match; a
            // null argument throws NullReferenceException here, and the error message shows the
            // uppercased text.
            densityStatus = densityStatus.ToUpperInvariant();
            switch (densityStatus)
            {
                case "A":
                    return EDensityStatus.DS_A;
                case "E":
                    return EDensityStatus.DS_E;
                case "I":
                    return EDensityStatus.DS_I;
                case "T":
                    return EDensityStatus.DS_T;
                case "SPECTRAL":
                    return EDensityStatus.DS_Spectral;
                case "SPECTRAL_X":
                    return EDensityStatus.DS_Spectral_X;
                case "HIFI":
                    return EDensityStatus.DS_HiFi;
                case "HEXACHROME":
                    return EDensityStatus.DS_Hexachrome;
                case "EX":
                    return EDensityStatus.DS_EX;
                case "TXP":
                    return EDensityStatus.DS_TXP;
                default:
                    throw new ApplicationException("Unknown density status: " + densityStatus);
            }
        }

        public static double[] ReflsFromReflectanceSpectrum(this ReflectanceSpectrum reflSpec)
        {
            // Exactly 31 samples are required; any other count is rejected rather than padded or
            // truncated.
            if (reflSpec.size_ReflectanceSpectrum() != 31)
                throw new ApplicationException("Incorrect number of reflectances: " + reflSpec.size_ReflectanceSpectrum());

            double[] refls = new double[31]; 
            for (uint i = 0; i < 31; i++)
            {
                // Scales each stored fraction to a percentage, e.g. 0.42 becomes 42.0.
                refls[i] = reflSpec.get_ReflectanceSpectrum(i) * 100.0;
            }
            return refls;
        }

        /// <summary>
        /// Returns the first ReflectanceSpectrum choice, or null when there is none; GetColorSpecID
        /// relies on that null to fall back to Lab.
        /// </summary>
        public static ReflectanceSpectrum ReflSpecFromColorValues(this ColorValues colorValues)
        {
            for (uint i = 0; i < colorValues.size_inner_ColorValues(); ++i)
            {
                var v = colorValues.get_inner_ColorValues(i);
                if (v.getchosen() == inner_ColorValues.elmx_chosen.ReflectanceSpectrum)
                    return v.ReflectanceSpectrum;
            }
            return null;
        }

        /// <summary>
        /// Unlike the spectrum lookup, a missing Lab entry is an error, so LabFromColorValues and
        /// the GetColorSpecID fallback throw in that case.
        /// </summary>
        public static ColorCIELab ColorCIELabFromColorValues(this ColorValues colorValues)
        {
            for (uint i = 0; i < colorValues.size_inner_ColorValues(); ++i)
            {
                var v = colorValues.get_inner_ColorValues(i);
                if (v.getchosen() == inner_ColorValues.elmx_chosen.ColorCIELab)
                    return v.ColorCIELab;
            }
            throw new ApplicationException("ColorCIELab info not found");
        }
        
        /// <summary>
        /// Decided by the first ColorDensity choice only: if that entry's ColorDensity is null the
        /// answer is false, even when later entries exist.
        /// </summary>
        public static bool HasDensityFromColorValues(this ColorValues colorValues)
        {
            for (uint i = 0; i < colorValues.size_inner_ColorValues(); ++i)
            {
                var v = colorValues.get_inner_ColorValues(i);
                if (v.getchosen() == inner_ColorValues.elmx_chosen.ColorDensity)
                    return v.ColorDensity != null;
            }
            return false;
        }

        /// <summary>
        /// Does no null check on ColorDensity; call HasDensityFromColorValues first to avoid a
        /// NullReferenceException.
        /// </summary>
        public static double GetDensityFromColorValues(this ColorValues colorValues)
        {
            for (uint i = 0; i < colorValues.size_inner_ColorValues(); ++i)
            {
                var v = colorValues.get_inner_ColorValues(i);
                if (v.getchosen() == inner_ColorValues.elmx_chosen.ColorDensity)
                    return v.ColorDensity.Density;
            }
            throw new ApplicationException("CxF Density info not found");
        }

        /// <summary>
        /// Copies L, A and B into the library's coordinate struct in that order.
        /// </summary>
        public static ColorStructs.CIELABCOORD LabFromColorValues(this ColorValues colorValues)
        {
            ColorCIELab lab = ColorCIELabFromColorValues(colorValues);
            return new ColorStructs.CIELABCOORD(lab.L, lab.A, lab.B);
        }

        /// <summary>
        /// Prefers the spectrum's ColorSpecification id and uses Lab only when no spectrum exists;
        /// throws when neither is present.
        /// </summary>
        public static string GetColorSpecID(Object colorObject)
        {
            ReflectanceSpectrum spec = ReflSpecFromColorValues(colorObject.ColorValues);
            return spec != null ? spec.ColorSpecification : ColorCIELabFromColorValues(colorObject.ColorValues).ColorSpecification;
        }

        /// <summary>
        /// Every TagCollection named "Patch Settings" is searched, and the first matching tag
        /// across them wins. A missing tag yields "Solid", so an object without "Patch Type" is
        /// treated as a solid patch.
        /// </summary>
        public static string GetPatchSettingsTagCollectionTagValue(Object colorObject, string tagName)
        {
            for (uint i = 0; i < colorObject.size_TagCollection(); i++)
            {
                if (colorObject.get_TagCollection(i).Name == "Patch Settings")
                {
                    TagCollection tagColl = colorObject.get_TagCollection(i);
                    for (uint j = 0; j < tagColl.size_Tag(); j++)
                    {
                        if (tagColl.get_Tag(j).Name == tagName)
                            return tagColl.get_Tag(j).Value;
                    }
                }
            }
            return "Solid";
        }

        /// <summary>
        /// Same search as above, but an empty string on a miss lets callers tell an absent tag from
        /// a real "Solid" value.
        /// </summary>
        public static string GetPatchSettingsTagCollectionTagValueOrEmpty(Object colorObject, string tagName)
        {
            for (uint i = 0; i < colorObject.size_TagCollection(); i++)
            {
                if (colorObject.get_TagCollection(i).Name == "Patch Settings")
                {
                    TagCollection tagColl = colorObject.get_TagCollection(i);
                    for (uint j = 0; j < tagColl.size_Tag(); j++)
                    {
                        if (tagColl.get_Tag(j).Name == tagName)
                            return tagColl.get_Tag(j).Value;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Presence test only; a tag with an empty Value still counts as present.
        /// </summary>
        public static bool HasPatchSettingsTagCollectionTagValue(Object colorObject, string tagName)
        {
            for (uint i = 0; i < colorObject.size_TagCollection(); i++)
            {
                if (colorObject.get_TagCollection(i).Name == "Patch Settings")
                {
                    TagCollection tagColl = colorObject.get_TagCollection(i);
                    for (uint j = 0; j < tagColl.size_Tag(); j++)
                    {
                        if (tagColl.get_Tag(j).Name == tagName)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matching is case-sensitive; the "Solid" default from the lookup means absent settings
        /// map to PTC_Solid, not to an exception.
        /// </summary>
        public static ColorBar.EPatchType GetColorObjectPatchType(Object colorObject)
        {
            string ptype = GetPatchSettingsTagCollectionTagValue(colorObject, "Patch Type");
            switch (ptype)
            {
                case "Paper":
                    return ColorBar.EPatchType.PTC_Paper;
                case "Solid":
                    return ColorBar.EPatchType.PTC_Solid;
                case "Graybalance":
                    return ColorBar.EPatchType.PTC_Graybalance;
                case "Tint":
                    return ColorBar.EPatchType.PTC_Tint;
                case "Overprint":
                    return ColorBar.EPatchType.PTC_Overprint;
                default:
                    throw new ApplicationException("Patch type not supported: " + ptype);
            }
        }

        /// <summary>
        /// When the ink tag is absent, the lookup's default makes the returned ink name "Solid".
        /// </summary>
        public static string GetInkNameFromNonSolid(Object colorObject, ESolidInkNum inkNumber)
        {
            switch (inkNumber)
            {
                case ESolidInkNum.InkOne:
                    return GetPatchSettingsTagCollectionTagValue(colorObject, "Ink One");
                case ESolidInkNum.InkTwo:
                    return GetPatchSettingsTagCollectionTagValue(colorObject, "Ink Two");
                default:
                       throw new ApplicationException("Invalid inkNumber: " + inkNumber);
            }
        }

        /// <summary>
        /// A missing tag yields "Solid", which int.Parse rejects with FormatException. int.Parse
        /// uses the current culture and accepts only whole numbers, so "50" gives 50 and "50.5"
        /// throws.
        /// </summary>
        public static int GetGrayBalancePercentage(Object colorObject)
        {
            string percentageAsString = GetPatchSettingsTagCollectionTagValue(colorObject, "Real Graybalance Percentage");
            return int.Parse(percentageAsString);
        }

        public static XElement GetCustomResourcesXMLElement(string filePath)
        {
            // Re-reads the whole file as UTF-8 text and parses it independently of the CxF3 object
            // model; malformed XML makes XDocument.Parse throw.
            string fileContents = File.ReadAllText(filePath, Encoding.UTF8);
            var root = XDocument.Parse(fileContents).Root;
            // Looks only at direct children of the root, and returns null when there is no root or
            // no CustomResources element.
            return root?.Element(CxfNamespace + CustomResourcesName);
        }

        private static IEnumerable<XElement> GetTVIToleranceElements(XContainer customToleranceElement)
        {
            // A Tol element without a Label attribute casts to null and is skipped; the label
            // match is case-sensitive.
            return customToleranceElement.Elements(ExactTolerancingNamespace + "Tol")
                .Where(el => (string) el.Attribute("Label") == "dTVI");
        }

        /// <summary>
        /// Returns -1 when no tolerance is found, so callers must treat negative values as absent.
        /// </summary>
        public static double GetTVIToleranceFromCustomResourcesFor(string targetName, XElement customResources)
        {
            // Materialised because the deferred query would otherwise be enumerated twice, once by
            // Any and once by the loop.
            var qcSetElements = GetQCSetElementsForName(targetName, customResources).ToList();

            if (!qcSetElements.Any())
                return -1;

            foreach (var qcSetElement in qcSetElements)
            {
                foreach (var toleranceSetElement in qcSetElement.Elements(ExactTolerancingNamespace + "ToleranceSet"))
                {
                    foreach (var customToleranceElement in toleranceSetElement.Elements(ExactTolerancingNamespace + "CustomTolerances"))
                    {
                        foreach (var tolElement in GetTVIToleranceElements(customToleranceElement))
                        {
                            var maxElement = tolElement.Element(ExactTolerancingNamespace + "max");
                            // The first max value that parses wins, in document order across all
                            // matching QCSets, ToleranceSets and CustomTolerances. Invariant
                            // culture makes "3.5" parse on any locale, and unparseable values are
                            // skipped rather than treated as errors.
                            if (maxElement != null && double.TryParse(maxElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double maxTolerance))
                                return maxTolerance;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Follows the same search order and -1 sentinel as the TVI lookup, but reads
        /// ToleranceSet/CIELabTolerances/dETol/dE.
        /// </summary>
        public static double GetDeltaEFromCustomResourcesFor(string targetName, XElement customResources)
        {
            var qcSetElements = GetQCSetElementsForName(targetName, customResources).ToList();

            if (!qcSetElements.Any())
                return -1;

            foreach (var qcSetElement in qcSetElements)
            {
                foreach (var toleranceSetElement in qcSetElement.Elements(ExactTolerancingNamespace + "ToleranceSet"))
                {
                    foreach (var colorTolerancesElement in toleranceSetElement.Elements(ExactTolerancingNamespace + "CIELabTolerances"))
                    {
                        // The null-conditional chain turns a missing dETol into null, so that
                        // CIELabTolerances block is skipped instead of throwing.
                        var deTolElement = colorTolerancesElement.Element(ExactTolerancingNamespace + "dETol")?.Element(ExactTolerancingNamespace + "dE");
                        if (deTolElement != null && double.TryParse(deTolElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double deTolerance))
                            return deTolerance;
                        
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Yields an empty sequence when customResources is null or has no eXactTolerancing child.
        /// QCSet names are compared case-sensitively, and several QCSets with the same name are all
        /// returned.
        /// </summary>
        private static IEnumerable<XElement> GetQCSetElementsForName(string targetName, XContainer customResources)
        {
            var exactTolerancingElement = customResources?.Element(ExactTolerancingNamespace + ExactTolerancingName);

            return exactTolerancingElement == null
                ? new List<XElement>()
                : exactTolerancingElement.Elements(ExactTolerancingNamespace + "QCSet")
                    .Where(el => (string)el.Attribute("Name") == targetName);
        }
    }
}
