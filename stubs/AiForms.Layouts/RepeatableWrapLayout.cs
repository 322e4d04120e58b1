// Stand-in for the AiForms.Layouts package (not served): RepeatableWrapLayout makes one child per
// ItemsSource item from ItemTemplate (kept in step with an INotifyCollectionChanged source) and runs
// ItemTapCommand with the item when a child is tapped. Headless there is no measuring to wrap by, so the
// children sit in one horizontal StackLayout row, Spacing apart.
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    /// <summary>
    /// Derives from StackLayout, whereas the package's RepeatableWrapLayout derives from the
    /// package's WrapLayout, so only StackLayout's layout properties exist on this class.
    /// </summary>
    public class RepeatableWrapLayout : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeatableWrapLayout), null,
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).SourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeatableWrapLayout), null,
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).Rebuild());

        public static readonly BindableProperty ItemTapCommandProperty =
            BindableProperty.Create(nameof(ItemTapCommand), typeof(ICommand), typeof(RepeatableWrapLayout), null);

        public RepeatableWrapLayout()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ICommand ItemTapCommand { get => (ICommand)GetValue(ItemTapCommandProperty); set => SetValue(ItemTapCommandProperty, value); }

        void SourceChanged(IEnumerable old, IEnumerable source)
        {
            if (old is INotifyCollectionChanged o)
                o.CollectionChanged -= OnCollectionChanged;
            if (source is INotifyCollectionChanged n)
                n.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    if (ItemTapCommand?.CanExecute(item) == true)
                        ItemTapCommand.Execute(item);
                };
                view.GestureRecognizers.Add(tap);
                Children.Add(view);
            }
        }
    }
}
