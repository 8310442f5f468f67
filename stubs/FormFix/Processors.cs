// Stand-in for the FormFix field processors (see FormFix.cs): drop-out, OMR and field type
// classification, each working on the pixels it is given. Their settings are empty (defaults) or
// one word.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Drarivan.FormFixSdk
{
    public class DropOutResult
    {
        internal DropOutResult(int confidence, FormImage image)
        {
            Confidence = confidence;
            Image = image;
        }

        /// <summary>
        /// The share (0 to 100) of the field's area that lies on the page.
        /// </summary>
        public int Confidence { get; private set; }
        public FormImage Image { get; private set; }
    }

    /// <summary>
    /// Cuts a field out of a page in the template's geometry and takes the template's ink, and the
    /// pixel around it, away, so that only what was filled in remains. Settings: empty.
    /// </summary>
    public class DropOutProcessor : IDisposable
    {
        private readonly FormFix formFix;

        public DropOutProcessor(FormFix formFix)
        {
            this.formFix = formFix;
        }

        public Rectangle Area { get; set; }

        public void ReadFromStream(string settings)
        {
            if (!string.IsNullOrEmpty(settings))
                throw new FormFixException(FormFixExceptionErrorNumber.InvalidSettings, "Unknown drop-out settings: " + settings);
        }

        public DropOutResult CreateImageOfField(FormImage page, RegistrationResult registration)
        {
            Rectangle area = Area;
            FormImage template = registration.Template;
            if (template == null)
                throw new FormFixException(FormFixExceptionErrorNumber.InvalidImage, "The page was not registered to a template.");
            var black = new bool[area.Width * area.Height];
            int inside = 0;
            for (int y = 0; y < area.Height; y++)
                for (int x = 0; x < area.Width; x++)
                {
                    int tx = area.X + x, ty = area.Y + y;
                    if (tx < template.Width && ty < template.Height)
                        inside++;
                    if (!registration.PageIsBlackAt(page, tx, ty))
                        continue;
                    bool templateInk = false;
                    for (int dy = -1; dy <= 1 && !templateInk; dy++)
                        for (int dx = -1; dx <= 1 && !templateInk; dx++)
                            templateInk = template.IsBlack(tx + dx, ty + dy);
                    black[y * area.Width + x] = !templateInk;
                }
            int confidence = area.Width * area.Height == 0 ? 0 : 100 * inside / (area.Width * area.Height);
            formFix.Log("dropped out field at " + area + " (" + confidence + ")");
            return new DropOutResult(confidence, new FormImage(area.Width, area.Height, page.XResolution, page.YResolution, black));
        }

        public void Dispose()
        {
        }
    }

    public enum OmrAnalysisComparisonMethod
    {
        DynamicFieldLocation,
        StaticFieldLocation,
        DynamicAndStatic
    }

    public class OmrFieldResult
    {
        internal OmrFieldResult(double fillRatio, bool isMarked)
        {
            FillRatio = fillRatio;
            IsMarked = isMarked;
        }

        /// <summary>
        /// The share of the field's pixels that were filled in.
        /// </summary>
        public double FillRatio { get; private set; }
        public bool IsMarked { get; private set; }
    }

    /// <summary>
    /// Reads a mark field: marked when more than 5 % of its pixels are ink, not counting, in the
    /// static modes, the template's own ink in the clip area. Settings: empty
    /// (DynamicFieldLocation) or a comparison method's name.
    /// </summary>
    public class OmrProcessor : IDisposable
    {
        private const double MarkedRatio = 0.05;
        private readonly FormFix formFix;

        public OmrProcessor(FormFix formFix)
        {
            this.formFix = formFix;
        }

        public OmrAnalysisComparisonMethod AnalysisComparisonMethod { get; set; }
        public Rectangle ClipArea { get; set; }
        public FormModel FormModel { get; set; }

        public void ReadFromStream(string settings)
        {
            OmrAnalysisComparisonMethod method = OmrAnalysisComparisonMethod.DynamicFieldLocation;
            if (!string.IsNullOrEmpty(settings) && !Enum.TryParse(settings, false, out method))
                throw new FormFixException(FormFixExceptionErrorNumber.InvalidSettings, "Unknown OMR settings: " + settings);
            AnalysisComparisonMethod = method;
        }

        public OmrFieldResult AnalyzeField(FormImage field)
        {
            int ink = 0, pixels = field.Width * field.Height;
            bool useTemplate = AnalysisComparisonMethod != OmrAnalysisComparisonMethod.DynamicFieldLocation && FormModel != null;
            FormImage template = useTemplate ? FormModel.Template : null;
            for (int y = 0; y < field.Height; y++)
                for (int x = 0; x < field.Width; x++)
                    if (field.Black[y * field.Width + x] && (template == null || !template.IsBlack(ClipArea.X + x, ClipArea.Y + y)))
                        ink++;
            double ratio = pixels == 0 ? 0 : (double)ink / pixels;
            formFix.Log("OMR fill " + ratio.ToString("0.000"));
            return new OmrFieldResult(ratio, ratio > MarkedRatio);
        }

        public void Dispose()
        {
        }
    }

    public class FieldTypeResult
    {
        internal FieldTypeResult(Drarivan.Forms.FieldType fieldType)
        {
            FieldType = fieldType;
        }

        public Drarivan.Forms.FieldType FieldType { get; private set; }
    }

    /// <summary>
    /// Tells what a field holds from its ink: nothing (None); a mark (a compact, roughly square
    /// group of at most three strokes); machine print (several separate characters of like
    /// heights); or hand writing (the rest). Settings: empty.
    /// </summary>
    public class FieldTypeClassificationProcessor : IDisposable
    {
        private readonly FormFix formFix;

        public FieldTypeClassificationProcessor(FormFix formFix)
        {
            this.formFix = formFix;
        }

        public Rectangle Area { get; set; }

        public void ReadFromStream(string settings)
        {
            if (!string.IsNullOrEmpty(settings))
                throw new FormFixException(FormFixExceptionErrorNumber.InvalidSettings, "Unknown field type classification settings: " + settings);
        }

        public FieldTypeResult Identify(FormImage field)
        {
            Rectangle area = Rectangle.Intersect(Area, new Rectangle(0, 0, field.Width, field.Height));
            List<Rectangle> parts = Components(field, area);
            int ink = field.InkIn(area);
            Drarivan.Forms.FieldType type;
            if (area.Width * area.Height == 0 || ink < area.Width * area.Height / 200 || parts.Count == 0)
                type = Drarivan.Forms.FieldType.None;
            else
            {
                Rectangle all = parts[0];
                foreach (Rectangle part in parts)
                    all = Rectangle.Union(all, part);
                double aspect = (double)all.Width / all.Height;
                double mean = 0, variance = 0;
                foreach (Rectangle part in parts)
                    mean += part.Height;
                mean /= parts.Count;
                foreach (Rectangle part in parts)
                    variance += (part.Height - mean) * (part.Height - mean);
                double variation = Math.Sqrt(variance / parts.Count) / mean;
                if (parts.Count <= 3 && aspect >= 0.5 && aspect <= 2)
                    type = Drarivan.Forms.FieldType.Mark;
                else if (parts.Count >= 3 && variation < 0.5)
                    type = Drarivan.Forms.FieldType.Print;
                else
                    type = Drarivan.Forms.FieldType.Text;
            }
            formFix.Log("field type " + type + " (" + parts.Count + " strokes)");
            return new FieldTypeResult(type);
        }

        /// <summary>
        /// The boxes of the groups of touching ink pixels (of at least 4 pixels) in the area.
        /// </summary>
        private static List<Rectangle> Components(FormImage image, Rectangle area)
        {
            var seen = new bool[image.Width * image.Height];
            var boxes = new List<Rectangle>();
            var stack = new Stack<int>();
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                {
                    int start = y * image.Width + x;
                    if (!image.Black[start] || seen[start])
                        continue;
                    int left = x, right = x, top = y, bottom = y, count = 0;
                    seen[start] = true;
                    stack.Push(start);
                    while (stack.Count > 0)
                    {
                        int at = stack.Pop(), px = at % image.Width, py = at / image.Width;
                        count++;
                        left = Math.Min(left, px);
                        right = Math.Max(right, px);
                        top = Math.Min(top, py);
                        bottom = Math.Max(bottom, py);
                        for (int dy = -1; dy <= 1; dy++)
                            for (int dx = -1; dx <= 1; dx++)
                            {
                                int nx = px + dx, ny = py + dy;
                                if (!area.Contains(nx, ny))
                                    continue;
                                int next = ny * image.Width + nx;
                                if (image.Black[next] && !seen[next])
                                {
                                    seen[next] = true;
                                    stack.Push(next);
                                }
                            }
                    }
                    if (count >= 4)
                        boxes.Add(Rectangle.FromLTRB(left, top, right + 1, bottom + 1));
                }
            return boxes;
        }

        public void Dispose()
        {
        }
    }
}

namespace Drarivan.Forms
{
    /// <summary>
    /// What a field holds, as field type classification tells it.
    /// </summary>
    public enum FieldType
    {
        None,
        Text,
        Print,
        Mark
    }
}
