/*
 * Drives item confirmation for one order. A scanned barcode either adds to the confirmed quantity
 * of a matching item or creates a new item, and then the order's items are listed for display. The
 * constructor runs in three phases, each on its own SQLite connections. First it reads layout and
 * ordering settings from config_sistema, then it applies the scan to itenspedido, and finally it
 * queries and formats the rows into ItemsDaLista. The prioridadelista column links the phases:
 * each call demotes earlier priority-1 items to 2 and sets the touched item to 1, and the listing
 * sorts on it first. The cor variable also carries over from the scan phase, so a scan paints the
 * first listed row orange.
 */
using SysaVan.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SysaVan.ViewModel
{
    public class ProdutosConfirmacaoViewModel : IDisposable
    {
      

        public ObservableCollection<ProdutosConfirmacao> ItemsDaLista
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
        /// Only empties the displayed list; the SQLite connections used here are all opened and
        /// disposed inside the constructor.
        /// </summary>
        public void Dispose()
        {
            ItemsDaLista.Clear();
            itemsdalista.Clear();
        }

        string descprod;
        string achouprodutonopedido;
        /// <summary>
        /// Decides the column titles. It is "celular" only when layouttela is "celular"; with no
        /// config rows layouttela stays null, so this becomes "tablet".
        /// </summary>
        string tamanhotela;
        Conexao classeconexao = new Conexao();
        /// <summary>
        /// "ITEM" sorts by item number after priority. Any other value, including null when
        /// config_sistema is empty, sorts by description.
        /// </summary>
        string OrdemItensNoPedido;
        /// <summary>
        /// codbarras and descprodnovo hold the barcode and description copied onto a newly created
        /// item.
        /// </summary>
        string codbarras;
        string descprodnovo;
        string layouttela;
        /// <summary>
        /// Item number for a created item, taken from the ITEM_PEDIDO counter in controle.
        /// </summary>
        int numeronovoitem;
        private ObservableCollection<ProdutosConfirmacao> itemsdalista;

        /// <summary>
        /// codigopedido must convert to Int32 and quantidade to double when a new item is created.
        /// An empty descricaoproduto skips the scan phase and lists every item.
        /// </summary>
        public ProdutosConfirmacaoViewModel(string codigopedido, string descricaoproduto, string quantidade)
        {
        // cor starts at "#GhostWhite" and becomes "Orange" when a scan touches an item; the
        // listing loop then reads it.
        string cor = "#GhostWhite";
            using (SQLiteConnection con1 = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                con1.CreateTable<Conexao.config_sistema>();
                // When several config rows exist, the last row's values win.
                List<Conexao.config_sistema> jg = con1.Query<Conexao.config_sistema>("select TamanhoLayout, OrdemItensNoPedido from config_sistema").ToList();
                foreach (var config_Sistemaconf in jg)
                {
                    // The layout is "tablet" only for that exact value; any other value means
                    // phone.
                    if (config_Sistemaconf.TamanhoLayout == "tablet"){layouttela = "tablet" ; } else { layouttela = "celular" ; }
                    if(config_Sistemaconf.OrdemItensNoPedido == "ITEM"){OrdemItensNoPedido = "ITEM" ; } else { OrdemItensNoPedido = "NOME";}

                }
                if (layouttela == "celular"){tamanhotela = "celular";}else{tamanhotela = "tablet";}
                ItemsDaLista = new ObservableCollection<ProdutosConfirmacao>();

                con1.Dispose();
            }

            using (SQLiteConnection con2 = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                con2.CreateTable<Conexao.itenspedido>();
                // Demotes the previous scan's highlighted items, so only the item touched now
                // carries priority 1.
                con2.Query<Conexao.itenspedido>("update itenspedido set prioridadelista = 2 where idpedido = ? and prioridadelista = 1", codigopedido);
                // descricaoproduto is treated as a barcode and looked up in gradeproduto. One
                // barcode can match several grade rows, and each is processed in turn.
                if (descricaoproduto.Length > 0)
                {
                    using (SQLiteConnection con = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        con.CreateTable<Conexao.gradeproduto>();
                        List<Conexao.gradeproduto> gradp = con.Query<Conexao.gradeproduto>("select * from gradeproduto where codbarras = ?", descricaoproduto).ToList();
                        foreach (var gradprod in gradp)
                        {
                            achouprodutonopedido = "NAO";
                            using (SQLiteConnection con4 = new SQLiteConnection(classeconexao.bancosqlite, true))
                            {

                                con4.CreateTable<Conexao.itenspedido>();
                                // Looks for an existing item of this order with the same grade; an
                                // idproduto above zero counts as found.
                                List<Conexao.itenspedido> pesq = con4.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ? and idgrade = " + gradprod.idgradefirebird, codigopedido).ToList();
                                foreach (var item in pesq)
                                {
                                    if (item.idproduto > 0)
                                    {
                                        achouprodutonopedido = "SIM";
                                        cor = "Orange";
                                        // Setting the text to "%" makes the listing show every
                                        // item (a length of 1 gives the "%%%" pattern) instead of
                                        // filtering by the barcode.
                                        descricaoproduto = "%";
                                        using (SQLiteConnection con5 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                        {
                                            con5.CreateTable<Conexao.itenspedido>();
                                            // The scanned quantity is added to the confirmed one,
                                            // so 3 confirmed plus a scan of 2 gives 5, and the row
                                            // moves to priority 1 so that it sorts first.
                                            con5.Query<Conexao.itenspedido>("update itenspedido set prioridadelista = 1, quantconferida = (quantconferida + ?) where idgrade = " + gradprod.idgradefirebird + " and idpedido = ?", quantidade, codigopedido);
                                            con5.Dispose();
                                        }
                                    }




                                }
                                // No item for this grade, so a new item is created, starting with
                                // a fresh item number.
                                if (achouprodutonopedido == "NAO")
                                {
                                    string itemdevolvido = "NAO";
                                    using (SQLiteConnection con13 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                    {
                                        con13.CreateTable<Conexao.controle>();
                                        // Each ITEM_PEDIDO row is incremented and written back,
                                        // and numeronovoitem keeps the last new value. For
                                        // example, a stored 10000003 gives item number 10000004.
                                        List<Conexao.controle> c13 = con13.Query<Conexao.controle>("select * from controle where campo = 'ITEM_PEDIDO'").ToList();
                                        foreach (var v in c13)
                                        {
                                            itemdevolvido = "SIM";
                                            numeronovoitem = v.Valor + 1;
                                            using (SQLiteConnection con12 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                            {
                                                con12.CreateTable<Conexao.controle>();
                                                Conexao.controle co = con12.Get<Conexao.controle>(v.Id);
                                                co.Valor = numeronovoitem;
                                                con12.Update(co);
                                                con12.Dispose();
                                            }
                                        }
                                        con13.Dispose();
                                    }
                                    // Without a counter row, the counter is created at 9999999,
                                    // which is also the number given to this first item.
                                    if (itemdevolvido == "NAO")
                                    {
                                        using (SQLiteConnection con14 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                        {
                                            con14.CreateTable<Conexao.controle>();
                                            Conexao.controle cont = new Conexao.controle();
                                            cont.Campo = "ITEM_PEDIDO";
                                            cont.Valor = 9999999;
                                            con14.Insert(cont);
                                            numeronovoitem = 9999999;
                                            con14.Dispose();
                                        }
                                    }
                                    // pe ends as the valor_unit of the last itens_carga row in
                                    // id_carga_firebird order. For example, rows at 10.0 and 11.0
                                    // give 11.0, and a single row at 10.0 with a product preco of
                                    // 12.5 gives 12.5.
                                    double pe = 0.0;
                                    string item_tabela_existe = "NAO";
                                    using (SQLiteConnection con13 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                    {
                                        con13.CreateTable<Conexao.itens_carga>();
                                        List<Conexao.itens_carga> cb = con13.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = " + gradprod.idprodutofirebird + " and Id_grade = " + gradprod.idgradefirebird + " order by id_carga_firebird").ToList();
                                        int tamanholista = cb.Count;
                                        foreach (Conexao.itens_carga it in cb)
                                        {
                                            item_tabela_existe = "SIM";
                                            double prevenda = it.valor_unit;
                                            // The number is used as is, so the price does not
                                            // depend on the device culture; 12.5 stays 12.5.
                                            pe = prevenda;
                                            using (SQLiteConnection con15 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                            {
                                                // Only a single load row is compared with the
                                                // catalogue price, and the higher of the two is
                                                // kept. With several rows the last load price stands
                                                // even if it is lower.
                                                if (tamanholista == 1)
                                                {
                                                    con15.CreateTable<Conexao.produto>();
                                                    List<Conexao.produto> psq = con15.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + gradprod.idprodutofirebird).ToList();
                                                    foreach (var psqq in psq)
                                                    {
                                                        prevenda = psqq.preco;
                                                        double vrpreco = prevenda;
                                                        if (vrpreco > pe)
                                                        {
                                                            pe = vrpreco;
                                                        }
                                                    }
                                                }
                                                con15.Dispose();
                                            }
                                        }
                                        con13.Dispose();
                                    }
                                    // With no itens_carga row, the price comes from produto.preco,
                                    // and the last matching product wins.
                                    if (item_tabela_existe == "NAO")
                                    {
                                        using (SQLiteConnection con13 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                        {
                                            con13.CreateTable<Conexao.produto>();
                                            List<Conexao.produto> ax = con13.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + gradprod.idprodutofirebird).ToList();
                                            foreach (var prod in ax)
                                            {
                                                item_tabela_existe = "SIM";
                                                double prevenda = prod.preco;
                                                pe = prevenda;
                                            }
                                            con13.Dispose();
                                        }
                                    }
                                    // Copies the grade's barcode onto the new item for display.
                                    using (SQLiteConnection con13 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                    {
                                        con13.CreateTable<Conexao.gradeproduto>();
                                        List<Conexao.gradeproduto> gradp73 = con13.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = '" + gradprod.idgradefirebird + "'").ToList();
                                        foreach (var gradprod83 in gradp73)
                                        {
                                            codbarras = gradprod83.codbarras.ToString();
                                        }
                                        con13.Dispose();
                                    }
                               
                                    using (SQLiteConnection con13 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                    {
                                        con13.CreateTable<Conexao.produto>();
                                        // Takes the new item's description from the product
                                        // catalogue; the last match wins.
                                        List<Conexao.produto> c13 = con13.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + gradprod.idprodutofirebird).ToList();
                                        foreach (var po in c13)
                                        {
                                            descprodnovo = po.descricao;
                                        }
                                        con13.Dispose();
                                    }
                                    // Prices under 0.01, including the 0.0 start when no table had
                                    // a row, fall back to produto.preco. If produto has no row
                                    // either, the item is created at 0.
                                    if (pe < 0.01)
                                    {
                                        using (SQLiteConnection con15 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                        {
                                            con15.CreateTable<Conexao.produto>();
                                            List<Conexao.produto> psq = con15.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + gradprod.idprodutofirebird).ToList();
                                            foreach (var psqq in psq)
                                            {

                                                double prevenda = psqq.preco;
                                                pe = prevenda;
                                            }
                                            con15.Dispose();
                                        }
                                    }

                                    // Marks the scan as applied, so the listing highlights the
                                    // first row and shows all items.
                                    cor = "Orange";
                                    descricaoproduto = "%";

                                    using (SQLiteConnection con19 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                    {
                                        con19.CreateTable<Conexao.itenspedido>();
                                        Conexao.itenspedido itpedido = new Conexao.itenspedido();


                                        // The new item starts with quantidade 1 and the scanned
                                        // quantity as confirmed, with the other quantities at
                                        // zero. It is flagged novoremarcacao "SIM" and placed at
                                        // priority 1.
                                        itpedido.iditemfirebird = numeronovoitem;
                                        itpedido.idproduto = gradprod.idprodutofirebird;
                                        itpedido.idpedido = Convert.ToInt32(codigopedido);
                                        itpedido.quantidade = 1;
                                        itpedido.idgrade = gradprod.idgradefirebird;
                                        itpedido.valorunit = pe;
                                        itpedido.data = DateTime.Now;
                                        itpedido.quantdevolvida = 0;
                                        itpedido.quantconferida = Convert.ToDouble(quantidade);
                                        itpedido.quantvendida = 0;
                                        itpedido.quantalterada = 0;
                                        itpedido.quantbrinde =0;
                                        itpedido.novoremarcacao = "SIM";
                                        itpedido.descricaoproduto = descprodnovo;
                                        itpedido.codbarrasgrade = codbarras;
                                        itpedido.prioridadelista = 1;

                                        con19.Insert(itpedido);
                                        con19.Dispose();
                                    }
                                }
                                con4.Dispose();

                            }
                        }
                        con.Dispose();
                    }
                }
                con2.Dispose(); ;
            }

            // descricaoproduto is "%" whenever a grade row matched the barcode. Otherwise the
            // original text filters by description, and a text of one or two characters matches
            // every item.
            using (SQLiteConnection con = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                con.CreateTable<Conexao.itenspedido>();
                if (descricaoproduto.Length > 2)
                {
                    descprod = "%" + descricaoproduto + "%";
                }
                else
                {
                    descprod = "%%%";
                }
                string sqlitemconferencia = "";
                // Both orders sort by prioridadelista first, so the priority-1 item comes ahead of
                // items demoted to 2.
                if (OrdemItensNoPedido == "ITEM")
                {
                    sqlitemconferencia = "select * from itenspedido as i where i.idpedido = ? and i.descricaoproduto like ? order by i.prioridadelista, i.iditemfirebird, i.descricaoproduto";
                }
                else
                {
                    sqlitemconferencia = "select * from itenspedido as i where i.idpedido = ? and i.descricaoproduto like ? order by i.prioridadelista, i.descricaoproduto";

                }
                    List<Conexao.itenspedido> itens = con.Query<Conexao.itenspedido>(sqlitemconferencia, codigopedido, descprod).ToList();
                string ent, bri;
                // Short column titles for phones and longer ones for tablets.
                if(tamanhotela == "tablet")
                {
                    ent = "Ent";
                    bri = "Bri";
                }
                else
                {
                    ent = "E";
                    bri = "B";
                }
                foreach (Conexao.itenspedido item in itens)
                {
                    // After a scan cor is "Orange", which neither branch matches, so the first row
                    // stays orange. cor then resets to "#GhostWhite" and the next row gets
                    // "#E2ECF8". Without a scan the first row is "#E2ECF8".
                    if (cor == "#E2ECF8")
                    {
                        cor = "#GhostWhite";
                    }
                    else if (cor == "#GhostWhite")
                    {
                        cor = "#E2ECF8";
                    }

                    // Money values use the current culture's currency format. The total is
                    // confirmed quantity times unit price, so 4 x 2.50 shows as 10.00 in that
                    // format.
                    ItemsDaLista.Add(new ProdutosConfirmacao
                    {
                        codigobarras = item.codbarrasgrade,
                        DescricaoProduto = item.descricaoproduto,
                        QuantEnviada = item.quantidade.ToString(),
                        Brinde = item.quantbrinde.ToString(),
                        QuantConfirmada = item.quantconferida.ToString(),
                        CorFundo = cor,
                        valorunitatio = item.valorunit.ToString("C"),
                        total = (item.quantconferida * item.valorunit).ToString("C"),
                        iditem = item.Id.ToString(),
                        TituloBri = bri, 
                        TituloEnt = ent
                    });

                    // Resets after the orange first row, so the grey alternation resumes from the
                    // second row.
                    if (cor == "Orange")
                    {
                        cor = "#GhostWhite";
                    }
                }
            }
        }
    }
}
