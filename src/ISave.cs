using System.IO;

namespace SysaVan
{
    /// <summary>
    /// Platform service: saves a generated file (the order PDF) in the app's LocalApplicationData folder
    /// and opens it in a viewer. Implemented by the phone's head.
    /// </summary>
    public interface ISave
    {
        void SaveAndView(string fileName, string contentType, MemoryStream stream);
    }
}
