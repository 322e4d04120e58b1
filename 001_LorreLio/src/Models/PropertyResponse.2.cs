namespace LorreLio.Models
{
    /// <summary>
    /// Result of a property request: a success flag, error text and a count of local properties.
    /// </summary>
    public class PropertyResponse
    {
        public bool Success { get; set; }
        public string Errors { get; set; }
        public int NumberOfLocalProperties { get; set; }
    }
}
