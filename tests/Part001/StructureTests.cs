/*
 * Covers page insertion and extraction, bookmark trees, XFDF annotation import and export,
 * hyperlinks and file attachments. Pages are told apart by width: Widths builds a document of
 * blank pages with the given widths, and WidthsOf reads them back, so a page order can be checked
 * as an int array. Reopened saves a document into the test folder and loads the file again, so the
 * assertions on the loaded copy check what was actually written. Each test disposes every document
 * it opens or gets back, before Dispose releases the engine and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Drarivan.PdfXpressSdk;
using Xunit;

namespace Drarivan.Tests.Part001
{
    public class StructureTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "st-" + Guid.NewGuid().ToString("N"));
        readonly PdfXpress pdfx = new PdfXpress();

        public StructureTests()
        {
            Directory.CreateDirectory(folder);
            pdfx.Initialize();
        }

        public void Dispose()
        {
            pdfx.Dispose();
            Directory.Delete(folder, true);
        }

        // A document whose pages are as wide as given.
        Document Widths(params int[] widths)
        {
            var doc = new Document(pdfx);
            // Page i is created at index i, so the pages come out in argument order; for example,
            // Widths(100, 200, 300) gives three pages of width 100, 200 and 300. The caller owns
            // and disposes the document.
            for (int i = 0; i < widths.Length; i++)
                doc.CreatePage(i, new PageOptions { MediaWidth = widths[i] });
            return doc;
        }

        static int[] WidthsOf(Document doc)
        {
            // MediaWidth is cast to int, which matches the whole-number widths these tests set.
            return Enumerable.Range(0, doc.PageCount).Select(p => (int)doc.GetInfo(p).MediaWidth).ToArray();
        }

        /// <summary>
        /// Saves the document under name in the test folder and returns a new Document read from
        /// that file; the caller disposes it, and doc stays open.
        /// </summary>
        Document Reopened(Document doc, string name)
        {
            string path = Path.Combine(folder, name);
            doc.Save(new SaveOptions { Filename = path });
            return new Document(pdfx, path);
        }

        [Fact]
        public void PagesAreInsertedAndExtracted()
        {
            using (Document source = Widths(100, 200, 300))
            using (Document target = Widths(612, 612))
            {
                // A bookmark to source page 1, to check that it travels with the inserted pages.
                source.AddBookmarkChild(source.GetBookmarkRoot(), new BookmarkContextBuilder("Second", 1).Build(source));
                var options = new InsertPagesOptions { SourceDocument = source, InsertAtPageNumber = 1 };
                // PageRange takes a start and a count: source pages 1 and 2 (widths 200 and 300)
                // go in before target page 1, giving 612, 200, 300, 612.
                options.PageList.Add(new PageRange(1, 2));
                target.InsertPages(options);
                Assert.Equal(new[] { 612, 200, 300, 612 }, WidthsOf(target));
                // The copied bookmark keeps its title, and its page reads 1, the target index
                // where source page 1 landed.
                BookmarkContext copied = target.GetBookmarkChild(target.GetBookmarkRoot());
                Assert.Equal("Second", copied.Title);
                Assert.Equal(1, copied.ActionPageNumber);

                // No ranges: every page; -1: after the last page.
                target.InsertPages(new InsertPagesOptions { SourceDocument = source, InsertAtPageNumber = -1, IncludeSourceBookmarks = false });
                // IncludeSourceBookmarks is false, so no second copy of the bookmark is added; all
                // three source pages follow the four pages already there.
                Assert.Equal(new[] { 612, 200, 300, 612, 100, 200, 300 }, WidthsOf(target));

                // This handler cancels every later insert on target, so the next call leaves the
                // seven pages as they are.
                target.CancelInsertPages += (s, e) => e.Cancel = true;
                target.InsertPages(new InsertPagesOptions { SourceDocument = source, InsertAtPageNumber = 0 });
                Assert.Equal(7, target.PageCount);

                var single = new ExtractPagesOptions();
                // Two one-page ranges, pages 0 and 2, go into a single document by default.
                single.PageList.Add(new PageRange(0, 1));
                single.PageList.Add(new PageRange(2, 1));
                List<Document> one = source.ExtractPages(single);
                Assert.Single(one);
                Assert.Equal(new[] { 100, 300 }, WidthsOf(one[0]));

                // OnePagePerDocument returns one document per page: here two, for pages 1 and 2.
                var each = new ExtractPagesOptions { OnePagePerDocument = true };
                each.PageList.Add(new PageRange(1, 2));
                List<Document> two = source.ExtractPages(each);
                Assert.Equal(new[] { 200, 300 }, two.Select(d => WidthsOf(d).Single()).ToArray());
                // Extracted documents belong to the caller and are disposed here.
                foreach (Document d in one.Concat(two))
                    d.Dispose();
            }
        }

        // The values of a bookmark to add.
        class BookmarkContextBuilder
        {
            /// <summary>
            /// Holds a title and a target page until Build creates the bookmark through the
            /// document that it will be added to.
            /// </summary>
            readonly string title;
            readonly int page;

            public BookmarkContextBuilder(string title, int page)
            {
                this.title = title;
                this.page = page;
            }

            public BookmarkContext Build(Document doc)
            {
                BookmarkContext context = doc.CreateBookmark();
                context.Title = title;
                context.ActionPageNumber = page;
                return context;
            }
        }

        [Fact]
        public void BookmarksAreWalkedChangedAndRemoved()
        {
            using (Document doc = Widths(612, 612, 612))
            {
                BookmarkContext root = doc.GetBookmarkRoot();
                // The root of a fresh document has no child, so GetBookmarkChild returns null.
                Assert.Null(doc.GetBookmarkChild(root));
                BookmarkContext chapter = doc.CreateBookmark();
                chapter.Title = "Chapter";
                chapter.ActionPageNumber = 1;
                chapter.Color = Color.FromArgb(255, 0, 0);
                chapter.Style = BookmarkStyles.Bold;
                chapter.DestinationFit = DestinationFit.Zoom;
                chapter.DestinationTop = 500;
                chapter.DestinationZoomFactor = 2;
                doc.AddBookmarkChild(root, chapter);
                // The added bookmark is fetched back from the root and used as the anchor for the
                // next two additions.
                BookmarkContext first = doc.GetBookmarkChild(root);
                // Appendix becomes the next sibling of Chapter, and Section becomes Chapter's
                // first child, giving Chapter with Section under it, then Appendix.
                doc.AddBookmarkSibling(first, new BookmarkContextBuilder("Appendix", 2).Build(doc));
                doc.AddBookmarkChild(first, new BookmarkContextBuilder("Section", 1).Build(doc));

                using (Document saved = Reopened(doc, "bookmarks.pdf"))
                {
                    BookmarkContext c = saved.GetBookmarkChild(saved.GetBookmarkRoot());
                    Assert.Equal("Chapter", c.Title);
                    Assert.Equal(1, c.ActionPageNumber);
                    // Only the red channel of the colour is checked after the round trip.
                    Assert.Equal(255, c.Color.R);
                    Assert.Equal(BookmarkStyles.Bold, c.Style);
                    Assert.Equal(500, c.DestinationTop);
                    Assert.Equal(2, c.DestinationZoomFactor);
                    BookmarkContext section = saved.GetBookmarkChild(c);
                    Assert.Equal("Section", section.Title);
                    // Section sits one level under a top-level bookmark and reads Indention 1.
                    Assert.Equal(1, section.Indention);
                    BookmarkContext appendix = saved.GetBookmarkSibling(c);
                    Assert.Equal("Appendix", appendix.Title);
                    // Appendix is the last top-level bookmark, so it has no sibling.
                    Assert.Null(saved.GetBookmarkSibling(appendix));

                    // Setting properties on a fetched context changes the document: the later
                    // lookup sees the new title and page.
                    appendix.Title = "Annex";
                    appendix.ActionPageNumber = 0;
                    // Removing Chapter also removes its child, so the Section context reports that
                    // it no longer exists.
                    saved.RemoveBookmark(c);
                    Assert.False(section.Exists);
                    BookmarkContext only = saved.GetBookmarkChild(saved.GetBookmarkRoot());
                    Assert.Equal("Annex", only.Title);
                    Assert.Equal(0, only.ActionPageNumber);
                    Assert.Null(saved.GetBookmarkSibling(only));
                }
            }
        }

        static byte[] Xfdf(string annots)
        {
            // Wraps the annotation elements in an XFDF root and returns UTF-8 bytes; annots is
            // inserted as is, so it must already be escaped XML.
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><xfdf xmlns=\"http://ns.adobe.com/xfdf/\"><annots>" + annots + "</annots></xfdf>");
        }

        [Fact]
        public void AnnotationsTravelAsXfdf()
        {
            using (Document doc = Widths(612, 612))
            {
                // A named square with escaped text on page 0, and an unnamed text note on page 1.
                doc.ImportXfdf(new XfdfOptions(), Xfdf(
                    "<square page=\"0\" rect=\"100,100,200,200\" name=\"A1\" color=\"#FF0000\"><contents>Box &amp; note</contents></square>" +
                    "<text page=\"1\" rect=\"10,10,30,30\"/>"));
                Assert.Equal(1, doc.GetAnnotationCount(0));
                Assert.Equal("A1", doc.GetAnnotationName(0, 0));
                // An annotation imported without a name reports the empty string.
                Assert.Equal("", doc.GetAnnotationName(1, 0));
                Assert.Equal("Text", doc.GetAnnotationSubtype(1, 0));

                int asked = 0;
                var exported = new List<string>();
                // For this document of two pages with one annotation each, ContinueExport is
                // raised twice; ExportedAnnotation reports page and type in export order.
                doc.ContinueExport += (s, e) => asked++;
                doc.ExportedAnnotation += (s, e) => exported.Add(e.PageNumber + ":" + e.AnnotationType);
                byte[] xfdf = doc.ExportXfdf(new XfdfOptions());
                Assert.Equal(2, asked);
                Assert.Equal(new[] { "0:Square", "1:Text" }, exported);
                // With default options the export is decoded as UTF-16, and the ampersand stays
                // escaped in the XML.
                Assert.Contains("Box &amp; note", Encoding.Unicode.GetString(xfdf));

                using (Document copy = Widths(612, 612))
                {
                    // Importing the exported bytes into a fresh document restores the name, the
                    // subtype and the page-1 annotation.
                    copy.ImportXfdf(new XfdfOptions(), xfdf);
                    Assert.Equal("A1", copy.GetAnnotationName(0, 0));
                    Assert.Equal("Square", copy.GetAnnotationSubtype(0, 0));
                    Assert.Equal(1, copy.GetAnnotationCount(1));
                }

                // WhichPage limits the export to page 1, and the encoding name makes the bytes
                // decodable as UTF-8.
                byte[] one = doc.ExportXfdf(new XfdfOptions { WhichPage = 1, WhichEncodingName = "UTF-8" });
                Assert.DoesNotContain("square", Encoding.UTF8.GetString(one));
                // The arguments are the page, then the annotation index on that page.
                doc.DeleteAnnotation(0, 0);
                Assert.Equal(0, doc.GetAnnotationCount(0));
            }
        }

        [Fact]
        public void HyperlinksAreAddedChangedAndDeleted()
        {
            using (Document doc = Widths(612))
            {
                // RectangleF takes x, y, width and height, and the same values come back after the
                // save and reload.
                doc.AddHyperlink(0, new Hyperlink { URI = "http://example.com/a", BoundingBox = new RectangleF(72, 700, 100, 20) });
                Assert.Equal(1, doc.GetHyperlinkCount(0));
                using (Document saved = Reopened(doc, "links.pdf"))
                {
                    Hyperlink link = saved.GetHyperlink(0, 0);
                    Assert.Equal("http://example.com/a", link.URI);
                    Assert.Equal(new RectangleF(72, 700, 100, 20), link.BoundingBox);
                    // Setting URI and BoundingBox on the fetched link changes the page: fetching
                    // it again returns the new values.
                    link.URI = "http://example.com/b";
                    link.BoundingBox = new RectangleF(50, 600, 40, 10);
                    Hyperlink again = saved.GetHyperlink(0, 0);
                    Assert.Equal("http://example.com/b", again.URI);
                    Assert.Equal(new RectangleF(50, 600, 40, 10), again.BoundingBox);
                    // DeleteHyperlink takes the page, then the link index.
                    saved.DeleteHyperlink(0, 0);
                    Assert.Equal(0, saved.GetHyperlinkCount(0));
                }
            }
        }

        [Fact]
        public void AttachmentsReadBackByteForByte()
        {
            // The 3000 bytes are i * 7 truncated to a byte; for example, i = 40 gives 280, stored
            // as 24.
            byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            using (Document doc = Widths(612))
            {
                doc.AddAttachment(new PdfDocumentAttachment
                {
                    Name = "data.bin", FileData = data, MIMEType = "application/octet-stream", Description = "Numbers",
                    CreationDate = "D:20240101120000Z",
                });
                // A zero-length attachment must also survive the round trip.
                doc.AddAttachment(new PdfDocumentAttachment { Name = "empty.txt", FileData = new byte[0] });
                Assert.Equal(2, doc.GetAttachmentCount());
                using (Document saved = Reopened(doc, "attached.pdf"))
                {
                    Assert.Equal(2, saved.GetAttachmentCount());
                    PdfDocumentAttachment a = saved.GetAttachment(0);
                    Assert.Equal("data.bin", a.Name);
                    Assert.Equal(data, a.FileData);
                    Assert.Equal("application/octet-stream", a.MIMEType);
                    Assert.Equal("Numbers", a.Description);
                    Assert.Equal("D:20240101120000Z", a.CreationDate);
                    // The expected compressed size equals the 3000 raw bytes.
                    Assert.Equal(3000, a.CompressedSize);
                    // CheckSum is compared, ignoring case, with the hex MD5 of the raw data.
                    Assert.Equal(BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant(), a.CheckSum.ToLowerInvariant());
                    Assert.Empty(saved.GetAttachment(1).FileData);

                    // Changing the description on the fetched attachment shows up in a new
                    // GetAttachment call.
                    a.Description = "Changed";
                    Assert.Equal("Changed", saved.GetAttachment(0).Description);
                    // After index 1 is deleted, only data.bin is left.
                    saved.DeleteAttachment(1);
                    Assert.Equal(1, saved.GetAttachmentCount());
                }
            }
        }
    }
}
