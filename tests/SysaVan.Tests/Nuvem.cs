using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>
    /// The cloud stand-in (stubs/cloud, built with the tests) on a free loopback port with the shipped seed (with the
    /// test's changes) and a temp data file. Endereco goes into config_sistema.DominioNuvem; Linhas(table) reads the
    /// rows it has stored.
    /// </summary>
    public sealed class Nuvem : IDisposable
    {
        readonly Process processo;
        public readonly string Dados = Path.Combine(Path.GetTempPath(), "nuvem-" + Guid.NewGuid().ToString("N") + ".json");
        public string Endereco { get; }

        /// <param name="ajuste">Changes to the shipped seed for this run.</param>
        public Nuvem(Action<JsonObject> ajuste = null)
        {
            string semente = Path.Combine(AppContext.BaseDirectory, "seed.json");
            if (ajuste != null)
            {
                var dados = JsonNode.Parse(File.ReadAllText(semente)).AsObject();
                ajuste(dados);
                File.WriteAllText(Dados, dados.ToJsonString());
            }
            var inicio = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "SysaVan.Cloud.dll"), "--urls", "http://127.0.0.1:0",
                "--seed", semente, "--data", Dados })
                inicio.ArgumentList.Add(a);
            var porta = new TaskCompletionSource<string>();
            processo = Process.Start(inicio);
            processo.OutputDataReceived += (s, e) =>
            {
                int i = e.Data?.IndexOf("Now listening on: ") ?? -1;
                if (i >= 0) porta.TrySetResult(e.Data.Substring(i + 18).Trim());
            };
            processo.ErrorDataReceived += (s, e) => { };
            processo.BeginOutputReadLine();
            processo.BeginErrorReadLine();
            Assert.True(porta.Task.Wait(30000), "cloud stand-in did not start");
            Endereco = porta.Task.Result;
        }

        /// <summary>The rows of one table of the stand-in's data file, as it stands now.</summary>
        public JsonObject[] Linhas(string tabela) =>
            (JsonNode.Parse(File.ReadAllText(Dados))[tabela] as JsonArray)?.Select(n => n.AsObject()).ToArray() ?? Array.Empty<JsonObject>();

        public void Dispose()
        {
            try { processo.Kill(true); processo.WaitForExit(); } catch (InvalidOperationException) { }
            processo.Dispose();
            File.Delete(Dados);
        }
    }
}
