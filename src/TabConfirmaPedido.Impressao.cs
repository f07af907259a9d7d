/*
 * Builds the text of an order receipt from the local SQLite database and hands it to the platform
 * share sheet so it can be printed or sent. ImprimirCompartilharComprovantePedido first loads
 * shared fields from the order, the client and the config tables: return date, client name and id,
 * company name, standard note, seller name and paper format. It then computes the client's
 * outstanding balance and picks one receipt layout by paper format. The two wide layouts here,
 * with and without blank V/D/T columns, fill textodocomprovante with escape sequences for a
 * receipt printer and textodocomprovantePDF with plain text, from the same item query. Every step
 * exchanges data through class fields, so the loading has to run before a layout method and the
 * layout method before the text is shared.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using FluentFTP;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SQLite;
using System.Linq;

namespace SysaVan
{
    public partial class TabConfirmaPedido : TabbedPage
    {
        /// <summary>
        /// Builds the wide receipt into textodocomprovante and its plain-text twin into
        /// textodocomprovantePDF, and fills textdocomprovantebkp and DataRetornoPDF. It reads
        /// fields that ImprimirCompartilharComprovantePedido sets beforehand: dataretornoimpressao
        /// must be at least 10 characters long, or the Substring(0, 10) calls below throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void comprovante80linhasGrande()
        {
            // The last row of praca wins. If the table is empty, nomedapraca keeps whatever value
            // it held before.
            using (var clientesSQLite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                clientesSQLite.CreateTable<Conexao.praca>();
                IEnumerable<Conexao.praca> list0 = clientesSQLite.Query<Conexao.praca>("select * from praca");
                foreach (var clienteO in list0.ToList())
                {
                    nomedapraca = clienteO.nome;
                }
            }

            //verifica praca

            textodocomprovante = "\u001b!\b" + nomedaempresa + Environment.NewLine + "NOVO PEDIDO" + Environment.NewLine + "Praca:" + nomedapraca + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: " + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine + "---------------------Items----------------------" + Environment.NewLine + "Produto                                         " + Environment.NewLine + "Quant V.Unit                                    " + Environment.NewLine + "------------------------------------------------";
            // The printer header starts with an escape sequence and uses a separate "Quant V.Unit"
            // line, while the plain-text header puts product, quantity and price on one line with
            // no control bytes.
            textodocomprovantePDF = nomedaempresa + Environment.NewLine + "NOVO PEDIDO" + Environment.NewLine + "Praca:" + nomedapraca + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: " + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine + "---------------------Items---------------------" + Environment.NewLine + "Produto                           Quant V.Unit" + Environment.NewLine + "-----------------------------------------------";
            // Cleared on each call because the item loop only appends ":"-prefixed entries to it.
            textdocomprovantebkp = "";

            using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                string ordemsql = "";
                // With "ITEM" the lines follow their item id, with description as the tie-breaker.
                // Any other value sorts alphabetically by product description.
                if (OrdemItensNoPedido == "ITEM")
                {
                    ordemsql = "select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by i.iditemfirebird, p.descricao";
                }
                else
                {
                    ordemsql = "select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao";
                }
                // CreateTable makes sure the table exists, so the query does not fail on a fresh
                // database. Because of the inner join, an item whose product has no row in produto
                // is left off the receipt and out of every total.
                consqlite.CreateTable<Conexao.itenspedido>();
                IEnumerable<Conexao.itenspedido> list = consqlite.Query<Conexao.itenspedido>(ordemsql, codigopedido);

                // Starts as the count of all lines. Each zero-quantity line is subtracted in the
                // loop, so the printed "T. Itens" only counts lines that were actually printed.
                var numerodeitens = list.ToList().Count();

                // The gross order value uses the checked quantity, not the ordered one. For
                // example, 3 × 10.50 + 2 × 4.00 gives 39.50.
                double valortotalpedido = list.Sum(a => a.quantconferida * a.valorunit);
                try
                {
                    // If the commission lookup throws, the percentage is forced to 0, and the
                    // receipt is still produced.
                    calculaporcentagemcomissaocliente(valortotalpedido);
                }
                catch
                {
                    porcentagemcomissao = 0;
                }

                // For a 5% commission on 200.00, this gives 10.00 commission and 190.00 net. Both
                // are derived from the unrounded total and rounded only afterwards.
                double valordacomissaonovalorpedido = ((porcentagemcomissao * valortotalpedido) / 100);
                double valortotalsemcomissao = (valortotalpedido - valordacomissaonovalorpedido);
                valortotalpedido = Math.Round(valortotalpedido, 2);
                valordacomissaonovalorpedido = Math.Round(valordacomissaonovalorpedido, 2);
                valortotalsemcomissao = Math.Round(valortotalsemcomissao, 2);
                // Zero-quantity lines add nothing here, so this matches the sum of the quantities
                // that get printed.
                double totalitens = list.Sum(a => a.quantconferida);

                foreach (var cliente in list)
                {
                    // This stays a single space when the product lookup finds no row.
                    string descricaoitemparaimpressao = " ";

                    using (var consqlitec = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlitec.CreateTable<Conexao.produto>();
                        // A separate connection runs for each line, with one more nested inside
                        // for the grade. So a receipt with n items opens up to 2n extra
                        // connections.
                        IEnumerable<Conexao.produto> list01 = consqlitec.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", cliente.idproduto);

                        foreach (var cliente01 in list01.ToList())
                        {
                            descricaoitemparaimpressao = cliente01.descricao;

                            using (var consqlitecc = new SQLiteConnection(classeconexao.bancosqlite))
                            {
                                consqlitecc.CreateTable<Conexao.gradeproduto>();
                                // A grade row adds a prefix and a suffix to the description. If
                                // several rows match, each one wraps the result again.
                                IEnumerable<Conexao.gradeproduto> list02 = consqlitecc.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = ?", cliente.idgrade);

                                foreach (var cliente02 in list02.ToList())
                                {
                                    // For example, barcode "789", description "CAMISA" and size
                                    // "M" give "789 - CAMISA M".
                                    descricaoitemparaimpressao = cliente02.codbarras + " - " + descricaoitemparaimpressao + " " + cliente02.tamanhoprod;
                                }
                            }
                        }
                    }

                    // Caps the description at 45 characters so it fits the printed line width. The
                    // item loses only its tail.
                    if (descricaoitemparaimpressao.Length > 45)
                    {
                        descricaoitemparaimpressao = descricaoitemparaimpressao.Substring(0, 45);
                    }

                    // Single-character quantities get a leading zero: 5 becomes "05" and 0 becomes
                    // "00". Values like 12 or 2.5 are kept as their culture-formatted text.
                    if (cliente.quantconferida.ToString().Length <= 1)
                    {
                        quantidadeconferidaimprimir = "0" + cliente.quantconferida.ToString();
                    }
                    else
                    {
                        quantidadeconferidaimprimir = cliente.quantconferida.ToString();
                    }

                    // A zero quantity always ends up as "00" after the padding above. Such lines
                    // are not printed or backed up; they are only removed from the item count.
                    if ((quantidadeconferidaimprimir != "0") && (quantidadeconferidaimprimir != "00"))
                    {

                        // The asterisk marks a line flagged "SIM" in novoremarcacao. It is applied
                        // after the zero check, so a flagged zero line is still skipped.
                        if (cliente.novoremarcacao == "SIM")
                        {
                            quantidadeconferidaimprimir = "*" + quantidadeconferidaimprimir;
                        }

                        // Each item takes three printer lines: the description after one escape
                        // sequence, then quantity and currency-formatted unit price, then a
                        // separator line that starts with the header's escape sequence again.
                        textodocomprovante = textodocomprovante + Environment.NewLine +
                            "\u001b!\u0018" + descricaoitemparaimpressao + Environment.NewLine +
                            quantidadeconferidaimprimir + "  " + cliente.valorunit.ToString("C") + Environment.NewLine +
                            "\u001b!\b------------------------------------------------";

                        // The plain-text version puts description, quantity and price on one line,
                        // with no control bytes.
                        textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine +
                            descricaoitemparaimpressao + "  " + quantidadeconferidaimprimir + "  " + cliente.valorunit.ToString("C");

                        // The backup string is a compact list of grade id plus quantity. Grade
                        // 1234 with quantity "05" adds ":123405", and a flagged line adds
                        // ":1234*05".
                        textdocomprovantebkp = textdocomprovantebkp + ":" + cliente.idgrade + quantidadeconferidaimprimir;

                    }
                    else
                    {
                        numerodeitens = numerodeitens - 1;
                    }
                }

                textodocomprovante = textodocomprovante + Environment.NewLine;
                // totalitens is a double, so fractional quantities print as they are, while the
                // item count is a whole number.
                textodocomprovante = textodocomprovante + Environment.NewLine + "T. Quant.: " + totalitens + " / T. Itens : " + numerodeitens;
                textodocomprovante = textodocomprovante + Environment.NewLine + "Total Pedido : " + valortotalpedido.ToString("C") + Environment.NewLine;
                //NÃO PODE HAVER DATA DE RETORNO VAZIA. SHA FIREBIRD, DATARETORNO COM NULL VAZIO, DEVE SER pôr 01.01.0001
                textodocomprovante = textodocomprovante + Environment.NewLine + "\u001b!0RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                // The debt value comes from geravalortotalpepinosparareceberatualizado, which has
                // to run before this method.
                textodocomprovante = textodocomprovante + Environment.NewLine + "\u001b!\b*** Saldo Devedor ***" + Environment.NewLine + valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                var hora = DateTime.Now;
                // The print time is taken when the text is built and formatted with the current
                // culture.
                textodocomprovante = textodocomprovante + Environment.NewLine + "\u001b!\bImpresso:" + hora.ToString() + Environment.NewLine;
                textodocomprovante = textodocomprovante + Environment.NewLine + observacaopadraosac;

                // The plain-text footer repeats the totals, return date, debt and note, but has no
                // stub.
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "------------------------------------------------";
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "T. Quant.: " + totalitens + " / T. Itens : " + numerodeitens;
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "Total Pedido : " + valortotalpedido.ToString("C") + Environment.NewLine;
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                // Keeps the 10-character return date apart so other code can use it without
                // parsing the receipt.
                DataRetornoPDF = dataretornoimpressao.Substring(0, 10);
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "*** Saldo Devedor ***" + Environment.NewLine + valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + observacaopadraosac;

                // incluir canhoto

                using (var consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite1.CreateTable<Conexao.clientes>();
                    // The stub is appended only when the client row exists. With no matching row,
                    // the printed receipt ends at the standard note.
                    IEnumerable<Conexao.clientes> list1 = consqlite1.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);
                    foreach (var cliente1 in list1.ToList())
                    {
                        // The stub repeats the order and client details, including phone, tax id
                        // and address, so it can be torn off and kept. Null client fields just
                        // concatenate as empty text.
                        textodocomprovante = textodocomprovante + Environment.NewLine +
                            " " + Environment.NewLine +
                            " " + Environment.NewLine +
                            "------------------------------------------------" + Environment.NewLine +
                            "                  Canhoto                 " + Environment.NewLine +
                            "Impresso:" + DateTime.Now.ToString() +
                            Environment.NewLine +
                            "Praca:" + nomedapraca + Environment.NewLine +
                            "Dados Do Pedido :" + codigopedido + Environment.NewLine +
                            idClienteNoPedido + nomeclientenopedido + Environment.NewLine +
                            cliente1.Telefone + " / " + cliente1.celular + Environment.NewLine +
                            "CPF : " + cliente1.cpf + Environment.NewLine +
                            "Endereco : " + Environment.NewLine +
                            cliente1.endereco + " - " + cliente1.numero + Environment.NewLine +
                            cliente1.bairro + "/" + cliente1.cidade + Environment.NewLine +
                            "Referencia : " + Environment.NewLine +
                            cliente1.referencia + Environment.NewLine +
                            "T.Quant.:" + totalitens + " / T.Itens :" + numerodeitens + " / T.Pedido :" + valortotalpedido.ToString("C") + Environment.NewLine +
                            "Data Retorno : " + dataretornoimpressao.Substring(0, 10);

                        textodocomprovante = textodocomprovante + Environment.NewLine + "*** Saldo Devedor ***" + Environment.NewLine + valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                        // The history lines are copied straight from the two labels on the page,
                        // so they show whatever those labels display at print time.
                        textodocomprovante = textodocomprovante + Environment.NewLine + "Hist.:" + Environment.NewLine + LabelHistUltPed01.Text + Environment.NewLine + LabelHistUltPed02.Text + Environment.NewLine;

                        // The backup list sits between two control bytes and is followed by blank
                        // lines left for a signature and the seller's notes.
                        textodocomprovante = textodocomprovante + " " + Environment.NewLine + " " + Environment.NewLine + "Ass.:____________________________" + Environment.NewLine + " " + Environment.NewLine +
                            "\u000Fbackup pedido impresso:" + Environment.NewLine + textdocomprovantebkp + "\x12 " + Environment.NewLine +
                            "Obs. Vendedor.:" + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine;

                    }
                }
            }
        }   //fim comprovante80linhasGrande

        /// <summary>
        /// Same flow as comprovante80linhasGrande, with the same preconditions. The only difference
        /// is that the printer header and each printed item line carry empty "V | D | T" columns.
        /// The plain-text output is identical between the two methods.
        /// </summary>
        private void comprovante80linhasGrandeVDT()
        {
            using (var clientesSQLite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                clientesSQLite.CreateTable<Conexao.praca>();
                IEnumerable<Conexao.praca> list0 = clientesSQLite.Query<Conexao.praca>("select * from praca");
                foreach (var clienteO in list0.ToList())
                {
                    // The last praca row wins. On an empty table the previous name is reused.
                    nomedapraca = clienteO.nome;
                }
            }

            //verifica praca

            textodocomprovante = "\u001b!\b" + nomedaempresa + Environment.NewLine + "NOVO PEDIDO" + Environment.NewLine + "Praca:" + nomedapraca + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: " + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine + "---------------------Items----------------------" + Environment.NewLine + "Produto                                         " + Environment.NewLine + "Quant V.Unit                       V  |  D  |  T" + Environment.NewLine + "------------------------------------------------";
            // Unlike the printer header, the plain-text header has no V/D/T columns.
            textodocomprovantePDF = nomedaempresa + Environment.NewLine + "NOVO PEDIDO" + Environment.NewLine + "Praca:" + nomedapraca + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: " + codigopedido + Environment.NewLine + idClienteNoPedido + nomeclientenopedido + Environment.NewLine + "---------------------Items---------------------" + Environment.NewLine + "Produto                           Quant V.Unit" + Environment.NewLine + "-----------------------------------------------";
            textdocomprovantebkp = "";

            using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                string ordemsql = "";
                // The same two orderings as the other wide layout: by item id then description, or
                // by description only.
                if (OrdemItensNoPedido == "ITEM")
                {
                    ordemsql = "select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by i.iditemfirebird, p.descricao";
                }
                else
                {
                    ordemsql = "select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = ? order by p.descricao";

                }
                consqlite.CreateTable<Conexao.itenspedido>();
                IEnumerable<Conexao.itenspedido> list = consqlite.Query<Conexao.itenspedido>(ordemsql, codigopedido);

                // Lines with zero quantity are subtracted from this count in the loop below.
                var numerodeitens = list.ToList().Count();

                // The gross value is computed before rounding and used to look up the commission
                // percentage.
                double valortotalpedido = list.Sum(a => a.quantconferida * a.valorunit);
                try
                {
                    // If the commission lookup throws, the percentage falls back to 0.
                    calculaporcentagemcomissaocliente(valortotalpedido);
                }
                catch
                {
                    porcentagemcomissao = 0;
                }

                double valordacomissaonovalorpedido = ((porcentagemcomissao * valortotalpedido) / 100);
                double valortotalsemcomissao = (valortotalpedido - valordacomissaonovalorpedido);
                valortotalpedido = Math.Round(valortotalpedido, 2);
                valordacomissaonovalorpedido = Math.Round(valordacomissaonovalorpedido, 2);
                valortotalsemcomissao = Math.Round(valortotalsemcomissao, 2);
                double totalitens = list.Sum(a => a.quantconferida);

                foreach (var cliente in list)
                {
                    // Stays a single space when the product has no row.
                    string descricaoitemparaimpressao = " ";

                    using (var consqlitec = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlitec.CreateTable<Conexao.produto>();
                        IEnumerable<Conexao.produto> list01 = consqlitec.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", cliente.idproduto);

                        foreach (var cliente01 in list01.ToList())
                        {
                            descricaoitemparaimpressao = cliente01.descricao;

                            using (var consqlitecc = new SQLiteConnection(classeconexao.bancosqlite))
                            {
                                consqlitecc.CreateTable<Conexao.gradeproduto>();
                                IEnumerable<Conexao.gradeproduto> list02 = consqlitecc.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = ?", cliente.idgrade);

                                foreach (var cliente02 in list02.ToList())
                                {
                                    // The barcode goes in front and the size at the end. For
                                    // example, "789", "CAMISA" and "M" give "789 - CAMISA M".
                                    descricaoitemparaimpressao = cliente02.codbarras + " - " + descricaoitemparaimpressao + " " + cliente02.tamanhoprod;
                                }
                            }
                        }
                    }

                    // Trimmed to 45 characters to fit the line.
                    if (descricaoitemparaimpressao.Length > 45)
                    {
                        descricaoitemparaimpressao = descricaoitemparaimpressao.Substring(0, 45);
                    }

                    // 7 becomes "07" and 0 becomes "00". Longer text is kept unchanged.
                    if (cliente.quantconferida.ToString().Length <= 1)
                    {
                        quantidadeconferidaimprimir = "0" + cliente.quantconferida.ToString();
                    }
                    else
                    {
                        quantidadeconferidaimprimir = cliente.quantconferida.ToString();
                    }

                    // Lines that end up as "00" are skipped, and only lower the item count.
                    if ((quantidadeconferidaimprimir != "0") && (quantidadeconferidaimprimir != "00"))
                    {

                        if (cliente.novoremarcacao == "SIM")
                        {
                            quantidadeconferidaimprimir = "*" + quantidadeconferidaimprimir;
                        }

                        // The V, D and T cells after the price are printed empty on purpose, so
                        // they can be filled in on paper.
                        textodocomprovante = textodocomprovante + Environment.NewLine +
                            "\u001b!\u0018" + descricaoitemparaimpressao + Environment.NewLine +
                            quantidadeconferidaimprimir + "  " + cliente.valorunit.ToString("C") + "  | V =     | D =     | T =" + Environment.NewLine +
                            "\u001b!\b------------------------------------------------";

                        textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine +
                            descricaoitemparaimpressao + "  " + quantidadeconferidaimprimir + "  " + cliente.valorunit.ToString("C");

                        // Entries have the form ":" + grade id + quantity, including any asterisk.
                        textdocomprovantebkp = textdocomprovantebkp + ":" + cliente.idgrade + quantidadeconferidaimprimir;

                    }
                    else
                    {
                        // Keeps "T. Itens" equal to the number of printed lines.
                        numerodeitens = numerodeitens - 1;
                    }
                }

                textodocomprovante = textodocomprovante + Environment.NewLine;
                textodocomprovante = textodocomprovante + Environment.NewLine + "T. Quant.: " + totalitens + " / T. Itens : " + numerodeitens;
                textodocomprovante = textodocomprovante + Environment.NewLine + "Total Pedido : " + valortotalpedido.ToString("C") + Environment.NewLine;
                //NÃO PODE HAVER DATA DE RETORNO VAZIA. SHA FIREBIRD, DATARETORNO COM NULL VAZIO, DEVE SER pôr 01.01.0001
                textodocomprovante = textodocomprovante + Environment.NewLine + "\u001b!0RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                // The debt value comes from geravalortotalpepinosparareceberatualizado, which has
                // to run before this method.
                textodocomprovante = textodocomprovante + Environment.NewLine + "\u001b!\b*** Saldo Devedor ***" + Environment.NewLine + valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                var hora = DateTime.Now;
                textodocomprovante = textodocomprovante + Environment.NewLine + "\u001b!\bImpresso:" + hora.ToString() + Environment.NewLine;
                textodocomprovante = textodocomprovante + Environment.NewLine + observacaopadraosac;

                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "------------------------------------------------";
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "T. Quant.: " + totalitens + " / T. Itens : " + numerodeitens;
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "Total Pedido : " + valortotalpedido.ToString("C") + Environment.NewLine;
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                // The 10-character return date is stored on its own for the plain-text output.
                DataRetornoPDF = dataretornoimpressao.Substring(0, 10);
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + "*** Saldo Devedor ***" + Environment.NewLine + valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + observacaopadraosac;

                // incluir canhoto

                using (var consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite1.CreateTable<Conexao.clientes>();
                    // The stub is added only when the client row with idclientesqlite exists.
                    IEnumerable<Conexao.clientes> list1 = consqlite1.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);
                    foreach (var cliente1 in list1.ToList())
                    {
                        textodocomprovante = textodocomprovante + Environment.NewLine +
                            " " + Environment.NewLine +
                            " " + Environment.NewLine +
                            "------------------------------------------------" + Environment.NewLine +
                            "                  Canhoto                 " + Environment.NewLine +
                            "Impresso:" + DateTime.Now.ToString() + Environment.NewLine +
                            "Praca:" + nomedapraca + Environment.NewLine +
                            "Dados Do Pedido :" + codigopedido + Environment.NewLine +
                            idClienteNoPedido + nomeclientenopedido + Environment.NewLine +
                            cliente1.Telefone + " / " + cliente1.celular + Environment.NewLine +
                            "CPF : " + cliente1.cpf + Environment.NewLine +
                            "Endereco : " + Environment.NewLine +
                            cliente1.endereco + " - " + cliente1.numero + Environment.NewLine +
                            cliente1.bairro + "/" + cliente1.cidade + Environment.NewLine +
                            "Referencia : " + Environment.NewLine +
                            cliente1.referencia + Environment.NewLine +
                            "T.Quant.:" + totalitens + " / T.Itens :" + numerodeitens + " / T.Pedido :" + valortotalpedido.ToString("C") + Environment.NewLine +
                            "Data Retorno : " + dataretornoimpressao.Substring(0, 10);
                        textodocomprovante = textodocomprovante + Environment.NewLine + "*** Saldo Devedor ***" + Environment.NewLine + valortotalpepinosataulizado.ToString("C") + Environment.NewLine;
                        // The history comes from the two on-screen labels as they are at print
                        // time.
                        textodocomprovante = textodocomprovante + Environment.NewLine + "Hist.:" + Environment.NewLine + LabelHistUltPed01.Text + Environment.NewLine + LabelHistUltPed02.Text + Environment.NewLine;

                        // The backup list is framed by control bytes, followed by the signature
                        // line and blank space for seller notes.
                        textodocomprovante = textodocomprovante + " " + Environment.NewLine + " " + Environment.NewLine + "Ass.:____________________________" + Environment.NewLine + " " + Environment.NewLine +
                            "\u000Fbackup pedido impresso:" + Environment.NewLine + textdocomprovantebkp + "\x12 " + Environment.NewLine +
                            "Obs. Vendedor.:" + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine + " " + Environment.NewLine;

                    }
                }
            }
        }   //fim comprovante80linhasGrandeVDT

        /// <summary>
        /// Sets valortotalpepinosataulizado to the client's open amount. This is the sum of
        /// totalpepino over confirmed orders with status PEPINO, plus every receivable whose unpaid
        /// part exceeds 0.05.
        /// </summary>
        private void geravalortotalpepinosparareceberatualizado()
        {
            // Reset first because both loops below add to it. If no client row matches, the result
            // stays 0.
            valortotalpepinosataulizado = 0;
            using (var consqlitepepino = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlitepepino.CreateTable<Conexao.clientes>();
                // The client row gives the Firebird id needed for contas_receber. The order query
                // itself filters on the local id idclientesqlite.
                IEnumerable<Conexao.clientes> listpepino = consqlitepepino.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);

                foreach (var clientepepino in listpepino.ToList())
                {
                    //gera PEPINOS 
                    using (var consqlitepepino0 = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlitepepino0.CreateTable<Conexao.pedido>();
                        // LIKE without wildcards works as an equality test here, and in SQLite it
                        // ignores ASCII case.
                        IEnumerable<Conexao.pedido> list0 = consqlitepepino0.Query<Conexao.pedido>("select * from pedido where idcliente = ? and origem_ao_importar like 'CONFIRMADO' and status like 'PEPINO'", idclientesqlite);

                        foreach (var cliente0 in list0.ToList())
                        {
                            valortotalpepinosataulizado = valortotalpepinosataulizado + cliente0.totalpepino;
                        }
                    }


                    // gera atrasados (faturados)
                    using (var consqlitepepino1 = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlitepepino1.CreateTable<Conexao.contas_receber>();
                        // The Firebird id is passed as a string, to match how id_cliente_firebird
                        // is compared.
                        IEnumerable<Conexao.contas_receber> list1 = consqlitepepino1.Query<Conexao.contas_receber>("select * from contas_receber where id_cliente_firebird = ?", clientepepino.idclientefirebird.ToString());

                        double PegaAreceberMaislistContasAreceber = 0;

                        foreach (var cliente1 in list1.ToList())
                        {
                            try
                            {
                                // The unpaid part of one receivable. For example, 100.00 billed
                                // and 60.00 paid gives 40.00. If the subtraction throws, it counts
                                // as 0.
                                PegaAreceberMaislistContasAreceber = cliente1.valor - cliente1.valor_quitado;
                            }
                            catch
                            {
                                PegaAreceberMaislistContasAreceber = 0;
                            }

                            // Only unpaid parts above 0.05 are added. A 0.03 leftover or an
                            // overpayment (negative value) is ignored.
                            if (PegaAreceberMaislistContasAreceber > 0.05)
                            {
                                valortotalpepinosataulizado = valortotalpepinosataulizado + PegaAreceberMaislistContasAreceber;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every field the receipt layouts read, computes the debt, builds the receipt for
        /// the configured paper format and shares the printer text. The order of these steps
        /// matters because each layout method only reads fields set earlier here.
        /// </summary>
        async void ImprimirCompartilharComprovantePedido()
        {
            // Used when config_sistema has no row. A null TipoReciboImpressora also matches none
            // of the named formats and falls through to the 80-column layout.
            string formapapel = "80";
            if ("True" == "True")
            {
                using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite.CreateTable<Conexao.pedido>();
                    // Only the return date is read from the order. If no row matches,
                    // dataretornoimpressao keeps its earlier value.
                    IEnumerable<Conexao.pedido> list = consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codigopedido);
                    foreach (var cliente in list.ToList())
                    {
                        try
                        {
                            // Dates not later than the parsed threshold are printed as "Erro
                            // Data", and so is a failed conversion or comparison.
                            if (cliente.data_retorno > Convert.ToDateTime("01.01.01"))
                            {
                                dataretornoimpressao = cliente.data_retorno.ToString();
                            }
                            else
                            {
                                dataretornoimpressao = "Erro Data";
                            }
                        }
                        catch
                        {
                            dataretornoimpressao = "Erro Data";
                        }

                    }

                    using (var consqlite1 = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlite1.CreateTable<Conexao.clientes>();
                        IEnumerable<Conexao.clientes> list1 = consqlite1.Query<Conexao.clientes>("select * from clientes where Id = ?", idclientesqlite);
                        // Sets the on-screen name and the "id - " prefix that the receipts put
                        // before the client name.
                        foreach (var cliente1 in list1.ToList())
                        {
                            labelnomecliente.Text = cliente1.nome;
                            nomeclientenopedido = cliente1.nome;
                            idClienteNoPedido = cliente1.idclientefirebird.ToString() + " - ";
                        }
                    }
                    using (var consqlitec = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlitec.CreateTable<Conexao.config_comissao>();
                        // The last config_comissao row supplies the company header and the
                        // standard note printed at the end of the receipt.
                        IEnumerable<Conexao.config_comissao> list2 = consqlitec.Query<Conexao.config_comissao>("select * from config_comissao");
                        foreach (var cliente2 in list2.ToList())
                        {
                            nomedaempresa = cliente2.NomeEmpresa;
                            observacaopadraosac = cliente2.ObservacaoPadraoSac;
                        }
                    }
                    using (var consqlitecc = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        consqlitecc.CreateTable<Conexao.config_sistema>();
                        IEnumerable<Conexao.config_sistema> list01 = consqlitecc.Query<Conexao.config_sistema>("select * from config_sistema");
                        foreach (var cliente01 in list01.ToList())
                        {
                            nomevendedornosistema = cliente01.nomevendedor;
                            // The last config_sistema row wins for seller name, paper format and
                            // print type.
                            formapapel = cliente01.TipoReciboImpressora;
                            // A null TipoImprimir is replaced by "VAZIO" so later string
                            // comparisons don't meet null.
                            if (cliente01.TipoImprimir != null)
                            {
                                tipoimprimir = cliente01.TipoImprimir;
                            }
                            else
                            {
                                tipoimprimir = "VAZIO";
                            }
                        }
                    }
                    // Must run before the layout methods, which print valortotalpepinosataulizado.
                    geravalortotalpepinosparareceberatualizado();
                    // The receipts print the first 10 characters of the return date: "Erro Data" or
                    // no order row would be shorter.
                    dataretornoimpressao = (dataretornoimpressao ?? "").PadRight(10);

                    // "59" and "80G" pick their own layouts, and "80GVDT" picks the wide layout
                    // with V/D/T columns. Every other value, including the default "80", uses
                    // comprovante80linhas.
                    if (formapapel == "59")
                    {
                        comprovante59linhas();
                    }
                    else if (formapapel == "80G")
                    {
                        comprovante80linhasGrande();
                    }
                    else if (formapapel == "80GVDT")
                    {
                        comprovante80linhasGrandeVDT();
                    }
                    else
                    {
                        comprovante80linhas();
                    }

                    // Only the printer text, escape sequences included, is shared. The plain-text
                    // version stays in its field.
                    await CompartilharTexto(textodocomprovante);
                }
            }
        }
        /// <summary>
        /// Button handler that rebuilds the receipt from the current data and shares it again. The
        /// async void call returns before sharing finishes.
        /// </summary>
        void reimprimircompartilharcomprovante(System.Object sender, System.EventArgs args)
        {
            ImprimirCompartilharComprovantePedido();
        }
        /// <summary>
        /// Opens the platform share sheet with the receipt as plain text, titled "Imprimir
        /// Comprovante". The task completes when the share request does.
        /// </summary>
        public async Task CompartilharTexto(string texto)
        {
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Text = texto,
                Title = "Imprimir Comprovante"
            });
        }

        /// <summary>
        /// Puts a new MainPage where this page was, removes this page, restarts the idle timer and
        /// then pushes another MainPage on top.
        /// </summary>
        private async void Voltar()
        {
            // Inserting before removing means the stack never loses the page below this one.
            Navigation.InsertPageBefore(new MainPage(), this);
            Navigation.RemovePage(this);
            // The idle timer is turned back on before the navigation animation starts.
            classeconexao.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }

        /// <summary>
        /// Button handler for going back. Voltar is async void, so this returns before the push
        /// completes.
        /// </summary>
        void voltarconfirmacao(System.Object sender, System.EventArgs args)
        {
            Voltar();
        }
    }
}
