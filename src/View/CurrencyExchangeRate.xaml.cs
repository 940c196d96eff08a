/*
 * Loads twelve currency rates from the exchange-rate repository and shows them in MyListView. The
 * constructor records a page view, sets the title and starts the async load without waiting for
 * it. Each rate is turned into a row with an image file name, code, description and rate string,
 * and the rows are listed in a fixed order. Without a connection, the page shows an alert and
 * opens the home page instead.
 */
using System;
using System.Collections.ObjectModel;
using BralaVex.Model;
using BralaVex.Repositories;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BralaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrencyExchangeRate : ContentPage
	{

		/// <summary>
		/// A new collection is assigned on each load rather than filled in place, and it stays null
		/// until rates arrive.
		/// </summary>
		public ObservableCollection<ExchangeRate> Items{get;set;}
		ExchangeRateRepository exchangeRateRepository=new ExchangeRateRepository();
		public CurrencyExchangeRate()
		{
			InitializeComponent();
            FASCall.Track_App_Page("CurrencyExchange Page");
            Title = "Currency Exchange Rate";            
			// The load method is async void, so the constructor returns before any data arrives,
			// and exceptions thrown inside the method are not seen here.
			GetAndBind_CXR ();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so this PopAsync call, which is not
            // awaited, is the only navigation it causes.
            Navigation.PopAsync();
            return true;
        }
        public async void GetAndBind_CXR()
		{
            if (exchangeRateRepository.CheckConnection())
            {
                // Only the rates object is used; a failed request or an answer without rates shows
                // an alert and then leaves the page.
                Rate cur = (await exchangeRateRepository.GetLatestCER_FromAPI()).rates;
                if (cur == null)
                {
                    await DisplayAlert("Can't get Data !", "Please check back later.", "OK");
                    await Navigation.PopAsync();
                    return;
                }

                // Rows are added one by one in this order, which is the order the list shows them.
                Items = new ObservableCollection<ExchangeRate>();
                Items.Add(new ExchangeRate { Img = "USD.png", Code = "USD", Desc = "United State Dollar", Rate = cur.USD });
                Items.Add(new ExchangeRate { Img = "SGD.png", Code = "SGD", Desc = "Singapore Dollar", Rate = cur.SGD });
                Items.Add(new ExchangeRate { Img = "EUR.png", Code = "EUR", Desc = "Euro", Rate = cur.EUR });
                Items.Add(new ExchangeRate { Img = "GBP.png", Code = "GBP", Desc = "Pound Sterling", Rate = cur.GBP });
                Items.Add(new ExchangeRate { Img = "JPY.png", Code = "JPY", Desc = "Japanese Yen", Rate = cur.JPY });
                Items.Add(new ExchangeRate { Img = "CNY.png", Code = "CNY", Desc = "Chinese Yuan", Rate = cur.CNY });
                Items.Add(new ExchangeRate { Img = "AUD.png", Code = "AUD", Desc = "Australian Dollar", Rate = cur.AUD });
                Items.Add(new ExchangeRate { Img = "THB.png", Code = "THB", Desc = "Thai Bath", Rate = cur.THB });
                Items.Add(new ExchangeRate { Img = "MYR.png", Code = "MYR", Desc = "Malaysian Ringgit", Rate = cur.MYR });
                // KRW is divided by 100 here, unlike every other row, so its shown rate is per
                // single won rather than as returned; the service's text is read with the
                // invariant culture, whatever the device's decimal separator.
                Items.Add(new ExchangeRate { Img = "KRW.png", Code = "KRW", Desc = "Korean Won", Rate = (Convert.ToDecimal(cur.KRW.ToString(), System.Globalization.CultureInfo.InvariantCulture) / 100).ToString() });
                Items.Add(new ExchangeRate { Img = "HKD.png", Code = "HKD", Desc = "Hong Kong Dollar", Rate = cur.HKD });
                Items.Add(new ExchangeRate { Img = "INR.png", Code = "INR", Desc = "Indian Rupee", Rate = cur.INR });

                // The collection is bound only after all twelve rows are in it.
                MyListView.ItemsSource = Items;
            }
            else
            {
                await DisplayAlert("Information", "Network is unavailable.\n Please check your internet connection.", "OK");
                goToHomePage();
            }
		}
        void goToHomePage()
        {
            // HomePage is pushed on top of this page rather than replacing it, so this page stays
            // on the navigation stack.
            Navigation.PushAsync(new HomePage());
        }
	}
}
