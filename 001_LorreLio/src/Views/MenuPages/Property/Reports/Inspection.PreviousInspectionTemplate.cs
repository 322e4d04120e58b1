/*
 * Builds in code the item template for one previous-inspection group. The view stacks a header
 * box, then a row of condition and cleanliness rating boxes whose visibility comes from a
 * converter applied to "Group", then a notes box, then a cover-flow photo carousel with page
 * indicators. CreateInspectionGroupTemplate wraps CreateInspectionGroupView in a DataTemplate, so
 * each item gets its own view tree whose bindings resolve against that item. The static helpers
 * CreateRow, CreateRatingRow and CreateBox share three grey colors so that boxes and their text
 * match. FindResource looks a key up on the page first, then application-wide, and returns null if
 * neither has it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Autofac;

using LorreLio.Abstracts;
using LorreLio.Models;
using LorreLio.ViewModels;
using LorreLio.Helpers;

using PanCardView;
using PanCardView.Controls;
using Xamore.Controls;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Inspection : BaseContentPage
    {
        /// <summary>
        /// The header and notes labels use the same fill as their boxes, so the label background
        /// does not show as a separate patch.
        /// </summary>
        private static readonly Color BoxBackgroundColor = Color.FromHex("#EBEBEB");
        private static readonly Color BoxTextColor = Color.FromHex("#959595");
        private static readonly Color CaptionTextColor = Color.FromHex("#9F9F9F");

        /// <summary>
        /// The DataTemplate holds the factory delegate rather than a built view, so
        /// CreateInspectionGroupView runs again for every item displayed.
        /// </summary>
        private DataTemplate CreateInspectionGroupTemplate()
        {
            return new DataTemplate(CreateInspectionGroupView);
        }

        private object CreateInspectionGroupView()
        {
            var container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(50, 10),
                Margin = new Thickness(20),
                Spacing = 20
            };

            // Header
            var headerLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = BoxBackgroundColor,
                TextColor = BoxTextColor,
                Margin = new Thickness(20, 0)
            };
            headerLabel.SetBinding(Label.TextProperty, "PreviousInspectionHeader");
            var headerStack = CreateRow();
            headerStack.Children.Add(headerLabel);
            container.Children.Add(CreateBox(LayoutOptions.Center, headerStack));

            // Condition and cleanliness
            var ratings = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // If the converter key is not found, FindResource returns null and the cast still
            // succeeds, so the Binding is created with no converter.
            ratings.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Group", converter: (IValueConverter)FindResource("GeneralInventoryReportVisibility")));
            // Both rating boxes use FillAndExpand, so the horizontal row hands its spare width out
            // between the two.
            ratings.Children.Add(CreateBox(LayoutOptions.FillAndExpand, CreateRatingRow("Condition", "ConditionImage")));
            ratings.Children.Add(CreateBox(LayoutOptions.FillAndExpand, CreateRatingRow("Cleanliness", "CleanlinessImage")));
            container.Children.Add(ratings);

            // Notes
            var notesLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = BoxBackgroundColor,
                TextColor = BoxTextColor
            };
            notesLabel.SetBinding(Label.TextProperty, "Notes");
            var notesStack = CreateRow();
            notesStack.Children.Add(notesLabel);
            container.Children.Add(CreateBox(LayoutOptions.FillAndExpand, notesStack));

            // Photos
            var photoCarousel = new CoverFlowView
            {
                StyleId = "PhotoCarousel",
                IsVisible = true,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                IsVerticalSwipeEnabled = false,
                IsCyclical = false,
                IsHorizontalOrientation = true,
                ItemTemplate = CreatePhotoTemplate()
            };
            // Each entry in PhotoUrls is rendered through CreatePhotoTemplate, and IsCyclical
            // false stops a swipe past the last photo from wrapping back to the first.
            photoCarousel.SetBinding(CardsView.ItemsSourceProperty, "PhotoUrls");

            var indicators = new IndicatorsControl
            {
                Margin = new Thickness(20),
                SelectedIndicatorStyle = (Style)FindResource("ActiveIndicator"),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                UnselectedIndicatorStyle = (Style)FindResource("InactiveIndicator")
            };
            // The indicators are added as a child of the carousel rather than of container, so
            // they are laid out together with the cards.
            photoCarousel.Children.Add(indicators);
            container.Children.Add(photoCarousel);

            return container;
        }

        private static StackLayout CreateRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// imagePath is a binding path on the item's context, not a file path, while caption is
        /// shown as literal text.
        /// </summary>
        private static StackLayout CreateRatingRow(string caption, string imagePath)
        {
            var row = CreateRow();
            row.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = caption,
                TextColor = CaptionTextColor
            });
            var image = new Image();
            image.SetBinding(Image.SourceProperty, imagePath);
            row.Children.Add(image);
            return row;
        }

        /// <summary>
        /// HeightRequest 30 minus 10 of padding at the top and 10 at the bottom leaves about 10
        /// units for content, and because IsClippedToBorder is set false, taller content is not cut
        /// off at the rounded edge.
        /// </summary>
        private static Border CreateBox(LayoutOptions horizontalOptions, View content)
        {
            var box = new Border
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 30,
                BackgroundColor = BoxBackgroundColor,
                Padding = new Thickness(10),
                HorizontalOptions = horizontalOptions
            };
            // The literal 10d makes the value passed through SetValue, which takes object, a boxed
            // double instead of a boxed int.
            box.SetValue(Border.CornerRadiusProperty, 10d);
            box.SetValue(Border.IsClippedToBorderProperty, false);
            box.Content = content;
            return box;
        }

        /// <summary>
        /// Page resources are checked first, so a page key shadows an application key with the same
        /// name, and the null checks handle a page or app that has no dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
	}
}
