/*
 * Declares a utility inventory view model whose constructor sets no state.
 */
namespace LorreLio.ViewModels
{
    public class UtilityInventoryViewModel
    {
        public UtilityInventoryViewModel()
        {
        }
    }
}
