// Stands in for the Android head of the app (the phone's platform): the main-thread loop,
// Device.PlatformServices, what the head registers in DependencyService, and the answers to
// DisplayAlert / DisplayActionSheet / DisplayPromptAsync, which are shown on the text screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SysaVan.Host
{
    /// <summary>The phone's main thread: one loop running posted actions and Device timers.</summary>
    public sealed class LacoPrincipal : SynchronizationContext
    {
        /// <summary>
        /// One Device timer: Quando is the next due time in UTC, Intervalo the period, and Acao the
        /// callback, whose false return ends the timer. Disparou is set once the callback has run
        /// and asked to repeat.
        /// </summary>
        sealed class Cronometro { public DateTime Quando; public TimeSpan Intervalo; public Func<bool> Acao; public bool Disparou; }

        /// <summary>
        /// Guards fila, cronometros, executando, parar and ultimaAtividade. Every change that gives
        /// Roda work pulses it, so the loop's timed Monitor.Wait wakes at once instead of sleeping
        /// out its interval.
        /// </summary>
        readonly object trava = new object();
        readonly Queue<Action> fila = new Queue<Action>();
        readonly List<Cronometro> cronometros = new List<Cronometro>();
        readonly Thread thread;
        /// <summary>
        /// Counts operations begun through this context, for example by async void handlers.
        /// EsperaOcioso treats a positive count as app work still in flight.
        /// </summary>
        int operacoes;
        bool executando, parar;
        DateTime ultimaAtividade = DateTime.UtcNow;
        /// <summary>
        /// Receives any exception thrown by a queued action. The loop then carries on with the next
        /// action instead of dying.
        /// </summary>
        public Action<Exception> Erro;
        public Action DepoisDeCada;

        public LacoPrincipal()
        {
            // A background thread, so it does not keep the process alive. All app code, page
            // events and timers run on it.
            thread = new Thread(Roda) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool NaThread => Thread.CurrentThread == thread;
        /// <summary>
        /// Returns the same instance, so continuations captured from a copy still come back to this
        /// one loop.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;
        public override void Post(SendOrPostCallback d, object state) => Enfileira(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref operacoes);
        public override void OperationCompleted() => Interlocked.Decrement(ref operacoes);

        /// <summary>
        /// Runs the callback and blocks the caller until it is done. On the loop thread itself it
        /// runs inline, because waiting for its own queue would never end.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (NaThread) { d(state); return; }
            Exception erro = null;
            using (var feito = new ManualResetEventSlim())
            {
                Enfileira(() => { try { d(state); } catch (Exception e) { erro = e; } finally { feito.Set(); } });
                feito.Wait();
            }
            // An exception from the callback is rethrown on the calling thread, so Comando and
            // Mostra see app failures raised inside Send.
            if (erro != null) throw erro;
        }

        public void Enfileira(Action acao)
        {
            lock (trava) { fila.Enqueue(acao); Monitor.PulseAll(trava); }
        }

        /// <summary>
        /// The first firing is one interval from now. The pulse makes Roda recompute how long it
        /// may wait.
        /// </summary>
        public void Cronometra(TimeSpan intervalo, Func<bool> acao)
        {
            lock (trava)
            {
                cronometros.Add(new Cronometro { Quando = DateTime.UtcNow + intervalo, Intervalo = intervalo, Acao = acao });
                Monitor.PulseAll(trava);
            }
        }

        /// <summary>
        /// Roda returns at its next check. Actions still queued are then never run.
        /// </summary>
        public void Para()
        {
            lock (trava) { parar = true; Monitor.PulseAll(trava); }
        }

        void Roda()
        {
            // Installing itself as the thread's context makes awaits in app code resume on this
            // loop.
            SetSynchronizationContext(this);
            while (true)
            {
                Action acao;
                lock (trava)
                {
                    while (true)
                    {
                        if (parar) return;
                        var agora = DateTime.UtcNow;
                        // Due timers leave the list while they are queued and running. Dispara
                        // puts back only those that ask to repeat. ToList lets the list be changed
                        // during the pass.
                        foreach (var c in cronometros.Where(c => c.Quando <= agora).ToList())
                        {
                            cronometros.Remove(c);
                            fila.Enqueue(() => Dispara(c));
                        }
                        if (fila.Count > 0) break;
                        // The wait runs until just past the nearest due time, capped at one
                        // second. Example: a timer due in 40.3 ms gives (int)40.3 + 1 = 41 ms. No
                        // timers gives 1000 ms, and any pulse ends the wait early.
                        var espera = cronometros.Count == 0 ? 1000 : Math.Clamp((int)(cronometros.Min(c => c.Quando) - agora).TotalMilliseconds + 1, 1, 1000);
                        Monitor.Wait(trava, espera);
                    }
                    acao = fila.Dequeue();
                    // Set under the lock before the action runs outside it, so EsperaOcioso never
                    // sees an empty queue and takes that as idle while work is in progress.
                    executando = true;
                }
                // The action runs outside the lock so other threads can queue work meanwhile.
                // DepoisDeCada runs only when the action did not throw.
                try { acao(); DepoisDeCada?.Invoke(); }
                catch (Exception e) { Erro?.Invoke(e); }
                // The end time of the last action starts the 150 ms quiet period that EsperaOcioso
                // requires.
                lock (trava) { executando = false; ultimaAtividade = DateTime.UtcNow; }
            }
        }

        void Dispara(Cronometro c)
        {
            // A false return drops the timer for good, since it was already taken off the list.
            if (!c.Acao()) return;
            lock (trava)
            {
                c.Disparou = true;
                // The next firing counts from the end of this callback, so the period stretches by
                // the callback's own run time.
                c.Quando = DateTime.UtcNow + c.Intervalo;
                cronometros.Add(c);
            }
        }

        /// <summary>
        /// Waits until nothing is queued, every timer has fired once, and the app's async handlers
        /// are finished or waiting for an answer on the screen.
        /// </summary>
        public void EsperaOcioso(Func<bool> esperandoResposta, TimeSpan limite)
        {
            // Checks every 20 ms. If limite passes first it simply returns, with the app possibly
            // still busy.
            var fim = DateTime.UtcNow + limite;
            while (DateTime.UtcNow < fim)
            {
                lock (trava)
                {
                    var agora = DateTime.UtcNow;
                    // Idle means all of the following: nothing queued or running; no timer still
                    // awaiting its first firing; 150 ms since the last action; and no counted
                    // operation, unless a question is waiting, since handlers blocked on an answer
                    // cannot finish. A repeating timer that has fired once does not block. Still,
                    // one firing every 16 ms keeps resetting the quiet period.
                    if (parar || (fila.Count == 0 && !executando && !cronometros.Any(c => !c.Disparou)
                        && agora - ultimaAtividade > TimeSpan.FromMilliseconds(150)
                        && (Volatile.Read(ref operacoes) <= 0 || esperandoResposta())))
                        return;
                }
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>A question on the screen (alert, action sheet, prompt, scanner) answered by the next line.</summary>
    public sealed class Pergunta
    {
        public string Texto;
        /// <summary>
        /// Returns false when the line is not an acceptable answer. The question then stays open.
        /// </summary>
        public Func<string, bool> Responde;
    }

    /// <summary>The phone: platform services, the head's DependencyService classes, the app's lifecycle.</summary>
    public sealed class Telefone : IPlatformServices, ISystemResourcesProvider, IDisposable
    {
        public readonly LacoPrincipal Laco = new LacoPrincipal();
        /// <summary>
        /// Open questions, answered oldest first. Tela shows only the first one.
        /// </summary>
        public readonly List<Pergunta> Perguntas = new List<Pergunta>();
        /// <summary>
        /// Things the phone did outside the app. Mostra prints each one once as a » line, then
        /// clears them.
        /// </summary>
        public readonly List<string> Avisos = new List<string>();
        public readonly List<Exception> Erros = new List<Exception>();
        /// <summary>
        /// The full path of the MyDocuments folder. The Download folder is made next to it.
        /// </summary>
        public readonly string Dados;
        public Application App;
        public bool Encerrado;
        public Tela Tela;
        static readonly object assinante = new object();
        /// <summary>
        /// The newest phone. The static MessagingCenter handlers and the DependencyService classes
        /// reach the current state through it.
        /// </summary>
        static Telefone atual;

        public Telefone(string home = null)
        {
            // HOME is set before any folder lookup, so Dados and LocalApplicationData both resolve
            // under the given home.
            if (home != null) Environment.SetEnvironmentVariable("HOME", home);
            // The app's own folders: MyDocuments is $HOME/Documents here, and only once it exists.
            Dados = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify)).FullName;
            // Created up front because Salvar writes files into it.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            var cultura = new CultureInfo("pt-BR");
            // pt-BR for every thread, which sets number and date formatting and the culture used
            // by Igual.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = cultura;
            Laco.Erro = e => { Erros.Add(e); Avisa("ERRO na app: " + e.GetType().Name + ": " + e.Message); Console.Error.WriteLine(e); };
            Tela = new Tela(this);
            Laco.DepoisDeCada = Tela.Acompanha;
            // Subscriptions are static and keyed by assinante, so they are made once. Later phones
            // reuse them through atual.
            if (atual == null) Assina();
            atual = this;
            // The platform services and the DependencyService registrations are set before the app
            // is built on the loop, because the app constructor may use them.
            Device.PlatformServices = this;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            DependencyService.RegisterSingleton<ISave>(new Salvar());
            DependencyService.RegisterSingleton<IAndroidPath>(new CaminhoAndroid());
            DependencyService.RegisterSingleton<IInstaladorApk>(new Instalador());
            DependencyService.RegisterSingleton<Service.IPrintService>(new Impressora());
            DependencyService.RegisterSingleton<Service.IQrCodeScanningService>(new Leitor());
            Laco.Send(_ =>
            {
                while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0) Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
                App = new SysaVan.App();
                Application.Current = App;
                // Navigation transitions are hooked only when MainPage is itself a NavigationPage.
                if (App.MainPage is NavigationPage nav) Tela.Transicoes(nav);
                App.SendStart();
            }, null);
            // Returns only after startup has settled or a question is waiting, so the first Mostra
            // shows a stable screen.
            Espera();
        }

        public static void Avisa(string texto) => atual.Avisos.Add(texto);

        /// <summary>Runs one screen command (or answers the question on screen) and returns the screen.</summary>
        public string Comando(string linha)
        {
            string resposta = null;
            Laco.Send(_ => resposta = Tela.Executa(linha), null);
            Espera();
            // A refused command prints its message above the screen, for example "(não há item 7)"
            // followed by the page.
            return resposta == null ? Mostra() : resposta + "\n" + Mostra();
        }

        /// <summary>The screen, with what the phone did outside the app since the last look (» lines).</summary>
        public string Mostra()
        {
            string tela = null;
            Laco.Send(_ =>
            {
                // Avisos is read and cleared on the loop, the thread that also adds to it, so
                // nothing is lost between the two.
                tela = Tela.Mostra() + string.Concat(Avisos.Select(a => "\n» " + a));
                Avisos.Clear();
            }, null);
            return tela;
        }

        public void Espera() => Laco.EsperaOcioso(() => Perguntas.Count > 0, TimeSpan.FromSeconds(60));

        public void Dispose()
        {
            // The phone's process ends with the app: its background task goes with it.
            Matcha.BackgroundService.BackgroundAggregatorService.StopBackgroundService();
            // Questions are cleared only while this phone is still atual, so a newer phone keeps
            // its own.
            Laco.Para();
            if (atual == this) Perguntas.Clear();
        }

        // The phone's answers to the pages' DisplayAlert, DisplayActionSheet and DisplayPromptAsync.
        static void Assina()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(assinante, Page.AlertSignalName, (p, a) => atual.Perguntas.Add(new Pergunta
            {
                Texto = "ALERTA " + a.Title + ": " + a.Message + " [" + string.Join("] [", new[] { a.Accept, a.Cancel }.Where(b => b != null)) + "]",
                Responde = l =>
                {
                    // Given Accept "Sim" and Cancel "Não", typing "sim" gives true and "não" gives
                    // false, while "talvez" is refused. With no Accept button, any line closes the
                    // alert with false.
                    if (a.Accept != null && Igual(l, a.Accept)) a.SetResult(true);
                    else if (a.Accept == null || Igual(l, a.Cancel)) a.SetResult(false);
                    else return false;
                    return true;
                }
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(assinante, Page.ActionSheetSignalName, (p, a) =>
            {
                // Buttons are numbered from 0 in the order listed: the sheet's own buttons, then
                // Destruction, then Cancel.
                var botoes = a.Buttons.Where(b => b != null).ToList();
                if (a.Destruction != null) botoes.Add(a.Destruction);
                if (a.Cancel != null) botoes.Add(a.Cancel);
                atual.Perguntas.Add(new Pergunta
                {
                    Texto = "ESCOLHA " + a.Title + ": " + string.Join("  ", botoes.Select((b, i) => i + ") " + b)),
                    Responde = l =>
                    {
                        // Text is matched before number. With [Editar, Excluir, Cancelar], "2"
                        // chooses Cancelar unless a button is literally named "2".
                        var b = botoes.FirstOrDefault(x => Igual(l, x)) ?? (int.TryParse(l, out var n) && n >= 0 && n < botoes.Count ? botoes[n] : null);
                        if (b == null) return false;
                        a.SetResult(b);
                        return true;
                    }
                });
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(assinante, Page.PromptSignalName, (p, a) => atual.Perguntas.Add(new Pergunta
            {
                Texto = "PERGUNTA " + a.Title + ": " + a.Message + " (" + a.InitialValue + ") [" + a.Accept + "] [" + a.Cancel + "]",
                Responde = l => { a.SetResult(l == a.Cancel ? null : l); return true; }
            }));
        }

        /// <summary>
        /// Trims both sides and ignores case under the current culture, which is pt-BR. Two nulls
        /// count as equal.
        /// </summary>
        static bool Igual(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.CurrentCultureIgnoreCase);

        // IPlatformServices, as the Android head gives it.
        public bool IsInvokeRequired => !Laco.NaThread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        /// <summary>
        /// Reports Android, so the app's Device.RuntimePlatform checks take their Android branches.
        /// </summary>
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => Laco.Enfileira(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Laco.Cronometra(interval, callback);
        public Ticker CreateTicker() => new Relogio(Laco);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        /// <summary>
        /// Lower-case hexadecimal MD5 of the UTF-8 bytes.
        /// </summary>
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public void OpenUriAction(Uri uri) => Avisa("abre endereço: " + uri);
        /// <summary>
        /// Main stops reading lines once Encerrado is set.
        /// </summary>
        public void QuitApplication() => Encerrado = true;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        /// <summary>
        /// A fresh wrapper on each call, all sharing the .isolado folder under Dados.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new Armazenamento(Path.Combine(Dados, ".isolado"));

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var resposta = await new HttpClient().GetAsync(uri, cancellationToken);
            // Any non-success status gives a null stream instead of an exception.
            return resposta.IsSuccessStatusCode ? await resposta.Content.ReadAsStreamAsync() : null;
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            NamedSize.Caption => 12, _ => 14,
        };

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        /// <summary>
        /// Drives Xamarin animations from a 16 ms loop timer. ligado says animations want ticks;
        /// rodando says a loop timer is scheduled. Enabling while one runs only sets ligado again,
        /// so there are never two timers. Once disabled, the next firing returns false, which ends
        /// the timer and clears rodando, so a later enable schedules a new one.
        /// </summary>
        sealed class Relogio : Ticker
        {
            readonly LacoPrincipal laco;
            bool ligado, rodando;
            public Relogio(LacoPrincipal laco) { this.laco = laco; }
            protected override void EnableTimer()
            {
                ligado = true;
                if (rodando) return;
                rodando = true;
                laco.Cronometra(TimeSpan.FromMilliseconds(16), () => { if (ligado) SendSignals(); return rodando = ligado; });
            }
            protected override void DisableTimer() => ligado = false;
        }

        sealed class Armazenamento : IIsolatedStorageFile
        {
            readonly string raiz;
            public Armazenamento(string raiz) { this.raiz = raiz; }
            string C(string p) => Path.Combine(raiz, p);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(C(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(C(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(C(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(C(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                // The parent folder is created first, so files can be opened in subfolders that do
                // not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(C(path)));
                return Task.FromResult<Stream>(new FileStream(C(path), mode, access, share));
            }
        }

        // The app's own platform interfaces, as the Android head implements them.
        sealed class Salvar : ISave
        {
            public void SaveAndView(string fileName, string contentType, MemoryStream stream)
            {
                // Writes into LocalApplicationData and, in place of a viewer, reports the file
                // through Avisa.
                var arquivo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
                File.WriteAllBytes(arquivo, stream.ToArray());
                Avisa("abre " + contentType + ": " + arquivo);
            }
        }

        sealed class CaminhoAndroid : IAndroidPath
        {
            /// <summary>
            /// A Download folder beside Dados, created if missing.
            /// </summary>
            public string GetDownloadPath() => Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(atual.Dados), "Download")).FullName;
        }

        sealed class Instalador : IInstaladorApk
        {
            public void InstalarApk(string caminhoArquivo) => Avisa("instalação pedida: " + caminhoArquivo);
        }

        // The paired printers are the Bluetooth stand-in's; a print is written to the printer as text.
        sealed class Impressora : Service.IPrintService
        {
            public IList<string> GetDeviceList() => Shiny.BluetoothLE.StandInPrinters.All.Select(p => p.Name).ToList();
            public void Print(string deviceName, string text)
            {
                // First throws when no paired printer has that name.
                var impressora = Shiny.BluetoothLE.StandInPrinters.All.First(p => p.Name == deviceName);
                impressora.Connect();
                // The text is written as UTF-8 to every characteristic discovered after
                // connecting.
                impressora.WhenAnyCharacteristicDiscovered().Subscribe(c => c.Write(Encoding.UTF8.GetBytes(text)).Subscribe(_ => { }));
            }
        }

        sealed class Leitor : Service.IQrCodeScanningService
        {
            public Task<string> ScanAsync()
            {
                // The scan completes with whatever the next command line says.
                var lido = new TaskCompletionSource<string>();
                atual.Perguntas.Add(new Pergunta { Texto = "LEITOR: digite o código", Responde = l => { lido.SetResult(l); return true; } });
                return lido.Task;
            }
        }
    }
}
