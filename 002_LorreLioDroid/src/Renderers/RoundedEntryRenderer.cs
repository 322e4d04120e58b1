/*
 * Renders RoundedEntry as a native text field with a pill-shaped grey border, a fixed height and
 * padding, and gravity taken from the element's horizontal text alignment. The styling runs once,
 * when the renderer first gets an element. The BorderRenderer that owns the background is kept in
 * a field, so it is disposed with the renderer or when the background is rebuilt.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LorreLio.Abstracts;
using LorreLio.Droid.Renderers;
using Android.Views;


[assembly: ExportRenderer(typeof(RoundedEntry), typeof(RoundedEntryRenderer))]
namespace LorreLio.Droid.Renderers
{
    public class RoundedEntryRenderer : EntryRenderer
    {
        private BorderRenderer _renderer;
        private const GravityFlags DefaultGravity = GravityFlags.CenterVertical;

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Returning whenever an old element exists means styling is applied only on first
            // attach, not when the element is swapped.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            // UpdateTextAlighnment later replaces this gravity, so the final value comes from the
            // element's alignment.
            this.Control.Gravity = GravityFlags.CenterHorizontal;
            UpdateBackground(Element);
            UpdatePadding(Element);
            UpdateTextAlighnment(Element);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (_renderer != null)
                {
                    this._renderer.Dispose();
                    _renderer = null;
                }
            }
        }

        private void UpdateBackground(Entry entry)
        {
            // Disposing the previous BorderRenderer also disposes the drawable it handed out
            // earlier.
            if (_renderer != null)
            {
                _renderer.Dispose();
                _renderer = null;
            }

            _renderer = new BorderRenderer();
            // Border and text share one grey. The width of 1 and radius of 30 are
            // device-independent and are converted to pixels inside GetBorderBackground.
            Control.Background = _renderer.GetBorderBackground(Xamarin.Forms.Color.FromHex("#5C5C5C"), Xamarin.Forms.Color.FromHex("#e4e4e4"), 1, 30);
            Control.SetTextColor(global::Android.Graphics.Color.ParseColor("#5C5C5C"));
        }

        private void UpdatePadding(Entry entry)
        {
            this.Control.SetHeight((int)ContextExtensions.ToPixels(Forms.Context, 40));           
            // Unlike the height, these padding values are raw pixels and are not scaled by
            // density.
            Control.SetPadding(20, 10, 20, 10);
        }

        private void UpdateTextAlighnment(Entry entry)
        {
            // Vertical centering is always kept; an alignment outside the three cases leaves only
            // that.
            GravityFlags align = GravityFlags.CenterVertical;
            switch (entry.HorizontalTextAlignment)
            {
                case Xamarin.Forms.TextAlignment.Start:
                    align |= GravityFlags.Start;
                    break;

                case Xamarin.Forms.TextAlignment.Center:
                    align |= GravityFlags.CenterHorizontal;
                    break;

                case Xamarin.Forms.TextAlignment.End:
                    align |= GravityFlags.End;
                    break;
            }

            Control.Gravity = align;
        }
    }
}
