// Stand-in for the maker's CxF3 palette library (AlraLio.Utility.CxF3) and its illuminant/observer helper
// (ATSIICore.ATSIIUtility). Cxf3PaletteBuilder writes one palette per CxF3 file and reads it back through the
// com.colorexchangeformat.v3 model (Cxf3Model.cs):
//   FileInformation/Description       the palette name (Read uses its library argument when there is none)
//   ObjectCollection/Object@Name      one per sample, in order, holding ColorValues/ReflectanceSpectrum
//                                     (fractions, 400..700 nm) or ColorValues/ColorCIELab/{L,A,B}
//   ColorSpecification@Id             one per distinct illuminant/observer, calibration standard and condition:
//                                     TristimulusSpec/{Illuminant "D50", Observer "2_Degree"},
//                                     MeasurementSpec/{CalibrationStandard, Device/DeviceIllumination "M0|M1|M3"}
// Calibration standards are written and read by the names of ECalSpaceType ("Lab", "XRGA", "CGATS5OnLab",
// "EXTERNAL_DEVICE"). A part that is unknown is left out and reads back as eUnknown, UNKNOWN or NotAssigned.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using AlraLio.ColorEnumerations;
using AlraLio.Utility.Cxf;
using AlraLio.Utility.CxF2;
using ATSIICore;
using com.colorexchangeformat.v3;

namespace AlraLio.Utility.CxF3
{
    public static class Cxf3PaletteUtil
    {
        /// <summary>Throws ApplicationException unless the load succeeded (or, when allowed, found no file).</summary>
        public static void AssertNoLmxError(elmx_error error, bool allowFileNotFound)
        {
            if (error != elmx_error.ELMX_NO_ERROR && !(allowFileNotFound && error == elmx_error.ELMX_FILE_NOT_FOUND))
            {
                throw new ApplicationException("The CxF3 file could not be read: " + error);
            }
        }

        /// <summary>The calibration space of the same name (any letter case); UNKNOWN for any other string or none.</summary>
        public static ECalSpaceType SetCalibrationStandardForCxfString(string calibrationStandard)
        {
            foreach (ECalSpaceType type in Enum.GetValues(typeof(ECalSpaceType)))
            {
                if (string.Equals(type.ToString(), calibrationStandard, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }
            return ECalSpaceType.UNKNOWN;
        }
    }

    public class Cxf3PaletteBuilder : ICxfPaletteBuilder
    {
        private static readonly XNamespace Ns = CxF.Ns;

        public CxfPalette[] Read(string fileName, string library)
        {
            var cxf = new CxF();
            elmx_error error = cxf.loadFile(fileName);
            if (error == elmx_error.ELMX_XML_ERROR || error == elmx_error.ELMX_NOT_CXF3)
            {
                return new CxfPalette[0];
            }
            Cxf3PaletteUtil.AssertNoLmxError(error, false);
            var specs = new Dictionary<string, ColorSpecification>();
            ColorSpecificationCollection specCollection = cxf.Resources.ColorSpecificationCollection;
            for (uint i = 0; i < specCollection.size_ColorSpecification(); i++)
            {
                specs[specCollection.get_ColorSpecification(i).Id] = specCollection.get_ColorSpecification(i);
            }
            var samples = new List<CxfSample>();
            ObjectCollection objects = cxf.Resources.ObjectCollection;
            for (uint i = 0; i < objects.size_Object(); i++)
            {
                CxfSample sample = ReadSample(objects.get_Object(i), specs);
                if (sample != null)
                {
                    samples.Add(sample);
                }
            }
            string name = string.IsNullOrEmpty(cxf.FileInformation.Description) ? library : cxf.FileInformation.Description;
            return new[] { new CxfPalette(name, samples.ToArray()) };
        }

        public void Write(CxfPalette palette, string fileName)
        {
            var specIds = new Dictionary<string, string>();
            var specs = new List<XElement>();
            var objects = new List<XElement>();
            foreach (CxfSample sample in palette.Samples)
            {
                string specId = SpecId(sample, specIds, specs);
                XElement values = sample.HasReflValues
                    ? new XElement(Ns + "ReflectanceSpectrum", new XAttribute("ColorSpecification", specId), new XAttribute("StartWL", 400),
                        string.Join(" ", sample.ReflValues.Select(r => (r / 100).ToString("G15", CultureInfo.InvariantCulture))))
                    : new XElement(Ns + "ColorCIELab", new XAttribute("ColorSpecification", specId),
                        new XElement(Ns + "L", sample.LabL), new XElement(Ns + "A", sample.LabA), new XElement(Ns + "B", sample.LabB));
                objects.Add(new XElement(Ns + "Object", new XAttribute("ObjectType", "Standard"), new XAttribute("Name", sample.SampleName),
                    new XAttribute("Id", objects.Count + 1), new XElement(Ns + "ColorValues", values)));
            }
            new XDocument(new XElement(Ns + "CxF", new XAttribute(XNamespace.Xmlns + "cc", Ns.NamespaceName),
                new XElement(Ns + "FileInformation",
                    new XElement(Ns + "Creator", "Target Library"),
                    new XElement(Ns + "CreationDate", DateTime.Now.ToString("s")),
                    new XElement(Ns + "Description", palette.PaletteName)),
                new XElement(Ns + "Resources",
                    new XElement(Ns + "ObjectCollection", objects),
                    new XElement(Ns + "ColorSpecificationCollection", specs)))).Save(fileName);
        }

        /// <summary>The sample from the object's first spectrum (else its Lab); null when it has neither.</summary>
        private static CxfSample ReadSample(com.colorexchangeformat.v3.Object colorObject, Dictionary<string, ColorSpecification> specs)
        {
            ReflectanceSpectrum spectrum = null;
            ColorCIELab lab = null;
            for (uint i = 0; colorObject.ColorValues != null && i < colorObject.ColorValues.size_inner_ColorValues(); i++)
            {
                inner_ColorValues value = colorObject.ColorValues.get_inner_ColorValues(i);
                spectrum = spectrum ?? value.ReflectanceSpectrum;
                lab = lab ?? value.ColorCIELab;
            }
            if (spectrum == null && lab == null)
            {
                return null;
            }
            ColorSpecification spec;
            specs.TryGetValue(spectrum != null ? spectrum.ColorSpecification : lab.ColorSpecification, out spec);
            TristimulusSpec tristimulus = spec?.TristimulusSpec;
            EIllumObs illumObs = tristimulus == null
                ? EIllumObs.eUnknown
                : ATSIIUtility.GetIllumObs(tristimulus.Illuminant, tristimulus.Observer.Replace("_Degree", ""));
            ECalSpaceType calSpace = Cxf3PaletteUtil.SetCalibrationStandardForCxfString(spec?.MeasurementSpec.CalibrationStandard);
            DeviceMeasurementCondition mc = CxfXml.MeasurementCondition(spec?.MeasurementSpec.DeviceIllumination);
            if (spectrum == null)
            {
                return new CxfSample(colorObject.Name, lab.L, lab.A, lab.B, calSpace, illumObs, mc);
            }
            var refls = new double[spectrum.size_ReflectanceSpectrum()];
            for (uint i = 0; i < refls.Length; i++)
            {
                refls[i] = spectrum.get_ReflectanceSpectrum(i) * 100;
            }
            return new CxfSample(colorObject.Name, refls, calSpace, illumObs, mc);
        }

        /// <summary>The Id of the specification matching the sample, added to specs when new.</summary>
        private static string SpecId(CxfSample sample, Dictionary<string, string> specIds, List<XElement> specs)
        {
            string key = sample.IllumObs + "/" + sample.CalSpaceType + "/" + sample.MeasurementCondition;
            string id;
            if (!specIds.TryGetValue(key, out id))
            {
                id = "CS" + (specs.Count + 1);
                specIds[key] = id;
                string calibration = sample.CalSpaceType == ECalSpaceType.UNKNOWN ? null : sample.CalSpaceType.ToString();
                string condition = CxfXml.MeasurementConditionName(sample.MeasurementCondition);
                specs.Add(new XElement(Ns + "ColorSpecification", new XAttribute("Id", id),
                    TristimulusSpec(sample.IllumObs),
                    new XElement(Ns + "MeasurementSpec",
                        calibration == null ? null : new XElement(Ns + "CalibrationStandard", calibration),
                        condition == null ? null : new XElement(Ns + "Device", new XElement(Ns + "DeviceIllumination", condition)))));
            }
            return id;
        }

        private static XElement TristimulusSpec(EIllumObs illumObs)
        {
            switch (illumObs)
            {
                case EIllumObs.D50_2:
                    return new XElement(Ns + "TristimulusSpec", new XElement(Ns + "Illuminant", "D50"), new XElement(Ns + "Observer", "2_Degree"));
                case EIllumObs.D65_10:
                    return new XElement(Ns + "TristimulusSpec", new XElement(Ns + "Illuminant", "D65"), new XElement(Ns + "Observer", "10_Degree"));
                default:
                    return null;
            }
        }
    }
}

namespace ATSIICore
{
    public static class ATSIIUtility
    {
        /// <summary>Maps an illuminant ("D50", "D65") and an observer in degrees ("2", "10") to EIllumObs.</summary>
        public static EIllumObs GetIllumObs(string illum, string obs)
        {
            switch (illum + "/" + obs)
            {
                case "D50/2":
                    return EIllumObs.D50_2Deg;
                case "D65/10":
                    return EIllumObs.D65_10;
                default:
                    throw new ApplicationException("Unknown illuminant or observer.");
            }
        }
    }
}
