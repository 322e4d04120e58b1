/*
 * Starts the server host in this process and sends it JSON requests through one HttpClient, with
 * the tests reading back whatever the host returns. Port 0 in the options leaves the choice of
 * port to the host, and Url reads Options.Port, so the BaseAddress is set only after Start has
 * run. The optional configure callback lets a test shorten the token lifetime or set the free-tier
 * property limit before the host starts.
 */
using System;
using System.Net.Http;
using System.Text;
using LorreLioServer;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorreLio.Tests
{
    /// <summary>The server replacement, started in this process on a free loopback port, with azurite for the photos.</summary>
    public sealed class Backend : IDisposable
    {
        /// <summary>
        /// Static, so every Backend in the process uses the same blob store and its BlobUrl.
        /// </summary>
        static readonly Azurite Blob = Azurite.Shared();
        readonly WebApplication app;
        readonly HttpClient http = new HttpClient();
        public ServerOptions Options { get; }
        public string Url => $"http://127.0.0.1:{Options.Port}/";

        public Backend(Action<ServerOptions> configure = null)
        {
            Options = new ServerOptions { Port = 0, BlobUrl = Blob.BlobUrl };
            // Runs before Start, so a test's changes take effect on the host being started.
            configure?.Invoke(Options);
            app = ServerHost.Start(Options);
            http.BaseAddress = new Uri(Url);
        }

        public JToken Call(HttpMethod method, string path, object body = null, string token = null)
        {
            var request = new HttpRequestMessage(method, path);
            // A null body sends no content; any other object is serialised with Json.NET.
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "text/json");
            if (token != null) request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            // Blocks on the reply and ignores its status code: an error body is parsed like any
            // other, and an empty body gives null.
            var text = http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
        }

        /// <summary>An account made as the app's sign-up does (api/user/add).</summary>
        public void Register(string email, string password = "Secret123", int userType = 1) =>
            Call(HttpMethod.Post, "api/user/add", new { Email = email, Password = password, FirstName = "Ann", LastName = "Lee", UserType = userType });

        /// <summary>A bearer token for the account, as the app's sign-in gets it (Token).</summary>
        public string Token(string email, string password = "Secret123") =>
            (string)JToken.Parse(http.PostAsync("Token", new StringContent($"grant_type=password&username={email}&password={password}")).Result
                .Content.ReadAsStringAsync().Result)["access_token"];

        public JArray Outbox() => (JArray)Call(HttpMethod.Get, "admin/outbox");

        /// <summary>
        /// Blocks until the host has stopped; a test that disposes the server early leaves the
        /// phone without a server.
        /// </summary>
        public void Dispose() => app.StopAsync().Wait();
    }
}
