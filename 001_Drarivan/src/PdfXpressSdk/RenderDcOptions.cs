using System.Drawing;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Class that has properties that are used to define the settings for rendering a PDF file to a DC.
	/// </summary>
	/// <remarks>
	/// <para>Any rendering function can be called in any order, multiple times.</para>
	/// <para>Destination is a combination of source rectangle and the render rectangle, where source is the bounding box
	/// for the document or page number being rendered, and the render rectangle is the size of the DC.</para>
	/// <para>
	/// If Destination is not set or set empty (width/height=0), the image 
	/// is scaled to the DC client area and the rendering of the DC is 
	/// performed into the client area of the dc.
	/// <br/>
	/// If destination is not set or is set with an empty rectangle then the image is
	/// scaled to the DC client area.
	/// <br />
	/// If location and destination are set the following occurs:
	/// <br/>
	/// Location is the starting point and destination is the area that will
	/// be filled with part of an image.
	/// <br />
	/// In any event, the image could visible from 0 to 100% in Width/Height
	/// </para>
	/// <para>Location is the start or offset into the source image along with destination for
	/// auto paging..</para>
	/// <br/>
	/// <b>Note</b>The ForDeviceTechnology property does not support 16cl.  If this value is given
	/// the function will return the DC as Color.  The color or black
	/// and white rendering is determined by the best match in the
	/// resources file.
	/// </remarks>
	/// <example>This example shows how to dsiplay a PDF into a form using
	/// the property settings in the <see cref="RenderDcOptions"/> class.
	/// <code>
	/// //load the document
	/// Document load = new Document(@"C:\my path\Documentation.pdf");
	/// 
	/// RenderDcOptions renderDCOpt = new RenderDcOptions();
	/// renderDCOpt.ResolutionX = 100;
	/// renderDCOpt.ResolutionY = 100;
	/// renderDCOpt.ForDeviceTechnology = DeviceTechnolgy.WindowsGdi;
	/// 
	/// //Render to the current page and use the options from above
	/// load.RenderPageToDC(this, renderDCOpt);
	/// </code>
	/// </example>
	public class RenderDcOptions
	{
		#region variables

		/// <summary>
		/// An empty destination (width or height 0), which is the default, means the image is
		/// scaled to the DC client area.
		/// </summary>
		private Rectangle _destinationArea = new Rectangle(0,0,0,0);
		/// <summary>
		/// The resolutions default to 0, which selects best-fit resolution.
		/// </summary>
		private double _resolutionX;
		private double _resolutionY;
		private double _rotate;
		private bool _flip;
		private bool _mirror;
		private bool _showAnnotationFaces;
		/// <summary>
		/// The location defaults to 0,0, so rendering starts at the source's origin unless it is
		/// offset.
		/// </summary>
		private PointF _location = new PointF();
		private DeviceTechnology _forDeviceTechnology = DeviceTechnology.Default;
		#endregion variables
		#region constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public RenderDcOptions()
		{
		}

		#endregion constructors

		#region properties

		/// <summary>
		/// Location is the starting point and destination is the area that will
		/// be filled with part of an image.
		/// <br />
		/// In any event, the image could visible from 0 to 100% in Width/Height.
		/// <br />
		/// Location is the start or offset into the source image along with destination for
		/// <see cref="Document.RenderPageDestinationToDC"/>.
		/// </summary>
		public Rectangle Destination
		{
			get
			{
				return _destinationArea;
			}
			set
			{
				_destinationArea = value;
			}
		}

		/// <summary>
		/// Location is the start or offset into the source image along with destination for
		/// <see cref="Document.RenderPageDestinationToDC"/>.
		/// </summary>
		public PointF Location
		{
			get
			{
				return _location;
			}
			set
			{
				_location = value;
			}
		}

		/// <summary>
		/// X Resolution to save into the new DC image.
		/// <para>
		///If set to 0, the resolution is determined by best fit.</para>
		/// </summary>
		public double ResolutionX
		{
			get
			{
				return _resolutionX;
			}
			set
			{
				_resolutionX = value;
			}
		}

		/// <summary>
		/// Y Resolution to save into the new DC image.
		/// <para>
		///If set to 0, the resolution is determined by best fit.</para>
		/// </summary>
		public double ResolutionY
		{
			get
			{
				return _resolutionY;
			}
			set
			{
				_resolutionY = value;
			}
		}

		/// <summary>
		/// Rotation angle in degrees (360 to +360).
		/// </summary>
		public double Rotate
		{
			get
			{
				return _rotate;
			}
			// The value is stored without range checks against the documented -360 to +360
			// degrees.
			set
			{
				_rotate = value;
			}
		}

		/// <summary>
		/// Image orientation hint - If the image is loaded from an aspect 
		/// sensitive format and the image is stored upside down, 
		/// a hint is returned to allow the application to flip 
		/// the image so it is right-side up..
		/// </summary>
		public bool Flip
		{
			get
			{
				return _flip;
			}
			set
			{
				_flip = value;
			}
		}

		/// <summary>
		/// Image orientation hint - This value is a hint, indicating how to mirror the 
		/// image vertically.
		/// </summary>
		public bool Mirror
		{
			get
			{
				return _mirror;
			}
			set
			{
				_mirror = value;
			}
		}

		/// <summary>
		/// Gets or sets the device technology.
		/// </summary>
		/// <remarks>
		/// <b>Note</b>The ForDeviceTechnology property does not support 16cl.  If this value is given
		/// the function will return the DC as Color.  The color or black
		/// and white rendering is determined by the best match in the
		/// resources file.
		/// </remarks>
		public DeviceTechnology ForDeviceTechnology
		{
			get{return(_forDeviceTechnology);}
			// Validation runs before assignment. A value outside DeviceTechnology is rejected and
			// leaves the previous setting in place.
			set
			{
				// Validate the enum range.
				PdfxAssert.IsMemberOf(typeof(DeviceTechnology), "value", value);
				_forDeviceTechnology = value;
			}

		}

		/// <summary>
		/// Gets or sets whether to show annotation or form faces.
		/// </summary>
		public bool ShowAnnotationFaces
		{
			get
			{
				return _showAnnotationFaces;
			}
			set
			{
				_showAnnotationFaces = value;
			}
		}
		#endregion properties
	}
}
