/*
 * Copies the data held in the device's local SQLite store into staging tables on a Firebird server
 * and tags each copied row with one export number. The confirm handler waits 15 seconds and then
 * runs the export sequence. That sequence first registers an export record for the praça and
 * today's date and reads back its id. It then copies clients, orders, order items, receivables and
 * the money, cheque, card and deposit entries, and finally marks the export record as successful.
 * The shared fields hold the connection helper and the praça and export ids, so registration has
 * to run before any copy step, and each copy step sends one text-built INSERT per local row.
 */
using System;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Timers;

using Matcha.BackgroundService;

using FirebirdSql.Data.FirebirdClient;

namespace SysaVan {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportarCarga : ContentPage {
        /// <summary>
        /// Helper shared by all steps: consqlite is the local SQLite connection that AbrirConSqLite
        /// opens, and caminhobancofb is the Firebird connection string that the constructor sets
        /// and the export steps read.
        /// </summary>
        private Conexao con = new Conexao();
        /// <summary>
        /// registraexportacao fills IdPraca and IdExportacao, and every later INSERT and the final
        /// UPDATE concatenate them into their SQL. Only testefb reads serverexterno.
        /// </summary>
        private string IdPraca, IdExportacao, serverexterno;
        /// <summary>
        /// Keeps the device screen on for the length of the export, makes sure config_sistema
        /// exists locally and reads all its rows to choose the Firebird connection string kept in
        /// con.caminhobancofb.
        /// </summary>
        public ExportarCarga() {
            InitializeComponent();
            DeviceDisplay.KeepScreenOn = true;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            List<Conexao.config_sistema> cs = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList();

            serverexterno = "database=dbserver.example/3052:/home/valleza/bancos/BANCOSAC.FDB; user=SYSDBA; password=<EXTERNAL_DB_PASSWORD>; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
            
            // Default connection string. It stays in place when config_sistema has no rows.
            con.caminhobancofb = "database=192.168.0.201:C:\\Valleza\\Bancos\\BANCO.FDB; user=SYSDBA; password=<DB_PASSWORD>; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
            // Every config row overwrites caminhobancofb, so when there are several rows the last
            // one read decides. A caminhobancoexterno longer than three characters becomes the
            // database part of the string; a shorter value falls back to the default.
            foreach (var x in cs) {
                if (x.caminhobancoexterno.Length > 3) {
                    con.caminhobancofb = "database =" + x.caminhobancoexterno + "; user=SYSDBA; password=<DB_PASSWORD>; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
                } else {
                    con.caminhobancofb = "database=192.168.0.201:C:\\Valleza\\Bancos\\BANCO.FDB; user=SYSDBA; password=<DB_PASSWORD>; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
                }
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal: d'agua becomes
        /// d''agua. A null value makes the null-conditional chain return null, and string
        /// concatenation turns that into an empty string, so the column receives ''.
        /// </summary>
        private static string escapatexto(object valor) {
            return valor?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Sends one chosen order and its items straight to the database in serverexterno under the
        /// fixed export number 4545, then shows a FIM alert. Unlike exportar, it neither registers
        /// an export nor wraps its steps in try/catch.
        /// </summary>
        async void testefb(System.Object sender, System.EventArgs args) {

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            List<Conexao.pedido> pedido = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = 2126").ToList();

            foreach (var x in pedido) {
                string aspas = "'";
                // Same date conversion as in exportarpedido: ten characters of the
                // culture-formatted date, with slashes turned into dots.
                string datafechamento = x.datafechamento.ToString().Substring(0, 10);
                datafechamento = datafechamento.Replace('/', '.');
                string dataconferido = x.dataconferido.ToString().Substring(0, 10);
                dataconferido = dataconferido.Replace('/', '.');

                string data_retorno = x.data_retorno.ToString().Substring(0, 10);
                data_retorno = data_retorno.Replace('/', '.');

                // "0" is sent as ID_CLIENTE when no local client has the order's idcliente as its
                // Id.
                string idclientefirebird = "0";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                List<Conexao.clientes> clientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + x.idcliente.ToString()).ToList();
                foreach (var z in clientes) {
                    idclientefirebird = z.idclientefirebird.ToString();
                }
                /*
                (ID_PEDIDO_FIREBIRD, ID_CARGA, ID_CLIENTE, ID_VENDEDOR, STATUS, DATA_FECHAMENTO,
DATA_CONFERIDO, TOTAL_DINHEIRO, TOTAL_CHEQUE, TOTAL_CARTAO, VALOR_COMISSAO,
TOTAL_VENDA, TOTAL_DEVOLUCAO, TOTAL_PEPINO, OBSERVACAO, ID_EXPORTACAO,
TOTAL_BRINDE, TOTAL_DEPOSITO, ID_CLIENTE_SQLITE)
                */
                string totalvenda = x.totalvenda.ToString().Replace(",", ".");
                // Totals are printed with the current culture, and any comma is turned into a dot
                // so SQL reads a decimal literal: 12,50 becomes 12.50. Unlike exportarpedido, no
                // value here falls back to 0 when it fails.
                string totaldinheiro = x.totaldinheiro.ToString().Replace(",", ".");
                string totalcheque = x.totalcheque.ToString().Replace(",", ".");
                string totalcartao = x.totalcartao.ToString().Replace(",", ".");
                string totaldeposito = x.totaldeposito.ToString().Replace(",", ".");
                string valorcomissao = x.valorcomissao.ToString().Replace(",", ".");
                string totaldevolucao = x.totaldevolucao.ToString().Replace(",", ".");
                string totalpepino = x.totalpepino.ToString().Replace(",", ".");
                string totalbrinde = x.totalbrinde.ToString().Replace(",", ".");

                // The export number is fixed here instead of coming from registraexportacao, and
                // it overwrites the shared IdExportacao field that the other steps also read.
                IdExportacao = "4545";

                string textosql = "INSERT INTO " + "SQLITE_PEDIDOS " + "(" +
                    "ID_PEDIDO_FIREBIRD" + ", " +
                    "ID_CARGA" + ", " +
                    "ID_CLIENTE" + ", " +
                    "ID_VENDEDOR" + ", " +
                    "STATUS" + ", " +
                    "DATA_FECHAMENTO" + "," +
                    "DATA_CONFERIDO" + ", " +
                    "TOTAL_DINHEIRO" + ", " +
                    "TOTAL_CHEQUE" + ", " +
                    "TOTAL_CARTAO" + ", " +
                    "VALOR_COMISSAO" + "," +
                    "TOTAL_VENDA" + ", " +
                    "TOTAL_DEVOLUCAO" + ", " +
                    "TOTAL_PEPINO" + ", " +
                    "OBSERVACAO" + ", " +
                    "ID_EXPORTACAO" + "," +
                    "TOTAL_BRINDE" + ", " +
                    "TOTAL_DEPOSITO" + ", " +
                    "ID_CLIENTE_SQLITE" + ", " +
                    "DATA_RETORNO" + ")" +

                    "VALUES (" +
                    aspas + x.idpedidofirebird.ToString() + aspas + "," +
                    aspas + x.idcarga.ToString() + aspas + "," +
                    aspas + idclientefirebird + aspas + "," +
                    aspas + x.idvendedor.ToString() + aspas + "," +
                    aspas + escapatexto(x.status) + aspas + "," +
                    aspas + datafechamento + aspas + "," +
                    aspas + dataconferido + aspas + "," +
                    aspas + totaldinheiro + aspas + "," +
                    aspas + totalcheque + aspas + "," +
                    aspas + totalcartao + aspas + "," +
                    aspas + valorcomissao + aspas + "," +
                    aspas + totalvenda + aspas + "," +
                    aspas + totaldevolucao + aspas + "," +
                    aspas + totalpepino + aspas + "," +
                    aspas + escapatexto(x.observacao) + aspas + "," +
                    aspas + IdExportacao + aspas + "," +
                    aspas + totalbrinde + aspas + "," +
                    aspas + totaldeposito + aspas + "," +
                    aspas + x.idcliente.ToString() + aspas + "," +
                    aspas + data_retorno + aspas + ")";

                // Each order row opens its own connection to serverexterno, not to caminhobancofb.
                var tmp1 = new FbConnection(serverexterno);
                tmp1.Open();
                var cmd1 = new FbCommand(textosql, tmp1);
                cmd1.ExecuteNonQuery();
            }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                // Items are picked by their local idpedido column, while the order above was
                // picked by idpedidofirebird, so the two filters read different columns.
                List<Conexao.itenspedido> itenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = 2126").ToList();

                foreach (var x in itenspedido) {

                    string aspas = "'";
                    /*
                    (ID_PRODUTO, ID_PEDIDO, QUANTIDADE, ID_GRADE,
VALOR_UNIT, QUANT_DEVOLVIDA, QUANT_CONFERIDA, QUANT_VENDIDA, QUANT_ALTERADA,
NOVO_REMARCADO, QUANT_BRINDE, ID_EXPORTACAO, ID_ITEM_FIREBIRD)
                    */

                    string idproduto;
                    // Each field gets the same per-field fallback as in exportaritenspedido: "0",
                    // or NAO for NOVO_REMARCADO.
                    try {
                        idproduto = x.idproduto.ToString();
                    } catch {
                        idproduto = "0";
                    }
                    string idpedido;
                    try {
                        idpedido = x.idpedido.ToString();
                    } catch {
                        idpedido = "0";
                    }

                    string quantidade;
                    try {
                        quantidade = x.quantidade.ToString();
                    } catch {
                        quantidade = "0";
                    }

                    string idgrade;
                    try {
                        idgrade = x.idgrade.ToString();
                    } catch {
                        idgrade = "0";
                    }

                    string valorunit;
                    try {
                        valorunit = x.valorunit.ToString();
                    } catch {
                        valorunit = "0";
                    }

                    string quantdevolvida;
                    try {
                        quantdevolvida = x.quantdevolvida.ToString();
                    } catch {
                        quantdevolvida = "0";
                    }

                    string quantconferida;
                    try {
                        quantconferida = x.quantconferida.ToString();
                    } catch {
                        quantconferida = "0";
                    }

                    string quantvendida;
                    try {
                        quantvendida = x.quantvendida.ToString();
                    } catch {
                        quantvendida = "0";
                    }

                    string quantalterada;
                    try {
                        quantalterada = x.quantalterada.ToString();
                    } catch {
                        quantalterada = "0";
                    }

                    string novoremarcacao;
                    try {
                        novoremarcacao = x.novoremarcacao.ToString();
                    } catch {
                        novoremarcacao = "NAO";
                    }

                    string quantbrinde;
                    try {
                        quantbrinde = x.quantbrinde.ToString();
                    } catch {
                        quantbrinde = "0";
                    }
                    string ITENSPEDIDOFIREBIRD;
                    try {
                        ITENSPEDIDOFIREBIRD = x.iditemfirebird.ToString();
                    } catch {
                        ITENSPEDIDOFIREBIRD = "0";
                    }

                    // Only the unit price gets the comma-to-dot conversion, as in
                    // exportaritenspedido.
                    string vu = valorunit.Replace(",", ".");

                    string textosql = "INSERT INTO " + "SQLITE_ITENSPEDIDOS " + "(" +
                        "ID_PRODUTO" + ", " +
                        "ID_PEDIDO" + ", " +
                        "QUANTIDADE" + ", " +
                        "ID_GRADE" + "," +
                        "VALOR_UNIT" + ", " +
                        "QUANT_DEVOLVIDA" + ", " +
                        "QUANT_CONFERIDA" + ", " +
                        "QUANT_VENDIDA" + ", " +
                        "QUANT_ALTERADA" + "," +
                        "NOVO_REMARCADO" + ", " +
                        "QUANT_BRINDE" + ", " +
                        "ID_EXPORTACAO" + ", " +
                        "ID_ITEM_FIREBIRD" + ")" +

                        "VALUES (" +
                        aspas + idproduto + aspas + "," +
                        aspas + idpedido + aspas + "," +
                        aspas + quantidade + aspas + "," +
                        aspas + idgrade + aspas + "," +
                        aspas + vu + aspas + "," +
                        aspas + quantdevolvida + aspas + "," +
                        aspas + quantconferida + aspas + "," +
                        aspas + quantvendida + aspas + "," +
                        aspas + quantalterada + aspas + "," +
                        aspas + escapatexto(novoremarcacao) + aspas + "," +
                        aspas + quantbrinde + aspas + "," +
                        aspas + IdExportacao + aspas + "," +
                        aspas + ITENSPEDIDOFIREBIRD + aspas + ")";

                    // Items also go to serverexterno, one connection per row.
                    var tmp1 = new FbConnection(serverexterno);
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }

                // Shown once, after both loops finish without throwing.
                await DisplayAlert("Atenção!!!", "FIM", "OK");
            
        }

        /// <summary>
        /// Runs the export steps in a fixed order. Each step sits in its own try/catch, so a
        /// failure shows that step's Falha alert and the next step still runs. Each alert is
        /// awaited, so the next step starts only after the user taps OK. registraexportacao must
        /// stay first because it sets IdExportacao, which every later INSERT and the final UPDATE
        /// use.
        /// </summary>
        async void exportar() {
            try {
                registraexportacao();
                await DisplayAlert("Atenção!!!", "Registro OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha REGISTRO", "OK");
            }
            // Clients are sent before orders, and orders before items. Each step only reads local
            // tables, so the order only affects which rows reach the server before a failure.
            try {
                exportarclientes();
                await DisplayAlert("Atenção!!!", "Clientes OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha CLIENTES", "OK");
            }
            try {
                exportarpedido();
                await DisplayAlert("Atenção!!!", "Pedido OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha PEDIDO", "OK");
            }
            try {
                exportaritenspedido();
                await DisplayAlert("Atenção!!!", "Itens Pedido OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha ITENS PEDIDO", "OK");
            }
            try {
                exportarcontas_receber();
                await DisplayAlert("Atenção!!!", "Receber OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha RECEBER", "OK");
            }
            try {
                exportadinheiro();
                await DisplayAlert("Atenção!!!", "Dinheiro OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha DINHEIRO", "OK");
            }
            try {
                exportarcheque();
                await DisplayAlert("Atenção!!!", "Cheque OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha CHEQUE", "OK");
            }
            try {
                exportarcartao();
                await DisplayAlert("Atenção!!!", "Cartao OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha CARTAO", "OK");
            }
            try {
                exportardeposito();
                await DisplayAlert("Atenção!!!", "Deposito OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha DEPOSITO", "OK");
            }
            // Runs even when earlier steps failed, because each catch lets the sequence go on. The
            // record is marked SIM regardless of those failures.
            try {
                marcaregistroexportacaocomosucesso();
                await DisplayAlert("Atenção!!!", "Registrado SUcesso OK", "OK");
            } catch {
                await DisplayAlert("Atenção!!!", "Falha Registrar Sucesso", "OK");
            }

            // The user sees this notice before the process ends.
            await DisplayAlert("Atenção!!!", "O Aplicativo Será Fechado Para Atualizar Os Dados", "OK");
            // Ends the app's own process as soon as the alert is dismissed; no code after this
            // line runs.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        /// <summary>
        /// Click handler. It starts the waiting spinner and schedules exportar once after 15
        /// seconds. Returning false stops the timer from repeating. The call is posted to the main
        /// thread because exportar shows alerts.
        /// </summary>
        void confirmarexportacao(System.Object sender, System.EventArgs args) {
            gif_aguarde.IsRunning = true;
            Device.StartTimer(new TimeSpan(0, 0, 15), () => {
                Device.BeginInvokeOnMainThread(() => {
                    exportar();
                });
                return false;
            });
        }

        /// <summary>
        /// Copies every local contas_receber row into SQLITE_CONTAS_RECEBER with its Firebird
        /// receipt id, the settled value and the recebido text, all tagged with IdExportacao.
        /// </summary>
        private void exportarcontas_receber() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            List<Conexao.contas_receber> contareceber = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber").ToList();

            foreach (var x in contareceber) {
                string aspas = "'";
                // The settled value goes through the comma-to-dot conversion: 80,00 becomes 80.00.
                string valor_quitado = x.valor_quitado.ToString().Replace(",", ".");

                string textosql = "INSERT INTO " + "SQLITE_CONTAS_RECEBER " + "(" +
                    "ID_RECEBIMENTO_FIREBIRD" + ", " +
                    "VALOR_QUITADO" + ", " +
                    "RECEBIDO" + ", " +
                    "ID_EXPORTACAO" + ")" +

                    "VALUES (" +

                    aspas + x.id_recebimento_firebird.ToString() + aspas + "," +
                    aspas + valor_quitado + aspas + "," +
                    aspas + escapatexto(x.recebido) + aspas + "," +
                    aspas + IdExportacao + aspas + ")";

                // Each row uses its own connection, which the using block closes after the INSERT.
                // A failing INSERT throws out of the loop, so earlier rows stay written and later
                // ones are skipped.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sets EXPORTADO_COM_SUCESSO to SIM on the export record. IdExportacao is placed unquoted,
        /// so it must hold the numeric id that registraexportacao read back.
        /// </summary>
        private void marcaregistroexportacaocomosucesso() {
            string aspas = "'";
            string textosql = "UPDATE SQLITE_EXPORTACAO a SET a.EXPORTADO_COM_SUCESSO = " + aspas + "SIM" + aspas + " WHERE a.ID_EXPORTACAO = " + IdExportacao;

            // A single statement on one connection, run once after all the copy steps.
            var tmp1 = new FbConnection(con.caminhobancofb);
            tmp1.Open();
            var cmd1 = new FbCommand(textosql, tmp1);
            cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Copies every local depositobancario row into SQLITE_DEPOSITO: value, origin number,
        /// export number and origin text.
        /// </summary>
        private void exportardeposito() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();
            List<Conexao.depositobancario> deposito = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario").ToList();

            foreach (var x in deposito) {
                string aspas = "'";
                /*
                numero serial da tabela local
                valor
                numeroorigem
                origem
                idexportacao
                destino
                */
                string valor = x.valor.ToString().Replace(",", ".");

                // The column list and the VALUES list are matched by position, so any added column
                // must go into both at the same place.
                string textosql = "INSERT INTO " + "SQLITE_DEPOSITO " + "(" +
                    "VALOR" + ", " +
                    "NUMERO_ORIGEM" + ", " +
                    "ID_EXPORTACAO" + ", " +
                    "ORIGEM" + ")" +
                    "VALUES (" +
                    aspas + valor + aspas + "," +
                    aspas + x.numeroorigem.ToString() + aspas + "," +
                    aspas + IdExportacao + aspas + "," +
                    aspas + escapatexto(x.origem) + aspas + ")";

                // One connection per deposit row. A failure stops the loop and leaves earlier rows
                // in place.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same shape as exportardeposito, but it reads cartaobancario and writes to SQLITE_CARTAO.
        /// </summary>
        private void exportarcartao() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();
            List<Conexao.cartaobancario> cartao = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario").ToList();

            foreach (var x in cartao) {
                string aspas = "'";
                /*
                numero serial da tabela local
                valor
                numeroorigem
                origem
                idexportacao
                destino
                */
                string valor = x.valor.ToString().Replace(",", ".");

                string textosql = "INSERT INTO " + "SQLITE_CARTAO " + "(" +
                    "VALOR" + ", " +
                    "NUMERO_ORIGEM" + ", " +
                    "ID_EXPORTACAO" + ", " +
                    "ORIGEM" + ")" +
                    "VALUES (" +
                    aspas + valor + aspas + "," +
                    aspas + x.numeroorigem.ToString() + aspas + "," +
                    aspas + IdExportacao + aspas + "," +
                    aspas + escapatexto(x.origem) + aspas + ")";

                // One connection per card row, closed by the using block.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same shape again for local cheque rows, which go to SQLITE_CHEQUE with value, origin
        /// number, export number and origin.
        /// </summary>
        private void exportarcheque() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();
            List<Conexao.cheque> cheque = con.consqlite.Query<Conexao.cheque>("select * from cheque").ToList();

            foreach (var x in cheque) {
                string aspas = "'";
                /*
                valor,numeroorigem,origem
                */
                string valor = x.valor.ToString().Replace(",", ".");

                string textosql = "INSERT INTO " + "SQLITE_CHEQUE " + "(" +
                    "VALOR" + ", " +
                    "NUMERO_ORIGEM" + ", " +
                    "ID_EXPORTACAO" + ", " +
                    "ORIGEM" + ")" +
                    "VALUES (" +
                    aspas + valor + aspas + "," +
                    aspas + x.numeroorigem.ToString() + aspas + "," +
                    aspas + IdExportacao + aspas + "," +
                    aspas + escapatexto(x.origem) + aspas + ")";

                // One connection per cheque row. A failing INSERT ends the step at that row.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Copies every local dinheiro row into SQLITE_DINHEIRO. Unlike cheque, card and deposit,
        /// it also sends a destination number and a destination text.
        /// </summary>
        private void exportadinheiro() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();
            List<Conexao.dinheiro> dinheiro = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro").ToList();

            foreach (var x in dinheiro) {
                string aspas = "'";
                /*
                id da tabela local
                fk pedido
                fk carga
                numero origem
                origem
                numero destino
                destino
                valor
                status
                */
                string valor = x.valor.ToString().Replace(",", ".");

                // Both text fields, origem and destino, pass through escapatexto. The numeric
                // fields are written as printed.
                string textosql = "INSERT INTO " + "SQLITE_DINHEIRO " + "("+
                "VALOR" + ", " +
                "NUMERO_ORIGEM" + ", " +
                "ORIGEM" + ", " +
                "NUMERO_DESTINO" + ", " +
                "ID_EXPORTACAO" + ", " +
                "DESTINO" + ")" +
                "VALUES ("+
                aspas + valor + aspas + "," +
                aspas + x.numeroorigem.ToString() + aspas + "," +
                aspas + escapatexto(x.origem) + aspas + "," +
                aspas + x.numerodestino.ToString() + aspas + "," +
                aspas + IdExportacao + aspas + "," +
                aspas + escapatexto(x.destino) + aspas + ")";

                // One connection per cash row, closed after its INSERT.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Copies every local itenspedido row into SQLITE_ITENSPEDIDOS, adding the current
        /// IdExportacao and the item's Firebird id.
        /// </summary>
        private void exportaritenspedido() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            List<Conexao.itenspedido> itenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido").ToList();

            foreach (var x in itenspedido) {
                string aspas = "'";
                /*
                int id_produto int, fk
	int id_pedido, fk
	decimal quantidade,
	int id_grade, fk
	decimal valor_unit,
	decimal quant_devolvida,
	decimal quant_conferida,
	decimal quant_vendida,
	decimal quant_alterada,
	string novo_remarcado,
	decimal quant_brinde
                */
                string idproduto;
                // Each field is read in its own try/catch, so a value that throws when read or
                // printed is sent as "0" instead of ending the whole step.
                try {
                    idproduto = x.idproduto.ToString();
                } catch {
                    idproduto = "0";
                }
                string idpedido;
                try {
                    idpedido = x.idpedido.ToString();
                } catch {
                    idpedido = "0";
                }

                string quantidade;
                try {
                    quantidade = x.quantidade.ToString();
                } catch {
                    quantidade = "0";
                }

                string idgrade;
                try {
                    idgrade = x.idgrade.ToString();
                } catch {
                    idgrade = "0";
                }

                string valorunit;
                try {
                    valorunit = x.valorunit.ToString();
                } catch {
                    valorunit = "0";
                }

                string quantdevolvida;
                try {
                    quantdevolvida = x.quantdevolvida.ToString();
                } catch {
                    quantdevolvida = "0";
                }

                string quantconferida;
                try {
                    quantconferida = x.quantconferida.ToString();
                } catch {
                    quantconferida = "0";
                }

                string quantvendida;
                try {
                    quantvendida = x.quantvendida.ToString();
                } catch {
                    quantvendida = "0";
                }

                string quantalterada;
                try {
                    quantalterada = x.quantalterada.ToString();
                } catch {
                    quantalterada = "0";
                }

                string novoremarcacao;
                try {
                    novoremarcacao = x.novoremarcacao.ToString();
                } catch {
                    // NOVO_REMARCADO falls back to the text NAO rather than "0".
                    novoremarcacao = "NAO";
                }

                string quantbrinde;
                try {
                    quantbrinde = x.quantbrinde.ToString();
                } catch {
                    quantbrinde = "0";
                }
                string ITENSPEDIDOFIREBIRD;
                try {
                    ITENSPEDIDOFIREBIRD = x.iditemfirebird.ToString();
                } catch {
                    ITENSPEDIDOFIREBIRD = "0";
                }

                // Only the unit price is converted from comma to dot, for example 3,75 becomes
                // 3.75. The quantities are written as printed.
                string vu = valorunit.Replace(",", ".");

                // Thirteen columns matched by position with the thirteen quoted values below.
                string textosql = "INSERT INTO " + "SQLITE_ITENSPEDIDOS " + "(" +
                    "ID_PRODUTO" + ", " +
                    "ID_PEDIDO" + ", " +
                    "QUANTIDADE" + ", " +
                    "ID_GRADE" + "," +
                    "VALOR_UNIT" + ", " +
                    "QUANT_DEVOLVIDA" + ", " +
                    "QUANT_CONFERIDA" + ", " +
                    "QUANT_VENDIDA" + ", " +
                    "QUANT_ALTERADA" + "," +
                    "NOVO_REMARCADO" + ", " +
                    "QUANT_BRINDE" + ", " +
                    "ID_EXPORTACAO" + ", " +
                    "ID_ITEM_FIREBIRD" +")" +

                    "VALUES (" +
                    aspas + idproduto + aspas + "," +
                    aspas + idpedido + aspas + "," +
                    aspas + quantidade + aspas + "," +
                    aspas + idgrade + aspas + "," +
                    aspas + vu + aspas + "," +
                    aspas + quantdevolvida + aspas + "," +
                    aspas + quantconferida + aspas + "," +
                    aspas + quantvendida + aspas + "," +
                    aspas + quantalterada + aspas + "," +
                    aspas + escapatexto(novoremarcacao) + aspas + "," +
                    aspas + quantbrinde + aspas + "," +
                    aspas + IdExportacao + aspas + "," +
                    aspas + ITENSPEDIDOFIREBIRD + aspas + ")";

                // One connection per item row, closed by the using block.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Copies every local pedido row into SQLITE_PEDIDOS. It converts the three dates, looks up
        /// the client's Firebird id and quotes every total.
        /// </summary>
        private void exportarpedido() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            List<Conexao.pedido> pedido = con.consqlite.Query<Conexao.pedido>("select * from pedido").ToList();

            foreach (var x in pedido) {
                string aspas = "'";
                // Keeps the first ten characters of the culture-formatted DateTime and swaps
                // slashes for dots. With a culture that prints dd/MM/yyyy first, this gives
                // dd.MM.yyyy, which Firebird reads as day, month and year.
                string datafechamento = x.datafechamento.ToString().Substring(0, 10);
                datafechamento = datafechamento.Replace('/', '.');
                string dataconferido = x.dataconferido.ToString().Substring(0, 10);
                dataconferido = dataconferido.Replace('/', '.');

                string data_retorno = x.data_retorno.ToString().Substring(0, 10);
                data_retorno = data_retorno.Replace('/', '.');

                // Starts at "0" and takes idclientefirebird from the local client whose Id equals
                // the order's idcliente. If several rows match, the last one wins; if none match,
                // "0" is kept.
                string idclientefirebird = "0";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                List<Conexao.clientes> clientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + x.idcliente.ToString()).ToList();
                foreach (var z in clientes) {
                    idclientefirebird = z.idclientefirebird.ToString();
                }
                /*
                (ID_PEDIDO_FIREBIRD, ID_CARGA, ID_CLIENTE, ID_VENDEDOR, STATUS, DATA_FECHAMENTO,
DATA_CONFERIDO, TOTAL_DINHEIRO, TOTAL_CHEQUE, TOTAL_CARTAO, VALOR_COMISSAO,
TOTAL_VENDA, TOTAL_DEVOLUCAO, TOTAL_PEPINO, OBSERVACAO, ID_EXPORTACAO,
TOTAL_BRINDE, TOTAL_DEPOSITO, ID_CLIENTE_SQLITE)
                */
                
                string totalvenda;
                // Each total is converted from comma to dot inside its own try/catch, so a value
                // that throws is sent as 0 instead of dropping the order. For example, 150,25 is
                // sent as 150.25.
                try {
                    totalvenda = x.totalvenda.ToString().Replace(",", ".");
                } catch {
                    totalvenda = "0";
                }

                string totaldinheiro;
                try {
                    totaldinheiro = x.totaldinheiro.ToString().Replace(",", ".");
                } catch {
                    totaldinheiro = "0";
                }
                string totalcheque;
                try {
                    totalcheque = x.totalcheque.ToString().Replace(",", ".");
                } catch {
                    totalcheque = "0";
                }
                string totalcartao;
                try {
                    totalcartao = x.totalcartao.ToString().Replace(",", ".");
                } catch {
                    totalcartao = "0";
                }
                string totaldeposito;
                try {
                    totaldeposito = x.totaldeposito.ToString().Replace(",", ".");
                } catch {
                    totaldeposito = "0";
                }
                string valorcomissao;
                try {
                    valorcomissao = x.valorcomissao.ToString().Replace(",", ".");
                } catch {
                    valorcomissao = "0";
                }
                string totaldevolucao;
                try {
                    totaldevolucao = x.totaldevolucao.ToString().Replace(",", ".");
                } catch {
                    totaldevolucao = "0";
                }
                
                string totalpepino;
                try {
                    totalpepino = x.totalpepino.ToString().Replace(",", ".");
                } catch {
                    totalpepino = "0";
                }
                
                string totalbrinde;
                try {
                    totalbrinde = x.totalbrinde.ToString().Replace(",", ".");
                } catch {
                    totalbrinde = "0";
                }
                
                // ID_CLIENTE receives the looked-up Firebird client id, while ID_CLIENTE_SQLITE
                // receives the order's local idcliente, so the server can match the order to a
                // client sent in the same export.
                string textosql = "INSERT INTO " + "SQLITE_PEDIDOS " + "(" +
                    "ID_PEDIDO_FIREBIRD" + ", " +
                    "ID_CARGA" + ", " +
                    "ID_CLIENTE" + ", " +
                    "ID_VENDEDOR" + ", " +
                    "STATUS" + ", " +
                    "DATA_FECHAMENTO" + "," +
                    "DATA_CONFERIDO" + ", " +
                    "TOTAL_DINHEIRO" + ", " +
                    "TOTAL_CHEQUE" + ", " +
                    "TOTAL_CARTAO" + ", " +
                    "VALOR_COMISSAO" + "," +
                    "TOTAL_VENDA" + ", " +
                    "TOTAL_DEVOLUCAO" + ", " +
                    "TOTAL_PEPINO" + ", " +
                    "OBSERVACAO" + ", " +
                    "ID_EXPORTACAO" + "," +
                    "TOTAL_BRINDE" + ", " +
                    "TOTAL_DEPOSITO" + ", " +
                    "ID_CLIENTE_SQLITE" + ", " +
                    "DATA_RETORNO" +")" +

                    "VALUES (" +
                    aspas + x.idpedidofirebird.ToString() + aspas + "," +
                    aspas + x.idcarga.ToString() + aspas + "," +
                    aspas + idclientefirebird + aspas + "," +
                    aspas + x.idvendedor.ToString() + aspas + "," +
                    aspas + escapatexto(x.status) + aspas + "," +
                    aspas + datafechamento + aspas + "," +
                    aspas + dataconferido + aspas + "," +
                    aspas + totaldinheiro + aspas + "," +
                    aspas + totalcheque + aspas + "," +
                    aspas + totalcartao + aspas + "," +
                    aspas + valorcomissao + aspas + "," +
                    aspas + totalvenda + aspas + "," +
                    aspas + totaldevolucao + aspas + "," +
                    aspas + totalpepino + aspas + "," +
                    aspas + escapatexto(x.observacao) + aspas + "," +
                    aspas + IdExportacao + aspas + "," +
                    aspas + totalbrinde + aspas + "," +
                    aspas + totaldeposito + aspas + "," +
                    aspas + x.idcliente.ToString() + aspas+ "," +
                    aspas + data_retorno + aspas + ")";

                // One connection per order row. A failure here leaves the earlier orders in place
                // and skips the rest.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Creates the server-side export record for the local praça and today's date and stores
        /// its id in IdExportacao. It deletes any record already there for the same praça and day,
        /// inserts a new one, and re-reads it to learn the id.
        /// </summary>
        private void registraexportacao() {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.praca>();
            List<Conexao.praca> praca = con.consqlite.Query<Conexao.praca>("select * from praca").ToList();

            foreach (var x in praca) {
                // If the praca table has several rows, the last one's idpracafirebird becomes
                // IdPraca.
                IdPraca = x.idpracafirebird.ToString();
            }

            // Today's date gets the same ten-character, slash-to-dot conversion as the order
            // dates, so the record can be compared with DATA_EXPORTACAO as a quoted literal.
            string DATAEXPORTA = DateTime.Today.ToString().Substring(0, 10);
            DATAEXPORTA = DATAEXPORTA.Replace('/', '.');
            string aspas = "'";

            //verifica se ja existe um numero de exportacao, se ja existir o elimina e cria outro

            string textosql = "SELECT r.ID_EXPORTACAO, r.ID_PRACA, r.DATA_EXPORTACAO, r.EXPORTADO_COM_SUCESSO FROM SQLITE_EXPORTACAO r where r.ID_PRACA = " + IdPraca + " AND r.DATA_EXPORTACAO = " + aspas + DATAEXPORTA + aspas;

            // Looks up earlier export records for this praça and date inside a transaction on its
            // own connection.
            var tmp1 = new FbConnection(con.caminhobancofb);
            tmp1.Open();
            FbTransaction trans2 = tmp1.BeginTransaction();
            var dr2 = new FbCommand(textosql, tmp1, trans2).ExecuteReader();

            if (dr2.HasRows) {
                while (dr2.Read()) {
                    // Each record found is deleted by its id on a separate connection. After the
                    // insert below, only the new record remains for this praça and day.
                    string textosql2 = "DELETE FROM SQLITE_EXPORTACAO a WHERE a.ID_EXPORTACAO = " + dr2[0].ToString();

                    var tmp2 = new FbConnection(con.caminhobancofb);
                    tmp2.Open();
                    var cmd2 = new FbCommand(textosql2, tmp2);
                    cmd2.ExecuteNonQuery();
                }
            }

            // The new record starts with EXPORTADO_COM_SUCESSO as NAO and STATUS as PENDENTE.
            // marcaregistroexportacaocomosucesso later sets the flag to SIM.
            string textosql3 = "INSERT INTO " + "SQLITE_EXPORTACAO " + "(" + "ID_PRACA" + "," + "DATA_EXPORTACAO" + ", " + "EXPORTADO_COM_SUCESSO" + ", " + "STATUS" + ")" + "VALUES (" + aspas + IdPraca + aspas + "," + aspas + DATAEXPORTA + aspas + "," + aspas + "NAO" + aspas + "," + aspas + "PENDENTE" + aspas + ")";

            var tmp3 = new FbConnection(con.caminhobancofb);
            tmp3.Open();
            var cmd3 = new FbCommand(textosql3, tmp3);
            cmd3.ExecuteNonQuery();

            //apos criar a exportação obtem o id de exportação e registra nas tabelas
            // obtem o id incluido na exportaçãao

            string textosql4 = "SELECT r.ID_EXPORTACAO, r.ID_PRACA, r.DATA_EXPORTACAO, r.EXPORTADO_COM_SUCESSO FROM SQLITE_EXPORTACAO r where r.ID_PRACA = " + IdPraca + " AND r.DATA_EXPORTACAO = " + aspas + DATAEXPORTA + aspas;

            // The INSERT above does not return the generated id, so the record is searched for
            // again by praça and date.
            var tmp5 = new FbConnection(con.caminhobancofb);
            tmp5.Open();
            FbTransaction trans4 = tmp5.BeginTransaction();
            var dr4 = new FbCommand(textosql4, tmp5, trans4).ExecuteReader();

            if (dr4.HasRows) {
                while (dr4.Read()) {
                    // The last row read becomes IdExportacao. After the deletes, that is the
                    // record just inserted.
                    IdExportacao = dr4[0].ToString();
                }
            }
        }

        /// <summary>
        /// Copies every local client into SQLITE_CLIENTES. It sends the text fields through
        /// escapatexto, the existing Firebird id, the local Id as ID_CLIENTE_SQLITE, and the
        /// current export number.
        /// </summary>
        private void exportarclientes() {

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            List<Conexao.clientes> clientes = con.consqlite.Query<Conexao.clientes>("select * from clientes").ToList();

            foreach (var x in clientes) {
                string aspas = "'";
                /*
                int id_cliente_firebird,
	string nome, string endereco, string numero, string complemento
	string bairro, string cidade, string uf, string cep,
	string referencia, string cpf, string obs, string idpraca, int id_exportacao

	,ID_CLIENTE_SQLITE

                */

                string textosql = "INSERT INTO " + "SQLITE_CLIENTES " + "("+
                "NOME" + ", " +
                "ENDERECO" + ", " +
                "NUMERO" + ", " +
                "COMPLEMENTO" + ", " +
                "BAIRRO" + ", " +
                "CIDADE" + "," +
                "UF" + ", " +
                "CEP" + ", " +
                "REFERENCIA" + "," +
                "CPF" + ", " +
                "OBS" + ", " +
                "ID_CLIENTE_FIREBIRD" + ", " +
                "ID_EXPORTACAO" + ", " +
                "ID_CLIENTE_SQLITE" + ", " +
                "TELEFONE" + ", " +
                "CELULAR" + ")" +
                "VALUES (" +
                aspas + escapatexto(x.nome) + aspas + "," +
                aspas + escapatexto(x.endereco) + aspas + "," +
                aspas + escapatexto(x.numero) + aspas + "," +
                aspas + escapatexto(x.complemento) + aspas + "," +
                aspas + escapatexto(x.bairro) + aspas + "," +
                aspas + escapatexto(x.cidade) + aspas + "," +
                aspas + escapatexto(x.uf) + aspas + "," +
                aspas + escapatexto(x.cep) + aspas + "," +
                aspas + escapatexto(x.referencia) + aspas + "," +
                aspas + escapatexto(x.cpf) + aspas + "," +
                aspas + escapatexto(x.obs) + aspas + "," +
                aspas + x.idclientefirebird.ToString() + aspas + "," +
                aspas + IdExportacao + aspas + "," +
                aspas + x.Id.ToString() + aspas + "," +
                aspas + escapatexto(x.Telefone) + aspas + "," +
                aspas + escapatexto(x.celular) + aspas + ")";

                // One connection per client row, closed by the using block. A failing INSERT ends
                // the step, so the clients sent before it remain on the server.
                using (var tmp1 = new FbConnection(con.caminhobancofb)) {
                    tmp1.Open();
                    var cmd1 = new FbCommand(textosql, tmp1);
                    cmd1.ExecuteNonQuery();
                }
            }
        }
    }
}
