/*
 * Carries one hit-test outcome: the object hit, its priority number, extra info about the hit, and
 * a cursor resource name. All four are fixed at construction and are only read afterwards.
 */
using System.Windows.Forms;

namespace Obvolin
{
	public class HitResult
	{
		public const int nPr_Series = 400, nPr_Axis = 500, nPr_SeriesPoint = 505, nPr_SeriesControlPoint = 506, nPr_AxisTick = 510;

		private object		m_oHit;
		private int			m_nPriority;
		private object		m_oInfo;
		private string		m_strCursor;

		public HitResult(object oHit, int nPriority, object oInfo, string strCursor)
		{
			m_oHit = oHit;
			m_nPriority = nPriority;
			m_oInfo = oInfo;
			m_strCursor = strCursor;
		}

		/// <summary>
		/// Builds a new Cursor from the embedded resource named by m_strCursor, looked up relative
		/// to the HitResult type's namespace, so the resource must exist in this assembly.
		/// </summary>
		public Cursor GetCursor()
		{
			return new Cursor(this.GetType(), m_strCursor);
		}

		public int Priority
		{
			get
			{
				return m_nPriority;
			}
		}
		public string HitObjectType
		{
			get
			{
				return m_oHit.GetType().ToString();
			}
		}
		public object HitObject
		{
			get
			{
				return m_oHit;
			}
		}
		public object HitObjectInfo
		{
			get
			{
				return m_oInfo;
			}
		}
	}
}
