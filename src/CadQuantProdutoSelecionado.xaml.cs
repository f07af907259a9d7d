/*
 * Code-behind for a XAML page whose layout is compiled and loaded on construction.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadQuantProdutoSelecionado : ContentPage
    {
        public CadQuantProdutoSelecionado()
        {
            // XAML-named controls stay unset until this call builds them.
            InitializeComponent();
        }
    }
}
