/*
 * Holds the settings for exporting traced data: file name, output format, which data to export,
 * step type, subsample range, step size and point count. The parameterless constructor fills fixed
 * defaults, while the XmlNode constructor rebuilds the settings from child elements and throws
 * DocumentParseException for bad values. Save writes those same element names under an
 * export-settings element, so a saved block can be read back through the XmlNode constructor.
 * Callers change the settings through the properties, and Separator turns the chosen format into a
 * field delimiter.
 */
using System;
using System.Xml;
using MeldeNex;
using Obvolin.Tracing.Axis;
using Obvolin.Exceptions;
using System.Globalization;

namespace Obvolin
{
    public class ExportInfo
    {
        public enum EFormat
        {
            CSV,
            Tab,
            XML
        }
        public enum EDataToExport
        {
            All,
            Subsample,
            BezierControlPoints
        }
        public enum EStepType
        {
            Steps,
            Points
        }

        private string m_strFilename;
        private EFormat m_ExportFormat;
        private EDataToExport m_DataToExport;
        private EStepType m_StepType;
        private MeldeNex.Form.EditControls.TextDouble m_From, m_To, m_SubsampleStepSize;
        private int m_nSubsamplePoints;

        /// <summary>
        /// Defaults for a new export: tab-separated, all data, Points step type, subsample range 0
        /// to 100 with step 10 and 100 points. The file name is left unset.
        /// </summary>
        public ExportInfo()
        {
            m_ExportFormat = EFormat.Tab;
            m_DataToExport = EDataToExport.All;
            m_StepType = EStepType.Points;
            m_From = new MeldeNex.Form.EditControls.TextDouble("0", 0);
            m_To = new MeldeNex.Form.EditControls.TextDouble("100", 100);
            m_SubsampleStepSize = new MeldeNex.Form.EditControls.TextDouble("10", 10);
            m_nSubsamplePoints = 100;
        }
        public ExportInfo(System.Xml.XmlNode xnExport)
        {
            string strSetting;
            XmlNode xnSetting;

            // The format and filename elements have no fallback, so both must be present.
            // Enum.Parse ignores case here, and an unknown format name raises ArgumentException
            // instead of DocumentParseException.
            xnSetting = xnExport.SelectSingleNode("format");
            strSetting = xnSetting.InnerText;
            m_ExportFormat = (EFormat)Enum.Parse(typeof(EFormat), strSetting, true);

            xnSetting = xnExport.SelectSingleNode("filename");
            m_strFilename = xnSetting.InnerText;

            xnSetting = xnExport.SelectSingleNode("data-to-export");
            // When this element is absent the field keeps its zero value, All.
            if (xnSetting != null)
            {
                try
                {
                    m_DataToExport = (EDataToExport)Enum.Parse(typeof(EDataToExport), xnSetting.InnerText, true);
                }
                catch (ArgumentException)
                {
                    throw new DocumentParseException("Export settings", "Invalid value in data to export");
                }
            }

            xnSetting = xnExport.SelectSingleNode("step-type");
            // Any text other than "Points" (in any case) gives Steps. When the element is absent
            // the field keeps its zero value, Steps, not the Points chosen by the parameterless
            // constructor.
            if (xnSetting != null)
            {
                m_StepType = (string.Compare(xnSetting.InnerText, EStepType.Points.ToString(), true) == 0) ? EStepType.Points : EStepType.Steps;
            }

            xnSetting = xnExport.SelectSingleNode("subsample-from");
            MeldeNex.Form.EditControls.TextDouble txt;
            // The three subsample numbers are required. They are parsed with the current culture
            // and the axis number style, so a missing or unparsable value stops the load.
            if (xnSetting != null && MeldeNex.Form.EditControls.TextDouble.TryParse(xnSetting.InnerText, AxisProperties.AxisNumberStyle, CultureInfo.CurrentCulture, out txt))
            {
                m_From = txt;
            }
            else
            {
                throw new DocumentParseException("Export settings", "subsample from limit is invalid");
            }
            xnSetting = xnExport.SelectSingleNode("subsample-to");
            if (xnSetting != null && MeldeNex.Form.EditControls.TextDouble.TryParse(xnSetting.InnerText, AxisProperties.AxisNumberStyle, CultureInfo.CurrentCulture, out txt))
            {
                m_To = txt;
            }
            else
            {
                throw new DocumentParseException("Export settings", "subsample to limit is invalid");
            }
            xnSetting = xnExport.SelectSingleNode("subsample-step-size");
            if (xnSetting != null && MeldeNex.Form.EditControls.TextDouble.TryParse(xnSetting.InnerText, AxisProperties.AxisNumberStyle, CultureInfo.CurrentCulture, out txt))
            {
                m_SubsampleStepSize = txt;
            }
            else
            {
                throw new DocumentParseException("Export settings", "subsample step size is invalid");
            }

            xnSetting = xnExport.SelectSingleNode("subsample-points");
            if (xnSetting != null)
            {
                int n;
                // Out-of-range counts are clamped rather than rejected. For example, "1" becomes 2
                // and "50000" becomes 10000, while non-integer text throws.
                if (int.TryParse(xnSetting.InnerText, out n))
                    m_nSubsamplePoints = Math.Max(2, Math.Min(10000, n));
                else
                    throw new DocumentParseException("Export settings", "subsample number of points");
            }
            else
                m_nSubsamplePoints = 100;
        }

        public EFormat Format
        {
            get { return m_ExportFormat; }
            set { m_ExportFormat = value; }
        }
        /// <summary>
        /// The delimiter to put between fields: a comma for CSV and a tab for Tab. XML gets an
        /// empty string because it has no field separator.
        /// </summary>
        public string Separator
        {
            get
            {
                switch (m_ExportFormat)
                {
                    case EFormat.CSV:
                        return ",";

                    case EFormat.Tab:
                        return "\t";

                    default:
                        return "";
                }
            }
        }
        public string Filename
        {
            get { return m_strFilename; }
            set { m_strFilename = value; }
        }

        /// <summary>
        /// The element names and their enum spellings match what the XmlNode constructor reads. The
        /// subsample values are written as their Text, which is the form TryParse reads back.
        /// </summary>
        public void Save(XmlTextWriter xmlDoc)
        {
            xmlDoc.WriteStartElement("export-settings");
            xmlDoc.WriteStartElement("format");
            xmlDoc.WriteString(m_ExportFormat.ToString());
            xmlDoc.WriteEndElement();

            xmlDoc.WriteStartElement("filename");
            xmlDoc.WriteString(m_strFilename);
            xmlDoc.WriteEndElement();

            xmlDoc.WriteElementString("data-to-export", m_DataToExport.ToString());
            xmlDoc.WriteElementString("step-type", m_StepType.ToString());
            xmlDoc.WriteElementString("subsample-from", m_From.Text);
            xmlDoc.WriteElementString("subsample-to", m_To.Text);
            xmlDoc.WriteElementString("subsample-step-size", m_SubsampleStepSize.Text);
            xmlDoc.WriteElementString("subsample-points", m_nSubsamplePoints.ToString());

            xmlDoc.WriteEndElement();
        }

        public EDataToExport DataToExport
        {
            get { return m_DataToExport; }
            set { m_DataToExport = value; }
        }
        public EStepType StepType
        {
            get { return m_StepType; }
            set { m_StepType = value; }
        }
        public MeldeNex.Form.EditControls.TextDouble SubsampleFrom
        {
            get { return m_From; }
            set { m_From = value; }
        }
        public MeldeNex.Form.EditControls.TextDouble SubsampleTo
        {
            get { return m_To; }
            set { m_To = value; }
        }
        public MeldeNex.Form.EditControls.TextDouble SubsampleStepSize
        {
            get { return m_SubsampleStepSize; }
            set { m_SubsampleStepSize = value; }
        }
        /// <summary>
        /// Unlike loading from XML, the setter does not clamp the value to 2..10000.
        /// </summary>
        public int SubsamplePoints
        {
            get { return m_nSubsamplePoints; }
            set { m_nSubsamplePoints = value; }
        }

    }
}
