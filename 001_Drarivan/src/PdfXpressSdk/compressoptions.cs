namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Class that has properties that are used to define the settings for the image and font compression of a single file.
	/// </summary>
	/// <remarks>
	/// The best Jbig2, Jpeg2000 and Thumbnail compression results comes from the <see cref="Document.Compress(string, CompressOptions)"/> method.
	/// <para> </para>
	/// Any embedded font can be what is called "Unembedded".  This means that the information in the PDF that pertains to
	/// the font embedding is removed from the PDF.  The font is still in the PDF and usually is all
	/// uppercase names.  The font that is embedded can be removed from the document by checking the <see cref="UnembedStandardFonts"/> property.
	/// </remarks>
	public class CompressOptions
	{
		/// <summary>
		/// The JPEG, JBIG2 and color/gray fields start at their enum's zero value. Only JPEG 2000
		/// has an explicit default.
		/// </summary>
		private JpegCompressionLevel compressionLevelJpeg;
		private Jbig2CompressionLevel compressionLevelJbig2;
		private Jpeg2000CompressionLevel compressionLevelJpeg2000 = Jpeg2000CompressionLevel.LossyDefault;
		private ColorAndGrayCompressionMode compressionMode;
		/// <summary>
		/// By default, metadata is kept, while images are downsampled, standard fonts unembedded
		/// and thumbnails removed. Callers wanting a lighter pass must turn these off.
		/// </summary>
		private bool removeMetadata = false;
		private bool shouldDownSample = true;
		private bool unembedStandardFonts = true;
		private bool removeThumbails = true;

		public CompressOptions()
		{
		}

		/// <summary>
		/// Sets or gets the <see cref="JpegCompressionLevel"/> for the file
		/// </summary>
		public JpegCompressionLevel JpegImageCompression
		{
			get
			{
				return compressionLevelJpeg;
			}
			set
			{
				compressionLevelJpeg = value;
			}
		}

		/// <summary>
		/// Sets or gets the <see cref="Jbig2CompressionLevel"/> for the file
		/// </summary>
		public Jbig2CompressionLevel Jbig2ImageCompression
		{
			get
			{
				return compressionLevelJbig2;
			}
			set
			{
				compressionLevelJbig2 = value;
			}
		}

		/// <summary>
		/// Sets or gets the <see cref="Jpeg2000CompressionLevel"/> for the file
		/// </summary>
		public Jpeg2000CompressionLevel Jpeg2000ImageCompression
		{
			get
			{
				return compressionLevelJpeg2000;
			}
			set
			{
				compressionLevelJpeg2000 = value;
			}
		}

		/// <summary>
		/// Sets or gets the <see cref="ColorAndGrayCompressionMode"/> for the file
		/// </summary>
		public ColorAndGrayCompressionMode ColorAndGrayCompressionMode
		{
			get
			{
				return compressionMode;
			}
			set
			{
				compressionMode = value;
			}
		}

		/// <summary>
		/// This will downsample the images based on DPI
		/// </summary>
		public bool DownSampleImages
		{
			get
			{
				return shouldDownSample;
			}
			set
			{
				shouldDownSample = value;
			}
		}

		/// <summary>
		/// This will remove the Metadata from the file.
		/// </summary>
		public bool RemoveMetadata
		{
			get
			{
				return removeMetadata;
			}
			set
			{
				removeMetadata = value;
			}
		}

		/// <summary>
		/// This will unembed all standard fonts.
		/// </summary>
		public bool UnembedStandardFonts
		{
			// True by default, so a freshly built options object unembeds standard fonts unless
			// this is cleared.
			get { return unembedStandardFonts; }
			set { unembedStandardFonts = value; }
		}

		/// <summary>
		/// This will remove existing thumbnails
		/// </summary>
		public bool RemoveThumbnails
		{
			get { return removeThumbails; }
			set { removeThumbails = value; }
		}
	}
}
