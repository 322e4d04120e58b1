/*
 * Carries a notification's title, message, type and content strings, with an Action to run as its
 * callback.
 */
using System;

namespace LorreLio.Models
{
    public class PushNotification
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Type { get; set; }

        public string Content { get; set; }

        public Action Callback { get; set; }
    }
}
