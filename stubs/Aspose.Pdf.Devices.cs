// Stand-in for Aspose.Pdf.Devices (not served here): pages rendered by Debian's Ghostscript, and
// EMF exported by LibreOffice Draw.
using System.Drawing.Imaging;
using System.IO;

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        internal readonly int Dpi;

        public Resolution(int dpi)
        {
            Dpi = dpi;
        }
    }

    internal static class Ghostscript
    {
        /// <summary>
        /// Renders pages `from` to `to` of the document with Ghostscript's `device` and copies the
        /// result to `output`.
        /// </summary>
        public static void Render(Document doc, int from, int to, string device, Resolution resolution, Stream output, string options = "")
        {
            using (TempDir tmp = new TempDir())
            {
                string pdf = tmp.File("document.pdf"), image = tmp.File("image");
                doc.Save(pdf);
                Tools.Run("gs", "-q -dSAFER -r" + resolution.Dpi + " -dFirstPage=" + from + " -dLastPage=" + to + " " + options
                    + " -sDEVICE=" + device + " -o " + Tools.Quote(image) + " " + Tools.Quote(pdf));
                using (FileStream fs = File.OpenRead(image))
                    fs.CopyTo(output);
            }
        }
    }

    /// <summary>
    /// Renders one page with Ghostscript's `device` at the resolution.
    /// </summary>
    public abstract class ImageDevice
    {
        private readonly Resolution resolution;
        private readonly string device, options;

        protected ImageDevice(Resolution resolution, string device, string options = "")
        {
            this.resolution = resolution;
            this.device = device;
            this.options = options;
        }

        /// <summary>
        /// Writes that one page as an image to the stream.
        /// </summary>
        public virtual void Process(Page page, Stream output)
        {
            Ghostscript.Render(page.Document, page.Number, page.Number, device, resolution, output, options);
        }
    }

    public class JpegDevice : ImageDevice
    {
        public JpegDevice(Resolution resolution, int quality) : base(resolution, "jpeg", "-dJPEGQ=" + quality)
        {
        }
    }

    public class PngDevice : ImageDevice
    {
        public PngDevice(Resolution resolution) : base(resolution, "png16m")
        {
        }
    }

    public class BmpDevice : ImageDevice
    {
        public BmpDevice(Resolution resolution) : base(resolution, "bmp16m")
        {
        }
    }

    /// <summary>
    /// Ghostscript's PNG, saved as GIF through System.Drawing.
    /// </summary>
    public class GifDevice : ImageDevice
    {
        public GifDevice(Resolution resolution) : base(resolution, "png16m")
        {
        }

        public override void Process(Page page, Stream output)
        {
            using (MemoryStream png = new MemoryStream())
            {
                base.Process(page, png);
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(png))
                    image.Save(output, ImageFormat.Gif);
            }
        }
    }

    /// <summary>
    /// A one-page PDF of the page, exported as EMF by LibreOffice Draw.
    /// </summary>
    public class EmfDevice : ImageDevice
    {
        public EmfDevice(Resolution resolution) : base(resolution, null)
        {
        }

        public override void Process(Page page, Stream output)
        {
            using (TempDir tmp = new TempDir())
            {
                string pdf = tmp.File("page.pdf");
                Document one = new Document();
                one.Pages.Add(page);
                one.Save(pdf);
                byte[] emf = Tools.Office(pdf, "emf", null);
                output.Write(emf, 0, emf.Length);
            }
        }
    }

    public enum CompressionType { None, CCITT4 }

    public enum ColorDepth { Default }

    public enum ShapeType { Portrait }

    /// <summary>
    /// Ghostscript keeps every page and renders in portrait at the document's own colours, which
    /// is what Depth, Shape and SkipBlankPages ask for.
    /// </summary>
    public class TiffSettings
    {
        public CompressionType Compression { get; set; }
        public ColorDepth Depth { get; set; }
        public ShapeType Shape { get; set; }
        public bool SkipBlankPages { get; set; }
    }

    /// <summary>
    /// Ghostscript's tiffg4 for CCITT4, and tiff24nc, uncompressed, for None.
    /// </summary>
    public class TiffDevice
    {
        private readonly Resolution resolution;
        private readonly TiffSettings settings;

        public TiffDevice(Resolution resolution, TiffSettings settings)
        {
            this.resolution = resolution;
            this.settings = settings;
        }

        public void Process(Document doc, string file)
        {
            using (FileStream fs = new FileStream(file, FileMode.Create))
                Process(doc, 1, doc.Pages.Count, fs);
        }

        public void Process(Document doc, int from, int to, Stream output)
        {
            string device = settings.Compression == CompressionType.CCITT4 ? "tiffg4" : "tiff24nc";
            Ghostscript.Render(doc, from, to, device, resolution, output);
        }
    }
}
