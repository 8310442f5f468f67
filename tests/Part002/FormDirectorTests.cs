/*
 * Exercises the form-set library: start-up logging, the about box, licensing input checks, writing
 * and reading a form set file, image conversions and field clipping, file locks and hash codes.
 * Picture makes a bitmap whose every pixel is computed from its position, and AssertSamePixels
 * compares it with read-back or clipped copies. WriteFormSet saves a set with one form to the
 * temporary folder. Files are written under a lock, form before set, and read back through new
 * FormSetFile objects on the same FormDirector. Each test disposes the director and the images it
 * creates.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Drarivan.FormDirectorSdk;
using Xunit;

namespace Drarivan.Tests.Part002
{
    public class FormDirectorTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance; Dispose deletes it along with its contents.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "fd-" + Guid.NewGuid().ToString("N"));

        public FormDirectorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Red is x * 4 mod 256, green is y * 6 mod 256 and blue is x + y mod 256, so pixel (10, 5)
        /// is (40, 30, 15), and any shift or crop shows up as a mismatch.
        /// </summary>
        static Bitmap Picture(int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(x * 4 % 256, y * 6 % 256, (x + y) % 256));
            // Unequal horizontal and vertical resolutions let the read-back test tell the two
            // apart.
            bitmap.SetResolution(200, 150);
            return bitmap;
        }

        /// <summary>
        /// Walks over actual's size and compares each pixel with expected shifted by the offset, so
        /// actual (0, 0) is checked against expected (7, 3); expected must cover the shifted area,
        /// or GetPixel throws.
        /// </summary>
        static void AssertSamePixels(Bitmap expected, Bitmap actual, int offsetX = 0, int offsetY = 0)
        {
            for (int y = 0; y < actual.Height; y++)
                for (int x = 0; x < actual.Width; x++)
                    Assert.Equal(expected.GetPixel(x + offsetX, y + offsetY).ToArgb(), actual.GetPixel(x, y).ToArgb());
        }

        static DataItem Item(string type, string content)
        {
            var item = new DataItem();
            item.Type = type;
            item.Content = content;
            return item;
        }

        // Writes a form set with one form definition: two fields and a template image.
        string WriteFormSet(FormDirector director, Bitmap picture)
        {
            string setPath = Path.Combine(folder, "set.xml");
            using (var set = new FormSetFile(director))
            {
                set.Filename = setPath;
                set.Name = "Claims";
                set.Identification.Type = "Ident";
                set.Identification.Content = "Fast";
                set.Operations.Add(Item("Setting", "On"));
                // The new form belongs to the set: it is read back as the set's first definition.
                var form = (FormDefinitionFile)set.CreateNewForm();
                form.Name = "Claim form";
                var name = new Field();
                name.Name = "Name";
                name.Location = new Rectangle(5, 6, 20, 10);
                name.Construction.Type = "Box";
                name.Construction.Content = "Text";
                name.Operations.Add(Item("Clip", "Yes"));
                // An item with empty content, which reads back as the empty string.
                name.OtherDataItems.Add(Item("Note", ""));
                form.Fields.Add(name);
                var tick = new Field();
                tick.Name = "Tick";
                tick.Location = new Rectangle(30, 2, 8, 8);
                // Tick has only a name and a location.
                form.Fields.Add(tick);
                var image = new TemplateImage(director);
                image.Bitmap = picture;
                form.TemplateImages.Add(image);
                form.OtherDataItems.Add(Item("Pages", "1"));
                // Each file is written between Lock and Unlock, since Write on an unlocked file
                // throws, and the form is written before the set.
                form.Lock();
                form.Write();
                form.Unlock();
                set.Lock();
                set.Write();
                set.Unlock();
            }
            return setPath;
        }

        [Fact]
        public void StartsAndWritesTheDebugLog()
        {
            string log = Path.Combine(folder, "debug.log");
            using (var director = new FormDirector())
            {
                // The log file is set before debugging is switched on; after disposal the log must
                // hold at least one line.
                director.DebugLogFile = log;
                director.Debug = true;
                director.ErrorLevel = ErrorLevel.Detailed;
            }
            Assert.NotEmpty(File.ReadAllLines(log));
        }

        [Fact]
        public void AboutBoxOpens()
        {
            using (var director = new FormDirector())
            {
                // The helper calls AboutBox and returns the texts of the dialog it shows, and
                // there must be at least one.
                var texts = DialogWatcher.TextsOfDialogShownBy(director.AboutBox);
                Assert.NotEmpty(texts);
            }
        }

#pragma warning disable 618
        [Fact]
        public void LicensingAcceptsKeysAndRejectsWhatTheCodeRejects()
        {
            using (var director = new FormDirector())
            {
                director.Licensing.SetSolutionName("Solution");
                // This call is accepted with uint.MaxValue in the second slot and int.MinValue in
                // the third.
                director.Licensing.SetSolutionKey(1, uint.MaxValue, int.MinValue, 4);
                director.Licensing.SetOEMLicenseKey("key");
                director.Licensing.EvaluationMode = EvaluationMode.Timeout;
                Assert.Equal(EvaluationMode.Timeout, director.Licensing.EvaluationMode);
                // Casting 2 to EvaluationMode is refused with ArgumentException.
                Assert.Throws<ArgumentException>(() => director.Licensing.EvaluationMode = (EvaluationMode)2);
                // One past uint.MaxValue in the third slot, and one below int.MinValue in the
                // first, are both out of range.
                Assert.Throws<ArgumentOutOfRangeException>(() => director.Licensing.SetSolutionKey(1, 2, (long)uint.MaxValue + 1, 4));
                Assert.Throws<ArgumentOutOfRangeException>(() => director.Licensing.SetSolutionKey((long)int.MinValue - 1, 2, 3, 4));
            }
        }
#pragma warning restore 618

        [Fact]
        public void FormSetWrittenReadsBackEqual()
        {
            using (var director = new FormDirector())
            using (var picture = Picture(60, 40))
            {
                string setPath = WriteFormSet(director, picture);
                using (var set = new FormSetFile(director))
                {
                    set.Filename = setPath;
                    // Read fills in the set's own values; the form definition's contents come from
                    // its own Read call below.
                    set.Read();
                    Assert.Equal("Claims", set.Name);
                    // A written set reads back as file version 2.0.
                    Assert.Equal(2.0, set.FileVersion);
                    Assert.Equal("Ident", set.Identification.Type);
                    Assert.Equal("Fast", set.Identification.Content);
                    Assert.Equal("On", set.Operations[0].Content);
                    var form = (FormDefinitionFile)set.FormDefinitions[0];
                    form.Read();
                    Assert.Equal("Claim form", form.Name);
                    Assert.Equal(2, form.Fields.Count);
                    // Fields are found by name or by index.
                    Field name = form.Fields["Name"];
                    Assert.Equal(new Rectangle(5, 6, 20, 10), name.Location);
                    Assert.Equal("Box", name.Construction.Type);
                    Assert.Equal("Text", name.Construction.Content);
                    Assert.Equal("Clip", name.Operations[0].Type);
                    Assert.Equal("", name.OtherDataItems[0].Content);
                    Assert.Equal(new Rectangle(30, 2, 8, 8), form.Fields[1].Location);
                    Assert.Equal("1", form.OtherDataItems[0].Content);
                    TemplateImage image = form.TemplateImages[0];
                    Assert.Equal(60, image.Width);
                    Assert.Equal(40, image.Height);
                    Assert.Equal(200f, image.HorizontalResolution);
                    Assert.Equal(150f, image.VerticalResolution);
                    // The test disposes the bitmap it gets back.
                    using (Bitmap back = image.Bitmap)
                        AssertSamePixels(picture, back);
                }
            }
        }

        [Fact]
        public void ContentReadsBackAsTheCodeEncodesIt()
        {
            string setPath = Path.Combine(folder, "escaped.xml");
            // The content holds two terminated escapes and one unterminated escape at the end.
            File.WriteAllText(setPath, "<FormSet version=\"2.0\" name=\"S\"><Identification type=\"T\" content=\"a~#32;b~#60;~#12\"/></FormSet>");
            using (var director = new FormDirector())
            using (var set = new FormSetFile(director))
            {
                set.Filename = setPath;
                set.Read();
                // Terminated escapes become characters, while the unterminated one stays as
                // written.
                Assert.Equal("a b<~#12", set.Identification.Content);
                // Set in memory, only letters and digits survive: other characters lose their hidden escape prefix.
                set.Identification.Content = "a b";
                Assert.Equal("a32;b", set.Identification.Content);
            }
        }

        [Fact]
        public void TemplateImagesConvertAndFieldsClip()
        {
            using (var director = new FormDirector())
            using (var picture = Picture(50, 30))
            using (var image = new TemplateImage(director))
            using (var fromHbitmap = new TemplateImage(director))
            using (var fromHdib = new TemplateImage(director))
            using (var copy = new TemplateImage(director))
            {
                // There are four routes into a template image: Bitmap, Hbitmap, Hdib taken from
                // another image, and CopyTo.
                image.Bitmap = picture;
                fromHbitmap.Hbitmap = picture.GetHbitmap();
                fromHdib.Hdib = image.Hdib;
                image.CopyTo(copy);
                // Each route must give back the same 50 by 30 pixels.
                foreach (TemplateImage converted in new[] { fromHbitmap, fromHdib, copy })
                    using (Bitmap back = converted.Bitmap)
                    {
                        Assert.Equal(new Size(50, 30), back.Size);
                        AssertSamePixels(picture, back);
                    }
                using (Bitmap back = Image.FromHbitmap(image.Hbitmap))
                    AssertSamePixels(picture, back);

                var field = new Field();
                // The field's location crops a 12 by 9 area at (7, 3), checked through the Bitmap,
                // Hbitmap and Hdib clip calls.
                field.Location = new Rectangle(7, 3, 12, 9);
                using (Bitmap clip = field.ClipBitmap(director, picture))
                {
                    Assert.Equal(new Size(12, 9), clip.Size);
                    AssertSamePixels(picture, clip, 7, 3);
                }
                using (Bitmap clip = Image.FromHbitmap(field.ClipHbitmap(director, picture.GetHbitmap())))
                    AssertSamePixels(picture, clip, 7, 3);
                using (var clipped = new TemplateImage(director))
                {
                    clipped.Hdib = field.ClipHdib(director, image.Hdib);
                    using (Bitmap clip = clipped.Bitmap)
                        AssertSamePixels(picture, clip, 7, 3);
                }
                // A new bitmap carries no resolution under Mono: it is taken at 96 dpi, as on Windows.
                using (var fresh = new TemplateImage(director))
                {
                    fresh.Bitmap = new Bitmap(60, 30);
                    using (Bitmap back = fresh.Bitmap)
                    using (Bitmap clip = field.ClipBitmap(director, back))
                        Assert.Equal(96f, clip.HorizontalResolution);
                }
            }
        }

        [Fact]
        public void LockedFilesCannotBeLockedAgainOrWrittenUnlocked()
        {
            using (var director = new FormDirector())
            using (var first = new FormSetFile(director))
            using (var second = new FormSetFile(director))
            {
                // Both objects point at the same file, and the first lock blocks the second until
                // it is released.
                first.Filename = second.Filename = Path.Combine(folder, "locked.xml");
                first.Lock();
                Assert.Throws<FileAlreadyLockedException>(() => second.Lock());
                // A failed Lock leaves the object unlocked, so Write then throws
                // FileNotLockedException.
                Assert.False(second.IsLocked);
                Assert.Throws<FileNotLockedException>(() => second.Write());
                first.Unlock();
                second.Lock();
                Assert.True(second.IsLocked);
            }
        }

        [Fact]
        public void HashCodesFollowContentAndImages()
        {
            using (var director = new FormDirector())
            using (var picture = Picture(20, 10))
            using (var set = new FormSetFile(director))
            {
                var form = (FormDefinitionFile)set.CreateNewForm();
                var field = new Field();
                field.Name = "F";
                form.Fields.Add(field);
                var image = new TemplateImage(director);
                image.Bitmap = picture;
                form.TemplateImages.Add(image);
                // Both hash codes stay the same across calls while nothing changes.
                int hash = set.GetHashCode(), template = set.GetTemplateHashCode();
                Assert.Equal(hash, set.GetHashCode());
                Assert.Equal(template, set.GetTemplateHashCode());

                // Changing field content changes the set hash but not the template hash.
                field.Construction.Content = "Other";
                Assert.NotEqual(hash, set.GetHashCode());
                Assert.Equal(template, set.GetTemplateHashCode());

                // Editing one pixel and assigning the bitmap again changes the template hash.
                picture.SetPixel(3, 3, Color.Black);
                image.Bitmap = picture;
                Assert.NotEqual(template, set.GetTemplateHashCode());
            }
        }
    }
}
