using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;

namespace Obvolin
{
	/// <summary>
	/// A segment is an ordered run of data points, and the collection order is the order they are
	/// saved in.
	/// </summary>
	public class SeriesSegment
	{
		private DataPointCollection		m_DataPoints;

		public SeriesSegment (IChangeNotify Notify)
		{
			m_DataPoints = new DataPointCollection (Notify);
		}

		/// <summary>
		/// Builds the segment from its "data-point" children in document order. A segment element
		/// with no such children gives an empty segment rather than an error.
		/// </summary>
		public SeriesSegment(XmlNode xnSegment, IChangeNotify Notify)
		{
			m_DataPoints = new DataPointCollection (Notify);
			
			XmlNodeList xnlDataPoints = xnSegment.SelectNodes("data-point");

			foreach (XmlNode xnDataPoint in xnlDataPoints)
			{
				DataPoint dpPoint = new DataPoint (xnDataPoint);
				m_DataPoints.Add (dpPoint);
			}
		}

		///
		/// Property DataPoints (R/O) DataPointCollection
		///
		public DataPointCollection	DataPoints
		{
			get
			{
				return m_DataPoints;
			}
		}

		/// <summary>
		/// Writes one "segment" element with each point in collection order, so the XmlNode
		/// constructor gets the points back in the same order.
		/// </summary>
		public void		Save(XmlTextWriter xmlDoc)
		{
			xmlDoc.WriteStartElement ("segment");
			
			foreach (DataPoint pt in m_DataPoints)
				pt.Save (xmlDoc);

			xmlDoc.WriteEndElement ();
		}
	}

	/// Class		:	DataPoint
	/// Description :	Data point in series, has three components, the
	///                 point it's self, and two control points that define
	///                 control points that determine the shape of the line
	///                 segment as it occurs between two data points.
	///
	public partial class DataPoint
	{
		///
		/// Enum EPoint 
		///
		public enum EPoint
		{
			Data,
			TrailingControl,
			FollowingControl
		}

		PointF						m_ptData;
		IControlPoint				m_ControlPoint;
		IChangeNotify				m_Notify;


		///
		/// Property Notify (R/W) IChangeNotify
		///
		public IChangeNotify Notify
		{
			// Passing the owner on to the control point makes edits to the handles and to the data
			// report to the same owner. Assigning null silences both.
			set
			{
				m_Notify = value;
				if (m_ControlPoint != null)
					m_ControlPoint.SetNotify (value);
			}
		}

		///
		/// Constructor : DataPoint (ptData, ControlPoint)
		///
		public DataPoint(PointF ptData,	IControlPoint ControlPoint)
		{
			// A new point reports to no owner until Notify is assigned, so edits made before then
			// raise no change.
			m_Notify = null;
			m_ptData = ptData;
			m_ControlPoint = ControlPoint;
		}
				
		///
		/// Property Data (R/W) PointF
		///
		/// Access the co-ordinates of the centre of the data point
		///
		public PointF Data
		{
			get
			{
				return m_ptData;
			}
			set
			{
				m_ptData = value;
				NotifyChange();
			}
		}

		///
		/// Method : GetPoint (Which) PointF  
		///
		///
		public PointF GetPoint(EPoint Which)
		{
			// Both handles are stored as offsets and are worked out from the current data
			// position, so moving Data carries its handles with it.
			switch(Which)
			{
				case EPoint.Data:
					return m_ptData;

				case EPoint.FollowingControl:
					return m_ControlPoint.GetFollowingPoint(m_ptData);

				case EPoint.TrailingControl:
					return m_ControlPoint.GetTrailingPoint(m_ptData);
			}		
			// Reached only for a value outside the three enum members, which gives the origin.
			return new PointF(0, 0);
		}

		///
		/// Method : SetPoint (Which, ptNewValue) void  
		///
		/// Sets the specified location to the new position specified by ptNewValue.
		/// 
		public void SetPoint(EPoint Which, PointF ptNewValue)
		{
			switch(Which)
			{
				// Going through the Data property is what makes this branch raise a change
				// notification.
				case EPoint.Data:
					Data = ptNewValue;
					return;

				// These branches pass an absolute position to the control point, which measures it
				// against the current data position. NotifyChange of this class is not called
				// here.
				case EPoint.FollowingControl:
					m_ControlPoint.SetFollowingPoint (m_ptData, ptNewValue);
					return;

				case EPoint.TrailingControl:
					m_ControlPoint.SetTrailingPoint (m_ptData, ptNewValue);
					return;
			}
		}

		///
		/// Property ControlPoint (R/W) IControlPoint
		///
		/// Access the control point of the data point.
		///
		///
		public IControlPoint ControlPoint
		{
			get
			{
				return m_ControlPoint;
			}
			set
			{
				m_ControlPoint = value;
				NotifyChange();
			}
		}

		///
		/// Method : NotifyChange ()
		///
		/// Notify the "owner" of this data point that it's value changed.
		///
		private void	NotifyChange()
		{
			if (m_Notify != null)
				m_Notify.OnValueChanged();
		}

		///
		/// Save the specified data point as an XML document.
		///
		public void Save(XmlTextWriter xmlDoc)
		{
			// Inside "data-point", the "value" child is written first, followed by the control
			// point's own element.
			xmlDoc.WriteStartElement ("data-point");
			
			xmlDoc.WriteStartElement ("value");
			PointWriter.WritePointAsAttribute (xmlDoc, m_ptData);
			xmlDoc.WriteEndElement ();
			
			// Requires a control point. A point with none throws here.
			m_ControlPoint.Save (xmlDoc);
			
			xmlDoc.WriteEndElement ();
		}

	}


	///
	/// Class : SymmetricalControlPoint
	///
	/// Control point whose trailing and following properties are identical.
	/// May be thought of as providing a spline which is tangent to two
	/// adjecent data points.
	///
	public partial class SymmetricalControlPoint : IControlPoint
	{
		/// <summary>
		/// One offset serves both handles: following is data plus the offset, trailing is data
		/// minus it. For data (10,10) and size (3,-2), the handles sit at (13,8) and (7,12).
		/// </summary>
		SizeF						m_szControlPoint;
		IChangeNotify 				m_Notify;

		///
		/// Constructor
		///
		public SymmetricalControlPoint(IControlPoint	Source)
		{
			// The source's following point at the origin is its offset vector. The source's
			// trailing handle is dropped and becomes the mirror of the following one.
			PointF tmp = new PointF();
			tmp = Source.GetFollowingPoint(new PointF(0.0F, 0.0F));
			m_szControlPoint.Width = tmp.X;
			m_szControlPoint.Height = tmp.Y;

			m_Notify = Source.GetNotify ();
		}

		///
		/// Property Size (R/W) SizeF
		///
		/// Set the size of the symmetrical control point.
		/// 
		public SizeF Size	
		{
			get
			{
				return m_szControlPoint;
			}
			set 
			{
				m_szControlPoint = value;
				NotifyChange();
			}
		}

		///
		/// Method : NotifyChange() void
		///
		/// Notifies that the control point has changed value.
		///
		private void	NotifyChange()
		{
			if (m_Notify != null)
				m_Notify.OnValueChanged();
		}


		/// <summary>
		/// Get the trailing control point relative to the data point.
		/// </summary>
		public PointF GetTrailingPoint(PointF ptData)
		{
			return new PointF(ptData.X - m_szControlPoint.Width,ptData.Y - m_szControlPoint.Height);
		}

		/// <summary>
		/// Get the following control point relative to the data point.
		/// </summary>
		public PointF GetFollowingPoint(PointF ptData)
		{
			return new PointF (ptData.X + m_szControlPoint.Width, ptData.Y + m_szControlPoint.Height);
		}

		/// <summary>
		/// Set the notification interface.
		/// </summary>
		public void SetNotify(IChangeNotify Notify) 
		{
			m_Notify = Notify;
		}

		/// <summary>
		/// Get the notification interface.
		/// </summary>
		public IChangeNotify	GetNotify() 
		{
			return m_Notify;
		}

		/// <summary>
		/// Get the type of the control point.
		/// </summary>
		public ControlPointBase.EType GetControlPointType() 
		{
			return ControlPointBase.EType.Symmetrical;
		}


		///
		/// Save the specified control point as an XML document.
		///
		public void Save(XmlTextWriter xmlDoc)
		{
			xmlDoc.WriteStartElement ("control-point");
			// The type attribute is the runtime class name, so renaming the class changes the
			// files it writes.
			xmlDoc.WriteAttributeString ("type", GetType().Name);
			// XmlConvert formats with the invariant culture, so the numbers come out the same
			// whatever the user's locale.
			xmlDoc.WriteAttributeString ("dX", XmlConvert.ToString (m_szControlPoint.Width));
			xmlDoc.WriteAttributeString ("dY", XmlConvert.ToString (m_szControlPoint.Height));
			xmlDoc.WriteEndElement ();
		}
	}


	///
	/// Class : SmoothControlPoint
	///
	/// Control point whose trailing vector is the negative of the following
	/// vector. May be thought of as providing a spline which is continuously 
	/// differentiable across two adjecent data points.
	///
	public partial class SmoothControlPoint : IControlPoint
	{
		/// <summary>
		/// Forward and trailing offsets are kept apart so the two handles can differ in length
		/// while pointing in opposite directions.
		/// </summary>
		SizeF					m_szForward;
		SizeF					m_szTrailing;
		IChangeNotify 			m_Notify;

		///
		/// Constructor
		///
		public SmoothControlPoint(IControlPoint	Source)
		{
			// Conversion keeps the direction of one source handle and the lengths of both. The
			// other handle is turned to point exactly opposite.
			PointF ptForward;
			PointF ptTrailing;
			float fLengthF;
			float fLengthT;

			ptForward = Source.GetFollowingPoint (new PointF(0, 0));
			ptTrailing = Source.GetTrailingPoint (new PointF(0, 0));

			fLengthF = GetLength (ptForward);
			fLengthT = GetLength (ptTrailing);

			// Single.Epsilon is the smallest positive float, so this excludes only a zero length.
			// That also keeps the division below from dividing by zero.
			if (fLengthF > Single.Epsilon)
			{
				// If we have forward control, use it.

				m_szForward.Width = ptForward.X;
				m_szForward.Height = ptForward.Y;

				// Compute trailing length relative to forward.
				// The sense is reversed.

				m_szTrailing.Width = -ptForward.X * fLengthT / fLengthF;
				// Example: forward (3,4) has length 5. A trailing length of 10 then gives trailing
				// (-6,-8).
				m_szTrailing.Height = -ptForward.Y * fLengthT / fLengthF;
			}
			else if (fLengthT > Single.Epsilon)
			{
				// There is no forward control, but there is
				// trailing control. Define the forward control
				// via the trailing control.

				m_szTrailing.Width = ptTrailing.X;
				m_szTrailing.Height = ptTrailing.Y;

				// Here fLengthF is at most Single.Epsilon, so the forward offset comes out zero or
				// nearly so, pointing opposite the trailing one.
				m_szForward.Width = -m_szTrailing.Width * fLengthF / fLengthT;
				m_szForward.Height = -m_szTrailing.Height * fLengthF / fLengthT;
			}
			else
			{
				// No control provided to base control point.
				m_szForward.Width = ptForward.X;
				// Both handles have zero length. Negating keeps the pair opposite and still zero.
				m_szForward.Height = ptForward.Y;
				
				m_szTrailing.Width = -m_szForward.Width;
				m_szTrailing.Height = -m_szForward.Height;
			}
			
			// The converted point reports to the same owner as the source it replaces.
			m_Notify = Source.GetNotify ();
		}


		///
		/// Method : GetForwardLength() float
		///
		/// Compute the length of the forward vector.
		///
		private float	 GetForwardLength()
		{
			return (float)Math.Sqrt ((m_szForward.Width * m_szForward.Width) +
				(m_szForward.Height * m_szForward.Height));
		}
		
		///
		/// Method : GetTrailingLength() float
		///
		/// Compute the length of the trailing vector.
		///
		private float GetTrailingLength()
		{
			return (float)Math.Sqrt ((m_szTrailing.Width * m_szTrailing.Width) +
				(m_szTrailing.Height * m_szTrailing.Height));
		}

		///
		/// Method : GetLength (pt) float
		///
		/// Compute simple length of specified point.
		///
		private float	GetLength (PointF pt)
		{
			return (float)Math.Sqrt ((pt.X * pt.X) + (pt.Y * pt.Y));
		}


		///
		/// Method : NotifyChange() void
		///
		/// Notifies that the control point has changed value.
		///
		private void	NotifyChange()
		{
			if (m_Notify != null)
				m_Notify.OnValueChanged();
		}	
		

		/// <summary>
		/// Get the trailing control point relative to the data point.
		/// </summary>
		public PointF GetTrailingPoint(PointF ptData)
		{
			return new PointF(ptData.X + m_szTrailing.Width,
				ptData.Y + m_szTrailing.Height);
		}

		/// <summary>
		/// Get the following control point relative to the data point.
		/// </summary>
		public PointF GetFollowingPoint(PointF ptData)
		{
			return new PointF (ptData.X + m_szForward.Width, ptData.Y + m_szForward.Height);
		}

		/// <summary>
		/// Set the notification interface.
		/// </summary>
		public void SetNotify(IChangeNotify Notify) 
		{
			m_Notify = Notify;
		}

		/// <summary>
		/// Get the notification interface.
		/// </summary>
		public IChangeNotify	GetNotify() 
		{
			return m_Notify;
		}

		/// <summary>
		/// Get the type of the control point.
		/// </summary>
		public ControlPointBase.EType GetControlPointType()
		{
			return ControlPointBase.EType.Smooth;
		}

		///
		/// Save the specified control point as an XML document.
		///
		public void Save(XmlTextWriter xmlDoc)
		{
			xmlDoc.WriteStartElement ("control-point");
			xmlDoc.WriteAttributeString ("type", GetType().Name);
			xmlDoc.WriteAttributeString ("dXF", XmlConvert.ToString (m_szForward.Width));
			xmlDoc.WriteAttributeString ("dYF", XmlConvert.ToString (m_szForward.Height));
			xmlDoc.WriteAttributeString ("dXT", XmlConvert.ToString (m_szTrailing.Width));
			xmlDoc.WriteAttributeString ("dYT", XmlConvert.ToString (m_szTrailing.Height));
			xmlDoc.WriteEndElement ();
		}
	}

	///
	/// Class : CuspControlPoint
	///
	/// Implementation of a control point allowing the opposing control points 
	/// to be defined arbitrarily. This may be thought of as two spline definition
	/// which meet at a data point. 
	///
	public partial class CuspControlPoint : IControlPoint
	{
		SizeF					m_szForward;
		SizeF					m_szTrailing;
		IChangeNotify 			m_Notify;

		/// <summary>
		/// Copies both offsets of the source unchanged, so converting to a cusp never moves a
		/// handle.
		/// </summary>
		public CuspControlPoint(IControlPoint Source)
		{
			PointF ptForward;
			PointF ptTrailing;

			ptForward = Source.GetFollowingPoint (new PointF(0, 0));
			ptTrailing = Source.GetTrailingPoint (new PointF(0, 0));

			m_szForward.Width = ptForward.X;
			m_szForward.Height = ptForward.Y;

			m_szTrailing.Width = ptTrailing.X;
			m_szTrailing.Height = ptTrailing.Y;

			m_Notify = Source.GetNotify ();
		}

		///
		/// Method : NotifyChange() void
		///
		/// Notifies that the control point has changed value.
		///
		private void	NotifyChange()
		{
			if (m_Notify != null)
				m_Notify.OnValueChanged();
		}	

		///
		/// Method : GetForwardLength() float
		///
		/// Compute the length of the forward vector.
		///
		private float	 GetForwardLength()
		{
			return (float)Math.Sqrt ((m_szForward.Width * m_szForward.Width) +
				(m_szForward.Height * m_szForward.Height));
		}
		
		///
		/// Method : GetTrailingLength() float
		///
		/// Compute the length of the trailing vector.
		///
		private float GetTrailingLength()
		{
			return (float)Math.Sqrt ((m_szTrailing.Width * m_szTrailing.Width) +
				(m_szTrailing.Height * m_szTrailing.Height));
		}

		/// <summary>
		/// Get the trailing control point relative to the data point.
		/// </summary>
		public PointF GetTrailingPoint(PointF ptData)
		{
			return new PointF(ptData.X + m_szTrailing.Width, ptData.Y + m_szTrailing.Height);
		}

		/// <summary>
		/// Get the following control point relative to the data point.
		/// </summary>
		public PointF GetFollowingPoint(PointF ptData)
		{
			return new PointF(ptData.X + m_szForward.Width, ptData.Y + m_szForward.Height);
		}

		/// <summary>
		/// Set the notification interface.
		/// </summary>
		public void SetNotify(IChangeNotify Notify) 
		{
			m_Notify = Notify;
		}

		/// <summary>
		/// Get the notification interface.
		/// </summary>
		public IChangeNotify	GetNotify() 
		{
			return m_Notify;
		}

		/// <summary>
		/// Get the type of the control point.
		/// </summary>
		public ControlPointBase.EType GetControlPointType()
		{
			return ControlPointBase.EType.Cusp;
		}

		///
		/// Save the specified control point as an XML document.
		///
		public void Save(XmlTextWriter xmlDoc)
		{
			xmlDoc.WriteStartElement ("control-point");
			// Same attributes as SmoothControlPoint. Only the type attribute tells the two apart
			// in the file.
			xmlDoc.WriteAttributeString ("type", GetType().Name);
			xmlDoc.WriteAttributeString ("dXF", XmlConvert.ToString (m_szForward.Width));
			xmlDoc.WriteAttributeString ("dYF", XmlConvert.ToString (m_szForward.Height));
			xmlDoc.WriteAttributeString ("dXT", XmlConvert.ToString (m_szTrailing.Width));
			xmlDoc.WriteAttributeString ("dYT", XmlConvert.ToString (m_szTrailing.Height));
			xmlDoc.WriteEndElement ();
		}
	}

}
