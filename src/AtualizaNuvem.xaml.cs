/*
 * Sends one locally stored change (a closed order, a new order, a transferred order, a received
 * payment or an edited client) from the SQLite database to a web host, confirms it, and then
 * leaves the page. The constructor waits one second, reads the host and seller id from
 * config_sistema, and calls one of the enviajson senders. Each sender reads SQLite rows,
 * serializes them with Json.NET and POSTs or GETs them to PHP endpoints. Three seconds later
 * ConfirmaStatusProcedimento asks the host which parts it recorded and sets the shared
 * statussincronizacao field. registra_sucesso_erro_nuvem then updates local flags or queues the
 * item in pedidosnaoatualizadosnuvem for another try. Except for client edits, leaving the page
 * also replays that queue, and those replays do not close anything because ExecutaFecharTela is
 * NAO by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtualizaNuvem : ContentPage
    {
        /// <summary>
        /// Shared SQLite helper for the whole page. Every query in this class first calls
        /// AbrirConSqLite and then CreateTable on the table it reads, so a table that does not
        /// exist yet is created empty instead of making the query fail.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// One row per item of a closed order, posted to itenspedidofechadosac.php. Every row
        /// carries the order's status and totals as well as its own quantities. All values are
        /// strings, and decimal commas are turned into dots before they are stored here.
        /// </summary>
        public class jsonitenspedido
        {
            public string IdPedido { get; set; }
            public string IdItemFirebird { get; set; }
            public string IdProduto { get; set; }
            public string IdGrade { get; set; }
            public string QuantDev { get; set; }
            public string QuantBri { get; set; }
            public string IdCarga { get; set; }
            public string IdVendedor { get; set; }
            public string StatusPedido { get; set; }
            public string TotalPepinoPedido { get; set; }
            public string TotalVendaPedido { get; set; }
            public string TotalComissaoPedido { get; set; }
            public string TotalDinheiroPedido { get; set; }
            public string TotalChequePedido { get; set; }
            public string TotalCartaoPedido { get; set; }
            public string TotalDepositoPedido { get; set; }

        }
        /// <summary>
        /// One row per item of a new order, posted to itenspedidonovosac.php. QuantEnt is filled
        /// from the item's quantconferida, and ValorUnit holds the unit price with its decimal
        /// comma replaced by a dot.
        /// </summary>
        public class jsonitenspedidonovos
        {
            public string IdPedido { get; set; }
            public string IdItemFirebird { get; set; }
            public string IdProduto { get; set; }
            public string IdGrade { get; set; }
            public string QuantEnt { get; set; }
            public string QuantBri { get; set; }
            public string IdCarga { get; set; }
            public string IdVendedor { get; set; }
            public string ValorUnit { get; set; }

        }
        /// <summary>
        /// One row per order and client pair, posted to pedidonovosac.php. Client text fields that
        /// are too short hold the placeholders VAZIO, VV or 0 set in enviajsonpedidonovo, so the
        /// host gets a value instead of an empty string.
        /// </summary>
        public class jsonpedidosnovos
        {
            public string IdPedido { get; set; }
            public string DataRetorno { get; set; }
            public string IdCliente { get; set; }
            public string CliNome { get; set; }
            public string CliEndereco { get; set; }
            public string CliNumero { get; set; }
            public string CliComplemento { get; set; }
            public string CliBairro { get; set; }
            public string CliCidade { get; set; }
            public string CliUF { get; set; }
            public string CliCep { get; set; }
            public string CliReferencia { get; set; }
            public string CliCPF { get; set; }
            public string CliObs { get; set; }
            public string IdCarga { get; set; }
            public string IdVendedor { get; set; }
            public string TotalVenda { get; set; }
            public string TotalBrinde { get; set; }
            public string IdClienteFirebird { get; set; }
            public string Telefone { get; set; }
            public string Celular { get; set; }
            public string RefComercial { get; set; }
            public string TelRefComercial { get; set; }
        }
        /// <summary>
        /// One payment line of a closed order. tipo is D for dinheiro, C for cheque, R for
        /// cartaobancario and E for depositobancario, as set in enviajsonfechamento.
        /// </summary>
        public class jsonpgto
        {
            public string IdPedido { get; set; }
            public string tipo { get; set; }
            public string valor { get; set; }
            public string IdCarga { get; set; }
            public string IdVendedor { get; set; }

        }
        public class jsonpepinorecebido
        {
            public string IdPedido { get; set; }
            public string IdVendedor { get; set; }
            public string ValorDinheiro { get; set; }
            public string ValorCheque { get; set; }
            public string ValorCartao { get; set; }
            public string ValorDeposito { get; set; }

        }
        /// <summary>
        /// One row per account settled by a received payment. Each row repeats the payment's cash,
        /// cheque, card, deposit and vale totals, and adds the settled account's id and the amount
        /// settled on it.
        /// </summary>
        public class jsonrecebmult
        {
            public string IdRecebMult { get; set; }
            public string ValorDinheiro { get; set; }
            public string ValorCheque { get; set; }
            public string ValorCartao { get; set; }
            public string ValorDeposito { get; set; }
            public string IdCliente { get; set; }
            public string IdRecebimento { get; set; }
            public string ValorQuitado { get; set; }
            public string ValorVale { get; set; }

        }
        /// <summary>
        /// Payload for a transferred order: the order id, the seller and the new return date read
        /// from pedido.data_retorno.
        /// </summary>
        public class jsonpedidotransferido
        {
            public string IdPedido { get; set; }
            public string IdVendedor { get; set; }
            public string NovaDataRetorno { get; set; }
        }
        /// <summary>
        /// Payload for an edited client. It carries both the local SQLite id and the
        /// idclientefirebird, and both ids are also sent in the query string.
        /// </summary>
        public class jsonclientesalterados
        {
            public string Idclientesqlite { get; set; }
            public string Idclientefirebird { get; set; }
            public string Nome { get; set; }
            public string Endereco { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string Bairro { get; set; }
            public string Cidade { get; set; }
            public string UF { get; set; }
            public string Cep { get; set; }
            public string Referencia { get; set; }
            public string CPF { get; set; }
            public string Obs { get; set; }
            public string Telefone { get; set; }
            public string Celular { get; set; }
        }
        /// <summary>
        /// Shape of one entry in the confirmastatusprocedimento.php reply. The confirmation reads
        /// only Status; IdPedido and IdRecebMult are deserialized but not checked.
        /// </summary>
        public class SQLiteStatusJson
        {
            public string IdPedido { get; set; }
            public string Status { get; set; }
            public string IdRecebMult { get; set; }
        }
        /// <summary>
        /// Id passed to the constructor. It is the order's idpedidofirebird for F, N and T, the
        /// recebimentomult id for P, and the client's SQLite Id for C.
        /// </summary>
        private string idcodigonuvem;
        /// <summary>
        /// Operation code from the constructor. It chooses the sender, the verification kind, and
        /// whether closing pops back (C) or pushes MainPage (anything else).
        /// </summary>
        private string tipooperacao;
        private string idpedidonosqlite;
        /// <summary>
        /// Load id of the last order read by enviajsonfechamento or enviajsonpedidonovo, stamped on
        /// every payload row. As a field it keeps its value between calls, so a lookup that finds
        /// no order row reuses the previous load id.
        /// </summary>
        private string idcargapedido;
        /// <summary>
        /// Seller id from config_sistema. It stays "0" if that table has no rows, and it is sent as
        /// idvendedor on every request.
        /// </summary>
        private string idvendedorconfig;
        /// <summary>
        /// Status of the closed order, copied into every item row. The local of the same name in
        /// ConfirmaStatusProcedimento hides this field, so the confirmation does not touch it.
        /// </summary>
        private string statuspedidofechado;
        /// <summary>
        /// Order totals read by enviajsonfechamento, already in dot-decimal text. They are copied
        /// into every item row, and like idcargapedido they persist between calls.
        /// </summary>
        private string TotalPepino;
        private string TotalVenda;
        private string TotalComissao;
        private string TotalDinheiro;
        private string TotalCheque;
        private string TotalCartao;
        private string TotalDeposito;
        /// <summary>
        /// Set to SIM by a DELETADO reply during confirmation. It is reset to NAO after each reply
        /// arrives, so a previous confirmation cannot leak into the next one.
        /// </summary>
        private string statuspedidodeletado;
        /// <summary>
        /// SUCESSO or FALHA. ConfirmaStatusProcedimento writes it and registra_sucesso_erro_nuvem
        /// reads it within the same synchronous stretch, so the result belongs to the confirmation
        /// that just finished.
        /// </summary>
        private string statussincronizacao;
        /// <summary>
        /// Id this page was opened for. The retry pass skips queue rows with this idpedido because
        /// that change was just sent and confirmed.
        /// </summary>
        private string PrimeiroCodigo;
        /// <summary>
        /// Verification kind sent as tipo to the host: p for order work, r for received payments
        /// and quittance deletions, c for clients, and empty for unknown codes.
        /// </summary>
        private string tipoparaverificacao;
        /// <summary>
        /// Id used by the retry pass for the confirmation: idpedido for kind p, idrecebmult for
        /// kind r. Any other kind leaves the value from the previous row in place.
        /// </summary>
        private string codigoparaverificaprocedimento;
        /// <summary>
        /// Base URL for every endpoint. It starts as the built-in host and is replaced by
        /// config_sistema.DominioNuvem when that value is longer than five characters, so an empty
        /// or very short setting falls back to the default.
        /// </summary>
        private string DominioPadrao;
        /// <summary>
        /// SIM until the page has started closing. fechatela sets NAO before it replays the queue,
        /// which stops those replayed confirmations from closing or navigating again.
        /// </summary>
        private string ExecutaFecharTela;
        /// <summary>
        /// Shared client for the GET requests (deletions and confirmation). The POST senders create
        /// their own HttpClient for each call.
        /// </summary>
        readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// codparasincronizar is the id described for idcodigonuvem and tipo is F, P, N, T or C.
        /// Nothing runs here after InitializeComponent except field setup; the sync itself is
        /// deferred to a timer.
        /// </summary>
        public AtualizaNuvem(string codparasincronizar, string tipo)
        {
            InitializeComponent();
            PrimeiroCodigo = codparasincronizar;
            idcodigonuvem = codparasincronizar;
            tipooperacao = tipo;
            ExecutaFecharTela = "SIM";
            // Runs the body a single time, one second after construction, on the main thread
            // through BeginInvokeOnMainThread, so the database work and later navigation happen on
            // the UI thread.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Exceptions raised by a sender are swallowed in the sender or here, so the
                    // confirmation below still runs and can queue the operation.
                    try {
                        // Defaults used when config_sistema is empty: seller "0" and the built-in
                        // host.
                        idvendedorconfig = "0";
                        DominioPadrao = "https://sync-host.example";
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        // With several config rows the last one wins for id_vendedor.
                        // DominioPadrao takes the last row whose DominioNuvem has more than five
                        // characters; a null DominioNuvem compares false and keeps the earlier
                        // value.
                        foreach (var item in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema")) {
                            if (item.DominioNuvem?.Length > 5)
                            {
                                DominioPadrao = item.DominioNuvem;
                            }
                            idvendedorconfig = item.id_vendedor.ToString();
                        }

                        // The senders are async void, so each returns at its first await. The
                        // confirmation below is scheduled while their HTTP calls are still in
                        // flight and does not wait for them.
                        if (tipooperacao == "F") {//Sincroniza Fechamento Pedido
                            enviajsonfechamento(idcodigonuvem);
                        }
                        if (tipooperacao == "P") {//Sincroniza Pepino Recebido
                            enviajsoncontarecebida(idcodigonuvem);
                        }
                        if (tipooperacao == "N") {//Sincroniza Pedido Novo
                            enviajsonpedidonovo(idcodigonuvem);
                        }
                        if (tipooperacao == "T") {//Sincroniza Pedido Transferido
                            enviajsonpedidotransferido(idcodigonuvem);
                        }
                        if (tipooperacao == "C") {//Sincroniza Cliente Alterado
                            enviajsonclientealterado(idcodigonuvem);
                        }
                    }
                    catch { }

                    // Maps the operation to the verification kind the host expects: F, N and T
                    // become p, C becomes c, and P becomes r. Any other code leaves an empty kind,
                    // which matches no branch in the confirmation, so its result stays FALHA.
                    tipoparaverificacao = "";
                    if (tipooperacao == "F") { tipoparaverificacao = "p"; }
                    if (tipooperacao == "N") { tipoparaverificacao = "p"; }
                    if (tipooperacao == "T") { tipoparaverificacao = "p"; }
                    if (tipooperacao == "C") { tipoparaverificacao = "c"; }
                    if (tipooperacao == "P") { tipoparaverificacao = "r"; }
                    // Passes idcodigonuvem directly, because the constructor id is already the
                    // right kind of id for each operation. origem is the raw operation code that
                    // decides how the reply is judged and which local table is updated.
                    VerificaStatusProcedimento(idvendedorconfig, idcodigonuvem, tipoparaverificacao, tipooperacao);

                });

                return false; // runs again, or false to stop
            });
        }

        /// <summary>
        /// Exit used after a client edit confirmation. It pops back to the previous page and does
        /// not replay the pending queue or call AtivaTempoOcioso, unlike fechatela.
        /// </summary>
        async void fechatelaOrigemCliente()
        {
            await Navigation.PopAsync();
        }
        /// <summary>
        /// Replays the pending queue. For each queued order or payment it calls the matching sender
        /// and schedules a confirmation, and then resends clients still flagged NAO.
        /// </summary>
        void verificapedidosnaoatualizadosnuvem()
        {
            //Lista pedidos pendentes de envio
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
            // The rows are read into a list before the loop. The confirmations started below run
            // three seconds later and delete or re-insert queue rows, so they do not change this
            // pass.
            List<Conexao.pedidosnaoatualizadosnuvem> pedidosparaenvio = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem");
            foreach (var item in pedidosparaenvio)
            {
                // Skips the change this page was opened for. Example: opened with order 120, a
                // queued F row with idpedido 120 is not sent again in this pass.
                if (PrimeiroCodigo != item.idpedido.ToString())
                {

                    try
                    {
                        if (item.tipo == "F")
                        {
                            enviajsonfechamento(item.idpedido.ToString());
                        }
                        if (item.tipo == "P")
                        {
                            // Payment rows are keyed by idrecebmult rather than idpedido, so that
                            // column is the id passed on.
                            enviajsoncontarecebida(item.idrecebmult.ToString());
                        }
                        if (item.tipo == "N")
                        {
                            enviajsonpedidonovo(item.idpedido.ToString());
                        }
                        if (item.tipo == "T")
                        {
                            enviajsonpedidotransferido(item.idpedido.ToString());
                        }
                        // The three deletion codes share one sender, which picks the endpoint from
                        // the code itself.
                        if (item.tipo == "EF" || item.tipo == "ET" || item.tipo == "EN")
                        {
                            enviajsonpedidodeletar(item.idpedido.ToString(), item.tipo);
                        }
                        if (item.tipo == "EM")
                        {
                            enviajsonquitacaodeletar(item.idrecebmult.ToString());
                        }
                    }
                    catch { }

                    // Same mapping as in the constructor, extended with the deletion codes: EF, ET
                    // and EN are checked as orders (p) and EM as a payment (r).
                    tipoparaverificacao = "";
                    if (item.tipo == "F") { tipoparaverificacao = "p"; }
                    if (item.tipo == "N") { tipoparaverificacao = "p"; }
                    if (item.tipo == "T") { tipoparaverificacao = "p"; }
                    if (item.tipo == "P") { tipoparaverificacao = "r"; }
                    if (item.tipo == "EF") { tipoparaverificacao = "p"; }
                    if (item.tipo == "ET") { tipoparaverificacao = "p"; }
                    if (item.tipo == "EN") { tipoparaverificacao = "p"; }
                    if (item.tipo == "EM") { tipoparaverificacao = "r"; }

                    // Order-like kinds are confirmed by idpedido and payment kinds by idrecebmult,
                    // matching the columns registra_sucesso_erro_nuvem later uses to find and
                    // delete the queue row.
                    if (tipoparaverificacao == "p") { codigoparaverificaprocedimento = item.idpedido.ToString(); }
                    if (tipoparaverificacao == "r") { codigoparaverificaprocedimento = item.idrecebmult.ToString(); }

                    // item.tipo is passed as origem, so registra_sucesso_erro_nuvem re-queues a
                    // failed row under the same code it had.
                    VerificaStatusProcedimento(idvendedorconfig, codigoparaverificaprocedimento, tipoparaverificacao, item.tipo);
                }
            }

            //Lista clientes pendentes de envio
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientesalterados>();
            // LIKE without wildcards works as an equality test that ignores ASCII case, so rows
            // whose flag is NAO in any letter case are selected.
            List<Conexao.clientesalterados> listaclientesalterados = con.consqlite.Query<Conexao.clientesalterados>("select * from clientesalterados where atualizadonuvem like 'NAO'");
            foreach (var item in listaclientesalterados)
            {
                // No confirmation is scheduled for these resends, so their atualizadonuvem flag
                // stays NAO here. In this class a client is marked SIM only through a confirmation
                // started by the constructor with tipo C.
                try { enviajsonclientealterado(item.idclientesqlite); }
                catch { }
            }

        }
        /// <summary>
        /// Asks the host to delete a received-payment record by its idrecebmult. The reply is not
        /// read; the EM confirmation decides whether the deletion took effect.
        /// </summary>
        async void enviajsonquitacaodeletar(string codigorecemultbparadeletar)
        {
            try
            {
                var DominioWS = DominioPadrao + "/deletadadosmultreceb.php?id=" + codigorecemultbparadeletar + "&idvendedor=" + idvendedorconfig;
                var content2 = await _client.GetStringAsync(DominioWS);
            }
            catch { }
        }
        /// <summary>
        /// ExecutaFecharTela must be set to NAO before the replay, because each replayed
        /// confirmation ends in registra_sucesso_erro_nuvem, which would otherwise call fechatela
        /// again. The replay only schedules work, so MainPage is pushed before those confirmations
        /// run.
        /// </summary>
        async void fechatela()
        {
            ExecutaFecharTela = "NAO";
            verificapedidosnaoatualizadosnuvem();
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }
        /// <summary>
        /// Chooses the deletion endpoint from tipoexclusao: EF for a closed order, ET for a
        /// transferred order, EN for a new order. Any other value sends nothing. Replies are
        /// ignored, and all errors are swallowed.
        /// </summary>
        async void enviajsonpedidodeletar(string pedidoparajson, string tipoexclusao)
        {
            try
            {
                if (tipoexclusao == "EF")
                {
                    var DominioWS = DominioPadrao + "/deletadadospedidofechadonanuvem.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
                    var content2 = await _client.GetStringAsync(DominioWS);
                }
                if (tipoexclusao == "ET")
                {
                    var DominioWS = DominioPadrao + "/deletadadospedidotransferidonanuvem.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
                    var content2 = await _client.GetStringAsync(DominioWS);
                }
                if (tipoexclusao == "EN")
                {
                    var DominioWS = DominioPadrao + "/deletadadospedidonovonanuvem.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
                    var content2 = await _client.GetStringAsync(DominioWS);
                }
            }
            catch { }
        }
        /// <summary>
        /// Posts one edited client, looked up by its SQLite Id. Every field is read with ToString,
        /// so a null column throws inside the outer try and nothing is sent for that client.
        /// </summary>
        async void enviajsonclientealterado(string codclientesqlite)
        {
            try
            {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            List<Conexao.clientes> RecuperaCliente = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", codclientesqlite);
            foreach (var item in RecuperaCliente)
            {
                // The host receives a JSON array even for a single client, matching the list shape
                // used by the other endpoints.
                List<jsonclientesalterados> listaclientealterado = new List<jsonclientesalterados>()
                {
                    new jsonclientesalterados
                    {
                        Idclientesqlite = item.Id.ToString(),
                        Idclientefirebird = item.idclientefirebird.ToString(),
                        Nome = item.nome.ToString(),
                        Endereco = item.endereco.ToString(),
                        Numero = item.numero.ToString(),
                        Complemento = item.complemento.ToString(),
                        Bairro = item.bairro.ToString(),
                        Cidade = item.cidade.ToString(),
                        UF = item.uf.ToString(),
                        Cep = item.cep.ToString(),
                        Referencia = item.referencia.ToString(),
                        CPF = item.cpf.ToString(),
                        Obs = item.obs.ToString(),
                        Telefone = item.Telefone.ToString(),
                        Celular = item.celular.ToString()
                    }
                };
                string newtonjson = JsonConvert.SerializeObject(listaclientealterado, Formatting.Indented);
                var content = new StringContent(newtonjson, Encoding.UTF8, "application/json");
                // Both the SQLite id and the idclientefirebird go in the query string as well as
                // in the body.
                var uri = DominioPadrao + "/clientesalterados.php?idclientesqlite=" + codclientesqlite + "&idclientefirebird=" + item.idclientefirebird.ToString() + "&idvendedor=" + idvendedorconfig;
                HttpClient client = new HttpClient();
                // The value set here is overwritten by ConfirmaStatusProcedimento before
                // registra_sucesso_erro_nuvem reads it, and the HTTP status of the response is not
                // checked. Success is decided only by the later confirmation.
                statussincronizacao = "FALHA";
                try
                {
                    var response = await client.PostAsync(uri, content);
                }
                catch
                {
                    statussincronizacao = "FALHA";
                }

            }
            }
            catch { }
        }
        /// <summary>
        /// Posts the new return date of a transferred order, found by idpedidofirebird. If no order
        /// row matches, nothing is posted and the T confirmation will not find TRANSFERIDO.
        /// </summary>
        async void enviajsonpedidotransferido(string pedidoparajson) {
            try
            {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            List<Conexao.pedido> RecuperaPedido2 = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedidoparajson);
            foreach (var item2 in RecuperaPedido2)
            {
                List<jsonpedidotransferido> listapedidotransferido = new List<jsonpedidotransferido>()
                {
                    new jsonpedidotransferido
                    {
                        IdPedido = item2.idpedidofirebird.ToString(),
                        IdVendedor = idvendedorconfig,
                        NovaDataRetorno = item2.data_retorno.ToString()
                    }
                };
                string newtonjson = JsonConvert.SerializeObject(listapedidotransferido, Formatting.Indented);
                var content = new StringContent(newtonjson, Encoding.UTF8, "application/json");
                // The order id is sent in the query string and again as IdPedido in the body.
                var uri = DominioPadrao + "/pedidotransferidosac.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
                HttpClient client = new HttpClient();
                statussincronizacao = "FALHA";
                try
                {
                    var response = await client.PostAsync(uri, content);
                }
                catch
                {
                    statussincronizacao = "FALHA";
                }

            }
            }
            catch { }
        }
        /// <summary>
        /// Sends a new order in two POSTs: first the order with its client data, then its items.
        /// The N confirmation needs both NOVO and ITENSNOVO to report success.
        /// </summary>
        async void enviajsonpedidonovo(string pedidoparajson)
        {
            try
            {
            // Recupera Chave Pedido Novo
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // With several matching rows the last one sets idpedidonosqlite and idcargapedido.
            // With none, both fields keep the values from an earlier call.
            List<Conexao.pedido> RecuperaPedido = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedidoparajson);
            foreach (var item in RecuperaPedido)
            {
                idpedidonosqlite = item.Id.ToString();
                idcargapedido = item.idcarga.ToString();
            }

            //Itens Pedido Novo
            var listaitensnovopedido = new List<jsonitenspedidonovos>();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // Items are matched by the order's idpedidofirebird, which is the same id used to find
            // the pedido row above.
            List<Conexao.itenspedido> itenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ?", pedidoparajson);
            foreach (var item in itenspedido)
            {
                listaitensnovopedido.Add(new jsonitenspedidonovos
                {
                    IdPedido = item.idpedido.ToString(),
                    IdItemFirebird = item.iditemfirebird.ToString(),
                    IdProduto = item.idproduto.ToString(),
                    IdGrade = item.idgrade.ToString(),
                    QuantEnt = item.quantconferida.ToString(),
                    QuantBri = item.quantbrinde.ToString(),
                    IdCarga = idcargapedido,
                    IdVendedor = idvendedorconfig,
                    ValorUnit = item.valorunit.ToString().Replace(",", ".")
                });
            }
            string listaitensnovopedidojson = JsonConvert.SerializeObject(listaitensnovopedido, Formatting.Indented);
            var contentitens = new StringContent(listaitensnovopedidojson, Encoding.UTF8, "application/json");
            var uriitens = DominioPadrao + "/itenspedidonovosac.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
            // This client is only used after the order POST, so the items are sent second.
            HttpClient clientitens = new HttpClient();

            //Pedidos Novos
            List<jsonpedidosnovos> jsonpedidofechado = new List<jsonpedidosnovos>();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            List<Conexao.pedido> dadospedidofechado = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedidoparajson);
            foreach (var item2 in dadospedidofechado)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                // The client id is concatenated into the SQL text here instead of being passed as
                // a parameter as in the other queries.
                List<Conexao.clientes> RecuperaCliente = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + item2.idcliente);
                foreach (var item3 in RecuperaCliente)
                {
                    // Short text fields are replaced by a placeholder. Example: bairro "Sé" (2
                    // characters) becomes "VAZIO", while "Centro" is kept. numero is kept whenever
                    // it is not empty. A null field throws on Length, which the outer catch
                    // swallows, so nothing is posted.
                    string clienteendereco; if (item3.endereco.Length > 3) { clienteendereco = item3.endereco.ToString(); } else { clienteendereco = "VAZIO"; }
                    string clientenumero; if (item3.numero.Length > 0) { clientenumero = item3.numero.ToString(); } else { clientenumero = "VAZIO"; }
                    string clientecomplemento; if (item3.complemento.Length > 3) { clientecomplemento = item3.complemento.ToString(); } else { clientecomplemento = "VAZIO"; }
                    string clientebairro; if (item3.bairro.Length > 3) { clientebairro = item3.bairro.ToString(); } else { clientebairro = "VAZIO"; }
                    string clientecidade; if (item3.cidade.Length > 3) { clientecidade = item3.cidade.ToString(); } else { clientecidade = "VAZIO"; }
                    // UF needs at least two characters; otherwise the two-letter placeholder "VV"
                    // is used.
                    string clienteuf; if (item3.uf.Length > 1) { clienteuf = item3.uf.ToString(); } else { clienteuf = "VV"; }
                    string clientecep; if (item3.cep.Length > 3) { clientecep = item3.cep.ToString(); } else { clientecep = "VAZIO"; }
                    string clientereferencia; if (item3.referencia.Length > 3) { clientereferencia = item3.referencia.ToString(); } else { clientereferencia = "VAZIO"; }
                    string clientecpf; if (item3.cpf.Length > 3) { clientecpf = item3.cpf.ToString(); } else { clientecpf = "VAZIO"; }
                    string clienteobs; if (item3.obs.Length > 3) { clienteobs = item3.obs.ToString(); } else { clienteobs = "VAZIO"; }
                    // Phone-like fields fall back to "0" instead of "VAZIO" when they have three
                    // characters or fewer.
                    string clientetelefone; if (item3.Telefone.Length > 3) { clientetelefone = item3.Telefone.ToString(); } else { clientetelefone = "0"; }
                    string clientecelular; if (item3.celular.Length > 3) { clientecelular = item3.celular.ToString().Replace(",", "."); } else { clientecelular = "0"; }
                    string clienterefcomercial; if (item3.ReferenciaComercial.Length > 3) { clienterefcomercial = item3.ReferenciaComercial.ToString().Replace(",", "."); } else { clienterefcomercial = "VAZIO"; }
                    string clientetelefonerefcomercial; if (item3.TelefoneReferenciaComercial.Length > 3) { clientetelefonerefcomercial = item3.TelefoneReferenciaComercial.ToString().Replace(",", "."); } else { clientetelefonerefcomercial = "0"; }

                    jsonpedidofechado.Add(new jsonpedidosnovos
                    {
                        IdPedido = item2.idpedidofirebird.ToString(),
                        DataRetorno = item2.data_retorno.ToString(),
                        IdCliente = item2.idcliente.ToString(),
                        CliNome = item3.nome.ToString(),
                        CliEndereco = clienteendereco,
                        CliNumero = clientenumero,
                        CliComplemento = clientecomplemento,
                        CliBairro = clientebairro,
                        CliCidade = clientecidade,
                        CliUF = clienteuf,
                        CliCep = clientecep,
                        CliReferencia = clientereferencia,
                        CliCPF = clientecpf,
                        CliObs = clienteobs,
                        IdCarga = idcargapedido,
                        IdVendedor = idvendedorconfig,
                        TotalVenda = item2.totalvenda.ToString().Replace(",", "."),
                        TotalBrinde = item2.totalbrinde.ToString().Replace(",", "."),
                        IdClienteFirebird = item3.idclientefirebird.ToString(),
                        Telefone = clientetelefone,
                        Celular = clientecelular,
                        RefComercial = clienterefcomercial,
                        TelRefComercial = clientetelefonerefcomercial
                    });
                }
            }

            string pedidofechadocjson = JsonConvert.SerializeObject(jsonpedidofechado, Formatting.Indented);
            var content = new StringContent(pedidofechadocjson, Encoding.UTF8, "application/json");
            // One order row is added per matching client. If the client lookup finds nothing, the
            // list is empty and "[]" is posted.
            var uri = DominioPadrao + "/pedidonovosac.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
            HttpClient client = new HttpClient();
            statussincronizacao = "FALHA";
            try
            {
                // The order is awaited before the items are sent. If the first POST throws, the
                // items POST is skipped and the shared catch swallows the error, which leaves
                // ITENSNOVO unconfirmed.
                var response = await client.PostAsync(uri, content);
                var responseitens = await clientitens.PostAsync(uriitens, contentitens);
            }
            catch
            {
                statussincronizacao = "FALHA";
            }
            }
            catch { }
        }
        /// <summary>
        /// Posts a received payment and the accounts it settled to multreceb.php. The P
        /// confirmation looks for CONTARECEBIDA.
        /// </summary>
        async void enviajsoncontarecebida(string idrecebmultjson)
        {
            try
            {

            List<jsonrecebmult> listajsonrecebimentomult = new List<jsonrecebmult>();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.recebimentomult>();
            // The id is the recebimentomult key. The same id is then used to find the settled
            // accounts in contas_receber.
            List<Conexao.recebimentomult> dadosrecebimentomult = con.consqlite.Query<Conexao.recebimentomult>("select * from recebimentomult where idrecebimentomult = ?", idrecebmultjson);
            foreach (var item2 in dadosrecebimentomult)
            {
                // Example: a cash amount shown as "150,00" is sent as "150.00". The five payment
                // totals are formatted once per payment row and copied into every account row
                // below.
                string valorpgtodinheiro = item2.valordinheiro.ToString().Replace(",", ".");
                string valorpgtocheque = item2.valorcheque.ToString().Replace(",", ".");
                string valorpgtocartao = item2.valorcartao.ToString().Replace(",", ".");
                string valorpgtodeposito = item2.valordeposito.ToString().Replace(",", ".");
                string valorpgtovale = item2.valorvale.ToString().Replace(",", ".");

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.contas_receber>();
                List<Conexao.contas_receber> ListaContasReceber = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", idrecebmultjson);
                // One JSON entry per settled account. Two accounts give two entries with the same
                // payment totals and different IdRecebimento and ValorQuitado. With no accounts
                // the list stays empty and "[]" is posted.
                foreach (var item3 in ListaContasReceber)
                {
                    string valorquitdadoconta = item3.valor_quitado.ToString().Replace(",", ".");
                    // Gera Json Recebimento
                    listajsonrecebimentomult.Add(new jsonrecebmult
                    {
                        IdRecebMult = idrecebmultjson,
                        IdCliente = item2.idcliente.ToString(),
                        ValorDinheiro = valorpgtodinheiro,
                        ValorCheque = valorpgtocheque,
                        ValorCartao = valorpgtocartao,
                        ValorDeposito = valorpgtodeposito,
                        ValorVale = valorpgtovale,
                        IdRecebimento = item3.id_recebimento_firebird.ToString(),
                        ValorQuitado = valorquitdadoconta
                    });
                }
            }

            string jsonrecebimentomult = JsonConvert.SerializeObject(listajsonrecebimentomult, Formatting.Indented);
            var contentpepinorecebido = new StringContent(jsonrecebimentomult, Encoding.UTF8, "application/json");
            var urirecpepinorecebido = DominioPadrao + "/multreceb.php?id=" + idrecebmultjson + "&idvendedor=" + idvendedorconfig;
            HttpClient clientrecpepinorecebido = new HttpClient();
            statussincronizacao = "FALHA";
            try
            {
                var response = await clientrecpepinorecebido.PostAsync(urirecpepinorecebido, contentpepinorecebido);
            }
            catch
            {
                statussincronizacao = "FALHA";
            }
            
            }
            catch { }
        }
        /// <summary>
        /// Sends a closed order as two POSTs: its items with the order totals attached, then its
        /// payment lines. The F confirmation needs both FECHADO and PAGAMENTO to report success.
        /// </summary>
        async void enviajsonfechamento(string pedidoparajson)
        {
            try
            {

            // Recupera Dados Totais do Pedido Fechado
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // The last matching row sets the totals. With no match, the fields keep the values
            // from an earlier call, and those values are attached to the items.
            List<Conexao.pedido> pedidofechado = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedidoparajson);
            foreach (var item in pedidofechado)
            {
                idpedidonosqlite = item.Id.ToString();
                idcargapedido = item.idcarga.ToString();
                statuspedidofechado = item.status;
                TotalPepino = item.totalpepino.ToString().Replace(",", ".");
                TotalVenda = item.totalvenda.ToString().Replace(",", ".");
                TotalComissao = item.valorcomissao.ToString().Replace(",", ".");
                TotalDinheiro = item.totaldinheiro.ToString().Replace(",", ".");
                TotalCheque = item.totalcheque.ToString().Replace(",", ".");
                TotalCartao = item.totalcartao.ToString().Replace(",", ".");
                TotalDeposito = item.totaldeposito.ToString().Replace(",", ".");
            }
                // Itens Pedido Fechado
                List<jsonitenspedido> listaitenspedido = new List<jsonitenspedido>();

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                List<Conexao.itenspedido> itenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ?", pedidoparajson);
                foreach (var item in itenspedido)
                {
                    // Every item row repeats the same order status and totals, so the host can
                    // read the order header from any of its items.
                    listaitenspedido.Add(new jsonitenspedido
                    {
                        IdPedido = item.idpedido.ToString(),
                        IdItemFirebird = item.iditemfirebird.ToString(),
                        IdProduto = item.idproduto.ToString(),
                        IdGrade = item.idgrade.ToString(),
                        QuantDev = item.quantdevolvida.ToString(),
                        QuantBri = item.quantbrinde.ToString(),
                        IdCarga = idcargapedido,
                        IdVendedor = idvendedorconfig,
                        StatusPedido = statuspedidofechado,
                        TotalPepinoPedido = TotalPepino,
                        TotalVendaPedido = TotalVenda,
                        TotalComissaoPedido = TotalComissao,
                        TotalDinheiroPedido = TotalDinheiro,
                        TotalChequePedido = TotalCheque,
                        TotalCartaoPedido = TotalCartao,
                        TotalDepositoPedido = TotalDeposito
                    });
                }

                //Pagamentos
                List<jsonpgto> listapagamentopedido = new List<jsonpgto>();

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();
                // Payment tables are matched on numeroorigem, which holds the order's firebird id.
                // The four tables below are appended in the order cash (D), cheque (C), card (R),
                // deposit (E).
                List<Conexao.dinheiro> dadospgtodinheiro = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = ?", pedidoparajson);
                foreach (var item in dadospgtodinheiro)
                {
                    string valorpgto = item.valor.ToString().Replace(",", ".");
                    listapagamentopedido.Add(new jsonpgto
                    {
                        IdPedido = item.numeroorigem.ToString(),
                        tipo = "D",
                        valor = valorpgto,
                        IdCarga = idcargapedido,
                        IdVendedor = idvendedorconfig
                    });
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();
                // Cheque payments are sent with tipo C.
                List<Conexao.cheque> dadospgtocheque = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = ?", pedidoparajson);
                foreach (var item in dadospgtocheque)
                {
                    string valorpgto = item.valor.ToString().Replace(",", ".");
                    listapagamentopedido.Add(new jsonpgto
                    {
                        IdPedido = item.numeroorigem.ToString(),
                        tipo = "C",
                        valor = valorpgto,
                        IdCarga = idcargapedido,
                        IdVendedor = idvendedorconfig
                    });
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();
                // Card payments are sent with tipo R.
                List<Conexao.cartaobancario> dadospgtocartao = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = ?", pedidoparajson);
                foreach (var item in dadospgtocartao)
                {
                    string valorpgto = item.valor.ToString().Replace(",", ".");
                    listapagamentopedido.Add(new jsonpgto
                    {
                        IdPedido = item.numeroorigem.ToString(),
                        tipo = "R",
                        valor = valorpgto,
                        IdCarga = idcargapedido,
                        IdVendedor = idvendedorconfig
                    });
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();
                // Deposit payments are sent with tipo E.
                List<Conexao.depositobancario> dadospgtodeposito = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = ?", pedidoparajson);
                foreach (var item in dadospgtodeposito)
                {
                    string valorpgto = item.valor.ToString().Replace(",", ".");
                    listapagamentopedido.Add(new jsonpgto
                    {
                        IdPedido = item.numeroorigem.ToString(),
                        tipo = "E",
                        valor = valorpgto,
                        IdCarga = idcargapedido,
                        IdVendedor = idvendedorconfig
                    });
                }

                // Items and payments go to separate endpoints, each with the order id and seller
                // in the query string.
                string listapeditemjson = JsonConvert.SerializeObject(listaitenspedido, Formatting.Indented);
                var content = new StringContent(listapeditemjson, Encoding.UTF8, "application/json");
                var uri = DominioPadrao + "/itenspedidofechadosac.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
                HttpClient client = new HttpClient();

                string listapgtojson = JsonConvert.SerializeObject(listapagamentopedido, Formatting.Indented);
                var contentpgto = new StringContent(listapgtojson, Encoding.UTF8, "application/json");
                var uripgto = DominioPadrao + "/pgtorecebidosac.php?id=" + pedidoparajson + "&idvendedor=" + idvendedorconfig;
                HttpClient clientpgto = new HttpClient();
                statussincronizacao = "FALHA";
                try
                {
                    // Items are awaited before payments. If the first POST throws, the payments
                    // are not sent, and the confirmation will lack PAGAMENTO.
                    var response = await client.PostAsync(uri, content);
                    var responsepgto = await clientpgto.PostAsync(uripgto, contentpgto);
                }
                catch
                {
                    statussincronizacao = "FALHA";
                }

            }
            catch { }
        }
        /// <summary>
        /// Schedules the confirmation three seconds later on the main thread. The arguments are
        /// captured by the lambda, so several pending checks from the replay loop each keep their
        /// own id and origin.
        /// </summary>
        void VerificaStatusProcedimento(string idvendedor, string idprocedimento, string tipo, string origem)
        {
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ConfirmaStatusProcedimento(idvendedor, idprocedimento, tipo, origem);
                });
                return false; // False = Roda 1x / True = Roda sempre
            });
        }
        /// <summary>
        /// Asks the host which records it stored for idprocedimento and sets statussincronizacao to
        /// SUCESSO when the statuses required for origem are all present. Every path ends in
        /// registra_sucesso_erro_nuvem, including the exception path, so a failed check is queued
        /// instead of lost.
        /// </summary>
        async void ConfirmaStatusProcedimento(string idvendedor,string idprocedimento, string tipo, string origem)
        {
               //Verifica se procedimento foi realizado com sucesso na nuvem...
            statussincronizacao = "FALHA";
            // These locals hide the fields of the same name and start at NAO for every call, so
            // one confirmation cannot inherit a flag from another.
            string statuspedidofechado = "NAO";
            string statuspgtopedido = "NAO";
            string statuspedidonovo = "NAO";
            string statusitenspedidonovo = "NAO";
            string statuspedidotransferido = "NAO";
            string statuspepinorecebido = "NAO";
            string statusclientealterado = "NAO";
            string statusquitacaodeletado = "NAO";

            try
            {
                // tipo is the verification kind (p, r or c) and selects which of the host's
                // records are looked up for the id.
                var dominiows = DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + idvendedor + "&idprocedimento=" + idprocedimento + "&tipo=" + tipo;
                var content = await _client.GetStringAsync(dominiows);
                // Other confirmations may have run during the await, so the shared results start over here.
                statussincronizacao = "FALHA";
                statuspedidodeletado = "NAO";
                // A literal "null" reply means the host has no records for the id. It is
                // registered with statussincronizacao still FALHA, so the item is queued again.
                if (content != "null")
                {
                    // A reply that is not a JSON list of status objects throws here and ends in
                    // the catch, which registers a failure.
                    var result = JsonConvert.DeserializeObject<List<SQLiteStatusJson>>(content);

                    // Success requires both the kind and the origin to match. For example, tipo p
                    // with origem P matches no branch and stays FALHA.
                    if (tipo == "p")
                    {
                        // A closed order counts as synced only when both the items (FECHADO) and
                        // the payments (PAGAMENTO) were recorded. Example: a reply with only
                        // FECHADO leaves FALHA and re-queues the order.
                        if (origem == "F")
                        {
                            foreach (var registro in result)
                            {
                                if (registro.Status == "FECHADO")
                                {
                                    statuspedidofechado = "SIM";
                                }
                                if (registro.Status == "PAGAMENTO")
                                {
                                    statuspgtopedido = "SIM";
                                }
                            }
                            //Pedido do foi atualziado na nuvem com sucesso
                            if (statuspedidofechado == "SIM" && statuspgtopedido == "SIM")
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }


                        // A new order needs both the order record (NOVO) and its items
                        // (ITENSNOVO), mirroring the two POSTs in enviajsonpedidonovo.
                        if (origem == "N")
                        {
                            foreach (var registro in result)
                            {
                                if (registro.Status == "NOVO")
                                {
                                    statuspedidonovo = "SIM";
                                }
                                if (registro.Status == "ITENSNOVO")
                                {
                                    statusitenspedidonovo = "SIM";
                                }
                            }
                            //Pedido do foi atualziado na nuvem com sucesso
                            if (statuspedidonovo == "SIM" && statusitenspedidonovo == "SIM")
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }


                        // A transfer needs a single TRANSFERIDO entry among the returned statuses.
                        if (origem == "T")
                        {
                            foreach (var registro in result)
                            {
                                if (registro.Status == "TRANSFERIDO")
                                {
                                    statuspedidotransferido = "SIM";
                                }
                            }
                            //Pedido do foi atualziado na nuvem com sucesso
                            if (statuspedidotransferido == "SIM")
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }


                        // The three deletion origins are judged the same way, by any DELETADO
                        // entry. They are kept apart only because each is re-queued under its own
                        // code.
                        if (origem == "EF")// Verifica se deletou o pedido fechado na nuvem
                        {
                            foreach (var registro in result)
                            {
                                if (registro.Status == "DELETADO")
                                {
                                    statuspedidodeletado = "SIM";
                                }
                            }
                            
                            if (statuspedidodeletado == "SIM" )
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }

                        if (origem == "ET")// Verifica se deletou o pedido transferido na nuvem
                        {
                            foreach (var registro in result)
                            {
                                if (registro.Status == "DELETADO")
                                {
                                    statuspedidodeletado = "SIM";
                                }
                            }
                            
                            if (statuspedidodeletado == "SIM" )
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }

                        if (origem == "EN")// Verifica se deletou o pedido novo na nuvem
                        {
                            foreach (var registro in result)
                            {
                                if (registro.Status == "DELETADO")
                                {
                                    statuspedidodeletado = "SIM";
                                }
                            }
                            
                            if (statuspedidodeletado == "SIM" )
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }
                    }
                    // Received payments and quittance deletions are both looked up by the
                    // recebimentomult id.
                    if (tipo == "r")
                    {
                        if (origem == "P")
                        {

                            foreach (var registro in result)
                            {
                                if (registro.Status == "CONTARECEBIDA")
                                {
                                    statuspepinorecebido = "SIM";
                                }
                            }

                            //Pedido do foi atualziado na nuvem com sucesso
                            if (statuspepinorecebido == "SIM")
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }

                        // The local statusquitacaodeletado is used here instead of the shared
                        // deletion field used by the order branches.
                        if (origem == "EM")// Verifica se deletou a quitação na nuvem
                        {
                            foreach (var registro in result)
                            {
                                if (registro.Status == "DELETADO")
                                {
                                    statusquitacaodeletado = "SIM";
                                }
                            }

                            if (statusquitacaodeletado == "SIM")
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }



                    }

                    // Client edits are confirmed by CLIENTEALTERADO. A failure here queues
                    // nothing; the client simply stays flagged NAO.
                    if (tipo == "c")
                    {
                        if (origem == "C")
                        {
                            
                            foreach (var registro in result)
                            {
                                if (registro.Status == "CLIENTEALTERADO")
                                {
                                    statusclientealterado = "SIM";
                                }
                            }
                            //Pedido do foi atualziado na nuvem com sucesso
                            if (statusclientealterado == "SIM")
                            {
                                statussincronizacao = "SUCESSO";
                            }
                        }

                    }


                    // Runs whether or not a branch set SUCESSO; registra_sucesso_erro_nuvem reads
                    // statussincronizacao to decide between marking the item done and queueing it
                    // again.
                    registra_sucesso_erro_nuvem(idprocedimento, origem);
                }
                else {
                    // No records on the host is handled the same as a failed check.
                    registra_sucesso_erro_nuvem(idprocedimento, origem);
                }
                
            }
            catch { statussincronizacao = "FALHA"; registra_sucesso_erro_nuvem(idprocedimento, origem); }
        }
        /// <summary>
        /// Applies the confirmation result to the local tables for the given origin, then closes
        /// the page if ExecutaFecharTela is still SIM. Queue inserts convert id_procedimeto with
        /// Convert.ToInt32, so the id must be a decimal integer string; "12a" throws
        /// FormatException.
        /// </summary>
        private void registra_sucesso_erro_nuvem(string id_procedimeto, string origem_procedimento){

            // Order operations F, N and T are handled only when a pedido row with this firebird id
            // exists. Without one, nothing is deleted, marked or queued.
            if (origem_procedimento == "F" || origem_procedimento == "N" || origem_procedimento == "T")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                foreach (var item in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", id_procedimeto))
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    // Existing queue rows for the order are deleted first, so a failure leaves
                    // exactly one queue row. Example: order 120 fails twice and still has a single
                    // queued row afterwards.
                    foreach (var item3 in con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = ?", id_procedimeto))
                    {
                        con.AbrirConSqLite();
                        Conexao.pedidosnaoatualizadosnuvem excluapedidopendente = (Conexao.pedidosnaoatualizadosnuvem)con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(item3.Id);
                        con.consqlite.Delete(excluapedidopendente);
                    }
                    // Success marks the order nuvematualizada = SIM and stamps the confirmation
                    // time. Failure re-queues it under its origin code.
                    if (statussincronizacao == "SUCESSO")
                    {
                        con.AbrirConSqLite();
                        Conexao.pedido pedidonuvemsucesso = (Conexao.pedido)con.consqlite.Get<Conexao.pedido>(item.Id);
                        pedidonuvemsucesso.nuvematualizada = "SIM";
                        con.consqlite.Update(pedidonuvemsucesso);

                        // Atualiza Data de Confirmação do Envio Dados na Nuvem
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        // Every config_sistema row gets the same last-confirmation timestamp.
                        foreach (var item2 in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema"))
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.config_sistema>();
                            Conexao.config_sistema sincronizasistema = (Conexao.config_sistema)con.consqlite.Get<Conexao.config_sistema>(item2.Id);
                            sincronizasistema.DataUltimaConfirmacaoEnvio = System.DateTime.Now;
                            con.consqlite.Update(sincronizasistema);
                        }
                    }
                    else {
                        // guarda pedido para ser atualizado posteriormente....
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        // The queued row keeps the origin code, so the replay resends it with the
                        // same sender and judges it the same way.
                        con.consqlite.Insert(new Conexao.pedidosnaoatualizadosnuvem { idpedido = System.Convert.ToInt32(id_procedimeto), tipo = origem_procedimento });
                    }
                }
            }


            // Payments are matched in the queue by idrecebmult. Old rows are removed, and a new P
            // row is added only on failure.
            if (origem_procedimento == "P")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                foreach (var item in con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", id_procedimeto))
                {
                    con.AbrirConSqLite();
                    Conexao.pedidosnaoatualizadosnuvem excluapedidopendente = (Conexao.pedidosnaoatualizadosnuvem)con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(item.Id);
                    con.consqlite.Delete(excluapedidopendente);
                }

                if (statussincronizacao != "SUCESSO")
                {
                    // guarda pedido para ser atualizado posteriormente....
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    con.consqlite.Insert(new Conexao.pedidosnaoatualizadosnuvem { idrecebmult = System.Convert.ToInt32(id_procedimeto), tipo = "P" });
                }
            }
            // On success every clientesalterados row for this SQLite client id is flagged SIM,
            // which removes it from the replay query. On failure nothing changes, and the NAO rows
            // are resent by the next replay.
            if (origem_procedimento == "C")
            {
                if (statussincronizacao == "SUCESSO")
                {
                    // Cliente foi atualizado com sucesso na Nuvem!
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientesalterados>();
                    foreach (var item in con.consqlite.Query<Conexao.clientesalterados>("select * from clientesalterados where idclientesqlite = ?", id_procedimeto))
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientesalterados>();
                        Conexao.clientesalterados clientesalterado = (Conexao.clientesalterados)con.consqlite.Get<Conexao.clientesalterados>(item.Id);
                        clientesalterado.atualizadonuvem = "SIM";
                        con.consqlite.Update(clientesalterado);
                    }
                }
            }
            // A failed deletion is queued under its own EF, EN or ET code, so the replay calls the
            // matching deletion endpoint again.
            if ( origem_procedimento == "EF" || origem_procedimento == "EN" || origem_procedimento == "ET")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                foreach (var item in con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = ?", id_procedimeto))
                {
                    con.AbrirConSqLite();
                    Conexao.pedidosnaoatualizadosnuvem excluapedidopendente = (Conexao.pedidosnaoatualizadosnuvem)con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(item.Id);
                    con.consqlite.Delete(excluapedidopendente);
                }

                if (statussincronizacao != "SUCESSO")
                {
                    // guarda Pedido Para Ser Excluido na Nuvem Posteriormente....
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    con.consqlite.Insert(new Conexao.pedidosnaoatualizadosnuvem { idpedido = System.Convert.ToInt32(id_procedimeto), tipo = origem_procedimento });
                }
            }
            // Same pattern for quittance deletions, keyed by idrecebmult and queued as EM.
            if (origem_procedimento == "EM" )
            {

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                foreach (var item in con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", id_procedimeto))
                {
                    con.AbrirConSqLite();
                    Conexao.pedidosnaoatualizadosnuvem excluapedidopendente = (Conexao.pedidosnaoatualizadosnuvem)con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(item.Id);
                    con.consqlite.Delete(excluapedidopendente);
                }

                if (statussincronizacao != "SUCESSO")
                {
                    // guarda quitação para ser Excluida Posteriormente....
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    con.consqlite.Insert(new Conexao.pedidosnaoatualizadosnuvem { idrecebmult = System.Convert.ToInt32(id_procedimeto), tipo = "EM" });
                }
            }
            // Only the first confirmation after construction reaches this with SIM. For C it stays
            // SIM, but no further confirmations are started on that path.
            if (ExecutaFecharTela == "SIM") {
                // Client edits return to the previous page. Every other operation goes through
                // fechatela, which replays the queue and pushes MainPage.
                if (tipooperacao == "C") { fechatelaOrigemCliente(); } else{ fechatela(); }                
            }
        }
    }
}
