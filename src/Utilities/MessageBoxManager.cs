/*
 * Installs a CBT hook once, on the calling thread only, so Register must run on the thread that
 * shows the message boxes. At each activation the hook checks the window class, and for dialog
 * boxes it overwrites the seven standard button texts with the current static captions. It then
 * passes the event to the next hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuranApp.Utilities
{
    /// <summary>
    /// Gives the standard message boxes the program's own button captions: Register hooks the
    /// UI thread, and every message box (window class "#32770") that activates gets the captions
    /// set here on its buttons.
    /// </summary>
    public static class MessageBoxManager
    {
        /// <summary>
        /// The captions are read each time a box activates, so assigning them before a message box
        /// is shown changes that box's buttons.
        /// </summary>
        public static string OK = "OK";
        public static string Cancel = "Cancel";
        public static string Abort = "Abort";
        public static string Retry = "Retry";
        public static string Ignore = "Ignore";
        public static string Yes = "Yes";
        public static string No = "No";

        /// <summary>
        /// These are the Win32 values for the CBT hook type and its activate code; both happen to
        /// be 5.
        /// </summary>
        private const int WH_CBT = 5;
        private const int HCBT_ACTIVATE = 5;
        // Dialog item IDs of the standard buttons.
        private const int IDOK = 1, IDCANCEL = 2, IDABORT = 3, IDRETRY = 4, IDIGNORE = 5, IDYES = 6, IDNO = 7;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        // Kept in a field so the delegate the hook calls is not collected.
        private static readonly HookProc hookProc = MessageBoxHookProc;
        /// <summary>
        /// Stays zero until Register succeeds, and the hook passes it to CallNextHookEx.
        /// </summary>
        private static IntPtr hHook = IntPtr.Zero;

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetDlgItemText(IntPtr hWnd, int nIDDlgItem, string lpString);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        public static void Register()
        {
            // Guards against installing a second hook; a failed install leaves zero, so a later
            // call tries again.
            if (hHook == IntPtr.Zero)
                hHook = SetWindowsHookEx(WH_CBT, hookProc, IntPtr.Zero, GetCurrentThreadId());
        }

        private static IntPtr MessageBoxHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // For HCBT_ACTIVATE, wParam is the handle of the window being activated.
            if (nCode == HCBT_ACTIVATE)
            {
                // A capacity of 10 holds the six characters of "#32770" plus the terminator.
                StringBuilder className = new StringBuilder(10);
                GetClassName(wParam, className, className.Capacity);
                if (className.ToString() == "#32770")
                {
                    // A box without one of these buttons just fails that call; the return values
                    // are ignored.
                    SetDlgItemText(wParam, IDOK, OK);
                    SetDlgItemText(wParam, IDCANCEL, Cancel);
                    SetDlgItemText(wParam, IDABORT, Abort);
                    SetDlgItemText(wParam, IDRETRY, Retry);
                    SetDlgItemText(wParam, IDIGNORE, Ignore);
                    SetDlgItemText(wParam, IDYES, Yes);
                    SetDlgItemText(wParam, IDNO, No);
                }
            }
            // Every event is passed on unchanged, so the hook only relabels buttons and never
            // blocks an activation.
            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }
    }
}
