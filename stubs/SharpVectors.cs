// Stand-in for SharpVectors (not served here): the window, document and GDI renderer that
// Svg2Pdf calls, handing the parsing and drawing on to the served Svg package.
using System;
using System.Drawing;

namespace SharpVectors.Dom.Svg
{
    public class SvgWindow
    {
        public long InnerWidth { get; set; }
        public long InnerHeight { get; set; }
        public SharpVectors.Renderer.Gdi.GdiRenderer Renderer { get; set; }

        public SvgWindow(long innerWidth, long innerHeight)
        {
            InnerWidth = innerWidth;
            InnerHeight = innerHeight;
        }
    }

    public class SvgDocument
    {
        internal global::Svg.SvgDocument Svg;

        public SvgSvgElement RootElement { get; private set; }

        public SvgDocument(SvgWindow window)
        {
        }

        /// <summary>
        /// Throws for a file that isn't SVG.
        /// </summary>
        public void Load(string fn)
        {
            Svg = global::Svg.SvgDocument.Open(fn);
            SizeF size = Svg.GetDimensions();
            RootElement = new SvgSvgElement(size.Width, size.Height);
        }
    }

    public class SvgSvgElement
    {
        public SvgAnimatedLength Width { get; private set; }
        public SvgAnimatedLength Height { get; private set; }

        internal SvgSvgElement(double width, double height)
        {
            Width = new SvgAnimatedLength(width);
            Height = new SvgAnimatedLength(height);
        }
    }

    public class SvgAnimatedLength
    {
        public SvgLength AnimVal { get; private set; }

        internal SvgAnimatedLength(double value)
        {
            AnimVal = new SvgLength { Value = value };
        }
    }

    public class SvgLength
    {
        public double Value { get; set; }
    }
}

namespace SharpVectors.Renderer.Gdi
{
    public class GdiRenderer
    {
        public SharpVectors.Dom.Svg.SvgWindow Window { get; set; }
        public RectangleF InvalidRect { get; set; }

        /// <summary>
        /// Draws the whole document on a bitmap of the window's size.
        /// </summary>
        public Bitmap Render(SharpVectors.Dom.Svg.SvgDocument document)
        {
            return document.Svg.Draw((int)Window.InnerWidth, (int)Window.InnerHeight);
        }
    }
}
