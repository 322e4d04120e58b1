using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace LorreLio.Tests
{
    /// <summary>Starts the app as README's start command does (the device stand-in, its own data folder) and drives
    /// it with the device's actions, one line each, waiting for the device's prompt.</summary>
    public sealed class Phone : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int read;
        public string DataFolder { get; }

        public Phone(Backend backend, string dataFolder = null) : this(backend.Url, dataFolder) { }

        public Phone(string apiUrl, string dataFolder = null)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "lorrelio-phone-" + Guid.NewGuid().ToString("N"));
            var device = Path.Combine(AppContext.BaseDirectory, "Device.dll");
            var start = new ProcessStartInfo("dotnet", $"\"{device}\" --data \"{DataFolder}\" --api {apiUrl}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            start.Environment["SSL_CERT_FILE"] = LorreLioServer.Azurite.CaBundle;
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) Errors.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            new Thread(() =>
            {
                var buffer = new char[4096];
                int n;
                while ((n = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    lock (output) { output.Append(buffer, 0, n); Monitor.PulseAll(output); }
            }) { IsBackground = true }.Start();
            WaitPrompt();
        }

        public StringBuilder Errors { get; } = new StringBuilder();

        /// <summary>Everything the device printed since the last call.</summary>
        string WaitPrompt(int seconds = 60)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            lock (output)
            {
                while (true)
                {
                    var text = output.ToString(read, output.Length - read);
                    if (text.EndsWith("> ")) { read = output.Length; return text.Substring(0, text.Length - 2); }
                    if (process.HasExited || DateTime.UtcNow > until)
                        throw new TimeoutException("the device did not answer:\n" + text + "\n" + Errors);
                    Monitor.Wait(output, 200);
                }
            }
        }

        /// <summary>One user action; returns what the device printed for it.</summary>
        public string Do(string action)
        {
            process.StandardInput.WriteLine(action);
            process.StandardInput.Flush();
            return WaitPrompt();
        }

        public string Show() => Do("show");

        /// <summary>The action, then what the phone says until it has said <paramref name="text"/>: uploads and
        /// downloads go on after the screen is quiet.</summary>
        public string Await(string action, string text)
        {
            var said = Do(action);
            Until(() => (said += Do("")).Contains(text));
            return said;
        }

        /// <summary>Polls for up to a minute; fails the test if it never holds.</summary>
        public static void Until(Func<bool> done)
        {
            for (int i = 0; i < 120 && !done(); i++) Thread.Sleep(500);
            Xunit.Assert.True(done());
        }

        /// <summary>Signs in on the sign-in page and waits for the dashboard.</summary>
        public string SignIn(string email, string password = "Secret123")
        {
            Do("type Enter Email " + email);
            Do("type Enter Password " + password);
            Do("tap Sign In");
            Do("wait My Properties");
            return Show();
        }

        public void Dispose()
        {
            try { process.StandardInput.Close(); if (!process.WaitForExit(10000)) process.Kill(true); } catch (InvalidOperationException) { }
        }
    }
}
