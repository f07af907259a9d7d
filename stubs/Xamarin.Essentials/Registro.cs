// Stand-in for Xamarin.Essentials' device side: the data folder ($HOME) and the log $HOME/Xamarin.Essentials.log.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    internal static class Registro
    {
        public static string Pasta => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        // One line per call: "<Api>\t<value>".
        public static void Anota(string api, string valor)
        {
            lock (typeof(Registro))
                File.AppendAllText(Path.Combine(Pasta, "Xamarin.Essentials.log"), api + "\t" + valor.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
        }
    }
}
