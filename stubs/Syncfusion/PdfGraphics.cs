// Stand-in for Syncfusion.Pdf.Graphics' PdfGraphics, pens and standard fonts: drawing is recorded per page and replayed with iTextSharp at Save.
using System;
using System.Collections.Generic;
using iTextSharp.text.pdf;
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        private readonly PdfPage pagina;
        internal readonly List<Action<PdfContentByte>> Operacoes = new List<Action<PdfContentByte>>();

        internal PdfGraphics(PdfPage pagina) => this.pagina = pagina;

        // Client coordinates (top left, y down) to PDF user space (bottom left, y up).
        private float X(float x) => PdfPage.Margem + x;
        private float Y(float y) => pagina.Tamanho.Height - PdfPage.Margem - y;

        public void DrawRectangle(PdfPen pen, RectangleF rectangle)
        {
            Operacoes.Add(cb =>
            {
                cb.SetRgbColorStroke(pen.Vermelho, pen.Verde, pen.Azul);
                cb.SetLineWidth(pen.Width);
                cb.Rectangle(X(rectangle.X), Y(rectangle.Bottom), rectangle.Width, rectangle.Height);
                cb.Stroke();
            });
        }

        // One line of text whose line box starts at (x, top).
        internal void DrawLine(string linha, PdfFont fonte, float x, float top)
        {
            Operacoes.Add(cb =>
            {
                cb.BeginText();
                cb.SetFontAndSize(fonte.Base, fonte.Size);
                cb.SetTextMatrix(X(x), Y(top + fonte.Ascent));
                cb.ShowText(linha);
                cb.EndText();
            });
        }
    }

    public class PdfPen
    {
        internal PdfPen(int vermelho, int verde, int azul, float width)
        {
            Vermelho = vermelho;
            Verde = verde;
            Azul = azul;
            Width = width;
        }

        internal int Vermelho { get; }
        internal int Verde { get; }
        internal int Azul { get; }
        public float Width { get; }
    }

    public static class PdfPens
    {
        public static PdfPen Black => new PdfPen(0, 0, 0, 1);
    }

    public enum PdfFontFamily { Courier }

    public enum PdfFontStyle { Regular, Bold }

    public abstract class PdfFont
    {
        protected PdfFont(BaseFont fonte, float size)
        {
            Base = fonte;
            Size = size;
        }

        internal BaseFont Base { get; }
        public float Size { get; }

        // The line box is the font's bounding box: above the baseline, and in all.
        internal float Ascent => Base.GetFontDescriptor(BaseFont.BBOXURY, Size);
        internal float Height => Ascent - Base.GetFontDescriptor(BaseFont.BBOXLLY, Size);

        internal float Width(string texto) => Base.GetWidthPoint(texto, Size);
    }

    // The base-14 fonts in WinAnsi (CP1252), so Portuguese accents come out with no font file.
    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style = PdfFontStyle.Regular)
            : base(BaseFont.CreateFont(style == PdfFontStyle.Bold ? BaseFont.COURIER_BOLD : BaseFont.COURIER, BaseFont.CP1252, BaseFont.NOT_EMBEDDED), size)
        {
        }
    }
}
