/*
 * Starts the app on its home page in different config states and checks which page or alert each
 * button leads to. It also checks what Sair writes before the process ends, and what the startup
 * check does with a queued automatic order. Each test sets the config row before Liga, since every
 * check depends on the state present at start.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>The home screen (MainPage): its menu and access gates, Sair, and the startup check.</summary>
    public class HomeTests : IDisposable
    {
        readonly Celular cel = new Celular();

        public void Dispose() => cel.Dispose();

        [Fact]
        public void J01_HomeMenuOpensItsPages()
        {
            // A default config row is enough to enable the buttons; without one, Novos stays
            // disabled, as the next test shows.
            cel.Config();
            cel.Liga();

            Assert.Contains("Pedidos Novos", cel.Comando("tap Novos"));
            cel.Comando("back");
            Assert.Contains("Pedidos Cobrança", cel.Comando("tap Cobrança"));
            cel.Comando("back");
            Assert.StartsWith("=== GerenciadorContasReceber", cel.Comando("tap Pepino/Cheque"));
            cel.Comando("back");
            Assert.Contains("Cadastro De Despesas", cel.Comando("tap Despesas"));
            cel.Comando("back");
            Assert.StartsWith("=== Menu", cel.Comando("tap Menu"));
        }

        [Fact]
        public void J01_WithoutConfigNovosOpensNothingAndStaysOff()
        {
            cel.Liga();

            var tela = cel.Comando("tap Novos");

            Assert.StartsWith("=== MainPage", tela);
            Assert.Contains("[Novos] #btPedNovoframe (desativado)", tela);
        }

        [Theory]
        [InlineData("SIM", -1, "Atenção: Viagem Finalizada")]
        [InlineData("BLOCK", -1, "Falha Dados!: Aplicativo Bloqueado!")]
        [InlineData("NAO", 24, "Atenção: Necessita Sincronizar Nuvem")]
        public void J01_GateKeepsTheSellerHome(string viagem, double horas, string alerta)
        {
            // The last cloud check was 30 hours ago, so a 24-hour interval is overdue. The -1 hour
            // cases rely on the trip state alone to raise their alert.
            cel.Config(c => { c.ViagemFinalizada = viagem; c.TempoVerificarSincronizacao = horas; c.DataUltimaVerificacaoNuvem = DateTime.Now.AddHours(-30); });
            cel.Liga();

            Assert.Contains(">> ALERTA " + alerta, cel.Comando("tap Novos"));
            var tela = cel.Comando("OK");

            Assert.StartsWith("=== MainPage", tela);
            // The trailing newline proves the button carries no "(desativado)" mark after the
            // alert.
            Assert.Contains("[Novos] #btPedNovoframe\n", tela);
            var video = File.Exists(Path.Combine(cel.Casa, "Xamarin.Essentials.log")) && File.ReadAllText(Path.Combine(cel.Casa, "Xamarin.Essentials.log")).Contains("youtube");
            // Only the blocked state opens a youtube link, which shows up in the
            // Xamarin.Essentials log in the home folder.
            Assert.Equal(viagem == "BLOCK", video);
        }

        [Fact]
        public void J02_SairZeroesTheCounterAndEndsTheApp()
        {
            cel.Config(c => c.NumeroDeNovosPedidosSemFechar = 2);

            var saida = cel.Processo("tap Sair", "show");

            // The output stops at "tap Sair", which shows the "show" step never ran because the
            // app had already ended.
            Assert.EndsWith("> tap Sair", saida.TrimEnd());
            Assert.NotEqual(0, cel.CodigoSaida);
            using (var banco = cel.Banco())
                Assert.Equal(0, banco.Table<Conexao.config_sistema>().Single().NumeroDeNovosPedidosSemFechar);
        }

        [Fact]
        public void StartupCheckOpensTheAutomaticNextOrder()
        {
            cel.Config();
            using (var banco = cel.Banco())
            {
                banco.CreateTable<Conexao.pedidonovoautomatico>();
                banco.Insert(new Conexao.pedidonovoautomatico { idcliente = 7 });
            }

            // Liga returns the first page shown. The queued automatic order replaces the home page
            // with kit selection, and its queue row is consumed.
            Assert.StartsWith("=== ConsultaKitsPersonalizados", cel.Liga());
            using (var banco = cel.Banco())
                Assert.Empty(banco.Table<Conexao.pedidonovoautomatico>());
        }
    }
}
