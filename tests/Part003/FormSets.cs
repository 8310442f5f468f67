/*
 * Draws two synthetic letter-size pages, turns them into 1-bit images and writes them as a
 * FormDirector form set for the processor tests. Picture renders a drawing onto a white 850 x 1100
 * bitmap and Bitonal thresholds it, so templates and scans come from the same rendering path.
 * FilledApplication draws the application again, shifted, with fill marks on top. NewField and
 * AddForm build field and form definitions, and Write combines them into one set file on disk. The
 * tests hand the returned path to a Processor.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Drarivan.FormDirectorSdk;

namespace Drarivan.Tests.Part003
{
    /// <summary>
    /// Two forms (an application and an invoice), their templates, filled-in scans of the
    /// application, and form sets built through the FormDirector API.
    /// </summary>
    static class FormSets
    {
        /// <summary>
        /// Page size in pixels; with the 100 dpi that Bitonal sets, this is 8.5 by 11 inches. The
        /// field rectangles are in template coordinates, and the tests reuse them to locate fields
        /// and to probe pixels.
        /// </summary>
        public const int Width = 850, Height = 1100;
        public static readonly Rectangle NameBox = new Rectangle(100, 200, 500, 80), AgreeBox = new Rectangle(100, 330, 40, 40),
            DeclineBox = new Rectangle(200, 330, 40, 40), SignatureBox = new Rectangle(100, 420, 300, 60);

        /// <summary>
        /// The application template is a 3-pixel page border inset 40 pixels on each side, a rule
        /// at y 150 under the title, and an outline for each of the four field boxes.
        /// FilledApplication draws the same lines, so the filled scan differs from this template
        /// only by its shift and its fill.
        /// </summary>
        static void DrawApplication(Graphics g)
        {
            using (var pen = new Pen(Color.Black, 3))
            {
                g.DrawRectangle(pen, 40, 40, Width - 80, Height - 80);
                g.DrawLine(pen, 40, 150, Width - 40, 150);
                foreach (Rectangle box in new[] { NameBox, AgreeBox, DeclineBox, SignatureBox })
                    g.DrawRectangle(pen, box);
            }
            using (var font = new Font(FontFamily.GenericSansSerif, 30))
                g.DrawString("APPLICATION", font, Brushes.Black, 60, 70);
        }

        /// <summary>
        /// The invoice has no title and no boxes. It has twelve rules 45 pixels apart from y 500 to
        /// y 995, and twelve solid 200 by 12 bars at x 600 from y 60 to y 390, so its layout
        /// differs clearly from the application's.
        /// </summary>
        static void DrawInvoice(Graphics g)
        {
            using (var pen = new Pen(Color.Black, 3))
                for (int i = 0; i < 12; i++)
                {
                    g.DrawLine(pen, 40, 500 + i * 45, Width - 40, 500 + i * 45);
                    g.FillRectangle(Brushes.Black, 600, 60 + i * 30, 200, 12);
                }
        }

        /// <summary>
        /// Thresholds each pixel by brightness into a 1-bit image. Brightness above 0.5 sets the
        /// pixel's bit, which in the default black-and-white palette of Format1bppIndexed is white;
        /// anything darker stays 0, black. Pixels are packed eight to a byte with the leftmost in
        /// the high bit, so for x = 10 the bit goes to byte 1 with mask 0x80 &gt;&gt; 2 = 0x20.
        /// </summary>
        public static Bitmap Bitonal(Bitmap picture)
        {
            var bitonal = new Bitmap(picture.Width, picture.Height, PixelFormat.Format1bppIndexed);
            BitmapData data = bitonal.LockBits(new Rectangle(0, 0, picture.Width, picture.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            var row = new byte[data.Stride];
            for (int y = 0; y < picture.Height; y++)
            {
                // The row buffer is reused and bits are only ever ORed in, so it must be cleared
                // for each row. Clearing also zeroes the padding bytes that round the stride up.
                Array.Clear(row, 0, row.Length);
                for (int x = 0; x < picture.Width; x++)
                    if (picture.GetPixel(x, y).GetBrightness() > 0.5)
                        row[x / 8] |= (byte)(0x80 >> (x % 8));
                // Each row is copied at its own stride offset, because rows in the locked buffer
                // can be longer than Width / 8 bytes.
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            bitonal.UnlockBits(data);
            bitonal.SetResolution(100, 100);
            return bitonal;
        }

        /// <summary>
        /// Returns a full-colour white page with the given drawing on it; the caller owns and
        /// disposes the bitmap.
        /// </summary>
        static Bitmap Picture(Action<Graphics> draw)
        {
            var picture = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(Color.White);
                draw(g);
            }
            return picture;
        }

        /// <summary>
        /// The colour intermediate is disposed once Bitonal has drawn its own 1-bit bitmap from it.
        /// </summary>
        static Bitmap BitonalPicture(Action<Graphics> draw)
        {
            using (Bitmap picture = Picture(draw))
                return Bitonal(picture);
        }

        /// <summary>
        /// A 1-bit all-white page with nothing drawn on it, which the tests expect to match no
        /// form.
        /// </summary>
        public static Bitmap Blank()
        {
            return BitonalPicture(g => { });
        }

        /// <summary>
        /// The application filled in (the first box ticked, a name printed, or joined by a stroke as
        /// handwriting is), shifted by (9, 6).
        /// </summary>
        public static Bitmap FilledApplication(bool bitonal = true, bool joined = false)
        {
            // Draws in template coordinates under a translation, so every line and mark lands 9
            // pixels right and 6 pixels down. The alignment test expects offsets of -9 and -6 to
            // undo this.
            Action<Graphics> draw = g =>
            {
                g.TranslateTransform(9, 6);
                DrawApplication(g);
                using (var pen = new Pen(Color.Black, 4))
                {
                    // Two diagonals inset 6 pixels make a cross in the agree box only; the decline
                    // box stays empty.
                    g.DrawLine(pen, AgreeBox.Left + 6, AgreeBox.Top + 6, AgreeBox.Right - 6, AgreeBox.Bottom - 6);
                    g.DrawLine(pen, AgreeBox.Right - 6, AgreeBox.Top + 6, AgreeBox.Left + 6, AgreeBox.Bottom - 6);
                }
                using (var font = new Font(FontFamily.GenericSansSerif, 32))
                    g.DrawString("SMITH", font, Brushes.Black, NameBox.Left + 20, NameBox.Top + 15);
                // The extra stroke through the middle of the name ties the letters together. The
                // classification test expects the result to be read as text rather than as a mark.
                if (joined)
                    using (var pen = new Pen(Color.Black, 4))
                        g.DrawLine(pen, NameBox.Left + 20, NameBox.Top + 40, NameBox.Right - 20, NameBox.Top + 40);
            };
            if (bitonal)
                return BitonalPicture(draw);
            // A grey scan: the page a light grey, the ink dark grey.
            using (Bitmap picture = Picture(draw))
            {
                // Maps each pixel to one of two greys: 200 for bright and 60 for dark. The result
                // has no pure black or white and is not 1-bit, and the tests expect it to be
                // refused unless the set adds page enhancement.
                var grey = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                        grey.SetPixel(x, y, picture.GetPixel(x, y).GetBrightness() > 0.5 ? Color.FromArgb(200, 200, 200) : Color.FromArgb(60, 60, 60));
                return grey;
            }
        }

        public static DataItem Item(string type, string content)
        {
            return new DataItem { Type = type, Content = content };
        }

        /// <summary>
        /// Builds a field with drop-out construction and a kind item. Operations come as type and
        /// content pairs, so an odd trailing element is skipped; with three strings, only the first
        /// pair is added.
        /// </summary>
        public static Field NewField(string name, Rectangle location, string kind, params string[] operations)
        {
            var field = new Field { Name = name, Location = location };
            field.Construction.Type = "FormFix/DropOut";
            field.OtherDataItems.Add(Item("Pegasus/Type", kind));
            for (int i = 0; i + 1 < operations.Length; i += 2)
                field.Operations.Add(Item(operations[i], operations[i + 1]));
            return field;
        }

        /// <summary>
        /// Adds one form with its fields and a single 1-bit template image drawn by the given
        /// action. The form's own definition is written between Lock and Unlock.
        /// </summary>
        static void AddForm(FormDirector director, FormSetFile set, string name, Action<Graphics> draw, params Field[] fields)
        {
            var form = (FormDefinitionFile)set.CreateNewForm();
            form.Name = name;
            foreach (Field field in fields)
                form.Fields.Add(field);
            var image = new TemplateImage(director);
            using (Bitmap template = BitonalPicture(draw))
                image.Bitmap = template;
            form.TemplateImages.Add(image);
            form.Lock();
            form.Write();
            form.Unlock();
        }

        /// <summary>
        /// Writes a form set with the application (its fields as given, or the standard ones) and
        /// the invoice; page enhancement as given.
        /// </summary>
        public static string Write(string folder, string pageEnhancement = null, params Field[] applicationFields)
        {
            // With no fields given, the application gets six standard fields; Kind reuses the
            // agree box and Broken reuses the decline box. The processor tests expect Broken's
            // "Nonsense" OMR content to end in a field error while the other fields read normally.
            if (applicationFields.Length == 0)
                applicationFields = new[]
                {
                    NewField("Name", NameBox, "ICR", "SmartZoneICR/Recognition", ""),
                    NewField("Agree", AgreeBox, "OMR", "FormFix/OMR", "StaticFieldLocation"),
                    NewField("Decline", DeclineBox, "OMR", "FormFix/OMR", ""),
                    NewField("Signature", SignatureBox, "Clip", "ScanFix/Enhancement", "Despeckle"),
                    NewField("Kind", AgreeBox, "FTCP", "FormFix/FieldTypeClassificationProcessor", ""),
                    NewField("Broken", DeclineBox, "OMR", "FormFix/OMR", "Nonsense"),
                };
            // The set file always goes to forms.xml in the folder, so a second Write into the same
            // folder uses the same path.
            string path = Path.Combine(folder, "forms.xml");
            using (var director = new FormDirector())
            using (var set = new FormSetFile(director))
            {
                set.Filename = path;
                set.Name = "Office";
                set.Identification.Type = "FormFix/Identification";
                set.Identification.Content = "Standard";
                // Null leaves the set without a page-level enhancement. Any other value, such as
                // "Binarize", is added to the set as a ScanFix enhancement operation.
                if (pageEnhancement != null)
                    set.Operations.Add(Item("ScanFix/Enhancement", pageEnhancement));
                // Both forms are written first and the set itself last, all while the same
                // director is open.
                AddForm(director, set, "Application", DrawApplication, applicationFields);
                AddForm(director, set, "Invoice", DrawInvoice);
                set.Lock();
                set.Write();
                set.Unlock();
            }
            return path;
        }
    }
}
