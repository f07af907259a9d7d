/*
 * Copies one seller's route data from a Firebird server into the device's local SQLite store,
 * replacing what was there. The constructor picks the Firebird connection string from the stored
 * system config. The button handler waits 15 seconds, then runs importar on the main thread.
 * importar clears the local tables, resolves the seller name and the route's CONFIRMADO and
 * DIGITADO load IDs, and hands both IDs to importarcarga, which calls the other import methods in
 * an order later steps depend on. Most import methods open their own Firebird connection, read
 * rows and insert one SQLite row per result row through the shared Conexao instance, and the
 * process ends once the user confirms the closing alert.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using FirebirdSql.Data.FirebirdClient;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportaCargas : ContentPage
    {
        /// <summary>
        /// Shared by every method: consqlite is the local SQLite connection reopened before each
        /// use, and caminhobancofb, set in the constructor, is the connection string for every
        /// FbConnection opened here.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// Firebird ID_CARGA of the route's CONFIRMADO load, kept as a string; importar resets it
        /// to "0" and overwrites it only when the query finds a row.
        /// </summary>
        string codcargacobranca;
        /// <summary>
        /// Firebird ID_CARGA of the route's DIGITADO load, with the same "0" default as
        /// codcargacobranca.
        /// </summary>
        string codcarganova;
        /// <summary>
        /// Local SQLite Id of the client for the order being imported, as a string, filled by the
        /// client lookups in ImportarPedidoPepino and importarpedidos.
        /// </summary>
        string idclientenosqlite;
        /// <summary>
        /// Route ID received by the constructor; both load queries in importar filter ID_PRACA by
        /// it.
        /// </summary>
        string idpracapequisar;

        /// <summary>
        /// Takes the route ID to import, then resolves which Firebird database the import will read
        /// from.
        /// </summary>
        public ImportaCargas(string idpraca)
        {
            InitializeComponent();
            // Keeps the device display on while the page is up, because the import runs on the UI
            // thread for a long time after a 15 second wait.
            DeviceDisplay.KeepScreenOn = true;
            idpracapequisar = idpraca;
            con.AbrirConSqLite();
            // CreateTable runs before the query so a fresh install without a config_sistema table
            // returns an empty list instead of failing.
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var listasitemapersonalizado = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList();
            // Default connection string, kept when config_sistema has no rows, since the loop
            // below is then skipped.
            con.caminhobancofb = "database=192.168.0.107:C:\\Valleza\\Bancos\\BANCO.FDB; user=SYSDBA; password=masterkey; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
            foreach (var i in listasitemapersonalizado)
            {
                // A stored path of three characters or fewer counts as not set, so the default
                // string is used; with several config rows the last row read decides the final
                // value.
                if (i.caminhobancoexterno.Length > 3)
                {
                    // Only the database part comes from the stored path; the other connection
                    // settings stay fixed, and pooling is off, so each FbConnection below opens a
                    // fresh server connection.
                    con.caminhobancofb = "database =" + i.caminhobancoexterno + "; user=SYSDBA; password=masterkey; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
                }
                else
                {
                    con.caminhobancofb = "database=192.168.0.107:C:\\Valleza\\Bancos\\BANCO.FDB; user=SYSDBA; password=masterkey; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
                }
            }
        }
        /// <summary>
        /// Runs the whole import: clear local data, read the seller ID from config, store the
        /// seller name, find the two load IDs for this route, import them, then end the app. It is
        /// async void, so a thrown exception is not returned to confirmarimportacao.
        /// </summary>
        private async void importar()
        {
            // apagardados has no await until its final PopAsync, so all the table deletes finish
            // before this call returns and the inserts below start on empty tables.
            apagardados();
            // Starting from "0" means a route without a matching load passes "0" to importarcarga,
            // which then queries ID_CARGA = 0.
            codcargacobranca = "0";
            codcarganova = "0";
            var codvendedor = "0";
            var idconfigsistema = "0";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // If there are several config rows the last one supplies the seller and config Id;
            // with none, both stay "0".
            foreach (var item in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
            {
                codvendedor = item.id_vendedor.ToString();
                idconfigsistema = item.Id.ToString();
            }
            // aspas wraps the fixed status literals that are written into the SQL text; the seller
            // and route values go in as parameters.
            string aspas = "'";
            string cnn = "select ID_VENDEDOR, NOME from VENDEDOR where ID_VENDEDOR = @idvendedor";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            // Every Firebird command in this file is bound to a transaction begun on its own
            // connection, and the rows are read inside it.
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idvendedor", codvendedor);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    // Despite its name, cpf receives column 1 of the query, the seller's NOME. It
                    // becomes "Vazio" only if reading the column throws, because ToString on a DB
                    // null gives an empty string.
                    string cpf;
                    try
                    {
                        cpf = result[1].ToString();
                    }
                    catch
                    {
                        cpf = "Vazio";
                    }
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.config_sistema>();
                    // Get looks up the config row by the Id read above and writes the seller name
                    // into it, so the name survives the cleanup: config_sistema is not among the
                    // tables apagardados empties.
                    var insert = con.consqlite.Get<Conexao.config_sistema>(idconfigsistema);
                    insert.nomevendedor = cpf;
                    con.consqlite.Update(insert);
                }
            }
            con1.Close();
            // Finds the seller's CONFIRMADO load on this route. If several rows match, the loop
            // keeps the last ID read, for example 41 then 57 leaves codcargacobranca = "57".
            string cnn2 = "select ID_CARGA, ID_PRACA, ID_VENDEDOR from SAC_CARGA where ID_VENDEDOR = @idvendedor AND STATUS = " + aspas + "CONFIRMADO" + aspas + " AND ID_PRACA = @idpraca";
            FbConnection con2 = new FbConnection(con.caminhobancofb);
            con2.Open();
            FbTransaction transaction2 = con2.BeginTransaction();
            FbCommand fb2 = new FbCommand(cnn2, con2, transaction2);
            fb2.Parameters.AddWithValue("@idvendedor", codvendedor);
            fb2.Parameters.AddWithValue("@idpraca", idpracapequisar);
            FbDataReader result2 = fb2.ExecuteReader();
            if (result2.HasRows)
            {
                while (result2.Read())
                {
                    codcargacobranca = result2[0].ToString();
                }
            }
            con2.Close();
            // Same lookup for the DIGITADO load, again keeping the last ID when several match.
            string cnn3 = "select ID_CARGA, ID_PRACA, ID_VENDEDOR from SAC_CARGA where ID_VENDEDOR = @idvendedor AND STATUS = " + aspas + "DIGITADO" + aspas + " AND ID_PRACA = @idpraca";
            FbConnection con3 = new FbConnection(con.caminhobancofb);
            con3.Open();
            FbTransaction transaction3 = con3.BeginTransaction();
            FbCommand fb3 = new FbCommand(cnn3, con3, transaction3);
            fb3.Parameters.AddWithValue("@idvendedor", codvendedor);
            fb3.Parameters.AddWithValue("@idpraca", idpracapequisar);
            FbDataReader result3 = fb3.ExecuteReader();
            if (result3.HasRows)
            {
                while (result3.Read())
                {
                    codcarganova = result3[0].ToString();
                }
            }
            con3.Close();
            // Order matters here: importarcarga loads clients, products and sizes before orders,
            // because the order and order-item imports look those rows up in SQLite.
            importarcarga(codcargacobranca, codcarganova);
            // The alert is awaited, so the process ends only after the user taps OK. The next
            // launch reads the freshly imported tables.
            await DisplayAlert("Atenção!!!", "O Aplicativo Será Fechado Para Atualizar Os Dados Favor Reabrir", "OK");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        /// <summary>
        /// Button handler: shows the spinner and schedules a single import 15 seconds later.
        /// Returning false from the timer callback stops it from repeating.
        /// </summary>
        private void confirmarimportacao(object sender, EventArgs args)
        {
            gif_aguarde.IsRunning = true;
            Device.StartTimer(TimeSpan.FromSeconds(15), () =>
            {
                // importar shows an alert and changes navigation, so it is marshalled onto the
                // main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    importar();
                });
                return false;
            });
        }
        /// <summary>
        /// Inserts one local clientes row per Firebird client whose ID_PRACA_SAC equals the route.
        /// Text columns that are null in Firebird become empty strings, because ToString on DBNull
        /// returns "".
        /// </summary>
        private void importarclientes(string idpraca)
        {
            string cnn = "select c.ID_CLIENTE, c.NOME, c.ENDERECO, c.NUMERO_ENDERECO, " +
            "c.COMPLEMENTO_ENDERECO, c.BAIRRO, c.CIDADE, c.UF, c.CEP, c.REFERENCIA_ENDERECO, " +
            "c.CPF, c.OBSERVACAO, c.SAC_PORCENTAGEM_COMISSAO, c.BLOQUEADO, c.TELEFONE, c.CELULAR" +
            " from CLIENTESB as c where c.ID_PRACA_SAC = @idpraca";
            // Receives the route ID read from the confirmed load row, not the page's
            // idpracapequisar, although for a load found by importar the two normally match.
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idpraca", idpraca);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    // idclientefirebird is stored as a double, and later lookups match it by
                    // passing the Firebird ID as a string parameter.
                    Conexao.clientes addcliente = new Conexao.clientes()
                    {
                        idclientefirebird = Convert.ToDouble(result[0]),
                        nome = (result[1].ToString()),
                        endereco = (result[2].ToString()),
                        numero = (result[3].ToString()),
                        complemento = (result[4].ToString()),
                        bairro = (result[5].ToString()),
                        cidade = (result[6].ToString()),
                        uf = (result[7].ToString()),
                        cep = (result[8].ToString()),
                        referencia = (result[9].ToString()),
                        cpf = (result[10].ToString()),
                        obs = (result[11].ToString())
                    };
                    try
                    {
                        addcliente.porcent_comissao = Convert.ToDouble(result[12]);
                    }
                    catch
                    {
                        addcliente.porcent_comissao = 0;
                    }
                    addcliente.bloqueadovenda = (result[13].ToString());
                    addcliente.Telefone = (result[14].ToString());
                    addcliente.celular = (result[15].ToString());
                    con.consqlite.Insert(addcliente);
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Imports each product used by either load. GROUP BY returns every ID_PRODUTO once, so a
        /// product found in both loads, or on several item rows, gets a single local produto row.
        /// Callers pass the DIGITADO ID first and the CONFIRMADO ID second.
        /// </summary>
        private void importarproduto(string idcarganova, string idcargacobranca)
        {
            string cnn = "select ID_PRODUTO from SAC_ITENSCARGA where ID_CARGA = @idcargacobranca OR ID_CARGA = @idcarganova GROUP BY ID_PRODUTO";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idcargacobranca", idcargacobranca);
            fb.Parameters.AddWithValue("@idcarganova", idcarganova);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    // Runs one extra query per distinct product on a second connection while the
                    // outer reader is still open on the first.
                    string cnn2 = "select p.ID_PRODUTO, p.DESCRICAO, p.PRECO, p.UNIDADE, p.REF_PRODUTO from PRODUTOS p where p.ID_PRODUTO = @idproduto";
                    FbConnection con2 = new FbConnection(con.caminhobancofb);
                    con2.Open();
                    FbTransaction transaction2 = con2.BeginTransaction();
                    FbCommand fb2 = new FbCommand(cnn2, con2, transaction2);
                    fb2.Parameters.AddWithValue("@idproduto", result[0]);
                    FbDataReader result2 = fb2.ExecuteReader();
                    if (result2.HasRows)
                    {
                        while (result2.Read())
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.produto>();
                            // idprodutofirebird keeps the server ID; importaritenspedidos later
                            // reads descricao by this value.
                            Conexao.produto addproduto = new Conexao.produto()
                            {
                                idprodutofirebird = Convert.ToInt32(result2[0]),
                                descricao = (result2[1].ToString()),
                                preco = Convert.ToDouble(result2[2]),
                                unidade = (result2[3].ToString())
                            };
                            // refproduto is left at its default if reading column 4 throws; an
                            // empty string is stored when the column is null.
                            try
                            {
                                addproduto.refproduto = (result2[4].ToString());
                            }
                            catch { }
                            con.consqlite.Insert(addproduto);
                        }
                    }
                    con2.Close();
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Same two-step pattern as importarproduto, for size/colour grid rows: distinct ID_GRADE
        /// values from both loads, then one detail query each. The stored codbarras is read later
        /// by importaritenspedidos through idgradefirebird.
        /// </summary>
        private void importargrade(string idcarganova, string idcargacobranca)
        {
            string cnn = "select ID_GRADE from SAC_ITENSCARGA where ID_CARGA = @idcargacobranca OR ID_CARGA = @idcarganova GROUP BY ID_GRADE";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idcargacobranca", idcargacobranca);
            fb.Parameters.AddWithValue("@idcarganova", idcarganova);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    string cnn2 = "SELECT g.ID_GRADE, g.ID_PRODUTO, g.TAMANHO_PROD, g.ID_COR, g.COD_BARRAS from GRADE_TAMANHOS_PRODUTOS g " +
                    "where g.ID_GRADE = @idgrade";
                    FbConnection con2 = new FbConnection(con.caminhobancofb);
                    con2.Open();
                    FbTransaction transaction2 = con2.BeginTransaction();
                    FbCommand fb2 = new FbCommand(cnn2, con2, transaction2);
                    fb2.Parameters.AddWithValue("@idgrade", result[0]);
                    FbDataReader result2 = fb2.ExecuteReader();
                    if (result2.HasRows)
                    {
                        while (result2.Read())
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.gradeproduto>();
                            // idcor keeps the Firebird colour ID, which matches the idcorfirebird
                            // values importarcores stores.
                            Conexao.gradeproduto addgrade = new Conexao.gradeproduto()
                            {
                                idprodutofirebird = Convert.ToInt32(result2[1]),
                                tamanhoprod = (result2[2].ToString()),
                                idcor = Convert.ToInt32(result2[3]),
                                codbarras = (result2[4].ToString()),
                                idgradefirebird = Convert.ToInt32(result2[0])
                            };
                            con.consqlite.Insert(addgrade);
                        }
                    }
                    con2.Close();
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Stores the two loads locally and starts the dependent imports. Clients, products, sizes,
        /// route, colours, orders and pepinos are imported only inside the CONFIRMADO branch, so
        /// when no confirmed load is found only the DIGITADO part below runs.
        /// </summary>
        private void importarcarga(string idcargaconferi, string idcarganovo)
        {
            // An empty ID is turned into "0" so the query gets a numeric value.
            if (idcargaconferi == "")
            { idcargaconferi = "0"; }
            if (idcarganovo == "")
            { idcarganovo = "0"; }
            string cnn = "select ID_CARGA, ID_PRACA, ID_VENDEDOR from SAC_CARGA where ID_CARGA = @idcarga";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idcarga", idcargaconferi);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.carga>();
                    Conexao.carga addcarga = new Conexao.carga();
                    // The confirmed load keeps its Firebird ID and seller; Status is written as a
                    // literal rather than read from the server.
                    addcarga.Id_firebird = Convert.ToInt32(result[0]);
                    addcarga.Id_vendedor = Convert.ToInt32(result[2]);
                    addcarga.Status = ("CONFIRMADO");
                    con.consqlite.Insert(addcarga);
                    // Call order inside this branch: importarclientes must run before
                    // importarpedidos and importarpepinos, which map the Firebird client to its
                    // local Id. importarproduto and importargrade must run before the order items,
                    // which copy description and barcode from those tables.
                    importarconfigcomissao();
                    importarclientes(result[1].ToString());
                    importarproduto(idcarganovo, idcargaconferi);
                    importargrade(idcarganovo, idcargaconferi);
                    importarpraca(result[1].ToString());
                    importarcores();
                    importarpedidos(idcargaconferi);
                    // The route ID from the load row also selects the open receivables (pepinos)
                    // of the route's clients.
                    importarpepinos(result[1].ToString());
                }
            }
            con1.Close();
            // Second step: the DIGITADO load is recorded with its items and kits, whether or not a
            // confirmed load existed.
            string cnn2 = "select ID_CARGA, ID_PRACA from SAC_CARGA where ID_CARGA = @idcarga";
            FbConnection con2 = new FbConnection(con.caminhobancofb);
            con2.Open();
            FbTransaction transaction2 = con2.BeginTransaction();
            FbCommand fb2 = new FbCommand(cnn2, con2, transaction2);
            fb2.Parameters.AddWithValue("@idcarga", idcarganovo);
            FbDataReader result2 = fb2.ExecuteReader();
            if (result2.HasRows)
            {
                while (result2.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.carga>();
                    Conexao.carga addcargas = new Conexao.carga();
                    addcargas.Id_firebird = Convert.ToInt32(result2[0]);
                    addcargas.Status = ("DIGITADO");
                    con.consqlite.Insert(addcargas);
                    // ImportaItensCarga runs before the kits because importaritenskitpersonalizado
                    // prices kit items from the itens_carga rows stored here.
                    ImportaItensCarga(idcarganovo);
                    try
                    {
                        // Any exception from the kit import is swallowed, so the rest of the
                        // import and the closing alert still happen.
                        importarkitspersonalizados(idcarganovo);
                    }
                    catch { }
                }
            }
            con2.Close();
        }
        private void importarconfigcomissao()
        {
            string cnn = "select ID_CONFIG, SAC_COMICAO_PORCENT_CLI01, SAC_COMICAO_PORCENT_CLI02, SAC_COMICAO_PORCENT_CLI03, " +
            "SAC_COMICAO_VALOR_CLI01, SAC_COMICAO_VALOR_CLI02, SAC_COMICAO_VALOR_CLI03, OBS_SACOLEIROPADRAO, CABECALHO_RECIBO from CONFIGURACOES_SISTEMA where ID_CONFIG = 1";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.config_comissao>();
                    Conexao.config_comissao addconfcom = new Conexao.config_comissao();
                    addconfcom.Tipo = "TODOS";
                    addconfcom.IdTipo = 0;
                    try
                    {
                        addconfcom.porcentagem01 = Convert.ToDouble(result[1]);
                    }
                    catch { addconfcom.porcentagem01 = 0; }
                    try
                    {
                        addconfcom.porcentagem02 = Convert.ToDouble(result[2]);
                    }
                    catch { addconfcom.porcentagem02 = 0; }
                    try
                    {
                        addconfcom.porcentagem03 = Convert.ToDouble(result[3]);
                    }
                    catch { addconfcom.porcentagem03 = 0; }
                    try
                    {
                        addconfcom.ValorComissao01 = Convert.ToDouble(result[4]);
                    }
                    catch { addconfcom.ValorComissao01 = 0; }
                    try
                    {
                        addconfcom.ValorComissao02 = Convert.ToDouble(result[5]);
                    }
                    catch { addconfcom.ValorComissao02 = 0; }
                    try
                    {
                        addconfcom.ValorComissao03 = Convert.ToDouble(result[6]);
                    }
                    catch { addconfcom.ValorComissao03 = 0; }
                    // The two text columns rarely reach the catch: a null value already yields ""
                    // from ToString.
                    try
                    {
                        addconfcom.ObservacaoPadraoSac = result[7].ToString();
                    }
                    catch { addconfcom.ObservacaoPadraoSac = ""; }
                    try
                    {
                        addconfcom.NomeEmpresa = result[8].ToString();
                    }
                    catch { addconfcom.NomeEmpresa = ""; }
                    con.consqlite.Insert(addconfcom);
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Imports the route's open receivables (pepinos): CONTAS_RECEBER rows whose client is on
        /// the route and whose DESTINO is 'VAZIO'. Each one is stored as unpaid, and the order it
        /// came from is imported after it.
        /// </summary>
        private void importarpepinos(string idpraca)
        {
            string aspas = "'";
            string cnn = "SELECT r.ID_RECEBIMENTO, r.VALOR, r.ID_CLIENTE, r.NUMERO_ORIGEM from CONTAS_RECEBER as r join CLIENTESB as c on r.ID_CLIENTE = c.ID_CLIENTE where c.ID_PRACA_SAC = @idpraca and r.DESTINO = " + aspas + "VAZIO" + aspas;
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idpraca", idpraca);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.contas_receber>();
                    Conexao.contas_receber addcontasreceber = new Conexao.contas_receber();
                    addcontasreceber.id_recebimento_firebird = Convert.ToInt32(result[0]);
                    addcontasreceber.valor = Convert.ToDouble(result[1]);
                    // Every imported receivable starts with valor_quitado 0 and recebido "NAO",
                    // whatever was paid on the server.
                    addcontasreceber.valor_quitado = 0;
                    addcontasreceber.id_cliente_firebird = Convert.ToInt32(result[2]);
                    addcontasreceber.numero_origem = Convert.ToInt32(result[3]);
                    addcontasreceber.recebido = "NAO";
                    con.consqlite.Insert(addcontasreceber);
                    // NUMERO_ORIGEM is used as the ID_PEDIDO of the source order. No check is made
                    // against orders importarpedidos already stored, so an order reached both ways
                    // gets one local row per path.
                    ImportarPedidoPepino(result[3].ToString());
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Imports one order referenced by a receivable. The mapping matches importarpedidos,
        /// except status and origem_ao_importar are forced to "PEPINO" instead of copied from
        /// STATUS.
        /// </summary>
        private void ImportarPedidoPepino(string idpedidopepino)
        {
            string cnn = "SELECT ID_PEDIDO, ID_CARGA, ID_CLIENTE, DATA, ID_VENDEDOR, STATUS, ANO_SEM_PEDIDO, ANO_SEM_COBRANCA, DATA_CONFERIDO, TOTAL_VENDA, TOTAL_DEVOLUCAO, TOTAL_PEPINO, TOTAL_BRINDE, OBSERVACAO from SAC_PEDIDO where ID_PEDIDO = @idpedido";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idpedido", idpedidopepino);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    // The local client Id is kept in a field, not a local variable. It is cleared
                    // first, so if the client is missing from SQLite, Convert.ToInt32 of a null
                    // string gives 0.
                    idclientenosqlite = null;
                    // With several local clients sharing the Firebird ID, the last row returned
                    // supplies the Id.
                    var listaclientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where idclientefirebird = ?", result[2].ToString()).ToList();
                    foreach (var i in listaclientes)
                    {
                        idclientenosqlite = i.Id.ToString();
                    }
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    // idcarga keeps the Firebird load ID while idcliente holds the local SQLite
                    // client Id, so the two fields use different key spaces.
                    Conexao.pedido addpedido = new Conexao.pedido()
                    {
                        idpedidofirebird = Convert.ToInt32(result[0]),
                        idcarga = Convert.ToInt32(result[1]),
                        idcliente = Convert.ToInt32(idclientenosqlite),
                        data = Convert.ToDateTime(result[3]),
                        idvendedor = Convert.ToInt32(result[4]),
                        status = "PEPINO",
                        anosempedido = result[6].ToString(),
                        anosemcobranca = result[7].ToString(),
                        origem_ao_importar = "PEPINO"
                    };
                    // The optional columns are each set in their own try, so a null DATA_CONFERIDO
                    // or total leaves only that field at its default.
                    try
                    {
                        addpedido.dataconferido = Convert.ToDateTime(result[8]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totalvenda = Convert.ToDouble(result[9]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totaldevolucao = Convert.ToDouble(result[10]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totalpepino = Convert.ToDouble(result[11]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totalbrinde = Convert.ToDouble(result[12]);
                    }
                    catch { }
                    try
                    {
                        addpedido.observacao = result[13].ToString();
                    }
                    catch { }
                    con.consqlite.Insert(addpedido);
                    // The order's items are imported right after the order row is inserted, using
                    // the Firebird order ID.
                    importaritenspedidos(result[0].ToString());
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Copies every item row of one load into itens_carga. Product and grade are kept as
        /// Firebird IDs, which is what importaritenskitpersonalizado matches against.
        /// </summary>
        private void ImportaItensCarga(string idCarga)
        {
            string cnn = "SELECT ID_ITENS, ID_PRODUTO, QUANT_NA_CARGA, ID_GRADE, VALOR_UNIT, ID_CARGA from SAC_ITENSCARGA where ID_CARGA = @idcarga";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idcarga", idCarga);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itens_carga>();
                    // Any null among these six columns makes a Convert throw, and nothing in this
                    // method catches it, so the exception reaches importarcarga's caller chain.
                    Conexao.itens_carga additenscarga = new Conexao.itens_carga()
                    {
                        Id_firebird = Convert.ToInt32(result[0]),
                        Id_produto = Convert.ToInt32(result[1]),
                        quant_na_Carga = Convert.ToDouble(result[2]),
                        Id_grade = Convert.ToInt32(result[3]),
                        valor_unit = Convert.ToDouble(result[4]),
                        id_carga_firebird = Convert.ToInt32(result[5])
                    };
                    con.consqlite.Insert(additenscarga);
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Builds the kits for a load: first the default kit from the load's own items, then every
        /// customised kit stored for the load, each followed by its items. A failure in the default
        /// kit is swallowed so the customised kits still get imported.
        /// </summary>
        private void importarkitspersonalizados(string idcarga)
        {
            try
            {
                importakitpradao(idcarga);
            }
            catch { }
            string cnn = "SELECT ID_KIT, ID_CLIENTE, VINCULAR_CLIENTE, IDENTIFICACAO_KIT, ID_CARGA from SAC_KIT_PERSONALIZADOS where ID_CARGA = @idcarga";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idcarga", idcarga);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.kit_personalizados>();
                    Conexao.kit_personalizados addkit = new Conexao.kit_personalizados()
                    {
                        Id_kit_firebird = Convert.ToInt32(result[0]),
                        vincular_cliente = result[2].ToString(),
                        identificacao_kit = (result[3].ToString()),
                        Id_carga = Convert.ToInt32(result[4])
                    };
                    // A kit without a client keeps Id_cliente at its default when the null value
                    // makes the conversion throw.
                    try
                    {
                        addkit.Id_cliente = Convert.ToInt32(result[1]);
                    }
                    catch { }
                    con.consqlite.Insert(addkit);
                    // Items are fetched per kit by its Firebird ID_KIT, which the item rows keep
                    // in Id_kit_firebird.
                    importaritenskitpersonalizado(result[0].ToString());
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Inserts a synthetic default kit that does not come from Firebird: Id_kit_firebird 0,
        /// identificacao_kit "PADRAO", no client. Its items are then stored under kit ID 0. A
        /// non-numeric codcarga makes Convert.ToInt32 throw before anything is inserted.
        /// </summary>
        private void importakitpradao(string codcarga)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.kit_personalizados>();
            Conexao.kit_personalizados addkit = new Conexao.kit_personalizados();
            addkit.Id_kit_firebird = 0;
            addkit.vincular_cliente = "NAO";
            addkit.identificacao_kit = "PADRAO";
            addkit.Id_carga = Convert.ToInt32(codcarga);
            addkit.Id_cliente = 0;
            con.consqlite.Insert(addkit);
            importaritenskitpadrao(codcarga);
        }
        /// <summary>
        /// Fills the default kit from SAC_ITENSCARGA. Unlike customised kit items, the unit price
        /// comes straight from VALOR_UNIT on the load item.
        /// </summary>
        private void importaritenskitpadrao(string coddacarga)
        {
            string cnn = "SELECT ID_ITENS, ID_PRODUTO, ID_GRADE, VALOR_UNIT, QUANT_POR_KIT, ID_CARGA from SAC_ITENSCARGA where ID_CARGA = @idcarga";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idcarga", coddacarga);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    // Only load items with a positive QUANT_POR_KIT go into the default kit. A
                    // null value is skipped like zero.
                    if (result[4] != DBNull.Value && Convert.ToDouble(result[4]) > 0)
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                        Conexao.itens_kit_personalizado additenskit = new Conexao.itens_kit_personalizado()
                        {
                            Id_item_firebird = Convert.ToInt32(result[0]),
                            Id_kit_firebird = 0,
                            Id_produto = Convert.ToInt32(result[1]),
                            quant_por_kit = Convert.ToDouble(result[4]),
                            Id_grade = Convert.ToInt32(result[2]),
                            valor_unit = Convert.ToDouble(result[3])
                        };
                        con.consqlite.Insert(additenskit);
                    }
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Imports the items of one customised kit. The server row has no price, so valor_unit is
        /// taken from the local itens_carga row with the same product and grade; that is why
        /// ImportaItensCarga must run first.
        /// </summary>
        private void importaritenskitpersonalizado(string idkit)
        {
            string cnn = "SELECT ID_ITENS, ID_KIT, ID_PRODUTO, QUANT_POR_KIT, ID_GRADE from SAC_ITENS_KIT_PERSONALIZADO where ID_KIT = @idkit";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idkit", idkit);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    // Starts at 0 so an item with no matching load item is stored with price 0.
                    double valorunit = 0;
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itens_carga>();
                    // If several load items match, the last row returned wins: for product 12 and
                    // grade 30 priced 10.0 and then 12.5, valorunit ends as 12.5.
                    var listaitenscarga = con.consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ?", result[2].ToString(), result[4].ToString()).ToList();
                    foreach (var i in listaitenscarga)
                    {
                        valorunit = (i.valor_unit);
                    }
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                    Conexao.itens_kit_personalizado additenskit = new Conexao.itens_kit_personalizado()
                    {
                        Id_item_firebird = Convert.ToInt32(result[0]),
                        Id_kit_firebird = Convert.ToInt32(result[1]),
                        Id_produto = Convert.ToInt32(result[2]),
                        quant_por_kit = Convert.ToDouble(result[3]),
                        Id_grade = Convert.ToInt32(result[4]),
                        valor_unit = valorunit
                    };
                    con.consqlite.Insert(additenskit);
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Copies the whole colour table, not filtered by route or load, storing only the ID and
        /// name.
        /// </summary>
        private void importarcores()
        {
            string cnn = "SELECT o.ID_COR, o.NOME_COR, o.DATA_CADASTRO, o.UTILIZAR FROM CORES o";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.cores>();
                    Conexao.cores addcores = new Conexao.cores()
                    {
                        idcorfirebird = Convert.ToInt32(result[0]),
                        nomecor = (result[1].ToString())
                    };
                    con.consqlite.Insert(addcores);
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Stores the route row. ID, date, name, seller and status are required: a null there
        /// throws out of the method. The messages, price percentage and the three commission
        /// percentage/value pairs each fall back to their defaults independently.
        /// </summary>
        private void importarpraca(string idpraca)
        {
            string cnn = "SELECT p.ID_PRACA, p.DATA, p.NOME, p.ID_VENDEDOR, p.STATUS, " +
           "p.OBSERVACAO, p.MSG_IMP_01, p.MSG_IMP_02, p.MSG_IMP_03, p.PORCENTAGEM_PRECO, " +
           "p.PORCENTAGEM_COMISSAO_CLIENTE, p.PORCENTAGEM_COMISSAO_CLIENTE02, p.PORCENTAGEM_COMISSAO_CLIENTE03, " +
           "p.VALOR_PARA_COMISSAO, p.VALOR_PARA_COMISSAO02, p.VALOR_PARA_COMISSAO03 FROM SAC_PRACA p where p.ID_PRACA = @idpraca";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idpraca", idpraca);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.praca>();
                    Conexao.praca addpracafirebird = new Conexao.praca()
                    {
                        idpracafirebird = Convert.ToInt32(result[0]),
                        data = Convert.ToDateTime(result[1]),
                        nome = (result[2].ToString()),
                        idvendedor = Convert.ToInt32(result[3]),
                        status = (result[4].ToString())
                    };
                    // observacao and the msgimp fields get "" for a null column, since ToString on
                    // DBNull does not throw.
                    try
                    {
                        addpracafirebird.observacao = result[5].ToString();
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.msgimp01 = result[6].ToString();
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.msgimp02 = result[7].ToString();
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.msgimp03 = result[8].ToString();
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.porcentagempreco = Convert.ToDouble(result[9]);
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.porcentagem_comissao01 = Convert.ToDouble(result[10]);
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.porcentagem_comissao02 = Convert.ToDouble(result[11]);
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.porcentagem_comissao03 = Convert.ToDouble(result[12]);
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.valor_comissao01 = Convert.ToDouble(result[13]);
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.valor_comissao02 = Convert.ToDouble(result[14]);
                    }
                    catch { }
                    try
                    {
                        addpracafirebird.valor_comissao03 = Convert.ToDouble(result[15]);
                    }
                    catch { }
                    con.consqlite.Insert(addpracafirebird);
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Imports every order of the confirmed load together with its items. STATUS is copied into
        /// both status and origem_ao_importar, so the local origin records the status the order had
        /// when it arrived.
        /// </summary>
        private void importarpedidos(string idcarga)
        {
            string cnn = "SELECT ID_PEDIDO, ID_CARGA, ID_CLIENTE, DATA, ID_VENDEDOR, STATUS, ANO_SEM_PEDIDO, ANO_SEM_COBRANCA, DATA_CONFERIDO, TOTAL_VENDA, TOTAL_DEVOLUCAO, TOTAL_PEPINO, TOTAL_BRINDE, OBSERVACAO from SAC_PEDIDO where ID_CARGA = @idcarga";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idcarga", idcarga);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    // Reset for each order so a client missing from SQLite gives idcliente 0
                    // instead of the previous order's client.
                    idclientenosqlite = null;
                    var listaclientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where idclientefirebird = ?", result[2].ToString()).ToList();
                    foreach (var i in listaclientes)
                    {
                        idclientenosqlite = i.Id.ToString();
                    }
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    Conexao.pedido addpedido = new Conexao.pedido()
                    {
                        idpedidofirebird = Convert.ToInt32(result[0]),
                        idcarga = Convert.ToInt32(result[1]),
                        idcliente = Convert.ToInt32(idclientenosqlite),
                        data = Convert.ToDateTime(result[3]),
                        idvendedor = Convert.ToInt32(result[4]),
                        status = result[5].ToString(),
                        anosempedido = result[6].ToString(),
                        anosemcobranca = result[7].ToString(),
                        origem_ao_importar = result[5].ToString()
                    };
                    // Optional columns are converted one by one, so a null only leaves that field
                    // at its default.
                    try
                    {
                        addpedido.dataconferido = Convert.ToDateTime(result[8]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totalvenda = Convert.ToDouble(result[9]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totaldevolucao = Convert.ToDouble(result[10]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totalpepino = Convert.ToDouble(result[11]);
                    }
                    catch { }
                    try
                    {
                        addpedido.totalbrinde = Convert.ToDouble(result[12]);
                    }
                    catch { }
                    try
                    {
                        addpedido.observacao = result[13].ToString();
                    }
                    catch { }
                    con.consqlite.Insert(addpedido);
                    // Items are loaded per order, right after the order row, using the Firebird
                    // order ID.
                    importaritenspedidos(result[0].ToString());
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Imports the items of one order. Description and barcode are copied from the local
        /// produto and gradeproduto rows, and the conferred and sold quantities default to the
        /// ordered quantity when the server has none.
        /// </summary>
        private void importaritenspedidos(string idpedido)
        {
            string cnn = "SELECT i.ID_ITENS, i.ID_PRODUTO, i.ID_PEDIDO, " +
            "i.QUANTIDADE, i.ID_GRADE, i.VALOR_UNIT, i.DATA, i.QUANTIDADE_DEVOLVIDA, i.QUANTIDADE_CONFERIDA, " +
             "i.QUANTIDADE_VENDIDA, i.QUANTIDADE_ALTERADA, i.QUANTIDADE_BRINDE, i.NOVO_REMARCACAO from SAC_ITENSPEDIDO i where i.ID_PEDIDO = @idpedido";
            FbConnection con1 = new FbConnection(con.caminhobancofb);
            con1.Open();
            FbTransaction transaction1 = con1.BeginTransaction();
            FbCommand fb = new FbCommand(cnn, con1, transaction1);
            fb.Parameters.AddWithValue("@idpedido", idpedido);
            FbDataReader result = fb.ExecuteReader();
            if (result.HasRows)
            {
                while (result.Read())
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.itenspedido>();
                    Conexao.itenspedido additensped = new Conexao.itenspedido()
                    {
                        iditemfirebird = Convert.ToInt32(result[0]),
                        idproduto = Convert.ToInt32(result[1]),
                        idpedido = Convert.ToInt32(result[2]),
                        quantidade = Convert.ToDouble(result[3]),
                        idgrade = Convert.ToInt32(result[4]),
                        valorunit = Convert.ToDouble(result[5]),
                        data = Convert.ToDateTime(result[6]),
                        // Description and barcode come from the product and size rows this import already stored.
                        descricaoproduto = con.consqlite.ExecuteScalar<string>("select descricao from produto where idprodutofirebird = ?", Convert.ToInt32(result[1])),
                        codbarrasgrade = con.consqlite.ExecuteScalar<string>("select codbarras from gradeproduto where idgradefirebird = ?", Convert.ToInt32(result[4]))
                    };
                    try
                    {
                        additensped.quantdevolvida = Convert.ToDouble(result[7]);
                    }
                    catch
                    {
                        additensped.quantdevolvida = 0;
                    }
                    try
                    {
                        // A conferred quantity of zero or less, or a null, falls back to
                        // QUANTIDADE: with QUANTIDADE 5, CONFERIDA 3 gives 3, while 0, -1 or null
                        // each give 5.
                        if (Convert.ToDouble(result[8]) > 0)
                        {
                            additensped.quantconferida = Convert.ToDouble(result[8]);
                        }
                        else
                        {
                            additensped.quantconferida = Convert.ToDouble(result[3]);
                        }
                    }
                    catch
                    {
                        additensped.quantconferida = Convert.ToDouble(result[3]);
                    }
                    try
                    {
                        // Sold quantity uses the same rule as the conferred one, reading
                        // QUANTIDADE_VENDIDA: 2 stays 2, while 0 or null becomes QUANTIDADE.
                        if (Convert.ToDouble(result[9]) > 0)
                        {
                            additensped.quantvendida = Convert.ToDouble(result[9]);
                        }
                        else
                        {
                            additensped.quantvendida = Convert.ToDouble(result[3]);
                        }
                    }
                    catch
                    {
                        additensped.quantvendida = Convert.ToDouble(result[3]);
                    }
                    // Changed and gift quantities have no fallback to QUANTIDADE; a null is stored
                    // as 0.
                    try
                    {
                        additensped.quantalterada = Convert.ToDouble(result[10]);
                    }
                    catch
                    {
                        additensped.quantalterada = 0;
                    }
                    try
                    {
                        additensped.quantbrinde = Convert.ToDouble(result[11]);
                    }
                    catch
                    {
                        additensped.quantbrinde = 0;
                    }
                    // novoremarcacao keeps its default only if reading column 12 throws; a null
                    // column gives "".
                    try
                    {
                        additensped.novoremarcacao = result[12].ToString();
                    }
                    catch { }
                    con.consqlite.Insert(additensped);
                }
            }
            con1.Close();
        }
        /// <summary>
        /// Empties every local table the import refills, plus the local cash, cheque, card,
        /// deposit, barcode and cloud-sync tables. config_sistema is left alone, so the seller ID,
        /// seller name and database path survive. Each table is created first so a delete on a
        /// fresh install does not fail on a missing table.
        /// </summary>
        private async void apagardados()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // The delete is sent through Query, whose returned list is empty and ignored.
            con.consqlite.Query<Conexao.pedido>("delete from pedido");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            con.consqlite.Query<Conexao.itenspedido>("delete from itenspedido");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            con.consqlite.Query<Conexao.clientes>("delete from clientes");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.praca>();
            con.consqlite.Query<Conexao.praca>("delete from praca");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.produto>();
            con.consqlite.Query<Conexao.produto>("delete from produto");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.gradeproduto>();
            con.consqlite.Query<Conexao.gradeproduto>("delete from gradeproduto");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cores>();
            con.consqlite.Query<Conexao.cores>("delete from cores");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.kit_personalizados>();
            con.consqlite.Query<Conexao.kit_personalizados>("delete from kit_personalizados");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
            con.consqlite.Query<Conexao.itens_kit_personalizado>("delete from itens_kit_personalizado");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.carga>();
            con.consqlite.Query<Conexao.carga>("delete from carga");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itens_carga>();
            con.consqlite.Query<Conexao.itens_carga>("delete from itens_carga");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.controle>();
            con.consqlite.Query<Conexao.controle>("delete from controle");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            con.consqlite.Query<Conexao.contas_receber>("delete from contas_receber");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();
            con.consqlite.Query<Conexao.dinheiro>("delete from dinheiro");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();
            con.consqlite.Query<Conexao.cheque>("delete from cheque");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();
            con.consqlite.Query<Conexao.cartaobancario>("delete from cartaobancario");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();
            con.consqlite.Query<Conexao.depositobancario>("delete from depositobancario");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            con.consqlite.Query<Conexao.contas_receber>("delete from contas_receber");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_comissao>();
            con.consqlite.Query<Conexao.config_comissao>("delete from config_comissao");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenslancadosleitorcodbarras>();
            con.consqlite.Query<Conexao.itenslancadosleitorcodbarras>("delete from itenslancadosleitorcodbarras");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
            con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("delete from pedidosnaoatualizadosnuvem");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidonovoautomatico>();
            con.consqlite.Query<Conexao.pedidonovoautomatico>("delete from pedidonovoautomatico");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.statuspedidosnuvem>();
            con.consqlite.Query<Conexao.statuspedidosnuvem>("delete from statuspedidosnuvem");
            // This is the method's only await, so every delete above has already run when control
            // goes back to importar. The page is then popped while importar carries on with the
            // imports.
            await Navigation.PopAsync();
        }
    }
}
