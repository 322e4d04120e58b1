/*
 * Queries a remote address lookup service over HTTP and maps its JSON replies into AddressResult
 * records. GetAddressGroupsAsync searches by free text, GetAddressesAsync lists entries under a
 * given Container value, and GetAddressAsync retrieves one entry by Id. All three build query
 * strings and pass them to GetClient. GetClient appends the key, sends a GET against the shared
 * static baseUrl and deserializes the body.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;

namespace LorreLio.Service
{
    public class PCAService
    {
        /// <summary>
        /// Static, so changing it affects every instance, Current included. The relative resource
        /// paths in the methods below resolve against it.
        /// </summary>
        public static Uri baseUrl { get; set; } = new Uri("https://api.addressy.com/");
        string key = "YOUR_PCA_API_KEY"; 

        static PCAService _current;
        /// <summary>
        /// Created on first access and reused afterwards. The public constructor still allows
        /// separate instances.
        /// </summary>
        public static PCAService Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new PCAService();
                }
                return _current;
            }
        }

        public PCAService()
        {
        }

        /// <summary>
        /// Returns default(T) when reading or deserializing the reply throws. An exception from
        /// PostAsync itself is not caught and comes out of the await. Spaces in resource are sent
        /// as '+'.
        /// </summary>
        public async Task<T> PostClient<T>(string resource, string jsonRequest = "")
        {
            T result = default(T);
            await Task.Run(async () =>
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = baseUrl;

                    var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                    var response = await httpClient.PostAsync(resource.Replace(" ", "+"), content);

                    try
                    {
                        var json = response.Content.ReadAsStringAsync().Result;

                        httpClient.Dispose();

                        result = JsonConvert.DeserializeObject<T>(json);
                    }
                    catch (Exception)
                    {
                    }
                }
            });
            return result;
        }

        public async Task<T> GetClient<T>(string resource)
        {
            T result = default(T);
            await Task.Run(async () =>
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = baseUrl;
                    // Joining with '&' works because resource already carries a query string, as
                    // every caller here passes a path containing '?'.
                    resource = resource + "&Key=" + key;
                    // Spaces become '+', the form-encoded space, so a search for "High Street" is
                    // sent as text=High+Street.
                    var response = await httpClient.GetAsync(resource.Replace(" ", "+"));

                    try
                    {

                        var json = response.Content.ReadAsStringAsync().Result;

                        httpClient.Dispose();

                        // A read error or a body that does not fit T is swallowed and leaves
                        // result as default(T), which is null for the types used below.
                        result = JsonConvert.DeserializeObject<T>(json);


                    }
                    catch (Exception)
                    {
                    }
                }
            });
            return result;
        }

        public async Task<PCAAdresses> GetAddressGroupsAsync(string Address)
        {

            // Input shorter than five characters skips the request and returns null, not an empty
            // PCAAdresses. A null Address throws here.
            if (Address.Length < 5) { return null; }
            PCAAdresses a = new PCAAdresses();
            a.Results = await GetClient<AddressResult[]>($"Capture/Interactive/Find/v1.1/json.ws?Countries=GB&text={Address}");


            return a;
        }
        public async Task<PCAAdresses> GetAddressesAsync(string Container)
        {
            PCAAdresses a = new PCAAdresses();
            // Uses the same Find endpoint as the text search, but filters by Container instead of
            // free text.
            a.Results = await GetClient<AddressResult[]>($"Capture/Interactive/Find/v1.1/json.ws?Countries=GB&Container={Container}");


            return a;
        }



        public async Task<AddressResult> GetAddressAsync(string Id)
        {
            // Deserialized as a single AddressResult, unlike the array the Find calls request.
            var results = await GetClient<AddressResult>($"Capture/Interactive/Retrieve/v1/json.ws?id={Id}");

            return results;
        }
    }


    public class PCAAdresses
    {
        public AddressResult[] Results { get; set; }
    }

    public class AddressResult
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
        public string Highlight { get; set; }
        public string Description { get; set; }
    }

}
