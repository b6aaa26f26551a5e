/*
 * Drives the word-level actions and navigation of the Quran page: the right-click menu over the
 * page text, word searches, the bookmark, similar-verse and corpus popups, the sura, verse and
 * sort combo boxes, page stepping and verse audio. Most menu handlers find the verse by reading
 * the Tag of the Run at the selection start as "sura##ayah", and rebuild the clicked word from
 * that Run's text on either side of the caret. Searches write the shared searchedStr and
 * searchedType fields, then call previewData and show the not-found message when it returns 0.
 * Changing cmbSort refills cmSura, and a change in cmSura refills cmbAyah. Either of those two
 * combos then calls btnPageGo_Click to look up the page and call fillPageData, but only once
 * _firstOpen is false and _MustLoadData is true. The popups share the metroWindow field, so
 * opening one closes the one before it.
 */
using MahApps.Metro.Controls;
using NAudio.Wave;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using QuranApp.Utilities.SoundsControl;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;


namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {

        #region new sounds by NAudio




        /// <summary>
        /// Queues the recitation of every verse from (sura_Id_From, ayah_Id_From) to (sura_Id_To,
        /// ayah_Id_To), both ends included, and starts playback. The filter compares (sura, verse)
        /// pairs in order: from (2, 250) to (3, 5) keeps sura 2 verses 250 and up, every verse of
        /// any sura in between, and sura 3 verses up to 5. Rows are sorted by sura, then verse, so
        /// the playlist follows that order. A failure at any step is caught, and nothing new plays.
        /// </summary>
        void readAyahList(int sura_Id_From, int ayah_Id_From, int sura_Id_To, int ayah_Id_To)
        {
            try
            {
                List<Ayah> objAyah = db.Ayahs.Where(r => (r.Sura_ID > sura_Id_From || (r.Sura_ID == sura_Id_From && r.Ayah_ID >= ayah_Id_From))
                            && (r.Sura_ID < sura_Id_To || (r.Sura_ID == sura_Id_To && r.Ayah_ID <= ayah_Id_To))).OrderBy(r => r.Sura_ID).ThenBy(r => r.Ayah_ID).ToList();

                // The Value of the reader setting holds a reader ID as text. It is parsed below to
                // pick the matching entry from the readers list.
                TableSettings readersSettingObj = Settings.getSettingByID((int)SettingsList.readerVoice);//read the offline downloaded or online reader

                // DefaultIfEmpty().FirstOrDefault() yields null when no reader has that ID.
                // Reading its ID for the URL then throws, and the catch ends the call before the
                // player is touched.
                readers readerObj = new ReadersPage().GetReadersList().Where(r => r.ID == int.Parse(readersSettingObj.Value)).DefaultIfEmpty().FirstOrDefault();


                // Each reader's files sit under a folder named by the reader ID on the content
                // server; App.config's "VoicesAyatPath" holds that folder's address format.
                String URL = ApiService.getUri(string.Format(System.Configuration.ConfigurationManager.AppSettings["VoicesAyatPath"], readerObj.ID)).ToString();

                List<string> Paths = new List<string>();

                // Each file name is the sura number and the verse number, each padded to three
                // digits: sura 2, verse 5 gives URL + "002005.mp3". The list keeps the verse order
                // from the query.
                for (int i = 0; i < objAyah.Count(); i++)
                {
                    Paths.Add(URL + objAyah[i].Sura_ID.ToString("000") + objAyah[i].Ayah_ID.ToString("000") + ".mp3");
                }
                MediaFoundationPlaybackViewModel objPlayer = ucSoundPlayer.DataContext as MediaFoundationPlaybackViewModel;

                // Stopping first ends whatever list is playing before InputPaths is replaced.
                // PlayCommand then starts on the new list.
                objPlayer.StopCommand.Execute(null);
                objPlayer.InputPaths = Paths;
                objPlayer.PlayCommand.Execute(null);

                // The player control is shown only after playback has been started. If any step
                // above throws, the control keeps its current visibility.
                ucSoundPlayer.Visibility = System.Windows.Visibility.Visible;

            }
            catch (Exception expObg)
            {
            }
        }


        #endregion
        /// <summary>
        /// Runs an exact-word search for the word at the selection start. The loader is awaited
        /// before any work and hidden after the try/catch, so it goes away whether the lookup
        /// succeeds, finds nothing or throws.
        /// </summary>
        private async void mnuePageSearhWordExactly_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await GetMainWindow().showLoader(true);
                string textSearh = txtQuranPage.Selection.Text.Trim();

                var s = txtQuranPage.Selection.Start;
                var en = txtQuranPage.Selection.End;

                var startText = s.GetTextInRun(LogicalDirection.Backward);
                var startTextForward = s.GetTextInRun(LogicalDirection.Forward);
                // Rebuilds the whole word around the caret: the last space-separated piece of the
                // run text before it, plus the first piece after it. Take a run reading "in the
                // name" with the caret between "na" and "me". The backward text "in the na" gives
                // "na" and the forward text "me" gives "me", so the word is "name".
                string selectedWord = startText.Split(' ')[startText.Split(' ').Length - 1] + startTextForward.Split(' ')[0];

                // The selection start must sit inside a Run. Any other parent makes this cast
                // throw, and the handler only hides the loader.
                Run objItem = (Run)s.Parent;

                // The Tag of the Run is read as "sura##ayah": "2##255" gives sura 2, verse 255.
                // Any parts after the second are ignored.
                int Sura_ID = int.Parse(objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[0]);
                int Ayah_ID = int.Parse(objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[1]);
                string selectedTxt = objItem.Text;

                // The word is matched against the Ayah_Words rows of that verse by exact
                // Word_Text. Text that is not a stored word of the verse yields null, which leads
                // to the not-found message.
                Ayah_Words objWord = db.Ayah_Words.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID && r.Word_Text == selectedWord).DefaultIfEmpty().FirstOrDefault();

                if (objWord == null) openNoFoundDataMsg();
                else OpenPageSearhWordExactly(objWord.Word_Text);
            }
            catch (Exception exp)
            {
            }
            await GetMainWindow().showLoader(false);
        }

        /// <summary>
        /// Finds the nearest MetroWindow above this page and casts it to MainWindow. The cast
        /// throws when that window is of another type.
        /// </summary>
        MainWindow GetMainWindow()
        {
            return (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
        }
        /// <summary>
        /// Shared by the context menu and the search combo. searchedStr and searchedType are
        /// written before previewData is called. A return of 0 from previewData shows the not-found
        /// message, and any exception is caught here.
        /// </summary>
        void OpenPageSearhWordExactly(string RootText)
        {
            try
            {
                searchedStr = RootText;
                searchedType = (int)Settings.SearchTypes.srchWordExactly;
                if (previewData() == 0)
                    openNoFoundDataMsg();
                 
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same lookup as the exact-word handler, but it searches with the ArabicWordNMAlif value
        /// of the word row and does not show the loader.
        /// </summary>
        private void mnuePageSearhWordNonMshkl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string textSearh = txtQuranPage.Selection.Text.Trim();

                var s = txtQuranPage.Selection.Start;
                var en = txtQuranPage.Selection.End;

                var startText = s.GetTextInRun(LogicalDirection.Backward);
                var startTextForward = s.GetTextInRun(LogicalDirection.Forward);
                string selectedWord = startText.Split(' ')[startText.Split(' ').Length - 1] + startTextForward.Split(' ')[0];

                Run objItem = (Run)s.Parent;

                int Sura_ID = int.Parse(objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[0]);
                int Ayah_ID = int.Parse(objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[1]);
                string selectedTxt = objItem.Text;

                Ayah_Words objWord = db.Ayah_Words.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID && r.Word_Text == selectedWord).DefaultIfEmpty().FirstOrDefault();

                if (objWord == null) openNoFoundDataMsg();
                else OpenPageSearhWordNonMshkl(objWord.ArabicWordNMAlif);
            }
            catch (Exception exp)
            {
            }
        }
        /// <summary>
        /// Same flow as OpenPageSearhWordExactly, with searchedType set to srchWordNonMshkl.
        /// </summary>
        void OpenPageSearhWordNonMshkl(string RootText)
        {
            try
            {
                searchedStr = RootText;
                searchedType = (int)Settings.SearchTypes.srchWordNonMshkl;
                if (previewData() == 0)
                    openNoFoundDataMsg();

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same lookup as the two handlers above, and it passes the same ArabicWordNMAlif value.
        /// Only the search type set by OpenPageSearhWordNonMshklAlif differs.
        /// </summary>
        private void mnuePageSearhWordNonMshklAlif_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string textSearh = txtQuranPage.Selection.Text.Trim();

                var s = txtQuranPage.Selection.Start;
                var en = txtQuranPage.Selection.End;

                var startText = s.GetTextInRun(LogicalDirection.Backward);
                var startTextForward = s.GetTextInRun(LogicalDirection.Forward);
                string selectedWord = startText.Split(' ')[startText.Split(' ').Length - 1] + startTextForward.Split(' ')[0];

                Run objItem = (Run)s.Parent;

                int Sura_ID = int.Parse(objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[0]);
                int Ayah_ID = int.Parse(objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[1]);
                string selectedTxt = objItem.Text;

                Ayah_Words objWord = db.Ayah_Words.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID && r.Word_Text == selectedWord).DefaultIfEmpty().FirstOrDefault();

                if (objWord == null) openNoFoundDataMsg();
                else OpenPageSearhWordNonMshklAlif(objWord.ArabicWordNMAlif);


            }
            catch (Exception exp)
            {
            }
        }
        /// <summary>
        /// Same flow as OpenPageSearhWordNonMshkl, with searchedType set to srchWordNonMshklAlef.
        /// When called from the search combo, it receives text whose alif forms are already
        /// normalised.
        /// </summary>
        void OpenPageSearhWordNonMshklAlif(string RootText)
        {
            try
            {
                searchedStr = RootText;
                searchedType = (int)Settings.SearchTypes.srchWordNonMshklAlef;
                if (previewData() == 0)
                    openNoFoundDataMsg();

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens a small bookmark window for the verse range covered by the selection. The start
        /// verse comes from the Run at the selection start and the end verse from the selection
        /// end. Both are handed to a BookMarkPage, which is shown in a Frame inside the shared
        /// popup window.
        /// </summary>
        private void mnuePageBookMark_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mainWindow = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                Frame pgCurrentPage = new Frame { HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch };

                string textSearh = txtQuranPage.Selection.Text.Trim();

                var s = txtQuranPage.Selection.Start;
                var en = txtQuranPage.Selection.End;

                var startText = s.GetTextInRun(LogicalDirection.Backward);
                var startTextForward = s.GetTextInRun(LogicalDirection.Forward);
                string selectedWord = startText.Split(' ')[startText.Split(' ').Length - 1] + startTextForward.Split(' ')[0];

                Run start_objItem = (Run)s.Parent;

                int Sura_ID = int.Parse(start_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[0]);
                int Ayah_ID = int.Parse(start_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[1]);
                int Ayah_ID_TO = Ayah_ID;
                int End_Sura_ID = Sura_ID;

                // The selection end may sit directly in a Paragraph instead of a Run. In that case
                // the Tag of the Paragraph is read in the same "sura##ayah" form.
                Run End_objItem = (en.Parent as Run);
                if (End_objItem == null)
                {
                    Paragraph P_End_objItem = (Paragraph)en.Parent;
                    End_Sura_ID = int.Parse(P_End_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[0]);
                    Ayah_ID_TO = int.Parse(P_End_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[1]);
                }
                else
                {
                    End_Sura_ID = int.Parse(End_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[0]);
                    Ayah_ID_TO = int.Parse(End_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[1]);
                }
                // A bookmark holds one sura, so a selection running into the next sura ends at
                // the last verse of the starting one.
                if (End_Sura_ID != Sura_ID)
                {
                    // Takes the Max over the verses of the starting sura. A selection from sura 2,
                    // verse 280 into sura 3 becomes verse 280 up to the highest Ayah_ID stored for
                    // sura 2.
                    Ayah_ID_TO = (int)db.Ayahs.Where(r => r.Sura_ID == Sura_ID).Max(r => r.Ayah_ID);
                }

                BookMarkPage objSearchPage = new BookMarkPage();
                objSearchPage.Sura_ID = Sura_ID;
                objSearchPage.Ayah_ID = Ayah_ID;
                objSearchPage.Ayah_ID_TO = Ayah_ID_TO;
                pgCurrentPage.Navigate(objSearchPage);

                // Only one popup is kept in metroWindow. Closing the old one also runs any Closed
                // handler it carries, such as the page redraw attached below.
                if (metroWindow != null)
                {
                    metroWindow.Close();
                }

                metroWindow = new MetroWindow();
                metroWindow.Owner = TreeHelper.TryFindParent<MetroWindow>(this);
                metroWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                metroWindow.FlowDirection = FlowDirection.RightToLeft;
                metroWindow.Title = "إشارة مرجعية";

                metroWindow.Width = 400;
                metroWindow.Height = 200;

                // Each bookmark window gets its own handler. Every close of one redraws the page
                // through init, including the close done at the start of the next bookmark or
                // corpus click.
                metroWindow.Closed += async (object o, EventArgs args) =>
                {
                    init();

                };
                metroWindow.Content = pgCurrentPage;
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                metroWindow.Show();

            }
            catch (Exception exp)
            {
            }
        }


        /// <summary>
        /// Draws the current page again, so a bookmark just saved shows in the verse-sign colours.
        /// Sort index 1 uses the download page number, any other index the regular one.
        /// </summary>
        void init()
        {
            if (cmbSort.SelectedIndex == 1)
                fillPageData(_CurrentPageNoDownload, _CurrentSuraNo, -1L, true);
            else
                fillPageData(_CurrentPageNo, _CurrentSuraNo, -1L, true);
        }

        /// <summary>
        /// Reads the verse at the selection start into Sura_ID and Ayah_ID. Both start at -1 and
        /// stay there when sender is not a MenuItem, when the start is not in a Run, or when the
        /// Tag does not parse. If only the verse part fails, Sura_ID is already set while Ayah_ID
        /// stays -1.
        /// </summary>
        void getSelectPageAyah(object sender, out int Sura_ID, out int Ayah_ID)
        {
            Sura_ID = -1; Ayah_ID = -1;
            try
            {
                MenuItem objItem = (MenuItem)sender;

                string textSearh = txtQuranPage.Selection.Text.Trim();

                var s = txtQuranPage.Selection.Start;
                var en = txtQuranPage.Selection.End;

                var startText = s.GetTextInRun(LogicalDirection.Backward);
                var startTextForward = s.GetTextInRun(LogicalDirection.Forward);
                string selectedWord = startText.Split(' ')[startText.Split(' ').Length - 1] + startTextForward.Split(' ')[0];

                Run start_objItem = (Run)s.Parent;

                Sura_ID = int.Parse(start_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[0]);
                Ayah_ID = int.Parse(start_objItem.Tag.ToString().Split(new String[] { "##" }, StringSplitOptions.None)[1]);

               
            }
            catch (Exception exp)
            {

            }
        }
        /// <summary>
        /// Opens a new main-window tab listing similar verses for the verse at the selection start.
        /// fillSimilars is awaited before the tab is built. A count of 0 shows the not-found
        /// message and returns without adding a tab. The finally block hides the loader on that
        /// path, on success and on errors.
        /// </summary>
        private async void mnuePageSimilar_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                showLoader();

                int Sura_ID, Ayah_ID;
                getSelectPageAyah(sender, out Sura_ID, out Ayah_ID);

                MainWindow mainWindow = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                // The tab control is looked up by its XAML name "mainTabs" in the main window. If
                // it is missing, the later Items access throws and no tab is added.
                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)mainWindow.FindName("mainTabs");

                MetroTabItem objTab = new MetroTabItem();
                objTab.ContextMenu = GeneralFunctions.getCloseTabMenu(mainWindow);

                Frame pgCurrentPage = new Frame { HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch };



                SimilarPage objSearchPage = new SimilarPage();
                objSearchPage.Sura_ID = Sura_ID;
                objSearchPage.Ayah_ID = Ayah_ID;

                int res = await objSearchPage.fillSimilars();
                if (res== 0)
                {
                    openNoFoundDataMsg();
                    return;
                }
                


                pgCurrentPage.Navigate(objSearchPage);
                objTab.Content = pgCurrentPage;
                objTab.CloseButtonEnabled = true;
                // The close-command parameter is bound to the tab's own Header, so the close
                // command receives the title set below.
                Binding bindTag = new Binding("Header");
                bindTag.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                objTab.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, bindTag);
                hideLoader();
                string tabName = "التكرار و التشابه";
                // The header text goes through GeneralFunctions.Truncate with a limit of 30.
                objTab.Header = GeneralFunctions.Truncate(tabName, 30);
                objTab.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                // Inserting at Items.Count appends the tab at the end, and selecting it brings it
                // to the front.
                objMainTabs.Items.Insert(objMainTabs.Items.Count, objTab);
                objMainTabs.SelectedItem = objTab;

            }
            catch (Exception expObg)
            {
            }
            finally
            {
                hideLoader();
            }
        }

        /// <summary>
        /// Shows a CorpusControl for the verse at the selection start in the shared popup window,
        /// replacing any bookmark or corpus window already open. initCtl is awaited before the
        /// control becomes the window's content. The verse number is passed both as a number and as
        /// text. If initCtl throws, the new window is never shown, while the previous popup closed
        /// above stays closed.
        /// </summary>
        async void mnueCorpus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Sura_ID, Ayah_ID;

                getSelectPageAyah(sender, out Sura_ID, out Ayah_ID);

                MainWindow mainWindow = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                if (metroWindow != null)
                {
                    metroWindow.Close();
                }

                metroWindow = new MetroWindow();
                metroWindow.Owner = TreeHelper.TryFindParent<MetroWindow>(this);
                metroWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                metroWindow.FlowDirection = FlowDirection.RightToLeft;
                metroWindow.Title = "إشارة مرجعية";

                metroWindow.Width = 400;
                metroWindow.Height = 200;
                 


                CorpusControl ucCorpusControlObj = new CorpusControl();

                await ucCorpusControlObj.initCtl(Sura_ID, Ayah_ID, Ayah_ID.ToString());

                ucCorpusControlObj.Background = (Brush)FindResource("TileFontBlue");

                ucCorpusControlObj.Width = 850;
                Grid.SetRow(ucCorpusControlObj, 1);
                Grid.SetRowSpan(ucCorpusControlObj, 20);
                Grid.SetColumn(ucCorpusControlObj, 0);
                Grid.SetColumnSpan(ucCorpusControlObj, 25);
                Panel.SetZIndex(ucCorpusControlObj, 2);
                ucCorpusControlObj.Margin = new System.Windows.Thickness(60, 60, 0, 0);





                metroWindow.Content = ucCorpusControlObj;

                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                metroWindow.Show();

            }
            catch (Exception expObg)
            {

            }
        }
        /// <summary>
        /// Fills the sura combo with each Sura_ID once: with sort 0 in Mushaf order, with any other
        /// sort in revelation order (DowenLoadedNo). The chosen sura stays selected.
        /// </summary>
        async Task fillSura()
        {
            try
            {
                // cmbSort.SelectedValue must parse as a byte. A null or non-numeric value throws
                // before Clear, so the sura list is left as it was.
                Byte FillSort = byte.Parse(cmbSort.SelectedValue.ToString());
                object selectedSura = cmSura.SelectedValue;
                if (FillSort == 0)
                {




                    // DistinctBy keeps one row per Sura_ID, and only that Sura_ID is added, as a
                    // string.
                    List<Ayah> searchAyas = db.Ayahs.DistinctBy(r => r.Sura_ID).OrderBy(r => r.Sura_ID).ToList();
                    cmSura.Items.Clear();

                    for (var i = 0; i < searchAyas.Count; i++)
                    {
                        cmSura.Items.Add(searchAyas[i].Sura_ID.ToString());
                    }
                }
                else
                {
                    // Keeps one row per DowenLoadedNo, sorted by it. The combo still shows the
                    // Sura_ID of each row, so only the order of the list changes.
                    List<Ayah> searchAyas = db.Ayahs.DistinctBy(r => r.DowenLoadedNo).OrderBy(r => r.DowenLoadedNo).ToList();
                    cmSura.Items.Clear();

                    for (var i = 0; i < searchAyas.Count; i++)
                    {
                        cmSura.Items.Add(searchAyas[i].Sura_ID.ToString());
                    }

                }
                // The old selection is re-applied by value. Because the items are strings, a sura
                // missing from the new list leaves nothing selected.
                cmSura.SelectedValue = selectedSura;




            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Fills cmbAyah with the verses of Sura_ID and selects selectedAyah. The check for suras 1
        /// and 2 reads the selection in cmSura, while the query uses the Sura_ID argument. The one
        /// caller in this file passes the value from cmSura.
        /// </summary>
        async Task fillAyah(int Sura_ID, int selectedAyah = 1)
        {
            try
            {
                int _Sura_ID = int.Parse(cmSura.SelectedValue.ToString());

                // Suras 1 and 2 force sort index 0; FillSort is read after it.
                if (_Sura_ID == 1 || _Sura_ID == 2)
                {
                    cmbSort.SelectedIndex = 0;
                }
                Byte FillSort = byte.Parse(cmbSort.SelectedValue.ToString());
                // _MustLoadData is false while the list is rebuilt, so the selection changes
                // raised by clearing and refilling cmbAyah do not navigate. It is set back to true
                // at the end. An exception before that point leaves it false.
                _MustLoadData = false;
                if (FillSort == 0)
                {


                    List<Ayah> searchAyas = db.Ayahs.Where(r => r.Sura_ID == Sura_ID).DistinctBy(r => r.Ayah_ID).OrderBy(r => r.Ayah_ID).ToList();

                    cmbAyah.Items.Clear();

                    for (var i = 0; i < searchAyas.Count; i++)
                    {
                        cmbAyah.Items.Add(searchAyas[i].Ayah_ID);
                    }

                    // The items are the stored Ayah_ID values, and selectedAyah is cast to long so
                    // that its boxed value equals a stored item. A verse number that is not in the
                    // sura leaves no selection.
                    cmbAyah.SelectedItem = (long)selectedAyah;
                }
                else
                {
                    // Here the items are DowenLoadedAyah values, one per distinct value, still
                    // sorted by Ayah_ID.
                    List<Ayah> searchAyas = db.Ayahs.Where(r => r.Sura_ID == Sura_ID).DistinctBy(r => r.DowenLoadedAyah).OrderBy(r => r.Ayah_ID).ToList();

                    cmbAyah.Items.Clear();

                    for (var i = 0; i < searchAyas.Count; i++)
                    {
                        cmbAyah.Items.Add(searchAyas[i].DowenLoadedAyah);
                    }

                    // Selects the DowenLoadedAyah of the row whose Ayah_ID equals selectedAyah, or
                    // nothing when no row has it.
                    cmbAyah.SelectedItem = searchAyas.Where(r => r.Ayah_ID == selectedAyah).DefaultIfEmpty().FirstOrDefault()?.DowenLoadedAyah;
                }
                _MustLoadData = true;
            }
            catch (Exception ex)
            {

            }
        }





        /// <summary>
        /// fillAyah is not awaited, but its body has no await, so it has finished and reset
        /// _MustLoadData before the check below. It is called with the default selectedAyah of 1.
        /// </summary>
        private void cmSura_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                fillAyah(int.Parse(cmSura.SelectedValue.ToString()));

                if ((!_firstOpen) && _MustLoadData)
                {
                    btnPageGo_Click(null, null);
                }
            }
            catch (Exception ex)
            {


            }

        }



        /// <summary>
        /// Changing the sort only refills the sura list. fillSura has no await, so it runs to
        /// completion here even though its task is not awaited.
        /// </summary>
        private void cmbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                fillSura();




            }
            catch (Exception exp)
            {

            }
        }

        /// <summary>
        /// Navigates to the page that holds the verse picked in cmSura and cmbAyah. Sort index 1
        /// reads PageNoDownload from the verse row, and any other index reads its PageNO. The sura
        /// and verse are passed to fillPageData with false as the last argument. A verse with no
        /// row gives null through DefaultIfEmpty, so the property read throws and fillPageData is
        /// never called.
        /// </summary>
        private async void btnPageGo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                showLoader();
                int Sura_ID = int.Parse(cmSura.SelectedValue.ToString());
                int Ayah_ID = int.Parse(cmbAyah.SelectedValue.ToString());


                int PageNo;
                if (cmbSort.SelectedIndex == 1)
                {
                    PageNo = db.Ayahs.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID).DefaultIfEmpty().FirstOrDefaultAsync().Result.PageNoDownload;
                    await fillPageData(PageNo, Sura_ID, Ayah_ID, false);
                }
                else
                {
                    PageNo = db.Ayahs.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID).DefaultIfEmpty().FirstOrDefaultAsync().Result.PageNO;

                    await fillPageData(PageNo, Sura_ID, Ayah_ID, false);
                }

            }
            catch (Exception exp)
            {

            }
            // Runs after the try/catch, so the loader is hidden after success or failure.
            hideLoader();


        }

        /// <summary>
        /// Steps one page forward in the numbering of the active sort. With index 1, page 40 of the
        /// download order goes to page 41 of that order. With switchFullSura on, the next sura
        /// number is passed as well; otherwise the sura argument is -1.
        /// </summary>
        private void btnQuranPageNext_Click(object sender, RoutedEventArgs e)
        {
            showLoader();
            int PageNo = _CurrentPageNo + 1;
            if (cmbSort.SelectedIndex == 1)
            {
                PageNo = _CurrentPageNoDownload + 1;
            }

            long Sura_ID = -1;

            if (switchFullSura.IsChecked.Value)
            {
                 Sura_ID = _CurrentSuraNo + 1;
            }
            fillPageData(PageNo, Sura_ID, -1, true);

            hideLoader();
        }

        /// <summary>
        /// Mirror of the next-page handler: one page back, and with switchFullSura on, the previous
        /// sura number.
        /// </summary>
        private void btnQuranPagePrev_Click(object sender, RoutedEventArgs e)
        {
            showLoader();
            int PageNo = _CurrentPageNo - 1;
            if (cmbSort.SelectedIndex == 1)
            {
                PageNo = _CurrentPageNoDownload - 1;
            }
            long Sura_ID = -1;

            if (switchFullSura.IsChecked.Value)
            {
                Sura_ID = _CurrentSuraNo - 1;
            }
            fillPageData(PageNo, Sura_ID, -1, true);


            hideLoader();

        }

        /// <summary>
        /// Sets which context-menu items are enabled for the current selection. The check uses the
        /// selected text after the Arabic-character filter, with any digits and parentheses then
        /// removed as well. Only the Run cast and the Tag read decide whether this succeeds; the
        /// word and verse lookups of the item handlers are not done here.
        /// </summary>
        private void txtQuranPage_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String textSearh = GeneralFunctions.getArabicCharsOnly(txtQuranPage.Selection.Text.Trim());

                textSearh = textSearh.Replace("0", "").Replace("1", "").Replace("2", "")
                    .Replace("3", "").Replace("4", "").Replace("5", "").Replace("6", "")
                    .Replace("7", "").Replace("8", "").Replace("9", "").Replace(")", "").Replace("(", "").Trim();

                var s = txtQuranPage.Selection.Start;
                var en = txtQuranPage.Selection.End;

                var startText = s.GetTextInRun(LogicalDirection.Backward);
                var startTextForward = s.GetTextInRun(LogicalDirection.Forward);
                string selectedWord = startText.Split(' ')[startText.Split(' ').Length - 1] + startTextForward.Split(' ')[0];



                Run objItem = (Run)s.Parent;

                // A Run whose Tag contains "#$$#" hides the whole search submenu container. Other
                // tagged runs show it.
                if (objItem.Tag.ToString().Contains("#$$#")) mnuePageSearchContainer.Visibility = Visibility.Collapsed;
                else mnuePageSearchContainer.Visibility = Visibility.Visible;

                // The translation menu entries are filled on a right-click that reaches this
                // point, and skipped while IsTranslationListMenuFilled is true.
                if (!IsTranslationListMenuFilled)
                    fillTranslations();
                if (textSearh.Length > 0)
                {

                    mnuePageSearhExactly.IsEnabled = true;
                    mnuePageCopy.IsEnabled = true;
                    mnuePageSaveMemory.IsEnabled = true;
                    mnuePageBookMark.IsEnabled = true;
                    mnuePageRead.IsEnabled = true;
                    mnuePageSearhIrab.IsEnabled = true;
                    mnuePageSearhMojam.IsEnabled = true;
                    mnuePageSearhTranslation.IsEnabled = true;
                    mnuePageSearhMajaz.IsEnabled = true;
                    mnuePageSearhExactly.IsEnabled = true;
                    mnuePageSearhExactlyNonMshkl.IsEnabled = true;
                    mnueCorpus.IsEnabled = true;


                    // A space means more than one word, so the single-word items (roots,
                    // mnuePageSearhMojam and the three word searches) are turned off.
                    // mnuePageSimilar and mnuePageSearhSahre are switched on only in the
                    // single-word branch, so with a multi-word selection they keep whatever state
                    // they had.
                    if (textSearh.Contains(" "))
                    {
                        mnuePageSearhRoots.IsEnabled = false;
                        mnuePageSearhMojam.IsEnabled = false;
                        mnuePageSearhRoots.IsEnabled = false;
                        mnuePageSearhWordExactly.IsEnabled = false;
                        mnuePageSearhWordNonMshkl.IsEnabled = false;
                        mnuePageSearhWordNonMshklAlif.IsEnabled = false;
                    }
                    else
                    {
                        mnuePageSearhRoots.IsEnabled = true;
                        mnuePageSearhMojam.IsEnabled = true;
                        mnuePageSearhRoots.IsEnabled = true;
                        mnuePageSearhWordExactly.IsEnabled = true;
                        mnuePageSearhWordNonMshkl.IsEnabled = true;
                        mnuePageSearhWordNonMshklAlif.IsEnabled = true;
                        mnuePageSimilar.IsEnabled = true;
                        mnuePageSearhSahre.IsEnabled = true;
                    }
                }
                else
                {
                    // The filtered selection is empty, so every item is disabled.
                    mnuePageSearhExactly.IsEnabled = false;
                    mnuePageSearhRoots.IsEnabled = false;
                    mnuePageSearhMojam.IsEnabled = false;
                    mnuePageCopy.IsEnabled = false;
                    mnuePageSaveMemory.IsEnabled = false;
                    mnuePageBookMark.IsEnabled = false;
                    mnuePageRead.IsEnabled = false;
                    mnuePageSearhIrab.IsEnabled = false;
                    mnuePageSearhMojam.IsEnabled = false;
                    mnuePageSearhTranslation.IsEnabled = false;
                    mnuePageSearhMajaz.IsEnabled = false;
                    mnuePageSearhRoots.IsEnabled = false;
                    mnuePageSearhWordExactly.IsEnabled = false;
                    mnuePageSearhWordNonMshkl.IsEnabled = false;
                    mnuePageSearhWordNonMshklAlif.IsEnabled = false;
                    mnuePageSearhExactly.IsEnabled = false;
                    mnuePageSearhExactlyNonMshkl.IsEnabled = false;
                    mnuePageSimilar.IsEnabled = false;
                    mnueCorpus.IsEnabled = false;
                    mnuePageSearhSahre.IsEnabled = false;


                }


            }
            catch (Exception exp)
            {
                // Any failure, such as a selection start outside a Run or a null Tag, disables
                // every item so that no handler can be clicked for an unmapped selection.
                mnuePageSearhExactly.IsEnabled = false;
                mnuePageSearhRoots.IsEnabled = false;
                mnuePageSearhMojam.IsEnabled = false;
                mnuePageCopy.IsEnabled = false;
                mnuePageSaveMemory.IsEnabled = false;
                mnuePageBookMark.IsEnabled = false;
                mnuePageRead.IsEnabled = false;
                mnuePageSearhIrab.IsEnabled = false;
                mnuePageSearhMojam.IsEnabled = false;
                mnuePageSearhTranslation.IsEnabled = false;
                mnuePageSearhMajaz.IsEnabled = false;
                mnuePageSearhRoots.IsEnabled = false;
                mnuePageSearhWordExactly.IsEnabled = false;
                mnuePageSearhWordNonMshkl.IsEnabled = false;
                mnuePageSearhWordNonMshklAlif.IsEnabled = false;
                mnuePageSearhExactly.IsEnabled = false;
                mnuePageSearhExactlyNonMshkl.IsEnabled = false;
                mnuePageSimilar.IsEnabled = false;
                mnueCorpus.IsEnabled = false;
                mnuePageSearhSahre.IsEnabled = false;

            }
        }
        /// <summary>
        /// Hides the stop button and closes the wave output through CloseWaveOut with an empty
        /// argument. Either catch logs the error under the same source name.
        /// </summary>
        private void btnPageStopSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnPageStopSound.Visibility = System.Windows.Visibility.Hidden;
                try
                {
                    CloseWaveOut("");
                }
                catch (Exception ex)
                {
                    Settings.setLog("MainPage btnPageStopSound_Click", ex, Settings.LogTypes.ERROR);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage btnPageStopSound_Click", ex, Settings.LogTypes.ERROR);
            }

        }

         


        private void btnPagePlaySound_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Picking a verse navigates at once, but not during the first open and not while fillAyah
        /// is rebuilding the list.
        /// </summary>
        private void cmbAyah_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((!_firstOpen) && _MustLoadData)
            {
                btnPageGo_Click(null, null);
            }
        }

        /// <summary>
        /// Runs the search chosen in cmbSearch on the text in txtSearch. An item whose Content
        /// contains the prefix text checked below goes to OpenPageSearhMojamItem. Other items
        /// dispatch on Tag: "1" to OpenPageSearhRoots, "2" to OpenPageSearhWordExactly, "3" and "4"
        /// to the two word variants, "5" to OpenPageSearh, "6" to OpenPageSearhExactly, "10" to
        /// OpenPageSearhAdvance, and any Tag containing "Mojam" to OpenPageSearhMojamItem.
        /// </summary>
        private void cmbSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem selectedItem = (ComboBoxItem)cmbSearch.SelectedItem;
                if (selectedItem != null)
                {
                    if (selectedItem.Content.ToString().Contains("المعنى في المعجم/"))
                    {
                        // This branch runs even when txtSearch is empty. It uses the raw trimmed
                        // text, parses the Tag as an int and removes the prefix from the caption.
                        OpenPageSearhMojamItem(txtSearch.Text.Trim(), int.Parse(selectedItem.Tag.ToString()), selectedItem.Content.ToString().Replace("المعنى في المعجم/", ""));

                    }
                    else
                    {
                        // The normalised text keeps Arabic characters only and maps the four alif
                        // variants in the Replace calls to plain alif. It feeds tags 3, 4 and 5
                        // and the Mojam tags, while the other tags get the raw trimmed text.
                        string textSearh = GeneralFunctions.getArabicCharsOnly(txtSearch.Text.Trim()).Replace("أ", "ا").Replace("إ", "ا").Replace("ٱ", "ا").Replace("آ", "ا");

                        // The empty check uses the raw text. Input with no Arabic characters
                        // therefore still searches with an empty normalised string for the tags
                        // that use it.
                        if (txtSearch.Text.Trim().Length == 0)
                        {
                            return;

                        }

                        if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "1"))
                        {
                            OpenPageSearhRoots(txtSearch.Text.Trim());
                        }
                        else if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "2"))
                        {
                            OpenPageSearhWordExactly(txtSearch.Text.Trim());
                        }
                        else if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "3"))
                        {
                            OpenPageSearhWordNonMshkl(textSearh);
                        }
                        else if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "4"))
                        {
                            OpenPageSearhWordNonMshklAlif(textSearh);
                        }
                        else if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "5"))
                        {
                            OpenPageSearh(textSearh);
                        }
                        else if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "6"))
                        {
                            OpenPageSearhExactly(txtSearch.Text.Trim());
                        }
                        else if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString().Contains("Mojam")))
                        {
                            // For a Tag such as "Mojam3", the number passed is 3, and the caption
                            // has that word removed.
                            OpenPageSearhMojamItem(textSearh, int.Parse(selectedItem.Tag.ToString().Replace("Mojam", "")), selectedItem.Content.ToString().Replace("معجم", ""));
                        }
                        else if ((((ComboBoxItem)cmbSearch.SelectedItem).Tag.ToString() == "10"))
                        {
                            OpenPageSearhAdvance(txtSearch.Text.Trim());
                        }
                    }


                }
            }
            catch (Exception exp)
            {
            }
        }
    }
}
