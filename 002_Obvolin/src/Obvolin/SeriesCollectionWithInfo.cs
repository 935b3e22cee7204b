/*
 * Wraps CollectionBase so that SeriesInfo items go in and come out typed. Each member forwards to
 * the base List. The nested enumerator casts items, so foreach over the collection yields
 * SeriesInfo directly. Items keep insertion order, and duplicates are allowed.
 */
using System;

namespace Obvolin
{
	///
	/// Overview:	SeriesCollectionWithInfo is a strongly-typed collection that 
	///				stores SeriesInfo objects.
	/// 
	[Serializable]
	public class SeriesCollectionWithInfo : System.Collections.CollectionBase
	{
		public SeriesCollectionWithInfo()
		{
		}

		/// <summary>
		/// Copies element references only. The SeriesInfo objects are shared with the source.
		/// </summary>
		public SeriesCollectionWithInfo(SeriesCollectionWithInfo value) 
		{
			AddRange(value);
		}

		public SeriesCollectionWithInfo(SeriesInfo[] value) 
		{
			AddRange(value);
		}

		public SeriesInfo this[int index] 
		{
			get { return (SeriesInfo) List[index]; }
			set { List[index] = value; }
		}

		public int Add(SeriesInfo value) 
		{
			// Returns the index the item was stored at, which is the count before the add.
			return List.Add(value);
		}

		public void AddRange(SeriesInfo[] value) 
		{
			// A null array throws before anything is added; otherwise items are added one at a
			// time in array order.
			for (int i = 0; i < value.Length; i++) 
			{
				Add(value[i]);
			}
		}

		public void AddRange(SeriesCollectionWithInfo value) 
		{
			for (int i = 0; i < value.Count; i++) 
			{
				Add(value[i]);
			}
		}

		public bool Contains(SeriesInfo value) 
		{
			// Contains, IndexOf and Remove match items with Equals; IndexOf and Remove act on the
			// first match only.
			return List.Contains(value);
		}

		public void CopyTo(SeriesInfo[] array, int index) 
		{
			((System.Collections.ICollection)List).CopyTo(array, index);
		}

		public int IndexOf(SeriesInfo value) 
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, SeriesInfo value) 
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// This typed method is the one foreach binds to, so loop variables come back as SeriesInfo
		/// without a cast.
		/// </summary>
		public SeriesInfoEnumerator GetEnumerator() 
		{
			return new SeriesInfoEnumerator(this);
		}

		public void Remove(SeriesInfo value) 
		{
			List.Remove(value);
		}

		///
		/// Class: SeriesInfoEnumerator
		///
		/// Description: Implements the read-only element iterator interface.
		/// 
		public class SeriesInfoEnumerator : System.Collections.IEnumerator 
		{
			private System.Collections.IEnumerator baseEnumerator;
			private System.Collections.IEnumerable temp;

			/// <summary>
			/// Every member forwards to the list enumerator that CollectionBase supplies.
			/// </summary>
			public SeriesInfoEnumerator(SeriesCollectionWithInfo mappings) 
			{
				// The cast selects CollectionBase's own GetEnumerator. Calling the typed
				// GetEnumerator above instead would build another SeriesInfoEnumerator and recurse
				// without end.
				this.temp = ((System.Collections.IEnumerable)(mappings));
				this.baseEnumerator = temp.GetEnumerator();
			}

			public SeriesInfo Current 
			{
				get { return (SeriesInfo) baseEnumerator.Current; }
			}

			object System.Collections.IEnumerator.Current 
			{
				get { return baseEnumerator.Current; }
			}

			public bool MoveNext() 
			{
				// Adding or removing items during enumeration makes the underlying list enumerator
				// throw on the next MoveNext.
				return baseEnumerator.MoveNext();
			}

			bool System.Collections.IEnumerator.MoveNext() 
			{
				return baseEnumerator.MoveNext();
			}

			public void Reset() 
			{
				baseEnumerator.Reset();
			}

			void System.Collections.IEnumerator.Reset() 
			{
				baseEnumerator.Reset();
			}
		}
	}
}
