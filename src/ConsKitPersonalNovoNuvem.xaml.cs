/*
 * Lists new personalized kits from a cloud service and, when one is tapped, downloads that kit's
 * items and stores them in the local SQLite database. The constructor reads the seller id and
 * cloud domain from config_sistema and picks the load id from the DIGITADO loads; a tap on a list
 * entry starts importaritenskitNovos with those values. The import inserts one kit header, then
 * hands each item to ImportaItemKit. ImportaItemKit finds a unit price in a fixed order: open load
 * items first, then an existing product, and otherwise it creates the product and its grade.
 * Success and failure both end by rebuilding the view model so the list reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SysaVan.Models;
using SysaVan.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsKitPersonalNovoNuvem : ContentPage
    {
        /// <summary>
        /// Shown by every failure path through MostraFalhaImportacao.
        /// </summary>
        private const string MensagemFalhaImportacao = "Falha Ao Importar Itens Kit Personalizado Novo, Caso o kit não apareça vá em Consulta Kits personalizados e re-importe";

        /// <summary>
        /// Kept as a string because it is only concatenated into the download URL.
        /// </summary>
        private string IdVendedor;
        /// <summary>
        /// Base address for the download; the constructor may replace the default with the
        /// configured domain.
        /// </summary>
        private string DominioPadrao;
        private string idkitselecionado;
        private string identificacao;
        /// <summary>
        /// Load that new kits and load items are attached to; it stays 0 when no DIGITADO load
        /// exists.
        /// </summary>
        private int idcargausar;
        private Conexao classeconexao = new Conexao();
        private readonly HttpClient _client = new HttpClient();

        public ConsKitPersonalNovoNuvem()
        {
            InitializeComponent();
            IdVendedor = "0";
            DominioPadrao = "https://nuvem.example";

            classeconexao.AbrirConSqLite();
            classeconexao.consqlite.CreateTable<Conexao.config_sistema>();
            // With several config rows the last one wins. The domain is replaced only when it is
            // longer than 5 characters, so a null, empty or short value keeps the default.
            foreach (var config in classeconexao.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
            {
                IdVendedor = config.id_vendedor.ToString();
                if (config.DominioNuvem != null && config.DominioNuvem.Length > 5)
                {
                    DominioPadrao = config.DominioNuvem;
                }
            }

            classeconexao.AbrirConSqLite();
            classeconexao.consqlite.CreateTable<Conexao.carga>();
            // Each DIGITADO row overwrites the previous one, so the last row returned decides the
            // load id.
            foreach (var carga in classeconexao.consqlite.Query<Conexao.carga>("select * from carga where Status = 'DIGITADO'").ToList())
            {
                idcargausar = carga.Id_firebird;
            }

            BindingContext = new KitsPersonalNovosNuvemViewModel();
        }

        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            classeconexao.AtivaTempoOcioso();
            // Pushes a new MainPage onto the navigation stack rather than popping this page.
            await Navigation.PushAsync(new MainPage());
        }

        public void SelecionaKit(object sender, ItemTappedEventArgs e)
        {
            gif_aguarde.IsRunning = true;
            var kit = e.Item as KitsPersonalNovosNuvem;
            classeconexao.RegistraHistorico("SelecionaKit tela ConsultaKitPersonalizadoNovos id " + kit.IdKit);
            idkitselecionado = kit.IdKit;
            identificacao = kit.IdentificacaoKit;
            // Not awaited; the import turns the spinner off itself on every path it handles.
            importaritenskitNovos(idkitselecionado, identificacao, idcargausar);
        }

        /// <summary>
        /// async void: an exception from the download or a conversion is caught here and shown as
        /// an import failure, which stops the spinner.
        /// </summary>
        private async void importaritenskitNovos(string CodDoKit, string Identificacao, int IdCarga)
        {
            try
            {
            int TotalItens = 0;
            string url = DominioPadrao + "/gerajsonitensporkitpersonal.php?id=" + IdVendedor + "&idkit=" + CodDoKit;
            // GetStringAsync throws on a non-success status, and the catch below turns that into
            // the failure alert.
            string resposta = await _client.GetStringAsync(url);

            // The service answers with the literal text null when it has no data for the kit.
            if (resposta == "null")
            {
                await MostraFalhaImportacao();
                return;
            }

            var kits = JsonConvert.DeserializeObject<List<ItensPorKitPersonalNovo>>(resposta);
            foreach (var kit in kits)
            {
                // Overwritten for each element, so the final count check uses the last element's
                // TotalItens.
                TotalItens = kit.TotalItens;
                if (TotalItens > 0)
                {
                    classeconexao.AbrirConSqLite();
                    classeconexao.consqlite.CreateTable<Conexao.kit_personalizados>();
                    var novoKit = new Conexao.kit_personalizados();
                    // A non-numeric kit code makes Convert.ToInt32 throw here, which ends in the
                    // failure alert.
                    novoKit.Id_kit_firebird = Convert.ToInt32(CodDoKit);
                    novoKit.vincular_cliente = "NAO";
                    novoKit.identificacao_kit = Identificacao;
                    novoKit.Id_carga = IdCarga;
                    novoKit.utilizacao_unica = "SIM";
                    novoKit.utilizado = "NAO";
                    novoKit.quant_kit_na_carga = 1d;
                    novoKit.Id_cliente = 0;
                    classeconexao.consqlite.Insert(novoKit);

                    // Indexes Itens by the declared total. If the list is shorter, the index
                    // throws and the catch reports a failure after some rows have already been
                    // written.
                    for (int i = 0; i < TotalItens; i++)
                    {
                        ImportaItemKit(kit.Itens[i]);
                    }
                }
                else
                {
                    // Shows the alert but keeps looping over the remaining elements.
                    await MostraFalhaImportacao();
                }
            }

            classeconexao.AbrirConSqLite();
            classeconexao.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
            // Counts every row for this kit id, including rows from an earlier import. A second
            // import of a 3-item kit finds 6 rows against 3 and takes the failure path.
            int importados = classeconexao.consqlite.Query<Conexao.itens_kit_personalizado>("select Id_kit_firebird from itens_kit_personalizado where Id_kit_firebird = ?", CodDoKit).Count;
            if (importados == TotalItens)
            {
                gif_aguarde.IsRunning = false;
                await DisplayAlert("Sucesso!!!", "Kit Novo Importado", "OK");
                BindingContext = new KitsPersonalNovosNuvemViewModel();
            }
            else
            {
                await MostraFalhaImportacao();
            }
            }
            catch (Exception)
            {
                await MostraFalhaImportacao();
            }
        }

        /// <summary>
        /// Shared failure path: stops the spinner, shows the fixed message and rebuilds the list.
        /// </summary>
        private async Task MostraFalhaImportacao()
        {
            gif_aguarde.IsRunning = false;
            await DisplayAlert("Atenção!!!", MensagemFalhaImportacao, "OK");
            BindingContext = new KitsPersonalNovosNuvemViewModel();
        }

        /// <summary>
        /// Writes one itens_kit_personalizado row for the item. First it fills valorUnitario from a
        /// load item, an existing product or a newly created product, so the kit item carries a
        /// price.
        /// </summary>
        private void ImportaItemKit(Iten item)
        {
            double valorUnitario = 0d;
            bool encontrado = false;

            classeconexao.AbrirConSqLite();
            classeconexao.consqlite.CreateTable<Conexao.itens_carga>();
            // Only the last matching row's valor_unit survives the loop, so with rows ordered by
            // id_carga_firebird the price comes from the highest load id. Only itens_carga rows
            // that belong to an open DIGITADO load match.
            foreach (var itemCarga in classeconexao.consqlite.Query<Conexao.itens_carga>(
                "select i.* from itens_carga as i inner join carga as c on c.Id_firebird = i.id_carga_firebird where i.Id_produto = ? and i.Id_grade = ? and c.Status = 'DIGITADO' order by i.id_carga_firebird",
                item.IdProduto, item.IdGrade).ToList())
            {
                encontrado = true;
                valorUnitario = itemCarga.valor_unit;
            }

            // The product exists locally but has no row in an open load. Each matching product row
            // adds a load item for the current load and then rereads the price.
            if (!encontrado)
            {
                classeconexao.AbrirConSqLite();
                classeconexao.consqlite.CreateTable<Conexao.produto>();
                foreach (var produtoExistente in classeconexao.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", item.IdProduto).ToList())
                {
                    encontrado = true;
                    InsereItemCarga(item);
                    // The value read here comes from any load, not only DIGITADO ones, because
                    // UltimoValorUnitario does not filter by status.
                    valorUnitario = UltimoValorUnitario(item, valorUnitario);
                }
            }

            // Unknown product: creates the product and one grade row, then the load item, before
            // the price is read.
            if (!encontrado)
            {
                classeconexao.AbrirConSqLite();
                classeconexao.consqlite.CreateTable<Conexao.produto>();
                var produto = new Conexao.produto();
                produto.idprodutofirebird = item.IdProduto;
                produto.descricao = item.descricaoprod;
                // The price is stored as received.
                produto.preco = item.preco;
                produto.unidade = "UN";
                produto.refproduto = item.IdProduto.ToString();
                // refproduto repeats the product id as text because the service sends no separate
                // reference.
                classeconexao.consqlite.Insert(produto);

                classeconexao.AbrirConSqLite();
                classeconexao.consqlite.CreateTable<Conexao.gradeproduto>();
                var grade = new Conexao.gradeproduto();
                grade.idprodutofirebird = item.IdProduto;
                grade.tamanhoprod = item.tamanhoprod;
                grade.idcor = 0;
                grade.codbarras = item.codbarras;
                grade.idgradefirebird = item.IdGrade;
                classeconexao.consqlite.Insert(grade);

                InsereItemCarga(item);
                valorUnitario = UltimoValorUnitario(item, valorUnitario);
            }

            classeconexao.AbrirConSqLite();
            classeconexao.consqlite.CreateTable<Conexao.itens_kit_personalizado>();
            var itemKit = new Conexao.itens_kit_personalizado();
            itemKit.Id_item_firebird = item.IdItens;
            itemKit.Id_kit_firebird = item.IdKit;
            itemKit.Id_produto = item.IdProduto;
            // QuantPorKit is an int, so its string contains no period and Replace changes nothing.
            // For example, 3 becomes "3" and then 3.0 under the current culture.
            itemKit.quant_por_kit = Convert.ToDouble(item.QuantPorKit.ToString().Replace(".", ","));
            itemKit.Id_grade = item.IdGrade;
            itemKit.valor_unit = valorUnitario;
            itemKit.codbarras = item.codbarras;
            itemKit.descricaoproduto = item.descricaoprod;
            classeconexao.consqlite.Insert(itemKit);
        }

        /// <summary>
        /// Adds a load row under idcargausar using the kit item id as Id_firebird and the service
        /// price as valor_unit.
        /// </summary>
        private void InsereItemCarga(Iten item)
        {
            classeconexao.AbrirConSqLite();
            classeconexao.consqlite.CreateTable<Conexao.itens_carga>();
            var itemCarga = new Conexao.itens_carga();
            itemCarga.Id_firebird = item.IdItens;
            itemCarga.Id_produto = item.IdProduto;
            itemCarga.quant_na_Carga = Convert.ToDouble(item.QuantPorKit.ToString().Replace(".", ","));
            itemCarga.Id_grade = item.IdGrade;
            itemCarga.valor_unit = item.preco;
            itemCarga.id_carga_firebird = idcargausar;
            classeconexao.consqlite.Insert(itemCarga);
        }

        /// <summary>
        /// Returns valor_unit of the last row in load-id order, or valorAtual unchanged when no row
        /// matches. With rows at loads 4 (9.5) and 7 (10.0), it returns 10.0.
        /// </summary>
        private double UltimoValorUnitario(Iten item, double valorAtual)
        {
            classeconexao.AbrirConSqLite();
            classeconexao.consqlite.CreateTable<Conexao.itens_carga>();
            foreach (var itemCarga in classeconexao.consqlite.Query<Conexao.itens_carga>(
                "select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird",
                item.IdProduto, item.IdGrade).ToList())
            {
                valorAtual = itemCarga.valor_unit;
            }
            return valorAtual;
        }

        /// <summary>
        /// Shape of one item in the downloaded JSON; Json.NET fills these properties from matching
        /// field names.
        /// </summary>
        public class Iten
        {
            public int IdItens { get; set; }
            public int IdKit { get; set; }
            public int IdProduto { get; set; }
            public int QuantPorKit { get; set; }
            public int IdGrade { get; set; }
            public string descricaoprod { get; set; }
            public double preco { get; set; }
            public string tamanhoprod { get; set; }
            public string codbarras { get; set; }
        }

        /// <summary>
        /// One element of the top-level JSON array: a declared item count plus the items
        /// themselves.
        /// </summary>
        public class ItensPorKitPersonalNovo
        {
            public int TotalItens { get; set; }
            public List<Iten> Itens { get; set; }
        }
    }
}
