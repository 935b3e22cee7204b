/*
 * Declares only enums, interfaces and one delegate type, with no behaviour of their own. Mouse
 * handling runs through IBehaviour and IEditor, which receive the current ImageMetrics and, for
 * IBehaviour on every event, an IUIApplication. Through IUIApplication they reach the undo
 * manager, series manager, cursor, mode, hint and dirty flag. IAction gets the same IUIApplication
 * when it is undone or redone.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Obvolin
{
	public enum EMode
	{
		Edit,
		Delete,
		Add
	} 

	public enum ETriState
	{
		True,
		False,
		Unknown
	}

	/// <summary>
	/// Every getter and setter takes the curve point it belongs to, so callers must pass the node's
	/// current position on each call.
	/// </summary>
	public interface IControlPoint
	{		
		PointF GetTrailingPoint(PointF ptData);
		PointF GetFollowingPoint(PointF ptFollowing);
		RectangleF GetBounds(PointF ptCurve);
		void SetTrailingPoint(PointF ptData, PointF ptTrailing);
		void SetFollowingPoint(PointF ptData, PointF ptFollowing);
		void SetNotify(IChangeNotify Notify);
		IChangeNotify GetNotify();
		ControlPointBase.EType GetControlPointType();
		void Save(System.Xml.XmlTextWriter xmlDoc);
	}

	// Cannot use interested notify because some classes need multiple obejects to be notified of change
	public interface IChangeNotify
	{
		void OnValueChanged();
	}

	public interface INode
	{
		/// <summary>
		/// pt is passed by ref, so an implementation can write a changed point back to the caller,
		/// who should use pt afterwards rather than its own copy.
		/// </summary>
		bool ValidatePosition(ref PointF pt, bool bConstrain);
		bool SetPosition(PointF pt);
		PointF GetPosition();
		void SetInitialPosition(PointF pt);
		/// <summary>
		/// The cursor is passed by ref, so an implementation may replace it or leave the caller's
		/// value as it was.
		/// </summary>
		void GetCursor(ref Cursor NewCursor);
		Obvolin.Tracing.Series GetSeries();
		RectangleF GetParentBoundingRectangle();
	}

	public interface IUIObject
	{
		IBehaviour GetBehaviour();
		void Draw(System.Drawing.Graphics dc, ImageMetrics Metrics, DisplayOptions Options, bool bDetail);
	}

	public interface IAction
	{
		/// <summary>
		/// The IUIApplication is handed in on each call, so an action need not hold one to refresh
		/// or reselect after undoing or redoing.
		/// </summary>
		bool Undo(IUIApplication UpdateManager);
		bool Redo(IUIApplication UpdateManager);
	}

	public interface IUIApplication
	{
		void SelectSeries(Obvolin.Tracing.Series s);
		void ShowContextMenu(ContextMenu Menu, Point Position);
		UndoManager GetUndoManager();
		SeriesManager GetSeriesManager();
		void UpdateSeriesProperties();
		void RefreshSeriesNames();
		void RefreshGraph();
		void SetCursor( Cursor NewCursor);
		EMode QueryMode();
		void SetMode(EMode NewMode);
		bool IsDirty();
		void SetDirty(bool bDirty);
		void SetHint(string strHint);
		System.Windows.Forms.Form MainWindow{get;}
	}

	public interface IBehaviour
	{
		bool OnMouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI);
		bool OnMouseUp(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI);
		bool OnMouseMove(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor, IUIApplication UI);
	}

	public interface IEditor
	{
		/// <summary>
		/// Only MouseDown receives the cursor and IUIApplication; an editor that needs them during
		/// MouseUp or MouseMove must keep what MouseDown passed.
		/// </summary>
		bool MouseDown(MouseEventArgs e, ImageMetrics Metrics, ref Cursor NewCursor,IUIApplication AppUI);
		bool MouseUp(MouseEventArgs e, ImageMetrics Metrics);
		bool MouseMove(MouseEventArgs e, ImageMetrics Metrics);
		bool EnableDone();
		bool OnDone();
		bool AllowNewNodes();
		bool AllowDeleteNodes();
		void CancelEdit();
		Cursor GetCursor();
	}

	/// <summary>
	/// Delegate type for a method with no parameters and no result, visible only inside this
	/// assembly.
	/// </summary>
	internal delegate void VoidHandler();
}
