/*
 * Declares a catalogue of public static string fields whose values mostly repeat the field's own
 * name, so each can act as an identifier. Three fields instead hold sentences of user-facing text:
 * GeneralError, SelectPhotoError and SyncSuccess. Nothing here sends, reads or subscribes to these
 * values; the class only names them. The fields are static but neither readonly nor const, so any
 * code can reassign one at run time, and every later reader then sees the new value.
 */
namespace LorreLio.Helpers
{
    public partial class Messages
    {
        /// <summary>
        /// Does nothing. Every field is static, so an instance carries no state of its own.
        /// </summary>
        public Messages()
        {
        }

        /// <summary>
        /// Where the value equals the field name, a string value alone tells which field it came
        /// from. The exceptions are fields that share a value, such as AddRoom and AddContact.
        /// </summary>
        public static string ShowMenu = "ShowMenu";

        public static string MenuItemChangedAwards = "MenuItemChangedAwards";

        public static string MenuItemChangedProfilePage = "MenuItemChangedProfilePage";

        public static string DashBoardItemClicked = "DashBoardItemClicked";

        public static string EditProperty = "EditProperty";

        public static string AddProperty = "AddProperty";

        /// <summary>
        /// SubNavTabClicked and its four report-specific variants are five different strings.
        /// Matching on the general value does not match any of the specific ones.
        /// </summary>
        public static string SubNavTabClicked = "SubNavTabClicked";

        public static string SubNavTabClickedCheckin = "SubNavTabClickedCheckin";

        public static string SubNavTabClickedCheckout = "SubNavTabClickedCheckout";

        public static string SubNavTabClickedInspection = "SubNavTabClickedInspection";

        public static string SubNavTabClickedWearAndTear = "SubNavTabClickedWearAndTear";

        public static string AddNewPayment = "AddNewPayment";

        public static string DeletePayment = "DeletePayment";

        public static string PaymentMethodSelected = "PaymentMethodSelected";

        public static string LoginLoaded = "LoginLoaded";

        public static string LoginCompleted = "LoginCompleted";

        public static string LoginCompletedFastLoad = "LoginCompletedFastLoad";

        public static string FacebookLoginCompleted = "FacebookLoginCompleted";

        public static string AlreadyLoggedIn = "AlreadyLoggedIn";

        public static string PushNotificationReceived = "PushNotificationReceived";

        public static string NewTripAlertLoaded = "NewTripAlertLoaded";

        public static string NewTripAlertInfo = "NewTripAlertInfo";

        public static string NewTripSelectedGoToMap = "NewTripSelectedGoToMap";

        public static string NewTripStarted = "NewTripStarted";

        public static string TripAccepted = "TripAccepted";

        public static string NewTripsPageLoaded = "NewTripsPageLoaded";

        public static string NewTripSelected = "NewTripSelected";

        public static string NewAddItem = "NewAddItem";

        public static string NewAddItemCompleted = "NewAddItemCompleted";

        public static string HistoryTripClicked = "HistoryTripClicked";

        public static string HistoryItemsClicked = "HistoryItemsClicked";

        public static string HistoryPageLoaded = "HistoryPageLoaded";

        public static string HistoryDetailsImageView = "HistoryDetailsImageView";

        public static string StartAddressFocused = "StartAddressFocused";

        public static string EndAddressFocused = "EndAddressFocused";

        public static string StartAddressEntered = "StartAddressEntered";

        public static string EndAddressEntered = "EndAddressEntered";

        public static string LeaveComment = "LeaveComment";

        public static string CommentLeft = "CommentLeft";

        public static string PromoPageLoaded = "PromoPageLoaded";

        public static string HelpPageClicked = "HelpPageClicked";

        public static string ChangeBackgroundMonitoringState = "ChangeBackgroundMonitoringState";

        public static string MonitorTripInBackground = "MonitorTripInBackground";

        public static string SlideInNextStage = "SlideInNextStage";

        public static string SlideInPreviousStage = "SlideInPreviousStage";

        public static string DriverDetailsEntered = "DriverDetailsEntered";

        public static string DriverToggleStyle = "DriverToggleStyle";

        public static string CalculateCostOfTrip = "CalculateCostOfTrip";

        public static string RemovePinsAndRoute = "RemovePinsAndRoute";

        public static string AppResumed = "AppResumed";

        public static string ConnectionChanged = "ConnectionChanged";

        public static string RoomAdded = "RoomAdded";

        public static string PropertySynced = "PropertySynced";

        public static string AddressTextChanged = "AddressTextChanged";

        public static string PropertyArchived = "PropertyArchived";

        public static string PropertyUpdated = "PropertyUpdated";

        public static string RoomTypeChanged = "RoomTypeChanged";

        public static string EditRoom = "EditRoom";

        /// <summary>
        /// AddRoom holds EditRoom's value rather than its own name, so the two cannot be told apart
        /// by value. Anything comparing a string against EditRoom also matches AddRoom.
        /// </summary>
        public static string AddRoom = "EditRoom";

        public static string RoomSaved = "RoomSaved";

        public static string EditContact = "EditContact";

        /// <summary>
        /// AddContact likewise holds EditContact's value, so the two are interchangeable wherever
        /// only the string is compared.
        /// </summary>
        public static string AddContact = "EditContact";

        public static string ContactSaved = "ContactSaved";

        public static string ChargeAdded = "ChargeAdded";

        /// <summary>
        /// CheckIn, CheckOut and Inspection each have FromDraft and Created companions, and
        /// WearAndTear has Images and Created. All of these values are distinct.
        /// </summary>
        public static string CheckIn = "CheckIn";

        public static string CheckInFromDraft = "CheckInFromDraft";

        public static string CheckInCreated = "CheckInCreated";

        public static string CheckOut = "CheckOut";

        public static string CheckOutFromDraft = "CheckOutFromDraft";

        public static string CheckOutCreated = "CheckOutCreated";

        public static string Inspection = "Inspection";

        public static string InspectionFromDraft = "InspectionFromDraft";

        public static string InspectionCreated = "InspectionCreated";

        public static string WearAndTear = "WearAndTear";

        public static string WearAndTearImages = "WearAndTearImages";

        public static string WearAndTearCreated = "WearAndTearCreated";

        public static string GeneratePDF = "GeneratePDF";

        public static string DownloadPDF = "DownloadPDF";

        public static string GeneratePDFLoaded = "GeneratePDFLoaded";

        public static string SyncPushToAPI = "SyncPushToAPI";

        public static string UpdateReports = "UpdateReports";

        public static string TenantEmailReport = "TenantEmailReport";

        public static string LandlordEmailReport = "LandlordEmailReport";

        public static string AgentsEmailReport = "AgentsEmailReport";

        public static string ShortcutsToggled = "ShortcutsToggled";

        public static string DisplayShortcuts = "DisplayShortcuts";

        /// <summary>
        /// GeneralError and SelectPhotoError hold full sentences rather than identifiers. Editing
        /// their text changes what is displayed, not any identifier match.
        /// </summary>
        public static string GeneralError = "Oops! Something went wrong, please try again.";

        public static string SelectPhotoError = "Oops! Something went wrong trying to get your photo. Please try again";

        /// <summary>
        /// SyncSuccess is also display text, although it sits among identifier fields whose values
        /// equal their names.
        /// </summary>
        public static string SyncSuccess = "Data synced successfully.";

        public static string DeleteDatabase = "DeleteDatabase";

        public static string SyncProgress = "SyncProgress";

        public static string FocusTextSupplier = "FocusTextSupplier";

        public static string FocusTextNotes = "FocusTextNotes";

        public static string FocusPicker = "FocusPicker";

        public static string ScrollToPosition = "ScrollToPosition";

        public static string DashboardAppeared = "DashboardAppeared";

        public static string AppointmentsAppeared = "AppointmentsAppeared";

        public static string DoSearch = "DoSearch";

    }



}
