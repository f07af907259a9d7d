/*
 * Configures the Xamarin.Forms app and runs a registered background service only while the app is
 * asleep.
 */
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    public partial class App : Application
    {
        Conexao classeconexao = new Conexao();

        public App()
        {
            
            // Registered before InitializeComponent so the license is set before any XAML is
            // loaded.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            // Wrapping in NavigationPage lets later pages be pushed onto a navigation stack.
            MainPage = new NavigationPage(new MainPage());
        }

        protected override void OnStart()
        {
            // Only registers the service factory; nothing runs until OnSleep starts the
            // aggregator.
            Matcha.BackgroundService.BackgroundAggregatorService.Add(() => new BackgroundService(15));
        }

        protected override void OnSleep()
        {
            Matcha.BackgroundService.BackgroundAggregatorService.StartBackgroundService();
        }

        protected override void OnResume()
        {
            // Stopped on resume, so the service works only while the app is in the background.
            Matcha.BackgroundService.BackgroundAggregatorService.StopBackgroundService();
        }
    }
}
