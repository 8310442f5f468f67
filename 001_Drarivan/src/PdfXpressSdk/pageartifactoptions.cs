using System.Drawing;
namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// This class defines all the properties that are needed when using the <see cref="Document.AddPageArtifact(PageArtifactOptions)" /> method.
	/// </summary>
	/// <example>This example demonstrates how to add an image as an artifact to a PDF.  It places the image on
	/// top of the pages it is being added to.
	/// <code>
	/// //load the documents
	///	Document sourceDoc = new Document(@"C:\my path\source.pdf", null);
	///	Document targetDoc = new Document(@"C:\my path\target.pdf", null);
	///
	/// //signal the toolkit to process all pages:
	///	targetDoc.ProcessAllPages();
	///
	///	PageArtifactOptions pageArtifact = new PageArtifactOptions();
	///		pageArtifact.ArtifactType = TypeOfArtifact.Image;
	///		pageArtifact.SourceDocument = sourceDoc;
	///		pageArtifact.SourcePageNumber = 1;
	///	//make the stamp appear over the top of the text and not under it.
	///		pageArtifact.Zorder = ZOrder.Front;
	///	//Opacity determines how dark the stamp is skewed to white
	///		pageArtifact.Opacity = .45;
	///
	///	//add the new page artifact. If you were to not use the ProcessAllPages
	///	//you would loop through the pages until you were finished adding the
	///	//stamp.
	///		targetDoc.AddPageArtifact(pageArtifact);
	///
	///	//make sure and save the file after ALL artifacts have been added.
	///		targetDoc.Save(@"C:\my path\dokarti.pdf");
	///</code>
	///</example>
	public class PageArtifactOptions
	{
		/// <summary>
		/// Constructor for the PageArtifactOptions class
		/// </summary>
		public PageArtifactOptions()
		{
		}

		/// <summary>
		/// SourceDocument is null and SourcePageNumber is 0 until they are set. An image artifact
		/// needs both.
		/// </summary>
		private Document sourceDocument;
		private int sourcePageNumber;
		/// <summary>
		/// Each instance starts with its own empty PageList. The setter stores the given reference,
		/// including null, so later changes to that list show through here.
		/// </summary>
		private PageList pageList = new PageList();
		/// <summary>
		/// By default the stamp shows both in viewing and in printing, with no fixed print.
		/// </summary>
		private bool fixedPrint = false;
		private bool showOnPrint = true;
		private bool showOnView = true;
		/// <summary>
		/// Opacity defaults to fully opaque. The setter does not clamp to the documented 0.0 to 1.0
		/// range.
		/// </summary>
		private double opacity = 1.0;
		private double rotation = 0.0;
		private HorizontalAlignment horizontalAlignment;
		private VerticalAlignment verticalAlignment;
		private double horizontalOffset = 0.0;
		private double verticalOffset = 0.0;
		/// <summary>
		/// A scale of 1.0 keeps the stamp at its original size; 0.5 would halve it. No range check
		/// is made.
		/// </summary>
		private double scaleFactor = 1.0;
		private HorizontalAlignment textAlignment;
		/// <summary>
		/// Stamps go in front of page content by default.
		/// </summary>
		private ZOrder zorder = ZOrder.Front;
		/// <summary>
		/// A text size of 72 points is one inch high.
		/// </summary>
		private double textSize = 72.0;
		/// <summary>
		/// The color is stored as given. Only black or white are documented as usable.
		/// </summary>
		private Color textColor = Color.Black;
		/// <summary>
		/// The text starts empty rather than null. The setter accepts null.
		/// </summary>
		private string text = "";
		/// <summary>
		/// The artifact type starts at the enum's zero value, so set it explicitly to choose
		/// between text and image.
		/// </summary>
		private TypeOfArtifact typeArtifact;



		/// <summary>
		/// Sets or gets the source document.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
	    ///	pageArtifact.SourceDocument = sourceDoc;
		/// </code></example>
		public Document SourceDocument
		{
			get
			{
				return sourceDocument;
			}
			set
			{
				sourceDocument = value;
			}
		}

		/// <summary>
		/// Sets or gets the source page number.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.SourcePageNumber = 1;
		/// </code></example>
		public int SourcePageNumber
		{
			get
			{
				return sourcePageNumber;
			}
			set
			{
				sourcePageNumber = value;
			}
		}

		/// <summary>
		/// Sets or gets the container list of pages to add the stamps to.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
        ///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		/// PageList pageList = new PageList();
		/// pageList.Add(1);
		/// pageList.Add(2);
		/// pageList.Add(3);
		/// pageList.Add(4);
		///	pageArtifact.PageList = pageList;
		/// </code></example>
		public PageList PageList
		{
			get
			{
				return pageList;
			}
			set
			{
				pageList = value;
			}
		}

		/// <summary>
		/// Sets or gets if the print sequence should be fixed for each artifact.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.FixedPrint = false;
		/// </code></example>
		public bool FixedPrint
		{
			get
			{
				return fixedPrint;
			}
			set
			{
				fixedPrint = value;
			}
		}

		/// <summary>
		/// Sets or gets if stamps will show up when the document is printed.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.ShowOnPrint = true;
		/// </code></example>
		public bool ShowOnPrint
		{
			get
			{
				return showOnPrint;
			}
			set
			{
				showOnPrint = value;
			}
		}

		/// <summary>
		/// Sets or gets if stamps will show when the PDF is viewed in Acrobat.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.ShowOnView = true;
		/// </code></example>
		public bool ShowOnView
		{
			get
			{
				return showOnView;
			}
			set
			{
				showOnView = value;
			}
		}

		/// <summary>
		/// Sets or gets the opacity value.  The valid opacity values are between 0.0 .. 1.0 or translucent to opaque.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.Opacity = .50;
		/// </code></example>
		public double Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				opacity = value;
			}
		}

		/// <summary>
		/// Sets or gets the Rotation value that is applied to each stamp.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.Rotation = 25.0;
		/// </code></example>
		public double Rotation
		{
			get
			{
				return rotation;
			}
			// Rotation is applied to each stamp. The value is stored without normalization, so 370
			// stays 370.
			set
			{
				rotation = value;
			}
		}

		/// <summary>
		/// Sets or gets the Horizontal alignment to be used when placing each new stamp element
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		/// pageArtifact.HorizontalAlignment = HorizontalAlignment.Center;
		/// </code></example>
		public HorizontalAlignment HorizontalAlignment
		{
			get
			{
				return horizontalAlignment;
			}
			set
			{
				horizontalAlignment = value;
			}
		}

		/// <summary>
		/// Sets or gets the Vertical alignment to be used when placing each new stamp element
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.VerticalAlignment = VerticalAlignment.Middle;
		/// </code></example>
		public VerticalAlignment VerticalAlignment
		{
			get
			{
				return verticalAlignment;
			}
			set
			{
				verticalAlignment = value;
			}
		}

		/// <summary>
		/// Sets or gets the Horizontal offset from horizontal alignment
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.HorizontalOffset = 5.5;
		/// </code></example>
		public double HorizontalOffset
		{
			get
			{
				return horizontalOffset;
			}
			// The offsets shift the stamp away from the chosen alignment and default to 0.
			// Negative values are stored as given.
			set
			{
				horizontalOffset = value;
			}
		}

		/// <summary>
		/// Sets or gets the Vertical offset from the Vertical alignment
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.VerticalOffset = 5.5;
		/// </code></example>
		public double VerticalOffset
		{
			get
			{
				return verticalOffset;
			}
			set
			{
				verticalOffset = value;
			}
		}

		/// <summary>
		/// Sets or gets the Scale factor to be used to scale the stamp.  A value of 1.0 mean 100%, does not change the size.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.ScaleFactor = 1.0;
		/// </code></example>
		public double ScaleFactor
		{
			get
			{
				return scaleFactor;
			}
			set
			{
				scaleFactor = value;
			}
		}

		/// <summary>
		/// Sets or gets the Text alignment to use when rendering text
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		/// // center the text
		///	pageArtifact.TextAlignment = HorizontalAlignment.Center;
		/// </code></example>
		public HorizontalAlignment TextAlignment
		{
			get
			{
				return textAlignment;
			}
			set
			{
				textAlignment = value;
			}
		}

		/// <summary>
		/// Sets or gets if the stamped artifact should appear on top of or under existing text.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.Zorder = ZOrder.Front;
		/// </code></example>
		public ZOrder Zorder
		{
			get
			{
				return zorder;
			}
			set
			{
				zorder = value;
			}
		}

		/// <summary>
		/// The size of the text
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///pageArtifact.TextSize = 24.0;
		/// </code></example>
		public double TextSize
		{
			get
			{
				return textSize;
			}
			set
			{
				textSize = value;
			}
		}

		/// <summary>
		/// The Text color. Black or White available only.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///pageArtifact.TextColor = Color.Black;
		/// </code></example>
		public Color TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
			}
		}

		/// <summary>
		/// The Text to add.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///pageArtifact.Text = "Print and sign...";
		/// </code></example>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		/// <summary>
		/// Sets or gets the artifact type.
		/// </summary>
		/// <example>[C#] Example code in C#.
		/// <code>
		///PageArtifactOptions pageArtifact = new PageArtifactOptions();
		///	pageArtifact.ArtifactType = TypeOfArtifact.Image;
		/// </code></example>
		public TypeOfArtifact ArtifactType
		{
			get
			{
				return typeArtifact;
			}
			set
			{
				typeArtifact = value;
			}
		}
	}
}
