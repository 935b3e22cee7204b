/*
 * Undoable edits to chart axes: adding or removing an axis through an AxisManager, replacing an
 * axis's properties, copying one axis's properties and length onto another, and changing an axis's
 * colour. Every class applies its change once in its constructor and then marks the document dirty
 * with UI.SetDirty(true). Undo writes back the state stored at construction and calls RestoreDirty
 * from UndoActionBase instead of clearing the flag. Redo reapplies the same change and sets the
 * flag again. Undo and Redo here always return true, and only the copy action refreshes the graph
 * and series properties itself.
 */
using System;
using System.Drawing;

using Obvolin.Tracing.Axis;

namespace Obvolin.Actions
{
  #region New/Delete Axis

  /// <summary>
  /// Keeps the exact Axis object it added, so Undo removes that same object from the same manager
  /// and Redo adds it back.
  /// </summary>
  public class Act_NewAxis : UndoActionBase, IAction
  {
    #region Member Variables

    private Axis m_NewAxis;
    private AxisManager m_AxisManager;

    #endregion

    #region Construction

    public Act_NewAxis(IUIApplication UI, AxisManager AxisManager, Axis axNew) : base(UI)
    {
      m_NewAxis = axNew;
      m_AxisManager = AxisManager;

      // Constructing the action performs the add, so no separate apply call is needed after
      // creating it.
      Do();

      // Apply modification flag
      UI.SetDirty(true);
    }

    #endregion

    #region IAction Members

    private void Do()
    {
      m_AxisManager.AddAxis(m_NewAxis);
    }

    public bool Undo(IUIApplication UI)
    {
      m_AxisManager.RemoveAxis(m_NewAxis);

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

  /// <summary>
  /// Mirror image of Act_NewAxis: the constructor removes the axis, Undo adds the kept reference
  /// back, and Redo removes it again.
  /// </summary>
  public class Act_DeleteAxis : UndoActionBase, IAction
  {
    #region Member Variables

    private Axis m_AxisToDelete;
    private AxisManager m_AxisManager;

    #endregion

    #region Construction

    public Act_DeleteAxis(IUIApplication UI, AxisManager AxisManager, Axis axDelete) : base(UI)
    {
      m_AxisToDelete = axDelete;
      m_AxisManager = AxisManager;

      Do();

      // Apply modification flag
      UI.SetDirty(true);
    }

    #endregion

    #region IAction Members

    private void Do()
    {
      m_AxisManager.RemoveAxis(m_AxisToDelete);
    }

    public bool Undo(IUIApplication UI)
    {
      m_AxisManager.AddAxis(m_AxisToDelete);

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }
	#endregion

	#region Axis Properties Edit

  /// <summary>
  /// OldProperties comes from the caller and is not read from the axis, so it must hold the axis's
  /// properties as they were before the edit for Undo to restore them.
  /// </summary>
  public class Act_EditAxisProperties : UndoActionBase, IAction
  {
    #region Member Variables

    private Axis m_AxisEdited;
    private AxisProperties m_OldProperties;
    private AxisProperties m_NewProperties;
    private AxisManager m_AxisManager;

    #endregion

    #region Construction

    /// <summary>
    /// Initialises the edit axis action
    /// </summary>
    /// <param name="UI">Reference to the user interface</param>
    /// <param name="AxisManager">Reference to the axis manager</param>
    /// <param name="axEdited">The axis being edited</param>
    /// <param name="OldProperties">The old properties for the axis</param>
    /// <param name="NewProperties">The new properties for the axis</param>
    public Act_EditAxisProperties(IUIApplication UI, AxisManager AxisManager, Axis axEdited,
      AxisProperties OldProperties, AxisProperties NewProperties) : base(UI)
    {
        m_AxisEdited = axEdited;
        m_AxisManager = AxisManager;
        m_OldProperties = OldProperties;
        m_NewProperties = NewProperties;

      Do();

      // Apply modification flag
      UI.SetDirty(true);
    }

    #endregion

    #region IAction Members

    private void Do()
    {
      m_AxisEdited.Properties = m_NewProperties;
    }

    public bool Undo(IUIApplication UI)
    {
      m_AxisEdited.Properties = m_OldProperties;

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion

	#region Copy Axis

  /// <summary>
  /// Makes the destination axis take the source's properties, apart from its own label, and the
  /// source's scaffold length along the destination's own direction.
  /// </summary>
  public class Act_CopyAxis : UndoActionBase, IAction
  {
    #region Member Variables

    private Axis m_axDestination;
    private AxisProperties m_OldProperties;
    private AxisProperties m_NewProperties;

    private Line m_OldScaffold;
    private Line m_NewScaffold;

    private AxisManager m_AxisManager;

    #endregion

    #region Construction

    public Act_CopyAxis(IUIApplication UI, AxisManager AxisManager, Axis axSource, Axis axDestination) : base(UI)
    {
      // Unlike the other axis actions, null arguments are rejected before anything is read or
      // changed.
      if(AxisManager == null)
      {
        throw new ArgumentNullException("AxisManager");
      }
      if(axSource == null)
      {
        throw new ArgumentNullException("axSource");
      }
      if(axDestination == null)
      {
        throw new ArgumentNullException("axDestination");
      }

      m_AxisManager = AxisManager;

      m_axDestination = axDestination;

      // Initialise the new properties
      m_OldProperties = new AxisProperties(m_axDestination.Properties);
      m_NewProperties = new AxisProperties(axSource.Properties);
      // The destination keeps its own label, and only the other properties come from the source.
      m_NewProperties.Label = m_OldProperties.Label;

      // Initialise the scaffold lines
      double dSourceLength = axSource.Scaffold.CalculateLength();
      double dDestinationLength = axDestination.Scaffold.CalculateLength();
      // A zero length is replaced with 1 to avoid dividing by zero. With a zero-length source and
      // a destination of length 5, the ratio becomes 1/5, so the control-point vector is cut to a
      // fifth.
      if(dSourceLength == 0)
      {
        dSourceLength = 1;
      }
      if(dDestinationLength == 0)
      {
        dDestinationLength = 1;
      }

      // Both lines start from the destination's current scaffold. The old one lets Undo write the
      // control points back, and the new one only has ControlPoint2 moved.
      m_OldScaffold = new Line(m_axDestination.Scaffold);
      m_NewScaffold = new Line(m_axDestination.Scaffold);

      PointF ptNewCP2 = m_NewScaffold.ControlPoint2;

      // Rescales the vector from ControlPoint1 to ControlPoint2 by dSourceLength/dDestinationLength. This keeps
      // ControlPoint1 and the direction but takes the source's length. A source of length 10 and a
      // destination from (0,0) to (3,4), length 5, give a new ControlPoint2 of (6,8).
      PointF ptConverted = new PointF((float)(((ptNewCP2.X - m_NewScaffold.ControlPoint1.X)*dSourceLength/dDestinationLength) + 
        m_NewScaffold.ControlPoint1.X), (float)(((m_NewScaffold.ControlPoint2.Y - m_NewScaffold.ControlPoint1.Y)*
        dSourceLength/dDestinationLength) + m_NewScaffold.ControlPoint1.Y));

      m_NewScaffold.ControlPoint2 = ptConverted;

      Do();

      // Apply modification flag
      UI.SetDirty(true);
    }

    #endregion

    #region IAction Members

    /// <summary>
    /// Writes the control points into the destination's existing Scaffold one at a time instead of
    /// replacing the Line object, so the destination keeps the same Scaffold instance.
    /// </summary>
    private void Do()
    {
      m_axDestination.Properties = m_NewProperties;
      m_axDestination.Scaffold.ControlPoint1 = m_NewScaffold.ControlPoint1;
      m_axDestination.Scaffold.ControlPoint2 = m_NewScaffold.ControlPoint2;
    }

    public bool Undo(IUIApplication UI)
    {
      m_axDestination.Properties = m_OldProperties;
      m_axDestination.Scaffold.ControlPoint1 = m_OldScaffold.ControlPoint1;
      m_axDestination.Scaffold.ControlPoint2 = m_OldScaffold.ControlPoint2;

      // Undo and Redo refresh the graph and series properties here, and the constructor does not.
      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do();

      UI.RefreshGraph();
      UI.UpdateSeriesProperties();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion

	#region Change Axis Colour

  /// <summary>
  /// The old colour is supplied by the caller and is not read from the axis, so Undo restores
  /// whatever colour the caller passed.
  /// </summary>
  public class Act_ChangeAxisColor : UndoActionBase, IAction
  {
    #region Member Variables

    private Axis m_AxisEdited;
    private Color m_OldColor;
    private Color m_NewColor;

    #endregion

    #region Construction

    public Act_ChangeAxisColor(IUIApplication UI, Axis axEdited, Color OldColor, Color NewColor) : base(UI)
    {
      m_AxisEdited = axEdited;
      m_OldColor = OldColor;
      m_NewColor = NewColor;

      Do();

      // Apply modification flag
      UI.SetDirty(true);
    }

    #endregion

    #region IAction Members

    private void Do()
    {
      m_AxisEdited.Color = m_NewColor;
    }

    public bool Undo(IUIApplication UI)
    {
      m_AxisEdited.Color = m_OldColor;

      // Restore modification flag
      RestoreDirty(UI);

      return true;
    }

    public bool Redo(IUIApplication UI)
    {
      Do();

      // Apply modification flag
      UI.SetDirty(true);

      return true;
    }

    #endregion
  }

	#endregion
}
