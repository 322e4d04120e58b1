/*
 * Loads the compiled XAML layout, then sets the rooms view model from the locator as the view's
 * binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rooms : ContentView
    {
        public Rooms()
        {
            InitializeComponent();

            // Child elements inherit this context, so XAML bindings resolve against this view
            // model.
            this.BindingContext = ViewModelLocator.RoomsViewModel;
        }
    }
}
