/*
 * Builds the product search list: every produto whose descricao contains the search text, in
 * descricao order, each paired with a barcode taken from its gradeproduto rows and an alternating
 * row colour. All the work happens in the constructor, which fills ItemsDaLista; Dispose empties
 * that same collection.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms; 
using SysaVan.Models;

namespace SysaVan.ViewModel
{
    public class ProdutosConsultaViewModel : IDisposable
    {
        private ObservableCollection<ProdutosConsulta> itemsdalista;
        public ObservableCollection<ProdutosConsulta> ItemsDaLista
        {
            get
            {
                return itemsdalista;
            }
            set
            {
                itemsdalista = value;
            }
        }
        public void Dispose()
        {
            ItemsDaLista.Clear();
            itemsdalista.Clear();
        }
        Conexao con = new Conexao();

        /// <summary>
        /// An empty textopesquisa gives the pattern "%%", which lists every product with a non-null
        /// descricao. For each product a second connection reads its grades; the last grade row
        /// returned supplies codbarras, and a product with no grade keeps "0". Colours start at
        /// "#E2ECF8" for the first row and then alternate with "#GhostWhite".
        /// </summary>
        public ProdutosConsultaViewModel(string textopesquisa)
        {
            ItemsDaLista = new ObservableCollection<ProdutosConsulta>();

            using (SQLiteConnection conexaoBanco = new SQLiteConnection(con.bancosqlite))
            {
                conexaoBanco.CreateTable<Conexao.produto>();
                List<Conexao.produto> QueryProdutos = conexaoBanco.Query<Conexao.produto>("select * from produto where descricao like ? order by descricao", "%" + textopesquisa + "%").ToList();
                string corfundo = "#GhostWhite";
                foreach (Conexao.produto pro in QueryProdutos)
                {
                    string cb = "0";
                    // The local con hides the Conexao field, so this.con is needed to reach the
                    // database path.
                    using (SQLiteConnection con = new SQLiteConnection(this.con.bancosqlite))
                    {
                        con.CreateTable<Conexao.gradeproduto>();
                        List<Conexao.gradeproduto> querygrade = con.Query<Conexao.gradeproduto>("select * from gradeproduto where idprodutofirebird = " + pro.idprodutofirebird).ToList();
                        foreach (Conexao.gradeproduto g in querygrade)
                        {
                            cb = g.codbarras.ToString();
                        }

                        if (corfundo == "#E2ECF8")
                        {
                            corfundo = "#GhostWhite";
                        }
                        else
                        {
                            corfundo = "#E2ECF8";
                        }
                        ItemsDaLista.Add(new ProdutosConsulta { idprodutos = pro.idprodutofirebird.ToString(), DadosProduto = pro.descricao, codbarras = cb.ToString(), CorFundo = corfundo });

                        con.Dispose();
                    }
                }
                conexaoBanco.Dispose();
            }
        }
    }
}
