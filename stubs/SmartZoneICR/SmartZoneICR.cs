// Stand-in for the SmartZone ICR component, compiled into Drarivan.FormsAPI.Net with only the
// members the Forms code calls. It hands the field image to Debian's tesseract and returns the text
// read with its confidence. Its settings are the SmartZoneICR XML (the area, the minimum character
// confidence, the rejection character) or empty for the defaults. It is
// never licensed: the key setters are accepted and change nothing, and it writes one trial notice
// line to standard error when created.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Drarivan.FormFixSdk;

namespace Drarivan.SmartZoneICRSdk
{
    public enum ErrorLevelInfo
    {
        Error,
        Warning,
        Information
    }

    public enum EvaluationMode
    {
        Full = 1
    }

    [Serializable]
    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException(string message) : base(message)
        {
        }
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
    /// The text read in a field, with its confidence (0 to 100, the mean over its words).
    /// </summary>
    public class RecognitionResult
    {
        internal RecognitionResult(string text, int confidence)
        {
            Text = text;
            Confidence = confidence;
        }

        public string Text { get; private set; }
        public int Confidence { get; private set; }
    }

    public class SmartZoneICR : IDisposable
    {
        internal Rectangle Area;
        internal int MinimumConfidence;
        internal char Rejection = '~';

        public SmartZoneICR()
        {
            Licensing = new Licensing();
            Reader = new Reader(this);
            Console.Error.WriteLine("SmartZone ICR stand-in: unlicensed, running in evaluation mode.");
        }

        public Licensing Licensing { get; private set; }
        public Reader Reader { get; private set; }
        public bool Debug { get; set; }
        public string DebugLogFile { get; set; }
        public ErrorLevelInfo ErrorLevel { get; set; }

        public void ReadFromStream(string settings)
        {
            Area = Rectangle.Empty;
            MinimumConfidence = 0;
            Rejection = '~';
            if (string.IsNullOrEmpty(settings))
                return;
            var document = new XmlDocument();
            try
            {
                document.LoadXml(settings);
            }
            catch (XmlException e)
            {
                throw new FormatException("The SmartZone ICR settings cannot be read: " + e.Message, e);
            }
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                var element = node as XmlElement;
                if (element == null)
                    continue;
                if (element.Name == "Process")
                {
                    Area = new Rectangle(Number(element, "AreaLeft"), Number(element, "AreaTop"), Number(element, "AreaWidth"), Number(element, "AreaHeight"));
                    MinimumConfidence = Number(element, "MinimumCharacterConfidence");
                    string rejection = element.GetAttribute("RejectionCharacter");
                    if (rejection.Length > 0)
                        Rejection = rejection[0];
                }
            }
        }

        private static int Number(XmlElement element, string name)
        {
            string value = element.GetAttribute(name);
            int number;
            if (value.Length == 0)
                return 0;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                throw new FormatException("The SmartZone ICR setting " + name + " is not a number.");
            return number;
        }

        public void Dispose()
        {
        }
    }

    public class Reader
    {
        private readonly SmartZoneICR engine;

        internal Reader(SmartZoneICR engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Reads the field (its area, or all of it) with tesseract: words below the minimum
        /// confidence come back as rejection characters.
        /// </summary>
        public object AnalyzeField(Bitmap bitmap)
        {
            Rectangle area = engine.Area.Width > 0 && engine.Area.Height > 0 ? Rectangle.Intersect(engine.Area, new Rectangle(0, 0, bitmap.Width, bitmap.Height)) : new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            string temporary = Path.GetTempFileName(), file = temporary + ".png";
            try
            {
                // A white border keeps characters off the edge, where tesseract misses them.
                using (var padded = new Bitmap(area.Width + 20, area.Height + 20, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(padded))
                    {
                        g.Clear(Color.White);
                        using (var source = new Bitmap(bitmap))
                            g.DrawImage(source, new Rectangle(10, 10, area.Width, area.Height), area, GraphicsUnit.Pixel);
                    }
                    padded.Save(file, ImageFormat.Png);
                }
                string arguments = "\"" + file + "\" stdout -l eng --psm 6 tsv";
                var start = new ProcessStartInfo("tesseract", arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                string output;
                using (Process process = Process.Start(start))
                {
                    output = process.StandardOutput.ReadToEnd();
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new InvalidOperationException("tesseract could not read the field.");
                }
                var text = new StringBuilder();
                int words = 0, total = 0, line = -1;
                foreach (string row in output.Split('\n'))
                {
                    // level page block paragraph line word left top width height conf text
                    string[] columns = row.Split('\t');
                    if (columns.Length < 12 || columns[0] != "5" || columns[11].Trim().Length == 0)
                        continue;
                    int confidence = (int)Math.Round(double.Parse(columns[10], CultureInfo.InvariantCulture));
                    int lineKey = int.Parse(columns[2]) * 10000 + int.Parse(columns[4]);
                    if (text.Length > 0)
                        text.Append(lineKey != line ? "\n" : " ");
                    line = lineKey;
                    string word = columns[11].Trim();
                    text.Append(confidence < engine.MinimumConfidence ? new string(engine.Rejection, word.Length) : word);
                    total += confidence;
                    words++;
                }
                DebugLog.Write(engine.Debug, engine.DebugLogFile, "SmartZoneICR: read \"" + text + "\"");
                return new RecognitionResult(text.ToString(), words == 0 ? 0 : total / words);
            }
            finally
            {
                File.Delete(file);
                File.Delete(temporary);
            }
        }
    }
}
