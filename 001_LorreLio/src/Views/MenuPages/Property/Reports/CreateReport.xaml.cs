/*
 * Content view that binds its XAML to the report-creation view model supplied by the locator.
 */
using LorreLio.ViewModels.Property.Reports;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class CreateReport : ContentView
    {
        public CreateReport()
        {
            BindingContext = ViewModelLocator.CreateReportViewModel;
            InitializeComponent();
        }
    }
}
