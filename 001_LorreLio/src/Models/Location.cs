/*
 * Plain coordinate model holding an integer Id, longitude, latitude and altitude;
 * LocationWithAddress builds on it.
 */
using Plugin.Messaging;
using SQLite;

namespace LorreLio.Models
{
    public class Location
    {
        public int Id { get;  set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }
        public double Altitude { get; set; }
    }
}
