/*
 * Builds the confirmation summary for one order. It first reads the layout setting to choose full
 * or one-letter column titles. Then, for each item of the order sorted by description, it looks up
 * the product and the size grid entry by id. It adds a row only when the checked quantity is above
 * zero, showing the unit price and the line total as currency. Because of the nested lookups, one
 * item gives one row for each product and grid entry that match.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;


namespace SysaVan.ViewModel
{
    public class ConfirmcaoPedidoResumoViewModel
    {
        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe ConfirmcaoPedidoResumo é o model.
        public ObservableCollection<ConfirmcaoPedidoResumo> ItemsDaLista { get; set; }

        Conexao con = new Conexao();

        /// <summary>
        /// totalitem holds only the line total of the current row; each row is formatted from it
        /// right after it is set.
        /// </summary>
        private double totalitem;
        private string layouttela;
        private string tamanhotela;

        public ConfirmcaoPedidoResumoViewModel(string idpedido)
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

            // A null layouttela is not "celular", so tablet is the default when no config row
            // exists.
            if (layouttela == "celular")
            {
                tamanhotela = "celular";
            }
            else
            {
                tamanhotela = "tablet";
            }

            ItemsDaLista = new ObservableCollection<ConfirmcaoPedidoResumo>();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            var consulta = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido as i where i.idpedido = ? order by i.descricaoproduto", idpedido).ToList();

            string TituloQuant;
            string TituloVunit;
            string TituloTotal;

            // Tablets get full labels such as "Quant:", while phones get single letters to save
            // width.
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

            foreach (var conitem in consulta)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                // An item with no matching product or grid entry adds no row.
                var consulta1 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + conitem.idproduto).ToList();

                foreach (var con1 in consulta1)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();

                    var consulta2 = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + conitem.idgrade).ToList();

                    foreach (var con2 in consulta2)
                    {
                        // Items whose checked quantity is zero or less are skipped. For example, 3
                        // checked at 2.50 gives a total of 7.50, and "C" formats it with the
                        // current culture's currency symbol.
                        if (conitem.quantconferida > 0)
                        {
                            totalitem = conitem.quantconferida * conitem.valorunit;

                            ItemsDaLista.Add(new ConfirmcaoPedidoResumo()
                            {
                                nome = con1.descricao + " " + con2.tamanhoprod,
                                quantidade = conitem.quantconferida.ToString(),
                                VUnit = conitem.valorunit.ToString("C"),
                                Total = totalitem.ToString("C"),
                                TituloQuant = TituloQuant,
                                TituloVunit = TituloVunit,
                                TituloTotal = TituloTotal
                            });
                        }


                    }
                }
            }


        }
    }
}
