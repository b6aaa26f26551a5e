/*
 * Runs an advanced search that treats the search string as a regular expression over every ayah
 * joined with its sura, then binds the matches, grouped by sura, to the data grid. Settings and
 * the pattern are read first, UI updates go through Dispatcher.Invoke, and after binding the
 * totals, message and letter-duplicate statistics are refreshed. Any failure is logged and the
 * method returns 0.
 */
using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using Label = System.Windows.Controls.Label;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        private int fillDataAdvance()
        {
            try
            {
                // Font name and size are read once and copied into every result row as its style
                // values.
                string SystemFont = new Settings().SystemFont;
                double SystemFontSize = new Settings().SystemFontSize;
                // The pattern is captured before the dispatcher call so that the query uses it and
                // it is written back to _searchedStr after FillFontsSearch runs.
                string searchStr = _searchedStr;

                Dispatcher.Invoke(() =>
                {
                    FillFontsSearch(SystemFont, SystemFontSize);

                    _searchedStr = searchStr;
                    _searchedType = (int)GeneralFunctions.PageSearchType.Advance;
                });
                try
                {
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;

                    // The join yields one row for each ayah, paired with its sura through Sura_ID.
                    var queryAll = from sura in db.Suras
                                   join ayah in db.Ayahs on sura.Sura_ID equals ayah.Sura_ID
                                   select new { sura, ayah };

                    // AsEnumerable moves filtering into memory so Regex.IsMatch can run on each
                    // ayah text; an invalid pattern throws here and reaches the outer catch.
                    var query = queryAll.AsEnumerable().Where(r => Regex.IsMatch(r.ayah.Ayah_Text, searchStr)).Select(ssa => new SurahAyahTemp
                    {
                        Sura_ID = ssa.ayah.Sura_ID,
                        Sura_Name_Ar = ssa.sura.Sura_Name_Ar,
                        Sura_Name_En = ssa.sura.Sura_Name_En,

                        Ayah_ID = ssa.ayah.Ayah_ID,
                        Ayah_Text = ssa.ayah.Ayah_Text,
                        Ayah_Text_2 = ssa.ayah.Ayah_Text_2,
                        Ayah_Words_Count = ssa.ayah.Ayah_Words_Count,
                        Ayah_Letter_Count = ssa.ayah.Ayah_Letter_Count,
                        SystemFontStyle = SystemFont,
                        SystemFontSizeStyle = SystemFontSize,
                        Sura_Order_Download = ssa.sura.Sura_Order_Download,
                        Sura_Place_Download = ssa.sura.Sura_Place_Download,
                        JuzuNo = ssa.ayah.JuzuNo,
                        PageNO = ssa.ayah.PageNO,
                        PageNoDownload = ssa.ayah.PageNoDownload,
                        _searchedStr = searchedStr,
                        _searchedType = searchedType,
                        _indexesWordsSearch = new System.Collections.Generic.List<long>(),
                        Ayah_Words_Values = ssa.ayah.Ayah_Words_Values,
                    }).Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID);


                    // Materialising once means the regex filter and the sort run a single time;
                    // later Count and Sum calls work on this list.
                    var list = query.ToList();

                    // Stores "1" when sorting by Sura_Order_Download and "0" when sorting by
                    // Sura_ID, matching the OrderBy key above.
                    CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                    showLoader();
                    Dispatcher.Invoke(() =>
                    {
                        // Each item's GetSearchedColor getter is read at Background priority, with
                        // DoEvents between items so the UI keeps handling messages.
                        foreach (var item in list)
                        {
                            var searchedColor = item.GetSearchedColor;
                            DoEvents();
                        }

                    }, System.Windows.Threading.DispatcherPriority.Background);

                    // Grouping on Sura_ID shows one group for each sura that has at least one
                    // match.
                    ListCollectionView Sura_Group = new ListCollectionView(list.ToList());
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));

                    Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            // Items.Clear throws in WPF while ItemsSource is set; the empty catch
                            // lets the source be replaced on repeated searches.
                            dataGrid.Items.Clear();
                        }
                        catch
                        {
                        }
                        dataGrid.ItemsSource = Sura_Group;

                        dataGrid.UnselectAll();
                    });

                    listSearch = list.ToList();

                    lblTotalAyah.Content = list.Count();
                    // Total occurrences are the sum of each row's SearchOccurrenceWords, so this
                    // can exceed the ayah count.
                    lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);

                    OpenMessage(list.Count());

                    // Both calculations run after listSearch is assigned.
                    CalcLettersDuplicates();
                    CalcLettersDuplicatesSearch();

                    return list.Count();
                }
                catch (Exception)
                {

                    // Rethrowing hands the error to the outer catch for logging.
                    throw;
                }

            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillDataAdvance", ex, Settings.LogTypes.ERROR);
            }
            // On success the method returns inside the try, so hideLoader is only reached after a
            // failure.
            hideLoader();
            // A failure returns 0, the same value as a search with no matches.
            return 0;
        }
    }
}
