using LorreLio.Abstracts;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Checkin : BaseContentPage
    {
        //Builds the row shown for each item in the room list
        ViewCell CreateRoomItemCell()
        {
            var cell = new ViewCell();

            var item = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            var gridData = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HeightRequest = 40
            };
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Width is shared out after the Auto column is measured: at 500 wide with a 100-wide
            // Auto column, column 0 gets 160 and column 1 gets 240. Column 1 holds nothing and
            // only pushes column 2 to the right.
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var tap = new TapGestureRecognizer();
            // The source is RoomListView, not the cell, so the path reaches the list's view model
            // command from a row whose BindingContext is the item; RoomListView must already be
            // assigned when cells are built.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CheckInventoryCommand", source: RoomListView));
            // Passes the row's item, which the StackLayout inherits from the cell.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: item));
            gridData.GestureRecognizers.Add(tap);

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex("#D2D2D2"),
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            gridData.Children.Add(nameLabel);

            var swipeGrid = new SwipeGestureGrid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // generalStack sits inside swipeGrid, and the other three stacks share column 2 with
            // it and overlap; which of them shows is left to the Group converters.
            Grid.SetColumn(swipeGrid, 2);
            swipeGrid.SwipeLeft += GridTemplate_SwipeLeft;
            swipeGrid.SwipeRight += GridTemplate_SwipeRight;
            swipeGrid.Tapped += GridTemplate_Tapped;

            var generalStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = new OnIdiom<double> { Tablet = 10, Phone = 5 }
            };
            // Only this stack is hidden by the converter; swipeGrid itself stays visible.
            generalStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Group", converter: GetConverter("GeneralInventoryReportVisibility")));
            generalStack.Children.Add(CreateReportImage("ConditionImage"));
            generalStack.Children.Add(CreateReportImage("PhotoImage"));
            generalStack.Children.Add(CreateReportImage("NotesImage"));

            var goodButton = new Button
            {
                Text = "Good",
                BackgroundColor = Color.FromHex("#E8F8DC"),
                WidthRequest = 120,
                HeightRequest = 40,
                TextColor = Color.FromHex("#717171"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(goodButton, 2);
            goodButton.SetBinding(VisualElement.IsVisibleProperty, "QuickSetGoodVisible");
            goodButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AllGoodCommand", source: RoomListView));
            goodButton.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: item));
            generalStack.Children.Add(goodButton);

            swipeGrid.Children.Add(generalStack);
            gridData.Children.Add(swipeGrid);

            var complianceStack = CreateReportGroupStack("ComplianceInventoryReportVisibility");
            complianceStack.Children.Add(CreateReportImage("ConditionImage"));
            complianceStack.Children.Add(CreateReportImage("PhotoImage"));
            gridData.Children.Add(complianceStack);

            var utilityStack = CreateReportGroupStack("UtilityInventoryReportVisibility");
            utilityStack.Children.Add(CreateReportImage("PhotoImage"));
            utilityStack.Children.Add(CreateReportGroupLabel());
            gridData.Children.Add(utilityStack);

            var keyStack = CreateReportGroupStack("KeyInventoryReportVisibility");
            keyStack.Children.Add(CreateReportImage("PhotoImage"));
            keyStack.Children.Add(CreateReportGroupLabel());
            gridData.Children.Add(keyStack);

            item.Children.Add(gridData);
            cell.View = item;
            return cell;
        }

        StackLayout CreateReportGroupStack(string visibilityConverterKey)
        {
            var stack = new StackLayout
            {
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(stack, 2);
            stack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Group", converter: GetConverter(visibilityConverterKey)));
            return stack;
        }

        Image CreateReportImage(string sourcePath)
        {
            var image = new Image { HorizontalOptions = LayoutOptions.Start };
            image.SetBinding(Image.SourceProperty, sourcePath);
            // Looked up as a dynamic resource, so the style follows later changes to
            // reportImageStyle, and a missing key leaves the default style rather than throwing.
            image.SetDynamicResource(VisualElement.StyleProperty, "reportImageStyle");
            return image;
        }

        Label CreateReportGroupLabel()
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#717171")
            };
            label.SetBinding(Label.TextProperty, "ReportGroupSpecificText");
            return label;
        }

        /// <summary>
        /// Page resources win over application resources. A key found in neither makes the
        /// Application indexer throw KeyNotFoundException; a value that is not a converter gives
        /// null, and the binding then passes Group unconverted.
        /// </summary>
        IValueConverter GetConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return Application.Current.Resources[key] as IValueConverter;
        }
    }
}
