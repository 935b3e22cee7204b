using System.Collections;

namespace Obvolin {
  /// <summary>
  /// Typed wrapper over CollectionBase for IChangeNotify items. The indexer casts each stored item
  /// to IChangeNotify.
  /// </summary>
  public class ChangeNotifyCollection : CollectionBase {

    /// <summary>
    /// Fully functional CollectionBase derived class that enables addition, removal, querying, etc,
    /// of objects that support the IChangeNotify interface
    /// </summary>
    public ChangeNotifyCollection() {
    }

    public IChangeNotify this[int index] {
      get { return (IChangeNotify)List[index]; }
      set { List[index] = value; }
    }

    public int Add(IChangeNotify value) {
      return List.Add(value);
    }

    public bool Contains(IChangeNotify value) {
      return List.Contains(value);
    }

    public int IndexOf(IChangeNotify value) {
      return List.IndexOf(value);
    }

    public void Remove(IChangeNotify value) {
      List.Remove(value);
    }

    // this method returns a type-safe enumerator for this collection to the client
    public new ChangeNotifyCollectionEnumerator GetEnumerator() {
      // Hides the base GetEnumerator, so foreach over this type yields IChangeNotify items without
      // casts.
      return new ChangeNotifyCollectionEnumerator(this);
    }

    public void Insert(int index, IChangeNotify value) {
      List.Insert(index, value);
    }

    // this type-safe collection enumerator can be used by the client to enumerate
    // a ChangeNotifyCollection.

    public class ChangeNotifyCollectionEnumerator : IEnumerator {
      // IEnumerator implementation will work for lists and arrays
      // if this were a custom structure then the implementation may be
      // more involved

      private int _index;
      private IChangeNotify _currentElement;
      private ChangeNotifyCollection _collection;

      // only ChangeNotifyCollection can instantiate this type
      internal ChangeNotifyCollectionEnumerator(ChangeNotifyCollection collection) {
        // -1 means before the first element. Current throws until MoveNext has returned true.
        _index = -1;
        _collection = collection;
      }

      public IChangeNotify Current {
        get {
          // This also throws after MoveNext has returned false, because the index then equals
          // Count.
          if(_index == -1 || _index >= _collection.Count)
            throw new System.IndexOutOfRangeException("Enumerator not started.");
          return _currentElement;
        }
      }

      object IEnumerator.Current {
        get {
          if(_index == -1 || _index >= _collection.Count)
            throw new System.IndexOutOfRangeException("Enumerator not started.");
          return _currentElement;
        }
      }

      public void Reset() {
        _index = -1;
        _currentElement = null;
      }

      /// <summary>
      /// Past the end the index stays at Count, so further calls keep returning false until Reset.
      /// Current returns the element captured at the last step, not a fresh lookup.
      /// </summary>
      public bool MoveNext() {
        // stay at "last" if at the end
        if(_index < (_collection.Count - 1)) {
          _index++;
          _currentElement = _collection[_index];
          return true;
        } else
          _index = _collection.Count;
        return false;
      }
    }
  }
}
