// Stand-in for Xamarin.Essentials' Launcher, Browser and TextToSpeech: the address or text is logged, nothing opens or speaks.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Registro.Anota("Launcher.OpenAsync", uri);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Registro.Anota("Browser.OpenAsync", uri.ToString());
            return Task.CompletedTask;
        }
    }

    public static class TextToSpeech
    {
        /// <summary>
        /// Finishes at once, where the Xamarin.Essentials task ends only when the speech does.
        /// </summary>
        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            Registro.Anota("TextToSpeech.SpeakAsync", text);
            return Task.CompletedTask;
        }
    }
}
