using Xamarin.Forms;

namespace LorreLio.Abstracts
{
    /// <summary>
    /// A Picker the Android renderer draws without background, text centred.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
