using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using Obvolin.Exceptions;
using Obvolin.Parsing;

namespace Obvolin.Tracing
{
	/// <summary>
	/// A traced data series: a name, a colour, the X (primary) and Y (secondary) axes its image
	/// points are read against, and how it shows. The kinds of series derive from it and hold the
	/// points themselves.
	/// </summary>
	public abstract class Series : IUIObject
	{
		public enum EVisibility { Visible, Transparent, Hidden }
		public enum ESelection { NotSelected, Selected }

		private static int s_nNextSeriesId = 1;
		private static readonly Color[] s_aclrPalette = new Color[] { Color.Red, Color.Blue, Color.Green,
			Color.DarkOrange, Color.Magenta, Color.DarkCyan, Color.Brown, Color.Purple };

		private string m_strTypeId;
		private string m_strName;
		private Color m_Colour;
		private Axis.Axis m_PrimaryAxis;
		private Axis.Axis m_SecondaryAxis;
		private EVisibility m_Visibility = EVisibility.Visible;
		private ESelection m_Selection = ESelection.NotSelected;
		private bool m_bExport = true;

		/// <summary>
		/// True when the points changed since the cached geometry was last rebuilt.
		/// </summary>
		protected bool m_bDirty = true;

		protected Series(string strTypeId, Axis.Axis X, Axis.Axis Y)
		{
			int nId = s_nNextSeriesId++;
			m_strTypeId = strTypeId;
			m_PrimaryAxis = X;
			m_SecondaryAxis = Y;
			m_Colour = s_aclrPalette[(nId - 1) % s_aclrPalette.Length];
			m_strName = ConstructNewName(nId);
		}

		/// <summary>
		/// Reads the common part of a saved series. A missing type-id means a Bezier curve, as
		/// documents written before there were other kinds of series have none.
		/// </summary>
		protected Series(XmlNode xnSeries, Axis.AxisManager Axes)
		{
			XmlNode xnTemp = xnSeries.SelectSingleNode("type-id");
			m_strTypeId = xnTemp == null ? SeriesFactory.Bezier : xnTemp.InnerText;
			if (string.Compare(m_strTypeId, SeriesFactory.Bezier, true) == 0)
				m_strTypeId = SeriesFactory.Bezier;
			else if (string.Compare(m_strTypeId, SeriesFactory.Scatter, true) == 0)
				m_strTypeId = SeriesFactory.Scatter;

			int nId = s_nNextSeriesId++;
			xnTemp = xnSeries.SelectSingleNode("name");
			m_strName = xnTemp != null ? xnTemp.InnerText : ConstructNewName(nId);

			m_Colour = s_aclrPalette[(nId - 1) % s_aclrPalette.Length];
			xnTemp = xnSeries.SelectSingleNode("colour");
			if (xnTemp != null)
			{
				try
				{
					m_Colour = Color.FromArgb(int.Parse(xnTemp.InnerText, System.Globalization.NumberStyles.HexNumber));
				}
				catch (FormatException)
				{
					m_Colour = Color.FromName(xnTemp.InnerText);
				}
			}

			xnTemp = xnSeries.SelectSingleNode("visibility");
			if (xnTemp != null)
			{
				try
				{
					m_Visibility = (EVisibility)Enum.Parse(typeof(EVisibility), xnTemp.InnerText, true);
				}
				catch (ArgumentException ex)
				{
					throw new DocumentParseException("Invalid series visibility", ex);
				}
			}

			xnTemp = xnSeries.SelectSingleNode("export");
			if (xnTemp != null)
			{
				try
				{
					m_bExport = XmlConvert.ToBoolean(xnTemp.InnerText);
				}
				catch (FormatException ex)
				{
					throw new DocumentParseException("Invalid series export flag", ex);
				}
			}

			m_PrimaryAxis = ReadAxis(xnSeries, "primary-axis", Axes, Axes.CurrentX);
			m_SecondaryAxis = ReadAxis(xnSeries, "secondary-axis", Axes, Axes.CurrentY);
			if (m_PrimaryAxis == null || m_SecondaryAxis == null)
				throw new DocumentParseException("Series", "the series has no axis");
		}

		private static Axis.Axis ReadAxis(XmlNode xnSeries, string strElement, Axis.AxisManager Axes, Axis.Axis Default)
		{
			XmlNode xnAxis = xnSeries.SelectSingleNode(strElement);
			if (xnAxis == null)
				return Default;
			Axis.Axis Found = Axes.FindAxisById(ParseUtilities.ParseInt(xnAxis.InnerText, strElement));
			if (Found == null)
				throw new DocumentParseException("Series", "unknown axis " + xnAxis.InnerText);
			return Found;
		}

		/// <summary>
		/// Writes the series as the element strElementName: the common part, then the points.
		/// </summary>
		public void Save(XmlTextWriter xmlDoc, string strElementName)
		{
			xmlDoc.WriteStartElement(strElementName);
			xmlDoc.WriteElementString("type-id", m_strTypeId);
			xmlDoc.WriteElementString("name", m_strName);
			xmlDoc.WriteElementString("colour", m_Colour.Name);
			xmlDoc.WriteElementString("visibility", m_Visibility.ToString());
			xmlDoc.WriteElementString("export", XmlConvert.ToString(m_bExport));
			xmlDoc.WriteElementString("primary-axis", XmlConvert.ToString(m_PrimaryAxis.Id));
			xmlDoc.WriteElementString("secondary-axis", XmlConvert.ToString(m_SecondaryAxis.Id));
			SaveCustomData(xmlDoc);
			xmlDoc.WriteEndElement();
		}

		protected abstract void SaveCustomData(XmlTextWriter xmlDoc);
		protected abstract string ConstructNewName(int nUniqueId);
		public abstract IBehaviour GetBehaviour();
		public abstract void Draw(Graphics dc, ImageMetrics Metrics, DisplayOptions Options, bool bDetail);
		/// <summary>
		/// All points as graph values, X read on the primary axis and Y on the secondary.
		/// </summary>
		public abstract PointF[] GetGraphData();
		/// <summary>
		/// The values to export, as ExportInfo asks for them: one array for each continuous run.
		/// </summary>
		public abstract List<PointF[]> GetGraphData(ExportInfo ei);
		/// <summary>
		/// The range of X values; false when there is no data.
		/// </summary>
		internal abstract bool CalculateRange(out float fXMin, out float fXMax);
		public abstract RectangleF GetParentBoundingRectangle();

		protected void MarkDirty()
		{
			m_bDirty = true;
		}

		public override string ToString()
		{
			return m_strName;
		}

		public string TypeId
		{
			get { return m_strTypeId; }
		}

		public string Name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		public Color Colour
		{
			get { return m_Colour; }
			set { m_Colour = value; }
		}

		public Axis.Axis PrimaryAxis
		{
			get { return m_PrimaryAxis; }
			set { m_PrimaryAxis = value; MarkDirty(); }
		}

		public Axis.Axis SecondaryAxis
		{
			get { return m_SecondaryAxis; }
			set { m_SecondaryAxis = value; MarkDirty(); }
		}

		public EVisibility Visibility
		{
			get { return m_Visibility; }
			set { m_Visibility = value; }
		}

		public ESelection Selection
		{
			get { return m_Selection; }
			set { m_Selection = value; }
		}

		public bool Export
		{
			get { return m_bExport; }
			set { m_bExport = value; }
		}
	}
}
