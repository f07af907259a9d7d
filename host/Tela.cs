// Stands in for the phone's screen: prints the page on top as text and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SysaVan.Host
{
    public sealed class Tela
    {
        readonly Telefone telefone;
        /// <summary>
        /// The page last sent Appearing. Acompanha compares it with the page now visible.
        /// </summary>
        Page topoAnterior;
        /// <summary>
        /// List rows in the order of the last render. Index n is what "item n" taps.
        /// </summary>
        readonly List<(ListView lista, int indice, Cell celula)> linhas = new List<(ListView, int, Cell)>();
        /// <summary>
        /// Every element walked in the last render, with its x:Name and the row it lies in, or -1
        /// outside lists. The searches read this list.
        /// </summary>
        readonly List<(Element elemento, string nome, int item)> vistos = new List<(Element, string, int)>();

        public Tela(Telefone telefone) { this.telefone = telefone; }

        public static void Main()
        {
            var telefone = new Telefone();
            Console.WriteLine(telefone.Mostra());
            string linha;
            // Stops at end of input or when the app quits. The screen after quit is not printed.
            while (!telefone.Encerrado && (linha = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + linha);
                var tela = telefone.Comando(linha);
                if (!telefone.Encerrado) Console.WriteLine(tela);
            }
            telefone.Dispose();
        }

        /// <summary>The page on top: popup, else modal, else the NavigationPage's current page.</summary>
        public Page Topo()
        {
            var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;
            // Popups cover everything else, so the last pushed one is on top.
            if (popups.Count > 0) return popups[popups.Count - 1];
            var raiz = telefone.App?.MainPage;
            if (raiz == null) return null;
            var modais = raiz.Navigation.ModalStack;
            var pagina = modais.Count > 0 ? modais[modais.Count - 1] : raiz;
            while (pagina is NavigationPage nav && nav.CurrentPage != null) pagina = nav.CurrentPage;
            return pagina;
        }

        /// <summary>
        /// For a TabbedPage the selected child is what is drawn. Without one, the TabbedPage itself
        /// is used.
        /// </summary>
        static Page Visivel(Page pagina) => pagina is TabbedPage abas ? abas.CurrentPage ?? pagina : pagina;

        /// <summary>The NavigationPage's push and pop requests end on a later turn of the loop, as an animated transition does.</summary>
        public void Transicoes(NavigationPage nav)
        {
            EventHandler<Xamarin.Forms.Internals.NavigationRequestedEventArgs> transicao = (o, a) =>
            {
                // Push and pop awaits complete only after a later loop action. Until then the
                // queue is not empty, so EsperaOcioso waits for the transition.
                var fim = new TaskCompletionSource<bool>();
                telefone.Laco.Enfileira(() => fim.SetResult(true));
                a.Task = fim.Task;
            };
            nav.PushRequested += transicao;
            nav.PopRequested += transicao;
            nav.PopToRootRequested += transicao;
        }

        /// <summary>After every main-loop action: the page that came on top is shown, as the platform does.</summary>
        public void Acompanha()
        {
            var topo = Topo();
            if (topo == null) return;
            var visivel = Visivel(topo);
            // Repeated on every pass, so pages pushed since the last action are platform-enabled
            // too.
            foreach (var p in new[] { telefone.App.MainPage, topo, visivel }) p.IsPlatformEnabled = true;
            // Appearing and Disappearing are sent only when the visible page changes. Switching
            // tabs counts as a change.
            if (visivel == topoAnterior) return;
            topoAnterior?.SendDisappearing();
            topoAnterior = visivel;
            visivel.SendAppearing();
        }

        public string Mostra()
        {
            // Rebuilt on every render, so item numbers and names always refer to the screen last
            // produced.
            linhas.Clear();
            vistos.Clear();
            var s = new StringBuilder();
            var topo = Topo();
            if (topo == null) return "(sem tela)";
            s.AppendLine("=== " + topo.GetType().Name + (string.IsNullOrEmpty(topo.Title) ? "" : " \"" + topo.Title + "\"") + " ===");
            var nomes = Nomes(topo);
            if (topo is TabbedPage abas)
            {
                s.AppendLine("abas: " + string.Join("  ", abas.Children.Select((c, i) => i + ") " + c.Title + (c == abas.CurrentPage ? " *" : ""))));
                // The selected tab's names are merged in and win over the TabbedPage's own names
                // for the same control.
                foreach (var n in Nomes(abas.CurrentPage)) nomes[n.Key] = n.Value;
            }
            Anda(Visivel(topo), nomes, s, null);
            if (telefone.Perguntas.Count > 0) s.AppendLine(">> " + telefone.Perguntas[0].Texto);
            return s.ToString().TrimEnd();
        }

        // x:Name of each control: the page's fields, as XAML or the page's own code sets them.
        static Dictionary<Element, string> Nomes(Page pagina)
        {
            var nomes = new Dictionary<Element, string>();
            // Walks from the page's class up to, but not including, Page. When a control is held
            // in two fields, the name from the most derived class is kept.
            for (var t = pagina.GetType(); t != typeof(Page) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(pagina) is Element e && !nomes.ContainsKey(e))
                        nomes[e] = f.Name;
            return nomes;
        }

        void Anda(Element e, Dictionary<Element, string> nomes, StringBuilder s, List<string> linha)
        {
            // An invisible element and its whole subtree are skipped, so none of it can be found
            // or tapped.
            if (e is VisualElement v && !v.IsVisible) return;
            nomes.TryGetValue(e, out var nome);
            // Inside a cell, linhas.Count is the number of the row being built, because that row
            // is added after its cell is walked.
            vistos.Add((e, nome, linha == null ? -1 : linhas.Count));
            var n = nome == null ? "" : " #" + nome;
            var off = e is VisualElement ve && !ve.IsEnabled ? " (desativado)" : "";
            string texto = e switch
            {
                Label l => l.FormattedText?.ToString() ?? l.Text,
                Button b => "[" + b.Text + "]" + n + off,
                ImageButton ib => "[imagem " + (ib.Source as FileImageSource)?.File + "]" + n + off,
                Entry en => "entrada" + n + ": \"" + en.Text + "\"" + (string.IsNullOrEmpty(en.Placeholder) ? "" : " (" + en.Placeholder + ")") + off,
                Editor ed => "texto" + n + ": \"" + ed.Text + "\"" + off,
                Picker p => "lista" + n + ": " + (p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "-") + "  {" + string.Join(", ", p.Items.Select((x, i) => i + ") " + x)) + "}" + off,
                DatePicker d => "data" + n + ": " + d.Date.ToString("dd/MM/yyyy") + off,
                Switch sw => "chave" + n + ": " + (sw.IsToggled ? "ligada" : "desligada") + off,
                CheckBox c => "marca" + n + ": " + (c.IsChecked ? "[x]" : "[ ]") + off,
                RadioButton r => (r.IsChecked ? "(o) " : "( ) ") + r.Content + n + off,
                _ => null,
            };
            // Containers produce no text of their own. Only their children are written.
            if (!string.IsNullOrEmpty(texto))
            {
                // Inside a list cell the texts are gathered and later joined with " | " on the
                // item's line.
                if (linha != null) linha.Add(texto);
                else s.AppendLine(texto);
            }
            if (e is ListView lista)
            {
                // Every templated cell becomes one numbered line. Numbering runs across all lists
                // on the screen: lists of 3 and 2 items give items 0 to 4.
                var itens = ((ITemplatedItemsView<Cell>)lista).TemplatedItems;
                for (int i = 0; i < itens.Count; i++)
                {
                    var celula = itens[i];
                    var partes = new List<string>();
                    if (celula is TextCell tc) partes.AddRange(new[] { tc.Text, tc.Detail }.Where(x => !string.IsNullOrEmpty(x)));
                    else if (celula is ViewCell vc) Anda(vc.View, nomes, s, partes);
                    s.AppendLine("item " + linhas.Count + ") " + string.Join(" | ", partes));
                    linhas.Add((lista, i, celula));
                }
                // The ListView's logical children are not walked again, because its cells were
                // already shown as items.
                return;
            }
            foreach (var filho in ((IElementController)e).LogicalChildren.ToList()) Anda(filho, nomes, s, linha);
        }

        T Acha<T>(string alvo) where T : Element
        {
            // Renders first so vistos matches the current screen. Only the x:Name is searched.
            Mostra();
            return vistos.Where(v => v.elemento is T && v.nome == alvo).Select(v => (T)v.elemento).FirstOrDefault();
        }

        /// <summary>Runs one command line; returns a message when the command could not be done.</summary>
        public string Executa(string linha)
        {
            linha = (linha ?? "").Trim();
            // While a question is open, every line is its answer and no command is parsed. A
            // refused answer leaves the question open.
            if (telefone.Perguntas.Count > 0)
            {
                var pergunta = telefone.Perguntas[0];
                if (!pergunta.Responde(linha)) return "(resposta não é um dos botões)";
                telefone.Perguntas.Remove(pergunta);
                return null;
            }
            // "type txtCliente Maria Silva" gives cmd "type", nome "txtCliente" and valor "Maria
            // Silva".
            var partes = linha.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var cmd = partes.Length > 0 ? partes[0] : "";
            var arg = partes.Length > 1 ? partes[1].Trim() : "";
            var nome = arg.Split(' ', 2)[0];
            var valor = arg.Contains(' ') ? arg.Substring(arg.IndexOf(' ') + 1) : "";
            switch (cmd)
            {
                case "show": case "": return null;
                case "quit": telefone.App.SendSleep(); telefone.Encerrado = true; return null;
                case "sleep": telefone.App.SendSleep(); return null;
                case "resume": telefone.App.SendResume(); return null;
                case "tap": return Toca(arg);
                case "item":
                    Mostra();
                    // The number must be one of the items in the fresh render.
                    if (!int.TryParse(arg, out var n) || n < 0 || n >= linhas.Count) return "(não há item " + arg + ")";
                    linhas[n].lista.NotifyRowTapped(linhas[n].indice, linhas[n].celula);
                    return null;
                case "type":
                    var entrada = Acha<InputView>(nome);
                    if (entrada == null) return "(não há entrada " + nome + ")";
                    entrada.Text = valor;
                    // Completed is raised as if the keyboard's done key had been pressed after
                    // typing.
                    if (entrada is Entry en) en.SendCompleted();
                    if (entrada is Editor ed) ed.SendCompleted();
                    return null;
                case "pick":
                    var lista = Acha<Picker>(nome);
                    // The option is chosen by the index shown in braces, not by its text.
                    if (lista == null || !int.TryParse(valor, out var i) || i < 0 || i >= lista.Items.Count) return "(não há lista " + nome + " ou opção " + valor + ")";
                    lista.SelectedIndex = i;
                    return null;
                case "date":
                    var data = Acha<DatePicker>(nome);
                    // Accepts only dd/MM/yyyy, the same form the screen prints.
                    if (data == null || !DateTime.TryParseExact(valor, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return "(não há data " + nome + " ou data " + valor + ")";
                    data.Date = d;
                    return null;
                case "check":
                    var marca = Acha<View>(nome);
                    // CheckBox and Switch toggle. A RadioButton can only be selected.
                    if (marca is CheckBox c) c.IsChecked = !c.IsChecked;
                    else if (marca is Switch sw) sw.IsToggled = !sw.IsToggled;
                    else if (marca is RadioButton r) r.IsChecked = true;
                    else return "(não há marca " + nome + ")";
                    return null;
                case "tab":
                    // Works only when the page on top is a TabbedPage. The index follows the
                    // "abas:" line.
                    if (!(Topo() is TabbedPage abas) || !int.TryParse(arg, out var t) || t < 0 || t >= abas.Children.Count) return "(não há aba " + arg + ")";
                    abas.CurrentPage = abas.Children[t];
                    return null;
                case "back": return Volta();
                default: return "(comandos: tap, type, item, pick, date, check, tab, back, show, quit)";
            }
        }

        // A control by its text, x:Name or image file; "<text> <n>" also finds it in list item n.
        string Toca(string alvo)
        {
            Mostra();
            var achado = Acha(alvo, -1);
            var fim = alvo.LastIndexOf(' ');
            // The whole text is tried first. Only if nothing matches, a trailing number selects a
            // row: "Editar 2" is the Editar control inside item 2.
            if (achado == null && fim > 0 && int.TryParse(alvo.Substring(fim + 1), out var item)) achado = Acha(alvo.Substring(0, fim), item);
            if (achado == null) return "(não há " + alvo + " na tela)";
            if (achado is VisualElement ve && !ve.IsEnabled) return "(" + alvo + " está desativado)";
            if (achado is IButtonController botao)
            {
                // Press, release and click in that order, as a finger does.
                botao.SendPressed();
                botao.SendReleased();
                botao.SendClicked();
            }
            else if (achado is View vista && Toque(vista) is TapGestureRecognizer toque) toque.SendTapped(vista);
            else return "(" + alvo + " não é tocável)";
            return null;
        }

        Element Acha(string alvo, int item)
        {
            // With a negative item, every walked element is searched.
            var aqui = vistos.Where(v => item < 0 || v.item == item).ToList();
            // Matches in order of preference: exact Button text, x:Name, Button text ignoring case
            // and spaces, image file name, and a tappable Label's text. A missed match yields a
            // default tuple whose element is null, so ?? moves on to the next rule.
            return aqui.FirstOrDefault(v => v.elemento is Button b && b.Text == alvo).elemento
                ?? aqui.FirstOrDefault(v => v.nome == alvo).elemento
                ?? aqui.FirstOrDefault(v => v.elemento is Button b && string.Equals(b.Text?.Trim(), alvo, StringComparison.CurrentCultureIgnoreCase)).elemento
                ?? aqui.FirstOrDefault(v => v.elemento is ImageButton ib && (ib.Source as FileImageSource)?.File == alvo).elemento
                ?? aqui.FirstOrDefault(v => v.elemento is Label l && l.Text == alvo && Toque(l) != null).elemento;
        }

        static TapGestureRecognizer Toque(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        // The phone's back key: a popup closes, a modal page is dismissed, else the page is popped.
        string Volta()
        {
            var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                // The popup may handle back itself. Otherwise it is popped with animation.
                if (!popups[popups.Count - 1].SendBackButtonPressed()) Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                return null;
            }
            var raiz = telefone.App.MainPage;
            var modais = raiz.Navigation.ModalStack;
            if (modais.Count > 0)
            {
                if (!modais[modais.Count - 1].SendBackButtonPressed()) raiz.Navigation.PopModalAsync();
                return null;
            }
            // When the root page does not handle back, the app is sent to sleep as Android does,
            // but it is not ended.
            if (!raiz.SendBackButtonPressed()) { telefone.App.SendSleep(); return "(a app foi para o fundo)"; }
            return null;
        }
    }
}
