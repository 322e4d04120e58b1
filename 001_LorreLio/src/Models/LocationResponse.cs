/*
 * Response model whose only member is a lowercase boolean named success.
 */
namespace LorreLio.Models
{
    public class LocationResponse
    {
        public bool success { get; set; }
    }
}
