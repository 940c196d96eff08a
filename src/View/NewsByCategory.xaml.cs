/*
 * Lists news items a page at a time, for one category or for all of them, and loads more as the
 * user reaches the end. The constructor binds the page to an observable collection and loads page
 * 0. The ItemAppearing handler raises page_count and loads again when the last row shows, while
 * isLoading blocks overlapping loads. Selecting a row opens NewsDetail for its item_id.
 */
using System.Collections.ObjectModel;
using BralaVex.Model;
using BralaVex.Repositories;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsByCategory : ContentPage
    {
        NewsRepository newsRepository = new NewsRepository();
        readonly ObservableCollection<NewsList> lstNews = new ObservableCollection<NewsList>();
        string category_ID;
        int page_count;
        bool isLoading;

        /// <summary>
        /// An empty cat_Id lists the news of every category.
        /// </summary>
        public NewsByCategory(string cat_Id, string cat_Name)
        {
            InitializeComponent();
            FASCall.Track_App_Page("News " + cat_Name);
            Title = cat_Name;
            category_ID = cat_Id;
            BindingContext = lstNews;
            BindNewsList();

            newsList.ItemAppearing += (sender, e) =>
            {
                // The last loaded row asks for the next page, once at a time.
                if (isLoading || lstNews.Count == 0)
                    return;
                if (e.Item == lstNews[lstNews.Count - 1])
                {
                    page_count++;
                    BindNewsList();
                }
            };
        }

        async void BindNewsList()
        {
            // This is set before the await, so rows that appear while a fetch is pending do not
            // start another one.
            isLoading = true;
            var news = string.IsNullOrEmpty(category_ID) ? await newsRepository.GetAll(page_count) : await newsRepository.GetAllByCategoryId(category_ID, page_count);
            foreach (var n in news)
            {
                // Rows are appended, not replaced, so each page extends the list already shown.
                lstNews.Add(n);
            }
            isLoading = false;
        }

        void newsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // The selection is cleared after reading the item so the same row can be chosen
                // again. The null selection this raises is skipped by the check above.
                var detail = new NewsDetail(((NewsList)e.SelectedItem).item_id);
                ((ListView)sender).SelectedItem = null;
                Navigation.PushAsync(detail);
            }
        }
    }
}
