/*
 * Holds an image taken from a page: how it is placed (mirroring and rotation), its pixel size and
 * resolution, its bit depths and colour space, whether it is a mask, and its raw bytes. The
 * internal constructor sets every value once, and the properties only read them back.
 */
namespace Drarivan.PdfXpressSdk 
{
    /// <summary>
    /// An image extracted from a page, with its decoded data.
    /// </summary>
    public class PdfImage
    {
        private bool horizontalMirror;
        private bool verticalMirror;
        private double rotation;
        private int width;
        private int height;
        private double resolutionX;
        private double resolutionY;
        private int bitsPerComponent;
        private int bitsPerPixel;
        private string colorSpace;
        private bool isMask;
        private byte[] data;

        /// <summary>
        /// Only code in this assembly can create an image, and the arguments are stored as given
        /// without any check.
        /// </summary>
        internal PdfImage(bool horizontalMirror, bool verticalMirror, double rotation, int width, int height,
            double resolutionX, double resolutionY, int bitsPerComponent, int bitsPerPixel, string colorSpace,
            bool isMask, byte[] data)
        {
            this.horizontalMirror = horizontalMirror;
            this.verticalMirror = verticalMirror;
            this.rotation = rotation;
            this.width = width;
            this.height = height;
            this.resolutionX = resolutionX;
            this.resolutionY = resolutionY;
            this.bitsPerComponent = bitsPerComponent;
            this.bitsPerPixel = bitsPerPixel;
            this.colorSpace = colorSpace;
            this.isMask = isMask;
            this.data = data;
        }

        public bool HorizontalMirror { get { return horizontalMirror; } }
        public bool VerticalMirror { get { return verticalMirror; } }
        public double Rotation { get { return rotation; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public double ResolutionX { get { return resolutionX; } }
        public double ResolutionY { get { return resolutionY; } }
        public int BitsPerComponent { get { return bitsPerComponent; } }
        public int BitsPerPixel { get { return bitsPerPixel; } }
        public string ColorSpace { get { return colorSpace; } }
        public bool IsMask { get { return isMask; } }
        /// <summary>
        /// The array itself is handed out, so a change made through it is seen by every later
        /// reader of this image.
        /// </summary>
        public byte[] Data { get { return data; } }
    }
}
