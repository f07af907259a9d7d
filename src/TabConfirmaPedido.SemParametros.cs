/*
 * Builds a tab page from its compiled XAML and gives it a new order view model as binding context.
 */
using SysaVan.Classes.DAO;
using SysaVan.Classes.Model;
using SysaVan.Classes.Util;
using SysaVan.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabConfirmaPedido : TabbedPage
    {
        public TabConfirmaPedido()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the XAML-built tabs already exist and inherit this
            // context; each page instance gets its own view model.
            BindingContext = new PedidoViewModel();
        }
    }
}
