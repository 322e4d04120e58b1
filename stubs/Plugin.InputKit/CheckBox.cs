// Stand-in for the Plugin.InputKit package (not served): its CheckBox, a box with a caption that a tap
// toggles. Headless it is a horizontal StackLayout holding a Label for the box ("[x]" / "[ ]") and one
// for Text, with a TapGestureRecognizer that toggles IsChecked (a two-way bindable).
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public enum CheckType { Box }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), null,
                propertyChanged: (b, o, n) => ((CheckBox)b).caption.Text = (string)n);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default,
                propertyChanged: (b, o, n) => ((CheckBox)b).caption.TextColor = (Color)n);

        public static readonly BindableProperty BoxBackgroundColorProperty =
            BindableProperty.Create(nameof(BoxBackgroundColor), typeof(Color), typeof(CheckBox), Color.Default,
                propertyChanged: (b, o, n) => ((CheckBox)b).box.BackgroundColor = (Color)n);

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CheckBox)b).Update());

        /// <summary>
        /// Type is stored but never read, and Box is the only value, so the box always shows as
        /// "[x]" or "[ ]"; in Plugin.InputKit, CheckType has further styles that change how the box
        /// is drawn.
        /// </summary>
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box);

        readonly Label box = new Label { Text = "[ ]" };
        readonly Label caption = new Label();

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(box);
            Children.Add(caption);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color BoxBackgroundColor { get => (Color)GetValue(BoxBackgroundColorProperty); set => SetValue(BoxBackgroundColorProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public CheckType Type { get => (CheckType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        void Update() => box.Text = IsChecked ? "[x]" : "[ ]";
    }
}
