/*
 * Fills the Quran page document with ready-made paragraphs on the UI thread, then updates the page
 * counter and the Prev/Next buttons for the active mode. It also sums the listed verses' word,
 * letter and value counts into the selection totals and moves to the selected verse. The returned
 * value is always 0, given once the synchronous Invoke finishes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Shows the paragraphs fillPageData built from list, then sets the current page, the page
        /// buttons and the selection totals, and scrolls to the chosen verse.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ShowQuranPageInBackground(List<SurahAyahTemp> list, List<Paragraph> paragraphList, long SuraSeleted, int PageNo, long AyahSeleted, bool isDownloadSort = false)
        {
            Dispatcher.Invoke(() =>
            {
                // Clearing first keeps blocks from the previous page out of the document.
                txtQuranPage.Document.Blocks.Clear();
                foreach (var block in paragraphList)
                {
                    MainPage.DoEvents();
                    txtQuranPage.Document.Blocks.Add(block);
                }

                // Download-sort mode keeps its own counter and ends at 589, the normal mode at
                // 604. For example, PageNo 589 disables Next only in download-sort mode.
                if (isDownloadSort)
                {
                    _CurrentPageNoDownload = PageNo;

                    if (PageNo > 1) btnQuranPagePrev.IsEnabled = true;
                    else btnQuranPagePrev.IsEnabled = false;

                    if (PageNo < 589) btnQuranPageNext.IsEnabled = true;
                    else btnQuranPageNext.IsEnabled = false;
                }
                else
                {
                    _CurrentPageNo = PageNo;

                    if (PageNo > 1) btnQuranPagePrev.IsEnabled = true;
                    else btnQuranPagePrev.IsEnabled = false;

                    if (PageNo < 604) btnQuranPageNext.IsEnabled = true;
                    else btnQuranPageNext.IsEnabled = false;
                }

                // The totals cover every verse in list, and an empty list sets each to 0.
                SelectionRowsWordsCount = list.Sum(r => r.Ayah_Words_Count);
                SelectionRowsletterCount = list.Sum(r => r.Ayah_Letter_Count);
                SelectionRowsletterValues = list.Sum(r => r.Ayah_Words_Values);

                CalcLettersDuplicates();

                // Both values are narrowed from long to int.
                GoToAyah((int)SuraSeleted, (int)AyahSeleted);

                // If no control was recorded, focus is left where it is.
                if (focusedControl != null)
                {
                    focusedControl.Focus();
                }
                getMainWindow().showLoader(false);
            });

            return 0;
        }
    }
}
