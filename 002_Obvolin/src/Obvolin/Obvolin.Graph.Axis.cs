/*
 * Holds one chart axis: a scaffold line from a min point to a max point in the image, plus an
 * AxisProperties object with the value limits, scale, colour and label, and maps image positions
 * to axis values. An axis is built from two points with an id from a shared static counter, or
 * read from an XML node, which raises that counter past the loaded id. Label changes on the
 * properties object are passed on as this axis's LabelChanged event.
 */
namespace Obvolin
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml;

	using MeldeNex.Form.EditControls;

	using Obvolin.Exceptions;

    /// <summary>
    /// Summary description for Axis.
    /// </summary>
    public class Axis
    {
		/// <summary>
		/// Used both as the length of the tick drawn across each end and as the margin
		/// VisualBoundingRectangle adds around each control point.
		/// </summary>
		public const float c_fTickLength = 5;			// length of tick mark
		#region EAxis enum
		public enum EAxis
		{
            Horizontal,
			Vertical,
			Radial,
		}

		#endregion

		#region EParts enum
		/// <summary>
		/// Stored in a HitResult by AxisBehaviour; AxisNode uses it to choose which point a drag
		/// moves.
		/// </summary>
		public enum EParts
		{
			MinKnownPoint,
			MaxKnownPoint,
			Line
		}
		#endregion

		#region Properties
		/// <summary>
		/// Shared by all axes; the point constructor takes ids from it, and the XML constructor
		/// raises it so later axes never reuse a loaded id.
		/// </summary>
		private static int s_nNextAxisId = 1;

		// element Id for SE
		private int m_nId;
		// Axis properties
		private AxisProperties m_AxisProperties;
		// type of axis
		private EAxis m_AxisType;
		// scaffolding
		private Line m_Scaffold;
		#endregion 

		#region public methods

		public Axis(EAxis AxisType, PointF pt1, PointF pt2)
		{
			m_Scaffold = new Line(pt1, pt2);
			m_AxisType = AxisType;
            m_nId = s_nNextAxisId++;
			m_AxisProperties = new AxisProperties();
			AttachPropertyEvents();
		}

		/// <summary>
		/// Elements are looked up by name, so their order in the file does not matter, but the
		/// order of reading does: the type comes before the label default and both limits come
		/// before the scale check.
		/// </summary>
		public Axis(XmlNode xnAxis)
		{
			try 
			{
				m_AxisProperties = new AxisProperties();
				AttachPropertyEvents();

				string	s;
				XmlNode	xnElement;

				#region type
				xnElement = xnAxis.Attributes.GetNamedItem("type");
				
				if (xnElement == null)
					throw new DocumentParseException("Axis", "missing type information");

				s = xnElement.Value;

				try
				{
					// Case-insensitive, so "vertical" parses; an unknown name throws
					// ArgumentException, which is reported as a parse error.
					m_AxisType = (EAxis)Enum.Parse(typeof(EAxis), s, true);
				} 
				catch (ArgumentException)
				{
					throw new DocumentParseException("Axis", "invalid axis type");
				}
				#endregion

				#region Id
				xnElement = xnAxis.SelectSingleNode("id");

				if (xnElement == null)
					throw new DocumentParseException("Axis", "missing id");

				m_nId = int.Parse(xnElement.InnerText);
				#endregion

				#region min/max values 
				xnElement = xnAxis.SelectSingleNode("min-value");

				TextDouble	value;
				// A missing or unparsable limit is an error; it is parsed with the current
				// culture.
				if (xnElement != null
					&& TextDouble.TryParse(xnElement.InnerText, AxisProperties.AxisNumberStyle, System.Globalization.CultureInfo.CurrentCulture, out value) == true)
				{
					m_AxisProperties.MinValue = value;
				} 
				else
				{
					throw new DocumentParseException("Axis", "minimum axis limit is invalid");
				}

				xnElement = xnAxis.SelectSingleNode("max-value");
				if (xnElement != null 
					&& TextDouble.TryParse(xnElement.InnerText, AxisProperties.AxisNumberStyle, System.Globalization.CultureInfo.CurrentCulture, out value) == true)
				{
					m_AxisProperties.MaxValue = value;
				} 
				else
				{
					throw new DocumentParseException("Axis", "maximum axis limit is invalid");
				}
				#endregion
			
				#region min/max points
				PointF	ptMin = new PointF(0, 0);
				xnElement = xnAxis.SelectSingleNode("min-point");

				if (xnElement == null)
					throw new DocumentParseException("Axis", "min-point missing");

				XmlNode a = xnElement.Attributes.GetNamedItem("x");
				if (a == null)
					throw new DocumentParseException("Axis", "min-point/x missing");
				ptMin.X = float.Parse(a.Value);

				a = xnElement.Attributes.GetNamedItem("y");
				if (a == null)
					throw new DocumentParseException("Axis", "min-point/y missing");
				ptMin.Y = float.Parse(a.Value);

				PointF	ptMax = new PointF(0, 0);
				xnElement = xnAxis.SelectSingleNode("max-point");
				
				if (xnElement == null)
					throw new DocumentParseException("Axis", "max-point missing");

				a = xnElement.Attributes.GetNamedItem("x");
				if (a == null)
					throw new DocumentParseException("Axis", "max-point/x missing");
				ptMax.X = float.Parse(a.Value);

				a = xnElement.Attributes.GetNamedItem("y");
				if (a == null)
					throw new DocumentParseException("Axis", "max-point/y missing");
				ptMax.Y = float.Parse(a.Value);
				#endregion

				#region scale
				xnElement = xnAxis.SelectSingleNode("scale-type");
				
				if (xnElement == null)
					throw new DocumentParseException("Axis", "scale-type missing");

				s = xnElement.InnerText;
				// Log scales need positive limits, so a limit at or below zero forces Linear
				// whatever the file says: "log" with limits 0 and 100 becomes linear. Names are
				// compared case-sensitively.
				if (0 == String.Compare(s, "linear") || (m_AxisProperties.MinValue.Value <= 0 || m_AxisProperties.MaxValue.Value <= 0))
					m_AxisProperties.Scale = AxisProperties.EScale.Linear;
				else if (0 == String.Compare (s, "log"))
					m_AxisProperties.Scale = AxisProperties.EScale.Log10;
				else if (0 == String.Compare (s, "loge"))
					m_AxisProperties.Scale = AxisProperties.EScale.LogE;
				else
					throw new DocumentParseException("Axis", "invalid axis scale");
				#endregion

				#region color
				// Colour is optional; its text is tried first as a hexadecimal ARGB integer and,
				// on a FormatException, as a colour name.
				xnElement = xnAxis.SelectSingleNode("colour");

				if (xnElement != null)
				{
					s = xnElement.InnerText;
					try
					{
						m_AxisProperties.Color = Color.FromArgb(int.Parse(s, System.Globalization.NumberStyles.HexNumber));
					} 
					catch (FormatException)
					{
						m_AxisProperties.Color = Color.FromName(s);
					}
				}
				#endregion

				#region label
				xnElement = xnAxis.SelectSingleNode("label");
				if (xnElement != null)
				{
					m_AxisProperties.Label = xnElement.InnerText;
				} 
				else
				{
					// Uses the type text, which is why the type is read first.
					m_AxisProperties.Label = TypeDescription;
				}
				#endregion

				// Min-point becomes the first control point; the id counter is then raised, so
				// loading id 7 while it is 3 moves it to 8.
				m_Scaffold = new Line(ptMin, ptMax);

				// we need to do this to make sure that nothing below the current one is issued
				s_nNextAxisId = Math.Max(s_nNextAxisId, m_nId + 1);
			}
			catch (NullReferenceException)
			{
				// A null dereference while walking the node, such as a node with no attributes,
				// becomes a parse error instead of escaping.
				throw new DocumentParseException("Axis", "axis information is not correct");
			}
		}

		/// <summary>
		/// Subscribes to the current properties object only, so it must run again whenever
		/// m_AxisProperties is replaced.
		/// </summary>
		private void AttachPropertyEvents()
		{
			m_AxisProperties.LabelChanged += new AxisProperties.LabelChangedDelegate(OnLabelChanged);
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised on label edits and when Properties is replaced; AxisCollection turns it into an
		/// ItemChanged notification.
		/// </summary>
		public delegate void LabelChangedDelegate(Axis sender);
		public event LabelChangedDelegate LabelChanged;

		private void NotifyLabelChanged()
		{
			if (LabelChanged != null)
				LabelChanged(this);
		}

		private void OnLabelChanged(AxisProperties p)
		{
			NotifyLabelChanged();
		}
		#endregion 

		#region Properties
		public string TypeDescription
		{
			get {
				switch (AxisType) 
				{
					case EAxis.Horizontal:
						return "abscissa (x) axis";
					case EAxis.Vertical:
						return "ordinate (y) axis";
					case EAxis.Radial:
						return "polar axis";
					default:
						return "unknown axis type";
				}
			}
		}

		public int Id
		{
			get { return m_nId; }
		}

		public Axis Self
		{
			get { return this; }
		}

		public AxisProperties Properties
		{
			get { return m_AxisProperties; }
			// Stores a new AxisProperties built from the value and reattaches the handler to it,
			// then always raises LabelChanged, since the label may differ.
			set
			{ 
				m_AxisProperties = new AxisProperties(value); 
				AttachPropertyEvents();
				NotifyLabelChanged();
			}
		}

		public string Description
		{
			get { return String.Format("{0} - {1}, {2}", m_AxisProperties.MinValue.Text, m_AxisProperties.MaxValue.Text,  m_AxisProperties.ScaleDescription); }		
		}

		public string Label
		{
			get { return m_AxisProperties.Label; }
			set { m_AxisProperties.Label = value; }
		}

		public Color Color
		{
			get { return m_AxisProperties.Color; }
			set { m_AxisProperties.Color = value; }
		}

		public PointF MinPoint 
		{
			get { return m_Scaffold.ControlPoint1; }
			set { m_Scaffold.ControlPoint1 = value; }
		}

		public PointF MaxPoint 
		{
			get { return m_Scaffold.ControlPoint2; }
			set { m_Scaffold.ControlPoint2 = value;}
		}

		public TextDouble MinValue
		{
			get { return m_AxisProperties.MinValue; }
			set { m_AxisProperties.MinValue = value; }
		}

		public TextDouble MaxValue
		{
			get { return m_AxisProperties.MaxValue; }
			set { m_AxisProperties.MaxValue = value; }
		}

		public EAxis AxisType
		{
			get { return m_AxisType; }
		}

		public AxisProperties.EScale Scale
		{
			get { return m_AxisProperties.Scale; }
			set { m_AxisProperties.Scale = value; }
		}

		public Line Scaffold
		{
			get { return m_Scaffold; }
		}

		/// <summary>
		/// Gets the bounding rectangle for the line, without taking into account any overhanging information 
		/// required to make selection easier or to accommodate tick lines, arrowheads, etc. As a result, the 
		/// dimensions of the bounding rectangle can be zero in one or more axes.
		/// </summary>
		public RectangleF BoundingRectangle
		{
			get { return m_Scaffold.BoundingRectangle; }
		}

		/// <summary>
		/// Get the bounding rectangel that takes into account any visual over-hang that may result from 
		/// increasing the size of the line to accomodate G.U.I.-related information. 
		/// </summary>
		public RectangleF VisualBoundingRectangle 
		{
			// An 11-unit square (2 × 5 + 1) is placed at each control point and shifted back by 5,
			// so a point at (10, 10) covers 5 to 16 each way; both are unioned with the scaffold
			// bounds to leave room for the end ticks.
			get 
			{
				RectangleF rcBounding;

				RectangleF rcVisual;

				rcVisual = new RectangleF(m_Scaffold.ControlPoint1, new SizeF(c_fTickLength * 2 + 1, c_fTickLength * 2 + 1));
				rcVisual.Offset(-c_fTickLength, -c_fTickLength);
				rcBounding = RectangleF.Union(m_Scaffold.BoundingRectangle, rcVisual);

				rcVisual = new RectangleF(m_Scaffold.ControlPoint2, new SizeF(c_fTickLength * 2 + 1, c_fTickLength * 2 + 1));
				rcVisual.Offset(-c_fTickLength, -c_fTickLength);
				rcBounding = RectangleF.Union(rcBounding, rcVisual);

				return rcBounding;
			}
		}

		public bool LogValid
		{
			get 
			{
				// The same positivity the XML reader requires before accepting a log scale.
				return m_AxisProperties.MinValue.Value > 0 && m_AxisProperties.MaxValue.Value > 0; 
			}
		}

		#endregion

		#region methods		

		public double PerpendicularDistance(PointF pt)
		{ 
			return m_Scaffold.PerpendicularDistance(pt); 
		}

		/// <summary>
		/// A line through ptValue, parallel to the other axis ax, meets this scaffold; the distance
		/// from MinPoint to that meeting point over the scaffold length gives a fraction t, mapped
		/// between MinValue and MaxValue by the scale.
		/// </summary>
		public float ProjectImageValue (Axis ax, PointF ptValue)
		{		
			// create a line perpendicular to this line, that passes through the point we want to project
			Line l = ax.m_Scaffold.CreateParallel(ptValue, 100.0);

			// create perpendicular line to that point on this line calculate the points' 
			// distance from the scaffold to get the fraction.

			PointF ptIntersect = m_Scaffold.Intersect(l);

			double dLength = m_Scaffold.CalculateLength();
			
			ParametricLine	line1 = new ParametricLine(m_Scaffold.ControlPoint2, m_Scaffold.ControlPoint1); 
			ParametricLine	line2 = new ParametricLine(ptIntersect, m_Scaffold.ControlPoint1);

			// Compares the MinPoint-to-MaxPoint direction with the MinPoint-to-intersection
			// direction: +1 on the MaxPoint side, -1 beyond MinPoint, 0 at MinPoint, so points off
			// the axis extrapolate.
			double dSign = Math.Sign(Math.Sign(line1.XSlope * line2.XSlope) + Math.Sign(line1.YSlope * line2.YSlope));

			double res;
			double dMinValue = MinValue.Value;
			double dMaxValue = MaxValue.Value;

			// In log10 space: limits 1 and 100 with t = 0.5 give 10^(0.5 × 2 + 0) = 10.
			if (m_AxisProperties.Scale == AxisProperties.EScale.Log10) 
			{
				res = Math.Pow(10, dSign * Line.CalculateLength(m_Scaffold.ControlPoint1, ptIntersect) / dLength 
					* (Math.Log10(dMaxValue) - Math.Log10(dMinValue)) + Math.Log10(dMinValue));
			}
			else if (m_AxisProperties.Scale == AxisProperties.EScale.LogE) 
			{
				res = Math.Exp (dSign * Line.CalculateLength (m_Scaffold.ControlPoint1, ptIntersect)	/ dLength
					* (Math.Log(dMaxValue) - Math.Log(dMinValue)) + Math.Log(dMinValue));
			}
			else
			{
				// Limits 0 and 50 with the intersection 30 units along a 120-unit scaffold give t
				// = 0.25 and 12.5.
				res = dSign * Line.CalculateLength (m_Scaffold.ControlPoint1, ptIntersect)	/ dLength
					* (dMaxValue - dMinValue) + dMinValue;
			}

			return (float)res;
		}

		#endregion

		#region persistence

		/// <summary>
		/// Writes child elements into an element the caller has opened, with the names the XML
		/// constructor reads; the type attribute is not written here.
		/// </summary>
		public void Save(XmlTextWriter xmlDoc)
		{
            xmlDoc.WriteStartElement("id");
            xmlDoc.WriteString(XmlConvert.ToString(m_nId));
            xmlDoc.WriteEndElement();

			xmlDoc.WriteStartElement("min-value");
			xmlDoc.WriteString(MinValue.Text);
			xmlDoc.WriteEndElement();
			
			xmlDoc.WriteStartElement("max-value");
			xmlDoc.WriteString(MaxValue.Text);
			xmlDoc.WriteEndElement();
			
			xmlDoc.WriteStartElement("min-point");
			PointWriter.WritePointAsAttribute(xmlDoc, MinPoint);
			xmlDoc.WriteEndElement();
			
			xmlDoc.WriteStartElement("max-point");
			PointWriter.WritePointAsAttribute(xmlDoc, MaxPoint);
			xmlDoc.WriteEndElement();
			
			xmlDoc.WriteStartElement("scale-type");
			string ss;
			// Mirrors the reader's names; any other enum value is saved as linear.
			switch (m_AxisProperties.Scale) 
			{
				case AxisProperties.EScale.Log10:
					ss = "log";
					break;
				case AxisProperties.EScale.LogE:
					ss = "loge";
					break;
				case AxisProperties.EScale.Linear:
				default:
					ss = "linear";
					break;
			}
			xmlDoc.WriteString(ss);
			xmlDoc.WriteEndElement();
			
			// Color.Name text, read back as hex first and then as a name.
			xmlDoc.WriteStartElement("colour");
			xmlDoc.WriteString(m_AxisProperties.Color.Name);
			xmlDoc.WriteEndElement();

			xmlDoc.WriteElementString("label", m_AxisProperties.Label);
		}
		#endregion	
	}
}
