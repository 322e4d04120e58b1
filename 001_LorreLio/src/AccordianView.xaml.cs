/*
 * Backs a StackLayout defined in XAML, which InitializeComponent loads on construction.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace LorreLio
{
    public partial class AccordianView : StackLayout
    {
        public AccordianView()
        {
            InitializeComponent();
        }
    }
}
