/*
 * Builds a reusable photo-item template in which each item appears as a rounded grey border
 * clipping an image bound to that item's PhotoImageSource.
 */
namespace LorreLio.Views.MenuPages.Property.Reports
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamore.Controls;
    public partial class Checkout : BaseContentPage
    {
        private static DataTemplate CreatePhotoTemplate()
        {
            // The factory lambda runs for each realized item, so every cell gets its own Border
            // and Image instead of sharing one view.
            return new DataTemplate(() =>
            {
                // IsClippedToBorder together with CornerRadius 25 crops the AspectFill image to
                // the rounded corners.
                Border border = new Border
                {
                    StyleId = "imgBorder",
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = Color.FromRgb(220, 220, 220),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 25,
                    Margin = new Thickness(10),
                    IsClippedToBorder = true
                };
                Image img = new Image
                {
                    WidthRequest = 450,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = new OnIdiom<double> { Tablet = 450, Phone = 250 }
                };
                // The path is resolved against each item's BindingContext at runtime, so the
                // property name isn't checked at compile time.
                img.SetBinding(Image.SourceProperty, new Binding("PhotoImageSource"));
                border.Content = img;
                return border;
            });
        }

    }
}
