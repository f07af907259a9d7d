/*
 * Builds the four-tab closing page entirely in code: each control is created, kept in a field that
 * the page's handlers read, and wired to its handler as it is built. Small static helpers give
 * labels, buttons, label-and-value rows and search fields one shared white-on-blue look, so the
 * build method only has to arrange them.
 */
using System;
using Xamarin.Forms;

namespace SysaVan
{
    public partial class TabFechaPedido : TabbedPage
    {
        /// <summary>
        /// Shared palette, kept static so the static helper methods below can use it without an
        /// instance.
        /// </summary>
        private static readonly Color AzulEscuro = Color.FromHex("#061A40");
        private static readonly Color Azul = Color.FromHex("#003559");
        private static readonly Color Verde = Color.FromHex("#0D9F60");
        private static readonly Color Laranja = Color.FromHex("#FF4726");

        /// <summary>
        /// Builds the four tabs in code, in the order the constructor's tabelavisivel indexes:
        /// Pedidos, Resumo, Pagamento, Menu.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BarBackgroundColor = AzulEscuro;

            // Pedidos: header, search by code and by description, quantity and error panels,
            // letter bars and the item list.
            LabelTituloPedido = Texto("Fechamento", NamedSize.Default);
            labelpedido = Texto("Pedido", NamedSize.Micro);
            labelnomecliente = Texto("Nome Cliente", NamedSize.Micro);
            picker = new Picker { TextColor = Color.White, Title = "Selecione Um Filtro", ItemsSource = new[] { "Por Código De Barras(Soma Um Ao Devolvido)", "Por Descrição" } };
            EditPesquisaproduto = new Entry { TextColor = Color.White, Text = "", Keyboard = Keyboard.Numeric, HorizontalOptions = LayoutOptions.FillAndExpand };
            EditPesquisaproduto.Completed += Entry_Completed_Cod;
            EditPesquisaprodutodesc = new Entry { TextColor = Color.White, Text = "", HorizontalOptions = LayoutOptions.FillAndExpand };
            EditPesquisaprodutodesc.Completed += Entry_Completed_desc;
            stackpesquisa = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { CampoPesquisa(EditPesquisaproduto, pesquisaprodutofechamentocodigo), CampoPesquisa(EditPesquisaprodutodesc, pesquisaprodutofechamentodescricao) }
            };
            labeladdnomeprod = Texto("Nome Do Produto", NamedSize.Default);
            labeladdquant = Texto("Quant. Para Adicionar Em Devolvido", NamedSize.Default);
            Editaddquant = new Entry { TextColor = Color.White, Text = "", Keyboard = Keyboard.Numeric };
            Editaddquant.Completed += Entry_Completed_Adicao;
            StackAddQuantProd = new StackLayout { IsVisible = false, BackgroundColor = AzulEscuro, Children = { labeladdnomeprod, labeladdquant, Editaddquant } };
            labelmsgerro = Texto("", NamedSize.Default);
            StackMsgErroCodigo = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Laranja,
                Children = { labelmsgerro, Botao("Fechar", Laranja, btfecharmsgerro) }
            };
            gif_aguarde = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.Blue };

            EventHandler[] letras =
            {
                pesquisaprodutofechamentoLetra_A, pesquisaprodutofechamentoLetra_B, pesquisaprodutofechamentoLetra_C, pesquisaprodutofechamentoLetra_D,
                pesquisaprodutofechamentoLetra_E, pesquisaprodutofechamentoLetra_F, pesquisaprodutofechamentoLetra_G, pesquisaprodutofechamentoLetra_H,
                pesquisaprodutofechamentoLetra_I, pesquisaprodutofechamentoLetra_J, pesquisaprodutofechamentoLetra_K, pesquisaprodutofechamentoLetra_L,
                pesquisaprodutofechamentoLetra_M, pesquisaprodutofechamentoLetra_N, pesquisaprodutofechamentoLetra_O, pesquisaprodutofechamentoLetra_P,
                pesquisaprodutofechamentoLetra_Q, pesquisaprodutofechamentoLetra_R, pesquisaprodutofechamentoLetra_S, pesquisaprodutofechamentoLetra_T,
                pesquisaprodutofechamentoLetra_U, pesquisaprodutofechamentoLetra_V, pesquisaprodutofechamentoLetra_W, pesquisaprodutofechamentoLetra_X,
                pesquisaprodutofechamentoLetra_Y, pesquisaprodutofechamentoLetra_Z
            };
            var barras = new StackLayout[5];
            for (int i = 0; i < 5; i++)
            {
                barras[i] = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, IsVisible = false };
            }
            for (int i = 0; i < letras.Length; i++)
            {
                barras[i * 5 / letras.Length].Children.Add(Botao(((char)('A' + i)).ToString(), Azul, letras[i]));
            }
            alfabeto = barras[0];
            alfabeto01 = barras[1];
            alfabeto02 = barras[2];
            alfabeto03 = barras[3];
            alfabeto04 = barras[4];

            ListaProdutosFechamento = new ListView { RowHeight = 60, BackgroundColor = Color.White, ItemTemplate = new DataTemplate(new ItemCellTemplate().LoadDataTemplate) };
            ListaProdutosFechamento.SetBinding(ListView.ItemsSourceProperty, "ItemsDaLista");
            ListaProdutosFechamento.ItemTapped += SelecionaItemPedidoParaDevOuBrinde;

            btvoltarnomeframe = Botao("Voltar", Azul, voltar);
            btimprimircompartilharpedido = new ImageButton { BackgroundColor = Azul, Source = "compartilhar.png" };
            btimprimircompartilharpedido.Clicked += imprimircompartilhar;
            btdevolvertodos = Botao("Devolver Todos", Azul, devolvertodos);

            TabPedidos = new ContentPage
            {
                Title = "Pedido",
                Content = new StackLayout
                {
                    BackgroundColor = Azul,
                    Children =
                    {
                        new StackLayout { BackgroundColor = AzulEscuro, Children = { LabelTituloPedido, new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, Children = { labelpedido, labelnomecliente } } } },
                        new StackLayout { IsVisible = false, Children = { picker } },
                        stackpesquisa, StackAddQuantProd, StackMsgErroCodigo,
                        alfabeto, alfabeto01, alfabeto02, alfabeto03, alfabeto04,
                        new StackLayout { BackgroundColor = AzulEscuro, Children = { Texto("Produtos", NamedSize.Small) } },
                        gif_aguarde, ListaProdutosFechamento,
                        new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, Children = { btvoltarnomeframe, btimprimircompartilharpedido, btdevolvertodos } }
                    }
                }
            };
            TabPedidos.Appearing += focaeditpesquisa;

            // Resumo: totals, the pepino choice and the detail and share buttons.
            labeltotalpedido = Texto("0", NamedSize.Medium);
            labeltotaldevolvido = Texto("0", NamedSize.Medium);
            labeltotalvenda = Texto("0", NamedSize.Medium);
            labelcomissao = Texto("0", NamedSize.Medium);
            labeltotalliquido = Texto("0", NamedSize.Medium);
            labeltotalpepino = Texto("0", NamedSize.Medium);
            labeltotalcompepino = Texto("0", NamedSize.Medium);
            RadiButonSimUtilizarPepino = new RadioButton { Content = "Sim", TextColor = Color.White };
            RadiButonNaoUtilizarPepino = new RadioButton { Content = "Não", TextColor = Color.White, IsChecked = true };
            StackDadosPepino = new StackLayout
            {
                IsVisible = false,
                Children =
                {
                    Texto("Utilizar Pepino?", NamedSize.Medium),
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { RadiButonSimUtilizarPepino, RadiButonNaoUtilizarPepino } },
                    Linha("Total Pepino", labeltotalpepino),
                    Linha("Total Com Pepino", labeltotalcompepino)
                }
            };
            btdetalharresumo = Botao("Detalhar", Azul, detalharresumo);
            btimprimircompartilharresumo = new ImageButton { BackgroundColor = Azul, Source = "compartilhar.png" };
            btimprimircompartilharresumo.Clicked += imprimircompartilhar;

            TabResumo = new ContentPage
            {
                Title = "Resumo",
                Content = new StackLayout
                {
                    BackgroundColor = Azul,
                    Padding = new Thickness(10),
                    Children =
                    {
                        Linha("Total Pedido", labeltotalpedido),
                        Linha("Total Devolvido", labeltotaldevolvido),
                        Linha("Total Venda", labeltotalvenda),
                        Linha("Comissão", labelcomissao),
                        Linha("Total Líquido", labeltotalliquido),
                        StackDadosPepino,
                        new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Children = { btdetalharresumo, btimprimircompartilharresumo } }
                    }
                }
            };
            TabResumo.Appearing += AtualizaTotais;

            // Pagamento: the four amounts typed as money, the balance, Pix and confirmation.
            labeltotalpedidopgto = Texto("0", NamedSize.Medium);
            labeltotalrestantepgto = Texto("0", NamedSize.Medium);
            EditDinheiro = CampoValor();
            EditCheque = CampoValor();
            EditCartao = CampoValor();
            EditDeposito = CampoValor();
            btgerapix = Botao("Gerar Pix", Azul, GerarPix);
            btconfirmarpgto = Botao("Confirmar", Verde, confirmarpagamento);

            TabPagamento = new ContentPage
            {
                Title = "Pagamento",
                Content = new StackLayout
                {
                    BackgroundColor = Azul,
                    Padding = new Thickness(10),
                    Children =
                    {
                        Linha("Total Pedido", labeltotalpedidopgto),
                        Linha("Total Restante", labeltotalrestantepgto),
                        Linha("Total Em Dinheiro", EditDinheiro),
                        Linha("Total Em Cheque", EditCheque),
                        Linha("Total Em Cartão", EditCartao),
                        Linha("Total Em Depósito", EditDeposito),
                        new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Children = { btgerapix, btconfirmarpgto } }
                    }
                }
            };
            // GeradorDePix comes back straight to this tab ("2"), so it needs the totals too.
            TabPagamento.Appearing += AtualizaTotais;

            TabMenu = new ContentPage
            {
                Title = "Menu",
                Content = new StackLayout
                {
                    BackgroundColor = Azul,
                    Padding = new Thickness(10),
                    Children =
                    {
                        Botao("Lançar Itens Cod. Barras", Azul, lancaitenscodbarras),
                        Botao("Dados Do Cliente", Azul, DadosDoCliente),
                        Botao("Transferir Pedido", Azul, TransferiPedido),
                        Botao("Alterar Comissão Cliente", Azul, BtAlteraComissaoCliente),
                        Botao("Imprimir", Azul, clickbotaoimprimir)
                    }
                }
            };

            Children.Add(TabPedidos);
            Children.Add(TabResumo);
            Children.Add(TabPagamento);
            Children.Add(TabMenu);
        }

        private static Label Texto(string texto, NamedSize tamanho)
        {
            // Every label is white, and its size comes from the platform's named font sizes, so
            // Default, Micro and Medium follow the device rather than fixed points.
            return new Label { Text = texto, TextColor = Color.White, FontSize = Device.GetNamedSize(tamanho, typeof(Label)), VerticalOptions = LayoutOptions.CenterAndExpand };
        }

        private static Button Botao(string texto, Color fundo, EventHandler clicado)
        {
            var botao = new Button { Text = texto, BackgroundColor = fundo, TextColor = Color.White, BorderColor = Color.White, BorderWidth = 1, CornerRadius = 10 };
            // The handler is attached before the button is returned, so no caller can place a
            // button that is not yet wired.
            botao.Clicked += clicado;
            return botao;
        }

        private static StackLayout Linha(string titulo, Xamarin.Forms.View valor)
        {
            // This overwrites whatever horizontal option the value view already had, which pushes
            // every value, including the payment entries, to the right edge of its row.
            valor.HorizontalOptions = LayoutOptions.EndAndExpand;
            return new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Texto(titulo, NamedSize.Medium), valor } };
        }

        private static StackLayout CampoPesquisa(Entry campo, EventHandler pesquisar)
        {
            var botao = new ImageButton { BackgroundColor = Azul, Source = "pesquisarNovo.png", HeightRequest = 30, WidthRequest = 30 };
            // The image button runs the same search handler the entry's Completed event uses
            // elsewhere, so tapping the icon and pressing Enter behave alike.
            botao.Clicked += pesquisar;
            return new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { campo, botao } };
        }

        /// <summary>
        /// Payment amount field: typed digits are shown as pt-BR money, the form
        /// ConverterReaisParaDecimal reads back.
        /// </summary>
        private Entry CampoValor()
        {
            var campo = new Entry { Placeholder = "R$ 0.000,00", Keyboard = Keyboard.Numeric, TextColor = Color.SeaGreen, BackgroundColor = Color.White, WidthRequest = 200 };
            // Each edit passes through both the money mask behavior and the TextChanged handler.
            campo.Behaviors.Add(new MascaraMoeda());
            campo.TextChanged += OnAgeTextChanged;
            return campo;
        }
    }
}
