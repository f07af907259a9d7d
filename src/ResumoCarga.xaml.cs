/*
 * Builds a per-load summary screen from local SQLite tables read through Conexao, and lets the
 * user share it as text. The constructor runs every query once. It counts orders and receivables,
 * sums payment columns from pedido and recebimentomult, computes commission and the company net
 * total, and writes each result into a label. totalliquidoempresa is kept in a field because
 * atualizavalorrestantevendedor later subtracts the seller's typed payments from it whenever an
 * amount Entry changes. The share handler builds the receipt from the labels' current texts, so it
 * shows exactly what is on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumoCarga : ContentPage
    {
        /// <summary>
        /// Single connection helper for the page; AbrirConSqLite is called again before each query
        /// block, so each block opens the connection itself.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// Commission percentage read from config_sistema; it stays 0 when the table has no rows.
        /// </summary>
        double porcentcomissaovendedor;
        /// <summary>
        /// Company net total set in the constructor; atualizavalorrestantevendedor reads it to
        /// compute the amount the seller still owes, so the constructor must run first.
        /// </summary>
        double totalliquidoempresa;
        double valordinheirovendedor;
        double valorchequevendedor;
        double valorcartaovendedor;
        double valordepositovendedor;
        /// <summary>
        /// Sum of the four seller amounts, recomputed on each Entry change.
        /// </summary>
        double totalpagamentosvendedor;
        /// <summary>
        /// Net total minus the seller's payments; for example 900 - 850 = 50 still owed.
        /// </summary>
        double valordiferencavendedor;
        /// <summary>
        /// Rebuilt from scratch on every share, so earlier contents never carry over.
        /// </summary>
        string textodocomprovante;
        double ValorDinheiroVendedorInicial;
        double ValorChequeVendedorInicial;
        double ValorCartaoVendedorInicial;
        double ValorDepositoVendedorInicial;
        string espacovazio;
        /// <summary>
        /// Config flag; only the exact text "SIM" deducts travel expenses from the net total, and
        /// null or any other value skips the deduction.
        /// </summary>
        string descontardespesa;
        public ResumoCarga()
        {
            InitializeComponent();

            porcentcomissaovendedor = 0;

            // CreateTable runs before each Query so the select has a table to read even on a
            // database where it was never created.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var t2 = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            List<Conexao.config_sistema> lista2 = t2.ToList();
            // With several config rows, the last row's values win; with none, the XAML default
            // visibility of BlocoValores is kept.
            foreach (Conexao.config_sistema a in lista2)
            {
                try
                {
                    // The try leaves the percentage at 0 if reading the row's value throws.
                    porcentcomissaovendedor = a.porcent_comissao_vendedor;

                }
                catch
                {
                    porcentcomissaovendedor = 0;
                }
                descontardespesa = a.DescontarDespesaTotalResumo;

                // Controls whether the cash, commission and seller-payment block is shown;
                // imprimircompartilhar checks the same visibility before adding those lines to the
                // receipt.
                if (a.ResumoBlocoValoresVisivel == "SIM")
                {
                    BlocoValores.IsVisible = true;
                }
                else
                {
                    BlocoValores.IsVisible = false;
                }
            }

            //PEGA O NOME DA PRACA
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.praca>();
            var t1 = con.consqlite.Query<Conexao.praca>("select * from praca");
            List<Conexao.praca> lista1 = t1.ToList();
            // Only the last praca row's name remains in the label; an empty table leaves the label
            // unchanged.
            foreach (Conexao.praca a in lista1)
            {
                LabelNomePraca.Text = a.nome;
            }


            double pedidoscobranca = 0;
            //PEGA O NUMERO DE PEDIDOS DE COBRANCA DO DIA
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // LIKE without wildcards matches the whole string but ignores ASCII case in SQLite,
            // whereas the status comparisons with = and <> are case-sensitive.
            var t3 = con.consqlite.Query<Conexao.pedido>("select * from pedido where origem_ao_importar like 'CONFIRMADO'  and status like 'CONFIRMADO'");
            List<Conexao.pedido> lista3 = t3.ToList();
            // Counts rows one by one; the count is kept in a double and shown with ToString.
            foreach (Conexao.pedido a in lista3)
            {
                pedidoscobranca = pedidoscobranca + 1;
            }
            LabelTotalPedCobrancaAberto.Text = pedidoscobranca.ToString();

            pedidoscobranca = 0;
            //PEGA O NUMERO DE PEDIDOS DE COBRANCA DO DIA
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // Same origin filter as above, but with any status other than CONFIRMADO, so the two
            // counts split imported confirmed orders into still-open and finished.
            var t4 = con.consqlite.Query<Conexao.pedido>("select * from pedido where origem_ao_importar like 'CONFIRMADO'  and status <> 'CONFIRMADO'");
            List<Conexao.pedido> lista4 = t4.ToList();
            foreach (Conexao.pedido a in lista4)
            {
                pedidoscobranca = pedidoscobranca + 1;
            }
            LabelTotalPedCobrancaFinalizados.Text = pedidoscobranca.ToString();



            double pepinoscobranca = 0;
            //PEGA O OS PEPINOS DE COBRANCA DO DIA PENDENTES
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            // The inner join counts only receivables whose id_cliente_firebird matches a row in
            // clientes.
            var t5 = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber as p inner join clientes as c on p.id_cliente_firebird = c.idclientefirebird where recebido like 'NAO'");
            List<Conexao.contas_receber> lista5 = t5.ToList();
            foreach (Conexao.contas_receber a in lista5)
            {
                pepinoscobranca = pepinoscobranca + 1;
            }
            LabelTotalPepinoCobAberto.Text = pepinoscobranca.ToString();


            pepinoscobranca = 0;
            //PEGA O OS PEPINOS DE COBRANCA DO DIA RECEBIDOS
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            // Same join as the open count, restricted to rows marked as received.
            var t6 = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber as p inner join clientes as c on p.id_cliente_firebird = c.idclientefirebird where recebido like 'SIM'");
            List<Conexao.contas_receber> lista6 = t6.ToList();
            foreach (Conexao.contas_receber a in lista6)
            {
                pepinoscobranca = pepinoscobranca + 1;
            }
            LabelTotalPepinoCobFinalizados.Text = pepinoscobranca.ToString();

            



            double pepinosnovos = 0;
            //PEGA O NUMERO DE PEPINOS NOVOS(PEDIDO CONFIRMADO RECEBER NO DIA)
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // lista7 is reused below to sum the value of these new pepinos, so the count and the
            // value cover the same rows.
            var t7 = con.consqlite.Query<Conexao.pedido>("select * from pedido where origem_ao_importar like 'CONFIRMADO'  and status = 'PEPINO'");
            List<Conexao.pedido> lista7 = t7.ToList();
            foreach (Conexao.pedido a in lista7)
            {
                pepinosnovos = pepinosnovos + 1;
            }
            LabelTotalPepinosNovos.Text = pepinosnovos.ToString();


            //PEGA O VALOR EM R$ DE PEPINOS NOVOS
            double valorpepinosnovos;
            try
            {
                // Sum over an empty list returns 0, so the catch only matters if reading a
                // property throws.
                valorpepinosnovos = lista7.Sum(a => a.totalpepino);
            }
            catch
            {
                valorpepinosnovos = 0;
            }
            double porcenttotalpepinosnovos;
            try
            {
                //PEGA O TOTAL EM R$ NOTAS CONFIRMADAS
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                // Same filter as the finished-orders count; its totalvenda sum is the base of the
                // percentage.
                var t9 = con.consqlite.Query<Conexao.pedido>("select * from pedido where origem_ao_importar like 'CONFIRMADO'  and status <> 'CONFIRMADO'");
                List<Conexao.pedido> lista9 = t9.ToList();
                double totalvendasnotasconfirmadas;
                try
                {
                    totalvendasnotasconfirmadas = lista9.Sum(a => a.totalvenda);
                }
                catch
                {
                    totalvendasnotasconfirmadas = 0;
                }

                // Percentage of new pepinos against finished sales, guarded against division by
                // zero; for example 50 in pepinos over 400 in sales gives 12.5. It is shown
                // without rounding or a percent sign.
                porcenttotalpepinosnovos = totalvendasnotasconfirmadas == 0 ? 0 : (valorpepinosnovos * 100) / totalvendasnotasconfirmadas;
                LabelPorcentPepinosNovos.Text = porcenttotalpepinosnovos.ToString();

                //ADICIONA AS CONTAS NOS RESPECTIVOS LOCAIS
                LabelTotalValorPepinosNovos.Text = valorpepinosnovos.ToString("C");
            }
            catch
            {
                LabelTotalValorPepinosNovos.Text = "0";
                LabelPorcentPepinosNovos.Text = "0";
            }



            double pedidosnovos = 0;
            //PEGA O NUMERO DE PEDIDOS NOVOS(NOTAS CONFIRMADAS DIA - DIGITADAS)
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // New orders are those typed on the device (origin DIGITADO) and still confirmed,
            // unlike the imported orders counted above.
            var t10 = con.consqlite.Query<Conexao.pedido>("select * from pedido where origem_ao_importar like 'DIGITADO'  and status = 'CONFIRMADO'");
            List<Conexao.pedido> lista10 = t10.ToList();
            foreach (Conexao.pedido a in lista10)
            {
                pedidosnovos = pedidosnovos + 1;
            }
            LabelTotalPedidosNovos.Text = pedidosnovos.ToString();


            //PEGA O VALOR EM R$ ESPECIE
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // Only the four payment columns are selected, so other properties of the mapped
            // objects keep their defaults. The filter keeps orders whose status differs from their
            // import origin.
            var t11 = con.consqlite.Query<Conexao.pedido>("select totaldinheiro, totalcheque, totaldeposito, totalcartao from pedido where status <> origem_ao_importar");
            List<Conexao.pedido> lista11 = t11.ToList();

            double totaldinheiro;
            try
            {
                totaldinheiro = lista11.Sum(a => a.totaldinheiro);
            }
            catch
            {
                totaldinheiro = 0;
            }

            double totalcheque;
            try
            {
                totalcheque = lista11.Sum(a => a.totalcheque);
            }
            catch
            {
                totalcheque = 0;
            }

            double totalcartao;
            try
            {
                totalcartao = lista11.Sum(a => a.totalcartao);
            }
            catch
            {
                totalcartao = 0;
            }

            double totaldeposito;
            try
            {
                totaldeposito = lista11.Sum(a => a.totaldeposito);
            }
            catch
            {
                totaldeposito = 0;
            }


            // Payments from recebimentomult are added only when their status is FINALIZADO.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.recebimentomult>();
            var t12 = con.consqlite.Query<Conexao.recebimentomult>("select valordinheiro, valorcheque, valorcartao, valordeposito from recebimentomult where status = 'FINALIZADO'");
            List<Conexao.recebimentomult> lista12 = t12.ToList();

            double totaldinheiromult;
            try
            {
                totaldinheiromult = lista12.Sum(a => a.valordinheiro);
            }
            catch
            {
                totaldinheiromult = 0;
            }

            double totalchequemult;
            try
            {
                totalchequemult = lista12.Sum(a => a.valorcheque);
            }
            catch
            {
                totalchequemult = 0;
            }

            double totalcartaomult;
            try
            {
                totalcartaomult = lista12.Sum(a => a.valorcartao);
            }
            catch
            {
                totalcartaomult = 0;
            }

            double totaldepositomult;
            try
            {
                totaldepositomult = lista12.Sum(a => a.valordeposito);
            }
            catch
            {
                totaldepositomult = 0;
            }

            // Each payment type's final total combines the order payments with the finished
            // recebimentomult payments; these four values drive the grand total, commission and
            // net total.
            double totaldinheiroFINAL = totaldinheiro + totaldinheiromult;
            double totalchequeFINAL = totalcheque + totalchequemult;
            double totalcartaoFINAL = totalcartao + totalcartaomult;
            double totaldepositoFINAL = totaldeposito + totaldepositomult;

            LabelTotalDinheiro.Text = totaldinheiroFINAL.ToString("C");
            LabelTotalCheque.Text = totalchequeFINAL.ToString("C");
            LabelTotalCartao.Text = totalcartaoFINAL.ToString("C");
            LabelTotalDeposito.Text = totaldepositoFINAL.ToString("C");

            double totalgeral = 0;
            totalgeral = totaldinheiroFINAL + totalchequeFINAL + totalcartaoFINAL + totaldepositoFINAL;

            // Currency format "C" follows the device's current culture.
            LabelTotalGeralRecebido.Text = totalgeral.ToString("C");



            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.DespesasViagem>();
            var t14 = con.consqlite.Query<Conexao.DespesasViagem>("select * from DespesasViagem");
            List<Conexao.DespesasViagem> lista14 = t14.ToList();
            double gasolinatotal;
            try
            {
                // All DespesasViagem rows are summed with no filter; the result is also used as
                // the expense deduction in the net total.
                gasolinatotal = lista14.Sum(a => a.valor);
            }
            catch
            {
                gasolinatotal = 0;
            }
            LabelTotalDespesasViagem.Text = gasolinatotal.ToString("C");



            //COMISSAO
            double tototalvendaeprocessar = 0;
            // Equal to totalgeral: the commission base is everything received across the four
            // payment types.
            tototalvendaeprocessar = totaldinheiroFINAL + totalchequeFINAL + totalcartaoFINAL + totaldepositoFINAL;


            double totalcomissao = 0;
            // Example: 5 percent on 2000 received gives 5 * 2000 / 100 = 100.
            totalcomissao = porcentcomissaovendedor * tototalvendaeprocessar / 100;
            try
            {
                totalcomissao = porcentcomissaovendedor * tototalvendaeprocessar / 100;
            
            }
            catch
            {
                totalcomissao = 0;
            }
            LabelTotalComissao.Text = totalcomissao.ToString("C");

            totalliquidoempresa = 0;
            try
            {
                // With 2000 received, 100 commission and 150 expenses, "SIM" gives 1750; otherwise
                // the result is 1900.
                if (descontardespesa == "SIM")
                {
                    totalliquidoempresa = tototalvendaeprocessar - totalcomissao - gasolinatotal;

                }
                else
                {
                    totalliquidoempresa = tototalvendaeprocessar - totalcomissao;

                }


            }
            catch
            {
                totalliquidoempresa = tototalvendaeprocessar - totalcomissao;
            }
            

            LabelTotalLiquidoEmpresa.Text = totalliquidoempresa.ToString("C");


            //TOTAL VENDA BRUTA
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // Same finished-imported-orders filter used for the pepino percentage; its sums feed
            // the gross-sale and per-method sale labels.
            var t15 = con.consqlite.Query<Conexao.pedido>("select * from pedido where origem_ao_importar like 'CONFIRMADO'  and status <> 'CONFIRMADO'");
            List<Conexao.pedido> lista15 = t15.ToList();
            double totalvendabruta;
            try
            {
                totalvendabruta = lista15.Sum(a => a.totalvenda);
            }
            catch
            {
                totalvendabruta = 0;
            }

            double totaldinheiro15;
            try
            {
                totaldinheiro15 = lista15.Sum(a => a.totaldinheiro);
            }
            catch
            {
                totaldinheiro15 = 0;
            }
            double totalcheque15;
            try
            {
                totalcheque15 = lista15.Sum(a => a.totalcheque);
            }
            catch
            {
                totalcheque15 = 0;
            }
            double totalcartao15;
            try
            {
                totalcartao15 = lista15.Sum(a => a.totalcartao);
            }
            catch
            {
                totalcartao15 = 0;
            }
            double totaldeposito15;
            try
            {
                totaldeposito15 = lista15.Sum(a => a.totaldeposito);
            }
            catch
            {
                totaldeposito15 = 0;
            }
            double totalvendabrutaaprazo;
            // The part sold on credit is gross sales minus what was paid in each method; for
            // example 1000 - 600 - 100 - 0 - 200 = 100.
            totalvendabrutaaprazo = totalvendabruta - totaldinheiro15 - totalcheque15 - totalcartao15 - totaldeposito15;

            double comissaototalvendabruta;
            try
            {
                comissaototalvendabruta = lista15.Sum(a => a.valorcomissao);
            }
            catch
            {
                comissaototalvendabruta = 0;
            }

            double totalvendabrutafinal;
            // Gross sale shown includes the commission stored on each order.
            totalvendabrutafinal = totalvendabruta + comissaototalvendabruta;
            // Rounds to one decimal place: 123.46 becomes 1234.6, rounds to 1235, then 123.5.
            // Math.Round's default rounds exact halves to the even neighbour, so 1234.5 becomes
            // 1234.
            totalvendabrutafinal = Math.Round(totalvendabrutafinal * 10) / 10;
            LabelTotalVendaBruta.Text = totalvendabrutafinal.ToString("C");



            //TOTAL VENDA
            LabelTotalVenda.Text = totalvendabruta.ToString("C");


            //TOTAL VENDA - NOVOS
            double totalvendabrutamenosnovos;
            try
            {
                // Sales on finished imported orders minus the value of new pepinos; the result may
                // be negative.
                totalvendabrutamenosnovos = totalvendabruta - valorpepinosnovos;

             }
            catch
            {
                totalvendabrutamenosnovos = 0;
            }

            LabelTotalVendaMenosPepinoNovo.Text = totalvendabrutamenosnovos.ToString("C");

            //TOTAL VENDA DINHEIRO
            LabelTotalVendaDinheiro.Text = totaldinheiro15.ToString("C");

            //TOTAL VENDA CHEQUE
            LabelTotalVendaCheque.Text = totalcheque15.ToString("C");

            //TOTAL VENDA CARTAO
            LabelTotalVendaCartao.Text = totalcartao15.ToString("C");

            //TOTAL VENDA DEPOSITO
            LabelTotalVendaDeposito.Text = totaldeposito15.ToString("C");

            //TOTAL VENDA APRAZO
            LabelTotalVendaPepino.Text = totalvendabrutaaprazo.ToString("C");



            //RECEBIMENTO DINHEIRO
            double recebimentodinheiro = 0;
            // Money received for older debts is the final cash total minus the cash paid on this
            // load's finished orders; for example 700 - 600 = 100. The other three methods follow
            // the same rule.
            recebimentodinheiro = totaldinheiroFINAL - totaldinheiro15;

            //RECEBIMENTO CHEQUE
            double recebimentocheque = 0;
            recebimentocheque = totalchequeFINAL - totalcheque15;

            //RECEBIMENTO CARTAO
            double recebimentocartao = 0;
            recebimentocartao = totalcartaoFINAL - totalcartao15;

            //RECEBIMENTO DEPOSITO
            double recebimentodeposito = 0;
            recebimentodeposito = totaldepositoFINAL - totaldeposito15;






            //TOTAL RECEBIMENTO EM PEPINO NA DATA
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            // Unlike the receivables counts above, this query has no join with clientes, so it
            // sums every received receivable.
            var t16 = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where recebido like 'SIM'");
            List<Conexao.contas_receber> lista16 = t16.ToList();
            double totalpepinorecebido;
            try
            {
                totalpepinorecebido = lista16.Sum(a => a.valor_quitado);
            }
            catch
            {
                totalpepinorecebido = 0;
            }

            LabelTotalPepinos.Text = totalpepinorecebido.ToString("C");


            //PEPINO DINHEIRO
            LabelTotalPepinosDinheiro.Text = recebimentodinheiro.ToString("C");

            //PEPINO CHEQUE
            LabelTotalPepinosCheque.Text = recebimentocheque.ToString("C");

            //PEPINO CARTAO
            LabelTotalPepinosCartao.Text = recebimentocartao.ToString("C");

            //PEPINO DEPOSITO
            LabelTotalPepinosDeposito.Text = recebimentodeposito.ToString("C");


            // Runs last so that totalliquidoempresa and all labels are already set when it
            // executes.
            verificapgtovendedor();


        }

        async void clickbotaovoltar(object sender, EventArgs args)
        {
            // Returns to the previous page on the navigation stack.
            await Navigation.PopAsync();
        }

        void OnAgeTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Any change to a seller amount recomputes every amount from all four Entries, not
            // just the edited one.
            atualizavalorrestantevendedor();
        }
        /// <summary>
        /// Strips "R$ ", commas and periods, then parses the remaining digits as a count of cents;
        /// for example "R$ 12,34" becomes "1234", which the caller divides by 100 to get 12.34.
        /// Null or non-numeric text throws, and the caller treats that as 0.
        /// </summary>
        static int ConverterReaisParaDecimal(string valor)
        {
            var normalized = valor.Replace("R$ ", "").Replace(",", "").Replace(".", "");
            return (int)decimal.Parse(normalized, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
        }

        void atualizavalorrestantevendedor()
        {
          

            try
            {
                // Each Entry is parsed in its own try, so a bad value in one field zeroes only
                // that field.
                var quantidade = ConverterReaisParaDecimal(EditDinheiroVendedor.Text);

                // Converts the cent count back to reais.
                valordinheirovendedor = Convert.ToDouble(quantidade) / 100;
            }
            catch
            {
                valordinheirovendedor = 0;
            }
            try
            {
                var quantidade = ConverterReaisParaDecimal(EditChequeVendedor.Text);
                valorchequevendedor = Convert.ToDouble(quantidade) / 100;
            }
            catch
            {
                valorchequevendedor = 0;
            }
            try
            {
                var quantidade = ConverterReaisParaDecimal(EditCartaoVendedor.Text);
                valorcartaovendedor = Convert.ToDouble(quantidade) / 100;
            }
            catch
            {
                valorcartaovendedor = 0;
            }
            try
            {
                var quantidade = ConverterReaisParaDecimal(EditDepositoVendedor.Text);
                valordepositovendedor = Convert.ToDouble(quantidade) / 100;
            }
            catch
            {
                valordepositovendedor = 0;
            }

            totalpagamentosvendedor = valordinheirovendedor + valorchequevendedor + valorcartaovendedor + valordepositovendedor;
            valordiferencavendedor = totalliquidoempresa - totalpagamentosvendedor;

            // The remaining amount uses the net total fixed at construction; it does not re-read
            // the database.
            LabelTotalPgtoEntregue.Text = totalpagamentosvendedor.ToString("C");
            LabelValorRestantePgtoVendedor.Text = valordiferencavendedor.ToString("C");
        }

        async void imprimircompartilhar(object sender, EventArgs args)
        {
                        
            // The receipt is built from label and Entry texts, so it includes their currency
            // formatting and reflects the current screen state.
            textodocomprovante = "------------------------------------------" + Environment.NewLine + "RESUMO DA CARGA" + Environment.NewLine + "------------------------------------------" + Environment.NewLine + "Praça :" + LabelNomePraca.Text + Environment.NewLine + "Pedidos Cobrança Abertos:" + LabelTotalPedCobrancaAberto.Text + " Finalizados:" + LabelTotalPedCobrancaFinalizados.Text + Environment.NewLine + "Pepinos/Cheques Cobrança Abertos :" + LabelTotalPepinoCobAberto.Text + " Finalizados:" + LabelTotalPepinoCobFinalizados.Text + Environment.NewLine + "Pedidos Novos :" + LabelTotalPedidosNovos.Text + Environment.NewLine + Environment.NewLine + "Pepinos Novos :" + LabelTotalPepinosNovos.Text + Environment.NewLine + "Valor Pepinos Novos :" + LabelTotalValorPepinosNovos.Text + Environment.NewLine + "% Pepinos Novos Em Relação Vendas :" + LabelPorcentPepinosNovos.Text + Environment.NewLine + Environment.NewLine;

            // Value lines are added only when the values block is visible, which follows the
            // config flag read in the constructor.
            if (BlocoValores.IsVisible)
            {
                textodocomprovante = textodocomprovante + "Total Recebido Em Especie" + Environment.NewLine + "Dinheiro" + LabelTotalDinheiro.Text + Environment.NewLine + "Cheque" + LabelTotalCheque.Text + Environment.NewLine + "Cartão" + LabelTotalCartao.Text + Environment.NewLine + "Deposito" + LabelTotalDeposito.Text + Environment.NewLine + Environment.NewLine + "Comissão Vendedor" + LabelTotalComissao.Text + Environment.NewLine + "Valor Líquido Empresa" + LabelTotalLiquidoEmpresa.Text + Environment.NewLine + Environment.NewLine + "Detalha Pgto Entregue Vendedor" + Environment.NewLine + "Dinheiro" + EditDinheiroVendedor.Text + Environment.NewLine + "Cheque" + EditChequeVendedor.Text + Environment.NewLine + "Cartão" + EditCartaoVendedor.Text + Environment.NewLine + "Deposito" + EditDepositoVendedor.Text + Environment.NewLine + Environment.NewLine + "Total Pgto Entregue" + LabelTotalPgtoEntregue.Text + Environment.NewLine + "Valor Restante" + LabelValorRestantePgtoVendedor.Text + Environment.NewLine;
            }

            // Hands the assembled text to CompartilharTexto.
            await CompartilharTexto(textodocomprovante);
        }
    }
}
