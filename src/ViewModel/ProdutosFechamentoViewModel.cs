/*
 * Builds the list of one order's itenspedido rows for the closing screen, choosing one of three
 * queries from the constructor's arguments. The constructor stores the order id, search text,
 * layout and quantity in fields, picks short or long column titles from the layout, then calls
 * exactly one loader. Each loader assigns a new ItemsDaLista and fills it with ProdutosFechamento
 * rows carrying alternating background colours. The barcode path writes to the database first,
 * moving QuantUsar from sold to returned for the scanned grade before reading that grade back.
 * Most queries go through the shared Conexao's consqlite; the display-order setting is read
 * through a separate short-lived connection.
 */
using SQLite;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms; 
using SysaVan.Models;

namespace SysaVan.ViewModel
{
    class ProdutosFechamentoViewModel
    {
        /// <summary>
        /// These fields hold the constructor arguments plus per-load state shared by the loaders;
        /// TitEnt, TitBri, TitDev and CorAtual are rewritten by each loader before rows are built.
        /// </summary>
        private string layouttela;
        string OrdemItensNoPedido;
        string descprod;
        string tamanhotela;
        /// <summary>
        /// Colour given to the next row; it starts as "#GhostWhite" in the constructor, is switched
        /// between "#GhostWhite" and "#E2ECF8" as rows are added, and is set to "Orange" by the
        /// barcode path.
        /// </summary>
        string CorAtual;
        string TitEnt;
        string TitBri;
        string TitDev;
        string codigopedido;
        string descricaoproduto;
        /// <summary>
        /// Quantity from the caller, bound as text into the barcode path's update; it is not parsed
        /// here.
        /// </summary>
        string QuantUsar;

        private ObservableCollection<ProdutosFechamento> itemsdalista;
        /// <summary>
        /// Each loader assigns a new collection instead of clearing the current one; since loaders
        /// run only from the constructor, the list is complete once construction returns.
        /// </summary>
        public ObservableCollection<ProdutosFechamento> ItemsDaLista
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
        /// <summary>
        /// Supplies bancosqlite for the short-lived connection and consqlite, which each loader
        /// uses after calling AbrirConSqLite.
        /// </summary>
        Conexao con = new Conexao();

        /// <summary>
        /// codigopedidoenviado is bound as idpedido in every query. codigo_ou_texto picks the
        /// loader: "codigo" with non-empty text treats the text as a barcode, "codigo" with empty
        /// text lists the whole order, "inicio" matches descriptions starting with the text, and
        /// any other value does a contains search. descricaoprodutoenviado must not be null on the
        /// "codigo" path or when consultapordescricao runs, because its Length is read; quantidade
        /// is used only by the barcode path.
        /// </summary>
        public ProdutosFechamentoViewModel(string codigopedidoenviado, string descricaoprodutoenviado, string layout,string codigo_ou_texto,string quantidade)
        {
            codigopedido = codigopedidoenviado;
            descricaoproduto = descricaoprodutoenviado;
            layouttela = layout;
            QuantUsar = quantidade;
            CorAtual = "#GhostWhite";
            // Any layout other than exactly "celular", null included, counts as "tablet" and so
            // gets the three-letter column titles.
            if (layouttela == "celular")
            {
                tamanhotela = "celular";
            }
            else
            {
                tamanhotela = "tablet";
            }

            if (codigo_ou_texto == "codigo")
            {
                if (descricaoproduto.Length > 0)
                {
                    consultaporcodbarras();
                }
                else if (descricaoproduto.Length <= 0)
                {
                    consultapordescricao();
                }
            }
            else if (codigo_ou_texto == "inicio")
            {
                // Null text still works here: null + "%" yields "%", which lists every item of the
                // order.
                consultapordescricaoinicioletra(descricaoproduto);
            }
            else
            {
                consultapordescricao();
            }
        }

        /// <summary>
        /// Handles one scan: finds every gradeproduto row whose codbarras equals the scanned text
        /// and, for each, moves QuantUsar from quantvendida to quantdevolvida on that grade's lines
        /// in this order, then lists those lines with their updated counts. If no grade has the
        /// barcode, nothing is updated and the list stays empty. Example: a line with quantvendida
        /// 10 and quantdevolvida 2, scanned with quantidade "1", becomes 9 and 3.
        /// </summary>
        void consultaporcodbarras()
        {
            // A new list on each call, so only the scanned grade's lines are shown.
            ItemsDaLista = new ObservableCollection<ProdutosFechamento>();
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.gradeproduto>();
            // Only idgradefirebird is selected, so the other properties of these gradeproduto
            // objects keep default values; only idgradefirebird is used below.
            List<Conexao.gradeproduto> querygrade = con.consqlite.Query<Conexao.gradeproduto>("select idgradefirebird " +
                                                                                            "from gradeproduto " +
                                                                                            "where codbarras = ? " +
                                                                                            "order by codbarras", descricaoproduto).ToList();

            foreach (Conexao.gradeproduto g in querygrade)
            {
                if (tamanhotela == "tablet")
                {
                    TitEnt = "Ent";
                    TitBri = "Bri";
                    TitDev = "Dev";
                }
                else
                {
                    TitEnt = "E";
                    TitBri = "B";
                    TitDev = "D";
                }
                // Each grade's first listed line is marked "Orange"; the switch below turns the
                // colour into "#GhostWhite" after that line, so three lines get "Orange",
                // "#GhostWhite", "#E2ECF8".
                CorAtual = "Orange";
                descricaoproduto = "%";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                // The update is sent through Query and returns no rows; its effect shows in the
                // counts read back below. Both columns change by the same amount, so quantvendida
                // plus quantdevolvida stays constant for the line; each scan moves the quantity
                // again, and no lower bound is applied to quantvendida.
                con.consqlite.Query<Conexao.itenspedido>("update itenspedido " +
                                                          "set quantdevolvida = (quantdevolvida + ?), " +
                                                          "    quantvendida   = (quantvendida - ?) " +
                                                          "where idgrade = ? " +
                                                          "and idpedido = ?", QuantUsar, QuantUsar, g.idgradefirebird, codigopedido);

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                // Read after the update so the shown counts include this scan; filtered by order
                // and grade, ordered by prioridadelista, then description.
                List<Conexao.itenspedido> queryitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido as i " +
                                                              "where i.idpedido = ? " +
                                                              "and idgrade = ? " +
                                                              "order by i.prioridadelista, " +
                                                              "i.descricaoproduto",
                                                              codigopedido, g.idgradefirebird
                                                              ).ToList();
                foreach (Conexao.itenspedido ip in queryitenspedido)
                {
                    string descricao = ip.descricaoproduto;
                    // Lines whose novoremarcacao is exactly "SIM" are shown with a leading "*";
                    // the stored description is unchanged.
                    if (ip.novoremarcacao == "SIM")
                    {
                        descricao = "*" + ip.descricaoproduto;
                    }
                    // TotalVenda uses the updated quantvendida times valorunit, e.g. 3 units at 4
                    // give 12, so returned units are left out of the total.
                    ItemsDaLista.Add(new ProdutosFechamento
                    {
                        codigobarras = ip.codbarrasgrade,
                        DescricaoProduto = descricao,
                        Entregue = ip.quantconferida.ToString(),
                        QuantVendido = ip.quantvendida.ToString(),
                        QuantBrinde = ip.quantbrinde.ToString(),
                        CorFundo = CorAtual,
                        ValorUnitario = ip.valorunit.ToString(),
                        TotalVenda = (ip.quantvendida * ip.valorunit).ToString(),
                        QuantRetorno = ip.quantdevolvida.ToString(),
                        iditem = ip.Id.ToString(),
                        TituloBri = TitBri,
                        TituloDev = TitDev,
                        TituloEnt = TitEnt
                    }) ;
                    if (CorAtual == "#E2ECF8")
                    {
                        CorAtual = "#GhostWhite";
                    }
                    else
                    {
                        // Checking "#GhostWhite" before "Orange" matters: with the order reversed,
                        // a row turned from "Orange" to "#GhostWhite" would at once be flipped on
                        // to "#E2ECF8".
                        if (CorAtual == "#GhostWhite")
                        {
                            CorAtual = "#E2ECF8";
                        }
                        if (CorAtual == "Orange")
                        {
                            CorAtual = "#GhostWhite";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the order's lines whose description contains the search text, ordered by
        /// prioridadelista and then by iditemfirebird or by name according to config_sistema.
        /// Search text of two characters or fewer, empty included, is ignored and every line of the
        /// order is listed. Nothing is written to the database here.
        /// </summary>
        void consultapordescricao()
        {
            using (SQLiteConnection conexaoBanco = new SQLiteConnection(con.bancosqlite))
            {
                // The ordering setting is read through its own connection, which is disposed
                // before the item query runs on con.consqlite.
                conexaoBanco.CreateTable<Conexao.config_sistema>();
                List<Conexao.config_sistema> query = conexaoBanco.Query<Conexao.config_sistema>("select OrdemItensNoPedido from config_sistema");
                // With several config_sistema rows the last one decides; with none,
                // OrdemItensNoPedido stays null and the name ordering is used, as for any value
                // other than "ITEM".
                foreach (Conexao.config_sistema d in query)
                {
                    if (d.OrdemItensNoPedido == "ITEM")
                    {
                        OrdemItensNoPedido = "ITEM";
                    }
                    else
                    {
                        OrdemItensNoPedido = "NOME";
                    }
                }
                conexaoBanco.Dispose();
            }

            ItemsDaLista = new ObservableCollection<ProdutosFechamento>();
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            // Example: "abc" becomes "%abc%", while "ab" or "" becomes "%%%", which matches any
            // non-null description.
            if (descricaoproduto.Length > 2)
            {
                descprod = "%" + descricaoproduto + "%";
            }
            else
            {
                descprod = "%%%";
            }
            // order_by holds the whole select; both variants bind the same two parameters, the
            // order id and then the pattern.
            string order_by = "";
            if (OrdemItensNoPedido == "ITEM")
            {
                // With "ITEM", iditemfirebird comes before the description, so lines within one
                // priority follow iditemfirebird rather than the alphabet.
                order_by = "select * from itenspedido as i " +
                                "where i.idpedido = ? " +
                                "and i.descricaoproduto like ? " +
                                "order by i.prioridadelista, " +
                                "i.iditemfirebird, " +
                                "i.descricaoproduto";
            }
            else
            {
                order_by = "select * from itenspedido as i " +
                                "where i.idpedido = ? " +
                                "and i.descricaoproduto like ? " +
                                "order by i.prioridadelista, " +
                                "i.descricaoproduto";
            }
            List<Conexao.itenspedido> queryitenspedido = con.consqlite.Query<Conexao.itenspedido>(order_by, codigopedido, descprod).ToList();
            // Tablets get "Ent", "Bri", "Dev" as column titles; phones get single letters.
            if (tamanhotela == "tablet")
            {
                TitEnt = "Ent";
                TitBri = "Bri";
                TitDev = "Dev";
            }
            else
            {
                TitEnt = "E";
                TitBri = "B";
                TitDev = "D";
            }
            foreach (Conexao.itenspedido ip in queryitenspedido)
            {
                // The colour switches before each row is added, so from the constructor's
                // "#GhostWhite" the first row gets "#E2ECF8", the second "#GhostWhite", and so on.
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else if (CorAtual == "#GhostWhite")
                {
                    CorAtual = "#E2ECF8";
                }
                string descricao = ip.descricaoproduto;
                if (ip.novoremarcacao == "SIM")
                {
                    descricao = "*" + ip.descricaoproduto;
                }
                ItemsDaLista.Add(new ProdutosFechamento
                {
                    codigobarras = ip.codbarrasgrade,
                    DescricaoProduto = descricao,
                    Entregue = ip.quantconferida.ToString(),
                    QuantVendido = ip.quantvendida.ToString(),
                    QuantBrinde = ip.quantbrinde.ToString(),
                    CorFundo = CorAtual,
                    ValorUnitario = ip.valorunit.ToString(),
                    TotalVenda = (ip.quantvendida * ip.valorunit).ToString(),
                    QuantRetorno = ip.quantdevolvida.ToString(),
                    iditem = ip.Id.ToString(),
                    TituloBri = TitBri,
                    TituloDev = TitDev,
                    TituloEnt = TitEnt
                });
                if (CorAtual == "Orange")
                {
                    CorAtual = "#GhostWhite";
                }
            }
        }
        /// <summary>
        /// Lists the order's lines whose description starts with Letra, ordered by prioridadelista
        /// and then description. Unlike consultapordescricao there is no minimum length and
        /// config_sistema is not read, so the "ITEM" ordering never applies here. SQLite's LIKE
        /// ignores case for ASCII letters by default, so "a" also matches descriptions starting
        /// with "A".
        /// </summary>
        void consultapordescricaoinicioletra(string Letra)
        {
            ItemsDaLista = new ObservableCollection<ProdutosFechamento>();
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            List<Conexao.itenspedido> queryitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido as i " +
                                                          "where i.idpedido = ? " +
                                                          "and i.descricaoproduto like ? " +
                                                          "order by i.prioridadelista, " +
                                                          "i.descricaoproduto",
                                                          codigopedido, Letra + "%"
                                                          ).ToList();
            // Same title choice as the other loaders: three-letter titles on tablet, single
            // letters on celular.
            if (tamanhotela == "tablet")
            {
                TitEnt = "Ent";
                TitBri = "Bri";
                TitDev = "Dev";
            }
            else
            {
                TitEnt = "E";
                TitBri = "B";
                TitDev = "D";
            }
            foreach (Conexao.itenspedido ip in queryitenspedido)
            {
                // Same colour sequence as consultapordescricao: the first row gets "#E2ECF8", then
                // rows alternate.
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else if (CorAtual == "#GhostWhite")
                {
                    CorAtual = "#E2ECF8";
                }
                string descricao = ip.descricaoproduto;
                if (ip.novoremarcacao == "SIM")
                {
                    descricao = "*" + ip.descricaoproduto;
                }
                // Rows are mapped field for field as in the other two loaders; a change to one
                // mapping needs the same change in all three to keep the screens consistent.
                ItemsDaLista.Add(new ProdutosFechamento
                {
                    codigobarras = ip.codbarrasgrade,
                    DescricaoProduto = descricao,
                    Entregue = ip.quantconferida.ToString(),
                    QuantVendido = ip.quantvendida.ToString(),
                    QuantBrinde = ip.quantbrinde.ToString(),
                    CorFundo = CorAtual,
                    ValorUnitario = ip.valorunit.ToString(),
                    TotalVenda = (ip.quantvendida * ip.valorunit).ToString(),
                    QuantRetorno = ip.quantdevolvida.ToString(),
                    iditem = ip.Id.ToString(),
                    TituloBri = TitBri,
                    TituloDev = TitDev,
                    TituloEnt = TitEnt
                });
                if (CorAtual == "Orange")
                {
                    CorAtual = "#GhostWhite";
                }
            }
        }
    }
}
