// Stand-in for the PanCardView package (not served): CardsView shows one card at a time, the view
// made from ItemTemplate for the item at SelectedIndex (its BindingContext is that item, so bindings in
// the template work headless). Controls put in its Children (indicators, arrows) follow the current
// card; the arrows are how a finger moves between cards here, as there are no swipes headless.
// CarouselView and CoverFlowView differ from it only in how the cards are drawn moving.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null,
                propertyChanged: (b, o, n) => ((CardsView)b).SourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null,
                propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());

        public static readonly BindableProperty IsCyclicalProperty =
            BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false,
                propertyChanged: (b, o, n) => ((CardsView)b).UpdateControls());

        /// <summary>
        /// Stored but read nowhere in this stub. In PanCardView it lets the user swipe a card up or
        /// down; with no swipes here it changes nothing.
        /// </summary>
        public static readonly BindableProperty IsVerticalSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsVerticalSwipeEnabled), typeof(bool), typeof(CardsView), true);

        /// <summary>
        /// Also read nowhere here. In PanCardView it chooses whether cards move left and right or
        /// up and down, which has nothing to act on without swipes.
        /// </summary>
        public static readonly BindableProperty IsHorizontalOrientationProperty =
            BindableProperty.Create(nameof(IsHorizontalOrientation), typeof(bool), typeof(CardsView), true);

        View current;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool IsCyclical { get => (bool)GetValue(IsCyclicalProperty); set => SetValue(IsCyclicalProperty, value); }
        public bool IsVerticalSwipeEnabled { get => (bool)GetValue(IsVerticalSwipeEnabledProperty); set => SetValue(IsVerticalSwipeEnabledProperty, value); }
        public bool IsHorizontalOrientation { get => (bool)GetValue(IsHorizontalOrientationProperty); set => SetValue(IsHorizontalOrientationProperty, value); }

        internal int ItemsCount => ItemsSource?.Cast<object>().Count() ?? 0;

        /// <summary>The index a move by step (-1 back, +1 on) lands on, or -1 when there is none.</summary>
        internal int IndexAfter(int step)
        {
            int count = ItemsCount, index = SelectedIndex + step;
            if (count == 0)
                return -1;
            if (IsCyclical)
                return (index % count + count) % count;
            return index >= 0 && index < count ? index : -1;
        }

        void SourceChanged(IEnumerable old, IEnumerable source)
        {
            if (old is INotifyCollectionChanged o)
                o.CollectionChanged -= OnCollectionChanged;
            if (source is INotifyCollectionChanged n)
                n.CollectionChanged += OnCollectionChanged;
            ShowCurrent();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        void ShowCurrent()
        {
            if (current != null)
                Children.Remove(current);
            current = null;
            int count = ItemsCount;
            if (count > 0 && (SelectedIndex < 0 || SelectedIndex >= count))
            {
                SelectedIndex = Math.Max(0, Math.Min(SelectedIndex, count - 1)); // shows it again
                return;
            }
            if (count > 0 && ItemTemplate != null)
            {
                var item = ItemsSource.Cast<object>().ElementAt(SelectedIndex);
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                current = template.CreateContent() as View;
                if (current != null)
                {
                    current.BindingContext = item;
                    SetLayoutFlags(current, AbsoluteLayoutFlags.All);
                    SetLayoutBounds(current, new Rectangle(0, 0, 1, 1));
                    Children.Insert(0, current);
                }
            }
            UpdateControls();
        }

        void UpdateControls()
        {
            foreach (var control in Children.OfType<Controls.ICardsViewControl>())
                control.Update(this);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            (child as Controls.ICardsViewControl)?.Update(this);
        }
    }

    public class CarouselView : CardsView
    {
    }

    public class CoverFlowView : CardsView
    {
    }
}
