namespace Drarivan.PdfXpressSdk 
{
// class modified to support the new 
// PdfXpress Document.GetPageSize() method. 
  
  	/// <summary>
    /// <para>This class is returned by 
    /// PdfXpress.Document.GetPageSize.</para> 
    /// <para> 
    /// The properties of the PageInfo returned from 
    /// PdfXpress.Document.GetSquareSize() 
    /// are rotated if the page is rotated.
    /// The PageInfo returned from PdfXpress.Document.GetPageSize() 
    /// is unrotated and the
    /// rotation amount can be obtained with the Rotated property.
    /// </para>
    /// </summary>
	public class PageInfo
	{
        private double mediaX;
        private double mediaY;
        private double mediaWidth;
        private double mediaHeight;
        private double clipX;
        private double clipY;
        private double clipWidth;
        private double clipHeight;
        /// <summary>
        /// The only constructor assigns every field, so these initializers are always overwritten.
        /// </summary>
        private RotateAngle _rotateAngle = RotateAngle.RotateOther;
        /// <summary>
        /// PDF user space is 1/72 inch by default, so at 72 a US Letter page measures 612 by 792.
        /// </summary>
        private double _userSpaceResolution = 72;
       

        /// <summary>
        /// Internal, so outside code gets instances only from the library; the public setters
        /// change just this object's fields.
        /// </summary>
        internal PageInfo(
            double newMediaX, double newMediaY, 
            double newMediaWidth, double newMediaHeight,
            double newClipX, double newClipY,
            double newClipWidth, double newClipHeight,
            RotateAngle rotateAngle,
            double userSpaceResolution)
        {
            // The first eight parameters are all double, so a swapped pair still compiles; keep
            // the order media x, y, width, height, then clip x, y, width, height.
            mediaX = newMediaX;		// Set values of properties
            mediaY = newMediaY;
            mediaWidth = newMediaWidth;
            mediaHeight = newMediaHeight;
            clipX = newClipX;
            clipY = newClipY;
            clipWidth = newClipWidth;
            clipHeight = newClipHeight;
            _rotateAngle = rotateAngle;
            _userSpaceResolution = userSpaceResolution;
        }

        /// <summary>
        /// The x position of the lower left corner of the media box
        /// </summary>
        public double MediaX
        {
            get { return mediaX; }
            set { mediaX = value; }
        }
        /// <summary>
        /// The y position of the lower left corner of the media box
        /// </summary>
        public double MediaY
        {
            get { return mediaY; }
            set { mediaY = value; }
        }
        /// <summary>
        /// The width of the media box. The x position
        /// of the upper right corner of the media box is MediaX + 
        /// MediaWidth and the y position of the upper right corner of the 
        /// media box is MediaY + MediaHeight
        /// </summary>
        public double MediaWidth
        {
            // Example: MediaX 10 and MediaWidth 100 put the upper right x at 110.
            get { return mediaWidth; }
            set { mediaWidth = value; }
        }
        /// <summary>
        /// The height of the media box
        /// </summary>
        public double MediaHeight
        {
            get { return mediaHeight; }
            set { mediaHeight = value; }
        }
        /// <summary>
        /// The x position of the clip box
        /// </summary>
        public double ClipX
        {
            // Nothing here keeps the clip box inside the media box or the sizes non-negative.
            get { return clipX; }
            set { clipX = value; }
        }
        /// <summary>
        /// The y position of the clip box
        /// </summary>
        public double ClipY
        {
            get { return clipY; }
            set { clipY = value; }
        }
        /// <summary>
        /// The width of the clip box
        /// </summary>
        public double ClipWidth
        {
            get { return clipWidth; }
            set { clipWidth = value; }
        }
        /// <summary>
        /// The height of the clip box
        /// </summary>
        public double ClipHeight
        {
            get { return clipHeight; }
            set { clipHeight = value; }
        }

        /// <summary>
        /// Tells if how the PDF page has been rotated.   Users will need
        /// to be aware of how the page has been rotated when drawing different
        /// shapes on a cavnas
        /// </summary>
        public RotateAngle Rotated
        {
            // Per the class summary, sizes from GetPageSize stay unrotated, so drawing code must
            // apply this angle itself.
            get { return _rotateAngle; }
            set { _rotateAngle = value; }
        }

        /// <summary>
        /// The resolution is normally 72 dpi unless it has been
        /// specified otherwise.  The resolution is used to calculate the value
        /// of pixels per point.  Normally there is 1 pixel per point
        /// but in cases where the resolution is different there is
        /// not 1 pixel per point.
        /// </summary>
        public double UserSpaceResolution
        {
            get { return _userSpaceResolution; }
            set { _userSpaceResolution = value; }
        }
    }
}
