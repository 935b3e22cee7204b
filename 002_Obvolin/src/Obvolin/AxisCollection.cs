/*
 * Holds a typed list of Axis objects and raises IBindingList.ListChanged when axes are added,
 * inserted, removed, relabelled or cleared, so bound controls can follow the list. Add and Insert
 * subscribe to each axis's LabelChanged event and Remove unsubscribes; a label change is then
 * reported as ItemChanged at the axis's current index. Editing, adding or removing rows through
 * the binding interface is refused, and sorting and searching are not supported. The enumerator
 * reads the list live by index rather than from a snapshot.
 */
namespace Obvolin
{
using System;
using System.Collections;
using System.Windows.Forms;
using Obvolin.Tracing;
using Obvolin.Tracing.Axis;
using System.ComponentModel;

public class AxisCollection : CollectionBase, IBindingList
{
    /// <summary>
    /// Re-reads the collection's Count on each step, so it sees axes added during a walk.
    /// </summary>
    public class AxisCollectionEnumerator: System.Collections.IEnumerator
    {
        private int _index;
        private Axis _currentElement;
        private AxisCollection _collection;
        
        internal AxisCollectionEnumerator(AxisCollection collection)
        {
            _index = -1;
            _collection = collection;
        }
        
        public Axis Current
        {
            get
            {
                // Minus one means MoveNext has not yet been called, and an index at or past Count
                // means the walk has ended.
                if ((_index == -1) || (_index >= _collection.Count))
                    throw new IndexOutOfRangeException("Enumerator not started.");
                return _currentElement;
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                if ((_index == -1) || (_index >= _collection.Count))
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
            // With three axes the index goes 0, 1, 2; the fourth call finds 2 < 2 false, parks the
            // index at 3 and returns false.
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

	public AxisCollection()
    { 
    }

	public Axis this [int index]  
	{
		get  
		{
			return (Axis) List[index];  
		}
	}

	public int Add(Axis value)
	{
		int idx = List.Add(value);
		OnListChanged(new ListChangedEventArgs(
			ListChangedType.ItemAdded, idx, 0));
			AttachEvents(value);
		return idx;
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
		// The index is taken before removal so ItemDeleted reports where the axis was; an axis not
		// in the list gives -1, so no handler is detached and no event fires.
		int idx = IndexOf(value);
		List.Remove(value);
		if (idx != -1)
		{
			value.LabelChanged -= new Axis.LabelChangedDelegate(
							OnAxisLabelChanged);
			OnListChanged(new ListChangedEventArgs(
				ListChangedType.ItemDeleted, idx, 0));
		}
	}
	
	/// <summary>
	/// The new modifier hides CollectionBase.GetEnumerator, so foreach over an AxisCollection
	/// variable gets the typed enumerator, while calls through IEnumerable still get the base one.
	/// </summary>
	public new AxisCollectionEnumerator GetEnumerator()
	{
		return new AxisCollectionEnumerator(this);
	}
	
	public void Insert(int index, Axis value)  
	{
		List.Insert(index, value);
		OnListChanged(new ListChangedEventArgs(
			ListChangedType.ItemAdded, index, 0));
		AttachEvents(value);
	}

	private void OnAxisLabelChanged(Axis sender)
	{
		// Remove detaches this handler. An axis no longer listed gets -1 from IndexOf, so no
		// event follows.
		int idx = IndexOf(sender);
		if (idx != -1)
			OnListChanged(new ListChangedEventArgs(
				ListChangedType.ItemChanged, idx));
	}

	private void AttachEvents(Axis ax)
	{
		ax.LabelChanged += new Axis.LabelChangedDelegate(
							OnAxisLabelChanged);
	}

	#region IBindingList Implementation

	/// <summary>
	/// With all three Allow flags false, bound controls should not edit, add or delete rows;
	/// changes come only through this class's own methods.
	/// </summary>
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
	/// Callers should check IsSorted or SupportsSorting first, because this getter and SortProperty
	/// always throw.
	/// </summary>
	public ListSortDirection SortDirection
	{
		get
		{
			throw new NotSupportedException();
		}
	}

	public PropertyDescriptor SortProperty
	{
		get
		{
			throw new NotSupportedException();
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
	/// AddIndex and RemoveIndex do nothing, since searching is reported unsupported.
	/// </summary>
	public void AddIndex( PropertyDescriptor prop )
	{
	}
	
	public object AddNew()
	{
		throw new NotSupportedException();
	}
	
	public void ApplySort( PropertyDescriptor prop, 
						   ListSortDirection sortDirection )
	{
		throw new NotSupportedException();
	}

	public int Find( PropertyDescriptor prop, object key )
	{
		throw new NotSupportedException();
	}

	public void RemoveIndex( PropertyDescriptor prop )
	{
	}

	public void RemoveSort()
	{
		throw new NotSupportedException();
	}

	public event ListChangedEventHandler ListChanged;
	#endregion

	#region Helpers
	protected virtual void OnListChanged(ListChangedEventArgs e)
	{
		if (ListChanged != null)
			ListChanged(this, e);
	}

	/// <summary>
	/// Clear raises a single Reset with index -1 rather than one ItemDeleted per axis.
	/// </summary>
	protected override void OnClearComplete()
	{
		OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
	}
	#endregion
}
}
