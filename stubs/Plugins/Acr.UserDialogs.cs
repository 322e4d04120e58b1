// Stand-in for the Acr.UserDialogs package (not served here): each dialog is one line on the device's output;
// a confirm or an action sheet waits for the device user's answer (the next input line, through Stubs.DeviceInput).
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Stubs;

namespace Acr.UserDialogs
{
    public enum MaskType { None }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig cfg);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void ShowError(string message, int timeoutMillis = 2000);
    }

    public static class UserDialogs
    {
        static IUserDialogs instance;

        /// <summary>
        /// The activity is ignored in this stub, while Acr.UserDialogs keeps it to host its
        /// dialogs.
        /// </summary>
        public static void Init(Android.App.Activity activity) => instance = new DeviceDialogs();

        public static IUserDialogs Instance =>
            instance ?? throw new ArgumentException("[Acr.UserDialogs] In android, you must call UserDialogs.Init(Activity) from your first activity");
    }

    class DeviceDialogs : IUserDialogs
    {
        /// <summary>
        /// Disposing does nothing here, while the IDisposable from Acr.UserDialogs dismisses the
        /// alert or toast it stands for.
        /// </summary>
        sealed class Shown : IDisposable { public void Dispose() { } }

        static IDisposable Show(string kind, string title, string message)
        {
            Console.Out.WriteLine(string.IsNullOrEmpty(title) ? $"[{kind}] {message}" : $"[{kind}] {title}: {message}");
            return new Shown();
        }

        public IDisposable Alert(string message, string title = null, string okText = null) => Show("alert", title, message);

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Show("alert", title, message);
            // The task completes at once in this stub instead of when the user taps OK, as it does
            // in Acr.UserDialogs.
            return Task.CompletedTask;
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            okText ??= "OK";
            var prompt = $"{message} ({okText}/{cancelText ?? "Cancel"})";
            var answer = (await DeviceInput.Ask(string.IsNullOrEmpty(title) ? $"[confirm] {prompt}" : $"[confirm] {title}: {prompt}",
                cancelToken ?? default))?.Trim() ?? "";
            return new[] { okText, "yes", "ok", "y" }.Contains(answer, StringComparer.OrdinalIgnoreCase);
        }

        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var choices = new[] { destructive }.Concat(buttons ?? new string[0]).Where(b => b != null).ToList();
            var answer = (await DeviceInput.Ask($"[actions] {title}: {string.Join(" | ", choices.Append(cancel))}", cancelToken ?? default))?.Trim();
            return choices.FirstOrDefault(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase)) ?? cancel;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => Console.Out.WriteLine($"[loading] {title}".TrimEnd());

        /// <summary>
        /// Does nothing in this stub, while Acr.UserDialogs dismisses the loading dialog here.
        /// </summary>
        public void HideLoading() { }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Show("toast", null, title);

        public IDisposable Toast(ToastConfig cfg) => Show("toast", null, cfg.Message);

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            // onCancel, cancelText and maskType are ignored, and PercentComplete is never shown,
            // unlike the package's progress dialog.
            var dialog = new ProgressDialog { Title = title };
            if (show) dialog.Show();
            return dialog;
        }

        public void ShowError(string message, int timeoutMillis = 2000) => Show("error", null, message);

        class ProgressDialog : IProgressDialog
        {
            string title;
            public string Title
            {
                get => title;
                set { var changed = title != value; title = value; if (IsShowing && changed) Print(); }
            }
            public int PercentComplete { get; set; }
            public bool IsShowing { get; private set; }
            public void Show() { if (!IsShowing) { IsShowing = true; Print(); } }
            public void Hide() => IsShowing = false;
            public void Dispose() => Hide();
            void Print() => Console.Out.WriteLine($"[loading] {title}".TrimEnd());
        }
    }
}
