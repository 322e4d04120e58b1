// Stand-in for the Plugin.SpeechRecognition package (not served here): listening asks the device user for the spoken
// words (the next input line) and emits them; the microphone permission is the device's (Android's RECORD_AUDIO).
using System;
using System.Reactive.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Stubs;

namespace Plugin.SpeechRecognition
{
    public enum SpeechRecognizerStatus { Available, PermissionDenied }

    public interface ISpeechRecognizer
    {
        bool IsSupported { get; }
        IObservable<SpeechRecognizerStatus> RequestPermission();
        IObservable<string> ListenUntilPause();
    }

    public static class CrossSpeechRecognition
    {
        public static ISpeechRecognizer Current { get; } = new DeviceSpeech();

        class DeviceSpeech : ISpeechRecognizer
        {
            public bool IsSupported => true;

            public IObservable<SpeechRecognizerStatus> RequestPermission() => Observable.Defer(() => Observable.Return(
                HostHooks.CheckSelfPermission(HostHooks.Current, "android.permission.RECORD_AUDIO") == Permission.Granted
                    ? SpeechRecognizerStatus.Available : SpeechRecognizerStatus.PermissionDenied));

            /// <summary>Results come back on the subscriber's synchronization context (the UI thread), as on Android.</summary>
            public IObservable<string> ListenUntilPause() => Observable.Defer(() =>
            {
                var ui = SynchronizationContext.Current;
                var words = Observable.FromAsync(cancel => DeviceInput.Ask("[speech] say the words", cancel));
                return (ui == null ? words : words.ObserveOn(ui)).Where(w => !string.IsNullOrWhiteSpace(w)).Select(w => w.Trim());
            });
        }
    }
}
