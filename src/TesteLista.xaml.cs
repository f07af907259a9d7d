/*
 * Xamarin.Forms page that downloads a JSON array of client records when it is built and writes
 * each record's ID and name to the console. The page itself shows nothing from the download.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TesteLista : ContentPage
    {
        private const string Url = "https://clientes.example/gerajsonclientes.php";
        readonly Conexao con = new Conexao();

        private readonly HttpClient _client = new HttpClient();

        public TesteLista()
        {
            InitializeComponent();
            // LerJson is async void and is not awaited, so the constructor returns and the page
            // can appear before the download ends.
            LerJson();
        }

        private async void LerJson()
        {
            try
            {
                var content = await _client.GetStringAsync(Url);
                var clientes = JsonConvert.DeserializeObject<List<ClientesJson>>(content);

                // A null deserialization result ends the method without writing anything.
                if (clientes == null)
                    return;

                foreach (var cli in clientes)
                    Console.WriteLine(cli.ID + " - " + cli.Nome);
            }
            catch (Exception ex)
            {
                // HTTP and JSON failures are only logged here and never reach the page or its
                // caller.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Newtonsoft fills these properties from the JSON fields of the same names.
        /// </summary>
        public class ClientesJson
        {
            public string ID { get; set; }

            public string Nome { get; set; }
        }
    }
}
