using System;
using LorreLio.Abstracts;

using LorreLio.ContentViews.ReportTypes;
using LorreLio.ViewModels.Property;
using LorreLio.ViewModels.Property.Reports;
using LorreLio.Views.ContentViews.ReportTypes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Checkin : BaseContentPage
    {
        public CheckinReportViewModel ViewModel => BindingContext as CheckinReportViewModel;

        GeneralInventoryView _GeneralInventoryView;
        ComplianceInventoryView _ComplianceInventoryView;
        UtilityInventoryView _UtilityInventoryView;
        KeyInventoryView _KeyInventoryView;

        public static bool PageCreated = false;
        public static bool IS_EDITABLE = true;
        public Checkin()
        {
            InitializeComponent();
            RoomListView.ItemTemplate = new DataTemplate(CreateRoomItemCell);
        }

        public void GridTemplate_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (ViewModel != null)
                {
                    ViewModel.RoomListView = RoomListView;
                    PageCreated = true;
                    BindingContext = ViewModel;
                    IS_EDITABLE = ViewModel.Roomnote.IS_EDITABLE;
                    if (ViewModel.CheckReportType != null)
                    {
                        if (ViewModel.CheckReportType.Equals(HolderRequest.RequestedReportType.General))
                        {
                            _GeneralInventoryView = new GeneralInventoryView(null);
                            CheckInventoryReport.IsVisible = GeneralInventoryReportVisibility.IsVisible;
                            CheckInventoryReport.Children.Add(_GeneralInventoryView);
                        }

                        if (ViewModel.CheckReportType.Equals(HolderRequest.RequestedReportType.Compliance))
                        {
                            _ComplianceInventoryView = new ComplianceInventoryView(null);
                            CheckInventoryReport.IsVisible = ComplianceInventoryReportVisibility.IsVisible;
                            CheckInventoryReport.Children.Add(_ComplianceInventoryView);
                        }

                        if (ViewModel.CheckReportType.Equals(HolderRequest.RequestedReportType.Utility))
                        {
                            _UtilityInventoryView = new UtilityInventoryView(null);
                            CheckInventoryReport.IsVisible = UtilityInventoryReportVisibility.IsVisible;
                            CheckInventoryReport.Children.Add(_UtilityInventoryView);
                        }

                        if (ViewModel.CheckReportType.Equals(HolderRequest.RequestedReportType.Key))
                        {
                            _KeyInventoryView = new KeyInventoryView(null);
                            CheckInventoryReport.IsVisible = KeyInventoryReportVisibility.IsVisible;
                            CheckInventoryReport.Children.Add(_KeyInventoryView);
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                string message = exc.Message;
                if (exc.InnerException != null)
                    message += "\n" + exc.InnerException.Message;
#if DEBUG
                message += "\n" + exc.StackTrace;
#endif

            }
        }
        public void GridTemplate_SwipeLeft(object sender, EventArgs e)
        {
            AnimationExtensions.ScaleTo(sender as SwipeGestureGrid, 1.1, 40, Easing.SpringOut);
            setLeftSwipeAction();
        }

        //Animating swipe to right gesture
        public void GridTemplate_SwipeRight(object sender, EventArgs e)
        {
            AnimationExtensions.ScaleTo(sender as SwipeGestureGrid, 1.1, 40, Easing.SpringOut);
            setRightSwipeAction();
        }

        //Builds the row shown for each room in the room list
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
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CheckInventoryCommand", source: RoomListView));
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

        IValueConverter GetConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return Application.Current.Resources[key] as IValueConverter;
        }
    }
}
