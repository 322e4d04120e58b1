/*
 * Shows an IconView as a native ImageView that displays the drawable named by the element's
 * Source, tinted with its Foreground colour. OnElementChanged creates the native control for the
 * first element it receives, and later Source or Foreground changes rebuild the drawable. Each
 * rebuild then tells the element that its native size may have changed.
 */
using System.ComponentModel;
using Android.Graphics.Drawables;
using LorreLio.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace IconApp.Droid.Renderers
{
  public class IconViewRenderer : ViewRenderer<IconView, Android.Widget.ImageView>
  {
    private bool _isDisposed;

    public IconViewRenderer()
    {
      AutoPackage = false;

    }

    protected override void Dispose(bool disposing)
    {
      // Only the first call reaches the base Dispose, and UpdateBitmap checks the same flag so
      // that it never touches the control afterwards.
      if (_isDisposed) return;
      _isDisposed = true;

      base.Dispose(disposing);
    }

    protected override void OnElementChanged(ElementChangedEventArgs<IconView> e)
    {
      base.OnElementChanged(e);
      if (e.NewElement == null) return;
      if (e.OldElement == null)
        SetNativeControl(new Android.Widget.ImageView(Context));

      UpdateBitmap(e.OldElement);
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnElementPropertyChanged(sender, e);

      if (e.PropertyName == IconView.SourceProperty.PropertyName)
      {
        UpdateBitmap();
        return;
      }

      if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
      {
        UpdateBitmap();
        return;
      }
    }

    private void UpdateBitmap(IconView previous = null)
    {
      if (_isDisposed) return;
      // Mutate gives this drawable its own state, so the tint and alpha set below do not leak into
      // other uses of the same resource.
      var drawable = ResourceManager.GetDrawable(Resources, Element.Source).Mutate();
      drawable.SetColorFilter(new Android.Graphics.LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
      drawable.Alpha = Element.Foreground.ToAndroid().A;
      Control.SetImageDrawable(drawable);

      ((IVisualElementController)Element).NativeSizeChanged();
    }
  }
}
