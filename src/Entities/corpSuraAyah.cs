namespace QuranApp.Entities
{
    /// <summary>
    /// The position of one word: sura, verse and word number. Two equal positions are equal, so
    /// Distinct keeps one of each.
    /// </summary>
    public class corpSuraAyah
    {
        public long Sura_ID { get; set; }
        public long Ayah_ID { get; set; }
        public long Word_ID { get; set; }

        public override bool Equals(object obj)
        {
            corpSuraAyah other = obj as corpSuraAyah;
            return other != null && other.Sura_ID == Sura_ID && other.Ayah_ID == Ayah_ID && other.Word_ID == Word_ID;
        }

        public override int GetHashCode()
        {
            return (Sura_ID * 1000000 + Ayah_ID * 1000 + Word_ID).GetHashCode();
        }
    }
}
