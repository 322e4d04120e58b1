/*
 * Builds a rounded, optionally stroked background drawable from Forms colors and from sizes in
 * device-independent units. Each instance owns at most one drawable. A new request disposes the
 * previous drawable and Dispose releases the current one, so callers should not keep an earlier
 * drawable after asking for a new one.
 */
using System;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Xamarin.Forms.Color;

namespace LorreLio.Droid.Renderers
{
    public class BorderRenderer : IDisposable
    {
        private GradientDrawable _background;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_background != null)
                {
                    _background.Dispose();
                    _background = null;
                }
            }
        }

        public Drawable GetBorderBackground(Color borderColor, Color backgroundColor, float borderWidth, float borderRadius)
        {
            if (_background != null)
            {
                _background.Dispose();
                _background = null;
            }

            // Negative sizes clamp to 0 and Color.Default becomes transparent, so unset element
            // properties draw nothing.
            borderWidth = borderWidth > 0 ? borderWidth : 0;
            borderRadius = borderRadius > 0 ? borderRadius : 0;
            borderColor = borderColor != Color.Default ? borderColor : Color.Transparent;
            backgroundColor = backgroundColor != Color.Default ? backgroundColor : Color.Transparent;

            // ToPixels scales by display density: a width of 1 and a radius of 30 at density 2
            // give 2 and 60 pixels.
            var strokeThickness = ContextExtensions.ToPixels(Forms.Context, borderWidth);
            var cornerRadius = ContextExtensions.ToPixels(Forms.Context, borderRadius);

            _background = new GradientDrawable();
            _background.SetColor(backgroundColor.ToAndroid());

            if (cornerRadius > 0)
            {
                _background.SetCornerRadius(cornerRadius);
            }

            // A stroke is added only with a visible color and a positive width. The int cast
            // truncates, so a 0.5-pixel width passes the check but is set as 0.
            if (borderColor != Color.Transparent && strokeThickness > 0)
            {
                _background.SetStroke((int)strokeThickness, borderColor.ToAndroid());
            }

            return _background;
        }
    }
}
