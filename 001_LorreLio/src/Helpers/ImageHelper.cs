/*
 * Gets a photo from the camera or the photo library through Plugin.Media and wraps it as a MyImage
 * holding its bytes, an ImageSource and the file path. GetPhoto picks the source, going straight
 * to the camera when cameraOnly is set and otherwise asking through an action sheet. PickPhoto and
 * TakePhoto each copy the media stream into a byte array with a 16 KB buffered loop. Null is
 * returned when the user cancels, the feature is unsupported, or no photo comes back. ReadFully
 * applies the same copy loop to any stream.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace LorreLio.Helpers
{
    public class ImageHelper
    {
        public static async Task<MyImage> GetPhoto(bool frontFacing = false, bool original = false, bool cameraOnly = false)
        {
            if (cameraOnly)
                return await TakePhoto(original);

            // The returned string is matched against the two button labels, so any other value,
            // such as the cancel text, falls to the default case and yields null.
            var option = await App.Dialogs.ActionSheetAsync("Select Photo", "Cancel", null,
                null, "Take Photo", "Choose from Library");
            if (string.IsNullOrEmpty(option))
                // cancel
                return null;

            // These labels must stay identical to the ones passed to the action sheet above.
            switch (option)
            {
                case "Choose from Library":
                    return await PickPhoto(original);
                case "Take Photo":
                    return await TakePhoto(original);
                default:
                    return null;
            }
        }

        private static async Task<MyImage> PickPhoto(bool originalFile = false)
        {
            // On devices that cannot pick photos this returns null rather than throwing.
            if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                return null;

            // Passing original requests the full-size image, otherwise medium; compression quality
            // is 40 in both cases.
            var photo = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
            {
                PhotoSize = originalFile ? Plugin.Media.Abstractions.PhotoSize.Full : Plugin.Media.Abstractions.PhotoSize.Medium,
                CompressionQuality = 40
            });

            // The picker gives null when the user backs out without choosing.
            if (photo == null)
                return null;

            using (var stream = photo.GetStream())
            {
                byte[] buffer = new byte[16 * 1024];
                using (MemoryStream ms = new MemoryStream())
                {
                    int read;
                    // Read returns 0 at the end of the stream, and only the bytes actually read
                    // are written, so a 40,000-byte file is copied as 16384, 16384 and 7232 bytes.
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, read);
                    }

                    return new MyImage
                    {
                        bytes = ms.ToArray(),
                        ImgSource = Xamarin.Forms.ImageSource.FromFile(photo.Path),
                        FilePath = photo.Path
                    };
                }
            }
        }

        private static async Task<MyImage> TakePhoto(bool originalFile = false)
        {
            // The plugin is initialised before its camera flags are checked.
            await Plugin.Media.CrossMedia.Current.Initialize();

            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable ||
                 !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                return null;
            }

            // Every capture uses the same file name in the "Sample" directory, with the rear
            // camera, rotation on and no metadata saved.
            var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                Directory = "Sample",
                Name = "mppImage.jpg",
                CompressionQuality = 40,
                AllowCropping = false,
                SaveMetaData = false,

                PhotoSize = originalFile ? Plugin.Media.Abstractions.PhotoSize.Full : Plugin.Media.Abstractions.PhotoSize.Medium,
                DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                RotateImage = true
            });

            if (photo == null)
                return null;

            using (var stream = photo.GetStream())
            {
                byte[] buffer = new byte[16 * 1024];
                using (MemoryStream ms = new MemoryStream())
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, read);
                    }

                    return new MyImage
                    {
                        bytes = ms.ToArray(),
                        ImgSource = Xamarin.Forms.ImageSource.FromFile(photo.Path),
                        FilePath = photo.Path
                    };
                }
            }
        }
        /// <summary>
        /// A null input yields an empty array instead of an exception.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                if (input != null)
                {
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, read);
                    }
                }

                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// The photo methods fill bytes, ImgSource and FilePath and leave Stream unset.
    /// </summary>
    public class MyImage
    {
        public byte[] bytes { get; set; }
        public Xamarin.Forms.ImageSource ImgSource { get; set; }
        public string FilePath { get; set; }
        public Stream Stream { get; set; }
    }
}
