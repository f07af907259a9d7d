/*
 * Shows the summary of one order taken from the local SQLite store, lets the user pick a return
 * date and confirm the order, then builds a plain-text receipt and opens the platform share sheet
 * with it. The constructor locks the page if the order's status no longer matches its import
 * origin, and proposes a return date from the order itself or from the stored system default.
 * Confirming saves the chosen date both as the new default and on the order, marks it CONFIRMADO,
 * starts the receipt and moves on to the upload page. Receipt building shares state through
 * fields: company name, notes and the outstanding amount must be loaded before either layout is
 * built.
 */
using Rg.Plugins.Popup.Services;
using SysaVan.ViewModel;
using SQLite;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumoConfirmacaoPedido : ContentPage
    {
        /// <summary>
        /// Shared connection; each query first calls AbrirConSqLite and CreateTable, so the table
        /// exists before it is read even on a fresh database.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// Default return date taken from config_sistema in the constructor; stays at
        /// DateTime.MinValue if that table has no rows.
        /// </summary>
        DateTime ultimadataretorno;
        /// <summary>
        /// Order number as received; every order lookup matches it against pedido.idpedidofirebird,
        /// not the local Id.
        /// </summary>
        string codigopedido;
        /// <summary>
        /// Filled while printing: company name and note from config_comissao, seller from
        /// config_sistema, local client Id from the constructor, the receipt text being built, and
        /// the dash run produced by completacomespaco.
        /// </summary>
        string nomedaempresa, observacaopadraosac, nomevendedornosistema, idclientesqlite, textodocomprovante; string espacovazio;
        string nomedapraca;
        /// <summary>
        /// "SIM" or "NAO", set by verificaliberacao; only "SIM" changes the page.
        /// </summary>
        string pedidofinalizado;
        /// <summary>
        /// Local row Id of the order, looked up again on each confirm so Get can load the row by
        /// primary key.
        /// </summary>
        string idpedidonosqlite;
        string nomeclientenopedido;
        double valorliquidovenda;
        /// <summary>
        /// Sum of the client's PEPINO orders and open receivables, recomputed by
        /// geravalortotalpepinosparareceberatualizado just before each receipt is built.
        /// </summary>
        double valortotalpepinosataulizado;
        /// <summary>
        /// Runs the lock check before anything else, so the confirm button and date picker may
        /// already be disabled when the date is filled in below.
        /// </summary>
        public ResumoConfirmacaoPedido(string numeropedido, string nomecli, double totalvenda, double valorcomissao)
        {
            InitializeComponent();
            nomeclientenopedido = nomecli;
            codigopedido = numeropedido;
            verificaliberacao(codigopedido);
            labeltotalPedido.Text = totalvenda.ToString("C");
            labelcomissao.Text = valorcomissao.ToString("C");
            // Net value (total minus commission) kept in a field; for example 500 with 50
            // commission gives 450.
            valorliquidovenda = totalvenda - valorcomissao;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            foreach (var config in
                            from config in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema")
                            select config)
            {
                try
                {
                    // If several config_sistema rows exist, the last one read decides the default.
                    ultimadataretorno = config.DataUltimoRetorno;
                    // Any stored date less than 30 days ahead is replaced by a date 45 days ahead;
                    // a date 60 days ahead is kept, one 10 days ahead becomes now plus 45 days.
                    if (ultimadataretorno < DateTime.Now.AddDays(30))
                    {
                        ultimadataretorno = DateTime.Now.AddDays(45);
                    }
                }
                catch
                {
                    // A failure while reading the stored date falls back to the same 45-day
                    // default.
                    ultimadataretorno = DateTime.Now.AddDays(45);
                }

            }

            con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                foreach (var pedido in
                            from pedido in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codigopedido)
                            select pedido)
                {
                    // Remembered for the receipt's client block and the outstanding-amount query;
                    // the last matching order row wins.
                    idclientesqlite = pedido.idcliente.ToString();
                    try
                    {
                        // The order's own return date is used only when it is later than the
                        // parsed date string; an unset date falls through to the default, and a
                        // parse exception lands in the catch with the same result.
                        if (pedido.data_retorno > Convert.ToDateTime("01.01.01"))
                        {
                            startDatePicker.Date = pedido.data_retorno;


                        }
                        else
                        {
                            startDatePicker.Date = ultimadataretorno;
                        }
                    }
                    catch
                    {
                        startDatePicker.Date = ultimadataretorno;
                    }

                }

        
            // The view model receives the same order number and supplies the bound data for the
            // rest of the page.
            BindingContext = new ConfirmcaoPedidoResumoViewModel(codigopedido);

            }

            /// <summary>
            /// Menu handler: the first two options only show a refusal; Cancel or dismissing the
            /// sheet matches none of the branches and does nothing.
            /// </summary>
            private async void abreomenu(object sender, EventArgs args)
            {
                string action =
                await DisplayActionSheet("Menu", "Cancel", null, "Adicionar Produto", "Alterar Cliente", "Dados Do Cliente");
                if (action == "Adicionar Produto")
                {
                await DisplayAlert("Ação Negada!", "Apenas na opção pedido", "OK");
                }
                if (action == "Alterar Cliente")
                {
                await DisplayAlert("Ação Negada!", "Apenas na opção pedido", "OK");
                }

                if (action == "Dados Do Cliente")
                {
                    // Called without await, so the handler returns before the client page is
                    // pushed.
                    DadosDoCliente();
                }
            }
            /// <summary>
            /// Opens the client edit page for the order's client; one page is pushed for each
            /// matching order row.
            /// </summary>
            private async void DadosDoCliente()
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                var pedido = from p in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codigopedido) select p;
                foreach (var a in pedido)
                {
                    await Navigation.PushAsync(new CadCliente(a.idcliente.ToString(), "0"));
                }
            }

            /// <summary>
            /// Decides whether the order may still be changed: it counts as finalized when its
            /// current status differs from the status it had on import. With several matching rows
            /// the last one decides, and with none it stays "NAO".
            /// </summary>
            private void verificaliberacao(string idpedidoparaverificar)
            {
                pedidofinalizado = "NAO";
            con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
            var query = from pedido in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", idpedidoparaverificar) select pedido;
                foreach (var pds in query)
                {
                    if (pds.status != pds.origem_ao_importar)
                    {
                        pedidofinalizado = "SIM";
                    }
                    else
                    {
                        pedidofinalizado = "NAO";
                    }
                }
                // Only disables; nothing here re-enables the controls, so a page built for a
                // finalized order stays locked.
                if (pedidofinalizado == "SIM")
                {
                    brconfirmar.IsEnabled = false;
                    startDatePicker.IsEnabled = false;
                }
            }
            /// <summary>
            /// Back handler: shows the wait indicator and pushes the confirmation tabs page for the
            /// same order and client, passing "1".
            /// </summary>
            private async void voltar(object sender, EventArgs args)
            {
                gif_aguarde.IsVisible = true;
                gif_aguarde.IsRunning = true;
                await Navigation.PushAsync(new TabConfirmaPedido(codigopedido, nomeclientenopedido, "1"));
            }

            /// <summary>
            /// Confirm flow: asks the user, reloads the order by its local Id, requires a client
            /// and a return date strictly after today, then saves and hands off to the receipt and
            /// upload steps.
            /// </summary>
            private async void clickbotaoconfirmarpedido(object sender, EventArgs args)
            {
                var answer = await DisplayAlert("Confirmação", "Deseja confirmar o pedido?", "Sim", "Não");
                // DisplayAlert returns a bool; its text form is "True" only when the user chose
                // "Sim".
                if (answer.ToString() == "True")
                {
                con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    var pedido = from p in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codigopedido) select p;
                    foreach (var a in pedido)
                    {
                        idpedidonosqlite = a.Id.ToString();
                    }
                    // Writes a history entry naming the handler, the page and the local order Id
                    // before anything is changed.
                    con.RegistraHistorico("clickbotaoconfirmarpedido tela ResumoConfirmacaoPedido id " + idpedidonosqlite);
                    con.AbrirConSqLite();
                    var ped = con.consqlite.Get<Conexao.pedido>(idpedidonosqlite);
                    // An order with no client (idcliente 0 or less) is refused with a message and
                    // left unchanged.
                    if (ped.idcliente > 0)
                    {
                        // Today itself is rejected; the earliest accepted return date is tomorrow.
                        if (startDatePicker.Date > DateTime.Today)
                        {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                            var query = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                            // Every config_sistema row gets the chosen date, so the next page
                            // opened reads it as the default, subject to the 30/45-day rule in the
                            // constructor.
                            foreach (var a in query)
                            {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.config_sistema>();
                            Conexao.config_sistema atualizaconfigsistema = con.consqlite.Get<Conexao.config_sistema>(a.Id);
                                atualizaconfigsistema.DataUltimoRetorno = startDatePicker.Date;
                            con.consqlite.Update(atualizaconfigsistema);
                            }
                            // Once status is CONFIRMADO, verificaliberacao will lock the page on
                            // the next visit whenever origem_ao_importar holds a different value.
                            ped.status = "CONFIRMADO";
                            ped.data_retorno = startDatePicker.Date;
                        con.consqlite.Update(ped);
                            // Not awaited: the receipt is built and the share sheet opened while
                            // navigation to the upload page continues; the order row has already
                            // been saved at this point.
                            ImprimirCompartilharComprovantePedido();
                            await Navigation.PushAsync(new AtualizaNuvem(codigopedido, "N"));



                        }
                        else
                        {
                            await DisplayAlert("Atenção", "Favor Verificar Data Retorno", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Atenção", "Favor Selecionar Um Cliente", "OK");
                    }
                }
            }
        /// <summary>
        /// Hands the text to the platform share sheet through Xamarin.Essentials.
        /// </summary>
        public async System.Threading.Tasks.Task CompartilharTexto(string texto)
        {
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Text = texto,
                Title = "Compartilhando texto"
            });
        }

        /// <summary>
        /// Builds the narrow receipt into textodocomprovante: header, one two-line entry per item,
        /// totals, return date, outstanding amount and note, then a stub with the client's contact
        /// data. It relies on nomedaempresa, observacaopadraosac and valortotalpepinosataulizado
        /// being set first by ImprimirCompartilharComprovantePedido.
        /// </summary>
        private void comprovante59linhas()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var query2 = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var a2 in query2)
            {
                // Last config_sistema row supplies the seller name.
                nomevendedornosistema = a2.nomevendedor;

            }



            textodocomprovante =  nomedaempresa + Environment.NewLine +
                    "NOVO PEDIDO" + Environment.NewLine +
                    "Vendedor:" + nomevendedornosistema +
                    Environment.NewLine +
                    "Pedido: " + codigopedido +
                    Environment.NewLine +
                "" + nomeclientenopedido +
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
            // Items are read through a join with produto so they can be ordered by product
            // description; only itenspedido columns are mapped into the result.
            var query = from itenspedido in con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", codigopedido) select itenspedido;
            // Count and Sum run over the list already returned, so the item count and the total
            // quantity come from the same rows the loop prints.
            int quantitens = query.Count();
            double somaquant = query.Sum(a => a.quantconferida);

                foreach (var itenspedido in query)
                {
                    // Stays a single space when no product matches the item's idproduto.
                    var descricaoproduto = " ";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.produto>();
                    var query44 = from produto in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", itenspedido.idproduto) select produto;
                    foreach (var produto in query44)
                    {
                        descricaoproduto = (produto.descricao);
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.gradeproduto>();
                        var query45 = from gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = ?", itenspedido.idgrade) select gradeproduto;
                        foreach (var gradeproduto in query45)
                        {
                            // With a size grade the line becomes "barcode - description size";
                            // several matching grade rows would each wrap the text again.
                            descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;
                        }
                    }




                    textodocomprovante = textodocomprovante +
                    Environment.NewLine +
                    descricaoproduto +
                    Environment.NewLine +
                    itenspedido.quantconferida.ToString() +
                    " / " +
                    itenspedido.valorunit.ToString("C");
                }
                // Closing rule and totals: summed confirmed quantity and number of item lines.
                textodocomprovante = textodocomprovante + Environment.NewLine +
                    "---------------------";
                textodocomprovante = textodocomprovante + Environment.NewLine +
                "T. Quant.: " + somaquant.ToString() +
                " / T. Itens : " + quantitens.ToString();

                // Reuses the label text, which the constructor already formatted as currency.
                textodocomprovante = textodocomprovante + Environment.NewLine +
                    "Total Pedido : " + labeltotalPedido.Text +
                    Environment.NewLine;

                textodocomprovante = textodocomprovante + Environment.NewLine +
     "***** DATA RETORNO *****" + Environment.NewLine +
     startDatePicker.Date.ToString().Substring(0, 10) + Environment.NewLine;
            textodocomprovante = textodocomprovante + Environment.NewLine +
   "*** Valor De Pepino ***" + Environment.NewLine+
   valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
            textodocomprovante = textodocomprovante + Environment.NewLine +
       observacaopadraosac;

            // The client stub is added only when the local client row exists; with no match the
            // receipt ends after the note.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            var query3 = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);
            foreach (var a2 in query3)
            {
                textodocomprovante = textodocomprovante +
                Environment.NewLine + " " +
Environment.NewLine + " " +
Environment.NewLine +
"---------------------" + Environment.NewLine + " " +
Environment.NewLine + " " +
Environment.NewLine + "Dados Do Pedidos :" + codigopedido +
                Environment.NewLine +
                    nomeclientenopedido +
                    Environment.NewLine +
                   a2.Telefone + " / " + a2.celular +
                   Environment.NewLine + "Endereço : " + Environment.NewLine +
                   a2.endereco +
                a2.numero + Environment.NewLine +
                a2.bairro + "/" + a2.cidade + Environment.NewLine + "Referencia : " + Environment.NewLine +
                a2.referencia +
                    Environment.NewLine + " " + Environment.NewLine;

                textodocomprovante = textodocomprovante +
               "T. Quant.: " + somaquant.ToString() + " / T. Itens : " + quantitens.ToString() + Environment.NewLine +
                    "Total Pedido : " + labeltotalPedido.Text +
                    Environment.NewLine + "Data Retorno : " + startDatePicker.Date.ToString().Substring(0, 10) +
                    Environment.NewLine + " " + Environment.NewLine;

                textodocomprovante = textodocomprovante + Environment.NewLine +
       "*** Valor De Pepino ***" + Environment.NewLine +
       valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                textodocomprovante = textodocomprovante +
                " " + Environment.NewLine + " " + Environment.NewLine +
             "Ass.:________________";




            }

        }
        /// <summary>
        /// Same receipt as comprovante59linhas in a wider layout: adds the route name, puts
        /// description, quantity and unit price on one line, and pads or cuts descriptions to a
        /// fixed width so the columns line up.
        /// </summary>
        private void comprovante80linhas()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.praca>();
            var queryp = con.consqlite.Query<Conexao.praca>("select * from praca");
            foreach (var a in queryp)
            {
                // Last praca row supplies the route name shown in the header and the stub.
                nomedapraca = (a.nome);
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var query2 = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var a2 in query2)
            {
                nomevendedornosistema = a2.nomevendedor;
            }
            textodocomprovante =nomedaempresa + Environment.NewLine +
        "NOVO PEDIDO" + Environment.NewLine
+ "Praça:" + nomedapraca +
Environment.NewLine+
"Vendedor:" + nomevendedornosistema +
Environment.NewLine +
"Pedido: " + codigopedido +
Environment.NewLine +
nomeclientenopedido +
                    Environment.NewLine +
"-------------------Items------------------" +
                    Environment.NewLine +
"Produto                       Quant/V.Unit" +
                    Environment.NewLine +
                    "------------------------------------------";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var query = from itenspedido in con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", codigopedido) select itenspedido;
            int quantitens = query.Count();
            double somaquant = query.Sum(a2 => a2.quantconferida);

                foreach (var itenspedido in query)
                {
                    var descricaoproduto = " ";

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                var query44 = from produto in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", itenspedido.idproduto) select produto;
                    foreach (var produto in query44)
                    {
                        descricaoproduto = (produto.descricao);
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    var query45 = from gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = ?", itenspedido.idgrade) select gradeproduto;
                    foreach (var gradeproduto in query45)
                    {
                        descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;
                    }
                }

               

                // Descriptions shorter than 32 characters are padded with dashes up to 32; longer
                // ones are cut to 32. For example a 13-character description gets 19 dashes, and a
                // 40-character one loses its last 8.
                int quantdascaraceteres = descricaoproduto.Length;
                    if (quantdascaraceteres < 32)
                    {
                        // Count passed here is 1 to 32, so completacomespaco always sets
                        // espacovazio before it is appended.
                        completacomespaco(32 - quantdascaraceteres);
                        descricaoproduto = descricaoproduto + espacovazio;
                    }
                    else
                    {
                        descricaoproduto = descricaoproduto.Substring(0, 32);
                    }

                    textodocomprovante = textodocomprovante +
                    Environment.NewLine +
                    descricaoproduto +
                    " / " +
                    itenspedido.quantconferida.ToString() +
                    " / " +
                    itenspedido.valorunit.ToString("C");
                }
                textodocomprovante = textodocomprovante + Environment.NewLine +
                "------------------------------------------";
                textodocomprovante = textodocomprovante + Environment.NewLine +
                "T. Quant.: " + somaquant.ToString() +
                " / T. Itens : " + quantitens.ToString();

                textodocomprovante = textodocomprovante + Environment.NewLine +
                    "Total Pedido : " + labeltotalPedido.Text +
                    Environment.NewLine;

            textodocomprovante = textodocomprovante + Environment.NewLine +
     "***** DATA RETORNO *****" + Environment.NewLine +
     startDatePicker.Date.ToString().Substring(0, 10) + Environment.NewLine;
            textodocomprovante = textodocomprovante + Environment.NewLine +
   "*** Valor De Pepino ***" + Environment.NewLine +
   valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
            textodocomprovante = textodocomprovante + Environment.NewLine +
       observacaopadraosac;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            var query3 = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);
            foreach (var a2 in query3)
            {
                // Stub headed "Canhoto" repeats route, order, client contact and address, totals
                // and return date, separated from the main body by a rule.
                textodocomprovante = textodocomprovante +
                Environment.NewLine + " " +
Environment.NewLine + " " +
Environment.NewLine +
"------------------------------------------" + Environment.NewLine +
        "                  Canhoto                 " + Environment.NewLine + " " +
Environment.NewLine + " " +
Environment.NewLine +
"Praça:" + nomedapraca +
                Environment.NewLine + "Dados Do Pedido :" + codigopedido +
                Environment.NewLine +
                    nomeclientenopedido +
                    Environment.NewLine +
                   a2.Telefone + " / " + a2.celular +
                   Environment.NewLine + "Endereço : " + Environment.NewLine +
                   a2.endereco + " - " + a2.numero + Environment.NewLine +
                a2.bairro + "/" + a2.cidade + Environment.NewLine + "Referencia : " + Environment.NewLine +
                a2.referencia +
                    Environment.NewLine + " " + Environment.NewLine +
               "T. Quant.: " + somaquant.ToString() + " / T. Itens : " + quantitens.ToString() + Environment.NewLine +
                    "Total Pedido : " + labeltotalPedido.Text +
                    Environment.NewLine + "Data Retorno : " + startDatePicker.Date.ToString().Substring(0, 10) +
                    Environment.NewLine + " " + Environment.NewLine;
                textodocomprovante = textodocomprovante + Environment.NewLine +
       "*** Valor De Pepino ***" + Environment.NewLine +
       valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                // Signature line followed by several blank lines that end the text.
                textodocomprovante = textodocomprovante +
                 " " + Environment.NewLine + " " + Environment.NewLine +
             "Ass.:____________________________" +
             Environment.NewLine + " " +
                    Environment.NewLine + " " +
                        Environment.NewLine + " " +
                        Environment.NewLine + " " +
                        Environment.NewLine + " " +
                        Environment.NewLine + " " +
                        Environment.NewLine + " " +
                        Environment.NewLine + " " +
                        Environment.NewLine;




            }






        }

        /// <summary>
        /// Puts a run of dashes of the requested length into espacovazio: fixed strings for 1 to
        /// 25, new string('-', n) above 25. For 0 or a negative count the field keeps its previous
        /// value.
        /// </summary>
        private void completacomespaco(int quantidadeespaco)
        {
            if (quantidadeespaco == 1)
            {
                espacovazio = "-";
            }
            if (quantidadeespaco == 2)
            {
                espacovazio = "--";
            }
            if (quantidadeespaco == 3)
            {
                espacovazio = "---";
            }
            if (quantidadeespaco == 4)
            {
                espacovazio = "----";
            }
            if (quantidadeespaco == 5)
            {
                espacovazio = "-----";
            }
            if (quantidadeespaco == 6)
            {
                espacovazio = "------";
            }
            if (quantidadeespaco == 7)
            {
                espacovazio = "-------";
            }
            if (quantidadeespaco == 8)
            {
                espacovazio = "--------";
            }
            if (quantidadeespaco == 9)
            {
                espacovazio = "---------";
            }
            if (quantidadeespaco == 10)
            {
                espacovazio = "----------";
            }
            if (quantidadeespaco == 11)
            {
                espacovazio = "-----------";
            }
            if (quantidadeespaco == 12)
            {
                espacovazio = "------------";
            }
            if (quantidadeespaco == 13)
            {
                espacovazio = "-------------";
            }
            if (quantidadeespaco == 14)
            {
                espacovazio = "--------------";
            }
            if (quantidadeespaco == 15)
            {
                espacovazio = "---------------";
            }
            if (quantidadeespaco == 16)
            {
                espacovazio = "----------------";
            }
            if (quantidadeespaco == 17)
            {
                espacovazio = "-----------------";
            }
            if (quantidadeespaco == 18)
            {
                espacovazio = "------------------";
            }
            if (quantidadeespaco == 19)
            {
                espacovazio = "-------------------";
            }
            if (quantidadeespaco == 20)
            {
                espacovazio = "--------------------";
            }
            if (quantidadeespaco == 21)
            {
                espacovazio = "---------------------";
            }
            if (quantidadeespaco == 22)
            {
                espacovazio = "----------------------";
            }
            if (quantidadeespaco == 23)
            {
                espacovazio = "-----------------------";
            }
            if (quantidadeespaco == 24)
            {
                espacovazio = "------------------------";
            }
            if (quantidadeespaco == 25)
            {
                espacovazio = "-------------------------";
            }
            if (quantidadeespaco > 25)
            {
                espacovazio = new string('-', quantidadeespaco);
            }
        }

        /// <summary>
        /// Recomputes the client's outstanding amount: the totalpepino of their orders imported as
        /// CONFIRMADO that now have status PEPINO, plus each open receivable above 0.05. Without a
        /// local client row the result stays 0.
        /// </summary>
        private void geravalortotalpepinosparareceberatualizado()
        {
            valortotalpepinosataulizado = 0;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            var query2 = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);
            foreach (var a2 in query2)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                // LIKE without wildcards here compares whole values, matching case-insensitively
                // for ASCII in SQLite.
                var query3 = con.consqlite.Query<Conexao.pedido>("select * from pedido where idcliente = ? and origem_ao_importar like 'CONFIRMADO' and status like 'PEPINO'", idclientesqlite);
                foreach (Conexao.pedido pedido in query3)
                {
                    valortotalpepinosataulizado = valortotalpepinosataulizado + pedido.totalpepino;

                }
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.contas_receber>();


                // Receivables are keyed by the client's Firebird id, taken from the local client
                // row rather than the local Id.
                var query = from contasreceber in con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_cliente_firebird = ?", a2.idclientefirebird) select contasreceber;
                double totalabertoreceber = 0;



                foreach (var contasreceber in query)
                {
                    try
                    {
                        // Open balance is face value minus the amount paid; for 100 with 99.97
                        // paid the 0.03 is ignored, with 90 paid the 10 is added.
                        totalabertoreceber = contasreceber.valor - contasreceber.valor_quitado;
                    }
                    catch
                    {
                        totalabertoreceber = 0;
                    }
                    if (totalabertoreceber > 0.05)
                    {
                        valortotalpepinosataulizado = valortotalpepinosataulizado + totalabertoreceber;
                    }
                }
            }
        }

        /// <summary>
        /// Loads company name, default note and receipt width from the config tables, computes the
        /// outstanding amount, builds the receipt in the chosen layout and shares it. This order
        /// matters because both layouts read those fields.
        /// </summary>
        private async void ImprimirCompartilharComprovantePedido()
        {
            // Default layout is the 80-column one; any stored value other than "59", including
            // null, also selects it.
            string tipoderecibosap = "80";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_comissao>();
            var query2 = con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao");
            foreach (var a2 in query2)
            {
                nomedaempresa = a2.NomeEmpresa;
                observacaopadraosac = a2.ObservacaoPadraoSac;
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var query3 = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var a2 in query3)
            {
                tipoderecibosap = a2.TipoReciboImpressora;

            }
            // Must run before the layout call, since both layouts print
            // valortotalpepinosataulizado.
            geravalortotalpepinosparareceberatualizado();

            if (tipoderecibosap == "59")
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
}
