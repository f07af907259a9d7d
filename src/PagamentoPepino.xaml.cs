/*
 * Lets the user split payment of a group of receivables, identified by the id passed to the
 * constructor, into cash, cheque, card and deposit amounts, and stores them in the local SQLite
 * database. The constructor sums the group's receivables, decides from their recebido flag whether
 * the group is finished, and loads any stored payment rows into the four entries as cent digits.
 * Every text change recomputes the remaining amount from those entries into shared double fields.
 * Confirming replaces the stored payment rows, marks the group and its receivables as paid, and
 * moves on to sync or the main page. The Pix button stores the same rows and opens the Pix screen
 * with the remaining amount, and leaving an unfinished group removes its stored payment rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using FirebirdSql.Data.FirebirdClient;
using Plugin.SimpleAudioPlayer;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using FluentFTP;
using Xamarin.Essentials;
using Matcha.BackgroundService;
using Syncfusion.Pdf.Grid;
using Xamarin.Forms.Internals;





namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagamentoPepino : ContentPage
    {
        /// <summary>
        /// Order matters: totalparareceber must be set before lancavalorespgto, whose final
        /// recompute subtracts from it, and verificaliberacao must run before both the button check
        /// and lancavalorespgto, since both branch on contafinalizada.
        /// </summary>
        public PagamentoPepino(string idrecebimentomult)
        {
            InitializeComponent();

            idrecebmult = idrecebimentomult;


            // Each entry starts as "0", which parses to zero cents, so the remaining label starts
            // equal to the group total.
            EditDinheiro.Text = "0";

            EditCheque.Text = "0";

            EditCartao.Text = "0";

            EditDeposito.Text = "0";


            labeltotalreceber.Text = "R$ 0,00";

            labeltotalrestante.Text = "R$ 0,00";


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();

            List<Conexao.contas_receber> dadoscontas = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", idrecebmult);


            // Sum of every receivable in the group; a group with no rows gives 0, so both labels
            // show zero currency.
            totalparareceber = dadoscontas.Sum(a => a.valor);

            // The "C" format uses the current culture's currency symbol and separators, unlike the
            // fixed "R$ 0,00" placeholder set above.
            labeltotalreceber.Text = totalparareceber.ToString("C");


            labeltotalrestante.Text = totalparareceber.ToString("C");

            verificaliberacao();

            if (contafinalizada == "SIM")
            {
                btconfirmarpgto.IsEnabled = false;
            }


            // This is async void. In the unfinished case it never awaits, so it runs to the end
            // before the constructor returns. In the finished case it shows an alert and navigates
            // away once the page is displayed.
            lancavalorespgto();


        }

        /// <summary>
        /// Group id as text. Queries bind it as a parameter, and Convert.ToInt32 turns it into
        /// numeroorigem when rows are stored, which throws if it is not numeric.
        /// </summary>
        string idrecebmult;
        /// <summary>
        /// Ends as "SIM" or "NAO" from verificaliberacao, or stays null when the group has no
        /// receivables, which every check here treats as unfinished.
        /// </summary>
        String contafinalizada;

        /// <summary>
        /// Text for the summary alert shown for a finished group; it defaults to "0,00" per kind
        /// when no row is stored.
        /// </summary>
        String ValorDinheiroMsg;
        String ValorChequeMsg;
        String ValorCartaoMsg;
        String ValorDepositoMsg;
        String TextoMsg;

        /// <summary>
        /// Amounts in reais parsed from the entries by atualizavalorrestante or the confirm
        /// handler; GerarPix reads them without reparsing.
        /// </summary>
        double valordinheiro;
        double valorcheque;
        double valorcartao;
        double valordeposito;
        double totalpagamentos;
        double totalparareceber;
        /// <summary>
        /// Group total minus entered payments. It is negative when the entries exceed the total,
        /// and it is what the Pix screen receives.
        /// </summary>
        double valordiferenca;

        /// <summary>
        /// Each database step below calls AbrirConSqLite and CreateTable before touching consqlite,
        /// so no method relies on another having opened the connection first.
        /// </summary>
        Conexao con = new Conexao();

        private async void voltar(object sender, EventArgs args)
        {
            // Disabled so a second tap cannot push a second page while the await is pending.
            btvoltarnomeframe.IsEnabled = false;

            if(contafinalizada != "SIM")
            {
                // For an unfinished group, leaving discards the payment rows stored by GerarPix. A
                // finished group keeps them.
                deletapgtoexistentes();
            }

            await Navigation.PushAsync(new GerenciadorContasReceber());
        }

        private void OnAgeTextChanged(object sender, TextChangedEventArgs e)
        {
            atualizavalorrestante();
        }

        /// <summary>
        /// Each entry holds a value read as whole cents and divided by 100, e.g. "R$ 1.234,56"
        /// becomes 123456 and then 1234.56, and "1250" becomes 12.50. Text that fails to parse,
        /// including an empty entry, counts as zero instead of blocking input.
        /// </summary>
        private void atualizavalorrestante()
        {
            try
            {
                var dinheiro = ConverterReaisParaDecimal(EditDinheiro.Text);

                valordinheiro = Convert.ToDouble(dinheiro) / 100;



            }
            catch
            {
                valordinheiro = 0;
            }

            try
            {
                var cheque = ConverterReaisParaDecimal(EditCheque.Text);

                valorcheque = Convert.ToDouble(cheque) / 100;

            }
            catch
            {
                valorcheque = 0;
            }

            try
            {

                var cartao = ConverterReaisParaDecimal(EditCartao.Text);

                valorcartao = Convert.ToDouble(cartao) / 100;

            }
            catch
            {
                valorcartao = 0;
            }

            try
            {

                var deposito = ConverterReaisParaDecimal(EditDeposito.Text);

                valordeposito = Convert.ToDouble(deposito) / 100;

            }
            catch
            {
                valordeposito = 0;
            }


            totalpagamentos = valordinheiro + valorcheque + valorcartao + valordeposito;

            // Example: total 200.00 with 150.00 cash and 80.00 card leaves -30.00, shown as a
            // negative currency value.
            valordiferenca = totalparareceber - totalpagamentos;

            labeltotalrestante.Text = valordiferenca.ToString("C");


        }

        /// <summary>
        /// The locals declared below shadow the fields of the same names, so reading stored rows
        /// leaves the fields untouched. The fields are refreshed only by the final
        /// atualizavalorrestante call, from the entry text.
        /// </summary>
        private async void lancavalorespgto()
        {
            ValorDinheiroMsg = "0,00";
            ValorChequeMsg = "0,00";
            ValorCartaoMsg = "0,00";
            ValorDepositoMsg = "0,00";

            double valordinheiro = 0;
            double valorcheque = 0;
            double valorcartao = 0;
            double valordeposito = 0;



            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();

            // LIKE with no wildcard matches the whole string, case-insensitively for ASCII in
            // SQLite. If several rows match, the last one returned sets both the message and the
            // amount.
            List<Conexao.dinheiro> idpagdinheiro = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);

            foreach (Conexao.dinheiro dcx in idpagdinheiro)
            {
                ValorDinheiroMsg = dcx.valor.ToString();
                valordinheiro = dcx.valor;
            }


            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();

            List<Conexao.cheque> idpagcheque = con.consqlite.Query<Conexao.cheque>("select * from cheque where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);


            foreach (Conexao.cheque cdc in idpagcheque)
            {
                ValorChequeMsg = cdc.valor.ToString();
                valorcheque = cdc.valor;
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();

            List<Conexao.cartaobancario> idpagcartao = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);


            foreach (Conexao.cartaobancario cdc in idpagcartao)
            {

                ValorCartaoMsg = cdc.valor.ToString();
                valorcartao = cdc.valor;


            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();

            List<Conexao.depositobancario> idpagdeposito = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);


            foreach (Conexao.depositobancario ddb in idpagdeposito)
            {

                ValorDepositoMsg = ddb.valor.ToString();
                valordeposito = ddb.valor;


            }


            // A finished group only shows the stored amounts and leaves for the main page; its
            // entries keep their "0" values.
            if (contafinalizada == "SIM")
            {

                TextoMsg = "Dinheiro - " + ValorDinheiroMsg + Environment.NewLine +
                                       "Cheque - " + ValorChequeMsg + Environment.NewLine +
                                       "Cartão - " + ValorCartaoMsg + Environment.NewLine +
                                       "Depósito - " + ValorDepositoMsg;

                await DisplayAlert("Forma de Pagamento", TextoMsg, "OK");

                con.AtivaTempoOcioso();

                await Navigation.PushAsync(new MainPage());

            }
            else
            {
                // Stored values are reais but entries hold cent digits, so each is scaled by 100
                // and formatted "0" (rounded, no decimals): 12.5 becomes "1250", which
                // ConverterReaisParaDecimal reads back as 12.50.
                valordinheiro = valordinheiro * 100;

                valorcheque = valorcheque * 100;

                valorcartao = valorcartao * 100;

                valordeposito = valordeposito * 100;


                EditDinheiro.Text = valordinheiro.ToString("0");

                EditCheque.Text = valorcheque.ToString("0");

                EditCartao.Text = valorcartao.ToString("0");

                EditDeposito.Text = valordeposito.ToString("0");
            }

            // Recomputes the fields and the remaining label from the entries. In the finished
            // branch this runs only after the navigation await completes.
            atualizavalorrestante();


        }


        /// <summary>
        /// The flag ends as the recebido value of the last row returned, so a group whose rows
        /// differ is judged by that row alone. An empty group leaves the flag unchanged.
        /// </summary>
        private void verificaliberacao()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();

            List<Conexao.contas_receber> idconta = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", idrecebmult);


            foreach (Conexao.contas_receber af in idconta)
            {
                if (af.recebido == "SIM")
                {
                    contafinalizada = "SIM";


                }
                else
                {
                    contafinalizada = "NAO";

                }
            }

        }


        /// <summary>
        /// Removes stored payment rows of all four kinds whose origin is this group, using delete
        /// statements run through Query. The loops copy valor from any rows the statements return
        /// into the message fields. Callers run it before inserting so each kind ends with at most
        /// one row.
        /// </summary>
        private void deletapgtoexistentes()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();

            List<Conexao.dinheiro> idpagdinheiro = con.consqlite.Query<Conexao.dinheiro>("delete from dinheiro where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);


            foreach (Conexao.dinheiro dcx in idpagdinheiro)
            {

                ValorDinheiroMsg = dcx.valor.ToString();
            }




            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();

            List<Conexao.cheque> idpagcheque = con.consqlite.Query<Conexao.cheque>("delete from cheque where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);


            foreach (Conexao.cheque cdc in idpagcheque)
            {

                ValorChequeMsg = cdc.valor.ToString();
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();

            List<Conexao.cartaobancario> idpagcartao = con.consqlite.Query<Conexao.cartaobancario>("delete from cartaobancario where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);


            foreach (Conexao.cartaobancario cdc in idpagcartao)
            {

                ValorCartaoMsg = cdc.valor.ToString();


            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();

            List<Conexao.depositobancario> idpagdeposito = con.consqlite.Query<Conexao.depositobancario>("delete from depositobancario where origem like 'RECEBIMENTO' and numeroorigem = ?", idrecebmult);


            foreach (Conexao.depositobancario ddb in idpagdeposito)
            {

                ValorDepositoMsg = ddb.valor.ToString();


            }

        }


        /// <summary>
        /// Works from the field amounts set by the last recompute, not from a fresh parse of the
        /// entries. Only kinds above zero get a row, and the receivables are not marked as paid
        /// here.
        /// </summary>
        private async void GerarPix(object sender, EventArgs args)
        {
            deletapgtoexistentes();

            if(valordinheiro > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();

                // Rows still present for this kind are fetched again by Id and deleted one by one
                // before the new row is inserted.
                List<Conexao.dinheiro> listadinheiro = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = ? and origem like 'RECEBIMENTO'", idrecebmult);

                foreach (Conexao.dinheiro ditem in listadinheiro)
                {
                    con.AbrirConSqLite();
                    Conexao.dinheiro deletadinheiro = con.consqlite.Get<Conexao.dinheiro>(ditem.Id);

                    con.consqlite.Delete(deletadinheiro);
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();

                // Cash rows also set numerodestino and destino to this group. The cheque, card and
                // deposit rows set only the origin fields.
                Conexao.dinheiro DINHEIRO = new Conexao.dinheiro();

                DINHEIRO.valor = valordinheiro;

                // Convert.ToInt32 throws FormatException here if the group id is not numeric,
                // before any row of this kind is inserted.
                DINHEIRO.numeroorigem = Convert.ToInt32(idrecebmult);

                DINHEIRO.origem = "RECEBIMENTO";

                DINHEIRO.numerodestino = Convert.ToInt32(idrecebmult);

                DINHEIRO.destino = "RECEBIMENTO";

                DINHEIRO.dataregistro = DateTime.Today;

                con.consqlite.Insert(DINHEIRO);


            }

            if (valorcheque > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();

                List<Conexao.cheque> listacheque = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = ? and origem like 'RECEBIMENTO'", idrecebmult);

                foreach(Conexao.cheque chitem in listacheque)
                {
                    con.AbrirConSqLite();
                    Conexao.cheque deletacheque = con.consqlite.Get<Conexao.cheque>(chitem.Id);

                    con.consqlite.Delete(deletacheque);
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();

                Conexao.cheque CHEQUE = new Conexao.cheque();

                CHEQUE.valor = valorcheque;

                CHEQUE.numeroorigem = Convert.ToInt32(idrecebmult);

                CHEQUE.origem = "RECEBIMENTO";

                CHEQUE.dataregistro = DateTime.Today;

                con.consqlite.Insert(CHEQUE);


            }

            if (valorcartao > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();

                List<Conexao.cartaobancario>  listacartao = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = ? and origem like 'RECEBIMENTO'", idrecebmult);

                foreach (Conexao.cartaobancario caitem in listacartao)
                {
                    con.AbrirConSqLite();
                    Conexao.cartaobancario deletacartao = con.consqlite.Get<Conexao.cartaobancario>(caitem.Id);

                    con.consqlite.Delete(deletacartao);
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();

                Conexao.cartaobancario CARTAO = new Conexao.cartaobancario();

                CARTAO.valor = valorcartao;

                CARTAO.numeroorigem = Convert.ToInt32(idrecebmult);

                CARTAO.origem = "RECEBIMENTO";

                CARTAO.dataregistro = DateTime.Today;

                con.consqlite.Insert(CARTAO);


            }

            if (valordeposito > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();

                List<Conexao.depositobancario> listadeposito = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = ? and origem like 'RECEBIMENTO'", idrecebmult);

                foreach(Conexao.depositobancario deitem in listadeposito)
                {
                    con.AbrirConSqLite();
                    Conexao.depositobancario deletadeposito = con.consqlite.Get<Conexao.depositobancario>(deitem.Id);

                    con.consqlite.Delete(deletadeposito);
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();

                Conexao.depositobancario DEPOSITO = new Conexao.depositobancario();

                DEPOSITO.valor = valordeposito;

                DEPOSITO.numeroorigem = Convert.ToInt32(idrecebmult);

                DEPOSITO.origem = "RECEBIMENTO";

                DEPOSITO.dataregistro = DateTime.Today;

                con.consqlite.Insert(DEPOSITO);


            }

            // Passes origin "RECEBIMENTO", the group id and the remaining amount; the last
            // argument is an empty string.
            await Navigation.PushAsync(new GeradorDePix("RECEBIMENTO", idrecebmult, valordiferenca, ""));

        }


        /// <summary>
        /// Navigates once for every config_sistema row: with several rows several pages are pushed,
        /// and with none the method does nothing and the page stays open. It is async void, so
        /// callers continue before navigation finishes.
        /// </summary>
        private async void FechaTela()
        {



            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();

            List<Conexao.config_sistema> configsis = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

            foreach (var config in configsis)
            {

                // Automatic sync sends the group id to AtualizaNuvem with "P"; otherwise the idle
                // timer is started and the main page opens.
                if (config.SincronizaAutomatico == "SIM")
                {
                    await Navigation.PushAsync(new AtualizaNuvem(idrecebmult, "P"));

                }
                else
                {
                    con.AtivaTempoOcioso();

                    await Navigation.PushAsync(new MainPage());
                }



            }



        }

        /// <summary>
        /// Drops the "R$ " prefix and every comma and period, then parses the remaining digits
        /// under pt-BR culture, so the result is a cent count: "R$ 0,00" gives 0, and "12,5" gives
        /// 125, that is 1.25. The cast to int truncates, and null, empty or non-numeric text, or a
        /// value beyond int range, throws; every caller catches that and uses zero.
        /// </summary>
        private static int ConverterReaisParaDecimal(string valor)
        {
            
            var culture = new System.Globalization.CultureInfo("pt-BR");

            int resultado = (int)decimal.Parse(valor.Replace("R$ ", "").Replace(",", "").Replace(".", ""), culture);
            return resultado;
        }


        private async void confirmarpagamentopepino(object sender, EventArgs args)
        {

            // Stays disabled on success, since FechaTela navigates away, and is re-enabled only
            // when the amount is rejected.
            btconfirmarpgto.IsEnabled = false;

            // Reparses all four entries here so the stored values match the text at the moment of
            // confirming, whatever the fields held before.
            try
            {
                var dinheiro = ConverterReaisParaDecimal(EditDinheiro.Text);
                valordinheiro = Convert.ToDouble(dinheiro) / 100;
            }
            catch
            {
                valordinheiro = 0;
            }

            try
            {
                var cheque = ConverterReaisParaDecimal(EditCheque.Text);
                valorcheque = Convert.ToDouble(cheque) / 100;
            }
            catch
            {
                valorcheque = 0;
            }

            try
            {
                var cartao = ConverterReaisParaDecimal(EditCartao.Text);
                valorcartao = Convert.ToDouble(cartao) / 100;
            }
            catch
            {
                valorcartao = 0;
            }

            try
            {
                var deposito = ConverterReaisParaDecimal(EditDeposito.Text);
                valordeposito = Convert.ToDouble(deposito) / 100;
            }
            catch
            {
                valordeposito = 0;
            }


            double totalpago = valordinheiro + valorcheque + valorcartao + valordeposito;

            // Logged before validation, so rejected attempts appear in the history too.
            con.RegistraHistorico("confirmarpagamentopepino tela PagamentoPepino id " + idrecebmult + " Total Pago " + totalpago.ToString());

            // Accepts only a total above zero and no greater than the group total; zero or
            // overpayment is rejected. The single & evaluates both comparisons, with the same
            // result as &&.
            if (totalpago > 0 & totalpago <= totalparareceber)
            {
                

                deletapgtoexistentes();

                // The stored rows of every kind are deleted above, so a group keeps at most one
                // row per kind, and a kind left at zero keeps no stored row.
                if (valordinheiro > 0)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.dinheiro>();

                    Conexao.dinheiro DINHEIRO = new Conexao.dinheiro();

                    DINHEIRO.valor = valordinheiro;

                    DINHEIRO.numeroorigem = Convert.ToInt32(idrecebmult);

                    DINHEIRO.origem = "RECEBIMENTO";

                    DINHEIRO.numerodestino = Convert.ToInt32(idrecebmult);

                    DINHEIRO.destino = "RECEBIMENTO";

                    DINHEIRO.dataregistro = DateTime.Today;

                    
                    con.consqlite.Insert(DINHEIRO);


                }

                if (valorcheque > 0)
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.cheque>();

                    Conexao.cheque CHEQUE = new Conexao.cheque();

                    CHEQUE.valor = valorcheque;

                    CHEQUE.numeroorigem = Convert.ToInt32(idrecebmult);

                    CHEQUE.origem = "RECEBIMENTO";

                    CHEQUE.dataregistro = DateTime.Today;

                    
                    con.consqlite.Insert(CHEQUE);


                }

                if (valorcartao > 0)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.cartaobancario>();

                    Conexao.cartaobancario CARTAO = new Conexao.cartaobancario();

                    CARTAO.valor = valorcartao;

                    CARTAO.numeroorigem = Convert.ToInt32(idrecebmult);

                    CARTAO.origem = "RECEBIMENTO";

                    CARTAO.dataregistro = DateTime.Today;

                    
                    con.consqlite.Insert(CARTAO);


                }

                if (valordeposito > 0)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.depositobancario>();

                    Conexao.depositobancario DEPOSITO = new Conexao.depositobancario();

                    DEPOSITO.valor = valordeposito;

                    DEPOSITO.numeroorigem = Convert.ToInt32(idrecebmult);

                    DEPOSITO.origem = "RECEBIMENTO";

                   
                    DEPOSITO.dataregistro = DateTime.Today;

                    con.consqlite.Insert(DEPOSITO);


                }

                // Each recebimentomult row of the group stores the split amounts, status
                // FINALIZADO and today's date.
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.recebimentomult>();

                List<Conexao.recebimentomult> listadados = con.consqlite.Query<Conexao.recebimentomult>("select * from recebimentomult where idrecebimentomult = ?", idrecebmult);


                foreach (Conexao.recebimentomult item in listadados)
                {

                    con.AbrirConSqLite();
                    Conexao.recebimentomult baixa = con.consqlite.Get<Conexao.recebimentomult>(item.Id);
                    baixa.valordinheiro = valordinheiro;
                    baixa.valorcheque = valorcheque;
                    baixa.valorcartao = valorcartao;
                    baixa.valordeposito = valordeposito;
                    baixa.status = "FINALIZADO";
                    baixa.data_recebido = DateTime.Today;
                    con.consqlite.Update(baixa);

                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.contas_receber>();

                // totalpago is spread over the receivables in the order returned. Example: 150.00
                // paid over rows of 100.00 and 80.00 gives 100.00 to the first, leaves 50.00, and
                // gives 50.00 to the second.
                List<Conexao.contas_receber> listaconta = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_mult = ?", idrecebmult);


                foreach (Conexao.contas_receber item in listaconta)
                {

                    con.AbrirConSqLite();
                    Conexao.contas_receber baixa = con.consqlite.Get<Conexao.contas_receber>(item.Id);
                    // Every row of the group is marked as received, including rows that end with a
                    // settled value of 0.
                    baixa.recebido = "SIM";

                    // When the remainder equals the row value, the else branch assigns totalpago,
                    // which is the same amount.
                    if (totalpago > item.valor)
                    {
                        baixa.valor_quitado = item.valor;
                    }
                    else
                    {

                        if (totalpago > 0)
                        {
                            baixa.valor_quitado = totalpago;
                        }
                        else
                        {
                            baixa.valor_quitado = 0;
                        }

                    }


                    // The running remainder can go negative, and every later row then settles 0.
                    totalpago = totalpago - item.valor;

                    con.consqlite.Update(baixa);

                }

                // FechaTela is not awaited, so this handler returns as soon as navigation starts.
                FechaTela();

            }
            else
            {
                btconfirmarpgto.IsEnabled = true;

                // The button is re-enabled before the alert so the user can correct the entries
                // and confirm again.
                await DisplayAlert("Atenção", "Favor verificar o pagamento!", "OK");

            }

        }



    }
}
