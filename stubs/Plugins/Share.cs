// Stand-in for the Plugin.Share package, which no registry here serves: only OpenBrowser, which
// hands the URL to the device's browser through Device.OpenUri.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;
using Xamarin.Forms;

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> OpenBrowser(string url);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; } = new DeviceShare();

        class DeviceShare : IShare
        {
            public Task<bool> OpenBrowser(string url)
            {
                Device.OpenUri(new Uri(url));
                return Task.FromResult(true);
            }
        }
    }
}
