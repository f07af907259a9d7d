/*
 * Drives the app against a real Firebird database file built by the project's shell script. One
 * path imports a praça's loads into the phone's local tables, and the other exports a finished
 * trip back to the database. CriaBanco must run first in every test, because it both creates
 * BANCO.FDB in the phone's home folder and points the app's config at that file. Fb then opens its
 * own short connection to query the same file directly, so results can be checked from the
 * database side. Dispose frees the per-test phone when xUnit disposes the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using FirebirdSql.Data.FirebirdClient;
using Xamarin.Forms;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>The company Firebird database: load import (ConsPracas → ImportaCargas) and trip export (ExportarCarga).</summary>
    public class FirebirdTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own phone and home
        /// folder.
        /// </summary>
        readonly Celular cel = new Celular();
        /// <summary>
        /// The database sits in that per-test home folder, so no two tests share a file.
        /// </summary>
        string Arquivo => Path.Combine(cel.Casa, "BANCO.FDB");

        public void Dispose() => cel.Dispose();

        // A new company database from src/Firebird (schema, plus seed.sql when asked), and the phone's setting pointing at it.
        void CriaBanco(bool seed)
        {
            // The script is located from this source file's path, two folders up and then into
            // src/Firebird, so the lookup does not depend on where the test binaries run.
            var script = Path.Combine(Path.GetDirectoryName(Fonte()), "..", "..", "src", "Firebird", "criabanco.sh");
            // A third "seed" argument asks the script to load sample data as well as the schema;
            // the export test leaves it out to start from empty tables.
            var p = Process.Start("sh", seed ? new[] { script, Arquivo, "seed" } : new[] { script, Arquivo });
            p.WaitForExit();
            // A non-zero exit from the script fails the test here, before the app is pointed at a
            // half-built file.
            Assert.Equal(0, p.ExitCode);
            // The app's external database setting carries the connection options after the file
            // name, so the app opens the file through the same embedded server type and client
            // library that Fb uses. Seller id 1 is written in the same config change.
            cel.Config(c => { c.id_vendedor = 1; c.caminhobancoexterno = Arquivo + "; ServerType=1; ClientLibrary=libfbclient.so.2"; });
        }

        /// <summary>
        /// CallerFilePath fills f with the path of the calling source file, which is this one.
        /// </summary>
        static string Fonte([CallerFilePath] string f = null) => f;

        object Fb(string sql)
        {
            // With pooling off, disposing the connection closes it rather than keeping it open in
            // a pool between calls.
            using (var c = new FbConnection("database=" + Arquivo + "; ServerType=1; ClientLibrary=libfbclient.so.2; user=SYSDBA; Charset=ISO8859_1; Pooling=false"))
            {
                c.Open();
                // Only the first column of the first row is returned, in its Firebird type, which
                // is why callers compare against decimal, long or string.
                using (var cmd = new FbCommand(sql, c)) return cmd.ExecuteScalar();
            }
        }

        // Home → Menu → the restricted "Importar Carga Banco" (shown as the password gate shows it) → search → tap → Confirmar.
        void ImportaPraca()
        {
            cel.Liga();
            cel.Comando("tap Menu");
            // The button is restricted, so it must be revealed before it can be tapped.
            cel.Revela("btimportarbanco");
            Assert.StartsWith("=== ConsPracas", cel.Comando("tap btimportarbanco"));
            cel.Comando("type EditPesquisa centro");
            // The lowercase search still finds the upper-case praça, and the praça must be the
            // first result because the next step picks item 0.
            Assert.Contains("item 0) PRAÇA CENTRO", cel.Comando("tap Pesquisar"));
            Assert.StartsWith("=== ImportaCargas", cel.Comando("item 0"));
            // The app kills its process once this alert is answered; it runs in this one, so the alert stays unanswered.
            Assert.Contains(">> ALERTA Atenção!!!: O Aplicativo Será Fechado Para Atualizar Os Dados Favor Reabrir", cel.Comando("tap Confirmar"));
        }

        [Fact]
        public void J45_ImportsThePracaLoadsFromFirebird()
        {
            CriaBanco(seed: true);

            ImportaPraca();

            // Each expectation below follows from the seed data: load 10 (confirmed), load 11
            // (typed) and the rows that hang off them are copied into the local tables.
            using (var banco = cel.Banco())
            {
                Assert.Equal("JOÃO VENDEDOR", banco.Table<Conexao.config_sistema>().Single().nomevendedor);
                Assert.Equal(new[] { "10 CONFIRMADO", "11 DIGITADO" }, banco.Table<Conexao.carga>().ToList().Select(c => c.Id_firebird + " " + c.Status));
                Assert.Equal(new[] { "ANA D'ÁVILA", "MARIA DA CONCEIÇÃO" }, banco.Table<Conexao.clientes>().ToList().Select(c => c.nome).OrderBy(n => n));
                Assert.Equal(2, banco.Table<Conexao.produto>().Count());
                Assert.Equal(3, banco.Table<Conexao.gradeproduto>().Count());
                Assert.Equal(2, banco.Table<Conexao.cores>().Count());
                Assert.Equal("PRAÇA CENTRO", banco.Table<Conexao.praca>().Single().nome);
                Assert.Equal(2, banco.Table<Conexao.itens_carga>().Count());
                Assert.Equal(new[] { "KIT MARIA", "PADRAO" }, banco.Table<Conexao.kit_personalizados>().ToList().Select(k => k.identificacao_kit).OrderBy(n => n));
                // Two kit items share the price 39.9, so the sorted list keeps the duplicate.
                Assert.Equal(new[] { 39.9, 39.9, 89.5 }, banco.Table<Conexao.itens_kit_personalizado>().ToList().Select(i => i.valor_unit).OrderBy(v => v));
                Assert.Equal(new[] { "1000 CONFIRMADO", "1001 PEPINO" }, banco.Table<Conexao.pedido>().ToList().Select(p => p.idpedidofirebird + " " + p.status).OrderBy(n => n));
                // Each order's idcliente is read back as a local primary key, which shows the
                // import relinks orders to the newly inserted local clients.
                Assert.Equal(new[] { "1000 MARIA DA CONCEIÇÃO", "1001 ANA D'ÁVILA" }, banco.Table<Conexao.pedido>().ToList().OrderBy(p => p.idpedidofirebird).Select(p => p.idpedidofirebird + " " + banco.Get<Conexao.clientes>(p.idcliente).nome));
                Assert.Equal(new[] { 1.0, 3.0 }, banco.Table<Conexao.itenspedido>().ToList().Select(i => i.quantvendida).OrderBy(q => q));
                Assert.Equal(new[] { "BLUSA MALHA 60001", "CALÇA JEANS 60201" }, banco.Table<Conexao.itenspedido>().ToList().Select(i => i.descricaoproduto + " " + i.codbarrasgrade).OrderBy(n => n));
                Assert.Equal(35.50, banco.Table<Conexao.contas_receber>().Single().valor);
                Assert.Equal(10, banco.Table<Conexao.config_comissao>().Single().porcentagem01);
            }
        }

        [Fact]
        public void WithoutAConfirmedLoadOnlyTheNewLoadIsImportedAfterTheWipe()
        {
            CriaBanco(seed: true);
            // Closing load 10 leaves only the typed load 11, so no confirmed load exists to bring
            // clients, products, orders and receivables with it.
            Fb("update SAC_CARGA set STATUS = 'FECHADO' where ID_CARGA = 10");
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.clientes>();
                // A client left over from an earlier trip. The import must wipe it even though
                // nothing replaces it.
                banco.Insert(new Conexao.clientes { idclientefirebird = 55, nome = "DA VIAGEM ANTERIOR" });
            }

            ImportaPraca();

            using (var banco = cel.Banco())
            {
                Assert.Equal("11 DIGITADO", banco.Table<Conexao.carga>().ToList().Select(c => c.Id_firebird + " " + c.Status).Single());
                Assert.Equal(2, banco.Table<Conexao.itens_carga>().Count());
                // Load 11's two kits are still imported.
                Assert.Equal(2, banco.Table<Conexao.kit_personalizados>().Count());
                Assert.Empty(banco.Table<Conexao.clientes>());
                Assert.Empty(banco.Table<Conexao.produto>());
                Assert.Empty(banco.Table<Conexao.praca>());
                Assert.Empty(banco.Table<Conexao.pedido>());
                Assert.Empty(banco.Table<Conexao.contas_receber>());
            }
        }

        [Fact]
        public void J46_ExportsTheTripToFirebird()
        {
            // Without seed data the Firebird tables start empty, so the only export rows are the
            // ones this trip produces.
            CriaBanco(seed: false);
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.praca>();
                banco.Insert(new Conexao.praca { idpracafirebird = 1, nome = "PRAÇA CENTRO" });
                banco.CreateTable<Conexao.clientes>();
                banco.Insert(new Conexao.clientes { idclientefirebird = 100, nome = "MARIA D'ÁVILA" });
                banco.CreateTable<Conexao.pedido>();
                // idcliente 1 is the local row id of the client just inserted, and the export must
                // turn it into Firebird id 100. The payments below add up to totalvenda: 50 cash +
                // 10 cheque + 19.8 card = 79.8.
                banco.Insert(new Conexao.pedido { idpedidofirebird = 1000, idcarga = 10, idcliente = 1, idvendedor = 1, status = "FECHADO", totalvenda = 79.8, totaldinheiro = 50, datafechamento = new DateTime(2026, 12, 13) });
                banco.CreateTable<Conexao.itenspedido>();
                // quantvendida 2.5 is checked below as the text "2,5".
                banco.Insert(new Conexao.itenspedido { idpedido = 1, idproduto = 500, idgrade = 600, quantidade = 3, quantvendida = 2.5, valorunit = 39.9, iditemfirebird = 1100 });
                banco.CreateTable<Conexao.contas_receber>();
                banco.Insert(new Conexao.contas_receber { id_recebimento_firebird = 1200, valor = 35.5, valor_quitado = 35.5, recebido = "SIM" });
                banco.CreateTable<Conexao.dinheiro>();
                banco.Insert(new Conexao.dinheiro { valor = 50, numeroorigem = 1, origem = "PEDIDO" });
                banco.CreateTable<Conexao.cheque>();
                banco.Insert(new Conexao.cheque { valor = 10, numeroorigem = 1, origem = "PEDIDO" });
                banco.CreateTable<Conexao.cartaobancario>();
                banco.Insert(new Conexao.cartaobancario { valor = 19.8, numeroorigem = 1, origem = "PEDIDO" });
                banco.CreateTable<Conexao.depositobancario>();
                // This deposit is tied to the receivable through its Firebird id 1200, not to the
                // order.
                banco.Insert(new Conexao.depositobancario { valor = 35.5, numeroorigem = 1200, origem = "RECEBIMENTO" });
            }

            // Processo runs the steps as one app run whose exit code is later read as CodigoSaida.
            // The eleven "OK"s answer the alerts raised along the way.
            var saida = cel.Processo(new[] { "tap Menu", "tap Exportar Carga", "tap Confirmar" }.Concat(Enumerable.Repeat("OK", 11)).ToArray());

            Assert.DoesNotContain("Falha", saida);
            Assert.Contains("ALERTA Atenção!!!: Registrado SUcesso OK", saida);
            Assert.Contains("ALERTA Atenção!!!: O Aplicativo Será Fechado Para Atualizar Os Dados", saida);
            // The app ends its own process after exporting, so the exit code is non-zero.
            Assert.NotEqual(0, cel.CodigoSaida);
            // All later checks are limited to this export's id, found by praça 1, the server's
            // current date and the success flag.
            var id = Fb("select ID_EXPORTACAO from SQLITE_EXPORTACAO where ID_PRACA = 1 and DATA_EXPORTACAO = CURRENT_DATE and EXPORTADO_COM_SUCESSO = 'SIM'");
            Assert.Equal("MARIA D'ÁVILA", Fb("select NOME from SQLITE_CLIENTES where ID_CLIENTE_FIREBIRD = 100 and ID_CLIENTE_SQLITE = 1 and ID_EXPORTACAO = " + id));
            // The value comes back as a decimal, hence 79.8m. The date literal uses Firebird's
            // day.month.year form.
            Assert.Equal(79.8m, Fb("select TOTAL_VENDA from SQLITE_PEDIDOS where ID_PEDIDO_FIREBIRD = 1000 and ID_CLIENTE = 100 and DATA_FECHAMENTO = '13.12.2026' and ID_EXPORTACAO = " + id));
            // QUANT_VENDIDA comes back as text with a decimal comma.
            Assert.Equal("2,5", Fb("select QUANT_VENDIDA from SQLITE_ITENSPEDIDOS where ID_ITEM_FIREBIRD = 1100 and VALOR_UNIT = 39.9 and ID_EXPORTACAO = " + id));
            Assert.Equal("SIM", Fb("select RECEBIDO from SQLITE_CONTAS_RECEBER where ID_RECEBIMENTO_FIREBIRD = 1200 and ID_EXPORTACAO = " + id));
            foreach (var tabela in new[] { "SQLITE_DINHEIRO", "SQLITE_CHEQUE", "SQLITE_CARTAO", "SQLITE_DEPOSITO" })
                Assert.Equal(1L, Fb("select count(*) from " + tabela + " where ID_EXPORTACAO = " + id));
        }
    }
}
