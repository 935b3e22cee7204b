/*
 * Holds one curve data point and the control point that gives its two handle positions relative to
 * it. EPoint selects which of the three points GetPoint and SetPoint address, so drag nodes can
 * treat them alike. Changes to the data point or to the control point are reported through an
 * IChangeNotify, which the Notify setter also passes down to the control point. Loading and saving
 * use a data-point element with a value child and a control-point child.
 */
using System.Drawing;
using System.Xml;
using Obvolin.Parsing;
using Obvolin.Exceptions;

namespace Obvolin.Tracing.BezierCurve
{
	public class DataPoint
	{
		public enum	EPoint
		{
			Data				=	0,
			TrailingControl		=	1,
			FollowingControl	=	2
		}

		private PointF				m_ptData;

		private	IControlPoint		m_ControlPoint;
		private IChangeNotify		m_Notify;


		public IChangeNotify	Notify
		{
			set
			{
				m_Notify	=	value;
				// Passing the same notifier makes handle edits report too. A control point
				// assigned later through ControlPoint does not get the notifier from here.
				if (m_ControlPoint != null)
				{
					m_ControlPoint.SetNotify(value);
				}
			}
		}
		public DataPoint(PointF	ptData,IControlPoint	ControlPoint)
		{
			m_Notify		=	null;
			m_ptData		=	ptData;
			m_ControlPoint	=	ControlPoint;
		}
		public DataPoint(XmlNode	xnData)
		{
			m_ptData		=	new PointF(0,0);

			XmlNode			xnAttrib;
			string			strValue;
			xnAttrib	=	xnData.SelectSingleNode("value/@x");
			m_ptData.X	=	ParseUtilities.ParseFloat(xnAttrib.Value,"value/@x");
			
			xnAttrib	=	xnData.SelectSingleNode("value/@y");
			m_ptData.Y	=	ParseUtilities.ParseFloat(xnAttrib.Value,"value/@y");

			xnAttrib	=	xnData.SelectSingleNode("control-point/@type");
			strValue	=	xnAttrib.Value;
			// The type attribute must exactly match one of the three class names written by Save;
			// any other value aborts loading with DocumentParseException.
			if (strValue	==	"SymmetricalControlPoint")
			{
				m_ControlPoint	=	new SymmetricalControlPoint(xnData);
			}
			else
			if (strValue	==	"SmoothControlPoint")
			{
				m_ControlPoint	=	new SmoothControlPoint(xnData);
			}
			else
			if (strValue	==	"CuspControlPoint")
			{
				m_ControlPoint	=	new CuspControlPoint(xnData);
			}
			else
			{
				throw new DocumentParseException("DataPoint","Invalid data control point found.");
			}

		}

		public PointF	Data
		{
			get
			{
				return m_ptData;
			}
			set
			{
				m_ptData	=	value;
				NotifyChange();
			}
		}
		public RectangleF	Bounds
		{
			get
			{
				return m_ControlPoint.GetBounds(m_ptData);
			}

		}
		public PointF	GetPoint(EPoint	Which)
		{
			switch (Which)
			{
				case	EPoint.Data	:
					return m_ptData;
				case	EPoint.FollowingControl	:
					return m_ControlPoint.GetFollowingPoint(m_ptData);
				case	EPoint.TrailingControl	:
					return m_ControlPoint.GetTrailingPoint(m_ptData);
				default:
					// An unknown selector yields the origin instead of throwing.
					return new PointF(0,0);
			}
		}
		public void		SetPoint(EPoint Which,PointF ptNewValue)
		{
			switch (Which)
			{
				case	EPoint.Data	:
					// Goes through the property so the change is reported. Handles are stored as
					// offsets, so they move with the data point.
					Data	=	ptNewValue;
					break;
				case	EPoint.FollowingControl	:
					// The current data point is passed so the control point can store the new
					// handle as an offset from it.
					m_ControlPoint.SetFollowingPoint(m_ptData,ptNewValue);
					break;
				case	EPoint.TrailingControl	:
					m_ControlPoint.SetTrailingPoint(m_ptData,ptNewValue);
					break;
			}
		}

		public IControlPoint	ControlPoint
		{
			get
			{
				return m_ControlPoint;
			}
			set
			{
				m_ControlPoint	=	value;
				NotifyChange();
			}
		}

		private void	NotifyChange()
		{
			if (m_Notify != null)
			{
				m_Notify.OnValueChanged();
			}
		}

		public void	Save(XmlTextWriter xmlDoc)
		{
			xmlDoc.WriteStartElement("data-point");
			
			xmlDoc.WriteStartElement("value");
			
			PointWriter.WritePointAsAttribute(xmlDoc,m_ptData);
			
			xmlDoc.WriteEndElement();//value

			// The control-point element is written after value, inside data-point, where the
			// constructors look for it.
			m_ControlPoint.Save(xmlDoc);

			xmlDoc.WriteEndElement();
		}

	}

}
