// Stand-in for Shiny.BluetoothLE's IPeripheral and IGattCharacteristic: a Bluetooth printer whose written bytes go to $HOME/impressora-<name>.prn.
// Its IBleManager (from ShinyHost.Resolve) scans and finds that printer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Shiny.BluetoothLE
{
    public interface IPeripheral
    {
        string Name { get; }
        string Uuid { get; }
        bool IsConnected();
        void Connect();
        IObservable<IGattCharacteristic> WhenAnyCharacteristicDiscovered();
    }

    public interface IGattCharacteristic
    {
        bool CanWrite();
        bool CanRead();
        bool CanNotify();
        IObservable<byte[]> Write(byte[] value, bool withResponse = true);
    }

    // The printers this stand-in device can see.
    public static class StandInPrinters
    {
        public static IReadOnlyList<IPeripheral> All { get; } = new IPeripheral[] { new PrinterPeripheral("IMPRESSORA-BT") };
    }

    public interface IBleManager
    {
        // An extension over Scan(ScanConfig config = null) in Shiny: each peripheral in reach once.
        IObservable<IPeripheral> ScanForUniquePeripherals();
    }

    internal class BleManager : IBleManager
    {
        /// <summary>
        /// Reports every printer in StandInPrinters at once, inside Subscribe, and then nothing
        /// more, where a Shiny scan reports devices as they are heard until it is disposed.
        /// </summary>
        public IObservable<IPeripheral> ScanForUniquePeripherals() =>
            new Observavel<IPeripheral>((o, ativa) => { foreach (var p in StandInPrinters.All) if (ativa()) o.OnNext(p); });
    }

    internal class PrinterPeripheral : IPeripheral
    {
        private bool conectado;
        private readonly IGattCharacteristic canal;

        public PrinterPeripheral(string name)
        {
            Name = name;
            // The Uuid is an MD5 hash of the name, so it is the same on every scan and every run,
            // where Shiny takes it from the device.
            Uuid = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name))).ToString();
            canal = new PrintCharacteristic(this);
        }

        public string Name { get; }
        public string Uuid { get; }
        public string Arquivo => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "impressora-" + Name + ".prn");

        public bool IsConnected() => conectado;

        public void Connect() => conectado = true;

        // Discovery answers after Subscribe has returned, as a device does.
        public IObservable<IGattCharacteristic> WhenAnyCharacteristicDiscovered() =>
            new Observavel<IGattCharacteristic>((o, ativa) =>
            {
                var contexto = SynchronizationContext.Current;
                Action emite = () => { if (ativa()) o.OnNext(canal); };
                if (contexto != null)
                    contexto.Post(_ => emite(), null);
                else
                    Task.Delay(50).ContinueWith(_ => emite());
            });
    }

    // The printer's print channel: write only.
    internal class PrintCharacteristic : IGattCharacteristic
    {
        private readonly PrinterPeripheral impressora;

        public PrintCharacteristic(PrinterPeripheral impressora) => this.impressora = impressora;

        public bool CanWrite() => true;
        public bool CanRead() => false;
        public bool CanNotify() => false;

        public IObservable<byte[]> Write(byte[] value, bool withResponse = true) =>
            new Observavel<byte[]>((o, ativa) =>
            {
                try
                {
                    if (!impressora.IsConnected())
                        throw new InvalidOperationException("Peripheral is not connected");
                    lock (impressora)
                        using (var arquivo = new FileStream(impressora.Arquivo, FileMode.Append))
                            arquivo.Write(value, 0, value.Length);
                }
                catch (Exception ex)
                {
                    o.OnError(ex);
                    return;
                }
                o.OnNext(value);
                o.OnCompleted();
            });
    }

    internal class Observavel<T> : IObservable<T>
    {
        private readonly Action<IObserver<T>, Func<bool>> aoAssinar;

        public Observavel(Action<IObserver<T>, Func<bool>> aoAssinar) => this.aoAssinar = aoAssinar;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var assinatura = new Assinatura();
            aoAssinar(observer, () => !assinatura.Encerrada);
            return assinatura;
        }

        private class Assinatura : IDisposable
        {
            public volatile bool Encerrada;
            public void Dispose() => Encerrada = true;
        }
    }
}

namespace Shiny
{
    // Shiny's service host: the app resolves its IBleManager here.
    public static class ShinyHost
    {
        /// <summary>
        /// Each call builds a new BleManager and casts it to T, so any T it does not implement
        /// throws InvalidCastException, where Shiny returns the service registered for T.
        /// </summary>
        public static T Resolve<T>() => (T)(object)new BluetoothLE.BleManager();
    }
}

namespace Shiny.BluetoothLE.Connection
{
    // The app only imports this namespace.
    internal static class ShinyConnectionNamespace { }
}
