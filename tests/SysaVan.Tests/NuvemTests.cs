/*
 * Exercises the app's cloud jobs end to end. Each test sets config_sistema and seeds the device's
 * SQLite tables through Celular, drives the screens with text commands, then checks both the
 * device database and the rows the Nuvem server stored. The shared nuvem starts from the shipped
 * seed, while tests that need other server data start their own Nuvem with a seed change and point
 * DominioNuvem at it. Nuvem.Linhas rereads the server's data file on every call, so each assertion
 * sees what the server holds after the commands ran. Tests whose job ends by closing the app run a
 * whole command list through Processo and then check CodigoSaida.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>The cloud jobs, each against the cloud stand-in started on a loopback port.</summary>
    public class NuvemTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh device and a fresh server, because xUnit builds a new instance of
        /// the class for every test and calls Dispose after it.
        /// </summary>
        readonly Celular cel = new Celular();
        readonly Nuvem nuvem = new Nuvem();

        /// <summary>
        /// The device is disposed first, then the shared server. Servers that a test starts itself
        /// are disposed by their using statement before this runs.
        /// </summary>
        public void Dispose() { cel.Dispose(); nuvem.Dispose(); }

        [Fact]
        public void J43_ImportaCargaNovaEFechaOApp()
        {
            // Changes the client of the second seeded pedido to 599. The assertion below expects
            // pedido 802 to arrive with idcliente 0 after this change.
            using var outra = new Nuvem(d => d["pedidos"][1]["IdCliente"] = "599");
            // IdBkpSeg starts at 4 so the end of the test can see it become 5.
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = outra.Endereco; c.IdBkpSeg = 4; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.pedido>();
                // A local pedido that the server does not have. Its absence afterwards shows that
                // the import replaces the device's pedidos instead of merging with them.
                banco.Insert(new Conexao.pedido { idpedidofirebird = 4444, status = "FECHADO", origem_ao_importar = "CONFIRMADO" });
            }

            // Each string is one command, run in order: open the menu, choose the job, confirm,
            // answer the Sim and OK dialogs, then show the final screen. The whole output comes
            // back as one string.
            var saida = cel.Processo("tap Menu", "tap Importar Carga Nuvem", "tap Confirmar", "Sim", "OK", "show");

            Assert.Contains(">> ALERTA Sucesso!!!: O Aplicativo Será Fechado Para Atualizar Os Dados Favor Reabrir", saida);
            // The job ends by closing the app, so a nonzero exit code is expected instead of a
            // return to MainPage.
            Assert.NotEqual(0, cel.CodigoSaida);
            // A backup database file must be left under cel.Casa/.local/share.
            Assert.True(File.Exists(Path.Combine(cel.Casa, ".local", "share", "4siswebsacbkpseguranca.db3")));
            using (var banco = cel.Banco())
            {
                // Sorted "id status" strings make the comparison independent of row order. Pedido
                // 4444 is gone and only the server's three pedidos remain.
                Assert.Equal(new[] { "790 PEPINO", "801 CONFIRMADO", "802 CONFIRMADO" }, banco.Table<Conexao.pedido>().ToList().Select(p => p.idpedidofirebird + " " + p.status).OrderBy(x => x));
                Assert.Equal(new[] { "101 CONFIRMADO", "102 DIGITADO" }, banco.Table<Conexao.carga>().ToList().Select(c => c.Id_firebird + " " + c.Status).OrderBy(x => x));
                Assert.Equal(3, banco.Table<Conexao.clientes>().Count());
                // Pedido 802 ends with idcliente 0 after the 599 change above.
                Assert.Equal(0, banco.Table<Conexao.pedido>().Single(p => p.idpedidofirebird == 802).idcliente);
                Assert.Equal(new[] { "KIT VERAO", "PADRAO" }, banco.Table<Conexao.kit_personalizados>().ToList().Select(k => k.identificacao_kit).OrderBy(x => x));
                var config = banco.Table<Conexao.config_sistema>().Single();
                Assert.Equal("NAO", config.ViagemFinalizada);
                // IdBkpSeg moved from 4 to 5.
                Assert.Equal(5, config.IdBkpSeg);
            }
        }

        [Fact]
        public void J43_VersaoNovaNoServidorNaoApagaNada()
        {
            // A server VersaoMobile of 200 makes the import refuse with the new-version alert.
            using var outra = new Nuvem(d => d["config"][0]["VersaoMobile"] = "200");
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = outra.Endereco; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.pedido>();
                banco.Insert(new Conexao.pedido { idpedidofirebird = 4444, status = "FECHADO", origem_ao_importar = "CONFIRMADO" });
            }
            // After Liga starts the app, the commands are sent one at a time with Comando so each
            // dialog's text can be checked.
            cel.Liga();
            cel.Comando("tap Menu");
            cel.Comando("tap Importar Carga Nuvem");
            cel.Comando("tap Confirmar");

            Assert.Contains(">> ALERTA Ação Negada!: Existe Uma Nova Versão Do Sistema", cel.Comando("Sim"));
            cel.Comando("OK");

            // After OK, the Xamarin.Essentials log under cel.Casa must mention youtube.
            Assert.Contains("youtube", File.ReadAllText(Path.Combine(cel.Casa, "Xamarin.Essentials.log")));
            // The refused import leaves the local pedido 4444 in place.
            using (var banco = cel.Banco())
                Assert.Equal(4444, banco.Table<Conexao.pedido>().Single().idpedidofirebird);
        }

        /// <summary>
        /// A clientes row with every address and contact field filled, so that sends which copy
        /// client fields into cloud rows have data. The pedidos below refer to it as idcliente 1.
        /// </summary>
        static Conexao.clientes Cliente(int firebird, string nome) => new Conexao.clientes
        {
            nome = nome, idclientefirebird = firebird, endereco = "RUA DAS FLORES", numero = "10", complemento = "CASA", bairro = "CENTRO", cidade = "SAO PAULO",
            uf = "SP", cep = "01001-000", referencia = "", cpf = "111.111.111-11", obs = "", Telefone = "1133334444", celular = "11999990001",
            ReferenciaComercial = "", TelefoneReferenciaComercial = "",
        };

        /// <summary>
        /// Joins, sorted and comma-separated, the Status of every server status row with this Tipo
        /// and Id. For example, a new pedido sent with its items gives "ITENSNOVO,NOVO", and no
        /// matching rows give an empty string.
        /// </summary>
        string Status(string tipo, string id) => string.Join(",", nuvem.Linhas("status")
            .Where(s => (string)s["Tipo"] == tipo && (string)s["Id"] == id).Select(s => (string)s["Status"]).OrderBy(x => x));

        [Fact]
        public void J41_EnviaPedidoNovoEReenviaAFila()
        {
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = nuvem.Endereco; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.clientes>(); banco.CreateTable<Conexao.pedido>(); banco.CreateTable<Conexao.itenspedido>(); banco.CreateTable<Conexao.dinheiro>();
                banco.CreateTable<Conexao.recebimentomult>(); banco.CreateTable<Conexao.contas_receber>(); banco.CreateTable<Conexao.clientesalterados>();
                // The queue table. Each row names a pedido (tipo F or T) or a receipt (tipo P),
                // and all three rows below must be drained by the send.
                banco.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                banco.Insert(Cliente(501, "MARIA SILVA"));
                // Pedido 5001 is the one typed into editpedido below. Pedidos 801 and 802 have
                // matching queue rows further down.
                banco.Insert(new Conexao.pedido { idpedidofirebird = 5001, idcliente = 1, idcarga = 102, status = "CONFIRMADO", origem_ao_importar = "DIGITADO", nuvematualizada = "NAO", totalvenda = 51.8 });
                banco.Insert(new Conexao.itenspedido { idpedido = 5001, idproduto = 201, idgrade = 301, quantconferida = 2, valorunit = 25.9 });
                banco.Insert(new Conexao.pedido { idpedidofirebird = 801, idcliente = 1, idcarga = 101, status = "FECHADO", origem_ao_importar = "CONFIRMADO", nuvematualizada = "NAO", totalvenda = 77.7 });
                banco.Insert(new Conexao.itenspedido { idpedido = 801, iditemfirebird = 901, idproduto = 201, idgrade = 301, quantdevolvida = 1 });
                // The 77.7 cash recorded for 801 is the value the pgtorecebidosac row must carry.
                banco.Insert(new Conexao.dinheiro { numeroorigem = 801, valor = 77.7 });
                banco.Insert(new Conexao.pedido { idpedidofirebird = 802, idcliente = 1, idcarga = 101, status = "TRANSFERIDO", origem_ao_importar = "CONFIRMADO", nuvematualizada = "NAO" });
                banco.Insert(new Conexao.recebimentomult { idrecebimentomult = 9001, idcliente = 503, valordinheiro = 45.5, status = "FINALIZADO" });
                banco.Insert(new Conexao.contas_receber { id_recebimento_mult = 9001, id_recebimento_firebird = 1001, valor = 45.5, valor_quitado = 45.5, recebido = "SIM" });
                // Client 1 is marked as changed and not yet sent, so the server should record it
                // as CLIENTEALTERADO.
                banco.Insert(new Conexao.clientesalterados { idclientesqlite = "1", atualizadonuvem = "NAO" });
                banco.Insert(new Conexao.pedidosnaoatualizadosnuvem { idpedido = 801, tipo = "F" });
                banco.Insert(new Conexao.pedidosnaoatualizadosnuvem { idpedido = 802, tipo = "T" });
                banco.Insert(new Conexao.pedidosnaoatualizadosnuvem { idrecebmult = 9001, tipo = "P" });
            }
            cel.Liga();
            cel.Comando("tap Menu");
            // editpedido and edittipo name what Teste Envio Nuvem sends: pedido 5001 as tipo N,
            // which the server records as NOVO plus ITENSNOVO.
            cel.Comando("type editpedido 5001");
            cel.Comando("type edittipo N");

            Assert.Contains("=== MainPage", cel.Comando("tap Teste Envio Nuvem"));

            Assert.Equal("ITENSNOVO,NOVO", Status("p", "5001"));
            // The queued 801 (tipo F) yields two rows, FECHADO and PAGAMENTO.
            Assert.Equal("FECHADO,PAGAMENTO", Status("p", "801"));
            Assert.Equal("TRANSFERIDO", Status("p", "802"));
            Assert.Equal("CONTARECEBIDA", Status("r", "9001"));
            // Tipo c is recorded with the local id 1 taken from clientesalterados.
            Assert.Equal("CLIENTEALTERADO", Status("c", "1"));
            Assert.Equal("MARIA SILVA", (string)nuvem.Linhas("pedidonovosac").Single()["CliNome"]);
            Assert.Equal("77.7", (string)nuvem.Linhas("pgtorecebidosac").Single()["valor"]);
            using (var banco = cel.Banco())
            {
                // Every pedido, including those that went through the queue, ends marked SIM, and
                // the queue is empty.
                Assert.All(banco.Table<Conexao.pedido>(), p => Assert.Equal("SIM", p.nuvematualizada));
                Assert.Empty(banco.Table<Conexao.pedidosnaoatualizadosnuvem>());
            }
        }

        [Fact]
        public void J42_VerificaSincronizacaoEnviaSoOQueFalta()
        {
            // The server already holds a FECHADO status for 801, so verification must send only
            // 5001 and 802.
            using var outra = new Nuvem(d => d["status"] = new JsonArray(new JsonObject { ["IdVendedor"] = "7", ["Tipo"] = "p", ["Id"] = "801", ["Status"] = "FECHADO" }));
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = outra.Endereco; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.clientes>(); banco.CreateTable<Conexao.pedido>(); banco.CreateTable<Conexao.itenspedido>();
                banco.CreateTable<Conexao.carga>(); banco.CreateTable<Conexao.praca>();
                banco.Insert(new Conexao.carga { Id_firebird = 101, Status = "CONFIRMADO" });
                banco.Insert(new Conexao.carga { Id_firebird = 102, Status = "DIGITADO" });
                banco.Insert(new Conexao.praca { idpracafirebird = 3, nome = "CENTRO" });
                banco.Insert(Cliente(501, "MARIA SILVA"));
                banco.Insert(new Conexao.pedido { idpedidofirebird = 5001, idcliente = 1, idcarga = 102, status = "CONFIRMADO", origem_ao_importar = "DIGITADO", nuvematualizada = "NAO" });
                banco.Insert(new Conexao.itenspedido { idpedido = 5001, idproduto = 201, idgrade = 301, quantconferida = 2, valorunit = 25.9 });
                banco.Insert(new Conexao.pedido { idpedidofirebird = 801, idcliente = 1, idcarga = 101, status = "FECHADO", origem_ao_importar = "CONFIRMADO", nuvematualizada = "NAO" });
                banco.Insert(new Conexao.pedido { idpedidofirebird = 802, idcliente = 1, idcarga = 101, status = "TRANSFERIDO", origem_ao_importar = "CONFIRMADO", nuvematualizada = "NAO" });
            }
            cel.Liga();
            cel.Comando("tap Menu");

            // The verification job sends what the server's status rows lack, then returns to
            // MainPage.
            Assert.Contains("=== MainPage", cel.Comando("tap Verificar Sincronização Nuvem"));

            // This local Status hides the class helper. It reads this test's own server, outra,
            // and filters by Id only.
            string Status(string id) => string.Join(",", outra.Linhas("status").Where(s => (string)s["Id"] == id).Select(s => (string)s["Status"]).OrderBy(x => x));
            Assert.Equal("ITENSNOVO,NOVO", Status("5001"));
            Assert.Equal("TRANSFERIDO", Status("802"));
            // There is still a single FECHADO row, so 801 was not sent again, and no closed-order
            // items reached itenspedidofechadosac.
            Assert.Equal("FECHADO", Status("801"));
            Assert.Empty(outra.Linhas("itenspedidofechadosac"));
            using (var banco = cel.Banco())
            {
                Assert.All(banco.Table<Conexao.pedido>(), p => Assert.Equal("SIM", p.nuvematualizada));
                Assert.Empty(banco.Table<Conexao.pedidosnaoatualizadosnuvem>());
                // The date of the last verification is stored. Only the day is compared, so the
                // result does not depend on the time of day.
                Assert.Equal(DateTime.Today, banco.Table<Conexao.config_sistema>().Single().DataUltimaVerificacaoNuvem.Date);
            }
        }

        /// <summary>
        /// Wraps one JSON row in a one-element array tagged with _vendedor 7 and the given _id.
        /// This is the shape in which the test seeds the rows the device is to get back.
        /// </summary>
        static JsonArray Enviado(string id, string json)
        {
            var linha = JsonNode.Parse(json).AsObject();
            linha["_vendedor"] = "7"; linha["_id"] = id;
            return new JsonArray(linha);
        }

        [Fact]
        public void J44_RestauraOTrabalhoDoAparelho()
        {
            // The server holds rows for everything the device sent on this trip. The device below
            // has only two CONFIRMADO pedidos, and the import must rebuild the rest from these
            // rows.
            using var outra = new Nuvem(d =>
            {
                d["itenspedidofechadosac"] = Enviado("801", @"{""IdPedido"":""801"",""IdItemFirebird"":""901"",""QuantDev"":""1"",""QuantBri"":""0"",""StatusPedido"":""FECHADO"",""TotalPepinoPedido"":""0"",
                    ""TotalVendaPedido"":""51.8"",""TotalComissaoPedido"":""5.18"",""TotalDinheiroPedido"":""51.8"",""TotalChequePedido"":""0"",""TotalCartaoPedido"":""0"",""TotalDepositoPedido"":""0""}");
                d["pgtorecebidosac"] = Enviado("801", @"{""IdPedido"":""801"",""tipo"":""D"",""valor"":""51.8""}");
                d["pedidonovosac"] = Enviado("5001", @"{""IdPedido"":""5001"",""DataRetorno"":""15/01/2025 00:00:00"",""IdCliente"":""1"",""CliNome"":""MARIA SILVA"",""CliEndereco"":""RUA DAS FLORES"",
                    ""CliNumero"":""10"",""CliComplemento"":""CASA"",""CliBairro"":""CENTRO"",""CliCidade"":""SAO PAULO"",""CliUF"":""SP"",""CliCep"":""01001-000"",""CliReferencia"":""VAZIO"",
                    ""CliCPF"":""111.111.111-11"",""CliObs"":""VAZIO"",""IdCarga"":""102"",""TotalVenda"":""51.8"",""TotalBrinde"":""0"",""IdClienteFirebird"":""501"",""Telefone"":""1133334444"",""Celular"":""11999990001""}");
                d["itenspedidonovosac"] = Enviado("5001", @"{""IdPedido"":""5001"",""IdItemFirebird"":""0"",""IdProduto"":""201"",""IdGrade"":""301"",""QuantEnt"":""2"",""QuantBri"":""0"",""IdCarga"":""102"",""ValorUnit"":""25.9""}");
                d["multreceb"] = Enviado("9001", @"{""IdRecebMult"":""9001"",""IdCliente"":""503"",""ValorDinheiro"":""45.5"",""ValorCheque"":""0"",""ValorCartao"":""0"",""ValorDeposito"":""0"",
                    ""ValorVale"":""0"",""IdRecebimento"":""1001"",""ValorQuitado"":""45.5""}");
                d["clientesalterados"] = Enviado("1", @"{""Idclientesqlite"":""1"",""Idclientefirebird"":""501"",""Nome"":""MARIA SILVA"",""Endereco"":""RUA NOVA"",""Numero"":""10""}");
                d["pedidotransferidosac"] = Enviado("802", @"{""IdPedido"":""802"",""NovaDataRetorno"":""15/02/2025 00:00:00""}");
            });
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = outra.Endereco; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.clientes>(); banco.CreateTable<Conexao.pedido>(); banco.CreateTable<Conexao.itenspedido>(); banco.CreateTable<Conexao.contas_receber>();
                banco.Insert(Cliente(501, "MARIA SILVA"));
                // Pedidos 801 and 802 start CONFIRMADO and unsynced. The server rows must turn
                // them into FECHADO and TRANSFERIDO.
                banco.Insert(new Conexao.pedido { idpedidofirebird = 801, idcliente = 1, idcarga = 101, status = "CONFIRMADO", origem_ao_importar = "CONFIRMADO", nuvematualizada = "NAO" });
                banco.Insert(new Conexao.pedido { idpedidofirebird = 802, idcliente = 1, idcarga = 101, status = "CONFIRMADO", origem_ao_importar = "CONFIRMADO", nuvematualizada = "NAO" });
                // Item 901 has quantconferida 3 and the server row has QuantDev 1. The assertion
                // below expects quantvendida 2, which matches 3 - 1.
                banco.Insert(new Conexao.itenspedido { idpedido = 801, iditemfirebird = 901, idproduto = 201, idgrade = 301, quantconferida = 3 });
                // An open PEPINO receivable 1001. The server's multreceb row (IdRecebimento 1001,
                // 45.5) must mark it received under receipt 9001.
                banco.Insert(new Conexao.contas_receber { id_recebimento_firebird = 1001, valor = 45.5, recebido = "NAO", tipoconta = "PEPINO" });
            }

            // This import also closes the app, so the output and the exit code are checked as in
            // the J43 import test.
            var saida = cel.Processo("tap Menu", "tap Importar Dados Carga Ativa Nuvem", "tap Confirmar Atualização", "OK", "show");

            Assert.Contains(">> ALERTA Sucesso!!!: O Aplicativo Será Fechado", saida);
            Assert.NotEqual(0, cel.CodigoSaida);
            using (var banco = cel.Banco())
            {
                var pedidos = banco.Table<Conexao.pedido>().ToList();
                // Pedido 5001 is recreated from pedidonovosac, and every pedido ends synced and
                // linked to local client 1.
                Assert.Equal(new[] { "5001 CONFIRMADO SIM 1", "801 FECHADO SIM 1", "802 TRANSFERIDO SIM 1" },
                    pedidos.Select(p => $"{p.idpedidofirebird} {p.status} {p.nuvematualizada} {p.idcliente}").OrderBy(x => x));
                // totaldinheiro of 801 matches TotalDinheiroPedido 51.8 from
                // itenspedidofechadosac.
                Assert.Equal(51.8, pedidos.Single(p => p.idpedidofirebird == 801).totaldinheiro);
                var itens = banco.Table<Conexao.itenspedido>().ToList();
                Assert.Equal(2, itens.Single(i => i.iditemfirebird == 901).quantvendida);
                Assert.Equal(2, itens.Single(i => i.idpedido == 5001).quantconferida);
                // Invariant formatting prints 51.8 with a dot whatever the current culture. There
                // is one cash row per source: pgtorecebidosac tipo D and multreceb.
                Assert.Equal(new[] { "PEDIDO 801 51.8", "RECEBIMENTO 9001 45.5" }, banco.Table<Conexao.dinheiro>().ToList().Select(x => FormattableString.Invariant($"{x.origem} {x.numeroorigem} {x.valor}")).OrderBy(x => x));
                var conta = banco.Table<Conexao.contas_receber>().Single();
                Assert.Equal(("SIM", 9001, 45.5), (conta.recebido, conta.id_recebimento_mult, conta.valor_quitado));
                Assert.Equal("FINALIZADO", banco.Table<Conexao.recebimentomult>().Single().status);
                // The single clientes row carries ReferenciaComercial MERCADO BOM, a value that
                // none of the rows set in this test supply.
                Assert.Equal("MERCADO BOM", banco.Table<Conexao.clientes>().Single().ReferenciaComercial);
                Assert.Equal("1 SIM", banco.Table<Conexao.clientesalterados>().ToList().Select(c => c.idclientesqlite + " " + c.atualizadonuvem).Single());
            }
        }

        [Fact]
        public void J56_ImportaKitNovoDaNuvem()
        {
            // The only local carga is 102 (DIGITADO), and the imported kit must be attached to it.
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = nuvem.Endereco; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.carga>();
                banco.Insert(new Conexao.carga { Id_firebird = 102, Status = "DIGITADO" });
            }
            cel.Liga();
            cel.Comando("tap Menu");

            // The job first lists the server's kits as choices, and item 0 picks KIT VERAO.
            Assert.Contains("item 0) KIT VERAO", cel.Comando("tap Importar Novo Kit Nuvem"));
            Assert.Contains(">> ALERTA Sucesso!!!: Kit Novo Importado", cel.Comando("item 0"));

            // After OK, the kit no longer appears in the output.
            Assert.DoesNotContain("KIT VERAO", cel.Comando("OK"));
            using (var banco = cel.Banco())
            {
                var kit = banco.Table<Conexao.kit_personalizados>().Single();
                // Expects kit 601 linked to carga 102, single-use, with one kit in the load.
                Assert.Equal((601, 102, "SIM", 1.0), (kit.Id_kit_firebird, kit.Id_carga, kit.utilizacao_unica, kit.quant_kit_na_carga));
                Assert.Equal(new[] { "201 302 2 25.9", "203 304 3 5.5" }, banco.Table<Conexao.itens_kit_personalizado>().ToList()
                    .Select(i => FormattableString.Invariant($"{i.Id_produto} {i.Id_grade} {i.quant_por_kit} {i.valor_unit}")).OrderBy(x => x));
                Assert.Equal(2, banco.Table<Conexao.produto>().Count());
                // Both kit products become carga items of carga 102.
                Assert.Equal(new[] { 102, 102 }, banco.Table<Conexao.itens_carga>().ToList().Select(i => i.id_carga_firebird));
            }
        }

        /// <summary>
        /// Runs once per culture. The shared PDF must print the total with that culture's decimal
        /// separator: 89,90 in pt-BR and 89.90 in en-US.
        /// </summary>
        [Theory]
        [InlineData("pt-BR", "89,90")]
        [InlineData("en-US", "89.90")]
        public void J59_CompartilhaPedidoDeOutraPracaEmPdf(string cultura, string valor)
        {
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = nuvem.Endereco; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.config_comissao>();
                banco.Insert(new Conexao.config_comissao { NomeEmpresa = "LOJA EXEMPLO" });
            }
            cel.Liga();
            // The culture is set through Send on the app's loop after Liga. CurrentCulture is held
            // per thread, so the change affects the app's own formatting.
            cel.Telefone.Laco.Send(_ => System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(cultura), null);
            cel.Comando("tap Menu");

            // Pedidos Fixos lists praças first, then the chosen praça's clients. tab 0 goes back
            // to the praça list.
            Assert.Contains("item 0) CENTRO", cel.Comando("tap Pedidos Fixos"));
            Assert.Contains("item 0) MARIA SILVA", cel.Comando("item 0"));
            Assert.Contains("item 0) CENTRO", cel.Comando("tab 0"));
            Assert.Contains("item 0) MARIA SILVA", cel.Comando("item 0"));
            Assert.Contains("=== CompartilharPDF", cel.Comando("item 0"));
            Assert.Contains("=== MainPage", cel.Comando("tap Sim"));

            // The shared PDF lands in cel.Casa/outbox. PdfPig extracts the text of every page, and
            // the pages are concatenated so parts can match anywhere in the document.
            using var pdf = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(cel.Casa, "outbox", "pedido.pdf"));
            var texto = string.Concat(pdf.GetPages().Select(p => p.Text));
            // The item lines, dashes included, are matched exactly as the text extraction joins
            // them.
            foreach (var parte in new[] { "LOJA EXEMPLO", "Praca:CENTRO", "Vendedor:JOAO VENDEDOR", "Pedido: 801", "30101 - CAMISETA BASICA M------- 03", "30301 - CALCA JEANS 42---------- 01", valor, "RETORNO2024-12-01", "Retorno2024-12-01" })
                Assert.Contains(parte, texto);
        }

        [Fact]
        public void J41_SemNuvemOPedidoFicaNaFila()
        {
            // The shared server is stopped first, so its address no longer answers and the send
            // fails.
            nuvem.Dispose();
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = nuvem.Endereco; });
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.pedido>();
                banco.Insert(new Conexao.pedido { idpedidofirebird = 802, status = "TRANSFERIDO", origem_ao_importar = "CONFIRMADO", nuvematualizada = "NAO" });
            }
            cel.Liga();
            cel.Comando("tap Menu");
            cel.Comando("type editpedido 802");
            // Pedido 802 is sent as tipo T.
            cel.Comando("type edittipo T");

            Assert.Contains("=== MainPage", cel.Comando("tap Teste Envio Nuvem"));

            using (var banco = cel.Banco())
            {
                // Nothing is marked as synced, and exactly one queue row, 802 T, remains.
                Assert.Equal("NAO", banco.Table<Conexao.pedido>().Single().nuvematualizada);
                Assert.Equal("802 T", banco.Table<Conexao.pedidosnaoatualizadosnuvem>().ToList().Select(f => f.idpedido + " " + f.tipo).Single());
            }
        }

        [Fact]
        public void J43_ViagemFinalizadaNoServidorNegaAImportacao()
        {
            // Both the server's vendedor row and the local config have ViagemFinalizada SIM.
            using var outra = new Nuvem(d => d["vendedores"][0]["ViagemFinalizada"] = "SIM");
            cel.Config(c => { c.id_vendedor = 7; c.DominioNuvem = outra.Endereco; c.ViagemFinalizada = "SIM"; });
            cel.Liga();
            cel.Comando("tap Menu");
            cel.Comando("tap Importar Carga Nuvem");

            // The refusal appears right after confirming.
            Assert.Contains(">> ALERTA Ação Negada!: Carga Atual No Servidor Finalizada", cel.Comando("tap Confirmar"));
            using (var banco = cel.Banco())
                Assert.Equal("SIM", banco.Table<Conexao.config_sistema>().Single().ViagemFinalizada);
        }

        [Fact]
        public void InicioRegistraOVendedorNaNuvem()
        {
            // VendedorAtualizado NAO is the only setup here. No command follows Liga.
            cel.Config(c => { c.VendedorAtualizado = "NAO"; c.id_vendedor = 7; c.DominioNuvem = nuvem.Endereco; });
            cel.Liga();

            // Starting the app alone stores one vendedoratualizado row for vendedor 7 and sets the
            // local flag to SIM.
            Assert.Equal("7", (string)nuvem.Linhas("vendedoratualizado").Single()["IdVendedor"]);
            using (var banco = cel.Banco())
                Assert.Equal("SIM", banco.Table<Conexao.config_sistema>().Single().VendedorAtualizado);
        }
    }
}
