/*
 * Shows a popup menu of actions for one order, loads its options from the local SQLite database
 * and navigates to the order screens. The constructor fills the labels and hides buttons based on
 * whether the order is finished. The edit and transfer actions first check a permission flag in
 * config_sistema. Editing sets the local order back to CONFIRMADO. For orders that are not
 * transferred, it also undoes receipts that were settled together with the order. It then asks the
 * cloud server to delete its copies. About five seconds later a timer asks the server whether the
 * deletion happened and records a pending entry if it cannot confirm it. The apagadados* methods
 * load DominioPadrao and idvendedorconfig, and the confirmastatus* methods read them later, so the
 * load must happen before the check.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopMenuCobranca : Rg.Plugins.Popup.Pages.PopupPage
    {
        private string idpedidoselecionado;
        private string nomecliente;
        private string idclienteselecionado;
        private string statusatual;
        /// <summary>
        /// Primary key of the order row in the local pedido table; cn.Get in the edit handler uses
        /// it, while idpedidoselecionado is the code matched against other tables and sent to the
        /// server.
        /// </summary>
        private string idpedidosqlite;
        private string idvendedorconfig;
        private Conexao classeconexao = new Conexao();
        /// <summary>
        /// One HttpClient is shared by every server request this popup makes, including the delayed
        /// status checks that run after a handler has returned.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Set from config_sistema by apagadadospedidonuvem and apagadadosrecebimentonuvem, then
        /// read by the confirmation methods the timers schedule.
        /// </summary>
        private string DominioPadrao;
        /// <summary>
        /// Holds "SIM" only when the server reports the order as DELETADO. It is reset to "NAO" at
        /// the start of each confirmation.
        /// </summary>
        private string statuspedidodeletado;
        /// <summary>
        /// pedidofinalizado decides which buttons show: "NAO" hides edit and view, "SIM" hides
        /// charge, transfer and map, and any other value leaves every button visible.
        /// </summary>
        public PopMenuCobranca(string codigopedido, string nomedocliente, string idcliente, string pedidofinalizado,string status,string idpedsqlite)
		{
			InitializeComponent();
            idclienteselecionado = idcliente;
            idpedidoselecionado = codigopedido;
            nomecliente = nomedocliente;
            statusatual = status;
            idpedidosqlite = idpedsqlite;
            LabelNomeCliente.Text = nomedocliente;
            LabelCodPedido.Text = "Pedido : " + codigopedido;
            if(pedidofinalizado == "NAO")
            {
                BtEditar.IsVisible = false;
                BtVisualizar.IsVisible = false;
            }
            if (pedidofinalizado == "SIM")
            {
                // Stays "0" when no local pedido row matches the order code.
                var vltpep = "0";
                if(statusatual == "PEPINO")
                {
                    using var consqlite = new SQLiteConnection(classeconexao.bancosqlite);
                    consqlite.CreateTable<Conexao.pedido>();
                    // If several rows match, the last one read wins. For example, totals 10 then
                    // 12.5 make the label "Pepino R$12.5".
                    foreach (var item in consqlite.Query<Conexao.pedido>("select totalpepino from pedido where idpedidofirebird = ?", idpedidoselecionado).ToList())
                    {

                        vltpep = item.totalpepino.ToString();

                    }

                    LabelValorPepino.IsVisible = true;
                    LabelValorPepino.Text = "Pepino R$" + vltpep;
                }
                else
                {
                    LabelValorPepino.IsVisible = false;
                }
                    
                
                BtCobrar.IsVisible = false;
                BtTransferir.IsVisible = false;
                BtMapa.IsVisible = false;

            }
        }

        /// <summary>
        /// Disabling the button stops a second tap from pushing the page twice. The popup is closed
        /// only after the order page has been pushed.
        /// </summary>
        private async void clickbotaovisualizar(object sender, EventArgs args)
        {
            BtVisualizar.IsEnabled = false;
            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;
            classeconexao.RegistraHistorico("Visualizar Pedido tela gerenciadorpedidos id " + idpedidoselecionado);
            await Navigation.PushAsync(new TabFechaPedido(idpedidoselecionado, nomecliente,"0"));
            await PopupNavigation.Instance.PopAsync(true);
        }
        private async void clickbotaoeditar(object sender, EventArgs args)
        {
            BtEditar.IsEnabled = false;
            var permissoedit = "NAO";
            using var consqlite = new SQLiteConnection(classeconexao.bancosqlite);
            consqlite.CreateTable<Conexao.config_sistema>();
            // If several config rows exist, the last one decides. An empty table leaves "NAO",
            // which denies access.
            foreach (var item in consqlite.Query<Conexao.config_sistema>("select PermissaoEditarPedido from config_sistema").ToList())
            {

                permissoedit = item.PermissaoEditarPedido;

            }
            if (permissoedit == "SIM")
            {
                
                gif_aguarde.IsVisible = true;
                gif_aguarde.IsRunning = true;
                classeconexao.RegistraHistorico("Editar Pedido tela gerenciadorpedidos id " + idpedidoselecionado);
                // Reopens the order for editing by setting it to CONFIRMADO and marking its cloud
                // copy as out of date with nuvematualizada = "NAO".
                using (var cn = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    var c = cn.Get<Conexao.pedido>(idpedidosqlite);
                    c.status = "CONFIRMADO";
                    c.nuvematualizada = "NAO";
                    cn.Update(c);
                }
                // A transferred order only has its cloud copy removed. Any other order first gets
                // its jointly settled receipts undone locally, then its closed-order data is
                // removed from the server.
                if (statusatual == "TRANSFERIDO")
                {
                    // This call is not awaited, so the handler returns at once. Navigation to the
                    // order page happens later, in confirmastatuspedidodeletado.
                    apagadadospedidonuvem("TRANSFERIDO");
                }
                else
                {
                    desfazcontasquitadasjunto(idpedidoselecionado);
                    apagadadospedidonuvem("FECHADO");
                }
            }
            else
            {
                await DisplayAlert("Atenção!", "Ação Negada, Sem Acesso!", "OK");
            }
        }

            /// <summary>
            /// Before the order-closing page opens, removes item rows whose checked quantity is
            /// zero or less. This uses the connection that classeconexao keeps after
            /// AbrirConSqLite.
            /// </summary>
            private async void clickbotaocobrar(object sender, EventArgs args)
        {
            BtCobrar.IsEnabled = false;
            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;
            classeconexao.RegistraHistorico("Cobrar Pedido tela gerenciadorpedidos id " + idpedidoselecionado);
            try
            {
                classeconexao.AbrirConSqLite();
                classeconexao.consqlite.CreateTable<Conexao.itenspedido>();
                classeconexao.consqlite.Query<Conexao.itenspedido>("delete from itenspedido where idpedido = ? and quantconferida <= 0", idpedidoselecionado);
            }
            catch 
            {
            }
            
            await Navigation.PushAsync(new TabFechaPedido(idpedidoselecionado, nomecliente,"0"));
            await PopupNavigation.Instance.PopAsync(true);
        }
        private async void clickbotaotransferir(object sender, EventArgs args)
        {
            BtTransferir.IsEnabled = false;
            var permissao = "NAO";
            using var consqlite = new SQLiteConnection(classeconexao.bancosqlite);
            consqlite.CreateTable<Conexao.config_sistema>();
            // Same permission lookup as editing, but reads PermissaoTransferirPedido. The last row
            // wins, and an empty table means "NAO".
            foreach (var item in consqlite.Query<Conexao.config_sistema>("select PermissaoTransferirPedido from config_sistema").ToList())
            {

                permissao = item.PermissaoTransferirPedido;

            }
            if (permissao == "SIM")
            {
                gif_aguarde.IsVisible = true;
                gif_aguarde.IsRunning = true;
                classeconexao.RegistraHistorico("Transferir Pedido tela gerenciadorpedidos id " + idpedidoselecionado);
                this.TransferiPedido();
            }
            else
            {
                // On denial the button is enabled again and the popup closes after the alert.
                BtTransferir.IsEnabled = true;
                await DisplayAlert("Atenção!", "Ação Negada, Sem Acesso!", "OK");
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
        private async void clickbotaovermapa(object sender, EventArgs args)
        {
            BtMapa.IsEnabled = false;

            classeconexao.RegistraHistorico("Ver Mapa Pedido tela gerenciadorpedidos id " + idpedidoselecionado);
            using var consqlite = new SQLiteConnection(classeconexao.bancosqlite);
            consqlite.CreateTable<Conexao.clientes>();
            // Filters by client Id, so usually one row is expected. With no match the loop is
            // skipped and the popup just closes.
            var listaitens = consqlite.Query<Conexao.clientes>("select * from clientes where Id = ?", idclienteselecionado).ToList();
            foreach (var item in listaitens)
            {
                var enderecobusca = "";
                // A postal code longer than five characters is used as the search text if it is
                // numeric after the hyphen is removed. Otherwise the street, district, city and
                // state are joined with '+'.
                if (item.cep.Length > 5)
                {
                    Int32 testecep;
                    try
                    {
                        // For example, "12345-678" becomes 12345678, which passes the > 1000 test,
                        // so the code itself is searched. Text that is not a number throws and
                        // falls back to 0.
                        testecep = System.Convert.ToInt32(item.cep.Replace("-", ""));
                    }
                    catch
                    {

                        testecep = 0;
                    }


                    // A parsed value of 1000 or less, such as an all-zero code, is treated as
                    // unusable, and the address is used instead.
                    if (testecep > 1000)
                    {
                        enderecobusca = item.cep;
                    }
                    else
                    {
                        enderecobusca = item.endereco.Replace(" ", "+") + "+" + item.bairro.Replace(" ", "+") + "+" + item.cidade.Replace(" ", "+") + "+" + item.uf;
                    }
                }
                else
                {
                    enderecobusca = item.endereco.Replace(" ", "+") + "+" + item.bairro.Replace(" ", "+") + "+" + item.cidade.Replace(" ", "+") + "+" + item.uf;
                }
                // Opens a geo: URI only on Android. On other platforms nothing is launched, and
                // the popup still closes.
                if (Device.RuntimePlatform == "Android")
                {

                    await Launcher.OpenAsync("geo:0,0?q=" + enderecobusca);
                }
            }
            await PopupNavigation.Instance.PopAsync(true);
        }
        /// <summary>
        /// Asks for confirmation before opening the transfer page. The popup closes whatever the
        /// answer.
        /// </summary>
        private async void TransferiPedido()
        {
            var confirmatroca = await DisplayAlert("Transferência", "Confirma a transferência do pedido?", "Sim", "Não");

            // Compares the text of the boolean, which is "True" only when the user picks "Sim".
            if (confirmatroca.ToString() == "True")
            {
                await Navigation.PushAsync(new TransferiPedido(idpedidoselecionado));
                await PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        private async void apagadadospedidonuvem(string tipo)
        {
            // Starts with the fixed default domain and seller id "0". A config row replaces the
            // domain only when DominioNuvem is longer than five characters, and the last row's
            // seller id wins.
            idvendedorconfig = "0";
            DominioPadrao = "https://cloudsync.example";
            using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();

                foreach (var item in consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
                {
                    if (item.DominioNuvem?.Length > 5)
                    {
                        DominioPadrao = item.DominioNuvem;
                    }
                    idvendedorconfig = item.id_vendedor.ToString();
                }
            }
            try
            {
                // Each tipo value maps to its own deletion endpoint. Any other value sends no
                // request but still schedules the confirmation.
                if (tipo == "FECHADO")
                {
                    string varsite1 = DominioPadrao + "/deletadadospedidofechadonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    await _client.GetStringAsync(varsite1);
                }
                if (tipo == "TRANSFERIDO")
                {
                    string varsite1 = DominioPadrao + "/deletadadospedidotransferidonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    await _client.GetStringAsync(varsite1);
                }
                if (tipo == "NOVO")
                {
                    string varsite1 = DominioPadrao + "/deletadadospedidonovonanuvem.php?id=" + idpedidoselecionado + "&idvendedor=" + idvendedorconfig;
                    await _client.GetStringAsync(varsite1);
                }
            }
            catch
            {
            }
            // Waits five seconds before checking, so the server has time to process the deletion.
            // Returning false makes the timer fire only once.
            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
            {
                // The check navigates and shows pages, so it is moved onto the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // interact with UI elements here
                    confirmastatuspedidodeletado(tipo);
                });
                return false;
            });
        }

        /// <summary>
        /// Confirms with the server that the order was deleted, records a pending cloud entry if it
        /// was not, and then opens the matching order page.
        /// </summary>
        private async void confirmastatuspedidodeletado(string tipoocorrencia)
        {
            statuspedidodeletado = "NAO";
            using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                try
                {
                    consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    // Clears this order's earlier pending entries first. If the deletion is still
                    // not confirmed, the insert below leaves one fresh entry instead of piling up
                    // duplicates.
                    foreach (var item in consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = ?", idpedidoselecionado).ToList())
                    {
                        using var cn = new SQLiteConnection(classeconexao.bancosqlite);
                        var c = cn.Get<Conexao.pedidosnaoatualizadosnuvem>(item.Id);
                        cn.Delete(c);
                    }
                    // tipo=p asks for the status of an order, as opposed to tipo=r for a receipt
                    // group.
                    string varsite = DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + idvendedorconfig + "&idprocedimento=" + idpedidoselecionado + "&tipo=p";
                    var htmlcodigorec = await _client.GetStringAsync(varsite);
                    // A literal "null" body means the server has no status, so the order is not
                    // treated as deleted.
                    if (htmlcodigorec != "null")
                    {
                        var items = JsonConvert.DeserializeObject<List<SQLiteStatusJson>>(htmlcodigorec);
                        foreach (var item in items)
                        {
                            if (item.Status == "DELETADO")
                            {
                                statuspedidodeletado = "SIM";
                            }
                        }
                    }
                }
                catch 
                {
                }
                if (statuspedidodeletado != "SIM")
                {
                    using var cns = new SQLiteConnection(classeconexao.bancosqlite);
                    cns.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var pedidonanuvem = new Conexao.pedidosnaoatualizadosnuvem();
                    pedidonanuvem.idpedido = System.Convert.ToInt32(idpedidoselecionado);
                    // The pending entry's type code comes from the deletion kind: FECHADO gives
                    // "EF", TRANSFERIDO gives "ET" and NOVO gives "EN".
                    if (tipoocorrencia == "FECHADO")
                    {
                        pedidonanuvem.tipo = "EF";
                    }

                    if (tipoocorrencia == "TRANSFERIDO")
                    {
                        pedidonanuvem.tipo = "ET";
                    }

                    if (tipoocorrencia == "NOVO")
                    {
                        pedidonanuvem.tipo = "EN";
                    }
                    cns.Insert(pedidonanuvem);
                }
                // Navigation runs whether or not the deletion was confirmed. Only a new order goes
                // to the confirmation page; closed and transferred orders go to the closing page.
                if (tipoocorrencia == "NOVO")
                {
                    await Navigation.PushAsync(new TabConfirmaPedido(idpedidoselecionado, nomecliente, "0"));
                    await PopupNavigation.Instance.PopAsync(true);
                }
                if (tipoocorrencia == "FECHADO" || tipoocorrencia == "TRANSFERIDO")
                {
                    await Navigation.PushAsync(new TabFechaPedido(idpedidoselecionado, nomecliente, "0"));
                    await PopupNavigation.Instance.PopAsync(true);
                }

            }
        }

        /// <summary>
        /// Undoes every receipt group settled together with this order. Its receivables go back to
        /// unpaid with the paid amount at zero. Then the group row and its pending cloud entries
        /// are deleted, and server deletion is requested.
        /// </summary>
        private void desfazcontasquitadasjunto(string pedselecionado)
        {
            using var consqlite = new SQLiteConnection(classeconexao.bancosqlite);
            consqlite.CreateTable<Conexao.recebimentomult>();
            foreach (var item in consqlite.Query<Conexao.recebimentomult>("select Id, idrecebimentomult from recebimentomult where idpedidoquitadojunto = ? order by idpedidoquitadojunto", pedselecionado).ToList())
            {
                using (var cn = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    cn.CreateTable<Conexao.contas_receber>();
                    // Every receivable tied to the group is reset, not only the ones belonging to
                    // this order.
                    foreach (var item2 in cn.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", item.idrecebimentomult).ToList())
                    {
                        using var cnext = new SQLiteConnection(classeconexao.bancosqlite);
                        var c = cnext.Get<Conexao.contas_receber>(item2.Id);
                        c.recebido = "NAO";
                        c.valor_quitado = 0;
                        cnext.Update(c);
                    }

                }
                // The group row is deleted only after its receivables are reset, so the link
                // between them is still there while the reset runs.
                using (var cn = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    var d = cn.Get<Conexao.recebimentomult>(item.Id);
                    cn.Delete(d);
                }
                using (var cn = new SQLiteConnection(classeconexao.bancosqlite))
                {
                    cn.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    foreach (var item2 in cn.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", item.idrecebimentomult).ToList())
                    {
                        using var cnext = new SQLiteConnection(classeconexao.bancosqlite);
                        var c = cnext.Get<Conexao.pedidosnaoatualizadosnuvem>(item2.Id);
                        cnext.Delete(c);
                    }
                }
                // This is not awaited. Each group starts its own five-second confirmation timer,
                // independent of the order's.
                apagadadosrecebimentonuvem(item.idrecebimentomult.ToString());

            }

        }
        /// <summary>
        /// Same pattern as apagadadospedidonuvem for one receipt group. It reloads the shared
        /// domain and seller id from the same config rows, so the values stay the same.
        /// </summary>
        private async void apagadadosrecebimentonuvem(string codmultreceb)
        {
            idvendedorconfig = "0";
            DominioPadrao = "https://cloudsync.example";
            using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                consqlite.CreateTable<Conexao.config_sistema>();

                foreach (var item in consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
                {
                    if (item.DominioNuvem?.Length > 5)
                    {
                        DominioPadrao = item.DominioNuvem;
                    }
                    idvendedorconfig = item.id_vendedor.ToString();
                }
            }
            try
            {
                string varsite1 = DominioPadrao + "/deletadadosmultreceb.php?id=" + codmultreceb + "&idvendedor=" + idvendedorconfig;
                await _client.GetStringAsync(varsite1);
            }
            catch
            {
            }
            // A single-shot check after five seconds, run on the UI thread like the order check.
            Device.StartTimer(new TimeSpan(0, 0, 5), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // interact with UI elements here
                    confirmastatusrecebimentodeletado(codmultreceb);
                });
                return false;
            });
        }

        /// <summary>
        /// Same check as confirmastatuspedidodeletado, but for a receipt group, with tipo=r. It
        /// does not navigate.
        /// </summary>
        private async void confirmastatusrecebimentodeletado(string recebmult)
        {
            var statusrecebdeletado = "NAO";
            using (var consqlite = new SQLiteConnection(classeconexao.bancosqlite))
            {
                try
                {
                    consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    foreach (var item in consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idrecebmult = ?", recebmult).ToList())
                    {
                        using var cn = new SQLiteConnection(classeconexao.bancosqlite);
                        var c = cn.Get<Conexao.pedidosnaoatualizadosnuvem>(item.Id);
                        cn.Delete(c);
                    }
                    string varsite = DominioPadrao + "/confirmastatusprocedimento.php?idvendedor=" + idvendedorconfig + "&idprocedimento=" + recebmult + "&tipo=r";
                    var htmlcodigorec = await _client.GetStringAsync(varsite);
                    if (htmlcodigorec != "null")
                    {
                        var items = JsonConvert.DeserializeObject<List<SQLiteStatusJson>>(htmlcodigorec);
                        foreach (var item in items)
                        {
                            if (item.Status == "DELETADO")
                            {
                                statusrecebdeletado = "SIM";
                            }
                        }
                    }
                }
                catch 
                {

                }
                // An unconfirmed deletion is recorded with type "EM" under idrecebmult instead of
                // idpedido.
                if (statusrecebdeletado != "SIM")
                {
                    using var cns = new SQLiteConnection(classeconexao.bancosqlite);
                    cns.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    var registrarecebmultnanuvem = new Conexao.pedidosnaoatualizadosnuvem();
                    registrarecebmultnanuvem.idrecebmult = System.Convert.ToInt32(recebmult);
                    registrarecebmultnanuvem.tipo = "EM";
                    cns.Insert(registrarecebmultnanuvem);
                }

            }
        }
        /// <summary>
        /// Shape of each element in the JSON array the status endpoint returns. This class reads
        /// only Status.
        /// </summary>
        public class SQLiteStatusJson
        {
            public string IdPedido { get; set; }
            public string Status { get; set; }
            public string IdRecebMult { get; set; }
        }

    }
}
