/*
 * Caches downloaded images as Base64 strings in Xamarin.Essentials Preferences, keyed by the image
 * URL or another string. SaveIfNotOnDisk downloads through a shared HttpClient only when the key
 * is absent and stores the bytes via SaveToDisk, reporting failures to App Center instead of
 * throwing. Readers get an ImageSource or raw bytes decoded from the stored string, and UpdateKey
 * moves an entry to a new key.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.IO;

namespace LorreLio.Service
{
    public static class ImageService
    {
        private static readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Fixed preference keys for the user's header and photo images.
        /// </summary>
        public const string LocalUserHeaderImage = "UserHeaderImage";
        public const string LocalUserPhotoImage = "UserPhotoImage";

        public static async Task SaveIfNotOnDisk(string imageUrl)
        {
            // Presence of the key alone counts as cached; the stored content is not checked.
            if (!CheckExists(imageUrl))
            {
                try
                {
                    // save image to disk
                    var image = await DownloadImage(imageUrl);
                    SaveToDisk(imageUrl, image);
                }
                catch (Exception ex)
                {
                    // Catches the https rejection from DownloadImage as well as network errors;
                    // nothing is saved and the caller sees no exception.
                    Crashes.TrackError(ex);
                }
            }
        }
        private static Task<byte[]> DownloadImage(string imageUrl)
        {
            // Surrounding whitespace is ignored and the scheme is compared case-insensitively.
            if (!imageUrl.Trim().StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("iOS and Android Require Https");
            }
            return _client.GetByteArrayAsync(imageUrl);
        }

        public static void SaveToDisk(string imageFileName, byte[] imageBytes)
        {
            // Null bytes leave any existing entry untouched.
            if (imageBytes != null)
            {
                Preferences.Set(imageFileName, Convert.ToBase64String(imageBytes));
            }
        }

        public static void UpdateKey(string oldKey,string newKey)
        {
            if (!Preferences.ContainsKey(oldKey))
                return;
            var val = Preferences.Get(oldKey, string.Empty);
            // An empty or whitespace value is treated as absent and stays under the old key.
            if (string.IsNullOrWhiteSpace(val))
                return;
            Preferences.Set(newKey, val);
            Preferences.Remove(oldKey);
        }
        private static bool CheckExists(string imageFileName)
        {
            return Preferences.ContainsKey(imageFileName);
        }


        public static void RemoveFromDisk(string imageFileName)
        {
            if(CheckExists(imageFileName))
            {
                Preferences.Remove(imageFileName);
            }
        }

        public static ImageSource GetFromDisk(string imageFileName)
        {
            var imageAsBase64String = Preferences.Get(imageFileName, string.Empty);

            if (string.IsNullOrWhiteSpace(imageAsBase64String))
            {
                return null;
            }

            // Base64 decoding runs inside the stream factory, each time the image source opens the
            // stream.
            return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imageAsBase64String)));
        }

        public static byte[] GetBytesFromDisk(string imageFileName)
        {
            var imageAsBase64String = Preferences.Get(imageFileName, string.Empty);

            if (string.IsNullOrWhiteSpace(imageAsBase64String))
            {
                return null;
            }

            return Convert.FromBase64String(imageAsBase64String);
        }
    }
}
