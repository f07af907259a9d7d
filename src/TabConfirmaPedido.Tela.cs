/*
 * Builds, entirely in code, a three-tab TabbedPage for one order: a Pedido tab with barcode and
 * description search, a hidden quantity panel, a product list and a footer; a Resumo tab with a
 * return date, totals and a confirm button; and a Menu tab of action buttons. Every control a
 * handler needs is kept in a field, and its events are wired to named handler methods as it is
 * created. The product list takes its rows from "ItemsDaLista" on the inherited BindingContext and
 * draws each row through the nested nf loader. Each tab refreshes itself on Appearing:
 * focaeditpesquisa for Pedido, AtualizaTotais for Resumo.
 */
namespace SysaVan
{
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class TabConfirmaPedido : TabbedPage
    {
        /// <summary>
        /// Shared static palette reused by every builder method. Laranja marks both pepino values
        /// and the subtract button, and Verde marks only the confirm button and its frame.
        /// </summary>
        private static readonly Color AzulEscuro = Color.FromHex("#061A40");
        private static readonly Color Azul = Color.FromHex("#003559");
        private static readonly Color Verde = Color.FromHex("#0D9F60");
        private static readonly Color Laranja = Color.FromHex("#FF4726");

        /// <summary>
        /// Each of these fields is assigned once, inside the Cria* builders run by
        /// InitializeComponent. Until the constructor has finished they are null, so no handler may
        /// run earlier.
        /// </summary>
        private Label LabelTituloPedido;
        private Label labelpedido;
        private Label labelnomecliente;
        private Picker picker;
        private StackLayout stackpesquisa;
        private Entry EditPesquisaproduto;
        private Entry EditPesquisaprodutodesc;
        private StackLayout StackAddQuantProdNovo;
        private Label labeladdnomeprodNovo;
        private Label labeladdquantNovo;
        private Entry EditaddquantNovo;
        private ActivityIndicator gif_aguarde;
        private ListView ListaProdutosConfirmacao;
        private Button btvoltarnomeframe;
        private Frame btimprimirframe;
        private ImageButton btimprimircompartilhar;
        private Frame btremarcarprod;
        private Button btaddproduto;
        private DatePicker startDatePicker;
        private Label labeltotalPedido;
        private Label labelcomissao;
        private Label labelpepinoAntigo;
        private Label labelpepinoNovo;
        private Label labelpedfechado;
        private Label LabelTituloHist;
        private Label LabelHistUltPed01;
        private Label LabelHistUltPed02;
        private Button btdetalharresumo;
        private ActivityIndicator gif_aguardemenu;
        private Frame framebtconfirmarpedido;
        private Button brconfirmar;
        private Button BtAbreDadosCliente;
        private Button BtAlterarCliente;
        private Button BtAddProdMenu;
        private Button BtAddKitPersonal;
        private Button BtExcluirpEdido;

        /// <summary>
        /// The whole tree is built synchronously here, so the page is complete before it is pushed
        /// or shown.
        /// </summary>
        public TabConfirmaPedido()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The order of Children.Add sets the tab order (Pedido, Resumo, Menu), and the first child
        /// is the tab selected at start. The navigation bar and back button are hidden, so leaving
        /// the page depends on the Voltar button.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);
            BarBackgroundColor = AzulEscuro;
            NavigationPage.SetHasNavigationBar(this, false);

            Children.Add(CriaPaginaPedido());
            Children.Add(CriaPaginaResumo());
            Children.Add(CriaPaginaMenu());
        }

        /// <summary>
        /// Builds the order tab from top to bottom, filling the fields for its header, search,
        /// quantity panel, list and footer, and wiring their events.
        /// </summary>
        private ContentPage CriaPaginaPedido()
        {
            LabelTituloPedido = new Label
            {
                Text = "Novo Pedido",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            labelpedido = new Label
            {
                Text = "Pedido",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White
            };
            labelnomecliente = new Label
            {
                Text = "Nome Cliente",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White
            };

            // The negative top padding of -10 on the inner row pulls labelpedido and
            // labelnomecliente up under the title.
            var cabecalho = new StackLayout
            {
                BackgroundColor = AzulEscuro,
                Children =
                {
                    LabelTituloPedido,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(10, -10, 0, 0),
                        Children =
                        {
                            new StackLayout
                            {
                                // The nested horizontal stack, with CenterAndExpand, keeps the
                                // order label and client-name label together as one centred group.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Children = { labelpedido, labelnomecliente }
                            }
                        }
                    }
                }
            };

            // Item index 0 is the barcode filter and index 1 the description filter, so any code
            // that reads SelectedIndex depends on this order. No selection handler is wired here.
            picker = new Picker
            {
                TextColor = Color.White,
                Title = "Selecione Um Filtro",
                TitleColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Picker)),
                ItemsSource = new string[]
                {
                    "Por Código De Barras(Soma Uma UN Ao Entregue Ou Cadastra Novo)",
                    "Por Descrição"
                }
            };
            // The filter area starts hidden, so the picker takes no space until IsVisible is set
            // to true.
            var areaFiltro = new StackLayout
            {
                Padding = new Thickness(10, -10, 0, -5),
                IsVisible = false,
                Children = { picker }
            };

            // The two captions sit in the same left-to-right order as the two search frames in
            // stackpesquisa, so each caption lines up over its own field.
            var rotulosPesquisa = new StackLayout
            {
                BackgroundColor = Azul,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        // The two caption labels share CenterAndExpand, which divides the row's
                        // width between them.
                        Text = "Por Código",
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    },
                    new Label
                    {
                        Text = "Por Descrição",
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    }
                }
            };

            // The barcode field uses the numeric keyboard. Its text starts as an empty string
            // rather than null, so handlers that read Text get a string.
            EditPesquisaproduto = new Entry
            {
                TextColor = Color.White,
                Text = "",
                Keyboard = Keyboard.Numeric,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // A code search can start in two ways: the keyboard's return key raises Completed, and
            // the magnifier button raises Clicked.
            EditPesquisaproduto.Completed += Entry_Completed_Cod;
            // CriaBotaoPesquisa returns a new button on each call, so each search field gets its
            // own button and handler.
            var botaoPesquisaCodigo = CriaBotaoPesquisa();
            botaoPesquisaCodigo.Clicked += pesquisaprodutoconfirmacaocod;

            // The description field uses the default text keyboard and is otherwise set up like
            // the barcode field.
            EditPesquisaprodutodesc = new Entry
            {
                TextColor = Color.White,
                Text = "",
                Keyboard = Keyboard.Default,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // As with the code field, the return key and the search button lead to two separate
            // handlers.
            EditPesquisaprodutodesc.Completed += Entry_Completed_Desc;
            var botaoPesquisaDescricao = CriaBotaoPesquisa();
            // pesquisaprodutoconfirmacaodesc is wired only to this second button, not to the
            // barcode one.
            botaoPesquisaDescricao.Clicked += pesquisaprodutoconfirmacaodesc;

            // Both frames are FillAndExpand inside a horizontal stack, so the code search and
            // description search split the row evenly.
            stackpesquisa = new StackLayout
            {
                Padding = new Thickness(5, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    CriaCampoPesquisa(EditPesquisaproduto, botaoPesquisaCodigo),
                    CriaCampoPesquisa(EditPesquisaprodutodesc, botaoPesquisaDescricao)
                }
            };

            // Both labels of the quantity panel start with fixed caption text. Handlers can
            // overwrite them through their fields when the panel is shown.
            labeladdnomeprodNovo = new Label
            {
                Text = "Nome Do Produto",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The caption states that the quantity typed below is added to the returned amount of
            // the product named above.
            labeladdquantNovo = new Label
            {
                Text = "Quant. Para Adicionar Em Devolvido",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The quantity entry is numeric. Pressing return raises Entry_Completed_AdicaoNovo,
            // and no button is wired for this entry.
            EditaddquantNovo = new Entry
            {
                TextColor = Color.White,
                Text = "",
                Keyboard = Keyboard.Numeric,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The quantity panel has no confirm button, so this Completed event is the only
            // trigger for submitting the quantity.
            EditaddquantNovo.Completed += Entry_Completed_AdicaoNovo;

            // The quantity panel starts hidden and sits between the search row and the product
            // list, so showing it pushes the list down.
            StackAddQuantProdNovo = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Azul,
                Children =
                {
                    new Frame
                    {
                        // The rounded frame (corner radius 30) matches the look of the search
                        // frames built by CriaCampoPesquisa.
                        BackgroundColor = AzulEscuro,
                        BorderColor = Color.White,
                        CornerRadius = 30,
                        Padding = new Thickness(20, 5, 20, 0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Start,
                            Children = { labeladdnomeprodNovo, labeladdquantNovo, EditaddquantNovo }
                        }
                    }
                }
            };

            // The "Produtos" title bar uses AzulEscuro, like the page header, to separate the list
            // from the search area.
            var tituloProdutos = new StackLayout
            {
                BackgroundColor = AzulEscuro,
                Children =
                {
                    new Label
                    {
                        // Small font, centred by CenterAndExpand in the bar.
                        Text = "Produtos",
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    }
                }
            };

            // The spinner starts hidden and stopped. Showing it needs both IsVisible and IsRunning
            // set to true, and hiding it needs both reset.
            gif_aguarde = new ActivityIndicator
            {
                IsRunning = false,
                Color = Color.Blue,
                IsVisible = false
            };

            // Rows have a fixed height of 60, which the row layout in nf is sized to fit: a
            // 15-high barcode plus a 30-high description.
            ListaProdutosConfirmacao = new ListView
            {
                RowHeight = 60,
                BackgroundColor = Color.White
            };
            // Tapping a row raises SelectecionaItemPedidoParaBrinde with the tapped item. The add
            // and subtract buttons inside a row act through bound commands instead.
            ListaProdutosConfirmacao.ItemTapped += SelecionaItemPedidoParaBrinde;
            // The binding resolves "ItemsDaLista" on the list's BindingContext, which it inherits
            // from this TabbedPage. Until a context is set, the list stays empty.
            ListaProdutosConfirmacao.SetBinding(ListView.ItemsSourceProperty, "ItemsDaLista");

            // CriaBotaoRodape leaves the layout options at their defaults, so each caller sets
            // them after creating the button.
            btvoltarnomeframe = CriaBotaoRodape("Voltar", Azul, Color.White);
            // Vertical centring keeps the text in the middle of the 40-high frame.
            btvoltarnomeframe.VerticalOptions = LayoutOptions.Center;
            btvoltarnomeframe.HorizontalOptions = LayoutOptions.FillAndExpand;
            // voltarconfirmacao is the only way back shown on this page, because the navigation
            // bar and back button are hidden.
            btvoltarnomeframe.Clicked += voltarconfirmacao;

            // This is an icon-only button. Its background matches the frame so only the image is
            // visible.
            btimprimircompartilhar = new ImageButton
            {
                BackgroundColor = Azul,
                Source = "compartilhar.png"
            };
            // reimprimircompartilharcomprovante is wired here alone. The frame, not the button, is
            // stored in btimprimirframe.
            btimprimircompartilhar.Clicked += reimprimircompartilharcomprovante;
            // Keeping the frame in a field lets code show or hide the whole framed button at once.
            btimprimirframe = CriaMoldura(btimprimircompartilhar, Azul);

            // The add-product footer button shares the handler AdicionaProduto with the Menu tab's
            // BtAddProdMenu, so both routes behave the same.
            btaddproduto = CriaBotaoRodape("+ Produto", Azul, Color.White);
            btaddproduto.VerticalOptions = LayoutOptions.Center;
            btaddproduto.HorizontalOptions = LayoutOptions.FillAndExpand;
            btaddproduto.Clicked += AdicionaProduto;
            // btremarcarprod holds the frame around btaddproduto, so hiding that field hides the +
            // Produto button.
            btremarcarprod = CriaMoldura(btaddproduto, Azul);

            // The bar's HeightRequest of 40 matches the 40 used by CriaMoldura, so the three
            // framed buttons fill the bar's height.
            var barraBotoes = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Azul,
                HeightRequest = 40,
                Padding = new Thickness(0, 0, 0, 5),
                Children = { CriaMoldura(btvoltarnomeframe, Azul), btimprimirframe, btremarcarprod }
            };

            // The order of these children is the on-screen order from top to bottom. The hidden
            // filter area and quantity panel take no space until they are shown.
            var layoutPedido = new StackLayout
            {
                BackgroundColor = Azul,
                Children =
                {
                    cabecalho,
                    areaFiltro,
                    rotulosPesquisa,
                    stackpesquisa,
                    StackAddQuantProdNovo,
                    tituloProdutos,
                    gif_aguarde,
                    ListaProdutosConfirmacao,
                    barraBotoes
                }
            };

            // The tab's title and icon come from this page because it is a child of the
            // TabbedPage.
            var paginaPedido = new ContentPage
            {
                Title = "Pedido",
                IconImageSource = "Pedido.png",
                Content = layoutPedido
            };
            // Appearing fires every time this tab becomes visible, not only the first time, so
            // focaeditpesquisa runs on each return to the tab.
            paginaPedido.Appearing += focaeditpesquisa;

            // The row template is built in code. Its LoadTemplate delegate is set through the
            // IDataTemplate interface from Xamarin.Forms.Internals, and the ListView calls it each
            // time it creates a row.
            var modeloItem = new DataTemplate();
            var carregadorItem = new nf();
            // parentValues lists the chain from the template outward: template, list, page layout,
            // content page, and then the TabbedPage itself.
            carregadorItem.parentValues = new object[] { modeloItem, ListaProdutosConfirmacao, layoutPedido, paginaPedido, this };
            carregadorItem.root = this;
            ((IDataTemplate)modeloItem).LoadTemplate = carregadorItem.LoadDataTemplate;
            // The template is assigned last, after its loader delegate is in place, so no row is
            // created without a loader.
            ListaProdutosConfirmacao.ItemTemplate = modeloItem;

            return paginaPedido;
        }

        /// <summary>
        /// Builds the summary tab: a scrolling block of date and totals, then the Detalhar bar, the
        /// waiting spinner and the confirm area.
        /// </summary>
        private ContentPage CriaPaginaResumo()
        {
            // Format "d" is the .NET short-date pattern, so the date shown follows the device
            // culture.
            startDatePicker = new DatePicker
            {
                Format = "d",
                TextColor = Color.White
            };
            // The 80 of right padding on the caption opens a gap before the date picker.
            var linhaData = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        Text = "Data Para Retorno",
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = Color.White,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Padding = new Thickness(0, 0, 80, 0)
                    },
                    startDatePicker
                }
            };

            // The five value labels start with the text "0" until AtualizaTotais or another
            // handler writes real values. The two pepino values are drawn in Laranja.
            labeltotalPedido = CriaValorResumo(Color.White);
            labelcomissao = CriaValorResumo(Color.White);
            labelpepinoAntigo = CriaValorResumo(Laranja);
            labelpepinoNovo = CriaValorResumo(Laranja);
            labelpedfechado = CriaValorResumo(Color.White);

            // The history title and its two lines are kept in fields so handlers can fill them.
            // The lines start as a single space.
            LabelTituloHist = new Label
            {
                Text = "Histórico Últimos Pedidos",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            LabelHistUltPed01 = new Label
            {
                Text = " ",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            };
            LabelHistUltPed02 = new Label
            {
                Text = " ",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            };
            // The history block sits at the end of the scrolling content, below the summary rows.
            var historico = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Azul,
                Children =
                {
                    new StackLayout
                    {
                        BackgroundColor = AzulEscuro,
                        Children = { LabelTituloHist }
                    },
                    LabelHistUltPed01,
                    LabelHistUltPed02
                }
            };

            // Only this block scrolls. The Detalhar bar and confirm area below it stay fixed on
            // the screen.
            var rolagem = new ScrollView
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(10, 10, 10, 0),
                    Children =
                    {
                        linhaData,
                        CriaLinhaResumo("Total Pedido", 60, new Thickness(5, 0, 0, 5), labeltotalPedido),
                        CriaLinhaResumo("Comissão Estimada", 5, new Thickness(0, 0, 0, 5), labelcomissao),
                        CriaLinhaResumo("Pepino Cobrar", 50, new Thickness(0, 0, 0, 5), labelpepinoAntigo),
                        CriaLinhaResumo("Pepino Novo", 63, new Thickness(0, 0, 0, 5), labelpepinoNovo),
                        CriaLinhaResumo("Ult. Pedido Fechado", 5, new Thickness(0, 0, 0, 5), labelpedfechado),
                        historico
                    }
                }
            };

            // The Detalhar button is centred, and its frame, stretched to FillAndExpand, spans the
            // bar.
            btdetalharresumo = CriaBotaoRodape("Detalhar", Azul, Color.White);
            btdetalharresumo.HorizontalOptions = LayoutOptions.CenterAndExpand;
            btdetalharresumo.Clicked += detalharresumo;
            var molduraDetalhar = CriaMoldura(btdetalharresumo, Azul);
            molduraDetalhar.HorizontalOptions = LayoutOptions.FillAndExpand;
            var barraDetalhar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Azul,
                HeightRequest = 40,
                Padding = new Thickness(10, 0, 10, 0),
                Children = { molduraDetalhar }
            };

            // This spinner is separate from gif_aguarde on the order tab, and it also starts
            // hidden and stopped.
            gif_aguardemenu = new ActivityIndicator
            {
                IsVisible = false,
                IsRunning = false,
                Color = Color.Blue
            };
            // EndAndExpand lets this stack take the spare height, which pushes the confirm area to
            // the bottom of the tab.
            var areaAguarde = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0),
                Children = { gif_aguardemenu }
            };

            // The confirm button is the only footer button with Verde on Azul. Its frame is also
            // Verde, so the whole block reads green.
            brconfirmar = CriaBotaoRodape("Confirmar", Verde, Azul);
            brconfirmar.HorizontalOptions = LayoutOptions.CenterAndExpand;
            brconfirmar.Clicked += clickbotaoconfirmarpedido;
            // framebtconfirmarpedido keeps the frame so the confirm button can be hidden together
            // with its border.
            framebtconfirmarpedido = CriaMoldura(brconfirmar, Verde);
            framebtconfirmarpedido.HorizontalOptions = LayoutOptions.FillAndExpand;
            var areaConfirmar = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Azul,
                Padding = new Thickness(10, 0, 10, 0),
                Children =
                {
                    new StackLayout
                    {
                        // Padding of 15 above and 20 below gives the confirm frame space from the
                        // spinner and the screen edge.
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Padding = new Thickness(0, 15, 0, 20),
                        Children = { framebtconfirmarpedido }
                    }
                }
            };

            var paginaResumo = new ContentPage
            {
                Title = "Resumo",
                IconImageSource = "Resumo.png",
                Content = new StackLayout
                {
                    BackgroundColor = Azul,
                    Children = { rolagem, barraDetalhar, areaAguarde, areaConfirmar }
                }
            };
            // AtualizaTotais runs on every Appearing, so switching to Resumo after editing
            // quantities recomputes the totals shown.
            paginaResumo.Appearing += AtualizaTotais;
            return paginaResumo;
        }

        /// <summary>
        /// Builds the Menu tab: five transparent buttons, each in a CriaMoldura frame, with spacers
        /// between them. Each Clicked event goes to its own handler, except the add-product entry.
        /// </summary>
        private ContentPage CriaPaginaMenu()
        {
            BtAbreDadosCliente = CriaBotaoMenu("Dados Do Cliente");
            BtAbreDadosCliente.Clicked += AbreDadosClientes;
            BtAlterarCliente = CriaBotaoMenu("Alterar Cliente");
            BtAlterarCliente.Clicked += alteracliente;
            BtAddProdMenu = CriaBotaoMenu("Adicionar Produto");
            // This reuses AdicionaProduto from the order tab's + Produto button.
            BtAddProdMenu.Clicked += AdicionaProduto;
            BtAddKitPersonal = CriaBotaoMenu("Adicionar Kit Personalizado");
            BtAddKitPersonal.Clicked += AddKitPersonal;
            BtExcluirpEdido = CriaBotaoMenu("Excluir Pedido");
            BtExcluirpEdido.Clicked += ExcluirPedidoNovo;

            // With CriaEspaco before and after every frame, the five buttons are separated by six
            // 30-unit gaps.
            return new ContentPage
            {
                Title = "Menu",
                IconImageSource = "IconeMenu.png",
                Content = new StackLayout
                {
                    BackgroundColor = Azul,
                    Padding = new Thickness(10, 0, 10, 0),
                    Children =
                    {
                        CriaEspaco(),
                        CriaMoldura(BtAbreDadosCliente, Azul),
                        CriaEspaco(),
                        CriaMoldura(BtAlterarCliente, Azul),
                        CriaEspaco(),
                        CriaMoldura(BtAddProdMenu, Azul),
                        CriaEspaco(),
                        CriaMoldura(BtAddKitPersonal, Azul),
                        CriaEspaco(),
                        CriaMoldura(BtExcluirpEdido, Azul),
                        CriaEspaco()
                    }
                }
            };
        }

        /// <summary>
        /// Returns a new 30x30 magnifier ImageButton on each call. EndAndExpand pins it to the
        /// right end of its search frame.
        /// </summary>
        private static ImageButton CriaBotaoPesquisa()
        {
            return new ImageButton
            {
                HeightRequest = 30,
                WidthRequest = 30,
                BackgroundColor = Azul,
                Source = "pesquisarNovo.png",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        /// <summary>
        /// Wraps an entry and its search button side by side in a rounded, white-bordered frame.
        /// The inner stack is fixed at 40 high so both search fields have the same height.
        /// </summary>
        private static Frame CriaCampoPesquisa(Entry campo, ImageButton botao)
        {
            return new Frame
            {
                BackgroundColor = Azul,
                BorderColor = Color.White,
                CornerRadius = 30,
                Padding = new Thickness(20, 5, 20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    HeightRequest = 40,
                    Children = { campo, botao }
                }
            };
        }

        /// <summary>
        /// Makes a plain footer button with zero padding. Callers set the layout options and frame
        /// it with CriaMoldura.
        /// </summary>
        private static Button CriaBotaoRodape(string texto, Color fundo, Color corTexto)
        {
            return new Button
            {
                BackgroundColor = fundo,
                TextColor = corTexto,
                Text = texto,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                Padding = new Thickness(0)
            };
        }

        /// <summary>
        /// The transparent background lets the Azul of the surrounding frame show through, so only
        /// the white border and text stand out.
        /// </summary>
        private static Button CriaBotaoMenu(string texto)
        {
            return new Button
            {
                Text = texto,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }

        /// <summary>
        /// Puts any view in a white-bordered frame with corner radius 10. Both the frame and its
        /// inner stack are painted with fundo and asked for a height of 40, so the frame looks like
        /// one solid button.
        /// </summary>
        private static Frame CriaMoldura(View conteudo, Color fundo)
        {
            return new Frame
            {
                BackgroundColor = fundo,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 3),
                HeightRequest = 40,
                Content = new StackLayout
                {
                    BackgroundColor = fundo,
                    HeightRequest = 40,
                    Orientation = StackOrientation.Horizontal,
                    Children = { conteudo }
                }
            };
        }

        /// <summary>
        /// An empty stack whose only purpose is a 30-unit top padding, used as a vertical gap
        /// between menu entries.
        /// </summary>
        private static StackLayout CriaEspaco()
        {
            return new StackLayout { Padding = new Thickness(0, 30, 0, 0) };
        }

        /// <summary>
        /// Makes a centred, medium-size value label that starts with the text "0". Only the text
        /// colour varies between callers.
        /// </summary>
        private static Label CriaValorResumo(Color corTexto)
        {
            return new Label
            {
                Text = "0",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = corTexto,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }

        /// <summary>
        /// Builds one summary row: a caption with recuoTitulo of right padding, then a 200-wide
        /// framed box holding the value label. margemValor pads the box's container and can shift
        /// the box slightly within the row.
        /// </summary>
        private static StackLayout CriaLinhaResumo(string titulo, double recuoTitulo, Thickness margemValor, Label valor)
        {
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 10, 0, 0),
                Children =
                {
                    new Label
                    {
                        // The caption text is fixed. Only the value label passed in is kept in a
                        // field and updated later.
                        Text = titulo,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = Color.White,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Padding = new Thickness(0, 0, recuoTitulo, 0)
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        BackgroundColor = Azul,
                        HeightRequest = 40,
                        Padding = margemValor,
                        Children =
                        {
                            new Frame
                            {
                                // The fixed WidthRequest of 200 gives every value box the same
                                // width, whatever the length of the number it shows.
                                BackgroundColor = Azul,
                                WidthRequest = 200,
                                BorderColor = Color.White,
                                CornerRadius = 10,
                                Padding = new Thickness(10, 3, 10, 3),
                                HeightRequest = 40,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Content = new StackLayout
                                {
                                    BackgroundColor = Azul,
                                    HeightRequest = 40,
                                    Orientation = StackOrientation.Horizontal,
                                    Children = { valor }
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// The product row of TabConfirmaPedido.xaml, which stays out of the build, built in code.
        /// </summary>
        private sealed class nf
        {
            /// <summary>
            /// Both fields are set by CriaPaginaPedido before the template is assigned to the list.
            /// </summary>
            internal object[] parentValues;
            internal TabConfirmaPedido root;

            /// <summary>
            /// Called by the ListView once for each row it creates. It returns a new ViewCell whose
            /// bindings resolve against that row's item. It uses three local helpers: Rotulo,
            /// Coluna and Botao.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Makes a label whose Text is bound to the item property named by campo. The
                // default of -1 for width and height leaves the size unset, since -1 is the
                // default of WidthRequest and HeightRequest.
                Label Rotulo(string campo, Color cor, NamedSize tamanho, double largura = -1, double altura = -1)
                {
                    var rotulo = new Label { TextColor = cor, FontSize = Device.GetNamedSize(tamanho, typeof(Label)), WidthRequest = largura, HeightRequest = altura };
                    rotulo.SetBinding(Label.TextProperty, campo);
                    return rotulo;
                }
                // Makes a two-line column: the label on top is bound to the item's title property
                // and the one below to its value property. Both are 30 wide and drawn in the same
                // colour.
                StackLayout Coluna(string titulo, string valor, Color cor) => new StackLayout
                {
                    Padding = new Thickness(0, 0, 10, 0),
                    Children =
                    {
                        new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { Rotulo(titulo, cor, NamedSize.Small, 30) } },
                        new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { Rotulo(valor, cor, NamedSize.Small, 30) } }
                    }
                };
                // Makes an image button whose Command is bound to the item property named by
                // comando, so a tap runs that command on the row's own item. The button sits in a
                // stack 55 wide.
                StackLayout Botao(string imagem, string comando, Color fundo, double largura)
                {
                    var botao = new ImageButton { BackgroundColor = fundo, Source = imagem, VerticalOptions = LayoutOptions.FillAndExpand, WidthRequest = largura };
                    botao.SetBinding(ImageButton.CommandProperty, comando);
                    return new StackLayout { WidthRequest = 55, BackgroundColor = fundo, Children = { botao } };
                }
                // The negative top padding of -5 tucks the description up under the 15-high
                // barcode line so both fit in the 60-high row.
                var descricao = Rotulo("DescricaoProduto", Color.Black, NamedSize.Small, altura: 30);
                descricao.Padding = new Thickness(0, -5, 0, 0);
                var produto = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand, Children = { Rotulo("codigobarras", Color.Black, NamedSize.Micro, altura: 15), descricao } };
                // The columns appear left to right as: Brinde (DarkRed), QuantConfirmada (Red),
                // the add button bound to AddConfirmacao, and the subtract button bound to
                // SubtraiConfirmacao.
                var quantidades = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Children = { Coluna("TituloBri", "Brinde", Color.DarkRed), Coluna("TituloEnt", "QuantConfirmada", Color.Red), Botao("add2.png", "AddConfirmacao", Color.White, -1), Botao("sub2.png", "SubtraiConfirmacao", Laranja, 55) }
                };
                // The grid has one child: a horizontal stack with the product text on the left and
                // the quantities pushed right by EndAndExpand.
                var grid = new Grid { Children = { new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, Padding = new Thickness(10, 0, 0, 0), Children = { produto, quantidades } } } };
                // The background colour is bound to each item's CorFundo, so a row's colour
                // changes with its item, not with any code here.
                grid.SetBinding(VisualElement.BackgroundColorProperty, "CorFundo");
                // The ListView expects a Cell from the template, so the grid is wrapped in a
                // ViewCell.
                return new ViewCell { View = grid };
            }
        }
    }
}
