/*
 * Creates or edits a customer record in the local SQLite database and can link a newly created
 * customer to an order. The constructor reads the CPF and location flags from config_sistema. When
 * the customer code is not "0", it loads that customer into the form and shows the total of open
 * receivables. Address fields can be filled from a CEP lookup (ViaCEP) or from the device position
 * through Google's reverse geocoding. Both paths share the HTTP client, the Lat/Lot fields and the
 * cancellation source that OnDisappearing cancels. SalvarCliente validates the form, then either
 * inserts a new row and may attach it to the selected order, or updates the row, queues it in
 * clientesalterados and hands over to AtualizaNuvem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadCliente : ContentPage
    {
        /// <summary>
        /// Last fix written by GetCurrentLocation. A failed or null lookup leaves the previous
        /// value, which starts at 0, so callers can read 0,0 or a stale position.
        /// </summary>
        private double Lat;
        private double Lot;
        /// <summary>
        /// "0" means a new customer is being created. Any other value is the SQLite Id of the
        /// customer being edited.
        /// </summary>
        string CodCliente;
        Conexao con = new Conexao();
        /// <summary>
        /// "0" means the form is not tied to an order. Otherwise it is compared with
        /// pedido.idpedidofirebird when a new customer is saved.
        /// </summary>
        string CodPedidoSelecionado;
        /// <summary>
        /// "SIM" or "NAO", read from config_sistema. With "NAO", SalvarCliente accepts a CPF that
        /// fails ValidarCPF.
        /// </summary>
        string ObrigatorioCPF;
        /// <summary>
        /// "SIM" or "NAO". With "SIM", a newly created customer that is linked to an order gets the
        /// current GPS position stored.
        /// </summary>
        string SalvaLocalizacaoCliente;
        /// <summary>
        /// A new source is created on every GetCurrentLocation call, so OnDisappearing only cancels
        /// the most recent request.
        /// </summary>
        CancellationTokenSource cts; 
        /// <summary>
        /// Classes from here to BuscaEnderecoGps mirror the JSON of the Google geocoding response.
        /// Their property names equal the JSON keys so Newtonsoft can bind them directly.
        /// </summary>
        public class PlusCode
        {
            public string compound_code { get; set; }
            public string global_code { get; set; }
        }

        /// <summary>
        /// ConsultaPorGps reads these by their position in the list, not by their types.
        /// </summary>
        public class AddressComponent
        {
            public string long_name { get; set; }
            public string short_name { get; set; }
            public List<string> types { get; set; }
        }

        public class Northeast
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        public class Southwest
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        /// <summary>
        /// Northeast and Southwest are reused by both Bounds and Viewport, since both are boxes
        /// given by two corners.
        /// </summary>
        public class Bounds
        {
            public Northeast northeast { get; set; }
            public Southwest southwest { get; set; }
        }

        public class Location
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        public class Viewport
        {
            public Northeast northeast { get; set; }
            public Southwest southwest { get; set; }
        }

        public class Geometry
        {
            public Bounds bounds { get; set; }
            public Location location { get; set; }
            public string location_type { get; set; }
            public Viewport viewport { get; set; }
        }

        /// <summary>
        /// One candidate address. ConsultaPorGps only uses the first one.
        /// </summary>
        public class Result
        {
            public List<AddressComponent> address_components { get; set; }
            public string formatted_address { get; set; }
            public Geometry geometry { get; set; }
            public string place_id { get; set; }
            public List<string> types { get; set; }
            public PlusCode plus_code { get; set; }
        }

        /// <summary>
        /// Root of the reverse geocoding response. Status is deserialized but not checked.
        /// </summary>
        public class BuscaEnderecoGps
        {
            public PlusCode plus_code { get; set; }
            public List<Result> results { get; set; }
            public string status { get; set; }
        }

        /// <summary>
        /// The experimental flags are set before InitializeComponent so the XAML can build
        /// RadioButton and CarouselView controls.
        /// </summary>
        public CadCliente(string IdCliente, string codigopedido)
        {
            
            Device.SetFlags(new[] {
                    "RadioButton_Experimental"
                     });
            Device.SetFlags(new[] {
                    "CarouselView_Experimental"
                     });
            InitializeComponent();
            CodCliente = IdCliente;
            CodPedidoSelecionado = codigopedido;
            ObrigatorioCPF = "SIM";
            SalvaLocalizacaoCliente = "SIM";
            // Every row of config_sistema overwrites both flags, so the last row wins. With no
            // rows, both stay "SIM". Any value other than "NAO" counts as "SIM".
            using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(con.bancosqlite))
            {
                conn.CreateTable<Conexao.config_sistema>();
                var data = conn.Query<Conexao.config_sistema>("select * from config_sistema");
                var output = data.ToList();
                foreach (var dado in output)
                {
                    if(dado.CpfObrigatorio == "NAO")
                    {
                        ObrigatorioCPF = "NAO";
                    }
                    else
                    {
                        ObrigatorioCPF = "SIM";
                    }
                    if (dado.SalvarLocalizacaoCliente == "NAO")
                    {
                        SalvaLocalizacaoCliente = "NAO";
                    }
                    else
                    {
                        SalvaLocalizacaoCliente = "SIM";
                    }
                }
            }
           
            // Only an existing customer is loaded. A new one starts with an empty form.
            if (CodCliente != "0")
            {

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                var produtinhosqlite = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", CodCliente).ToList();
                foreach (var dado in produtinhosqlite)
                {
                    // Runs once per matching row before the fields are filled. It only sets the
                    // receivables label when something is owed.
                    verificacontasreceberemaberto(dado.Id.ToString());
                    EditNome.Text = dado.nome;
                    EditEndereco.Text = dado.endereco;
                    EditNumero.Text = dado.numero;
                    EditComplemento.Text = dado.complemento;
                    EditBairro.Text = dado.bairro;
                    EditCidade.Text = dado.cidade;
                    EditUF.Text = dado.uf;
                    EditCep.Text = dado.cep;
                    EditReferencia.Text = dado.referencia;
                    EditCPF.Text = dado.cpf;
                    EditObs.Text = dado.obs;
                    EditReferenciaComercial.Text = dado.ReferenciaComercial;
                    EditTelReferenciaComercia.Text = dado.TelefoneReferenciaComercial;
                    // A value other than "SIM" or "NAO" leaves both radio buttons unchecked. The
                    // edit branch of SalvarCliente then keeps the stored value.
                    if (dado.bloqueadovenda == "NAO")
                    {
                        RadiButonBlockNao.IsChecked = true;
                    }
                    if (dado.bloqueadovenda == "SIM")
                    {
                        RadiButonBlockSim.IsChecked = true;
                    }
                    EditTelefone.Text = dado.Telefone;
                    EditCelular.Text = dado.celular;
                    LabelHistUltPed01.Text = dado.HistUltimoPedido01;
                    LabelHistUltPed02.Text = dado.HistUltimoPedido02;
                    
                }

            }
                
        }
        /// <summary>
        /// One client is shared by the CEP and GPS lookups.
        /// </summary>
        HttpClient _client = new HttpClient();
        /// <summary>
        /// Mirrors the ViaCEP JSON. Only logradouro, complemento, bairro, localidade and uf are
        /// copied to the form.
        /// </summary>
        public class BuscaCepJson
        {
            public string cep { get; set; }
            public string logradouro { get; set; }
            public string complemento { get; set; }
            public string bairro { get; set; }
            public string localidade { get; set; }
            public string uf { get; set; }
            public string ibge { get; set; }
            public string gia { get; set; }
            public string ddd { get; set; }
            public string siafi { get; set; }
        }
        /// <summary>
        /// Sums valor over the contas_receber rows whose id_cliente_firebird matches the customer's
        /// idclientefirebird and whose recebido is "NAO". For example, open amounts of 50 and 25.5
        /// show "Pepino : " plus 75.5 formatted as currency in the current culture. When the sum is
        /// 0, the label keeps its previous text. Any error is swallowed.
        /// </summary>
        private void verificacontasreceberemaberto(string idcliente)
        {
            try
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                var produtinhosqlite = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idcliente).ToList();

                foreach (var dado in produtinhosqlite)
                {
                    // LIKE without wildcards behaves as an equality test. For ASCII text, SQLite's
                    // LIKE ignores case.
                    string ContasAReceber = "select * from contas_receber where id_cliente_firebird = ? and recebido like 'NAO'";

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.contas_receber>();
                    var Queryproduto = con.consqlite.Query<Conexao.contas_receber>(ContasAReceber, dado.idclientefirebird.ToString()).ToList();
                    var pepino = Queryproduto.Sum(x => x.valor);
                    if (pepino > 0)
                    {
                        LabelPepinoAtual.Text = "Pepino : " + pepino.ToString("C");
                    }
                }
            }
            catch
            {

            }
           

        }
        /// <summary>
        /// Requests a medium-accuracy fix with a 10-second timeout. Every failure is swallowed,
        /// including denied permission, timeout and cancellation, and Lat/Lot are left unchanged.
        /// </summary>
        async Task GetCurrentLocation()
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                cts = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, cts.Token);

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
        /// Cancelling a pending location request lets its await end instead of outliving the page.
        /// The resulting exception is caught inside GetCurrentLocation.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (cts != null && !cts.IsCancellationRequested)
                cts.Cancel();
            base.OnDisappearing();
        }
        /// <summary>
        /// Fills the address from the current position. Indexing an empty results list or a short
        /// component list throws, and the catch turns that into the "Falha Na Consulta" alert.
        /// </summary>
        private async void ConsultaPorGps(object sender, System.EventArgs args)
        {
            try
            {
                gif_aguarde.IsVisible = true;
                gif_aguarde.IsRunning = true;
                await GetCurrentLocation();
                // ToString follows the current culture. Under a comma-decimal culture, -23,55
                // becomes -23.55, which is the form the URL needs.
                var latitude = Lat.ToString().Replace(",", ".");
                var longitude = Lot.ToString().Replace(",", ".");
                var url = "https://maps.googleapis.com/maps/api/geocode/json?latlng=" + latitude + "," + longitude + "&key=YOUR_GOOGLE_MAPS_API_KEY";
                var json = await _client.GetStringAsync(url);
                // Only a body that is exactly the text "null" takes the alert branch here. Other
                // failures surface as exceptions.
                if (json != "null")
                {
                    var enderecopeloGps = Newtonsoft.Json.JsonConvert.DeserializeObject<BuscaEnderecoGps>(json);
                    // Fixed indexes 1, 2, 3, 4 and 6 assume a particular component order in the
                    // first result. A different order fills the fields with the wrong parts
                    // without raising any error.
                    EditEndereco.Text = enderecopeloGps.results[0].address_components[1].long_name;
                    EditComplemento.Text = "";
                    EditBairro.Text = enderecopeloGps.results[0].address_components[2].long_name;
                    EditCidade.Text = enderecopeloGps.results[0].address_components[3].long_name;
                    EditUF.Text = enderecopeloGps.results[0].address_components[4].short_name;
                    EditCep.Text = enderecopeloGps.results[0].address_components[6].long_name;
                    gif_aguarde.IsRunning = false;
                    gif_aguarde.IsVisible = false;
                }
                else
                {
                    await DisplayAlert("Atenção!!!", "Falha Na Consulta", "OK");
                    gif_aguarde.IsRunning = false;
                    gif_aguarde.IsVisible = false;
                 }
                // Reached on both non-exception paths. It is not reached when an exception jumps
                // to the catch.
                con.RegistraHistorico("btconsultagps tela cadcliente nome = " + EditNome.Text);
            }
            catch
            {
                await DisplayAlert("Atenção!!!", "Falha Na Consulta", "OK");
                gif_aguarde.IsRunning = false;
                gif_aguarde.IsVisible = false;
            }

        }
        /// <summary>
        /// Asks for a CEP and fills the address from ViaCEP. If the prompt is cancelled,
        /// cep_pesquisar is null and the URL has no CEP. Any request or parse failure ends in the
        /// catch alert.
        /// </summary>
        private async void ConsultaCep(object sender, System.EventArgs args)
        {
            try
            {
                var calculo2 = await DisplayPromptAsync("Consulta Cep", "Favor Informar o Cep(Somente Números)", "OK", "Cancel", null, -1, Keyboard.Numeric,
           "");

                string cep_pesquisar;
                cep_pesquisar = calculo2;
                gif_aguarde.IsVisible = true;
                gif_aguarde.IsRunning = true;
                var url = "https://viacep.com.br/ws/" + cep_pesquisar + "/json/";
                var json = await _client.GetStringAsync(url);
                if (json != "null")
                {
                    var enderecopeloCep = Newtonsoft.Json.JsonConvert.DeserializeObject<BuscaCepJson>(json);
                    EditEndereco.Text = enderecopeloCep.logradouro;
                    EditComplemento.Text = enderecopeloCep.complemento;
                    EditBairro.Text = enderecopeloCep.bairro;
                    EditCidade.Text = enderecopeloCep.localidade;
                    EditUF.Text = enderecopeloCep.uf;
                    // The CEP field gets the typed text, not the cep value returned by the
                    // service.
                    EditCep.Text = cep_pesquisar;
                    gif_aguarde.IsRunning = false;
                    gif_aguarde.IsVisible = false;
                }
                else
                {
                    await DisplayAlert("Atenção!!!", "Falha Na Consulta", "OK");
                    gif_aguarde.IsRunning = false;
                    gif_aguarde.IsVisible = false;
                }
                con.RegistraHistorico("btconsultacep tela cadcliente nome = " + EditNome.Text);
            }
            catch
            {
                await DisplayAlert("Atenção!!!", "Falha Na Consulta", "OK");
                gif_aguarde.IsRunning = false;
                gif_aguarde.IsVisible = false;
            }
        }
        async void clickbotaovoltar(object sender, System.EventArgs args)
        {
            await Navigation.PopAsync();
        }
        /// <summary>
        /// CPF rule: "999" always passes. Otherwise the CPF passes if ValidarCPF accepts it or if
        /// ObrigatorioCPF is "NAO". For example, "123" passes only when the CPF is not mandatory.
        /// </summary>
        async void SalvarCliente(object sender, System.EventArgs args)
        {
            string validacpf = "NAO";
            if (EditCPF.Text == "999")
            {
                validacpf = "SIM";
            }
            else
            {
                if (ValidarCPF(EditCPF.Text))
                {
                    validacpf = "SIM";
                }
                else
                {
                    validacpf = "NAO";
                }
                if (ObrigatorioCPF == "NAO")
                {
                    validacpf = "SIM";
                }
            }
            // The name needs at least 2 characters and the number at least 1, besides the CPF rule
            // above.
            if (EditNome.Text.Length > 1 && EditNumero.Text.Length > 0 && validacpf == "SIM")
            {
                if (CodCliente == "0")
                {
                    // Any existing row whose cpf matches the typed CPF blocks the insert. "999" is
                    // exempt, so many customers can share it.
                    string validacpf01 = "SIM";
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    var produtinhosqlite = con.consqlite.Query<Conexao.clientes>("select * from clientes where cpf like ?", EditCPF.Text).ToList();
                    foreach (var dado in produtinhosqlite)
                    {
                        validacpf01 = "NAO";
                    }

                    if (EditCPF.Text == "999")
                    {
                        validacpf01 = "SIM";
                    }

                    if (validacpf01 == "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientes>();
                        Conexao.clientes ClienteTemporario = new Conexao.clientes();
                        // The cleaned name is also written back to the field, so the history entry
                        // and TabConfirmaPedido receive the same text that is stored.
                        EditNome.Text = con.TrataCaracterEspecial(EditNome.Text);
                        ClienteTemporario.nome = con.TrataCaracterEspecial(EditNome.Text);
                        ClienteTemporario.endereco = con.TrataCaracterEspecial(EditEndereco.Text);
                        ClienteTemporario.numero = EditNumero.Text;
                        ClienteTemporario.complemento = con.TrataCaracterEspecial(EditComplemento.Text);
                        ClienteTemporario.bairro = con.TrataCaracterEspecial(EditBairro.Text);
                        ClienteTemporario.cidade = con.TrataCaracterEspecial(EditCidade.Text);
                        ClienteTemporario.uf = EditUF.Text;
                        ClienteTemporario.cep = EditCep.Text;
                        ClienteTemporario.referencia = con.TrataCaracterEspecial(EditReferencia.Text);
                        ClienteTemporario.cpf = EditCPF.Text;
                        ClienteTemporario.obs = con.TrataCaracterEspecial(EditObs.Text);
                        // New customers start with idclientefirebird 0 and are not blocked for
                        // sales. The blocking radio buttons are ignored on this path.
                        ClienteTemporario.idclientefirebird = 0;
                        ClienteTemporario.bloqueadovenda = "NAO";
                        ClienteTemporario.Telefone = EditTelefone.Text;
                        ClienteTemporario.celular = EditCelular.Text;
                        ClienteTemporario.ReferenciaComercial = con.TrataCaracterEspecial(EditReferenciaComercial.Text);
                        ClienteTemporario.TelefoneReferenciaComercial = EditTelReferenciaComercia.Text;
                        con.consqlite.Insert(ClienteTemporario);
                        con.RegistraHistorico("btsalvar novo tela cadcliente nome = " + EditNome.Text);
                        // When an order was selected, each local order row with that server code
                        // is pointed at the new customer, and the app moves on to confirming the
                        // order.
                        if (CodPedidoSelecionado != "0")
                        {
                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.pedido>();
                            var produtinhosqlitepedido = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", CodPedidoSelecionado).ToList();
                            foreach (var dado in produtinhosqlitepedido)
                            {
                                var idpedidonosqlite = dado.Id.ToString();
                                con.AbrirConSqLite();
                                con.consqlite.CreateTable<Conexao.clientes>();
                                // The customer just saved is looked up by the Id that SQLite
                                // assigned on insert (a CPF such as "999" may repeat). The order
                                // is then linked to that Id.
                                var produtinhosqlitecliente = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", ClienteTemporario.Id).ToList();
                                foreach (var dadocliente in produtinhosqlitecliente)
                                {

                                    try
                                    {
                                        
                                        // SalvaLocalizacaoClientePorGps already alerts on its own
                                        // errors. This catch only keeps the order linking going if
                                        // something else throws.
                                        if (SalvaLocalizacaoCliente == "SIM")
                                        {
                                            // Awaited, so the page is still shown (OnDisappearing
                                            // would cancel the request) until the location is written.
                                            await SalvaLocalizacaoClientePorGps(dadocliente.Id);
                                        }
                                    }
                                    catch
                                    {

                                    }

                                    con.AbrirConSqLite();
                                    Conexao.pedido atualizarpedido = con.consqlite.Get<Conexao.pedido>(idpedidonosqlite);
                                    // The order's idcliente is set to the local SQLite Id of the
                                    // new customer, not to a server code.
                                    atualizarpedido.idcliente = Convert.ToInt32(dadocliente.Id);
                                    con.consqlite.Update(atualizarpedido);

                                    // The "0" is passed as the third argument of TabConfirmaPedido
                                    // as it stands. This page stays on the navigation stack
                                    // beneath it.
                                    await Navigation.PushAsync(new TabConfirmaPedido(CodPedidoSelecionado, EditNome.Text, "0"));
                                }



                            }
                        }
                        else
                        {
                            // Without an order, the page simply closes after the insert.
                            await Navigation.PopAsync();
                        }
                    }
                    else
                    {
                        await DisplayAlert("Atenção!", "Cpf Já Exisente, Favor verificar.", "OK");
                    }

                }
                else
                {
                    // Editing loads the row by its Id, overwrites it from the form and saves it.
                    // SQLite-net's Get throws when no row has that key.
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    Conexao.clientes ClienteTemporario = con.consqlite.Get<Conexao.clientes>(CodCliente);
                    EditNome.Text = con.TrataCaracterEspecial(EditNome.Text);
                    ClienteTemporario.nome = con.TrataCaracterEspecial(EditNome.Text);
                    ClienteTemporario.endereco = con.TrataCaracterEspecial(EditEndereco.Text);

                    ClienteTemporario.numero = EditNumero.Text;
                    ClienteTemporario.complemento = con.TrataCaracterEspecial(EditComplemento.Text);
                    ClienteTemporario.bairro = con.TrataCaracterEspecial(EditBairro.Text);
                    ClienteTemporario.cidade = con.TrataCaracterEspecial(EditCidade.Text);
                    ClienteTemporario.uf = EditUF.Text;
                    ClienteTemporario.cep = EditCep.Text;
                    ClienteTemporario.referencia = con.TrataCaracterEspecial(EditReferencia.Text);
                    ClienteTemporario.cpf = EditCPF.Text;
                    // Unlike the insert path, obs is stored without TrataCaracterEspecial.
                    ClienteTemporario.obs = EditObs.Text;
                    ClienteTemporario.ReferenciaComercial = con.TrataCaracterEspecial(EditReferenciaComercial.Text);
                    ClienteTemporario.TelefoneReferenciaComercial = EditTelReferenciaComercia.Text;
                    // When neither radio button is checked, the value loaded from the database is
                    // kept.
                    if (RadiButonBlockNao.IsChecked)
                    {
                        ClienteTemporario.bloqueadovenda = "NAO";
                    }
                    if (RadiButonBlockSim.IsChecked)
                    {
                        ClienteTemporario.bloqueadovenda = "SIM";
                    }
                    ClienteTemporario.Telefone = EditTelefone.Text;
                    ClienteTemporario.celular = EditCelular.Text;
                    
                    con.consqlite.Update(ClienteTemporario);
                    con.AbrirConSqLite();
                    // A clientesalterados row with atualizadonuvem "NAO" records that this
                    // customer changed locally. AtualizaNuvem is then opened for it with "C".
                    con.consqlite.CreateTable<Conexao.clientesalterados>();
                    Conexao.clientesalterados clienteemandamento = new Conexao.clientesalterados();
                    clienteemandamento.idclientesqlite = CodCliente;
                    clienteemandamento.atualizadonuvem = "NAO";
                    con.consqlite.Insert(clienteemandamento);
                    con.RegistraHistorico("btsalvar editar tela cadcliente nome = " + EditNome.Text);

                    // The page is removed before the push, so going back from AtualizaNuvem does
                    // not return to this form.
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new AtualizaNuvem(CodCliente, "C"));
                }
            }
            else
            {
                await DisplayAlert("Atenção!", "Favor verificar nome, número do endereço ou CPF.", "OK");
            }
        }
        /// <summary>
        /// Gets a fix and stores it on the customer as dot-decimal strings, using its own
        /// short-lived connection. GetCurrentLocation hides its failures, so a failed fix stores
        /// the previous Lat/Lot, which may be 0. Errors in the database step show an alert and are
        /// not rethrown.
        /// </summary>
        private async Task SalvaLocalizacaoClientePorGps(int codcliusar)
        {
            try
            {
                await GetCurrentLocation();
                var latitude = Lat.ToString().Replace(",", ".");
                var longitude = Lot.ToString().Replace(",", ".");
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(con.bancosqlite))
                {
                    conn.CreateTable<Conexao.clientes>();
                    Conexao.clientes clienteusar = conn.Get<Conexao.clientes>(codcliusar);
                    clienteusar.LatitudeEnd = latitude;
                    clienteusar.LongitudeEnd = longitude;
                    conn.Update(clienteusar);
                }
            }
            catch(Exception e)
            {
                await DisplayAlert("Atenção!", "Falha No GPS."+e.Message, "OK");
            }
            
         }


        /// <summary>
        /// Checks a CPF by its two check digits. Example: 111.444.777-35 is stripped to
        /// 11144477735. The first nine digits weighted 10 down to 2 sum to 162, and 162 % 11 = 8,
        /// so the first digit is 11 - 8 = 3. The ten digits 1114447773 weighted 11 down to 2 sum to
        /// 204, and 204 % 11 = 6, so the second digit is 5, giving "35", which matches.
        /// </summary>
        public static bool ValidarCPF(string cpf)
        {
            if (string.IsNullOrWhiteSpace(cpf))
                return false;

            // Remove tudo que não for número
            cpf = new string(cpf.Where(char.IsDigit).ToArray());

            // Formatting characters are ignored, but the count of digits must be exactly 11.
            if (cpf.Length != 11)
                return false;

            // Rejeita CPFs com todos os dígitos iguais (ex: 11111111111)
            if (new string(cpf[0], 11) == cpf)
                return false;

            int[] mult1 = { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] mult2 = { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

            string tempCpf = cpf.Substring(0, 9);
            int soma = 0;

            for (int i = 0; i < 9; i++)
                soma += int.Parse(tempCpf[i].ToString()) * mult1[i];

            int resto = soma % 11;
            // A remainder of 0 or 1 gives check digit 0. Otherwise the digit is 11 minus the
            // remainder, so it is always a single digit from 0 to 9.
            resto = resto < 2 ? 0 : 11 - resto;

            string digito1 = resto.ToString();
            tempCpf += digito1;
            soma = 0;

            for (int i = 0; i < 10; i++)
                soma += int.Parse(tempCpf[i].ToString()) * mult2[i];

            resto = soma % 11;
            resto = resto < 2 ? 0 : 11 - resto;

            string digito2 = resto.ToString();

            // Since both computed digits are single characters, EndsWith compares exactly the last
            // two digits of the CPF.
            return cpf.EndsWith(digito1 + digito2);
        }
    }
}
