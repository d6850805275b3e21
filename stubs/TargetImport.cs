// Stand-in for the maker's target import support (ATSIICore, ATSIICore.Data, ATSIICore.Targets): the licence's
// feature switches, the rules for storing imported targets, the target file serializer interface, and the two
// questions asked while importing (an unknown calibration standard, and conversion to XRGA).
// Converting measured data from one calibration standard to another is instrument maths that is not rebuilt here:
// ImportTargetColorDataConverter.ConvertTargetToXRGA only marks the spectral data as XRGA.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AlraLio.ColorEnumerations;
using ATSIICore.Targets;

namespace ATSIICore
{
    /// <summary>The licensed features.</summary>
    public interface IConfigurationSettings
    {
        bool IsG7Enabled();

        bool IsISOEnabled();

        bool IsMIFEnabled();
    }

    /// <summary>The program's licence: it grants none of the licensed features.</summary>
    public class ConfigurationSettings : IConfigurationSettings
    {
        public bool IsG7Enabled()
        {
            return false;
        }

        public bool IsISOEnabled()
        {
            return false;
        }

        public bool IsMIFEnabled()
        {
            return false;
        }
    }
}

namespace ATSIICore.Data
{
    /// <summary>Reads and writes targets in a file (T1), through the file's own record type (T2).</summary>
    public interface ITargetSerializer<T1, T2>
    {
        /// <summary>The targets in the file, or null when it holds none.</summary>
        T1 Deserialize(string fileName);

        void Serialize(T1 objectToSerialize, string fileName);
    }

    /// <summary>The rules for storing imported targets.</summary>
    public class TargetImportLogic
    {
        /// <summary>
        /// True for targets whose colour carries its own colour data (solids, paper); overprints and gray balances,
        /// made of other colours, are stored after them.
        /// </summary>
        public virtual bool IsTargetTypeSupported(Target target)
        {
            return target.TargetColor.ColorDataList.Count > 0;
        }

        /// <summary>Puts the target's colour into the named library.</summary>
        public virtual void SetLibraryNameOnTarget(Target target, string libraryName)
        {
            target.TargetColor.ColorGroupName = libraryName;
        }
    }
}

namespace ATSIICore.Targets
{
    /// <summary>Asks for the calibration standard of a colour whose standard is not known.</summary>
    public interface IPromptForUnknownCalStandard
    {
        /// <summary>Forgets any answer kept for the rest of an import.</summary>
        void Initialize();

        /// <summary>The chosen calibration standard, or UNKNOWN when the user cancels.</summary>
        ECalSpaceType PromptForColor(string colorName);
    }

    /// <summary>Finds and converts imported targets whose spectral data are not on the XRGA calibration standard.</summary>
    public interface IImportTargetColorDataConverter
    {
        /// <summary>Forgets any answer kept for the rest of an import.</summary>
        void Initialize();

        bool DoesTargetNeedCalStandardTypeConversion(Target target);

        /// <summary>Yes to convert, No to keep the data as they are, Cancel to skip the target.</summary>
        DialogResult PromptForCalStandardTypeConversion(Target target);

        void ConvertTargetToXRGA(Target target);
    }

    /// <summary>A small dialog listing the calibration standards; its answer can be kept for the rest of the import.</summary>
    public class PromptForUnknownCalStandard : IPromptForUnknownCalStandard
    {
        private ECalSpaceType? _keptAnswer;

        public void Initialize()
        {
            _keptAnswer = null;
        }

        public ECalSpaceType PromptForColor(string colorName)
        {
            if (_keptAnswer.HasValue)
            {
                return _keptAnswer.Value;
            }
            using (var form = new Form())
            {
                var label = new Label
                {
                    Text = "The calibration standard of [ " + colorName + " ] is not known. Which standard was it measured with?",
                    Location = new Point(12, 12), Size = new Size(360, 36)
                };
                var standards = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 52), Width = 200 };
                standards.Items.AddRange(Enum.GetValues(typeof(ECalSpaceType)).Cast<object>()
                    .Where(s => (ECalSpaceType)s != ECalSpaceType.UNKNOWN).ToArray());
                standards.SelectedIndex = 0;
                var keep = new CheckBox { Text = "Use this answer for the remaining colours", Location = new Point(12, 84), Width = 360 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(216, 116) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(297, 116) };
                form.Text = "Unknown Calibration Standard";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ClientSize = new Size(384, 150);
                form.Controls.AddRange(new Control[] { label, standards, keep, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return ECalSpaceType.UNKNOWN;
                }
                var answer = (ECalSpaceType)standards.SelectedItem;
                if (keep.Checked)
                {
                    _keptAnswer = answer;
                }
                return answer;
            }
        }
    }

    /// <summary>
    /// Spectral colour data on a calibration standard other than XRGA need conversion. The first Yes or No answer is
    /// kept for the rest of the import (the message says so); Cancel skips one target.
    /// </summary>
    public class ImportTargetColorDataConverter : IImportTargetColorDataConverter
    {
        private DialogResult? _keptAnswer;

        public void Initialize()
        {
            _keptAnswer = null;
        }

        public bool DoesTargetNeedCalStandardTypeConversion(Target target)
        {
            return SpectralData(target).Any(d => d.GetCalibrationSpaceType() != ECalSpaceType.XRGA);
        }

        public DialogResult PromptForCalStandardTypeConversion(Target target)
        {
            if (_keptAnswer.HasValue)
            {
                return _keptAnswer.Value;
            }
            DialogResult answer = MessageBox.Show(
                "The target [ " + target.TargetColor.ColorName + " ] was not measured on the XRGA calibration standard. " +
                "Convert it to XRGA?\n\nYes or No is used for the remaining targets of this import; Cancel skips this target.",
                "Calibration Standard", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (answer != DialogResult.Cancel)
            {
                _keptAnswer = answer;
            }
            return answer;
        }

        /// <summary>Marks the target's spectral data as XRGA (the data themselves are kept as measured).</summary>
        public void ConvertTargetToXRGA(Target target)
        {
            foreach (ColorData data in SpectralData(target))
            {
                data.SetCalibrationSpaceType(ECalSpaceType.XRGA);
            }
        }

        private static IEnumerable<ColorData> SpectralData(Target target)
        {
            return target.GetTargetColors().SelectMany(c => c.ColorDataList).Where(d => d.IsReflsAvailable()).ToList();
        }
    }
}
