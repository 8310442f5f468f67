using System;

namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// Carries which annotation an event is about. Numbers start at -1 and the strings start empty,
    /// so a handler can tell the fields that were never set.
    /// </summary>
    public class AnnotationEventArgs : EventArgs
    {
        /// <summary>
        /// -1 means no annotation number was set; real numbers are zero-based.
        /// </summary>
        private int _annotationNumber = -1;
        /// <summary>
        /// -1 means no page was set; real pages are zero-based.
        /// </summary>
        private int _pageNumber = -1;
        /// <summary>
        /// Starts empty rather than null, so handlers can call string methods without a null check
        /// unless a caller assigns null.
        /// </summary>
        private string _annotationType = "";
        private string _annotationName = "";

        public AnnotationEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the annotation number. The first annotation on a page is 0; the second is 1, and so on.
        /// </summary>
        public int AnnotationNumber
        {
            get
            {
                return
                _annotationNumber;
            }
            set
            {
                _annotationNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the page number on which the annotation resides. The first page is 0; the second is 1, and so on.
        /// </summary>
        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                _pageNumber = value;
            }
        }

        /// <summary>
        /// The type of the annotation, expressed as a string.
        /// If the annotation was in a PDF, the type of the 
        /// annotation as described in the PDF 32000 Annotations section.
        /// 
        /// Possible values include, but are not limited to:
        /// 
        /// AnnotationText
        /// AnnotationLink
        /// AnnotationFreeText
        /// AnnotationLine
        /// AnnotationSquare
        /// AnnotationCircle
        /// AnnotationPolygon
        /// AnnotationPolyLine
        /// AnnotationHighlight
        /// AnnotationUnderline
        /// AnnotationSquiggly
        /// AnnotationStrikeOut
        /// AnnotationStamp
        /// AnnotationCaret
        /// AnnotationInk
        /// AnnotationSecure
        /// AnnotationPopup
        /// AnnotationTrapNet
        /// AnnotationWatermark
        /// AnnotationMovie
        /// AnnotationSound
        /// AnnotationScreen
        /// AnnotationWidget
        /// AnnotationPrinterMark
        /// AnnotationFileAttachment
        /// 
        /// </summary>
        public string AnnotationType
        {
            get
            {
                return _annotationType;
            }
            set
            {
                _annotationType = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the annotation.
        /// Different annotation types will have different names.
        /// For instance, if the annotation was a link annotation,
        /// The annotation name would be "LINK".
        /// </summary>
        public string AnnotationName
        {
            get
            {
                return _annotationName;
            }
            set
            {
                _annotationName = value;
            }
        }
    }
}
