/*
 * Converts a two-page PDF into other document formats and checks that the words of both pages
 * survive each conversion. Where the project can read the format, the result is also converted
 * back to PDF. The constructor builds the book by converting two one-line text files with Txt2Pdf
 * and joining them with MergePdf2. Because xUnit creates the class anew for each test, every test
 * works on its own copy in its own folder. Some results are checked through outside tools, such as
 * soffice for .xls, or by reading the EPUB zip directly.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GeneralConverter;
using Xunit;

namespace ConvertEngine.Tests
{
    /// <summary>
    /// PDF into Word, Excel, text, SVG, EPUB, XPS and HTML, and back into PDF where the project reads
    /// that format.
    /// </summary>
    public class OfficeTests
    {
        private readonly string dir = Helpers.NewFolder();
        /// <summary>
        /// Path of the two-page book: "First page words" on page 1, "Second page words" on page 2.
        /// </summary>
        private readonly string pdf;

        public OfficeTests()
        {
            var pages = new List<string> { Helpers.TextPdf(dir, "one", "First page words"), Helpers.TextPdf(dir, "two", "Second page words") };
            pdf = dir + "book.pdf";
            Converter.MergePdf2(pages, pdf);
        }

        /// <summary>
        /// Checks only that both phrases appear, not their order or where they are placed.
        /// </summary>
        private static void AssertBothPages(string text)
        {
            Assert.Contains("First page words", text);
            Assert.Contains("Second page words", text);
        }

        [Fact]
        public void Pdf2DocAndPdf2DocxOpenAgainThroughWord2Pdf()
        {
            // Both Word forms are written beside the book as book.doc and book.docx.
            Converter.Pdf2Doc(pdf, dir);
            Converter.Pdf2Docx(pdf, dir);
            foreach (string word in new[] { dir + "book.doc", dir + "book.docx" })
            {
                // A separate folder keeps Word2Pdf's book.pdf from overwriting the source
                // book.pdf.
                string outdir = Helpers.NewFolder();
                Converter.Word2Pdf(word, outdir);
                // GetPageCount must read the Word file itself and agree with the page count of the
                // PDF made from it.
                Assert.Equal(Converter.GetPageCount(outdir + "book.pdf"), Converter.GetPageCount(word));
                AssertBothPages(Helpers.PdfText(outdir + "book.pdf"));
            }
        }

        [Fact]
        public void Pdf2TxtWritesTheTextLayer()
        {
            Converter.Pdf2Txt(pdf, dir);
            AssertBothPages(File.ReadAllText(dir + "book.txt"));
        }

        [Fact]
        public void Pdf2SvgWritesAnSvgAPageInAFolder()
        {
            Converter.Pdf2Svg(pdf, dir);
            // The pages go into a folder named after the stem. Page 1 is page.svg and page 2 is
            // page_2.svg.
            Assert.Equal(new[] { "page.svg", "page_2.svg" }, Directory.GetFiles(dir + "book").Select(Path.GetFileName).OrderBy(n => n));
            Assert.Contains("<svg", File.ReadAllText(dir + "book/page_2.svg"));
            // The first page keeps Txt2Pdf's A4 size of 595 × 842 points.
            Assert.Contains("width=\"595pt\" height=\"842pt\"", File.ReadAllText(dir + "book/page.svg"));
        }

        [Fact]
        public void Pdf2XlsWritesARowALine()
        {
            Converter.Pdf2Xls(pdf, dir);
            // The first four bytes must be the signature of the binary .xls format, not the zip
            // header used by .xlsx.
            Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, File.ReadAllBytes(dir + "book.xls").Take(4));
            // A private profile folder under dir keeps soffice's settings out of the user's home
            // directory.
            Helpers.Run("soffice", "--headless -env:UserInstallation=file://" + dir + "profile --convert-to csv --outdir " + dir + "csv " + dir + "book.xls");
            string[] rows = File.ReadAllLines(dir + "csv/book.csv");
            // Each phrase must equal a whole CSV line, so each text line sits alone in one cell
            // with no quoting.
            Assert.Contains("First page words", rows);
            Assert.Contains("Second page words", rows);
        }

        [Fact]
        public void Pdf2EpubFlowsTheTextIntoABook()
        {
            Converter.Pdf2Epub(pdf, dir);
            using (ZipArchive epub = new ZipArchive(File.OpenRead(dir + "book.epub")))
            {
                Assert.Equal("application/epub+zip", new StreamReader(epub.GetEntry("mimetype").Open()).ReadToEnd());
                // Text is gathered from every .xhtml entry, so the test does not depend on how
                // Pdf2Epub splits chapters.
                AssertBothPages(string.Concat(epub.Entries.Where(e => e.Name.EndsWith(".xhtml")).Select(e => new StreamReader(e.Open()).ReadToEnd())));
            }
        }

        /// <summary>
        /// A book of two chapters, the spine's order not the manifest's, one name percent-encoded.
        /// </summary>
        [Fact]
        public void Epub2PdfRendersTheSpineInOrder()
        {
            // The manifest lists b before a, but the spine orders a before b. The href of b
            // encodes its space as %20, while the zip entry's name has a real space.
            var files = new Dictionary<string, string>
            {
                ["mimetype"] = "application/epub+zip",
                ["META-INF/container.xml"] = "<container xmlns='urn:oasis:names:tc:opendocument:xmlns:container'><rootfiles><rootfile full-path='OEBPS/book.opf'/></rootfiles></container>",
                ["OEBPS/book.opf"] = "<package xmlns='http://www.idpf.org/2007/opf'><manifest><item id='b' href='text/chapter%202.xhtml'/><item id='a' href='text/one.xhtml'/></manifest>"
                    + "<spine><itemref idref='a'/><itemref idref='b'/></spine></package>",
                ["OEBPS/text/one.xhtml"] = "<html xmlns='http://www.w3.org/1999/xhtml'><body><p>Chapter one</p></body></html>",
                ["OEBPS/text/chapter 2.xhtml"] = "<html xmlns='http://www.w3.org/1999/xhtml'><body><p>Chapter two</p></body></html>"
            };
            using (ZipArchive epub = new ZipArchive(File.Create(dir + "story.epub"), ZipArchiveMode.Create))
                foreach (var file in files)
                    using (StreamWriter w = new StreamWriter(epub.CreateEntry(file.Key).Open()))
                        w.Write(file.Value);
            Converter.Epub2Pdf(dir + "story.epub", dir);
            // Each spine item starts a new page, and the spine order, not the manifest order,
            // decides the page order.
            Assert.Equal(new[] { "Chapter one", "Chapter two", "" }, Helpers.PdfPages(dir + "story.pdf"));
        }

        [Fact]
        public void Pdf2XpsReadsBackThroughXps2Pdf()
        {
            Converter.Pdf2Xps(pdf, dir);
            // GetPageCount also counts the pages of an XPS file.
            Assert.Equal(2, Converter.GetPageCount(dir + "book.xps"));
            string outdir = Helpers.NewFolder();
            Converter.Xps2Pdf(dir + "book.xps", outdir);
            // Ghostscript's XPS draws the text's glyphs as shapes.
            foreach (int page in new[] { 1, 2 })
                Assert.True(Helpers.Ink(outdir + "book.pdf", page) > 100);
        }

        [Fact]
        public void Pdf2HtmlWritesOneFileOfAllPages()
        {
            Converter.Pdf2Html(pdf, dir);
            // A single book.html holds the text of both pages.
            AssertBothPages(File.ReadAllText(dir + "book.html"));
        }
    }
}
