/*
 * A typed list of IChangeNotify items built on CollectionBase, with its own enumerator. The typed
 * members pass straight through to CollectionBase's inner list. The nested enumerator reads the
 * collection live by index and caches the element it last moved to.
 */
using System;
using System.Collections;

namespace Obvolin
{
	public class ChangeNotifyCollection : CollectionBase
	{
		public ChangeNotifyCollection()
		{
		}

		public IChangeNotify this[int index]
		{
			get { return ((IChangeNotify)List[index]); }
			set { List[index] = value; }
		}

		public int Add(IChangeNotify value)
		{
			// Returns the position where the inner list stored the value.
			return (List.Add(value));
		}

		public bool Contains(IChangeNotify value)
		{
			return (List.Contains(value));
		}

		public int IndexOf(IChangeNotify value)
		{
			return (List.IndexOf(value));
		}

		public void Remove(IChangeNotify value)
		{
			List.Remove(value);
		}

		public ChangeNotifyCollectionEnumerator GetEnumerator()
		{
			return new ChangeNotifyCollectionEnumerator(this);
		}

        public void Insert(int index, IChangeNotify value) 
        {
            List.Insert(index, value);
        }
 
		public class ChangeNotifyCollectionEnumerator : IEnumerator
		{
			private int _index;
			private IChangeNotify _currentElement;
			private ChangeNotifyCollection _collection;
			
			internal ChangeNotifyCollectionEnumerator(ChangeNotifyCollection collection)
			{
				// An index of -1 means the enumerator is before the first element, so Current
				// throws until MoveNext succeeds.
				_index = -1;
				_collection = collection;
			}
			
			public IChangeNotify Current
			{
				get
				{
					// This also throws after the end, even though the message says the enumerator
					// has not started.
					if (_index == -1 || _index >= _collection.Count)
					{
						throw new IndexOutOfRangeException("Enumerator not started.");
					}
					return (_currentElement);
				}
			}

			// Explicit non-typesafe implementation of IEnumerator.Current
			Object IEnumerator.Current
			{
				get
				{
					if (_index == -1 || _index >= _collection.Count)
					{
						throw new IndexOutOfRangeException("Enumerator not started.");
					}
					return (_currentElement);
				}
			}
			
			public void Reset()
			{
				_index = -1;
				_currentElement = null;
			}

			public bool MoveNext()
			{
				// Count is read on every call. With 3 items the index moves 0, 1, 2, and the
				// fourth call returns false.
				if (_index < _collection.Count - 1)
				{
					_index++;
					_currentElement = _collection[_index];
					return true;
				}
				
				//
				// Advance past the end of the list.
				//
				_index = _collection.Count;
				// The index was set to Count, so Current keeps throwing until Reset is called.
				return false;
			}
		}
	}
}
