/*
 * Fetches active drivers and sends or reads location records through the injected IRestService,
 * and computes the great-circle distance between two coordinates. The REST methods pass Rest's
 * typed results straight back to the caller. Distance needs no network or shared state: it only
 * uses the private degree and radian converters.
 */
using LorreLio.Interfaces;
using LorreLio.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorreLio.Service
{
    public class MapService : IMapService
    {
        /// <summary>
        /// Set only by the constructor, and every REST method below calls through it, so it has to
        /// be non-null before any of them runs.
        /// </summary>
        IRestService Rest { get; set; }
        public MapService(IRestService _rest)
        {
            Rest = _rest;
        }

        public async Task<List<User>> GetDriversAsync()
        {
            var result = await Rest.GetClient<List<User>>("api/driver/getactive");

            return result;
        }

        public async Task<LocationResponse> UpdateLocation(Location loc)
        {
            // The location is serialized to a JSON string here, so Rest gets a ready body instead
            // of the object.
            var result = await Rest.PutClient<LocationResponse>("api/location/updatecurrentlocation", JsonConvert.SerializeObject(loc));

            return result;
        }

        public async Task<Location> GetLocation(string driverId)
        {
            var result = await Rest.PutClient<Location>("api/location/getcurrentlocation");

            return result;
        }

        public enum DistanceUnit
        {
            Miles, Kilometers, NauticalMiles
        }

        /// <summary>
        /// Results scale with the arc between the points, and Miles is the default. For example,
        /// two points one degree apart on the same meridian give a central angle of one degree and
        /// come out near 69.09 miles.
        /// </summary>
        public double Distance(double lat1, double lon1, double lat2, double lon2, DistanceUnit unit = DistanceUnit.Miles)
        {
            double theta = lon1 - lon2;
            // Spherical law of cosines: the cosine of the central angle between the two points.
            // Identical points give 1, or just past it by rounding, so it is capped there and Acos returns 0.
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            dist = Math.Acos(Math.Min(dist, 1));
            dist = rad2deg(dist);
            // Degrees of arc times 60 nautical miles per degree, times 1.1515 statute miles per
            // nautical mile, gives about 69.09 miles per degree. The branches below turn 69.09
            // miles into about 111.19 km or 60.0 nautical miles.
            dist = dist * 60 * 1.1515;
            if (unit == DistanceUnit.Kilometers)
            {
                dist = dist * 1.609344;
            }
            else if (unit == DistanceUnit.NauticalMiles)
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }

        private double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }
    }
}
