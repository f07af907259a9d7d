/*
 * Asks for a quantity of one product, then writes it to the local SQLite database either as an
 * order line or as an item of a custom kit. The constructor stores the order id, client name,
 * product id and product name. Pressing Enter in the quantity entry runs confirmaquantidade, which
 * looks up the product's grades; with exactly one grade it checks the quantity and calls one of
 * the two writers, and with more grades it opens the grade selection page instead. The client name
 * doubles as a mode switch: the marker KITPERSONALIZADO picks the kit writer. Shared fields carry
 * the chosen grade, the raw quantity text and lookup results between the steps, so
 * confirmaquantidade must run before either writer.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SysaVan.Conexao;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopQuantProdutoRemarcacao : PopupPage
    {
        /// <summary>
        /// Supplies the SQLite database path (bancosqlite) and the RegistraHistorico log call used
        /// below.
        /// </summary>
        private Conexao classeconexao = new Conexao();

        /// <summary>
        /// Item number for a new order line, taken from the ITEM_PEDIDO counter in the controle
        /// table by ParaPedidoConfirmacao.
        /// </summary>
        private int numeronovoitem;
        private string codpedido;
        private string nomedocliente;
        private string codproduto;
        private string nomedoproduto;
        /// <summary>
        /// Set by confirmaquantidade from the single grade found, then used by both writers to
        /// price the item and to match or insert rows.
        /// </summary>
        private string idgradeselecionada;
        /// <summary>
        /// Raw text of the quantity entry captured in confirmaquantidade; the writers convert it to
        /// double again each time they use it.
        /// </summary>
        private string resultadoquantidade;
        private string codbarras;
        /// <summary>
        /// Firebird id and local row Id of the kit being filled, both taken from the last
        /// kit_personalizados row marked VAZIO.
        /// </summary>
        private string idkitnovo;
        private string idkitsqlite;
        private string codbarrasparakit;
        private string descricaoitemparakit;

        /// <summary>
        /// nomecliente is stored as given and later compared with KITPERSONALIZADO to choose
        /// between the order path and the kit path.
        /// </summary>
        public PopQuantProdutoRemarcacao(string idpedido, string nomecliente, string idproduto, string nomeproduto)
        {

            InitializeComponent();

            codpedido = idpedido;
            nomedocliente = nomecliente;
            codproduto = idproduto;
            nomedoproduto = nomeproduto;
            LabelNomeProduto.Text = nomedoproduto;

            // Focusing here lets the user type the quantity right away.
            EditQuantidade.Focus();
        }

        void focaeditquantidade(object sender, System.EventArgs args)
        {
            EditQuantidade.Focus();
        }

        private async void confirmaquantidade()
        {
            //Mostra imagem de carregando
            gif_aguarde.IsRunning = true;
            gif_aguarde.IsVisible = true;

            // Logs the product id in the history before any lookup.
            classeconexao.RegistraHistorico("SelecionaProduto tela consultaprodutos id " + codproduto);

            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                //Seleciona o valor do produto
                consqlite.CreateTable<Conexao.produto>();
                // Only preco is read; it goes to the grade selection page when the product has
                // several grades.
                var resultadoconsulta = consqlite.Query<Conexao.produto>("select preco from produto where idprodutofirebird = ?", codproduto).ToList();
                foreach (var dadosproduto in resultadoconsulta)
                {
                    //Seleciona a grade do produto
                    consqlite.CreateTable<Conexao.gradeproduto>();
                    var resultadoconsultagrade = consqlite.Query<Conexao.gradeproduto>("select idgradefirebird from gradeproduto where idprodutofirebird = ?", codproduto).ToList();
                    foreach (var dadosgrade in resultadoconsultagrade)
                    {
                        // The count is the same on every pass; when it is 1, the inner loop runs
                        // exactly once and idgradeselecionada holds that grade.
                        int qtdegrade = resultadoconsultagrade.Count;
                        idgradeselecionada = dadosgrade.idgradefirebird.ToString();

                        if (qtdegrade == 1)
                        {
                            double restres;
                            try
                            {
                                resultadoquantidade = EditQuantidade.Text;
                                restres = Convert.ToDouble(resultadoquantidade);
                            }
                            catch
                            {
                                restres = 0;
                            }

                            // Anything below 0.01 counts as no quantity: "0", "abc" or "0.001"
                            // show the alert and hide the spinner, while "0.5" or "3" go on.
                            if (restres < 0.01)
                            {
                                await DisplayAlert("Atenção!", "Favor escolher uma quantidade!", "OK");
                                gif_aguarde.IsRunning = false;
                                gif_aguarde.IsVisible = false;
                            }
                            else
                            {
                                // The two conditions are complementary, so exactly one writer runs
                                // for a valid quantity.
                                if (nomedocliente != "KITPERSONALIZADO")
                                {
                                    ParaPedidoConfirmacao();
                                }

                                if (nomedocliente == "KITPERSONALIZADO")
                                {
                                    ParaKitPersonalizado();
                                }

                            } // if para não passar em branco

                        } // if para passar automatico e ir direto a tela do pedido
                        else
                        {
                            // With several grades the user must choose one on ConsGrade, which
                            // receives the product, order, client marker, price and name; the
                            // popup then closes and the return stops the loop after the first
                            // grade.
                            await Navigation.PushAsync(new ConsGrade(codproduto, codpedido, nomedocliente, dadosproduto.preco, nomedoproduto));
                            gif_aguarde.IsRunning = false;
                            gif_aguarde.IsVisible = false;
                            await PopupNavigation.Instance.PopAsync(true);
                            return;

                        } // else para ir pedir para o usuario escolher a grade

                    } // for do cadastro da grade

                } // for do cadastro do preço do produto

            } // using do sqlite
        }

        /// <summary>
        /// Adds the product to order codpedido: it takes a new item number from the counter, picks
        /// a unit price from the load or the product table, then either raises the quantity of the
        /// existing line for this grade or inserts a new line, and closes the popup.
        /// </summary>
        private async void ParaPedidoConfirmacao()
        {
            string novoitem = "NAO";

            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.controle>();
                // Each matching counter row is advanced and saved before anything else, so the
                // number moves even when the quantity later merges into an existing line. Example:
                // Valor 10000004 becomes 10000005, which is used as iditemfirebird.
                var resultado1 = consqlite.Query<Conexao.controle>("select Id, Valor from controle where campo = 'ITEM_PEDIDO'").ToList();
                foreach (var dadositem in resultado1)
                {
                    novoitem = "SIM";

                    numeronovoitem = dadositem.Valor + 1;

                    consqlite.CreateTable<Conexao.controle>();
                    var consultacontrole = consqlite.Get<Conexao.controle>(dadositem.Id);
                    consultacontrole.Valor = numeronovoitem;
                    consqlite.Update(consultacontrole);
                }
                // With no counter row yet, one is created holding 9999999 and that value is used
                // for this item, so the next call yields 10000000.
                if (novoitem == "NAO")
                {
                    consqlite.CreateTable<Conexao.controle>();
                    var novoiditem = new Conexao.controle();
                    novoiditem.Campo = "ITEM_PEDIDO";
                    novoiditem.Valor = 9999999;
                    consqlite.Insert(novoiditem);
                    numeronovoitem = 9999999;
                }

                #region Busca o preco na carga conforme a grade selecionada 
                double resultfinal = 0;
                Double precoestoque = 0;
                string encontrouestoque = "NAO";
                consqlite.CreateTable<Conexao.itens_carga>();
                //Busca o preco atraves da grade somente para produtos que temos em carga, para pegar o preço de compra
                var resultado2 = consqlite.Query<Conexao.itens_carga>("select valor_unit, id_carga_firebird, Id_produto, Id_grade from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", codproduto, idgradeselecionada).ToList();
                // Load rows come ordered by id_carga_firebird, so after the loop resultfinal holds
                // the price of the last (highest id) load row.
                var resultado3 = resultado2.Count;
                foreach (var dadoscarga in resultado2)
                {
                    encontrouestoque = "SIM";
                    Double restvalorunit = dadoscarga.valor_unit;
                    // The load price is used as stored, whatever the current culture.
                    resultfinal = restvalorunit;
                    // With exactly one load row, the higher of load price and product price wins:
                    // load 3.50 and product 4.00 give 4.00; with two or more rows the last load
                    // price is used as is.
                    if (resultado3 == 1)
                    {
                        consqlite.CreateTable<Conexao.produto>();
                        var resultadoconsulta = consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", codproduto).ToList();
                        foreach (var dadosproduto in resultadoconsulta)
                        {
                            Double restpreco = dadosproduto.preco;
                            precoestoque = restpreco;
                        }

                        if (precoestoque > resultfinal)
                        {
                            resultfinal = precoestoque;
                        }
                    }
                }

                //Coloca o mesmo preço do produto
                if (encontrouestoque == "NAO")
                {
                    // No load row for this product and grade, so the product's own price is used;
                    // if the product row is also absent the price stays 0.
                    consqlite.CreateTable<Conexao.produto>();
                    var resultadoconsulta = consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", codproduto).ToList();
                    foreach (var dadosproduto in resultadoconsulta)
                    {
                        encontrouestoque = "SIM";
                        Double restpreco = dadosproduto.preco;
                        resultfinal = restpreco;
                    }
                }

                #endregion

                #region Verifica se o produto ja exite no pedido e caso sim soma a quantidade, caso nao, insere o item
                consqlite.CreateTable<Conexao.itenspedido>();
                // A line already exists when a row has the same grade and order; if several match,
                // the last one's Id is updated.
                var resultado6 = consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idgrade = ? and idpedido = ?", idgradeselecionada, codpedido).ToList();
                string jextemno = "NAO";
                int idregistrosqlite = 0;
                foreach (var dadositem in resultado6)
                {
                    jextemno = "SIM";
                    idregistrosqlite = dadositem.Id;
                }
                if (jextemno == "SIM")
                {

                    consqlite.CreateTable<Conexao.itenspedido>();
                    var consultaitem = consqlite.Get<Conexao.itenspedido>(idregistrosqlite);
                    // Both ordered and checked quantities grow by the entered amount: 2 already
                    // ordered plus 3 entered gives 5 for each.
                    consultaitem.quantidade = consultaitem.quantidade + Convert.ToDouble(resultadoquantidade);
                    consultaitem.quantconferida = consultaitem.quantconferida + Convert.ToDouble(resultadoquantidade);
                    consqlite.Update(consultaitem);
                    await DisplayAlert("Atenção!", "Este produto já faz parte desse pedido, a quandidade será acrescentanda ao produto existente!", "OK");
                }
                else
                {
                    //Seleciona o codbarras do produto
                    consqlite.CreateTable<Conexao.gradeproduto>();
                    // If several rows share the grade id, the last codbarras returned is kept.
                    var resultadoconsulta = consqlite.Query<Conexao.gradeproduto>("select codbarras from gradeproduto where idgradefirebird = ?", idgradeselecionada.ToString()).ToList();
                    foreach (var dadosproduto in resultadoconsulta)
                    {
                        codbarras = dadosproduto.codbarras.ToString();
                    }

                    //Insere o item
                    consqlite.CreateTable<Conexao.itenspedido>();
                    var novoitempedido = new Conexao.itenspedido();
                    novoitempedido.iditemfirebird = numeronovoitem;
                    novoitempedido.idproduto = Convert.ToInt32(codproduto);
                    novoitempedido.idpedido = Convert.ToInt32(codpedido);
                    novoitempedido.quantidade = Convert.ToDouble(resultadoquantidade);
                    novoitempedido.idgrade = Convert.ToInt32(idgradeselecionada);
                    novoitempedido.valorunit = resultfinal;
                    novoitempedido.data = DateTime.Now;
                    novoitempedido.quantdevolvida = 0;
                    novoitempedido.quantconferida = Convert.ToDouble(resultadoquantidade);
                    novoitempedido.quantvendida = 0;
                    novoitempedido.quantalterada = 0;
                    novoitempedido.quantbrinde = 0;
                    // Marks the line as added from this screen, alongside prioridadelista 2; sold,
                    // returned, changed and gift quantities start at 0.
                    novoitempedido.novoremarcacao = "SIM";
                    novoitempedido.descricaoproduto = nomedoproduto;
                    novoitempedido.codbarrasgrade = codbarras;
                    novoitempedido.prioridadelista = 2;
                    consqlite.Insert(novoitempedido);
                }
                #endregion

                gif_aguarde.IsRunning = false;
                gif_aguarde.IsVisible = false;
                // Clears the binding before the popup is removed from the popup stack.
                BindingContext = null;
                await PopupNavigation.Instance.PopAsync(true);
                consqlite.Dispose();
            }
        }

        /// <summary>
        /// Adds the product to the custom kit marked VAZIO: it prices the item from the load or the
        /// product table, reads the product description and a barcode, inserts a kit item row, then
        /// opens the kit page in edit mode and closes the popup.
        /// </summary>
        private async void ParaKitPersonalizado()
        {
            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.kit_personalizados>();
                // If several kits are marked VAZIO, the last row returned supplies both ids.
                var resultado1 = consqlite.Query<Conexao.kit_personalizados>("select * from kit_personalizados where identificacao_kit = 'VAZIO'").ToList();
                foreach (var dadoskitnovo in resultado1)
                {
                    idkitnovo = dadoskitnovo.Id_kit_firebird.ToString();
                    idkitsqlite = dadoskitnovo.Id.ToString();
                }

                #region Busca o preco na carga conforme a grade selecionada 
                double resultfinal = 0;
                string encontrouestoque = "NAO";
                consqlite.CreateTable<Conexao.itens_carga>();
                //Busca o preco atraves da grade somente para produtos que temos em carga, para pegar o preço de compra
                var resultado2 = consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", codproduto, idgradeselecionada).ToList();
                // Unlike the order path, the last load row's price is taken with no comparison to
                // the product price.
                foreach (var dadoscarga in resultado2)
                {
                    encontrouestoque = "SIM";
                    resultfinal = dadoscarga.valor_unit;
                }

                //Coloca o mesmo preço do produto
                if (encontrouestoque == "NAO")
                {
                    consqlite.CreateTable<Conexao.produto>();
                    var resultadoconsulta = consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", codproduto).ToList();
                    foreach (var dadosproduto in resultadoconsulta)
                    {
                        encontrouestoque = "SIM";
                        resultfinal = dadosproduto.preco;
                    }
                }

                #endregion

                // The description and barcode are read through their own short-lived connections
                // while consqlite stays open for the insert.
                using (SQLite.SQLiteConnection consqlite2 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite2.CreateTable<Conexao.produto>();
                    var resultadoconsulta = consqlite2.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", codproduto).ToList();
                    foreach (var dadosproduto in resultadoconsulta)
                    {
                        descricaoitemparakit = dadosproduto.descricao;
                    }
                    consqlite2.Dispose();
                } // using do sqlite2

                using (SQLite.SQLiteConnection consqlite4 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    //Seleciona o codbarras do produto
                    consqlite4.CreateTable<Conexao.gradeproduto>();
                    // The barcode is looked up by product, not by the selected grade, so it comes
                    // from the last grade row of the product.
                    var resultadoconsulta = consqlite4.Query<Conexao.gradeproduto>("select * from gradeproduto where idprodutofirebird = ?", codproduto).ToList();
                    foreach (var dadosproduto in resultadoconsulta)
                    {
                        codbarrasparakit = dadosproduto.codbarras;
                    }
                    consqlite4.Dispose();
                } // using do sqlite4

                // The kit price is used as read, the same as on the order path.
                var resultadoquantidadeparakit = resultadoquantidade;

                consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                var novoitemkitpersonalizado = new Conexao.itens_kit_personalizado();
                // The kit item gets Firebird id 0 and is linked both to the kit's Firebird id and
                // to its local Id.
                novoitemkitpersonalizado.Id_item_firebird = Convert.ToInt32(0);
                novoitemkitpersonalizado.Id_kit_firebird = Convert.ToInt32(idkitnovo);
                novoitemkitpersonalizado.Id_produto = Convert.ToInt32(codproduto);
                novoitemkitpersonalizado.quant_por_kit = Convert.ToDouble(resultadoquantidadeparakit);
                novoitemkitpersonalizado.Id_grade = Convert.ToInt32(idgradeselecionada);
                novoitemkitpersonalizado.valor_unit = resultfinal;
                novoitemkitpersonalizado.Id_kit = Convert.ToInt32(idkitsqlite);
                novoitemkitpersonalizado.descricaoproduto = descricaoitemparakit;
                novoitemkitpersonalizado.codbarras = codbarrasparakit;
                consqlite.Insert(novoitemkitpersonalizado);

                consqlite.Dispose();

                // CadKitPersonalizado receives EDITADO and the local kit Id, and the popup closes
                // after the page is pushed.
                await Navigation.PushAsync(new CadKitPersonalizado("EDITADO", idkitsqlite));
                gif_aguarde.IsRunning = false;
                gif_aguarde.IsVisible = false;
                await PopupNavigation.Instance.PopAsync(true);
            }
        } // ParaKitPersonalizado()

        private void Entry_Completed(object sender, System.EventArgs e)
        {
            // confirmaquantidade is async void, so this handler returns before the lookups and any
            // alert finish.
            confirmaquantidade();
        }

        private async void clickbotaovoltar(object sender, System.EventArgs args)
        {
            // Closes the popup without saving anything.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
