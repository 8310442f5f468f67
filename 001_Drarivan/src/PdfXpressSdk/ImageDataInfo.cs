namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// Contains image data and the information describing it.
    /// </summary>
   
    public class ImageDataInfo
    {
        /// <summary>
        /// The image data format.
        /// </summary>
        ImageDataFormat dataFormat;
        /// <summary>
        /// Holds the width and height of the image.
        /// </summary>
        int width;
        /// <summary>
        /// Every field keeps its default value of 0, false or null until it is set. Enum fields
        /// therefore start at 0, which is not a defined ImageDataFormat or ImageColorSpace member,
        /// since both start at 1.
        /// </summary>
        int height;
        /// <summary>
        /// Number of bits per sample. If 1 indicates a monochrome image and GetPalette should be used to get the number of colors in the corresponding palette as well as the colors themselves
        /// </summary>
        int bitsPerComponent;
        /// <summary>
        /// colorSpace is the ColorSpace of the image (only for raw data)
        /// </summary>
        ImageColorSpace colorSpace;
        /// <summary>
        /// decodeMatrix contains array objects containing an even number of elements.
        /// </summary>
        double[] decodeMatrix;
        /// <summary>
        ///Contains the image data.
        /// </summary>
        byte[] imageData;
        /// <summary>
        /// paletteColorSpace is the color space of the palette if the color space of the image is COLORSPACE_PALETTE and there is a palette. If there is no palette or the color space of the image is not COLORSPACE_PALETTE, this is undefined.
        /// </summary>
        ImageColorSpace paletteColorSpace;
        /// <summary>
        /// paletteBitsPerComponent is the number of bits per component in the palette if the color space of the image is COLORSPACE_PALETTE
        /// </summary>
        int paletteBitsPerComponent;
        /// <summary>
        /// paletteLength is the number of entries in the palette if the colorspace of the image is COLORSPACE_PALETTE and palette is not NULL, this is undefined
        /// </summary>
        int paletteLength;
        /// <summary>
        /// palette is the palette which defines the color values for each different value in the image if the color space of the image is a palette, also known as indexed of the image.
        /// Is Null if there is no palette
        /// </summary>
        byte[] palette;
        /// <summary>
        /// oneIsBlack indicates the GrayColorSpace space's interpretation of a single luminance where FALSE indicates that 0 indicates an black luminance and 1 indicates a white luminance and TRUE means that 0 indicates white and has a value of 1 indicates black luminance
        /// </summary>
        bool oneIsBlack;
        /// <summary>
        /// rawStride specifies the distance between the end of one scan line and the beginning of the next scan line in the data.
        /// </summary>
        int rawStride;
        /// <summary>
        /// lzwFlatePredictor is only valid for FORMAT_LZW and FORMAT_FLATE data and may be 0, 1 or 2 indicating the type of predictor used.
        /// 0 means no predictor was used, 1 means the PNG None predictor was used, 2 means the PNG Up predictor was used.
        /// </summary>
        int lzwFlatePredictor;
        /// <summary>
        /// lzwColors is only valid for FORMAT_LZW and FORMAT_FLATE data and may be 1, 3, or 4 indicating the number of color components a pixel has.
        /// </summary>
        int lzwColors;
        /// <summary>
        /// lzwPredictorBitsPerComponent is only valid for FORMAT_LZW and FORMAT_FLATE data indicates the number of bits per color component defaults for 8.
        /// </summary>
        int lzwPredictorBitsPerComponent;
        /// <summary>
        /// lzwPredictorSamplesPerRow is only valid for FORMAT_LZW and FORMAT_FLATE data indicates the number of samples per row defaults to 1.
        /// </summary>
        int lzwPredictorSamplesPerRow;
        /// <summary>
        /// lzwTIFF is only valid for FORMAT_LZW and FORMAT_FLATE data and indocates if the TIFF predictor was used.  If TRUE the TIFF predictor was used.  If FALSE, then either no predictor or a PNG predictor were used.
        /// </summary>
        bool lzwTIFF;
        /// <summary>
        /// ccittK is only valid for FORMAT_CCITT data and is the K parameter for CCITT data as described in CCITT standards documents.
        /// </summary>
        int ccittK;
        /// <summary>
        /// ccittEncodedByteAlign is only valid for FORMAT_CCITT data and indicates whether the filter should align each of its variable length lines to the next byte boundary.  This is asjusted for automatically when adding CCITT data.
        /// </summary>
        bool ccittEncodedByteAlign;
        /// <summary>
        /// ccittEndOfBlock is only valid for FORMAT_CCITT data and indicates whether the filter should automatically add an EOL marker at the end of the encoded line or expects the EOL marking to be there already.  This is asjusted for automatically when adding CCITT data.
        /// </summary>
        bool ccittEndOfBlock;
        /// <summary>
        /// jpegColorTransform is only valid for FORMAT_JPEG data and indicates which one of three transforms the JPEG filter should perform.
        /// </summary>
        int jpegColorTransform;
        /// <summary>
        /// Only valid for FileFormat.COMPMT_JB2.  Indicates the buffer of the Jbig2Globals file we need to add to the PDF.
        /// </summary>
        byte[] jbig2Globals;
        /// <summary>
        /// xResolution is the horizontal resolution of the image.  Can be used along with width to calculate image width. To get the correct image size, imageWidth = Width/HResolution.  When this isi 0, the HResolution is unknown and cannot be used to determine image size correctly.
        ///</summary>
        int xResolution;
        /// <summary>
        /// yResolution is the vertical resolution of the image.  Can be used along with height to calculate image height. To get the correct image size, imageHeight = Height/VResolution.  When this isi 0, the VResolution is unknown and cannot be used to determine image size correctly.
        ///</summary>
        int yResolution;
        /// <summary>
        /// clipX is the x coordinates of left edge of the clipping rectangle on the PDF image
        /// </summary>
        int clipX;
        /// <summary>
        /// clipY is the y coordinates of top edge of the clipping rectangle on the PDF image
        /// </summary>
        int clipY;
        /// <summary>
        /// clipWidth is the clipping rectangle width on the PDF image
        /// </summary>
        int clipWidth;
        /// <summary>
        /// clipHeight is the clipping rectangle height on the PDF image
        /// </summary>
        int clipHeight;
        /// <summary>
        /// rotateLeft indicates whether rotation is 90 degree clockwise if value is TRUE, and 90 degree counter clockwise if value is FALSE.
        /// </summary>
        bool rotateLeft;
        /// <summary>
        /// mirrorVertical indicates whether to mirror PDF bits along Y-axis
        /// </summary>
        bool mirrorVertical;
        /// <summary>
        /// mirrorHorizontal indicates whether to mirror PDF bits along X-axis
        /// </summary>
        bool mirrorHorizontal;


        /// <summary>
        /// The image data format.
        /// </summary>
        public ImageDataFormat DataFormat
        {
            get
            {
                return dataFormat;
            }
            set
            {
                dataFormat = value;
            }
        }
        /// <summary>
        /// The image width.
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        /// <summary>
        /// The image height.
        /// </summary>
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }
        /// <summary>
        /// Number of bits per sample. If 1 indicates a monochrome image and GetPalette should be used to get the number of colors in the corresponding palette as well as the colors themselves.
        /// </summary>
        public int BitsPerComponent
        {
            get
            {
                return bitsPerComponent;
            }
            set
            {
                bitsPerComponent = value;
            }
        }
        /// <summary>
        /// The ColorSpace of the image.
        /// </summary>
        public ImageColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                colorSpace = value;
            }
        }
        /// <summary>
        /// An array that contains array objects containing an even number of elements.
        /// </summary>
        public double[] DecodeMatrix
        {
            get
            {
                return decodeMatrix;
            }
            // The array is stored and returned by reference, so changes made by the caller are
            // seen through this object. The same applies to ImageData, Palette and Jbig2Globals.
            set
            {
                decodeMatrix = value;
            }
        }
        /// <summary>
        /// the image data
        /// </summary>
        public byte[] ImageData
        {
            get
            {
                return imageData;
            }
            set
            {
                imageData = value;
            }
        }
        /// <summary>
        /// The color space of the palette if the color space of the image is COLORSPACE_PALETTE.  Undefined otherwise.
        /// </summary>
        public ImageColorSpace PaletteColorSpace
        {
            get
            {
                return paletteColorSpace;
            }
            set
            {
                paletteColorSpace = value;
            }
        }
        /// <summary>
        /// The number of bits per component in the palette, if present.
        /// </summary>
        public int PaletteBitsPerComponent
        {
            get
            {
                return paletteBitsPerComponent;
            }
            set
            {
                paletteBitsPerComponent = value;
            }
        }
        /// <summary>
        /// The number of entries in the palette.
        /// </summary>
        public int PaletteLength
        {
            // Not checked against Palette.Length. Keeping the two consistent is up to the caller.
            get
            {
                return paletteLength;
            }
            set
            {
                paletteLength = value;
            }
        }
        /// <summary>
        /// The palette, or null if there is no palette.
        /// </summary>
        public byte[] Palette
        {
            get
            {
                return palette;
            }
            set
            {
                palette = value;
            }
        }
        /// <summary>
        /// Indicates the GrayColorSpace space’s interpretation of a single luminance.  False indicates that 0 should be interpreted as an black luminance and 1 as a white luminance. True means that 0 is interpreted as white and 1 as black.
        /// </summary>
        public bool OneIsBlack
        {
            get
            {
                return oneIsBlack;
            }
            set
            {
                oneIsBlack = value;
            }
        }
        /// <summary>
        /// Specifies the distance between the end a scanline and the beginning of the next each scanline in the data.
        /// </summary>
        public int RawStride
        {
            get
            {
                return rawStride;
            }
            set
            {
                rawStride = value;
            }
        }
        /// <summary>
        /// 0 means no predictor is used, 1 means the PNG None predictor, 2 means the PNG Up predictor was used.
        /// </summary>
        public int LzwFlatePredictor
        {
            // Stored without range checking. The documented values are 0, 1 and 2.
            get
            {
                return lzwFlatePredictor;
            }
            set
            {
                lzwFlatePredictor = value;
            }
        }
        /// <summary>
        /// 1, 3 or 4 indicating the nuber of color components.
        /// </summary>
        public int LzwColors
        {
            // Stored without checking. The documented values are 1, 3 and 4.
            get
            {
                return lzwColors;
            }
            set
            {
                lzwColors = value;
            }
        }
        /// <summary>
        /// Indicates the number of bits per color component, defaults to 8.
        /// </summary>
        public int LzwPredictorBitsPerComponent
        {
            // No default is applied here, despite the summary. A new instance holds 0 until this
            // is set.
            get
            {
                return lzwPredictorBitsPerComponent;
            }
            set
            {
                lzwPredictorBitsPerComponent = value;
            }
        }
        /// <summary>
        /// Indicates the number of samples per row, defaults to 1.
        /// </summary>
        public int LzwPredictorSamplesPerRow
        {
            // Like the bits-per-component property, this starts at 0, not 1, until it is set.
            get
            {
                return lzwPredictorSamplesPerRow;
            }
            set
            {
                lzwPredictorSamplesPerRow = value;
            }
        }
        /// <summary>
        /// Indicates whether the TIFF predictor is used.
        /// </summary>
        public bool LzwTiff
        {
            get
            {
                return lzwTIFF;
            }
            set
            {
                lzwTIFF = value;
            }
        }
        /// <summary>
        /// The K parameter for CCITT data according to the CCITT standards.
        /// </summary>
        public int CcittK
        {
            get
            {
                return ccittK;
            }
            set
            {
                ccittK = value;
            }
        }
        /// <summary>
        /// Align scanlines on byte boundaries
        /// </summary>
        public bool CcittEncodedByteAlign
        {
            get
            {
                return ccittEncodedByteAlign;
            }
            set
            {
                ccittEncodedByteAlign = value;
            }
        }
        /// <summary>
        /// Automatically add EOL marker at end of scanline.
        /// </summary>
        public bool CcittEndOfBlock
        {
            get
            {
                return ccittEndOfBlock;
            }
            set
            {
                ccittEndOfBlock = value;
            }
        }
        /// <summary>
        /// Indicate a transformation to perform on YCCK/CMYK images.
        /// If 0 to leave data alone, 1 to translate YCCK to CMYK, or 2 to remove the K component.
        /// </summary>
        public int JpegColorTransform
        {
            // Stored without range checking. The documented values are 0, 1 and 2.
            get
            {
                return jpegColorTransform;
            }
            set
            {
                jpegColorTransform = value;
            }
        }
        /// <summary>
        /// Contains the Jbig2Globals.
        /// </summary>
        public byte[] Jbig2Globals
        {
            get
            {
                return jbig2Globals;
            }
            set
            {
                jbig2Globals = value;
            }
        }
        /// <summary>
        /// The horizontal resolution of the image.
        /// </summary>
        public int XResolution
        {
            // Zero means the resolution is unknown. Do not divide Width by it without checking
            // first.
            get
            {
                return xResolution;
            }
            set
            {
                xResolution = value;
            }
        }
        /// <summary>
        /// The vertical resolution of the image.
        /// </summary>
        public int YResolution
        {
            // Zero means the resolution is unknown, just as for XResolution.
            get
            {
                return yResolution;
            }
            set
            {
                yResolution = value;
            }
        }
        /// <summary>
        /// The x coordinate of the left edge of the  clipping rectangle on the PDF image.
        /// </summary>
        public int ClipX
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
        /// The y coordinate of the top edge of the  clipping rectangle on the PDF image.
        /// </summary>
        public int ClipY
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
        /// The top clipping rectangle width on the PDF image.
        /// </summary>
        public int ClipWidth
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
        /// The top clipping rectangle height on the PDF image.
        /// </summary>
        public int ClipHeight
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
        /// <summary>
        /// Indicates rotation is 90 counterclockwise if False or 90 clockwise if True.
        /// </summary>
        public bool RotateLeft
        {
            get
            {
                return rotateLeft;
            }
            set
            {
                rotateLeft = value;
            }
        }
        /// <summary>
        /// Indicates whether or not to mirror along the X-axis.
        /// </summary>
        public bool MirrorVertical
        {
            get
            {
                return mirrorVertical;
            }
            set
            {
                mirrorVertical = value;
            }
        }
        /// <summary>
        /// Indicates whether  or not to mirror along the Y-axis.
        /// </summary>
        public bool MirrorHorizontal
        {
            get
            {
                return mirrorHorizontal;
            }
            set
            {
                mirrorHorizontal = value;
            }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public ImageDataInfo()
        {

        }

    }
}
