/*
 * Shows, in dataGridRasm, every verse that contains one of the written forms stored for one OccID,
 * grouped by the form found and then by chapter. fillDataRasm reads the RasmSet rows of that OccID
 * and matches verse words against their ArabicWordNMAlif values in one database query. It then
 * binds the grouped rows and fills the summary labels. Its rows become listSearch, the list
 * btnSearchSearch_Click later narrows. Sura_Group_Change empties the grid just before the new rows
 * are bound.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuranApp.Utilities;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using Microsoft.Win32;
using System.Data.Entity;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using Component = System.ComponentModel.Component;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using File = System.IO.File;
using FileShare = System.IO.FileShare;
using Line = System.Windows.Shapes.Line;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Grid = System.Windows.Controls.Grid;
using Label = System.Windows.Controls.Label;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Returns the number of rows bound, or 0 when anything in the body throws. Each row copies
        /// the fields searchedStr and searchedType, so these must already hold the current search.
        /// </summary>
        private int fillDataRasm(int OccID)
        {
            try
            {
                var SystemFont = new Settings().SystemFont;
                var SystemFontSize = new Settings().SystemFontSize;
                // The sort combo of the search-in-results bar takes the main sort choice, so these
                // rows and any later filtered rows come out in the same order.
                cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;

                // Materialized because a list's Contains inside an Entity Framework query becomes
                // an IN test over its values, so the join below needs an in-memory list of forms.
                var listRasm = db.RasmSet.Where(r => r.OccID == OccID).ToList();

                listRasm.Select(r => r.ArabicWord).ToList();
                var listRasmNMAlif = listRasm.Select(r => r.ArabicWordNMAlif).ToList();
                listRasm.Select(r => r.ArabicWordNMHamzeh).ToList();

                // Joins each verse with its chapter and with each of its words, and a word
                // qualifies when its Word_Text_2 equals one of the forms. The Distinct runs in the
                // database over the projected columns, so a verse yields one row per distinct
                // ArabicWordNMQuran among its matching words. Rows are ordered by
                // Sura_Order_Download when sort option index 1 is chosen, else by Sura_ID.
                var list =
                    db.Suras.Join(db.Ayahs, su => su.Sura_ID, ay => ay.Sura_ID, (su, ay) => new { sura = su, ayah = ay })
                    .Join(db.Ayah_Words,
                         ssa => new
                         {
                             Sura_ID = ssa.ayah.Sura_ID,
                             Ayah_ID = ssa.ayah.Ayah_ID
                         },
                         ayw => new
                         {
                             Sura_ID = ayw.Sura_ID,
                             Ayah_ID = ayw.Ayah_ID
                         },
                         (ssa, ayw) => new { sura_ayah = ssa, ayah_word = ayw })
                    .Where(ssa => listRasmNMAlif.Contains(ssa.ayah_word.Word_Text_2))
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
                             _searchedStr = searchedStr,
                             _searchedType = searchedType,
                             _OccID = OccID,

                             _RasmWord = ssa.ayah_word.ArabicWordNMQuran,
                             Ayah_Words_Values = ssa.sura_ayah.ayah.Ayah_Words_Values
                            }
                           )
                        .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? (long)r.Sura_Order_Download : r.Sura_ID).ToList();

                // Records the order used: "1" for Sura_Order_Download, "0" for Sura_ID.
                CurrenSortSearch.Text= cmbSortSearch.SelectedIndex == 1?"1":"0";

                showLoader();

                // The distinct ArabicWordNMQuran values actually found; their count and their list
                // feed the summary text below.
                var listRasmNMQuran = list.Select(r => r._RasmWord).Distinct().ToList();

                // Invoke returns only after the delegate ran, so the grid is emptied before the
                // new view is assigned below.
                Dispatcher.Invoke(() => Sura_Group_Change(), System.Windows.Threading.DispatcherPriority.Background);

                // Groups by _RasmWord first and Sura_ID second, so each form heads its own group
                // with its chapters nested under it.
                var Sura_Group = new ListCollectionView(list.ToList());
                Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("_RasmWord"));
                Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));

                Dispatcher.Invoke(() =>
               { dataGridRasm.ItemsSource = Sura_Group;  });

                // Maps each spelling found in the verses back to its written form, taking the
                // first listRasm row that shares it; a spelling no row shares stands for itself.
                var listRSm = String.Join(" ، ",
                    from r in listRasmNMQuran
                    select listRasm.Where(rr => rr.ArabicWordNMQuran == r).Select(rr => rr.ArabicWord).FirstOrDefault() ?? r
                    );

                // {1} is the number of distinct forms found, not of verses, and {3} comes from the
                // first RasmSet row. When the OccID has no RasmSet rows, listRasm[0] throws here
                // after the grid was bound to an empty view, and the method returns 0.
                var TotalOccurrenceWordsRsm = string.Format("تكررت كلمة ({0}) {1} مرة/مرات بالأشكال التالية: ({2}) بينما تكتب إملائياً ({3})", _searchedStr, listRasmNMQuran.Count(), listRSm, listRasm[0].ArabicWordNMHamzeh);

                // Kept so that btnSearchSearch_Click filters from this full result.
                listSearch = list.ToList();
                lblTotalAyah.Content = list.Count();
                lblTotalOccurrenceWordsRsm.Text = TotalOccurrenceWordsRsm;
                lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);
                OpenMessage(list.Count());
                CalcLettersDuplicates();
                CalcLettersDuplicatesSearch();
                lblTotalOccurrenceWordsRsm.Visibility = Visibility.Visible;

                return list.Count();
            }
            catch (Exception ex)
            {

                Settings.setLog("MainPage fillDataRasm", ex, Settings.LogTypes.ERROR);
            }
            // Reached only when the try block threw; a successful run returns above.
            hideLoader();
            return 0;
        }

        /// <summary>
        /// Drops the previous occurrence groups from the grid before the new ones are bound.
        /// </summary>
        private void Sura_Group_Change()
        {
            dataGridRasm.ItemsSource = null;
        }

    }
}
