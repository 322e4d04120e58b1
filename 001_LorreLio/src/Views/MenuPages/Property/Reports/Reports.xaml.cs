/*
 * Reports view code-behind: takes its binding context from the shared view-model locator, then
 * builds its XAML controls.
 */
using LorreLio.Helpers;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property.Reports

{
    public partial class Reports : ContentView
    {

        public Reports()
        {
            BindingContext = ViewModelLocator.ReportsViewModel;
            InitializeComponent();
        }
    }
}
