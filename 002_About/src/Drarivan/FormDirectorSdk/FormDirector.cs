/*
 * Wraps a native worker as a Windows Forms component. Construction loads the worker and opens a
 * reference-counted native handle under a process-wide lock. The Debug, DebugLogFile and
 * ErrorLevel properties forward to native getters and setters and turn any non-zero return code
 * into an exception through ErrorChecker. Disposal drops the handle reference and unloads the
 * worker. Other SDK classes reach the handle through GetNativeHandle and give up their own
 * references with ReleaseHandle. The static helpers convert a GDI+ palette and describe a locked
 * bitmap's layout in a PageInfo.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using About;
using TextResources;

namespace Drarivan.FormDirectorSdk
{
	[ToolboxBitmap(typeof(FormDirector), "FormDirector.ico")]
	public class FormDirector : Component
	{
		/// <summary>
		/// Static, so one lock is shared by every instance; worker loading and native
		/// initialization never run concurrently across components.
		/// </summary>
		private static object locker = new object();

        private NativeDocument handle;
		private Licensing licensing;
		private WorkerNative.AbortCheckCallback messageHandler;
	    internal AboutForm aboutForm;
		private Container components;

		/// <summary>
		/// Adding the component to the container makes the container's disposal dispose it as well.
		/// A null container throws before any native work starts.
		/// </summary>
		public FormDirector(IContainer container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(TextTable.GetString36());
			}
			container.Add(this);
			InitializeComponent();
			InitializeInstance();
		}

		public FormDirector()
		{
			InitializeComponent();
			InitializeInstance();
		}

		/// <summary>
		/// Builds a multi-line description passed to native Initialize. It holds the SDK assembly
		/// version, the runtime version (from object's assembly), the code base and the pointer
		/// width in bits (IntPtr.Size 8 gives 64, 4 gives 32). A successful Initialize is followed
		/// by AddReference, which ReleaseHandle in Dispose later balances.
		/// </summary>
		private void InitializeInstance()
		{
		    object loc = locker;
		    
			Monitor.Enter(loc);
			try
			{
				int val = 0;
				WorkerNative.LoadWorker();
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat(CultureInfo.CurrentCulture, TextTable.GetString37(), new object[]
				{
					GetType().Assembly.GetName().Version.ToString()
				});
				sb.AppendLine();
				sb.AppendFormat(CultureInfo.CurrentCulture, TextTable.GetString38(), new object[]
				{
					new object().GetType().Assembly.GetName().Version.ToString()
				});
				sb.AppendLine();
				sb.AppendFormat(CultureInfo.CurrentCulture, TextTable.GetString39(), new object[]
				{
					GetType().Assembly.CodeBase
				});
				sb.AppendLine();
				sb.AppendFormat(TextTable.GetString40(), IntPtr.Size*8);
				sb.AppendLine();
				string kCompilationString = sb.ToString();
				val = WorkerNative.Initialize(out handle, TextTable.GetString41(), kCompilationString, messageHandler, IntPtr.Zero);
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}
				WorkerNative.AddReference(handle);
				messageHandler = new WorkerNative.AbortCheckCallback(this.IsInDesignMode);
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}
				licensing = new Licensing(this);
			}
			finally
			{
				Monitor.Exit(loc);
			}
		}

		private void InitializeComponent()
		{
			components = new Container();
		}

		internal NativeDocument GetNativeHandle()
		{
			return handle;
		}

		/// <summary>
		/// Managed parts (the container and the about form) are released only when disposing. The
		/// native reference release and worker unload run on both paths, and base.Dispose sits in
		/// finally so it still runs if those throw.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
						components = null;
					}

                    if (aboutForm != null)
					{
                        aboutForm.Close();
                        // Closing a form shown with ShowDialog does not dispose it.
                        aboutForm.Dispose();
					    aboutForm = null;
					}
				}

				// Free unmanaged resources
				ReleaseHandle(ref handle);
				WorkerNative.UnloadWorker();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Decrements the native reference count and disposes the wrapper only when the count
		/// reaches zero. The caller's variable is nulled in both branches, so a second call with
		/// the same variable does nothing.
		/// </summary>
		internal static void ReleaseHandle(ref NativeDocument ptr)
		{
			if (ptr != null)
			{
				if (WorkerNative.DeleteReference(ptr) == 0)
				{
					ptr.Dispose();
					ptr = null;
				}
				ptr = null;
			}
		}

		/// <summary>
		/// Reports the component's DesignMode and ignores the pointer argument.
		/// </summary>
		internal bool IsInDesignMode(IntPtr ptr)
		{
			return DesignMode;
		}

        /// <summary>
        /// Displays an 'About' box for FormDirector.
        /// </summary>
        public void AboutBox()
        {
            AboutBox(null);
        }

        /// <summary>
        /// Displays an 'About' box for FormDirector.
        /// </summary>
        /// <param name="owner">The owner window for this window.</param>
        public void AboutBox(IWin32Window owner)
        {
            // The form is created once and reused by later calls; ShowDialog blocks until it
            // closes, and Dispose frees it.
            if (aboutForm == null)
            {
                aboutForm = new AboutForm();
            }

            aboutForm.ShowDialog(owner);
        }

        /// <summary>
		/// Gets information regarding licensing.
		/// </summary>
		[Obsolete("This method is deprecated.")]
		public Licensing Licensing
		{
			get
			{
				return licensing;
			}
		}

        /// <summary>
		/// Gets or sets a value which controls debug logging.  Value must be true or false.
		/// </summary>
		[Browsable(true)]
		public bool Debug
		{
			get
			{
				int val = 0;
				int value = 0;

				val = WorkerNative.GetDebug(handle, out value);
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}

				// Any non-zero native value reads as true; the setter sends 1 for true and 0 for
				// false.
				return Convert.ToBoolean(value);
			}

			set
			{
				int val = 0;

				val = WorkerNative.SetDebug(handle, Convert.ToInt32(value));
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}
			}
		}

		/// <summary>
		/// Gets or sets the debug log file.
		/// </summary>
		[Browsable(true)]
		public string DebugLogFile
		{
			get
			{
				int val = 0;
				string value = TextTable.GetString11();

				val = WorkerNative.GetDebugLogFile(handle, out value);
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}

				return value;
			}

			set
			{
				int val = 0;

				val = WorkerNative.SetDebugLogFile(handle, value);
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}
			}
		}

		/// <summary>
		/// Gets or sets the level of error handling within FormDirector.
		/// </summary>
		[Browsable(true)]
		public ErrorLevel ErrorLevel
		{
			get
			{
				int val = 0;
				int level = 0;

				val = WorkerNative.GetErrorLevel(handle, out level);
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}

				// The cast does no range check, so a native level outside the enum's members comes
				// back as that raw number.
				return (ErrorLevel) level;
			}

			set
			{
				int val = 0;

				val = WorkerNative.SetErrorLevel(handle, (int) value);
				if (val != 0)
				{
					ErrorChecker.ThrowForCode(val);
				}
			}
		}

		internal static ColorRgba[] ToPaletteEntries(ColorPalette pal)
		{
			int numPaletteEntries = pal.Entries.GetLength(0);

			// An empty palette yields null rather than a zero-length array.
			if (numPaletteEntries == 0)
			{
				return null;
			}
			else
			{
				ColorRgba[] convPal = new ColorRgba[numPaletteEntries];

				for (int i = pal.Entries.GetLowerBound(0); i <= pal.Entries.GetUpperBound(0); i++)
				{
					convPal[i].Alpha = pal.Entries[i].B;
					convPal[i].Red = pal.Entries[i].G;
					convPal[i].Green = pal.Entries[i].R;
					convPal[i].Blue = 0;
				}

				return convPal;
			}
		}

		/// <summary>
		/// Maps the pixel format to bits per pixel and then locks the whole image read-only in its
		/// own format. On success the lock stays held and the caller must pass the returned data to
		/// UnlockBits.
		/// </summary>
		internal static PageInfo GetBitmapInfo(System.Drawing.Bitmap bitmap, ref BitmapData data)
		{
			int bitsPerPixel;
			int monochromeInverted = 0;

			// Check if our bitmap is in a supported format.
			// Only a subset of all bitmaps can be used by FormDirector.
			switch (bitmap.PixelFormat)
			{
				case PixelFormat.Format1bppIndexed:
					bitsPerPixel = 1;

					// Monochrome inverted check.
					if (bitmap.Palette.Entries[bitmap.Palette.Entries.GetLowerBound(0)].R != 0)
					{
						monochromeInverted = 1;
					}

					break;

				case (PixelFormat)8207:
				case PixelFormat.Format32bppRgb:
				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format32bppPArgb:
				case PixelFormat.Canonical:
					bitsPerPixel = 32;
					break;

				case PixelFormat.Format24bppRgb:
					bitsPerPixel = 24;
					break;

				case PixelFormat.Format8bppIndexed:
					bitsPerPixel = 8;
					break;

				default:
					// Any other format, such as 16-bit or 4-bit indexed, stops here before
					// LockBits.
					throw new UnsupportedImageFormatException(TextTable.GetString42());
			}

			PageInfo imgInfo;

			try
			{
				data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height)
				                       , ImageLockMode.ReadOnly
				                       , bitmap.PixelFormat);

				// Fill in img_info struct.
				imgInfo = new PageInfo();
				// PageInfo's fields are reused here: Width holds bits per pixel, Left the stride,
				// Flags and Offset the pixel width and height, Length the inverted flag, Handle
				// the first scan line and Checksum the palette size. Stride is padded to four
				// bytes, so 101 pixels at 24 bits gives 303 bytes rounded up to 304.
				imgInfo.Width = bitsPerPixel;
				imgInfo.Height = 1;
				imgInfo.Left = data.Stride;
				imgInfo.ScaleX = bitmap.HorizontalResolution;
				imgInfo.ScaleY = bitmap.VerticalResolution;
				imgInfo.Flags = data.Width;
				imgInfo.Offset = data.Height;
				imgInfo.Length = monochromeInverted;
				imgInfo.Handle = data.Scan0;
				imgInfo.Checksum = bitmap.Palette.Entries.GetLength(0);
			}
			catch
			{
				// If LockBits itself threw, data still holds whatever the caller passed in, so it
				// is unlocked only when non-null before the exception is rethrown.
				if (data != null)
				{
					bitmap.UnlockBits(data);
				}

				throw;
			}

			return imgInfo;
		}

		/// <summary>
		/// P/Invoke to GDI's DeleteObject, which frees a GDI object handle and returns false when
		/// the handle is not valid.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		internal static extern bool DeleteObject(IntPtr p0);
	}
}
