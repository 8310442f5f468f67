using System;
using System.Runtime.Serialization;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// The base of the exceptions FormDirector throws for its own errors.
	/// </summary>
	[Serializable]
	public class FormDirectorException: Exception
	{
		public FormDirectorException()
		{
		}

		public FormDirectorException(string message): base(message)
		{
		}

		/// <summary>
		/// errorNumber is accepted but not stored, as in every exception of this part.
		/// </summary>
		public FormDirectorException(int errorNumber, string message): base(message)
		{
		}

		public FormDirectorException(string message, Exception innerException): base(message, innerException)
		{
		}

		protected FormDirectorException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	/// <summary>
	/// A form definition file could not be read.
	/// </summary>
	[Serializable]
	public sealed class FormDefinitionReadException: FormDirectorException
	{
		public FormDefinitionReadException(int errorNumber, string message): base(message)
		{
		}

		private FormDefinitionReadException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	/// <summary>
	/// A form set file could not be read.
	/// </summary>
	[Serializable]
	public sealed class FormSetReadException: FormDirectorException
	{
		public FormSetReadException(int errorNumber, string message): base(message)
		{
		}

		private FormSetReadException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	/// <summary>
	/// A file could not be read.
	/// </summary>
	[Serializable]
	public sealed class GeneralReadException: FormDirectorException
	{
		public GeneralReadException(int errorNumber, string message): base(message)
		{
		}

		private GeneralReadException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}

	/// <summary>
	/// An imaging operation failed.
	/// </summary>
	[Serializable]
	public sealed class PicToolsException: FormDirectorException
	{
		public PicToolsException(string message): base(message)
		{
		}

		private PicToolsException(SerializationInfo info, StreamingContext context): base(info, context)
		{
		}
	}
}
