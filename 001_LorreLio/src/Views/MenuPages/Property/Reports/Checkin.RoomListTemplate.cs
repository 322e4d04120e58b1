/*
 * Builds the row template for the check-in report list, where each row is a white horizontal
 * layout holding a two-column grid with a bold label bound to the item's Title on the left and an
 * image bound to CheckInImage on the right. Tapping a row runs ViewRoomCommand from the list's
 * binding context, with that row's item as the parameter. The factory delegate runs once for each
 * cell the ListView creates.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property.Reports
{
	public partial class Checkin : BaseContentPage
    {
        private void LoadDataTemplate()
        {
            ListView.ItemTemplate = new DataTemplate(() =>
            {
                TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
                // The binding's source is the ListView itself, so the path reaches the list's
                // BindingContext rather than the row item, which is the cell's own context.
                gestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ViewRoomCommand", source: ListView));
                // The "." path passes the whole row item as the command parameter.
                gestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty,
                            new Binding("."));

                StackLayout stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    GestureRecognizers ={gestureRecognizer}
                };

                Grid grid = new Grid
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Two star-sized columns split the row width evenly between the label and the
                // image.
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Star
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Star
                });

                Label textLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromRgb(210, 210, 210),
                    FontAttributes = FontAttributes.Bold,
                };
                Grid.SetColumn(textLabel, 0);

                textLabel.SetBinding(Label.TextProperty, new Binding("Title"));

                Image img = new Image
                {
                    HorizontalOptions = LayoutOptions.End,
                };
                Grid.SetColumn(img, 1);

                img.SetBinding(Image.SourceProperty, new Binding("CheckInImage"));
                // A dynamic resource reference makes the image follow later changes to the
                // "reportImageStyle" resource.
                img.SetDynamicResource(Image.StyleProperty, "reportImageStyle");


                grid.Children.Add(textLabel);
                grid.Children.Add(img);

                stackLayout.Children.Add(grid);

                // Every call returns a fresh ViewCell, so each row gets its own controls and its
                // own gesture recognizer.
                return new ViewCell
                {
                    View = stackLayout
                };
            });
        }
    }
}
