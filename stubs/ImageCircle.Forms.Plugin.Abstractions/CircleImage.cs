// Stand-in for the ImageCircle (Xam.Plugins.Forms.ImageCircle) package (not served): CircleImage is an
// Image drawn in a circle; headless it is a plain Image. Also the Android-side renderer's Init, which
// MainActivity calls; with no renderer to register it does nothing.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}

namespace ImageCircle.Forms.Plugin.Droid
{
    public class ImageCircleRenderer
    {
        public static void Init()
        {
        }
    }
}
