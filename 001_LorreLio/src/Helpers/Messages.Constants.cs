/*
 * Holds string keys for Xamarin.Forms MessagingCenter messages, such as the key EditRoom sends
 * with the new-item text. A message reaches only subscribers registered under the same string
 * value, so each constant's value, not its field name, is what must match.
 */
using System.Diagnostics.CodeAnalysis;

namespace LorreLio.Helpers
{
    public partial class Messages
    {
        /// <summary>
        /// The value differs from the field name, so subscribers must listen for "NewMessage" to
        /// receive this message.
        /// </summary>
        public const string NewListAdded = "NewMessage";

        public const string SelectedImageChanged = "SelectedImageChanged";

        public const string ToggleSidebar = "ToggleSidebar";

        public const string NewNavSidebar = "NewNavSidebar";

        public const string SidebarIsActive = "SidebarIsActive";

        public const string UpdatedForYou = "UpdatedForYou";

        public const string SelectedProperty = "SelectedProperty";

        public const string NewMemberToGroup = "NewMemberToGroup";

        public const string UpdatedGuestChat = "UpdatedGuestChat";

        public const string GoHome = "GoHome";

        public const string GetCoordinates = "GetCoordinates";

        public const string NewCoordinates = "NewCoordinates";

        public const string ReloadMessages = "ReloadMessages";

        public const string ResetPanels = "ResetPanels";

        public const string MoveToNext = "MoveToNext";

        public const string OpenDetail = "OpenDetail";

        public const string Logout = "Logout";

        public const string Login = "Login";

        public const string ShowLoadingIndicator = "ShowLoadingIndicator";

        public const string SendAccessToken = "SendAccessToken";

        /// <summary>
        /// The value carries a "Send" prefix that the field name lacks.
        /// </summary>
        public const string MicrosoftUpdate = "SendMicrosoftUpdate";
    }
}
