/*
 * StackLayout subclass whose child views come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterTabView : StackLayout
    {
        public FooterTabView()
        {
            // Creates the XAML-declared children.
            InitializeComponent();
        }
    }
}
