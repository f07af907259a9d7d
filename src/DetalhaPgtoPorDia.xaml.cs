/*
 * Xamarin.Forms page whose list is bound to a DetalhaPgtoPorDiaViewModel; tapping an entry shows
 * an alert with that entry's cash, cheque, card and deposit amounts, and a back handler pops the
 * page off the navigation stack.
 */
using System;
using SysaVan.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SysaVan.Models;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalhaPgtoPorDia : ContentPage
    {
        Conexao con = new Conexao();
        public DetalhaPgtoPorDia()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against this view model.
            this.BindingContext = new DetalhaPgtoPorDiaViewModel();
        }

        public async void SelecionaPgto(Object sender, ItemTappedEventArgs e)
        {
            // These "0,00" defaults are overwritten below by the tapped item's values.
            string vlrdinheiro = "0,00";
            string vlrcheque = "0,00";
            string vlrcartao = "0,00";
            string vlrdeposito = "0,00";

            DetalhaPgtoPorDiaConsulta item = new DetalhaPgtoPorDiaConsulta();
            item =  e.Item as DetalhaPgtoPorDiaConsulta;

            vlrdinheiro = item.ValorDinheiro;
            vlrcheque = item.ValorCheque;
            vlrcartao = item.ValorCartao;
            vlrdeposito = item.ValorDeposito;

            // Builds one labelled line per amount.
            string Mensagemresultado = "Dinheiro - "+ vlrdinheiro +Environment.NewLine +
                "Cheque - "+vlrcheque + Environment.NewLine +
                "Cartão - "+vlrcartao + Environment.NewLine +
                "Depósito - "+vlrdeposito;

            await DisplayAlert("Detalhes Do Pagamento", Mensagemresultado, "OK");
        }

        private async void clickbotaovoltar(System.Object sender, System.EventArgs args)
        {
            // Returns to whichever page pushed this one.
            await Navigation.PopAsync();

        }
    }
}
