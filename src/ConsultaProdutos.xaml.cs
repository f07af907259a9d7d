/*
 * Product search page that finds products, lets the user pick one, and then, depending on a mode
 * carried in the client-name argument, either changes the product's sale price or adds it with a
 * quantity to an order or to a custom kit in the local SQLite database. Each search replaces
 * BindingContext with a new ProdutosConsultaViewModel built from upper-cased text. Tapping a
 * product stores its id and description in fields and then either prompts for a price or opens a
 * quantity popup. confirmaquantidade, ParaPedidoConfirmacao and ParaKitPersonalizado take the
 * product, grade, order and quantity from these shared fields rather than from parameters, so the
 * fields must be filled before those methods run.
 */
using System;
using System.Collections.Generic;
using SysaVan.ViewModel;
using SysaVan.Models;
using static SysaVan.Conexao;
using Matcha.BackgroundService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive.Subjects;
using SQLite;
using System.Linq;
using Rg.Plugins.Popup.Services;
namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaProdutos : ContentPage
    {
        /// <summary>
        /// Quantity to add to an order item or kit item; ParaPedidoConfirmacao and
        /// ParaKitPersonalizado read it directly.
        /// </summary>
        private int QuantParaLancar;
        /// <summary>
        /// Item number taken from the ITEM_PEDIDO counter row in the controle table by
        /// ParaPedidoConfirmacao.
        /// </summary>
        private int numeronovoitem;
        /// <summary>
        /// nomecli doubles as a mode marker: "ALTERAPRECO", "VAZIO" and "KITPERSONALIZADO" select
        /// special behaviour, and any other value is treated as a client name and passed on to
        /// TabConfirmaPedido. layouttela is "tablet" or "celular", or stays null when
        /// config_sistema has no rows.
        /// </summary>
        private string idpedidoativo, nomecli,nomeprodutoselecionado,idprodutoselecionado, idgradeselecionada, codbarras, descprod, resultadoquantidade, idkitnovo, idkitsqlite,layouttela;
        private string descricaoitemparakit, codbarrasparakit;
        /// <summary>
        /// Supplies the database path bancosqlite, the shared connection consqlite used for price
        /// changes, and RegistraHistorico.
        /// </summary>
        private Conexao classeconexao = new Conexao();
        public ConsultaProdutos(string idpedido, string nomecliente, string textopesquisa)
        {
            InitializeComponent();
            idpedidoativo = idpedido;
            nomecli = nomecliente;
            listaprodutos.IsEnabled = true;
            using (SQLite.SQLiteConnection connsqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                // CreateTable creates the table only if it is missing, so the query below does not
                // fail on a fresh database; the same pattern is repeated before every query in
                // this page.
                connsqlite.CreateTable<config_sistema>();
                var listaClientessql = connsqlite.Query<config_sistema>("select TamanhoLayout from config_sistema").ToList();
                // Every row overwrites layouttela, so the last row wins; with no rows layouttela
                // stays null and the phone-size adjustment below is skipped.
                foreach (var dados in listaClientessql)
                {
                    if (dados.TamanhoLayout == "tablet")
                    {
                        layouttela = "tablet";
                    }
                    else
                    {
                        layouttela = "celular";
                    }
                } 
            }
            if (layouttela == "celular")
            {
                editpesquisa.WidthRequest = 250;
                stackpesquisa.Padding = new Thickness(10, 0, 10, 0);
            }

            if (nomecli == "ALTERAPRECO")
            {
                btvoltarnomeframe.Text = "Voltar";
            }
            // Runs an initial search only above two characters: "ab" just focuses the entry, while
            // "abc" searches for "ABC". textopesquisa must not be null.
            if (textopesquisa.Length > 2)
            {
                BindingContext = new ProdutosConsultaViewModel(textopesquisa.ToUpper());
            }
            else
            {
                editpesquisa.Focus();
            }
        }
        /// <summary>
        /// Searches with whatever was typed, with no length limit, then clears the entry; the clear
        /// raises OnAgeTextChanged with empty text, which is below the threshold and so starts no
        /// second search.
        /// </summary>
        private void Entry_Completed(object sender, EventArgs e)
        {
            BindingContext = new ProdutosConsultaViewModel(editpesquisa.Text.ToUpper());
            editpesquisa.Text = "";
        }
        private void focaeditpesquisa(object sender, EventArgs args)
        {
            editpesquisa.Focus();
        }
        /// <summary>
        /// Live search: every change that leaves more than two characters builds a fresh view
        /// model.
        /// </summary>
        private void OnAgeTextChanged(object sender, TextChangedEventArgs e)
        {
            if (editpesquisa.Text.Length > 2)
            {
                BindingContext = new ProdutosConsultaViewModel(editpesquisa.Text.ToUpper());
            }
        }
        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            // In the special modes the page simply returns to the previous page; otherwise it is
            // replaced by the order confirmation page for idpedidoativo.
            if (nomecli == "ALTERAPRECO" || nomecli == "VAZIO" || nomecli == "KITPERSONALIZADO")
            {
                await Navigation.PopAsync();
            }
            else
            {
                    // The page removes itself before pushing, so going back from TabConfirmaPedido
                    // does not land on this search page again.
                    BindingContext = null;
                    //remove  da pilha de aplicativo xamarin a pagina atual
                    Navigation.RemovePage(this);
                    //coloca a pagina na pilha de aplicativo xamarin e sai dela
                    await Navigation.PushAsync(new TabConfirmaPedido(idpedidoativo, nomecli, "0")); ;
  
            }
        }
        /// <summary>
        /// Same search as Entry_Completed, triggered by the search button.
        /// </summary>
        private void clickbotaopesquisarproduto(object sender, EventArgs args)
        {
            //carrega os produtos na viewmodel
            BindingContext = new ProdutosConsultaViewModel(editpesquisa.Text.ToUpper());
            editpesquisa.Text = "";
        }
        /// <summary>
        /// Adds the selected product and grade to the active order: takes the next item number,
        /// looks up the price, and then either adds to an existing line for the same grade or
        /// inserts a new line.
        /// </summary>
        private async void ParaPedidoConfirmacao()
        {
            string a = "NAO";
            using (SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {

                consqlite.CreateTable<controle>();
              
                // Each counter row found is incremented and saved, and numeronovoitem ends as the
                // last row's Valor plus one; for example, a stored 10000005 becomes 10000006 and
                // that number is used for the item.
                var listaControlesql = consqlite.Query<controle>("select Id, Valor from controle where campo = 'ITEM_PEDIDO'").ToList();
                foreach (var controlesql in listaControlesql)
                {
                    a = "SIM";
                    numeronovoitem = controlesql.Valor + 1;
                    consqlite.CreateTable<controle>();
                    controle controle = consqlite.Get<controle>(controlesql.Id);
                    controle.Valor = numeronovoitem;
                    consqlite.Update(controle);
                }
                // With no counter row, one is created holding 9999999 and that same number is used
                // for this item, so the next call yields 10000000.
                if (a == "NAO")
                {
                    consqlite.CreateTable<controle>();
                    controle controle = new controle();
                    controle.Campo = "ITEM_PEDIDO";
                    controle.Valor = 9999999;
                    consqlite.Insert(controle);
                    numeronovoitem = 9999999;
                }
              //busca preço
                double buscaprecosql = 0;
                a = "NAO";
                consqlite.CreateTable<itens_carga>();
                // Rows are ordered by id_carga_firebird and the loop keeps the last one, so with
                // loads 3 and 7 the price comes from load 7.
                var ResultadoConsulta = consqlite.Query<itens_carga>("select valor_unit, id_carga_firebird, Id_produto, Id_grade from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", idprodutoselecionado, idgradeselecionada).ToList();
                foreach (var contaritenscarga in ResultadoConsulta)
                {
                    a = "SIM";
                    // The stored value is taken as it is, independent of the device culture.
                    buscaprecosql = contaritenscarga.valor_unit;
                }
                // caso não ache pesquisa na agenda produto
                if (a == "NAO")
                {
                    // Falls back to the product's own price only when no load row matched; if
                    // neither table has the product, the price stays 0.
                    consqlite.CreateTable<produto>();
                    var resposta = consqlite.Query<produto>("select * from produto where idprodutofirebird = ?", idprodutoselecionado).ToList();
                    foreach (var contaritensprod in resposta)
                    {
                        a = "SIM";
                        buscaprecosql = contaritensprod.preco;
                    }
                }

                //Grava o item e apenas atualiza a quantidade ao inves de inserir nova linha , caso o mesmo já esteja na lista
                

                consqlite.CreateTable<itenspedido>();
                // Looks for a line with the same grade in the same order; if several exist, the Id
                // of the last one is updated.
                var ResultadoConsultaItemPedido = consqlite.Query<itenspedido>("select * from itenspedido where idgrade = ? and idpedido = ?", idgradeselecionada, idpedidoativo).ToList();
                string zeroounao = "NAO";
               int codigoTabelaSqlSeJafoiLancadoNaoDuplicar =0;
                foreach (var verificapedidoatual in ResultadoConsultaItemPedido)
                {
                    zeroounao = "SIM";
                    codigoTabelaSqlSeJafoiLancadoNaoDuplicar = verificapedidoatual.Id;
                }
                //atualiza existente
                if (zeroounao == "SIM")
                {
                    consqlite.CreateTable<itenspedido>();
                    var updatedata = consqlite.Get<itenspedido>(codigoTabelaSqlSeJafoiLancadoNaoDuplicar);
                    // Both quantidade and quantconferida grow by the new amount, so an existing 4
                    // plus 3 gives 7 in each; the stored price and description are left unchanged.
                    updatedata.quantidade = updatedata.quantidade + QuantParaLancar; ;
                    updatedata.quantconferida = updatedata.quantconferida + QuantParaLancar; ;
                    consqlite.Update(updatedata);
                    await DisplayAlert("Atenção!", "Este produto já faz parte desse pedido, a quandidade será acrescentanda ao produto existente!", "OK");
                }
                //insert uma nova linha
                else
                {
                   
                        consqlite.CreateTable<gradeproduto>();
                        // The last matching grade row's barcode wins; with no match, codbarras
                        // keeps the value from an earlier call on this page.
                        var consultagradetabela = consqlite.Query<gradeproduto>("select codbarras from gradeproduto where idgradefirebird = ?", idgradeselecionada.ToString()).ToList();
                        foreach (gradeproduto itenspedidonovo in consultagradetabela)
                        {
                            codbarras = itenspedidonovo.codbarras.ToString();
                        }

                        consqlite.CreateTable<itenspedido>();
                        itenspedido itenspedido = new itenspedido();

                        // The new line is keyed by the local counter number computed above.
                        itenspedido.iditemfirebird = numeronovoitem;
                        itenspedido.idproduto = Convert.ToInt32(idprodutoselecionado);
                        itenspedido.idpedido = Convert.ToInt32(idpedidoativo);
                        itenspedido.quantidade = QuantParaLancar;
                        itenspedido.idgrade = Convert.ToInt32(idgradeselecionada);
                        itenspedido.valorunit = buscaprecosql;
                        itenspedido.data = DateTime.Now;
                        itenspedido.quantdevolvida = 0;
                        itenspedido.quantconferida = QuantParaLancar;
                        itenspedido.quantvendida = 0;
                        itenspedido.quantalterada = 0;
                        itenspedido.quantbrinde = 0;
                        itenspedido.novoremarcacao = "SIM";
                        itenspedido.descricaoproduto = nomeprodutoselecionado;
                        itenspedido.codbarrasgrade = codbarras;
                        itenspedido.prioridadelista = 2;
                        consqlite.Insert(itenspedido);


                }
                // Closes the connection before the alerts below are awaited.
                consqlite.Dispose();



                gif_aguarde.IsRunning = false;
                gif_aguarde.IsVisible = false;
                // Clearing BindingContext empties the product list once the item is registered.
                BindingContext = null;
                await DisplayAlert("Sucesso", "Produto Registrado Com Sucesso", "OK");
                editpesquisa.Focus();
            }
        }
        /// <summary>
        /// Adds the selected product to the custom kit whose identificacao_kit is 'VAZIO', with
        /// price, description and barcode resolved locally, and then opens that kit for editing.
        /// </summary>
        private async void ParaKitPersonalizado()
        {
            double valor = 0;
            //busca a tebla kit_personalizado laco pega o unico codigo vazio
            using (SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<kit_personalizados>();
                // If several kits are marked 'VAZIO' the last one is used; if none is, idkitnovo
                // and idkitsqlite keep their earlier values, and Convert.ToInt32 of a null string
                // yields 0.
                var listaCliente = consqlite.Query<kit_personalizados>("select * from kit_personalizados where identificacao_kit = 'VAZIO'").ToList();
                foreach (var dados in listaCliente)
                {
                    idkitnovo = dados.Id_kit_firebird.ToString();
                    idkitsqlite = dados.Id.ToString();
                }
                //busca o item na tablea itens carga
                string CargaItemSql = "NAO";
                consqlite.CreateTable<itens_carga>();
                // Uses the same price rule as the order path: the last load row by
                // id_carga_firebird, otherwise produto.preco, otherwise 0.
                var ResultadoConsulta = consqlite.Query<itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", idprodutoselecionado, idgradeselecionada).ToList();
                foreach (var contaritenscarga in ResultadoConsulta)
                {
                    CargaItemSql = "SIM";
                    valor = contaritenscarga.valor_unit;
                }
                // caso não ache pesquisa na agenda produto
                if (CargaItemSql == "NAO")
                {
                    consqlite.CreateTable<produto>();
                    var resposta = consqlite.Query<produto>("select * from produto where idprodutofirebird = ?", idprodutoselecionado).ToList();
                    foreach (var contaritensprod in resposta)
                    {
                        CargaItemSql = "SIM";
                        valor = contaritensprod.preco;
                    }
                }


                //busca a descrição do produto
                using (SQLiteConnection buscadescricaoproduto = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    buscadescricaoproduto.CreateTable<produto>();
                    // The description comes from a separate connection; the last matching produto
                    // row wins.
                    var listaCliente2 = buscadescricaoproduto.Query<produto>("select * from produto where idprodutofirebird = ?", idprodutoselecionado).ToList();
                    foreach (var dados in listaCliente2)
                    {
                        descricaoitemparakit = dados.descricao;
                    }
                    buscadescricaoproduto.Dispose();

                }

                //busca o codigo de barraas gradeproduto
                using (SQLiteConnection buscacodbarras = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    buscacodbarras.CreateTable<gradeproduto>();
                    // The barcode is looked up by product rather than by grade, so for a product
                    // with several grades the last grade row's barcode is stored.
                    var listaCliente3 = buscacodbarras.Query<gradeproduto>("select * from gradeproduto where idprodutofirebird = ?", idprodutoselecionado).ToList();
                    foreach (var dados in listaCliente3)
                    {
                        codbarrasparakit = dados.codbarras;
                    }
                    buscacodbarras.Dispose();

                }



                // The quantity goes through a string round trip before being parsed again; the
                // price is taken as it is.
                var varquant = QuantParaLancar.ToString();
                consqlite.CreateTable<itens_kit_personalizado>();
                itens_kit_personalizado itens_kit_personalizado = new itens_kit_personalizado();
                // Id_item_firebird starts at 0 for an item created on the device.
                itens_kit_personalizado.Id_item_firebird = Convert.ToInt32(0);
                itens_kit_personalizado.Id_kit_firebird = Convert.ToInt32(idkitnovo);
                itens_kit_personalizado.Id_produto = Convert.ToInt32(idprodutoselecionado);
                // The integer quantity is turned into a string and parsed back into a double, so 3
                // becomes "3" and then 3.0; integer text has no decimal separator for the culture
                // to affect.
                itens_kit_personalizado.quant_por_kit = Convert.ToDouble(varquant);
                itens_kit_personalizado.Id_grade = Convert.ToInt32(idgradeselecionada);
                itens_kit_personalizado.valor_unit = valor;
                // Id_kit links the item to the local kit row, while Id_kit_firebird holds the
                // kit's remote id.
                itens_kit_personalizado.Id_kit = Convert.ToInt32(idkitsqlite);
                itens_kit_personalizado.descricaoproduto = descricaoitemparakit;
                itens_kit_personalizado.codbarras = codbarrasparakit;
                consqlite.Insert(itens_kit_personalizado);
                consqlite.Dispose();

                //abre tela de edição de kit
                await Navigation.PushAsync(new CadKitPersonalizado("EDITADO", idkitnovo));
                gif_aguarde.IsRunning = false;
                gif_aguarde.IsVisible = false;

            }
        }
        /// <summary>
        /// Hides the banner that shows the last selected product.
        /// </summary>
        private void btfecharmsgUltimoProd(object sender, EventArgs args)
        {
            StackMsgUltimoProd.IsVisible = false;
        }
        /// <summary>
        /// Asks for a new sale price and writes it to every load row and to the product row of the
        /// selected product.
        /// </summary>
        private async void AlteraPrecoVendaProduto()
        {
            try
            {
                double valor = 0;
                //pergunta o novo preço de venda
                var valoralterar = await DisplayPromptAsync("Altera Preço", "Favor Informar o Novo Preço De Venda", "OK", "Cancel");
                try
                {
                    // Parsing follows the device culture: under pt-BR "12,50" gives 12.5, and text
                    // that cannot be parsed falls through to 0.
                    valor = Convert.ToDouble(valoralterar.ToString());
                }
                catch
                {
                    valor = 0;
                }

                if (valor > 0)
                {
                    // The number is written back with a dot as the decimal separator, so 12.5
                    // shown as "12,5" in pt-BR is passed as "12.5".
                    var valornovo = valor.ToString().Replace(",", ".");
                    //tabela itens_carga
                    classeconexao.AbrirConSqLite();
                    classeconexao.consqlite.CreateTable<itens_carga>();
                    // Updates valor_unit for every load row of the product, whatever its grade;
                    // the UPDATE is executed through Query.
                    classeconexao.consqlite.Query<itens_carga>("update itens_carga set valor_unit = ? where Id_produto = ?", valornovo, idprodutoselecionado);
                    //tabela produto
                    classeconexao.AbrirConSqLite();
                    classeconexao.consqlite.CreateTable<produto>();
                    classeconexao.consqlite.Query<produto>("update produto set preco = ? where idprodutofirebird = ?", valornovo, idprodutoselecionado);
                    await DisplayAlert("Sucesso!!!", "Preço Alterado", "OK");
                   await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Atenção!!!", "Falha No Preço, Não Alterado", "OK");
                }
                // History is recorded whether or not the price changed, as long as no exception
                // occurred earlier.
                classeconexao.RegistraHistorico("btalteraprecovenda produto : " + idprodutoselecionado);
            }
            catch
            {
                await DisplayAlert("Atenção!!!", "Falha No Preço, Não Alterado", "OK");
            }
        }
        /// <summary>
        /// Handles a tap on a product in the list: stores the selection and starts the price-change
        /// or quantity flow.
        /// </summary>
        public async void SelecionaProduto(object sender, ItemTappedEventArgs e)
        {

            // The tapped item must be a ProdutosConsulta; its description and id fill the shared
            // selection fields.
            var e1 = e.Item as ProdutosConsulta;

            //tratamento para a descrição do produto
            nomeprodutoselecionado = e1.DadosProduto;



            //separação do id
            idprodutoselecionado = e1.idprodutos;


            // Clearing BindingContext empties the list after a product is chosen.
            BindingContext = null;


            //mostra stack com ultimo selecionado
            StackMsgUltimoProd.IsVisible = true;
            labelmsgultimoProd.Text = nomeprodutoselecionado;

            if (nomecli == "ALTERAPRECO")
            {
                // Not awaited, so this handler returns while the price prompt is still open.
                AlteraPrecoVendaProduto();
            }
            else
            {
                // The quantity popup receives the order, the mode and the selected product.
                await PopupNavigation.Instance.PushAsync(new PopQuantProdutoRemarcacao(idpedidoativo, nomecli, idprodutoselecionado, nomeprodutoselecionado), true);
                

            }
        }
        /// <summary>
        /// Routes a chosen quantity: with exactly one grade it goes straight to the kit or order
        /// path, and with more it opens the grade selection page.
        /// </summary>
        private async void confirmaquantidade()
        {
          
                gif_aguarde.IsRunning = true;
                gif_aguarde.IsVisible = true;
                classeconexao.RegistraHistorico("SelecionaProduto tela consultaprodutos id " + idprodutoselecionado);
                //pesquisa se o codigo de barras tem mais de uma grade
                using (SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    consqlite.CreateTable<produto>();
                    // The outer loop runs once for each produto row with this id; if there is
                    // none, neither path runs.
                    List<produto> resultadoconsulta = consqlite.Query<produto>("select preco from produto where idprodutofirebird = ?", idprodutoselecionado);
                    foreach (var itemconsulta in resultadoconsulta)
                    {
                        consqlite.CreateTable<gradeproduto>();
                        List<gradeproduto> resultadoconsultagrade = consqlite.Query<gradeproduto>("select idgradefirebird from gradeproduto where idprodutofirebird = ?", idprodutoselecionado);
                        // With several grades the grade screen is pushed once and the loop stops,
                        // so only one page opens and one popup is popped.
                        foreach (var itemconsultagrade in resultadoconsultagrade)
                        {
                            // The count is the same on every pass, so the branch taken on the
                            // first pass decides the outcome.
                            int quantgrades = 0;
                            quantgrades = resultadoconsultagrade.Count;
                            idgradeselecionada = itemconsultagrade.idgradefirebird.ToString();
                            //verifica se tem mais de uma grade no produto e abre a segunda tela
                            if (quantgrades == 1)
                            {
                                // The two conditions are complementary, so exactly one of the kit
                                // and order paths runs for a single-grade product.
                                if (nomecli == "KITPERSONALIZADO")
                                {
                                    // Not awaited; with a single grade the loop has one pass, so
                                    // only one insertion starts.
                                    ParaKitPersonalizado();
                                }

                                if (nomecli != "KITPERSONALIZADO")
                                {
                                    

                                   ParaPedidoConfirmacao();
                                    
                                }
                            }
                            else
                            {
                                // The price passed on comes from the produto row in the outer
                                // loop.
                                await Navigation.PushAsync(new ConsGrade(idprodutoselecionado, idpedidoativo, nomecli, itemconsulta.preco, nomeprodutoselecionado));
                                gif_aguarde.IsRunning = false;
                                gif_aguarde.IsVisible = false;
                                // Closes the quantity popup once the grade page is on the stack;
                                // the break keeps this to one push and one pop.
                                await PopupNavigation.Instance.PopAsync(true);
                                break;
                            }


                        }
                    }
                } 
            }
        
    }
}
