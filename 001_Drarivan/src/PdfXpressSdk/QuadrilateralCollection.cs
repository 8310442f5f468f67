using System;
using System.Collections;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Represents a collection of <see cref="Quadrilateral"/>.
	/// </summary>
	public class QuadrilateralCollection: CollectionBase
	{
		/// <summary>
		/// Allow access to the collection
		/// </summary>
		public Quadrilateral this[Object index]
		{
			get
			{
				// The index must be a boxed int. Any other type, including long or short, throws
				// InvalidCastException on the unboxing cast.
				int i = (int) index;
				return (Quadrilateral) List[i];
			}
			set
			{
				int i = (int) index;
				// This is a reference comparison. Assigning the same instance again skips the
				// write, so no set notifications fire.
				if (List[i] != value)
				{
					List[i] = value;
				}
			}
		}
		
		/// <summary>
		/// Add a quad to the collection
		/// </summary>
		/// <param name="value">Quad to add</param>
		/// <returns></returns>
		public int Add( Quadrilateral value )
		{
			return List.Add( value );
		}

		/// <summary>
		/// Gets the index of a Quadrilateral in the collection..
		/// </summary>
		/// <param name="value">The Quadrilateral that was searched for.</param>
		/// <returns>The index of the specified Quad.</returns>
		public int IndexOf( Quadrilateral value )
		{
			return List.IndexOf( value );
		}
	
		/// <summary>
		/// Insert an item at a specific index
		/// </summary>
		/// <param name="index">Index to insert at</param>
		/// <param name="value">Quandrilateral to insert</param>
		public void Insert( int index, Quadrilateral value )
		{
			List.Insert( index, value );
		}

		/// <summary>
		/// Remove a quad from the collection.
		/// </summary>
		/// <param name="value">The quad to be removed from the collection.</param>
		public void Remove( Quadrilateral value )
		{
			List.Remove( value );
		}

		/// <summary>
		/// Does the collection contain a specified Quad.
		/// </summary>
		/// <param name="value">The Quad to search for.</param>
		/// <returns>
		/// <i>true</i> if the collection contains the specified Quad, otherwise <i>false</i>.
		/// </returns>
		public bool Contains( Quadrilateral value )
		{
			return List.Contains( value );
		}

		/// <summary>
		/// Copies the elements of the QuadrilateralCollection to the specified array.
		/// </summary>
		/// <param name="array">The array to copy to.</param>
		/// <param name="index">Index of the first element to copy.</param>
		public void CopyTo( Quadrilateral[] array, int index )
		{
			// Copying stops at whichever ends first, the collection or the array. For example, 5
			// items copied into a 4-slot array at index 2 copy only 2 items, and no exception is
			// thrown for the rest.
			for( int i=0; (i < this.Count) && (index + i < array.Length); i++ )
				array[i+index] = this[i];
		}

	}
}
