// Stand-in for the maker's target library file (.ttl) reader and writer (ATSIICore.Data). The maker's own .ttl
// layout is not public, so this is a stand-in format of this program, plain XML:
//   <TargetLibrary>
//     <Target kind="TargetInk|TargetPaper|TargetOverprint|Target3ColorOverprint|TargetGrayBalance|Target">
//       <Color name group patchType densityResponse standardType tints>       (the target colour)
//         <ColorData illumObs densityStatus calibrationStandard colorimetric densitometric>
//           <Reflectances>31 percent values, 400..700 nm</Reflectances>   (each of the three only when present)
//           <Lab L a b/>  <Densities v c m y/>
//         </ColorData>
//         <Color .../>                                                        (Color1..3 it is made of, in order)
//       </Color>
//       <TarTol color attribute tint condition action control target/>   (color: index in GetTargetColors(); tint -1: solid)
//     </Target>
//   </TargetLibrary>
// Enum values are written by name, numbers with '.' as decimal separator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using AlraLio.ColorEnumerations;
using AlraLio.ColorEnumerations.ColorStructs;
using AlraLio.ColorMath;
using ATSIICore.TargetTolerance;
using ATSIICore.Targets;
using ColorBar;

namespace ATSIICore.Data
{
    public class TtlTargetSerializer : ITargetSerializer<Target[], ATSIICore.LegacyImport.Target[]>
    {
        private static readonly EAttributeType[] Attributes = Enum.GetValues(typeof(EAttributeType)).Cast<EAttributeType>().Distinct().ToArray();

        private static readonly DeviceMeasurementCondition[] Conditions =
            Enum.GetValues(typeof(DeviceMeasurementCondition)).Cast<DeviceMeasurementCondition>().Distinct().ToArray();

        /// <summary>The file's targets, or null when it holds none.</summary>
        public Target[] Deserialize(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            if (root == null || root.Name != "TargetLibrary")
            {
                throw new ApplicationException("Not a target library file: " + fileName);
            }
            Target[] targets = root.Elements("Target").Select(ReadTarget).ToArray();
            return targets.Length == 0 ? null : targets;
        }

        public void Serialize(Target[] objectToSerialize, string fileName)
        {
            new XDocument(
                new XComment(" Target library (.ttl): the stand-in XML format of this program. "),
                new XElement("TargetLibrary", objectToSerialize.Select(WriteTarget))).Save(fileName);
        }

        internal static XElement WriteTarget(Target target)
        {
            List<TargetColor> colors = target.GetTargetColors().ToList();
            var element = new XElement("Target", new XAttribute("kind", target.GetType().Name), WriteColor(target.TargetColor));
            for (int i = 0; i < colors.Count; i++)
            {
                foreach (var attribute in Attributes)
                {
                    foreach (var condition in Conditions)
                    {
                        element.Add(WriteTarTol(i, attribute, -1, target.GetTarTolData(colors[i], attribute, condition)));
                    }
                }
            }
            var ink = target as TargetInk;
            foreach (int tint in ink == null ? new int[0] : ink.TintPercentages)
            {
                foreach (var attribute in Attributes)
                {
                    foreach (var condition in Conditions)
                    {
                        element.Add(WriteTarTol(0, attribute, tint, ink.GetTintTarTol(tint, attribute, condition)));
                    }
                }
            }
            return element;
        }

        internal static Target ReadTarget(XElement element)
        {
            var groups = new Dictionary<string, TemplateColorGroup>();
            TargetColor color = ReadColor(element.Element("Color"), groups);
            Target target = CreateTarget((string)element.Attribute("kind"), color);
            List<TargetColor> colors = target.GetTargetColors().ToList();
            foreach (XElement tarTol in element.Elements("TarTol"))
            {
                var attribute = ParseEnum<EAttributeType>(tarTol, "attribute");
                var condition = ParseEnum<DeviceMeasurementCondition>(tarTol, "condition");
                var data = new TarTolData(Number(tarTol, "action"), Number(tarTol, "control"), Number(tarTol, "target"), condition);
                int tint = (int)tarTol.Attribute("tint");
                if (tint < 0)
                {
                    target.SetTarTolData(colors[(int)tarTol.Attribute("color")], attribute, condition, data);
                }
                else
                {
                    ((TargetInk)target).SetTintTarTol(tint, attribute, condition, data);
                }
            }
            return target;
        }

        /// <summary>Renames the stored target's own colour (the colours it is made of keep their names).</summary>
        internal static void RenameColor(XElement target, string newName)
        {
            target.Element("Color").SetAttributeValue("name", newName);
        }

        /// <summary>Moves every colour of the stored target that is in the group to the renamed group.</summary>
        internal static void RenameGroup(XElement target, string group, string newGroup)
        {
            foreach (XElement color in target.Descendants("Color").Where(c => (string)c.Attribute("group") == group))
            {
                color.SetAttributeValue("group", newGroup);
            }
        }

        private static Target CreateTarget(string kind, TargetColor color)
        {
            switch (kind)
            {
                case "TargetInk":
                    return new TargetInk(color);
                case "TargetPaper":
                    return new TargetPaper(color);
                case "TargetOverprint":
                    return new TargetOverprint(color);
                case "Target3ColorOverprint":
                    return new Target3ColorOverprint(color);
                case "TargetGrayBalance":
                    return new TargetGrayBalance(color);
                case "Target":
                    return new Target(color);
                default:
                    throw new ApplicationException("Unknown target kind in the target library file: " + kind);
            }
        }

        private static XElement WriteTarTol(int color, EAttributeType attribute, int tint, TarTolData data)
        {
            return data == null
                ? null
                : new XElement("TarTol", new XAttribute("color", color), new XAttribute("attribute", attribute), new XAttribute("tint", tint),
                    new XAttribute("condition", data.MeasurementCondition), Attr("action", data.ActionTolerance),
                    Attr("control", data.ControlTolerance), Attr("target", data.Target));
        }

        private static XElement WriteColor(TargetColor color)
        {
            return new XElement("Color",
                new XAttribute("name", color.ColorName), new XAttribute("group", color.ColorGroupName ?? string.Empty),
                new XAttribute("patchType", color.ColorType), new XAttribute("densityResponse", color.DensityResponse),
                new XAttribute("standardType", color.StandardType), new XAttribute("tints", string.Join(" ", color.TintPercents)),
                color.ColorDataList.Select(WriteColorData),
                new[] { color.Color1, color.Color2, color.Color3 }.Where(c => c != null).Select(WriteColor));
        }

        private static TargetColor ReadColor(XElement element, Dictionary<string, TemplateColorGroup> groups)
        {
            string groupName = (string)element.Attribute("group");
            TemplateColorGroup group;
            if (!groups.TryGetValue(groupName, out group))
            {
                group = groups[groupName] = new TemplateColorGroup { Name = groupName };
            }
            int[] tints = ((string)element.Attribute("tints")).Split(' ').Select(int.Parse).ToArray();
            List<TargetColor> components = element.Elements("Color").Select(c => ReadColor(c, groups)).ToList();
            var color = new TargetColor(element.Elements("ColorData").Select(ReadColorData).ToList(),
                components.ElementAtOrDefault(0), components.ElementAtOrDefault(1), components.ElementAtOrDefault(2),
                group, (string)element.Attribute("name"), ParseEnum<EPatchType>(element, "patchType"),
                ParseEnum<EDensityResponse>(element, "densityResponse"), tints[0], tints[1], tints[2]);
            color.StandardType = ParseEnum<EStandardType>(element, "standardType");
            return color;
        }

        private static XElement WriteColorData(ColorData data)
        {
            CIELABCOORD? lab = data.IsLabAvailable() ? data.GetLab() : (CIELABCOORD?)null;
            StatusDensities densities = data.GetDensities();
            return new XElement("ColorData",
                new XAttribute("illumObs", data.GetIllumObs()), new XAttribute("densityStatus", data.GetDensityStatus()),
                new XAttribute("calibrationStandard", data.GetCalibrationSpaceType()),
                new XAttribute("colorimetric", data.ColorimetricMeasurementCondition),
                new XAttribute("densitometric", data.DensitometricMeasurementCondition),
                data.IsReflsAvailable()
                    ? new XElement("Reflectances", string.Join(" ", data.GetRefls().Select(r => r.ToString("R", CultureInfo.InvariantCulture))))
                    : null,
                lab.HasValue ? new XElement("Lab", Attr("L", lab.Value.L), Attr("a", lab.Value.a), Attr("b", lab.Value.b)) : null,
                densities != null
                    ? new XElement("Densities", Attr("v", densities.v), Attr("c", densities.c), Attr("m", densities.m), Attr("y", densities.y))
                    : null);
        }

        private static ColorData ReadColorData(XElement element)
        {
            XElement refls = element.Element("Reflectances");
            XElement lab = element.Element("Lab");
            XElement densities = element.Element("Densities");
            return new ColorData(
                refls?.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => double.Parse(r, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray(),
                lab == null ? (CIELABCOORD?)null : new CIELABCOORD(Number(lab, "L"), Number(lab, "a"), Number(lab, "b")),
                densities == null ? null : new StatusDensities(Number(densities, "v"), Number(densities, "c"), Number(densities, "m"), Number(densities, "y")),
                ParseEnum<EIllumObs>(element, "illumObs"), ParseEnum<EDensityStatus>(element, "densityStatus"),
                ParseEnum<ECalSpaceType>(element, "calibrationStandard"), ParseEnum<DeviceMeasurementCondition>(element, "colorimetric"),
                ParseEnum<DeviceMeasurementCondition>(element, "densitometric"));
        }

        private static XAttribute Attr(string name, double value)
        {
            return new XAttribute(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        private static double Number(XElement element, string name)
        {
            return double.Parse((string)element.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static T ParseEnum<T>(XElement element, string name)
        {
            return (T)Enum.Parse(typeof(T), (string)element.Attribute(name));
        }
    }
}
