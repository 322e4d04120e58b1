// Device stand-in: the phone's UI thread. One thread and one queue: awaited work, BeginInvokeOnMainThread and the
// user's actions post here, and it runs them one at a time, as Android's main looper does.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Device
{
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback work, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread = Thread.CurrentThread;
        readonly ManualResetEventSlim quiet = new ManualResetEventSlim();
        int requests;

        public UiThread()
        {
            // The app's own HTTP requests (HttpClient's diagnostic events): the screen is not settled while one is out.
            DiagnosticListener.AllListeners.Subscribe(new Watch<DiagnosticListener>(l =>
            {
                if (l.Name == "HttpHandlerDiagnosticListener")
                    l.Subscribe(new Watch<System.Collections.Generic.KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref requests);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref requests);
                    }), name => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }));
        }

        sealed class Watch<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Watch(Action<T> next) => this.next = next;
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        public override void Post(SendOrPostCallback d, object state) { quiet.Reset(); queue.Add((d, state)); }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } finally { done.Set(); } }, null);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Blocks another thread until the queue has gone quiet.</summary>
        public void WaitQuiet() => quiet.Wait();

        public void Post(Action action) => Post(_ => action(), null);

        /// <summary>Runs the queue until <paramref name="done"/> holds and it is quiet. Work that throws is offered to the
        /// app's handlers (AndroidEnvironment), as on a phone; unhandled, the app stops.</summary>
        public void Run(TimeSpan settle, Func<bool> done)
        {
            var idle = Stopwatch.StartNew();
            while (true)
            {
                if (queue.TryTake(out var item, 20))
                {
                    try { item.work(item.state); }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("E/AndroidRuntime: " + e);
                        if (!Android.Runtime.AndroidEnvironment.HostRaise(e)) { Console.WriteLine("[crash] " + e.Message); Environment.Exit(1); }
                    }
                    idle.Restart();
                }
                else if (Volatile.Read(ref requests) > 0) idle.Restart();
                else if (idle.Elapsed > settle && queue.Count == 0)
                {
                    if (done()) return;
                    quiet.Set();
                }
            }
        }
    }
}
