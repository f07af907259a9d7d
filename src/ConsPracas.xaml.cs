/*
 * Page that searches by the entry's uppercased text, binds the results through a new view model,
 * and opens ImportaCargas for a tapped result's IdPraca.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SysaVan.ViewModel;
using SysaVan.Models;


namespace SysaVan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsPracas : ContentPage
	{
		private string idpracaselecionada;

		public ConsPracas ()
		{
			InitializeComponent();
		}
		
		void clickbotaopesquisapraca(object sender, EventArgs args)
		{
			barraresultado.IsVisible = true;
			
			// A new view model replaces the BindingContext on each search, so bindings show only
			// the latest query's results.
			BindingContext = new PracasConsultaViewModel(EditPesquisa.Text.ToUpper()
			);
		}

		public async void Selecionapraca(object sender, ItemTappedEventArgs e)
		{
			var PracaInformacoes = e.Item as
				PracasConsulta;
			idpracaselecionada = PracaInformacoes.IdPraca;

			// The tapped result's id is passed to the next page's constructor.
			await Navigation.PushAsync(new ImportaCargas(idpracaselecionada));

			
		}
	}
	
}
