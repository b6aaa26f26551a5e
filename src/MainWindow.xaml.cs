/*
 * Drives the application's main window. On load it opens the reading page in the main frame, fills
 * three hover popups and shows badge counts of news and videos newer than timestamps stored in
 * settings. It then starts a background worker that may check for a new release. Toolbar buttons
 * open secondary pages in one of two ways: as at most one tab per page type in mainTabs, or in a
 * single auxiliary MetroWindow built by GetMetroWindow, which first closes any earlier one. The
 * tab-closing paths share clearPage and detach each page from its Frame before removing the tab,
 * while closing the window is always cancelled first and then turned into a confirmed application
 * shutdown guarded by shared flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using QuranApp.Pages;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

namespace QuranApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Main and user database models, created in MetroWindow_Loaded only when still null, so a
        /// repeated Loaded event keeps the existing instances.
        /// </summary>
        private sqliteDBModel db;
        private sqliteDBModel dbUser;
        /// <summary>
        /// The one auxiliary window currently open, or null; GetMetroWindow replaces it and the
        /// window's own Closed handler clears it again.
        /// </summary>
        private MetroWindow metroWindow;
        /// <summary>
        /// Progress dialog controller stored by showMessaggeAsyncFromMainWindow and used by
        /// closeMessaggeAsyncFromMainWindow, so the two must be called in that order.
        /// </summary>
        public ProgressDialogController dialog;
        /// <summary>
        /// Stays true until the startup update check has returned; while it is true checkUpdates
        /// shows no error boxes, so the silent check at launch never pops up a message.
        /// </summary>
        private bool isFirstOpen = true;
        /// <summary>
        /// Read by min_Closing, which skips the exit prompt while this is true; the constructor
        /// clears it, so from the first close onward the prompt is shown.
        /// </summary>
        private bool isFirstOpenAfterCheck = true;
        /// <summary>
        /// Set once the user confirms exit, so the Closing events raised during the shutdown return
        /// at once instead of prompting a second time.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Runs workerOnLoad_DoWork off the UI thread; its three handlers are attached in
        /// MetroWindow_Loaded just before it is started.
        /// </summary>
        private readonly BackgroundWorker workerOnLoad = new BackgroundWorker();

        public MainWindow()
        {
            this.InitializeComponent();


            // Clearing this means min_Closing will ask for confirmation on the very first close
            // attempt.
            isFirstOpenAfterCheck = false;

            // Caps the main grid to the primary screen's size, so its content cannot stretch the
            // layout beyond one screen.
            gridMain.MaxHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
            gridMain.MaxWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
        }
        /// <summary>
        /// Runs on the worker thread. When setting 14 holds exactly "1" an update check is made.
        /// checkUpdates has no await, so it runs to its end before isFirstOpen is cleared, and this
        /// startup check keeps its error boxes suppressed. If reading the setting throws, the catch
        /// swallows it and isFirstOpen stays true.
        /// </summary>
        void workerOnLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var setting = Settings.getSettingByID(14);
                if (setting != null && setting.Value == "1")
                {
                    checkUpdates();
                }

                isFirstOpen = false;
            }
            catch (Exception E)
            {
            }
        }
        void workerOnLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        void workerOnLoad_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Runs in this order: databases, reading page, popups, news badge, video badge, then the
        /// worker. Each badge block has its own try, so a failed request or a stored date that does
        /// not parse leaves that badge hidden without stopping the other badge or the worker start.
        /// Both requests are awaited, so the UI stays responsive while they run.
        /// </summary>
        private async void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (db == null)
            {
                // The connection names are passed as given to sqliteDBModel; the user model is
                // kept separate from the main one.
                db = new sqliteDBModel("DataDirectory");
            }

            if (dbUser == null)
            {
                dbUser = new sqliteDBModel("DataDirectoryUser");
            }

            // The reading page goes into mainFrame, not into a tab, so the tab-closing code never
            // removes it.
            MainPage p = new MainPage();
            mainFrame.Navigate(p);

            string appName = Assembly.GetExecutingAssembly().GetName().Name;

            try
            {
                fillPopupWebsite();
                fillPopupFollowUs();
                fillPopupLettersWeigth();

                // Hidden before the request, so a failure anywhere below leaves no stale badge on
                // screen.
                grdNewsLatestCount.Visibility = Visibility.Hidden;

                List<News> lstNews = await ApiService.GetNews();
                var LastOpenNewsDate = Settings.getSettingByID(10);
                // A missing setting or an empty value counts as no previous visit, in which case
                // every news item returned is counted as new.
                string LastOpenNewsDateText = LastOpenNewsDate?.Value ?? "";

                CultureInfo provider = CultureInfo.InvariantCulture;
                int newsCount = lstNews.Count;
                if (!string.IsNullOrEmpty(LastOpenNewsDateText))
                {
                    // The stored text must match this exact pattern under the invariant culture;
                    // any other form makes ParseExact throw, and the catch then leaves the badge
                    // hidden.
                    var _LastOpenNewsDate = DateTime.ParseExact(LastOpenNewsDateText, "dd/MM/yyyy HH:mm:ss", provider);
                    // Only items strictly newer than the stored timestamp count, so an item dated
                    // exactly at the last visit is not shown as new.
                    newsCount = lstNews.Where(r => r.DATE > _LastOpenNewsDate).Count();
                }
                if (newsCount > 0)
                {
                    grdNewsLatestCount.Visibility = Visibility.Visible;
                    // Counts below 100 are shown as digits and larger ones are capped: 42 shows
                    // "42", while 100 or 150 both show "+99".
                    txtNewsLatestCount.Text = newsCount < 100 ? newsCount.ToString() : "+99";
                }
            }
            catch (Exception E)
            {
            }

            try
            {
                // Same steps as the news badge, with setting 11 as the last-visit timestamp for
                // the video list.
                grdVideosLatestCount.Visibility = Visibility.Hidden;

                List<Video> lstVideos = await ApiService.GetVideos();
                var LastOpenvideosDate = Settings.getSettingByID(11);
                string LastOpenvideosDateText = LastOpenvideosDate?.Value ?? "";

                CultureInfo provider = CultureInfo.InvariantCulture;
                int videosCount = lstVideos.Count;
                if (!string.IsNullOrEmpty(LastOpenvideosDateText))
                {
                    var _LastOpenvideosDate = DateTime.ParseExact(LastOpenvideosDateText, "dd/MM/yyyy HH:mm:ss", provider);
                    videosCount = lstVideos.Where(r => r.DATE > _LastOpenvideosDate).Count();
                }
                if (videosCount > 0)
                {
                    grdVideosLatestCount.Visibility = Visibility.Visible;
                    txtVideosLatestCount.Text = videosCount < 100 ? videosCount.ToString() : "+99";
                }
            }
            catch (Exception E)
            {
            }

            try
            {
                // Attached just before RunWorkerAsync, so the update check only starts after both
                // badge requests have finished or failed.
                workerOnLoad.DoWork += new DoWorkEventHandler(workerOnLoad_DoWork);
                workerOnLoad.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerOnLoad_RunWorkerCompleted);
                workerOnLoad.ProgressChanged += new ProgressChangedEventHandler(workerOnLoad_ProgressChanged);
                workerOnLoad.RunWorkerAsync();
            }
            catch (Exception E)
            {
            }
        }

        public void HideNewsCount()
        {
            // Only hides the badge; the stored timestamp in setting 10 is not changed here, so the
            // next load counts again from the old value.
            grdNewsLatestCount.Visibility = Visibility.Hidden;
        }

        public void HideVideosCount()
        {
            // Only hides the badge; setting 11 is left as it was.
            grdVideosLatestCount.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Keeps at most one auxiliary window. Any open one is closed before a new right-to-left
        /// window is created, sized 400 by 350 and centred on this window as its owner. Callers
        /// resize it afterwards as needed, add their own Closing handlers, set its content and
        /// choose between Show and ShowDialog.
        /// </summary>
        private MetroWindow GetMetroWindow(string title)
        {
            if (metroWindow != null) metroWindow.Close();

            metroWindow = new MetroWindow
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                FlowDirection = FlowDirection.RightToLeft,
                Title = title,
                Width = 400,
                Height = 350,
            };

            // Clears the field when this window closes, so the next call does not try to close a
            // window that has already gone.
            metroWindow.Closed += (o, args) =>
            {
                metroWindow = null;
            };

            return metroWindow;
        }

        /// <summary>
        /// Shows the settings page modally. ShowDialog blocks until that window closes, and only
        /// then are the reading page's fonts refreshed, so font changes made in the dialog take
        /// effect at once. Errors are logged rather than swallowed.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var metroWindow = GetMetroWindow("الإعدادات");

                Frame myFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                // The settings page is loaded by relative URI instead of being constructed here.
                myFrame.Navigate(new Uri("Pages/SettingsPage.xaml", UriKind.RelativeOrAbsolute));

                // Returns focus to the main window as the dialog closes; a failure is ignored so
                // it can never block the closing.
                metroWindow.Closing += (o, args) =>
                {
                    try
                    {
                        this.Activate();
                    }
                    catch
                    {
                    }
                };

                metroWindow.Content = myFrame;
                // A resource reference rather than a fixed brush, so the glow follows
                // AccentColorBrush if the theme changes while the window is open.
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");

                metroWindow.ShowDialog();

                // The first Frame found under the main window hosts the reading page, whose fonts
                // are refreshed.
                var MainPage = Application.Current.MainWindow.FindChildren<Frame>(false).FirstOrDefault().Content as MainPage;
                // If the first Frame does not hold a MainPage the cast gives null, this call
                // throws and the catch logs it.
                MainPage.FillFonts("", 0);
            }
            catch (Exception ex)
            {
                Settings.setLog("Button Settings Click", ex, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// Opens the about page as a tab, or selects the existing one. Every tab is expected to
        /// hold a Frame whose content is a Page; a tab that breaks this makes the cast chain throw
        /// and the click does nothing.
        /// </summary>
        private void btnAboutUs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < mainTabs.Items.Count; i++)
                {
                    var content = (((mainTabs.Items[i] as MetroTabItem).Content as Frame).Content as Page);
                    if (content is AboutUsPage)
                    {
                        mainTabs.SelectedIndex = i;
                        return;
                    }
                }

                MetroTabItem item = new MetroTabItem();
                // The close menu is built by GeneralFunctions.getCloseTabMenu with this window
                // passed in.
                item.ContextMenu = GeneralFunctions.getCloseTabMenu(this);

                Frame f = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var page = new AboutUsPage();
                f.Navigate(page);

                item.Content = f;
                item.CloseButtonEnabled = true;

                //Binding CloseTabCommandParameter
                Binding binding = new Binding("Header");
                // The binding's source is the tab itself, so the close command receives the tab's
                // current Header as its parameter.
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                item.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);

                var headerText = "عنا";
                item.Header = GeneralFunctions.Truncate(headerText, 30);
                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                // Inserting at Items.Count appends the tab at the end, and selecting it brings it
                // to the front.
                mainTabs.Items.Insert(mainTabs.Items.Count, item);
                mainTabs.SelectedItem = item;
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Tabs whose header starts with "sizes" cancel their own closing and keep their page.
        /// </summary>
        private void MetroTabControl_TabItemClosingEvent(object sender, BaseMetroTabControl.TabItemClosingEventArgs e)
        {
            try
            {
                if (((MetroTabItem)e.ClosingTabItem).Header.ToString().StartsWith("sizes"))
                {
                    e.Cancel = true;
                    return;
                }

                // For every other tab the page is cleaned up and detached from its Frame before
                // the control removes the tab; failures here are ignored so the tab still closes.
                try
                {
                    Frame frm = (e.ClosingTabItem as MetroTabItem).Content as Frame;
                    Page page = frm.Content as Page;

                    // clearPage runs first so news and video pages can release their own state;
                    // then clearing both Content properties drops the page's visual tree from the
                    // tab.
                    clearPage(page);
                    page.Content = null;
                    frm.Content = null;
                }
                catch
                {
                }
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Opens SettingsAppPage as a single tab, selecting the existing one if present. It is also
        /// called with null arguments by the "+" item of the letter-weight popup, and neither
        /// argument is read.
        /// </summary>
        private async void btnCheckUpdates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < mainTabs.Items.Count; i++)
                {
                    var content = (((mainTabs.Items[i] as MetroTabItem).Content as Frame).Content as Page);
                    if (content is SettingsAppPage)
                    {
                        mainTabs.SelectedIndex = i;
                        return;
                    }
                }

                MetroTabItem item = new MetroTabItem();
                item.ContextMenu = GeneralFunctions.getCloseTabMenu(this);

                Frame f = new Frame
                {
                    NavigationUIVisibility = NavigationUIVisibility.Hidden,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var page = new SettingsAppPage();
                f.Navigate(page);

                item.Content = f;
                item.CloseButtonEnabled = true;

                //Binding CloseTabCommandParameter
                Binding binding = new Binding("Header");
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                item.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);

                var headerText = "إعدادات الحسابات العددية";
                item.Header = GeneralFunctions.Truncate(headerText, 30);
                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                mainTabs.Items.Insert(mainTabs.Items.Count, item);
                mainTabs.SelectedItem = item;
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Compares the running assembly's version string with text downloaded from the update
        /// server and, when they differ, offers to open the installer link. Without a connection it
        /// returns at once. All exceptions, including network errors during the download, are
        /// swallowed without a message.
        /// </summary>
        private async void checkUpdates()
        {
            try
            {
                // The connection error box appears only for checks made after startup, because
                // isFirstOpen is true during the startup check.
                if (GeneralFunctions.CheckConnection() == false)
                {
                    if (isFirstOpen == false)
                        MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما، يرجى التأكد من الإتصال بالإنترنت والمحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);

                    return;
                }

                {
                    // Four-part version string of the running assembly.
                    string versionCheck = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    string version = "";
                    using (WebClient wc = new WebClient())
                    {
                        // Process-wide setting: it enables TLS 1.0, 1.1 and 1.2 for this download
                        // and for every later ServicePointManager-based connection in the
                        // application.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        // Browser-like request headers sent with the download.
                        wc.Headers.Add("Accept-Language", " en-US");
                        wc.Headers.Add("Accept", " text/html, application/xhtml+xml, */*");
                        wc.Headers.Add("User-Agent", "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)");

                        // DownloadString blocks until the whole response is read; a network error
                        // throws here and lands in the outer catch with no message.
                        version = wc.DownloadString("https://www.quranreader.example/update/update.txt");
                    }
                    // Both strings must be non-empty and differ as exact, case-sensitive text;
                    // they are not parsed or compared as version numbers.
                    if (versionCheck != version & !string.IsNullOrEmpty(versionCheck) && !string.IsNullOrEmpty(version))
                    {
                        var confirmationDialogSettings = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "تحديث",
                            NegativeButtonText = "إلغاء"
                        };

                        // On Yes the installer link is handed to Process.Start; on No nothing
                        // further happens.
                        if (MessageBox.Show("يوجد تحديث جديد، هل تريد التحديث؟", "تحديث", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Process.Start("https://www.quranreader.example/update/setup.exe");
                        }
                    }
                    else
                    {
                        var settings = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "إغلاق",
                            AnimateShow = true,
                            AnimateHide = false
                        };
                        // Reached when the versions match or either string is empty; the box is
                        // shown only for checks made after startup.
                        if (isFirstOpen == false)
                            MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما، يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
                    }
                }
            }
            catch (Exception E)
            {
            }

        }

        /// <summary>
        /// Shows a MahApps progress dialog and keeps its controller in dialog.
        /// closeMessaggeAsyncFromMainWindow must run only after this has completed, because it
        /// reads that field.
        /// </summary>
        public async Task showMessaggeAsyncFromMainWindow()
        {
            dialog = await this.ShowProgressAsync("الرجاء الانتظار", "", settings: null);
        }

        public async Task closeMessaggeAsyncFromMainWindow()
        {
            // dialog is null if no progress dialog was shown first, and the call then throws.
            await dialog.CloseAsync();
        }
        /// <summary>
        /// Toggles loaderGrid. Collapsed removes it from the layout, not just from view. Nothing is
        /// awaited, so the returned Task is already complete.
        /// </summary>
        public async Task showLoader(bool isVisible)
        {
            try
            {
                if (isVisible)
                {
                    loaderGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    loaderGrid.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Shows the feedback page modally in the auxiliary window, then refreshes the reading
        /// page's fonts in the same way as the settings dialog. Errors are swallowed instead of
        /// logged.
        /// </summary>
        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var metroWindow = GetMetroWindow("التغذية الراجعة");

                Frame myFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                myFrame.Navigate(new Uri("Pages/FeedBackPage.xaml", UriKind.RelativeOrAbsolute));

                metroWindow.Closing += (o, args) =>
                {
                    try
                    {
                        this.Activate();
                    }
                    catch
                    {
                    }
                };

                metroWindow.Content = myFrame;
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");

                metroWindow.ShowDialog();

                // Same font refresh as after the settings dialog.
                var MainPage = Application.Current.MainWindow.FindChildren<Frame>(false).FirstOrDefault().Content as MainPage;
                MainPage.FillFonts("", 0);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Shows the bookmarks grid in a modeless 600 by 400 auxiliary window. When it closes, the
        /// reading page in the selected tab is redrawn, but only if the grid page reports a change.
        /// </summary>
        private void btnBookmarks_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var metroWindow = GetMetroWindow("الاشارات المرجعية");

                Frame myFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var BookmarksGridPage = new BookmarksGridPage();
                myFrame.Navigate(BookmarksGridPage);

                // Overrides GetMetroWindow's 400 by 350 size; position and direction repeat its
                // defaults.
                metroWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                metroWindow.FlowDirection = FlowDirection.RightToLeft;
                metroWindow.Width = 600;
                metroWindow.Height = 400;

                metroWindow.Closing += (o, args) =>
                {
                    try
                    {
                        this.Activate();
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Nothing is redrawn unless the grid page reports changed data.
                        if (BookmarksGridPage.isChangedData == false)
                            return;

                        // Expects the selected tab to hold a MainPage; otherwise the cast throws
                        // and the redraw is skipped silently. The current page and sura are
                        // redrawn, with -1 and true passed as given.
                        var page = (MainPage)((Frame)((MetroTabItem)this.mainTabs.SelectedItem).Content).Content;
                        page.fillPageData(page._CurrentPageNo, page._CurrentSuraNo, -1, true);
                    }
                    catch (Exception ex)
                    {

                    }
                };

                metroWindow.Content = myFrame;
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");

                metroWindow.Show();
            }
            catch (Exception ex)
            {
                Settings.setLog("Button btnBookmarks_Click", ex, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// Same pattern as the bookmarks window, with the memories grid and its own change flag
        /// deciding whether the reading page is redrawn on close.
        /// </summary>
        private void btnMemories_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var metroWindow = GetMetroWindow("المذكرات");

                Frame myFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var MemoriesGridPage = new MemoriesGridPage();
                myFrame.Navigate(MemoriesGridPage);

                metroWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                metroWindow.FlowDirection = FlowDirection.RightToLeft;
                metroWindow.Width = 600;
                metroWindow.Height = 400;

                metroWindow.Closing += (o, args) =>
                {
                    try
                    {
                        this.Activate();
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (MemoriesGridPage.isChangedData == false)
                            return;

                        // Same MainPage expectation as the bookmarks redraw: another page in the
                        // selected tab makes this throw silently.
                        var page = (MainPage)((Frame)((MetroTabItem)this.mainTabs.SelectedItem).Content).Content;
                        page.fillPageData(page._CurrentPageNo, page._CurrentSuraNo, -1, true);
                    }
                    catch (Exception ex)
                    {

                    }
                };

                metroWindow.Content = myFrame;
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");

                metroWindow.Show();
            }
            catch (Exception ex)
            {
                Settings.setLog("Button btnMemories_Click", ex, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// Opens the readers page in a modeless 600 by 400 window, unless a window with that title
        /// already exists, in which case that one is restored instead.
        /// </summary>
        private void btnReaders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Searches every open window of the application by title; the first match is set
                // back to Normal and no second readers window is created. This check comes before
                // GetMetroWindow, which would otherwise close the existing auxiliary window.
                foreach (var win in Application.Current.Windows)
                {
                    var windw = (Window)win;
                    if (windw.Title == "القراء")
                    {
                        windw.WindowState = WindowState.Normal;
                        return;
                    }
                }
                var metroWindow = GetMetroWindow("القراء");

                Frame myFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var ReadersPage = new ReadersPage();
                myFrame.Navigate(ReadersPage);
                metroWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                metroWindow.FlowDirection = FlowDirection.RightToLeft;
                metroWindow.Width = 600;
                metroWindow.Height = 400;

                // check_Page_Closing is subscribed first, so it runs before the focus handler,
                // because event handlers run in subscription order.
                metroWindow.Closing += ReadersPage.check_Page_Closing;
                metroWindow.Closing += (o, args) =>
                {
                    try
                    {
                        this.Activate();
                    }
                    catch
                    {
                    }
                };

                metroWindow.Content = myFrame;
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");

                metroWindow.Show();
            }
            catch (Exception ex)
            {
                // Errors from this handler are logged under the same label as the memories button.
                Settings.setLog("Button btnMemories_Click", ex, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// The close is always cancelled first. While any of the three closing flags is set the
        /// method returns with the close cancelled and no prompt. Otherwise the user is asked; on
        /// Yes both flags are set before Shutdown, so the Closing events that follow return at
        /// once, and on No the close stays cancelled.
        /// </summary>
        private void min_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
                var confirmationDialogSettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "نعم",
                    NegativeButtonText = "إلغاء"
                };

                if (this.isClosing == true || this.isFirstOpenAfterCheck == true || GeneralFunctions.isClosing == true)
                    return;

                if (MessageBox.Show("هل أنت متأكد من الخروج؟", "تنبية", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    this.isClosing = true;
                    // The static flag lets code outside this window see that shutdown has started.
                    GeneralFunctions.isClosing = true;
                    Application.Current.Shutdown();
                    // Blocks the UI thread for 100 ms after the shutdown request.
                    Thread.Sleep(100);
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (Exception e1)
            {
                // Only the message text is logged; no exception object is passed.
                Settings.setLog("min_Closing 1:" + e1.Message, null, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// Invokes an empty delegate at Background priority and waits for it. Invoke returns only
        /// after the queued work at higher priorities, such as layout and rendering, has run, so
        /// pending UI updates are flushed.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        private void mainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Forces full opacity on every ContentControlEx inside the window-command header. ToList
        /// takes a snapshot of the controls before any of them is changed.
        /// </summary>
        private void WindowCommandsHeader_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var item in GeneralFunctions.FindVisualChildren<ContentControlEx>(this.WindowCommandsHeader).ToList())
            {
                item.Opacity = 1;
            }
        }
        /// <summary>
        /// Opens the popup; the mouse-leave and mouse-enter handlers below close it again.
        /// </summary>
        private void btnLettersWeigth_Click(object sender, RoutedEventArgs e)
        {
            popupLettersWeigth.IsOpen = true;
        }

        /// <summary>
        /// Resets scrollMain to its start on both axes.
        /// </summary>
        public void scrollToTop()
        {
            try
            {
                scrollMain.ScrollToTop();
                scrollMain.ScrollToVerticalOffset(0);
                scrollMain.ScrollToHome();
                scrollMain.ScrollToHorizontalOffset(0);
            }
            catch (Exception E1)
            {
            }
        }

        /// <summary>
        /// Closes the tab whose context menu was clicked. The page is cleaned up and detached from
        /// its Frame, the tab is removed and the first tab is selected. If the tab cannot be found
        /// in mainTabs, nothing changes.
        /// </summary>
        public async void CloseTabMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                MetroTabItem tabToClose = null;
                if (menuItem != null)
                {
                    // The menu item's parent is the ContextMenu, whose PlacementTarget is the tab
                    // it was opened on.
                    tabToClose = (menuItem.Parent as ContextMenu).PlacementTarget as MetroTabItem;
                }
                if (tabToClose != null)
                {
                    int index = -1;
                    for (int i = 0; i < mainTabs.Items.Count; i++)
                    {
                        // The loop runs to the end, so if the same tab appeared twice its last
                        // index would win.
                        if (tabToClose == mainTabs.Items[i])
                        {
                            index = i;
                        }
                    }
                    if (index != -1)
                    {
                        try
                        {
                            Frame frm = (mainTabs.Items[index] as MetroTabItem).Content as Frame;
                            Page page = frm.Content as Page;

                            clearPage(page);
                            page.Content = null;
                            frm.Content = null;
                        }
                        catch
                        {
                        }

                        // After removal the first tab is selected, not a neighbour of the closed
                        // one.
                        mainTabs.Items.RemoveAt(index);
                        mainTabs.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Closes every tab except index 0 and mainTabItem. The walk goes backward, so RemoveAt
        /// never shifts indexes still to be visited: with four tabs, i visits 3, 2 and 1, and index
        /// 0 is never visited. The clicked tab only has to exist; it is not kept.
        /// </summary>
        public async void CloseTabMenuAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                MetroTabItem tabToClose = null;
                if (menuItem != null)
                {
                    tabToClose = (menuItem.Parent as ContextMenu).PlacementTarget as MetroTabItem;
                }
                if (tabToClose != null)
                {
                    for (int i = mainTabs.Items.Count - 1; i >= 1; i--)
                    {
                        if (this.mainTabItem != this.mainTabs.Items[i])
                        {
                            try
                            {
                                Frame frm = (mainTabs.Items[i] as MetroTabItem).Content as Frame;
                                Page page = frm.Content as Page;

                                clearPage(page);
                                page.Content = null;
                                frm.Content = null;
                            }
                            catch
                            {
                            }
                            mainTabs.Items.RemoveAt(i);
                        }
                    }
                    mainTabs.SelectedIndex = 0;
                }
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Closes every tab except the clicked one, mainTabItem and index 0, then selects index 1.
        /// Example with mainTabItem at index 0 and tabs A, B, C, D where C is clicked: D goes at i
        /// 3, C stays at i 2, B goes at i 1, leaving A and C with C at index 1 and selected.
        /// </summary>
        public async void CloseTabMenuOthers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                MetroTabItem tabToClose = null;
                if (menuItem != null)
                {
                    tabToClose = (menuItem.Parent as ContextMenu).PlacementTarget as MetroTabItem;
                }
                if (tabToClose != null)
                {
                    for (int i = mainTabs.Items.Count - 1; i >= 1; i--)
                    {
                        if (tabToClose != this.mainTabs.Items[i] && this.mainTabItem != this.mainTabs.Items[i])
                        {
                            try
                            {
                                Frame frm = (mainTabs.Items[i] as MetroTabItem).Content as Frame;
                                Page page = frm.Content as Page;

                                clearPage(page);
                                page.Content = null;
                                frm.Content = null;
                            }
                            catch
                            {
                            }
                            mainTabs.Items.RemoveAt(i);
                        }
                    }
                    mainTabs.SelectedIndex = 1;
                }
            }
            catch (Exception E1)
            {
            }
        }

        /// <summary>
        /// Only VideosPage and NewsPage have cleanup here; every other page passes through
        /// unchanged, and failures are ignored.
        /// </summary>
        void clearPage(Page page)
        {
            try
            {
                if (page is VideosPage)
                {
                    (page as VideosPage).ClearPage();
                }
                if (page is NewsPage)
                {
                    (page as NewsPage).ClearPage();
                }
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Opens the news page as a single tab, or selects the existing one, following the same
        /// steps as the about tab.
        /// </summary>
        private void btnNews_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < mainTabs.Items.Count; i++)
                {
                    var content = (((mainTabs.Items[i] as MetroTabItem).Content as Frame).Content as Page);
                    if (content is NewsPage)
                    {
                        mainTabs.SelectedIndex = i;
                        return;
                    }
                }

                MetroTabItem item = new MetroTabItem();
                item.ContextMenu = GeneralFunctions.getCloseTabMenu(this);

                Frame f = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var page = new NewsPage();
                f.Navigate(page);

                item.Content = f;
                item.CloseButtonEnabled = true;

                //Binding CloseTabCommandParameter
                Binding binding = new Binding("Header");
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                item.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);

                var headerText = "الأخبار";
                item.Header = GeneralFunctions.Truncate(headerText, 30);
                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                mainTabs.Items.Insert(mainTabs.Items.Count, item);
                mainTabs.SelectedItem = item;
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Opens the videos page as a single tab, or selects the existing one; closing it runs the
        /// VideosPage cleanup in clearPage.
        /// </summary>
        private void btnVideos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < mainTabs.Items.Count; i++)
                {
                    var content = (((mainTabs.Items[i] as MetroTabItem).Content as Frame).Content as Page);
                    if (content is VideosPage)
                    {
                        mainTabs.SelectedIndex = i;
                        return;
                    }
                }

                MetroTabItem item = new MetroTabItem();
                item.ContextMenu = GeneralFunctions.getCloseTabMenu(this);

                Frame f = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var page = new VideosPage();
                f.Navigate(page);

                item.Content = f;
                item.CloseButtonEnabled = true;

                //Binding CloseTabCommandParameter
                Binding binding = new Binding("Header");
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                item.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);

                var headerText = "الفيديوهات";
                item.Header = GeneralFunctions.Truncate(headerText, 30);
                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                mainTabs.Items.Insert(mainTabs.Items.Count, item);
                mainTabs.SelectedItem = item;
            }
            catch (Exception E1)
            {
            }
        }
        /// <summary>
        /// Whenever the window returns to Normal it is maximized again, so in practice it is either
        /// maximized or minimized.
        /// </summary>
        private void min_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
            }
        }
        /// <summary>
        /// Opens the share page in a modeless 600 by 600 auxiliary window. Description and Type are
        /// passed straight to the page, with Type defaulting to -1. A blank Url leaves the page's
        /// url unset, and a null Url throws, so nothing opens.
        /// </summary>
        public void openSharePage(string Url, string Description, int Type = -1)
        {
            try
            {
                var metroWindow = this.GetMetroWindow("صفحة المشاركة");

                Frame myFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                SharePage objSharePage = new SharePage();
                objSharePage.Description = Description;

                // Count() runs over the trimmed string's characters, so zero means the Url was
                // empty or whitespace only.
                if (Url.Trim().Count() > 0)
                {
                    objSharePage.url = Url;
                }

                objSharePage.Type = Type;
                myFrame.Navigate(objSharePage);

                metroWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                metroWindow.FlowDirection = FlowDirection.RightToLeft;
                metroWindow.Width = 600;
                metroWindow.Height = 600;
                metroWindow.Closing += (o, args) =>
                {
                    try
                    {
                        this.Activate();
                    }
                    catch
                    {
                    }
                };

                metroWindow.Content = myFrame;
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");

                metroWindow.Show();
            }
            catch (Exception expc)
            {
            }
        }
        private void btnLettersWeigth_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the letter-weight popup list: one item per row of LetterWeights_NamesSet,
        /// tagged with its ID, plus a trailing "+" item for adding or editing. The item whose Tag
        /// text equals setting 12 is shown bold with a check mark in front of its name.
        /// </summary>
        public void fillPopupLettersWeigth()
        {
            try
            {
                // Opens its own user-database model just for this read and disposes it afterwards;
                // this local hides the dbUser field.
                using (sqliteDBModel dbUser = new sqliteDBModel("DataDirectoryUser"))
                {
                    // ToList loads all rows before they are projected into ListViewItems.
                    var lstData = dbUser.LetterWeights_NamesSet.ToList().Select(r =>
                    {
                        var mi = new ListViewItem()
                        {
                            Content = r.Name,
                            Tag = r.ID,
                            Foreground = new SolidColorBrush(Colors.Black)
                        };
                        return mi;
                    }).ToList();

                    lstData.Add(new ListViewItem()
                    {
                        Content = "إضافة حساب / تعديل",
                        Tag = "+",
                        Foreground = new SolidColorBrush(Colors.Black)
                    });

                    TableSettings LetterWeights_Name_ID = Settings.getSettingByID(12);

                    for (int i = 0; i < lstData.Count; i++)
                    {
                        // The Tag is compared as text: a setting value of "3" matches the row
                        // whose ID is 3. Only the first match is marked, because of the break.
                        if (LetterWeights_Name_ID != null && LetterWeights_Name_ID.Value == lstData[i].Tag.ToString())
                        {
                            StackPanel mi = new StackPanel();
                            mi.Orientation = Orientation.Horizontal;
                            mi.HorizontalAlignment = HorizontalAlignment.Stretch;

                            TextBlock txt = new TextBlock();
                            txt.Text = (string)lstData[i].Content;
                            txt.Margin = new Thickness(5, 0, 5, 0);

                            // The check mark copies rectCheck's DataContext, opacity mask and
                            // fill, so it looks like that icon while being a separate element,
                            // since one element cannot sit in two parents.
                            Rectangle rect = new Rectangle() { DataContext = rectCheck.DataContext };
                            rect.Width = 15;
                            rect.Height = 15;
                            rect.FlowDirection = FlowDirection.LeftToRight;
                            rect.OpacityMask = rectCheck.OpacityMask;
                            rect.Fill = rectCheck.Fill;
                            mi.Children.Add(rect);
                            mi.Children.Add(txt);

                            lstData[i].FontWeight = FontWeights.Bold;

                            // The plain text content is replaced by a horizontal panel holding the
                            // check mark first and then the name.
                            lstData[i].Content = mi;

                            break;
                        }
                    }

                    this.popupLettersWeigthList.ItemsSource = lstData;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// The "+" item opens the SettingsAppPage tab. Any other item saves its ID as setting 12,
        /// rebuilds the list so the check mark moves to it and, if the selected tab holds a
        /// MainPage, recalculates its letter counts for both the page and the search.
        /// </summary>
        private void popupLettersWeigthListItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item != null)
            {
                // The popup is closed before any action, so it is gone even if the action fails.
                popupLettersWeigth.IsOpen = false;
                if (item.Tag.ToString() == "+")
                {
                    try
                    {
                        this.btnCheckUpdates_Click(null, null);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    try
                    {
                        int ID = 0;
                        // A tag that does not parse leaves ID at 0, and 0 is then saved as the
                        // selection.
                        int.TryParse(item.Tag.ToString(), out ID);

                        TableSettings LetterWeights_Name_ID = new TableSettings() { ID = 12, Value = ID.ToString() };
                        Settings.SetSetting(LetterWeights_Name_ID);

                        fillPopupLettersWeigth();

                        var MainPage = ((Frame)((MetroTabItem)this.mainTabs.SelectedItem).Content).Content as MainPage;
                        if (MainPage != null)
                        {
                            MainPage.CalcLettersDuplicates();
                            MainPage.CalcLettersDuplicatesSearch();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            // Marking the preview event handled stops the click from being routed further, so the
            // list's own selection handling does not act on it.
            e.Handled = true;
        }
        private void popupLettersWeigth_MouseLeave(object sender, MouseEventArgs e)
        {
            // The popup stays open only while the pointer is over the button or the popup itself.
            popupLettersWeigth.IsOpen = false;
            e.Handled = true;
        }
        private void btnLettersWeigth_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        private void popupLettersWeigth_MouseEnter(object sender, MouseEventArgs e)
        {
            // Reopening on enter keeps the popup up while the pointer moves from the button into
            // it.
            popupLettersWeigth.IsOpen = true;
            e.Handled = true;
        }
        private void scrollMain_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the main scroll area, or the videos or readers buttons below, closes the
            // letter-weight popup.
            popupLettersWeigth.IsOpen = false;
        }
        private void btnVideos_MouseEnter(object sender, MouseEventArgs e)
        {
            popupLettersWeigth.IsOpen = false;
        }

        private void btnReaders_MouseEnter(object sender, MouseEventArgs e)
        {
            popupLettersWeigth.IsOpen = false;
        }

        /// <summary>
        /// Opens the advanced search page as a single tab, or selects the existing one.
        /// </summary>
        private void btnAdvanceSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = 0; i < mainTabs.Items.Count; i++)
                {
                    var content = (((mainTabs.Items[i] as MetroTabItem).Content as Frame).Content as Page);
                    if (content is AdvanceSearchPage)
                    {
                        mainTabs.SelectedIndex = i;
                        return;
                    }
                }

                MetroTabItem item = new MetroTabItem();
                item.ContextMenu = GeneralFunctions.getCloseTabMenu(this);

                Frame f = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                var page = new AdvanceSearchPage();
                f.Navigate(page);

                item.Content = f;
                item.CloseButtonEnabled = true;

                //Binding CloseTabCommandParameter
                Binding binding = new Binding("Header");
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                item.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);

                var headerText = "بحث متقدم";
                item.Header = GeneralFunctions.Truncate(headerText, 30);
                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                mainTabs.Items.Insert(mainTabs.Items.Count, item);
                mainTabs.SelectedItem = item;
            }
            catch (Exception E1)
            {
            }
        }

        private void btnFollowUs_Click(object sender, RoutedEventArgs e)
        {
            // The follow-us popup opens on click and closes when the pointer leaves it.
            popupFollowUs.IsOpen = true;
        }
        private void popupFollowUs_MouseEnter(object sender, MouseEventArgs e)
        {
            popupFollowUs.IsOpen = true;
            e.Handled = true;
        }
        private void popupFollowUs_MouseLeave(object sender, MouseEventArgs e)
        {
            popupFollowUs.IsOpen = false;
            e.Handled = true;
        }
        /// <summary>
        /// Fills the follow-us popup with a fixed list of four social links; each Tag holds the
        /// link that is opened on click.
        /// </summary>
        public void fillPopupFollowUs()
        {
            try
            {
                var lstData = new List<ListViewItem>();

                lstData.Add(new ListViewItem()
                {
                    Content = "فيسبوك",
                    Tag = "https://www.facebook.com/QuranReaderPage/",
                    Foreground = new SolidColorBrush(Colors.Black)
                });
                lstData.Add(new ListViewItem()
                {
                    Content = "يوتيوب",
                    Tag = "https://www.youtube.com/channel/YOUTUBE_CHANNEL_ID",
                    Foreground = new SolidColorBrush(Colors.Black)
                });
                lstData.Add(new ListViewItem()
                {
                    Content = "تويتر",
                    Tag = "https://twitter.com/QuranReaderPage",
                    Foreground = new SolidColorBrush(Colors.Black)
                });
                lstData.Add(new ListViewItem()
                {
                    Content = "+جوجل",
                    Tag = "https://plus.google.com/u/0/GOOGLE_PLUS_USER_ID",
                    Foreground = new SolidColorBrush(Colors.Black)
                });


                this.popupFollowUsList.ItemsSource = lstData;
            }
            catch (Exception ex)
            {
            }
        }
        private void popupFollowUsItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item != null)
            {
                try
                {
                    // The Tag text is handed to Process.Start; failures are ignored.
                    System.Diagnostics.Process.Start(item.Tag.ToString());
                }
                catch (Exception ex)
                {
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// These direct buttons open the same links without the popup and are not wrapped in a try.
        /// </summary>
        private void btnFollowUsGoogle_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://plus.google.com/u/0/GOOGLE_PLUS_USER_ID");
        }

        private void btnFollowUsFacebook_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.facebook.com/QuranReaderPage/");
        }

        private void btnFollowUYoutube_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.youtube.com/channel/YOUTUBE_CHANNEL_ID");
        }

        private void btnFollowUTwitter_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://twitter.com/QuranReaderPage");
        }

        /// <summary>
        /// The website popup opens on click and closes when the pointer leaves it.
        /// </summary>
        private void btnWebsite_Click(object sender, RoutedEventArgs e)
        {
            popupWebsite.IsOpen = true;
        }
        private void popupWebsite_MouseEnter(object sender, MouseEventArgs e)
        {
            popupWebsite.IsOpen = true;
            e.Handled = true;
        }
        private void popupWebsite_MouseLeave(object sender, MouseEventArgs e)
        {
            popupWebsite.IsOpen = false;
            e.Handled = true;
        }
        /// <summary>
        /// Fills the website popup with a fixed list of five site sections; each Tag holds the link
        /// that is opened on click.
        /// </summary>
        public void fillPopupWebsite()
        {
            try
            {
                var lstData = new List<ListViewItem>();

                lstData.Add(new ListViewItem()
                {
                    Content = "فتح الرحمن لمعربات القرآن",
                    Tag = "https://www.quranreader.example/%D8%A7%D8%B9%D8%B1%D8%A7%D8%A8_%D9%81%D8%AA%D8%AD_%D8%A7%D9%84%D8%B1%D8%AD%D9%85%D9%86",
                    Foreground = new SolidColorBrush(Colors.Black)
                });
                lstData.Add(new ListViewItem()
                {
                    Content = "مكتبة الموقع",
                    Tag = "https://www.quranreader.example/library",
                    Foreground = new SolidColorBrush(Colors.Black)
                });
                lstData.Add(new ListViewItem()
                {
                    Content = "المعاجم",
                    Tag = "https://www.quranreader.example/mojam",
                    Foreground = new SolidColorBrush(Colors.Black)
                });
                lstData.Add(new ListViewItem()
                {
                    Content = "إعراب القرآن",
                    Tag = "https://www.quranreader.example/irab/sura1/aya1",
                    Foreground = new SolidColorBrush(Colors.Black)
                });
                lstData.Add(new ListViewItem()
                {
                    Content = "مجاز القرآن",
                    Tag = "https://www.quranreader.example/majaz/sura1/aya1",
                    Foreground = new SolidColorBrush(Colors.Black)
                });

                this.popupWebsiteList.ItemsSource = lstData;
            }
            catch (Exception ex)
            {
            }
        }
        private void popupWebsiteItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item != null)
            {
                try
                {
                    // Same as the follow-us items: the Tag text goes to Process.Start, and
                    // failures are ignored.
                    System.Diagnostics.Process.Start(item.Tag.ToString());
                }
                catch (Exception ex)
                {
                }
            }
            e.Handled = true;
        }
    }
}
