/*
 * Builds the order receipt texts from the local SQLite tables and stores them in shared fields of
 * the page. comprovante59linhas produces the narrow layout and comprovante80linhas the 48-column
 * printer layout with a wider PDF text. Each joins itenspedido with produto for order
 * codigopedido, then looks up each item's produto and gradeproduto rows to build its description,
 * and sums totals. Both read fields that must already be set, such as codigopedido,
 * idclientesqlite, dataretornoimpressao, valortotalpepinosataulizado and observacaopadraosac. Both
 * write textodocomprovante, textodocomprovantePDF and DataRetornoPDF. Substring(0, 10) on
 * dataretornoimpressao throws if it holds fewer than 10 characters.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using SQLite;
using System.Linq;
using Rg.Plugins.Popup.Services;
using FirebirdSql.Data.FirebirdClient;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Compression;
using Syncfusion.Pdf;
using System.Net.Http;
using Syncfusion.Pdf.Graphics;

namespace SysaVan
{
    public partial class TabConfirmaPedido : TabbedPage
    {
        /// <summary>
        /// Builds textodocomprovante for the narrow printer, with the description and the
        /// quantity/price on separate lines, and textodocomprovantePDF for the PDF.
        /// textodocomprovanteinicio keeps only the header.
        /// Zero-quantity items are still listed here, and cont counts every row.
        /// </summary>
        private void comprovante59linhas()
        {
            textodocomprovanteinicio = "";
            textodocomprovante = "\u001B!\0" + nomedaempresa + Environment.NewLine + "NOVO PEDIDO" + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: " + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine;
            textodocomprovante = textodocomprovante + "--------Items--------" + Environment.NewLine;
            textodocomprovante = textodocomprovante + "Produto" + Environment.NewLine;
            textodocomprovante = textodocomprovante + "Quant/V.Unit" + Environment.NewLine;
            textodocomprovante = textodocomprovante + "---------------------";
            // Snapshot of the header only, taken before any item rows are appended; it is cleared
            // first so a previous call leaves nothing behind.
            textodocomprovanteinicio = textodocomprovante;
            using (SQLiteConnection conn = new SQLiteConnection(classeconexao.bancosqlite))
            {
                // sqlite-net's CreateTable creates the table if it is missing, so the query below
                // does not fail on a fresh database.
                conn.CreateTable<Conexao.itenspedido>();
                // The inner join drops items whose idproduto has no produto row, so those items
                // are neither listed nor counted. The order id is passed as a parameter.
                var pedidodescricao = conn.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao", codigopedido);

                int cont = pedidodescricao.Count;
                // Order total is the sum of quantity times unit price; for example 2 × 10.00 + 0 ×
                // 5.00 = 20.00, so zero-quantity rows add nothing.
                double resultquantidadevezespreco = pedidodescricao.Sum(a => (a.quantconferida * a.valorunit));
                try
                {
                    // Any exception from this call is swallowed; the catch forces
                    // porcentagemcomissao to 0, so the discount below becomes 0.
                    calculaporcentagemcomissaocliente(resultquantidadevezespreco);
                }
                catch
                {
                    porcentagemcomissao = 0;
                }
                // Discount is a percentage of the unrounded total; for example 5 and 20.00 give
                // 1.00, leaving 19.00.
                double resultDescontoPorcentagem = ((porcentagemcomissao * resultquantidadevezespreco) / 100);
                double resultcomdesconto = resultquantidadevezespreco - resultDescontoPorcentagem;
                // The rounded total is the one printed below as "Total Pedido".
                resultquantidadevezespreco = Math.Round(resultquantidadevezespreco, 2);
                resultDescontoPorcentagem = Math.Round(resultDescontoPorcentagem, 2);
                Math.Round(resultcomdesconto, 2);

                // Total quantity includes zero-quantity rows, which add 0.
                double resultQuantidadeMenosexcluidos = pedidodescricao.Sum(a => (a.quantconferida));
                string produtodescricao = " ";
                foreach (Conexao.itenspedido resultsetpedidodescricao in pedidodescricao)
                {
                    // Reset per item so an item with no produto row prints a single space instead
                    // of the previous item's description.
                    produtodescricao = " ";
                    using (SQLiteConnection connproduto = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        connproduto.CreateTable<Conexao.produto>();
                        // If several produto rows match, the last one's description is kept.
                        var produto = connproduto.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + resultsetpedidodescricao.idproduto);
                        foreach (Conexao.produto resutvalue in produto)
                        {
                            produtodescricao = resutvalue.descricao;

                            using (SQLiteConnection connGrade = new SQLiteConnection(classeconexao.bancosqlite))
                            {
                                // Reassigned so the grade loop starts from the bare description.
                                // With more than one grade row, the prefixes nest: two rows with
                                // barcode 789 and size M give "789 - 789 - CAMISA M M".
                                produtodescricao = resutvalue.descricao;
                                connGrade.CreateTable<Conexao.gradeproduto>();
                                var gradeprod = connGrade.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + resultsetpedidodescricao.idgrade);
                                foreach (Conexao.gradeproduto resultgrade in gradeprod)
                                {
                                    // Example: codbarras 789, descricao "CAMISA", tamanhoprod "M"
                                    // gives "789 - CAMISA M".
                                    produtodescricao = resultgrade.codbarras + " - " + produtodescricao + " " + resultgrade.tamanhoprod;

                                }

                            }
                        }
                    }

                    // Two lines per item: the description, then "quantity / price", with the price
                    // in the current culture's currency format.
                    textodocomprovante = textodocomprovante + Environment.NewLine + produtodescricao + Environment.NewLine + resultsetpedidodescricao.quantconferida.ToString() + " / " + resultsetpedidodescricao.valorunit.ToString("C");
                }
                // The footer is kept apart from the item text so it can be joined into both the
                // printer text and the PDF text.
                textodocomprovantefim = "";
                textodocomprovantefim = textodocomprovantefim + Environment.NewLine + "---------------------";

                // cont is the number of joined rows, zero-quantity ones included.
                textodocomprovantefim = textodocomprovantefim + Environment.NewLine + "T. Quant.: " + resultQuantidadeMenosexcluidos.ToString() + " / T. Itens : " + cont.ToString();
                textodocomprovantefim = textodocomprovantefim + Environment.NewLine + "Total Pedido : " + resultquantidadevezespreco.ToString("C") + Environment.NewLine;
                // dataretornoimpressao is padded to 10 characters before the receipts are built.
                // Only its first 10 characters are printed.
                textodocomprovantefim = textodocomprovantefim + Environment.NewLine + "\u001B!0" + "RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                // The balance is printed under its heading in currency format.
                textodocomprovantefim = textodocomprovantefim + Environment.NewLine + "\u001B!\0" + "*** Saldo Devedor ***" + Environment.NewLine + (valortotalpepinosataulizado).ToString("C") + Environment.NewLine;
                textodocomprovantefim = textodocomprovantefim + Environment.NewLine + observacaopadraosac;
                // The PDF gets this same text up to the standard note, without the printer
                // control codes; the stub below is for the printer only, as on the other sizes.
                textodocomprovantePDF = (textodocomprovante + textodocomprovantefim).Replace("\u001B!\0", "").Replace("\u001B!0", "");
                // Only the date's first 10 characters go to DataRetornoPDF.
                DataRetornoPDF = dataretornoimpressao.Substring(0, 10);
                using (SQLiteConnection conn10 = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    conn10.CreateTable<Conexao.clientes>();

                    // The stub is appended once per matching client row; if no client matches
                    // idclientesqlite, the printer text gets no stub.
                    var clienteconfpedido = conn10.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);

                    foreach (Conexao.clientes resultsetclienteconfpedido in clienteconfpedido)
                    {

                        // The stub repeats the order id, phone numbers, address, reference, totals
                        // and return date. Here endereco and numero are joined with no separator.
                        textodocomprovantefim = textodocomprovantefim + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + "---------------------" + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + "Dados Do Pedidos :" + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine + resultsetclienteconfpedido.Telefone + " / " + resultsetclienteconfpedido.celular + Environment.NewLine + "Endereço : " + Environment.NewLine + resultsetclienteconfpedido.endereco + resultsetclienteconfpedido.numero + Environment.NewLine + resultsetclienteconfpedido.bairro + "/" + resultsetclienteconfpedido.cidade + Environment.NewLine + "Referencia : " + Environment.NewLine + resultsetclienteconfpedido.referencia + Environment.NewLine + " " + Environment.NewLine + "T. Quant.: " + resultQuantidadeMenosexcluidos.ToString() + " / T. Itens : " + cont.ToString() + Environment.NewLine + "Total Pedido : " + resultquantidadevezespreco.ToString("C") + Environment.NewLine + "Data Retorno : " + dataretornoimpressao.Substring(0,10) + " " + Environment.NewLine;
                        textodocomprovantefim = textodocomprovantefim + Environment.NewLine + "*** Saldo Devedor ***" + Environment.NewLine + (valortotalpepinosataulizado).ToString("C") + Environment.NewLine;
                        textodocomprovantefim = textodocomprovantefim + " " + Environment.NewLine + " " + Environment.NewLine + "Ass.:________________";
                    }


                    // Final printer text: header and items, then footer and stub.
                    // textodocomprovantePDF was built before the stub, so it lacks it.
                    textodocomprovante = textodocomprovante + Environment.NewLine + textodocomprovantefim;
                }
            }
        }

        /// <summary>
        /// Builds the 48-column printer text and a wider PDF text for the same order. Zero-quantity
        /// items are left out of both, and cont is reduced for each. textdocomprovantebkp collects
        /// a compact ":idgrade+quantity" code for every printed item, and it is printed at the end
        /// of the stub.
        /// </summary>
        private void comprovante80linhas()
        {
            using (SQLiteConnection conn = new SQLiteConnection(classeconexao.bancosqlite))
            {
                conn.CreateTable<Conexao.praca>();
                // nomedapraca takes the last praca row's name; with no rows it keeps whatever
                // value it already held.
                var idpraca = conn.Query<Conexao.praca>("select * from praca");
                foreach (Conexao.praca resultidpraca in idpraca)
                {
                    nomedapraca = resultidpraca.nome;
                }
                textodocomprovante = "\u001B!\0" + nomedaempresa + Environment.NewLine + "NOVO PEDIDO" + Environment.NewLine + "Praca:" + nomedapraca + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: " + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine;
                textodocomprovante = textodocomprovante + "---------------------Itens----------------------" + Environment.NewLine;
                textodocomprovante = textodocomprovante + "Produto                            Quant V.Unit" + Environment.NewLine;
                textodocomprovante = textodocomprovante + "------------------------------------------------";

                // The PDF header is built on its own, without printer control codes and with wider
                // separators and an extra "V | D" column.
                textodocomprovantePDF = nomedaempresa + Environment.NewLine + "NOVO PEDIDO" + Environment.NewLine + "Praca:" + nomedapraca + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: " + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine;
                textodocomprovantePDF = textodocomprovantePDF + "-----------------------------------Itens--------------------------------------" + Environment.NewLine;
                textodocomprovantePDF = textodocomprovantePDF + "Produto                                            Quant V.Unit    V  |  D" + Environment.NewLine;
                textodocomprovantePDF = textodocomprovantePDF + "------------------------------------------------------------------------------";
                // Cleared here so codes from an earlier order are not carried into this one.
                textdocomprovantebkp = "";


                using (SQLiteConnection conn2 = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    string sql = "";


                    // "ITEM" orders rows by iditemfirebird and then by description; any other
                    // value orders them by description only.
                    if(OrdemItensNoPedido == "ITEM")
                    {
                        sql = "select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by i.iditemfirebird, p.descricao";
                    }
                    else
                    {
                        sql = "select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao";
                    }


                    conn2.CreateTable<Conexao.itenspedido>();
                    var pedidodescricao = conn2.Query<Conexao.itenspedido>(sql, codigopedido);

                    int cont = pedidodescricao.Count;
                    double resultquantidadevezespreco = pedidodescricao.Sum(a => (a.quantconferida * a.valorunit));
                    try
                    {
                        calculaporcentagemcomissaocliente(resultquantidadevezespreco);
                    }
                    catch
                    {
                        porcentagemcomissao = 0;
                    }
                    double resultDescontoPorcentagem = ((porcentagemcomissao * resultquantidadevezespreco) / 100);
                    double resultcomdesconto = resultquantidadevezespreco - resultDescontoPorcentagem;
                    resultquantidadevezespreco = Math.Round(resultquantidadevezespreco, 2);
                    resultDescontoPorcentagem = Math.Round(resultDescontoPorcentagem, 2);
                    Math.Round(resultcomdesconto, 2);

                    double resultQuantidadeMenosexcluidos = pedidodescricao.Sum(a => (a.quantconferida));
                    string produtodescricao = " ";
                    foreach (Conexao.itenspedido resultsetpedidodescricao in pedidodescricao)
                    {
                        produtodescricao = " ";
                        using (SQLiteConnection connproduto = new SQLiteConnection(classeconexao.bancosqlite))
                        {
                            connproduto.CreateTable<Conexao.produto>();
                            var produto = connproduto.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + resultsetpedidodescricao.idproduto);
                            foreach (Conexao.produto resutvalue in produto)
                            {
                                produtodescricao = resutvalue.descricao;

                                using (SQLiteConnection connGrade = new SQLiteConnection(classeconexao.bancosqlite))
                                {
                                    produtodescricao = resutvalue.descricao;
                                    connGrade.CreateTable<Conexao.gradeproduto>();
                                    var gradeprod = connGrade.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + resultsetpedidodescricao.idgrade);
                                    foreach (Conexao.gradeproduto resultgrade in gradeprod)
                                    {
                                        produtodescricao = resultgrade.codbarras + " - " + produtodescricao + " " + resultgrade.tamanhoprod;

                                    }

                                }
                            }
                        }
                        // Description is fixed to 32 characters. "789 - CAMISA M" (14) gets
                        // completacomespaco(18), so 18 hyphens are appended to make 32. Longer
                        // text is cut to 32, and text of exactly 32 passes through Substring
                        // unchanged.
                        int lengthaux = produtodescricao.Length;
                        if (lengthaux < 32)
                        {
                            completacomespaco(32 - lengthaux);
                            produtodescricao = produtodescricao + espacovazio;
                        }
                        else
                        {
                            produtodescricao = produtodescricao.Substring(0, 32);
                        }

                        // A one-character quantity gets a leading zero: 3 becomes "03" and 0
                        // becomes "00". The width test is on the string, so "2.5" is left as it
                        // is.
                        if (resultsetpedidodescricao.quantconferida.ToString().Length <= 1)
                        {
                            quantidadeconferidaimprimir = "0" + resultsetpedidodescricao.quantconferida.ToString();
                        }
                        else
                        {
                            quantidadeconferidaimprimir = resultsetpedidodescricao.quantconferida.ToString();
                        }
                        
                        // Quantities that print as "0" or "00" skip the item in both texts and in
                        // the backup code. cont is decremented, so "T. Itens" counts only printed
                        // rows.
                        if(quantidadeconferidaimprimir != "0" && quantidadeconferidaimprimir != "00")
                        {
                            if(resultsetpedidodescricao.novoremarcacao == "SIM")
                            {
                                // Marked items are prefixed with an asterisk, e.g. "*03". The
                                // marked value also goes into the backup code.
                                quantidadeconferidaimprimir = "*" + quantidadeconferidaimprimir;
                            }
                            
                            // Printer row: 32-character description, two spaces, quantity, two
                            // spaces, unit price in currency format.
                            textodocomprovante = textodocomprovante + Environment.NewLine + produtodescricao + "  " + quantidadeconferidaimprimir + "  " + resultsetpedidodescricao.valorunit.ToString("C");
                            // Replacing hyphens with spaces turns the padding and the " - "
                            // barcode separator into blanks in the PDF: "789 - CAMISA M------"
                            // becomes "789   CAMISA M      ".
                            string produtodescricaoauxiliar = produtodescricao.Replace("-", " ");

                            textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + produtodescricaoauxiliar + "                   " + quantidadeconferidaimprimir + "  " + resultsetpedidodescricao.valorunit.ToString("C") + "      |     " + Environment.NewLine + "-----------------------------------------------------------------------------";
                            // Example: idgrade 15 with quantity "03" appends ":1503"; a marked
                            // item appends ":15*03".
                            textdocomprovantebkp = textdocomprovantebkp + ":" + resultsetpedidodescricao.idgrade.ToString() + quantidadeconferidaimprimir;

                        }
                        else
                        {
                            cont--;
                        }
                    }

                    textodocomprovante = textodocomprovante + Environment.NewLine + "------------------------------------------------";

                    // The quantity total still sums every row, but zero-quantity rows add 0, so it
                    // matches the printed rows.
                    textodocomprovante = textodocomprovante + Environment.NewLine + "T. Quant.: " + resultQuantidadeMenosexcluidos.ToString() + " / T. Itens : " + cont.ToString();
                    textodocomprovante = textodocomprovante + Environment.NewLine + "Total Pedido : " + resultquantidadevezespreco.ToString("C") + Environment.NewLine;
                    textodocomprovante = textodocomprovante + Environment.NewLine + "\u001B!0" + "RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                    textodocomprovante = textodocomprovante + Environment.NewLine + "\u001B!\0" + "*** Saldo Devedor ***" + Environment.NewLine + (valortotalpepinosataulizado).ToString("C") + Environment.NewLine;
                    DateTime datapedido = DateTime.Now;
                    // The print timestamp is the device's local time in the current culture's
                    // default format.
                    textodocomprovante = textodocomprovante + Environment.NewLine + "\u001B!\0" + "Impresso:" + (datapedido.ToString()) + Environment.NewLine;
                    textodocomprovante = textodocomprovante + Environment.NewLine + observacaopadraosac;

                    // The PDF footer repeats the printer footer without control codes and without
                    // the print timestamp.
                    textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "T. Quant.: " + resultQuantidadeMenosexcluidos.ToString() + " / T. Itens : " + cont.ToString();
                    textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "Total Pedido : " + resultquantidadevezespreco.ToString("C") + Environment.NewLine;
                    textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                    DataRetornoPDF = dataretornoimpressao.Substring(0, 10);
                    textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "*** Saldo Devedor ***" + Environment.NewLine + (valortotalpepinosataulizado).ToString("C") + Environment.NewLine;
                    textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + observacaopadraosac;
                    using (SQLiteConnection conn10 = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conn10.CreateTable<Conexao.clientes>();

                        // The "Canhoto" stub is added to the printer text only when a client row
                        // matches idclientesqlite.
                        var clienteconfpedido = conn10.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);

                        foreach (Conexao.clientes resultsetclienteconfpedido in clienteconfpedido)
                        {
                            DateTime datalocal = DateTime.Now;

                            // Unlike the narrow layout, endereco and numero are joined with " - ",
                            // and the totals fit on one line.
                            textodocomprovante = textodocomprovante + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + "------------------------------------------------" + Environment.NewLine + "                  Canhoto                 " + Environment.NewLine + "Impresso:" + (datalocal.ToString()) + Environment.NewLine + "Praca:" + nomedapraca + Environment.NewLine + "Dados Do Pedido :" + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine + resultsetclienteconfpedido.Telefone + " / " + resultsetclienteconfpedido.celular + Environment.NewLine + "Endereco : " + Environment.NewLine + resultsetclienteconfpedido.endereco + " - " + resultsetclienteconfpedido.numero + Environment.NewLine + resultsetclienteconfpedido.bairro + "/" + resultsetclienteconfpedido.cidade + Environment.NewLine + "Referencia : " + Environment.NewLine + resultsetclienteconfpedido.referencia + Environment.NewLine + "T.Quant.:" + resultQuantidadeMenosexcluidos.ToString() + " / T.Itens :" + cont.ToString() + " / T.Pedido :" + resultquantidadevezespreco.ToString("C") + Environment.NewLine + "Data Retorno : " + dataretornoimpressao.Substring(0, 10);
                            textodocomprovante = textodocomprovante + Environment.NewLine + "*** Saldo Devedor ***" + Environment.NewLine + (valortotalpepinosataulizado).ToString("C") + Environment.NewLine;
                            // Copies the current text of the two history labels into the stub.
                            textodocomprovante = textodocomprovante + Environment.NewLine + "Hist.:" + Environment.NewLine + LabelHistUltPed01.Text + Environment.NewLine + LabelHistUltPed02.Text + Environment.NewLine;
                            textodocomprovante = textodocomprovante + " " + Environment.NewLine + " " + Environment.NewLine + "Ass.:____________________________" + Environment.NewLine + " "+ Environment.NewLine + "\u000Fbackup pedido impresso:" + Environment.NewLine + textdocomprovantebkp + "\u0012 " + Environment.NewLine + "Obs. Vendedor.:" + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine;

                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Sets espacovazio to a run of hyphens of the given length. Only counts from 1 to 25 are
        /// handled; any other count leaves espacovazio with its previous value, which is then
        /// appended by the caller.
        /// </summary>
        private void completacomespaco(int quantidadeespaco)
        {
            // The checks are independent ifs, and at most one can match. For example, 18 sets 18
            // hyphens.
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
                // 25 is the largest count handled. A description under 7 characters would need 26
                // to 32, which no branch sets.
                espacovazio = "-------------------------";
            }
        }
    }
}
