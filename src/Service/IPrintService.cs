using System.Collections.Generic;

namespace SysaVan.Service
{
    /// <summary>
    /// Platform service: the paired Bluetooth printers and raw text printing to one of them by name.
    /// </summary>
    public interface IPrintService
    {
        IList<string> GetDeviceList();

        void Print(string deviceName, string text);
    }
}
