using System.Drawing;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// This class is used to hold the text placement parameters
	/// for the <see cref="Document.AddText(string, int, AddTextOptions)"/> 
	/// method.
	/// </summary>
	/// <example>This example shows how to add text to a page.
	/// <code>
	/// Document myDoc = new Document("test.pdf");
	/// AddTextOptions myTextOptions = new AddTextOptions();
	/// myTextOptions.BoundingBox = new RectangleF(85F, 200F, 500F, 12F);
	/// myTextOptions.FontFamily = FontFamily.Helvetica;
	/// myTextOptions.FontSize = 12F;
	/// myTextOptions.FontWeight = FontWeight.Normal;
	/// myTextOptions.TextDecoration = TextDecoration.None;
	/// myDoc.AddText("I just added a line of text to this PDF.", 1, myTextOptions);
	/// myDoc.Save(@"C:\My Path\testWithText.pdf");
	/// </code>
	/// </example>
	public sealed class AddTextOptions
	{
		/// <summary>
		/// The defaults are Serif at 18 points, drawn with stroke and fill. Weight, decoration and
		/// wrap mode start at their enum's zero value.
		/// </summary>
		private FontFamily _fontFamily = FontFamily.Serif;
		private FontWeight _fontWeight;
		private TextDecoration _textDecoration;
		private WrapMode _wrapMode;
		private RenderMode _renderMode = RenderMode.StrokeFill;
		private double _fontSize = 18;
		/// <summary>
		/// The default box leaves one-inch margins on a 612 x 792 page. X runs from 72 to 540 (612
		/// - 72) and Y from 72 to 720 (792 - 72), measured from the bottom-left origin.
		/// </summary>
		private RectangleF _textBox = new RectangleF(72F, 72F, 468F, 648F);
	
		/// <summary>
		/// The name of the font to use. It must be an exact
		/// match of an installed font name and is limited
		/// to the set of embeddable fonts.
		/// </summary>
		/// <remarks>
		/// Valid font names are:
		/// <list type="bullet">
		/// <item><description>Avant Garde</description></item>
		/// <item><description>Courier</description></item>
		/// <item><description>Helvetica</description></item>
		/// <item><description>Symbol</description></item>
		/// <item><description>Times New Roman</description></item>
		/// </list>
		/// <b>Note:</b> Any other font passed to the method will be ignored.
		/// </remarks>
		public FontFamily FontFamily
		{
			get { return _fontFamily; }
			set { _fontFamily = value; }
		}

		/// <summary>
		/// Determines whether to render the text as Bold, Normal, or Light.
		/// </summary>
		/// <remarks>
		/// <b>Note: </b>For the standard fonts listed above only a value of
		/// <see cref="FontWeight.Bold"/> or <see cref="FontWeight.Normal"/>
		/// can be used for bold.
		/// </remarks>
		public FontWeight FontWeight
		{
			get { return _fontWeight; }
			set { _fontWeight = value; }
		}

		/// <summary>
		/// Determines whether to apply underline or 
		/// strikeout decorations to the text.
		/// </summary>
		public TextDecoration TextDecoration
		{
			get { return _textDecoration; }
			set { _textDecoration = value; }
		}

		/// <summary>
		/// Sets or gets the Rendering Mode.
		/// </summary>
		public RenderMode RenderMode
		{
			get { return _renderMode; }
			set { _renderMode = value; }
		}

		/// <summary>
		/// The size at which to render the text in points (1/72 inches).
		/// </summary>
		public double FontSize
		{
			// No range check is made, so zero or negative sizes are stored as given.
			get { return _fontSize; }
			set { _fontSize = value; }
		}

		/// <summary>
		/// Determines how to wrap the text when outside the bounding box...
		/// Wrapping is performed in the vertical direction in
		/// Japanese text only.
		/// </summary>
		public WrapMode WrapMode
		{
			get { return _wrapMode; }
			set { _wrapMode = value; }
		}

		/// <summary>
		/// The rectangle used to position the text on the page.
		/// </summary>
		/// <remarks>
		/// Point (0, 0) is at the bottom left corner of the page.
		/// </remarks>
		public RectangleF BoundingBox
		{
			get { return _textBox; }
			set { _textBox = value; }
		}
	}
}
