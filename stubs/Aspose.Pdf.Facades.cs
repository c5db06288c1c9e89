// Stand-in for Aspose.Pdf.Facades (not served here): text by Debian's pdftotext, and a printer
// stand-in that writes PostScript with pdftops when the settings print to a file.
using System.Drawing.Printing;
using System.IO;
using System.Text;

namespace Aspose.Pdf.Facades
{
    public class PdfExtractor
    {
        private string fn;
        private string text;

        public void BindPdf(string fn)
        {
            this.fn = fn;
        }

        public void ExtractText()
        {
            text = Tools.PdfText(fn);
        }

        /// <summary>
        /// Writes the extracted text as UTF-16.
        /// </summary>
        public void GetText(Stream output)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>
    /// The printer is a device: only printing to a file is done, as PostScript.
    /// </summary>
    public class PdfViewer
    {
        private string fn;

        public bool PrintPageDialog { get; set; }

        public void BindPdf(string fn)
        {
            this.fn = fn;
        }

        public void PrintDocumentWithSettings(PrinterSettings settings)
        {
            if (!settings.PrintToFile)
                return;
            using (TempDir tmp = new TempDir())
            {
                string ps = tmp.File("document.ps");
                Tools.Run("pdftops", Tools.Quote(fn) + " " + Tools.Quote(ps));
                File.Copy(ps, settings.PrintFileName, true);
            }
        }

        public void Close()
        {
        }
    }
}
