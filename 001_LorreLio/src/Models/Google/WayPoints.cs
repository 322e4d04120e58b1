using System.Collections.Generic;

namespace LorreLio.Models.Google
{
    /// <summary>
    /// Reply of the Google directions API; overview_polyline.points is what
    /// GoogleService.DecodePolyline reads.
    /// </summary>
    public class WayPoints
    {
        public string status { get; set; }
        public List<Route> routes { get; set; }
    }

    public class Route
    {
        public Polyline overview_polyline { get; set; }
    }

    public class Polyline
    {
        public string points { get; set; }
    }
}
