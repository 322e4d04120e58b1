/*
 * Turns an incoming push notification into an alert with one "ok" button, shown through the
 * app-wide dialog service.
 */
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Models;
using System;

namespace LorreLio.AppServices
{
    public class NotificationHandlerService
    {
        private IAppNavigation NaviService { get; set; }

        public NotificationHandlerService(IAppNavigation _navi)
        {
            NaviService = _navi;
        }

        /// <summary>
        /// A notification whose Type is "message" in any letter case is always shown, even with an
        /// empty text. Any other Type, including null, is shown only when Message has visible
        /// characters.
        /// </summary>
        public void AssesNotification(PushNotification pn)
        {
            if (pn.Type?.ToLower() == "message")
            {
                ShowMessage(pn);
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(pn.Message))
                {
                    ShowMessage(pn);
                }
            }

        }

        private bool CriteriaMet()
        {
            //If user has been logged out, dont show this alert
            return App.User.Status.ActiveStatus == Status.Active;
        }

        private void ShowMessage(PushNotification notification)
        {
            // The notification's Message becomes the alert body and its Title becomes the heading.
            App.Dialogs.Alert(notification.Message, notification.Title, "ok");
        }

    }
}
