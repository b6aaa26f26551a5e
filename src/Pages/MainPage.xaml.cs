/*
 * Code-behind for a WPF page that shows sura and ayah text, searches it, looks up a double-clicked
 * word and plays a recitation. When the main grid first loads, a BackgroundWorker starts. Its work
 * is marshalled back to the UI thread: it shows the loader, runs the fill methods, selects a sura
 * and ayah, calls fillPageData for page 1 when no page number is set, and clears _firstOpen so
 * later loads skip all of this. Searches come from the search button, a double-clicked word or
 * OpenPageSearh. Each sets the searched string and type, then calls previewData, and a result of 0
 * shows a not-found message. Playback takes a sura's mp3 file and a start and end time from the
 * timings table, swaps that row's play and stop buttons, and remembers its grid so CloseWaveOut
 * can restore the buttons when playback stops or ends. Most handlers swallow or log their
 * exceptions, so a failure usually just leaves the page as it was.
 */
using MahApps.Metro.Controls.Dialogs;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using QuranApp.Utilities.SoundsControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QuranApp.Entities;
using Color = System.Windows.Media.Color;
using QuranApp.Controls;
using System.Web;
using System.Net;
using MahApps.Metro.Controls;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Main model, built from "DataDirectory" in the constructor; the word lookup queries its
        /// RasmSet and playback queries its timings_.
        /// </summary>
        private sqliteDBModel db;
        /// <summary>
        /// Second model, built from "DataDirectoryUser" in the constructor.
        /// </summary>
        private sqliteDBModel dbUser;
        private bool IsRasmGridActive;
        private bool IsTranslationListMenuFilled;
        private int firstSuraPage;
        private int LastSuraPage;
        private int firstAyahPage;
        private int LastAyahPage;
        private long ColoredSurahId;
        private long ColoredAyahId;
        /// <summary>
        /// Started from MainGrid_Loaded; its three handlers are attached there just before the
        /// single RunWorkerAsync call.
        /// </summary>
        private BackgroundWorker workerOnLoad = new BackgroundWorker();
        private readonly TouchKeyboardProvider _touchKeyboardProvider = new TouchKeyboardProvider();
        /// <summary>
        /// True until the first-load work has run; MainGrid_Loaded, workerOnLoad_DoWork and the
        /// constructor's gesture setup all check it.
        /// </summary>
        bool _firstOpen = true;
        bool _MustLoadData = true;
        /// <summary>
        /// Bound to Ctrl+Left in the constructor; the next-page handler receives a null sender and
        /// null args, so it cannot rely on them.
        /// </summary>
        private void keyCmndNextExecuted(object sender, ExecutedRoutedEventArgs e)
        {
             btnQuranPageNext_Click(null, null);
        }
        /// <summary>
        /// Bound to Ctrl+Right, so on this page Right goes to the previous page and Left to the
        /// next.
        /// </summary>
        private void keyCmndPrevExecuted(object sender, ExecutedRoutedEventArgs e)
        {
             btnQuranPagePrev_Click(null, null);
        }
        /// <summary>
        /// Bound to Ctrl+C; the copy menu handler is called with null arguments as well.
        /// </summary>
        private void keyCmndCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            mnuePageCopy_Click(null, null);
        }
        public string _searchedStr { get; set; }
        public int _searchedType { get; set; }
        public int _CurrentPageNo { get; set; }
        public int _CurrentPageNoDownload { get; set; }
        public long _CurrentSuraNo { get; set; }
        public long _CurrentAyahNo { get; set; }
        private string FileDownloadPath = "";
        private WebClient client = new WebClient();
        private List<SurahAyahTemp> listSearch = new List<SurahAyahTemp>();

        /// <summary>
        /// Uses a synchronous Invoke at Background priority on the page's dispatcher, so it can be
        /// called from a worker thread; the caller waits until the UI thread has run the delegate.
        /// </summary>
        private void showLoader()
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                //global loader
                getMainWindow().showLoader(true);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Same as showLoader, except that any exception from finding the main window or hiding the
        /// loader is ignored.
        /// </summary>
        private void hideLoader()
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                //global loader
                try
                {
                    getMainWindow().showLoader(false);
                }
                catch (Exception ex) { }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        #region "Worker"
        /// <summary>
        /// Runs on the worker thread but does all UI work through Dispatcher.Invoke, which blocks
        /// until the UI thread has run each delegate. The first delegate shows the loader; the
        /// second runs the fills and the initial selection.
        /// </summary>
        private void workerOnLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                try
                {
                    // After a completed first load this returns at once, which also skips the
                    // final loader hide at the end of the method.
                    if (!_firstOpen) return;

                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        //global loader
                        getMainWindow().showLoader(true);
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        try
                        {
                            // fillSura runs before cmSura.SelectedValue is set below, since a
                            // value can only be selected once the combo holds it.
                            fillMojams();
                            fillTranslations();
                            fillMagazs();
                            fillIrabs();
                            fillSura();

                            // A preset sura and ayah are used only when both are non-zero;
                            // otherwise sura 1, ayah 1 is filled. The long values are cast to int
                            // for fillAyah.
                            if (_CurrentSuraNo != 0 && _CurrentAyahNo != 0)
                            {
                                cmSura.SelectedValue = _CurrentSuraNo.ToString();
                                fillAyah((int)_CurrentSuraNo, (int)_CurrentAyahNo);
                            }
                            else
                            {
                                fillAyah(1, 1);
                            }
                            // Only a page number of 0 (none set) leads to page 1 being filled
                            // here; with a preset page number no page is filled in this method.
                            if (_CurrentPageNo == 0)
                            {
                                // Not awaited; nothing in fillPageData waits, so the page is
                                // filled before the call returns.
                                fillPageData(1, 1, -1, true);
                            }
                            getMainWindow().showLoader(false);
                        }
                        catch (Exception ex)
                        {
                            // An error in any fill is logged and reported with an apology message
                            // box, and the fills after it in this block are skipped.
                            Settings.setLog("MainPage workerOnLoad_DoWork", ex, Settings.LogTypes.ERROR);
                            getMainWindow().showLoader(false);
                            System.Windows.MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية"
                                    , System.Windows.MessageBoxButton.OK);
                        }
                    }));

                    // Reached even when a fill call fails, because the inner catch handles it;
                    // only an exception from Invoke itself leaves _firstOpen true.
                    _firstOpen = false;
                }
                catch (Exception ex)
                {
                    getMainWindow().showLoader(false);
                    MetroDialogSettings customDialog = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "إغلاق",
                        AnimateShow = true,
                        AnimateHide = false
                    };
                    ;
                    System.Windows.MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية"
                            , System.Windows.MessageBoxButton.OK);
                    getMainWindow().showLoader(false);
                    Settings.setLog("MainPage workerOnLoad_DoWork", ex, Settings.LogTypes.ERROR);
                }
            }
            catch (Exception ex) {}
            
        
    // Runs after the first load, whether it succeeded or failed, but not after the early return;
    // any error while hiding is ignored.
    try
            {
                getMainWindow().showLoader(false);
            }
            catch (Exception ex) { }
  }
        private void workerOnLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        private void workerOnLoad_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Sets up the two database models, the keyboard gestures, the searchable pickers and the
        /// initial state of switchDifferenceQuranDrawing.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            
            if (db == null) db = new sqliteDBModel(@"DataDirectory");
            if (dbUser == null) dbUser = new sqliteDBModel(@"DataDirectoryUser");
            if (_firstOpen == true)
            {

                // The gestures are added to the commands' existing InputGestures collections; the
                // _firstOpen check guards this block.
                keyCmndNext.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Control));
                keyCmndPrev.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Control));
                keyCmndCopy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            }
            // cmSura is made searchable with cmbAyah passed as its partner; cmbAyah is made
            // searchable on its own.
            cmSura.MakeComboBoxSearchable(cmbAyah);
            cmbAyah.MakeComboBoxSearchable();
            // Setting 13 stored as "0" turns the switch off; any other value, or a missing setting
            // (null), turns it on.
            TableSettings TS = Settings.getSettingByID(13);
            if (TS != null && TS.Value == "0")
            {
                switchDifferenceQuranDrawing.IsChecked = false;
            }
            else
            {
                switchDifferenceQuranDrawing.IsChecked =true;
            }
        }
        /// <summary>
        /// The height cap uses the grid's ActualHeight at load time; this handler does not
        /// recompute it when the grid is later resized.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            txtQuranPage.MaxHeight = MainGrid.ActualHeight-156;
            GetMainWindow().scrollToTop();
        }
        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Once the first load has run (or while it runs) the worker is not started again, so
            // the handlers are added once.
            if (!_firstOpen || workerOnLoad.IsBusy) return;
            workerOnLoad.DoWork += new DoWorkEventHandler(this.workerOnLoad_DoWork);
            workerOnLoad.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.workerOnLoad_RunWorkerCompleted);
            workerOnLoad.ProgressChanged += new ProgressChangedEventHandler(this.workerOnLoad_ProgressChanged);
            workerOnLoad.RunWorkerAsync();
        }
        /// <summary>
        /// Casts the nearest MetroWindow ancestor to MainWindow; the cast throws
        /// InvalidCastException when that ancestor is a different MetroWindow type.
        /// </summary>
        private MainWindow getMainWindow()
        {
            return (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);
        }
        #region "Rasm"
        /// <summary>
        /// Only a double left-click acts: it searches for the Rasm entry of the clicked word run
        /// and previews its occurrences.
        /// </summary>
        private void runRasm_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                try
                {
                    // The Tag holds "sura##ayah##word", so "2##255##3" gives sura 2, ayah 255,
                    // word 3. A Tag with fewer than three parts or a non-numeric part throws, and
                    // the catch makes the click do nothing.
                    var TagId = ((Run)sender).Tag.ToString();
                     int Sura_ID = int.Parse(TagId.Split(new string[] { "##" }, StringSplitOptions.None)[0]) ;
                    int Ayah_ID = int.Parse(TagId.Split(new string[] { "##" }, StringSplitOptions.None)[1]) ;
                    int Word_ID = int.Parse(TagId.Split(new string[] { "##" }, StringSplitOptions.None)[2]) ;
                    // When no row matches, DefaultIfEmpty yields null, so reading rs.ArabicWord
                    // throws and the empty catch ends the handler silently.
                    Rasm rs = db.RasmSet.Where(r => r.Sura_ID== Sura_ID && r.Ayah_ID == Ayah_ID && r.Word_ID == Word_ID).DefaultIfEmpty().FirstOrDefault<Rasm>();
                    MetroAnimatedTabControl mainTabs = (MetroAnimatedTabControl)GeneralFunctions.FindParent<MetroWindow>(this).FindName("mainTabs");
                    MetroTabItem tmpTabItem = new MetroTabItem();
                    System.Windows.Controls.Frame myframe = new System.Windows.Controls.Frame();
                    myframe.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    myframe.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                    myframe.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    myframe.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
                    this.searchedStr = rs.ArabicWord;
                    this.searchedType = (int)GeneralFunctions.PageSearchType.RasmSearch;
                    // When previewData returns 0, the not-found message is shown and the event is
                    // left unhandled; only a successful preview marks the double-click handled.
                    if (previewData(rs.OccID) == 0)
                    {
                        openNoFoundDataMsg(0);
                        return;
                    }
                    e.Handled = true;
                }
                catch (Exception ex) { }
            }
        }
        #endregion
        #region "QuranPageFunctions"
        /// <summary>
        /// Brings a given inline into view first. Then non-positive ids scroll the page to the top;
        /// otherwise the first run tagged with that sura and ayah gets the focus and is brought
        /// into view.
        /// </summary>
        private void GoToAyah(int SuraID, int AyahID, Inline selected = null)
        {
            try
            {
                if (selected != null)
                {
                    DoEvents();
                    selected.BringIntoView();
                }
                if (SuraID <= 0 || AyahID <= 0)
                {
                    txtQuranPage.ScrollToHome();
                    return;
                }
                // The scan stops at the first run whose Tag matches, "sura##ayah" or, in the word
                // view, "sura##ayah##word". Blocks that are not paragraphs and inlines that are not
                // runs throw and are skipped by the inner catches; runs without a Tag, such as the
                // blank separator lines, do not match.
                foreach (Block block in txtQuranPage.Document.Blocks)
                {
                    try
                    {
                        foreach (Inline inline in ((Paragraph)block).Inlines)
                        {
                            try
                            {
                                Run run = (Run)inline;
                                // For sura 2, ayah 25 the prefix is "2##25##". Appending "##" to
                                // the Tag lets "2##25" and "2##25##4" match, while "2##255" (which
                                // becomes "2##255##") does not.
                                if ((run.Tag + "##").StartsWith(SuraID + "##" + AyahID + "##"))
                                {
                                    selected = run;
                                    Keyboard.Focus(txtQuranPage);
                                    DoEvents();
                                    selected.BringIntoView();
                                    return;
                                }
                            }
                            catch (Exception ex) { }
                        }
                    }
                    catch (Exception ex) { }
                }
            }
            catch (Exception ex) { }
        }
        #endregion
        #region "Searching"
        /// <summary>
        /// async void: exceptions after the await are still caught by this try, and the empty catch
        /// drops them.
        /// </summary>
        private async void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
          txtSearchPopup.IsOpen = false;
            try
            {
                // The first search mode is handled here.
                if (cmbSearch.SelectedIndex == 0)
                {
                    // The text is checked first, so lblWordsCount is parsed only when there is
                    // text. A words count of 0 is treated like empty text, and a non-numeric label
                    // throws, so the click then does nothing.
                    if (txtSearch.Text == "" || int.Parse(lblWordsCount.Content.ToString()) == 0)
                    {
                        // Task.Run only moves to the thread pool to Invoke back onto the UI
                        // thread; the four counters are zero by the time the await completes.
                        await Task.Run(() =>
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                lblWordsCount.Content = 0;
                                lblLettersCount.Content = 0;
                                lblLettersWeightCount.Content = 0;
                                lblLettersWeightCount19.Content = 0;
                            }));
                        });
                    }
                    else
                    {
                        // Sort order, both grids and both switches are reset before previewData
                        // runs, so each search starts from the first sort order with empty grids
                        // and both switches on.
                        cmbSort.SelectedIndex = 0;
                        dataGrid.ItemsSource = null;
                        dataGridRasm.ItemsSource = null;
                        switchFullSura.IsChecked = true;
                        switchDifferenceQuranDrawing.IsChecked = true;
                        searchedStr = txtSearch.Text.Trim();
                        searchedType = 0;
                        if (previewData() == 0) openNoFoundDataMsg(0);
                        event_brefore_esno = 1;
                        event_brefore_esno_isEdit = 0;
                    }
                }
                // Any other mode runs the type chosen in cmbSearch, as Enter in the search box does.
                else cmbSearch_SelectionChanged(null, null);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Searches for SearchText with the search-box type and passes -1 to previewData. A null
        /// SearchText throws at Trim, which the catch ignores.
        /// </summary>
        private void OpenPageSearh(string SearchText)
        {
            try
            {
                MetroAnimatedTabControl mainTabs = (MetroAnimatedTabControl)GeneralFunctions.FindParent<MetroWindow>(this).FindName("mainTabs");
                MetroTabItem tmpTabItem = new MetroTabItem();
                System.Windows.Controls.Frame myframe = new System.Windows.Controls.Frame();
                myframe.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                myframe.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                myframe.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                myframe.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;

                searchedStr = SearchText.Trim();
                searchedType = (int)GeneralFunctions.PageSearchType.SearchTextbox;
                if (previewData(-1) == 0) openNoFoundDataMsg(0);
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Clears the search box and the four counters, then shows an indeterminate progress dialog
        /// on the parent window and closes it once the awaited task finishes.
        /// </summary>
        private async void btnSearchReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSearch.Text = "";
                lblWordsCount.Content = 0;
                lblLettersCount.Content = 0;
                lblLettersWeightCount.Content = 0;
                lblLettersWeightCount19.Content = 0;
                var settings = new MetroDialogSettings()
                {
                    NegativeButtonText = "إلغاء",
                    AnimateShow = false,
                    AnimateHide = false
                };
                var controller = await DialogManager.ShowProgressAsync(TreeHelper.TryFindParent<MetroWindow>(this), "الرجاء الإنتظار ...", "يتم إحضار البيانات!",false,settings);
                controller.SetIndeterminate();
                try
                {
                    await Task.Run(() => {
                    });
                    await controller.CloseAsync();
                }
                catch (Exception exx)
                {
                    // The dialog is closed on the error path too, so an error from the awaited
                    // task does not leave it open, and the error is logged.
                    await controller.CloseAsync();
                    Settings.setLog("MainPage btnSearchReset_Click", exx, Settings.LogTypes.ERROR);
                }
                
            }
            catch (Exception ex)
            {
                MetroDialogSettings customDialog = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "إغلاق",
                    AnimateShow = true,
                    AnimateHide = false
                };
                ;
                System.Windows.MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية"
                        , System.Windows.MessageBoxButton.OK);
                Settings.setLog("MainPage btnSearchReset_Click", ex, Settings.LogTypes.ERROR);
            }
         
        }
        #endregion

        private MetroWindow metroWindow;
        /// <summary>
        /// Keeps at most one letter-weights popup: any previous one is closed before a new one is
        /// made, and the Closed handler clears the field so the next call starts fresh. The popup
        /// is owned by the page's window and centred on it.
        /// </summary>
        private MetroWindow GetMetroWindow()
        {
            if (metroWindow != null) metroWindow.Close();
            metroWindow = new MetroWindow
            {
                Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                FlowDirection = FlowDirection.RightToLeft,
                Title = "أوزان الحروف",
                Width = 400,
                Height = 350
            };

            metroWindow.Closed += (object o, EventArgs args) => {
                metroWindow = null;
            };
            return metroWindow;
        }
        /// <summary>
        /// Opens the popup without blocking. The glow brush is set as a resource reference, so it
        /// follows later changes to AccentColorBrush.
        /// </summary>
        private void btnSearchLetterWeight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MetroWindow popup = GetMetroWindow();

                var frame = new System.Windows.Controls.Frame();
                frame.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                frame.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                frame.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                frame.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
                frame.Navigate(new Uri("Pages/WeightsLettersPage.xaml", UriKind.RelativeOrAbsolute));
                popup.Content = frame;
                popup.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                popup.Show();
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage btnSearchLetterWeight_Click", ex, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// An empty font name or a size of 0 falls back to the Settings values, so 0 can never be
        /// used as a real size. The family is resolved against the application pack URI, so
        /// SystemFont names a font inside the app's resources.
        /// </summary>
        public void FillFonts(string SystemFont = "", double SystemFontSize = 0)
        {
            try
            {
                if (SystemFont == "") SystemFont =(new Settings()).SystemFont;
                if (SystemFontSize == 0) SystemFontSize = (new Settings()).SystemFontSize;

                FontFamily fontFamilyMine = new FontFamily(new Uri("pack://application:,,,/"), SystemFont);
                SystemFont = "pack://application:,,," + (new Settings()).SystemFont;
                txtSelectedAyah.FontFamily = fontFamilyMine; txtSelectedAyah.FontSize = SystemFontSize;
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage FillFonts", ex, Settings.LogTypes.ERROR);
            }
        }
        #region "SoundPlayer"
        /// <summary>
        /// Stops playback through CloseWaveOut, which also restores the buttons of the row that was
        /// playing.
        /// </summary>
        private void btnStopSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button tmpButton = (Button)sender;

                DataGridRow r = GeneralFunctions.FindParent<DataGridRow>(tmpButton);
                Grid g = GeneralFunctions.FindParent<Grid>(tmpButton);
                try
                {
                    CloseWaveOut();
                }
                catch (Exception ex)
                {
                    Settings.setLog("MainPage btnStopSound_Click", ex, Settings.LogTypes.ERROR);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage btnStopSound_Click", ex, Settings.LogTypes.ERROR);
            }
        }
        private void btnPlaySound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isHeaderGroup = false;
                // A data row's DataContext is a SurahAyahTemp. A group header's DataContext is a
                // CollectionViewGroup, whose first item supplies the sura, and the header case
                // then plays the whole group.
                SurahAyahTemp verse= (sender as FrameworkElement).DataContext as SurahAyahTemp;
                if (verse == null)
                {
                    verse = ((sender as FrameworkElement).DataContext as CollectionViewGroup).Items[0] as SurahAyahTemp;
                    isHeaderGroup = true;
                }

             

                var AssemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // Example: sura 2 gives Sounds\01\002.mp3 under the base directory; the "01"
                // folder is fixed in this line.
                var SoundPath = AppDomain.CurrentDomain.BaseDirectory + "Sounds\\" + "01" + "\\" + verse.Sura_ID.ToString("000") + ".mp3";
                Settings.setLog("sound path: " + SoundPath, null, Settings.LogTypes.INFO);
                ayahIdReaded = (int)verse.Ayah_ID;
                SuraIdReaded = (int)verse.Sura_ID;
                var isFileExists = File.Exists(SoundPath);

                // For a row, the first two timing rows of the sura at or after the verse give the
                // start and end, so verse 5 plays from row 5's time to row 6's. For a header, the
                // rows numbered 1 and 999 are taken, ordered with 1 first.
                var timings = db.timings_.Where(r => (r.sura == verse.Sura_ID && r.ayah >= verse.Ayah_ID && isHeaderGroup==false) 
                || (r.sura == verse.Sura_ID && (r.ayah== 1 || r.ayah == 999) && isHeaderGroup == true))
                    .OrderBy(r => r.ayah).Take(2).ToList();
                Button btnPlaySound = (Button)sender;

                DataGridRow row = GeneralFunctions.FindParent<DataGridRow>(btnPlaySound);
                Grid g = GeneralFunctions.FindParent<Grid>(btnPlaySound);
                // The current sound is stopped before the new one plays. With fewer than two
                // timing rows, the index throws after this stop, so the error is logged and
                // nothing new plays.
                CloseWaveOut();
                Sounds.PlaySound(SoundPath, timings[0].time, timings[1].time, (f) => EndSound(f));
                // Play is hidden and the stop button in the same grid is shown; playingSoundGrid
                // lets CloseWaveOut undo this later.
                btnPlaySound.Visibility = Visibility.Collapsed;
                var stopButton = (Button)g.FindName("btnStopSound");
                stopButton.Visibility = Visibility.Visible;
                playingSoundGrid = g;
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage btnPlaySound_Click", ex, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// Callback given to Sounds.PlaySound. Invoke runs CloseWaveOut on the page's UI thread
        /// whichever thread makes the call, and input is passed on unchanged. The return value is
        /// always 1.
        /// </summary>
        public int EndSound(string input)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    CloseWaveOut(input);
                });
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage EndSound", ex, Settings.LogTypes.ERROR);
            }
            return 1;
        }
        /// <summary>
        /// Only the value "stopped" skips Sounds.StopSound; the default empty value, used by the
        /// play and stop buttons, stops the player first. The page-level stop button is hidden in
        /// both cases.
        /// </summary>
        private void CloseWaveOut(string value="")
        {
            try
            {
                if (value!="stopped")
                {
                    Sounds.StopSound();
                }
                btnPageStopSound.Visibility = Visibility.Collapsed;
                // The row (or sura header) that was playing gets its play button back.
                if (playingSoundGrid != null)
                {
                    ((Button)playingSoundGrid.FindName("btnPlaySound")).Visibility = Visibility.Visible;
                    ((Button)playingSoundGrid.FindName("btnStopSound")).Visibility = Visibility.Collapsed;
                    // Clearing the grid means a second call, such as the end callback after a
                    // manual stop, leaves the row's buttons alone.
                    playingSoundGrid = null;
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage CloseWaveOut", ex, Settings.LogTypes.ERROR);
            }
        }
        #endregion
        #region "ChangeSelectionText"
        /// <summary>
        /// Set true by a selection change in txtSelectedAyah and reset on the next mouse-up. The
        /// preview handler still resets it when a control has marked the bubbling MouseUp handled.
        /// </summary>
        private bool isChangeSelectionTXtAyah = false;
        private void txtSelectedAyah_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                isChangeSelectionTXtAyah = true;
            }
            catch (Exception ex) { }
        }
        private void txtSelectedAyah_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isChangeSelectionTXtAyah = false;
        }
        private void txtSelectedAyah_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            isChangeSelectionTXtAyah = false;
        }
        #endregion
        #region "Global"
        private bool isTryGetSwitchKeybooard = false;
        /// <summary>
        /// ayahIdReaded and SuraIdReaded hold the verse whose playback last started; CloseWaveOut
        /// does not reset them.
        /// </summary>
        private int ayahIdReaded = 0;
        /// <summary>
        /// Grid of the row or header whose play button is hidden while its sound plays;
        /// CloseWaveOut sets it back to null.
        /// </summary>
        private Grid playingSoundGrid;
        private int SuraIdReaded = 0;
        private List<string> GetUniqueWordsArabicWord = null;
        private List<string> GetUniqueWordsArabicWordNMAlif = null;
        private List<string> GetUniqueWordsRoot = null;
        private int SelectionRowsWordsCount = 0;
        private int SelectionRowsletterCount = 0;
        private int SelectionRowsletterValues = 0;

        private bool isChangeSelectionText = false;
        private bool isChangeSelectionGrid = false;
        private int SelectionRowsWordsCountSearch = 0;
        private int SelectionRowsletterCountSearch = 0;
        private int SelectionRowsletterValuesSearch = 0;
        private bool isChangeSelectionTextSearch = false;
        // Set after a search from the search box; nothing reads them.
        private int event_brefore_esno = 0;
        private int event_brefore_esno_isEdit = 0;
        // The control that had the keyboard focus when the page was drawn gets it back afterwards.
        private UIElement focusedControl;
        // The scroll offset of the highlighted verse on the drawn page.
        private int countVirtualSpace = 0;
        #endregion
    }
}
