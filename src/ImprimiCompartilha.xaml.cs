/*
 * Builds one receipt for a single order and sends it to a Bluetooth printer, the system share
 * sheet, or both, depending on two checkboxes, and then leaves the page. The constructor loads the
 * order and its client from the local SQLite database, using the id passed in and matching it
 * against idpedidofirebird. clickbotaoconfirmar then chooses one of seven receipt builders from
 * the origin string. Each builder prints a header, then one line per item, then a footer, while
 * also collecting the same lines into text for sharing. Connecting the printer is separate:
 * ativarimpressora starts a BLE connection and a one-second poll that enables the print checkbox
 * once the peripheral reports connected. The builders share the page's fields (the order id, the
 * client, the running text and the commission and pepino totals), so values set by one helper are
 * read by the next.
 */
using System;
using System.Text;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FirebirdSql.Data.FirebirdClient;
using SQLite;

using SysaVan.Service;
using System.ComponentModel;
using Shiny.BluetoothLE;
using System.Windows.Input;

using System.Threading.Tasks;
using Shiny;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImprimiCompartilha : ContentPage
    {

        /// <summary>
        /// Set to true by ConnectPrinter once a write-only characteristic has been found.
        /// </summary>
        public bool IsReadyToPrint { get; set; }

        public ICommand PrintCommand { get; set; }
        /// <summary>
        /// Created and run inside iniciaimpressora each time the printer is activated; it wraps
        /// ConnectPrinter.
        /// </summary>
        public ICommand ConnectDeviceCommand { get; set; }
        /// <summary>
        /// A single Conexao serves every query on this page, and each helper calls AbrirConSqLite
        /// before it uses consqlite.
        /// </summary>
        Conexao con = new Conexao(); 
        /// <summary>
        /// The order id passed in by the caller. Every query here matches it against
        /// pedido.idpedidofirebird or itenspedido.idpedido, and it is printed on each receipt as
        /// "Pedido:".
        /// </summary>
        string pedidoimprimir;
        /// <summary>
        /// The order's local primary key, taken from the constructor's lookup; OrigemConfirmar uses
        /// it with Get to update the order's status.
        /// </summary>
        string pedidoSqliteimprmir;
        string tipoimprimir;

        /// <summary>
        /// Output buffer of completacomespaco: a run of dashes that callers append right after
        /// calling it.
        /// </summary>
        string espacovazio;

        /// <summary>
        /// Return date text for the new-order receipt, or "Erro Data" when the stored date is
        /// missing or can't be compared.
        /// </summary>
        string dataretornoimpressao;
        string nomedaempresa;
        string observacaopadraosac;
        string nomevendedornosistema;
        /// <summary>
        /// The order's local client id, as text. It filters the client, pepino and receivables
        /// queries; it stays null if the constructor found no matching order.
        /// </summary>
        string idclientesqlite;
        string nomedapraca;
        /// <summary>
        /// Receipt header. Each builder overwrites it, prints it first and puts it first in the
        /// shared text.
        /// </summary>
        string textodocomprovanteinicio;
        string nomeclientenopedido;
        string descricaoproduto;
        /// <summary>
        /// A single printed item line, rebuilt for each item and sent to the printer on its own.
        /// </summary>
        string textodocomprovanteproduto;
        string textodocomprovantefim;
        string telaorigem;
        /// <summary>
        /// All item lines joined for sharing. It is appended to and never reset, so it begins from
        /// whatever earlier builds on this instance left in it (null on first use, which
        /// concatenation treats as empty).
        /// </summary>
        string textodocomprovanteprodcompartilhado;
        string statuspedido;
        /// <summary>
        /// Conferred quantity as printed on the new-order receipt, padded to at least two
        /// characters.
        /// </summary>
        string quantidadeconferidaimprimir;
        /// <summary>
        /// Open pepino balance for the client, computed by
        /// geravalortotalpepinosparareceberatualizado from pepino orders plus unpaid receivables.
        /// </summary>
        Double valortotalpepinosataulizado;
        /// <summary>
        /// Commission percentage picked by calculaporcentagemcomissaocliente; callers set it to 0
        /// if that method throws.
        /// </summary>
        Double porcentagemcomissao;
        /// <summary>
        /// On the closed-order receipt, this is the stored sale total plus the stored commission,
        /// which gives the gross amount.
        /// </summary>
        Double TotalDaVendaBruta;
        Double valortotaldopedidoparaacertar;
        Double ComprovanteFechamentoDinheiro;
        Double porcentagemvenda;
        Double comissaocliente;
        Double ComprovanteFechamentoCheque;
        Double ComprovanteFechamentoCartao;
        Double ComprovanteFechamentoDeposito;
        Double ComprovanteFechamentoPepino;
        /// <summary>
        /// Increased by the pepino amount in imprimircompartilharFechadoFeito; nothing in this
        /// class reads it afterwards.
        /// </summary>
        Double totalreceber;

        /// <summary>
        /// Starts as a newline plus a 32-dash rule, which matches the 32-character column that item
        /// names are padded to.
        /// </summary>
        public string TextToPrint { get; set; } = "\n" + "--------------------------------";

        /// <summary>
        /// Subscription to characteristic discovery. ConnectPrinter disposes it once it finds a
        /// usable characteristic.
        /// </summary>
        IDisposable _perifDisposable;

        /// <summary>
        /// The write-only characteristic found by ConnectPrinter; PrintText writes bytes to it.
        /// </summary>
        IGattCharacteristic _savedCharacteristic;

        /// <summary>
        /// Connection flag held as text: "NAO" after iniciaimpressora starts, "SIM" once the
        /// peripheral reports connected. PrintText writes only when it is "SIM".
        /// </summary>
        string impressoraconectada;
        /// <summary>
        /// Printer name taken from DadosGlobal. impriminovo passes it to IPrintService and skips
        /// printing when it is null, "Vazio" or a single character.
        /// </summary>
        public string selectedDevice;
        /// <summary>
        /// origem picks the receipt layout in clickbotaoconfirmar, and codpedido is the order id
        /// matched against idpedidofirebird. The whole lookup runs synchronously on the UI thread
        /// before the page appears.
        /// </summary>
        public ImprimiCompartilha(string origem, string codpedido)
        {

            InitializeComponent();
            telaorigem = origem;
            pedidoimprimir = codpedido;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // If several rows match, the loop keeps the values from the last one. If none match,
            // the order key, client id and status stay null.
            foreach (var item in con.consqlite.Query<Conexao.pedido>("select Id, idcliente from pedido where idpedidofirebird = ?", pedidoimprimir).ToList())
            {
                pedidoSqliteimprmir = item.Id.ToString();
                idclientesqlite = item.idcliente.ToString();
                statuspedido = item.status;
            }
            // The connection is reopened before every query, the same way the rest of the class
            // does it.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            // Loads the client's display name for the receipt header; with a null client id no row
            // matches, so the name stays null.
            foreach (var item in con.consqlite.Query<Conexao.clientes>("select nome from clientes where Id = ?", idclientesqlite).ToList())
            {
                nomeclientenopedido = item.nome;
            }
            // Only warns when the print service reports an empty device list; the list itself is
            // not kept.
            GetDeviceList();
            // The printer chosen elsewhere in the app. It can be null when none was picked.
            selectedDevice = DadosGlobal.nomeimpressoraselecionada;

            try
            {
                // If selectedDevice is null, reading Length throws, and the catch shows "Vazio".
                // selectedDevice itself stays null, so impriminovo's null check is what blocks
                // printing in that case.
                if (selectedDevice.Length > 1)
                {
                    labelstatusprint.Text = selectedDevice;
                }
            }
            catch
            {
                labelstatusprint.Text = "Vazio";
            }
        }
        /// <summary>
        /// Asks the platform print service for paired devices. It returns quietly on null and shows
        /// an alert only when the list is empty.
        /// </summary>
        private void GetDeviceList()
        {
            var deviceList = DependencyService.Get<IPrintService>().GetDeviceList();
            if (deviceList == null) return;
            if (deviceList.Count == 0)
            {
                Application.Current.MainPage.DisplayAlert("Alert", "No Bluetooth Device found", "Ok");
                return;
            }
        }
        /// <summary>
        /// Sends the confirm button to the builder for the origin passed to the constructor. The
        /// checks are separate ifs on exact strings, so an unmatched origin does nothing and the
        /// page stays open.
        /// </summary>
        private void clickbotaoconfirmar(object sender, EventArgs args)
        {
            if (telaorigem == "CONFIRMARNOVO")
            {
                OrigemConfirmar();
            }
            if (telaorigem == "CONFIRMARFEITO")
            {
                OrigemConfirmarFeito();
            }
            if (telaorigem == "FECHAMENTOABERTO")
            {
                OrigemFechamentoAberto();
            }
            if (telaorigem == "FECHAMENTOFEITO")
            {
                OrigemFechamentoFeito();
            }
            if (telaorigem == "RESUMOFECHADOTODOS")
            {
                OrigemResumoFechadoTodos();
            }
            if (telaorigem == "RESUMOFECHADOVENDA")
            {
                OrigemResumoFechadoVenda();
            }
            if (telaorigem == "RESUMOFECHADODEVOLVIDO")
            {
                OrigemResumoFechadoDevolvido();
            }
        }

        /// <summary>
        /// Starts the BLE connection, then checks once a second until the peripheral reports
        /// connected, and updates the status label and print checkbox each time.
        /// </summary>
        private void iniciaimpressora(IPeripheral peripheral)
        {
            ConnectDeviceCommand = new Command<IPeripheral>(ConnectPrinter);
            ConnectDeviceCommand.Execute(peripheral);
            // The flag is reset after the connect command runs, so every activation begins at
            // "NAO" until a timer tick sees a live connection.
            impressoraconectada = "NAO";

            // The callback's return value controls the timer: true schedules another tick a second
            // later, false stops it. Polling therefore continues until the connection shows up.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // This check is queued on the main thread rather than run inline, so its "SIM" may
                // land after the test below. A tick that misses it leaves the timer running, and
                // the next tick picks it up.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    if (peripheral.IsConnected())
                    {
                        impressoraconectada = "SIM";
                    }

                });
                // When connected, the spinner stops, the verify button is turned off and printing
                // is switched on, all in one tick.
                if (impressoraconectada == "SIM")
                {
                    gif_aguarde.IsRunning = false;
                    labelstatusprint.Text = "Impressora On";
                    btverificarprinternomeframe.IsEnabled = false;
                    checkboximprimir.IsChecked = true;
                    checkboximprimir.IsEnabled = true;
                    // Returning false ends the polling after the first tick that saw the
                    // connection.
                    return false; // runs again, or false to stop
                }
                else
                {
                    labelstatusprint.Text = "Impressora Off";
                    checkboximprimir.IsChecked = false;
                    checkboximprimir.IsEnabled = false;
                    // Printing stays unchecked and disabled while the printer is off, and polling
                    // continues.
                    return true; // runs again, or false to stop
                }
            });
        }

        /// <summary>
        /// Connects if the peripheral isn't connected yet, then watches discovered characteristics
        /// for the first one that can only be written to.
        /// </summary>
        private void ConnectPrinter(IPeripheral selectedPeripheral)
        {
            if (!selectedPeripheral.IsConnected())
                selectedPeripheral.Connect();
            // The handler runs once for every characteristic the peripheral discovers, and the
            // first match is kept.
            _perifDisposable = selectedPeripheral.WhenAnyCharacteristicDiscovered().Subscribe(characteristic =>
            {
                // Only a characteristic that can be written but not read or notified is accepted.
                // For example, a read/write one is skipped and a write-only one is kept.
                if (characteristic.CanWrite() && !characteristic.CanRead() && !characteristic.CanNotify())
                {
                    IsReadyToPrint = true;
                    _savedCharacteristic = characteristic;
                    // Disposing inside the handler stops further discovery callbacks, so later
                    // matches can't replace the saved characteristic.
                    _perifDisposable.Dispose();
                }
            });



        }


        /// <summary>
        /// Writes UTF-8 text and a trailing newline to the saved BLE characteristic, but only when
        /// the timer has marked the printer as connected. Otherwise it shows "Sem Conexao".
        /// </summary>
        private void PrintText(string texto)
        {
            if (impressoraconectada == "SIM")
            {
                // If no characteristic has been saved yet, the null-conditional skips the write
                // and the subscription, and no error message is shown.
                _savedCharacteristic?
               .Write(System.Text.Encoding.UTF8.GetBytes(texto + "\n"))
               .Subscribe(result =>
               {


               }, exception =>
               {
                   ShowMessage("Error",
                       "Unable to print");
               });
            }

            else
            {
                ShowMessage("Error", "Sem Conexao");
            }
        }

        /// <summary>
        /// Shows the alert through the app's main page on the main thread, so it can be called from
        /// BLE callbacks that run on other threads.
        /// </summary>
        private void ShowMessage(string title, string message)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");

            });
        }

        /// <summary>
        /// Declared with new, so it hides the inherited PropertyChanged event for code that holds
        /// this type.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs from the verify-printer button. It uses the peripheral kept in DadosGlobal; with
        /// none set, it shows an alert and stops the spinner it just started.
        /// </summary>
        private void ativarimpressora(object sender, EventArgs args)
        {
            gif_aguarde.IsRunning = true;
            if (DadosGlobal.impressoraselecionada != null)
            {
                iniciaimpressora(DadosGlobal.impressoraselecionada);
            }

            else
            {
                DisplayAlert("Atenção!", "Impressora Não Localizada", "OK");
                gif_aguarde.IsRunning = false;
            }
        }

        /// <summary>
        /// Goes back one page without building or printing anything.
        /// </summary>
        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Opens the platform share sheet with the receipt text, and returns once the share request
        /// finishes.
        /// </summary>
        public async Task CompartilharTexto(string texto)
        {
            var request = new Xamarin.Essentials.ShareTextRequest
            {
                Text = texto,
                Title = "Compartilhando texto"
            };

            await Xamarin.Essentials.Share.RequestAsync(request);

        }
        /// <summary>
        /// Sets espacovazio to a string of dashes whose length equals the argument, from 1 to 25.
        /// For any other count the previous value is left in place, so callers that need more than
        /// 25 get a stale filler. For example, an 18-character name gets 14 dashes and fills 32
        /// columns.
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


        }

        /// <summary>
        /// For a newly confirmed order, saves status CONFIRMADO to the local row first, then prints
        /// and shares, so the status is written even if printing fails.
        /// </summary>
        private void OrigemConfirmar()
        {
            con.AbrirConSqLite();
            // Looks up the row by the local primary key that the constructor found.
            var tabela1 = con.consqlite.Get<Conexao.pedido>(pedidoSqliteimprmir);
            tabela1.status = "CONFIRMADO";
            con.consqlite.Update(tabela1);

            imprimircompartilharconfirmar();



        }
        /// <summary>
        /// Reprints a confirmed order without changing its status.
        /// </summary>
        private void OrigemConfirmarFeito()
        {
            imprimircompartilharconfirmar();



        }
        /// <summary>
        /// Prints the confirmed-order receipt for an order that is still open.
        /// </summary>
        private void OrigemFechamentoAberto()
        {

            imprimircompartilharFechadoAberto();



        }
        /// <summary>
        /// Prints the closing receipt of a finished order.
        /// </summary>
        private void OrigemFechamentoFeito()
        {

            imprimircompartilharFechadoFeito();



        }
        /// <summary>
        /// Prints the conference listing of every item, showing conferred and sold quantities.
        /// </summary>
        private void OrigemResumoFechadoTodos()
        {

            imprimircompartilharResumoFechadoTodos();



        }
        /// <summary>
        /// Prints the conference listing of items sold, with commission totals.
        /// </summary>
        private void OrigemResumoFechadoVenda()
        {

            imprimircompartilharResumoFechadoVenda();



        }
        /// <summary>
        /// Prints the conference listing of returned items.
        /// </summary>
        private void OrigemResumoFechadoDevolvido()
        {

            imprimircompartilharResumoFechadoDevolvido();



        }
        /// <summary>
        /// Lists only items with a returned quantity above zero, each as a 32-column name plus the
        /// quantity. It prints the header, the lines and a closing rule, shares the same text if
        /// asked, then pops the page.
        /// </summary>
        private async void imprimircompartilharResumoFechadoDevolvido()
        {

            textodocomprovanteinicio = "CONFERENCIA DEVOLVIDOS"
             + System.Environment.NewLine + "Pedido: " + pedidoimprimir
             + System.Environment.NewLine + "---------------Items Devolvidos-----------------"
             + System.Environment.NewLine + "Produto                         / Quant"
             + System.Environment.NewLine + "------------------------------------------------\n";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // Items are joined to produto so they come out sorted by product description. Each
            // item's name is still looked up again in the loop below.
            var tableitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", pedidoimprimir).ToList();

            // The header is printed before the item loop, so the printer receives the receipt in
            // separate pieces.
            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovanteinicio);
            }


            // Builds each item's name; items returned in zero quantity are then skipped.
            foreach (var itenspedido in tableitenspedido)
            {
                // A single space is the default, so an item with no matching product still yields
                // a one-character name, which is padded to 32 later.
                descricaoproduto = " ";
                //Encontrar descricao do produto
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                // The product id is put straight into the SQL, and the last matching row sets the
                // description.
                foreach (var produtodescricao in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto).ToList())

                {
                    descricaoproduto = produtodescricao.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    // When a grade row matches, the name becomes "codbarras - description
                    // tamanhoprod". Otherwise it stays the bare description.
                    foreach (var gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade).ToList())
                    {
                        // For example, codbarras 789, description SHIRT and size M give "789 -
                        // SHIRT M", which is 13 characters and is padded with 19 dashes.
                        descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;

                    }

                }



                // imprimir se for maior que 0



                if (itenspedido.quantdevolvida > 0)
                {
                    //Encontrar quantidade de caracteres do produto
                    int quantidadedecaracteres = descricaoproduto.Length;
                    //Completar produtos com a quantidade de caracteres faltantes
                    if (quantidadedecaracteres < 32)
                    {
                        // The gap to 32 characters is filled with dashes, so the quantity after "
                        // / " lines up in the same column on every line.
                        completacomespaco(32 - quantidadedecaracteres);
                        descricaoproduto = descricaoproduto + espacovazio;
                    }
                    else
                    {
                        // A name of exactly 32 characters goes through this branch unchanged.
                        // Longer names are cut to their first 32 characters.
                        descricaoproduto = descricaoproduto.Substring(0, 32);
                    }

                    // The shared copy builds one long string with platform newlines, while the
                    // printed copy below is sent one line at a time ending in "\n".
                    textodocomprovanteprodcompartilhado = textodocomprovanteprodcompartilhado + System.Environment.NewLine + descricaoproduto + " / " + itenspedido.quantdevolvida.ToString();
                    textodocomprovanteproduto = descricaoproduto + " / " + itenspedido.quantdevolvida.ToString() + "\n";

                    if (checkboximprimir.IsChecked == true)
                    {
                        impriminovo(textodocomprovanteproduto);
                    }

                }



            }
            // The footer is a single rule with no totals, since this listing has no money amounts.
            textodocomprovantefim = "------------------------------------------------\n";
            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovantefim);
            }

            // Sharing uses the saved header, all accumulated item lines and the footer, with the
            // same content as the printed receipt.
            if (checkboxcompartilhar.IsChecked == true)
            {

                // Despite its name, conteudopdf is plain text passed to the share sheet.
                string conteudopdf = textodocomprovanteinicio + System.Environment.NewLine + textodocomprovanteprodcompartilhado + System.Environment.NewLine + textodocomprovantefim;
                await CompartilharTexto(conteudopdf);
            }

            // The page closes whether or not anything was printed or shared.
            await Navigation.PopAsync();


        }
        
              /// <summary>
              /// Sums the sold value, works out the commission from it, and prints only items with
              /// a sold quantity above zero, ending with sale, commission and net totals.
              /// </summary>
              private async void imprimircompartilharResumoFechadoVenda()
        {

            Double valortotal;
            Double valordevolvido;

            textodocomprovanteinicio = "CONFERENCIA VENDIDOS"
             + System.Environment.NewLine + "Pedido: " + pedidoimprimir
             + System.Environment.NewLine + "----------------Items Vendidos------------------"
             + System.Environment.NewLine + "Produto                         / Quant"
             + System.Environment.NewLine + "------------------------------------------------\n";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var tableitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", pedidoimprimir).ToList();

            // The sale total is the sum of sold quantity times unit price. For example, 3 at 10.00
            // and 2 at 25.00 give 80.00.
            valortotal = tableitenspedido.Sum(a => a.quantvendida * a.valorunit);
            try
            {


                // Sets porcentagemcomissao as a side effect from the client, praça or config
                // tiers; any exception drops the rate to 0.
                calculaporcentagemcomissaocliente(valortotal);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            // The commission is percent times total over 100. With 80.00 at 15 percent, that is
            // 12.00 commission and 68.00 net.
            comissaocliente = (porcentagemcomissao * valortotal / 100);
            valordevolvido = valortotal - comissaocliente;

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovanteinicio);
            }


            foreach (var itenspedido in tableitenspedido)
            {
                descricaoproduto = " ";
                //Encontrar descricao do produto
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                foreach (var produtodescricao in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto).ToList())

                {
                    descricaoproduto = produtodescricao.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    foreach (var gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade).ToList())
                    {
                        descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;

                    }

                }



                // imprimir se for maior que 0



                if (itenspedido.quantvendida > 0)
                {
                    //Encontrar quantidade de caracteres do produto
                    int quantidadedecaracteres = descricaoproduto.Length;
                    //Completar produtos com a quantidade de caracteres faltantes
                    if (quantidadedecaracteres < 32)
                    {
                        // Same 32-column padding as the other listings; items with nothing sold
                        // are skipped before this point.
                        completacomespaco(32 - quantidadedecaracteres);
                        descricaoproduto = descricaoproduto + espacovazio;
                    }
                    else
                    {
                        descricaoproduto = descricaoproduto.Substring(0, 32);
                    }

                    // The same line, once for the shared text and once for the printer, showing
                    // the sold quantity.
                    textodocomprovanteprodcompartilhado = textodocomprovanteprodcompartilhado + System.Environment.NewLine + descricaoproduto + " / " + itenspedido.quantvendida.ToString();
                    textodocomprovanteproduto = descricaoproduto + " / " + itenspedido.quantvendida.ToString() + "\n";

                    if (checkboximprimir.IsChecked == true)
                    {
                        impriminovo(textodocomprovanteproduto);
                    }

                }



            }





            // The footer is rebuilt from scratch here, unlike imprimircompartilharFechadoAberto,
            // which appends to the previous value.
            textodocomprovantefim = "------------------------------------------------";


            // Currency uses the "C" format, so the symbol and separators follow the device's
            // current culture.
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine
             + "Total Venda : " + valortotal.ToString("C")
             + System.Environment.NewLine + "Total Comissao : " + comissaocliente.ToString("C")
             + System.Environment.NewLine + "Total Liquido : " + valordevolvido.ToString("C")
             + System.Environment.NewLine;

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovantefim);
            }

            if (checkboxcompartilhar.IsChecked == true)
            {

                string conteudopdf = textodocomprovanteinicio + System.Environment.NewLine + textodocomprovanteprodcompartilhado + System.Environment.NewLine + textodocomprovantefim;
                await CompartilharTexto(conteudopdf);
            }

            await Navigation.PopAsync();

        }        

      /// <summary>
      /// Lists every item, zeros included, as name / conferred quantity / sold quantity, and ends
      /// with totals based on sold quantities only.
      /// </summary>
      private async void imprimircompartilharResumoFechadoTodos()
        {

            Double valortotal;
            Double valordevolvido;

            textodocomprovanteinicio = "CONFERENCIA TODOS"
             + System.Environment.NewLine + "Pedido: " + pedidoimprimir
             + System.Environment.NewLine + "-----------------Items Todos--------------------"
             + System.Environment.NewLine + "Produto                         / Q Ent / Q Vend "
             + System.Environment.NewLine + "------------------------------------------------\n";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var tableitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", pedidoimprimir).ToList();

            // The totals count only sold quantity, even though each line also shows the conferred
            // quantity.
            valortotal = tableitenspedido.Sum(a => a.quantvendida * a.valorunit);
            try
            {


                // On failure the commission rate falls back to 0, so net equals the sale total.
                calculaporcentagemcomissaocliente(valortotal);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            comissaocliente = (porcentagemcomissao * valortotal / 100);
            valordevolvido = valortotal - comissaocliente;

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovanteinicio);
            }


            // There is no quantity filter here, so every item on the order gets a line.
            foreach (var itenspedido in tableitenspedido)
            {
                descricaoproduto = " ";
                //Encontrar descricao do produto
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                foreach (var produtodescricao in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto).ToList())

                {
                    descricaoproduto = produtodescricao.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    foreach (var gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade).ToList())
                    {
                        descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;
                    }

                }



                //Encontrar quantidade de caracteres do produto
                int quantidadedecaracteres = descricaoproduto.Length;
                //Completar produtos com a quantidade de caracteres faltantes
                if (quantidadedecaracteres < 32)
                {
                    // Padding happens outside the product loop, so an item with no product still
                    // becomes " " plus 31 dashes.
                    completacomespaco(32 - quantidadedecaracteres);
                    descricaoproduto = descricaoproduto + espacovazio;
                }
                else
                {
                    descricaoproduto = descricaoproduto.Substring(0, 32);
                }





                // Each line shows conferred then sold quantity, matching the "Q Ent / Q Vend"
                // header.
                textodocomprovanteprodcompartilhado = textodocomprovanteprodcompartilhado + System.Environment.NewLine + descricaoproduto + " / " + itenspedido.quantconferida.ToString() + " / " + itenspedido.quantvendida.ToString();
                textodocomprovanteproduto = descricaoproduto + " / " + itenspedido.quantconferida.ToString() + " / " + itenspedido.quantvendida.ToString() + "\n";

                if (checkboximprimir.IsChecked == true)
                {
                    impriminovo(textodocomprovanteproduto);
                }



            }
            textodocomprovantefim = "------------------------------------------------";


            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine
             + "Total Venda : " + valortotal.ToString("C")
             + System.Environment.NewLine + "Total Comissao : " + comissaocliente.ToString("C")
             + System.Environment.NewLine + "Total Liquido : " + valordevolvido.ToString("C")
             + System.Environment.NewLine;

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovantefim);
            }

            if (checkboxcompartilhar.IsChecked == true)
            {

                string conteudopdf = textodocomprovanteinicio + System.Environment.NewLine + textodocomprovanteprodcompartilhado + System.Environment.NewLine + textodocomprovantefim;
                await CompartilharTexto(conteudopdf);
            }

            await Navigation.PopAsync();

        }

      /// <summary>
      /// Closing receipt for a finished order. It uses the totals and payment split stored on the
      /// order row instead of recalculating them from items, and adds the client's current open
      /// pepino balance.
      /// </summary>
      private async void imprimircompartilharFechadoFeito()
        {

            // Runs first so that valortotalpepinosataulizado is ready for the footer. It depends
            // on idclientesqlite from the constructor.
            geravalortotalpepinosparareceberatualizado();

            //obtiner nomevendedorgosistema
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // If config_sistema has several rows, the last one sets the seller's name.
            foreach (var _config_sistema in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
            {
                nomevendedornosistema = _config_sistema.nomevendedor;
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // Copies stored amounts from the order; with several matching rows, the last one wins.
            foreach (var _pedido in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedidoimprimir).ToList())
            {
                // For example, a stored net sale of 680.00 and a commission of 120.00 print as
                // 800.00 gross.
                TotalDaVendaBruta = _pedido.totalvenda + _pedido.valorcomissao;
                comissaocliente = _pedido.valorcomissao;
                valortotaldopedidoparaacertar = _pedido.totalvenda;
                ComprovanteFechamentoDinheiro = _pedido.totaldinheiro;
                ComprovanteFechamentoCheque = _pedido.totalcheque;
                ComprovanteFechamentoCartao = _pedido.totalcartao;
                ComprovanteFechamentoDeposito = _pedido.totaldeposito;
                ComprovanteFechamentoPepino = _pedido.totalpepino;
            }





            // nomedaempresa is filled only by imprimircompartilharconfirmar, so on this path it is
            // null unless that ran earlier on this instance, and concatenation then prints nothing
            // for it.
            textodocomprovanteinicio = nomedaempresa + System.Environment.NewLine
             + "FECHAMENTO PEDIDO"
             + System.Environment.NewLine + "Vendedor:" + nomevendedornosistema
             + System.Environment.NewLine + "Pedido: " + pedidoimprimir
             + System.Environment.NewLine + nomeclientenopedido
             + System.Environment.NewLine + "------------Items Vendidos-----------"
             + System.Environment.NewLine + "Produto                        /Quant"
             + System.Environment.NewLine + "-------------------------------------\n";

            //Pegar os itens do pedido
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // The same sorted item query as the other builders, keyed by the order id.
            var tableitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", pedidoimprimir).ToList();

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovanteinicio);
            }

            foreach (var itenspedido in tableitenspedido)
            {
                descricaoproduto = " ";
                //Encontrar descricao do produto
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                foreach (var produtodescricao in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto).ToList())

                {
                    descricaoproduto = produtodescricao.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    foreach (var gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade).ToList())
                    {
                        descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;

                    }

                }

                // Only sold items are listed, with 32-column names, even though this receipt's
                // rules are 37 dashes wide.
                if (itenspedido.quantvendida > 0)
                {
                    //Encontrar quantidade de caracteres do produto
                    int quantidadedecaracteres = descricaoproduto.Length;
                    //Completar produtos com a quantidade de caracteres faltantes
                    if (quantidadedecaracteres < 32)
                    {
                        completacomespaco(32 - quantidadedecaracteres);
                        descricaoproduto = descricaoproduto + espacovazio;
                    }
                    else
                    {
                        descricaoproduto = descricaoproduto.Substring(0, 32);
                    }

                    textodocomprovanteprodcompartilhado = textodocomprovanteprodcompartilhado + System.Environment.NewLine + descricaoproduto + " / " + itenspedido.quantvendida.ToString();
                    textodocomprovanteproduto = descricaoproduto + " / " + itenspedido.quantvendida.ToString() + "\n";

                    if (checkboximprimir.IsChecked == true)
                    {
                        impriminovo(textodocomprovanteproduto);
                    }
                }



            }

            // The footer is reset to a rule before the totals are added.
            textodocomprovantefim = "-------------------------------------";
            // The pepino amount paid on this order is added to the running total, which is not
            // printed.
            totalreceber = totalreceber + ComprovanteFechamentoPepino;
            // Gross, commission and net, then the five payment methods, then the client's open
            // pepino balance, in that order.
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine
             + "Total Venda : " + TotalDaVendaBruta.ToString("C")
             + System.Environment.NewLine + "Total Comissao : " + comissaocliente.ToString("C")
             + System.Environment.NewLine + "Total Liquido : " + valortotaldopedidoparaacertar.ToString("C")
             + System.Environment.NewLine + "Forma Do Recebimento : "
             + System.Environment.NewLine + "Dinheiro : " + ComprovanteFechamentoDinheiro.ToString("C")
             + System.Environment.NewLine + "Cheque : " + ComprovanteFechamentoCheque.ToString("C")
             + System.Environment.NewLine + "Cartão : " + ComprovanteFechamentoCartao.ToString("C")
             + System.Environment.NewLine + "Deposito : " + ComprovanteFechamentoDeposito.ToString("C")
             + System.Environment.NewLine + "Pepino : " + ComprovanteFechamentoPepino.ToString("C")
             + System.Environment.NewLine + "-------------------------------------"
             + System.Environment.NewLine + "Total Pepinos Em Aberto"
             + System.Environment.NewLine + valortotalpepinosataulizado.ToString("C")
             + "\n";

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovantefim);
            }

            if (checkboxcompartilhar.IsChecked == true)
            {

                string conteudopdf = textodocomprovanteinicio + System.Environment.NewLine + textodocomprovanteprodcompartilhado + System.Environment.NewLine + textodocomprovantefim;
                await CompartilharTexto(conteudopdf);
            }

            await Navigation.PopAsync();

        }
        /// <summary>
        /// Receipt for a confirmed order, based on conferred quantities and unit prices, ending
        /// with item and quantity counts and the order total.
        /// </summary>
        private async void imprimircompartilharFechadoAberto()
        {

            // The seller and company names are not queried here, so they print only if an earlier
            // builder on this instance set them.
            textodocomprovanteinicio = nomedaempresa + System.Environment.NewLine
             + "RE-IMPRESSAO PEDIDO CONFIRMADO"
             + System.Environment.NewLine + "Vendedor:" + nomevendedornosistema
             + System.Environment.NewLine + "Pedido: " + pedidoimprimir
             + System.Environment.NewLine + nomeclientenopedido
             + System.Environment.NewLine + "---------------------Items----------------------"
             + System.Environment.NewLine + "Produto                            /Quant/V.Unit"
             + System.Environment.NewLine + "------------------------------------------------\n";

            //Pegar os itens do pedido
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var tableitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", pedidoimprimir).ToList();

            //Calcular valor dos itens do pedido
            var totalitensvendidos = tableitenspedido.Count();
            // The order value uses conferred quantity times unit price, so the same order can
            // total differently here than in the sold-quantity listings.
            var valortotalpage = tableitenspedido.Sum(a => a.quantconferida * a.valorunit);
            try
            {
                // The commission rate and net amount are worked out, but only the order total is
                // printed in the footer.
                calculaporcentagemcomissaocliente(valortotalpage);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            // The commission is kept in the shared field and the net in a local, and both are
            // rounded to two decimals below.
            comissaocliente = (porcentagemcomissao * valortotalpage / 100);
            Double totaladevolver = valortotalpage - comissaocliente;


            // Rounding happens after the commission is taken from the unrounded total. For
            // example, 100.004 at 10 percent gives a commission of 10.0004, shown as 10.00, and a
            // total shown as 100.00.
            valortotalpage = Math.Round(valortotalpage, 2);
            comissaocliente = Math.Round(comissaocliente, 2);

            totaladevolver = Math.Round(totaladevolver, 2);
            // The total conferred units, printed as "T. Quant." next to the count of item rows.
            var tota = tableitenspedido.Sum(a => a.quantconferida);

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovanteinicio);
            }

            foreach (var tableitenslista in tableitenspedido)
            {
                descricaoproduto = " ";
                //Encontrar descricao do produto
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                // Here the padding sits inside the product loop, so an item with no matching
                // product keeps its one-space name unpadded.
                foreach (var produtodescricao in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + tableitenslista.idproduto).ToList())

                {
                    descricaoproduto = produtodescricao.descricao;
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    foreach (var gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + tableitenslista.idgrade).ToList())
                    {
                        descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;

                    }

                    //Encontrar quantidade de caracteres do produto
                    int quantidadedecaracteres = descricaoproduto.Length;
                    //Completar produtos com a quantidade de caracteres faltantes
                    if (quantidadedecaracteres < 32)
                    {
                        // The padding target is 32 even though the header rule is 48 wide, so the
                        // unit price lands at about the same column on every line.
                        completacomespaco(32 - quantidadedecaracteres);
                        descricaoproduto = descricaoproduto + espacovazio;
                    }
                    else
                    {
                        descricaoproduto = descricaoproduto.Substring(0, 32);
                    }
                }




                // Each line shows conferred quantity and unit price in currency format, matching
                // the "/Quant/V.Unit" header.
                textodocomprovanteprodcompartilhado = textodocomprovanteprodcompartilhado + System.Environment.NewLine + descricaoproduto + " / " + tableitenslista.quantconferida.ToString() + " / " + tableitenslista.valorunit.ToString("C");
                textodocomprovanteproduto = descricaoproduto + " / " + tableitenslista.quantconferida.ToString() + " / " + tableitenslista.valorunit.ToString("C") + "\n";



                if (checkboximprimir.IsChecked == true)
                {
                    impriminovo(textodocomprovanteproduto);
                }



            }
            // The footer is appended to its previous value instead of replacing it, so anything
            // left from an earlier build on this instance comes first.
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + "------------------------------------------------";
            // "T. Itens" counts item rows and "T. Quant." counts units. For example, two rows of 3
            // and 5 print "8 / 2".
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + "T. Quant.: " + tota.ToString() + " / T. Itens : " + totalitensvendidos.ToString();
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + "Total Pedido : " + valortotalpage.ToString("C")
             + System.Environment.NewLine;

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovantefim);
            }

            if (checkboxcompartilhar.IsChecked == true)
            {

                string conteudopdf = textodocomprovanteinicio + System.Environment.NewLine + textodocomprovanteprodcompartilhado + System.Environment.NewLine + textodocomprovantefim;
                await CompartilharTexto(conteudopdf);
            }

            await Navigation.PopAsync();

        }
        /// <summary>
        /// Every printed piece goes through here: it hands the text to the platform print service
        /// by device name, and does nothing when there is no usable name.
        /// </summary>
        private void impriminovo(string textoimprimir)
        {
            // Rejects null, the "Vazio" placeholder and names of one character. The null test
            // comes first, so Length is never read on null.
            if (selectedDevice != null && selectedDevice != "Vazio" && selectedDevice.Length > 1)
            {
                // This path uses the platform print service by name, not the BLE characteristic
                // that PrintText writes to.
                DependencyService.Get<IPrintService>().Print(selectedDevice, textoimprimir);
            }

        }

        /// <summary>
        /// Builds the new-order receipt. It loads the return date, company, seller, pepino balance
        /// and praça, prints header, items and footer with a detachable stub carrying the client's
        /// contact details, shares if asked, then opens AtualizaNuvem for new orders or pops back
        /// otherwise.
        /// </summary>
        private async void imprimircompartilharconfirmar()
        {

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // If several rows match, the last one's return date is used.
            foreach (var pedido in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedidoimprimir).ToList())
            {

                try
                {
                    // The threshold is parsed from text by the current culture. If parsing throws,
                    // the catch records "Erro Data"; if it succeeds, only dates after it are
                    // printed.
                    if (pedido.data_retorno > Convert.ToDateTime("01.01.01"))
                    {
                        // This is the date's default string form; the footer prints only its first
                        // ten characters.
                        dataretornoimpressao = pedido.data_retorno.ToString();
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

            // The company name and the standard closing note come from the last config_comissao
            // row.
            foreach (var item in con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao").ToList())
            {
                nomedaempresa = item.NomeEmpresa;
                observacaopadraosac = item.ObservacaoPadraoSac;
            }




            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // If there are several config_sistema rows, the seller's name comes from the last one.
            foreach (var _config_sistema in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
            {
                nomevendedornosistema = _config_sistema.nomevendedor;

            }

            //obtener valor total pepino atualizado
            geravalortotalpepinosparareceberatualizado();


            //Obter nome da praca
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.praca>();
            // Every praça row is read and the last one's name is kept; this query does not filter
            // by the order.
            foreach (var _praca in con.consqlite.Query<Conexao.praca>("select * from praca").ToList())
            {
                nomedapraca = _praca.nome;
            }



            //Criar texto do comprovante

            textodocomprovanteinicio = "\u001B!\0" + nomedaempresa
              + System.Environment.NewLine + "NOVO PEDIDO"
              + System.Environment.NewLine + "Praca:" + nomedapraca
              + System.Environment.NewLine + "Vendedor:" + nomevendedornosistema
              + System.Environment.NewLine + "Pedido: " + pedidoimprimir
             + System.Environment.NewLine + nomeclientenopedido
             + System.Environment.NewLine + "---------------------Items----------------------"
             + System.Environment.NewLine + "Produto                            /Quant/V.Unit"
             + System.Environment.NewLine + "------------------------------------------------\n";
            //Pegar os itens do pedido
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // The same sorted item query as the other builders; the count and totals below all
            // come from this one list.
            var tableitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", pedidoimprimir).ToList();
            var totalitensvendidos = tableitenspedido.Count();
            // As in the open-order receipt, the value is conferred quantity times unit price.
            var valortotalpage = tableitenspedido.Sum(a => a.quantconferida * a.valorunit);
            try
            {
                calculaporcentagemcomissaocliente(valortotalpage);
            }
            catch
            {
                porcentagemcomissao = 0;
            }


            // A local commission is used here, so the shared comissaocliente field is left as it
            // was.
            var comissao = (porcentagemcomissao * valortotalpage / 100);


            // The net amount is computed and rounded, but the receipt prints only the order total
            // and the pepino balance.
            Double totaladevolver = valortotalpage - comissao;
            valortotalpage = Math.Round(valortotalpage, 2);
            comissao = Math.Round(comissao, 2);
            totaladevolver = Math.Round(totaladevolver, 2);
            // Total conferred units across all items, printed as "T. Quant." in both the footer
            // and the stub.
            var tota = tableitenspedido.Sum(a => a.quantconferida);


            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovanteinicio);
            }





            foreach (var itenspedido in tableitenspedido)
            {
                descricaoproduto = " ";
                //Encontrar descricao do produto
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                foreach (var produtodescricao in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto).ToList())

                {
                    descricaoproduto = produtodescricao.descricao;

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    foreach (var gradeproduto in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade).ToList())
                    {
                        descricaoproduto = gradeproduto.codbarras + " - " + descricaoproduto + " " + gradeproduto.tamanhoprod;

                    }

                }

                //Encontrar quantidade de caracteres do produto
                int quantidadedecaracteres = descricaoproduto.Length;
                //Completar produtos com a quantidade de caracteres faltantes
                if (quantidadedecaracteres < 32)
                {
                    // Padding is applied even when no product matched, so every line lines up at
                    // column 32.
                    completacomespaco(32 - quantidadedecaracteres);
                    descricaoproduto = descricaoproduto + espacovazio;
                }
                else
                {
                    descricaoproduto = descricaoproduto.Substring(0, 32);
                }

                //Pegar quantidade formatada
                if (itenspedido.quantconferida.ToString().Length <= 1)
                {
                    // A one-character quantity gets a leading zero: 5 becomes "05", while 12 stays
                    // "12".
                    quantidadeconferidaimprimir = "0" + itenspedido.quantconferida.ToString();
                }
                else
                {
                    quantidadeconferidaimprimir = itenspedido.quantconferida.ToString();
                }


                // The shared copy lists name, two-digit quantity and unit price in currency.
                textodocomprovanteprodcompartilhado = textodocomprovanteprodcompartilhado + System.Environment.NewLine + descricaoproduto + " / " + quantidadeconferidaimprimir + " / " + itenspedido.valorunit.ToString("C");
                // Each printed item line starts and ends with "\n", so items print with a blank
                // line between them.
                textodocomprovanteproduto = "\n" + descricaoproduto + " / " + quantidadeconferidaimprimir + " / " + itenspedido.valorunit.ToString("C") + "\n";

                if (checkboximprimir.IsChecked == true)
                {
                    impriminovo(textodocomprovanteproduto);
                }

            }

            // The footer is reset here, so nothing left from an earlier build on this instance
            // carries over.
            textodocomprovantefim = "";
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + "------------------------------------------";
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + "T. Quant.: " + tota.ToString() + " / T. Itens : " + totalitensvendidos.ToString();
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + "Total Pedido : " + valortotalpage.ToString("C") + System.Environment.NewLine;
            // Control sequences beginning with the escape character sit inside the text around
            // RETORNO and the pepino heading; they go to the printer and into the shared text
            // unchanged. The return date is padded and cut to exactly ten characters, so null
            // prints ten spaces.
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + "\u001B!0" + "RETORNO"
             + System.Environment.NewLine + (dataretornoimpressao ?? "").PadRight(10).Substring(0, 10)
            + System.Environment.NewLine + "\u001B!\0*** Valor De Pepino ***" + System.Environment.NewLine + valortotalpepinosataulizado.ToString("C") + System.Environment.NewLine;


            // The standard closing note from config_comissao is added after the totals.
            textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine + observacaopadraosac;


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            // The stub is added once for each client row that matches. With no row it is left out
            // entirely, and the receipt ends at the closing note.
            foreach (var item in con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite).ToList())
            {
                textodocomprovantefim = textodocomprovantefim + System.Environment.NewLine
                  + " " + System.Environment.NewLine
                  + " " + System.Environment.NewLine
                  + "------------------------------------------" + System.Environment.NewLine
                 + "                  Canhoto                 " + System.Environment.NewLine
                 + " " + System.Environment.NewLine
                 + " " + System.Environment.NewLine
                 + "Praca:" + nomedapraca
                 + System.Environment.NewLine + "Dados Do Pedido :" + pedidoimprimir
                 + System.Environment.NewLine + nomeclientenopedido
                 + System.Environment.NewLine + item.Telefone + " / " + item.celular
                 + System.Environment.NewLine + "Endereco : "
                 + System.Environment.NewLine + item.endereco + " - " + item.numero
                 + System.Environment.NewLine + item.bairro + "/" + item.cidade
                 + System.Environment.NewLine + "Referencia : "
                 + System.Environment.NewLine + item.referencia
                 + System.Environment.NewLine + " "
                 + System.Environment.NewLine + "T. Quant.: " + tota.ToString() + " / T. Itens : " + totalitensvendidos.ToString()
                 + System.Environment.NewLine + "Total Pedido : " + valortotalpage.ToString("C")
                 + System.Environment.NewLine + "Data Retorno : " + (dataretornoimpressao ?? "").PadRight(10).Substring(0, 10) + " " + System.Environment.NewLine
                  + System.Environment.NewLine + "*** Valor De Pepino ***" + System.Environment.NewLine + valortotalpepinosataulizado.ToString("C") + System.Environment.NewLine;

                // The signature line, followed by blank lines that push the paper out past the
                // printer's cutter.
                textodocomprovantefim = textodocomprovantefim + " "
                  + System.Environment.NewLine + " "
                 + System.Environment.NewLine + "Ass.:____________________________"
                 + System.Environment.NewLine + " "
                 + System.Environment.NewLine + " "
                  + System.Environment.NewLine + " "
                  + System.Environment.NewLine + " "
                  + System.Environment.NewLine + " "
                  + System.Environment.NewLine + " "
                 + System.Environment.NewLine + " "
                 + System.Environment.NewLine + " "
                 + System.Environment.NewLine;

            }

            if (checkboximprimir.IsChecked == true)
            {
                impriminovo(textodocomprovantefim);
            }



            if (checkboxcompartilhar.IsChecked == true)
            {

                string conteudopdf = textodocomprovanteinicio + System.Environment.NewLine + textodocomprovanteprodcompartilhado + System.Environment.NewLine + textodocomprovantefim;
                await CompartilharTexto(conteudopdf);
            }


            // Only a newly confirmed order goes on to AtualizaNuvem with the order id and "N";
            // reprints return to the previous page.
            if (telaorigem == "CONFIRMARNOVO")
            {
                await Navigation.PushAsync(new AtualizaNuvem(pedidoimprimir, "N"));
            }
            else
            {
                await Navigation.PopAsync();
            }

        }


        /// <summary>
        /// Sets valortotalpepinosataulizado for the constructor's client: pepino totals from that
        /// client's confirmed pepino orders, plus each receivable whose unpaid balance is over
        /// 0.05. Work is done only if the client row exists.
        /// </summary>
        private void geravalortotalpepinosparareceberatualizado()
        {
            Double valor;



            // The total is reset first, so calling this again recomputes it instead of adding to
            // the earlier result.
            valortotalpepinosataulizado = 0;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            // The loop runs once per matching client row, and the total keeps adding across rows.
            foreach (var _clientes in con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite).ToList())
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                // Matches orders of this client imported as CONFIRMADO that have status PEPINO,
                // using like without wildcards, so it compares whole values.
                foreach (var pedidopepino in con.consqlite.Query<Conexao.pedido>("select * from pedido where idcliente = ? and origem_ao_importar like 'CONFIRMADO' and status like 'PEPINO'", idclientesqlite).ToList())
                {
                    valortotalpepinosataulizado = valortotalpepinosataulizado + pedidopepino.totalpepino;
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.contas_receber>();
                // Receivables are matched by the client's firebird id, not by the local id used
                // just above.
                var contas_Receber = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_cliente_firebird = " + _clientes.idclientefirebird).ToList();
                valor = 0;
                foreach (var item in contas_Receber)
                {
                    try
                    {
                        // The outstanding balance is the amount minus the amount paid. For
                        // example, 100.00 with 60.00 paid leaves 40.00.
                        valor = (item.valor - item.valor_quitado);

                    }
                    catch
                    {
                        valor = 0;
                    }

                    // Balances of 0.05 or less are treated as settled. For example, 100.00 with
                    // 99.97 paid leaves 0.03, which is not counted.
                    if (valor > 0.05)
                    {
                        valortotalpepinosataulizado = valortotalpepinosataulizado + valor;
                    }

                }
            }



        }

        /// <summary>
        /// Chooses the commission percentage for the given sale value. The client's own percentage
        /// comes first; if that is zero or less, the praça tiers are used; and if all three praça
        /// rates are zero, the tiers from config_comissao. The result goes into
        /// porcentagemcomissao.
        /// </summary>
        private void calculaporcentagemcomissaocliente(Double valordavenda)
        {
            // Starts at zero, so if the order or client isn't found the rate is 0.
            porcentagemcomissao = 0;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();

            // The order row is read only to reach its client id.
            foreach (var Table in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedidoimprimir).ToList())
            {


                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                // The client id is put straight into the SQL text.
                foreach (var pedidoitem in con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + Table.idcliente).ToList())
                {

                    //Procurar exceção cliente
                    try
                    {


                        // A positive per-client percentage is final and skips all the tier tables.
                        porcentagemcomissao = pedidoitem.porcent_comissao;
                    }
                    catch
                    {
                        porcentagemcomissao = 0;
                    }

                    // Zero or a negative value falls through to the tier rules.
                    if (porcentagemcomissao <= 0)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.praca>();
                        // Every praça row is checked in turn, so when there are several, the last
                        // one sets the rate.
                        foreach (var pracadopedido in con.consqlite.Query<Conexao.praca>("select * from praca").ToList())
                        {
                            Double porcentagemdolimitepracao1;
                            Double porcentagemdolimitepracao2;
                            Double porcentagemdolimitepracao3;

                            try
                            {
                                porcentagemdolimitepracao1 = pracadopedido.porcentagem_comissao01;
                            }
                            catch
                            {
                                porcentagemdolimitepracao1 = 0;
                            }
                            try
                            {
                                porcentagemdolimitepracao2 = pracadopedido.porcentagem_comissao02;
                            }
                            catch
                            {
                                porcentagemdolimitepracao2 = 0;
                            }
                            try
                            {
                                porcentagemdolimitepracao3 = pracadopedido.porcentagem_comissao03;
                            }
                            catch
                            {
                                porcentagemdolimitepracao3 = 0;
                            }

                            // At least one of the three praça rates must be positive for the praça
                            // tiers to apply; otherwise config_comissao is used.
                            if ((porcentagemdolimitepracao1 + porcentagemdolimitepracao2 + porcentagemdolimitepracao3) > 0)
                            {

                                // The first tier covers values up to valor_comissao01. For
                                // example, with 500 and 1000 as limits and rates 10, 15 and 20, a
                                // sale of 800 gets 15 percent and one of 1200 gets 20 percent.
                                if (valordavenda <= pracadopedido.valor_comissao01)
                                {
                                    porcentagemcomissao = porcentagemdolimitepracao1;
                                }
                                else
                                {
                                    // The middle tier's upper limit is valor_comissao03;
                                    // valor_comissao02 is not read here.
                                    if (valordavenda <= pracadopedido.valor_comissao03)
                                    {
                                        porcentagemcomissao = porcentagemdolimitepracao2;
                                    }
                                    else
                                    {
                                        porcentagemcomissao = porcentagemdolimitepracao3;
                                    }
                                }


                            }
                            else
                            {
                                // This fallback runs inside the praça loop, once for each praça
                                // row whose three rates are all zero.
                                con.AbrirConSqLite();
                                con.consqlite.CreateTable<Conexao.config_comissao>();


                                // Each config row overwrites the rate, so the last row decides.
                                foreach (var _comissao in con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao").ToList())
                                {


                                    // The config tiers use ValorComissao02 as the first limit and
                                    // ValorComissao03 as the second. For example, with limits 300
                                    // and 700, a sale of 300 gets porcentagem01 and one of 701
                                    // gets porcentagem03.
                                    if (valordavenda <= _comissao.ValorComissao02)
                                    {
                                        porcentagemcomissao = _comissao.porcentagem01;
                                    }
                                    else
                                    {
                                        if (valordavenda <= _comissao.ValorComissao03)
                                        {
                                            porcentagemcomissao = _comissao.porcentagem02;
                                        }
                                        else
                                        {
                                            porcentagemcomissao = _comissao.porcentagem03;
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
