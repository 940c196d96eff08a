using Xamarin.Forms;

namespace BralaVex.View
{
    /// <summary>
    /// The app's root: navigation that starts at the home page.
    /// </summary>
    public class RootPageDetail : NavigationPage
    {
        public RootPageDetail() : base(new HomePage())
        {
        }
    }
}
