// Stand-in for the Xamore.Controls package (not served): the rounded Border and BorderView that the
// XAML and the report pages use. Headless there is nothing to draw, so they keep the values set on them
// and lay out their content like a ContentView.
using Xamarin.Forms;

namespace Xamore.Controls
{
    public class Border : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(Border), 0d);

        public static readonly BindableProperty IsClippedToBorderProperty =
            BindableProperty.Create(nameof(IsClippedToBorder), typeof(bool), typeof(Border), false);

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool IsClippedToBorder
        {
            get => (bool)GetValue(IsClippedToBorderProperty);
            set => SetValue(IsClippedToBorderProperty, value);
        }
    }

    public class BorderView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(BorderView), 0d);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(BorderView), 0d);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(BorderView), Color.Default);

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
