/*
 * Checks file-type lookup and Converter's conversions by building small inputs in a fresh
 * temporary folder, running them through a converter, and reading the resulting PDF back. The PDFs
 * are inspected with external tools through Helpers: pdftotext for text, pdfinfo for size and
 * encryption, and pdftoppm for pixel colours. Many tests create their own source PDFs with
 * Txt2Pdf, so a break in Txt2Pdf shows up across the class. Image and SVG inputs are drawn with
 * System.Drawing or written byte by byte, so no fixture files are needed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GeneralConverter;
using Xunit;
using Type = GeneralConverter.Type;

namespace ConvertEngine.Tests
{
    public class FileTypeTests
    {
        [Fact]
        public void FromExtIgnoresCaseTakesTifAndNeedsTheDot()
        {
            Assert.Equal(Type.PDF, FileType.FromExt(".PDF"));
            Assert.Equal(Type.DOC, FileType.FromExt(".docx"));
            Assert.Equal(Type.TIFF, FileType.FromExt(".tif"));
            Assert.Equal(Type.TIFF, FileType.FromExt(".tiff"));
            // A bare extension without its leading dot is not recognised, so callers must pass
            // what Path.GetExtension returns.
            Assert.Equal(Type.UNKNOWN, FileType.FromExt("pdf"));
            Assert.Equal(Type.UNKNOWN, FileType.FromExt(".abc"));
        }

        [Fact]
        public void IsAvailableFollowsItsBranchOrder()
        {
            // The same source gives different answers for different targets: UNKNOWN can reach PS
            // (1) but not PDF or XML (0).
            Assert.Equal(0, FileType.IsAvailable(Type.UNKNOWN, Type.PDF));
            Assert.Equal(1, FileType.IsAvailable(Type.UNKNOWN, Type.PS));
            Assert.Equal(0, FileType.IsAvailable(Type.UNKNOWN, Type.XML));
            // EXIF output is accepted from TIFF but refused from PNG, so the answer depends on the
            // source as well as the target.
            Assert.Equal(1, FileType.IsAvailable(Type.TIFF, Type.EXIF));
            Assert.Equal(0, FileType.IsAvailable(Type.PNG, Type.EXIF));
            Assert.Equal(1, FileType.IsAvailable(Type.XML, Type.PDF));
            Assert.Equal(0, FileType.IsAvailable(Type.XLS, Type.PDF));
            Assert.Equal(0, FileType.IsAvailable(Type.PDF, Type.DOC));
        }
    }

    public class ConverterTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes into its own empty
        /// folder and the expected file names cannot collide.
        /// </summary>
        private readonly string dir = Helpers.NewFolder();

        [Fact]
        public void AvailableFileNameNumbersFromOne()
        {
            // When the plain name is free it comes back unchanged. Once a.pdf and a-1.pdf exist,
            // the first free suffix is -2, so numbering starts at 1 after a hyphen.
            Assert.Equal(dir + "a.pdf", Converter.AvailableFileName(dir + "a", ".pdf"));
            File.WriteAllText(dir + "a.pdf", "");
            File.WriteAllText(dir + "a-1.pdf", "");
            Assert.Equal(dir + "a-2.pdf", Converter.AvailableFileName(dir + "a", ".pdf"));
        }

        [Fact]
        public void GetPageCountCountsPdfPagesAndFallsBack()
        {
            string pdf = Helpers.TextPdf(dir, "long", Enumerable.Range(1, 80).Select(i => "line " + i).ToArray());
            // Eighty one-line paragraphs overflow one page of Txt2Pdf output, so the PDF counts 2.
            Assert.Equal(2, Converter.GetPageCount(pdf));
            // A .txt file is not parsed as a PDF but still counts as 1 page.
            Assert.Equal(1, Converter.GetPageCount(dir + "long.txt"));
            File.WriteAllText(dir + "broken.pdf", "not a pdf");
            // A .pdf that fails to parse yields 0 rather than an exception.
            Assert.Equal(0, Converter.GetPageCount(dir + "broken.pdf"));
        }

        [Fact]
        public void Txt2PdfWritesALineAParagraphAndFlowsOn()
        {
            string pdf = Helpers.TextPdf(dir, "text", new[] { "first line", "", "third line" }.Concat(Enumerable.Range(4, 60).Select(i => "line " + i)).ToArray());
            // pdftotext ends each page with a form feed, so splitting on '\f' gives the text of
            // each page.
            string[] pages = Helpers.PdfText(pdf).Split('\f');
            // The empty line must survive as its own blank line, so a paragraph break keeps its
            // vertical space.
            Assert.StartsWith("first line\n\nthird line\n", pages[0]);
            Assert.Contains("line 63", pages[1]);
            Assert.DoesNotContain("line 63", pages[0]);
        }

        /// <summary>
        /// Each row pairs a file extension with the converter for it, cast to one delegate type so
        /// the theory can call any of them alike.
        /// </summary>
        public static IEnumerable<object[]> Images()
        {
            yield return new object[] { ".jpg", (Action<string, string>)Converter.Jpg2Pdf };
            yield return new object[] { ".png", (Action<string, string>)Converter.Png2Pdf };
            yield return new object[] { ".gif", (Action<string, string>)Converter.Gif2Pdf };
            yield return new object[] { ".bmp", (Action<string, string>)Converter.Bmp2Pdf };
            yield return new object[] { ".ico", (Action<string, string>)Converter.Icon2Pdf };
            yield return new object[] { ".wmf", (Action<string, string>)Converter.Wmf2Pdf };
        }

        /// <summary>
        /// A red 100×50 image on a page 595 wide and as high as the image's aspect asks, centred.
        /// </summary>
        [Theory]
        [MemberData(nameof(Images))]
        public void ImageBecomesACentredPage(string ext, Action<string, string> convert)
        {
            string fn = dir + "red" + ext;
            using (Bitmap bmp = new Bitmap(100, 50))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.Red);
                // Icons are saved from a GDI icon handle and WMF is written by hand. Every other
                // extension goes to Bitmap.Save with the matching ImageFormat, with .bmp as the
                // last branch.
                if (ext == ".ico")
                    using (FileStream fs = File.Create(fn))
                        Icon.FromHandle(bmp.GetHicon()).Save(fs);
                else if (ext == ".wmf")
                    WriteRedWmf(fn);
                else
                    bmp.Save(fn, ext == ".jpg" ? ImageFormat.Jpeg : ext == ".png" ? ImageFormat.Png : ext == ".gif" ? ImageFormat.Gif : ImageFormat.Bmp);
            }
            // The converter names its output after the input's stem, so every format ends up as
            // red.pdf.
            convert(fn, dir);
            string pdf = dir + "red.pdf";
            Assert.Equal(1, Converter.GetPageCount(pdf));
            // A 2:1 image on a 595-point-wide page gives a height of 595 × 50 / 100 = 297.5
            // points.
            Assert.Equal("Page size:       595 x 297.5 pts", Helpers.Run("pdfinfo", pdf).Split('\n').First(l => l.StartsWith("Page size")));
            // The point (297, 148) is the page's middle. x = 240 lies 57 points left of it,
            // outside a 100-point-wide centred image, which would span 247.5 to 347.5.
            Color centre = Helpers.Pixel(pdf, 1, 297, 148), beside = Helpers.Pixel(pdf, 1, 240, 148);
            Assert.True(centre.R > 200 && centre.G < 60, centre.ToString());
            Assert.True(beside.R > 200 && beside.G > 200, beside.ToString());
        }

        /// <summary>
        /// A placeable WMF 100×50 at 72 units an inch that fills itself red.
        /// </summary>
        private static void WriteRedWmf(string fn)
        {
            ushort[] placeable = { 0xCDD7, 0x9AC6, 0, 0, 0, 100, 50, 72, 0, 0 };
            // Header, a red brush, and a polygon just past the edges (libgdiplus fills no exact one).
            ushort[] records = { 1, 9, 0x300, 36, 0, 1, 13, 0, 0, 7, 0, 0x2FC, 0, 0xFF, 0, 0, 4, 0, 0x12D, 0,
                13, 0, 0x538, 1, 4, 0xFFFF, 0xFFFF, 101, 0xFFFF, 101, 51, 0xFFFF, 51, 3, 0, 0 };
            using (BinaryWriter w = new BinaryWriter(File.Create(fn)))
            {
                // Writes the header words, then one word equal to the XOR of all of them, then the
                // records. BinaryWriter writes each ushort little-endian.
                foreach (ushort u in placeable.Concat(new[] { placeable.Aggregate((a, b) => (ushort)(a ^ b)) }).Concat(records))
                    w.Write(u);
            }
        }

        [Fact]
        public void Exif2PdfTablesTheTags()
        {
            using (Bitmap bmp = new Bitmap(8, 8))
                bmp.Save(dir + "photo.jpg", ImageFormat.Jpeg);
            byte[] jpg = File.ReadAllBytes(dir + "photo.jpg");
            // An APP1 segment whose one IFD entry is Make (0x010F) = "TestCam".
            byte[] app1 = { 0xFF, 0xE1, 0, 42, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0,
                1, 0, 0x0F, 0x01, 2, 0, 8, 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0, (byte)'T', (byte)'e', (byte)'s', (byte)'t', (byte)'C', (byte)'a', (byte)'m', 0 };
            // The segment goes in after the first two bytes, the JPEG start-of-image marker, so it
            // becomes the file's first segment.
            File.WriteAllBytes(dir + "photo.jpg", jpg.Take(2).Concat(app1).Concat(jpg.Skip(2)).ToArray());
            Converter.Exif2Pdf(dir + "photo.jpg", dir);
            // The EXIF table is written beside the image as <stem>_Exif.pdf.
            string text = Helpers.PdfText(dir + "photo_Exif.pdf");
            Assert.Contains("Field Name", text);
            // The tag 0x010F appears in decimal, 271.
            Assert.Contains("271", text);
            Assert.Contains("TestCam", text);
        }

        [Fact]
        public void Svg2PdfRastersAPageOfTheSvgSize()
        {
            string pdf = Helpers.SvgPdf(dir, "shape");
            Assert.Contains("Page size:       144 x 72 pts", Helpers.Run("pdfinfo", pdf));
            // The sample points sit in the middle of each 72-point half. The exact colour match
            // shows the raster is neither blended nor shifted.
            Assert.Equal(Color.FromArgb(255, 0, 0), Helpers.Pixel(pdf, 1, 36, 36));
            Assert.Equal(Color.FromArgb(0, 0, 255), Helpers.Pixel(pdf, 1, 108, 36));
        }

        [Fact]
        public void Xml2PdfRefusesAFileThatIsNotSvg()
        {
            File.WriteAllText(dir + "note.xml", "<note><to>you</to></note>");
            File.WriteAllText(dir + "junk.svg", "not xml");
            // Both cases return false instead of throwing: XML whose root is not svg, and an .svg
            // that is not XML at all.
            Assert.False(Converter.Xml2Pdf(dir + "note.xml", dir));
            Assert.False(Converter.Svg2Pdf(dir + "junk.svg", dir));
            // Neither refusal may leave a partial PDF behind.
            Assert.Empty(Directory.GetFiles(dir, "*.pdf"));
        }

        [Fact]
        public void MergePdfJoinsInOrderAndSkipsMissingFiles()
        {
            // The missing file sits between two real ones, so the order of the rest and the
            // skipping are checked together.
            var list = new List<string> { Helpers.TextPdf(dir, "one", "alpha"), dir + "missing.pdf", Helpers.TextPdf(dir, "two", "beta") };
            Converter.MergePdf(list, dir, "merged");
            // MergePdf2 is run twice on the same target path.
            Converter.MergePdf2(list, dir + "exact.pdf");
            Converter.MergePdf2(list, dir + "exact.pdf");
            foreach (string pdf in new[] { dir + "merged.pdf", dir + "exact.pdf" })
                Assert.Equal(new[] { "alpha", "beta", "" }, Helpers.PdfPages(pdf));
            // The second run must overwrite exact.pdf rather than pick a free numbered name.
            Assert.False(File.Exists(dir + "exact-1.pdf"));
        }

        [Fact]
        public void SplitPdfNamesEachFileByItsRanges()
        {
            var list = new List<string> { Helpers.TextPdf(dir, "a", "one"), Helpers.TextPdf(dir, "b", "two"), Helpers.TextPdf(dir, "c", "three") };
            Converter.MergePdf2(list, dir + "doc.pdf");
            // Each inner list becomes one output file, and its ranges are copied in the order
            // given, so the second file holds page 3 and then page 1.
            var info = new SplitInfo
            {
                fn = dir + "doc.pdf",
                lstRange = new List<List<Range>>
                {
                    new List<Range> { new Range { from = 1, to = 2 } },
                    new List<Range> { new Range { from = 3, to = 3 }, new Range { from = 1, to = 1 } }
                }
            };
            string outdir = Helpers.NewFolder();
            Converter.SplitPdf(info, outdir);
            // Each file is named from the stem plus its ranges: "1-2" for a span, a single number
            // where from equals to, and commas between ranges. The names are sorted because
            // GetFiles returns them in no fixed order.
            Assert.Equal(new[] { "doc1-2.pdf", "doc3,1.pdf" }, Directory.GetFiles(outdir).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { "one", "two", "" }, Helpers.PdfPages(outdir + "doc1-2.pdf"));
            Assert.Equal(new[] { "three", "one", "" }, Helpers.PdfPages(outdir + "doc3,1.pdf"));
        }

        [Fact]
        public void EncryptPdfLocksWithAesAndDecryptPdfUnlocks()
        {
            string pdf = Helpers.TextPdf(dir, "secret", "hidden words");
            Converter.EncryptPdf(pdf, dir, "user", "owner");
            string locked = dir + "secret_encrypted.pdf";
            // Without a password, or with a wrong one, GetPageCount gives 0 rather than throwing.
            // The user password opens the file.
            Assert.Equal(0, Converter.GetPageCount(locked));
            Assert.Equal(0, Converter.GetPageCount(locked, "wrong"));
            Assert.Equal(1, Converter.GetPageCount(locked, "user"));
            // pdfinfo must report AES with print, copy, change and note permissions all denied.
            Assert.Contains("Encrypted:       yes (print:no copy:no change:no addNotes:no algorithm:AES)", Helpers.Run("pdfinfo", "-upw user " + locked));
            Converter.DecryptPdf(locked, dir, "owner");
            // Decryption appends its suffix to the encrypted file's stem, giving
            // secret_encrypted_decrypted.pdf.
            string open = dir + "secret_encrypted_decrypted.pdf";
            Assert.Contains("Encrypted:       no", Helpers.Run("pdfinfo", open));
            Assert.Equal(new[] { "hidden words", "" }, Helpers.PdfPages(open));
        }

        /// <summary>
        /// OneHtml2Pdf runs apppath\wkhtmltopdf\wkhtmltopdf.exe: here a link to Debian's wkhtmltopdf.
        /// Each of the page's images that wkhtmltopdf may not load adds a warning, more than a pipe
        /// holds in all.
        /// </summary>
        [Fact]
        public void OneHtml2PdfRunsWkhtmltopdf()
        {
            Directory.CreateDirectory(dir + "app/wkhtmltopdf");
            // OneHtml2Pdf looks for the tool under its application path, so a symbolic link places
            // the system binary there.
            Helpers.Run("ln", "-s /usr/bin/wkhtmltopdf " + dir + "app/wkhtmltopdf/wkhtmltopdf.exe");
            File.WriteAllText(dir + "page.html", "<html><body><p>Hello from HTML</p>" + string.Concat(Enumerable.Range(0, 1000).Select(i => "<img src=\"" + i + ".png\">")) + "</body></html>");
            // Passing requires OneHtml2Pdf to finish and return true despite the flood of
            // missing-image output.
            Assert.True(Converter.OneHtml2Pdf(new Uri(dir + "page.html"), dir + "page.pdf", dir + "app"));
            Assert.Contains("Hello from HTML", Helpers.PdfText(dir + "page.pdf"));
        }
    }
}
