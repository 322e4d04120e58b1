/*
 * Signature pad with a fixed white background, grey captions and lines, black strokes and a 200
 * height request. It takes the tap lock when it gains focus and releases it when it loses focus,
 * through the ITapLockMixin extension calls.
 */
using Xamarin.Forms;
using SignaturePad.Forms;
using LorreLio.Interfaces;

namespace LorreLio.Views.Controls
{
    /// <summary>
    /// Extends SignaturePadView with app specific stylings
    /// </summary>
    public class CustomSignaturePad : SignaturePadView, ITapLockMixin
    {
        public CustomSignaturePad()
        {
            BackgroundColor = Color.FromHex("#fff");
            CaptionText = "Sign above the line";
            CaptionTextColor = Color.FromHex("#9f9f9f");
            ClearText = "Clear";
            ClearTextColor = Color.FromHex("#9f9f9f");
            PromptText = "  ";
            PromptTextColor = Color.FromHex("#9f9f9f");
            SignatureLineColor = Color.FromHex("#9f9f9f");
            StrokeColor = Color.Black;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HeightRequest = 200;

            // Android strokes are drawn 3 wide, every other platform uses 2.
            if (Device.RuntimePlatform == Device.Android)
                StrokeWidth = 3;
            else
                StrokeWidth = 2;


            // These handlers pair each focus gain with a release on focus loss, keeping the lock's
            // acquire and release balanced.
            Focused += CustomSignaturePad_Focused;
            Unfocused += CustomSignaturePad_Unfocused;
        }

        /// <summary>
        /// Explicit implementation, so the mixin state is reachable only through an ITapLockMixin
        /// reference.
        /// </summary>
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        private void CustomSignaturePad_Unfocused(object sender, FocusEventArgs e)
        {
            this.ReleaseTapLock();
        }

        private void CustomSignaturePad_Focused(object sender, FocusEventArgs e)
        {
            this.AcquireTapLock();
        }
    }
}
