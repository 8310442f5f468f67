using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Drarivan.PdfXpressSdk;

// Starts the PDF engine, makes a PDF with a line of text, opens it, prints its pages' sizes, finds
// a word on page 1, renders page 1 to a PNG, changes the title and saves it.
class Program
{
    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "pdf-example");
        Directory.CreateDirectory(folder);
        string made = Path.Combine(folder, "made.pdf");
        string saved = Path.Combine(folder, "titled.pdf");

        using (PdfXpress pdfx = new PdfXpress())
        {
            pdfx.Initialize();
            Console.WriteLine("PdfXpress " + pdfx.Version + ", worker " + pdfx.Worker);

            using (Document doc = new Document(pdfx))
            {
                doc.CreatePage(0, new PageOptions());
                doc.CreatePage(1, new PageOptions { MediaWidth = 420, MediaHeight = 595 });
                doc.AddText(new AddTextOptions { BoundingBox = new RectangleF(72, 600, 468, 120) }, 0, "Hello from the PDF example");
                doc.Save(new SaveOptions { Filename = made });
            }

            using (Document doc = new Document(pdfx, made))
            {
                Console.WriteLine(made + ": " + doc.PageCount + " pages, PDF " + doc.Version);
                for (int i = 0; i < doc.PageCount; i++)
                {
                    PageInfo info = doc.GetInfo(i);
                    Console.WriteLine("  page " + (i + 1) + ": " + info.MediaWidth + " x " + info.MediaHeight + " points");
                }
                using (TextFinder finder = doc.GetTextFinder(0, new TextFinderOptions()))
                {
                    string text = finder.GetText();
                    int at = text.IndexOf("PDF");
                    TextMatch match = finder.GetTextMatch(new TextMatchOptions { BeginTextOffset = at, EndTextOffset = at + 2, NumberOfWordsBeforeMatchToReport = 2 });
                    PointF corner = match.BoundingQuadrilaterals[0].TopLeft;
                    Console.WriteLine("  page 1 text: \"" + text + "\"; '" + match.MatchedText + "' after '" + match.WordsBefore + "' at " + corner.X + ", " + corner.Y);
                }
                string png = Path.Combine(folder, "page1.png");
                using (Bitmap page = doc.RenderPageToBitmap(0))
                    page.Save(png, ImageFormat.Png);
                Console.WriteLine("  page 1 rendered to " + png);

                doc.DocumentMetadata.Title = "Example";
                doc.Save(new SaveOptions { Filename = saved });
                Console.WriteLine("  saved with title '" + doc.DocumentMetadata.Title + "' to " + saved);
            }
        }
    }
}
