/*
 * Runs a Facebook OAuth login when a page is rendered and passes the signed-in user's profile on
 * to the login view model. On success, a Graph request for the current user runs while a loading
 * indicator is shown. Its raw response text is then published through MessagingCenter, or an alert
 * is shown if the request fails.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LorreLio.Droid.Renderers
{
    /// <summary>
    /// This opens the Facebook OAuth login whenever the page gets a new element, not when it is
    /// torn down.
    /// </summary>
    public class FacebookPageRenderer : PageRenderer
    {
        public string FacebookAppID = "YOUR_FACEBOOK_APP_ID";

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            // A null new element means the page is being detached, so no login is started.
            if (e.NewElement == null) return;

            var activity = Context as Activity;

            // The empty string is the requested scope. The second address is the redirect the
            // authenticator watches to detect that the login has completed.
            var auth = new OAuth2Authenticator(FacebookAppID, "", new Uri("https://m.facebook.com/dialog/oauth/"), new Uri("http://www.facebook.com/connect/login_success.html"));
            auth.Completed += (sender, eventArgs) =>
            {
                // A cancelled or failed login leaves IsAuthenticated false, and nothing further
                // happens.
                if(eventArgs.IsAuthenticated)
                {
                    App.Dialogs.ShowLoading();

                    var request = new OAuth2Request("GET", new Uri("https://graph.facebook.com/me"), null, eventArgs.Account);
                    request.GetResponseAsync().ContinueWith(t => {
                        // The loading indicator is hidden on both paths, so it does not stay on
                        // screen.
                        if(t.IsFaulted)
                        {
                            Console.WriteLine("Error: " + t.Exception.InnerException.Message);                                                                                        
                            App.Dialogs.HideLoading();
                            App.Dialogs.AlertAsync("We could not log you in at this time, please try again");
                        }
                        else
                        {
                            string fbData = t.Result.GetResponseText();
                            
                            MessagingCenter.Send(ViewModelLocator.Login, LorreLio.Helpers.Messages.FacebookLoginCompleted, fbData);
                            App.Dialogs.HideLoading();
                        }
                    });
                }
            };
            auth.Title = "";
            // Wait blocks the UI thread until the URL is ready.
            auth.GetInitialUrlAsync().Wait();
            var intent = auth.GetUI(activity);
            activity.StartActivity(intent);
        }
    }
}
