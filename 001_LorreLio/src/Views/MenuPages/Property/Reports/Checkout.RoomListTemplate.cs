/*
 * Builds the row template for the checkout report's room list: each row shows a bound title and
 * two bound images in three equal-width grid columns. Tapping anywhere on a row runs the list's
 * ViewRoomCommand with that row's item. Assigning the template to ListView.ItemTemplate makes each
 * row created afterwards use it.
 */
using Xamarin.Forms;
using LorreLio.Views.Controls;

namespace LorreLio.Views.MenuPages.Property.Reports
{
	public partial class Checkout : BaseContentPage
	{
		private void LoadDataTemplate ()
		{
			ListView.ItemTemplate = new DataTemplate(() =>
			{
				var tapGesture = new TapGestureRecognizer();
				// The source is the ListView, so the path resolves against the list's
				// BindingContext; a row's own context is its item, which holds no such command.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewRoomCommand", source: ListView));
				// The "." path passes the whole row item, not one property, as the command
				// parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				var titleLabel = new Label {
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					VerticalTextAlignment = TextAlignment.Start,
					HorizontalTextAlignment = TextAlignment.Start,
					TextColor = Color.FromRgb(210, 210, 210),
					FontAttributes = FontAttributes.Bold
				};
				Grid.SetColumn(titleLabel, 0);
				titleLabel.SetBinding(Label.TextProperty, "Title");

				var checkInImage = new Image {
					HorizontalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(checkInImage, 1);
				checkInImage.SetBinding(Image.SourceProperty, "CheckInImage");
				// The style is looked up by resource key and is reapplied if that resource
				// changes.
				checkInImage.SetDynamicResource(VisualElement.StyleProperty, "reportImageStyle");

				var checkOutImage = new Image {
					HorizontalOptions = LayoutOptions.End
				};
				Grid.SetColumn(checkOutImage, 2);
				checkOutImage.SetBinding(Image.SourceProperty, "CheckOutImage");
				checkOutImage.SetDynamicResource(VisualElement.StyleProperty, "reportImageStyle");

				return new ViewCell {
					View = new StackLayout {
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
						GestureRecognizers = {
							tapGesture
						},
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						Children = {
							new Grid {
								// Three columns weighted 1 star each split the width evenly, so a
								// 300-unit-wide row gives each column 100 units.
								BackgroundColor = Color.White,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								VerticalOptions = LayoutOptions.FillAndExpand,
								ColumnDefinitions = {
									new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
									new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
									new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
								},
								Children = {
									titleLabel,
									checkInImage,
									checkOutImage
								}
							}
						}
					}
				};
			});
		}
	}
}
