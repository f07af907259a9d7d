/*
 * Drives the order-confirmation screen against a local SQLite database: it totals the order's
 * items and the customer's commission, locks the editing controls once an order is finalized, and
 * adds products by barcode or by description. Adding works by replacing the page's BindingContext
 * with a new ProdutosConfirmacaoViewModel built from the order id, the search text and a quantity.
 * Printing has to run in order: a Bluetooth peripheral is connected, a write-only characteristic
 * is found and saved, and then text is written to it. Page fields such as codigopedido,
 * pedidofinalizado, totalvenda and impressoraconectada are shared by these handlers, and each
 * query opens its own connection and creates its table first.
 */
using Plugin.SimpleAudioPlayer;
using Shiny;
using Shiny.BluetoothLE;
using SysaVan.Models;
using SysaVan.ViewModel;
using SQLite;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SysaVan.Conexao;

namespace SysaVan
{
    public partial class TabConfirmaPedido : TabbedPage
    {
        #region TOTAIS 
        /// <summary>
        /// Recomputes the order total as the sum of quantconferida × valorunit over the order's
        /// items, then derives the commission from it. For example, items 3 × 10.50 and 1 × 4.25
        /// give 35.75, and 5% of that gives 1.7875, shown as 1.79.
        /// </summary>
        private void AtualizaTotais(object sender, EventArgs args)
        {
            using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite))
            {
                // CreateTable only creates the table when it is absent, so on a fresh database the
                // query below returns no rows instead of failing, and the total becomes 0.
                conexao.CreateTable<itenspedido>();

                var consultaitens = conexao.Query<itenspedido>("select quantconferida, valorunit from itenspedido where idpedido = ? order by idpedido", codigopedido).ToList();

                totalvenda = consultaitens.Sum(a => a.quantconferida * a.valorunit);
            }

            try
            {
                // This call sets porcentagemcomissao from the total. If it throws, the percentage
                // falls back to 0, so the commission shows as zero rather than the screen failing.
                calculaporcentagemcomissaocliente(totalvenda);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            // The commission is taken from the unrounded total, and rounding happens only
            // afterwards, so it does not build on an already rounded value.
            comissaocliente = ((porcentagemcomissao * totalvenda) / 100);
            double totalvendaliquida = (totalvenda - comissaocliente);
            totalvenda = Math.Round(totalvenda, 2);
            comissaocliente = Math.Round(comissaocliente, 2);
            totalvendaliquida = Math.Round(totalvendaliquida, 2);

            // The "C" format uses the current culture's currency symbol and decimal separator.
            labeltotalPedido.Text = totalvenda.ToString("C");
            labelcomissao.Text = comissaocliente.ToString("C");
        }
        #endregion

        #region ABAS

        private async void detalharresumo(object sender, EventArgs args)
        {
            // The button is disabled before the push is awaited, so a second tap cannot stack
            // another summary page; nothing in this method enables it again.
            btdetalharresumo.IsEnabled = false;
            await Navigation.PushAsync(new ResumoConfirmacaoPedido(codigopedido, nomeclientenopedido, totalvenda, comissaocliente));
        }

        public async void SelecionaItemPedidoParaBrinde(object sender, ItemTappedEventArgs e)
        {
            // Taps do nothing once the order is finalized; otherwise the tapped item's id is
            // stored in iditemselecionado for later use.
            if (pedidofinalizado != "SIM")
            {
                ProdutosConfirmacao itemselecionado = e.Item as ProdutosConfirmacao;
                iditemselecionado = itemselecionado.iditem;

                if (iditemselecionado == "")
                {
                    await DisplayAlert("Atenção", "Favor Selecionar Um Item", "OK");
                }
            }
        }

        #endregion

        /// <summary>
        /// Decides whether the order is finalized, meaning its current status differs from the
        /// status it had when imported. If it is, the method switches the page to read-only with
        /// printing.
        /// </summary>
        private void verificaliberacao(string idpedidoparaverificar)
        {
            // The flag is reset first, so an order with no matching row counts as not finalized.
            // If several rows match, the last one decides.
            pedidofinalizado = "NAO";

            using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite))
            {
                conexao.CreateTable<pedido>();

                foreach (var pedido in conexao.Query<pedido>("select idpedidofirebird, idcliente, status, origem_ao_importar from pedido where idpedidofirebird = ?", idpedidoparaverificar).ToList())
                {
                    idclientesqlite = pedido.idcliente.ToString();

                    if (pedido.status != pedido.origem_ao_importar)
                    {
                        pedidofinalizado = "SIM";
                    }
                    else
                    {
                        pedidofinalizado = "NAO";
                    }
                }
            }

            // Only the finalized case changes visibility; for "NAO" the controls keep whatever
            // state they already have.
            if (pedidofinalizado == "SIM")
            {
                btimprimirframe.IsVisible = true;
                btimprimircompartilhar.IsVisible = true;
                framebtconfirmarpedido.IsVisible = false;
                btremarcarprod.IsVisible = false;

                BtAbreDadosCliente.IsVisible = false;
                BtAlterarCliente.IsVisible = false;
                BtAddProdMenu.IsVisible = false;
                BtAddKitPersonal.IsVisible = false;
                BtExcluirpEdido.IsVisible = false;
                // The code search's frame, with its entry and search icon.
                ((View)EditPesquisaproduto.Parent.Parent).IsVisible = false;
                startDatePicker.IsEnabled = false;
            }
        }

        Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // Resources are looked up under the "SysaVan.Sons." prefix, so "bip.mp3" becomes
            // "SysaVan.Sons.bip.mp3". GetManifestResourceStream returns null when no resource has
            // that name.
            return assembly.GetManifestResourceStream("SysaVan.Sons." + filename);
        }

        private async void msgpermissaoremarcarnegada()
        {
            await DisplayAlert("Atenção!", "Produto não faz parte do pedido, Sem Acesso Para Remarcar", "OK");
        }

        #region Duas formas de add
        /// <summary>
        /// Confirms the quantity typed after a scan. It hides the quantity panel, then either adds
        /// the scanned code with the typed quantity or beeps and warns.
        /// </summary>
        private void Entry_Completed_AdicaoNovo(object sender, EventArgs e)
        {
            StackAddQuantProdNovo.IsVisible = false;

            double quantidadeporbipe = 0;

            try
            {
                quantidadeporbipe = Convert.ToDouble(EditaddquantNovo.Text);
            }
            catch
            {
                quantidadeporbipe = 0;
            }

            if (quantidadeporbipe > 0)
            {
                pesquisaprodutoconfirmacaoporcodigo(EditPesquisaproduto.Text, EditaddquantNovo.Text);
            }
            else
            {
                player.Play();
                DisplayAlert("Atenção", "Favor verificar a quantidade!", "OK");
            }
        }

        private void Entry_Completed_Cod(object sender, EventArgs e)
        {
            var data = ((Entry)sender).Text;

            // With AbreTelaQuantPorBipe set to "SIM", a scan first shows the product name and asks
            // for a quantity. Otherwise the scanned code is added at once with quantity "1".
            if (AbreTelaQuantPorBipe == "SIM")
            {
                // Empty input does nothing in this mode.
                if (data.Length > 0)
                {
                    // These defaults stay in place when the barcode or its product is not found,
                    // so the panel then shows "VAZIO".
                    string idproduto = "0";
                    string descricao = "VAZIO";

                    string sql = "select idprodutofirebird, idgradefirebird from gradeproduto where codbarras = ? order by codbarras";

                    using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conexao.CreateTable<gradeproduto>();

                        var resultgradeproduto = conexao.Query<gradeproduto>(sql, data).ToList();
                        // Only the first grade row with this barcode is used to find the product.
                        var gradeprod = resultgradeproduto.FirstOrDefault();
                        if (gradeprod != null)
                        {
                            idproduto = Convert.ToString(gradeprod.idprodutofirebird);
                        }

                        string sqlproduto = "select idprodutofirebird, descricao from produto where idprodutofirebird = ?";

                        using (SQLiteConnection connectionsqlite = new SQLiteConnection(classeconexao.bancosqlite))
                        {
                            connectionsqlite.CreateTable<produto>();

                            var resultproduto = connectionsqlite.Query<produto>(sqlproduto, idproduto).ToList();
                            produto prod = resultproduto.FirstOrDefault();

                            if (prod != null)
                            {
                                descricao = prod.descricao;
                            }
                            connectionsqlite.Dispose();
                        }
                        conexao.Dispose();
                    }

                    StackAddQuantProdNovo.IsVisible = true;
                    labeladdnomeprodNovo.Text = descricao;
                    EditaddquantNovo.Text = "";
                    // Focus is queued on the main thread so that it runs after the panel has been
                    // made visible.
                    Device.BeginInvokeOnMainThread(() => { EditaddquantNovo.Focus(); });
                }
            }
            else
            {
                pesquisaprodutoconfirmacaoporcodigo(data, "1");
            }
        }

        /// <summary>
        /// Does the same work as Entry_Completed_Cod, but for the search button, reading the code
        /// straight from EditPesquisaproduto instead of from the event sender.
        /// </summary>
        private void pesquisaprodutoconfirmacaocod(object sender, EventArgs args)
        {
            if (AbreTelaQuantPorBipe == "SIM")
            {
                if (EditPesquisaproduto.Text.Length > 0)
                {
                    string idproduto = "0";
                    string descricao = "VAZIO";

                    string sql = "select idprodutofirebird, idgradefirebird from gradeproduto where codbarras = ? order by codbarras";

                    using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conexao.CreateTable<gradeproduto>();

                        var resultgradeproduto = conexao.Query<gradeproduto>(sql, EditPesquisaproduto.Text).ToList();
                        var gradeprod = resultgradeproduto.FirstOrDefault();
                        if (gradeprod != null)
                        {
                            idproduto = Convert.ToString(gradeprod.idprodutofirebird);
                        }

                        string sqlproduto = "select idprodutofirebird, descricao from produto where idprodutofirebird = ?";

                        using (SQLiteConnection connectionsqlite = new SQLiteConnection(classeconexao.bancosqlite))
                        {
                            connectionsqlite.CreateTable<produto>();

                            var resultproduto = connectionsqlite.Query<produto>(sqlproduto, idproduto).ToList();
                            produto prod = resultproduto.FirstOrDefault();

                            if (prod != null)
                            {
                                descricao = prod.descricao;
                            }
                            connectionsqlite.Dispose();
                        }
                        conexao.Dispose();
                    }

                    StackAddQuantProdNovo.IsVisible = true;
                    labeladdnomeprodNovo.Text = descricao;
                    EditaddquantNovo.Text = "";
                    Device.BeginInvokeOnMainThread(() => { EditaddquantNovo.Focus(); });
                }
            }
            else
            {
                pesquisaprodutoconfirmacaoporcodigo(EditPesquisaproduto.Text, "1");
            }
        }
        #endregion

        /// <summary>
        /// Normalizes the scanned code into the form stored in gradeproduto.codbarras, then adds it
        /// to the order. If the product is not already in the order, this needs the remarking
        /// permission from config_sistema.
        /// </summary>
        private void pesquisaprodutoconfirmacaoporcodigo(string codbarras, string quantporcodigo)
        {
            string busca = codbarras;

            long valor;

            if (TipoCodBarrasUsadoNoSistema == "PROPRIO")
            {
                if (busca.Length == 13)
                {
                    // The Int64 round trip drops leading zeros. For example, "2000123400005" with
                    // a start of 1 and length 6 gives "000123", which becomes "123". The slice
                    // must be numeric, or Convert.ToInt64 throws.
                    busca = busca.Substring(CodBarrasProprioInicio, CodBarrasProprioQuantCopiar);
                    valor = Convert.ToInt64(busca);
                    busca = valor.ToString();
                }
            }
            else
            {
                // Codes shorter than 6 characters are searched exactly as typed.
                if (busca.Length >= 6)
                {
                    if (busca.Length == 13)
                    {
                        // Drops the first and last characters of a 13-character code and reads
                        // the remaining 11 digits as an Int64.
                        busca = busca.Substring(1, 11);
                        valor = Convert.ToInt64(busca);
                        busca = valor.ToString();
                    }
                    else
                    {
                        // Only the first six characters are used, read as an Int32, so "012345678"
                        // becomes "012345" and then "12345". Non-numeric characters here make
                        // Convert.ToInt32 throw.
                        busca = busca.Substring(0, 6);
                        valor = Convert.ToInt32(busca);
                        busca = valor.ToString();
                    }
                }
            }

            string confirmacaocod = "NAO";

            using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite))
            {
                conexao.CreateTable<gradeproduto>();
                string sql2 = "select * from gradeproduto where codbarras = ?";

                // Each grade row with this code is handled on its own, so a duplicated barcode
                // rebuilds the view model once for each row.
                foreach (var resultado1 in conexao.Query<gradeproduto>(sql2, busca).ToList())
                {
                    string adicionaitemsimounao = "NAO";
                    string permissaoremarcarprodutob = "NAO";

                    confirmacaocod = "SIM";

                    using (SQLiteConnection conexao4 = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conexao4.CreateTable<itenspedido>();
                        string sql4 = "select * from itenspedido where idpedido = ? and idgrade = ?";

                        // Any existing item for this order and grade marks the product as already
                        // part of the order, which skips the permission check.
                        foreach (var resultado3 in conexao4.Query<itenspedido>(sql4, codigopedido, resultado1.idgradefirebird).ToList())
                        {
                            adicionaitemsimounao = "SIM";
                        }
                    }

                    if (adicionaitemsimounao == "NAO")
                    {
                        using (SQLiteConnection conexao3 = new SQLiteConnection(classeconexao.bancosqlite))
                        {
                            conexao3.CreateTable<config_sistema>();
                            string sql3 = "select PermissaoRemarcarProduto from config_sistema";

                            // If config_sistema has several rows, the last row's permission wins;
                            // if it has none, the permission stays "NAO".
                            foreach (var resultado in conexao3.Query<config_sistema>(sql3).ToList())
                            {
                                permissaoremarcarprodutob = resultado.PermissaoRemarcarProduto;
                            }
                        }

                        if (permissaoremarcarprodutob == "SIM")
                        {
                            // A new view model replaces the page's BindingContext, carrying the
                            // order id, the normalized code and the quantity text. The search box
                            // is then cleared and focused for the next scan.
                            BindingContext = new ProdutosConfirmacaoViewModel(codigopedido, busca, quantporcodigo);
                            EditPesquisaproduto.Text = "";
                            Device.BeginInvokeOnMainThread(() => { EditPesquisaproduto.Focus(); });
                        }
                        else
                        {
                            msgpermissaoremarcarnegada();
                        }
                    }
                    else
                    {
                        BindingContext = new ProdutosConfirmacaoViewModel(codigopedido, busca, quantporcodigo);
                        EditPesquisaproduto.Text = "";
                        Device.BeginInvokeOnMainThread(() => { EditPesquisaproduto.Focus(); });
                    }
                }
            }

            // The "not found" beep and alert fire only when no grade row matched. Empty input is
            // ignored without any message.
            if (confirmacaocod == "NAO" && busca.Length > 0)
            {
                player.Play();
                DisplayAlert("Atenção", "Código Não Localizado!", "OK");
                EditPesquisaproduto.Text = "";
                Device.BeginInvokeOnMainThread(() => { EditPesquisaproduto.Focus(); });
            }
        }

        /// <summary>
        /// Opens a CadBrinde page in "CONFIRMACAO" mode for each item of the order with the given
        /// grade. The connection stays open until all of those pushes have been awaited.
        /// </summary>
        private async void AbreTelaQuant(string CodPedUsar, string IdGradeUsar)
        {
            using (SQLiteConnection consqlite02 = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite02.CreateTable<itenspedido>();

                string sql2 = "select * from itenspedido where idpedido = ? and idgrade = ?";

                var resultados2 = consqlite02.Query<itenspedido>(sql2, CodPedUsar, IdGradeUsar).ToList();

                foreach (var dados in resultados2)
                {
                    await Navigation.PushAsync(new CadBrinde(dados.Id.ToString(), nomeclientenopedido, "CONFIRMACAO"));
                }
            }
        }

        #region Duas formas de add por descricao
        private void Entry_Completed_Desc(object sender, EventArgs e)
        {
            pesquisaprodutoconfirmacaopordescricao(EditPesquisaprodutodesc.Text);
        }

        private void pesquisaprodutoconfirmacaodesc(object sender, EventArgs args)
        {
            pesquisaprodutoconfirmacaopordescricao(EditPesquisaprodutodesc.Text);
        }

        private void pesquisaprodutoconfirmacaopordescricao(string descricao)
        {
            // Description searches always use quantity "1" and have no barcode normalization or
            // permission check. Both search boxes are cleared afterwards.
            BindingContext = new ProdutosConfirmacaoViewModel(codigopedido, descricao, "1");
            EditPesquisaprodutodesc.Text = "";
            EditPesquisaproduto.Text = "";
            EditPesquisaproduto.Focus();
        }
        #endregion

        /// <summary>
        /// Starts the printer connection and then polls once a second until the peripheral reports
        /// being connected. At that point it hides the waiting spinner and stops the timer.
        /// </summary>
        private void iniciaimpressora(IPeripheral peripheral)
        {
            ConnectDeviceCommand = new Command<IPeripheral>(ConnectPrinter);
            ConnectDeviceCommand.Execute(peripheral);

            // The flag is reset after the connect attempt, so only the timer's check can mark the
            // printer as connected.
            impressoraconectada = "NAO";

            // Returning true keeps the timer running and false stops it. If the peripheral never
            // connects, it keeps firing every second and the spinner stays visible.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // The connection check is queued on the main thread, so the flag tested below may
                // only reflect it on a later tick.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (peripheral.IsConnected())
                    {
                        impressoraconectada = "SIM";
                    }
                });

                if (impressoraconectada == "SIM")
                {
                    gif_aguardemenu.IsVisible = false;
                    gif_aguardemenu.IsRunning = false;

                    return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Connects if needed, then watches discovered characteristics for the first one that is
        /// writable but neither readable nor notifying. That one is saved as the print target, and
        /// the subscription is disposed once it is found.
        /// </summary>
        private void ConnectPrinter(IPeripheral selectedPeripheral)
        {
            if (!selectedPeripheral.IsConnected())
            {
                selectedPeripheral.Connect();
            }

            _perifDisposable = selectedPeripheral.WhenAnyCharacteristicDiscovered().Subscribe(characteristic =>
            {
                if (characteristic.CanWrite() && !characteristic.CanRead() && !characteristic.CanNotify())
                {
                    IsReadyToPrint = true;
                    _savedCharacteristic = characteristic;
                    _perifDisposable.Dispose();
                }
            });
        }

        private void PrintText(string texto)
        {
            // Readiness is judged by impressoraconectada, not by IsReadyToPrint. If no
            // characteristic has been saved yet, the null-conditional call sends nothing and shows
            // no message.
            if (impressoraconectada == "SIM")
            {
                // Each call sends the text plus a newline, encoded as UTF-8. Write errors surface
                // through ShowMessage.
                _savedCharacteristic?.Write(Encoding.UTF8.GetBytes(texto + "\n"), true).Subscribe(result => { }, exception =>
                {
                    ShowMessage("Error", "Unable to print");
                });
            }
            else
            {
                ShowMessage("Error", "Sem Conexao");
            }
        }

        private void ShowMessage(string title, string message)
        {
            // Marshals the alert onto the main thread and shows it on the application's main page,
            // so it can be called from Bluetooth callbacks that run off the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(title, message, "Ok");
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shows the spinner and starts connecting to the globally selected printer. When none is
        /// selected, it warns and hides the spinner again.
        /// </summary>
        private void ativarimpressora(object sender, EventArgs args)
        {
            gif_aguardemenu.IsVisible = true;
            gif_aguardemenu.IsRunning = true;

            if (DadosGlobal.impressoraselecionada != null)
            {
                iniciaimpressora(DadosGlobal.impressoraselecionada);
            }
            else
            {
                DisplayAlert("Atenção!", "Impressora Não Localizada", "OK");
                gif_aguardemenu.IsVisible = false;
                gif_aguardemenu.IsRunning = false;
            }
        }

        /// <summary>
        /// Fills the customer summary for a local client Id with unpaid receivables, the last-order
        /// history text, and the totals of confirmed orders whose status has since changed.
        /// </summary>
        void LancaDadosClienteResumo(string codigodocliente)
        {
            using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite))
            {
                conexao.CreateTable<clientes>();

                string sql = "select * from clientes where Id = ?";

                foreach (var resultado in conexao.Query<clientes>(sql, codigodocliente).ToList())
                {
                    // SQLite's LIKE without wildcards acts as a case-insensitive match for ASCII,
                    // so this selects rows whose recebido is "NAO" in any letter case.
                    string sqlcontasreceber = "select * from contas_receber where id_cliente_firebird = ? and recebido like 'NAO'";

                    using (SQLiteConnection conexaocontasreceber = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conexaocontasreceber.CreateTable<contas_receber>();

                        var consultacontasreceber = conexaocontasreceber.Query<contas_receber>(sqlcontasreceber, resultado.idclientefirebird).ToList();

                        double valorpepinoAntigo = consultacontasreceber.Sum(a => a.valor);

                        // The open-receivables label is only written when the sum is positive;
                        // otherwise it keeps its previous text.
                        if (valorpepinoAntigo > 0)
                        {
                            labelpepinoAntigo.Text = valorpepinoAntigo.ToString("C");
                        }
                    }

                    LabelHistUltPed01.Text = resultado.HistUltimoPedido01;
                    LabelHistUltPed02.Text = resultado.HistUltimoPedido02;

                    using (SQLiteConnection conexaopedidos = new SQLiteConnection(classeconexao.bancosqlite))
                    {
                        conexaopedidos.CreateTable<pedido>();

                        // Only orders imported as CONFIRMADO are considered. When several have
                        // changed status, the last row's totals stay in the labels.
                        foreach (var resultadoped in conexaopedidos.Query<pedido>("select * from pedido where idcliente = ? and origem_ao_importar like 'CONFIRMADO'", codigodocliente).ToList())
                        {
                            if (resultadoped.status != resultadoped.origem_ao_importar)
                            {
                                labelpedfechado.Text = resultadoped.totalvenda.ToString("C");
                                labelpepinoNovo.Text = resultadoped.totalpepino.ToString("C");
                            }
                        }
                    }
                }
            }
        }
    }
}
