/*
 * Active is 0 and the default value; Offline is 1.
 */
namespace LorreLio.Models
{
    public enum Status
    {
        Active,
        Offline
    }
}
