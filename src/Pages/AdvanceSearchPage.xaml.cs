/*
 * Runs two kinds of search on one page and shows the matching ayahs in one of two grouped
 * DataGrids. The first is an advanced pattern search typed in txtSearch; the second is a rasm
 * search that offers word completions under txtRasmSearch. The advanced path runs on a background
 * thread (btnSearchGo_Click → OpenPageSearhAdvance → previewData → fillDataAdvance) and reaches
 * controls only through Dispatcher.Invoke, while the rasm path runs on the UI thread
 * (OpenPageSearhRasm → previewData → fillDataRasm). Both record _searchedStr, _searchedType and
 * IsRasmGridActive before filling, store the full result in listSearch, and finish with
 * OpenMessage and CalcLettersDuplicatesSearch. btnSearchSearch_Click narrows that stored list
 * without replacing it, the grid handlers recount words, letters and letter weights, and
 * double-clicking an ayah opens it in a new MainPage tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QuranApp.Utilities;
using QuranApp.sqliteModal;
using System.Data;
using System.Threading;
using MahApps.Metro.Controls;
using System.Windows.Controls.Primitives;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for AdvanceSearchPage.xaml
    /// </summary>
    public partial class AdvanceSearchPage : Page
    {
        /// <summary>
        /// Main data context, opened on "DataDirectory" with the page; every sura, ayah, word and
        /// rasm query on this page goes through it.
        /// </summary>
        sqliteDBModel db;
        /// <summary>
        /// Context on "DataDirectoryUser", read only for the letter-weight profiles;
        /// CalcLettersDuplicatesSearch opens a fresh one on each call and stores it here.
        /// </summary>
        sqliteDBModel dbUser;
        /// <summary>
        /// Full result of the last main search, advanced or rasm. btnSearchSearch_Click only works
        /// on a copy of it, so every refinement starts again from this list and an empty refinement
        /// text brings the whole result back.
        /// </summary>
        List<Entities.SurahAyahTemp> listSearch = new List<Entities.SurahAyahTemp>();

        /// <summary>
        /// Text of the current search. previewData puts it in the header label, result rows carry
        /// it, and a double-clicked ayah passes it on to MainPage together with _searchedType.
        /// </summary>
        public string _searchedStr { get; set; }
        /// <summary>
        /// GeneralFunctions.PageSearchType value of the current search, stored as int; previewData
        /// picks fillDataAdvance or fillDataRasm by it, and fillSelectionRows branches on it.
        /// </summary>
        public int _searchedType { get; set; }

        /// <summary>
        /// True after a rasm search. It decides which of dataGrid and dataGridRasm is shown,
        /// counted, refined and copied; previewData sets it before filling so OpenMessage already
        /// sees the new value.
        /// </summary>
        bool IsRasmGridActive = false;
        /// <summary>
        /// Switches the on-screen keyboard to Arabic when a search box gets focus; each caller
        /// swallows its errors.
        /// </summary>
        readonly TouchKeyboardProvider _touchKeyboardProvider = new TouchKeyboardProvider();

        bool isTryGetSwitchKeybooard;

        /// <summary>
        /// Lazily loaded word lists for the rasm completion popup; GetRasmUniqueWords fills only
        /// the NMAlif list and keeps it for the page's lifetime.
        /// </summary>
        List<string>
            GetRasmUniqueWordsArabicWord,
            GetRasmUniqueWordsArabicWordNMAlif,
            GetRasmUniqueWordsArabicWordNMQuran;
        /// <summary>
        /// Latest background thread started by btnSearchGo_Click; each click replaces the
        /// reference, and OpenPageSearhAdvance compares it with the current thread in its finally
        /// block.
        /// </summary>
        Thread SearchThread;

        private bool isChangeSelectionTextSearch;
        /// <summary>
        /// When set, Grid_Ayah_Text_MouseLeftButtonDown closes this window before opening the ayah
        /// tab.
        /// </summary>
        private MetroWindow metroWindow;

        public AdvanceSearchPage()
        {
            InitializeComponent();
            // Both contexts are created with the page, so every handler can use db and dbUser
            // without a null check of its own.
            if (db == null)
            {
                db = new sqliteDBModel("DataDirectory");
            }

            if (dbUser == null)
            {
                dbUser = new sqliteDBModel("DataDirectoryUser");
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #region-Rasm Search-

        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void txtRasmSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure to change the keyboard language is ignored so the box still takes
                // focus normally.
                _touchKeyboardProvider.ChangeLanguageToArabic();
            }
            catch (Exception)
            {
            }
        }

        private void txtRasmSearch_GotMouseCapture(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Return, or a call with null arguments from blockRasmSearch_PreviewMouseLeftButtonUp,
        /// starts the rasm search. While the completion popup is open, Return is left to
        /// txtRasmSearch_KeyUp, which picks the highlighted suggestion instead.
        /// </summary>
        private void txtRasmSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                //Return
                if (e == null || e.Key == Key.Return)
                {
                    if (txtRasmSearchPopup.IsOpen == false)
                    {
                        OpenPageSearhRasm();
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does two separate jobs. While the popup is open, Up, Down and Return move through or
        /// pick a suggestion; any other key rebuilds the suggestion list from the box text.
        /// </summary>
        private void txtRasmSearch_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Chooses the list GetRasmUniqueWords returns; 1 is the NMAlif word list, the only
                // type that method loads.
                int typeUniqueWords = 1;

                // Navigation keys end at the return below whether or not the popup is open, so
                // they never rebuild the list.
                if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Return)
                {
                    if (txtRasmSearchPopup.IsOpen == true)
                    {
                        // Suggestions in display order; the highlighted one is recognised only by
                        // carrying the txtRasmSearchSelected style.
                        List<TextBlock> blocks = resultStack.FindVisualChildren<TextBlock>().ToList();

                        #region not found data
                        if (blocks.Count > 0)
                        {
                            // The no-match placeholder carries Tag "0"; when it comes first there
                            // is nothing to select, so navigation stops.
                            if ((blocks[0]).Tag != null && (blocks[0]).Tag.ToString() == "0")
                            {
                                return;
                            }
                        }
                        #endregion

                        int SelectedID = -1;
                        for (int i = 0; i < blocks.Count; i++)
                        {
                            // The highlight is cleared as soon as it is found, so after the move
                            // below only the newly chosen block is styled.
                            if ((blocks[i]).Style == (Style)this.FindResource("txtRasmSearchSelected"))
                            {
                                SelectedID = i;
                                (blocks[i]).Style = null;
                                break;
                            }
                        }

                        // With nothing highlighted yet, the first key only highlights the top
                        // suggestion; Return also picks it at once.
                        if (SelectedID == -1)
                        {
                            #region First Click Select
                            (blocks[0]).Style = (Style)this.FindResource("txtRasmSearchSelected");
                            (blocks[0]).BringIntoView();
                            if (e.Key == Key.Return) blockRasmSearch_PreviewMouseLeftButtonUp(blocks[0], null);
                            #endregion
                        }
                        else
                        {
                            // Return picks the block that was highlighted, even though its style
                            // was just cleared. Moves clamp at the ends: with five suggestions and
                            // index 4 highlighted, Down highlights index 4 again; with index 0
                            // highlighted, Up stays at 0.
                            if (e.Key == Key.Return) blockRasmSearch_PreviewMouseLeftButtonUp(blocks[Math.Max(SelectedID, 0)], null);
                            else if (e.Key == Key.Down)
                            {
                                blocks[Math.Min(SelectedID + 1, blocks.Count - 1)].Style = (Style)this.FindResource("txtRasmSearchSelected");
                                blocks[Math.Min(SelectedID + 1, blocks.Count - 1)].BringIntoView();
                            }
                            else if (e.Key == Key.Up)
                            {
                                blocks[Math.Max(SelectedID - 1, 0)].Style = (Style)this.FindResource("txtRasmSearchSelected");
                                blocks[Math.Max(SelectedID - 1, 0)].BringIntoView();
                            }
                        }
                    }
                    return;
                }

                string[] splitedStrs = (sender as TextBox).Text.Trim().Split(' ');
                string query = "";
                query = (sender as TextBox).Text.Trim();

                // Queries of two characters or fewer close and empty the popup, so the popup opens
                // only with the third character. A typeUniqueWords of 0 takes the same path.
                if (typeUniqueWords == 0 || query.Length <= 2)
                {
                    resultStack.Children.Clear();
                    txtRasmSearchBorder.Visibility = System.Windows.Visibility.Hidden;
                    txtRasmSearchPopup.Visibility = System.Windows.Visibility.Hidden;
                    txtRasmSearchPopup.IsOpen = false;
                    return;
                }
                else
                {
                    txtRasmSearchBorder.Visibility = System.Windows.Visibility.Visible;
                    txtRasmSearchPopup.Visibility = System.Windows.Visibility.Visible;
                    txtRasmSearchPopup.IsOpen = true;
                }

                // The first keystroke that gets this far loads the list from the database; later
                // keystrokes reuse it.
                List<string> ListWords = GetRasmUniqueWords(typeUniqueWords);

                resultStack.Children.Clear();
                bool flagFound = false;
                // Compares the percent-encoded UTF-8 forms, so the test runs on ASCII escape
                // sequences and holds only when the word begins with exactly the characters typed.
                // The whole trimmed text is the query, including any spaces.
                foreach (string item in from r in ListWords
                                        where Uri.EscapeDataString(r).StartsWith(Uri.EscapeDataString(query))
                                        select r)
                {
                    addRasmSearchItem(item);
                    flagFound = true;
                }

                #region not found data
                // Placeholder row with Tag "0", which the navigation code above treats as an empty
                // list.
                if (flagFound == false)
                {
                    resultStack.Children.Add(new TextBlock() { Text = "لا توجد كلمات.", Tag = "0" });
                }
                #endregion
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns a cached list of unique rasm words for a type. Type 1 loads every non-empty
        /// ArabicWordNMAlif from Rasm_Uniqe_WordsSet once. If that query throws, the cache stays
        /// null, null is returned and the next call retries. Any other type gets a new empty list.
        /// </summary>
        public List<string> GetRasmUniqueWords(int typeUniqueWords)
        {
            switch (typeUniqueWords)
            {
                case 1: // With NM No Hamzeh
                    if (GetRasmUniqueWordsArabicWordNMAlif == null)
                    {
                        try
                        {
                            GetRasmUniqueWordsArabicWordNMAlif = db.Rasm_Uniqe_WordsSet.Where(r => r.ArabicWordNMAlif != "").Select(r => r.ArabicWordNMAlif).ToList();
                        }
                        catch (Exception)
                        {

                        }
                    }
                    return GetRasmUniqueWordsArabicWordNMAlif;
                default:
                    break;
            }
            return new List<string>();
        }

        /// <summary>
        /// Replaces the last space-separated word of txtRasmSearch with the picked suggestion, then
        /// starts the search. Example: text "ab cd" and suggestion "cdef" give "ab cdef", because
        /// the loop copies every token except the last, each followed by a space.
        /// </summary>
        private void blockRasmSearch_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string[] splitedStrs = txtRasmSearch.Text.Split(' ');
                string selectedRasmText = "";

                for (int i = 0; i < splitedStrs.Length - 1; i++)
                {
                    selectedRasmText = selectedRasmText + splitedStrs[i] + " ";
                }

                txtRasmSearch.Text = selectedRasmText + (sender as TextBlock).Text;
                // The popup must be closed before the KeyDown call below, which starts the search
                // only while the popup is closed.
                txtRasmSearchBorder.Visibility = System.Windows.Visibility.Hidden;
                txtRasmSearchPopup.Visibility = System.Windows.Visibility.Hidden;
                txtRasmSearchPopup.IsOpen = false;

                // Puts the caret at the end so further typing continues after the picked word.
                txtRasmSearch.CaretIndex = txtRasmSearch.Text.Length;
                // Null arguments act like Return in txtRasmSearch_KeyDown.
                txtRasmSearch_KeyDown(sender, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds one clickable suggestion to resultStack with a hover highlight; clicking it runs
        /// blockRasmSearch_PreviewMouseLeftButtonUp with the block as sender.
        /// </summary>
        private void addRasmSearchItem(string text)
        {
            TextBlock block = new TextBlock();
            block.Text = text;
            block.Margin = new Thickness(2, 3, 2, 3);
            block.Cursor = Cursors.Hand;
            block.PreviewMouseLeftButtonUp += blockRasmSearch_PreviewMouseLeftButtonUp;
            block.MouseEnter += (sender, e) =>
             (sender as TextBlock).Background = Brushes.AliceBlue;
            block.MouseLeave += (sender, e) =>
             (sender as TextBlock).Background = Brushes.Transparent;
            resultStack.Children.Add(block);
        }

        /// <summary>
        /// Runs the rasm search on the calling thread, which is the UI thread when called from the
        /// key handler. It takes the OccID of the first Rasm row whose ArabicWordNMAlif equals the
        /// trimmed box text and records the search. It then fills the rasm grid through previewData
        /// and shows the not-found message for a zero count.
        /// </summary>
        private void OpenPageSearhRasm()
        {
            try
            {
                showLoader();
                int OccID = -22;
                try
                {
                    // When no row matches, DefaultIfEmpty yields null and reading OccID throws;
                    // the swallowed exception leaves OccID at its initial value.
                    OccID = db.RasmSet.Where(r => r.ArabicWordNMAlif == txtRasmSearch.Text.Trim()).DefaultIfEmpty().FirstOrDefault().OccID;
                }
                catch (Exception)
                {
                }
                string strSearch = "";
                // Reads the box through the dispatcher, so the same code works whether or not it
                // runs on the UI thread.
                this.Dispatcher.Invoke(new Action(() => strSearch = txtRasmSearch.Text.Trim() + ""));


                _searchedStr = strSearch.Trim();
                // Must be set before previewData, which picks fillDataRasm from this value.
                _searchedType = (int)GeneralFunctions.PageSearchType.RasmSearch;

                // previewData has already hidden the loader, so only the message is left to show.
                if (previewData(OccID) == 0)
                {
                    openNoFoundDataMsg();
                    return;
                }
            }
            catch (Exception)
            {
                // The loader is hidden here because an exception skips previewData's own
                // hideLoader call.
                hideLoader();
                return;
            }
            finally
            {
                try
                {
                    SearchThread.Abort();
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion

        /// <summary>
        /// Runs the advanced search on a new thread so the window keeps responding during the
        /// query. As a background thread it does not keep the process alive after the window
        /// closes. Earlier search threads are not waited for.
        /// </summary>
        private void btnSearchGo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchThread = new Thread(() => OpenPageSearhAdvance());
                SearchThread.IsBackground = true;
                SearchThread.Start();
            }
            catch (Exception)
            {

            }
        }

        private void txtSearch_GotMouseCapture(object sender, MouseEventArgs e)
        {
            try
            {
                // Switches the touch keyboard to Arabic when the advanced search box captures the
                // mouse; failures are ignored.
                _touchKeyboardProvider.ChangeLanguageToArabic();
            }
            catch (Exception)
            {
            }
        }

        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Return starts the advanced search unless the rasm completion popup is open, in which
        /// case the key belongs to that list.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                //Return
                if (e == null || e.Key == Key.Return)
                {
                    if (txtRasmSearchPopup.IsOpen == false)
                    {
                        btnSearchGo_Click(null, null);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Body of SearchThread. It reads txtSearch through the dispatcher, records the text with
        /// the Advance type and runs previewData; a zero count shows the not-found message from
        /// this thread.
        /// </summary>
        private void OpenPageSearhAdvance()
        {
            try
            {
                showLoader();
                string strSearch = "";
                this.Dispatcher.Invoke(new Action(() => strSearch = txtSearch.Text.Trim() + ""));
                _searchedStr = strSearch.Trim();
                // Must be set before previewData, which picks fillDataAdvance from this value.
                _searchedType = (int)GeneralFunctions.PageSearchType.Advance;

                if (previewData() == 0)
                {
                    openNoFoundDataMsg();
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                try
                {
                    // Only this search's own thread: a newer search has replaced the field.
                    if (SearchThread == Thread.CurrentThread)
                        SearchThread.Abort();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Modal notice that nothing was found; it blocks the calling thread until dismissed, and
        /// on the advanced path that thread is SearchThread.
        /// </summary>
        private void openNoFoundDataMsg()
        {
            try
            {
                MessageBox.Show("نرجو المعدرة! لا نتائج بحث!", "تنبية", MessageBoxButton.OK);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Walks up from the page to the hosting MetroWindow and casts it to MainWindow; the cast
        /// throws if the host is another MetroWindow type.
        /// </summary>
        private MainWindow getMainWindow()
        {
            return (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
        }

        /// <summary>
        /// Turns the main window's loader on through the dispatcher at Background priority, so
        /// worker threads can call it; Invoke returns only after the UI thread has run it.
        /// </summary>
        private void showLoader()
        {
            this.Dispatcher.Invoke(new Action(() => getMainWindow().showLoader(true)), System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Counterpart of showLoader that turns the loader off. Errors inside the UI call are
        /// swallowed, so a missing main window does not break the search that called it.
        /// </summary>
        private void hideLoader()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    getMainWindow().showLoader(false);

                }
                catch (Exception)
                {

                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Fills the grid for the current _searchedType and returns its row count. IsRasmGridActive
        /// is set first because OpenMessage and CalcLettersDuplicatesSearch, called inside the fill
        /// methods, use it to pick a grid. Any other type returns 0 without touching the grids.
        /// </summary>
        public int previewData(int OccID = -1)
        {
            showLoader();
            int ResultCount = 0;
            string extraStr = "";
            if (_searchedType == (int)GeneralFunctions.PageSearchType.Advance)
            {
                IsRasmGridActive = false;
                ResultCount = fillDataAdvance();
                extraStr = " (بحث متقدم)";
            }
            else if (_searchedType == (int)GeneralFunctions.PageSearchType.RasmSearch)
            {
                IsRasmGridActive = true;
                ResultCount = fillDataRasm(OccID);
                extraStr = " (بحث الرسم القرآني)";
            }

            // The header label is refreshed every time, but GridSearch and the footer are only
            // made visible when something was found; a zero count leaves them as they were.
            this.Dispatcher.Invoke(new Action(() =>
            {
                lblSearchedText.Content = _searchedStr + extraStr;

                if (ResultCount > 0)
                {
                    GridSearch.Visibility = System.Windows.Visibility.Visible;
                    stackPnlFooter.Visibility = System.Windows.Visibility.Visible;
                }
            }));

            hideLoader();
            return ResultCount;
        }

        #region-Search-

        /// <summary>
        /// Advanced search, run on SearchThread. It reads font settings and the option radio
        /// buttons on the UI thread and turns the search text into an anchored regular-expression
        /// pattern. It gets rows from BL.getAdvanceData, binds them to dataGrid grouped by sura and
        /// updates the totals. Returns the row count, or 0 after logging any exception.
        /// </summary>
        private int fillDataAdvance()
        {
            try
            {
                showLoader();


                // Lets the UI thread process queued work, such as showing the loader, before the
                // query starts.
                DoEvents();
                string SystemFont = new Settings().SystemFont;
                double SystemFontSize = new Settings().SystemFontSize;
                string searchStr = _searchedStr;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Runs before the new rows are bound, so it restyles the rows still shown from
                    // the previous search; the new rows receive font name and size as
                    // getAdvanceData arguments.
                    FillFontsSearch(SystemFont, SystemFontSize);
                    _searchedType = (int)GeneralFunctions.PageSearchType.Advance;
                }));

                try
                {
                    #region-Search logic-

                    int AdvanceSearchType = 0;
                    int WordType = 0;
                    bool isSpecSearch = false;
                    int letterType = 0;
                    // Radio buttons are read on the UI thread into locals; a group with no button
                    // checked leaves its value at 0.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // AdvanceSearchType 1 comes from rbtnSearchTypeWithoutSpChar and 2 from
                        // rbtnSearchTypeWithSpChar.
                        if (rbtnSearchTypeWithoutSpChar.IsChecked.Value)
                        {
                            AdvanceSearchType = 1;
                        }
                        else if (rbtnSearchTypeWithSpChar.IsChecked.Value)
                        {
                            AdvanceSearchType = 2;
                        }


                        // WordType is 1 for name, 2 for verb and 3 for all; letterType is 1 for
                        // prefix, 2 for stem, 3 for suffix and -1 for all.
                        if (rbtnWordTypeName.IsChecked.Value) WordType = 1;
                        else if (rbtnWordTypeVerb.IsChecked.Value) WordType = 2;
                        else if (rbtnWordTypeAll.IsChecked.Value) WordType = 3;

                        if (rbtnLettersTypePrefix.IsChecked.Value) letterType = 1;
                        else if (rbtnLettersTypStem.IsChecked.Value) letterType = 2;
                        else if (rbtnLettersTypeSuffix.IsChecked.Value) letterType = 3;
                        else if (rbtnLettersTypeAll.IsChecked.Value) letterType = -1;

                        // isSpecSearch is true only for a name or verb word type combined with
                        // prefix or suffix letters: name with suffix gives true, while name with
                        // stem, or all words with prefix, gives false.
                        if (WordType == 1 || WordType == 2)
                        {
                            if (letterType == 1 || letterType == 3)
                            {
                                isSpecSearch = true;
                            }
                        }
                    }));

                    // Wildcards become regex: * matches any run of characters, ? and the Arabic
                    // question mark match one character, and the pattern is anchored at both ends.
                    // Example: "ك*ب" becomes "^ك.*ب$" and empty text becomes "^.*$". Other regex
                    // metacharacters pass through unchanged.
                    searchStr = searchStr.Replace("*", ".*").Replace("؟", ".").Replace("?", ".");
                    if (searchStr == "") searchStr = ".*";
                    searchStr = "^" + searchStr + "$";
                    // Resets the sort to index 0 before binding. If the index was not already 0,
                    // this raises cmbSortSearch_SelectionChanged, which reruns
                    // btnSearchSearch_Click on the previously stored result.
                    cmbSortSearch.Dispatcher.Invoke(new Action(() => cmbSortSearch.SelectedIndex = 0), System.Windows.Threading.DispatcherPriority.Background);


                    // This local shadows the listSearch field; the field gets a copy further down.
                    List<Entities.SurahAyahTemp> listSearch = new BL().getAdvanceData(WordType, letterType, AdvanceSearchType, searchStr, _searchedType, SystemFont, SystemFontSize, isSpecSearch);
                    showLoader();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Reads GetSearchedColor of each row on the UI thread and discards the
                        // value, calling DoEvents between rows so the window keeps repainting
                        // through a long list.
                        foreach (var item in listSearch)
                        {
                            var test = item.GetSearchedColor;
                            DoEvents();
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    // Grouping by Sura_ID gives one expander group per sura in the grid.
                    ListCollectionView Sura_Group = new ListCollectionView(listSearch.ToList());

                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));
                    dataGrid.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            try
                            {
                                // Items.Clear throws while an ItemsSource is set, as it is after
                                // any earlier search; the exception is ignored and the ItemsSource
                                // assignment below replaces the old view.
                                dataGrid.Items.Clear();
                            }
                            catch (Exception)
                            {
                            }

                            try
                            {
                                foreach (var item in dataGrid.Items)
                                {
                                    dataGrid.Items.Remove(item);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            dataGrid.ItemsSource = Sura_Group;
                            dataGrid.UnselectAll();
                        }));
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Stored result that later refinements start from.
                        this.listSearch = listSearch.ToList();
                        lblTotalAyah.Content = listSearch.Count();
                        // Occurrences are the sum of SearchOccurrenceWords over all rows, while
                        // lblTotalAyah counts rows.
                        lblTotalOccurrenceWords.Content = (from r in listSearch select r.SearchOccurrenceWords).Sum();

                        // OpenMessage first shows the right grid; CalcLettersDuplicatesSearch then
                        // counts every row, because UnselectAll left nothing selected.
                        OpenMessage(listSearch.Count());
                        CalcLettersDuplicatesSearch();
                    }));

                    return listSearch.Count();

                    #endregion
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the method falls through to hideLoader and returns 0, so
                // the caller shows the not-found message.
                Settings.setLog("AdvanceSearchPage fillDataAdvance", ex, Settings.LogTypes.ERROR);
            }
            hideLoader();

            return 0;
        }

        #endregion

        #region Rasm

        /// <summary>
        /// Rasm search for one OccID, run on the UI thread. It takes every Rasm row with that OccID
        /// and finds all ayah words whose Word_Text_2 equals one of their ArabicWordNMAlif forms.
        /// It binds those ayahs to dataGridRasm grouped by written form and then by sura, and
        /// writes a summary listing the forms found. Returns the row count, or 0 after logging an
        /// exception.
        /// </summary>
        private int fillDataRasm(int OccID)
        {
            try
            {
                showLoader();
                string SystemFont = new Settings().SystemFont;
                double SystemFontSize = new Settings().SystemFontSize;
                string searchStr = _searchedStr;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    FillFontsSearch(SystemFont, SystemFontSize);
                    _searchedStr = searchStr;
                    _searchedType = (int)GeneralFunctions.PageSearchType.RasmSearch;
                }));
                try
                {
                    #region-Search logic-

                    // All spellings recorded for this occurrence id; their NMAlif forms are the
                    // match keys in the join below.
                    List<Rasm> listRasm = db.RasmSet.Where(r => (r.OccID == OccID)).ToList();



                    List<string> listRasmArabicWord = listRasm.Select(r => r.ArabicWord).ToList();
                    List<string> listRasmNMAlif = listRasm.Select(r => r.ArabicWordNMAlif).ToList();
                    List<string> listRasmHamzeh = listRasm.Select(r => r.ArabicWordNMHamzeh).ToList();

                    // Joins suras to ayahs and ayahs to their words on (Sura_ID, Ayah_ID), keeps
                    // words whose Word_Text_2 is in listRasmNMAlif, and tags each row with that
                    // word's ArabicWordNMQuran as _RasmWord. The ordering reads cmbSortSearch
                    // directly, which requires the UI thread: index 1 sorts by
                    // Sura_Order_Download, anything else by Sura_ID.
                    List<Entities.SurahAyahTemp> list =
                        (from su in db.Suras
                         join ay in db.Ayahs
                         on su.Sura_ID equals ay.Sura_ID
                         select new { sura = su, ayah = ay })
                         .Join(
                         db.Ayah_Words,
                         ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID },
                         ayw => new { ayw.Sura_ID, ayw.Ayah_ID },
                         (sura_ayah, ayah_word) => new { sura_ayah, ayah_word })
                         .Where(r => listRasmNMAlif.Contains(r.ayah_word.Word_Text_2))
                         .Select(r => new Entities.SurahAyahTemp
                         {

                             Sura_ID = r.sura_ayah.sura.Sura_ID,
                             Sura_Name_Ar = r.sura_ayah.sura.Sura_Name_Ar,
                             Sura_Name_En = r.sura_ayah.sura.Sura_Name_En,

                             Ayah_ID = r.sura_ayah.ayah.Ayah_ID,
                             Ayah_Text = r.sura_ayah.ayah.Ayah_Text,
                             Ayah_Text_2 = r.sura_ayah.ayah.Ayah_Text_2,
                             Ayah_Words_Count = r.sura_ayah.ayah.Ayah_Words_Count,
                             Ayah_Letter_Count = r.sura_ayah.ayah.Ayah_Letter_Count,

                             SystemFontStyle = SystemFont,
                             SystemFontSizeStyle = SystemFontSize,

                             Sura_Order_Download = r.sura_ayah.sura.Sura_Order_Download,
                             Sura_Place_Download = r.sura_ayah.sura.Sura_Place_Download,
                             JuzuNo = r.sura_ayah.ayah.JuzuNo,
                             PageNO = r.sura_ayah.ayah.PageNO,
                             PageNoDownload = r.sura_ayah.ayah.PageNoDownload,

                             _searchedStr = searchedStr,
                             _searchedType = searchedType,
                             _OccID = OccID,
                             _RasmWord = r.ayah_word.ArabicWordNMQuran,
                             Ayah_Words_Values = r.sura_ayah.ayah.Ayah_Words_Values

                         })
                        .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID)
                        .ToList();
                    // Records the sort used, so CopyRecords numbers the suras the same way.
                    CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                    showLoader();

                    // Distinct written forms in result order; their count is the number reported
                    // in the summary.
                    List<string> listRasmNMQuran = list.Select(r => r._RasmWord).Distinct().ToList();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (var item in list)
                        {
                            var test = item.GetSearchedColor;
                            DoEvents();
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    ListCollectionView Sura_Group = new ListCollectionView(list.ToList());
                    // Two levels of grouping: by written form first, then by sura within each
                    // form.
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("_RasmWord"));
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // Items.Clear throws once an ItemsSource has been set; that case is
                            // ignored and the assignment below replaces the view.
                            dataGridRasm.Items.Clear();
                        }
                        catch (Exception)
                        {
                        }

                        dataGridRasm.ItemsSource = Sura_Group;
                        dataGridRasm.UnselectAll();
                    }));


                    this.Dispatcher.Invoke(new Action(() =>
                    {


                        // Lists, for each distinct written form found in the results, the
                        // ArabicWord of the first Rasm row with that form, separated by " ، ". The
                        // count in the message is the number of distinct forms, not of
                        // occurrences. A form no Rasm row shares stands for itself.
                        string totalRasm = "";
                        for (int i = 0; i < listRasmNMQuran.Count; i++)
                        {
                            totalRasm += listRasm.Where(r => r.ArabicWordNMQuran == listRasmNMQuran[i]).Select(r => r.ArabicWord).FirstOrDefault() ?? listRasmNMQuran[i];
                            if (i != listRasmNMQuran.Count - 1)
                            {
                                totalRasm += " ، ";
                            }
                        }

                        // Fills the summary with the searched text, the number of forms, the form
                        // list and the ArabicWordNMHamzeh of the first Rasm row. An empty listRasm
                        // makes listRasm[0] throw; Invoke passes that exception out to the outer
                        // catch, which logs it and returns 0.
                        string totalRasmStr = string.Format("تكررت كلمة ({0}) {1} مرة/مرات بالأشكال التالية: ({2}) بينما تكتب إملائياً ({3})",
                            new object[]
                            {_searchedStr, listRasmNMQuran.Count, totalRasm,
                            listRasm[0].ArabicWordNMHamzeh});

                        // Writes the field that later refinements start from.
                        listSearch = list.ToList();
                        lblTotalAyah.Content = list.Count();
                        lblTotalOccurrenceWordsRsm.Text = totalRasmStr;


                        lblTotalOccurrenceWords.Content = (from r in list select r.SearchOccurrenceWords).Sum();

                        // OpenMessage collapses lblTotalOccurrenceWordsRsm, so the summary must be
                        // made visible after that call.
                        OpenMessage(list.Count());
                        CalcLettersDuplicatesSearch();

                        lblTotalOccurrenceWordsRsm.Visibility = System.Windows.Visibility.Visible;
                    }));

                    return list.Count();

                    #endregion
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("AdvanceSearchPage fillDataRasm", ex, Settings.LogTypes.ERROR);
            }
            hideLoader();

            return 0;
        }

        #endregion

        /// <summary>
        /// With hideAll, both grids collapse; otherwise IsRasmGridActive decides which single grid
        /// is visible.
        /// </summary>
        private void enableGridActive(bool hideAll)
        {
            try
            {
                if (hideAll)
                {
                    dataGridRasm.Visibility = System.Windows.Visibility.Collapsed;
                    dataGrid.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    if (!IsRasmGridActive)
                    {
                        dataGridRasm.Visibility = System.Windows.Visibility.Collapsed;
                        dataGrid.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        dataGridRasm.Visibility = System.Windows.Visibility.Visible;
                        dataGrid.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the grid for the current search, or collapses both when the count is zero or less,
        /// then caps both grids' height and scrolls dataGrid to the top. Each step has its own try
        /// block, so a failure in one does not skip the others.
        /// </summary>
        private void OpenMessage(int CountTotalSearch)
        {
            try
            {
                if (CountTotalSearch <= 0)
                {
                    lblNoDataFound.Visibility = System.Windows.Visibility.Collapsed;
                    dataGrid.Visibility = System.Windows.Visibility.Collapsed;
                    dataGridRasm.Visibility = System.Windows.Visibility.Collapsed;
                    enableGridActive(true);
                }
                else
                {
                    lblNoDataFound.Visibility = System.Windows.Visibility.Collapsed;
                    enableGridActive(false);
                }
                // The rasm summary is collapsed for every search; fillDataRasm shows it again
                // after this call.
                lblTotalOccurrenceWordsRsm.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception)
            {

            }

            try
            {
                // Leaves 280 units of MainGrid for the surrounding controls: a 900-high MainGrid
                // gives a 620 limit. A MainGrid under 280 high gives a negative value, which WPF
                // rejects; the catch keeps the previous limit.
                dataGrid.MaxHeight = MainGrid.ActualHeight - 280;
                dataGridRasm.MaxHeight = MainGrid.ActualHeight - 280;
            }
            catch (Exception)
            {

            }

            try
            {
                // The first child of the grid's template is taken as a Decorator wrapping the
                // ScrollViewer; only dataGrid is scrolled, not dataGridRasm.
                Decorator border = VisualTreeHelper.GetChild(dataGrid, 0) as Decorator;
                if (border != null)
                {
                    ScrollViewer scroll = border.Child as ScrollViewer;

                    scroll.ScrollToVerticalOffset(0);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Blocks until the application dispatcher has run an empty delegate queued at Background
        /// priority, so pending higher-priority work such as input, layout and rendering is
        /// processed first. On the UI thread this runs a nested message loop; from a worker it just
        /// waits.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                  new Action(delegate { }));
        }

        #region Calc Letters Duplicates

        /// <summary>
        /// Joins the selected ayahs and builds a Paragraph with the matches in red. A Simple search
        /// looks for the search text in the joined ayahs. A Roots search marks each word whose
        /// Ayah_Words record has a Word_Root_2 containing the search text. Errors, including having
        /// no row selected, are logged.
        /// </summary>
        private void fillSelectionRows()
        {
            try
            {
                // The selection's letter count is the sum of Ayah_Letter_Count over the selected
                // rows.
                SelectionRowsletterCountSearch = 0;
                string TotalAyahString = "";
                for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                {
                    Entities.SurahAyahTemp SurahAyahObj_ = (Entities.SurahAyahTemp)dataGrid.SelectedItems[i];
                    TotalAyahString = TotalAyahString + SurahAyahObj_.Ayah_Text.ToString() + Environment.NewLine;
                    SelectionRowsletterCountSearch += SurahAyahObj_.Ayah_Letter_Count;
                }

                Entities.SurahAyahTemp selected = (Entities.SurahAyahTemp)dataGrid.SelectedItems[0];

                if (_searchedType == (int)GeneralFunctions.PageSearchType.Simple) //Normal
                {
                    List<int> IndexesStart = new List<int>();
                    List<int> IndexesEnd = new List<int>();
                    if (_searchedStr.Length > 0)
                    {
                        for (int i = 0; i < TotalAyahString.Length; i++)
                        {
                            // A candidate match can start only at a character equal to the first
                            // search character.
                            if (TotalAyahString[i] == _searchedStr[0])
                            {
                                bool isMatch = false;
                                int startAt = -1;
                                int endAt = -1;

                                int nextArabic = i;
                                // Walks the text and the search text together. A differing text
                                // character for which isArabicCharsOnly is not true is skipped by
                                // undoing the inc increment, so such characters can sit inside a
                                // match. Example: searching "ab" in "a-b c", where '-' counts as
                                // non-Arabic, matches from index 0 to index 2.
                                for (int inc = 0; inc < _searchedStr.Length; inc++)
                                {
                                    if (_searchedStr[inc] == TotalAyahString[nextArabic])
                                    {
                                        if (inc == 0) startAt = nextArabic;
                                        // At the last search character, one following non-Arabic
                                        // character is taken into the match, and i jumps to the
                                        // match end so matches do not overlap. In the example, the
                                        // space after "b" is included and the match spans indexes
                                        // 0 to 3.
                                        if (inc == _searchedStr.Length - 1)
                                        {
                                            if (nextArabic + 1 < TotalAyahString.Length)
                                            {
                                                if (GeneralFunctions.isArabicCharsOnly(TotalAyahString[nextArabic + 1].ToString()) != true) nextArabic++;
                                            }
                                            endAt = nextArabic;
                                            i = nextArabic;
                                            isMatch = true;
                                            break;
                                        }
                                    }
                                    else if (GeneralFunctions.isArabicCharsOnly(TotalAyahString[nextArabic].ToString()) != true)
                                    {
                                        inc--;
                                    }
                                    else
                                    {
                                        // A differing Arabic character ends the candidate, and the
                                        // outer loop continues from the next position.
                                        isMatch = false;
                                        break;
                                    }

                                    nextArabic++;

                                    // Running off the end of the text ends the candidate without a
                                    // match.
                                    if (nextArabic >= TotalAyahString.Length)
                                    {
                                        break;
                                    }
                                }
                                if (isMatch == true)
                                {
                                    IndexesStart.Add(startAt);
                                    IndexesEnd.Add(endAt);
                                }
                            }
                        }
                    }

                    Paragraph para = new Paragraph();
                    int longIndexesStart = 0;
                    if (IndexesStart.Count > 0)
                    {
                        for (int i = 0; i < IndexesStart.Count; i++)
                        {
                            // Alternates plain and red runs: the text before each match, then the
                            // match from its start to its end inclusive.
                            para.Inlines.Add(new Run(TotalAyahString.Substring(longIndexesStart, IndexesStart[i] - longIndexesStart)));
                            para.Inlines.Add(new Run(TotalAyahString.Substring(IndexesStart[i], (IndexesEnd[i] - IndexesStart[i]) + 1))
                            { Foreground = Brushes.Red });
                            longIndexesStart = IndexesEnd[i] + 1;
                        }
                    }
                    // The closing run stops one character short of the end of the text.
                    para.Inlines.Add(new Run(TotalAyahString.Substring(longIndexesStart, TotalAyahString.Length - longIndexesStart - 1)));
                }
                else if (_searchedType == (int)GeneralFunctions.PageSearchType.Roots) //Root
                {
                    Paragraph para = new Paragraph();
                    for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                    {
                        Entities.SurahAyahTemp SurahAyahObj_ = (Entities.SurahAyahTemp)dataGrid.SelectedItems[i];
                        TotalAyahString = SurahAyahObj_.Ayah_Text.ToString() + Environment.NewLine;

                        // Besides the text itself, two variants are searched: one with a leading
                        // character of code 1610 replaced by ى, and one with a trailing code 1610
                        // replaced by ى.
                        string searchStrStart = _searchedStr.Trim();
                        string searchStrEnd = _searchedStr.Trim();

                        if (searchStrStart.Trim().Length > 0 && searchStrStart[0] == 1610) searchStrStart = "ى" + searchStrStart.Substring(1);
                        if (searchStrEnd.Trim().Length > 0 && searchStrEnd[searchStrEnd.Trim().Length - 1] == 1610) searchStrEnd = searchStrEnd.Remove(searchStrEnd.Trim().Length - 1) + "ى";


                        // Words of this ayah whose Word_Root_2 contains any of the three forms.
                        var testSearchWordInfo = db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID
                            && r.Ayah_ID == SurahAyahObj_.Ayah_ID
                            && (r.Word_Root_2.Contains(_searchedStr) || r.Word_Root_2.Contains(searchStrStart) || r.Word_Root_2.Contains(searchStrEnd))

                            );
                        var searchWordInfo = testSearchWordInfo.Select(r => new
                        {
                            Ayah_ID = r.Ayah_ID,
                            Sura_ID = r.Sura_ID,
                            Word_ID = r.Word_ID,
                            Word_Text = r.Word_Text,
                            Word_Text_2 = r.Word_Text_2,
                        }
                            ).ToList();

                        // Splits the ayah on spaces and colours a token red when, with CR and LF
                        // removed and trimmed, it equals the Word_Text of one of those words;
                        // every token gets a trailing space.
                        string[] splitedStrs = TotalAyahString.Split(' ');
                        db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID
                            && r.Ayah_ID == SurahAyahObj_.Ayah_ID).Min(r => r.Word_ID);
                        for (int j = 0; j < splitedStrs.Length; j++)
                        {
                            bool isFound = false;
                            for (int k = 0; k < searchWordInfo.Count(); k++)
                            {
                                if (splitedStrs[j].Replace("\r", "").Replace("\n", "").Trim() == searchWordInfo[k].Word_Text.Trim())
                                {
                                    isFound = true;
                                    para.Inlines.Add(new Run(splitedStrs[j] + " ") { Foreground = Brushes.Red });
                                    break;
                                }
                            }
                            if (isFound == false)
                            {
                                para.Inlines.Add(new Run(splitedStrs[j] + " "));
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Settings.setLog("AdvanceSearchPage fillSelectionRows", ex, Settings.LogTypes.ERROR);
            }
        }

        #endregion

        /// <summary>
        /// Only records the change, so the totals are recomputed once on mouse or key release
        /// rather than once per SelectionChanged event.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.isChangeSelectionGrid = true;
        }

        /// <summary>
        /// Set by dataGrid_SelectionChanged, cleared after each release and by
        /// CalcLettersDuplicatesSearch.
        /// </summary>
        private bool isChangeSelectionGrid;
        /// <summary>
        /// Recomputes the totals after a mouse release that changed the selection; the flag is
        /// cleared even when the calculation fails.
        /// </summary>
        private void dataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (isChangeSelectionGrid)
                    CalcLettersDuplicatesSearch();
            }
            catch (Exception ex)
            {
                Settings.setLog("AdvanceSearchPage dataGrid_MouseUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionGrid = false;
        }

        /// <summary>
        /// Keyboard counterpart, for selections made with arrow keys or shortcuts.
        /// </summary>
        private void dataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (isChangeSelectionGrid)
                    CalcLettersDuplicatesSearch();
            }
            catch (Exception ex)
            {
                Settings.setLog("AdvanceSearchPage dataGrid_KeyUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionGrid = false;
        }

        /// <summary>
        /// Results of the last type-1 count in CalcLettersDuplicatesSearch; fillSelectionRows also
        /// writes the letter count.
        /// </summary>
        private int SelectionRowsWordsCountSearch = 0;
        private int SelectionRowsletterCountSearch = 0;
        private int SelectionRowsletterValuesSearch = 0;

        /// <summary>
        /// Counts words, letters and total letter weight for the active grid's selected rows, or
        /// all its rows when none is selected. Each total that divides evenly by the configured
        /// divisor is coloured OrangeRed. The weight profile comes from the user database through
        /// setting 12. Type 1 counts the AdnanLetters of each word record; other types count the
        /// characters of the joined Word_Text values.
        /// </summary>
        private void CalcLettersDuplicatesSearch()
        {
            try
            {
                // Labels are reset first, so a failure below leaves zeros rather than the previous
                // selection's totals.
                lblWordsCountSearch.Content = 0;
                lblLettersCountSearch.Content = 0;
                lblLettersWeightCountSearch.Content = 0;
                lblLettersWeightCountSearch19.Content = 0;

                // Defaults kept when the settings block below fails: divisor 19, type 1 and an
                // empty weight list.
                int Division_Way_Value = 19;
                int Select_Setting_ID = 1, Calc_Weights_Type = 1;
                LetterWeights_Names objLetterWeights_Names = new LetterWeights_Names();
                List<LetterWeights_Values> objLetterWeights_Values = new List<LetterWeights_Values>();
                try
                {
                    // The user context is reopened on every call.
                    dbUser = new sqliteDBModel("DataDirectoryUser");
                    // Setting 12 holds the id of the chosen LetterWeights_Names profile; if no
                    // profile has that id, profile 1 is used.
                    Select_Setting_ID = int.Parse(Settings.getSettingByID(12).Value);

                    objLetterWeights_Names = dbUser.LetterWeights_NamesSet.Where(r => r.ID == Select_Setting_ID).DefaultIfEmpty().FirstOrDefault();
                    if (objLetterWeights_Names == null)
                    {
                        objLetterWeights_Names = dbUser.LetterWeights_NamesSet.Where(r => r.ID == 1).DefaultIfEmpty().FirstOrDefault();
                        Calc_Weights_Type = 1;
                    }
                    objLetterWeights_Values = dbUser.LetterWeights_ValuesSet.Where(r => r.Name_ID == objLetterWeights_Names.ID).ToList();

                    // A divisor of 0 or less falls back to 19, which also keeps the / and % below
                    // from dividing by zero.
                    if (objLetterWeights_Names.Division_Way_Value <= 0)
                    {
                        Division_Way_Value = 19;
                    }
                    else
                    {
                        Division_Way_Value = objLetterWeights_Names.Division_Way_Value;
                    }

                    // Types 0 and 1 both count as type 1.
                    if (objLetterWeights_Names.Calc_Weights_Type <= 1)
                    {
                        Calc_Weights_Type = 1;
                    }
                    else
                    {
                        Calc_Weights_Type = objLetterWeights_Names.Calc_Weights_Type;
                    }


                    // The caption shows the divisor in use.
                    lblLettersWeightCountSearch19Caption.Content = "مجموع الأوزان/" + (Division_Way_Value);
                }
                catch (Exception)
                {

                }

                this.SelectionRowsWordsCountSearch = 0;
                this.SelectionRowsletterCountSearch = 0;
                this.SelectionRowsletterValuesSearch = 0;
                List<Ayah_Words> ListWordsCol = new List<Ayah_Words>();

                // Rows come from the active grid: its selected items if there are any, otherwise
                // all its items. Each row adds its Ayah_Words records with one query, and rows
                // whose query fails are skipped.
                if (dataGrid.SelectedItems.Count > 0 && IsRasmGridActive == false)
                {
                    for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                    {
                        try
                        {
                            Entities.SurahAyahTemp SurahAyahObj_ = (Entities.SurahAyahTemp)dataGrid.SelectedItems[i];
                            ListWordsCol.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (dataGridRasm.SelectedItems.Count > 0 && IsRasmGridActive == true)
                {
                    for (int i = 0; i < dataGridRasm.SelectedItems.Count; i++)
                    {
                        try
                        {
                            Entities.SurahAyahTemp SurahAyahObj_ = (Entities.SurahAyahTemp)dataGridRasm.SelectedItems[i];
                            ListWordsCol.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (IsRasmGridActive == false)
                {
                    for (int i = 0; i < dataGrid.Items.Count; i++)
                    {
                        try
                        {
                            Entities.SurahAyahTemp SurahAyahObj_ = (Entities.SurahAyahTemp)dataGrid.Items[i];
                            ListWordsCol.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (IsRasmGridActive == true)
                {
                    for (int i = 0; i < dataGridRasm.Items.Count; i++)
                    {
                        try
                        {
                            Entities.SurahAyahTemp SurahAyahObj_ = (Entities.SurahAyahTemp)dataGridRasm.Items[i];
                            ListWordsCol.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Type 1: each character of every word's AdnanLetters adds one to the Duplicates
                // of that letter's LettersWeight entry; a letter with no entry makes First throw
                // and is skipped.
                if (Calc_Weights_Type == 1)
                {
                    List<LettersWeight> ListLettersWeight =
                        LettersWeight.getLettersWeight(objLetterWeights_Values);

                    for (int i = 0; i < ListWordsCol.Count; i++)
                    {
                        for (int j = 0; j < ListWordsCol[i].AdnanLetters.Length; j++)
                        {
                            try
                            {
                                LettersWeight objLettersWeight =
                                ListLettersWeight.Where(R => R.Letter == ListWordsCol[i].AdnanLetters[j].ToString()).First();

                                if (objLettersWeight != null)
                                {
                                    objLettersWeight.Duplicates = objLettersWeight.Duplicates + 1;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                    // Words are counted as Ayah_Words records and letters as the sum of
                    // Word_Letters_Count; the weight total is the sum of TotalWeight over the
                    // weight list once counting is done.
                    SelectionRowsWordsCountSearch = ListWordsCol.Count;
                    SelectionRowsletterCountSearch = (from r in ListWordsCol select r.Word_Letters_Count).Sum();
                    SelectionRowsletterValuesSearch = (from r in ListLettersWeight select r.TotalWeight).Sum();

                    lblLettersCountSearch.Content = (SelectionRowsletterCountSearch);
                    lblLettersWeightCountSearch.Content = (SelectionRowsletterValuesSearch);
                    // Shows the weight total as divisor times quotient plus remainder, omitting a
                    // zero remainder. With divisor 19, 400 gives "(19 × 21) + 1" and 399 gives
                    // "(19 × 21)".
                    lblLettersWeightCountSearch19.Content = "(" + Division_Way_Value + " × " + SelectionRowsletterValuesSearch / Division_Way_Value + ")" +
                        (((SelectionRowsletterValuesSearch % Division_Way_Value) > 0) ? " + " + (SelectionRowsletterValuesSearch % Division_Way_Value) : "");
                    lblWordsCountSearch.Content = (SelectionRowsWordsCountSearch);

                    isChangeSelectionTextSearch = false;

                    isChangeSelectionGrid = false;

                    // A total that is a multiple of the divisor, including 0, turns OrangeRed.
                    if ((SelectionRowsletterCountSearch % Division_Way_Value) == 0)
                    {
                        lblLettersCountSearch.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblLettersCountSearch.Foreground = Brushes.Black;
                    }

                    if ((SelectionRowsWordsCountSearch % Division_Way_Value) == 0)
                    {
                        lblWordsCountSearch.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblWordsCountSearch.Foreground = Brushes.Black;
                    }

                    if ((SelectionRowsletterValuesSearch % Division_Way_Value) == 0)
                    {
                        lblLettersWeightCountSearch19.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblLettersWeightCountSearch19.Foreground = Brushes.Black;
                    }

                }
                else
                {
                    #region Calc_Weights_Type 2
                    // Type 2 builds a new LettersWeight list from the same profile values.
                    List<LettersWeight> ListLettersWeight =
                        LettersWeight.getLettersWeight(objLetterWeights_Values);

                    // Under type 2 the letters come from the Word_Text values joined by spaces,
                    // filtered to Arabic characters. The letter count is the length of that text
                    // with spaces removed.
                    string joinedText = GeneralFunctions.getArabicCharsOnly(String.Join(" ", (from r in ListWordsCol select r.Word_Text).ToArray()).Replace("آ", "آ"));

                    // With spaces removed, every remaining character counts as a letter and is
                    // matched against the weight list; characters without an entry are skipped.
                    string selectedText = joinedText.Replace(" ", "");

                    for (int i = 0; i < selectedText.Length; i++)
                    {
                        try
                        {
                            LettersWeight objLettersWeight =
                            ListLettersWeight.Where(R => R.Letter == selectedText[i].ToString()).First();

                            if (objLettersWeight != null)
                            {
                                objLettersWeight.Duplicates = objLettersWeight.Duplicates + 1;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    // Words are the pieces of the joined text after newlines become spaces and
                    // double spaces are merged: "اب جد" gives 2 words and 4 letters.
                    int SelectionRowsWordsCountSearch
                        = joinedText.Replace(System.Environment.NewLine.ToString(), " ").Replace("  ", " ").Split(' ').Length;
                    int SelectionRowsletterCountSearch = selectedText.Length;
                    int SelectionRowsletterValuesSearch = (from r in ListLettersWeight select r.TotalWeight).Sum();
                    lblLettersCountSearch.Content = (SelectionRowsletterCountSearch);
                    lblLettersWeightCountSearch.Content = (SelectionRowsletterValuesSearch);
                    lblLettersWeightCountSearch19.Content = "(" + Division_Way_Value + " × " + SelectionRowsletterValuesSearch / Division_Way_Value + ")" +
                        (((SelectionRowsletterValuesSearch % Division_Way_Value) > 0) ? " + " + (SelectionRowsletterValuesSearch % Division_Way_Value) : "");
                    lblWordsCountSearch.Content = (SelectionRowsWordsCountSearch);

                    if ((SelectionRowsletterCountSearch % Division_Way_Value) == 0)
                    {
                        lblLettersCountSearch.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblLettersCountSearch.Foreground = Brushes.Black;
                    }

                    if ((SelectionRowsWordsCountSearch % Division_Way_Value) == 0)
                    {
                        lblWordsCountSearch.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblWordsCountSearch.Foreground = Brushes.Black;
                    }

                    if ((SelectionRowsletterValuesSearch % Division_Way_Value) == 0)
                    {
                        lblLettersWeightCountSearch19.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblLettersWeightCountSearch19.Foreground = Brushes.Black;
                    }
                    #endregion
                }
            }
            catch (Exception)
            {

            }
            return;
        }

        /// <summary>
        /// Public access to _searchedStr; the row projections in fillDataRasm and
        /// btnSearchSearch_Click read it to stamp each row.
        /// </summary>
        public string searchedStr
        {
            get
            {
                return _searchedStr;
            }

            set
            {
                _searchedStr = value;
            }
        }

        /// <summary>
        /// Public access to _searchedType, read the same way by the row projections.
        /// </summary>
        public int searchedType
        {
            get
            {
                return _searchedType;
            }

            set
            {
                _searchedType = value;
            }
        }



        /// <summary>
        /// Refines the stored result without replacing it. The text is cut to Arabic characters,
        /// with hamza and madda alif forms changed to bare alif. The selected item's Tag picks the
        /// match: 1 by Word_Root, 3 by ArabicWordNM, 5 by substring in Ayah_Text_2. The result is
        /// sorted, rebound to the active grid and recounted, and empty text shows the whole stored
        /// result again.
        /// </summary>
        private void btnSearchSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strSearch = txtSearchSearch.Text.Trim().getArabicCharsOnly()
                        .Replace("أ", "ا").Replace("إ", "ا").Replace("ٱ", "ا").Replace("آ", "ا");
                // Works on a copy, so the stored result stays unchanged for later refinements.
                List<Entities.SurahAyahTemp> listSearch = this.listSearch.ToList();

                int SearchType = 0;

                try
                {
                    ComboBoxItem cbi = (ComboBoxItem)cmbSearchSearch.SelectedItem;

                    // Text with the Tag "0" item still chosen is refused with a message, and the
                    // grid is left unchanged.
                    if (strSearch.Length > 0 && cbi.Tag.ToString() == "0")
                    {
                        MessageBox.Show("نرجو المعدرة!يرجى إختيار نوع البحث!", "تنبية", MessageBoxButton.OK);
                        return;
                    }

                    // With empty text no branch runs, and SearchType stays 0.
                    if (strSearch.Length > 0)
                    {
                        if (cbi.Tag.ToString() == "1")
                        {
                            SearchType = 1;
                            #region-Search logic-

                            // Finds every ayah in the database with a word whose Word_Root equals
                            // the text; the join below narrows this to the stored result.
                            listSearch =
                (from su in db.Suras
                 join ay in db.Ayahs
                 on su.Sura_ID equals ay.Sura_ID
                 select new { sura = su, ayah = ay })
                 .Join(
                 db.Ayah_Words,
                 ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID },
                 ayw => new { ayw.Sura_ID, ayw.Ayah_ID },
                 (sura_ayah, ayah_word) => new { sura_ayah, ayah_word })
                 .Where(r => r.ayah_word.Word_Root == strSearch)
                 .Select(r => new Entities.SurahAyahTemp
                 {

                     Sura_ID = r.sura_ayah.sura.Sura_ID,
                     Sura_Name_Ar = r.sura_ayah.sura.Sura_Name_Ar,
                     Sura_Name_En = r.sura_ayah.sura.Sura_Name_En,

                     Ayah_ID = r.sura_ayah.ayah.Ayah_ID,
                     Ayah_Text = r.sura_ayah.ayah.Ayah_Text,
                     Ayah_Text_2 = r.sura_ayah.ayah.Ayah_Text_2,
                     Ayah_Words_Count = r.sura_ayah.ayah.Ayah_Words_Count,
                     Ayah_Letter_Count = r.sura_ayah.ayah.Ayah_Letter_Count,

                     Sura_Order_Download = r.sura_ayah.sura.Sura_Order_Download,
                     Sura_Place_Download = r.sura_ayah.sura.Sura_Place_Download,
                     JuzuNo = r.sura_ayah.ayah.JuzuNo,
                     PageNO = r.sura_ayah.ayah.PageNO,
                     PageNoDownload = r.sura_ayah.ayah.PageNoDownload,

                     _searchedStr = searchedStr,
                     _searchedType = searchedType,
                     Ayah_Words_Values = r.sura_ayah.ayah.Ayah_Words_Values

                 })
                .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID)
                .ToList();

                            #endregion

                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                            // Inner join with the stored rows on (Sura_ID, Ayah_ID), so only ayahs
                            // present in both lists remain. _OccID and _RasmWord come from the
                            // stored row, so rasm grouping still works.
                            listSearch = listSearch.Join(
                                this.listSearch,
                                newSearch => new { newSearch.Sura_ID, newSearch.Ayah_ID },
                                oldSearch => new { oldSearch.Sura_ID, oldSearch.Ayah_ID },
                                (newSrch, oldSrch) => new { newSrch, oldSrch })
                                .Select(ssa => new Entities.SurahAyahTemp
                                {
                                    Sura_ID = ssa.newSrch.Sura_ID,
                                    Sura_Name_Ar = ssa.newSrch.Sura_Name_Ar,
                                    Sura_Name_En = ssa.newSrch.Sura_Name_En,

                                    Ayah_ID = ssa.newSrch.Ayah_ID,
                                    Ayah_Text = ssa.newSrch.Ayah_Text,
                                    Ayah_Text_2 = ssa.newSrch.Ayah_Text_2,
                                    Ayah_Words_Count = ssa.newSrch.Ayah_Words_Count,
                                    Ayah_Letter_Count = ssa.newSrch.Ayah_Letter_Count,

                                    Sura_Order_Download = ssa.newSrch.Sura_Order_Download,
                                    JuzuNo = ssa.newSrch.JuzuNo,
                                    Sura_Place_Download = ssa.newSrch.Sura_Place_Download,
                                    PageNO = ssa.newSrch.PageNO,
                                    PageNoDownload = ssa.newSrch.PageNoDownload,

                                    _searchedStr = searchedStr,
                                    _searchedType = searchedType,
                                    _OccID = ssa.oldSrch._OccID,
                                    _RasmWord = ssa.oldSrch._RasmWord,
                                    Ayah_Words_Values = ssa.newSrch.Ayah_Words_Values
                                })
                                .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID)
                                .ToList();

                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                        }
                        else if (cbi.Tag.ToString() == "3")
                        {
                            SearchType = 3;
                            #region-Search logic-

                            // Same as the root branch, but matching ArabicWordNM instead of
                            // Word_Root.
                            listSearch =
                (from su in db.Suras
                 join ay in db.Ayahs
                 on su.Sura_ID equals ay.Sura_ID
                 select new { sura = su, ayah = ay })
                 .Join(
                 db.Ayah_Words,
                 ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID },
                 ayw => new { ayw.Sura_ID, ayw.Ayah_ID },
                 (sura_ayah, ayah_word) => new { sura_ayah, ayah_word })
                 .Where(r => r.ayah_word.ArabicWordNM == strSearch)
                 .Select(r => new Entities.SurahAyahTemp
                 {

                     Sura_ID = r.sura_ayah.sura.Sura_ID,
                     Sura_Name_Ar = r.sura_ayah.sura.Sura_Name_Ar,
                     Sura_Name_En = r.sura_ayah.sura.Sura_Name_En,

                     Ayah_ID = r.sura_ayah.ayah.Ayah_ID,
                     Ayah_Text = r.sura_ayah.ayah.Ayah_Text,
                     Ayah_Text_2 = r.sura_ayah.ayah.Ayah_Text_2,
                     Ayah_Words_Count = r.sura_ayah.ayah.Ayah_Words_Count,
                     Ayah_Letter_Count = r.sura_ayah.ayah.Ayah_Letter_Count,
                     Sura_Order_Download = r.sura_ayah.sura.Sura_Order_Download,
                     Sura_Place_Download = r.sura_ayah.sura.Sura_Place_Download,
                     JuzuNo = r.sura_ayah.ayah.JuzuNo,
                     PageNO = r.sura_ayah.ayah.PageNO,
                     PageNoDownload = r.sura_ayah.ayah.PageNoDownload,

                     _searchedStr = searchedStr,
                     _searchedType = searchedType,
                     Ayah_Words_Values = r.sura_ayah.ayah.Ayah_Words_Values

                 })
                .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID)
                .ToList();

                            #endregion

                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                            listSearch = listSearch.Join(
                                this.listSearch,
                                newSearch => new { newSearch.Sura_ID, newSearch.Ayah_ID },
                                oldSearch => new { oldSearch.Sura_ID, oldSearch.Ayah_ID },
                                (newSrch, oldSrch) => new { newSrch, oldSrch })
                                .Select(ssa => new Entities.SurahAyahTemp
                                {
                                    Sura_ID = ssa.newSrch.Sura_ID,
                                    Sura_Name_Ar = ssa.newSrch.Sura_Name_Ar,
                                    Sura_Name_En = ssa.newSrch.Sura_Name_En,

                                    Ayah_ID = ssa.newSrch.Ayah_ID,
                                    Ayah_Text = ssa.newSrch.Ayah_Text,
                                    Ayah_Text_2 = ssa.newSrch.Ayah_Text_2,
                                    Ayah_Words_Count = ssa.newSrch.Ayah_Words_Count,
                                    Ayah_Letter_Count = ssa.newSrch.Ayah_Letter_Count,

                                    Sura_Order_Download = ssa.newSrch.Sura_Order_Download,
                                    Sura_Place_Download = ssa.newSrch.Sura_Place_Download,
                                    JuzuNo = ssa.newSrch.JuzuNo,
                                    PageNO = ssa.newSrch.PageNO,
                                    PageNoDownload = ssa.newSrch.PageNoDownload,

                                    _searchedStr = searchedStr,
                                    _searchedType = searchedType,
                                    _OccID = ssa.oldSrch._OccID,
                                    _RasmWord = ssa.oldSrch._RasmWord,
                                    Ayah_Words_Values = ssa.newSrch.Ayah_Words_Values
                                })
                                .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID)
                                .ToList();

                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                        }
                        else if (cbi.Tag.ToString() == "5")
                        {
                            SearchType = 5;

                            // Substring filter on the stored rows only; no database query is made.
                            listSearch = listSearch.Where(r => r.Ayah_Text_2.Contains(strSearch)).OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();

                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Also reached after an exception in the block above, such as no refine type
                // selected while text is entered; the list is then whatever that block had
                // assigned, at least the unfiltered copy. Index 1 sorts by Sura_Order_Download,
                // anything else by Sura_ID.
                listSearch = listSearch.OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                showLoader();

                this.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var search in listSearch)
                    {
                        // Each row gets the refine text and type as its second search, kept apart
                        // from the main search values.
                        search._searchedStr2 = strSearch;
                        search._searchedType2 = SearchType;
                        // The rows kept from this.listSearch hold their runs cached: rebuild them.
                        search._mustUpdate = true;

                        var test = search.GetSearchedColor;
                        DoEvents();
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);

                // Counting and summing happen on the calling thread, which is the UI thread for
                // these handlers.
                ListCollectionView Sura_Group = new ListCollectionView(listSearch.ToList());
                lblTotalAyah.Content = listSearch.Count();
                lblTotalOccurrenceWords.Content = (from r in listSearch select r.SearchOccurrenceWords).Sum();

                // The rasm grid groups by written form first, as fillDataRasm does.
                if (IsRasmGridActive)
                {
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("_RasmWord"));
                }
                Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));
                // Same grid choice as CopyRecords and CalcLettersDuplicatesSearch.
                DataGrid grid = IsRasmGridActive ? dataGridRasm : dataGrid;
                this.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        try
                        {
                            grid.Items.Clear();
                        }
                        catch (Exception)
                        {
                        }

                        grid.ItemsSource = Sura_Group;
                        grid.UnselectAll();
                    }));

                // Recounts every row of the new view, since UnselectAll left no selection.
                CalcLettersDuplicatesSearch();
            }
            catch (Exception)
            {

            }
            hideLoader();
        }

        /// <summary>
        /// Rerunning the refinement re-sorts the rows in the new order; with empty refine text it
        /// just reorders the stored result.
        /// </summary>
        private void cmbSortSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                btnSearchSearch_Click(null, null);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// On a double click, opens the clicked ayah in a new MainPage tab at its page, sura and
        /// ayah, passing on the current search text and type. The loader is shown on every press
        /// and hidden at the end, so a single click only flashes it.
        /// </summary>
        private async void Grid_Ayah_Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            showLoader();
            if (e.ClickCount >= 2)
            {
                try
                {
                    Entities.SurahAyahTemp SurahAyahObj_ = (sender as FrameworkElement).DataContext as Entities.SurahAyahTemp;

                    MainPage mainPage = new MainPage();
                    mainPage.setSort(0);
                    mainPage.setSearchType(0);
                    mainPage._CurrentPageNo = SurahAyahObj_.PageNO;
                    mainPage._CurrentPageNoDownload = SurahAyahObj_.PageNoDownload;
                    mainPage._CurrentSuraNo = SurahAyahObj_.Sura_ID;
                    mainPage._CurrentAyahNo = SurahAyahObj_.Ayah_ID;
                    mainPage._searchedType = _searchedType;
                    mainPage._searchedStr = _searchedStr;
                    // The page data is loaded before the page is placed in its frame.
                    mainPage.fillPageData(SurahAyahObj_.PageNO, SurahAyahObj_.Sura_ID, SurahAyahObj_.Ayah_ID, true);

                    if (metroWindow != null)
                    {
                        metroWindow.Close();
                    }
                    MainWindow mw = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                    MetroAnimatedTabControl mainTabs = (MetroAnimatedTabControl)mw.FindName("mainTabs");
                    MetroTabItem mti = new MetroTabItem();

                    #region Tab Style
                    ContextMenu cm = GeneralFunctions.getCloseTabMenu(mw);
                    mti.ContextMenu = cm;
                    #endregion

                    Frame frm = new Frame
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        VerticalContentAlignment = VerticalAlignment.Stretch
                    };
                    frm.Navigate(mainPage);
                    mti.Content = frm;

                    mti.CloseButtonEnabled = true;
                    // The tab's close command receives the tab's own Header as its parameter.
                    Binding binding = new System.Windows.Data.Binding("Header")
                    {
                        RelativeSource = new RelativeSource(RelativeSourceMode.Self)
                    };

                    mti.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);
                    hideLoader();


                    // The header is the sura's Arabic name, a dash and the search text, cut by
                    // GeneralFunctions.Truncate to 30.
                    string Search_Title = SurahAyahObj_.Sura_Name_Ar + "-" + _searchedStr;

                    mti.Header = GeneralFunctions.Truncate(Search_Title, 30);

                    mti.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                    // The new tab is added at the end and selected.
                    mainTabs.Items.Insert(mainTabs.Items.Count, mti);
                    mainTabs.SelectedItem = mti;
                }
                catch (Exception)
                {

                }
            }
            try
            {
                hideLoader();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Return in the refine box runs the refinement.
        /// </summary>
        private void txtSearchSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    btnSearchSearch_Click(null, null);
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        #region-Copy Btn-

        private void btnCopyAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CopyRecords(false);
            }
            catch (Exception)
            {

            }
        }

        private void btnCopySelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CopyRecords(true);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds plain text from the active grid's rows, selected or all, and puts it on the
        /// clipboard. A sura heading is written whenever Sura_ID differs from the previous row,
        /// followed by one line per ayah with its number and text.
        /// </summary>
        private void CopyRecords(bool SelectedRows)
        {
            try
            {
                string strToCopy = "";

                List<Entities.SurahAyahTemp> list = new List<Entities.SurahAyahTemp>();
                DataGrid grid = IsRasmGridActive ? dataGridRasm : dataGrid;
                if (SelectedRows)
                {
                    list = grid.SelectedItems.OfType<Entities.SurahAyahTemp>().ToList();
                    // Copying the selection with nothing selected shows a message and leaves the
                    // clipboard unchanged.
                    if (list.Count == 0)
                    {
                        MessageBox.Show("نرجو المعدرة! يرجى إختيار آيات قبل النسخ!", "تنبية", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    list = grid.Items.OfType<Entities.SurahAyahTemp>().ToList();
                }

                // 0 means no heading written yet, so the first heading has no blank lines before
                // it and each later heading gets two newlines.
                long Sura_ID = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    Entities.SurahAyahTemp ayah = list[i];
                    #region First
                    if (Sura_ID != ayah.Sura_ID)
                    {
                        string AddStr = Environment.NewLine + Environment.NewLine;
                        if (Sura_ID == 0)
                        {
                            AddStr = "";
                        }
                        // The heading number follows the sort recorded in CurrenSortSearch: "1"
                        // shows Sura_Order_Download, anything else shows Sura_ID.
                        strToCopy = strToCopy + string.Format("{5}سورة رقم ({0})  {1}{4}",
                            new object[]
                        {
                            CurrenSortSearch.Text == "1" ? ayah.Sura_Order_Download : ayah.Sura_ID,
                            ayah.Sura_Name_Ar, list.Where(r=>r.Sura_ID == ayah.Sura_ID).Count(),
                            ayah.Sura_Place_Download, Environment.NewLine, AddStr
                        });
                        Sura_ID = ayah.Sura_ID;
                    }
                    #endregion

                    strToCopy = strToCopy + string.Format(" اية رقم ({0}): {2}{3}",
                        new object[] { ayah.Ayah_ID, ayah.Ayah_Words_Count, ayah.Ayah_Text, Environment.NewLine });
                }

                Clipboard.SetText(strToCopy);
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region FillFonts

        /// <summary>
        /// Applies the font to dataGrid, falling back to Settings when the name is empty or the
        /// size is zero. Each bound row gets SystemFontStyle and SystemFontSizeStyle, and each
        /// TextBlock named Grid_Ayah_Text gets the FontFamily and size directly. Nothing changes
        /// while the grid has no ItemsSource.
        /// </summary>
        public void FillFontsSearch(string SystemFont = "", double SystemFontSize = 0)
        {
            try
            {
                if (SystemFont == "")
                {
                    SystemFont = new Settings().SystemFont;
                }
                if (SystemFontSize == 0D)
                {
                    SystemFontSize = new Settings().SystemFontSize;
                }
                // The FontFamily resolves the font name against the application's pack base URI.
                FontFamily f = new FontFamily(new Uri("pack://application:,,,/"), SystemFont);
                // The row style string is built from the saved setting, not from the SystemFont
                // argument.
                SystemFont = "pack://application:,,," + new Settings().SystemFont;
                System.Collections.IEnumerable boundItems = dataGrid.ItemsSource;

                if (boundItems != null)
                {
                    try
                    {
                        // A bound item that is not a SurahAyahTemp makes the cast throw; the catch
                        // stops the row loop, but the TextBlocks below are still updated.
                        foreach (Entities.SurahAyahTemp item in boundItems)
                        {

                            item.SystemFontStyle = SystemFont;
                            item.SystemFontSizeStyle = SystemFontSize;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Only TextBlocks already in the visual tree are found here.
                    List<TextBlock> ayahTextBlocks = dataGrid.FindVisualChildren<TextBlock>().Where(r => r.Name == "Grid_Ayah_Text").ToList();
                    foreach (TextBlock item in ayahTextBlocks)
                    {
                        item.FontFamily = f;
                        item.FontSize = SystemFontSize;
                    }
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("AdvanceSearchPage FillFontsSearch", ex, Settings.LogTypes.ERROR);
            }
        }
        #endregion

        private void txtSearchSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                _touchKeyboardProvider.ChangeLanguageToArabic();
            }
            catch (Exception)
            {
            }
        }

        private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Scrolls dataGrid so the expanded group comes to the top. The offset is the sum of the
        /// ActualHeight of the GroupItems before the expander's own; with groups 40 and 60 high
        /// above it, the offset is 100. If its GroupItem is not found, all heights are summed.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                showLoader();
                Expander ExpanderTemp = (Expander)sender;

                System.Windows.Data.CollectionViewGroup dataContext = ExpanderTemp.DataContext as System.Windows.Data.CollectionViewGroup;


                GroupItem groupItem = ExpanderTemp.FindParent<GroupItem>();

                var groupItems = dataGrid.FindVisualChildren<GroupItem>();

                double offset = 0;
                foreach (GroupItem item in groupItems)
                {
                    // DoEvents before each height is read lets pending layout update the group
                    // heights.
                    DoEvents();
                    if (item == groupItem)
                        break;
                    offset += item.ActualHeight;
                }

                Entities.SurahAyahTemp data = (Entities.SurahAyahTemp)dataContext.Items.First();

                Decorator border = VisualTreeHelper.GetChild(dataGrid, 0) as Decorator;
                if (border != null)
                {
                    ScrollViewer scroll = border.Child as ScrollViewer;

                    scroll.ScrollToVerticalOffset(offset);
                }
            }
            catch (Exception)
            {

            }
            hideLoader();
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Choosing another refine type reruns the refinement at once; with text entered and the
        /// Tag "0" item chosen, this shows the choose-a-type message.
        /// </summary>
        private void cmbSearchSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSearchSearch_Click(null, null);
        }

        /// <summary>
        /// Opens the advanced-search help: it selects an existing InfoPage tab if one is open,
        /// otherwise creates one. A tab whose Content is not a Frame makes the cast throw, and the
        /// catch ends the method without opening anything.
        /// </summary>
        private void btnSearchAdvanceHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                MetroAnimatedTabControl mainTabs = (MetroAnimatedTabControl)mw.FindName("mainTabs");
                for (int i = 0; i < mainTabs.Items.Count; i++)
                {
                    MetroTabItem mt = (MetroTabItem)mainTabs.Items[i];
                    Frame f = (Frame)mt.Content;
                    if (f.Content is InfoPage)
                    {
                        mainTabs.SelectedIndex = i;
                        return;
                    }
                }

                MetroTabItem mti = new MetroTabItem();

                #region Tab Style
                ContextMenu cm = GeneralFunctions.getCloseTabMenu(mw);
                mti.ContextMenu = cm;
                #endregion

                InfoPage infoPage = new InfoPage();
                Frame frm = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                frm.Navigate(infoPage);
                mti.Content = frm;

                mti.CloseButtonEnabled = true;
                Binding binding = new System.Windows.Data.Binding("Header")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self)
                };

                mti.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);
                hideLoader();
                string Search_Title = "شرح البحث المتقدم";

                mti.Header = GeneralFunctions.Truncate(Search_Title, 30);

                mti.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                mainTabs.Items.Insert(mainTabs.Items.Count, mti);
                mainTabs.SelectedItem = mti;
            }
            catch (Exception)
            {

            }
        }
    }
}
