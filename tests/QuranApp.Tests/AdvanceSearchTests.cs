/*
 * Runs BL.getAdvanceData against the test database and checks the verses it returns and the word
 * positions it marks. The checks cover the noun and verb filter, the folding of typed alef forms,
 * the word-search branch and stem-only matching. Each search calls TestDatabase.Use first, so
 * every test can run alone.
 */
using System.Linq;
using QuranApp.Utilities;
using Xunit;

namespace QuranApp.Tests
{
    /// <summary>The advanced search of AdvanceSearchPage, through BL.getAdvanceData.</summary>
    public class AdvanceSearchTests
    {
        // WordType: 1 nouns, 2 verbs, 3 all; letterType -1 whole word; AdvanceSearchType 1 without diacritics.
        private static System.Collections.Generic.List<Entities.SurahAyahTemp> Search(int wordType, string pattern, bool isSpecSearch = false, int letterType = -1)
        {
            TestDatabase.Use();
            return new BL().getAdvanceData(wordType, letterType, 1, pattern, (int)GeneralFunctions.PageSearchType.Advance, "", 18, isSpecSearch);
        }

        [Fact]
        public void PatternFindsTheVersesAndNamesTheMatchingWords()
        {
            var result = Search(3, "رحيم");

            // Both sides are sorted as "sura:ayah" strings, so the order in which rows come back
            // does not matter. Distinct lets a word position repeat in _indexesWordsSearch: only
            // word 4 of 1:1 and word 2 of 1:3 must be marked.
            Assert.Equal(new[] { "1:1", "1:3" }, result.Select(r => r.Sura_ID + ":" + r.Ayah_ID).OrderBy(s => s));
            Assert.Equal(new long[] { 4 }, result.Single(r => r.Ayah_ID == 1)._indexesWordsSearch.Distinct());
            Assert.Equal(new long[] { 2 }, result.Single(r => r.Ayah_ID == 3)._indexesWordsSearch.Distinct());
        }

        [Fact]
        public void NounAndVerbFilterChangesTheResult()
        {
            // The same pattern gives 1:5 when only verbs are searched, nothing when only nouns
            // are, and one row when all word types are.
            Assert.Equal(new[] { "1:5" }, Search(2, "عبد").Select(r => r.Sura_ID + ":" + r.Ayah_ID));
            Assert.Empty(Search(1, "عبد"));
            Assert.Single(Search(3, "عبد"));
        }

        [Fact]
        public void TypedAlefFormsAreFoldedBeforeSearching()
        {
            // The pattern is typed with a hamza alef, yet each hit in suras 113 and 114 must
            // record the plain-alef form as the searched string.
            var result = Search(3, "أعوذ");

            Assert.Equal(new long[] { 113, 114 }, result.Select(r => r.Sura_ID).OrderBy(s => s));
            Assert.All(result, r => Assert.Equal("اعوذ", r._searchedStr));
        }

        [Fact]
        public void WordSearchBranchAgreesWithTheVerseSearch()
        {
            var verses = Search(3, "رحيم");
            var words = Search(3, "رحيم", true);

            Assert.Equal(verses.Select(r => r.Sura_ID + ":" + r.Ayah_ID).OrderBy(s => s), words.Select(r => r.Sura_ID + ":" + r.Ayah_ID).OrderBy(s => s));
            Assert.Equal(new long[] { 4 }, words.Single(r => r.Ayah_ID == 1)._indexesWordsSearch.Distinct());
            // Through the word branch, a verbs-only search for this noun-form pattern must still
            // find nothing.
            Assert.Empty(Search(2, "رحيم", true));
        }

        [Fact]
        public void StemSearchMatchesTheStemOnly()
        {
            // letterType 2: the stem segment; the article of الرحيم is a prefix segment.
            Assert.Equal(2, Search(3, "^رحيم$", false, 2).Count);
            Assert.Empty(Search(3, "^الرحيم$", false, 2));
            // With letterType left at -1 the whole word is compared, so the anchored pattern with
            // the article finds the two verses the stem search did.
            Assert.Equal(2, Search(3, "^الرحيم$").Count);
        }
    }
}
