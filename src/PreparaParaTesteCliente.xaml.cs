/*
 * Resets the local database to the state of a fresh install. The confirm handler deletes the rows
 * of each table not named config_sistema and not matching sqlite_%, then reopens the trip in each
 * config row or inserts a default row. Finally it replaces this page with a new MainPage, while
 * the back button just pops the page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreparaParaTesteCliente : ContentPage
    {
        Conexao con = new Conexao();

        public PreparaParaTesteCliente()
        {
            InitializeComponent();
        }

        async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Empties every local table but config_sistema, so the device starts as a fresh install.
        /// The config row is kept with the trip reopened; with no row, the default one is inserted.
        /// </summary>
        async void clickbotaoconfirmar(object sender, EventArgs args)
        {
            con.AbrirConSqLite();
            // The table list is read from sqlite_master at run time, so every existing table
            // outside the filter is emptied, even one that no class maps. Internal sqlite_ tables
            // are skipped, so sqlite_sequence keeps its counters and new AutoIncrement Ids
            // continue after the old highest ones.
            var tabelas = con.consqlite.QueryScalars<string>("select name from sqlite_master where type = 'table' and name <> 'config_sistema' and name not like 'sqlite_%'").ToList();
            foreach (var tabela in tabelas)
            {
                // The rows are deleted but the tables and their columns stay; the double quotes
                // make SQLite read the name as an identifier.
                con.consqlite.Execute("delete from \"" + tabela + "\"");
            }

            string temregistro = "NAO";
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // temregistro records whether any row existed. Each row found has its trip flag and
            // order counter reset and keeps all its other settings.
            foreach (var settings in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
            {
                temregistro = "SIM";
                var up = con.consqlite.Get<Conexao.config_sistema>(settings.Id);
                up.ViagemFinalizada = "NAO";
                up.NumeroDeNovosPedidosSemFechar = 0;
                con.consqlite.Update(up);
            }
            if (temregistro == "NAO")
            {
                // Same defaults as MainPage's registradadosparaalexandre; seller and domain are set in CadConfig.
                con.consqlite.Insert(new Conexao.config_sistema()
                {
                    DominioNuvem = "",
                    ViagemFinalizada = "NAO",
                    TempoVerificarSincronizacao = -1,
                    OrdemListaPedidosCobranca = "NOME",
                    TipoReciboImpressora = "80",
                    TipoImprimir = "COMPARTILHAR",
                    UtilizarKitPersonalizadoOuVazio = "SIM",
                    TamanhoLayout = "tablet",
                    DescontarDespesaTotalResumo = "NAO",
                    SincronizaAutomatico = "SIM",
                });
            }

            await DisplayAlert("Sucesso!", "Nova Instalação Preparada!", "OK");
            // The page is removed before the push so back navigation from MainPage does not return
            // here; AtivaTempoOcioso then restores idle timing.
            Navigation.RemovePage(this);
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }
    }
}
