/*
 * Converts files between PDF and other formats, and merges, splits, encrypts and decrypts PDFs,
 * using Aspose.Pdf, PDFsharp, iTextSharp, SharpVectors and an external wkhtmltopdf process. Each
 * conversion method reads the input file, builds or loads a document, and saves next to the chosen
 * output folder. Output names come from AvailableFileName, which adds a numeric suffix instead of
 * overwriting an existing file. Many format-specific methods are one-line wrappers over shared
 * helpers such as Image2Pdf, UseLO2Pdf, UseSO2Other and Pdf2Image. HTML conversion runs
 * wkhtmltopdf and polls its private memory through performance counters to decide when it has
 * stalled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Aspose.Pdf;
using Aspose.Pdf.Generator;
using System.Drawing;
using System.Drawing.Imaging;
using Image = Aspose.Pdf.Generator.Image;
using Document = Aspose.Pdf.Document;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using PdfDocument = PdfSharp.Pdf.PdfDocument;
using PdfPage = PdfSharp.Pdf.PdfPage;
using PdfReader = PdfSharp.Pdf.IO.PdfReader;
using iTextSharp;
using Paragraph = Aspose.Pdf.Generator.Paragraph;
using Section = Aspose.Pdf.Generator.Section;
using System.IO;
using LevDan.Exif;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Linq;
using System.Diagnostics;
using System.Reflection;

namespace GeneralConverter
{
    /// <summary>
    /// Stateless static entry points, except for the per-PID cache of performance-counter instance
    /// names. Output paths are built by plain concatenation (path + file name), so callers must
    /// pass a path that already ends with a directory separator.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Starts with a backslash and is appended to the application path, so that path must not
        /// end with a separator.
        /// </summary>
        private static string wkhtmltopdfappname = @"\wkhtmltopdf\wkhtmltopdf.exe";
        /// <summary>
        /// Any failure, including a wrong password or an unreadable file, is reported as 0 pages
        /// rather than thrown.
        /// </summary>
        public static int GetPageCount(string fn, string pwd)
        {
            try
            {
                Document doc = new Document(fn, pwd);
                int count = doc.Pages.Count;
                doc.Dispose();
                return count;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Chooses how to count pages from the file extension: DOC and PDF open through the Aspose
        /// Document constructor, XPS through XpsLoadOptions, and TIFF counts its page frames. Types
        /// not handled by the switch count as one page, and any exception gives 0.
        /// </summary>
        public static int GetPageCount(string fn)
        {
            string ext = Path.GetExtension(fn);
            Type type = FileType.FromExt(ext);
            try
            {
                switch (type)
                {
                    case Type.DOC:
                        Document doc = new Document(fn);
                        int count = doc.Pages.Count;
                        doc.Dispose();
                        return count;
                    case Type.PDF:
                        doc = new Document(fn);
                        count = doc.Pages.Count;
                        doc.Dispose();
                        return count;
                    case Type.XPS:
                        LoadOptions lo = new XpsLoadOptions();
                        doc = new Document(fn, lo);
                        count = doc.Pages.Count;
                        doc.Dispose();
                        return count;
                    case Type.TIFF:
                        count = 0;
                        System.Drawing.Image image = System.Drawing.Image.FromFile(fn);
                        // Multi-page TIFFs store each page as a frame in the Page dimension, so
                        // the frame count is the page count.
                        count = image.GetFrameCount(FrameDimension.Page);
                        image.Dispose();
                        return count;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// The extension is appended exactly as given, so it must include its leading dot if one is
        /// wanted. Example: if "out.pdf" and "out-1.pdf" exist, the loop stops at i = 2 and returns
        /// "out-2.pdf"; if "out.pdf" is free it is returned unchanged. Another process can still
        /// create the file between this check and the save.
        /// </summary>
        public static string AvailableFileName(string pathname, string ext)
        {
            if (File.Exists(pathname + ext))
            {
                int i = 1;
                while (File.Exists(pathname + "-" + i.ToString() + ext))
                    i++;
                return pathname + "-" + i.ToString() + ext;
            }
            return pathname + ext;
        }
        /// <summary>
        /// Places a single image, centred, on a one-section page sized from the image's pixel
        /// dimensions, and scales it by the ratio of its resolution to the generator's rendering
        /// DPI. Used by the GIF, BMP, EMF, ICO, WMF, PNG and JPEG wrappers.
        /// </summary>
        public static void Image2Pdf(string fn, string path, ImageFileType itype)
        {
            Pdf p = new Pdf();
            Section s = p.Sections.Add();
            Image image = new Image(s);
            s.Paragraphs.Add(image);
            image.ImageInfo.File = fn;
            image.ImageInfo.ImageFileType = itype;
            // The image is opened through System.Drawing only to read its size and resolution,
            // then disposed before the PDF generator loads the file itself.
            System.Drawing.Image img = System.Drawing.Image.FromFile(fn);
            float width = img.Width;
            float height = img.Height;
            float rs = Math.Max(img.VerticalResolution, img.HorizontalResolution);
            img.Dispose();
            // Wide images get a page exactly their size. Otherwise the page width is kept, and the
            // height is set so the page has the image's aspect ratio. Example: with a page width
            // of 595 and a 400x300 image, height = 595*300/400 = 446.25 and the top margin =
            // (446.25-300)/2 = 73.125.
            if (width > s.PageInfo.PageWidth)
            {
                s.PageInfo.PageWidth = width;
                s.PageInfo.PageHeight = height;
                s.PageInfo.Margin.Top = (s.PageInfo.PageHeight + s.PageInfo.Margin.Top + s.PageInfo.Margin.Bottom - height) / 2;
            }
            else
            {
                s.PageInfo.PageHeight = s.PageInfo.PageWidth * height / width;
                s.PageInfo.Margin.Top = (s.PageInfo.PageHeight - height) / 2;
            }
            image.ImageInfo.Alignment = AlignmentType.Center;
            // Example: a 144 dpi image with a rendering DPI of 72 gets a scale of 2. The larger of
            // the two axis resolutions is used.
            image.ImageScale = rs / image.VectorGraphicsRenderingDPI;
            p.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.PDFEXT[0]));
        }
        public static void Gif2Pdf(string fn, string path)
        {
            Image2Pdf(fn, path, ImageFileType.Gif);
        }
        /// <summary>
        /// Builds the PDF with PDFsharp. Each TIFF page frame becomes one PDF page whose size
        /// equals the frame's pixel width and height, taken as points.
        /// </summary>
        public static void Tiff2Pdf(string fn, string path)
        {
            Bitmap myImage = new Bitmap(fn);
            int count = myImage.GetFrameCount(FrameDimension.Page);
            PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
            for (int index = 0; index < count; index++)
            {
                // The frame must be selected before Save, because Save writes only the active
                // frame. Each frame is re-encoded as PNG in memory so PDFsharp can load it.
                myImage.SelectActiveFrame(FrameDimension.Page, index);
                MemoryStream png = new MemoryStream();
                myImage.Save(png, ImageFormat.Png);
                XImage image = XImage.FromStream(png);
                PdfPage page = doc.AddPage();
                XGraphics gfx = XGraphics.FromPdfPage(page);
                // The page is sized after the graphics object is created, and the image is drawn
                // stretched over the whole page.
                page.Width = myImage.Width;
                page.Height = myImage.Height;
                gfx.DrawImage(image, 0, 0, page.Width, page.Height);
            }
            myImage.Dispose();
            doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.PDFEXT[0]));
        }
        public static void Ccitt2Pdf(string fn, string path)
        {
            Tiff2Pdf(fn, path);
        }
        public static void Bmp2Pdf(string fn, string path)
        {
            Image2Pdf(fn, path, ImageFileType.Bmp);
        }
        public static void Emf2Pdf(string fn, string path)
        {
            Image2Pdf(fn, path, ImageFileType.Emf);
        }
        /// <summary>
        /// Writes a PDF that lists the image's EXIF tags in a four-column table (ID, field name,
        /// description, value), rather than the image itself. The output name carries an "_Exif"
        /// suffix so it does not collide with a conversion of the same image.
        /// </summary>
        public static void Exif2Pdf(string fn, string path)
        {
            string exfn = AvailableFileName(path + Path.GetFileNameWithoutExtension(fn) + "_Exif", FileType.PDFEXT[0]);
            using (FileStream fs = new FileStream(exfn, FileMode.Create))
            {
                ExifTagCollection etc = new ExifTagCollection(fn);
                // A4 with left, right, top and bottom margins of 10, 10, 50 and 10. The writer
                // must be attached before Open, and Close must run inside the using block so the
                // PDF is finished before the file stream is disposed.
                iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 10, 10, 50, 10);
                iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fs);
                doc.Open();
                iTextSharp.text.Paragraph p = new iTextSharp.text.Paragraph();
                PdfPTable table = new PdfPTable(4);
                iTextSharp.text.Font f = FontFactory.GetFont("ARIAL", 7);
                iTextSharp.text.Font hf = FontFactory.GetFont("ARIAL", 8);
                // Only the 7-point body font is made bold; the 8-point header font keeps its
                // default style.
                f.SetStyle("Bold");
                PdfPCell[] cells = new PdfPCell[4];
                for (int i = 0; i < 4; i++)
                    cells[i] = new PdfPCell();
                cells[0].AddElement(new Chunk("ID", hf));
                cells[1].AddElement(new Chunk("Field Name", hf));
                cells[2].AddElement(new Chunk("Description", hf));
                cells[3].AddElement(new Chunk("Value", hf));
                PdfPRow row = new PdfPRow(cells);
                table.Rows.Add(row);
                foreach (ExifTag et in etc)
                {
                    // The tag with Id 0x927c is skipped, so it gets no row.
                    if (et.Id == 0x927c)
                        continue;
                    cells = new PdfPCell[4];
                    for (int i = 0; i < 4; i++)
                        cells[i] = new PdfPCell();
                    cells[0].AddElement(new Chunk(et.Id.ToString(), f));
                    cells[1].AddElement(new Chunk(et.FieldName, f));
                    cells[2].AddElement(new Chunk(et.Description, f));
                    cells[3].AddElement(new Chunk(et.Value, f));
                    row = new PdfPRow(cells);
                    table.Rows.Add(row);
                }
                p.Add(table);
                doc.Add(p);
                doc.Close();
            }
        }
        public static void Icon2Pdf(string fn, string path)
        {
            Image2Pdf(fn, path, ImageFileType.Ico);
        }
        public static void Wmf2Pdf(string fn, string path)
        {
            Image2Pdf(fn, path, ImageFileType.Wmf);
        }
        public static void Png2Pdf(string fn, string path)
        {
            Image2Pdf(fn, path, ImageFileType.Png);
        }
        public static void Jpg2Pdf(string fn, string path)
        {
            Image2Pdf(fn, path, ImageFileType.Jpeg);
        }
        /// <summary>
        /// Shared path for formats Aspose can load directly: the LoadOptions subtype tells Aspose
        /// how to read the input, and the result is saved as PDF under a free name.
        /// </summary>
        public static void UseLO2Pdf(string fn, string path, LoadOptions loadopt)
        {
            Document doc = new Document(fn, loadopt);
            doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.PDFEXT[0]));
        }
        public static void Epub2Pdf(string fn, string path)
        {
            UseLO2Pdf(fn, path, new EpubLoadOptions());
        }
        /// <summary>
        /// XML goes through the SVG renderer, so it converts only when SharpVectors can load it as
        /// SVG; otherwise false is returned.
        /// </summary>
        public static bool Xml2Pdf(string fn, string path)
        {
            return Svg2Pdf(fn, path);
        }
        /// <summary>
        /// Renders the SVG to a bitmap with the GDI renderer and places it as a PNG on one PDFsharp
        /// page sized to the SVG root's width and height. Any exception during load, render or save
        /// gives false instead of propagating.
        /// </summary>
        public static bool Svg2Pdf(string fn, string path)
        {
            try
            {
                // The 1024x768 window only hosts loading; it is resized to the document's own
                // dimensions before rendering.
                SharpVectors.Dom.Svg.SvgWindow wnd = new SharpVectors.Dom.Svg.SvgWindow(1024, 768);
                SharpVectors.Dom.Svg.SvgDocument d = new SharpVectors.Dom.Svg.SvgDocument(wnd);
                d.Load(fn);

                double width = d.RootElement.Width.AnimVal.Value;
                double height = d.RootElement.Height.AnimVal.Value;
                // Root sizes are truncated to whole pixels for the window, while the page keeps
                // the unrounded values.
                wnd.InnerWidth = (long)width;
                wnd.InnerHeight = (long)height;

                SharpVectors.Renderer.Gdi.GdiRenderer renderer = new SharpVectors.Renderer.Gdi.GdiRenderer();
                renderer.Window = wnd;
                wnd.Renderer = renderer;
                // An empty invalid rectangle is set before rendering.
                renderer.InvalidRect = RectangleF.Empty;

                Bitmap image = renderer.Render(d);

                MemoryStream png = new MemoryStream();
                image.Save(png, ImageFormat.Png);
                XImage ximage = XImage.FromStream(png);
                PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
                PdfPage page = doc.AddPage();
                XGraphics gfx = XGraphics.FromPdfPage(page);
                page.Width = width;
                page.Height = height;
                gfx.DrawImage(ximage, 0, 0, width, height);
                doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.PDFEXT[0]));
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public static void Xps2Pdf(string fn, string path)
        {
            UseLO2Pdf(fn, path, new XpsLoadOptions());
        }

        /// <summary>
        /// Shared path for PDF-to-other conversions: loads the PDF and saves it with the given
        /// SaveOptions under a free name with the given extension.
        /// </summary>
        public static void UseSO2Other(string fn, string path, SaveOptions saveopt, string ext)
        {
            Document doc = new Document(fn);
            doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), ext), saveopt);
        }
        /// <summary>
        /// Output goes into a folder named after the input file, created on demand, with "page.svg"
        /// as the base file name. Zip compression is turned off so the SVG output is written as
        /// plain files in that folder.
        /// </summary>
        public static void Pdf2Svg(string fn, string path)
        {
            SvgSaveOptions so = new SvgSaveOptions();
            so.CompressOutputToZipArchive = false;
            Document doc = new Document(fn);
            path = path + Path.GetFileNameWithoutExtension(fn);
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);
            doc.Save(path + "\\" + "page.svg", so);
        }
        public static void Pdf2Xls(string fn, string path)
        {
            UseSO2Other(fn, path, new ExcelSaveOptions(), FileType.XLSEXT[0]);
        }
        public static void Pdf2Epub(string fn, string path)
        {
            EpubSaveOptions so = new EpubSaveOptions();
            // Flow recognition is requested for the EPUB content.
            so.ContentRecognitionMode = EpubSaveOptions.RecognitionMode.Flow;
            UseSO2Other(fn, path, so, FileType.EPUBEXT[0]);
        }
        public static void Pdf2Xps(string fn, string path)
        {
            UseSO2Other(fn, path, new XpsSaveOptions(), FileType.XPSEXT[0]);
        }
        public static void Pdf2Html(string fn, string path)
        {
            UseSO2Other(fn, path, new HtmlSaveOptions(), FileType.HTMLEXT[0]);
        }
        /// <summary>
        /// Renders every page through the supplied image device into a folder named after the
        /// input. File names are zero-padded to the digit count of the page count, so they sort in
        /// page order: for 120 pages, len = 3 and page 7 becomes "007". Aspose pages are numbered
        /// from 1, so the loop runs from 1 to Count inclusive.
        /// </summary>
        public static void Pdf2Image(string fn, string path, Aspose.Pdf.Devices.ImageDevice device, string ext)
        {
            Document doc = new Document(fn);
            path = path + Path.GetFileNameWithoutExtension(fn);
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);
            int len = doc.Pages.Count.ToString().Length;
            string namefmt = new string('0', len);
            for (int p = 1; p <= doc.Pages.Count; p++)
            {
                using (FileStream outstream = new FileStream(AvailableFileName(path + "\\" + p.ToString(namefmt), ext), FileMode.Create))
                {
                    device.Process(doc.Pages[p], outstream);
                    outstream.Close();
                }
            }
        }
        public static void Pdf2Jpg(string fn, string path)
        {
            // All raster exports use 300 dpi; JPEG also uses quality 100.
            Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
            Aspose.Pdf.Devices.JpegDevice device = new Aspose.Pdf.Devices.JpegDevice(resolution, 100);
            Pdf2Image(fn, path, device, FileType.JPGEXT[0]);
        }
        public static void Pdf2Png(string fn, string path)
        {
            Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
            Aspose.Pdf.Devices.PngDevice device = new Aspose.Pdf.Devices.PngDevice(resolution);
            Pdf2Image(fn, path, device, FileType.PNGEXT[0]);
        }
        public static void Pdf2Gif(string fn, string path)
        {
            Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
            Aspose.Pdf.Devices.GifDevice device = new Aspose.Pdf.Devices.GifDevice(resolution);
            Pdf2Image(fn, path, device, FileType.GIFEXT[0]);
        }
        public static void Pdf2Bmp(string fn, string path)
        {
            Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
            Aspose.Pdf.Devices.BmpDevice device = new Aspose.Pdf.Devices.BmpDevice(resolution);
            Pdf2Image(fn, path, device, FileType.BMPEXT[0]);
        }
        public static void Pdf2Emf(string fn, string path)
        {
            Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
            Aspose.Pdf.Devices.EmfDevice device = new Aspose.Pdf.Devices.EmfDevice(resolution);
            Pdf2Image(fn, path, device, FileType.EMFEXT[0]);
        }
        /// <summary>
        /// Writes the whole document into one TIFF file. The ccitt flag chooses CCITT4 compression;
        /// otherwise the TIFF is uncompressed. Blank pages are kept, so the TIFF has one page per
        /// PDF page.
        /// </summary>
        public static void Pdf2SingleTiff(string fn, string path, bool ccitt)
        {
            Document doc = new Document(fn);

            Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
            Aspose.Pdf.Devices.TiffSettings tiffSettings = new Aspose.Pdf.Devices.TiffSettings();
            if (ccitt)
                tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.CCITT4;
            else
                tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.None;
            tiffSettings.Depth = Aspose.Pdf.Devices.ColorDepth.Default;
            tiffSettings.Shape = Aspose.Pdf.Devices.ShapeType.Portrait;
            tiffSettings.SkipBlankPages = false;
            Aspose.Pdf.Devices.TiffDevice device = new Aspose.Pdf.Devices.TiffDevice(resolution, tiffSettings);

            device.Process(doc, AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.TIFEXT[0]));
        }
        /// <summary>
        /// Same settings as Pdf2SingleTiff, but each page is written to its own TIFF in a folder
        /// named after the input, using the same zero-padded numbering as Pdf2Image. Passing p as
        /// both the first and last page renders just that page.
        /// </summary>
        public static void Pdf2MultiTiff(string fn, string path, bool ccitt)
        {
            Document doc = new Document(fn);
            path = path + Path.GetFileNameWithoutExtension(fn);
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);
            int len = doc.Pages.Count.ToString().Length;
            string namefmt = new string('0', len);
            for (int p = 1; p <= doc.Pages.Count; p++)
            {
                using (FileStream outstream = new FileStream(AvailableFileName(path + "\\" + p.ToString(namefmt), FileType.TIFEXT[0]), FileMode.Create))
                {
                    Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
                    Aspose.Pdf.Devices.TiffSettings tiffSettings = new Aspose.Pdf.Devices.TiffSettings();
                    if (ccitt)
                        tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.CCITT4;
                    else
                        tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.None;
                    tiffSettings.Depth = Aspose.Pdf.Devices.ColorDepth.Default;
                    tiffSettings.Shape = Aspose.Pdf.Devices.ShapeType.Portrait;
                    tiffSettings.SkipBlankPages = false;
                    Aspose.Pdf.Devices.TiffDevice device = new Aspose.Pdf.Devices.TiffDevice(resolution, tiffSettings);
                    device.Process(doc, p, p, outstream);

                    outstream.Close();
                }
            }
        }
        /// <summary>
        /// Prints the PDF to a file through the named printer with the print dialog suppressed, so
        /// the file content is whatever that printer's driver produces. The file is only named with
        /// the PS extension.
        /// </summary>
        public static void Pdf2Ps(string fn, string path, string printer)
        {
            Aspose.Pdf.Facades.PdfViewer viewer = new Aspose.Pdf.Facades.PdfViewer();
            viewer.BindPdf(fn);
            System.Drawing.Printing.PrinterSettings pset = new System.Drawing.Printing.PrinterSettings();
            pset.Copies = 1;
            pset.PrinterName = printer;
            pset.PrintFileName = AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.PSEXT[0]);
            pset.PrintToFile = true;
            viewer.PrintPageDialog = false;
            viewer.PrintDocumentWithSettings(pset);
            viewer.Close();
        }
        /// <summary>
        /// Each line of the text file becomes its own Text paragraph in a single section. The
        /// do-while reads a line before checking Peek, and stops once Peek reports the end of the
        /// stream.
        /// </summary>
        public static void Txt2Pdf(string fn, string path)
        {
            Pdf p = new Pdf();
            Section s = p.Sections.Add();
            TextReader tr = new StreamReader(fn);
            do
            {
                Text t = new Text(tr.ReadLine());
                s.Paragraphs.Add(t);
            } while (tr.Peek() != -1);
            tr.Close();
            p.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.PDFEXT[0]));
        }
        public static void Word2Pdf(string fn, string path)
        {
            Document doc = new Document(fn);
            doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.PDFEXT[0]));
        }
        /// <summary>
        /// Both Word exports load the PDF with Aspose and pick the output format through
        /// SaveFormat, matching the extension from FileType.
        /// </summary>
        public static void Pdf2Doc(string fn, string path)
        {
            Document doc = new Document(fn);
            doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.DOCEXT[0]), SaveFormat.Doc);
        }
        public static void Pdf2Docx(string fn, string path)
        {
            Document doc = new Document(fn);
            doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.DOCXEXT[0]), SaveFormat.DocX);
        }
        public static void Pdf2Txt(string fn, string path)
        {
            // ExtractText must run before GetText, which writes the extracted text into the memory
            // stream.
            Aspose.Pdf.Facades.PdfExtractor pe = new Aspose.Pdf.Facades.PdfExtractor();
            pe.BindPdf(fn);
            pe.ExtractText();
            System.IO.MemoryStream ms = new MemoryStream();
            pe.GetText(ms);
            string text = "";
            // The stream is read back as UTF-16 (UnicodeEncoding.Unicode), and it is rewound first
            // because writing left its position at the end. File.WriteAllText then writes the text
            // in its own default encoding.
            using (StreamReader sr = new StreamReader(ms, UnicodeEncoding.Unicode))
            {
                sr.BaseStream.Seek(0, SeekOrigin.Begin);
                text = sr.ReadToEnd();
            }
            File.WriteAllText(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn), FileType.TXTEXT[0]), text);
        }
        /// <summary>
        /// Appends the pages of every readable PDF, in list order, into one PDFsharp document saved
        /// at path + target under a free name. Missing files, and files that PDFsharp fails to open
        /// or copy, are skipped without error; an empty or all-invalid list still saves an empty
        /// document.
        /// </summary>
        public static void MergePdf(List<string> fnlist, string path, string target)
        {
            PdfDocument outDoc = new PdfDocument();
            for (int i = 0; i < fnlist.Count; i++)
            {
                if (!File.Exists(fnlist[i]))
                    continue;
                try
                {
                    // Import mode is what lets these pages be added to a different document.
                    PdfDocument inDoc = PdfReader.Open(fnlist[i], PdfDocumentOpenMode.Import);
                    foreach (PdfPage page in inDoc.Pages)
                    {
                        outDoc.Pages.Add(page);
                    }
                }
                catch (Exception) { }
            }
            outDoc.Save(AvailableFileName(path + target, FileType.PDFEXT[0]));
        }
        /// <summary>
        /// Same merge as MergePdf, but the result is saved exactly at nfn, replacing any existing
        /// file there.
        /// </summary>
        public static void MergePdf2(List<string> fnlist, string nfn)
        {
            PdfDocument outDoc = new PdfDocument();
            for (int i = 0; i < fnlist.Count; i++)
            {
                if (!File.Exists(fnlist[i]))
                    continue;
                try
                {
                    PdfDocument inDoc = PdfReader.Open(fnlist[i], PdfDocumentOpenMode.Import);
                    foreach (PdfPage page in inDoc.Pages)
                    {
                        outDoc.Pages.Add(page);
                    }
                }
                catch (Exception) { }
            }
            outDoc.Save(nfn);
        }
        /// <summary>
        /// Each entry of lstRange is a group of inclusive page ranges and produces one output PDF.
        /// Page numbers index the source directly, so they are 1-based. The file name lists the
        /// ranges: for a source "report" with ranges 1-3 and 5-5, the name is "report1-3,5".
        /// </summary>
        public static void SplitPdf(SplitInfo info, string path)
        {
            Document doc = new Document(info.fn);
            for (int i = 0; i < info.lstRange.Count; i++)
            {
                Document ndoc = new Document();
                string s = Path.GetFileNameWithoutExtension(info.fn);
                for (int j = 0; j < info.lstRange[i].Count; j++)
                {
                    for (int p = info.lstRange[i][j].from; p <= info.lstRange[i][j].to; p++)
                    {
                        ndoc.Pages.Add(doc.Pages[p]);
                    }
                    // A single-page range is written as one number rather than "n-n".
                    if (info.lstRange[i][j].from == info.lstRange[i][j].to)
                        s = s + info.lstRange[i][j].from;
                    else
                        s = s + info.lstRange[i][j].from + "-" + info.lstRange[i][j].to;
                    if (j < info.lstRange[i].Count - 1)
                        s = s + ",";
                }
                ndoc.Save(AvailableFileName(path + s, FileType.PDFEXT[0]));
            }
        }
        /// <summary>
        /// Applies AES-128 encryption with Permissions.None; the user password opens the file, the
        /// owner password controls permissions. The output gets an "_encrypted" suffix.
        /// </summary>
        public static void EncryptPdf(string fn, string path, string userpassword, string ownerpassword)
        {
            Document doc = new Document(fn);
            doc.Encrypt(userpassword, ownerpassword, Permissions.None, CryptoAlgorithm.AESx128);
            doc.Save(AvailableFileName(path + Path.GetFileNameWithoutExtension(fn) + "_encrypted", FileType.PDFEXT[0]));
        }
        /// <summary>
        /// The password is needed to open the encrypted file before Decrypt can remove the
        /// encryption. The output gets a "_decrypted" suffix.
        /// </summary>
        public static void DecryptPdf(string fn, string path, string ownerpassword)
        {
            Document doc = new Document(fn, ownerpassword);
            doc.Decrypt();
            doc.Save(Converter.AvailableFileName(path + Path.GetFileNameWithoutExtension(fn) + "_decrypted", FileType.PDFEXT[0]));
        }

        /// <summary>
        /// Returns the process's private working set in kilobytes, taken from the "Process"
        /// performance counter; RawValue is in bytes, hence the division by 1024.
        /// </summary>
        private static long CurrentMemoryUsage(Process proc)
        {
            long currentMemSize;

            string memoryProcessName = GetNameToUseForMemory(proc);
            // No instance yet for a process that has just started: it counts as 0 until one is
            // found.
            if (memoryProcessName == string.Empty)
                return 0;
            using (PerformanceCounter privateMemSize =
                new PerformanceCounter("Process", "Working Set - Private", memoryProcessName))
            {
                currentMemSize = privateMemSize.RawValue / 1024;
            }

            return currentMemSize;
        }
        /// <summary>
        /// PID-to-instance-name cache used by GetNameToUseForMemory; it is static and lives for the
        /// whole process.
        /// </summary>
        private static Dictionary<int, string> processId2MemoryProcessName = new Dictionary<int, string>();
        /// <summary>
        /// Performance counter instances are named by process name, with a "#n" suffix when several
        /// share a name. The instance is found by matching its "ID Process" value against the PID.
        /// A found name is cached per PID; an empty string, when no instance matched, is not.
        /// </summary>
        private static string GetNameToUseForMemory(Process proc)
        {
            if (processId2MemoryProcessName.ContainsKey(proc.Id))
                return processId2MemoryProcessName[proc.Id];
            
            string result = string.Empty;
            PerformanceCounterCategory perfCounter = new PerformanceCounterCategory("Process");

            // Contains is used because numbered instances such as "name#1" do not equal the
            // process name itself.
            var instances = perfCounter.GetInstanceNames()
                .Where(x => x.Contains(proc.ProcessName));

            foreach (string instance in instances)
            {
                // The counter is opened read-only, and its RawValue is the PID of that instance.
                using (PerformanceCounter id = new PerformanceCounter("Process", "ID Process", instance, true))
                {
                    if (id.RawValue == proc.Id)
                    {
                        result = instance;
                        break;
                    }
                }
            }

            // The ContainsKey check stops a repeated Add for the same PID, which would throw.
            if (result != string.Empty && !processId2MemoryProcessName.ContainsKey(proc.Id))
                processId2MemoryProcessName.Add(proc.Id, result);
            return result;
        }

        /// <summary>
        /// Runs wkhtmltopdf to turn one URL into the output file. It waits in 10-second steps and
        /// kills the tool when its private memory has not grown since the last check. Example:
        /// 50000 KB, then 52000 KB continues, then 52000 KB again kills and returns false. Any exit
        /// before a stall gives true, whatever the exit code.
        /// </summary>
        public static bool OneHtml2Pdf(Uri url, string output, string apppath)
        {
            using (Process proc = new Process())
            {
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.FileName = apppath + wkhtmltopdfappname;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.CreateNoWindow = true;
                // Both arguments are wrapped in quotes, and quotes inside the URL are replaced by
                // %22 so they cannot end the quoted argument early.
                proc.StartInfo.Arguments = "\"" + url.ToString().Replace("\"", "%22") + "\" \"" + output + "\"";
                proc.Start();
                // Both pipes are drained as the tool writes, so its progress and warnings cannot
                // fill them and block it.
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
                // This first sample may be 0 when no counter instance is found yet, in which case
                // it is compared like any other value.
                long sizeStore = CurrentMemoryUsage(proc);

                while (!proc.WaitForExit(10000))
                {
                    long sizeCurrent = CurrentMemoryUsage(proc);
                    if (sizeStore >= sizeCurrent)
                    {
                        proc.Kill();
                        return false;
                    }
                    sizeStore = sizeCurrent;
                }
                return true;
            }
        }
        /// <summary>
        /// Does nothing unless the argument matches the fixed string exactly. Otherwise it reads
        /// the embedded license resource, reverses the character XOR with the fixed key, and hands
        /// the result to Aspose.Pdf as a UTF-8 stream. Any exception is swallowed, so no error
        /// reaches the caller.
        /// </summary>
        public static void InitializeLicense(string lic)
        {
            if (lic != "&^%*^GB%^%F^B%(^&%*^&%&^%(*&%(*&%(^&%B(%N&%&*&(TIUOGYNIH(IUHKIUGHJUGI^&RIOY&T67586759865n9785nn97599n6j76958h6g5rh8765974rv8ib867t5g9i5595h967597659579057987")
                return;
            int key = 94;
            MemoryStream ms = new MemoryStream();
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                using (Stream stream = assembly.GetManifestResourceStream("ConvertEngine.license.dat"))
                {
                    // The resource stream is rewound before the whole text is read.
                    stream.Position = 0;

                    StreamReader reader = new StreamReader(stream);
                    string lic_orig = reader.ReadToEnd();
                    reader.Close();

                    string licdat = EncodeDecodeLicense(key, lic_orig);
                    ms = new MemoryStream(Encoding.UTF8.GetBytes(licdat));
                }

                Aspose.Pdf.License license = new Aspose.Pdf.License();
                license.SetLicense(ms);

            }
            catch (Exception) { }
        }
        /// <summary>
        /// XORs each character with the key. Applying it twice with the same key gives back the
        /// input, so the same method both encodes and decodes.
        /// </summary>
        private static string EncodeDecodeLicense(int key, string input)
        {
            char[] chars = input.ToCharArray();
            string result = string.Empty;
            for (int i = 0; i < chars.Length; i++)
            {
                result += (char)(chars[i] ^ key);
            }
            return result;
        }
    }
}
