/*
 * Lets the user record items of one order by scanning barcodes with the camera or an external
 * reader, and then apply them to that order's item quantities. Each match is first written as a
 * staging row in the local SQLite table itenslancadosleitorcodbarras. A barcode is looked up by
 * joining itenspedido to gradeproduto, and each match is then narrowed to its produto and
 * gradeproduto rows. The list on screen is refreshed by replacing BindingContext with a new view
 * model for the order. The scan handlers share the ultimoprodutolido field, whose "VAZIO" value
 * tells the caller that nothing matched. AtualizarDadosFechamento moves one unit from quantvendida
 * to quantdevolvida for each staged row, and both exit buttons then push FechamentoPedido.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LancaItensLeitorCodBarras : ContentPage
    {
        /// <summary>
        /// Order id kept as a string: it is bound into queries as is and passed to Convert.ToInt32
        /// for every staging row, so an insert needs it to be numeric.
        /// </summary>
        private string codpedidoselecionado;
        /// <summary>
        /// Id of the staging row tapped in the list; the empty string means no selection, which
        /// ExcluirItemSelecionado checks before deleting.
        /// </summary>
        private string iditemlancadoselecionado;
        private string nomecliente;
        /// <summary>
        /// Written by both lookup methods and read by their callers right after: "VAZIO" means no
        /// row matched, "RECUSASO" means the camera confirmation was refused, and anything else is
        /// the last product description and size staged.
        /// </summary>
        private string ultimoprodutolido;

        Conexao con = new Conexao ();
        /// <summary>
        /// Holds the iditemfirebird of the current join row as text, which is converted back to int
        /// when the staging row is built.
        /// </summary>
        private string IdItemPedidoNoFirebird;
        public LancaItensLeitorCodBarras(string idpedidoselecionado, string nomedoclientenopedido)
        {
            InitializeComponent();
            codpedidoselecionado = idpedidoselecionado;
            nomecliente = nomedoclientenopedido;
            iditemlancadoselecionado = "";

            // The constructor empties the whole staging table, for every order, so scans staged
            // earlier do not carry over when the page opens again.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenslancadosleitorcodbarras>();
            con.consqlite.Query<Conexao.itenslancadosleitorcodbarras>("delete from itenslancadosleitorcodbarras", new object[] { });

            // Each change on this page is shown by building a new view model from the order id
            // rather than updating the list in place.
            BindingContext = new ViewModel.ItensLancadosLeitorCodBarrasViewModel(codpedidoselecionado);

            // The manual code entry stays hidden until UtilizarLeitorExterno reveals it.
            LabelCodigo.IsVisible = false;
            EditCodigo.IsVisible = false;

        }

        public void SelecionaItem(Object sender, ItemTappedEventArgs e)
        {
            var itemselecionado = e.Item as Models.ItensLancadosLeitorCodBarras;

            // Only stores the staging row's Id; the row is deleted later by
            // ExcluirItemSelecionado.
            iditemlancadoselecionado = itemselecionado.Id;

        }

        private void UtilizarLeitorExterno(Object sender, EventArgs args)
        {
            LabelCodigo.IsVisible = true;
            EditCodigo.IsVisible = true;
            // Focus sends the reader's keystrokes into the entry, and its Completed event then
            // runs Entry_Completed.
            EditCodigo.Focus();
        }


        /// <summary>
        /// Applies staged scans to the local order items, then moves on to order closing. The
        /// applied staging rows of this order are removed, so pressing it again applies nothing twice.
        /// </summary>
        private async void AtualizarDadosFechamento(Object sender, EventArgs args)
        {

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenslancadosleitorcodbarras>();

            // Staged entries are read here and deleted once all of them have been applied.
            foreach (var p in con.consqlite.Query<Conexao.itenslancadosleitorcodbarras>("select * from itenslancadosleitorcodbarras where idpedido = ?", codpedidoselecionado).ToList())
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.itenspedido>();

                Double quantvendida = 0;
                Double quantdevolvida = 0;

                // Matches on iditemfirebird alone, and quantities are re-read for every staged
                // row: with quantvendida 5 and quantdevolvida 0, two staged rows for the same item
                // give 4 and 1, then 3 and 2.
                foreach (var itens in con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where iditemfirebird = " + p.iditemnopedido.ToString()).ToList())
                {
                    quantvendida = Convert.ToDouble(itens.quantvendida);
                    quantdevolvida = Convert.ToDouble(itens.quantdevolvida);

                        quantvendida = quantvendida -1;
                        quantdevolvida = quantdevolvida + 1;

                    con.AbrirConSqLite();
                    // The row is fetched again by primary key, and only the two quantity fields
                    // are changed on it before Update.
                    var RegistroASerAtualizado = con.consqlite.Get<Conexao.itenspedido>(itens.Id);
                    RegistroASerAtualizado.quantvendida = quantvendida;
                    RegistroASerAtualizado.quantdevolvida = quantdevolvida;
                    con.consqlite.Update(RegistroASerAtualizado);
                }
            }

            con.AbrirConSqLite();
            con.consqlite.Query<Conexao.itenslancadosleitorcodbarras>("delete from itenslancadosleitorcodbarras where idpedido = ?", codpedidoselecionado);
            BindingContext = new ViewModel.ItensLancadosLeitorCodBarrasViewModel(codpedidoselecionado);

            // PushAsync adds the closing page on top of this one, so back navigation returns here.
            await Navigation.PushAsync(new FechamentoPedido(codpedidoselecionado, nomecliente));
        }

        /// <summary>
        /// Leaves without applying anything: the staged rows stay in the table until the
        /// constructor clears it on the next visit.
        /// </summary>
        private async void VoltarSemAtualizar(Object sender, EventArgs args)
        {
            await Navigation.PushAsync(new FechamentoPedido(codpedidoselecionado, nomecliente));
        }



        private async void ExcluirItemSelecionado(Object sender, EventArgs args)
        {

            if (iditemlancadoselecionado == "")
            {
             await DisplayAlert("Atenção", "Favor Selecionar Um Item", "OK");
            }
            else
            {
                var Result = await DisplayAlert("Atenção", "Confirma a exclusão do registro", "Sim", "Não");

                // A bool's ToString yields "True", so this test is the Sim answer.
                if (Result.ToString() == "True")
                {
                    // Deletes by primary key using the stored Id string, and the list is then
                    // rebuilt without that row.
                    con.consqlite.Delete<Conexao.itenslancadosleitorcodbarras>(iditemlancadoselecionado);
                    BindingContext = new ViewModel.ItensLancadosLeitorCodBarrasViewModel(codpedidoselecionado);
                }

                else
                {
                    // Declining clears the selection, so a new tap is needed before the next
                    // delete.
                    iditemlancadoselecionado = "";
                }
            }
        }



        /// <summary>
        /// Camera variant of the lookup: the scanned text is matched as is, with no six-character
        /// cut, and each matching grade row needs a Sim answer before it is staged.
        /// </summary>
        private async Task cadastraitemleitorcodbarrasporcamera(string codigobarras)
        {
            // Stays "VAZIO" unless at least one grade row is reached inside the nested loops.
            ultimoprodutolido = "VAZIO";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            // The join keeps only items of this order whose grade carries the scanned barcode; one
            // barcode can match several items, and each one is handled in turn.
            foreach (var i in con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido as n inner join gradeproduto as g on n.idgrade = g.idgradefirebird where g.codbarras = ? and n.idpedido = ?", codigobarras, codpedidoselecionado).ToList())
            {
                IdItemPedidoNoFirebird = i.iditemfirebird.ToString();

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();

                foreach (var p in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + i.idproduto.ToString()).ToList())
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();

                    // The grade id is compared as a quoted string literal here, while the product
                    // id above is concatenated unquoted.
                    foreach (var g in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = '" + i.idgrade.ToString() + "'").ToList())
                    {

                        //Antes Perguntar Se Deseja Realmente Ir Para o Proximo Item

                        var Result = await DisplayAlert("Confirmar Lanaçamento Do Item?", p.descricao + " " + g.tamanhoprod, "Sim", "Não");

                        // Each confirmation is awaited inside the loop, so with several matches
                        // the user answers one dialog per grade row, in query order.
                        if (Result.ToString() == "True")
                        {


                            con.AbrirConSqLite();
                            con.consqlite.CreateTable<Conexao.itenslancadosleitorcodbarras>();

                            Conexao.itenslancadosleitorcodbarras it = new Conexao.itenslancadosleitorcodbarras();
                            it.idpedido = Convert.ToInt32(codpedidoselecionado);
                            it.iditemnopedido = Convert.ToInt32(IdItemPedidoNoFirebird);
                            it.descricao = g.codbarras + " " + p.descricao + " " + g.tamanhoprod;

                            con.consqlite.Insert(it);


                            ultimoprodutolido = p.descricao + " " + g.tamanhoprod;
                        }
                        else
                        {
                            // A refusal after an accepted row overwrites the description, so the
                            // final value only reflects the last dialog.
                            ultimoprodutolido = "RECUSASO";
                        }
                    }
                }
            }
        }

        private void cadastraitemleitorcodbarrasporleitor(string codigobarras)
        {

            // External reader codes of six or more characters are cut to their first six digits
            // and leading zeros dropped, e.g. "0012345678" becomes "001234" then "1234", before
            // matching gradeproduto.codbarras. Shorter codes are matched as typed. A non-numeric
            // prefix is matched as the cut six characters.
            if (codigobarras.Length >=6)
            {
                codigobarras = codigobarras.Substring(0, 6);
                int codigonumerico;
                if (int.TryParse(codigobarras, out codigonumerico))
                    codigobarras = codigonumerico.ToString();
            }


            // The reader path reuses the camera lookup but inserts every match at once without
            // asking, which lets a reader scan several codes quickly.
            ultimoprodutolido = "VAZIO";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            foreach (var i in con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido as n inner join gradeproduto as g on n.idgrade = g.idgradefirebird where g.codbarras = ? and n.idpedido = ?", codigobarras, codpedidoselecionado).ToList())
            {

                IdItemPedidoNoFirebird = i.iditemfirebird.ToString();

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.produto>();

                foreach (var p in con.consqlite.Query<Conexao.produto>("select * from produto where idprodutofirebird = " + i.idproduto.ToString()).ToList())
                {

                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.gradeproduto>();


                    foreach (var g in con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idgradefirebird = '" + i.idgrade.ToString() + "'").ToList())
                    {

                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<Conexao.itenslancadosleitorcodbarras>();

                        Conexao.itenslancadosleitorcodbarras it = new Conexao.itenslancadosleitorcodbarras();
                        it.idpedido = Convert.ToInt32(codpedidoselecionado);
                        it.iditemnopedido = Convert.ToInt32(IdItemPedidoNoFirebird);
                        it.descricao = g.codbarras + " " + p.descricao + " " + g.tamanhoprod;

                        // Each inserted row counts as one unit when AtualizarDadosFechamento
                        // applies it.
                        con.consqlite.Insert(it);

                        ultimoprodutolido =  p.descricao + " " + g.tamanhoprod;


                    }
                }
            }
        }

        private async void Entry_Completed(object sender, EventArgs e)
        {
            var text = ((Entry)sender).Text;

            cadastraitemleitorcodbarrasporleitor(text);

            // Only a miss is reported; a successful read gives no message and only refreshes the
            // list.
            if (ultimoprodutolido == "VAZIO")
            {
                await DisplayAlert("Atenção", "Item Não Encontrado!", "OK");
            }

            BindingContext = new ViewModel.ItensLancadosLeitorCodBarrasViewModel(codpedidoselecionado);
            // Clearing and refocusing readies the entry for the next scan from the reader.
            EditCodigo.Text = "";
            EditCodigo.Focus();

        }



        private async void UtilizarCamera(Object sender, EventArgs e)
        {
            await OpenScan();
        }

        async Task OpenScan()
        {

            // DependencyService resolves the platform's implementation of the scanning service; a
            // null or empty result skips the block and ends the scanning loop.
            var result = await DependencyService.Get<Service.IQrCodeScanningService>().ScanAsync();

            if (!string.IsNullOrEmpty(result))
            {
                var resultscanner = result;

                await cadastraitemleitorcodbarrasporcamera(resultscanner);

                BindingContext = new ViewModel.ItensLancadosLeitorCodBarrasViewModel(codpedidoselecionado);

                if (ultimoprodutolido == "VAZIO")
                {
                    await DisplayAlert("Atenção", "Item Não Encontrado!", "OK");
                }


                // Reopens the scanner after each handled code, so scanning continues until the
                // service returns null or empty text; each step awaits the previous one.
                await OpenScan();

            }
        }
    }
}
