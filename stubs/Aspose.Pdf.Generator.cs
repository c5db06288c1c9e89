// Stand-in for Aspose.Pdf.Generator (not served here): sections of text lines and images, laid out
// with PDFsharp in DejaVu Sans from Debian's fonts-dejavu-core.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Aspose.Pdf.Generator
{
    public class Pdf
    {
        public Sections Sections { get; } = new Sections();

        static Pdf()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        /// <summary>
        /// Each section starts a page of its PageInfo size and flows onto new ones when full.
        /// </summary>
        public void Save(string file)
        {
            using (PdfDocument doc = new PdfDocument())
            {
                foreach (Section s in Sections)
                    s.Render(doc);
                doc.Save(file);
            }
        }
    }

    public class Sections : List<Section>
    {
        public Section Add()
        {
            Section s = new Section();
            Add(s);
            return s;
        }
    }

    public class Section
    {
        // Text starts this far from the page's left edge and wraps this far from its right edge.
        private const double Side = 72;

        public List<Paragraph> Paragraphs { get; } = new List<Paragraph>();
        public PageInfo PageInfo { get; } = new PageInfo();

        private XGraphics gfx;
        private double y;

        internal void Render(PdfDocument doc)
        {
            NewPage(doc);
            XFont font = new XFont("DejaVu Sans", 12);
            foreach (Paragraph p in Paragraphs)
            {
                Image image = p as Image;
                if (image != null)
                {
                    image.Draw(gfx, PageInfo.PageWidth, y);
                    continue;
                }
                foreach (string line in Wrap(((Text)p).Line ?? "", font))
                {
                    if (y + font.GetHeight() > PageInfo.PageHeight - PageInfo.Margin.Bottom)
                        NewPage(doc);
                    gfx.DrawString(line, font, XBrushes.Black, Side, y, XStringFormats.TopLeft);
                    y += font.GetHeight();
                }
            }
            gfx.Dispose();
        }

        private void NewPage(PdfDocument doc)
        {
            gfx?.Dispose();
            PdfPage page = doc.AddPage();
            page.Width = XUnit.FromPoint(PageInfo.PageWidth);
            page.Height = XUnit.FromPoint(PageInfo.PageHeight);
            gfx = XGraphics.FromPdfPage(page);
            y = PageInfo.Margin.Top;
        }

        /// <summary>
        /// Breaks the line at spaces into pieces that fit between the side margins.
        /// </summary>
        private IEnumerable<string> Wrap(string line, XFont font)
        {
            string piece = null;
            foreach (string word in line.Split(' '))
            {
                string longer = piece == null ? word : piece + " " + word;
                if (piece != null && gfx.MeasureString(longer, font).Width > PageInfo.PageWidth - 2 * Side)
                {
                    yield return piece;
                    longer = word;
                }
                piece = longer;
            }
            yield return piece;
        }
    }

    public class PageInfo
    {
        public float PageWidth { get; set; } = 595;
        public float PageHeight { get; set; } = 842;
        public MarginInfo Margin { get; } = new MarginInfo();
    }

    public class MarginInfo
    {
        public float Top { get; set; } = 72;
        public float Bottom { get; set; } = 72;
    }

    public abstract class Paragraph
    {
    }

    /// <summary>
    /// One line of text; a null line is an empty one.
    /// </summary>
    public class Text : Paragraph
    {
        internal readonly string Line;

        public Text(string line)
        {
            Line = line;
        }
    }

    public class Image : Paragraph
    {
        public ImageInfo ImageInfo { get; } = new ImageInfo();
        public float ImageScale { get; set; } = 1;
        public float VectorGraphicsRenderingDPI { get; set; } = 72;

        public Image(Section section)
        {
        }

        /// <summary>
        /// Draws the image at its physical size times ImageScale. libgdiplus reports no resolution
        /// for a BMP (nor for a JPEG without one), and such an image is drawn a point a pixel. It
        /// saves no metafile as PNG, so every image is first drawn onto a bitmap.
        /// </summary>
        internal void Draw(XGraphics gfx, double pageWidth, double y)
        {
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(ImageInfo.File))
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img.Width, img.Height))
            using (MemoryStream ms = new MemoryStream())
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                    g.DrawImage(img, 0, 0, img.Width, img.Height);
                bmp.Save(ms, ImageFormat.Png);
                double width = img.Width * (img.HorizontalResolution > 0 ? 72 / img.HorizontalResolution * ImageScale : 1);
                double height = img.Height * (img.VerticalResolution > 0 ? 72 / img.VerticalResolution * ImageScale : 1);
                double x = ImageInfo.Alignment == AlignmentType.Center ? (pageWidth - width) / 2 : 0;
                gfx.DrawImage(XImage.FromStream(ms), x, y, width, height);
            }
        }
    }

    public class ImageInfo
    {
        public string File { get; set; }
        public ImageFileType ImageFileType { get; set; }
        public AlignmentType Alignment { get; set; }
    }

    public enum ImageFileType { Jpeg, Png, Gif, Bmp, Emf, Wmf, Ico }

    public enum AlignmentType { Left, Center }

    internal class DejaVuFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo("DejaVuSans");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
        }
    }
}
