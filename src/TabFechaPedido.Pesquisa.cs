/*
 * Drives product search and return or give-away entry on the order-closing tabbed page. Letter
 * buttons, description searches and barcode scans each replace the page's BindingContext with a
 * new ProdutosFechamentoViewModel built from the selected order codpedidoselecionado, a search
 * value, layouttela, a mode string and a quantity string, and each one hides or shows the five
 * alfabeto panels as it goes. A scanned code either goes straight to
 * consultaprodutofechamentoporcodigobarras with quantity "1", or, when AbreTelaQuantPorBipe is
 * "SIM", first shows the product name and a quantity entry whose completion calls that same
 * method. Other handlers open item-quantity pages, return to MainPage, total the customer's unpaid
 * receivables from local SQLite tables, and share text.
 */
using Rg.Plugins.Popup.Extensions;
using SysaVan.Models;
using SQLite;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    public partial class TabFechaPedido : TabbedPage
    {
        /// <summary>
        /// Filters the closing list by the letter O. It hides the alphabet panels, rebuilds the
        /// view model for the selected order with "O" as the search value, and clears the search
        /// entry.
        /// </summary>
        void pesquisaprodutofechamentoLetra_O(object sender, EventArgs args)
        {
            // All five alfabeto panels are hidden while a filtered list is shown; only a
            // successful barcode match in consultaprodutofechamentoporcodigobarras turns them back
            // on.
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            // The letter goes in as the search value with mode "inicio". The same constructor is
            // called with "codigo" for barcodes and "" for descriptions elsewhere in this file, so
            // the fourth argument selects how the view model reads the second.
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "O", layouttela, "inicio", "1");
            // Clearing the entry means the next scan or typed search starts from an empty field
            // rather than being appended to old text.
            EditPesquisaproduto.Text = "";
        }
        /// <summary>
        /// This handler and the ten after it, through Z, repeat the O handler with only the letter
        /// changed. A change to one of them usually needs the same change in all twelve.
        /// </summary>
        void pesquisaprodutofechamentoLetra_P(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "P", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_Q(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "Q", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_R(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "R", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_S(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "S", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_T(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "T", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_U(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "U", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_V(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "V", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_W(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "W", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_X(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "X", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        void pesquisaprodutofechamentoLetra_Y(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "Y", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }
        /// <summary>
        /// The last letter handler. The alphabet stops at Z, and no handler here covers digits or
        /// other characters.
        /// </summary>
        void pesquisaprodutofechamentoLetra_Z(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "Z", layouttela, "inicio", "1");
            EditPesquisaproduto.Text = "";
        }

        /// <summary>
        /// Checks a scanned code against the items of the selected order and rebinds the list in
        /// "codigo" mode when the requested quantity fits. First the raw code is normalised to the
        /// form stored in itenspedido.codbarrasgrade. Then the first matching item is read for the
        /// order. A beep and a message are shown instead when the item has too little sold quantity
        /// or is not found.
        /// </summary>
        void consultaprodutofechamentoporcodigobarras(string codigobarras, string quantporcodigo)
        {
            // Any quantity that cannot be parsed becomes 0. For example, "abc" or "" gives 0, and
            // the check further down then treats it like an exhausted quantity rather than
            // throwing.
            double getquantint = 0;
            try
            {
                getquantint = Convert.ToDouble(quantporcodigo);
            }
            catch
            {
                getquantint = 0;
            }

            string codigousartemp = codigobarras;
            // With the "PROPRIO" scheme, only 13-character codes are cut down. Any other length is
            // looked up exactly as scanned.
            if (TipoCodBarrasUsadoNoSistema == "PROPRIO")
            {
                if (codigousartemp.Length == 13)
                {
                    // Substring throws if CodBarrasProprioInicio + CodBarrasProprioQuantCopiar
                    // exceeds 13, and Convert.ToInt64 throws on non-digits; neither is caught here.
                    codigousartemp = codigousartemp.Substring
                       (CodBarrasProprioInicio, CodBarrasProprioQuantCopiar);
                    // Round-tripping through long drops leading zeros, e.g. "000123" becomes "123",
                    // so stored codes must be kept without leading zeros.
                    long numberx2 = Convert.ToInt64(codigousartemp);
                    codigousartemp = numberx2.ToString();
                }
            }
            else
            {
                // In the other scheme, codes shorter than 6 characters are looked up unchanged.
                // Codes of 6 or more are either the 13-character case or trimmed to their first 6
                // characters.
                if (codigousartemp.Length >= 6)
                {
                    if (codigousartemp.Length == 13)
                    {
                        // A 13-character code keeps the 11 characters after the first, e.g.
                        // "7891234567895" gives "89123456789", read as a long.
                        codigousartemp = codigousartemp.Substring(1, 11);
                        long numberx2 = Convert.ToInt64(codigousartemp);
                        codigousartemp = numberx2.ToString();
                    }
                    else
                    {
                        // For a code of any length from 6 upward other than 13, only the first six
                        // characters are kept and read as an int. For example, "0012345" gives
                        // "001234" and then "1234".
                        codigousartemp = codigousartemp.Substring(0, 6);
                        int numberx2 = Convert.ToInt32(codigousartemp);
                        codigousartemp = numberx2.ToString();
                    }
                }
            }
            // Holds "SIM" once an item with a positive idproduto is found. It decides after the
            // connection closes whether the not-found message is shown.
            var verificax = "NAO";
            // A fresh connection is opened on the shared database path and is closed when the
            // using block ends. The UI changes below run while it is still open.
            using (SQLite.SQLiteConnection conexaosqlite3 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                int getidproduto = 0;
                double quantvendida = 0;
                // CreateTable makes sure the itenspedido table exists before it is queried, so a
                // first run on an empty database returns no rows instead of failing on a missing
                // table.
                conexaosqlite3.CreateTable<Conexao.itenspedido>();
                var listaprodutos2 = conexaosqlite3.Query<Conexao.itenspedido>
                  ("select Id, codbarrasgrade, idpedido, idproduto, quantvendida from itenspedido " +
                   "where idpedido = ? and codbarrasgrade = ? order by idpedido, codbarrasgrade", codpedidoselecionado, codigousartemp).ToList();

                // Only the first row matching the order and code is used. If there are duplicate
                // rows for the same code, the rest are ignored.
                var resultado2 = listaprodutos2.FirstOrDefault();
                if (resultado2 != null)
                {
                    getidproduto = resultado2.idproduto;
                    quantvendida = resultado2.quantvendida;

                }
                // An item counts as found only when its idproduto is above 0. A missing row leaves
                // getidproduto at 0 and falls through to the not-found message.
                if (getidproduto > 0)
                {
                    verificax = "SIM";
                    // The requested quantity must be positive and no more than what is sold on the
                    // item. For example, sold 5 with "3" passes, sold 2 with "3" fails, and a
                    // parsed 0 always fails.
                    if ((quantvendida >= getquantint) && (getquantint > 0))
                    {
                        alfabeto.IsVisible = true;
                        alfabeto01.IsVisible = true;
                        alfabeto02.IsVisible = true;
                        alfabeto03.IsVisible = true;
                        alfabeto04.IsVisible = true;
                        // The original quantity string is passed on, not the parsed number,
                        // together with the normalised code and mode "codigo".
                        BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, codigousartemp, layouttela, "codigo", quantporcodigo);
                        EditPesquisaproduto.Text = "";

                        // The focus call is queued on the main thread instead of run inline, so
                        // the entry takes focus after the current handler and the rebinding
                        // finish, ready for the next scan.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(
                            () =>
                            {
                                EditPesquisaproduto.Focus();
                            });

                    }
                    else
                    {
                        // Codes of length 0 or 1 give no message and no change. This branch only
                        // reports codes longer than one character.
                        if (codigousartemp.Length > 1)
                        {
                            player.Play();
                            StackMsgErroCodigo.IsVisible = true;
                            // The normalised code, not the raw scan, is shown after the message,
                            // so the user sees the value that was looked up.
                            labelmsgerro.Text = "Quantidade Máxima Atingida! " + codigousartemp;
                            alfabeto.IsVisible = false;
                            alfabeto01.IsVisible = false;
                            alfabeto02.IsVisible = false;
                            alfabeto03.IsVisible = false;
                            alfabeto04.IsVisible = false;
                            EditPesquisaproduto.Text = "";
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                                () =>
                                {
                                    EditPesquisaproduto.Focus();
                                });
                        }
                    }


                }
            }
            // The not-found path runs after the connection is disposed. As in the quantity branch,
            // it stays silent for codes of one character or fewer.
            if ((verificax == "NAO") && (codigousartemp.Length > 1))
            {
                player.Play();
                StackMsgErroCodigo.IsVisible = true;
                labelmsgerro.Text = "Código Não Localizado! " + codigousartemp;
                alfabeto.IsVisible = false;
                alfabeto01.IsVisible = false;
                alfabeto02.IsVisible = false;
                alfabeto03.IsVisible = false;
                alfabeto04.IsVisible = false;
                EditPesquisaproduto.Text = "";
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        EditPesquisaproduto.Focus();
                    });
            }
        }


        /// <summary>
        /// Asks for a quantity for the named product, then looks up the grade id for barcode
        /// IDUsar. It moves one unit from quantvendida to quantdevolvida on that grade's item in
        /// order codpedido.
        /// </summary>
        async void TelaQuandAdicao(string NomeProdutoUsar, string IDUsar, string codpedido)
        {
            string resultado = await DisplayPromptAsync(NomeProdutoUsar, "Favor Digite Quant. Adicionar",
            "OK", "Cancel", null, -1, Keyboard.Numeric, "");

            string consulta1 = "select idgradefirebird from gradeproduto where codbarras = ? order by codbarras";
            using (SQLite.SQLiteConnection conexaosqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
            {
                // If no gradeproduto row matches the barcode, this stays 0 and the update below is
                // filtered on idgrade = 0.
                int idprodutox = 0;
                conexaosqlite.CreateTable<Conexao.gradeproduto>();
                var listaprodutos = conexaosqlite.Query<Conexao.gradeproduto>(consulta1, IDUsar).ToList();

                var resultado3 = listaprodutos.FirstOrDefault();
                if (resultado3 != null)
                {
                    idprodutox = resultado3.idgradefirebird;
                }
                // The update goes through the shared classeconexao.consqlite connection, opened by
                // AbrirConSqLite, and not through the local conexaosqlite used for the lookup.
                classeconexao.AbrirConSqLite();
                classeconexao.consqlite.CreateTable<Conexao.itenspedido>();
                // Each call changes the row by exactly one unit in each column, whatever was typed
                // at the prompt.
                classeconexao.consqlite.Query<Conexao.itenspedido>("update itenspedido set quantdevolvida = (quantdevolvida + 1), quantvendida = (quantvendida - 1) where idgrade = " + idprodutox.ToString() + " and idpedido = ?", codpedido);

                conexaosqlite.Dispose();
            }
        }

        /// <summary>
        /// Opens the manual quantity page for one item id, passing the customer name of the current
        /// order. It is the same page the item tap opens.
        /// </summary>
        async void AbreTelaQuant(string IdItemUsar)
        {
            await Navigation.PushAsync(new QuantManualDevOuBrinde(IdItemUsar, nomeclientenopedido));
        }

        /// <summary>
        /// Handles the search button for barcodes. When AbreTelaQuantPorBipe is "SIM", it looks up
        /// the product name for the raw scanned code and opens the quantity panel. Otherwise it
        /// checks the code at once with quantity "1".
        /// </summary>
        void pesquisaprodutofechamentocodigo(object sender, EventArgs args)
        {
            string codigobarras = EditPesquisaproduto.Text;
            if (AbreTelaQuantPorBipe == "SIM")
            {
                // An empty entry does nothing in quantity mode. No lookup runs and no panel opens.
                if (codigobarras.Length > 0)
                {
                    // The defaults "0" and "VAZIO" apply when the code has no gradeproduto row.
                    // The produto query then uses id 0, and the panel shows "VAZIO" if that finds
                    // nothing.
                    string strnomeprod = "0";
                    string nomeprod = "VAZIO";
                    // This lookup uses the code exactly as typed, not the normalised form that
                    // consultaprodutofechamentoporcodigobarras builds later.
                    string consulta11 = "select idprodutofirebird, idgradefirebird from gradeproduto where codbarras = ? order by codbarras";
                    using (SQLite.SQLiteConnection conexaosqlite1 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conexaosqlite1.CreateTable<Conexao.gradeproduto>();
                        var listaprodutos1 = conexaosqlite1.Query<Conexao.gradeproduto>(consulta11, codigobarras).ToList();

                        var resultado31 = listaprodutos1.FirstOrDefault();
                        if (resultado31 != null)
                        {
                            strnomeprod = resultado31.idprodutofirebird.ToString();
                        }

                        string consulta1 = "select idprodutofirebird, descricao from produto where idprodutofirebird = " + strnomeprod;
                        using (SQLite.SQLiteConnection conexaosqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            conexaosqlite.CreateTable<Conexao.produto>();
                            var listaprodutos = conexaosqlite.Query<Conexao.produto>(consulta1).ToList();

                            var resultado3 = listaprodutos.FirstOrDefault();
                            if (resultado3 != null)
                            {
                                nomeprod = resultado3.descricao;
                            }
                            conexaosqlite.Dispose();
                        }
                        conexaosqlite1.Dispose();
                    }
                    // EditPesquisaproduto is not cleared on this path, because
                    // Entry_Completed_Adicao reads the barcode back from it once the quantity is
                    // entered.
                    StackAddQuantProd.IsVisible = true;
                    labeladdnomeprod.Text = nomeprod;
                    Editaddquant.Text = "";
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(
                        () =>
                        {
                            Editaddquant.Focus();
                        });
                }
            }
            else
            {
                consultaprodutofechamentoporcodigobarras(codigobarras, "1");
            }
        }
        /// <summary>
        /// Runs when the quantity entry is completed. It hides the panel, then checks the barcode
        /// still held in EditPesquisaproduto using the typed quantity, which may fail to parse and
        /// become 0.
        /// </summary>
        void Entry_Completed_Adicao(object sender, EventArgs e)
        {
            StackAddQuantProd.IsVisible = false;
            consultaprodutofechamentoporcodigobarras(EditPesquisaproduto.Text, Editaddquant.Text);
        }

        /// <summary>
        /// Same flow as pesquisaprodutofechamentocodigo, but it reads the code from the entry that
        /// raised the Completed event instead of from EditPesquisaproduto by name.
        /// </summary>
        void Entry_Completed_Cod(object sender, EventArgs e)
        {
            string codigobarras = ((Entry)sender).Text;

            if (AbreTelaQuantPorBipe == "SIM")
            {
                if (codigobarras.Length > 0)
                {
                    string strnomeprod = "0";
                    string nomeprod = "VAZIO";
                    string consulta11 = "select idprodutofirebird, idgradefirebird from gradeproduto where codbarras = ? order by codbarras";
                    using (SQLite.SQLiteConnection conexaosqlite1 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conexaosqlite1.CreateTable<Conexao.gradeproduto>();
                        var listaprodutos1 = conexaosqlite1.Query<Conexao.gradeproduto>(consulta11, codigobarras).ToList();

                        var resultado31 = listaprodutos1.FirstOrDefault();
                        if (resultado31 != null)
                        {
                            strnomeprod = resultado31.idprodutofirebird.ToString();
                        }

                        string consulta1 = "select idprodutofirebird, descricao from produto where idprodutofirebird = " + strnomeprod;
                        using (SQLite.SQLiteConnection conexaosqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            conexaosqlite.CreateTable<Conexao.produto>();
                            var listaprodutos = conexaosqlite.Query<Conexao.produto>(consulta1).ToList();

                            var resultado3 = listaprodutos.FirstOrDefault();
                            if (resultado3 != null)
                            {
                                nomeprod = resultado3.descricao;
                            }
                            conexaosqlite.Dispose();

                        }
                        conexaosqlite1.Dispose();
                    }
                    StackAddQuantProd.IsVisible = true;
                    labeladdnomeprod.Text = nomeprod;
                    Editaddquant.Text = "";
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(
                        () =>
                        {
                            Editaddquant.Focus();
                        });
                }
            }
            else
            {
                consultaprodutofechamentoporcodigobarras(codigobarras, "1");
            }

        }


        /// <summary>
        /// The description search button reads EditPesquisaproduto, the same entry used for
        /// barcodes, and sends its text to the description search.
        /// </summary>
        void pesquisaprodutofechamentodescricao(object sender, EventArgs args)
        {
            string descricao = EditPesquisaproduto.Text;
            consultaprodutofechamentopordescricao(descricao);
        }

        /// <summary>
        /// Runs when a description entry is completed, using the text of whichever entry raised the
        /// event.
        /// </summary>
        void Entry_Completed_desc(object sender, EventArgs e)
        {
            string descricao = ((Entry)sender).Text;
            consultaprodutofechamentopordescricao(descricao);
        }


        /// <summary>
        /// Rebinds the list for the order with the description as the search value and an empty
        /// mode string. It also closes the quantity panel, hides the alphabet panels, clears both
        /// search entries and puts the cursor back in the barcode entry.
        /// </summary>
        void consultaprodutofechamentopordescricao(string descricao)
        {
            StackAddQuantProd.IsVisible = false;
            BindingContext = new ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, descricao, layouttela, "", "1");
            EditPesquisaprodutodesc.Text = "";
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            EditPesquisaproduto.Text = "";
            EditPesquisaproduto.Focus();
        }


        /// <summary>
        /// Opens the manual quantity page for a tapped item, but only while pedidofinalizado is not
        /// "SIM"; taps on a finalised order are ignored. The tapped item's id is stored in the
        /// field iditemselecionado before it is used.
        /// </summary>
        public async void SelecionaItemPedidoParaDevOuBrinde(object sender, ItemTappedEventArgs e)
        {

            if (pedidofinalizado != "SIM")
            {
                ProdutosFechamento itemseleciona = (e.Item as ProdutosFechamento);
                iditemselecionado = itemseleciona.iditem;

                // An empty item id gets an alert instead of navigation.
                if (iditemselecionado == "")
                {
                    await DisplayAlert("Atenção", "Favor Selecionar Um Item", "OK");
                }
                else
                {
                    await Navigation.PushAsync(new QuantManualDevOuBrinde(iditemselecionado, nomeclientenopedido));
                }
            }

        }

        /// <summary>
        /// Disabling the button before awaiting the push keeps further taps from opening more
        /// copies of the return-all page. This method does not enable it again.
        /// </summary>
        private async void devolvertodos(System.Object sender, System.EventArgs args)
        {
            btdevolvertodos.IsEnabled = false;
            await Navigation.PushAsync(new DevolverTodosItensFechamento(codpedidoselecionado, nomeclientenopedido));
        }

        /// <summary>
        /// Removes this page from the navigation stack before pushing MainPage, so it is not left
        /// underneath the new page. AtivaTempoOcioso is called between the two steps.
        /// </summary>
        private async void voltar(System.Object sender, System.EventArgs args)
        {
            Navigation.RemovePage(this);
            classeconexao.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }

        /// <summary>
        /// Totals the unpaid receivables of the selected order's customer and shows them on
        /// StackDadosPepino. It also adds totalliquidovenda into totalcompepino. Any exception is
        /// caught and ignored, which leaves the totals and the panel as they were before the call.
        /// </summary>
        void calculacontarecebercliente()
        {
            try
            {
                using (SQLite.SQLiteConnection conexaosqlite1 = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                {
                    conexaosqlite1.CreateTable<Conexao.pedido>();
                    var lista = conexaosqlite1.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado).ToList();
                    foreach (var item in lista)
                    {
                        using (SQLite.SQLiteConnection conexaosqlite1x = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                        {
                            conexaosqlite1x.CreateTable<Conexao.clientes>();
                            // pedido.idcliente is matched against the local clientes Id. The
                            // receivables query below then uses that client's idclientefirebird.
                            var lista1 = conexaosqlite1x.Query<Conexao.clientes>("select * from clientes where Id = " + item.idcliente.ToString()).ToList();
                            foreach (var item1 in lista1)
                            {
                                // Only rows whose recebido matches 'NAO' are summed. For example,
                                // unpaid values 100.00 and 50.50 give totalreceber 150.50, and
                                // with totalliquidovenda 200 totalcompepino becomes 350.50.
                                string strconsultacr = "select * from contas_receber where id_cliente_firebird = " + item1.idclientefirebird.ToString() +
                                    " and recebido like 'NAO'";
                                using (SQLite.SQLiteConnection conexaosqlite1xx = new SQLite.SQLiteConnection(classeconexao.bancosqlite))
                                {
                                    conexaosqlite1xx.CreateTable<Conexao.contas_receber>();
                                    var listacr = conexaosqlite1xx.Query<Conexao.contas_receber>(strconsultacr).ToList();

                                    // The totals are overwritten for each client row rather than
                                    // added up. If more than one order or client row matches, the
                                    // last one processed sets the displayed value.
                                    totalreceber = listacr.Sum(a => a.valor);

                                    totalcompepino = totalreceber + totalliquidovenda;

                                    if (totalreceber > 0)
                                    {
                                        // The "C" format uses the current culture's currency
                                        // symbol and decimals.
                                        labeltotalpepino.Text = totalreceber.ToString("C");
                                        StackDadosPepino.IsVisible = true;
                                    }
                                    else
                                    {
                                        StackDadosPepino.IsVisible = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Printing is switched off. The button only shows an "Inativo" alert.
        /// </summary>
        private async void clickbotaoimprimir(object sender, EventArgs args)
        {
            await DisplayAlert("Inativo!", "Inativo", "OK");
        }



        /// <summary>
        /// Sets the field espacovazio to a run of hyphens of the requested length, from 1 to 25.
        /// For example, 3 gives "---". Any other value, including 0 and 26, leaves espacovazio as
        /// the previous call left it.
        /// </summary>
        void completacomespaco(int quantidadeespaco)
        {
            if (quantidadeespaco == 1) { espacovazio = "-"; }
            if (quantidadeespaco == 2) { espacovazio = "--"; }
            if (quantidadeespaco == 3) { espacovazio = "---"; }
            if (quantidadeespaco == 4) { espacovazio = "----"; }
            if (quantidadeespaco == 5) { espacovazio = "-----"; }
            if (quantidadeespaco == 6) { espacovazio = "------"; }
            if (quantidadeespaco == 7) { espacovazio = "-------"; }
            if (quantidadeespaco == 8) { espacovazio = "--------"; }
            if (quantidadeespaco == 9) { espacovazio = "---------"; }
            if (quantidadeespaco == 10) { espacovazio = "----------"; }
            if (quantidadeespaco == 11) { espacovazio = "-----------"; }
            if (quantidadeespaco == 12) { espacovazio = "------------"; }
            if (quantidadeespaco == 13) { espacovazio = "-------------"; }
            if (quantidadeespaco == 14) { espacovazio = "--------------"; }
            if (quantidadeespaco == 15) { espacovazio = "---------------"; }
            if (quantidadeespaco == 16) { espacovazio = "----------------"; }
            if (quantidadeespaco == 17) { espacovazio = "-----------------"; }
            if (quantidadeespaco == 18) { espacovazio = "------------------"; }
            if (quantidadeespaco == 19) { espacovazio = "-------------------"; }
            if (quantidadeespaco == 20) { espacovazio = "--------------------"; }
            if (quantidadeespaco == 21) { espacovazio = "---------------------"; }
            if (quantidadeespaco == 22) { espacovazio = "----------------------"; }
            if (quantidadeespaco == 23) { espacovazio = "-----------------------"; }
            if (quantidadeespaco == 24) { espacovazio = "------------------------"; }
            if (quantidadeespaco == 25) { espacovazio = "-------------------------"; }
        }

        /// <summary>
        /// Opens the platform share sheet through Xamarin.Essentials with the given text and a
        /// fixed title. It returns a Task so callers can await the request.
        /// </summary>
        public async System.Threading.Tasks.Task CompartilharTextofechamento(string texto)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = texto,
                Title = "Compartilhando texto"
            });
        }


    }
}
