using Xamarin.Forms;

namespace LorreLio.Abstracts
{
    /// <summary>
    /// An Entry the Android renderer draws without underline, text centred and selected on focus.
    /// </summary>
    public class CustomEntry2 : Entry
    {
    }
}
