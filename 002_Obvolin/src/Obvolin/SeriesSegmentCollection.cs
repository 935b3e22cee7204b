using System;
using System.Collections;
using Obvolin.Tracing.BezierCurve;

namespace Obvolin
{
	/// <summary>
	/// A collection of series segments based on CollectionBase that notifies a listener whenever its contents change.
	/// </summary>
	public class SeriesSegmentCollection : CollectionBase
	{
		// When this collection changes, it needs to notify something else - typically the serialization mechanism that is waiting to write out changes
		private IChangeNotify m_Notify;

		#region Constructor

		/// <summary>
		/// Allows us to specify the instance that should be notified when this collection changes
		/// </summary>
		public SeriesSegmentCollection(IChangeNotify Notify)
		{
			// The listener is optional; with null, changes go unreported.
			m_Notify = Notify;
		}

		#endregion

		#region Indexer

		/// <summary>
		/// Allows us to index into this collection and set its contents
		/// </summary>
		public SeriesSegment this[int index]
		{
			get { return (SeriesSegment)List[index]; }
			// Listeners are notified only after the list has changed, so they see the new
			// contents.
			set { List[index] = value; NotifyChange(); }
		}
		#endregion

		#region Public methods

		public int Add(SeriesSegment value)
		{
			int nResult = List.Add(value);
			NotifyChange();
			return nResult;
		}
		public bool Contains(SeriesSegment value)
		{
			return List.Contains(value);
		}
		public int IndexOf(SeriesSegment value)
		{
			return List.IndexOf(value);
		}
		public void Remove(SeriesSegment value)
		{
			List.Remove(value);
			NotifyChange();
		}
		/// <summary>
		/// The typed return lets foreach yield SeriesSegment without a cast.
		/// </summary>
		public SeriesSegmentCollectionEnumerator GetEnumerator()
		{
			return new SeriesSegmentCollectionEnumerator(this);
		}
		public void Insert(int index, SeriesSegment value)
		{
			List.Insert(index, value);
			NotifyChange();
		}
		private void NotifyChange()
		{
			if (m_Notify != null)
				m_Notify.OnValueChanged();
		}
		#endregion

		#region SeriesSegmentCollectionEnumerator - Enumerator for our custom collection

		/// <summary>
		/// Enumerates the live collection by reading Count on every step, so changes made during
		/// enumeration are not detected.
		/// </summary>
		public class SeriesSegmentCollectionEnumerator : IEnumerator
		{
			private int _index;
			private SeriesSegment _currentElement;
			private SeriesSegmentCollection _collection;

			internal SeriesSegmentCollectionEnumerator(SeriesSegmentCollection collection)
			{
				_index = -1;
				_collection = collection;
			}

			public SeriesSegment Current
			{
				get
				{
					// Current throws before the first MoveNext and after the last element.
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
				// For an empty collection Count - 1 is -1, so the first call returns false. Past
				// the end, _index is pinned at Count, so later calls keep returning false while
				// Count is unchanged.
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
		#endregion
	}
}
