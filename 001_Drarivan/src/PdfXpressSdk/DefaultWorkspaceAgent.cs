using System;
using System.Globalization;

namespace Drarivan.PdfXpressSdk
{
	internal class DefaultWorkspaceAgent : IWorkspaceAgent, IDisposable
	{
		private int _workspaceId;
		private bool _isDisposed;

		private PdfXpress _pdfx;

		public DefaultWorkspaceAgent(PdfXpress pdfx)
		{
			string clrVersion = GetType().Assembly.GetName().Version.ToString();
			// ImageRuntimeVersion begins with "v", so "v4.0.30319" becomes "4.0.30319".
			string runtimeVersion = GetType().Assembly.ImageRuntimeVersion.Substring(1); // skip "v"

			NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
			string format = "      Version: {0}" + Environment.NewLine +
				".NET Runtime Version: {1}";
			string clientDescription = String.Format(nfi, format, clrVersion, runtimeVersion);

			WorkspaceInfo winfo = new WorkspaceInfo();
			winfo.clientName = null;
			winfo.clientModule = GetType().Assembly.CodeBase;
			winfo.clientDescription = clientDescription;

			WorkerErrorInfo errinfo = new WorkerErrorInfo();
			// The native call fills in _workspaceId; HandleErrorInfo then reports a failure when
			// it returns false.
			bool bret = NativeMethods.WorkerCreateWorkspace(ref _workspaceId, 0, winfo, errinfo);
			ErrorHandler.HandleErrorInfo(!bret, errinfo);

			_pdfx = pdfx;

			_isDisposed = false;
		}

		public int Id
		{
			get { return _workspaceId; }
		}

		public void Dispose()
		{
			// The guard means repeated Dispose calls release the workspace only once.
			if (!_isDisposed)
			{
				try
				{
					WorkerErrorInfo errorinfo = new WorkerErrorInfo();
					NativeMethods.WorkerReleaseWorkspace(_workspaceId, errorinfo);
				}
				catch (Exception)
				{
					// throwing an exception from a Dispose method is bad form
					// if release workspace fails, it is likely that everything else in this dll will fail
					// also, if release workspace fails we have very little that we can do
				}
			}		
				
			// The agent counts as disposed even if the release threw, so the release is never
			// retried.
			_isDisposed = true;

			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
