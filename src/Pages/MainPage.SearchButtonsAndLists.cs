/*
 * Runs the page's text and root searches and fills its sura, ayah, dictionary, irab and majaz
 * lists from the database. Both search buttons store the trimmed text and a search type in page
 * fields, then call previewData(-1); a result of 0 opens the not-found message. fillSuras and
 * cmSurahSelectAyahs bind query results to combo boxes, and the three menu fillers append one menu
 * item per database row. The corpus button reads the selected from/to range into a CorpusPage and
 * shows it in an analysis window kept in metroWindow, closing any earlier one; OnWord_Closed
 * clears that field.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuranApp.sqliteModal;
using System.Data.Entity;
using QuranApp.Entities;
using QuranApp.Utilities;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Being async void with no await, this runs synchronously on the UI thread. The text and
        /// type are stored before previewData is called, and only a result of 0 leads to the
        /// not-found message.
        /// </summary>
        private async void BtnSearch_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                string searchStr = this.txtSearch.Text.Trim();
                this.searchedStr = searchStr.Trim();
                this.searchedType = (int)GeneralFunctions.PageSearchType.SearchTextbox;
                // A return of 0 is the only value treated as "nothing to show"; any other value
                // ends the handler without further action here.
                int canSearch = this.previewData(-1);
                if (canSearch == 0)
                {
                    this.openNoFoundDataMsg(0);
                    // Marking the routed event handled stops it from bubbling further after the
                    // not-found message.
                    e.Handled = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the user sees no message from this handler.
                Settings.setLog("MainPage BtnSearch_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Like the text search, the root search stores its string and type (here 6) on this page's
        /// own fields before previewData runs.
        /// </summary>
        private async void btnSearchRoot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string searchStr = this.txtSearch.Text.Trim();
                this.searchedStr = searchStr.Trim();
                this.searchedType = (int)GeneralFunctions.PageSearchType.SearchRootTextbox;
                // The same 0 check as the text search applies, with the root type set just above.
                int canSearch = this.previewData(-1);
                if (canSearch == 0)
                {
                    this.openNoFoundDataMsg(0);
                    e.Handled = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                // As with the text search, a failure is logged without telling the user.
                Settings.setLog("MainPage btnSearchRoot_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Only clearing the list is guarded; a failing query throws out of the returned task to
        /// whoever awaits it.
        /// </summary>
        private async Task fillSuras()
        {
            try
            {
                // WPF throws when Items is modified while ItemsSource is in use, so after the
                // first fill this clear fails and is swallowed; assigning ItemsSource below
                // replaces the list anyway.
                this.cmSura.Items.Clear();
            }
            catch
            {

            }
            // Sort index 1 orders and numbers suras by Sura_Order_Download, any other index by
            // Sura_ID. For example, a sura with ID 5 and download order 12 shows "12 - name" under
            // index 1 and "5 - name" otherwise, and its sort position follows the same number.
            var result = await this.db.Suras
                .OrderBy(r => this.cmbSort.SelectedIndex == 1 ? (long)r.Sura_Order_Download : r.Sura_ID)
                .Select(r => new
                {
                    Display_ID = this.cmbSort.SelectedIndex == 1 ? (long)r.Sura_Order_Download : r.Sura_ID,
                    r.Sura_ID,
                    r.Sura_Name_Ar,
                    DisplayName = (this.cmbSort.SelectedIndex == 1 ? (long)r.Sura_Order_Download : r.Sura_ID) + " - " + r.Sura_Name_Ar
                }).ToListAsync();
            this.cmSura.ItemsSource = result;
            // Selecting index 0 picks the first sura in whichever order was chosen.
            this.cmSura.SelectedIndex = 0;
        }

        /// <summary>
        /// Loads every ayah of the given sura into cmbAyah and then selects selectedAyah; any
        /// failure is logged rather than thrown.
        /// </summary>
        private async Task cmSurahSelectAyahs(int Sura_ID, int selectedAyah)
        {
            try
            {
                try
                {
                    this.cmbAyah.Items.Clear();
                }
                catch
                {

                }
                // DisplayName is the ayah number as text, so ayah 7 shows as "7".
                var result = await this.db.Ayahs.Where(r => r.Sura_ID == Sura_ID).Select(r => new { r.Sura_ID, r.Ayah_ID, DisplayName = r.Ayah_ID + "" }).ToListAsync();
                this.cmbAyah.ItemsSource = result;
                // The ayah is selected by its number converted to a string, for example 3 becomes
                // "3".
                this.cmbAyah.SelectedValue = selectedAyah.ToString();
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage cmSurahSelectAyahs", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Each dictionary adds a menu item tagged with its ID and a search entry tagged "Mojam"
        /// plus the ID, so ID 3 becomes "Mojam3". Nothing is cleared first, so each call appends
        /// another set. Being async void, callers cannot await it, and failures are logged here.
        /// </summary>
        private async void fillMojams()
        {
            try
            {
                // Rows come back in Serial order, and the menu and combo box entries keep that
                // order.
                List<Mojam_Names> mojams = await this.db.Mojam_Names.OrderBy(r => r.Serial).ToListAsync();
                for (int i = 0; i < (mojams).Count(); i++)
                {
                    MenuItem mnueItem = new MenuItem();
                    mnueItem.Header = mojams[i].Mojam_Name;
                    mnueItem.Tag = mojams[i].ID;
                    mnueItem.Click += new RoutedEventHandler(this.mnuePageSearhMojamItem_Click);
                    this.mnuePageSearhMojam.Items.Add(mnueItem);
                    this.cmbSearch.Items.Add(new ComboBoxItem()
                    {
                        Content = "بحث جذر في معجم " + mojams[i].Mojam_Name,
                        Tag = "Mojam" + mojams[i].ID
                    });
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillMojams", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Same pattern as the dictionaries, but irab names only go into the menu, with no
        /// search-type entry. Nothing is cleared first, so each call appends another full set.
        /// </summary>
        private async void fillIrabs()
        {
            try
            {
                List<Irab_Names> irabs =  await this.db.Irab_Names.OrderBy(r => r.Serial).ToListAsync();
                for (int i = 0; i < (irabs).Count(); i++)
                {
                    MenuItem mnueItem = new MenuItem();
                    mnueItem.Header = irabs[i].Name;
                    mnueItem.Tag = irabs[i].ID;
                    mnueItem.Click += new RoutedEventHandler(this.mnuePageSearhIrabItem_Click);
                    this.mnuePageSearhIrab.Items.Add(mnueItem);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillIrabs", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Majaz names follow the same ordering and tagging as irab names and likewise append on
        /// every call.
        /// </summary>
        private async void fillMagazs()
        {
            try
            {
                List<Majaz_Names> magazs = await this.db.Majaz_Names.OrderBy(r => r.Serial).ToListAsync();
                for (int i = 0; i < (magazs).Count(); i++)
                {
                    MenuItem mnueItem = new MenuItem();
                    mnueItem.Header = magazs[i].Name;
                    mnueItem.Tag = magazs[i].ID;
                    mnueItem.Click += new RoutedEventHandler(this.mnuePageSearhMajazItem_Click);
                    this.mnuePageSearhMajaz.Items.Add(mnueItem);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillMagazs", ex, Settings.LogTypes.ERROR);
            }
        }

        private async void btnSearchCorpusTabdul_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                // The loader is hidden in the finally block, so it disappears whether or not the
                // window opens.
                this.showLoader();
                int Sura_ID_From;
                int Ayah_ID_From;
                int Word_ID_From;
                int Sura_ID_To;
                int Ayah_ID_To;
                int Word_ID_To;
                // The six bounds of the current selection come back as out values and are all
                // copied to the CorpusPage below.
                this.getSelectPageAyahWordFromTo(out Sura_ID_From, out Ayah_ID_From, out Word_ID_From, out Sura_ID_To, out Ayah_ID_To, out Word_ID_To);
                MainWindow mw = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                MetroAnimatedTabControl mainTabs = (MetroAnimatedTabControl)mw.FindName("mainTabs");
                MetroTabItem mti = new MetroTabItem();
                mti.ContextMenu = GeneralFunctions.getCloseTabMenu(mw);
                // The frame stretches to fill the new window and hosts the CorpusPage.
                Frame mainFrame1 = new Frame()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch
                };
                CorpusPage cp = new CorpusPage();
                cp.Sura_ID_From = Sura_ID_From;
                cp.Ayah_ID_From = Ayah_ID_From;
                cp.Word_ID_From = Word_ID_From;
                cp.Sura_ID_To = Sura_ID_To;
                cp.Ayah_ID_To = Ayah_ID_To;
                cp.Word_ID_To = Word_ID_To;
                mainFrame1.Navigate(cp);
                // Closing the earlier window raises OnWord_Closed, which sets the field to null,
                // just before it is replaced here. This keeps at most one analysis window from
                // this button open.
                if (metroWindow != null)
                {
                    metroWindow.Close();
                }
                // The owner is the MetroWindow that contains this page. With CenterOwner, the 800
                // by 700 window opens centered over it, laid out right to left.
                metroWindow = new MetroWindow
                {
                    Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    FlowDirection = System.Windows.FlowDirection.RightToLeft,
                    Title = "تحليل الكلمة",
                    Width = 800,
                    Height = 700,
                };
                // When the user closes the window, the handler clears the field so that a closed
                // window is not closed again.
                metroWindow.Closed += new EventHandler(this.OnWord_Closed);
                metroWindow.Content = mainFrame1;
                // A resource reference, not a fixed brush, lets the glow follow later changes to
                // the accent brush.
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                // Show is non-modal, so the main window stays usable while the analysis window is
                // open.
                metroWindow.Show();
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage btnSearchCorpusTabdul_ClickAsync", ex, Settings.LogTypes.ERROR);
                // Unlike the search buttons, a failure here is both logged and reported to the
                // user in a message box.
                MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية", MessageBoxButton.OK);
            }
            finally
            {
                this.hideLoader();
            }
        }

        /// <summary>
        /// The analysis window is gone, so the next one is made without closing it first.
        /// </summary>
        private void OnWord_Closed(object sender, EventArgs e)
        {
            metroWindow = null;
        }
    }
}
