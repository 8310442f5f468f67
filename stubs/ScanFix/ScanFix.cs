// Stand-in for the ScanFix image enhancement component, compiled into Drarivan.FormsAPI.Net with
// only the members the Forms code calls. It applies its enhancement list in order: Binarize (to a
// 1-bit image, at a threshold of 0-255, 128 by default) and Despeckle (takes away black pixels with
// no black neighbour). It is never licensed: the key setters are accepted and change nothing, and
// it writes one trial notice line to standard error when created.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Xml;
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
    /// The enhancement list: the plain XML of this stand-in
    /// (&lt;Enhancements&gt;&lt;Binarize Threshold="128"/&gt;&lt;Despeckle/&gt;&lt;/Enhancements&gt;), one enhancement's
    /// name, or empty for Binarize.
    /// </summary>
    public class Enhancements
    {
        internal readonly List<KeyValuePair<string, int>> Steps = new List<KeyValuePair<string, int>>();

        public void ReadFromStream(string enhancements, ScanFix scanFix)
        {
            Steps.Clear();
            if (string.IsNullOrEmpty(enhancements))
                Add("Binarize", null);
            else if (!enhancements.TrimStart().StartsWith("<"))
                Add(enhancements, null);
            else
            {
                var document = new XmlDocument();
                try
                {
                    document.LoadXml(enhancements);
                }
                catch (XmlException e)
                {
                    throw new ScanFixException(ScanFixExceptionErrorNumber.InvalidEnhancements, "The enhancements cannot be read: " + e.Message);
                }
                foreach (XmlNode node in document.DocumentElement.ChildNodes)
                    if (node is XmlElement)
                        Add(node.Name, ((XmlElement)node).GetAttribute("Threshold"));
            }
        }

        private void Add(string name, string threshold)
        {
            int value = 128;
            if (name != "Binarize" && name != "Despeckle")
                throw new ScanFixException(ScanFixExceptionErrorNumber.InvalidEnhancements, "Unknown enhancement: " + name);
            if (!string.IsNullOrEmpty(threshold) && (!int.TryParse(threshold, out value) || value < 0 || value > 255))
                throw new ScanFixException(ScanFixExceptionErrorNumber.InvalidEnhancements, "The threshold must be from 0 to 255.");
            Steps.Add(new KeyValuePair<string, int>(name, value));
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
            grey = new byte[width * height];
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
            bitonal = bitmap.PixelFormat == PixelFormat.Format1bppIndexed;
        }

        public void ExecuteEnhancements(Enhancements enhancements)
        {
            if (grey == null)
                throw new ScanFixException(ScanFixExceptionErrorNumber.NoImage, "No image has been given.");
            foreach (KeyValuePair<string, int> step in enhancements.Steps)
            {
                if (step.Key == "Binarize")
                {
                    for (int i = 0; i < grey.Length; i++)
                        grey[i] = grey[i] < step.Value ? (byte)0 : (byte)255;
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
                DebugLog.Write(Debug, DebugLogFile, "ScanFix: " + step.Key);
            }
        }

        /// <summary>
        /// A new bitmap of the image: 1-bit once binarized, else 24-bit grey.
        /// </summary>
        public Image ToImage()
        {
            if (grey == null)
                throw new ScanFixException(ScanFixExceptionErrorNumber.NoImage, "No image has been given.");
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

        public void Dispose()
        {
        }
    }
}
