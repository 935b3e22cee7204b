/*
 * Holds the ordered data points of one curve segment in a collection built with the series' change
 * notifier. It reads and writes them as a segment element with data-point children, kept in
 * document order.
 */
using System.Collections;
using System.Xml;
using Obvolin.Exceptions;
using Obvolin.Parsing;

namespace Obvolin.Tracing.BezierCurve
{
	public class SeriesSegment
	{
		private DataPointCollection	m_DataPoints;		
		public SeriesSegment(IChangeNotify Notify)
		{
			m_DataPoints = new DataPointCollection(Notify);
		}
		public SeriesSegment(XmlNode xnSegment,IChangeNotify Notify)
		{
			m_DataPoints	=	new DataPointCollection(Notify);

			XmlNodeList	xnl			=	xnSegment.SelectNodes("data-point");

			IEnumerator	xnData	=	xnl.GetEnumerator();

			while (xnData.MoveNext())
			{
				// Points are added in XML order, and a data-point element that fails to parse
				// throws out of the constructor so no segment is built.
				DataPoint DP		=	new DataPoint((XmlNode)xnData.Current);
				m_DataPoints.Add(DP);
			}
		}

		
		public DataPointCollection	DataPoints
		{
			get
			{
				return m_DataPoints;
			}
		}
		public void		Save(XmlTextWriter xmlDoc)
		{
			xmlDoc.WriteStartElement("segment");

				DataPointCollection.DataPointCollectionEnumerator	Data	=	m_DataPoints.GetEnumerator();

				while (Data.MoveNext())
				{
					// Each point writes its own data-point element inside segment.
					Data.Current.Save(xmlDoc);
				}

			xmlDoc.WriteEndElement();//segment
		}
	}
}
