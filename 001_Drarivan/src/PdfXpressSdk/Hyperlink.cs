/*
 * Wraps one hyperlink, meaning its URI and its rectangle on the page, as a disposable object. The
 * mode depends on whether a workspace client exists. The internal constructor sets one, so the
 * getters and setters call the native worker. The public parameterless constructor leaves it null,
 * so the values stay in local fields. The worker setters also pass docInfoRef, while the getters
 * do not.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

#pragma warning disable 1591

namespace Drarivan.PdfXpressSdk
{
	public class Hyperlink : IDisposable
	{
		/// <summary>
		/// Worker-side handle for this hyperlink; a nonzero value means it still has to be released
		/// on disposal.
		/// </summary>
		private int hyperlinkInfoRef;
		private int docInfoRef;
		private IWorkspaceClient _workspaceClient;
		private bool disposed;

		private string uri;
		private RectangleF boundingBox;

		internal Hyperlink(IWorkspaceAgent agent, int _hyperlinkInfoRef, int _docInfoRef, string _uri, RectangleF _boundingBox)
		{
			_workspaceClient = new DefaultWorkspaceClient(agent);
			hyperlinkInfoRef = _hyperlinkInfoRef;
			uri = _uri;
			boundingBox = _boundingBox;
			docInfoRef = _docInfoRef;
		}

		/// <summary>
		/// Leaves _workspaceClient null and both handles 0, so every property uses the local uri
		/// and boundingBox fields.
		/// </summary>
		public Hyperlink()
		{
		}

		~Hyperlink()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			if (!disposed)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// Instances built with the parameterless constructor have a zero handle, so the
				// null _workspaceClient is never dereferenced here.
				if (hyperlinkInfoRef != 0)
				{
					try
					{
						WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
						bool bSucceeded = NativeMethods.WorkerReleaseHyperlinkInfo(_workspaceClient.Agent.Id, hyperlinkInfoRef, workerErrorInfo, (IntPtr) 0);
						if (bSucceeded)
						{
							hyperlinkInfoRef = 0;
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
			disposed = true;
			GC.KeepAlive(this);
		}

		public string URI
		{
			get
			{
				// A non-null client means the instance came from the internal constructor, so the
				// worker holds the current value.
				if (_workspaceClient != null)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					IntPtr ptr = IntPtr.Zero;
					bool bSucceeded = NativeMethods.WorkerGetHyperlinkURI(_workspaceClient.Agent.Id, hyperlinkInfoRef, ref ptr, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					// The worker string is read as null-terminated ANSI, unlike the UTF-16 title
					// in BookmarkContext.
					return Marshal.PtrToStringAnsi(ptr);
				}
				return (uri);
			}
			set
			{
				if (_workspaceClient != null)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					// The URI is copied into unmanaged ANSI memory, and the finally block frees it
					// even if ErrorHandler throws.
					IntPtr paramUri = Marshal.StringToHGlobalAnsi(value);
					try
					{
						bool bSucceeded = NativeMethods.WorkerSetHyperlinkURI(_workspaceClient.Agent.Id, docInfoRef, hyperlinkInfoRef, paramUri, workerErrorInfo, (IntPtr) 0);
						ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					}
					finally
					{
						Marshal.FreeHGlobal(paramUri);
					}
				}
				else
				{
					uri = value;
				}
			}
		}

		public RectangleF BoundingBox
		{
			get
			{
				if (_workspaceClient != null)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					float left = 0.0F, bottom = 0.0F, right = 0.0F, top = 0.0F;
					// Each edge is fetched by its own call and checked right away, so the first
					// failing call stops the read before any rectangle is built.
					bool bSucceeded = NativeMethods.WorkerGetHyperlinkBoundingBoxLeft(_workspaceClient.Agent.Id, hyperlinkInfoRef, ref left, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					bSucceeded = NativeMethods.WorkerGetHyperlinkBoundingBoxTop(_workspaceClient.Agent.Id, hyperlinkInfoRef, ref top, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					bSucceeded = NativeMethods.WorkerGetHyperlinkBoundingBoxRight(_workspaceClient.Agent.Id, hyperlinkInfoRef, ref right, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					bSucceeded = NativeMethods.WorkerGetHyperlinkBoundingBoxBottom(_workspaceClient.Agent.Id, hyperlinkInfoRef, ref bottom, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					// Builds the rectangle from the lower edge up, with Y set to bottom; for left
					// 10, bottom 20, right 110 and top 70 the result is X 10, Y 20, width 100,
					// height 50.
					RectangleF bbox = new RectangleF(left, bottom, right - left, top - bottom);
					return (bbox);
				}
				return (boundingBox);
			}
			set
			{
				if (_workspaceClient != null)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					// The getter's rectangle has the lower edge in Y, so its Bottom is the top in page space.
					float left = value.Left, top = value.Bottom, right = value.Right, bottom = value.Top;
					// The four edges are written one at a time, so if a later call fails, the
					// edges already sent stay changed on the worker side.
					bool bSucceeded = NativeMethods.WorkerSetHyperlinkBoundingBoxLeft(_workspaceClient.Agent.Id, docInfoRef, hyperlinkInfoRef, left, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					bSucceeded = NativeMethods.WorkerSetHyperlinkBoundingBoxTop(_workspaceClient.Agent.Id, docInfoRef, hyperlinkInfoRef, top, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					bSucceeded = NativeMethods.WorkerSetHyperlinkBoundingBoxRight(_workspaceClient.Agent.Id, docInfoRef, hyperlinkInfoRef, right, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					bSucceeded = NativeMethods.WorkerSetHyperlinkBoundingBoxBottom(_workspaceClient.Agent.Id, docInfoRef, hyperlinkInfoRef, bottom, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					boundingBox = value;
				}
			}
		}
	}
}
