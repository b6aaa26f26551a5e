/*
 * Runs an ayah text search for the page. It cleans the search term down to Arabic characters, then
 * queries suras joined with their ayahs for ayahs whose Ayah_Text_2 contains the term, ordered by
 * sura ID or by download order. The matches are grouped by sura into a collection view bound to
 * dataGrid and kept in listSearch. Their counts fill the total labels before the message and
 * letter-duplicate calculations run. Any error is logged and reported as zero matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuranApp.Utilities;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Threading;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using System.Data.Entity;
using MahAppsControl = MahApps.Metro.Controls;
using System.Windows.Forms;
using System.Windows.Data;
using System.Windows.Documents;
using System.Net.Http;
using System.Drawing.Printing;
using Microsoft.Win32;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Fill DataGrid Method!!
        /// </summary>
        private int fillDataTextbox()
        {
            try
            {
                // Settings are read once here, so every result row carries the same font name and
                // size.
                string SystemFont = new Settings().SystemFont;
                double SystemFontSize = new Settings().SystemFontSize;
                Dispatcher.Invoke(() =>
                {
                });
                try
                {
                    // The cleaned term is written back to the field, so the query, the in-memory
                    // check and each row all use the same Arabic-only string.
                    _searchedStr = GeneralFunctions.getArabicCharsOnly(_searchedStr);
                    // The search sort follows the main sort combo; its index decides the orderby
                    // below and the CurrenSortSearch flag.
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;
                    // With index 1, rows are ordered by Sura_Order_Download cast to long;
                    // otherwise by Sura_ID. Each row also carries the current font, size, search
                    // string and search type alongside the sura and ayah fields.
                    IQueryable<SurahAyahTemp> data = from ssa in (
                                                              from su in db.Suras
                                                              join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                                                              select new
                                                              {
                                                                  sura = su,
                                                                  ayah = ay
                                                              })
                                                         where
                                                             ssa.ayah.Ayah_Text_2.Contains(_searchedStr)
                                                         orderby(cmbSortSearch.SelectedIndex == 1 ? (long)(ssa.sura.Sura_Order_Download) : ssa.sura.Sura_ID)
                                                         select new SurahAyahTemp()
                                                         {
                                                             Sura_ID = ssa.sura.Sura_ID,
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
                                                             _searchedStr = _searchedStr,
                                                             _searchedType = _searchedType,
                                                             Ayah_Words_Values = ssa.ayah.Ayah_Words_Values
                                                         };
                    // The query runs against the database here; everything after works on the
                    // materialized rows.
                    List<SurahAyahTemp> dataList = data.ToList();
                    // Records the sort mode used for this search as "1" for download order and "0"
                    // for sura ID.
                    CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                    List<SurahAyahTemp> list = new List<SurahAyahTemp>();

                    for (int i = 0; i < dataList.Count; i++)
                    {
                        // The rows are checked again in memory with .NET string Contains, and only
                        // rows that pass are kept.
                        if (dataList[i].Ayah_Text_2.Contains(_searchedStr))
                        {
                            // Code IF contains equal
                            list.Add(dataList[i]);
                        }
                    }
                    showLoader();
                    // Invoking an empty delegate at Background priority waits until
                    // higher-priority dispatcher work, such as rendering the loader, has run.
                    Dispatcher.Invoke(() =>
                    {
                    }, DispatcherPriority.Background);

                    ListCollectionView Sura_Group = new ListCollectionView(
                    list.ToList()
                    );
                    // Grouping on Sura_ID puts each sura's matching ayahs under one group, keeping
                    // the query's order.
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));
                    
                    Dispatcher.Invoke(() =>
                    {
                        // The binding is set through the dispatcher so it happens on the UI
                        // thread.
                        dataGrid.ItemsSource = Sura_Group;
                    });
                    listSearch = list.ToList();

                    // The ayah count and the summed per-row SearchOccurrenceWords are shown
                    // separately. One ayah can add more than one occurrence.
                    lblTotalAyah.Content = list.Count();
                    // Total of words in all occurrence ways!
                    lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);

                    OpenMessage(list.Count());
                    CalcLettersDuplicates();
                    CalcLettersDuplicatesSearch();

                    return list.Count();
                }
                catch (Exception)
                {
                    // Rethrowing hands the error to the outer catch, which logs it.
                    throw;
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to return 0, the same value as a search
                // with no matches.
                Settings.setLog("MainPage fillDataTextbox", ex, Settings.LogTypes.ERROR);
            }
            return 0;
        }       
    }
}
