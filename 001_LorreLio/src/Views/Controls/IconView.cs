using Xamarin.Forms;

namespace LorreLio.Views.Controls
{
    /// <summary>
    /// The control is used to show icons
    /// </summary>
    public class IconView : View
    {
        /// <summary>
        /// Gets or sets the icon color
        /// </summary>
        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon source
        /// </summary>
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Defaults to default(Color) and binds two-way unless a binding says otherwise.
        /// </summary>
        public static readonly BindableProperty ForegroundProperty =
          BindableProperty.Create(propertyName: "Foreground",
          returnType: typeof(Color),
          declaringType: typeof(IconView),
          defaultValue: default(Color),
          defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Source defaults to null, so an IconView with no source set has no icon to show.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
          BindableProperty.Create(propertyName: "Source",
          returnType: typeof(string),
          declaringType: typeof(IconView),
          defaultValue: null,
          defaultBindingMode: BindingMode.TwoWay);
    }
}
