/*
 * Declares an Entry subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace LorreLio.Abstracts
{
    public class RoundedEntry : Entry
    {
        public RoundedEntry()
        {
        }
    }
}
