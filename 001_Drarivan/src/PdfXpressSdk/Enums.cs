using System;

namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// Specifies style options.  These flags may be combined to apply more than one style.
    /// </summary>
    [Flags]
    public enum BookmarkStyles
    {
        /// <summary>
/// Use italic fonts.
/// </summary>
        Italic = 1,

        /// <summary>
        /// Use bold fonts.
        /// </summary>
        Bold = 2,
    }

    /// <summary>
    /// Allows the developer to select the compression strategy when compressing color and gray images.
    /// </summary>
	public enum ColorAndGrayCompressionMode
    {
        /// <summary>
        /// Jpeg Compression Scheme
        /// </summary>
        Jpeg,
        /// <summary>
        /// Jpeg2000 Compression Scheme
        /// </summary>
        Jpeg2000
    }

    /// <summary>
    /// Represents the method that handles the continue event.
    /// </summary>
    public delegate void ContinueEventHandler(object sender, ContinueEventArgs e);

    /// <summary>
    /// The position of the image fit rectangle.
    /// </summary>
	public enum DestinationFit
    {
        /// <summary>
        /// Members have implicit values from 0 to 7 in declaration order, so reordering them
        /// changes the stored values.
        /// </summary>
        Zoom,
        All,
        Width,
        Height,
        Rectangle,
        BoundingBox,
        BoundingBoxWidth,
        BoundingBoxHeight,
    }


    /// <summary>
    /// Selects the device technology used when rasterizing.
    /// </summary>
    public enum DeviceTechnology
    {
        /// <summary>
        /// Uses the platform specific default device technology.
        /// </summary>
        Default = -1, Printer, Display
    }

    /// <summary>
    /// Select the 128 bit or 40 bit encyption method in compliance with Acrobat 3.0, Acrobat 5.0 or Acrobat 7.0 standards.
    /// </summary>
	public enum EncryptMethod
    {
        /// <summary>
        /// Values run from 0 to 4 in declaration order. New methods should be appended so existing
        /// values do not change.
        /// </summary>
        RC4_40Bit_Acrobat3AndLater, RC4_128Bit_Acrobat5AndLater, RC4_128Bit_Acrobat6AndLater, AES_128Bit_Acrobat7AndLater, AES_256Bit_Acrobat9AndLater,
        None = RC4_40Bit_Acrobat3AndLater,
        RC4_40 = RC4_40Bit_Acrobat3AndLater
    };


    /// <summary>
    /// Specifies the error logging level.
    /// 
    /// Detailed      Log entries will contain file name and function in addition to other level details.
    /// Development   Log entries will contain the function name in addition to other level details.
    /// Production    Log entries are limited to error descriptions.
    /// </summary>
    public enum ErrorLevel
    {
        ///<summary>Log entries are limited to error descriptions</summary>
        Production,
        ///<summary>Contains Production level logs plus function name of where the error occurred</summary>
        Development,
        ///<summary>Contains detailed debugging logs</summary>
        Detailed
    }

    /// <summary>
    /// Triggered when a trial license is in use but needs to be replaced.
    /// </summary>
    /// <remarks>
    /// Only one EvaluationChoice value should be returned from the ContinueEvent handler
    /// </remarks>
	public enum EvaluationChoice
    {
        /// <summary>
        /// Show the trial notification modal dialog box.
        /// </summary>
        TrialDialog,
        /// <summary>
        /// Causes one service to fail, and then resets the service counter.
        /// </summary>
        Timeout
    }
    /// <summary>
    /// Represents the method that handles the exported annotation event.
    /// </summary>
    /// <remarks>
    /// This event provides a way to accept or reject page annotations supplied to the PdfDocument.ExportPage method before exporting, to control 
    /// which annotations are exported to the PDF page and in which order they appear.  The event handler function can choose which annotations to 
    /// export to the PDF by their tags, and it may choose to change the order that the annotations will appear in the PDF page content (by export order).
    /// </remarks>
    public delegate void ExportedAnnotationEventHandler(object sender, AnnotationEventArgs e);

    /// <summary>
    /// FontFamily enumeration values.
    /// </summary>
	public enum FontFamily
    {
        Monospace,
        SansSerif,
        Serif
    }

    /// <summary>
    /// FontWeight enumeration values
    /// </summary>
	public enum FontWeight
    {
        Normal,
        Bold
    }

    /// <summary>
    /// HorizontalAlignment enumeration values.
    /// </summary>
	public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Interface which holds the debug error logging related parameters
    /// </summary>
    public interface IDebugLog
    {
        /// <summary>
        /// Indicates the ErrorLevel to write to log.
        /// </summary>
        ErrorLevel ErrorLevel
        {
            get;
            set;
        }
        /// <summary>
        /// Indicates whether or not logging is enabled.
        /// </summary>
        bool Debug
        {
            get;
            set;
        }
        /// <summary>
        /// Indicates the location of the debug log file.
        /// </summary>
        string DebugLogFile
        {
            get;
            set;
        }
    }

    internal interface IWorkspaceAgent : IDisposable
    {
        /// <summary>
        /// Identifies the agent. Disposing the agent releases it.
        /// </summary>
        Int32 Id { get; }
    }

    internal interface IWorkspaceClient
    {
        IWorkspaceAgent Agent { get; }
    }

    /// <summary>
    /// Specifies the color space type.
    /// Only the Gray, RGB & CMYK types may be used as raw image data types though all may be used if jpeg, jpeg2000, jbig2, tiff_lzw or tiff_flate.
    /// </summary>
	public enum ImageColorSpace
    {
        /// <summary>
        /// Image data is 8 bits per pixel grayscale image format.
        /// </summary>
        Gray = 1,	// 8 bits per pixel grayscale image format
        /// <summary>
        /// Color image with RGB components (color). Affects values in ImageData structure.
        /// </summary>
        Rgb, 	// RGB components (color)
        /// <summary>
        /// Image data is 32 bits per pixel format.
        /// </summary>
        Cmyk,	// 32 bit per pixel cmyk format
        /// <summary>
        /// Image data is 32 bits per pixel.
        /// </summary>
        ZeroRgb, 	// 32 bits per pixel color format forward
        /// <summary>
        /// Image data is 32 bits per pixel.
        /// </summary>
        RgbZero, 	// 32 bits per pixel color format backward
        /// <summary>
        /// 24 bits per pixel color image format with red and blue planes swapped.
        /// </summary>
        Bgr,	// RGB in backward order
        /// <summary>
        /// 32 bit per pixel color image format forward with reversed red and blue planes.
        /// </summary>
        ZeroBgr,	// 32 bit per pixel color image format forward with reversed red and blue planes
        /// <summary>
        /// 32 bit per pixel color image format backward with reversed red and blue planes.
        /// </summary>
        BgrZero,	// 32 bit per pixel color image format backward with reversed red and blue planes
        /// <summary>
        /// 32 bit per pixel color image format with different ordering 
        /// </summary>
        Kymc,	// CMYK in backward order
        /// <summary>
        /// if the image has a palette, image color type must be a palette and it can be used in combination with gray, rgb, or cmyk as paletteColorSpace
        /// </summary>
        Palette = 32	// palette color image
    }

    /// <summary>
    /// ImageDataFormat specifies the type of data for an image.
    /// </summary>
	public enum ImageDataFormat
    {
        /// <summary>
        /// Raw is uncompressed data, and must be in interleaved RGBA format if color, or 8 bit grayscale if gray.
        /// </summary>
        Raw = 1,
        /// <summary>
        /// CCITT Group 3 and Group 4 compression formats.
        /// </summary>
        Ccitt,
        /// <summary>
        /// JBIG2 compression formats.
        /// </summary>
        Jbig2,
        /// <summary>
        /// LZW/TIFF compression format.
        /// </summary>
        Lzw,
        /// <summary>
        /// Flate/PNG compression format.
        /// </summary>
        Flate,
        /// <summary>
        /// RLE compression format.
        /// </summary>
        Rle,
        /// <summary>
        /// Jpeg compression format.
        /// </summary>
        Jpeg,
        /// <summary>
        /// Jpeg 2000 compression format.
        /// </summary>
        Jpeg2000
    }

    /// <summary>
    /// Provides control of image placement when the image must shrink to fit the image rectangle.
    /// </summary>
    [Flags]
    public enum ImageFitSettings
    {
        /// <summary>
        /// Indicates an image will not shrink if the image is smaller than the image rectangle, or an image that is larger than the image rectangle will not stretch.  Images that do not match the image rectangle will be clipped.
        /// </summary>
        None = 0,
        /// <summary>
        /// Stretch the image.  Fill the image rectangle.
        /// </summary>
        Stretch = 1,
        /// <summary>
        /// Shrink the image.  Allow image to match the image rectangle.
        /// </summary>
        Shrink = 2,
        /// <summary>
        /// Grow the image.
        /// </summary>
        Grow = 4,
        /// <summary>
        /// Left gravity.
        /// </summary>
        GravityLeft = 8,
        /// <summary>
        /// Top gravity.
        /// </summary>
        GravityTop = 0x10,
        /// <summary>
        /// Right gravity.
        /// </summary>
        GravityRight = 0x20,
        /// <summary>
        /// Bottom gravity.
        /// </summary>
        GravityBottom = 0x40,
    }

    /// <summary>
    /// Allows control over max degradation of page content during compression, as well as control over compresssion time and the ability to receive lossless compression.
    /// </summary>
	public enum Jbig2CompressionLevel
    {
        /// <summary>
        /// Implicit values run from 0 in declaration order.
        /// </summary>
        LosslessGeneric,
        LosslessText,
        LossyText
    }

    /// <summary>
    /// Allows control over max degradation of page content during compression, as well as control over compresssion time and the ability to receive lossless compression.
    /// </summary>
	public enum Jpeg2000CompressionLevel
    {
        Lossless,
        LossyDefault,
        LossyLow,
        LossyMedium,
        LossyHigh,
        LossyMaximum,
    }

    /// <summary>
    /// Allows control over max degradation of page content during compression as well as control over compresssion time.
    /// </summary>
	public enum JpegCompressionLevel
    {
        LossyDefault,
        LossyLow,
        LossyMedium,
        LossyHigh,
        LossyMaximum
    }


    ///<summary>
    ///Indicates which aspects of the PDF coordinate system should be used.
    ///DefaultUserSpace, ignore the /UserUnit value and do not rotate the resulting page
    ///RotatedCroppedUserSpace, apply the /UserUnit value and rotate the resulting page per the requested values from /Rotate and the inherited values for /PageRotate.  Also defaults to 72 DPI per /UserUnit.
    ///</summary>
	public enum PdfCoordinateSystem
    {
        DefaultUserSpace,
        RotatedCroppedUserSpace,
        RawMediaBox = DefaultUserSpace
    }

    /// <summary>
    /// PDF/A conformance level.  For PDF exports the ImageExporterSetting's PdfAType property must be set to the desired conformance level to produce PDF/A output. 
    /// <seealso cref="Drarivan.PdfXpressSdk.ImageExporterSetting"/>
    /// </summary>
	public enum PdfType
    {
        /// <summary>
        /// This is the only member, so its value 0 is also the default for any field of this type.
        /// </summary>
        pdfA1b
    }

    /// <summary>
    /// Options that control rights to do various things with the resulting PDF.
    /// </summary>
    internal enum Permission
    {
        /// <summary>
        /// Implicit indices run from 0 to 7. Reordering the members would change which right each
        /// value refers to.
        /// </summary>
        Print,
        HighResolutionPrinting,
        ContentCopyingForAccessibility,
        ContentCopying,
        SigningAndFillingOfFormFields,
        Commenting,
        DocumentAssembly,
        ChangingTheDocument,
    }


    /// <summary>
    /// Specifies whether the Permission is allowed, not allowed, or not applicable.
    /// </summary>
    public enum PermissionStatus
    {
        /// <summary>
        /// The given action is not allowed.
        /// </summary>
        NotAllowed = 0,
        /// <summary>
        /// The given action is allowed.
        /// </summary>
        Allowed = 1,
        /// <summary>
        /// The Document’s encryption has no effect on this action.
        /// </summary>
        NotApplicable = 2
    }


    /// <summary>
    /// Specifies the Render Mode.
    /// Render Mode specifies if the text is to be filled and stroked (for added boldness) as an alternative.
    /// </summary>
    public enum RenderMode
    {
        /// <summary>
        /// Specifies to fill and stroke (for added boldness)
        /// </summary>
        StrokeFill = 2,
        /// <summary>
        /// Specifies to Not display the text input
        /// </summary>
        NotVisible = 3
    }

    /// <summary>
    /// Angle to rotate clockwise.
    /// </summary>
    public enum RotateAngle
    {
        /// <summary>
        /// RotateOther (-1) is used for angles that are not a multiple of 90.
        /// </summary>
        Rotate0 = 0,
        Rotate90 = 90,
        Rotate180 = 180,
        Rotate270 = 270,
        RotateOther = -1
    }

    /// <summary>
    /// Text Decoration - Normal is not Italic.
    /// </summary>
    public enum TextDecoration
    {
        Normal = 0, Italic = 1
    }


    /// <summary>
    /// Specifies the type of artifact which determines the artifact type values set into the PDF marked content.
    /// </summary>
	public enum TypeOfArtifact
    {
        TextWatermark, SourceWatermark
    }

    /// <summary>
    /// VerticalAlignment enumeration value.
    /// </summary>
	public enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }
    public enum WrapMode
    {
        /// <summary>
        /// None is 0, so it is the default.
        /// </summary>
        None,
        AtWhitespaceOnly
    }

    /// <summary>
    /// Specifies whether the annotation should be placed to the back of the display order list or front of the display order list when exporting.
    /// </summary>
	public enum ZOrder
    {
        Back,
        Front
    }

}
