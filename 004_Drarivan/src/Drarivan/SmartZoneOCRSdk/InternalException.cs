namespace Drarivan.SmartZoneOCRSdk
{
	using System;

	/// <summary>
	/// Thrown when the OCR engine library cannot be loaded or an engine call fails.
	/// </summary>
	[Serializable]
	public class InternalException : Exception
	{
		public InternalException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
