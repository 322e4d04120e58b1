// Stand-in for the XLabs.Platform package (not served here): the types the Android head names (DroidSetup registers
// MediaPicker as IMediaPicker; nothing resolves it, so they have no members).
namespace XLabs.Platform.Device
{
    public interface IDevice { }
}

namespace XLabs.Platform.Services.Media
{
    public interface IMediaPicker { }

    public class MediaPicker : IMediaPicker { }
}
