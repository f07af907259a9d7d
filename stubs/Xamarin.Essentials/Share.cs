// Stand-in for Xamarin.Essentials' Share: the shared text or file lands in $HOME/outbox/ and the call is logged.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        private static string Saida => Directory.CreateDirectory(Path.Combine(Registro.Pasta, "outbox")).FullName;

        public static Task RequestAsync(ShareTextRequest request)
        {
            lock (typeof(Share))
            {
                var destino = Path.Combine(Saida, "share-" + (Directory.GetFiles(Saida, "share-*.txt").Length + 1).ToString("0000") + ".txt");
                File.WriteAllText(destino, request.Text ?? "");
                Registro.Anota("Share.RequestAsync", request.Title + "\t" + destino);
            }
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            // Each file is copied under its own name, so a later share of a file with the same
            // name replaces the earlier copy.
            var destino = Path.Combine(Saida, Path.GetFileName(request.File.FullPath));
            File.Copy(request.File.FullPath, destino, true);
            Registro.Anota("Share.RequestAsync", request.Title + "\t" + destino);
            return Task.CompletedTask;
        }
    }
}
