/*
 * Event data pairing a Document with a page number, both fixed at construction and exposed
 * read-only with no checks on either value.
 */
using System;

namespace Drarivan.PdfXpressSdk
{
	public class PageRenderedEventArgs : EventArgs
	{
		private Document document;
		private int pageNumber;

		public PageRenderedEventArgs(Document document, int pageNumber)
		{
			this.document = document;
			this.pageNumber = pageNumber;
		}

		public int PageNumber
		{
			get { return pageNumber; }
		}

		public Document Document
		{
			get { return document; }
		}
	}
}
