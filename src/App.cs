using BralaVex.Repositories;
using BralaVex.View;
using Xamarin.Forms;

namespace BralaVex
{
    public class App : Application
    {
        /// <summary>
        /// The screen height, set by the platform before the app starts.
        /// </summary>
        public static double DisplayScreenHeight { get; set; }

        public App()
        {
            BaseRepository.Initialize();
            MainPage = new RootPageDetail();
        }

        protected override async void OnStart()
        {
            // The Categories table is filled only by this sync.
            await new CategoryRepository().UpdateCatFromAPI();
        }
    }
}
