// Stand-in for Aspose.Pdf (not served here): the members that Converter calls, doing the work with
// PDFsharp and with Debian's wkhtmltopdf, xpstopdf, LibreOffice, poppler-utils and Ghostscript.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;

namespace Aspose.Pdf
{
    public class Document : IDisposable
    {
        private PdfDocument pdf;
        // The file as opened, while pdf is its Import-mode copy (PDFsharp imports pages only from
        // those). Encrypt and Decrypt reopen it in Modify mode and drop it.
        private byte[] data;
        private string password;

        public PageCollection Pages { get; private set; }

        public Document()
        {
            pdf = new PdfDocument();
            Pages = new PageCollection(this);
        }

        public Document(string fn) : this(fn, (string)null)
        {
        }

        /// <summary>
        /// Opens a PDF, or a Word file (.doc, .docx) that LibreOffice turns into one.
        /// </summary>
        public Document(string fn, string password)
        {
            string ext = Path.GetExtension(fn).ToLower();
            Open(ext == ".doc" || ext == ".docx" ? Tools.Office(fn, "pdf", null) : File.ReadAllBytes(fn), password);
        }

        public Document(string fn, LoadOptions options)
        {
            Open(options.ToPdf(fn), null);
        }

        private void Open(byte[] bytes, string pwd)
        {
            data = bytes;
            password = pwd;
            pdf = PdfReader.Open(new MemoryStream(bytes), pwd, PdfDocumentOpenMode.Import);
            Pages = new PageCollection(this);
        }

        internal PdfDocument Pdf
        {
            get { return pdf; }
        }

        private PdfSecuritySettings Security()
        {
            if (data != null)
            {
                pdf = PdfReader.Open(new MemoryStream(data), password, PdfDocumentOpenMode.Modify);
                data = null;
            }
            return pdf.SecuritySettings;
        }

        /// <summary>
        /// Permissions.None: nothing is permitted. CryptoAlgorithm.AESx128: AES with a 128-bit key.
        /// </summary>
        public void Encrypt(string userPassword, string ownerPassword, Permissions permissions, CryptoAlgorithm algorithm)
        {
            PdfSecuritySettings s = Security();
            s.UserPassword = userPassword;
            s.OwnerPassword = ownerPassword;
            s.PermitPrint = s.PermitFullQualityPrint = s.PermitModifyDocument = s.PermitAssembleDocument = false;
            s.PermitExtractContent = s.PermitAnnotations = s.PermitFormsFill = false;
            pdf.SecurityHandler.SetEncryptionToV4UsingAES(true);
        }

        public void Decrypt()
        {
            Security();
            pdf.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
        }

        public void Save(string file)
        {
            if (data != null)
                File.WriteAllBytes(file, data);
            else
                pdf.Save(file);
        }

        public void Save(string file, SaveFormat format)
        {
            Save(file, new OfficeSaveOptions(format == SaveFormat.Doc ? "doc:MS Word 97" : "docx:MS Word 2007 XML"));
        }

        /// <summary>
        /// The programs write to a temporary folder, and the result is copied to `file`.
        /// </summary>
        public void Save(string file, SaveOptions options)
        {
            using (TempDir tmp = new TempDir())
            {
                string input = tmp.File("document.pdf");
                Save(input);
                options.Convert(input, Pages.Count, file);
            }
        }

        public void Dispose()
        {
            pdf.Dispose();
        }
    }

    public class PageCollection
    {
        private readonly Document doc;

        internal PageCollection(Document doc)
        {
            this.doc = doc;
        }

        public int Count
        {
            get { return doc.Pdf.PageCount; }
        }

        /// <summary>
        /// Pages are numbered from 1.
        /// </summary>
        public Page this[int number]
        {
            get { return new Page(doc, number); }
        }

        public void Add(Page page)
        {
            doc.Pdf.AddPage(page.Document.Pdf.Pages[page.Number - 1]);
        }
    }

    public class Page
    {
        internal readonly Document Document;
        internal readonly int Number;

        internal Page(Document document, int number)
        {
            Document = document;
            Number = number;
        }
    }

    public abstract class LoadOptions
    {
        internal abstract byte[] ToPdf(string fn);
    }

    public class XpsLoadOptions : LoadOptions
    {
        internal override byte[] ToPdf(string fn)
        {
            using (TempDir tmp = new TempDir())
            {
                string output = tmp.File("document.pdf");
                Tools.Run("xpstopdf", Tools.Quote(fn) + " " + Tools.Quote(output));
                return File.ReadAllBytes(output);
            }
        }
    }

    /// <summary>
    /// The book's XHTML files in spine order, each rendered by wkhtmltopdf (Debian's takes one input
    /// at a time), their pages joined.
    /// </summary>
    public class EpubLoadOptions : LoadOptions
    {
        internal override byte[] ToPdf(string fn)
        {
            using (TempDir tmp = new TempDir())
            {
                string book = tmp.File("book");
                ZipFile.ExtractToDirectory(fn, book);
                XDocument container = XDocument.Load(Path.Combine(book, "META-INF", "container.xml"));
                string opf = Path.Combine(book, container.Descendants().First(e => e.Name.LocalName == "rootfile").Attribute("full-path").Value);
                XDocument package = XDocument.Load(opf);
                var items = package.Descendants().Where(e => e.Name.LocalName == "item")
                    .ToDictionary(e => e.Attribute("id").Value, e => e.Attribute("href").Value);
                PdfDocument pdf = new PdfDocument();
                foreach (XElement itemref in package.Descendants().Where(e => e.Name.LocalName == "itemref"))
                {
                    string part = tmp.File(pdf.PageCount + ".pdf");
                    string xhtml = Path.Combine(Path.GetDirectoryName(opf), Uri.UnescapeDataString(items[itemref.Attribute("idref").Value]));
                    Tools.Run("wkhtmltopdf", "-q --enable-local-file-access " + Tools.Quote(xhtml) + " " + Tools.Quote(part));
                    foreach (PdfPage page in PdfReader.Open(part, PdfDocumentOpenMode.Import).Pages)
                        pdf.AddPage(page);
                }
                MemoryStream output = new MemoryStream();
                pdf.Save(output);
                return output.ToArray();
            }
        }
    }

    public abstract class SaveOptions
    {
        /// <summary>
        /// Writes the PDF file `pdf` of `pages` pages as `file`. Temporary files go beside `pdf`.
        /// </summary>
        internal abstract void Convert(string pdf, int pages, string file);
    }

    /// <summary>
    /// The text and images as pdftohtml reads them, flowed by LibreOffice Writer into `target`.
    /// (Writer's own PDF import sets each page in frames, which its EPUB export drops and its Word
    /// export piles onto the first page.)
    /// </summary>
    internal class OfficeSaveOptions : SaveOptions
    {
        private readonly string target;

        public OfficeSaveOptions(string target)
        {
            this.target = target;
        }

        internal override void Convert(string pdf, int pages, string file)
        {
            File.WriteAllBytes(file, Tools.Office(HtmlSaveOptions.PdfToHtml(pdf, "-noframes -dataurls"), target, "HTML (StarWriter)"));
        }
    }

    public class EpubSaveOptions : SaveOptions
    {
        public enum RecognitionMode { Flow }

        /// <summary>
        /// Flow: LibreOffice writes a reflowable book.
        /// </summary>
        public RecognitionMode ContentRecognitionMode { get; set; }

        internal override void Convert(string pdf, int pages, string file)
        {
            new OfficeSaveOptions("epub").Convert(pdf, pages, file);
        }
    }

    /// <summary>
    /// One SVG a page: the first under the name given, the next ones with _2, _3 … before ".svg".
    /// </summary>
    public class SvgSaveOptions : SaveOptions
    {
        public bool CompressOutputToZipArchive { get; set; }

        internal override void Convert(string pdf, int pages, string file)
        {
            string svg = Path.ChangeExtension(pdf, ".svg");
            for (int p = 1; p <= pages; p++)
            {
                Tools.Run("pdftocairo", "-svg -f " + p + " -l " + p + " " + Tools.Quote(pdf) + " " + Tools.Quote(svg));
                File.Copy(svg, p == 1 ? file : file.Substring(0, file.Length - 4) + "_" + p + ".svg", true);
            }
        }
    }

    /// <summary>
    /// The PDF's text lines, one row each, in an Excel 97 workbook written by LibreOffice Calc.
    /// </summary>
    public class ExcelSaveOptions : SaveOptions
    {
        internal override void Convert(string pdf, int pages, string file)
        {
            var rows = Tools.PdfText(pdf).Split('\n').Select(l => "\"" + l.Trim('\f').Replace("\"", "\"\"") + "\"");
            string csv = Path.ChangeExtension(pdf, ".csv");
            File.WriteAllLines(csv, rows);
            File.WriteAllBytes(file, Tools.Office(csv, "xls:MS Excel 97", "CSV:44,34,76"));
        }
    }

    public class XpsSaveOptions : SaveOptions
    {
        internal override void Convert(string pdf, int pages, string file)
        {
            string xps = Path.ChangeExtension(pdf, ".xps");
            Tools.Run("gs", "-q -dSAFER -sDEVICE=xpswrite -o " + Tools.Quote(xps) + " " + Tools.Quote(pdf));
            File.Copy(xps, file, true);
        }
    }

    /// <summary>
    /// One HTML file of all pages, its images inside it as data URLs.
    /// </summary>
    public class HtmlSaveOptions : SaveOptions
    {
        internal override void Convert(string pdf, int pages, string file)
        {
            File.Copy(PdfToHtml(pdf, "-s -noframes -dataurls"), file, true);
        }

        internal static string PdfToHtml(string pdf, string options)
        {
            string html = Path.ChangeExtension(pdf, ".html");
            Tools.Run("pdftohtml", "-q " + options + " " + Tools.Quote(pdf) + " " + Tools.Quote(html));
            return html;
        }
    }

    public enum SaveFormat { Doc, DocX }

    public enum Permissions { None }

    public enum CryptoAlgorithm { AESx128 }

    /// <summary>
    /// Stand-in for the licence check: it always refuses, so the library stays unlicensed.
    /// </summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No licence can be set.");
        }
    }
}
