namespace BralaVex.Contracts
{
    /// <summary>
    /// Given by the platform: the base address of the app's bundled files, for WebView content.
    /// </summary>
    public interface IBaseUrl
    {
        string Get();
    }
}
