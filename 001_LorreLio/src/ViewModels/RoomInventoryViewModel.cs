/*
 * Declares a room inventory view model whose constructor sets no state.
 */
namespace LorreLio.ViewModels
{
    public class RoomInventoryViewModel
    {
        public RoomInventoryViewModel()
        {
        }
    }
}
