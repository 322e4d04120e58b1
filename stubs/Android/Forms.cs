// Stand-in for Xamarin.Forms.Platform.Android (the Android part of Xamarin.Forms 5.0.0.2662): Forms.Init with headless
// platform services, ExportRendererAttribute, FormsAppCompatActivity and the renderer base classes. Not the real thing:
// renderers compile and register, nothing draws; the app's lifecycle follows the activity's as on Android.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }

    public static class Forms
    {
        static string[] s_flags;

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            if (s_flags != null) return;
            if (IsInitialized) throw new InvalidOperationException($"{nameof(SetFlags)} must be called before {nameof(Init)}");
            s_flags = (string[])flags.Clone();
        }

        /// <summary>Headless: the UI thread is the thread calling Init; its SynchronizationContext receives BeginInvokeOnMainThread.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            var services = new HeadlessPlatformServices(activity, SynchronizationContext.Current);
            Device.PlatformServices = services;
            Device.PlatformInvalidator = services;
            Device.Info = new HeadlessDeviceInfo(activity);
            if (IsInitialized) return;
            Log.Listeners.Add(new DelegateLogListener((c, m) => System.Diagnostics.Trace.WriteLine(m, c)));
            Device.SetFlags(s_flags ?? new string[0]);
            Ticker.SetDefault(null);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
            // Fixed to Phone here, whereas Xamarin.Forms picks Tablet or Phone from the screen's
            // size.
            Device.SetIdiom(TargetIdiom.Phone);
            // Fixed to left-to-right here, whereas Xamarin.Forms takes the layout direction from
            // the context's configuration.
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    class HeadlessPlatformServices : IPlatformServices, IPlatformInvalidate
    {
        static readonly HttpClient s_http = new HttpClient();
        static readonly HashSet<Timer> s_timers = new HashSet<Timer>();
        readonly Context _context;
        readonly SynchronizationContext _ui;

        public HeadlessPlatformServices(Context context, SynchronizationContext ui) { _context = context; _ui = ui; }

        public bool IsInvokeRequired => _ui != null && SynchronizationContext.Current != _ui;
        /// <summary>
        /// Always Light in this stub, whereas Xamarin.Forms reads the night mode from the context's
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            if (_ui == null) action(); else _ui.Post(_ => action(), null);
        }

        public Ticker CreateTicker() => new HeadlessTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Unlike Xamarin.Forms, which returns the hex MD5 of the input here, this stub returns the
        /// SHA-256 hex from GetHash, so the result is 64 characters rather than 32.
        /// </summary>
        public string GetMD5Hash(string input) => GetHash(input);
        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
            NamedSize.Subtitle => 16, _ => 14,
        };

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                Log.Warning("HTTP Request", $"Could not retrieve {uri}, status code {response.StatusCode}");
                return null;
            }
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        // UriImageSource caches downloaded images in the app's store: a folder in the phone's data.
        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStore();

        /// <summary>
        /// Only writes the URI to standard out, whereas Xamarin.Forms starts an activity with a
        /// view intent for it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Out.WriteLine($"[open] {uri.OriginalString}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (s_timers) { s_timers.Remove(timer); timer.Dispose(); }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (s_timers) s_timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => (_context as global::Android.App.Activity)?.Finish();

        // Nothing is drawn, so native views have no size of their own.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>
        /// Does nothing in this stub, so invalidating an element triggers no re-measure or layout.
        /// </summary>
        public void Invalidate(VisualElement visualElement) { }
    }

    class HeadlessStore : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".isolated", path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>SystemEnabled is false: with no display to pace frames, animations jump to their end at once.</summary>
    class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled => false;
        /// <summary>
        /// With no timer behind the ticker, EnableTimer and DisableTimer start and stop nothing.
        /// </summary>
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        readonly global::Android.Util.DisplayMetrics _metrics;
        /// <summary>
        /// The orientation is fixed to Portrait and never updated, whereas Xamarin.Forms follows
        /// configuration changes.
        /// </summary>
        public HeadlessDeviceInfo(Context context) { _metrics = context.Resources.DisplayMetrics; CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / ScalingFactor, _metrics.HeightPixels / ScalingFactor);
        public override double ScalingFactor => _metrics.Density;
    }

    class HeadlessResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Returns an empty dictionary in this stub, so the built-in device styles that
        /// Xamarin.Forms supplies (such as the title and body styles) are not found.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Headless: LoadApplication makes the app current and the activity's lifecycle drives
    /// SendStart/SendSleep/SendResume as the real one does; no platform or renderers are built.</summary>
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application _application;
        bool _started;

        protected FormsAppCompatActivity() { }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started) { _started = true; _application?.SendStart(); }
        }

        protected override void OnRestart() { base.OnRestart(); _application?.SendResume(); }
        protected override void OnStop() { base.OnStop(); _application?.SendSleep(); }

        public override void OnBackPressed()
        {
            // As the real Platform: the top modal (or the main page) handles Back first; a modal page pops itself.
            var main = _application?.MainPage;
            var root = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (root != null && root.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }
        [Obsolete] protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        protected bool AutoPackage { get; set; } = true;
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (!(element is TElement)) throw new ArgumentException("element is not of type " + typeof(TElement), nameof(element));
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        [Obsolete] protected ViewRenderer() { }

        public TNativeView Control { get; private set; }
        protected virtual TNativeView CreateNativeControl() => default;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        // The real renderers create their native control on the first element; here once for all.
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            // Xamarin.Forms' ViewRenderer does not call CreateNativeControl itself; the subclasses
            // there call it. This stub calls it for any subclass whose override returns a view.
            if (e.NewElement != null && Control == null && CreateNativeControl() is TNativeView control) SetNativeControl(control);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context) { }
        [Obsolete] public ButtonRenderer() { }
        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : AView
    {
        protected EntryRendererBase(Context context) : base(context) { }
        [Obsolete] protected EntryRendererBase() { }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        [Obsolete] public EntryRenderer() { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context) { }
        [Obsolete] public PickerRenderer() { }
        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }
        [Obsolete] public PageRenderer() { }
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp) => (float)Math.Round(dp * self.Resources.DisplayMetrics.Density);
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }

    public static class ResourceManager
    {
        // The app has no generated Resource.Drawable class headless, so every name resolves to no id (as a real
        // build without that resource): Resources.GetDrawable then throws NotFoundException.
        [Obsolete("GetDrawable(this Resources, string) is obsolete as of version 2.5. Please use GetDrawable(this Context, string) instead.")]
        public static global::Android.Graphics.Drawables.Drawable GetDrawable(this global::Android.Content.Res.Resources resource, string name) =>
            resource.GetDrawable(0);
    }
}
