/*
 * Lets the user build a custom kit of products in a local SQLite database, either by starting a
 * new kit or by reopening an existing one. The constructor sets three shared values: the kit
 * number in idkitnovo, the local row id in idkitsqlite and the load id in idcargausar. Every later
 * step reads them. Barcode searches add item rows under these ids, a re-import replaces the kit's
 * items with ones fetched as JSON from a web server, and confirming gives the kit a name. After
 * each change the page rebuilds its view model from idkitnovo, so the item list is read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FirebirdSql.Data.FirebirdClient;
using Newtonsoft.Json;
using System.Net.Http;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadKitPersonalizado : ContentPage
    {
        /// <summary>
        /// Shared SQLite helper. Each step calls AbrirConSqLite and CreateTable before querying, so
        /// the tables exist even in a fresh database.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// One HttpClient, reused for every re-import request this page makes.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Kit number shared by item rows and the view model. For a new kit it comes from the
        /// ID_KIT_NOVO counter; for an existing kit it comes from its Id_kit_firebird column.
        /// </summary>
        string idkitnovo;
        /// <summary>
        /// Primary key of the kit's row in kit_personalizados. It finds the row on confirmation and
        /// is stored as Id_kit on items added by barcode.
        /// </summary>
        string idkitsqlite;
        string layouttela;
        /// <summary>
        /// Seller id and server address are filled in by reimportarkit just before
        /// reimportaritenskit builds its URL from them.
        /// </summary>
        string IdVendedor;
        string DominioPadrao;
        /// <summary>
        /// Kit number taken by registrakitnovo: the counter value plus one.
        /// </summary>
        int numeronovokit;
        /// <summary>
        /// Load whose itens_carga rows receive the items created during a re-import. Only the
        /// existing-kit branch of the constructor sets it, so a new kit keeps zero.
        /// </summary>
        int idcargausar;
        public CadKitPersonalizado(string status, string idkit)
        {
            InitializeComponent();
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var minhaconfig = con.consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema").ToList();
            // When there are several config rows, the last one decides the layout. With no rows,
            // layouttela stays null and the phone adjustments below are not applied.
            foreach (var conf in minhaconfig)
            {
                if (conf.TamanhoLayout == "tablet")
                {
                    layouttela = "tablet";
                }
                else
                {
                    layouttela = "celular";
                }
            }
            // The phone layout narrows the search box and pads its container.
            if (layouttela == "celular")
            {
                EditPesquisaproduto.WidthRequest = 250;
                stackpesquisa.Padding = new Thickness(10, 0, 10, 0);
            }
            // "NOVO" creates a fresh kit row. Any other status loads the kit whose local Id equals
            // idkit; if no row matches, all three ids keep their defaults.
            if (status == "NOVO")
            {
                registrakitnovo();
            }
            else
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.kit_personalizados>();
                var dadosdokitpersonalizadosqlite = con.consqlite.Query<Conexao.kit_personalizados>("select * from kit_personalizados where Id = ?", idkit).ToList();
                foreach (var dados in dadosdokitpersonalizadosqlite)
                {
                    idkitnovo = dados.Id_kit_firebird.ToString();
                    idkitsqlite = dados.Id.ToString();
                    idcargausar = dados.Id_carga;
                }
            }
            // Index 0 selects barcode search and any other index selects description search, both
            // in Entry_Completed and in pesquisaprodutokit.
            picker.SelectedIndex = 0;
            this.BindingContext = new ViewModel.CadKitPersonalizadoConsultaViewModel(idkitnovo);
        }
        /// <summary>
        /// Pressing Enter in the search box runs the same search as the search button.
        /// </summary>
        private void Entry_Completed(object sender, EventArgs e)
        {
            if (picker.SelectedIndex == 0)
            {
                consultaporcodbarras();
            }
            else
            {
                consultapordescricao();
            }
        }        
        /// <summary>
        /// Takes the next kit number and creates placeholder kit rows marked 'VAZIO'. Example: with
        /// the counter at 10000003, the new kit gets 10000004 and the counter is saved as 10000004.
        /// </summary>
        private void registrakitnovo()
        {            
            string resultado = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.controle>();
            var valorcontrolekitintegrado = con.consqlite.Query<Conexao.controle>("select * from controle where campo = 'ID_KIT_NOVO'").ToList();
            // Each ID_KIT_NOVO row is read, incremented and written back; with a single row, the
            // counter advances by exactly one.
            foreach (var controlekit in valorcontrolekitintegrado)
            {
                resultado = "SIM";
                int numeroanteriorkit = controlekit.Valor + 1;
                numeronovokit = numeroanteriorkit;
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                var dadosattkitcontrole = con.consqlite.Get<Conexao.controle>(controlekit.Id);
                dadosattkitcontrole.Valor = numeronovokit;
                con.consqlite.Update(dadosattkitcontrole);                
            }            
            // On first run no counter row exists, so one is inserted with 9999999 and that number
            // is used as is. The next new kit then gets 10000000.
            if (resultado == "NAO")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                Conexao.controle nc = new Conexao.controle();
                nc.Campo = "ID_KIT_NOVO";
                nc.Valor = 9999999;
                con.consqlite.Insert(nc);                
                numeronovokit = 9999999;
            }                       
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.kit_personalizados>();
            // Placeholders from kits that were never confirmed still carry 'VAZIO' and are removed
            // here. Confirming a kit replaces that mark, so confirmed kits survive this delete.
            con.consqlite.Query<Conexao.kit_personalizados>("delete from kit_personalizados where identificacao_kit = 'VAZIO'");
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.carga>();
            var cargausar = con.consqlite.Query<Conexao.carga>("select * from carga where Status = 'DIGITADO'").ToList();
            // One placeholder with the same kit number is inserted for each load in status
            // 'DIGITADO'. If there is no such load, nothing is inserted and idkitnovo and
            // idkitsqlite stay null.
            foreach (var usarcarga in cargausar)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.kit_personalizados>();
                Conexao.kit_personalizados km = new Conexao.kit_personalizados();
                km.Id_kit_firebird = numeronovokit;
                km.vincular_cliente = "NAO";
                km.identificacao_kit = "VAZIO";
                km.Id_carga = usarcarga.Id_firebird;
                km.Id_cliente = 0;
                con.consqlite.Insert(km);
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.kit_personalizados>();
                var lastlocknkit = con.consqlite.Query<Conexao.kit_personalizados>("select * from kit_personalizados where identificacao_kit = 'VAZIO'").ToList();
                // The ids come from the last 'VAZIO' row the query returns, and that row is
                // treated as the kit just created.
                foreach (var lastkit in lastlocknkit)
                {
                    idkitnovo = (lastkit.Id_kit_firebird).ToString();
                    idkitsqlite = (lastkit.Id).ToString();
                }
            }            
        }

        public async void SelecionaItem(object sender, ItemTappedEventArgs e) { 
        }
        /// <summary>
        /// Disables the button and shows the spinner, then runs the import once, one second later,
        /// on the main thread. Returning false stops the timer from repeating.
        /// </summary>
        private void reimportarkit(object sender, EventArgs args)
        {
            btreimportarkit.IsEnabled = false;
            gif_aguarde.IsRunning = true;
            try
            {
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IdVendedor = "0";
                        DominioPadrao = "https://vendas.example";
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.config_sistema>();
                        // The seller id starts at "0" and the address at a default. Each config
                        // row overwrites the seller id, and its cloud domain replaces the address
                        // only when it is longer than five characters, so the last row wins.
                        var minhaconfig = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList();
                        foreach (var conf in minhaconfig)
                        {
                            IdVendedor = (conf.id_vendedor).ToString();
                            if (conf.DominioNuvem?.Length > 5)
                            {
                                DominioPadrao = conf.DominioNuvem;
                            }
                        }                        
                        reimportaritenskit(idkitnovo);
                    });
                    return false;
                });
            }
            catch
            {
            }
        }
        /// <summary>
        /// Replaces the kit's local items with the ones the server lists for this seller.
        /// </summary>
        private async void reimportaritenskit(string CodDoKit)
        {
            // The request names only the seller, so the response may cover several kits. Rows are
            // kept only when their IdKit text equals CodDoKit.
            string link = DominioPadrao + "/gerajsonitenskitpersonanovo.php?id=" + IdVendedor;
            string content;
            try
            {
                content = await _client.GetStringAsync(link);
            }
            catch (Exception)
            {
                // If the request fails, the spinner stops and the button is enabled again before
                // the alert, and no local rows are changed.
                gif_aguarde.IsRunning = false;
                btreimportarkit.IsEnabled = true;
                await this.DisplayAlert("Atenção!!!", "Falha Ao Importar Itens Kit Personalizado Novo", "OK");
                return;
            }
            // A body holding the literal text "null" means there is nothing to import; the local
            // items are kept and an alert is shown.
            if (content != "null")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                // All existing items of this kit are deleted before the new ones are inserted, so
                // a re-import replaces the items rather than adding to them.
                con.consqlite.Query<Conexao.itens_kit_personalizado>("delete from itens_kit_personalizado where Id_kit_firebird = ?", CodDoKit);

                var jsonresult = JsonConvert.DeserializeObject<List<ImportarNuvem.ItensKitPersonalizadoJsonNovo>>(content);
                foreach (var data in jsonresult)
                {
                    if (CodDoKit == (data.IdKit))
                    {
                        // The unit price is found in up to three steps. First, an existing load
                        // item in a 'DIGITADO' load. Otherwise, a new load item for a product
                        // already known locally. Otherwise, a new product, grade and load item.
                        double valorprodutoprecarregado = 0;
                        string tempcarga = "NAO";
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itens_carga>();
                        // Rows come ordered by load id and each one overwrites the price, so the
                        // item from the highest-numbered 'DIGITADO' load sets it. For example,
                        // loads 5 and 8 at 2.0 and 3.0 give 3.0.
                        var ittport = con.consqlite.Query<Conexao.itens_carga>("select i.* from itens_carga as i inner join carga as c on c.Id_firebird = i.id_carga_firebird where i.Id_produto = ? and i.Id_grade = ? and c.Status = 'DIGITADO' order by i.id_carga_firebird", data.IdProduto, data.IdGrade).ToList();
                        foreach (var iitt in ittport)
                        {
                            tempcarga = "SIM";
                            valorprodutoprecarregado = iitt.valor_unit;
                        }
                        // If the product is known locally but is in no 'DIGITADO' load, a load
                        // item is added to idcargausar with the server's price and quantity.
                        if (tempcarga == "NAO")
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.produto>();
                            var itex = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", data.IdProduto).ToList();
                            foreach (var grd in itex)
                            {
                                tempcarga = "SIM";
                                con.AbrirConSqLite();
                                con.consqlite.CreateTable<Conexao.itens_carga>();
                                Conexao.itens_carga km = new Conexao.itens_carga();
                                string valoritempedidos = (data.preco).ToString().Replace(".", ",");
                                string quantitempedidos = (data.QuantPorKit).ToString().Replace(".", ",");
                                km.Id_firebird = Convert.ToInt32(data.IdItens);
                                km.Id_produto = Convert.ToInt32(data.IdProduto);
                                km.quant_na_Carga = Convert.ToDouble(quantitempedidos);
                                km.Id_grade = Convert.ToInt32(data.IdGrade);
                                km.valor_unit = Convert.ToDouble(valoritempedidos);
                                km.id_carga_firebird = idcargausar;
                                con.consqlite.Insert(km);

                                con.AbrirConSqLite();
                                con.consqlite.CreateTable<Conexao.itens_carga>();
                                // The price is then read again from itens_carga across loads of
                                // any status, ordered by load id. The row with the highest load id
                                // wins, which may not be the row just inserted.
                                var ittprc = con.consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", data.IdProduto, data.IdGrade).ToList();
                                foreach (var itc in ittprc) { valorprodutoprecarregado = itc.valor_unit; }
                            }
                        }
                        // If the product is unknown locally, the product, its grade (with the
                        // server's barcode and size) and a load item are all created from the JSON
                        // row.
                        if(tempcarga == "NAO")
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.produto>();
                            Conexao.produto itid = new Conexao.produto();
                            itid.idprodutofirebird = Convert.ToInt32(data.IdProduto);
                            itid.descricao = data.descricaoprod;
                            itid.preco = Convert.ToDouble((data.preco).ToString().Replace(".", ","));
                            itid.unidade = "UN";
                            try { itid.refproduto = (data.IdProduto); } catch { }
                            con.consqlite.Insert(itid);

                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.gradeproduto>();
                            var igrade = new Conexao.gradeproduto();
                            igrade.idprodutofirebird = Convert.ToInt32(data.IdProduto);
                            igrade.tamanhoprod = data.tamanhoprod;
                            igrade.idcor = 0;
                            igrade.codbarras = data.codbarras;
                            igrade.idgradefirebird = Convert.ToInt32(data.IdGrade);
                            con.consqlite.Insert(igrade);

                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.itens_carga>();
                            Conexao.itens_carga km = new Conexao.itens_carga();
                            string valoritempedidos = (data.preco).ToString().Replace(".", ",");
                            string quantitempedidos = (data.QuantPorKit).ToString().Replace(".", ",");
                            km.Id_firebird = Convert.ToInt32(data.IdItens);
                            km.Id_produto = Convert.ToInt32(data.IdProduto);
                            km.quant_na_Carga = Convert.ToDouble(quantitempedidos);
                            km.Id_grade = Convert.ToInt32(data.IdGrade);
                            km.valor_unit = Convert.ToDouble(valoritempedidos);
                            km.id_carga_firebird = idcargausar;
                            con.consqlite.Insert(km);

                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.itens_carga>();
                            var ittprc = con.consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", data.IdProduto, data.IdGrade).ToList();
                            foreach (var itc in ittprc) { valorprodutoprecarregado = itc.valor_unit; }
                        }
                        // The kit item stores the price found above, or zero if no step found one,
                        // together with the server's quantity per kit.
                        string valoritempedido = (valorprodutoprecarregado).ToString();
                        string quantitempedido = (data.QuantPorKit).ToString().Replace(".", ",");
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                        Conexao.itens_kit_personalizado ib = new Conexao.itens_kit_personalizado();
                        ib.Id_item_firebird = Convert.ToInt32(data.IdItens);
                        ib.Id_kit_firebird = Convert.ToInt32(data.IdKit);
                        ib.Id_produto = Convert.ToInt32(data.IdProduto);
                        ib.quant_por_kit = Convert.ToDouble(quantitempedido);
                        ib.Id_grade = Convert.ToInt32(data.IdGrade);
                        ib.valor_unit = Convert.ToDouble(valoritempedido);
                        ib.codbarras = data.codbarras;
                        ib.descricaoproduto = data.descricaoprod;
                        con.consqlite.Insert(ib);
                    }
                }
                // Runs only after every matching row has been inserted.
                reconsultaritenspedido();
            }
            else
            {
                gif_aguarde.IsRunning = false;
                await this.DisplayAlert("Atenção!!!", "Falha Ao Importar Itens Kit Personalizado Novo", "OK");
            }
        }
        /// <summary>
        /// Stops the spinner, reports that the import finished and rebuilds the view model so the
        /// list shows the imported items.
        /// </summary>
        private async void reconsultaritenspedido()
        {
            gif_aguarde.IsRunning = false;
            await this.DisplayAlert("Atenção!!!", "Importação Finalizada!", "OK");
            this.BindingContext = new ViewModel.CadKitPersonalizadoConsultaViewModel(idkitnovo);
        }
        private void pesquisaprodutokit(object sender, EventArgs args)
        {
            if (picker.SelectedIndex == 0)
            {
                consultaporcodbarras();
            }
            else
            {
                consultapordescricao();
            }
        }
        /// <summary>
        /// Puts MainPage below this page and removes this page, so going back from the kit list
        /// lands on MainPage.
        /// </summary>
        private async void voltar(object sender, EventArgs args)
        {
            con.AtivaTempoOcioso();
            Navigation.InsertPageBefore(new MainPage(), this);
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new ConsultaKitsPersonalizados("CONSKITS", "0"));
        }
        /// <summary>
        /// Cancelling the name prompt returns null and leaves the kit unchanged. An empty name is
        /// accepted.
        /// </summary>
        private async void clickbotaoconfirmarkit(object sender, EventArgs args)
        {
            string resultadonomekit = await DisplayPromptAsync("Identificação Do Kit", "Favor Informar a Identificação Do Kit", "OK", "Cancel", null, -1, null, "");
            if (resultadonomekit != null)
            {
                string UtilizacaoUnica = "NAO";
                // Only "Sim" marks the kit for single use; "Não" or Cancel leaves "NAO".
                string action = await DisplayActionSheet("Kit de utilização única?", "Cancel", null, "Sim", "Não");
                if (action == "Sim")
                {
                    UtilizacaoUnica = "SIM";
                }
                con.RegistraHistorico("clickbotaoconfirmarkit tela CadKitPersonalizado Identificacao " + resultadonomekit);
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.kit_personalizados>();
                // Replacing the 'VAZIO' mark keeps the row safe from the delete in
                // registrakitnovo. If idkitsqlite is null or no row matches, nothing is saved, but
                // the page still moves on to MainPage.
                var dadosdokit = idkitsqlite != null ? con.consqlite.Find<Conexao.kit_personalizados>(idkitsqlite) : null;
                if (dadosdokit != null)
                {
                    dadosdokit.identificacao_kit = resultadonomekit;
                    dadosdokit.utilizacao_unica = UtilizacaoUnica;
                    con.consqlite.Update(dadosdokit);
                }
                con.AtivaTempoOcioso();
                await Navigation.PushAsync(new MainPage());
            }
        }
        /// <summary>
        /// Opens the product search filtered by the typed text. The rebind runs once the push
        /// finishes, not when that page closes.
        /// </summary>
        private async void consultapordescricao()
        {
            await this.Navigation.PushAsync(new ConsultaProdutos("0", "KITPERSONALIZADO", EditPesquisaproduto.Text));
            this.BindingContext = new ViewModel.CadKitPersonalizadoConsultaViewModel(idkitnovo);
        }
        /// <summary>
        /// Adds one kit item for each product whose grade barcode equals the search text, asking
        /// for a quantity each time.
        /// </summary>
        private async void consultaporcodbarras()
        {            
            // Only the first six characters of the code are used, and they are parsed as an int to
            // drop leading zeros. Example: "0012345678" becomes "001234", then 1234, then "1234".
            // With non-digits in those six characters, they are searched as typed. Codes shorter
            // than six characters are searched as typed.
            if (EditPesquisaproduto.Text != null && EditPesquisaproduto.Text.Length >= 6)
            {
                EditPesquisaproduto.Text = EditPesquisaproduto.Text.Substring(0, 6);
                if (int.TryParse(EditPesquisaproduto.Text, out int convertcod))
                {
                    EditPesquisaproduto.Text = convertcod.ToString();
                }
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.gradeproduto>();
            // A barcode shared by several grades or products prompts once per match, and each
            // accepted answer adds its own item.
            var query = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where codbarras = ?", EditPesquisaproduto.Text).ToList();
            foreach (var gradeedit in query)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                var query2 = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", gradeedit.idprodutofirebird.ToString()).ToList();
                foreach (var produto in query2)
                {
                    string resultado = await DisplayPromptAsync(produto.descricao, "Favor Informar a Quantidade", "OK", "Cancel", null, -1, null, "");
                    // Cancel skips the product. The text entered is parsed with the current
                    // culture, and text that is not a number also skips the product.
                    if (resultado != null && double.TryParse(resultado, out _))
                    {
                        double valoritemprecarregado = 0;
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itens_carga>();
                        // As in the import, the load item with the highest load id, of any status,
                        // sets the price. The price is zero when the product is in no load.
                        var ittprc = con.consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", produto.idprodutofirebird, gradeedit.idgradefirebird).ToList();
                        foreach (var itc in ittprc) 
                        { 
                            valoritemprecarregado = itc.valor_unit; 
                        }
                        string valoritempedido = (valoritemprecarregado).ToString();
                        string quantitempedido = resultado;
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
                        Conexao.itens_kit_personalizado ib = new Conexao.itens_kit_personalizado();
                        // Items added here have no server item id, so Id_item_firebird is 0. They
                        // are linked both by kit number and by local kit row id, and
                        // Convert.ToInt32 turns a null id into 0.
                        ib.Id_item_firebird = Convert.ToInt32(0);
                        ib.Id_kit_firebird = Convert.ToInt32(idkitnovo);
                        ib.Id_produto = Convert.ToInt32(produto.idprodutofirebird);
                        ib.quant_por_kit = Convert.ToDouble(quantitempedido);
                        ib.Id_grade = Convert.ToInt32(gradeedit.idgradefirebird);
                        ib.valor_unit = Convert.ToDouble(valoritempedido);
                        ib.Id_kit = Convert.ToInt32(idkitsqlite);
                        ib.codbarras = gradeedit.codbarras;
                        ib.descricaoproduto = produto.descricao;
                        con.consqlite.Insert(ib);

                        // Clearing and refocusing the box readies it for the next scan, and the
                        // rebind shows the new item.
                        EditPesquisaproduto.Text = "";
                        EditPesquisaproduto.Focus();
                        this.BindingContext = new ViewModel.CadKitPersonalizadoConsultaViewModel(idkitnovo);
                    }
                }
            }
        }
    }
}
