/*
 * Opens, closes and checks the Windows touch keyboard, and switches the input language to Arabic
 * for text entry. Showing starts TabTip.exe. Hiding and the visibility check look up the keyboard
 * window by its class name on every call. The class keeps no state, so the calls can come in any
 * order. Failures to start the program or to change the language are logged as errors and are not
 * rethrown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace QuranApp.Utilities
{
    /// <summary>
    /// The Windows touch keyboard (TabTip) for the search boxes, and the Arabic input language.
    /// </summary>
    public class TouchKeyboardProvider
    {
        /// <summary>
        /// This is the window class that FindWindow matches; the title is passed as null, so any
        /// window of this class is found.
        /// </summary>
        private const string TouchKeyboardClass = "IPTip_Main_Window";
        private const uint WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public void ShowTouchKeyboard()
        {
            try
            {
                string tabTip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");
                Process.Start(tabTip);
            }
            catch (Exception ex)
            {
                Settings.setLog("TouchKeyboardProvider ShowTouchKeyboard", ex, Settings.LogTypes.ERROR);
            }
        }

        public void HideTouchKeyboard()
        {
            // PostMessage only queues the close and returns at once, so the keyboard may still
            // show right after this call; when no window is found, nothing is sent.
            IntPtr keyboard = FindWindow(TouchKeyboardClass, null);
            if (keyboard != IntPtr.Zero)
                PostMessage(keyboard, WM_SYSCOMMAND, new IntPtr(SC_CLOSE), IntPtr.Zero);
        }

        public bool isTouchKeyboardVisible()
        {
            IntPtr keyboard = FindWindow(TouchKeyboardClass, null);
            return keyboard != IntPtr.Zero && IsWindowVisible(keyboard);
        }

        public void ChangeLanguageToArabic()
        {
            try
            {
                InputLanguageManager.Current.CurrentInputLanguage = new CultureInfo("ar-SA");
            }
            catch (Exception ex)
            {
                Settings.setLog("TouchKeyboardProvider ChangeLanguageToArabic", ex, Settings.LogTypes.ERROR);
            }
        }
    }
}
