/*
 * Confirmation page that either marks every item of one order as fully returned in the local
 * SQLite database or skips that step, and in both cases replaces itself with a TabFechaPedido page
 * for the same order. Pressing yes disables both buttons and shows the spinner, then after one
 * second runs ConfirmaDevolucao on the main thread, which updates the rows and navigates on.
 */
using System;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevolverTodosItensFechamento : ContentPage
    {
        /// <summary>
        /// Order id and client name from the constructor, both forwarded to TabFechaPedido.
        /// </summary>
        string idpedidoselecinado;
        string nomeclientedopedido;
        Conexao classeconexao = new Conexao();
        public DevolverTodosItensFechamento(String idpedidofechamento, String nomecliente)
        {
            InitializeComponent();
            idpedidoselecinado = idpedidofechamento;
            nomeclientedopedido = nomecliente;
        }
        async void ConfirmaDevolucao()
        {
            using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
            {
                // Creates the itenspedido table if missing, so the query below works on a fresh
                // database.
                consqlite.CreateTable<Conexao.itenspedido>();
                var itenspedido = consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ?", idpedidoselecinado).ToList();
                foreach (Conexao.itenspedido ipedittemp in itenspedido)
                {
                    using (SQLiteConnection consqliteitenspedido = new SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        // Each row is reloaded by Id on its own connection; with quantconferida 5
                        // it ends with quantvendida 0 and quantdevolvida 5.
                        Conexao.itenspedido itempedidoedit = consqliteitenspedido.Get<Conexao.itenspedido>(ipedittemp.Id);
                        itempedidoedit.quantvendida = 0;
                        itempedidoedit.quantdevolvida = ipedittemp.quantconferida;
                        consqliteitenspedido.Update(itempedidoedit);
                    }
                }

                gif_aguarde.IsVisible = false;
                gif_aguarde.IsRunning = false;
                // Removing this page first keeps back navigation from returning to the question.
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new TabFechaPedido(idpedidoselecinado, nomeclientedopedido, "0"));
            }
        }
        void simdevolver(System.Object sender, System.EventArgs args)
        {
            btsim.IsEnabled = false;
            btnao.IsEnabled = false;
            gif_aguarde.IsRunning = true;
            gif_aguarde.IsVisible = true;
            // The one-second delay lets the spinner appear before the updates; returning false
            // fires the timer once.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ConfirmaDevolucao();
                });
                return false;
            });
        }
        async void naodevolver(System.Object sender, System.EventArgs args)
        {
            // Disabling both buttons stops a second tap from navigating twice.
            btsim.IsEnabled = false;
            btnao.IsEnabled = false;
            Navigation.RemovePage(this);
            await Navigation.PushAsync(new TabFechaPedido(idpedidoselecinado, nomeclientedopedido, "0"));
        }
    }
}
