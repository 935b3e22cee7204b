/*
 * Typed list of SeriesSegment that tells one optional listener after each Add, Insert, Remove or
 * indexer set. Reads, Contains and IndexOf don't notify. Inherited CollectionBase members such as
 * Clear and RemoveAt bypass these methods and don't notify. The nested enumerator reads the list
 * live by index on each MoveNext.
 */
using System;
using System.Collections;

namespace Obvolin
{
	public class SeriesSegmentCollection : CollectionBase 
	{
		IChangeNotify	m_Notify;

		/// <summary>
		/// Notify may be null, and then changes are silent.
		/// </summary>
		public SeriesSegmentCollection (IChangeNotify Notify)
		{
			m_Notify = Notify;
		}

		public SeriesSegment this[int index] 
		{
			get { return(SeriesSegment) List[index]; }
			set { List[index] = value; NotifyChange(); }
		}

		public int Add (SeriesSegment value)
		{
			int nPosition = List.Add (value);
			NotifyChange ();
			return nPosition;
		}

		public bool Contains (SeriesSegment value)
		{
			return List.Contains (value);
		}

		public int IndexOf (SeriesSegment value)
		{
			return List.IndexOf (value);
		}

		public void Remove (SeriesSegment value)
		{
			// CollectionBase throws ArgumentException when value is absent, so NotifyChange is not
			// reached.
			List.Remove (value);
			NotifyChange ();
		}

		public SeriesSegmentCollectionEnumerator GetEnumerator ()
		{
			return new SeriesSegmentCollectionEnumerator (this);
		}

		public void Insert (int index, SeriesSegment value)
		{
			List.Insert (index, value);
			NotifyChange();
		}

		void NotifyChange ()
		{
			if ( m_Notify != null )
			{
				m_Notify.OnValueChanged ();
			}
		}

		/// <summary>
		/// Holds no copy of the list, so segments added or removed during enumeration shift what
		/// MoveNext returns.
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
					// Throws both before the first MoveNext (index -1) and after the end (index
					// equal to Count).
					if (_index == -1 || _index >= _collection.Count) 
					{
						throw new IndexOutOfRangeException("Enumerator not started.");
					}
					return _currentElement;
				}
			}

			object IEnumerator.Current 
			{
				get 
				{
					if (_index == -1 || _index >= _collection.Count) 
					{
						throw new IndexOutOfRangeException("Enumerator not started.");
					}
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
				if (_index < _collection.Count - 1) 
				{
					_index++;
					_currentElement = _collection[_index];
					return true;
				}
				// Parks the index at Count: with 3 segments, indexes 0 to 2 return true and the
				// fourth call sets 3 and returns false.
				_index = _collection.Count;
				return false;
			}
		}
	}
}
