/*
 * Drives a new Celular through Menu, Nova Instalação and Confirmar, then opens its database to
 * check the config_sistema defaults; each test gets its own Celular, released in Dispose.
 */
using System.Linq;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>J62 prepare a new installation on a device with no config row yet.</summary>
    public class PreparaParaTesteClienteTests : System.IDisposable
    {
        readonly Celular cel = new Celular();

        public void Dispose() => cel.Dispose();

        [Fact]
        public void J62_WithoutConfigTheDefaultRowIsSeeded()
        {
            cel.Liga();
            cel.Comando("tap Menu");
            cel.Comando("tap Nova Instalação");
            cel.Comando("tap Confirmar");

            using (var banco = cel.Banco())
            {
                // Single fails the test if the taps left no config row or more than one.
                var config = banco.Table<Conexao.config_sistema>().Single();
                Assert.Equal("NAO", config.ViagemFinalizada);
                Assert.Equal("", config.DominioNuvem);
                Assert.Equal(-1, config.TempoVerificarSincronizacao);
            }
        }
    }
}
