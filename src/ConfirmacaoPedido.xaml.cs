/*
 * A Xamarin.Forms page that shows the items of one order for checking, filters them by typed or
 * scanned code, and builds a text receipt to share. The constructor reads local SQLite tables
 * through the shared `Conexao` object to choose the layout, decide whether the order is finished,
 * and bind the item list to a `ProdutosConfirmacaoViewModel`. Finishing the order records the
 * client id that the receipt and commission code read later.
 * `ImprimirCompartilharComprovantePedido` loads the company, seller and return-date data into
 * fields, totals what the client owes, builds the receipt in one of two widths, and passes the
 * text to the share sheet. The commission percentage is chosen in
 * `calculaporcentagemcomissaocliente` and is used by both the receipt builders and `resumopedido`.
 */
namespace SysaVan
{
    using FluentFTP;
    using System;
    using System.Linq;
    using System.Reflection;
    using Plugin.SimpleAudioPlayer;
    using System.Threading.Tasks;
    using System.IO;
    using SQLite;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using Newtonsoft.Json;
    using SysaVan.Models;
    using SysaVan.ViewModel;
    using Shiny.BluetoothLE;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmacaoPedido : ContentPage
    {
        /// <summary>
        /// Page state shared between methods. `pedidofinalizado` holds "SIM" or "NAO".
        /// `idclientesqlite` is set by `verificaliberacao` and read by the receipt and balance
        /// queries. `textodocomprovante` is the receipt text built by the two receipt methods.
        /// `espacovazio` is the padding string that `completacomespaco` hands back.
        /// </summary>
        string pedidofinalizado, nomedaempresa, observacaopadraosac, nomevendedornosistema, idclientesqlite, textodocomprovante, espacovazio;
        string nomedapraca;

        /// <summary>
        /// Running total for the receipt's "Valor De Pepino" line. It is reset and filled by
        /// `geravalortotalpepinosparareceberatualizado` each time a receipt is built.
        /// </summary>
        double valortotalpepinosataulizado;
        string codigopedido, nomeclientenopedido, iditemselecionado;
        string dataretornoimpressao;
        string layouttela;

        /// <summary>
        /// Set by `calculaporcentagemcomissaocliente`, or set to 0 by its callers when that call
        /// throws. Callers read it straight after the call.
        /// </summary>
        double porcentagemcomissao;

        /// <summary>
        /// Plays the error sound when a scanned code is not found in `Entry_Completed`.
        /// </summary>
        ISimpleAudioPlayer player;

        Conexao con = new Conexao();

        /// <summary>
        /// `idpedido` is matched against `idpedidofirebird` in the pedido table, and against
        /// `idpedido` in itenspedido.
        /// </summary>
        public ConfirmacaoPedido(string idpedido, string nomedoclientes)
        {
            InitializeComponent();
            BindingContext = new ProdutosConfirmacao();

            codigopedido = idpedido;
            this.labelpedido.Text = "Cod. Pedido : " + idpedido;

            // The layout setting comes from config_sistema. With several rows the last one
            // decides. With no rows `layouttela` stays null, so the phone-size adjustments below
            // are skipped.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var paginas = con.consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema").ToList();
            foreach (var b in paginas)
            {
                if (b.TamanhoLayout == "tablet")
                {
                    layouttela = "tablet";
                }
                else
                {
                    layouttela = "celular";
                }
            }

            if (layouttela == "celular")
            {
                EditPesquisaproduto.WidthRequest = 250;
                stackpesquisa.Padding = new Thickness(10, 0, 10, 0);
            }




            labelnomecliente.Text = nomedoclientes;
            nomeclientenopedido = nomedoclientes;

            iditemselecionado = "";

            // The print and share buttons start hidden. `verificaliberacao` runs after this so
            // that it can show them again for a finished order; reversing these steps would keep
            // them hidden.
            btimprimirframe.IsVisible = false;
            btimprimircompartilhar.IsVisible = false;

            verificaliberacao(codigopedido);
            // This binding replaces the plain `ProdutosConfirmacao` set above. The "" search text
            // lists every item of the order.
            this.BindingContext = new
            ProdutosConfirmacaoViewModel(idpedido, "", "1");
            // Index 0 puts `Entry_Completed` into barcode mode, where the first six characters of
            // a scan are used. Index 1 filters with the raw text.
            picker.SelectedIndex = 0;
            // The error sound is an embedded resource named "SysaVan.Sons." plus the file
            // name. If the name is wrong, the stream comes back null.
            Stream streamDoAudio = GetStreamFromFile("ErroSom.mp3");
            // The player loads the stream once here and is replayed for each code that is not
            // found.
            player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load(streamDoAudio);     
        }

        private async void devolvertodos(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new DevolverTodosItensConfirmacao(codigopedido, nomeclientenopedido));
        }

        private async void abreomenu(object sender, EventArgs args)
        {

            // Any other choice, including Cancel or dismissing the sheet, matches no branch and
            // does nothing.
            string action = await DisplayActionSheet("Menu", "Cancel", null, "Adicionar Produto", "Alterar Cliente", "Dados Do Cliente");
            if (action == "Adicionar Produto")
            {
                await Navigation.PushAsync(new ConsultaProdutos(this.codigopedido, nomeclientenopedido, ""));
            }
            if (action == "Alterar Cliente")
            {
                await Navigation.PushAsync(new ConsultaClientes(codigopedido));
            }
            if (action == "Dados Do Cliente")
            {
                DadosDoCliente();
            }
        }

        /// <summary>
        /// Opens the client form for the client linked to this order. If pedido has no matching
        /// row, nothing happens.
        /// </summary>
        private async void DadosDoCliente()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();

            var paginas = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", this.codigopedido).ToList();
            foreach (var b in paginas)
            {
                await Navigation.PushAsync(new CadCliente(b.idcliente.ToString(), "0"));
            }
        }
        
        private Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The resource name is the fixed prefix followed by `filename`. A name with no match
            // gives a null stream.
            var stream = assembly.GetManifestResourceStream("SysaVan.Sons." + filename);
            return stream;
        }

        /// <summary>
        /// Decides whether the order is finished and records its client id. A row counts as
        /// finished when its `status` differs from `origem_ao_importar`. With several matching rows
        /// the last one decides. With none, the order stays "NAO" and `idclientesqlite` keeps its
        /// earlier value.
        /// </summary>
        private void verificaliberacao(string idpedidoparaverificar)
        {
            pedidofinalizado = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var paginas = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", idpedidoparaverificar).ToList();
            foreach (var b in paginas)
            {
                idclientesqlite = b.idcliente.ToString();
                if (b.status != b.origem_ao_importar)
                {
                    pedidofinalizado = "SIM";

                }
                else
                {
                    pedidofinalizado = "NAO";
                }
            }

            if (pedidofinalizado == "SIM")
            {
                btimprimirframe.IsVisible = true;
                btimprimircompartilhar.IsVisible = true;
            }


        }

        /// <summary>
        /// Event handler for the reprint/share button, which is visible only for finished orders.
        /// </summary>
        private void reimprimircompartilharcomprovante(object sender, EventArgs args)
        {
            ImprimirCompartilharComprovantePedido();
        }

        /// <summary>
        /// Opens the system share sheet with plain text. The receipt is shared this way instead of
        /// being sent to a printer here.
        /// </summary>
        public async Task CompartilharTexto(string texto)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = texto,
                Title = "Compartilhando texto"
            });
        }

        /// <summary>
        /// Builds the amount shown as "Valor De Pepino". It finds the client by `idclientesqlite`.
        /// It adds `totalpepino` from each of that client's orders whose `origem_ao_importar` is
        /// CONFIRMADO and whose `status` is PEPINO. It then adds each contas_receber balance
        /// (`valor` minus `valor_quitado`) above 0.05, looked up by the client's
        /// `idclientefirebird`. Example: pepino orders of 30 and 20 plus balances of 15 and 0.03
        /// give 65, because the 0.03 balance is skipped.
        /// </summary>
        private void geravalortotalpepinosparareceberatualizado()
        {
            valortotalpepinosataulizado = 0;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            var conexao = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite).ToList();
            foreach (var b in conexao)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                // The 'like' patterns have no wildcards, so they match only the exact text,
                // compared with SQLite's case rules for LIKE.
                var conexao0 = con.consqlite.Query<Conexao.pedido>("select * from pedido where idcliente = ? and origem_ao_importar like 'CONFIRMADO' and status like 'PEPINO'", idclientesqlite).ToList();
                foreach (var c in conexao0)
                {
                    valortotalpepinosataulizado = valortotalpepinosataulizado + c.totalpepino;
                }
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.contas_receber>();
                var conexao1 = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_cliente_firebird = ?", b.idclientefirebird).ToList();
                double quantidadetotalpepinistrasarmazena;
                foreach (var d in conexao1)
                {
                    try
                    {
                        quantidadetotalpepinistrasarmazena = d.valor - d.valor_quitado;
                    }
                    catch
                    {
                        quantidadetotalpepinistrasarmazena = 0;
                    }

                    // Balances of 0.05 or less are left out, so rounding leftovers on settled
                    // entries do not count.
                    if (quantidadetotalpepinistrasarmazena > 0.05)
                    {
                        valortotalpepinosataulizado = valortotalpepinosataulizado + quantidadetotalpepinistrasarmazena;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the user answers "Sim". It fills the fields the receipt builders read
        /// (return date, company name, default observation, seller name), updates the client's open
        /// total, then builds and shares the receipt. The receipt type defaults to "80" unless a
        /// config_sistema row sets it.
        /// </summary>
        private async void ImprimirCompartilharComprovantePedido()
        {
           
            string tiporecibo = "80";
            var resposta = (await DisplayAlert("Imprimir/Compartilhar", "Gostaria de imprimir ou compartilhar o pedido?", "Sim", "Não")).ToString();
            // `DisplayAlert` returns a bool, and its `ToString` gives "True" for the accept
            // button.
            if (resposta == "True")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                var conexao = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", this.codigopedido).ToList();
                foreach (var c in conexao)
                {
                    try
                    {
                        // Any exception from parsing the fixed date string or from the comparison
                        // is caught, and the text "Erro Data" is printed in place of the return
                        // date.
                        if (c.data_retorno > Convert.ToDateTime("01.01.01"))
                        {
                            dataretornoimpressao = c.data_retorno.ToString();
                        }
                        else
                        {
                            dataretornoimpressao = "Erro Data";
                        }
                    }
                    catch
                    {
                        dataretornoimpressao = "Erro Data";
                    }

                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_comissao>();
                // Company name and default observation come from config_comissao. With several
                // rows the last one wins.
                var paginas = con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao").ToList();
                foreach (var b in paginas)
                {
                    nomedaempresa = b.NomeEmpresa;
                    observacaopadraosac = b.ObservacaoPadraoSac;
                    
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                var conexao1 = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList();
                foreach (var c in conexao1)
                {
                    nomevendedornosistema = c.nomevendedor;
                    tiporecibo = c.TipoReciboImpressora;
                }
                // Must run before a receipt builder, because both builders print
                // `valortotalpepinosataulizado`. It depends on `idclientesqlite`, which
                // `verificaliberacao` set in the constructor.
                geravalortotalpepinosparareceberatualizado();
                // Only "59" selects the narrow layout. Any other value, null included, gives the
                // wide layout.
                if (tiporecibo == "59")
                {
                    comprovante59linhas();
                }
                else
                {
                    comprovante80linhas();
                }

                await CompartilharTexto(textodocomprovante);

            }
        }

        /// <summary>
        /// Returns the first ten characters of the stored return-date text. Shorter text is
        /// returned whole, and null becomes "".
        /// </summary>
        private string dataretornoresumida()
        {
            string data = dataretornoimpressao ?? "";
            return data.Length > 10 ? data.Substring(0, 10) : data;
        }

        /// <summary>
        /// Builds the narrow receipt in `textodocomprovante`. It writes a header, then one line for
        /// each item's product text followed by a "quantity / unit price" line. Next come totals,
        /// return date, the "Valor De Pepino" amount and the default observation. For each client
        /// row that matches `idclientesqlite`, a detachable section follows with contact, address,
        /// totals and a signature line. It reads the fields that
        /// `ImprimirCompartilharComprovantePedido` filled just before calling it.
        /// </summary>
        private void comprovante59linhas()
        {
            textodocomprovante = nomedaempresa +
             Environment.NewLine +
                "NOVO PEDIDO" +
               Environment.NewLine +
               "Vendedor:" + nomevendedornosistema +
               Environment.NewLine +
                "Pedido: " + codigopedido +
                Environment.NewLine +
                nomeclientenopedido +
                Environment.NewLine +
                "--------Items--------" +
            Environment.NewLine +
               "Produto" +
                       Environment.NewLine +
               "Quant/V.Unit" +
                      Environment.NewLine +
                "---------------------";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // The join with produto is used only to sort items by product description. Items whose
            // product has no produto row are dropped.
            var conexao1 = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", this.codigopedido).ToList();

            string listadeprodutos = " ";
            var totalitens = conexao1.Count();
            double totalvenda;
            // Order total is the sum of counted quantity times unit price. Example: 3 × 12.50 plus
            // 2 × 5.00 gives 47.50. In that example `totalquant` is 5 and `totalitens` is 2, since
            // it counts item rows, not units.
            totalvenda = conexao1.Sum(a => (a.quantconferida * a.valorunit));

            try
            {
                // Any exception from the commission lookup leaves the percentage at 0 instead of
                // stopping the receipt.
                calculaporcentagemcomissaocliente(totalvenda);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            double valordacomissao = porcentagemcomissao * totalvenda / 100;
            double precentagemdavendamenoscomissao = totalvenda - valordacomissao;
            totalvenda = Math.Round(totalvenda, 2);
            valordacomissao = Math.Round(valordacomissao, 2);
            double valordavendamenoscomissao = Math.Round(precentagemdavendamenoscomissao, 2);
            var totalquant = conexao1.Sum(a => (a.quantconferida));

            foreach (var c in conexao1)
            {
                 // Resets the product text for each item. An item with no produto row prints a
                 // single space.
                 listadeprodutos = " ";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                var conexao0 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", c.idproduto).ToList();
                foreach (var d in conexao0)
                {
                    listadeprodutos = d.descricao;
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    var conexao2 = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = ?", c.idgrade).ToList();
                    foreach (var g in conexao2)
                    {

                        // Each matching grade row rebuilds the text from the previous text, so it
                        // reads "codbarras - descricao tamanho". With more than one matching row,
                        // the earlier barcodes stay in front.
                        listadeprodutos = g.codbarras + " - " + listadeprodutos + " " + g.tamanhoprod;
                    }
                }
                textodocomprovante = textodocomprovante +
                Environment.NewLine +
                 listadeprodutos +
                Environment.NewLine +

                c.quantconferida.ToString() + " / " + c.valorunit.ToString("C");
            }
            textodocomprovante = textodocomprovante +
            Environment.NewLine +
                "---------------------";

            textodocomprovante = textodocomprovante +
            Environment.NewLine +
            "T. Quant.: " + totalquant.ToString() + " / T. Itens : " + totalitens.ToString();
            textodocomprovante = textodocomprovante +
            Environment.NewLine +
                "Total Pedido : " + totalvenda.ToString("C") +
                Environment.NewLine;

            textodocomprovante = textodocomprovante + Environment.NewLine +
                "***** DATA RETORNO *****" +
                    Environment.NewLine
                    + dataretornoresumida();
            textodocomprovante = textodocomprovante + Environment.NewLine +
           "*** Valor De Pepino ***" +
                    Environment.NewLine +
                    valortotalpepinosataulizado.ToString("C") + Environment.NewLine;

            textodocomprovante = textodocomprovante + Environment.NewLine +
           observacaopadraosac;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            // The closing section is written once for each matching client row. With no row it is
            // left out entirely, signature line included.
            var paginas = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite).ToList();
            foreach (var i in paginas)
            {
                textodocomprovante = textodocomprovante +
                Environment.NewLine +
                " " +
                Environment.NewLine +
                " " +
                Environment.NewLine +
                "---------------------" +
                Environment.NewLine +
                " " +
                Environment.NewLine +
                " " +
                Environment.NewLine +
                "Dados Do Pedidos :" +
                codigopedido +
                Environment.NewLine +
                nomeclientenopedido +
                Environment.NewLine +
                i.Telefone +
                " / " +
                i.celular +
                Environment.NewLine +
                "Endereço : " +
                Environment.NewLine +
                i.endereco +
                i.numero +
                Environment.NewLine +
                i.bairro +
                "/" +
                i.cidade +
                Environment.NewLine +
"Referencia : " +
Environment.NewLine +
i.referencia +
Environment.NewLine +
                " " +
                Environment.NewLine +
                "T. Quant.: " + totalquant.ToString() + " / T. Itens : " + totalitens.ToString() + Environment.NewLine +
                "Total Pedido : " + totalvenda.ToString("C") +
                        Environment.NewLine +
                    "Data Retorno : " + dataretornoresumida() + " " +
                            Environment.NewLine;
                textodocomprovante = textodocomprovante + Environment.NewLine +
     "*** Valor De Pepino ***" +
              Environment.NewLine +
              valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                textodocomprovante = textodocomprovante +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        "Ass.:________________";
            }
        }

        /// <summary>
        /// Builds the wide receipt. It follows the same order as the narrow one and adds the praca
        /// name. Each item is written on one line, with the product text set to exactly 32
        /// characters so the quantity and price columns line up under the header. The closing
        /// section adds a centred title and extra blank lines after the signature.
        /// </summary>
        private void comprovante80linhas()
        {
            
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.praca>();
            // The praca name printed on the receipt comes from the last row of praca. With no rows
            // it prints nothing after "Praça:".
            var conexao = con.consqlite.Query<Conexao.praca>("select * from praca").ToList();
            foreach (var c in conexao)
            {
                nomedapraca = c.nome;
            }

            textodocomprovante = nomedaempresa +
            Environment.NewLine +
               "NOVO PEDIDO" +
               Environment.NewLine +
               "Praça:" + nomedapraca +
               Environment.NewLine +
               "Vendedor:" + nomevendedornosistema +
               Environment.NewLine +
                "Pedido: " + codigopedido +
                Environment.NewLine +
                nomeclientenopedido +
                Environment.NewLine +
                "------------------Items-------------------" +
            Environment.NewLine +
                "Produto                      /Quant/V.Unit" +
                     Environment.NewLine +
                "------------------------------------------";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var conexao1 = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", this.codigopedido).ToList();

            string listadeprodutos = " ";
            var totalitens = conexao1.Count();
            double totalvenda;
            totalvenda = conexao1.Sum(a => (a.quantconferida * a.valorunit));

            try
            {
                calculaporcentagemcomissaocliente(totalvenda);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            double valordacomissao = porcentagemcomissao * totalvenda / 100;
            double precentagemdavendamenoscomissao = totalvenda - valordacomissao;
            totalvenda = Math.Round(totalvenda, 2);
            valordacomissao = Math.Round(valordacomissao, 2);
            double valordavendamenoscomissao = Math.Round(precentagemdavendamenoscomissao, 2);
            var totalquant = conexao1.Sum(a => (a.quantconferida));

            foreach (var w in conexao1)
            {
                listadeprodutos = " ";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                var conexao0 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", w.idproduto).ToList();
                foreach (var c in conexao0)
                {
                    listadeprodutos = c.descricao;
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    var conexao2 = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = ?", w.idgrade).ToList();
                    foreach (var g in conexao2)
                    {

                        listadeprodutos = g.codbarras + " - " + listadeprodutos + " " + g.tamanhoprod;
                    }
                }
                // Texts shorter than 32 characters get dashes from `completacomespaco`. Longer
                // texts are cut to 32. Example: a 20-character text gets 12 dashes, and a
                // 40-character text loses its last 8 characters.
                var testetamanhodaqstring = listadeprodutos.Length;
                if (testetamanhodaqstring < 32)
                {
                    // Only padding of 1 to 25 is set by `completacomespaco`. For a text of 6
                    // characters or fewer, the padding needed is 26 to 32, and `espacovazio` keeps
                    // whatever value it had before (null if never set).
                    completacomespaco(32 - testetamanhodaqstring);
                    listadeprodutos = listadeprodutos + espacovazio;
                }
                else
                {
                    listadeprodutos = listadeprodutos.Substring(0,32);
                }
                textodocomprovante = textodocomprovante +
                Environment.NewLine +
               listadeprodutos + " / " +
                w.quantconferida.ToString() + " / " + w.valorunit.ToString("C");
            }
            textodocomprovante = textodocomprovante +
            Environment.NewLine +
                "------------------------------------------";

            textodocomprovante = textodocomprovante +
            Environment.NewLine +
            "T. Quant.: " + totalquant.ToString() + " / T. Itens : " + totalitens.ToString();
            textodocomprovante = textodocomprovante +
            Environment.NewLine +
                "Total Pedido : " + totalvenda.ToString("C") +
                Environment.NewLine;

            textodocomprovante = textodocomprovante + Environment.NewLine +
                "***** DATA RETORNO *****" +
                    Environment.NewLine
                    + dataretornoresumida();
            textodocomprovante = textodocomprovante + Environment.NewLine +
           "*** Valor De Pepino ***" +
                    Environment.NewLine +
                    valortotalpepinosataulizado.ToString("C") + Environment.NewLine;

            textodocomprovante = textodocomprovante + Environment.NewLine +
           observacaopadraosac;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            var paginas = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite).ToList();
            foreach (var i in paginas)
            {
                textodocomprovante = textodocomprovante +
                Environment.NewLine +
                " " +
                Environment.NewLine +
                " " +
                Environment.NewLine +
                "------------------------------------------" +
                Environment.NewLine +
                "                  Canhoto                 "+
                Environment.NewLine +
                " " +
                Environment.NewLine +
                " " +
                Environment.NewLine +
                "Praça:" + nomedapraca +
                       Environment.NewLine +
                "Dados Do Pedido :" +
                       codigopedido +
                       Environment.NewLine +
                       nomeclientenopedido +
                       Environment.NewLine +
                       i.Telefone +
                       " / " +
                       i.celular +
                       Environment.NewLine +
                       "Endereço : " +
                       Environment.NewLine +
                       i.endereco +
                       " - " +
                       i.numero +
                       Environment.NewLine +
                       i.bairro +
                       "/" +
                       i.cidade +
                       Environment.NewLine +
"Referencia : " +
Environment.NewLine +
i.referencia +
Environment.NewLine +
" " +
Environment.NewLine +
"T. Quant.: " + totalquant.ToString() + " / T. Itens : " + totalitens.ToString() + Environment.NewLine +
"Total Pedido : " + totalvenda.ToString("C") +
        Environment.NewLine +
    "Data Retorno : " + dataretornoresumida() + " " +
            Environment.NewLine;
                textodocomprovante = textodocomprovante + Environment.NewLine +
                "*** Valor De Pepino ***" +
                Environment.NewLine +
                valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                textodocomprovante = textodocomprovante +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        "Ass.:____________________________" +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine +
                        " " +
                        Environment.NewLine;
            }
        }

        /// <summary>
        /// Sets `espacovazio` to a run of dashes of the given length, from 1 to 25. For any other
        /// count the field is left unchanged, and the caller appends whatever it already held.
        /// </summary>
        private void completacomespaco(int quantidadeespaco)
        {
            if (quantidadeespaco == 1)
            {
                espacovazio = "-";
                return;
            }
            if (quantidadeespaco == 2)
            {
                espacovazio = "--";
                return;
            }
            if (quantidadeespaco == 3)
            {
                espacovazio = "---";
                return;
            }
            if (quantidadeespaco == 4)
            {
                espacovazio = "----";
                return;
            }
            if (quantidadeespaco == 5)
            {
                espacovazio = "-----";
                return;
            }
            if (quantidadeespaco == 6)
            {
                espacovazio = "------";
                return;
            }
            if (quantidadeespaco == 7)
            {
                espacovazio = "-------";
                return;
            }
            if (quantidadeespaco == 8)
            {
                espacovazio = "--------";
                return;
            }
            if (quantidadeespaco == 9)
            {
                espacovazio = "---------";
                return;
            }
            if (quantidadeespaco == 10)
            {
                espacovazio = "----------";
                return;
            }
            if (quantidadeespaco == 11)
            {
                espacovazio = "-----------";
                return;
            }
            if (quantidadeespaco == 12)
            {
                espacovazio = "------------";
                return;
            }
            if (quantidadeespaco == 13)
            {
                espacovazio = "-------------";
                return;
            }
            if (quantidadeespaco == 14)
            {
                espacovazio = "--------------";
                return;
            }
            if (quantidadeespaco == 15)
            {
                espacovazio = "---------------";
                return;
            }
            if (quantidadeespaco == 16)
            {
                espacovazio = "----------------";
                return;
            }
            if (quantidadeespaco == 17)
            {
                espacovazio = "-----------------";
                return;
            }
            if (quantidadeespaco == 18)
            {
                espacovazio = "------------------";
                return;
            }
            if (quantidadeespaco == 19)
            {
                espacovazio = "-------------------";
                return;
            }
            if (quantidadeespaco == 20)
            {
                espacovazio = "--------------------";
                return;
            }
            if (quantidadeespaco == 21)
            {
                espacovazio = "---------------------";
                return;
            }
            if (quantidadeespaco == 22)
            {
                espacovazio = "----------------------";
                return;
            }
            if (quantidadeespaco == 23)
            {
                espacovazio = "-----------------------";
                return;
            }
            if (quantidadeespaco == 24)
            {
                espacovazio = "------------------------";
                return;
            }
            if (quantidadeespaco == 25)
            {
                espacovazio = "-------------------------";
                return;
            }
        }

        /// <summary>
        /// Computes the order total and the commission amount, rounds both to two places, and opens
        /// the summary page with them. Example: a 750.00 total at 3% gives a commission of 22.50.
        /// The loading spinner is shown at the start.
        /// </summary>
        private async void resumopedido(object sender, EventArgs args)
        {
            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // Only the two columns needed for the total are read. Items are not joined with
            // produto here, so items with no product row still count toward this total.
            var conexao = con.consqlite.Query<Conexao.itenspedido>("select quantconferida, valorunit from itenspedido where idpedido = ? order by idpedido", this.codigopedido).ToList();

            double valordoticket;
            valordoticket = conexao.Sum(a => (a.quantconferida * a.valorunit));
            try
            {
                calculaporcentagemcomissaocliente(valordoticket);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            double valordacomissao = porcentagemcomissao * valordoticket / 100;
            double precentagemdavendamenoscomissao = valordoticket - valordacomissao;

            valordoticket = Math.Round(valordoticket, 2);
            valordacomissao = Math.Round(valordacomissao, 2);
            double valordavendamenoscomissao = Math.Round(precentagemdavendamenoscomissao, 2);

            await Navigation.PushAsync(new ResumoConfirmacaoPedido(codigopedido, nomeclientenopedido, valordoticket, valordacomissao));

           
        }

        /// <summary>
        /// Chooses the commission percentage for this order's client. The client's own
        /// `porcent_comissao` is used when it is above 0. If not, the praca tiers apply when their
        /// three percentages add up to more than 0. Otherwise the config_comissao tiers apply. With
        /// several praca or config rows, the last row processed decides. If there is no pedido or
        /// client row, the percentage stays 0.
        /// </summary>
        private void calculaporcentagemcomissaocliente(double valordavenda)
        {
            porcentagemcomissao = 0;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var paginas = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", this.codigopedido).ToList();
            foreach (var b in paginas)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                var paginas1 = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", b.idcliente).ToList();
                foreach (var d in paginas1)
                {
                    try
                    {
                        porcentagemcomissao = d.porcent_comissao;
                    }
                    catch
                    {
                        porcentagemcomissao =0;
                    }
                   
                    // A positive client percentage stops the search here. Zero or a negative value
                    // falls through to the praca tiers.
                    if (porcentagemcomissao > 0)
                    {

                    }
                    else
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.praca>();
                        var paginas0 = con.consqlite.Query<Conexao.praca>("select * from praca").ToList();

                        {
                            foreach (var c in paginas0)
                            {
                                double porcentagemvenda01;
                                try
                                {
                                    porcentagemvenda01 = c.porcentagem_comissao01;
                                }
                                catch
                                {
                                    porcentagemvenda01 = 0;
                                }
                                double porcentagemvenda02;
                                try
                                {
                                    porcentagemvenda02 = c.porcentagem_comissao02;
                                }
                                catch
                                {
                                    porcentagemvenda02 = 0;
                                }
                                double porcentagemvenda03;
                                try
                                {
                                    porcentagemvenda03 = c.porcentagem_comissao03;
                                }
                                catch
                                {
                                    porcentagemvenda03 = 0;
                                }
                                double totaldasporcentagens;
                                totaldasporcentagens = porcentagemvenda01 + porcentagemvenda02 + porcentagemvenda03;

                                if (totaldasporcentagens > 0)
                                {
                                    // Praca tiers: up to `valor_comissao01` uses the first
                                    // percentage, up to `valor_comissao03` the second, and above
                                    // that the third. Example: percentages 2, 3 and 4 with limits
                                    // 500 and 1000 give 3% for a 750 sale.
                                    if (valordavenda <= c.valor_comissao01)
                                    {
                                        porcentagemcomissao = porcentagemvenda01;
                                    }
                                    else if (valordavenda <= c.valor_comissao03)
                                    {
                                        porcentagemcomissao = porcentagemvenda02;
                                    }
                                    else
                                    {
                                        porcentagemcomissao = porcentagemvenda03;
                                    }
                                }
                                else
                                {
                                    con.AbrirConSqLite();
                                    con.consqlite.CreateTable<Conexao.config_comissao>();
                                    var paginas2 = con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao").ToList();
                                    foreach (var z in paginas2)
                                    {
                                        // Fallback tiers read limits `ValorComissao02` and
                                        // `ValorComissao03`. Up to the first limit uses
                                        // `porcentagem01`, up to the second uses `porcentagem02`,
                                        // and above that `porcentagem03`.
                                        if (valordavenda <= z.ValorComissao02)
                                        {
                                            porcentagemcomissao = z.porcentagem01;
                                        }
                                        else if (valordavenda <= z.ValorComissao03)
                                        {
                                            porcentagemcomissao = z.porcentagem02;
                                        }
                                        else
                                        {
                                            porcentagemcomissao = z.porcentagem03;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MainPage is put below this page and this page is then popped, so MainPage takes its
        /// place on the stack.
        /// </summary>
        private async void voltarconfirmacao(object sender, EventArgs args)
        {
            Navigation.InsertPageBefore(new MainPage(), this);
            con.AtivaTempoOcioso();
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Only for orders that are not finished. After the user confirms, it records the tapped
        /// item's id in `iditemselecionado` and opens the gift form for that item. `gerarbrinde`
        /// reuses the same id later.
        /// </summary>
        public async void SelecionaItemPedidoParaBrinde(object sender, ItemTappedEventArgs e)
        {
            if (pedidofinalizado != "SIM")
            {
                var resposta = (await DisplayAlert("Quantidade Manual Bri", "Gostaria de Lançar Quantidade Manual", "Sim", "Não")).ToString();
                if (resposta == "True")
                {
                    var prod = e.Item as ProdutosConfirmacao;
                    iditemselecionado = prod.iditem;

                    // An empty item id, which is the constructor's starting value, shows a warning
                    // instead of opening the form.
                    if (iditemselecionado == "")
                    {
                        await this.DisplayAlert("Atenção", "Favor Selecionar Um Item", "OK");
                    }
                    else
                    {
                        await Navigation.PushAsync(new CadBrinde(iditemselecionado, nomeclientenopedido, "CONFIRMACAO"));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the gift form for the item last chosen in `SelecionaItemPedidoParaBrinde`. Until
        /// an item is chosen, the constructor's "" shows the warning.
        /// </summary>
        private async void gerarbrinde(object sender, EventArgs args)
        {

            if (iditemselecionado == "")
            {
                await this.DisplayAlert("Atenção", "Favor Selecionar Um Item", "OK");
            }
            else
            {
                await Navigation.PushAsync(new CadBrinde(iditemselecionado, nomeclientenopedido, "CONFIRMACAO"));
            }

        }

        /// <summary>
        /// Rebinds the list with a new view model filtered by the typed text, then clears the entry
        /// for the next search.
        /// </summary>
        void pesquisaprodutoconfirmacao(object sender, EventArgs args)
        {
            this.BindingContext = new
            ProdutosConfirmacaoViewModel(this.codigopedido, EditPesquisaproduto.Text, "1");

            EditPesquisaproduto.Text = "";
      
        }


        /// <summary>
        /// Runs when the search entry is submitted. In barcode mode (picker index 0), a value of
        /// six or more characters is cut to its first six. If those are all digits, leading zeros
        /// are dropped, so "0012345678" becomes "001234" and then "1234". The list is filtered only
        /// when a gradeproduto row has that exact `codbarras`. In text mode (index 1), the raw text
        /// filters the list directly.
        /// </summary>
        void Entry_Completed(object sender, EventArgs e)
        {
            string idproduto = ((Entry)sender).Text;

            if (picker.SelectedIndex == 0)
            {

                  if (idproduto.Length >= 6)
                  {
                    idproduto = idproduto.Substring(0, 6);
                    // A scan whose first six characters are not all digits keeps those six
                    // characters as they are.
                    if (int.TryParse(idproduto, out int idprodutoint))
                    {
                        idproduto = idprodutoint.ToString();
                    }
                }

                string paraarodygrid = "NAO";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.gradeproduto>();
                // The lookup uses the shortened code. A scan shorter than six characters is looked
                // up as typed.
                var conexaogradeproduto = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where codbarras = ?", idproduto).ToList();
                // Each matching grade row rebinds the same filter and refocuses the entry. The
                // repeats give the same result as doing it once.
                foreach (var c in conexaogradeproduto)
                {
                    paraarodygrid = "SIM";
                    this.BindingContext = new
                    ProdutosConfirmacaoViewModel(this.codigopedido, idproduto, "1");

                    EditPesquisaproduto.Text = "";
                    EditPesquisaproduto.Focus();

                }
                // A code of one character or less that is not found is cleared without the sound
                // or alert. The alert is not awaited, so the entry is cleared and focused while
                // the alert is still open.
                if (paraarodygrid == "NAO"&& idproduto.Length > 1)
                {
                    player.Play();
                    DisplayAlert("Atenção", "Código Não Localizado!", "OK");
                    EditPesquisaproduto.Text = "";
                    EditPesquisaproduto.Focus();
                }
                
            }
            // Text mode skips the barcode lookup. Any text, including "", is passed to the view
            // model as the filter.
            if (picker.SelectedIndex == 1)
            {
                this.BindingContext = new
                ProdutosConfirmacaoViewModel(this.codigopedido, idproduto, "1");

                EditPesquisaproduto.Text = "";
                EditPesquisaproduto.Focus();
            }
        }
    }
}
