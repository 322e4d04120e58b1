// Stand-in for the Android host (Mono.Android, AndroidX): runtime, OS, resources, views, widgets, graphics and media
// members that 002_LorreLioDroid calls. Headless: nothing draws; drawing members are no-ops.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Java.IO
{
    public class FileNotFoundException : System.IO.IOException { public FileNotFoundException(string message) : base(message) { } }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Host hook (not Android): offer an unhandled exception to the handlers; true if one handled it.</summary>
        public static bool HostRaise(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static class ResourceIdManager { public static void UpdateIdValues() { } }
}

namespace Android.Util
{
    public static class Log
    {
        // logcat stands in as standard error, so the screen output on standard out stays clean.
        public static int Debug(string tag, string msg) { Console.Error.WriteLine($"D/{tag}: {msg}"); return 0; }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed values (density 3, 1080 by 1920 pixels) unless set, whereas Android
        /// reads them from the real display.
        /// </summary>
        public float Density { get; set; } = 3f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Lollipop = 21, Q = 29, R = 30, S = 31, Tiramisu = 33 }
    /// <summary>
    /// Always reports API 33 in this stub, so every version check takes the newest branch.
    /// </summary>
    public static class Build { public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu; } }
    [Flags] public enum WakeLockFlags { Partial = 1, Full = 26, AcquireCausesWakeup = 268435456, OnAfterRelease = 536870912 }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            public void Acquire() => IsHeld = true;
            public void Release() => IsHeld = false;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        /// <summary>
        /// Throws for every id in this stub, whereas Android returns the drawable when the id
        /// exists.
        /// </summary>
        public Drawable GetDrawable(int id) => throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        public AssetFileDescriptor(Java.IO.FileDescriptor fd, long startOffset, long length) { FileDescriptor = fd; StartOffset = startOffset; Length = length; }
        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long StartOffset { get; }
        public long Length { get; }
    }

    /// <summary>The package's assets: headless, the files under the folder HostRoot (default "Assets" beside the program).</summary>
    public class AssetManager : Java.Lang.Object
    {
        public static string HostRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = System.IO.Path.Combine(HostRoot, fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(), 0, new FileInfo(path).Length);
        }
    }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { Null = 0, ClassText = 1, TextFlagNoSuggestions = 524288 }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object { }
}

namespace Android.Views
{
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024 }
    [Flags] public enum SoftInput { StateHidden = 2, AdjustResize = 16, AdjustPan = 32 }
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80,
        Start = 8388611, End = 8388613
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public class ContextThemeWrapper : ContextWrapper { }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        internal void DispatchGlobalLayout(View view) => GlobalLayout?.Invoke(view, EventArgs.Empty);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context?.Resources;
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        public ViewGroup Parent { get; internal set; }
        public View RootView => Parent == null ? this : Parent.RootView;
        public int Height { get; private set; }
        public void SetBackgroundColor(Color color) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void Layout(int l, int t, int r, int b) { Height = b - t; ViewTreeObserver.DispatchGlobalLayout(this); }
        public void RequestLayout() { }
        /// <summary>
        /// Reports the full screen here, whereas Android leaves out the system bars and any visible
        /// soft keyboard.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var m = Context.Resources.DisplayMetrics;
            outRect.Right = m.WidthPixels; outRect.Bottom = m.HeightPixels;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public void AddView(View child) { _children.Add(child); child.Parent = this; }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams { public MarginLayoutParams(int width, int height) : base(width, height) { } }
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public interface ISurfaceHolder { void AddCallback(ISurfaceHolderCallback callback); }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context) { }
        public ISurfaceHolder Holder { get; } = new NoSurface();
        // Headless there is no surface, so callbacks are never called.
        class NoSurface : ISurfaceHolder { public void AddCallback(ISurfaceHolderCallback callback) { } }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public GravityFlags Gravity { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public void SetSelectAllOnFocus(bool selectAllOnFocus) { }
        public void SetTextColor(Color color) { }
        public void SetHeight(int pixels) { }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }
    public class ImageView : View { public ImageView(Context context) : base(context) { } public void SetImageDrawable(Drawable drawable) { } }
    public class VideoView : SurfaceView { public VideoView(Context context) : base(context) { } }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public new class LayoutParams : ViewGroup.MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
    }
}

namespace Android.Graphics
{
    public enum Format { Unknown = 0, Rgba8888 = 1, Rgb565 = 4 }

    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(byte r, byte g, byte b, byte a) { _argb = a << 24 | r << 16 | g << 8 | b; }
        public byte A => (byte)(_argb >> 24);
        public static Color Transparent => new Color(0);
        public static implicit operator int(Color c) => c._argb;

        /// <summary>#RRGGBB or #AARRGGBB, as Android's Color.parseColor.</summary>
        public static Color ParseColor(string colorString)
        {
            // Android's parseColor also accepts color names such as "red"; this stub rejects them
            // with the same exception.
            if (colorString == null || colorString.Length is not (7 or 9) || colorString[0] != '#') throw new ArgumentException("Unknown color");
            var v = Convert.ToUInt32(colorString.Substring(1), 16);
            return new Color((int)(colorString.Length == 7 ? v | 0xFF000000 : v));
        }
    }

    public class Rect : Java.Lang.Object { public int Left, Top, Right, Bottom; }
    public class ColorFilter : Java.Lang.Object { }
    public class LightingColorFilter : ColorFilter { public LightingColorFilter(int mul, int add) { } }
    /// <summary>
    /// Returns true but records no rotation, so later uses of the matrix see no change.
    /// </summary>
    public class Matrix : Java.Lang.Object { public bool PreRotate(float degrees) => true; }

    /// <summary>Headless bitmap: keeps the encoded bytes it was decoded from; there is no codec, so nothing is re-encoded.</summary>
    public class Bitmap : Java.Lang.Object
    {
        byte[] _encoded;
        internal Bitmap(byte[] encoded) { _encoded = encoded; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public void Recycle() => _encoded = null;

        /// <summary>
        /// Android crops to the given region and applies the matrix; this stub copies the source's
        /// encoded bytes whole and only sets the reported size.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) =>
            new Bitmap(source._encoded) { Width = width, Height = height };

        /// <summary>
        /// The format and quality are ignored: the original encoded bytes are written, whereas
        /// Android re-encodes.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (_encoded == null) throw new InvalidOperationException("Can't compress a recycled bitmap");
            stream.Write(_encoded, 0, _encoded.Length);
            return true;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(), Png = new CompressFormat(), Webp = new CompressFormat();
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>
        /// Copies the bytes without decoding them, so Width and Height stay 0 and invalid data
        /// still gives a bitmap, whereas Android returns null for it.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) => new Bitmap(data[offset..(offset + length)]);
        public class Options : Java.Lang.Object { public bool InPurgeable { get; set; } }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int Alpha { get; set; } = 255;
        public virtual Drawable Mutate() => this;
        public void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class GradientDrawable : Drawable
    {
        public void SetColor(int argb) { }
        public void SetCornerRadius(float radius) { }
        public void SetStroke(int width, int color) { }
    }
}

namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

    /// <summary>Headless: no EXIF reader, so every attribute reads as its default.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public ExifInterface(string filename) { if (!File.Exists(filename)) throw new Java.IO.FileNotFoundException(filename); }
        public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
    }

    /// <summary>Headless player: keeps its state, plays nothing.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        public bool IsPlaying { get; private set; }
        public bool Looping { get; set; }
        /// <summary>
        /// Always 0 here, whereas Android reports the prepared video's size.
        /// </summary>
        public int VideoWidth => 0;
        public int VideoHeight => 0;
        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) { }
        public void SetDisplay(Android.Views.ISurfaceHolder sh) { }
        public void Prepare() { }
        public void Start() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
        public void Reset() => IsPlaying = false;
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => HostHooks.CheckSelfPermission(context, permission);
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            HostHooks.RequestPermissions(activity, permissions, requestCode);
    }
}

namespace AndroidX.Fragment.App { public class FragmentActivity : Android.App.Activity { } }
namespace AndroidX.AppCompat.App { public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity { } }
