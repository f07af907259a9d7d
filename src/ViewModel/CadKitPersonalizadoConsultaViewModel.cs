/*
 * Builds the list of items for one kit from the local SQLite store. It reads the kit's item
 * records in Id order, looks up each item's product by its id, and adds one row per matching
 * product with the item id, the product description, the quantity per kit and an alternating
 * background color. The constructor does all of this, so the list is complete when the object
 * exists.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;


namespace SysaVan.ViewModel
{
  public class CadKitPersonalizadoConsultaViewModel
    {
       //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe CadKitPersonalizadoConsulta é o model
        public ObservableCollection<CadKitPersonalizadoConsulta> ItemsDaLista { get; set; }

        Conexao con = new Conexao();

        public CadKitPersonalizadoConsultaViewModel(string idkit)
        {
            ItemsDaLista = new ObservableCollection<CadKitPersonalizadoConsulta>();

            con.AbrirConSqLite();
            // CreateTable runs before each query so the table exists on a new database, and the
            // query then returns no rows instead of failing.
            con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();

            var consulta1 = con.consqlite.Query<Conexao.itens_kit_personalizado>("select * from itens_kit_personalizado where Id_kit_firebird = ? order by Id", idkit).ToList();

            // The color flips before each row is added, so the first row gets "#E2ECF8", the
            // second "#GhostWhite", and so on; it flips once per product row, not once per kit
            // item.
            string CorAtual = "#GhostWhite";

            foreach (var con1 in consulta1)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();

                // Each item is matched to products by id: an item with no matching product adds no
                // row, and an id that matches two products adds two rows for the same item.
                var consulta = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + con1.Id_produto).ToList();

                foreach (var conprod in consulta)
                {
                    if (CorAtual == "#E2ECF8")
                    {
                        CorAtual = "#GhostWhite";
                    }
                    else
                    {
                        CorAtual = "#E2ECF8";
                    }

                    ItemsDaLista.Add(new CadKitPersonalizadoConsulta()
                    {
                        iditem = con1.Id.ToString(),
                        DescricaoProduto = conprod.descricao,
                        Quantidade = con1.quant_por_kit.ToString(),
                        CorFundo = CorAtual
                    });
                }
            }
        }
    }
}
