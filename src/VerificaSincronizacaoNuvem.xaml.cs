/*
 * Decides whether the device may sync with the cloud server at start-up. It then compares local
 * SQLite records with the status list the server returns, and hands at most one pending item to
 * AtualizaNuvem. The constructor reads config_sistema for the seller id, the trip flag and the
 * server domain. It then either returns to MainPage or calls VerificaDadosSegurancaPraSincronizar,
 * which requires the cargas and praca reported by gerajsoncarga.php to exist locally before
 * VerificaSincronizacao runs. VerificaSincronizacao rebuilds statuspedidosnuvem from the server,
 * runs checks that fill pedidosnaoatualizadosnuvem or flag rows as nuvematualizada, and finally
 * calls enviapedidosnaoenviados, which reads that queue and clientesalterados.
 */
using FirebirdSql.Data.FirebirdClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificaSincronizacaoNuvem : ContentPage
    {
        /// <summary>
        /// Single Conexao shared by every method on this page; each block below calls
        /// AbrirConSqLite again before it touches consqlite.
        /// </summary>
        Conexao con = new Conexao();



        /// <summary>
        /// Page-level state passed from the constructor to the check methods. Flags hold the
        /// strings "SIM" or "NAO". The Id fields hold ids as text, where "0" means the server
        /// reported nothing for that slot and the local lookup is skipped.
        /// </summary>
        private string FinalizadaViagem, AchouCargaNova, AchouCargaCobrar, AchouPraca, IdCargaNova, IdCargaCobrar, IdPraca, IdVendedor, DominioPadrao, CadConfigVazio;

        /// <summary>
        /// One HttpClient reused for both server requests, the carga list and the order statuses.
        /// </summary>
        readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();

        /// <summary>
        /// Loads configuration and picks the next screen. With no config row, or with a finished
        /// trip, it goes straight to MainPage; otherwise the cloud pre-check runs.
        /// </summary>
        public VerificaSincronizacaoNuvem()
        {
            InitializeComponent();
            // These defaults stay in force when config_sistema has no rows: trip not finished,
            // seller id "0" and the built-in domain.
            FinalizadaViagem = "NAO";
            CadConfigVazio = "SIM";
            IdVendedor = "0";
            DominioPadrao = "https://nuvem.example";
            con.AbrirConSqLite();

            // CreateTable runs before the first query so that the select also works on a fresh
            // database where the table does not exist yet.
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var sqlite_config_sistema = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            // Every config row is stamped. If there are several rows, the seller id, trip flag and
            // domain from the last row read are the values kept.
            foreach (Conexao.config_sistema ss in sqlite_config_sistema.ToList())
            {
                CadConfigVazio = "NAO";
                IdVendedor = ss.id_vendedor.ToString();
                FinalizadaViagem = ss.ViagemFinalizada;
                                // A null DominioNuvem makes this comparison false, as does any
                                // value of five characters or fewer, so the default domain stays;
                                // for example "abc" (length 3) is ignored.
                                if (ss.DominioNuvem?.Length > 5)
                {
                    DominioPadrao = ss.DominioNuvem;
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                // Reloads the row by primary key and records the current time as the last cloud
                // check and today as the new-day sync date. This write happens even when the
                // pre-check later gives up.
                var updatecfg = con.consqlite.Get<Conexao.config_sistema>(ss.Id);
                updatecfg.DataUltimaVerificacaoNuvem = DateTime.Now;
                updatecfg.Data_Sinc_NovoDia = DateTime.Today;
                con.consqlite.Update(updatecfg);

            }
            // Only an existing config with an unfinished trip goes on to the server check.
            if (CadConfigVazio == "NAO")
            {
                if (FinalizadaViagem == "SIM")
                {
                    VoltaTelaInicial();
                }
                else
                {
                    // VerificaDadosSegurancaPraSincronizar is async void, so this catch only sees
                    // exceptions thrown before its first await; failures after the download starts
                    // are not caught here.
                    try
                    {
                        VerificaDadosSegurancaPraSincronizar();
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                VoltaTelaInicial();
            }
        }


        /// <summary>
        /// Re-enables the idle timer and opens MainPage; the pre-check uses this whenever it
        /// decides not to sync.
        /// </summary>
        private async void VoltaTelaInicial()
        {
            con.AtivaTempoOcioso();

            await Navigation.PushAsync(new MainPage());
        }


        private async void VerificaDadosSegurancaPraSincronizar()
        {
            // Reset to "0" on each call so that ids from an earlier run cannot leak into this
            // comparison.
            IdCargaCobrar = "0";
            IdCargaNova = "0";
            IdPraca = "0";
            // The seller id goes into the query string; for example, seller 7 gives
            // <domain>/gerajsoncarga.php?id=7.
            string uri = DominioPadrao + "/gerajsoncarga.php?id=" + IdVendedor;
            string recebeDados;
            try
            {
                recebeDados = await _client.GetStringAsync(uri);
            }
            catch
            {
                // Any failure fetching the carga list abandons the sync and returns to the main
                // screen.
                VoltaTelaInicial();
                return;
            }

            // A body of exactly "null" means the server has no cargas for this seller. In that
            // case none of the code below runs and this method navigates nowhere.
            if (recebeDados != "null")
            {
                List<ImportarNuvem.CargaJson> post;
                try
                {
                    post = JsonConvert.DeserializeObject<List<ImportarNuvem.CargaJson>>(recebeDados);
                }
                catch
                {
                    // Malformed JSON is handled the same way as a failed download.
                    VoltaTelaInicial();
                    return;
                }

                // Each element overwrites the ids, so the last DIGITADO carga becomes IdCargaNova,
                // the last CONFIRMADO carga becomes IdCargaCobrar, and IdPraca comes from the last
                // element of any status. Example: [{DIGITADO, carga 12, praca 3}] gives "12", "0"
                // and "3".
                foreach (ImportarNuvem.CargaJson dados in post)
                {
                    if (dados.Status == "DIGITADO")
                    {
                        IdCargaNova = dados.IdCarga.ToString();
                    }

                    if (dados.Status == "CONFIRMADO")
                    {
                        IdCargaCobrar = dados.IdCarga.ToString();
                    }

                    // If reading IdPraca throws, "0" is used, which skips the praca check below.
                    try
                    {
                        IdPraca = dados.IdPraca.ToString();
                    }
                    catch
                    {
                        IdPraca = "0";
                    }

                }

                // A carga counts as present when any local carga row has that Id_firebird. An id
                // of "0" counts as present without a query.
                if (IdCargaNova != "0")
                {
                    AchouCargaNova = "NAO";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.carga>();

                    var sqlite_tabela_carga_nova = con.consqlite.Query<Conexao.carga>("select * from carga where Id_firebird = " + IdCargaNova);
                    foreach (Conexao.carga cg in sqlite_tabela_carga_nova.ToList())
                    {
                        AchouCargaNova = "SIM";
                    }
                }
                else
                {
                    AchouCargaNova = "SIM";
                }

                // Same presence test for the carga being collected (CONFIRMADO on the server).
                if (IdCargaCobrar != "0")
                {

                    AchouCargaCobrar = "NAO";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.carga>();

                    var sqlite_tabela_cargacobrar = con.consqlite.Query<Conexao.carga>("select * from carga where Id_firebird = " + IdCargaCobrar);
                    foreach (Conexao.carga cg in sqlite_tabela_cargacobrar.ToList())
                    {
                        AchouCargaCobrar = "SIM";
                    }
                }
                else
                {
                    AchouCargaCobrar = "SIM";
                }


                // The praca is matched on idpracafirebird in the local praca table; "0" again
                // counts as present.
                if (IdPraca != "0")
                {
                    AchouPraca = "NAO";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.praca>();
                    var sqlite_tabela_praca = con.consqlite.Query<Conexao.praca>("select * from praca where idpracafirebird = " + IdPraca);
                    foreach (Conexao.praca pra in sqlite_tabela_praca.ToList())
                    {
                        AchouPraca = "SIM";
                    }
                }
                else
                {
                    AchouPraca = "SIM";
                }




                // Sync proceeds only when all three are present locally. Any missing one sends the
                // user back to MainPage without touching the queue tables. Example: the server
                // reports carga 12 but no local carga has Id_firebird 12, so AchouCargaNova stays
                // "NAO".
                if (AchouCargaNova == "SIM")
                {
                    if (AchouCargaCobrar == "SIM")
                    {
                        if (AchouPraca == "SIM")
                        {
                            VerificaSincronizacao();
                        }
                        else
                        {
                            VoltaTelaInicial();
                        }
                    }
                    else
                    {
                        VoltaTelaInicial();
                    }
                }
                else
                {
                    VoltaTelaInicial();
                }


            }
        }




        /// <summary>
        /// Shape of each row returned by gerajsonsqlitestatuspedidos.php. Every field arrives as a
        /// string and is converted to an integer when copied into statuspedidosnuvem.
        /// </summary>
        public class StatusPedidosJson
        {
            public string IdPedido
            {
                get;
                set;
            }

            public string Status
            {
                get;
                set;
            }


            public string IdRecebMult
            {
                get;
                set;
            }

            public string IdSqliteCliente
            {
                get;
                set;
            }

        }


        /// <summary>
        /// Rebuilds the local mirror of server statuses, runs the checks that compare local records
        /// against it, then sends the next pending item.
        /// </summary>
        private async void VerificaSincronizacao()
        {
            con.AbrirConSqLite();
            // Both tables are emptied on every run, so the status mirror and the pending queue
            // reflect only this run's download and checks. The duplicate checks on
            // pedidosnaoatualizadosnuvem below therefore guard only against repeats within one
            // run.
            con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
            con.consqlite.Query<Conexao.statuspedidosnuvem>("delete from statuspedidosnuvem");


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();

            con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("delete from pedidosnaoatualizadosnuvem");

            // If the download, the parsing or an integer conversion fails, the catch stops filling
            // the mirror and keeps the rows inserted so far. The checks still run afterwards and
            // treat any status missing from the mirror as not yet on the server.
            try
            {
                string uri = DominioPadrao + "/gerajsonsqlitestatuspedidos.php?id=" + IdVendedor;
                string recebeDados = await _client.GetStringAsync(uri);

                List<StatusPedidosJson> post = JsonConvert.DeserializeObject<List<StatusPedidosJson>>(recebeDados);

                foreach (StatusPedidosJson dados in post)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                    Conexao.statuspedidosnuvem ins = new Conexao.statuspedidosnuvem();

                    // Convert.ToInt32 turns a null string into 0 but throws on non-numeric text,
                    // and that ends the whole loop through the outer catch.
                    ins.idpedido = Convert.ToInt32(dados.IdPedido);
                    ins.idrecebmult = Convert.ToInt32(dados.IdRecebMult);
                    ins.status = dados.Status;
                    // Only the client id has its own fallback, so a bad value there stores 0
                    // instead of aborting the loop.
                    try
                    {
                        ins.idsqlitecliente = Convert.ToInt32(dados.IdSqliteCliente);
                    }
                    catch
                    {
                        ins.idsqlitecliente = 0;
                    }

                    con.consqlite.Insert((Conexao.statuspedidosnuvem)ins);
                }
            }
            catch
            {

            }

            // The checks run in this order, each in its own try so that one failure does not stop
            // the rest. The order checks and verificacontasrecebidas fill
            // pedidosnaoatualizadosnuvem, and verificaclientesalterados updates clientesalterados.
            // enviapedidosnaoenviados must therefore stay last, because it reads both tables.
            try
            {
                verificapedidosfechados();
            }
            catch { }

            try
            {
                verificapedidosNovos();
            }
            catch { }

            try
            {
                verificapedidostransferidos();
            }
            catch { }


            try
            {
                verificapedidospepinonovo();
            }
            catch { }


            try
            {
                verificacontasrecebidas();
            }
            catch { }


            try
            {
                verificaclientesalterados();
            }
            catch { }

            // enviapedidosnaoenviados is async void; this catch covers only what it throws before
            // its first await.
            try
            {
                enviapedidosnaoenviados();
            }
            catch { }



        }

        /// <summary>
        /// Reconciles locally edited clients with the server. A client the server reports in
        /// statuspedidosnuvem gets its row marked "SIM". A client it does not report gets a pending
        /// "NAO" row if none exists yet.
        /// </summary>
        private void verificaclientesalterados()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientesalterados>();
            var sqlite_clientesalterados = con.consqlite.Query<Conexao.clientesalterados>("select * from clientesalterados");

            foreach (Conexao.clientesalterados ins in sqlite_clientesalterados.ToList())
            {
                string verificamovimentocliente = "NAO";
                string consulta = "select * from statuspedidosnuvem where idsqlitecliente = ?";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                // Binds the client id as a parameter. Any matching status row with idsqlitecliente
                // above 0 counts as already on the server.
                var sqlite_pedidosenviados = con.consqlite.Query<Conexao.statuspedidosnuvem>(consulta, ins.idclientesqlite);
                foreach (Conexao.statuspedidosnuvem csop in sqlite_pedidosenviados.ToList())
                {
                    if (csop.idsqlitecliente > 0)
                    {
                        verificamovimentocliente = "SIM";
                    }
                }
                if (verificamovimentocliente == "NAO")
                {
                    string verificaseexiste = "SIM";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientesalterados>();
                    // Looks for an existing pending row for the same client. When the row being
                    // checked is itself "NAO" it matches here and nothing is inserted, so only a
                    // client whose rows are all "SIM" gains a fresh "NAO" row. Example: row
                    // {idclientesqlite "42", "SIM"} with no server status for 42 adds {"42",
                    // "NAO"}.
                    var verifica = con.consqlite.Query<Conexao.clientesalterados>("select * from clientesalterados where atualizadonuvem like 'NAO' and idclientesqlite = ?", ins.idclientesqlite);
                    foreach (Conexao.clientesalterados ccli in verifica.ToList())
                    {
                        verificaseexiste = "NAO";

                    }

                    if (verificaseexiste == "SIM")
                    {
                        con.AbrirConSqLite();

                        con.consqlite.CreateTable<Conexao.clientesalterados>();
                        Conexao.clientesalterados cli = new Conexao.clientesalterados();
                        cli.idclientesqlite = ins.idclientesqlite;
                        cli.atualizadonuvem = "NAO";

                        con.consqlite.Insert((Conexao.clientesalterados)cli);
                    }

                }
                else
                {
                    // The server has this client, so the row is flagged as updated; the write is
                    // skipped when it already says "SIM".
                    if (ins.atualizadonuvem != "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientesalterados>();
                        var add = con.consqlite.Get<Conexao.clientesalterados>(ins.Id);
                        add.atualizadonuvem = "SIM";
                        con.consqlite.Update(add);

                    }
                }
            }

        }

        /// <summary>
        /// Chooses one pending item and opens AtualizaNuvem for it. When nothing is pending, it
        /// records the confirmation time and returns to MainPage.
        /// </summary>
        private async void enviapedidosnaoenviados()
        {
            // These defaults mean there is nothing to send. The loops below overwrite them for
            // every pending row, so only the last row read survives.
            string enviouCliente = "NAO";
            string codigoEnviarAtualizacao = "0";
            string tipoEnviarAtualizacao = "V";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientesalterados>();
            var sqlite_clientes = con.consqlite.Query<Conexao.clientesalterados>("select * from clientesalterados where atualizadonuvem like 'NAO'");

            // Pending clients are read first with type "C". Any row in pedidosnaoatualizadosnuvem
            // read afterwards replaces that choice, so queued orders and receipts take precedence
            // over clients.
            foreach (Conexao.clientesalterados cadc in sqlite_clientes.ToList())
            {
                try
                {
                    enviouCliente = "SIM";
                    codigoEnviarAtualizacao = cadc.idclientesqlite;
                    tipoEnviarAtualizacao = "C";
                }
                catch
                {
                    enviouCliente = "NAO";
                }

            }


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
            var sqlite_tabela_pedidosnaoatualizados = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem");
            foreach (Conexao.pedidosnaoatualizadosnuvem csop in sqlite_tabela_pedidosnaoatualizados.ToList())
            {
                try
                {
                    enviouCliente = "SIM";
                    tipoEnviarAtualizacao = csop.tipo;
                    // Receipt entries ("P") are identified by idrecebmult. Order entries ("F",
                    // "N", "T") are identified by the order's firebird id stored in idpedido.
                    if (tipoEnviarAtualizacao == "P")
                    {

                        codigoEnviarAtualizacao = csop.idrecebmult.ToString();
                    }
                    else
                    {
                        codigoEnviarAtualizacao = csop.idpedido.ToString();
                    }

                }
                catch
                {
                }
            }

            // Only the single chosen item is sent per run. Example: if the queue's last row is
            // {idpedido 88, "T"}, AtualizaNuvem opens with ("88", "T").
            if (enviouCliente == "SIM")
            {

                if (tipoEnviarAtualizacao == "F")
                {
                    await Navigation.PushAsync(new AtualizaNuvem(codigoEnviarAtualizacao, "F"));
                }

                if (tipoEnviarAtualizacao == "P")
                {
                    await Navigation.PushAsync(new AtualizaNuvem(codigoEnviarAtualizacao, "P"));
                }

                if (tipoEnviarAtualizacao == "N")
                {

                    await Navigation.PushAsync(new AtualizaNuvem(codigoEnviarAtualizacao, "N"));
                }

                if (tipoEnviarAtualizacao == "T")
                {
                    await Navigation.PushAsync(new AtualizaNuvem(codigoEnviarAtualizacao, "T"));

                }

                // For clients this page is removed from the navigation stack before AtualizaNuvem
                // is pushed; the other types push on top of it.
                if (tipoEnviarAtualizacao == "C")
                {
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new AtualizaNuvem(codigoEnviarAtualizacao, "C"));

                }
            }

            else
            {
                // Nothing is pending, so every config row gets the current time as its last
                // confirmed send. Idle time is then re-enabled and MainPage opens.
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                var sqlite_dtnuvem = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                foreach (Conexao.config_sistema ss in sqlite_dtnuvem.ToList())
                {


                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.config_sistema>();
                    var updatecfg = con.consqlite.Get<Conexao.config_sistema>(ss.Id);
                    updatecfg.DataUltimaConfirmacaoEnvio = DateTime.Now;
                    con.consqlite.Update(updatecfg);

                }

                con.AtivaTempoOcioso();

                await Navigation.PushAsync(new MainPage());
            }
        }

        /// <summary>
        /// Checks finished multi-receipts (recebimentomult) against the server's CONTARECEBIDA
        /// statuses.
        /// </summary>
        private void verificacontasrecebidas()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.recebimentomult>();
            // SQLite LIKE without wildcards matches the whole value and ignores ASCII case, so
            // 'FINALIZADO' also matches 'finalizado'. The same holds for the other LIKE filters in
            // this page.
            var sqlite_tabela_pedidos = con.consqlite.Query<Conexao.recebimentomult>("select * from recebimentomult where status like 'FINALIZADO'");
            foreach (Conexao.recebimentomult cp in sqlite_tabela_pedidos.ToList())
            {

                string verificapedidosatualizados = "NAO";

                // A receipt counts as on the server when a CONTARECEBIDA status row carries its id
                // with idrecebmult above 0.
                string cons = "select * from statuspedidosnuvem where idrecebmult = " + cp.idrecebimentomult.ToString() + " and status like 'CONTARECEBIDA'";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                var sqlite_tabela_pedidosenviados = con.consqlite.Query<Conexao.statuspedidosnuvem>(cons);
                foreach (Conexao.statuspedidosnuvem csop in sqlite_tabela_pedidosenviados.ToList())
                {
                    if (csop.idrecebmult > 0)
                    {
                        verificapedidosatualizados = "SIM";
                    }
                }

                // The receipt is not on the server. It is queued as type "P" with idpedido 0,
                // because enviapedidosnaoenviados reads idrecebmult for that type. An existing
                // queue row for the same receipt prevents a duplicate.
                if (verificapedidosatualizados == "NAO")
                {
                    string verificaseexiste = "SIM";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var sqlite_pedidosnaoatualizados = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = " + cp.idrecebimentomult.ToString());
                    foreach (Conexao.pedidosnaoatualizadosnuvem csop in sqlite_pedidosnaoatualizados.ToList())
                    {
                        verificaseexiste = "NAO";

                    }

                    if (verificaseexiste == "SIM")
                    {
                        con.AbrirConSqLite();

                        con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        Conexao.pedidosnaoatualizadosnuvem pna = new Conexao.pedidosnaoatualizadosnuvem();
                        pna.idpedido = 0;
                        pna.idrecebmult = Convert.ToInt32(cp.idrecebimentomult);
                        pna.tipo = "P";

                        con.consqlite.Insert((Conexao.pedidosnaoatualizadosnuvem)pna);
                    }

                }

                else
                {
                    // The receipt is on the server, so it is marked as updated unless it already
                    // is.
                    if (cp.nuvematualizada != "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.recebimentomult>();
                        var upt = con.consqlite.Get<Conexao.recebimentomult>(cp.Id);
                        upt.nuvematualizada = "SIM";
                        con.consqlite.Update(upt);


                    }
                }





            }

        }

        /// <summary>
        /// Handles orders imported as CONFIRMADO that are now in status PEPINO. The inner join on
        /// clientes means an order whose client row is missing locally is never checked.
        /// </summary>
        private void verificapedidospepinonovo()
        {
            string consulta = "select p.* from pedido as p inner join clientes as c on p.idcliente = c.Id where p.origem_ao_importar like 'CONFIRMADO' and p.status like 'PEPINO'";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var sqlite_tabela_pedidos = con.consqlite.Query<Conexao.pedido>(consulta);
            foreach (Conexao.pedido cp in sqlite_tabela_pedidos.ToList())
            {

                string verificapedidosatualizados = "NAO";
                string consultaparaenviaratulizacao;
                string verificatroca = "NAO";

                // Starts from whether the server already holds a FECHADO status for this order.
                consultaparaenviaratulizacao = "select * from statuspedidosnuvem where idpedido = " + cp.idpedidofirebird.ToString() + " and status like 'FECHADO'";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                var sqlite_tabela_pedidosenviados = con.consqlite.Query<Conexao.statuspedidosnuvem>(consultaparaenviaratulizacao);
                foreach (Conexao.statuspedidosnuvem csop in sqlite_tabela_pedidosenviados.ToList())
                {
                    if (csop.idpedido > 0)
                    {
                        verificapedidosatualizados = "SIM";
                    }
                }





                // Any payment row (dinheiro, cheque, cartaobancario or depositobancario) whose
                // numeroorigem equals this order's firebird id marks the order as having payments.
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();
                var sqlite_tabela_din = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.dinheiro cpd in sqlite_tabela_din.ToList())
                {
                    verificatroca = "SIM";
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();
                var sqlite_tabela_chq = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.cheque cpd in sqlite_tabela_chq.ToList())
                {
                    verificatroca = "SIM";
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();
                var sqlite_tabela_crt = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.cartaobancario cpd in sqlite_tabela_crt.ToList())
                {
                    verificatroca = "SIM";
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();
                var sqlite_tabela_dep = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.depositobancario cpd in sqlite_tabela_dep.ToList())
                {
                    verificatroca = "SIM";
                }

                // With payments, the FECHADO result is discarded and only a PAGAMENTO status
                // counts. Example: order 55 has a cheque row and the server shows FECHADO but not
                // PAGAMENTO, so it is queued.
                if (verificatroca == "SIM")
                {
                    verificapedidosatualizados = "NAO";

                    consultaparaenviaratulizacao = "select * from statuspedidosnuvem where idpedido = " + cp.idpedidofirebird.ToString() + " and status like 'PAGAMENTO'";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                    var sqlite_tabela_pedidosenviados1 = con.consqlite.Query<Conexao.statuspedidosnuvem>(consultaparaenviaratulizacao);
                    foreach (Conexao.statuspedidosnuvem csop in sqlite_tabela_pedidosenviados1.ToList())
                    {
                        if (csop.idpedido > 0)
                        {
                            verificapedidosatualizados = "SIM";
                        }
                    }
                }


                if (verificapedidosatualizados == "NAO")
                {
                    string verificaseexiste = "SIM";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var sqlite_pedidosnaoatualizados = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = " + cp.idpedidofirebird.ToString());
                    foreach (Conexao.pedidosnaoatualizadosnuvem csop in sqlite_pedidosnaoatualizados.ToList())
                    {
                        verificaseexiste = "NAO";

                    }

                    // Queued as type "F", the same type used for closed orders, and only when no
                    // queue row for this idpedido exists yet.
                    if (verificaseexiste == "SIM")
                    {
                        con.AbrirConSqLite();

                        con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        Conexao.pedidosnaoatualizadosnuvem pna = new Conexao.pedidosnaoatualizadosnuvem();
                        pna.idpedido = Convert.ToInt32(cp.idpedidofirebird);
                        pna.tipo = "F";

                        con.consqlite.Insert((Conexao.pedidosnaoatualizadosnuvem)pna);
                    }

                }

                else
                {
                    // The required status is on the server, so the order is marked as updated in
                    // the cloud unless it already is.
                    if (cp.nuvematualizada != "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.pedido>();
                        var upt = con.consqlite.Get<Conexao.pedido>(cp.Id);
                        upt.nuvematualizada = "SIM";
                        con.consqlite.Update(upt);


                    }
                }





            }

        }

        /// <summary>
        /// Handles confirmed orders that are now TRANSFERIDO. The only server status required is
        /// TRANSFERIDO; if it is missing, the order is queued as type "T".
        /// </summary>
        private void verificapedidostransferidos()
        {
            string consulta = "select p.* from pedido as p inner join clientes as c on p.idcliente = c.Id where p.origem_ao_importar like 'CONFIRMADO' and p.status like 'TRANSFERIDO'";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var sqlite_tabela_pedidos = con.consqlite.Query<Conexao.pedido>(consulta);
            foreach (Conexao.pedido cp in sqlite_tabela_pedidos.ToList())
            {

                string verificapedidosatualizados = "NAO";
                string consultaparaenviaratulizacao;




                consultaparaenviaratulizacao = "select * from statuspedidosnuvem where idpedido = " + cp.idpedidofirebird.ToString() + " and status like 'TRANSFERIDO'";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                var sqlite_tabela_pedidosenviados = con.consqlite.Query<Conexao.statuspedidosnuvem>(consultaparaenviaratulizacao);
                foreach (Conexao.statuspedidosnuvem csop in sqlite_tabela_pedidosenviados.ToList())
                {
                    if (csop.idpedido > 0)
                    {
                        verificapedidosatualizados = "SIM";
                    }
                }


                if (verificapedidosatualizados == "NAO")
                {
                    string verificaseexiste = "SIM";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var sqlite_pedidosnaoatualizados = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = " + cp.idpedidofirebird.ToString());
                    foreach (Conexao.pedidosnaoatualizadosnuvem csop in sqlite_pedidosnaoatualizados.ToList())
                    {
                        verificaseexiste = "NAO";

                    }

                    if (verificaseexiste == "SIM")
                    {
                        con.AbrirConSqLite();

                        con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        Conexao.pedidosnaoatualizadosnuvem pna = new Conexao.pedidosnaoatualizadosnuvem();
                        pna.idpedido = Convert.ToInt32(cp.idpedidofirebird);
                        pna.tipo = "T";

                        con.consqlite.Insert((Conexao.pedidosnaoatualizadosnuvem)pna);
                    }

                }

                else
                {
                    // A TRANSFERIDO status was found, so the order is flagged as updated.
                    if (cp.nuvematualizada != "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.pedido>();
                        var upt = con.consqlite.Get<Conexao.pedido>(cp.Id);
                        upt.nuvematualizada = "SIM";
                        con.consqlite.Update(upt);


                    }
                }





            }

        }


        /// <summary>
        /// Handles orders typed on the device (origem DIGITADO) that are now CONFIRMADO. The server
        /// must hold both a NOVO and an ITENSNOVO status for the order.
        /// </summary>
        private void verificapedidosNovos()
        {
            string consulta = "select p.* from pedido as p inner join clientes as c on p.idcliente = c.Id where p.origem_ao_importar like 'DIGITADO' and p.status like 'CONFIRMADO'";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var sqlite_tabela_pedidos = con.consqlite.Query<Conexao.pedido>(consulta);
            foreach (Conexao.pedido cp in sqlite_tabela_pedidos.ToList())
            {

                string verificapedidosatualizados = "NAO";
                string verificapedidosatualizadoscapa = "NAO";
                string verificaatualizar = "NAO";
                string consultaparaenviaratulizacao;



                consultaparaenviaratulizacao = "select * from statuspedidosnuvem where idpedido = " + cp.idpedidofirebird.ToString() + " and status like 'NOVO'";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                var sqlite_tabela_pedidosenviados = con.consqlite.Query<Conexao.statuspedidosnuvem>(consultaparaenviaratulizacao);
                foreach (Conexao.statuspedidosnuvem csop in sqlite_tabela_pedidosenviados.ToList())
                {
                    if (csop.idpedido > 0)
                    {
                        verificapedidosatualizados = "SIM";
                    }
                }

                consultaparaenviaratulizacao = "select * from statuspedidosnuvem where idpedido = " + cp.idpedidofirebird.ToString() + " and status like 'ITENSNOVO'";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                var sqlite_tabela_pedidosenviadoscapa = con.consqlite.Query<Conexao.statuspedidosnuvem>(consultaparaenviaratulizacao);
                foreach (Conexao.statuspedidosnuvem csopcapa in sqlite_tabela_pedidosenviadoscapa.ToList())
                {
                    if (csopcapa.idpedido > 0)
                    {
                        verificapedidosatualizadoscapa = "SIM";
                    }
                }

                // Either status missing is enough to queue the order as type "N"; for example,
                // NOVO present with ITENSNOVO absent still queues it.
                if (verificapedidosatualizados == "NAO")
                {
                    verificaatualizar = "SIM";
                }

                if (verificapedidosatualizadoscapa == "NAO")
                {
                    verificaatualizar = "SIM";
                }

                if (verificaatualizar == "SIM")
                {
                    string verificaseexiste = "SIM";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var sqlite_pedidosnaoatualizados = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = " + cp.idpedidofirebird.ToString());
                    foreach (Conexao.pedidosnaoatualizadosnuvem csop in sqlite_pedidosnaoatualizados.ToList())
                    {
                        verificaseexiste = "NAO";

                    }

                    if (verificaseexiste == "SIM")
                    {
                        con.AbrirConSqLite();

                        con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        Conexao.pedidosnaoatualizadosnuvem pna = new Conexao.pedidosnaoatualizadosnuvem();
                        pna.idpedido = Convert.ToInt32(cp.idpedidofirebird);
                        pna.tipo = "N";

                        con.consqlite.Insert((Conexao.pedidosnaoatualizadosnuvem)pna);
                    }

                }

                else
                {
                    // Both statuses are present, so the order is marked as updated in the cloud.
                    if (cp.nuvematualizada != "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.pedido>();
                        var upt = con.consqlite.Get<Conexao.pedido>(cp.Id);
                        upt.nuvematualizada = "SIM";
                        con.consqlite.Update(upt);


                    }
                }





            }

        }

        /// <summary>
        /// Handles confirmed orders that are now FECHADO. The server must hold FECHADO and,
        /// depending on the order's payments and total, also PAGAMENTO.
        /// </summary>
        private void verificapedidosfechados()
        {
            string consulta = "select p.* from pedido as p inner join clientes as c on p.idcliente = c.Id where p.origem_ao_importar like 'CONFIRMADO' and p.status like 'FECHADO'";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var sqlite_tabela_pedidos = con.consqlite.Query<Conexao.pedido>(consulta);
            foreach (Conexao.pedido cp in sqlite_tabela_pedidos.ToList())
            {

                string verificapedidosatualizados = "NAO";
                string verificapedidosatualizadospagamento = "NAO";
                string verificatroca = "NAO";
                string consultaparaenviaratulizacao;

                string verificaatualizar = "NAO";

                consultaparaenviaratulizacao = "select * from statuspedidosnuvem where idpedido = " + cp.idpedidofirebird.ToString() + " and status like 'FECHADO'";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                var sqlite_tabela_pedidosenviados = con.consqlite.Query<Conexao.statuspedidosnuvem>(consultaparaenviaratulizacao);
                foreach (Conexao.statuspedidosnuvem csop in sqlite_tabela_pedidosenviados.ToList())
                {
                    if (csop.idpedido > 0)
                    {
                        verificapedidosatualizados = "SIM";
                    }
                }




                // verificatroca starts as "NAO" for an order with a positive total and as "VAZIO"
                // for a zero or negative total. The payment lookups below turn either value into
                // "SIM".
                if (cp.totalvenda > 0)
                {
                    verificatroca = "NAO";
                }
                else
                {
                    verificatroca = "VAZIO";
                }
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();
                var sqlite_tabela_din = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.dinheiro cpd in sqlite_tabela_din.ToList())
                {
                    verificatroca = "SIM";
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();
                var sqlite_tabela_chq = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.cheque cpd in sqlite_tabela_chq.ToList())
                {
                    verificatroca = "SIM";
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();
                var sqlite_tabela_crt = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.cartaobancario cpd in sqlite_tabela_crt.ToList())
                {
                    verificatroca = "SIM";
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();
                var sqlite_tabela_dep = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = " + cp.idpedidofirebird.ToString());
                foreach (Conexao.depositobancario cpd in sqlite_tabela_dep.ToList())
                {
                    verificatroca = "SIM";
                }

                // Orders with payment rows also need a PAGAMENTO status on the server.
                if (verificatroca == "SIM")
                {

                    consultaparaenviaratulizacao = "select * from statuspedidosnuvem where idpedido = " + cp.idpedidofirebird.ToString() + " and status like 'PAGAMENTO'";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
                    var sqlite_tabela_pedidosenviadospagamento = con.consqlite.Query<Conexao.statuspedidosnuvem>(consultaparaenviaratulizacao);
                    foreach (Conexao.statuspedidosnuvem csop in sqlite_tabela_pedidosenviadospagamento.ToList())
                    {
                        if (csop.idpedido > 0)
                        {
                            verificapedidosatualizadospagamento = "SIM";
                        }
                    }

                }

                // An order with no positive total and no payments needs only FECHADO, so PAGAMENTO
                // is treated as present once FECHADO is found.
                if (verificatroca == "VAZIO" && verificapedidosatualizados == "SIM")
                {
                    verificapedidosatualizadospagamento = "SIM";
                }

                if (verificapedidosatualizados == "NAO")
                {
                    verificaatualizar = "SIM";
                }



                // verificapedidosatualizadospagamento becomes "SIM" only through the two branches
                // above. An order with a positive total but no payment rows therefore arrives here
                // as "NAO" and is queued. Example: totalvenda 150 with no dinheiro, cheque, card
                // or deposit rows is queued as "F" on every run.
                if (verificapedidosatualizadospagamento == "NAO")
                {
                    verificaatualizar = "SIM";
                }

                if (verificaatualizar == "SIM")
                {
                    string verificaseexiste = "SIM";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var sqlite_pedidosnaoatualizados = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = " + cp.idpedidofirebird.ToString());
                    foreach (Conexao.pedidosnaoatualizadosnuvem csop in sqlite_pedidosnaoatualizados.ToList())
                    {
                        verificaseexiste = "NAO";

                    }

                    // The order is inserted only if it has no queue entry yet, matched by
                    // idpedido.
                    if (verificaseexiste == "SIM")
                    {
                        con.AbrirConSqLite();

                        con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                        Conexao.pedidosnaoatualizadosnuvem pna = new Conexao.pedidosnaoatualizadosnuvem();
                        pna.idpedido = Convert.ToInt32(cp.idpedidofirebird);
                        pna.tipo = "F";

                        con.consqlite.Insert((Conexao.pedidosnaoatualizadosnuvem)pna);
                    }

                }

                else
                {
                    // All required statuses are present, so the order is marked as updated in the
                    // cloud unless it already is.
                    if (cp.nuvematualizada != "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.pedido>();
                        var upt = con.consqlite.Get<Conexao.pedido>(cp.Id);
                        upt.nuvematualizada = "SIM";
                        con.consqlite.Update(upt);


                    }
                }

            }
        }


    }
}
