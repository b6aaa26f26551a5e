/*
 * Entity classes that sqliteDBModel maps onto the tables of the Quran data database and of the
 * user database. Each class is the shape of one row. The context's OnModelCreating sets the keys
 * and whether the database generates them, since most key names here do not follow EF's Id naming
 * convention. Verses are addressed by a sura and verse number pair, and words and word segments
 * add further key parts.
 */
using System;

namespace QuranApp.sqliteModal
{
    // ---------------- Quran data database ("DataDirectory", DB\db.db) ----------------

    public class Sura
    {
        /// <summary>
        /// The context sets this key explicitly and marks it as not generated, so a new row must
        /// carry its own number.
        /// </summary>
        public long Sura_ID { get; set; }
        public string Sura_Name_Ar { get; set; }
        public string Sura_Name_En { get; set; }
        /// <summary>Revelation (tanzil) order, 1..114.</summary>
        public int Sura_Order_Download { get; set; }
        /// <summary>Place of revelation.</summary>
        public string Sura_Place_Download { get; set; }
    }

    public class Ayah
    {
        /// <summary>
        /// Sura_ID and Ayah_ID together form the key, since a verse number alone repeats across
        /// suras.
        /// </summary>
        public long Sura_ID { get; set; }
        public long Ayah_ID { get; set; }
        /// <summary>With diacritics.</summary>
        public string Ayah_Text { get; set; }
        /// <summary>Without diacritics, alef forms folded, the same words split on spaces.</summary>
        public string Ayah_Text_2 { get; set; }
        public int Ayah_Words_Count { get; set; }
        public int Ayah_Letter_Count { get; set; }
        public int Ayah_Words_Values { get; set; }
        public int PageNO { get; set; }
        public int PageNoDownload { get; set; }
        public int JuzuNo { get; set; }
        public string Ayah_Number_Symbole { get; set; }
        /// <summary>Sura number in revelation order.</summary>
        public int DowenLoadedNo { get; set; }
        /// <summary>Verse number in revelation-order numbering.</summary>
        public int DowenLoadedAyah { get; set; }
    }

    public class Ayah_Words
    {
        /// <summary>
        /// The key is sura, verse and word position, so each verse holds one row per word.
        /// </summary>
        public long Sura_ID { get; set; }
        public long Ayah_ID { get; set; }
        /// <summary>1-based position of the word in the verse.</summary>
        public long Word_ID { get; set; }
        public string Word_Text { get; set; }
        public string Word_Text_2 { get; set; }
        public string Word_Root { get; set; }
        public string Word_Root_2 { get; set; }
        public string ArabicWordNM { get; set; }
        public string ArabicWordNMAlif { get; set; }
        public string ArabicWordNMQuran { get; set; }
        public bool IsRasm { get; set; }
        public int Word_Letters_Count { get; set; }
        public string AdnanLetters { get; set; }
    }

    public class Corpus
    {
        public long Sura_ID { get; set; }
        public long Ayah_ID { get; set; }
        public long Word_ID { get; set; }
        /// <summary>
        /// This is the fourth key part: one word can span several rows, one per segment, told apart
        /// by this number and typed by FEATURES_Type.
        /// </summary>
        public int Sub_Word_ID { get; set; }
        public string FORM { get; set; }
        public string FORMNM { get; set; }
        public string TAG { get; set; }
        /// <summary>1 or 3 noun, 2 verb.</summary>
        public int TAG_Type { get; set; }
        public string FEATURES { get; set; }
        /// <summary>1 prefix, 2 stem, 3 suffix.</summary>
        public int FEATURES_Type { get; set; }
        public string ROOT { get; set; }
        public string Field11 { get; set; }
        public string Field12 { get; set; }
        public string Field13 { get; set; }
        public string TERM8 { get; set; }
        public string Word_Text { get; set; }
        public string Word_Text_2 { get; set; }
    }

    public class Rasm
    {
        /// <summary>
        /// The key is sura, verse and word, the same as Ayah_Words.
        /// </summary>
        public long Sura_ID { get; set; }
        public long Ayah_ID { get; set; }
        public long Word_ID { get; set; }
        public int OccID { get; set; }
        public string ArabicWord { get; set; }
        public string ArabicWordNMAlif { get; set; }
        public string ArabicWordNMHamzeh { get; set; }
        public string ArabicWordNMQuran { get; set; }
    }

    public class Rasm_Uniqe_Words
    {
        /// <summary>
        /// ID is the key by EF's naming convention and is not marked otherwise, so EF expects the
        /// database to generate it on insert.
        /// </summary>
        public long ID { get; set; }
        public string ArabicWordNMAlif { get; set; }
    }

    public class Uniqe_Words
    {
        public long ID { get; set; }
        public string ArabicWord { get; set; }
        public string ArabicWordNMAlif { get; set; }
        public string Root { get; set; }
    }

    public class Similar_Letters
    {
        /// <summary>
        /// The key is found by convention but marked as not generated, so inserts must supply it.
        /// </summary>
        public int ID { get; set; }
        public long Sura_ID { get; set; }
        public long Ayah_ID { get; set; }
        public int SimID { get; set; }
        /// <summary>1 with diacritics, 2 without.</summary>
        public int SimType { get; set; }
        public string Words { get; set; }
    }

    public class Similar_Verses
    {
        public long ID { get; set; }
        public long Sura_ID { get; set; }
        public long Ayah_ID { get; set; }
        public int SimID { get; set; }
        /// <summary>1 identical, 2 or 3 over 90%.</summary>
        public int Type_ID { get; set; }
    }

    public class Roots_Mojam
    {
        public long ID { get; set; }
        public int Mojam_ID { get; set; }
        public string Root { get; set; }
    }

    public class Mojam_Names
    {
        public int ID { get; set; }
        public string Mojam_Name { get; set; }
        public int Serial { get; set; }
    }

    public class Irab_Names
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Serial { get; set; }
    }

    public class Majaz_Names
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Serial { get; set; }
    }

    public class timings
    {
        /// <summary>
        /// sura and ayah together form the key, so each verse has at most one time, and each sura
        /// has at most one 999 end mark. Sounds turns these milliseconds into byte offsets rounded
        /// down to a whole block: at 352800 bytes per second with a block align of 8, a time of
        /// 1500 becomes byte 529200.
        /// </summary>
        public long sura { get; set; }
        /// <summary>999 marks the end of the sura.</summary>
        public long ayah { get; set; }
        /// <summary>Milliseconds into Sounds\01\SSS.mp3.</summary>
        public long time { get; set; }
    }

    // ---------------- both databases ----------------

    public class TableSettings
    {
        /// <summary>
        /// The key is found by convention and marked as not generated, so the caller chooses each
        /// setting's ID. The same class maps this table in both database files.
        /// </summary>
        public int ID { get; set; }
        public string Value { get; set; }
    }

    // ---------------- user database ("DataDirectoryUser", DB\UserData.db) ----------------

    public class Memories
    {
        /// <summary>
        /// EF's convention for an integer key named ID makes the database generate this on insert.
        /// </summary>
        public int ID { get; set; }
        public int Sura_ID { get; set; }
        public int Ayah_ID { get; set; }
        /// <summary>
        /// Together with Ayah_ID, this gives a range of verses within one sura; BookMarks uses the
        /// same pair.
        /// </summary>
        public int Ayah_ID_TO { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// This is nullable, so a row may have no creation date.
        /// </summary>
        public DateTime? Create_Date { get; set; }
    }

    public class BookMarks
    {
        public int ID { get; set; }
        public int Sura_ID { get; set; }
        public int Ayah_ID { get; set; }
        public int Ayah_ID_TO { get; set; }
        public string Title { get; set; }
        public DateTime? Create_Date { get; set; }
    }

    public class LetterWeights_Names
    {
        /// <summary>
        /// The key is found by convention and marked as not generated in the context.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>1 divide by 19, 2 divide by Division_Way_Value.</summary>
        public int Division_Way_Type { get; set; }
        public int Division_Way_Value { get; set; }
        /// <summary>1 stored word letters, 2 the selected text.</summary>
        public int Calc_Weights_Type { get; set; }
    }

    public class LetterWeights_Values
    {
        /// <summary>
        /// Name_ID and ID form the key together, so the same ID can repeat under different Name_ID
        /// values.
        /// </summary>
        public int Name_ID { get; set; }
        /// <summary>1..n inside one set.</summary>
        public int ID { get; set; }
        public string Letter { get; set; }
        public int Weight { get; set; }
    }
}
