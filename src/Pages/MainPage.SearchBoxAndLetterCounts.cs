/*
 * Drives the page's search-box suggestions and the word, letter and weight counters for text
 * selected in the Quran page. Typing in txtSearch filters a cached list of unique words into a
 * popup of clickable TextBlocks; the list used depends on the search-type combo box tag. Arrow
 * keys move a highlight style through the suggestions, and Return or a click writes the choice
 * back into the box and starts the search through txtSearch_KeyDown. Selecting text in
 * txtQuranPage sets isChangeSelectionText, and the next mouse-up runs CalcLettersDuplicates. That
 * method reads the chosen letter-weight set from the user database, counts words, letters and
 * weights, and colours each total that divides evenly by the set's divisor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MahApps.Metro.Controls;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuranApp.Pages;
using System.Windows.Media;
using log4net.Core;
using System.Reflection.Emit;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Data;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Starts a search on Return when the suggestion popup is closed. While the popup is open,
        /// Return is left to txtSearch_KeyUp, which uses it to pick the highlighted suggestion. A
        /// null e is treated like Return, which lets blockSearch_PreviewMouseLeftButtonUp call this
        /// method directly after filling the box.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e == null || e.Key == Key.Return)
                {
                    if (!txtSearchPopup.IsOpen)
                    {
                        // Non-empty text with the combo box still on the tag "0" entry shows a
                        // warning message box and stops, so no search runs without a search type.
                        if (txtSearch.Text.Trim().Length > 0 && ((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "0")
                        {
                            MessageBox.Show("نرجو المعدرة!يرجى إختيار نوع البحث!", "تنبية", MessageBoxButton.OK);
                            return;
                        }

                        // Hands off to the combo box's selection-changed handler with null
                        // arguments, so the same code runs whether the search type changes or
                        // Return is pressed.
                        cmbSearch_SelectionChanged(null, null);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Handles two jobs. Up, Down and Return move or pick the highlighted suggestion in the
        /// open popup. Any other key rebuilds the suggestion list from the current text. Every
        /// exception is swallowed, so a failure leaves the popup as it was.
        /// </summary>
        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // An anonymous type is used for the query so that later reassignments with the
                // same shape are allowed; only its query string is ever read.
                var Blockquery = new
                {
                    query = ""
                };
                bool anythingFound = false;
                int SelecType = 0;
                // Maps the combo tag to a word list for GetUniqueWords: tags 3, 4 and 5 give 1,
                // tag 1 gives 2 (roots), and tags 2 and 6 give 3. Any other tag leaves 0, which
                // closes the popup further down.
                string comboType = ((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString();
                if (comboType == "3" || comboType == "4" || comboType == "5")
                {
                    SelecType = 1;
                }
                else if (comboType == "1")
                {
                    SelecType = 2;
                }
                else if (comboType == "2" || comboType == "6")
                {
                    SelecType = 3;
                }
                if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Return)
                {
                    if (txtSearchPopup.IsOpen == true)
                    {
                        // Suggestions are the TextBlocks under resultStack, in display order; the
                        // selected one is marked only by carrying the TxtSearchSelected style.
                        List<TextBlock> blocks = resultStack.FindVisualChildren<TextBlock>().ToList();
                        // A first block tagged "0" stops navigation entirely; blocks created by
                        // addItem carry no tag, so this only applies to blocks placed some other
                        // way.
                        if (blocks.Count > 0 && blocks[0].Tag != null && blocks[0].Tag.ToString() == "0")
                        {
                            return;
                        }

                        int CurrIndex = -1;
                        // The style is compared by reference to the resource instance. Clearing it
                        // on the current block before moving keeps at most one block highlighted.
                        for (int i = 0; i < blocks.Count; i++)
                        {
                            if (blocks[i].Style == (Style)FindResource("TxtSearchSelected"))
                            {
                                CurrIndex = i;
                                blocks[i].Style = null;
                                break;
                            }
                        }

                        // With nothing highlighted, any of the three keys highlights the first
                        // suggestion; Return also picks it at once.
                        if (CurrIndex == -1)
                        {
                            blocks[0].Style = (Style)FindResource("TxtSearchSelected");
                            blocks[0].BringIntoView();
                            if (e.Key == Key.Return)
                            {
                                blockSearch_PreviewMouseLeftButtonUp(blocks[0], null);
                            }
                            return;
                        }
                        else
                        {
                            if (e.Key == Key.Return)
                            {
                                blockSearch_PreviewMouseLeftButtonUp(blocks[Math.Max(CurrIndex, 0)], null);
                                return;
                            }
                            if (e.Key == Key.Down)
                            {
                                // Down clamps at the last block, so pressing it on the last
                                // suggestion re-highlights that same block instead of wrapping.
                                // With five blocks and index 4, Min(5, 4) stays 4.
                                var targetBlock = blocks[Math.Min(CurrIndex + 1, blocks.Count - 1)];
                                targetBlock.Style = (Style)FindResource("TxtSearchSelected");
                                targetBlock.BringIntoView();
                                return;
                            }
                            if (e.Key == Key.Up)
                            {
                                // Up clamps at index 0 the same way, so the first suggestion stays
                                // selected.
                                var targetBlock = blocks[Math.Max(CurrIndex - 1, 0)];
                                targetBlock.Style = (Style)FindResource("TxtSearchSelected");
                                targetBlock.BringIntoView();
                                return;
                            }
                        }
                    }
                    return;
                }
                else
                {
                    // Root searches (type 2) match against the whole trimmed text. The other types
                    // match only the last space-separated word, so "abc def" queries "def".
                    string[] szArr = (sender as TextBox).Text.Split(' ');
                    Blockquery = new { query = "" };
                    if (SelecType == 2)
                    {
                        Blockquery = new { query = (sender as TextBox).Text.Trim() };
                    }
                    else
                    {
                        try
                        {
                            if (szArr.Length > 0)
                            {
                                Blockquery = new { query = szArr[szArr.Length - 1] };
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    if (SelecType == 2)
                    {
                        // Root queries need at least 2 characters. Shorter input empties and hides
                        // the popup so stale suggestions do not linger.
                        if (Blockquery.query.Length <= 1)
                        {
                            resultStack.Children.Clear();
                            txtSearchBorder.Visibility = Visibility.Collapsed;
                            txtSearchPopup.Visibility = Visibility.Collapsed;
                            txtSearchPopup.IsOpen = false;
                            return;
                        }
                    }
                    else
                    {
                        // Word queries need at least 3 characters, and an unmapped search type (0)
                        // always closes the popup. For example, "abc de" gives the last word "de",
                        // which has length 2 and closes the popup.
                        if (SelecType == 0 || Blockquery.query.Length <= 2)
                        {
                            resultStack.Children.Clear();
                            txtSearchBorder.Visibility = Visibility.Collapsed;
                            txtSearchPopup.Visibility = Visibility.Collapsed;
                            txtSearchPopup.IsOpen = false;
                            return;
                        }
                    }
                    txtSearchBorder.Visibility = Visibility.Visible;
                    txtSearchPopup.Visibility = Visibility.Visible;
                    txtSearchPopup.IsOpen = true;
                    // The word list is loaded from the database only on the first call for each
                    // type (see GetUniqueWords). Later keystrokes just re-filter the cached list.
                    var uniqueWords = GetUniqueWords(SelecType);
                    resultStack.Children.Clear();
                    // Each prefix match becomes one clickable suggestion. If none match, the popup
                    // is closed again, although the border and visibility stay set to Visible.
                    foreach (string itm in uniqueWords.Where(r => IsSearchMatch(r, Blockquery.query)))
                    {
                        addItem(itm);
                        anythingFound = true;
                    }
                    if (anythingFound == false)
                    {
                        txtSearchPopup.IsOpen = false;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lazily loads and caches one list per type in its own field, skipping empty strings. If
        /// the query throws, the field stays null and null is returned, and the next call tries the
        /// database again. An unknown type returns a fresh empty list that is not cached.
        /// </summary>
        public List<string> GetUniqueWords(int typeUniqueWords)
        {
            // typeUniqueWords  1 = ArabicWordNMAlif , 2 = Root , 3 = ArabicWord
            if (typeUniqueWords == 1)
            {
                if (GetUniqueWordsArabicWordNMAlif == null)
                {
                    try
                    {
                        GetUniqueWordsArabicWordNMAlif = db.Uniqe_WordsSet.Where(r => r.ArabicWordNMAlif != "").Select(r => r.ArabicWordNMAlif).ToList();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return GetUniqueWordsArabicWordNMAlif;
            }
            else if (typeUniqueWords == 2)
            {
                if (GetUniqueWordsRoot == null)
                {
                    try
                    {
                        GetUniqueWordsRoot = db.Uniqe_WordsSet.Where(r => r.Root != "").Select(r => r.Root).ToList();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return GetUniqueWordsRoot;
            }
            else if (typeUniqueWords == 3)
            {
                if (GetUniqueWordsArabicWord == null)
                {
                    try
                    {
                        GetUniqueWordsArabicWord = db.Uniqe_WordsSet.Where(r => r.ArabicWord != "").Select(r => r.ArabicWord).ToList();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return GetUniqueWordsArabicWord;
            }
            return new List<string>();
        }

        /// <summary>
        /// A suggestion matches when it starts with the typed text, compared character by character.
        /// </summary>
        private bool IsSearchMatch(string candidate, string query)
        {
            // Ordinal comparison checks exact character codes with no culture rules, so a
            // candidate only matches when its first characters are the very same code points as
            // the query.
            return candidate.StartsWith(query, StringComparison.Ordinal);
        }
        /// <summary>
        /// Replaces the last word of the search text with the chosen suggestion and keeps the
        /// earlier words. For example, "a b c" with "xyz" chosen becomes "a b xyz". It then closes
        /// the popup, moves the caret to the end, and runs the search through txtSearch_KeyDown
        /// with a null event.
        /// </summary>
        private void blockSearch_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string[] szArr = txtSearch.Text.Split(' ');
                string txtval = "";
                // Stops before the last element so that the partial word being typed is dropped;
                // every kept word gets a trailing space, ready for the suggestion to be appended.
                for (int i = 0; i < szArr.Length - 1; i++)
                {
                    txtval += szArr[i] + " ";
                }
                txtSearch.Text = txtval + (sender as TextBlock).Text;
                txtSearchBorder.Visibility = Visibility.Collapsed;
                txtSearchPopup.Visibility = Visibility.Collapsed;
                txtSearchPopup.IsOpen = false;
                txtSearch.CaretIndex = txtSearch.Text.Length;
                // The popup is closed before this call, so txtSearch_KeyDown takes its search
                // branch instead of deferring to the popup.
                txtSearch_KeyDown(sender, null);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds one suggestion row. Clicking it goes to the same handler that Return uses, and
        /// hovering tints its background only while the pointer is over it.
        /// </summary>
        private void addItem(string text)
        {
            TextBlock block = new TextBlock();
            block.Text = text;
            block.Margin = new Thickness(2, 3, 2, 3);
            block.Cursor = Cursors.Hand;
            block.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(blockSearch_PreviewMouseLeftButtonUp);
            block.MouseEnter += (sender, e) =>
            {
                (sender as TextBlock).Background = Brushes.AliceBlue;
            };
            block.MouseLeave += (sender, e) =>
            {
                (sender as TextBlock).Background = Brushes.Transparent;
            };
            resultStack.Children.Add(block);
        }

        /// <summary>
        /// Plain pass-through properties over _searchedStr and _searchedType with no checks or side
        /// effects.
        /// </summary>
        public string searchedStr
        {
            get { return _searchedStr; }
            set { _searchedStr = value; }
        }

        public int searchedType
        {
            get { return _searchedType; }
            set { _searchedType = value; }
        }
        /// <summary>
        /// Opens the weights page (Page1) inside a Frame on a new closable tab, which is appended
        /// at the end of the main window's mainTabs control and selected at once.
        /// </summary>
        private void btnSearchLetterWeightPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = (MainWindow)this.FindParent<MetroWindow>();
                var tabControl = (MetroAnimatedTabControl)window.FindName("mainTabs");
                var metroTabItem = new MetroTabItem() { ContextMenu = window.getCloseTabMenu() };

                Frame MainFrameChild = new Frame() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch, VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch };
                Page1 weightsPage = new Page1();
                MainFrameChild.Navigate(weightsPage);
                metroTabItem.Content = MainFrameChild;
                metroTabItem.CloseButtonEnabled = true;
                // The close command parameter is bound to the tab's own Header, so the close
                // command receives the header text of the tab being closed.
                var closeTabCommandBinding = new Binding("Header");
                closeTabCommandBinding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                metroTabItem.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, closeTabCommandBinding);
                metroTabItem.Header = "الأوزان";
                metroTabItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                tabControl.Items.Insert(tabControl.Items.Count, metroTabItem);
                tabControl.SelectedItem = metroTabItem;
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Fills the translation submenu from the API, one item per translation. Each item's Tag
        /// holds that translation's ID and its click goes to mnuePageSearhTranslationItem_Click.
        /// Being async void, it returns at the await, and any exception is swallowed.
        /// </summary>
        private async void fillTranslations()
        {
            try
            {
                var TranslationsList = await ApiService.GetTranslationsNames();
                // The menu is cleared only when the API returned at least one entry, so an empty
                // result keeps whatever items were already there.
                if (TranslationsList.Count > 0)
                {
                    try
                    {
                        mnuePageSearhTranslation.Items.Clear();
                    }
                    catch { }
                }

                for (int i = 0; i < TranslationsList.Count(); i++)
                {
                    MenuItem mnuPage = new MenuItem();
                    mnuPage.Header = TranslationsList[i].Name + " - " + TranslationsList[i].Language;
                    mnuPage.Tag = TranslationsList[i].ID;

                    mnuPage.Click += new RoutedEventHandler(mnuePageSearhTranslationItem_Click);
                    mnuePageSearhTranslation.Items.Add(mnuPage);
                }

                // The filled flag is set only after a non-empty load, which leaves room for
                // another attempt when nothing came back.
                if (TranslationsList.Count > 0)
                {
                    IsTranslationListMenuFilled = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Recomputes the counter labels for the current selection in txtQuranPage. First it resets
        /// every label, then it loads the active letter-weight set, then it counts either from the
        /// database word range (type 1) or from the raw selected text (any other type). Finally it
        /// clears isChangeSelectionText. An exception before that point leaves the flag set, so the
        /// next mouse-up tries again.
        /// </summary>
        public void CalcLettersDuplicates()
        {
            try
            {
                lblWordsCount.Content = 0;
                lblLettersCount.Content = 0;
                lblLettersWeightCount.Content = 0;
                lblLettersWeightCount19.Content = 0;
                lblLettersWeightSelectedType.Content = "";

                // These defaults apply when the user-database block below fails: weight set 1,
                // database counting, and a divisor of 19.
                int Select_Setting_ID = 1;
                int Calc_Weights_Type = 1;
                int Division_Way_Value = 19;

                LetterWeights_Names objLetterWeights_Names = new LetterWeights_Names();
                List<LetterWeights_Values> LetterWeightsList = new List<LetterWeights_Values>();

                try
                {

                    dbUser = new sqliteDBModel("DataDirectoryUser");
                    // Setting 12 holds the ID of the chosen weight set. A missing ID falls back to
                    // the set with ID 1.
                    Select_Setting_ID = int.Parse(Settings.getSettingByID(12).Value);
                    objLetterWeights_Names = dbUser.LetterWeights_NamesSet.Where(r => r.ID == Select_Setting_ID).DefaultIfEmpty().FirstOrDefault();
                    if (objLetterWeights_Names == null)
                    {
                        objLetterWeights_Names = dbUser.LetterWeights_NamesSet.Where(r => r.ID == 1).DefaultIfEmpty().FirstOrDefault();
                        Calc_Weights_Type = 1;
                    }

                    lblLettersWeightSelectedType.Content = objLetterWeights_Names.Name;
                    LetterWeightsList = dbUser.LetterWeights_ValuesSet.Where(r => r.Name_ID == objLetterWeights_Names.ID).ToList();
                    // A divisor of zero or less falls back to 19, which also keeps the / and %
                    // below from dividing by zero.
                    if (objLetterWeights_Names.Division_Way_Value <= 0)
                    {
                        Division_Way_Value = 19;
                    }
                    else
                    {
                        Division_Way_Value = objLetterWeights_Names.Division_Way_Value;
                    }

                    // A stored type of 0 means counting from the selected text (type 2); any other
                    // stored value is used as it stands.
                    if (objLetterWeights_Names.Calc_Weights_Type == 0)
                    {
                        Calc_Weights_Type = 2;
                    }
                    else
                    {
                        Calc_Weights_Type = objLetterWeights_Names.Calc_Weights_Type;
                    }

                    lblLettersWeightCount19Caption.Content = "مجموع الأوزان/" + Division_Way_Value;
                }
                catch (Exception ex)
                {
                }

                string selectedText = txtQuranPage.Selection.Text.Trim();
                if (selectedText.Length == 0)
                {

                    lblLettersCount.Content = 0;
                    lblLettersWeightCount.Content = 0;
                    // With nothing selected, this shows the divisor times zero, for example "(19 ×
                    // 0)", with no remainder part.
                    lblLettersWeightCount19.Content = "(" + Division_Way_Value + " × " + (0 / Division_Way_Value) + ")" + (0 % Division_Way_Value > 0 ? " + " + (0 % Division_Way_Value) : "");
                    lblWordsCount.Content = 0;
                    // The colours in the empty-selection case come from the SelectionRows* fields,
                    // not from the zeros just shown; a multiple of the divisor turns OrangeRed.
                    if (SelectionRowsletterCount % Division_Way_Value == 0)
                    {
                        lblLettersCount.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblLettersCount.Foreground = Brushes.Black;
                    }
                    if (SelectionRowsWordsCount % Division_Way_Value == 0)
                    {
                        lblWordsCount.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblWordsCount.Foreground = Brushes.Black;
                    }
                    if (SelectionRowsletterValues % Division_Way_Value == 0)
                    {
                        lblLettersWeightCount19.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        lblLettersWeightCount19.Foreground = Brushes.Black;
                    }
                }
                else
                {
                    if (Calc_Weights_Type == 1)
                    {
                        int Sura_ID_From = 0;
                        int Ayah_ID_From = 0;
                        int Word_ID_From = 0;
                        int Sura_ID_To = 0;
                        int Ayah_ID_To = 0;
                        int Word_ID_To = 0;
                        // Resolves the selection into the first and last (sura, ayah, word)
                        // positions, which the query below uses.
                        getSelectPageAyahWordFromTo(out Sura_ID_From, out Ayah_ID_From, out Word_ID_From, out Sura_ID_To, out Ayah_ID_To, out Word_ID_To);
                        // Compares positions in order of sura, then ayah, then word, and includes
                        // both ends. For example, from (2,5,3) to (2,7,1) takes words 3 onward of
                        // 2:5, all of 2:6, and word 1 of 2:7.
                        List<Ayah_Words> listcount = db.Ayah_Words.Where(r => ((r.Sura_ID > Sura_ID_From || (r.Sura_ID == Sura_ID_From && r.Ayah_ID > Ayah_ID_From) || (r.Sura_ID == Sura_ID_From && r.Ayah_ID == Ayah_ID_From && r.Word_ID >= Word_ID_From)) &&
                        (r.Sura_ID < Sura_ID_To || (r.Sura_ID == Sura_ID_To && r.Ayah_ID < Ayah_ID_To) || (r.Sura_ID == Sura_ID_To && r.Ayah_ID == Ayah_ID_To && r.Word_ID <= Word_ID_To))
                        )).ToList();


                        // Builds fresh weight entries from the set's values, so the duplicate
                        // counts start from scratch on each call.
                        List<LettersWeight> listLettersWeight = LettersWeight.getLettersWeight(LetterWeightsList);


                        for (int i = 0; i < listcount.Count; i++)
                        {
                            for (int i2 = 0; i2 < listcount[i].AdnanLetters.Length; i2++)
                            {
                                try
                                {
                                    // Each character of a word's AdnanLetters adds one to the
                                    // matching entry. A character with no entry makes First throw,
                                    // and the empty catch skips that character while counting goes
                                    // on.
                                    LettersWeight LettersWeightItm = listLettersWeight.Where(R => R.Letter == listcount[i].AdnanLetters[i2].ToString()).First();
                                    if (LettersWeightItm != null)
                                    {
                                        LettersWeightItm.Duplicates++;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }

                        int Words_count = listcount.Count();
                        // In this mode the letter count is the stored Word_Letters_Count summed
                        // over the words, not the number of characters tallied above.
                        int letters_count = listcount.Sum(r => r.Word_Letters_Count);
                        // The total is summed only after every duplicate has been counted, since
                        // each entry's TotalWeight is read here.
                        int Letters_Weight = listLettersWeight.Sum(r => r.TotalWeight);
                        lblLettersCount.Content = letters_count;
                        lblLettersWeightCount.Content = (Letters_Weight);
                        // Written as divisor × quotient plus any remainder. For example, a weight
                        // of 40 with divisor 19 gives "(19 × 2) + 2", and 38 gives "(19 × 2)".
                        lblLettersWeightCount19.Content = "(" + Division_Way_Value + " × " + ((Letters_Weight) / Division_Way_Value) + ")" + ((Letters_Weight) % Division_Way_Value > 0 ? " + " + ((Letters_Weight) % Division_Way_Value) : "");
                        lblWordsCount.Content = Words_count;
                        // Any total that is an exact multiple of the divisor is shown in
                        // OrangeRed, and all others in Black. This applies to each of the three
                        // counters on its own.
                        if (letters_count % Division_Way_Value == 0)
                        {
                            lblLettersCount.Foreground = Brushes.OrangeRed;
                        }
                        else
                        {
                            lblLettersCount.Foreground = Brushes.Black;
                        }
                        if (Words_count % Division_Way_Value == 0)
                        {
                            lblWordsCount.Foreground = Brushes.OrangeRed;
                        }
                        else
                        {
                            lblWordsCount.Foreground = Brushes.Black;
                        }
                        if ((Letters_Weight) % Division_Way_Value == 0)
                        {
                            lblLettersWeightCount19.Foreground = Brushes.OrangeRed;
                        }
                        else
                        {
                            lblLettersWeightCount19.Foreground = Brushes.Black;
                        }
                    }
                    else
                    {
                        List<LettersWeight> LettersWeightList = LettersWeight.getLettersWeight(LetterWeightsList);

                        // The text copy keeps spaces and line breaks for word counting, while
                        // selectedText is reduced to Arabic characters with spaces removed, for
                        // letter counting.
                        string selectedTextS = selectedText.Replace("آ", "آ");
                        selectedText = GeneralFunctions.getArabicCharsOnly(selectedText.Replace("آ", "آ")).Replace(" ", "");
                        for (int i = 0; i < selectedText.Length; i++)
                        {
                            try
                            {
                                // Same tally as in database mode, but over the selection's
                                // characters. A character without a weight entry is skipped
                                // through the empty catch.
                                LettersWeight LettersWeightItm = LettersWeightList.Where(R => R.Letter == selectedText[i].ToString()).First();
                                if (LettersWeightItm != null)
                                {
                                    LettersWeightItm.Duplicates++;
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }

                        // Words are counted by turning line breaks into spaces, collapsing double
                        // spaces in a single pass, and splitting on spaces. For example, "ab  cd"
                        // becomes "ab cd" and gives 2.
                        int Words_count = selectedTextS.Replace(Environment.NewLine.ToString(), " ").Replace("  ", " ").Split(' ').Length;
                        // The letter count here is simply the length of the stripped text, so it
                        // matches the number of characters offered to the tally.
                        int letters_count = selectedText.Length;
                        int Letters_Weight = LettersWeightList.Sum(r => r.TotalWeight);

                        lblLettersCount.Content = letters_count;
                        lblLettersWeightCount.Content = (Letters_Weight);
                        lblLettersWeightCount19.Content = "(" + Division_Way_Value + " × " + ((Letters_Weight) / Division_Way_Value) + ")" + ((Letters_Weight) % Division_Way_Value > 0 ? " + " + ((Letters_Weight) % Division_Way_Value) : "");
                        lblWordsCount.Content = Words_count;
                        if (letters_count % Division_Way_Value == 0)
                        {
                            lblLettersCount.Foreground = Brushes.OrangeRed;
                        }
                        else
                        {
                            lblLettersCount.Foreground = Brushes.Black;
                        }
                        if (Words_count % Division_Way_Value == 0)
                        {
                            lblWordsCount.Foreground = Brushes.OrangeRed;
                        }
                        else
                        {
                            lblWordsCount.Foreground = Brushes.Black;
                        }
                        if ((Letters_Weight) % Division_Way_Value == 0)
                        {
                            lblLettersWeightCount19.Foreground = Brushes.OrangeRed;
                        }
                        else
                        {
                            lblLettersWeightCount19.Foreground = Brushes.Black;
                        }
                    }
                }
                isChangeSelectionText = false;

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Only marks the selection as changed. The counting itself waits for the mouse-up, so
        /// dragging a selection does not recompute on every intermediate change.
        /// </summary>
        private void txtQuranPage_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                isChangeSelectionText = true;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Recalculates only when the selection changed since the last calculation, so a plain
        /// click with no new selection does no database work.
        /// </summary>
        private void txtQuranPage_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (isChangeSelectionText == true)
                {
                    CalcLettersDuplicates();
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void txtQuranPage_PreviewKeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Turning the toggle on shows the panel and off hides it; both recompute the counts.
        /// </summary>
        private void switchLetterWeightPage_Unchecked(object sender, RoutedEventArgs e)
        {
            letterWeightPnl.Visibility = Visibility.Collapsed;
            CalcLettersDuplicates();
        }

        private void switchLetterWeightPage_Checked(object sender, RoutedEventArgs e)
        {
            letterWeightPnl.Visibility = Visibility.Visible;
            CalcLettersDuplicates();
        }
    }
}
