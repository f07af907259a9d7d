// Stand-in for Matcha.BackgroundService: runs the added periodic tasks while the service is started.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Matcha.BackgroundService
{
    public interface IPeriodicTask
    {
        TimeSpan Interval { get; set; }

        // true keeps the task running, false ends it.
        Task<bool> StartJob();
    }

    public static class BackgroundAggregatorService
    {
        private static readonly List<Func<IPeriodicTask>> agendados = new List<Func<IPeriodicTask>>();
        private static CancellationTokenSource parada;

        public static void Add<T>(Func<T> schedule) where T : IPeriodicTask
        {
            lock (agendados)
                agendados.Add(() => schedule());
        }

        public static void StartBackgroundService()
        {
            lock (agendados)
            {
                if (parada != null)
                    return;
                parada = new CancellationTokenSource();
                foreach (var agendado in agendados)
                    _ = Executa(agendado(), parada.Token);
            }
        }

        public static void StopBackgroundService()
        {
            lock (agendados)
            {
                parada?.Cancel();
                parada = null;
            }
        }

        /// <summary>
        /// Each task runs as an async loop inside this process, where Matcha runs its tasks from a
        /// platform background service.
        /// </summary>
        private static async Task Executa(IPeriodicTask tarefa, CancellationToken token)
        {
            try
            {
                do
                    await Task.Delay(tarefa.Interval, token);
                while (!token.IsCancellationRequested && await tarefa.StartJob());
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
