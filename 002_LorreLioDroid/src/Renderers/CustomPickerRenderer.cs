/*
 * Renders CustomPicker as a native picker with a transparent background and horizontally centered
 * text.
 */
using LorreLio.Abstracts;
using LorreLio.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]
namespace LorreLio.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // The styling runs only once the native control exists; a null Control skips it.
            if (Control != null)
            {
                this.Control.Gravity = Android.Views.GravityFlags.CenterHorizontal;
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
