/*
 * Builds a list row that shows the bound item as one grey, vertically centred label on a light
 * grey, padded background.
 */
using Xamarin.Forms;

namespace LorreLio.Abstracts
{
    public class ListViewCell : ViewCell
    {
        public ListViewCell()
        {
            //Create the cell structure

            // Master layout
            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 5, 10),
                BackgroundColor = Color.FromHex("#f1f1f1")
            };

            var lblText = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 17,
                TextColor = Color.FromHex("#5f6161"),
                YAlign = TextAlignment.Center
            };

            // The path "." binds to the whole binding context, so the row's item itself supplies
            // the label text rather than one of its properties.
            lblText.SetBinding(Label.TextProperty, ".");

            layout.Children.Add(lblText);

            // Assigning View makes the stack the cell's visible content; without it the row would
            // have nothing to draw.
            View = layout;
        }
    }
}
