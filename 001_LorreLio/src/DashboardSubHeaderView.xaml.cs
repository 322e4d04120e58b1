/*
 * Subheader layout that broadcasts each search box edit through MessagingCenter to whatever
 * subscribes to search requests.
 */
using LorreLio.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardSubHeaderView : StackLayout
	{
		public DashboardSubHeaderView ()
		{
			InitializeComponent ();
		}

		private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
		{
			// Sends the full new text, so subscribers receive the whole query on each change.
			MessagingCenter.Send(this, Messages.DoSearch, e.NewTextValue);
		}
	}
}
