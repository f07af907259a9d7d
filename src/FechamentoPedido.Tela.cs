using Xamarin.Forms;


namespace SysaVan
{
    public partial class FechamentoPedido : ContentPage
    {
        /// <summary>
        /// Each control field is assigned only inside InitializeComponent, so any handler that
        /// touches one before that call finds it null.
        /// </summary>
        private Label LabelTituloPedido;
        private Label labelpedido;
        private Label labelnomecliente;
        private StackLayout stackbotoesparacobranca;
        private Frame framepedido;
        private StackLayout stackpedido;
        /// <summary>
        /// This is the only tab without a Clicked handler; its white frame marks the current page.
        /// </summary>
        private Button btpedido;
        private Frame frameresumo;
        private StackLayout stackresumo;
        private Button btresumotitulo;
        private Frame framepagamento;
        private StackLayout stackpgto;
        private Button btpagamentos;
        private Frame framemenu;
        private StackLayout stackmenu;
        private Button btmenu;
        /// <summary>
        /// The order of the two filter texts is kept together with how the chosen filter is read
        /// elsewhere; reordering them changes which filter an index selects.
        /// </summary>
        private Picker picker;
        private StackLayout stackpesquisa;
        private Entry EditPesquisaproduto;
        /// <summary>
        /// Starts hidden and not running, and sits between the Produtos heading and the list.
        /// </summary>
        private ActivityIndicator gif_aguarde;
        /// <summary>
        /// Rows come from the ItemsDaLista property of the page's BindingContext, so the list stays
        /// empty until that is set.
        /// </summary>
        private ListView ListaProdutosFechamento;
        /// <summary>
        /// Hidden at start; its X button calls btfecharmsgerro.
        /// </summary>
        private StackLayout StackMsgErroCodigo;
        private Label labelmsgerro;
        private Button btdevolvertodos;
        /// <summary>
        /// The image and the Voltar text button both call voltar.
        /// </summary>
        private ImageButton btvoltar;
        private Button btvoltarnomeframe;
        private ImageButton btimprimircompartilhar;
        private Button btresumo;
        private ImageButton btresumoframe;

        //monta a tela de fechamento do pedido
        private void InitializeComponent()
        {
            Color azulEscuro = Color.FromHex("#003559");
            Color azulTitulo = Color.FromHex("#061A40");
            Color vermelhoErro = Color.FromHex("#FF4726");
            Color verde = Color.FromHex("#0D9F60");

            Title = "Sis - Web Fechamento Pedido";
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            StackLayout stackprincipal = new StackLayout { BackgroundColor = azulEscuro };

            //cabeçalho
            StackLayout stacktitulo = new StackLayout { BackgroundColor = azulTitulo };

            LabelTituloPedido = new Label
            {
                Text = "Fechamento",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stacktitulo.Children.Add(LabelTituloPedido);

            StackLayout stackcabecalho = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, -10, 0, 0)
            };

            StackLayout stackdadospedido = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            labelpedido = new Label
            {
                Text = "Pedido",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White
            };
            stackdadospedido.Children.Add(labelpedido);

            labelnomecliente = new Label
            {
                Text = "Nome Cliente",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White
            };
            stackdadospedido.Children.Add(labelnomecliente);

            stackcabecalho.Children.Add(stackdadospedido);
            stacktitulo.Children.Add(stackcabecalho);
            stackprincipal.Children.Add(stacktitulo);

            //botoes do pedido
            stackbotoesparacobranca = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0, 10, 0),
                HeightRequest = 40
            };

            framepedido = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 1),
                HeightRequest = 40
            };
            stackpedido = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0)
            };
            btpedido = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.White,
                Text = "Pedido",
                TextColor = azulEscuro
            };
            stackpedido.Children.Add(btpedido);
            framepedido.Content = stackpedido;
            stackbotoesparacobranca.Children.Add(framepedido);

            frameresumo = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 1),
                HeightRequest = 40
            };
            stackresumo = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0)
            };
            btresumotitulo = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Text = "Resumo"
            };
            btresumotitulo.Clicked += geraresumo;
            stackresumo.Children.Add(btresumotitulo);
            frameresumo.Content = stackresumo;
            stackbotoesparacobranca.Children.Add(frameresumo);

            framepagamento = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 1),
                HeightRequest = 40
            };
            stackpgto = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0)
            };
            btpagamentos = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Text = "Pagamento"
            };
            btpagamentos.Clicked += btpagamento;
            stackpgto.Children.Add(btpagamentos);
            framepagamento.Content = stackpgto;
            stackbotoesparacobranca.Children.Add(framepagamento);

            framemenu = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 1),
                HeightRequest = 40
            };
            stackmenu = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0)
            };
            btmenu = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Text = "Menu"
            };
            btmenu.Clicked += abreomenu;
            stackmenu.Children.Add(btmenu);
            framemenu.Content = stackmenu;
            stackbotoesparacobranca.Children.Add(framemenu);

            stackprincipal.Children.Add(stackbotoesparacobranca);

            //filtro da pesquisa
            StackLayout stackfiltro = new StackLayout { Padding = new Thickness(10, -10, 0, -5) };

            picker = new Picker
            {
                TextColor = Color.White,
                Title = "Selecione Um Filtro",
                TitleColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Picker)),
                ItemsSource = new string[]
                {
                    "Por Código De Barras(Soma Um Ao Devolvido)",
                    "Por Descrição"
                }
            };
            stackfiltro.Children.Add(picker);
            stackprincipal.Children.Add(stackfiltro);

            //campo de pesquisa
            stackpesquisa = new StackLayout { Padding = new Thickness(100, 0, 100, 0) };

            Frame framepesquisa = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 30,
                Padding = new Thickness(0, 5, 0, 0)
            };

            StackLayout stackcampopesquisa = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                HeightRequest = 40
            };

            EditPesquisaproduto = new Entry
            {
                TextColor = Color.White,
                Text = "",
                Keyboard = Keyboard.Default,
                WidthRequest = 330,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            EditPesquisaproduto.Completed += Entry_Completed;
            stackcampopesquisa.Children.Add(EditPesquisaproduto);

            ImageButton btpesquisar = new ImageButton
            {
                HeightRequest = 30,
                WidthRequest = 30,
                BackgroundColor = azulEscuro,
                Source = "pesquisarNovo.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            btpesquisar.Clicked += pesquisaprodutofechamento;
            stackcampopesquisa.Children.Add(btpesquisar);

            framepesquisa.Content = stackcampopesquisa;
            stackpesquisa.Children.Add(framepesquisa);
            stackprincipal.Children.Add(stackpesquisa);

            //titulo da lista de produtos
            StackLayout stackprodutos = new StackLayout { BackgroundColor = azulTitulo };
            Label labelprodutos = new Label
            {
                Text = "Produtos",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stackprodutos.Children.Add(labelprodutos);
            stackprincipal.Children.Add(stackprodutos);

            gif_aguarde = new ActivityIndicator
            {
                IsRunning = false,
                Color = Color.Blue,
                IsVisible = false
            };
            stackprincipal.Children.Add(gif_aguarde);

            //lista dos produtos do pedido
            ListaProdutosFechamento = new ListView
            {
                RowHeight = 60,
                BackgroundColor = Color.White
            };
            ListaProdutosFechamento.ItemTapped += SelecionaItemPedidoParaDevOuBrinde;
            ListaProdutosFechamento.SetBinding(ListView.ItemsSourceProperty, new Binding("ItemsDaLista"));
            ListaProdutosFechamento.ItemTemplate = CriarTemplateItem();
            stackprincipal.Children.Add(ListaProdutosFechamento);

            //mensagem de erro
            StackMsgErroCodigo = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = vermelhoErro,
                HeightRequest = 60
            };

            labelmsgerro = new Label
            {
                Text = "Erro Codigo Barras",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            StackMsgErroCodigo.Children.Add(labelmsgerro);

            Button btfechaerro = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                WidthRequest = 70,
                BackgroundColor = vermelhoErro,
                TextColor = Color.White,
                Text = "X",
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            btfechaerro.Clicked += btfecharmsgerro;
            StackMsgErroCodigo.Children.Add(btfechaerro);
            stackprincipal.Children.Add(StackMsgErroCodigo);

            //devolver todos
            StackLayout stackdevolver = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = verde,
                HeightRequest = 40,
                Padding = new Thickness(0)
            };

            StackLayout stackbtdevolver = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = verde
            };

            btdevolvertodos = new Button
            {
                Text = "Devolver Todos",
                TextColor = azulEscuro,
                BackgroundColor = verde
            };
            btdevolvertodos.Clicked += devolvertodos;
            stackbtdevolver.Children.Add(btdevolvertodos);
            stackdevolver.Children.Add(stackbtdevolver);
            stackprincipal.Children.Add(stackdevolver);

            //rodapé
            StackLayout stackrodape = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Padding = new Thickness(0, 0, 0, 5)
            };

            Frame framevoltar = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 3),
                HeightRequest = 40
            };
            StackLayout stackvoltar = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal
            };

            btvoltar = new ImageButton
            {
                BackgroundColor = azulEscuro,
                Source = "voltar.png"
            };
            btvoltar.Clicked += voltar;
            stackvoltar.Children.Add(btvoltar);

            btvoltarnomeframe = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = azulEscuro,
                TextColor = Color.White,
                Text = "Voltar",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                Padding = new Thickness(0)
            };
            btvoltarnomeframe.Clicked += voltar;
            stackvoltar.Children.Add(btvoltarnomeframe);

            framevoltar.Content = stackvoltar;
            stackrodape.Children.Add(framevoltar);

            Frame framecompartilhar = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 3),
                HeightRequest = 40
            };
            StackLayout stackcompartilhar = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal
            };

            btimprimircompartilhar = new ImageButton
            {
                BackgroundColor = azulEscuro,
                Source = "compartilhar.png"
            };
            btimprimircompartilhar.Clicked += imprimircompartilhar;
            stackcompartilhar.Children.Add(btimprimircompartilhar);

            framecompartilhar.Content = stackcompartilhar;
            stackrodape.Children.Add(framecompartilhar);

            Frame frameavancar = new Frame
            {
                BackgroundColor = verde,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 3),
                HeightRequest = 40
            };
            StackLayout stackavancar = new StackLayout
            {
                BackgroundColor = verde,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal
            };

            btresumo = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = verde,
                TextColor = azulEscuro,
                Text = "Avançar",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                Padding = new Thickness(0)
            };
            btresumo.Clicked += geraresumo;
            stackavancar.Children.Add(btresumo);

            btresumoframe = new ImageButton
            {
                BackgroundColor = verde,
                Source = "avancar.png"
            };
            btresumoframe.Clicked += geraresumo;
            stackavancar.Children.Add(btresumoframe);

            frameavancar.Content = stackavancar;
            stackrodape.Children.Add(frameavancar);

            stackprincipal.Children.Add(stackrodape);

            Content = stackprincipal;
        }
    }

}
