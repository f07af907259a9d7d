/*
 * Drives a receivables screen backed by a local SQLite store. Three tab buttons rebind the list to
 * a ContasReceberConsultaViewModel with different flags, and the active tab is remembered only by
 * which button's text is DarkBlue, which the client search reads back. Paying takes the next
 * ID_RECEBMULT counter value, writes a PENDENTE recebimentomult row and tags every selected
 * account with it before opening PagamentoPepino. Undoing a settlement clears one group locally,
 * calls the cloud delete endpoint, and five seconds later checks the cloud status, recording a
 * not-updated row unless deletion is confirmed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using SysaVan.Models;
using SysaVan.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GerenciadorContasReceber
    {
        /// <summary>
        /// Shared SQLite and history helper; every method calls AbrirConSqLite on it before
        /// touching a table.
        /// </summary>
        Conexao con = new Conexao();

        /// <summary>
        /// Seller id sent to the cloud endpoints. It is set in apagadadosrecebimentonuvem and read
        /// again by confirmastatusrecebimentodeletado, so that call order matters.
        /// </summary>
        string idvendedorconfig;
        /// <summary>
        /// One HttpClient instance serves both cloud requests made from this page.
        /// </summary>
        readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Cloud base address, defaulted and overridden from config_sistema in
        /// apagadadosrecebimentonuvem, then reused by the status check.
        /// </summary>
        string DominioPadrao;
        /// <summary>
        /// "SIM" only when the cloud status reply lists a DELETADO entry; reset to "NAO" at the
        /// start of every status check.
        /// </summary>
        string statusrecebdeletado;
        /// <summary>
        /// "tablet" or "celular", taken from the last config_sistema row. It stays null when the
        /// table is empty, which leaves the default labels in place.
        /// </summary>
        string layouttela;

        /// <summary>
        /// Id of the receipt group being created by the payment button, taken from the ID_RECEBMULT
        /// counter row.
        /// </summary>
        int numeronovorecebmult;
        /// <summary>
        /// Shape of each element in the JSON array returned by confirmastatusprocedimento.php; only
        /// Status is read.
        /// </summary>
        public class SQLiteStatusJson
        {
            public string IdPedido { get; set; }
            public string Status { get; set; }
            public string IdRecebMult { get; set; }
        }

        public GerenciadorContasReceber()
        {
            InitializeComponent();
            // Runs before anything is bound, so no account stays marked as selected from an
            // earlier visit and the payment button sees only selections made on this screen.
            DesmarcarTodasAsContas();

            picker.SelectedIndex = 0;

            try
            {

                // Starts on the open-accounts view: empty search text and both flags "NAO", the
                // same arguments the open tab uses.
                BindingContext = new ContasReceberConsultaViewModel("", "NAO", "NAO");

            }



            catch { }

            con.AbrirConSqLite();
            // CreateTable makes sure the table exists before the query, so a fresh database
            // returns no rows instead of failing.
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var listaconfig = con.consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema");

            // Every row overwrites layouttela, so with several config rows only the last one
            // counts.
            foreach (var item in listaconfig)
            {
                if (item.TamanhoLayout == "tablet")
                {
                    layouttela = "tablet";
                }
                else
                {
                    layouttela = "celular";
                }
            }

            // The compact layout shortens two button labels and narrows the search box.
            if (layouttela == "celular")
            {
                btpepinosultimaviagem.Text = "Ult. Cob";
                btpepinosrecebidos.Text = "Recebido";
                EditPesquisareceberporcliente.WidthRequest = 250;
                stackpesquisa.Padding = new Thickness(10, 0, 10, 0);
            }

            // Highlights the open tab. The DarkBlue text colour set here is the state that
            // pesquisacontaporcliente reads to tell which tab is active.
            bttodospepinosaberto.TextColor = Color.DarkBlue;
            framebtaberto.BackgroundColor = Color.White;
            bttodospepinosaberto.BackgroundColor = Color.White;

            btpepinosultimaviagem.TextColor = Color.White;
            framebtultimaviagem.BackgroundColor = Color.Transparent;
            btpepinosultimaviagem.BackgroundColor = Color.Transparent;

            btpepinosrecebidos.TextColor = Color.White;
            framebtpepinorecebido.BackgroundColor = Color.Transparent;
            btpepinosrecebidos.BackgroundColor = Color.Transparent;
        }

        async void clickbotaopepinosfixos(object sender, EventArgs args)
        {

            // The current page is removed from the stack before the new page is pushed.
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new ConsFixoPepinos());

        }

        void Entry_Completed(object sender, EventArgs e)
        {
            pesquisacontaporcliente();
        }

        void consultapepinosultimaviagem(object sender, EventArgs args)
        {

            try
            {
                con.RegistraHistorico("consultapepinosultimaviagem tela gerenciadorcontareceber");

                // Third flag "SIM" selects the last-trip view; the search text stays empty.
                BindingContext = new ContasReceberConsultaViewModel("", "NAO", "SIM");

                bttodospepinosaberto.TextColor = Color.White;
                framebtaberto.BackgroundColor = Color.Transparent;
                bttodospepinosaberto.BackgroundColor = Color.Transparent;

                btpepinosultimaviagem.TextColor = Color.DarkBlue;
                framebtultimaviagem.BackgroundColor = Color.White;
                btpepinosultimaviagem.BackgroundColor = Color.White;

                btpepinosrecebidos.TextColor = Color.White;
                framebtpepinorecebido.BackgroundColor = Color.Transparent;
                btpepinosrecebidos.BackgroundColor = Color.Transparent;
            }

            catch { }

        }

        void consultatodospepinosaberto(object sender, EventArgs args)
        {
            try
            {
                con.RegistraHistorico("consultatodospepinosaberto tela gerenciadorcontareceber");

                BindingContext = new ContasReceberConsultaViewModel("", "NAO", "NAO");

                bttodospepinosaberto.TextColor = Color.DarkBlue;
                framebtaberto.BackgroundColor = Color.White;
                bttodospepinosaberto.BackgroundColor = Color.White;

                btpepinosultimaviagem.TextColor = Color.White;
                framebtultimaviagem.BackgroundColor = Color.Transparent;
                btpepinosultimaviagem.BackgroundColor = Color.Transparent;

                btpepinosrecebidos.TextColor = Color.White;
                framebtpepinorecebido.BackgroundColor = Color.Transparent;
                btpepinosrecebidos.BackgroundColor = Color.Transparent;
            }

            catch { }

        }

        void consultapepinosrecebidos(object sender, EventArgs args)
        {

            try
            {
                con.RegistraHistorico("consultapepinosrecebidos tela gerenciadorcontareceber");

                // Second flag "SIM" selects the received view.
                BindingContext = new ContasReceberConsultaViewModel("", "SIM", "NAO");

                bttodospepinosaberto.TextColor = Color.White;
                framebtaberto.BackgroundColor = Color.Transparent;
                bttodospepinosaberto.BackgroundColor = Color.Transparent;

                btpepinosultimaviagem.TextColor = Color.White;
                framebtultimaviagem.BackgroundColor = Color.Transparent;
                btpepinosultimaviagem.BackgroundColor = Color.Transparent;

                btpepinosrecebidos.TextColor = Color.DarkBlue;
                framebtpepinorecebido.BackgroundColor = Color.White;
                btpepinosrecebidos.BackgroundColor = Color.White;
            }

            catch { }
        }

        /// <summary>
        /// Sets selecionado to "NAO" on every contas_receber row, reloading each row by Id before
        /// updating it.
        /// </summary>
        void DesmarcarTodasAsContas()
        {
            con.AbrirConSqLite();

            con.consqlite.CreateTable<Conexao.contas_receber>();

            var lista = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber");

            foreach (var item in lista)
            {
                con.AbrirConSqLite();
                var editar = con.consqlite.Get<Conexao.contas_receber>(item.Id);
                editar.selecionado = "NAO";
                con.consqlite.Update(editar);

            }


        }

        void pesquisacontaporcliente()
        {
            try
            {
                con.RegistraHistorico("pesquisareceberporcliente tela gerenciadorcontareceber");
                // Each check rebinds with the same search text and the flags of the tab whose
                // button text is DarkBlue. If the colours were changed elsewhere so that no tab is
                // DarkBlue, the binding is left as it was.
                if (bttodospepinosaberto.TextColor == Color.DarkBlue)
                {
                    BindingContext = new ContasReceberConsultaViewModel(EditPesquisareceberporcliente.Text, "NAO", "NAO");
                }

                if (btpepinosultimaviagem.TextColor == Color.DarkBlue)
                {
                    BindingContext = new ContasReceberConsultaViewModel(EditPesquisareceberporcliente.Text, "NAO", "SIM");

                }

                if (btpepinosrecebidos.TextColor == Color.DarkBlue)
                {
                    BindingContext = new ContasReceberConsultaViewModel(EditPesquisareceberporcliente.Text, "SIM", "NAO");
                }
            }

            catch { }
        }

        void pesquisareceberporcliente(object sender, EventArgs args)
        {
            pesquisacontaporcliente();
        }

        /// <summary>
        /// Tapping an item looks up local accounts whose id_recebimento_firebird matches the tapped
        /// item's id. It opens a PopMenuContaReceber, passing the receipt group id, only for rows
        /// already marked received.
        /// </summary>
        async void SelecionaConta(object sender, ItemTappedEventArgs e)
        {
            var InfoPedido = e.Item as ContasReceberConsulta;

            con.RegistraHistorico("SelecionaConta tela gerenciadorcontareceber id " + InfoPedido.idcontareceber);

            string refpedido = InfoPedido.idcontareceber;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            var lista = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_firebird = ?", refpedido);


            // One popup is pushed per matching received row. With no match, or only unreceived
            // rows, nothing opens.
            foreach (var item in lista)
            {
                if (item.recebido == "SIM")
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopMenuContaReceber(InfoPedido.DadosPedido,
                                item.id_recebimento_mult.ToString()), true);
                }


            }

        }

        /// <summary>
        /// Undoes the settlement of a whole receipt group (id_recebimento_mult). Accounts return to
        /// unreceived with zero paid, and every local record tied to the group is deleted before
        /// the cloud side is asked to do the same.
        /// </summary>
        async void desfazerquitacaopepino(string idmultreceb)
        {

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            var resultadoconsultaconta = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", idmultreceb);
            string autorizadodesfazer = "SIM";
            // With more than one account in the group the user must confirm, because the whole
            // group is undone. With zero or one account the undo proceeds without asking, even
            // when no rows matched.
            if (resultadoconsultaconta.Count > 1)
            {
                autorizadodesfazer = "NAO";
                // DisplayAlert returns a bool, so its text is "True" or "False"; only "True"
                // authorises the undo.
                string RespostaDesfazer = (await DisplayAlert("Atenção", "Pepino Quitado Com Outros Pepinos, irá desfazer a quitação de todos. Deseja Continuar?", "Sim", "Não")).ToString(); ;

                if (RespostaDesfazer.ToString() == "True")
                {
                    autorizadodesfazer = "SIM";
                }
            }

            if (autorizadodesfazer == "SIM")
            {
                con.RegistraHistorico("desfazer quitacao pepino tela gerenciadorcontareceber");
                // Each account is reloaded by Id and updated one at a time.
                foreach (var item in resultadoconsultaconta)
                {
                    con.AbrirConSqLite();
                    var editar = con.consqlite.Get<Conexao.contas_receber>(item.Id);
                    editar.recebido = "NAO";
                    editar.valor_quitado = 0;
                    con.consqlite.Update(editar);

                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();

                // Payment entries are matched by numeroorigem equal to the group id and origem
                // RECEBIMENTO, so money, cheque, card and deposit records from other origins stay
                // untouched.
                var listaremover = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = ?"
                                + " and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var item in listaremover)
                {
                    con.AbrirConSqLite();
                    var deleta = con.consqlite.Get<Conexao.dinheiro>(item.Id);
                    con.consqlite.Delete(deleta);

                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();

                var listaremovercheque = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = ?"
                                + " and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var item in listaremovercheque)
                {
                    con.AbrirConSqLite();
                    var deleta = con.consqlite.Get<Conexao.cheque>(item.Id);
                    con.consqlite.Delete(deleta);

                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();

                var listaremovercart = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = ?"
                                + " and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var item in listaremovercart)
                {
                    con.AbrirConSqLite();
                    var deleta = con.consqlite.Get<Conexao.cartaobancario>(item.Id);
                    con.consqlite.Delete(deleta);

                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();

                var listaremoverdeposito = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = ?"
                                + " and origem like 'RECEBIMENTO'", idmultreceb);
                foreach (var item in listaremoverdeposito)
                {
                    con.AbrirConSqLite();
                    var deleta = con.consqlite.Get<Conexao.depositobancario>(item.Id);
                    con.consqlite.Delete(deleta);

                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.recebimentomult>();

                // Removes the group header row itself, created by clickbotaopagamento.
                var listaremovermultreceb = con.consqlite.Query<Conexao.recebimentomult>("select * from recebimentomult where idrecebimentomult = ?",
                idmultreceb);
                foreach (var item in listaremovermultreceb)
                {
                    con.AbrirConSqLite();
                    var deleta = con.consqlite.Get<Conexao.recebimentomult>(item.Id);
                    con.consqlite.Delete(deleta);

                }



                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();

                // Clears any earlier not-updated marker for this group;
                // confirmastatusrecebimentodeletado may add a new one after checking the cloud.
                var listaremovernaoatualizado = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?",
                idmultreceb);
                foreach (var item in listaremovernaoatualizado)
                {
                    con.AbrirConSqLite();
                    var deleta = con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(item.Id);
                    con.consqlite.Delete(deleta);

                }

                // Runs last, after all local changes are done; it is async void, so this method
                // does not wait for it to finish.
                apagadadosrecebimentonuvem(idmultreceb);
            }
        }
        /// <summary>
        /// Sends the delete request for the group to the cloud, then schedules the status check.
        /// Any request failure is swallowed, and the check still runs.
        /// </summary>
        async void apagadadosrecebimentonuvem(string codmultreceb)
        {
            // Defaults apply when config_sistema has no rows; the seller id then goes out as "0".
            idvendedorconfig = "0";
            DominioPadrao = "https://servidor-nuvem.example";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var listaconfig = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

            foreach (var item2 in listaconfig)
            {
                // The cloud address is replaced only when the stored domain is longer than 5
                // characters. A null DominioNuvem keeps the default address. With several
                // config rows, the last one decides the domain and the seller id.
                if (item2.DominioNuvem?.Length > 5)
                {
                    DominioPadrao = item2.DominioNuvem;
                }

                // Replaced on every row with no length check, so the last row's seller id is used.
                idvendedorconfig = item2.id_vendedor.ToString();
            }

            try
            {
                string endereco = DominioPadrao + "/deletadadosmultreceb.php?id=" + codmultreceb + "&idvendedor=" + idvendedorconfig;

                // The response body is not read; whether the delete worked is learned later from
                // the status endpoint.
                string textoresultado = await _client.GetStringAsync(endereco);

            }
            catch
            {

            }

            // Fires once after five seconds, because the callback returns false. The check is
            // marshalled to the main thread because it shows alerts and navigates.
            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    confirmastatusrecebimentodeletado(codmultreceb);
                });
                return false;
            });
        }

        /// <summary>
        /// Relies on DominioPadrao and idvendedorconfig having been set by
        /// apagadadosrecebimentonuvem. It removes old not-updated rows for the group, then asks the
        /// cloud for the group's status, with tipo=r.
        /// </summary>
        async void confirmastatusrecebimentodeletado(string recebmult)
        {
            statusrecebdeletado = "NAO";
            try
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();

                var listaremovernaoatualizado = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?",
                recebmult);
                foreach (var item in listaremovernaoatualizado)
                {
                    con.AbrirConSqLite();
                    var deleta = con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(item.Id);
                    con.consqlite.Delete(deleta);

                }

                string endereco = DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + idvendedorconfig + "&idprocedimento="
                     + recebmult + "&tipo=r";

                string textoresultado = await _client.GetStringAsync(endereco);

                // A body of the literal text "null" means no status is known, and the flag stays
                // "NAO".
                if (textoresultado != "null")
                {
                    var resultado = JsonConvert.DeserializeObject<List<SQLiteStatusJson>>(textoresultado);


                    foreach (var item in resultado)
                    {

                        // One DELETADO entry anywhere in the list is enough to count the group as
                        // deleted.
                        if (item.Status == "DELETADO")
                        {
                            statusrecebdeletado = "SIM";
                        }

                    }

                }


            }
            catch
            {

            }

            // Reached on a "null" reply, a reply without DELETADO, or any exception during the
            // request or parsing. A row with tipo "EM" then records the group as not updated in
            // the cloud. recebmult must be numeric text, since Convert.ToInt32 parses it.
            if (statusrecebdeletado != "SIM")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();

                Conexao.pedidosnaoatualizadosnuvem dados = new Conexao.pedidosnaoatualizadosnuvem();
                dados.idrecebmult = Convert.ToInt32(recebmult);
                dados.tipo = "EM";

                con.consqlite.Insert(dados);
            }

            // The success message and return to MainPage happen whether or not the cloud confirmed
            // the deletion.
            await DisplayAlert("Desfazer Quitação", "Operação Realizada Com Sucesso!", "OK");
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());



        }
        async void voltar(object sender, EventArgs args)
        {
            con.RegistraHistorico("voltar tela gerenciadorcontareceber");
            con.AtivaTempoOcioso();
            // Goes to MainPage by pushing a new page, not by popping this one.
            await Navigation.PushAsync(new MainPage());

        }

        /// <summary>
        /// Creates a receipt group for the selected accounts and opens payment for it, or refuses
        /// if the selection spans clients.
        /// </summary>
        async void clickbotaopagamento(object sender, EventArgs args)
        {
            int idclienteregistro = 0;
            con.RegistraHistorico("clickbotaopagamento tela gerenciadorcontareceber");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();

            var lista = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where selecionado like 'SIM'");


            // The client id comes from the last selected row and stays 0 when nothing is selected.
            foreach (var item in lista)
            {
                idclienteregistro = item.id_cliente_firebird;
            }

            string registrontapego = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.controle>();

            var listacontrole = con.consqlite.Query<Conexao.controle>("select * from controle where campo = 'ID_RECEBMULT'");
            // Increments the stored counter and writes it back. For example, a stored Valor of
            // 10000004 yields group id 10000005. If several counter rows exist, each is
            // incremented and the last one decides the id.
            foreach (var itemresultado in listacontrole)
            {
                registrontapego = "SIM";
                numeronovorecebmult = itemresultado.Valor + 1;

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                var editar = con.consqlite.Get<Conexao.controle>(itemresultado.Id);
                editar.Valor = numeronovorecebmult;
                con.consqlite.Update(editar);
            }

            // Without a counter row, one is seeded with 9999999 and that value is used directly,
            // so the next payment gets 10000000.
            if (registrontapego == "NAO")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                Conexao.controle dados = new Conexao.controle
                {
                    Campo = "ID_RECEBMULT",
                    Valor = 9999999
                };
                con.consqlite.Insert(dados);

                numeronovorecebmult = 9999999;

            }

            string registroclientediferente = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.recebimentomult>();
            Conexao.recebimentomult dadosrecebmult = new Conexao.recebimentomult
            {
                idrecebimentomult = numeronovorecebmult,

                idcliente = idclienteregistro,

                status = "PENDENTE",

                nuvematualizada = "NAO",
            };
            // The header and the account tags are written before the client check below, so a
            // refused selection has still used up an id and left a PENDENTE row.
            con.consqlite.Insert(dadosrecebmult);

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();

            var listaalterar = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where selecionado like 'SIM'");


            foreach (var itemv in listaalterar)
            {
                con.AbrirConSqLite();
                var editar = con.consqlite.Get<Conexao.contas_receber>(itemv.Id);
                editar.id_recebimento_mult = numeronovorecebmult;
                con.consqlite.Update(editar);

                // Any selected account whose client differs from the one taken from the last row
                // marks the selection as mixed.
                if (idclienteregistro != itemv.id_cliente_firebird)
                {
                    registroclientediferente = "SIM";
                }
            }

            if (registroclientediferente == "SIM")
            {
                await DisplayAlert("Atenção", "Não é permitido selecionar contas de clientes diferentes!", "OK");
            }
            else
            {
                // PagamentoPepino receives the new group id as text.
                await Navigation.PushAsync(new PagamentoPepino(numeronovorecebmult.ToString()));
            }
        }
    }
}
