/*
 * Drives the search-results side of the main page: it reruns the search when the sort order
 * changes or Enter is pressed, opens a double-clicked result in a new page inside a new closable
 * tab, copies result rows to the clipboard grouped by sura, and totals the words, letters and
 * letter weights of the shown ayahs against a configured divisor. `IsRasmGridActive` is the shared
 * switch between `dataGrid` and `dataGridRasm`. `previewData` sets it while dispatching a search.
 * `CopyRecords`, `CalcLettersDuplicatesSearch` and `enableGridActive` read it to decide which grid
 * they work on. Most handlers swallow exceptions, so a failed step leaves the UI without any
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xaml;

using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using String = System.String;
using MahApps.Metro.Controls;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        #region Previer

        /// <summary>
        /// Changing the sort reruns the search through the button handler with null sender and
        /// args. Any exception from that search is ignored.
        /// </summary>
        private void cmbSortSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try { btnSearchSearch_Click(null, null); } catch (Exception) { }
        }

        /// <summary>
        /// Used by the double-click handler to copy this page's sort selection into the new page it
        /// opens.
        /// </summary>
        public void setSort(int SelectedIndex)
        {
            this.cmbSort.SelectedIndex = SelectedIndex;
        }
        /// <summary>
        /// Used by the double-click handler to copy this page's search-type selection into the new
        /// page it opens.
        /// </summary>
        public void setSearchType(int SelectedIndex)
        {
            this.cmbSearch.SelectedIndex = SelectedIndex;
        }

        /// <summary>
        /// The loader is shown on every click, but only a double click opens a tab. The new
        /// `MainPage` gets the clicked ayah's page, sura and ayah positions plus the current search
        /// state. It is filled, wrapped in a stretched `Frame` and placed in a new closable tab.
        /// That tab is appended to `mainTabs` and selected.
        /// </summary>
        private async void Grid_Ayah_Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            showLoader();
            if (e.ClickCount >= 2)
            {
                try
                {
                    // The clicked element's `DataContext` must be a `SurahAyahTemp`. Otherwise
                    // `objSurahAyah` is null, the next use throws, and the catch below drops the
                    // double click silently.
                    SurahAyahTemp objSurahAyah = (sender as FrameworkElement).DataContext as SurahAyahTemp;
                    MainPage mp = new MainPage();
                    mp.setSort(this.cmbSort.SelectedIndex);
                    mp.setSearchType(this.cmbSearch.SelectedIndex);
                    mp._CurrentPageNo = objSurahAyah.PageNO;
                    mp._CurrentPageNoDownload = objSurahAyah.PageNoDownload;
                    mp._CurrentSuraNo = objSurahAyah.Sura_ID;
                    mp._CurrentAyahNo = objSurahAyah.Ayah_ID;
                    mp._searchedType = this._searchedType;
                    mp._searchedStr = this._searchedStr;

                    // Sort index 1 fills the new page by the download page number
                    // (`PageNoDownload`). Any other index fills it by `PageNO`. This matches the
                    // two page fields set just above.
                    if (this.cmbSort.SelectedIndex == 1)
                    {
                        mp.fillPageData(objSurahAyah.PageNoDownload, objSurahAyah.Sura_ID, objSurahAyah.Ayah_ID, true);
                    }
                    else
                    {
                        mp.fillPageData(objSurahAyah.PageNO, objSurahAyah.Sura_ID, objSurahAyah.Ayah_ID, true);
                    }

                    if (metroWindow != null)
                    {
                        metroWindow.Close();
                    }

                    // The page must sit inside a `MainWindow` whose name scope has an element
                    // called "mainTabs". If the cast or lookup fails, the exception is caught and
                    // no tab is added.
                    MainWindow mW = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                    MahApps.Metro.Controls.MetroAnimatedTabControl mainTabs = (MahApps.Metro.Controls.MetroAnimatedTabControl)mW.FindName("mainTabs");

                    MetroTabItem newTab = new MetroTabItem();
                    newTab.ContextMenu = GeneralFunctions.getCloseTabMenu(mW);
                    Frame frmContent = new Frame()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        VerticalContentAlignment = VerticalAlignment.Stretch,
                    };
                    frmContent.Navigate(mp);
                    newTab.Content = frmContent;
                    newTab.CloseButtonEnabled = true;
                    // Binds the tab's close-command parameter to the tab's own `Header`, so the
                    // close command receives the header text of the tab being closed.
                    Binding CloseItemCommandParameterBinding = new Binding("Header");
                    CloseItemCommandParameterBinding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                    newTab.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, CloseItemCommandParameterBinding);

                    hideLoader();
                    // The header is the Arabic sura name, a dash, then the searched string, passed
                    // through `Truncate(30)` to keep tabs short.
                    string Header = objSurahAyah.Sura_Name_Ar + "-" + _searchedStr;
                    newTab.Header = Header.Truncate(30);
                    newTab.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    // Inserting at index `Items.Count` appends the tab after all existing tabs.
                    mainTabs.Items.Insert(mainTabs.Items.Count, newTab);
                    mainTabs.SelectedItem = newTab;
                }
                catch (Exception ex) { }
            }
            // Needed because the loader is shown on every click. Single clicks never reach the
            // earlier `hideLoader`, and neither does an exception thrown before it.
            try { hideLoader(); } catch { }
        }


        /// <summary>
        /// Enter in the search box runs the same search as the search button. Errors are ignored.
        /// </summary>
        private void txtSearchSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    btnSearchSearch_Click(null, null);
                }
            }
            catch (Exception ex) { }
        }

        private void btnCopyAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CopyRecords(false);
            }
            catch (Exception) { }
        }
        private void btnCopySelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CopyRecords(true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Copies rows from whichever grid is active. `SelectedRows` chooses the selected rows or
        /// every row. Items that are not `SurahAyahTemp` are dropped by `OfType`. An empty
        /// selection shows a warning and returns before the clipboard is touched.
        /// </summary>
        private void CopyRecords(bool SelectedRows)
        {
            try
            {
                string CopyToClipboard = "";
                List<SurahAyahTemp> objSurahAyah = new List<SurahAyahTemp>();
                DataGrid grid = IsRasmGridActive ? dataGridRasm : dataGrid;
                if (SelectedRows)
                {
                    objSurahAyah = grid.SelectedItems.OfType<SurahAyahTemp>().ToList();
                    if (objSurahAyah.Count == 0)
                    {
                        MessageBox.Show("نرجو المعدرة! يرجى إختيار آيات قبل النسخ!", "تنبية", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    objSurahAyah = grid.Items.OfType<SurahAyahTemp>().ToList();
                }

                // 0 means no sura header has been written yet, so the first header gets no leading
                // blank lines. A header is written whenever `Sura_ID` differs from the previous
                // row's. For example, rows from suras 2, 2, 3 give: header 2, two ayah lines, a
                // blank line, header 3, one ayah line. If rows of one sura are not adjacent, that
                // sura's header is written again.
                long CurrentSurah = 0;

                for (int i = 0; i < objSurahAyah.Count; i++)
                {
                    SurahAyahTemp ayah = objSurahAyah[i];
                    if (CurrentSurah != ayah.Sura_ID)
                    {
                        string newLineStr = Environment.NewLine + Environment.NewLine;
                        if (CurrentSurah == 0) { newLineStr = ""; }
                        // Placeholder {0} is `Sura_Order_Download` when `CurrenSortSearch` shows
                        // "1", and `Sura_ID` otherwise. {5} holds the separating blank lines,
                        // which are empty for the first header.
                        CopyToClipboard += String.Format("{5}سورة رقم ({0})  {1}{4}",
                                                (CurrenSortSearch.Text == "1") ? ayah.Sura_Order_Download : ayah.Sura_ID,
                                                ayah.Sura_Name_Ar,
                                                objSurahAyah.Count(r => r.Sura_ID == ayah.Sura_ID),
                                                ayah.Sura_Place_Download,
                                                Environment.NewLine,
                                                newLineStr
                                                );
                        CurrentSurah = ayah.Sura_ID;
                    }
                    // Each ayah becomes one line: its number in parentheses, then its text, ending
                    // in a newline.
                    CopyToClipboard += String.Format(" اية رقم ({0}): {2}{3}",
                                ayah.Ayah_ID,
                                ayah.Ayah_Words_Count,
                                ayah.Ayah_Text,
                                Environment.NewLine
                                );

                }

                Clipboard.SetText(CopyToClipboard);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Resets the four total labels, then loads the weight scheme from the user database.
        /// Setting 12 selects a `LetterWeights_Names` row, falling back to row 1. It gathers the
        /// `Ayah_Words` of the active grid's selected rows, or of all its rows when none are
        /// selected. It then counts letter occurrences, sums their weights, and shows each total,
        /// highlighted when the divisor divides it.
        /// </summary>
        public void CalcLettersDuplicatesSearch()
        {
            try
            {
                lblWordsCountSearch.Content = 0;
                lblLettersCountSearch.Content = 0;
                lblLettersWeightCountSearch.Content = 0;
                lblLettersWeightCountSearch19.Content = 0;
                // These defaults stay in force if anything in the settings block below throws: a
                // divisor of 19 and weight type 1.
                int Division_Way_Value = 19;
                int Select_Setting_ID = 1;
                int Calc_Weights_Type = 1;

                LetterWeights_Names objLetterWeights_Names = new LetterWeights_Names();
                List<LetterWeights_Values> objLetterWeights_Values = new List<LetterWeights_Values>();

                // A failure anywhere here is swallowed. The defaults remain, and
                // `objLetterWeights_Values` stays the empty list it was created as.
                try
                {
                    dbUser = new sqliteDBModel("DataDirectoryUser");
                    Select_Setting_ID = int.Parse(Settings.getSettingByID(12).Value);
                    // `DefaultIfEmpty().FirstOrDefault()` yields null when no row has the chosen
                    // ID, which triggers the fallback to row 1 below.
                    objLetterWeights_Names = dbUser.LetterWeights_NamesSet.Where(r => r.ID == Select_Setting_ID).DefaultIfEmpty().FirstOrDefault(); ;

                    if (objLetterWeights_Names == null)
                    {
                        objLetterWeights_Names = dbUser.LetterWeights_NamesSet.Where(r => r.ID == 1).DefaultIfEmpty().FirstOrDefault();
                        Calc_Weights_Type = 1;
                    }
                    objLetterWeights_Values = dbUser.LetterWeights_ValuesSet.Where(r => r.Name_ID == objLetterWeights_Names.ID).ToList();

                    // A non-positive divisor is replaced by 19, so the division and modulo below
                    // never divide by zero.
                    if (objLetterWeights_Names.Division_Way_Value <= 0)
                    {
                        Division_Way_Value = 19;
                    }
                    else
                    {
                        Division_Way_Value = objLetterWeights_Names.Division_Way_Value;
                    }
                    // Any type of 1 or less becomes 1. Every other value takes the second counting
                    // branch further down.
                    if (objLetterWeights_Names.Calc_Weights_Type <= 1)
                    {
                        Calc_Weights_Type = 1;
                    }
                    else
                    {
                        Calc_Weights_Type = objLetterWeights_Names.Calc_Weights_Type;
                    }

                    lblLettersWeightCountSearch19Caption.Content = "مجموع الأوزان/" + Division_Way_Value;
                }
                catch (Exception ex) { }

                // The totals fields are zeroed before being recomputed for the current rows.
                SelectionRowsWordsCountSearch = 0;
                SelectionRowsletterCountSearch = 0;
                SelectionRowsletterValuesSearch = 0;

                List<Ayah_Words> allWordsList = new List<Ayah_Words>();
                // The four branches are checked in order: selected rows in `dataGrid`, then
                // selected rows in `dataGridRasm`, then all rows of whichever grid is active. Each
                // row issues its own `Ayah_Words` query on `db`. A row that fails its cast or
                // query is skipped.
                if (dataGrid.SelectedItems.Count > 0 && IsRasmGridActive == false)
                {
                    for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                    {
                        try
                        {
                            var SurahAyahObj_ = (SurahAyahTemp)dataGrid.SelectedItems[i];
                            allWordsList.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception) { }
                    }
                }
                else if (dataGridRasm.SelectedItems.Count > 0 && IsRasmGridActive == true)
                {
                    for (int i = 0; i < dataGridRasm.SelectedItems.Count; i++)
                    {
                        try
                        {
                            var SurahAyahObj_ = (SurahAyahTemp)dataGridRasm.SelectedItems[i];
                            allWordsList.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception) { }
                    }
                }
                else if (IsRasmGridActive == false)
                {   // From dataGrid
                    for (int i = 0; i < dataGrid.Items.Count; i++)
                    {
                        try
                        {
                            var SurahAyahObj_ = (SurahAyahTemp)dataGrid.Items[i];
                            allWordsList.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception) { }
                    }
                }
                else if (IsRasmGridActive == true)
                {   // From dataGridRasm
                    for (int i = 0; i < dataGridRasm.Items.Count; i++)
                    {
                        try
                        {
                            var SurahAyahObj_ = (SurahAyahTemp)dataGridRasm.Items[i];
                            allWordsList.AddRange(db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).ToList());
                        }
                        catch (Exception) { }
                    }
                }

                // Type 1 counts letters from each word's `AdnanLetters`. It takes the letter total
                // from the summed `Word_Letters_Count`. The word count is the number of
                // `Ayah_Words` rows gathered.
                if (Calc_Weights_Type == 1)
                {
                    //Sum words letter Value
                    List<LettersWeight> lstLettersWeight = LettersWeight.getLettersWeight(objLetterWeights_Values);
                    for (int j = 0; j < allWordsList.Count; j++)
                    {
                        for (int k = 0; k < allWordsList[j].AdnanLetters.Length; k++)
                        {
                            try
                            {
                                // `First()` throws when a letter has no entry in the weight list.
                                // The catch then skips that letter, so it adds no weight.
                                LettersWeight objWeight = lstLettersWeight.Where(R => R.Letter == (allWordsList[j].AdnanLetters[k]).ToString()).First();
                                if (objWeight != null) { objWeight.Duplicates += 1; }
                            }
                            catch (Exception) { }
                        }
                    }

                    SelectionRowsWordsCountSearch = allWordsList.Count;
                    SelectionRowsletterCountSearch = allWordsList.Sum(r => r.Word_Letters_Count);
                    // The weight total is the sum of every entry's `TotalWeight`, taken after
                    // `Duplicates` were incremented in the loop above.
                    SelectionRowsletterValuesSearch = lstLettersWeight.Sum(r => r.TotalWeight);

                    lblLettersCountSearch.Content = SelectionRowsletterCountSearch;
                    lblLettersWeightCountSearch.Content = SelectionRowsletterValuesSearch;
                    // Divided and highlighted by the configured divisor the caption shows. With 19, a
                    // total weight of 400 shows "(19 × 21) + 1"; the " + r" part is left out when the
                    // remainder is 0.
                    lblLettersWeightCountSearch19.Content = "(" + Division_Way_Value + " × " + SelectionRowsletterValuesSearch / Division_Way_Value + ")" + (SelectionRowsletterValuesSearch % Division_Way_Value > 0 ? " + " + (SelectionRowsletterValuesSearch % Division_Way_Value) : "");
                    lblWordsCountSearch.Content = SelectionRowsWordsCountSearch;

                    // Both selection-change flags are cleared here, after the totals are shown.
                    isChangeSelectionTextSearch = false;
                    isChangeSelectionGrid = false;


                    // Each total that the divisor divides exactly is painted OrangeRed, and the
                    // others Black. A zero total also counts as divisible, so an empty result
                    // shows orange zeros.
                    if (SelectionRowsletterCountSearch % Division_Way_Value == 0) { lblLettersCountSearch.Foreground = Brushes.OrangeRed; } else { lblLettersCountSearch.Foreground = Brushes.Black; }
                    if (SelectionRowsWordsCountSearch % Division_Way_Value == 0) { lblWordsCountSearch.Foreground = Brushes.OrangeRed; } else { lblWordsCountSearch.Foreground = Brushes.Black; }
                    if (SelectionRowsletterValuesSearch % Division_Way_Value == 0) { lblLettersWeightCountSearch19.Foreground = Brushes.OrangeRed; } else { lblLettersWeightCountSearch19.Foreground = Brushes.Black; }

                }
                else
                {
                    //Sum Lettres from all selected Words;

                    List<LettersWeight> lstLettersWeight = LettersWeight.getLettersWeight(objLetterWeights_Values);

                    // The other weight types work from the words' `Word_Text` joined with spaces.
                    // The text goes through the `Replace` call and `getArabicCharsOnly`. The
                    // spaces are then removed so that every remaining character is counted against
                    // the weight list.
                    string selectedWordsStr = String.Join(" ", allWordsList.Select(r => r.Word_Text).ToArray()).Replace("آ", "آ").getArabicCharsOnly();
                    string selectedText = selectedWordsStr;

                    selectedText = selectedText.Replace(" ", "");
                    for (int j = 0; j < selectedText.Length; j++)
                    {
                        try
                        {
                            LettersWeight objWeight = lstLettersWeight.Where(R => R.Letter == (selectedText[j]).ToString()).First();
                            if (objWeight != null) { objWeight.Duplicates += 1; }
                        }
                        catch (Exception) { }
                    }

                    // Newlines become spaces and double spaces become single before splitting on
                    // spaces. For example, "ab cd" gives 2. An empty string still splits into one
                    // element, so it gives 1.
                    int CurrentWordsCount = selectedWordsStr.Replace(Environment.NewLine.ToString(), " ").Replace("  ", " ").Split(' ').Length;
                    int CurrentLettersCount = selectedText.Length;
                    int CurrentLettersWeight = lstLettersWeight.Sum(r => r.TotalWeight);


                    lblLettersCountSearch.Content = CurrentLettersCount;
                    lblLettersWeightCountSearch.Content = CurrentLettersWeight;
                    // Uses the same divisor breakdown format as the type 1 branch, applied to this
                    // branch's weight total.
                    lblLettersWeightCountSearch19.Content = "(" + Division_Way_Value + " × " + CurrentLettersWeight / Division_Way_Value + ")" + (CurrentLettersWeight % Division_Way_Value > 0 ? " + " + (CurrentLettersWeight % Division_Way_Value) : "");
                    lblWordsCountSearch.Content = CurrentWordsCount;


                    // Same highlighting rule as the type 1 branch: OrangeRed when the divisor
                    // divides the total, Black otherwise.
                    if (CurrentLettersCount % Division_Way_Value == 0) { lblLettersCountSearch.Foreground = Brushes.OrangeRed; } else { lblLettersCountSearch.Foreground = Brushes.Black; }
                    if (CurrentWordsCount % Division_Way_Value == 0) { lblWordsCountSearch.Foreground = Brushes.OrangeRed; } else { lblWordsCountSearch.Foreground = Brushes.Black; }
                    if (CurrentLettersWeight % Division_Way_Value == 0) { lblLettersWeightCountSearch19.Foreground = Brushes.OrangeRed; } else { lblLettersWeightCountSearch19.Foreground = Brushes.Black; }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the inner try blocks are logged. Labels already reset to 0 stay
                // at 0.
                Settings.setLog("MainPage CalcLettersDuplicatesSearch", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Clears `IsRasmGridActive`, then calls the fill method for the current `_searchedType`
        /// and appends a matching Arabic caption. Only `RasmSearch` sets the flag back to true and
        /// passes `OccID` (default -1). A type matching no branch leaves the count at 0 and the
        /// caption suffix empty.
        /// </summary>
        public int previewData(int OccID = -1)
        {
            showLoader();

            IsRasmGridActive = false;

            int resultCount = 0;
            string CurrentSearchText = "";

            if (this._searchedType == (int)GeneralFunctions.PageSearchType.Simple)
            {
                resultCount = fillData();
                CurrentSearchText = " (بحث جزئي)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.Roots)
            {
                resultCount = fillDataRoot();
                CurrentSearchText = " (بحث الجذور)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.SearchTextbox)
            {
                resultCount = fillDataTextbox();

                CurrentSearchText = " (بحث)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.SearchRootTextbox)
            {
                resultCount = fillDataRootTextbox();
                CurrentSearchText = " (بحث عن الجذور)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.WordExactly)
            {
                resultCount = fillDataWordExactly();
                CurrentSearchText = " (بحث كلمة مطابق)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.WordNonMshkl)
            {
                resultCount = fillDataWordNonMshkl();
                CurrentSearchText = " (بحث كلمة بدون تشكيل)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.WordNonMshklAlif)
            {
                resultCount = fillDataWordNonMshklAlif();
                CurrentSearchText = " (بحث كلمة بدون تشكيل الألف)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.Advance)
            {
                resultCount = fillDataAdvance();
                CurrentSearchText = " (بحث متقدم)";
            }
            else if (this._searchedType == (int)GeneralFunctions.PageSearchType.RasmSearch)
            {
                IsRasmGridActive = true;
                resultCount = fillDataRasm(OccID);
                CurrentSearchText = " (بحث الرسم القرآني)";
            }

            // The grid and footer are made visible only when results exist. Nothing here hides
            // them when the count is 0.
            lblSearchedText.Content = this.searchedStr + CurrentSearchText;
            if (resultCount > 0)
            {
                GridSearch.Visibility = Visibility.Visible;
                stackPnlFooter.Visibility = Visibility.Visible;
            }

            hideLoader();

            return resultCount;
        }

        /// <summary>
        /// `hideAll` hides both grids. Otherwise exactly one grid is visible, chosen by
        /// `IsRasmGridActive`. `Hidden` keeps each grid's layout space, unlike `Collapsed`.
        /// </summary>
        private void enableGridActive(bool hideAll)
        {
            try
            {

                if (hideAll)
                {
                    dataGridRasm.Visibility = Visibility.Hidden;
                    dataGrid.Visibility = Visibility.Hidden;
                }
                else if (IsRasmGridActive == false)
                {
                    dataGridRasm.Visibility = Visibility.Hidden;
                    dataGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    dataGridRasm.Visibility = Visibility.Visible;
                    dataGrid.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception) { }
        }

        #endregion Previer

    }
}
