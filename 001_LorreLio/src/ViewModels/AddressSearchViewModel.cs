/*
 * Holds the list of address predictions an address search screen binds to, exposed as one
 * observable collection property.
 */
using System.Collections.ObjectModel;
using LorreLio.Models.Google;
using LorreLio.Services;
using LorreLio.Helpers;

namespace LorreLio.ViewModels
{
    public class AddressSearchViewModel : BaseViewModel
    {
        private ObservableCollection<Prediction> _items;
        public ObservableCollection<Prediction> Items
        {
            get { return _items; }
            set { SetObservableProperty(ref _items, value); }
        }
    }
}
