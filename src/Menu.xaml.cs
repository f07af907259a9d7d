/*
 * Menu page of the van sales app: its buttons open other pages, change flags in the local SQLite
 * configuration table and run repair routines over products, grades and order items. Most
 * navigation handlers remove this page from the navigation stack before pushing the next one, so
 * going back skips the menu. The data handlers all go through the shared Conexao instance `con`,
 * calling AbrirConSqLite and CreateTable before each query so the table exists even on a fresh
 * database. A restricted login only changes which buttons are visible, and an error sound is
 * loaded once in the constructor for the sound test button.
 */
using Plugin.SimpleAudioPlayer;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SysaVan.Conexao;
using static SysaVan.MainPage;
using FluentFTP;


namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPage
    {
        Conexao con = new Conexao();
        /// <summary>
        /// Holds the price found by the latest lookup in acertaerroprecos; it is written only in
        /// the same step that sets resul to "SIM", so a value left from an earlier item is never
        /// applied.
        /// </summary>
        double valorunitprodcarga = 0;
        private ISimpleAudioPlayer player;

        /// <summary>
        /// Full path of a .db3 file in the MyDocuments special folder, built once when the page is
        /// created.
        /// </summary>
        string dbPathteste = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "siswebsac01.db3");
        public Menu()
        {
            InitializeComponent();

            // Loads the embedded error sound into one player when the page is built, so
            // clickbotaosomerro only has to call Play.
            var audioStream = GetStreamFromFile("ErroSom.mp3");
            player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            player.Load(audioStream);

        }
        /// <summary>
        /// Reads an embedded resource whose name is "SysaVan.Sons." plus the file name;
        /// GetManifestResourceStream gives null when no resource has that exact name.
        /// </summary>
        private Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream("SysaVan.Sons." + filename);
            

            return stream;
        }






        /// <summary>
        /// Builds the numeric code required by clickbotaoDesfazerFinalizacao from the day, month
        /// and year, each weighted by its own factor. Within a month the code goes up by 13 for
        /// each day, and moving from day 31 to day 1 of the next month changes it by 37 - 390 =
        /// -353.
        /// </summary>
        public static int GerarCodigoPonderado(DateTime data)
        {
            int dia = data.Day;
            int mes = data.Month;
            int ano = data.Year;

            return (dia * 13) + (mes * 37) + (ano * 101);
        }

        async private void clickbotaoDesfazerFinalizacao(object sender, System.EventArgs args)
        {
            string resultado = await DisplayPromptAsync("Desfazer Finalização", "Favor Informar o Código", "OK", "Cancel", keyboard: Keyboard.Numeric);
            // The expected code comes from the device's current date, so a code is valid only on
            // the day it was built for.
            int codigoAtual = GerarCodigoPonderado(DateTime.Now);
            // TryParse fails on Cancel, where the prompt gives null, and on empty or non-numeric
            // text, and both cases fall through to the "wrong code" alert.
            if (int.TryParse(resultado, out int codigoInformado) && codigoInformado == codigoAtual)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<config_sistema>();
                var listaret = con.consqlite.Query<config_sistema>("select * from config_sistema").ToList();
                // Every config_sistema row gets its finish flag reset to "NAO", with one success
                // alert per row.
                foreach (var st in listaret)
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<config_sistema>();
                    var up = con.consqlite.Get<config_sistema>(st.Id);
                    up.ViagemFinalizada = "NAO";
                    con.consqlite.Update(up);
                    await DisplayAlert("Sucesso!", "Finalização Desfeita.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Atenção", "Código Errado", "Ok");
            }

        }

        async private void clickbotaoimpressora(object sender, System.EventArgs args)
        {
            // Clears the persisted Application.Properties dictionary before the printer settings
            // page is opened.
            Xamarin.Forms.Application.Current.Properties.Clear();
            // Removing the menu first means Back on the next page skips it.
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new ConfigImpressoraNova());

        }

        async private void clickbotaopedidosfixos(object sender, System.EventArgs args)
        {
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new ConsFixoPedidos());

        }
        async private void clickbotaopepinosfixos(object sender, System.EventArgs args)
        {
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new ConsFixoPepinos());

        }
        /// <summary>
        /// Opens the update page in an external browser and then kills the current process. Any
        /// exception from the browser launch is swallowed, and in that case the app keeps running.
        /// </summary>
        public async Task OpenBrowser()
        {
            var uri = new Uri("https://updates.example/testesistema/downloadsistemamobile.html");
            
            try
            {
                await Browser.OpenAsync(uri, BrowserLaunchMode.External);

                // Fecha a aplicação
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }

            catch (Exception)
            {
                // An unexpected error occured. No browser may be installed on the device.
            }
        }
        async private void clickbotaoatualizarapp(object sender, System.EventArgs args)
        {
            var atu = await DisplayAlert("Atenção", "Deseja IMPORTAR Atualização", "Sim", "Não");
            // A bool's ToString gives "True" or "False", so this is the same as testing atu
            // directly.
            if (atu.ToString() == "True")
            {
                await Launcher.OpenAsync("https://updates.example/testesistema/downloadsistemamobile.html");
            }
        }
        async private void clickbotaoconfig(object sender, System.EventArgs args)
        {
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new CadConfig());

        }
        /// <summary>
        /// Speaks a fixed phrase with the platform's default text-to-speech settings.
        /// </summary>
        public async Task SpeakNowDefaultSettings()
        {
            //defaut settings
            await TextToSpeech.SpeakAsync("Olá Brasil");
        }

        /// <summary>
        /// The menu stays on the stack here, unlike most handlers, so Back returns to it.
        /// </summary>
        async private void clickbotaonovainstalacao(object sender, System.EventArgs args)
        {


            await this.Navigation.PushAsync(new PreparaParaTesteCliente());

        }

        async private void clickbotaosair(object sender, System.EventArgs args)
        {


            await this.Navigation.PopAsync();

        }
        /// <summary>
        /// Lets the trip be finished only when no order is left that was imported as CONFIRMADO and
        /// still has status CONFIRMADO. If such orders exist, the user is told to close or transfer
        /// them first.
        /// </summary>
        async private void clickbotaofimviagem(object sender, System.EventArgs args)
        {

            var linha = await DisplayAlert("Atenção!", "Confirma Finalizar Viagem?", "Sim", "Não");

            if (linha.ToString() == "True")
            {


                int qtd = 0;

                con.AbrirConSqLite();
                con.consqlite.CreateTable<pedido>();
                // LIKE without wildcards matches the whole value; in SQLite this is
                // case-insensitive for ASCII letters.
                var listax = con.consqlite.Query<pedido>("select * from pedido where origem_ao_importar like 'CONFIRMADO'  and status like 'CONFIRMADO'").ToList();
                // The loop only counts rows, so qtd ends equal to listax.Count.
                foreach (var c in listax)
                {
                    qtd++;
                }



                if (qtd == 0)
                {
                    // The "SIM" argument starts the backup page in its trip-finishing mode, while
                    // clickbotaobkp passes "NAO".
                    await this.Navigation.PushAsync(new BkpBancoDeDados("SIM", "0"));
                }
                else
                {
                    await DisplayAlert("Atenção! Ação Negada", "Existe pedidos na cobrança não finalizados, por favor realize o fechamento ou a transferência deles", "OK");
                }




            }

        }

        /// <summary>
        /// Repairs the unit prices of items in orders typed on the device. For each item it first
        /// looks in itens_carga for the same product, grade and load as the order. If that finds
        /// nothing, it falls back to the product's own price. When either lookup matches, the
        /// item's valorunit is overwritten; otherwise it is left as it was.
        /// </summary>
        private async void acertaerroprecos()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<pedido>();
            var listax = con.consqlite.Query<pedido>("select * from pedido where origem_ao_importar like 'DIGITADO'").ToList();
            foreach (var c in listax)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<itenspedido>();
                // Items are linked to their order through the order's idpedidofirebird, not its
                // local Id.
                var listaritens = con.consqlite.Query<itenspedido>("select * from itenspedido where idpedido = ?", c.idpedidofirebird).ToList();
                foreach (var c2 in listaritens)
                {
                    string resul = "NAO";
                    
                    using (SQLite.SQLiteConnection conn2 = new SQLite.SQLiteConnection(con.bancosqlite))
                    {
                        conn2.CreateTable<itens_carga>();
                        // When several load rows match, the loop leaves the value of the last one
                        // returned.
                        var itcar = conn2.Query<itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? and id_carga_firebird = ?", c2.idproduto, c2.idgrade, c.idcarga);

                        foreach (var c3 in itcar)
                        {
                            resul = "SIM";
                            valorunitprodcarga = c3.valor_unit;
                        }
                    }
                    // The product table is consulted only when no load row matched.
                    if (resul == "NAO")
                    {
                        using (SQLite.SQLiteConnection conn2 = new SQLite.SQLiteConnection(con.bancosqlite))
                        {
                            conn2.CreateTable<produto>();
                            var itcar = conn2.Query<produto>("select * from produto where idprodutofirebird = ?", c2.idproduto);

                            foreach (var c3 in itcar)
                            {
                                resul = "SIM";
                                valorunitprodcarga = c3.preco;
                            }
                        }
                    }
                    if (resul =="SIM")
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<itenspedido>();
                        // The row is read again by primary key so the update writes the current
                        // stored row with only valorunit changed.
                        var up = con.consqlite.Get<itenspedido>(c2.Id);
                        up.valorunit = valorunitprodcarga;
                        con.consqlite.Update(up);
                    }


                 }


            }
            await DisplayAlert("Status", "FIM MANUTENCAO PRECO", "OK");

        }

        private void clickbotaoerropreco(object sender, System.EventArgs args)
        {
            // acertaerroprecos is async void, so the click returns at its first await and the "FIM
            // MANUTENCAO PRECO" alert appears when the work is done.
            acertaerroprecos();
        }


        async private void clickbotaohabilitablocovaloresresumo(object sender, System.EventArgs args)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<config_sistema>();
            foreach (var up in con.consqlite.Query<config_sistema>("select * from config_sistema").ToList())
            {
                // Flips the flag: any value other than "SIM", including null, becomes "SIM", and
                // "SIM" becomes "NAO".
                up.ResumoBlocoValoresVisivel = up.ResumoBlocoValoresVisivel == "SIM" ? "NAO" : "SIM";
                con.consqlite.Update(up);
                // The alert is inside the loop, so it is shown once for each configuration row.
                await DisplayAlert("Atenção", "Bloco Valores Resumo " + (up.ResumoBlocoValoresVisivel == "SIM" ? "Ativado!" : "Desativado!"), "OK");
            }
        }

        /// <summary>
        /// Only shows the restricted login panel; checking the password happens in
        /// clickbotaoacessologinrestrito.
        /// </summary>
        private void clickbotaoacessorestrito(object sender, System.EventArgs args)
        {
            Stackloginrestrito.IsVisible = true;
        }

        async private void clickbotaoacessologinrestrito(object sender, System.EventArgs args)
        {

            // The two password checks are separate ifs. The first reveals every restricted button
            // including the configuration frame, and the second reveals the same set without
            // btframeconfiguracao. A password that matches neither shows nothing and gives no
            // message.
            if (EditSenharestrito.Text == "<RESTRICTED_PASSWORD_FULL>")
            {
                bthabilitablocovaloresresumo.IsVisible = true;
                btbkpbanco.IsVisible = true;
                btimportarbanco.IsVisible = true;

                btframeconfiguracao.IsVisible = true;
                bterroduplicado.IsVisible = true;
                bterropreco.IsVisible = true;
                btAlteraprecoVenda.IsVisible = true;

                btdesabilitasinc.IsVisible = true;
                await DisplayAlert("Status", "Acesso Liberado!", "OK");
                

            }

            if (EditSenharestrito.Text == "<RESTRICTED_PASSWORD>")
            {
                bthabilitablocovaloresresumo.IsVisible = true;
                btbkpbanco.IsVisible = true;
                btimportarbanco.IsVisible = true;
               
                bterroduplicado.IsVisible = true;
                bterropreco.IsVisible = true;
                btAlteraprecoVenda.IsVisible = true;

                btdesabilitasinc.IsVisible = true;
                await DisplayAlert("Status", "Acesso Liberado!", "OK");
                

            }

        }



        async private void clickbotaonovokit(object sender, System.EventArgs args)
        {

            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new CadKitPersonalizado("NOVO", "0"));
        }

        async private void clickbotaoconsultakit(object sender, System.EventArgs args)
        {

            // A new MainPage is put under the menu before the menu is removed, so Back from the
            // kits page lands on MainPage.
            this.Navigation.InsertPageBefore(new MainPage(), this);
            this.Navigation.RemovePage(this);

            await this.Navigation.PushAsync(new ConsultaKitsPersonalizados("CONSKITS", "0"));
        }

        async private void clickbotaobkp(object sender, System.EventArgs args)
        {

            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new BkpBancoDeDados("NAO", "0"));
        }

        async private void clickbotaobkpsegextra(object sender, System.EventArgs args)
        {
            // Whatever the prompt returns, including null on Cancel, is passed as the backup id to
            // the backup page, which opens in "BKPSEG" mode.
            string resultado = await DisplayPromptAsync("Bkp Segurança Extra", "Favor Informar o IdBkp", "OK", "Cancel",keyboard: Keyboard.Numeric);


            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new BkpBancoDeDados("BKPSEG", resultado));

        }

    

        async private void clickbotaoteste(object sender, System.EventArgs args)
        {
            
            // Passes the raw text of the editpedido and edittipo fields to the cloud update page.
            await this.Navigation.PushAsync(new AtualizaNuvem(editpedido.Text, edittipo.Text));
        }

        private void clickbotaosomerro(object sender, System.EventArgs args)
        {
            
            player.Play();
        }

        async private void clickbotaoimportarcarga(object sender, System.EventArgs args)
        {
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new ConsPracas());

        }

        async private void clickbotaoimportarcarganuvem(object sender, System.EventArgs args)
        {
            this.Navigation.RemovePage(this);
            // The same ImportarNuvem page is opened in "CARGA" mode here and in "ATU" mode by
            // clickbotaoimportarDadosCargaAtivaNuvem.
            await this.Navigation.PushAsync(new ImportarNuvem("CARGA"));

        }
        async private void clickbotaoimportarNovoKit(object sender, System.EventArgs args)
        {
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new ConsKitPersonalNovoNuvem());

        }

        async private void clickbotaoimportarDadosCargaAtivaNuvem(object sender, System.EventArgs args)
        {
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new ImportarNuvem("ATU"));

        }


        async private void clickbotaodesabilitasinc(object sender, System.EventArgs args)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<config_sistema>();
            var listaret = con.consqlite.Query<config_sistema>("select * from config_sistema").ToList();
            foreach (var st in listaret)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<config_sistema>();
                var up = con.consqlite.Get<config_sistema>(st.Id);
                // Sets the next daily-sync date 180 days from today in every configuration row;
                // the alert reports this as turning off the daily sync check.
                up.Data_Sinc_NovoDia = DateTime.Today.AddDays(180);
                
                con.consqlite.Update(up);
            }
            await DisplayAlert("Atenção", "Verificação Sinc Diário Desativado", "OK");


        }

        async private void clickbotaoverificarnuvem(object sender, System.EventArgs args)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<config_sistema>();
            var listaret = con.consqlite.Query<config_sistema>("select * from config_sistema").ToList();
            foreach (var st in listaret)
            {
                con.AbrirConSqLite();
                con.consqlite.CreateTable<config_sistema>();
                var up = con.consqlite.Get<config_sistema>(st.Id);
                // Stores the current time as the last cloud check in every configuration row
                // before the check page is opened.
                up.DataUltimaVerificacaoNuvem = System.DateTime.Now;

                con.consqlite.Update(up);
            }
          
            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new VerificaSincronizacaoNuvem());



        }

        async private void clickbotaobaixaatualizacao(object sender, System.EventArgs args)
        {
            var atu = await DisplayAlert("Atenção", "Deseja IMPORTAR Atualização", "Sim", "Não");
            if (atu.ToString() == "True")
            {
                await Launcher.OpenAsync("https://updates.example/testesistema/downloadsistemamobile.html");
            }

        }

        /// <summary>
        /// Downloads the update APK over FTP into the device's download folder, found through the
        /// IAndroidPath dependency service, and then hands it to the IInstaladorApk service to
        /// install. FTP calls run synchronously on the calling thread, and a failed connect or
        /// download throws out of this async void method.
        /// </summary>
        async private void ImportaAtualizacao()
        {
            var toDownload = "/bkpsacmobile/atualizacao.apk";

            string sourceFolder = DependencyService.Get<IAndroidPath>().GetDownloadPath()+ @"/atualizacao.apk";

            var ftp = new FtpClient();
            ftp.Host = "203.0.113.10";
            ftp.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");
            ftp.Connect();
            // FluentFTP's DownloadFile takes the local path first and the remote path second.
            ftp.DownloadFile(sourceFolder, toDownload);
            ftp.Disconnect();

            // The install is attempted only if the file is present in the download folder after
            // the transfer.
            if (File.Exists(sourceFolder))
            {
                var destino = sourceFolder;

                byte[] data = File.ReadAllBytes(sourceFolder);

                File.WriteAllBytes(destino, data);
                var caminhoArquivo = DependencyService.Get<IAndroidPath>().GetDownloadPath() + @"/atualizacao.apk";

                // The null-conditional call does nothing when no IInstaladorApk implementation is
                // registered.
                DependencyService.Get<IInstaladorApk>()?.InstalarApk(caminhoArquivo);

            }
            else
            {
                await DisplayAlert("Status", "Atualizacao NAO EXISTE", "OK");
            }




        }

        /// <summary>
        /// Installs whatever APK is already saved in the download folder, without downloading it
        /// first.
        /// </summary>
        async private void clickbotaoinstalaatualizacao(object sender, System.EventArgs args)
        {
            
                var caminhoArquivo = DependencyService.Get<IAndroidPath>().GetDownloadPath() + @"/atualizacao.apk";

            DependencyService.Get<IInstaladorApk>()?.InstalarApk(caminhoArquivo);


        }







        async private void telaclientes(object sender, System.EventArgs args)
        {

            this.Navigation.RemovePage(this);
            await this.Navigation.PushAsync(new ConsultaClientes("0"));

        }
        async private void telaprodutos(object sender, System.EventArgs args)
        {

            // "VAZIO" opens the product list in its plain mode; clickbotaoalteraprecovenda opens
            // the same page with "ALTERAPRECO".
            await this.Navigation.PushAsync(new ConsultaProdutos("0","VAZIO",""));

        }








        /// <summary>
        /// Clears duplicate Firebird ids in the product and grade tables. Rows are read sorted by
        /// the Firebird id, so duplicates come one after another. Every row whose id equals the
        /// previous row's id and whose local Id is different gets its Firebird id set to 0. The
        /// first row of each group keeps its id.
        /// </summary>
        private async void acertadadosduplicados()
        {
            string idanterior = "0";
            string idBancoAnterior = "0";

            con.AbrirConSqLite();
            con.consqlite.CreateTable<produto>();
            var listaprodutos = con.consqlite.Query<produto>("select * from produto order by idprodutofirebird").ToList();
            foreach (var c in listaprodutos)
            {
                // idanterior is taken from c, the row from the sorted query, not from the updated
                // copy. So a run of rows with Ids 4, 9 and 12 all holding Firebird id 7 keeps 7 on
                // Id 4 and sets 9 and 12 to 0.
                if (idanterior == c.idprodutofirebird.ToString())
                {
                    if (idBancoAnterior != c.Id.ToString())
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<produto>();
                        var up = con.consqlite.Get<produto>(c.Id);
                        up.idprodutofirebird = 0;
                        con.consqlite.Update(up);
                    }
                }

                idanterior = c.idprodutofirebird.ToString();
                idBancoAnterior = c.Id.ToString();
            }

            // The trackers are reset so the grade pass does not compare its first row with the
            // last product.
            idanterior = "0";
            idBancoAnterior = "0";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<gradeproduto>();
            var listagradeproduto = con.consqlite.Query<gradeproduto>("select * from gradeproduto order by idgradefirebird").ToList();
            foreach (var c in listagradeproduto)
            {
                if (idanterior == c.idgradefirebird.ToString())
                {
                    if (idBancoAnterior != c.Id.ToString())
                    {
                        con.AbrirConSqLite();
                        con.consqlite.CreateTable<gradeproduto>();
                        var up = con.consqlite.Get<gradeproduto>(c.Id);
                        up.idgradefirebird = 0;
                        con.consqlite.Update(up);
                    }
                }

                idanterior = c.idgradefirebird.ToString();
                idBancoAnterior = c.Id.ToString();
            }

            await DisplayAlert("Status", "FIM MANUTENCAO", "OK");

        }

        private void clickbotaoerroduplicados(object sender, System.EventArgs args)
        {
            acertadadosduplicados();
        }

        async private void clickbotaoexportarcarga(object sender, System.EventArgs args)
        {

            await this.Navigation.PushAsync(new ExportarCarga());

        }

        async private void clickbotaoresumocarga(object sender, System.EventArgs args)
        {
            await this.Navigation.PushAsync(new ResumoCarga());

        }

        async private void clickbotaoalteraprecovenda(object sender, System.EventArgs args)
        {


            await this.Navigation.PushAsync(new ConsultaProdutos("0","ALTERAPRECO",""));



        }

        /// <summary>
        /// Switches the barcode mode of each configuration row between "PROPRIO" and "VAZIO"; any
        /// value other than "PROPRIO", including null, becomes "PROPRIO". One alert is shown per
        /// row.
        /// </summary>
        async private void clickbotaocodbarrasproprio(object sender, System.EventArgs args)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<config_sistema>();
            var listaret = con.consqlite.Query<config_sistema>("select * from config_sistema").ToList();
            foreach (var st in listaret)
            {
                if (st.TipoCodBarrasUsado == "PROPRIO")
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<config_sistema>();
                    var up = con.consqlite.Get<config_sistema>(st.Id);
                    up.TipoCodBarrasUsado = "VAZIO";
                    con.consqlite.Update(up);
                    await DisplayAlert("Atenção", "Cod. Barras Próprio Desativado", "OK");
                }
                else
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<config_sistema>();
                    var up = con.consqlite.Get<config_sistema>(st.Id);
                    up.TipoCodBarrasUsado = "PROPRIO";
                    con.consqlite.Update(up);
                    await DisplayAlert("Atenção", "Cod. Barras Próprio Ativado", "OK");
                }

            }

        }

        /// <summary>
        /// Switches the ask-for-quantity-on-scan flag of each configuration row. "SIM" becomes
        /// "NAO" and any other value becomes "SIM", with one alert per row.
        /// </summary>
        private async void clickbotaoAbreTelaQuantBipe(object sender, System.EventArgs args)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<config_sistema>();
            var listaret = con.consqlite.Query<config_sistema>("select * from config_sistema").ToList();
            foreach (var st in listaret)
            {
                if (st.AbreTelaQuantNoBipe == "SIM")
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<config_sistema>();
                    var up = con.consqlite.Get<config_sistema>(st.Id);
                    up.AbreTelaQuantNoBipe = "NAO";
                    con.consqlite.Update(up);
                    await DisplayAlert("Atenção", "Pergunta Quant. Com Bipe Desativado!", "OK");
                }
                else
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<config_sistema>();
                    var up = con.consqlite.Get<config_sistema>(st.Id);
                    up.AbreTelaQuantNoBipe = "SIM";
                    con.consqlite.Update(up);
                    await DisplayAlert("Atenção", "Pergunta Quant. Com Bipe Ativado!", "OK");
                }

            }

        }



    }

}
