/*
 * Loads one order item from the local SQLite database, shows its product description and quantity,
 * and lets the user save a quantity as either delivered or given away. The constructor reads the
 * item by id, keeps its order id, and looks up the product whose idprodutofirebird matches the
 * item's product id. On confirm, the checked radio button decides which columns change. The item
 * row is read again by id, updated, and then a MainPage is inserted under this page before the
 * order confirmation or closing tab is pushed with the order id and client name.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace SysaVan
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CadBrinde : ContentPage
    {
        string iditemselecionado, nomedoclientenopedido;
        string idpedido;
        string origemitem;
        Conexao con = new Conexao();
        public CadBrinde(string iditem, string nomecliente, string origem)
        {
            InitializeComponent();
            origemitem = origem;
            iditemselecionado = iditem;
            nomedoclientenopedido = nomecliente;
            // This default stays visible when no item row matches the id, or when the item's
            // product is not found, because the quantity is only copied inside the product loop.
            EditQuantidade.Text = "01";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // Every matching row is visited and each one overwrites idpedido and the labels, so if
            // several rows match, the last one's values are shown and used.
            var tableitenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where id = ?", iditemselecionado).ToList();
            foreach (var item in tableitenspedido)
            {
                string idproduto = item.idproduto.ToString();
                idpedido = item.idpedido.ToString();
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();
                var tableproduto = con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", idproduto).ToList();
                foreach (var produto in tableproduto)
                {
                    string descricaoproduto = produto.descricao;
                    labeldescricaoproduto.Text = descricaoproduto;
                    EditQuantidade.Text = item.quantconferida.ToString();
                }
            }
        }
        void focaeditquantidade(System.Object sender, System.EventArgs args)
        {
            EditQuantidade.Focus();
        }
        async void confirmarbrinde(System.Object sender, System.EventArgs args)
        {
            // The delivered path writes the typed value into both quantconferida and quantidade,
            // replacing their old values rather than adding to them.
            if (RadiButonEnt.IsChecked == true)
            {
                con.RegistraHistorico("confirmaquantidade Entregue tela CadBrinde id " + iditemselecionado + "");
                double quantidadeentregue;
                try
                {
                    // Empty or non-numeric text throws here and is handled in the catch, while
                    // null text converts to 0 and passes the checks below.
                    quantidadeentregue = Convert.ToDouble(EditQuantidade.Text);
                }
                catch
                {
                    // Text that does not parse is rejected with a warning and nothing is saved.
                    quantidadeentregue = 0;
                    await DisplayAlert("Atenção", "Quantidade Inválida!", "OK");
                    return;
                }
                // Zero is accepted and saved, and only negative values are refused.
                if (quantidadeentregue >= 0)
                {
                    con.AbrirConSqLite();
                    var existingItem = con.consqlite.Get<Conexao.itenspedido>(iditemselecionado);
                    existingItem.quantconferida = quantidadeentregue;
                    existingItem.quantidade = quantidadeentregue;
                    con.consqlite.Update(existingItem);
                    // Inserting MainPage under this page before the push leaves MainPage, this
                    // page and the tab on the navigation stack, in that order.
                    Navigation.InsertPageBefore(new MainPage(), this);
                    await Navigation.PushAsync(new TabConfirmaPedido(idpedido, nomedoclientenopedido, "0"));
                }
                else
                {
                    await DisplayAlert("Atenção", "Quantidade Não Pode Ser Negativa!", "OK");
                }
            }
            if (RadiButonBrinde.IsChecked == true)
            {
                con.RegistraHistorico("confirmaquantidade Brinde tela CadBrinde id " + iditemselecionado + "");
                double quantidadebrinde;
                try
                {
                    quantidadebrinde = Convert.ToDouble(EditQuantidade.Text);
                }
                catch
                {
                    quantidadebrinde = 0;
                    await DisplayAlert("Atenção", "Quantidade Inválida!", "OK");
                    return;
                }
                if (quantidadebrinde >= 0)
                {
                    con.AbrirConSqLite();
                    var existingItem = con.consqlite.Get<Conexao.itenspedido>(iditemselecionado);
                    double quantbrindeatual;
                    try
                    {
                        quantbrindeatual = existingItem.quantbrinde;
                    }
                    catch
                    {
                        quantbrindeatual = 0;
                    }
                    // The old giveaway amount is added back before the new one is taken off, so
                    // entering a new giveaway replaces the old one instead of stacking on it. For
                    // example, quantconferida 10, quantbrinde 2 and a new entry of 3 give 10 + 2 -
                    // 3 = 9, with quantbrinde set to 3.
                    if (origemitem == "CONFIRMACAO")
                    {
                        existingItem.quantconferida = existingItem.quantconferida + quantbrindeatual;
                        existingItem.quantconferida = existingItem.quantconferida - quantidadebrinde;
                        existingItem.quantbrinde = quantidadebrinde;
                        con.consqlite.Update(existingItem);
                        Navigation.InsertPageBefore(new MainPage(), this);
                        await Navigation.PushAsync(new TabConfirmaPedido(idpedido, nomedoclientenopedido, "0"));
                    }
                    // This branch does the same swap on quantvendida and goes to the closing tab.
                    // When origemitem is neither value, neither branch runs, so nothing is saved
                    // and the page stays open.
                    if (origemitem == "FECHAMENTO")
                    {
                        existingItem.quantvendida = existingItem.quantvendida + quantbrindeatual;
                        existingItem.quantvendida = existingItem.quantvendida - quantidadebrinde;
                        existingItem.quantbrinde = quantidadebrinde;
                        con.consqlite.Update(existingItem);
                        Navigation.InsertPageBefore(new MainPage(), this);
                        await Navigation.PushAsync(new TabFechaPedido(idpedido, nomedoclientenopedido, "0"));
                    }
                }
                else
                {
                    await DisplayAlert("Atenção", "Quantidade Não Pode Ser Negativa!", "OK");
                }
            }
        }
    }
}
