using System.Diagnostics;
using System.Linq;
using SysaVan.Host;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>G1: the periodic task App.OnStart adds, run while the app is in the background.</summary>
    public class BackgroundServiceTests : System.IDisposable
    {
        readonly Celular cel = new Celular();

        public void Dispose() => cel.Dispose();

        [Fact]
        public void G1_LeftInTheBackgroundFromHomeTheAppClosesItself()
        {
            cel.Config(c => c.NumeroDeNovosPedidosSemFechar = 2);
            var inicio = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            inicio.ArgumentList.Add(typeof(Telefone).Assembly.Location);
            inicio.Environment["HOME"] = cel.Casa;
            using (var processo = Process.Start(inicio))
            {
                processo.StandardInput.WriteLine("sleep");
                processo.StandardInput.Flush();
                // stdin stays open: only the 15 s task can end the process.
                Assert.True(processo.WaitForExit(60000));
                Assert.NotEqual(0, processo.ExitCode);
            }
            using (var banco = cel.Banco())
                Assert.Equal(0, banco.Table<Conexao.config_sistema>().Single().NumeroDeNovosPedidosSemFechar);
        }

        [Fact]
        public void G1_InsideAnOrderTheAppIsNotClosed()
        {
            new Conexao().DesativaTempoOcioso();

            Assert.True(new BackgroundService(0).StartJob().Result);
        }
    }
}
