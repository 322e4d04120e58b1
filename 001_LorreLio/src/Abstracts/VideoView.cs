/*
 * Defines a video view whose file path is a two-way bindable property, and whose Stop, Play and
 * Clean calls are passed on to delegates that other code assigns.
 */
using System;
using Xamarin.Forms;

namespace LorreLio.Abstracts
{
    public class VideoView : View
    {
        public static readonly BindableProperty FileSourceProperty =
           BindableProperty.Create<VideoView, string>(p => p.FileSource, string.Empty, BindingMode.TwoWay);

        public string FileSource
        {
            get { return (string)GetValue(FileSourceProperty); }
            set { SetValue(FileSourceProperty, value); }
        }

        /// <summary>
        /// Stop, Play and Clean do nothing while the matching delegate is null, so calls before
        /// assignment are silently ignored.
        /// </summary>
        public Action StopAction;
        public Action PlayAction;
        public Action CleanAction;

        public void Stop()
        {
            StopAction?.Invoke();
        }

        public void Play()
        {
            PlayAction?.Invoke();
        }

        public void Clean()
        {
            CleanAction?.Invoke();
        }
    }
}
