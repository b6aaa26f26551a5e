/*
 * Shows the user's saved bookmarks in a grid by joining bookmark rows from the user database with
 * sura rows from the main database, filtered by the search box. Row actions read the bookmark id
 * from each row's txtBookMarksId text block. One button opens BookMarkPage in a child MetroWindow
 * and refreshes the grid when that window closes. A double-click moves the main page to the
 * bookmarked ayah and closes the window hosting this page. The metroWindow field holds at most one
 * child window, because opening a new one first closes the previous one.
 */
using MahApps.Metro.Controls;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace QuranApp.Pages
{
    public partial class BookmarksGridPage : Page
    {
        /// <summary>
        /// Main database, the source of Suras and Ayahs.
        /// </summary>
        private sqliteDBModel db;
        /// <summary>
        /// User database, the source of BookMarks.
        /// </summary>
        private sqliteDBModel dbUser;
        private MetroWindow metroWindow;
        /// <summary>
        /// Set to true once an edit window reports a change; it is never reset to false here, so
        /// the owner can read it after this page closes.
        /// </summary>
        public bool isChangedData = false;

        public BookmarksGridPage()
        {
            this.InitializeComponent();
            if (db == null)
            {
                this.db = new sqliteDBModel("DataDirectory");
            }
            if (dbUser == null)
            {
                this.dbUser = new sqliteDBModel("DataDirectoryUser");
            }
            // Runs after both connections exist because the query reads from each of them.
            this.FillBookmarks();
        }
        private MetroWindow GetMetroWindow()
        {
            if (metroWindow != null)
                metroWindow.Close();

            metroWindow = new MetroWindow
            {
                Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                FlowDirection = FlowDirection.RightToLeft,
                Title = "أوزان الحروف",
                Width = 400,
                Height = 350
            };
            // Clears the field on close so a later call does not try to close a window that is
            // already closed.
            metroWindow.Closed += (o, args) =>
            {
                metroWindow = null;
            };

            return metroWindow;
        }
        /// <summary>
        /// There is no await inside, so despite async void the whole refresh runs synchronously on
        /// the UI thread.
        /// </summary>
        private async void FillBookmarks()
        {
            try
            {
                try
                {
                    // WPF throws on Items.Clear when ItemsSource is already set, which is the case
                    // on every refresh after the first; the empty catch lets the refresh go on.
                    this.BookmarksGrid.Items.Clear();
                }
                catch (Exception)
                {
                }

                string searched = txtSearchBookmarks.Text.Trim();

                // An empty search matches every bookmark. ToArray materialises the user rows
                // before the join, so the join with Suras runs in memory across the two databases.
                // The inner join drops bookmarks whose Sura_ID has no sura. Rows are ordered
                // newest id first. flag marks a range: Ayah_ID 5 with Ayah_ID_TO 9 gives true, and
                // 5 with 5 gives false.
                var AyatList = (from r in dbUser.BookMarks.Where(r => (searched == "" || r.Title.Contains(searched))).ToArray() join su in db.Suras on r.Sura_ID equals su.Sura_ID
                                orderby r.ID descending
                                select new { book = r, sura = su }).Select(r => new { BookMarkId = r.book.ID, SuraId = r.book.Sura_ID, AyaId = r.book.Ayah_ID, date = r.book.Create_Date, title = r.book.Title, SuraName = r.sura.Sura_Name_Ar, SuraNameEng = r.sura.Sura_Name_En, AyaIdTo = r.book.Ayah_ID_TO, flag = (r.book.Ayah_ID != r.book.Ayah_ID_TO ? true : false) }).ToList();

                this.BookmarksGrid.ItemsSource = AyatList;
            }
            catch (Exception ex)
            {
                Settings.setLog("BookmarksGridPage FillBookmarks", ex, Settings.LogTypes.ERROR);
            }
        }
        private void btnDeleteBookMark_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The id comes from the row's txtBookMarksId text; int.Parse throws on non-numeric
                // text, and the outer catch logs it.
                var row = GeneralFunctions.FindParent<DataGridRow>((Button)sender);
                TextBlock bookMarksIdText = TreeHelper.FindChild<TextBlock>(row, "txtBookMarksId");
                int BookMarksId = int.Parse(bookMarksIdText.Text);
                MainWindow mainWindow = null;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window is MainWindow)
                    {
                        mainWindow = (MainWindow)window;
                        break;
                    }
                }

                Frame frame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                BookMarkPage objBookMarksPage = new BookMarkPage();
                objBookMarksPage.ID = BookMarksId;
                // Edit mode is set before navigation, so the page has its id and mode before it is
                // shown.
                objBookMarksPage.PreviewEditMode();
                frame.Navigate(objBookMarksPage);
                // Only one child window is kept open at a time.
                if (metroWindow != null)
                    metroWindow.Close();


                metroWindow = new MetroWindow
                {
                    Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    FlowDirection = FlowDirection.RightToLeft,
                    Title = "إشارة مرجعية",
                    Width = 400,
                    Height = 200,
                    Content = frame,
                };

                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                // On close, the handler brings the owning window back to the front and reloads the
                // grid. It copies the change flag only when it is true, so an earlier true is not
                // overwritten by a later window that changed nothing.
                metroWindow.Closed += async (o, args) =>
                {
                    try
                    {
                        TreeHelper.TryFindParent<MetroWindow>(this).Activate();
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        this.FillBookmarks();
                        if (objBookMarksPage.isChangedData)
                            isChangedData = objBookMarksPage.isChangedData;
                    }
                    catch (Exception ex)
                    {
                    }
                };
                metroWindow.Show();

                // Marks the click handled so it does not bubble further up to the row.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Settings.setLog("BookmarksGridPage btnDeleteBookMark_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        private void BookmarksGridRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DataGridRow row = sender as DataGridRow;
                TextBlock bookId = TreeHelper.FindChild<TextBlock>(row, "txtBookMarksId");
                int BookMarksId = int.Parse(bookId.Text);
                BookMarks bookObj = dbUser.BookMarks.Where(r => r.ID == BookMarksId).FirstOrDefault();
                // If the bookmark no longer exists, bookObj is null and this throws; the empty
                // catch ends the handler silently.
                Ayah ayahObj = db.Ayahs.Where(r => r.Ayah_ID == bookObj.Ayah_ID && r.Sura_ID == bookObj.Sura_ID).FirstOrDefault();

                MainWindow mainWindow = null;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window is MainWindow)
                    {
                        mainWindow = (MainWindow)window;
                        break;
                    }
                }
                // The main window's tab control is looked up by name; tab 0 is expected to hold a
                // Frame whose content is MainPage.
                MetroAnimatedTabControl tabcontrol = (MetroAnimatedTabControl)mainWindow.FindName("mainTabs");


                MetroTabItem mainTabItem = new MetroTabItem();
                MainPage mainPage = ((Frame)((TabItem)tabcontrol.Items[0]).Content).Content as MainPage;
                // The sort combo picks the page numbering. Index 1 uses PageNoDownload, and any
                // other index uses PageNO, for the same sura and ayah.
                if (mainPage.cmbSort.SelectedIndex == 1)
                {
                    // DefaultIfEmpty plus FirstOrDefault yields null when no ayah matches, so
                    // reading the page number throws and the catch ends the handler.
                    int page = db.Ayahs.Where(r => r.Sura_ID == ayahObj.Sura_ID && r.Ayah_ID == ayahObj.Ayah_ID).DefaultIfEmpty().FirstOrDefault().PageNoDownload;
                    mainPage.fillPageData(page, ayahObj.Sura_ID, ayahObj.Ayah_ID, false);
                }
                else
                {
                    int page = db.Ayahs.Where(r => r.Sura_ID == ayahObj.Sura_ID && r.Ayah_ID == ayahObj.Ayah_ID).DefaultIfEmpty().FirstOrDefault().PageNO;
                    mainPage.fillPageData(page, ayahObj.Sura_ID, ayahObj.Ayah_ID, false);
                }

                // The handler switches to the first tab before closing the window that hosts this
                // page, so the user lands on the repositioned main page.
                tabcontrol.SelectedIndex = 0;
                TreeHelper.TryFindParent<MetroWindow>(this).Close();
                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }

        private void btnGoBookMark_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var row = GeneralFunctions.FindParent<DataGridRow>((Button)sender);
                TextBlock bookMarksIdText = TreeHelper.FindChild<TextBlock>(row, "txtBookMarksId");
                int BookMarksId = int.Parse(bookMarksIdText.Text);
                BookMarks bookObj = dbUser.BookMarks.Where(r => r.ID == BookMarksId).FirstOrDefault();
                Ayah ayahObj = db.Ayahs.Where(r => r.Ayah_ID == bookObj.Ayah_ID && r.Sura_ID == bookObj.Sura_ID).FirstOrDefault();

                e.Handled = true;
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Every key release reruns the full query with the current trimmed text.
        /// </summary>
        private void txtSearchBookmarks_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                this.FillBookmarks();
            }
            catch (Exception ex)
            {
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void txtSearchBookmarks_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Switches the touch keyboard to Arabic whenever the search box gains focus.
                TouchKeyboardProvider tkp = new TouchKeyboardProvider();
                tkp.ChangeLanguageToArabic();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
