/*
 * Builds in code the visual row shown for each item of an order: a grid with its background bound
 * to CorFundo, holding a horizontal row with the barcode and description on the left and, on the
 * right, three title/value quantity columns and then an add button and a subtract button.
 * LoadDataTemplate assembles this tree and returns it wrapped in a ViewCell. CreateLabel makes a
 * colored, sized label bound to one property, and CreateCenteredRow centers a view inside its
 * column. No binding context is set here, so every text, color and command resolves against
 * whatever object the cell is given.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    public partial class TabFechaPedido : TabbedPage
    {
        private sealed partial class ItemCellTemplate
        {
            /// <summary>
            /// Creates a new, separate tree of controls on each call and returns it typed as
            /// object, so each cell owns its own labels and buttons.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // The binding sits on the outermost grid, so the bound color fills the whole row
                // behind every column.
                grid.SetBinding(VisualElement.BackgroundColorProperty, "CorFundo");

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(10, 0, 0, 0)
                };

                // StartAndExpand lets this column take the leftover width, which pushes the
                // quantity block (EndAndExpand) to the right edge.
                var productLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                var barcodeLabel = CreateLabel("codigobarras", Color.Black, NamedSize.Micro);
                barcodeLabel.HeightRequest = 15;
                productLayout.Children.Add(barcodeLabel);

                var descriptionLabel = CreateLabel("DescricaoProduto", Color.Black, NamedSize.Small);
                descriptionLabel.HeightRequest = 30;
                // The negative top padding lifts the description closer to the 15-unit-high
                // barcode line above it.
                descriptionLabel.Padding = new Thickness(0, -5, 0, 0);
                productLayout.Children.Add(descriptionLabel);

                rowLayout.Children.Add(productLayout);

                var quantitiesLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                // A negative right padding of 10 narrows the gap between this column and the next
                // one.
                var deliveredLayout = new StackLayout { Padding = new Thickness(0, 0, -10, 0) };
                var deliveredTitle = CreateLabel("TituloEnt", Color.DarkRed, NamedSize.Small);
                // The title and the value both request a width of 30 so they line up in one
                // column; the return column below sets no width and sizes to its text.
                deliveredTitle.WidthRequest = 30;
                deliveredLayout.Children.Add(CreateCenteredRow(deliveredTitle));
                var deliveredValue = CreateLabel("Entregue", Color.DarkRed, NamedSize.Small);
                deliveredValue.WidthRequest = 30;
                deliveredLayout.Children.Add(CreateCenteredRow(deliveredValue));
                quantitiesLayout.Children.Add(deliveredLayout);

                var giftLayout = new StackLayout { Padding = new Thickness(0, 0, -10, 0) };
                var giftTitle = CreateLabel("TituloBri", Color.DarkRed, NamedSize.Small);
                giftTitle.WidthRequest = 30;
                giftLayout.Children.Add(CreateCenteredRow(giftTitle));
                var giftValue = CreateLabel("QuantBrinde", Color.DarkRed, NamedSize.Small);
                giftValue.WidthRequest = 30;
                giftLayout.Children.Add(CreateCenteredRow(giftValue));
                quantitiesLayout.Children.Add(giftLayout);

                var returnLayout = new StackLayout { Padding = new Thickness(0, 0, 10, 0) };
                returnLayout.Children.Add(CreateCenteredRow(CreateLabel("TituloDev", Color.Red, NamedSize.Small)));
                returnLayout.Children.Add(CreateCenteredRow(CreateLabel("QuantRetorno", Color.Red, NamedSize.Small)));
                quantitiesLayout.Children.Add(returnLayout);

                // Each button sits in a 55-wide white column and fills it vertically, so the tap
                // area spans the row height.
                var addLayout = new StackLayout
                {
                    WidthRequest = 55,
                    BackgroundColor = Color.White
                };
                var addButton = new ImageButton
                {
                    BackgroundColor = Color.White,
                    Source = ImageSource.FromFile("add2.png"),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Tapping runs the command exposed by the bound item under AddRetorno; the
                // subtract button below binds SubtraiRetorno the same way.
                addButton.SetBinding(ImageButton.CommandProperty, "AddRetorno");
                addLayout.Children.Add(addButton);
                quantitiesLayout.Children.Add(addLayout);

                var subtractLayout = new StackLayout
                {
                    WidthRequest = 55,
                    BackgroundColor = Color.White
                };
                var subtractButton = new ImageButton
                {
                    WidthRequest = 55,
                    BackgroundColor = Color.White,
                    Source = ImageSource.FromFile("sub2.png"),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                subtractButton.SetBinding(ImageButton.CommandProperty, "SubtraiRetorno");
                subtractLayout.Children.Add(subtractButton);
                quantitiesLayout.Children.Add(subtractLayout);

                rowLayout.Children.Add(quantitiesLayout);
                grid.Children.Add(rowLayout);

                return new ViewCell { View = grid };
            }

            /// <summary>
            /// Device.GetNamedSize turns the named size into the platform's numeric font size for a
            /// Label, so sizes follow each platform's scale.
            /// </summary>
            private static Label CreateLabel(string bindingPath, Color textColor, NamedSize fontSize)
            {
                var label = new Label
                {
                    TextColor = textColor,
                    FontSize = Device.GetNamedSize(fontSize, typeof(Label))
                };
                label.SetBinding(Label.TextProperty, bindingPath);
                return label;
            }

            /// <summary>
            /// Wraps a single view in a horizontal stack centered in its parent, which centers each
            /// title and value within its quantity column.
            /// </summary>
            private static StackLayout CreateCenteredRow(View content)
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                layout.Children.Add(content);
                return layout;
            }
        }
    }
}
