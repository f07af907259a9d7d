/*
 * Builds the closing-summary page entirely in code, filling the fields and click handlers that the
 * rest of the class uses.
 */
using Xamarin.Forms;

namespace SysaVan
{
    public partial class ResumoFechamentoPedido : ContentPage
    {
        /// <summary>
        /// The list's rows come from the ItemsDaLista property of the page's BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            Color azulEscuro = Color.FromHex("#003559");
            Color azulBarra = Color.FromHex("#061A40");
            Color verde = Color.FromHex("#0D9F60");
            Color laranja = Color.FromHex("#FF4726");

            Title = "Sis - Web Resumo Fechamento";
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            var stackPrincipal = new StackLayout { BackgroundColor = azulEscuro };

            //***********Cabeçalho***********
            var stackCabecalho = new StackLayout { BackgroundColor = azulBarra };

            LabelTituloPedido = new Label
            {
                Text = "Fechamento",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stackCabecalho.Children.Add(LabelTituloPedido);

            var stackDadosPedido = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, -10, 0, 0)
            };

            var stackNomes = new StackLayout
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
            stackNomes.Children.Add(labelpedido);

            labelnomecliente = new Label
            {
                Text = "Nome Cliente",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White
            };
            stackNomes.Children.Add(labelnomecliente);

            stackDadosPedido.Children.Add(stackNomes);
            stackCabecalho.Children.Add(stackDadosPedido);
            stackPrincipal.Children.Add(stackCabecalho);

            //***********Botões para cobrança***********
            stackbotoesparacobranca = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0, 10, 0),
                HeightRequest = 40
            };

            framepedido = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 1),
                HeightRequest = 40
            };
            stackpedido = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal
            };
            btpedido = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.Transparent,
                Text = "Pedido",
                TextColor = Color.White
            };
            btpedido.Clicked += voltarfechamento;
            stackpedido.Children.Add(btpedido);
            framepedido.Content = stackpedido;
            stackbotoesparacobranca.Children.Add(framepedido);

            frameresumo = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 1),
                HeightRequest = 40
            };
            stackresumo = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal
            };
            btresumotitulo = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.White,
                TextColor = azulEscuro,
                Text = "Resumo"
            };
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
                Orientation = StackOrientation.Horizontal
            };
            btpagamentos = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Text = "Pagamento"
            };
            btpagamentos.Clicked += clickbotaopagamento;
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
                Orientation = StackOrientation.Horizontal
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

            stackPrincipal.Children.Add(stackbotoesparacobranca);

            //***********Botões de filtragem***********
            var stackFiltros = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35,
                BackgroundColor = azulBarra
            };

            stackbttodos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.SeaGreen
            };
            bttodos = new Button
            {
                TextColor = Color.White,
                Text = "Todos",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.SeaGreen
            };
            bttodos.Clicked += clickbotaotodos;
            stackbttodos.Children.Add(bttodos);
            stackFiltros.Children.Add(stackbttodos);

            stackbtvendidos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = azulBarra
            };
            btvendidos = new Button
            {
                TextColor = Color.White,
                Text = "Vendidos",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = azulBarra
            };
            btvendidos.Clicked += clickbotaovendidos;
            stackbtvendidos.Children.Add(btvendidos);
            stackFiltros.Children.Add(stackbtvendidos);

            stackbtdevolvidos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = azulBarra
            };
            btdevolvidos = new Button
            {
                BackgroundColor = azulBarra,
                TextColor = Color.White,
                Text = "Devolvidos",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            btdevolvidos.Clicked += clickbotaodevolvidos;
            stackbtdevolvidos.Children.Add(btdevolvidos);
            stackFiltros.Children.Add(stackbtdevolvidos);

            stackPrincipal.Children.Add(stackFiltros);

            //***********Barra de itens***********
            var stackBarraResultado = new StackLayout { BackgroundColor = azulBarra };
            barraresultado = new Label
            {
                Text = "Itens",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stackBarraResultado.Children.Add(barraresultado);
            stackPrincipal.Children.Add(stackBarraResultado);

            gif_aguarde = new ActivityIndicator
            {
                IsRunning = false,
                Color = Color.Blue,
                IsVisible = false
            };
            stackPrincipal.Children.Add(gif_aguarde);

            //***********Lista de produtos***********
            listaprodutos = new ListView
            {
                RowHeight = 70,
                BackgroundColor = Color.White
            };
            listaprodutos.SetBinding(ListView.ItemsSourceProperty, new Binding("ItemsDaLista"));
            listaprodutos.ItemTemplate = new DataTemplate(CriarCelulaItem);
            stackPrincipal.Children.Add(listaprodutos);

            //***********Totais***********
            var stackTotais = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0, 10, 0)
            };

            var stackTotalVenda = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };
            stackTotalVenda.Children.Add(new Label
            {
                Text = "Total Venda",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White
            });
            labeltotalvenda = new Label
            {
                Text = "0",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White
            };
            stackTotalVenda.Children.Add(labeltotalvenda);
            stackTotais.Children.Add(stackTotalVenda);

            var stackComissao = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
            stackComissao.Children.Add(new Label
            {
                Text = "Comissão",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White
            });
            labelcomissao = new Label
            {
                Text = "0",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White
            };
            stackComissao.Children.Add(labelcomissao);
            stackTotais.Children.Add(stackComissao);

            var stackTotalLiquido = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
            stackTotalLiquido.Children.Add(new Label
            {
                Text = "Total Líquido",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White
            });
            labeltotalliquido = new Label
            {
                Text = "0",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = verde
            };
            stackTotalLiquido.Children.Add(labeltotalliquido);
            stackTotais.Children.Add(stackTotalLiquido);

            stackPrincipal.Children.Add(stackTotais);

            //***********Pepino***********
            StackDadosPepino = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = laranja
            };

            var stackUtilizarPepino = new StackLayout();
            stackUtilizarPepino.Children.Add(new Label
            {
                Text = "Fechamento Com Pepino :",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            });

            var stackOpcoesPepino = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = laranja
            };
            RadiButonSimUtilizarPepino = new RadioButton
            {
                Content = "Sim",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(RadioButton)),
                TextColor = Color.White
            };
            stackOpcoesPepino.Children.Add(RadiButonSimUtilizarPepino);
            RadiButonNaoUtilizarPepino = new RadioButton
            {
                Content = "Não",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(RadioButton)),
                IsChecked = true,
                TextColor = Color.White
            };
            stackOpcoesPepino.Children.Add(RadiButonNaoUtilizarPepino);
            stackUtilizarPepino.Children.Add(stackOpcoesPepino);
            StackDadosPepino.Children.Add(stackUtilizarPepino);

            var stackValoresPepino = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = laranja,
                Padding = new Thickness(0, 0, 10, 0)
            };

            var stackTotalPepino = new StackLayout();
            stackTotalPepino.Children.Add(new Label
            {
                Text = "Pepino",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            });
            labeltotalpepino = new Label
            {
                Text = "0",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            };
            stackTotalPepino.Children.Add(labeltotalpepino);
            stackValoresPepino.Children.Add(stackTotalPepino);

            var stackTotalComPepino = new StackLayout();
            stackTotalComPepino.Children.Add(new Label
            {
                Text = "Total Com Pepino",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            });
            labeltotalcompepino = new Label
            {
                Text = "0",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            };
            stackTotalComPepino.Children.Add(labeltotalcompepino);
            stackValoresPepino.Children.Add(stackTotalComPepino);

            StackDadosPepino.Children.Add(stackValoresPepino);
            stackPrincipal.Children.Add(StackDadosPepino);

            //***********Rodapé***********
            var stackRodape = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Padding = new Thickness(0, 0, 0, 5)
            };

            var frameVoltar = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 3),
                HeightRequest = 40
            };
            var stackVoltar = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal
            };
            btvoltarnomeframe = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = azulEscuro,
                TextColor = Color.White,
                Text = "Voltar",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                Padding = new Thickness(0, 0, 0, 0)
            };
            btvoltarnomeframe.Clicked += voltarfechamento;
            stackVoltar.Children.Add(btvoltarnomeframe);
            frameVoltar.Content = stackVoltar;
            stackRodape.Children.Add(frameVoltar);

            var frameCompartilhar = new Frame
            {
                BackgroundColor = azulEscuro,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 3),
                HeightRequest = 40
            };
            var stackCompartilhar = new StackLayout
            {
                BackgroundColor = azulEscuro,
                HeightRequest = 40,
                Orientation = StackOrientation.Horizontal
            };
            btimprimircompartilhar = new ImageButton
            {
                BackgroundColor = azulEscuro,
                Source = ImageSource.FromFile("compartilhar.png")
            };
            btimprimircompartilhar.Clicked += clickbotaoimprimir;
            stackCompartilhar.Children.Add(btimprimircompartilhar);
            frameCompartilhar.Content = stackCompartilhar;
            stackRodape.Children.Add(frameCompartilhar);

            var frameAvancar = new Frame
            {
                IsVisible = false,
                BackgroundColor = verde,
                BorderColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(10, 3, 10, 3),
                HeightRequest = 40
            };
            var stackAvancar = new StackLayout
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
                Padding = new Thickness(0, 0, 0, 0)
            };
            btresumo.Clicked += clickbotaopagamento;
            stackAvancar.Children.Add(btresumo);
            btresumoframe = new ImageButton
            {
                BackgroundColor = verde,
                Source = ImageSource.FromFile("avancar.png")
            };
            btresumoframe.Clicked += clickbotaopagamento;
            stackAvancar.Children.Add(btresumoframe);
            frameAvancar.Content = stackAvancar;
            stackRodape.Children.Add(frameAvancar);

            stackPrincipal.Children.Add(stackRodape);

            Content = stackPrincipal;
        }
    }
}
