/*
 * Lets the user pick an area, list its open debts ("pepinos") and settle one by copying it into
 * the local SQLite store and opening a payment page for it. SelecionaPraca stores the tapped area
 * id and switches tabs, and AtualizaPepinos binds the debt list for that id. SelecionaPepino asks
 * for confirmation, reconciles local copies of the receivable, inserts a fresh one plus the
 * client, then hands off to QuitarContaReceber. QuitarContaReceber advances the ID_RECEBMULT
 * counter, creates a pending recebimentomult row, links the receivable to it and navigates to
 * PagamentoPepino with that number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVan.Models;
using SysaVan.ViewModel;
using System.Net.Http;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsFixoPepinos : TabbedPage
    {
        /// <summary>
        /// Area id from the first tab. It is "0" until an area is tapped, and AtualizaPepinos
        /// passes it to the debt query.
        /// </summary>
        string CodPracaSelecionada;

        /// <summary>
        /// Batch number read from the ID_RECEBMULT counter in QuitarContaReceber and passed to
        /// PagamentoPepino.
        /// </summary>
        int numeronovorecebmult;

        /// <summary>
        /// Shared SQLite helper. Each block below calls AbrirConSqLite before it uses consqlite.
        /// </summary>
        Conexao con = new Conexao();

        private readonly HttpClient _client = new HttpClient();

        public ConsFixoPepinos()
        {
            InitializeComponent();            
            CodPracaSelecionada = "0";
            // The page-wide context supplies the area list on the first tab.
            this.BindingContext = new FixoPracasViewModel();
        }
        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }


        public void SelecionaPraca(object sender, ItemTappedEventArgs e)
        {
            FixoPracas p = e.Item as FixoPracas;
            CodPracaSelecionada = p.IdPraca;
            // Moves to the second tab, where the debts of the chosen area are shown.
            CurrentPage = Children[1];
        }

        private void AtualizaPepinos(object sender, EventArgs args)
        {
               // Only the debts list takes the new context, so the areas list keeps its own.
               listapepinos.BindingContext = new FixoPepinosConsultaViewModel(CodPracaSelecionada);
        }

        public async void SelecionaPepino(object sender, ItemTappedEventArgs e)
        {
            
            FixoPepinosConsulta InfoPepino = e.Item as FixoPepinosConsulta;
            var result = await DisplayAlert("Atenção", "Confirma Quitar O Pepino De "+InfoPepino.NomeCliente+" - "+InfoPepino.Valor, "Sim", "Não");
            // DisplayAlert yields a bool, so comparing its text with "True" means the user chose
            // "Sim".
            if (result.ToString() == "True")
            {
                // Stays "SIM" unless some local copy of this receivable is already marked as
                // received.
                string jasuporta = "SIM";
                string sql = "select * from contas_receber where id_recebimento_firebird = ?";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.contas_receber>();
                // Local rows that mirror this remote receivable id, possibly left from an earlier
                // attempt.
                List<Conexao.contas_receber> lista_contas = con.consqlite.Query<Conexao.contas_receber>(sql, InfoPepino.IdReceber).ToList();
                foreach (var item_con in lista_contas)
                {
                    // A row not marked "NAO" was already received here, so settling is refused.
                    // Unpaid copies are deleted instead, so the insert below leaves a single fresh
                    // row.
                    if (item_con.recebido != "NAO")
                    {
                        jasuporta = "NAO";
                    }
                    else
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.contas_receber>();
                        List<Conexao.contas_receber> lista_contaz = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where Id = " + item_con.Id).ToList();
                        foreach (var item_conz in lista_contaz)
                        {
                            con.AbrirConSqLite();
                            var existing = con.consqlite.Get<Conexao.contas_receber>(item_conz.Id);
                            con.consqlite.Delete(existing);
                        }
                    }
                }
                if (jasuporta == "SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.contas_receber>();
                        var criarrecebi = new Conexao.contas_receber();
                        // If the text is "12.5" it becomes "12,5", which the pt-BR parse below
                        // reads as twelve and a half.
                        string var_valor = InfoPepino.Valor.ToString().Replace(".", ",");
                        criarrecebi.id_recebimento_firebird = Convert.ToInt32(InfoPepino.IdReceber);
                        criarrecebi.valor = Convert.ToDouble(var_valor, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
                        // The new receivable starts unpaid, with nothing settled and no origin
                        // number.
                        criarrecebi.valor_quitado = 0;
                        criarrecebi.id_cliente_firebird = Convert.ToInt32(InfoPepino.IdCliente);
                        criarrecebi.numero_origem = 0;
                        criarrecebi.recebido = "NAO";
                        criarrecebi.pepinoultimacobranca = "NAO";
                        criarrecebi.tipoconta = "OUTROS";
                        con.consqlite.Insert(criarrecebi);

                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.clientes>();
                        var inscli = new Conexao.clientes();
                        inscli.idclientefirebird = Convert.ToDouble(InfoPepino.IdCliente);
                        inscli.nome = con.TrataCaracterEspecial(InfoPepino.NomeCliente);
                        // Flags the client as belonging to another area.
                        inscli.ClienteOutraPraca = "SIM";
                        // One clientes row per client: added only when the phone doesn't hold it yet.
                        if (con.consqlite.Query<Conexao.clientes>("select * from clientes where idclientefirebird = ?", inscli.idclientefirebird).Count == 0)
                            con.consqlite.Insert(inscli);

                        // QuitarContaReceber is async void and isn't awaited, so this handler
                        // returns before the navigation finishes.
                        QuitarContaReceber(InfoPepino.IdReceber);
                    }
                    else
                    {
                        await DisplayAlert("Atenção!!!", "Negado, essa conta já existe e foi quitada no sistema.", "OK");
                    }
            }
        }

        private async void QuitarContaReceber(string idcontareceber)
        {
            // Turns "SIM" once an ID_RECEBMULT counter row exists.
            string jatem = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.controle>();
            List<Conexao.controle> lista_controle = con.consqlite.Query<Conexao.controle>("select * from controle where campo = 'ID_RECEBMULT'").ToList();
            foreach (var item in lista_controle)
            {
                jatem = "SIM";
                // The counter is incremented and saved back. For example, a stored 10000004 gives
                // batch 10000005.
                numeronovorecebmult = item.Valor + 1;

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                var existing = con.consqlite.Get<Conexao.controle>(item.Id);
                existing.Valor = numeronovorecebmult;
                con.consqlite.Update(existing);

            }
            if (jatem == "NAO")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.controle>();
                var addcontrole = new Conexao.controle();
                addcontrole.Campo = "ID_RECEBMULT";
                // Seeds the counter on first use, and that value is used as is. The next call then
                // yields 10000000.
                addcontrole.Valor = 9999999;
                con.consqlite.Insert(addcontrole);
                numeronovorecebmult = 9999999;
            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();
            // Finds the row that SelecionaPepino has just inserted for this remote id.
            List<Conexao.contas_receber> lista_receber = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_firebird = ?", idcontareceber).ToList();
            foreach (var item_receber in lista_receber)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.recebimentomult>();
                var recebmult = new Conexao.recebimentomult();
                // Creates a header for the batch, pending and not yet synced to the cloud.
                recebmult.idrecebimentomult = numeronovorecebmult;
                recebmult.idcliente = item_receber.id_cliente_firebird;
                recebmult.status = "PENDENTE";
                recebmult.nuvematualizada = "NAO";
                con.consqlite.Insert(recebmult);


                con.AbrirConSqLite();
                var existing = con.consqlite.Get<Conexao.contas_receber>(item_receber.Id);
                // Links the receivable to the batch so the payment page can find it by number.
                existing.id_recebimento_mult = numeronovorecebmult;
                con.consqlite.Update(existing);

                // Drops this page from the stack before pushing the payment page, so going back
                // skips this screen.
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new PagamentoPepino(numeronovorecebmult.ToString()));

            }

        }

    }
}
