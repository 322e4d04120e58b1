namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Inspection : BaseContentPage
    {
        private sealed partial class ox
        {
            internal object LoadDataTemplate()
            {
                // Builds one room row of the report list. A new cell, name scope and control tree
                // are made on every call, so no control is shared between rows.
                var ItemCell = new global::Xamarin.Forms.ViewCell();
                var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(ItemCell, nameScope);
                var Item = new global::Xamarin.Forms.StackLayout();
                var GridData = new global::Xamarin.Forms.Grid();
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("Item", Item);
                // The StyleId falls back to the element name only when nothing has set one yet.
                if (Item.StyleId == null)
                {
                    Item.StyleId = "Item";
                }
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("GridData", GridData);
                if (GridData.StyleId == null)
                {
                    GridData.StyleId = "GridData";
                }
                Item.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                Item.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                GridData.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                GridData.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // A fixed height of 40 for every row. Taller content, such as a wrapped group
                // text, is clipped or squeezed instead of making the row taller.
                GridData.HeightRequest = 40;
                // One row and four columns. Columns 0 and 1 share the leftover width equally;
                // columns 2 and 3 size to content. In this method nothing is placed in column 3,
                // so it takes no width.
                var row0 = new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Star };
                GridData.RowDefinitions.Add(row0);
                var col0 = new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star };
                GridData.ColumnDefinitions.Add(col0);
                var col1 = new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star };
                GridData.ColumnDefinitions.Add(col1);
                var col2 = new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto };
                GridData.ColumnDefinitions.Add(col2);
                var col3 = new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto };
                GridData.ColumnDefinitions.Add(col3);

                // The list view is looked up by name on the page, not in this cell's name scope,
                // so the commands bound below come from the page's view model rather than from the
                // room item. If "RoomListView" is renamed in the page, this lookup and both
                // command bindings stop resolving.
                var RoomListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<object>(root, "RoomListView");

                var ItemTapGesture = new global::Xamarin.Forms.TapGestureRecognizer();
                // The tap runs CheckInventoryCommand on the list's binding context and passes the
                // room item from line 48 as the parameter. Because the recognizer sits on
                // GridData, a tap anywhere in the row fires it unless a child handles the touch
                // first.
                ItemTapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.CheckInventoryCommand", source: RoomListView));
                // Item inherits the cell's binding context, so this parameter is the room object
                // shown by this row.
                ItemTapGesture.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("BindingContext", source: Item));
                GridData.GestureRecognizers.Add(ItemTapGesture);

                var Name = new global::Xamarin.Forms.Label();
                Name.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                Name.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                Name.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Name");
                Name.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                Name.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                Name.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
                Name.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start;
                // An equal share of each channel gives a light grey bold name. Each channel is
                // 210/255, for example 0.8235 × 255 ≈ 210.
                Name.TextColor = new global::Xamarin.Forms.Color(0.8235294222831726, 0.8235294222831726, 0.8235294222831726, 1D);
                Name.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                GridData.Children.Add(Name);

                var GeneralCheckinStack = new global::Xamarin.Forms.StackLayout();
                GeneralCheckinStack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                GeneralCheckinStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                GeneralCheckinStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                GeneralCheckinStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                GeneralCheckinStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // Column 1 holds four stacks on the same cell: general, compliance, utility and
                // key. Each is shown only when its converter maps the room's Group to true. If the
                // converters do not pick exactly one group, stacks overlap or the column stays
                // empty.
                GeneralCheckinStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("GeneralInventoryReportVisibility")));
                // Icon spacing depends on the device: 10 on tablets and 5 on phones. Other idioms
                // get the OnIdiom default of 0.
                var generalCheckinSpacing = new global::Xamarin.Forms.OnIdiom<double>();
                generalCheckinSpacing.Tablet = 10;
                generalCheckinSpacing.Phone = 5;
                GeneralCheckinStack.Spacing = generalCheckinSpacing;
                var ConditionImageCheckinImage = new global::Xamarin.Forms.Image();
                ConditionImageCheckinImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ConditionImageCheckin");
                // The style is a dynamic resource, so changing "reportImageStyle" at run time
                // restyles all status icons in every row. If the key is missing, the default image
                // style is used and nothing throws.
                ConditionImageCheckinImage.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                GeneralCheckinStack.Children.Add(ConditionImageCheckinImage);
                var PhotoImageCheckinImage = new global::Xamarin.Forms.Image();
                PhotoImageCheckinImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImageCheckin");
                PhotoImageCheckinImage.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                GeneralCheckinStack.Children.Add(PhotoImageCheckinImage);
                var NotesImageCheckinImage = new global::Xamarin.Forms.Image();
                NotesImageCheckinImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "NotesImageCheckin");
                NotesImageCheckinImage.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                GeneralCheckinStack.Children.Add(NotesImageCheckinImage);
                GridData.Children.Add(GeneralCheckinStack);

                var ComplianceCheckinStack = new global::Xamarin.Forms.StackLayout();
                ComplianceCheckinStack.Spacing = 10d;
                ComplianceCheckinStack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                ComplianceCheckinStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                ComplianceCheckinStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                ComplianceCheckinStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                ComplianceCheckinStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                ComplianceCheckinStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("ComplianceInventoryReportVisibility")));
                var ConditionImageCheckinImage1 = new global::Xamarin.Forms.Image();
                ConditionImageCheckinImage1.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ConditionImageCheckin");
                ConditionImageCheckinImage1.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                ComplianceCheckinStack.Children.Add(ConditionImageCheckinImage1);
                var PhotoImageCheckinImage1 = new global::Xamarin.Forms.Image();
                PhotoImageCheckinImage1.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImageCheckin");
                PhotoImageCheckinImage1.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                ComplianceCheckinStack.Children.Add(PhotoImageCheckinImage1);
                GridData.Children.Add(ComplianceCheckinStack);

                var UtilityCheckinStack = new global::Xamarin.Forms.StackLayout();
                UtilityCheckinStack.Spacing = 10d;
                UtilityCheckinStack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                UtilityCheckinStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                UtilityCheckinStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                UtilityCheckinStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                UtilityCheckinStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                UtilityCheckinStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("UtilityInventoryReportVisibility")));
                // An extra horizontal row inside the stack groups the photo icon and the group
                // text so they stay side by side. The same layout is used in the key stack and in
                // column 2.
                var UtilityCheckinRow = new global::Xamarin.Forms.StackLayout();
                UtilityCheckinRow.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                UtilityCheckinRow.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                var PhotoImageCheckinImage2 = new global::Xamarin.Forms.Image();
                PhotoImageCheckinImage2.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImageCheckin");
                PhotoImageCheckinImage2.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                UtilityCheckinRow.Children.Add(PhotoImageCheckinImage2);
                var ReportGroupSpecificTextCheckinLabel = new global::Xamarin.Forms.Label();
                ReportGroupSpecificTextCheckinLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ReportGroupSpecificTextCheckin");
                ReportGroupSpecificTextCheckinLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                // Secondary grey used for group text and the Good button's text; each channel is
                // 113/255 (0.4431 × 255 ≈ 113).
                ReportGroupSpecificTextCheckinLabel.TextColor = new global::Xamarin.Forms.Color(0.4431372582912445, 0.4431372582912445, 0.4431372582912445, 1D);
                UtilityCheckinRow.Children.Add(ReportGroupSpecificTextCheckinLabel);
                UtilityCheckinStack.Children.Add(UtilityCheckinRow);
                GridData.Children.Add(UtilityCheckinStack);

                var KeyCheckinStack = new global::Xamarin.Forms.StackLayout();
                KeyCheckinStack.Spacing = 10d;
                KeyCheckinStack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                KeyCheckinStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                KeyCheckinStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                KeyCheckinStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                KeyCheckinStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                KeyCheckinStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("KeyInventoryReportVisibility")));
                var KeyCheckinRow = new global::Xamarin.Forms.StackLayout();
                KeyCheckinRow.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                KeyCheckinRow.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                var PhotoImageCheckinImage3 = new global::Xamarin.Forms.Image();
                PhotoImageCheckinImage3.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImageCheckin");
                PhotoImageCheckinImage3.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                KeyCheckinRow.Children.Add(PhotoImageCheckinImage3);
                var ReportGroupSpecificTextCheckinLabel1 = new global::Xamarin.Forms.Label();
                ReportGroupSpecificTextCheckinLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ReportGroupSpecificTextCheckin");
                ReportGroupSpecificTextCheckinLabel1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                ReportGroupSpecificTextCheckinLabel1.TextColor = new global::Xamarin.Forms.Color(0.4431372582912445, 0.4431372582912445, 0.4431372582912445, 1D);
                KeyCheckinRow.Children.Add(ReportGroupSpecificTextCheckinLabel1);
                KeyCheckinStack.Children.Add(KeyCheckinRow);
                GridData.Children.Add(KeyCheckinStack);

                var GridTemplate = new global::LorreLio.Abstracts.SwipeGestureGrid();
                GridTemplate.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                GridTemplate.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                GridTemplate.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                GridTemplate.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // The swipe and tap handlers belong to the page, so every row reports to the same
                // three methods. Each handler has to work out the row from the sender or its
                // binding context.
                GridTemplate.SwipeLeft += root.GridTemplate_SwipeLeft;
                GridTemplate.SwipeRight += root.GridTemplate_SwipeRight;
                GridTemplate.Tapped += root.GridTemplate_Tapped;
                var GeneralStack = new global::Xamarin.Forms.StackLayout();
                GeneralStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                GeneralStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                GeneralStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                GeneralStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("GeneralInventoryReportVisibility")));
                // Same tablet and phone spacing as line 70, kept equal so both icon columns line
                // up.
                var generalSpacing = new global::Xamarin.Forms.OnIdiom<double>();
                generalSpacing.Tablet = 10;
                generalSpacing.Phone = 5;
                GeneralStack.Spacing = generalSpacing;
                var ConditionImageImage = new global::Xamarin.Forms.Image();
                ConditionImageImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ConditionImage");
                ConditionImageImage.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                GeneralStack.Children.Add(ConditionImageImage);
                var PhotoImageImage = new global::Xamarin.Forms.Image();
                PhotoImageImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImage");
                PhotoImageImage.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                GeneralStack.Children.Add(PhotoImageImage);
                var NotesImageImage = new global::Xamarin.Forms.Image();
                NotesImageImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "NotesImage");
                NotesImageImage.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                GeneralStack.Children.Add(NotesImageImage);
                GridTemplate.Children.Add(GeneralStack);
                var GoodButton = new global::Xamarin.Forms.Button();
                GoodButton.Text = "Good";
                GoodButton.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                // Pale green background for the quick "Good" action. The channels are about 232,
                // 248 and 220 out of 255.
                GoodButton.BackgroundColor = new global::Xamarin.Forms.Color(0.9098039269447327, 0.9725490212440491, 0.8627451062202454, 1D);
                // A fixed width of 120 keeps the button the same size in every row, whatever the
                // device.
                GoodButton.WidthRequest = 120;
                // Shown only while the room's QuickSetGoodVisible is true, independent of the
                // report group; the group-specific stacks beside it in GridTemplate use their own
                // Group-based visibility.
                GoodButton.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, "QuickSetGoodVisible");
                GoodButton.TextColor = new global::Xamarin.Forms.Color(0.4431372582912445, 0.4431372582912445, 0.4431372582912445, 1D);
                GoodButton.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                GoodButton.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                // Like the row tap, this command comes from the list's view model, not from the
                // room, and gets the room item as its parameter. The button is a child of the
                // swipe grid, so its own tap may compete with the grid's Tapped handler.
                GoodButton.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.AllGoodCommand", source: RoomListView));
                GoodButton.SetBinding(global::Xamarin.Forms.Button.CommandParameterProperty, new global::Xamarin.Forms.Binding("BindingContext", source: Item));
                GridTemplate.Children.Add(GoodButton);
                GridData.Children.Add(GridTemplate);

                // Column 2 repeats the column 1 scheme with the non-Checkin properties
                // (ConditionImage, PhotoImage, NotesImage, ReportGroupSpecificText). The general
                // variant sits inside GridTemplate, so only it gets swipe handling and the Good
                // button; the compliance, utility and key stacks here are direct children of
                // GridData.
                var ComplianceStack = new global::Xamarin.Forms.StackLayout();
                ComplianceStack.Spacing = 10d;
                ComplianceStack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                ComplianceStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                ComplianceStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                ComplianceStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                ComplianceStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                ComplianceStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("ComplianceInventoryReportVisibility")));
                var ConditionImageImage1 = new global::Xamarin.Forms.Image();
                ConditionImageImage1.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ConditionImage");
                ConditionImageImage1.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                ComplianceStack.Children.Add(ConditionImageImage1);
                var PhotoImageImage1 = new global::Xamarin.Forms.Image();
                PhotoImageImage1.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImage");
                PhotoImageImage1.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                ComplianceStack.Children.Add(PhotoImageImage1);
                GridData.Children.Add(ComplianceStack);

                var UtilityStack = new global::Xamarin.Forms.StackLayout();
                UtilityStack.Spacing = 10d;
                UtilityStack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                UtilityStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                UtilityStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                UtilityStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                UtilityStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                UtilityStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("UtilityInventoryReportVisibility")));
                var UtilityRow = new global::Xamarin.Forms.StackLayout();
                UtilityRow.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                UtilityRow.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                var PhotoImageImage2 = new global::Xamarin.Forms.Image();
                PhotoImageImage2.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImage");
                PhotoImageImage2.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                UtilityRow.Children.Add(PhotoImageImage2);
                var ReportGroupSpecificTextLabel = new global::Xamarin.Forms.Label();
                ReportGroupSpecificTextLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ReportGroupSpecificText");
                ReportGroupSpecificTextLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                ReportGroupSpecificTextLabel.TextColor = new global::Xamarin.Forms.Color(0.4431372582912445, 0.4431372582912445, 0.4431372582912445, 1D);
                UtilityRow.Children.Add(ReportGroupSpecificTextLabel);
                UtilityStack.Children.Add(UtilityRow);
                GridData.Children.Add(UtilityStack);

                var KeyStack = new global::Xamarin.Forms.StackLayout();
                KeyStack.Spacing = 10d;
                KeyStack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                KeyStack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                KeyStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                KeyStack.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
                KeyStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                KeyStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Group", converter: GetConverter("KeyInventoryReportVisibility")));
                var KeyRow = new global::Xamarin.Forms.StackLayout();
                KeyRow.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
                KeyRow.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                var PhotoImageImage3 = new global::Xamarin.Forms.Image();
                PhotoImageImage3.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "PhotoImage");
                PhotoImageImage3.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "reportImageStyle");
                KeyRow.Children.Add(PhotoImageImage3);
                var ReportGroupSpecificTextLabel1 = new global::Xamarin.Forms.Label();
                ReportGroupSpecificTextLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, "ReportGroupSpecificText");
                ReportGroupSpecificTextLabel1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                ReportGroupSpecificTextLabel1.TextColor = new global::Xamarin.Forms.Color(0.4431372582912445, 0.4431372582912445, 0.4431372582912445, 1D);
                KeyRow.Children.Add(ReportGroupSpecificTextLabel1);
                KeyStack.Children.Add(KeyRow);
                GridData.Children.Add(KeyStack);

                // GridData is the only child of Item, and Item becomes the cell's view. The
                // bindings that use Item as their source therefore see the cell's binding context.
                Item.Children.Add(GridData);
                ItemCell.View = Item;
                return ItemCell;
            }

            /// <summary>
            /// Looks up a converter by key. Resource dictionaries in parentValues are searched in
            /// their stored order and the first match wins; if none has the key, the application
            /// resources are used. The cast throws when the found value is not an IValueConverter,
            /// and the indexer on Application.Current.Resources throws when the key is absent there
            /// too.
            /// </summary>
            private global::Xamarin.Forms.IValueConverter GetConverter(string key)
            {
                object value;
                foreach (var parent in parentValues)
                {
                    var element = parent as global::Xamarin.Forms.VisualElement;
                    // A parent that is not a VisualElement, or has no Resources, is skipped
                    // without error.
                    if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                    {
                        return (global::Xamarin.Forms.IValueConverter)value;
                    }
                }
                return (global::Xamarin.Forms.IValueConverter)global::Xamarin.Forms.Application.Current.Resources[key];
            }
        }
    }
}
