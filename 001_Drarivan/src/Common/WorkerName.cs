/*
 * Holds the worker library file names as constants, each a base name joined with the .dll
 * extension.
 */
namespace Drarivan.Common
{
	/// <summary>
	/// Summary description for WorkerName.
	/// </summary>
	internal class WorkerName
	{
		public const string workerDLL = "Drarivan.PdfXpress7.Worker.7.3.0.102" + ".dll";
		public const string worker64DLL = "Drarivan.PdfXpress7.Worker_x64.7.3.0.102" + ".dll";
		public WorkerName()
		{
		}
	}
}
