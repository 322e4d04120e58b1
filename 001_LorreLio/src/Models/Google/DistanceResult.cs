using System.Collections.Generic;

namespace LorreLio.Models.Google
{
    /// <summary>
    /// Reply of the Google distance matrix API: one row per origin, one element per destination.
    /// </summary>
    public class DistanceResult
    {
        public string status { get; set; }
        public List<DistanceRow> rows { get; set; }
    }

    public class DistanceRow
    {
        public List<DistanceElement> elements { get; set; }
    }

    public class DistanceElement
    {
        public Duration duration { get; set; }
    }

    public class Duration
    {
        public string text { get; set; }
    }
}
