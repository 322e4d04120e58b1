// Stand-in for the PanCardView package's controls (not served): the indicators (one Frame per card,
// styled SelectedIndicatorStyle for the current card and UnselectedIndicatorStyle for the others) and
// the arrows that move the parent CardsView back or on by one card when tapped.
using Xamarin.Forms;

namespace PanCardView.Controls
{
    internal interface ICardsViewControl
    {
        void Update(CardsView view);
    }

    public class IndicatorsControl : StackLayout, ICardsViewControl
    {
        public static readonly BindableProperty SelectedIndicatorStyleProperty =
            BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null,
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).Refresh());

        public static readonly BindableProperty UnselectedIndicatorStyleProperty =
            BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null,
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).Refresh());

        public static readonly BindableProperty HidesForSingleIndicatorProperty =
            BindableProperty.Create(nameof(HidesForSingleIndicator), typeof(bool), typeof(IndicatorsControl), false,
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).Refresh());

        public IndicatorsControl()
        {
            Orientation = StackOrientation.Horizontal;
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(.5, 1, -1, -1));
        }

        public Style SelectedIndicatorStyle { get => (Style)GetValue(SelectedIndicatorStyleProperty); set => SetValue(SelectedIndicatorStyleProperty, value); }
        public Style UnselectedIndicatorStyle { get => (Style)GetValue(UnselectedIndicatorStyleProperty); set => SetValue(UnselectedIndicatorStyleProperty, value); }
        public bool HidesForSingleIndicator { get => (bool)GetValue(HidesForSingleIndicatorProperty); set => SetValue(HidesForSingleIndicatorProperty, value); }

        void Refresh()
        {
            if (Parent is CardsView view)
                Update(view);
        }

        void ICardsViewControl.Update(CardsView view) => Update(view);

        void Update(CardsView view)
        {
            int count = view.ItemsCount;
            Children.Clear();
            for (int i = 0; i < count; i++)
                Children.Add(new Frame { WidthRequest = 10, HeightRequest = 10, Padding = 0, Style = i == view.SelectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle });
            IsVisible = count > 1 || count == 1 && !HidesForSingleIndicator;
        }
    }

    public abstract class ArrowControl : ContentView, ICardsViewControl
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ArrowControl), null,
                propertyChanged: (b, o, n) => ((ArrowControl)b).image.Source = (ImageSource)n);

        readonly Image image = new Image();
        readonly int step;

        protected ArrowControl(int step, double x)
        {
            this.step = step;
            Content = image;
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(x, .5, -1, -1));
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                int index = (Parent as CardsView)?.IndexAfter(step) ?? -1;
                if (index >= 0)
                    ((CardsView)Parent).SelectedIndex = index;
            };
            image.GestureRecognizers.Add(tap);
        }

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

        void ICardsViewControl.Update(CardsView view) => IsVisible = view.IndexAfter(step) >= 0;
    }

    public class LeftArrowControl : ArrowControl
    {
        public LeftArrowControl() : base(-1, 0)
        {
        }
    }

    public class RightArrowControl : ArrowControl
    {
        public RightArrowControl() : base(1, 1)
        {
        }
    }
}
