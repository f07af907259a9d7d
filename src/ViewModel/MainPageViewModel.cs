/*
 * Lets the user find and pick a Bluetooth LE printer. One command toggles a scan, and each
 * peripheral the scan reports is added once, by Uuid, to an observable list on the main thread.
 * The peripheral picked from that list is stored with its name in DadosGlobal. IsScanning and
 * SelectedPeripheral raise PropertyChanged so a bound view follows both.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Shiny;
using Shiny.BluetoothLE;
using Xamarin.Forms;

namespace SysaVan.ViewModel
{
    /// <summary>
    /// Bluetooth printer picker of ConfigImpressora: "Scan" lists the printers in reach, "Stop"
    /// ends the scan, and the printer tapped becomes the app's selected printer.
    /// </summary>
    public class MainPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool isscanning;
        IPeripheral selectedperipheral;
        IDisposable scan;

        public ObservableCollection<IPeripheral> Peripherals { get; } = new ObservableCollection<IPeripheral>();
        public ICommand GetDeviceListCommand { get; }

        public MainPageViewModel(string origem)
        {
            GetDeviceListCommand = new Command(() =>
            {
                // Flipping the flag first lets the one command start a scan when idle and stop it
                // when scanning.
                IsScanning = !IsScanning;
                if (IsScanning)
                {
                    // The subscription is kept so the next toggle can dispose it, and list changes
                    // go to the main thread because a bound view reads the collection.
                    scan = ShinyHost.Resolve<IBleManager>().ScanForUniquePeripherals().Subscribe(peripheral => Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!Peripherals.Any(x => x.Uuid == peripheral.Uuid))
                        {
                            Peripherals.Add(peripheral);
                        }
                    }));
                }
                else
                {
                    // The null check covers IsScanning having been set true through its setter
                    // with no scan started.
                    scan?.Dispose();
                }
            });
        }

        public bool IsScanning
        {
            get => isscanning;
            set { isscanning = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsScanning))); }
        }

        public IPeripheral SelectedPeripheral
        {
            get => selectedperipheral;
            set
            {
                selectedperipheral = value;
                // A null selection leaves the printer already stored in DadosGlobal as it was.
                if (value != null)
                {
                    DadosGlobal.impressoraselecionada = value;
                    DadosGlobal.nomeimpressoraselecionada = value.Name;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPeripheral)));
            }
        }
    }
}
