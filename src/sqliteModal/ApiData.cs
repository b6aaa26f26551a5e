/*
 * Plain data classes filled from the content server's replies and matched to its fields by
 * property name: translation texts keyed by translation, sura and verse, the translations offered,
 * and news items.
 */
using System;

namespace QuranApp.sqliteModal
{
    // Rows the content server sends (through Utilities.ApiService); no table holds them.

    public class Translations
    {
        public int Translation_ID { get; set; }
        public int Sura_ID { get; set; }
        public int Ayah_ID { get; set; }
        public string Translation { get; set; }
    }

    public class Translation_Names
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Language { get; set; }
        public string Author { get; set; }
        public string Author_Info { get; set; }
        public bool Is_LTR { get; set; }
    }

    public class News
    {
        /// <summary>
        /// Unlike the other IDs in this file, this one is a string.
        /// </summary>
        public string ID { get; set; }
        public string TITLE_AR { get; set; }
        public DateTime DATE { get; set; }
    }
}
