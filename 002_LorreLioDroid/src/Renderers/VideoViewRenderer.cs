/*
 * Shows a looping video from the app's bundled assets in a Xamarin.Forms VideoView on Android.
 * When an element is attached, the renderer creates a native VideoView and a MediaPlayer,
 * registers itself for surface callbacks and starts playback at once. The player is bound to the
 * surface when it is created, resumed when it changes and paused when it is destroyed. The
 * element's CleanAction and PlayAction delegates let shared code pause or resume the same player.
 */
using Android.Views;
using Java.IO;
using LorreLio.Abstracts;
using LorreLio.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using VideoView = Android.Widget.VideoView;
[assembly: Xamarin.Forms.ExportRenderer(typeof(LorreLio.Abstracts.VideoView), typeof(VideoViewRenderer))]
namespace LorreLio.Droid.Renderers
{
    public class VideoViewRenderer : ViewRenderer<LorreLio.Abstracts.VideoView, VideoView>, ISurfaceHolderCallback
    {
        VideoView _videoView;
        /// <summary>
        /// Shared by the surface callbacks and the element's delegates; null until OnElementChanged
        /// receives a new element.
        /// </summary>
        Android.Media.MediaPlayer _player;

        public VideoViewRenderer()
        {
            
        }



        public void SurfaceChanged(global::Android.Views.ISurfaceHolder holder, global::Android.Graphics.Format format, int width, int height)
        {
            if(_player != null && !_player.IsPlaying)
                _player.Start();
        }

        public void SurfaceDestroyed(global::Android.Views.ISurfaceHolder holder)
        {
            if (_player.IsPlaying)
                _player.Pause();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<LorreLio.Abstracts.VideoView> e)
        {
            base.OnElementChanged(e);
            // A null new element means the renderer is being detached, so no new player is set up.
            if (e.NewElement == null) return;

            // These delegates close over this renderer's player, and each does nothing before that
            // player exists.
            e.NewElement.CleanAction = () =>
            {
                if (_player == null) return;
                if (_player.IsPlaying)
                    _player.Pause();
            };
            e.NewElement.PlayAction = () =>
            {
                if (_player == null) return;
                if (!_player.IsPlaying)
                    _player.Start();

            };
            _videoView = new VideoView(Context);
            SetNativeControl(_videoView);
            // Registering here means SurfaceCreated will later hand the display surface to the
            // player, which is already started.
            Control.Holder.AddCallback(this);
            _player = new Android.Media.MediaPlayer();
            Play(e.NewElement.FileSource);
        }

        void Play(string fullPath)
        {
            
            // The path is opened as an asset file descriptor, so the player reads only the slice
            // from StartOffset for Length bytes.
            var afd = global::Xamarin.Forms.Forms.Context.Assets.OpenFd(fullPath);
            if (afd != null)
            {
                // Reset puts the player back in its idle state so a new data source can be set.
                _player.Reset();
                _player.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
                _player.Looping = true;
                // Prepare is synchronous and blocks until the media is ready to start.
                _player.Prepare();
                _player.Start();
                // The native control is laid out at the video's own pixel size.
                Control.Layout(0, 0, _player.VideoWidth, _player.VideoHeight);
            }
        }

        public void SurfaceCreated(global::Android.Views.ISurfaceHolder holder)
        {
            _player.SetDisplay(holder);
        }
    }
}
