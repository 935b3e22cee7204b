/*
 * Keeps the same series in three places: its own SeriesCollection, the UIObjectManager (paired
 * with a behaviour and visual style) and a ListBox. Add, Remove and RemoveAll update all three and
 * then tell this manager's listeners. The XML constructor builds each series from its node and
 * gives it the standard behaviour and style. Save first works out unique, XML-safe names in series
 * order, then writes each series with its name inside one "series" element.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Obvolin
{
	public class SeriesManager
	{
		SeriesCollection		m_Series;
		UIObjectManager		m_UIObjectManager;
		ListBox			m_listSeries;
		ChangeNotifyCollection	m_ChangeListeners;

		/// <summary>
		/// Starts empty and only holds references to the shared object manager and list box.
		/// Callers register listeners afterwards.
		/// </summary>
		public SeriesManager (UIObjectManager ObjectManager, ListBox listSeries)
		{
			m_UIObjectManager = ObjectManager;
			m_listSeries = listSeries;
			m_Series = new SeriesCollection ();
			m_ChangeListeners = new ChangeNotifyCollection ();
		}

		public SeriesManager (XmlNodeList xnlSeries, AxisManager AxisInfo, 
			UIObjectManager ObjectManager, ListBox listSeries)
		{
			m_UIObjectManager = ObjectManager;
			m_listSeries = listSeries;
			m_Series = new SeriesCollection ();
			m_ChangeListeners = new ChangeNotifyCollection ();

			// Each node is added through Add, so the list box ends with the last loaded series
			// selected and listeners are notified once per series.
			System.Collections.IEnumerator ienum = xnlSeries.GetEnumerator ();
			while ( ienum.MoveNext () )
			{
				XmlNode xn = (XmlNode)ienum.Current;
				Series s = new Series (xn, AxisInfo);
				Add (s, SeriesBehaviour.Standard(), SeriesVisualStyle.Standard());
			}
		}

		public void Save (XmlTextWriter xmlDoc)
		{
			SeriesCollection.SeriesCollectionEnumerator TheEnum = m_Series.GetEnumerator ();
			// Replaces a leading character that is not a letter or underscore, and any later
			// character that is not alphanumeric or underscore, with "_". For example, "2 dose"
			// becomes "__dose". Each match is one character replaced by one, so the length is
			// kept.
			System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex (@"(^[^a-zA-Z_])|[^a-zA-Z0-9_]");
			System.Collections.Specialized.StringCollection Strings = new System.Collections.Specialized.StringCollection ();
			System.Collections.Specialized.StringEnumerator stringEnum;

			int nIndex = 0;

			foreach (Series s in m_Series)
			{
				string SeriesName = rx.Replace (s.Name, "_");
				// Only an empty Name gives an empty result. It shares nIndex with the suffix loop,
				// so the first unnamed series becomes "Series1" unless suffixes have already used
				// the counter.
				if (SeriesName.Length == 0) {
					SeriesName = string.Format ("Series{0}", ++nIndex);
				}

				// While the name is already used, nIndex is appended. For example, a second "A"
				// becomes "A2" when nIndex was 1.
				while (Strings.Contains (SeriesName)) {
					// If the suffixed name also collides, the next counter value is appended to
					// it: with nIndex at 1, "A2" taken as well gives "A23".
					SeriesName = string.Format ("{0}{1}", SeriesName, ++nIndex);
				}

				// Names are stored in series order, and the writing loop relies on that order.
				Strings.Add (SeriesName);
			}

			// Write out the xml data
			xmlDoc.WriteStartElement ("series");
			TheEnum = m_Series.GetEnumerator ();
			// Both enumerators advance in step, so the i-th name goes with the i-th series.
			stringEnum = Strings.GetEnumerator ();
			while ( TheEnum.MoveNext () )
			{
				stringEnum.MoveNext ();
				TheEnum.Current.Save (xmlDoc, stringEnum.Current);
			}
			xmlDoc.WriteEndElement ();
		}

		/// <summary>
		/// Registration order: collection, then object manager (which notifies its own listeners),
		/// then list box, then this manager's listeners.
		/// </summary>
		public void Add (Series NewSeries, IBehaviour Behaviour, IVisualStyle Style)
		{
			m_Series.Add (NewSeries);
			m_UIObjectManager.AddObject (Behaviour, Style, NewSeries);
			int nIndex = m_listSeries.Items.Add (NewSeries);
			// Clearing first leaves the new entry as the only selection, even in a multi-select
			// list.
			m_listSeries.ClearSelected ();
			m_listSeries.SelectedIndex = nIndex;
			NotifyChange ();
		}

		public void Remove (Series ToRemove)
		{
			m_Series.Remove (ToRemove);
			m_UIObjectManager.RemoveObject (ToRemove);
			m_listSeries.Items.Remove (ToRemove);
			NotifyChange ();
		}

		public void RemoveAll ()
		{
			SeriesCollection.SeriesCollectionEnumerator TheEnum = m_Series.GetEnumerator();
			// Each series is removed from the object manager and list box before the collection is
			// cleared. The object manager therefore notifies once per series, while this manager
			// notifies once.
			while ( TheEnum.MoveNext () )
			{
				m_UIObjectManager.RemoveObject (TheEnum.Current);
				m_listSeries.Items.Remove (TheEnum.Current);
			}
			m_Series.Clear ();
			NotifyChange ();
		}

		public int Count
		{
			get { return m_Series.Count; }
		}

		public SeriesCollection.SeriesCollectionEnumerator GetEnumerator ()
		{
			return m_Series.GetEnumerator();
		}

		public void AddChangeListner (IChangeNotify Listener)
		{
			m_ChangeListeners.Add (Listener);
		}

		public void RemoveChangeListener (IChangeNotify Listener)
		{
			m_ChangeListeners.Remove (Listener);
		}

		/// <summary>
		/// Calls every registered listener in the order it was added.
		/// </summary>
		void NotifyChange ()
		{
			ChangeNotifyCollection.ChangeNotifyCollectionEnumerator ListEnum = m_ChangeListeners.GetEnumerator ();
			while ( ListEnum.MoveNext () )
			{
				ListEnum.Current.OnValueChanged ();
			}
		}
	}
}
