using System;
using System.Collections;

namespace Obvolin
{
  /// <summary>
  /// Represents a strongly typed collection of Obvolin.IAction objects.
  /// </summary>
  /// <version>1.0.0</version>
  [Serializable()]
  public class UndoCollection : CollectionBase 
	{
		public UndoCollection()
		{
		}

    /// <summary>
    /// Initializes a new instance of the Obvolin.UndoCollection class, containing elements
    /// copied from another Obvolin.UndoCollection.
    /// </summary>
		/// <param name="value">
    /// The Obvolin.UndoCollection whose elements are to be added to the new Obvolin.UndoCollection.
    /// </param>
    /// <version>1.0.0</version>
		public UndoCollection(UndoCollection value)
		{
			this.AddRange(value);
		}
		
    /// <summary>
    /// Initializes a new instance of the Obvolin.UndoCollection class, containing elements
    /// copied from an array.
    /// </summary>
		/// <param name="value">
    /// The array of Obvolin.IAction whose elements are to be added to the new Obvolin.UndoCollection.
    /// </param>
    /// <version>1.0.0</version>
    public UndoCollection(IAction[] value)
		{
			this.AddRange(value);
		}
		
    /// <summary>
    /// Gets or sets the Obvolin.IAction at the specified index.
    /// </summary>
		/// <param name="index">The index of the Obvolin.UndoCollection element.</param>
    /// <version>1.0.0</version>
    public IAction this[int index]
		{
      get 
      { 
        return ((IAction)(List[index])); 
      }
			set
			{
				// Null is rejected here as in Add, and the index must already exist, because
				// assigning at Count does not append.
				List[index] = value;
			}
		}

    /// <summary>
    /// Adds an object of type Obvolin.IAction to the end of the Obvolin.UndoCollection.
    /// </summary>
		/// <param name="value">
    /// The Obvolin.IAction to be added to the end of the Obvolin.UndoCollection. 
    /// </param>
		/// <returns>
    /// The index at which the value has been added.
    /// </returns>
    /// <version>1.0.0</version>
    public int Add(IAction value)
		{
			// Going through List runs CollectionBase validation, so a null action throws
			// ArgumentNullException and nothing is added.
			return List.Add(value);
		}

    /// <summary>
    /// Adds the elements of an array to the end of the Obvolin.UndoCollection.
    /// </summary>
		/// <param name="value">
    /// The array of type Obvolin.IAction containing the elements to be added to the end of the Obvolin.UndoCollection. 
    /// </param>
    /// <version>1.0.0</version>
		public void AddRange(IAction[] value)
		{
      // A null array throws NullReferenceException here before anything is added.
      for (int i = 0; i < value.Length; i++)
			{
				// Actions are added one at a time, so if one is rejected (a null element throws
				// ArgumentNullException), the earlier ones stay in the collection.
				Add(value[i]);
			}
		}

    /// <summary>
    /// Adds the elements of another Obvolin.UndoCollection to the end of the Obvolin.UndoCollection.
    /// </summary>
		/// <param name="value">
    /// The Obvolin.UndoCollection containing the elements to be added to the end of the Obvolin.UndoCollection. 
    /// </param>
    /// <version>1.0.0</version>
    public void AddRange(UndoCollection value)
		{
			for (int i = 0; i < value.Count; i++)
			{
				Add(value[i]);
			}
		}
		
    /// <summary>
    /// Indicates whether the Obvolin.UndoCollection contains the specified Obvolin.IAction.
    /// </summary>
		/// <param name="value">The Obvolin.IAction to locate.</param>
		/// <returns><c>True</c> if the Obvolin.UndoCollection contains the specified Obvolin.IAction </returns>
		/// <version>1.0.0</version>
    public bool Contains(IAction value)
		{
			return List.Contains(value);
		}
		/// <summary>
    /// Copies the Obvolin.UndoCollection or a portion of it to an array.
    /// </summary>
		/// <param name="array">
    /// The one-dimensional Array that is the destination of the elements copied from Obvolin.UndoCollection. 
    /// The Array must have zero-based indexing.
    /// </param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
    /// <version>1.0.0</version>
    public void CopyTo(IAction[] array, int index)
		{
			// The array needs room for Count elements from index on, otherwise ArgumentException
			// is thrown and nothing is copied.
			List.CopyTo(array, index);
		}

		/// <summary>
    /// Searches for the specified Obvolin.IAction and returns the zero-based index of
    /// the first occurrence within the entire Obvolin.UndoCollection.
    /// </summary>
		/// <param name="value">The Obvolin.IAction to locate.</param>
    /// <returns>
    /// The zero-based index of the first occurrence of value within the entire Obvolin.UndoCollection, 
    /// if found; otherwise, –1.
    /// </returns>
    /// <version>1.0.0</version>
		public int IndexOf(IAction value)
		{
			// Matching uses Equals, so the result is the first equal action, which need not be the
			// same instance.
			return List.IndexOf(value);
		}

    /// <summary>
    /// Inserts an element into the Obvolin.UndoCollection at the specified index.
    /// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The Obvolin.IAction to insert.</param>
    /// <version>1.0.0</version>
    public void Insert(int index, IAction value)
		{
			// An index equal to Count appends; anything beyond it throws
			// ArgumentOutOfRangeException.
			List.Insert(index, value);
		}
		
    /// <returns>An enumerator that iterates through the Obvolin.UndoCollection.</returns>
    /// <version>1.0.0</version>
    /// <summary>
    /// Returns an enumerator that iterates through the Obvolin.UndoCollection.
    /// </summary>
    public new IActionEnumerator GetEnumerator()
		{
			// This hides the untyped enumerator, so foreach over an UndoCollection variable yields
			// IAction directly, while the IEnumerable path still gives the base enumerator.
			return new IActionEnumerator(this);
		}

    /// <summary>
    /// Removes the first occurrence of a specific Obvolin.IAction object from the Obvolin.UndoCollection.
    /// </summary>
    /// <param name="value">The Obvolin.IAction value to remove from the Obvolin.UndoCollection.</param>
    /// <version>1.0.0</version>
		public void Remove(IAction value)
		{
			// Unlike ArrayList, CollectionBase throws ArgumentException when the action is not in
			// the collection, so callers must check Contains first if it may be absent.
			List.Remove(value);
		}

    /// <summary>
    /// The Obvolin.UndoCollection.IActionEnumerator class is a publicly nested 
    /// and type-safe enumerator.
    /// </summary>
    /// <version>1.0.0</version>
    public class IActionEnumerator : IEnumerator
		{
			private IEnumerator baseEnumerator;

 			private IEnumerable temp;
			/// <param name="mappings">
      /// The Obvolin.UndoCollection that is to be enumerated.
      /// </param>
      /// <version>1.0.0</version>
      /// <summary>
      /// Initializes a new instance of the Obvolin.UndoCollection.IActionEnumerator class.
      /// </summary>
		    public IActionEnumerator(UndoCollection mappings)
			{
				// The cast to IEnumerable calls the CollectionBase enumerator rather than the
				// hiding GetEnumerator of UndoCollection, which would only build another
				// IActionEnumerator around this one.
				this.temp = (IEnumerable)(mappings);
				// The enumerator is taken once, so adding, inserting or removing actions
				// afterwards makes the next MoveNext throw InvalidOperationException.
				this.baseEnumerator = temp.GetEnumerator();
			}
			/// <summary>
      /// Gets the current Obvolin.IAction in the Obvolin.UndoCollection.
      /// </summary>
      /// <version>1.0.0</version>
      public IAction Current
			{
        get 
        {
          // Elements added through the untyped IList interface are not checked for type, so a
          // non-IAction element makes this cast throw InvalidCastException.
          return ((IAction)(baseEnumerator.Current));
        }
			}
      /// <summary>
      /// Gets the current element in the collection.
      /// </summary>
			object IEnumerator.Current
			{
        get
        {
          return (baseEnumerator.Current);
        }
			}
			/// <summary>
      /// Advances the enumerator to the next Obvolin.IAction of the Obvolin.UndoCollection.
      /// </summary>
      /// <returns>
      /// true if the enumerator was successfully advanced to the next element; false 
      /// if the enumerator has passed the end of the collection.
      /// </returns>
      /// <version>1.0.0</version>
			public bool MoveNext()
			{
				return baseEnumerator.MoveNext();
			}

      /// <returns>
      /// true if the enumerator was successfully advanced to the next element; false 
      /// if the enumerator has passed the end of the collection.
      /// </returns>
      /// <summary>
			/// Advances the enumerator to the next element of the collection.
      /// </summary>
			bool IEnumerator.MoveNext()
			{
				return baseEnumerator.MoveNext();
				
			}
			
      /// <summary>
      /// Sets the enumerator to its initial position, which is before the first element 
      /// in the Obvolin.UndoCollection.
      /// </summary>
      /// <version>1.0.0</version>
      public void Reset()
			{
				baseEnumerator.Reset();
			}
			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the collection.
			/// </summary>
			void IEnumerator.Reset()
			{
				baseEnumerator.Reset();
			}
		}
	}
}
