/*
 * A header layout built from compiled XAML whose two labels get font sizes chosen by device idiom
 * once the XAML loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using PanCardView;
using LorreLio.ViewModels;

namespace LorreLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderView : StackLayout
    {
        public HeaderView()
        {
          
            // This must run first, since it creates the named labels set below.
            InitializeComponent();

            // Phones get Small here and Medium above; every other idiom steps both up one size, so
            // the upper label stays one size larger.
            HeaderLowerLabel.FontSize = Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)):Device.GetNamedSize(NamedSize.Medium, typeof(Label));
             HeaderUpperLabel.FontSize = Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)):Device.GetNamedSize(NamedSize.Large, typeof(Label));

        }


 

    }
}
