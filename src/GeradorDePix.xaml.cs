/*
 * Creates a Pix charge for an amount passed in from an order or receivable screen, then lets the
 * user check whether it was paid. The constructor reads the Pix key and service domain from the
 * local SQLite config table and pre-fills the amount field. The generate handler runs gerarpix,
 * which calls create.php, keeps the returned txid and shows the QR code. The verify handler calls
 * detail.php with that txid, so generation must run first. A CONCLUIDA status records a
 * depositobancario row and opens the screen named by telaorigem.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SysaVan.Conexao;

using System.Globalization;


namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeradorDePix : ContentPage
    {

        /// <summary>
        /// One client instance serves both the create and the detail requests.
        /// </summary>
        readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// Base URL for create.php and detail.php, built once in the constructor from the default
        /// or configured domain.
        /// </summary>
        string DominioPixPadrao;

        /// <summary>
        /// chavetxidgerada is set only by gerarpix and read by verificapgtopix, so verifying before
        /// generating sends an empty tx parameter.
        /// </summary>
        string chavepix, chavetxidgerada, statuspgto;

        Conexao con = new Conexao();

        /// <summary>
        /// telaorigem must be "PEDIDO" or "RECEBIMENTO" for finalizing or going back to do
        /// anything. valorpix holds reais, not cents.
        /// </summary>
        string codigotelaorigem, telaorigem, nomecliente; double valorpix, valortelaorigem;
               
        public GeradorDePix(string origem, string codorigem, double totalrestante, string nomecli)
        {
            InitializeComponent();

            telaorigem = origem;
            codigotelaorigem = codorigem;
            valortelaorigem = totalrestante;
            nomecliente = nomecli;

            String dominiopadraogeradorpix = "https://pix-gateway.example";

            con.AbrirConSqLite();

            con.consqlite.CreateTable<Conexao.config_sistema>();

            var quecliente = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

            // With several config rows, the last row's key and domain win. With no rows, chavepix
            // stays null.
            foreach (config_sistema cc in quecliente)
            {
                chavepix = cc.ChavePixAleatoria;
                // A configured domain replaces the default only when it is longer than five
                // characters.
                if (cc.DominioNuvem != null && cc.DominioNuvem.Length > 5)
                {
                    dominiopadraogeradorpix = cc.DominioNuvem;
                }
            }
            
            DominioPixPadrao = dominiopadraogeradorpix + "/gerencianet/examples/pix/charge";
            

            try
            {
                // Turns the amount into its cents digits. Under pt-BR, 12.5 formats as "R$ 12,50"
                // and becomes 1250, which the field then shows.
                double vlorigem = Convert.ToDouble(totalrestante.ToString("C").Replace("R$", "").Replace(".", "").Replace(",", ""));
                EditValorPix.Text = vlorigem.ToString();
            }
            catch
            {
                // NAO FAZ NADA
            }
        }

        
        /// <summary>
        /// Strips the symbol and both separators, then parses what is left as an integer count of
        /// cents. "R$ 1.234,50" gives 123450 and a plain "1250" stays 1250. Non-numeric text
        /// throws, and the caller catches it.
        /// </summary>
        private static Int32 ConverterReaisParaDecimal(string valor)
        {
            return Decimal.ToInt32(Decimal.Parse(valor.Replace("R$ ", "").Replace(",", "").Replace(".", ""), CultureInfo.GetCultureInfo("pt-BR")));            
        }
        private async void gerarpix()
        {

            gif_aguarde.IsVisible = true;
            gif_aguarde.IsRunning = true;
                        
            try
            {                
                Int32 vlr = ConverterReaisParaDecimal(EditValorPix.Text);                
                // Cents back to reais, for example 1250 gives 12.5.
                valorpix = Convert.ToDouble(vlr) / 100;                
            }
            catch
            {
                // An unparseable field still goes on to request a charge, with an amount of zero.
                valorpix = 0;

            }
            
            con.RegistraHistorico("Gera Pix Origem " + telaorigem + " codorigem " + codigotelaorigem + " ch " + chavepix + " Valor " + valorpix.ToString());

            String vldocontasapagar = valorpix.ToString("C");
            // The first character of the currency text picks the separator handling. For "R", "R$
            // 1.234,50" becomes "1234.50", with a dot as the decimal point for the query string.
            string dolcifrao = vldocontasapagar.Substring(0, 1);
            if (dolcifrao == "R") { vldocontasapagar = vldocontasapagar.Replace("R$ ", ""); vldocontasapagar = vldocontasapagar.Replace(".", ""); vldocontasapagar = vldocontasapagar.Replace(",", "."); }
            if (dolcifrao == "$") { vldocontasapagar = vldocontasapagar.Replace("$ ", ""); vldocontasapagar = vldocontasapagar.Replace(",", ""); }

            
            // The full request URL is also shown on screen through labelurl.
            var url2 = DominioPixPadrao + "/create.php?vl=" + vldocontasapagar + "&ch=" + chavepix;
            labelurl.Text = url2;

            try
            {
            var content2 = await _client.GetStringAsync(url2);
            
            // A body of the literal text "null" counts as a failed charge.
            if (content2 != "null")
            {

                List<CriaPix> cripix = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CriaPix>>(content2);

                // Each element overwrites the txid and the image, so the last element decides what
                // is shown and later verified.
                foreach (CriaPix P_Pix in cripix)
                {
                    chavetxidgerada = P_Pix.codigotxid;
                    string img = P_Pix.qrcodeimage;
                    // Removes the data URI prefix so only raw base64 reaches FromBase64String.
                    img = img.Replace("data:image/png;base64,", "");


                    byte[] Base64Stream = Convert.FromBase64String(img);
                    // The factory opens a fresh MemoryStream over the same bytes each time the
                    // image source is read.
                    imagemqrcode.Source = ImageSource.FromStream(() => { return new System.IO.MemoryStream(Base64Stream); });

                }
                gif_aguarde.IsVisible = false;
                gif_aguarde.IsRunning = false;


            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Gerar Pix", "OK");
                gif_aguarde.IsVisible = false;
                gif_aguarde.IsRunning = false;
            }
            }
            catch
            {
                await DisplayAlert("Atenção!!!", "Erro", "OK");
                gif_aguarde.IsVisible = false;
                gif_aguarde.IsRunning = false;
            }


        }

        async void gerarpgtopix(object sender, EventArgs args)
        {
                        
           // Hides the amount entry and the button so the amount cannot change once a charge has
           // been requested.
           stackbotalgera.IsVisible = false;
            stackeditvalor.IsVisible = false;

            try
            {
                gerarpix();
            }
            catch
            {
                await DisplayAlert("Atenção!!!", "Erro", "OK");
                gif_aguarde.IsVisible = false;
                gif_aguarde.IsRunning = false;
            }

            

        }

           
        async void verificapgtopix()
        {
            
            // Queries the txid kept from the most recent gerarpix call.
            var url1 = DominioPixPadrao + "/detail.php?tx=" + chavetxidgerada;
            try
            {
            var content1 = await _client.GetStringAsync(url1);

            if (content1 != "null")
            {
                List<VerificaPgtoPix> pgtopix = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VerificaPgtoPix>>(content1);
                foreach (VerificaPgtoPix P_PgtoPix in pgtopix)
                {
                    statuspgto = P_PgtoPix.StatusDaCobranca;
                    // Only the exact text "CONCLUIDA" finalizes. Every element is checked, so
                    // several entries can each trigger an alert or a finalization.
                    if (statuspgto == "CONCLUIDA")
                    {
                        
                        finalizaconfirmadopgto();
                    }
                    else
                    {
                        await DisplayAlert("Atenção!!!", "Pagamento Não Localizado!", "OK");
                    }
                }

                

            }
            else
            {
                await DisplayAlert("Atenção!!!", "Falha Ao Gerar Pix", "OK");
                
            }


            
            }
            catch
            {
                await DisplayAlert("Atenção!!!", "Erro", "OK");
            }
        }
        async void finalizaconfirmadopgto()
        {
            con.RegistraHistorico("Finalizado Sucesso Pix Origem " + telaorigem + " codorigem " + codigotelaorigem + " ch " + chavepix + " Valor " + valorpix.ToString());
            // Both branches write the same deposit record. They differ only in the origin label
            // and the page they open afterwards.
            if (telaorigem == "PEDIDO")
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();

                Conexao.depositobancario depbanco = new Conexao.depositobancario();
                depbanco.valor = valorpix;
                // codigotelaorigem must be integer text, or Convert.ToInt32 throws here.
                depbanco.numeroorigem = Convert.ToInt32(codigotelaorigem);
                depbanco.origem = "PEDIDO";
                // Only the date is stored, with no time of day.
                depbanco.dataregistro = DateTime.Today;

                con.consqlite.Insert(depbanco);


                await DisplayAlert("Sucesso!", "Pagamento Realizado Com Sucesso!", "OK");
                await Navigation.PushAsync(new TabFechaPedido(codigotelaorigem, nomecliente, "2"));

            }
            if (telaorigem == "RECEBIMENTO")
            {

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.depositobancario>();

                Conexao.depositobancario depbanco = new Conexao.depositobancario();
                depbanco.valor = valorpix;
                depbanco.numeroorigem = Convert.ToInt32(codigotelaorigem);
                depbanco.origem = "RECEBIMENTO";
                depbanco.dataregistro = DateTime.Today;

                con.consqlite.Insert(depbanco);

                await DisplayAlert("Sucesso!", "Pagamento Realizado Com Sucesso!", "OK");
                await Navigation.PushAsync(new PagamentoPepino(codigotelaorigem));

            }
        }

        /// <summary>
        /// Goes back to the origin screen without recording any deposit.
        /// </summary>
        async void voltarparapgto(object sender, EventArgs args)
        {
            if (telaorigem == "PEDIDO")
            {
                await Navigation.PushAsync(new TabFechaPedido(codigotelaorigem, nomecliente, "2"));
            }
            if (telaorigem == "RECEBIMENTO")
            {
                
                await Navigation.PushAsync(new PagamentoPepino(codigotelaorigem));
            }
        }
        /// <summary>
        /// Fire-and-forget call. Errors are shown as alerts inside verificapgtopix.
        /// </summary>
        void verificapgto(object sender, EventArgs args)
        {
            verificapgtopix();
        }

        /// <summary>
        /// Shape of each element in the JSON array returned by create.php.
        /// </summary>
        public class CriaPix
        {
            public string codigotxid { get; set; }
            public string qrcodeimage { get; set; }

        }

        /// <summary>
        /// Shape of each element in the JSON array returned by detail.php.
        /// </summary>
        public class VerificaPgtoPix
        {
            public string StatusDaCobranca { get; set; }


        }
    }
}
