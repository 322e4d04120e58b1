/*
 * Declares a key inventory view model whose constructor sets no state.
 */
namespace LorreLio.ViewModels
{
    public class KeyInventoryViewModel
    {
        public KeyInventoryViewModel()
        {
        }
    }
}
