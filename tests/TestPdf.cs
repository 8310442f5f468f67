/*
 * Builds minimal PDF documents as ASCII bytes for tests. Each document has a catalog, a page tree
 * and one font, then a page and a content stream for each content string. A cross-reference table
 * with each object's byte offset and a trailer pointing at the catalog close the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Drarivan.Tests
{
    /// <summary>
    /// Writes small, well-formed PDF files: one page per content stream given, 612 x 792 points,
    /// with Helvetica as font /F1.
    /// </summary>
    static class TestPdf
    {
        public static byte[] Build(params string[] pageContents)
        {
            return BuildWithCatalog("", pageContents);
        }

        /// <summary>The catalog gets the entries given besides /Pages.</summary>
        public static byte[] BuildWithCatalog(string catalogEntries, params string[] pageContents)
        {
            // Object numbers are the list index plus 1: 1 is the catalog, 2 the page tree, 3 the
            // font, then two objects per page. The first page is object 4 with contents 5, and the
            // second is 6 with contents 7.
            var objects = new List<string>();
            var kids = new StringBuilder();
            objects.Add("<< /Type /Catalog /Pages 2 0 R " + catalogEntries + " >>");
            // The page tree's slot is held with null until every page's reference is known, then
            // filled in after the loop.
            objects.Add(null);
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            foreach (string content in pageContents)
            {
                int page = objects.Count + 1;
                kids.Append(page + " 0 R ");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (page + 1) + " 0 R >>");
                // Length is the content's ASCII byte count; the newline between the content and
                // endstream is not counted.
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pageContents.Length + " >>";

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Each offset is taken before its object is appended, so it points at that
                // object's "n 0 obj" line.
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            // The table starts at object 0, the free entry. Each entry line is 20 bytes, with
            // offsets padded to 10 digits.
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        public static string Write(string folder, string name, params string[] pageContents)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, Build(pageContents));
            return path;
        }

        /// <summary>A black rectangle at x, y (points, from the bottom left) of the size given.</summary>
        public static string Box(int x, int y, int width, int height)
        {
            // Sets the fill colour to black RGB, adds the rectangle and fills it.
            return "0 0 0 rg " + x + " " + y + " " + width + " " + height + " re f";
        }
    }
}
