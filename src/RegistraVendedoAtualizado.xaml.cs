/*
 * Reads the seller id and cloud domain from the local SQLite config table, sends that id to a
 * server endpoint, and on an "OK" reply sets VendedorAtualizado to "SIM" on every config row
 * before closing the page. The constructor fills the two fields first, then starts the request
 * that builds its link from them. A failed request or a reply other than "OK" shows an alert and
 * closes the page.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistraVendedoAtualizado : ContentPage
    {
        /// <summary>
        /// Cloud base URL: the built-in default unless a longer stored domain replaces it.
        /// </summary>
        private string DominioPadrao;

        private string idvendedorconfig;

        /// <summary>
        /// One element of the JSON array the endpoint returns, e.g. [{"Status":"OK"}].
        /// </summary>
        public class RespostaOperacao
        {
            public string Status { get; set; }
        }


        private Conexao con = new Conexao();
        readonly HttpClient _client = new HttpClient();

        public RegistraVendedoAtualizado()
        {
            InitializeComponent();

            try
            {
                // Defaults are set before the table is read, so an empty table still gives a
                // usable link.
                idvendedorconfig = "0";
                DominioPadrao = "https://cloud.example";

                con.AbrirConSqLite();
                // Creating the table first keeps the query from failing when it does not exist
                // yet.
                con.consqlite.CreateTable<Conexao.config_sistema>();
                var existeclienteconf = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
                foreach (var item in existeclienteconf.ToList())
                {
                   
                    // Only a stored domain longer than five characters replaces the default. A
                    // null DominioNuvem keeps the default.
                    if (item.DominioNuvem?.Length > 5)
                    {
                        DominioPadrao = item.DominioNuvem;                   
                    }

                    // With several config rows, the id from the last row is the one sent.
                    idvendedorconfig = item.id_vendedor.ToString();                   
                    
                }

                // Not awaited, so the constructor returns while the request runs. It is skipped if
                // anything above throws.
                RegistraAppAtualizado();

            }
            catch
            {
            }
        }

        private async void RegistraAppAtualizado()
        {
            // For example, id "7" gives DominioPadrao +
            // "/registravendedoratualizado.php?idvendedor=7".
            string link = DominioPadrao+ "/registravendedoratualizado.php?idvendedor=" + idvendedorconfig;

            string content;
            List<RespostaOperacao> teste = null;
            try
            {
                content = await _client.GetStringAsync(link);
                teste = JsonConvert.DeserializeObject<List<RespostaOperacao>>(content);
            }
            catch
            {
                // The "null" marker sends control to the failure branch below.
                content = "null";
            }

            if (content != "null" && teste != null)
            {


                // Each element is handled on its own: "OK" writes the flag and closes the page,
                // and any other status alerts and closes it.
                foreach (var item in teste)
                {
                    
                    if (item.Status == "OK")
                    {

                        using (SQLiteConnection conn5 = new SQLiteConnection(con.bancosqlite, true))
                        {
                            conn5.CreateTable<Conexao.config_sistema>();
                            var conexaoat = conn5.Query<Conexao.config_sistema>("select * from config_sistema");

                            foreach (var itemat in conexaoat.ToList())
                            {
                                using (SQLiteConnection conn4 = new SQLiteConnection(con.bancosqlite, true))
                                {
                                    conn4.CreateTable<Conexao.config_sistema>();
                                    
                                    // Reloads each row by primary key, then sets the flag and
                                    // writes the row back.
                                    var conf2 = conn4.Get<Conexao.config_sistema>(itemat.Id);

                                    conf2.VendedorAtualizado = "SIM";

                                    conn4.Update(conf2);
                                }
                                   
                            }

                        }
                        
                        // The page closes only after every row is written.
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await DisplayAlert("Atenção", "Falha Ao Registrar, Por Favor Verifique Sua Internet", "OK");

                        await Navigation.PopAsync();
                    }
                }

            }

            else
            {
                await DisplayAlert("Atenção", "Falha Ao Registrar, Por Favor Verifique Sua Internet", "OK");

                await Navigation.PopAsync();
            }
        }

    }
}
