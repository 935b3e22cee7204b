using System;
using System.Collections;

namespace Obvolin
{
	/// <summary>
	/// Implements a list of DataPoint objects
	/// </summary>
	public class DataPointCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// May be null, in which case change notifications are skipped. Every point added, inserted
		/// or set is given this same notifier.
		/// </summary>
		private IChangeNotify m_Notify;

		/// <summary>
		/// Provides a way to iterate over a DataPointCollection, publishing the
		///typesafe IEnumerator interface.
		/// </summary>
		public class DataPointCollectionEnumerator  : System.Collections.IEnumerator
		{
			/// <summary>
			/// The current element.
			/// </summary>
			private DataPoint _currentElement;
			/// <summary>
			/// Holds the current index in collection. Initialized to –1 so that the first call to
			/// MoveNext() puts the control on the first element.
			/// </summary>
			private int _index;
			/// <summary>
			/// The enumerator needs a reference to the enumerated object so that it knows
			/// what collection it's enumerating and how many elements the collection contains.
			/// </summary>
			private DataPointCollection _collection;
			/// <summary>
			/// Parameterized constructor, which is called by DataPointCollection.GetEnumerator ().
			/// </summary>
			/// <param name="collection">The collection to iterate over.</param>
			internal DataPointCollectionEnumerator(DataPointCollection collection)
			{
				_index = -1;
				_collection = collection;
			}
			/// <summary>
			/// Property returning the current element.
			/// </summary>
			public DataPoint Current
			{
				get 
				{ 
					// Throws before the first MoveNext and after MoveNext has returned false.
					if (_index == -1 || _index >= _collection.Count)
					{
						throw new IndexOutOfRangeException("Enumerator not started.");
					}
					return _currentElement;
				}
			}
			/// <summary>
			/// Explicit non-typesafe implementation of System.Collections.IEnumerator.Current.
			/// </summary>
			object System.Collections.IEnumerator.Current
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
			/// <summary>
			/// Resets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			public void Reset() 
			{
				_index = -1;
				_currentElement = null;
			}
			/// <summary>
			/// Advances the enumerator to the next element in the collection.
			/// Implements System.Collections.IEnumerator.MoveNext();
			/// </summary>
			/// <returns>true if the move was successful, and false if the enumerator has passed the end of the collection.</returns>
			public bool MoveNext()
			{
				// Reads the live list by index, so changes made during iteration are not detected.
				if (_index < _collection.Count - 1)
				{
					_index++;
					_currentElement = _collection[_index];
					return true;
				}
				else
				{
					// Parks the index at Count so Current throws and later calls keep returning
					// false while the list does not grow.
					_index = _collection.Count;
					return false;
				}
			}
		}

		/// <summary>
		/// Provides a strongly typed version of System.Collections.CollectionBase.GetEnumerator.
		/// </summary>
		/// <returns>A typesafe implementation of System.Collections.IEnumerator</returns>
		public DataPointCollectionEnumerator GetEnumerator()
		{
			// Hides the CollectionBase enumerator so foreach over this type yields DataPoint
			// without casts.
			return new DataPointCollectionEnumerator(this);
		}

		/// <summary>
		/// Constructor to hold a back reference to the value
		/// </summary>
		/// <param name="Notify">The back reference to the value</param>
		public DataPointCollection(IChangeNotify Notify)
		{
			m_Notify = Notify;
		}

		/// <summary>
		/// Typesafe indexer.
		/// </summary>
		/// <param name="index">The index in the collection</param>
		/// <returns>The data point corresponding to the index. It is implemented as get/set.</returns>
		public DataPoint this[int index]
		{ 
			get
			{
				return((DataPoint)List[index]);
			}
			set
			{
				// A null value throws here before the list is touched, so nothing is notified.
				value.Notify = m_Notify;
				List[index] = value;
				NotifyChange();
			}
		}

		/// <summary>
		/// Adds a new DataPoint to the list
		/// </summary>
		/// <param name="value">The DataPoint to add</param>
		/// <returns>The index of the added data point</returns>
		public int Add(DataPoint value)
		{
			value.Notify = m_Notify;
			int nAdded = List.Add(value);

			NotifyChange();

			return nAdded;
		}

		/// <summary>
		/// Checks wether the list contains a given value
		/// </summary>
		/// <param name="value">the DataPoint to check</param>
		/// <returns>true if the list contains the DataPoint</returns>
		public bool Contains(DataPoint value)
		{
			return(List.Contains(value));
		}

		/// <summary>
		/// Returns the index of a given value
		/// </summary>
		/// <param name="value">The DataPoint to find</param>
		/// <returns>The index of the DataPoint</returns>
		public int IndexOf(DataPoint value)
		{
			return(List.IndexOf(value));
		}

		/// <summary>
		/// Removes a DataPoint from the collection
		/// </summary>
		/// <param name="value">The DataPoint to remove</param>
		public void Remove(DataPoint value)
		{
			// An absent point makes CollectionBase throw ArgumentException, so no notification
			// follows. The removed point keeps its notifier.
			List.Remove(value);
			NotifyChange();
		}

		/// <summary>
		/// Inserts a new DataPoint at a given position
		/// </summary>
		/// <param name="index">The index at which the DataPoint should be inserted</param>
		/// <param name="value">The DataPoint to insert</param>
		public void Insert(int index, DataPoint value)
		{
			// The notifier is assigned even if the index is out of range and the insert throws.
			value.Notify = m_Notify;
			List.Insert(index, value);
			NotifyChange();
		}

		/// <summary>
		/// Fires once per successful Add, Insert, Remove or indexer set. Clear and RemoveAt
		/// inherited from CollectionBase bypass it, so they notify nothing.
		/// </summary>
		private void NotifyChange()
		{
			if(m_Notify != null)
			{
				m_Notify.OnValueChanged();
			}
		}
	}
}
