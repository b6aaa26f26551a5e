/*
 * Runs the application as a single instance. At startup a named mutex shows whether another copy
 * is already running. If one is, that copy's main window is restored and brought forward and this
 * one shuts down. A first instance makes sure the user database file exists by copying a template,
 * sets the message box button captions, configures log4net, and logs unhandled exceptions from
 * both the dispatcher and the AppDomain. On exit it hides the touch keyboard, logs the exit and
 * ends its own process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using log4net.Config;
using QuranApp.Utilities;

namespace QuranApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Command passed to ShowWindow; 1 restores a minimized or maximized window to its normal
        /// size and position.
        /// </summary>
        const int SW_SHOWNORMAL = 1;

        const string MUTEXNAME = "FirstInstance";

        /// <summary>
        /// The constructor asks for initial ownership, but ownership is granted only when no other
        /// process already holds a mutex of this name; the field keeps the mutex referenced for the
        /// life of the App object.
        /// </summary>
        readonly Mutex _mutex = new Mutex(true, MUTEXNAME);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

         #region methods

        /// <summary>
        /// The keyboard is hidden and the exit logged before Kill, since Kill ends the process and
        /// nothing placed after it can be relied on to run.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {

                TouchKeyboardProvider keyboardProvider = new TouchKeyboardProvider();
                keyboardProvider.HideTouchKeyboard();


                Settings.setLog("Application Exit", null, Settings.LogTypes.INFO);


                // Kill has its own catch, so a failure there is logged with tag 6 and kept apart
                // from earlier failures, which the outer catch logs with tag 1.
                try
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }

                catch (Exception ex)
                {
                    Settings.setLog("Application_Exit 6:" + ex.Message, null, Settings.LogTypes.ERROR);
                }

            }
            catch (Exception ex)
            {
                Settings.setLog("Application_Exit 1:" + ex.Message, null, Settings.LogTypes.ERROR);
            }
           
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // A zero timeout makes this a non-blocking test. It succeeds at once when this
            // instance already owns the mutex from the field initializer, because a mutex can be
            // re-acquired by its owner. It fails when another running process holds it.
            if (!_mutex.WaitOne(TimeSpan.Zero))
            {
                // Marks the instance as closing before Shutdown; the return keeps the rest of
                // startup from running in this second instance.
                GeneralFunctions.isClosing = true;
                // The app is already running 
                ShowExistingWindow();
                Shutdown();
                return;
            }
            string conn = System.Configuration.ConfigurationManager.ConnectionStrings["sqliteDBModel"].ConnectionString;
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The user database sits in a DB folder beside the executable. The template is copied
            // only when that file is absent, so existing user data is never overwritten. File.Copy
            // throws if the DB folder or the template file is missing.
            string targetPath = dir + "\\DB\\UserData.db";
            if (!File.Exists(targetPath)) 
                File.Copy(dir + "\\Template\\DB\\UserData.db", targetPath);
            #region MessageBoxManager
            // All seven captions are assigned before Register is called below.
            Utilities.MessageBoxManager.OK = "موافق";
            Utilities.MessageBoxManager.Cancel = "إلغاء";
            Utilities.MessageBoxManager.Retry = "أعد المحاولة";
            Utilities.MessageBoxManager.Ignore = "تجاهل";
            Utilities.MessageBoxManager.Abort = "إيقاف";
            Utilities.MessageBoxManager.Yes = "نعم";
            Utilities.MessageBoxManager.No = "لا";
            Utilities.MessageBoxManager.Register();
            #endregion

            // log4net reads its configuration here, before the AppDomain handler is attached and
            // before the startup entry is logged.
            XmlConfigurator.Configure();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
           
            
            Settings.setLog("Application Startup", null, Settings.LogTypes.INFO);

        }

        #endregion

        #region Methods

        /// <summary>
        /// A missing resource name throws ArgumentException before any file is opened.
        /// File.OpenWrite does not truncate an existing file, so the resource bytes are written
        /// over it from the start.
        /// </summary>
        private void CopyResource(string resourceName, string file)
        {
            using (var resource = this.GetType().Assembly.GetManifestResourceStream(resourceName))
            {
                if (resource == null)
                {
                    throw new ArgumentException("No such resource", "resourceName");
                }
                using (Stream output = File.OpenWrite(file))
                    resource.CopyTo(output);
            }
        }

        /// <summary>
        /// Brings the main window of the instance that is already running to the front.
        /// </summary>
        void ShowExistingWindow()
        {
            // Candidates are processes with the same process name. The current process and any
            // without a main window handle are skipped, and only the first match is restored and
            // brought to the front.
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(current.ProcessName))
            {
                if (process.Id != current.Id && process.MainWindowHandle != IntPtr.Zero)
                {
                    ShowWindow(process.MainWindowHandle, SW_SHOWNORMAL);
                    SetForegroundWindow(process.MainWindowHandle);
                    break;
                }
            }
        }


        #endregion

        #region Error handling

        /// <summary>
        /// Logs the message, the stack trace and the inner exception message of an exception on the
        /// UI thread. It then marks the exception handled, so the application keeps running instead
        /// of terminating.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception;

            if (ex != null)
            {
                Settings.setLog("Application_DispatcherUnhandledException :" + ex.Message, null, Settings.LogTypes.ERROR);
                if (ex.StackTrace != null)
                    Settings.setLog("Application_DispatcherUnhandledException :" + ex.StackTrace, null, Settings.LogTypes.ERROR);
                if (ex.InnerException != null)
                    Settings.setLog("Application_DispatcherUnhandledException :" + ex.InnerException.Message, null, Settings.LogTypes.ERROR);
            }

            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object is logged by message only. A thrown object that is not an
            // Exception makes the cast yield null and nothing is logged. This event does not stop
            // the process from ending.
            Exception ex = e.ExceptionObject as Exception;

            if (ex != null)
                Settings.setLog("CurrentDomain_UnhandledException :" + ex.Message, null, Settings.LogTypes.ERROR);

        }
        #endregion Error handling


    }



}
