/*
 * Lists verses joined with their sura names from the SQLite model in a grid grouped by Sura_ID,
 * filtered either by text inside Ayah_Text_2 or by a word root, with the query run on a worker
 * thread behind a progress dialog. Selecting rows copies their text into txtSelectedAyah, with
 * search matches in red, and stores letter and value sums. Releasing the mouse or a key then fills
 * the word, letter and weight labels for the selection or the whole box. Each row can play its
 * sura's mp3 between two timing marks, one playback at a time, through page-owned reader fields
 * that CloseWaveOut releases. The page also opens a letter-weights window and shows or hides the
 * touch keyboard.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NAudio.Wave;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

#endregion

namespace QuranApp.Pages
{
    /// <summary>
    ///     Interaction logic for Page1.xaml
    /// </summary>
    public partial class Page1 : Page
    {
        #region Clases

        /// <summary>
        /// Shows, hides and reports the state of the touch keyboard for the keyboard button and the
        /// search-box focus handler.
        /// </summary>
        private readonly TouchKeyboardProvider _touchKeyboardProvider = new TouchKeyboardProvider();
        /// <summary>
        /// Entity Framework model that both fill methods query, and that btnPlaySound_Click reads
        /// timing rows from.
        /// </summary>
        private sqliteDBModel db;
        private MetroWindow metroWindow;
        private IWavePlayer waveOutDevice;
        /// <summary>
        /// File reader for the mp3 now playing; null when nothing plays. CloseWaveOut disposes it
        /// before a new one is opened.
        /// </summary>
        private AudioFileReader audioFileReader;
        /// <summary>
        /// Output device for the current playback; it is created, disposed and set back to null
        /// alongside audioFileReader.
        /// </summary>
        private WaveOutEvent waveOutEventObj;

        #endregion

        /// <summary>
        /// Builds the XAML controls first so that the handlers and fill methods can use them, then
        /// opens the database model once for the page's lifetime.
        /// </summary>
        public Page1()
        {
            InitializeComponent();

            if (db == null)
            {
                db = new sqliteDBModel("DataDirectory");
            }
        }

        /// <summary>
        /// Text that fillSelectionRows highlights in red; fillData sets it to the trimmed search
        /// text, and fillDataRoot sets it to an empty string so nothing is marked.
        /// </summary>
        public string _searchedStr { get; set; }
        /// <summary>
        /// Both fill methods set this to 1, and fillSelectionRows only builds the text box content
        /// when the value is 1.
        /// </summary>
        public int _searchedType { get; set; }

        #region Window

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the first load with the search box as it stands, which is usually empty, so that
        /// fillData lists every verse. A failure before or while showing the progress dialog is
        /// logged and reported in an Arabic message box. A failure inside fillData only closes the
        /// dialog.
        /// </summary>
        private async void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Zeroes the four statistics labels so that figures from an earlier selection do
                // not stay shown against a new list.
                lblWordsCount.Content = 0;
                lblLettersCount.Content = 0;
                lblLettersWeightCount.Content = 0;
                lblLettersWeightCount19.Content = 0;

                var dialogSettings =
                    new MetroDialogSettings {NegativeButtonText = "إلغاء", AnimateShow = false, AnimateHide = false};
                // Shows a progress dialog with no cancel button and no animation, on the
                // MetroWindow that hosts this page, and puts it into indeterminate mode because
                // fillData reports no progress.
                var controller =
                    await
                        DialogManager.ShowProgressAsync(this.TryFindParent<MetroWindow>(), "الرجاء الإنتظار ...",
                            "يتم إحضار البيانات!", false, settings: dialogSettings);
                controller.SetIndeterminate();
                try
                {
                    // The dialog closes once fillData has filled the grid. ConfigureAwait(false)
                    // lets CloseAsync continue off the UI thread.
                    await Task.Run(() => fillData()).ConfigureAwait(false);
                    await controller.CloseAsync();
                }
                catch (Exception)
                {
                    await controller.CloseAsync();
                }
            }
            catch (Exception ex)
            {
                var mySettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "إغلاق",
                    AnimateShow = true,
                    AnimateHide = false
                };
                await
                    DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), "خطأ!",
                        "نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", MessageDialogStyle.Affirmative,
                        mySettings);
                Settings.setLog("Page1 MainGrid_Loaded", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Strips every character outside the kept set: the Arabic letter ranges U+0621–U+063A and
        /// U+0641–U+064A, the space, U+0671–U+0673 and U+0676. Inside the brackets only the first ^
        /// negates, so the later ^ signs and the commas are literal members and are kept as well.
        /// Diacritic marks from U+064B onward fall outside every range and are removed.
        /// </summary>
        private string getArabicCharsOnly(string str)
        {
            var rgx = new Regex("[^\u0621-\u063A,^\u0641-\u064A,^\u0020,^\u0671-\u0673,^\u0676]");
            return rgx.Replace(str, string.Empty);
        }

        /// <summary>
        /// Returns true when any character of the input belongs to the same set as
        /// getArabicCharsOnly keeps, including the comma. fillSelectionRows passes one character at
        /// a time, so here the method works as a test of whether that character is a base letter or
        /// a space rather than a mark.
        /// </summary>
        private bool isArabicCharsOnly(string str)
        {
            var rgx = new Regex("[\u0621-\u063A,\u0641-\u064A,\u0020,\u0671-\u0673,\u0676]");
            return rgx.IsMatch(str);
        }

        /// <summary>
        /// Loads the verses whose Ayah_Text_2 contains the search text, or every verse when the box
        /// is empty, then binds them to the grid grouped by sura. It runs from Task.Run, so every
        /// control access goes through Dispatcher.Invoke. It always returns 0, and exceptions are
        /// logged rather than rethrown.
        /// </summary>
        private async Task<int> fillData()
        {
            try
            {
                // ReSharper disable once RedundantAssignment
                var searchStr = "";
                var SystemFont = new Settings().SystemFont;
                var SystemFontSize = new Settings().SystemFontSize;

                // Invoke is synchronous, so searchStr is already set from the text box when the
                // query below captures it. Building the query before this call would search for an
                // empty string and return every verse.
                Dispatcher.Invoke(() =>
                {
                    FillFonts(SystemFont, SystemFontSize);

                    txtSelectedAyah.Document.Blocks.Clear();
                    searchStr = txtSearch.Text.Trim();
                    _searchedStr = searchStr;
                    _searchedType = 1;
                });

                List<SurahAyahTemp> list;
                // The font name and size are copied into each row so that the row template can
                // bind to them. When searchStr is empty, the first condition is true for every row
                // and no filtering takes place.
                list = await (from su in db.Suras
                              join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                              where searchStr.Length == 0 || ay.Ayah_Text_2.Contains(searchStr)
                              select new SurahAyahTemp
                              {
                                  Sura_ID = su.Sura_ID,
                                  Sura_Name_Ar = su.Sura_Name_Ar,
                                  Sura_Name_En = su.Sura_Name_En,
                                  Ayah_ID = ay.Ayah_ID,
                                  Ayah_Text = ay.Ayah_Text,
                                  Ayah_Text_2 = ay.Ayah_Text_2,
                                  Ayah_Words_Count = ay.Ayah_Words_Count,
                                  Ayah_Letter_Count = ay.Ayah_Letter_Count,
                                  Ayah_Words_Values = ay.Ayah_Words_Values,
                                  SystemFontStyle = SystemFont,
                                  SystemFontSizeStyle = SystemFontSize
                              }).ToListAsync();

                // The PropertyGroupDescription on Sura_ID gives the grid one group per sura.
                // btnPlaySound_Click relies on this when a button's DataContext is a
                // CollectionViewGroup.
                var Sura_Group = new ListCollectionView(list.ToList());

                Sura_Group.GroupDescriptions.Add(
                    new PropertyGroupDescription("Sura_ID"));

                Dispatcher.Invoke(() =>
                {
                    // Items.Clear throws InvalidOperationException while ItemsSource is in use,
                    // which is the case on every call after the first; the empty catch absorbs it
                    // before the new view is assigned.
                    try
                    {
                        dataGrid.Items.Clear();
                    }
                    catch
                    {
                    }
                    dataGrid.ItemsSource = Sura_Group;
                    dataGrid.UnselectAll();
                    FillInfoAll(list);
                });
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 fillData", ex, Settings.LogTypes.ERROR);
            }

            return 0;
        }

        /// <summary>
        /// The verses that hold a word of the typed root, as the reading page's root search finds
        /// them. The selection box shows the chosen verses without highlights (_searchedStr empty).
        /// </summary>
        private async Task<int> fillDataRoot()
        {
            try
            {
                var searchStr = "";
                var SystemFont = new Settings().SystemFont;
                var SystemFontSize = new Settings().SystemFontSize;

                Dispatcher.Invoke(() =>
                {
                    FillFonts(SystemFont, SystemFontSize);

                    txtSelectedAyah.Document.Blocks.Clear();
                    searchStr = txtSearch.Text.Trim();
                    _searchedStr = "";
                    _searchedType = 1;
                });

                // The composite key joins each verse to its words. A verse that holds several
                // words of the root yields one row per word, and Distinct folds those rows back
                // into one per verse.
                List<SurahAyahTemp> list = await (from su in db.Suras
                                                  join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                                                  join ayw in db.Ayah_Words on new { ay.Sura_ID, ay.Ayah_ID } equals new { ayw.Sura_ID, ayw.Ayah_ID }
                                                  where ayw.Word_Root == searchStr
                                                  select new SurahAyahTemp
                                                  {
                                                      Sura_ID = su.Sura_ID,
                                                      Sura_Name_Ar = su.Sura_Name_Ar,
                                                      Sura_Name_En = su.Sura_Name_En,
                                                      Ayah_ID = ay.Ayah_ID,
                                                      Ayah_Text = ay.Ayah_Text,
                                                      Ayah_Text_2 = ay.Ayah_Text_2,
                                                      Ayah_Words_Count = ay.Ayah_Words_Count,
                                                      Ayah_Letter_Count = ay.Ayah_Letter_Count,
                                                      Ayah_Words_Values = ay.Ayah_Words_Values,
                                                      SystemFontStyle = SystemFont,
                                                      SystemFontSizeStyle = SystemFontSize
                                                  }).Distinct().ToListAsync();
                // Sorts in memory by sura and then verse, because the query after Distinct carries
                // no ordering of its own.
                list = list.OrderBy(r => r.Sura_ID).ThenBy(r => r.Ayah_ID).ToList();

                var Sura_Group = new ListCollectionView(list);
                Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));

                Dispatcher.Invoke(() =>
                {
                    dataGrid.ItemsSource = Sura_Group;
                    dataGrid.UnselectAll();
                    FillInfoAll(list);
                });
                // Unlike fillData, this returns the number of verses found; it returns 0 when an
                // exception was logged.
                return list.Count;
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 fillDataRoot", ex, Settings.LogTypes.ERROR);
            }

            return 0;
        }

        #endregion

        /// <summary>
        /// Reruns fillData with the current search text behind the same progress dialog as the
        /// first load, after clearing the statistics labels.
        /// </summary>
        private async void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lblWordsCount.Content = 0;
                lblLettersCount.Content = 0;
                lblLettersWeightCount.Content = 0;
                lblLettersWeightCount19.Content = 0;

                var dialogSettings =
                    new MetroDialogSettings {NegativeButtonText = "إلغاء", AnimateShow = false, AnimateHide = false};
                var controller =
                    await
                        DialogManager.ShowProgressAsync(this.TryFindParent<MetroWindow>(), "الرجاء الإنتظار ...",
                            "يتم إحضار البيانات!", false, settings: dialogSettings);
                controller.SetIndeterminate();
                try
                {
                    await Task.Run(() => fillData());
                    await controller.CloseAsync();
                }
                catch (Exception)
                {
                    await controller.CloseAsync();
                }
            }

            catch (Exception ex)
            {
                var mySettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "إغلاق",
                    AnimateShow = true,
                    AnimateHide = false
                };
                await
                    DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), "خطأ!",
                        "نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", MessageDialogStyle.Affirmative,
                        mySettings);
                Settings.setLog("Page1 BtnSearch_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Restores the full list of verses by clearing the search box before fillData reads it.
        /// </summary>
        private async void btnSearchReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This must happen before fillData runs, because fillData reads txtSearch; with an
                // empty box its Length == 0 condition matches every verse.
                txtSearch.Text = "";
                lblWordsCount.Content = 0;
                lblLettersCount.Content = 0;
                lblLettersWeightCount.Content = 0;
                lblLettersWeightCount19.Content = 0;

                var dialogSettings =
                    new MetroDialogSettings {NegativeButtonText = "إلغاء", AnimateShow = false, AnimateHide = false};
                var controller =
                    await
                        DialogManager.ShowProgressAsync(this.TryFindParent<MetroWindow>(), "الرجاء الإنتظار ...",
                            "يتم إحضار البيانات!", false, settings: dialogSettings);
                controller.SetIndeterminate();
                try
                {
                    await Task.Run(() => fillData());
                    await controller.CloseAsync();
                }
                catch (Exception ex)
                {
                    await controller.CloseAsync();
                    Settings.setLog("Page1 btnSearchReset_Click", ex, Settings.LogTypes.ERROR);
                }
            }

            catch (Exception ex)
            {
                var mySettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "إغلاق",
                    AnimateShow = true,
                    AnimateHide = false
                };
                await
                    DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), "خطأ!",
                        "نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", MessageDialogStyle.Affirmative,
                        mySettings);
                Settings.setLog("Page1 btnSearchReset_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Same flow as the text search, but runs fillDataRoot, which matches the search text
        /// exactly against Word_Root instead of searching inside verse text.
        /// </summary>
        private async void btnSearchRoot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lblWordsCount.Content = 0;
                lblLettersCount.Content = 0;
                lblLettersWeightCount.Content = 0;
                lblLettersWeightCount19.Content = 0;

                var dialogSettings =
                    new MetroDialogSettings {NegativeButtonText = "إلغاء", AnimateShow = false, AnimateHide = false};
                var controller =
                    await
                        DialogManager.ShowProgressAsync(this.TryFindParent<MetroWindow>(), "الرجاء الإنتظار ...",
                            "يتم إحضار البيانات!", false, settings: dialogSettings);
                controller.SetIndeterminate();
                try
                {
                    await Task.Run(() => fillDataRoot());
                    await controller.CloseAsync();
                }
                catch (Exception ex)
                {
                    await controller.CloseAsync();
                    Settings.setLog("Page1 BtnSearchRoot_Click", ex, Settings.LogTypes.ERROR);
                }
            }

            catch (Exception ex)
            {
                var mySettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "إغلاق",
                    AnimateShow = true,
                    AnimateHide = false
                };
                await
                    DialogManager.ShowMessageAsync(this.TryFindParent<MetroWindow>(), "خطأ!",
                        "نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", MessageDialogStyle.Affirmative,
                        mySettings);
                Settings.setLog("Page1 BtnSearchRoot_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Keeps at most one letter-weights window. Any open one is closed before a new one is
        /// built, centred on the page's MetroWindow, laid out right to left, with a fixed size of
        /// 400 by 350.
        /// </summary>
        private MetroWindow GetMetroWindow()
        {
            if (metroWindow != null)
            {
                metroWindow.Close();
            }

            metroWindow = new MetroWindow
            {
                Owner = this.TryFindParent<MetroWindow>(),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                FlowDirection = FlowDirection.RightToLeft,
                Title = "أوزان الحروف",
                Width = 400,
                Height = 350
            };

            // Clears the field when the user closes the window, so the next call does not try to
            // close a window that is already gone.
            metroWindow.Closed += delegate { metroWindow = null; };
            return metroWindow;
        }

        /// <summary>
        /// Opens a new letter-weights window that hosts WeightsLettersPage in a Frame stretched to
        /// fill the whole window.
        /// </summary>
        private void btnSearchLetterWeight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var DrawMetroWindow = GetMetroWindow();

                var mainFrame = new Frame
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Stretch
                };
                // The Frame loads the page from the relative URI, so the XAML file has to stay at
                // Pages/WeightsLettersPage.xaml.
                mainFrame.Navigate(new Uri("Pages/WeightsLettersPage.xaml", UriKind.RelativeOrAbsolute));

                DrawMetroWindow.Content = mainFrame;
                // A resource reference, not a fixed brush, so the glow follows any later change to
                // AccentColorBrush.
                DrawMetroWindow.SetResourceReference(MetroWindow.GlowBrushProperty,
                    "AccentColorBrush");
                DrawMetroWindow.Show();
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 btnSearchLetterWeight_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Applies a font to the selection box, to the bound rows and to the TextBlocks in the grid
        /// that are already drawn. The default values "" and 0 mean that the matching value is read
        /// from Settings.
        /// </summary>
        public void FillFonts(string SystemFont = "", double SystemFontSize = 0)
        {
            try
            {
                if (SystemFont == "")
                {
                    SystemFont = new Settings().SystemFont;
                }

                if (SystemFontSize == 0)
                {
                    SystemFontSize = new Settings().SystemFontSize;
                }

                // The family is resolved against the application's pack root, so SystemFont must
                // be a family reference that is valid inside the application's resources.
                var _SystemFontStyle = new FontFamily(
                    new Uri("pack://application:,,,/"),
                    SystemFont);
                // Rows receive the pack-prefixed form of the font saved in Settings, whatever font
                // name was passed in. The text box and the drawn TextBlocks get the FontFamily
                // built from the parameter.
                SystemFont = @"pack://application:,,," + new Settings().SystemFont;

                txtSelectedAyah.FontFamily = _SystemFontStyle;
                txtSelectedAyah.FontSize = SystemFontSize;

                // The rows are only updated once a list is bound. On the first fillData call this
                // block is skipped, and the query sets the font on the new rows itself.
                if (dataGrid.ItemsSource != null)
                {
                    foreach (SurahAyahTemp item in dataGrid.ItemsSource)
                    {
                        item.SystemFontStyle = SystemFont;
                        item.SystemFontSizeStyle = SystemFontSize;
                    }

                    // Changing the bound items alone does not restyle TextBlocks that were already
                    // drawn, so each visible Grid_Ayah_Text is set directly.
                    foreach (var item in dataGrid.FindVisualChildren<TextBlock>().Where(r => r.Name == "Grid_Ayah_Text").ToList())
                    {
                        item.FontFamily = _SystemFontStyle;
                        item.FontSize = SystemFontSize;
                    }
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 FillFonts", ex, Settings.LogTypes.ERROR);
            }
        }

        private void FillInfoAll(List<SurahAyahTemp> list)
        {
        }

        #region Sound

        /// <summary>
        /// Stops any playback. CloseWaveOut also puts every visible row back to showing Play and
        /// hiding Stop.
        /// </summary>
        private void btnStopSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var myButton = (Button)sender;
                var dataGridRow = myButton.FindParent<DataGridRow>();
                var grid = myButton.FindParent<Grid>();

                try
                {
                    CloseWaveOut();
                }
                catch (Exception ex)
                {
                    Settings.setLog("Page1 btnStopSound_Click", ex, Settings.LogTypes.ERROR);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 btnStopSound_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Plays one verse, or a whole sura from a group header. The sura's mp3 is clipped between
        /// two timing rows whose time values are multiplied by 10,000 ticks, so they are treated as
        /// milliseconds. Any failure is logged, for example a missing file or fewer than two timing
        /// rows, where timings[1] throws.
        /// </summary>
        private void btnPlaySound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var isHeaderGroup = false;
                // A button inside a verse row has a SurahAyahTemp as its context. A button in a
                // group header has the CollectionViewGroup instead, and then its first verse
                // supplies the sura.
                var item = ((FrameworkElement)sender).DataContext as SurahAyahTemp;
                if (item == null)
                {
                    item =
                        (((FrameworkElement)sender).DataContext as CollectionViewGroup).Items[0] as SurahAyahTemp;
                    isHeaderGroup = true;
                }

                var mainFolderPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                var soundPath = AppDomain.CurrentDomain.BaseDirectory;
                soundPath += @"Sounds\01\";
                // The file name is the sura number padded to three digits; sura 2, for example,
                // gives Sounds\01\002.mp3 under the application's base folder.
                string newFileName = item.Sura_ID.ToString("000");
                string sFilePath = soundPath + newFileName + ".mp3";
                Settings.setLog("sound path: " + sFilePath, null, Settings.LogTypes.INFO);

                // For a verse, the two lowest rows with ayah >= Ayah_ID are the verse's own start
                // and the next mark; for verse 5 these are the rows for 5 and 6. For a header, the
                // rows chosen are those with ayah 1 or 999.
                var timings =
                    db.timings_.Where(
                        r =>
                        (r.sura == item.Sura_ID && r.ayah >= item.Ayah_ID && !isHeaderGroup) ||
                        (r.sura == item.Sura_ID && (r.ayah == 1 || r.ayah == 999) && isHeaderGroup))
                        .OrderBy(r => r.ayah)
                        .Take(2)
                        .ToList();

                var myButton = (Button)sender;
                var dataGridRow = myButton.FindParent<DataGridRow>();
                var grid = myButton.FindParent<Grid>();

                // Releases the previous reader and device and resets all buttons before the new
                // ones are opened, so only one playback exists and the button swap below is not
                // undone.
                CloseWaveOut();

                audioFileReader = new AudioFileReader(sFilePath);
                waveOutEventObj = new WaveOutEvent();

                // For example, a time of 1500 becomes 15,000,000 ticks, which is 1.5 seconds.
                // EndSound is handed to the reader as its end callback.
                var loop = new StartEndLoopReader(audioFileReader, TimeSpan.FromTicks(timings[0].time * 10000L), TimeSpan.FromTicks(timings[1].time * 10000L), false, EndSound);
                waveOutEventObj.Init(loop);

                waveOutEventObj.Play();

                // Swaps this row's Play button for the Stop button found by name inside the same
                // Grid.
                myButton.Visibility = Visibility.Hidden;
                ((Button)grid.FindName("btnStopSound")).Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 btnPlaySound_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Callback for the end of a clip. Dispatcher.Invoke runs CloseWaveOut on the UI thread
        /// whatever thread calls it, because CloseWaveOut changes grid buttons. The input and the
        /// returned 1 are not used here.
        /// </summary>
        public int EndSound(string input)
        {
            try
            {
                Dispatcher.Invoke(() => { CloseWaveOut(); });
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 EndSound", ex, Settings.LogTypes.ERROR);
            }

            return 1;
        }

        /// <summary>
        /// Disposes the current playback objects and sets each to null, then shows Play and hides
        /// Stop everywhere in the grid. Each step checks for null, so calling this with nothing
        /// playing is harmless.
        /// </summary>
        private void CloseWaveOut()
        {
            try
            {
                if (waveOutDevice != null)
                {
                    waveOutDevice.Stop();
                }

                if (waveOutDevice != null)
                {
                    waveOutDevice.Dispose();
                    waveOutDevice = null;
                }

                if (waveOutEventObj != null)
                {
                    waveOutEventObj.Dispose();
                    waveOutEventObj = null;
                }

                if (audioFileReader != null)
                {
                    audioFileReader.Dispose();
                    audioFileReader = null;
                }

                // First pass: for each item with a drawn row, the buttons are found in the Grid
                // inside the cell at column index 3. ContainerFromItem returns null for rows that
                // are not drawn, and those are skipped.
                if (dataGrid.ItemsSource != null)
                {
                    foreach (var item in dataGrid.ItemsSource)
                    {
                        var dataGridRow = dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                        if (dataGridRow != null)
                        {
                            try
                            {
                                // This assumes the sound buttons sit in the fourth column; a row
                                // whose cell has another layout throws, and the empty catch skips
                                // that row.
                                var cell =
                                    (DataGridCell)
                                    dataGridRow.FindVisualChild<DataGridCellsPresenter>()
                                        .ItemContainerGenerator.ContainerFromIndex(3);
                                var grid = ((ContentPresenter)cell.Content).FindVisualChild<Grid>();

                                ((Button)grid.FindName("btnPlaySound")).Visibility = Visibility.Visible;
                                ((Button)grid.FindName("btnStopSound")).Visibility = Visibility.Collapsed;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Second pass over every Button in the grid's visual tree, matched by name,
                    // resets any sound buttons that the per-row lookup did not reach.
                    var btns = dataGrid.FindVisualChildren<Button>().ToList();
                    foreach (var btn in btns)
                    {
                        if (btn.Name == "btnPlaySound")
                        {
                            btn.Visibility = Visibility.Visible;
                        }
                        else if (btn.Name == "btnStopSound")
                        {
                            btn.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 CloseWaveOut", ex, Settings.LogTypes.ERROR);
            }
        }

        #endregion

        #region AyahTextSelection

        /// <summary>
        /// Set on every grid selection change and cleared on the next mouse or key release, so the
        /// selection box is rebuilt once per gesture instead of once per change while dragging.
        /// </summary>
        private bool isChangeSelectionGrid;

        /// <summary>
        /// Joins the text of the selected verses, one per line, and sums their stored letter counts
        /// and word values into the fields that CalcLettersDuplicates shows when nothing is
        /// highlighted. It then rebuilds txtSelectedAyah with each match of _searchedStr in red. An
        /// empty selection makes SelectedItems[0] throw, and the error is logged.
        /// </summary>
        private void fillSelectionRows()
        {
            try
            {
                SelectionRowsletterCount = 0;
                SelectionRowsletterValues = 0;
                var ayahsTExt = "";
                // SelectedItems is in the order the rows were selected, so the text box shows the
                // verses in that order, not in grid order.
                for (var i = 0; i < dataGrid.SelectedItems.Count; i++)
                {
                    var ayah = (SurahAyahTemp)dataGrid.SelectedItems[i];
                    ayahsTExt += ayah.Ayah_Text.ToString() + Environment.NewLine;
                    SelectionRowsletterCount += ayah.Ayah_Letter_Count;
                    SelectionRowsletterValues += ayah.Ayah_Words_Values;
                }

                var firstAyah = (SurahAyahTemp)dataGrid.SelectedItems[0];
                if (this._searchedType == 1)
                {
                    #region Search in Ayahs

                    //Find occurrences
                    var _start = new List<int>();
                    var _end = new List<int>();
                    // Scans left to right and records the start and end index of each match. The
                    // lists therefore come out in ascending order without overlaps, which the
                    // Substring calls below depend on.
                    if (this._searchedStr.Length > 0)
                    {
                        for (var i = 0; i < ayahsTExt.Length; i++)
                        {
                            if (ayahsTExt[i] == this._searchedStr[0])
                            {
                                var exist = false;
                                int tempStart = -1, tempEnd = -1;

                                var tempJ = i;
                                // Walks the search text and the verse text side by side. A
                                // mismatching character in the verse that is not a base letter or
                                // a space, such as a diacritic, is skipped by holding j back, so
                                // plain input matches vowelled text. For example, searching XY in
                                // the text XmYm, where m is a mark, matches from index 0 to 3.
                                for (var j = 0; j < this._searchedStr.Length; j++)
                                {
                                    if (this._searchedStr[j] == ayahsTExt[tempJ])
                                    {
                                        if (j == 0)
                                        {
                                            tempStart = tempJ;
                                        }

                                        // After the last search character, one following mark is
                                        // pulled into the match, so a vowel on the final letter is
                                        // coloured red too. Setting i to the end stops a new match
                                        // from starting inside this one.
                                        if (j == this._searchedStr.Length - 1)
                                        {
                                            if (tempJ + 1 < ayahsTExt.Length)
                                            {
                                                if (!isArabicCharsOnly(ayahsTExt[tempJ + 1].ToString()))
                                                {
                                                    tempJ++;
                                                }
                                            }
                                            tempEnd = tempJ;
                                            i = tempJ;
                                            exist = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A mismatch on a real letter or a space ends this
                                        // attempt, and the outer loop goes on from the next
                                        // character.
                                        if (!isArabicCharsOnly(ayahsTExt[tempJ].ToString()))
                                        {
                                            j--;
                                        }
                                        else
                                        {
                                            exist = false;
                                            break;
                                        }
                                    }

                                    // Reaching the end of the text before the last search
                                    // character leaves exist false, so a match cut off at the end
                                    // is not recorded.
                                    tempJ++;
                                    if (tempJ >= ayahsTExt.Length)
                                        break;
                                }

                                if (exist)
                                {
                                    _start.Add(tempStart);
                                    _end.Add(tempEnd);
                                }
                            }
                        }
                    }

                    //Write Text with red spanse
                    var para = new Paragraph();
                    // Builds alternating runs: plain text up to each start, then a red run from
                    // start to end inclusive, with tempStartPos moved just past that end.
                    var tempStartPos = 0;
                    if (_start.Count > 0)
                    {
                        for (var j = 0; j < _start.Count; j++)
                        {
                            para.Inlines.Add(new Run(ayahsTExt.Substring(tempStartPos, _start[j] - tempStartPos)));
                            para.Inlines.Add(new Run(ayahsTExt.Substring(_start[j], _end[j] - _start[j] + 1)) { Foreground = Brushes.Red });
                            tempStartPos = _end[j] + 1;
                        }
                    }
                    // The last run stops one character before the end of the joined text, so the
                    // final character of the newline added after the last verse is left out.
                    para.Inlines.Add(new Run(ayahsTExt.Substring(tempStartPos, ayahsTExt.Length - tempStartPos - 1)));

                    txtSelectedAyah.Document.Blocks.Clear();
                    txtSelectedAyah.Document.Blocks.Add(para);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 fillSelectionRows", ex, Settings.LogTypes.ERROR);
            }
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            isChangeSelectionGrid = true;
        }

        /// <summary>
        /// Rebuilds the selection box and its statistics once a mouse release ends a selection
        /// change in the grid. The flag is cleared even when the rebuild fails.
        /// </summary>
        private void dataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (isChangeSelectionGrid)
                {
                    fillSelectionRows();
                    CalcLettersDuplicates();
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 dataGrid_MouseUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionGrid = false;
        }

        /// <summary>
        /// Does the same as dataGrid_MouseUp for selections made with the keyboard.
        /// </summary>
        private void dataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (isChangeSelectionGrid)
                {
                    fillSelectionRows();
                    CalcLettersDuplicates();
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 dataGrid_KeyUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionGrid = false;
        }

        /// <summary>
        /// Sums of Ayah_Letter_Count and Ayah_Words_Values over the selected rows, written by
        /// fillSelectionRows and shown when no text is highlighted inside txtSelectedAyah.
        /// </summary>
        private int SelectionRowsletterCount = 0;
        private int SelectionRowsletterValues = 0;

        /// <summary>
        /// Fills the four labels from the text highlighted in txtSelectedAyah, or from the whole
        /// box when nothing is highlighted. The letter and weight figures then come from the stored
        /// sums instead of being counted.
        /// </summary>
        private void CalcLettersDuplicates()
        {
            try
            {
                lblWordsCount.Content = 0;
                lblLettersCount.Content = 0;
                lblLettersWeightCount.Content = 0;
                lblLettersWeightCount19.Content = 0;

                var isFullText = false;
                // Selection.Text is empty when there is only a caret, and in that case the whole
                // document is measured instead.
                var ayahsTExt = txtSelectedAyah.Selection.Text.Trim();
                if (ayahsTExt.Length == 0)
                {
                    ayahsTExt = new TextRange(txtSelectedAyah.Document.ContentStart, txtSelectedAyah.Document.ContentEnd).Text.Trim();
                    isFullText = true;
                }

                // Words are counted by splitting on single spaces after newlines become spaces and
                // each pair of spaces is folded into one. For example, "a b\r\nc" gives 3. Three
                // spaces in a row still leave one empty entry, which is counted as a word.
                lblWordsCount.Content = ayahsTExt.Replace(Environment.NewLine, " ")
                    .Replace("  ", " ")
                    .Split(' ').Length;

                var letterWeights = LettersWeight.getLettersWeight();
                try
                {
                    // Keeps only the kept character set, then removes every space followed by
                    // U+0621 together with that character, and then the remaining spaces, so that
                    // only letters are counted.
                    ayahsTExt = getArabicCharsOnly(ayahsTExt).Replace(" ء", "").Replace(" ", "");
                    if (isFullText)
                    {
                        lblLettersCount.Content = SelectionRowsletterCount;
                        lblLettersWeightCount.Content = SelectionRowsletterValues;
                        // Shown as the quotient by 19 and then " + remainder" when there is one:
                        // 100 shows "5 + 5", and 95 shows "5".
                        lblLettersWeightCount19.Content = (SelectionRowsletterValues / 19) + (SelectionRowsletterValues % 19 > 0 ? " + " + (SelectionRowsletterValues % 19) : "");
                    }
                    else
                    {
                        // Counts each character of the highlighted text against its weight entry.
                        // Characters without an entry make First throw, and the inner catch skips
                        // them.
                        lblLettersCount.Content = ayahsTExt.Length;
                        for (var i = 0; i < ayahsTExt.Length; i++)
                        {
                            try
                            {
                                var letterWeight =
                                    letterWeights.Where(R => R.Letter == ayahsTExt[i].ToString())
                                        .First();
                                if (letterWeight != null)
                                {
                                    letterWeight.Duplicates++;
                                }
                            }
                            catch (Exception)
                            {
                                //Not Letter
                            }
                        }
                        // The total is the sum of each entry's TotalWeight, split by 19 the same
                        // way as the stored sum above.
                        var totalWeight = letterWeights.Sum(r => r.TotalWeight);
                        lblLettersWeightCount.Content = totalWeight;
                        lblLettersWeightCount19.Content = (totalWeight / 19) + (totalWeight % 19 > 0 ? " + " + (totalWeight % 19) : "");
                    }
                }
                catch (Exception ex)
                {
                    Settings.setLog("Page1 CalcLettersDuplicates", ex, Settings.LogTypes.ERROR);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 CalcLettersDuplicates", ex, Settings.LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Set by every selection change in txtSelectedAyah and cleared after each release, so the
        /// labels are refreshed once per selection gesture.
        /// </summary>
        private bool isChangeSelectionTXtAyah = false;

        private void txtSelectedAyah_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                isChangeSelectionTXtAyah = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recalculates the labels for the new text selection when a mouse release ends it.
        /// </summary>
        private void txtSelectedAyah_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (isChangeSelectionTXtAyah)
                {
                    CalcLettersDuplicates();
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 txtSelectedAyah_MouseUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionTXtAyah = false;
        }

        /// <summary>
        /// Preview runs before MouseUp for the same release and clears the flag. This runs the
        /// calculation even when the text box handles the release itself, and stops it from running
        /// twice.
        /// </summary>
        private void txtSelectedAyah_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (isChangeSelectionTXtAyah)
                {
                    CalcLettersDuplicates();
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 txtSelectedAyah_PreviewMouseUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionTXtAyah = false;
        }

        /// <summary>
        /// Does the same for selections changed with Shift and the arrow keys.
        /// </summary>
        private void txtSelectedAyah_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (isChangeSelectionTXtAyah)
                {
                    CalcLettersDuplicates();
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 txtSelectedAyah_KeyUp", ex, Settings.LogTypes.ERROR);
            }
            isChangeSelectionTXtAyah = false;
        }
        #endregion

        #region KeyBoord

        /// <summary>
        /// Toggles the touch keyboard according to its current visibility as reported by the
        /// provider.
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
                Settings.setLog("Page1 btnKeyboard_Click", ex, Settings.LogTypes.ERROR);
            }
        }

        private bool isTryGetSwitchKeybooard = false;

        /// <summary>
        /// Opens the touch keyboard when the search box gets focus, but only while the switch is
        /// checked; an unset or unchecked switch leaves it closed.
        /// </summary>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                isTryGetSwitchKeybooard = true;
                if (switchKeybooard.IsChecked.HasValue)
                {
                    if (switchKeybooard.IsChecked.Value)
                    {
                        _touchKeyboardProvider.ShowTouchKeyboard();
                    }
                }
                isTryGetSwitchKeybooard = false;
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 txtSearch_GotFocus", ex, Settings.LogTypes.ERROR);
            }
        }

        private void txtSearch_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Hides the touch keyboard when the automatic-keyboard switch is turned off. The handler
        /// uses neither argument, so it can be called with nulls.
        /// </summary>
        private void switchKeybooard_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                _touchKeyboardProvider.HideTouchKeyboard();
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 switchKeybooard_Unchecked", ex, Settings.LogTypes.ERROR);
            }
        }

        private void switchKeybooard_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Lets a click on the icon flip the switch. When the result is off, the hide handler is
        /// also called directly.
        /// </summary>
        private void switchKeybooardIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                switchKeybooard.IsChecked = !switchKeybooard.IsChecked;
                if (!switchKeybooard.IsChecked.Value)
                {
                    switchKeybooard_Unchecked(null, null);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("Page1 switchKeybooardIcon_MouseUp", ex, Settings.LogTypes.ERROR);
            }
        }

        #endregion
    }
}
