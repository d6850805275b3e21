// Stand-in for the maker's generated CxF3 object model (com.colorexchangeformat.v3, with size_X()/get_X(i)
// accessors). loadFile reads a CxF3 file (namespace http://colorexchangeformat.com/CxF3-core) with
// System.Xml.Linq; only these parts of the public CxF3 layout are read:
//   CxF/FileInformation/{Creator, Description, Tag@Name@Value}
//   CxF/Resources/ObjectCollection/Object@Name with
//     ColorValues/{ReflectanceSpectrum@Name@ColorSpecification (space-separated fractions),
//                  ColorCIELab@ColorSpecification/{L,A,B}, ColorDensity/Density}
//     and TagCollection@Name/Tag@Name@Value
//   CxF/Resources/ColorSpecificationCollection/ColorSpecification@Id with TristimulusSpec/{Illuminant,Observer}
//     and MeasurementSpec/{CalibrationStandard, Device/DeviceIllumination}
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace com.colorexchangeformat.v3
{
    public enum elmx_error { ELMX_NO_ERROR, ELMX_FILE_NOT_FOUND, ELMX_XML_ERROR, ELMX_NOT_CXF3 }

    public class CxF
    {
        public static readonly XNamespace Ns = "http://colorexchangeformat.com/CxF3-core";

        public FileInformation FileInformation { get; private set; }
        public Resources Resources { get; private set; }

        /// <summary>Reads the file; on an error the previous content stays.</summary>
        public elmx_error loadFile(string fileName)
        {
            XElement root;
            try
            {
                root = XDocument.Load(fileName).Root;
            }
            catch (IOException)
            {
                return elmx_error.ELMX_FILE_NOT_FOUND;
            }
            catch (XmlException)
            {
                return elmx_error.ELMX_XML_ERROR;
            }
            if (root.Name != Ns + "CxF")
            {
                return elmx_error.ELMX_NOT_CXF3;
            }
            FileInformation = new FileInformation(root.Element(Ns + "FileInformation"));
            Resources = new Resources(root.Element(Ns + "Resources"));
            return elmx_error.ELMX_NO_ERROR;
        }

        internal static IEnumerable<XElement> Children(XElement e, string name)
        {
            return e == null ? Enumerable.Empty<XElement>() : e.Elements(Ns + name);
        }

        internal static string Text(XElement e, string name)
        {
            return (string)e?.Element(Ns + name);
        }
    }

    public class Tag
    {
        internal Tag(XElement e)
        {
            Name = (string)e.Attribute("Name");
            Value = (string)e.Attribute("Value");
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public class FileInformation
    {
        private readonly List<Tag> _tags;

        internal FileInformation(XElement e)
        {
            Creator = CxF.Text(e, "Creator");
            Description = CxF.Text(e, "Description");
            _tags = CxF.Children(e, "Tag").Select(t => new Tag(t)).ToList();
        }

        public string Creator { get; private set; }
        public string Description { get; private set; }
        public uint size_Tag() { return (uint)_tags.Count; }
        public Tag get_Tag(uint i) { return _tags[(int)i]; }
    }

    public class Resources
    {
        internal Resources(XElement e)
        {
            ObjectCollection = new ObjectCollection(e?.Element(CxF.Ns + "ObjectCollection"));
            ColorSpecificationCollection = new ColorSpecificationCollection(e?.Element(CxF.Ns + "ColorSpecificationCollection"));
        }

        public ObjectCollection ObjectCollection { get; private set; }
        public ColorSpecificationCollection ColorSpecificationCollection { get; private set; }
    }

    public class ObjectCollection
    {
        private readonly List<Object> _objects;

        internal ObjectCollection(XElement e)
        {
            _objects = CxF.Children(e, "Object").Select(o => new Object(o)).ToList();
        }

        public uint size_Object() { return (uint)_objects.Count; }
        public Object get_Object(uint i) { return _objects[(int)i]; }
    }

    public class Object
    {
        private readonly List<TagCollection> _tagCollections;

        internal Object(XElement e)
        {
            Name = (string)e.Attribute("Name");
            XElement values = e.Element(CxF.Ns + "ColorValues");
            ColorValues = values == null ? null : new ColorValues(values);
            _tagCollections = CxF.Children(e, "TagCollection").Select(t => new TagCollection(t)).ToList();
        }

        public string Name { get; private set; }
        public ColorValues ColorValues { get; private set; }
        public uint size_TagCollection() { return (uint)_tagCollections.Count; }
        public TagCollection get_TagCollection(uint i) { return _tagCollections[(int)i]; }
    }

    public class TagCollection
    {
        private readonly List<Tag> _tags;

        internal TagCollection(XElement e)
        {
            Name = (string)e.Attribute("Name");
            _tags = CxF.Children(e, "Tag").Select(t => new Tag(t)).ToList();
        }

        public string Name { get; private set; }
        public uint size_Tag() { return (uint)_tags.Count; }
        public Tag get_Tag(uint i) { return _tags[(int)i]; }
    }

    /// <summary>The colour values of an object, in file order; element kinds not modelled here are left out.</summary>
    public class ColorValues
    {
        private readonly List<inner_ColorValues> _values;

        internal ColorValues(XElement e)
        {
            _values = e.Elements().Select(v => inner_ColorValues.Read(v)).Where(v => v != null).ToList();
        }

        public uint size_inner_ColorValues() { return (uint)_values.Count; }
        public inner_ColorValues get_inner_ColorValues(uint i) { return _values[(int)i]; }
    }

    /// <summary>One colour value: exactly one of the three members is set, as getchosen() tells.</summary>
    public class inner_ColorValues
    {
        public enum elmx_chosen { ReflectanceSpectrum, ColorCIELab, ColorDensity }

        private elmx_chosen _chosen;

        public ReflectanceSpectrum ReflectanceSpectrum { get; private set; }
        public ColorCIELab ColorCIELab { get; private set; }
        public ColorDensity ColorDensity { get; private set; }

        public elmx_chosen getchosen() { return _chosen; }

        internal static inner_ColorValues Read(XElement e)
        {
            if (e.Name == CxF.Ns + "ReflectanceSpectrum")
            {
                return new inner_ColorValues { _chosen = elmx_chosen.ReflectanceSpectrum, ReflectanceSpectrum = new ReflectanceSpectrum(e) };
            }
            if (e.Name == CxF.Ns + "ColorCIELab")
            {
                return new inner_ColorValues { _chosen = elmx_chosen.ColorCIELab, ColorCIELab = new ColorCIELab(e) };
            }
            if (e.Name == CxF.Ns + "ColorDensity")
            {
                return new inner_ColorValues { _chosen = elmx_chosen.ColorDensity, ColorDensity = new ColorDensity(e) };
            }
            return null;
        }
    }

    public class ReflectanceSpectrum
    {
        private readonly double[] _values;

        internal ReflectanceSpectrum(XElement e)
        {
            Name = (string)e.Attribute("Name");
            ColorSpecification = (string)e.Attribute("ColorSpecification");
            _values = e.Value.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries).Select(XmlConvert.ToDouble).ToArray();
        }

        public string Name { get; private set; }
        public string ColorSpecification { get; private set; }
        public uint size_ReflectanceSpectrum() { return (uint)_values.Length; }

        /// <summary>The i-th value as a fraction (0..1).</summary>
        public double get_ReflectanceSpectrum(uint i) { return _values[i]; }
    }

    public class ColorCIELab
    {
        internal ColorCIELab(XElement e)
        {
            ColorSpecification = (string)e.Attribute("ColorSpecification");
            L = (double)e.Element(CxF.Ns + "L");
            A = (double)e.Element(CxF.Ns + "A");
            B = (double)e.Element(CxF.Ns + "B");
        }

        public string ColorSpecification { get; private set; }
        public double L { get; private set; }
        public double A { get; private set; }
        public double B { get; private set; }
    }

    public class ColorDensity
    {
        internal ColorDensity(XElement e)
        {
            Density = (double)e.Element(CxF.Ns + "Density");
        }

        public double Density { get; private set; }
    }

    public class ColorSpecificationCollection
    {
        private readonly List<ColorSpecification> _specs;

        internal ColorSpecificationCollection(XElement e)
        {
            _specs = CxF.Children(e, "ColorSpecification").Select(s => new ColorSpecification(s)).ToList();
        }

        public uint size_ColorSpecification() { return (uint)_specs.Count; }
        public ColorSpecification get_ColorSpecification(uint i) { return _specs[(int)i]; }
    }

    public class ColorSpecification
    {
        internal ColorSpecification(XElement e)
        {
            Id = (string)e.Attribute("Id");
            XElement tristimulus = e.Element(CxF.Ns + "TristimulusSpec");
            TristimulusSpec = tristimulus == null ? null : new TristimulusSpec(tristimulus);
            MeasurementSpec = new MeasurementSpec(e.Element(CxF.Ns + "MeasurementSpec"));
        }

        public string Id { get; private set; }

        /// <summary>Null when the specification gives no illuminant and observer.</summary>
        public TristimulusSpec TristimulusSpec { get; private set; }
        public MeasurementSpec MeasurementSpec { get; private set; }
    }

    public class TristimulusSpec
    {
        internal TristimulusSpec(XElement e)
        {
            Illuminant = CxF.Text(e, "Illuminant");
            Observer = CxF.Text(e, "Observer");
        }

        /// <summary>For example "D50".</summary>
        public string Illuminant { get; private set; }

        /// <summary>"2_Degree" or "10_Degree".</summary>
        public string Observer { get; private set; }
    }

    public class MeasurementSpec
    {
        internal MeasurementSpec(XElement e)
        {
            CalibrationStandard = CxF.Text(e, "CalibrationStandard");
            DeviceIllumination = CxF.Text(e?.Element(CxF.Ns + "Device"), "DeviceIllumination");
        }

        public string CalibrationStandard { get; private set; }

        /// <summary>The measurement condition, "M0", "M1" or "M3" (Device/DeviceIllumination); null when absent.</summary>
        public string DeviceIllumination { get; private set; }
    }
}
