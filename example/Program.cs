/*
 * Turns one input file into a PDF in a given folder and prints the page count of the result. It
 * checks the arguments, creates the output folder and picks a type from the input's extension. It
 * stops unless FileType.IsAvailable reports a non-zero value for that type and PDF. It then hands
 * the file to the Converter method for that type. The exit code is 2 for bad usage, 1 for a
 * refused or non-SVG input, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GeneralConverter;
using Type = GeneralConverter.Type;

namespace Example
{
    /// <summary>
    /// Example.exe input-file output-folder: turns a supported input into PDF and prints the page
    /// count of what it wrote.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe <input-file> <output-folder>");
                return 2;
            }
            string fn = args[0];
            string path = Directory.CreateDirectory(args[1]).FullName + Path.DirectorySeparatorChar;
            Type type = FileType.FromExt(Path.GetExtension(fn));
            if (FileType.IsAvailable(type, Type.PDF) == 0)
            {
                Console.Error.WriteLine(fn + " can't be turned into PDF");
                return 1;
            }
            string name = path + Path.GetFileNameWithoutExtension(fn);
            // EXIF inputs get "_Exif" added to the base name before AvailableFileName picks the
            // output name.
            string output = Converter.AvailableFileName(type == Type.EXIF ? name + "_Exif" : name, FileType.PDFEXT[0]);
            switch (type)
            {
                // Only PDF input passes the computed output name. The other cases pass just the
                // folder.
                case Type.PDF: Converter.MergePdf2(new List<string> { fn }, output); break;
                case Type.DOC: Converter.Word2Pdf(fn, path); break;
                case Type.XPS: Converter.Xps2Pdf(fn, path); break;
                case Type.EPUB: Converter.Epub2Pdf(fn, path); break;
                case Type.TXT: Converter.Txt2Pdf(fn, path); break;
                case Type.JPG: Converter.Jpg2Pdf(fn, path); break;
                case Type.PNG: Converter.Png2Pdf(fn, path); break;
                case Type.GIF: Converter.Gif2Pdf(fn, path); break;
                case Type.BMP: Converter.Bmp2Pdf(fn, path); break;
                case Type.EMF: Converter.Emf2Pdf(fn, path); break;
                case Type.WMF: Converter.Wmf2Pdf(fn, path); break;
                case Type.ICON: Converter.Icon2Pdf(fn, path); break;
                case Type.TIFF: Converter.Tiff2Pdf(fn, path); break;
                case Type.EXIF: Converter.Exif2Pdf(fn, path); break;
                // SVG and XML share Svg2Pdf. A false result ends with exit code 1 before any page
                // count is printed.
                case Type.SVG:
                case Type.XML:
                    if (!Converter.Svg2Pdf(fn, path))
                    {
                        Console.Error.WriteLine(fn + " is not an SVG file");
                        return 1;
                    }
                    break;
            }
            Console.WriteLine(output + ": " + Converter.GetPageCount(output) + " page(s)");
            return 0;
        }
    }
}
