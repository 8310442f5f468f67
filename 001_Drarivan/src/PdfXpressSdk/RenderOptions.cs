/*
 * Holds page-rasterization settings as private fields with defaults, each exposed through a plain
 * property whose setter stores the value without any check, so callers must supply sensible values
 * themselves.
 */
using Drarivan.PdfXpressSdk;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Specifies options for page rasterization
	/// (when converting PDF pages into bitmaps)
	/// </summary>
	public class RenderOptions
	{
		private bool renderAnnotations = false;
		public bool RenderAnnotations { get { return renderAnnotations; } set { renderAnnotations = value; } }

		/// <summary>
		/// Horizontal and vertical resolution both start at 96.0 and are set separately, so uneven
		/// values such as 300 by 150 are accepted.
		/// </summary>
		private double resolutionX = 96.0;
		public double ResolutionX { get { return resolutionX; } set { resolutionX = value; } }

		private double resolutionY = 96.0;
		public double ResolutionY { get { return resolutionY; } set { resolutionY = value; } }

		/// <summary>
		/// The four selection values all start at zero, and negative or zero sizes are stored as
		/// given.
		/// </summary>
		private double selectionX = 0;
		public double SelectionX { get { return selectionX; } set { selectionX = value; } }

		private double selectionY = 0;
		public double SelectionY { get { return selectionY; } set { selectionY = value; } }

		private double selectionWidth = 0;
		public double SelectionWidth { get { return selectionWidth; } set { selectionWidth = value; } }

		private double selectionHeight = 0;
		public double SelectionHeight { get { return selectionHeight; } set { selectionHeight = value; } }

		private bool reduceToBitonal = false;
		public bool ReduceToBitonal { get { return reduceToBitonal; } set { reduceToBitonal = value; } }

		/// <summary>
		/// This is the only option here that starts as true.
		/// </summary>
		private bool produceDibSection = true;
		public bool ProduceDibSection { get { return produceDibSection; } set { produceDibSection = value; } }	
	}
}
