/*
 * Sends DELETE, GET, POST and PUT requests to the app's API and turns each JSON response body into
 * an object of the caller's type T. Each call builds its own HttpClient, points it at the base URL
 * from baseUrl() and adds a bearer header when Settings.Token has a value. The static IsDev flag
 * chooses between the staging and production URLs for every instance. It can be switched on by a
 * matching token POST, so the choice affects every later request. DELETE, GET and POST retry
 * failed attempts, while PUT tries once.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using LorreLio.Helpers;
using Newtonsoft.Json;
using Settings = LorreLio.Helpers.Settings;
using Microsoft.AppCenter.Crashes;
using System.Text;

namespace LorreLio.Service
{
    public class RestService : Interfaces.IRestService
    {

        /// <summary>
        /// Static, so setting it on one instance sends every later request from any instance to
        /// App.ApiUrlStaging.
        /// </summary>
        public static bool IsDev { get; set; }
        /// <summary>
        /// Set the first time baseUrl() sees IsDev true; nothing in this class reads it for any
        /// other purpose.
        /// </summary>
        public static bool DevWarningDisplayed { get; set; }

        /// <summary>
        /// Reads IsDev on each call, so a client created after IsDev changes uses the new host.
        /// </summary>
        public Uri baseUrl()
        {
            if (!DevWarningDisplayed && IsDev)
            {
                DevWarningDisplayed = true;
            }

            if (IsDev)
            {
                return App.ApiUrlStaging;
            } else
            {
            return App.ApiUrl;
            }
        }

        //Delete Client

        public async Task<T> DeleteClient<T>(string resource, string jsonRequest = "")
        {

            T result = default(T);
            // The request runs inside Task.Run, and its outcome reaches the caller through the
            // captured result variable.
            await Task.Run(async () =>
            {
                await Task.Delay(0);
                bool hasReponse = false;
                var count = 0;
                // Loops until a body is read and deserialized. Each failure is reported to App
                // Center Crashes and then retried.
                while (!hasReponse)
                {
                    count++;
                    try
                    {
                        HttpClient client = new HttpClient();
                        client.BaseAddress = baseUrl();
                        // Without a stored token the request goes out with no Authorization
                        // header.
                        if (!String.IsNullOrWhiteSpace(Settings.Token))
                        {
                            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Settings.Token);

                        }

                        // A non-success status code does not throw here, so an error body is still
                        // handed to the deserializer.
                        var response = await client.DeleteAsync(resource);

                        var json = response.Content.ReadAsStringAsync().Result;

                        client.Dispose();

                        result = JsonConvert.DeserializeObject<T>(json);
                        hasReponse = true;
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);

                        // count is raised before each try. Attempts 1 to 4 are logged and retried,
                        // and attempt 5 rethrows, so there are at most five tries.
                        if (count > 4)
                            throw e;
                        
                    }
                }
                // This check sits outside the loop, so a null result, such as a body of JSON null,
                // throws at once without a retry. For a non-nullable value type T the test is
                // never true.
                if (result == null)
                    throw new Exception("Result is null within DeleteClient");

            });
            return result;
        }

        //Get Client
        public async Task<T> GetClient<T>(string resource, string jsonRequest = "")
        {

            T result = default(T);
            await Task.Run(async () =>
            {
                await Task.Delay(0);
                bool hasReponse = false;
                var count = 0;
                // Uses the same five-attempt retry and logging as DeleteClient.
                while (!hasReponse)
                {
                    count++;
                    try
                    {
                        HttpClient client = new HttpClient();
                        client.BaseAddress = baseUrl();

                        if (!String.IsNullOrWhiteSpace(Settings.Token))
                        {
                            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Settings.Token);

                        }

                        var response = await client.GetAsync(resource);

                        var json = response.Content.ReadAsStringAsync().Result;

                        client.Dispose();
                        result = JsonConvert.DeserializeObject<T>(json);
                        hasReponse = true;
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);

                        if (count > 4)
                            throw e;
                       
                    }
                }
                // As in DeleteClient, a null result throws only after the retry loop has finished.
                if (result == null)
                    throw new Exception("Result is null in GetClient");


            });
            return result;
        }

            //Post Client
            public async Task<T> PostClient<T>(string resource, string jsonRequest = "")
            {

            T result = default(T);

            await Task.Run(async () =>
            {
                await Task.Delay(0);
                bool hasReponse = false;
                var count = 0;
                while (!hasReponse)
                {
                    count++;
                    try
                    {
                        HttpClient client = new HttpClient();

                        // A "Token" request whose body contains that mail domain sets IsDev before
                        // baseUrl() is read. That request and every later one then use staging.
                        if (resource == "Token" && jsonRequest.Contains("@mailinator.com"))
                        {
                            IsDev = true;
                        }

                        client.BaseAddress = baseUrl();

                        if (!String.IsNullOrWhiteSpace(Settings.Token))
                        {
                            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Settings.Token);

                        }
                        // The JSON string is sent as the body with the "text/json" media type.
                        StringContent content = new StringContent(jsonRequest, Encoding.UTF8, "text/json");
                        var response = await client.PostAsync(resource, content);

                        var json = response.Content.ReadAsStringAsync().Result;

                        client.Dispose();

                        result = JsonConvert.DeserializeObject<T>(json);
                        hasReponse = true;
                    }
                    catch(Exception e)
                    {
                        Crashes.TrackError(e);

                        // Uses the same limit of five attempts as the other retrying methods.
                        if (count > 4)
                            throw e;
                    }
                }
                if (result == null)
                    throw new Exception("Result is null within PostClient");

            });
            return result;
        }

        //Put Client

        public async Task<T> PutClient<T>(string resource, string jsonRequest = "")
        {

            T result = default(T);
            await Task.Run(async () =>
            {
                // Makes a single attempt with no retry loop, and exceptions reach the caller
                // without being passed to Crashes.
                HttpClient client = new HttpClient();

                client.BaseAddress = baseUrl();

                if (!String.IsNullOrWhiteSpace(Settings.Token))
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Settings.Token);
                }
                StringContent content = new StringContent(jsonRequest, Encoding.UTF8, "text/json");

                var response = await client.PutAsync(resource, content);

                var json = response.Content.ReadAsStringAsync().Result;

                client.Dispose();

                result = JsonConvert.DeserializeObject<T>(json);

                // A null deserialized result becomes an exception, just as in the other methods.
                if (result == null)
                    throw new Exception("Result is null within PutClient");

            });
            return result;
        }


    }
}
