/*
 * Marks an order as transferred to a later return date in the local SQLite store. The constructor
 * seeds the date picker from config_sistema. The confirm handler sums the returned quantities on
 * the order's items and the four payment totals on its pedido rows. Only when none of them is
 * above 0.01 does it set status "TRANSFERIDO" and data_retorno, then swap this page for
 * AtualizaNuvem with the order id and "T"; otherwise it shows a refusal alert.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferiPedido : ContentPage
    {
        /// <summary>
        /// If config_sistema has no rows, the loop never assigns this, so the picker receives
        /// DateTime's default value.
        /// </summary>
        DateTime ultimadataretorno;
        Conexao con = new Conexao();
        /// <summary>
        /// The same id matches idpedido on itenspedido and idpedidofirebird on pedido.
        /// </summary>
        string idpedidoselecionado;
		public TransferiPedido (string codpedido)
		{
			InitializeComponent ();
            idpedidoselecionado = codpedido;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var linhas = (from a in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema") select a).ToList();
            // Each row overwrites the date, so the last row wins. A stored date 10 days ahead is
            // below now+30 and becomes now+45, while one 60 days ahead is kept.
            foreach (var e in linhas)
            {
                // Any exception while reading the row also falls back to 45 days ahead.
                try
                {
                    ultimadataretorno = e.DataUltimoRetorno;
                    if (ultimadataretorno < DateTime.Now.AddDays(30))
                    {
                        ultimadataretorno = DateTime.Now.AddDays(45);
                    }
                }
                catch
                {
                    ultimadataretorno = DateTime.Now.AddDays(45);
                }
            }
            startDatePicker.Date = ultimadataretorno;
        }
        async void voltar(System.Object sender, EventArgs args)
        {
            // Calls AtivaTempoOcioso before going back to a fresh MainPage.
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }

        async void clickbotaoconfirmartransferencia(System.Object sender, EventArgs args)
        {
            // Starts as permitted; any total above 0.01 below turns it into "NAO".
            var quantdevolvida = "SIM";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var lista = (from a in con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ?", idpedidoselecionado) select a).ToList();
            double totalgeral;
            // An order with no item rows sums to 0, and any exception also yields 0, so both allow
            // the transfer.
            try
            {
                totalgeral = lista.Sum(a => a.quantdevolvida);
            }
            catch
            {
                totalgeral = 0.00;
            }
            // For example, a total of 0.005 keeps "SIM", while 1.0 gives "NAO".
            if (totalgeral > 0.01)
            {
                quantdevolvida = "NAO";
            }
            else
            {
                quantdevolvida = "SIM";
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var listapedido = (from a in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", idpedidoselecionado) select a).ToList();
            double totaldinheiro;
            double totalcheque;
            double totalcartao;
            double totaldeposito;
            try
            {
                totaldinheiro = listapedido.Sum(a => a.totaldinheiro);
            }
            catch
            {
                totaldinheiro = 0.00;
            }

            try
            {
                totalcheque = listapedido.Sum(a => a.totalcheque);
            }
            catch
            {
                totalcheque = 0.00;
            }

            try
            {
                totalcartao = listapedido.Sum(a => a.totalcartao);
            }
            catch
            {
                totalcartao = 0.00;
            }

            try
            {
                totaldeposito = listapedido.Sum(a => a.totaldeposito);
            }
            catch
            {
                totaldeposito = 0.00;
            }
            // Each of the four payment totals blocks the transfer on its own once it is above
            // 0.01.
            if (totaldinheiro > 0.01)
            {
                quantdevolvida = "NAO";
            }

            if (totalcheque > 0.01)
            {
                quantdevolvida = "NAO";
            }

            if (totalcartao > 0.01)
            {
                quantdevolvida = "NAO";
            }

            if (totaldeposito > 0.01)
            {
                quantdevolvida = "NAO";
            }

            if (quantdevolvida == "SIM")
            {



                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                var listanovapedido = (from a in con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", idpedidoselecionado) select a).ToList();
                // Each matching row is re-read by its Id before status and return date are
                // written, then saved with Update. After that, this page is removed and the sync
                // page is pushed.
                foreach (var e in listanovapedido)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    var alterar = con.consqlite.Get<Conexao.pedido>(e.Id);
                    alterar.status = "TRANSFERIDO";
                    alterar.data_retorno = startDatePicker.Date;
                    con.consqlite.Update(alterar);
                    Navigation.RemovePage(this);
                    await Navigation.PushAsync(new AtualizaNuvem(idpedidoselecionado, "T"));
                }
            }
            else
            {
                // Shown whenever a returned quantity or any payment amount is present; nothing is
                // written.
                await DisplayAlert("Atenção", "Ação Negada, Existe Registro Na Quant Devolvida Ou Na Forma De Pgto. Favor Retirar Pra Poder Transferir.","OK");
            }

        }
    }
}
