/*
 * Event data with a Cancel flag that starts false until a handler sets it.
 */
using System;

namespace Drarivan.PdfXpressSdk
{
	public class CancelInsertPagesEventArgs : EventArgs
	{
		private bool cancel;

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}

		public CancelInsertPagesEventArgs()
		{
		}
	}
}
