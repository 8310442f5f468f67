// Stand-in for the FormFix component (form identification, registration, drop-out, OMR and field
// type classification), compiled into Drarivan.FormsAPI.Net with only the members the Forms code
// calls. It is never licensed: the key setters are accepted and change nothing, it runs in
// evaluation and writes one trial notice line to standard error when created.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Drarivan.FormFixSdk
{
    public enum ErrorLevel
    {
        Production,
        Development,
        Verbose
    }

    public enum EvaluationMode
    {
        Full = 1
    }

    public enum FormFixExceptionErrorNumber
    {
        Licensing = 1,
        InvalidSettings,
        InvalidImage
    }

    [Serializable]
    public class FormFixException : Exception
    {
        public FormFixException(FormFixExceptionErrorNumber errorNumber, string message) : base(message)
        {
            ErrorNumber = errorNumber;
        }

        public FormFixExceptionErrorNumber ErrorNumber { get; private set; }
    }

    public class Licensing
    {
        public EvaluationMode EvaluationMode { get; set; }

        public void SetSolutionName(string solutionName)
        {
        }

        public void SetSolutionKey(long key1, long key2, long key3, long key4)
        {
        }

        public void SetOEMLicenseKey(string licenseKey)
        {
        }
    }

    /// <summary>
    /// The engine the processors and images belong to; it keeps the debug settings.
    /// </summary>
    public class FormFix : IDisposable
    {
        public FormFix()
        {
            Licensing = new Licensing();
            Console.Error.WriteLine("FormFix stand-in: unlicensed, running in evaluation mode.");
        }

        public Licensing Licensing { get; private set; }
        public bool Debug { get; set; }
        public string DebugLogFile { get; set; }
        public ErrorLevel ErrorLevel { get; set; }

        /// <summary>
        /// Appends a line to the debug log while debugging is on.
        /// </summary>
        internal void Log(string line)
        {
            DebugLog.Write(Debug, DebugLogFile, "FormFix: " + line);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The debug log the stand-ins share: one line a call while debugging is on.
    /// </summary>
    internal static class DebugLog
    {
        private static readonly object fileLock = new object();

        internal static void Write(bool debug, string file, string line)
        {
            if (!debug || string.IsNullOrEmpty(file))
                return;
            lock (fileLock)
                File.AppendAllText(file, DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
        }
    }

    /// <summary>
    /// The pixel reading and writing the stand-ins share, as grey levels (0 black, 255 white) row
    /// by row.
    /// </summary>
    internal static class Pixels
    {
        internal static byte[] GreyLevels(Bitmap bitmap)
        {
            int width = bitmap.Width, height = bitmap.Height;
            var grey = new byte[width * height];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var row = new byte[width * 4];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                        grey[y * width + x] = (byte)((299 * row[x * 4 + 2] + 587 * row[x * 4 + 1] + 114 * row[x * 4]) / 1000);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return grey;
        }

        /// <summary>
        /// A new bitmap of the grey levels: 1-bit (white from level 128 up) when bitonal, else 24-bit
        /// grey; with the resolution when one is given.
        /// </summary>
        internal static Bitmap ToBitmap(int width, int height, byte[] grey, bool bitonal, float xResolution, float yResolution)
        {
            PixelFormat format = bitonal ? PixelFormat.Format1bppIndexed : PixelFormat.Format24bppRgb;
            var bitmap = new Bitmap(width, height, format);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
            try
            {
                var row = new byte[data.Stride];
                for (int y = 0; y < height; y++)
                {
                    Array.Clear(row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                    {
                        byte v = grey[y * width + x];
                        if (bitonal && v >= 128)
                            row[x / 8] |= (byte)(0x80 >> (x % 8));
                        else if (!bitonal)
                            row[x * 3] = row[x * 3 + 1] = row[x * 3 + 2] = v;
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            if (xResolution > 0 && yResolution > 0)
                bitmap.SetResolution(xResolution, yResolution);
            return bitmap;
        }
    }

    /// <summary>
    /// A bitonal image: its own copy of the pixels (true for black) and resolution. It is never
    /// changed after it is made, so several threads may read it at once.
    /// </summary>
    public class FormImage : IDisposable
    {
        internal readonly int Width, Height;
        internal readonly float XResolution, YResolution;
        internal readonly bool[] Black;

        internal FormImage(int width, int height, float xResolution, float yResolution, bool[] black)
        {
            Width = width;
            Height = height;
            XResolution = xResolution;
            YResolution = yResolution;
            Black = black;
        }

        internal bool IsBlack(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height && Black[y * Width + x];
        }

        internal int InkIn(Rectangle area)
        {
            int ink = 0;
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (IsBlack(x, y))
                        ink++;
            return ink;
        }

        /// <summary>
        /// Pixels darker than middle grey are black.
        /// </summary>
        public static FormImage FromBitmap(Bitmap bitmap, FormFix formFix)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            byte[] grey = Pixels.GreyLevels(bitmap);
            var black = new bool[grey.Length];
            for (int i = 0; i < grey.Length; i++)
                black[i] = grey[i] < 128;
            return new FormImage(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution, black);
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll")]
        private static extern int GlobalUnlock(IntPtr handle);
        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr handle);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr handle);

        /// <summary>
        /// Reads a packed DIB in global memory (1, 8, 24 or 32 bits a pixel); with takeOwnership
        /// the memory is freed once read.
        /// </summary>
        public static FormImage FromHdib(IntPtr hdib, bool takeOwnership, FormFix formFix)
        {
            IntPtr p = GlobalLock(hdib);
            if (p == IntPtr.Zero)
                throw new FormFixException(FormFixExceptionErrorNumber.InvalidImage, "The DIB handle is not valid.");
            try
            {
                var dib = new byte[(long)GlobalSize(hdib).ToUInt64()];
                Marshal.Copy(p, dib, 0, dib.Length);
                int headerSize = BitConverter.ToInt32(dib, 0), width = BitConverter.ToInt32(dib, 4), height = BitConverter.ToInt32(dib, 8);
                int bpp = BitConverter.ToInt16(dib, 14), used = BitConverter.ToInt32(dib, 32);
                if (bpp != 1 && bpp != 8 && bpp != 24 && bpp != 32)
                    throw new FormFixException(FormFixExceptionErrorNumber.InvalidImage, "The DIB's pixel format is not supported.");
                int colors = bpp <= 8 ? (used != 0 ? used : 1 << bpp) : 0;
                int rows = Math.Abs(height), stride = (width * bpp + 31) / 32 * 4, start = headerSize + colors * 4;
                var black = new bool[width * rows];
                for (int y = 0; y < rows; y++)
                {
                    int row = start + (height > 0 ? rows - 1 - y : y) * stride;
                    for (int x = 0; x < width; x++)
                    {
                        int b, g, r;
                        if (bpp <= 8)
                        {
                            int index = bpp == 1 ? (dib[row + x / 8] >> (7 - x % 8)) & 1 : dib[row + x];
                            b = dib[headerSize + index * 4];
                            g = dib[headerSize + index * 4 + 1];
                            r = dib[headerSize + index * 4 + 2];
                        }
                        else
                        {
                            int at = row + x * (bpp / 8);
                            b = dib[at];
                            g = dib[at + 1];
                            r = dib[at + 2];
                        }
                        black[y * width + x] = 299 * r + 587 * g + 114 * b < 128000;
                    }
                }
                return new FormImage(width, rows, BitConverter.ToInt32(dib, 24) * 0.0254f, BitConverter.ToInt32(dib, 28) * 0.0254f, black);
            }
            finally
            {
                GlobalUnlock(hdib);
                if (takeOwnership)
                    GlobalFree(hdib);
            }
        }

        /// <summary>
        /// A new 1-bit bitmap of the image; withResolution gives it the image's resolution.
        /// </summary>
        public Bitmap ToBitmap(bool withResolution)
        {
            var grey = new byte[Black.Length];
            for (int i = 0; i < grey.Length; i++)
                grey[i] = Black[i] ? (byte)0 : (byte)255;
            return Pixels.ToBitmap(Width, Height, grey, true, withResolution ? XResolution : 0, withResolution ? YResolution : 0);
        }

        /// <summary>
        /// The image turned clockwise by quarter turns.
        /// </summary>
        internal FormImage Turned(int quarters)
        {
            quarters = ((quarters % 4) + 4) % 4;
            if (quarters == 0)
                return this;
            bool swap = quarters % 2 == 1;
            int w = swap ? Height : Width, h = swap ? Width : Height;
            var black = new bool[w * h];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    int nx = quarters == 1 ? Height - 1 - y : quarters == 2 ? Width - 1 - x : y;
                    int ny = quarters == 1 ? x : quarters == 2 ? Height - 1 - y : Width - 1 - x;
                    black[ny * w + nx] = Black[y * Width + x];
                }
            return new FormImage(w, h, swap ? YResolution : XResolution, swap ? XResolution : YResolution, black);
        }

        public void Dispose()
        {
        }
    }
}
