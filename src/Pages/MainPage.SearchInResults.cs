/*
 * Narrows the rows held in listSearch by a second term and rebinds them, grouped by chapter, to
 * whichever result grid is active. The term is reduced to Arabic letters with the alif variants
 * unified. The Tag of the selected search type then chooses the match: by root or by
 * ArabicWordNMAlif through a fresh database query joined back to listSearch by sura and verse, or
 * by substring in Ayah_Text_2 of listSearch itself. listSearch is only read here, so every search
 * starts again from the full result instead of narrowing the previous filter. Each kept row then
 * gets the new term so its highlighting is rebuilt before binding.
 */
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using System.Windows.Data;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// An empty term, or a type Tag with no branch below, rebinds listSearch whole in the
        /// current sort order, which also undoes an earlier filter.
        /// </summary>
        private void btnSearchSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Only Arabic letters are kept, then the hamza, madda and wasla forms of alif
                // become plain alif, so a term typed as أرض is matched as ارض.
                var strSearch = GeneralFunctions.getArabicCharsOnly(txtSearchSearch.Text.Trim()).Replace("أ", "ا").Replace("إ", "ا").Replace("ٱ", "ا").Replace("آ", "ا");
                List<SurahAyahTemp> tmpOrginial = listSearch;
                // Stays 0 unless a branch below runs; each row receives it as _searchedType2.
                int SearchType = 0;
                // A failure while filtering is logged and shown, and the grid keeps its rows.
                try
                {
                    // With nothing selected this is null; then, for a non-empty term, reading Tag
                    // throws and the catch below shows the error message.
                    var searchType = (ComboBoxItem)cmbSearchSearch.SelectedItem;
                    // Tag "0" is the placeholder entry, so a term with no type chosen is refused
                    // before any query runs.
                    if (strSearch.Length > 0 && searchType.Tag.ToString() == "0")
                    {
                        MessageBox.Show("نرجو المعدرة!يرجى إختيار نوع البحث!", "تنبية", MessageBoxButton.OK);
                        return;
                    }
                    if (strSearch.Length > 0)
                    {
                        if (searchType.Tag.ToString() == "1") //جذر المصحف
                        {
                            SearchType = 1;
                            // Searches the whole database for verses with a word whose Word_Root
                            // equals the term. The Distinct runs in the database, and no word
                            // column is projected, so a verse with two words of that root gives
                            // one row.
                            tmpOrginial = (from su in db.Suras
                                           join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                                           join ssa in db.Ayah_Words on new { ay.Sura_ID, ay.Ayah_ID } equals new { ssa.Sura_ID, ssa.Ayah_ID }
                                           where ssa.Word_Root == strSearch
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
                                               Sura_Order_Download = su.Sura_Order_Download,
                                               JuzuNo = ay.JuzuNo,
                                               Sura_Place_Download = su.Sura_Place_Download,
                                               PageNO = ay.PageNO,
                                               PageNoDownload = ay.PageNoDownload,
                                               _searchedStr = searchedStr,
                                               _searchedType = searchedType,
                                               Ayah_Words_Values=ay.Ayah_Words_Values
                                           })
                       .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                            // "1" records ordering by Sura_Order_Download, "0" by Sura_ID; the
                            // same flag is set again after every sort in this method.
                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                            // Keeps only the verses already in listSearch, matched on sura and
                            // verse. _OccID and _RasmWord come from the old row, so each verse
                            // stays under its form. Example: a root hit at sura 2 verse 5, with
                            // listSearch holding 2:5 under forms A and B, gives two rows, one per
                            // form.
                            tmpOrginial = (from newSearch in tmpOrginial
                                           join oldSearch in listSearch on new { newSearch.Sura_ID, newSearch.Ayah_ID } equals new { oldSearch.Sura_ID, oldSearch.Ayah_ID }
                                           select new SurahAyahTemp
                                           {
                                               Sura_ID = newSearch.Sura_ID,
                                               Sura_Name_Ar = newSearch.Sura_Name_Ar,
                                               Sura_Name_En = newSearch.Sura_Name_En,
                                               Ayah_ID = newSearch.Ayah_ID,
                                               Ayah_Text = newSearch.Ayah_Text,
                                               Ayah_Text_2 = newSearch.Ayah_Text_2,
                                               Ayah_Words_Count = newSearch.Ayah_Words_Count,
                                               Ayah_Letter_Count = newSearch.Ayah_Letter_Count,
                                               Sura_Order_Download = newSearch.Sura_Order_Download,
                                               JuzuNo = newSearch.JuzuNo,
                                               Sura_Place_Download = newSearch.Sura_Place_Download,
                                               PageNO = newSearch.PageNO,
                                               PageNoDownload = newSearch.PageNoDownload,
                                               _searchedStr = searchedStr,
                                               _searchedType = searchedType,
                                               _OccID = oldSearch._OccID,
                                               _RasmWord = oldSearch._RasmWord,
                                               Ayah_Words_Values = newSearch.Ayah_Words_Values
                                           })
                       .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                        }
                       
                        else if (searchType.Tag.ToString() == "3") // الأحرف بالألف الممدودة
                        {
                            SearchType = 3;
                            // Same steps as the root search, but a word qualifies only when its
                            // ArabicWordNMAlif equals the whole term.
                            tmpOrginial = (from su in db.Suras
                                           join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                                           join ayw in db.Ayah_Words on new { ay.Sura_ID, ay.Ayah_ID } equals new { ayw.Sura_ID, ayw.Ayah_ID }
                                           where ayw.ArabicWordNMAlif == strSearch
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
                                               Sura_Order_Download = su.Sura_Order_Download,
                                               Sura_Place_Download = su.Sura_Place_Download,
                                               JuzuNo = ay.JuzuNo,
                                               PageNO = ay.PageNO,
                                               PageNoDownload = ay.PageNoDownload,
                                               _searchedStr = searchedStr,
                                               _searchedType = searchedType,
                                               Ayah_Words_Values=ay.Ayah_Words_Values
                                           })
                       .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                            // As in the root branch, joined back to listSearch so only verses
                            // already shown stay, each with its old _OccID and _RasmWord.
                            tmpOrginial = (from newSearch in tmpOrginial
                                           join oldSearch in listSearch on new { newSearch.Sura_ID, newSearch.Ayah_ID } equals new { oldSearch.Sura_ID, oldSearch.Ayah_ID }
                                           select new SurahAyahTemp
                                           {
                                               Sura_ID = newSearch.Sura_ID,
                                               Sura_Name_Ar = newSearch.Sura_Name_Ar,
                                               Sura_Name_En = newSearch.Sura_Name_En,
                                               Ayah_ID = newSearch.Ayah_ID,
                                               Ayah_Text = newSearch.Ayah_Text,
                                               Ayah_Text_2 = newSearch.Ayah_Text_2,
                                               Ayah_Words_Count = newSearch.Ayah_Words_Count,
                                               Ayah_Letter_Count = newSearch.Ayah_Letter_Count,
                                               Sura_Order_Download = newSearch.Sura_Order_Download,
                                               Sura_Place_Download = newSearch.Sura_Place_Download,
                                               JuzuNo = newSearch.JuzuNo,
                                               PageNO = newSearch.PageNO,
                                               PageNoDownload = newSearch.PageNoDownload,
                                               _searchedStr = searchedStr,
                                               _searchedType = searchedType,
                                               _OccID = oldSearch._OccID,
                                               _RasmWord = oldSearch._RasmWord,
                                               Ayah_Words_Values = newSearch.Ayah_Words_Values
                                           })
                       .Distinct().OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                        }
                        else if (searchType.Tag.ToString() == "5") // نص الآيات
                        {
                            SearchType = 5;
                            // Filters listSearch in memory with no database query. Contains is an
                            // ordinal substring test, so the term also matches inside a longer
                            // word.
                            tmpOrginial = listSearch
                        .Where(r => r.Ayah_Text_2.Contains(strSearch))
                        .OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                            CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";
                        }
                    }
                }
                catch (Exception ex)    {
                    Settings.setLog("MainPage btnSearchSearch_Click", ex, Settings.LogTypes.ERROR);
                    MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
                    return;
                }
           
                // Sorted again so the unfiltered path also follows the current sort choice; ToList
                // makes a new list, so listSearch itself is not reordered.
                List<SurahAyahTemp> tmp = tmpOrginial.OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID).ToList();
                CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                // Both earlier returns happen before this line, so neither leaves the loader
                // shown.
                showLoader();

                // Runs synchronously on the UI thread at Background priority. On the substring and
                // unfiltered paths these rows are the listSearch objects themselves, so those
                // objects carry the new term afterwards too.
                Dispatcher.Invoke(() =>
                  {
                      foreach (var rec in tmp)
                      {
                          rec._searchedStr2 = strSearch;
                          rec._searchedType2 = SearchType;
                          // The rows kept from listSearch hold their runs cached: rebuild them.
                          rec._mustUpdate = true;
                          // The value is discarded; it is read after _mustUpdate is set so the row
                          // is rebuilt before the grid binds it.
                          var tmpCol = rec.GetSearchedColor;
                          DoEvents();
                      }
                  }, System.Windows.Threading.DispatcherPriority.Background);

                ListCollectionView Sura_Group = new ListCollectionView(tmp.ToList());
                // Counts rows, so on the rasm grid a verse listed under two forms counts twice.
                lblTotalAyah.Content = tmp.Count();
                lblTotalOccurrenceWords.Content = tmp.Sum(r => r.SearchOccurrenceWords);
                // Groups rows by Sura_ID, so results are shown per chapter; the rasm grid groups
                // them by written form first, as fillDataRasm does.
                if (IsRasmGridActive)
                {
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("_RasmWord"));
                }
                Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));
                // The filtered rows go back to whichever grid is active, matching the grouping
                // chosen just above.
                DataGrid grid = IsRasmGridActive ? dataGridRasm : dataGrid;
                // Items.Clear throws while an ItemsSource is set, so that failure is swallowed and
                // the new ItemsSource replaces the rows anyway; UnselectAll drops a selection left
                // from the earlier rows.
                Dispatcher.Invoke(new Action(() =>
                { try { grid.Items.Clear(); }catch {}; grid.ItemsSource = Sura_Group; grid.UnselectAll(); }));
                
                CalcLettersDuplicatesSearch();
            }
            catch (Exception)
            {
            }
            // Runs after success and after any failure the outer catch silences, but not after the
            // early returns above.
            hideLoader();

        }
    }
}
