/*
 * Compiled XAML page whose bindings draw on the sync view model held by the view model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Sync
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sync : BaseContentPage
    {  
        public Sync()
        {
            // Assigned before the XAML loads, so its bindings resolve against this view model.
            BindingContext = ViewModelLocator.SyncViewModel;
            InitializeComponent();
            
        }
    }
}
