/*
 * A typed list of bezier DataPoint objects built on CollectionBase that ties every point it stores
 * to one IChangeNotify listener. The indexer's setter, Add and Insert set the point's Notify to
 * that listener before storing it. Those members and Remove then call OnValueChanged on the
 * listener when it is not null. A nested enumerator walks the items by index and reads the live
 * Count at each step.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obvolin
{
  public class DataPointCollection : CollectionBase
  {
    #region Member Variables

    // address of this node's parent series
    private IChangeNotify m_Notify;

    #endregion

    #region Construction

    public DataPointCollection(IChangeNotify Notify)
    {
      m_Notify = Notify;
    }

    #endregion

    #region Collection Operations

    public Tracing.BezierCurve.DataPoint this[int index]
    {
      get { return ((Tracing.BezierCurve.DataPoint)List[index]); }
      set 
      {
        // The new point is hooked to this collection's listener before it replaces the slot. The
        // replaced point keeps its own Notify.
        value.Notify = m_Notify;
        List[index] = value;
        NotifyChange();
      }
    }

    public int Add(Tracing.BezierCurve.DataPoint value)
    {
      value.Notify = m_Notify;
      int nAdded = List.Add(value);
      NotifyChange();
      return nAdded;
    }

    public bool Contains(Tracing.BezierCurve.DataPoint value)
    {
      return List.Contains(value);
    }

    public int IndexOf(Tracing.BezierCurve.DataPoint value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Remove leaves value.Notify as it was.
    /// </summary>
    public void Remove(Tracing.BezierCurve.DataPoint value)
    {
      List.Remove(value);
      NotifyChange();
    }

    public class DataPointCollectionEnumerator : IEnumerator
    {
      private int _index;
      private Tracing.BezierCurve.DataPoint _currentElement;
      private DataPointCollection _collection;

      internal DataPointCollectionEnumerator(DataPointCollection collection)
      {
        _index = -1;
        _collection = collection;
      }

      /// <summary>
      /// Throws before the first MoveNext and after MoveNext has returned false, since the index is
      /// then -1 or Count.
      /// </summary>
      public Tracing.BezierCurve.DataPoint Current
      {
        get
        {
          if (_index == -1 || _index >= _collection.Count)
            throw new IndexOutOfRangeException("Enumerator not started.");

          return _currentElement;
        }
      }

      object IEnumerator.Current
      {
        get
        {
          if (_index == -1 || _index >= _collection.Count)
            throw new IndexOutOfRangeException("Enumerator not started.");
          return _currentElement;
        }
      }

      public void Reset()
      {
        _index = -1;
        _currentElement = null;
      }

      public bool MoveNext()
      {
        // At the end the index is pinned to Count so that Current keeps throwing. With 3 items,
        // the fourth call returns false and sets the index to 3.
        if (_index < _collection.Count - 1)
        {
          _index++;
          _currentElement = _collection[_index];
          return true;
        }
        else
        {
          _index = _collection.Count;
          return false;
        }
      }
    }

    public DataPointCollectionEnumerator GetEnumerator()
    {
      return new DataPointCollectionEnumerator(this);
    }

    public void Insert(int index, Tracing.BezierCurve.DataPoint value)
    {
      value.Notify = m_Notify;
      List.Insert(index, value);
      NotifyChange();
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Runs after every change. A null listener simply leaves changes unreported.
    /// </summary>
    private void NotifyChange()
    {
      if (m_Notify != null)
      {
        m_Notify.OnValueChanged();
      }
    }

    #endregion
  }

}
