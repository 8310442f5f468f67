/*
 * Walks an IList from the end toward index 0: the index starts one past the item to return first,
 * and each MoveNext lowers it before Current reads it.
 */
using System;
using System.Collections;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Summary description for BackListEnumerator.
	/// </summary>
	internal class BackListEnumerator : IEnumerator
	{
		private IList _baseList;
		private int _currentIndex;

		public BackListEnumerator(IList baseList, int startAt)
		{
			_baseList = baseList;
			_currentIndex = startAt;
		}

		/// <summary>
		/// Starting at Count makes the first MoveNext land on the last item, and an empty list
		/// yields nothing.
		/// </summary>
		public BackListEnumerator(IList baseList)
			: this(baseList, baseList.Count)
		{			
		}



		#region IEnumerator Members

		public object Current
		{
			get
			{
				return _baseList[_currentIndex];
			}
		}

		public bool MoveNext()
		{
			// For Count 3, the indices returned are 2, 1 and 0, and then this returns false.
			if (_currentIndex == 0)
				return false;

			else
			{
				_currentIndex--;
				return true;
			}
		}

		public void Reset()
		{
			_currentIndex = _baseList.Count;
		}

		#endregion
	}
}
