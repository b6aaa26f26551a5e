/*
 * Shows a news list and an embedded browser. Loading the page silences the browser's script errors
 * and starts a background worker. On the first open, the worker hands the work to the UI thread:
 * it shows the main window's loader, fetches the news, binds the list and stores the newest news
 * date in setting 10. It then points the browser at the portal and hides the main window's news
 * count. Clicking an item looks up its ID in newsData and opens its page, keeping the browser
 * hidden behind webLoaderGrid until LoadCompleted swaps them back. ClearPage resets _firstOpen and
 * the list so the next load fetches again.
 */
using MahApps.Metro.Controls;

using QuranApp.Utilities;

using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QuranApp.sqliteModal;
using static QuranApp.Utilities.Settings;
using System.Windows.Navigation;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for NewsPage.xaml
    /// </summary>
    public partial class NewsPage : Page
    {
        /// <summary>
        /// Its DoWork runs off the UI thread, so every UI call from it goes through
        /// Dispatcher.Invoke.
        /// </summary>
        readonly BackgroundWorker workerOnLoad = new BackgroundWorker();
        /// <summary>
        /// Holds the last fetched list; btnMore_Click resolves a clicked ID against it.
        /// </summary>
        private List<News> newsData;
        /// <summary>
        /// True until the first fetch has been started, and set true again by ClearPage.
        /// </summary>
        bool _firstOpen = true;
        public NewsPage()
        {
            InitializeComponent();

        }
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting Silent on the underlying ActiveX browser stops it from showing
                // script-error dialogs. A failure here must not keep the news from loading.
                try
                {
                    object comObject = webBrowser1.GetType().InvokeMember("ActiveXInstance", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, webBrowser1, new object[] { });
                    ((dynamic)comObject).Silent = true;
                }
                catch (Exception ex)
                {
                    Settings.setLog("NewsPage Page_Loaded Silent", ex, Settings.LogTypes.ERROR);
                }
                // Only DoWork does anything; the completed and progress handlers are empty.
                workerOnLoad.DoWork += new DoWorkEventHandler(workerOnLoad_DoWork);
                workerOnLoad.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerOnLoad_RunWorkerCompleted);
                workerOnLoad.ProgressChanged += new ProgressChangedEventHandler(workerOnLoad_ProgressChanged);


                workerOnLoad.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Settings.setLog("NewsPage Page_Loaded", ex, Settings.LogTypes.ERROR);
            }
            // This runs right after the worker starts, without waiting for it; the worker shows
            // the loader again itself.
            await getMainWindow().showLoader(false);
        }
        public void ClearPage()
        {
            // Navigating to about:blank drops whatever news page was open.
            webBrowser1.Navigate("about:blank");
            // The list is emptied, so loading the page again fetches the news again.
            lvNews.ItemsSource = null;
            _firstOpen = true;

        }
        void workerOnLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                try
                {
                    // After the first open, reloading the page keeps the list it already has.
                    if (!_firstOpen) return;
                    // Dispatcher.Invoke returns once the async lambda reaches its first pending
                    // await, not when the loader call completes.
                    Dispatcher.Invoke(async () => {
                        await getMainWindow().showLoader(true);
                    }, DispatcherPriority.Background);
                    // Runs an empty delegate at Background priority and blocks until then, so
                    // queued higher-priority UI work, such as drawing the loader, runs first.
                    DoEvents();
                    Dispatcher.Invoke(async () => {

                        try
                        {
                            // The fetch and the binding both run on the UI thread. If either
                            // throws, the catch below only hides the loader.
                            newsData = await Utilities.ApiService.GetNews();
                            lvNews.ItemsSource = newsData;
                            // Only a non-empty list updates setting 10. It stores the newest DATE
                            // in the format "dd/MM/yyyy HH:mm:ss" of the invariant culture, as MainWindow reads it.
                            if (newsData.Count > 0)
                            {
                                var date = newsData.Max(r => r.DATE);
                                Settings.SetSetting(new TableSettings { ID = 10, Value = date.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) });
                            }
                            // After the list is filled, the browser opens the portal's home page.
                            webBrowser1.Source = new Uri("https://www.news-portal.example/");

                            getMainWindow().HideNewsCount();
                            // The browser is unloaded when the user has left the page; waiting
                            // for it here on the UI thread would never end.
                            if (webBrowser1.IsLoaded)
                                webLoaderGrid.Visibility = Visibility.Visible;
                            await getMainWindow().showLoader(false);
                        }
                        catch
                        {
                            await getMainWindow().showLoader(false);
                        }
                    });



                    // The Invoke above returns at the fetch's first pending await, so this flag is
                    // set while the fetch may still be running.
                    _firstOpen = false;
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {

            }
        }

        void workerOnLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {


        }
        void workerOnLoad_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Walks up from the clicked button to its list row, whose hidden TxtID block
                // carries the news ID.
                var parrent = GeneralFunctions.FindParent<ListViewItem>((Button)sender);

                TextBlock txtID = parrent.FindChild<TextBlock>("TxtID");
                var ID = txtID.Text;
                // With no match, item is null and the next line throws. The empty catch then
                // leaves the browser where it was.
                var item = newsData.Where(r => r.ID == ID).DefaultIfEmpty().FirstOrDefault();
                webBrowser1.Navigate($"https://www.news-portal.example/news/{item.ID}");
                webBrowser1.Visibility = Visibility.Collapsed;
                webLoaderGrid.Visibility = Visibility.Visible;
                // When called from WrapPanel_MouseLeftButtonUp, e is null. This line then throws
                // after the steps above have run, and the catch absorbs it.
                e.Handled = true;
            }
            catch (Exception exception)
            {
            }
        }

        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both scroll areas are capped 10 units below the grid's height at load time. They
                // are not updated on later resizes.
                srlList.MaxHeight = MainGrid.ActualHeight - 10;
                srlWeb.MaxHeight = MainGrid.ActualHeight - 10;
            }
            catch (Exception exception)
            {
            }
        }

        private MainWindow getMainWindow()
        {
            // The cast throws if the enclosing MetroWindow is not a MainWindow; callers rely on it
            // being one.
            return (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
        }

        private void WrapPanel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Forwards the panel click to the first Button found in its visual tree, so
                // clicking anywhere on an item opens it.
                Button btn = GeneralFunctions.FindVisualChild<Button>((WrapPanel)(sender));
                btnMore_Click(btn, null);
                e.Handled = true;
            }
            catch (Exception err)
            {
            }
        }

        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
        }

        private void lvNews_Loaded(object sender, RoutedEventArgs e)
        {
            if (lvNews.IsLoaded && webBrowser1.IsLoaded)
            {
            }
        }

        private void webBrowser1_Loaded(object sender, RoutedEventArgs e)
        {
            if (lvNews.IsLoaded && webBrowser1.IsLoaded)
            {

            }
        }

        private void webBrowser1_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Reverses btnMore_Click: once the page has loaded, the browser is shown and the
            // loader grid is hidden.
            webBrowser1.Visibility = Visibility.Visible;
            webLoaderGrid.Visibility = Visibility.Collapsed;
        }
    }
}
