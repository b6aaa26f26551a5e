/*
 * Runs a search by word root and shows the matching verses in the result grid, grouped by sura,
 * along with totals and letter counts. fillDataRoot joins suras, ayahs and their words, keeps
 * ayahs that have a word whose root equals _searchedStr, and turns each into a SurahAyahTemp
 * carrying the search string, search type and font settings. The attached InlinesSource property
 * then lets each result row's TextBlock show a verse as a list of coloured runs. DoEvents lets the
 * dispatcher finish queued background work.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using MahApps.Metro.Controls.Dialogs;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.Entity;
using QuranApp.Entities;
using NAudio.Wave;
using System.Data.SQLite;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Documents;
namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Returns the number of matching ayahs, or 0 after logging if anything in the search or
        /// the UI update throws.
        /// </summary>
        private int fillDataRoot()
        {
            try
            {
                // Font name and size are read once into locals so the query copies plain values
                // into every row.
                string SystemFont = new Utilities.Settings().SystemFont;
                double SystemFontSize = new Utilities.Settings().SystemFontSize;

                // The Where clause below compares against this local copy of the search string.
                string searchStr = _searchedStr;
                Dispatcher.Invoke(() =>
                {

                });

                try
                {
                    // The search sort combo takes the main sort choice before the ordering below
                    // reads it.
                    cmbSortSearch.SelectedIndex = cmbSort.SelectedIndex;

                    // Each ayah word whose Word_Root equals searchStr yields one joined row, so an
                    // ayah with two such words appears twice before Distinct. The order is by
                    // Sura_Order_Download when index 1 is chosen and by Sura_ID otherwise; for
                    // example, sura 2 sorts before sura 96 by Sura_ID but can come after it by
                    // download order.
                    var list = db.Suras.Join(db.Ayahs, su => su.Sura_ID, ay => ay.Sura_ID, (su, ay) => new { sura = su, ayah = ay })
                        .Join(db.Ayah_Words, ssa => new { S = ssa.ayah.Sura_ID, A = ssa.ayah.Ayah_ID }, ayw => new { S = ayw.Sura_ID, A = ayw.Ayah_ID }, (sura_ayah, ayah_word) => new { sura_ayah, ayah_word })
                        .Where(r => r.ayah_word.Word_Root == searchStr)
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
                            _searchedStr = this._searchedStr,
                            _searchedType = this._searchedType,
                            Ayah_Words_Values = ssa.sura_ayah.ayah.Ayah_Words_Values
                        }).Distinct().OrderBy(r => (cmbSortSearch.SelectedIndex == 1 ? r.Sura_Order_Download : r.Sura_ID)).ToList();

                    // Records the order just used: "1" for download order and "0" for sura number.
                    CurrenSortSearch.Text = cmbSortSearch.SelectedIndex == 1 ? "1" : "0";

                    showLoader();

                    Dispatcher.Invoke(() =>
                    {
                    }, DispatcherPriority.Background);

                    // The list is already sorted, so the groups appear in that order with one
                    // group per Sura_ID.
                    var Sura_Group = new ListCollectionView(list.ToList());
                    Sura_Group.GroupDescriptions.Add(new PropertyGroupDescription("Sura_ID"));
                    // The grid's ItemsSource is set through the grid's own dispatcher.
                    dataGrid.Dispatcher.Invoke(() =>
                    {
                        dataGrid.ItemsSource = Sura_Group;
                    });
                    // Keeps a separate copy of the results in listSearch for use outside this
                    // method.
                    listSearch = list.ToList();
                    lblTotalAyah.Content = list.Count();
                    // Adds up each row's SearchOccurrenceWords, so this total can be larger than
                    // the ayah count.
                    lblTotalOccurrenceWords.Content = list.Sum(r => r.SearchOccurrenceWords);
                    OpenMessage(list.Count());

                    CalcLettersDuplicates();
                    CalcLettersDuplicatesSearch();


                    return list.Count();
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception exp) { Utilities.Settings.setLog("MainPage fillDataRoot", exp, Utilities.Settings.LogTypes.ERROR); }

            return 0;
        }

        /// <summary>
        /// A Background-priority Invoke blocks until the dispatcher has handled pending work of
        /// higher priority, such as layout and rendering, and then runs an empty delegate.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                  new Action(delegate { }));
        }

        /// <summary>
        /// The coloured runs of a verse (SurahAyahTemp.GetSearchedColor) shown as the inlines of a
        /// result row's TextBlock.
        /// </summary>
        public static readonly DependencyProperty InlinesSourceProperty = DependencyProperty.RegisterAttached(
            "InlinesSource", typeof(object), typeof(MainPage), new PropertyMetadata(null, OnInlinesSourceChanged));

        /// <summary>
        /// Getter for the attached property, read by the WPF binding system.
        /// </summary>
        public static object GetInlinesSource(DependencyObject element)
        {
            return element.GetValue(InlinesSourceProperty);
        }

        public static void SetInlinesSource(DependencyObject element, object value)
        {
            element.SetValue(InlinesSourceProperty, value);
        }

        /// <summary>
        /// Old inlines are cleared first, so a new value replaces the text instead of adding to it.
        /// A value that is null or is not a sequence of Run leaves the TextBlock empty, and targets
        /// that are not TextBlocks are ignored.
        /// </summary>
        private static void OnInlinesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBlock textBlock = d as TextBlock;
            if (textBlock == null)
                return;
            textBlock.Inlines.Clear();
            IEnumerable<Run> runs = e.NewValue as IEnumerable<Run>;
            if (runs == null)
                return;
            // Copying the sequence to a list means it is enumerated only once before any runs are
            // moved.
            foreach (Run run in runs.ToList())
            {
                // A run sits in one TextBlock at a time: a recycled row takes it from the old one.
                TextBlock oldTextBlock = run.Parent as TextBlock;
                if (oldTextBlock != null)
                    oldTextBlock.Inlines.Remove(run);
                textBlock.Inlines.Add(run);
            }
        }
    }
}
