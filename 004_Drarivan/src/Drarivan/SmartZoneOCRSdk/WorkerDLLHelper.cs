namespace Drarivan.SmartZoneOCRSdk
{
	/// <summary>
	/// The file name of the OCR engine library that the loader looks for.
	/// </summary>
	internal static class WorkerDLLHelper
	{
		internal static string WorkerDLLName = "Drarivan.SmartZoneOCR.Worker.dll";
	}
}
