/*
 * Contract for view models that set up messaging through RegisterMessaging.
 */
namespace LorreLio.Interfaces
{
    public interface IViewModel { void RegisterMessaging(); }    
}
