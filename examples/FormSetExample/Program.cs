using System;
using System.Drawing;
using System.IO;
using Drarivan.FormDirectorSdk;

// Writes a form set with one form definition (two fields, a template image), reads it back and
// prints it.
class Program
{
    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "formset-example");
        Directory.CreateDirectory(folder);
        string setPath = Path.Combine(folder, "example.formset");

        using (FormDirector director = new FormDirector())
        {
            using (FormSetFile set = new FormSetFile(director))
            using (Bitmap template = new Bitmap(200, 100))
            {
                template.SetResolution(100, 100);
                using (Graphics g = Graphics.FromImage(template))
                {
                    g.Clear(Color.White);
                    g.DrawRectangle(Pens.Black, 10, 10, 120, 30);
                    g.DrawRectangle(Pens.Black, 150, 10, 20, 20);
                }
                set.Filename = setPath;
                set.Name = "Example";
                FormDefinitionFile form = (FormDefinitionFile)set.CreateNewForm();
                form.Name = "Application";
                Field name = new Field();
                name.Name = "Name";
                name.Location = new Rectangle(10, 10, 120, 30);
                form.Fields.Add(name);
                Field agree = new Field();
                agree.Name = "Agree";
                agree.Location = new Rectangle(150, 10, 20, 20);
                form.Fields.Add(agree);
                TemplateImage image = new TemplateImage(director);
                image.Bitmap = template;
                form.TemplateImages.Add(image);
                form.Lock();
                form.Write();
                form.Unlock();
                set.Lock();
                set.Write();
                set.Unlock();
            }

            using (FormSetFile set = new FormSetFile(director))
            {
                set.Filename = setPath;
                set.Read();
                Console.WriteLine("Form set '" + set.Name + "' (file version " + set.FileVersion + ")");
                foreach (FormDefinitionFile form in set.FormDefinitions)
                {
                    form.Read();
                    Console.WriteLine("  form '" + form.Name + "' in " + form.FullPath);
                    foreach (Field field in form.Fields)
                        Console.WriteLine("    field '" + field.Name + "' at " + field.Location);
                    foreach (TemplateImage image in form.TemplateImages)
                        Console.WriteLine("    template image " + image.Width + "x" + image.Height + " at " + image.HorizontalResolution + " dpi");
                }
            }
        }
    }
}
