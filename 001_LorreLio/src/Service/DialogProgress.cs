/*
 * Pairs a percentage value with a title text for progress reporting.
 */
namespace LorreLio.Service
{
    public class DialogProgress
    {
        public int Percent { get; set; }
        public string Title { get; set; }
    }
}
