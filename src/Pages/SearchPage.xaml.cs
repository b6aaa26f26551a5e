/*
 * Loads the dictionary entries for a searched root, shows them in txtMojam, and lets the user
 * search and highlight text inside them. previewData awaits fillDataRootMojam, which fetches the
 * entries through ApiService and renders them. While rendering it keeps three copies of the text:
 * a header list and a body list with one item per entry, and the whole text in Mojam_Text. The
 * search box and button start workerSearchMojam, which rebuilds txtMojam from those two lists with
 * the matches highlighted, so a search needs an earlier load. The previous and next buttons find
 * the neighbouring root of the same dictionary in the local database and load it again. The share
 * buttons send the label and Mojam_Text to the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ComponentModel;
using QuranApp.Utilities;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using MahApps.Metro.Controls;
using System.Windows.Documents;
using System.Linq;
using System.Threading.Tasks;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for SearchPage.xaml
    /// </summary>
    public partial class SearchPage : Page
    {
        private MetroWindow metroWindow;
        /// <summary>
        /// Local database context, created once in the constructor. The previous and next handlers
        /// query it.
        /// </summary>
        sqliteDBModel db;
        #region Variables
        private string _searchedStr = "";
        public string searchedStr
        {
            get { return _searchedStr; }
            set { _searchedStr = value; }
        }
        private int _searchedType = 0;
        public int searchedType
        {
            get { return _searchedType; }
            set { _searchedType = value; }
        }
        private List<SurahAyahTemp> listSearch = new List<SurahAyahTemp>();
        /// <summary>
        /// Runs the in-page search off the UI thread. Every control it touches is reached through
        /// Dispatcher.Invoke.
        /// </summary>
        private readonly BackgroundWorker workerSearchMojam = new BackgroundWorker();
        /// <summary>
        /// ID of the root row shown now. The previous and next handlers use it as the bound for the
        /// neighbour query and then move it to the row they load.
        /// </summary>
        private int MojamCurrentRootID { get; set; }
        #endregion

        #region current object function
        public SearchPage()
        {              
            InitializeComponent();

            if (db == null)
                db = new sqliteDBModel("DataDirectory");

            // Only DoWork does anything. The completed and progress handlers are empty, so
            // DoWork's finally block must hide the loader.
            workerSearchMojam.DoWork += workerSearchMojam_DoWork;
            workerSearchMojam.RunWorkerCompleted += workerSearchMojam_RunWorkerCompleted;
            workerSearchMojam.ProgressChanged += workerSearchMojam_ProgressChanged;
        } 
        
        /// <summary>
        /// Returns the entry count from fillDataRootMojam, or its status or 0 (see there). It
        /// returns 0 without loading anything when the search type is not MOJAM.
        /// </summary>
        public async Task<int> previewData()
        {
            int retVal = 0;
            string mojam_str = "";
            if (_searchedType == (int)Settings.SearchType.MOJAM)
            {
                retVal = await fillDataRootMojam();
                // Mojam_Name is a public property that this class never assigns, so the caller
                // sets it before this call.
                mojam_str = " (" + Mojam_Name + ")";
            }
            this.lblSearchedText.Content = searchedStr + mojam_str;
            this.lblSearchedText2.Content = searchedStr + mojam_str;
            return retVal;
        }

        #endregion

        #region Data Read & Write
        /// <summary>
        /// Returns the number of entries fetched. If there are none it returns the API status, and
        /// if anything throws it logs the error and returns 0.
        /// </summary>
        private async Task<int> fillDataRootMojam()
        {
            try
            {
                string SystemFont = new Settings().SystemFont;
                int SystemFontSize = new Settings().SystemFontSize;
                string searchStr = _searchedStr;
                // Switches the search type to ROOT before the fetch. A later previewData call
                // therefore skips the reload unless the caller sets the type back to MOJAM.
                this.Dispatcher.Invoke(() =>
                {
                    _searchedStr = searchStr;
                    _searchedType = (int)Settings.SearchType.ROOT;
                });

                MojamApiData mojamApiData = await ApiService.GetMajamDetails(searchStr);

                //get data
                List<MojamApi> mojamApi = mojamApiData.mojamApi;
                // Each load replaces the entries and the shared text of the previous root.
                Mojam_Text_Header = new List<string>();
                Mojam_Text_Body = new List<string>();
                Mojam_Text = "";

                // Entries arrive grouped by dictionary. A bold 28-point heading goes in only when
                // Mojam_ID differs from the previous entry's, and only the first heading has no
                // blank line before it. For IDs A, A, B you get a heading for A, two bodies, a
                // blank line, a heading for B and one body.
                this.Dispatcher.Invoke(() =>
                {
                    txtMojam.Inlines.Clear();
                    letterWeightPnl.Visibility = Visibility.Hidden;
                    gridMojam.Visibility = Visibility.Visible;
                    stackMojamSearch.Visibility = Visibility.Visible;

                    string tmp_Mojam_ID = "";
                    for (int i = 0; i < mojamApi.Count; i++)
                    {
                        MojamApi entry = mojamApi[i];
                        string VersePattern = Environment.NewLine;
                        //تغير المعجم
                        if (entry.Mojam_ID != tmp_Mojam_ID)
                        {
                            if (tmp_Mojam_ID != "")
                            {
                                txtMojam.Inlines.Add(new Run(Environment.NewLine + "* " + entry.Mojam_Name + Environment.NewLine)
                                {
                                    FontSize = 28,
                                    FontWeight = FontWeights.Bold
                                });
                                Mojam_Text += Environment.NewLine + "* " + entry.Mojam_Name + Environment.NewLine;
                            }
                            else
                            {
                                txtMojam.Inlines.Add(new Run("* " + entry.Mojam_Name + Environment.NewLine)
                                {
                                    FontSize = 28,
                                    FontWeight = FontWeights.Bold
                                });
                                Mojam_Text += "* " + entry.Mojam_Name + Environment.NewLine;
                            }
                        }

                        // A header is added for every entry, not only when the heading changes.
                        // This keeps Mojam_Text_Header and Mojam_Text_Body the same length, so the
                        // search worker can pair them by index.
                        Mojam_Text_Header.Add("* " + entry.Mojam_Name + Environment.NewLine);
                        tmp_Mojam_ID = entry.Mojam_ID;

                        txtMojam.Inlines.Add(new Run(entry.Text + VersePattern)
                        {
                            FontSize = 18
                        });
                        Mojam_Text += entry.Text + VersePattern;
                        Mojam_Text_Body.Add(entry.Text + VersePattern);
                    }
                });

                // When the API returns no entries, the status code becomes the return value so the
                // caller can tell why.
                if (mojamApi.Count() > 0)
                {
                    return mojamApi.Count();
                }
                else
                {
                    return mojamApiData.Status;
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("SearchPage fillDataRootMojam", ex, Settings.LogTypes.ERROR);
            }
            return 0;
        }
        #endregion

        #region UI Events
        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            btnPageNext.Visibility = Visibility.Hidden;
            btnPagePrev.Visibility = Visibility.Hidden;
            // Caps the dictionary panel at 200 units less than the page grid's height when it
            // loads.
            gridMojam.MaxHeight = MainGrid.ActualHeight - 200;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Search mojam Text
        List<string> Mojam_Text_Header;
        List<string> Mojam_Text_Body;
        string Mojam_Text;
        public string Mojam_Name { get; set; }
        public int Mojam_ID { get; set; }
        /// <summary>
        /// For each stored body, finds every match of the trimmed search text. It then writes the
        /// body back into txtMojam as plain runs with Aqua-highlighted runs for the matches. Each
        /// dictionary heading is written again only where it changes. Dispatcher.Invoke is
        /// synchronous, and these lambdas have no await, so each UI step ends before the loop goes
        /// on. That is why the lambdas can read the current k and lastIndexSubsring.
        /// </summary>
        private void workerSearchMojam_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(async () =>
                {
                    showLoader();
                }, System.Windows.Threading.DispatcherPriority.Background);

                // Set to the first highlighted run of each body that has a match. After the loop
                // it holds the first match of the last such body, and that run is scrolled into
                // view.
                Run selectedFirstSearchRun = null;

                this.Dispatcher.Invoke(async () =>
                {
                    txtMojam.Text = "";
                }, System.Windows.Threading.DispatcherPriority.Background);

                bool isMatchSearch = false;
                string mojam_Name = "";
                string mojamSearchedStr = "";

                // The search text is read on the UI thread and trimmed. When it is empty, no
                // matching runs, so all bodies are redrawn without highlights.
                this.Dispatcher.Invoke(async () =>
                {
                    mojamSearchedStr = txtMojamSearch.Text.Trim();
                }, System.Windows.Threading.DispatcherPriority.Background);

                for (int countBody = 0; countBody < Mojam_Text_Body.Count; countBody++)
                {
                    string Mojam_Text_Copy = Mojam_Text_Body[countBody];
                    List<int> fromIndexList = new List<int>();
                    List<int> toIndexList = new List<int>();

                    if (mojamSearchedStr.Length > 0)
                    {
                        // Scans for positions whose character equals the first search character,
                        // then tries a match from there.
                        for (int i = 0; i < Mojam_Text_Copy.Length; i++)
                        {
                            if (Mojam_Text_Copy[i] == mojamSearchedStr[0])
                            {
                                bool isFoundString = false;
                                int firstIndex = -1;
                                int lastIndex = -1;

                                // j walks the body and l walks the search text. A body character
                                // that GeneralFunctions.isArabicCharsOnly rejects is passed over
                                // with l kept the same (l-- then l++). Any other mismatch ends the
                                // attempt. Example: for a two-letter search starting at index 5
                                // with one rejected character between the letters, the match is
                                // firstIndex 5 and lastIndex 7.
                                for (int j = i, l = 0; j < Mojam_Text_Copy.Length; j++)
                                {
                                    //check substring
                                    if (mojamSearchedStr[l] == Mojam_Text_Copy[j])
                                    {
                                        if (l == 0)
                                            firstIndex = j;
                                        if (l == mojamSearchedStr.Length - 1)
                                        {
                                            // After the last search letter, one following rejected
                                            // character is taken into the match as well.
                                            if (j + 1 < Mojam_Text_Copy.Length)
                                            {
                                                if (!GeneralFunctions.isArabicCharsOnly(Mojam_Text_Copy[j + 1].ToString()))
                                                {
                                                    j++;
                                                }
                                            }
                                            lastIndex = j;
                                            // Moves the outer scan past the match so matches never
                                            // overlap.
                                            i = j;
                                            isFoundString = true;
                                            break;
                                        }
                                    }
                                    else if (!GeneralFunctions.isArabicCharsOnly(Mojam_Text_Copy[j].ToString()))
                                    {
                                        l--;
                                    }
                                    else
                                    {
                                        isFoundString = false;
                                        break;
                                    }
                                    l++;
                                }

                                // If the body ends before every search letter has matched,
                                // isFoundString stays false and nothing is recorded.
                                if (isFoundString)
                                {
                                    fromIndexList.Add(firstIndex);
                                    toIndexList.Add(lastIndex);
                                }
                            }
                        }
                    }

                    //print mojam name
                    if (mojam_Name != Mojam_Text_Header[countBody])
                    {
                        // Writes the heading only when it differs from the one before, so a run of
                        // entries from one dictionary shares a single heading.
                        this.Dispatcher.Invoke(async () =>
                        {
                            txtMojam.Inlines.Add(new Run(Mojam_Text_Header[countBody])
                            {
                                FontSize = 28,
                                FontWeight = FontWeights.Bold
                            });
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    }
                    mojam_Name = Mojam_Text_Header[countBody];

                    //print Mojam_Text_Body                    

                    int lastIndexSubsring = 0;
                    // The match lists are in ascending order, so each plain run covers the text
                    // from the end of the last match to the start of the next.
                    if (fromIndexList.Count > 0)
                    {
                        isMatchSearch = true;
                        for (int k = 0; k < fromIndexList.Count; k++)
                        {
                            this.Dispatcher.Invoke(async () =>
                            {
                                txtMojam.Inlines.Add(new Run(Mojam_Text_Copy.Substring(lastIndexSubsring, fromIndexList[k] - lastIndexSubsring)));
                                if (k == 0)
                                {
                                    selectedFirstSearchRun = new Run(Mojam_Text_Copy.Substring(fromIndexList[k], toIndexList[k] - fromIndexList[k] + 1))
                                    {
                                        Background = Brushes.Aqua
                                    };
                                    txtMojam.Inlines.Add(selectedFirstSearchRun);
                                }
                                else
                                {
                                    txtMojam.Inlines.Add(new Run(Mojam_Text_Copy.Substring(fromIndexList[k], toIndexList[k] - fromIndexList[k] + 1))
                                    {
                                        Background = Brushes.Aqua
                                    });
                                }
                            }, System.Windows.Threading.DispatcherPriority.Background);
                            // Moves the start of the next plain segment to just after this match.
                            lastIndexSubsring = toIndexList[k] + 1;
                        }
                    }
                    this.Dispatcher.Invoke(async () =>
                    {
                        // The tail run covers the text after the last match but leaves out the
                        // body's final character.
                        txtMojam.Inlines.Add(new Run(Mojam_Text_Copy.Substring(lastIndexSubsring, Mojam_Text_Copy.Length - lastIndexSubsring - 1)));
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }

                // Shows one message when the search box is empty and another when no body had a
                // match.
                this.Dispatcher.Invoke(async () =>
                {
                    if (txtMojamSearch.Text.Trim() == "")
                    {
                        MessageBox.Show("الرجاء إدخال كلمة البحث", "تنبية", MessageBoxButton.OK);
                    }
                    else if (!isMatchSearch)
                    {
                        MessageBox.Show("نرجو المعدرة! لا نتائج بحث!", "تنبية", MessageBoxButton.OK);
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);

                if (selectedFirstSearchRun != null)
                {
                    this.Dispatcher.Invoke(async () =>
                    {
                        selectedFirstSearchRun.BringIntoView();
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs even after an error, which the empty catch swallows, so the loader is
                // always hidden.
                this.Dispatcher.Invoke(async () =>
                {
                    hideLoader();
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private void workerSearchMojam_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        private void workerSearchMojam_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
        /// <summary>
        /// RunWorkerAsync throws while the worker is still busy. The empty catch drops that, so a
        /// search requested during another search is ignored.
        /// </summary>
        private void SearchMojam()
        {
            try
            {
                //search
                workerSearchMojam.RunWorkerAsync();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region Loader        
        private MainWindow getMainWindow()
        {
            // The program's main window, also when the page is shown in a window of its own.
            return (MainWindow)System.Windows.Application.Current.MainWindow;
        }
        /// <summary>
        /// Both loader helpers queue the call at Background priority on the page's dispatcher. This
        /// works whether they are called from the UI thread or from the worker.
        /// </summary>
        private void showLoader()
        {
            this.Dispatcher.Invoke(() =>
            {
                getMainWindow().showLoader(true);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }
        private void hideLoader()
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    getMainWindow().showLoader(false);
                }
                catch (Exception ex)
                {
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }
        #endregion
        #region Do Events
        /// <summary>
        /// Invoking an empty delegate at Background priority blocks until higher-priority
        /// dispatcher work, such as layout and rendering, has been processed.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Action(delegate { }));
        }
        #endregion

        private void txtMojamSearch_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void btnMojamSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //search
                SearchMojam();
            }
            catch (Exception ee)
            {
            }
        }

        /// <summary>
        /// Enter in the search box starts the same search as the button.
        /// </summary>
        private void txtMojamSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    //search
                    SearchMojam();
                }                
            }
            catch (Exception ee)
            {
            }
        }

        /// <summary>
        /// Picks the row of the same dictionary with the highest ID below the current one. If there
        /// is none, search_Mojam is null, reading Root throws, and the catch leaves the page
        /// unchanged.
        /// </summary>
        private void btnPagePrev_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Roots_Mojam search_Mojam = db.Roots_Mojam
                   .Where(r => r.Mojam_ID == this.Mojam_ID && r.ID < this.MojamCurrentRootID)
                   .ToList()
                   .OrderByDescending(r => r.ID)
                  .DefaultIfEmpty()
                  .FirstOrDefault();
                _searchedStr = search_Mojam.Root;
                MojamCurrentRootID = (int)search_Mojam.ID;
                // fillDataRootMojam is not awaited, so this handler returns before the new entries
                // are shown. The labels keep their old text, since only previewData writes them.
                fillDataRootMojam();
            }
            catch (Exception ee)
            {
            }
        }

        private void btnPageNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of the previous handler: takes the lowest ID above the current one within
                // the same dictionary.
                Roots_Mojam search_Mojam = db.Roots_Mojam
                   .Where(r => r.Mojam_ID == this.Mojam_ID && r.ID > this.MojamCurrentRootID)
                   .ToList()
                   .OrderBy(r => r.ID)
                  .DefaultIfEmpty()
                  .FirstOrDefault();
                _searchedStr = search_Mojam.Root;
                MojamCurrentRootID = (int)search_Mojam.ID;
                fillDataRootMojam();
            }
            catch (Exception ee)
            {
            }
        }                   

        /// <summary>
        /// Switches the touch keyboard to Arabic when the search box gets focus. Any failure is
        /// ignored.
        /// </summary>
        private void txtMojamSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                new TouchKeyboardProvider().ChangeLanguageToArabic();
            }
            catch (Exception ee)
            {
            }
        }

        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = getMainWindow();
            // Shares a link built from the current root string, along with the label text and the
            // full dictionary text. The last argument picks the share target.
            mainWindow.openSharePage("https://www.quran-portal.example/mojam/" + _searchedStr, this.lblSearchedText.Content + Environment.NewLine + Mojam_Text, (int)Settings.ShareTpyeFlag.FACEBOOK);
        }
        private void btTwitter_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = getMainWindow();
            mainWindow.openSharePage("https://www.quran-portal.example/mojam/" + _searchedStr, this.lblSearchedText.Content + Environment.NewLine + Mojam_Text, (int)Settings.ShareTpyeFlag.TWITTER);
        }
    }
}
