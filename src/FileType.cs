/*
 * Maps file extensions to a Type value and decides whether a conversion between two types is
 * allowed. Each per-format string array holds the dotted extension, the bare extension and a
 * display description; FromExt compares only the dotted element after lowercasing.
 * IsAvailableInputType and IsAvailableOutputType list which types may be read and written, and
 * IsAvailable combines them into a 0 or 1 flag for a from/to pair. Range and SplitInfo are plain
 * data holders with no logic of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeneralConverter
{
    /// <summary>
    /// FromExt returns UNKNOWN for any extension it does not match.
    /// </summary>
    public enum Type
    {
        PDF, DOC, XLS, XPS, JPG, SVG, TXT, XML, PNG, GIF, TIFF, CCITT, BMP, EMF, EXIF, ICON, WMF, EPUB, PS, HTML, UNKNOWN
    }

    public class Range
    {
        public int from;
        public int to;
    }

    public class SplitInfo
    {
        public string fn;
        public int pages;
        /// <summary>
        /// Each inner list groups several Range values.
        /// </summary>
        public List<List<Range>> lstRange;
    }

    public class FileType
    {
        /// <summary>
        /// Layout of every array here: index 0 is the dotted extension FromExt compares against,
        /// index 1 the bare extension, index 2 the description.
        /// </summary>
        public static string[] PDFEXT = { ".pdf", "pdf", "Personal Document Files (pdf)" };
        /// <summary>
        /// FromExt maps both ".doc" and ".docx" to Type.DOC, and both ".xls" and ".xlsx" to
        /// Type.XLS.
        /// </summary>
        public static string[] DOCEXT = { ".doc", "doc", "Microsoft Document Files - 2003 (doc)" },
                               DOCXEXT = { ".docx", "docx", "Microsoft Document Files (docx)" };
        public static string[] XLSEXT = { ".xls", "xls", "Microsoft Excel Files - 2003 (xls)" },
                               XLSXEXT = { ".xlsx", "xlsx", "Microsoft Excel Files (xlsx)" };
        public static string[] XPSEXT = { ".xps", "xps", "XML Paper Specification Files (xps)" };
        public static string[] JPGEXT = { ".jpg", "jpg", "Jpeg Image Files (jpg)" };
        public static string[] SVGEXT = { ".svg", "svg", "Scalable Vector Graphics Files (svg)" };
        public static string[] TXTEXT = { ".txt", "txt", "Text Files (txt)" };
        public static string[] XMLEXT = { ".xml", "xml", "Extensible Markup Language Files (xml)" };
        public static string[] PNGEXT = { ".png", "png", "Png Image Files (png)" };
        public static string[] GIFEXT = { ".gif", "gif", "Gif Image Files (gif)" };
        public static string[] TIFEXT = { ".tiff", "tiff", "Tiff Image Files (tiff)" };
        /// <summary>
        /// Shares ".tiff" with TIFEXT; because FromExt tests TIFEXT first, ".tiff" resolves to
        /// TIFF.
        /// </summary>
        public static string[] CCITTEXT = { ".tiff", "tiff", "CCITT Files (ccitt)" };
        public static string[] BMPEXT = { ".bmp", "bmp", "Bitmap Files (bmp)" };
        public static string[] EMFEXT = { ".emf", "emf", "EMF Image Files (emf)" };
        public static string[] EXIFEXT = { ".exif", "exif", "EXIF Files (exif)" };
        public static string EXIFDESC = "Extract Exif to PDF(exif)";
        public static string[] ICONEXT = { ".ico", "ico", "Icon Files (ico)" };
        public static string[] WMFEXT = { ".wmf", "wmf", "WMF Image Files (wmf)" };
        public static string[] EPUBEXT = { ".epub", "epub", "EPUB Files (epub)" };
        public static string[] PSEXT = { ".ps", "ps", "PS Files (ps)" };
        public static string[] HTMLEXT = { ".html", "html", "HTML Files (html)" };

        /// <summary>
        /// XLS, CCITT, PS, HTML and UNKNOWN fall to default and are not accepted as input.
        /// </summary>
        public static bool IsAvailableInputType(Type type)
        {
            switch (type)
            {
                case Type.PDF:
                case Type.DOC:
                case Type.XPS:
                case Type.JPG: case Type.SVG: case Type.TXT: case Type.XML: case Type.PNG: case Type.GIF: case Type.TIFF: case Type.BMP: case Type.EMF: case Type.EXIF: case Type.ICON: case Type.WMF: case Type.EPUB:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// XML, EXIF, ICON, WMF and UNKNOWN are not listed as outputs, though IsAvailable still
        /// allows JPG or TIFF to EXIF.
        /// </summary>
        public static bool IsAvailableOutputType(Type type)
        {
            switch (type)
            {
                case Type.PDF:
                case Type.DOC:
                case Type.XLS:
                case Type.XPS:
                case Type.JPG: case Type.SVG: case Type.TXT: case Type.PNG: case Type.GIF: case Type.TIFF: case Type.CCITT: case Type.BMP: case Type.EMF: case Type.EPUB: case Type.PS: case Type.HTML:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The argument must include the leading dot: "PDF" lowercases to "pdf", matches no ".pdf"
        /// entry and gives UNKNOWN. A null argument throws on ToLower.
        /// </summary>
        public static Type FromExt(string ext)
        {
            ext = ext.ToLower();

            // The first matching branch wins, and ".tif" is accepted as an extra spelling for
            // TIFF.
            if (ext == PDFEXT[0])
                return Type.PDF;
            else if (ext == DOCEXT[0] || ext == DOCXEXT[0])
                return Type.DOC;
            else if (ext == XLSEXT[0] || ext == XLSXEXT[0])
                return Type.XLS;
            else if (ext == XPSEXT[0])
                return Type.XPS;
            else if (ext == JPGEXT[0])
                return Type.JPG;
            else if (ext == SVGEXT[0])
                return Type.SVG;
            else if (ext == TXTEXT[0])
                return Type.TXT;
            else if (ext == XMLEXT[0])
                return Type.XML;
            else if (ext == PNGEXT[0])
                return Type.PNG;
            else if (ext == GIFEXT[0])
                return Type.GIF;
            else if (ext == TIFEXT[0] || ext == ".tif")
                return Type.TIFF;
            else if (ext == CCITTEXT[0])
                return Type.CCITT;
            else if (ext == BMPEXT[0])
                return Type.BMP;
            else if (ext == EMFEXT[0])
                return Type.EMF;
            else if (ext == EXIFEXT[0])
                return Type.EXIF;
            else if (ext == ICONEXT[0])
                return Type.ICON;
            else if (ext == WMFEXT[0])
                return Type.WMF;
            else if (ext == EPUBEXT[0])
                return Type.EPUB;
            else if (ext == PSEXT[0])
                return Type.PS;
            else if (ext == HTMLEXT[0])
                return Type.HTML;
            else
                return Type.UNKNOWN;
        }

        /// <summary>
        /// Returns 1 when allowed and 0 otherwise. Examples: UNKNOWN to HTML gives 1, PDF to PDF
        /// gives 1, JPG to EXIF gives 1, DOC to XLS gives 0.
        /// </summary>
        public static int IsAvailable(Type from, Type to)
        {
            // This test must stay ahead of the UNKNOWN-to-any-output branch, because PDF is a
            // valid output type and that branch would otherwise return 1 for UNKNOWN to PDF.
            if (from == Type.UNKNOWN && to == Type.PDF)
                return 0;
            else if ((from == Type.JPG || from == Type.TIFF) && to == Type.EXIF)
                return 1;
            else if (from == Type.UNKNOWN && IsAvailableOutputType(to))
                return 1;
            else if (IsAvailableInputType(from) && to == Type.PDF)
                return 1;
            else
                return 0;
        }
    }
}
