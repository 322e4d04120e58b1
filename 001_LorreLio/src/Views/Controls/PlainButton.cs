/*
 * Button that sets a zero border width and grey text after every property change, so other values
 * assigned to those two properties do not last.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace LorreLio.Views.Controls
{
    /// <summary>
    /// Predefined button style
    /// </summary>
    public class PlainButton : Button
    {
        /// <inheritdoc/>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            BorderWidth = 0;
            TextColor = Color.FromHex("575757");
        }
    }
}
