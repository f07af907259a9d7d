/*
 * Shows a list of orders from the local SQLite store. It switches between a new-orders view and a
 * collection view, which has filters for confirmed, closed and "PEPINO" orders, by replacing
 * BindingContext with a PedidoConsultaViewModel built from a type, the client search text and a
 * status. Tapping an order reads its local row and routes to a confirmation page or a popup menu.
 * Other methods undo grouped receipts and ask the cloud server over HTTP to delete records. Five
 * seconds later they check whether the server reports the record as deleted, and otherwise queue a
 * row in pedidosnaoatualizadosnuvem. Shared fields carry the selected order, the domain and the
 * vendor id from those calls to the delayed callbacks, so their values depend on which call ran
 * last.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SysaVan.Models;
using SQLite;
using System.Linq;
using System.Collections.Generic;
using Shiny.BluetoothLE;
using Shiny.BluetoothLE.Connection;
using Rg.Plugins.Popup.Services;
using Plugin.SimpleAudioPlayer;
using System.Net.Http;
using Newtonsoft.Json;
using FirebirdSql.Data.FirebirdClient;
using Xamarin.Essentials;
using System.Reactive.Linq;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System.Runtime.CompilerServices;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GerenciadorDePedidos : ContentPage
    {
        /// <summary>
        /// Supplies the SQLite database path (bancosqlite), history logging, and the shared
        /// connection that clickbotaopedidonovo uses.
        /// </summary>
        Conexao classeconexao = new Conexao();
        /// <summary>
        /// A single client that is reused for every cloud request this page makes.
        /// </summary>
        readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// State shared between handlers. SelecionaPedido sets idpedidoselecionado and nomecliente,
        /// and the cloud deletion and navigation code reads them later. The apagadados methods set
        /// DominioPadrao and idvendedorconfig, and the confirmation callbacks read them five
        /// seconds afterwards.
        /// </summary>
        string statuspedido, idpedidoselecionado, idclienteselecionado, nomecliente, idpedidosqlite, statusatual, idvendedorconfig, DominioPadrao, statuspedidodeletado,layouttela;
        public GerenciadorDePedidos(string tipo)
        {
            InitializeComponent();
            picker.SelectedIndex = 0;
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();
                var varconfsis = consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema");
                // The last config_sistema row decides layouttela. With no rows it stays null, so
                // the phone-only adjustments below are skipped as well.
                foreach (var produto in varconfsis.ToList())
                {
                    if (produto.TamanhoLayout == "tablet")
                    {
                        layouttela = "tablet";
                    }
                    else
                    {
                        layouttela = "celular";
                    }
                }
            }
            // On phones the three filter buttons get short labels and the search box is narrowed.
            if (layouttela == "celular")
            {
                btpedidospepinosnovos.Text = "Pepino";
                btpedidoscobrar.Text = "Cobrar";
                btpedidosfechados.Text = "Fechado";
                EditPesquisapedidoporcliente.WidthRequest = 250;
                stackpesquisa.Padding = new Thickness(10, 0, 10, 0);
            }
            // The tipo argument picks the mode. Any value other than "DIGITADO" or "CONFIRMADO"
            // leaves BindingContext unset and the controls as the XAML defines them.
            if (tipo == "DIGITADO")
            {
                btaddnovopedido.IsVisible = true;
                framebtnovoped.IsVisible = true;
                stackbotoesparacobranca.IsVisible = false;
                StackStatusPedNovo.IsVisible = true;
                LabelTituloPedido.Text = "Pedidos Novos";
                // Passes "%" as the status, the same value pesquisapedcli sends when the "all"
                // radio button is checked. If the view model constructor throws, the exception is
                // swallowed and the page has no binding context.
                try { BindingContext = new ViewModel.PedidoConsultaViewModel("DIGITADO", "", "%"); } catch { }
            }
            if (tipo == "CONFIRMADO")
            {
                btaddnovopedido.IsVisible = false;
                framebtnovoped.IsVisible = false;
                StackStatusPedNovo.IsVisible = false;
                stackbotoesparacobranca.IsVisible = true;
                // The DarkBlue text color is not only visual: pesquisapedcli reads it to learn
                // which collection filter is active.
                btpedidoscobrar.TextColor = Color.DarkBlue;
                framebtcobrar.BackgroundColor = Color.White;
                btpedidoscobrar.BackgroundColor = Color.White;
                LabelTituloPedido.Text = "Pedidos Cobrança";
                try { BindingContext = new ViewModel.PedidoConsultaViewModel("CONFIRMADO", "", "CONFIRMADO"); } catch { }
            }
        }
        /// <summary>
        /// Rebuilds the list with tipo "CONFIRMADO" and status "CONFIRMADO", dropping any search
        /// text. It then recolors the buttons so only Cobrar shows DarkBlue, which keeps the filter
        /// that pesquisapedcli reads in step with what the list shows.
        /// </summary>
        void consultapedidosparacobrar(object sender, EventArgs args)
        {
            try
            {
                classeconexao.RegistraHistorico("btconsultapedidosparacobrar tela gerenciadorpedidos");
                BindingContext = new ViewModel.PedidoConsultaViewModel("CONFIRMADO", "", "CONFIRMADO");
                btpedidoscobrar.TextColor = Color.DarkBlue;
                framebtcobrar.BackgroundColor = Color.White;
                btpedidoscobrar.BackgroundColor = Color.White;
                btpedidosfechados.TextColor = Color.White;
                framebtfechado.BackgroundColor = Color.Transparent;
                btpedidosfechados.BackgroundColor = Color.Transparent;
                btpedidospepinosnovos.TextColor = Color.White;
                framebtpepinonovo.BackgroundColor = Color.Transparent;
                btpedidospepinosnovos.BackgroundColor = Color.Transparent;
            }
            catch { }
        }
        /// <summary>
        /// Same pattern as the Cobrar handler, but with status "FECHADO", and Fechado becomes the
        /// only DarkBlue button.
        /// </summary>
        void consultapedidosfechados(object sender, EventArgs args)
        {
            try
            {
                classeconexao.RegistraHistorico("btconsultapedidofechado tela gerenciadorpedidos");
                BindingContext = new ViewModel.PedidoConsultaViewModel("CONFIRMADO", "", "FECHADO");
                btpedidoscobrar.TextColor = Color.White;
                framebtcobrar.BackgroundColor = Color.Transparent;
                btpedidoscobrar.BackgroundColor = Color.Transparent;
                btpedidosfechados.TextColor = Color.DarkBlue;
                framebtfechado.BackgroundColor = Color.White;
                btpedidosfechados.BackgroundColor = Color.White;
                btpedidospepinosnovos.TextColor = Color.White;
                framebtpepinonovo.BackgroundColor = Color.Transparent;
                btpedidospepinosnovos.BackgroundColor = Color.Transparent;
            }
            catch { }
        }
        /// <summary>
        /// Same pattern again, with status "PEPINO", and the Pepino button becomes the only
        /// DarkBlue one.
        /// </summary>
        void consultapedidospepinosnovos(object sender, EventArgs args)
        {
            try
            {
                classeconexao.RegistraHistorico("btconsultapedidospepinosnovos tela gerenciadorpedidos");
                BindingContext = new ViewModel.PedidoConsultaViewModel("CONFIRMADO", "", "PEPINO");
                btpedidoscobrar.TextColor = Color.White;
                framebtcobrar.BackgroundColor = Color.Transparent;
                btpedidoscobrar.BackgroundColor = Color.Transparent;
                btpedidosfechados.TextColor = Color.White;
                framebtfechado.BackgroundColor = Color.Transparent;
                btpedidosfechados.BackgroundColor = Color.Transparent;
                btpedidospepinosnovos.TextColor = Color.DarkBlue;
                framebtpepinonovo.BackgroundColor = Color.White;
                btpedidospepinosnovos.BackgroundColor = Color.White;
            }
            catch { }
        }
        void Entry_Completed(object sender, System.EventArgs e)
        {
            pesquisapedcli();
        }
        /// <summary>
        /// Rebuilds the list using the current search text, with tipo and status taken from the
        /// screen state. Example: if the title is "Pedidos Cobrança" and the Fechado button text is
        /// DarkBlue, the view model gets ("CONFIRMADO", text, "FECHADO"). If the title matches
        /// neither string, tipo stays "VAZIO" and status stays "".
        /// </summary>
        void pesquisapedcli()
        {
            classeconexao.RegistraHistorico("pesquisapedidosporcliente tela gerenciadorpedidos");
            string tipo = "VAZIO",status="";
            // The mode is identified by comparing the title text, so these checks must match the
            // exact strings the constructor sets. If no radio button is checked, status stays "".
            if (LabelTituloPedido.Text == "Pedidos Novos")
            {
                tipo = "DIGITADO";
                if (RadiButonStatusPedNovoTodos.IsChecked)
                {
                    status = "%";
                }
                if (RadiButonStatusPedNovoConfirmado.IsChecked)
                {
                    status = "CONFIRMADO";
                }
                if (RadiButonStatusPedNovoNaoConfirmado.IsChecked)
                {
                    status = "DIGITADO";
                }
            }
            if (LabelTituloPedido.Text == "Pedidos Cobrança")
            {
                tipo = "CONFIRMADO";
                // These checks run in sequence, so if more than one button were DarkBlue the last
                // match (PEPINO) would win.
                if (btpedidosfechados.TextColor == Color.DarkBlue)
                {
                    status = "FECHADO";
                }
                if (btpedidoscobrar.TextColor == Color.DarkBlue)
                {
                    status = "CONFIRMADO";
                }
                if (btpedidospepinosnovos.TextColor == Color.DarkBlue)
                {
                    status = "PEPINO";
                }
            }
            try { BindingContext = new ViewModel.PedidoConsultaViewModel(tipo, EditPesquisapedidoporcliente.Text, status); } catch { }
        }
        void pesquisapedidosporcliente(object sender, EventArgs args)
        {
            pesquisapedcli();
        }
        /// <summary>
        /// Looks up the local order by its Firebird id. origem_ao_importar decides which flow
        /// applies, and a difference between it and the current status means the order has already
        /// moved on locally. With no matching row, these fields are cleared and nothing is opened.
        /// </summary>
        public async void SelecionaPedido(object sender, ItemTappedEventArgs e)
        {
            PedidosConsulta Ped = e.Item as PedidosConsulta;
            classeconexao.RegistraHistorico("SelecionaPedido tela gerenciadorpedidos id " + Ped.idpedido);
            idpedidoselecionado = Ped.idpedido;
            nomecliente = Ped.DadosPedido;
            // Clears the values from any previous tap, so that an order with no local row routes
            // nowhere instead of reusing stale data.
            idpedidosqlite = statusatual = statuspedido = idclienteselecionado = null;
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.pedido>();
                var varped = consqlite.Query<Conexao.pedido>("select Id, status, origem_ao_importar, idcliente from pedido where idpedidofirebird = ? order by idpedidofirebird", idpedidoselecionado);
                // If several rows share the Firebird id, the last one read supplies the values.
                foreach (var produto in varped.ToList())
                {
                    idpedidosqlite = produto.Id.ToString();
                    statusatual = produto.status;
                    statuspedido = produto.origem_ao_importar;
                    idclienteselecionado = produto.idcliente.ToString();
                }
            }
            // Example: origem_ao_importar "DIGITADO" with status "CONFIRMADO" opens the
            // PopMenuNovo popup. When both are "DIGITADO", the page is replaced by
            // TabConfirmaPedido.
            if (statuspedido == "DIGITADO")
            {
                if (statusatual != statuspedido)
                {
                    await PopupNavigation.Instance.PushAsync(new PopMenuNovo(idpedidoselecionado, nomecliente, idpedidosqlite), true);
                }
                else
                {
                    gif_aguarde.IsVisible = true;
                    gif_aguarde.IsRunning = true;
                    // Removes this page before pushing the next one, so it does not stay in the
                    // back stack. The other navigation paths on this page do the same.
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new TabConfirmaPedido(idpedidoselecionado, nomecliente, "0"));
                }
            }
            if (statuspedido == "CONFIRMADO")
            {
                if (statusatual != statuspedido)
                {
                    // The "SIM"/"NAO" argument tells PopMenuCobranca whether the local status has
                    // moved away from the imported one.
                    await PopupNavigation.Instance.PushAsync(new PopMenuCobranca(idpedidoselecionado, nomecliente, idclienteselecionado, "SIM", statusatual, idpedidosqlite), true);
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new PopMenuCobranca(idpedidoselecionado, nomecliente, idclienteselecionado, "NAO", statusatual, idpedidosqlite), true);
                }
            }
        }
        /// <summary>
        /// For each recebimentomult row that settled other accounts together with the given order,
        /// this method does four things. It returns the matching contas_receber rows to unpaid with
        /// valor_quitado 0. It deletes the recebimentomult row. It deletes the pending-cloud rows
        /// for that idrecebimentomult. Finally it starts the cloud deletion. Each step opens its
        /// own connection.
        /// </summary>
        void desfazcontasquitadasjunto(string pedselecionado)
        {
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.recebimentomult>();
                var varrec = consqlite.Query<Conexao.recebimentomult>("select Id, idrecebimentomult from recebimentomult where idpedidoquitadojunto = ? order by idpedidoquitadojunto", pedselecionado);
                {
                    foreach (var produto in varrec.ToList())
                    {
                        using (SQLiteConnection consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                        {
                            consqlite1.CreateTable<Conexao.contas_receber>();
                            var varcontrec = consqlite1.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", produto.idrecebimentomult);
                            {
                                foreach (var contrec in varcontrec.ToList())
                                {
                                    using (SQLiteConnection consqlite2 = new SQLiteConnection(classeconexao.bancosqlite))
                                    {
                                        // Reloads the full row by Id so that Update writes it back
                                        // with only the two changed columns altered.
                                        var varcontasreceber = consqlite2.Get<Conexao.contas_receber>(contrec.Id);
                                        varcontasreceber.recebido = "NAO";
                                        varcontasreceber.valor_quitado = 0;
                                        consqlite2.Update(varcontasreceber);
                                    }
                                }
                            }
                        }
                        using (SQLiteConnection consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                        {
                            // Uses the local primary key Id, not idrecebimentomult, which is the
                            // key used for the cloud and contas_receber.
                            var varrecebimentomult= consqlite1.Get<Conexao.recebimentomult>(produto.Id);
                            consqlite1.Delete(varrecebimentomult);
                        }
                        using (SQLiteConnection consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                        {
                            consqlite1.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                            var varpednsnuv = consqlite1.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", produto.idrecebimentomult);
                            {
                                foreach (var pednsnuvi in varpednsnuv.ToList())
                                {
                                    using (SQLiteConnection consqlite2 = new SQLiteConnection(classeconexao.bancosqlite))
                                    {
                                        var varcontasreceber = consqlite2.Get<Conexao.pedidosnaoatualizadosnuvem>(pednsnuvi.Id);
                                        consqlite2.Delete(varcontasreceber);
                                    }
                                }
                            }
                        }
                        // apagadadosrecebimentonuvem is async void and not awaited, so the loop
                        // moves on while the HTTP request is still running.
                        apagadadosrecebimentonuvem(produto.idrecebimentomult.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Reads the domain and vendor id from config_sistema and sends the delete request for one
        /// grouped receipt, swallowing any error. It then schedules the confirmation check five
        /// seconds later whether or not the request succeeded.
        /// </summary>
        async void apagadadosrecebimentonuvem(string codmultreceb)
        {
            //pré definido com o dominio padrao ja que ele so e utilizado quando ha conexão com a internet
            //se tiver alterado o dominio e nao tiver conexão o registro nao era apagado do web
            idvendedorconfig = "0";
            DominioPadrao = "https://servidor.example";
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();
                var varconfsis = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                // When there are several config rows, the last one wins. The domain is replaced
                // only when it is longer than 5 characters, and the vendor id is always
                // overwritten.
                foreach (var produto in varconfsis.ToList())
                {
                    // A null DominioNuvem keeps the default domain.
                    if (produto.DominioNuvem?.Length > 5)
                    {
                        DominioPadrao = produto.DominioNuvem;
                    }
                    idvendedorconfig = produto.id_vendedor.ToString();
                }
            }
            try
            {
                var url = DominioPadrao + "/deletadadosmultreceb.php?id=" + codmultreceb + "&idvendedor=" + idvendedorconfig;
                var httpResult = await _client.GetStringAsync(url);
            }
            catch { }
            // StartTimer fires once because the callback returns false. BeginInvokeOnMainThread
            // runs the confirmation on the UI thread.
            Device.StartTimer(TimeSpan.FromSeconds(5), () => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    confirmastatusrecebimentodeletado(codmultreceb);
                });
                return false;
            });
        }
        /// <summary>
        /// First deletes any pending rows for this receipt, so a repeated check does not pile up
        /// duplicates. It then asks the server for the procedure status. Only an entry with Status
        /// "DELETADO" counts as deleted. A "null" reply, an empty list or any exception leads to a
        /// new pending row of tipo "EM".
        /// </summary>
        async void confirmastatusrecebimentodeletado(string recebmult)
        {
            string recebdeletado = "NAO";
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                try
                {
                    consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var varpedsnaoatu = consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", recebmult);
                    {
                        foreach (var pedsnaoatui in varpedsnaoatu.ToList())
                        {
                            using (SQLiteConnection consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                            {
                                var varcontrec = consqlite1.Get<Conexao.pedidosnaoatualizadosnuvem>(pedsnaoatui.Id);
                                consqlite1.Delete(varcontrec);
                            }
                        }
                    }
                    // Uses the DominioPadrao and idvendedorconfig fields as they are when the
                    // timer fires, which may differ if another deletion has rewritten them in the
                    // meantime.
                    var url = DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + idvendedorconfig + "&idprocedimento=" + recebmult + "&tipo=r";
                    var httpResult = await _client.GetStringAsync(url);
                    // The server replies with the literal text "null" when it has no record, and
                    // that reply is not parsed.
                    if (httpResult != "null")
                    {
                        var pedidosnuv = JsonConvert.DeserializeObject<List<SQLiteStatusJson>>(httpResult);
                        foreach (SQLiteStatusJson Pedido in pedidosnuv)
                        {
                            if (Pedido.Status == "DELETADO")
                            {
                                recebdeletado = "SIM";
                            }
                        }
                    }
                }
                catch { }
                // recebdeletado is still "NAO" here on every failure path, because the catch block
                // is empty.
                if (recebdeletado != "SIM")
                {
                    using (SQLiteConnection consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlite1.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        Conexao.pedidosnaoatualizadosnuvem nsPed = new Conexao.pedidosnaoatualizadosnuvem
                        {
                            idrecebmult = Convert.ToInt32(recebmult),
                            tipo = "EM",
                        };
                        consqlite1.Insert(nsPed);
                    }
                }
            }
        }
        async void TransferiPedido()
        {
            // Asks for confirmation before moving on. Only "Sim" continues, and it replaces this
            // page with TransferiPedido for the selected order.
            bool answer = await DisplayAlert("Transferência", "Confirma a transferência do pedido?", "Sim", "Não");
            if (answer.ToString() == "True")
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new TransferiPedido(idpedidoselecionado));
            }
        }
        /// <summary>
        /// The tipo argument chooses the delete endpoint for the selected order: "FECHADO",
        /// "TRANSFERIDO" or "NOVO". Any other value sends no request but still schedules the
        /// confirmation. The domain and vendor id are resolved the same way as for receipts.
        /// </summary>
        async void apagadadospedidonuvem(string tipo)
        {
            //pré definido com o dominio padrao ja que ele so e utilizado quando ha conexão com a internet
            //se tiver alterado o dominio e nao tiver conexão o registro nao era apagado do web
            idvendedorconfig = "0";
            DominioPadrao = "https://servidor.example";
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();
                var varconfsis = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                foreach (var produto in varconfsis.ToList())
                {
                    if (produto.DominioNuvem?.Length > 5)
                    {
                        DominioPadrao = produto.DominioNuvem;
                    }
                    idvendedorconfig = produto.id_vendedor.ToString();
                }
            }
            try
            {
                if (tipo == "FECHADO")
                {
                    var url = DominioPadrao + "/deletadadospedidofechadonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    var httpResult = await _client.GetStringAsync(url);
                }
                if (tipo == "TRANSFERIDO")
                {
                    var url = DominioPadrao + "/deletadadospedidotransferidonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    var httpResult = await _client.GetStringAsync(url);
                }
                if (tipo == "NOVO")
                {
                    var url = DominioPadrao + "/deletadadospedidonovonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    var httpResult = await _client.GetStringAsync(url);
                }
            }
            catch { }
            // Fires once after five seconds on the UI thread and passes tipo along, so the pending
            // code and the next page can be chosen.
            Device.StartTimer(TimeSpan.FromSeconds(5), () => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    confirmastatuspedidodeletado(tipo);
                });
                return false;
            });
        }
        /// <summary>
        /// Follows the same confirm-or-queue pattern as the receipt version, keyed by
        /// idpedidoselecionado with tipo=p. Whatever the result, it then leaves this page. "NOVO"
        /// goes to TabConfirmaPedido, while "FECHADO" and "TRANSFERIDO" go to TabFechaPedido.
        /// </summary>
        async void confirmastatuspedidodeletado(string tipoocorrencia)
        {
            // statuspedidodeletado is a field, and this reset clears any result left from an
            // earlier check before the new one runs.
            statuspedidodeletado = "NAO";
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                try
                {
                    consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var varpedsnaoatu = consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = ?", idpedidoselecionado);
                    {
                        foreach (var pedsnaoatui in varpedsnaoatu.ToList())
                        {
                            using (SQLiteConnection consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                            {
                                var varcontrec = consqlite1.Get<Conexao.pedidosnaoatualizadosnuvem>(pedsnaoatui.Id);
                                consqlite1.Delete(varcontrec);
                            }
                        }
                    }
                    var url = DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + idvendedorconfig + "&idprocedimento=" + idpedidoselecionado + "&tipo=p";
                    var httpResult = await _client.GetStringAsync(url);
                    if (httpResult != "null")
                    {
                        var pedidosnuv = JsonConvert.DeserializeObject<List<SQLiteStatusJson>>(httpResult);
                        foreach (SQLiteStatusJson Pedido in pedidosnuv)
                        {
                            if (Pedido.Status == "DELETADO")
                            {
                                statuspedidodeletado = "SIM";
                            }
                        }
                    }
                }
                catch { }
                if (statuspedidodeletado != "SIM")
                {
                    using (SQLiteConnection consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlite1.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        Conexao.pedidosnaoatualizadosnuvem nsPed = new Conexao.pedidosnaoatualizadosnuvem { };
                        // The pending tipo code depends on the occurrence: "FECHADO" becomes "EF",
                        // "TRANSFERIDO" becomes "ET" and "NOVO" becomes "EN". Any other value
                        // leaves tipo unset.
                        nsPed.idpedido = Convert.ToInt32(idpedidoselecionado);
                        if (tipoocorrencia == "FECHADO")
                        {
                            nsPed.tipo = "EF";
                        }
                        if (tipoocorrencia == "TRANSFERIDO")
                        {
                            nsPed.tipo = "ET";
                        }
                        if (tipoocorrencia == "NOVO")
                        {
                            nsPed.tipo = "EN";
                        }
                        consqlite1.Insert(nsPed);
                    }
                }
                // This navigation runs after the queue step whether or not the server confirmed
                // the deletion.
                if (tipoocorrencia == "NOVO")
                {
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new TabConfirmaPedido(idpedidoselecionado, nomecliente, "0"));
                }
                if (tipoocorrencia == "FECHADO" || tipoocorrencia == "TRANSFERIDO")
                {
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new TabFechaPedido(idpedidoselecionado, nomecliente, "0"));
                }
            }
        }
        async void voltar(object sender, EventArgs args)
        {
            classeconexao.RegistraHistorico("voltar tela gerenciadorpedidos");
            Navigation.RemovePage(this);
            // Turns idle-time tracking back on before returning to MainPage.
            classeconexao.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }
        /// <summary>
        /// For each config_sistema row, this method raises NumeroDeNovosPedidosSemFechar by one
        /// before it checks permission, so the counter grows even when access is denied. Example: a
        /// stored 2 becomes 3. It then opens ConsultaKitsPersonalizados only when the permission is
        /// "SIM".
        /// </summary>
        async void clickbotaopedidonovo(object sender, EventArgs args)
        {
            string gerarpedido = "NAO";
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();
                var varconfsis = consqlite.Query<Conexao.config_sistema>("select Id, PermissaoGerarPedidoNovo, NumeroDeNovosPedidosSemFechar from config_sistema");
                foreach (var produto in varconfsis.ToList())
                {
                    gerarpedido = produto.PermissaoGerarPedidoNovo;
                    int npedsem;
                    // If reading the counter throws, counting restarts from 0, and the stored
                    // value becomes 1.
                    try
                    {
                        npedsem = produto.NumeroDeNovosPedidosSemFechar;
                    }
                    catch
                    {
                        npedsem = 0;
                    }
                    // The update goes through classeconexao's shared connection, not the local
                    // consqlite opened above.
                    classeconexao.AbrirConSqLite();
                    classeconexao.consqlite.CreateTable<Conexao.config_sistema>();
                    var varconfsis2 = classeconexao.consqlite.Get<Conexao.config_sistema>(produto.Id);
                    varconfsis2.NumeroDeNovosPedidosSemFechar = npedsem + 1;
                    classeconexao.consqlite.Update(varconfsis2);
                }
                // The permission comes from the last config row read. Any value other than "SIM",
                // including null or no rows at all, shows the denial alert.
                if (gerarpedido == "SIM")
                {
                    classeconexao.RegistraHistorico("btpedidonovo tela gerenciadorpedidos");
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new ConsultaKitsPersonalizados("0", "0"));
                }
                else
                {
                    await DisplayAlert("Atenção!", "Ação Negada, Sem Acesso!", "OK");
                }
            }
        }
        /// <summary>
        /// Shape of each entry in the JSON list that confirmastatusprocedimento returns. Only
        /// Status is read here.
        /// </summary>
        public class SQLiteStatusJson
        {
            public string IdPedido { get; set; }
            public string Status { get; set; }
            public string IdRecebMult { get; set; }
        }
    }
}
