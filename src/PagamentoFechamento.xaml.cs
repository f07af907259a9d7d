/*
 * Records how an order is paid across cash, cheque, card and deposit, and closes the order in the
 * local SQLite database. The constructor loads any stored payments into four editors that hold
 * whole cents. It then computes the remainder against the order value plus the pepino value, and
 * for an order whose status already differs from its import origin it only shows the stored
 * amounts and goes to MainPage. Confirming re-reads the editors, picks status FECHADO or PEPINO
 * and runs primeiraparteconfirmarpagamento, which calls segundaparteconfirmarpagamento to replace
 * the payment rows and update the pedido row. When fecharcompepino is "SIM", the amount paid above
 * the order value is also applied as a vale to the client's open receivables through
 * quitarcontasrecebimento.
 */
using System;
using System.Globalization;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagamentoFechamento : ContentPage
    {
        /// <summary>
        /// Shared SQLite helper; every method calls AbrirConSqLite and CreateTable before touching
        /// a table, so each table exists even on first use.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// StatusParaGravar is set to "FECHADO" or "PEPINO" by confirmarpagamento and written to
        /// the pedido row by segundaparteconfirmarpagamento; pedidofinalizado is "SIM", "NAO", or
        /// null when no pedido row matches; fecharcompepino is compared against "SIM" and "NAO".
        /// </summary>
        String StatusParaGravar, pedidoselecionado, pedidofinalizado, ValorDinheiroMsg, ValorChequeMsg,
                 ValorCartaoMsg, ValorDepositoMsg, TextoMsg, fecharcompepino;
        /// <summary>
        /// After lancavalorespgto the four initial values hold cents, the stored value times 100,
        /// so a stored 12.5 becomes 1250; valordopedido and valordopepino stay in reais.
        /// </summary>
        double ValorDinheiroInicial, ValorChequeInicial, ValorCartaoInicial, ValorDepositoInicial, valordopedido,valordopepino;
        String idpedidonosqlite, clientenome, layouttela;
        int idclientenosqlite;
        /// <summary>
        /// Amounts in reais parsed from the editors; valortotaldopedidoparaacertar is order plus
        /// pepino, and valordiferenca is that total minus totalpagamentos, positive while something
        /// remains unpaid and negative when overpaid.
        /// </summary>
        double valordinheiro, valorcheque, valorcartao, valordeposito, totalpagamentos, valortotaldopedidoparaacertar,
               valordiferenca, valorcomissaogeradoprocliente;
        /// <summary>
        /// Number given to the recebimentomult row and to the receivables it settles, taken from
        /// the ID_RECEBMULT counter in quitarcontasrecebimento.
        /// </summary>
        int numeronovorecebmult;

        /// <summary>
        /// The order of steps matters: lancavalorespgto needs pedidoselecionado and the total
        /// already set, and verificaliberacao must run before pedidofinalizado is tested. Example:
        /// valorpedido 100 and valorpepino 30 give a total to settle of 130, shown in currency
        /// format.
        /// </summary>
        public PagamentoFechamento (string idpedido, double valorpedido, double valorcomissaocliente, string fechadocompepino, double valorpepino, string nomecliente)
        {
            InitializeComponent ();
            clientenome = nomecliente;
            pedidoselecionado = idpedido;
            valorcomissaogeradoprocliente = valorcomissaocliente;
            valortotaldopedidoparaacertar = valorpedido+valorpepino;
            valordopedido = valorpedido;
            valordopepino = valorpepino;
            fecharcompepino = fechadocompepino;
            // Fills the editors from stored payment rows and computes the remainder label.
            lancavalorespgto();
            labeltotalpedido.Text = valortotaldopedidoparaacertar.ToString("C");
            verificaliberacao(pedidoselecionado);
            // A missing pedido row leaves pedidofinalizado null, which counts as not closed.
            // lancavalorespgtonamsg is async void, so the constructor does not wait for its alert
            // or the move to MainPage and goes on with the layout setup.
            if (pedidofinalizado=="SIM")
            {
                btconfirmarpgto.IsEnabled = false;
                lancavalorespgtonamsg();
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // With several config rows the last one decides; with none, layouttela stays null,
            // which is not "celular", so the full labels and default padding are kept.
            var registros = con.consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema").ToList();
            foreach(Conexao.config_sistema reg in registros)
            {
                if (reg.TamanhoLayout=="tablet")
                {
                    layouttela = "tablet";
                }
                else
                {
                    layouttela = "celular";
                }
            }
            if (layouttela=="celular")
            {
                btpedido.Text = "Ped";
                btresumotitulo.Text = "Resu";
                btpagamentostitulo.Text = "Pgto";
                btmenu.Text = "Menu";
                stackpedido.Padding = new Thickness(-20, 0, -20, 0);
                stackresumo.Padding = new Thickness(-20, 0, -20, 0);
                stackpgto.Padding = new Thickness(-20, 0, -20, 0);
                stackmenu.Padding = new Thickness(-20, 0, -20, 0);
            }
        }
        
        /// <summary>
        /// Shows the busy indicator before pushing FechamentoPedido for the same order and client;
        /// this method does not hide the indicator again.
        /// </summary>
        private async void voltarparapedido(object sender, EventArgs args)
        {
            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;
            await Navigation.PushAsync(new FechamentoPedido(pedidoselecionado, clientenome));
        }
        private async void abreomenu(object sender, EventArgs args)
        {
            // Choosing Cancel or dismissing the sheet returns a value that matches none of the
            // options below, so nothing happens.
            var action = await DisplayActionSheet("Menu", "Cancel", null, "Transferir Pedido", "Ler Cod. Barras",
                "Dados Do Cliente");

            // Both the transfer and the barcode options are refused on this page with the same
            // message.
            if (action == "Transferir Pedido")
            {
                await DisplayAlert("Ação Negada!", "Apenas na opção pedido", "OK");
            }

            if (action == "Ler Cod. Barras")
            {
                await DisplayAlert("Ação Negada!", "Apenas na opção pedido", "OK");
            }

            if (action == "Dados Do Cliente")
            {
                DadosDoCliente();
            }
        }
        /// <summary>
        /// Finds the pedido row by idpedidofirebird and opens CadCliente with its local idcliente;
        /// one page is pushed per matching row, and none when the order is not found locally.
        /// </summary>
        private async void DadosDoCliente()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var registros = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?",
                                                                pedidoselecionado).ToList();
            foreach (Conexao.pedido reg in registros)
            {
                await Navigation.PushAsync(new CadCliente(reg.idcliente.ToString(), "0"));
            }
        }
        private async void voltar(object sender, EventArgs args)
        {
            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;
            // The first amount passed is the order value plus the client commission, then the
            // commission, then the bare order value; the pepino value is not passed back.
            await Navigation.PushAsync(new ResumoFechamentoPedido(pedidoselecionado, (valordopedido + valorcomissaogeradoprocliente),valorcomissaogeradoprocliente, valordopedido, clientenome));       
        }

        /// <summary>
        /// Each editor holds cents; a failed parse of null, empty or non-numeric text counts as
        /// zero instead of raising. Example: total 130, editors "10000" and "2000", others empty,
        /// give 100 + 20 = 120 paid and 10 remaining, formatted as currency in the current culture.
        /// </summary>
        private void atualizavalorrestante()
        {
            try
            {
                // Example: "1250" parses to 1250, and dividing by 100 gives 12.50.
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditDinheiro.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valordinheiro = ValorConvertidoDouble / 100;
            }
            catch
            {
                valordinheiro = 0;
            }

            try
            {
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditCheque.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valorcheque = ValorConvertidoDouble / 100;
            }
            catch
            {
                valorcheque = 0;
            }

            try
            {
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditCartao.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valorcartao = ValorConvertidoDouble / 100;
            }
            catch
            {
                valorcartao = 0;
            }

            try
            {
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditDeposito.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valordeposito = ValorConvertidoDouble / 100;
            }
            catch
            {
                valordeposito = 0;
            }

            // Only these four parsed amounts count; a negative difference is shown as a negative
            // amount.
            totalpagamentos = (valordinheiro + valorcheque + valorcartao + valordeposito);
            valordiferenca = valortotaldopedidoparaacertar - totalpagamentos;
            labeltotalrestante.Text = valordiferenca.ToString("C");
        }
        /// <summary>
        /// Recomputes the remainder on each text change, so the label follows what is typed.
        /// </summary>
        void OnAgeTextChanged(object sender, TextChangedEventArgs e)
        {
            atualizavalorrestante();
        }

        /// <summary>
        /// For each payment type, when several rows exist for this order the last one read wins;
        /// with none the value stays 0.
        /// </summary>
        private void lancavalorespgto()
        {
            ValorDinheiroInicial = 0;
            ValorChequeInicial = 0;
            ValorCartaoInicial = 0;
            ValorDepositoInicial = 0;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();
            var registros = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = ?",
                                                                pedidoselecionado).ToList();
            foreach (Conexao.dinheiro reg in registros)
            {
                ValorDinheiroInicial = reg.valor;
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();
            var registros1 = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = ?",
                                                                  pedidoselecionado).ToList();
            foreach (Conexao.cheque reg in registros1)
            {
                ValorChequeInicial = reg.valor;
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();
            var registros2 = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = ?",
                                                                 pedidoselecionado).ToList();
            foreach (Conexao.cartaobancario reg in registros2)
            {
                ValorCartaoInicial = reg.valor;
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();
            var registros3 = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = ?",
                                                                 pedidoselecionado).ToList();
            foreach (Conexao.depositobancario reg in registros3)
            {
                ValorDepositoInicial = reg.valor;
            }

            // Converted to cents so the editors hold the digit-only form that
            // ConverterReaisParaDecimal reads back; ToString("0") rounds to a whole number, e.g.
            // 12.5 becomes "1250".
            ValorDinheiroInicial *= 100;
            ValorChequeInicial *= 100;
            ValorCartaoInicial *= 100;
            ValorDepositoInicial *= 100;

            EditDinheiro.Text = ValorDinheiroInicial.ToString("0");
            EditCheque.Text = ValorChequeInicial.ToString("0");
            EditCartao.Text = ValorCartaoInicial.ToString("0");
            EditDeposito.Text = ValorDepositoInicial.ToString("0");

            // Called explicitly so labeltotalrestante reflects the loaded amounts as soon as the
            // page opens.
            atualizavalorrestante();
        }
        /// <summary>
        /// Unlike lancavalorespgto, shows each stored amount through double.ToString in the current
        /// culture and defaults to "0,00" when a type has no row; after the alert closes it calls
        /// AtivaTempoOcioso and pushes MainPage.
        /// </summary>
        private async void lancavalorespgtonamsg()
        {
            ValorDinheiroMsg = "0,00";
            ValorChequeMsg = "0,00";
            ValorCartaoMsg = "0,00";
            ValorDepositoMsg = "0,00";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();
            var registros = con.consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = ?",
                                                                pedidoselecionado).ToList();
            foreach (Conexao.dinheiro reg in registros)
            {
                ValorDinheiroMsg = reg.valor.ToString();
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();
            var registros1 = con.consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = ?",
                                                                pedidoselecionado).ToList();
            foreach (Conexao.cheque reg in registros1)
            {
                ValorChequeMsg = reg.valor.ToString();
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();
            var registros2 = con.consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = ?",
                                                                 pedidoselecionado).ToList();
            foreach (Conexao.cartaobancario reg in registros2)
            {
                ValorCartaoMsg = reg.valor.ToString();
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();
            var registros3 = con.consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = ?",
                                                                 pedidoselecionado).ToList();
            foreach (Conexao.depositobancario reg in registros3)
            {
                ValorDepositoMsg = reg.valor.ToString();
            }

            TextoMsg = "Dinheiro - " + ValorDinheiroMsg + Environment.NewLine + "Cheque - " + ValorChequeMsg + Environment.NewLine + "Cartão - " + ValorCartaoMsg + Environment.NewLine + "Depósito - " + ValorDepositoMsg;
            await DisplayAlert("Forma de Pagamento", TextoMsg, "OK");
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }

        /// <summary>
        /// pedidofinalizado becomes "SIM" when the row's status differs from origem_ao_importar and
        /// "NAO" when they match; the last matching row decides, and no match leaves the field
        /// unchanged.
        /// </summary>
        private void verificaliberacao(string idpedidoparaverificar)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var registros = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?",
                                                                idpedidoparaverificar).ToList();
            foreach (Conexao.pedido reg in registros)
            {
                if (reg.status != reg.origem_ao_importar)
                {
                    pedidofinalizado = "SIM";
                }
                else
                {
                    pedidofinalizado = "NAO";
                }
            }
        }

        /// <summary>
        /// Strips "R$ ", commas and periods, so every separator is removed and the remaining digits
        /// are read as cents: "R$ 1.234,56" becomes "123456". Digit-only text such as "1250" passes
        /// through unchanged. Null text throws NullReferenceException and non-numeric text throws
        /// FormatException; callers catch both and use 0. The cast to int throws OverflowException
        /// for values above int.MaxValue.
        /// </summary>
        private static int ConverterReaisParaDecimal(string valor)
        {
            var numeroFormatado = valor.Replace("R$ ", "")
                .Replace(",", "")
                .Replace(".", "");

            CultureInfo culture = CultureInfo.GetCultureInfo("pt-BR");
            return (int)decimal.Parse(numeroFormatado, culture);
        }

        /// <summary>
        /// Removes this order's rows from the four payment tables, so the rows that
        /// segundaparteconfirmarpagamento inserts replace the earlier amounts instead of adding to
        /// them; the delete statements are run through Query.
        /// </summary>
        private void deletapgtoexistentes()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.dinheiro>();
            var registros = con.consqlite.Query<Conexao.dinheiro>("delete from dinheiro where numeroorigem = ?",
                                                                  pedidoselecionado).ToList();
            foreach (Conexao.dinheiro reg in registros)
            {
                ValorDinheiroMsg = reg.valor.ToString();
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cheque>();
            var registros1 = con.consqlite.Query<Conexao.cheque>("delete from cheque where numeroorigem = ?",
                                                                  pedidoselecionado).ToList();
            foreach (Conexao.cheque reg in registros1)
            {
                ValorChequeMsg = reg.valor.ToString();
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.cartaobancario>();
            var registros2 = con.consqlite.Query<Conexao.cartaobancario>("delete from cartaobancario where numeroorigem = ?",
                                                                         pedidoselecionado).ToList();
            foreach (Conexao.cartaobancario reg in registros2)
            {
                ValorCartaoMsg = reg.valor.ToString();
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.depositobancario>();
            var registros3 = con.consqlite.Query<Conexao.depositobancario>("delete from depositobancario where numeroorigem = ?",
                                                                           pedidoselecionado).ToList();
            foreach (Conexao.depositobancario reg in registros3)
            {
                ValorDepositoMsg = reg.valor.ToString();
            }
        }

        /// <summary>
        /// Only payment types with a positive amount get a new row, so a type set to zero leaves no
        /// row and lancavalorespgto later reads it as 0. Convert.ToInt32 requires pedidoselecionado
        /// to be numeric.
        /// </summary>
        private void segundaparteconfirmarpagamento()
        {
            deletapgtoexistentes();
            if (valordinheiro > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.dinheiro>();
                Conexao.dinheiro insercaodinheiro = new Conexao.dinheiro();
                insercaodinheiro.valor = valordinheiro;
                insercaodinheiro.numeroorigem = Convert.ToInt32(pedidoselecionado);
                // Only the cash row also records the order as its destination.
                insercaodinheiro.origem = "PEDIDO";
                insercaodinheiro.numerodestino = Convert.ToInt32(pedidoselecionado);
                insercaodinheiro.destino = "PEDIDO";
                insercaodinheiro.dataregistro = DateTime.Today;
                con.consqlite.Insert(insercaodinheiro);
            }

            if (valorcheque > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cheque>();
                Conexao.cheque insercaocheque = new Conexao.cheque();
                insercaocheque.valor = valorcheque;
                insercaocheque.numeroorigem = Convert.ToInt32(pedidoselecionado);
                insercaocheque.origem = "PEDIDO";
                insercaocheque.dataregistro = DateTime.Today;
                con.consqlite.Insert(insercaocheque);
            }
            if (valorcartao > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.cartaobancario>();
                Conexao.cartaobancario insercaocartempresa = new Conexao.cartaobancario();
                insercaocartempresa.valor = valorcartao;
                insercaocartempresa.numeroorigem = Convert.ToInt32(pedidoselecionado);
                insercaocartempresa.origem = "PEDIDO";
                insercaocartempresa.dataregistro = DateTime.Today;
                con.consqlite.Insert(insercaocartempresa);
            }
            if (valordeposito > 0)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();
                Conexao.depositobancario insercaodeposito = new Conexao.depositobancario();
                insercaodeposito.valor = valordeposito;
                insercaodeposito.numeroorigem = Convert.ToInt32(pedidoselecionado);
                insercaodeposito.origem = "PEDIDO";
                insercaodeposito.dataregistro = DateTime.Today;
                con.consqlite.Insert(insercaodeposito);
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var registros = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?",
                                                                pedidoselecionado).ToList();
            // Captures the pedido row's local Id for the Get below and its idcliente, which
            // primeiraparteconfirmarpagamento passes to the next page.
            foreach (Conexao.pedido reg in registros)
            {
                idpedidonosqlite = reg.Id.ToString();
                idclientenosqlite = reg.idcliente;
            }

            con.AbrirConSqLite();
            // Get throws when no row has this key, so the order must exist in the local pedido
            // table.
            Conexao.pedido p = con.consqlite.Get<Conexao.pedido>(idpedidonosqlite);
            p.status = StatusParaGravar;
            p.totaldinheiro = valordinheiro;
            p.totalcheque = valorcheque;
            p.totalcartao = valorcartao;
            p.totaldeposito = valordeposito;
            p.valorcomissao = valorcomissaogeradoprocliente;
            p.totalvenda = valordopedido;
            // Every close sets nuvematualizada to "NAO" and resets totalpepino to 0 before the
            // status check.
            p.nuvematualizada = "NAO";
            p.totalpepino = 0;
            p.datafechamento = DateTime.Today;
            // With PEPINO the unpaid remainder is stored rounded to cents; for a total of 130 and
            // 120 paid, 10 is stored.
            if (StatusParaGravar == "PEPINO")
            {
                p.totalpepino = Math.Round(valordiferenca, 2);
            }
            con.consqlite.Update(p);
        }
        /// <summary>
        /// Parses the editors again instead of reusing the last values computed on text change,
        /// logs the total paid, and defaults the status to FECHADO.
        /// </summary>
        private async void confirmarpagamento(object sender, EventArgs args)
        {
            try
            {
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditDinheiro.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valordinheiro = ValorConvertidoDouble / 100;
            }
            catch
            {
                valordinheiro = 0;
            }
            try
            {
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditCheque.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valorcheque = ValorConvertidoDouble / 100;
            }
            catch
            {
                valorcheque = 0;
            }
            try
            {
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditCartao.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valorcartao = ValorConvertidoDouble / 100;
            }
            catch
            {
                valorcartao = 0;
            }
            try
            {
                int ValorConvertidoInt = PagamentoFechamento.ConverterReaisParaDecimal(EditDeposito.Text);
                double ValorConvertidoDouble = Convert.ToDouble(ValorConvertidoInt);
                valordeposito = ValorConvertidoDouble / 100;
            }
            catch
            {
                valordeposito = 0;
            }
            totalpagamentos = (valordinheiro + valorcheque + valorcartao + valordeposito);
            con.RegistraHistorico("confirmarpagamento tela PagamentoFechamento id " + pedidoselecionado + " Total Pago " + totalpagamentos);
            valordiferenca = valortotaldopedidoparaacertar - totalpagamentos;
            StatusParaGravar = "FECHADO";
            
            // A tolerance of 0.05 absorbs rounding from double arithmetic. A remainder above it
            // needs the seller's consent to close with a pepino. When fecharcompepino is "SIM" and
            // the payment does not exceed the order, primeiraparteconfirmarpagamento refuses it.
            if (valordiferenca > 0.05 && (fecharcompepino == "NAO" || totalpagamentos > valordopedido))
            {
                // The bool result becomes "True" or "False"; answering Não saves nothing and
                // leaves the order as it was.
                var action = await DisplayAlert("Atenção! Existe um valor restante.", "Deseja fechar o pedido com pepino?", "Sim", "Não");
                if (action.ToString() == "True")
                {
                    StatusParaGravar = "PEPINO";
                    primeiraparteconfirmarpagamento();
                }
            }
            else if (valordiferenca < -0.05)
            {
                // An overpayment beyond 0.05 is refused outright, e.g. 131 paid against a total of
                // 130.
                await DisplayAlert("Atenção! ", "Valor de Pagamento Acima Do Pedido.", "OK");
            }
            else
            {
                // Reached when the remainder is within plus or minus 0.05, or when it exceeds 0.05
                // while fecharcompepino is not "NAO" and the payment does not exceed the order
                // value.
                primeiraparteconfirmarpagamento();
            }
        }
        /// <summary>
        /// With fecharcompepino "SIM", the payment must exceed the order value and may not exceed
        /// order plus pepino by more than 0.05, and the excess over the order is settled as a vale.
        /// Example with order 100 and pepino 30: paying 120 gives a vale of 20, 120 is within
        /// 130.05, and the order is saved; paying exactly 100 is refused.
        /// </summary>
        private async void primeiraparteconfirmarpagamento()
        {
            if (fecharcompepino == "SIM")
                {
                    if (totalpagamentos > valordopedido )
                    {
                        double valorrecebidodevale = totalpagamentos - valordopedido;
                        if (totalpagamentos <= valortotaldopedidoparaacertar + 0.05)
                        {
                            // segundaparteconfirmarpagamento must run first, because it sets
                            // idclientenosqlite, which the navigation below uses.
                            segundaparteconfirmarpagamento();
                            //BAIXA O VALOR RECEBIDO NUM VALE
                            quitarcontasrecebimento(valorrecebidodevale);
                            // Disabling the button keeps this page from running the vale
                            // settlement a second time for the same order.
                            btconfirmarpgto.IsEnabled = false;
                            await Navigation.PushAsync(new PerguntaPedidoNovoAutomatico(idclientenosqlite, pedidoselecionado));
                        }
                        else
                        {
                            await DisplayAlert("Atenção, ação negada!", "Valor pagamento superior ao valor pra receber",
                                "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Atenção, ação negada!", "Valor pagamento menor ou igual ao pedido",
                            "OK");
                    }
                }
                else
                {
                    // Without the pepino flag the order is saved with the status chosen in
                    // confirmarpagamento, and no receivables are touched.
                    segundaparteconfirmarpagamento();
                    await Navigation.PushAsync(new PerguntaPedidoNovoAutomatico(idclientenosqlite, pedidoselecionado));
                }
        }

        /// <summary>
        /// Allocates a new recebimentomult number, records a vale-only recebimentomult row for the
        /// order's client, then settles that client's open receivables in the order the query
        /// returns them.
        /// </summary>
        void quitarcontasrecebimento(double valorrecebidodevale)
        {
            string temregistroaberto;
            double valorautilizar = valorrecebidodevale;
            temregistroaberto = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.controle>();
            // Every ID_RECEBMULT row is incremented and saved, and the last one sets
            // numeronovorecebmult; a stored 10000005 yields 10000006.
            var registros51 = con.consqlite.Query<Conexao.controle>("select * from controle where campo = 'ID_RECEBMULT'").ToList();
            foreach (Conexao.controle reg in registros51)
            {
                temregistroaberto = "SIM";
                numeronovorecebmult = reg.Valor + 1;
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                Conexao.controle atualizapedido = con.consqlite.Get<Conexao.controle>(reg.Id);
                atualizapedido.Valor = numeronovorecebmult;
                con.consqlite.Update(atualizapedido);
            }
            //CASO NÃO TENHA O REGISTRO CRIA O PRIMEIRO CONTROLE
            if (temregistroaberto == "NAO")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                Conexao.controle insercaoc1 = new Conexao.controle();
                insercaoc1.Campo = "ID_RECEBMULT";
                // The first number used is 9999999 itself; later calls add 1 to the stored value.
                insercaoc1.Valor = 9999999;
                con.consqlite.Insert(insercaoc1);
                numeronovorecebmult = 9999999;
            }
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            // Resolves the local client through the pedido row, then the client's
            // idclientefirebird, which both the recebimentomult row and the receivables query use.
            var registrosped1 = con.consqlite.Query<Conexao.pedido>("select idcliente from pedido where idpedidofirebird = ? order by idpedidofirebird", pedidoselecionado).ToList();
            foreach (Conexao.pedido regped1 in registrosped1)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                var registroscli = con.consqlite.Query<Conexao.clientes>("select idclientefirebird from clientes where Id = ? order by Id", regped1.idcliente).ToList();
                foreach (Conexao.clientes regcli in registroscli)
                {
                    //INSERE O RECEBIMENTO MULT
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.recebimentomult>();
                    Conexao.recebimentomult insercaorec = new Conexao.recebimentomult();
                    insercaorec.idrecebimentomult = numeronovorecebmult;
                    insercaorec.idcliente = Convert.ToInt32(regcli.idclientefirebird);
                    insercaorec.valordinheiro = 0;
                    insercaorec.valorcheque = 0;
                    insercaorec.valorcartao = 0;
                    insercaorec.valordeposito = 0;
                    // Records the full vale here, before the loop below reduces valorautilizar.
                    insercaorec.valorvale = valorautilizar;
                    insercaorec.status = "FINALIZADO";
                    insercaorec.idpedidoquitadojunto = Convert.ToInt32(pedidoselecionado);
                    insercaorec.nuvematualizada = "NAO";
                    con.consqlite.Insert(insercaorec);

                    //ITERA ENTRE OS EXISTENTES BAIXADINHO O CONTAS A RECEBER
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.contas_receber>();
                    var registrosconr = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where recebido <> 'SIM' and id_cliente_firebird = ?",
                                                                regcli.idclientefirebird.ToString()).ToList();
                    // Each open receivable is marked received and linked to the new number.
                    // valor_quitado is the smaller of its value and what remains of the vale, or 0
                    // once the vale is used up, while valorautilizar drops by the full value each
                    // time. Example with a vale of 20 and receivables 15, 10 and 8: 15 gets 15
                    // with 5 left, 10 gets 5 with -5 left, and 8 gets 0.
                    foreach (Conexao.contas_receber regconr in registrosconr)
                    {
                        con.AbrirConSqLite();
                        Conexao.contas_receber atualizaconr = con.consqlite.Get<Conexao.contas_receber>(regconr.Id);
                        atualizaconr.recebido = "SIM";
                        atualizaconr.id_recebimento_mult = numeronovorecebmult;
                        if (valorautilizar > regconr.valor)
                        {
                            atualizaconr.valor_quitado = regconr.valor;
                        }
                        else if (valorautilizar > 0)
                        {
                            atualizaconr.valor_quitado = valorautilizar;
                        }
                        else
                        {
                            atualizaconr.valor_quitado = 0;
                        }
                        valorautilizar = valorautilizar - regconr.valor;
                        con.consqlite.Update(atualizaconr);
                    }
                    //COMANDA ATUALIZAÇÃO DOS PEDIDOS QUITADOS
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
                    Conexao.pedidosnaoatualizadosnuvem insercaorpu = new Conexao.pedidosnaoatualizadosnuvem();
                    // Adds one row of tipo "P" carrying the recebimentomult number for each client
                    // row matched above.
                    insercaorpu.idrecebmult = Convert.ToInt32(numeronovorecebmult);
                    insercaorpu.tipo = "P";
                    con.consqlite.Insert(insercaorpu);                       
                }
            }
        }
    }
}
