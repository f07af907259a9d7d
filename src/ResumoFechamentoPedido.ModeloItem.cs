/*
 * Builds, in code, the row template for a list on an order-closing summary page. Each row binds a
 * name label and columns of delivered, returned, quantity, unit value and total figures to
 * properties of the item it shows. CriarCelulaItem assembles the row from CriarLinha, CriarLabel
 * and CriarSeparador, which only create bound labels and black spacer labels.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace SysaVan
{
    public partial class ResumoFechamentoPedido : ContentPage
    {
        /// <summary>
        /// One red-orange tint is shared by the returned-quantity title and its value, so both
        /// lines of that column match.
        /// </summary>
        private static readonly Color CorDevolvida = Color.FromRgb(255, 71, 38);

        public ResumoFechamentoPedido()
        {
            // Any exception thrown while loading the XAML is caught and discarded, so construction
            // still completes but the page may lack its XAML content.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Returning object matches the Func&lt;object&gt; shape that a Xamarin.Forms DataTemplate
        /// accepts as a factory, so each new row gets its own fresh set of views.
        /// </summary>
        private static object CriarCelulaItem()
        {
            var conteudo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10, 0, 0, 0)
            };

            // The fixed 150 width request reserves room for the item name before the numeric
            // columns, which are pushed to the end.
            var nomeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 150
            };
            nomeLayout.Children.Add(CriarLabel("nome", Color.Black));
            conteudo.Children.Add(nomeLayout);

            var colunas = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            var entregue = new StackLayout { Padding = new Thickness(0, 0, 10, 0) };
            // The delivered and returned columns both bind visibility to the same flag, so they
            // appear or hide together. The quantity, unit value and total columns have no such
            // binding and stay visible.
            entregue.SetBinding(VisualElement.IsVisibleProperty, "dadostodosvisiveis");
            entregue.Children.Add(CriarLinha("TituloQuantEntregue", Color.Black));
            entregue.Children.Add(CriarLinha("quantidadeEntregue", Color.Black));
            colunas.Children.Add(entregue);

            var devolvida = new StackLayout { Padding = new Thickness(0, 0, 10, 0) };
            devolvida.SetBinding(VisualElement.IsVisibleProperty, "dadostodosvisiveis");
            devolvida.Children.Add(CriarLinha("TituloQuantDevolvida", CorDevolvida));
            devolvida.Children.Add(CriarLinha("quantidadeDevolvida", CorDevolvida));
            colunas.Children.Add(devolvida);

            var quantidade = new StackLayout { Padding = new Thickness(0) };
            quantidade.Children.Add(CriarLinha("TituloQuant", Color.Black));
            quantidade.Children.Add(CriarLinha("quantidade", Color.Black));
            colunas.Children.Add(quantidade);

            // The separator is a black label holding one space, so it shows as a small black block
            // between columns.
            colunas.Children.Add(CriarSeparador());

            // Fixed width requests on the unit value (60) and total (70) columns help them line up
            // from row to row.
            var valorUnitario = new StackLayout { Padding = new Thickness(0), WidthRequest = 60 };
            valorUnitario.Children.Add(CriarLinha("TituloVunit", Color.Black));
            valorUnitario.Children.Add(CriarLinha("VUnit", Color.Black));
            colunas.Children.Add(valorUnitario);

            colunas.Children.Add(CriarSeparador());

            var total = new StackLayout { Padding = new Thickness(0), WidthRequest = 70 };
            total.Children.Add(CriarLinha("TituloTotal", Color.Black));
            total.Children.Add(CriarLinha("Total", Color.Black));
            colunas.Children.Add(total);

            conteudo.Children.Add(colunas);

            var grid = new Grid();
            grid.Children.Add(conteudo);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Each column is built from two of these centred rows: first a title bound to a Titulo
        /// property, then the matching value.
        /// </summary>
        private static StackLayout CriarLinha(string caminho, Color cor)
        {
            var linha = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            linha.Children.Add(CriarLabel(caminho, cor));
            return linha;
        }

        private static Label CriarLabel(string caminho, Color cor)
        {
            var label = new Label { TextColor = cor };
            // The path is resolved against the cell's BindingContext, meaning the list item the
            // row displays.
            label.SetBinding(Label.TextProperty, caminho);
            return label;
        }

        private static Label CriarSeparador()
        {
            return new Label
            {
                BackgroundColor = Color.Black,
                Text = " "
            };
        }
    }
}
