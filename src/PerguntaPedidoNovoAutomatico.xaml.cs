/*
 * Asks whether to start a new automatic order for a client stored in the local SQLite database.
 * The yes button checks the PermissaoGerarPedidoNovo setting in config_sistema, and a value of
 * "NAO" is handled like a no. Both paths clear the pedidonovoautomatico table. Yes then re-inserts
 * a row for the client unless a blocked client is left unreleased, and queues the selected order
 * in pedidosnaoatualizadosnuvem with type "F". Most SQLite steps reopen the connection and call
 * CreateTable first, so queries also work on a fresh database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PerguntaPedidoNovoAutomatico : ContentPage
    {
        /// <summary>
        /// Order code kept as a string, which confirmarpedidonovo converts with Convert.ToInt32, so
        /// it must be numeric on the yes path.
        /// </summary>
        string pedidoselecionado;
        int idclientenosqlite;
        Conexao con = new Conexao();


	public PerguntaPedidoNovoAutomatico (int clientenosqlite, string codpedido)
		{
			InitializeComponent ();
            idclientenosqlite = clientenosqlite;
            pedidoselecionado = codpedido;
        }

        async void VerificaPermissaoPedidoNovo()
        {
            // Defaults to "NAO", so an empty config_sistema table denies permission. With several
            // rows, the last row read decides.
            string permissao = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            List<Conexao.config_sistema> lp = con.consqlite.Query<Conexao.config_sistema>("select PermissaoGerarPedidoNovo from config_sistema").ToList();
            foreach ( Conexao.config_sistema cl in lp)
            {
                permissao = cl.PermissaoGerarPedidoNovo;
            }

            // The comparison is exact, so any other value, including null, grants permission.
            if (permissao == "NAO")
            {
                await DisplayAlert("Atenção!", "Ação Negada! Sem Permissão", "OK");
                cancelapedidonovo();
            }
            else
            {
                confirmarpedidonovo();
            }

        }

        void cancelapedidonovo()
        {
            con.RegistraHistorico("cancelarnovo tela perguntapedidonovo id " + idclientenosqlite.ToString());
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidonovoautomatico>();
            // Deletes every row in the table, not just the rows for this client.
            con.consqlite.Query<Conexao.pedidonovoautomatico>("delete from pedidonovoautomatico");
            FechaTela();
        }

        async void FechaTela()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            List<Conexao.config_sistema> lp = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList();
            // Navigation happens inside the loop, so with no config row the page stays open with
            // both buttons disabled.
            foreach (Conexao.config_sistema cl in lp){
                if (cl.SincronizaAutomatico == "SIM")
                {
                    Navigation.RemovePage(this);
                    // The order code and "F" are handed on to AtualizaNuvem.
                    await Navigation.PushAsync(new AtualizaNuvem(pedidoselecionado, "F"));
                }
                else
                {
                    Navigation.RemovePage(this);
                    con.AtivaTempoOcioso();
                    await Navigation.PushAsync(new MainPage());
                }
            }

            
        }

        async void confirmarpedidonovo(){
            con.RegistraHistorico("confirmarnovo tela perguntapedidonovo id " + idclientenosqlite.ToString());
            // Starts as "NAO", so a client Id with no matching row in clientes gets no
            // pedidonovoautomatico entry.
            string libera = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidonovoautomatico>();
            con.consqlite.Query<Conexao.pedidonovoautomatico>("delete from pedidonovoautomatico");

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            List<Conexao.clientes> lp = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + idclientenosqlite.ToString()).ToList();
            foreach (Conexao.clientes cl in lp)
            {
                if (cl.bloqueadovenda == "SIM")
                {
                    // Returns true when the user taps "Sim", which releases the blocked client.
                    if (await DisplayAlert("Atenção! Cliente Bloqueado!", "Deseja liberar o cliente?", "Sim", "Não") == true)
                    {
                        libera = "SIM";
                    }
                    else
                    {
                        libera = "NAO";
                    }
                }
                else
                {
                    libera = "SIM";
                }
            }

            if (libera == "SIM")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedidonovoautomatico>();
                Conexao.pedidonovoautomatico novo = new Conexao.pedidonovoautomatico();
                novo.idcliente = idclientenosqlite;

                con.consqlite.Insert(novo);
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
            // Earlier queue rows for the same order are deleted first, so after the insert below
            // only one row remains for it.
            List<Conexao.pedidosnaoatualizadosnuvem> li = con.consqlite.Query<Conexao.pedidosnaoatualizadosnuvem>("select * from pedidosnaoatualizadosnuvem where idpedido = ?", pedidoselecionado).ToList();
            foreach (Conexao.pedidosnaoatualizadosnuvem tl in li)
            {
                con.AbrirConSqLite();
                var existingconta = con.consqlite.Get<Conexao.pedidosnaoatualizadosnuvem>(tl.Id);
                con.consqlite.Delete(existingconta);
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
            Conexao.pedidosnaoatualizadosnuvem vai = new Conexao.pedidosnaoatualizadosnuvem();
            // Throws FormatException if the order code is not an integer string.
            vai.idpedido = Convert.ToInt32(pedidoselecionado);
            vai.tipo = "F";
            con.consqlite.Insert(vai);


            Navigation.RemovePage(this);
            // Unlike FechaTela, this path always returns to MainPage, whatever
            // SincronizaAutomatico says.
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }

        private void confirmarnovo(object sender, EventArgs args){
            // Disabling both buttons before the async flow keeps a second tap from running it
            // again. Nothing on this page re-enables them.
            btsim.IsEnabled = false;
            btnao.IsEnabled = false;
            VerificaPermissaoPedidoNovo();
        }

        private void cancelarnovo(object sender, EventArgs args)
        {
            btsim.IsEnabled = false;
            btnao.IsEnabled = false;
            cancelapedidonovo();
        }
    }
}
