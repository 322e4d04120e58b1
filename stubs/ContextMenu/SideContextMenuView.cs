// Stand-in for the ContextMenu (ContextMenu.Forms) package (not served): SideContextMenuView shows its
// View and, swiped aside on a phone, a context menu built from ContextTemplate. Headless both are laid
// out side by side in a horizontal StackLayout, so the menu's buttons stay reachable by a tap.
// Also the Android-side renderer's Preserve, which MainActivity calls; it does nothing here.
using Xamarin.Forms;

namespace ContextMenu.Views
{
    public class SideContextMenuView : StackLayout
    {
        public static readonly BindableProperty ViewProperty =
            BindableProperty.Create(nameof(View), typeof(View), typeof(SideContextMenuView), null,
                propertyChanged: (b, o, n) => ((SideContextMenuView)b).Replace((View)o, (View)n, 0));

        public static readonly BindableProperty ContextTemplateProperty =
            BindableProperty.Create(nameof(ContextTemplate), typeof(DataTemplate), typeof(SideContextMenuView), null,
                propertyChanged: (b, o, n) => ((SideContextMenuView)b).CreateContext());

        View context;

        public SideContextMenuView()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
        }

        public View View
        {
            get => (View)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public DataTemplate ContextTemplate
        {
            get => (DataTemplate)GetValue(ContextTemplateProperty);
            set => SetValue(ContextTemplateProperty, value);
        }

        void Replace(View old, View view, int index)
        {
            if (old != null)
                Children.Remove(old);
            if (view != null)
                Children.Insert(System.Math.Min(index, Children.Count), view);
        }

        void CreateContext()
        {
            var old = context;
            context = ContextTemplate?.CreateContent() as View;
            Replace(old, context, Children.Count);
        }
    }
}

namespace ContextMenu.Droid
{
    public class ContextMenuViewRenderer
    {
        public static void Preserve()
        {
        }
    }
}
