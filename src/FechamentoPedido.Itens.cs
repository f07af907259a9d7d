/*
 * Builds and handles the order-closing screen from the local SQLite tables, keyed by the selected
 * order id in codpedidoselecionado. comprovantefechamento80linhas reads the order, client, items
 * and open receivables into page fields and writes a fixed-width text receipt into
 * textodocomprovantefechamento, which CompartilharTextofechamento can share. Barcode scans and
 * searches requery the order's items and rebuild the list by assigning a new
 * ProdutosFechamentoViewModel to BindingContext. geraresumo computes the sale total and commission
 * and opens the summary page, and TransferiPedido marks the order as transferred before opening
 * the cloud update page. These methods pass results through shared page fields such as
 * pedidofinalizado, nomeclientenopedido, totalreceber, porcentagemcomissao and espacovazio, so
 * later steps read what earlier calls left there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using SysaVan.Models;
using SysaVan.ViewModel;
using Plugin.SimpleAudioPlayer;//tocar som

namespace SysaVan
{
    public partial class FechamentoPedido : ContentPage
    {
        
        /// <summary>
        /// Assembles the closing receipt in a fixed order: open receivables first, then seller
        /// name, order totals, client name, header, one padded line per sold item, and finally the
        /// totals block. Each lookup writes into page fields inside a loop, so when a query returns
        /// several rows the last row wins, and when it returns none the field keeps whatever value
        /// it held before.
        /// </summary>
        private void comprovantefechamento80linhas()
        {
           
            //variaveis de venda
            calculacontarecebercliente();
            
            //pega nome do vendedor
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var tb_cadem = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList(); //sistema
            foreach (var teste in tb_cadem)
            {
                nomevendedornosistema = teste.nomevendedor;
            }                        
            //pega os dados do cliente
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var tb_pedido = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = " + codpedidoselecionado).ToList(); //pedido
            foreach (var pedido in tb_pedido)
            {
                idclientenosqlite = pedido.idcliente.ToString();
                // The stored order total is net of commission, so adding the commission back gives
                // the gross sale; for example totalvenda 90 and valorcomissao 10 print as a Total
                // Venda of 100.
                TotalDaVendaBruta = pedido.totalvenda + pedido.valorcomissao;
                valorcomissaogeradoprocliente = pedido.valorcomissao;
                valortotaldopedidoparaacertar = pedido.totalvenda;
                ComprovanteFechamentoDinheiro = pedido.totaldinheiro;
                ComprovanteFechamentoCheque = pedido.totalcheque;
                ComprovanteFechamentoCartao = pedido.totalcartao;
                ComprovanteFechamentoDeposito = pedido.totaldeposito;
                ComprovanteFechamentoPepino = pedido.totalpepino;



            }
            //pega o nome do cliente
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            // idclientenosqlite comes from the order row read above, so when the order is missing
            // this query uses the client id left by an earlier call.
            var tb_clientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + idclientenosqlite).ToList(); //cliente
            foreach (var clientes in tb_clientes)
            {
                nomeclientenopedido = clientes.nome;
            }                                 
            //MONTA O CABEÇALHO
            textodocomprovantefechamento = nomedaempresa + Environment.NewLine + "FECHAMENTO PEDIDO" + Environment.NewLine + "Vendedor:" + nomevendedornosistema + Environment.NewLine + "Pedido: "+ codpedidoselecionado + Environment.NewLine  + nomeclientenopedido + Environment.NewLine + "------------Items Vendidos-----------" + Environment.NewLine + "Produto                        /Quant" + Environment.NewLine + "-------------------------------------";

            //monta os itens comprados
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // The join with produto is there only to sort items by product description; the
            // description and barcode are still read by the per-item queries below.
            var tb_itenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido i join produto p on i.idproduto = p.idprodutofirebird where i.idpedido = " + codpedidoselecionado + " order by p.descricao").ToList(); //itemspedido
            foreach (var itenspedido in tb_itenspedido)
            {               
                
                   // Starts as a single space, so an item whose product row is missing still
                   // produces a line, padded out from length 1.
                   String desprod=" ";


                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.produto>();
                    var tb_produto =  con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + itenspedido.idproduto).ToList(); //produtos
                    foreach (var produto in tb_produto)
                    {
                        desprod = produto.descricao;

                        //pega o codigo de barras
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.gradeproduto>();
                        // The grade row adds its barcode in front of the description and its size
                        // after it; when there is no grade row, the line shows only the
                        // description.
                        var tb_gradeproduto = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = " + itenspedido.idgrade).ToList(); //codbarras
                        foreach (var gradeproduto in tb_gradeproduto)
                        {
                            desprod = gradeproduto.codbarras + " - " + desprod + " " + gradeproduto.tamanhoprod;
                        }

                    }
                    // Items with zero quantity left are left off the receipt, so fully returned
                    // items do not print.
                    if (itenspedido.quantvendida > 0) { 
                    int tamanhodoitem = desprod.Length;
                        // Every item column is brought to 32 characters before " / quantity" is
                        // appended. For example, a 20-character text gets 12 dashes, and a
                        // 40-character text is cut to its first 32.
                        if (tamanhodoitem < 32)
                        {//faz calculo para saber o numero de espaco necessario 32 caracteres por linha no papel do bematech
                            // completacomespaco only knows counts from 1 to 25, so for a text
                            // shorter than 7 characters the padding is whatever espacovazio last
                            // held.
                            completacomespaco(32 - tamanhodoitem);
                            desprod = desprod + espacovazio;
                        }
                        else
                        {
                            desprod = desprod.Substring(0, 32);//pega somente os 32 primeiros caracteres
                        }                                      
                        textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + desprod + " / " + itenspedido.quantvendida;
                    }
                
            }

            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine + "-------------------------------------";
            //valor recebido
            totalreceber = totalreceber + ComprovanteFechamentoPepino;//soma pepino recebido ao total apra receber referente pedido atual
            textodocomprovantefechamento = textodocomprovantefechamento + Environment.NewLine +
            "Total Venda : " + TotalDaVendaBruta.ToString("C") + Environment.NewLine +
            "Total Comissao : " + valorcomissaogeradoprocliente.ToString("C") + Environment.NewLine +
            "Total Liquido : " + valortotaldopedidoparaacertar.ToString("C") + Environment.NewLine +
            "Forma Do Recebimento : " + Environment.NewLine +
            "Dinheiro : " + ComprovanteFechamentoDinheiro.ToString("C") + Environment.NewLine +
	        "Cheque : " + ComprovanteFechamentoCheque.ToString("C") + Environment.NewLine +
	        "Cartão : " + ComprovanteFechamentoCartao.ToString("C") + Environment.NewLine +
	        "Deposito : " + ComprovanteFechamentoDeposito.ToString("C") + Environment.NewLine +
            "Pepino : " + ComprovanteFechamentoPepino.ToString("C") + Environment.NewLine +
            "-------------------------------------" + Environment.NewLine +
            "Total Pepinos Em Aberto" + Environment.NewLine +
            totalreceber.ToString("C");

        }
        


        /// <summary>
        /// Sets totalreceber to the sum of the unpaid receivables ('NAO') for the selected order's
        /// client. The client is found through the local client Id and matched to receivables by
        /// its firebird id. Any exception is swallowed, which leaves totalreceber at its previous
        /// value.
        /// </summary>
        private void calculacontarecebercliente()
        {
            try
            {
               
                //pega o nomedo cliente no pedido             
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                var tb_pedido = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = " + codpedidoselecionado).ToList(); //pedido
                foreach (var pedido in tb_pedido)
                {
                    //pega o nome do cliente
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    var tb_clientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + pedido.idcliente).ToList(); //cliente
                    foreach (var clientes in tb_clientes)
                    {
                        //pega o codigo do cliente no firebird
                        var codclientefirebird = clientes.idclientefirebird;

                        //faz o calculo de valores a receber na praca/cidade                
                        var condicao = "select * from contas_receber where id_cliente_firebird = " + codclientefirebird + " and recebido like 'NAO'";


                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.contas_receber>();
                        var tb_contas_receber = con.consqlite.Query<Conexao.contas_receber>(condicao).ToList(); //contasreceber
                        // The sum is assigned, not added, so with several client rows the last one
                        // decides the total. A client with no open rows gives 0.
                        totalreceber = tb_contas_receber.Sum(a => a.valor);
                    }
                }
            }catch{}
        }
        /// <summary>
        /// Writes a run of dashes, as many as the count, into the espacovazio field for the receipt
        /// padding. Any count outside 1 to 25 leaves espacovazio as it was.
        /// </summary>
        private void completacomespaco(int quantidadeespaco)//faz o calculo para completar a linha do comprovante
        {

            if (quantidadeespaco == 1)
            {
                espacovazio = "-";
            }
            if (quantidadeespaco == 2)
            {
                espacovazio = "--";
            }
            if (quantidadeespaco == 3)
            {
                espacovazio = "---";
            }
            if (quantidadeespaco == 4)
            {
                espacovazio = "----";
            }
            if (quantidadeespaco == 5)
            {
                espacovazio = "-----";
            }
            if (quantidadeespaco == 6)
            {
                espacovazio = "------";
            }
            if (quantidadeespaco == 7)
            {
                espacovazio = "-------";
            }
            if (quantidadeespaco == 8)
            {
                espacovazio = "--------";
            }
            if (quantidadeespaco == 9)
            {
                espacovazio = "---------";
            }
            if (quantidadeespaco == 10)
            {
                espacovazio = "----------";
            }
            if (quantidadeespaco == 11)
            {
                espacovazio = "-----------";
            }
            if (quantidadeespaco == 12)
            {
                espacovazio = "------------";
            }
            if (quantidadeespaco == 13)
            {
                espacovazio = "-------------";
            }
            if (quantidadeespaco == 14)
            {
                espacovazio = "--------------";
            }
            if (quantidadeespaco == 15)
            {
                espacovazio = "---------------";
            }
            if (quantidadeespaco == 16)
            {
                espacovazio = "----------------";
            }
            if (quantidadeespaco == 17)
            {
                espacovazio = "-----------------";
            }
            if (quantidadeespaco == 18)
            {
                espacovazio = "------------------";
            }
            if (quantidadeespaco == 19)
            {
                espacovazio = "-------------------";
            }
            if (quantidadeespaco == 20)
            {
                espacovazio = "--------------------";
            }
            if (quantidadeespaco == 21)
            {
                espacovazio = "---------------------";
            }
            if (quantidadeespaco == 22)
            {
                espacovazio = "----------------------";
            }
            if (quantidadeespaco == 23)
            {
                espacovazio = "-----------------------";
            }
            if (quantidadeespaco == 24)
            {
                espacovazio = "------------------------";
            }
            if (quantidadeespaco == 25)
            {
                espacovazio = "-------------------------";
            }
        }
        /// <summary>
        /// Opens the platform share sheet via Xamarin.Essentials with the given text, which is the
        /// receipt built into textodocomprovantefechamento.
        /// </summary>
        public async Task CompartilharTextofechamento(string texto)//compatilhar somente texto fechamento
        {
            var requisicao = new ShareTextRequest
            {
                Text = texto,
                Title = "Compartilhando texto"
            };
            await Share.RequestAsync(requisicao);
        }
       
        /// <summary>
        /// Sets pedidofinalizado from the order's status. "NAO" means the status still equals the
        /// value recorded at import, and in that case it also runs the open-receivables check for
        /// the client. Any other status gives "SIM". If the order is not found, the flag keeps its
        /// earlier value.
        /// </summary>
        private void verificaliberacao(string idpedidoparaverificar)
        {                
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var tb_gerenciamento = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = " + idpedidoparaverificar).ToList(); //permissoes
            foreach (var gerenci in tb_gerenciamento)
            {
                // An order that TransferiPedido has marked TRANSFERIDO no longer matches its
                // import origin, unless that origin was already TRANSFERIDO, so it counts as
                // finalized here.
                if (gerenci.status == gerenci.origem_ao_importar)
                {
                    pedidofinalizado = "NAO";
                    verificacontasreceberemaberto(gerenci.idcliente.ToString());

                }
                else
                {
                    pedidofinalizado = "SIM";
                }
            }
        }
        /// <summary>
        /// Handles a barcode typed into the search box against the selected order's items. A match
        /// with quantity left rebinds the list in "codigo" mode, a match with no quantity left
        /// shows an alert, and a miss falls through to a plain search.
        /// </summary>
        private void pesquisaprodutofechamento(object sender, EventArgs args)
        {

            //verifica se o item existe 

            String achei = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // The barcode is passed as a bound parameter, and a null Text becomes an empty string,
            // so an empty box still runs the query.
            var tb_itenspedido = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = " + codpedidoselecionado + " and codbarrasgrade = ?", EditPesquisaproduto.Text ?? "").ToList();
            foreach (var itenspedido in tb_itenspedido)
            {
                // Only rows with a positive product id count as found; rows with id 0 or less are
                // treated like a miss.
                if (itenspedido.idproduto > 0)
                { //procura na lista 
                    achei = "SIM";
                    if (itenspedido.quantvendida > 0)
                    { //dev com qunatidade comprada

                        BindingContext = new ProdutosFechamentoViewModel(codpedidoselecionado, EditPesquisaproduto.Text, "", "codigo", "1");
                        EditPesquisaproduto.Text = ""; //Limpa a caixa de pesquisa
                        EditPesquisaproduto.Focus();

                    }
                    else
                    {
                        // The alert is not awaited, so the handler returns while the dialog is
                        // still open and the search box is left as typed.
                        DisplayAlert("Atenção", "Quantidade Máxima Atingida!", "OK");
                    }
                }
            }
            // An unknown code still refreshes the list, as a description search, so the list is
            // rebuilt even on a miss.
            if (achei == "NAO")
            {
                BindingContext = new ProdutosFechamentoViewModel(codpedidoselecionado, EditPesquisaproduto.Text, "", "", "1");
                EditPesquisaproduto.Text = ""; //Limpa a caixa de pesquisa                
            }
            //Termina () verifica se o item existe

        }
        /// <summary>
        /// Runs when the entry is completed. Picker index 0 is scanning mode, which checks the code
        /// against the order's items with sound and on-screen errors. Index 1 is search mode, which
        /// only rebinds the list with the text. Any other index does nothing.
        /// </summary>
        private void Entry_Completed(object sender, EventArgs e)//bipa o fechamento
        {
            var valordaentry = ((Entry)sender).Text;   //pega o conteudo da entry fechamento
            if (picker.SelectedIndex == 0)//pedido não finalizado fica bipando codigo de barras
            {
               
                // Only the first six characters of a scan of six or more characters are kept, and
                // they are parsed as an integer to drop leading zeros; a non-numeric prefix is
                // matched as those six characters, and shorter input is matched as typed.
                if (valordaentry.Length >= 6)
                {
                    // For example a scan of "000123456" becomes "000123" and then "123", so it
                    // matches a stored codbarrasgrade of "123". A scan of "AB12345" stays
                    // "AB1234".
                    valordaentry = valordaentry.Substring(0, 6);
                    if (int.TryParse(valordaentry, out int testatipocodigobarras))
                        valordaentry = testatipocodigobarras.ToString();
                } //converte em inteiro

                String achei = "NAO";
                // Any earlier error is hidden before each scan, so the panel shows only the result
                // of the latest one.
                StackMsgErroCodigo.IsVisible= false;//esconde texto de erro
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();
                // Only these four columns are selected, so other itenspedido properties keep their
                // default values on these rows.
                var tb_itenspedido = con.consqlite.Query<Conexao.itenspedido>("select codbarrasgrade, idpedido, idproduto, quantvendida from itenspedido where idpedido = " + codpedidoselecionado + " and codbarrasgrade = ? order by idpedido, codbarrasgrade", valordaentry).ToList();
                foreach (var itenspedido in tb_itenspedido)
                {
                    if (itenspedido.idproduto > 0)
                    { //procura na lista 
                        achei = "SIM";
                        if (itenspedido.quantvendida > 0)
                        { //dev com qunatidade comprada

                            BindingContext = new ProdutosFechamentoViewModel(codpedidoselecionado, valordaentry, "", "codigo", "1");
                            EditPesquisaproduto.Text = ""; //Limpa a caixa de pesquisa
                            EditPesquisaproduto.Focus();

                        }
                        else
                        {
                                // Input of one character gets no sound or message, so a stray
                                // single keypress does not trigger an error.
                                if (valordaentry.Length > 1)
                                {
                                    player.Play();
                                    StackMsgErroCodigo.IsVisible = true;
                                    labelmsgerro.Text = "Quantidade Máxima Atingida! " + valordaentry;
                                    EditPesquisaproduto.Text = "";
                                    EditPesquisaproduto.Focus();
                                }

                            
                        }
                    }
                }
                // The same one-character rule applies to codes that were not found, so such input
                // fails with no feedback and the box is not cleared.
                if (achei == "NAO" && valordaentry.Length > 1)
                {
                    player.Play();
                    StackMsgErroCodigo.IsVisible = true;
                    labelmsgerro.Text = "Código Não Localizado! " + valordaentry;
                    EditPesquisaproduto.Text = ""; //Limpa a caixa de pesquisa
                    EditPesquisaproduto.Focus();
                }
                //Termina () verifica se o item existe

            } //final pedido nao finalizado

            if (picker.SelectedIndex == 1) //pesquisa
            {
                BindingContext = new ProdutosFechamentoViewModel(codpedidoselecionado, valordaentry, "", "", "1");
                EditPesquisaproduto.Text = ""; //Limpa a caixa de pesquisa
               
            }
        }
        /// <summary>
        /// Opens the manual return/gift quantity page for a tapped item, but only while
        /// pedidofinalizado is not "SIM"; verificaliberacao sets that flag. A finalized or
        /// transferred order ignores taps.
        /// </summary>
        public async void SelecionaItemPedidoParaDevOuBrinde(object sender, ItemTappedEventArgs e) //seleciona itpedido para devolver brinde ou zero
        {
            if (pedidofinalizado != "SIM")//nao permite alterar pedido finalizado ou transferido 
            {
                ProdutosFechamento prorodfechamento = e.Item as ProdutosFechamento;
                // The item's iditem is stored in the shared iditemselecionado field, and an empty
                // id shows an alert instead of navigating.
                iditemselecionado = prorodfechamento.iditem;
                if (iditemselecionado == "")
                {
                    await DisplayAlert("Atenção", "Favor Selecionar Um Item", "OK");
                }
                else
                {
                    // nomeclientenopedido is the field that comprovantefechamento80linhas fills,
                    // so the client name shown on the next page depends on that method having run.
                    await Navigation.PushAsync(new QuantManualDevOuBrinde(iditemselecionado, nomeclientenopedido));
                }
            }
        }
        private async void devolvertodos(object sender, EventArgs args)
        {
            // Passes the order id and client name so the next page can act on all items of this
            // order.
            await Navigation.PushAsync(new DevolverTodosItensFechamento(codpedidoselecionado, nomeclientenopedido));


        }
        
        private async void voltar(object sender, EventArgs args)
        {
            // con.AtivaTempoOcioso is called before the main page is pushed.
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }
        /// <summary>
        /// Computes the sale total as the sum of quantity times unit price over all the order's
        /// items, takes the commission percentage, and opens the summary page with total,
        /// commission and amount due. For example, with 200 and 5%, the commission is 10 and the
        /// amount due is 190.
        /// </summary>
        private async void geraresumo(object sender, EventArgs args)
        {

            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;
            //pega o valor total da venda
            double valortotalvenda;
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            valortotalvenda = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = " + codpedidoselecionado).ToList().Sum(a => a.quantvendida * a.valorunit);

            // calcula valores com comissao
            try
            {
                // If the commission lookup throws, the percentage becomes 0, so the summary still
                // opens with no commission.
                calculaporcentagemcomissaocliente(valortotalvenda);
            }
            catch
            {
                porcentagemcomissao = 0;
            }

            double valordacomissao = porcentagemcomissao * valortotalvenda / 100;
            // The amount due is taken from the values before rounding, and each value is rounded
            // to 2 places on its own, so the rounded parts can differ by a cent from total minus
            // commission.
            double valordapedidoapagar = valortotalvenda - valordacomissao;


            //arredonda valores
            valortotalvenda = Math.Round(valortotalvenda, 2);
            valordacomissao = Math.Round(valordacomissao, 2);
            valordapedidoapagar = Math.Round(valordapedidoapagar, 2);

            await Navigation.PushAsync(new ResumoFechamentoPedido(codpedidoselecionado, valortotalvenda, valordacomissao, valordapedidoapagar, nomeclientenopedido));

        }

        /// <summary>
        /// Sets porcentagemcomissao. The client's own percentage is used when it is above zero.
        /// Otherwise each praca row is checked: if its three band percentages sum to more than
        /// zero, the sale value picks a band; if not, the config_comissao thresholds pick one. Rows
        /// are read in a loop, so the last row of each table decides.
        /// </summary>
        private void calculaporcentagemcomissaocliente(double valordavenda)//faz o calculo da porcentagem da comissão pelo valordavenda
        {
            porcentagemcomissao = 0;            
            //pega o idcliente            
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var tb_pedido = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = " + codpedidoselecionado).ToList(); 
            foreach (var pedido in tb_pedido)
            {
                //pega o valor da comissao do cliente
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                var tb_clientes = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + pedido.idcliente).ToList(); 
                foreach (var clientes in tb_clientes)
                {
                    try
                    {
                        porcentagemcomissao = clientes.porcent_comissao;
                    }
                    catch
                    {
                        porcentagemcomissao = 0;
                    }
                    // The negated test also sends zero, negative and NaN percentages to the praca
                    // and config rules.
                    if (!(porcentagemcomissao > 0)) { 
                        //pega as cfg de praca
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.praca>();
                        var tb_praca = con.consqlite.Query<Conexao.praca>("select * from praca").ToList();
                        foreach (var praca in tb_praca)
                        {      
                            //verifica as faixas de comissao
                            double faixacomissao1;
                            try
                            {
                                faixacomissao1 = praca.porcentagem_comissao01;
                            }
                            catch
                            {
                                faixacomissao1 = 0;
                            }
                            double faixacomissao2;
                            try
                            {
                                faixacomissao2 = praca.porcentagem_comissao02;
                            }
                            catch
                            {
                                faixacomissao2 = 0;
                            }
                            double faixacomissao3;
                            try
                            {
                                faixacomissao3 = praca.porcentagem_comissao03;
                            }
                            catch
                            {
                                faixacomissao3 = 0;
                            }
                            if (faixacomissao1 + faixacomissao2 + faixacomissao3 > 0)//se as faixas somadas forem maior que zero entendo que ele usa comissao por faixa
                            {

                                // Only the first and third praca limits are compared. For example,
                                // with limits 500 and 1000, a sale of 700 takes band 2 and a sale
                                // of 1200 takes band 3.
                                if (valordavenda <= praca.valor_comissao01)
                                {
                                    porcentagemcomissao = faixacomissao1;
                                }
                                else if (valordavenda <= praca.valor_comissao03)
                                {
                                    porcentagemcomissao = faixacomissao2;
                                }
                                else
                                {
                                    porcentagemcomissao = faixacomissao3;
                                }
                            }
                            else
                            {//usa comissao fixa pega do sqlite config de comissao
                                con.AbrirConSqLite();
                                con.consqlite.CreateTable<Conexao.config_comissao>();
                                var tb_configcomissao = con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao").ToList();
                                foreach (var configcomissao in tb_configcomissao)
                                {
                                    // Here the limits ValorComissao02 and ValorComissao03 pick the
                                    // band. For example, with 300 and 800, a sale of 300 takes
                                    // porcentagem01 and a sale of 301 takes porcentagem02.
                                    if (valordavenda <= configcomissao.ValorComissao02)
                                    {
                                        porcentagemcomissao= configcomissao.porcentagem01;
                                    }
                                    else if (valordavenda <= configcomissao.ValorComissao03)
                                    {
                                        porcentagemcomissao = configcomissao.porcentagem02;
                                    }
                                    else
                                    {
                                        porcentagemcomissao = configcomissao.porcentagem03;

                                    }
                                
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Asks for confirmation, then for each local row of the selected order reloads it by
        /// primary key, sets its status to TRANSFERIDO, saves it, and pushes the cloud update page
        /// in "T" mode.
        /// </summary>
        private async void TransferiPedido()//marca o pedido como transferido no sqlite e abre a atualizacao da nuvem
        {

            var answer = await DisplayAlert("Transferência", "Confirma a transferência do pedido?", "Sim", "Não");
            // The dialog returns a bool; comparing its text with "True" is the same as checking
            // that the user chose "Sim".
            if (answer.ToString() == "True")
            {
                //grava a transferencia no Sqlite
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();
                List<Conexao.pedido> listdast = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = " + codpedidoselecionado).ToList();
                foreach (Conexao.pedido tabela in listdast)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.pedido>();
                    var consultaweb = con.consqlite.Get<Conexao.pedido>(tabela.Id);//busca no proprio sqlite
                    consultaweb.status = "TRANSFERIDO";
                    con.consqlite.Update(consultaweb);
                    // The push sits inside the loop, so each matching order row opens its own
                    // update page.
                    await Navigation.PushAsync(new AtualizaNuvem(codpedidoselecionado, "T"));
                }
            }
        }
        //msg erro revisao
        private void btfecharmsgerro(object sender, EventArgs args) //fecha msg de erro
        {
            // Hides the error panel that Entry_Completed shows for codes that are not found or
            // have no quantity left.
            StackMsgErroCodigo.IsVisible = false;

        }

    }
}
