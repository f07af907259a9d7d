/*
 * Builds the row template for a list on the order-closing page, so each item shows its barcode and
 * description on the left and three coloured label pairs with add and subtract buttons on the
 * right. Every control takes its text, colour or command from a binding path. Those paths resolve
 * against the item object that the list assigns as each cell's BindingContext. The factory lambda
 * runs once per cell the list creates, so rows never share controls, and the Grid wrapper lets the
 * whole row take its background colour from the item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    public partial class FechamentoPedido : ContentPage
    {
        /// <summary>
        /// Returns the template rather than a built cell, so the owning list decides when and how
        /// many times the layout is instantiated.
        /// </summary>
        private DataTemplate CriarTemplateItem()
        {
            return new DataTemplate(() =>
            {
                // This horizontal row holds two children: the expanding text column on the left
                // and the right-hand group added at the end of the lambda.
                StackLayout mainLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 0, 0, 0)
                };

                // StartAndExpand lets the text column take the width left over by the right-hand
                // group, so long descriptions wrap inside it instead of pushing the buttons off.
                StackLayout layout3 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Label title3 = new Label();

                Label title4 = new Label();

                // Binding paths are case-sensitive property names on the item; a path with no
                // matching property leaves the label empty rather than throwing.
                title3.SetBinding(Label.TextProperty, new Binding("codigobarras"));
                title3.TextColor = Color.Black;
                title3.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                title3.HeightRequest = 15;

                layout3.Children.Add(title3);

                title4.SetBinding(Label.TextProperty, new Binding("DescricaoProduto"));
                title4.TextColor = Color.Black;
                title4.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                title4.HeightRequest = 30;
                // The negative top padding pulls the description up by 5 units, tightening the gap
                // under the 15-unit-high barcode line above it.
                title4.Padding = new Thickness(0, -5, 0, 0);

                layout3.Children.Add(title4);

                mainLayout.Children.Add(layout3);

                // EndAndExpand pushes this group to the right edge. It holds four children in
                // order: two label columns, a column of return labels, then the add and subtract
                // buttons.
                StackLayout layoutDireita = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                // The -10 right padding lets the following column sit 10 units closer, so the
                // narrow 30-wide label columns pack tightly.
                StackLayout layout2 = new StackLayout
                {
                    Padding = new Thickness(0, 0, -10, 0)
                };

                StackLayout layout4 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                };
                Label tituloInformacao = new Label();

                Label title2 = new Label();

                StackLayout layout8 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                };

                // Each value label sits in its own horizontal stack under its title, so title and
                // value stay centred on each other even when their text lengths differ.
                tituloInformacao.SetBinding(Label.TextProperty, new Binding("TituloEnt"));
                tituloInformacao.TextColor = Color.DarkRed;
                tituloInformacao.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                tituloInformacao.WidthRequest = 30;

                layout4.Children.Add(tituloInformacao);

                title2.SetBinding(Label.TextProperty, new Binding("Entregue"));
                title2.TextColor = Color.DarkRed;
                title2.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                title2.WidthRequest = 30;

                layout8.Children.Add(title2);

                layout2.Children.Add(layout4);
                layout2.Children.Add(layout8);
                layoutDireita.Children.Add(layout2);

                // This column has the same -10 right padding and 30-wide labels as the column
                // built above.
                StackLayout layout1 = new StackLayout
                {
                    Padding = new Thickness(0, 0, -10, 0)
                };

                StackLayout layout5 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                };
                Label tituloBrinde = new Label();

                tituloBrinde.SetBinding(Label.TextProperty, new Binding("TituloBri"));
                tituloBrinde.TextColor = Color.DarkRed;
                tituloBrinde.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                tituloBrinde.WidthRequest = 30;

                layout5.Children.Add(tituloBrinde);
                layout1.Children.Add(layout5);

                StackLayout layoutQuantBrinde = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                };
                Label title5 = new Label();

                title5.SetBinding(Label.TextProperty, new Binding("QuantBrinde"));
                title5.TextColor = Color.DarkRed;
                title5.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                title5.WidthRequest = 30;

                layoutQuantBrinde.Children.Add(title5);
                layout1.Children.Add(layoutQuantBrinde);
                layoutDireita.Children.Add(layout1);


                // Unlike the two columns before it, this one has a positive 10-unit right padding,
                // which leaves space before the buttons.
                StackLayout layout7 = new StackLayout
                {
                    Padding = new Thickness(0, 0, 10, 0)
                };

                StackLayout layoutTituloDevolucao = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                };
                Label tituloDevolucao = new Label();

                // The title and value here have no WidthRequest, so this column sizes to its text,
                // unlike the fixed 30-wide columns beside it.
                tituloDevolucao.SetBinding(Label.TextProperty, new Binding("TituloDev"));
                tituloDevolucao.TextColor = Color.Red;
                tituloDevolucao.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                layoutTituloDevolucao.Children.Add(tituloDevolucao);
                layout7.Children.Add(layoutTituloDevolucao);

                StackLayout layoutQuantRetorno = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                };
                Label title6 = new Label();

                title6.SetBinding(Label.TextProperty, new Binding("QuantRetorno"));
                title6.TextColor = Color.Red;
                title6.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                layoutQuantRetorno.Children.Add(title6);
                layout7.Children.Add(layoutQuantRetorno);
                layoutDireita.Children.Add(layout7);

                // The fixed 55-unit white column keeps the button area a constant size on every
                // row, whatever the row background colour.
                StackLayout layout9 = new StackLayout
                {
                    WidthRequest = 55,
                    BackgroundColor = Color.White
                };

                ImageButton ibutton2 = new ImageButton { BackgroundColor = Color.White };
                ibutton2.Source = "add2.png";
                // The tap runs whatever ICommand the item exposes as AddRetorno. A null command
                // leaves the button doing nothing on tap.
                ibutton2.SetBinding(ImageButton.CommandProperty, new Binding("AddRetorno"));
                ibutton2.VerticalOptions = LayoutOptions.FillAndExpand;

                layout9.Children.Add(ibutton2);

                layoutDireita.Children.Add(layout9);


                StackLayout layoutSub = new StackLayout
                {
                    WidthRequest = 55,
                    BackgroundColor = Color.White
                };

                // Unlike the add button, this one also sets its own width of 55, matching the
                // width of its container.
                ImageButton ibuttonSub = new ImageButton { WidthRequest = 55, BackgroundColor = Color.White };
                ibuttonSub.Source = "sub2.png";
                // The subtract command comes from the same item as the add command, so both act on
                // the row they are drawn in.
                ibuttonSub.SetBinding(ImageButton.CommandProperty, new Binding("SubtraiRetorno"));
                ibuttonSub.VerticalOptions = LayoutOptions.FillAndExpand;

                layoutSub.Children.Add(ibuttonSub);

                layoutDireita.Children.Add(layoutSub);

                mainLayout.Children.Add(layoutDireita);

                var layoutGeral = new Grid();
                // Binding the Grid rather than the inner stack makes the colour fill the whole
                // cell, including the padded edges.
                layoutGeral.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CorFundo"));
                layoutGeral.Children.Add(mainLayout);
                // The Grid is the cell's single root view, and the list sets the ViewCell's
                // BindingContext, which all the bindings above inherit.
                return new ViewCell { View = layoutGeral };
            });
        }
    }
}
