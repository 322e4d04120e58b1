using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardSubHeaderView : StackLayout
	{
		public DashboardSubHeaderView ()
		{
			// Builds the XAML children; bindings resolve against the inherited BindingContext.
			InitializeComponent ();
		}
	}
}
