using System;
using System.IO;
using System.Linq;
using SysaVan;
using Xunit;

namespace SysaVan.Tests
{
    // HOME is process-wide, so this collection runs alone.
    [CollectionDefinition("Conexao", DisableParallelization = true)]
    public class ConexaoCollection { }

    /// <summary>
    /// Conexao's own rules, used the way the pages use it. Each test gets a fresh data folder:
    /// the app keeps its SQLite file in MyDocuments, which is $HOME/Documents here.
    /// </summary>
    [Collection("Conexao")]
    public class ConexaoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder and its own
        /// database file.
        /// </summary>
        readonly string pasta = Path.Combine(Path.GetTempPath(), "conexao-" + Guid.NewGuid().ToString("N"));
        readonly Conexao con;

        public ConexaoTests()
        {
            Directory.CreateDirectory(Path.Combine(pasta, "Documents"));
            // HOME is set before the Conexao is built, so whatever path it works out lands in this
            // test's folder rather than the real Documents.
            Environment.SetEnvironmentVariable("HOME", pasta);
            con = new Conexao();
        }

        public void Dispose()
        {
            // Tests that never open the connection leave consqlite null. Closing it before the
            // delete keeps the database file from being held open.
            con.consqlite?.Dispose();
            Directory.Delete(pasta, true);
        }

        [Fact]
        public void ZeraValorNovosPedidosSemFechar_ClearsTheCounterOfEveryRow()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            con.consqlite.Insert(new Conexao.config_sistema { NumeroDeNovosPedidosSemFechar = 3 });
            con.consqlite.Insert(new Conexao.config_sistema { NumeroDeNovosPedidosSemFechar = 1 });

            // A second Conexao with its own connection shows the reset reaches every row of the
            // shared file, not just what this connection sees.
            new Conexao().ZeraValorNovosPedidosSemFechar();

            var linhas = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            Assert.Equal(2, linhas.Count);
            Assert.All(linhas, l => Assert.Equal(0, l.NumeroDeNovosPedidosSemFechar));
        }

        [Fact]
        public void TrataCaracterEspecial_NullGivesEmptyText()
        {
            Assert.Equal("", con.TrataCaracterEspecial(null));
        }

        [Fact]
        public void TrataCaracterEspecial_StripsAccentsAndQuotesAndIsIdempotent()
        {
            string tratado = con.TrataCaracterEspecial("Açougue São João D'Ávila \"Zé\" nº 5");

            Assert.Equal("Acougue Sao Joao DAvila Ze nº 5", tratado);
            // Applying it to its own output changes nothing. "nº" survives both passes, so º is
            // not treated as an accent.
            Assert.Equal(tratado, con.TrataCaracterEspecial(tratado));
        }

        [Fact]
        public void AbrirConSqLite_CalledAgainKeepsTheSameWorkingConnection()
        {
            con.AbrirConSqLite();
            var primeira = con.consqlite;
            con.consqlite.CreateTable<Conexao.controle>();
            con.consqlite.Insert(new Conexao.controle { Campo = "PEDIDO", Valor = 2000000001 });

            // A repeated open must reuse the existing connection; replacing it would break the
            // Same check and drop the table just written.
            con.AbrirConSqLite();

            Assert.Same(primeira, con.consqlite);
            var lidos = con.consqlite.Query<Conexao.controle>("select * from controle where campo = ?", "PEDIDO");
            Assert.Equal(2000000001, lidos.Single().Valor);
            Assert.True(File.Exists(con.bancosqlite));
        }

        [Fact]
        public void RegistraHistorico_AppendsADatedLineBesideTheDatabase()
        {
            con.RegistraHistorico("voltar tela gerenciadorpedidos");
            // The second instance must append to the same file rather than overwrite it. Each line
            // is "dd/MM/yyyy HH:mm:ss - text".
            new Conexao().RegistraHistorico("btsalvar novo tela cadcliente nome = JOAO");

            var linhas = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(con.bancosqlite), "historico.txt"));
            Assert.Equal(2, linhas.Length);
            Assert.EndsWith("voltar tela gerenciadorpedidos", linhas[0]);
            Assert.Matches(@"^\d{2}/\d{2}/\d{4} \d{2}:\d{2}:\d{2} - btsalvar", linhas[1]);
        }
    }
}
