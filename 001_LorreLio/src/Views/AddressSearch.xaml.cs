/*
 * Lets the user pick an address from search suggestions on a modal page. Typed text is debounced
 * and passed through Search to GoogleService, whose predictions replace the items of the view
 * model bound to the list. Picking a suggestion sends it through MessagingCenter as the start or
 * end address, chosen by the constructor flag, and then closes the page.
 */
using LorreLio.Helpers;
using LorreLio.Models.Google;
using LorreLio.Service;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LorreLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressSearch : ContentPage
    {
        public AddressSearchViewModel vm { get; set; }
        /// <summary>
        /// Set by each text change and cleared by Search, so a search runs at most once per edit.
        /// </summary>
        public bool ChangedSinceLastSearch { get; set; }

        public bool IsStartOfJourney { get; set; }

        public AddressSearch(bool _isStartOfJourney)
        {
            InitializeComponent();
            IsStartOfJourney = _isStartOfJourney;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model is fetched again each time the page appears, and Search later
            // replaces its Items.
            vm = GoogleService.Current.GetAddressSearchViewModel();
            BindingContext = vm ;
            searchBar.Focus();
        }

        async void LstAddresses_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var destination = (Prediction)e.SelectedItem;
            if(IsStartOfJourney)
            {
                MessagingCenter.Send(this, Helpers.Messages.StartAddressEntered, destination);
            }
            else { MessagingCenter.Send(this, Helpers.Messages.EndAddressEntered, destination); }
            await Navigation.PopModalAsync();
         }

        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            int txtLen = searchBar.Text.Length;
            ChangedSinceLastSearch = true;
            // The search runs only if the text length is unchanged after one second, so typing
            // "Main" then "Mains" within that second leaves only the later handler searching.
            await Task.Delay(1000);
         
            try
            {
                if(searchBar.Text.Length == txtLen) await Search();
            }
            catch(Exception)
            {
            }
        }

        async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            await Search();
        }

        async Task Search()
        {
            // Queries shorter than four characters, and text that has already been searched, are
            // skipped.
            if (searchBar.Text.Length >=4 && ChangedSinceLastSearch)
            {
                ChangedSinceLastSearch = false;
                await Task.Run(async () =>
                {
                    // The list's refresh indicator is switched on and off on the main thread
                    // around the lookup.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lstAddresses.BeginRefresh();

                    });
                    var addresses = await GoogleService.Current.GetAddressesAsync(searchBar.Text);

                    // A null result leaves the previous suggestions in place.
                    if (addresses != null)
                    {
                        vm.Items = new ObservableCollection<Prediction>(addresses.predictions.ToList());
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lstAddresses.EndRefresh();

                    });
                });
            }


        }

        async void btnBackClick(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
