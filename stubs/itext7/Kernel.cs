// Replacement for iText 7 (iText.Kernel.Pdf, iText.Kernel.Geom, iText.IO.Image): only the members that
// UniSigner calls, handed on to iTextSharp.LGPLv2.Core.

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        private readonly float x, y, width, height;

        public Rectangle(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float GetX() { return x; }
        public float GetY() { return y; }
        public float GetWidth() { return width; }
        public float GetHeight() { return height; }
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly iTextSharp.text.Image Image;
        internal ImageData(iTextSharp.text.Image image) { Image = image; }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes)
        {
            return new ImageData(iTextSharp.text.Image.GetInstance(bytes));
        }
    }
}

namespace iText.Kernel.Pdf
{
    using iText.Kernel.Geom;

    public class PdfReader : System.IDisposable
    {
        internal readonly iTextSharp.text.pdf.PdfReader Reader;
        public PdfReader(string filename) { Reader = new iTextSharp.text.pdf.PdfReader(filename); }
        public void Close() { Reader.Close(); }
        public void Dispose() { Close(); }
    }

    public class StampingProperties
    {
        internal bool AppendMode;
        public StampingProperties UseAppendMode()
        {
            AppendMode = true;
            return this;
        }
    }

    public class PdfPage
    {
        private readonly Rectangle pageSize;
        internal PdfPage(Rectangle pageSize) { this.pageSize = pageSize; }
        public Rectangle GetPageSize() { return pageSize; }
    }

    public class PdfDocument
    {
        internal readonly PdfReader Reader;
        public PdfDocument(PdfReader reader) { Reader = reader; }
        public int GetNumberOfPages() { return Reader.Reader.NumberOfPages; }

        /// <summary>
        /// Builds a new PdfPage that holds only the size on each call, whereas iText 7 returns the
        /// document's own page object with its content.
        /// </summary>
        public PdfPage GetPage(int pageNum)
        {
            iTextSharp.text.Rectangle r = Reader.Reader.GetPageSize(pageNum);
            return new PdfPage(new Rectangle(r.Left, r.Bottom, r.Width, r.Height));
        }

        public void Close() { Reader.Close(); }
    }
}
