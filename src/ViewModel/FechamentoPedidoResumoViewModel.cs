/*
 * Builds the closing summary of one order in one of three modes chosen by tipo. "T" shows every
 * item with sold, delivered and returned quantities, "V" shows only items with a sale, and "D"
 * shows only items with a return. It reads the layout setting for label lengths, loads the order's
 * items joined with products in product-description order, and computes each line total. Then it
 * looks up the product and the size grid separately to build the row name from barcode,
 * description and size. For any tipo other than "T", "V" or "D", no row is added.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;


namespace SysaVan.ViewModel
{
    public class FechamentoPedidoResumoViewModel
    {
        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe FechamentoPedidoResumo é o model.
        public ObservableCollection<FechamentoPedidoResumo> ItemsDaLista { get; set; }

        Conexao con = new Conexao();

        /// <summary>
        /// TotalItem is set per item before its rows are built and is read only inside that item's
        /// loop.
        /// </summary>
        private double TotalItem;
        private string layouttela;
        private string tamanhotela;


        public FechamentoPedidoResumoViewModel(string idpedido, string tipo)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();

            // When config_sistema has several rows, the last row read decides; when it has none,
            // layouttela stays null.
            foreach (var conconf in con.consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema"))
            {
                if (conconf.TamanhoLayout == "tablet")
                {
                    layouttela = "tablet";
                }
                else
                {
                    layouttela = "celular";
                }
            }

            // A null layouttela is not "celular", so tablet is the default.
            if (layouttela == "celular")
            {
                tamanhotela = "celular";
            }
            else
            {
                tamanhotela = "tablet";
            }

            ItemsDaLista = new ObservableCollection<FechamentoPedidoResumo>();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            // The inner join sorts items by product description and drops items whose product is
            // missing. Rows are read as itenspedido, so only the item columns are filled.
            var consulta = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido as i inner join produto as p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", idpedido).ToList();

            string TituloQuant;
            string TituloVunit;
            string TituloTotal;

            if (tamanhotela == "tablet")
            {
                TituloQuant = "Quant:";
                TituloVunit = "V.Unit:";
                TituloTotal = "Total:";
            }
            else
            {

                TituloQuant = "Q";
                TituloVunit = "V";
                TituloTotal = "T";
            }

            // "T" and "V" multiply by the sold quantity and "D" by the returned quantity. For
            // example, 4 sold and 1 returned at 10.00 give 40.00 for T and V and 10.00 for D.
            foreach (var conitem in consulta)
            {
                if (tipo == "T")
                {
                    TotalItem = conitem.valorunit * conitem.quantvendida;
                }

                if (tipo == "V")
                {
                    TotalItem = conitem.valorunit * conitem.quantvendida;
                }

                if (tipo == "D")
                {
                    TotalItem = conitem.valorunit * conitem.quantdevolvida;
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                var consulta1 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + conitem.idproduto).ToList();

                foreach (var con1 in consulta1)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();

                    // The grid entry is matched by idgrade; an item with no grid entry adds no
                    // row, and several matches add several rows.
                    var consulta2 = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + conitem.idgrade).ToList();

                    foreach (var con2 in consulta2)
                    {
                        // In "T" mode the quantity labels are the fixed letters V, D and E
                        // whatever the layout, and all three quantities are shown.
                        if (tipo == "T")
                        {
                            ItemsDaLista.Add(new FechamentoPedidoResumo()
                            {
                                nome = con2.codbarras + " " + con1.descricao + " " + con2.tamanhoprod,
                                quantidade = conitem.quantvendida.ToString(),
                                quantidadeEntregue = conitem.quantconferida.ToString(),
                                quantidadeDevolvida = conitem.quantdevolvida.ToString(),
                                VUnit = conitem.valorunit.ToString("C"),
                                Total = TotalItem.ToString("C"),
                                TituloQuant = "V",
                                TituloQuantDevolvida = "D",
                                TituloQuantEntregue = "E",
                                TituloVunit = TituloVunit,
                                TituloTotal = TituloTotal,
                                dadostodosvisiveis = "true"
                            });
                        }

                        // "V" rows appear only when something was sold; the delivered and returned
                        // fields are "0" with empty titles.
                        if ((tipo == "V") && (conitem.quantvendida > 0))
                        {
                            ItemsDaLista.Add(new FechamentoPedidoResumo()
                            {
                                nome = con2.codbarras + " " + con1.descricao + " " + con2.tamanhoprod,
                                quantidade = conitem.quantvendida.ToString(),
                                quantidadeEntregue = "0",
                                quantidadeDevolvida = "0",
                                VUnit = conitem.valorunit.ToString("C"),
                                Total = TotalItem.ToString("C"),
                                TituloQuant = TituloQuant,
                                TituloQuantDevolvida = "",
                                TituloQuantEntregue = "",
                                TituloVunit = TituloVunit,
                                TituloTotal = TituloTotal,
                                dadostodosvisiveis = "false"
                            });
                        }

                        // "D" rows appear only when something was returned, and quantidade holds
                        // the returned quantity instead of the sold one.
                        if ((tipo == "D") && (conitem.quantdevolvida > 0))
                        {
                            ItemsDaLista.Add(new FechamentoPedidoResumo()
                            {
                                nome = con2.codbarras + " " + con1.descricao + " " + con2.tamanhoprod,
                                quantidade = conitem.quantdevolvida.ToString(),
                                quantidadeEntregue = "0",
                                quantidadeDevolvida = "0",
                                VUnit = conitem.valorunit.ToString("C"),
                                Total = TotalItem.ToString("C"),
                                TituloQuant = TituloQuant,
                                TituloQuantDevolvida = "",
                                TituloQuantEntregue = "",
                                TituloVunit = TituloVunit,
                                TituloTotal = TituloTotal,
                                dadostodosvisiveis = "false"
                            });
                        }
                    }
                }
            }


        }
    }
}
