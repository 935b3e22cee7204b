/*
 * Builds series of the two known kinds: new ones tied to axes, or ones read from a series XML
 * element. Type names are matched case-insensitively against the Bezier and Scatter constants, and
 * an unknown name throws.
 */
using System;
using Obvolin.Tracing.Axis;
using Obvolin.Tracing.BezierCurve;
using Obvolin.Tracing.ScatterSeries;
using System.Xml;
using Obvolin.Exceptions;

namespace Obvolin.Tracing
{
	public class SeriesFactory
	{
		public const string		Bezier			= "BezierCurve";
		public const string		Scatter			= "Scatter";
		public SeriesFactory()
		{
		}

		/// <summary>
		/// Unlike Create, this comparison is case-sensitive.
		/// </summary>
		public static bool CheckType(Series	s,string	strExpected)
		{
			return	string.Compare(s.TypeId,strExpected) == 0;
		}

		public static Series Create(string strSeries,AxisManager Axes)
		{
			Axis.Axis	Xaxis		=	Axes.CurrentX;
			Axis.Axis	Yaxis		=	Axes.CurrentY;
			
			// With no current X axis the first primary axis is used, and with no current Y axis
			// the first secondary axis. Axes are checked before the type name, so a missing axis
			// is reported even for an unknown type.
			if (Xaxis	==	null)
			{
				if (Axes.PrimaryAxes.Count > 0)
				{
					Xaxis	=	Axes.PrimaryAxes[0];
				}
				else
				{
					throw new ApplicationException("No X axis available. Please create an x-axis");
				}
			}
			
			if (Yaxis	==	null)
			{
				if (Axes.SecondaryAxes.Count > 0)
				{
					Yaxis	=	Axes.SecondaryAxes[0];
				}
				else
				{
					throw new	ApplicationException("No Y axis available. Please create a y-axis");
				}
			}
			
			if	(	string.Compare(strSeries,Bezier,true)	==	0)
			{
				return new	BezierCurveSeries(Xaxis,Yaxis);
			}
			else if	(	string.Compare(strSeries,Scatter,true)	==	0)
			{
				return new	ScatterSeries.ScatterSeries(Xaxis,Yaxis);
			}
			else
			{
				// The string overload throws ArgumentOutOfRangeException, while the XML overload
				// throws DocumentParseException.
				throw new ArgumentOutOfRangeException("Unrecognized series type");
			}
		}

		public static Series Create(XmlNode	xnSeries,AxisManager Axes)
		{
			XmlNode xnType	=	xnSeries.SelectSingleNode("type-id");

			// A series element with no type-id child is read as a Bezier curve.
			if	(xnType	==	null)
			{
				//for compatibility reasons
				return new	BezierCurveSeries(xnSeries,Axes);
			}

			string	strType	=	xnType.InnerText;

			if	(	string.Compare(strType,Bezier,true)	==	0)
			{
				return new	BezierCurveSeries(xnSeries,Axes);
			}
			else if	(	string.Compare(strType,Scatter,true)	==	0)
			{
				return new	ScatterSeries.ScatterSeries(xnSeries,Axes);
			}
			else
			{
				throw new DocumentParseException("Unrecognized series type");
			}

		}

	}
}
