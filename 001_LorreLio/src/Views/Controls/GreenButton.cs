/*
 * Button that sets its green background and white text again after every property change, so any
 * other value assigned to those two properties is overwritten.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace LorreLio.Views.Controls
{
    /// <summary>
    /// Predefined button style
    /// </summary>
    public class GreenButton : Button
    {
        /// <inheritdoc/>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            BackgroundColor = Color.FromHex("5fbba5");
            TextColor = Color.White;
        }
    }
}
