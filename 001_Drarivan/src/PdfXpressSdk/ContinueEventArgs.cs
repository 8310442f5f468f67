/*
 * Event data with a KeepGoing flag that starts true and that handlers may change.
 */
using System;
using System.ComponentModel;

namespace Drarivan.PdfXpressSdk
{
	public class ContinueEventArgs : EventArgs
	{
		private bool _keepGoing = true;

		public ContinueEventArgs()
			: base()
		{
		}

		/// <summary>
		/// The attribute matches the field's initial value of true.
		/// </summary>
		[DefaultValue(true)]
		public bool KeepGoing
		{
			get { return _keepGoing; }
			set { _keepGoing = value; }
		}
	}
}
