/*
 * Extends Location with an address and converts between the Position types of the maps library and
 * the Geolocator plugin, plus a geocode lookup result. Lookups go through GoogleService.Current:
 * GetAddressFromPoint turns a point into an address, and GetPointFromAddress turns an address into
 * a point. Most reverse lookups run on a background task that writes Address when it finishes. A
 * read made right after construction, or right after the getter starts a lookup, can therefore
 * still see the earlier value. Zero latitude and longitude mark an unset point, which NotNull
 * checks.
 */
using System;
using Xamarin.Forms.Maps;

namespace LorreLio.Models
{
    public class LocationWithAddress : Location
    {
        /// <summary>
        /// Backing field for Address; the setter writes it directly, with no lookup.
        /// </summary>
        string address;

        /// <summary>
        /// When the field is null or empty, this starts a background reverse lookup and returns the
        /// current empty value at once; only a later read sees the address that the task stored.
        /// </summary>
        public string Address { get {
                if(string.IsNullOrEmpty(address))
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        address = await Service.GoogleService.Current.GetAddressFromPoint(this);
                        return address;
                    });
                return address; 

                    
            } set => address = value; }

        /// <summary>
        /// Leaves the point at 0,0, which NotNull reports as unset.
        /// </summary>
        public LocationWithAddress()
        {
            Latitude = 0;
            Longitude = 0;

        }

        public LocationWithAddress(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Uses invariant formatting, e.g. "51.5,-0.12", whatever the device's culture.
        /// </summary>
        public string LatLongString => $"{Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

        /// <summary>
        /// Copies the coordinates and the given address; with getOtherPartOfAddress set, a
        /// background reverse lookup later replaces that address.
        /// </summary>
        public LocationWithAddress( Location location, string address = "", bool getOtherPartOfAddress = false)
        {
            Latitude = location.Latitude;
            Longitude = location.Longitude;
            Address = address;
            if (getOtherPartOfAddress)
                System.Threading.Tasks.Task.Run(async () =>
                {
                    Address = await Service.GoogleService.Current.GetAddressFromPoint(this);
                });
        }

        /// <summary>
        /// Reads coordinates and formatted_address from the first entry of results, so the lookup
        /// must hold at least one result.
        /// </summary>
        public LocationWithAddress(Google.GeocodeLookUp location, string address = "", bool getOtherPartOfAddress = false)
        {
            Latitude = location.results[0].geometry.location.lat;
            Longitude = location.results[0].geometry.location.lng;
            Address = location.results[0].formatted_address;
            if (getOtherPartOfAddress)
                System.Threading.Tasks.Task.Run(async () =>
                {
                    Address = await Service.GoogleService.Current.GetAddressFromPoint(this);
                });
        }

        public LocationWithAddress(Position location, string address = "", bool getOtherPartOfAddress = false)
        {
            Latitude = location.Latitude;
            Longitude = location.Longitude;
            Address = address;
            if (getOtherPartOfAddress)
                System.Threading.Tasks.Task.Run(async () =>
                {
                    Address = await Service.GoogleService.Current.GetAddressFromPoint(this);
                   
                });
        }

        public LocationWithAddress(Plugin.Geolocator.Abstractions.Position location, string address = "", bool getOtherPartOfAddress = false)
        {
            Latitude = location.Latitude;
            Longitude = location.Longitude;
            Address = address;
            if (getOtherPartOfAddress)
                System.Threading.Tasks.Task.Run(async () =>
                {
                    Address = await Service.GoogleService.Current.GetAddressFromPoint(this);
                });
        }

        /// <summary>
        /// With the flag set, this waits synchronously on GetPointFromAddress and copies its
        /// coordinates; without it, latitude and longitude stay 0.
        /// </summary>
        public LocationWithAddress(string address, bool getOtherPartOfAddress = false)
        {
            Address = address;
            if(getOtherPartOfAddress)
            {
                var returned = Service.GoogleService.Current.GetPointFromAddress(address).Result;
                Longitude = returned.Longitude;
                Latitude = returned.Latitude;

            }
        }

        /// <summary>
        /// Builds a Xamarin.Forms.Maps Position from the latitude and longitude.
        /// </summary>
        public Position GetXamarinPosition()
        {
            return new Position(Latitude, Longitude);
        }

        /// <summary>
        /// Builds a Geolocator plugin Position holding only latitude and longitude.
        /// </summary>
        public Plugin.Geolocator.Abstractions.Position GetGooglePosition()
        {
            return new Plugin.Geolocator.Abstractions.Position
            {
                Latitude = Latitude,
                Longitude = Longitude
            };


        }

        /// <summary>
        /// Awaits the reverse lookup, stores the result in Address and returns it.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetAddressAsync()
        {
            Address = await LorreLio.Service.GoogleService.Current.GetAddressFromPoint(this);
            return Address;
        }

        /// <summary>
        /// True only when both values are nonzero, so (0, -0.12) returns false and counts as unset.
        /// </summary>
        public bool NotNull()
        {
            
            return (Latitude!=0 && Longitude!=0);
        }
    }
}
