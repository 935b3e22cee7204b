/*
 * Pairs a Series with an info object the caller defines; the series is fixed at construction,
 * while the info can be replaced later.
 */
namespace Obvolin
{
using System.Windows.Forms;
using Obvolin.Tracing;

	public class SeriesInfo
	{
		private Series m_Series;
		private object m_Info;
		public SeriesInfo(Series s, object Info)
		{
			m_Series = s;
			m_Info = Info;
		}

		public Series Series
		{
			get
			{
				return m_Series;
			}
		}

		public object Info
		{
			get
			{
				return m_Info;
			}
			set
			{
				m_Info = value;
			}
		}
	}
}
