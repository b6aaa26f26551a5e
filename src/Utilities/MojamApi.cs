/*
 * Plain data holders with public get/set properties and no behavior: four record shapes, and four
 * wrappers that each pair a list of one record type with an integer Status.
 */
using System;
using System.Collections.Generic;

namespace QuranApp.Utilities
{
    class Video
    {
        public string ID { get; set; }
        public string TITLE { get; set; }
        /// <summary>
        /// DATE is the only non-string property among the records, so when it is never set it holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DATE { get; set; }
        public string URL { get; set; }
        public string IMAGE { get; set; }
    }
    class MojamApi
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public string Mojam_ID { get; set; }
        public string Root { get; set; }
        public string Mojam_Name { get; set; }
    }

    class MajazApi
    {
        public string Majaz_ID { get; set; }
        public string Sura_ID { get; set; }
        public string Ayah_ID { get; set; }
        public string Majaz_Text { get; set; }
        public string Majaz_Name { get; set; }
    }
    class IrabApi
    {
        public string Irab_ID { get; set; }
        public string Sura_ID { get; set; }
        public string Ayah_ID { get; set; }
        public string Irab_Text { get; set; }
        public string Irab_Name { get; set; }
    }
    class MojamApiData
    {
        /// <summary>
        /// No initializer, so this list stays null until assigned; check for null before iterating.
        /// </summary>
        public List<MojamApi> mojamApi { get; set; }
        public int Status { get; set; }
    }
    class MajazApiData
    {
        public List<MajazApi> majazApi { get; set; }
        public int Status { get; set; }
    }
    class IrabApiData
    {
        public List<IrabApi> irabApi { get; set; }
        public int Status { get; set; }
    }
    class TranslationsApiData
    {
        /// <summary>
        /// The element type comes from QuranApp.sqliteModal, not from this namespace.
        /// </summary>
        public List<QuranApp.sqliteModal.Translations> TranslationsApi { get; set; }
        public int Status { get; set; }
    }
}
