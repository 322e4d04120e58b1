/*
 * Bool is 0 and the default; later members follow declared order.
 */
namespace LorreLio.Models
{
    public enum Datatype
    {
        Bool   ,
        String ,
        Number ,
        Date
    }
}
