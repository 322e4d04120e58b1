/*
 * Compile-time settings for a messaging hub client: a sender ID, a listen-access connection string
 * and the hub name.
 */
namespace LorreLio.Droid
{
    public static class Constants
    {
        public const string SenderID = "<your-sender-id>";

        public const string ListenConnectionString = "Endpoint=sb://messaging-ns.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<your-shared-access-key>";

        public const string NotificationHubName = "<your-hub-name>";
    }
}
