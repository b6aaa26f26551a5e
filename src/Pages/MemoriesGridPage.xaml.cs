/*
 * Lists the user's saved memories from the user database, joined with Arabic and English sura
 * names from the main database and filtered by the search box text. The grid is rebuilt by
 * fillMemories when the page is built, on every key release in the search box, and whenever a
 * memory window opened from a row closes. A row button opens MemoryPage in its own MetroWindow,
 * held in the metroWindow field; any window already held there is closed first. Double-clicking a
 * row moves the main page to that memory's ayah and closes the window hosting this page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MemoriesGridPage.xaml
    /// </summary>
    public partial class MemoriesGridPage : Page
    {
        /// <summary>
        /// db supplies Suras and Ayahs, while dbUser supplies Memories; the two are joined only in
        /// memory.
        /// </summary>
        sqliteDBModel db;
        sqliteDBModel dbUser;
        /// <summary>
        /// Raised after a MemoryPage opened from this grid reports a change, and never reset by
        /// this page, so a caller can read it once this page closes.
        /// </summary>
        public bool isChangedData= false;

        MetroWindow metroWindow;

        public MemoriesGridPage()
        {

            InitializeComponent();
            if (db == null)
            {
                db = new sqliteDBModel("DataDirectory");
            }
            if (dbUser == null)
            {

                dbUser = new sqliteDBModel("DataDirectoryUser");

            }

            // Called only after both databases exist, because the query reads from each of them.
            this.fillMemories();
        }


        /// <summary>
        /// Closes any window still held in the field before building a new one; the Closed handler
        /// clears the field so a closed window is not closed again.
        /// </summary>
        MetroWindow GetMetroWindow()
        {
            if (metroWindow != null) metroWindow.Close();
            metroWindow = new MetroWindow()
            {
                Owner = this.TryFindParent<MetroWindow>(),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                FlowDirection = FlowDirection.RightToLeft,
                Title = "أوزان الحروف",
                Width = 400,
                Height = 350
            };
            metroWindow.Closed+= (o, args) => { this.metroWindow = null; };
            return metroWindow;
        }
        private async void fillMemories()
        {
            try
            {
                try
                {
                    // Items.Clear throws once ItemsSource is in use, so its failure is ignored;
                    // the assignment below replaces the rows anyway.
                    MemoriesGrid.Items.Clear();
                }
                catch (Exception)
                {

                }
                var searched = txtSearchMemories.Text.Trim();
               // Memories are filtered by title in the user database and then materialized with
               // ToArray, because they must be joined with Suras from the other database. A memory
               // whose Sura_ID has no match in Suras is dropped by the join. Rows are ordered by
               // ID, highest first. isTaswiq marks a range: Ayah_ID 5 with Ayah_ID_TO 8 gives
               // true, while 5 with 5 gives false.
               var  oItems = dbUser.Memories.Where(r => searched==""  || r.Title.Contains(searched) ).ToArray().Join(db.Suras, mem => mem.Sura_ID, su => su.Sura_ID, (mem, su) => new { memory = mem, sura = su }).Where(r => searched.Any() == false || r.memory.Title.Contains(searched)).OrderByDescending(r => r.memory.ID).Select(r => new { Id = r.memory.ID, SuraId = r.memory.Sura_ID, AyahId = r.memory.Ayah_ID, Create_Date = r.memory.Create_Date, Description = r.memory.Description, Title = r.memory.Title, SuraName = r.sura.Sura_Name_Ar, En_SuraName = r.sura.Sura_Name_En, Ayah_ID_TO = r.memory.Ayah_ID_TO, isTaswiq = r.memory.Ayah_ID_TO != r.memory.Ayah_ID ? true : false }).ToList();
                MemoriesGrid.ItemsSource = oItems;
            }
            catch (Exception ex)
            {
                // A failure is logged and the grid keeps whatever it held before.
                Settings.setLog("MemoriesGridPage fillMemories", ex, Settings.LogTypes.ERROR);
            }
        }
        private void btnDeleteMemory_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The memory ID is read from the txtMemoryId TextBlock in the clicked row; a
                // non-numeric value makes int.Parse throw, and the catch below ignores it.
                var row = GeneralFunctions.FindParent<DataGridRow>((Button)sender);
                TextBlock txtMemoryId = TreeHelper.FindChild<TextBlock>(row, "txtMemoryId");
                int lMemoryId = int.Parse(txtMemoryId.Text);

                // The first open MainWindow is used.
                MainWindow win = null;
                foreach (Window item in Application.Current.Windows)
                {


                    if (item is MainWindow)
                    {
                        win = (MainWindow)item;
                        break;
                    }

                }

                var frame = new Frame()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                MemoryPage memoryPage = new MemoryPage();
                memoryPage.ID = lMemoryId;
                memoryPage.PreviewEditMode();
                frame.Navigate(memoryPage);
                if (metroWindow != null) metroWindow.Close();
                metroWindow = new MetroWindow()
                {
                    Owner = this.TryFindParent<MetroWindow>(),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    FlowDirection = FlowDirection.RightToLeft,
                    Title = "حفظ في الذاكرة",
                    Width = 400,
                    Height = 350
                };
                // On close the handler clears the field, reactivates this page's window, and
                // reloads the grid so edits show up. The change flag is copied only when true, so
                // an earlier true is never overwritten with false.
                metroWindow.Closed += (o, args) =>
                {
                    this.metroWindow = null;
                    try
                    {
                        this.TryFindParent<MetroWindow>().Activate();
                    }
                    catch (Exception)
                    {


                    }
                    try
                    {
                        fillMemories();
                        if (memoryPage.isChangedData)
                        {
                            isChangedData = memoryPage.isChangedData;
                        }
                    }
                    catch (Exception)
                    {


                    }
                };
                metroWindow.Content = frame;
                // A resource reference, rather than a fixed brush, keeps the glow in step with the
                // current accent brush.
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                metroWindow.Show();
                // Marks the click handled so the routed event stops bubbling here.
                e.Handled = true;
            }
            catch (Exception)
            {

            }
        }

        private void btnGoMemory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var row = GeneralFunctions.FindParent<DataGridRow>((Button)sender);
                TextBlock txtMemoryId = TreeHelper.FindChild<TextBlock>(row, "txtMemoryId");
                int MemoryId = int.Parse(txtMemoryId.Text);
                // If no memory has this ID, memObj is null and the next line throws, which the
                // catch ignores.
                var memObj = dbUser.Memories.Where(r => r.ID == MemoryId).FirstOrDefault();
                var ayahObj = db.Ayahs.Where(r => r.Ayah_ID == memObj.Ayah_ID && r.Sura_ID == memObj.Sura_ID).FirstOrDefault();
                e.Handled = true;

            }
            catch (Exception)
            {

            }
        }

        private async void MemoriesGridRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The row itself is the sender here, so no parent lookup is needed.
                TextBlock txtMemoryId = TreeHelper.FindChild<TextBlock>(sender as DataGridRow, "txtMemoryId");
                int MemoryId = int.Parse(txtMemoryId.Text);
                var memObj = dbUser.Memories.Where(r => r.ID == MemoryId).FirstOrDefault();
                var ayahObj = db.Ayahs.Where(r => r.Ayah_ID == memObj.Ayah_ID && r.Sura_ID == memObj.Sura_ID).FirstOrDefault();
                MainWindow win = null;
                foreach (Window item in Application.Current.Windows)
                {


                    if (item is MainWindow)
                    {
                        win = (MainWindow)item;
                        break;
                    }
                }
                // The first tab of mainTabs is expected to hold a Frame whose content is a
                // MainPage; any other layout throws and is ignored.
                var oMetroTabs = (MetroAnimatedTabControl)win.FindName("mainTabs");

                var tab = new MetroTabItem();
                var oMainPage = (oMetroTabs.Items[0] as TabItem).Content;
                var pageMainPage = (oMainPage as Frame).Content as MainPage;

                // With sort index 1 the page number comes from PageNoDownload, and otherwise from
                // PageNO.
                if (pageMainPage.cmbSort.SelectedIndex == 1)
                {

                    // DefaultIfEmpty gives null when no ayah matches, so reading the page number
                    // then throws and navigation is skipped.
                    var page = db.Ayahs.Where(r => r.Sura_ID == ayahObj.Sura_ID && r.Ayah_ID == ayahObj.Ayah_ID).DefaultIfEmpty().FirstOrDefault().PageNoDownload;
                    pageMainPage.fillPageData(page, ayahObj.Sura_ID, ayahObj.Ayah_ID, false);
                }
                else
                {

                    int page = db.Ayahs.Where(r => r.Sura_ID == ayahObj.Sura_ID && r.Ayah_ID == ayahObj.Ayah_ID).DefaultIfEmpty().FirstOrDefault().PageNO;
                    pageMainPage.fillPageData(page, ayahObj.Sura_ID, ayahObj.Ayah_ID, false);
                }
                // Shows the main tab and then closes the window that hosts this grid.
                oMetroTabs.SelectedIndex = 0;
                this.TryFindParent<MetroWindow>().Close();
                e.Handled = true;

            }
            catch (Exception)
            {

            }
        }


        private void txtSearchMemories_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Each key release runs a full reload, so the list follows the text as it is
                // typed.
                fillMemories();
            }
            catch (Exception)
            {

            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void txtSearchMemories_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Switches the touch keyboard to Arabic whenever the search box gains focus;
                // failures are ignored.
                var keyBoard = new TouchKeyboardProvider();
                keyBoard.ChangeLanguageToArabic();
            }
            catch (Exception)
            {


            }
        }
    }
}
