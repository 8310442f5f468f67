/*
 * Exercises Document against small PDFs that TestPdf writes into a temporary folder. The tests
 * cover opening from paths, options, buffers and handles, and refusing damaged or missing files.
 * They also cover editing pages, rendering to bitmaps, raw data, EPS, device contexts and DIBs,
 * saving, and metadata. xUnit builds a new instance for each test, so every test gets its own
 * folder and its own initialized PdfXpress engine, and Dispose releases both. Most pixel checks
 * render at 72 dpi, so one pixel is one point, with rows counted down from the top of the page.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Drarivan.PdfXpressSdk;
using Xunit;

namespace Drarivan.Tests.Part001
{
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// The GUID in N format keeps each instance's folder apart from every other.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "pdf-" + Guid.NewGuid().ToString("N"));
        readonly PdfXpress pdfx = new PdfXpress();

        public DocumentTests()
        {
            Directory.CreateDirectory(folder);
            // Initialize must run before any Document is built; EngineTests shows the constructor
            // throwing otherwise.
            pdfx.Initialize();
        }

        public void Dispose()
        {
            pdfx.Dispose();
            // The recursive delete removes every PDF and image the test wrote.
            Directory.Delete(folder, true);
        }

        string TwoPages()
        {
            return TestPdf.Write(folder, "two.pdf", TestPdf.Box(100, 600, 200, 100), "0.5 g 0 0 10 10 re f");
        }

        [Fact]
        public void OpensFromFileOptionsBufferAndHandle()
        {
            string path = TwoPages();
            using (var doc = new Document(pdfx, path))
            {
                Assert.Equal(2, doc.PageCount);
                // The handle overload reads back what SaveToHandle produced, a save-and-reopen
                // round trip without a file on disk.
                IntPtr handle = doc.SaveToHandle(new SaveOptions());
                using (var fromHandle = new Document(pdfx, new OpenOptions(), handle))
                    Assert.Equal(2, fromHandle.PageCount);
            }
            using (var doc = new Document(pdfx, new OpenOptions { Filename = path }))
                Assert.Equal(2, doc.PageCount);
            using (var doc = new Document(pdfx, new OpenOptions(), File.ReadAllBytes(path)))
                Assert.Equal(2, doc.PageCount);
            // A Document built from the engine alone starts with no pages.
            using (var doc = new Document(pdfx))
                Assert.Equal(0, doc.PageCount);

            // The collection accepts both a path and a ready Document, and each adds one entry, so
            // the count is 2 before Remove drops the first.
            pdfx.Documents.Add(path);
            pdfx.Documents.Add(new Document(pdfx, path, ""));
            Assert.Equal(2, pdfx.Documents.Count);
            pdfx.Documents.Remove(pdfx.Documents[0]);
            Assert.Single(pdfx.Documents);
            pdfx.Documents.Clear();
            Assert.Empty(pdfx.Documents);
            // Insert at index 0 works on the emptied list.
            pdfx.Documents.Insert(0, new Document(pdfx));
            Assert.Single(pdfx.Documents);
        }

        [Fact]
        public void DamagedAndMissingFilesAreRefused()
        {
            byte[] good = TestPdf.Build(TestPdf.Box(0, 0, 10, 10));
            // The cross-reference offset points nowhere: only a repair reads the file.
            string text = Encoding.ASCII.GetString(good);
            // LastIndexOf finds the final startxref keyword, and adding its length puts at just
            // past it. The substring therefore keeps the file up to the keyword, and only the
            // offset and the end marker are replaced.
            int at = text.LastIndexOf("startxref\n") + "startxref\n".Length;
            string damagedPath = Path.Combine(folder, "damaged.pdf");
            File.WriteAllText(damagedPath, text.Substring(0, at) + "99999\n%%EOF\n", Encoding.ASCII);
            // Without repair the bad offset raises DamagedFileException. The constructor that also
            // takes true reads the same file and finds its single page.
            Assert.Throws<DamagedFileException>(() => new Document(pdfx, damagedPath));
            using (var repaired = new Document(pdfx, damagedPath, true))
                Assert.Equal(1, repaired.PageCount);

            string garbage = Path.Combine(folder, "garbage.pdf");
            File.WriteAllText(garbage, "no PDF at all");
            // A file with no PDF structure cannot be recovered either, and it raises a different
            // exception from the damaged one.
            Assert.Throws<FileRepairFailedException>(() => new Document(pdfx, garbage, true));
            Assert.Throws<FileNotFoundException>(() => new Document(pdfx, Path.Combine(folder, "missing.pdf")));
        }

        [Fact]
        public void DocumentQueriesComeFromTheFile()
        {
            string portfolio = Path.Combine(folder, "portfolio.pdf");
            // A /Collection dictionary in the catalog marks a PDF as a portfolio, so this one-page
            // file reports IsPortfolio while TwoPages does not.
            File.WriteAllBytes(portfolio, TestPdf.BuildWithCatalog("/Collection << /Type /Collection >>", "0 g"));
            using (var doc = new Document(pdfx, TwoPages()))
            {
                Assert.Equal("1.4", doc.Version);
                Assert.False(doc.Linearized);
                Assert.False(doc.IsPortfolio);
                string linear = Path.Combine(folder, "linear.pdf");
                // Linearized is checked on the file after it has been reopened.
                doc.Save(new SaveOptions { Filename = linear, Linearized = true });
                using (var saved = new Document(pdfx, linear))
                    Assert.True(saved.Linearized);
            }
            using (var doc = new Document(pdfx, portfolio))
                Assert.True(doc.IsPortfolio);
        }

        [Fact]
        public void PagesAreCreatedMovedRotatedAndDeleted()
        {
            using (var doc = new Document(pdfx, TwoPages()))
            {
                PageInfo info = doc.GetInfo(0);
                // With no coordinate system given, page 0 reports a 612 x 792 point media box at
                // the origin, with 72 user-space units per inch.
                Assert.Equal(new[] { 0.0, 0, 612, 792 }, new[] { info.MediaX, info.MediaY, info.MediaWidth, info.MediaHeight });
                Assert.Equal(612, info.ClipWidth);
                Assert.Equal(RotateAngle.Rotate0, info.Rotated);
                Assert.Equal(72, info.UserSpaceResolution);

                // Inserting at index 1 makes the 300 x 400 page the second of three.
                doc.CreatePage(1, new PageOptions { MediaWidth = 300, MediaHeight = 400 });
                Assert.Equal(3, doc.PageCount);
                Assert.Equal(300, doc.GetInfo(1).MediaWidth);

                doc.SetRotationOfPage(1, RotateAngle.Rotate90);
                Assert.Equal(RotateAngle.Rotate90, doc.GetInfo(1).Rotated);
                // In rotated cropped user space a 90 degree turn swaps the sides, so 300 x 400
                // becomes 400 x 300, while the raw media box keeps the unrotated width.
                PageInfo turned = doc.GetInfo(1, PdfCoordinateSystem.RotatedCroppedUserSpace);
                Assert.Equal(400, turned.MediaWidth);
                Assert.Equal(300, turned.MediaHeight);
                Assert.Equal(300, doc.GetInfo(1, PdfCoordinateSystem.RawMediaBox).MediaWidth);

                // Moving index 1 to 2 sends the new page to the end. Moving it back to 0 and
                // deleting index 0 leaves the two original pages, so page 0 is 612 wide again.
                doc.MovePage(1, 2);
                Assert.Equal(300, doc.GetInfo(2).MediaWidth);
                doc.MovePage(2, 0);
                Assert.Equal(300, doc.GetInfo(0).MediaWidth);
                doc.DeletePage(0);
                Assert.Equal(2, doc.PageCount);
                Assert.Equal(612, doc.GetInfo(0).MediaWidth);

                // Page 1's content only fills with the gray operator (0.5 g), so it alone is
                // strictly DeviceGray.
                Assert.False(doc.IsStrictlyDeviceGray(0));
                Assert.True(doc.IsStrictlyDeviceGray(1));

                // Index 5 on a two-page document is out of range, and the exception names
                // pageNumber. DeletePage(2) fails the same way, since the valid indexes are 0 and
                // 1.
                var e = Assert.Throws<ArgumentOutOfRangeException>(() => doc.GetInfo(5));
                Assert.Equal("pageNumber", e.ParamName);
                Assert.Throws<ArgumentOutOfRangeException>(() => doc.DeletePage(2));
            }
        }

        /// <summary>
        /// Counts a pixel as dark only when every channel is under 64 of 255.
        /// </summary>
        static bool IsDark(Color c)
        {
            return c.R < 64 && c.G < 64 && c.B < 64;
        }

        [Fact]
        public void PagesRenderThroughPoppler()
        {
            using (var doc = new Document(pdfx, TwoPages()))
            {
                int rendering = 0, rendered = 0;
                // Each bitmap render must raise PageRendering and PageRendered once. The three
                // bitmap calls below give 3 of each, and the later renders come after these
                // asserts.
                pdfx.PageRendering += (s, e) => rendering++;
                pdfx.PageRendered += (s, e) => rendered++;

                // The box covers x 100-300, y 600-700 of a 612 x 792 page: at 72 dpi rows 92-192 from the top.
                using (Bitmap page = doc.RenderPageToBitmap(0, new RenderOptions { ResolutionX = 72, ResolutionY = 72 }))
                {
                    Assert.Equal(new Size(612, 792), page.Size);
                    // Pixel 200,142 lies inside the box, 50,142 to its left and 200,300 below it.
                    Assert.True(IsDark(page.GetPixel(200, 142)));
                    Assert.False(IsDark(page.GetPixel(50, 142)));
                    Assert.False(IsDark(page.GetPixel(200, 300)));
                }
                // The selection is in points from the top left. 50 x 20 points at 144 dpi (2
                // pixels per point) gives 100 x 40 pixels, and pixel 50,20 maps back to point
                // 125,102, inside the box.
                using (Bitmap part = doc.RenderPageToBitmap(0, new RenderOptions { SelectionX = 100, SelectionY = 92, SelectionWidth = 50, SelectionHeight = 20, ResolutionX = 144, ResolutionY = 144 }))
                {
                    Assert.Equal(new Size(100, 40), part.Size);
                    Assert.True(IsDark(part.GetPixel(50, 20)));
                }
                // 816 x 1056 is 612 x 792 points at 96 dpi, the size produced when no options are
                // passed.
                using (Bitmap page = doc.RenderPageToBitmap(0))
                    Assert.Equal(new Size(816, 1056), page.Size);
                Assert.Equal(3, rendering);
                Assert.Equal(3, rendered);

                ImageDataInfo data = doc.RenderPageToImageData(0, new RenderOptions { ResolutionX = 72, ResolutionY = 72 });
                // The stride is 612 * 3 = 1836 bytes, so byte y * stride + x * 3 is the first
                // channel of pixel x,y: 0 in the box and 255 on the white margin.
                Assert.Equal(612 * 3, data.RawStride);
                Assert.Equal(0, data.ImageData[142 * data.RawStride + 200 * 3]);
                Assert.Equal(255, data.ImageData[142 * data.RawStride + 50 * 3]);
                ImageDataInfo bits = doc.RenderPageToImageData(0, new RenderOptions { ResolutionX = 72, ResolutionY = 72, ReduceToBitonal = true });
                Assert.Equal(1, bits.BitsPerComponent);
                // Bitonal rows pack 8 pixels per byte, most significant bit first. Pixel 200 is
                // bit 0x80 >> 0 of byte 25, and it is cleared where the box is dark.
                Assert.Equal(0, bits.ImageData[142 * bits.RawStride + 200 / 8] & (0x80 >> (200 % 8)));

                byte[] eps = doc.RenderPageToEps(0, new RenderEpsOptions());
                // The bounding box in the header matches the full 612 x 792 page.
                Assert.StartsWith("%!PS-Adobe-3.0 EPSF-3.0\n%%BoundingBox: 0 0 612 792", Encoding.ASCII.GetString(eps, 0, 60));

                // With no destination the page fills the visible area.
                foreach (var options in new[] { new RenderDcOptions { Destination = new Rectangle(0, 0, 306, 396) }, new RenderDcOptions() })
                    using (var target = new Bitmap(306, 396))
                    {
                        using (Graphics g = Graphics.FromImage(target))
                        {
                            g.Clear(Color.White);
                            doc.RenderPageToDeviceContext(0, g, options);
                        }
                        // The half-size 306 x 396 target halves every coordinate. So 100,71 is
                        // page point 200,142 in the box, and 25,71 is 50,142 outside it, with or
                        // without a destination.
                        Assert.True(IsDark(target.GetPixel(100, 71)));
                        Assert.False(IsDark(target.GetPixel(25, 71)));
                    }
            }
        }

        [Fact]
        public void PagesRenderToDibs()
        {
            using (var doc = new Document(pdfx, TwoPages()))
            {
                int dib = doc.RenderPageToDib(0);
                // The returned int is a global memory handle to a packed DIB. Locking it exposes
                // the BITMAPINFOHEADER, with the width at offset 4, the height at 8 and the bit
                // count at 14: here 816 x 1056 at 24 bits for the default render.
                IntPtr p = GlobalLock(new IntPtr(dib));
                Assert.Equal(816, Marshal.ReadInt32(p, 4));
                Assert.Equal(1056, Marshal.ReadInt32(p, 8));
                Assert.Equal(24, Marshal.ReadInt16(p, 14));
                GlobalUnlock(new IntPtr(dib));
                // The caller frees the DIB, after unlocking it.
                GlobalFree(new IntPtr(dib));

                // Reducing to bitonal with ProduceDibSection off gives a 1-bit DIB, read from the
                // same header offset.
                dib = doc.RenderPageToDib(1, new RenderOptions { ProduceDibSection = false, ReduceToBitonal = true });
                Assert.Equal(1, Marshal.ReadInt16(GlobalLock(new IntPtr(dib)), 14));
                GlobalUnlock(new IntPtr(dib));
                GlobalFree(new IntPtr(dib));

                using (var director = new Drarivan.FormDirectorSdk.FormDirector())
                using (var template = new Drarivan.FormDirectorSdk.TemplateImage(director))
                {
                    // CopyPageTo renders into the template image at 72 dpi. Its bitmap therefore
                    // has the page's size in points and the same dark and light pixels as the
                    // bitmap renders.
                    doc.CopyPageTo(template, 0, new RenderOptions { ResolutionX = 72, ResolutionY = 72 });
                    using (Bitmap copied = template.Bitmap)
                    {
                        Assert.Equal(new Size(612, 792), copied.Size);
                        Assert.True(IsDark(copied.GetPixel(200, 142)));
                        Assert.False(IsDark(copied.GetPixel(50, 142)));
                    }
                }
            }
        }

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll")]
        static extern int GlobalUnlock(IntPtr handle);
        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalFree(IntPtr handle);

        [Fact]
        public void SavedDocumentsReopenWithTheSameContent()
        {
            using (var doc = new Document(pdfx, TwoPages()))
            {
                // Index 2 appends the 200 x 200 page after the two existing ones.
                doc.CreatePage(2, new PageOptions { MediaWidth = 200, MediaHeight = 200 });
                string path = Path.Combine(folder, "saved.pdf");
                doc.Save(new SaveOptions { Filename = path });
                // With Overwrite false, saving onto the file just written must fail.
                Assert.Throws<PdfXpressLibraryException>(() => doc.Save(new SaveOptions { Filename = path, Overwrite = false }));
                byte[] buffer = doc.SaveToBuffer(new SaveOptions { Compress = true });
                // Both the file and the compressed buffer must reopen with all three pages, the
                // new page's width and the rendered box.
                foreach (var saved in new[] { new Document(pdfx, path), new Document(pdfx, new OpenOptions(), buffer) })
                    using (saved)
                    {
                        Assert.Equal(3, saved.PageCount);
                        Assert.Equal(200, saved.GetInfo(2).MediaWidth);
                        using (Bitmap page = saved.RenderPageToBitmap(0, new RenderOptions { ResolutionX = 72, ResolutionY = 72 }))
                            Assert.True(IsDark(page.GetPixel(200, 142)));
                    }
            }
        }

        [Fact]
        public void MetadataIsReadWrittenAndSaved()
        {
            string path = Path.Combine(folder, "meta.pdf");
            using (var doc = new Document(pdfx, TwoPages()))
            {
                DocumentMetadata meta = doc.DocumentMetadata;
                // A fresh file has a null title and no metadata items.
                Assert.Null(meta.Title);
                Assert.Equal(0, meta.ItemCount);
                meta.Title = "Quarterly report";
                // A non-ASCII author checks that the text comes back unchanged from the saved
                // file.
                meta.Author = "Zoë";
                Assert.Equal("Zoë", meta.Author);
                Assert.Equal(2, meta.ItemCount);
                // RemoveMetadata under compression strips both items from the buffer copy, while
                // doc itself keeps them for the save below.
                byte[] stripped = doc.SaveToBuffer(new SaveOptions { Compress = true, CompressOptions = new CompressOptions { RemoveMetadata = true } });
                using (var without = new Document(pdfx, new OpenOptions(), stripped))
                    Assert.Equal(0, without.DocumentMetadata.ItemCount);
                doc.Save(new SaveOptions { Filename = path });
            }
            using (var doc = new Document(pdfx, path))
            {
                DocumentMetadata meta = doc.DocumentMetadata;
                Assert.Equal("Quarterly report", meta.Title);
                Assert.Equal("Zoë", meta.Author);
                // Keys come back as Author then Title, not in the order they were set.
                Assert.Equal(new[] { "Author", "Title" }, meta.Keys);
                Assert.Equal("Quarterly report", meta.GetItemProperty("Title"));
                // Reading a key that was never set throws rather than returning null.
                Assert.ThrowsAny<Exception>(() => meta.GetItemProperty("Subject"));
            }
        }
    }
}
