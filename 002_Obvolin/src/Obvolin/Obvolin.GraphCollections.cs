namespace Obvolin
{
    using System;
	using System.Collections;
	using System.ComponentModel;

	using Obvolin;

	#region AxisCollection
	/// <summary>
	/// A bindable axis list. Only Add, Insert and Remove here, plus an axis label change, raise
	/// ListChanged. Editing, adding, removing, sorting and searching through binding are all
	/// reported as unsupported.
	/// </summary>
	public class AxisCollection : CollectionBase, IBindingList
	{
		public class AxisCollectionEnumerator : IEnumerator
		{
			private int _index;									// Current element index
			private Axis _currentElement;						// Current element from the collection we're enumerating over
			private AxisCollection _collection;			// Collection we're enumerating over

			internal AxisCollectionEnumerator(AxisCollection collection)
			{
				// Start enumerator at the beginning
				_index = -1;
				_collection = collection;
			}

			public Axis Current
			{
				get
				{
					// If the current index is beyond the bounds of the array,
					// throw an exception.  This could either occur because the index
					// is -1 or the index is >= the array size.
					if (_index == -1 || _index >= _collection.Count)
						throw new IndexOutOfRangeException("Enumerator not started.");

					return _currentElement;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					// If the current index is beyond the bounds of the array,
					// throw an exception.  This could either occur because the index
					// is -1 or the index is >= the array size.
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
				// Move one element up
				if (_index < _collection.Count - 1)
				{
					_index ++;

					// cache the current element
					_currentElement = (Axis) _collection[_index];

					return true;
				}
				else
				{
					// we're at the end of the array
					_index = _collection.Count;
					return false;
				}
			}
		}

		public AxisCollection() : base()
		{}

		public Axis this [int index]
		{
			get {return (Axis) List[index];}
		}

		public int Add(Axis value)
		{
			int result = List.Add(value);
			// The index comes from List.Add, so the event reports where the axis actually landed.
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, result, 0));
			AttachEvents(value);
			return result;
		}

		public bool Contains(Axis value)
		{
			return List.Contains(value);
		}

		public int IndexOf(Axis value)
		{
			return List.IndexOf(value);
		}

		public void Remove(Axis value)
		{
			// The index is captured before removal because afterwards IndexOf returns -1. Removing
			// an axis that is not present raises no event.
			int nIndex = IndexOf(value);
			List.Remove(value);
			
			if (nIndex != -1)
			{
				value.LabelChanged -= new Axis.LabelChangedDelegate(OnAxisLabelChanged);
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, nIndex, 0));	
			}
		}

		public AxisCollectionEnumerator GetEnumerator()
		{
			return new AxisCollectionEnumerator(this);
		}

		public void Insert(int index, Axis value)
		{
			List.Insert(index, value);
			OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index, 0));
			AttachEvents(value);
		}

		private void OnAxisLabelChanged(Axis sender)
		{
			// Remove detaches this handler; the -1 check keeps an axis no longer listed from
			// raising events. If an axis was added twice, it is attached twice and raises two
			// ItemChanged events for its first index.
			int nIndex = IndexOf(sender);

			if (nIndex != -1)
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, nIndex));	
		}

		private void AttachEvents(Axis ax)
		{
			ax.LabelChanged += new Axis.LabelChangedDelegate(OnAxisLabelChanged);
		}

		#region IBindingList Members

		public bool AllowEdit
		{
			get
			{
				return false;
			}
		}

		public bool AllowNew
		{
			get
			{
				return false;
			}
		}

		public bool AllowRemove
		{
			get
			{
				return false;
			}
		}

		public bool IsSorted
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Callers must check IsSorted or SupportsSorting first, because this getter throws.
		/// </summary>
		public ListSortDirection SortDirection
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public PropertyDescriptor SortProperty
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public bool SupportsChangeNotification
		{
			get
			{
				return true;
			}
		}

		public bool SupportsSorting
		{
			get
			{
				return false;
			}
		}

		public bool SupportsSearching
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// This is a no-op, consistent with SupportsSearching being false.
		/// </summary>
		public void AddIndex(PropertyDescriptor p)
		{
		}

		public object AddNew()
		{
			throw new System.NotSupportedException();
		}

		public void ApplySort(PropertyDescriptor p, ListSortDirection d)
		{
			throw new System.NotSupportedException();
		}

		public int Find(PropertyDescriptor p, object o)
		{
			throw new System.NotSupportedException();
		}

		public void RemoveIndex(PropertyDescriptor p)
		{
		}

		public void RemoveSort()
		{
			throw new System.NotSupportedException();
		}


		public event ListChangedEventHandler ListChanged;
		protected virtual void OnListChanged(ListChangedEventArgs e)
		{
			if (ListChanged != null)
			{
				ListChanged(this, e);
			}
		}

		protected override void OnClearComplete()
		{
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		#endregion
	}
	#endregion
}
