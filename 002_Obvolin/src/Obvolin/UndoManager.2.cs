using System;
using System.Collections;
using System.Windows.Forms;

namespace Obvolin
{
	/// <summary>
	/// The last element is treated as the top by UndoManager. Inherited Clear and RemoveAt are used
	/// to pop.
	/// </summary>
	[Serializable]
	public class UndoCollection : CollectionBase 
	{
		public UndoCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="UndoCollection"/>, containing elements
		/// copied from another instance of <see cref="UndoCollection"/>.
		/// </summary>
		/// <param name="value">
		///    An existing instance of <see cref="UndoCollection"/> from which the contents are copied.
		///    This value cannot be <see langword="null"/>.
		/// </param>
		/// <seealso cref="UndoCollection.AddRange(UndoCollection)"/>
		public UndoCollection(UndoCollection value) 
		{
			// Adds the same action references, so both collections share the action objects.
			this.AddRange(value);
		}

		/// <summary>
		///  Initializes a new instance of <see cref="UndoCollection"/> containing any array of <see cref="IAction"/> objects.
		/// </summary>
		/// <param name="value">
		///     A array of <see cref="IAction"/> objects with which to initialize this collection.
		/// </param>
		/// <seealso cref="UndoCollection.AddRange(IAction[])"/>
		public UndoCollection(IAction[] value) 
		{
			this.AddRange(value);
		}

		/// <summary>
		/// Represents the entry at the specified index of the <see cref="IAction"/>.
		/// </summary>
		/// <param name="index"><para>The zero-based index of the entry to locate in the collection.</para></param>
		/// <value>
		/// The entry at the specified index of the collection.
		/// </value>
		/// <exception cref='ArgumentOutOfRangeException'><para><paramref name="index"/> is outside the valid range of indexes for the collection.</para></exception>
		public IAction this[int index] 
		{
			get { return ((IAction)(List[index])); }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds a <see cref="IAction"/> with the specified value to the 
		/// <see cref="UndoCollection"/> .
		/// </summary>
		/// <param name="value">The <see cref="IAction"/> to add.</param>
		/// <returns>
		/// The index at which the new element was inserted.
		/// </returns>
		/// <seealso cref="UndoCollection.AddRange(IAction[])"/>
		public int Add(IAction value) 
		{
			return List.Add(value);
		}

		/// <summary>
		/// Copies the elements of an array to the end of the <see cref="UndoCollection"/>.
		/// </summary>
		/// <param name="value">
		///    An array of type <see cref="IAction"/> containing the objects to add to the collection.
		/// </param>
		/// <returns>
		///   None.
		/// </returns>
		/// <seealso cref="UndoCollection.Add"/>
		public void AddRange(IAction[] value) 
		{
			// A null array throws on value.Length.
			for (int i = 0; (i < value.Length); i = (i + 1)) 
			{
				this.Add(value[i]);
			}
		}

		/// <summary>
		/// Adds the contents of another <see cref="UndoCollection"/> to the end of the collection.
		/// </summary>
		/// <param name="value">
		///    A <see cref="UndoCollection"/> containing the objects to add to the collection.
		/// </param>
		/// <returns>
		/// None.
		/// </returns>
		/// <seealso cref="UndoCollection.Add"/>
		public void AddRange(UndoCollection value) 
		{
			for (int i = 0; (i < value.Count); i = (i + 1)) 
			{
				this.Add(value[i]);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the 
		/// <see cref="UndoCollection"/> contains the specified <see cref="IAction"/>.
		/// </summary>
		/// <param name="value">The <see cref="IAction"/> to locate.</param>
		/// <returns>
		/// <see langword="true"/> if the <see cref="IAction"/> is contained in the collection; 
		/// otherwise, <see langword="false"/>.
		/// </returns>
		/// <seealso cref="UndoCollection.IndexOf"/>
		public bool Contains(IAction value) 
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Copies the <see cref="UndoCollection"/> values to a one-dimensional <see cref="System.Array"/> instance at the 
		///    specified index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="System.Array"/> that is the destination of the values copied from <see cref="UndoCollection"/> .</param>
		/// <param name="index">The index in <paramref name="array"/> where copying begins.</param>
		/// <returns>
		/// None. 
		/// </returns>
		/// <exception cref='ArgumentException'><para><paramref name="array"/> is multidimensional.</para> <para>-or-</para> <para>The number of elements in the <see cref="UndoCollection"/> is greater than the available space between <paramref name="index"/> and the end of <paramref name="array"/>.</para></exception>
		/// <exception cref='ArgumentNullException'><paramref name="array"/> is <see langword="null"/>. </exception>
		/// <exception cref='ArgumentOutOfRangeException'><paramref name="index"/> is less than <paramref name="array"/>'s lowbound. </exception>
		/// <seealso cref="System.Array"/>
		public void CopyTo(IAction[] array, int index) 
		{
			this.List.CopyTo(array, index);
		}

		/// <summary>
		///  Returns the index of a <see cref="IAction"/> in 
		///     the <see cref="UndoCollection"/> .
		/// </summary>
		/// <param name="value">The <see cref="IAction"/> to locate.</param>
		/// <returns>
		/// The index of the <see cref="IAction"/> of <paramref name="value"/> in the 
		/// <see cref="UndoCollection"/>, if found; otherwise, -1.
		/// </returns>
		/// <seealso cref="UndoCollection.Contains"/>
		public int IndexOf(IAction value) 
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a <see cref="IAction"/> into the <see cref="UndoCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where <paramref name="value"/> should be inserted.</param>
		/// <param name="value">The <see cref="IAction"/> to insert.</param>
		/// <returns>
		/// None.
		/// </returns>
		/// <seealso cref="UndoCollection.Add"/>
		public void Insert(int index, IAction value) 
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through 
		/// the <see cref="UndoCollection"/> .
		/// </summary>
		/// <returns>
		/// An <see cref="UndoCollection.IActionEnumerator"/> for the 
		/// <see cref="UndoCollection"/> .
		/// </returns>
		/// <seealso cref="System.Collections.IEnumerator"/>
		public new IActionEnumerator GetEnumerator() 
		{
			// This hides CollectionBase.GetEnumerator, so foreach on this type gets typed IAction
			// items.
			return new IActionEnumerator(this);
		}

		/// <summary>
		/// Removes a specific <see cref="IAction"/> from the 
		/// <see cref="UndoCollection"/> .
		/// </summary>
		/// <param name="value">The <see cref="IAction"/> to remove from the <see cref="UndoCollection"/> .</param>
		/// <returns>
		/// None.
		/// </returns>
		/// <exception cref='ArgumentException'> The specified <see cref="IAction"/> was not found in the 
		/// <see cref="UndoCollection"/>.
		/// </exception>
		/// <seealso cref="UndoCollection.Insert"/>
		public void Remove(IAction value) 
		{
			List.Remove(value);
		}

		/// <summary>
		/// Enumerator that can iterate through a <see cref="UndoCollection"/> .
		/// </summary>
		/// <seealso cref="System.Collections.IEnumerator"/>
		public class IActionEnumerator : IEnumerator
		{
			System.Collections.IEnumerator baseEnumerator;

			System.Collections.IEnumerable temp;
			
			/// <summary>
			///     Initializes a new instance of the <see cref="UndoCollection.IActionEnumerator"/> class.
			/// </summary>
			/// <param name="mappings">The collection that should be enumerated</param>
			public IActionEnumerator(UndoCollection mappings) 
			{
				// Wraps the list's own enumerator, which throws if the collection changes during
				// enumeration.
				this.temp = ((System.Collections.IEnumerable)(mappings));
				this.baseEnumerator = temp.GetEnumerator();
			}
			
			public IAction Current 
			{
				get 
				{
					return ((IAction)(baseEnumerator.Current));
				}
			}
			
			object System.Collections.IEnumerator.Current 
			{
				get 
				{
					return baseEnumerator.Current;
				}
			}
			
			public bool MoveNext() 
			{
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

	/// <summary>
	/// NodeUndoHint is used by IAction objects to communicate what node
	/// has been affected. It currently stores enough information to undo/redo
	/// from a remove/add type operation (i.e. one that may cause the position number
	/// of the node to change).
	/// </summary>
	public class NodeUndoHint
	{
		/// <summary>
		/// The node, its segment and its index there, so an add or remove can be reversed at the
		/// same position.
		/// </summary>
		SeriesSegment	m_Segment;
		int				m_nPosition;
		DataPoint		m_Node;

		public NodeUndoHint (SeriesSegment s, int nPosition, DataPoint Node)
		{
			m_Segment = s;
			m_nPosition = nPosition;
			m_Node = Node;
		}

		public SeriesSegment Segment
		{
			get { return m_Segment; }
		}

		public int Position
		{
			get { return m_nPosition; }
		}

		public DataPoint Node
		{
			get { return m_Node; }
		}

	}

	/// <summary>
	/// Both collections act as stacks whose last element is the most recent action.
	/// </summary>
	public class UndoManager
	{
		UIUpdate		m_UpdateManager;
		UndoCollection	m_UndoCollection;
		UndoCollection	m_RedoCollection;

		public UndoManager (UIUpdate UpdateInfo)
		{
			m_UpdateManager = UpdateInfo;
			m_UndoCollection = new UndoCollection ();
			m_RedoCollection = new UndoCollection ();
		}

		public UIUpdate UpdateManager
		{
			get { return m_UpdateManager; }
		}

		/// <summary>
		/// Undoes up to nActions, stopping early when the stack empties. Undo(3) with two entries
		/// undoes two, and zero or a negative count does nothing.
		/// </summary>
		public void Undo (int nActions)
		{
			while ( (nActions-- > 0) && (m_UndoCollection.Count > 0) )
			{
				IAction Action = m_UndoCollection [m_UndoCollection.Count-1];
				// The action is popped before Action.Undo runs, so a failing action is never left
				// on the stack.
				m_UndoCollection.RemoveAt (m_UndoCollection.Count-1);
				if ( Action.Undo (m_UpdateManager) )
				{
					m_RedoCollection.Add (Action);
				}
				else
				{
					// A failed undo drops all history, so the loop then ends because the undo
					// stack is empty.
					ClearUndoAndRedo ();
				}
			}
		}

		/// <summary>
		/// Mirrors Undo. Successful redos go back onto the undo stack, and a failure clears both
		/// stacks.
		/// </summary>
		public void Redo (int nActions)
		{
			while ( (nActions-- > 0) && (m_RedoCollection.Count > 0) )
			{
				IAction Action = m_RedoCollection [m_RedoCollection.Count-1];
				m_RedoCollection.RemoveAt (m_RedoCollection.Count-1);
				if ( Action.Redo (m_UpdateManager) )
				{
					m_UndoCollection.Add (Action);
				}
				else
				{
					ClearUndoAndRedo ();
				}
			}
		}

		/// <summary>
		/// Recording a new action drops the redo history, so Redo only replays actions undone since
		/// the last new action.
		/// </summary>
		public void AddUndoableAction (IAction NewAction)
		{
			m_UndoCollection.Add (NewAction);
			ClearRedo ();
		}

		public void ClearUndo ()
		{
			m_UndoCollection.Clear ();
		}

		public void ClearRedo ()
		{
			m_RedoCollection.Clear ();
		}

		public void ClearUndoAndRedo ()
		{
			m_UndoCollection.Clear ();
			m_RedoCollection.Clear ();
		}

		public bool CanUndo ()
		{
			return m_UndoCollection.Count != 0;
		}

		public bool CanRedo ()
		{
			return m_RedoCollection.Count != 0;
		}
	}
}
