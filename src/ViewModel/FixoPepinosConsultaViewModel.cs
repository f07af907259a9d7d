/*
 * Loads the records for the code passed to the constructor from a web service and exposes them as
 * ItemsDaLista, with alternating row colors. The constructor starts ConsultaPepinos without
 * awaiting it. The SQLite config read and the creation of the empty collection run before the
 * constructor returns, and rows are added once the HTTP reply arrives. Any failure in the request
 * or in parsing is swallowed, leaving the collection empty.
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
    public class FixoPepinosConsultaViewModel
    {
        private ObservableCollection<FixoPepinosConsulta> itemsdalista; //apelidando o listview
        public ObservableCollection<FixoPepinosConsulta> ItemsDaLista { get => itemsdalista; set => itemsdalista = value; } // pegando os dados do listview
        Conexao con = new Conexao();

        private readonly HttpClient _client = new HttpClient();

        public FixoPepinosConsultaViewModel(string codpracaselecionada)
        {
            // ConsultaPepinos is async void, so the constructor cannot wait for it or receive its
            // exceptions.
            ConsultaPepinos(codpracaselecionada);

        }


        /// <summary>
        /// Holds the last background color handed out. It starts null, so the first row gets
        /// "#E2ECF8", the second "#GhostWhite" and the third "#E2ECF8" again.
        /// </summary>
        string CorAtual;
        string DominioPadrao;

        private async void ConsultaPepinos(string pracacodigo)
        {
            DominioPadrao = "https://nuvem-vendas.example";
            string IdVendedor = "0";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // Every config row is visited and each one overwrites the values, so the last row
            // wins. With no rows, IdVendedor stays "0" and the default domain is used.
            foreach (Conexao.config_sistema reg_sistema in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema"))
            {
                // Domains of five characters or fewer keep the default, and so does a null
                // DominioNuvem.
                if (reg_sistema.DominioNuvem?.Length > 5)
                {
                    DominioPadrao = reg_sistema.DominioNuvem;
                }
                IdVendedor = reg_sistema.id_vendedor.ToString();
            }

            // Code "7" and vendor 12 give DominioPadrao +
            // "/gerajsonfixopepinos.php?id=7&idvend=12". Both values are inserted as they stand,
            // without URL encoding.
            string urlvai = DominioPadrao + "/gerajsonfixopepinos.php?id=" + pracacodigo + "&idvend=" + IdVendedor;
            var content = "";

            // The collection is created before the first await, so it exists as soon as the
            // constructor returns, even if the request later fails.
            ItemsDaLista = new ObservableCollection<FixoPepinosConsulta>();

            try
            {
            content = await _client.GetStringAsync(urlvai);
            // A reply of the literal text null is skipped because deserializing it yields no list
            // to iterate.
            if (content != "null")
            {
                foreach (PepinosJson dados in JsonConvert.DeserializeObject<List<PepinosJson>>(content))
                {
                    if (CorAtual == "#E2ECF8")
                    {
                        CorAtual = "#GhostWhite";
                    }
                    else
                    {
                        CorAtual = "#E2ECF8";
                    }

                    ItemsDaLista.Add(new FixoPepinosConsulta() { IdReceber = dados.IdReceber, IdCliente = dados.IdCliente, Valor = dados.Valor, NomeCliente = dados.NomeCliente, CorFundo = CorAtual });

                }

            }
            }
            catch (Exception)
            {
                // A failed request or an unreadable reply leaves the list empty.
            }
        }

        public class PepinosJson
        {
            public string IdReceber { get; set; }
            public string IdCliente { get; set; }
            public string Valor { get; set; }
            public string NomeCliente { get; set; }

        }


    }
}
