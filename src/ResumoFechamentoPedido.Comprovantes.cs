/*
 * Builds plain-text closing receipts for the selected order from the local SQLite database, and
 * switches the page between its all, sold and returned item views. The two receipt builders
 * overwrite the shared field textodocomprovantefechamento. They list one line per item and pad
 * each product label with completacomespaco, which hands its result back through the shared field
 * espacovazio. The three view handlers highlight one button and stack pair, clear the other two,
 * show barraresultado and replace BindingContext with a new view model built from
 * idpedidoselecionado and a one-letter mode.
 */
using System;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    public partial class ResumoFechamentoPedido : ContentPage
    {
        /// <summary>
        /// Builds the sold-items receipt: a header, one line for each item with a positive sold
        /// quantity, then totals read from the page labels. For each order item it opens its own
        /// connections to look up the product description and grade data before deciding whether to
        /// print the item.
        /// </summary>
        private void comprovantevendidos80linhas()
        {
            // Plain assignment, so any receipt built earlier, sold or returned, is discarded here.
            textodocomprovantefechamento = "CONFERENCIA VENDIDOS" + Environment.NewLine +
              "Pedido: " + idpedidoselecionado + Environment.NewLine +
              "----------------Items Vendidos------------------" + Environment.NewLine +
              "Produto                         / Quant / V.Unit" + Environment.NewLine +
              "------------------------------------------------";

            string textosobra;
            using (SQLiteConnection conn = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                conn.CreateTable<Conexao.itenspedido>();
                // The inner join drops items whose idproduto matches no produto row, and results
                // are ordered by product description. The order id is bound through the ?
                // parameter.
                var itempedselecionado = conn.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", idpedidoselecionado);
                foreach (Conexao.itenspedido item in itempedselecionado.ToList())
                {
                    // Default label used when no product row is found for the item.
                    textosobra = " ";
                    using (SQLiteConnection connprod = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        connprod.CreateTable<Conexao.produto>();
                        var produtoresultado = connprod.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + item.idproduto);
                        foreach (Conexao.produto produto in produtoresultado.ToList())
                        {
                            // If several product rows match, the last one read sets the label.
                            textosobra = produto.descricao;
                            using (SQLiteConnection connte = new SQLiteConnection(classeconexao.bancosqlite, true))
                            {
                                connte.CreateTable<Conexao.gradeproduto>();
                                var temporesultado = connte.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + item.idgrade.ToString());
                                foreach (Conexao.gradeproduto temporesult in temporesultado.ToList())
                                {
                                    // Each matching grade row wraps the current label, so barcode
                                    // 789, description CAMISA and size M give "789 - CAMISA M". A
                                    // second grade row would wrap that result again.
                                    textosobra = temporesult.codbarras + " - " + textosobra + " " + temporesult.tamanhoprod;
                                }
                            }
                        }
                    }
                    // Items with zero or negative sold quantity are left out, but their product
                    // and grade lookups have already run.
                    if (item.quantvendida > 0)
                    {
                        int codsomar = textosobra.Length;
                        // The label column is fixed at 32 characters. A 20-character label calls
                        // completacomespaco(12), which appends 12 dashes to reach 32. A label of
                        // 32 or more characters is cut to its first 32.
                        if (codsomar < 32)
                        {
                            completacomespaco(32 - codsomar);
                            textosobra = textosobra + espacovazio;
                        }
                        else
                        {
                            textosobra = textosobra.Substring(0, 32);
                        }
                        // Each item line reads "label / quantity / unit price", with the price
                        // formatted as currency under the current culture.
                        textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                          textosobra + " / " + item.quantvendida.ToString() + " / " + item.valorunit.ToString("C");
                    }
                }
            }
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
            "------------------------------------------------";
            // The totals are copied from the text already shown in the page labels and are not
            // recomputed from the items listed above.
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
            "Total Venda : " + labeltotalvenda.Text + Environment.NewLine + "Total Comissao : " + labelcomissao.Text + Environment.NewLine + "Total Liquido : " + labeltotalliquido.Text + Environment.NewLine;
        }

        /// <summary>
        /// Builds the returned-items receipt. It follows the same lookup and padding steps as the
        /// sold version but selects items by returned quantity and ends after the closing rule,
        /// with no totals block.
        /// </summary>
        private void comprovantedevolvidos80linhas()
        {
            // Overwrites the shared receipt text, replacing any sold receipt built before.
            textodocomprovantefechamento = "CONFERENCIA DEVOLVIDOS" + Environment.NewLine +
              "Pedido: " + idpedidoselecionado + Environment.NewLine +
              "---------------Items Devolvidos-----------------" + Environment.NewLine +
              "Produto                         / Quant / V.Unit" + Environment.NewLine +
              "------------------------------------------------";

            string textosobra;
            using (SQLiteConnection conn = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                conn.CreateTable<Conexao.itenspedido>();
                var itempedselecionado = conn.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", idpedidoselecionado);
                foreach (Conexao.itenspedido item in itempedselecionado.ToList())
                {
                    // Default label kept when no product row matches the item.
                    textosobra = " ";
                    using (SQLiteConnection connprod = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        connprod.CreateTable<Conexao.produto>();
                        var produtoresultado = connprod.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + item.idproduto);
                        foreach (Conexao.produto produto in produtoresultado.ToList())
                        {
                            textosobra = produto.descricao;
                            using (SQLiteConnection connte = new SQLiteConnection(classeconexao.bancosqlite, true))
                            {
                                connte.CreateTable<Conexao.gradeproduto>();
                                var temporesultado = connte.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + item.idgrade.ToString());
                                foreach (Conexao.gradeproduto temporesult in temporesultado.ToList())
                                {
                                    // Same wrapping as the sold receipt: barcode first, then the
                                    // description, then the size.
                                    textosobra = temporesult.codbarras + " - " + textosobra + " " + temporesult.tamanhoprod;
                                }
                            }
                        }
                    }
                    // Only items with a positive returned quantity are printed, and the returned
                    // quantity is the one shown.
                    if (item.quantdevolvida > 0)
                    {
                        int codsomar = textosobra.Length;
                        // Pads or truncates the label to 32 characters so the quantity and price
                        // columns line up from one line to the next.
                        if (codsomar < 32)
                        {
                            completacomespaco(32 - codsomar);
                            textosobra = textosobra + espacovazio;
                        }
                        else
                        {
                            textosobra = textosobra.Substring(0, 32);
                        }
                        textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
                          textosobra + " / " + item.quantdevolvida.ToString() + " / " + item.valorunit.ToString("C");
                    }
                }
            }
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
            "------------------------------------------------";
        }

        /// <summary>
        /// Sets the shared field espacovazio to a run of dashes as long as the requested count, for
        /// counts 1 through 25. Any other count leaves espacovazio unchanged. Callers read
        /// espacovazio right after the call, so the call must come before the label is padded.
        /// </summary>
        private void completacomespaco(int quantidadeespaco)
        {
            if (quantidadeespaco == 1)
            {
                espacovazio = "-";
            }
            if (quantidadeespaco == 2)
            {
                espacovazio = "--";
            }
            if (quantidadeespaco == 3)
            {
                espacovazio = "---";
            }
            if (quantidadeespaco == 4)
            {
                espacovazio = "----";
            }
            if (quantidadeespaco == 5)
            {
                espacovazio = "-----";
            }
            if (quantidadeespaco == 6)
            {
                espacovazio = "------";
            }
            if (quantidadeespaco == 7)
            {
                espacovazio = "-------";
            }
            if (quantidadeespaco == 8)
            {
                espacovazio = "--------";
            }
            if (quantidadeespaco == 9)
            {
                espacovazio = "---------";
            }
            if (quantidadeespaco == 10)
            {
                espacovazio = "----------";
            }
            if (quantidadeespaco == 11)
            {
                espacovazio = "-----------";
            }
            if (quantidadeespaco == 12)
            {
                espacovazio = "------------";
            }
            if (quantidadeespaco == 13)
            {
                espacovazio = "-------------";
            }
            if (quantidadeespaco == 14)
            {
                espacovazio = "--------------";
            }
            if (quantidadeespaco == 15)
            {
                espacovazio = "---------------";
            }
            if (quantidadeespaco == 16)
            {
                espacovazio = "----------------";
            }
            if (quantidadeespaco == 17)
            {
                espacovazio = "-----------------";
            }
            if (quantidadeespaco == 18)
            {
                espacovazio = "------------------";
            }
            if (quantidadeespaco == 19)
            {
                espacovazio = "-------------------";
            }
            if (quantidadeespaco == 20)
            {
                espacovazio = "--------------------";
            }
            if (quantidadeespaco == 21)
            {
                espacovazio = "---------------------";
            }
            if (quantidadeespaco == 22)
            {
                espacovazio = "----------------------";
            }
            if (quantidadeespaco == 23)
            {
                espacovazio = "-----------------------";
            }
            if (quantidadeespaco == 24)
            {
                espacovazio = "------------------------";
            }
            if (quantidadeespaco == 25)
            {
                espacovazio = "-------------------------";
            }
        }

        private void geratodos()
        {
            stackbttodos.BackgroundColor = Color.SeaGreen;
            bttodos.BackgroundColor = Color.SeaGreen;
            stackbtvendidos.BackgroundColor = Color.Transparent;
            btvendidos.BackgroundColor = Color.Transparent;
            stackbtdevolvidos.BackgroundColor = Color.Transparent;
            btdevolvidos.BackgroundColor = Color.Transparent;
            barraresultado.IsVisible = true;
            // Setting BindingContext to a new view model instance makes the page's bindings read
            // the order data again in the chosen mode.
            BindingContext = new ViewModel.FechamentoPedidoResumoViewModel(idpedidoselecionado, "T");
        }

        /// <summary>
        /// Tap handler that delegates to geratodos, so the same view can also be selected without a
        /// button event.
        /// </summary>
        private void clickbotaotodos(object sender, EventArgs args)
        {
            geratodos();
        }

        /// <summary>
        /// Selects the sold-items view: it highlights only the vendidos pair and rebinds the page
        /// with mode "V".
        /// </summary>
        private void clickbotaovendidos(object sender, EventArgs args)
        {
            stackbttodos.BackgroundColor = Color.Transparent;
            bttodos.BackgroundColor = Color.Transparent;
            stackbtvendidos.BackgroundColor = Color.SeaGreen;
            btvendidos.BackgroundColor = Color.SeaGreen;
            stackbtdevolvidos.BackgroundColor = Color.Transparent;
            btdevolvidos.BackgroundColor = Color.Transparent;
            barraresultado.IsVisible = true;
            // A new view model is created on every tap, so the page is rebound even if this view
            // was already selected.
            BindingContext = new ViewModel.FechamentoPedidoResumoViewModel(idpedidoselecionado, "V");
        }

        /// <summary>
        /// Selects the returned-items view: it highlights only the devolvidos pair and rebinds the
        /// page with mode "D".
        /// </summary>
        private void clickbotaodevolvidos(object sender, EventArgs args)
        {
            stackbttodos.BackgroundColor = Color.Transparent;
            bttodos.BackgroundColor = Color.Transparent;
            stackbtvendidos.BackgroundColor = Color.Transparent;
            btvendidos.BackgroundColor = Color.Transparent;
            stackbtdevolvidos.BackgroundColor = Color.SeaGreen;
            btdevolvidos.BackgroundColor = Color.SeaGreen;
            // barraresultado is made visible in every view, so any of the three selections brings
            // it up.
            barraresultado.IsVisible = true;
            BindingContext = new ViewModel.FechamentoPedidoResumoViewModel(idpedidoselecionado, "D");
        }
    }
}
