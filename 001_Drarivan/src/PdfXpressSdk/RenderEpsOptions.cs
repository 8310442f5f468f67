namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Class that has properties that are used to define the settings for rendering a PDF file into 
	/// an EPS file, such as the ability to render the annotations on the page.
	/// </summary>
	public class RenderEpsOptions
	{
		private bool renderAnnotations;

		/// <summary>
		/// False by default, so annotations are left out unless this is set.
		/// </summary>
		public bool RenderAnnotations
		{
			get { return renderAnnotations;}
			set { renderAnnotations = value;}
		}
	}
}
