using System.Collections.Generic;

namespace LorreLio.Models.Google
{
    /// <summary>
    /// Reply of the Google geocode API; member names are the JSON field names.
    /// </summary>
    public class GeocodeLookUp
    {
        public List<GeocodeResult> results { get; set; }
        public string status { get; set; }
    }

    public class GeocodeResult
    {
        public string formatted_address { get; set; }
        public Geometry geometry { get; set; }
    }

    public class Geometry
    {
        public LatLng location { get; set; }
    }

    public class LatLng
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }
}
