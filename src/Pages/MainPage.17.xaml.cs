using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using QuranApp.Entities;
using QuranApp.Queries;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        public async System.Threading.Tasks.Task<int> ShowQuranPageInBackground(long SuraSeleted, int PageNo, long AyahSeleted, bool colorSelected = false, bool isDownloadSort = false)
        {
            List<SurahAyahTemp> list;
            if (colorSelected)
            {
                var listAll = RasmQueries.SearchInPage(PageNo, "%%");

                var listDistFalse = listAll.Where(r => r.SearchOccurrenceWords == 0).DistinctBy(r => r.Ayah_ID).OrderBy(r => r.Ayah_ID);
                var listDistTrue = listAll.Where(r => r.SearchOccurrenceWords == 1).DistinctBy(r => r.Ayah_ID).OrderBy(r => r.Ayah_ID).ToList();

                // Keeps only the non-matching rows left over once the first one per verse is taken
                // out, and appends them after the matching rows.
                var listDiff = listAll.Except(listDistFalse).Where(r => r.SearchOccurrenceWords == 0);

                listDistTrue.AddRange(listDiff);

                list = listDistTrue;
            }
            else
                list = RasmQueries.SearchInPage(PageNo, "%%");

            List<Paragraph> paragraphList = new List<Paragraph>();
            for (int row = 0; row < list.Count(); row++)
            {
                MainPage.DoEvents();
                SurahAyahTemp surah = null;
                // A heading paragraph goes before the first row and wherever Sura_ID differs from
                // the previous row, so rows of one sura must be adjacent.
                if (row == 0)
                {
                    surah = list[row];
                }
                if (row > 0)
                {
                    if (list[row - 1].Sura_ID != list[row].Sura_ID)
                    {
                        surah = list[row];
                    }
                }
                if (surah != null)
                {
                    paragraphList.Add(SuraEntity.GetFrameworkElement(surah));
                }
                paragraphList.Add(Ayah_WordsEntity.GetFrameworkElementSura(list, row, surah, colorSelected));
            }
            // The document, buttons and totals are updated inside one dispatcher call, after all
            // paragraphs are built.
            getMainWindow().Dispatcher.Invoke(() =>
            {
                txtQuranPage.Document.Blocks.Clear();
                foreach (var block in paragraphList)
                {
                    MainPage.DoEvents();
                    txtQuranPage.Document.Blocks.Add(block);
                }

                if (isDownloadSort)
                {
                    _CurrentPageNoDownload = PageNo;

                    // Download ordering and normal ordering keep separate current pages and
                    // different last pages for Next.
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

                SelectionRowsWordsCount = list.Sum(r => r.Ayah_Words_Count);
                SelectionRowsletterCount = list.Sum(r => r.Ayah_Letter_Count);
                SelectionRowsletterValues = list.Sum(r => r.Ayah_Words_Values);

                CalcLettersDuplicates();

                // Runs after the blocks are added so the target verse is already in the document.
                GoToAyah((int)SuraSeleted, (int)AyahSeleted);

                if (focusedControl != null)
                {
                    focusedControl.Focus();
                }
                getMainWindow().showLoader(false);
            });

            // The result is always 0.
            return 0;
        }
    }
}
