/*
 * Runs a two-tab page for browsing orders and turning one into a printable receipt. Tapping an
 * area on the first tab stores its id and switches to the second tab, where the orders list is
 * rebuilt for that id. Tapping an order builds a plain-text receipt. The company name comes from
 * local SQLite, the header from the tapped row, and item lines from JSON fetched over HTTP, whose
 * base domain may be overridden in SQLite. The text is passed to CompartilharPDF. Selections and
 * receipt pieces live in shared fields, so SelecionaPraca must run before AtualizaPedidos to avoid
 * querying id "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using Newtonsoft.Json;
namespace SysaVan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsFixoPedidos : TabbedPage { 
        
        /// <summary>
        /// One client instance is reused for every item request this page makes.
        /// </summary>
        readonly HttpClient _client = new HttpClient();
        Conexao con = new Conexao();

        /// <summary>
        /// Holds the area id chosen on the first tab. It starts as "0" until an area is tapped.
        /// </summary>
        string CodPracaSelecionada;
        public ConsFixoPedidos ()
		{
			InitializeComponent ();
            CodPracaSelecionada = "0";
            // The page-level context feeds the areas list. The orders list gets its own context
            // later.
            this.BindingContext = new ViewModel.FixoPracasViewModel();                    
        }
        async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }
        public void SelecionaPraca(object sender, ItemTappedEventArgs e)
        {
            Models.FixoPracas selecionado = e.Item as Models.FixoPracas;
            // Stores the id for the next AtualizaPedidos call. Nothing is loaded here.
            CodPracaSelecionada = selecionado.IdPraca;
            // Children[1] is the orders tab, so switching happens right after the id is stored.
            this.CurrentPage = this.Children[1];
        }
        void AtualizaPedidos(System.Object sender,System.EventArgs args)
        {
            // Only the orders list takes the new context, so the areas tab keeps the areas list.
            listapedidos.BindingContext = new ViewModel.FixoPedidosConsultaViewModel(CodPracaSelecionada);
        }

        /// <summary>
        /// The order is fixed: header text first, then item lines appended in server order, then a
        /// closing rule and the return date, and only then navigation. Every piece is kept in
        /// fields that each tap overwrites.
        /// </summary>
        async public void SelecionaPedido(object sender, ItemTappedEventArgs e)
        {
            Models.FixoPedidosConsulta selecionado = e.Item as Models.FixoPedidosConsulta;           
            
            
            //informacoes para o pdf
            con.AbrirConSqLite();
            // CreateTable ensures the table exists, so the query does not fail on a fresh
            // database.
            con.consqlite.CreateTable<Conexao.config_comissao>();
            var tabelacomissao = con.consqlite.Query<Conexao.config_comissao>("select * from config_comissao");
            // With several rows, the last NomeEmpresa wins. With none, the field keeps its earlier
            // value, which is null before any.
            foreach (var dados in tabelacomissao.ToList())
            {
                nomedaempresa = dados.NomeEmpresa;
            }
            nomedapraca = selecionado.NomePraca;
            nomevendedornosistema = selecionado.NomeVendedor;
            codigopedido = selecionado.IdPedido;
            nomeclientenopedido = selecionado.NomeCliente;
            dataretornoimpressao = selecionado.DataRetorno;
                        
            // Item lines below are aligned against this column header: a 32-character description,
            // a space, the quantity, a space, the unit price.
            textodocomprovantePDF = nomedaempresa + Environment.NewLine +
            "NOVO PEDIDO" + Environment.NewLine +
             "Praca:" + nomedapraca + Environment.NewLine +
             "Vendedor:" + nomevendedornosistema + Environment.NewLine +
             "Pedido: " + codigopedido + Environment.NewLine +
             nomeclientenopedido + Environment.NewLine +
            "---------------------Items---------------------" + Environment.NewLine +
             "Produto                           /Quant/V.Unit" + Environment.NewLine +
             "-----------------------------------------------";                     
            // Default base address, used unless config_sistema supplies a qualifying domain.
            DominioPadrao = "https://pedidos.example";
            //procurando pelo dominio customizado configurado pelo cliente
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            var tabelaipdados=con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");
            foreach (var dados in tabelaipdados.ToList())
            {
                // A stored domain replaces the default only when it is longer than 5 characters.
                // If several rows qualify, the last one wins. A null DominioNuvem keeps the
                // default.
                if (dados.DominioNuvem?.Length>5)
			    {
                    DominioPadrao = dados.DominioNuvem;
            		}                
            }
                        
            // The order id is appended unescaped to the query string.
            string URI = DominioPadrao+"/gerajsonfixoitenspedido.php?id=" + codigopedido;
            // GetStringAsync throws on network failure or a non-success status. The PDF page is then
            // not opened.
            string json;
            try
            {
                json = await _client.GetStringAsync(URI);
            }
            catch (Exception)
            {
                return;
            }
            // The endpoint can answer with the literal text null. In that case no item lines are
            // added, but the receipt is still finished and opened.
            if (json != "null")
            {                
                List<ItensPedidoJson> itensatuaisjson = JsonConvert.DeserializeObject<List<ItensPedidoJson>>(json);
                foreach (var itensatuaisjsonlista in itensatuaisjson)
                {
                    // The description is barcode and product text joined by " - ", then forced to
                    // exactly 32 characters.
                    descricaoproduto = itensatuaisjsonlista.CodBarras + " - " + itensatuaisjsonlista.DescProdGrade;
                    int tamanhodescricao = descricaoproduto.Length;
                    // Shorter text is padded with dashes. For example, an 18-character description
                    // needs 14, so completacomespaco sets espacovazio to 14 dashes and the result
                    // is 32.
                    if (tamanhodescricao < 32)
                    {
                        int quantidadeespaco = 32 - tamanhodescricao;
                        completacomespaco(quantidadeespaco);
                        descricaoproduto = descricaoproduto + espacovazio;                        
                    }
                    else 
                    {
                        // Text of 32 or more characters is cut to its first 32. Exactly 32 passes
                        // through unchanged.
                        descricaoproduto = descricaoproduto.Substring(0,32);                        
                    }
                    // One-character quantities get a leading zero, so "5" prints as "05" and "12"
                    // stays "12".
                    if (itensatuaisjsonlista.Quantidade.ToString().Length <= 1)
                    {
                        quantidadeconferidaimprimir = "0" + itensatuaisjsonlista.Quantidade.ToString();
                    }
                    else
                    {
                        quantidadeconferidaimprimir = itensatuaisjsonlista.Quantidade.ToString();
                    }
                    // The string value gets "." replaced by "," so that parsing with pt-BR reads
                    // it as a decimal separator. For example, "12.5" becomes "12,5" and parses to
                    // 12.5.
                    valorunit=itensatuaisjsonlista.ValorItem.ToString().Replace(".",",");
                    // ToString("C") then formats with the device's current culture, not pt-BR.
                    double valoritemconvertido = Convert.ToDouble(valorunit, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
                    textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine + descricaoproduto + " " + quantidadeconferidaimprimir + " " +
                    valoritemconvertido.ToString("C");
                }

            }
            // Closes the item block with the same rule width as the header.
            textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine +
             "-----------------------------------------------";

            // Only the first 10 characters of the return date are printed and passed on. Shorter
            // values are used whole.
            if (dataretornoimpressao.Length > 10)
            {
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine +
                    "RETORNO" + Environment.NewLine + dataretornoimpressao.Substring(0, 10);
                DataRetornoPDF = dataretornoimpressao.Substring(0, 10);
            }
            else
            {
                textodocomprovantePDF = textodocomprovantePDF + Environment.NewLine +
                    "RETORNO" + Environment.NewLine + dataretornoimpressao;
                DataRetornoPDF = dataretornoimpressao;
            }
            // The receipt text and the trimmed return date go to the next page. The page is
            // reached only when the HTTP request succeeded.
            await Navigation.PushAsync(new CompartilharPDF("0", textodocomprovantePDF, DataRetornoPDF));

        }
        /// <summary>
        /// Writes exactly quantidadeespaco dashes into espacovazio for values 1 through 25. Any
        /// other value leaves espacovazio as it was from the previous call.
        /// </summary>
        void completacomespaco(int quantidadeespaco)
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
        /// Shape of each element in the JSON array from the items endpoint. ValorItem and
        /// Quantidade arrive as strings and are formatted by hand above.
        /// </summary>
        public class ItensPedidoJson
        {            
            public string IdPedido { get; set; }
            public string IdItem { get; set; }
            public string IdProduto { get; set; }
            public string IdGrade { get; set; }
            public string DescProdGrade { get; set; }
            public string ValorItem { get; set; }
            public string Quantidade { get; set; }
            public string CodBarras { get; set; }
            public string IdPraca { get; set; }
        }

        /// <summary>
        /// Scratch output of completacomespaco, read immediately after each call.
        /// </summary>
        string espacovazio;
        string nomedaempresa;
        string nomevendedornosistema;
        string descricaoproduto;
        string nomedapraca;
        string codigopedido;
        /// <summary>
        /// Accumulates the whole receipt during one SelecionaPedido run. The assignment after the
        /// company lookup resets it for each tapped order.
        /// </summary>
        string textodocomprovantePDF;
        string nomeclientenopedido;
        string quantidadeconferidaimprimir;
        string dataretornoimpressao;
        /// <summary>
        /// Reset to the default on every order tap, then possibly replaced from config_sistema.
        /// </summary>
        string DominioPadrao;
        string valorunit;
        string DataRetornoPDF;                
    }
}
