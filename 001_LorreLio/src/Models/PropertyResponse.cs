/*
 * Holds a sync result: error text, success flag and local property count.
 */
namespace LorreLio.Models
{
    public class PropertyResponse
    {
        public string Errors { get; set; }
        public bool Success { get; set; }
        public int NumberOfLocalProperties { get; set; }
    }
}
