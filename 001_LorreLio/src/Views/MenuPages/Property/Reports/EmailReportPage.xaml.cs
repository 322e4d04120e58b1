/*
 * Compiled XAML page whose binding context comes from ViewModelLocator before its layout is built.
 */
using LorreLio.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmailReportPage : BaseContentPage
	{
        public EmailReportPage()
        {
            // Assigned before InitializeComponent so XAML bindings find this context as elements
            // are created.
            BindingContext = ViewModelLocator.EmailReportPageViewModel;
			InitializeComponent();
		}
    }
}
