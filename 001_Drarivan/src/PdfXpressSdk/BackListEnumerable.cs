/*
 * Wraps a list so a foreach over it yields the items from last to first, using a new
 * BackListEnumerator each time.
 */
using System.Collections;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Summary description for BackListEnumerable.
	/// </summary>
	internal class BackListEnumerable : IEnumerable
	{
		private IList _list;

		public BackListEnumerable(IList list)
		{
			_list = list;
		}

		#region IEnumerable Members
		public System.Collections.IEnumerator GetEnumerator()
		{
			return new BackListEnumerator(_list);
		}

		#endregion
	}
}
