/*
 * Renders the CustomEntry element as a native text field with no background, with its text
 * centered vertically and all of it selected whenever the field gains focus.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LorreLio.Abstracts;
using LorreLio.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace LorreLio.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control is null until the native view exists, so the styling is skipped in that
            // case.
            if (Control != null)
            {
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent); // remove bottom line border
                this.Control.Gravity = Android.Views.GravityFlags.CenterVertical; // set text to the center
                Control.SetSelectAllOnFocus(true);
            }
        }
    }
}
