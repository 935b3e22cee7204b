/*
 * Stores a cusp control point, whose trailing and following handles are two independent offsets
 * from the data point, so moving one never changes the other. Offsets come from zero defaults,
 * from another control point, or from a control-point XML element, and Save writes them back under
 * the same attribute names. Handle positions are always the data point plus the offset, so both
 * handles travel with the data point. Each setter reports through the optional IChangeNotify.
 */
using System;
using System.Xml;
using System.Drawing;
using Obvolin.Parsing;
using Obvolin.Exceptions;

namespace Obvolin.Tracing.BezierCurve
{
	public class CuspControlPoint	:	IControlPoint
	{
		private SizeF	m_szForward;
		private SizeF	m_szTrailing;
		private IChangeNotify	m_Notify;

		public CuspControlPoint()
		{
			m_szForward	=	new SizeF(0,0);
			m_szTrailing=	new SizeF(0,0);
		}

		public CuspControlPoint(IControlPoint	Source)
		{
			// Asking for the handles relative to (0,0) yields the source's raw offsets whatever
			// its type, and both are copied as they are. A symmetrical source with offset (3,4)
			// becomes trailing (-3,-4) and following (3,4).
			PointF	ptFollowing	=	Source.GetFollowingPoint(new PointF(0,0));
			PointF	ptTrailing	=	Source.GetTrailingPoint(new PointF(0,0));

			m_szForward.Width	=	ptFollowing.X;
			m_szForward.Height	=	ptFollowing.Y;
			
			m_szTrailing.Width	=	ptTrailing.X;
			m_szTrailing.Height	=	ptTrailing.Y;

			// The notifier is carried over so the replacement reports to the same listener.
			m_Notify		=	Source.GetNotify();
		}

		
		public CuspControlPoint(XmlNode	xnControlPoint)
		{
			m_szForward		=	new SizeF(0,0);
			m_szTrailing	=	new SizeF(0,0);

			string			strAttrVal;
			XmlNode			xnAttrib;

			// The XPath is relative to the data-point element that DataPoint passes in, not to the
			// control-point element itself.
			xnAttrib		=	xnControlPoint.SelectSingleNode("control-point/@dXF");
			strAttrVal		=	xnAttrib.Value;
			m_szForward.Width	 =	ParseUtilities.ParseFloat(strAttrVal,"control-point/@dXF"); 

			xnAttrib		=	xnControlPoint.SelectSingleNode("control-point/@dYF");
			strAttrVal		=	xnAttrib.Value;
			m_szForward.Height	=	ParseUtilities.ParseFloat(strAttrVal,"control-point/@dYF"); 

			xnAttrib		=	xnControlPoint.SelectSingleNode("control-point/@dXT");
			strAttrVal		=	xnAttrib.Value;
			m_szTrailing.Width =	ParseUtilities.ParseFloat(strAttrVal,"control-point/@dXT"); 

			xnAttrib		=	xnControlPoint.SelectSingleNode("control-point/@dYT");
			strAttrVal		=	xnAttrib.Value;
			m_szTrailing.Height=	ParseUtilities.ParseFloat(strAttrVal,"control-point/@dYT"); 
			
		}

		public void		SetTrailingPoint(PointF ptData,PointF ptTrailing)
		{
			// Stored as an offset from the data point: data (5,5) with trailing (2,7) stores
			// (-3,2). The forward offset is left alone, which is what keeps the corner sharp.
			m_szTrailing	=	new SizeF(ptTrailing.X-ptData.X,ptTrailing.Y-ptData.Y);
			NotifyChange();
		}

		public void		SetFollowingPoint(PointF ptData,PointF ptFollowing)
		{
			// Like the trailing setter, this changes only the forward offset.
			m_szForward	=	new SizeF(ptFollowing.X-ptData.X,ptFollowing.Y-ptData.Y);		
			NotifyChange();
		}
		private void	NotifyChange()
		{
			if (m_Notify != null)
			{
				m_Notify.OnValueChanged();
			}
		}
		private float	GetForwardLength()
		{
			return	(float)Math.Sqrt(m_szForward.Width*m_szForward.Width + m_szForward.Height*m_szForward.Height);
		}
		private float	GetTrailingLength()
		{
			return	(float)Math.Sqrt(m_szTrailing.Width*m_szTrailing.Width + m_szTrailing.Height*m_szTrailing.Height);
		}


		public PointF	GetTrailingPoint(PointF ptData)
		{
			return new PointF(ptData.X + m_szTrailing.Width,ptData.Y+m_szTrailing.Height);
		}
		public PointF	GetFollowingPoint(PointF ptData)
		{
			return	new PointF(ptData.X + m_szForward.Width,ptData.Y+m_szForward.Height);
		}
		/// <summary>
		/// The box covers the data point as well as both handle ends. With data (0,0), trailing
		/// (-2,1) and following (3,-1) it is x -2, y -1, width 5, height 2.
		/// </summary>
		public RectangleF	GetBounds(PointF ptCurve)
		{
			PointF	ptTrailing	=	GetTrailingPoint(ptCurve);
			PointF	ptFollowing	=	GetFollowingPoint(ptCurve);

			PointF	ptLow		=	new	PointF(Math.Min(ptTrailing.X,ptCurve.X),Math.Min(ptTrailing.Y,ptCurve.Y));
			ptLow.X				=	Math.Min(ptLow.X,ptFollowing.X); 
			ptLow.Y				=	Math.Min(ptLow.Y,ptFollowing.Y);

			PointF	ptHigh		=	new	PointF(Math.Max(ptTrailing.X,ptCurve.X),Math.Max(ptTrailing.Y,ptCurve.Y));
			ptHigh.X			=	Math.Max(ptHigh.X,ptFollowing.X);
			ptHigh.Y			=	Math.Max(ptHigh.Y,ptFollowing.Y);

			return new RectangleF	(	ptLow.X,
										ptLow.Y,
										ptHigh.X-ptLow.X,
										ptHigh.Y-ptLow.Y
									);
		}
		public void		SetNotify(IChangeNotify Notify)
		{
			m_Notify	=	Notify;
		}
		public IChangeNotify	GetNotify()
		{
			return m_Notify;
		}

		public ControlPointBase.EType	GetControlPointType()
		{
			return ControlPointBase.EType.Cusp;
		}

		/// <summary>
		/// The type attribute is the runtime class name, which DataPoint matches when loading.
		/// </summary>
		public void		Save(XmlTextWriter xmlDoc)
		{

			//<control-point	type="?" dXF="?" dYF="?" dXT="?" dYT="?"/>
			xmlDoc.WriteStartElement("control-point");

				xmlDoc.WriteAttributeString("type",GetType().Name);
				xmlDoc.WriteAttributeString("dXF",XmlConvert.ToString(m_szForward.Width));
				xmlDoc.WriteAttributeString("dYF",XmlConvert.ToString(m_szForward.Height));
				xmlDoc.WriteAttributeString("dXT",XmlConvert.ToString(m_szTrailing.Width));
				xmlDoc.WriteAttributeString("dYT",XmlConvert.ToString(m_szTrailing.Height));
			xmlDoc.WriteEndElement();
		}
	}


}
