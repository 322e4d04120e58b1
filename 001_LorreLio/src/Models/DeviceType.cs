/*
 * Android is 0 and the default; reordering renumbers the rest.
 */
namespace LorreLio.Models
{
    public enum DeviceType
    {
        Android         ,
        Apple           ,
        WindowsPhone    ,
        WindowsUniversal
    }
}
