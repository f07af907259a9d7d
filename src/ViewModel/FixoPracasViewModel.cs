/*
 * Fetches the entries for the configured seller from a web service and exposes them as
 * ItemsDaLista, with alternating row colors. ConsultaPraca is started from the constructor without
 * being awaited. The SQLite config read and the empty collection are done synchronously, and rows
 * appear after the reply arrives. Only a failed HTTP request is caught, and it ends the method
 * with the list left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using System.Net.Http;
using Newtonsoft.Json;


namespace SysaVan.ViewModel
{
    public class FixoPracasViewModel
    {
        private ObservableCollection<FixoPracas> itemsdalista; //apelidando o listview
        public ObservableCollection<FixoPracas> ItemsDaLista { get => itemsdalista; set => itemsdalista = value; } // pegando os dados do listview
        Conexao con = new Conexao();

        private readonly HttpClient _client = new HttpClient();

        public FixoPracasViewModel()
        {
            // ConsultaPraca is async void, so the constructor neither waits for it nor receives
            // its exceptions.
            ConsultaPraca();

        }

        string CorAtual;
        string DominioPadrao;
        string IdVendedor;

        private async void ConsultaPraca()
        {
            IdVendedor = "0";
            DominioPadrao = "https://nuvem-vendas.example";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // The last config row wins for both values. A DominioNuvem that is null or five
            // characters or shorter keeps the default domain.
            foreach (Conexao.config_sistema reg_sistema in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema"))
            {
                IdVendedor = reg_sistema.id_vendedor.ToString();
                if (reg_sistema.DominioNuvem?.Length > 5)
                {
                    DominioPadrao = reg_sistema.DominioNuvem;
                }
            }

            // Only the seller id goes into the query, so seller 12 gives
            // "/gerajsonfixopracas.php?id=12".
            string urlvai = DominioPadrao + "/gerajsonfixopracas.php?id=" + IdVendedor;
            var content = "";

            ItemsDaLista = new ObservableCollection<FixoPracas>();

            try
            {
                content = await _client.GetStringAsync(urlvai);
            }
            catch (HttpRequestException)
            {
                // The method returns here with ItemsDaLista already created and still empty.
                return;
            }
            // The literal reply null is skipped, since deserializing it gives no list for the
            // foreach to iterate.
            if (content != "null")
            {
                foreach (PracasJson dados in JsonConvert.DeserializeObject<List<PracasJson>>(content))
                {

                    // CorAtual starts null, so the rows alternate "#E2ECF8", "#GhostWhite",
                    // "#E2ECF8" and so on.
                    if (CorAtual == "#E2ECF8")
                    {
                        CorAtual = "#GhostWhite";
                    }
                    else
                    {
                        CorAtual = "#E2ECF8";
                    }
                    
                    ItemsDaLista.Add(new FixoPracas() { IdPraca = dados.IdPraca.ToString(), NomePraca = dados.NomePraca, CorFundo = CorAtual });


                }
            }
        }

        public class PracasJson
        {
            public string IdPraca { get; set; }
            public string NomePraca { get; set; }

        }


    }
}
