// Stand-in for the Xamarin.Forms.PancakeView package (not served): a ContentView with rounded corners,
// a drop shadow and a border. Headless nothing is drawn, so it keeps the values set on it and lays out
// its content like a ContentView.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty ShadowProperty =
            BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView), null);

        public static readonly BindableProperty BorderProperty =
            BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null);

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public DropShadow Shadow
        {
            get => (DropShadow)GetValue(ShadowProperty);
            set => SetValue(ShadowProperty, value);
        }

        public Border Border
        {
            get => (Border)GetValue(BorderProperty);
            set => SetValue(BorderProperty, value);
        }
    }

    public class DropShadow : BindableObject
    {
        public float BlurRadius { get; set; }
        public Color Color { get; set; }
        public Point Offset { get; set; }
        public float Opacity { get; set; }
    }

    public class Border : BindableObject
    {
        public Color Color { get; set; }
    }
}
