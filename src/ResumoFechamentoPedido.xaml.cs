/*
 * Shows the closing summary of one order (sale total, commission and net value, plus anything the
 * order's customer still owes) and lets the user go on to payment, go back, open the customer
 * record, or share a text receipt. The constructor takes the totals from the caller and rounds
 * commission and net. It then follows pedido to clientes to contas_receber in the local SQLite
 * database to work out the unpaid amount and the unpaid-plus-net figure. The receipt builders
 * write into the shared field textodocomprovantefechamento. clickbotaoimprimir picks a builder by
 * printer width (59 or 80) and by which filter button is SeaGreen, then passes the text to the
 * share sheet. Each database step opens its own connection on classeconexao.bancosqlite and calls
 * CreateTable first, so the queries also run on a fresh database.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SysaVan.Conexao;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumoFechamentoPedido : ContentPage
    {
        /// <summary>
        /// Supplies bancosqlite, the database path passed to every SQLiteConnection opened in this
        /// page.
        /// </summary>
        Conexao classeconexao = new Conexao();
        /// <summary>
        /// Order id as received from the caller. It is matched against pedido.idpedidofirebird and
        /// itenspedido.idpedido, and it is printed in receipt headers.
        /// </summary>
        string idpedidoselecionado;
        /// <summary>
        /// Holds "tablet" or "celular" from the last config_sistema row. It stays null when that
        /// table is empty, and then no compact layout is applied.
        /// </summary>
        string layouttela;
        /// <summary>
        /// Commission rounded to two decimals in the constructor and handed on to
        /// PagamentoFechamento.
        /// </summary>
        double comissaocliente;
        /// <summary>
        /// Net sale value rounded to two decimals. It must be set before calculacontarecebercliente
        /// runs, because that method adds it to the unpaid amount.
        /// </summary>
        double totalliquidovenda;
        /// <summary>
        /// Receipt text shared between the builder methods and clickbotaoimprimir. A builder
        /// assigns it and clickbotaoimprimir then shares it.
        /// </summary>
        string textodocomprovantefechamento;
        /// <summary>
        /// Padding appended to a description in comprovanteTodos80linhas after completacomespaco is
        /// called with the number of missing characters.
        /// </summary>
        string espacovazio;
        string nomecliente;
        /// <summary>
        /// Sum of the customer's unpaid contas_receber rows. It stays 0 when no order, customer or
        /// open entry is found.
        /// </summary>
        double totalreceber;
        /// <summary>
        /// Unpaid amount plus net sale value, for example 50.00 owed + 120.00 net = 170.00.
        /// </summary>
        double totalcompepino;
        /// <summary>
        /// The controls below are read and written by the methods of this page, from the
        /// constructor on.
        /// </summary>
        private Label LabelTituloPedido, labelpedido, labelnomecliente, barraresultado, labeltotalvenda, labelcomissao, labeltotalliquido, labeltotalpepino, labeltotalcompepino;
        private StackLayout stackbotoesparacobranca, stackpedido, stackresumo, stackpgto, stackmenu, stackbttodos, stackbtvendidos, stackbtdevolvidos, StackDadosPepino;
        private Frame framepedido, frameresumo, framepagamento, framemenu;
        private Button btpedido, btresumotitulo, btpagamentos, btmenu, bttodos, btvendidos, btdevolvidos, btvoltarnomeframe, btresumo;
        private ActivityIndicator gif_aguarde;
        private ListView listaprodutos;
        private RadioButton RadiButonSimUtilizarPepino, RadiButonNaoUtilizarPepino;
        private ImageButton btimprimircompartilhar, btresumoframe;

        /// <summary>
        /// Receives already computed totals rather than recalculating them. totalvenda is used only
        /// for display, while commission and net are also kept rounded for the payment page.
        /// </summary>
        public ResumoFechamentoPedido(string idpedido, double totalvenda, double valorcomissao, double totalliquido, string nomecli)
        {

            // InitializeComponent runs before any label or button below is touched.
            InitializeComponent();

            idpedidoselecionado = idpedido;

            nomecliente = nomecli;

            // "C" formats with the current culture's currency symbol and decimals. The receipt
            // builders later copy these label texts as they are.
            labeltotalvenda.Text = totalvenda.ToString("C");

            labeltotalliquido.Text = totalliquido.ToString("C");

            labelcomissao.Text = valorcomissao.ToString("C");

            comissaocliente = Math.Round(valorcomissao, 2);

            totalliquidovenda = Math.Round(totalliquido, 2);

            // Must come after totalliquidovenda is set, since the combined total is computed from
            // it.
            calculacontarecebercliente();

            // Runs after the receivables lookup, once idpedidoselecionado and the totals are in
            // place.
            geratodos();

            //cria banco de dados
            using (SQLite.SQLiteConnection conexaoSQlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                conexaoSQlite.CreateTable<config_sistema>();

                // Only TamanhoLayout is selected. With several rows, the loop leaves the value of
                // the last row read.
                List<config_sistema> listacores = conexaoSQlite.Query<config_sistema>("select TamanhoLayout from config_sistema").ToList();

                foreach (var item in listacores)
                {
                    // Any value other than "tablet", including null, is treated as a phone layout.
                    if (item.TamanhoLayout == "tablet") //verifica se o celular configurado e de tablet ou pequeno
                    {
                        layouttela = "tablet";
                    }
                    else
                    {
                        layouttela = "celular";
                    }
                }
            }
            // When layouttela is null (no config row), neither branch applies and the full
            // captions and padding stay.
            if (layouttela == "celular")
            {


                // Short captions keep the four tab buttons readable on a narrow screen.
                btpedido.Text = "Ped";

                btresumotitulo.Text = "Resu";

                btpagamentos.Text = "Pgto";

                btmenu.Text = "Menu";


                // Negative left and right padding widens each stack past its container's margins
                // on small screens.
                stackpedido.Padding = new Thickness(-20.0, 0.0, -20.0, 0.0);

                stackresumo.Padding = new Thickness(-20.0, 0.0, -20.0, 0.0);

                stackpgto.Padding = new Thickness(-20.0, 0.0, -20.0, 0.0);

                stackmenu.Padding = new Thickness(-20.0, 0.0, -20.0, 0.0);

            }
        }
        /// <summary>
        /// Menu handler. Only "Dados Do Cliente" leads anywhere; the other two options are refused
        /// here with a message. Cancel or dismissing the sheet matches none of the checks, so
        /// nothing happens.
        /// </summary>
        private async void abreomenu(object sender, EventArgs args)
        {

            var action = await DisplayActionSheet("Menu", "Cancel", null,
                "Transferir Pedido", "Ler Cod. Barras", "Dados Do Cliente");

            if (action == "Transferir Pedido")
            {
                await DisplayAlert("Ação Negada!", "Apenas na opção pedido", "OK");
                return;
            }

            if (action == "Ler Cod. Barras")
            {
                await DisplayAlert("Ação Negada!", "Apenas na opção pedido", "OK");
                return;
            }

            if (action == "Dados Do Cliente")
            {
                // Not awaited, because DadosDoCliente is async void. The handler returns while
                // navigation is still in progress.
                DadosDoCliente();

            }

        }
        /// <summary>
        /// Looks up the order by its idpedidofirebird and opens CadCliente for its customer,
        /// passing the customer's local id and "0".
        /// </summary>
        private async void DadosDoCliente()
        {
            //cria banco de dados

            using (SQLite.SQLiteConnection conexaoSQlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                conexaoSQlite.CreateTable<pedido>();

                // The id is bound as a parameter. No match means no page is opened.
                List<pedido> listapedido = conexaoSQlite.Query<pedido>("select * from pedido" + " where " + "idpedidofirebird" + " = ?", idpedidoselecionado).ToList();

                foreach (pedido item in listapedido)
                {
                    // Pushes one page per matching order row, so duplicate rows would stack
                    // several customer pages.
                    await Navigation.PushAsync(new CadCliente(item.idcliente.ToString(), "0"));
                }

            }
        }
        /// <summary>
        /// Walks order → customer → open receivables to fill totalreceber and totalcompepino and to
        /// show or hide the extra-totals stack.
        /// </summary>
        private void calculacontarecebercliente()
        {
            // The empty catch ends the method silently on any exception, keeping whatever values
            // had already been set.
            try
            {

                //cria banco de dados
                using (SQLite.SQLiteConnection conexaoSQlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                {

                    conexaoSQlite.CreateTable<pedido>();

                    // If no order row matches, the loops never run: totalreceber stays 0 and
                    // StackDadosPepino's visibility is not changed here.
                    List<pedido> listapedido = conexaoSQlite.Query<pedido>("select * from pedido" + " where " + "idpedidofirebird" + " = ?", idpedidoselecionado).ToList();

                    foreach (pedido itempedido in listapedido)
                    {
                        //cria banco de dados
                        using (SQLite.SQLiteConnection conexaoSQlite1 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                        {
                            conexaoSQlite1.CreateTable<clientes>();

                            // Joins on the local Id of the customer, while receivables are matched
                            // by idclientefirebird, the other key.
                            List<clientes> listacliente = conexaoSQlite1.Query<clientes>("select * from clientes" + " where " + "Id" + " = " + itempedido.idcliente + "").ToList();

                            foreach (var itemcliente in listacliente)
                            {
                                // Only entries whose recebido matches 'NAO' count as open. Without
                                // wildcards, LIKE compares the whole value, case-insensitively for
                                // ASCII in SQLite.
                                string filtrocelular = "select * from contas_receber where id_cliente_firebird = " + itemcliente.idclientefirebird.ToString() + " and recebido like 'NAO'";

                                using (SQLite.SQLiteConnection conexaoSQlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                                {

                                    conexaoSQlite2.CreateTable<contas_receber>();

                                    List<contas_receber> listacontar = conexaoSQlite2.Query<contas_receber>(filtrocelular).ToList();


                                    // Sum returns 0 for an empty list, so a customer with no open
                                    // entries gets totalreceber 0.
                                    totalreceber = listacontar.Sum(a => a.valor);



                                    // Computed before the check so the field is also set when
                                    // nothing is owed. In that case it equals the net sale value.
                                    totalcompepino = totalreceber + totalliquidovenda;

                                    // StackDadosPepino is shown only when there is something owed,
                                    // and the labels are filled only then.
                                    if (totalreceber > 0)
                                    {
                                        labeltotalpepino.Text = totalreceber.ToString("C");

                                        labeltotalcompepino.Text = (totalcompepino).ToString("C");

                                        StackDadosPepino.IsVisible = true;

                                    }
                                    else
                                    {
                                        StackDadosPepino.IsVisible = false;
                                    }
                                }
                            }
                        }
                    }



                }
            }
            catch
            {

            }

        }
        /// <summary>
        /// Opens the payment page, passing the unpaid amount only when the user chose to include
        /// it.
        /// </summary>
        private async void clickbotaopagamento(object sender, EventArgs args)
        {

            // The spinner is switched on here but not switched off in this method.
            gif_aguarde.IsVisible = true;

            gif_aguarde.IsRunning = true;

            if (RadiButonSimUtilizarPepino.IsChecked == true)
            {
                // "SIM" with totalreceber asks the payment page to collect the old debt as well.
                // The else branch sends "NAO" and 0.
                await Navigation.PushAsync(new PagamentoFechamento(idpedidoselecionado, totalliquidovenda, comissaocliente, "SIM", totalreceber, nomecliente));

            }
            else
            {
                await Navigation.PushAsync(new PagamentoFechamento(idpedidoselecionado, totalliquidovenda, comissaocliente, "NAO", 0, nomecliente));

            }
        }

        /// <summary>
        /// Goes back to the order tabs by pushing a new TabFechaPedido with "1", not by popping
        /// this page, so the navigation stack grows.
        /// </summary>
        private async void voltarfechamento(object sender, EventArgs args)
        {

            gif_aguarde.IsVisible = true;

            gif_aguarde.IsRunning = true;

            await Navigation.PushAsync(new TabFechaPedido(idpedidoselecionado, nomecliente, "1"));


        }

        /// <summary>
        /// Builds the receipt chosen by printer width and filter button, then offers it through the
        /// share sheet.
        /// </summary>
        private async void clickbotaoimprimir(object sender, EventArgs args)
        {
            var resultadodialogo = await DisplayAlert("Imprimir/Compartilhar", "Gostaria de imprimir ou compartilhar?", "Sim", "Não");

            // DisplayAlert returns a bool, so comparing its text to "True" is the same as checking
            // for Sim.
            if (resultadodialogo.ToString() == "True")
            {
                //cria banco de dados
                using (SQLite.SQLiteConnection conexaoSQlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                {

                    // Default used when config_sistema has no rows. Otherwise the last row's
                    // TipoReciboImpressora wins.
                    string tipoimpressora = "80";

                    conexaoSQlite3.CreateTable<config_sistema>();

                    List<config_sistema> listaconfigsistema = conexaoSQlite3.Query<config_sistema>("select * from config_sistema").ToList();

                    foreach (var item in listaconfigsistema)
                    {
                        tipoimpressora = item.TipoReciboImpressora;
                    }


                    // Only the exact value "59" selects the narrow layouts. Anything else, null
                    // included, gets the 80-column ones.
                    if (tipoimpressora == "59")
                    {
                        // The selected filter is read from the button colour, not from a stored
                        // state. The three checks are separate ifs, so more than one can run.
                        if (bttodos.BackgroundColor == Color.SeaGreen)
                        {
                            comprovantetodos59linhas();
                        }
                        if (btvendidos.BackgroundColor == Color.SeaGreen)
                        {
                            comprovantevendidos59linhas();
                        }
                        if (btdevolvidos.BackgroundColor == Color.SeaGreen)
                        {
                            comprovantedevolvidos59linhas();
                        }
                    }
                    else
                    {

                        if (bttodos.BackgroundColor == Color.SeaGreen)
                        {
                            comprovanteTodos80linhas();
                        }
                        if (btvendidos.BackgroundColor == Color.SeaGreen)
                        {
                            comprovantevendidos80linhas();
                        }
                        if (btdevolvidos.BackgroundColor == Color.SeaGreen)
                        {
                            comprovantedevolvidos80linhas();
                        }

                    }

                    // Shares whatever textodocomprovantefechamento holds. If no button was green,
                    // that is the text of an earlier build, or null on the first use.
                    await CompartilharTextofechamento(textodocomprovantefechamento);
                }
            }
        }


        /// <summary>
        /// Hands the text to the platform share sheet through Xamarin.Essentials, so the user
        /// chooses the target app or printer service.
        /// </summary>
        public async Task CompartilharTextofechamento(string texto)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = texto,
                Title = "Compartilhando texto"
            });
        }
        /// <summary>
        /// Narrow receipt listing only returned items, each as a description line followed by a
        /// quantity line. Unlike the other builders, it adds no money totals.
        /// </summary>
        private void comprovantedevolvidos59linhas()
        {
            // Reassigning here discards any earlier receipt text held by the shared field.
            textodocomprovantefechamento = "CONFERENCIA DEVOLVIDOS" + Environment.NewLine + "Pedido: " + idpedidoselecionado + Environment.NewLine + "----Items Devolvidos----" + Environment.NewLine + "Produto" + Environment.NewLine + "Quant" + Environment.NewLine + "---------------------";

            string descricaocomgrade;

            using (SQLite.SQLiteConnection conexaoSQlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {

                conexaoSQlite3.CreateTable<itenspedido>();

                // Items are ordered by product description through the join; the product and grade
                // details are then fetched again for each item.
                List<itenspedido> listatodositenspedido = conexaoSQlite3.Query<itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", idpedidoselecionado).ToList();

                foreach (var item in listatodositenspedido)
                {

                    // A single space is the fallback line when the product is not found.
                    descricaocomgrade = " ";


                    using (SQLite.SQLiteConnection conexaoSQlite4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                    {


                        conexaoSQlite4.CreateTable<produto>();

                        List<produto> listaprodutodevolver = conexaoSQlite4.Query<produto>("select * from produto where idprodutofirebird = " + item.idproduto + "").ToList();

                        foreach (var itemx in listaprodutodevolver)
                        {
                            // Starts from the bare description and is wrapped by each matching
                            // grade row.
                            descricaocomgrade = itemx.descricao;

                            using (SQLite.SQLiteConnection conexaoSQlite5 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                            {

                                conexaoSQlite5.CreateTable<gradeproduto>();

                                List<gradeproduto> listagradeproduto = conexaoSQlite5.Query<gradeproduto>("select * from gradeproduto" + " where " + "idgradefirebird" + " = " + item.idgrade + "").ToList();

                                foreach (var itemgrade in listagradeproduto)
                                {
                                    // Prepends the barcode and appends the size, for example 789 +
                                    // Blusa + M gives "789 - Blusa M". A second matching grade row
                                    // would wrap the text again.
                                    descricaocomgrade = itemgrade.codbarras + " - " + descricaocomgrade + " " + itemgrade.tamanhoprod;

                                }


                            }
                        }


                        // Items with nothing returned are skipped, so the list can be empty
                        // between the header and the closing dashes.
                        if (item.quantdevolvida > 0)
                        {
                            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + descricaocomgrade + Environment.NewLine + "Quant.: " + item.quantdevolvida;
                        }





                    }
                }
            }
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "---------------------";

        }

        /// <summary>
        /// Narrow receipt listing sold items only, followed by the three totals copied from the
        /// labels.
        /// </summary>
        private void comprovantevendidos59linhas()
        {
            textodocomprovantefechamento = "CONFERENCIA VENDIDOS" + Environment.NewLine + "Pedido: " + idpedidoselecionado + Environment.NewLine + "----Items Vendidos----" + Environment.NewLine + "Produto" + Environment.NewLine + "Quant" + Environment.NewLine + "---------------------";

            string descricaocomgrade;

            using (SQLite.SQLiteConnection conexaoSQlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {

                conexaoSQlite3.CreateTable<itenspedido>();

                List<itenspedido> listatodositenspedido = conexaoSQlite3.Query<itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", idpedidoselecionado).ToList();

                foreach (var item in listatodositenspedido)
                {

                    descricaocomgrade = " ";


                    using (SQLite.SQLiteConnection conexaoSQlite4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                    {


                        conexaoSQlite4.CreateTable<produto>();

                        List<produto> listaprodutovender = conexaoSQlite4.Query<produto>("select * from produto where idprodutofirebird = " + item.idproduto + "").ToList();

                        foreach (var itemx in listaprodutovender)
                        {
                            descricaocomgrade = itemx.descricao;

                            using (SQLite.SQLiteConnection conexaoSQlite5 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                            {

                                conexaoSQlite5.CreateTable<gradeproduto>();

                                List<gradeproduto> listagradeproduto = conexaoSQlite5.Query<gradeproduto>("select * from gradeproduto" + " where " + "idgradefirebird" + " = " + item.idgrade + "").ToList();

                                foreach (var itemgrade in listagradeproduto)
                                {
                                    descricaocomgrade = itemgrade.codbarras + " - " + descricaocomgrade + " " + itemgrade.tamanhoprod;

                                }


                            }
                        }

                        // Items with no sale are left out. The description is still looked up for
                        // them before the check.
                        if (item.quantvendida > 0)
                        {
                            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + descricaocomgrade + Environment.NewLine + "Quant.: " + item.quantvendida;
                        }


                    }
                }
            }
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "---------------------";


            // Uses the label texts, so the amounts appear already currency-formatted as shown on
            // screen.
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "Total Venda : " + labeltotalvenda.Text + Environment.NewLine + "Total Comissao : " + labelcomissao.Text + Environment.NewLine + "Total Liquido : " + labeltotalliquido.Text + Environment.NewLine;
        }
        /// <summary>
        /// Narrow receipt listing every item whatever its quantities, as description then a
        /// checked/returned/sold line, followed by the totals.
        /// </summary>
        private void comprovantetodos59linhas()
        {
            textodocomprovantefechamento = "CONFERENCIA TODOS" + Environment.NewLine + "Pedido: " + idpedidoselecionado + Environment.NewLine + "----Items Todos----" + Environment.NewLine + "Produto" + Environment.NewLine + "Q Ent / Q Dev / Q Vend" + Environment.NewLine + "---------------------";

            string descricaocomgrade;

            using (SQLite.SQLiteConnection conexaoSQlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {

                conexaoSQlite3.CreateTable<itenspedido>();

                List<itenspedido> listatodositenspedido = conexaoSQlite3.Query<itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", idpedidoselecionado).ToList();

                foreach (var item in listatodositenspedido)
                {
                    descricaocomgrade = " ";

                    using (SQLite.SQLiteConnection conexaoSQlite4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                    {

                        conexaoSQlite4.CreateTable<produto>();

                        List<produto> listaprodutotodos = conexaoSQlite4.Query<produto>("select * from produto where idprodutofirebird = " + item.idproduto + "").ToList();

                        foreach (var itemx in listaprodutotodos)
                        {
                            using (SQLite.SQLiteConnection conexaoSQlite5 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                            {

                                // Set inside the grade connection's block, but with the same
                                // result as the other builders: the bare description before grade
                                // wrapping.
                                descricaocomgrade = itemx.descricao;

                                conexaoSQlite5.CreateTable<gradeproduto>();

                                List<gradeproduto> listagradeproduto = conexaoSQlite5.Query<gradeproduto>("select * from gradeproduto" + " where " + "idgradefirebird" + " = " + item.idgrade + "").ToList();

                                foreach (var itemgrade in listagradeproduto)
                                {
                                    descricaocomgrade = itemgrade.codbarras + " - " + descricaocomgrade + " " + itemgrade.tamanhoprod;

                                }


                            }
                        }

                        // Every item is written, for example 10 checked, 3 returned and 7 sold
                        // gives "10/3/7".
                        textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + descricaocomgrade + Environment.NewLine + item.quantconferida + "/" + item.quantdevolvida + "/" + item.quantvendida;


                    }
                }
            }

            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "---------------------";


            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "Total Venda : " + labeltotalvenda.Text + Environment.NewLine + "Total Comissao : " + labelcomissao.Text + Environment.NewLine + "Total Liquido : " + labeltotalliquido.Text + Environment.NewLine;
        }
        /// <summary>
        /// Wide receipt listing every item on one line: description fitted to 32 characters, then
        /// checked and sold quantities. The returned quantity is left out, matching the header.
        /// </summary>
        private void comprovanteTodos80linhas()
        {
            textodocomprovantefechamento = "CONFERENCIA TODOS" + Environment.NewLine + "Pedido: " + idpedidoselecionado + Environment.NewLine + "-----------------Items Todos---------------------" + Environment.NewLine + "Produto                         / Q Ent / Q Vend " + Environment.NewLine + "------------------------------------------------";

            string descricaocomgrade;

            using (SQLite.SQLiteConnection conexaoSQlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {


                conexaoSQlite3.CreateTable<itenspedido>();

                List<itenspedido> listatodositenspedido = conexaoSQlite3.Query<itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", idpedidoselecionado).ToList();

                foreach (var item in listatodositenspedido)
                {
                    descricaocomgrade = " ";

                    using (SQLite.SQLiteConnection conexaoSQlite4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                    {


                        conexaoSQlite4.CreateTable<produto>();

                        List<produto> listaprodutos = conexaoSQlite4.Query<produto>("select * from produto where idprodutofirebird = " + item.idproduto + "").ToList();

                        foreach (var itemx in listaprodutos)
                        {
                            descricaocomgrade = itemx.descricao;

                            using (SQLite.SQLiteConnection conexaoSQlite5 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                            {


                                conexaoSQlite5.CreateTable<gradeproduto>();

                                List<gradeproduto> listagradeproduto = conexaoSQlite5.Query<gradeproduto>("select * from gradeproduto" + " where " + "idgradefirebird" + " = " + item.idgrade + "").ToList();

                                foreach (var itemgrade in listagradeproduto)
                                {
                                    descricaocomgrade = itemgrade.codbarras + " - " + descricaocomgrade + " " + itemgrade.tamanhoprod;

                                }


                            }
                        }

                        // Fits the description to a 32-character column so the quantities line up
                        // under the header.
                        int wz = descricaocomgrade.Length;

                        // A 20-character description is short by 12, so completacomespaco gets 12
                        // and espacovazio is appended.
                        if (wz < 32)
                        {

                            completacomespaco(32 - wz);

                            descricaocomgrade = descricaocomgrade + espacovazio;
                        }
                        else
                        {
                            // Exactly 32 characters also lands here, and Substring returns the
                            // text unchanged. A 40-character one loses its last 8.
                            descricaocomgrade = descricaocomgrade.Substring(0, 32);
                        }

                        // With the fitted description the line reads, for example, "<32 chars> /
                        // 10 / 7" for 10 checked and 7 sold.
                        textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + descricaocomgrade + " / " + item.quantconferida + " / " + item.quantvendida;

                    }
                }
            }
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "------------------------------------------------";


            // Same footer as the narrow builders, copied from the currency-formatted labels.
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "Total Venda : " + labeltotalvenda.Text + Environment.NewLine + "Total Comissao : " + labelcomissao.Text + Environment.NewLine + "Total Liquido : " + labeltotalliquido.Text + Environment.NewLine;
        }
    }
}
