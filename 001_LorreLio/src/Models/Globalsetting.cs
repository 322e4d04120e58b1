namespace LorreLio.Models
{
    /// <summary>
    /// One key/value entry of the server's global settings.
    /// </summary>
    public class Globalsetting
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
