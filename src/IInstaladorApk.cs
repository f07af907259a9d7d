namespace SysaVan
{
    /// <summary>
    /// Platform service: starts the install of a downloaded .apk.
    /// </summary>
    public interface IInstaladorApk
    {
        void InstalarApk(string caminhoArquivo);
    }
}
