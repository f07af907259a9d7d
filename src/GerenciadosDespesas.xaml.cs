/*
 * Shows queried expense entries through a DespesasConsultaViewModel and lets the user delete one
 * by tapping it. A tap is logged through the shared Conexao and opens an action sheet; choosing
 * "Excluir Despesa" loads that row by id from SQLite, deletes it, then replaces the binding
 * context so the list reloads. Both buttons remove this page before pushing CadDespesas.
 */
using System;
using SysaVan.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SysaVan.ViewModel;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GerenciadosDespesas : ContentPage
    {
        /// <summary>
        /// A single Conexao per page, reused for history logging and the SQLite delete.
        /// </summary>
        Conexao con = new Conexao();
        public GerenciadosDespesas()
        {
            InitializeComponent();
            BindingContext = new DespesasConsultaViewModel();
            
        }

        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            // Removing this page first keeps it from staying underneath CadDespesas on the stack.
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new CadDespesas());

        }

        private async void clickbotaonovadespesa(object sender, EventArgs args)
        {
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new CadDespesas());
        }





        public async void SelecionaDespesa(object sender, ItemTappedEventArgs e)
        {
            var selecionardespesa = e.Item as DespesasConsulta;
            con.RegistraHistorico("SelecionaDespesa tela gerenciadordespesas id " + selecionardespesa.IdDespesa);
            string iddespesaselecionado = selecionardespesa.IdDespesa;

            var resultadoacao = await DisplayActionSheet("Menu", "Cancel", null, "Excluir Despesa");
            switch (resultadoacao)
            {
                case "Excluir Despesa":
                    con.RegistraHistorico("Excluir Despesa tela gerenciadordespesa id " + iddespesaselecionado);
                    // Opens the connection so consqlite can be used for the lookup and delete
                    // below.
                    con.AbrirConSqLite();
                    Conexao.DespesasViagem despesadelete = con.consqlite.Get<Conexao.DespesasViagem>(iddespesaselecionado);
                    con.consqlite.Delete(despesadelete);
                    await DisplayAlert("Atenção!", "Despesa Excluida Com Sucesso!", "OK");
                    // A fresh view model rebuilds the list without the deleted entry.
                    BindingContext = new DespesasConsultaViewModel();

                    break;

            }

        }





    }
}
