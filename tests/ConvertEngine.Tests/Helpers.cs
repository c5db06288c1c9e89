using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using GeneralConverter;

namespace ConvertEngine.Tests
{
    internal static class Helpers
    {
        /// <summary>
        /// A new empty folder, ending with a separator as Converter's `path` arguments must.
        /// </summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ce-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir + "/";
        }

        public static string Run(string program, string arguments)
        {
            using (Process proc = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                return output;
            }
        }

        public static string PdfText(string pdf)
        {
            return Run("pdftotext", "-layout \"" + pdf + "\" -");
        }

        /// <summary>
        /// Each page's text, trimmed; the last item is what follows the last page break.
        /// </summary>
        public static string[] PdfPages(string pdf)
        {
            return PdfText(pdf).Split('\f').Select(p => p.Trim()).ToArray();
        }

        /// <summary>
        /// The PDF's page rendered at 72 dpi, a pixel a point.
        /// </summary>
        public static Bitmap Render(string pdf, int page)
        {
            string png = Path.ChangeExtension(pdf, ".p" + page);
            Run("pdftoppm", "-r 72 -png -singlefile -f " + page + " -l " + page + " \"" + pdf + "\" \"" + png + "\"");
            return new Bitmap(png + ".png");
        }

        public static Color Pixel(string pdf, int page, int x, int y)
        {
            using (Bitmap bmp = Render(pdf, page))
                return bmp.GetPixel(x, y);
        }

        /// <summary>
        /// How many of the rendered page's pixels are dark.
        /// </summary>
        public static int Ink(string pdf, int page)
        {
            using (Bitmap bmp = Render(pdf, page))
                return Enumerable.Range(0, bmp.Width * bmp.Height).Count(i => bmp.GetPixel(i % bmp.Width, i / bmp.Width).R < 128);
        }

        /// <summary>
        /// A PDF of the lines through Txt2Pdf.
        /// </summary>
        public static string TextPdf(string dir, string name, params string[] lines)
        {
            File.WriteAllLines(dir + name + ".txt", lines);
            Converter.Txt2Pdf(dir + name + ".txt", dir);
            return dir + name + ".pdf";
        }

        /// <summary>
        /// A PDF through Svg2Pdf of one 144×72-point page: red on its left half, blue on its right.
        /// </summary>
        public static string SvgPdf(string dir, string name)
        {
            File.WriteAllText(dir + name + ".svg", "<svg xmlns='http://www.w3.org/2000/svg' width='144' height='72'>"
                + "<rect width='72' height='72' fill='red'/><rect x='72' width='72' height='72' fill='blue'/></svg>");
            Converter.Svg2Pdf(dir + name + ".svg", dir);
            return dir + name + ".pdf";
        }
    }
}
