/*
 * UIObjectCollection is a typed list of UIObject, each pairing a behaviour and a visual style with
 * a model object. UIObjectManager owns one such list. It wraps each added object and notifies its
 * listeners after every add, remove or clear. HitTest converts window coordinates to image
 * coordinates, asks each object's behaviour to test its object, and keeps the hit with the highest
 * Priority.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Obvolin
{
	public class UIObjectCollection : CollectionBase 
	{
		public UIObjectCollection ()
		{
		}

		public UIObject this[int index] 
		{
			get { return(UIObject) List[index]; }
			set { List[index] = value; }
		}

		public int Add (UIObject value)
		{
			return List.Add(value);
		}

		public bool Contains (UIObject value)
		{
			return List.Contains (value);
		}

		public int IndexOf (UIObject value)
		{
			return List.IndexOf (value);
		}

		public void Remove (UIObject value)
		{
			List.Remove (value);
		}

		/// <summary>
		/// Matches by reference and removes only the first UIObject whose Object is oObject. If
		/// there is no match, nothing is removed.
		/// </summary>
		public void Remove (object oObject)
		{
			UIObjectCollectionEnumerator Enum = GetEnumerator ();
			while ( Enum.MoveNext () )
			{
				if ( Enum.Current.Object == oObject )
				{
					Remove (Enum.Current);
					// Stopping here matters: the enumerator reads by live index, so continuing
					// after a removal would skip the element that moved into the freed slot.
					break;
				}
			}
		}

		public UIObjectCollectionEnumerator GetEnumerator ()
		{
			return new UIObjectCollectionEnumerator (this);
		}

		public void Insert (int index, UIObject value)
		{
			List.Insert (index, value);
		}

		/// <summary>
		/// Same live, index-based walk as the other collection enumerators: Current throws before
		/// the start and past the end.
		/// </summary>
		public class UIObjectCollectionEnumerator : IEnumerator
		{
			private int _index;
			private UIObject _currentElement;
			private UIObjectCollection _collection;

			internal UIObjectCollectionEnumerator(UIObjectCollection collection) 
			{
				_index = -1;
				_collection = collection;
			}


			public UIObject Current 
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
				_index = _collection.Count;
				return false;
			}
		}
	}


	public class UIObjectManager
	{
		ChangeNotifyCollection	m_ChangeListeners;
		UIObjectCollection		m_UIObjects;

		public UIObjectManager()
		{
			m_ChangeListeners = new ChangeNotifyCollection();
			m_UIObjects = new UIObjectCollection();
		}

		public void AddObject (IBehaviour UIBehaviour, IVisualStyle Style, object oObject)
		{
			m_UIObjects.Add (new UIObject (UIBehaviour, Style, oObject));
			NotifyChange ();
		}

		/// <summary>
		/// Notifies listeners even when oObject was not found.
		/// </summary>
		public void RemoveObject (object oObject)
		{
			m_UIObjects.Remove (oObject);
			NotifyChange ();
		}

		public void RemoveAll ()
		{
			// The inherited Clear drops every pair at once.
			m_UIObjects.Clear ();
			NotifyChange ();
		}

		public UIObjectCollection.UIObjectCollectionEnumerator GetEnumerator ()
		{
			return m_UIObjects.GetEnumerator ();
		}

		public void AddChangeListner (IChangeNotify Listener)
		{
			m_ChangeListeners.Add (Listener);
		}

		public void RemoveChangeListener (IChangeNotify Listener)
		{
			m_ChangeListeners.Remove (Listener);
		}

		void NotifyChange ()
		{
			ChangeNotifyCollection.ChangeNotifyCollectionEnumerator ListEnum = m_ChangeListeners.GetEnumerator ();
			while ( ListEnum.MoveNext () )
			{
				ListEnum.Current.OnValueChanged ();
			}
		}

		/// <summary>
		/// Returns null when GraphMetrics is null or nothing is hit. In that case ObjectBehaviour
		/// is left unchanged, and ptImage is set only when metrics exist.
		/// </summary>
		public HitResult HitTest (int nX, int nY, ref PointF ptImage, ref IBehaviour ObjectBehaviour,
			ImageMetrics GraphMetrics)
		{
			HitResult ReturnHit = null;

			if ( GraphMetrics != null )
			{
				HitResult CurrentHit = null;

				PointF p = GraphMetrics.WindowToImage (nX, nY);
				ptImage = p;

                UIObjectCollection.UIObjectCollectionEnumerator TheEnum = GetEnumerator();
                while ( TheEnum.MoveNext () )
				{
					if ( TheEnum.Current.Behaviour.HitTest (TheEnum.Current.Object, p, ref CurrentHit) )
					{
						// Strict comparison means that, among equal priorities, the earliest added
						// object wins: priorities 2, 5, 5 select the second object.
						if ( (ReturnHit == null) || (CurrentHit.Priority > ReturnHit.Priority) )
						{
                            ReturnHit = CurrentHit;
							ObjectBehaviour = TheEnum.Current.Behaviour;
						}
					}
				}
			}

			return ReturnHit;
		}
	}
}
