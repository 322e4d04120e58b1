/*
 * Replaces the Android renderer for every Xamarin.Forms Button, so each button's native control
 * gets one fixed background colour.
 */
using System.ComponentModel;
using LorreLio.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

// register the renderer
[assembly: ExportRenderer(typeof(Button), typeof(CustomButtonRenderer))]
namespace LorreLio.Droid.Renderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Runs after the base handler on each property change, so any BackgroundColor set on
            // the Button is overwritten by this colour.
            Control.SetBackgroundColor(Color.FromHex("#5fbba5").ToAndroid());
        }
    }
}
