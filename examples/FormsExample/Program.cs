using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Drarivan.FormDirectorSdk;
using Drarivan.Forms;

// Makes a template and a filled-in copy of it (a ticked box, a printed name, shifted as a scan
// would be), writes a form set with an OMR, an ICR and a clip field, processes the filled image and
// prints the identification and each field's result.
class Program
{
    const int Width = 850, Height = 1100;

    static void DrawForm(Graphics g)
    {
        g.Clear(Color.White);
        using (var pen = new Pen(Color.Black, 3))
        {
            g.DrawRectangle(pen, 40, 40, Width - 80, Height - 80);
            g.DrawLine(pen, 40, 150, Width - 40, 150);
            g.DrawRectangle(pen, 100, 200, 500, 80);
            g.DrawRectangle(pen, 100, 330, 40, 40);
            g.DrawRectangle(pen, 100, 420, 300, 60);
        }
        using (var font = new Font(FontFamily.GenericSansSerif, 30))
            g.DrawString("APPLICATION", font, Brushes.Black, 60, 70);
    }

    // A 1-bit copy of the picture: the form identification reads bitonal images.
    static Bitmap Bitonal(Bitmap picture)
    {
        var bitonal = new Bitmap(picture.Width, picture.Height, PixelFormat.Format1bppIndexed);
        BitmapData data = bitonal.LockBits(new Rectangle(0, 0, picture.Width, picture.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
        var row = new byte[data.Stride];
        for (int y = 0; y < picture.Height; y++)
        {
            Array.Clear(row, 0, row.Length);
            for (int x = 0; x < picture.Width; x++)
                if (picture.GetPixel(x, y).GetBrightness() > 0.5)
                    row[x / 8] |= (byte)(0x80 >> (x % 8));
            Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
        }
        bitonal.UnlockBits(data);
        bitonal.SetResolution(100, 100);
        return bitonal;
    }

    static Bitmap Template()
    {
        using (var picture = new Bitmap(Width, Height))
        {
            using (Graphics g = Graphics.FromImage(picture))
                DrawForm(g);
            return Bitonal(picture);
        }
    }

    static Bitmap Filled()
    {
        using (var picture = new Bitmap(Width, Height))
        {
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(Color.White);
                g.TranslateTransform(9, 6);
                DrawForm(g);
                using (var pen = new Pen(Color.Black, 4))
                {
                    g.DrawLine(pen, 106, 336, 134, 364);
                    g.DrawLine(pen, 134, 336, 106, 364);
                }
                using (var font = new Font(FontFamily.GenericSansSerif, 32))
                    g.DrawString("SMITH", font, Brushes.Black, 120, 215);
            }
            return Bitonal(picture);
        }
    }

    static DataItem Item(string type, string content)
    {
        return new DataItem { Type = type, Content = content };
    }

    static Field NewField(string name, Rectangle location, string kind, string operation)
    {
        var field = new Field { Name = name, Location = location };
        field.Construction.Type = "FormFix/DropOut";
        field.OtherDataItems.Add(Item("Pegasus/Type", kind));
        if (operation != null)
            field.Operations.Add(Item(operation, ""));
        return field;
    }

    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "forms-example");
        Directory.CreateDirectory(folder);
        string setPath = Path.Combine(folder, "application.formset");

        using (var director = new FormDirector())
        using (var set = new FormSetFile(director))
        using (Bitmap template = Template())
        {
            set.Filename = setPath;
            set.Name = "Applications";
            set.Identification.Type = "FormFix/Identification";
            set.Identification.Content = "Standard";
            var form = (FormDefinitionFile)set.CreateNewForm();
            form.Name = "Application";
            form.Fields.Add(NewField("Name", new Rectangle(100, 200, 500, 80), "ICR", "SmartZoneICR/Recognition"));
            form.Fields.Add(NewField("Agree", new Rectangle(100, 330, 40, 40), "OMR", "FormFix/OMR"));
            form.Fields.Add(NewField("Signature", new Rectangle(100, 420, 300, 60), "Clip", null));
            var image = new TemplateImage(director);
            image.Bitmap = template;
            form.TemplateImages.Add(image);
            form.Lock();
            form.Write();
            form.Unlock();
            set.Lock();
            set.Write();
            set.Unlock();
        }

        using (var processor = new Processor(setPath, new LicenseKeychain()))
        using (Bitmap filled = Filled())
        using (FormResult result = processor.ProcessImage(filled))
        {
            IdentificationResult id = result.IdentificationResult;
            Console.WriteLine("Identification: " + id.State + ", form '" + id.BestMatch.Form.Name + "', confidence " + id.BestMatch.MatchConfidence);
            Console.WriteLine("  shift found: " + id.AffineTransformation.OffsetX + ", " + id.AffineTransformation.OffsetY);
            foreach (FieldResult field in result.FieldResults)
            {
                object value = field.Result;
                if (value is Drarivan.FormFixSdk.OmrFieldResult)
                    value = ((Drarivan.FormFixSdk.OmrFieldResult)value).IsMarked ? "marked" : "not marked";
                else if (value is Drarivan.SmartZoneICRSdk.RecognitionResult)
                    value = "\"" + ((Drarivan.SmartZoneICRSdk.RecognitionResult)value).Text + "\"";
                else if (value is Image)
                    value = "a " + ((Image)value).Width + " x " + ((Image)value).Height + " clip";
                Console.WriteLine("  field " + field.FieldName + ": " + (field.FieldException != null ? "error: " + field.FieldException.Message : value));
            }
        }
    }
}
