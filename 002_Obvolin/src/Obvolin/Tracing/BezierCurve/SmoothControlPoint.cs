/*
 * Keeps a smooth control point, whose two handles may differ in length but are kept in opposite
 * directions so the curve has no kink at the data point. Moving one handle re-aims the other onto
 * the opposite side while keeping that other handle's length. It can be built empty, from another
 * control point, or from a control-point element with the same four attributes a cusp point uses.
 * Every setter reports through the optional IChangeNotify.
 */
using System;
using System.Xml;
using System.Drawing;
using Obvolin.Parsing;
using Obvolin.Exceptions;
using Obvolin.Tracing;

namespace Obvolin.Tracing.BezierCurve
{
	public class SmoothControlPoint	:	IControlPoint
	{
		private SizeF	m_szForward;
		private SizeF	m_szTrailing;
		private IChangeNotify	m_Notify;

		public SmoothControlPoint()
		{
			m_szForward	=	new SizeF(0,0);
			m_szTrailing=	new SizeF(0,0);
		}

		public SmoothControlPoint(IControlPoint	Source)
		{
			// Reading at the origin gives the source's raw handle offsets.
			PointF	ptFollowing	=	Source.GetFollowingPoint(new PointF(0,0));
			PointF	ptTrailing	=	Source.GetTrailingPoint(new PointF(0,0));

			float	fForward	=	GetLength(ptFollowing);
			float	fTrailing	=	GetLength(ptTrailing);

			// A following handle with length sets the direction, and the trailing handle keeps its
			// length but flips to the opposite side. Following (3,4) and trailing (0,2) give
			// trailing (-1.2,-1.6).
			if (fForward > float.Epsilon)
			{
				m_szForward.Width	=	ptFollowing.X ;
				m_szForward.Height	=	ptFollowing.Y ;
				
				m_szTrailing.Width	=	-ptFollowing.X * fTrailing/ fForward;
				m_szTrailing.Height	=	-ptFollowing.Y * fTrailing/ fForward;
			}
			else if (fTrailing > float.Epsilon)
			{
				m_szTrailing.Width	=	ptTrailing.X ;
				m_szTrailing.Height	=	ptTrailing.Y ;
				
				m_szForward.Width	=	-m_szTrailing.Width * fForward/ fTrailing;
				m_szForward.Height	=	-m_szTrailing.Height * fForward / fTrailing;
			}
			else
			{
				// Both handles are near zero, so the trailing one is just the mirror of the
				// forward one.
				m_szForward.Width	=	ptFollowing.X ;
				m_szForward.Height	=	ptFollowing.Y ;

				m_szTrailing.Width	= -	m_szForward.Width;
				m_szTrailing.Height	= -	m_szForward.Height;
				
			}
			m_Notify		=	Source.GetNotify();
		}

		
		public SmoothControlPoint(XmlNode	xnControlPoint)
		{
			m_szForward		=	new SizeF(0,0);
			m_szTrailing	=	new SizeF(0,0);

			string			strAttrVal;
			XmlNode			xnAttrib;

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
			// The new trailing offset is stored first, then the forward handle turns to the
			// opposite side at its old length. Forward (4,0) with new trailing (0,-2) gives
			// forward (0,4).
			m_szTrailing	=	new SizeF(ptTrailing.X-ptData.X,ptTrailing.Y-ptData.Y);
			float	fForward	=	GetForwardLength();
			float	fTrailing	=	GetTrailingLength();
			
			// A zero-length trailing handle has no direction, so the forward handle stays as it
			// was and no division by zero happens.
			if (fTrailing > float.Epsilon)
			{
				m_szForward.Width	=	-m_szTrailing.Width * fForward/fTrailing;
				m_szForward.Height	=	-m_szTrailing.Height * fForward/fTrailing;
			}
			NotifyChange();
		}

		public void		SetFollowingPoint(PointF ptData,PointF ptFollowing)
		{
			m_szForward	=	new SizeF(ptFollowing.X-ptData.X,ptFollowing.Y-ptData.Y);
			float	fForward	=	GetForwardLength();
			float	fTrailing	=	GetTrailingLength();

			// Same rule in reverse: a zero-length forward handle leaves the trailing handle
			// unchanged.
			if (fForward > float.Epsilon)
			{
				m_szTrailing.Width	=	-m_szForward.Width * fTrailing/fForward;
				m_szTrailing.Height	=	-m_szForward.Height * fTrailing/fForward;
			}
			
			NotifyChange();
		}

		/// <summary>
		/// Only the two handle ends are bounded. While the handles stay opposite, as the setters
		/// keep them, the data point lies between them and so inside the box.
		/// </summary>
		public RectangleF	GetBounds(PointF ptCurve)
		{
			PointF	ptFollowing	=	GetFollowingPoint(ptCurve);
			PointF	ptTrailing	=	GetTrailingPoint(ptCurve);

			PointF	ptLow		=	new	PointF(Math.Min(ptTrailing.X,ptFollowing.X),Math.Min(ptTrailing.Y,ptFollowing.Y));
			PointF	ptHigh		=	new	PointF(Math.Max(ptTrailing.X,ptFollowing.X),Math.Max(ptTrailing.Y,ptFollowing.Y));

			return new RectangleF	(	ptLow.X,
										ptLow.Y,
										ptHigh.X-ptLow.X,
										ptHigh.Y-ptLow.Y
									);
		}
		private float	GetForwardLength()
		{
			return	(float)Math.Sqrt(m_szForward.Width*m_szForward.Width + m_szForward.Height*m_szForward.Height);
		}
		private float	GetTrailingLength()
		{
			return	(float)Math.Sqrt(m_szTrailing.Width*m_szTrailing.Width + m_szTrailing.Height*m_szTrailing.Height);
		}

		/// <summary>
		/// Used only by the copy constructor, where the handles are read as points relative to the
		/// origin.
		/// </summary>
		private float GetLength(PointF pt)
		{
            return (float)Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y);
		}
		private void	NotifyChange()
		{
			if (m_Notify != null)
			{
				m_Notify.OnValueChanged();
			}
		}

		public PointF	GetTrailingPoint(PointF ptData)
		{
			return new PointF(ptData.X + m_szTrailing.Width,ptData.Y+m_szTrailing.Height);
		}
		public PointF	GetFollowingPoint(PointF ptData)
		{
			return	new PointF(ptData.X + m_szForward.Width,ptData.Y+m_szForward.Height);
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
			return ControlPointBase.EType.Smooth;
		}

		/// <summary>
		/// The type attribute is the runtime class name, which DataPoint matches to pick this
		/// constructor.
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
