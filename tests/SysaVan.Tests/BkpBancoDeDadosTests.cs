using System.Linq;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>J47 finish the trip: the trip is finished only once the backup reached the FTP server.</summary>
    public class BkpBancoDeDadosTests : System.IDisposable
    {
        readonly Celular cel = new Celular();

        public void Dispose() => cel.Dispose();

        [Fact]
        public void J47_FailedUploadLeavesTheTripOpen()
        {
            // Nothing listens on this loopback address.
            cel.Config(c => { c.id_vendedor = 7; c.CaminhoFTP = "127.0.0.253"; c.LoginFTP = "vendedor"; c.SenhaFTP = "segredo"; });
            cel.Liga();
            cel.Comando("tap Menu");
            cel.Comando("tap Finalizar Viagem");

            Assert.Contains("ALERTA Falha!: Falha Ao Enviar Bkp", cel.Comando("Sim"));
            Assert.StartsWith("=== MainPage", cel.Comando("OK"));

            using (var banco = cel.Banco())
                Assert.Equal("NAO", banco.Table<Conexao.config_sistema>().Single().ViagemFinalizada);
        }
    }
}
