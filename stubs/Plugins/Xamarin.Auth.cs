// Stand-in for the Xamarin.Auth package (not served here): the OAuth2 members FacebookPageRenderer uses. The sign-in
// web page is not rebuilt: its activity shows the address on the device's output and closes, which ends the sign-in
// as cancelled (never authenticated).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
        public Account Account { get; }
        public bool IsAuthenticated => Account != null;
    }

    public class OAuth2Authenticator
    {
        readonly string clientId, scope;
        readonly Uri authorizeUrl, redirectUrl;
        readonly string state = Guid.NewGuid().ToString("N");

        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            this.clientId = clientId; this.scope = scope; this.authorizeUrl = authorizeUrl; this.redirectUrl = redirectUrl;
        }

        public string Title { get; set; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public Task<Uri> GetInitialUrlAsync() => Task.FromResult(new Uri(authorizeUrl.AbsoluteUri + "?client_id=" + Uri.EscapeDataString(clientId)
            + "&redirect_uri=" + Uri.EscapeDataString(redirectUrl.AbsoluteUri) + "&response_type=token&scope=" + Uri.EscapeDataString(scope)
            + "&state=" + state));

        internal static readonly Dictionary<string, OAuth2Authenticator> Shown = new Dictionary<string, OAuth2Authenticator>();

        public Android.Content.Intent GetUI(Android.Content.Context context)
        {
            lock (Shown) Shown[state] = this;
            return new Android.Content.Intent(context, typeof(WebAuthenticatorActivity))
                .PutExtra("url", GetInitialUrlAsync().Result.AbsoluteUri).PutExtra("state", state);
        }

        internal void OnPageClosed() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
    }

    public class WebAuthenticatorActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Console.Out.WriteLine("[open] " + Intent?.GetStringExtra("url"));
            Finish();
            OAuth2Authenticator auth;
            lock (OAuth2Authenticator.Shown) OAuth2Authenticator.Shown.Remove(Intent?.GetStringExtra("state") ?? "", out auth);
            auth?.OnPageClosed();
        }
    }

    public class Response
    {
        readonly string text;
        internal Response(string text) { this.text = text; }
        public string GetResponseText() => text;
    }

    public class OAuth2Request
    {
        static readonly HttpClient http = new HttpClient();
        readonly string method;
        readonly Uri url;
        readonly IDictionary<string, string> parameters;
        readonly Account account;

        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            this.method = method; this.url = url; this.parameters = parameters; this.account = account;
        }

        public async Task<Response> GetResponseAsync()
        {
            var query = (parameters ?? new Dictionary<string, string>()).ToDictionary(p => p.Key, p => p.Value);
            if (account != null && account.Properties.TryGetValue("access_token", out var token)) query["access_token"] = token;
            // Parameters always go in the query string, whatever the method. The real
            // OAuth2Request sends them as a form body for POST.
            var address = url.AbsoluteUri + (query.Count == 0 ? "" : (url.Query.Length == 0 ? "?" : "&")
                + string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value))));
            using var response = await http.SendAsync(new HttpRequestMessage(new HttpMethod(method), address));
            response.EnsureSuccessStatusCode();
            return new Response(await response.Content.ReadAsStringAsync());
        }
    }
}
