// Stand-in for the maker's CxF library (AlraLio.Utility.Cxf): the sample and palette values every CxF reader and
// writer hands over, and the CxF1 parser. Layout read (the plain form chosen here for CxF1; nothing else is read):
//   <CxF xmlns="http://colorexchangeformat.com/CxF">
//     <SampleSet>                                   one per NextSampleSet() call, in file order
//       <Sample Name="Orange" Illuminant="D50" Observer="2" CalibrationStandard="XRGA" MeasurementCondition="M1">
//         <ReflectanceSpectrum>31 space-separated fractions, 400..700 nm by 10 nm</ReflectanceSpectrum>
//         or <ColorCIELab><L>60</L><A>55</A><B>70</B></ColorCIELab>
//       </Sample>
//     </SampleSet>
//   </CxF>
// The CxF2 layout (Cxf2.cs) uses the same Sample element. Missing attributes give eUnknown, UNKNOWN and NotAssigned.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AlraLio.ColorEnumerations;
using AlraLio.Utility.CxF3;
using ATSIICore;

namespace AlraLio.Utility.Cxf
{
    /// <summary>One measurement of a named colour: reflectances in percent, or Lab.</summary>
    public class CxfSample
    {
        public CxfSample(string name, double[] refls, ECalSpaceType calSpaceType, EIllumObs illumObs, DeviceMeasurementCondition measurementCondition)
        {
            SampleName = name;
            ReflValues = refls;
            CalSpaceType = calSpaceType;
            IllumObs = illumObs;
            MeasurementCondition = measurementCondition;
        }

        public CxfSample(string name, double labL, double labA, double labB, ECalSpaceType calSpaceType, EIllumObs illumObs, DeviceMeasurementCondition measurementCondition)
            : this(name, null, calSpaceType, illumObs, measurementCondition)
        {
            HasLabValues = true;
            LabL = labL;
            LabA = labA;
            LabB = labB;
        }

        public string SampleName { get; }
        public bool HasReflValues { get { return ReflValues != null; } }
        public double[] ReflValues { get; }
        public bool HasLabValues { get; }
        public double LabL { get; }
        public double LabA { get; }
        public double LabB { get; }
        public EIllumObs IllumObs { get; }
        public ECalSpaceType CalSpaceType { get; }
        public DeviceMeasurementCondition MeasurementCondition { get; }
    }

    public class CxfPalette
    {
        public CxfPalette(string name, CxfSample[] samples)
        {
            PaletteName = name;
            Samples = samples;
        }

        public string PaletteName { get; }
        public CxfSample[] Samples { get; }
    }

    /// <summary>Reads a CxF1 file's sample sets; a file in another layout has none.</summary>
    public class CxfParser
    {
        public static readonly XNamespace Ns = "http://colorexchangeformat.com/CxF";

        private Queue<CxfSample[]> _sampleSets = new Queue<CxfSample[]>();

        public virtual void Load(string fileName)
        {
            _sampleSets = new Queue<CxfSample[]>(CxfXml.Children(CxfXml.LoadRoot(fileName, Ns), "SampleSet").Select(CxfXml.ReadSamples));
        }

        /// <summary>The next sample set, or null after the last.</summary>
        public virtual CxfSample[] NextSampleSet()
        {
            return _sampleSets.Count == 0 ? null : _sampleSets.Dequeue();
        }
    }

    /// <summary>Shared by the CxF1, CxF2 and CxF3 readers and writer.</summary>
    internal static class CxfXml
    {
        /// <summary>The root CxF element in the given namespace, or null when the file is not XML or not that layout.</summary>
        internal static XElement LoadRoot(string fileName, XNamespace ns)
        {
            try
            {
                XElement root = XDocument.Load(fileName).Root;
                return root.Name == ns + "CxF" ? root : null;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        internal static IEnumerable<XElement> Children(XElement e, string name)
        {
            return e == null ? Enumerable.Empty<XElement>() : e.Elements(e.Name.Namespace + name);
        }

        /// <summary>The samples of a SampleSet or Palette element; a Sample with neither values is left out.</summary>
        internal static CxfSample[] ReadSamples(XElement parent)
        {
            return Children(parent, "Sample").Select(ReadSample).Where(s => s != null).ToArray();
        }

        private static CxfSample ReadSample(XElement e)
        {
            XNamespace ns = e.Name.Namespace;
            string name = (string)e.Attribute("Name");
            string illuminant = (string)e.Attribute("Illuminant");
            EIllumObs illumObs = illuminant == null ? EIllumObs.eUnknown : ATSIIUtility.GetIllumObs(illuminant, (string)e.Attribute("Observer"));
            ECalSpaceType calSpace = Cxf3PaletteUtil.SetCalibrationStandardForCxfString((string)e.Attribute("CalibrationStandard"));
            DeviceMeasurementCondition mc = MeasurementCondition((string)e.Attribute("MeasurementCondition"));
            XElement spectrum = e.Element(ns + "ReflectanceSpectrum");
            XElement lab = e.Element(ns + "ColorCIELab");
            if (spectrum != null)
            {
                double[] refls = spectrum.Value.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries).Select(v => XmlConvert.ToDouble(v) * 100).ToArray();
                return new CxfSample(name, refls, calSpace, illumObs, mc);
            }
            if (lab != null)
            {
                return new CxfSample(name, (double)lab.Element(ns + "L"), (double)lab.Element(ns + "A"), (double)lab.Element(ns + "B"), calSpace, illumObs, mc);
            }
            return null;
        }

        /// <summary>"M0", "M1", "M3"; anything else (or none) is NotAssigned.</summary>
        internal static DeviceMeasurementCondition MeasurementCondition(string name)
        {
            switch (name)
            {
                case "M0":
                    return DeviceMeasurementCondition.M0;
                case "M1":
                    return DeviceMeasurementCondition.M1;
                case "M3":
                    return DeviceMeasurementCondition.M3;
                default:
                    return DeviceMeasurementCondition.NotAssigned;
            }
        }

        /// <summary>The inverse of MeasurementCondition; null for a condition without a name.</summary>
        internal static string MeasurementConditionName(DeviceMeasurementCondition mc)
        {
            switch (mc)
            {
                case DeviceMeasurementCondition.M0:
                    return "M0";
                case DeviceMeasurementCondition.M1:
                    return "M1";
                case DeviceMeasurementCondition.M3:
                    return "M3";
                default:
                    return null;
            }
        }
    }
}
