// Stand-in for the Xamarin.Forms.Theme.Light package (not served): App.xaml merges LightThemeResources
// into its resources. The app looks up no key from it, so it is an empty ResourceDictionary.
namespace Xamarin.Forms.Themes
{
    public class LightThemeResources : ResourceDictionary
    {
    }
}
