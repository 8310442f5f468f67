/*
 * Holds XFDF annotation settings: flags for creating, modifying and deleting annotations, a page
 * selector, an annotation selector and an encoding name. Everything starts permissive, both
 * selectors start at -1 and the encoding at UTF-16, and each DefaultValue attribute mirrors its
 * field's starting value.
 */
using System;
using System.ComponentModel;

namespace Drarivan.PdfXpressSdk
{
	public class XfdfOptions
	{
		/// <summary>
		/// -1 means every page or annotation and is the lowest value the selector setters accept.
		/// </summary>
		public const int AllPages = -1;
		public const int AllAnnotations = -1;

		private bool _canCreateAnnotations = true;
		private bool _canModifyAnnotations = true;
		private bool _canDeleteAnnotations = true;
		private int _whichPage = -1;
		private int _whichAnnotation = -1;
		private string _whichEncodingName = "UTF-16";

		public XfdfOptions()
			: base()
		{
		}

		[ReadOnly(false)]
		[DefaultValue(true)]
		public bool CanCreateAnnotations
		{
			get { return _canCreateAnnotations; }
			set { _canCreateAnnotations = value; }
		}

		[ReadOnly(false)]
		[DefaultValue(true)]
		public bool CanModifyAnnotations
		{
			get { return _canModifyAnnotations; }
			set { _canModifyAnnotations = value; }
		}

		[DefaultValue(true)]
		[ReadOnly(false)]
		public bool CanDeleteAnnotations
		{
			get { return _canDeleteAnnotations; }
			set { _canDeleteAnnotations = value; }
		}

		[DefaultValue(AllPages)]
		[ReadOnly(false)]
		public int WhichPage
		{
			get { return _whichPage; }
			set
			{
				// Allows AllPages up to Int32.MaxValue inclusive, so -1 or any non-negative page
				// passes and -2 does not.
				PdfxAssert.IsInRangeInclusive("value", value, AllPages,
					Int32.MaxValue);
				_whichPage = value;
			}
		}

		[ReadOnly(false)]
		[DefaultValue(AllAnnotations)]
		public int WhichAnnotation
		{
			get { return _whichAnnotation; }
			set
			{
				PdfxAssert.IsInRangeInclusive("value", value, AllAnnotations,
					Int32.MaxValue);
				_whichAnnotation = value;
			}
		}

		[DefaultValue("UTF-16")]
		[ReadOnly(false)]
		public string WhichEncodingName
		{
			get { return _whichEncodingName; }
			// Any string is stored as given, with no check against known encodings.
			set { _whichEncodingName = value; }
		}
	}
}
