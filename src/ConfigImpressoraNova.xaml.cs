/*
 * Lets the user choose a Bluetooth printer and stores its name in the local SQLite config_sistema
 * table. The constructor fills the picker through the platform IPrintService and shows the stored
 * name. Picking a device sets selectedDevice, which the save handler writes back. Both the
 * constructor and the save handler open the connection and create the table before querying, so a
 * fresh database still works.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVan.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using SQLite;
using Xamarin.Essentials;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigImpressoraNova : ContentPage
    {
        /// <summary>
        /// Stays null until the picker raises a selection, so saving before choosing writes null.
        /// </summary>
        public string selectedDevice;

        Conexao con = new Conexao();

        public ConfigImpressoraNova()
        {

            InitializeComponent();

            GetDeviceList();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();

            var configuracoessistemas = (from pro in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema") select pro).ToList();

            foreach  (var configuracao in configuracoessistemas)
            {
                try
                {
                    // A null name throws, and the catch shows "Vazio". A one-character name leaves
                    // the label unchanged. With several rows, the last qualifying row sets the
                    // label.
                    if (configuracao.NomeImpressoraSelecionada.Length > 1)
                    {
                        LabelImpressoraSelecionada.Text = configuracao.NomeImpressoraSelecionada;
                    }
                }
                catch
                {
                    LabelImpressoraSelecionada.Text = "Vazio";
                }
            }

        
        }

        void GetDeviceList()
        {

            var list = DependencyService.Get<IPrintService>().GetDeviceList();

            // A null list leaves the picker empty with no alert. Only an empty list warns the
            // user.
            if (list == null)
                return;
            if (list.Count == 0)
            {

                App.Current.MainPage.DisplayAlert("Alert", "No Bluetooth Device found", "Ok");

            }
            else
            {
                MyDevicePicker.ItemsSource = new List<string>(list);
            }
        }

        void MyDevicePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedDevice = (sender as Picker).SelectedItem as string;
        }

        async void clickbtsalvar(object sender, EventArgs args)
        {


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();

            var configuracoessistemas = (from pro in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema") select pro).ToList();
             
            foreach (var confi in configuracoessistemas)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.config_sistema>();
                // Reloads the row by its Id so the Update below targets the stored record.
                var config = con.consqlite.Get<Conexao.config_sistema>(confi.Id);

                config.NomeImpressoraSelecionada = selectedDevice;
                con.consqlite.Update(config);

                await DisplayAlert("Sucesso", "Nova Impressora Selecionada!", "OK");

                await Navigation.PopAsync();
            }

            }

        async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

    }
}
