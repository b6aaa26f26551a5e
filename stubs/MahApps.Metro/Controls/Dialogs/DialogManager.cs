// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Shows message and progress dialogs over a MetroWindow, each as a modal window of its own.
    /// The calls return at once: a message's task completes when the dialog closes, a progress
    /// dialog's task once the dialog is up.
    /// </summary>
    public static class DialogManager
    {
        private static readonly TimeSpan FadeTime = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// A message with the settings' affirmative button. The result is Affirmative when that
        /// button closed it, Negative when the window was closed otherwise.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var closed = new TaskCompletionSource<MessageDialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            var result = MessageDialogResult.Negative;
            var affirmative = new Button
            {
                Content = settings.AffirmativeButtonText,
                IsDefault = true,
                MinWidth = 80,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Window dialog = CreateDialog(window, title, message, settings, affirmative);
            affirmative.Click += (s, e) =>
            {
                result = MessageDialogResult.Affirmative;
                Hide(dialog, settings);
            };
            dialog.Closed += (s, e) => closed.TrySetResult(result);
            ShowModal(dialog);
            return closed.Task;
        }

        /// <summary>
        /// A message with a progress bar, closed by the returned controller. Unless isCancelable,
        /// the user cannot close it.
        /// </summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var shown = new TaskCompletionSource<ProgressDialogController>(TaskCreationOptions.RunContinuationsAsynchronously);
            var bar = new ProgressBar { Height = 10, Maximum = 1 };
            Window dialog = CreateDialog(window, title, message, settings, bar);
            var controller = new ProgressDialogController(dialog, bar, settings);
            dialog.Closing += (s, e) => e.Cancel = !isCancelable && !controller.IsClosing;
            dialog.Loaded += (s, e) => shown.TrySetResult(controller);
            ShowModal(dialog);
            return shown.Task;
        }

        private static Window CreateDialog(MetroWindow owner, string title, string message, MetroDialogSettings settings, UIElement part)
        {
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 15) });
            panel.Children.Add(part);

            var dialog = new Window
            {
                Title = title,
                Content = panel,
                Width = 420,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            if (owner != null)
            {
                dialog.Owner = owner;
                dialog.FlowDirection = owner.FlowDirection;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            if (settings.AnimateShow)
            {
                panel.Opacity = 0;
                dialog.Loaded += (s, e) => panel.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, FadeTime));
            }
            return dialog;
        }

        /// <summary>
        /// ShowDialog runs from the dispatcher queue, so the caller goes on while the dialog is open.
        /// </summary>
        private static void ShowModal(Window dialog)
        {
            dialog.Dispatcher.BeginInvoke(new Action(() => dialog.ShowDialog()));
        }

        /// <summary>
        /// Closes the dialog, after fading its content out when the settings ask for it.
        /// </summary>
        internal static void Hide(Window dialog, MetroDialogSettings settings)
        {
            if (!settings.AnimateHide)
            {
                dialog.Close();
                return;
            }
            var fade = new DoubleAnimation(0, FadeTime);
            fade.Completed += (s, e) => dialog.Close();
            ((UIElement)dialog.Content).BeginAnimation(UIElement.OpacityProperty, fade);
        }
    }

    public enum MessageDialogStyle
    {
        Affirmative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    /// <summary>
    /// Button captions and fade-in/fade-out choices for a dialog.
    /// </summary>
    public class MetroDialogSettings
    {
        public MetroDialogSettings()
        {
            AffirmativeButtonText = "موافق";
        }

        public string AffirmativeButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        public bool AnimateShow { get; set; }

        public bool AnimateHide { get; set; }
    }
}
