/*
 * Runs the touch-keyboard toggle for the search box and the search actions in the Quran page's
 * context menu. Each menu handler reads the selection in txtQuranPage, takes the Run or Paragraph
 * the caret sits in, and splits its Tag on "##" into sura, ayah and, when present, word numbers.
 * Some actions set searchedStr and searchedType and rerun previewData on this page. Others build a
 * SearchPage or TranslationPage, await its load, and show it in a new tab of the main window's
 * "mainTabs" control or in a separate MetroWindow. A load status of zero or less goes to
 * openNoFoundDataMsg, and most exceptions are swallowed without a log entry.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Data.Entity.Utilities;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Clears isChangeSelectionTXtAyah on each key release. The reset sits after the try block,
        /// so it runs even when the try body throws.
        /// </summary>
        private void txtSelectedAyah_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                _ = isChangeSelectionTXtAyah;
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage txtSelectedAyah_KeyUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionTXtAyah = false;
        }

        /// <summary>
        /// Toggles the touch keyboard from its current visibility, so one button both opens and
        /// closes it.
        /// </summary>
        private void btnKeyboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_touchKeyboardProvider.isTouchKeyboardVisible())
                {
                    _touchKeyboardProvider.HideTouchKeyboard();
                }
                else
                {
                    _touchKeyboardProvider.ShowTouchKeyboard();
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage btnKeyboard_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Opens the touch keyboard on focus only when the switch is checked. A null IsChecked
        /// counts as unchecked. The request to change the keyboard language runs whether or not the
        /// keyboard was shown.
        /// </summary>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // isTryGetSwitchKeybooard stays true only while the switch is being read. It is
                // set back to false right after.
                isTryGetSwitchKeybooard = true;
                if (switchKeybooard.IsChecked.HasValue)
                {
                    if (switchKeybooard.IsChecked.Value)
                    {
                        _touchKeyboardProvider.ShowTouchKeyboard();
                    }
                }

                isTryGetSwitchKeybooard = false;
                _touchKeyboardProvider.ChangeLanguageToArabic();
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage txtSearch_GotFocus", ex, Settings.LogTypes.ERROR);
            }
        }

        private void txtSearch_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void switchKeybooard_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                _touchKeyboardProvider.HideTouchKeyboard();
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage switchKeybooard_Unchecked", ex, Settings.LogTypes.ERROR);
            }
        }

        private void switchKeybooard_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Flips the switch from the icon. When the result is false, the Unchecked handler is
        /// called directly to hide the keyboard. That handler ignores its arguments, so passing
        /// nulls is harmless.
        /// </summary>
        private void switchKeybooardIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                switchKeybooard.IsChecked = !switchKeybooard.IsChecked;
                // If IsChecked was null, its negation is still null, so .Value throws. The catch
                // logs it.
                if (!switchKeybooard.IsChecked.Value)
                    switchKeybooard_Unchecked(null, null);
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage switchKeybooardIcon_MouseUp", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Picks the message from the status. -1 shows one message box and returns early. Any other
        /// value, including the default 0, shows the no-results box. Failures here are swallowed.
        /// </summary>
        private void openNoFoundDataMsg(int Sataus = 0)
        {
            try
            {
                var dialogWindow = new MetroDialogSettings();
                dialogWindow.AffirmativeButtonText = "إغلاق";
                dialogWindow.AnimateShow = true;

                dialogWindow.AnimateHide = false;
                if (Sataus == -1)
                {
                    MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما، يرجى التأكد من الإتصال بالإنترنت والمحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
                    return;
                }

                MessageBox.Show("نرجو المعدرة! لا نتائج بحث!", "تنبية", MessageBoxButton.OK);
            }
            catch (Exception)
            {
            }
        }

        private void mnuePageSearhExactly_Click(object sender, RoutedEventArgs e)
        {
            // The trimmed selection text is searched as is. OpenPageSearhExactly then removes
            // ASCII digits and parentheses from it.
            string selectedText = txtQuranPage.Selection.Text.Trim();
            OpenPageSearhExactly(selectedText);
        }

        /// <summary>
        /// Turns the current selection into a word range, start to end. Every output is set to -1
        /// first, so when a Tag is missing or holds no number, the catch leaves each value not yet
        /// reached at -1.
        /// </summary>
        private void getSelectPageAyahWordFromTo(out int Sura_ID_From, out int Ayah_ID_From, out int Word_ID_From, out int Sura_ID_To, out int Ayah_ID_To, out int Word_ID_To)
        {
            Sura_ID_From = -1;
            Ayah_ID_From = -1;
            Word_ID_From = -1;
            Sura_ID_To = -1;
            Ayah_ID_To = -1;
            Word_ID_To = -1;
            try
            {
                txtQuranPage.Selection.Text.Trim();
                TextPointer caretPositionStart = txtQuranPage.Selection.Start;
                TextPointer caretPositionEnd = txtQuranPage.Selection.End;


                string textStart = caretPositionStart.GetTextInRun(LogicalDirection.Backward);

                string textEnd = caretPositionEnd.GetTextInRun(LogicalDirection.Backward);


                var runStart = caretPositionStart.Parent as Run;
                if (runStart != null)
                {
                    //For Drag & Drop Select Text
                    string[] multiParts = runStart.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None);
                    Sura_ID_From = int.Parse(multiParts[0]);
                    Ayah_ID_From = int.Parse(multiParts[1]);
                    if (multiParts.Length > 2)
                    {
                        Word_ID_From = int.Parse(multiParts[2]);
                    }
                    else
                    {
                        // Without a word part, the word number is the count of space-separated
                        // pieces before the caret in its run. Example: "ab cd e" gives 3, and "ab
                        // cd " gives 3 as well, because the trailing space adds an empty piece. In
                        // both cases that is the word at or after the caret.
                        Word_ID_From = textStart.Split(' ').Length;
                    }
                }
                else
                {
                    // A start caret outside any Run falls back to the first sura and ayah of the
                    // page, from word 1.
                    Sura_ID_From = firstSuraPage;
                    Ayah_ID_From = firstAyahPage;
                    Word_ID_From = 1;
                }


                var runEnd = caretPositionEnd.Parent as Run;

                // The end defaults to the start ayah, with word 9999 acting as "to the end of the
                // ayah". The branches below replace these values when they find a Run or
                // Paragraph.
                Sura_ID_To = Sura_ID_From;
                Ayah_ID_To = Ayah_ID_From;
                Word_ID_To = 9999;
                if (runEnd != null)
                {
                    //For Drag & Drop Select Text
                    string[] multiParts = runEnd.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None);
                    Sura_ID_To = Int32.Parse(multiParts[0]);
                    Ayah_ID_To = Int32.Parse(multiParts[1]);
                    if (multiParts.Length > 2)
                    {
                        Word_ID_To = Int32.Parse(multiParts[2]);
                    }
                    else
                    {
                        // Unlike the start, the end text is trimmed before counting. Example: "ab
                        // cd " becomes "ab cd", which gives word 2, the last word touched by the
                        // selection.
                        Word_ID_To = textEnd.Trim().Split(' ').Length;
                    }
                }
                else
                {
                    // An end caret in a Paragraph takes only the sura and ayah from its Tag, so
                    // the word bound stays 9999.
                    var paraEnd = caretPositionEnd.Parent as Paragraph;
                    if (paraEnd != null)
                    {
                        //For Drag & Drop Select Text
                        string[] multiParts = paraEnd.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None);
                        Sura_ID_To = Int32.Parse(multiParts[0]);
                        Ayah_ID_To = Int32.Parse(multiParts[1]);
                    }
                    else
                    {
                        // With neither a Run nor a Paragraph, the end falls back to the page's
                        // last sura and ayah.
                        Sura_ID_To = LastSuraPage;
                        Ayah_ID_To = LastAyahPage;
                    }

                }

                // An end caret at the very start of its run sets the end word to -1, so the From-To
                // range in the caller matches no word in that ayah. An end caret on the paragraph
                // keeps 9999.
                if (runEnd != null && textEnd.Trim().Length == 0)
                {
                    Word_ID_To = -1;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the search text for the selection from the database's Word_Text_2 values instead
        /// of from the text on screen, then passes it to OpenPageSearh.
        /// </summary>
        private void mnuePageSearhExactlyNonMshkl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string selectedText = "";
                int Sura_ID_From = 0;
                int Ayah_ID_From = 0;
                int Word_ID_From = 0;
                int Sura_ID_To = 0;
                int Ayah_ID_To = 0;
                int Word_ID_To = 0;
                getSelectPageAyahWordFromTo(out Sura_ID_From, out Ayah_ID_From, out Word_ID_From, out Sura_ID_To, out Ayah_ID_To, out Word_ID_To);

                // The query below reads a single ayah. When the range ends in another ayah, the
                // end word becomes 999, so only the start ayah is read, from the start word to its
                // end.
                if (Sura_ID_To != Sura_ID_From || Ayah_ID_To != Ayah_ID_From)
                {
                    Word_ID_To = 999;
                }

                // Example: start word 2 and end word 4 in one ayah select words 2, 3 and 4,
                // ordered by Word_ID. An end word of -1 selects nothing, and so does a range start
                // left at -1, which matches no ayah row.
                var data = (from r in db.Ayah_Words where r.Sura_ID == Sura_ID_From && r.Ayah_ID == Ayah_ID_From && r.Word_ID >= Word_ID_From && r.Word_ID <= Word_ID_To orderby r.Word_ID select r).ToList();
                for (int i = 0; i < data.Count; i++)
                {
                    // Words are joined with one space each. The trailing space is trimmed before
                    // the search opens.
                    selectedText += data[i].Word_Text_2 + " ";
                }


                OpenPageSearh(selectedText.Trim());


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs a Simple search on this page with the given text.
        /// </summary>
        private void OpenPageSearhExactly(string selectedText)
        {

            try
            {
                // Removes the ASCII digits 0-9 and both parentheses, one Replace at a time. Other
                // characters are left untouched.
                selectedText = selectedText.Replace("0", "").Replace("1", "").Replace("2", "").Replace("3", "")
                        .Replace("4", "").Replace("5", "").Replace("6", "").Replace("7", "").Replace("8", "")
                        .Replace("9", "").Replace(")", "").Replace("(", "");
                searchedStr = selectedText.Trim();
                searchedType = (int)GeneralFunctions.PageSearchType.Simple;
                // Only a count of exactly 0 shows the no-results message. The default status is
                // passed, so it is the no-results box, never the -1 message.
                if (previewData() == 0)
                {
                    openNoFoundDataMsg();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same flow as OpenPageSearhExactly, but with the Advance search type and with the text
        /// only trimmed.
        /// </summary>
        private void OpenPageSearhAdvance(string selectedText)
        {

            try
            {
                searchedStr = selectedText.Trim();
                searchedType = (int)GeneralFunctions.PageSearchType.Advance;
                if (previewData() == 0)
                {
                    openNoFoundDataMsg();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Finds the root of the word under the selection start and runs a root search on this
        /// page. The loader is shown first and hidden after the try/catch, so it closes even when a
        /// step throws.
        /// </summary>
        private async void mnuePageSearhRoots_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await getMainWindow().showLoader(true);

                txtQuranPage.Selection.Text.Trim();
                TextPointer caretPositionStart = txtQuranPage.Selection.Start;
                TextPointer caretPositionEnd = txtQuranPage.Selection.End;



                string textStart = caretPositionStart.GetTextInRun(LogicalDirection.Backward);
                string textStartForward = caretPositionStart.GetTextInRun(LogicalDirection.Forward);


                // Joins the last piece before the caret with the first piece after it, which
                // rebuilds the word the caret splits. Example: in the run "abc defgh", a caret
                // after "de" gives "de" + "fgh" = "defgh".
                string word_text = textStart.Split(' ')[textStart.Split(' ').Length - 1] + textStartForward.Split(' ')[0];
                // This is a hard cast, so a caret outside a Run throws. The catch swallows it, and
                // no search or message follows.
                var run = (Run)caretPositionStart.Parent;
                int sura_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int ayah_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                string word_text_tashkel = run.Text;

                // If no row matches that word in that ayah, objAyahWord is null and the not-found
                // message shows.
                var objAyahWord = db.Ayah_Words.Where(r => r.Sura_ID == sura_Id && r.Ayah_ID == ayah_Id && r.Word_Text == word_text).DefaultIfEmpty().FirstOrDefault();
                if (objAyahWord == null) openNoFoundDataMsg();
                else OpenPageSearhRoots(objAyahWord.Word_Root);
            }
            catch (Exception)
            {
            }
            await getMainWindow().showLoader(false);
        }

        /// <summary>
        /// Runs a Roots search on this page, with RootText as the search string. The lookups of the
        /// main window and its tab control come first, so a failed cast there ends the method
        /// before any search runs.
        /// </summary>
        private void OpenPageSearhRoots(string RootText)
        {

            try
            {
                MainWindow wnd = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)wnd.FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();

                Frame objTabFrame = new Frame();
                objTabFrame.HorizontalAlignment = HorizontalAlignment.Stretch;
                objTabFrame.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                objTabFrame.VerticalAlignment = VerticalAlignment.Stretch;
                objTabFrame.VerticalContentAlignment = VerticalAlignment.Stretch;


                searchedStr = RootText;
                searchedType = (int)GeneralFunctions.PageSearchType.Roots;
                if (previewData() == 0)
                {
                    openNoFoundDataMsg();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same word and root lookup as the roots action. The result opens in a new tab, with
        /// Mojam_ID -1 and the menu item's header as the name.
        /// </summary>
        private void mnuePageSearhMojam_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var objItem = (MenuItem)sender;

                txtQuranPage.Selection.Text.Trim();
                TextPointer caretPositionStart = txtQuranPage.Selection.Start;
                TextPointer caretPositionEnd = txtQuranPage.Selection.End;




                string textStart = caretPositionStart.GetTextInRun(LogicalDirection.Backward);
                string textStartForward = caretPositionStart.GetTextInRun(LogicalDirection.Forward);


                string word_text = textStart.Split(' ')[textStart.Split(' ').Length - 1] + textStartForward.Split(' ')[0];
                var run = (Run)caretPositionStart.Parent;
                int sura_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int ayah_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                string word_text_tashkel = run.Text;

                var objAyahWord = db.Ayah_Words.Where(r => r.Sura_ID == sura_Id && r.Ayah_ID == ayah_Id && r.Word_Text == word_text).DefaultIfEmpty().FirstOrDefault();

                if (objAyahWord == null) openNoFoundDataMsg();
                else OpenPageSearhMojamAllNewTab(objAyahWord.Word_Root, -1, objItem.Header.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same lookup as mnuePageSearhMojam_Click, but the Mojam_ID comes from the clicked item's
        /// Tag. The item's header is used as the window title text.
        /// </summary>
        private void mnuePageSearhMojamItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var objItem = (MenuItem)sender;



                txtQuranPage.Selection.Text.Trim();
                TextPointer caretPositionStart = txtQuranPage.Selection.Start;
                TextPointer caretPositionEnd = txtQuranPage.Selection.End;


                string textStart = caretPositionStart.GetTextInRun(LogicalDirection.Backward);
                string textStartForward = caretPositionStart.GetTextInRun(LogicalDirection.Forward);


                string word_text = textStart.Split(' ')[textStart.Split(' ').Length - 1] + textStartForward.Split(' ')[0];
                var run = (Run)caretPositionStart.Parent;
                int sura_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int ayah_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                string word_text_tashkel = run.Text;

                var objAyahWord = db.Ayah_Words.Where(r => r.Sura_ID == sura_Id && r.Ayah_ID == ayah_Id && r.Word_Text == word_text).DefaultIfEmpty().FirstOrDefault();
                if (objAyahWord == null) openNoFoundDataMsg();
                else OpenPageSearhMojamItem(objAyahWord.Word_Root, int.Parse(objItem.Tag.ToString()), objItem.Header.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads a MOJAM SearchPage for the root and shows it in a separate 800x700 right-to-left
        /// window, centred on its owner. The page is loaded before any window is created, so a
        /// status of zero or less only shows the message for that status, -1 included, and leaves
        /// any open window in place.
        /// </summary>
        private async void OpenPageSearhMojamItem(string RootText, int Mojam_ID, string MojamName)
        {
            try
            {
                MainWindow wnd = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)wnd.FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();

                Frame objTabFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                SearchPage objSearchPage = new SearchPage();
                objSearchPage.searchedStr = RootText;
                objSearchPage.searchedType = (int)Settings.SearchType.MOJAM;
                objSearchPage.Mojam_ID = Mojam_ID;
                objSearchPage.Mojam_Name = MojamName;

                int Sataus = await objSearchPage.previewData();
                if (Sataus <= 0)
                {
                    openNoFoundDataMsg(Sataus);
                    return;
                }
                objTabFrame.Navigate(objSearchPage);
                // The metroWindow field holds at most one such window. Any earlier one is closed
                // before the new one is made, and the Closed handler clears the field once a
                // window closes.
                if (metroWindow != null)
                    metroWindow.Close();
                metroWindow = new MetroWindow()
                {
                    Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    FlowDirection = FlowDirection.RightToLeft,
                    Title = "معجم " + MojamName
                    
                };
                metroWindow.Closed += (object o, EventArgs args) => metroWindow = null;
                metroWindow.Width = 800;
                metroWindow.Height = 700;
                metroWindow.Content = objTabFrame;
                // A resource reference, not a fixed brush, so the glow follows "AccentColorBrush"
                // if that resource changes.
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                metroWindow.Show();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads a MOJAM SearchPage and adds it as a closable tab at the end of the main tabs, then
        /// selects it. The finally block hides the loader on every path: success, early return on
        /// status zero or less, and a swallowed exception.
        /// </summary>
        private async void OpenPageSearhMojamAllNewTab(string RootText, int Mojam_ID, string MojamName)
        {
            try
            {
                showLoader();
                MainWindow wnd = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)wnd.FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();

                // This tab gets the shared close-tab context menu from
                // GeneralFunctions.getCloseTabMenu.
                objTab.ContextMenu = GeneralFunctions.getCloseTabMenu(wnd);

                Frame objTabFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                SearchPage objSearchPage = new SearchPage();
                objSearchPage.searchedStr = RootText;
                objSearchPage.searchedType = (int)Settings.SearchType.MOJAM;
                objSearchPage.Mojam_ID = Mojam_ID;
                objSearchPage.Mojam_Name = MojamName;

                int Sataus = await objSearchPage.previewData();
                if (Sataus <= 0)
                {
                    openNoFoundDataMsg(Sataus);
                    return;
                }
                objTabFrame.Navigate(objSearchPage);

                objTab.Content = objTabFrame;
                objTab.CloseButtonEnabled = true;
                // Binds CloseTabCommandParameter to the tab's own Header through RelativeSource
                // Self, so the close command gets the header text that is set later.
                var hBinding = new System.Windows.Data.Binding("Header");
                hBinding.RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self);
                objTab.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, hBinding);

                hideLoader();

                var header = MojamName;
                // The header is the dictionary name, shortened by GeneralFunctions.Truncate with a
                // limit of 30.
                objTab.Header = GeneralFunctions.Truncate(header, 30);

                objTab.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                // Inserting at Items.Count puts the tab last, the same as Add.
                objMainTabs.Items.Insert(objMainTabs.Items.Count, objTab);

                objMainTabs.SelectedItem = objTab;
            }
            catch (Exception)
            {

            }
            finally
            {
                hideLoader();
            }
        }

        /// <summary>
        /// Builds an ayah range from the selection for the translation chosen in the menu. The
        /// translation ID comes from the item's Tag and its name from the item's Header. The start
        /// sura and ayah come from the start Run. The end comes from the end Run, or from the
        /// Paragraph holding the end caret.
        /// </summary>
        private void mnuePageSearhTranslationItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var objItem = (MenuItem)sender;
                txtQuranPage.Selection.Text.Trim();
                TextPointer caretPositionStart = txtQuranPage.Selection.Start;
                TextPointer caretPositionEnd = txtQuranPage.Selection.End;


                string textStart = caretPositionStart.GetTextInRun(LogicalDirection.Backward);
                string textStartForward = caretPositionStart.GetTextInRun(LogicalDirection.Forward);

                string textEnd = caretPositionEnd.GetTextInRun(LogicalDirection.Backward);
                string textEndForward = caretPositionEnd.GetTextInRun(LogicalDirection.Forward);


                string word_text = textStart.Split(' ')[textStart.Split(' ').Length - 1] + textStartForward.Split(' ')[0];
                var run = (Run)caretPositionStart.Parent;
                int sura_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int ayah_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);

                var runEnd = caretPositionEnd.Parent as Run;
                int sura_Id_To = sura_Id;
                int ayah_Id_To = ayah_Id;
                if (runEnd == null)
                {
                    // A hard cast, so an end caret in neither a Run nor a Paragraph throws. The
                    // catch then swallows it and nothing opens.
                    var paraEnd = (Paragraph)caretPositionEnd.Parent;
                    sura_Id_To = int.Parse(paraEnd.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                    ayah_Id_To = int.Parse(paraEnd.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                }
                else
                {
                    sura_Id_To = int.Parse(runEnd.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                    ayah_Id_To = int.Parse(runEnd.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                }

                // An empty forward text means the start of a selection is at the very end of an
                // ayah run, so the range starts at the next ayah. At the end of ayah 5 the range
                // starts at 6. A bare caret keeps the ayah it sits in.
                if (textStartForward.Trim() == "" && !txtQuranPage.Selection.IsEmpty)
                    ayah_Id++;
                // Likewise, a selection end at the very start of a run does not include that ayah.
                // The range ends one ayah earlier.
                if (textEnd.Trim() == "" && !txtQuranPage.Selection.IsEmpty)
                    ayah_Id_To--;
                OpenPageSearhTranslationItem(int.Parse(objItem.Tag.ToString()), sura_Id, ayah_Id, sura_Id_To, ayah_Id_To, objItem.Header.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads a TranslationPage for the translation ID and the sura and ayah range, via
        /// fillTranslation(0). The result is added as a closable, selected tab at the end of the
        /// main tabs. A status of zero or less shows the message for that status instead. The
        /// finally block always hides the loader.
        /// </summary>
        private async void OpenPageSearhTranslationItem(int TranslationID, int Sura_ID, int Ayah_ID, int Sura_ID_To, int Ayah_ID_To, string TranslationName)
        {
            try
            {
                showLoader();
                MainWindow wnd = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)wnd.FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();

                Frame objTabFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };

                TranslationPage objTranslationPage = new TranslationPage();
                objTranslationPage.ID = TranslationID;
                objTranslationPage.Sura_ID = Sura_ID;
                objTranslationPage.Ayah_ID = Ayah_ID;
                objTranslationPage.Sura_ID_To = Sura_ID_To;
                objTranslationPage.Ayah_ID_To = Ayah_ID_To;

                int Sataus = await objTranslationPage.fillTranslation(0);
                if (Sataus <= 0)
                {
                    openNoFoundDataMsg(Sataus);
                    return;
                }
                objTabFrame.Navigate(objTranslationPage);

                objTab.Content = objTabFrame;
                objTab.CloseButtonEnabled = true;
                // Same header-bound close parameter as the dictionary tab. This tab gets no close
                // context menu.
                var hBinding = new System.Windows.Data.Binding("Header");
                hBinding.RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self);
                objTab.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, hBinding);

                hideLoader();

                // The header is a fixed prefix plus the translation name, truncated to 30 by
                // GeneralFunctions.Truncate.
                var header = "ترجمة " + TranslationName;
                objTab.Header = GeneralFunctions.Truncate(header, 30);

                objTab.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                objMainTabs.Items.Insert(objMainTabs.Items.Count, objTab);

                objMainTabs.SelectedItem = objTab;
            }
            catch (Exception)
            {

            }
            finally
            {
                hideLoader();
            }
        }

        /// <summary>
        /// Takes the sura and ayah of the Run at the selection start and opens
        /// OpenPageSearhIrabNewTab for that ayah, using the menu item's header. A caret outside a
        /// Run throws in the cast, and the exception is swallowed.
        /// </summary>
        private void mnuePageSearhIrab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var objItem = (MenuItem)sender;

                txtQuranPage.Selection.Text.Trim();
                TextPointer caretPositionStart = txtQuranPage.Selection.Start;
                TextPointer caretPositionEnd = txtQuranPage.Selection.End;




                string textStart = caretPositionStart.GetTextInRun(LogicalDirection.Backward);
                string textStartForward = caretPositionStart.GetTextInRun(LogicalDirection.Forward);


                string word_text = textStart.Split(' ')[textStart.Split(' ').Length - 1] + textStartForward.Split(' ')[0];
                var run = (Run)caretPositionStart.Parent;
                int sura_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int ayah_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);

                OpenPageSearhIrabNewTab(sura_Id, ayah_Id, objItem.Header.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Like mnuePageSearhIrab_Click, but passes an ID parsed from the item's Tag to
        /// OpenPageSearhIrabItem. A non-numeric Tag throws in int.Parse, and the catch swallows it.
        /// </summary>
        private void mnuePageSearhIrabItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var objItem = (MenuItem)sender;

                txtQuranPage.Selection.Text.Trim();
                TextPointer caretPositionStart = txtQuranPage.Selection.Start;
                TextPointer caretPositionEnd = txtQuranPage.Selection.End;



                string textStart = caretPositionStart.GetTextInRun(LogicalDirection.Backward);
                string textStartForward = caretPositionStart.GetTextInRun(LogicalDirection.Forward);


                string word_text = textStart.Split(' ')[textStart.Split(' ').Length - 1] + textStartForward.Split(' ')[0];
                var run = (Run)caretPositionStart.Parent;
                int sura_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int ayah_Id = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                OpenPageSearhIrabItem(int.Parse(objItem.Tag.ToString()), sura_Id, ayah_Id, objItem.Header.ToString());
            }
            catch (Exception)
            {
            }
        }

    }
}
