/*
 * A Xamarin.Forms page where the user types a quantity for one order item and books it as
 * returned, as free or as delivered, then goes back to the order-closing tabs. The constructor
 * reads the local SQLite config to decide whether the delivered option is shown. It then loads the
 * item row to get its order id and its product description. Confirming, by the button or by
 * finishing the entry, runs ConfirmaQuant. That method rereads the item's current quantities,
 * applies the rule of the checked option and writes the item row; the delivered option also draws
 * down quant_nao_reg_ped on a matching itens_carga row. A SIM/NAO flag set along the way decides
 * whether the page is replaced or stays open.
 */
namespace SysaVan {
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class QuantManualDevOuBrinde : global::Xamarin.Forms.ContentPage {

        /// <summary>
        /// Id of the itenspedido row being edited, used as the primary key for every Get and Update
        /// on this page.
        /// </summary>
        private string iditemselecionado;
        
        /// <summary>
        /// Either "SIM" or "NAO". SIM lets ConfirmaQuant close the page after its checks, while NAO
        /// keeps the page open and re-enables the confirm button.
        /// </summary>
        private string liberadofechartela;
        
        private string nomedoclientenopedido;
        
        /// <summary>
        /// Order id taken from the item row in the constructor and passed back to TabFechaPedido;
        /// it stays null if no item row matched.
        /// </summary>
        private string idpedido;
        
        /// <summary>
        /// Grade id of the item, read in ConfirmaQuant and used only to find the itens_carga row in
        /// the delivered branch.
        /// </summary>
        private string idgrade;
        
        /// <summary>
        /// Parsed entry value; text that cannot be parsed, including blank text, becomes 0.
        /// </summary>
        private double quantidadedigitada;
        
        /// <summary>
        /// Snapshot of the item's returned quantity, taken at the start of each confirmation. With
        /// the next three fields it is the base for every branch's arithmetic.
        /// </summary>
        private double quantatualdev;
        
        private double quantatualbrinde;
        
        /// <summary>
        /// Read from quantconferida. It is the upper bound in the return and free branches and the
        /// lower bound in the delivered branch.
        /// </summary>
        private double quantatualentregue;
        
        private double quantatualvendido;
        
        /// <summary>
        /// Supplies the SQLite path and the history log; each query here opens its own connection
        /// on con.bancosqlite.
        /// </summary>
        Conexao con = new Conexao();
        
        public QuantManualDevOuBrinde(string iditem, string nomecliente) {
            // Turns on the experimental RadioButton control, which has to happen before
            // InitializeComponent builds the XAML that uses it.
            Device.SetFlags(new string[] {
                        "RadioButton_Experimental"});
            this.InitializeComponent();
            iditemselecionado = iditem;
            nomedoclientenopedido = nomecliente;
            using (SQLite.SQLiteConnection objqueryconfigsistema = new SQLite.SQLiteConnection(con.bancosqlite, true))
            {
                objqueryconfigsistema.CreateTable<Conexao.config_sistema>();
                var linkobjqueryconfigsistema = objqueryconfigsistema.Query<Conexao.config_sistema>("select * from config_sistema", new object[0]);
                var listalinkobjqueryconfigsistema = linkobjqueryconfigsistema.ToList();
                // Each config row overwrites the visibility, so the last row decides; with no rows
                // the delivered option keeps its XAML visibility.
                foreach (var linhalinkobjqueryconfigsistema in listalinkobjqueryconfigsistema)
                {
                    if (linhalinkobjqueryconfigsistema.Usa_QuantTotalCargaNova == "SIM")
                    {
                        RadiButonEntregue.IsVisible = true;
                    }
                    else
                    {
                        RadiButonEntregue.IsVisible = false;
                    }
                }
                objqueryconfigsistema.Dispose();
            }
            SQLite.SQLiteConnection objquery = new SQLite.SQLiteConnection(con.bancosqlite, true);
            string localidprodutofirebird;
            try
            {
                objquery.CreateTable<Conexao.itenspedido>();
                // If no item matches, the description label keeps its XAML text and idpedido stays
                // null.
                var linkobjquery = objquery.Query<Conexao.itenspedido>("select * from itenspedido where id = ?", iditemselecionado);
                var listalinkobjquery = linkobjquery.ToList();
                foreach (var linhalinkobjquery in listalinkobjquery)
                {
                    localidprodutofirebird = linhalinkobjquery.idproduto.ToString();
                    idpedido = linhalinkobjquery.idpedido.ToString();
                    using (SQLite.SQLiteConnection objqueryproduto = new SQLite.SQLiteConnection(con.bancosqlite, true))
                    {
                        objqueryproduto.CreateTable<Conexao.produto>();
                        // The product is matched by its idprodutofirebird column against the
                        // item's idproduto, not by the SQLite id; if several rows match, the last
                        // description is shown.
                        var linkobjqueryproduto = objqueryproduto.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", localidprodutofirebird);
                        var listalinkobjqueryproduto = linkobjqueryproduto.ToList();
                        foreach (var linhalinkobjqueryproduto in listalinkobjqueryproduto)
                        {
                            string localdescricao = linhalinkobjqueryproduto.descricao;
                            labeldescricaoproduto.Text = localdescricao;
                            EditQuantidade.Text = "";
                        }
                        objqueryproduto.Dispose();
                    }
                }
                objquery.Dispose();
            }
            finally
            {
                if ((objquery != null))
                {
                    ((System.IDisposable)(objquery)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// Pressing return in the entry confirms in the same way as the button.
        /// </summary>
        private void Entry_Completed(object sender, System.EventArgs e) {
            ConfirmaQuant();
        }
        
        /// <summary>
        /// Leaves without saving. Both buttons are disabled first so repeated taps cannot push
        /// several order pages while navigation is pending; then this page is swapped for
        /// TabFechaPedido of the same order.
        /// </summary>
        async void clickbotaovoltar(object sender, System.EventArgs args) {
            btvoltar.IsEnabled = false;
            btvoltarnomeframe.IsEnabled = false;
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new TabFechaPedido(idpedido, nomedoclientenopedido, "0"));
        }
        
        void focaeditquantidade(object sender, System.EventArgs args) {
            EditQuantidade.Focus();
        }
        
        /// <summary>
        /// Checks the typed amount, applies the rule of the checked option, and then either closes
        /// the page or leaves it open for correction.
        /// </summary>
        async void ConfirmaQuant() {
            // Stays disabled for the whole run, including the awaited alerts, so a second tap
            // cannot start a parallel update. It is re-enabled at the end only when the flag is
            // NAO.
            btconfirmarframe.IsEnabled = false;
            // Starts as SIM, so with no option checked nothing is written and the page still
            // closes.
            liberadofechartela = "SIM";
            try
            {
                // Blank text throws FormatException and is caught, so an empty entry counts as 0
                // and passes the non-negative check.
                quantidadedigitada = Convert.ToDouble(EditQuantidade.Text);
            }
            catch
            {
                quantidadedigitada = 0;
            }
            if (quantidadedigitada >= 0)
            {
                con.RegistraHistorico("confirmaquantidade tela QuantManualDevOuBrinde id " + iditemselecionado);
                using (SQLite.SQLiteConnection objqueryitenspedido = new SQLite.SQLiteConnection(con.bancosqlite, true))
                {
                    objqueryitenspedido.CreateTable<Conexao.itenspedido>();
                    // The quantities are reread on every confirmation rather than kept from the
                    // constructor, so they include any earlier save of this item. If no row
                    // matches, the fields keep their previous values.
                    var linkobjqueryitenspedido = objqueryitenspedido.Query<Conexao.itenspedido>("select * from itenspedido where Id = ?", iditemselecionado);
                    var listalinkobjqueryitenspedido = linkobjqueryitenspedido.ToList();
                    foreach (var linhalinkobjqueryitenspedido in listalinkobjqueryitenspedido)
                    {
                        try
                        {
                            quantatualdev = linhalinkobjqueryitenspedido.quantdevolvida;
                        }
                        catch
                        {
                            quantatualdev = 0;
                        }
                        try
                        {
                            quantatualbrinde = linhalinkobjqueryitenspedido.quantbrinde;
                        }
                        catch
                        {
                            quantatualbrinde = 0;
                        }
                        try
                        {
                            quantatualentregue = linhalinkobjqueryitenspedido.quantconferida;
                        }
                        catch
                        {
                            quantatualentregue = 0;
                        }
                        try
                        {
                            quantatualvendido = linhalinkobjqueryitenspedido.quantvendida;
                        }
                        catch
                        {
                            quantatualvendido = 0;
                        }
                        idgrade = linhalinkobjqueryitenspedido.idgrade.ToString();
                    }
                    objqueryitenspedido.Dispose();
                }
                // The three option checks are separate ifs that all read the same snapshot, and
                // each of them may set the flag.
                if (RadiButonDev.IsChecked == true)
                {
                    SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(con.bancosqlite, true);
                    try
                    {
                        // Returned and free amounts are taken from the delivered amount and the
                        // rest becomes sold. For example, delivered 10, free 2 and typed 3 give
                        // sold 5 and returned 3; typed 9 gives -1 and is refused.
                        double dtotal = (quantatualentregue - quantidadedigitada - quantatualbrinde);
                        if (dtotal >= 0)
                        {
                            consqlite.CreateTable<Conexao.itenspedido>();
                            // Fetches by primary key, so the row must still exist under
                            // iditemselecionado.
                            Conexao.itenspedido itemdoPedido = consqlite.Get<Conexao.itenspedido>(iditemselecionado);
                            itemdoPedido.quantvendida = dtotal;
                            itemdoPedido.quantdevolvida = quantidadedigitada;
                            consqlite.Update(itemdoPedido);
                            liberadofechartela = "SIM";
                        }
                        else
                        {
                            await this.DisplayAlert("Atenção", "Favor Verificar Quantidades!", "OK");
                            liberadofechartela = "NAO";
                        }
                        consqlite.Dispose();
                    }
                    finally
                    {
                        if ((consqlite != null))
                        {
                            ((System.IDisposable)(consqlite)).Dispose();
                        }
                    }
                }
                if (RadiButonBrinde.IsChecked == true)
                {
                    // Mirrors the return branch with the roles swapped. For example, delivered 10,
                    // returned 3 and typed 2 give sold 5 and free 2; typed 8 gives -1 and shows
                    // the alert.
                    double dtotal = (quantatualentregue - quantatualdev - quantidadedigitada);
                    SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(con.bancosqlite, true);
                    try
                    {
                        if (dtotal >= 0)
                        {
                            consqlite.CreateTable<Conexao.itenspedido>();
                            Conexao.itenspedido itemdoPedido = consqlite.Get<Conexao.itenspedido>(iditemselecionado);
                            itemdoPedido.quantvendida = dtotal;
                            itemdoPedido.quantbrinde = quantidadedigitada;
                            consqlite.Update(itemdoPedido);
                            liberadofechartela = "SIM";
                        }
                        else
                        {
                            await this.DisplayAlert("Atenção", "Quantidade Não Pode Ser Maior Que a Confirmada!", "OK");
                            liberadofechartela = "NAO";
                        }
                        consqlite.Dispose();
                    }
                    finally
                    {
                        if ((consqlite != null))
                        {
                            ((System.IDisposable)(consqlite)).Dispose();
                        }
                    }
                }
                if (RadiButonEntregue.IsChecked == true)
                {
                    // Both stay 0 when no carga row qualifies, which leads to the refusal at the
                    // end of this branch.
                    double dquantnaoregped = 0;
                    int idlocalcarga = 0;
                    using (SQLite.SQLiteConnection objqueryitenscarga = new SQLite.SQLiteConnection(con.bancosqlite, true))
                    {
                        objqueryitenscarga.CreateTable<Conexao.itens_carga>();
                        var linkobjqueryitenscarga = objqueryitenscarga.Query<Conexao.itens_carga>("select * from itens_carga where Id_grade = ?", idgrade);
                        var listalinkobjqueryitenscarga = linkobjqueryitenscarga.ToList();
                        // Only rows with a positive quant_nao_reg_ped count. When several do, the
                        // last one read supplies both the amount and the row id used for the later
                        // update.
                        foreach (var linhalinkobjqueryitenscarga in listalinkobjqueryitenscarga)
                        {
                            if (linhalinkobjqueryitenscarga.quant_nao_reg_ped > 0)
                            {
                                dquantnaoregped = linhalinkobjqueryitenscarga.quant_nao_reg_ped;
                                idlocalcarga = linhalinkobjqueryitenscarga.Id;
                            }
                        }
                        objqueryitenscarga.Dispose();
                    }
                    if (dquantnaoregped > 0)
                    {
                        double dtotalliberado = 0;
                        // The accepted range runs from the current delivered amount up to that
                        // amount plus the available quant_nao_reg_ped. For example, delivered 10
                        // with 4 available accepts 10 to 14.
                        dtotalliberado = quantatualentregue + dquantnaoregped;
                        if (quantidadedigitada <= dtotalliberado)
                        {
                            // Lower bound: this branch can raise the delivered amount but never
                            // reduce it.
                            if (quantidadedigitada >= quantatualentregue)
                            {
                                using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(con.bancosqlite, true))
                                {
                                    consqlite.CreateTable<Conexao.itenspedido>();
                                    Conexao.itenspedido itemdoPedido = consqlite.Get<Conexao.itenspedido>(iditemselecionado);
                                    // quantconferida and quantidade are both set to the typed
                                    // amount, so the item's quantity follows what was delivered.
                                    itemdoPedido.quantconferida = quantidadedigitada;
                                    itemdoPedido.quantidade = quantidadedigitada;
                                    // Returned is zeroed and sold set to the typed amount less the
                                    // free quantity, so any earlier return on this item is discarded
                                    // rather than recalculated.
                                    itemdoPedido.quantdevolvida = 0;
                                    itemdoPedido.quantvendida = quantidadedigitada - itemdoPedido.quantbrinde;
                                    consqlite.Update(itemdoPedido);
                                    consqlite.Dispose();
                                }
                                double dtotalusado = 0;
                                // Only the increase over the previous delivered amount is taken
                                // from the carga row. For example, raising 10 to 12 uses 2 and
                                // leaves 4 - 2 = 2.
                                dtotalusado = (quantidadedigitada - quantatualentregue);
                                using (SQLite.SQLiteConnection consqlitee = new SQLite.SQLiteConnection(con.bancosqlite, true))
                                {
                                    consqlitee.CreateTable<Conexao.itens_carga>();
                                    // Fetched by the id kept from the scan above, so this is the
                                    // same row whose amount set the upper bound.
                                    Conexao.itens_carga itenscarregados = consqlitee.Get<Conexao.itens_carga>(idlocalcarga);
                                    itenscarregados.quant_nao_reg_ped = (itenscarregados.quant_nao_reg_ped - dtotalusado);
                                    consqlitee.Update(itenscarregados);
                                    consqlitee.Dispose();
                                }
                                liberadofechartela = "SIM";
                            }
                            else
                            {
                                await this.DisplayAlert("Atenção", "Quantidade Inferior Permitida!", "OK");
                                liberadofechartela = "NAO";
                            }
                        }
                        else
                        {
                            await this.DisplayAlert("Atenção", "Quantidade Superior Permitida!", "OK");
                            liberadofechartela = "NAO";
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Atenção", "Ação Negada Para Esse Produto!", "OK");
                        liberadofechartela = "NAO";
                    }
                }
                if (liberadofechartela == "SIM")
                {
                    // MainPage is inserted below this page before it is removed. After the push
                    // the stack ends with MainPage and then TabFechaPedido, so going back from the
                    // tabs lands on MainPage.
                    Navigation.InsertPageBefore(new MainPage(), this);
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new TabFechaPedido(idpedido, nomedoclientenopedido, "0"));
                }
            }
            else
            {
                // Never reached from a blank or unparsable entry, which becomes 0; only an
                // explicitly negative number ends here.
                await this.DisplayAlert("Atenção", "Quantidade Não Pode Ser Negativa!", "OK");
                liberadofechartela = "NAO";
            }
            // On NAO the page stays open and the confirm button comes back so the user can correct
            // the amount; on SIM the page has already been removed.
            if (liberadofechartela == "NAO")
            {
                btconfirmarframe.IsEnabled = true;
            }
        }
        
        /// <summary>
        /// Confirm button handler; runs the same logic as completing the entry.
        /// </summary>
        private void confirmaquantidade(object sender, System.EventArgs args) {
            ConfirmaQuant();
        }
    }
}
