/*
 * Shows the kits that the web service offers for the configured seller but that are not yet stored
 * in the local kit_personalizados table. The constructor starts ConsultaKitsNovos without awaiting
 * it, and the config read and the empty collection are done before it returns. Each remote kit is
 * checked against SQLite by IdKit, and only the missing ones are added, with alternating colors. A
 * failed request ends the method with the list left empty.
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
    public class KitsPersonalNovosNuvemViewModel
    {
        private ObservableCollection<KitsPersonalNovosNuvem> itemsdalista; //apelidando o listview
        public ObservableCollection<KitsPersonalNovosNuvem> ItemsDaLista { get => itemsdalista; set => itemsdalista = value; } // pegando os dados do listview
        Conexao con = new Conexao();

        private readonly HttpClient _client = new HttpClient();

        public KitsPersonalNovosNuvemViewModel()
        {
            // ConsultaKitsNovos is async void, so the constructor cannot await it or catch its
            // errors.
            ConsultaKitsNovos();

        }

        string CorAtual;
        string DominioPadrao;
        string IdVendedor;

        private async void ConsultaKitsNovos()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // No default domain is set here, so DominioNuvem is used as stored. With no config
            // row, DominioPadrao and IdVendedor both stay null, and the string concatenation below
            // treats them as empty.
            foreach (Conexao.config_sistema reg_sistema in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema"))
            {
                IdVendedor = reg_sistema.id_vendedor.ToString();
                DominioPadrao = reg_sistema.DominioNuvem;
            }

            ItemsDaLista = new ObservableCollection<KitsPersonalNovosNuvem>();

            string urlvai = DominioPadrao + "/gerajsonkitpersonanovo.php?id=" + IdVendedor;
            string content;
            try
            {
                content = await _client.GetStringAsync(urlvai);
            }
            catch (Exception)
            {
                // Any exception from the request ends the method here, not only network errors.
                // Deserialization below runs outside this try.
                return;
            }
            if (content != "null")
            {
                foreach (KitPersonalizadoJsonNovo dados in JsonConvert.DeserializeObject<List<KitPersonalizadoJsonNovo>>(content))
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.kit_personalizados>();
                    // A kit already saved locally under that Id_kit_firebird is skipped. Count < 1
                    // means there is no match, so only kits not yet stored are listed.
                    if (con.consqlite.Query<Conexao.kit_personalizados>("select Id_kit_firebird from kit_personalizados where Id_kit_firebird = ?", dados.IdKit).Count < 1)
                    {
                        // Only listed kits advance the color. CorAtual starts null, so the first
                        // new kit gets "#E2ECF8".
                        if (CorAtual == "#E2ECF8")
                        {
                            CorAtual = "#GhostWhite";
                        }
                        else
                        {
                            CorAtual = "#E2ECF8";
                        }
                        ItemsDaLista.Add(new KitsPersonalNovosNuvem() { IdKit = dados.IdKit.ToString(), IdentificacaoKit = dados.IdentificacaoKit, CorFundo = CorAtual });
                    }
                }
            }
        }

        /// <summary>
        /// Describes each element of the JSON array returned by gerajsonkitpersonanovo.php, with
        /// every field read as a string.
        /// </summary>
        public class KitPersonalizadoJsonNovo
        {
            public string IdKit { get; set; }
            public string IdCliente { get; set; }
            public string VincularCliente { get; set; }
            public string IdentificacaoKit { get; set; }
            public string IdCarga { get; set; }
            public string UtilizacaoUnica { get; set; }
            public string QuantKitNaCarga { get; set; }
        }
    }
}
