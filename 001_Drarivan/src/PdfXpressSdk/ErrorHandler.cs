/*
 * Turns a failed worker call's WorkerErrorInfo into a typed .NET exception. Bits 16–23 of the
 * error code pick a category, and the low 16 bits pick the specific error. Each category handler
 * maps the codes it knows to dedicated exception types and sends any other code to a general one.
 * Callers pass the native call's failure flag along with the filled error info, and that flag
 * decides whether anything is thrown.
 */
#pragma warning disable 1591
namespace Drarivan.PdfXpressSdk {
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Security;



internal class ErrorHandler {
    /// <summary>
    /// The private constructor blocks instances, since the class has only static members.
    /// </summary>
    private ErrorHandler() {}
    #region Exception Thrower
    //If success, return 
    //If failed, throw exceptions    
    public static void HandleErrorInfo(bool isError, WorkerErrorInfo errorInfo) 
    {
        // A successful call returns here without reading errorInfo.
        if(isError)
        {
            HandleErrorInfo(errorInfo);
        }           
    }

	//If success, return 

	//If failed, throw exceptions    
    public static void HandleErrorInfo(WorkerErrorInfo errorInfo) {
        

		// Example: a code of 0x00030007 masks to 0x00030000 and shifts down to category 3, while
		// the category handler reads 7 from the low 16 bits; bits above 23 are ignored.
		int errorType = (int)(errorInfo.Code & 0x00ff0000) >> 16;

		// Every branch here and in the three category handlers throws, so this overload never
		// returns normally.
		if (errorType == (int)ErrorType.APDFLCos) {
			HandleAPDFLCosError(errorInfo); }
		else if (errorType == (int)ErrorType.APDFLPDDoc) {
			HandleAPDFLPDDocError(errorInfo); }
		else if (errorType == (int)ErrorType.Worker) {
			HandleWorkerError(errorInfo); }
		else
			throw new PdfXpressLibraryException(errorInfo);
	}
	
	
	private static void HandleAPDFLCosError(WorkerErrorInfo errorInfo) {

		int errorCode = errorInfo.Code & 0x0000ffff;
		
		// Codes not listed fall back to PdfXpressLibraryException, which still carries the full
		// error info.
		if(errorCode == (int)APDFLCosErrorCode.FileRepairFailed)
			throw new FileRepairFailedException(errorInfo);
		else		
			throw new PdfXpressLibraryException(errorInfo);
	}
	
	private static void HandleAPDFLPDDocError(WorkerErrorInfo errorInfo) {
		
		int errorCode = errorInfo.Code & 0x0000ffff;
	
		// As with Cos errors, unlisted document codes fall back to PdfXpressLibraryException with
		// the full error info.
		if (errorCode == (int)APDFLPDDocErrorCode.DamagedFile)
			throw new DamagedFileException(errorInfo);
		else if (errorCode == (int)APDFLPDDocErrorCode.InvalidPassword)
			throw new InvalidPasswordException(errorInfo);
		else 
			throw new PdfXpressLibraryException(errorInfo);
	}
	
	private static void HandleWorkerError(WorkerErrorInfo errorInfo) {
		
		int errorCode = errorInfo.Code & 0x0000ffff;
		
		ResourceManager rm;
		
		switch(errorCode) {
			case (int)WorkerErrorCode.MissingResource:
				// Some cases pass only the message string rather than errorInfo, so those
				// exceptions do not keep the numeric code.
				throw new PdfXpressLibraryException(errorInfo.Message); 
			case (int)WorkerErrorCode.NotInitialized:
                throw new PdfXpressNotIntializedException(errorInfo.Message);
    		case (int)WorkerErrorCode.ParamOutOfRange:
				// ParamOutOfRange and ParamOutOfRange1 differ only in the parameter name they
				// report.
				throw new ArgumentOutOfRangeException("docRef", errorInfo.Message); 
			case (int)WorkerErrorCode.ParamOutOfRange1:
				throw new ArgumentOutOfRangeException("bookmarkRef", errorInfo.Message); 
			case (int)WorkerErrorCode.PageOutOfRange: 
				// The message for a bad page comes from the assembly's string resources in the
				// current UI culture, not from the worker's message.
				rm = new ResourceManager("Drarivan.PdfXpressSdk.Strings", Assembly.GetExecutingAssembly());
				throw new ArgumentOutOfRangeException("pageNumber", rm.GetString("pageOutOfRange", CultureInfo.CurrentUICulture));                                                               
			case (int)WorkerErrorCode.NoLicense:
				throw new PdfXpressLicensingException(errorInfo.Message);
			case (int)WorkerErrorCode.Interrupted:
				throw new OperationStoppedException(errorInfo);
			case (int)WorkerErrorCode.NoBookmarkWithID:
				throw new BookmarkNotFoundException(errorInfo);
			case (int)WorkerErrorCode.ExpectedSubtypeMissing:
				throw new AnnotationSubtypeMissingOrInvalidException(errorInfo);
			case (int)WorkerErrorCode.TextOutOfBounds:
				throw new TextOutOfBoundsException(errorInfo);
			case (int)WorkerErrorCode.NoValidFontFound:
				throw new NoValidFontFoundException(errorInfo);
			case (int)WorkerErrorCode.TextBoxExceedsPageBounds:                
				throw new TextBoxExceedsPageBoundsException(errorInfo);
			case (int)WorkerErrorCode.PageMissingGraphics:
				throw new PageMissingGraphicsException(errorInfo);
			case (int)WorkerErrorCode.ExtractedImageIndexInvalid:
				throw new ExtractedImageIndexInvalidException(errorInfo);
			case (int)WorkerErrorCode.ImageHasNotBeenExtracted:
				throw new ImageHasNotBeenExtractedException(errorInfo);
			case (int)WorkerErrorCode.InvalidOwnerPassword:
				throw new InvalidOwnerPasswordException(errorInfo);            
			default:
				// Unknown worker codes throw PdfXpressException, whereas the other categories use
				// PdfXpressLibraryException for unknown codes.
				throw new PdfXpressException(errorInfo);
		}        
	}
    #endregion
}

[Serializable]
public sealed class ImageHasNotBeenExtractedException : PdfXpressLibraryException {

	/// <summary>
	/// The constructor is internal, so only this assembly can create the exception; here
	/// HandleWorkerError does so.
	/// </summary>
	internal ImageHasNotBeenExtractedException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}
}
#pragma warning restore 1591
