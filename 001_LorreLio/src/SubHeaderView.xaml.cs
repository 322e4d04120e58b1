/*
 * Stack layout whose constructor builds its content from the paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio
{
    public partial class SubHeaderView : StackLayout
    {
        public SubHeaderView ()
        {
            InitializeComponent ();
        }
    }
}
