/*
 * Carries one hit-test answer: the object hit, an integer priority, extra info and the cursor to
 * show, all set only in the constructor.
 */
using System.Windows.Forms;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;

namespace Obvolin
{
	public class HitResult
	{
		object m_oHit;
		int m_nPriority;
		object m_oInfo;
		Cursor m_Cursor;

		/// <summary>
		/// Finer parts get larger values than the objects they belong to, such as an axis tick at
		/// 510 against an axis at 500, or a series control point at 506 against a series at 400.
		/// </summary>
		public const int nPr_Series = 400;
		public const int nPr_Axis = 500;
		public const int nPr_SeriesPoint = 505;
		public const int nPr_SeriesControlPoint = 506;
		public const int nPr_AxisTick = 510;

		public HitResult(object oHit, int nPriority, object oInfo, Cursor Cursor)
		{
			m_oHit = oHit;
			m_nPriority = nPriority;
			m_oInfo = oInfo;
			m_Cursor = Cursor;
		}

		public Cursor GetCursor()
		{
			return m_Cursor;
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
				// Throws NullReferenceException if the result was built with a null hit object.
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
