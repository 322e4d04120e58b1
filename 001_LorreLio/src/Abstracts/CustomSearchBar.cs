/*
 * Declares a SearchBar subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace LorreLio.Abstracts
{
    public class CustomSearchBar : SearchBar
    {
        public CustomSearchBar()
        {
        }
    }
}
