/*
 * Code-behind for a tabbed page that reviews and confirms one order (pedido) stored in a local
 * SQLite database. The constructor reads system settings, the order and its client to fill labels
 * and the return-date picker, loads an error sound and opens the tab whose index it was given.
 * Event handlers then let the user edit client data, add products or kits, delete the order, or
 * confirm it. Confirming checks item prices and the return date, saves the order as CONFIRMADO,
 * then opens a PDF sharing page after a short delay. Most methods open their own short-lived
 * connection to the path in `classeconexao.bancosqlite`. Lookups always key on the order code
 * `codigopedido`, set once in the constructor.
 */
using Shiny.BluetoothLE;
using Shiny;
using SQLite;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Matcha.BackgroundService;


using SysaVan.ViewModel;


namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabConfirmaPedido : Xamarin.Forms.TabbedPage
    {
        /// <summary>
        /// Bluetooth printing members: a ready flag, print and connect commands, and sample receipt
        /// text used as the default value of `TextToPrint`.
        /// </summary>
        public bool IsReadyToPrint { get; set; }
        public ICommand PrintCommand { get; set; }
        public ICommand ConnectDeviceCommand { get; set; }
        public string TextToPrint { get; set; } = "\n--------------------------------\n---------MyCompanyName--------\n" +
            "Product 1----------------34USD\n" +
            "Product 2----------------10USD\n" +
            "Total--------------------44USD";

        /// <summary>
        /// Barcode settings default to "VAZIO", start position 1 and 11 characters copied. The
        /// constructor overwrites them from config_sistema, and replaces the position and count
        /// only when the type is "PROPRIO".
        /// </summary>
        string TipoCodBarrasUsadoNoSistema;
        int CodBarrasProprioInicio;
        int CodBarrasProprioQuantCopiar;

        /// <summary>
        /// Default return date for the order. The constructor derives it from the stored last
        /// return date and the configured number of days, and uses it whenever the order has no
        /// usable date of its own.
        /// </summary>
        DateTime ultimadataretorno;

        string pedidofinalizado;

        string nomedaempresa;

        string observacaopadraosac;

        string nomevendedornosistema;

        string idclientesqlite;

        string textodocomprovante;

        string espacovazio;

        string nomedapraca;
        double valortotalpepinosataulizado;
        string codigopedido;
        string nomeclientenopedido;
        string idpedidonosqlite;
        string quantidadeconferidaimprimir;
        string textodocomprovantePDF;
        string idClienteNoPedido;
        string iditemselecionado;
        string dataretornoimpressao;
        string layouttela;
        string textodocomprovanteinicio;
        string textodocomprovantefim;
        string textodocomprovanteprodutos;
        double porcentagemcomissao;
        double totalvenda;
        double comissaocliente;
        int DiasConfigRetorno;

        /// <summary>
        /// Player preloaded with "ErroSom.mp3" in the constructor, so the sound can be played later
        /// without loading it again.
        /// </summary>
        Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player;

        /// <summary>
        /// Shared helper that supplies the database path and a reusable connection (`consqlite`)
        /// opened by `AbrirConSqLite`, and that writes history entries through `RegistraHistorico`.
        /// </summary>
        Conexao classeconexao = new Conexao();

        string statusItensvalorvendapednovo;

        /// <summary>
        /// "NAO" unless config_sistema holds a non-empty value for AbreTelaQuantNoBipe.
        /// </summary>
        string AbreTelaQuantPorBipe;

        string DataRetornoPDF;

        string textdocomprovantebkp;

        //PRINTER BLUETOOTH VARIABLES
        IDisposable _perifDisposable;
        /// <summary>
        /// GATT characteristic kept for writing to a connected Bluetooth printer.
        /// </summary>
        IGattCharacteristic _savedCharacteristic;

        string impressoraconectada;
        string tipoimprimir;

        /// <summary>
        /// Item ordering mode: "ITEM" when config says so, otherwise "NOME".
        /// </summary>
        string OrdemItensNoPedido;

        /// <summary>
        /// `idpedido` is the order code matched against `idpedidofirebird`. `tabelavisivel` must be
        /// a numeric string that is a valid index into the page's tabs.
        /// </summary>
        public TabConfirmaPedido(string idpedido, string nomedoclientes,string tabelavisivel)
        {
            InitializeComponent();
            codigopedido = idpedido;

            TipoCodBarrasUsadoNoSistema = "VAZIO";
            CodBarrasProprioInicio = 1;
            // Setting these defaults before the config read keeps them in place when
            // config_sistema has no rows or the barcode type is not "PROPRIO".
            CodBarrasProprioQuantCopiar = 11;

            labelpedido.Text = "Cod. Pedido : "+idpedido;

            // Every config_sistema row is read and each one overwrites the same fields, so with
            // several rows the last row wins.
            using (SQLiteConnection conn = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                // CreateTable creates the table only if it is missing, so the query below does not
                // fail on a new database. The same call comes before every query in this class.
                conn.CreateTable<Conexao.config_sistema>();

                var sqlcfg = conn.Query<Conexao.config_sistema>("select TamanhoLayout, DataUltimoRetorno, TipoImprimir, Dias_Para_Retorno, TipoCodBarrasUsado, CodigoProprioPosicaoInicio, CodigoProprioQuantCopiar, AbreTelaQuantNoBipe, OrdemItensNoPedido from config_sistema");
                foreach (var coluna in sqlcfg.ToList())
                {
                    if (coluna.TamanhoLayout == "tablet")
                    {
                        layouttela = "tablet";
                    }
                    else
                    {
                        layouttela = "celular";
                    }

   
                  
                    if (coluna.OrdemItensNoPedido == "ITEM")
                    {
                       OrdemItensNoPedido = "ITEM";
                    }
                    else
                    {
                        OrdemItensNoPedido = "NOME";
                    }

                    // 45 days is the fallback if reading the configured day count fails.
                    try
                    {
                        DiasConfigRetorno = coluna.Dias_Para_Retorno;
                    }
                    catch {
                        DiasConfigRetorno = 45;
                    }

                    try
                    {
                        DiasConfigRetorno = coluna.Dias_Para_Retorno;

                        // If the stored last return date is less than 30 days ahead, it is
                        // replaced by today plus the configured days. Example: stored date 10 days
                        // ahead and 45 configured days gives today+45. A stored date 60 days ahead
                        // is kept. A date that fails to convert also gives today+45.
                        ultimadataretorno = Convert.ToDateTime(coluna.DataUltimoRetorno);

                        if (ultimadataretorno < DateTime.Now.AddDays(30))
                        {
                            ultimadataretorno = DateTime.Now.AddDays(DiasConfigRetorno);
                        }
                    }
                    catch 
                    {
                        ultimadataretorno = DateTime.Now.AddDays(DiasConfigRetorno);
                    }

                    // A null print type becomes "VAZIO" so later string comparisons never see
                    // null.
                    if (coluna.TipoImprimir != null)
                    {
                        tipoimprimir = coluna.TipoImprimir.ToString();
                    }
                    else
                    {
                        tipoimprimir = "VAZIO";
                    }

                    try
                    {
                        TipoCodBarrasUsadoNoSistema = coluna.TipoCodBarrasUsado.ToString();
                    }
                    catch
                    {
                        TipoCodBarrasUsadoNoSistema = "VAZIO";
                    }

                    // The start position and copy count are only read for the "PROPRIO" barcode
                    // type. A non-numeric value falls back to position 1 and 11 characters.
                    if (TipoCodBarrasUsadoNoSistema == "PROPRIO")
                    {
                        try
                        {
                            CodBarrasProprioInicio = Convert.ToInt32(coluna.CodigoProprioPosicaoInicio.ToString());
                            CodBarrasProprioQuantCopiar = Convert.ToInt32(coluna.CodigoProprioQuantCopiar.ToString());

                        }
                        catch
                        {
                            CodBarrasProprioInicio = 1;
                            CodBarrasProprioQuantCopiar = 11;
                        }
                    }
                   

                    try
                    {
                        // A null AbreTelaQuantNoBipe throws on `.Length`, and the catch turns that
                        // into "NAO", the same as an empty string.
                        if (coluna.AbreTelaQuantNoBipe.Length > 0)
                        {
                            AbreTelaQuantPorBipe = coluna.AbreTelaQuantNoBipe.ToString();
                        }
                        else {
                            AbreTelaQuantPorBipe = "NAO";
                        }
                    }
                    catch
                    {
                        AbreTelaQuantPorBipe = "NAO";
                    }




                }



                // Opened while the config connection is still in scope. It loads the order's
                // client id and return date for the order code.
                using (SQLiteConnection conpedido = new SQLiteConnection(classeconexao.bancosqlite, true))
                {

                    conpedido.CreateTable<Conexao.pedido>();
                    var sqlpedido01 = conpedido.Query<Conexao.pedido>("select idcliente, data_retorno, idcarga from pedido where idpedidofirebird = ?", codigopedido);
                    foreach (var colunapedido in sqlpedido01.ToList())
                    {
                        idclientesqlite = colunapedido.idcliente.ToString();

                        try
                        {
                            // A stored return date later than the minimal reference date counts as
                            // real and is shown. Otherwise, or when the value cannot be converted,
                            // the picker gets the default computed above.
                            if (Convert.ToDateTime(colunapedido.data_retorno) > Convert.ToDateTime("01.01.01"))
                            {
                                startDatePicker.Date = Convert.ToDateTime(colunapedido.data_retorno);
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


                        // Called once for each matching order row, with the client id just read.
                        LancaDadosClienteResumo(idclientesqlite);

                    }

                }





            }

            // Depends on `idclientesqlite` set by the order loop above, so it must stay after that
            // block. It fills the client name label and keeps the name and the client code with a
            // " - " suffix for later use.
            using (SQLiteConnection condadoscliente = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                condadoscliente.CreateTable<Conexao.clientes>();
                var sqlclientes01 = condadoscliente.Query<Conexao.clientes>("select * from clientes where Id = " + idclientesqlite);
                foreach (var colunacliente in sqlclientes01.ToList())
                {
                    labelnomecliente.Text = colunacliente.nome;
                    nomeclientenopedido = colunacliente.nome;
                    idClienteNoPedido = colunacliente.idclientefirebird.ToString()+" - ";

                }
            }

          

            

            

            // No item is selected when the page opens, and both print buttons start hidden.
            iditemselecionado = "";

            btimprimirframe.IsVisible = false;
            btimprimircompartilhar.IsVisible = false;
          



            verificaliberacao(codigopedido);


            // The view model is built from the order id, and its product list feeds the page's
            // bindings.
            BindingContext = new ProdutosConfirmacaoViewModel(idpedido,"","1");

            // Selects the first picker entry so the picker never starts with nothing selected.
            picker.SelectedIndex = 0;


            Stream streamFromFile = this.GetStreamFromFile("ErroSom.mp3");
            player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load(streamFromFile);


            // Converts the tab index passed by the caller. A non-numeric string throws
            // FormatException, and an index outside the tab count throws when the tab is looked
            // up.
            int tabvisivel = Convert.ToInt32(tabelavisivel);

            base.CurrentPage = base.Children[tabvisivel];





        }

        
      
       



        /// <summary>
        /// Focuses the product search field and turns the add-product button back on after
        /// `AdicionaProduto` disabled it. It also reloads the client name, so a client changed
        /// through `alteracliente` shows once this handler runs again.
        /// </summary>
        void focaeditpesquisa(object sender, EventArgs args)
        {
            EditPesquisaproduto.Focus();

            btaddproduto.IsEnabled = true;


            using (SQLiteConnection condadoscliente = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                condadoscliente.CreateTable<Conexao.clientes>();
                var sqlclientes01 = condadoscliente.Query<Conexao.clientes>("select * from clientes where Id = " + idclientesqlite);
                foreach (var colunacliente in sqlclientes01.ToList())
                {
                    labelnomecliente.Text = colunacliente.nome;

                }
            }
            }

        /// <summary>
        /// Soft-deletes the order by setting both `status` and `origem_ao_importar` to "EXCLUIDO"
        /// rather than deleting the row. It then returns each kit quantity recorded in
        /// HistKitUtilizados for this order to its kit's load stock, writes a history entry and
        /// leaves the page.
        /// </summary>
        void ExcluiNovoPedido()
        {
            using (SQLiteConnection conpedido = new SQLiteConnection(classeconexao.bancosqlite, true))
            {

                conpedido.CreateTable<Conexao.pedido>();
                var sqlpedido01 = conpedido.Query<Conexao.pedido>("select Id from pedido where idpedidofirebird = ?", codigopedido);
                foreach (var colunapedido in sqlpedido01.ToList())
                {

                    classeconexao.AbrirConSqLite();

                    classeconexao.consqlite.CreateTable<Conexao.pedido>();

                    // Re-reads the row by primary key through the shared connection so the update
                    // writes a complete entity.
                    var pedidoupdate = classeconexao.consqlite.Get<Conexao.pedido>(colunapedido.Id);

                    pedidoupdate.status = "EXCLUIDO";

                    pedidoupdate.origem_ao_importar = "EXCLUIDO";

                    classeconexao.consqlite.Update(pedidoupdate);


                    using (SQLite.SQLiteConnection consqlitehistkit = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                    {

                        consqlitehistkit.CreateTable<Conexao.HistKitUtilizados>();
                        var lista = consqlitehistkit.Query<Conexao.HistKitUtilizados>("select * from HistKitUtilizados where IdPedido = ?", codigopedido);
                        foreach (Conexao.HistKitUtilizados historico in lista.ToList())
                        {
                            using (SQLite.SQLiteConnection consqlitekit = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                            {
                                consqlitekit.CreateTable<Conexao.kit_personalizados>();

                                double quantkitcarga = 0;

                                var kitpersonalizar = consqlitekit.Get<Conexao.kit_personalizados>(historico.IdKit);

                                try
                                {
                                    // Adds the used quantity back to the kit's stock. Example: 3
                                    // kits on load plus 2 recorded as used on this order gives 5.
                                    // If the addition throws, the stock is set to 0.
                                    quantkitcarga = kitpersonalizar.quant_kit_na_carga + historico.quantidade;
                                }
                                catch {
                                    quantkitcarga = 0;
                                }


                                kitpersonalizar.quant_kit_na_carga = quantkitcarga;

                                consqlitekit.Update(kitpersonalizar);
                            }

                        }
                    }

                         
                    
                    

                    classeconexao.RegistraHistorico("Excluiu Pedido Novo : " + codigopedido);

                    // Runs inside the loop, once for each order row that matches the code.
                    Voltar();

                }
            }
        }
        /// <summary>
        /// DisplayAlert returns true for "Sim", and the result is compared as its string form
        /// "True".
        /// </summary>
        async void ExcluirPedidoNovo(object sender, EventArgs args)
        {
            var answer = await DisplayAlert("Atenção", "Deseja excluir o pedido?", "Sim", "Não");

            if (answer.ToString() == "True")
            {
                ExcluiNovoPedido();
            }
        }

        /// <summary>
        /// Puts MainPage under this page and removes this page, so going back from the kit screen
        /// lands on MainPage and not on this order page.
        /// </summary>
        async void  AddKitNoPedido()
        {
            Navigation.InsertPageBefore(new MainPage(), this);
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new ConsultaKitsPersonalizados("ADDKITPEDIDO",codigopedido));
        }
        async void AddKitPersonal(object sender, EventArgs args)
        {
           

            var answer = await DisplayAlert("Atenção", "Deseja Adicionar Outro Kit Ao Pedido?", "Sim", "Não");

            if (answer.ToString() == "True")
            {
                
                AddKitNoPedido();

            }
        }

        void AbreDadosClientes(object sender, EventArgs args)
        {
            DadosDoCliente();
        }

        /// <summary>
        /// Disables the button at once, before the await, so repeated taps cannot push several
        /// product screens.
        /// </summary>
        async void AdicionaProduto(object sender, EventArgs args)
        {

            btaddproduto.IsEnabled = false;

            string permissaoremarcar = "NAO";

            using (SQLiteConnection con = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                con.CreateTable<Conexao.config_sistema>();
                // Reads the product re-pricing permission. With several config rows the last row's
                // value is used, and with none the value stays "NAO".
                var sqlconfigsistema = con.Query<Conexao.config_sistema>("select PermissaoRemarcarProduto from config_sistema");
                foreach (var coluna in sqlconfigsistema.ToList())
                {
                    permissaoremarcar = coluna.PermissaoRemarcarProduto;

                }

            }


            // Only the exact value "SIM" opens product search. The page removes itself after the
            // push, so returning from product search does not come back here. On any other value
            // the button is re-enabled and a denial message is shown.
            if (permissaoremarcar == "SIM")
            {
                await Navigation.PushAsync(new ConsultaProdutos(codigopedido, nomeclientenopedido,""));
                Navigation.RemovePage(this);
            }
            else
            {
                btaddproduto.IsEnabled = true;

                msgpermissaoremarcarnegada();

                btaddproduto.IsEnabled = true;
            }
           
        }

        async void alteracliente(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new ConsultaClientes(codigopedido));
        }

        /// <summary>
        /// Opens the client registration screen for the order's client, once for each order row
        /// matching the code.
        /// </summary>
        async void DadosDoCliente()
        {
            using (SQLiteConnection conpedido = new SQLiteConnection(classeconexao.bancosqlite, true))
            {

                conpedido.CreateTable<Conexao.pedido>();
                var sqlpedido01 = conpedido.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codigopedido);
                foreach (var colunapedido in sqlpedido01.ToList())
                {

                    await Navigation.PushAsync(new CadCliente(colunapedido.idcliente.ToString(), "0"));
                }
            }
        }

        /// <summary>
        /// Asks for a unit price for each item of the order priced at zero or less, and saves any
        /// input that parses as a double. `statusItensvalorvendapednovo` is set to "ERRO" before
        /// the first prompt is awaited. The method runs synchronously up to that await, so a caller
        /// that reads the flag right after calling it already sees "ERRO".
        /// </summary>
        async void VerificaPrecoVendaItensNoPedidoNovo()
        {

            statusItensvalorvendapednovo = "OK";

            using (SQLiteConnection conpedido = new SQLiteConnection(classeconexao.bancosqlite, true))
            {

                conpedido.CreateTable<Conexao.itenspedido>();
                var sqlpedido01 = conpedido.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ?", codigopedido);
                foreach (var colunapedido in sqlpedido01.ToList())
                {

                    if (colunapedido.valorunit <= 0)
                    {
                        statusItensvalorvendapednovo = "ERRO";

                        string restext = await DisplayPromptAsync("Produto Sem Preço!", "Digite o valor unitário do produto:" + colunapedido.descricaoproduto, "OK", "Cancel", null, -1, null, "");

                        double valordigitado;
                        // Text that does not parse, or a cancelled prompt, leaves the item
                        // unchanged, and the flag stays "ERRO" in either case.
                        if (double.TryParse(restext, out valordigitado))
                        {
                            classeconexao.AbrirConSqLite();

                            var itenspedido = classeconexao.consqlite.Get<Conexao.itenspedido>(colunapedido.Id);

                            itenspedido.valorunit = valordigitado;

                            classeconexao.consqlite.Update(itenspedido);
                        }
                    }
                }


                // The flag stays "ERRO" even after every price was fixed, so confirming needs a
                // second press that passes the check.
                if (statusItensvalorvendapednovo == "ERRO")
                {
                    await DisplayAlert("Atenção", "Devido a atualização de preço, clique no botão CONFIRMAR novamente.", "OK");
                }


            }
        }


        /// <summary>
        /// Returns "True" only when no item of the order had a price of zero or less at the start
        /// of the check.
        /// </summary>
        private string VerificaDadosParaLiberarPedidoNovo()
        {
            // verifica se algum valor de venda está zerado.

            VerificaPrecoVendaItensNoPedidoNovo();

            if (statusItensvalorvendapednovo == "ERRO")
            {
                return "False";
            }
            else
            {
                return "True";
            }
        }


        /// <summary>
        /// Disables the confirm button and shows the busy indicator until an outcome is reached.
        /// Every path that does not go on to the PDF page re-enables the button and hides the
        /// indicator.
        /// </summary>
        async void clickbotaoconfirmarpedido(object sender, EventArgs args)
        {
            brconfirmar.IsEnabled = false;

            gif_aguardemenu.IsVisible = true;
            gif_aguardemenu.IsRunning = true;

            if (VerificaDadosParaLiberarPedidoNovo() == "True")
            {
                using (SQLiteConnection conpedido = new SQLiteConnection(classeconexao.bancosqlite, true))
                {

                    conpedido.CreateTable<Conexao.pedido>();
                    // Keeps the local primary key of the order matching the code. With several
                    // matches the last one is used.
                    var sqlpedido01 = conpedido.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codigopedido);
                    foreach (var colunapedido in sqlpedido01.ToList())
                    {
                        idpedidonosqlite = colunapedido.Id.ToString();
                    }

                    classeconexao.RegistraHistorico("clickbotaoconfirmarpedido tela ResumoConfirmacaoPedido id "+ idpedidonosqlite);

                    using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {

                        var modelpedido = consqlite.Get<Conexao.pedido>(idpedidonosqlite);

                        // A client id of zero or less means no client is chosen, so confirming is
                        // refused.
                        if (modelpedido.idcliente > 0)
                        {
                            // The return date must be strictly after today. Picking today shows
                            // the "check return date" alert.
                            if (startDatePicker.Date > DateTime.Today)
                            {


                                // Writes the chosen return date into every config_sistema row, so
                                // the next order's constructor uses it as its stored last return
                                // date.
                                using (SQLiteConnection consqliteconfig = new SQLiteConnection(classeconexao.bancosqlite, true))
                                {
                                    consqliteconfig.CreateTable<Conexao.config_sistema>();
                                    var cs = consqliteconfig.Query<Conexao.config_sistema>("select * from config_sistema");
                                    foreach (var registro in cs.ToList())
                                    {
                                        
                                        using (SQLiteConnection connconfigsistema = new SQLiteConnection(classeconexao.bancosqlite, true))
                                        {
                                            connconfigsistema.CreateTable<Conexao.config_sistema>();
                                            var modelconfig = connconfigsistema.Get<Conexao.config_sistema>(registro.Id);

                                            modelconfig.DataUltimoRetorno = startDatePicker.Date;

                                            connconfigsistema.Update(modelconfig);

                                        }

                                    }
                                }

                                // The status and return date are saved before the receipt is built
                                // and before the sharing page opens.
                                modelpedido.status = "CONFIRMADO";

                                modelpedido.data_retorno = startDatePicker.Date;

                                consqlite.Update(modelpedido);

                                ImprimirCompartilharComprovantePedido();

                                // A one-shot timer, since the callback returns false, waits 3
                                // seconds. It then hides the indicator and opens CompartilharPDF
                                // on the main thread with the order code, the receipt PDF text and
                                // the return date text held in fields.
                                Device.StartTimer(new TimeSpan(0, 0, 3), () =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        gif_aguardemenu.IsVisible = false;
                                        gif_aguardemenu.IsRunning = false;

                                        Navigation.PushAsync(new CompartilharPDF(codigopedido, textodocomprovantePDF,DataRetornoPDF));

                                    });
                                    
                                    return false;
                                });

                            }
                            else
                            {
                                await DisplayAlert("Atenção", "Favor Verificar Data Retorno", "OK");

                                brconfirmar.IsEnabled = true;
                                gif_aguardemenu.IsVisible = false;
                                gif_aguardemenu.IsRunning = false;
                            }



                        }
                        else
                        {
                            await DisplayAlert("Atenção", "Favor Selecionar Um Cliente", "OK");

                            brconfirmar.IsEnabled = true;
                            gif_aguardemenu.IsVisible = false;
                            gif_aguardemenu.IsRunning = false;
                        }
                    }

                }


            }
            else
            {
                brconfirmar.IsEnabled = true;

                gif_aguardemenu.IsVisible = false;
                gif_aguardemenu.IsRunning = false;
            }


        }

        /// <summary>
        /// Sets `porcentagemcomissao` and returns nothing. The client's own percentage comes first.
        /// If it is zero or less, each praca row is checked in turn. A row whose three tier
        /// percentages sum above zero applies its own tiers. Otherwise the config_comissao tiers
        /// apply. Later rows overwrite earlier ones.
        /// </summary>
        void calculaporcentagemcomissaocliente(double valordavenda)
        {
            // Reset first so that, with no matching order or client, the result is 0.
            porcentagemcomissao = 0;

            //  buscar IDCLIENTE do Pedido.


            using (SQLiteConnection conpedido = new SQLiteConnection(classeconexao.bancosqlite, true))
            {

                conpedido.CreateTable<Conexao.pedido>();
                var sqlpedido01 = conpedido.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codigopedido);
                foreach (var colunapedido in sqlpedido01.ToList())
                {

                    using (SQLiteConnection conclientes = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        conclientes.CreateTable<Conexao.clientes>();
                        // Looks up the client of each order row matching the code, using the
                        // order's client id.
                        var sqlclientes = conclientes.Query<Conexao.clientes>("select * from clientes where Id = " + colunapedido.idcliente);
                        foreach (var coluna2 in sqlclientes.ToList())
                        {

                            try
                            {
                                porcentagemcomissao = coluna2.porcent_comissao;

                            }
                            catch
                            {
                                porcentagemcomissao = 0;

                            }

                            // A positive client percentage is final. The praca and config
                            // fallbacks are skipped.
                            if (porcentagemcomissao <= 0)
                            {
                                //verificar se tem porcentagem em PRACA
                                using (SQLiteConnection conpracas = new SQLiteConnection(classeconexao.bancosqlite, true))
                                {
                                    conpracas.CreateTable<Conexao.praca>();
                                    var sqlcmpracas = conpracas.Query<Conexao.praca>("select * from praca");
                                    foreach (var coluna3 in sqlcmpracas.ToList())
                                    {
                                        double pracacomissao01 = 0;
                                        try
                                        {
                                            pracacomissao01 = coluna3.porcentagem_comissao01;
                                        }
                                        catch {
                                            pracacomissao01 = 0;
                                        }

                                        double pracacomissao02 = 0;
                                        try
                                        {
                                            pracacomissao02 = coluna3.porcentagem_comissao02;
                                        }
                                        catch
                                        {
                                            pracacomissao02 = 0;
                                        }

                                        double pracacomissao03 = 0;
                                        try
                                        {
                                            pracacomissao03 = coluna3.porcentagem_comissao03;
                                        }
                                        catch
                                        {
                                            pracacomissao03 = 0;
                                        }

                                        // Praca tiers: sale ≤ valor_comissao01 gives percentage 1,
                                        // sale ≤ valor_comissao03 gives percentage 2, else
                                        // percentage 3. Example with thresholds 500 and 1000 and
                                        // percentages 5, 7 and 10: a sale of 800 gives 7, and a
                                        // sale of 1200 gives 10.
                                        if (pracacomissao01 + pracacomissao02 + pracacomissao03 > 0)
                                        {
                                            if (valordavenda <= coluna3.valor_comissao01)
                                            {
                                                porcentagemcomissao = pracacomissao01;
                                            }
                                            else
                                            {
                                                if (valordavenda <= coluna3.valor_comissao03)
                                                {
                                                    porcentagemcomissao = pracacomissao02;
                                                }
                                                else
                                                {
                                                    porcentagemcomissao = pracacomissao03;
                                                }
                                                
                                            }

                                        }
                                        else {

                                            //porcentagem se nao tiver porcentagem de cliente e nem PRAÇA

                                            using (SQLiteConnection conpracas02 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                            {
                                                // Global tiers from config_comissao: sale ≤
                                                // ValorComissao02 gives porcentagem01, sale ≤
                                                // ValorComissao03 gives porcentagem02, else
                                                // porcentagem03. Example with 500 and 1000 as
                                                // limits: a sale of 300 takes porcentagem01.
                                                conpracas02.CreateTable<Conexao.config_comissao>();
                                                var sqlcmpracas02 = conpracas02.Query<Conexao.config_comissao>("select * from config_comissao");
                                                foreach (var coluna4 in sqlcmpracas02.ToList())
                                                {
                                                    if (valordavenda <= coluna4.ValorComissao02)
                                                    {
                                                        porcentagemcomissao = coluna4.porcentagem01;
                                                    }
                                                    else
                                                    {
                                                        if (valordavenda <= coluna4.ValorComissao03)
                                                        {
                                                            porcentagemcomissao = coluna4.porcentagem02;
                                                        }
                                                        else
                                                        {
                                                            porcentagemcomissao = coluna4.porcentagem03;
                                                        }


                                                    }


                                                }

                                            }

                                        }

                                        


                                    }

                                }
                            }
                        }


                    }

                }
            }





        }



    }
}
