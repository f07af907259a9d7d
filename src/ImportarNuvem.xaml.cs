/*
 * Downloads the data stored under the local IdVendedor from a web server as JSON and writes it
 * into the local SQLite database, along one of three paths picked by the constructor's argument.
 * The full import checks the ViagemFinalizada flag locally and on the server, copies the database
 * file, empties the local data tables and then runs a chain of async steps. Each step fetches one
 * endpoint, inserts rows and calls the next, and the chain ends with a record-count check against
 * the server. The update path applies server-side changes on top of existing rows, and the kit
 * path adds kits not yet stored. Each path that completes ends by killing the app's process after
 * telling the user to reopen it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using SQLite;
using System.Linq;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Collections.Generic;
using Syncfusion.Pdf.Parsing;
using Rg.Plugins.Popup.Services;
using System.IO;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using FirebirdSql.Data.FirebirdClient;
using System.Dynamic;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportarNuvem : ContentPage
    {
        /// <summary>
        /// Shape of one element of the gerajsonclientes.php response. Every field arrives as a
        /// string. ImportarClientesJson parses ID as a double for idclientefirebird and
        /// SacPorcentComissao as the client commission, falling back to 0 when that parse fails. It
        /// passes most text fields through con.TrataCaracterEspecial before the insert.
        /// </summary>
        public class ClientesJson
        {
            public string ID { get; set; }
            public string Nome { get; set; }
            public string Endereco { get; set; }
            public string NumeroEndereco { get; set; }
            public string Complemento { get; set; }
            public string Bairro { get; set; }
            public string Cidade { get; set; }
            public string UF { get; set; }
            public string Cep { get; set; }
            public string RefEndereco { get; set; }
            public string CPF { get; set; }
            public string Observacao { get; set; }
            public string SacPorcentComissao { get; set; }
            public string Bloqueado { get; set; }
            public string Telefone { get; set; }
            public string Celular { get; set; }
            public string HistUltPed01 { get; set; }
            public string HistUltPed02 { get; set; }
            public string RefComercial { get; set; }
            public string TelRefComercial { get; set; }



        }
        /// <summary>
        /// One element of gerajsoncarga.php, read at two moments.
        /// PorSegurancaVerificaCargaNuvemComCargaBanco compares IdCarga and Status against local
        /// carga rows before the wipe, and ImportarCargaJson inserts each element as a carga row
        /// after it. Status is compared with C# string equality, so the match is exact and
        /// case-sensitive.
        /// </summary>
        public class CargaJson
        {
            public string IdCarga { get; set; }
            public string IdPraca { get; set; }
            public string IdVendedor { get; set; }
            public string Status { get; set; }
        }
        /// <summary>
        /// Response element of gerajsonconfigsistema.php. VerificaVersaoMobile reads only
        /// VersaoMobile to decide whether the full import may start. ImportarConfifSistemaJson
        /// later turns the six commission strings into one config_comissao row and copies ChavePix,
        /// DiasParaRetorno and UsaQuantTotalCargaNova onto each config_sistema row.
        /// </summary>
        public class ConfigSistemaJson
        {
            public string IdConfig { get; set; }
            public string SacComissaoPorcentCli01 { get; set; }
            public string SacComissaoPorcentCli02 { get; set; }
            public string SacComissaoPorcentCli03 { get; set; }
            public string SacComissaoValorCli01 { get; set; }
            public string SacComissaoValorCli02 { get; set; }
            public string SacComissaoValorCli03 { get; set; }
            public string ObsSacPadrao { get; set; }
            public string CabecalhoRecibo { get; set; }
            

           public string ChavePix { get; set; }

            public string DiasParaRetorno { get; set; }

            public string UsaQuantTotalCargaNova { get; set; }

            public string VersaoMobile { get; set; }
        }

        /// <summary>
        /// Element of gerajsoncontasreceber.php. ImportarContasReceberJson maps Origem to the local
        /// tipoconta and swaps the dot in Valor for a comma before parsing. IdCliente is stored as
        /// the server client id in id_cliente_firebird and is not resolved to a local clients.Id.
        /// </summary>
        public class ContasReceberJson
        {
            public string IdRecebimento { get; set; }
            public string Valor { get; set; }
            public string IdCliente { get; set; }
            public string NumeroOrigem { get; set; }
            public string Origem { get; set; }
            public string PepinoUltimaCobranca { get; set; }
        }
        /// <summary>
        /// Color list element. IdCor becomes idcorfirebird, the value that gradeproduto rows carry
        /// in idcor.
        /// </summary>
        public class CoresJson
        {
            public string IdCor { get; set; }
            public string NomeCor { get; set; }
        }
        /// <summary>
        /// Product grade element. IdGrade is stored as idgradefirebird, the key
        /// completadadosprodutoitenspedidonovos uses to find an order item's barcode. IdCor must
        /// parse as an integer, or the insert loop throws.
        /// </summary>
        public class GradeProdutosJson
        {
            public string IdGrade { get; set; }
            public string IdProduto { get; set; }
            public string TamanhoProd { get; set; }
            public string IdCor { get; set; }
            public string CodBarras { get; set; }
        }
        /// <summary>
        /// Element of gerajsonitenscarga.php, whose product id field is IdProdutos. ValorUnit and
        /// QuantNaCarga get the dot-to-comma swap before they are parsed as doubles, while
        /// QuantNaoRegPed is parsed as an integer.
        /// </summary>
        public class ItensCargaJson
        {
            public string IdItens { get; set; }
            public string IdProdutos { get; set; }
            public string QuantNaCarga { get; set; }
            public string IdGrade { get; set; }
            public string ValorUnit { get; set; }
            public string QuantPorKit { get; set; }
            public string IdCarga { get; set; }
            public string QuantNaoRegPed { get; set; }
        }
        /// <summary>
        /// Kit component row for the full import. It carries no price, so
        /// ImportarItensKitPersonalizadoJson stores 0 as valor_unit. The new-kit path, by contrast,
        /// takes the price from itens_carga.
        /// </summary>
        public class ItensKitPersonalizadoJson
        {
            public string IdItens { get; set; }
            public string IdKit { get; set; }
            public string IdProduto { get; set; }
            public string QuantPorKit { get; set; }
            public string IdGrade { get; set; }
            public string DescProd { get; set; }
            public string CodBarras { get; set; }
        }
        /// <summary>
        /// Order item from gerajsonitenspedido.php. Only ValorUnit gets the dot-to-comma swap; the
        /// quantity strings are parsed as they come. QuantConf and QuantVend fall back to
        /// Quantidade when they are zero, null or unparsable.
        /// </summary>
        public class ItensPedidoJson
        {
            public string IdItens { get; set; }
            public string IdProduto { get; set; }
            public string IdPedido { get; set; }
            public string Quantidade { get; set; }
            public string IdGrade { get; set; }
            public string ValorUnit { get; set; }
            public string Data { get; set; }
            public string QuantDev { get; set; }
            public string QuantConf { get; set; }
            public string QuantVend { get; set; }
            public string QuantAlt { get; set; }
            public string QuantBrin { get; set; }
            public string NovoRemarcacao { get; set; }
            public string Descricao { get; set; }
            public string CodBarras { get; set; }
        }
        /// <summary>
        /// Kit header for the full import. It has the same fields as KitPersonalizadoJsonNovo,
        /// which the kit path reads from a different endpoint and inserts only when the kit id is
        /// not stored yet.
        /// </summary>
        public class KitPersonalizadoJson
        {
            public string IdKit { get; set; }
            public string IdCliente { get; set; }
            public string VincularCliente { get; set; }
            public string IdentificacaoKit { get; set; }
            public string IdCarga { get; set; }
            public string UtilizacaoUnica { get; set; }
            public string QuantKitNaCarga { get; set; }
        }
        /// <summary>
        /// Order header from gerajsonpedidos.php. ImportarPedidosJson translates IdCliente, the
        /// server client id, into the local clients.Id. That lookup needs the clients to be
        /// imported first, which the chain order in Importar ensures.
        /// </summary>
        public class PedidosJson
        {
            public string IdPedido { get; set; }
            public string IdCarga { get; set; }
            public string IdCliente { get; set; }
            public string Data { get; set; }
            public string IdVendedor { get; set; }
            public string Status { get; set; }
            public string AnoSemPed { get; set; }
            public string AnoSemCob { get; set; }
            public string DataConf { get; set; }
            public string TotalVend { get; set; }
            public string TotalDev { get; set; }
            public string TotalPep { get; set; }
            public string TotalBri { get; set; }
            public string Obs { get; set; }
            public string PedTransf { get; set; }
        }
        /// <summary>
        /// Element of gerajsonpracas.php. Each numeric field is parsed in its own try block, so a
        /// bad value leaves only that column at its default.
        /// </summary>
        public class PracasJson
        {
            public string IdPraca { get; set; }
            public string Nome { get; set; }
            public string IdVendedor { get; set; }
            public string PorcentPreco { get; set; }
            public string PorcentComCli { get; set; }
            public string PorcentComCli02 { get; set; }
            public string PorcentComCli03 { get; set; }
            public string ValorParaComissao { get; set; }
            public string ValorParaComissao02 { get; set; }
            public string ValorParaComissao03 { get; set; }
           
        }
        /// <summary>
        /// Product element. Preco gets the dot-to-comma swap before parsing, and Descricao is
        /// passed through con.TrataCaracterEspecial before it is stored.
        /// </summary>
        public class ProdutosJson
        {
            public string IdProduto { get; set; }
            public string Descricao { get; set; }
            public string Preco { get; set; }
            public string Unidade { get; set; }
            public string RefProd { get; set; }

               
        }
        /// <summary>
        /// Change to one item of a closed order, used by the update path. IdItemFirebird finds the
        /// local itenspedido row, and QuantDev and QuantBri replace its returned and brinde
        /// quantities before quantvendida is recomputed.
        /// </summary>
        public class SQLiteItensPedidoFechadoJson
        {
            public string IdPedido { get; set; }
            public string IdItemFirebird { get; set; }
            public string QuantDev { get; set; }
            public string QuantBri { get; set; }
        }
        /// <summary>
        /// Closing data of an order in the update path, matched to local orders by IdPedido against
        /// idpedidofirebird. Status and every total replace the local values.
        /// </summary>
        public class SQLitePedidosFechadoJson
        {
            public string IdPedido { get; set; }
            public string Status { get; set; }
            public string TotalPepino { get; set; }
            public string TotalVenda { get; set; }
            public string TotalComissao { get; set; }
            public string TotalDinheiro { get; set; }
            public string TotalCheque { get; set; }
            public string TotalCartao { get; set; }
            public string TotalDeposito { get; set; }
        }
        /// <summary>
        /// One payment of an order. Tipo is a single letter that picks the ledger table (D, C, R or
        /// E) in ImportarSQLitePgtoRecebido; rows with any other letter insert nothing.
        /// </summary>
        public class SQLitePgtoRecebidoJson
        {
            public string IdPedido { get; set; }
            public string Tipo { get; set; }
            public string Valor { get; set; }
        }
        /// <summary>
        /// Order created on the server for the update path, carrying a full snapshot of its client.
        /// An IdCliFirebird of "0" means the client has no server id, and ImportarSQLitePedidoNovo
        /// then creates a local client from the Cli fields.
        /// </summary>
        public class SQLitePedidoNovoJson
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
        public string TotalVenda { get; set; }
        public string TotalBrinde { get; set; }
        public string CliTelefone { get; set; }
        public string CliCelular { get; set; }
        public string IdCliFirebird { get; set; }

        }
        /// <summary>
        /// Item of an order described by SQLitePedidoNovoJson. IdPedido is the server order id.
        /// QuantEnt and QuantBri must be whole numbers because they are parsed with
        /// Convert.ToInt32.
        /// </summary>
        public class SQLiteItensPedidoNovoJson
        {
            public string IdPedido { get; set; }
            public string IdItemFirebird { get; set; }
            public string IdProduto { get; set; }
            public string IdGrade { get; set; }
            public string QuantEnt { get; set; }
            public string QuantBri { get; set; }
            public string IdCarga { get; set; }
            public string ValorUnit { get; set; }

        }
        public class SQLitePepinosRecebidosJson
        {
            public string IdPedido { get; set; }
            public string TotalDinheiro { get; set; }
            public string TotalCheque { get; set; }
            public string TotalCartao { get; set; }
            public string TotalDeposito { get; set; }

        }
        /// <summary>
        /// Settings that ImportarVendedor copies onto every config_sistema row. Comissao and
        /// HorasVerificaSync are parsed as doubles, and DataRetornoUsar is parsed as a date with a
        /// fixed fallback.
        /// </summary>
        public class VendedorJson
        {
            public string IdVendedor { get; set; }
            public string Nome { get; set; }
            public string Comissao { get; set; }
            public string PermissaoTransferir { get; set; }
            public string PermissaoPedNovo { get; set; }
            public string PermissaoRemarcar { get; set; }
            public string PermissaoEditarPed { get; set; }
            public string DescDespReceb { get; set; }
            public string SincNuvemAutomatic { get; set; }
            public string HorasVerificaSync { get; set; }
            public string DataRetornoUsar { get; set; }

        }

        /// <summary>
        /// Server id of an order that ImportarSQLitePedidosTransferidos marks as TRANSFERIDO
        /// locally.
        /// </summary>
        public class SQLitePedidosTransferidosJson
        {
            public string IdPedido { get; set; }

        }
        /// <summary>
        /// Links a local contas_receber row, found by IdRecebimento, to a recebimentomult id and
        /// the amount paid. ImportarSQLiteContasRecebidas also marks the row recebido.
        /// </summary>
        public class SQLiteContasRecebidasJson
        {
            public string IdRecebMult { get; set; }
            public string IdRecebimento { get; set; }
            public string ValorQuitado { get; set; }
        }
        /// <summary>
        /// Receipt covering several accounts. Each of the four amount strings that is above zero
        /// also produces one row in its ledger table.
        /// </summary>
        public class SQLiteRecebMultJson
        {
            public string IdRecebMult { get; set; }
            public string ValorDinheiro { get; set; }
            public string ValorCheque { get; set; }
            public string ValorCartao { get; set; }
            public string ValorDeposito { get; set; }
            public string IdCliente { get; set; }
        }
        /// <summary>
        /// Client edited on the server. IdClienteFirebird is an object and is converted with
        /// ?.ToString() before the query. A JSON null therefore binds as NULL, and an SQL equality
        /// with NULL matches no row.
        /// </summary>
        public class SQLiteClientesAlterados
        {
            public string IdClienteSqlLite { get; set; }
            public object IdClienteFirebird { get; set; }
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
            public string CliTelefone { get; set; }
            public string CliCelular { get; set; }
            public string RefComercial { get; set; }
            public string TelRefComercial { get; set; }
        }

        /// <summary>
        /// Header of a kit fetched by confirmaratualizarkitpersonalizadonovo. It is inserted only
        /// when IdKit is not already present in kit_personalizados.
        /// </summary>
        public class KitPersonalizadoJsonNovo
        {
            public string IdKit { get; set; }
            public string IdCliente { get; set; }
            public string VincularCliente { get; set; }
            public string IdentificacaoKit { get; set; }
            public string IdCarga { get; set; }
            public string UtilizacaoUnica { get; set; }
            public string QuantKitNaCarga { get; set; }
        }
        /// <summary>
        /// Component of a new kit. Json.NET matches property names case-insensitively when
        /// deserializing, so the lowercase names bind. preco, descricaoprod, tamanhoprod and
        /// codbarras let the kit path create a missing product, grade and itens_carga row.
        /// </summary>
        public class ItensKitPersonalizadoJsonNovo
        {
            public string IdItens { get; set; }
            public string IdKit { get; set; }
            public string IdProduto { get; set; }
            public string QuantPorKit { get; set; }
            public string IdGrade { get; set; }
            public string descricaoprod { get; set; }
            public string preco { get; set; }
            public string tamanhoprod { get; set; }
            public string codbarras { get; set; }
        }
        /// <summary>
        /// Server summary of the current carga. VerificaCargaNovaParaImportar keeps only the last
        /// element's ViagemFinalizada.
        /// </summary>
        public class ResumoViagemJson
        {
            public string ViagemFinalizada { get; set; }
        }
        /// <summary>
        /// Server record counts per table, compared with local counts after the full import. Each
        /// string must parse as an int, or the check's catch block handles the failure and the
        /// process ends.
        /// </summary>
        public class TotaisRegistrosJson
        {
            public string TPedido { get; set; }
            public string TItensPed { get; set; }
            public string TCliente { get; set; }
            public string TProd { get; set; }
            public string TKit { get; set; }
            public string TItensKit { get; set; }
            public string TPepino { get; set; }
            public string TGrade { get; set; }
        }

        /// <summary>
        /// Shared Conexao instance. Every step calls AbrirConSqLite and then CreateTable&lt;T&gt;
        /// before touching a table. CreateTable only creates a table that is missing, so the pair
        /// lets each query run even on a database where that table was never made.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// Backup number read from config_sistema.IdBkpSeg before it is incremented; CopyDatabase
        /// uses it as the prefix of the backup file name.
        /// </summary>
        string IdParaBkp;
        /// <summary>
        /// Server-side status of the carga. It is VAZIO before the check and stays VAZIO when the
        /// summary list is empty; it becomes NAO on a "null" body and SIM when the last element
        /// says SIM. Only SIM blocks the import.
        /// </summary>
        string ViagemFinalizadaNoServidorWeb;
        /// <summary>
        /// Path of the database file that CopyDatabase duplicates as the safety backup before the
        /// wipe.
        /// </summary>
        string dbPathteste = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "siswebsac01.db3");
        /// <summary>
        /// Single HttpClient reused by every request. GetStringAsync throws when the request fails
        /// or the status is not a success code, and no chain step catches that.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Set from config_sistema.id_vendedor before each path starts, and appended as the id
        /// query parameter of every endpoint.
        /// </summary>
        string IdVendedor;
        /// <summary>
        /// Base URL of every endpoint. config_sistema.DominioNuvem replaces the built-in default
        /// only when it is longer than five characters.
        /// </summary>
        string DominioPadrao;
      
        /// <summary>
        /// Local flag read in confirmarimportacao. It is SIM only when the stored value is exactly
        /// SIM, and it decides which branch PorSegurancaVerificaCargaNuvemComCargaBanco takes.
        /// </summary>
        string ViagemFinalizada;

        /// <summary>
        /// Local clients.Id found for the current order in ImportarPedidosJson. It is held as text
        /// and reset to "0" for each order.
        /// </summary>
        string idclientenosqlite;
        /// <summary>
        /// Local pedido Id of the order being marked TRANSFERIDO.
        /// </summary>
        string idpedidonosqlite;
        /// <summary>
        /// Scratch values that completadadosprodutoitenspedidonovos fills for each item before
        /// updating it.
        /// </summary>
        string codbarras;
        string descprod;
        /// <summary>
        /// Count of pending work in the kit path: one unit for the loop itself plus one per item
        /// download started. FechaTelaImportarKitNovo runs when the count reaches zero.
        /// </summary>
        int kitsPendentes;
        /// <summary>
        /// Totals reported by geratotaisregistros.php, one per checked table.
        /// </summary>
        int TPedido;
        int TItensPed;
        int TCLientes;
        int TProd;
        int TKit;
        int TItensKit;
        int TPepino;
        int TGrade;
        /// <summary>
        /// Result of the count check: OK, or the ERRO code of the last table in check order whose
        /// count differs.
        /// </summary>
        string StatusTotaisReg;
        /// <summary>
        /// Row counts read from the local tables right after the full import.
        /// </summary>
        int TPedidoSqlite;
        int TItensPedSqlite;
        int TCLientesSqlite;
        int TProdSqlite;
        int TKitSqlite;
        int TItensKitSqlite;
        int TPepinoSqlite;
        int TGradeSqLite;

        /// <summary>
        /// Copies the file at databasePath into LocalApplicationData under IdBkp followed by a
        /// fixed suffix. Example: IdBkp "15" gives 15siswebsacbkpseguranca.db3.
        /// ApagaDadosImportantesAntigos builds the same names when it prunes old copies.
        /// </summary>
        public static void CopyDatabase(string databasePath, string finalizadaviagem, string IdBkp)
        {
            string nomebkp;
            nomebkp = IdBkp + "siswebsacbkpseguranca.db3";
            string bkpseg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkp);
            // ReadAllBytes loads the whole database into memory. WriteAllBytes creates or
            // overwrites the target, so reusing a number replaces that backup.
            byte[] bytes = File.ReadAllBytes(databasePath);
            File.WriteAllBytes(bkpseg, bytes);
        }


        /// <summary>
        /// Motivo picks which confirm button is visible: "CARGA" shows the full import, "KIT" the
        /// new-kit download and "ATU" the update path. Any other value leaves the visibility set in
        /// the XAML.
        /// </summary>
        public ImportarNuvem(string Motivo)
        {
            InitializeComponent();
            // KeepScreenOn is set here and not cleared anywhere in this class; each path ends by
            // killing the process.
            DeviceDisplay.KeepScreenOn = true;
            if (Motivo == "CARGA")
            {
                btConfirmarframe.IsVisible = true;
                btConfirmaratu.IsVisible = false;
                btatukitframenovo.IsVisible = false;
            }
            if (Motivo == "KIT")
            {
                btConfirmarframe.IsVisible = false;
                btConfirmaratu.IsVisible = false;
                btatukitframenovo.IsVisible = true;
            }
            if (Motivo == "ATU")
            {
                btConfirmarframe.IsVisible = false;
                btConfirmaratu.IsVisible = true;
                btatukitframenovo.IsVisible = false;
            }
        }
       
        int numeronovobkpseg;
        /// <summary>
        /// Entry of the full import. It reads the local ViagemFinalizada flag, reserves a backup
        /// number and asks the user to confirm when the flag is not SIM. Then it hands over to
        /// VerificaCargaNovaParaImportar.
        /// </summary>
        private async void confirmarimportacao(object sender, EventArgs args)
        {
            ViagemFinalizada = "NAO";
            string sinal = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var f = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var settings in f.ToList())
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                // Re-reads the row by Id. With several config_sistema rows the last one decides,
                // and any value other than SIM, including BLOCK, counts as NAO.
                if (con.consqlite.Get<Conexao.config_sistema>(settings.Id).ViagemFinalizada != "SIM")
                {
                    ViagemFinalizada = "NAO";
                }
                else
                {
                    ViagemFinalizada = "SIM";
                }
                int baknss;
                try
                {
                    baknss = settings.IdBkpSeg;
                }
                catch
                {
                    baknss = 1;
                }
                // IdParaBkp keeps the number from before the increment. With IdBkpSeg 15, the
                // backup is named from 15 and the row now holds 16.
                IdParaBkp = baknss.ToString();

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                Conexao.config_sistema func2 = con.consqlite.Get<Conexao.config_sistema>(settings.Id);
                // These updates are saved before the user is asked, so answering Não still leaves
                // IdBkpSeg advanced and Data_Sinc_NovoDia set to today.
                func2.IdBkpSeg = baknss +1;
                func2.Data_Sinc_NovoDia = DateTime.Today;
                con.consqlite.Update(func2);
            }
            if (ViagemFinalizada == "NAO")
            {
                var answer = await DisplayAlert("Atenção", "Viagem Atual Não Finalizada. Esse procedimento irá apagar todos os dados da carga atual no dispositivo móvel, Deseja Continuar?", "Sim", "Não");
                // DisplayAlert returns a bool whose ToString is "True" when the accept button was
                // pressed.
                if (answer.ToString() == "True")
                {
                    sinal = "SIM";

                }
                else
                {

                    sinal = "NAO";
                }
            }
            else
            {
                // With the flag already SIM, the wipe needs no confirmation.
                sinal = "SIM";
            }


            if (sinal == "SIM")
            {
                VerificaCargaNovaParaImportar();

            }
        }
        /// <summary>
        /// Asks the server whether the carga is finished on its side. Unless the answer is SIM, it
        /// copies the database file, shows the progress UI, loads IdVendedor and DominioPadrao into
        /// the fields the chain reads, and schedules PorSegurancaVerificaCargaNuvemComCargaBanco.
        /// </summary>
        private async void VerificaCargaNovaParaImportar()
        {
            string IdVendedorResumo = "0";
            string DominioResumo = "https://nuvem-sac.example";
            ViagemFinalizadaNoServidorWeb = "VAZIO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var f = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var settings in f.ToList())
            {
                IdVendedorResumo = settings.id_vendedor.ToString();
                if (settings.DominioNuvem?.Length > 5)
                {
                    DominioResumo = settings.DominioNuvem;
                }
            }
            // Domain and seller are read again here with the same length check used later, so a
            // short stored domain keeps the default.
            string uricarga = DominioResumo + "/gerajsonsqliteresumoviagem.php?id=" + IdVendedorResumo;
            // No try block surrounds this request. A network failure or a non-success status
            // throws out of this async void method, and nothing after it runs.
            var resultcarga = await _client.GetStringAsync(uricarga);
            // A literal "null" body counts as NAO. For a list, the last element's value wins, and
            // an empty list leaves VAZIO, which also lets the import continue because only SIM
            // blocks it.
            if (resultcarga != "null")
            {
                var dadosjsoncarga = JsonConvert.DeserializeObject<List<ResumoViagemJson>>(resultcarga);
                foreach (var config_sistem in dadosjsoncarga)
                {

                    if (config_sistem.ViagemFinalizada != "SIM")
                    {
                        ViagemFinalizadaNoServidorWeb = "NAO";
                    }
                    else
                    {
                        ViagemFinalizadaNoServidorWeb = "SIM";
                    }


                }
            }
            else
            {
                ViagemFinalizadaNoServidorWeb = "NAO";
            }






            if (ViagemFinalizadaNoServidorWeb != "SIM")
            {
                // The backup is written before anything is deleted. Its name comes from IdParaBkp,
                // set in confirmarimportacao.
                CopyDatabase(dbPathteste, ViagemFinalizada, IdParaBkp);
                ProgressbarImportarDados.IsVisible = true;
                LabelAguarde.IsVisible = true;
                ProgressbarImportarDados.Progress = 0;
                IdVendedor = "0";
                DominioPadrao = "https://nuvem-sac.example";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                var config = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                // Fills the fields that every chain step reads; the last config_sistema row wins.
                foreach (var settings in config.ToList())
                {
                    IdVendedor = settings.id_vendedor.ToString();
                    if (settings.DominioNuvem?.Length > 5)
                    {
                        DominioPadrao = settings.DominioNuvem;
                    }
                }
                gif_aguarde.IsRunning = true;
                try
                {
                    // The callback returns false, so it runs once, three seconds later.
                    // BeginInvokeOnMainThread puts the step on the UI thread, which the steps need
                    // because they set the progress bar and spinner and show alerts.
                    Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {


                            PorSegurancaVerificaCargaNuvemComCargaBanco();




                        });

                        return false;
                    });

                }
                catch
                {
                    // The catch covers only the scheduling of the timer. Exceptions raised later
                    // inside the async void steps do not reach it.
                    await DisplayAlert("FALHA!!!", "Importação Falhou, Por Favor refaça!", "OK");
                }


            }
            else
            {
                // The server reports SIM, so nothing is copied or deleted.
                await DisplayAlert("Ação Negada!", "Carga Atual No Servidor Finalizada", "OK");
            }
        }
        /// <summary>
        /// Guard before the wipe. When the local flag is SIM, the import is refused if the server's
        /// carga list has a carga whose IdCarga and Status both match a local carga row. Otherwise
        /// config_sistema is set to BLOCK and the version check runs. When the flag is not SIM, the
        /// version check runs at once.
        /// </summary>
        private async void PorSegurancaVerificaCargaNuvemComCargaBanco()
        {

            if (ViagemFinalizada == "SIM")
            {
                string AchouCarga = "NAO";
                var uricarga = DominioPadrao + "/gerajsoncarga.php?id=" + IdVendedor;
                var resultcarga = await _client.GetStringAsync(uricarga);
                if (resultcarga != "null")
                {

                    var dadosjsoncarga = JsonConvert.DeserializeObject<List<CargaJson>>(resultcarga);
                    foreach (var carga in dadosjsoncarga)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.carga>();
                        // Pairs server and local carga by Id_firebird; the Status text must be
                        // equal as well for a match.
                        var c = con.consqlite.Query<Conexao.carga>("select Id_firebird, Status from carga where Id_firebird = ?", carga.IdCarga);
                        var config = c.ToList().Count();
                        if (config > 0)
                        {
                            foreach (var settings in c.ToList())
                            {
                                if (carga.Status == settings.Status)
                                {
                                    AchouCarga = "SIM";
                                }
                            }
                        }
                    }
                    // No match, so every config_sistema row gets BLOCK before the version check.
                    // BLOCK is not SIM, so if the chain stops before VerificaRegTotaisNuvemBanco
                    // writes NAO, the next confirmarimportacao treats the flag as not SIM and asks
                    // before wiping.
                    if (AchouCarga == "NAO")
                    {

                       
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        var g = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                        foreach (var settings in g.ToList())
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.config_sistema>();
                            Conexao.config_sistema func2 = con.consqlite.Get<Conexao.config_sistema>(settings.Id);
                            func2.ViagemFinalizada = "BLOCK";
                            func2.DataFimViagem = DateTime.Now;
                            func2.DataUltimaVerificacaoNuvem = DateTime.Now;
                            con.consqlite.Update(func2);
                        }

                        VerificaVersaoMobile();
                    }
                    else
                    {
                        await DisplayAlert("Ação Negada!", "Carga Atual No Servidor Igual Carga Já Finalizada No Aplicativo", "OK");
                        // Stops the spinner; no table has been emptied at this point.
                        gif_aguarde.IsRunning = false;
                    }

                }

            }
            else
            {
                VerificaVersaoMobile();
            }
        }
        /// <summary>
        /// Version gate in front of the wipe. It reads the server configuration and starts
        /// apagardados and Importar only when VersaoMobile equals the literal compared below.
        /// Otherwise it shows an update message and opens a video.
        /// </summary>
        private async void VerificaVersaoMobile()
        {
           
            var uriconf = DominioPadrao + "/gerajsonconfigsistema.php?id=" + IdVendedor;
            var resultconf = await _client.GetStringAsync(uriconf);
            if (resultconf != "null")
            {
                var dadosjsonconf = JsonConvert.DeserializeObject<List<ConfigSistemaJson>>(resultconf);
                foreach (var configconfig in dadosjsonconf)
                {
                    // Only this exact VersaoMobile string lets the import go on. Any other value,
                    // including an empty one, takes the update branch.
                    if (configconfig.VersaoMobile == "199")
                    {
                        // apagardados is synchronous and finishes before Importar sends its first
                        // request, so every insert of the chain lands in emptied tables. With more
                        // than one element in the response, the wipe and the import start once for
                        // each matching element.
                        apagardados();
                        Importar();
                    }
                    else
                    {
                        await DisplayAlert("Ação Negada!", "Existe Uma Nova Versão Do Sistema, Por Favor Atualize! Será Aberto Um Video Mostrando Como Atualizar.", "OK");
                        // Launcher opens the external video, then the spinner stops.
                        // config_sistema may already hold BLOCK, but no table has been emptied.
                        await Launcher.OpenAsync("https://www.youtube.com/watch?v=0yLtYpUMeTY");
                        gif_aguarde.IsRunning = false;
                    }

                }
            }
            else
            {
                // A "null" configuration body stops the path before any data is deleted.
                await DisplayAlert("Ação Negada!", "Não Foi Possível Verificar Versão Do Sistema!", "OK");
                gif_aguarde.IsRunning = false;
            }
        }

        /// <summary>
        /// Back button handler; it leaves the page without touching any data.
        /// </summary>
        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }
      
      
       
        /// <summary>
        /// Entry of the update path. Unlike the full import, it makes no backup and empties no
        /// table. It loads IdVendedor and DominioPadrao and, after a three-second one-shot timer,
        /// starts ImportarAtualizacoes on the main thread.
        /// </summary>
        private async void confirmaratualizacao(object sender, EventArgs args)
        {
            IdVendedor = "0";
            DominioPadrao = "https://nuvem-sac.example";
            
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var config = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var settings in config.ToList())
            {
                IdVendedor = settings.id_vendedor.ToString();
                // The ?. makes a null DominioNuvem compare as false, and a value of five
                // characters or fewer also keeps the default. For example, an empty string has
                // Length 0 and is ignored.
                if (settings.DominioNuvem?.Length > 5)
                {
                    DominioPadrao = settings.DominioNuvem;
                }
            }
            gif_aguarde.IsRunning = true;
            try
            {
                Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ImportarAtualizacoes();
                    });

                    return false;
                });

            }
            catch
            {
                // As in the full import, this catch only guards the scheduling of the timer.
                await DisplayAlert("FALHA!!!", "Importação Falhou, Por Favor refaça!", "OK");
            }
            

            
        }
        /// <summary>
        /// First step of the update chain. It overwrites the contact fields of each local client
        /// whose idclientefirebird matches a changed server client and logs each such client in
        /// clientesalterados. It then calls ImportarSQLitePedidosFechado whether or not data
        /// arrived.
        /// </summary>
        private async void ImportarSQLiteClientesAlterados()
        {
            
            var urirecmult = DominioPadrao + "/gerajsonsqliteclientesalterados.php?id=" + IdVendedor;
            var resultrecmult = await _client.GetStringAsync(urirecmult);
            if (resultrecmult != "null")
            {
                var dadosjsonrecmult = JsonConvert.DeserializeObject<List<SQLiteClientesAlterados>>(resultrecmult);
                foreach (var posts in dadosjsonrecmult)
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();  
                    // The server id goes in as text. A null id becomes a NULL parameter, which
                    // matches no row, so that entry changes nothing.
                    var q = con.consqlite.Query<Conexao.clientes>("select * from clientes where idclientefirebird = ?", posts.IdClienteFirebird?.ToString());
                    foreach (var settings in q.ToList())
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientes>();
                        // The row is reloaded by Id so Update writes the whole object back.
                        // porcent_comissao, bloqueadovenda and the HistUltimoPedido fields keep
                        // their local values.
                        Conexao.clientes func2 = con.consqlite.Get<Conexao.clientes>(settings.Id);
                        func2.nome = posts.CliNome;
                        func2.endereco = posts.CliEndereco;
                        func2.numero = posts.CliNumero;
                        func2.complemento = posts.CliComplemento;
                        func2.bairro = posts.CliBairro;
                        func2.cidade = posts.CliCidade ;
                        func2.uf = posts.CliUF;
                        func2.cep = posts.CliCep;
                        func2.referencia = posts.CliReferencia;
                        func2.cpf = posts.CliCPF;
                        func2.obs = posts.CliObs;
                        func2.Telefone = posts.CliTelefone;
                        func2.celular = posts.CliCelular;
                        func2.ReferenciaComercial = posts.RefComercial;
                        func2.TelefoneReferenciaComercial = posts.TelRefComercial;
                        con.consqlite.Update(func2);
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientesalterados>();
                        // Adds one clientesalterados row per updated local client, holding the
                        // local Id as text and atualizadonuvem SIM.
                        Conexao.clientesalterados n1 = new Conexao.clientesalterados();
                        n1.idclientesqlite = settings.Id.ToString();
                        n1.atualizadonuvem = "SIM";
                        con.consqlite.Insert(n1);
                    }
                    
                    
                }
                ImportarSQLitePedidosFechado();
            }
            else
            {
                ImportarSQLitePedidosFechado();
            }
        }
        /// <summary>
        /// Starts the update chain, whose order is: ClientesAlterados, PedidosFechado,
        /// ItensPedidoFechado, PgtoRecebido, PedidoNovo, ItensPedidoNovo,
        /// completadadosprodutoitenspedidonovos, RecebMult, ContasRecebidas, PedidosTransferidos
        /// and FechaTelaImportar. Each link is called at the end of the previous async void method,
        /// never awaited.
        /// </summary>
        private void ImportarAtualizacoes()
        {
            ImportarSQLiteClientesAlterados();
        }
        /// <summary>
        /// Entry of the receipt part of the update chain; completadadosprodutoitenspedidonovos
        /// calls it.
        /// </summary>
        private void ImportarSQLiteRecebimentos()
        {
            ImportarSQLiteRecebMult();
        }
        /// <summary>
        /// Marks local accounts as paid. Each server row finds contas_receber rows by
        /// id_recebimento_firebird and sets recebido SIM, the recebimentomult link and
        /// valor_quitado. Then it calls ImportarSQLitePedidosTransferidos.
        /// </summary>
        private async void ImportarSQLiteContasRecebidas()
        {

            var urirecmult = DominioPadrao + "/gerajsonsqlitecontasrecebidas.php?id=" + IdVendedor;
            var resultrecmult = await _client.GetStringAsync(urirecmult);
            if (resultrecmult != "null")
            {
                var dadosjsonrecmult = JsonConvert.DeserializeObject<List<SQLiteContasRecebidasJson>>(resultrecmult);
                foreach (var posts in dadosjsonrecmult)
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.contas_receber>();
                    // Server receipt id against the locally stored server id; rows with no match
                    // are skipped.
                    var a = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_firebird = ?", posts.IdRecebimento);
                    foreach (var settings in a.ToList())
                    {
                        con.AbrirConSqLite();
                        Conexao.contas_receber func2 = con.consqlite.Get<Conexao.contas_receber>(settings.Id);
                        // IdRecebMult must parse as an int; a bad value throws and ends the chain
                        // here.
                        func2.id_recebimento_mult = Convert.ToInt32(posts.IdRecebMult);
                        func2.recebido = "SIM";
                        func2.valor_quitado = Convert.ToDouble(posts.ValorQuitado.Replace(".", ","));
                        con.consqlite.Update(func2);
                    }


                }
                ImportarSQLitePedidosTransferidos();
            }
            else
            {
                ImportarSQLitePedidosTransferidos();
            }
        }
        /// <summary>
        /// Inserts each server receipt into recebimentomult and writes one ledger row per payment
        /// form with an amount above zero. It then continues to ImportarSQLiteContasRecebidas.
        /// </summary>
        private async void ImportarSQLiteRecebMult()
        {

            var urirecmult = DominioPadrao + "/gerajsonsqliterecebmult.php?id=" + IdVendedor;
            var resultrecmult = await _client.GetStringAsync(urirecmult);
            if (resultrecmult != "null")
            {
                var dadosjsonrecmult = JsonConvert.DeserializeObject<List<SQLiteRecebMultJson>>(resultrecmult);
                foreach (var posts in dadosjsonrecmult)
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.recebimentomult>();
                    Conexao.recebimentomult n1 = new Conexao.recebimentomult();
                    n1.idrecebimentomult = Convert.ToInt32(posts.IdRecebMult);
                    n1.idcliente = Convert.ToInt32(posts.IdCliente);
                    // Each server receipt becomes a new row with status FINALIZADO and
                    // nuvematualizada already SIM. No existing recebimentomult row is checked
                    // first.
                    n1.status = "FINALIZADO";
                    n1.valordinheiro = Convert.ToDouble(posts.ValorDinheiro.Replace(".", ","));
                    n1.valorcheque = Convert.ToDouble(posts.ValorCheque.Replace(".", ","));
                    n1.valorcartao = Convert.ToDouble(posts.ValorCartao.Replace(".", ","));
                    n1.valordeposito = Convert.ToDouble(posts.ValorDeposito.Replace(".", ","));
                    n1.nuvematualizada = "SIM";
                    con.consqlite.Insert(n1);

                    // Zero or negative amounts add no ledger row. Only the cash row also records a
                    // destino, and both its origem and destino point at the receipt id; cheque,
                    // card and deposit rows record only the origem.
                    if (Convert.ToDouble(posts.ValorDinheiro) > 0)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.dinheiro>();
                        Conexao.dinheiro n2 = new Conexao.dinheiro();
                        n2.valor = Convert.ToDouble(posts.ValorDinheiro.Replace(".", ","));
                        n2.numeroorigem = Convert.ToInt32(posts.IdRecebMult);
                        n2.origem = "RECEBIMENTO";
                        n2.numerodestino = Convert.ToInt32(posts.IdRecebMult);
                        n2.destino = "RECEBIMENTO";
                        n2.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n2);
                    }
                    if (Convert.ToDouble(posts.ValorCheque) > 0)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.cheque>();
                        Conexao.cheque n3 = new Conexao.cheque();
                        n3.valor = Convert.ToDouble(posts.ValorCheque.Replace(".", ","));
                        n3.numeroorigem = Convert.ToInt32(posts.IdRecebMult);
                        n3.origem = "RECEBIMENTO";
                        n3.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n3);
                    }
                    if (Convert.ToDouble(posts.ValorCartao) > 0)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.cartaobancario>();
                        Conexao.cartaobancario n4 = new Conexao.cartaobancario();
                        n4.valor = Convert.ToDouble(posts.ValorCartao.Replace(".", ","));
                        n4.numeroorigem = Convert.ToInt32(posts.IdRecebMult);
                        n4.origem = "RECEBIMENTO";
                        n4.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n4);
                    }
                    if (Convert.ToDouble(posts.ValorDeposito) > 0)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.depositobancario>();
                        Conexao.depositobancario n5 = new Conexao.depositobancario();
                        n5.valor = Convert.ToDouble(posts.ValorDeposito.Replace(".", ","));
                        n5.numeroorigem = Convert.ToInt32(posts.IdRecebMult);
                        n5.origem = "RECEBIMENTO";
                        n5.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n5);
                    }
                }
                // With data, the chain passes through ImportarSQLiteContasRecebidas, which then
                // calls ImportarSQLitePedidosTransferidos. With a "null" body, it jumps straight
                // to ImportarSQLitePedidosTransferidos.
                ImportarSQLiteContasRecebidas();
            }
            else
            {
                ImportarSQLitePedidosTransferidos();
            }
        }
        /// <summary>
        /// Last data step of the update chain. It sets status TRANSFERIDO and nuvematualizada SIM
        /// on each local order whose idpedidofirebird matches. In both branches it then calls
        /// FechaTelaImportar, which kills the process.
        /// </summary>
        private async void ImportarSQLitePedidosTransferidos()
        {

            var urirecmult = DominioPadrao + "/gerajsonsqlitepedidostransferido.php?id=" + IdVendedor;
            var resultrecmult = await _client.GetStringAsync(urirecmult);
            if (resultrecmult != "null")
            {
                var dadosjsonrecmult = JsonConvert.DeserializeObject<List<SQLitePedidosTransferidosJson>>(resultrecmult);
                foreach (var posts in dadosjsonrecmult)
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    var q = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", posts.IdPedido);
                    foreach (var settings in q.ToList())
                    {
                        idpedidonosqlite = settings.Id.ToString();
                        con.AbrirConSqLite();
                        Conexao.pedido func2 = con.consqlite.Get<Conexao.pedido>(idpedidonosqlite);
                        func2.status = "TRANSFERIDO";
                        func2.nuvematualizada = "SIM";
                        con.consqlite.Update(func2);
                    }

                }
                FechaTelaImportar();
            }
            else
            {
                FechaTelaImportar();
            }
        }
        /// <summary>
        /// Inserts the items of orders created on the server. idpedido holds the server order id,
        /// the same value ImportarSQLitePedidoNovo wrote to pedido.idpedidofirebird;
        /// SalvaDadosImportantes joins items to orders on that value. Description and barcode stay
        /// empty here until completadadosprodutoitenspedidonovos fills them.
        /// </summary>
        private async void ImportarSQLiteItensPedidoNovo()
        {
            var uriped3novitens = DominioPadrao + "/gerajsonsqliteitenspedidonovo.php?id=" + IdVendedor;
            var result3novitens = await _client.GetStringAsync(uriped3novitens);
            if (result3novitens != "null")
            {
                var dadosjsoncarg3novitens = JsonConvert.DeserializeObject<List<SQLiteItensPedidoNovoJson>>(result3novitens);

                foreach (var itenspedido in dadosjsoncarg3novitens)
                {


                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itenspedido>();
                    Conexao.itenspedido n1 = new Conexao.itenspedido();
                    // Ids and the QuantEnt and QuantBri quantities go through Convert.ToInt32, so
                    // a decimal string such as "1.5" throws and ends the chain.
                    n1.iditemfirebird = Convert.ToInt32(itenspedido.IdItemFirebird);
                    n1.idproduto = Convert.ToInt32(itenspedido.IdProduto);
                    n1.idpedido = Convert.ToInt32(itenspedido.IdPedido);
                    n1.quantidade = Convert.ToInt32(itenspedido.QuantEnt);
                    n1.idgrade = Convert.ToInt32(itenspedido.IdGrade);
                    n1.valorunit = Convert.ToDouble(itenspedido.ValorUnit.Replace(".", ","));
                    n1.quantdevolvida = 0;
                    // quantidade and quantconferida both take QuantEnt, while quantvendida and
                    // quantdevolvida start at 0. prioridadelista is set to 2, the value the other
                    // item imports also use.
                    n1.quantconferida = Convert.ToInt32(itenspedido.QuantEnt);
                    n1.quantvendida = 0;
                    n1.quantalterada = 0;
                    n1.quantbrinde = Convert.ToInt32(itenspedido.QuantBri);
                    n1.novoremarcacao = "NAO";
                    n1.prioridadelista = 2;
                    con.consqlite.Insert(n1);
                }
                completadadosprodutoitenspedidonovos();
            }
            else
            {
                completadadosprodutoitenspedidonovos();
            }
        }
        /// <summary>
        /// Brings in orders created on the server. For each order it updates or creates the local
        /// client, then inserts the pedido linked to that client's local Id. After a non-null
        /// response it sets the controle row PEDIDO to 1100, and then it continues to
        /// ImportarSQLiteItensPedidoNovo.
        /// </summary>
        private async void ImportarSQLitePedidoNovo()
        {

            var uriped3 = DominioPadrao + "/gerajsonsqlitepedidosnovo.php?id=" + IdVendedor;
            var result3 = await _client.GetStringAsync(uriped3);
            if (result3 != "null")
            {
                var dadosjsoncarg3 = JsonConvert.DeserializeObject<List<SQLitePedidoNovoJson>>(result3);

                foreach (var itenspedido in dadosjsoncarg3)
                {

                    int idclinosqlite = 0;
                    string achoucliente = "NAO";
                    // A server client id of "0" skips the lookup, so a new local client is created
                    // below.
                    if (itenspedido.IdCliFirebird == "0")
                    {
                        achoucliente = "NAO";
                    }
                    else
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientes>();
                        // Every local client with this server id gets the snapshot from the order,
                        // including the id itself.
                        var q = con.consqlite.Query<Conexao.clientes>("select * from clientes where idclientefirebird = ?", itenspedido.IdCliFirebird);
                        foreach (var settings in q.ToList())
                        {
                            achoucliente = "SIM";
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.clientes>();
                            Conexao.clientes func2 = con.consqlite.Get<Conexao.clientes>(settings.Id);
                            func2.nome = itenspedido.CliNome;
                            func2.endereco = itenspedido.CliEndereco;
                            func2.numero = itenspedido.CliNumero;
                            func2.complemento = itenspedido.CliComplemento;
                            func2.bairro = itenspedido.CliBairro;
                            func2.cidade = itenspedido.CliCidade;
                            func2.uf = itenspedido.CliUF;
                            func2.cep = itenspedido.CliCep;
                            func2.referencia = itenspedido.CliReferencia;
                            func2.cpf = itenspedido.CliCPF;
                            func2.obs = itenspedido.CliObs;
                            func2.Telefone = itenspedido.CliTelefone;
                            func2.celular = itenspedido.CliCelular;
                            func2.idclientefirebird = Convert.ToInt32(itenspedido.IdCliFirebird);
                            con.consqlite.Update(func2);
                            // If several local clients share the server id, all of them are
                            // overwritten, and the last one's Id goes on the order.
                            idclinosqlite = settings.Id;
                        }
                    }


                    // No local client was found, so one is created from the snapshot, with
                    // bloqueadovenda NAO.
                    if (achoucliente == "NAO")
                    {

                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientes>();
                        Conexao.clientes n2 = new Conexao.clientes();
                        n2.Id = Convert.ToInt32(itenspedido.IdCliente);
                        n2.nome = itenspedido.CliNome;
                        n2.endereco = itenspedido.CliEndereco;
                        n2.numero = itenspedido.CliNumero;
                        n2.complemento = itenspedido.CliComplemento;
                        n2.bairro = itenspedido.CliBairro;
                        n2.cidade = itenspedido.CliCidade;
                        n2.uf = itenspedido.CliUF;
                        n2.cep = itenspedido.CliCep;
                        n2.referencia = itenspedido.CliReferencia;
                        n2.cpf = itenspedido.CliCPF;
                        n2.obs = itenspedido.CliObs;
                        // idclientefirebird 0 marks a client that has no server id;
                        // SalvaDadosImportantes selects clients by this value.
                        n2.idclientefirebird = 0;
                        n2.bloqueadovenda = "NAO";
                        n2.Telefone = itenspedido.CliTelefone;
                        n2.celular = itenspedido.CliCelular;
                        con.consqlite.Insert(n2);
                        idclinosqlite = 0;
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientes>();
                        // The new row's Id is found again by nome and cpf. If several clients
                        // share both, the last row returned is used, and if none match, the order
                        // gets client 0.
                        var q = con.consqlite.Query<Conexao.clientes>("select * from clientes where nome = ? and cpf = ?", itenspedido.CliNome, itenspedido.CliCPF);
                        foreach (var settings in q.ToList())
                        {
                            idclinosqlite = settings.Id;
                        }

                    }


                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    Conexao.pedido n1 = new Conexao.pedido();
                    n1.idpedidofirebird = Convert.ToInt32(itenspedido.IdPedido);
                    n1.idcarga = Convert.ToInt32(itenspedido.IdCarga);
                    // Links the order to the local clients.Id, not to the server id.
                    n1.idcliente = idclinosqlite;
                    n1.idvendedor = Convert.ToInt32(IdVendedor);
                    // The pair status CONFIRMADO and origem_ao_importar DIGITADO is what
                    // SalvaDadosImportantes selects for backup.
                    n1.status = "CONFIRMADO";
                    n1.origem_ao_importar = "DIGITADO";
                    // TotalVenda and TotalBrinde are parsed with the dot-to-comma swap used
                    // elsewhere in this class.
                    n1.totalvenda = Convert.ToDouble(itenspedido.TotalVenda.Replace(".", ","));
                    n1.totaldevolucao = 0;
                    n1.totalpepino = 0;
                    n1.totalbrinde = Convert.ToDouble(itenspedido.TotalBrinde.Replace(".", ","));
                    // DataRetorno is parsed in the device culture; an unparsable value throws and
                    // stops the chain.
                    n1.data_retorno = Convert.ToDateTime(itenspedido.DataRetorno);
                    n1.nuvematualizada = "SIM";
                    con.consqlite.Insert(n1);
                }
                // Upsert of the controle PEDIDO row: every existing PEDIDO row gets 1100, and a
                // new row is added only when none exists. This runs only after a non-null
                // response.
                string jatem = "NAO";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                var c = con.consqlite.Query<Conexao.controle>("select * from controle where campo = 'PEDIDO'");
                foreach (var settingscontrole in c.ToList())
                {
                    jatem = "SIM";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.controle>();
                    Conexao.controle func2con = con.consqlite.Get<Conexao.controle>(settingscontrole.Id);
                    func2con.Valor = 1100;
                    con.consqlite.Update(func2con);
                }
                if (jatem == "NAO")
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.controle>();
                    Conexao.controle n1con = new Conexao.controle();
                    n1con.Campo = "PEDIDO";
                    n1con.Valor = 1100;
                    con.consqlite.Insert(n1con);
                }
                ImportarSQLiteItensPedidoNovo();
            }
            else
            {
                ImportarSQLiteItensPedidoNovo();
            }
        }
        /// <summary>
        /// Turns each payment of an order into one ledger row chosen by Tipo, with the server order
        /// id as numeroorigem and origem PEDIDO. It then continues to ImportarSQLitePedidoNovo.
        /// </summary>
        private async void ImportarSQLitePgtoRecebido()
        {
            var uriped3 = DominioPadrao + "/gerajsonsqlitepgtorecebido.php?id=" + IdVendedor;
            var result3 = await _client.GetStringAsync(uriped3);
            if (result3 != "null")
            {
                var dadosjsoncarg3 = JsonConvert.DeserializeObject<List<SQLitePgtoRecebidoJson>>(result3);

                foreach (var pgto in dadosjsoncarg3)
                {
                    // D goes to dinheiro, the only ledger that also records destino, here the same
                    // order.
                    if (pgto.Tipo == "D")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.dinheiro>();
                        Conexao.dinheiro n1 = new Conexao.dinheiro();
                        n1.valor = Convert.ToDouble(pgto.Valor.Replace(".", ","));
                        n1.numeroorigem = Convert.ToInt32(pgto.IdPedido);
                        n1.origem = "PEDIDO";
                        n1.numerodestino = Convert.ToInt32(pgto.IdPedido);
                        n1.destino = "PEDIDO";
                        n1.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n1);
                    }

                    // C goes to cheque.
                    if (pgto.Tipo == "C")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.cheque>();
                        Conexao.cheque n1 = new Conexao.cheque();
                        n1.valor = Convert.ToDouble(pgto.Valor.Replace(".", ","));
                        n1.numeroorigem = Convert.ToInt32(pgto.IdPedido);
                        n1.origem = "PEDIDO";
                        n1.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n1);
                    }

                    // R goes to cartaobancario.
                    if (pgto.Tipo == "R")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.cartaobancario>();
                        Conexao.cartaobancario n1 = new Conexao.cartaobancario();
                        n1.valor = Convert.ToDouble(pgto.Valor.Replace(".", ","));
                        n1.numeroorigem = Convert.ToInt32(pgto.IdPedido);
                        n1.origem = "PEDIDO";
                        n1.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n1);
                    }

                    // E goes to depositobancario. Rows with any other letter pass through the loop
                    // without an insert.
                    if (pgto.Tipo == "E")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.depositobancario>();
                        Conexao.depositobancario n1 = new Conexao.depositobancario();
                        n1.valor = Convert.ToDouble(pgto.Valor.Replace(".", ","));
                        n1.numeroorigem = Convert.ToInt32(pgto.IdPedido);
                        n1.origem = "PEDIDO";
                        n1.dataregistro = DateTime.Today;
                        con.consqlite.Insert(n1);
                    }
                }
                ImportarSQLitePedidoNovo();
            }

            else
            {
                ImportarSQLitePedidoNovo();
            }
        }

        /// <summary>
        /// Applies closing data from the server to local orders matched by idpedidofirebird. Status
        /// and every total are replaced and nuvematualizada is set to SIM, and then the chain moves
        /// on to ImportarSQLiteItensPedidoFechado.
        /// </summary>
        private async void ImportarSQLitePedidosFechado()
        {

            var uriped3 = DominioPadrao + "/gerajsonsqlitepedidosfechado.php?id=" + IdVendedor;
            var result3 = await _client.GetStringAsync(uriped3);
            if (result3 != "null")
            {
                var dadosjsoncarg3 = JsonConvert.DeserializeObject<List<SQLitePedidosFechadoJson>>(result3);
                
                foreach (var pedido in dadosjsoncarg3)
                {
                    
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    var q = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", pedido.IdPedido);
                    foreach (var settings in q.ToList())
                    {
                        con.AbrirConSqLite();
                        Conexao.pedido func2 = con.consqlite.Get<Conexao.pedido>(settings.Id);
                        // Status is copied as given by the server, with no check against the local
                        // value.
                        func2.status = pedido.Status;
                        func2.totaldinheiro = Convert.ToDouble(pedido.TotalDinheiro.Replace(".", ","));
                        func2.totalcheque = Convert.ToDouble(pedido.TotalCheque.Replace(".", ","));
                        func2.totalcartao = Convert.ToDouble(pedido.TotalCartao.Replace(".", ","));
                        func2.totaldeposito = Convert.ToDouble(pedido.TotalDeposito.Replace(".", ","));
                        func2.valorcomissao = Convert.ToDouble(pedido.TotalComissao.Replace(".", ","));
                        func2.totalvenda = Convert.ToDouble(pedido.TotalVenda.Replace(".", ","));
                        func2.nuvematualizada = "SIM";
                        func2.totalpepino = Convert.ToDouble(pedido.TotalPepino.Replace(".", ","));
                        con.consqlite.Update(func2);
                    }

                }
                // Continues to the item update whether or not orders arrived.
                ImportarSQLiteItensPedidoFechado();
            }
            else
            {
                ImportarSQLiteItensPedidoFechado();
            }
        }
        /// <summary>
        /// Applies the server's returned and brinde quantities to local items matched by
        /// iditemfirebird, and recomputes quantvendida from the new values. It then continues to
        /// ImportarSQLitePgtoRecebido.
        /// </summary>
        private async void ImportarSQLiteItensPedidoFechado()
        {

            var uriped2 = DominioPadrao + "/gerajsonsqliteitenspedidofechado.php?id=" + IdVendedor;
            var result2 = await _client.GetStringAsync(uriped2);
            if (result2 != "null")
            {
                var dadosjsoncarg2 = JsonConvert.DeserializeObject<List<SQLiteItensPedidoFechadoJson>>(result2);

                foreach (var itenspedido in dadosjsoncarg2)
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itenspedido>();
                    var s = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where iditemfirebird = ?", itenspedido.IdItemFirebird);
                    foreach (var settings in s.ToList())
                    {
                        
                        con.AbrirConSqLite();
                        // Get reloads the row, so func2 receives the new quantities while settings
                        // still holds the values from before this update. The formula below relies
                        // on that difference.
                        Conexao.itenspedido func2 = con.consqlite.Get<Conexao.itenspedido>(settings.Id);
                        try
                        {
                            func2.quantdevolvida = Convert.ToDouble(itenspedido.QuantDev);
                        }
                        catch
                        {
                            func2.quantdevolvida = 0;
                        }
                        
                        try
                        {
                            func2.quantbrinde = Convert.ToDouble(itenspedido.QuantBri);
                        }
                        catch
                        {
                            func2.quantbrinde = 0;
                        }
                        try
                        {
                            // Sold = confirmed minus returned, minus the brinde added since the
                            // local value. Example: confirmed 10, returned 2, old brinde 1, new
                            // brinde 3 gives (10 - 2) - (3 - 1) = 6.
                            func2.quantvendida = (func2.quantconferida - func2.quantdevolvida) - (func2.quantbrinde - settings.quantbrinde);
                        }
                        catch
                        {
                            func2.quantvendida = 0;
                        }
                        
                        try
                        {
                            func2.prioridadelista = 2;
                        }
                        catch
                        {
                            func2.prioridadelista = 2;
                        }
                        
                        con.consqlite.Update(func2);
                    }
                }
                ImportarSQLitePgtoRecebido();
            }
            else
            {
                ImportarSQLitePgtoRecebido();
            }
        }
        /// <summary>
        /// Starts the full chain, whose order is: Carga (0.1), ConfigSistema, Clientes (0.2),
        /// ContasReceber, Cores (0.3), Grade (0.4), ItensCarga (0.5), ItensKit (0.6), ItensPedido
        /// (0.7), Kit (0.8), Pedidos, Praca (0.9), Produto, Vendedor (1), CriaIndiceTabelas and
        /// VerificaRegTotaisNuvemBanco. The numbers are the progress values each step sets.
        /// </summary>
        private void Importar()
        {
            ImportarCargaJson();
        }
        /// <summary>
        /// End of the update path. It stops the spinner, waits for the user to dismiss the message,
        /// calls con.ZeraValorNovosPedidosSemFechar and then kills the process.
        /// </summary>
        private async void FechaTelaImportar()
        {
            
            gif_aguarde.IsRunning = false;
            await DisplayAlert("Sucesso!!!", "O Aplicativo Será Fechado Para Atualizar Os Dados Favor Reabrir", "OK");
            con.ZeraValorNovosPedidosSemFechar();
            // Every Insert and Update of the chain has already run at this point, so ending the
            // process loses no row written by the steps.
            System.Diagnostics.Process.GetCurrentProcess().Kill();


        }
        /// <summary>
        /// End of the kit path. It does the same as FechaTelaImportar but without calling
        /// ZeraValorNovosPedidosSemFechar.
        /// </summary>
        private async void FechaTelaImportarKitNovo()
        {

            gif_aguarde.IsRunning = false;
            await DisplayAlert("Atenção!!!", "O Aplicativo Será Fechado Para Atualizar Os Dados Favor Reabrir", "OK");
            System.Diagnostics.Process.GetCurrentProcess().Kill();


        }
        /// <summary>
        /// Inserts every product with its server id, cleaned description, price and unit, and then
        /// continues to ImportarVendedor.
        /// </summary>
        private async void ImportarProdutoJson()
        {

            var uriproduto = DominioPadrao + "/gerajsonprodutos.php?id=" + IdVendedor;
            var resultproduto = await _client.GetStringAsync(uriproduto);
            // A "null" body ends the full chain with an alert. The spinner keeps running, and the
            // rows imported so far stay in the tables.
            if (resultproduto != "null")
            {
                var dadosjsonproduto = JsonConvert.DeserializeObject<List<ProdutosJson>>(resultproduto);

                foreach (var produto in dadosjsonproduto)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.produto>();
                    Conexao.produto n1 = new Conexao.produto();

                    string desctrat = con.TrataCaracterEspecial(produto.Descricao);

                    n1.idprodutofirebird = Convert.ToInt32(produto.IdProduto);
                    n1.descricao = desctrat;
                    // Same dot-to-comma swap as the other prices: "9.90" is read as 9.9 under a
                    // comma-decimal culture.
                    n1.preco = Convert.ToDouble(produto.Preco.ToString().Replace(".", ","));
                    n1.unidade = produto.Unidade;
                    try
                    {
                        n1.refproduto = produto.RefProd;
                    }
                    catch
                    {

                    }

                    con.consqlite.Insert(n1);
                }
                ImportarVendedor();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Produtos", "OK");
            }
        }
        /// <summary>
        /// Inserts the pracas with status ATIVO and a fixed date. Each percentage and commission
        /// value is parsed on its own, and the step then continues to ImportarProdutoJson.
        /// </summary>
        private async void ImportarPracaJson()
        {
            
            // Each step sets its progress value when it starts, so 0.9 shows while pracas
            // download; ImportarVendedor sets 1.
            ProgressbarImportarDados.Progress = 0.9;
            var uripraca = DominioPadrao + "/gerajsonpracas.php?id=" + IdVendedor;
            var resultpraca = await _client.GetStringAsync(uripraca);
            if (resultpraca != "null")
            {
                var dadosjsonpraca = JsonConvert.DeserializeObject<List<PracasJson>>(resultpraca);

                foreach (var praca in dadosjsonpraca)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.praca>();
                    Conexao.praca n1 = new Conexao.praca();
                    n1.idpracafirebird = Convert.ToInt32(praca.IdPraca);
                    // Every praca gets the same fixed date, parsed from a literal in the device
                    // culture.
                    n1.data = Convert.ToDateTime("2021.01.01");
                    n1.nome = praca.Nome;
                    n1.idvendedor = Convert.ToInt32(praca.IdVendedor);
                    n1.status = "ATIVO";
                    // A failed parse leaves that column at the value a new Conexao.praca has and
                    // moves on to the next field.
                    try
                    {
                        n1.porcentagempreco = Convert.ToDouble(praca.PorcentPreco.ToString().Replace(".", ","));
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.porcentagem_comissao01 = Convert.ToDouble(praca.PorcentComCli.ToString().Replace(".", ","));
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.porcentagem_comissao02 = Convert.ToDouble(praca.PorcentComCli02.ToString().Replace(".", ","));
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.porcentagem_comissao03 = Convert.ToDouble(praca.PorcentComCli03.ToString().Replace(".", ","));
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.valor_comissao01 = Convert.ToDouble(praca.ValorParaComissao.ToString().Replace(".", ","));
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.valor_comissao02 = Convert.ToDouble(praca.ValorParaComissao02.ToString().Replace(".", ","));
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.valor_comissao03 = Convert.ToDouble(praca.ValorParaComissao03.ToString().Replace(".", ","));
                    }
                    catch
                    {

                    }
                    con.consqlite.Insert(n1);
                }

                ImportarProdutoJson();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Praça", "OK");
            }
           

        }
        /// <summary>
        /// Inserts the orders of the carga, linked to local clients through their server id. The
        /// lookup depends on ImportarClientesJson having already run. Then the step calls
        /// ImportarPracaJson whether or not orders arrived.
        /// </summary>
        private async void ImportarPedidosJson()
        {

            var uripedido = DominioPadrao + "/gerajsonpedidos.php?id=" + IdVendedor;
            var resultpedido = await _client.GetStringAsync(uripedido);
            if (resultpedido != "null")
            {
                var dadosjsonpedido = JsonConvert.DeserializeObject<List<PedidosJson>>(resultpedido);
                foreach (var pedido in dadosjsonpedido)
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    idclientenosqlite = "0";
                    // Server client id against idclientefirebird; when several rows match, the
                    // last one's Id wins.
                    var p = con.consqlite.Query<Conexao.clientes>("select * from clientes where idclientefirebird = ?", pedido.IdCliente);
                    foreach (var settingscliente in p.ToList())
                    {
                        idclientenosqlite = settingscliente.Id.ToString();

                    }
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    Conexao.pedido n1 = new Conexao.pedido();
                    n1.idpedidofirebird = Convert.ToInt32(pedido.IdPedido);
                    n1.idcarga = Convert.ToInt32(pedido.IdCarga);
                    // Stays 0 when no client matched, so the order is linked to no local client.
                    n1.idcliente = Convert.ToInt32(idclientenosqlite);
                    // Orders from the full import start with nuvematualizada NAO, whereas the
                    // update path writes SIM.
                    n1.nuvematualizada = "NAO";

                    try
                    {
                        // An unparsable date falls back to a fixed date parsed from a literal.
                        n1.data = Convert.ToDateTime(pedido.Data);
                    }
                    catch
                    {
                        n1.data = Convert.ToDateTime("2021.01.01");
                    }
                    n1.idvendedor = Convert.ToInt32(pedido.IdVendedor);
                    n1.status = pedido.Status;
                    n1.anosempedido = pedido.AnoSemPed;
                    n1.anosemcobranca = pedido.AnoSemCob;
                    // origem_ao_importar copies the server status. Only ImportarSQLitePedidoNovo
                    // writes DIGITADO into it, and SalvaDadosImportantes filters on that column.
                    n1.origem_ao_importar = pedido.Status;
                    try
                    {
                        n1.dataconferido = Convert.ToDateTime(pedido.DataConf);
                    }
                    catch
                    {

                    }
                    try
                    {
                        // The totals are parsed without the dot-to-comma swap; a failure leaves
                        // the column at its default.
                        n1.totalvenda = Convert.ToDouble(pedido.TotalVend);
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.totaldevolucao = Convert.ToDouble(pedido.TotalDev);
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.totalpepino = Convert.ToDouble(pedido.TotalPep);
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.totalbrinde = Convert.ToDouble(pedido.TotalBri);
                    }
                    catch
                    {

                    }
                    
                    try
                    {
                        n1.observacao = pedido.Obs;
                    }
                    catch
                    {

                    }
                    try
                    {
                        n1.transferido = pedido.PedTransf;
                    }
                    catch
                    {
                        n1.transferido = "NAO";
                    }
                    
                    

                    con.consqlite.Insert(n1);
                }
                ImportarPracaJson();
            }
            else
            {
                ImportarPracaJson();
            }
        }

        /// <summary>
        /// Inserts each kit header with utilizado NAO and continues to ImportarPedidosJson; a
        /// "null" body ends the chain with an alert.
        /// </summary>
        private async void ImportarKitPersonalizadoJson()
        {


            ProgressbarImportarDados.Progress = 0.8;
            var uriitenskit = DominioPadrao + "/gerajsonkitpersona.php?id=" + IdVendedor;
            var resultitenskit = await _client.GetStringAsync(uriitenskit);
            if (resultitenskit != "null")
            {
                var dadosjsonitenskit = JsonConvert.DeserializeObject<List<KitPersonalizadoJson>>(resultitenskit);

                foreach (var kit in dadosjsonitenskit)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.kit_personalizados>();
                    Conexao.kit_personalizados n1 = new Conexao.kit_personalizados();
                    n1.Id_kit_firebird = Convert.ToInt32(kit.IdKit);
                    n1.vincular_cliente = kit.VincularCliente;
                    n1.identificacao_kit = kit.IdentificacaoKit;
                    n1.Id_carga = Convert.ToInt32(kit.IdCarga);
                    n1.utilizacao_unica = kit.UtilizacaoUnica;
                    n1.utilizado = "NAO";
                    try
                    {
                        // A missing or unparsable quantity is stored as 1 kit in the carga.
                        n1.quant_kit_na_carga = Convert.ToDouble(kit.QuantKitNaCarga);
                    }
                    catch
                    {
                        n1.quant_kit_na_carga = 1;
                    }

                    try
                    {
                        // An unparsable client id stores 0, meaning the kit is linked to no
                        // client.
                        n1.Id_cliente = Convert.ToInt32(kit.IdCliente);
                    }
                    catch
                    {
                        n1.Id_cliente = 0;
                    }
                    con.consqlite.Insert(n1);
                }
                ImportarPedidosJson();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Kit Personalizado", "OK");
            }

        }
        /// <summary>
        /// Inserts every order item with its quantities, description and barcode. idpedido is the
        /// server order id, which matches pedido.idpedidofirebird. The step then continues to
        /// ImportarKitPersonalizadoJson even on a "null" body.
        /// </summary>
        private async void ImportarItensPedidoJson()
        {

            

            ProgressbarImportarDados.Progress = 0.7;
            var uriitenspedido = DominioPadrao + "/gerajsonitenspedido.php?id=" + IdVendedor;
            var resultitenspedido = await _client.GetStringAsync(uriitenspedido);
            if (resultitenspedido != "null")
            {
                var dadosjsonitenspedido = JsonConvert.DeserializeObject<List<ItensPedidoJson>>(resultitenspedido);
                
                foreach (var itenspedido in dadosjsonitenspedido)
                {
                                       
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itenspedido>();
                    Conexao.itenspedido n1 = new Conexao.itenspedido();
                    // Only the unit price gets the dot-to-comma swap; the quantities below are
                    // parsed as they come.
                    string valorunit = itenspedido.ValorUnit.ToString().Replace(".", ",");

                    n1.iditemfirebird = Convert.ToInt32(itenspedido.IdItens);
                    n1.idproduto = Convert.ToInt32(itenspedido.IdProduto);
                    n1.idpedido = Convert.ToInt32(itenspedido.IdPedido);
                    n1.quantidade = Convert.ToDouble(itenspedido.Quantidade);
                    n1.idgrade = Convert.ToInt32(itenspedido.IdGrade);
                    n1.valorunit = Convert.ToDouble(valorunit);
                    n1.prioridadelista = 2;
                    n1.codbarrasgrade = itenspedido.CodBarras;
                    // The description is cleaned the same way as products and clients before it is
                    // stored.
                    string desctrat = con.TrataCaracterEspecial(itenspedido.Descricao);
                    n1.descricaoproduto = desctrat;
                    try
                    {
                        n1.data = Convert.ToDateTime(itenspedido.Data);
                    }
                    catch
                    {
                        n1.data = Convert.ToDateTime("2021.01.01");
                    }
                    try
                    {
                        n1.quantdevolvida = Convert.ToDouble(itenspedido.QuantDev);
                    }
                    catch
                    {
                        n1.quantdevolvida = 0;
                    }
                    try
                    {
                        // The confirmed quantity falls back to Quantidade. A null QuantConf
                        // converts to 0, which is not above 0, so it takes Quantidade; an empty
                        // string throws and the catch also takes Quantidade. For example,
                        // QuantConf "0" with Quantidade "5" stores 5.
                        if (Convert.ToDouble(itenspedido.QuantConf) > 0)
                        {
                            n1.quantconferida = Convert.ToDouble(itenspedido.QuantConf);
                        }
                        else
                        {
                            n1.quantconferida = Convert.ToDouble(itenspedido.Quantidade);
                        }
                    }
                    catch
                    {
                        n1.quantconferida = Convert.ToDouble(itenspedido.Quantidade);
                    }
                    
                    try
                    {
                        // Same rule for the sold quantity: zero, null or unparsable values take
                        // Quantidade.
                        if (Convert.ToDouble(itenspedido.QuantVend) > 0)
                        {
                            n1.quantvendida = Convert.ToDouble(itenspedido.QuantVend);
                        }
                        else
                        {
                            n1.quantvendida = Convert.ToDouble(itenspedido.Quantidade);
                        }
                    }
                    catch
                    {
                        n1.quantvendida = Convert.ToDouble(itenspedido.Quantidade);
                    }

                    try
                    {
                        n1.quantalterada = Convert.ToDouble(itenspedido.QuantAlt);
                    }
                    catch
                    {
                        n1.quantalterada = 0;
                    }

                    try
                    {
                        n1.quantbrinde = Convert.ToDouble(itenspedido.QuantBrin);
                    }
                    catch
                    {
                        n1.quantbrinde = 0;
                    }

                    try
                    {
                        n1.novoremarcacao = itenspedido.NovoRemarcacao;
                    }
                    catch
                    {
                        
                    }




                    con.consqlite.Insert(n1);
                }
                ImportarKitPersonalizadoJson();
            }
            else
            {
                ImportarKitPersonalizadoJson();
            }
        }

        /// <summary>
        /// Inserts the components of each kit from gerajsonitenskitpersona.php with a zero unit
        /// value and continues to ImportarItensPedidoJson. A "null" body ends the chain with an
        /// alert.
        /// </summary>
        private async void ImportarItensKitPersonalizadoJson()
        {

           
            ProgressbarImportarDados.Progress = 0.6;
            var uriitenskit = DominioPadrao + "/gerajsonitenskitpersona.php?id=" + IdVendedor;
            var resultitenskit = await _client.GetStringAsync(uriitenskit);
            if (resultitenskit != "null")
            {
                var dadosjsonitenskit = JsonConvert.DeserializeObject<List<ItensKitPersonalizadoJson>>(resultitenskit);

                foreach (var itenskit in dadosjsonitenskit)
                {

                    // No price comes with these rows, so each one is stored at 0.
                    string valorunittransf = "0";
                    // QuantPorKit gets the dot-to-comma swap, so "0.5" is stored as 0.5 under a
                    // comma-decimal culture.
                    string quantporkittransf = itenskit.QuantPorKit.ToString().Replace(".", ",");

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                    Conexao.itens_kit_personalizado n1 = new Conexao.itens_kit_personalizado();
                    n1.Id_item_firebird = Convert.ToInt32(itenskit.IdItens);
                    n1.Id_kit_firebird = Convert.ToInt32(itenskit.IdKit);
                    n1.Id_produto = Convert.ToInt32(itenskit.IdProduto);
                    n1.quant_por_kit = Convert.ToDouble(quantporkittransf);
                    n1.Id_grade = Convert.ToInt32(itenskit.IdGrade);
                    n1.valor_unit = Convert.ToDouble(valorunittransf);
                    n1.codbarras = itenskit.CodBarras;
                    n1.descricaoproduto = itenskit.DescProd;
                    con.consqlite.Insert(n1);

                }
                ImportarItensPedidoJson();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Itens Kit Personalizado", "OK");
            }

        }
        /// <summary>
        /// Returns the server id of the carga whose Status is DIGITADO. SQLite's LIKE without
        /// wildcards compares ASCII letters without regard to case. With several such rows the last
        /// one read wins, and with none the result is 0.
        /// </summary>
        public int AchaCodCargaNova()
        {
            int IdCarga = 0;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.carga>();
            var c = con.consqlite.Query<Conexao.carga>("select Id, Id_firebird from carga where Status like 'DIGITADO'");
            foreach (var settingsg in c.ToList())
            {
                
                IdCarga = settingsg.Id_firebird;
            }
            
            return IdCarga;
        }
        /// <summary>
        /// Imports the components of one new kit. For each item whose IdKit equals CodDoKit, it
        /// looks for a unit price in itens_carga and, when the product is missing there, creates
        /// the itens_carga row, and the product and grade too if needed. Then it inserts the kit
        /// item with the price found. Every call ends with FinalizaKitPendente.
        /// </summary>
        private async void confirmaratualizaritenskitpersonalizadonovo(string CodDoKit)
        {




            // The endpoint returns the items of every new kit. This request is repeated for each
            // kit being imported, and only rows whose IdKit equals CodDoKit as text are used.
            var uriitenskit = DominioPadrao + "/gerajsonitenskitpersonanovo.php?id=" + IdVendedor;
            var resultitenskit = await _client.GetStringAsync(uriitenskit);
            if (resultitenskit != "null")
            {
                var dadosjsonitenskit = JsonConvert.DeserializeObject<List<ItensKitPersonalizadoJsonNovo>>(resultitenskit);

                foreach (var itenskit in dadosjsonitenskit)
                {
                    if (CodDoKit == itenskit.IdKit)
                    {
                        double PrecoTransf = 0;

                        string Achouproduto = "NAO";
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itens_carga>();
                        // First price source: an itens_carga row with the same product and grade
                        // in a carga with Status DIGITADO. Rows come ordered by id_carga_firebird,
                        // so the last one read, from the highest carga id, sets PrecoTransf.
                        var c = con.consqlite.Query<Conexao.itens_carga>("select i.* from itens_carga as i inner join carga as c on c.Id_firebird = i.id_carga_firebird where i.Id_produto = ? and i.Id_grade = ? and c.Status = 'DIGITADO' order by i.id_carga_firebird", itenskit.IdProduto, itenskit.IdGrade);
                        foreach (var settingsc in c.ToList())
                        {
                            Achouproduto = "SIM";
                            PrecoTransf = settingsc.valor_unit;

                        }
                        // The product exists locally but not in an open carga. The step adds an
                        // itens_carga row with one kit's quantity and the server price, then reads
                        // the price again.
                        if (Achouproduto == "NAO")
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.produto>();
                            var po = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", itenskit.IdProduto);
                            foreach (var settingspo in po.ToList())
                            {
                                Achouproduto = "SIM";
                                con.AbrirConSqLite();
                                con.consqlite.CreateTable<Conexao.itens_carga>();
                                Conexao.itens_carga n1ss = new Conexao.itens_carga();
                                string valorunitsss = itenskit.preco.ToString().Replace(".", ",");
                                string quantporkittrans = itenskit.QuantPorKit.ToString().Replace(".", ",");

                                n1ss.Id_firebird = Convert.ToInt32(itenskit.IdItens);
                                n1ss.Id_produto = Convert.ToInt32(itenskit.IdProduto);
                                n1ss.quant_na_Carga = Convert.ToDouble(quantporkittrans);
                                n1ss.Id_grade = Convert.ToInt32(itenskit.IdGrade);
                                n1ss.valor_unit = Convert.ToDouble(valorunitsss);
                                // AchaCodCargaNova returns 0 when no DIGITADO carga exists, and
                                // the row is inserted with that id all the same.
                                n1ss.id_carga_firebird = AchaCodCargaNova();
                                con.consqlite.Insert(n1ss);
                                con.AbrirConSqLite();
                                con.consqlite.CreateTable<Conexao.itens_carga>();
                                // This lookup has no status filter, so the price comes from
                                // whichever matching row has the highest id_carga_firebird.
                                var ico = con.consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", itenskit.IdProduto, itenskit.IdGrade);
                                foreach (var settingscicc in ico.ToList())
                                {
                                    PrecoTransf = settingscicc.valor_unit;

                                }



                            }

                        }
                        // The product is unknown locally, so the step creates the produto, one
                        // gradeproduto and one itens_carga row from the kit item, then reads the
                        // price the same way.
                        if (Achouproduto == "NAO")
                        {
                            
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.produto>();
                            Conexao.produto n1 = new Conexao.produto();
                            n1.idprodutofirebird = Convert.ToInt32(itenskit.IdProduto);
                            n1.descricao = itenskit.descricaoprod;
                            n1.preco = Convert.ToDouble(itenskit.preco.ToString().Replace(".", ","));
                            // The unit is fixed to UN, and the price uses the same dot-to-comma
                            // swap as the full import.
                            n1.unidade = "UN";
                            try
                            {
                                // The kit item has no reference field, so the product id is stored
                                // as refproduto.
                                n1.refproduto = itenskit.IdProduto;
                            }
                            catch
                            {

                            }

                            con.consqlite.Insert(n1);

                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.gradeproduto>();
                            Conexao.gradeproduto n2 = new Conexao.gradeproduto();

                            n2.idprodutofirebird = Convert.ToInt32(itenskit.IdProduto);
                            n2.tamanhoprod = itenskit.tamanhoprod;
                            // idcor 0 because the kit item carries no color.
                            n2.idcor = 0;
                            n2.codbarras = itenskit.codbarras;
                            n2.idgradefirebird = Convert.ToInt32(itenskit.IdGrade);


                            con.consqlite.Insert(n2);

                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.itens_carga>();
                            Conexao.itens_carga n1s = new Conexao.itens_carga();
                            string valorunits = itenskit.preco.ToString().Replace(".", ",");
                            string quantporkitts = itenskit.QuantPorKit.ToString().Replace(".", ",");

                            n1s.Id_firebird = Convert.ToInt32(itenskit.IdItens);
                            n1s.Id_produto = Convert.ToInt32(itenskit.IdProduto);
                            n1s.quant_na_Carga = Convert.ToDouble(quantporkitts);
                            n1s.Id_grade = Convert.ToInt32(itenskit.IdGrade);
                            n1s.valor_unit = Convert.ToDouble(valorunits);
                            n1s.id_carga_firebird = AchaCodCargaNova();
                            con.consqlite.Insert(n1s);
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.itens_carga>();
                            var icis = con.consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", itenskit.IdProduto, itenskit.IdGrade);
                            foreach (var settingscici in icis.ToList())
                            {
                                PrecoTransf = settingscici.valor_unit;

                            }



                        }
                        // The price is turned into text and parsed back, both in the current
                        // culture, so the value comes out as it went in.
                        string valorunittransfk = PrecoTransf.ToString();
                        string quantporkittransfk = itenskit.QuantPorKit.ToString().Replace(".", ",");

                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                        Conexao.itens_kit_personalizado n1k = new Conexao.itens_kit_personalizado();
                        // The kit item stores the price found above, or 0 when no itens_carga row
                        // matched.
                        n1k.Id_item_firebird = Convert.ToInt32(itenskit.IdItens);
                        n1k.Id_kit_firebird = Convert.ToInt32(itenskit.IdKit);
                        n1k.Id_produto = Convert.ToInt32(itenskit.IdProduto);
                        n1k.quant_por_kit = Convert.ToDouble(quantporkittransfk);
                        n1k.Id_grade = Convert.ToInt32(itenskit.IdGrade);
                        n1k.valor_unit = Convert.ToDouble(valorunittransfk);
                        n1k.codbarras = itenskit.codbarras;
                        n1k.descricaoproduto = itenskit.descricaoprod;

                        con.consqlite.Insert(n1k);
                    }

                }
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Itens Kit Personalizado Novo", "OK");
            }
            // Runs after a successful response and after a "null" body alike, so each started
            // download releases its unit once, unless an exception escapes earlier.
            FinalizaKitPendente();
        }

        /// <summary>
        /// Releases one unit of kitsPendentes and closes the app when none remain. With two new
        /// kits the count goes 1, 2, 3 during the loop, 2 after the loop, then 1 and 0 as the two
        /// downloads finish, and at 0 FechaTelaImportarKitNovo runs.
        /// </summary>
        private void FinalizaKitPendente()
        {
            kitsPendentes--;
            if (kitsPendentes == 0)
            {
                FechaTelaImportarKitNovo();
            }
        }
        /// <summary>
        /// Kit path. It fetches the new kit headers, inserts each kit whose Id_kit_firebird is not
        /// stored yet, and starts one item download per inserted kit. The kitsPendentes count
        /// decides when the app may close.
        /// </summary>
        private async void confirmaratualizarkitpersonalizadonovo()
        {



            
            var uriitenskit = DominioPadrao + "/gerajsonkitpersonanovo.php?id=" + IdVendedor;
            var resultitenskit = await _client.GetStringAsync(uriitenskit);
            if (resultitenskit != "null")
            {
                var dadosjsonitenskit = JsonConvert.DeserializeObject<List<KitPersonalizadoJsonNovo>>(resultitenskit);
                // The loop itself holds one unit, so downloads finishing during the loop cannot
                // drive the count to zero.
                kitsPendentes = 1;

                foreach (var kit in dadosjsonitenskit)
                {
                    string achoukitjaexiste = "NAO";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.kit_personalizados>();
                    // A kit already present locally is neither inserted again nor given an item
                    // download.
                    var itenskitkp = con.consqlite.Query<Conexao.kit_personalizados>("select Id_kit_firebird from kit_personalizados where Id_kit_firebird = ?", kit.IdKit);
                    foreach (var settingskpq in itenskitkp.ToList())
                    {
                        achoukitjaexiste = "SIM";
                    }

                    if (achoukitjaexiste == "NAO")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.kit_personalizados>();
                        Conexao.kit_personalizados n1 = new Conexao.kit_personalizados();
                        n1.Id_kit_firebird = Convert.ToInt32(kit.IdKit);
                        n1.vincular_cliente = kit.VincularCliente;
                        n1.identificacao_kit = kit.IdentificacaoKit;
                        n1.Id_carga = Convert.ToInt32(kit.IdCarga);
                        n1.utilizacao_unica = kit.UtilizacaoUnica;
                        n1.utilizado = "NAO";
                        try
                        {
                            n1.quant_kit_na_carga = Convert.ToDouble(kit.QuantKitNaCarga);
                        }
                        catch
                        {
                            n1.quant_kit_na_carga = 1;
                        }

                        try
                        {
                            n1.Id_cliente = Convert.ToInt32(kit.IdCliente);
                        }
                        catch
                        {
                            n1.Id_cliente = 0;
                        }
                        con.consqlite.Insert(n1);
                        // This call is not awaited. The pending counter keeps FechaTelaImportarKitNovo
                        // from ending the process before the item downloads have finished.
                        kitsPendentes++;
                        confirmaratualizaritenskitpersonalizadonovo(kit.IdKit);}
                    
                }
                // Releases the loop's unit. If no kit was new, the count goes from 1 to 0 here and
                // the app closes at once.
                FinalizaKitPendente();
                
                
               
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Kit Personalizado Novo", "OK");
                // With a "null" body no download was started, so the app closes right after the
                // alert.
                FechaTelaImportarKitNovo();
            }
           

        }
        /// <summary>
        /// Button handler of the kit path. It loads IdVendedor and DominioPadrao and starts
        /// confirmaratualizarkitpersonalizadonovo after a one-second one-shot timer on the main
        /// thread.
        /// </summary>
        private async void confirmakit(object sender, EventArgs args)
        {
            // The button stays disabled, so a second tap cannot start another run with its own
            // count.
            btatukitframenovo.IsEnabled = false;
           

            gif_aguarde.IsRunning = true;
            try
            {
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IdVendedor = "0";
                        DominioPadrao = "https://nuvem-sac.example";
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        var config = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                        foreach (var settings in config.ToList())
                        {
                            IdVendedor = settings.id_vendedor.ToString();
                            if (settings.DominioNuvem?.Length > 5)
                            {
                                DominioPadrao = settings.DominioNuvem;
                            }
                        }
                        confirmaratualizarkitpersonalizadonovo();
                    });

                    return false;
                });

            }
            catch
            {
                await DisplayAlert("FALHA!!!", "Importação Falhou, Por Favor Refaça!", "OK");
            }


        }
        /// <summary>
        /// Inserts the items of the carga with product, grade, quantity, price and carga id, then
        /// continues to ImportarItensKitPersonalizadoJson. A "null" body ends the chain with an
        /// alert.
        /// </summary>
        private async void ImportarItensCargaJson()
        {

            ProgressbarImportarDados.Progress = 0.5;
            var uriitenscarg = DominioPadrao + "/gerajsonitenscarga.php?id=" + IdVendedor;
            var resultitenscarg = await _client.GetStringAsync(uriitenscarg);
            if (resultitenscarg != "null")
            {
                var dadosjsonitenscarg = JsonConvert.DeserializeObject<List<ItensCargaJson>>(resultitenscarg);

                foreach (var itenscarga in dadosjsonitenscarg)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itens_carga>();
                    Conexao.itens_carga n1 = new Conexao.itens_carga();
                    string valorunit = itenscarga.ValorUnit.ToString().Replace(".", ",");
                    string quantunicarga = itenscarga.QuantNaCarga.ToString().Replace(".", ",");



                    n1.Id_firebird = Convert.ToInt32(itenscarga.IdItens);
                    n1.Id_produto = Convert.ToInt32(itenscarga.IdProdutos);
                    n1.quant_na_Carga = Convert.ToDouble(quantunicarga);
                    n1.Id_grade = Convert.ToInt32(itenscarga.IdGrade);
                    n1.valor_unit = Convert.ToDouble(valorunit);
                    // id_carga_firebird keeps the server carga id, the value that AchaCodCargaNova
                    // returns and that the kit price lookup joins on.
                    n1.id_carga_firebird = Convert.ToInt32(itenscarga.IdCarga);
                    // Parsed as an int, so a decimal string throws and stops the chain.
                    n1.quant_nao_reg_ped = Convert.ToInt32(itenscarga.QuantNaoRegPed);




                    con.consqlite.Insert(n1);
                }
                ImportarItensKitPersonalizadoJson();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Itens Carga", "OK");
            }

        }
        /// <summary>
        /// Inserts each product grade with size, color and barcode and continues to
        /// ImportarItensCargaJson; a "null" body ends the chain with an alert.
        /// </summary>
        private async void ImportarGradeProdutosJson()
        {

            ProgressbarImportarDados.Progress = 0.4;
            var urigradeprod = DominioPadrao + "/gerajsongradeprodutos.php?id=" + IdVendedor;
            var resultgradeprod = await _client.GetStringAsync(urigradeprod);
            if (resultgradeprod != "null")
            {
                var dadosjsongradeprod = JsonConvert.DeserializeObject<List<GradeProdutosJson>>(resultgradeprod);

                foreach (var gradeproduto in dadosjsongradeprod)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    Conexao.gradeproduto n1 = new Conexao.gradeproduto();
                    n1.idprodutofirebird = Convert.ToInt32(gradeproduto.IdProduto);
                    n1.tamanhoprod = gradeproduto.TamanhoProd;
                    n1.idcor = Convert.ToInt32(gradeproduto.IdCor);
                    n1.codbarras = gradeproduto.CodBarras;
                    n1.idgradefirebird = Convert.ToInt32(gradeproduto.IdGrade);
               


                    con.consqlite.Insert(n1);
                }
                ImportarItensCargaJson();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Grade", "OK");
            }

        }
        /// <summary>
        /// Inserts the color list and continues to ImportarGradeProdutosJson; a "null" body ends
        /// the chain with an alert.
        /// </summary>
        private async void ImportarCoresJson()
        {

            ProgressbarImportarDados.Progress = 0.3;
            var uricores = DominioPadrao + "/gerajsoncores.php?id=" + IdVendedor;
            var resultcores = await _client.GetStringAsync(uricores);
            if (resultcores != "null")
            {
                var dadosjsoncores = JsonConvert.DeserializeObject<List<CoresJson>>(resultcores);

                foreach (var cores in dadosjsoncores)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.cores>();
                    Conexao.cores n1 = new Conexao.cores();
                    n1.idcorfirebird = Convert.ToInt32(cores.IdCor);
                    n1.nomecor = cores.NomeCor;
                    con.consqlite.Insert(n1);
                }
                ImportarGradeProdutosJson();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Cores", "OK");
            }

        }
        /// <summary>
        /// Copies the settings stored under IdVendedor onto every config_sistema row, then calls
        /// CriaIndiceTabelas. A "null" body ends the chain with an alert.
        /// </summary>
        private async void ImportarVendedor()
        {

            ProgressbarImportarDados.Progress = 1;
            var urivendedor = DominioPadrao + "/gerajsonvendedor.php?id=" + IdVendedor;
            var resultvendedor = await _client.GetStringAsync(urivendedor);
            if (resultvendedor != "null")
            {
                var dadosjsonvendedor = JsonConvert.DeserializeObject<List<VendedorJson>>(resultvendedor);

                // Each element is applied to every config_sistema row, so with several elements
                // the last one's values remain.
                foreach (var vendedor in dadosjsonvendedor)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.config_sistema>();
                    var c = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                    foreach (var settings in c.ToList())
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        Conexao.config_sistema func2 = con.consqlite.Get<Conexao.config_sistema>(settings.Id);
                        func2.nomevendedor = vendedor.Nome;
                        func2.porcent_comissao_vendedor = Convert.ToDouble(vendedor.Comissao);
                        func2.PermissaoTransferirPedido = vendedor.PermissaoTransferir;
                        func2.PermissaoGerarPedidoNovo = vendedor.PermissaoPedNovo;
                        func2.PermissaoRemarcarProduto = vendedor.PermissaoRemarcar;
                        func2.PermissaoEditarPedido = vendedor.PermissaoEditarPed;
                        func2.DescontarDespesaTotalResumo = vendedor.DescDespReceb;
                        func2.SincronizaAutomatico = vendedor.SincNuvemAutomatic;
                        // HorasVerificaSync is parsed without the dot-to-comma swap, and the
                        // Update below runs only if this line does not throw.
                        func2.TempoVerificarSincronizacao = Convert.ToDouble(vendedor.HorasVerificaSync);
                        try
                        {
                            // An unparsable date stores a fixed fallback parsed from a literal.
                            func2.DataUltimoRetorno = Convert.ToDateTime(vendedor.DataRetornoUsar);
                        }
                        catch (Exception)
                        {
                            func2.DataUltimoRetorno = Convert.ToDateTime("01.01.01");
                        }

                        
                        con.consqlite.Update(func2);
                    }
                }
                CriaIndiceTabelas();
            }
            else
            {
                
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Vendedor", "OK");
            }

        }
        void completadadosprodutoitenspedido()
        {
            
            
        }
        /// <summary>
        /// Rebuilds four indexes, on the order item id, barcode and grade and on the grade barcode,
        /// and then starts the record-count check.
        /// </summary>
        void CriaIndiceTabelas()
        {
            // The drops share one try block. The first DROP that throws, for example for an index
            // that does not exist, skips the drops after it.
            try
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                var it1 = con.consqlite.Query<Conexao.itenspedido>("DROP INDEX idx_itenspedido_idpedido");

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                var it2 = con.consqlite.Query<Conexao.itenspedido>("DROP INDEX idx_itenspedido_codbarrasgrade");

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                var it3 = con.consqlite.Query<Conexao.itenspedido>("DROP INDEX idx_itenspedido_idgrade");

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                var it4 = con.consqlite.Query<Conexao.itenspedido>("DROP INDEX idx_gradeproduto_codbarras");
            }
            catch
            {

            }
                      


            // These CREATE statements run outside any try. SQLite rejects CREATE INDEX for a name
            // that already exists, so they depend on the drops above having removed all four.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var i1 = con.consqlite.Query<Conexao.itenspedido>("CREATE INDEX idx_itenspedido_idpedido ON itenspedido(idpedido)");

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var i2 = con.consqlite.Query<Conexao.itenspedido>("CREATE INDEX idx_itenspedido_codbarrasgrade ON itenspedido(codbarrasgrade)");

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var i3 = con.consqlite.Query<Conexao.itenspedido>("CREATE INDEX idx_itenspedido_idgrade ON itenspedido(idgrade)");
           
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // This index is on gradeproduto even though the call is typed to itenspedido; the type
            // argument of Query only shapes the empty result.
            var i4 = con.consqlite.Query<Conexao.itenspedido>("CREATE INDEX idx_gradeproduto_codbarras ON gradeproduto(codbarras)");


            VerificaRegTotaisNuvemBanco();

        }
        /// <summary>
        /// Final step of the full import. It compares the server's record totals with the local row
        /// counts of eight tables. If all match, it writes NAO to ViagemFinalizada and closes the
        /// app; any mismatch, "null" body or exception logs a history entry, shows the code and
        /// kills the process.
        /// </summary>
        private async void VerificaRegTotaisNuvemBanco()
        {
            try
            {
                var uritotaisregs = DominioPadrao + "/geratotaisregistros.php?id=" + IdVendedor;
                var resultitenscarg = await _client.GetStringAsync(uritotaisregs);
                StatusTotaisReg = "OK";
                if (resultitenscarg != "null")
                {
                    var dadosjsonitenscarg = JsonConvert.DeserializeObject<List<TotaisRegistrosJson>>(resultitenscarg);

                    // Only the last element's totals are kept.
                    foreach (var totaisregsnuvem in dadosjsonitenscarg)
                    {
                        TPedido = Convert.ToInt32(totaisregsnuvem.TPedido);
                        TItensPed = Convert.ToInt32(totaisregsnuvem.TItensPed);
                        TCLientes = Convert.ToInt32(totaisregsnuvem.TCliente);
                        TProd = Convert.ToInt32(totaisregsnuvem.TProd);
                        TKit = Convert.ToInt32(totaisregsnuvem.TKit);
                        TItensKit = Convert.ToInt32(totaisregsnuvem.TItensKit);
                        TPepino = Convert.ToInt32(totaisregsnuvem.TPepino);
                        TGrade = Convert.ToInt32(totaisregsnuvem.TGrade);
                    }

                    // Each count loads every row of the table into memory and counts the list.
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    var pe = con.consqlite.Query<Conexao.pedido>("select * from pedido");
                    TPedidoSqlite = pe.ToList().Count();

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itenspedido>();
                    var pei = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido");
                    TItensPedSqlite = pei.ToList().Count();

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    var pcli = con.consqlite.Query<Conexao.clientes>("select * from clientes");
                    TCLientesSqlite = pcli.ToList().Count();

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.produto>();
                    var pro = con.consqlite.Query<Conexao.produto>("select * from produto");
                    TProdSqlite = pro.ToList().Count();

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.kit_personalizados>();
                    var pkit = con.consqlite.Query<Conexao.kit_personalizados>("select * from kit_personalizados");
                    TKitSqlite = pkit.ToList().Count();

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                    var pitkit = con.consqlite.Query<Conexao.itens_kit_personalizado>("select * from itens_kit_personalizado");
                    TItensKitSqlite = pitkit.ToList().Count();

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.contas_receber>();
                    var pcr = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber");
                    // The server's TPepino is compared with the whole contas_receber table.
                    TPepinoSqlite = pcr.ToList().Count();

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();
                    var pgr = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto");
                    TGradeSqLite = pgr.ToList().Count();

                    // The checks run in a fixed order, and each mismatch overwrites the last. If
                    // both pedido and gradeproduto differ, the message shows ERROGRADE.
                    if (TPedido != TPedidoSqlite)
                    {
                        StatusTotaisReg = "ERROPED";
                    }
                    if (TItensPed != TItensPedSqlite)
                    {
                        StatusTotaisReg = "ERROITENSPED";
                    }
                    if (TCLientes != TCLientesSqlite)
                    {
                        StatusTotaisReg = "ERROCLI";
                    }
                    if (TProd != TProdSqlite)
                    {
                        StatusTotaisReg = "ERROPROD";
                    }
                    if (TKit != TKitSqlite)
                    {
                        StatusTotaisReg = "ERROKIT";
                    }
                    if (TItensKit != TItensKitSqlite)
                    {
                        StatusTotaisReg = "ERROITENSKIT";
                    }
                    if (TPepino != TPepinoSqlite)
                    {
                        StatusTotaisReg = "ERROPEPINO";
                    }
                    if (TGrade != TGradeSqLite)
                    {
                        StatusTotaisReg = "ERROGRADE";
                    }


                    // All eight counts match the server.
                    if (StatusTotaisReg == "OK")
                    {

                        

                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        var g = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                        foreach (var settings in g.ToList())
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.config_sistema>();
                            Conexao.config_sistema func2 = con.consqlite.Get<Conexao.config_sistema>(settings.Id);
                            // This is the only place in this class that writes NAO over the BLOCK
                            // set before the wipe.
                            func2.ViagemFinalizada = "NAO";
                            func2.DataFimViagem = DateTime.Now;
                            func2.DataUltimaVerificacaoNuvem = DateTime.Now;
                            con.consqlite.Update(func2);
                        }
                        FechaTelaImportar();
                        
                    }
                    else
                    {
                        // On a mismatch the imported data stays in place; the process ends after
                        // the alert.
                        con.RegistraHistorico("Falha Ao Verificar Totais De Registros");
                        await DisplayAlert("FALHA!!!", "Falha Ao Verificar Totais De Registros : " + StatusTotaisReg + " - Avise O Suporte", "OK");
                        gif_aguarde.IsRunning = false;
                        con.ZeraValorNovosPedidosSemFechar();
                        System.Diagnostics.Process.GetCurrentProcess().Kill();


                    }

                }
                else
                {
                    // A "null" totals body is handled the same way as a mismatch.
                    con.RegistraHistorico("Falha Ao Verificar Totais De Registros");
                    await DisplayAlert("FALHA!!!", "Falha Ao Verificar Totais De Registros - Avise O Suporte", "OK");
                    gif_aguarde.IsRunning = false;
                    con.ZeraValorNovosPedidosSemFechar();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    
                }
            }
            catch (Exception ex)
            {
                con.RegistraHistorico("Falha Ao Verificar Totais De Registros");
                await DisplayAlert("FALHA!!!", "Falha Ao Verificar Totais De Registros - Avise O Suporte. Erro : "+ ex.Message, "OK");
                gif_aguarde.IsRunning = false;
                con.ZeraValorNovosPedidosSemFechar();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            
            


        }
    
    
        /// <summary>
        /// Fills descricaoproduto and codbarrasgrade on every row of itenspedido, not only on new
        /// ones, from gradeproduto and produto. It then starts the receipt part of the update
        /// chain.
        /// </summary>
        void completadadosprodutoitenspedidonovos()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var i = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido");
            foreach (var settingsi in i.ToList())
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.gradeproduto>();
                // The grade is found by idgradefirebird and the product by idprodutofirebird; when
                // several rows match, the last one's values are used.
                var g = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = '" + settingsi.idgrade.ToString() + "'");
                foreach (var settingsg in g.ToList())
                {
                    codbarras = settingsg.codbarras.ToString();
                }
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                var pr = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + settingsi.idproduto.ToString());
                foreach (var settingsp in pr.ToList())
                {
                    descprod = settingsp.descricao;
                }
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                Conexao.itenspedido func2 = con.consqlite.Get<Conexao.itenspedido>(settingsi.Id);
                func2.descricaoproduto = descprod;
                func2.codbarrasgrade = codbarras;
                con.consqlite.Update(func2);
                
            }
            ImportarSQLiteRecebimentos();
        }
        
        /// <summary>
        /// Inserts each open account as not received, with nothing paid, and continues to
        /// ImportarCoresJson even on a "null" body.
        /// </summary>
        private async void ImportarContasReceberJson()
        {
            
            var uricontasreceber = DominioPadrao + "/gerajsoncontasreceber.php?id=" + IdVendedor;
            var resultcontasreceber = await _client.GetStringAsync(uricontasreceber);
            if (resultcontasreceber != "null")
            {
                var dadosjsoncontasreceber = JsonConvert.DeserializeObject<List<ContasReceberJson>>(resultcontasreceber);

                foreach (var contareceber in dadosjsoncontasreceber)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.contas_receber>();
                    Conexao.contas_receber n1 = new Conexao.contas_receber();
                    // Same dot-to-comma swap as the other amounts before parsing.
                    string valortransf = contareceber.Valor.ToString().Replace(".", ",");
                    n1.id_recebimento_firebird = Convert.ToInt32(contareceber.IdRecebimento);
                    n1.valor = Convert.ToDouble(valortransf);
                    n1.valor_quitado = 0;
                    // The server client id is kept in id_cliente_firebird without a lookup of the
                    // local client.
                    n1.id_cliente_firebird = Convert.ToInt32(contareceber.IdCliente);
                    n1.numero_origem = Convert.ToInt32(contareceber.NumeroOrigem);
                    n1.recebido = "NAO";
                    n1.pepinoultimacobranca = contareceber.PepinoUltimaCobranca;
                    
                    // Origem PEPINO gives tipoconta PEPINO and CHDEVOLVIDO gives CHEQUE; any other
                    // value, including null, stays OUTROS.
                    n1.tipoconta = "OUTROS";
                    if (contareceber.Origem == "PEPINO")
                    {
                        n1.tipoconta = "PEPINO";
                    }
                    if (contareceber.Origem == "CHDEVOLVIDO")
                    {
                        n1.tipoconta = "CHEQUE";
                    }
                    

                    con.consqlite.Insert(n1);
                }
                ImportarCoresJson();
            }
            else
            {
                ImportarCoresJson();
            }
        }
        private async void ImportarConfifSistemaJson()
        {
            var uriconf = DominioPadrao + "/gerajsonconfigsistema.php?id=" + IdVendedor;
            var resultconf = await _client.GetStringAsync(uriconf);
            if (resultconf != "null")
            {
                var dadosjsonconf = JsonConvert.DeserializeObject<List<ConfigSistemaJson>>(resultconf);

                foreach (var config_sistem in dadosjsonconf)
                {
                    
                    


                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.config_comissao>();
                    Conexao.config_comissao n1 = new Conexao.config_comissao();
                    n1.Tipo = "TODOS";
                    n1.IdTipo = 0;
                    try
                    {
                        // Each commission value falls back to 0 when it cannot be parsed.
                        n1.porcentagem01 = Convert.ToDouble(config_sistem.SacComissaoPorcentCli01);
                    }
                    catch
                    {
                        n1.porcentagem01 = 0;
                    }
                    try
                    {
                        n1.porcentagem02 = Convert.ToDouble(config_sistem.SacComissaoPorcentCli02);
                    }
                    catch
                    {
                        n1.porcentagem02 = 0;
                    }
                    try
                    {
                        n1.porcentagem03 = Convert.ToDouble(config_sistem.SacComissaoPorcentCli03);
                    }
                    catch
                    {
                        n1.porcentagem03 = 0;
                    }
                    try
                    {
                        n1.ValorComissao01 = Convert.ToDouble(config_sistem.SacComissaoValorCli01);
                    }
                    catch
                    {
                        n1.ValorComissao01 = 0;
                    }
                    try
                    {
                        n1.ValorComissao02 = Convert.ToDouble(config_sistem.SacComissaoValorCli02);
                    }
                    catch
                    {
                        n1.ValorComissao02 = 0;
                    }
                    try
                    {
                        n1.ValorComissao03 = Convert.ToDouble(config_sistem.SacComissaoValorCli03);
                    }
                    catch
                    {
                        n1.ValorComissao03 = 0;
                    }
                    try
                    {
                        n1.ObservacaoPadraoSac = config_sistem.ObsSacPadrao;
                    }
                    catch
                    {
                        n1.ObservacaoPadraoSac = "";
                    }
                    try
                    {
                        n1.NomeEmpresa = config_sistem.CabecalhoRecibo;
                    }
                    catch
                    {
                        n1.NomeEmpresa = "";
                    }


                    // If DiasParaRetorno fails to parse, the exception skips the Update and this
                    // catch hides it, so ChavePix is not saved either. The config_comissao insert
                    // after the block still runs.
                    try
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        var c = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                        foreach (var settings in c.ToList())
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.config_sistema>();
                            Conexao.config_sistema func2 = con.consqlite.Get<Conexao.config_sistema>(settings.Id);
                            func2.ChavePixAleatoria = config_sistem.ChavePix;
                            func2.Dias_Para_Retorno = Convert.ToInt32(config_sistem.DiasParaRetorno);
                            try
                            {
                                func2.Usa_QuantTotalCargaNova = config_sistem.UsaQuantTotalCargaNova;
                            }
                            catch
                            {
                                func2.Usa_QuantTotalCargaNova = "NAO";

                            }

                            con.consqlite.Update(func2);
                        }
                    }
                    catch
                    {

                    }



                    // The commission row is inserted after the config_sistema update, one row per
                    // element.
                    con.consqlite.Insert(n1);
                }
                ImportarClientesJson();
            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Importar Configuracoes", "OK");
            }
        }
        /// <summary>
        /// First step of the full chain. It inserts every carga from the server and calls
        /// ImportarConfifSistemaJson. If the first response is "null", it asks once more before it
        /// gives up with an alert.
        /// </summary>
        private async void ImportarCargaJson()
        {
            ProgressbarImportarDados.Progress = 0.1;
            var UrlCarga = DominioPadrao + "/gerajsoncarga.php?id=" + IdVendedor;
            var resultcarga = await _client.GetStringAsync(UrlCarga);
            if (resultcarga != "null")
            {
                
                var dadosjsoncarga = JsonConvert.DeserializeObject<List<CargaJson>>(resultcarga);


                    foreach (var carga in dadosjsoncarga)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.carga>();
                        Conexao.carga n1 = new Conexao.carga();
                        n1.Id_firebird = Convert.ToInt32(carga.IdCarga);
                        n1.Id_vendedor = Convert.ToInt32(carga.IdVendedor);
                        n1.Status = carga.Status;
                        con.consqlite.Insert(n1);
                    }
                    ImportarConfifSistemaJson();
                    return;
                
                
            }
            else
            {
                // Exactly one more request is made; a second "null" ends the chain.
                var result = await _client.GetStringAsync(UrlCarga);
                if (result != "null")
                {
                    
                    var dadosjso = JsonConvert.DeserializeObject<List<CargaJson>>(result);


                    foreach (var carga in dadosjso)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.carga>();
                        Conexao.carga n1 = new Conexao.carga();
                        n1.Id_firebird = Convert.ToInt32(carga.IdCarga);
                        n1.Id_vendedor = Convert.ToInt32(carga.IdVendedor);
                        n1.Status = carga.Status;
                        con.consqlite.Insert(n1);
                    }
                    ImportarConfifSistemaJson();
                    return;
                    
                }
                else
                {
                    await DisplayAlert("Atenção!!!", "Falha Ao Importar Carga", "OK");
                }
                    
               
            }

        }

        /// <summary>
        /// Inserts every client with cleaned text fields, the server id in idclientefirebird and
        /// the commission. It then continues to ImportarContasReceberJson even on a "null" body.
        /// </summary>
        private async void ImportarClientesJson()
        {

           
            ProgressbarImportarDados.Progress = 0.2;
            var uricliente = DominioPadrao + "/gerajsonclientes.php?id=" + IdVendedor;
            var resultcliente = await _client.GetStringAsync(uricliente);
            if (resultcliente != "null")
            {
                var dadosjsoncliente = JsonConvert.DeserializeObject<List<ClientesJson>>(resultcliente);


                foreach (var cliente in dadosjsoncliente)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    Conexao.clientes n1 = new Conexao.clientes();

                    // ID is parsed as a double with no try block, so an unparsable ID throws and
                    // stops the chain.
                    n1.idclientefirebird = Convert.ToDouble(cliente.ID);
                    n1.nome = con.TrataCaracterEspecial(cliente.Nome);
                    n1.endereco = con.TrataCaracterEspecial(cliente.Endereco);
                    n1.numero = cliente.NumeroEndereco;
                    n1.complemento = con.TrataCaracterEspecial(cliente.Complemento);
                    n1.bairro = con.TrataCaracterEspecial(cliente.Bairro);
                    n1.cidade = con.TrataCaracterEspecial(cliente.Cidade);
                    n1.uf = cliente.UF;
                    n1.cep = cliente.Cep;
                    n1.referencia = con.TrataCaracterEspecial(cliente.RefEndereco);
                    n1.cpf = cliente.CPF;
                    n1.obs = con.TrataCaracterEspecial(cliente.Observacao);
                    n1.ReferenciaComercial = con.TrataCaracterEspecial(cliente.RefComercial);
                    n1.TelefoneReferenciaComercial = cliente.TelRefComercial;
                    try
                    {
                        // An unparsable commission stores 0.
                        n1.porcent_comissao = Convert.ToDouble(cliente.SacPorcentComissao);
                    }
                    catch
                    {
                        n1.porcent_comissao = 0;
                    }

                    n1.bloqueadovenda = cliente.Bloqueado;
                    n1.Telefone = cliente.Telefone;
                    n1.celular = cliente.Celular;
                    n1.HistUltimoPedido01 = cliente.HistUltPed01;
                    n1.HistUltimoPedido02 = cliente.HistUltPed02;
                    
                    con.consqlite.Insert(n1);
                }
                ImportarContasReceberJson();
            }
            else
            {
                ImportarContasReceberJson();
                
            }




            
        }
        

        
        /// <summary>
        /// Deletes up to six old backup files once the stored IdBkpSeg is above 10. Example: after
        /// confirmarimportacao raised IdBkpSeg to 16 and wrote backup 15, the files numbered 6 to
        /// 11 are removed, and 12 to 15 remain as the newest.
        /// </summary>
        private void ApagaDadosImportantesAntigos()
        {
            int numerofinalbkpseg = 0;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var conf = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var settings in conf.ToList())
            {
                // The last config_sistema row's value is used.
                numerofinalbkpseg = settings.IdBkpSeg;
            }
            // At 10 or below nothing is deleted.
            if (numerofinalbkpseg > 10)
            {
                int numeroarquivoexcluir = 0;
                // The files deleted are numbered IdBkpSeg minus 5 to IdBkpSeg minus 10; a file
                // that does not exist is skipped.
                numeroarquivoexcluir = numerofinalbkpseg - 5;
                string nomebkpagdel = numeroarquivoexcluir.ToString() + "siswebsacbkpseguranca.db3";
                string arquivonuvemexcluir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkpagdel);
                if (File.Exists(arquivonuvemexcluir))
                {
                    File.Delete(arquivonuvemexcluir);
                }

                numeroarquivoexcluir = numerofinalbkpseg - 6;
                nomebkpagdel = numeroarquivoexcluir.ToString() + "siswebsacbkpseguranca.db3";
                arquivonuvemexcluir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkpagdel);
                if (File.Exists(arquivonuvemexcluir))
                {
                    File.Delete(arquivonuvemexcluir);
                }

                numeroarquivoexcluir = numerofinalbkpseg - 7;
                nomebkpagdel = numeroarquivoexcluir.ToString() + "siswebsacbkpseguranca.db3";
                arquivonuvemexcluir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkpagdel);
                if (File.Exists(arquivonuvemexcluir))
                {
                    File.Delete(arquivonuvemexcluir);
                }

                numeroarquivoexcluir = numerofinalbkpseg - 8;
                nomebkpagdel = numeroarquivoexcluir.ToString() + "siswebsacbkpseguranca.db3";
                arquivonuvemexcluir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkpagdel);
                if (File.Exists(arquivonuvemexcluir))
                {
                    File.Delete(arquivonuvemexcluir);
                }

                numeroarquivoexcluir = numerofinalbkpseg - 9;
                nomebkpagdel = numeroarquivoexcluir.ToString() + "siswebsacbkpseguranca.db3";
                arquivonuvemexcluir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkpagdel);
                if (File.Exists(arquivonuvemexcluir))
                {
                    File.Delete(arquivonuvemexcluir);
                }

                numeroarquivoexcluir = numerofinalbkpseg - 10;
                nomebkpagdel = numeroarquivoexcluir.ToString() + "siswebsacbkpseguranca.db3";
                arquivonuvemexcluir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkpagdel);
                if (File.Exists(arquivonuvemexcluir))
                {
                    File.Delete(arquivonuvemexcluir);
                }
            }


        }

        /// <summary>
        /// Copies data held only on the device into the bkp tables, each row stamped with today's
        /// date. It first prunes old backup files, then copies CONFIRMADO orders of origin DIGITADO
        /// with their items, clients without a server id, accounts linked to a receipt, and every
        /// recebimentomult row.
        /// </summary>
        private void SalvaDadosImportantes()
        {
            
            ApagaDadosImportantesAntigos();
            // Each table and each row uses its own SQLiteConnection on con.bancosqlite, separate
            // from con.consqlite; the using blocks close them.
            using (var db = new SQLiteConnection(con.bancosqlite, true))
            {
                db.CreateTable<Conexao.pedido>();
                // Selects the orders that ImportarSQLitePedidoNovo creates.
                var p = db.Query<Conexao.pedido>("select * from pedido where status = 'CONFIRMADO' and origem_ao_importar = 'DIGITADO'");
                
                foreach (var settingsp in p.ToList())
                {
                    using (var db2 = new SQLiteConnection(con.bancosqlite, true))
                    {
                        db2.CreateTable<Conexao.bkppedido>();
                        Conexao.bkppedido bkpp1 = new Conexao.bkppedido();
                        bkpp1.idpedidofirebird = settingsp.idpedidofirebird;
                        bkpp1.idcarga = settingsp.idcarga;
                        bkpp1.idcliente = settingsp.idcliente;
                        bkpp1.data = settingsp.data;
                        bkpp1.idvendedor = settingsp.idvendedor;
                        bkpp1.status = settingsp.status;
                        bkpp1.anosempedido = settingsp.anosempedido;
                        bkpp1.anosemcobranca = settingsp.anosemcobranca;
                        bkpp1.datafechamento = settingsp.datafechamento;
                        bkpp1.dataconferido = settingsp.dataconferido;
                        bkpp1.totaldinheiro = settingsp.totaldinheiro;
                        bkpp1.totalcheque = settingsp.totalcheque;
                        bkpp1.totalcartao = settingsp.totalcartao;
                        bkpp1.valorcomissao = settingsp.valorcomissao;
                        bkpp1.totalvenda = settingsp.totalvenda;
                        bkpp1.totaldevolucao = settingsp.totaldevolucao;
                        bkpp1.totalpepino = settingsp.totalpepino;
                        bkpp1.observacao = settingsp.observacao;
                        bkpp1.totalbrinde = settingsp.totalbrinde;
                        bkpp1.totaldeposito = settingsp.totaldeposito;
                        bkpp1.origem_ao_importar = settingsp.origem_ao_importar;
                        bkpp1.data_retorno = settingsp.data_retorno;
                        bkpp1.nuvematualizada = settingsp.nuvematualizada;
                        bkpp1.transferido = settingsp.transferido;
                        bkpp1.databkp = DateTime.Today;
                        
                        db2.Insert(bkpp1);

                        db2.Dispose();
                    }
                    using (var db3 = new SQLiteConnection(con.bancosqlite, true))
                    {
                        db3.CreateTable<Conexao.itenspedido>();
                        // Items join on idpedido = idpedidofirebird because the imports store the
                        // server order id in itenspedido.idpedido.
                        var itenspad = db3.Query<Conexao.itenspedido>("select * from itenspedido  where idpedido = " + settingsp.idpedidofirebird);
                        foreach (var settingsitens in itenspad.ToList())
                        {
                            using (var db4 = new SQLiteConnection(con.bancosqlite, true))
                            {
                                db4.CreateTable<Conexao.bkpitenspedido>();
                                Conexao.bkpitenspedido bkpitem1 = new Conexao.bkpitenspedido();
                                bkpitem1.idproduto = settingsitens.idproduto;
                                
                                bkpitem1.idpedido = settingsitens.idpedido;
                                bkpitem1.quantidade = settingsitens.quantidade;
                                bkpitem1.idgrade = settingsitens.idgrade;
                                bkpitem1.valorunit = settingsitens.valorunit;
                                bkpitem1.data = settingsitens.data;
                                bkpitem1.quantdevolvida = settingsitens.quantdevolvida;
                                bkpitem1.quantconferida = settingsitens.quantconferida;
                                bkpitem1.quantvendida = settingsitens.quantvendida;
                                bkpitem1.quantalterada = settingsitens.quantalterada;
                                bkpitem1.novoremarcacao = settingsitens.novoremarcacao;
                                bkpitem1.quantbrinde = settingsitens.quantbrinde;
                                bkpitem1.iditemfirebird = settingsitens.iditemfirebird;
                                bkpitem1.prioridadelista = settingsitens.prioridadelista;
                                bkpitem1.codbarrasgrade = settingsitens.codbarrasgrade;
                                bkpitem1.descricaoproduto = settingsitens.descricaoproduto;
                                bkpitem1.databkp = DateTime.Today;
                                db4.Insert(bkpitem1);
                                db4.Dispose();
                            }

                        }
                        db3.Dispose();
                    }


                    
                }
                db.Dispose();
            }
            using (var db = new SQLiteConnection(con.bancosqlite, true))
            {
                db.CreateTable<Conexao.clientes>();
                // Clients with idclientefirebird 0 are the ones created locally by
                // ImportarSQLitePedidoNovo.
                var c = db.Query<Conexao.clientes>("select * from clientes where idclientefirebird = 0");

                foreach (var settingsc in c.ToList())
                {
                    using (var db2 = new SQLiteConnection(con.bancosqlite, true))
                    {
                        db2.CreateTable<Conexao.bkpclientes>();
                        Conexao.bkpclientes bkpc1 = new Conexao.bkpclientes();
                        bkpc1.nome = settingsc.nome;
                        bkpc1.endereco = settingsc.endereco;
                        bkpc1.numero = settingsc.numero;
                        bkpc1.complemento = settingsc.complemento;
                        bkpc1.bairro = settingsc.bairro;
                        bkpc1.cidade = settingsc.cidade;
                        bkpc1.uf = settingsc.uf;
                        bkpc1.cep = settingsc.cep;
                        bkpc1.referencia = settingsc.referencia;
                        bkpc1.cpf = settingsc.cpf;
                        bkpc1.obs = settingsc.obs;
                        bkpc1.idclientefirebird = settingsc.idclientefirebird;
                        bkpc1.porcent_comissao = settingsc.porcent_comissao;
                        bkpc1.bloqueadovenda = settingsc.bloqueadovenda;
                        bkpc1.Telefone = settingsc.Telefone;
                        bkpc1.celular = settingsc.celular;
                        bkpc1.HistUltimoPedido01 = settingsc.HistUltimoPedido01;
                        bkpc1.HistUltimoPedido02 = settingsc.HistUltimoPedido02;
                        bkpc1.ReferenciaComercial = settingsc.ReferenciaComercial;
                        bkpc1.TelefoneReferenciaComercial = settingsc.TelefoneReferenciaComercial;
                        bkpc1.databkp = DateTime.Today;
                        db2.Insert(bkpc1);
                        db2.Dispose();
                    }

                }
                
                db.Dispose();
            }

            using (var db = new SQLiteConnection(con.bancosqlite, true))
            {
                db.CreateTable<Conexao.contas_receber>();
                // Only accounts already linked to a multi-account receipt are copied.
                var cr = db.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult > 0");

                foreach (var settingscr in cr.ToList())
                {
                    using (var db2 = new SQLiteConnection(con.bancosqlite, true))
                    {
                        db2.CreateTable<Conexao.bkpcontas_receber>();
                        Conexao.bkpcontas_receber contarec1 = new Conexao.bkpcontas_receber();
                        contarec1.id_recebimento_firebird = settingscr.id_recebimento_firebird;
                        contarec1.valor = settingscr.valor;
                        contarec1.id_cliente_firebird = settingscr.id_cliente_firebird;
                        contarec1.data_recebido = settingscr.data_recebido;
                        contarec1.valor_quitado = settingscr.valor_quitado;
                        contarec1.numero_origem = settingscr.numero_origem;
                        contarec1.recebido = settingscr.recebido;
                        contarec1.selecionado = settingscr.selecionado;
                        contarec1.id_recebimento_mult = settingscr.id_recebimento_mult;
                        contarec1.tipoconta = settingscr.tipoconta;
                        contarec1.pepinoultimacobranca = settingscr.pepinoultimacobranca;
                        contarec1.databkp = DateTime.Today;

                        db2.Insert(contarec1);
                        db2.Dispose();
                    }

                }

                db.Dispose();
            }
            using (var db = new SQLiteConnection(con.bancosqlite, true))
            {
                db.CreateTable<Conexao.recebimentomult>();
                // Every recebimentomult row is copied, whatever its status.
                var rm = db.Query<Conexao.recebimentomult>("select * from recebimentomult");

                foreach (var settingsrm in rm.ToList())
                {
                    using (var db2 = new SQLiteConnection(con.bancosqlite, true))
                    {
                        db2.CreateTable<Conexao.bkprecebimentomult>();
                        Conexao.bkprecebimentomult bkprm1 = new Conexao.bkprecebimentomult();
                        bkprm1.idrecebimentomult = settingsrm.idrecebimentomult;
                        bkprm1.idcliente = settingsrm.idcliente;
                        bkprm1.status = settingsrm.status;
                        bkprm1.data_recebido = settingsrm.data_recebido;
                        bkprm1.valordinheiro = settingsrm.valordinheiro;
                        bkprm1.valorcheque = settingsrm.valorcheque;
                        bkprm1.valorcartao = settingsrm.valorcartao;
                        bkprm1.valordeposito = settingsrm.valordeposito;
                        bkprm1.valorvale = settingsrm.valorvale;
                        bkprm1.idpedidoquitadojunto = settingsrm.idpedidoquitadojunto;
                        bkprm1.data_recebido = settingsrm.data_recebido;
                        bkprm1.databkp = DateTime.Today;

                        db2.Insert(bkprm1);
                        db2.Dispose();
                    }

                }

                db.Dispose();
            }

        }
        /// <summary>
        /// Empties the local data tables before the full import, after pruning old backup files.
        /// The steps of Importar then refill them.
        /// </summary>
        private void apagardados()
        {

            ApagaDadosImportantesAntigos();
            
            // config_sistema is not in the list, so id_vendedor, DominioNuvem and IdBkpSeg survive
            // the wipe for the rest of the chain.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // Query runs the DELETE and returns an empty list that is discarded. CreateTable runs
            // first so the DELETE cannot fail on a missing table.
            var pedido = con.consqlite.Query<Conexao.pedido>("delete from pedido");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var itenspedido = con.consqlite.Query<Conexao.itenspedido>("delete from itenspedido");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            var clientes = con.consqlite.Query<Conexao.clientes>("delete from clientes");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.praca>();
            var praca = con.consqlite.Query<Conexao.praca>("delete from praca");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.produto>();
            var produto = con.consqlite.Query<Conexao.produto>("delete from produto");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.gradeproduto>();
            var gradeproduto = con.consqlite.Query<Conexao.gradeproduto>("delete from gradeproduto");

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cores>();
            var cores = con.consqlite.Query<Conexao.cores>("delete from cores");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.kit_personalizados>();
            var kit_personalizados = con.consqlite.Query<Conexao.kit_personalizados>("delete from kit_personalizados");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
            var itens_kit_personalizado = con.consqlite.Query<Conexao.itens_kit_personalizado>("delete from itens_kit_personalizado");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.carga>();
            var carga = con.consqlite.Query<Conexao.carga>("delete from carga");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itens_carga>();
            var itens_carga = con.consqlite.Query<Conexao.itens_carga>("delete from itens_carga");

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.controle>();
            var controle = con.consqlite.Query<Conexao.controle>("delete from controle");

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            var contas_receber = con.consqlite.Query<Conexao.contas_receber>("delete from contas_receber");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();
            var dinheiro = con.consqlite.Query<Conexao.dinheiro>("delete from dinheiro");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();
            var cheque = con.consqlite.Query<Conexao.cheque>("delete from cheque");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();
            var cartaobancario = con.consqlite.Query<Conexao.cartaobancario>("delete from cartaobancario");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();
            var depositobancario = con.consqlite.Query<Conexao.depositobancario>("delete from depositobancario");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            var contas_receberquit = con.consqlite.Query<Conexao.contas_receber>("delete from contas_receber");


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_comissao>();
            var Tconfig_comissao = con.consqlite.Query<Conexao.config_comissao>("delete from config_comissao");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenslancadosleitorcodbarras>();
            var Titenslancadosleitorcodbarras = con.consqlite.Query<Conexao.itenslancadosleitorcodbarras>("delete from itenslancadosleitorcodbarras");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
            var Tpedidosnaoatualizadosnuvem = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("delete from pedidosnaoatualizadosnuvem");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidonovoautomatico>();
            var Tpedidonovoautomatico = con.consqlite.Query<Conexao.pedidonovoautomatico>("delete from pedidonovoautomatico");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
            var Tstatuspedidosnuvem = con.consqlite.Query<Conexao.statuspedidosnuvem>("delete from statuspedidosnuvem");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.recebimentomult>();
            var Trecebimentomult = con.consqlite.Query<Conexao.recebimentomult>("delete from recebimentomult");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientesalterados>();
            var Tclientesalterados = con.consqlite.Query<Conexao.clientesalterados>("delete from clientesalterados");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.Detalhepgtovendedor>();
            var TTetalhepgtovendedor = con.consqlite.Query<Conexao.Detalhepgtovendedor>("delete from Detalhepgtovendedor");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.DespesasViagem>();
            var TDespesasViagem = con.consqlite.Query<Conexao.DespesasViagem>("delete from DespesasViagem");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.HistKitUtilizados>();
            var THistKitUtilizados = con.consqlite.Query<Conexao.HistKitUtilizados>("delete from HistKitUtilizados");
        }
    }
}
