// Stand-in for the Controls.UserDialogs.Maui package, which no registry serves. The console is the
// phone's screen: alerts, toasts and loading print their text; a confirm prints its question and
// choices and reads the answer from standard input; an action sheet prints its options numbered and
// runs the one read on the main thread. Only the members the app calls are here.
using Microsoft.Extensions.DependencyInjection;

namespace Controls.UserDialogs.Maui
{
    public enum UserInterfaceStyle { Light, Dark }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        IDisposable Alert(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        IDisposable Confirm(ConfirmConfig config);
        IDisposable ActionSheet(ActionSheetConfig config);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons);
        void ShowLoading(string title = null);
        void HideHud();
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string icon = null)
        {
            Text = text;
            Action = action;
            Icon = icon;
        }

        public string Text { get; }
        public Action Action { get; }
        public string Icon { get; }
    }

    public class ActionSheetConfig
    {
        public static Color DefaultNegativeButtonTextColor { get; set; }
        public static Color DefaultDestructiveButtonTextColor { get; set; }
        public static string DefaultMessageFontFamily { get; set; }

        public string Title { get; set; }
        public string Message { get; set; }
        public string Icon { get; set; }
        public bool UseBottomSheet { get; set; }
        public ActionSheetOption Destructive { get; set; }
        public List<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();

        public ActionSheetConfig Add(string text, Action action = null, string icon = null)
        {
            Options.Add(new ActionSheetOption(text, action, icon));
            return this;
        }
    }

    public class ConfirmConfig
    {
        public static Color DefaultPositiveButtonTextColor { get; set; }
        public static Color DefaultNegativeButtonTextColor { get; set; }
        public static string DefaultMessageFontFamily { get; set; }

        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> Action { get; set; }
    }

    public class AlertConfig
    {
        public static string DefaultMessageFontFamily { get; set; }
        public static UserInterfaceStyle DefaultUserInterfaceStyle { get; set; }
        public static Color DefaultPositiveButtonTextColor { get; set; }
    }

    public class ToastConfig
    {
        public static string DefaultMessageFontFamily { get; set; }
    }

    public class SnackbarConfig
    {
        public static string DefaultMessageFontFamily { get; set; }
    }

    public class HudDialogConfig
    {
        public static string DefaultMessageFontFamily { get; set; }
    }

    /// <summary>
    /// The console dialogs. One answer line is read per confirm or action sheet; an ended input
    /// answers Cancel.
    /// </summary>
    public class UserDialogs : IUserDialogs
    {
        static readonly object ConsoleLock = new object();

        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>
        /// The token is ignored and the task is already complete on return. In the library, the
        /// task ends when the alert is dismissed, and the token can close it.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Write($"[Alert] {Heading(title, message)}");
            // Returns null, where the library returns a handle whose disposal dismisses the alert.
            return null;
        }

        /// <summary>
        /// The token is ignored here, while in the library cancelling it dismisses the confirm.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return Task.Run(() => AskConfirm(title, message, okText ?? "Ok", cancelText ?? "Cancel"));
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            Task.Run(() => config.Action?.Invoke(AskConfirm(config.Title, config.Message, config.OkText, config.CancelText)));
            return null;
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            Task.Run(() =>
            {
                var options = config.Options.ToList();
                if (config.Destructive != null)
                    options.Add(config.Destructive);
                var chosen = Choose(Heading(config.Title, config.Message), options.Select(o => o.Text).ToArray());
                // As on a phone, the chosen option runs on the main thread.
                if (chosen >= 0 && options[chosen].Action != null)
                    MainThread.BeginInvokeOnMainThread(options[chosen].Action);
            });
            return null;
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons)
        {
            return Task.Run(() =>
            {
                var options = buttons.Concat(new[] { destructive, cancel }.Where(b => !string.IsNullOrEmpty(b))).ToArray();
                var chosen = Choose(title, options);
                return chosen >= 0 ? options[chosen] : cancel;
            });
        }

        public void ShowLoading(string title = null) => Write($"[Loading] {title}");

        public void HideHud() => Write("[Loading done]");

        static bool AskConfirm(string title, string message, string okText, string cancelText)
        {
            lock (ConsoleLock)
            {
                Console.WriteLine($"[Confirm] {Heading(title, message)}");
                Console.WriteLine($"  1) {okText}");
                Console.WriteLine($"  2) {cancelText}");
                var answer = Console.In.ReadLine()?.Trim();
                return answer == "1" || string.Equals(answer, okText, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// "Title: message", or whichever of the two is given.
        /// </summary>
        static string Heading(string title, string message) =>
            string.IsNullOrEmpty(title) ? message : string.IsNullOrEmpty(message) ? title : $"{title}: {message}";

        static int Choose(string title, string[] options)
        {
            lock (ConsoleLock)
            {
                Console.WriteLine($"[Choose] {title}");
                for (var i = 0; i < options.Length; i++)
                    Console.WriteLine($"  {i + 1}) {options[i]}");
                var answer = Console.In.ReadLine()?.Trim();
                if (int.TryParse(answer, out var number) && number >= 1 && number <= options.Length)
                    return number - 1;
                return Array.FindIndex(options, o => string.Equals(o, answer, StringComparison.OrdinalIgnoreCase));
            }
        }

        static void Write(string line)
        {
            lock (ConsoleLock)
                Console.WriteLine(line);
        }
    }

    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseUserDialogs(this MauiAppBuilder builder, bool registerInterface = true, Action configure = null)
        {
            configure?.Invoke();
            if (registerInterface)
                builder.Services.AddSingleton(UserDialogs.Instance);
            return builder;
        }
    }
}
