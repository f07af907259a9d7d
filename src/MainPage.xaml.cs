/*
 * Drives the app's main screen. On construction it reads the local SQLite config_sistema table to
 * choose the phone or tablet layout and to cache the seller code, the new-order counter, the
 * printer name and the seller-update flag. It then schedules a single check one second later that
 * either opens a new order for a queued automatic client or opens the seller-registration page.
 * The new-order, collection, pepino and expense handlers disable their buttons, read
 * config_sistema and call VerificaSincronizacao, which writes the shared LiberadoPorSincronizacao
 * flag; that flag and ViagemFinalizada then decide whether the next page opens or the buttons are
 * re-enabled. Tapping an order routes by its stored import origin, and several paths end the
 * process after checking or resetting counters.
 */
using System;
using SQLite;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Diagnostics;

namespace SysaVan
{
    public partial class MainPage : ContentPage
    {
        public string selectedDevice;

        /// <summary>
        /// Holds the tapped order's origem_ao_importar, not its status; SelecionaPedido picks the
        /// next page from this value.
        /// </summary>
        private string statuspedido;
        /// <summary>
        /// Set from the tapped list item, passed to the next page and used to find the local pedido
        /// row through idpedidofirebird.
        /// </summary>
        private string idpedidoselecionado;
        private string nomecliente;
        /// <summary>
        /// Starts as "SIM" in the constructor and becomes "NAO" as soon as any config_sistema row
        /// is read.
        /// </summary>
        private string CadConfigVazio;
        /// <summary>
        /// Local SQLite Id of the last pedido row matching the tapped order, used later for Get and
        /// Update.
        /// </summary>
        private string idpedidosqlite;
        /// <summary>
        /// Current status of that row, compared with statuspedido to tell whether the order has
        /// moved past its imported state.
        /// </summary>
        private string statusatual;
        /// <summary>
        /// Either "celular" or "tablet"; only "celular" applies the padding overrides in the
        /// constructor.
        /// </summary>
        private string layouttela;
        /// <summary>
        /// Each method opens its own SQLiteConnection on classeconexao.bancosqlite; this same
        /// instance also supplies the idle-time calls and the counter reset.
        /// </summary>
        private Conexao classeconexao = new Conexao();
        /// <summary>
        /// Shared between VerificaSincronizacao, which writes "SIM" or "NAO", and the button
        /// handlers, which read it right after calling it to decide whether to open the next page.
        /// </summary>
        private string LiberadoPorSincronizacao;
        /// <summary>
        /// Seller code from config; it is 0 when missing or not convertible, and the seller-update
        /// page opens only when it is above 0.
        /// </summary>
        private int CodVendedorConfig;
        /// <summary>
        /// New-order counter from config_sistema; a stored value of 3 or more makes the new-orders
        /// button close the app.
        /// </summary>
        private int NumeroDeNovosPedidosSemFecharApp;
        /// <summary>
        /// Any value other than "SIM", including null, lets the startup check open the
        /// seller-registration page.
        /// </summary>
        private string VendedorAtualizado;

        public MainPage()
        {
            InitializeComponent();
            // Default for an empty config_sistema table, so the phone paddings below are applied
            // in that case.
            layouttela = "celular";
            //==========================================
            // Verifica Se Tem Cadastro de Configuração
            //==========================================
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                CadConfigVazio = "SIM";
                // CreateTable only creates the table when it is absent, so on a fresh database the
                // query returns no rows and the defaults stay.
                consqlite.CreateTable<Conexao.config_sistema>();
                var consultaexistencia = consqlite.Query<Conexao.config_sistema>
                        ("select * from config_sistema");

                // With several rows, every field ends with the values read from the last row.
                foreach (var consultaexistencia_item in consultaexistencia.ToList())
                {

                    CadConfigVazio = "NAO";
                    // Any value other than exactly "tablet", null included, gives the phone
                    // layout.
                    if (consultaexistencia_item.TamanhoLayout == "tablet")
                    {
                        layouttela = "tablet";
                    }
                    else
                    {
                        layouttela = "celular";
                    }

                    try
                    {
                        // Converting through ToString inside try means a null field or non-integer
                        // text yields 0 instead of an exception.
                        CodVendedorConfig = Convert.ToInt32(consultaexistencia_item.id_vendedor.ToString());
                    }
                    catch
                    {
                        CodVendedorConfig = 0;
                    }

                    try
                    {
                        // Same pattern as the seller code: any conversion failure leaves the
                        // counter at 0.
                        NumeroDeNovosPedidosSemFecharApp = Convert.ToInt32(consultaexistencia_item.NumeroDeNovosPedidosSemFechar.ToString());
                    }
                    catch
                    {
                        NumeroDeNovosPedidosSemFecharApp = 0;
                    }

                    try
                    {
                        // Only names longer than one character replace the global printer name; a
                        // null name throws here and sets "Vazio", while an empty or one-character
                        // name leaves the global unchanged.
                        if (consultaexistencia_item.NomeImpressoraSelecionada.Length > 1)
                        {
                            DadosGlobal.nomeimpressoraselecionada = consultaexistencia_item.NomeImpressoraSelecionada;
                        }
                    }
                    catch
                    {
                        DadosGlobal.nomeimpressoraselecionada = "Vazio";
                    }

                    VendedorAtualizado = "NAO";
                    try
                    {
                        // A null column value is not "SIM", so the startup check still treats the
                        // seller as not updated.
                        VendedorAtualizado = consultaexistencia_item.VendedorAtualizado;
                    }
                    catch
                    {
                        VendedorAtualizado = "NAO";
                    }



                }

                // The tablet layout keeps the XAML paddings; the phone layout sets each frame's
                // padding, mostly trimming or widening the right side.
                if (layouttela =="celular")
                {
                    btPedNovoframe.Padding = new Thickness(0, 10, 100, 10);
                    btcobrancaframe.Padding = new Thickness(0, 10, 80, 10);
                    btpepinoframe.Padding = new Thickness(0, 10, 70, 10);
                    btdespesaframe.Padding = new Thickness(0, 10, 90, 10);
                    btSincNuvem.Padding = new Thickness(0, 10, 70, 10);
                    btmenuframe.Padding = new Thickness(0, 10, 100, 10);
                    btcobrancaprincipalframe.Padding = new Thickness(20, 10, 0, 10);
                    btpepinoprincipalframe.Padding = new Thickness(20, 10, 0, 10);
                }
            }
            //==========================================
            // Fim Verifica Se Tem Cadastro de Configuração
            //==========================================
            //=======================================================
            //Indicando registro de novos pedidos automaticos ou não
            //=======================================================
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Device.BeginInvokeOnMainThread( () =>
                {

                    using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        string temregistro = "NAO";

                        // Ensures the table exists so a fresh database returns no rows instead of
                        // failing on the select.
                        consqlite.CreateTable<Conexao.pedidonovoautomatico>();

                        var consultaexistencia = consqlite.Query<Conexao.pedidonovoautomatico>
                                ("select * from pedidonovoautomatico");

                        // Each queued row opens a new order page for its client;
                        // novopedidoautomatico empties the whole table on its first call.
                        foreach (var consultaexistencia_item in consultaexistencia.ToList())
                        {
                            temregistro = "SIM";
                            //=========================================
                            // Iniciando Pedido Automático Para Cliente
                            //=========================================
                            novopedidoautomatico(consultaexistencia_item.idcliente.ToString());
                            //=========================================
                            // Fim Iniciando Pedido Automático Para Cliente
                            //=========================================
                        }

                        // The seller-update page opens only when no automatic order was queued in
                        // this run and VendedorAtualizado is not "SIM".
                        if (temregistro=="NAO" && VendedorAtualizado != "SIM")
                        {
                            // Exceptions raised during this check are swallowed so the page keeps
                            // loading.
                            try
                            {

                                // Example: CodVendedorConfig of 0 after a failed conversion skips
                                // registration even when the device is online.
                                if (TemInternet() && CodVendedorConfig > 0)
                                {
                                    RegistraNovaVersaoVendedor();
                                }

                                
                            }
                            catch
                            {

                            }
                        }
                    }


                });
                // Returning false stops the timer, so the check runs once per page construction,
                // about one second after it.
                return false;
            });
            //========================================================
            // Fim Indicando registro de novos pedidos automaticos ou não
            //========================================================
        }

        /// <summary>
        /// True only for NetworkAccess.Internet; ConstrainedInternet, Local, None and Unknown all
        /// give false.
        /// </summary>
        public Boolean TemInternet()
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Callers do not await this async void method, so they continue before the pushed page
        /// appears.
        /// </summary>
        private async void RegistraNovaVersaoVendedor()
        {

			await Navigation.PushAsync(new RegistraVendedoAtualizado());

        }

        private async void VerificaNuvemDiario()
        {
			await Navigation.PushAsync(new VerificaSincronizacaoNuvem());
        }

        private async void VerificaNovaInstalacao()
        {
			await Navigation.PushAsync(new PreparaParaTesteCliente());
		}

        /// <summary>
        /// Overwrites every config_sistema row with seller code 1 and a fixed cloud domain or, when
        /// the table is empty, inserts one row with those values plus defaults such as tablet
        /// layout, automatic sync on and trip not finished.
        /// </summary>
        private void registradadosparaalexandre()
        {
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                var temregistro = "NAO";
                consqlite.CreateTable<Conexao.config_sistema>();

                var consultaexistencia = consqlite.Query<Conexao.config_sistema>
                        ("select * from config_sistema");

                foreach (var consultaexistencia_item in consultaexistencia.ToList())
                {
                    temregistro = "SIM";
                    // Each row is reloaded by its Id through a second connection and updated in
                    // place; the outer result was already materialised by ToList.
                    using (SQLiteConnection atualizatempo = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        atualizatempo.CreateTable<Conexao.config_sistema>();

                        var consultacli = atualizatempo.Get<Conexao.config_sistema>(consultaexistencia_item.Id);

                        consultacli.id_vendedor = 1;
                        consultacli.DominioNuvem = "http://servidor.example:8081/loja";
                        atualizatempo.Update(consultacli);
                    }

                }

                // Only an empty table reaches the insert, so this path creates at most one row.
                if (temregistro == "NAO")
                {
                    using (SQLiteConnection atualizatempo = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        atualizatempo.CreateTable<Conexao.config_sistema>();

                        // TempoVerificarSincronizacao of -1 is not above 0, so
                        // VerificaSincronizacao will count unsent orders instead of comparing
                        // elapsed hours.
                        Conexao.config_sistema reggeraltmp = new Conexao.config_sistema()
                        {
                            id_vendedor =1,
                            DominioNuvem = "http://servidor.example:8081/loja",
                            ViagemFinalizada = "NAO",
                            TempoVerificarSincronizacao = -1,
                            OrdemListaPedidosCobranca = "NOME",
                            TipoReciboImpressora = "80",
                            TipoImprimir = "COMPARTILHAR",
                            UtilizarKitPersonalizadoOuVazio = "SIM",
                            TamanhoLayout = "tablet",
                            DescontarDespesaTotalResumo = "NAO",
                            SincronizaAutomatico = "SIM",
                        };
                        atualizatempo.Insert(reggeraltmp);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the cloud sync check page directly, without VerificaSincronizacao or the idle-time
        /// call.
        /// </summary>
        private async void clickbotaoverificarnuvem(object sender, EventArgs args)
        {



			await Navigation.PushAsync(new VerificaSincronizacaoNuvem());
        }

        /// <summary>
        /// Empties the whole pedidonovoautomatico table, not only this client's row, then calls
        /// DesativaTempoOcioso and opens the kit page for the client id with "0" as second
        /// argument.
        /// </summary>
        private async void novopedidoautomatico(string idparapedidonovo)
        { 
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {

                consqlite.CreateTable<Conexao.pedidonovoautomatico>();
                // Query runs the delete and its returned list is ignored; the rows are gone before
                // navigation, so the next startup check finds nothing to repeat.
                consqlite.Query<Conexao.pedidonovoautomatico>("delete from pedidonovoautomatico");
                classeconexao.DesativaTempoOcioso();
				await Navigation.PushAsync(new ConsultaKitsPersonalizados(idparapedidonovo, "0"));
            }
        }

        /// <summary>
        /// Finds the tapped order's local row by idpedidofirebird and routes by its origin:
        /// DIGITADO to ConfirmacaoPedido, CONFIRMADO to FechamentoPedido, PEPINO to
        /// PagamentoPepino; any other origin opens nothing.
        /// </summary>
        public async void SelecionaPedido(object sender, ItemTappedEventArgs e)
        {

            Models.PedidosConsulta item = e.Item as Models.PedidosConsulta;
            idpedidoselecionado = item.idpedido;
            nomecliente = item.DadosPedido;

            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {

                consqlite.CreateTable<Conexao.pedido>();
                var consultaidpedido = consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", idpedidoselecionado);

                // If several rows share the id the last one wins; if none match, the three fields
                // keep whatever an earlier tap stored.
                foreach (var consultaidpedido_itens in consultaidpedido.ToList())
                {
                    idpedidosqlite = consultaidpedido_itens.Id.ToString();
                    statusatual = consultaidpedido_itens.status;
                    statuspedido = consultaidpedido_itens.origem_ao_importar;
                }

                if (statuspedido == "DIGITADO") {

                    // A status that differs from the origin means the order has moved on; example:
                    // origin DIGITADO with status CONFIRMADO raises the question.
                    if(statusatual!=statuspedido)
                    {
                        var resposta = await DisplayAlert("Atenção! Pedido Confirmado!", "Gostaria de alterar o pedido?", "Sim", "Não");
                        // DisplayAlert returns a bool, so its ToString is "True" exactly when the
                        // user picks "Sim".
                        if (resposta.ToString() == "True")
                        {
                            using (SQLiteConnection atualizatempo = new SQLiteConnection(classeconexao.bancosqlite))
                            {
                                // Puts the status back to DIGITADO so it matches the origin again
                                // and the next tap opens the page without asking.
                                var consultacli = atualizatempo.Get<Conexao.pedido>(idpedidosqlite);
                                consultacli.status = "DIGITADO";
                                atualizatempo.Update(consultacli);
                            }
                            // Both answers open the same page; only "Sim" rewrites the stored
                            // status first.
                            await Navigation.PushAsync(new ConfirmacaoPedido(idpedidoselecionado, nomecliente));
                        }
                        else
                        {
                            await Navigation.PushAsync(new ConfirmacaoPedido(idpedidoselecionado, nomecliente));
                        }
                    }
                    else
                    {
                        await Navigation.PushAsync(new ConfirmacaoPedido(idpedidoselecionado,nomecliente));
                    }
                }

                // These are separate ifs, but statuspedido holds a single value, so at most one
                // branch runs per tap.
                if (statuspedido == "CONFIRMADO")
                {

                    // Example: origin CONFIRMADO with any other current status asks whether to
                    // reopen the order before opening FechamentoPedido.
                    if (statusatual != statuspedido)
                    {
                        var resposta = await DisplayAlert("Atenção! Pedido Finalizado!", "Gostaria de alterar o pedido?", "Sim", "Não");

                        if (resposta.ToString() == "True")
                        {

                            using (SQLiteConnection atualizatempo = new SQLiteConnection(classeconexao.bancosqlite))
                            {
                                var consultacli = atualizatempo.Get<Conexao.pedido>(idpedidosqlite);
                                consultacli.status = "CONFIRMADO";
                                atualizatempo.Update(consultacli);
                            }

                            await Navigation.PushAsync(new FechamentoPedido(idpedidoselecionado, nomecliente));
                        }
                        else
                        {

                            await Navigation.PushAsync(new FechamentoPedido(idpedidoselecionado, nomecliente));
                        }
                    }
                    else
                    {
                        await Navigation.PushAsync(new FechamentoPedido(idpedidoselecionado, nomecliente));
                    }
                }


                // PEPINO opens payment directly, with no question and no status change.
                if (statuspedido == "PEPINO")
                {
                    await Navigation.PushAsync(new PagamentoPepino(idpedidoselecionado));
                }

            }
        }

        /// <summary>
        /// Both frames of the new-orders button are disabled at once so repeated taps do not push
        /// the page twice, and are re-enabled only on paths that stay on this screen.
        /// </summary>
        private async void clickbotaopesquisapedidosnovos(object sender, EventArgs args)
        {
            btPedNovoframe.IsEnabled = false;
            btnovoprincipalframe.IsEnabled = false;
            classeconexao.DesativaTempoOcioso();
            // Preset to "SIM"; VerificaSincronizacao assigns it again before it is read.
            LiberadoPorSincronizacao = "SIM";

            //===============================================
            //Verificando quantidade de pedidos sem fechar aplicativo
            //===============================================
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();

                var consultaconfigsistema = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

                // The checks run once per config row; with no row nothing happens and both buttons
                // stay disabled.
                foreach (var consultaconfigsistema_item in consultaconfigsistema.ToList())
                {

                    // Re-read from the database instead of using the value cached at construction,
                    // so changes written since startup are seen.
                    NumeroDeNovosPedidosSemFecharApp = consultaconfigsistema_item.NumeroDeNovosPedidosSemFechar;

                    // Example: a stored count of 3 shows the alert, resets the count through
                    // Conexao and ends the process; a count of 2 goes on to the sync check.
                    if (NumeroDeNovosPedidosSemFecharApp >= 3)
                    {
                        await DisplayAlert("Atenção!!!", "O Aplicativo Será Fechado Para Liberação De Memoria, Favor Reabrir", "OK");
                        classeconexao.ZeraValorNovosPedidosSemFechar();
                        // Kill ends the process at once; the reset just before it keeps the app
                        // from closing again on the next tap after reopening.
                        Process.GetCurrentProcess().Kill();
                    }
                    else
                    {

                        //===============================================
                        //Fim Verificando quantidade de pedidos sem fechar aplicativo
                        //===============================================


                        //===============================================================
                        //Verificando Se As Sincronizações Estão Em Dia Para Liberar Acesso
                        //===============================================================
                        VerificaSincronizacao();
                        //===============================================================
                        //Fim Verificando Se As Sincronizações Estão Em Dia
                        //===============================================================

                        if (LiberadoPorSincronizacao == "SIM")
                        {
                            // ViagemFinalizada "BLOCK" locks the screen and opens a help video;
                            // "SIM" means the trip is finished; any other value, null included,
                            // opens the order manager for DIGITADO orders.
                            if (consultaconfigsistema_item.ViagemFinalizada != "BLOCK")
                            {
                                if (consultaconfigsistema_item.ViagemFinalizada != "SIM")
                                {
                                    // The buttons stay disabled on this path because the page is
                                    // left for the pushed one.
                                    await Navigation.PushAsync(new GerenciadorDePedidos("DIGITADO"));
                                }
                                else
                                {
                                    btPedNovoframe.IsEnabled = true;
                                    btnovoprincipalframe.IsEnabled = true;
                                    await DisplayAlert("Atenção", "Viagem Finalizada", "OK");
                                }
                            }
                            else
                            {
                                btPedNovoframe.IsEnabled = true;
                                btnovoprincipalframe.IsEnabled = true;
                                await DisplayAlert("Falha Dados!", "Aplicativo Bloqueado! Será Aberto Um Video Mostrando O Que Verificar.", "OK");
                                // Launcher.OpenAsync hands the link to the system so the video
                                // opens outside the app.
                                await Launcher.OpenAsync("https://www.youtube.com/shorts/8dvIJx8-HG8");
                            }
                        }
                        else
                        {
                            btPedNovoframe.IsEnabled = true;
                            btnovoprincipalframe.IsEnabled = true;
                            // Only this failed-sync branch calls AtivaTempoOcioso; the
                            // trip-finished and blocked branches leave idle time disabled.
                            classeconexao.AtivaTempoOcioso();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Same gate as the new-orders button without the restart counter, opening the order
        /// manager for CONFIRMADO orders.
        /// </summary>
        private async void clickbotaopesquisapedidoscobranca(object sender, EventArgs args)
        {
            btcobrancaframe.IsEnabled = false;
            btcobrancaprincipalframe.IsEnabled = false;
            classeconexao.DesativaTempoOcioso();
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();

                var consultaconfigsistema = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

                foreach (var consultaconfigsistema_item in consultaconfigsistema.ToList())
                {
                    //===============================================================
                    //Verificando Se As Sincronizações Estão Em Dia Para Liberar Acesso
                    //===============================================================
                    VerificaSincronizacao();
                    //===============================================================
                    //Fim Verificando Se As Sincronizações Estão Em Dia
                    //===============================================================
                    if (LiberadoPorSincronizacao == "SIM")
                    {
                        if (consultaconfigsistema_item.ViagemFinalizada != "BLOCK")
                        {
                            if (consultaconfigsistema_item.ViagemFinalizada != "SIM")
                            {

                                await Navigation.PushAsync(new GerenciadorDePedidos("CONFIRMADO"));
                            }
                            else
                            {
                                btcobrancaframe.IsEnabled = true;
                                btcobrancaprincipalframe.IsEnabled = true;
                                await DisplayAlert("Atenção", "Viagem Finalizada", "OK");
                            }
                        }
                        else
                        {
                            btcobrancaframe.IsEnabled = true;
                            btcobrancaprincipalframe.IsEnabled = true;
                            await DisplayAlert("Falha Dados!", "Aplicativo Bloqueado! Será Aberto Um Video Mostrando O Que Verificar.", "OK");
                            await Launcher.OpenAsync("https://www.youtube.com/shorts/8dvIJx8-HG8");
                        }
                    }
                    else
                    {
                        btcobrancaframe.IsEnabled = true;
                        btcobrancaprincipalframe.IsEnabled = true;
                        classeconexao.AtivaTempoOcioso();
                    }
                }
            }
        }

        /// <summary>
        /// Resets the new-order counter before ending the process, so the next launch starts
        /// counting from zero.
        /// </summary>
        private void clickbotaosair(object sender, EventArgs args)
        {

            classeconexao.ZeraValorNovosPedidosSemFechar();

            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Sets LiberadoPorSincronizacao from config_sistema: a TempoVerificarSincronizacao of 0 or
        /// less counts local orders not yet sent to the cloud, a positive value compares it with
        /// the hours since DataUltimaVerificacaoNuvem.
        /// </summary>
        private async void VerificaSincronizacao()
        {

            // Access starts granted and a check below can withdraw it, so an empty config table
            // leaves "SIM".
            LiberadoPorSincronizacao = "SIM";
            double totalpedidosnaoenviados = 0;
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();

                var consultaconfigsistema = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

                foreach (var consultaconfigsistema_item in consultaconfigsistema.ToList())
                {
                    //=======================================
                    //Se O Parametro De Tempo Estiver Zerado
                    //Verificação Manual Será Feita
                    //========================================
                    if (consultaconfigsistema_item.TempoVerificarSincronizacao <= 0)
                    {
                        using (SQLiteConnection consqlite02 = new SQLiteConnection(classeconexao.bancosqlite))
                        {

                            consqlite02.CreateTable<Conexao.pedido>();
                            // Selects orders still marked nuvematualizada 'NAO' whose status
                            // differs from origem_ao_importar, meaning local changes not yet sent.
                            var consultastatuspedido = consqlite02.Query<Conexao.pedido>("select Id, idpedidofirebird, origem_ao_importar, status from pedido where nuvematualizada = 'NAO' and status <> origem_ao_importar");
                            var consultastatuspedido1 = consultastatuspedido.ToList();

                            totalpedidosnaoenviados = consultastatuspedido1.Count();

                            // Example: 3 or 4 such orders only warn and keep access; 5 or more
                            // show this warning, then a second one, then end the process.
                            if(totalpedidosnaoenviados >= 3)
                            {
                                LiberadoPorSincronizacao = "SIM";
                                await DisplayAlert("Atenção", "Necessita Sincronizar Nuvem", "OK");
                            }

                            if (totalpedidosnaoenviados >= 5)
                            {
                                LiberadoPorSincronizacao = "NAO";
                                await DisplayAlert("Atenção", "Necessita Sincronizar Nuvem", "OK");
                                Process.GetCurrentProcess().Kill();
                            }

                            consqlite02.Dispose();
                        }
                           
                    }
                    //========================================
                    //Fim Se O Parametro De Tempo Estiver Zerado
                    //Verificação Manual Será Feita
                    //========================================

                    //========================================
                    //Se O Parametro De Tempo Estiver Diferente De Zerado
                    //Verifica O Ultimo Tempo Para Bloquear A Tela
                    //========================================
                    if (consultaconfigsistema_item.TempoVerificarSincronizacao > 0)
                    {
                        // Example: an interval of 24 with the last cloud check 30 hours ago gives
                        // 30 >= 24, so access is withdrawn; a check 10 hours ago keeps "SIM".
                        var data01 = DateTime.Now;
                        var data02 = consultaconfigsistema_item.DataUltimaVerificacaoNuvem;
                        // TotalHours is fractional, so 23.9 hours against an interval of 24 still
                        // keeps access.
                        if ((data01 - data02).TotalHours >= consultaconfigsistema_item.TempoVerificarSincronizacao)
                        {
                            LiberadoPorSincronizacao = "NAO";
                            await DisplayAlert("Atenção", "Necessita Sincronizar Nuvem", "OK");
                        }
                    }
                    //========================================
                    //Fim Se O Parametro De Tempo Estiver Diferente De Zerado
                    //Verifica O Ultimo Tempo Para Bloquear A Tela
                    //========================================
                }

                consqlite.Dispose();
            }
        }

        /// <summary>
        /// Same gate as the collection button, opening GerenciadorContasReceber for the pepino
        /// buttons.
        /// </summary>
        private async void clickbotaopesquisapedidospepino(object sender, EventArgs args)
        {
            btpepinoframe.IsEnabled = false;
            btpepinoprincipalframe.IsEnabled = false;
            classeconexao.DesativaTempoOcioso();
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();

                var consultaconfigsistema = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

                foreach (var consultaconfigsistema_item in consultaconfigsistema.ToList())
                {

                    //===============================================================
                    //Verificando Se As Sincronizações Estão Em Dia Para Liberar Acesso
                    //===============================================================
                    VerificaSincronizacao();
                    //===============================================================
                    //Fim Verificando Se As Sincronizações Estão Em Dia
                    //===============================================================
                    if (LiberadoPorSincronizacao == "SIM")
                    {
                        if (consultaconfigsistema_item.ViagemFinalizada != "BLOCK")
                        {
                            if (consultaconfigsistema_item.ViagemFinalizada != "SIM")
                            {
                                await Navigation.PushAsync(new GerenciadorContasReceber());
                            }
                            else
                            {
                                btpepinoframe.IsEnabled = true;
                                btpepinoprincipalframe.IsEnabled = true;
                                await DisplayAlert("Atenção", "Viagem Finalizada", "OK");
                            }
                        }
                        else
                        {
                            btpepinoframe.IsEnabled = true;
                            btpepinoprincipalframe.IsEnabled = true;
                            await DisplayAlert("Falha Dados!", "Aplicativo Bloqueado! Será Aberto Um Video Mostrando O Que Verificar.", "OK");
                            await Launcher.OpenAsync("https://www.youtube.com/shorts/8dvIJx8-HG8");
                        }
                    }
                    else
                    {
                        btpepinoframe.IsEnabled = true;
                        btpepinoprincipalframe.IsEnabled = true;
                        classeconexao.AtivaTempoOcioso();
                    }
                }
            }
        }

        /// <summary>
        /// Opens Menu directly, without the sync or trip checks the other buttons run.
        /// </summary>
        private async void telamenu(object sender, EventArgs args)
        {
            classeconexao.DesativaTempoOcioso();
            await Navigation.PushAsync(new Menu());
        }

        /// <summary>
        /// Unlike the other gated buttons, only ViagemFinalizada "SIM" stops this one; a "BLOCK"
        /// value still opens CadDespesas.
        /// </summary>
        private async void clickbtdespesa(object sender, EventArgs args)
        {
            btdespesaframe.IsEnabled = false;
            btdespesaprincipalframe.IsEnabled = false;
            classeconexao.DesativaTempoOcioso();
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {

                consqlite.CreateTable<Conexao.config_sistema>();

                var consultaconfigsistema = consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

                foreach (var consultaconfigsistema_item in consultaconfigsistema.ToList())
                {
                    //===============================================================
                    //Verificando Se As Sincronizações Estão Em Dia Para Liberar Acesso
                    //===============================================================
                    VerificaSincronizacao();
                    //===============================================================
                    //Fim Verificando Se As Sincronizações Estão Em Dia
                    //===============================================================
                    if (LiberadoPorSincronizacao == "SIM")
                    {
                        if (consultaconfigsistema_item.ViagemFinalizada != "SIM")
                        {
                            await Navigation.PushAsync(new CadDespesas());
                        }
                        else
                        {
                            btdespesaframe.IsEnabled = true;
                            btdespesaprincipalframe.IsEnabled = true;
                            await DisplayAlert("Atenção", "Viagem Finalizada", "OK");
                        }
                    }
                    else
                    {
                        btdespesaframe.IsEnabled = true;
                        btdespesaprincipalframe.IsEnabled = true;
                        classeconexao.AtivaTempoOcioso();
                    }

                }
            }
        }

        /// <summary>
        /// Starts a new order from kit selection with "0" for both arguments, skipping the sync and
        /// trip checks; its buttons are not re-enabled here.
        /// </summary>
        private async void clickbotaopedidonovo(object sender, EventArgs args)
        {
            btPedNovoframe.IsEnabled = false;
            btnovoprincipalframe.IsEnabled = false;
            classeconexao.DesativaTempoOcioso();
			await Navigation.PushAsync(new ConsultaKitsPersonalizados("0", "0"));
        }
    }

}
