// Stand-in for the Xam.Plugin.Media package (not served here): taking or picking a photo asks the device user to name
// an image file; the photo is a copy of that file in the app's Personal folder (none named, or no such file: null, as
// when the user cancels). Photos are not resized or recompressed.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Stubs;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium, Full }
    public enum CameraDevice { Rear }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public bool AllowCropping { get; set; }
        public bool SaveMetaData { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool RotateImage { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();

        class DeviceMedia : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);
            /// <summary>
            /// These are fixed at true in this stub, while the plugin reports whether the device
            /// has a camera and can take or pick photos.
            /// </summary>
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;
            public bool IsPickPhotoSupported => true;

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Receive("gallery", "Pictures", null);

            /// <summary>
            /// Only Directory and Name are used; DefaultCamera, AllowCropping, SaveMetaData and
            /// RotateImage have no effect here, while the plugin passes them on to the camera.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
                Receive("camera", System.IO.Path.Combine("Pictures", options?.Directory ?? ""), options?.Name);

            static async Task<MediaFile> Receive(string source, string folder, string name)
            {
                var from = (await DeviceInput.Ask($"[{source}] name an image file"))?.Trim();
                if (string.IsNullOrEmpty(from) || !File.Exists(from)) return null;
                var dir = AppFolder.Path(folder);
                Directory.CreateDirectory(dir);
                name = string.IsNullOrEmpty(name) ? System.IO.Path.GetFileName(from) : name;
                var to = System.IO.Path.Combine(dir, name);
                for (var n = 1; File.Exists(to); n++)
                    to = System.IO.Path.Combine(dir, $"{System.IO.Path.GetFileNameWithoutExtension(name)}_{n}{System.IO.Path.GetExtension(name)}");
                File.Copy(from, to);
                return new MediaFile(to);
            }
        }
    }
}
