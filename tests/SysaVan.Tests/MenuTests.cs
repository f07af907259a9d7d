/*
 * Exercises each Menu action end to end. A test seeds local tables with Grava, then calls Menu,
 * which writes the config, starts the app and opens the Menu. It drives the screens with Comando,
 * then reads the tables or files to check the result. Grava has to run before Menu whenever the
 * app should see the rows at start. Ftp starts a local FTP server whose files land in the phone's
 * home folder, a Nuvem instance supplies the cloud address, and Dispose stops the FTP server if
 * one was started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Xamarin.Forms;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>The Menu's jobs (J47-J63), each started from the home screen's "Menu".</summary>
    public class MenuTests : IDisposable
    {
        readonly Celular cel = new Celular();
        /// <summary>
        /// Set only by Ftp; it stays null in tests without a server.
        /// </summary>
        Process ftp;

        public void Dispose()
        {
            cel.Dispose();
            // Killing and then waiting lets the server exit fully before the test ends.
            if (ftp != null) { ftp.Kill(); ftp.WaitForExit(); }
        }

        /// <summary>
        /// The config is written before Liga so the app reads the adjusted row on start; a null
        /// ajuste keeps the defaults.
        /// </summary>
        void Menu(Action<Conexao.config_sistema> ajuste = null)
        {
            cel.Config(ajuste);
            cel.Liga();
            Assert.Contains("=== Menu", cel.Comando("tap Menu"));
        }

        // An FTP server of this machine (Debian's pyftpdlib) on its own loopback address, port 21 as the app uses.
        string Ftp()
        {
            // A random loopback address for each server lets several tests each bind port 21.
            var ip = "127.0.0." + new Random().Next(2, 250);
            // The served folder is inside the home folder, so NoFtp can check uploads as plain
            // files.
            var pasta = Directory.CreateDirectory(Path.Combine(cel.Casa, "ftp")).FullName;
            // The -w option grants write permission, which uploads need.
            ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i {ip} -p 21 -u vendedor -P segredo -w -d {pasta}") { RedirectStandardError = true });
            // Stderr is redirected, so it is read and discarded; otherwise a full pipe could stall
            // the server.
            ftp.ErrorDataReceived += (s, e) => { };
            ftp.BeginErrorReadLine();
            // Polls up to 100 times, 100 ms apart (about ten seconds), until a TCP connect
            // succeeds, and then returns the address.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient(ip, 21)) return ip; } catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            throw new Exception("ftp");
        }

        /// <summary>
        /// Seller 7 becomes the prefix of backup names such as 7_siswebsac01.db3.
        /// </summary>
        void ComFtp(Conexao.config_sistema c, string ip) { c.CaminhoFTP = ip; c.LoginFTP = "vendedor"; c.SenhaFTP = "segredo"; c.id_vendedor = 7; }

        string NoFtp(string arquivo) => Path.Combine(cel.Casa, "ftp", "bkpsacmobile", arquivo);

        /// <summary>
        /// Single throws if the config row is missing or appears twice.
        /// </summary>
        Conexao.config_sistema Config() { using (var b = cel.Banco()) return b.Table<Conexao.config_sistema>().Single(); }

        /// <summary>
        /// origem_ao_importar CONFIRMADO marks a collection order and DIGITADO a new one, as the
        /// J50 counts show.
        /// </summary>
        static Conexao.pedido Pedido(string origem, string status) => new Conexao.pedido { origem_ao_importar = origem, status = status };

        /// <summary>
        /// Each row's table is created from its runtime type before the insert, so any mix of row
        /// types can be passed.
        /// </summary>
        void Grava(params object[] linhas)
        {
            using (var b = cel.Banco())
                foreach (var l in linhas) { b.CreateTable(l.GetType()); b.Insert(l); }
        }

        [Fact]
        public void J47_FinishTripBacksUpAndFinishes()
        {
            var ip = Ftp();
            // A collection order that is already finished, so nothing blocks finishing the trip.
            Grava(Pedido("CONFIRMADO", "FECHADO"));
            Menu(c => ComFtp(c, ip));

            Assert.Contains("Confirma Finalizar Viagem?", cel.Comando("tap Finalizar Viagem"));
            Assert.Contains(">> ALERTA Sucesso!: Bkp Realizado. Viagem Finalizada!", cel.Comando("Sim"));

            Assert.Contains("=== MainPage", cel.Comando("OK"));
            Assert.True(File.Exists(NoFtp("7_siswebsac01.db3")));
            Assert.Equal("SIM", Config().ViagemFinalizada);
        }

        [Fact]
        public void J47_FinishIsRefusedWhileACollectionIsOpen()
        {
            // A collection order still CONFIRMADO keeps the trip open, and finishing is refused.
            Grava(Pedido("CONFIRMADO", "CONFIRMADO"));
            Menu();

            cel.Comando("tap Finalizar Viagem");
            Assert.Contains("Ação Negada: Existe pedidos na cobrança não finalizados", cel.Comando("Sim"));

            Assert.Contains("=== Menu", cel.Comando("OK"));
            // The refusal leaves the flag at NAO.
            Assert.Equal("NAO", Config().ViagemFinalizada);
        }

        /// <summary>
        /// Undo code: for example, day 10 and month 2 give 130 + 74, plus 101 times the year. A
        /// different day changes the sum, so yesterday's value is refused.
        /// </summary>
        static int Codigo(DateTime d) => d.Day * 13 + d.Month * 37 + d.Year * 101;

        [Fact]
        public void J48_TodaysCodeUndoesTheFinish()
        {
            Menu(c => c.ViagemFinalizada = "SIM");

            Assert.Contains(">> PERGUNTA Desfazer Finalização", cel.Comando("tap Desfazer Finalização"));
            // Today's code is typed as the answer to the prompt.
            Assert.Contains("Finalização Desfeita.", cel.Comando(Codigo(DateTime.Now).ToString()));
            cel.Comando("OK");

            Assert.Equal("NAO", Config().ViagemFinalizada);
        }

        [Fact]
        public void J48_YesterdaysCodeIsRefused()
        {
            Menu(c => c.ViagemFinalizada = "SIM");

            cel.Comando("tap Desfazer Finalização");
            Assert.Contains("Código Errado", cel.Comando(Codigo(DateTime.Now.AddDays(-1)).ToString()));

            Assert.Equal("SIM", Config().ViagemFinalizada);
        }

        [Fact]
        public void J49_BackupsGoToTheFtpServer()
        {
            var ip = Ftp();
            Menu(c => ComFtp(c, ip));
            // The backup button is restricted and has to be revealed first.
            cel.Revela("btbkpbanco");

            Assert.Contains("Bkp Realizado Com Sucesso!", cel.Comando("tap Bkp Banco De Dados"));
            Assert.Contains("=== MainPage", cel.Comando("OK"));
            Assert.True(File.Exists(NoFtp("7_siswebsac01.db3")));
            Assert.Equal("NAO", Config().ViagemFinalizada);

            // The extra backup reads its source from .local/share under the home folder. The typed
            // id (3) is the prefix of that file's name.
            var seguranca = Directory.CreateDirectory(Path.Combine(cel.Casa, ".local", "share")).FullName;
            File.WriteAllText(Path.Combine(seguranca, "3siswebsacbkpseguranca.db3"), "copia");
            cel.Comando("tap Menu");
            Assert.Contains("Favor Informar o IdBkp", cel.Comando("tap Bkp Segurança Extra"));
            Assert.Contains("Bkp Realizado Com Sucesso!", cel.Comando("3"));
            cel.Comando("OK");
            // The same contents under the seller-prefixed name show the file was uploaded
            // unchanged.
            Assert.Equal("copia", File.ReadAllText(NoFtp("7_3siswebsacbkpseguranca.db3")));
        }

        // A trip: one open and two finished collections (one became a pepino), one new order,
        // a finished multiple receipt, an expense and a receivable of a known client.
        void Viagem()
        {
            // Beside the open collection: fechado (300 sold, 100 cash + 50 card, closed today) and
            // pepino (200 sold, 60 left as pepino).
            var fechado = Pedido("CONFIRMADO", "FECHADO"); fechado.totalvenda = 300; fechado.totaldinheiro = 100; fechado.totalcartao = 50; fechado.datafechamento = DateTime.Today;
            var pepino = Pedido("CONFIRMADO", "PEPINO"); pepino.totalvenda = 200; pepino.totalpepino = 60;
            // The new order paid 40 cash and closed yesterday, which puts it on its own day in
            // J51. The receipt adds 10 cash and 20 deposit today.
            var novo = Pedido("DIGITADO", "CONFIRMADO"); novo.totaldinheiro = 40; novo.datafechamento = DateTime.Today.AddDays(-1);
            Grava(new Conexao.praca { nome = "Centro" }, Pedido("CONFIRMADO", "CONFIRMADO"), fechado, pepino, novo,
                new Conexao.recebimentomult { status = "FINALIZADO", valordinheiro = 10, valordeposito = 20, data_recebido = DateTime.Today },
                new Conexao.DespesasViagem { valor = 25 },
                new Conexao.clientes { idclientefirebird = 5 }, new Conexao.contas_receber { id_cliente_firebird = 5, recebido = "NAO" });
        }

        [Fact]
        public void J50_TripSummarySavesTheHandOverAndShares()
        {
            Viagem();
            Menu(c => { c.porcent_comissao_vendedor = 10; c.ResumoBlocoValoresVisivel = "SIM"; });

            var tela = cel.Comando("tap Resumo Da Carga");
            Assert.Contains("Centro", tela);
            // One collection is open (the CONFIRMADO one), and two are finished (fechado and
            // pepino).
            Assert.Contains("Pedidos Cobrança Abertos\n1\nPedidos Cobrança Finalizados\n2\nPepinos/Cheques Cobrança Abertos\n1", tela);
            Assert.Contains("Pedidos Novos\n1\nPepinos Novos\n1", tela);
            // Cash 150 = 100 from fechado + 40 from the new order + 10 from the receipt.
            // Non-breaking spaces from currency formatting are replaced before matching.
            Assert.Contains("Dinheiro\nR$ 150,00", tela.Replace('\u00a0', ' '));
            // Total 220 = 150 cash + 50 card + 20 deposit. Commission is 10% of that, 22, so the
            // net is 220 - 22 = 198; the 25 in expenses is shown but not subtracted.
            Assert.Contains("Total Geral Recebido\nR$ 220,00\nDespesas Viagem\nR$ 25,00\nComissão Vendedor\nR$ 22,00\nValor Líquido Empresa\nR$ 198,00", tela.Replace('\u00a0', ' '));

            // Through the money mask 10000 means R$ 100,00, which leaves 198 - 100 = 98.
            Assert.Contains("Valor Restante\nR$ 98,00", cel.Comando("type EditDinheiroVendedor 10000").Replace('\u00a0', ' '));
            Assert.Contains("Dados Salvos Com Sucesso", cel.Comando("tap Salvar Pgto Vendedor"));
            cel.Comando("OK");
            using (var b = cel.Banco()) Assert.Equal(100, b.Table<Conexao.Detalhepgtovendedor>().Single().Dinheiro);

            cel.Comando("tap Compartilhar");
            // The first share writes share-0001.txt in outbox. Labels and values run together
            // there with no newline between them.
            var texto = File.ReadAllText(Path.Combine(cel.Casa, "outbox", "share-0001.txt")).Replace('\u00a0', ' ');
            Assert.Contains("RESUMO DA CARGA", texto);
            Assert.Contains("Valor Líquido EmpresaR$ 198,00", texto);
            Assert.Contains("Valor RestanteR$ 98,00", texto);
        }

        [Fact]
        public void J50_ExpensesComeOffTheNetOnlyWhenSet()
        {
            Viagem();
            Menu(c => { c.porcent_comissao_vendedor = 10; c.ResumoBlocoValoresVisivel = "SIM"; c.DescontarDespesaTotalResumo = "SIM"; });

            // With DescontarDespesaTotalResumo set, the 25 in expenses also comes off: 198 - 25 =
            // 173.
            Assert.Contains("Valor Líquido Empresa\nR$ 173,00", cel.Comando("tap Resumo Da Carga").Replace('\u00a0', ' '));
        }

        [Fact]
        public void RestrictedToggleShowsTheSummaryValues()
        {
            Viagem();
            Menu(c => c.porcent_comissao_vendedor = 10);
            // Without ResumoBlocoValoresVisivel the summary hides the values block.
            Assert.DoesNotContain("Valor Líquido Empresa", cel.Comando("tap Resumo Da Carga"));
            cel.Comando("tap Voltar");
            cel.Revela("bthabilitablocovaloresresumo");

            Assert.Contains("Bloco Valores Resumo Ativado!", cel.Comando("tap Habilitar Bloco Valores Resumo"));
            cel.Comando("OK");

            Assert.Contains("Valor Líquido Empresa", cel.Comando("tap Resumo Da Carga"));
        }

        [Fact]
        public void J51_PaymentsPerDay()
        {
            Viagem();
            Menu(c => c.ResumoBlocoValoresVisivel = "SIM");
            cel.Comando("tap Resumo Da Carga");

            var tela = cel.Comando("tap Detalhar Pgto Por Dia").Replace('\u00a0', ' ');
            Assert.Contains("=== DetalhaPgtoPorDia", tela);
            // Yesterday holds only the new order's 40 cash.
            Assert.Contains("item 0) " + DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy") + " |  -  | R$ 40,00", tela);
            // Today adds fechado's 100 cash and 50 card to the receipt's 10 cash and 20 deposit,
            // 180.
            Assert.Contains("item 1) " + DateTime.Today.ToString("dd/MM/yyyy") + " |  -  | R$ 180,00", tela);

            var alerta = cel.Comando("item 1").Replace('\u00a0', ' ');
            // The same day split by kind: cash 100 + 10 = 110, card 50, deposit 20.
            Assert.Contains("Detalhes Do Pagamento: Dinheiro - R$ 110,00\nCheque - R$ 0,00\nCartão - R$ 50,00\nDepósito - R$ 20,00", alerta);
        }
        [Fact]
        public void J52_SettingsAreSavedAndReadBack()
        {
            Menu();
            cel.Revela("btframeconfiguracao");
            Assert.Contains("=== CadConfig", cel.Comando("tap Configurações"));
            // Each text field gets a distinct value, so a value saved to the wrong column shows up
            // in the tuples below.
            var campos = new[] { ("EditUsuario", "ana"), ("EditSenha", "s1"), ("EditCodVendedor", "7"), ("Editcaminhoconexao", "/fb/BANCO.FDB"), ("EditDominioNuvem", "http://127.0.0.1:9"),
                ("EditCaminhoFTP", "127.0.0.1"), ("EditLoginFTP", "vend"), ("EditSenhaFTP", "s2"), ("EditViagemFinalizada", "NAO"), ("EditTempoVerificarSincronizacao", "4"),
                ("EditCodBarrasProprio", "PROPRIO"), ("EditCodBarrasProprioInicio", "2"), ("EditCodBarrasProprioQuantCopiar", "5"), ("EditAbreTelaQuantBipe", "SIM"),
                ("EditVendedorAtualizado", "SIM"), ("EditOrdemItensNoPedido", "DESC"), ("EditAceitaItemKitComZero", "SIM"), ("EditObrigatorioCpfCliente", "SIM"),
                ("EditSalvalocalizacaoCliente", "NAO"), ("EditDataRetorno", "20/12/2026 00:00:00") };
            foreach (var (nome, valor) in campos) cel.Comando("type " + nome + " " + valor);
            foreach (var r in new[] { "RadiButonOrdemData", "RadiButon80GVDTmm", "RadiButonDireto", "RadiButonNaoUtilizarKitPersonal", "RadiButonTipoLayoutTablet", "RadiButonSimDescontarDespesa", "RadiButonSimSincronizar" })
                cel.Comando("check " + r);

            // Saving returns to the home page.
            Assert.Contains("=== MainPage", cel.Comando("tap Salvar"));

            var c = Config();
            Assert.Equal(("ana", "s1", 7, "/fb/BANCO.FDB", "http://127.0.0.1:9", "127.0.0.1", "vend", "s2"), (c.usuario, c.senha, c.id_vendedor, c.caminhobancoexterno, c.DominioNuvem, c.CaminhoFTP, c.LoginFTP, c.SenhaFTP));
            // The typed date text is stored as that day at midnight. The interval is cast to
            // double to compare with 4.0.
            Assert.Equal(("NAO", 4.0, "PROPRIO", "2", "5", "SIM", "SIM", "DESC", "SIM", "SIM", "NAO", new DateTime(2026, 12, 20)),
                (c.ViagemFinalizada, (double)c.TempoVerificarSincronizacao, c.TipoCodBarrasUsado, c.CodigoProprioPosicaoInicio, c.CodigoProprioQuantCopiar, c.AbreTelaQuantNoBipe, c.VendedorAtualizado, c.OrdemItensNoPedido, c.AceitaItemKitComZero, c.CpfObrigatorio, c.SalvarLocalizacaoCliente, c.DataUltimoRetorno));
            // Each checked radio stores a code; for example, RadiButon80GVDTmm stores 80GVDT and
            // RadiButonTipoLayoutTablet stores tablet.
            Assert.Equal(("DATA", "80GVDT", "DIRETO", "NAO", "tablet", "SIM", "SIM"), (c.OrdemListaPedidosCobranca, c.TipoReciboImpressora, c.TipoImprimir, c.UtilizarKitPersonalizadoOuVazio, c.TamanhoLayout, c.DescontarDespesaTotalResumo, c.SincronizaAutomatico));

            cel.Comando("tap Menu");
            cel.Revela("btframeconfiguracao");
            var tela = cel.Comando("tap Configurações");
            // Reopening the page shows every field with its saved value and every chosen radio
            // marked (o).
            foreach (var (nome, valor) in campos) Assert.Contains("#" + nome + ": \"" + valor + "\"", tela);
            foreach (var r in new[] { "Data Retorno #RadiButonOrdemData", "80G_VDTmm #RadiButon80GVDTmm", "Direto #RadiButonDireto", "Não #RadiButonNaoUtilizarKitPersonal", "tablet #RadiButonTipoLayoutTablet", "Sim #RadiButonSimDescontarDespesa", "Sim #RadiButonSimSincronizar" })
                Assert.Contains("(o) " + r, tela);
        }

        [Fact]
        public void J52_SettingsWithoutKitModeAreNotSaved()
        {
            Menu();
            cel.Revela("btframeconfiguracao");
            cel.Comando("tap Configurações");
            cel.Comando("type EditUsuario ana");

            // Saving is refused until a kit mode is chosen, and nothing is written, so usuario
            // stays null.
            Assert.Contains("Obrigatório Selecionar Forma de agir no Kit Personalizado", cel.Comando("tap Salvar"));
            Assert.Contains("=== CadConfig", cel.Comando("OK"));
            Assert.Null(Config().usuario);
        }

        [Fact]
        public void J53_ChoosesThePrinter()
        {
            Menu();
            // The picker lists one device, and pick selects it by index.
            Assert.Contains("lista #MyDevicePicker: -  {0) IMPRESSORA-BT}", cel.Comando("tap Impressora"));
            cel.Comando("pick MyDevicePicker 0");

            Assert.Contains("Nova Impressora Selecionada!", cel.Comando("tap Salvar"));
            cel.Comando("OK");

            Assert.Equal("IMPRESSORA-BT", Config().NomeImpressoraSelecionada);
        }

        void Produtos()
        {
            // Load 102 is typed. Product 201 has grade 301 (M, code 1234) and grade 302 (G, code
            // 1235), and only grade 301 is on the load, at 20.
            Grava(new Conexao.carga { Status = "DIGITADO", Id_firebird = 102 },
                new Conexao.produto { idprodutofirebird = 201, descricao = "CAMISETA BASICA", preco = 25.9 },
                new Conexao.gradeproduto { idprodutofirebird = 201, idgradefirebird = 301, tamanhoprod = "M", codbarras = "1234" },
                new Conexao.gradeproduto { idprodutofirebird = 201, idgradefirebird = 302, tamanhoprod = "G", codbarras = "1235" },
                new Conexao.itens_carga { Id_produto = 201, Id_grade = 301, id_carga_firebird = 102, valor_unit = 20 });
        }

        [Fact]
        public void J54_CreatesAKitByCodeAndByDescription()
        {
            Produtos();
            Menu();
            Assert.Contains("=== CadKitPersonalizado", cel.Comando("tap Novo Kit Personalizado"));

            // A full barcode finds the grade directly and asks for its quantity.
            Assert.Contains("CAMISETA BASICA: Favor Informar a Quantidade", cel.Comando("type EditPesquisaproduto 1234"));
            cel.Comando("2");
            // After picker entry 1 is chosen, typed text opens the product search instead of
            // matching a barcode.
            cel.Comando("pick picker 1");
            Assert.Contains("=== ConsultaProdutos", cel.Comando("type EditPesquisaproduto CAMISETA"));
            cel.Comando("item 0");
            Assert.Contains("=== ConsGrade", cel.Comando("type EditQuantidade 3"));
            Assert.Contains("Favor Informar a Quantidade", cel.Comando("item 1"));
            var tela = cel.Comando("3");
            Assert.Contains("=== CadKitPersonalizado", tela);
            // Splitting on the name counts its occurrences: two lines, one for each grade.
            Assert.Equal(2, tela.Split("CAMISETA BASICA").Length - 1);
            // Leaving the search without a choice goes back to the kit as it was.
            cel.Comando("pick picker 1");
            Assert.Contains("=== ConsultaProdutos", cel.Comando("type EditPesquisaproduto CAMISETA"));
            tela = cel.Comando("tap btvoltarnomeframe");
            Assert.Contains("=== CadKitPersonalizado", tela);
            // Still two after leaving the search, so nothing was added or removed.
            Assert.Equal(2, tela.Split("CAMISETA BASICA").Length - 1);

            Assert.Contains("Identificação Do Kit", cel.Comando("tap Confirmar"));
            Assert.Contains("Kit de utilização única?", cel.Comando("KIT PRAIA"));
            Assert.Contains("=== MainPage", cel.Comando("Sim"));

            using (var b = cel.Banco())
            {
                var kit = b.Table<Conexao.kit_personalizados>().Single();
                // A kit made on the phone gets 9999999 as its Firebird id and joins the typed load
                // 102. Answering Sim made it single-use.
                Assert.Equal(("KIT PRAIA", "SIM", 9999999, 102), (kit.identificacao_kit, kit.utilizacao_unica, kit.Id_kit_firebird, kit.Id_carga));
                var itens = b.Table<Conexao.itens_kit_personalizado>().OrderBy(i => i.Id_grade).ToList().Select(i => (i.Id_kit, i.Id_grade, i.quant_por_kit, i.valor_unit));
                // Grade 302 is not on the load, so its item has a unit price of 0.
                Assert.Equal(new[] { (kit.Id, 301, 2.0, 20.0), (kit.Id, 302, 3.0, 0.0) }, itens);
            }
        }

        [Fact]
        public void J55_EditsAKitAndReimportsItsItems()
        {
            using var nuvem = new Nuvem();
            // Kit 601 holds one item of product 9 (VELHO), and the PADRAO kit has Firebird id 0.
            Grava(new Conexao.carga { Status = "DIGITADO", Id_firebird = 102 },
                new Conexao.kit_personalizados { Id_kit_firebird = 601, Id_carga = 102, identificacao_kit = "KIT VERAO" },
                new Conexao.itens_kit_personalizado { Id_kit_firebird = 601, Id_produto = 9 }, new Conexao.produto { idprodutofirebird = 9, descricao = "VELHO" },
                new Conexao.kit_personalizados { Id_kit_firebird = 0, Id_carga = 102, identificacao_kit = "PADRAO" });
            // "Utilizar Kit Personalizado" left empty, as on a first start: the browse still lists the kits.
            Menu(c => { c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 7; });

            var lista = cel.Comando("tap Consultar Kits Personalizados");
            Assert.Contains("=== ConsultaKitsPersonalizados", lista);
            Assert.Contains("KIT VERAO", lista);
            Assert.DoesNotContain("Pedido Vazio", lista);
            // Opening kit 601 shows its current item before the reimport.
            Assert.Contains("VELHO", cel.Comando("item 0"));
            // Re-Importar fetches the kit's items from the cloud address set below, and product
            // 9's item is replaced.
            Assert.Contains("Importação Finalizada!", cel.Comando("tap Re-Importar"));
            var tela = cel.Comando("OK");

            Assert.Contains("CAMISETA BASICA", tela);
            Assert.DoesNotContain("VELHO", tela);
            using (var b = cel.Banco())
            {
                // After the reimport the kit holds items of products 201 and 203, with three
                // product rows and two load items in all.
                Assert.Equal(new[] { 201, 203 }, b.Table<Conexao.itens_kit_personalizado>().ToList().Select(i => i.Id_produto).OrderBy(i => i));
                Assert.Equal(3, b.Table<Conexao.produto>().Count());
                Assert.Equal(2, b.Table<Conexao.itens_carga>().Count());
            }
            Assert.Contains("=== ConsultaKitsPersonalizados", cel.Comando("tap Voltar"));
        }

        [Fact]
        public void J57_ClientRegisterFromTheMenu()
        {
            Grava(new Conexao.clientes { idclientefirebird = 5, nome = "MARIA SOUZA", cidade = "CAMPINAS" });
            Menu();
            Assert.Contains("=== ConsultaClientes", cel.Comando("tap Clientes"));
            cel.Comando("type EditPesquisa maria");

            // The search runs when the magnifier image is tapped, not while typing.
            Assert.Contains("MARIA SOUZA", cel.Comando("tap pesquisarNovo.png"));
            var tela = cel.Comando("item 0");

            Assert.Contains("=== CadCliente", tela);
            Assert.Contains("\"MARIA SOUZA\"", tela);
        }

        [Fact]
        public void J58_ProductLookup()
        {
            Produtos();
            Menu();
            Assert.Contains("=== ConsultaProdutos", cel.Comando("tap Produtos"));

            Assert.Contains("CAMISETA BASICA", cel.Comando("type editpesquisa cami"));
            // When opened from the Menu, the confirm button goes back to the Menu.
            Assert.StartsWith("=== Menu", cel.Comando("tap Confirmar/Retornar Para Pedido"));
        }

        [Fact]
        public void RestrictedPriceChange()
        {
            Produtos();
            Menu();
            cel.Revela("btAlteraprecoVenda");
            cel.Comando("tap Alterar Preço Venda");
            cel.Comando("type editpesquisa cami");

            Assert.Contains("Favor Informar o Novo Preço De Venda", cel.Comando("item 0"));
            // The new price is typed with a decimal comma and stored as 30.5 on both the product
            // and its load item.
            Assert.Contains("Preço Alterado", cel.Comando("30,5"));
            Assert.Contains("=== Menu", cel.Comando("OK"));

            using (var b = cel.Banco())
            {
                Assert.Equal(30.5, b.Table<Conexao.produto>().Single().preco);
                Assert.Equal(30.5, b.Table<Conexao.itens_carga>().Single().valor_unit);
            }
        }

        [Fact]
        public void J60_UpdateOpensTheDownloadPageAndInstalls()
        {
            Menu();
            Assert.Contains("Deseja IMPORTAR Atualização", cel.Comando("tap Atualizar App"));
            cel.Comando("Sim");
            // Opening the download page is recorded in the Xamarin.Essentials log in the home
            // folder.
            Assert.Contains("/testesistema/downloadsistemamobile.html", File.ReadAllText(Path.Combine(cel.Casa, "Xamarin.Essentials.log")));

            // Installing asks for atualizacao.apk in the home folder's Download directory.
            Assert.Contains("» instalação pedida: " + Path.Combine(cel.Casa, "Download", "atualizacao.apk"), cel.Comando("tap Instalar Atualização"));
        }

        [Fact]
        public void J61_ScannerToggles()
        {
            Menu(c => c.AbreTelaQuantNoBipe = "SIM");

            // Each tap flips the barcode type between PROPRIO and VAZIO.
            Assert.Contains("Cod. Barras Próprio Ativado", cel.Comando("tap Cod. Barras Próprio"));
            cel.Comando("OK");
            Assert.Equal("PROPRIO", Config().TipoCodBarrasUsado);
            Assert.Contains("Cod. Barras Próprio Desativado", cel.Comando("tap Cod. Barras Próprio"));
            cel.Comando("OK");
            Assert.Equal("VAZIO", Config().TipoCodBarrasUsado);

            // Starting from SIM, one tap turns the quantity prompt off.
            Assert.Contains("Pergunta Quant. Com Bipe Desativado!", cel.Comando("tap Pergunta Quant. Com Bipe"));
            cel.Comando("OK");
            Assert.Equal("NAO", Config().AbreTelaQuantNoBipe);
        }

        [Fact]
        public void J62_PreparesANewInstallation()
        {
            // A finished order and a client that the new installation must remove.
            Grava(Pedido("CONFIRMADO", "FECHADO"), new Conexao.clientes { nome = "X" });
            Menu(c => { c.ViagemFinalizada = "SIM"; c.id_vendedor = 7; });
            Assert.Contains("=== PreparaParaTesteCliente", cel.Comando("tap Nova Instalação"));

            Assert.Contains("Nova Instalação Preparada!", cel.Comando("tap Confirmar"));
            Assert.Contains("=== MainPage", cel.Comando("OK"));

            using (var b = cel.Banco())
            {
                Assert.Empty(b.Table<Conexao.pedido>());
                Assert.Empty(b.Table<Conexao.clientes>());
            }
            // The trip flag is reset to NAO, but the seller id stays 7.
            Assert.Equal(("NAO", 7), (Config().ViagemFinalizada, Config().id_vendedor));
        }

        [Fact]
        public void J63_SairLeavesTheMenu()
        {
            Menu();
            Assert.Contains("=== MainPage", cel.Comando("tap Sair"));
        }

        [Fact]
        public void RestrictedMaintenanceFixesDuplicatesPricesAndSync()
        {
            // Products and grades each appear twice, with Firebird ids 201 and 301. Order 11 is a
            // new order in load 102 with an item priced 1, while the load prices that product and
            // grade at 89.9.
            Grava(new Conexao.produto { idprodutofirebird = 201 }, new Conexao.produto { idprodutofirebird = 201 },
                new Conexao.gradeproduto { idgradefirebird = 301 }, new Conexao.gradeproduto { idgradefirebird = 301 },
                new Conexao.pedido { origem_ao_importar = "DIGITADO", idpedidofirebird = 11, idcarga = 102 },
                new Conexao.itenspedido { idpedido = 11, idproduto = 202, idgrade = 303, valorunit = 1 },
                new Conexao.itens_carga { Id_produto = 202, Id_grade = 303, id_carga_firebird = 102, valor_unit = 89.9 });
            Menu();
            // All three maintenance buttons are restricted and must be revealed before they can be
            // tapped.
            foreach (var b in new[] { "bterroduplicado", "bterropreco", "btdesabilitasinc" }) cel.Revela(b);

            Assert.Contains("FIM MANUTENCAO", cel.Comando("tap Corrigir Duplicados"));
            cel.Comando("OK");
            Assert.Contains("FIM MANUTENCAO PRECO", cel.Comando("tap Corrigir Preços"));
            cel.Comando("OK");
            Assert.Contains("Verificação Sinc Diário Desativado", cel.Comando("tap Desabilitar Sinc Diário"));
            cel.Comando("OK");

            using (var b = cel.Banco())
            {
                // One row of each duplicate pair keeps its id, and the other row gets 0.
                Assert.Equal(new[] { 0, 201 }, b.Table<Conexao.produto>().ToList().Select(p => p.idprodutofirebird).OrderBy(i => i));
                Assert.Equal(new[] { 0, 301 }, b.Table<Conexao.gradeproduto>().ToList().Select(p => p.idgradefirebird).OrderBy(i => i));
                // The order item takes the load's price for the same product, grade and load.
                Assert.Equal(89.9, b.Table<Conexao.itenspedido>().Single().valorunit);
            }
            // Turning off the daily check moves the next sync date 180 days ahead.
            Assert.Equal(DateTime.Today.AddDays(180), Config().Data_Sinc_NovoDia);
        }

        [Fact]
        public void ErrorSoundPlays()
        {
            Menu();
            cel.Comando("tap Som Erro");
            // The audio plugin's log in the home folder begins with Play.
            Assert.StartsWith("Play", File.ReadAllText(Path.Combine(cel.Casa, "Plugin.SimpleAudioPlayer.log")));
        }

        [Fact]
        public void ManualResendSendsTheTypedOrder()
        {
            using var nuvem = new Nuvem();
            // Order 55 is transferred but not yet sent to the cloud, and it is typed into the
            // resend fields below with type T.
            Grava(new Conexao.pedido { idpedidofirebird = 55, origem_ao_importar = "CONFIRMADO", status = "TRANSFERIDO", nuvematualizada = "NAO" });
            Menu(c => { c.DominioNuvem = nuvem.Endereco; c.id_vendedor = 7; });
            cel.Comando("type editpedido 55");
            cel.Comando("type edittipo T");

            cel.Comando("tap Teste Envio Nuvem");

            // Exactly one request reached the pedidotransferidosac route, and the order is then
            // flagged as sent.
            Assert.Single(nuvem.Linhas("pedidotransferidosac"));
            using (var b = cel.Banco()) Assert.Equal("SIM", b.Table<Conexao.pedido>().Single().nuvematualizada);
        }
    }
}
