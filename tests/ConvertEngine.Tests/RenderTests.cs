using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GeneralConverter;
using Xunit;

namespace ConvertEngine.Tests
{
    /// <summary>
    /// PDF into page images, TIFF and PostScript, on two 144×72-point pages, red on the left half
    /// and blue on the right: 600×300 pixels at Converter's 300 dpi.
    /// </summary>
    public class RenderTests
    {
        private readonly string dir = Helpers.NewFolder();
        private readonly string pdf;

        public RenderTests()
        {
            pdf = dir + "two.pdf";
            Converter.MergePdf2(new List<string> { Helpers.SvgPdf(dir, "page"), dir + "page.pdf" }, pdf);
        }

        public static IEnumerable<object[]> Devices()
        {
            yield return new object[] { ".jpg", (Action<string, string>)Converter.Pdf2Jpg };
            yield return new object[] { ".png", (Action<string, string>)Converter.Pdf2Png };
            yield return new object[] { ".gif", (Action<string, string>)Converter.Pdf2Gif };
            yield return new object[] { ".bmp", (Action<string, string>)Converter.Pdf2Bmp };
        }

        [Theory]
        [MemberData(nameof(Devices))]
        public void Pdf2ImageWritesAnImageAPage(string ext, Action<string, string> convert)
        {
            convert(pdf, dir);
            Assert.Equal(new[] { "1" + ext, "2" + ext }, Directory.GetFiles(dir + "two").Select(Path.GetFileName).OrderBy(n => n));
            using (Bitmap image = new Bitmap(dir + "two/2" + ext))
            {
                Assert.Equal(new Size(600, 300), image.Size);
                Assert.True(image.GetPixel(150, 150).R > 200 && image.GetPixel(150, 150).B < 60);
                Assert.True(image.GetPixel(450, 150).B > 200 && image.GetPixel(450, 150).R < 60);
            }
        }

        /// <summary>
        /// Pdf2Emf through LibreOffice Draw; Emf2Pdf sets such an EMF on a page of its own (libgdiplus
        /// draws none of its records, so the page stays blank here).
        /// </summary>
        [Fact]
        public void Pdf2EmfWritesAnEmfAPageThatEmf2PdfTakes()
        {
            Converter.Pdf2Emf(pdf, dir);
            Assert.Equal(new[] { "1.emf", "2.emf" }, Directory.GetFiles(dir + "two").Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(" EMF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(dir + "two/2.emf"), 40, 4));
            Converter.Emf2Pdf(dir + "two/2.emf", dir);
            Assert.Equal(1, Converter.GetPageCount(dir + "2.pdf"));
        }

        /// <summary>
        /// One TIFF of every page, CCITT4 or uncompressed, which GetPageCount counts and Tiff2Pdf and
        /// Ccitt2Pdf turn back into a page a frame.
        /// </summary>
        [Theory]
        [InlineData(true, 4)]
        [InlineData(false, 1)]
        public void Pdf2SingleTiffWritesAFrameAPage(bool ccitt, int compression)
        {
            Converter.Pdf2SingleTiff(pdf, dir, ccitt);
            string tif = dir + "two.tiff";
            Assert.Equal(2, Converter.GetPageCount(tif));
            using (Image image = Image.FromFile(tif))
            {
                Assert.Equal(new Size(600, 300), image.Size);
                Assert.Equal(compression, BitConverter.ToUInt16(image.GetPropertyItem(0x103).Value, 0));
            }
            string back = Helpers.NewFolder();
            if (ccitt)
                Converter.Ccitt2Pdf(tif, back);
            else
                Converter.Tiff2Pdf(tif, back);
            Assert.Equal(2, Converter.GetPageCount(back + "two.pdf"));
            Assert.Contains("Page    2 size:  600 x 300 pts", Helpers.Run("pdfinfo", "-f 2 -l 2 " + back + "two.pdf"));
            Assert.Equal(ccitt ? Color.FromArgb(0, 0, 0) : Color.FromArgb(0, 0, 255), Helpers.Pixel(back + "two.pdf", 2, 450, 150));
        }

        [Fact]
        public void Pdf2MultiTiffWritesATiffAPage()
        {
            Converter.Pdf2MultiTiff(pdf, dir, true);
            Assert.Equal(new[] { "1.tiff", "2.tiff" }, Directory.GetFiles(dir + "two").Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(1, Converter.GetPageCount(dir + "two/2.tiff"));
        }

        /// <summary>
        /// Needs the CUPS queue PSFile that .ci/run adds.
        /// </summary>
        [Fact]
        public void Pdf2PsPrintsPostScriptToAFile()
        {
            Converter.Pdf2Ps(pdf, dir, "PSFile");
            string ps = File.ReadAllText(dir + "two.ps");
            Assert.StartsWith("%!PS", ps);
            Assert.Contains("%%Pages: 2", ps);
        }
    }
}
