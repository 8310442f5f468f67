// Stand-in for the ScanFix image enhancement component, compiled into Drarivan.FormsAPI.Net with
// only the members the Forms code calls. It applies the enhancement it is given: Binarize (to a
// 1-bit image, at grey level 128) or Despeckle (takes away black pixels with no black neighbour).
// It is never licensed: the key setters are accepted and change nothing, and it writes one trial
// notice line to standard error when created.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Drarivan.FormFixSdk;

namespace Drarivan.ScanFixXpressSdk
{
    public enum ErrorLevel
    {
        Production,
        Development,
        Verbose
    }

    public enum EvaluationChoice
    {
        Full = 1
    }

    public enum ScanFixExceptionErrorNumber
    {
        Licensing = 1,
        InvalidEnhancements,
        NoImage
    }

    [Serializable]
    public class ScanFixException : Exception
    {
        public ScanFixException(ScanFixExceptionErrorNumber number, string message) : base(message)
        {
            Number = (int)number;
        }

        public int Number { get; private set; }
    }

    public class Licensing
    {
        public EvaluationChoice EvaluationMode { get; set; }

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
    /// The enhancement to apply: its name, or empty for Binarize. It stays null until one is read.
    /// </summary>
    public class Enhancements
    {
        internal string Name;

        public void ReadFromStream(string enhancements, ScanFix scanFix)
        {
            Name = null;
            string name = string.IsNullOrEmpty(enhancements) ? "Binarize" : enhancements;
            if (name != "Binarize" && name != "Despeckle")
                throw new ScanFixException(ScanFixExceptionErrorNumber.InvalidEnhancements, "Unknown enhancement: " + name);
            Name = name;
        }
    }

    public class ScanFix : IDisposable
    {
        private int width, height;
        private float xResolution, yResolution;
        // Grey levels (0 black, 255 white), and whether the image is bitonal yet.
        private byte[] grey;
        private bool bitonal;

        public ScanFix()
        {
            Licensing = new Licensing();
            Console.Error.WriteLine("ScanFix stand-in: unlicensed, running in evaluation mode.");
        }

        public Licensing Licensing { get; private set; }
        public bool Debug { get; set; }
        public string DebugLogFile { get; set; }
        public ErrorLevel ErrorLevel { get; set; }

        public void FromImage(Image image)
        {
            var bitmap = image as Bitmap ?? new Bitmap(image);
            width = bitmap.Width;
            height = bitmap.Height;
            xResolution = bitmap.HorizontalResolution;
            yResolution = bitmap.VerticalResolution;
            grey = Pixels.GreyLevels(bitmap);
            bitonal = bitmap.PixelFormat == PixelFormat.Format1bppIndexed;
        }

        public void ExecuteEnhancements(Enhancements enhancements)
        {
            if (grey == null)
                throw new ScanFixException(ScanFixExceptionErrorNumber.NoImage, "No image has been given.");
            if (enhancements.Name == null)
                return;
            if (enhancements.Name == "Binarize")
            {
                for (int i = 0; i < grey.Length; i++)
                    grey[i] = grey[i] < 128 ? (byte)0 : (byte)255;
                bitonal = true;
            }
            else
            {
                var result = (byte[])grey.Clone();
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        if (grey[y * width + x] >= 128)
                            continue;
                        bool alone = true;
                        for (int dy = -1; dy <= 1 && alone; dy++)
                            for (int dx = -1; dx <= 1 && alone; dx++)
                            {
                                int nx = x + dx, ny = y + dy;
                                alone = (dx == 0 && dy == 0) || nx < 0 || ny < 0 || nx >= width || ny >= height || grey[ny * width + nx] >= 128;
                            }
                        if (alone)
                            result[y * width + x] = 255;
                    }
                grey = result;
            }
            DebugLog.Write(Debug, DebugLogFile, "ScanFix: " + enhancements.Name);
        }

        /// <summary>
        /// A new bitmap of the image: 1-bit once binarized, else 24-bit grey.
        /// </summary>
        public Image ToImage()
        {
            if (grey == null)
                throw new ScanFixException(ScanFixExceptionErrorNumber.NoImage, "No image has been given.");
            return Pixels.ToBitmap(width, height, grey, bitonal, xResolution, yResolution);
        }

        public void Dispose()
        {
        }
    }
}
