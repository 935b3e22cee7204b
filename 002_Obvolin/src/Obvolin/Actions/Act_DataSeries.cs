/*
 * Undoable edits to data series and their nodes: colour, primary and secondary axis, visibility,
 * name, deletion, ordering, bezier node insert, remove, type change and move, new series, and
 * appending points to a bezier segment or scatter series. Most actions apply their change in the
 * constructor and call UI.SetDirty(true). Undo restores the stored state and calls RestoreDirty,
 * and Redo reapplies the change and sets dirty again. Some actions also refresh the graph, the
 * series properties or the series names. Act_AddNode makes no edit until its public Do is called,
 * and Act_MoveNode records a move the mouse handler already made. Act_RemoveBezierNode and
 * Act_AddNode keep a NodeUndoHint from the series and return false from Undo and Redo when it is
 * missing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

using Obvolin.Tracing;
using Obvolin.Tracing.Axis;
using Obvolin.Tracing.BezierCurve;

namespace Obvolin.Actions
{
  #region Set colour

  /// <summary>
  /// Reads the old colour from the series at construction, so Undo restores what the series really
  /// had. The shared Do(Color) applies either colour.
  /// </summary>
  public class Act_ChangeSeriesColour : UndoActionBase, IAction
  {
    private Series m_Series;
    private Color m_clrNew;
    private Color m_clrOld;

    public Act_ChangeSeriesColour(IUIApplication UI, Series s, Color clrNew) : base(UI)
    {
      m_Series = s;
      m_clrNew = clrNew;
      m_clrOld = s.Colour;

      Do(m_clrNew);

      // Apply modification flag
      UI.SetDirty(true);
    }

    private void Do(Color clr)
    {
      m_Series.Colour = clr;
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      Do(m_clrOld);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do(m_clrNew);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion Set colour

	#region Set secondary axis

  /// <summary>
  /// The previous axis comes from the caller. Do(Axis) is shared, so Undo and Redo differ only in
  /// which stored axis they pass.
  /// </summary>
  public class Act_SetSeriesSecondaryAxis : UndoActionBase, IAction
  {
    private Series m_Series;
    private Axis m_axOld;
    private Axis m_axNew;

    public Act_SetSeriesSecondaryAxis(IUIApplication UI, Series s, Axis OldAxis, Axis NewAxis) : base(UI)
    {
      m_Series = s;
      m_axNew = NewAxis;
      m_axOld = OldAxis;

      Do(m_axNew);

      // Apply modification flag
      UI.SetDirty(true);
    }

    private void Do(Axis axNew)
    {
      m_Series.SecondaryAxis = axNew;
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      Do(m_axOld);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do(m_axNew);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      UI.SetDirty(true);

      return true;
    }

    #endregion
  }
	#endregion

	#region Set primary axis

  /// <summary>
  /// Same pattern as Act_SetSeriesSecondaryAxis, but it writes Series.PrimaryAxis.
  /// </summary>
  public class Act_SetSeriesPrimaryAxis : UndoActionBase, IAction
  {
    private Series m_Series;
    private Axis m_axOld;
    private Axis m_axNew;

    public Act_SetSeriesPrimaryAxis(IUIApplication UI, Series s, Axis OldAxis, Axis NewAxis) : base(UI)
    {
      m_Series = s;
      m_axNew = NewAxis;
      m_axOld = OldAxis;

      Do(m_axNew);

      // Apply modification flag
      UI.SetDirty(true);
    }

    private void Do(Axis axNew)
    {
      m_Series.PrimaryAxis = axNew;
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      Do(m_axOld);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do(m_axNew);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion

	#region Set Visibility

  public class Act_ChangeSeriesVisibility : UndoActionBase, IAction
  {
    /// <summary>
    /// Pairs each affected series with its visibility before the change. Do sets one value on all
    /// of them, but Undo can still restore mixed visibilities.
    /// </summary>
    private SeriesCollectionWithInfo m_Series;
    private Series.EVisibility m_NewVisibility;

    public Act_ChangeSeriesVisibility(IUIApplication UI, IEnumerator enumItems, Series.EVisibility Visibility) : base(UI)
    {
      m_Series = new SeriesCollectionWithInfo();

      // The enumerator is read only once, here. Each item is cast to Series, so an item of another
      // type throws InvalidCastException before any visibility changes.
      while (enumItems.MoveNext())
      {
        Series s = (Series)enumItems.Current;
        SeriesInfo si = new SeriesInfo(s, s.Visibility);

        m_Series.Add(si);
      }

      m_NewVisibility = Visibility;

      // Unlike most constructors in this file, this one refreshes the graph and series properties
      // after applying the change.
      Do(Visibility);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      // Apply modification flag
      UI.SetDirty(true);
    }

    private void Do(Series.EVisibility Visibility)
    {
      SeriesCollectionWithInfo.SeriesInfoEnumerator enCol = m_Series.GetEnumerator();
      while (enCol.MoveNext())
      {
        enCol.Current.Series.Visibility = Visibility;
      }
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      SeriesCollectionWithInfo.SeriesInfoEnumerator enCol = m_Series.GetEnumerator();
      while (enCol.MoveNext())
      {
        // Info is cast back to Series.EVisibility and holds the value captured in the constructor
        // for that series.
        enCol.Current.Series.Visibility = (Series.EVisibility)enCol.Current.Info;
      }

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do(m_NewVisibility);

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

  #region Rename Series

  /// <summary>
  /// The old name is read from the series before the new one is applied. Undo and Redo call
  /// RefreshSeriesNames instead of RefreshGraph.
  /// </summary>
  public class Act_RenameSeries : UndoActionBase, IAction
  {
    private Series m_Series;
    private string m_strNewName;
    private string m_strOldName;

    public Act_RenameSeries(IUIApplication UI, Series s, string strName) : base(UI)
    {
      m_Series = s;
      m_strOldName = s.Name;
      m_strNewName = strName;

      // Apply the new name
      m_Series.Name = m_strNewName;

      // Apply modification flag
      UI.SetDirty(true);
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      m_Series.Name = m_strOldName;

      UI.RefreshSeriesNames();

      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      m_Series.Name = m_strNewName;

      UI.RefreshSeriesNames();

      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

  #region Delete Series

  public class Act_DeleteSeries : UndoActionBase, IAction
  {
    #region Member Variables

    private List<Series> m_SeriesToRemove;

    #endregion

    #region Construction

    public Act_DeleteSeries(IUIApplication UI, SeriesManager Manager, IEnumerator enumSeries) : base(UI)
    {
      m_SeriesToRemove = new List<Series>();
      // All series are gathered before any removal, so Manager.Remove never runs while enumSeries
      // is still being walked.
      while(enumSeries.MoveNext())
      {
        Series s = enumSeries.Current as Series;
        m_SeriesToRemove.Add(s);
      }

      foreach(Series s in m_SeriesToRemove)
      {
        Manager.Remove(s);
      }

      // Apply modification flag
      UI.SetDirty(true);
    }

    #endregion

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      foreach(Series s in m_SeriesToRemove)
      {
        // Undo and Redo go through the manager returned by UI.GetSeriesManager(), not the Manager
        // passed to the constructor, which is not kept.
        UI.GetSeriesManager().Add(s);
      }

      UI.RefreshGraph();

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      foreach(Series s in m_SeriesToRemove)
      {
        UI.GetSeriesManager().Remove(s);
      }

      UI.RefreshGraph();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

  #region Series Reordering

  public class Act_ShuffleSeriesOrder : UndoActionBase, IAction
  {
    #region Member Variables

    private List<Series> m_SeriesToShuffle;
    private SeriesManager m_Manager;
    private bool m_bShuffleUp;

    #endregion

    #region Construction

    public Act_ShuffleSeriesOrder(IUIApplication UI, SeriesManager Manager, IEnumerator enumSeries, bool bShuffleUp)
      : base(UI)
    {
      m_Manager = Manager;

      // Series are kept in the order enumSeries yields them. Shuffle walks that list forwards when
      // moving up and backwards when moving down, so adjacent series given in list order move as a
      // block.
      m_SeriesToShuffle = new List<Series>();
      while (enumSeries.MoveNext())
      {
        Series s = enumSeries.Current as Series;
        m_SeriesToShuffle.Add(s);
      }

      m_bShuffleUp = bShuffleUp;

      Do(m_bShuffleUp);

      // Apply modification flag
      UI.SetDirty(true);
    }

    #endregion

    #region IAction Members

    private void Do(bool bShuffleUp)
    {
      m_Manager.Shuffle(m_SeriesToShuffle, bShuffleUp);
    }

    public bool Undo(IUIApplication UI)
    {
      // Undo moves the same series one step the other way instead of restoring saved positions.
      Do(!m_bShuffleUp);

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do(m_bShuffleUp);

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

  #region Remove Node

  public class Act_RemoveBezierNode : UndoActionBase, IAction
  {
    private BezierCurveSeries m_Series;
    private NodeUndoHint m_Hint;  // info needed to restore the node

    public Act_RemoveBezierNode(IUIApplication UI, BezierCurveSeries s, Tracing.BezierCurve.DataPoint Node) : base(UI)
    {
      // m_Hint starts as null, and RemoveNode fills it through the ref parameter with what is
      // needed to restore or repeat the removal.
      m_Series = s;

      // Call implementation function. It will give us some info needed to undo/redo 
      // later (stored in the NodeUndoHint object)
      m_Series.RemoveNode(Node, ref m_Hint);

      // Apply modification flag
      UI.SetDirty(true);
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      // A null hint means RemoveNode gave nothing to undo with. Returning false leaves both the
      // series and the dirty flag untouched.
      if (m_Hint == null)
      {
        return false;
      }
      m_Series.RestoreNode(m_Hint);

      // It's very unlikely that this appears on the selected series anyway, but
      // it might be the case in the future
      UI.RefreshGraph();

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      if (m_Hint == null)
      {
        return false;
      }
      // Redo removes by the stored hint, not by the DataPoint passed to the constructor, because
      // that DataPoint is not kept.
      m_Series.RemoveNode(m_Hint);

      // It's very unlikely that this appears on the selected series anyway, but
      // it might be the case in the future
      UI.RefreshGraph();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

  #region Add Node

  public class Act_AddNode : UndoActionBase, IAction
  {
    private BezierCurveSeries m_Series;
    private NodeUndoHint m_Hint;

    /// <summary>
    /// Only marks the document dirty. No node is inserted until the caller calls Do with a
    /// reference point.
    /// </summary>
    public Act_AddNode(IUIApplication UI, BezierCurveSeries s) : base(UI)
    {
      m_Series = s;

      // Apply modification flag
      UI.SetDirty(true);
    }

    #region IAction Members

    /// <summary>
    /// Inserts a node for ptReference and fills m_Hint, then returns the new DataPoint. It must run
    /// before Undo or Redo can succeed.
    /// </summary>
    public Obvolin.Tracing.BezierCurve.DataPoint Do(PointF ptReference)
    {
      return m_Series.InsertNode(ptReference, ref m_Hint);
    }

    public bool Undo(IUIApplication UI)
    {
      if(m_Hint == null)
      {
        return false;
      }
      // Undo removes by the hint that Do filled and Redo restores it, the reverse pairing of
      // Act_RemoveBezierNode.
      m_Series.RemoveNode(m_Hint);

      // It's very unlikely that this appears on the selected series anyway, but
      // it might be the case in the future
      UI.RefreshGraph();

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      if (m_Hint == null)
      {
        return false;
      }
      m_Series.RestoreNode(m_Hint);

      // It's very unlikely that this appears on the selected series anyway, but
      // it might be the case in the future
      UI.RefreshGraph();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

  #region Node Type Change

  public class Act_ChangeNodeType : UndoActionBase, IAction
  {
    private IControlPoint m_NewControlPoint;
    private IControlPoint m_OldControlPoint;
    private Tracing.BezierCurve.DataPoint m_Data;

    public Act_ChangeNodeType(IUIApplication UI, Obvolin.Tracing.BezierCurve.DataPoint Data, IControlPoint NewControlPoint) : base(UI)
    {
      m_Data = Data;
      m_NewControlPoint = NewControlPoint;

      Do();

      // Apply modification flag
      UI.SetDirty(true);
    }

    private void Do()
    {
      // The old control point is captured when Do runs, and Do runs only from the constructor.
      m_OldControlPoint = m_Data.ControlPoint;
      m_Data.ControlPoint = m_NewControlPoint;
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      m_Data.ControlPoint = m_OldControlPoint;

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      // Redo assigns directly instead of calling Do. Calling Do would overwrite m_OldControlPoint
      // with the new point, and a later Undo would then restore nothing.
      m_Data.ControlPoint = m_NewControlPoint;

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

  #region Move Node

  public class Act_MoveNode : UndoActionBase, IAction
  {
    private INode m_Node;
    private PointF m_ptInitial;
    private PointF m_ptFinal;

    /// <summary>
    /// Both positions come from the caller, and Undo and Redo just call SetPosition with one or the
    /// other.
    /// </summary>
    public Act_MoveNode(IUIApplication UI, INode Node, PointF ptInitial, PointF ptFinal) : base(UI)
    {
      m_Node = Node;
      m_ptInitial = ptInitial;
      m_ptFinal = ptFinal;

      // Apply modification flag
      // Changes have already been applied by the mouse handler, so just mark the document
      // as dirty
      UI.SetDirty(true);
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      m_Node.SetPosition(m_ptInitial);

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      m_Node.SetPosition(m_ptFinal);

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  #endregion

	#region Add Series

  public class Act_InitNewSeries : UndoActionBase, IAction
  {
    private SeriesManager m_SeriesManager;

    private EMode m_OldMode;

    private Series m_NewSeries;

    public Act_InitNewSeries(IUIApplication UI, SeriesManager SeriesEngine, Series NewSeries) : base(UI)
    {
      m_SeriesManager = SeriesEngine;
      m_NewSeries = NewSeries;

      m_SeriesManager.Add(m_NewSeries);
      // The current mode is recorded before switching to EMode.Add so that Undo can put it back.
      // Redo does not record it again, so every Undo returns to the mode that was active at
      // construction.
      m_OldMode = UI.QueryMode();
      UI.SetMode(EMode.Add);

      UI.SetDirty(true);
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      m_SeriesManager.Remove(m_NewSeries);
      UI.SetMode(m_OldMode);

      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      m_SeriesManager.Add(m_NewSeries);

      UI.SetMode(EMode.Add);

      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion Add Series

	#region Add node to bezier

  /// <summary>
  /// Appends a given DataPoint to the segment's DataPoints. Undo removes that same object, and Redo
  /// appends it again at the end.
  /// </summary>
  public class Act_AppendBezierNode : UndoActionBase, IAction
  {
    private SeriesSegment m_Segment;
    private Tracing.BezierCurve.DataPoint m_NewPoint;

    public Act_AppendBezierNode(IUIApplication UI, SeriesSegment Segment, Tracing.BezierCurve.DataPoint NewPoint)
      : base(UI)
    {
      m_Segment = Segment;
      m_NewPoint = NewPoint;

      // Implement the actual append functionality
      m_Segment.DataPoints.Add(m_NewPoint);

      // Apply modification flag
      UI.SetDirty(true);
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      // Implement the undo functionality
      m_Segment.DataPoints.Remove(m_NewPoint);

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      // Implement the redo functionality
      m_Segment.DataPoints.Add(m_NewPoint);

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion Add node to bezier

	#region Add node to scatter series

  public class Act_AppendScatterNode : UndoActionBase, IAction
  {
    /// <summary>
    /// Only the point value is kept, so Undo asks the series to remove that value, not an index.
    /// </summary>
    private Tracing.ScatterSeries.ScatterSeries m_Series;
    private PointF m_ptData;

    public Act_AppendScatterNode(IUIApplication UI, Tracing.ScatterSeries.ScatterSeries Series, PointF ptNew) : base(UI)
    {
      m_Series = Series;
      m_ptData = ptNew;

      // Implement the actual append functionality
      m_Series.Add(ptNew);

      // Apply modification flag
      UI.SetDirty(true);
    }

    #region IAction Members

    public bool Undo(IUIApplication UI)
    {
      // Implement the undo functionality
      m_Series.Remove(m_ptData);

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      // Implement the redo functionality
      m_Series.Add(m_ptData);

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion Add node to scatter series
}
