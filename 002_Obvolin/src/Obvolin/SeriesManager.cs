using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Xml;

using Obvolin.Tracing;

namespace Obvolin
{
  /// <summary>
  /// Manages all of the data series.
  /// Contains a List of all the data series available
  /// Contains a ListBox of the single selectable data series to display in the app
  /// </summary>
  public class SeriesManager : IEnumerable<Series>
  {
    #region Member Variables

    private List<Series> m_Series;
    private UIObjectManager m_UIObjectManager;

    private ListBox m_listSeries;

    private ChangeNotifyCollection m_ChangeListeners;

    #endregion

    #region Constructors

    public SeriesManager(UIObjectManager ObjectManager, ListBox listSeries)
    {
      m_UIObjectManager = ObjectManager;
      m_listSeries = listSeries;
      m_Series = new List<Series>();
      m_ChangeListeners = new ChangeNotifyCollection();
    }

    public SeriesManager(XmlNodeList xnlSeries, Tracing.Axis.AxisManager AxisInfo, UIObjectManager ObjectManager, ListBox listSeries)
    {
      m_UIObjectManager = ObjectManager;
      m_listSeries = listSeries;
      m_Series = new List<Series>();
      m_ChangeListeners = new ChangeNotifyCollection();

      Series NewSeries;
      foreach (XmlNode xnSeries in xnlSeries)
      {
        // Each series goes through Add so the UI object manager and the list box match the list.
        // The last series loaded ends up selected.
        NewSeries = SeriesFactory.Create(xnSeries, AxisInfo);
        Add(NewSeries);
      }
    }

    #endregion

    #region Persistence

    public void Save(XmlTextWriter xmlDoc)
    {
      // Get a sanitised, unique name for each series
      StringCollection names = new StringCollection();
      // The pattern matches a leading character that is not a letter or underscore, or any
      // character that is not a letter, digit or underscore. Each match becomes "_", so "2nd set"
      // becomes "_nd_set".
      System.Text.RegularExpressions.Regex rxSanitise = new System.Text.RegularExpressions.Regex(@"(^[^a-zA-Z_])|[^a-zA-Z0-9_]");

      int dupeIndex = 0;
      foreach (Series s in m_Series)
      {
        string name = rxSanitise.Replace(s.Name, "_");
        // The counter is shared with the duplicate suffixes, so numbers keep rising across the
        // whole save rather than restarting for each name.
        if (name.Length == 0) name = string.Format("Series{0}", ++dupeIndex);
        // While the candidate matches a name already taken, the shared counter is appended.
        // "a b", "a-b" and "a.b" give "a_b", "a_b1" and "a_b2".
        while (names.Contains(name))
        {
          name = string.Format("{0}{1}", name, ++dupeIndex);
        }
        names.Add(name);
      }

      xmlDoc.WriteStartElement("series");
      // Names were built in the same order as m_Series, so advancing this enumerator once per
      // series pairs each series with its own name.
      StringEnumerator enNames = names.GetEnumerator();
      foreach (Series s in m_Series)
      {
        enNames.MoveNext();
        s.Save(xmlDoc, enNames.Current); 
      }
      xmlDoc.WriteEndElement();
    }

    #endregion

    #region Series Summary

    public int Count
    {
      get
      {
        return m_Series.Count;
      }
    }

    #endregion

    #region Series Management

    public void Add(Series NewSeries)
    {
      // Add to the list of series
      m_Series.Add(NewSeries);
      m_UIObjectManager.AddObject(NewSeries);

      // Add to the series list box
      int index = m_listSeries.Items.Add(NewSeries);
      // Clearing first leaves only the new series selected, even in a list box that allows
      // multiple selection.
      m_listSeries.ClearSelected();
      m_listSeries.SelectedIndex = index;
    }

    /// <summary>
    /// Shuffles the SeriesToShuffle list up or down and moves the
    /// ListBox items accordingly.
    /// </summary>
    /// <param name="SeriesToShuffle">This list of Series will be shuffled</param>
    /// <param name="bShuffleUp">Set this to shuffle up, otherwise will be shuffled down</param>
    /// <exception cref="ArgumentNullException">Thrown if SeriesToShuffle is null</exception>
    public void Shuffle(List<Series> SeriesToShuffle, bool bShuffleUp)
    {
      if(SeriesToShuffle == null)
      {
        throw new ArgumentNullException("SeriesToShuffle");
      }

      if(bShuffleUp)
      {
        int indexCurrent;
        int index;
        int indexMove;
        bool bSelected;

        // When SeriesToShuffle is in list order, neighbouring series climb as a block. With 2 and
        // 3 given, 2 moves to 1 and then 3 moves to 2. A series already at the top stays where it
        // is, and so does each given series packed below it.
        int indexTop = 0;
        foreach(Series s in SeriesToShuffle)
        {
          indexCurrent = m_Series.IndexOf(s);
          if(indexCurrent == indexTop)
          {
            indexTop++;
          }
          else if(indexCurrent > indexTop)
          {
            indexMove = indexCurrent - 1;

            m_Series.Remove(s);
            m_Series.Insert(indexMove, s);

            index = m_listSeries.Items.IndexOf(s);
            if(index >= 0) // Just in case it couldn't find the item in the list for some reason
            {
              // Move the item in the list box
              bSelected = m_listSeries.GetSelected(index);
              if (index != indexMove)
              {
                m_listSeries.Items.RemoveAt(index);
                m_listSeries.Items.Insert(indexMove, s);
                if (bSelected)
                {
                  m_listSeries.SetSelected(indexMove, true);
                }
              }
            }
            else // just insert it in the different position
            {
              m_listSeries.Items.Insert(indexMove, s);
            }
          }
        }
      }
      else // Shuffling down
      {
        int indexCurrent;
        int index;
        int indexMove; 
        bool bSelected;

        Series s;
        // Walked in reverse for the same reason. With 2 and 3 given, 3 moves to 4 before 2 moves
        // to 3. A series at the bottom stays, and so does each given series packed above it.
        int indexBottom = m_Series.Count - 1;
        for(int i = SeriesToShuffle.Count - 1; i >= 0; i--) // Reverse order
        {
          s = SeriesToShuffle[i];

          indexCurrent = m_Series.IndexOf(s);
          if(indexCurrent == indexBottom)
          {
            indexBottom--;
          }
          else if(indexCurrent >= 0 && indexCurrent < indexBottom)
          {
            indexMove = indexCurrent + 1;

            m_Series.Remove(s);
            m_Series.Insert(indexMove, s);

            index = m_listSeries.Items.IndexOf(s);
            if(index >= 0) // Just in case it couldn't find the item in the list for some reason
            {
              // Move the item in the list box
              bSelected = m_listSeries.GetSelected(index);
              if(index != indexMove)
              {
                m_listSeries.Items.RemoveAt(index);
                m_listSeries.Items.Insert(indexMove, s);
                if (bSelected)
                {
                  m_listSeries.SetSelected(indexMove, true);
                }
              }
            }
            else // just insert it in the different position
            {
              m_listSeries.Items.Insert(indexMove, s);
            }
          }
        }
      }
    }

    public void Remove(Series ToRemove)
    {
      m_Series.Remove(ToRemove);
      m_UIObjectManager.RemoveObject(ToRemove);
      m_listSeries.Items.Remove(ToRemove);
    }

    public void RemoveAll()
    {
      foreach(Series s in m_Series)
      {
        m_UIObjectManager.RemoveObject(s);
        m_listSeries.Items.Remove(s);
      }
      // Cleared only after the loop, because changing m_Series while it is being enumerated
      // throws.
      m_Series.Clear();
    }

    #endregion

    #region IEnumerable<Series> Members

    public IEnumerator<Series> GetEnumerator()
    {
      return m_Series.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return m_Series.GetEnumerator();
    }

    #endregion
  }
}
