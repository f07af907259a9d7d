// Stand-in for Plugin.SimpleAudioPlayer: plays no sound; each Play is counted and logged to $HOME/Plugin.SimpleAudioPlayer.log.
using System;
using System.IO;
using System.Threading;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);
        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        private static int tocadas;

        // Plays made by every player of this process.
        public static int PlayCount => tocadas;

        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new SimpleAudioPlayerStandIn();

        private class SimpleAudioPlayerStandIn : ISimpleAudioPlayer
        {
            private long bytes = -1;

            /// <summary>
            /// Accepts any non-null stream and keeps only its byte count, where the plugin loads
            /// the audio itself for playing.
            /// </summary>
            public bool Load(Stream audioStream)
            {
                if (audioStream == null)
                    return false;
                var copia = new MemoryStream();
                audioStream.CopyTo(copia);
                bytes = copia.Length;
                return true;
            }

            public void Play()
            {
                Interlocked.Increment(ref tocadas);
                var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Plugin.SimpleAudioPlayer.log");
                lock (typeof(CrossSimpleAudioPlayer))
                    File.AppendAllText(log, "Play\t" + (bytes < 0 ? "no sound loaded" : bytes + " bytes") + Environment.NewLine);
            }
        }
    }
}
