/*
 * Represents a calibration axis as a scaffold line between two image points, plus value limits and
 * a scale held in an AxisProperties object. The axis can be built fresh, copied from another axis,
 * or parsed from XML, and Save writes back the child elements that the XML constructor reads.
 * ProjectImageValue moves an image point along another axis's direction onto this scaffold and
 * turns the position into a value by linear, base-10 or natural-log interpolation. Draw renders
 * the axis in device space, varying with selection, the Active flag and the static Locked flag.
 * Label changes in the properties are re-raised through LabelChanged.
 */
namespace Obvolin.Tracing.Axis
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Xml;
	using System.Text;
	using MeldeNex.Form.EditControls;
	using Obvolin.Parsing;
	using Obvolin.Exceptions;

	public class Axis : IUIObject
	{
		public enum EAxis { Horizontal, Vertical, Radial }
		public enum EParts { MinKnownPoint, MaxKnownPoint, Line, Unknown }
		public enum ESelectionState { SingleSelection, MultipleSelection, NotSelected }
		public delegate void LabelChangedDelegate(Axis sender);

		public event LabelChangedDelegate LabelChanged;

		/// <summary>
		/// Tick length in scaffold units for the perpendicular end ticks of a singly selected axis;
		/// Draw also scales it by zoom, capped at 35, for its device-space marks and font size.
		/// </summary>
		public const float c_fTickLength= 5.0f;

		AxisProperties m_AxisProperties;
		Axis.EAxis	m_AxisType;
		/// <summary>
		/// ControlPoint1 is the point for MinValue and ControlPoint2 the point for MaxValue;
		/// ProjectImageValue measures distances from ControlPoint1.
		/// </summary>
		Line m_Scaffold;
		Axis.ESelectionState m_SelectionState;
		bool m_bActive;
		bool m_bTracking;
		AxisBehaviour m_Behaviour;
		int m_nId;
		/// <summary>
		/// Static, so locking is one flag shared by every axis, and Draw adds lock markers to each
		/// axis while it is set.
		/// </summary>
		static bool	s_bLocked=false;
		/// <summary>
		/// Next id to hand out; the private constructor increments it, and the XML constructor
		/// raises it past any loaded id.
		/// </summary>
		static int s_nNextAxisId=1;
		
		public override string ToString()
		{
			StringBuilder sb=new StringBuilder();

			// The doubled brace prints a literal "{" in the format string; ProjectImageValue and
			// Draw log this text when a geometry call throws.
			sb.AppendFormat("Axis {{ Id: {0}\n", m_nId);
			sb.Append(m_AxisProperties);
			sb.Append(m_Scaffold); 
			sb.AppendFormat("Type: {0}, Locked: {1}, Selection: {2}, Active: {3}, Tracking: {4}\n",
				AxisType,s_bLocked,m_SelectionState,m_bActive,m_bTracking);
			sb.AppendLine("}");

			return sb.ToString();
		}

		/// <summary>
		/// Sets only the state shared by the two chaining constructors; properties and scaffold
		/// stay null, so the caller must set both and then call AttachPropertyEvents.
		/// </summary>
		private Axis(Axis.EAxis AxisType)
		{
			m_Behaviour=new AxisBehaviour(this);
			m_AxisType=AxisType;
			m_bActive=false;
			m_bTracking=false;
			m_SelectionState= Axis.ESelectionState.NotSelected;

			// update Id to next highest axis
			m_nId = s_nNextAxisId++;
		}

		/// <summary>
		/// Deep-copies properties and scaffold through their copy constructors but takes a fresh id
		/// from the counter, not the template's. LabelChanged subscribers of the template are not
		/// carried over.
		/// </summary>
		public Axis(Axis Template) : this(Template.m_AxisType) 
		{
			m_AxisProperties = new AxisProperties(Template.m_AxisProperties);
			m_Scaffold = new Line(Template.m_Scaffold);     
			AttachPropertyEvents();
		}

		public Axis(Axis.EAxis AxisType, PointF pt1, PointF pt2) : this(AxisType)
		{
			m_Scaffold=new Line(pt1,pt2);
			m_AxisProperties=new AxisProperties();
			AttachPropertyEvents();	
		}

		/// <summary>
		/// Does not chain to the private constructor, so the id comes from the "id" element instead
		/// of the counter. A NullReferenceException during parsing, for example when the node has
		/// no attribute collection, is rewrapped as a DocumentParseException.
		/// </summary>
		public Axis(XmlNode xnAxis)
		{
			m_Behaviour=new AxisBehaviour(this);
			m_bActive=false;
			m_SelectionState=Axis.ESelectionState.NotSelected;
			m_bTracking=true;
		
			try 
			{
				m_AxisProperties=new AxisProperties();
				AttachPropertyEvents();

				string strType;
				XmlNode xnTemp;
			
				xnTemp=xnAxis.Attributes.GetNamedItem("type");
				if( null == xnTemp )
					throw new DocumentParseException("Axis","missing type information");

				strType= xnTemp.Value;

				try 
				{	
					// Case-insensitive, so "horizontal" and "Horizontal" both parse; an
					// unparseable name raises ArgumentException, which is turned into a parse
					// error.
					m_AxisType= (Axis.EAxis) Enum.Parse(typeof(Axis.EAxis),strType,true);
				}
				catch ( ArgumentException )
				{
					throw new DocumentParseException("Axis","invalid axis type");
				}

				xnTemp=xnAxis.SelectSingleNode( "id" );
				if( null == xnTemp )
					throw new DocumentParseException("Axis","missing id");

				m_nId = ParseUtilities.ParseInt( xnTemp.InnerText, "Axis id" );

				xnTemp=xnAxis.SelectSingleNode( "min-value" );

				TextDouble temp;

				// A missing node and an unparseable number give the same error; the text is read
				// with AxisNumberStyle under the current culture.
				if( null != xnTemp && TextDouble.TryParse(xnTemp.InnerText,
						AxisProperties.AxisNumberStyle,
						System.Globalization.CultureInfo.CurrentCulture,
						out temp) == true )
				{
					m_AxisProperties.MinValue = temp;
				}
				else
				{
					throw new DocumentParseException("Axis","minimum axis limit is invalid");
				}

				xnTemp=xnAxis.SelectSingleNode( "max-value" );

				if( null != xnTemp && TextDouble.TryParse(xnTemp.InnerText,
						AxisProperties.AxisNumberStyle,
						System.Globalization.CultureInfo.CurrentCulture,
						out temp) == true )
				{
					m_AxisProperties.MaxValue = temp;
				}
				else
				{
					throw new DocumentParseException("Axis","maximum axis limit is invalid");
				}

				// Both x and y attributes are required for each end point; the min point later
				// becomes ControlPoint1 of the scaffold.
				PointF ptMin=new PointF(0,0);		

				xnTemp=xnAxis.SelectSingleNode( "min-point" );
			
				if( null == xnTemp )
					throw new DocumentParseException("Axis","min-point missing");
			
				XmlNode xnVal;
			
				xnVal=xnTemp.Attributes.GetNamedItem("x");
			
				if( null == xnVal )
					throw new DocumentParseException("Axis","min-point/x missing");
			
				ptMin.X=ParseUtilities.ParseFloat( xnVal.Value, "min-point/x");
			
				xnVal=xnTemp.Attributes.GetNamedItem("y");
			
				if( null == xnVal )
					throw new DocumentParseException("Axis","min-point/y missing");
			
				ptMin.Y=ParseUtilities.ParseFloat( xnVal.Value, "min-point/y");			

				PointF ptMax=new PointF(0,0);

				xnTemp=xnAxis.SelectSingleNode( "max-point" );
			
				if( null == xnTemp )
					throw new DocumentParseException("Axis","max-point missing");
			
				xnVal=xnTemp.Attributes.GetNamedItem("x");
			
				if( null == xnVal )
					throw new DocumentParseException("Axis","max-point/x missing");
			
				ptMax.X=ParseUtilities.ParseFloat( xnVal.Value, "max-point/x");
			
				xnVal=xnTemp.Attributes.GetNamedItem("y");
			
				if( null == xnVal )
					throw new DocumentParseException("Axis","max-point/y missing");
			
				ptMax.Y=ParseUtilities.ParseFloat( xnVal.Value, "max-point/y");			

				xnTemp=xnAxis.SelectSingleNode( "scale-type" );
			
				if( null == xnTemp )
					throw new DocumentParseException("Axis","scale-type missing");

				strType=xnTemp.InnerText;

				// Either limit being zero or negative forces Linear whatever the stored name,
				// because a logarithm of it is undefined. Example: min 0, max 100, "log" gives
				// Linear. The check runs before the name is validated, so an unknown name with a
				// non-positive limit becomes Linear instead of an error. It depends on the limits
				// being parsed above.
				if(strType.CompareTo("linear")==0 || m_AxisProperties.MinValue.Value <= 0 || m_AxisProperties.MaxValue.Value <= 0) 
				{
					m_AxisProperties.Scale=AxisProperties.EScale.Linear;
				}
				else if (strType.CompareTo("log")==0) 
				{
					m_AxisProperties.Scale=AxisProperties.EScale.Log10;
				}
				else if (strType.CompareTo("loge")==0) 
				{
					m_AxisProperties.Scale=AxisProperties.EScale.LogE;
				}
				else
				{
					throw new DocumentParseException("Axis","invalid axis scale");
				}

				// The colour is optional. It is first read as a hexadecimal ARGB integer, so
				// "ff0000ff" is opaque blue. If that parse fails, it is read as a known colour
				// name, which is the other form Color.Name writes in Save.
				xnTemp=xnAxis.SelectSingleNode( "colour" );
				if( null != xnTemp )
				{
					string strColor = xnTemp.InnerText;
                
					try 
					{
						m_AxisProperties.Color=Color.FromArgb(int.Parse(strColor,System.Globalization.NumberStyles.HexNumber));
					}
					catch (FormatException)
					{
						m_AxisProperties.Color=Color.FromName( strColor );
					}
				}
			
				xnTemp=xnAxis.SelectSingleNode( "label" );

				if( null != xnTemp )
				{
					m_AxisProperties.Label=xnTemp.InnerText;
				}
				else
				{
					// TypeDescription depends on m_AxisType, which is already parsed at this
					// point.
					m_AxisProperties.Label=TypeDescription;
				}

				m_Scaffold=new Line(ptMin,ptMax);

				// Keeps later new axes from reusing a loaded id. Example: counter 3, loaded id 7
				// makes the counter 8, while a loaded id 1 leaves it at 3.
				s_nNextAxisId = Math.Max(s_nNextAxisId,m_nId+1);
			}
			catch ( NullReferenceException )
			{
				throw new DocumentParseException( "Axis", "axis information is not correct" );
			}
		}

		/// <summary>
		/// Must run after every replacement of m_AxisProperties; otherwise label changes on the new
		/// object would not reach LabelChanged.
		/// </summary>
		private void AttachPropertyEvents() 
		{
			m_AxisProperties.LabelChanged += new AxisProperties.LabelChangedDelegate(OnLabelChanged);
		}

		private void NotifyLabelChanged()
		{
			// The delegate is copied to a local so a subscriber removed between the null check and
			// the call cannot leave a null to invoke.
			LabelChangedDelegate _labelChanged = this.LabelChanged;
			if (_labelChanged != null)
				_labelChanged(this);
		}
		private void OnLabelChanged(AxisProperties p) 
		{
			NotifyLabelChanged();
		}

		/// <summary>
		/// Also serves as the default label when the XML has none.
		/// </summary>
		public string TypeDescription
		{
			get
			{
				switch(AxisType)
				{
					case Axis.EAxis.Horizontal : return "abscissa (x) axis";
					case Axis.EAxis.Vertical : return "ordinate (y) axis";
					case Axis.EAxis.Radial : return "polar axis";
					default : return "unknown axis type";
				} //switch
			} //get
		}

		public int Id
		{
			get
			{
				return m_nId;
			}
		}

		public Axis Self { get { return this; } }
		/// <summary>
		/// Static: setting it on any axis changes the lock state of all axes.
		/// </summary>
		public static bool Locked { get {return s_bLocked; } set {s_bLocked=value;} }
		/// <summary>
		/// Draw uses Active for a pen width of 3 instead of 1, and to show the limit labels on a
		/// selected axis.
		/// </summary>
		public bool Active { get {return m_bActive; } set {m_bActive=value;}}
		public Axis.ESelectionState Selection { get {return m_SelectionState; } set {m_SelectionState=value;}}

		/// <summary>
		/// The getter returns the live object, so edits to it change this axis directly. The setter
		/// stores a copy, so later edits to the passed object have no effect. It then re-attaches
		/// the label handler and always raises LabelChanged, even when the label is unchanged.
		/// </summary>
		public AxisProperties Properties 	
		{
			get {	return m_AxisProperties; } 
			set {			
				m_AxisProperties = new AxisProperties(value);
				AttachPropertyEvents();
				NotifyLabelChanged();
			}
		}

		public string Description 
		{
			get {
				// Example: limits with texts "0" and "100" give "0 - 100, " followed by the scale
				// description.
				return  String.Format("{0} - {1}, {2}",
					m_AxisProperties.MinValue.Text,
					m_AxisProperties.MaxValue.Text,
					m_AxisProperties.ScaleDescription );
			}
		}

		public string Label 
		{
			get {	return	m_AxisProperties.Label; } 
			set {	m_AxisProperties.Label=value; }
		}

		public Color Color
		{
			get {	return m_AxisProperties.Color;} 
			set	{	m_AxisProperties.Color=value ;} 
		}

		public PointF MinPoint { get { return m_Scaffold.ControlPoint1; } set { m_Scaffold.ControlPoint1=value;} }
		public PointF MaxPoint { get { return m_Scaffold.ControlPoint2; } set { m_Scaffold.ControlPoint2=value;}}

		public TextDouble MinValue
		{
			get { return m_AxisProperties.MinValue; }
			set { m_AxisProperties.MinValue=value; }
		}
		
		public TextDouble MaxValue
		{
			get { return m_AxisProperties.MaxValue; }
			set { m_AxisProperties.MaxValue=value; }
		}

		public Axis.EAxis AxisType
		{
			get { return m_AxisType; }
		}

		public AxisProperties.EScale Scale
		{
			get { return	m_AxisProperties.Scale; }
			set {  m_AxisProperties.Scale=value; }
		}

		public Line Scaffold { get { return m_Scaffold; } }
	
		public RectangleF BoundingRectangle 
		{
			get { return m_Scaffold.BoundingRectangle; }
		}

		/// <summary>
		/// Widens the scaffold bounds by an 11x11 square around each end point. The -5 offset makes
		/// each square run from 5 before to 6 past the point; for an end at (100,50) the square is
		/// (95,45) to (106,56).
		/// </summary>
		public RectangleF VisualBoundingRectangle 
		{
			get 
			{
				RectangleF rCombined;
				RectangleF rExtents = new RectangleF( m_Scaffold.ControlPoint1, new SizeF(11,11) );
                
				rExtents.Offset( -5, -5 );

				rCombined = RectangleF.Union( m_Scaffold.BoundingRectangle, rExtents );

				rExtents = new RectangleF( m_Scaffold.ControlPoint2, new SizeF(11,11) );
                
				rExtents.Offset( -5, -5 );

                rCombined = RectangleF.Union( rCombined, rExtents );

				return rCombined;
			}
		}

		/// <summary>
		/// Same condition under which the XML constructor keeps a logarithmic scale.
		/// </summary>
		public bool LogValid
		{
			get 
			{
				return ( m_AxisProperties.MinValue.Value > 0 &&
						m_AxisProperties.MaxValue.Value > 0 );
			}
		}

		public double PerpendicularDistance(PointF pt)
		{
			return m_Scaffold.PerpendicularDistance(pt);
		}

		/// <summary>
		/// A line through ptValue, parallel to the other axis ax, is intersected with this
		/// scaffold, so the value is read along ax's direction. NaN coordinates from Intersect give
		/// a NaN result. The distance from the min point divided by the scaffold length gives a
		/// fraction, which is interpolated between the limits in the scale's space.
		/// </summary>
		public float ProjectImageValue(Axis ax, PointF ptValue)
		{
			Line parMin;
			PointF ptIntersection;
			double dLength; // distance between the two control points
			ParametricLine line1,line2;

			try {
			// create a parallel using the orientation of the other axis
			parMin = ax.m_Scaffold.CreateParallel(ptValue,100);
			
			// intersection between parallel and local axis
			ptIntersection = m_Scaffold.Intersect(parMin);

			if ( float.IsNaN(ptIntersection.X) || float.IsNaN(ptIntersection.Y) )
				return float.NaN;
						                                                            
			// we need the intersection to ensure the result is
			// on this axis
			dLength = m_Scaffold.CalculateLength();

			line1 = new ParametricLine(this.m_Scaffold.ControlPoint2,
				this.m_Scaffold.ControlPoint1);
			line2 = new ParametricLine(ptIntersection, this.m_Scaffold.ControlPoint1);

			// Compares the X and Y slopes of the max-to-min line with those of the
			// intersection-to-min line. Each product sign is +1 when they agree and -1 when they
			// differ, and the sign of the sum decides the direction. When one component is zero,
			// for example Y on a horizontal axis, the other alone decides, so points beyond the
			// min end give negative distances.
			double fsign1 = Math.Sign(line1.XSlope*line2.XSlope);
			double fsign2 = Math.Sign(line1.YSlope*line2.YSlope);

			double sign = Math.Sign(fsign1+fsign2);
					
			double dMin = m_AxisProperties.MinValue.Value;
			double dMax = m_AxisProperties.MaxValue.Value;

			double dValue;
			if ( m_AxisProperties.Scale == AxisProperties.EScale.Log10 )
			{                
				// Interpolates in log10 space. Example: min 1, max 1000, fraction 1/3 gives
				// 10^(1/3*3+0) = 10. An intersection at the min point has distance 0, so the
				// result is min whatever the sign.
				dValue = Math.Pow(10, sign * Line.CalculateLength(this.m_Scaffold.ControlPoint1, ptIntersection)/dLength
					* (Math.Log10(dMax)-Math.Log10(dMin)) + Math.Log10(dMin) );
			}
			else if (m_AxisProperties.Scale == AxisProperties.EScale.LogE )
			{
				dValue = Math.Exp(sign * Line.CalculateLength(this.m_Scaffold.ControlPoint1, ptIntersection)/dLength
					* (Math.Log(dMax)-Math.Log(dMin)) + Math.Log(dMin) );

			}
			else 
			{
				// Example: min 0, max 100, scaffold length 200, and an intersection 50 units from
				// the min point toward the max point gives 50/200*100+0 = 25; the same distance on
				// the far side gives -25.
				dValue = sign* Line.CalculateLength(this.m_Scaffold.ControlPoint1, ptIntersection)/dLength
					* (dMax - dMin) + dMin ;
			}					

			return (float)dValue;

			}
			catch (System.ArgumentException) 
			{
				// The axes and the point are logged through their ToString before the bare throw
				// rethrows the original exception with its stack trace.
				log4net.ILog axislogger=log4net.LogManager.GetLogger("Axis");
				axislogger.InfoFormat("ax = {0}",ax);
				axislogger.InfoFormat("ptValue = {0}",ptValue);
				axislogger.InfoFormat("this = {0}",this);
				throw;
			}
		}

		/// <summary>
		/// Maps a value into the axis's scale space and InverseTransform maps it back. Example
		/// Log10: 100 becomes 2 and 2 becomes 100. Non-positive input under a log scale yields NaN
		/// or negative infinity from Math.
		/// </summary>
		public double Transform(double dValue)
		{
			switch( m_AxisProperties.Scale )
			{
				case AxisProperties.EScale.Linear: return dValue;
				case AxisProperties.EScale.Log10: return Math.Log10( dValue );
				case AxisProperties.EScale.LogE: return Math.Log( dValue );

				default : return dValue;
			}
		}

		public double InverseTransform ( double dValue )
		{
			switch( m_AxisProperties.Scale )
			{
				case AxisProperties.EScale.Linear: return dValue;
				case AxisProperties.EScale.Log10: return Math.Pow( 10, dValue );
				case AxisProperties.EScale.LogE: return Math.Pow( Math.E, dValue );

				default : return dValue;
			}
		}

		/// <summary>
		/// Writes only child elements; the enclosing element and the "type" attribute that the XML
		/// constructor requires are not written here. The constructor finds elements by name, so
		/// their order here does not matter to it.
		/// </summary>
		public void Save(XmlTextWriter xmlDoc)
		{
			// unique axis id
			xmlDoc.WriteStartElement( "id" );
			xmlDoc.WriteString( XmlConvert.ToString( m_nId ) );
			xmlDoc.WriteEndElement();
             
			xmlDoc.WriteStartElement("min-value");
			xmlDoc.WriteString(MinValue.Text);
			xmlDoc.WriteEndElement();

			xmlDoc.WriteStartElement("max-value");
			xmlDoc.WriteString(MaxValue.Text);
			xmlDoc.WriteEndElement();

			xmlDoc.WriteStartElement("min-point");
			PointWriter.WritePointAsAttribute( xmlDoc, MinPoint );
			xmlDoc.WriteEndElement();

			xmlDoc.WriteStartElement("max-point");
			PointWriter.WritePointAsAttribute(xmlDoc, MaxPoint );
			xmlDoc.WriteEndElement();

			xmlDoc.WriteStartElement("scale-type");
            
			string strScaleType;
            
			switch (m_AxisProperties.Scale)
			{
				case AxisProperties.EScale.Linear: strScaleType="linear";break;
				case AxisProperties.EScale.Log10: strScaleType="log";break;
				case AxisProperties.EScale.LogE: strScaleType="loge";break;
				default : strScaleType="linear";break;
			}
            
			xmlDoc.WriteString(strScaleType);
			xmlDoc.WriteEndElement();

			xmlDoc.WriteStartElement("colour");
			// Color.Name is the colour name for known colours and the hex ARGB text otherwise; the
			// XML constructor accepts both forms.
			xmlDoc.WriteString(m_AxisProperties.Color.Name);     
			xmlDoc.WriteEndElement();

			xmlDoc.WriteElementString("label",m_AxisProperties.Label);
		}

		public IBehaviour GetBehaviour() 
		{
			return m_Behaviour;
		}
		
		/// <summary>
		/// Endpoints are mapped through a matrix from Metrics.CurrentView to the target window, so
		/// all rotation, length and centre values below are in device units. The Graphics transform
		/// is changed only for the labels and lock markers and is reset after each, so the method
		/// leaves it at identity.
		/// </summary>
		public void Draw(Graphics dc, ImageMetrics Metrics, DisplayOptions Options, bool bDetail)
		{
			Axis axLocal = this;

			float fPenWidth = axLocal.Active ? 3 : 1;
			Pen pen=new Pen(axLocal.Color, fPenWidth);
			using (pen) {
			Matrix mx=new Matrix(Metrics.CurrentView, Metrics.GetTargetWindow());
			using (mx) {

			PointF [] ppt=new PointF[2];
			ppt[0]=axLocal.Scaffold.ControlPoint1;
			ppt[1]=axLocal.Scaffold.ControlPoint2;
			mx.TransformPoints(ppt);

			// Points were already mapped to device coordinates through mx, so the Graphics
			// transform must be identity here.
			dc.ResetTransform();

			// Example: zoom 2 gives 10, and zoom 50 is capped at 35, giving 175.
			float fTick = c_fTickLength * Math.Min(35.0f, Metrics.CurrentZoom);

			double dRotation=0;
			double dLength=0;
			PointF ptCenter=new PointF();
			bool bDrawExtremes=false;

			// Rotation, centre and length are computed in both branches, because the label and
			// lock code after them depends on all three.
			if (axLocal.Selection != Axis.ESelectionState.NotSelected)
			{
				// draw axis outline
				dc.DrawLine(pen, ppt[0], ppt[1]);
				dRotation = Line.CalculateRotation(ppt[0], ppt[1]);
				ptCenter=Line.CalculateCenter(ppt[0], ppt[1]);
				dLength=Line.CalculateLength(ppt[0], ppt[1]);

				// if it is the only selection, draw the ticks and the labels
				if (axLocal.Active)
				{
					bDrawExtremes=true;
				}

				// Ticks are built in scaffold units and then transformed. The second tick is a
				// parallel of the first through the max point, so both ends get ticks of the same
				// direction and length.
				if (axLocal.Selection != Axis.ESelectionState.MultipleSelection)
				{									
					Line tick = axLocal.Scaffold.CreatePerpendicular(axLocal.Scaffold.ControlPoint1);
					try {
						tick=tick.CreateParallel(axLocal.Scaffold.ControlPoint1,c_fTickLength);
					} 
					catch (System.ArgumentException) 
					{
						log4net.ILog axislogger=log4net.LogManager.GetLogger("Axis");
						axislogger.ErrorFormat("Invalid first tick {0}, {1}", tick.ToString(), axLocal.Scaffold.ControlPoint2);
						throw;
					}
					ppt[0]=tick.ControlPoint1;
					ppt[1]=tick.ControlPoint2;
					mx.TransformPoints(ppt);
					dc.DrawLine(pen, ppt[0],ppt[1]);

					try {
						tick=tick.CreateParallel(axLocal.Scaffold.ControlPoint2,c_fTickLength);
					} 
					catch (System.ArgumentException) 
					{
						log4net.ILog axislogger=log4net.LogManager.GetLogger("Axis");
						axislogger.ErrorFormat("Invalid second tick {0}, {1}", tick.ToString(), axLocal.Scaffold.ControlPoint2);
						throw;
					}
					ppt[0]=tick.ControlPoint1;
					ppt[1]=tick.ControlPoint2;
					mx.TransformPoints(ppt);

					dc.DrawLine(pen, ppt[0],ppt[1]);
				}
				else
				{
					// With several axes selected, the ends are shown as filled dots of diameter
					// fTick instead of ticks.
					SolidBrush br = new SolidBrush(axLocal.Color);
					using (br) {
					for (int i=0;i<2;i++)
					{
						dc.FillEllipse(br,
							ppt[i].X-fTick/2.0f, ppt[i].Y-fTick/2.0f, fTick, fTick);
					}
					}
				}

			}
			else
			{
				dRotation = Line.CalculateRotation(ppt[0], ppt[1]);
				ptCenter=Line.CalculateCenter(ppt[0], ppt[1]);
				dLength=Line.CalculateLength(ppt[0], ppt[1]);

				// This just checks to see if the axis has an adequate 
				// length, ticks *will* be drawn even if no scaffold is visible
				// of course they may not be visible
				if( dLength > 2.5 )
				{
					dc.DrawEllipse(pen,
						ppt[0].X-fTick, ppt[0].Y-fTick, 2*fTick, 2*fTick);
					dc.DrawEllipse(pen,
						ppt[1].X-fTick, ppt[1].Y-fTick, 2*fTick, 2*fTick);

					// draw ticks
					PointF ptTickMin;
					PointF ptTickMax;

					// Line.Offset is given fractions of dLength, so fTick/(4*dLength) insets the
					// drawn line by about fTick/4 device units at each end.
					ptTickMin=Line.Offset(ppt[0], ppt[1], fTick/(4.0*dLength));
					ptTickMax=Line.Offset(ppt[1], ppt[0], fTick/(4.0*dLength));
					dc.DrawLine(pen,ptTickMin,ptTickMax);

					// Fractions above 1 reach past the max end, giving an extension from fTick/4
					// to 2*fTick beyond it; the next pair does the same beyond the min end.
					ptTickMin=Line.Offset(ppt[0], ppt[1], (fTick/4.0f+dLength) / dLength );
					ptTickMax=Line.Offset(ppt[0], ppt[1], (fTick*2.0f+dLength) / dLength );
					dc.DrawLine(pen,ptTickMin,ptTickMax);

					ptTickMin=Line.Offset(ppt[1], ppt[0], (fTick/4.0f+dLength) / dLength );
					ptTickMax=Line.Offset(ppt[1], ppt[0], (fTick*2.0f+dLength) / dLength );
					dc.DrawLine(pen,ptTickMin,ptTickMax);

					// This perpendicular has the scaffold's length in scaffold units, so after
					// transformation its device length matches dLength when the scaling is
					// uniform. That lets the 0.5 ± fTick/dLength fractions below place ticks from
					// fTick/4 to 2*fTick on each side of its centre, leaving a gap at the end
					// point.
					Line temp = axLocal.Scaffold.CreatePerpendicular(axLocal.Scaffold.ControlPoint1);
					try {
						temp=temp.CreateParallel(axLocal.Scaffold.ControlPoint1,axLocal.Scaffold.CalculateLength());
					} 
					catch (System.ArgumentException) 
					{
						log4net.ILog axislogger=log4net.LogManager.GetLogger("Axis");
						axislogger.ErrorFormat("Invalid first tick, vertical {0}, {1}", temp, axLocal.Scaffold);
						throw;
					}

					ppt[0]=temp.ControlPoint1;
					ppt[1]=temp.ControlPoint2;
					mx.TransformPoints(ppt);

					ptTickMin=Line.Offset(ppt[0], ppt[1], 0.5 + fTick/4.0/dLength );
					ptTickMax=Line.Offset(ppt[0], ppt[1], 0.5 + fTick*2.0/dLength );
					dc.DrawLine(pen,ptTickMin,ptTickMax);
					
					ptTickMin=Line.Offset(ppt[0], ppt[1], 0.5 - fTick/4.0/dLength );
					ptTickMax=Line.Offset(ppt[0], ppt[1], 0.5 - fTick*2.0/dLength );
					dc.DrawLine(pen,ptTickMin,ptTickMax);

					temp=axLocal.Scaffold.CreatePerpendicular(axLocal.Scaffold.ControlPoint2);
					try {
						temp=temp.CreateParallel(axLocal.Scaffold.ControlPoint2,axLocal.Scaffold.CalculateLength());
					} 
					catch (System.ArgumentException) 
					{
						log4net.ILog axislogger=log4net.LogManager.GetLogger("Axis");
						axislogger.ErrorFormat("Invalid other end {0}, {1}", temp, axLocal.Scaffold);
						throw;
					}
					ppt[0]=temp.ControlPoint1;
					ppt[1]=temp.ControlPoint2;
					mx.TransformPoints(ppt);
					ptTickMin=Line.Offset(ppt[0], ppt[1], 0.5 + fTick/4.0/dLength );
					ptTickMax=Line.Offset(ppt[0], ppt[1], 0.5 + fTick*2.0/dLength );
					dc.DrawLine(pen,ptTickMin,ptTickMax);
					
					ptTickMin=Line.Offset(ppt[0], ppt[1], 0.5 - fTick/4.0/dLength );
					ptTickMax=Line.Offset(ppt[0], ppt[1], 0.5 - fTick*2.0/dLength );
					dc.DrawLine(pen,ptTickMin,ptTickMax);

					bDrawExtremes=true;
				}
				else
				{
					dc.DrawLine(pen,ppt[0],ppt[1]);
				}
			}

			if (bDrawExtremes)
			{
				Font font= new Font(FontFamily.GenericSansSerif, fTick);
				using (font) {

				Brush br = new SolidBrush(axLocal.Color);
				using (br) {

				// move to about the center and rotate the axis to be horizontal
				dc.TranslateTransform(ptCenter.X, ptCenter.Y);
				// dRotation is in radians and RotateTransform takes degrees; after the translate
				// and rotate, the axis runs along the local x axis centred at the origin.
				dc.RotateTransform((float)(dRotation*180.0/Math.PI));

				// draw the strings
				const float boxScale=2.0f;
				const float boxStart=1.0f;

				// Example: dLength 200 and fTick 10 give a box from x = -90, 180 wide, and y from
				// 2.5 to 22.5 below the axis. Vertical axes shift it up by 2*fTick to the other
				// side of the line.
				RectangleF rectBox = new RectangleF(
					(float)(-dLength/2.0 + boxStart*fTick), fTick/4.0f, (float)(dLength-boxScale*fTick), boxScale*fTick);
				if (axLocal.AxisType == Axis.EAxis.Vertical)
					rectBox.Offset(0, -boxScale*fTick);

				// NoWrap and NoClip let long limit texts run past the box instead of being cut
				// off.
				StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);

				string text = axLocal.MinValue.Text;
				// The min text is aligned near and the max text far, so they sit at opposite ends
				// of the same box.
				format.Alignment=StringAlignment.Near;
				dc.DrawString(text, font, br, rectBox, format);

				text = axLocal.MaxValue.Text;
				format.Alignment=StringAlignment.Far;
				dc.DrawString(text, font, br, rectBox, format);

				// reset transformation matrix and prepare for drawing lock circles
				dc.ResetTransform();

				}
				}

			}

			if (Locked)
			{
				// draw lock circle
				Brush br = new SolidBrush(axLocal.Color);
				using (br) {

				Pen penLock=new Pen(axLocal.Color, fPenWidth);
				using (penLock) {

				// move to about the center and rotate the axis to be horizontal
				dc.TranslateTransform(ptCenter.X, ptCenter.Y);
				dc.RotateTransform((float)(dRotation*180.0/Math.PI));
				float fYOffset;

				// Vertical axes place the markers below the line and others above it, at
				// -1.5*fTick.
				if (axLocal.AxisType == Axis.EAxis.Vertical)
				{
					fYOffset=fTick;
				}
				else
				{
					fYOffset=-1.5f*fTick;
				}

				// Each marker is an fTick square starting 2*fTick inside its end. Its circle is
				// 0.8*fTick wide, centred horizontally on the square and vertically on the
				// square's top edge.
				RectangleF rFill = new RectangleF(
					(float)(-dLength/2.0 + fTick*2.0f), fYOffset, fTick, fTick);

				RectangleF rLock = new RectangleF(
					rFill.Left+rFill.Width/2.0f-0.4f*fTick, fYOffset-0.4f*fTick, 0.8f*fTick, 0.8f*fTick);
				dc.FillRectangle(br, rFill);
				dc.DrawEllipse(penLock, rLock);

				rFill = new RectangleF(
					(float)(dLength/2.0 - fTick*2.0f), fYOffset, fTick, fTick);

				rLock = new RectangleF(
					rFill.Left+rFill.Width/2.0f-0.4f*fTick, fYOffset-0.4f*fTick, 0.8f*fTick, 0.8f*fTick);
				dc.FillRectangle(br, rFill);
				dc.DrawEllipse(penLock, rLock);
                
				dc.ResetTransform();

				}
				}

			}

			}
			}
		}
            
	}
}
