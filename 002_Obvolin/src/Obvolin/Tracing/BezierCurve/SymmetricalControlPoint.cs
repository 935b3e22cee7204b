/*
 * Keeps a symmetrical control point as one offset, with the following handle at the data point
 * plus it and the trailing handle at the data point minus it. So the two handles always have equal
 * length and opposite direction. Setting either handle rewrites the shared offset, which moves the
 * other handle as its mirror. It loads from and saves to dX and dY attributes, and the setters and
 * Size report through the optional IChangeNotify.
 */
using System;
using System.Xml;
using System.Drawing;
using Obvolin.Parsing;
using Obvolin.Exceptions;

namespace Obvolin.Tracing.BezierCurve
{
	public class SymmetricalControlPoint	:	IControlPoint
	{
		private SizeF		m_szControlPoint;
		private IChangeNotify	m_Notify;

		public SymmetricalControlPoint()
		{
			m_szControlPoint	=	new SizeF(0,0);
		}

		public SymmetricalControlPoint(IControlPoint	Source)
		{
			// Only the source's following offset is kept and its trailing handle becomes the
			// mirror. A cusp with following (3,0) and trailing (0,2) ends up with trailing (-3,0).
			PointF	ptFollowing	=	Source.GetFollowingPoint(new PointF(0,0));
			m_szControlPoint.Width	=	ptFollowing.X;
			m_szControlPoint.Height	=	ptFollowing.Y;

			m_Notify		=	Source.GetNotify();
		}

		public SymmetricalControlPoint(XmlNode	xnControlPoint)
		{
			m_szControlPoint	=	new SizeF(0,0);
			string			strAttrVal;
			XmlNode			xnAttrib;

			// Two attributes, dX and dY, unlike the four of cusp and smooth points, so the type
			// attribute decides which constructor is used.
			xnAttrib		=	xnControlPoint.SelectSingleNode("control-point/@dX");
			strAttrVal		=	xnAttrib.Value;
			m_szControlPoint.Width	=	ParseUtilities.ParseFloat(strAttrVal,"control-point/@dX"); 

			xnAttrib		=	xnControlPoint.SelectSingleNode("control-point/@dY");
			strAttrVal		=	xnAttrib.Value;
			m_szControlPoint.Height	=	ParseUtilities.ParseFloat(strAttrVal,"control-point/@dY"); 
			
		}

		public SizeF	Size
		{
			get
			{
				return m_szControlPoint;
			}
			set
			{
				m_szControlPoint	=	value;
				NotifyChange();
			}
		}

		/// <summary>
		/// The data point is the midpoint of the two handle ends, so it always lies inside this
		/// box.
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
		public void		SetTrailingPoint(PointF ptData,PointF ptTrailing)
		{
			// Negated because the trailing handle sits at the data point minus the offset. Data
			// (5,5) with trailing (3,6) stores (2,-1), which puts the following handle at (7,4).
			m_szControlPoint	=	new SizeF(-(ptTrailing.X-ptData.X),-(ptTrailing.Y-ptData.Y));
			NotifyChange();
		}

		public void		SetFollowingPoint(PointF ptData,PointF ptFollowing)
		{
			m_szControlPoint	=	new SizeF(ptFollowing.X-ptData.X,ptFollowing.Y-ptData.Y);
			NotifyChange();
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
			return new PointF(ptData.X - m_szControlPoint.Width,ptData.Y-m_szControlPoint.Height);
		}
		public PointF	GetFollowingPoint(PointF ptData)
		{
			return	new PointF(ptData.X + m_szControlPoint.Width,ptData.Y+m_szControlPoint.Height);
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
			return ControlPointBase.EType.Symmetrical;
		}

		public void		Save(XmlTextWriter xmlDoc)
		{
			//<control-point	type="?" dX="?" dY="?"/>
			xmlDoc.WriteStartElement("control-point");

				xmlDoc.WriteAttributeString("type",GetType().Name);
				xmlDoc.WriteAttributeString("dX",XmlConvert.ToString(m_szControlPoint.Width));
				xmlDoc.WriteAttributeString("dY",XmlConvert.ToString(m_szControlPoint.Height));

			xmlDoc.WriteEndElement();
		}
	}
}
