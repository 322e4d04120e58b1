/*
 * Wraps Google Maps web APIs (geocoding, distance matrix, place autocomplete, directions) behind
 * typed async calls, and decodes encoded route polylines into map positions. Every query method
 * builds a relative resource string and hands it to GetClient, which appends the API key, sends a
 * GET against the shared base URL on a pool thread and deserializes the JSON into the requested
 * model type. A lazily created instance is exposed through Current, though the public constructor
 * also allows separate instances. DecodePolyline is static and needs none of the HTTP calls.
 */
using LorreLio.Interfaces;
using LorreLio.Models;
using LorreLio.Models.Google;
using LorreLio.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace LorreLio.Service
{
    public class GoogleService : IGoogleService
    {
        private static GoogleService _current;
        public static GoogleService Current
        {
            get
            {
                if (_current == null)
                    _current = new GoogleService();
                return _current;
            }

        }

        public GoogleService() { }
        readonly Uri baseUrl = new Uri("https://maps.googleapis.com/maps/api/");
        string key = "YOUR_GOOGLE_API_KEY";


        /// <summary>
        /// Spaces anywhere in the final resource are replaced with '+', so "geocode/json?address=1
        /// High St" is sent as "geocode/json?address=1+High+St&amp;key=...". The result is captured
        /// inside the Task.Run body and returned once that task completes.
        /// </summary>
        public async Task<T> GetClient<T>(string resource,string jsonRequest="")
        {
            T result=default(T);
           await Task.Run(async () =>
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = baseUrl;
                // The key is joined with '&', so every resource passed in must already carry a '?'
                // query.
                resource += "&key=" + key;
                HttpResponseMessage response = await client.GetAsync(resource.Replace(" ","+") );

                var strResult = response.Content.ReadAsStringAsync().Result;
                client.Dispose();
                result = JsonConvert.DeserializeObject<T>(strResult);
            });
            return result;
        }


        public async Task<string> GetAddressFromPoint(LocationWithAddress position)
        {
            // Invariant culture keeps the decimal point a '.', so 51.5 stays "51.5" rather than
            // "51,5" on a comma locale, which would split the latlng pair wrongly.
            string res = "geocode/json?latlng=" + position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + position.Longitude.ToString(CultureInfo.InvariantCulture);
            GeocodeLookUp Geolookup = await GetClient<GeocodeLookUp>(res, "");
            // Yields null when the response, its results list or the first result is missing.
            var result = Geolookup?.results?.FirstOrDefault()?.formatted_address;

            return result;
        }

        public async Task<LocationWithAddress> GetPointFromAddress(string address)
        {
            string res = "geocode/json?address=" + address;
            GeocodeLookUp Geolookup = await GetClient<GeocodeLookUp>(res, "");

            // Any status other than ZERO_RESULTS is passed to the LocationWithAddress constructor,
            // which builds the location from the lookup.
            if (Geolookup.status != "ZERO_RESULTS")
            {
                return new LocationWithAddress(Geolookup, "");
            }
            else
            {
                throw new Exception("Google returned no results");
            }
        }

        public async Task<string> GetEtaAsync(string FromAddress, string ToAddress)
        {
            var result = await GetClient<DistanceResult>($"distancematrix/json?origins={FromAddress}&destinations={ToAddress}");

            // A non-OK status such as "NOT_FOUND" is returned in place of an ETA, so callers get
            // either a duration text or a status code through the same string.
            if (!string.IsNullOrEmpty(result.status) && result.status.ToLower() != "ok")
            {
                return result.status;
            }

            // Only the first row's first element is read; a missing duration gives "N/A",
            // otherwise the text from the response.
            var ETA = (result.rows.FirstOrDefault().elements.FirstOrDefault().duration == null) ? "N/A" : result.rows.FirstOrDefault().elements.FirstOrDefault().duration.text;
            return ETA;
        }

        public async Task<GoogleAddresses> GetAddressesAsync(string search)
        {
          
                // The components filter limits address suggestions to Great Britain and the Isle
                // of Man.
                var result = await GetClient<GoogleAddresses>($"place/autocomplete/json?input={search}&types=address&components=country:GB|country:IM");
                return result;

        }

        public async Task<WayPoints> GetWayPointsAsync(string FromAddress, string ToAddress)
        {
            var result = await GetClient<WayPoints>($"directions/json?origin={FromAddress}&destination={ToAddress}");
            return result;
        }

        /// <summary>
        /// Builds an empty view model locally; no request is made.
        /// </summary>
        public AddressSearchViewModel GetAddressSearchViewModel()
        {
            var viewModel = new AddressSearchViewModel
            {
                Items = new System.Collections.ObjectModel.ObservableCollection<Prediction>()
            };
            return viewModel;
        }

        /// <summary>
        /// Decodes Google's encoded polyline format: each coordinate is a zigzag-encoded delta
        /// split into 5-bit chunks, each chunk offset by 63 into a printable character, with bit 32
        /// meaning more chunks follow. Deltas accumulate in currentLat and currentLng.
        /// </summary>
        public static List<Position> DecodePolyline(string encodedPoints)
        {
            if (string.IsNullOrEmpty(encodedPoints))
                throw new ArgumentNullException("encodedPoints");

            char[] polylineChars = encodedPoints.ToCharArray();
            int index = 0;

            int currentLat = 0;
            int currentLng = 0;
            int next5bits;
            int sum;
            int shifter;

            List<Position> result = new List<Position>();

            while (index < polylineChars.Length)
            {
                sum = 0;
                shifter = 0;
                do
                {
                    // Example: '_' is 95, 95-63=32, so its data bits are 0 and the continuation
                    // bit is set; '?' is 63, giving 0 and ending the value.
                    next5bits = (int)polylineChars[index++] - 63;
                    sum |= (next5bits & 31) << shifter;
                    shifter += 5;
                } while (next5bits >= 32 && index < polylineChars.Length);

                // Input ending straight after a latitude adds no point for that latitude.
                if (index >= polylineChars.Length)
                    break;


                // Zigzag decode: an odd sum is negative, e.g. sum 3 gives ~1 = -2, while sum 4
                // gives 2.
                currentLat += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);

                sum = 0;
                shifter = 0;

                do
                {
                    next5bits = (int)polylineChars[index++] - 63;
                    sum |= (next5bits & 31) << shifter;
                    shifter += 5;
                } while (next5bits >= 32 && index < polylineChars.Length);

                // Stops when the input runs out while the longitude still expects another chunk.
                if (index >= polylineChars.Length && next5bits >= 32)
                    break;

                currentLng += (sum & 1) == 1 ? ~(sum >> 1) : (sum >> 1);

                // Dividing by 100000 turns the accumulated integers into degrees, e.g. 3850000
                // becomes 38.5.
                result.Add(new Position(Convert.ToDouble(currentLat) / 100000.0, Convert.ToDouble(currentLng) / 100000.0));

            }

            return result;
        }
    }
}
