/*
 * Page base class whose constructor turns off the NavigationPage bar for each instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace LorreLio
{
	public partial class BaseContentPage : ContentPage
	{
		public BaseContentPage ()
		{
            NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
