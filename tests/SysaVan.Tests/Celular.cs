using System;
using System.Diagnostics;
using System.IO;
using SQLite;
using SysaVan.Host;
using Xunit;

// Xamarin.Forms keeps static state (Application.Current, Device.PlatformServices) and HOME is
// process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SysaVan.Tests
{
    /// <summary>
    /// A phone for one test: a fresh HOME, the app's database there, and the host's text screen.
    /// Liga() starts the app in this process; Processo() runs the host as a child process, for jobs
    /// that end the process.
    /// </summary>
    public sealed class Celular : IDisposable
    {
        public readonly string Casa = Path.Combine(Path.GetTempPath(), "celular-" + Guid.NewGuid().ToString("N"));
        public string Pasta => Path.Combine(Casa, "Documents");
        public Telefone Telefone { get; private set; }
        public int CodigoSaida { get; private set; }

        public Celular() => Directory.CreateDirectory(Pasta);

        public SQLiteConnection Banco() => new SQLiteConnection(Path.Combine(Pasta, "siswebsac01.db3"));

        /// <summary>Saves the app's one config row, with the given changes on plain defaults.</summary>
        public void Config(Action<Conexao.config_sistema> ajuste = null)
        {
            var config = new Conexao.config_sistema { ViagemFinalizada = "NAO", TempoVerificarSincronizacao = -1, VendedorAtualizado = "SIM", TamanhoLayout = "celular" };
            ajuste?.Invoke(config);
            using (var banco = Banco())
            {
                banco.CreateTable<Conexao.config_sistema>();
                banco.Insert(config);
            }
        }

        /// <summary>Starts the app on this phone and returns the first screen.</summary>
        public string Liga()
        {
            Telefone = new Telefone(Casa);
            Assert.Empty(Telefone.Erros);
            return Telefone.Mostra();
        }

        /// <summary>Types one line (a command or the answer to what is on screen); returns the screen.</summary>
        public string Comando(string linha)
        {
            var tela = Telefone.Comando(linha);
            Assert.Empty(Telefone.Erros);
            return tela;
        }

        public string Tela => Telefone.Mostra();

        /// <summary>A control of the page on top, by its x:Name, read on the phone's main thread.</summary>
        public T Controle<T>(string nome) where T : Xamarin.Forms.Element
        {
            T controle = null;
            Telefone.Laco.Send(_ =>
            {
                var topo = Telefone.Tela.Topo();
                controle = (T)topo.GetType().GetField(nome, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(topo);
            }, null);
            return controle;
        }

        /// <summary>
        /// Tests start behind a gate: shows the control (or its parent so many levels up) that the restricted
        /// password or the page's own layout keeps hidden.
        /// </summary>
        public void Revela(string nome, int acima = 0)
        {
            Xamarin.Forms.Element elemento = Controle<Xamarin.Forms.Element>(nome);
            for (int i = 0; i < acima; i++) elemento = elemento.Parent;
            Telefone.Laco.Send(_ => ((Xamarin.Forms.VisualElement)elemento).IsVisible = true, null);
        }

        /// <summary>Runs the host as a child process with these lines on standard input; returns what it printed.</summary>
        public string Processo(params string[] linhas)
        {
            var inicio = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            inicio.ArgumentList.Add(typeof(Telefone).Assembly.Location);
            inicio.Environment["HOME"] = Casa;
            using (var processo = Process.Start(inicio))
            {
                var saida = processo.StandardOutput.ReadToEndAsync();
                var erros = processo.StandardError.ReadToEndAsync();
                try
                {
                    foreach (var linha in linhas) processo.StandardInput.WriteLine(linha);
                    processo.StandardInput.Close();
                }
                catch (IOException) { }
                if (!processo.WaitForExit(180000)) processo.Kill(true);
                processo.WaitForExit();
                CodigoSaida = processo.ExitCode;
                return saida.Result + erros.Result;
            }
        }

        public void Dispose()
        {
            Telefone?.Dispose();
            try { Directory.Delete(Casa, true); } catch (IOException) { }
        }
    }
}
