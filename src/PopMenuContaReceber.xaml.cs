/*
 * A popup that works on one multi-payment receipt, keyed by the id given to the constructor, using
 * the local SQLite tables reached through Conexao. Viewing shows the amount of each payment method
 * stored in the matching recebimentomult row. Editing checks the PermissaoEditarPedido setting and
 * refuses when a vale amount is present. Otherwise, after confirmation, it undoes the settlement:
 * it resets the linked contas_receber rows, deletes the payment and receipt rows and any pending
 * sync entries, then asks the server to delete the receipt. Five seconds later it asks the server
 * for the status and queues a sync entry if deletion is not confirmed. DominioPadrao and
 * idvendedorconfig are set by the delete request and read by the later status check, so that order
 * of calls is needed.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopMenuContaReceber
    {
        /// <summary>
        /// Holds the SQLite connection consqlite; AbrirConSqLite is called before each group of
        /// queries.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// Of these fields, DominioPadrao, idvendedorconfig and statusrecebdeletado carry state
        /// between the cloud delete and the status check; TextoMsg holds the text of the last alert
        /// built.
        /// </summary>
        private string idvendedorconfig, DominioPadrao, statusrecebdeletado, idpedidoselecionado, nomecliente, TextoMsg, codrecebmult;
        /// <summary>
        /// One client instance serves both the delete request and the status request.
        /// </summary>
        readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// nomedocliente is only displayed; idrecebmult is the key for every later query and server
        /// call.
        /// </summary>
        public PopMenuContaReceber(string nomedocliente, string idrecebmult)
        {
            this.InitializeComponent();
            this.nomecliente = nomedocliente;
            this.codrecebmult = idrecebmult;
            this.LabelNomeCliente.Text = nomedocliente;
        }
        private async void clickbotaovisualizar(System.Object sender, System.EventArgs args)
        {
            // Disabled so a second tap cannot start another run; the popup is closed at the end
            // instead of re-enabling it.
            this.BtVisualizar.IsEnabled = false;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.recebimentomult>();
            // With no matching row the loop does nothing, so no alert appears and the popup just
            // closes.
            var listarecbmult = con.consqlite.Query<Conexao.recebimentomult>("select * from recebimentomult where idrecebimentomult = ? order by idrecebimentomult", this.codrecebmult);
            foreach (var rec in listarecbmult)
            {
                // The "C" format uses the current culture's currency format for each of the five
                // amounts.
                TextoMsg = "Dinheiro - " + rec.valordinheiro.ToString("C") + Environment.NewLine + "Cheque - " + rec.valorcheque.ToString("C") + Environment.NewLine + "Cartão - " + rec.valorcartao.ToString("C") + Environment.NewLine + "Depósito - " + rec.valordeposito.ToString("C") + Environment.NewLine + "Vale - " + rec.valorvale.ToString("C");
                await DisplayAlert("Forma de Pagamento", TextoMsg, "OK");
            }
            await PopupNavigation.Instance.PopAsync(true);

        }
        async void clickbotaoeditar(System.Object sender, System.EventArgs args)
        {
            // The button and the waiting indicator stay in this state until the popup is closed or
            // the app navigates away.
            this.BtEditar.IsEnabled = false;
            this.gif_aguarde.IsVisible = true;
            this.gif_aguarde.IsRunning = true;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.recebimentomult>();
            var listarecbmult = con.consqlite.Query<Conexao.recebimentomult>("select * from recebimentomult where idrecebimentomult = ? order by idrecebimentomult", this.codrecebmult);
            foreach (var rec in listarecbmult)
            {
                // Starts as NAO so an empty config_sistema table denies access; with several rows,
                // the last one read decides.
                var permissaoeditar = "NAO";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                var resultadoconsultaconfig = con.consqlite.Query<Conexao.config_sistema>("select PermissaoEditarPedido from config_sistema");
                foreach (var con in resultadoconsultaconfig)
                {
                    permissaoeditar = con.PermissaoEditarPedido;
                }
                // Only the exact text "SIM" grants access; any other value, including null, goes
                // to the denial branch.
                if (permissaoeditar == "SIM")
                {
                    //verifica se pode ser excluido
                    if (rec.valorvale > 0.01)
                    {
                        // A vale amount above 0.01 means the receipt was settled together with an
                        // order, so undoing is refused. For example, 0.00 passes and 5.00 is
                        // refused.
                        await DisplayAlert("Ação Negada", "Pepino Quitado Junto a Pedido", "OK");
                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                        // DisplayAlert returns a bool, and its ToString gives "True" or "False".
                        // Choosing Não does nothing more and leaves the popup open.
                        String confirmaexcl = (await DisplayAlert("Desfazer Quitação", "Deseja Desfazer Quitação Do Pepino?", "Sim", "Não")).ToString();
                        if (confirmaexcl == "True")
                        {
                            // Not awaited; the called method shows its own dialogs and handles
                            // navigation.
                            desfazerquitacaopepino(this.codrecebmult);
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Atenção!", "Ação Negada, Sem Acesso!", "OK");
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
        }
        /// <summary>
        /// Undoes the settlement for every contas_receber row sharing this receipt id, then removes
        /// the local payment records and starts the cloud deletion.
        /// </summary>
        private async void desfazerquitacaopepino(string idmultreceb)
        {
            //verifica se tem mais de um recebimento quitado
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            // Every account settled by the same multi-payment receipt is returned, so all of them
            // are reverted together.
            var resultadoconsultaconta = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", idmultreceb);
            String autorizadodesfazer = "SIM";
            // With zero or one row it proceeds without asking. With more, the user must confirm
            // again; declining leaves NAO and only closes the popup.
            if (resultadoconsultaconta.Count > 1)
            {
                autorizadodesfazer = "NAO";
                String confirmaexcl = (await DisplayAlert("Atenção", "Pepino Quitado Com Outros Pepinos, irá desfazer a quitação de todos. Deseja Continuar?", "Sim", "Não")).ToString();
                if (confirmaexcl == "True")
                {
                    autorizadodesfazer = "SIM";
                }
            }
            if (autorizadodesfazer == "SIM")
            {
                //grava na contareceber
                con.RegistraHistorico("desfazer quitacao pepino tela gerenciadorcontareceber");
                foreach (var pedrec in resultadoconsultaconta)
                {
                    con.AbrirConSqLite();
                    // Each row is reloaded by primary key, then marked as not received with
                    // valor_quitado set to 0.
                    var updatecontareceber = con.consqlite.Get<Conexao.contas_receber>(pedrec.Id);
                    updatecontareceber.recebido = "NAO";
                    updatecontareceber.valor_quitado = 0;
                    con.consqlite.Update(updatecontareceber);
                }
                //deleta dados do dinheiro
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();
                // Cash rows are matched by numeroorigem equal to the receipt id and origem LIKE
                // 'RECEBIMENTO'. With no wildcard this is an equality test that SQLite's LIKE
                // makes case-insensitive for ASCII; the cheque, card and deposit queries below use
                // the same rule.
                var bancodinheiro = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = ? and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var recdin in bancodinheiro)
                {
                    //atualiza valor do cofre
                    con.AbrirConSqLite();
                    var RemovedinheiroCofre = con.consqlite.Get<Conexao.dinheiro>(recdin.Id);
                    con.consqlite.Delete(RemovedinheiroCofre);
                }
                //deleta dados do cheque
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();
                var bancocheque = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = ? and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var recche in bancocheque)
                {
                    con.AbrirConSqLite();
                    var RemovedinheiroCheque = con.consqlite.Get<Conexao.cheque>(recche.Id);
                    con.consqlite.Delete(RemovedinheiroCheque);
                }
                //deleta dados do cartaobancario
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();
                var bancocartaobancario = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = ? and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var reccb in bancocartaobancario)
                {
                    con.AbrirConSqLite();
                    var RemovecartaoBancario = con.consqlite.Get<Conexao.cartaobancario>(reccb.Id);
                    con.consqlite.Delete(RemovecartaoBancario);
                }
                //deleta dados do depositobancario
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();
                var bancodepositobancario = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = ? and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var recdep in bancodepositobancario)
                {
                    con.AbrirConSqLite();
                    var RemovedepositoBancario = con.consqlite.Get<Conexao.depositobancario>(recdep.Id);
                    con.consqlite.Delete(RemovedepositoBancario);
                }
                //deleta dados do recebimento
                con.AbrirConSqLite();
                // The receipt row itself is deleted only after the rows of every payment method
                // are gone.
                con.consqlite.CreateTable<Conexao.recebimentomult>();
                var RemoverecebimentoMult = con.consqlite.Query<Conexao.recebimentomult>("select * from recebimentomult where idrecebimentomult = ?", idmultreceb);
                foreach (var recrecmult in RemoverecebimentoMult)
                {
                    con.AbrirConSqLite();
                    var RemoverecmultCofre = con.consqlite.Get<Conexao.recebimentomult>(recrecmult.Id);
                    con.consqlite.Delete(RemoverecmultCofre);
                }
                //apaga na nuvem
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                // Pending sync entries for this receipt are removed, so only the result of the
                // coming status check decides whether a new one is queued.
                var updtapagadadosrecebmultatualiza = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", idmultreceb);
                foreach (var dadospednaoatuapagarecebmult in updtapagadadosrecebmultatualiza)
                {
                    con.AbrirConSqLite();
                    var Removedadospedsalvoapagarec = con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(dadospednaoatuapagarecebmult.Id);
                    con.consqlite.Delete(Removedadospedsalvoapagarec);
                }
                // Not awaited; it sends the delete request and schedules the status check.
                this.apagadadosrecebimentonuvem(idmultreceb);
            }
            else
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
        /// <summary>
        /// Builds the delete request from config_sistema and fires it, then schedules the
        /// confirmation check five seconds later.
        /// </summary>
        private async void apagadadosrecebimentonuvem(string codmultreceb)
        {
            // Defaults used when config_sistema has no rows: seller "0" and the built-in domain.
            this.idvendedorconfig = "0";
            this.DominioPadrao = "https://sistema-nuvem.example";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var resultadoconsultaconfig = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var con in resultadoconsultaconfig)
            {
                // A configured domain shorter than 6 characters is ignored and the default is
                // kept, as it is for a null DominioNuvem.
                if (con.DominioNuvem?.Length > 5)
                {
                    this.DominioPadrao = con.DominioNuvem;
                }
                // With several config rows, the last one's seller id is used.
                this.idvendedorconfig = con.id_vendedor.ToString();
            }
            // For receipt id 42 and seller 7 this gives the domain followed by
            // /deletadadosmultreceb.php?id=42&idvendedor=7.
            string request = this.DominioPadrao + "/deletadadosmultreceb.php?id=" + codmultreceb + "&idvendedor=" + this.idvendedorconfig;
            try
            {
                // The response body is ignored and any failure is swallowed, so the status check
                // is scheduled either way.
                var responseString = await _client.GetStringAsync(request);
            }
            catch { }
            // A one-shot timer, since the callback returns false. It hops to the main thread
            // because the check shows alerts and navigates.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    this.confirmastatusrecebimentodeletado(codmultreceb);
                });

                return false; // True = Repeat again, False = Stop the timer
            });
        }

        /// <summary>
        /// Asks the server whether the receipt was deleted. If that is not confirmed, it queues the
        /// receipt for a later sync, then reports success and returns to MainPage.
        /// </summary>
        private async void confirmastatusrecebimentodeletado(string recebmult)
        {
            // Stays NAO unless the server reports DELETADO; errors in the try block also leave it
            // NAO.
            this.statusrecebdeletado = "NAO";
            try
            {
                //limpa os pedidos que estavam aguardando confirmação
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                var dbpedidosnaoatualizados = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", recebmult);
                foreach (var pedidosnaoatualizado in dbpedidosnaoatualizados)
                {
                    con.AbrirConSqLite();
                    var pedidorem = con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(pedidosnaoatualizado.Id);
                    con.consqlite.Delete(pedidorem);
                }
                // tipo=r is sent with the domain and seller id stored by
                // apagadadosrecebimentonuvem.
                var uri = this.DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + this.idvendedorconfig + "&idprocedimento=" + recebmult + "&tipo=r";
                var responseStringstatuspedido = await _client.GetStringAsync(uri);
                // A literal "null" body is treated as no status, so the flag stays NAO.
                if (responseStringstatuspedido != "null")
                {
                    // Any single entry with Status DELETADO is enough to mark the receipt as
                    // deleted.
                    var itensestoque = JsonConvert.DeserializeObject<System.Collections.Generic.List<SQLiteStatusJson>>(responseStringstatuspedido);
                    foreach (var dadosestoquenuvem in itensestoque)
                    {
                        if (dadosestoquenuvem.Status == "DELETADO")
                        {
                            this.statusrecebdeletado = "SIM";
                        }
                    }
                }
            }
            catch { }

            // Unconfirmed deletions, including ones where the request or parse failed, get a queue
            // row of type EM. The id must be numeric text, since Convert.ToInt32 throws otherwise.
            if (this.statusrecebdeletado != "SIM")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                Conexao.pedidosnaoatualizadosnuvem tb = new Conexao.pedidosnaoatualizadosnuvem();
                tb.idrecebmult = Convert.ToInt32(recebmult);
                tb.tipo = "EM";
                con.consqlite.Insert(tb);
            }
            // The success message is shown whether the deletion was confirmed or only queued.
            await DisplayAlert("Desfazer Quitação", "Operação Realizada Com Sucesso!", "OK");
            con.AtivaTempoOcioso();
            // MainPage is pushed before the popup is removed.
            await Navigation.PushAsync(new MainPage());
            await PopupNavigation.Instance.PopAsync(true);
        }

        // Classe Usada na roitno da exclusao de pedidos
        public class SQLiteStatusJson
        {
            /// <summary>
            /// Filled by Newtonsoft's name matching from the status response; only Status is read
            /// here.
            /// </summary>
            public string IdPedido { get; set; }
            public string Status { get; set; }
            public string IdRecebMult { get; set; }
        }
    }
}
