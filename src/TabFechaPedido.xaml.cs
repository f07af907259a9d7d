/*
 * Closes a sales order. confirmarpagamento reads four payment amounts from the entries and
 * compares their sum with valortotaldopedidoparaacertar. Depending on the difference and the
 * RadiButonSimUtilizarPepino option, it either blocks the close, asks whether to close with status
 * "PEPINO", or closes with "FECHADO". The confirm path goes confirmarpagamento, then
 * primeiraparteconfirmarpagamento, then segundaparteconfirmarpagamento, which replaces the order's
 * payment rows and writes totals and status onto the local pedido row. AtualizaValores must run
 * first, because it fills totalliquido, comissaocliente and valortotaldopedidoparaacertar, which
 * that path reads. Other handlers change the commission, transfer the order, or rebind the product
 * list to a letter.
 */
using Rg.Plugins.Popup.Services;
using SysaVan.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SysaVan
{
    public partial class TabFechaPedido
    {
        /// <summary>
        /// Removes every dinheiro, cheque, cartaobancario and depositobancario row whose
        /// numeroorigem equals the selected order code, so the inserts that follow in
        /// segundaparteconfirmarpagamento leave exactly the current payments. Each table gets its
        /// own connection and a CreateTable call first; sqlite-net creates the table only when it
        /// is missing, so the delete does not fail on a fresh database.
        /// </summary>
        private void deletapgtoexistentes()
        {

            using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlitem.CreateTable<Conexao.dinheiro>();

                var listam = consqlitem.Query<Conexao.dinheiro>("delete from dinheiro where numeroorigem = ?", codpedidoselecionado);

                foreach (Conexao.dinheiro dinheiros in listam.ToList())
                {

                    ValorDinheiroMsg = dinheiros.valor.ToString();

                }

            }
            using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlitem.CreateTable<Conexao.cheque>();

                var listam = consqlitem.Query<Conexao.cheque>("delete from cheque where numeroorigem = ?", codpedidoselecionado);

                foreach (Conexao.cheque cheques in listam.ToList())
                {

                    ValorChequeMsg = cheques.valor.ToString();

                }

            }

            using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlitem.CreateTable<Conexao.cartaobancario>();

                var listam = consqlitem.Query<Conexao.cartaobancario>("delete from cartaobancario where numeroorigem = ?", codpedidoselecionado);

                foreach (Conexao.cartaobancario cartoes in listam.ToList())
                {

                    ValorCartaoMsg = cartoes.valor.ToString();

                }

            }
            using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlitem.CreateTable<Conexao.depositobancario>();

                var listam = consqlitem.Query<Conexao.depositobancario>("delete from depositobancario where numeroorigem = ?", codpedidoselecionado);

                foreach (Conexao.depositobancario deps in listam.ToList())
                {

                    ValorDepositoMsg = deps.valor.ToString();

                }

            }
        }
        /// <summary>
        /// Persists a validated payment. Old payment rows go first, so confirming the same order
        /// twice does not stack duplicates. Then one row is inserted per method whose amount is
        /// above zero: dinheiro 50 with the rest 0 writes only a dinheiro row. Finally the local
        /// pedido row gets the totals, commission, status and closing date.
        /// </summary>
        private void segundaparteconfirmarpagamento()
        {
            deletapgtoexistentes();

            if (valordinheiro > 0)
            {
                using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    consqlite.CreateTable<Conexao.dinheiro>();
                    Conexao.dinheiro condicao = new Conexao.dinheiro();

                    condicao.valor = valordinheiro;
                    // Convert.ToInt32 needs codpedidoselecionado to be convertible to an integer;
                    // otherwise it throws before the insert. The same applies to the other three
                    // payment inserts.
                    condicao.numeroorigem = Convert.ToInt32(codpedidoselecionado);
                    condicao.origem = "PEDIDO";
                    // Only the cash row fills numerodestino and destino; the cheque, card and
                    // deposit rows set just the origin fields.
                    condicao.numerodestino = Convert.ToInt32(codpedidoselecionado);
                    condicao.destino = "PEDIDO";
                    condicao.dataregistro = DateTime.Today;
                    consqlite.Insert(condicao);

                }

            }
            if (valorcheque > 0)
            {
                using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    consqlite.CreateTable<Conexao.cheque>();
                    Conexao.cheque cheques = new Conexao.cheque();

                    cheques.valor = valorcheque;
                    cheques.numeroorigem = Convert.ToInt32(codpedidoselecionado);
                    cheques.origem = "PEDIDO";
                    cheques.dataregistro = DateTime.Today;
                    consqlite.Insert(cheques);

                }

            }
            if (valorcartao > 0)
            {
                using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    consqlite.CreateTable<Conexao.cartaobancario>();
                    Conexao.cartaobancario condicao = new Conexao.cartaobancario();

                    condicao.valor = valorcartao;
                    condicao.numeroorigem = Convert.ToInt32(codpedidoselecionado);
                    condicao.origem = "PEDIDO";
                    condicao.dataregistro = DateTime.Today;
                    consqlite.Insert(condicao);

                }

            }
            if (valordeposito > 0)
            {
                using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    consqlite.CreateTable<Conexao.depositobancario>();
                    Conexao.depositobancario condicao = new Conexao.depositobancario();

                    condicao.valor = valordeposito;
                    condicao.numeroorigem = Convert.ToInt32(codpedidoselecionado);
                    condicao.origem = "PEDIDO";
                    condicao.dataregistro = DateTime.Today;
                    consqlite.Insert(condicao);

                }

            }



            // Maps the order code to the local primary key and client id. If several rows match,
            // the last one wins. If none match, idpedidonosqlite and idclientenosqlitenumero keep
            // whatever they held before.
            using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlitem.CreateTable<Conexao.pedido>();

                var listam = consqlitem.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado);

                foreach (Conexao.pedido pedidos in listam.ToList())
                {
                    idpedidonosqlite = pedidos.Id.ToString();
                    idclientenosqlitenumero = pedidos.idcliente;
                }
            }

            using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                // Get looks the row up by primary key and fails when no row has that key, so the
                // lookup above must have found the order.
                Conexao.pedido condicao = consqlite.Get<Conexao.pedido>(idpedidonosqlite);

                condicao.status = StatusParaGravar;
                condicao.totaldinheiro = valordinheiro;
                condicao.totalcheque = valorcheque;
                condicao.totalcartao = valorcartao;
                condicao.totaldeposito = valordeposito;
                condicao.valorcomissao = comissaocliente;
                condicao.totalvenda = totalliquido;
                // Every close resets nuvematualizada to "NAO" and totalpepino to zero, whatever
                // they held before.
                condicao.nuvematualizada = "NAO";
                condicao.totalpepino = 0;
                condicao.datafechamento = DateTime.Today;
                // totalpepino is filled only for a "PEPINO" close, with the unpaid difference
                // rounded to cents. Example: 100 due and 80.004 paid gives 19.996, stored as
                // 20.00.
                if (StatusParaGravar == "PEPINO")
                {
                    condicao.totalpepino = Math.Round(valordiferenca, 2);
                }

                consqlite.Update(condicao);

            }

        }
        /// <summary>
        /// Second validation stage. When the pepino option is checked, the payment must be above
        /// totalliquido and at most valortotaldopedidoparaacertar plus 0.05. Example: totalliquido
        /// 100 and totalreceber 30 give 130 to settle. A payment of 120 passes and sends the excess
        /// of 20 to quitarcontasrecebimento. A payment of 100 is refused as "menor ou igual", and
        /// 131 is refused as above the amount to receive.
        /// </summary>
        private async void primeiraparteconfirmarpagamento()
        {

            if (RadiButonSimUtilizarPepino.IsChecked)
            {
                if (totalpagamentos > totalliquido)
                {
                    double phsn = totalpagamentos - totalliquido;

                    if (totalpagamentos <= valortotaldopedidoparaacertar + 0.05)
                    {
                        segundaparteconfirmarpagamento();
                        quitarcontasrecebimento(phsn);
                        // Removing this page before pushing the next one means going back does not
                        // return to the closed order's payment screen.
                        Navigation.RemovePage(this);

                        await Navigation.PushAsync(new PerguntaPedidoNovoAutomatico(idclientenosqlitenumero, codpedidoselecionado));


                    }
                    else
                    {
                        btconfirmarpgto.IsEnabled = true;
                        await DisplayAlert("Atenção, ação negada!", "Valor pagamento superior ao valor pra receber", "OK");
                    }
                }
                else
                {
                    // Also reached when the pepino option is checked and the payment is short but
                    // the user's choice led here. In that case confirmarpagamento's else branch
                    // calls this method, and this check refuses the close.
                    btconfirmarpgto.IsEnabled = true;
                    await DisplayAlert("Atenção, ação negada!", "Valor pagamento menor ou igual ao pedido", "OK");
                }
            }
            else
            {
                // Without the pepino option there is no range check here; confirmarpagamento has
                // already screened the difference.
                segundaparteconfirmarpagamento();
                await Navigation.PushAsync(new PerguntaPedidoNovoAutomatico(idclientenosqlitenumero, codpedidoselecionado));
            }
        }

        /// <summary>
        /// Turns a currency string into a whole number of cents. It strips the "R$ " prefix and
        /// every comma and dot, then parses the digits as pt-BR. Example: "R$ 1.234,56" becomes
        /// "123456", which is 123456; the caller divides by 100 to get 1234.56. Null text, empty
        /// text and non-numeric text throw, as do values too large for int when cast.
        /// </summary>
        static int ConverterReaisParaDecimal(string valor)
        {
            return (int)decimal.Parse(
                valor.Replace("R$ ", "").Replace(",", "").Replace(".", ""),
                System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
        }
        /// <summary>
        /// The button is disabled first so repeated taps cannot start a second close. Every branch
        /// that stops without closing turns it back on.
        /// </summary>
        private async void confirmarpagamento(object sender, EventArgs args)
        {
            btconfirmarpgto.IsEnabled = false;

            try
            {
                int inteiroedit = ConverterReaisParaDecimal(EditDinheiro.Text);

                valordinheiro = Convert.ToDouble(inteiroedit) / 100;
            }
            catch
            {
                // An unreadable or empty entry counts as zero for that payment method, so a blank
                // field does not stop the confirmation. The same holds for the next three fields.
                valordinheiro = 0;
            }
            try
            {
                int inteiroedit = ConverterReaisParaDecimal(EditCheque.Text);

                valorcheque = Convert.ToDouble(inteiroedit) / 100;

            }
            catch
            {
                valorcheque = 0;
            }
            try
            {
                int inteiroedit = ConverterReaisParaDecimal(EditCartao.Text);

                valorcartao = Convert.ToDouble(inteiroedit) / 100;

            }
            catch
            {
                valorcartao = 0;
            }
            try
            {
                int inteiroedit = ConverterReaisParaDecimal(EditDeposito.Text);

                valordeposito = Convert.ToDouble(inteiroedit) / 100;

            }
            catch
            {
                valordeposito = 0;
            }


            totalpagamentos = valordinheiro + valorcheque + valorcartao + valordeposito;
            classeconexao.RegistraHistorico("confirmarpagamento tela PagamentoFechamento id " + codpedidoselecionado + " Total Pago " + totalpagamentos.ToString());

            // A positive difference means underpayment and a negative one means overpayment.
            // Differences within 0.05 either way count as settled and close as "FECHADO".
            valordiferenca = valortotaldopedidoparaacertar - totalpagamentos;

            StatusParaGravar = "FECHADO";
            // Asks about closing with pepino when the payment is short by more than 0.05, unless
            // the pepino option is checked and the payment does not exceed totalliquido. Example:
            // 100 to settle, 90 paid, option unchecked gives a difference of 10, so the user is
            // asked.
            if (valordiferenca > 0.05 && (RadiButonSimUtilizarPepino.IsChecked == false || totalpagamentos > totalliquido))
            {

                // DisplayAlert returns true for "Sim", and its ToString is "True". Answering "Não"
                // re-enables the button and nothing is saved.
                if ((await DisplayAlert("Atenção! Existe um valor restante.", "Deseja fechar o pedido com pepino?", "Sim", "Não")).ToString() == "True")
                {
                    StatusParaGravar = "PEPINO";
                    //GRAVAR COMO PEPINO

                    primeiraparteconfirmarpagamento();
                }

                else
                {
                    btconfirmarpgto.IsEnabled = true;
                }
            }
            else if (valordiferenca < -0.05)
            {
                // Overpayment beyond the 0.05 tolerance is refused outright, without saving.
                btconfirmarpgto.IsEnabled = true;
                await DisplayAlert("Atenção! ", "Valor de Pagamento Acima Do Pedido.", "OK");
            }
            else
            {
                primeiraparteconfirmarpagamento();
            }

        }
        /// <summary>
        /// Recomputes the order figures from its item rows and shows them. Sold value is
        /// quantvendida × valorunit, confirmed value is quantconferida × valorunit, and returned
        /// value is their difference. Example: 10 conferred, 7 sold, unit 5 gives confirmed 50,
        /// sold 35, returned 15, sale percentage 70.
        /// </summary>
        private void AtualizaValores()
        {
            using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlitem.CreateTable<Conexao.itenspedido>();

                var listam = consqlitem.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ?", codpedidoselecionado);

                totalvenda = listam.Sum(a => a.quantvendida * a.valorunit);
                totalpedidoconfirmado = listam.Sum(a => a.quantconferida * a.valorunit);
                totalpedidodevolvido = totalpedidoconfirmado - totalvenda;
            }

            try
            {
                // A failure while looking up the commission leaves porcentagemcomissao at 0, so
                // the order is then computed with no commission.
                calculaporcentagemcomissaocliente(totalvenda);
            }
            catch
            {
                porcentagemcomissao = 0;
            }
            try
            {
                porcentagemvenda = (totalvenda * 100) / totalpedidoconfirmado;
            }
            catch
            {
                porcentagemvenda = 0;
            }
            // Commission is a percentage of the sold value, and the net total is what remains.
            // Example: 35 sold at 10% gives a commission of 3.5 and a net of 31.5.
            comissaocliente = (porcentagemcomissao * totalvenda) / 100;
            totalliquido = totalvenda - comissaocliente;

            // The total with pepino is shown only when totalreceber exceeds one cent. It uses the
            // net total before the rounding below.
            if(totalreceber>0.01)
            {
                double valorcompepino = totalliquido + totalreceber;
                labeltotalcompepino.Text = valorcompepino.ToString("C");
            }

            // Values are rounded to cents only after the commission and net are derived, so those
            // calculations use unrounded figures.
            totalvenda = Math.Round(totalvenda, 2);
            comissaocliente = Math.Round(comissaocliente, 2);
            totalliquido = Math.Round(totalliquido, 2);
            totalpedidodevolvido = Math.Round(totalpedidodevolvido, 2);
            porcentagemvenda = Math.Round(porcentagemvenda, 2);

            labeltotalvenda.Text = totalvenda.ToString("C") + " - " +porcentagemvenda.ToString() + "%";
            labeltotalliquido.Text = totalliquido.ToString("C");
            labelcomissao.Text = comissaocliente.ToString("C") + " - " + porcentagemcomissao.ToString() + "%";
            labeltotalpedido.Text = totalpedidoconfirmado.ToString("C");
            labeltotaldevolvido.Text = totalpedidodevolvido.ToString("C");
            labeltotalpedidopgto.Text = totalliquido.ToString("C");
            labeltotalrestantepgto.Text = totalliquido.ToString("C");


            valortotaldopedidoparaacertar = totalliquido;



            // The amount that confirmarpagamento checks against is the net total, plus
            // totalreceber when the pepino option is checked. Example: a net of 31.5 with 20 to
            // receive gives 51.5.
            if (RadiButonSimUtilizarPepino.IsChecked)
            {
                valortotaldopedidoparaacertar = totalliquido + totalreceber;
            }
            else
            {
                valortotaldopedidoparaacertar = totalliquido;
            }

            // Runs last so it sees the amount to settle that was just set.
            atualizavalorrestante();
        }

        private void AtualizaTotais(object sender, EventArgs args)
        {

            AtualizaValores();


        }
        private void BtAlteraComissaoCliente(object sender, EventArgs args)
        {
            AlteraComissaoCliente();
        }

        private async void AlteraComissaoCliente()
        {
            double phsx = 0;
            try
            {

                string resposta = await DisplayPromptAsync("Nova Comissão", "Favor Informar Nova % Comissão");
                if (resposta == null)
                {
                    return;
                }
                phsx = Convert.ToDouble(resposta);

            }
            catch
            {
                phsx = 0;
            }
            using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
            {
                consqlitem.CreateTable<Conexao.pedido>();

                var listam = consqlitem.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado);

                foreach (Conexao.pedido pedidos in listam.ToList())
                {
                    using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                    {
                        consqlite.CreateTable<Conexao.clientes>();
                        // Get fails if the order's idcliente has no clientes row.
                        Conexao.clientes clientes = consqlite.Get<Conexao.clientes>(pedidos.idcliente);

                        clientes.porcent_comissao = phsx;

                        consqlite.Update(clientes);
                    }
                }

                // Recomputes the totals after the update so the labels show the new commission.
                AtualizaValores();
            }
        }

        /// <summary>
        /// Sets porcentagemcomissao for a sale value and starts from 0, which remains when the
        /// order or its client is not found. A client porcent_comissao above zero is used directly.
        /// Otherwise every praca row is scanned, and the last row decides. If none of a praca row's
        /// three percentages is set, config_comissao rows are scanned instead, and again the last
        /// row decides.
        /// </summary>
        private void calculaporcentagemcomissaocliente(double valordavenda) { porcentagemcomissao = 0; using (SQLite.SQLiteConnection consqlitem = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true)) { consqlitem.CreateTable<Conexao.pedido>(); var listam = consqlitem.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado); foreach (Conexao.pedido pedidos in listam.ToList()) { using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true)) { consqlite.CreateTable<Conexao.clientes>(); foreach (Conexao.clientes clientes in consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + pedidos.idcliente).ToList()) { porcentagemcomissao = 0; try { porcentagemcomissao = clientes.porcent_comissao; } catch { porcentagemcomissao = 0; } if (!(porcentagemcomissao > 0)) { using (SQLite.SQLiteConnection consqlitep = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true)) { consqlitep.CreateTable<Conexao.praca>(); foreach (Conexao.praca pracas in consqlitep.Query<Conexao.praca>("select * from praca").ToList()) { double porcom1; try { porcom1 = pracas.porcentagem_comissao01; } catch { porcom1 = 0; } double porcom2; try { porcom2 = pracas.porcentagem_comissao02; } catch { porcom2 = 0; } double porcom3; try { porcom3 = pracas.porcentagem_comissao03; } catch { porcom3 = 0; }
                                            // Praca tiers: a sale up to valor_comissao01 takes
                                            // percentage 01, up to valor_comissao03 takes 02, and
                                            // above that takes 03. Example: percentages 5, 7, 10,
                                            // limits 1000 and 3000, and a sale of 2000 give 7.
                                            // Config tiers instead compare against ValorComissao02
                                            // and ValorComissao03.
                                            if (porcom1 + porcom2 + porcom3 > 0) { if (valordavenda <= pracas.valor_comissao01) { porcentagemcomissao = porcom1; } else if (valordavenda <= pracas.valor_comissao03) { porcentagemcomissao = porcom2; } else { porcentagemcomissao = porcom3; } } else { using (SQLite.SQLiteConnection consqliteps = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true)) { consqliteps.CreateTable<Conexao.config_comissao>(); foreach (Conexao.config_comissao configs in consqliteps.Query<Conexao.config_comissao>("select * from config_comissao").ToList()) { if (valordavenda <= configs.ValorComissao02) { porcentagemcomissao = configs.porcentagem01; } else if (valordavenda <= configs.ValorComissao03) { porcentagemcomissao = configs.porcentagem02; } else { porcentagemcomissao = configs.porcentagem03; } } } } } } } } } } } }

        /// <summary>
        /// After the user confirms, each local pedido row for the order code is set to
        /// "TRANSFERIDO" through a second connection. The page is then replaced by AtualizaNuvem
        /// with the order code and "T". Answering "Não" leaves everything unchanged.
        /// </summary>
        private async void TransferiPedido()
        {

            if ((await DisplayAlert("Transferência", "Confirma a transferência do pedido?", "Sim", "Não")).ToString() == "True")
            {
                using (SQLite.SQLiteConnection consqlite = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                {
                    consqlite.CreateTable<Conexao.pedido>();
                    var listam = consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado);
                    foreach (Conexao.pedido pedidos in listam)
                    {
                        using (SQLite.SQLiteConnection consqlite02 = new SQLite.SQLiteConnection(classeconexao.bancosqlite, true))
                        {
                            consqlite02.CreateTable<Conexao.pedido>();
                            Conexao.pedido condicao2 = consqlite02.Get<Conexao.pedido>(pedidos.Id);
                            condicao2.status = "TRANSFERIDO";
                            consqlite02.Update(condicao2);

                            Navigation.RemovePage(this);

                            await Navigation.PushAsync(new AtualizaNuvem(codpedidoselecionado, "T"));
                        }
                    }
                }

            }


        }


        /// <summary>
        /// Hides the error message panel.
        /// </summary>
        private void btfecharmsgerro(object sender, EventArgs args)
        {
            StackMsgErroCodigo.IsVisible = false;
        }

        /// <summary>
        /// Every letter handler from A to N follows this pattern and differs only in the letter. It
        /// hides the five alphabet panels and replaces BindingContext with a new
        /// ProdutosFechamentoViewModel built from the order code, the letter, layouttela, "inicio"
        /// and "1". It then clears the search entry.
        /// </summary>
        private void pesquisaprodutofechamentoLetra_A(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            // Each tap builds a new view model, so any state held by the previous binding context
            // is dropped.
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "A", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_B(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "B", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_C(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "C", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_D(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "D", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }
        private void pesquisaprodutofechamentoLetra_E(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "E", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_F(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "F", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_G(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "G", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }
        private void pesquisaprodutofechamentoLetra_H(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "H", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }
        private void pesquisaprodutofechamentoLetra_I(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "I", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_J(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "J", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }
        private void pesquisaprodutofechamentoLetra_K(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "K", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_L(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "L", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }

        private void pesquisaprodutofechamentoLetra_M(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "M", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }
        private void pesquisaprodutofechamentoLetra_N(object sender, EventArgs args)
        {
            alfabeto.IsVisible = false;
            alfabeto01.IsVisible = false;
            alfabeto02.IsVisible = false;
            alfabeto03.IsVisible = false;
            alfabeto04.IsVisible = false;
            BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(codpedidoselecionado, "N", layouttela, "inicio", "1");
            this.EditPesquisaproduto.Text = "";
        }



    }




}
