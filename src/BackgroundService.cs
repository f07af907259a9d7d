using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Matcha.BackgroundService;

namespace SysaVan
{
    /// <summary>
    /// Runs every given number of seconds while the app is in the background (App.OnSleep).
    /// When the idle timer is armed, that is the rep left the app from the home screen and not in
    /// the middle of an order, the app is closed like "Sair", so it reopens fresh.
    /// </summary>
    public class BackgroundService : IPeriodicTask
    {
        public BackgroundService(int segundos)
        {
            Interval = TimeSpan.FromSeconds(segundos);
        }

        public TimeSpan Interval { get; set; }

        public Task<bool> StartJob()
        {
            if (Conexao.TempoOciosoAtivo)
            {
                new Conexao().ZeraValorNovosPedidosSemFechar();
                Process.GetCurrentProcess().Kill();
            }
            return Task.FromResult(true);
        }
    }
}
