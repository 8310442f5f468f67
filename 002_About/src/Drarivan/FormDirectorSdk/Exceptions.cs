/*
 * Defines the SDK's exception types, each sealed, serializable and built the same way:
 * parameterless, message, message-plus-inner and serialization constructors, plus overloads that
 * take an error number. Five of them (OutOfMemory, InvalidParameter, InvalidLicense,
 * InternalError, InvalidBitmap) derive from FormDirectorException. The other nine derive straight
 * from System.Exception, so a handler for FormDirectorException does not see path, lock,
 * file-name, file-format, image, data-length, image-format or type-string errors. Other SDK code
 * raises them: FormDefinitionFile throws the lock exceptions, and FormDirector.GetBitmapInfo
 * throws UnsupportedImageFormatException.
 */
using System;
using System.Runtime.Serialization;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Shares its simple name with System.OutOfMemoryException, and inside this namespace the bare
	/// name resolves to this type. Code here that means the runtime's exception must write
	/// System.OutOfMemoryException, and catching one does not catch the other.
	/// </summary>
	[Serializable]
	public sealed class OutOfMemoryException: FormDirectorException
	{
		public OutOfMemoryException()
		{
		}

		public OutOfMemoryException(int errorNumber)
		{
		}

		public OutOfMemoryException(string message): base(message)
		{
		}

		public OutOfMemoryException(int errorNumber, string message): base(message)
		{
		}

		/// <summary>
		/// Keeps the original failure as InnerException, so the wrapped cause and its stack trace
		/// survive.
		/// </summary>
		public OutOfMemoryException(string message, Exception innerException): base(message
		                                                                                , innerException)
		{
		}

		/// <summary>
		/// Private is enough because the class is sealed; serialization finds this constructor by
		/// reflection when rebuilding the exception, and without it deserialization fails.
		/// </summary>
		private OutOfMemoryException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	/// <summary>
	/// Part of the FormDirectorException family, so a handler for the SDK base type also receives
	/// it.
	/// </summary>
	[Serializable]
	public sealed class InvalidParameterException: FormDirectorException
	{
		public InvalidParameterException()
		{
		}

		public InvalidParameterException(int errorNumber)
		{
		}

		public InvalidParameterException(string message): base(message)
		{
		}

		public InvalidParameterException(int errorNumber, string message): base(message)
		{
		}

		public InvalidParameterException(string message, Exception innerException): base(message
		                                                                                      , innerException)
		{
		}

		private InvalidParameterException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// Also derives from FormDirectorException, so it is caught together with the other SDK
	/// base-type errors.
	/// </summary>
	[Serializable]
	public sealed class InvalidLicenseException: FormDirectorException
	{
		public InvalidLicenseException()
		{
		}

		public InvalidLicenseException(int errorNumber)
		{
		}

		public InvalidLicenseException(string message): base(message)
		{
		}

		public InvalidLicenseException(int errorNumber, string message): base(message)
		{
		}

		public InvalidLicenseException(string message, Exception innerException): base(message
		                                                                                   , innerException)
		{
		}

		private InvalidLicenseException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// Derives from FormDirectorException like the types above; callers that catch only the base
	/// type handle it without naming it.
	/// </summary>
	[Serializable]
	public sealed class InternalErrorException: FormDirectorException
	{
		public InternalErrorException()
		{
		}

		public InternalErrorException(int errorNumber)
		{
		}

		public InternalErrorException(string message): base(message)
		{
		}

		public InternalErrorException(int errorNumber, string message): base(message)
		{
		}

		public InternalErrorException(string message, Exception innerException): base(message
		                                                                                  , innerException)
		{
		}

		private InternalErrorException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// First of the types that derive directly from Exception rather than FormDirectorException. It
	/// is unrelated to System.IO exceptions such as DirectoryNotFoundException, so a handler must
	/// name it explicitly.
	/// </summary>
	[Serializable]
	public sealed class PathNotFoundException: Exception
	{
		/// <summary>
		/// With no message, Exception's default message text is used.
		/// </summary>
		public PathNotFoundException()
		{
		}

		public PathNotFoundException(int errorNumber)
		{
		}

		public PathNotFoundException(string message): base(message)
		{
		}

		public PathNotFoundException(int errorNumber, string message): base(message)
		{
		}

		public PathNotFoundException(string message, Exception innerException): base(message
		                                                                                   , innerException)
		{
		}

		private PathNotFoundException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// FormDefinitionFile's Filename setter throws this while a lock handle is open; call Unlock
	/// before changing the name.
	/// </summary>
	[Serializable]
	public sealed class FileAlreadyLockedException: Exception
	{
		public FileAlreadyLockedException()
		{
		}

		public FileAlreadyLockedException(int errorNumber)
		{
		}

		public FileAlreadyLockedException(string message): base(message)
		{
		}

		public FileAlreadyLockedException(int errorNumber, string message): base(message)
		{
		}

		public FileAlreadyLockedException(string message, Exception innerException): base(message
		                                                                                       , innerException)
		{
		}

		private FileAlreadyLockedException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// FormDefinitionFile.Write throws this when no lock handle is open, so Lock must come before
	/// Write. Read opens the file itself when unlocked and does not raise it.
	/// </summary>
	[Serializable]
	public sealed class FileNotLockedException: Exception
	{
		public FileNotLockedException()
		{
		}

		public FileNotLockedException(int errorNumber)
		{
		}

		public FileNotLockedException(string message): base(message)
		{
		}

		public FileNotLockedException(int errorNumber, string message): base(message)
		{
		}

		public FileNotLockedException(string message, Exception innerException): base(message
		                                                                                    , innerException)
		{
		}

		private FileNotLockedException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// Derives from Exception, not ArgumentException, so handlers written for argument errors will
	/// not catch it.
	/// </summary>
	[Serializable]
	public sealed class InvalidFilenameException: Exception
	{
		public InvalidFilenameException()
		{
		}

		public InvalidFilenameException(int errorNumber)
		{
		}

		public InvalidFilenameException(string message): base(message)
		{
		}

		public InvalidFilenameException(int errorNumber, string message): base(message)
		{
		}

		public InvalidFilenameException(string message, Exception innerException): base(message
		                                                                                      , innerException)
		{
		}

		private InvalidFilenameException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// Another direct Exception subclass; it is not caught through FormDirectorException.
	/// </summary>
	[Serializable]
	public sealed class InvalidFileFormatException: Exception
	{
		public InvalidFileFormatException()
		{
		}

		public InvalidFileFormatException(int errorNumber)
		{
		}

		public InvalidFileFormatException(string message): base(message)
		{
		}

		public InvalidFileFormatException(int errorNumber, string message): base(message)
		{
		}

		public InvalidFileFormatException(string message, Exception innerException): base(message
		                                                                                       , innerException)
		{
		}

		private InvalidFileFormatException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// Separate from ArgumentNullException and NullReferenceException; a handler for either of
	/// those does not receive it.
	/// </summary>
	[Serializable]
	public sealed class ImageNullException: Exception
	{
		public ImageNullException()
		{
		}

		public ImageNullException(int errorNumber)
		{
		}

		public ImageNullException(string message): base(message)
		{
		}

		public ImageNullException(int errorNumber, string message): base(message)
		{
		}

		public ImageNullException(string message, Exception innerException): base(message
		                                                                                , innerException)
		{
		}

		private ImageNullException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}


	/// <summary>
	/// Derives from Exception directly, like the file and image types above it.
	/// </summary>
	[Serializable]
	public sealed class ZeroDataLengthException: Exception
	{
		public ZeroDataLengthException()
		{
		}

		public ZeroDataLengthException(int errorNumber)
		{
		}

		public ZeroDataLengthException(string message): base(message)
		{
		}

		public ZeroDataLengthException(int errorNumber, string message): base(message)
		{
		}

		public ZeroDataLengthException(string message, Exception innerException): base(message
		                                                                                    , innerException)
		{
		}

		private ZeroDataLengthException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	
	/// <summary>
	/// Unlike UnsupportedImageFormatException below, this one derives from FormDirectorException,
	/// so the two bitmap-related errors need different handlers when catching by base type.
	/// </summary>
	[Serializable]
	public sealed class InvalidBitmapException: FormDirectorException
	{
		public InvalidBitmapException()
		{
		}

		public InvalidBitmapException(int errorNumber)
		{
		}

		public InvalidBitmapException(string message): base(message)
		{
		}

		public InvalidBitmapException(int errorNumber, string message): base(message)
		{
		}

		public InvalidBitmapException(string message, Exception innerException): base(message
		                                                                                    , innerException)
		{
		}

		private InvalidBitmapException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	
	/// <summary>
	/// GetBitmapInfo throws this from its pixel-format switch, before LockBits runs, so no bitmap
	/// is left locked when it is raised.
	/// </summary>
	[Serializable]
	public sealed class UnsupportedImageFormatException: Exception
	{
		public UnsupportedImageFormatException()
		{
		}

		public UnsupportedImageFormatException(int errorNumber)
		{
		}

		public UnsupportedImageFormatException(string message): base(message)
		{
		}

		public UnsupportedImageFormatException(int errorNumber, string message): base(message)
		{
		}

		public UnsupportedImageFormatException(string message, Exception innerException): base(message
		                                                                                            , innerException)
		{
		}

		private UnsupportedImageFormatException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	
	/// <summary>
	/// Derives from Exception directly and carries only the message given to it.
	/// </summary>
	[Serializable]
	public sealed class InvalidTypeStringException: Exception
	{
		public InvalidTypeStringException()
		{
		}

		public InvalidTypeStringException(int errorNumber)
		{
		}

		public InvalidTypeStringException(string message): base(message)
		{
		}

		public InvalidTypeStringException(int errorNumber, string message): base(message)
		{
		}

		public InvalidTypeStringException(string message, Exception innerException): base(message
		                                                                                        , innerException)
		{
		}

		private InvalidTypeStringException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}
}
