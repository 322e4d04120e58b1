/*
 * Builds in code the row template for a list of rooms: a white horizontal row holding a
 * three-column grid with the room title, a last-inspection image and a check-in image, each bound
 * to a property of the row's item. Tapping anywhere on the row runs a room-viewing command with
 * that item.
 */
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Inspection : BaseContentPage
    {
        /// <summary>
        /// Each call builds a new cell tree; bindings without an explicit source resolve against
        /// the row item once the list sets it as the cell's BindingContext.
        /// </summary>
        private ViewCell CreateRoomCell()
        {
            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var tapGesture = new TapGestureRecognizer();
            // The command lives on the list's BindingContext, not on the row item, so the ListView
            // is the binding source; a plain "ViewRoomCommand" path would look on the item
            // instead.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewRoomCommand", source: ListView));
            // The "." path passes the whole row item as the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            rowLayout.GestureRecognizers.Add(tapGesture);

            var grid = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Three equal star columns split the width evenly, e.g. 90 units each on a 270-wide
            // row.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromRgb(210, 210, 210),
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(titleLabel, 0);
            titleLabel.SetBinding(Label.TextProperty, "Title");
            grid.Children.Add(titleLabel);

            var lastInspectionImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(lastInspectionImage, 1);
            lastInspectionImage.SetBinding(Image.SourceProperty, "CheckLastInspectionImage");
            // As a dynamic resource, the style is looked up at runtime and re-applied if
            // "reportImageStyle" is replaced.
            lastInspectionImage.SetDynamicResource(VisualElement.StyleProperty, "reportImageStyle");
            grid.Children.Add(lastInspectionImage);

            var checkInImage = new Image
            {
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(checkInImage, 2);
            checkInImage.SetBinding(Image.SourceProperty, "CheckInImage");
            checkInImage.SetDynamicResource(VisualElement.StyleProperty, "reportImageStyle");
            grid.Children.Add(checkInImage);

            rowLayout.Children.Add(grid);

            return new ViewCell { View = rowLayout };
        }
    }
}
