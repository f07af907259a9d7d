/*
 * Fetches the fixed orders for a selected praca code from a web endpoint and fills the list with
 * them. The endpoint host starts as a built-in domain and is replaced by config_sistema's
 * DominioNuvem when that value is longer than 5 characters. The response is deserialized as a JSON
 * array of PedidosJson, and each entry becomes one row with an alternating background color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;

namespace SysaVan.ViewModel
{
    public class FixoPedidosConsultaViewModel
    {
        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe FixoPedidosConsulta é o model.
        private ObservableCollection<FixoPedidosConsulta> itemsdalista;
        public ObservableCollection<FixoPedidosConsulta> ItemsDaLista
        {
            get { return itemsdalista; }
            set { itemsdalista = value; }
        }

        Conexao con = new Conexao();

        private readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// CorAtual starts as null, so the first row gets "#E2ECF8".
        /// </summary>
        private string CorAtual;
        private string DominioPadrao;

        /// <summary>
        /// PedidosJson matches the JSON fields by property name and keeps every value as a string.
        /// </summary>
        public class PedidosJson
        {
            public string IdPedido { get; set; }
            public string IdCarga { get; set; }
            public string IdPraca { get; set; }
            public string NomePraca { get; set; }
            public string IdCliente { get; set; }
            public string NomeCliente { get; set; }
            public string DataRetorno { get; set; }
            public string Idvendedor { get; set; }
            public string NomeVendedor { get; set; }
            public string CorFundo { get; set; }
        }

        public FixoPedidosConsultaViewModel(string codpracaselecionada)
        {
            // The async void method runs until its first await, so the constructor returns with
            // ItemsDaLista already set to an empty collection. Rows are added later to that same
            // collection, and an ObservableCollection reports each addition to bound views.
            ConsultaPedidos(codpracaselecionada);
        }

        private async void ConsultaPedidos(string pracacodigo)
        {

            DominioPadrao = "https://pedidos-nuvem.example";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            foreach (var conconf in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema"))
            {
                // The ?. operator skips a null DominioNuvem, and when several rows qualify the
                // last one wins.
                if (conconf.DominioNuvem?.Length > 5)
                {
                    DominioPadrao = conconf.DominioNuvem;
                }
            }


            ItemsDaLista = new ObservableCollection<FixoPedidosConsulta>();

            // For example, praca code "12" gives DominioPadrao followed by
            // "/gerajsonfixopedidos.php?id=12".
            string firebaseURL = DominioPadrao + "/gerajsonfixopedidos.php" + "?id=" + pracacodigo;

            try
            {
            var dadosfirebase = await _client.GetStringAsync(firebaseURL);

            // A body that is exactly "null" means no orders; any other body is parsed as a JSON
            // array.
            if (dadosfirebase != "null")
            {
                List<PedidosJson> lstconpedidosjson = JsonConvert.DeserializeObject<List<PedidosJson>>(dadosfirebase);

                foreach (var conpedidosjson in lstconpedidosjson)
                {
                    if (CorAtual == "#E2ECF8")
                    {
                        CorAtual = "#GhostWhite";
                    }
                    else
                    {
                        CorAtual = "#E2ECF8";
                    }


                    ItemsDaLista.Add(new FixoPedidosConsulta()
                    {
                        IdPedido = conpedidosjson.IdPedido.ToString(),
                        IdCarga = conpedidosjson.IdCarga,
                        IdPraca = conpedidosjson.IdPraca,
                        NomePraca = conpedidosjson.NomePraca,
                        IdCliente = conpedidosjson.IdCliente,
                        NomeCliente = conpedidosjson.NomeCliente,
                        DataRetorno = conpedidosjson.DataRetorno,
                        Idvendedor = conpedidosjson.Idvendedor,
                        NomeVendedor = conpedidosjson.NomeVendedor,
                        CorFundo = CorAtual
                    });
                }
            }
            }
            catch (Exception)
            {
                // A network or parse failure leaves the list empty.
            }

        }

    }
}
