/*
 * Places images on pages and reads them back, using blank PDFs written to a temporary folder for
 * each test. Input comes in several forms built here: raw RGB and palette ImageDataInfo, JPEG and
 * PNG bytes, a PNG file, and a global memory handle from Global. The tests also cover thumbnails,
 * extracted images, text and source-document watermarks, and PDF/A conversion with a minimal ICC
 * profile.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Drarivan.PdfXpressSdk;
using Xunit;

namespace Drarivan.Tests.Part001
{
    public class ImageTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "img-" + Guid.NewGuid().ToString("N"));
        readonly PdfXpress pdfx = new PdfXpress();

        public ImageTests()
        {
            Directory.CreateDirectory(folder);
            pdfx.Initialize();
        }

        public void Dispose()
        {
            pdfx.Dispose();
            Directory.Delete(folder, true);
        }

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalAlloc(uint flags, UIntPtr size);
        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalLock(IntPtr handle);
        [DllImport("kernel32.dll")]
        static extern int GlobalUnlock(IntPtr handle);

        /// <summary>
        /// Copies the bytes into newly allocated global memory and returns the handle unlocked, for
        /// the handle overloads of AddImage and CreateThumbnail.
        /// </summary>
        static IntPtr Global(byte[] data)
        {
            IntPtr handle = GlobalAlloc(0x42, new UIntPtr((uint)data.Length));
            Marshal.Copy(data, 0, GlobalLock(handle), data.Length);
            GlobalUnlock(handle);
            return handle;
        }

        /// <summary>
        /// Encodes a solid 24-bit bitmap of one colour, width x height pixels, as PNG bytes.
        /// </summary>
        static byte[] Png(Color color, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (var stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        static ImageDataInfo RawRed()
        {
            // 10 x 10 pixels at 3 bytes each gives a RawStride of 30. Setting every third byte
            // from index 0 fills only the red channel, so the image is pure red.
            var data = new byte[10 * 10 * 3];
            for (int i = 0; i < data.Length; i += 3)
                data[i] = 255;
            return new ImageDataInfo { DataFormat = ImageDataFormat.Raw, ColorSpace = ImageColorSpace.Rgb, BitsPerComponent = 8, Width = 10, Height = 10, RawStride = 30, ImageData = data, XResolution = 72, YResolution = 72 };
        }

        /// <summary>
        /// At 72 dpi one pixel is one point, and yFromTop counts down from the top, so PDF y
        /// becomes 792 - y.
        /// </summary>
        static Color Pixel(Document doc, int x, int yFromTop)
        {
            using (Bitmap page = doc.RenderPageToBitmap(0, new RenderOptions { ResolutionX = 72, ResolutionY = 72 }))
                return page.GetPixel(x, yFromTop);
        }

        [Fact]
        public void ImagesShowWhereTheyArePlaced()
        {
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "blank.pdf", "")))
            {
                doc.AddImage(0, 100, 600, 100, 100, ImageFitSettings.Stretch, RawRed());
                // The image covers x 100-200 and y 600-700 in PDF space. Pixel 150,142 is point
                // 150,650, inside it, and 250,142 lies to its right.
                Assert.Equal(Color.FromArgb(255, 0, 0), Pixel(doc, 150, 142));
                Assert.Equal(Color.FromArgb(255, 255, 255), Pixel(doc, 250, 142));

                // Clipped to its red left half, the image's blue right half is not placed.
                ImageDataInfo halves = RawRed();
                for (int y = 0; y < 10; y++)
                    for (int x = 5; x < 10; x++)
                    {
                        // Columns 5-9 turn blue: the red byte is cleared and the blue byte is set.
                        halves.ImageData[y * 30 + x * 3] = 0;
                        halves.ImageData[y * 30 + x * 3 + 2] = 255;
                    }
                halves.ClipWidth = 5;
                doc.AddImage(0, 100, 450, 100, 100, ImageFitSettings.Stretch, halves);
                // The 5 kept columns are stretched over all 100 points, so x 190 at y 500, near
                // the right edge of the box, is still red.
                Assert.Equal(Color.FromArgb(255, 0, 0), Pixel(doc, 190, 792 - 500));

                var palette = new ImageDataInfo
                {
                    DataFormat = ImageDataFormat.Raw, ColorSpace = ImageColorSpace.Palette, BitsPerComponent = 8, Width = 4, Height = 4, RawStride = 4,
                    ImageData = Enumerable.Repeat((byte)1, 16).ToArray(), PaletteColorSpace = ImageColorSpace.Rgb, PaletteBitsPerComponent = 8,
                    PaletteLength = 2, Palette = new byte[] { 0, 0, 255, 0, 255, 0 }, XResolution = 72, YResolution = 72,
                };
                // Every index is 1, and entry 1 of the two-entry RGB palette is 0,255,0. So the
                // square at 300-350, 600-650 shows green, not the blue of entry 0.
                doc.AddImage(0, 300, 600, 50, 50, ImageFitSettings.Stretch, palette);
                Assert.Equal(Color.FromArgb(0, 255, 0), Pixel(doc, 325, 167));

                byte[] jpeg;
                using (var bitmap = new Bitmap(new MemoryStream(Png(Color.Blue, 20, 20))))
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Jpeg);
                    jpeg = stream.ToArray();
                }
                doc.AddImage(0, 400, 600, 50, 50, ImageFitSettings.Stretch, new ImageDataInfo { DataFormat = ImageDataFormat.Jpeg, ColorSpace = ImageColorSpace.Rgb, BitsPerComponent = 8, Width = 20, Height = 20, ImageData = jpeg });
                // JPEG is lossy, so only a strong blue channel is checked.
                Assert.True(Pixel(doc, 425, 167).B > 200);

                // A 20 x 10 pixel image at 72 dpi, shrunk into a 10 x 10 point box keeps its proportions: 10 x 5 points, centred.
                string png = Path.Combine(folder, "green.png");
                File.WriteAllBytes(png, Png(Color.Lime, 20, 10));
                doc.AddImage(0, 100, 400, 10, 10, ImageFitSettings.Shrink, png, 0);
                // Centred in the 400-410 box, the 10 x 5 image spans y 402.5-407.5. Row 387 is y
                // 405, which is green, while row 792 - 401 is y 401, below the image and still
                // white.
                Assert.Equal(Color.FromArgb(0, 255, 0), Pixel(doc, 105, 387));
                Assert.True(Pixel(doc, 105, 792 - 401).R > 200);

                doc.AddImage(0, 200, 400, 30, 30, ImageFitSettings.Stretch, Png(Color.Yellow, 5, 5), 0);
                doc.AddImage(0, 300, 400, 30, 30, ImageFitSettings.Stretch, Global(Png(Color.Cyan, 5, 5)), 0);
                // The byte-array and handle overloads each stretch a 5 x 5 image over 30 x 30
                // points, and points 215,415 and 315,415 fall inside them.
                Assert.Equal(Color.FromArgb(255, 255, 0), Pixel(doc, 215, 792 - 415));
                Assert.Equal(Color.FromArgb(0, 255, 255), Pixel(doc, 315, 792 - 415));
            }
        }

        [Fact]
        public void ThumbnailsAreCreatedReadAndDeleted()
        {
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "pages.pdf", "", "", "", "")))
            {
                doc.CreateThumbnail(0, RawRed());
                string png = Path.Combine(folder, "t.png");
                File.WriteAllBytes(png, Png(Color.Red, 6, 4));
                // Each page gets its thumbnail through a different overload: raw data, file, PNG
                // bytes and global handle. Their widths of 10, 6, 7 and 8 tell them apart when
                // read back.
                doc.CreateThumbnail(1, png, 0);
                doc.CreateThumbnail(2, Png(Color.Red, 7, 4), 0);
                doc.CreateThumbnail(3, Global(Png(Color.Red, 8, 4)), 0);
                int[] widths = Enumerable.Range(0, 4).Select(p => doc.ExtractThumbnail(p).Width).ToArray();
                Assert.Equal(new[] { 10, 6, 7, 8 }, widths);
                PdfImage thumb = doc.ExtractThumbnail(0);
                // The first two bytes of the raw red thumbnail are red 255 and green 0.
                Assert.Equal(255, thumb.Data[0]);
                Assert.Equal(0, thumb.Data[1]);
                doc.DeleteThumbnail(0);
                // After deletion the page has no thumbnail, and ExtractThumbnail returns null.
                Assert.Null(doc.ExtractThumbnail(0));
            }
        }

        [Fact]
        public void ExtractedImagesCarryTheirDataAndPlacement()
        {
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "blank.pdf", "")))
            {
                // Asking for an image before ExtractImages has run for the page throws.
                Assert.Throws<ImageHasNotBeenExtractedException>(() => doc.GetExtractedImage(0, 0));
                doc.AddImage(0, 100, 600, 100, 50, ImageFitSettings.Stretch, RawRed());
                Assert.Equal(1, doc.ExtractImages(0, new ExtractImageOptions()));
                PdfImage image = doc.GetExtractedImage(0, 0);
                Assert.Equal(10, image.Width);
                Assert.Equal("DeviceRGB", image.ColorSpace);
                Assert.Equal(24, image.BitsPerPixel);
                Assert.Equal(300, image.Data.Length);
                Assert.Equal(new byte[] { 255, 0, 0 }, image.Data.Take(3).ToArray());
                // Resolution is pixels over the inches placed. 10 pixels across 100 points (about
                // 1.39 inches) is 7.2 dpi, and 10 pixels down 50 points is 14.4 dpi.
                Assert.Equal(7.2, image.ResolutionX, 3);
                Assert.Equal(14.4, image.ResolutionY, 3);
                // Index 1 is invalid because only one image was extracted.
                Assert.Throws<ExtractedImageIndexInvalidException>(() => doc.GetExtractedImage(0, 1));
            }
        }

        [Fact]
        public void WatermarksAreAddedToTheirPagesAndDeleted()
        {
            using (var source = new Document(pdfx, TestPdf.Write(folder, "source.pdf", TestPdf.Box(0, 0, 612, 792))))
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "pages.pdf", "", "")))
            {
                var text = new PageArtifactOptions { ArtifactType = TypeOfArtifact.TextWatermark, Text = "DRAFT", TextSize = 100, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Middle };
                // PageRange(1, 1) limits the text to page 1, so the centre of page 0 stays white.
                text.PageList.Add(new PageRange(1, 1));
                doc.AddWatermark(text);
                using (Bitmap page = doc.RenderPageToBitmap(1, new RenderOptions { ResolutionX = 72, ResolutionY = 72 }))
                    Assert.Contains(Enumerable.Range(150, 300), x => page.GetPixel(x, 396).R < 128);
                Assert.Equal(Color.FromArgb(255, 255, 255), Pixel(doc, 306, 396));

                // Another document's page, at half size and opacity, in the top left corner.
                var stamp = new PageArtifactOptions { ArtifactType = TypeOfArtifact.SourceWatermark, SourceDocument = source, ScaleFactor = 0.5, Opacity = 0.5, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                stamp.PageList.Add(new PageRange(0, 1));
                doc.AddWatermark(stamp);
                Color half = Pixel(doc, 100, 100);
                // The full-page box of the source, scaled by 0.5, covers the top-left 306 x 396
                // points. At half opacity over white its colour lands in the middle range, and
                // point 400,600 lies outside it.
                Assert.InRange(half.R, 100, 160);
                Assert.Equal(Color.FromArgb(255, 255, 255), Pixel(doc, 400, 600));

                // After DeleteWatermark(0), page 0 renders white where the stamp was.
                doc.DeleteWatermark(0);
                Assert.Equal(Color.FromArgb(255, 255, 255), Pixel(doc, 100, 100));
            }
        }

        static byte[] IccProfile()
        {
            // Builds a 132-byte ICC header. Byte 3 sets the big-endian size to 132, and offset 12
            // holds the monitor class, the RGB colour space and the XYZ connection space. Offset
            // 36 holds the acsp signature.
            var icc = new byte[132];
            icc[3] = 132;
            Encoding.ASCII.GetBytes("mntrRGB XYZ ").CopyTo(icc, 12);
            Encoding.ASCII.GetBytes("acsp").CopyTo(icc, 36);
            return icc;
        }

        [Fact]
        public void ConvertedDocumentsCarryAnOutputIntentAndPdfAMetadata()
        {
            string path = Path.Combine(folder, "pdfa.pdf");
            using (var doc = new Document(pdfx, TestPdf.Write(folder, "plain.pdf", TestPdf.Box(0, 0, 10, 10))))
            {
                doc.DocumentMetadata.Title = "Archive";
                doc.ConvertToPdfA(new ConvertOptions { IccProfileData = IccProfile() });
                doc.Save(new SaveOptions { Filename = path, Compress = true });
            }
            string bytes = Encoding.ASCII.GetString(File.ReadAllBytes(path));
            Assert.StartsWith("%PDF-1.4", bytes);
            // Even with Compress set, the saved file keeps version 1.4 and holds no object
            // streams.
            Assert.DoesNotContain("/ObjStm", bytes);
            // The raw bytes must carry the PDF/A output intent, the XMP identification of part 1
            // conformance B and the title.
            Assert.Contains("/GTS_PDFA1", bytes);
            Assert.Contains("<pdfaid:part>1</pdfaid:part><pdfaid:conformance>B</pdfaid:conformance>", bytes);
            Assert.Contains(">Archive<", bytes);
        }
    }
}
