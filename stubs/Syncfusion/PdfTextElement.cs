// Stand-in for Syncfusion.Pdf's layout of text: PdfTextElement wraps lines to the bounds and, with Paginate, goes on to new pages.
using System.Collections.Generic;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public enum PdfLayoutType { Paginate, OnePage }

    public class PdfLayoutFormat
    {
        public PdfLayoutType Layout { get; set; } = PdfLayoutType.Paginate;
    }

    public class PdfLayoutResult
    {
        internal PdfLayoutResult(PdfPage page, RectangleF bounds)
        {
            Page = page;
            Bounds = bounds;
        }

        public PdfPage Page { get; }

        // What was drawn on the last page.
        public RectangleF Bounds { get; }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public abstract class PdfLayoutElement
    {
        public PdfLayoutResult Draw(PdfPage page, PointF location) =>
            Draw(page, new RectangleF(location.X, location.Y, page.GetClientSize().Width - location.X, page.GetClientSize().Height - location.Y), new PdfLayoutFormat());

        public abstract PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle, PdfLayoutFormat format);
    }

    public class PdfTextElement : PdfLayoutElement
    {
        private readonly string texto;
        private readonly PdfFont fonte;

        public PdfTextElement(string text, PdfFont font)
        {
            texto = text ?? "";
            fonte = font;
        }

        /// <summary>
        /// Lays out left-aligned text in the default black fill only, where Syncfusion's
        /// PdfTextElement also takes a brush, pen and string format for color, alignment and
        /// spacing.
        /// </summary>
        public override PdfLayoutResult Draw(PdfPage page, RectangleF layoutRectangle, PdfLayoutFormat format)
        {
            float topo = layoutRectangle.Y, y = topo, limite = layoutRectangle.Bottom;
            foreach (var linha in Linhas(layoutRectangle.Width))
            {
                // A line that does not fit goes to the next page, unless it already starts a page.
                if (y + fonte.Height > limite && y > 0)
                {
                    if (format.Layout != PdfLayoutType.Paginate)
                        break;
                    page = page.Colecao.Seguinte(page);
                    topo = y = 0;
                    limite = page.GetClientSize().Height;
                }
                page.Graphics.DrawLine(linha, fonte, layoutRectangle.X, y);
                y += fonte.Height;
            }
            return new PdfLayoutResult(page, new RectangleF(layoutRectangle.X, topo, layoutRectangle.Width, y - topo));
        }

        // The text's lines, each broken at its last space (else anywhere) to fit the width.
        private List<string> Linhas(float largura)
        {
            var linhas = new List<string>();
            foreach (var paragrafo in texto.Replace("\r\n", "\n").Split('\n'))
            {
                var resto = paragrafo;
                while (resto.Length > 1 && fonte.Width(resto) > largura)
                {
                    int corte = resto.Length - 1;
                    while (corte > 1 && fonte.Width(resto.Substring(0, corte)) > largura)
                        corte--;
                    int espaco = resto.LastIndexOf(' ', corte - 1);
                    if (espaco > 0)
                        corte = espaco + 1;
                    linhas.Add(resto.Substring(0, corte).TrimEnd());
                    resto = resto.Substring(corte);
                }
                linhas.Add(resto);
            }
            return linhas;
        }
    }
}
