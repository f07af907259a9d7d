/*
 * Uploads either the local SQLite database or a numbered safety copy to an FTP server, then
 * records the backup in config_sistema. The constructor stores the mode and copy number and
 * schedules realizabkp to run once on the main thread. realizabkp reads the FTP settings and the
 * seller id from config_sistema, picks the file and uploads it. Only after a successful upload
 * does it stamp DataUltimoBkp and, in mode "SIM", ViagemFinalizada. The missing-copy,
 * failed-upload and success paths each end in fechatela, which swaps this page for a new MainPage
 * and turns idle timing back on.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using FluentFTP;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BkpBancoDeDados : ContentPage
    {
        /// <summary>
        /// This page has its own Conexao, so the first AbrirConSqLite call in realizabkp opens the
        /// connection and the second call reuses it.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// This is the same path as Conexao.bancosqlite, the live database that is uploaded in
        /// every mode except BKPSEG.
        /// </summary>
        string dbPathteste = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "siswebsac01.db3");
        string modobkp;
        string IdBkp;

        /// <summary>
        /// modo "SIM" is the backup at the end of the trip, which then marks the trip finished;
        /// "NAO" is a plain backup; "BKPSEG" sends the safety copy number idbkp made on import.
        /// The file goes to the FTP server of config CaminhoFTP/LoginFTP/SenhaFTP, folder /bkpsacmobile.
        /// </summary>
        public BkpBancoDeDados(string modo, string idbkp)
        {
            InitializeComponent();
            modobkp = modo;
            IdBkp = idbkp;
            // One-shot timer, so the waiting message shows before the upload starts.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // realizabkp shows alerts and navigates, so the call is sent to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    realizabkp();
                });
                return false;
            });
        }

        private async void realizabkp()
        {
            string idvendedor = "0";
            string caminhoftp = "";
            string loginftp = "";
            string senhaftp = "";
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            // If there are several config rows, the last row's values win. If there are none, the
            // seller id stays "0" and the FTP fields stay empty.
            foreach (var settings in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
            {
                idvendedor = settings.id_vendedor.ToString();
                caminhoftp = settings.CaminhoFTP;
                loginftp = settings.LoginFTP;
                senhaftp = settings.SenhaFTP;
            }

            string arquivobkp = dbPathteste;
            string nomebkp = "siswebsac01.db3";
            if (modobkp == "BKPSEG")
            {
                // Same name and folder as ImportarNuvem.CopyDatabase.
                nomebkp = IdBkp + "siswebsacbkpseguranca.db3";
                arquivobkp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), nomebkp);
                if (!File.Exists(arquivobkp))
                {
                    await DisplayAlert("Atenção", "Bkp Segurança " + IdBkp + " Não Localizado", "OK");
                    fechatela();
                    return;
                }
            }

            try
            {
                byte[] bytes = File.ReadAllBytes(arquivobkp);
                var ftp = new FtpClient();
                ftp.Host = caminhoftp;
                ftp.Credentials = new NetworkCredential(loginftp, senhaftp);
                ftp.Connect();
                // Example: seller 7 in mode NAO gives /bkpsacmobile/7_siswebsac01.db3, and mode
                // BKPSEG with copy 3 gives /bkpsacmobile/7_3siswebsacbkpseguranca.db3. A remote
                // file with that name is overwritten, and the true argument lets FluentFTP create
                // the folder if it is missing.
                ftp.UploadBytes(bytes, "/bkpsacmobile/" + idvendedor + "_" + nomebkp, FtpRemoteExists.Overwrite, true);
                ftp.Disconnect();
            }
            catch
            {
                await DisplayAlert("Falha!", "Falha Ao Enviar Bkp, Verifique Sua Internet E A Configuração FTP", "OK");
                fechatela();
                return;
            }

            // Reached only after the upload succeeded, so a failed send changes neither
            // DataUltimoBkp nor the trip flag.
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();
            foreach (var settings in con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList())
            {
                var up = con.consqlite.Get<Conexao.config_sistema>(settings.Id);
                up.DataUltimoBkp = DateTime.Now;
                if (modobkp == "SIM")
                {
                    up.ViagemFinalizada = "SIM";
                }
                con.consqlite.Update(up);
            }

            if (modobkp == "SIM")
            {
                await DisplayAlert("Sucesso!", "Bkp Realizado. Viagem Finalizada!", "OK");
            }
            else
            {
                await DisplayAlert("Sucesso!", "Bkp Realizado Com Sucesso!", "OK");
            }
            fechatela();
        }

        async void fechatela()
        {
            gif_aguarde.IsRunning = false;
            // The page is removed before MainPage is pushed, so back navigation from MainPage
            // skips it.
            Navigation.RemovePage(this);
            con.AtivaTempoOcioso();
            await Navigation.PushAsync(new MainPage());
        }
    }
}
