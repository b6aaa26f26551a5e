/*
 * Runs a substring search over ayah text in the database, joins each match to its sura, and binds
 * the rows to the results grid grouped by sura. fillData reads font settings on the dispatcher,
 * then queries, sorts by the chosen order and filters again in memory. It then updates the totals
 * and calls OpenMessage to toggle the no-data label and reset grid heights and scroll, before
 * refreshing fonts and letter statistics. It returns the match count, or 0 after logging a
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using MahApps.Metro.Controls.Dialogs;

using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

namespace QuranApp.Pages
{
    /// <summary>
    ///     Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        private int fillData()
        {
            try
            {
                String systemFont = null;
                double systemFontSize = 0;
                var searchStr = _searchedStr;
                // Both settings are read on the UI thread before the query runs, and the captured
                // values are copied into every result row.
                this.Dispatcher.Invoke(() =>
                {
                    systemFont = new Settings().SystemFont;
                    systemFontSize = new Settings().SystemFontSize;
                });
                try
                {
                    // The search sort combo mirrors the main one; its index drives the OrderBy
                    // below, where 1 orders by Sura_Order_Download and any other index orders by
                    // Sura_ID.
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;

                    var qsura = db.Suras;
                    var qayah = db.Ayahs;

                    // The join...into followed by from acts as an inner join, so only sura/ayah
                    // pairs whose ayah text contains the search string come back.
                    var q = from su in qsura
                            join ay in qayah on su.Sura_ID equals ay.Sura_ID into JoinSurahAya
                            from ay in JoinSurahAya
                            where ay.Ayah_Text.Contains(_searchedStr)
                            select new
                            {
                                sura = su,
                                ayah = ay
                            };

                    // Each row carries the current search string and type alongside its sura and
                    // ayah fields; ToList runs the query and fixes the sorted order.
                    var q2 = (from ssa in q
                              select new SurahAyahTemp
                              {
                                  Sura_ID = ssa.sura.Sura_ID,
                                  Sura_Name_Ar = ssa.sura.Sura_Name_Ar,
                                  Sura_Name_En = ssa.sura.Sura_Name_En,
                                  Ayah_ID = ssa.ayah.Ayah_ID,
                                  Ayah_Text = ssa.ayah.Ayah_Text,
                                  Ayah_Text_2 = ssa.ayah.Ayah_Text_2,
                                  Ayah_Words_Count = ssa.ayah.Ayah_Words_Count,
                                  Ayah_Letter_Count = ssa.ayah.Ayah_Letter_Count,
                                  SystemFontStyle = systemFont,
                                  SystemFontSizeStyle = systemFontSize,
                                  Sura_Order_Download = ssa.sura.Sura_Order_Download,
                                  Sura_Place_Download = ssa.sura.Sura_Place_Download,
                                  PageNO = ssa.ayah.PageNO,
                                  PageNoDownload = ssa.ayah.PageNoDownload,
                                  JuzuNo = ssa.ayah.JuzuNo,
                                  _searchedStr = this._searchedStr,
                                  _searchedType = this._searchedType,
                                  Ayah_Words_Values = ssa.ayah.Ayah_Words_Values

                              }).OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                              // Records the applied order as "1" for download order or "0" for
                              // sura number.
                              CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";


                    var list = new List<SurahAyahTemp>() { };
                    // This second pass uses String.Contains, an ordinal, case-sensitive match, so
                    // the kept rows follow that rule whatever comparison the database applied; the
                    // sorted order is preserved.
                    for (int i = 0; i < q2.Count; i++)
                    {
                        if (q2[i].Ayah_Text.Contains(_searchedStr))
                        {
                            list.Add(q2[i]);
                        }
                    }
                    this.showLoader();
                    this.Dispatcher.Invoke(() =>
                    {
                        //Group
                        GroupBox groupBox = new GroupBox();
                        Binding binding = new Binding("Items");
                        binding.Source = list;
                        groupBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                    }, DispatcherPriority.Background);
                    // Grouping by Sura_ID gives one group per sura, and rows inside each group
                    // keep the sorted list order.
                    var Sura_Group = new ListCollectionView(list.ToList());
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));
                    this.Dispatcher.Invoke(() =>
                    {
                        // ItemsSource is cleared before the new grouped view is assigned.
                        dataGrid.ItemsSource = null;
                        dataGrid.ItemsSource = Sura_Group;
                    });
                    listSearch = list.ToList();
                    lblTotalAyah.Content = list.Count();
                    // Sums each row's SearchOccurrenceWords, so three rows with 2, 1 and 4 give 7.
                    lblTotalOccurrenceWords.Content = list.Sum<SurahAyahTemp>(r => r.SearchOccurrenceWords);

                    OpenMessage(list.Count());

                    FillFontsSearch(systemFont, systemFontSize);
                    CalcLettersDuplicates();
                    CalcLettersDuplicatesSearch();
                    return list.Count();
                }
                catch (Exception)
                {
                    // Rethrowing hands the exception to the outer catch, which logs it and falls
                    // through to return 0.
                    throw;
                }


            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillData", ex, Settings.LogTypes.ERROR);
            }
            this.hideLoader();
            return 0;
        }

        /// <summary>
        /// Shows either the no-data label or the results, sizes the grids to the page and scrolls
        /// the results back to the top; each step has its own empty catch so a failure in one does
        /// not stop the next.
        /// </summary>
        private void OpenMessage(int CountTotalSearch)
        {
            try
            {
                // With no results, both grids are collapsed and the no-data label is shown.
                if (CountTotalSearch <= 0)
                {
                    lblNoDataFound.Visibility = Visibility.Visible;
                    dataGrid.Visibility = Visibility.Collapsed;
                    dataGridRasm.Visibility = Visibility.Collapsed;
                    enableGridActive(true);
                }
                else
                {
                    lblNoDataFound.Visibility = Visibility.Collapsed;
                    enableGridActive(false);
                }
                lblTotalOccurrenceWordsRsm.Visibility = Visibility.Collapsed;
            }
            catch (Exception)
            {
            }
            try
            {
                // Heights follow MainGrid: at 800 the grids get 520 and the page text 644; a
                // MainGrid under 280 would give a negative value, and the empty catch swallows
                // that failure.
                dataGrid.MaxHeight = MainGrid.ActualHeight - 280;
                dataGridRasm.MaxHeight = MainGrid.ActualHeight - 280;
                txtQuranPage.MaxHeight = MainGrid.ActualHeight - 156;

            }
            catch (Exception)
            {
            }
            try
            {
                // The DataGrid's first visual child is expected to be a Decorator wrapping the
                // ScrollViewer; if the template differs, the exception is swallowed and no scroll
                // happens.
                var decorator = System.Windows.Media.VisualTreeHelper.GetChild(dataGrid, 0) as System.Windows.Controls.Decorator;
                if (decorator != null)
                {
                    var scrollViewer = decorator.Child as System.Windows.Controls.ScrollViewer;
                    scrollViewer.ScrollToVerticalOffset(0);
                }
            }
            catch (Exception)
            {
            }
        }

    }

}
