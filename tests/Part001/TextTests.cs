/*
 * Checks text extraction and adding text on single pages. Text writes a content stream that draws
 * one string, and TestPdf.Write puts it on a page of a saved file. A TextFinder then returns the
 * page text, with lines separated by newlines, and TextMatch results turn offsets into words,
 * context and page-space quadrilaterals. The second test adds wrapped text, finds it again, and
 * renders the page to check where the ink falls. It also checks which exceptions bad boxes and bad
 * text raise.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Drarivan.PdfXpressSdk;
using Xunit;

namespace Drarivan.Tests.Part001
{
    public class TextTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "text-" + Guid.NewGuid().ToString("N"));
        readonly PdfXpress pdfx = new PdfXpress();

        public TextTests()
        {
            Directory.CreateDirectory(folder);
            pdfx.Initialize();
        }

        public void Dispose()
        {
            pdfx.Dispose();
            Directory.Delete(folder, true);
        }

        static string Text(string text, int x, int y)
        {
            // Builds PDF text operators: select font F1 at 20 points, move to x, y, and show the
            // string. The text goes between parentheses unescaped, so it must not contain
            // parentheses or backslashes.
            return "BT /F1 20 Tf " + x + " " + y + " Td (" + text + ") Tj ET";
        }

        [Fact]
        public void FindsWordsWithContextAndQuadrilaterals()
        {
            string path = TestPdf.Write(folder, "words.pdf", Text("alpha beta gamma", 100, 700) + " " + Text("delta epsilon", 100, 600));
            using (var doc = new Document(pdfx, path))
            using (TextFinder finder = doc.GetTextFinder(0, new TextFinderOptions()))
            {
                string text = finder.GetText();
                Assert.Equal("alpha beta gamma\ndelta epsilon", text);

                // at is 7, the e of beta; offsets are inclusive, so 7 to 8 matches the two letters
                // et.
                int at = text.IndexOf("et");
                TextMatch part = finder.GetTextMatch(new TextMatchOptions { BeginTextOffset = at, EndTextOffset = at + 1 });
                Assert.Equal("et", part.MatchedText);
                // ReturnCompleteWords widens et to beta, and the context after the match runs over
                // the line break into delta.
                TextMatch match = finder.GetTextMatch(new TextMatchOptions
                {
                    BeginTextOffset = at,
                    EndTextOffset = at + 1,
                    ReturnCompleteWords = true,
                    NumberOfWordsBeforeMatchToReport = 1,
                    NumberOfWordsAfterMatchToReport = 2,
                });
                Assert.Equal("beta", match.MatchedText);
                Assert.Equal("alpha", match.WordsBefore);
                Assert.Equal("gamma delta", match.WordsAfter);
                // The baseline was at y 700 with a 20-point font, so the word's box has its bottom
                // near 700 and its top above that, and it starts to the right of alpha, past x
                // 140.
                Quadrilateral quad = match.BoundingQuadrilaterals[0];
                Assert.InRange(quad.BottomLeft.Y, 690, 701);
                Assert.InRange(quad.TopLeft.Y, 705, 725);
                Assert.InRange(quad.TopLeft.X, 140, 170);
                Assert.True(quad.TopRight.X - quad.TopLeft.X > part.BoundingQuadrilaterals[0].TopRight.X - part.BoundingQuadrilaterals[0].TopLeft.X);

                // gamma begins at 11 and delta at 17, so 11 to 21 covers gamma, the newline and
                // delta; the match spans two lines, one quadrilateral each.
                TextMatch across = finder.GetTextMatch(new TextMatchOptions { BeginTextOffset = text.IndexOf("gamma"), EndTextOffset = text.IndexOf("delta") + 4 });
                Assert.Equal(2, across.BoundingQuadrilaterals.Count);
            }
        }

        [Fact]
        public void AddedTextIsLaidOutFoundAndRendered()
        {
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "blank.pdf", "")))
            {
                var options = new AddTextOptions
                {
                    BoundingBox = new RectangleF(72, 500, 200, 200),
                    FontFamily = Drarivan.PdfXpressSdk.FontFamily.SansSerif,
                    FontSize = 24,
                    FontWeight = FontWeight.Bold,
                    WrapMode = WrapMode.AtWhitespaceOnly,
                    RenderMode = RenderMode.StrokeFill,
                };
                doc.AddText(options, 0, "Added words wrap inside the box");
                using (TextFinder finder = doc.GetTextFinder(0, new TextFinderOptions()))
                {
                    string text = finder.GetText();
                    Assert.Contains("\n", text);
                    // Replacing the line breaks with spaces gives back the input, so wrapping
                    // broke only at spaces.
                    Assert.Equal("Added words wrap inside the box", text.Replace('\n', ' '));
                }
                // At 72 dpi one pixel is one point.
                using (Bitmap page = doc.RenderPageToBitmap(0, new RenderOptions { ResolutionX = 72, ResolutionY = 72 }))
                {
                    // The first line's glyphs sit near the top of the box (792 - 700 = 92 from the top).
                    bool ink = Enumerable.Range(72, 150).Any(x => Enumerable.Range(92, 30).Any(y => page.GetPixel(x, y).R < 128));
                    Assert.True(ink);
                    // A point outside the box, to its right, stays white.
                    Assert.True(page.GetPixel(400, 400).R > 200);
                }

                // A 50-wide box cannot hold a word that has no break in it.
                Assert.Throws<TextOutOfBoundsException>(() => doc.AddText(new AddTextOptions { BoundingBox = new RectangleF(72, 72, 50, 300) }, 0, "unbreakable"));
                // Ten words wrapped at spaces need more lines than a 20-high box can hold.
                Assert.Throws<TextOutOfBoundsException>(() => doc.AddText(new AddTextOptions { BoundingBox = new RectangleF(72, 72, 400, 20), WrapMode = WrapMode.AtWhitespaceOnly }, 0, "one two three four five six seven eight nine ten"));
                // The box reaches x 900, past the page's right edge.
                Assert.Throws<TextBoxExceedsPageBoundsException>(() => doc.AddText(new AddTextOptions { BoundingBox = new RectangleF(500, 72, 400, 20) }, 0, "x"));
                // With default options no font is found for this character, and the call throws.
                Assert.Throws<NoValidFontFoundException>(() => doc.AddText(new AddTextOptions(), 0, "Ω"));
            }
        }
    }
}
