/*
 * Shows a popup menu of view and edit actions for one order, given its server order code, the
 * client name and its local SQLite row id. Viewing logs the action and opens the order
 * confirmation tab. Editing sets the local order back to typed and unsynced, then asks the cloud
 * server to delete its copy. Five seconds later a one-shot timer checks the server status, clears
 * this order's old pending rows and records a new pending row when deletion is not confirmed.
 * DominioPadrao, idvendedorconfig and telaconfirmacaoaberta are filled by apagadadospedidonuvem
 * and read by confirmastatuspedidodeletado, so the two must run in that order.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;
using static SysaVan.Conexao;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopMenuNovo : PopupPage
    {
        /// <summary>
        /// Server order code, used in every URL and converted to an int when a pending row is
        /// stored, so it must be numeric there.
        /// </summary>
        private string idpedidoselecionado;
        private string nomecliente;
        private string idpedidosqlite;
        private string idvendedorconfig;

        private Conexao con = new Conexao();

        /// <summary>
        /// One client is reused for every request made by this popup.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();

        private string DominioPadrao;

        private string statuspedidodeletado;

        /// <summary>
        /// Set once the NOVO path has pushed the confirmation tab, so the delayed check does not
        /// push it a second time.
        /// </summary>
        private bool telaconfirmacaoaberta;

        public PopMenuNovo(string codigopedido, string nomedocliente, string idpedsqlite)
        {

            InitializeComponent();
            idpedidoselecionado = codigopedido;
            nomecliente = nomedocliente;
            idpedidosqlite = idpedsqlite;

            LabelNomeCliente.Text = nomedocliente;
            LabelCodPedido.Text = "Pedido : " + codigopedido;
        }

        /// <summary>
        /// Shape of each element in the JSON array returned by the status check; only Status is
        /// read.
        /// </summary>
        public class SQLiteStatusJson
        {
            public string IdPedido { get; set; }
            public string Status { get; set; }
            public string IdRecebMult { get; set; }
        }

        /// <summary>
        /// The button is disabled first so repeated taps cannot push several pages, and the page is
        /// pushed before the popup is closed.
        /// </summary>
        private async void clickbotaovisualizar(object sender, EventArgs args)
        {
            ((VisualElement)BtVisualizar).IsEnabled = false;

            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;

            con.RegistraHistorico("Visualizar Pedido tela gerenciadorpedidos id " + idpedidoselecionado);

            //Detalhes Pedidos
            await Navigation.PushAsync(new TabConfirmaPedido(idpedidoselecionado, nomecliente, "0"));
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void clickbotaoeditar(object sender, EventArgs args)
        {
            ((VisualElement)BtEditar).IsEnabled = false;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<config_sistema>();

            var pedidoseditar = con.consqlite.Query<config_sistema>("select PermissaoEditarPedido from config_sistema", new object[0]).ToList();

            String permissaovendedorconfigurada = "SIM";

            foreach (Conexao.config_sistema config in pedidoseditar)
            {
                _ = config.PermissaoEditarPedido;
            }
            if (permissaovendedorconfigurada == "SIM")
            {
                gif_aguarde.IsVisible = true;
                gif_aguarde.IsRunning = true;

                con.RegistraHistorico("Editar Pedido tela gerenciadorpedidos id " + idpedidoselecionado);

                //atualiza como digitado para editar criar remessa
                con.AbrirConSqLite();
                // Get looks the row up by primary key and throws when it is missing; this is not
                // inside a try.
                pedido tb_pedido_muda_status = con.consqlite.Get<pedido>(idpedidosqlite);
                tb_pedido_muda_status.status = "DIGITADO";
                tb_pedido_muda_status.nuvematualizada = "NAO";
                con.consqlite.Update(tb_pedido_muda_status);

                // Not awaited, so the popup closes at the next step while the server request and
                // the five-second check carry on.
                apagadadospedidonuvem("NOVO");
            }
            else
            {
                await DisplayAlert("Atenção!", "Ação Negada, Sem Acesso!", "OK");
            }

            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void apagadadospedidonuvem(String tipo)
        {
            DominioPadrao = "https://servidor-nuvem.example";
            //pega dominio nuvem
            con.AbrirConSqLite();
            con.consqlite.CreateTable<config_sistema>();

            // The last config row wins for the vendor id, which stays "0" when the table is empty;
            // the domain is replaced only by a value longer than five characters.
            var idvendedorconfigem = con.consqlite.Query<config_sistema>("select * from config_sistema", new object[0]).ToList();

            idvendedorconfig = "0";
            foreach (Conexao.config_sistema config in idvendedorconfigem)
            {
                if (config.DominioNuvem?.Length > 5)
                {
                    DominioPadrao = config.DominioNuvem;
                }
                idvendedorconfig = config.id_vendedor.ToString();
            }
            //pega dominio nuvem

            try
            {
                // The type picks the server endpoint; any other value sends nothing, but the
                // status check below is still scheduled.
                if (tipo == "FECHADO")
                {
                    var urlSTRING = DominioPadrao + "/deletadadospedidofechadonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    await _client.GetStringAsync(urlSTRING);
                }
                if (tipo == "TRANSFERIDO")
                {
                    var urlSTRING = DominioPadrao + "/deletadadospedidotransferidonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    await _client.GetStringAsync(urlSTRING);
                }
                if (tipo == "NOVO")
                {
                    var urlSTRING = DominioPadrao + "/deletadadospedidonovonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    // If this request throws, the catch skips the push below and
                    // telaconfirmacaoaberta stays false. The delayed check then opens the
                    // confirmation tab instead, so the user still reaches it.
                    await _client.GetStringAsync(urlSTRING);

                    //Detalhes Pedidos
                    gif_aguarde.IsVisible = true;
                    gif_aguarde.IsRunning = true;
                    telaconfirmacaoaberta = true;
                    await Navigation.PushAsync(new TabConfirmaPedido(idpedidoselecionado, nomecliente, "0"));
                }

            }
            catch
            {
                //falha comunicacao
            }

            // Returning false makes the timer fire once. The work is moved to the main thread
            // because it pushes pages.
            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    confirmastatuspedidodeletado(tipo);
                });
                return false;
            });
        }

        private async void confirmastatuspedidodeletado(string tipoocorrencia)
        {
            // Reset on each call, so only a DELETADO status from this check counts as success.
            statuspedidodeletado = "NAO";

            try
            {
                //apaga todos no sqlite
                con.AbrirConSqLite();
                con.consqlite.CreateTable<pedidosnaoatualizadosnuvem>();
                // Earlier pending rows for this order are deleted first, so this check leaves at
                // most one new row for it.
                var retorno = con.consqlite.Query<pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = ?", idpedidoselecionado).ToList();

                foreach (Conexao.pedidosnaoatualizadosnuvem config in retorno)
                {
                    con.AbrirConSqLite();
                    Conexao.pedidosnaoatualizadosnuvem tb_apaga = con.consqlite.Get<pedidosnaoatualizadosnuvem>(config.Id);
                    con.consqlite.Delete(tb_apaga);
                }
                //apaga todos no sqlite

                ////verifica se o pedido esta deletado no web
                var urlSTRING = DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + idvendedorconfig + "&idprocedimento=" + idpedidoselecionado + "&tipo=p";
                // Network or parse failures fall to the empty catch and leave the status at "NAO".
                string content = await _client.GetStringAsync(urlSTRING);

                // The server answers with the literal text "null" when it has no record; any
                // single item marked DELETADO is enough.
                if (content != "null")
                {
                    List<SQLiteStatusJson> items = JsonConvert.DeserializeObject<List<SQLiteStatusJson>>(content);
                    foreach (var pedsqlite in items)
                    {
                        if (pedsqlite.Status == "DELETADO")
                        {
                            statuspedidodeletado = "SIM";
                        }
                    }
                }
            }
            catch
            {
            }

            /////se nao deletar grava registro no sqlite na tablea pedidosnaoatusalizadosnuvem com tipoi 
            if (statuspedidodeletado != "SIM")
            {
                // Reached whenever deletion was not confirmed, including after any failure above.
                con.AbrirConSqLite();
                con.consqlite.CreateTable<pedidosnaoatualizadosnuvem>();

                Conexao.pedidosnaoatualizadosnuvem add_falhaako = new Conexao.pedidosnaoatualizadosnuvem();
                // Convert.ToInt32 throws on a non-numeric code, and this is outside the try.
                add_falhaako.idpedido = Convert.ToInt32(idpedidoselecionado);
                // FECHADO, TRANSFERIDO and NOVO are stored as EF, ET and EN; any other type leaves
                // tipo unset.
                if (tipoocorrencia == "FECHADO") { add_falhaako.tipo = "EF"; };
                if (tipoocorrencia == "TRANSFERIDO") { add_falhaako.tipo = "ET"; };
                if (tipoocorrencia == "NOVO") { add_falhaako.tipo = "EN"; };
                con.consqlite.Insert(add_falhaako);
            }


            // After the check, NOVO orders reopen in TabConfirmaPedido unless already shown, and
            // FECHADO or TRANSFERIDO in TabFechaPedido.
            if (tipoocorrencia == "NOVO" && !telaconfirmacaoaberta)
            {
                await Navigation.PushAsync(new TabConfirmaPedido(idpedidoselecionado, nomecliente, "0"));
            }
            if ((tipoocorrencia == "FECHADO") || (tipoocorrencia == "TRANSFERIDO"))
            {
                await Navigation.PushAsync(new TabFechaPedido(idpedidoselecionado, nomecliente, "0"));
            }
        }
    }
}
