/*
 * Binds the page to ViewModelLocator's shortcuts view model and turns off auto-capitalization for
 * codeEntry.
 */
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Settings
{
	public partial class ShortcutsPage
	{
		public ShortcutsPage()
		{
			BindingContext = ViewModelLocator.ShortcutsViewModel;
			InitializeComponent();
			// Must follow InitializeComponent, which creates codeEntry.
			codeEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeNone);
		}
	}
}
