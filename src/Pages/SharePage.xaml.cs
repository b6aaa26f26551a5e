/*
 * Shares a description to a social site inside an embedded web browser. The host sets Description
 * and Type before Loaded. Page_Loaded then calls the matching button handler directly, so the
 * share dialog opens without a click and the button panel is hidden. Navigating watches for each
 * site's completion path and closes the hosting window.
 */
using MahApps.Metro.Controls;
using QuranApp.Controls;
using QuranApp.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for SharePage.xaml
    /// </summary>
    public partial class SharePage : Page
    {
        public string Description { get; set; }
        public string url { get; set; }

        public int Type { get; set; }
        public SharePage()
        {
            InitializeComponent();
            // Default share link; the host may replace url before Loaded.
            url = "https://www.share-site.example/";
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (Type == (int)Settings.ShareTpyeFlag.FACEBOOK)
            {
                // The handlers ignore their arguments, so null is passed. Any other Type leaves
                // the buttons visible for a manual choice.
                btnFacebook_Click(null, null);
            }else if (Type == (int)Settings.ShareTpyeFlag.TWITTER)
            {
                btTwitter_Click(null, null);
            }
        }
        private void btTwitter_Click(object sender, RoutedEventArgs e)
        {
            stcMain.Visibility = Visibility.Hidden;
            // The description is cut to 140 characters here and to 200 for Facebook before the
            // share URI is built.
            string uri = new ShareSocialMedia().shareTwitter(url, "المتدبر", QuranApp.Utilities.GeneralFunctions.Truncate (this.Description,140));
            this.webBrowser.Navigate(uri);
            this.webBrowser.Visibility = Visibility.Visible;
        }

        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            stcMain.Visibility = Visibility.Hidden;
            string uri = new ShareSocialMedia().shareFacebook(url, "", GeneralFunctions.Truncate(this.Description,200));
            this.webBrowser.Navigate(uri);
            this.webBrowser.Visibility = Visibility.Visible;
        }

        private void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            try
            {
                // Paths are compared in lower case. A match closes the host window and cancels the
                // navigation. A null Uri throws and is swallowed, so that navigation proceeds.
                if (e.Uri.AbsolutePath.ToString().ToLower() == "/dialog/return/close" || e.Uri.AbsolutePath.ToString().ToLower() == "/intent/tweet/complete")
                {
                    TreeHelper.TryFindParent<MetroWindow>(this).Close();
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
