/*
 * Xamarin.Forms page for recording a trip expense. On save, it parses the currency text, checks
 * the amount and the chosen category, and inserts a Conexao.DespesasViagem row through SQLite. It
 * then logs a history entry and replaces itself with MainPage. Every handler shares the one
 * Conexao instance held in con.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using SQLite;


namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadDespesas : ContentPage
    {
        
        Conexao con = new Conexao();
        public CadDespesas()
        {
            InitializeComponent();
            EditValor.Focus();
        }

        
        //# # # # # # # # # # # #  CLICK # # # # # # # # # # # # # # # # #
        async void clickbotaoconsulta(System.Object sender, System.EventArgs args)
        {
            await Navigation.PushAsync(new GerenciadosDespesas());
        }
        
        async void clickbotaovoltar(System.Object sender, System.EventArgs args)
        {
            // This page is removed from the navigation stack before MainPage is pushed, so going
            // back from MainPage does not return here.
            Navigation.RemovePage(this);
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }


        void ClickSalvarDespesa(System.Object sender, System.EventArgs args)
        {
            SalvarDespesa();
        }




        //# # # # # # # # # # # #   METODOS AUXILIARES # # # # # # # # # #
        static int ConverterReaisParaDecimal(string valor)
        {
            // Stripping the prefix and every separator turns "R$ 1.234,56" into "123456", an
            // integer count of cents.
            string valAux = valor.Replace("R$ ", "").Replace(",", "").Replace(".", "");
            decimal vVal =
            decimal.Parse(
                valAux,
                CultureInfo.GetCultureInfo("pt-BR")
            );
            // A decimal beyond int range makes this cast throw OverflowException, which
            // SalvarDespesa catches.
            return (int)vVal;
        }
        //# # # # # # # # # # # #   METODOS AUXILIARES # # # # # # # # # #







        //# # # # # # # # # #   MetodosPrincipais # # # # # # # # # # # # # #
        async void SalvarDespesa()
        {
            Double vValor = 0;
            string vsn = "SIM";
            try
            {
                // Dividing by 100 turns the cent count back into reais, so "R$ 1.234,56" gives
                // 1234.56. Null text or unparsable text throws and falls into the catch.
                vValor = Convert.ToDouble(ConverterReaisParaDecimal(EditValor.Text))/100;

            }
            catch
            {
                vValor = 0;
            }
            if(vValor <= 0)
            {
                vsn = "NAO";
            }

            

            // With "Outros" selected, a null description counts as empty, and fewer than 3
            // characters blocks the save.
            if(RadiButonOutros.IsChecked   == true && (EditDescricaoOutros.Text ?? "").Length < 3)
            {
                vsn = "NAO";
            }


            if( vsn == "SIM" )
            {
                con.AbrirConSqLite();

                // sqlite-net creates the table only if it is missing, so the insert below always
                // has a target.
                con.consqlite.CreateTable<Conexao.DespesasViagem>();
                Conexao.DespesasViagem itenstabela = new Conexao.DespesasViagem();

                // If more than one button reports checked, the later check wins. If none does,
                // descricao keeps its default.
                if (RadiButonAlimentacao.IsChecked == true)
                {
                    itenstabela.descricao = "ALIMENTACAO";
                }
                if (RadiButonCombustivel.IsChecked == true)
                {
                    itenstabela.descricao = "COMBUSTIVEL";
                }
                if (RadiButonHospedagem.IsChecked == true)
                {
                    itenstabela.descricao = "HOSPEDAGEM";
                }
                if (RadiButonOutros.IsChecked == true)
                {
                    itenstabela.descricao = EditDescricaoOutros.Text;
                }

                itenstabela.valor = vValor;
                // DateTime.Today stores only the date, with the time at midnight.
                itenstabela.dataregistro = DateTime.Today;

                con.consqlite.Insert(itenstabela);
                con.RegistraHistorico("btsalvar despesa tela caddespesa");
                Navigation.RemovePage(this);
                con.AtivaTempoOcioso();
                await Navigation.PushAsync(new MainPage());
            }
            else
            {
                await DisplayAlert("Atenção", "Favor Verificar Os Dados", "OK");
            }
        }

        //# # # # # # # # # #   MetodosPrincipais # # # # # # # # # # # # # #

    }
}
