/*
 * Finds every ayah containing a word whose ArabicWordNMAlif form equals the current search string,
 * and shows the matches in the data grid grouped by sura. The query joins suras, ayahs and
 * per-word rows, then turns each match into a SurahAyahTemp carrying the page's font settings and
 * search state. It removes repeats and sorts the rows using the sort choice copied from cmbSort.
 * It then fills listSearch, the total labels and the letter statistics, and returns the number of
 * matches. Any failure is logged and gives 0.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;
using log4net;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {

        #region ''' Search, Filters && Sort '''
        private int fillDataWordNonMshklAlif()
        {
            try
            {
                // Font name and size are read once, so every projected row carries the same
                // values.
                var SystemFont = new Settings().SystemFont;
                var SystemFontSize = new Settings().SystemFontSize;

                // The search string is captured in a local so the query's Where compares against
                // one fixed value.
                string searchStr = _searchedStr;
                Dispatcher.Invoke(() =>
                {
                });

                try
                {
                    // The search sort follows the main sort combo: index 1 orders by
                    // Sura_Order_Download, any other index orders by Sura_ID.
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;
                    // Word rows are joined on both Sura_ID and Ayah_ID, so a word only matches the
                    // ayah in its own sura; an ayah with several matching words yields one joined
                    // row per word before Distinct.
                    var list = (from su in db.Suras
                                join ay in db.Ayahs
                                on su.Sura_ID equals ay.Sura_ID
                                select new
                                {
                                    sura = su,
                                    ayah = ay
                                }).Join(db.Ayah_Words, ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID }, ayw => new { ayw.Sura_ID, ayw.Ayah_ID }, (ssa, ayw) => new { sura_ayah = ssa, ayah_word = ayw })
                        .Where(r => r.ayah_word.ArabicWordNMAlif == searchStr)
                        .Select(ssa => new SurahAyahTemp()
                        {
                            Sura_ID = ssa.sura_ayah.ayah.Sura_ID,
                            Sura_Name_Ar = ssa.sura_ayah.sura.Sura_Name_Ar,
                            Sura_Name_En = ssa.sura_ayah.sura.Sura_Name_En,
                            Ayah_ID = ssa.sura_ayah.ayah.Ayah_ID,
                            Ayah_Text = ssa.sura_ayah.ayah.Ayah_Text,
                            Ayah_Text_2 = ssa.sura_ayah.ayah.Ayah_Text_2,
                            Ayah_Words_Count = ssa.sura_ayah.ayah.Ayah_Words_Count,
                            Ayah_Letter_Count = ssa.sura_ayah.ayah.Ayah_Letter_Count,
                            SystemFontStyle = SystemFont,
                            SystemFontSizeStyle = SystemFontSize,
                            Sura_Order_Download = ssa.sura_ayah.sura.Sura_Order_Download,
                            Sura_Place_Download = ssa.sura_ayah.sura.Sura_Place_Download,
                            JuzuNo = ssa.sura_ayah.ayah.JuzuNo,
                            PageNO = ssa.sura_ayah.ayah.PageNO,
                            PageNoDownload = ssa.sura_ayah.ayah.PageNoDownload,
                            _searchedStr = _searchedStr,
                            _searchedType = _searchedType,
                            Ayah_Words_Values = ssa.sura_ayah.ayah.Ayah_Words_Values
                        })
                        .Distinct()
                        // Orderby the Sura_ID or Sura_Order_Download depend on cmbSortSearch
                        .OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID)
                        .ToList();


                    // Records the sort used for this search as "1" or "0".
                    CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                    showLoader();
                    Dispatcher.Invoke(() =>
                    {
                    }, DispatcherPriority.Background);





                    #region ''''groupview'''

                    // Grouping on Sura_ID gives the grid one group per sura; for example, matches
                    // in suras 2 and 3 produce two groups.
                    ListCollectionView Sura_Group = new ListCollectionView(list.ToList());
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));


                    Dispatcher.Invoke(() =>
                    {
                        // The grid source is set through the Dispatcher so the change runs on the
                        // UI thread.
                        dataGrid.ItemsSource = Sura_Group;
                    });

                    listSearch = list.ToList();

                    #endregion

                    #region '''stats'''
                    lblTotalAyah.Content = list.Count();
                    // This total counts matched words, not ayahs, by summing each row's
                    // SearchOccurrenceWords.
                    lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);
                    OpenMessage(list.Count());
                    CalcLettersDuplicates();
                    CalcLettersDuplicatesSearch();
                    #endregion


                    return list.Count();
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Errors from the inner block are rethrown to this point, logged as errors, and
                // the method then hides the loader and returns 0.
                Settings.setLog("MainPage fillDataWordNonMshklAlif", ex, Settings.LogTypes.ERROR);
            }

            hideLoader();
            return 0;
        }
        #endregion
    }
};
