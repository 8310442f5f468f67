/*
 * Defines the numbers a worker reports in WorkerErrorInfo.Code and the exception types the SDK
 * throws. ErrorType names the source held in bits 16 to 23, and the three code enums name the
 * error held in bits 0 to 15 for each source. PdfXpressException is the root. Types built from a
 * WorkerErrorInfo take the worker's Message as their own message, while the ones built from a
 * string carry a message supplied by the caller. Warning 1591, for public members without XML
 * comments, is off from here to the end of the file.
 */
#pragma warning disable 1591
namespace Drarivan.PdfXpressSdk {
using System;

/// <summary>
/// The source of a worker error: bits 16 to 23 of WorkerErrorInfo.Code.
/// </summary>
internal enum ErrorType {
	/// <summary>
	/// With that layout of Code, 0x00010001 reads as source 1 (APDFLCos) with error 1
	/// (FileRepairFailed).
	/// </summary>
	APDFLCos = 1,
	APDFLPDDoc = 2,
	/// <summary>
	/// 255 is the largest value the eight source bits can hold.
	/// </summary>
	Worker = 255
}

internal enum APDFLCosErrorCode {
	FileRepairFailed = 1
}

internal enum APDFLPDDocErrorCode {
	DamagedFile = 1,
	InvalidPassword = 2
}

/// <summary>
/// Only the first member has an explicit number and the rest count up from it, so ParamOutOfRange1
/// is 4 and InvalidOwnerPassword is 16. Inserting a member in the middle would shift every later
/// value away from the number the worker reports.
/// </summary>
internal enum WorkerErrorCode {
	MissingResource = 1,
	NotInitialized,
	ParamOutOfRange,
	ParamOutOfRange1,
	PageOutOfRange,
	NoLicense,
	Interrupted,
	NoBookmarkWithID,
	ExpectedSubtypeMissing,
	TextOutOfBounds,
	NoValidFontFound,
	TextBoxExceedsPageBounds,
	PageMissingGraphics,
	ExtractedImageIndexInvalid,
	ImageHasNotBeenExtracted,
	InvalidOwnerPassword
}

/// <summary>
/// The base of the exceptions this SDK throws. One built from a worker error carries the worker's message.
/// </summary>
[Serializable]
public class PdfXpressException : Exception {
	public PdfXpressException(string message)
		: base(message) {}

	public PdfXpressException(string message, Exception innerException)
		: base(message, innerException) {}

	/// <summary>
	/// Only the Message is kept and Code is dropped, so a catcher can tell errors apart only by the
	/// exception type.
	/// </summary>
	internal PdfXpressException(WorkerErrorInfo errorInfo)
		: base(errorInfo.Message) {}
}

/// <summary>
/// An error of the PDF library beneath the worker.
/// </summary>
[Serializable]
public class PdfXpressLibraryException : PdfXpressException {
	public PdfXpressLibraryException(string message)
		: base(message) {}

	internal PdfXpressLibraryException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

/// <summary>
/// This exception and the licensing one take a plain message, so they can be raised without a
/// worker error record.
/// </summary>
[Serializable]
public sealed class PdfXpressNotIntializedException : PdfXpressException {
	public PdfXpressNotIntializedException(string message)
		: base(message) {}
}

[Serializable]
public sealed class PdfXpressLicensingException : PdfXpressException {
	public PdfXpressLicensingException(string message)
		: base(message) {}
}

[Serializable]
public sealed class FileRepairFailedException : PdfXpressLibraryException {
	internal FileRepairFailedException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class DamagedFileException : PdfXpressLibraryException {
	internal DamagedFileException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class InvalidPasswordException : PdfXpressLibraryException {
	internal InvalidPasswordException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class OperationStoppedException : PdfXpressException {
	internal OperationStoppedException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class BookmarkNotFoundException : PdfXpressException {
	internal BookmarkNotFoundException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class AnnotationSubtypeMissingOrInvalidException : PdfXpressException {
	internal AnnotationSubtypeMissingOrInvalidException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class TextOutOfBoundsException : PdfXpressException {
	internal TextOutOfBoundsException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class NoValidFontFoundException : PdfXpressException {
	internal NoValidFontFoundException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class TextBoxExceedsPageBoundsException : PdfXpressException {
	internal TextBoxExceedsPageBoundsException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class PageMissingGraphicsException : PdfXpressException {
	internal PageMissingGraphicsException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class ExtractedImageIndexInvalidException : PdfXpressException {
	internal ExtractedImageIndexInvalidException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}

[Serializable]
public sealed class InvalidOwnerPasswordException : PdfXpressException {
	internal InvalidOwnerPasswordException(WorkerErrorInfo errorInfo)
		: base(errorInfo) {}
}
}
#pragma warning restore 1591
