// Stand-in for Syncfusion.Licensing's RegisterLicense (checks and unlocks nothing) and for namespaces the app only imports.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}

namespace Syncfusion.Pdf.Grid
{
    internal static class SyncfusionPdfGridNamespace { }
}

namespace Syncfusion.Pdf.Parsing
{
    internal static class SyncfusionPdfParsingNamespace { }
}

namespace Syncfusion.Compression
{
    internal static class SyncfusionCompressionNamespace { }
}
