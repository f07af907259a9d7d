/*
 * Manages the seller's payment breakdown (cash, check, card, deposit) on the ResumoCarga page,
 * using a SQLite table through the shared con connection. verificapgtovendedor reads the stored
 * amounts into the edit fields and the Valor...Inicial fields, then refreshes the remaining value.
 * salvardadospgtovendedor writes the current valor...vendedor fields back, updating existing rows
 * or inserting one. Separate handlers share text through the system share sheet and open the
 * per-day payment detail page.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

namespace SysaVan
{
        public partial class ResumoCarga : ContentPage
        {

        /// <summary>
        /// Opens the platform share sheet with the given text and completes when that request
        /// returns.
        /// </summary>
        public async Task CompartilharTexto(string texto)
            {
                await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
                {
                    Text = texto,
                    Title = "Compartilhando texto"
                });
            }

        private void verificapgtovendedor()
        {
            // Zeroed first so that an empty table leaves all four values at zero, while the edit
            // fields keep whatever text they already had.
            ValorDinheiroVendedorInicial = 0;
            ValorChequeVendedorInicial = 0;
            ValorCartaoVendedorInicial = 0;
            ValorDepositoVendedorInicial = 0;

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.Detalhepgtovendedor>();

            foreach (var post in (from i in con.consqlite.Query<Conexao.Detalhepgtovendedor>("Select * from Detalhepgtovendedor") select i).ToList())
            {
                // Stored amounts are scaled by 100 and formatted with no decimals, so a Dinheiro
                // of 12.5 becomes 1250 and shows as "1250"; with several rows, the last row read
                // wins.
                ValorDinheiroVendedorInicial = post.Dinheiro * 100;
                ValorChequeVendedorInicial = post.Cheque *100;
                ValorCartaoVendedorInicial = post.Cartao * 100;
                ValorDepositoVendedorInicial = post.Deposito * 100;

                EditDinheiroVendedor.Text = ValorDinheiroVendedorInicial.ToString("0");
                EditChequeVendedor.Text = ValorChequeVendedorInicial.ToString("0");
                EditCartaoVendedor.Text = ValorCartaoVendedorInicial.ToString("0");
                EditDepositoVendedor.Text = ValorDepositoVendedorInicial.ToString("0");
            }

            // Runs once after loading, so the remaining value reflects the amounts just read.
            atualizavalorrestantevendedor();
        }

        async void salvardadospgtovendedor(object sender, EventArgs args)
        {
            con.RegistraHistorico("BtSalvarDadosPgtoVendedor tela ResumoCarga ");
            string ExisteRegistro = "NAO";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.Detalhepgtovendedor>();
            // Every existing row is overwritten with the same four values, and ExisteRegistro
            // records that at least one row was found.
            foreach (var post in (from i in con.consqlite.Query<Conexao.Detalhepgtovendedor>("Select * from Detalhepgtovendedor") select i).ToList())
            {
                ExisteRegistro = "SIM";
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.Detalhepgtovendedor>();
                var obj = con.consqlite.Get<Conexao.Detalhepgtovendedor>(post.Id);
                obj.Dinheiro = valordinheirovendedor;
                obj.Cheque = valorchequevendedor;
                obj.Cartao = valorcartaovendedor;
                obj.Deposito = valordepositovendedor;
                con.consqlite.Update(obj);
            }
            // Inserts only when the loop saw no rows, so after saving the table holds at least one
            // row.
            if (ExisteRegistro == "NAO")
            {
                         con.AbrirConSqLite();
                         con.consqlite.CreateTable<Conexao.Detalhepgtovendedor>();
                         var novo = new Conexao.Detalhepgtovendedor();
                         novo.Dinheiro = valordinheirovendedor;
                         novo.Cheque = valorchequevendedor;
                         novo.Cartao = valorcartaovendedor;
                         novo.Deposito = valordepositovendedor;
                         con.consqlite.Insert(novo);
            }
            await DisplayAlert("Salvar Dados Pgto", "Dados Salvos Com Sucesso", "OK");     
        }


        async void detalhapgtodata(object sender, EventArgs args)
        {
           
            // Pushes a new DetalhaPgtoPorDia page onto the navigation stack.
            await Navigation.PushAsync(new DetalhaPgtoPorDia());
        }

    }
    }
