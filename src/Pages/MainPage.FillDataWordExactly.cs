/*
 * Runs an exact-word search by joining suras, ayahs and their words, and keeps ayahs that contain
 * a word equal to the stored search string. The results are shown in the grid, grouped by sura.
 * The method copies the main sort choice into the search sort box, fills the totals labels and
 * refreshes both letter-count calculations. It returns the number of rows found, or 0 after
 * logging a failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuranApp.Utilities;
using QuranApp.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Data.Entity;
using System.Security.Cryptography;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        int fillDataWordExactly()
        {
            try
            {
                // Font settings are read once and copied into every result row, so each grid item
                // carries its own font values.
                var SystemFont = new Settings().SystemFont;
                var SystemFontSize = new Settings().SystemFontSize;
                // The search text is copied into a local, so the query compares words against a
                // plain variable rather than the field.
                string searchStr = _searchedStr;
                this.Dispatcher.Invoke(() => {
                    // This runs first because the query's OrderBy reads
                    // cmbSortSearch.SelectedIndex.
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;
                });
                try
                {
                    // Matching needs exact equality of Word_Text. Distinct drops repeated rows
                    // that appear when an ayah holds the word more than once. Sort index 1 orders
                    // by Sura_Order_Download, and any other index orders by Sura_ID.
                    List<SurahAyahTemp> list = db.Suras.Join(db.Ayahs, su => su.Sura_ID, ay => ay.Sura_ID,
                              (su, ay) => new { sura = su, ayah = ay })
                              .Join(db.Ayah_Words, ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID }, ayw => new { ayw.Sura_ID, ayw.Ayah_ID },
                              (ssa, ayw) => new { sura_ayah = ssa, ayah_word = ayw })
                        .Where(r => r.ayah_word.Word_Text == searchStr)
                        .Select(ssa => new SurahAyahTemp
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
                            Ayah_Words_Values = ssa.sura_ayah.ayah.Ayah_Words_Values,

                        })
                        .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                    // Stores "1" or "0" to record which sort order produced these results.
                    CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                    showLoader();
                    // The empty Background-priority Invoke returns only after higher-priority
                    // dispatcher work, such as showing the loader, has run.
                    this.Dispatcher.Invoke(() =>
                    {
                    }, System.Windows.Threading.DispatcherPriority.Background);
                    ListCollectionView Sura_Group = new ListCollectionView(list.ToList());
                    // Grouping on Sura_ID gives the grid one group per sura.
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));
                    this.Dispatcher.Invoke(() =>
                    {
                        dataGrid.ItemsSource = Sura_Group;
                    });
                    listSearch = list.ToList();
                    lblTotalAyah.Content = list.Count();
                    // Adds each row's SearchOccurrenceWords value.
                    lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);
                    OpenMessage(list.Count());
                    CalcLettersDuplicates();
                    CalcLettersDuplicatesSearch();
                    return list.Count();

                    
                }
                catch (Exception)
                {
                    // Rethrows so the outer handler logs the error and the method returns 0.
                    throw;
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillDataWordExactly",ex, Settings.LogTypes.ERROR);
            }
            return 0;
        }
    }
}
