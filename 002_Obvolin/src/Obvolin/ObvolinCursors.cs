/*
 * Loads the editor's mouse cursors from embedded .cur resources and hands them out through static
 * read-only properties. Initialize must run before any property is read; until then every property
 * returns null. Each cursor is built with new Cursor(Type, string), which looks the name up among
 * the manifest resources of the assembly holding the given form's type, scoped by that type's
 * namespace, so the files must be embedded beside that form. Several names share one file, and two
 * properties return the same object.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin
{
	internal class ObvolinCursors
	{
		/// <summary>
		/// Resource names relative to the form type's namespace; the grab, grabbed and series names
		/// all point at the same file.
		/// </summary>
		private const string strNodeCursor = "Cursors.Node.cur";
		private const string strGrabCursor = "Cursors.Series Move.cur";
		private const string strGrabbedCursor = "Cursors.Series Move.cur";
		private const string strSeriesCursor = "Cursors.Series Move.cur";
		private const string strControlPointCursor = "Cursors.Control Node.cur";
		private const string strNodeRemover = "Cursors.Node Remover.cur";
		private const string strNodeRemoverHit = "Cursors.Node Remover Hit.cur";
		private const string strNodeRemoverCurveHit = "Cursors.Node Remover Curve.cur";
		private const string strNodeAdder = "Cursors.Node Adder.cur";
		private const string strNodeAdderHit = "Cursors.Node Adder Hit.cur";
		private const string strNodeAdderCurveInsert = "Cursors.Node Adder Curve Insert.cur";
		private const string strNodeAdderCurveHit = "Cursors.Node Adder Curve.cur";
		private const string strAddPoint = "Cursors.Add Point.cur";
		private const string strBezierAppendPoint = "Cursors.Node Adder Curve.cur";
		private const string strScatterRemoveHit = "Cursors.Node Remover Scatter.cur";

		private static Cursor ms_AxisNodeHit;		// Hovering over axis node
		private static Cursor ms_AxisHit;			// Hovering over axis

		private static Cursor ms_BezierNode;		// Hovering over a bezier node
		private static Cursor ms_BezierControl;		// Hovering over a bezier control point
		private static Cursor ms_BezierAddModeInsert;	// We are in add/insert mode on a curve
		private static Cursor ms_BezierAppendPoint;
		private static Cursor ms_BezerRemoveHit;	// We are in remove mode on a curve
		private static Cursor ms_SeriesMove;		// Can move a series
		private static Cursor ms_RemoveMode;		// In remove mode
		private static Cursor ms_AddMode;			// In add mode

		private static Cursor ms_ScatterNode;		// Hovering over point
		private static Cursor ms_ScatterRemoveHit;	// Hovering over deletable point
		private static Cursor ms_ScatterAddMode;	// Hovering over blank area

		/// <summary>
		/// Each cursor is created from the form's type, not the form itself. If a resource cannot
		/// be found the Cursor constructor fails, and fields assigned later in the sequence keep
		/// their earlier value.
		/// </summary>
		internal static void Initialize(System.Windows.Forms.Form Form)
		{
			// Create all cursors for bezier series
			ms_BezierControl = new Cursor(Form.GetType(), strControlPointCursor);
			ms_BezierNode = new Cursor(Form.GetType(),	strNodeCursor);
			ms_BezerRemoveHit = new Cursor(Form.GetType(),strNodeRemoverCurveHit);
			ms_BezierAddModeInsert = new Cursor(Form.GetType(),strNodeAdderCurveInsert);
			ms_BezierAppendPoint = new Cursor(Form.GetType(),strBezierAppendPoint);

			// Scatter series cursors
			ms_ScatterAddMode = new Cursor(Form.GetType(),strAddPoint);
			ms_ScatterRemoveHit = new Cursor(Form.GetType(),strScatterRemoveHit);
			// Same file as the scatter add-mode cursor, but loaded as a separate Cursor object.
			ms_ScatterNode = new Cursor(Form.GetType(),strAddPoint);

			// Cursors for bezier and scatter series
			ms_SeriesMove = new Cursor(Form.GetType(),strSeriesCursor);
			ms_RemoveMode = new Cursor(Form.GetType(),strNodeRemover);
			ms_AddMode = new Cursor(Form.GetType(),strNodeAdder);

			// Cursors for axis edit mode
			ms_AxisNodeHit = new Cursor(Form.GetType(),strNodeCursor);
			// strGrabCursor names the same file as strSeriesCursor.
			ms_AxisHit = new Cursor(Form.GetType(),strGrabCursor);
		}

		public static Cursor BezierNodeHit
		{
			get {return ms_BezierNode;}
		}

		/// <summary>
		/// Property name kept as spelled; it returns the bezier control point cursor.
		/// </summary>
		public static Cursor BezerControlHit
		{
			get {return ms_BezierControl;}
		}

		public static Cursor BezierInsertPoint
		{
			get {return ms_BezierAddModeInsert;}
		}

		public static Cursor BezierAppendPoint
		{
			get {return ms_BezierAppendPoint;}
		}

		public static Cursor BezierRemoveModeHit
		{
			get {return ms_BezerRemoveHit;}
		}

		/// <summary>
		/// Returns the same ms_SeriesMove object as SeriesMove, so both properties always give the
		/// identical cursor.
		/// </summary>
		public static Cursor BezierSeriesHit
		{
			get {return ms_SeriesMove;}
		}

		public static Cursor ScatterNodeHit
		{
			get {return ms_ScatterNode;}
		}

		public static Cursor ScatterAddMode
		{
			get {return ms_ScatterAddMode;}
		}

		public static Cursor ScatterRemoveModeHit
		{
			get {return ms_ScatterRemoveHit;}
		}

		public static Cursor SeriesMove
		{
			get {return ms_SeriesMove;}
		}

		public static Cursor RemoveMode
		{
			get {return ms_RemoveMode;}
		}

		public static Cursor AddMode
		{
			get {return ms_AddMode;}
		}

		public static Cursor AxisNodeHit
		{
			get {return ms_AxisNodeHit;}
		}

		public static Cursor AxisHit
		{
			get {return ms_AxisHit;}
		}
	}
}
