/*
 * Builds the order-closing screen for one order, its menu actions, and the printable or shareable
 * receipts for that order, all from the local SQLite database. The constructor reads the layout
 * setting to pick short or long button captions, records the order id and client name in fields,
 * and binds a ProdutosFechamentoViewModel for the item list. The print path depends on
 * pedidofinalizado: finished orders get a closing receipt, open orders get a re-print of the
 * confirmed order. Every receipt builder writes its text into textodocomprovantefechamento, which
 * the caller then hands to CompartilharTextofechamento. The builders also read header fields
 * (company and seller names) that their callers fill first.
 */
using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Services;
using SysaVan.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FechamentoPedido : ContentPage
    {
        /// <summary>
        /// State shared across handlers: the order id and client name set by the constructor feed
        /// every query and receipt, and the receipt text accumulates in
        /// textodocomprovantefechamento between builder and share call.
        /// </summary>
        string pedidofinalizado, nomedaempresa, textodocomprovantefechamento, nomevendedornosistema, idclientenosqlite, espacovazio, nomeclientenopedido, iditemselecionado, codpedidoselecionado, layouttela;
        /// <summary>
        /// Totals used by the receipt builders; the closing receipt fills TotalDaVendaBruta,
        /// valorcomissaogeradoprocliente and valortotaldopedidoparaacertar from the order row
        /// before printing them.
        /// </summary>
        double porcentagemcomissao, TotalDaVendaBruta, valorcomissaogeradoprocliente, valortotaldopedidoparaacertar, ComprovanteFechamentoDinheiro, ComprovanteFechamentoCheque, ComprovanteFechamentoCartao, ComprovanteFechamentoDeposito, ComprovanteFechamentoPepino, totalreceber;
        /// <summary>
        /// One connection object serves the whole page; each query below is preceded by
        /// AbrirConSqLite and CreateTable so the table exists even on a fresh database and the
        /// query returns no rows instead of failing.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// Audio player loaded in the constructor with the embedded error sound.
        /// </summary>
        ISimpleAudioPlayer player;

        /// <summary>
        /// Takes the order id and the client name already known by the calling page; the name is
        /// shown right away and also kept for the barcode page and the open-order receipt.
        /// </summary>
        public FechamentoPedido(string idpedido, string nomedoclientes)
        {

            InitializeComponent();

            labelpedido.Text = "Pedido : " + idpedido;

            // Reads the layout setting; with several rows the last one wins, and with none
            // layouttela stays null, so the tablet captions below are kept.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var responseconsulta = con.consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema");

            foreach (var conexaoop in responseconsulta.ToList())
            {
                if (conexaoop.TamanhoLayout == "tablet")
                {
                    layouttela = "tablet";
                }
                else
                {
                    layouttela = "celular";
                }
            }

            // Phone layout shortens the captions and pulls the tab stacks outward with negative
            // side padding so they fit a narrow screen.
            if (layouttela == "celular")
            {
                btpedido.Text = "Ped";
                btresumotitulo.Text = "Resu";
                btpagamentos.Text = "Pgto";
                btmenu.Text = "Menu";
                btdevolvertodos.Text = "Dev Todos";
                EditPesquisaproduto.WidthRequest = 250;
                stackpesquisa.Padding = new Thickness(10, 0, 10, 0);
                stackpedido.Padding = new Thickness(-20, 0, -20, 0);
                stackresumo.Padding = new Thickness(-20, 0, -20, 0);
                stackpgto.Padding = new Thickness(-20, 0, -20, 0);
                stackmenu.Padding = new Thickness(-20, 0, -20, 0);

            }

            labelnomecliente.Text = nomedoclientes;
            nomeclientenopedido = nomedoclientes;
            codpedidoselecionado = idpedido;
            // Checked against pedidofinalizado right after, so this call must run before the "SIM"
            // test below.
            verificaliberacao(codpedidoselecionado);

            // A finished order can no longer have all items returned, so the button is disabled.
            if (pedidofinalizado == "SIM")
            {
                btdevolvertodos.IsEnabled = false;
            }

            // The view model receives the same order id, so the list shows the items of this
            // order.
            this.BindingContext = new ProdutosFechamentoViewModel(idpedido, "", "", "", "1");
            iditemselecionado = "";

            picker.SelectedIndex = 0;

            //--mp3
            Stream stream = GetStreamFromFile("ErroSom.mp3");

            // The player is created once per page and the sound stream is loaded into it here.
            player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();

            player.Load(stream);
            //--mp3

        }

        /// <summary>
        /// Payment is refused from this screen in all cases; the alert says it is only allowed
        /// after the summary.
        /// </summary>
        private async void btpagamento(object sender, EventArgs args)
        {
            await DisplayAlert("Ação Negada!", "Pagamento apenas após o resumo.", "OK");
            return;
        }

        /// <summary>
        /// The sheet returns the chosen caption, or "Cancel" when dismissed, which matches none of
        /// the three tests and does nothing.
        /// </summary>
        async void abreomenu(object sender, EventArgs args)
        {
            string action = await DisplayActionSheet("Menu", "Cancel", null, new string[] { "Transferir Pedido", "Ler Cod. Barras", "Dados Do Cliente" });

            if (action == "Transferir Pedido")
            {
                TransferiPedido();
            }

            if (action == "Ler Cod. Barras")
            {
                // The barcode page gets the same order id and the current nomeclientenopedido,
                // which the closing receipt may have replaced with the name stored for the client.
                await this.Navigation.PushAsync(new LancaItensLeitorCodBarras(codpedidoselecionado, nomeclientenopedido));
            }

            if (action == "Dados Do Cliente")
            {
                DadosDoCliente();
            }

        }

        /// <summary>
        /// Looks the order up by its Firebird id and opens the client form for its idcliente; one
        /// page is pushed per matching row, so none when the order is not in the local table.
        /// </summary>
        async void DadosDoCliente()
        {

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();

            var conexaoconsulta = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado);
            List<Conexao.pedido> conexaoop = conexaoconsulta.ToList();

            foreach (Conexao.pedido pedidos in conexaoop)
            {
                await this.Navigation.PushAsync(new CadCliente(pedidos.idcliente.ToString(),"0"));
            }

        }

        /// <summary>
        /// Finds the client by local Id, then reads that client's receivables still flagged 'NAO'
        /// in recebido, matched through idclientefirebird; any exception is swallowed and the
        /// method returns silently.
        /// </summary>
        void verificacontasreceberemaberto(string idcliente)
        {

            try
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();

                var responseconsultaclientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idcliente);

                foreach (var conexaoopclientes in responseconsultaclientes.ToList())
                {

                    string queryRetornaRegistros = "select * from contas_receber where id_cliente_firebird = ? and recebido like 'NAO'";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.contas_receber>();

                    var responseRetornaRegistrosq = con.consqlite.Query<Conexao.contas_receber>(queryRetornaRegistros, conexaoopclientes.idclientefirebird);

                    List<Conexao.contas_receber> conexaoopRetornaRegistrosq = responseRetornaRegistrosq.ToList();
                    conexaoopRetornaRegistrosq.Sum(a => a.valor);

                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Resources are looked up under the "SysaVan.Sons." prefix in the assembly holding App;
        /// GetManifestResourceStream returns null when no resource has that name.
        /// </summary>
        private Stream GetStreamFromFile(string filename)
        {            
            var assembly = typeof(App).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream("SysaVan.Sons." + filename);
            return stream;
        }

        /// <summary>
        /// Finished orders ("SIM") get the closing receipt and return early; every other value,
        /// including null, falls through to the open-order receipt.
        /// </summary>
        void imprimircompartilhar(object sender, EventArgs args)
        {

            if (pedidofinalizado == "SIM")
            {
                ImprimirCompartilharComprovanteFechamento();
                return;
            }

            ImprimirCompartilharPedidoAberto();

        }

        /// <summary>
        /// Asks first; only a "Sim" answer, whose bool prints as "True", builds and shares the
        /// receipt.
        /// </summary>
        async void ImprimirCompartilharComprovanteFechamento()
        {
            var result = await DisplayAlert("Imprimir/Compartilhar", "Gostaria de imprimir ou compartilhar o fechamento?", "Sim", "Não");
            var resultado = result.ToString();

            if (resultado == "True")
            {

                #region 80linhas
                // The company name comes from config_comissao; with several rows the last one
                // wins, and with none nomedaempresa keeps its earlier value.
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_comissao>();

                var responseconfigcomissao = con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao");
                foreach (var conexaoopconfigcomissao in responseconfigcomissao.ToList())
                {
                    nomedaempresa = conexaoopconfigcomissao.NomeEmpresa;
                }

                //vai buscar se a config de comprovante é para 80 ou 59 linhas, pois tem que adaptar conforme a impressora
                var tipoReciboImpressora = "80";

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();

                var responseconfigsistema = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                foreach (var conexaoopconfigsistema in responseconfigsistema.ToList())
                {
                    tipoReciboImpressora = conexaoopconfigsistema.TipoReciboImpressora;
                }

                // Only the exact value "59" selects the narrow layout; "80", null or any other
                // setting uses the wide one, and "80" is kept when config_sistema has no rows.
                if (tipoReciboImpressora == "59")
                {
                    comprovantefechamento59linhas();
                }
                else
                {
                    comprovantefechamento80linhas();
                }

                #endregion 80linhas

                // Shares whatever text the chosen builder left in the field.
                await CompartilharTextofechamento(textodocomprovantefechamento);
            }
            
        }

        /// <summary>
        /// Same flow as the closing receipt, but this path also loads the seller name, because the
        /// open-order builders read nomevendedornosistema without loading it themselves.
        /// </summary>
        async void ImprimirCompartilharPedidoAberto()
        {
            var result = await DisplayAlert("Imprimir/Compartilhar", "Gostaria de imprimir ou compartilhar o pedido?", "Sim", "Não");
            var resultado = result.ToString();

            if (resultado == "True")
            {

                #region 80linhas
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_comissao>();

                var responseconfigcomissao = con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao");
                foreach (var conexaoopconfigcomissao in responseconfigcomissao.ToList())
                {
                    nomedaempresa = conexaoopconfigcomissao.NomeEmpresa;
                }

                //vai buscar se a config de comprovante é para 80 ou 59 linhas, pois tem que adaptar conforme a impressora
                var tipoReciboImpressora = "80";

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();

                var responseconfigsistema = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                foreach (var conexaoopconfigsistema in responseconfigsistema.ToList())
                {
                    tipoReciboImpressora = conexaoopconfigsistema.TipoReciboImpressora;
                    nomevendedornosistema = conexaoopconfigsistema.nomevendedor;
                }

                if (tipoReciboImpressora == "59")
                {
                    comprovantepedidoaberto59linhas();
                }
                else
                {
                    comprovantepedidoaberto80linhas();
                }

                #endregion 80linhas

                await CompartilharTextofechamento(textodocomprovantefechamento);
            }
        }

        /// <summary>
        /// Narrow receipt: product and quantity/price go on separate lines so each stays short.
        /// </summary>
        void comprovantepedidoaberto59linhas()
        {

            textodocomprovantefechamento = nomedaempresa + Environment.NewLine + "RE-IMPRESSAO PEDIDO CONFIRMADO" + Environment.NewLine +

                          "Vendedor:" + nomevendedornosistema + Environment.NewLine +

                          "Pedido: " + codpedidoselecionado + Environment.NewLine +

                          nomeclientenopedido + Environment.NewLine +

                          "--------Items--------" + Environment.NewLine +
                          "Produto" + Environment.NewLine +

                          "Quant/V.Unit" + Environment.NewLine +

                          "---------------------";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            // Items are joined to produto only to sort them by product description; an item whose
            // product row is missing drops out of the list and the totals.
            var response4 = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", codpedidoselecionado);
            string lbldescricaoproduto;

            var ListPedido = response4.ToList<Conexao.itenspedido>();
            // Counts item rows, not units: rows with 3 and 2 units give 2 here and 5 in
            // totalquantconferida, printed as "T. Quant.: 5 / T. Itens : 2".
            int quantitem = ListPedido.Count;

            // Total from checked quantity times unit price, e.g. 3 × 10.50 + 2 × 4.00 = 39.50.
            double totalfechamento = ListPedido.Sum(a => a.quantconferida * a.valorunit);

            // If the commission lookup throws, the percentage is forced to 0; otherwise the field
            // holds whatever value it has after the call.
            try
            {
                calculaporcentagemcomissaocliente(totalfechamento);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            // With 10% on 39.50 this gives 3.95 commission and 35.55 after discount, rounded next
            // to two decimals.
            double resultadocomissao = (porcentagemcomissao * totalfechamento) / 100;
            double precocomdesconto = totalfechamento - resultadocomissao;

            totalfechamento = Math.Round(totalfechamento, 2);
            resultadocomissao = Math.Round(resultadocomissao, 2);
            precocomdesconto = Math.Round(precocomdesconto, 2);

            double totalquantconferida = ListPedido.Sum(a => a.quantconferida);

            foreach (var itenspedido in ListPedido)
            {

                // A single space stays as the label when no product row matches the item.
                lbldescricaoproduto = " ";

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();

                var response2 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto);

                foreach (var conexaoop in response2.ToList())
                {
                    lbldescricaoproduto = conexaoop.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();

                    var response3 = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade);

                    foreach (var conexaoop3 in response3.ToList())
                    {
                        // Each matching grade row rebuilds the label as barcode, " - ", the
                        // current label and the size, so the barcode leads and the size trails.
                        lbldescricaoproduto = conexaoop3.codbarras + " - " + lbldescricaoproduto + " " + conexaoop3.tamanhoprod;
                    }

                }

                textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                           lbldescricaoproduto + Environment.NewLine +
                           itenspedido.quantconferida.ToString() + " / " + itenspedido.valorunit.ToString("C");

            }

            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                                          "---------------------";
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "T. Quant.: " + totalquantconferida.ToString() + " / T. Itens : " + quantitem.ToString();
            // Prints the rounded total of checked quantity times unit price.
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "Total Pedido : " + totalfechamento.ToString("C") + Environment.NewLine;

        }

        /// <summary>
        /// Wide receipt: each item fits on one line as a 32-character label column, " / ",
        /// quantity, " / ", unit price.
        /// </summary>
        void comprovantepedidoaberto80linhas()
        {

            textodocomprovantefechamento = nomedaempresa + Environment.NewLine + "RE-IMPRESSAO PEDIDO CONFIRMADO" + Environment.NewLine +

                          "Vendedor:" + nomevendedornosistema + Environment.NewLine +

                          "Pedido: " + codpedidoselecionado + Environment.NewLine +

                          nomeclientenopedido + Environment.NewLine +

                          "----------------Items----------------" + Environment.NewLine +
                          "Produto                       /Quant/V.Unit" + Environment.NewLine +

                          "-------------------------------------";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
                     

            var response4 = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", codpedidoselecionado);
            string lbldescricaoproduto;

            var ListPedido = response4.ToList<Conexao.itenspedido>();
            int quantitem = ListPedido.Count;

            double totalfechamento = ListPedido.Sum(a => a.quantconferida * a.valorunit);

            try
            {
                calculaporcentagemcomissaocliente(totalfechamento);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            double resultadocomissao = (porcentagemcomissao * totalfechamento) / 100;
            double precocomdesconto = totalfechamento - resultadocomissao;

            totalfechamento = Math.Round(totalfechamento, 2);
            resultadocomissao = Math.Round(resultadocomissao, 2);
            precocomdesconto = Math.Round(precocomdesconto, 2);

            double totalquantconferida = ListPedido.Sum(a => a.quantconferida);

                        
            foreach (var itenspedido in ListPedido)
            {

                lbldescricaoproduto = " ";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();

                var response2 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto);

                foreach (var conexaoop in response2.ToList())
                {
                    lbldescricaoproduto = conexaoop.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();

                    var response3 = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade);

                    int tamanhodaconcatenacao;

                    foreach (var conexaoop3 in response3.ToList())
                    {
                        lbldescricaoproduto = conexaoop3.codbarras + " - " + lbldescricaoproduto + " " + conexaoop3.tamanhoprod;
                    }

                    // Labels shorter than 32 pass the shortfall to completacomespaco and then get
                    // espacovazio appended; a 20-character label passes 12. Labels of 32 or more
                    // are cut to their first 32 characters.
                    tamanhodaconcatenacao = lbldescricaoproduto.Length;

                    if (tamanhodaconcatenacao < 32)
                    {
                        var laco = 32 - tamanhodaconcatenacao;

                        completacomespaco(laco);

                        lbldescricaoproduto = lbldescricaoproduto + espacovazio;

                    }
                    else
                    {
                        lbldescricaoproduto = lbldescricaoproduto.Substring(0, 32);

                    }
                }

                // Padding happens only inside the product loop, so an item with no product row
                // prints the bare " " label without padding.
                textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                           lbldescricaoproduto + " / " + itenspedido.quantconferida.ToString() + " / " + itenspedido.valorunit.ToString("C");

            }

            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                                          "---------------------";
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "T. Quant.: " + totalquantconferida.ToString() + " / T. Itens : " + quantitem.ToString();
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "Total Pedido : " + totalfechamento.ToString("C") + Environment.NewLine;

        }

        /// <summary>
        /// Closing receipt, narrow layout: loads seller, order totals and client name itself, then
        /// lists only items that were sold.
        /// </summary>
        void comprovantefechamento59linhas()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();

            //Nome do Vendedor
            var response5 = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var itens in response5.ToList())
            {
                // With several config rows the last seller name wins.
                nomevendedornosistema = itens.nomevendedor;
            }

            //Valor total da venda e nº do cliente no sqlite

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();

            var responsepedido = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado);
            List<Conexao.pedido> conexaopedido = responsepedido.ToList();
            // Takes values from the matching order row; with no row, idclientenosqlite and the
            // three totals keep whatever they held before.
            foreach (Conexao.pedido pedidos in conexaopedido)
            {
                //vai buscar nº do cliente no sqlite
                idclientenosqlite = pedidos.idcliente.ToString();
                //valor total bruto da venda
                TotalDaVendaBruta = pedidos.totalvenda + pedidos.valorcomissao;

                valorcomissaogeradoprocliente = pedidos.valorcomissao;
                valortotaldopedidoparaacertar = pedidos.totalvenda;
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();

            //Nome do Cliente
            var response6 = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientenosqlite);
            foreach (var clientes in response6.ToList())
            {
                // Overwrites the page's client name with the stored one, which later menu actions
                // on this page then pass on.
                nomeclientenopedido = clientes.nome;
            }

            textodocomprovantefechamento = nomedaempresa + Environment.NewLine + "FECHAMENTO PEDIDO" + Environment.NewLine +

                          "Vendedor:" + nomevendedornosistema + Environment.NewLine +

                          "Pedido: " + codpedidoselecionado + Environment.NewLine +

                          nomeclientenopedido + Environment.NewLine +

                          "----Items Vendidos----" + Environment.NewLine +
                          "Produto" + Environment.NewLine +

                          "Quant" + Environment.NewLine +

                          "---------------------";

            //Itens do Pedido, para imprimir
            
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            var response4 = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", codpedidoselecionado);
            string lbldescricaoproduto;

            // Same label building as the open-order receipts, but the printed figure is
            // quantvendida.
            foreach (var itenspedido in response4.ToList())
            {
                lbldescricaoproduto = " ";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();

                var response2 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto);

                foreach (var conexaoop in response2.ToList())
                {
                    lbldescricaoproduto = conexaoop.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();

                    var response3 = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade);

                    foreach (var conexaoop3 in response3.ToList())
                    {
                        lbldescricaoproduto = conexaoop3.codbarras + " - " + lbldescricaoproduto + " " + conexaoop3.tamanhoprod;
                    }

                }

                // Items with quantvendida of zero or less are skipped, so returned items do not
                // appear on the closing receipt.
                if (itenspedido.quantvendida > 0)
                {
                    textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                               lbldescricaoproduto + Environment.NewLine +
                               "Quant.: " + itenspedido.quantvendida.ToString();
                }


            }

            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                                          "---------------------";

            // Prints gross, commission and net from the order row, not from the item sums.
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                 "Total Venda : " + TotalDaVendaBruta.ToString("C") + Environment.NewLine +
                 "Total Comissao : " + valorcomissaogeradoprocliente.ToString("C") + Environment.NewLine +
                 "Total Liquido : " + valortotaldopedidoparaacertar.ToString("C") + Environment.NewLine;

        }
    }
}
