/*
 * Fetches the video list once per page instance, shows it, and loads the chosen entry's URL in the
 * embedded browser. videosData doubles as the loaded flag: Page_Loaded fetches only when it is
 * null, and ClearPage resets it so the next load fetches again.
 */
using MahApps.Metro.Controls;
using QuranApp.Utilities;
using QuranApp.sqliteModal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// The videos of the content server: the list, and the chosen video in the browser. Opening
    /// the page stores the newest video date (setting 11) and hides the main window's badge.
    /// </summary>
    public partial class VideosPage : Page
    {
        private List<Video> videosData;

        public VideosPage()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded fires again each time the page is shown, so the list is fetched only once
                // until ClearPage runs.
                if (videosData != null) return;
                await getMainWindow().showLoader(true);
                videosData = await ApiService.GetVideos();
                lvVideos.ItemsSource = videosData;
                // After a failed request GetVideos gives an empty list, so no date is stored, yet
                // the badge is still hidden.
                if (videosData.Count > 0)
                {
                    var date = videosData.Max(r => r.DATE);
                    // A fixed format with the invariant culture makes the stored text the same on
                    // any system culture.
                    Settings.SetSetting(new TableSettings { ID = 11, Value = date.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) });
                }
                getMainWindow().HideVideosCount();
            }
            catch (Exception ex)
            {
                Settings.setLog("VideosPage Page_Loaded", ex, Settings.LogTypes.ERROR);
            }
            await getMainWindow().showLoader(false);
        }

        public void ClearPage()
        {
            webBrowser1.Navigate("about:blank");
            lvVideos.ItemsSource = null;
            videosData = null;
        }

        private void lvVideos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Video video = lvVideos.SelectedItem as Video;
                if (video != null)
                    webBrowser1.Navigate(video.URL);
            }
            catch (Exception ex)
            {
                Settings.setLog("VideosPage lvVideos_SelectionChanged", ex, Settings.LogTypes.ERROR);
            }
        }

        private MainWindow getMainWindow()
        {
            // The cast throws unless the nearest MetroWindow ancestor is a MainWindow.
            return (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
        }
    }
}
