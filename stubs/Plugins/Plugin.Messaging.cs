// Stand-in for the Xam.Plugins.Messaging package (not served here): sending an email hands it to the device's mail
// app, shown as one line on the device's output.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public interface IEmailMessage
    {
        string Subject { get; }
        string Message { get; }
        bool IsHtml { get; }
        List<string> Recipients { get; }
    }

    public class EmailMessageBuilder
    {
        readonly EmailMessage message = new EmailMessage();
        public EmailMessageBuilder Subject(string subject) { message.Subject = subject; return this; }
        public EmailMessageBuilder BodyAsHtml(string html) { message.Message = html; message.IsHtml = true; return this; }
        public IEmailMessage Build() => message;

        class EmailMessage : IEmailMessage
        {
            public string Subject { get; set; }
            public string Message { get; set; }
            public bool IsHtml { get; set; }
            public List<string> Recipients { get; } = new List<string>();
        }
    }

    public interface IEmailTask
    {
        bool CanSendEmailBodyAsHtml { get; }
        void SendEmail(IEmailMessage email);
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new DeviceMessaging();

        class DeviceMessaging : IMessaging, IEmailTask
        {
            public IEmailTask EmailMessenger => this;
            public bool CanSendEmailBodyAsHtml => true;
            public void SendEmail(IEmailMessage email) =>
                Console.Out.WriteLine($"[email] to {string.Join(", ", email.Recipients)}: {email.Subject}");
        }
    }

    // Android-side members.
    public class EmailSettings
    {
        /// <summary>Android: only e-mail apps may take the message.</summary>
        public bool UseStrictMode { get; set; }
    }

    public class Settings
    {
        public EmailSettings Email { get; } = new EmailSettings();
    }

    public static class SettingsExtensions
    {
        static readonly Settings settings = new Settings();
        /// <summary>
        /// Every call returns one shared Settings object, and nothing in this stub reads
        /// Email.UseStrictMode, unlike the plugin, where it changes which apps Android offers.
        /// </summary>
        public static Settings Settings(this IMessaging messaging) => settings;
    }
}
