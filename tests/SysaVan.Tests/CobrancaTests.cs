/*
 * End-to-end tests for the order-collection flow: each test drives the app by text commands
 * through a Celular instance, whose Comando returns the current screen as text. Assertions then
 * check that text, the rows in the local database, the rows posted to a Nuvem test server, and the
 * files written to the share outbox or to library logs under cel.Casa. Every test seeds the
 * database first (Semeia, then optionally MaisPedido or DuasContas) and only afterwards boots the
 * app with Liga or AbreCobranca. The read-back helpers open a fresh connection on each call, so
 * they always see what the app has committed by then.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace SysaVan.Tests
{
    /// <summary>Collection of last trip's orders (Cobrança): from the home screen to the closed order.</summary>
    public class CobrancaTests : IDisposable
    {
        /// <summary>
        /// A new phone per test instance, since xUnit builds the class for every test; Dispose
        /// releases it afterwards.
        /// </summary>
        readonly Celular cel = new Celular();
        /// <summary>
        /// Receives every command and the screen it produced, so a failing test shows the whole
        /// path it took.
        /// </summary>
        readonly ITestOutputHelper saida;

        public CobrancaTests(ITestOutputHelper saida) => this.saida = saida;

        public void Dispose() => cel.Dispose();

        // One client (Ana) with order 501 from the last trip: 4 of product 10 (code 123456) and 2 of product 20, at 10.00.
        void Semeia(Action<Conexao.config_sistema> ajuste = null, string status = "CONFIRMADO")
        {
            // The caller's ajuste runs last, so it can override the default list order and the
            // seller name set here.
            cel.Config(c => { c.OrdemListaPedidosCobranca = "NOME"; c.nomevendedor = "Beto"; ajuste?.Invoke(c); });
            // Tables are created before inserting because the seed runs before the app has started
            // and built its schema.
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.clientes>();
                banco.CreateTable<Conexao.pedido>();
                banco.CreateTable<Conexao.itenspedido>();
                banco.CreateTable<Conexao.produto>();
                banco.CreateTable<Conexao.gradeproduto>();
                // Commission 10 is the rate behind the 5 or 6 commission figures expected in the
                // summary and payment tests.
                banco.Insert(new Conexao.clientes { nome = "Ana", idclientefirebird = 70, endereco = "Rua A", bairro = "Centro", cidade = "Pedra Azul", uf = "MG", cep = "", porcent_comissao = 10 });
                // idcliente 1 relies on this client being the first row in a fresh clientes table;
                // idpedidofirebird 501 is the number the screens show and the one items are linked
                // by.
                banco.Insert(new Conexao.pedido { idcliente = 1, status = status, origem_ao_importar = "CONFIRMADO", idpedidofirebird = 501, data_retorno = DateTime.Today });
                banco.Insert(new Conexao.produto { descricao = "Blusa", idprodutofirebird = 10, preco = 10 });
                banco.Insert(new Conexao.produto { descricao = "Calca", idprodutofirebird = 20, preco = 10 });
                // Each grade carries the barcode that the scan tests type, and idgradefirebird is
                // what the items reference through idgrade.
                banco.Insert(new Conexao.gradeproduto { codbarras = "123456", idgradefirebird = 100, idprodutofirebird = 10 });
                banco.Insert(new Conexao.gradeproduto { codbarras = "654321", idgradefirebird = 200, idprodutofirebird = 20 });
                // Items point to the order through idpedido = 501, the idpedidofirebird value and
                // not the local row Id; quantvendida equals quantconferida, so nothing starts out
                // returned. Totals: 4×10 + 2×10 = 60.
                banco.Insert(new Conexao.itenspedido { idpedido = 501, idproduto = 10, idgrade = 100, iditemfirebird = 1001, codbarrasgrade = "123456", descricaoproduto = "Blusa", quantconferida = 4, quantvendida = 4, valorunit = 10 });
                banco.Insert(new Conexao.itenspedido { idpedido = 501, idproduto = 20, idgrade = 200, iditemfirebird = 1002, codbarrasgrade = "654321", descricaoproduto = "Calca", quantconferida = 2, quantvendida = 2, valorunit = 10 });
            }
        }

        // Another client with one order of the trip, in the given state.
        void MaisPedido(int id, string nome, string status, double pepino = 0)
        {
            using (var banco = cel.Banco())
            {
                // idclientefirebird is offset by 100 so it cannot clash with the seeded client's
                // 70.
                banco.Insert(new Conexao.clientes { nome = nome, idclientefirebird = id + 100, endereco = "", bairro = "", cidade = "", uf = "", cep = "" });
                // The client count is the Id of the client inserted just above, on the condition
                // that no client row was deleted; pepino feeds the amount shown in the Pepino
                // popup.
                banco.Insert(new Conexao.pedido { idcliente = banco.Table<Conexao.clientes>().Count(), status = status, origem_ao_importar = "CONFIRMADO", idpedidofirebird = id, totalpepino = pepino });
            }
        }

        Conexao.pedido Pedido501()
        {
            // First throws if the order is gone, which makes a deleted order fail the test loudly.
            using (var banco = cel.Banco())
                return banco.Table<Conexao.pedido>().First(p => p.idpedidofirebird == 501);
        }

        Conexao.itenspedido[] Itens501()
        {
            // Ordering by Id keeps insertion order, so index 0 is always Blusa and index 1 is
            // Calca.
            using (var banco = cel.Banco())
                return banco.Table<Conexao.itenspedido>().Where(i => i.idpedido == 501).OrderBy(i => i.Id).ToArray();
        }

        /// <summary>
        /// Returns an empty string when the log was never written, so an assertion on an action
        /// that never happened fails on content instead of throwing.
        /// </summary>
        string Registro(string arquivo) => File.Exists(Path.Combine(cel.Casa, arquivo)) ? File.ReadAllText(Path.Combine(cel.Casa, arquivo)) : "";

        // Home → Cobrança → the order of Ana → "Cobrar Pedido": TabFechaPedido on its first tab.
        string AbreCobranca()
        {
            // Boots only after seeding; the app reads its configuration and data at start.
            cel.Liga();
            Passo("tap Cobrança");
            // Picks the first row of the list; with the default NOME order and a single order,
            // that is the seeded order 501.
            Passo("item 0");
            return Passo("tap Cobrar Pedido");
        }

        // One command line; the screen it returns also goes to the test output.
        string Passo(string linha)
        {
            var tela = cel.Comando(linha);
            // The screen is logged before it is returned, so a failing assertion still has its
            // screen in the output.
            saida.WriteLine("> " + linha + "\n" + tela);
            return tela;
        }

        [Fact]
        public void J20_FiltersSortAndPopupMenu()
        {
            // Ordering by ID puts order 499 ahead of 501 even though that client's name sorts
            // after the seeded one's.
            Semeia(c => c.OrdemListaPedidosCobranca = "ID");
            MaisPedido(499, "Zeca", "CONFIRMADO");
            // Four orders in the other states check that each filter selects by status: FECHADO
            // and TRANSFERIDO under Fechado, PEPINO under Pepino.
            MaisPedido(502, "Bia", "FECHADO");
            MaisPedido(503, "Caio", "TRANSFERIDO");
            MaisPedido(504, "Duda", "PEPINO", 15);
            cel.Liga();

            var tela = Passo("tap Cobrança");
            Assert.Contains("Pedidos Cobrança", tela);
            // Both ids appear in the list text, so comparing where they appear checks the sort
            // order.
            Assert.True(tela.IndexOf("499 ") < tela.IndexOf("501 "), tela);
            Assert.DoesNotContain("Bia", tela);
            tela = Passo("tap Fechado");
            Assert.Contains("Bia", tela);
            Assert.Contains("Caio", tela);
            Assert.DoesNotContain("Ana", tela);
            tela = Passo("tap Pepino");
            // Only 504 is PEPINO, so the list has exactly one row.
            Assert.Contains("item 0) 504", tela);
            Assert.DoesNotContain("item 1)", tela);

            tela = Passo("item 0");
            Assert.Contains("=== PopMenuCobranca", tela);
            // The popup for a pepino order shows its amount and offers editing, but not collecting
            // it again.
            Assert.Contains("Pepino R$15", tela);
            Assert.Contains("[Editar Pedido]", tela);
            Assert.DoesNotContain("[Cobrar Pedido]", tela);
        }

        [Fact]
        public void J21_CobrarOpensTheFourTabsWithoutUncheckedItems()
        {
            Semeia();
            using (var banco = cel.Banco())
                banco.Insert(new Conexao.itenspedido { idpedido = 501, idproduto = 20, idgrade = 200, descricaoproduto = "Meia", quantconferida = 0 });

            var tela = AbreCobranca();

            Assert.Contains("=== TabFechaPedido", tela);
            Assert.Contains("abas: 0) Pedido *  1) Resumo  2) Pgto  3) Menu", tela);
            Assert.DoesNotContain("Meia", tela);
            // Two rows instead of three: opening the page removes the unconferred row from the
            // database, not just from the screen.
            Assert.Equal(2, Itens501().Length);
        }

        [Fact]
        public void J22_VerNoMapaHandsTheAddressToTheLauncher()
        {
            Semeia();
            cel.Liga();
            Passo("tap Cobrança");
            Passo("item 0");

            Assert.Contains("=== GerenciadorDePedidos", Passo("tap Ver No Mapa"));
            // The map launch is read from the Xamarin.Essentials log: the address parts are joined
            // with '+' into a geo query.
            Assert.Contains("Launcher.OpenAsync\tgeo:0,0?q=Rua+A+Centro+Pedra+Azul+MG", Registro("Xamarin.Essentials.log"));
        }

        [Fact]
        public void J23_TransferSetsTheDateAndSendsT()
        {
            using var nuvem = new Nuvem();
            // Transfer needs the permission flag; the cloud address and seller id are what the
            // transfer upload uses.
            Semeia(c => { c.PermissaoTransferirPedido = "SIM"; c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 3; });
            cel.Liga();
            Passo("tap Cobrança");
            Passo("item 0");
            Assert.Contains("Confirma a transferência do pedido?", Passo("tap Transferir Pedido"));
            Assert.Contains("=== TransferiPedido", Passo("Sim"));
            Passo("date startDatePicker 20/03/2027");

            Passo("tap brconfirmar");

            var pedido = Pedido501();
            Assert.Equal("TRANSFERIDO", pedido.status);
            Assert.Equal(new DateTime(2027, 3, 20), pedido.data_retorno);
            // The transfer is posted to the pedidotransferidosac collection with the order number
            // as _id.
            Assert.Contains(nuvem.Linhas("pedidotransferidosac"), r => (string)r["_id"] == "501");
        }

        [Fact]
        public void J23_TransferRefusedWithReturnedItems()
        {
            Semeia(c => c.PermissaoTransferirPedido = "SIM");
            using (var banco = cel.Banco())
                banco.Execute("update itenspedido set quantdevolvida = 1 where Id = 1");
            cel.Liga();
            Passo("tap Cobrança");
            Passo("item 0");
            Passo("tap Transferir Pedido");
            Passo("Sim");

            Assert.Contains("Ação Negada, Existe Registro Na Quant Devolvida", Passo("tap brconfirmar"));
            // The refusal leaves the order untouched.
            Assert.Equal("CONFIRMADO", Pedido501().status);
        }

        [Fact]
        public void J24_EditarReopensAClosedOrderAndUndoesItsReceipt()
        {
            using var nuvem = new Nuvem();
            // Starts from a closed order that has a receipt paying one receivable of 8 through
            // recebimentomult.
            Semeia(c => { c.PermissaoEditarPedido = "SIM"; c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 3; }, "FECHADO");
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.recebimentomult>();
                banco.CreateTable<Conexao.contas_receber>();
                banco.Insert(new Conexao.recebimentomult { idrecebimentomult = 9999999, idpedidoquitadojunto = 501, valorvale = 8 });
                banco.Insert(new Conexao.contas_receber { id_cliente_firebird = 70, valor = 8, valor_quitado = 8, recebido = "SIM", id_recebimento_mult = 9999999 });
            }
            cel.Liga();
            Passo("tap Cobrança");
            Passo("tap Fechado");
            Passo("item 0");

            var tela = Passo("tap Editar Pedido");

            Assert.Contains("=== TabFechaPedido", tela);
            Assert.Equal("CONFIRMADO", Pedido501().status);
            using (var banco = cel.Banco())
            {
                // Reopening removes the receipt, resets the receivable to unpaid with nothing
                // settled, queues nothing for upload, and marks the order DELETADO in the cloud
                // status collection.
                Assert.Empty(banco.Table<Conexao.recebimentomult>());
                var conta = banco.Table<Conexao.contas_receber>().Single();
                Assert.Equal(("NAO", 0.0), (conta.recebido, conta.valor_quitado));
                Assert.Empty(banco.Table<Conexao.pedidosnaoatualizadosnuvem>());
            }
            Assert.Contains(nuvem.Linhas("status"), r => (string)r["Id"] == "501" && (string)r["Status"] == "DELETADO");
        }

        [Fact]
        public void J25_CodeMovesOneToReturnedAndErrorsSound()
        {
            Semeia();
            AbreCobranca();

            var tela = Passo("type EditPesquisaproduto 654321");
            // One scan of Calca moves one unit from sold to returned: entregue 2, brinde 0,
            // devolvido 1. The list narrows to the scanned item and shows the letter bars.
            Assert.Contains("item 0) 654321 | Calca | E | 2 | B | 0 | D | 1", tela);
            Assert.DoesNotContain("Blusa", tela);
            Assert.Contains("[A]", tela);
            Assert.Equal((1.0, 1.0), (Itens501()[1].quantvendida, Itens501()[1].quantdevolvida));
            // The letter bar B filters by initial and brings Blusa back.
            Assert.Contains("Blusa", Passo("tap B"));

            // The second scan returns the last sold unit (sold 0, returned 2), so the third hits
            // the limit and changes nothing.
            Passo("type EditPesquisaproduto 654321");
            tela = Passo("type EditPesquisaproduto 654321");
            Assert.Contains("Quantidade Máxima Atingida! 654321", tela);
            Assert.Equal(0.0, Itens501()[1].quantvendida);
            Assert.DoesNotContain("Quantidade Máxima", Passo("tap Fechar"));
            // The error message shows the code after the page has cut it, not the 13 digits that
            // were typed.
            Assert.Contains("Código Não Localizado! 89482913000", Passo("type EditPesquisaproduto 7894829130005"));
            // Two errors, two sounds: one line in the audio player's log for each.
            Assert.Equal(2, Registro("Plugin.SimpleAudioPlayer.log").Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);

            // The description search matches a prefix of the name.
            tela = Passo("type EditPesquisaprodutodesc Calc");
            Assert.Contains("Calca", tela);
            Assert.DoesNotContain("Blusa", tela);
        }

        [Fact]
        public void J26_HandEnteredReturnAndItsChecks()
        {
            Semeia();
            AbreCobranca();
            // Tapping a row opens the manual quantity page for that item.
            Assert.Contains("=== QuantManualDevOuBrinde", Passo("item 0"));

            // 5 is more than the 4 conferred, so it is refused.
            Assert.Contains("Favor Verificar Quantidades!", Passo("type EditQuantidade 5"));
            Passo("OK");
            Passo("type EditQuantidade 3");
            var tela = Passo("tap Confirmar");

            Assert.Contains("=== TabFechaPedido", tela);
            Assert.Contains("Blusa | E | 4 | B | 0 | D | 3", tela);
            // Returning 3 of 4 leaves 1 sold; quantconferida is unchanged.
            Assert.Equal((1.0, 3.0, 4.0), (Itens501()[0].quantvendida, Itens501()[0].quantdevolvida, Itens501()[0].quantconferida));
        }

        [Fact]
        public void J27_DevolverTodosReturnsEveryItem()
        {
            Semeia();
            AbreCobranca();
            Assert.Contains("=== DevolverTodosItensFechamento", Passo("tap Dev Todos"));

            var tela = Passo("tap Sim");

            Assert.Contains("=== TabFechaPedido", tela);
            // Each item ends with nothing sold and its whole conferred quantity returned.
            Assert.All(Itens501(), i => Assert.Equal((0.0, i.quantconferida), (i.quantvendida, i.quantdevolvida)));
        }

        [Fact]
        public void J28_CameraScansAreStagedThenApplied()
        {
            Semeia();
            AbreCobranca();
            Passo("tab 3");
            Assert.Contains("=== LancaItensLeitorCodBarras", Passo("tap Lançar Itens Cod. Barras"));

            Assert.Contains("LEITOR", Passo("tap Câmera"));
            // A camera read asks for confirmation, then returns to the reader; the empty command
            // shows the staged list.
            Assert.Contains("Confirmar Lanaçamento Do Item?: Blusa ", Passo("123456"));
            Assert.Contains("LEITOR", Passo("Sim"));
            Assert.Contains("123456 Blusa", Passo(""));
            Passo("tap Leitor Externo");
            // An unknown code is reported and nothing is staged.
            Assert.Contains("Item Não Encontrado!", Passo("type EditCodigo 999999"));
            Passo("OK");
            var tela = Passo("tap Atualizar o Fechamento");

            Assert.Contains("=== FechamentoPedido", tela);
            // Applying the staged scan of Blusa returns one unit: sold 3, returned 1.
            Assert.Equal((3.0, 1.0), (Itens501()[0].quantvendida, Itens501()[0].quantdevolvida));
            Passo("back");
            Passo("tap Atualizar o Fechamento");
            // Coming back and applying again leaves the same numbers, so staged scans are applied
            // only once.
            Assert.Equal((3.0, 1.0), (Itens501()[0].quantvendida, Itens501()[0].quantdevolvida));
        }

        [Fact]
        public void J29_ResumoTotalsCommissionAndOldDebts()
        {
            Semeia();
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.contas_receber>();
                // An open receivable of 30 is what shows as Total Pepino.
                banco.Insert(new Conexao.contas_receber { id_cliente_firebird = 70, valor = 30, recebido = "NAO" });
            }
            AbreCobranca();
            Passo("type EditPesquisaproduto 654321");

            var tela = Passo("tab 1");
            // After one Calca is returned: total 60, returned 10, sale 50, which is 50/60 =
            // 83.33%; commission 10% of 50 = 5; net 50 − 5 = 45.
            Assert.Contains("Total Pedido\nR$ 60,00\nTotal Devolvido\nR$ 10,00\nTotal Venda\nR$ 50,00 - 83,33%\nComissão\nR$ 5,00 - 10%\nTotal Líquido\nR$ 45,00", tela);
            // Net 45 plus the old debt of 30 gives 75 with pepino.
            Assert.Contains("Total Pepino\nR$ 30,00\nTotal Com Pepino\nR$ 75,00", tela);

            Passo("tab 3");
            Assert.Contains("Nova Comissão", Passo("tap Alterar Comissão Cliente"));
            Passo("20");
            // At 20%, the commission on 50 is 10 and the net is 40, and the new rate is saved on
            // the client.
            Assert.Contains("Comissão\nR$ 10,00 - 20%\nTotal Líquido\nR$ 40,00", Passo("tab 1"));
            using (var banco = cel.Banco())
                Assert.Equal(20, banco.Table<Conexao.clientes>().First().porcent_comissao);
        }

        [Fact]
        public void J30_DetailedSummaryFiltersAndSharesIt()
        {
            Semeia();
            AbreCobranca();
            Passo("type EditPesquisaproduto 654321");
            Passo("tab 1");

            var tela = Passo("tap Detalhar");
            Assert.Contains("=== ResumoFechamentoPedido", tela);
            Assert.Contains("Blusa", tela);
            // The Devolvidos filter keeps only items with a returned quantity, here Calca alone.
            tela = Passo("tap Devolvidos");
            Assert.Contains("Calca", tela);
            Assert.DoesNotContain("Blusa", tela);

            Assert.Contains("Gostaria de imprimir ou compartilhar?", Passo("tap btimprimircompartilhar"));
            Passo("Sim");
            // Shares are numbered in order; this first one holds the filtered list, not the full
            // order.
            var texto = File.ReadAllText(Path.Combine(cel.Casa, "outbox", "share-0001.txt"));
            Assert.Contains("Calca", texto);
            Assert.DoesNotContain("Blusa", texto);
            Assert.Contains("=== TabFechaPedido", Passo("tap Voltar"));
        }

        [Fact]
        public void J31_PaymentClosesTheOrderAndWritesItsRows()
        {
            Semeia();
            AbreCobranca();
            Passo("tab 2");
            // Digits are typed as cents: 3000 shows as R$ 30,00. Net 60 − 6 commission = 54, so 24
            // is left.
            Assert.Contains("Total Restante\nR$ 24,00", Passo("type EditDinheiro 3000"));
            Passo("type EditCartao 2400");

            Assert.Contains("=== PerguntaPedidoNovoAutomatico", Passo("tap Confirmar"));

            var pedido = Pedido501();
            // Paid in full with 30 cash and 24 card: the order closes today with commission 6 and
            // totalvenda stored as the net 54, marked as not yet uploaded.
            Assert.Equal(("FECHADO", 30.0, 24.0, 6.0, 54.0, "NAO", DateTime.Today), (pedido.status, pedido.totaldinheiro, pedido.totalcartao, pedido.valorcomissao, pedido.totalvenda, pedido.nuvematualizada, pedido.datafechamento));
            using (var banco = cel.Banco())
            {
                // Each payment method writes one row tied to the order, and methods left empty
                // write none.
                Assert.Equal(30, banco.Table<Conexao.dinheiro>().Single(d => d.origem == "PEDIDO" && d.numeroorigem == 501).valor);
                Assert.Equal(24, banco.Table<Conexao.cartaobancario>().Single(d => d.origem == "PEDIDO" && d.numeroorigem == 501).valor);
                Assert.Empty(banco.Table<Conexao.cheque>());
            }
        }

        [Fact]
        public void J32_YesQueuesTheNextOrderAndHomeOpensIt()
        {
            Semeia(c => c.PermissaoGerarPedidoNovo = "SIM");
            AbreCobranca();
            Passo("tab 2");
            // 5400 pays exactly the net of 54, so the order closes without pepino.
            Passo("type EditDinheiro 5400");
            Passo("tap Confirmar");

            var tela = Passo("tap Sim");

            Assert.Contains("=== ConsultaKitsPersonalizados", tela);
            // Answering yes queues the order with type F and opens the kits page for the next
            // order.
            using (var banco = cel.Banco())
                Assert.Equal("F", banco.Table<Conexao.pedidosnaoatualizadosnuvem>().Single(p => p.idpedido == 501).tipo);
        }

        [Fact]
        public void J32_NoSendsTheClosedOrderToTheCloud()
        {
            using var nuvem = new Nuvem();
            // With automatic sync on, answering no uploads the closed order right away.
            Semeia(c => { c.SincronizaAutomatico = "SIM"; c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 3; });
            AbreCobranca();
            Passo("tab 2");
            Passo("type EditDinheiro 5400");
            Passo("tap Confirmar");

            var tela = Passo("tap Não");

            saida.WriteLine(tela);
            // Both the payment and the closed items reach the cloud, keyed by the order number.
            Assert.Contains(nuvem.Linhas("pgtorecebidosac"), r => (string)r["_id"] == "501");
            Assert.Contains(nuvem.Linhas("itenspedidofechadosac"), r => (string)r["_id"] == "501");
        }

        [Theory]
        [InlineData("80", "123456 - Blusa -----------------  4")]
        [InlineData("59", "123456 - Blusa \nQuant.: 4")]
        public void J33_ClosingReceiptIsShared(string largura, string linhaItem)
        {
            // The receipt width setting picks the layout: one line per item at 80, and the
            // quantity on its own line at 59.
            Semeia(c => c.TipoReciboImpressora = largura, "FECHADO");
            using (var banco = cel.Banco())
                banco.Execute("update pedido set totalvenda = 54, valorcomissao = 6, totaldinheiro = 54");
            cel.Liga();
            Passo("tap Cobrança");
            Passo("tap Fechado");
            Passo("item 0");
            Passo("tap Visualizar Pedido");

            // Returning all items is disabled when viewing a closed order.
            Assert.Contains("[Dev Todos] #btdevolvertodos (desativado)", Passo("show"));
            Assert.Contains("Gostaria de imprimir ou compartilhar o fechamento?", Passo("tap btimprimircompartilharpedido"));
            Passo("Sim");

            var texto = File.ReadAllText(Path.Combine(cel.Casa, "outbox", "share-0001.txt"));
            Assert.Contains("FECHAMENTO PEDIDO", texto);
            Assert.Contains(linhaItem, texto);
            // The receipt's payment lines come from the stored totals: commission 6, net 54, all
            // in cash.
            Assert.Contains("Total Venda : R$ 60,00\nTotal Comissao : R$ 6,00\nTotal Liquido : R$ 54,00\nForma Do Recebimento : \nDinheiro : R$ 54,00", texto);
        }

        [Fact]
        public void GerarPix_PaidPixComesBackAsDepositAndCloses()
        {
            using var nuvem = new Nuvem();
            // Pix needs a key and the cloud address that creates and checks the charge.
            Semeia(c => { c.DominioNuvem = nuvem.Endereco; c.ChavePixAleatoria = "chave-1"; });
            AbreCobranca();
            Passo("tab 2");
            Passo("type EditDinheiro 1999");

            // Cash 19,99 out of 54 leaves 34,01, which prefills the Pix amount.
            Assert.Contains("entrada #EditValorPix: \"R$ 34,01\"", Passo("tap Gerar Pix"));
            Passo("tap Gerar");
            var tx = (string)nuvem.Linhas("pix").Single()["txid"];
            Assert.Equal("34.01", (string)nuvem.Linhas("pix").Single()["Valor"]);
            // Marks the charge as paid on the test server, the way a real payment would.
            new System.Net.Http.HttpClient().PostAsync(nuvem.Endereco + "/teste/pix/pagar?tx=" + tx, null).Result.EnsureSuccessStatusCode();
            Assert.Contains("Pagamento Realizado Com Sucesso!", Passo("tap Verificar Pagamento"));

            var tela = Passo("OK");
            Assert.Contains("2) Pgto *", tela);
            Assert.Contains("entrada #EditDinheiro: \"R$ 19,99\"", tela);
            // The paid Pix comes back as the deposit amount, which brings the remainder to zero,
            // so Confirmar closes the order normally.
            Assert.Contains("entrada #EditDeposito: \"R$ 34,01\"", tela);
            Assert.Contains("Total Restante\nR$ 0,00", tela);
            Assert.Contains("=== PerguntaPedidoNovoAutomatico", Passo("tap Confirmar"));
            Assert.Equal(("FECHADO", 19.99, 34.01), (Pedido501().status, Pedido501().totaldinheiro, Pedido501().totaldeposito));
        }

        [Fact]
        public void J31_RemainderClosesAsPepinoOnlyWhenAccepted()
        {
            Semeia();
            AbreCobranca();
            Passo("tab 2");
            // 40,10 paid out of 54 leaves 13,90 unpaid, which triggers the pepino question.
            Passo("type EditDinheiro 4010");

            Assert.Contains("Deseja fechar o pedido com pepino?", Passo("tap Confirmar"));
            // Declining keeps the order open and every control enabled.
            Assert.DoesNotContain("(desativado)", Passo("Não"));
            Assert.Equal("CONFIRMADO", Pedido501().status);
            Passo("tap Confirmar");
            Passo("Sim");

            // Accepting closes as PEPINO, with the unpaid 13,90 recorded as totalpepino.
            Assert.Equal(("PEPINO", 13.9, 40.1), (Pedido501().status, Pedido501().totalpepino, Pedido501().totaldinheiro));
        }

        [Fact]
        public void J31_OverPaymentIsRefused()
        {
            Semeia();
            AbreCobranca();
            Passo("tab 2");
            // 54,06 is six cents above the net of 54.
            Passo("type EditCheque 5406");

            Assert.Contains("Valor de Pagamento Acima Do Pedido.", Passo("tap Confirmar"));
            Passo("OK");
            Assert.Equal("CONFIRMADO", Pedido501().status);
            using (var banco = cel.Banco())
            {
                // Table created here, because the refused payment may never have created it.
                banco.CreateTable<Conexao.cheque>();
                Assert.Empty(banco.Table<Conexao.cheque>());
            }
        }

        // Old receivables of Ana: 20 and 30 open, so with "use pepino" the order (net 54) settles up to 104.
        void DuasContas()
        {
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.contas_receber>();
                banco.Insert(new Conexao.contas_receber { id_cliente_firebird = 70, valor = 20, recebido = "NAO" });
                banco.Insert(new Conexao.contas_receber { id_cliente_firebird = 70, valor = 30, recebido = "NAO" });
            }
        }

        [Fact]
        public void J31_UsePepinoSettlesTheOldReceivables()
        {
            Semeia();
            DuasContas();
            AbreCobranca();
            // Net 54 plus old debts of 20 and 30 gives 104.
            Assert.Contains("Total Com Pepino\nR$ 104,00", Passo("tab 1"));
            Passo("check RadiButonSimUtilizarPepino");
            Assert.Contains("Total Restante\nR$ 104,00", Passo("tab 2"));
            // 80 paid: 54 covers the order and 26 goes to the debts, oldest first, which is 20 in
            // full and 6 of the 30; 104 − 80 = 24 stays as pepino.
            Passo("type EditDinheiro 8000");

            Assert.Contains("Deseja fechar o pedido com pepino?", Passo("tap Confirmar"));
            Assert.Contains("=== PerguntaPedidoNovoAutomatico", Passo("Sim"));

            Assert.Equal(("PEPINO", 24.0, 80.0), (Pedido501().status, Pedido501().totalpepino, Pedido501().totaldinheiro));
            using (var banco = cel.Banco())
            {
                var recebimento = banco.Table<Conexao.recebimentomult>().Single();
                // One receipt of 26 links the order to the client, and both receivables point to
                // it.
                Assert.Equal((9999999, 26.0, 501, 70), (recebimento.idrecebimentomult, recebimento.valorvale, recebimento.idpedidoquitadojunto, recebimento.idcliente));
                var contas = banco.Table<Conexao.contas_receber>().OrderBy(c => c.Id).ToArray();
                Assert.All(contas, c => Assert.Equal(("SIM", 9999999), (c.recebido, c.id_recebimento_mult)));
                Assert.Equal(new[] { 20.0, 6.0 }, contas.Select(c => c.valor_quitado));
                // The receipt is queued for upload as type P.
                Assert.Contains(banco.Table<Conexao.pedidosnaoatualizadosnuvem>(), q => q.tipo == "P" && q.idrecebmult == 9999999);
            }
        }

        [Fact]
        public void J31_UsePepinoPaymentMustBeAboveTheNet()
        {
            Semeia();
            DuasContas();
            AbreCobranca();
            Passo("tab 1");
            Passo("check RadiButonSimUtilizarPepino");
            Passo("tab 2");
            // 54 only covers the net, so with pepino in use it is refused as not above the order.
            Passo("type EditDinheiro 5400");

            var tela = Passo("tap Confirmar");

            Assert.Contains("Valor pagamento menor ou igual ao pedido", tela);
            Assert.Equal("CONFIRMADO", Pedido501().status);
            using (var banco = cel.Banco())
                Assert.All(banco.Table<Conexao.contas_receber>(), c => Assert.Equal("NAO", c.recebido));
        }

        [Fact]
        public void J26_GiftCannotExceedWhatIsLeftAfterReturns()
        {
            Semeia();
            using (var banco = cel.Banco())
                banco.Execute("update itenspedido set quantdevolvida = 3, quantvendida = 1 where Id = 1");
            AbreCobranca();
            Passo("item 0");
            Passo("check RadiButonBrinde");

            Assert.Contains("Quantidade Não Pode Ser Maior Que a Confirmada!", Passo("type EditQuantidade 2"));
            Passo("OK");
            Assert.Contains("Blusa | E | 4 | B | 1 | D | 3", Passo("type EditQuantidade 1"));
            // The gift comes out of the sold quantity: sold 0, gift 1.
            Assert.Equal((0.0, 1.0), (Itens501()[0].quantvendida, Itens501()[0].quantbrinde));
        }

        [Fact]
        public void J26_EntregueIsBoundByTheSpareLoad()
        {
            // With this flag, a delivered quantity may go beyond the conferred one, up to the
            // spare load of the grade.
            Semeia(c => c.Usa_QuantTotalCargaNova = "SIM");
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.itens_carga>();
                banco.Insert(new Conexao.itens_carga { Id_grade = 100, quant_nao_reg_ped = 3 });
            }
            AbreCobranca();
            Passo("item 0");
            Passo("check RadiButonEntregue");

            // Conferred 4 plus spare 3 allows at most 7, so 8 is refused; 3 is below what is
            // already conferred and sold.
            Assert.Contains("Quantidade Superior Permitida!", Passo("type EditQuantidade 8"));
            Passo("OK");
            Assert.Contains("Quantidade Inferior Permitida!", Passo("type EditQuantidade 3"));
            Passo("OK");
            Passo("type EditQuantidade 6");

            Assert.Equal((6.0, 6.0), (Itens501()[0].quantconferida, Itens501()[0].quantvendida));
            using (var banco = cel.Banco())
            {
                // Delivering 6 uses 2 of the spare 3, leaving 1.
                Assert.Equal(1, banco.Table<Conexao.itens_carga>().Single().quant_nao_reg_ped);
                banco.Execute("update itenspedido set quantbrinde = 1, quantvendida = 5 where idgrade = 100");
            }
            Passo("item 0");
            Passo("check RadiButonEntregue");
            Passo("type EditQuantidade 7");
            // With 1 spare left the limit is 6 + 1 = 7; delivering 7 with 1 as a gift leaves 6
            // sold.
            Assert.Equal((7.0, 6.0), (Itens501()[0].quantconferida, Itens501()[0].quantvendida));
        }

        [Fact]
        public void LegacyFechamentoPedidoReturnsByCodeAndSummarises()
        {
            Semeia();
            AbreCobranca();
            Passo("tab 3");
            Passo("tap Lançar Itens Cod. Barras");
            // The older closing screen, reached without applying scans, uses Ent, Bri and Dev
            // column labels.
            Assert.Contains("=== FechamentoPedido", Passo("tap Voltar Sem Atualizar"));

            Assert.Contains("Calca | Ent | 2 | Bri | 0 | Dev | 1", Passo("type EditPesquisaproduto 654321"));
            // Payment is blocked until the summary has been shown.
            Assert.Contains("Pagamento apenas após o resumo.", Passo("tap btpagamentos"));
            Passo("OK");
            var tela = Passo("tap Avançar");
            Assert.Contains("=== ResumoFechamentoPedido", tela);
            // Same figures as the tab summary after one Calca is returned: 50, 5 and 45.
            Assert.Contains("Total Venda\nR$ 50,00\nComissão\nR$ 5,00\nTotal Líquido\nR$ 45,00", tela);
            // Back from the summary lands on the Resumo tab.
            Assert.Contains("1) Resumo *", Passo("tap Voltar"));
        }

        [Fact]
        public void LegacyPagamentoFechamentoClosesTheOrder()
        {
            Semeia();
            AbreCobranca();
            Passo("tab 3");
            Passo("tap Lançar Itens Cod. Barras");
            Passo("tap Voltar Sem Atualizar");
            Passo("type EditPesquisaproduto 654321");
            Passo("tap Avançar");
            // ResumoFechamentoPedido.Tela.cs builds the "Avançar" frame hidden: it is shown as the layout would.
            cel.Revela("btresumo", 2);
            var tela = Passo("tap Avançar");
            Assert.Contains("=== PagamentoFechamento", tela);
            // Net 45 − 40 cash = 5 left.
            Assert.Contains("Total Restante\nR$ 5,00", Passo("type EditDinheiro 4000"));
            Passo("type EditCheque 490");

            // A 4,90 cheque leaves 0,10, which is enough to ask about pepino.
            Assert.Contains("Deseja fechar o pedido com pepino?", Passo("tap Confirmar"));
            Assert.Contains("=== PerguntaPedidoNovoAutomatico", Passo("Sim"));
            var pedido = Pedido501();
            // Closed as PEPINO with the 0,10 remainder, commission 5 and totalvenda stored as the
            // net 45.
            Assert.Equal(("PEPINO", 40.0, 4.9, 0.1, 5.0, 45.0, "NAO", DateTime.Today), (pedido.status, pedido.totaldinheiro, pedido.totalcheque, pedido.totalpepino, pedido.valorcomissao, pedido.totalvenda, pedido.nuvematualizada, pedido.datafechamento));
            using (var banco = cel.Banco())
            {
                Assert.Equal(40, banco.Table<Conexao.dinheiro>().Single(d => d.origem == "PEDIDO" && d.numeroorigem == 501).valor);
                Assert.Equal(4.9, banco.Table<Conexao.cheque>().Single(d => d.origem == "PEDIDO" && d.numeroorigem == 501).valor);
            }
        }

        [Fact]
        public void J29_ClientWithoutCommissionTakesThePracaTier()
        {
            Semeia();
            using (var banco = cel.Banco())
            {
                // A client commission of 0 makes the tier table decide the rate.
                banco.Execute("update clientes set porcent_comissao = 0");
                banco.CreateTable<Conexao.praca>();
                banco.Insert(new Conexao.praca { porcentagem_comissao01 = 5, porcentagem_comissao02 = 15, porcentagem_comissao03 = 20, valor_comissao01 = 50, valor_comissao03 = 100 });
            }
            AbreCobranca();

            // A total of 60 lies between the tier values 50 and 100 and gets the middle rate: 15%
            // of 60 = 9, net 51.
            Assert.Contains("Comissão\nR$ 9,00 - 15%\nTotal Líquido\nR$ 51,00", Passo("tab 1"));
        }

        [Fact]
        public void J32_WithoutPermissionTheNextOrderIsRefused()
        {
            Semeia(c => c.PermissaoGerarPedidoNovo = "NAO");
            AbreCobranca();
            Passo("tab 2");
            Passo("type EditDinheiro 5400");
            Passo("tap Confirmar");

            Assert.Contains("Ação Negada! Sem Permissão", Passo("tap Sim"));
            // The refusal sends the app back to the home page and creates no new order.
            Assert.Contains("=== MainPage", Passo("OK"));
            using (var banco = cel.Banco())
                Assert.Empty(banco.Table<Conexao.pedidonovoautomatico>());
        }

        [Fact]
        public void J25_QuantityPanelReturnsUpToWhatWasSold()
        {
            // Own labels (PROPRIO): a 13-digit scan is cut at the page's defaults, start 1, 11 digits.
            Semeia(c => { c.AbreTelaQuantNoBipe = "SIM"; c.TipoCodBarrasUsado = "PROPRIO"; });
            AbreCobranca();

            // With the panel enabled, a scan opens the quantity entry for the item instead of
            // returning one unit at once.
            Assert.Contains("Blusa\nQuant. Para Adicionar Em Devolvido\nentrada #Editaddquant", Passo("type EditPesquisaproduto 123456"));
            // 5 is more than the 4 sold, so the panel refuses it and nothing changes.
            Assert.Contains("Quantidade Máxima Atingida! 123456", Passo("type Editaddquant 5"));
            Assert.Equal(4.0, Itens501()[0].quantvendida);

            Passo("tap Fechar");
            Passo("type EditPesquisaproduto 123456");
            Assert.Contains("Blusa | E | 4 | B | 0 | D | 3", Passo("type Editaddquant 3"));
            // Returning 3 leaves 1 sold.
            Assert.Equal((1.0, 3.0), (Itens501()[0].quantvendida, Itens501()[0].quantdevolvida));

            Passo("type EditPesquisaproduto 7894829130005");
            Assert.Contains("Código Não Localizado! 89482913000", Passo("type Editaddquant 1"));
            Passo("tap Fechar");
            Passo("type EditPesquisaproduto 1000001234567");
            // This 13-digit own-label scan, after the cut described above, finds Blusa and returns
            // the last unit.
            Assert.Contains("Blusa | E | 4 | B | 0 | D | 4", Passo("type Editaddquant 1"));
        }

        [Fact]
        public void J33_OpenOrderSharesTheOrderReceipt()
        {
            Semeia();
            AbreCobranca();

            Assert.Contains("Gostaria de imprimir ou compartilhar o pedido?", Passo("tap btimprimircompartilharpedido"));
            Passo("Sim");

            var texto = File.ReadAllText(Path.Combine(cel.Casa, "outbox", "share-0001.txt"));
            Assert.Contains("RE-IMPRESSAO PEDIDO CONFIRMADO\nVendedor:Beto", texto);
            // Totals on the order receipt: quantity 4 + 2 = 6, two items, total 60.
            Assert.Contains("T. Quant.: 6 / T. Itens : 2\nTotal Pedido : R$ 60,00", texto);

            // The same receipt from the closing screen (FechamentoPedido).
            Passo("tab 3");
            Passo("tap Lançar Itens Cod. Barras");
            Assert.Contains("=== FechamentoPedido", Passo("tap Atualizar o Fechamento"));
            Passo("tap btimprimircompartilhar");
            Passo("Sim");
            // The second share in the same test writes the next numbered file.
            Assert.Contains("RE-IMPRESSAO PEDIDO CONFIRMADO\nVendedor:Beto", File.ReadAllText(Path.Combine(cel.Casa, "outbox", "share-0002.txt")));
        }
    }
}
