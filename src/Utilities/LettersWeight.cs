using System.Collections.Generic;
using System.Linq;
using QuranApp.sqliteModal;

namespace QuranApp.Utilities
{
    /// <summary>
    /// One letter of a weight set with the number of times it was counted; TotalWeight is the
    /// letter's share of the weight total.
    /// </summary>
    public class LettersWeight
    {
        /// <summary>The 28 letters with their abjad (حساب الجمل) weights: the default set.</summary>
        private static readonly string[] defaultLetters = { "ا", "ب", "ج", "د", "ه", "و", "ز", "ح", "ط", "ي", "ك", "ل", "م", "ن", "س", "ع", "ف", "ص", "ق", "ر", "ش", "ت", "ث", "خ", "ذ", "ض", "ظ", "غ" };
        private static readonly int[] defaultWeights = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 };

        public LettersWeight(string letter, int weight)
        {
            Letter = letter;
            Weight = weight;
        }

        public string Letter { get; set; }

        public int Weight { get; set; }

        public int Duplicates { get; set; }

        public int TotalWeight
        {
            get { return Weight * Duplicates; }
        }

        /// <summary>
        /// The letters of a stored set in its order, each counted 0 times; without a set, the
        /// default letters.
        /// </summary>
        public static List<LettersWeight> getLettersWeight(List<LetterWeights_Values> values = null)
        {
            if (values == null)
                return defaultLetters.Select((letter, i) => new LettersWeight(letter, defaultWeights[i])).ToList();
            return values.OrderBy(r => r.ID).Select(r => new LettersWeight(r.Letter, r.Weight)).ToList();
        }
    }
}
