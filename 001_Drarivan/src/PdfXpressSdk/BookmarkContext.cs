/*
 * Wraps one bookmark as a disposable object whose properties work in one of two modes, chosen once
 * by the userCreated flag passed to the internal constructor. When the flag is false, every getter
 * and setter calls a native worker function, passing the agent id and bookmarkInfoRef, then hands
 * the success flag and error info to ErrorHandler. When it is true, the values live only in the
 * private fields of this instance. Exists always goes to the worker, whatever the mode. Disposal
 * releases the worker-side bookmark reference once, from Dispose or from the finalizer.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

#pragma warning disable 1591

namespace Drarivan.PdfXpressSdk
{
	public sealed class BookmarkContext : IDisposable
	{
		/// <summary>
		/// Worker-side handle for this bookmark; a nonzero value means the reference is still held,
		/// and it is reset to 0 only after a successful release.
		/// </summary>
		private int bookmarkInfoRef;
		private IWorkspaceClient _workspaceClient;
		/// <summary>
		/// Chooses, for every property except Exists, between the worker calls (false) and the
		/// local fields below (true).
		/// </summary>
		private bool userCreated;
		private bool disposed;

		/// <summary>
		/// Backing values used only when userCreated is true; until a setter runs they keep their
		/// C# defaults, such as null for title and 0 for the numbers.
		/// </summary>
		private string title;
		private int actionPageNumber;
		private BookmarkStyles style;
		private Color color;
		private double destinationZoomFactor;
		private DestinationFit destinationFit;
		/// <summary>
		/// Each flag records that the matching Destination setter was called in either mode;
		/// reading the property never sets it.
		/// </summary>
		private bool destinationLeftSet = false;
		private double destinationLeft = 0;
		private bool destinationTopSet = false;
		private double destinationTop = 0;
		private bool destinationRightSet = false;
		private double destinationRight = 0;
		private bool destinationBottomSet = false;
		private double destinationBottom = 0;

		internal BookmarkContext(IWorkspaceAgent agent, int newBookmarkInfoRef, bool _userCreated)
		{
			// Every native call below takes _workspaceClient.Agent.Id together with
			// bookmarkInfoRef to identify the bookmark.
			_workspaceClient = new DefaultWorkspaceClient(agent);
			bookmarkInfoRef = newBookmarkInfoRef;
			userCreated = _userCreated;
		}

		private BookmarkContext()
		{
			throw new Exception("Function or method is not implemented.");
		}

		~BookmarkContext()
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
				// A zero handle means there is nothing to release, so disposal then only marks the
				// object as disposed.
				if (bookmarkInfoRef != 0)
				{
					try
					{
						// Any exception from the release is caught and dropped, so neither Dispose
						// nor the finalizer throws from here.
						WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
						bool bSucceeded = NativeMethods.WorkerReleaseBookmarkInfo(_workspaceClient.Agent.Id, bookmarkInfoRef, workerErrorInfo);
						if (bSucceeded)
						{
							// Cleared only on success; after a failed release the handle value
							// remains readable through BookmarkRef.
							bookmarkInfoRef = 0;
						}
					}
					catch (System.Exception)
					{
					}
				}
			}
			// Set whatever the release outcome, so a later Dispose or the finalizer does not try
			// the release again.
			disposed = true;
			// Keeps this instance reachable until this point, so the finalizer cannot run while
			// the native release above is still in progress.
			GC.KeepAlive(this);
		}

		private void VerifyNotDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(GetType().FullName);
		}

		/// <summary>
		/// Gives callers in the assembly the raw worker handle; it reads 0 after a successful
		/// release.
		/// </summary>
		internal int BookmarkRef
		{
			get
			{
				return (bookmarkInfoRef);
			}
		}

		internal bool IsUserCreated()
		{
			return (userCreated);
		}

		public string Title
		{
			get
			{
				// Worker path: the success flag is negated and handed to ErrorHandler with the
				// error info before the result is used.
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					IntPtr ptr = IntPtr.Zero;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoTitle(_workspaceClient.Agent.Id, bookmarkInfoRef, out ptr, workerErrorInfo);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					// Reads the returned pointer as a null-terminated UTF-16 string; an
					// IntPtr.Zero pointer gives null.
					return Marshal.PtrToStringUni(ptr);
				}
				return (title);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoTitle(_workspaceClient.Agent.Id, bookmarkInfoRef, value, workerErrorInfo);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					title = value;
				}
			}
		}

		public int ActionPageNumber
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					int nActionPageNumber = 0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoActionPageNumber(_workspaceClient.Agent.Id, bookmarkInfoRef, ref nActionPageNumber, workerErrorInfo);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return (nActionPageNumber);
				}
				return (actionPageNumber);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoActionPageNumber(_workspaceClient.Agent.Id, bookmarkInfoRef, value, workerErrorInfo);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					actionPageNumber = value;
				}
			}
		}

		public BookmarkStyles Style
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					int nStyle = 0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoStyle(_workspaceClient.Agent.Id, bookmarkInfoRef, ref nStyle, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					// The int from the worker is cast straight to the enum, so a value with no
					// named member still comes back as that number.
					return ((BookmarkStyles) nStyle);
				}
				return (style);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					// The enum is passed to the worker as its underlying int; unchecked keeps the
					// cast from raising an overflow exception.
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoStyle(_workspaceClient.Agent.Id, bookmarkInfoRef, unchecked((int) value), workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					style = value;
				}
			}
		}

		public System.Drawing.Color Color
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					int rgbTriple = 0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoColor(_workspaceClient.Agent.Id, bookmarkInfoRef, ref rgbTriple, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					// The worker returns a Win32 COLORREF with red in the low byte, so 0x0000FF
					// becomes red (255, 0, 0).
					return (ColorTranslator.FromWin32(rgbTriple));
				}
				return (color);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoColor(_workspaceClient.Agent.Id, bookmarkInfoRef, ColorTranslator.ToWin32(value), workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					color = value;
				}
			}
		}

		public double DestinationZoomFactor
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					double zoomFactor = 0.0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoDestinationZoomFactor(_workspaceClient.Agent.Id, bookmarkInfoRef, ref zoomFactor, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return (zoomFactor);
				}
				return (destinationZoomFactor);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoDestinationZoomFactor(_workspaceClient.Agent.Id, bookmarkInfoRef, value, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					destinationZoomFactor = value;
				}
			}
		}

		public DestinationFit DestinationFit
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					int destinationFit = 0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoDestinationFit(_workspaceClient.Agent.Id, bookmarkInfoRef, ref destinationFit, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return ((DestinationFit) destinationFit);
				}
				return (destinationFit);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoDestinationFit(_workspaceClient.Agent.Id, bookmarkInfoRef, unchecked((int) value), workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					destinationFit = value;
				}
			}
		}

		/// <summary>
		/// Lets code in the assembly tell whether DestinationLeft was ever assigned, since 0 is
		/// also a legitimate coordinate.
		/// </summary>
		internal bool IsDestinationLeftSet()
		{
			return (destinationLeftSet);
		}

		public double DestinationLeft
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					double left = 0.0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoDestinationLeft(_workspaceClient.Agent.Id, bookmarkInfoRef, ref left, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return (left);
				}
				return (destinationLeft);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoDestinationLeft(_workspaceClient.Agent.Id, bookmarkInfoRef, value, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					destinationLeft = value;
				}
				// Reached after either branch, and only if ErrorHandler did not throw, so a failed
				// worker call leaves the flag as it was.
				destinationLeftSet = true;
			}
		}

		internal bool IsDestinationTopSet()
		{
			return (destinationTopSet);
		}

		public double DestinationTop
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					double top = 0.0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoDestinationTop(_workspaceClient.Agent.Id, bookmarkInfoRef, ref top, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return (top);
				}
				return (destinationTop);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoDestinationTop(_workspaceClient.Agent.Id, bookmarkInfoRef, value, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					destinationTop = value;
				}
				destinationTopSet = true;
			}
		}

		internal bool IsDestinationRightSet()
		{
			return (destinationRightSet);
		}

		public double DestinationRight
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					double right = 0.0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoDestinationRight(_workspaceClient.Agent.Id, bookmarkInfoRef, ref right, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return (right);
				}
				return (destinationRight);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoDestinationRight(_workspaceClient.Agent.Id, bookmarkInfoRef, value, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					destinationRight = value;
				}
				destinationRightSet = true;
			}
		}

		internal bool IsDestinationBottomSet()
		{
			return (destinationBottomSet);
		}

		public double DestinationBottom
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					double bottom = 0.0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoDestinationBottom(_workspaceClient.Agent.Id, bookmarkInfoRef, ref bottom, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return (bottom);
				}
				return (destinationBottom);
			}
			set
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					bool bSucceeded = NativeMethods.WorkerSetBookmarkInfoDestinationBottom(_workspaceClient.Agent.Id, bookmarkInfoRef, value, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				}
				else
				{
					destinationBottom = value;
				}
				destinationBottomSet = true;
			}
		}

		public int Indention
		{
			get
			{
				if (!userCreated)
				{
					WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
					int indention = 0;
					bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoIndention(_workspaceClient.Agent.Id, bookmarkInfoRef, ref indention, workerErrorInfo, (IntPtr) 0);
					ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
					return (indention);
				}
				// A user-created bookmark has no worker-side indention, so the getter reports 0,
				// and the property has no setter.
				return (0);
			}
		}

		public bool Exists
		{
			get
			{
				// Asks the worker even for user-created bookmarks; any nonzero result converts to
				// true.
				WorkerErrorInfo workerErrorInfo = new WorkerErrorInfo();
				int nIsValid = 0;
				bool bSucceeded = NativeMethods.WorkerGetBookmarkInfoIsValid(_workspaceClient.Agent.Id, bookmarkInfoRef, ref nIsValid, workerErrorInfo);
				ErrorHandler.HandleErrorInfo(!bSucceeded, workerErrorInfo);
				return (Convert.ToBoolean(nIsValid));
			}
		}

	}
}
