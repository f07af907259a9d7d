/*
 * Lets the user choose how many copies of a personalised kit to use, then writes the result to the
 * local SQLite database at classeconexao.bancosqlite. The constructor works out the mode from its
 * arguments and caches three settings from config_sistema. Confirming starts a one-shot timer. In
 * one mode it creates a new order whose number comes from the controle table and fills it from the
 * kit items (Confirma, then cadastraitenspedidonovo). In the other it adds the kit items to the
 * order passed in, merging rows that share a grade (AddKitPersonalNoPedidoNovo, then
 * AddItemKitPersonalNoPedido). Fields such as quantidadekit, numeronovopedido, numeronovoitem and
 * the two load numbers carry state between these methods, so each must be set before the method
 * that reads it runs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelecionaQuantDeKits : ContentPage
	{
        /// <summary>
        /// Number of kits chosen on screen. It starts at 1 and the buttons never take it below 1.
        /// Every kit item's quant_por_kit is multiplied by it.
        /// </summary>
        private int quantidadekit;

        /// <summary>
        /// Order number in use. Confirma takes it from the PEDIDO counter, and
        /// AddKitPersonalNoPedidoNovo parses it from codpedaddkitpersonal.
        /// marcakitpersonalizadocomoutilizado writes it into the history row, so it must be set
        /// before that method is called.
        /// </summary>
        private int numeronovopedido;
        /// <summary>
        /// Last item number taken from the ITEM_PEDIDO counter row. It is overwritten each time an
        /// item number is generated.
        /// </summary>
        private int numeronovoitem;

        /// <summary>
        /// Id of the kit_personalizados row passed to the constructor. It is bound as a query
        /// parameter in both confirmation paths.
        /// </summary>
        private string codkitselecionado;
        /// <summary>
        /// Either "ITEM" or "NOME", copied from config_sistema. Only "ITEM" makes
        /// cadastraitenspedidonovo sort the kit items by Id_item_firebird in descending order.
        /// </summary>
        private string OrdemItensNoPedido;
        /// <summary>
        /// The kit's Id_kit_firebird value as text. It is the key used to read
        /// itens_kit_personalizado.
        /// </summary>
        private string idkitfirebirdcadastrado;

        /// <summary>
        /// Parsed client id. It is 0 when parsing fails and stays 0 in add-to-order mode. In
        /// Confirma, 0 sends the user to ConsultaClientes instead of the confirmation page.
        /// </summary>
        private int codclienteselecionado;

        /// <summary>
        /// Client name read in Confirma and passed to TabConfirmaPedido.
        /// </summary>
        private string nomecliente;
        /// <summary>
        /// "SIM" unless config_sistema holds "NAO". Only "SIM" triggers a GPS capture after a new
        /// order is created.
        /// </summary>
        private string SalvaLocalizacaoCliente;
        /// <summary>
        /// Unit price used by cadastraitenspedidonovo. It is reset to 0 for each item.
        /// AddItemKitPersonalNoPedido declares a local of the same name that hides this field.
        /// </summary>
        private double valorunitprodcarga = 0;
        /// <summary>
        /// Barcode read from gradeproduto in AddItemKitPersonalNoPedido and written to the new
        /// item's codbarrasgrade.
        /// </summary>
        private string codbarras;
        private string descprod;

        /// <summary>
        /// Id_firebird of the last 'DIGITADO' load read. It is the first place
        /// cadastraitenspedidonovo looks for a unit price.
        /// </summary>
        private string numerocarganova;
        /// <summary>
        /// Id_firebird of the last 'CONFIRMADO' load read. It is the second place a unit price is
        /// looked for.
        /// </summary>
        private string numerocargacobranca;

        /// <summary>
        /// Order id passed to the constructor. In add-to-order mode it is the order that receives
        /// the items.
        /// </summary>
        private string codpedaddkitpersonal;
        /// <summary>
        /// "SIM" when the client argument is the marker "ADDKITPEDIDO". This selects
        /// AddKitPersonalNoPedidoNovo instead of Confirma.
        /// </summary>
        private string ParaAddKitPedNovo;

        /// <summary>
        /// "SIM" lets cadastraitenspedidonovo insert kit items whose quant_por_kit is zero. Any
        /// other value requires a positive quantity.
        /// </summary>
        private string AceitaItemNovoKitVazio;

        /// <summary>
        /// Coordinates filled by GetCurrentLocation. A pair of 0 and 0 is read as "no fix".
        /// </summary>
        private double Lat = 0;
        private double Lot = 0;

        /// <summary>
        /// Recreated for every location request, and its token is passed to
        /// Geolocation.GetLocationAsync.
        /// </summary>
        CancellationTokenSource cts;


        /// <summary>
        /// Supplies the database path bancosqlite and the RegistraHistorico logging call used
        /// throughout.
        /// </summary>
        Conexao classeconexao = new Conexao();

        /// <summary>
        /// idclienteselecionado is either a numeric client id or the marker "ADDKITPEDIDO". For
        /// example, "57" gives client 57 in new-order mode, while "abc" gives client 0 in new-order
        /// mode.
        /// </summary>
        public SelecionaQuantDeKits (string idkitselecionado, string idclienteselecionado, string idpedidoaddkit)
		{
			InitializeComponent ();

            if(idclienteselecionado == "ADDKITPEDIDO")
            {
                ParaAddKitPedNovo = "SIM";
            }
            else
            {
                ParaAddKitPedNovo = "NAO";
                try
                {
                    codclienteselecionado = Convert.ToInt32(idclienteselecionado);
                }
                catch
                {
                    codclienteselecionado = 0;
                }
            }

            quantidadekit = 1;
            codkitselecionado = idkitselecionado;
            codpedaddkitpersonal = idpedidoaddkit;
            SalvaLocalizacaoCliente = "SIM";

            // If config_sistema has several rows, the last row decides each setting. If it has
            // none, OrdemItensNoPedido and AceitaItemNovoKitVazio stay null, which behaves like
            // "NOME" and "NAO", and SalvaLocalizacaoCliente keeps its default "SIM".
            using (SQLite.SQLiteConnection classeconexao2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                // sqlite-net's CreateTable makes sure the table exists before it is queried. The
                // same call is repeated before each table access in this page.
                classeconexao2.CreateTable<Conexao.config_sistema>();

                var listadocumentos = classeconexao2.Query<Conexao.config_sistema>("select OrdemItensNoPedido, AceitaItemKitComZero, SalvarLocalizacaoCliente from config_sistema");

                foreach (var cados in listadocumentos.ToList())
                {
                    if (cados.OrdemItensNoPedido == "ITEM")
                    {
                        OrdemItensNoPedido = "ITEM";
                    }
                    else
                    {
                        OrdemItensNoPedido = "NOME";
                    }

                    if (cados.AceitaItemKitComZero == "SIM")
                    {
                        AceitaItemNovoKitVazio = "SIM";
                    }
                    else
                    {
                        AceitaItemNovoKitVazio = "NAO";
                    }

                    if (cados.SalvarLocalizacaoCliente == "NAO")
                    {
                        SalvaLocalizacaoCliente = "NAO";
                    }
                    else
                    {
                        SalvaLocalizacaoCliente = "SIM";
                    }
                }
                classeconexao2.Dispose();
            }
        }

        /// <summary>
        /// No upper limit. The text field is rewritten so it always shows the counter.
        /// </summary>
        void AddQuantidade(object sender, System.EventArgs args)
        {
            quantidadekit++;
            EditQuantidade.Text = quantidadekit.ToString();
        }

        /// <summary>
        /// The value never drops below 1: at 1 the tap does nothing, and at 3 it goes to 2.
        /// </summary>
        void RetiraQuantidade(object sender, System.EventArgs args)
        {
            if (quantidadekit < 2)
            {
                //faz nada
            }
            else
            {
                quantidadekit--;
                EditQuantidade.Text = quantidadekit.ToString();
            }
        }

        /// <summary>
        /// Subtracts the kits used from quant_kit_na_carga and records one usage history row with
        /// the order number.
        /// </summary>
        void marcakitpersonalizadocomoutilizado(Int32 idkit)
        {
            using (SQLite.SQLiteConnection classeconexao4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                double quantkitretirar = 0;
                //atualização da quantidade de kits enviados na carga para que a quantidade seja marcada
                //como utilizada
                classeconexao4.CreateTable<Conexao.kit_personalizados>();
                // The row is read by primary key, which is the kit's local Id.
                var atualizardadoscarga = classeconexao4.Get<Conexao.kit_personalizados>(idkit);

                try
                {
                    // There is no lower bound. With 3 kits in the load and 5 chosen, the stored
                    // value becomes -2. Confirma only reaches this after the user agrees to exceed
                    // the load.
                    quantkitretirar = atualizardadoscarga.quant_kit_na_carga - quantidadekit;
                }
                catch
                {
                    quantkitretirar = 0;
                }

                atualizardadoscarga.quant_kit_na_carga = quantkitretirar;
                classeconexao4.Update(atualizardadoscarga);
            }

            using (SQLite.SQLiteConnection classeconexao5 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                //insere dados na tabela de histórico de utilização de kits
                classeconexao5.CreateTable<Conexao.HistKitUtilizados>();
                // The history row ties the kit to numeronovopedido and to the chosen quantity, so
                // the caller must set the order number first.
                Conexao.HistKitUtilizados dadoshistkit = new Conexao.HistKitUtilizados();
                dadoshistkit.IdKit = idkit;
                dadoshistkit.IdPedido = numeronovopedido;
                dadoshistkit.quantidade = quantidadekit;
                //fecha processo de inserir dados na tabela HistKitUtilizados

                classeconexao5.Insert(dadoshistkit);
            }
        }

        /// <summary>
        /// Leaves the page without writing anything.
        /// </summary>
        async void clickbotaovoltar(object sender, System.EventArgs args)
        {
            await Navigation.PopAsync();
        }


        /// <summary>
        /// The kit row is read by its local Id. For each load whose Id_firebird equals the kit's
        /// Id_carga, it generates an order number, checks the quantity against the load, writes the
        /// order header and items, and navigates. If no matching load exists, nothing is written.
        /// </summary>
        async void Confirma()
        {
            classeconexao.RegistraHistorico("ConfirmarNovoPedido tela SelecionaQuantKitPersonalizado id "+ codkitselecionado);

            using (SQLite.SQLiteConnection classeconexao2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                classeconexao2.CreateTable<Conexao.kit_personalizados>();
                var listadocumentos = classeconexao2.Query<Conexao.kit_personalizados>("select * from kit_personalizados where Id = ?", codkitselecionado);

                foreach (var cados in listadocumentos.ToList())
                {
                    idkitfirebirdcadastrado = cados.Id_kit_firebird.ToString();

                    using (SQLite.SQLiteConnection classeconexao3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                    {
                        classeconexao3.CreateTable<Conexao.carga>();
                        var listadadoscargacoot = classeconexao3.Query<Conexao.carga>("select * from carga where Id_firebird = ?", cados.Id_carga);

                        foreach (var cadoscargacoot in listadadoscargacoot.ToList())
                        {
                            // Records whether a PEDIDO counter row was found. If not, one is
                            // created below.
                            string vardadosgerados = "NAO";
                            using (SQLite.SQLiteConnection classeconexao4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                            {
                                //gera numero de novo pedido
                                classeconexao4.CreateTable<Conexao.controle>();
                                // Every PEDIDO row is advanced. For example, Valor 2000000005
                                // gives order 2000000006, which is written back before the order
                                // itself is inserted.
                                var listacad = classeconexao4.Query<Conexao.controle>("select * from controle where campo = 'PEDIDO'");

                                foreach (var cadoscontrole in listacad.ToList())
                                {
                                    vardadosgerados = "SIM";
                                    numeronovopedido = cadoscontrole.Valor + 1;

                                    using (SQLite.SQLiteConnection classeconexao5 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                                    {
                                        //atualiza dados
                                        classeconexao5.CreateTable<Conexao.controle>();
                                        var atualizardadoscontrole = classeconexao5.Get<Conexao.controle>(cadoscontrole.Id);
                                        atualizardadoscontrole.Valor = numeronovopedido;
                                        classeconexao5.Update(atualizardadoscontrole);
                                    }
                                }
                                classeconexao4.Close();
                            }
                            //fecha processo de recuperar sequencia de novo pedido

                            if (vardadosgerados == "NAO")
                            {
                                // The first order ever gets 2000000001, and the counter starts at
                                // that value, so the next order is 2000000002.
                                using (SQLite.SQLiteConnection classeconexao6 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                                {
                                    //insere registro de ID de pedido caso não tenha registro ainda, força início em
                                    //2000000001
                                    classeconexao6.CreateTable<Conexao.controle>();
                                    Conexao.controle dadosconfigpedido = new Conexao.controle();
                                    dadosconfigpedido.Campo = "PEDIDO";
                                    dadosconfigpedido.Valor = 2000000001;
                                    classeconexao6.Insert(dadosconfigpedido);
                                    numeronovopedido = 2000000001;
                                }
                            }

                            string varSeUtilizaKit = "SIM";
                            // Asks only when the chosen quantity exceeds the kits left in the
                            // load. If the user answers "Não", nothing more is written for this
                            // load and no navigation happens.
                            if (cados.quant_kit_na_carga < quantidadekit)
                            {
                                varSeUtilizaKit = "NAO";
                                var answer = await DisplayAlert("Atenção", "Quantidade Superior A De Kits Enviados. Deseja Continuar", "Sim", "Não");

                                // DisplayAlert returns a bool, so its text form is "True" when the
                                // user taps "Sim".
                                if (answer.ToString() == "True")
                                {
                                    classeconexao.RegistraHistorico("Click em SIM para msg de quant kit ultrapassada");
                                    varSeUtilizaKit = "SIM";
                                }
                                else
                                {
                                    varSeUtilizaKit = "NAO";
                                }
                            }

                            if (varSeUtilizaKit == "SIM")
                            {
                                // Only kits flagged utilizacao_unica are deducted from the load
                                // and recorded in the history. numeronovopedido is already set at
                                // this point.
                                if (cados.utilizacao_unica == "SIM")
                                {
                                    marcakitpersonalizadocomoutilizado(cados.Id);
                                }


                                //insere pedido
                                using (SQLite.SQLiteConnection classeconexao7 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                                {
                                    //insere pedido
                                    classeconexao7.CreateTable<Conexao.pedido>();
                                    // The order header starts with all totals at zero and status
                                    // "DIGITADO". Its items are added by the next call under the
                                    // same number.
                                    Conexao.pedido dadosconfigpedido = new Conexao.pedido();
                                    dadosconfigpedido.idpedidofirebird = numeronovopedido;
                                    dadosconfigpedido.idcarga = cadoscargacoot.Id_firebird;
                                    dadosconfigpedido.idcliente = codclienteselecionado;
                                    dadosconfigpedido.idvendedor = cadoscargacoot.Id_vendedor;
                                    dadosconfigpedido.status = "DIGITADO";
                                    dadosconfigpedido.origem_ao_importar = "DIGITADO";
                                    dadosconfigpedido.totalvenda = 0;
                                    dadosconfigpedido.totaldevolucao = 0;
                                    dadosconfigpedido.totalpepino = 0;
                                    dadosconfigpedido.totalbrinde = 0;
                                    dadosconfigpedido.nuvematualizada = "NAO";

                                    classeconexao7.Insert(dadosconfigpedido);
                                }
                                //fim novo pedido

                                //inseri itens do kit firebird no pedido
                                cadastraitenspedidonovo(idkitfirebirdcadastrado, numeronovopedido.ToString());


                                // A known client goes straight to the confirmation page. With
                                // client 0, the user is sent to ConsultaClientes carrying the new
                                // order number.
                                if (codclienteselecionado > 0)
                                {
                                    //atualiza lat lot se codcli maior que zero
                                    try
                                    {
                                        if (SalvaLocalizacaoCliente == "SIM")
                                        {
                                            // The call is not awaited. Navigation below continues
                                            // while the location request runs for up to 10
                                            // seconds, and that method reports its own failures
                                            // with an alert.
                                            SalvaLocalizacaoClientePorGps(codclienteselecionado);
                                        }
                                    }
                                    catch
                                    {
                                        //faz nada
                                    }

                                    //fim atualiza lat lot se codcli maior que zero

                                    using (SQLite.SQLiteConnection classeconexao20 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                                    {
                                        classeconexao20.CreateTable<Conexao.clientes>();
                                        // For the client row found, this page is removed from the
                                        // stack before TabConfirmaPedido is pushed, so going back
                                        // from that page skips this one.
                                        var listadadoscliente = classeconexao20.Query<Conexao.clientes>("select * from clientes where id = ?", codclienteselecionado);

                                        foreach (var cadoscliente in listadadoscliente.ToList())
                                        {
                                            nomecliente = cadoscliente.nome;

                                            Navigation.RemovePage(this);
                                            await Navigation.PushAsync(new TabConfirmaPedido(numeronovopedido.ToString(), nomecliente, "0"));
                                        }
                                    }

                                    //remove carregando
                                    gif_aguarde.IsRunning = false;
                                    gif_aguarde.IsVisible = false;
                                }
                                else
                                {
                                    // This page stays on the stack here, unlike the known-client
                                    // branch.
                                    await Navigation.PushAsync(new ConsultaClientes(numeronovopedido.ToString()));

                                    //remove carregando
                                    gif_aguarde.IsRunning = false;
                                    gif_aguarde.IsVisible = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a medium-accuracy fix with a 10-second timeout. Lat and Lot change only when a
        /// location is returned. A null result or any exception, such as a timeout or denied
        /// permission, leaves them as they were.
        /// </summary>
        async Task GetCurrentLocation()
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                cts = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, cts.Token);

                if (location != null)
                {
                    Lat = location.Latitude;
                    Lot = location.Longitude;
                }
            }
            catch
            {
                //faz nada
            }
        }
        /// <summary>
        /// Lat and Lot are zeroed first, so a pair of 0 and 0 after the await means no fix arrived.
        /// In that case the client row is not touched.
        /// </summary>
        private async void SalvaLocalizacaoClientePorGps(int codcliusar)
        {
            try
            {
                Lat = 0;
                Lot = 0;
                await GetCurrentLocation();

                if (Lat == 0 && Lot == 0)
                {
                    return;
                }

                // The decimal comma is replaced so the coordinates are stored with a dot whatever
                // the device culture. If no fix arrives within the 10-second timeout, the stored
                // coordinates are kept.
                string LatitudeEnd = Lat.ToString().Replace(",", ".");
                string LongitudeEnd = Lot.ToString().Replace(",", ".");


                using (SQLite.SQLiteConnection classeconexao20 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    classeconexao20.CreateTable<Conexao.clientes>();
                    // Reads the client row by primary key and overwrites only its two coordinate
                    // texts.
                    var atualizardadoscliente = classeconexao20.Get<Conexao.clientes>(codcliusar);
                    atualizardadoscliente.LatitudeEnd = LatitudeEnd;
                    atualizardadoscliente.LongitudeEnd = LongitudeEnd;

                    classeconexao20.Update(atualizardadoscliente);
                }
            }
            catch(Exception ex)
            {
                // Any failure here, including a failed row lookup or update, shows an alert with
                // the exception message.
                await DisplayAlert("Atenção!", "Falha No GPS." + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Adds one kit item to the existing order codpedaddkitpersonal. If the order already has a
        /// row with the same grade, the quantity is added to that row. Otherwise a new row is
        /// inserted, priced from the loads or from the product table.
        /// </summary>
        void AddItemKitPersonalNoPedido(string CodProd, string CodGrade, double quantnokit)
        {
            string varnovoitem = "NAO";
            using (SQLite.SQLiteConnection classeconexao13 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                //gera novo número de item
                classeconexao13.CreateTable<Conexao.controle>();
                // Shares the ITEM_PEDIDO counter with cadastraitenspedidonovo. When no row exists,
                // this path seeds 9999999 and the other seeds 888, so whichever runs first sets
                // the starting point.
                var listacad = classeconexao13.Query<Conexao.controle>("select Id, Valor from controle where campo = 'ITEM_PEDIDO'");

                foreach (var cadoscontrole in listacad.ToList())
                {
                    varnovoitem = "SIM";
                    // For example, Valor 1200 gives item number 1201, and 1201 is saved back as
                    // the new counter value.
                    numeronovoitem = cadoscontrole.Valor + 1;
                    classeconexao13.CreateTable<Conexao.controle>();
                    var diminuinumeroitem = classeconexao13.Get<Conexao.controle>(cadoscontrole.Id);
                    diminuinumeroitem.Valor = numeronovoitem;
                    classeconexao13.Update(diminuinumeroitem);
                }
                if (varnovoitem == "NAO")
                {
                    classeconexao13.CreateTable<Conexao.controle>();
                    Conexao.controle dadosconfigpedido = new Conexao.controle();
                    dadosconfigpedido.Campo = "ITEM_PEDIDO";
                    dadosconfigpedido.Valor = 9999999;
                    classeconexao13.Insert(dadosconfigpedido);
                    numeronovoitem = 9999999;
                }
                //fecha busca id do item

                //busca valor da carga no item
                double valorunitprodcarga = 0;
                string valorencontrado = "NAO";
                classeconexao13.CreateTable<Conexao.itens_carga>();
                // Searches all loads for this product and grade. Rows are sorted by
                // id_carga_firebird, so the price from the highest load id wins. If there is no
                // load row, the price falls back to produto.preco.
                var listadocumentos2 = classeconexao13.Query<Conexao.itens_carga>("select valor_unit, id_carga_firebird, Id_produto, Id_grade from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", CodProd, CodGrade);
                foreach (var cados2 in listadocumentos2.ToList())
                {
                    valorencontrado = "SIM";
                    double valorinobj = cados2.valor_unit;
                    valorunitprodcarga = valorinobj;
                }
                if (valorencontrado == "NAO")
                {
                    classeconexao13.CreateTable<Conexao.produto>();
                    var listadocumentos5 = classeconexao13.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", CodProd);
                    foreach (var cados5 in listadocumentos5.ToList())
                    {
                        valorencontrado = "SIM";
                        double valorinobj = cados5.preco;
                        valorunitprodcarga = valorinobj;
                    }
                }
                classeconexao13.CreateTable<Conexao.itenspedido>();
                // Looks for an existing row of the same grade in the target order. If several
                // match, the one read last is updated.
                var listadocumentos3 = classeconexao13.Query<Conexao.itenspedido>("select * from itenspedido where idgrade = ? and idpedido = ?", CodGrade, codpedaddkitpersonal);
                string varSeProcura = "NAO";
                int iditemencontrado = 0;
                foreach (var cados3 in listadocumentos3.ToList())
                {
                    varSeProcura = "SIM";
                    iditemencontrado = cados3.Id;
                }

                // For example, an existing row with quantidade 4 and quantconferida 4 that
                // receives 6 more ends with 10 in both fields. The row keeps its own
                // iditemfirebird.
                if (varSeProcura == "SIM")
                {
                    classeconexao13.CreateTable<Conexao.itenspedido>();
                    var atualizardadositem = classeconexao13.Get<Conexao.itenspedido>(iditemencontrado);
                    atualizardadositem.quantidade = atualizardadositem.quantidade + quantnokit;
                    atualizardadositem.quantconferida = atualizardadositem.quantconferida + quantnokit;

                    classeconexao13.Update(atualizardadositem);
                }
                else
                {
                    // "VAZIO" remains as the description when no produto row matches.
                    string VarDescProd = "VAZIO";
                    classeconexao13.CreateTable<Conexao.gradeproduto>();
                    var listadocumentcodbarras = classeconexao13.Query<Conexao.gradeproduto>("select codbarras from gradeproduto where idgradefirebird = ?", CodGrade);
                    foreach (var cadocodbarras in listadocumentcodbarras.ToList())
                    {
                        codbarras = cadocodbarras.codbarras.ToString();
                    }

                    classeconexao13.CreateTable<Conexao.produto>();
                    var listadocumentcodbarrasnovo = classeconexao13.Query<Conexao.produto>("select descricao from produto where idprodutofirebird = ?", CodProd);
                    foreach (var cadocodbarrasnovo in listadocumentcodbarrasnovo.ToList())
                    {
                        VarDescProd = cadocodbarrasnovo.descricao;
                    }

                    classeconexao13.CreateTable<Conexao.itenspedido>();
                    Conexao.itenspedido inseriritemcarga = new Conexao.itenspedido();
                    inseriritemcarga.iditemfirebird = numeronovoitem;
                    // Convert.ToInt32 throws FormatException when any of these ids is not numeric.
                    inseriritemcarga.idproduto = Convert.ToInt32(CodProd);
                    inseriritemcarga.idpedido = Convert.ToInt32(codpedaddkitpersonal);
                    inseriritemcarga.quantidade = quantnokit;
                    inseriritemcarga.idgrade = Convert.ToInt32(CodGrade);
                    inseriritemcarga.valorunit = valorunitprodcarga;
                    // This path stamps the item with the current time. cadastraitenspedidonovo
                    // does not set data.
                    inseriritemcarga.data = DateTime.Now;
                    inseriritemcarga.quantdevolvida = 0;
                    inseriritemcarga.quantconferida = quantnokit;
                    inseriritemcarga.quantvendida = 0;
                    inseriritemcarga.quantalterada = 0;
                    inseriritemcarga.quantbrinde = 0;
                    // Set to "SIM" here, while cadastraitenspedidonovo sets "NAO" for items of a
                    // newly created order.
                    inseriritemcarga.novoremarcacao = "SIM";
                    inseriritemcarga.descricaoproduto = VarDescProd;
                    inseriritemcarga.codbarrasgrade = codbarras;
                    inseriritemcarga.prioridadelista = 2;
                    classeconexao13.Insert(inseriritemcarga);
                }
                ///fecha inserção de itens no pedido

                //remove carregando
                gif_aguarde.IsRunning = false;
                gif_aguarde.IsVisible = false;
                BindingContext = null;
                classeconexao13.Dispose();
            }
        }

        /// <summary>
        /// Adds the selected kit to an existing order. Unlike Confirma, it does not compare the
        /// chosen quantity with quant_kit_na_carga and it creates no order number.
        /// </summary>
        async void AddKitPersonalNoPedidoNovo()
        {
            // Set first so the history row written by marcakitpersonalizadocomoutilizado refers to
            // the order being extended.
            numeronovopedido = Convert.ToInt32(codpedaddkitpersonal);
            using (SQLite.SQLiteConnection classeconexao2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                classeconexao2.CreateTable<Conexao.kit_personalizados>();
                var listadocumentos = classeconexao2.Query<Conexao.kit_personalizados>("select * from kit_personalizados where Id = ?", codkitselecionado);

                foreach (var cados in listadocumentos.ToList())
                {
                    idkitfirebirdcadastrado = cados.Id_kit_firebird.ToString();

                    if (cados.utilizacao_unica == "SIM")
                    {
                        marcakitpersonalizadocomoutilizado(cados.Id);
                    }
                }
            }

            using (SQLite.SQLiteConnection classeconexao3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                classeconexao3.CreateTable<Conexao.itens_kit_personalizado>();
                // Loads every item of the kit and scales it by the kit count. For example,
                // quant_por_kit 2.5 with 4 kits adds 10. There is no filter on zero quantities
                // here, unlike in cadastraitenspedidonovo.
                var listadocumentos2 = classeconexao3.Query<Conexao.itens_kit_personalizado>("select * from itens_kit_personalizado where Id_kit_firebird = ?", idkitfirebirdcadastrado.ToString());

                foreach (var cados2 in listadocumentos2.ToList())
                {
                    double quantF = (cados2.quant_por_kit * quantidadekit);
                    AddItemKitPersonalNoPedido(cados2.Id_produto.ToString(), cados2.Id_grade.ToString(), quantF);
                }
            }
            // This page is removed before TabConfirmaPedido is opened, with the existing order id
            // and an empty client name.
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new TabConfirmaPedido(codpedaddkitpersonal, "", "0"));
        }

        /// <summary>
        /// The button stays disabled, so one tap produces one run. The timer fires after one
        /// second, and its callback returns false, so the work is scheduled only once.
        /// </summary>
        void ConfirmarNovoPedido(object sender, System.EventArgs args)
        {
            BotaoConfirmar.IsEnabled = false;
            //coloca carregando
            gif_aguarde.IsRunning = true;
            gif_aguarde.IsVisible = true;

            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // The database work and navigation run on the main thread because they touch the
                // page and the Navigation stack.
                Device.BeginInvokeOnMainThread(() => {
                    //inicio codigo feito no timer

                    if (ParaAddKitPedNovo == "SIM")
                    {
                        AddKitPersonalNoPedidoNovo();
                    }
                    else
                    {
                        Confirma();
                    }

                    //fim codigo feito no timer                    
                });
                return false; // runs again, or false to stop
            });
        }

        /// <summary>
        /// Writes one order item for each accepted kit item into order numeropedido. The unit price
        /// is taken from the 'DIGITADO' load first, then from the 'CONFIRMADO' load, then from
        /// produto.preco. If none of these has a price, it is 0.
        /// </summary>
        void cadastraitenspedidonovo(string idkitselecionado, string numeropedido)
        {
            using (SQLite.SQLiteConnection classeconexao2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                //seleciona carga digitado
                classeconexao2.CreateTable<Conexao.carga>();
                // If several loads have this status, the last one read is used. If none does,
                // numerocarganova keeps its earlier value, which starts as null and matches no
                // item rows.
                var listadocumentos = classeconexao2.Query<Conexao.carga>("select * from carga where Status = 'DIGITADO'");

                foreach (var cados in listadocumentos.ToList())
                {
                    numerocarganova = cados.Id_firebird.ToString();
                }
            }

            using (SQLite.SQLiteConnection classeconexao3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                //seleciona carga confirmada uma vez que caso o produto do kit não esteja na carga do digitado o mesmo será procurado na carga de cobrança
                classeconexao3.CreateTable<Conexao.carga>();
                var listadocumentos2 = classeconexao3.Query<Conexao.carga>("select * from carga where Status = 'CONFIRMADO'");

                foreach (var cados2 in listadocumentos2.ToList())
                {
                    numerocargacobranca = cados2.Id_firebird.ToString();

                }
            }

            using (SQLite.SQLiteConnection classeconexao4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                //seleciona itens de kit personalizado
                string seleciona = "";
                // With "NOME", the query has no ORDER BY, so SQLite returns rows in an unspecified
                // order.
                if (OrdemItensNoPedido == "ITEM")
                {
                    seleciona = "select * from itens_kit_personalizado where Id_kit_firebird = ? order by Id_item_firebird desc";
                }
                else
                {
                    seleciona = "select * from itens_kit_personalizado where Id_kit_firebird = ?";
                }

                classeconexao4.CreateTable<Conexao.itens_kit_personalizado>();
                var listadocumentos3 = classeconexao4.Query<Conexao.itens_kit_personalizado>(seleciona, idkitselecionado);




                foreach (var cados3 in listadocumentos3.ToList())
                {
                    string varaprovar = "NAO";
                    // With "SIM", zero and positive quantities pass and negatives are dropped.
                    // Otherwise only positive quantities pass. For example, quant_por_kit 0 gives
                    // an item of quantity 0 under "SIM" and is skipped under "NAO".
                    if (AceitaItemNovoKitVazio == "SIM")
                    {
                        if (cados3.quant_por_kit >= 0)
                        {
                            varaprovar = "SIM";
                        }
                    }
                    else
                    {
                        if (cados3.quant_por_kit > 0)
                        {
                            varaprovar = "SIM";
                        }
                    }

                    if (varaprovar == "SIM")
                    {
                        //verifica se tem o número de item no controle
                        string varnovoitem = "NAO";
                        using (SQLite.SQLiteConnection classeconexao13 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            //gera novo número de item
                            classeconexao13.CreateTable<Conexao.controle>();
                            // Takes the next item number the same way AddItemKitPersonalNoPedido
                            // does. Here, a missing counter row is seeded with 888, and 888 is
                            // used for this item.
                            var listacad = classeconexao13.Query<Conexao.controle>("select * from controle where campo = 'ITEM_PEDIDO'");

                            foreach (var cadoscontrole in listacad.ToList())
                            {
                                varnovoitem = "SIM";
                                numeronovoitem = cadoscontrole.Valor + 1;
                                classeconexao13.CreateTable<Conexao.controle>();
                                var diminuinumeroitem = classeconexao13.Get<Conexao.controle>(cadoscontrole.Id);
                                diminuinumeroitem.Valor = numeronovoitem;
                                classeconexao13.Update(diminuinumeroitem);
                            }
                            if (varnovoitem == "NAO")
                            {
                                classeconexao13.CreateTable<Conexao.controle>();
                                Conexao.controle dadosconfigpedido = new Conexao.controle();
                                dadosconfigpedido.Campo = "ITEM_PEDIDO";
                                dadosconfigpedido.Valor = 888;
                                classeconexao13.Insert(dadosconfigpedido);
                                numeronovoitem = 888;
                            }
                        }
                        //fecha busca id do item

                        //busca valor da carga no item
                        string valorencontrado = "NAO";
                        valorunitprodcarga = 0;
                        using (SQLite.SQLiteConnection classeconexao12 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            classeconexao12.CreateTable<Conexao.itens_carga>();
                            // First price source: this product and grade in the 'DIGITADO' load.
                            var listadocumentos4 = classeconexao12.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? and id_carga_firebird = ?", cados3.Id_produto, cados3.Id_grade, numerocarganova);

                            foreach (var cados4 in listadocumentos4.ToList())
                            {
                                valorencontrado = "SIM";
                                // valorunitprodcarga is a field and is reset per item. An item
                                // with no price anywhere gets 0.
                                valorunitprodcarga = cados4.valor_unit;
                            }
                        }

                        if (valorencontrado == "NAO")
                        {
                            using (SQLite.SQLiteConnection classeconexao11 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                            {
                                //procura produto da carga de cobrança caso o mesmo não tenha sido encontrado no digitado
                                classeconexao11.CreateTable<Conexao.itens_carga>();
                                var listadocumentos3Confirmado = classeconexao11.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? and id_carga_firebird = ?", cados3.Id_produto, cados3.Id_grade, numerocargacobranca);

                                foreach (var cados5 in listadocumentos3Confirmado.ToList())
                                {
                                    valorencontrado = "SIM";
                                    valorunitprodcarga = cados5.valor_unit;
                                }

                            }

                        }
                        if (valorencontrado == "NAO")
                        {
                            using (SQLite.SQLiteConnection classeconexao15 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                            {
                                //Pega o valor da tabela de produtos caso o mesmo não seja encontrado na tabela de carga
                                classeconexao15.CreateTable<Conexao.produto>();
                                var listadocumentos15 = classeconexao15.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", cados3.Id_produto);
                                foreach (var cados15 in listadocumentos15.ToList())
                                {
                                    valorencontrado = "SIM";
                                    valorunitprodcarga = cados15.preco;
                                }
                            }
                        }

                        // For example, 2 per kit times 3 kits gives 6, which is stored as both
                        // quantidade and quantconferida.
                        double quantF2 = cados3.quant_por_kit * quantidadekit;

                        //agora que possui novo numero de item, insere registro na tabela itenscarga
                        using (SQLite.SQLiteConnection classeconexao14 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            classeconexao14.CreateTable<Conexao.itenspedido>();
                            Conexao.itenspedido inseriritemcarga = new Conexao.itenspedido();
                            inseriritemcarga.iditemfirebird = numeronovoitem;
                            inseriritemcarga.idproduto = cados3.Id_produto;
                            inseriritemcarga.idpedido = Convert.ToInt32(numeropedido);
                            inseriritemcarga.quantidade = quantF2;
                            inseriritemcarga.idgrade = cados3.Id_grade;
                            inseriritemcarga.valorunit = valorunitprodcarga;
                            inseriritemcarga.quantdevolvida = 0;
                            inseriritemcarga.quantconferida = quantF2;
                            inseriritemcarga.quantvendida = 0;
                            inseriritemcarga.quantalterada = 0;
                            inseriritemcarga.quantbrinde = 0;
                            inseriritemcarga.novoremarcacao = "NAO";
                            // The description and barcode are copied from the kit item row itself.
                            // AddItemKitPersonalNoPedido reads them from produto and gradeproduto
                            // instead.
                            inseriritemcarga.descricaoproduto = cados3.descricaoproduto;
                            inseriritemcarga.codbarrasgrade = cados3.codbarras;
                            inseriritemcarga.prioridadelista = 2;
                            classeconexao14.Insert(inseriritemcarga);
                        }
                    }
                }
            }
        }
    }
}
