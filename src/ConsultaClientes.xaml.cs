/*
 * A Xamarin.Forms page for searching clients and picking one, either to open that client's
 * registration form or to attach the client to an active order. The constructor reads
 * config_sistema from the local SQLite database to choose the phone or tablet layout and to decide
 * whether the client's GPS position is recorded on selection. Each search replaces the page's
 * BindingContext with a new view model for the entered text. When an order is active, tapping a
 * client may start a location capture without awaiting it. It then checks the blocked and
 * other-praça flags, writes the client onto the matching order rows and opens the confirmation
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SysaVan.Models;
using SysaVan.ViewModel;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaClientes : ContentPage
    {
        /// <summary>
        /// Order number passed in by the caller; "0" means no active order, so tapping a client
        /// opens its registration instead of assigning it to an order.
        /// </summary>
        private string idpedidoativo;
        private string nomecli;
        private string idclienteselecionado;
        /// <summary>
        /// Holds "tablet" or "celular" after a config row is read; it stays null when
        /// config_sistema is empty, and the phone sizing in the constructor is then skipped.
        /// </summary>
        private string layouttela;
        /// <summary>
        /// Starts as "SIM" and becomes "NAO" only when a config row says exactly "NAO".
        /// </summary>
        private string SalvaLocalizacaoCliente;
        /// <summary>
        /// Filled by GetCurrentLocation; a latitude and longitude both at 0 is read as "no fix".
        /// </summary>
        private double Lat;
        private double Lot;
        private CancellationTokenSource cts;

        private Conexao classeconexao = new Conexao();

        public ConsultaClientes(string numeropedido)
        {
            InitializeComponent();
            barraresultado.IsVisible = false;
            idpedidoativo = numeropedido;
            SalvaLocalizacaoCliente = "SIM";

            using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                // Creating the table first lets the query run on a fresh database, where it
                // returns no rows instead of failing. With several rows, the last row's values
                // win.
                conexao.CreateTable<Conexao.config_sistema>();
                foreach (Conexao.config_sistema config in conexao.Query<Conexao.config_sistema>("select TamanhoLayout, SalvarLocalizacaoCliente from config_sistema").ToList())
                {
                    // Any value other than "tablet", null included, selects the phone layout.
                    if (config.TamanhoLayout == "tablet")
                    {
                        layouttela = "tablet";
                    }
                    else
                    {
                        layouttela = "celular";
                    }

                    if (config.SalvarLocalizacaoCliente == "NAO")
                    {
                        SalvaLocalizacaoCliente = "NAO";
                    }
                    else
                    {
                        SalvaLocalizacaoCliente = "SIM";
                    }
                }
            }

            // Phone layout narrows the search field to 250 and adds 10 units of side padding.
            if (layouttela == "celular")
            {
                EditPesquisa.WidthRequest = 250;
                stackpesquisa.Padding = new Thickness(10, 0, 10, 0);
            }
        }

        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }

        private void clickbotaopesquisaclientes(object sender, EventArgs args)
        {
            barraresultado.IsVisible = true;
            // The term is uppercased before it reaches the view model, so the search runs on the
            // uppercase form of whatever was typed.
            BindingContext = new ClientesConsultaViewModel(EditPesquisa.Text.ToUpper());
        }

        private async void clickbotaonovocliente(object sender, EventArgs args)
        {
            classeconexao.RegistraHistorico("clickbotaonovocliente tela consultaclientes");
            // The first argument "0" opens the registration form for a new client. The second
            // carries the active order number, or "0" when there is none.
            if (idpedidoativo != "0")
            {
                await Navigation.PushAsync(new CadCliente("0", idpedidoativo));
            }
            else
            {
                await Navigation.PushAsync(new CadCliente("0", "0"));
            }
        }

        private async Task GetCurrentLocation()
        {
            // Any failure, including the 10 s timeout or a denied permission, is swallowed. Lat
            // and Lot then stay at 0, and the caller keeps the stored coordinates.
            try
            {
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                cts = new CancellationTokenSource();
                Location location = await Geolocation.GetLocationAsync(request, cts.Token);
                if (location != null)
                {
                    Lat = location.Latitude;
                    Lot = location.Longitude;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it. It handles its own errors by showing an
        /// alert.
        /// </summary>
        private async void SalvaLocalizacaoClientePorGps(int codcliusar)
        {
            try
            {
                // Reset so that coordinates from an earlier tap are not saved when this lookup
                // gets no fix.
                Lat = 0;
                Lot = 0;
                await GetCurrentLocation();
                if (Lat == 0 && Lot == 0)
                {
                    return;
                }
                // Stored with a dot as the decimal separator whatever the culture, e.g. -23,55
                // under a comma culture becomes "-23.55".
                string latitude = Lat.ToString().Replace(",", ".");
                string longitude = Lot.ToString().Replace(",", ".");

                using (SQLiteConnection conexao = new SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    conexao.CreateTable<Conexao.clientes>();
                    // Get looks the client up by primary key and throws when it is absent. That
                    // exception lands in the catch below and shows as a GPS failure.
                    Conexao.clientes cliente = conexao.Get<Conexao.clientes>(codcliusar);
                    cliente.LatitudeEnd = latitude;
                    cliente.LongitudeEnd = longitude;
                    conexao.Update(cliente);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Atenção!", "Falha No GPS." + ex.Message, "OK");
            }
        }

        public async void SelecionaCliente(object sender, ItemTappedEventArgs e)
        {
            // Without an active order, the tap only opens the tapped client's registration form.
            if (idpedidoativo == "0")
            {
                ClientesConsulta cliente = e.Item as ClientesConsulta;
                classeconexao.RegistraHistorico("SelecionaCliente tela consultaclientes id " + cliente.IdCliente);
                idclienteselecionado = cliente.IdCliente;
                await Navigation.PushAsync(new CadCliente(idclienteselecionado, "0"));
            }
            else
            {
                string idpedido;
                string bloqueado = "NAO";
                string clienteliberado = "NAO";
                ClientesConsulta clienteSelecionado = e.Item as ClientesConsulta;
                classeconexao.RegistraHistorico("SelecionaCliente tela consultaclientes id " + clienteSelecionado.IdCliente);
                nomecli = clienteSelecionado.NomeDoCliente;
                idclienteselecionado = clienteSelecionado.IdCliente;

                try
                {
                    if (SalvaLocalizacaoCliente == "SIM")
                    {
                        // Not awaited, so the blocked-client checks below proceed while the
                        // location request is still pending. The surrounding catch covers a
                        // non-numeric id in Convert.ToInt32.
                        SalvaLocalizacaoClientePorGps(Convert.ToInt32(idclienteselecionado));
                    }
                }
                catch
                {
                }

                using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    consqlite.CreateTable<Conexao.clientes>();
                    List<Conexao.clientes> clientesEncontrados = consqlite.Query<Conexao.clientes>("select * from clientes where id = ?", idclienteselecionado).ToList();
                    foreach (Conexao.clientes c in clientesEncontrados)
                    {
                        try
                        {
                            bloqueado = c.bloqueadovenda;
                        }
                        catch
                        {
                            bloqueado = "NAO";
                        }

                        // Any bloqueadovenda value other than "SIM", null included, counts as not
                        // blocked. A blocked client is allowed only if the user answers "Sim".
                        if (bloqueado != "SIM")
                        {
                            clienteliberado = "SIM";
                        }
                        else if ((await DisplayAlert("Atenção! Cliente Bloqueado!", "Deseja liberar o cliente?", "Sim", "Não")).ToString() == "True")
                        {
                            clienteliberado = "SIM";
                        }
                        else
                        {
                            clienteliberado = "NAO";
                        }

                        // Checked after the blocked test, so a client from another praça is
                        // refused even when unblocked or released by the user.
                        if (c.ClienteOutraPraca == "SIM")
                        {
                            clienteliberado = "NAO";
                            await DisplayAlert("Atenção! Cliente Bloqueado!", "Cliente De Outra Praça", "OK");
                        }

                        if (clienteliberado == "SIM")
                        {
                            using (SQLiteConnection consqlite02 = new SQLiteConnection(classeconexao.bancosqlite, true))
                            {
                                consqlite02.CreateTable<Conexao.pedido>();
                                // Orders are matched on idpedidofirebird equal to the active order
                                // number. Each matching row is reloaded by its Id and gets this
                                // client's id.
                                List<Conexao.pedido> pedidos = consqlite02.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", idpedidoativo).ToList();
                                foreach (Conexao.pedido cnq in pedidos)
                                {
                                    idpedido = cnq.Id.ToString();
                                    using (SQLiteConnection consqlite03 = new SQLiteConnection(classeconexao.bancosqlite, true))
                                    {
                                        Conexao.pedido pedidoAtual = consqlite03.Get<Conexao.pedido>(idpedido);
                                        pedidoAtual.idcliente = Convert.ToInt32(idclienteselecionado);
                                        consqlite03.Update(pedidoAtual);
                                        // Pushed once per matching order row, passing the order
                                        // number, the client name and "0".
                                        await Navigation.PushAsync(new TabConfirmaPedido(idpedidoativo, nomecli, "0"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
