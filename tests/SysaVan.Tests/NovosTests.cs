using System;
using System.IO;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace SysaVan.Tests
{
    /// <summary>New (consignment) orders, from the home screen's "Novos" (JOBS.md §B).</summary>
    public class NovosTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance, because xUnit builds a new class instance per test;
        /// Dispose releases it.
        /// </summary>
        readonly Celular cel = new Celular();
        /// <summary>
        /// Test output sink that Mostra writes every screen to.
        /// </summary>
        readonly ITestOutputHelper saida;

        public NovosTests(ITestOutputHelper saida) { this.saida = saida; }

        /// <summary>
        /// Runs after every test, including failed ones.
        /// </summary>
        public void Dispose()
        {
            // The GPS fix is set through a process-wide environment variable, so it is cleared
            // here or it would carry over into later tests that expect no location.
            Environment.SetEnvironmentVariable("SYSAVAN_GPS", null);
            cel.Dispose();
        }

        /// <summary>
        /// Order number for the order that Pedido seeds by default; tests compare screen text,
        /// receipts and cloud rows against it.
        /// </summary>
        const int Numero = 2000000005;

        // A trip as the cloud import leaves it: a DIGITADO load (10) and last trip's CONFIRMADO load (9), a kit of
        // three products, a product with two sizes, and two clients.
        void Viagem(Action<Conexao.config_sistema> ajuste = null)
        {
            // Defaults are set first and `ajuste` runs last, so a test's overrides (for example
            // PermissaoGerarPedidoNovo = "NAO") replace them.
            cel.Config(c =>
            {
                c.id_vendedor = 5; c.nomevendedor = "JOAO"; c.PermissaoGerarPedidoNovo = "SIM"; c.PermissaoRemarcarProduto = "SIM";
                // Dias_Para_Retorno = 45 is why the default return date in J14 and J16 is today +
                // 45.
                c.UtilizarKitPersonalizadoOuVazio = "SIM"; c.Dias_Para_Retorno = 45; c.TipoReciboImpressora = "80";
                ajuste?.Invoke(c);
            });
            // Tables are created before the inserts because the app has not started yet and has
            // not created them.
            using (var b = cel.Banco())
            {
                b.CreateTable<Conexao.carga>(); b.CreateTable<Conexao.produto>(); b.CreateTable<Conexao.gradeproduto>(); b.CreateTable<Conexao.itens_carga>();
                b.CreateTable<Conexao.kit_personalizados>(); b.CreateTable<Conexao.itens_kit_personalizado>(); b.CreateTable<Conexao.clientes>();
                b.CreateTable<Conexao.config_comissao>(); b.CreateTable<Conexao.praca>();
                b.Insert(new Conexao.praca { nome = "CENTRO", idpracafirebird = 3, idvendedor = 5, status = "DIGITADO" });
                // Load 9 is CONFIRMADO and load 10 is DIGITADO; J04's price lookup tries load 10
                // first, then load 9, then the product price.
                b.Insert(new Conexao.carga { Id_firebird = 9, Id_vendedor = 5, Status = "CONFIRMADO" });
                b.Insert(new Conexao.carga { Id_firebird = 10, Id_vendedor = 5, Status = "DIGITADO" });
                // Product prices (9, 30, 50) differ from the load prices, so a test can tell which
                // source a unit price came from.
                b.Insert(new Conexao.produto { idprodutofirebird = 100, descricao = "CAMISA POLO", preco = 9, unidade = "UN" });
                b.Insert(new Conexao.produto { idprodutofirebird = 200, descricao = "BERMUDA JEANS", preco = 30, unidade = "UN" });
                b.Insert(new Conexao.produto { idprodutofirebird = 300, descricao = "VESTIDO", preco = 50, unidade = "UN" });
                b.Insert(new Conexao.gradeproduto { idgradefirebird = 1000, idprodutofirebird = 100, codbarras = "1234", tamanhoprod = "M" });
                b.Insert(new Conexao.gradeproduto { idgradefirebird = 2000, idprodutofirebird = 200, codbarras = "123456", tamanhoprod = "42" });
                // VESTIDO has two grades, 3001 (P) and 3002 (G), which is what makes J11 open the
                // grade picker.
                b.Insert(new Conexao.gradeproduto { idgradefirebird = 3001, idprodutofirebird = 300, codbarras = "3001", tamanhoprod = "P" });
                b.Insert(new Conexao.gradeproduto { idgradefirebird = 3002, idprodutofirebird = 300, codbarras = "3002", tamanhoprod = "G" });
                // CAMISA POLO is on both loads at different prices (12,50 on load 10 and 11,00 on
                // load 9); BERMUDA is only on load 9 (28,00).
                b.Insert(new Conexao.itens_carga { Id_produto = 100, Id_grade = 1000, id_carga_firebird = 10, valor_unit = 12.5, quant_na_Carga = 20 });
                b.Insert(new Conexao.itens_carga { Id_produto = 100, Id_grade = 1000, id_carga_firebird = 9, valor_unit = 11, quant_na_Carga = 20 });
                b.Insert(new Conexao.itens_carga { Id_produto = 200, Id_grade = 2000, id_carga_firebird = 9, valor_unit = 28, quant_na_Carga = 20 });
                // The kit is the first kit row, so tests read it back as Id 1; three kits were
                // sent, which is the limit J04 checks.
                b.Insert(new Conexao.kit_personalizados { Id_kit_firebird = 50, Id_carga = 10, quant_kit_na_carga = 3, identificacao_kit = "KIT VERAO", utilizacao_unica = "SIM", vincular_cliente = "NAO", utilizado = "NAO" });
                // One kit holds 2 CAMISA, 1 BERMUDA and 1 VESTIDO; two kits give 4, 2 and 2, as
                // J04 asserts.
                b.Insert(new Conexao.itens_kit_personalizado { Id_kit_firebird = 50, Id_produto = 100, Id_grade = 1000, quant_por_kit = 2, descricaoproduto = "CAMISA POLO", codbarras = "1234" });
                b.Insert(new Conexao.itens_kit_personalizado { Id_kit_firebird = 50, Id_produto = 200, Id_grade = 2000, quant_por_kit = 1, descricaoproduto = "BERMUDA JEANS", codbarras = "123456" });
                b.Insert(new Conexao.itens_kit_personalizado { Id_kit_firebird = 50, Id_produto = 300, Id_grade = 3001, quant_por_kit = 1, descricaoproduto = "VESTIDO", codbarras = "3001" });
                // Insert order makes MARIA Id 1 (cloud id 77) and JOSE Id 2 (cloud id 78); tests
                // refer to them by those ids.
                b.Insert(Cliente("MARIA SILVA", 77, "RUA A", "CENTRO"));
                b.Insert(Cliente("JOSE SOUZA", 78, "RUA B", "VILA NOVA"));
                // The commission tiers used when neither the client nor the praça has a rate: 53
                // is up to ValorComissao02 (1000), so 10% applies and the result is 5,30.
                b.Insert(new Conexao.config_comissao { NomeEmpresa = "LOJA TESTE", ObservacaoPadraoSac = "OBRIGADO", ValorComissao02 = 1000, ValorComissao03 = 3000, porcentagem01 = 10, porcentagem02 = 15, porcentagem03 = 20 });
            }
        }

        /// <summary>
        /// Every text column gets a value, and both clients share CPF "999", which J07 relies on
        /// for a repeatable CPF.
        /// </summary>
        static Conexao.clientes Cliente(string nome, int id, string endereco, string bairro) => new Conexao.clientes
        {
            nome = nome, idclientefirebird = id, endereco = endereco, numero = "10", complemento = "", bairro = bairro, cidade = "SAO PAULO", uf = "SP", cep = "01001000",
            referencia = "", cpf = "999", obs = "", Telefone = "", celular = "", bloqueadovenda = "NAO", ReferenciaComercial = "", TelefoneReferenciaComercial = "", ClienteOutraPraca = "NAO"
        };

        // An order J04 made for MARIA (client 1): 2 CAMISA POLO at 12,50 and 1 BERMUDA JEANS at 28,00.
        void Pedido(string status = "DIGITADO", int cliente = 1, int numero = Numero)
        {
            // Tables are created here too, because Pedido runs before the app starts.
            using (var b = cel.Banco())
            {
                b.CreateTable<Conexao.pedido>(); b.CreateTable<Conexao.itenspedido>();
                // The default order belongs to client 1 (MARIA), on load 10, with status DIGITADO.
                // Other tests change the status or the client through the parameters.
                b.Insert(new Conexao.pedido { idpedidofirebird = numero, idcliente = cliente, status = status, origem_ao_importar = "DIGITADO", idcarga = 10, idvendedor = 5, nuvematualizada = "NAO" });
                // quantconferida equals quantidade here, so totals start at 2 × 12,50 + 1 × 28,00
                // = 53,00, the figure J14 to J17 assert.
                b.Insert(new Conexao.itenspedido { idpedido = numero, iditemfirebird = 10000001, idproduto = 100, idgrade = 1000, quantidade = 2, quantconferida = 2, valorunit = 12.5, descricaoproduto = "CAMISA POLO", codbarrasgrade = "1234", novoremarcacao = "NAO", prioridadelista = 2 });
                b.Insert(new Conexao.itenspedido { idpedido = numero, iditemfirebird = 10000002, idproduto = 200, idgrade = 2000, quantidade = 1, quantconferida = 1, valorunit = 28, descricaoproduto = "BERMUDA JEANS", codbarrasgrade = "123456", novoremarcacao = "NAO", prioridadelista = 2 });
            }
        }

        // KIT VERAO becomes the load's standard kit (Id_kit_firebird 0), which ConsultaKitsPersonalizados opens by itself,
        // without its list, when custom kits are off.
        void KitPadrao()
        {
            // Both tables are updated so the items keep pointing at the renamed kit; updating only
            // one would leave the kit empty.
            using (var b = cel.Banco()) { b.Execute("update kit_personalizados set Id_kit_firebird = 0"); b.Execute("update itens_kit_personalizado set Id_kit_firebird = 0"); }
        }

        // Home → Novos → the order's row (the list is ordered by client name).
        string Abre()
        {
            // Starts the app, so the database must already be seeded.
            cel.Liga();
            C("tap Novos");
            // Returns the screen after tapping the first row, so the caller can assert on it at
            // once.
            return C("item 0");
        }

        T Linha<T>(int id) where T : new()
        {
            // Fetches by primary key; tests pass 1 for the first row inserted (the order,
            // config_sistema or kit).
            using (var b = cel.Banco()) return b.Get<T>(id);
        }

        Conexao.itenspedido Item(int grade, int numero = Numero)
        {
            // Single throws unless exactly one item of that order has that grade, so a duplicated
            // item row fails the test here.
            using (var b = cel.Banco()) return b.Table<Conexao.itenspedido>().Single(i => i.idgrade == grade && i.idpedido == numero);
        }

        /// <summary>
        /// Files in the outbox folder under cel.Casa, sorted by name; an empty array when the
        /// folder was never created, so Single() then fails with a clear count.
        /// </summary>
        string[] Compartilhados() => Directory.Exists(Path.Combine(cel.Casa, "outbox")) ? Directory.GetFiles(Path.Combine(cel.Casa, "outbox")).OrderBy(f => f).ToArray() : new string[0];

        /// <summary>
        /// Each screen is followed by a separator so consecutive screens stay apart in the test
        /// log.
        /// </summary>
        string Mostra(string tela) { saida.WriteLine(tela); saida.WriteLine("------"); return tela; }
        /// <summary>
        /// Every command goes through Mostra, so the whole session shows in the output.
        /// </summary>
        string C(string linha) => Mostra(cel.Comando(linha));

        /// <summary>
        /// Formats as Brazilian real currency, so 53 becomes the "R$ 53,00" form that the screens
        /// and receipts print.
        /// </summary>
        static string R(double valor) => valor.ToString("C", new System.Globalization.CultureInfo("pt-BR"));
        /// <summary>
        /// Counts list rows, meaning lines that start with "item ".
        /// </summary>
        static int Linhas(string tela) => tela.Split('\n').Count(l => l.StartsWith("item "));

        /// <summary>
        /// Two orders: MARIA's DIGITADO order and JOSE's CONFIRMADO order 2000000006. The text
        /// filter and the status radio buttons narrow the list together.
        /// </summary>
        [Fact]
        public void J03_ListaBuscaEFiltraPedidosNovos()
        {
            Viagem();
            Pedido();
            Pedido("CONFIRMADO", cliente: 2, numero: 2000000006);
            cel.Liga();

            var tela = C("tap Novos");
            Assert.Equal(2, Linhas(tela));
            // "VILA" matches only JOSE, whose bairro is VILA NOVA, so one row remains.
            tela = C("type EditPesquisapedidoporcliente B=VILA");
            Assert.Equal(1, Linhas(tela));
            Assert.Contains("item 0) 2000000006 |  -  | JOSE SOUZA", tela);
            // With "not confirmed" checked, searching SILVA keeps MARIA's DIGITADO order.
            C("check RadiButonStatusPedNovoNaoConfirmado");
            tela = C("type EditPesquisapedidoporcliente SILVA");
            Assert.Equal(1, Linhas(tela));
            Assert.Contains("MARIA SILVA", tela);
            // With "confirmed" checked, MARIA's order drops out, and a blank search brings back
            // JOSE's confirmed order.
            C("check RadiButonStatusPedNovoConfirmado");
            Assert.DoesNotContain("MARIA", C("type EditPesquisapedidoporcliente SILVA"));
            Assert.Contains("item 0) 2000000006", C("type EditPesquisapedidoporcliente  "));

            // A confirmed row opens a menu first, while the DIGITADO row below opens the order
            // screen directly.
            Assert.Contains("=== PopMenuNovo", C("item 0"));
            C("back");
            C("check RadiButonStatusPedNovoTodos");
            C("type EditPesquisapedidoporcliente MARIA");
            tela = C("item 0");
            Assert.Contains("=== TabConfirmaPedido", tela);
            Assert.Contains("Cod. Pedido : " + Numero, tela);
            // The search is also written to historico.txt in cel.Pasta.
            Assert.Contains("pesquisapedidosporcliente tela gerenciadorpedidos", File.ReadAllText(Path.Combine(cel.Pasta, "historico.txt")));
        }

        /// <summary>
        /// Full path from kit to order: one kit is chosen, its count is raised to 2, the order is
        /// confirmed, and the client is picked.
        /// </summary>
        [Fact]
        public void J04_NovoPedidoDoKitTiraNumeroEstoquePrecosEGps()
        {
            Viagem();
            // A fixed GPS fix is set so the client's saved coordinates can be checked at the end.
            Environment.SetEnvironmentVariable("SYSAVAN_GPS", "-23.55;-46.63");
            cel.Liga();
            C("tap Novos");
            Assert.Contains("item 0) KIT VERAO", C("tap Novo Pedido"));
            C("item 0");
            // The quantity starts at 1, so one tap on add2.png shows "2".
            Assert.Contains("\"2\"", C("tap add2.png"));
            Assert.Contains("=== ConsultaClientes", C("tap Confirmar"));
            C("tap pesquisarNovo.png");
            var tela = C("item 1");

            Assert.Contains("=== TabConfirmaPedido", tela);
            Assert.Contains("Cod. Pedido : 2000000001", tela);
            using (var b = cel.Banco())
            {
                var pedido = b.Table<Conexao.pedido>().Single();
                // The new order takes number 2000000001, is DIGITADO on load 10 for seller 5 and
                // has not been sent to the cloud.
                Assert.Equal((2000000001, 1, "DIGITADO", "DIGITADO", 10, 5, "NAO"), (pedido.idpedidofirebird, pedido.idcliente, pedido.status, pedido.origem_ao_importar, pedido.idcarga, pedido.idvendedor, pedido.nuvematualizada));
                // The controle PEDIDO counter holds the number just used.
                Assert.Equal(2000000001, b.Table<Conexao.controle>().Single(c => c.Campo == "PEDIDO").Valor);
                // Using 2 of the 3 kits sent leaves 1 on the load.
                Assert.Equal(1, b.Get<Conexao.kit_personalizados>(1).quant_kit_na_carga);
                var hist = b.Table<Conexao.HistKitUtilizados>().Single();
                // History records kit 1, quantity 2 and the new order's number, so J13 can give
                // the kits back when the order is deleted.
                Assert.Equal((1, 2, 2000000001), (hist.IdKit, hist.quantidade, hist.IdPedido));
                // Price: the DIGITADO load, then last trip's CONFIRMADO load, then the product list.
                var itens = b.Table<Conexao.itenspedido>().OrderBy(i => i.idgrade).Select(i => new { i.idgrade, i.quantidade, i.quantconferida, i.valorunit, i.novoremarcacao }).ToList();
                // Grade 1000 takes 12,50 from the DIGITADO load; 2000 takes 28,00 from load 9,
                // since it is not on load 10; and 3001 takes 50,00 from the product, since it is
                // on neither load. Every quantity is per-kit × 2.
                Assert.Equal(new[] { new { idgrade = 1000, quantidade = 4.0, quantconferida = 4.0, valorunit = 12.5, novoremarcacao = "NAO" },
                                     new { idgrade = 2000, quantidade = 2.0, quantconferida = 2.0, valorunit = 28.0, novoremarcacao = "NAO" },
                                     new { idgrade = 3001, quantidade = 2.0, quantconferida = 2.0, valorunit = 50.0, novoremarcacao = "NAO" } }, itens);
                // Opening a new order adds one to the count of new orders made without closing the
                // app.
                Assert.Equal(1, b.Table<Conexao.config_sistema>().Single().NumeroDeNovosPedidosSemFechar);
                var cliente = b.Get<Conexao.clientes>(1);
                // Coordinates are stored as text on the chosen client.
                Assert.Equal(("-23.55", "-46.63"), (cliente.LatitudeEnd, cliente.LongitudeEnd));
            }
        }

        /// <summary>
        /// With custom kits off, the standard kit (id 0) opens straight into the quantity screen,
        /// without the kit list.
        /// </summary>
        [Fact]
        public void J04_SemKitPersonalizadoAbreOKitZeroSozinho()
        {
            Viagem(c => c.UtilizarKitPersonalizadoOuVazio = "NAO");
            KitPadrao();
            cel.Liga();
            C("tap Novos");

            Assert.Contains("=== SelecionaQuantDeKits", C("tap Novo Pedido"));
            Assert.Contains("=== ConsultaClientes", C("tap Confirmar"));
            // Confirming the default quantity writes the kit's three items into order 2000000001.
            using (var b = cel.Banco()) Assert.Equal(3, b.Table<Conexao.itenspedido>().Count(i => i.idpedido == 2000000001));
        }

        /// <summary>
        /// Permission is refused, yet the new-order counter still goes up to 1.
        /// </summary>
        [Fact]
        public void J04_SemPermissaoNegaMasContaOToque()
        {
            Viagem(c => c.PermissaoGerarPedidoNovo = "NAO");
            cel.Liga();
            C("tap Novos");

            Assert.Contains(">> ALERTA Atenção!: Ação Negada, Sem Acesso! [OK]", C("tap Novo Pedido"));
            Assert.Contains("=== GerenciadorDePedidos", C("OK"));
            Assert.Equal(1, Linha<Conexao.config_sistema>(1).NumeroDeNovosPedidosSemFechar);
        }

        /// <summary>
        /// The counter is preset to 2, so this visit makes the third new order. Processo runs the
        /// commands in a separate process because the app is expected to close itself.
        /// </summary>
        [Fact]
        public void J04_TerceiroPedidoSemFecharFechaOAppNaVoltaANovos()
        {
            Viagem(c => c.NumeroDeNovosPedidosSemFechar = 2);

            var saida = cel.Processo("tap Novos", "tap Novo Pedido", "tap Voltar", "tap Novos", "OK", "show");

            // When Novos is opened again, the app warns that it will close to free memory.
            Assert.Contains(">> ALERTA Atenção!!!: O Aplicativo Será Fechado Para Liberação De Memoria, Favor Reabrir [OK]", saida);
            // A non-zero exit code shows the process ended on its own.
            Assert.NotEqual(0, cel.CodigoSaida);
            // The counter is reset to 0 before the app exits, so the next start begins counting
            // again.
            Assert.Equal(0, Linha<Conexao.config_sistema>(1).NumeroDeNovosPedidosSemFechar);
        }

        /// <summary>
        /// Asking for 4 kits when 3 were sent shows a warning; answering No creates no order.
        /// </summary>
        [Fact]
        public void J04_MaisKitsQueOEnviadoPerguntaEONaoGastaONumero()
        {
            Viagem();
            cel.Liga();
            C("tap Novos");
            C("tap Novo Pedido");
            C("item 0");
            // The count starts at 1, so three taps make 4, one more than quant_kit_na_carga (3).
            for (int i = 0; i < 3; i++) C("tap add2.png");

            Assert.Contains(">> ALERTA Atenção: Quantidade Superior A De Kits Enviados. Deseja Continuar [Sim] [Não]", C("tap Confirmar"));
            C("Não");
            using (var b = cel.Banco())
            {
                Assert.Empty(b.Table<Conexao.pedido>());
                // No order row exists, the controle counter still reads 2000000001 and the kit
                // count stays at 3.
                Assert.Equal(2000000001, b.Table<Conexao.controle>().Single(c => c.Campo == "PEDIDO").Valor);
                Assert.Equal(3, b.Get<Conexao.kit_personalizados>(1).quant_kit_na_carga);
            }
        }

        /// <summary>
        /// "Pedido Vazio" skips the kits: an order is created for the chosen client with no items.
        /// </summary>
        [Fact]
        public void J05_PedidoVazioPedeOClienteEFicaSemItens()
        {
            Viagem();
            cel.Liga();
            C("tap Novos");
            C("tap Novo Pedido");
            Assert.Contains("=== ConsultaClientes", C("tap Pedido Vazio"));
            C("tap pesquisarNovo.png");
            Assert.Contains("Cod. Pedido : 2000000001", C("item 1"));

            using (var b = cel.Banco())
            {
                var pedido = b.Table<Conexao.pedido>().Single();
                Assert.Equal((2000000001, 1, "DIGITADO", 10), (pedido.idpedidofirebird, pedido.idcliente, pedido.status, pedido.idcarga));
                Assert.Empty(b.Table<Conexao.itenspedido>());
            }
        }

        /// <summary>
        /// JOSE (Id 2) is marked blocked, then chosen as the order's new client through "Alterar
        /// Cliente".
        /// </summary>
        [Fact]
        public void J06_ClienteBloqueadoSoEntraSeLiberado()
        {
            Viagem();
            Pedido();
            using (var b = cel.Banco()) b.Execute("update clientes set bloqueadovenda = 'SIM' where Id = 2");
            Abre();
            C("tab 2");
            C("tap Alterar Cliente");
            C("type EditPesquisa jose");
            C("tap pesquisarNovo.png");

            Assert.Contains(">> ALERTA Atenção! Cliente Bloqueado!: Deseja liberar o cliente? [Sim] [Não]", C("item 0"));
            // Answering Yes releases the client and moves the order to JOSE (idcliente 2).
            var tela = C("Sim");
            Assert.Contains("=== TabConfirmaPedido", tela);
            Assert.Contains("JOSE SOUZA", tela);
            Assert.Equal(2, Linha<Conexao.pedido>(1).idcliente);
        }

        /// <summary>
        /// A client from another praça is refused outright: the screen returns to the client search
        /// and the order keeps client 1.
        /// </summary>
        [Fact]
        public void J06_ClienteDeOutraPracaERecusado()
        {
            Viagem();
            Pedido();
            using (var b = cel.Banco()) b.Execute("update clientes set ClienteOutraPraca = 'SIM' where Id = 2");
            Abre();
            C("tab 2");
            C("tap Alterar Cliente");
            C("tap pesquisarNovo.png");

            Assert.Contains(">> ALERTA Atenção! Cliente Bloqueado!: Cliente De Outra Praça [OK]", C("item 0"));
            Assert.Contains("=== ConsultaClientes", C("OK"));
            Assert.Equal(1, Linha<Conexao.pedido>(1).idcliente);
        }

        /// <summary>
        /// Fills the new-client form with accented text, so J07 can check how the saved values
        /// look.
        /// </summary>
        void FichaNova(string cpf)
        {
            // The name is stored as "Joao DAvila": accents and the apostrophe are dropped.
            C("type EditNome João D'Ávila");
            C("type EditEndereco Rua Três");
            C("type EditNumero 5");
            C("type EditBairro Centro");
            C("type EditCPF " + cpf);
        }

        // "999" (no CPF) may repeat: MARIA and JOSE have it too.
        [Theory]
        [InlineData("111.444.777-35")]
        [InlineData("999")]
        public void J07_ClienteNovoEntraNoPedido(string cpf)
        {
            Viagem();
            Environment.SetEnvironmentVariable("SYSAVAN_GPS", "-23.55;-46.63");
            cel.Liga();
            C("tap Novos");
            C("tap Novo Pedido");
            C("tap Pedido Vazio");
            Assert.Contains("=== CadCliente", C("tap Novo"));
            FichaNova(cpf);
            var tela = C("tap Salvar");

            Assert.Contains("=== TabConfirmaPedido", tela);
            Assert.Contains("Joao DAvila", tela);
            var cliente = Linha<Conexao.clientes>(3);
            // The saved client has no cloud id (0) and is not blocked; "Rua Três" is stored as
            // "Rua Tres".
            Assert.Equal(("Joao DAvila", "Rua Tres", cpf, 0.0, "NAO"), (cliente.nome, cliente.endereco, cliente.cpf, cliente.idclientefirebird, cliente.bloqueadovenda));
            Assert.Equal(3, Linha<Conexao.pedido>(1).idcliente);
            // Only the client just saved is located and shown, once: back returns to the form.
            Assert.Equal(("-23.55", "-46.63"), (cliente.LatitudeEnd, cliente.LongitudeEnd));
            // Only the client just created gets the GPS fix; MARIA keeps no latitude.
            Assert.Null(Linha<Conexao.clientes>(1).LatitudeEnd);
            // Going back from the order returns to the client form, once.
            Assert.Contains("=== CadCliente", C("back"));
        }

        /// <summary>
        /// "...-36" fails the CPF check (the message also names the name and number fields), and
        /// "...-35" is refused because MARIA now has it. After both attempts only the two seeded
        /// clients exist.
        /// </summary>
        [Fact]
        public void J07_CpfInvalidoOuRepetidoNaoSalva()
        {
            Viagem();
            using (var b = cel.Banco()) b.Execute("update clientes set cpf = '111.444.777-35' where Id = 1");
            cel.Liga();
            C("tap Novos");
            C("tap Novo Pedido");
            C("tap Pedido Vazio");
            C("tap Novo");
            FichaNova("111.444.777-36");
            Assert.Contains("Favor verificar nome, número do endereço ou CPF.", C("tap Salvar"));
            C("OK");
            C("type EditCPF 111.444.777-35");
            Assert.Contains("Cpf Já Exisente, Favor verificar.", C("tap Salvar"));
            C("OK");
            using (var b = cel.Banco()) Assert.Equal(2, b.Table<Conexao.clientes>().Count());
        }

        /// <summary>
        /// The client screen shows the outstanding "pepino" and the last-order history. Saving
        /// pushes the change to the cloud.
        /// </summary>
        [Fact]
        public void J08_DadosDoClienteMostraPepinoEEnviaAAlteracao()
        {
            using (var nuvem = new Nuvem())
            {
                Viagem(c => c.DominioNuvem = nuvem.Endereco);
                Pedido();
                using (var b = cel.Banco())
                {
                    b.CreateTable<Conexao.contas_receber>();
                    // Only the unpaid 40 counts toward Pepino; the 15 already received does not.
                    b.Insert(new Conexao.contas_receber { id_cliente_firebird = 77, valor = 40, recebido = "NAO" });
                    b.Insert(new Conexao.contas_receber { id_cliente_firebird = 77, valor = 15, recebido = "SIM" });
                    b.Execute("update clientes set HistUltimoPedido01 = 'PED 1990 R$ 80,00' where Id = 1");
                }
                Abre();
                C("tab 2");
                var tela = C("tap Dados Do Cliente");
                Assert.Contains("=== CadCliente", tela);
                Assert.Contains("Pepino : " + R(40), tela);
                Assert.Contains("PED 1990 R$ 80,00", tela);
                C("type EditTelefone 11 5555-0000");
                C("check RadiButonBlockSim");
                Assert.Contains("=== TabConfirmaPedido", C("tap Salvar"));

                var cliente = Linha<Conexao.clientes>(1);
                Assert.Equal(("11 5555-0000", "SIM"), (cliente.Telefone, cliente.bloqueadovenda));
                Assert.Contains(nuvem.Linhas("clientesalterados"), l => l.ToJsonString().Contains("5555-0000"));
                // The local change row is marked as sent.
                using (var b = cel.Banco()) Assert.Equal("SIM", b.Table<Conexao.clientesalterados>().Single().atualizadonuvem);
            }
        }

        /// <summary>
        /// No Nuvem server is set up, so the CEP lookup fails. No GPS variable is set, so the
        /// address-by-GPS lookup fails too. The address field keeps "RUA A".
        /// </summary>
        [Fact]
        public void J09_ConsultaCepSemRedeAvisaFalha()
        {
            Viagem();
            Pedido();
            Abre();
            C("tab 2");
            C("tap Dados Do Cliente");

            Assert.Contains(">> PERGUNTA Consulta Cep", C("tap Consulta Cep"));
            Assert.Contains(">> ALERTA Atenção!!!: Falha Na Consulta [OK]", C("01001000"));
            C("OK");
            Assert.Contains(">> ALERTA Atenção!!!: Falha Na Consulta [OK]", C("tap Endereço Por GPS"));
            C("OK");
            Assert.Contains("entrada #EditEndereco: \"RUA A\"", cel.Tela);
        }

        [Fact]
        public void J10_ConfereQuantidadesPorCodigoDescricaoEBotoes()
        {
            Viagem();
            Pedido();
            Abre();

            // A 13-digit code reduces to 1234 (see J10_CodigoDeBarrasNormalizado), so CAMISA goes
            // from 2 to 3 checked.
            var tela = C("type EditPesquisaproduto 2000000012348");
            Assert.Contains("item 0) 1234 | CAMISA POLO | B | 0 | E | 3", tela);
            // An 8-digit code keeps its first 6 digits, 123456, which is BERMUDA: 1 becomes 2.
            C("type EditPesquisaproduto 12345699");
            Assert.Equal(2, Item(2000).quantconferida);
            tela = C("type EditPesquisaprodutodesc BERM");
            Assert.Equal(1, Linhas(tela));
            // add2.png acts on the only row left by the description filter: BERMUDA goes from 2 to
            // 3.
            C("tap add2.png");
            Assert.Equal(3, Item(2000).quantconferida);
            C("type EditPesquisaprodutodesc CAMISA");
            // After filtering to CAMISA, sub2.png lowers it from 3 to 2.
            C("tap sub2.png");
            Assert.Equal(2, Item(1000).quantconferida);

            // An unknown code shows an alert and plays a sound, which the audio plugin's log in
            // cel.Casa records.
            Assert.Contains(">> ALERTA Atenção: Código Não Localizado! [OK]", C("type EditPesquisaproduto 7894829130005"));
            C("OK");
            Assert.Contains("Play", File.ReadAllText(Path.Combine(cel.Casa, "Plugin.SimpleAudioPlayer.log")));
        }

        /// <summary>
        /// The expected quantity is one more than the seeded count. Grade 1000 goes from 2 to 3 and
        /// grade 2000 from 1 to 2. Grade 3001 is not in the order, so it is added at 1.
        /// </summary>
        [Theory]
        [InlineData("", "2000000012348", 1000)]    // 13 digits: characters 1..11, as a number
        [InlineData("", "12345699", 2000)]         // 6-12 digits: the first 6
        [InlineData("", "3001", 3001)]             // under 6: as typed
        [InlineData("PROPRIO", "7893001000000", 3001)] // own code: from CodigoProprioPosicaoInicio, CodigoProprioQuantCopiar long
        public void J10_CodigoDeBarrasNormalizado(string tipo, string lido, int grade)
        {
            // For PROPRIO, skipping three characters of "7893001000000" and taking four gives
            // 3001. The other rows leave TipoCodBarrasUsado empty, so the two position settings do
            // not apply to them.
            Viagem(c => { c.TipoCodBarrasUsado = tipo; c.CodigoProprioPosicaoInicio = "3"; c.CodigoProprioQuantCopiar = "4"; });
            Pedido();
            Abre();
            C("type EditPesquisaproduto " + lido);

            Assert.Equal(grade == 3001 ? 1 : grade == 1000 ? 3 : 2, Item(grade).quantconferida);
        }

        [Fact]
        public void J10_PainelDeQuantidadeRecusaQuantidadeInvalida()
        {
            // With AbreTelaQuantNoBipe on, a scan opens a quantity panel instead of adding 1.
            Viagem(c => c.AbreTelaQuantNoBipe = "SIM");
            Pedido();
            Abre();
            var tela = C("type EditPesquisaproduto 1234");
            Assert.Contains("CAMISA POLO\nQuant. Para Adicionar Em Devolvido", tela);
            // A quantity of 0 is refused.
            Assert.Contains(">> ALERTA Atenção: Favor verificar a quantidade! [OK]", C("type EditaddquantNovo 0"));
            C("OK");
            C("type EditPesquisaproduto 1234");
            C("type EditaddquantNovo 5");
            // The second scan with 5 raises CAMISA from 2 to 7.
            Assert.Equal(7, Item(1000).quantconferida);
        }

        /// <summary>
        /// MEIA is on no load, so it enters the order through the catalog at its product price 5
        /// and with novoremarcacao SIM.
        /// </summary>
        [Fact]
        public void J11_ProdutoDoCatalogoEntraComPrecoEGrade()
        {
            Viagem();
            Pedido();
            using (var b = cel.Banco())
            {
                b.Insert(new Conexao.produto { idprodutofirebird = 400, descricao = "MEIA", preco = 5 });
                b.Insert(new Conexao.gradeproduto { idgradefirebird = 4000, idprodutofirebird = 400, codbarras = "4000", tamanhoprod = "U" });
            }
            Abre();
            Assert.Contains("=== ConsultaProdutos", C("tap + Produto"));
            C("type editpesquisa meia");
            Assert.Contains("=== PopQuantProdutoRemarcacao", C("item 0"));
            // Zero is refused here as well.
            Assert.Contains("Favor escolher uma quantidade!", C("type EditQuantidade 0"));
            C("OK");
            C("type EditQuantidade 3");
            var meia = Item(4000);
            Assert.Equal((3.0, 3.0, 5.0, "SIM", "MEIA"), (meia.quantidade, meia.quantconferida, meia.valorunit, meia.novoremarcacao, meia.descricaoproduto));
            C("type editpesquisa camisa");
            C("item 0");
            // CAMISA is already in the order, so the 1 is added to the existing item (2 becomes 3)
            // and no new row is created.
            Assert.Contains("Este produto já faz parte desse pedido", C("type EditQuantidade 1"));
            Assert.Contains("Consulta Produtos\nCAMISA POLO\n[X]", C("OK"));
            Assert.Equal(3, Item(1000).quantconferida);
            var tela = C("tap Confirmar/Retornar Para Pedido");
            // MEIA appears as the third row of the order list.
            Assert.Contains("item 2) 4000 | MEIA", tela);

            C("tap + Produto");
            C("type editpesquisa vestido");
            C("item 0");
            // VESTIDO has two grades, so a size must be picked before the quantity prompt.
            Assert.Contains("=== ConsGrade", C("type EditQuantidade 1"));
            Assert.Contains(">> PERGUNTA VESTIDO", C("item 1"));
            // The 3002 (G) row was chosen, so the order gets 2 of grade 3002 at 50,00.
            tela = C("2");
            Assert.Contains("=== TabConfirmaPedido", tela);
            Assert.Contains("VESTIDO", tela);
            Assert.Equal((2.0, 50.0), (Item(3002).quantconferida, Item(3002).valorunit));
        }

        /// <summary>
        /// Adding another kit to an existing order works both from the kit list (custom kits on)
        /// and from the standard kit (custom kits off).
        /// </summary>
        [Theory]
        [InlineData("SIM")]
        [InlineData("NAO")]
        public void J12_OutroKitSomaAosItensDoPedido(string kitPersonalizado)
        {
            Viagem(c => c.UtilizarKitPersonalizadoOuVazio = kitPersonalizado);
            Pedido();
            if (kitPersonalizado == "NAO") KitPadrao();
            Abre();
            C("tab 2");
            Assert.Contains("Deseja Adicionar Outro Kit Ao Pedido?", C("tap Adicionar Kit Personalizado"));
            if (kitPersonalizado == "SIM")
            {
                var lista = C("Sim");
                Assert.Contains("item 0) KIT VERAO", lista);
                // The kit list opened from an existing order offers no "Pedido Vazio".
                Assert.DoesNotContain("Pedido Vazio", lista);
                C("item 0");
            }
            else Assert.Contains("=== SelecionaQuantDeKits", C("Sim"));
            var tela = C("tap Confirmar");

            Assert.Contains("=== TabConfirmaPedido", tela);
            Assert.Contains("Cod. Pedido : " + Numero, tela);
            // One more kit adds its 2 CAMISA to the 2 already there (4). VESTIDO, not in the order
            // before, comes in at 1. The load's kits go from 3 to 2.
            Assert.Equal(4, Item(1000).quantconferida);
            Assert.Equal(1, Item(3001).quantidade);
            Assert.Equal(2, Linha<Conexao.kit_personalizados>(1).quant_kit_na_carga);
            // The kit use is recorded against the existing order, not a new number.
            using (var b = cel.Banco()) Assert.Equal(Numero, b.Table<Conexao.HistKitUtilizados>().Single().IdPedido);
        }

        /// <summary>
        /// Deleting an order marks it EXCLUIDO and gives its recorded kits back to the load.
        /// </summary>
        [Fact]
        public void J13_ExcluirPedidoDevolveOsKits()
        {
            Viagem();
            Pedido();
            using (var b = cel.Banco())
            {
                b.CreateTable<Conexao.HistKitUtilizados>();
                // A history row saying 2 kits went into this order.
                b.Insert(new Conexao.HistKitUtilizados { IdKit = 1, quantidade = 2, IdPedido = Numero });
            }
            Abre();
            C("tab 2");
            Assert.Contains("Deseja excluir o pedido?", C("tap Excluir Pedido"));
            Assert.Contains("=== MainPage", C("Sim"));

            var pedido = Linha<Conexao.pedido>(1);
            Assert.Equal(("EXCLUIDO", "EXCLUIDO"), (pedido.status, pedido.origem_ao_importar));
            // 3 on the load + 2 returned = 5.
            Assert.Equal(5, Linha<Conexao.kit_personalizados>(1).quant_kit_na_carga);
            Assert.Contains("Excluiu Pedido Novo : " + Numero, File.ReadAllText(Path.Combine(cel.Pasta, "historico.txt")));
        }

        /// <summary>
        /// The summary tab shows 53,00 total and a 10% commission of 5,30. Pepino to collect (40)
        /// comes from contas_receber and the new pepino (20) from the PEPINO order's totalpepino.
        /// The last closed order shows 80 and the two history lines appear in order.
        /// </summary>
        [Fact]
        public void J14_ResumoMostraTotaisComissaoPepinoEHistorico()
        {
            Viagem();
            Pedido();
            // A second order, 1990, for MARIA, whose totals are set just below.
            Pedido("PEPINO", numero: 1990);
            using (var b = cel.Banco())
            {
                b.Execute("update pedido set origem_ao_importar = 'CONFIRMADO', totalvenda = 80, totalpepino = 20 where idpedidofirebird = 1990");
                b.CreateTable<Conexao.contas_receber>();
                b.Insert(new Conexao.contas_receber { id_cliente_firebird = 77, valor = 40, recebido = "NAO" });
                b.Execute("update clientes set HistUltimoPedido01 = 'PED 1990 R$ 80,00', HistUltimoPedido02 = 'PED 1800 R$ 60,00' where Id = 1");
            }
            Abre();
            var tela = C("tab 1");

            Assert.Contains("Total Pedido\n" + R(53), tela);
            Assert.Contains("Comissão Estimada\n" + R(5.3), tela);
            Assert.Contains("Pepino Cobrar\n" + R(40), tela);
            Assert.Contains("Pepino Novo\n" + R(20), tela);
            Assert.Contains("Ult. Pedido Fechado\n" + R(80), tela);
            Assert.Contains("PED 1990 R$ 80,00\nPED 1800 R$ 60,00", tela);
            // With no date on the order and no DataUltimoRetorno set, the return date is today +
            // Dias_Para_Retorno (45).
            Assert.Contains("data #startDatePicker: " + DateTime.Today.AddDays(45).ToString("dd/MM/yyyy"), tela);
        }

        /// <summary>
        /// The order's own date wins. Without it, DataUltimoRetorno is used when it is at least 30
        /// days ahead (60). A date 10 days ahead is too close, so today + 45 is used.
        /// </summary>
        [Theory]
        [InlineData(0, 60, 60)]   // no date on the order: the last return date, if 30 days or more ahead
        [InlineData(0, 10, 45)]   // else today + Dias_Para_Retorno
        [InlineData(20, 60, 20)]  // the order's own date
        public void J14_DataDeRetornoPadrao(int doPedido, int ultimo, int esperado)
        {
            Viagem(c => c.DataUltimoRetorno = DateTime.Today.AddDays(ultimo));
            Pedido();
            if (doPedido > 0)
                using (var b = cel.Banco()) b.Execute("update pedido set data_retorno = ?", DateTime.Today.AddDays(doPedido));
            Abre();

            Assert.Contains("data #startDatePicker: " + DateTime.Today.AddDays(esperado).ToString("dd/MM/yyyy"), C("tab 1"));
        }

        /// <summary>
        /// On the 53,00 order: the client rate of 5% gives 2,65. The praça rates give 12% = 6,36
        /// when 53 lies between limits 50 and 100, and 8% = 4,24 when 53 is under 60. With neither,
        /// config_comissao gives 10% = 5,30.
        /// </summary>
        [Theory]
        [InlineData(5, 0, 2.65)]  // the client's own rate
        [InlineData(0, 50, 6.36)] // praça tiers: 53 is over valor_comissao01 and up to valor_comissao03 → the 2nd rate (12%)
        [InlineData(0, 60, 4.24)] // up to valor_comissao01 → the 1st rate (8%)
        [InlineData(0, -1, 5.3)]  // no praça rate: config_comissao tiers (10% up to ValorComissao02)
        public void J14_ComissaoPorClientePracaOuConfig(double doCliente, double limitePraca, double comissao)
        {
            Viagem();
            Pedido();
            using (var b = cel.Banco())
            {
                b.Execute("update clientes set porcent_comissao = ? where Id = 1", doCliente);
                // Both 0 and -1 skip this update, so the praça has no rates in those rows.
                if (limitePraca > 0)
                    b.Execute("update praca set porcentagem_comissao01 = 8, porcentagem_comissao02 = 12, porcentagem_comissao03 = 16, valor_comissao01 = ?, valor_comissao03 = 100", limitePraca);
            }
            Abre();

            Assert.Contains("Comissão Estimada\n" + R(comissao), C("tab 1"));
        }

        // The first commit's XAML keeps "Avançar", the Menu bar and the date hidden, so the summary only shows and goes back.
        [Fact]
        public void J15_DetalharMostraOsItensConferidosEVolta()
        {
            Viagem();
            Pedido();
            // BERMUDA's checked quantity is set to 0, so only CAMISA should be listed.
            using (var b = cel.Banco()) b.Execute("update itenspedido set quantconferida = 0 where idgrade = 2000");
            Abre();
            C("tab 1");
            var tela = C("tap Detalhar");

            Assert.Contains("=== ResumoConfirmacaoPedido", tela);
            Assert.Contains("item 0) CAMISA POLO M | Q | 2 |", tela);
            Assert.Equal(1, Linhas(tela));
            // Only checked quantities count: 2 × 12,50 = 25,00 total and 10% = 2,50 commission.
            Assert.Contains("Comissão Estimada\n" + R(2.5) + "\nTotal Pedido\n" + R(25), tela);
            Assert.DoesNotContain("Avançar", tela);
            tela = C("tap Voltar");
            Assert.Contains("=== TabConfirmaPedido", tela);
            // Back on the order screen, the summary tab is marked with "*".
            Assert.Contains("1) Resumo *", tela);
        }

        // Behind that gate: "Avançar" and the date are shown as the layout would, then the confirm runs.
        [Fact]
        public void J15_AvancarConfirmaEEnviaOPedido()
        {
            using (var nuvem = new Nuvem())
            {
                Viagem(c => c.DominioNuvem = nuvem.Endereco);
                Pedido();
                Abre();
                C("tab 1");
                C("tap Detalhar");
                // Revela shows the confirm bar and the date picker, which are hidden otherwise.
                cel.Revela("brconfirmar", 2);
                cel.Revela("startDatePicker", 1);
                var retorno = DateTime.Today.AddDays(20);
                C("date startDatePicker " + DateTime.Today.ToString("dd/MM/yyyy"));
                Assert.Contains(">> ALERTA Confirmação: Deseja confirmar o pedido? [Sim] [Não]", C("tap Avançar"));
                // A return date of today is refused.
                Assert.Contains("Favor Verificar Data Retorno", C("Sim"));
                C("OK");
                C("date startDatePicker " + retorno.ToString("dd/MM/yyyy"));
                // With no client on the order, confirming is refused.
                using (var b = cel.Banco()) b.Execute("update pedido set idcliente = 0");
                C("tap Avançar");
                Assert.Contains("Favor Selecionar Um Cliente", C("Sim"));
                C("OK");
                using (var b = cel.Banco()) b.Execute("update pedido set idcliente = 1");
                C("tap Avançar");
                // With client and date restored, the confirmation goes through.
                C("Sim");

                var pedido = Linha<Conexao.pedido>(1);
                Assert.Equal(("CONFIRMADO", retorno), (pedido.status, pedido.data_retorno));
                // The chosen return date is also kept as the trip's DataUltimoRetorno, which J14
                // then reads as the default.
                Assert.Equal(retorno, Linha<Conexao.config_sistema>(1).DataUltimoRetorno);
                var recibo = File.ReadAllText(Compartilhados().Single());
                foreach (var parte in new[] { "LOJA TESTE", "NOVO PEDIDO", "Pedido: " + Numero, "CAMISA POLO", R(53), retorno.ToString("dd/MM/yyyy"), "OBRIGADO" })
                    Assert.Contains(parte, recibo);
                // The confirmed order is posted to pedidonovosac and marked as sent.
                Assert.Contains(nuvem.Linhas("pedidonovosac"), l => l.ToJsonString().Contains(Numero.ToString()));
                Assert.Equal("SIM", Linha<Conexao.pedido>(1).nuvematualizada);
            }
        }

        /// <summary>
        /// Confirming from the summary for each receipt paper type writes a receipt to the outbox
        /// and logs a print request.
        /// </summary>
        [Theory]
        [InlineData("59")]
        [InlineData("80")]
        [InlineData("80G")]
        [InlineData("80GVDT")]
        public void J16_ConfirmarGravaECompartilhaOComprovante(string papel)
        {
            Viagem(c => c.TipoReciboImpressora = papel);
            Pedido();
            using (var b = cel.Banco())
            {
                b.CreateTable<Conexao.contas_receber>();
                // 100 owed minus 60 paid leaves a debt of 40, printed under "Saldo Devedor".
                b.Insert(new Conexao.contas_receber { id_cliente_firebird = 77, valor = 100, valor_quitado = 60, recebido = "NAO" });
            }
            Abre();
            C("tab 1");
            var tela = C("tap Confirmar");

            Assert.Contains("=== CompartilharPDF", tela);
            var pedido = Linha<Conexao.pedido>(1);
            // The default return date (today + 45) is stored on the order and on config_sistema.
            Assert.Equal(("CONFIRMADO", DateTime.Today.AddDays(45)), (pedido.status, pedido.data_retorno));
            Assert.Equal(DateTime.Today.AddDays(45), Linha<Conexao.config_sistema>(1).DataUltimoRetorno);
            var recibo = File.ReadAllText(Compartilhados().Single());
            foreach (var parte in new[] { "LOJA TESTE", "NOVO PEDIDO", "JOAO", "Pedido: " + Numero, "77 - MARIA SILVA", "CAMISA POLO", R(53), DateTime.Today.AddDays(45).ToString("dd/MM/yyyy"), "*** Saldo Devedor ***\n" + R(40), "OBRIGADO" })
                Assert.Contains(parte, recibo);
            // Only the 80G variants print the client's CPF line.
            if (papel.StartsWith("80G")) Assert.Contains("CPF : 999\n", recibo);
            // Every type except 59 prints the backup line, wrapped in the control characters
            // shown.
            if (papel != "59") Assert.Contains("\u000Fbackup pedido impresso:\n:200001:100002\u0012", recibo);
            Assert.Contains("Imprimir Comprovante", File.ReadAllText(Path.Combine(cel.Casa, "Xamarin.Essentials.log")));
        }

        [Fact]
        public void J16_SemPrecoPedeOValorEConfirmaDepois()
        {
            Viagem();
            Pedido();
            // BERMUDA loses its price, so confirming must first ask for one.
            using (var b = cel.Banco()) b.Execute("update itenspedido set valorunit = 0 where idgrade = 2000");
            Abre();
            C("tab 1");

            Assert.Contains(">> PERGUNTA Produto Sem Preço!: Digite o valor unitário do produto:BERMUDA JEANS", C("tap Confirmar"));
            // The typed 27,5 is saved, but the order stays DIGITADO until Confirm is tapped again.
            Assert.Contains("clique no botão CONFIRMAR novamente.", C("27,5"));
            C("OK");
            Assert.Equal(27.5, Item(2000).valorunit);
            Assert.Equal("DIGITADO", Linha<Conexao.pedido>(1).status);
            Assert.Contains("=== CompartilharPDF", C("tap Confirmar"));
        }

        [Fact]
        public void J16_SemClienteOuComDataDeHojeNaoConfirma()
        {
            // Each refusal leaves the order DIGITADO.
            Viagem();
            Pedido();
            Abre();
            C("tab 1");
            C("date startDatePicker " + DateTime.Today.ToString("dd/MM/yyyy"));
            Assert.Contains("Favor Verificar Data Retorno", C("tap Confirmar"));
            C("OK");
            using (var b = cel.Banco()) b.Execute("update pedido set idcliente = 0");
            Assert.Contains("Favor Selecionar Um Cliente", C("tap Confirmar"));
            C("OK");
            Assert.Equal("DIGITADO", Linha<Conexao.pedido>(1).status);
        }

        // J16 up to the PDF page, for the jobs that start there.
        string Confirmado(Action<Conexao.config_sistema> ajuste = null)
        {
            // Seeds, opens the order and confirms it; returns the CompartilharPDF screen.
            Viagem(ajuste);
            Pedido();
            Abre();
            C("tab 1");
            return C("tap Confirmar");
        }

        [Theory]
        [InlineData("80")]
        [InlineData("59")]
        public void J17_PdfDoPedidoEPromissoria(string papel)
        {
            // The promissory note takes creditor name and CPF from config_sistema and writes the
            // 53,00 total in words.
            Confirmado(c => { c.Proissoria_Credor = "LOJA TESTE LTDA"; c.Proissoria_CPF = "111.444.777-35"; c.TipoReciboImpressora = papel; });
            C("tap Promissória");
            var promissoria = File.ReadAllText(Compartilhados().Last());
            foreach (var parte in new[] { "Promissória", "LOJA TESTE LTDA", "111.444.777-35", "cinquenta e três reais", "Emitente (Devedor): MARIA SILVA" })
                Assert.Contains(parte, promissoria);
            Assert.Contains("Função Não Ativa No Momento!", C("tap Re-Imprimir"));
            C("OK");

            // Answering Yes writes pedido.pdf to the outbox and returns home. Its text is read
            // back with PdfPig; words come out joined, hence "RETORNO" directly followed by the
            // date.
            Assert.Contains("=== MainPage", C("tap Sim"));
            var pdf = Path.Combine(cel.Casa, "outbox", "pedido.pdf");
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            using (var documento = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                var texto = string.Concat(documento.GetPages().Select(p => p.Text));
                var retorno = DateTime.Today.AddDays(45).ToString("dd/MM/yyyy");
                foreach (var parte in new[] { "LOJA TESTE", "Pedido: " + Numero, "MARIA SILVA", "CAMISA POLO", "BERMUDA JEANS", R(53), "RETORNO" + retorno, "OBRIGADO", "Retorno" + retorno })
                    Assert.Contains(parte, texto);
            }
            Assert.Contains("Compartilhar PDF", File.ReadAllText(Path.Combine(cel.Casa, "Xamarin.Essentials.log")));
        }

        /// <summary>
        /// With SincronizaAutomatico on, answering No on the PDF page still posts the order to the
        /// cloud.
        /// </summary>
        [Fact]
        public void J17_ComSincronizacaoAutomaticaEnviaOPedido()
        {
            using (var nuvem = new Nuvem())
            {
                Confirmado(c => { c.SincronizaAutomatico = "SIM"; c.DominioNuvem = nuvem.Endereco; });
                C("tap Não");

                Assert.Contains(nuvem.Linhas("pedidonovosac"), l => l.ToJsonString().Contains(Numero.ToString()));
                Assert.Equal("SIM", Linha<Conexao.pedido>(1).nuvematualizada);
            }
        }

        [Fact]
        public void J18_PedidoConfirmadoReimprimeOComprovante()
        {
            Viagem();
            Pedido("CONFIRMADO");
            // A confirmed order with its own return date, which the reprinted receipt must show.
            using (var b = cel.Banco()) b.Execute("update pedido set data_retorno = ?", DateTime.Today.AddDays(30));
            Abre();
            var tela = C("tap Visualizar Pedido");
            Assert.Contains("=== TabConfirmaPedido", tela);
            // Viewing a confirmed order hides the barcode field, the Confirm button and the
            // add-kit action.
            Assert.DoesNotContain("#EditPesquisaproduto:", tela);
            Assert.DoesNotContain("[Confirmar]", C("tab 1"));
            Assert.DoesNotContain("Adicionar Kit Personalizado", C("tab 2"));
            C("tab 0");
            C("tap compartilhar.png");

            var recibo = File.ReadAllText(Compartilhados().Single());
            Assert.Contains("CAMISA POLO", recibo);
            Assert.Contains(DateTime.Today.AddDays(30).ToString("dd/MM/yyyy"), recibo);
        }

        /// <summary>
        /// Editing a confirmed order reopens it as DIGITADO and marks it not sent. It also tells
        /// the cloud to drop it by posting a DELETADO status row.
        /// </summary>
        [Fact]
        public void J19_EditarReabreOPedidoEApagaNaNuvem()
        {
            using (var nuvem = new Nuvem())
            {
                Viagem(c => c.DominioNuvem = nuvem.Endereco);
                Pedido("CONFIRMADO");
                Abre();
                var tela = C("tap Editar Pedido");

                Assert.Contains("=== TabConfirmaPedido", tela);
                Assert.Contains(nuvem.Linhas("status"), l => (string)l["Id"] == Numero.ToString() && (string)l["Status"] == "DELETADO");
                Assert.Contains("[Confirmar]", C("tab 1"));
                var pedido = Linha<Conexao.pedido>(1);
                Assert.Equal(("DIGITADO", "NAO"), (pedido.status, pedido.nuvematualizada));
                // Nothing is left queued as not sent to the cloud.
                using (var b = cel.Banco()) Assert.Empty(b.Table<Conexao.pedidosnaoatualizadosnuvem>());
            }
        }
    }
}
