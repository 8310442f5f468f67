namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Summary description for PageOptions.
	/// </summary>
	public class PageOptions
	{
		/// <summary>
		/// The default media box is 612 x 792 points at origin 0,0, which is 8.5 x 11 inches at 72
		/// points per inch.
		/// </summary>
		private double mediaX = 0.0;
		private double mediaY = 0.0; 
		private double mediaWidth = 612.0;
		private double mediaHeight = 792.0;
		/// <summary>
		/// The clip box defaults to zero size. No setter checks these values, so negative or zero
		/// sizes are stored as given.
		/// </summary>
		private double clipX = 0.0;
		private double clipY = 0.0;
		private double clipWidth = 0.0;
		private double clipHeight = 0.0;

		public PageOptions()
		{
		}

		/// <summary>
		/// This property is the X coordinate of the Media box.
		/// </summary>
		public double MediaX
		{
			get
			{
				return mediaX;
			}
			set
			{
				mediaX = value;
			}
		}

		/// <summary>
		/// This property is the Y coordinate of the Media box.
		/// </summary>
		public double MediaY
		{
			get
			{
				return mediaY;
			}
			set
			{
				mediaY = value;
			}
		}

		/// <summary>
		/// This property is the Width of the Media box.
		/// </summary>
		public double MediaWidth
		{
			get
			{
				return mediaWidth;
			}
			set
			{
				mediaWidth = value;
			}
		}

		/// <summary>
		/// This property is the Height of the Media box.
		/// </summary>
		public double MediaHeight
		{
			get
			{
				return mediaHeight;
			}
			set
			{
				mediaHeight = value;
			}
		}

		/// <summary>
		/// This property is the X coordinate of the Clip box for the page.
		/// </summary>
		public double ClipX
		{
			get
			{
				return clipX;
			}
			set
			{
				clipX = value;
			}
		}

		/// <summary>
		/// This property is the Y coordinate of the Clip box for the page.
		/// </summary>
		public double ClipY
		{
			get
			{
				return clipY;
			}
			set
			{
				clipY = value;
			}
		}

		/// <summary>
		/// This property is the Width of the Clip box for the page.
		/// </summary>
		public double ClipWidth
		{
			get
			{
				return clipWidth;
			}
			set
			{
				clipWidth = value;
			}
		}

		/// <summary>
		/// This property is the Height of the Clip box for the page.
		/// </summary>
		public double ClipHeight
		{
			get
			{
				return clipHeight;
			}
			set
			{
				clipHeight = value;
			}
		}
	}
}
