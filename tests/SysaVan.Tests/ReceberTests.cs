/*
 * Drives the receivables and trip-expense screens through Celular's text commands, then checks the
 * device database and, in the cloud cases, the rows a Nuvem server stored. Contas seeds two open
 * accounts of Ana and one of Bruno. Avanca starts the app, opens Pepino/Cheque, ticks rows with
 * Seleciona and advances to payment. Recebidas instead seeds Ana's accounts as already received
 * and opens the Recebido list. Seleciona presses a row's button directly in the Xamarin.Forms
 * tree, on the app's loop. Money typed into entries is in cents, so 12000 becomes R$ 120,00.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xamarin.Forms;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>Receivables ("Pepino/Cheque") and trip expenses ("Despesas"), from the home screen.</summary>
    public class ReceberTests : IDisposable
    {
        /// <summary>
        /// A fresh device for each test, disposed after it.
        /// </summary>
        readonly Celular cel = new Celular();

        public void Dispose() => cel.Dispose();

        // Two open accounts of Ana (Centro, one from the last collection) and one of Bruno (Vila Nova).
        void Contas(Action<Conexao.config_sistema> ajuste = null)
        {
            cel.Config(ajuste);
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.clientes>();
                banco.CreateTable<Conexao.contas_receber>();
                banco.Insert(new Conexao.clientes { nome = "Ana", idclientefirebird = 1, endereco = "Rua A", bairro = "Centro" });
                banco.Insert(new Conexao.clientes { nome = "Bruno", idclientefirebird = 2, endereco = "Rua B", bairro = "Vila Nova" });
                // Account 501 is from the last collection and is already selecionado SIM. J34
                // expects opening the screen to clear that flag.
                banco.Insert(new Conexao.contas_receber { valor = 100, recebido = "NAO", id_cliente_firebird = 1, id_recebimento_firebird = 501, tipoconta = "PEPINO", pepinoultimacobranca = "SIM", selecionado = "SIM" });
                banco.Insert(new Conexao.contas_receber { valor = 80, recebido = "NAO", id_cliente_firebird = 1, id_recebimento_firebird = 502, tipoconta = "CHEQUE", pepinoultimacobranca = "NAO" });
                // Bruno's account is row 2 of the list, which is what J35's different-clients test
                // selects.
                banco.Insert(new Conexao.contas_receber { valor = 50, recebido = "NAO", id_cliente_firebird = 2, id_recebimento_firebird = 503, tipoconta = "PEPINO", pepinoultimacobranca = "NAO" });
            }
        }

        // The select button ("S") of row n of the list on screen, as the finger presses it.
        bool Seleciona(int n)
        {
            // Set inside the callback on the app's loop, then returned after Send.
            bool marcada = false;
            cel.Telefone.Laco.Send(_ =>
            {
                // Takes the first ListView among the descendants of the top page, in tree order.
                var lista = ((Page)cel.Telefone.Tela.Topo()).LogicalChildren.SelectMany(Descendentes).OfType<ListView>().First();
                // n indexes the cells TemplatedItems holds for the rows currently bound to the
                // list.
                var celula = (ViewCell)((ITemplatedItemsView<Cell>)lista).TemplatedItems[n];
                ((IButtonController)Descendentes(celula.View).OfType<Button>().Single()).SendClicked();
                // The row's single Image shows when the row is marked, so its visibility after the
                // click is the new state. Clicking the same row again unmarks it, as J34 checks.
                marcada = Descendentes(celula.View).OfType<Image>().Single().IsVisible;
            }, null);
            cel.Comando("show");
            return marcada;
        }

        /// <summary>
        /// A pre-order walk: the element itself, then each logical child's subtree in turn.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> Descendentes(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendentes));

        // The rows n of the list selected, then Avançar.
        string Avanca(params int[] linhas)
        {
            // Liga is called here, so callers seed data and config before calling Avanca and do
            // not start the app themselves.
            cel.Liga();
            cel.Comando("tap Pepino/Cheque");
            foreach (var n in linhas) Seleciona(n);
            return cel.Comando("tap Avançar");
        }

        [Fact]
        public void J34_BrowseFiltersAndSelects()
        {
            Contas();
            cel.Liga();

            var tela = cel.Comando("tap Pepino/Cheque");
            // Three rows, items 0 to 2, are listed at first.
            Assert.Contains("item 2)", tela);
            // Opening the screen clears every selecionado, including the SIM that Contas gave to
            // 501.
            using (var banco = cel.Banco())
                Assert.All(banco.Table<Conexao.contas_receber>(), c => Assert.Equal("NAO", c.selecionado));
            // Ult. Cob keeps only accounts from the last collection, which is just 501, so there
            // is no item 1.
            Assert.DoesNotContain("item 1)", cel.Comando("tap Ult. Cob"));
            Assert.Contains("Bruno", cel.Comando("tap Todos"));
            // With the B= prefix the search matches Bruno, whose bairro is Vila Nova, and not Ana.
            tela = cel.Comando("type EditPesquisareceberporcliente B=vila");
            Assert.Contains("Bruno", tela);
            Assert.DoesNotContain("Ana", tela);
            tela = cel.Comando("type EditPesquisareceberporcliente ana");
            Assert.Contains("item 1)", tela);
            Assert.DoesNotContain("Bruno", tela);
            // Clearing the search brings all rows back before selecting.
            cel.Comando("type EditPesquisareceberporcliente ");
            // Rows 1 and 0 are marked, then row 0 again to unmark it. Only 502 stays selected.
            Assert.True(Seleciona(1));
            Assert.True(Seleciona(0));
            Assert.False(Seleciona(0));
            using (var banco = cel.Banco())
                Assert.Equal(new[] { 502 }, banco.Table<Conexao.contas_receber>().Where(c => c.selecionado == "SIM").Select(c => c.id_recebimento_firebird));
        }

        [Fact]
        public void J35_ReceivesAndSpreadsThePaymentOverTheSelectedAccounts()
        {
            Contas();

            // Ana's rows 0 and 1 (100 + 80) give a total of R$ 180,00.
            var tela = Avanca(0, 1);
            Assert.Contains("=== PagamentoPepino", tela);
            Assert.Contains("R$ 180,00", tela);
            // 12000 is 120.00 in cash. With 30.00 by card, the remaining R$ 30,00 is shown (180 -
            // 120 - 30).
            cel.Comando("type EditDinheiro 12000");
            tela = cel.Comando("type EditCartao 3000");
            Assert.Contains("R$ 30,00", tela);
            Assert.Contains("=== MainPage ===", cel.Comando("tap Confirmar"));

            using (var banco = cel.Banco())
            {
                var receb = banco.Table<Conexao.recebimentomult>().Single();
                // One receipt, id 9999999, for client 1, holding the cash and card amounts.
                Assert.Equal((9999999, "FINALIZADO", 120d, 30d, 1), (receb.idrecebimentomult, receb.status, receb.valordinheiro, receb.valorcartao, receb.idcliente));
                Assert.Equal(120, banco.Table<Conexao.dinheiro>().Single(d => d.numeroorigem == 9999999 && d.origem == "RECEBIMENTO").valor);
                Assert.Equal(30, banco.Table<Conexao.cartaobancario>().Single(d => d.numeroorigem == 9999999).valor);
                var contas = banco.Table<Conexao.contas_receber>().OrderBy(c => c.id_recebimento_firebird).ToList();
                // In account order, the 150 paid covers all 100 of 501 and 50 of 502's 80, and
                // both are marked SIM. Bruno's 503 stays untouched.
                Assert.Equal(new[] { ("SIM", 100d), ("SIM", 50d), ("NAO", 0d) }, contas.Select(c => (c.recebido, c.valor_quitado)));
            }
        }

        [Fact]
        public void J35_SendsTheReceiptToTheCloudWhenSyncIsAutomatic()
        {
            using var nuvem = new Nuvem();
            // With SincronizaAutomatico SIM, confirming must send the receipt to the server at
            // once.
            Contas(c => { c.SincronizaAutomatico = "SIM"; c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 7; });
            Avanca(0, 1);
            // 18000 is the full 180.00, paid by deposit.
            cel.Comando("type EditDeposito 18000");

            var tela = cel.Comando("tap Confirmar");

            Assert.Contains("=== MainPage ===", tela);
            // One multreceb row per account, each quitting that account's full value.
            Assert.Equal(new[] { ("501", "100"), ("502", "80") }, nuvem.Linhas("multreceb").Select(r => ((string)r["IdRecebimento"], (string)r["ValorQuitado"])).OrderBy(r => r.Item1));
            // Because the receipt was sent directly, nothing is queued.
            using (var banco = cel.Banco())
                Assert.Empty(banco.Table<Conexao.pedidosnaoatualizadosnuvem>());
        }

        [Fact]
        public void J35_AccountsOfDifferentClientsAreRefused()
        {
            Contas();
            // Row 0 is Ana's account and row 2 is Bruno's.
            var tela = Avanca(0, 2);

            Assert.Contains(">> ALERTA Atenção: Não é permitido selecionar contas de clientes diferentes!", tela);
            // OK returns to the accounts list.
            Assert.Contains("=== GerenciadorContasReceber", cel.Comando("OK"));
        }

        /// <summary>
        /// 0 is not positive and 18001 (180.01) exceeds the 180.00 total, so both must be refused.
        /// </summary>
        [Theory]
        [InlineData("0")]
        [InlineData("18001")]
        public void J35_PaymentMustBePositiveAndAtMostTheTotal(string dinheiro)
        {
            Contas();
            Avanca(0, 1);
            cel.Comando("type EditDinheiro " + dinheiro);

            Assert.Contains(">> ALERTA Atenção: Favor verificar o pagamento!", cel.Comando("tap Confirmar"));
            // A newline is appended so the Confirmar button line still matches when it is the last
            // line of the output. This shows the app is back on the payment screen.
            Assert.Contains("[Confirmar] #btconfirmarpgto\n", cel.Comando("OK") + "\n");
            using (var banco = cel.Banco())
            {
                // A PENDENTE receipt row remains and no account is marked received.
                Assert.Equal("PENDENTE", banco.Table<Conexao.recebimentomult>().Single().status);
                Assert.DoesNotContain(banco.Table<Conexao.contas_receber>(), c => c.recebido == "SIM");
            }
        }

        [Fact]
        public void J36_PixChargeForTheRemainderAndItsDeposit()
        {
            using var nuvem = new Nuvem();
            // ChavePixAleatoria is the key the Pix charge must carry.
            Contas(c => { c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 7; c.ChavePixAleatoria = "chave-7"; });
            Avanca(0, 1);
            // 19.99 in cash leaves 160.01 of the 180.00 for Pix.
            cel.Comando("type EditDinheiro 1999");
            // "Gerar Pix" sits in a frame PagamentoPepino.xaml hides (IsVisible="False"): its button is pressed directly.
            cel.Telefone.Laco.Send(_ => ((IButtonController)cel.Controle<Button>("btgerapix")).SendClicked(), null);

            var tela = cel.Comando("show");
            Assert.Contains("=== GeradorDePix", tela);
            // The Pix screen opens with the remainder, 180.00 - 19.99 = 160.01.
            Assert.Contains("entrada #EditValorPix: \"R$ 160,01\"", tela);
            tela = cel.Comando("tap Gerar");
            Assert.DoesNotContain("[Gerar]", tela);
            var cobranca = nuvem.Linhas("pix").Single();
            // The server stores the amount with a dot, together with the configured key.
            Assert.Equal(("160.01", "chave-7"), ((string)cobranca["Valor"], (string)cobranca["Chave"]));
            // The QR code image is built from a stream.
            Assert.IsType<StreamImageSource>(cel.Controle<Image>("imagemqrcode").Source);

            // Checked before paying, so the server does not yet have the charge paid.
            Assert.Contains(">> ALERTA Atenção!!!: Pagamento Não Localizado!", cel.Comando("tap Verificar Pagamento"));
            cel.Comando("OK");
            // The charge is marked paid through the server's /teste/pix/pagar endpoint, using the
            // charge's own txid.
            using (var http = new System.Net.Http.HttpClient())
                http.PostAsync(nuvem.Endereco + "/teste/pix/pagar?tx=" + cobranca["txid"], null).Result.EnsureSuccessStatusCode();
            Assert.Contains(">> ALERTA Sucesso!: Pagamento Realizado Com Sucesso!", cel.Comando("tap Verificar Pagamento"));
            tela = cel.Comando("OK");

            // Back on the payment screen, cash stays at 19,99 and the Pix amount is entered as a
            // deposit.
            Assert.Contains("entrada #EditDinheiro: \"R$ 19,99\"", tela);
            Assert.Contains("entrada #EditDeposito: \"R$ 160,01\"", tela);
            using (var banco = cel.Banco())
            {
                // One deposit row of 160.01 with origem RECEBIMENTO.
                Assert.Equal((160.01, "RECEBIMENTO"), banco.Table<Conexao.depositobancario>().Select(d => (d.valor, d.origem)).Single());
                Assert.Equal(19.99, banco.Table<Conexao.dinheiro>().Single(d => d.numeroorigem == 9999999).valor);
            }
        }

        [Fact]
        public void J38_SettlesAReceivableOfAnotherPraca()
        {
            // A second praça, NORTE, with one open account: choosing it, then CENTRO, lists each one's own.
            using var nuvem = new Nuvem(d =>
            {
                d["pracas"].AsArray().Add(new JsonObject { ["IdPraca"] = "4", ["Nome"] = "NORTE", ["IdVendedor"] = "7" });
                d["clientes"].AsArray().Add(new JsonObject { ["ID"] = "504", ["IdPraca"] = "4", ["Nome"] = "PEDRO REIS" });
                d["contasreceber"].AsArray().Add(new JsonObject { ["IdRecebimento"] = "1003", ["IdCliente"] = "504", ["Valor"] = "30.00" });
                // A second account of client 503, listed below as CARLA LIMA at 15,00, used in the
                // second half of the test.
                d["contasreceber"].AsArray().Add(new JsonObject { ["IdRecebimento"] = "1004", ["IdCliente"] = "503", ["Valor"] = "15.00" });
            });
            cel.Config(c => { c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 7; });
            cel.Liga();
            cel.Comando("tap Pepino/Cheque");

            // Outras Praças lists the server's praças, with NORTE as item 1.
            var tela = cel.Comando("tap Outras Praças");
            Assert.Contains("item 1) NORTE", tela);
            Assert.Contains("item 0) PEDRO REIS |  -  | 30,00", cel.Comando("item 1"));
            // tab 0 goes back to the praça list.
            Assert.Contains("item 0) CENTRO", cel.Comando("tab 0"));
            Assert.Contains("item 0) CARLA LIMA |  -  | 45,50", cel.Comando("item 0"));
            tela = cel.Comando("item 0");
            // Choosing the account asks to confirm settling it, showing the name and amount.
            Assert.Contains(">> ALERTA Atenção: Confirma Quitar O Pepino De CARLA LIMA - 45,50", tela);
            tela = cel.Comando("Sim");
            Assert.Contains("=== PagamentoPepino", tela);
            Assert.Contains("R$ 45,50", tela);
            // 4550 cents is the full 45.50.
            cel.Comando("type EditDinheiro 4550");
            Assert.Contains("=== MainPage ===", cel.Comando("tap Confirmar"));

            using (var banco = cel.Banco())
            {
                var conta = banco.Table<Conexao.contas_receber>().Single();
                // The settled account is stored locally as tipoconta OUTROS under receipt 9999999.
                Assert.Equal((1001, "OUTROS", "SIM", 45.5, 9999999), (conta.id_recebimento_firebird, conta.tipoconta, conta.recebido, conta.valor_quitado, conta.id_recebimento_mult));
                // Its client is stored locally, flagged ClienteOutraPraca.
                Assert.Equal(("CARLA LIMA", "SIM"), banco.Table<Conexao.clientes>().Select(c => (c.nome, c.ClienteOutraPraca)).Single());
                Assert.Equal("FINALIZADO", banco.Table<Conexao.recebimentomult>().Single().status);
            }

            // Her second debt: still one clientes row, and each receipt listed once.
            cel.Comando("tap Pepino/Cheque");
            cel.Comando("tap Outras Praças");
            // CARLA's 15,00 account is now item 2 of CENTRO's list.
            Assert.Contains("item 2) CARLA LIMA |  -  | 15,00", cel.Comando("item 0"));
            cel.Comando("item 2");
            cel.Comando("Sim");
            cel.Comando("type EditDinheiro 1500");
            cel.Comando("tap Confirmar");
            cel.Comando("tap Pepino/Cheque");
            // Splitting on the name counts the CARLA LIMA rows in the Recebido list, which must be
            // two, one per receipt.
            Assert.Equal(2, cel.Comando("tap Recebido").Split("CARLA LIMA").Length - 1);
            // Still a single clientes row after the second settlement.
            using (var banco = cel.Banco()) Assert.Single(banco.Table<Conexao.clientes>());
        }

        [Fact]
        public void J38_ADotDecimalPhoneStoresTheSameValue()
        {
            using var nuvem = new Nuvem();
            cel.Config(c => { c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 7; });
            cel.Liga();
            // Under en-US the app parses with a dot separator, yet the stored value must still be
            // 45.5.
            cel.Telefone.Laco.Send(_ => System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US"), null);
            cel.Comando("tap Pepino/Cheque");
            cel.Comando("tap Outras Praças");
            cel.Comando("item 0");
            cel.Comando("item 0");
            // By the time the payment screen shows, the account row is already in the database.
            Assert.Contains("=== PagamentoPepino", cel.Comando("Sim"));
            using (var banco = cel.Banco())
                Assert.Equal(45.5, banco.Table<Conexao.contas_receber>().Single().valor);
        }

        // Ana's two accounts received together in 9999999: 150 in cash and 30 by card.
        void Recebidas(Action<Conexao.config_sistema> ajuste)
        {
            Contas(ajuste);
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.recebimentomult>();
                banco.CreateTable<Conexao.dinheiro>();
                banco.CreateTable<Conexao.cartaobancario>();
                banco.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                // Both of Ana's accounts (501 and 502, 100 + 80 = 180) are marked fully paid under
                // 9999999, matching 150 in cash plus 30 by card.
                foreach (var c in banco.Table<Conexao.contas_receber>().Where(c => c.id_cliente_firebird == 1).ToList())
                {
                    c.recebido = "SIM"; c.valor_quitado = c.valor; c.id_recebimento_mult = 9999999;
                    banco.Update(c);
                }
                banco.Insert(new Conexao.recebimentomult { idrecebimentomult = 9999999, idcliente = 1, valordinheiro = 150, valorcartao = 30, status = "FINALIZADO" });
                banco.Insert(new Conexao.dinheiro { valor = 150, numeroorigem = 9999999, origem = "RECEBIMENTO" });
                banco.Insert(new Conexao.cartaobancario { valor = 30, numeroorigem = 9999999, origem = "RECEBIMENTO" });
                // A cash row of origem PEDIDO under the same number. The undo test expects it to
                // survive, so removal is tied to origem RECEBIMENTO and not to the number alone.
                banco.Insert(new Conexao.dinheiro { valor = 70, numeroorigem = 9999999, origem = "PEDIDO" });
            }
            cel.Liga();
            cel.Comando("tap Pepino/Cheque");
            // Ends on the Recebido list with the app running.
            cel.Comando("tap Recebido");
        }

        [Fact]
        public void J37_ShowsThePaymentSplitOfAReceipt()
        {
            Recebidas(null);
            // item 0 opens the menu for Ana's receipt.
            Assert.Contains("=== PopMenuContaReceber", cel.Comando("item 0"));

            var tela = cel.Comando("tap Visualizar Pagamento");

            // Lists each payment method with its amount, zero when unused.
            Assert.Contains(">> ALERTA Forma de Pagamento: Dinheiro - R$ 150,00\nCheque - R$ 0,00\nCartão - R$ 30,00\nDepósito - R$ 0,00\nVale - R$ 0,00", tela);
            Assert.Contains("=== GerenciadorContasReceber", cel.Comando("OK"));
        }

        [Fact]
        public void J37_UndoReopensTheAccountsAndDeletesTheCloudCopy()
        {
            using var nuvem = new Nuvem();
            // PermissaoEditarPedido SIM allows the undo.
            Recebidas(c => { c.PermissaoEditarPedido = "SIM"; c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 7; });
            cel.Comando("item 0");

            Assert.Contains("Deseja Desfazer Quitação Do Pepino?", cel.Comando("tap Desfazer Quitação"));
            // The first Sim answers the undo question. The next alert warns that the receipt also
            // covered other accounts, and the second Sim confirms.
            Assert.Contains("Pepino Quitado Com Outros Pepinos", cel.Comando("Sim"));
            Assert.Contains(">> ALERTA Desfazer Quitação: Operação Realizada Com Sucesso!", cel.Comando("Sim"));
            Assert.Contains("=== MainPage ===", cel.Comando("OK"));

            using (var banco = cel.Banco())
            {
                // Both accounts reopen with nothing paid. The receipt, the card row and its cash
                // row are removed, only the PEDIDO cash row stays, and nothing is queued.
                Assert.All(banco.Table<Conexao.contas_receber>(), c => Assert.Equal(("NAO", 0d), (c.recebido, c.valor_quitado)));
                Assert.Empty(banco.Table<Conexao.recebimentomult>());
                Assert.Empty(banco.Table<Conexao.cartaobancario>());
                Assert.Equal("PEDIDO", banco.Table<Conexao.dinheiro>().Single().origem);
                Assert.Empty(banco.Table<Conexao.pedidosnaoatualizadosnuvem>());
            }
            // The server receives a DELETADO status for the receipt id.
            Assert.Contains(nuvem.Linhas("status"), s => (string)s["Id"] == "9999999" && (string)s["Status"] == "DELETADO");
        }

        /// <summary>
        /// Without permission the undo is refused outright. With permission, a receipt that has a
        /// vale amount is refused as paid together with an order.
        /// </summary>
        [Theory]
        [InlineData("NAO", 0, "Atenção!: Ação Negada, Sem Acesso!")]
        [InlineData("SIM", 20, "Ação Negada: Pepino Quitado Junto a Pedido")]
        public void J37_UndoIsRefusedWithoutPermissionOrWhenPaidWithAnOrder(string permissao, double vale, string alerta)
        {
            Recebidas(c => c.PermissaoEditarPedido = permissao);
            // The vale is written into the receipt row directly in the database.
            using (var banco = cel.Banco())
                banco.Execute("update recebimentomult set valorvale = ?", vale);
            cel.Comando("item 0");

            Assert.Contains(">> ALERTA " + alerta, cel.Comando("tap Desfazer Quitação"));
            cel.Comando("OK");
            // Both accounts stay received.
            using (var banco = cel.Banco())
                Assert.Equal(2, banco.Table<Conexao.contas_receber>().Count(c => c.recebido == "SIM"));
        }

        [Fact]
        public void J39_RecordsATripExpense()
        {
            cel.Config();
            cel.Liga();
            cel.Comando("tap Despesas");

            // The value is typed in cents, so 4590 shows R$ 45,90.
            Assert.Contains("R$ 45,90", cel.Comando("type EditValor 4590"));
            cel.Comando("check RadiButonCombustivel");
            Assert.Contains("=== MainPage ===", cel.Comando("tap Salvar"));

            using (var banco = cel.Banco())
            {
                var despesa = banco.Table<Conexao.DespesasViagem>().Single();
                // Saved with description COMBUSTIVEL and today's date.
                Assert.Equal(("COMBUSTIVEL", 45.90, DateTime.Today), (despesa.descricao, despesa.valor, despesa.dataregistro));
            }
        }

        /// <summary>
        /// An empty value with Alimentação is refused, and so is a 15.00 Outros expense whose
        /// description is only two letters.
        /// </summary>
        [Theory]
        [InlineData("", "RadiButonAlimentacao", "")]
        [InlineData("1500", "RadiButonOutros", "TX")]
        public void J39_RefusesNoValueOrShortOtherDescription(string valor, string tipo, string descricao)
        {
            cel.Config();
            cel.Liga();
            cel.Comando("tap Despesas");
            cel.Comando("type EditValor " + valor);
            cel.Comando("check " + tipo);
            cel.Comando("type EditDescricaoOutros " + descricao);

            Assert.Contains(">> ALERTA Atenção: Favor Verificar Os Dados", cel.Comando("tap Salvar"));
            // OK returns to the expense form.
            Assert.Contains("Cadastro De Despesas", cel.Comando("OK"));
            using (var banco = cel.Banco())
            {
                // CreateTable comes first so the query works even when nothing was ever saved.
                // sqlite-net creates the table only if it is missing.
                banco.CreateTable<Conexao.DespesasViagem>();
                Assert.Empty(banco.Table<Conexao.DespesasViagem>());
            }
        }

        [Fact]
        public void J39_OtherExpenseKeepsItsDescription()
        {
            cel.Config();
            cel.Liga();
            cel.Comando("tap Despesas");
            cel.Comando("type EditValor 1500");
            cel.Comando("check RadiButonOutros");
            cel.Comando("type EditDescricaoOutros PEDAGIO");
            cel.Comando("tap Salvar");

            // An Outros expense stores the typed description.
            using (var banco = cel.Banco())
                Assert.Equal(("PEDAGIO", 15d), banco.Table<Conexao.DespesasViagem>().Select(d => (d.descricao, d.valor)).Single());
        }

        [Fact]
        public void J40_ListsAndDeletesAnExpense()
        {
            cel.Config();
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.DespesasViagem>();
                banco.Insert(new Conexao.DespesasViagem { descricao = "HOSPEDAGEM", valor = 90, dataregistro = DateTime.Today });
                banco.Insert(new Conexao.DespesasViagem { descricao = "ALIMENTACAO", valor = 25.5, dataregistro = DateTime.Today });
            }
            cel.Liga();
            cel.Comando("tap Despesas");

            var tela = cel.Comando("tap Consulta");
            // Each row shows date, value and description. ALIMENTACAO is item 0, so item 1 below
            // is HOSPEDAGEM.
            Assert.Contains("item 0) " + DateTime.Today.ToString("dd/MM/yyyy") + " - R$ 25,50 - ALIMENTACAO", tela);
            // Choosing a row opens its menu.
            Assert.Contains("ESCOLHA Menu: 0) Excluir Despesa  1) Cancel", cel.Comando("item 1"));
            Assert.Contains(">> ALERTA Atenção!: Despesa Excluida Com Sucesso!", cel.Comando("Excluir Despesa"));
            tela = cel.Comando("OK");
            // After the deletion the list no longer shows HOSPEDAGEM.
            Assert.DoesNotContain("HOSPEDAGEM", tela);
            // Novo returns to the expense form.
            Assert.Contains("Cadastro De Despesas", cel.Comando("tap Novo"));
            using (var banco = cel.Banco())
                Assert.Equal("ALIMENTACAO", banco.Table<Conexao.DespesasViagem>().Single().descricao);
        }
    }
}
