/*
 * Exposes app preferences as static properties, each backed by one string key in the CrossSettings
 * store. Reads return a typed default when the key is absent, and writes add or overwrite the
 * stored value immediately. The password alone goes through Xamarin.Essentials SecureStorage, and
 * the pending alert list is kept as one JSON string. No caching is done, so every get reads the
 * store again.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace LorreLio.Helpers
{
    public static class Settings
    {

        #region Setting Constants


        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        private const string UserNameKey = "user_name";
        private const string PasswordKey = "password";
        private const string ExpiresKey = "expires";
        private const string TokenKey = "token";

        private static readonly string UserNameDefault = string.Empty;
        private static readonly string PasswordDefault = string.Empty;
        private static readonly string ExpiresDefault = string.Empty;
        private static readonly string TokenDefault = string.Empty;

        private static readonly bool DriverModeDefault = false;
        private const string DriverModeKey = "driver_mode";

        private const string DevicePushTokenKey = "device_push_token";
        private static readonly string DevicePushTokenDefault = string.Empty;

        private const string PendingTripAlertIdsKey = "pending_trip_alerts";
        /// <summary>
        /// This one list object is handed back by every read that finds nothing stored, so all such
        /// callers share the same instance.
        /// </summary>
        private static readonly List<Models.PushNotification> PendingTripAlertIdsDefault = new List<Models.PushNotification>();

        private const string StripeCustomerIdKey = "stripe_customer_id";
        private static readonly string StripeCustomerIdDefault = string.Empty;

        private const string PreferredPaymentMethodIdKey = "prefered_payment_method_identifier_id";
        private static readonly string PreferredPaymentMethodIdDefault = string.Empty;

        private const string PreferredPaymentMethodLast4Key = "prefered_payment_method_last4_id";
        private static readonly string PreferredPaymentMethodLast4Default = string.Empty;

        #endregion


        /// <summary>
        /// Resolved on each access rather than stored, so every property reads the current settings
        /// implementation.
        /// </summary>
        public static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Properties

        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        public static string Token
        {
            get
            {
                return AppSettings.GetValueOrDefault(TokenKey, TokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(TokenKey, value);
            }
        }

        public static string UserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserNameKey, UserNameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserNameKey, value);
            }
        }

        public static string Password
        {
            get
            {
                // Blocks the calling thread until the secure-storage read completes; a missing
                // entry comes back null and becomes the empty default.
                return SecureStorage.GetAsync(PasswordKey).Result ?? PasswordDefault;
            }
            set
            {
                // A null value is stored as an empty string, and the call waits for the
                // asynchronous write to finish before returning.
                SecureStorage.SetAsync(PasswordKey, value ?? PasswordDefault).Wait();
            }
        }

        public static string Expires
        {
            get
            {
                return AppSettings.GetValueOrDefault(ExpiresKey, ExpiresDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ExpiresKey, value);
            }
        }

        public static bool DriverMode
        {
            get
            {
                return AppSettings.GetValueOrDefault(DriverModeKey, DriverModeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DriverModeKey, value);
            }
        }

        public static string DevicePushToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(DevicePushTokenKey, DevicePushTokenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DevicePushTokenKey, value);
            }
        }

        public static List<Models.PushNotification> PendingTripAlerts
        {
            get
            {
                // With no stored key the empty string is deserialized, which yields null and falls
                // back to the shared default list. Edits made to a returned list stay in memory
                // only; they persist once the list is assigned back through the setter.
                return JsonConvert.DeserializeObject<List<Models.PushNotification>>(AppSettings.GetValueOrDefault(PendingTripAlertIdsKey, string.Empty)) ?? PendingTripAlertIdsDefault;
            }
            set
            {
                // The whole list is serialized and replaces the previous value. Assigning null
                // stores the JSON text null, which reads back as the default list.
                AppSettings.AddOrUpdateValue(PendingTripAlertIdsKey, JsonConvert.SerializeObject(value));
            }
        }

        public static string StripeCustomerId
        {
            get
            {
                return AppSettings.GetValueOrDefault(StripeCustomerIdKey, StripeCustomerIdDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(StripeCustomerIdKey, value);
            }
        }

        public static string PreferedPaymentMethodId
        {
            get
            {
                return AppSettings.GetValueOrDefault(PreferredPaymentMethodIdKey, PreferredPaymentMethodIdDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PreferredPaymentMethodIdKey, value);
            }
        }

        public static string PreferedPaymentMethodLast4
        {
            get
            {
                return AppSettings.GetValueOrDefault(PreferredPaymentMethodLast4Key, PreferredPaymentMethodLast4Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PreferredPaymentMethodLast4Key, value);
            }
        }
        #endregion
    }
}
