/*
 * Finds ayahs containing a word whose ArabicWordNMAlif value equals the current search string and
 * shows them in the data grid, grouped by sura. A busy border is shown, a three-table join runs,
 * and the grid, totals and letter counters are updated. The method returns the number of matching
 * ayah rows, or logs the error and returns 0.
 */
using QuranApp.Entities;
using QuranApp.Utilities;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using static QuranApp.Utilities.Settings;
using System.Data.Entity;
using QuranApp.sqliteModal;
using System.Windows.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Returns the count of distinct matching rows on success, or 0 after any exception.
        /// </summary>
        private int fillDataWordNonMshkl()
        {
            try
            {
                // Font settings are read once and copied onto every result row, so each row
                // carries its own font name and size.
                string SystemFont = new Settings().SystemFont;
                double SystemFontSize = new Settings().SystemFontSize;
                // The search string is copied into a local so the whole query uses this one value.
                string searchStr = _searchedStr;
                // Invoke is synchronous, so the border is visible before the query starts.
                Dispatcher.Invoke(() =>
                {
                    UriBrushBorder.Visibility = Visibility.Visible;
                    UriBrushBorder.Refresh();
                });
                try
                {
                    // The search sort combo mirrors the main sort choice. The OrderBy below sorts
                    // by Sura_Order_Download when the index is 1 and by Sura_ID otherwise.
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;
                    // Suras join ayahs on Sura_ID, and ayahs join words on (Sura_ID, Ayah_ID),
                    // giving one row per matching word. An ayah containing the word twice yields
                    // two identical projections, and Distinct reduces them to one row.
                    var list = db.Suras.Join(db.Ayahs,
                            su => su.Sura_ID,
                            ay => ay.Sura_ID,
                            (su, ay) => new { sura = su, ayah = ay })
                        .Join(db.Ayah_Words,
                            ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID },
                            ayw => new { ayw.Sura_ID, ayw.Ayah_ID },
                            (ssa, ayw) => new { sura_ayah = ssa, ayah_word = ayw })
                        .Where(r => r.ayah_word.ArabicWordNMAlif == searchStr)
                        .Select(
                            ssa => new SurahAyahTemp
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
                                _searchedStr = searchedStr,
                                _searchedType = searchedType,
                                Ayah_Words_Values = ssa.sura_ayah.ayah.Ayah_Words_Values
                            }
                        ).Distinct().OrderBy(r => cmbSortSearch.SelectedIndex==1? r.Sura_Order_Download : r.Sura_ID).ToList();

                    // Stores the sort mode as the text "1" or "0", matching the OrderBy choice
                    // above.
                    CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                    showLoader();

                    Dispatcher.Invoke(() =>
                    {
                        UriBrushBorder.Visibility = Visibility.Hidden;
                        UriBrushBorder.Refresh();
                    }, DispatcherPriority.Background);

                    // Grouping on Sura_ID gives one group per sura in the grid.
                    var Sura_Group = new ListCollectionView(list.ToList());
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));

                    Dispatcher.Invoke(() =>
                    {
                        dataGrid.ItemsSource = Sura_Group;
                        UriBrushBorder.Visibility = Visibility.Hidden;
                        UriBrushBorder.Refresh();
                    });

                    // The results are kept in listSearch after the grid is bound.
                    listSearch = list.ToList();
                    lblTotalAyah.Content = list.Count();
                    lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);

                    OpenMessage(list.Count());

                    CalcLettersDuplicates();
                    CalcLettersDuplicatesSearch();

                    return list.Count();
                }
                catch (Exception)
                {
                    // Rethrows so the outer handler logs the error.
                    throw;
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillDataWordNonMshkl", ex, LogTypes.ERROR);
            }

            // Reached only after an exception, because the success path returns earlier.
            hideLoader();

            return 0;
        }
    }
}
