/*
 * Builds a data template that shows each bound item as a rounded grey card holding a cropped image
 * taken from the item's PhotoImageSource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamore.Controls;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Inspection : BaseContentPage
    {
        private DataTemplate CreatePhotoTemplate()
        {
            // The factory runs once per item created from the template, so each item gets its own
            // Border and Image instead of sharing one.
            return new DataTemplate(() =>
            {
                var card = new Xamore.Controls.Border
                {
                    StyleId = "imgBorder",
                    CornerRadius = 25,
                    BackgroundColor = Color.FromRgb(220, 220, 220),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(10),
                    IsClippedToBorder = true,
                    Content =
                        new Image
                        {
                            WidthRequest = 450,
                            Aspect = Aspect.AspectFill,
                            HeightRequest = new OnIdiom<double>
                            {
                                Phone = 250,
                                Tablet = 450
                            }
                        }
                };
                // The path resolves against each item's binding context; a missing property leaves
                // the image blank rather than throwing.
                card.Content.SetBinding(Image.SourceProperty, "PhotoImageSource");
                return card;
            });
        }
    }
}
