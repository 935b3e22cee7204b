/*
 * Routes drawing and mouse events to a set of UI objects kept in two orders: a draw list and an
 * activity list. Each mouse handler first offers the event to the captured object, if any. If that
 * object declines, the handler tries the listed objects front to back until one accepts, then
 * moves that object to the front so it is offered the next events first. A cursor returned by the
 * accepting object is passed to the application. When no object takes a move, the cursor follows
 * the application's mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Obvolin
{
    public class UIObjectManager
    {
        /// <summary>
        /// Draw order stays in insertion order, because activity reordering never changes this
        /// list.
        /// </summary>
        private List<IUIObject> m_ObjectsDraw;
        /// <summary>
        /// Objects at the front are offered mouse events first.
        /// </summary>
        private LinkedList<IUIObject> m_ObjectsActivity;
        /// <summary>
        /// Holds at most one captured object, or null when nothing holds capture.
        /// </summary>
        private IUIObject m_Capture;

        public UIObjectManager()
        {
            m_ObjectsDraw = new List<IUIObject>();
            m_ObjectsActivity = new LinkedList<IUIObject>();
            m_Capture = null;
        }

        public void AddObject(IUIObject New)
        {
            if (New == null) throw new ArgumentNullException("Adding object to UI manager");
            m_ObjectsDraw.Add(New);
            m_ObjectsActivity.AddLast(New);
        }

        /// <summary>
        /// Removing an absent object changes neither collection, and capture is cleared only if
        /// this object held it.
        /// </summary>
        public void RemoveObject(IUIObject Object)
        {
            m_ObjectsDraw.Remove(Object);
            m_ObjectsActivity.Remove(Object);
            if (m_Capture == Object) ReleaseCapture(Object);
        }

        public void RemoveAll()
        {
            m_ObjectsDraw.Clear();
            m_ObjectsActivity.Clear();
            // Capture is cleared directly because the captured object has just been dropped.
            m_Capture = null;
        }

        public void Draw(Graphics dc, ImageMetrics Metrics, DisplayOptions Options, bool bDetail)
        {
            foreach (IUIObject o in m_ObjectsDraw) o.Draw(dc, Metrics, Options, bDetail);
        }

        public void MouseDown(MouseEventArgs e, ImageMetrics Metrics, IUIApplication AppUI)
        {
            // Becomes false once any earlier object has declined, which marks the accepting object
            // as not already at the front.
            bool bOnTop = true;
            IUIObject Selected = null;
            Cursor LocalCursor = null;

            // A captured object that accepts the event consumes it and leaves the activity order
            // unchanged.
            if (m_Capture != null)
                if (m_Capture.GetBehaviour().OnMouseDown(e, Metrics, ref LocalCursor, AppUI))
                    return;

            foreach (IUIObject o in m_ObjectsActivity)
            {
                if (o.GetBehaviour().OnMouseDown(e, Metrics, ref LocalCursor, AppUI))
                {
                    Selected = o;
                    // The cursor changes only when the handler supplied one. For example, with [A,
                    // B, C] where B accepts, A declined first, so B moves to give [B, A, C].
                    if (LocalCursor != null) AppUI.SetCursor(LocalCursor);
                    break;
                }
                bOnTop = false;
            }

            // An object accepted at the front is already in place, so nothing moves.
            if ((!bOnTop) && (Selected != null))
            {
                m_ObjectsActivity.Remove(Selected);
                m_ObjectsActivity.AddFirst(Selected);
            }
        }

        /// <summary>
        /// Follows the same capture, search and move-to-front steps as MouseDown.
        /// </summary>
        public void MouseUp(MouseEventArgs e, ImageMetrics Metrics, IUIApplication AppUI)
        {
            bool bOnTop = true;
            IUIObject Selected = null;
            Cursor LocalCursor = null;

            if (m_Capture != null)
                if (m_Capture.GetBehaviour().OnMouseUp(e, Metrics, ref LocalCursor, AppUI))
                    return;

            foreach (IUIObject o in m_ObjectsActivity)
            {
                if (o.GetBehaviour().OnMouseUp(e, Metrics, ref LocalCursor, AppUI))
                {
                    Selected = o;
                    if (LocalCursor != null) AppUI.SetCursor(LocalCursor);
                    break;
                }
                bOnTop = false;
            }

            if ((!bOnTop) && (Selected != null))
            {
                m_ObjectsActivity.Remove(Selected);
                m_ObjectsActivity.AddFirst(Selected);
            }
        }

        public void MouseMove(MouseEventArgs e, ImageMetrics Metrics, IUIApplication AppUI)
        {
            bool bOnTop = true;
            // True when either the captured object or a listed object accepted the move.
            bool IsOnTop = false;
            IUIObject Selected = null;
            Cursor LocalCursor = null;

            if ((m_Capture == null) || !m_Capture.GetBehaviour().OnMouseMove(e, Metrics, ref LocalCursor, AppUI))
            {
                foreach (IUIObject o in m_ObjectsActivity)
                {
                    if (o.GetBehaviour().OnMouseMove(e, Metrics, ref LocalCursor, AppUI))
                    {
                        Selected = o;
                        // Unlike the down and up handlers, this call runs even when LocalCursor is
                        // null, which resets the cursor.
                        AppUI.SetCursor(LocalCursor);
                        IsOnTop = true;
                        break;
                    }
                    bOnTop = false;
                }
            }
            else
            {
                // The captured object handled the move, so its cursor is kept as well.
                AppUI.SetCursor(LocalCursor);
                IsOnTop = true;
            }

            if (!IsOnTop)
            {
                // Delete mode shows the remove cursor, and Add and Edit reset it. Any other mode
                // leaves the cursor as it was.
                switch (AppUI.QueryMode())
                {
                    case EMode.Add: AppUI.SetCursor(null); break;
                    case EMode.Delete: AppUI.SetCursor(ObvolinCursors.RemoveMode); break;
                    case EMode.Edit: AppUI.SetCursor(null); break;
                }
            }

            if ((!bOnTop) && (Selected != null))
            {
                m_ObjectsActivity.Remove(Selected);
                m_ObjectsActivity.AddFirst(Selected);
            }
        }

        /// <summary>
        /// Replaces any earlier capture without telling the object that held it.
        /// </summary>
        public void Capture(IUIObject o)
        {
            m_Capture = o;
        }

        public void ReleaseCapture(IUIObject o)
        {
            // A release from an object that is not the current captor is ignored, so it cannot
            // clear a newer capture.
            if (m_Capture == o)
                m_Capture = null;
        }

        /// <summary>
        /// Calls to this method are compiled only when the TRACE symbol is defined.
        /// </summary>
        [Conditional("TRACE")]
        private void ListActivityStack()
        {
            foreach (IUIObject o in m_ObjectsActivity)
            {
            }
        }
    }
}
