/*
 * Finds every ayah containing a word whose root equals the current search string, joining suras,
 * ayahs and ayah words into SurahAyahTemp rows. The rows are sorted by sura number or download
 * order and grouped by Sura_ID in a ListCollectionView bound to the data grid. It then fills the
 * total labels, shows a message and runs the letter duplicate counts. It returns the number of
 * matching rows, or 0 when any step throws.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using System;
using QuranApp.sqliteModal;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuranApp.Utilities;
using QuranApp.Entities;
using System.Collections.Generic;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        #region Threads

        private int fillDataRootTextbox()
        {
            try
            {
                // Font settings are read once here and copied into every row so the grid can style
                // each ayah.
                var SystemFont = new Settings().SystemFont;
                var SystemFontSize = new Settings().SystemFontSize;
                // The search string is copied before the Dispatcher call rewrites _searchedStr.
                // The root filter therefore uses the value as it was on entry, while each row
                // carries the Arabic-only version.
                var searchStr = _searchedStr;
                Dispatcher.Invoke(() =>
                {
                    _searchedStr = GeneralFunctions.getArabicCharsOnly(_searchedStr);
                });

                List<SurahAyahTemp> list;
                ListCollectionView Sura_Group = null;

                {
                    // The search sort box follows the main sort choice before the query reads its
                    // index.
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;
                    list = (from su in db.Suras
                            join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                            join ayw in db.Ayah_Words on new { ay.Sura_ID, ay.Ayah_ID } equals new { ayw.Sura_ID, ayw.Ayah_ID }
                            where (ayw.Word_Root == searchStr)
                            select new SurahAyahTemp
                            {

                                Sura_ID = ay.Sura_ID,
                                Sura_Name_Ar = su.Sura_Name_Ar,
                                Sura_Name_En = su.Sura_Name_En,
                                Ayah_ID = ay.Ayah_ID,
                                Ayah_Text = ay.Ayah_Text,
                                Ayah_Text_2 = ay.Ayah_Text_2,
                                Ayah_Words_Count = ay.Ayah_Words_Count,
                                Ayah_Letter_Count = ay.Ayah_Letter_Count,
                                SystemFontStyle = SystemFont,
                                SystemFontSizeStyle = SystemFontSize,
                                Sura_Order_Download = su.Sura_Order_Download,
                                Sura_Place_Download = su.Sura_Place_Download,
                                JuzuNo = ay.JuzuNo,
                                PageNO = ay.PageNO,
                                PageNoDownload = ay.PageNoDownload,
                                _searchedStr = _searchedStr,
                                _searchedType = _searchedType,
                                Ayah_Words_Values = ay.Ayah_Words_Values
                            }).Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? (long)r.Sura_Order_Download : r.Sura_ID).ToList();
                }

                // Stores the active sort mode as "1" or "0" for other code to read.
                CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                showLoader();

                            Dispatcher.Invoke(() =>
                            {
                                Sura_Group = new ListCollectionView(list.ToList());
                                // Grouping on Sura_ID puts matching ayahs under one header per
                                // sura.
                                Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));

                            }, System.Windows.Threading.DispatcherPriority.Background);

                Dispatcher.Invoke(() =>
                {
                    dataGrid.ItemsSource = Sura_Group;
                });
                listSearch = list.ToList();
                lblTotalAyah.Content = list.Count();
                lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);
                OpenMessage(list.Count());
                CalcLettersDuplicates();
                CalcLettersDuplicatesSearch();
                return list.Count();
            }
            catch (Exception ex)
            {
                // After logging, control falls through to return 0, so a failed search looks like
                // zero matches.
                Settings.setLog("MainPage fillDataRootTextbox", ex, Settings.LogTypes.ERROR);
            }
            return 0;
        }
        #endregion
    }
}
