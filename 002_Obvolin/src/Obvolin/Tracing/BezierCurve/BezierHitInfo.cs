/*
 * Records what a hit test on a Bezier curve series found: the kind of part hit and, for node or
 * handle hits, the data point and which of its points was hit. GetCursor maps that hit kind and
 * the current editing mode to the cursor to show.
 */
namespace Obvolin.Tracing.BezierCurve
{
	using System.Windows.Forms;
	using Obvolin;

	/// <summary>
	/// Describes what part of a Bezier curve series was hit by the cursor.
	/// </summary>
	class BezierHitInfo
	{		
		private DataPoint			m_Data;
		private DataPoint.EPoint	m_Target;
		private BezierHitInfo.EHit	m_Hit;

		public enum EHit
		{
			Curve,
			CurvePoint,
			ControlPoint
		}
		
		/// <summary>
		/// A curve-only hit leaves Data null and Target at its default, so callers check Hit before
		/// reading them.
		/// </summary>
		public BezierHitInfo( BezierHitInfo.EHit Hit)
		{
			m_Hit = Hit;
		}

		public BezierHitInfo(BezierHitInfo.EHit Hit, DataPoint Data, DataPoint.EPoint Target)
		{
			m_Data = Data;
			m_Target = Target;
			m_Hit = Hit;
		}

		public Cursor GetCursor(EMode UIMode)
		{
			switch (UIMode)
			{
				case EMode.Edit:
					switch (m_Hit)
					{
						case EHit.ControlPoint:
							return ObvolinCursors.BezerControlHit;

						case EHit.Curve:
							return ObvolinCursors.BezierSeriesHit;

						case EHit.CurvePoint:
							return ObvolinCursors.BezierNodeHit;

						default:
							return Cursors.Default;
					}
				case EMode.Add :
					switch (m_Hit)
					{
						case EHit.ControlPoint:
							return ObvolinCursors.BezerControlHit;

						case EHit.Curve:
							return ObvolinCursors.BezierInsertPoint;

						case EHit.CurvePoint:
							return ObvolinCursors.BezierNodeHit;

						default:
							return Cursors.Default;
					}
				// Only a node hit gets the remove cursor here; curve and handle hits keep the same
				// cursors as in Edit mode.
				case EMode.Delete :
					switch (m_Hit)
					{
						case EHit.ControlPoint:
							return ObvolinCursors.BezerControlHit;

						case EHit.Curve:
							return ObvolinCursors.BezierSeriesHit;

						case EHit.CurvePoint:
							return ObvolinCursors.BezierRemoveModeHit;

						default:
							return Cursors.Default;
					}
			}
			// Modes other than Edit, Add and Delete yield null rather than the default cursor.
			return null;
		}


		public DataPoint Data
		{
			get	{ return m_Data; }
		}

		public DataPoint.EPoint Target
		{
			get	{ return m_Target; }
		}

		public BezierHitInfo.EHit Hit
		{
			get	{ return m_Hit; }
		}
	}
}
