/*
 * Code-behind for a compiled XAML page that binds to a new MainPageViewModel created with the
 * "CONFIG_IMPRESSORA" string.
 */
using SysaVan.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigImpressora : ContentPage
    {
        public ConfigImpressora()
        {
            InitializeComponent();
            // Each page instance builds its own view model, so bindings declared in the XAML
            // resolve against it.
            this.BindingContext = new MainPageViewModel("CONFIG_IMPRESSORA");            
        }
    }
}
