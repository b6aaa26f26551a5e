/*
 * Finds the verses whose words match a regular expression and returns them as display records.
 * Each corpus word row is kept only if it passes three tests: a word-kind test on TAG_Type, an
 * optional letter-kind test on FEATURES_Type, and a regex match against one of four text columns.
 * Matching words are then grouped by sura and verse into SurahAyahTemp objects, each listing the
 * Word_IDs that matched. Two paths apply the same filters in a different order, chosen by
 * isSpecSearch. Each call opens and disposes its own database context, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Web;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using log4net;
using System.IO.IsolatedStorage;
using QuranApp.sqliteModal;
using System.Net.Http;
using System.Data.Entity;
using NAudio;
using QuranApp.Entities;
namespace QuranApp.Utilities
{
    /// <summary>
    /// Has no fields, so an instance carries no state between searches.
    /// </summary>
    class BL
    {
        /// <summary>
        /// WordType 1 keeps TAG_Type 1 or 3, 2 keeps TAG_Type 2, and 3 keeps every word; any other
        /// value matches nothing. letterType -1 allows any FEATURES_Type, and any other value must
        /// equal it. AdvanceSearchType 1 searches FORMNM or Word_Text_2, and 2 searches FORM or
        /// Word_Text; any other value matches nothing. searchStr is used as a regex pattern, so a
        /// malformed pattern makes Regex.IsMatch throw. SystemFont, SystemFontSize and
        /// _searchedType are copied unchanged into every result.
        /// </summary>
        public List<SurahAyahTemp> getAdvanceData(int WordType, int letterType, int AdvanceSearchType, string searchStr, int _searchedType, string SystemFont, double SystemFontSize, bool isSpecSearch = false)
        {
            // Every query is turned into a list with ToList before this block ends, because the
            // context is disposed when the method returns.
            using (var context = new sqliteDBModel("DataDirectory"))
            {
                if (AdvanceSearchType == 1)
                {
                    // Mode 1 searches the columns whose names end in NM or _2, so the four alef
                    // forms with hamza or madda are folded to bare alef before matching; for
                    // example, "أمر" becomes "امر". The folded pattern is what each result carries
                    // in _searchedStr.
                    searchStr = searchStr.Replace("أ", "ا").Replace("إ", "ا").Replace("ٱ", "ا").Replace("آ", "ا");
                }
                // When isSpecSearch is false, sura, ayah and corpus rows are joined first and then
                // filtered. Otherwise the code falls through to the word-first search below.
                if (!isSpecSearch)
                {
                    // AsEnumerable moves the filtering into memory, because Regex.IsMatch cannot
                    // run in the database query. As a result, every joined sura-ayah-word row is
                    // loaded before any filter applies. When letterType is not -1, the FORMNM or
                    // FORM column is searched; otherwise Word_Text_2 or Word_Text is searched.
                    var listFirst = (from su in context.Suras
                                     join ay in context.Ayahs on su.Sura_ID equals ay.Sura_ID
                                     select new { sura = su, ayah = ay }
                                     into ssa
                                     join ayw in context.CorpusSet on new { ssa.ayah.Sura_ID, ssa.ayah.Ayah_ID } equals new { ayw.Sura_ID, ayw.Ayah_ID }
                                     select new { sura_ayah = ssa, ayah_word = ayw }).AsEnumerable()
                                     .Where(r => ((WordType == 1 && (r.ayah_word.TAG_Type == 1 || r.ayah_word.TAG_Type == 3)) || (WordType == 2 && r.ayah_word.TAG_Type == 2) || WordType == 3) &&
                                     (letterType == -1 || r.ayah_word.FEATURES_Type == letterType) &&
                                     ((AdvanceSearchType == 1 && ((letterType != -1 && Regex.IsMatch(r.ayah_word.FORMNM, searchStr)) || (letterType == -1 && Regex.IsMatch(r.ayah_word.Word_Text_2, searchStr)))) ||
                                     (AdvanceSearchType == 2 && ((letterType != -1 && Regex.IsMatch(r.ayah_word.FORM, searchStr)) || (letterType == -1 && Regex.IsMatch(r.ayah_word.Word_Text, searchStr))))))
                                     .ToList();

                    // Distinct merges rows that share a sura and verse. For example, if words 2
                    // and 5 of verse 3 in sura 1 both match, the result is one record whose
                    // _indexesWordsSearch is [2, 5]. The inner Where rescans listFirst once per
                    // verse. The final sort is by Sura_ID only.
                    return (from ssa in listFirst.Select(r => r.sura_ayah).Distinct()
                            select new SurahAyahTemp()
                            {
                                Sura_ID = ssa.ayah.Sura_ID,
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
                                _searchedStr = searchStr,
                                _searchedType = _searchedType,
                                Ayah_Words_Values = ssa.ayah.Ayah_Words_Values,
                                _indexesWordsSearch = listFirst.Where(r => r.ayah_word.Sura_ID == ssa.ayah.Sura_ID && r.ayah_word.Ayah_ID == ssa.ayah.Ayah_ID).Select(r => r.ayah_word.Word_ID).ToList()
                            }).OrderBy(r => r.Sura_ID).ToList();
                }

                // word search
                var matches = (from s in context.CorpusSet.AsEnumerable()
                               where (letterType == -1 || s.FEATURES_Type == letterType) &&
                               ((AdvanceSearchType == 1 && ((letterType != -1 && Regex.IsMatch(s.FORMNM, searchStr)) || (letterType == -1 && Regex.IsMatch(s.Word_Text_2, searchStr)))) ||
                               (AdvanceSearchType == 2 && ((letterType != -1 && Regex.IsMatch(s.FORM, searchStr)) || (letterType == -1 && Regex.IsMatch(s.Word_Text, searchStr)))))
                               select new corpSuraAyah()
                               {
                                   // Only the three key IDs are kept here. The word-kind test is
                                   // not applied yet; it runs in the join below, once the full row
                                   // has been fetched again.
                                   Sura_ID = s.Sura_ID,
                                   Ayah_ID = s.Ayah_ID,
                                   Word_ID = s.Word_ID
                               }).Distinct();

                // matches is an in-memory sequence, so this join reads CorpusSet a second time.
                // The anonymous key property names a, b and c must match on both sides, or the
                // join will not compile.
                var corpus = (from ssa in matches
                              join ayw in context.CorpusSet on new { a = ssa.Sura_ID, b = ssa.Ayah_ID, c = ssa.Word_ID } equals new { a = ayw.Sura_ID, b = ayw.Ayah_ID, c = ayw.Word_ID }
                              select new { ssa, corpus = ayw }
                              into r
                              where (WordType == 1 && (r.corpus.TAG_Type == 1 || r.corpus.TAG_Type == 3)) ||
                              (WordType == 2 && r.corpus.TAG_Type == 2) ||
                              (WordType == 3)
                              select r.corpus).ToList();
                // ayah object
                return (from row in (from corpus_row in corpus.Select(r => new { r.Sura_ID, r.Ayah_ID }).Distinct()
                                     join sura in context.Suras on corpus_row.Sura_ID equals sura.Sura_ID
                                     join ayah in context.Ayahs on new { corpus_row.Sura_ID, corpus_row.Ayah_ID } equals new { ayah.Sura_ID, ayah.Ayah_ID }
                                     select new { corpus_sura = new { corpus = corpus_row, sura = sura }, ayah = ayah }).Distinct().ToList()
                        select new SurahAyahTemp()
                        {
                            // Built the same way as the first path. _indexesWordsSearch comes from
                            // corpus, so it lists only words that passed both the text test and
                            // the word-kind test. Sorting is again by Sura_ID only.
                            Sura_ID = row.ayah.Sura_ID,
                            Sura_Name_Ar = row.corpus_sura.sura.Sura_Name_Ar,
                            Sura_Name_En = row.corpus_sura.sura.Sura_Name_En,
                            Ayah_ID = row.ayah.Ayah_ID,
                            Ayah_Text = row.ayah.Ayah_Text,
                            Ayah_Text_2 = row.ayah.Ayah_Text_2,
                            Ayah_Words_Count = row.ayah.Ayah_Words_Count,
                            Ayah_Letter_Count = row.ayah.Ayah_Letter_Count,
                            SystemFontStyle = SystemFont,
                            SystemFontSizeStyle = SystemFontSize,
                            Sura_Order_Download = row.corpus_sura.sura.Sura_Order_Download,
                            Sura_Place_Download = row.corpus_sura.sura.Sura_Place_Download,
                            JuzuNo = row.ayah.JuzuNo,
                            PageNO = row.ayah.PageNO,
                            PageNoDownload = row.ayah.PageNoDownload,
                            _searchedStr = searchStr,
                            _searchedType = _searchedType,
                            Ayah_Words_Values = row.ayah.Ayah_Words_Values,
                            // original indexes with the new searched types
                            _indexesWordsSearch = corpus.Where(r => r.Sura_ID == row.ayah.Sura_ID && r.Ayah_ID == row.ayah.Ayah_ID).Select(r => r.Word_ID).ToList()
                        })
                         .ToList().OrderBy(r => r.Sura_ID).ToList();
            }
        }
    }
}
