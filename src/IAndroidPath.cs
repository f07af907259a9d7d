namespace SysaVan
{
    /// <summary>
    /// Platform service: the phone's Downloads folder, where the update atualizacao.apk is placed.
    /// </summary>
    public interface IAndroidPath
    {
        string GetDownloadPath();
    }
}
