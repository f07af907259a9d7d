/*
 * Lists custom kits and routes a chosen kit according to a mode string passed as the client
 * argument. "CONSKITS" opens the tapped kit for editing, "ADDKITPEDIDO" adds it to the order
 * passed in, and any other value is taken as a numeric client id for which a new order is being
 * started. In that last mode, when config_sistema does not hold "SIM" for the kit choice, the
 * constructor skips the list and opens the quantity screen for the kit whose Id_kit_firebird is 0.
 * The empty-order button reserves the next number from the controle counter, writes order rows for
 * typed loads and moves on to confirmation or client selection.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaKitsPersonalizados : ContentPage
    {
        /// <summary>
        /// Kit id handed to the quantity or edit screen; set by SelecionaKit or by the automatic
        /// path in the constructor.
        /// </summary>
        String idkitselecionado;
        /// <summary>
        /// Holds either a mode string ("CONSKITS" or "ADDKITPEDIDO") or a client id as text, which
        /// cadastrapedidovazio converts with Convert.ToInt32.
        /// </summary>
        String idclienteselecionado;
        /// <summary>
        /// Order being edited; only passed on in "ADDKITPEDIDO" mode.
        /// </summary>
        String idpedaddkitpersonal;
        Conexao classeconexao = new Conexao();
        /// <summary>
        /// Order number reserved by cadastrapedidovazio and reused for the inserted rows and the
        /// next screen.
        /// </summary>
        int numeronovopedido;

        public ConsultaKitsPersonalizados(String idcliente,String idpedidoaddkit)
        {
            InitializeComponent();
            BindingContext = new SysaVan.ViewModel.KitPesonalizadoConsultaViewModel();
            this.idclienteselecionado = idcliente;
            this.idpedaddkitpersonal = idpedidoaddkit;
            // The Menu's browse and the add-kit mode have no empty order to start.
            brconfirmar.IsVisible = idclienteselecionado != "CONSKITS" && idclienteselecionado != "ADDKITPEDIDO";

            using (SQLiteConnection consqlite01 = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                // CreateTable is called before every query so that a database without the table
                // yet does not make the query fail.
                consqlite01.CreateTable<Conexao.config_sistema>();

                var listdados01 = consqlite01.Query<Conexao.config_sistema>("select * from config_sistema");
                foreach (var Dados01 in listdados01.ToList())
                {
                    // The Menu's browse (CONSKITS) always shows the kit list.
                    if (Dados01.UtilizarKitPersonalizadoOuVazio != "SIM" && idclienteselecionado != "CONSKITS")
                    {
                        // A zero-length timer whose callback returns false runs only once; it
                        // defers the navigation until after the constructor has returned, and
                        // BeginInvokeOnMainThread keeps the push on the UI thread.
                        Device.StartTimer(new TimeSpan(0, 0, 0), () =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
                                {
                                    consqlite.CreateTable<Conexao.kit_personalizados>();

                                    // Each row with Id_kit_firebird equal to 0 sets the selected
                                    // kit and pushes its own quantity screen.
                                    var listdados = consqlite.Query<Conexao.kit_personalizados>("select * from kit_personalizados where Id_kit_firebird = 0");
                                    foreach (var Dados in listdados.ToList())
                                    {
                                        idkitselecionado = Dados.Id.ToString();
                                        ExecutaTelaQuantKitDireto();
                                    }
                                }
                            });
                            return false;
                        });
                    }
                }
            }
        }

        public async void ExecutaTelaQuantKitDireto()
        {
            // As in SelecionaKit, the third argument is the order being edited for
            // "ADDKITPEDIDO"; the other modes' callers pass "0" there (no existing order).
            await Navigation.PushAsync(new SelecionaQuantDeKits(idkitselecionado, idclienteselecionado, idpedaddkitpersonal));
        }

        #region Botao Voltar
        async void clickbotaovoltar(object sender, EventArgs args)
        {
            classeconexao.AtivaTempoOcioso();
            // A new MainPage is pushed rather than popping back, so this page stays on the
            // navigation stack.
            await Navigation.PushAsync(new MainPage());
        }
        #endregion

        #region Botao Confirma
        public async void SelecionaKit(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Models.KitPesonalizadoConsulta;
            // Logs the tapped kit id before any navigation.
            classeconexao.RegistraHistorico("SelecionaKit tela ConsultaKitPersonalizado id " + item.Idkit);
            idkitselecionado = item.Idkit;

            if (idclienteselecionado == "ADDKITPEDIDO")
            {
                await Navigation.PushAsync(new SelecionaQuantDeKits(idkitselecionado, idclienteselecionado, idpedaddkitpersonal));
            }
            else if (idclienteselecionado == "CONSKITS")
            {
                // Removing this page first means that leaving the kit editor does not come back to
                // this list.
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new CadKitPersonalizado("EDITADO", idkitselecionado));
            }
            else
            {
                // A new order has no existing order id yet, so "0" is passed.
                await Navigation.PushAsync(new SelecionaQuantDeKits(idkitselecionado, idclienteselecionado, "0"));
            }
        }

        void clickbotaovazio(object sender, EventArgs args)
        {
            classeconexao.RegistraHistorico("clickbotaovazio tela ConsultaKitPersonalizado");
            cadastrapedidovazio();
        }

        async void cadastrapedidovazio()
        {
            String atualizounumped = "NAO";

            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlite.CreateTable<Conexao.controle>();

                // The controle row whose campo is 'PEDIDO' acts as the counter for locally created
                // order numbers.
                var listdados = consqlite.Query<Conexao.controle>("select * from controle where campo = 'PEDIDO'");
                foreach (var Dados in listdados.ToList())
                {
                    atualizounumped = "SIM";

                    // Example: a stored Valor of 2000000005 gives order 2000000006, which is
                    // written back at once, so the next call gets 2000000007.
                    numeronovopedido = Dados.Valor + 1;
                    using (SQLiteConnection consqliteAlt = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        consqliteAlt.CreateTable<Conexao.controle>();
                        var novadados = consqliteAlt.Get<Conexao.controle>(Dados.Id);
                        novadados.Valor = numeronovopedido;
                        consqliteAlt.Update(novadados);
                    }
                }

                // With no PEDIDO row yet, the counter is created at 2000000001 and that number is
                // used for this order.
                if (atualizounumped == "NAO")
                {
                    using (SQLiteConnection consqliteAlt = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        consqliteAlt.CreateTable<Conexao.controle>();
                        var novadados = new Conexao.controle();
                        novadados.Campo = "PEDIDO";
                        novadados.Valor = 2000000001;
                        consqliteAlt.Insert(novadados);
                        numeronovopedido = 2000000001;
                    }
                }

                using (SQLiteConnection consqlite02 = new SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    consqlite02.CreateTable<Conexao.carga>();

                    // One order row is inserted for each load with status DIGITADO, all sharing
                    // the same number; with no such load nothing is inserted and no navigation
                    // happens, though the counter has already advanced.
                    var listdados02 = consqlite02.Query<Conexao.carga>("select * from carga where Status = 'DIGITADO'");
                    foreach (var Dados02 in listdados02.ToList())
                    {
                        using (SQLiteConnection consqlite03 = new SQLiteConnection(classeconexao.bancosqlite, true))
                        {
                            consqlite03.CreateTable<Conexao.pedido>();
                            var novadados = new Conexao.pedido();
                            // The order starts with every total at zero and nuvematualizada "NAO".
                            novadados.idpedidofirebird = numeronovopedido;
                            novadados.idcarga = Dados02.Id_firebird;
                            // Conversion throws for the mode strings; the confirm button that
                            // leads here is hidden in those modes.
                            novadados.idcliente = Convert.ToInt32(idclienteselecionado);
                            novadados.idvendedor = Dados02.Id_vendedor;
                            novadados.status = "DIGITADO";
                            novadados.origem_ao_importar = "DIGITADO";
                            novadados.totalvenda = 0;
                            novadados.totaldevolucao = 0;
                            novadados.totalpepino = 0;
                            novadados.totalbrinde = 0;
                            novadados.nuvematualizada = "NAO";
                            consqlite03.Insert(novadados);

                            // A positive id means the client is known, so confirmation opens with
                            // the client's name; otherwise the order number goes to
                            // ConsultaClientes so that a client can be picked.
                            if (Convert.ToInt32(idclienteselecionado) > 0)
                            {
                                using (SQLiteConnection consqlite04 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                {
                                    consqlite04.CreateTable<Conexao.clientes>();

                                    var listdadosCep = consqlite04.Query<Conexao.clientes>("select * from clientes where id = ?", Convert.ToInt32(idclienteselecionado));
                                    foreach (var DadosCep in listdadosCep.ToList())
                                    {
                                        var nomecliente = DadosCep.nome;
                                        // This page is removed before the push, so going back from
                                        // confirmation skips the kit list.
                                        Navigation.RemovePage(this);
                                        await Navigation.PushAsync(new TabConfirmaPedido(numeronovopedido.ToString(), nomecliente,"0"));
                                    }
                                }
                            }
                            else
                            {
                                await Navigation.PushAsync(new ConsultaClientes(numeronovopedido.ToString()));
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
