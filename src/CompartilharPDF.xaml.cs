/*
 * Builds the document for one order (`pedidoselecionado`) and either shares it as a PDF or shares
 * a promissory-note text, then leaves the page. For the PDF, `simcompartilhar` calls `GeraPdf`,
 * which lays out the received body text plus a bold "Retorno" header block and hands the bytes to
 * the platform `ISave` service. The handler then shares the local "pedido.pdf" if it exists and
 * calls `FechaTela`. `Promissoria` reads the creditor, the order, its items and its client from
 * the local SQLite database, and writes the amount in Portuguese words through `ConverterMoeda`.
 * It then sends the text through the system share sheet. `FechaTela` reads `config_sistema` to
 * choose the next page.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Threading.Tasks;
using SQLite;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompartilharPDF : ContentPage
    {
        /// <summary>
        /// Order identifier received from the caller; it is the key for the SQLite queries in
        /// `Promissoria` and decides navigation in `FechaTela`.
        /// </summary>
        private string pedidoselecionado;
        /// <summary>
        /// Body text written at the top of the PDF page in 11pt Courier.
        /// </summary>
        private string textoparaPDF;
        /// <summary>
        /// Text placed under the bold "Retorno" heading that `GeraPdf` draws after the body.
        /// </summary>
        private string TextoDataRetorno;
        /// <summary>
        /// Provides the SQLite database path (`bancosqlite`) used by every connection here, and the
        /// idle-time call made before returning to `MainPage`.
        /// </summary>
        Conexao classeconexao = new Conexao();

        public CompartilharPDF(string idpedido, string Texto, string DataRetorno)
        {
            InitializeComponent();
            pedidoselecionado = idpedido;
            textoparaPDF = Texto;
            TextoDataRetorno = DataRetorno;
        }


        // TRANSFORMA VALOR EM EXTENSIVO
        private static readonly string[] Unidades = {"", "um", "dois", "três", "quatro", "cinco", "seis", "sete", "oito", "nove",
                                              "dez", "onze", "doze", "treze", "quatorze", "quinze", "dezesseis", "dezessete",
                                              "dezoito", "dezenove"};

        /// <summary>
        /// The first two slots are empty because values 0 to 19 are read from `Unidades` and never
        /// reach this table.
        /// </summary>
        private static readonly string[] Dezenas = {"", "", "vinte", "trinta", "quarenta", "cinquenta", "sessenta",
                                             "setenta", "oitenta", "noventa"};

        /// <summary>
        /// Index 1 holds "cento" because exactly 100 is answered as "cem" in `ConverterTripla`
        /// before this table is read.
        /// </summary>
        private static readonly string[] Centenas = {"", "cento", "duzentos", "trezentos", "quatrocentos", "quinhentos", "seiscentos",
                                              "setecentos", "oitocentos", "novecentos"};
        /// <summary>
        /// Writes a money amount in Portuguese words, with the real and centavo parts in separate
        /// phrases. For example, 1234.56 gives "mil, duzentos e trinta e quatro reais e cinquenta e
        /// seis centavos".
        /// </summary>
        public static string ConverterMoeda(decimal valor)
        {
            // A negative amount is converted as its absolute value with "menos " in front, so the
            // rest of the method only sees values of zero or more.
            if (valor < 0)
                return "menos " + ConverterMoeda(Math.Abs(valor));

            // The integer part is truncated, and the centavos come from the rounded fraction.
            // `Math.Round` defaults to round-half-to-even, so 0.125 gives 12 centavos.
            long reais = (long)Math.Truncate(valor);
            long centavos = (long)Math.Round((valor - reais) * 100);

            var resultado = new System.Text.StringBuilder();

            // A zero integer part still prints "zero reais", and any centavos follow it, e.g. 0.40
            // gives "zero reais e quarenta centavos".
            if (reais == 0)
                resultado.Append("zero reais");
            else
            {
                var reaisExtenso = ConverterInteiro(reais);
                var unidadeReal = reais == 1 ? "real" : "reais";
                resultado.Append($"{reaisExtenso} {unidadeReal}");
            }

            // Zero centavos add nothing, so 5.00 ends at "cinco reais".
            if (centavos > 0)
            {
                var centavosExtenso = ConverterInteiro(centavos);
                var unidadeCentavo = centavos == 1 ? "centavo" : "centavos";
                resultado.Append($" e {centavosExtenso} {unidadeCentavo}");
            }

            return resultado.ToString();
        }

        /// <summary>
        /// Writes a number in words as "&lt;integer&gt; vírgula &lt;decimals&gt;", where the
        /// fractional part is scaled by 10^casasDecimais and read as a whole number. For example,
        /// 2.75 with 2 places gives "dois vírgula setenta e cinco".
        /// </summary>
        public static string ConverterDecimalGenerico(decimal valor, int casasDecimais = 2)
        {
            if (valor < 0)
                return "menos " + ConverterDecimalGenerico(Math.Abs(valor), casasDecimais);

            long inteiro = (long)Math.Truncate(valor);
            long decimais = (long)Math.Round((Math.Abs(valor - inteiro)) * (decimal)Math.Pow(10, casasDecimais));

            string parteInteira = ConverterInteiro(inteiro);
            // When the scaled fraction rounds to zero, only the integer words are returned,
            // without "vírgula".
            if (decimais == 0)
                return parteInteira;

            string parteDecimal = ConverterInteiro(decimais);
            return $"{parteInteira} vírgula {parteDecimal}";
        }

        /// <summary>
        /// Splits the number into millions, thousands and a remainder below 1000, and each nonzero
        /// group adds its words. The millions count goes back through this method, so 1_000_000_000
        /// becomes "mil milhões".
        /// </summary>
        public static string ConverterInteiro(long numero)
        {
            if (numero == 0)
                return "zero";

            if (numero < 0)
                return "menos " + ConverterInteiro(Math.Abs(numero));

            var resultado = new System.Text.StringBuilder();

            long milhoes = numero / 1_000_000;
            long resto = numero % 1_000_000;

            if (milhoes > 0)
            {
                // Singular "um milhão" for exactly one million; any other count gets the plural,
                // e.g. 2 gives "dois milhões".
                if (milhoes == 1)
                    resultado.Append("um milhão");
                else
                    resultado.Append(ConverterInteiro(milhoes) + " milhões");

                if (resto > 0)
                {
                    // "e" joins the groups when the rest is below 100 or a round number of
                    // hundred-thousands; otherwise a comma is used. For example, 2_000_050 gives
                    // "dois milhões e cinquenta" and 1_300_000 gives "um milhão e trezentos mil".
                    if (resto < 100 || resto % 100_000 == 0)
                        resultado.Append(" e ");
                    else
                        resultado.Append(", ");
                }
            }

            long milhares = resto / 1_000;
            long restoMil = resto % 1_000;

            if (milhares > 0)
            {
                // One thousand reads as plain "mil", not "um mil". Counts from 2 to 999 go through
                // `ConverterTripla`.
                if (milhares == 1)
                    resultado.Append("mil");
                else
                    resultado.Append(ConverterTripla(milhares) + " mil");

                if (restoMil > 0)
                {
                    // The same joining rule at the thousands level: 1200 becomes "mil e duzentos",
                    // while 1234 becomes "mil, duzentos e trinta e quatro".
                    if (restoMil < 100 || restoMil % 100 == 0)
                        resultado.Append(" e ");
                    else
                        resultado.Append(", ");
                }
            }

            if (restoMil > 0)
            {
                resultado.Append(ConverterTripla(restoMil));
            }

            // Trim removes any edge spaces left when some groups are empty.
            return resultado.ToString().Trim();
        }
        /// <summary>
        /// Writes a value from 1 to 999 in words, since every caller passes only nonzero values
        /// below 1000. The hundreds, tens and units are each joined by "e", so 345 becomes
        /// "trezentos e quarenta e cinco".
        /// </summary>
        private static string ConverterTripla(long valor)
        {
            // Exactly 100 is "cem"; 101 and above use "cento", as in "cento e um".
            if (valor == 100)
                return "cem";

            var resultado = new System.Text.StringBuilder();

            long centena = valor / 100;
            long resto = valor % 100;

            if (centena > 0)
            {
                resultado.Append(Centenas[centena]);
                if (resto > 0)
                    resultado.Append(" e ");
            }

            if (resto > 0)
            {
                // Values from 1 to 19 have their own words in `Unidades`, so they are not split
                // into tens and units.
                if (resto < 20)
                    resultado.Append(Unidades[resto]);
                else
                {
                    long dezena = resto / 10;
                    long unidade = resto % 10;

                    resultado.Append(Dezenas[dezena]);
                    if (unidade > 0)
                    {
                        resultado.Append(" e ");
                        resultado.Append(Unidades[unidade]);
                    }
                }
            }

            return resultado.ToString();
        }

        /// <summary>
        /// Runs for each page added to the document. It draws a black rectangle over the page's
        /// full client area as a border.
        /// </summary>
        private void Pages_PageAdded(object sender, PageAddedEventArgs args)
        {

            // metodo usado para desenhar uma borda em todas as paginas

            PdfPage page = args.Page;
            // The rectangle starts at the client-area origin and uses the client size, so the
            // border matches the area where `GeraPdf` places its text.
            page.Graphics.DrawRectangle(PdfPens.Black,
                new Syncfusion.Drawing.RectangleF(0, 0, page.GetClientSize().Width,
                page.GetClientSize().Height));
        }

        // metodo para gerar o PDF
        private void GeraPdf()
        {

            // Same path that `simcompartilhar` checks before sharing; this local is not passed to
            // the save call.
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pedido.pdf");


            //1. Criando um novo documento PDF
            PdfDocument document = new PdfDocument();

            //2. Adicionando um Evento quando uma nova Pagina é criada , isso é util caso precise usar algum cabeçalho na sua pagina PDF
            document.Pages.PageAdded += new PageAddedEventHandler(Pages_PageAdded);
            // The handler is attached before the first `Pages.Add`, so the first page gets its
            // border too.
            document.PageSettings.Size = PdfPageSize.A4;

            //3. Create page for adding to the document
            PdfPage page = document.Pages.Add();
            // All drawing below goes through the page's graphics or the layout results, never
            // straight to the document.
            PdfGraphics graphics = page.Graphics;


            //4. Criando o texto a ser adicionado no PDF
            // obs: as fontes exibidas NÃO suportam Alinhamento RTL, para isso precisa usar fontes externas com um encode diferente 

            PdfTextElement msgCabecalhoEmpresa = new PdfTextElement(textoparaPDF, new PdfStandardFont(PdfFontFamily.Courier, 11));
            // Paginate lets the body flow onto extra pages when it is longer than one page.
            PdfLayoutFormat format = new PdfLayoutFormat();
            format.Layout = PdfLayoutType.Paginate;
            // The returned result holds the page and bounds where the body text ended, and the
            // heading is placed from these.
            PdfLayoutResult result = msgCabecalhoEmpresa.Draw(page, new Syncfusion.Drawing.RectangleF(0, 0, page.GetClientSize().Width, page.GetClientSize().Height), format);



          
            // The heading block goes 10 points below the body's bottom edge, on the page where the
            // body ended.
            string Cabecalho = "\n\nRetorno\n\n"+ TextoDataRetorno;
            PdfFont fontCabecalho = new PdfStandardFont(PdfFontFamily.Courier, 16, PdfFontStyle.Bold);
            PdfLayoutElement element = new PdfTextElement(Cabecalho, fontCabecalho);
            PdfLayoutResult layoutResult = element.Draw(result.Page, new Syncfusion.Drawing.PointF(0, result.Bounds.Bottom + 10));


            //Save the document to the stream.
            MemoryStream stream = new MemoryStream();
            // The bytes are saved into the stream before `Close(true)` releases the document.
            document.Save((Stream)stream);

            //Close the document.
            document.Close(true);


            // The platform `ISave` implementation receives the file name, the MIME text and the
            // stream holding the saved PDF bytes.
            DependencyService.Get<ISave>().SaveAndView("pedido.pdf", "application / pdf", stream);
        }

        // metodo compartilhar PDF
        public async Task CompartilharArquivo(string caminho)
        {

            // Opens the system share sheet for the file at the given path, and waits until the
            // request completes.
            await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
            {
                Title = "Compartilhar PDF",
                File = new ShareFile(caminho)
            });
        }

        /// <summary>
        /// Button handler. Whether the share succeeds or the alert shows, `FechaTela` still runs
        /// afterwards and leaves this page.
        /// </summary>
        private async void simcompartilhar(object sender, EventArgs args)
        {
            // metodo usado para gerar o PDF
            GeraPdf();

            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pedido.pdf");



            // Sharing depends on "pedido.pdf" being at this local-data path after the save step;
            // if it is not there, the failure alert is shown.
            if (File.Exists(fileName))
            {
                // Compartilha o arquivo PDF se ele existir
                await CompartilharArquivo(fileName);
            }
            else
            {
                await DisplayAlert("FALHA", "PDF FALHA", "OK");
            }





            // Runs after both branches, so the page is always left once the user dismisses the
            // share sheet or the alert.
            FechaTela();




        }
        /// <summary>
        /// Leaves the page without generating or sharing anything.
        /// </summary>
        private void naocompartilhar(object sender, EventArgs args)
        {
            //Fecha tela
            FechaTela();
        }   
        
        
        /// <summary>
        /// Shows an alert saying the function is not active; it does nothing else.
        /// </summary>
        private async void ReImprimir(object sender, EventArgs args)
        {
              await this.DisplayAlert("Atenção", "Função Não Ativa No Momento!", "OK");
            
        }

        /// <summary>
        /// Builds the promissory-note text with four separate SQLite connections, in this order:
        /// creditor settings, the order's client and due date, the item total, and the client's
        /// data. The text is then passed to `CompartilharTexto`.
        /// </summary>
        private async void Promissoria(object sender, EventArgs args)
        {

                string texto = "";

                // These defaults remain when a query returns no rows. For example, with no
                // matching order the client lookup uses id "0" and the due date prints "Vazio".
                string idcliente = "0";
                string Vencimento = "Vazio";
                string Credor = "";
                string CPFCredor = "";
                double ValorPromissoria;

                using (var con = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    // `CreateTable` ensures the table exists before the query, so an empty
                    // database gives no rows rather than a missing-table error.
                    con.CreateTable<Conexao.config_sistema>();
                    var itemscategoria = con.Query<Conexao.config_sistema>("select * from config_sistema");

                    // With several configuration rows, the last one sets the creditor name and
                    // CPF.
                    foreach (var itemcategoria in itemscategoria.ToList())
                    {
                        Credor = itemcategoria.Proissoria_Credor;
                        CPFCredor = itemcategoria.Proissoria_CPF;
                    }
                }

                using (var con = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    con.CreateTable<Conexao.pedido>();
                    // Only `idcliente` and `data_retorno` are selected, so only those members of
                    // the mapped objects are filled.
                    var itens = con.Query<Conexao.pedido>("select idcliente, data_retorno from pedido where idpedidofirebird = ?", pedidoselecionado);

                    foreach (var item in itens.ToList())
                    {

                        idcliente = item.idcliente.ToString();
                      DateTime  DataRetorno = item.data_retorno;
                        // The due date is formatted with the device's current culture, and the
                        // same string appears in two places in the note.
                        Vencimento = DataRetorno.ToString();

                    }

                }


                using (var con = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    String str = "";
                    str = "select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ?";

                    con.CreateTable<Conexao.itenspedido>();
                    var itens = con.Query<Conexao.itenspedido>(str, pedidoselecionado);

                    // The amount is the sum of conferred quantity times unit price over the
                    // order's items. For example, 2 × 10.50 plus 1 × 4.00 gives 25.00, and an
                    // order with no items gives 0.
                    ValorPromissoria = itens.ToList().Sum(a => (a.quantconferida * a.valorunit));

                }

                using (var con = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    con.CreateTable<Conexao.clientes>();
                    var itens = con.Query<Conexao.clientes>("select * from clientes where Id = ?", idcliente);

                    // The note text is appended once for each matching client row. If no client
                    // matches, `texto` stays empty and an empty text is shared.
                    foreach (var itemcliente in itens.ToList())
                    {

                        DateTime DataAgora = DateTime.Now;

                        texto = texto
                            + Environment.NewLine + "------------------------------------------------"
                            + Environment.NewLine + "                  Promissória                 "
                            + Environment.NewLine + "------------------------------------------------"
                            + Environment.NewLine + "Vencimento : " + Vencimento
                            + Environment.NewLine + "Valor : R$" + ValorPromissoria
                            + Environment.NewLine + "No dia " + Vencimento + ", pagarei por esta via de NOTA PROMISSÓRIA a "
                            + Environment.NewLine + Credor + ","
                            + Environment.NewLine + " inscrito(a) no CPF sob o nº " + CPFCredor + ", "
                            + Environment.NewLine + " ou à sua ordem, a quantia de "
                            + Environment.NewLine + ConverterMoeda(Convert.ToDecimal(ValorPromissoria)) + ", "
                            + Environment.NewLine + " em moeda corrente deste país."
                            + Environment.NewLine
                            + Environment.NewLine + "Emitente (Devedor): " + itemcliente.nome
                            + Environment.NewLine + "CPF :" + itemcliente.cpf
                            + Environment.NewLine + "Endereço: " + itemcliente.endereco + " " + itemcliente.bairro + " " + itemcliente.cidade + " " + itemcliente.uf
                            + Environment.NewLine
                            + Environment.NewLine
                            + Environment.NewLine
                            + Environment.NewLine
                            + itemcliente.cidade + " " + DataAgora.ToString()
                            + Environment.NewLine
                            + Environment.NewLine
                            + Environment.NewLine
                            + Environment.NewLine
                            + "Ass.:_____________________________________"
                            + Environment.NewLine
                            + Environment.NewLine
                            + Environment.NewLine;

                    }

                }



                // Sends the finished text through the share sheet with the title "Imprimir".
                await CompartilharTexto(texto);
}
        public async Task CompartilharTexto(string texto)
        {

            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Text = texto,
                Title = "Imprimir"
            });
        }

        /// <summary>
        /// Picks the next page from `config_sistema`. It removes this page from the navigation
        /// stack, then pushes either the cloud update page for this order or `MainPage`. If the
        /// table has no rows, no navigation happens and the page stays open.
        /// </summary>
        private async void FechaTela()
        {

            using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();
                var items = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

                foreach (var item in items.ToList())
                {
                    // Tratamento para empresas que estão autorizadas a sincronizar automatico, apos importação do pedido
                    if (item.SincronizaAutomatico == "SIM" & pedidoselecionado != "0")
                    {
                            // The current page is removed before the push, so going back does not
                            // return to this screen.
                            Navigation.RemovePage(this);

                            // Only an order other than "0" with `SincronizaAutomatico` equal to
                            // "SIM" reaches the cloud update page, which receives the order id and
                            // "N".
                            await Navigation.PushAsync(new AtualizaNuvem(pedidoselecionado, "N"));

                    }
                    else
                    {
                        this.Navigation.RemovePage(this);
                        // The idle timer is reactivated only on the path back to `MainPage`.
                        this.classeconexao.AtivaTempoOcioso();
                        await this.Navigation.PushAsync(new MainPage());
                    }

                }
            }
        }







    }


}
