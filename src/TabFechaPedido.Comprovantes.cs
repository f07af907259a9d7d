/*
 * Builds plain-text receipts for the selected order from the local SQLite database and hands them
 * to CompartilharTextofechamento to be printed or shared. imprimircompartilhar chooses a reprint
 * of an open order or a settlement receipt for a finished one, using the pedidofinalizado flag
 * that verificaliberacao derives from the order's status. The chosen path reads the printer width
 * from config_sistema and calls the 59 mm or 80 mm builder. The builders share page fields:
 * textodocomprovantefechamento collects the text, and codpedidoselecionado, nomedaempresa,
 * nomevendedornosistema and nomeclientenopedido fill the header. The file also shows a client's
 * unpaid receivables, opens the client form, records typed payments before a Pix request, and
 * reads embedded sound resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Plugin.SimpleAudioPlayer;

namespace SysaVan
{
	public partial class TabFechaPedido : TabbedPage
    {
        /// <summary>
        /// Reprint of an open order for 59 mm paper. Each item takes two lines: the product text,
        /// then its checked quantity and unit price. The header reads nomedaempresa and
        /// nomevendedornosistema, which ImprimirCompartilharPedidoAberto loads just before calling
        /// this. It also reads nomeclientenopedido, which this method never looks up and so must
        /// already hold the client name.
        /// </summary>
        void comprovantepedidoaberto59linhas()
        {
            // Assigning rather than appending starts a new receipt, so text left over from an
            // earlier receipt is discarded.
            textodocomprovantefechamento = nomedaempresa + System.Environment.NewLine +
                "RE-IMPRESSAO PEDIDO CONFIRMADO" + System.Environment.NewLine +
                "Vendedor:" + nomevendedornosistema + System.Environment.NewLine +
                    "Pedido: " + codpedidoselecionado + System.Environment.NewLine +
                nomeclientenopedido + System.Environment.NewLine +
                "--------Items--------" + System.Environment.NewLine +
                "Produto" + System.Environment.NewLine +
                "Quant/V.Unit" + System.Environment.NewLine +
                "---------------------";

            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.itenspedido>();
                // The join to produto exists only to sort the items by product description. The
                // order id is passed as a bound parameter.
                List<Conexao.itenspedido> itenspedidof = consqlite.Query<Conexao.itenspedido>("select * from itenspedido i " +
            "join produto p on i.idproduto = p.idprodutofirebird " +
            "where i.idpedido = ? order by p.descricao", codpedidoselecionado).ToList();

                int itenspedidocount = itenspedidof.Count;
                // The gross total is built from quantconferida, the checked quantity, times the
                // unit price. For example, items 2 × 10.00 and 3 × 5.00 give 35.00. An order with
                // no items gives 0.
                double valortotaldopedido = itenspedidof.Sum(a => a.quantconferida * a.valorunit);

                // The commission percentage is read afterwards from the porcentagemcomissao field.
                // If the call throws, the catch forces that field to zero, so the commission
                // becomes 0 and the net equals the gross.
                try
                {
                    calculaporcentagemcomissaocliente(valortotaldopedido);
                }
                catch
                {
                    porcentagemcomissao = 0;
                }
                // The commission is a percentage of the unrounded gross. At 5% of 200.00 it is
                // 10.00, and the net is 190.00. Rounding to two decimals happens only after both
                // values are derived from the unrounded total.
                double valorcomissaonopedido = (porcentagemcomissao * valortotaldopedido) / 100;
                double valortotaldopedidoparacalcular = valortotaldopedido - valorcomissaonopedido;
                valortotaldopedido = Math.Round(valortotaldopedido, 2);
                valorcomissaonopedido = Math.Round(valorcomissaonopedido, 2);
                valortotaldopedidoparacalcular = Math.Round(valortotaldopedidoparacalcular, 2);
                // T. Quant. is the sum of checked quantities. For 2 and 3 it prints 5, while T.
                // Itens below prints the row count, 2.
                double totalquantperdido = itenspedidof.Sum(a => a.quantconferida);

                foreach (Conexao.itenspedido itenspedidotextos in itenspedidof)
                {

                    // A single space is the fallback when no produto row matches, so the item
                    // still prints a line, just without a name.
                    string textopraimportpedidoentrada = " ";
                    using (SQLite.SQLiteConnection consqlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlite2.CreateTable<Conexao.produto>();
                        // The product id is concatenated into the SQL text. If several rows match,
                        // the last one's description is kept.
                        foreach (Conexao.produto setarint in consqlite2.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedidotextos.idproduto).ToList())
                        {
                            textopraimportpedidoentrada = setarint.descricao;
                            using (SQLite.SQLiteConnection consqlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                            {
                                consqlite3.CreateTable<Conexao.gradeproduto>();
                                foreach (Conexao.gradeproduto consultagrade in consqlite3.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedidotextos.idgrade).ToList())
                                {
                                    // Each matching grade row wraps the text as "codbarras - text
                                    // tamanhoprod". Barcode 789, description CAMISA and size M
                                    // give "789 - CAMISA M". If several grade rows match, each one
                                    // wraps the previous result again.
                                    textopraimportpedidoentrada = consultagrade.codbarras + " - " + textopraimportpedidoentrada + " " + consultagrade.tamanhoprod;
                                }
                            }
                        }
                    }
                    // Unit prices are formatted with "C", so the currency symbol and separators
                    // follow the device's current culture.
                    textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine + textopraimportpedidoentrada + System.Environment.NewLine +
                        itenspedidotextos.quantconferida.ToString() + " / " + itenspedidotextos.valorunit.ToString("C");
                }

                textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                    "---------------------";
                textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                    "T. Quant.: " + totalquantperdido + " / T. Itens : " + itenspedidocount;
                // The printed total is the rounded gross, before any commission.
                textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                    "Total Pedido : " + valortotaldopedido.ToString("C") + System.Environment.NewLine;
            }
        }
        /// <summary>
        /// Same reprint for 80 mm paper, with one line per item: the product text in a 32-character
        /// column, two spaces, the quantity, two spaces, and the unit price. Totals and lookups
        /// follow the 59 mm version.
        /// </summary>
        void comprovantepedidoaberto80linhas()
        {
            textodocomprovantefechamento = nomedaempresa + System.Environment.NewLine +
                "RE-IMPRESSAO PEDIDO CONFIRMADO" + System.Environment.NewLine +
                "Vendedor:" + nomevendedornosistema + System.Environment.NewLine +
                "Pedido: " + codpedidoselecionado + System.Environment.NewLine +
                nomeclientenopedido + System.Environment.NewLine +
                "----------------Items---------------------" + System.Environment.NewLine +
                "Produto                       Quant V.Unit" + System.Environment.NewLine +
                "------------------------------------------";

            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.itenspedido>();
                List<Conexao.itenspedido> itenspedidof = consqlite.Query<Conexao.itenspedido>("select * from itenspedido i " +
            "join produto p on i.idproduto = p.idprodutofirebird " +
            "where i.idpedido = ? order by p.descricao", codpedidoselecionado).ToList();

                int itenspedidocount = itenspedidof.Count;
                double valortotaldopedido = itenspedidof.Sum(a => a.quantconferida * a.valorunit);

                try
                {
                    // As in the 59 mm builder, a failing percentage lookup leaves
                    // porcentagemcomissao at zero instead of stopping the receipt.
                    calculaporcentagemcomissaocliente(valortotaldopedido);
                }
                catch
                {
                    porcentagemcomissao = 0;
                }
                double valorcomissaonopedido = (porcentagemcomissao * valortotaldopedido) / 100;
                double valortotaldopedidoparacalcular = valortotaldopedido - valorcomissaonopedido;
                valortotaldopedido = Math.Round(valortotaldopedido, 2);
                valorcomissaonopedido = Math.Round(valorcomissaonopedido, 2);
                valortotaldopedidoparacalcular = Math.Round(valortotaldopedidoparacalcular, 2);
                double totalquantperdido = itenspedidof.Sum(a => a.quantconferida);

                foreach (Conexao.itenspedido itenspedidotextos in itenspedidof)
                {

                    string textopraimportpedidoentrada = " ";
                    using (SQLite.SQLiteConnection consqlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlite2.CreateTable<Conexao.produto>();
                        // The product lookup uses the outer connection. The second connection
                        // opened just above is used here only to create the produto table.
                        foreach (Conexao.produto setarint in consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedidotextos.idproduto).ToList())
                        {
                            using (SQLite.SQLiteConnection consqlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                            {
                                textopraimportpedidoentrada = setarint.descricao;
                                consqlite3.CreateTable<Conexao.gradeproduto>();
                                foreach (Conexao.gradeproduto consultagrade in consqlite3.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedidotextos.idgrade).ToList())
                                {
                                    textopraimportpedidoentrada = consultagrade.codbarras + " - " + textopraimportpedidoentrada + " " + consultagrade.tamanhoprod;
                                }
                                // The padding happens inside the product loop. An item with no
                                // matching product keeps the single-space text unpadded, so its
                                // quantity is not aligned.
                                int tamanhoprod = textopraimportpedidoentrada.Length;

                                // Short text is padded to 32. "789 - CAMISA M" has 14 characters,
                                // so 18 is passed to completacomespaco and the espacovazio field
                                // it fills is appended. Text of 32 or more characters is cut to
                                // its first 32.
                                if (tamanhoprod < 32)
                                {
                                    completacomespaco(32 - tamanhoprod);
                                    textopraimportpedidoentrada += espacovazio;
                                }
                                else
                                {
                                    textopraimportpedidoentrada = textopraimportpedidoentrada.Substring(0, 32);
                                }
                            }
                        }
                    }
                    // The two-space gaps separate the name column from the quantity and the price.
                    textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine + textopraimportpedidoentrada + "  " +
                        itenspedidotextos.quantconferida.ToString() + "  " + itenspedidotextos.valorunit.ToString("C");
                }

                textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                    "---------------------";
                textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                    "T. Quant.: " + totalquantperdido + " / T. Itens : " + itenspedidocount;
                textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                    "Total Pedido : " + valortotaldopedido.ToString("C") + System.Environment.NewLine;
            }
        }

        /// <summary>
        /// Builds the closed-order receipt for 59 mm paper: the same content as the 80 mm one,
        /// with each sold product and its quantity on separate lines.
        /// </summary>
        void comprovantefechamento59linhas()
        {
            // totalreceber is only added to further down, never reset here. Whatever this call
            // leaves in it is the base of the printed open balance.
            calculacontarecebercliente();
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();
                // The seller name comes from the last config_sistema row read. If there are no
                // rows, the earlier value stays.
                foreach (Conexao.config_sistema consultar in consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
                {
                    nomevendedornosistema = consultar.nomevendedor;
                }
                consqlite.CreateTable<Conexao.pedido>();
                // The order row supplies every figure on the receipt. The stored totalvenda is the
                // net amount, so the gross is rebuilt by adding the commission back: 190.00 +
                // 10.00 prints 200.00 as the total sale. If no row matches, all these fields keep
                // their previous values.
                foreach (Conexao.pedido consultarpedido in consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado).ToList())
                {
                    // The client id is kept as a string only to bind it in the clients query that
                    // follows.
                    idclientenosqlite = consultarpedido.idcliente.ToString();
                    TotalDaVendaBruta = consultarpedido.totalvenda + consultarpedido.valorcomissao;
                    comissaocliente = consultarpedido.valorcomissao;
                    valortotaldopedidoparaacertar = consultarpedido.totalvenda;
                    ComprovanteFechamentoDinheiro = consultarpedido.totaldinheiro;
                    ComprovanteFechamentoCheque = consultarpedido.totalcheque;
                    ComprovanteFechamentoCartao = consultarpedido.totalcartao;
                    ComprovanteFechamentoDeposito = consultarpedido.totaldeposito;
                    ComprovanteFechamentoPepino = consultarpedido.totalpepino;
                }
                consqlite.CreateTable<Conexao.clientes>();
                // Clients are looked up by the local Id taken from the order. The last matching
                // row sets the printed name.
                foreach (Conexao.clientes consultarnomecliente in consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientenosqlite).ToList())
                {
                    nomeclientenopedido = consultarnomecliente.nome;
                }
                // Receipt text is restarted here, after all header data has been loaded.
                textodocomprovantefechamento = nomedaempresa + System.Environment.NewLine +
                    "FECHAMENTO PEDIDO" + System.Environment.NewLine +
                    "Vendedor:" + nomevendedornosistema + System.Environment.NewLine +
                    "Pedido: " + codpedidoselecionado + System.Environment.NewLine +
                    nomeclientenopedido + System.Environment.NewLine +
                    "----Items Vendidos----" + System.Environment.NewLine +
                    "Produto" + System.Environment.NewLine +
                    "Quant" + System.Environment.NewLine +
                    "---------------------";

                consqlite.CreateTable<Conexao.itenspedido>();
                // Items are sorted by product description through the join. The same single
                // connection is reused for the product and grade lookups inside the loop.
                foreach (Conexao.itenspedido itenspedidotextos in consqlite.Query<Conexao.itenspedido>("select * from itenspedido i " +
                    "join produto p on i.idproduto = p.idprodutofirebird " +
                    "where i.idpedido = ? order by p.descricao", codpedidoselecionado).ToList())
                {
                    string textopraimportpedidoentrada = " ";
                    consqlite.CreateTable<Conexao.produto>();
                    foreach (Conexao.produto setarint in consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedidotextos.idproduto).ToList())
                    {
                        textopraimportpedidoentrada = setarint.descricao;
                        consqlite.CreateTable<Conexao.gradeproduto>();
                        foreach (Conexao.gradeproduto consultagrade in consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedidotextos.idgrade).ToList())
                        {
                            // The product text is assembled the same way as in the reprint:
                            // "codbarras - description size". It wraps once per grade row found.
                            textopraimportpedidoentrada = consultagrade.codbarras + " - " + textopraimportpedidoentrada + " " + consultagrade.tamanhoprod;
                        }
                    }
                    // Only items with a sold quantity above zero are printed. The product and
                    // grade lookups still run for every item.
                    if (itenspedidotextos.quantvendida > 0)
                    {
                        textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine + textopraimportpedidoentrada + System.Environment.NewLine +
                            "Quant.: " + itenspedidotextos.quantvendida.ToString();
                    }
                }

                // This order's pepino amount is added to the running balance. The "Total Pepinos
                // Em Aberto" figure therefore includes what was left unpaid on this very order.
                totalreceber += ComprovanteFechamentoPepino;

                // The footer lists the gross sale, the commission, the net, and one line per
                // payment form, each formatted with the current culture's currency.
                textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                    "---------------------" + System.Environment.NewLine +
                    "Total Venda : " + TotalDaVendaBruta.ToString("C") + System.Environment.NewLine +
                    "Total Comissao : " + comissaocliente.ToString("C") + System.Environment.NewLine +
                    "Total Liquido : " + valortotaldopedidoparaacertar.ToString("C") + System.Environment.NewLine +
                    "Forma Do Recebimento : " + System.Environment.NewLine +
                    "Dinheiro : " + ComprovanteFechamentoDinheiro.ToString("C") + System.Environment.NewLine +
                    "Cheque : " + ComprovanteFechamentoCheque.ToString("C") + System.Environment.NewLine +
                    "Cartão : " + ComprovanteFechamentoCartao.ToString("C") + System.Environment.NewLine +
                    "Deposito : " + ComprovanteFechamentoDeposito.ToString("C") + System.Environment.NewLine +
                    "Pepino : " + ComprovanteFechamentoPepino.ToString("C") + System.Environment.NewLine +
                    "---------------------" + System.Environment.NewLine +
                    "Total Pepinos Em Aberto" + System.Environment.NewLine +
                    totalreceber.ToString("C");
            }
        }
        /// <summary>
        /// Settlement receipt for 80 mm paper. It loads the same order, seller and client data as
        /// the 59 mm version, but puts each sold item on one line with a 32-character name column
        /// followed by the quantity. Each table is read on its own short-lived connection.
        /// </summary>
        void comprovantefechamento80linhas()
        {
            calculacontarecebercliente();
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();
                foreach (Conexao.config_sistema consultar in consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
                {
                    nomevendedornosistema = consultar.nomevendedor;
                }
                using (SQLite.SQLiteConnection consqlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite2.CreateTable<Conexao.pedido>();
                    foreach (Conexao.pedido consultarpedido in consqlite2.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado).ToList())
                    {
                        idclientenosqlite = consultarpedido.idcliente.ToString();
                        // The gross is rebuilt as net plus commission, as in the 59 mm builder.
                        // For example, 190.00 + 10.00 gives 200.00.
                        TotalDaVendaBruta = consultarpedido.totalvenda + consultarpedido.valorcomissao;
                        comissaocliente = consultarpedido.valorcomissao;
                        valortotaldopedidoparaacertar = consultarpedido.totalvenda;
                        ComprovanteFechamentoDinheiro = consultarpedido.totaldinheiro;
                        ComprovanteFechamentoCheque = consultarpedido.totalcheque;
                        ComprovanteFechamentoCartao = consultarpedido.totalcartao;
                        ComprovanteFechamentoDeposito = consultarpedido.totaldeposito;
                        ComprovanteFechamentoPepino = consultarpedido.totalpepino;
                    }
                }
                using (SQLite.SQLiteConnection consqlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite3.CreateTable<Conexao.clientes>();
                    // idclientenosqlite was set inside the order loop above. If no order matched,
                    // it still holds whatever value it had before this method ran.
                    foreach (Conexao.clientes consultarnomecliente in consqlite3.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientenosqlite).ToList())
                    {
                        nomeclientenopedido = consultarnomecliente.nome;
                    }
                }
                textodocomprovantefechamento = nomedaempresa + System.Environment.NewLine +
                    "FECHAMENTO PEDIDO" + System.Environment.NewLine +
                    "Vendedor:" + nomevendedornosistema + System.Environment.NewLine +
                    "Pedido: " + codpedidoselecionado + System.Environment.NewLine +
                    nomeclientenopedido + System.Environment.NewLine +
                    "------------Items Vendidos-----------" + System.Environment.NewLine +
                    "Produto                        Quant" + System.Environment.NewLine +
                    "-------------------------------------";

                using (SQLite.SQLiteConnection consqlite4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite4.CreateTable<Conexao.itenspedido>();
                    // The item query is enumerated directly, without ToList. Other connections are
                    // opened and closed while its results are still being read.
                    foreach (Conexao.itenspedido itenspedidotextos in consqlite4.Query<Conexao.itenspedido>("select * from itenspedido i " +
                        "join produto p on i.idproduto = p.idprodutofirebird " +
                        "where i.idpedido = ? order by p.descricao", codpedidoselecionado))
                    {
                        string textopraimportpedidoentrada = " ";
                        using (SQLite.SQLiteConnection consqlite5 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            consqlite5.CreateTable<Conexao.produto>();
                            foreach (Conexao.produto setarint in consqlite5.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedidotextos.idproduto).ToList())
                            {
                                textopraimportpedidoentrada = setarint.descricao;
                                using (SQLite.SQLiteConnection consqlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                                {
                                    consqlite3.CreateTable<Conexao.gradeproduto>();
                                    foreach (Conexao.gradeproduto consultagrade in consqlite3.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedidotextos.idgrade).ToList())
                                    {
                                        textopraimportpedidoentrada = consultagrade.codbarras + " - " + textopraimportpedidoentrada + " " + consultagrade.tamanhoprod;
                                    }
                                }
                            }
                        }
                        // Zero-quantity items are skipped before padding. Only sold lines reach
                        // the receipt.
                        if (itenspedidotextos.quantvendida > 0)
                        {
                            int tamanhoprod = textopraimportpedidoentrada.Length;

                            // Same 32-column rule as the reprint: a 20-character name asks
                            // completacomespaco for 12 and appends espacovazio, while a
                            // 40-character name keeps only its first 32 characters.
                            if (tamanhoprod < 32)
                            {
                                completacomespaco(32 - tamanhoprod);
                                textopraimportpedidoentrada += espacovazio;
                            }
                            else
                            {
                                textopraimportpedidoentrada = textopraimportpedidoentrada.Substring(0, 32);
                            }
                            textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine + textopraimportpedidoentrada + "  " +
                                itenspedidotextos.quantvendida.ToString();
                        }
                    }

                    textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                           "-------------------------------------";

                    // The order's pepino is added to the balance left by
                    // calculacontarecebercliente, so the open total includes this order.
                    totalreceber += ComprovanteFechamentoPepino;

                    textodocomprovantefechamento = textodocomprovantefechamento + System.Environment.NewLine +
                        "Total Venda : " + TotalDaVendaBruta.ToString("C") + System.Environment.NewLine +
                        "Total Comissao : " + comissaocliente.ToString("C") + System.Environment.NewLine +
                        "Total Liquido : " + valortotaldopedidoparaacertar.ToString("C") + System.Environment.NewLine +
                        "Forma Do Recebimento : " + System.Environment.NewLine +
                        "Dinheiro : " + ComprovanteFechamentoDinheiro.ToString("C") + System.Environment.NewLine +
                        "Cheque : " + ComprovanteFechamentoCheque.ToString("C") + System.Environment.NewLine +
                        "Cartão : " + ComprovanteFechamentoCartao.ToString("C") + System.Environment.NewLine +
                        "Deposito : " + ComprovanteFechamentoDeposito.ToString("C") + System.Environment.NewLine +
                        "Pepino : " + ComprovanteFechamentoPepino.ToString("C") + System.Environment.NewLine +
                        "-------------------------------------" + System.Environment.NewLine +
                        "Total Pepinos Em Aberto" + System.Environment.NewLine +
                        totalreceber.ToString("C");
                }
            }
        }
        
        /// <summary>
        /// Confirms, then builds the settlement receipt for the width set in config_sistema and
        /// shares it. The width defaults to "80". Any stored value other than exactly "59",
        /// including empty or null, selects the 80 mm layout.
        /// </summary>
        private async void ImprimirCompartilharComprovanteFechamento()
        {
            var answer = await DisplayAlert("Imprimir/Compartilhar", "Gostaria de imprimir ou compartilhar o fechamento?",
                "Sim", "Não");
            // The answer is a bool, so comparing its text with "True" is the same as testing for
            // Sim.
            if (answer.ToString() == "True")
            {
                    string tamanhodaimpressora = "80";
                    using (SQLite.SQLiteConnection consqlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlite2.CreateTable<Conexao.config_comissao>();
                        // The company name comes from the last config_comissao row read. It must
                        // be set before the builder runs, because the header reads it.
                        foreach (Conexao.config_comissao consultandoconfigdecomissao in consqlite2.Query<Conexao.config_comissao>("select * from config_comissao").ToList())
                        {
                            nomedaempresa = consultandoconfigdecomissao.NomeEmpresa;
                        }
                        using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            consqlite.CreateTable<Conexao.config_sistema>();

                            foreach (Conexao.config_sistema consultar in consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
                            {
                                // The last config_sistema row decides the printer width.
                                tamanhodaimpressora = consultar.TipoReciboImpressora;
                            }
                        }
                    }
                    if (tamanhodaimpressora == "59")
                    {
                        comprovantefechamento59linhas();
                    }
                    else
                    {
                        comprovantefechamento80linhas();
                    }
                    // Sharing is awaited only after the builder has finished filling
                    // textodocomprovantefechamento.
                    await CompartilharTextofechamento(textodocomprovantefechamento);
            }
        }
        /// <summary>
        /// Confirms, then builds the open-order reprint and shares it. Unlike the settlement path,
        /// it also loads the seller name here, because the open-order builders do not read
        /// config_sistema themselves.
        /// </summary>
        private async void ImprimirCompartilharPedidoAberto()
        {
            var answer = await DisplayAlert("Imprimir/Compartilhar", "Gostaria de imprimir ou compartilhar o pedido?",
                "Sim", "Não");
            if (answer.ToString() == "True")
            {
                    string tamanhodaimpressora = "80";
                    using (SQLite.SQLiteConnection consqlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlite2.CreateTable<Conexao.config_comissao>();
                        foreach (Conexao.config_comissao consultandoconfigdecomissao in consqlite2.Query<Conexao.config_comissao>("select * from config_comissao").ToList())
                        {
                            nomedaempresa = consultandoconfigdecomissao.NomeEmpresa;
                        }
                        using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            consqlite.CreateTable<Conexao.config_sistema>();

                            foreach (Conexao.config_sistema consultar in consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
                            {
                            tamanhodaimpressora = consultar.TipoReciboImpressora;
                            // The seller name is set here for the reprint header.
                            nomevendedornosistema = consultar.nomevendedor;
                            }
                        }
                    }
                    if (tamanhodaimpressora == "59")
                    {
                        comprovantepedidoaberto59linhas();
                    }
                    else
                    {
                        comprovantepedidoaberto80linhas();
                    }
                    await CompartilharTextofechamento(textodocomprovantefechamento);
            }
        }

        /// <summary>
        /// Button handler that chooses the receipt type. Only the exact text "SIM" selects the
        /// settlement receipt. Any other value, including one never set by verificaliberacao,
        /// reprints the open order.
        /// </summary>
        private void imprimircompartilhar(object sender, EventArgs args)
        {
            if (pedidofinalizado == "SIM")
            {
                ImprimirCompartilharComprovanteFechamento();
            }
            else
            {
                ImprimirCompartilharPedidoAberto();
            }
        }
        /// <summary>
        /// Opens the client form for the selected order's client, passing the client id as text and
        /// "0". One page is pushed for each matching order row, so duplicate rows would push
        /// several pages.
        /// </summary>
        private async void DadosDoCliente()
        {
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.pedido>();
                var pedido = consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado).ToList();

                foreach (Conexao.pedido variavelpedido in pedido)
                {
                    await Navigation.PushAsync(new CadCliente(variavelpedido.idcliente.ToString(), "0"));
                }
            }
        }

        /// <summary>
        /// Sums the client's unpaid receivables into totalreceber and shows the pepino panel only
        /// when that sum is positive. The client is found by local Id, then contas_receber is
        /// filtered by that client's idclientefirebird. A missing client, no rows or any exception
        /// leaves the total at 0 and hides the panel.
        /// </summary>
        private void verificacontasreceberemaberto(string idcliente)
        {
            totalreceber = 0;
            try
            {
                using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite.CreateTable<Conexao.clientes>();
                    foreach (Conexao.clientes cliente in consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idcliente).ToList())
                    {

                        // The client id is concatenated into the SQL. LIKE with no wildcard
                        // matches the text NAO, ignoring ASCII case under SQLite's default LIKE.
                        string id = "select * from contas_receber where id_cliente_firebird = " + cliente.idclientefirebird + " and recebido like 'NAO'";
                        using (SQLite.SQLiteConnection consqlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            consqlite2.CreateTable<Conexao.contas_receber>();
                            var receber = consqlite2.Query<Conexao.contas_receber>(id).ToList();
                            // The sum is assigned, not added. If several clients matched, the last
                            // one's total would win.
                            totalreceber = receber.Sum(a => a.valor);
                        }
                    }
                }
            }
            catch
            {
                totalreceber = 0;
            }
            // The panel label uses the culture's currency format, for example 150.00 shown with
            // the local symbol.
            if (totalreceber > 0)
            {
                labeltotalpepino.Text = totalreceber.ToString("C");
                StackDadosPepino.IsVisible = true;
            }
            else
            {
                StackDadosPepino.IsVisible = false;
            }

        }

        /// <summary>
        /// Sets pedidofinalizado from the order's status. An order whose status differs from
        /// origem_ao_importar counts as finished. Otherwise it counts as open, and the client's
        /// unpaid balance is refreshed. If no row matches, the flag keeps its previous value.
        /// </summary>
        private void verificaliberacao(string idpedidoparaverificar)
        {
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.pedido>();
                // Only the four columns used here are selected, so other fields of the mapped
                // pedido objects stay at their defaults.
                foreach (Conexao.pedido verificaliberacao in consqlite.Query<Conexao.pedido>
                    ("select idcliente, idpedidofirebird, status, origem_ao_importar" +
                    " from pedido where idpedidofirebird = ?", idpedidoparaverificar))
                {
                    if (verificaliberacao.status != verificaliberacao.origem_ao_importar)
                    {
                        pedidofinalizado = "SIM";
                    }
                    else
                    {
                        pedidofinalizado = "NAO";
                        verificacontasreceberemaberto(verificaliberacao.idcliente.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the amounts typed so far as this order's payments, so the Pgto tab comes back
        /// filled, then asks for a Pix of what is still owed.
        /// </summary>
        private async void GerarPix(object sender, EventArgs args)
        {
            // Runs before any insert, so the rows written below are not among those it removes.
            deletapgtoexistentes();
            // The second argument is sqlite-net's storeDateTimeAsTicks, which controls how
            // dataregistro is written.
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                // The selected order code must be numeric text, because Convert.ToInt32 throws on
                // anything else before any payment row is written.
                int numeropedido = Convert.ToInt32(codpedidoselecionado);
                // Only positive amounts become rows. Zero or negative values are skipped. Cash
                // rows also record the order as their destination, which the other forms do not.
                if (valordinheiro > 0)
                {
                    consqlite.Insert(new Conexao.dinheiro { valor = valordinheiro, numeroorigem = numeropedido, origem = "PEDIDO", numerodestino = numeropedido, destino = "PEDIDO", dataregistro = DateTime.Today });
                }
                if (valorcheque > 0)
                {
                    consqlite.Insert(new Conexao.cheque { valor = valorcheque, numeroorigem = numeropedido, origem = "PEDIDO", dataregistro = DateTime.Today });
                }
                if (valorcartao > 0)
                {
                    consqlite.Insert(new Conexao.cartaobancario { valor = valorcartao, numeroorigem = numeropedido, origem = "PEDIDO", dataregistro = DateTime.Today });
                }
                if (valordeposito > 0)
                {
                    consqlite.Insert(new Conexao.depositobancario { valor = valordeposito, numeroorigem = numeropedido, origem = "PEDIDO", dataregistro = DateTime.Today });
                }
            }
            // The Pix page receives valordiferenca, the amount still owed, together with the order
            // code and client name.
            await Navigation.PushAsync(new GeradorDePix("PEDIDO", codpedidoselecionado, valordiferenca, nomeclientenopedido));
        }


        /// <summary>
        /// Opens an embedded resource named "SysaVan.Sons." plus the given file name from the
        /// assembly that holds App. GetManifestResourceStream returns null when no resource has
        /// that name, and the caller is responsible for disposing the stream.
        /// </summary>
        private Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream("SysaVan.Sons." + filename);

            return stream;
        }
    }
}
