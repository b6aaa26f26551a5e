/*
 * Loads one page of verses from the database, either by page number or as a chapter plus the
 * chapter after it, and turns them into WPF paragraphs for the page view. Verses are fetched,
 * sorted by chapter and verse, and grouped into one paragraph per chapter. Each chapter start gets
 * a header image. Each verse number sign is colored by how many memory and bookmark rows in the
 * user database cover that verse. After the paragraphs are handed to ShowQuranPageInBackground,
 * the highlighted verse's on-screen position is measured into countVirtualSpace, using the
 * transform helper to map text coordinates onto the page.
 */
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuranApp.Pages
{
    public partial class MainPage : Page
    {
        #region Fill Quran Page Data

        /// <summary>
        /// Builds one page of verses into paragraphs and shows them. In page mode it uses PageNo; in
        /// full-chapter mode it uses SuraSeleted and the chapter after it. A value of -1 (for the sura
        /// also 0, the unset _CurrentSuraNo) means none was given. Errors are logged rather than
        /// thrown, and the result is always 0.
        /// </summary>
        public async Task<int> fillPageData(int PageNo = -1, long SuraSeleted = -1, long AyahSeleted = -1, bool colorSelected = false)
        {
            try
            {
                focusedControl = System.Windows.Input.Keyboard.FocusedElement as System.Windows.UIElement;
                Run selectedAyah = null;
                // On the UI thread, unchecks each selected-verse checkbox whose colored tab is at
                // index 0, and disables play while the page is rebuilt.
                Dispatcher.Invoke(new Action(() =>
                {
                    if (chkSelectedAyah.IsChecked == true && this.FirstPageColoredTab.SelectedIndex == 0)
                    {
                        chkSelectedAyah.IsChecked = false;
                    }
                    if (chkSelectedBookMarksAyah.IsChecked == true && this.BookMarksColoredTab.SelectedIndex == 0)
                    {
                        chkSelectedBookMarksAyah.IsChecked = false;
                    }
                    btnPlay.IsEnabled = false;
                }));

                // Sort index 1 means download order, which changes the page range, the page column
                // queried and the header image folder.
                bool isDownloadSort = (cmbSort.SelectedIndex == 1);

                // Setting 13 is parsed as an integer; only the value 1 turns on word-by-word
                // rendering below, and a non-numeric value throws into the outer log handler.
                int memoryAid = int.Parse(Settings.getSettingByID(13).Value);

                // Out-of-range pages are clamped rather than rejected: -1 becomes 1, and 700
                // becomes 604 in normal order or 589 in download order.
                if (!isDownloadSort)
                {
                    if (PageNo < 1) PageNo = 1;
                    if (PageNo > 604) PageNo = 604;
                }
                else
                {
                    if (PageNo < 1) PageNo = 1;
                    if (PageNo > 589) PageNo = 589;
                }

                // The selection counters restart at zero for every newly loaded page.
                SelectionRowsWordsCount = 0;
                SelectionRowsletterCount = 0;
                SelectionRowsletterValues = 0;
                bool isFullSuraMode = switchFullSura.IsChecked.Value;
                // _CurrentSuraNo takes the raw argument, so it can hold -1 even though SuraSeleted
                // is later replaced by the page's first chapter.
                _CurrentSuraNo = SuraSeleted;
                // In normal order the following chapter is simply the next ID, e.g. 2 gives 3.
                long nextSuraSeleted = SuraSeleted + 1;
                if (isDownloadSort)
                {
                    try
                    {
                        // In download order, the next chapter is the one whose Sura_Order_Download
                        // is one higher; past the last one it is capped at chapter 114. If this
                        // lookup fails, the ID + 1 value from above is kept.
                        long nextSuraSeletedDownload = db.Suras.Where(r => r.Sura_ID == SuraSeleted).DefaultIfEmpty().FirstOrDefault().Sura_Order_Download + 1;
                        if (nextSuraSeletedDownload <= 114)
                        {
                            // Maps the download position back to a chapter ID; a missing row makes
                            // DefaultIfEmpty yield null and the property access throws into the
                            // empty catch.
                            nextSuraSeleted = db.Suras.Where(r => r.Sura_Order_Download == nextSuraSeletedDownload).DefaultIfEmpty().FirstOrDefault().Sura_ID;
                        }
                        else
                        {
                            nextSuraSeleted = 114;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                try
                {
                    // Each pair of OR clauses matches one mode: page mode filters on PageNO or
                    // PageNoDownload, while full-chapter mode takes every verse of the selected
                    // and next chapter in either order. The in-memory sort by chapter then verse
                    // is what lets the loop split paragraphs on a change of chapter.
                    List<SurahAyahTemp> list = (from su in db.Suras
                                                join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                                                where (ay.PageNO == PageNo && !isDownloadSort && !isFullSuraMode) ||
                                                      (ay.PageNoDownload == PageNo && isDownloadSort && !isFullSuraMode) ||
                                                      (((su.Sura_ID == SuraSeleted) || (su.Sura_ID == nextSuraSeleted)) && !isDownloadSort && isFullSuraMode) ||
                                                      (((su.Sura_ID == SuraSeleted) || (su.Sura_ID == nextSuraSeleted)) && isDownloadSort && isFullSuraMode)
                                                select new SurahAyahTemp
                                                {
                                                    Sura_ID = su.Sura_ID,
                                                    Sura_Name_Ar = su.Sura_Name_Ar,
                                                    Sura_Name_En = su.Sura_Name_En,
                                                    Ayah_ID = ay.Ayah_ID,
                                                    Ayah_Text = ay.Ayah_Text,
                                                    Ayah_Text_2 = ay.Ayah_Text_2,
                                                    Ayah_Words_Count = ay.Ayah_Words_Count,
                                                    Ayah_Letter_Count = ay.Ayah_Letter_Count,
                                                    Ayah_Words_Values = ay.Ayah_Words_Values,
                                                    Sura_Order_Download = su.Sura_Order_Download,
                                                    Ayah_Number_Symbole = ay.Ayah_Number_Symbole,
                                                    PageNO = ay.PageNO,
                                                    PageNoDownload = ay.PageNoDownload,
                                                    JuzuNo = ay.JuzuNo,
                                                }).ToList().OrderBy(su => su.Sura_ID).ThenBy(ay => ay.Ayah_ID).ToList();

                    int CurrentJuzNo = 0;
                    List<Paragraph> paragraphList = new List<Paragraph>();
                    Paragraph para = new Paragraph();

                    // Shows page 12 as "-12-"; in full-chapter mode this is still the clamped
                    // PageNo argument.
                    lblPageNo.Content = "-" + PageNo.ToString() + "-";

                    long CurrSuraId = 0, CurrSuraIdOld = 0;
                    long CurrAyahId = 0;

                    if (list.Count > 0)
                    {
                        // The juz label shown later comes from the first verse only, even if the
                        // page crosses into another juz.
                        CurrentJuzNo = list[0].JuzuNo;

                        // These four fields record the first and last chapter and verse on the
                        // page, taken from the sorted list's ends.
                        firstSuraPage = (int)list[0].Sura_ID;
                        LastSuraPage = (int)list[list.Count - 1].Sura_ID;

                        firstAyahPage = (int)list[0].Ayah_ID;
                        LastAyahPage = (int)list[list.Count - 1].Ayah_ID;
                        // With no chapter given, the page's first chapter is selected, so verse
                        // selection defaults to its first verse.
                        if (SuraSeleted <= 0)
                        {
                            SuraSeleted = firstSuraPage;
                        }

                        // _MustLoadData stays false from here until the finally block sets it
                        // back, covering the chapter combo change and the fillAyah call.
                        _MustLoadData = false;
                        cmSura.SelectedValue = SuraSeleted.ToString();
                        fillAyah((int)SuraSeleted, AyahSeleted > 0 ? (int)AyahSeleted : firstAyahPage);

                        // The highlight target changes only when a real chapter and verse are
                        // passed with colorSelected; otherwise the previous ColoredSurahId and
                        // ColoredAyahId stay in force.
                        if (SuraSeleted > 0 && AyahSeleted > 0 && colorSelected)
                        {
                            ColoredSurahId = SuraSeleted;
                            ColoredAyahId = AyahSeleted;
                        }

                        for (int i = 0; i < list.Count; i++)
                        {
                            int CurrSura_ID = 0;
                            int CurrAyah_ID = 0;
                            int CurrenSura_ID = 0;
                            int CurrenAyah_ID = 0;
                            // A change of chapter closes the current paragraph, tagged with the
                            // last verse added to it, e.g. "2##286", and starts a new one.
                            if (CurrSuraId != list[i].Sura_ID && CurrSuraId != 0)
                            {
                                para.Tag = CurrSuraId + "##" + CurrAyahId;
                                paragraphList.Add(para);
                                para = new Paragraph();
                                CurrSuraIdOld = CurrSuraId;
                            }
                            CurrSuraId = list[i].Sura_ID;
                            CurrAyahId = list[i].Ayah_ID;
                            // Verse 1 marks a chapter start. The font size is set on the whole
                            // text control, so the last chapter start on the page decides it: 24
                            // for chapter 1, 18 otherwise.
                            if (list[i].Ayah_ID == 1)
                            {
                                if (list[i].Sura_ID == 1)
                                {
                                    txtQuranPage.FontSize = 24;
                                    para.TextAlignment = System.Windows.TextAlignment.Center;
                                }
                                else
                                {
                                    txtQuranPage.FontSize = 18;
                                }

                                // Download order names the header by Sura_Order_Download, normal
                                // order by Sura_ID, e.g. SuraHeader/Normal/2.png for chapter 2.
                                string imagePath = (cmbSort.SelectedIndex == 1) ? "Download/" + list[i].Sura_Order_Download + ".png" : "Normal/" + list[i].Sura_ID + ".png";
                                BitmapImage bmp = new BitmapImage(new Uri("pack://application:,,,/" + this.GetType().Assembly.GetName().Name + ";component/Resources/Images/SuraHeader/" + imagePath));

                                InlineUIContainer headerImage = new InlineUIContainer(new System.Windows.Controls.Image()
                                {
                                    Source = bmp,
                                    Margin = new Thickness(0, 15, 0, 10)
                                })
                                {
                                    Tag = list[i].Sura_ID + "##" + list[i].Ayah_ID
                                };
                                para.Inlines.Add(headerImage);
                            }
                            // The verse number in Arabic digits between ornate brackets forms the
                            // end-of-verse sign.
                            string AytText = "﴿" + GeneralFunctions.getArabicNumber(list[i].Ayah_ID.ToString()) + "﴾";
                            CurrSura_ID = int.Parse(list[i].Sura_ID.ToString());
                            CurrAyah_ID = int.Parse(list[i].Ayah_ID.ToString());
                            // Run r holds the whole verse text and is only added when no word runs
                            // were built.
                            Run r = new Run(list[i].Ayah_Text + " ")
                            {
                                Tag = list[i].Sura_ID + "##" + list[i].Ayah_ID
                            };
                            List<Run> runList = new List<Run>();
                            // In word mode each word becomes its own run tagged
                            // chapter##verse##word. Rasm words are blue and clickable through
                            // runRasm_MouseDown.
                            if (memoryAid == 1)
                            {
                                List<Ayah_Words> AyahWordsList = db.Ayah_Words.Where(w => w.Sura_ID == CurrSura_ID && w.Ayah_ID == CurrAyah_ID).OrderBy(w => w.Word_ID).ToList();
                                for (int j = 0; j < AyahWordsList.Count; j++)
                                {
                                    if (AyahWordsList[j].IsRasm)
                                    {
                                        Run r1 = new Run(AyahWordsList[j].Word_Text + " ");
                                        r1.Tag = list[i].Sura_ID + "##" + list[i].Ayah_ID + "##" + AyahWordsList[j].Word_ID;
                                        r1.Foreground = new SolidColorBrush(Colors.Blue);
                                        r1.Cursor = System.Windows.Input.Cursors.Hand;
                                        r1.MouseLeftButtonDown += runRasm_MouseDown;
                                        runList.Add(r1);
                                    }
                                    else
                                    {
                                        Run r1 = new Run(AyahWordsList[j].Word_Text + " ");
                                        r1.Tag = list[i].Sura_ID + "##" + list[i].Ayah_ID + "##" + AyahWordsList[j].Word_ID;
                                        runList.Add(r1);
                                    }
                                }
                            }
                            TextBlock AytSign = new TextBlock()
                            {
                                Tag = list[i].Sura_ID + "##" + list[i].Ayah_ID,
                                Text = AytText + " "
                            };
                            CurrenSura_ID = (int)list[i].Sura_ID;
                            CurrenAyah_ID = (int)list[i].Ayah_ID;
                            // A memory or bookmark row counts if its Ayah_ID equals this verse or
                            // its Ayah_ID to Ayah_ID_TO range covers it; e.g. a bookmark on
                            // chapter 2 for verses 250 to 260 counts for verse 255.
                            int vCount = dbUser.Memories.Where(m => m.Sura_ID == CurrenSura_ID && (m.Ayah_ID == CurrenAyah_ID || (m.Ayah_ID <= CurrenAyah_ID && m.Ayah_ID_TO >= CurrenAyah_ID))).Count();
                            int bCount = dbUser.BookMarks.Where(b => b.Sura_ID == CurrenSura_ID && (b.Ayah_ID == CurrenAyah_ID || (b.Ayah_ID <= CurrenAyah_ID && b.Ayah_ID_TO >= CurrenAyah_ID))).Count();
                            SolidColorBrush highlightBrush = new SolidColorBrush(Color.FromArgb(255, 255, 242, 157));
                            // Both the whole-verse run and any word runs are highlighted, so the
                            // highlight shows in either rendering mode; selectedAyah keeps r for
                            // measuring after display.
                            if (ColoredSurahId == CurrenSura_ID && ColoredAyahId == CurrenAyah_ID)
                            {
                                r.Background = highlightBrush;
                                selectedAyah = r;
                                foreach (Run rr in runList)
                                {
                                    rr.Background = highlightBrush;
                                }
                            }

                            // Sign color: green when both memories and bookmarks cover the verse,
                            // red for memories only, blue for bookmarks only, default otherwise.
                            if (vCount > 0 && bCount > 0)
                            {
                                AytSign.Foreground = new SolidColorBrush(Colors.Green);
                            }
                            else if (vCount > 0)
                            {
                                AytSign.Foreground = new SolidColorBrush(Colors.Red);
                            }
                            else if (bCount > 0)
                            {
                                AytSign.Foreground = new SolidColorBrush(Colors.Blue);
                            }
                            DoEvents();
                            // If word mode is off or the verse has no word rows, the whole-verse
                            // run is used instead.
                            if (runList.Count > 0)
                            {
                                foreach (Run rr in runList)
                                {
                                    para.Inlines.Add(rr);
                                }
                            }
                            else
                            {
                                para.Inlines.Add(r);
                            }
                            para.Inlines.Add(AytSign);
                        }

                        // The loop never adds the open paragraph itself; it takes the last verse's
                        // tag and is added here.
                        para.Tag = list[list.Count - 1].Sura_ID + "##" + list[list.Count - 1].Ayah_ID;

                        if (CurrSuraIdOld != list[list.Count - 1].Sura_ID)
                        {
                            paragraphList.Add(para);
                        }
                    }


                    // CurrentJuzNo stays 0 for an empty result, which hides the label.
                    if (CurrentJuzNo > 0)
                    {
                        lblJuzuNo.Content = "الجزء : " + CurrentJuzNo.ToString();
                        lblJuzuNo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lblJuzuNo.Visibility = Visibility.Collapsed;
                    }

                    // The paragraphs go into the page before the highlighted verse is measured below.
                    await ShowQuranPageInBackground(list, paragraphList, SuraSeleted, PageNo, AyahSeleted, isDownloadSort);

                    // Measures the highlighted run's character rectangle, mapped to page
                    // coordinates, and keeps its Y less 60; e.g. a Y of 460 gives 400. Without a
                    // highlighted verse on this page the value is 0.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (selectedAyah != null)
                        {
                            Point point = this.transform(new Point(selectedAyah.ElementStart.GetCharacterRect(LogicalDirection.Forward).X, selectedAyah.ElementStart.GetCharacterRect(LogicalDirection.Forward).Y));
                            countVirtualSpace = (int)point.Y - 60;
                            return;
                        }
                        countVirtualSpace = 0;
                    }));
                }
                catch (Exception ex)
                {
                    // Rethrowing lets the finally block restore _MustLoadData before the outer
                    // handler logs the error.
                    throw;
                }
                finally
                {
                    _MustLoadData = true;
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage fillPageData", ex, Settings.LogTypes.ERROR);
            }
            return 0;
        }

        /// <summary>
        /// A point of the page text, in the coordinates of this page.
        /// </summary>
        private Point transform(Point point)
        {
            return txtQuranPage.TranslatePoint(point, this);
        }

        #endregion
    }
}
