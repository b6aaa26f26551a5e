/*
 * Builds the sequence of WPF Run elements that displays one verse, with search hits highlighted
 * and the verse colored by whether the user's memory or bookmark records cover it. getPageData
 * runs a main search selected by _searchedType and an optional secondary search selected by
 * _searchedType2 against the word table. It turns the hits into either word positions or character
 * offsets into Ayah_Text, then emits plain and highlighted runs and counts the highlights into
 * _SearchOccurrenceWords. The result is cached in PageDataObject, so the search fields must be set
 * before the first call, or _mustUpdate must be set after changing them. SearchOccurrenceWords and
 * GetSearchedColor both go through getPageData, so reading either one triggers the build.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using QuranApp.sqliteModal;
using QuranApp.Utilities;

namespace QuranApp.Entities
{
    /// <summary>
    /// Holds one verse's identifiers, its two text forms, counts, paging data and search settings,
    /// and produces its display runs from them.
    /// </summary>
    public class SurahAyahTemp
    {
        /// <summary>
        /// Looks up the application resource whose key is the enum member's name. FindResource
        /// throws if the key is missing, and the "as" cast yields null if the resource is not a
        /// Style.
        /// </summary>
        private Style getStyle(stylesName style)
        {
            return Application.Current.FindResource(style.ToString()) as Style ;

        }

        /// <summary>
        /// Sura_ID and Ayah_ID are cast to int in getPageData and filter the word, memory and
        /// bookmark queries.
        /// </summary>
        public long Sura_ID { get; set; }
        public string Sura_Name_En { get; set; }
        public string Sura_Name_Ar { get; set; }

        public long Ayah_ID { get; set; }
        /// <summary>
        /// Split on single spaces into the displayed words. A word's Word_ID is its 1-based
        /// position in this split, so Word_ID 1 is ayahWords[0].
        /// </summary>
        public string Ayah_Text { get; set; }
        /// <summary>
        /// Scanned character by character in the substring searches. Word numbers found by counting
        /// spaces in this text are used to pick words from Ayah_Text, so both texts must have the
        /// same space-separated word count.
        /// </summary>
        public string Ayah_Text_2 { get; set; }


        public int Ayah_Words_Count { get; set; }
        public int Ayah_Letter_Count { get; set; }
        public int Ayah_Words_Values { get; set; }

        public string SystemFontStyle { get; set; }

        public double SystemFontSizeStyle { get; set; }

        public int PageNO { get; set; }
        public int JuzuNo { get; set; }

        public int PageNoDownload { get; set; }
        public int Sura_Order_Download { get; set; }
        public string Sura_Place_Download { get; set; }


        /// <summary>
        /// Returns the run collection from getPageData typed as object. Reading it builds and
        /// caches the runs on first access.
        /// </summary>
        public object GetSearchedColor
        {
            get { return this.getPageData(this.Sura_ID, this.Ayah_ID); }


        }
        /// <summary>
        /// Main search term. Its meaning follows _searchedType: a substring for Simple, a regex for
        /// Advance when no word indexes are given, and a whole-value match on root, text or
        /// ArabicWordNMAlif for the word types. Its Length is read in the offset and SearchTextbox
        /// paths.
        /// </summary>
        public string _searchedStr { get; set; }
        /// <summary>
        /// Secondary search term. getPageData turns null into an empty string before use.
        /// </summary>
        public string _searchedStr2 { get; set; }
        /// <summary>
        /// When true, getPageData rebuilds on every call instead of returning the cached
        /// PageDataObject.
        /// </summary>
        public bool _mustUpdate { get; set; }
        /// <summary>
        /// Compared with GeneralFunctions.PageSearchType values cast to int. A value matching no
        /// branch renders the verse unhighlighted.
        /// </summary>
        public int _searchedType { get; set; }

        /// <summary>
        /// Selects the secondary search: 1 matches Word_Root, 3 matches ArabicWordNMAlif, and 5
        /// runs the substring scan on Ayah_Text_2. Zero and every other value leave secondaryWords
        /// empty.
        /// </summary>
        public int _searchedType2 { get; set; }

        /// <summary>
        /// Read only by the RasmSearch branch to select Rasm rows by OccID.
        /// </summary>
        public int _OccID { get; set; }

        public string _RasmWord { get; set; }

        /// <summary>
        /// Word_IDs for the Advance search. It must be non-null when _searchedType is Advance
        /// because its Count is read. When it is empty, the Advance search falls back to a regex
        /// over Ayah_Text.
        /// </summary>
        public List<long> _indexesWordsSearch { get; set; }
        

        /// <summary>
        /// Number of hits per search term for this verse, derived from the highlight count of the
        /// last build.
        /// </summary>
        public int SearchOccurrenceWords
        {
            get
            {
                // The return value is discarded. The call only ensures _SearchOccurrenceWords is
                // filled; if the runs are cached, it keeps the count from that earlier build.
                getPageData(Sura_ID, Ayah_ID);
                // The word paths count each highlighted word, so the count is split across the
                // space-separated search terms: two terms with 4 highlighted words gives 2. The
                // exact phrase (1) and the pattern (10) count one highlight per hit and are not
                // split. _searchedStr must not be null here.
                var searchedStrLength = (_searchedType == (int)GeneralFunctions.PageSearchType.Simple || _searchedType == (int)GeneralFunctions.PageSearchType.Advance) ? 1 : Math.Max(1, _searchedStr.Trim().Split(' ').Length);
                // Integer division truncates, so 5 highlights over 2 terms gives 2.
                return (this._SearchOccurrenceWords) / searchedStrLength;

            }
        }

        /// <summary>
        /// هذا ما يعبر عن عدد الكلمات ولو تتكرر
        /// </summary>
        private int _SearchOccurrenceWords { get; set; }

        public string Ayah_Number_Symbole { get; set; }




        /// <summary>
        /// Cache of the last built runs. It is null until the first getPageData call and is
        /// assigned in that method's finally block.
        /// </summary>
        private ObservableCollection<Run> PageDataObject { get; set; }



        /// <summary>
        /// One highlight candidate. In the word paths, index is a 1-based word position and
        /// Word_Text is compared with the verse words. In the offset path, index is a character
        /// offset into Ayah_Text and searchLength is the hit's length in characters.
        /// </summary>
        private class searchedIndexes
        {
            public string Word_Text { get; set; }

            public int index { get; set; }

            public int searchLength { get; set; }
            /// <summary>
            /// dgBackgroundAyah marks main-search hits and dgBackgroundAyah2 marks secondary-search
            /// hits.
            /// </summary>
            public Style backgroundStyle { get; set; }


        }

        /// <summary>
        /// Each member name must equal a resource key, because getStyle looks styles up by
        /// ToString().
        /// </summary>
        private enum stylesName
        {
            dgBackgroundAyah, dgBackgroundAyah2, dgForegroundRed, dgForegroundGreen, dgForegroundBlue, dgForegroundBlack
        }

        /// <summary>
        /// Filters by this instance's Sura_ID and Ayah_ID; the two arguments do not enter any
        /// query. The first non-empty result picks the rendering: matched words when primaryWords
        /// has rows, character offsets when indexes2 has entries, the SearchTextbox scan for that
        /// type, and otherwise the whole verse as one run.
        /// </summary>
        public ObservableCollection<Run> getPageData(long SuraSeleted = -1, long AyahSeleted = -1)
        {
            // A cached list is returned as is, including the fallback list from a failed build.
            if (PageDataObject != null && !_mustUpdate)
                return PageDataObject;





            // db supplies the Ayah_Words and Rasm rows; db_usere supplies the Memories and
            // BookMarks rows used for the verse color.
            sqliteDBModel db = new sqliteDBModel("DataDirectory");

            sqliteDBModel db_usere = new sqliteDBModel("DataDirectoryUser");
            ObservableCollection<Run> runList = new ObservableCollection<Run>();
            // Normalised so the Length reads in the type-5 scan and the offset path do not fail on
            // null.
            _searchedStr2 = _searchedStr2 ?? "";
            try
            {
                
                // Reset on every rebuild so that counts from earlier builds are not added to the
                // new one.
                this._SearchOccurrenceWords = 0;
                int CurrenSura_ID = (int)this.Sura_ID;
                int CurrenAyah_ID = (int)this.Ayah_ID;
                // Word-table rows found by the main search; any row here selects word-mode
                // rendering.
                List<Ayah_Words> primaryWords = new List<Ayah_Words>();
                // Start offsets of Simple or regex hits in Ayah_Text; any entry here selects
                // offset rendering.
                List<int> indexes2 = new List<int>();

                // Word-table rows found by the secondary search. They are highlighted with the
                // second background style and never alone decide the rendering mode.
                List<Ayah_Words> secondaryWords = new List<Ayah_Words>();
                /* **************************************************************************
                Search for words (the substring search first then search in words by not best) begin
                **************************************************************************** */
                if (this._searchedType2 > 0)
                {

                    // Secondary words whose root equals the secondary term, limited to this verse.
                    if (this._searchedType2 == 1)
                    {
                        secondaryWords = (from r in db.Ayah_Words
                                          where r.Word_Root == this._searchedStr2 && r.Sura_ID == CurrenSura_ID && r.Ayah_ID == CurrenAyah_ID
                                          select r).ToList();

                    }
                    else if (this._searchedType2 == 3)
                    {
                        // Secondary words whose ArabicWordNMAlif value equals the secondary term,
                        // limited to this verse.
                        secondaryWords = (from r in db.Ayah_Words
                                          where r.ArabicWordNMAlif == this._searchedStr2 && r.Sura_ID == CurrenSura_ID && r.Ayah_ID == CurrenAyah_ID
                                          select r).ToList();
                    }
                    else if (this._searchedType2 == 5)
                    {

                        // Parallel lists of the start and end character positions of each match of
                        // the secondary term in Ayah_Text_2.
                        List<int> StartFromIndex2 = new List<int>();
                        List<int> EndFromIndex2 = new List<int>();
                        /*
                         * 
                         * كلما وجدنا ان اول حرفين يشابهان عناصر البحث عن كلمة ما نجري التالي 
                         * */
                        bool foundsub2 = false;
                        // Per-attempt state. It is reset at each candidate start so a failed
                        // attempt leaves nothing behind.
                        int StartFromIndex3 = -1;
                        int EndFromIndex3 = -1;
                        int i = 0;
                        // An empty secondary term skips the scan, so no type-5 secondary words are
                        // found.
                        if (_searchedStr2.Length > 0)
                        {
                            // Tries a match at every position whose character equals the term's
                            // first character. Text characters for which isArabicCharsOnly is
                            // false may sit between term characters and are skipped. For example,
                            // with a 2-letter term and one such character between the two letters,
                            // the span runs from the first letter to the second.
                            for (int k = 0; k < Ayah_Text_2.Length; k++)
                            {
                                // Only a position equal to the first term character starts an
                                // attempt, so a match never begins on a skipped character.
                                if (Ayah_Text_2[k] == _searchedStr2[0])
                                {
                                    foundsub2 = false;
                                    StartFromIndex3 = -1;
                                    EndFromIndex3 = -1;
                                    i = k;
                                    for (int j = 0; j < _searchedStr2.Length; j++)
                                    {
                                        if (_searchedStr2[j] == Ayah_Text_2[i])
                                        {

                                            // j is 0 only on the first comparison, where i equals
                                            // k, so the span starts at the candidate position.
                                            if (j == 0)
                                            {
                                                StartFromIndex3 = i;
                                            }
                                            // On the last term character, one following character
                                            // that fails isArabicCharsOnly is included in the
                                            // span. Setting k to i makes the outer scan resume
                                            // after the match, so matches never overlap.
                                            if (j == _searchedStr2.Length - 1)
                                            {
                                                if (i + 1 < Ayah_Text_2.Length)
                                                    if (!GeneralFunctions.isArabicCharsOnly(Ayah_Text_2[i + 1].ToString()))
                                                        i++;
                                                EndFromIndex3 = i;
                                                k = i;
                                                foundsub2 = true;
                                                break;
                                            }
                                        }
                                        else if (GeneralFunctions.isArabicCharsOnly(Ayah_Text_2[i].ToString()))
                                        {
                                            foundsub2 = false;
                                            break;
                                        }
                                        else
                                        {
                                            // Decrementing j cancels the loop's increment, so the
                                            // same term character is compared with the next text
                                            // character. This is how the skipped characters are
                                            // passed over.
                                            j--;
                                        }
                                        i++;
                                        // When the text ends before the whole term has matched,
                                        // the attempt fails because foundsub is still false.
                                        if (i >= Ayah_Text_2.Length)
                                            break;


                                    }
                                    if (foundsub2)
                                    {
                                        StartFromIndex2.Add(StartFromIndex3);
                                        EndFromIndex2.Add(EndFromIndex3);
                                    }
                                }
                            }


                            // Converts each character span into 1-based word numbers by counting
                            // spaces before its ends. For example, in "ab cd ef" a span from 3 to
                            // 4 gives Substring(0,3)="ab " (2 parts, so st=1) and
                            // Substring(0,4)="ab c" (so e=1), which adds word 2.
                            List<long> WordIndexList = new List<long>();
                            for (int k = 0; k < StartFromIndex2.Count; k++)
                            {

                                int st = Ayah_Text_2.Substring(0, StartFromIndex2[k]).Split(' ').Length - 1;
                                int e = Ayah_Text_2.Substring(0, EndFromIndex2[k]).Split(' ').Length - 1;
                                for (int l = st; l <= e; l++)
                                {
                                    WordIndexList.Add(l + 1);
                                }
                            }

                            // Loads the word rows for those word numbers in this verse. Repeated
                            // numbers do not duplicate rows because the query filters with
                            // Contains.
                            secondaryWords = (from r in db.Ayah_Words
                                              where WordIndexList.Contains(r.Word_ID) && r.Sura_ID == CurrenSura_ID && r.Ayah_ID == CurrenAyah_ID
                                              select r).ToList();

                        }

                    }

                }

                /* **************************************************************************
                Search for words (the substring search first then search in words by not best) end
                **************************************************************************** */

                /* **************************************************************************
                Search for indexes (the best search) begin
                **************************************************************************** */
                List<searchedIndexes> searchedIndexList = new List<searchedIndexes>();
                // Simple search: every start offset of the term in Ayah_Text, with secondary words
                // converted into offsets as well.
                if (this._searchedType == (int)GeneralFunctions.PageSearchType.Simple)
                {
                    //---------Search for regexp الحاج البسيط
                    indexes2 = GeneralFunctions.AllIndexesOf(this.Ayah_Text, this._searchedStr);
                    //وجدنا اللفظ بعبارة اخرى ولاكن مع االحاج
                    if (secondaryWords.Count > 0)
                    {
                        // A secondary word's offset is the length of all preceding words with one
                        // space each. For example, Word_ID 3 after "ab" and "cde" gives "ab cde "
                        // and offset 7, with searchLength equal to the third word's length. A
                        // Word_ID beyond the split throws and lands in the catch.
                        String[] ayahWords = Ayah_Text.Split(' ');//[...all ayah text words]
                        for (int i = 0; i < secondaryWords.Count; i++)
                        {
                            string wordString = "";
                            for (int j = 0; j < secondaryWords[i].Word_ID - 1; j++)
                            {
                                wordString += ayahWords[j] + " ";
                            }
                            searchedIndexList.Add(new searchedIndexes { index = wordString.Length, searchLength = ayahWords[secondaryWords[i].Word_ID - 1].Length });
                        }
                    }


                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.Roots)
                {
                    //---------Search for word root
                    primaryWords = (from r in db.Ayah_Words
                                    where r.Word_Root == this._searchedStr
                                    && r.Sura_ID == CurrenSura_ID
                                    && r.Ayah_ID == CurrenAyah_ID
                                    select r).ToList();

                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.SearchTextbox)
                {
                    // do noting
                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.SearchRootTextbox)
                {
                    //---------Search for word signs encode
                    primaryWords = (from r in db.Ayah_Words
                                    where r.Word_Root == this._searchedStr
                                    && r.Sura_ID == CurrenSura_ID
                                    && r.Ayah_ID == CurrenAyah_ID
                                    select r).ToList();
                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.WordExactly)
                {
                    //---------Search for word text 
                    primaryWords = (from r in db.Ayah_Words
                                    where r.Word_Text == this._searchedStr
                                    && r.Sura_ID == CurrenSura_ID
                                    && r.Ayah_ID == CurrenAyah_ID
                                    select r).ToList();


                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.WordNonMshkl)
                {
                    //---------Search for BasicSearchEqaul
                    primaryWords = (from r in db.Ayah_Words
                                    where r.ArabicWordNMAlif == this._searchedStr
                                    && r.Sura_ID == CurrenSura_ID
                                    && r.Ayah_ID == CurrenAyah_ID
                                    select r).ToList();
                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.WordNonMshklAlif)
                {
                    //---------Search for البحث في الجروف  الهجائية
                    primaryWords = (from r in db.Ayah_Words
                                    where r.ArabicWordNMAlif == this._searchedStr
                                    && r.Sura_ID == CurrenSura_ID
                                    && r.Ayah_ID == CurrenAyah_ID
                                    select r).ToList();
                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.Advance)
                {
                    // When Word_IDs are supplied, their rows in this verse drive word-mode
                    // rendering; otherwise regex hits drive offset rendering.
                    if (this._indexesWordsSearch.Count > 0)
                    {
                        primaryWords = (from r in db.Ayah_Words
                                        where _indexesWordsSearch.Contains(r.Word_ID)
                                        && r.Sura_ID == CurrenSura_ID
                                        && r.Ayah_ID == CurrenAyah_ID
                                        select r).ToList();
                    }
                    else
                    {
                        //---------Search for regexp
                        indexes2 = GeneralFunctions.AllIndexesOfRegex(this.Ayah_Text, this._searchedStr);
                    }


                    //وجدنا اللفظ بعبارة اخرى ولاكن مع االحاج
                    if (secondaryWords.Count > 0)
                    {
                        // Same offset conversion as in the Simple branch. It only affects output
                        // when the regex path filled indexes2, because word mode ignores
                        // searchedIndexList.
                        String[] ayahWords = Ayah_Text.Split(' ');//[...all ayah text words]
                        for (int i = 0; i < secondaryWords.Count; i++)
                        {
                            string wordString = "";
                            for (int j = 0; j < secondaryWords[i].Word_ID - 1; j++)
                            {
                                wordString += ayahWords[j] + " ";
                            }
                            searchedIndexList.Add(new searchedIndexes { index = wordString.Length, searchLength = ayahWords[secondaryWords[i].Word_ID - 1].Length });
                        }
                    }
                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.RasmSearch)
                {
                    // Collects the ArabicWordNMAlif values of every Rasm row with this _OccID.
                    List<Rasm> list = db.RasmSet.Where(r => r.OccID == this._OccID).ToList();
                    List<string> listRasmWord = list.Select(r => r.ArabicWordNMAlif).ToList();
                    // This query has no Sura or Ayah filter. Word-mode rendering then highlights
                    // only those verse words whose text equals a returned row's Word_Text.
                    primaryWords = (from r in db.Ayah_Words
                                    where listRasmWord.Contains(r.Word_Text_2)
                                    select r).ToList();
                }


                /* **************************************************************************
                Search for indexes (the best search) end
                **************************************************************************** */


                Run run = new Run(this.Ayah_Text)
                {
                    Tag = this.Sura_ID + "##" + this.Ayah_ID,
                    FontSize = 18,

                };

                // Counts this sura's memory records that name this ayah or a range
                // Ayah_ID..Ayah_ID_TO containing it; a record for 5..9 covers ayah 7.
                int memoryIndex = db_usere.Memories
                           .Where(r => r.Sura_ID == CurrenSura_ID && (r.Ayah_ID == CurrenAyah_ID || (r.Ayah_ID <= CurrenAyah_ID && r.Ayah_ID_TO >= CurrenAyah_ID)))
                           .Count();
                // Same range test against bookmark records.
                int bookmarksIndex = db_usere.BookMarks
                         .Where(r => r.Sura_ID == CurrenSura_ID && (r.Ayah_ID == CurrenAyah_ID || (r.Ayah_ID <= CurrenAyah_ID && r.Ayah_ID_TO >= CurrenAyah_ID)))
                         .Count();
                // Verse color: both kinds of record give green, memory only gives red, bookmark
                // only gives blue, and neither gives black.
                Style ayahFontStyle1 = getStyle(stylesName.dgForegroundBlack);
                if (memoryIndex > 0 && bookmarksIndex > 0)
                {
                    ayahFontStyle1 = getStyle(stylesName.dgForegroundGreen);
                }
                else if (memoryIndex > 0)
                {
                    ayahFontStyle1 = getStyle(stylesName.dgForegroundRed);
                }
                else if (bookmarksIndex > 0)
                {
                    ayahFontStyle1 = getStyle(stylesName.dgForegroundBlue);
                }
                // This style colors every unhighlighted part of the verse in all rendering modes.
                run.Style = ayahFontStyle1;

                // Word mode: each verse word becomes its own run with a trailing space, and it is
                // highlighted when its text equals any candidate's Word_Text.
                if (primaryWords.Count > 0)
                {
                    List<searchedIndexes> searchedIndexList2 = new List<searchedIndexes>();
                    for (int i = 0; i < primaryWords.Count; i++)
                    {
                        // Main-search hits come first and use the first background style.
                        searchedIndexList2.Add(new searchedIndexes { index = (int)primaryWords[i].Word_ID, Word_Text = primaryWords[i].Word_Text, backgroundStyle = getStyle(stylesName.dgBackgroundAyah) });
                    }

                    if (secondaryWords.Count > 0)
                    {
                        for (int i = 0; i < secondaryWords.Count; i++)
                        {
                            // Secondary words already present among the main hits (by Equals) are
                            // skipped, so the main style wins for them.
                            if (primaryWords.IndexOf(secondaryWords[i]) == -1)
                            {
                                searchedIndexList2.Add(new searchedIndexes
                                {
                                    index = (int)secondaryWords[i].Word_ID,
                                    Word_Text = secondaryWords[i].Word_Text,
                                    backgroundStyle = getStyle(stylesName.dgBackgroundAyah2)
                                });
                            }
                        }
                    }


                    // Sorting by word position decides which candidate's style applies when
                    // several share the same text, because the match loop stops at the first equal
                    // text.
                    searchedIndexList2 = searchedIndexList2.OrderBy(r => r.index).ToList();
                    // Matching is by text, not position, so every repeat of a matched word in the
                    // verse is highlighted and counted. A hit word appearing at positions 2 and 5
                    // adds 2 to the count.
                    String[] allStringList2 = Ayah_Text.Split(' ');
                    for (int i = 0; i < allStringList2.Length; i++)
                    {
                        bool hasSearch = false;
                        for (int j = 0; j < searchedIndexList2.Count(); j++)
                        {

                            // CR, LF and surrounding spaces are removed before comparing, so a
                            // line break after a word does not prevent a match.
                            if (allStringList2[i].Replace("\r", "").Replace("\n", "").Trim() == searchedIndexList2[j].Word_Text.Trim())
                            {
                                hasSearch = true;
                                runList.Add(new Run(allStringList2[i] + " ")
                                {
                                    Foreground = Brushes.DarkCyan,
                                    Style = searchedIndexList2[j].backgroundStyle,
                                    FontSize = 18
                                });
                                // One count per highlighted word.
                                this._SearchOccurrenceWords++;
                                break;
                            }
                        }
                        if (!hasSearch)
                            runList.Add(new Run(allStringList2[i] + " ")
                            {
                                Style = ayahFontStyle1,
                                FontSize = 18
                            });
                    }
                }
                else if (indexes2.Count > 0)
                {
                    // Offset mode: Simple or regex hits, each taken to be as long as the main
                    // term.
                    int sLength = this._searchedStr.Length;
                    int sLength2 = this._searchedStr2.Length;

                    List<searchedIndexes> searchedIndexList2 = new List<searchedIndexes>();

                    for (int i = 0; i < indexes2.Count; i++)
                    {
                        searchedIndexList2.Add(new searchedIndexes { index = indexes2[i], backgroundStyle = getStyle(stylesName.dgBackgroundAyah), searchLength = sLength });
                    }

                    // A secondary span is added only if none of its character positions is a start
                    // offset in indexes2. For example, a span at 10 with length 4 checks offsets
                    // 10 to 13.
                    if (searchedIndexList.Count > 0)
                    {
                        for (int i = 0; i < searchedIndexList.Count; i++)
                        {
                            bool isNothaveInregixpSearch = true;
                            for (int j = searchedIndexList[i].index; j < searchedIndexList[i].index + searchedIndexList[i].searchLength; j++)
                            {
                                if (indexes2.IndexOf(j) != -1)
                                {
                                    isNothaveInregixpSearch = false;
                                    break;
                                }
                            }
                            if (isNothaveInregixpSearch)
                            {
                                searchedIndexList2.Add(new searchedIndexes { index = searchedIndexList[i].index, backgroundStyle = getStyle(stylesName.dgBackgroundAyah2), searchLength = searchedIndexList[i].searchLength });
                            }
                        }

                    }

                    // Runs are emitted in text order, so the candidates are sorted by offset
                    // first.
                    searchedIndexList2 = searchedIndexList2.OrderBy(r => r.index).ToList();
                    int AyahLenght = this.Ayah_Text.Length;
                    int lastIndex = 0;
                    for (int i = 0; i < searchedIndexList2.Count; i++)
                    {
                        // Plain text between the previous hit and this one.
                        if (lastIndex < searchedIndexList2[i].index)
                            runList.Add(new Run(Ayah_Text.Substring(lastIndex, searchedIndexList2[i].index - lastIndex))
                            {
                                Style = ayahFontStyle1,
                                FontSize = 18
                            });

                        // A hit that overlaps the previous one starts after it, and none runs
                        // past the verse.
                        int hitStart = Math.Max(lastIndex, searchedIndexList2[i].index);
                        int hitEnd = Math.Min(AyahLenght, searchedIndexList2[i].index + searchedIndexList2[i].searchLength);
                        if (hitStart < hitEnd)
                            runList.Add(new Run(Ayah_Text.Substring(hitStart, hitEnd - hitStart))
                            {
                                Foreground = new SolidColorBrush(Colors.DarkCyan),
                                Style = searchedIndexList2[i].backgroundStyle,
                                FontSize = 18
                            });

                        // Never moves backwards, so a hit that lies wholly inside an earlier one
                        // produces no run and no text is emitted twice.
                        lastIndex = Math.Max(lastIndex, hitEnd);
                        // Counted even when an overlapping hit produced no run.
                        this._SearchOccurrenceWords++;
                        // After the last hit, the remainder of the verse is emitted as plain text.
                        if ((searchedIndexList2.Count - 1) == i && lastIndex < AyahLenght)
                        {
                            runList.Add(new Run(Ayah_Text.Substring(lastIndex, AyahLenght - lastIndex))
                            {
                                Style = ayahFontStyle1,
                                FontSize = 18
                            });
                        }
                    }
                }
                else if (this._searchedType == (int)GeneralFunctions.PageSearchType.SearchTextbox)
                {

                    // Scans Ayah_Text_2 for the main term with the same skipping and
                    // non-overlapping rules as the type-5 secondary scan.
                    List<int> StartFromIndex = new List<int>();
                    List<int> EndFromIndex = new List<int>();
                    /*
                     * 
                     * كلما وجدنا ان اول حرفين يشابهان عناصر البحث عن كلمة ما نجري التالي 
                     * */
                    bool foundsub = false;
                    int StartFromIndex1 = -1;
                    int EndFromIndex1 = -1;
                    int i = 0;
                    // Used only as searchLength on the candidates; the word-mode comparison below
                    // does not read it.
                    int Ayah_Text_LenghtWithoutAraab = this._searchedStr.Length;
                    if (_searchedStr.Length > 0)
                    {
                        for (int k = 0; k < Ayah_Text_2.Length; k++)
                        {
                            if (Ayah_Text_2[k] == _searchedStr[0])
                            {
                                foundsub = false;
                                StartFromIndex1 = -1;
                                EndFromIndex1 = -1;
                                i = k;
                                for (int j = 0; j < _searchedStr.Length; j++)
                                {
                                    if (_searchedStr[j] == Ayah_Text_2[i])
                                    {

                                        if (j == 0)
                                        {
                                            StartFromIndex1 = i;
                                        }
                                        if (j == _searchedStr.Length - 1)
                                        {
                                            if (i + 1 < Ayah_Text_2.Length)
                                                if (!GeneralFunctions.isArabicCharsOnly(Ayah_Text_2[i + 1].ToString()))
                                                    i++;
                                            EndFromIndex1 = i;
                                            k = i;
                                            foundsub = true;
                                            break;
                                        }
                                    }
                                    else if (GeneralFunctions.isArabicCharsOnly(Ayah_Text_2[i].ToString()))
                                    {
                                        foundsub = false;
                                        break;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    i++;
                                    if (i >= Ayah_Text_2.Length)
                                        break;


                                }
                                if (foundsub)
                                {
                                    StartFromIndex.Add(StartFromIndex1);
                                    EndFromIndex.Add(EndFromIndex1);
                                }
                            }
                        }
                    }
                    // Words whose indexes come from the Ayah_Text_2 spans, so an index past its
                    // end throws and lands in the catch.
                    String[] allStringList = Ayah_Text.Split(' ');
                    if (StartFromIndex.Count > 0)
                    {
                        List<int> StartFromIndex2 = new List<int>();
                        List<int> EndFromIndex2 = new List<int>();
                        for (int k = 0; k < StartFromIndex.Count; k++)
                        {

                            // Converts each span end into a 0-based word index by counting spaces
                            // before it.
                            StartFromIndex2.Add(Ayah_Text_2.Substring(0, StartFromIndex[k]).Split(' ').Length - 1);
                            EndFromIndex2.Add(Ayah_Text_2.Substring(0, EndFromIndex[k]).Split(' ').Length - 1);

                        }

                        List<searchedIndexes> searchedIndexList2 = new List<searchedIndexes>();
                        for (int k = 0; k < StartFromIndex2.Count; k++)
                        {
                            // Adds every word the span touches, so a match crossing a space
                            // highlights both words.
                            for (int l = StartFromIndex2[k]; l <= EndFromIndex2[k]; l++)
                            {
                                searchedIndexList2.Add(new searchedIndexes
                                {
                                    index = l + 1,
                                    Word_Text = allStringList[l],
                                    backgroundStyle = getStyle(stylesName.dgBackgroundAyah),
                                    searchLength = Ayah_Text_LenghtWithoutAraab
                                });
                            }
                        }


                        // primaryWords is empty in this branch, because it is reached only when
                        // the main search found no word rows, so every secondary word is added.
                        if (secondaryWords.Count > 0)
                        {
                            for (int j = 0; j < secondaryWords.Count; j++)
                            {
                                if (primaryWords.IndexOf(secondaryWords[j]) == -1)
                                {
                                    searchedIndexList2.Add(new searchedIndexes
                                    {
                                        index = (int)secondaryWords[j].Word_ID,
                                        Word_Text = secondaryWords[j].Word_Text,
                                        backgroundStyle = getStyle(stylesName.dgBackgroundAyah2),
                                        searchLength = secondaryWords[j].Word_Text.Length
                                    });
                                }
                            }
                        }

                        // Sorting decides which candidate's style wins for equal texts, as in word
                        // mode.
                        searchedIndexList2 = searchedIndexList2.OrderBy(r => r.index).ToList();



                        // Same text-based matching as word mode: every repeat of a matched word is
                        // highlighted and counted.
                        String[] allStringList2 = Ayah_Text.Split(' ');
                        for (int i2 = 0; i2 < allStringList2.Length; i2++)
                        {
                            bool hasSearch = false;
                            for (int j = 0; j < searchedIndexList2.Count(); j++)
                            {

                                if (allStringList2[i2].Replace("\r", "").Replace("\n", "").Trim() == searchedIndexList2[j].Word_Text.Trim())
                                {
                                    hasSearch = true;
                                    runList.Add(new Run(allStringList2[i2] + " ")
                                    {
                                        Foreground = Brushes.DarkCyan,
                                        Style = searchedIndexList2[j].backgroundStyle,
                                        FontSize = 18
                                    });
                                    this._SearchOccurrenceWords++;
                                    break;
                                }
                            }
                            if (!hasSearch)
                                runList.Add(new Run(allStringList2[i2] + " ")
                                {
                                    Style = ayahFontStyle1,
                                    FontSize = 18
                                });
                        }



                    }
                    else
                    {
                        // No match in this verse: it is shown as plain text.
                        runList.Add(run);
                    }

                }
                else
                {
                    // Only a plain-verse run carries the "Sura##Ayah" Tag.
                    runList.Add(run);
                }

            }
            catch (Exception ex)
            {
                // The error is logged before the fallback, so the failure is recorded even though
                // the verse is still shown.
                Settings.setLog("SurahAyahTemp.getPageData", ex, Settings.LogTypes.ERROR);
                // A failed build shows the whole verse as plain text, not the runs added before
                // the error.
                runList.Clear();
                // The fallback run carries the same Tag and font size as the plain-verse run but
                // no style, so no memory or bookmark color is applied.
                runList.Add(new Run(this.Ayah_Text) { Tag = this.Sura_ID + "##" + this.Ayah_ID, FontSize = 18 });
            }
            finally
            {
                // Runs in the finally block, so the list is cached even after an error. Later
                // calls return that list until _mustUpdate is set.
                this.PageDataObject = runList;
            }
            // The same instance is kept in PageDataObject, so later changes to the returned
            // collection are visible to later cached calls.
            return runList;
        }

    }


}
