/*
 * Renders CustomEntry2 as a borderless native text field with fully centered text. It selects its
 * contents on focus unless its input type is exactly the no-suggestions flag.
 */
using LorreLio.Abstracts;
using LorreLio.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry2), typeof(CustomEntryRenderer2))]
namespace LorreLio.Droid.Renderers
{
    using Android.Content;
    using Android.Views.InputMethods;


    public class CustomEntryRenderer2 : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                this.Control.SetBackgroundColor(Android.Graphics.Color.Transparent); // remove bottom line border
                this.Control.Gravity = Android.Views.GravityFlags.CenterVertical; // set text to the center
                // This overrides the vertical-only gravity set just above, so the text is centered
                // both ways.
                this.Control.Gravity = Android.Views.GravityFlags.Center;
                // Equals compares the whole InputType value, so a type that combines other flags
                // with no-suggestions still gets select-all.
                if (!Control.InputType.Equals(Android.Text.InputTypes.TextFlagNoSuggestions))
                    Control.SetSelectAllOnFocus(true);
            }
        }
    }
}
