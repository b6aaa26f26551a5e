// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Drives an open progress dialog from DialogManager.ShowProgressAsync.
    /// </summary>
    public class ProgressDialogController
    {
        private readonly Window dialog;
        private readonly ProgressBar bar;
        private readonly MetroDialogSettings settings;
        private readonly TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal ProgressDialogController(Window dialog, ProgressBar bar, MetroDialogSettings settings)
        {
            this.dialog = dialog;
            this.bar = bar;
            this.settings = settings;
            dialog.Closed += (s, e) =>
            {
                IsClosing = true;
                closed.TrySetResult(true);
            };
        }

        internal bool IsClosing { get; private set; }

        public void SetIndeterminate()
        {
            bar.IsIndeterminate = true;
        }

        /// <summary>
        /// Closes the dialog on its own thread, so it may be called from any thread; the task
        /// completes once the dialog has closed.
        /// </summary>
        public Task CloseAsync()
        {
            dialog.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsClosing)
                    return;
                IsClosing = true;
                DialogManager.Hide(dialog, settings);
            }));
            return closed.Task;
        }
    }
}
