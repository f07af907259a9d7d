using System.Threading.Tasks;

namespace SysaVan.Service
{
    /// <summary>
    /// Platform service: reads a bar code with the camera and returns its text (null or empty when nothing was read).
    /// </summary>
    public interface IQrCodeScanningService
    {
        Task<string> ScanAsync();
    }
}
