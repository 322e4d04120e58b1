/*
 * Compiled XAML help page bound to the view model ViewModelLocator supplies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Help
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Help : BaseContentPage
	{
		public Help ()
		{
			// Set first, so bindings built in InitializeComponent already see this context.
			BindingContext = ViewModelLocator.HelpViewModel;
			InitializeComponent ();
		}
	}
}
