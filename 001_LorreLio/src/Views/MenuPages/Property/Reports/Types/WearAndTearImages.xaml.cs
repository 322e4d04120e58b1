/*
 * Page bound to a view model from ViewModelLocator that turns off the home page's gesture while it
 * is shown and turns it back on when it is hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property.Reports.Types
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WearAndTearImages : BaseContentPage
    {
        public WearAndTearImages()
        {
            // Set before InitializeComponent so the bindings made from the XAML use this view
            // model from the start.
            BindingContext = ViewModelLocator.WearAndTearImagesViewModel;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModelLocator.HomePage.IsGestureEnabled = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Undoes the change made in OnAppearing.
            ViewModelLocator.HomePage.IsGestureEnabled = true;
        }
    }
}
