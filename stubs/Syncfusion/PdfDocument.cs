// Stand-in for Syncfusion.Pdf's PdfDocument and its pages: pages record their drawing and Save writes them with iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using System.IO;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        public PdfDocument()
        {
            Pages = new PdfDocumentPageCollection(this);
        }

        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();

        public PdfDocumentPageCollection Pages { get; }

        public void Save(Stream stream)
        {
            var documento = new iTextSharp.text.Document();
            var escritor = iTextSharp.text.pdf.PdfWriter.GetInstance(documento, stream);
            escritor.CloseStream = false;
            for (int i = 0; i < Pages.Lista.Count; i++)
            {
                var pagina = Pages.Lista[i];
                documento.SetPageSize(new iTextSharp.text.Rectangle(pagina.Tamanho.Width, pagina.Tamanho.Height));
                if (i == 0)
                    documento.Open();
                else
                    documento.NewPage();
                escritor.PageEmpty = false;
                foreach (var operacao in pagina.Graphics.Operacoes)
                    operacao(escritor.DirectContent);
            }
            documento.Close();
        }

        /// <summary>
        /// Only drops the pages and ignores completely, where Syncfusion's Close(true) also
        /// releases the document's resources.
        /// </summary>
        public void Close(bool completely)
        {
            Pages.Lista.Clear();
        }
    }

    public class PdfPageSettings
    {
        public SizeF Size { get; set; } = PdfPageSize.A4;
    }

    public static class PdfPageSize
    {
        public static readonly SizeF A4 = new SizeF(595, 842);
    }

    public delegate void PageAddedEventHandler(object sender, PageAddedEventArgs args);

    public class PageAddedEventArgs : EventArgs
    {
        public PageAddedEventArgs(PdfPage page) => Page = page;

        public PdfPage Page { get; }
    }

    public class PdfDocumentPageCollection
    {
        private readonly PdfDocument documento;
        internal readonly List<PdfPage> Lista = new List<PdfPage>();

        internal PdfDocumentPageCollection(PdfDocument documento) => this.documento = documento;

        public event PageAddedEventHandler PageAdded;

        public PdfPage Add()
        {
            var pagina = new PdfPage(this, documento.PageSettings.Size);
            Lista.Add(pagina);
            PageAdded?.Invoke(this, new PageAddedEventArgs(pagina));
            return pagina;
        }

        // The page after this one, added when this is the last.
        internal PdfPage Seguinte(PdfPage pagina)
        {
            int i = Lista.IndexOf(pagina);
            return i >= 0 && i + 1 < Lista.Count ? Lista[i + 1] : Add();
        }
    }

    public class PdfPage
    {
        // Every page keeps 40-pt margins; drawing coordinates start at the client area's top left.
        internal const float Margem = 40;

        internal PdfPage(PdfDocumentPageCollection colecao, SizeF tamanho)
        {
            Colecao = colecao;
            Tamanho = tamanho;
            Graphics = new PdfGraphics(this);
        }

        internal PdfDocumentPageCollection Colecao { get; }
        internal SizeF Tamanho { get; }

        public PdfGraphics Graphics { get; }

        public SizeF GetClientSize() => new SizeF(Tamanho.Width - 2 * Margem, Tamanho.Height - 2 * Margem);
    }
}
