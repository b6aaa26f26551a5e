/*
 * Shows the verses that the database links to one verse, given by Sura_ID and Ayah_ID, grouped
 * into up to four titled sections. It also lets the user highlight a search term inside those
 * entries and open any listed verse in a new main tab. fillSimilars must run first: it queries the
 * similarity tables, renders the sections into txtSimilar, and stores each section's entry texts
 * and "sura##ayah" tags in the header and body collections. Search then rebuilds txtSimilar only
 * from those stored lists, so its output reflects the last fillSimilars call. Every entry Run from
 * either method carries its verse tag and sends double-clicks to run_MouseDown.
 */
using MahApps.Metro.Controls;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for SimilarPage.xaml
    /// </summary>
    public partial class SimilarPage : Page
    {
        /// <summary>
        /// If set, run_MouseDown closes this window before it opens the chosen verse in a new tab.
        /// </summary>
        private MetroWindow metroWindow;
        /// <summary>
        /// Projection target for the letter-similarity queries: it holds only the sura/ayah pair of
        /// a linked verse, so those rows can go through Distinct before being joined back to the
        /// verse text.
        /// </summary>
        private class SuraAyahIds
        {
            public long Sura_ID { get; set; }
            public long Ayah_ID { get; set; }
        }
        /// <summary>
        /// The verse whose linked verses are shown; set both before calling fillSimilars, which
        /// also uses them to decide whether the previous/next buttons are enabled.
        /// </summary>
        public int Sura_ID { get; set; }
        public int Ayah_ID { get; set; }
        sqliteDBModel db;
        /// <summary>
        /// Concatenation of every title and entry written by fillSimilars; it is only checked for
        /// emptiness to choose the return value.
        /// </summary>
        private String Similar_Text;
        /// <summary>
        /// Section titles in display order; each title is the key into Similar_Text_Body and
        /// Similar_Text_Body_IDs, which Search walks to rebuild the view.
        /// </summary>
        private List<String> Similar_Text_Header;
        /// <summary>
        /// For each section, the formatted entry texts in display order, exactly as first rendered.
        /// </summary>
        private Dictionary<String, List<String>> Similar_Text_Body;
        /// <summary>
        /// For each section, the "suraID##ayahID" tag of each entry, at the same index as its text
        /// in Similar_Text_Body.
        /// </summary>
        private Dictionary<String, List<String>> Similar_Text_Body_IDs;
        /// <summary>
        /// Opaque brush painted behind each search match.
        /// </summary>
        SolidColorBrush brushBackground = new SolidColorBrush(Color.FromArgb(255, 255, 242, 157));

        /// <summary>
        /// Builds the XAML content and creates the database model, with the "DataDirectory"
        /// argument, that every lookup on this page uses.
        /// </summary>
        public SimilarPage()
        {
            InitializeComponent();
            if (db == null)
                db = new sqliteDBModel("DataDirectory");
        }

        /// <summary>
        /// On grid load, hides the previous/next buttons and caps the results panel 200 units below
        /// the grid's current height.
        /// </summary>
        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            btnPageNext.Visibility = System.Windows.Visibility.Collapsed;
            btnPagePrev.Visibility = System.Windows.Visibility.Collapsed;
            pnlContainer.MaxHeight = MainGrid.ActualHeight - 200;

        }


        /// <summary>
        /// Loads all verses linked to the current verse, renders them into txtSimilar in sections,
        /// and returns 1 if at least one section was produced, else 0. It is declared async but
        /// contains no await, so it runs synchronously on the caller's thread. Any exception,
        /// including one from a missing sura or verse, is swallowed and yields 0.
        /// </summary>
        public async Task<int> fillSimilars()
        {

            try
            {

                // Used for the heading of the original verse; if either lookup finds nothing, the
                // dereference inside the Dispatcher block throws and the method returns 0.
                var objSura = db.Suras.Where(r => r.Sura_ID == Sura_ID).FirstOrDefault();
                var objAyah = db.Ayahs.Where(r => r.Ayah_ID == Ayah_ID && r.Sura_ID == Sura_ID).FirstOrDefault();

                // Whole-verse similarity: takes the current verse's rows in Similar_VersesSet and
                // self-joins them on (SimID, Type_ID) to reach every verse in the same groups. It
                // drops the current verse and joins back to the sura/ayah pairs for names and
                // text. Each result keeps its similarity row, whose Type_ID later picks the
                // section. Example: if 2:5 shares group 7, type 1, with 3:4 and 9:1, the results
                // are 3:4 and 9:1, both with Type_ID 1.
                var listDataSim = db.Suras.Join(
                    db.Ayahs, su => su.Sura_ID, ay => ay.Sura_ID, (su, ay) => new { sura = su, ayah = ay }).Join(
                    db.Similar_VersesSet.Where(r => r.Ayah_ID == Ayah_ID && r.Sura_ID == Sura_ID)
                    .Join(
                           db.Similar_VersesSet,
                           selected => new { SimID = selected.SimID, Type_ID = selected.Type_ID },
                           sim => new { SimID = sim.SimID, Type_ID = sim.Type_ID },
                          (ssa, sim) => sim).Where(r => !(r.Ayah_ID == Ayah_ID && r.Sura_ID == Sura_ID)),
                    ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID },
                    sim => new { sim.Sura_ID, sim.Ayah_ID },
                    (ssa, sim) => new { sura_ayah = ssa, similer = sim })
                    .ToList();

                // Repeated words with SimType 1: the same self-join pattern on Similar_LettersSet,
                // keyed by (SimID, SimType), reduced to distinct sura/ayah pairs and materialized
                // into a list. AsEnumerable makes the join with that list run in memory. Results
                // are ordered by sura, then by verse.
                var listDataSimLettersMushakal = db.Suras.Join(
                    db.Ayahs, su => su.Sura_ID, ay => ay.Sura_ID, (su, ay) => new { sura = su, ayah = ay }).AsEnumerable().Join(
                    db.Similar_LettersSet.Where(r => r.Ayah_ID == Ayah_ID &&
                    r.Sura_ID == Sura_ID
                    && r.SimType == 1)
                    .Join(
                    db.Similar_LettersSet,
                         selected => new { SimID = selected.SimID, SimType = selected.SimType },
                         sim => new { SimID = sim.SimID, SimType = sim.SimType },
                          (ssa, sim) => sim).Where(r => !(r.Ayah_ID == Ayah_ID && r.Sura_ID == Sura_ID))
                          .Select(r => new SuraAyahIds { Sura_ID = r.Sura_ID, Ayah_ID = r.Ayah_ID }).Distinct().ToList(),
                    ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID },
                    sim => new { sim.Sura_ID, sim.Ayah_ID },
                    (ssa, sim) => new { sura_ayah = ssa, similer = sim })
                    .OrderBy(r => r.similer.Sura_ID).ThenBy(r => r.similer.Ayah_ID)
                    .ToList();


                // Same as the previous query but for SimType 2; these entries are later rendered
                // with Ayah_Text_2 instead of Ayah_Text.
                var listDataSimLettersNonMushakal = db.Suras.Join(
                   db.Ayahs, su => su.Sura_ID, ay => ay.Sura_ID, (su, ay) => new { sura = su, ayah = ay }).AsEnumerable().Join(
                   db.Similar_LettersSet.Where(r => r.Ayah_ID == Ayah_ID &&
                   r.Sura_ID == Sura_ID
                   && r.SimType == 2)
                   .Join(
                   db.Similar_LettersSet,
                        selected => new { SimID = selected.SimID, SimType = selected.SimType },
                        sim => new { SimID = sim.SimID, SimType = sim.SimType },
                         (ssa, sim) => sim).Where(r => !(r.Ayah_ID == Ayah_ID && r.Sura_ID == Sura_ID))
                         .Select(r => new SuraAyahIds { Sura_ID = r.Sura_ID, Ayah_ID = r.Ayah_ID }).Distinct().ToList(),
                   ssa => new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID },
                   sim => new { sim.Sura_ID, sim.Ayah_ID },
                   (ssa, sim) => new { sura_ayah = ssa, similer = sim })
                   .OrderBy(r => r.similer.Sura_ID).ThenBy(r => r.similer.Ayah_ID)
                   .ToList();


                // Control updates and the rebuilding of the stored section lists run through the
                // page's Dispatcher, which blocks until the delegate finishes. Because the lists
                // are recreated here, a later Search sees only this call's results.
                Dispatcher.Invoke(delegate
                {

                    Similar_Text_Header = new List<string>();
                    Similar_Text_Body = new Dictionary<string, List<string>>();
                    Similar_Text_Body_IDs = new Dictionary<string, List<string>>();
                    // Clearing Text removes the inlines left by an earlier fill or search.
                    txtSimilar.Text = "";
                    Similar_Text = "";
                    // The original verse appears separately in txtOrginal: sura name and verse
                    // number, then the verse text on a new line.
                    txtOrginal.Text = string.Format("سورة {0} - آية رقم ({1}) {2}",
                        objSura.Sura_Name_Ar,
                        objAyah.Ayah_ID,
                        Environment.NewLine + objAyah.Ayah_Text);


                    // Type_ID 1 forms the first section, and Type_ID 2 and 3 are merged into the
                    // second; rows with any other Type_ID appear in no section.
                    var listDataSimVerses100Percent = listDataSim.Where(r => r.similer.Type_ID == 1).OrderBy(r => r.similer.Sura_ID).ThenBy(r => r.similer.Ayah_ID).ToList();

                    var listDataSimVerses90Percent = listDataSim.Where(r => r.similer.Type_ID == 2 || r.similer.Type_ID == 3).OrderBy(r => r.similer.Sura_ID).ThenBy(r => r.similer.Ayah_ID).ToList();







                    // Each of the four blocks below is skipped when its list is empty, so titles
                    // and dictionary keys exist only for non-empty sections. The four titles
                    // differ, so Dictionary.Add never meets a duplicate key within one call.
                    if (listDataSimVerses100Percent.Count > 0)
                    {
                        string strTitle1 = "* تشابه آيات 100%" + Environment.NewLine;
                        txtSimilar.Inlines.Add(new Run(strTitle1) { FontSize = 28, FontWeight = FontWeights.Bold });
                        Similar_Text = Similar_Text + strTitle1;


                        // The title string, trailing newline included, is the key Search uses to
                        // fetch this section's entries.
                        Similar_Text_Header.Add(strTitle1);
                        List<string> similarList = new List<string>();
                        List<string> similarListIDs = new List<string>();

                        for (int x = 0; x < listDataSimVerses100Percent.Count; x++)
                        {

                            // Each entry ends with two newlines, leaving a blank line between
                            // entries; Search later re-renders this exact string.
                            string header = string.Format("سورة {0} | اية رقم ({1}) {2}",
                                    listDataSimVerses100Percent[x].sura_ayah.sura.Sura_Name_Ar,
                                    listDataSimVerses100Percent[x].sura_ayah.ayah.Ayah_ID,
                                    listDataSimVerses100Percent[x].sura_ayah.ayah.Ayah_Text + Environment.NewLine + Environment.NewLine);
                            // Tag holds "suraID##ayahID", e.g. "3##4", which run_MouseDown splits
                            // to open the verse; the same value goes into similarListIDs so Search
                            // can tag its rebuilt runs.
                            Run runHeader = new Run(header) { FontSize = 18, Tag = listDataSimVerses100Percent[x].sura_ayah.sura.Sura_ID + "##" + listDataSimVerses100Percent[x].sura_ayah.ayah.Ayah_ID };
                            runHeader.MouseDown += run_MouseDown;
                            // txtSimilar is enabled once it holds an entry; a disabled WPF element
                            // receives no mouse input, so the runs could not be double-clicked.
                            txtSimilar.IsEnabled = true;
                            txtSimilar.Inlines.Add(runHeader);
                            Similar_Text = Similar_Text + header;
                            similarList.Add(header);
                            similarListIDs.Add(listDataSimVerses100Percent[x].sura_ayah.sura.Sura_ID + "##" + listDataSimVerses100Percent[x].sura_ayah.ayah.Ayah_ID);

                        }
                        // The text list and the ID list are stored under the same title and stay
                        // index-aligned.
                        Similar_Text_Body.Add(strTitle1, similarList);
                        Similar_Text_Body_IDs.Add(strTitle1, similarListIDs);
                    }
                    if (listDataSimVerses90Percent.Count > 0)
                    {
                        string strTitle1 = "* تشابه آيات أكثر من 90%" + Environment.NewLine;
                        txtSimilar.Inlines.Add(new Run(strTitle1) { FontSize = 28, FontWeight = FontWeights.Bold });
                        Similar_Text = Similar_Text + strTitle1;
                        Similar_Text_Header.Add(strTitle1);
                        List<string> similarList = new List<string>();
                        List<string> similarListIDs = new List<string>();
                        for (int x = 0; x < listDataSimVerses90Percent.Count; x++)
                        {

                            string header = string.Format("سورة {0} | اية رقم ({1}) {2}",
                                    listDataSimVerses90Percent[x].sura_ayah.sura.Sura_Name_Ar,
                                    listDataSimVerses90Percent[x].sura_ayah.ayah.Ayah_ID,
                                    listDataSimVerses90Percent[x].sura_ayah.ayah.Ayah_Text + Environment.NewLine + Environment.NewLine);
                            Run runHeader = new Run(header) { FontSize = 18, Tag = listDataSimVerses90Percent[x].sura_ayah.sura.Sura_ID + "##" + listDataSimVerses90Percent[x].sura_ayah.ayah.Ayah_ID };
                            runHeader.MouseDown += run_MouseDown;
                            txtSimilar.IsEnabled = true;
                            txtSimilar.Inlines.Add(runHeader);
                            Similar_Text = Similar_Text + header;
                            similarList.Add(header);
                            similarListIDs.Add(listDataSimVerses90Percent[x].sura_ayah.sura.Sura_ID + "##" + listDataSimVerses90Percent[x].sura_ayah.ayah.Ayah_ID);

                        }
                        Similar_Text_Body.Add(strTitle1, similarList);
                        Similar_Text_Body_IDs.Add(strTitle1, similarListIDs);

                    }

                    // Word repetition with diacritics (SimType 1); the entry text comes from
                    // Ayah_Text like the two verse sections.
                    if (listDataSimLettersMushakal.Count > 0)
                    {
                        string strTitle1 = "* تكرار كلمات مع تشكيل" + Environment.NewLine;
                        txtSimilar.Inlines.Add(new Run(strTitle1) { FontSize = 28, FontWeight = FontWeights.Bold });
                        Similar_Text = Similar_Text + strTitle1;
                        Similar_Text_Header.Add(strTitle1);
                        List<string> similarList = new List<string>();
                        List<string> similarListIDs = new List<string>();
                        for (int x = 0; x < listDataSimLettersMushakal.Count; x++)
                        {

                            string header = string.Format("سورة {0} | اية رقم ({1}) {2}",
                                    listDataSimLettersMushakal[x].sura_ayah.sura.Sura_Name_Ar,
                                    listDataSimLettersMushakal[x].sura_ayah.ayah.Ayah_ID,
                                    listDataSimLettersMushakal[x].sura_ayah.ayah.Ayah_Text + Environment.NewLine + Environment.NewLine);


                            Run runHeader = new Run(header) { FontSize = 18, Tag = listDataSimLettersMushakal[x].sura_ayah.sura.Sura_ID + "##" + listDataSimLettersMushakal[x].sura_ayah.ayah.Ayah_ID };
                            runHeader.MouseDown += run_MouseDown;
                            txtSimilar.IsEnabled = true;
                            txtSimilar.Inlines.Add(runHeader);
                            Similar_Text = Similar_Text + header;
                            similarList.Add(header);
                            similarListIDs.Add(listDataSimLettersMushakal[x].sura_ayah.sura.Sura_ID + "##" + listDataSimLettersMushakal[x].sura_ayah.ayah.Ayah_ID);

                        }

                        Similar_Text_Body.Add(strTitle1, similarList);
                        Similar_Text_Body_IDs.Add(strTitle1, similarListIDs);
                    }


                    // SimType 2 entries are built from Ayah_Text_2, so Search looks for its key in
                    // that text for this section.
                    if (listDataSimLettersNonMushakal.Count > 0)
                    {
                        string strTitle1 = "* تكرار كلمات بدون تشكيل" + Environment.NewLine;
                        txtSimilar.Inlines.Add(new Run(strTitle1) { FontSize = 28, FontWeight = FontWeights.Bold });
                        Similar_Text = Similar_Text + strTitle1;
                        Similar_Text_Header.Add(strTitle1);
                        List<string> similarList = new List<string>();
                        List<string> similarListIDs = new List<string>();
                        for (int x = 0; x < listDataSimLettersNonMushakal.Count; x++)
                        {

                            string header = string.Format("سورة {0} | اية رقم ({1}) {2}",
                                    listDataSimLettersNonMushakal[x].sura_ayah.sura.Sura_Name_Ar,
                                    listDataSimLettersNonMushakal[x].sura_ayah.ayah.Ayah_ID,
                                    listDataSimLettersNonMushakal[x].sura_ayah.ayah.Ayah_Text_2 + Environment.NewLine + Environment.NewLine);


                            Run runHeader = new Run(header) { FontSize = 18, Tag = listDataSimLettersNonMushakal[x].sura_ayah.sura.Sura_ID + "##" + listDataSimLettersNonMushakal[x].sura_ayah.ayah.Ayah_ID };
                            runHeader.MouseDown += run_MouseDown;
                            txtSimilar.IsEnabled = true;
                            txtSimilar.Inlines.Add(runHeader);
                            Similar_Text = Similar_Text + header;
                            similarList.Add(header);
                            similarListIDs.Add(listDataSimLettersNonMushakal[x].sura_ayah.sura.Sura_ID + "##" + listDataSimLettersNonMushakal[x].sura_ayah.ayah.Ayah_ID);

                        }

                        Similar_Text_Body.Add(strTitle1, similarList);
                        Similar_Text_Body_IDs.Add(strTitle1, similarListIDs);

                    }

                });

                // Previous is disabled only at sura 1, verse 1, and next only at sura 114, verse
                // 6; these lines run outside the Dispatcher block on the caller's thread.
                if (Sura_ID == 1 && Ayah_ID == 1)
                {
                    btnPagePrev.IsEnabled = false;
                }
                else
                {
                    btnPagePrev.IsEnabled = true;
                }

                if (Sura_ID == 114 && Ayah_ID == 6)
                {
                    btnPageNext.IsEnabled = false;
                }
                else
                {
                    btnPageNext.IsEnabled = true;
                }

                // Similar_Text is non-empty exactly when at least one section was written.
                if (string.IsNullOrEmpty(Similar_Text))
                    return 0;
                return 1;

            }
            catch (Exception ex)
            {

            }
            // Reached only after a caught exception.
            return 0;
        }

        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Concatenating with an empty string turns a null Tag into an empty message instead of
            // throwing.
            MessageBox.Show("" + ((Label)sender).Tag);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enter in the search box runs the same search as the button; any error is ignored.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    Search();
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Search();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Rebuilds txtSimilar from the lists stored by fillSimilars, highlighting every occurrence
        /// of the trimmed search text and scrolling to the first one. Characters for which
        /// isArabicCharsOnly is false are skipped inside a candidate match, and one such character
        /// right after a match is included in it. A key can therefore still match text where those
        /// characters fall between or after its letters. If fillSimilars has not filled the lists,
        /// the exception is swallowed and nothing is shown.
        /// </summary>
        private void Search()
        {
            try
            {
                Run runToScroll = null;
                // Every section is written out again whether or not it contains a match.
                txtSimilar.Text = "";
                bool found = false;
                for (int i = 0; i < Similar_Text_Header.Count(); i++)
                {
                    // The text and tag of an entry are read at the same index k, which relies on
                    // the two lists being index-aligned.
                    List<string> similarList = Similar_Text_Body[Similar_Text_Header[i]];
                    List<string> similarListIDs = Similar_Text_Body_IDs[Similar_Text_Header[i]];
                    txtSimilar.Inlines.Add(new Run(Similar_Text_Header[i])
                    {
                        FontSize = 28,
                        FontWeight = FontWeights.Bold
                    });
                    for (int k = 0; k < similarList.Count; k++)
                    {

                        List<int> index = new List<int>();
                        List<int> indexlast = new List<int>();
                        string strText = similarList[k];
                        string strID = similarListIDs[k];
                        // An empty key leaves index empty, so each entry is written as plain text
                        // and the warning below is shown.
                        string key = txtSearch.Text.Trim();
                        if (key.Length > 0)
                        {
                            for (int i1 = 0; i1 < strText.Length; i1++)
                            {
                                // A candidate match can start only where the text character equals
                                // the first key character.
                                if (strText[i1] == key[0])
                                {

                                    bool matched = false;
                                    int start = -1, last = -1;
                                    int search_index = i1;
                                    // search_index walks the text while i2 walks the key; on a
                                    // skipped text character i2 is decremented before the loop
                                    // increments it, so i2 advances only on a matched character.
                                    for (int i2 = 0; i2 < key.Length; i2++)
                                    {
                                        if (key[i2] == strText[search_index])
                                        {
                                            if (i2 == 0)
                                                start = search_index;
                                            if (i2 == key.Length - 1)
                                            {
                                                // After the last key character matches, one
                                                // following character that fails isArabicCharsOnly
                                                // is pulled into the match, so a mark on the final
                                                // letter is highlighted too.
                                                if (search_index + 1 < strText.Length)
                                                {
                                                    if (!strText[search_index + 1].ToString().isArabicCharsOnly())
                                                    {
                                                        search_index += 1;
                                                    }
                                                }
                                                last = search_index;
                                                // Resuming the outer scan after the match end keeps
                                                // matches from overlapping.
                                                i1 = search_index;
                                                matched = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // A mismatching character that fails isArabicCharsOnly
                                            // is skipped, and the same key character is tried
                                            // against the next text character; a mismatching
                                            // character that passes the check ends this candidate.
                                            if (!strText[search_index].ToString().isArabicCharsOnly())
                                            {
                                                i2 -= 1;
                                            }
                                            else
                                            {
                                                matched = false;
                                                break;
                                            }
                                        }

                                        search_index += 1;
                                        // Running out of text before the whole key has matched
                                        // leaves matched false.
                                        if (search_index >= strText.Length)
                                        {
                                            break;
                                        }
                                    }
                                    // Example: key XY and text X m Y m Z, where X, Y and Z pass
                                    // isArabicCharsOnly and m fails it. Start is 0, the first m is
                                    // skipped, Y matches at 2, and the trailing m is included. The
                                    // match spans 0 to 3, and the scan resumes at 4.
                                    if (matched)
                                    {
                                        index.Add(start);
                                        indexlast.Add(last);
                                    }


                                }
                            }

                        }

                        // startSub is the first character of this entry not yet emitted.
                        int startSub = 0;
                        if (index.Count > 0)
                        {
                            found = true;
                            for (int j = 0; j < index.Count; j++)
                            {
                                // Unhighlighted text between the previous match and this one;
                                // every run keeps the entry's tag, so a double-click anywhere on
                                // the entry opens its verse.
                                Run run = new Run(strText.Substring(startSub, index[j] - startSub)) { Tag = strID };
                                run.MouseDown += run_MouseDown;
                                txtSimilar.Inlines.Add(run);


                                // Only the first match of the whole search becomes runToScroll,
                                // the target for scrolling below.
                                if (j == 0 && runToScroll == null)
                                {
                                    runToScroll = new Run(strText.Substring(index[j], indexlast[j] - index[j] + 1)) { Background = brushBackground, Tag = strID };
                                    runToScroll.MouseDown += run_MouseDown;
                                    txtSimilar.Inlines.Add(runToScroll);
                                }
                                else
                                {
                                    var runresult = new Run(strText.Substring(index[j], indexlast[j] - index[j] + 1)) { Background = brushBackground, FontSize = 18, Tag = strID };
                                    runresult.MouseDown += run_MouseDown;
                                    txtSimilar.Inlines.Add(runresult);
                                }
                                // Example: a match spanning 5 to 8 emits characters 0 to 4, then
                                // the highlight 5 to 8, and sets startSub to 9.
                                startSub = indexlast[j] + 1;
                            }
                        }
                        // The tail runs from startSub up to, but not including, the entry's last
                        // character. Example: length 20 with startSub 9 gives Substring(9, 10),
                        // which covers characters 9 to 18.
                        var runLast = new Run(strText.Substring(startSub, strText.Length - startSub - 1)) { FontSize = 18, Tag = strID };
                        runLast.MouseDown += run_MouseDown;
                        txtSimilar.Inlines.Add(runLast);
                    }

                }

                // The warnings come after rendering, so the sections stay visible when the key is
                // empty or nothing matched.
                if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
                    MessageBox.Show("الرجاء إدخال كلمة البحث", "تنبية", MessageBoxButton.OK);
                else if (!found)
                    MessageBox.Show("نرجو المعدرة! لا نتائج بحث!", "تنبية", MessageBoxButton.OK);




                // DoEvents lets pending layout finish so the new run has a position before
                // BringIntoView scrolls to it.
                if (runToScroll != null)
                {
                    DoEvents();
                    runToScroll.BringIntoView();
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void btnPagePrev_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnPageNext_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Each time the search box gains focus, a touch keyboard provider is created and asked to
        /// switch to Arabic; failures are ignored.
        /// </summary>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var keyProvider = new TouchKeyboardProvider();
                keyProvider.ChangeLanguageToArabic();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Blocks until the dispatcher has processed queued work above Background priority, such as
        /// layout and rendering, by invoking an empty delegate at that priority.
        /// </summary>
        public static void DoEvents()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
        /// <summary>
        /// A left-button double-click on any result run opens its verse in a new tab of the main
        /// window. A failed parse, a missing verse or a missing window throws inside the try, is
        /// swallowed, and leaves the event unhandled.
        /// </summary>
        private void run_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.ClickCount == 2)
                {
                    try
                    {


                        // Splitting on "##" turns a tag such as "3##4" into { "3", "4" }, the sura
                        // and the verse number.
                        string[] IDs = ((Run)sender).Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None);

                        int sura_Id = int.Parse(IDs[0]);
                        int ayah_Id = int.Parse(IDs[1]);
                        var objSura = db.Suras.Where(r => r.Sura_ID == sura_Id).FirstOrDefault();
                        var objAyah = db.Ayahs.Where(r => r.Sura_ID == sura_Id && r.Ayah_ID == ayah_Id).FirstOrDefault();
                        // The new MainPage is given sort and search type 0, the verse's page
                        // numbers and position, and an empty search string, and is filled before
                        // it is shown.
                        var MainPage = new MainPage();
                        MainPage.setSort(0);
                        MainPage.setSearchType(0);
                        MainPage._CurrentPageNo = objAyah.PageNO;
                        MainPage._CurrentPageNoDownload = objAyah.PageNoDownload;
                        MainPage._CurrentSuraNo = sura_Id;
                        MainPage._CurrentAyahNo = ayah_Id;
                        MainPage._searchedStr = "";
                        MainPage.fillPageData(objAyah.PageNO, objAyah.Sura_ID, objAyah.Ayah_ID, true);

                        if (metroWindow != null)
                        {
                            metroWindow.Close();
                        }


                        // The hosting MetroWindow must be a MainWindow that exposes a "mainTabs"
                        // control; otherwise main is null and the resulting exception is
                        // swallowed.
                        var main = GeneralFunctions.FindParent<MetroWindow>(this) as MainWindow;
                        var mainTabs = (MetroAnimatedTabControl)main.FindName("mainTabs");

                        MetroTabItem tabItem = new MetroTabItem
                        {
                            ContextMenu = GeneralFunctions.getCloseTabMenu(main),
                        };

                        Frame frame = new Frame()
                        {
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            HorizontalContentAlignment = HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            VerticalContentAlignment = VerticalAlignment.Stretch
                        };

                        frame.Navigate(MainPage);
                        tabItem.Content = frame;
                        tabItem.CloseButtonEnabled = true;
                        // Binds the tab's close-command parameter to the tab's own Header, so the
                        // close command receives the header value.
                        Binding closeTabCommandParameterBinding = new Binding("Header");
                        closeTabCommandParameterBinding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                        tabItem.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, closeTabCommandParameterBinding);
                        // The header is "sura name-verse number", passed through
                        // GeneralFunctions.Truncate with a limit of 30.
                        var tabHeader = objSura.Sura_Name_Ar + "-" + objAyah.Ayah_ID;
                        tabItem.Header = GeneralFunctions.Truncate(tabHeader, 30);
                        tabItem.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                        // Inserting at Count appends the tab at the end; selecting it brings it to
                        // the front, and marking the event handled stops it from reaching outer
                        // elements.
                        mainTabs.Items.Insert(mainTabs.Items.Count, tabItem);
                        mainTabs.SelectedItem = tabItem;
                        e.Handled = true;
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }
    }
}
