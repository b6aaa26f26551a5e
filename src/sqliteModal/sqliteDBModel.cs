/*
 * An Entity Framework 6 context over both SQLite files, chosen by the connection name passed in.
 * One model covers the tables of both files, so a context on either file exposes every set. A
 * query on a set whose table is not in that file fails at run time. OnModelCreating builds the
 * model with its keys once, and EF caches it for the context type, so both connections share it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace QuranApp.sqliteModal
{
    /// <summary>
    /// One context over two SQLite files: "DataDirectory" (DB\db.db, the Quran data) and
    /// "DataDirectoryUser" (DB\UserData.db, bookmarks, notes, letter weights). The parameterless
    /// form is the data database. TableSettings is in both.
    /// </summary>
    public partial class sqliteDBModel : DbContext
    {
        /// <summary>
        /// This runs once before the first context is created, so the setting covers contexts on
        /// both connection names.
        /// </summary>
        static sqliteDBModel()
        {
            // The databases are shipped files: never let EF create or check them.
            Database.SetInitializer<sqliteDBModel>(null);
        }

        /// <summary>
        /// The "name=" form makes EF read the connection string from the config file and throw if
        /// no entry has that name.
        /// </summary>
        public sqliteDBModel() : base("name=sqliteDBModel")
        {
        }

        public sqliteDBModel(string connectionName) : base("name=" + connectionName)
        {
        }

        // Quran data (DataDirectory)
        public virtual DbSet<Sura> Suras { get; set; }
        /// <summary>
        /// EF6 takes table names from the entity class names by its conventions, not from these
        /// property names.
        /// </summary>
        public virtual DbSet<Ayah> Ayahs { get; set; }
        public virtual DbSet<Ayah_Words> Ayah_Words { get; set; }
        public virtual DbSet<Corpus> CorpusSet { get; set; }
        public virtual DbSet<Rasm> RasmSet { get; set; }
        public virtual DbSet<Rasm_Uniqe_Words> Rasm_Uniqe_WordsSet { get; set; }
        public virtual DbSet<Uniqe_Words> Uniqe_WordsSet { get; set; }
        public virtual DbSet<Similar_Letters> Similar_LettersSet { get; set; }
        public virtual DbSet<Similar_Verses> Similar_VersesSet { get; set; }
        public virtual DbSet<Roots_Mojam> Roots_Mojam { get; set; }
        public virtual DbSet<Mojam_Names> Mojam_Names { get; set; }
        public virtual DbSet<Irab_Names> Irab_Names { get; set; }
        public virtual DbSet<Majaz_Names> Majaz_Names { get; set; }
        public virtual DbSet<timings> timings_ { get; set; }

        // both databases
        public virtual DbSet<TableSettings> TableSettings { get; set; }

        // user data (DataDirectoryUser)
        public virtual DbSet<Memories> Memories { get; set; }
        public virtual DbSet<BookMarks> BookMarks { get; set; }
        public virtual DbSet<LetterWeights_Names> LetterWeights_NamesSet { get; set; }
        public virtual DbSet<LetterWeights_Values> LetterWeights_ValuesSet { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            var none = DatabaseGeneratedOption.None;

            // Sura_ID does not have EF's Id naming form, so the key must be set here. None makes
            // inserts send the number instead of waiting for the database to make one.
            modelBuilder.Entity<Sura>().HasKey(e => e.Sura_ID).Property(e => e.Sura_ID).HasDatabaseGeneratedOption(none);
            modelBuilder.Entity<Ayah>().HasKey(e => new { e.Sura_ID, e.Ayah_ID });
            modelBuilder.Entity<Ayah_Words>().HasKey(e => new { e.Sura_ID, e.Ayah_ID, e.Word_ID });
            modelBuilder.Entity<Corpus>().HasKey(e => new { e.Sura_ID, e.Ayah_ID, e.Word_ID, e.Sub_Word_ID });
            modelBuilder.Entity<Rasm>().HasKey(e => new { e.Sura_ID, e.Ayah_ID, e.Word_ID });
            // These keys are found by convention as ID; None stops EF from treating them as
            // generated integer keys.
            modelBuilder.Entity<Similar_Letters>().Property(e => e.ID).HasDatabaseGeneratedOption(none);
            modelBuilder.Entity<Mojam_Names>().Property(e => e.ID).HasDatabaseGeneratedOption(none);
            modelBuilder.Entity<Irab_Names>().Property(e => e.ID).HasDatabaseGeneratedOption(none);
            modelBuilder.Entity<Majaz_Names>().Property(e => e.ID).HasDatabaseGeneratedOption(none);
            modelBuilder.Entity<timings>().HasKey(e => new { e.sura, e.ayah });
            modelBuilder.Entity<TableSettings>().Property(e => e.ID).HasDatabaseGeneratedOption(none);
            modelBuilder.Entity<LetterWeights_Names>().Property(e => e.ID).HasDatabaseGeneratedOption(none);
            // EF6 never treats a composite key as generated, so the multi-part keys above and here
            // need no None option.
            modelBuilder.Entity<LetterWeights_Values>().HasKey(e => new { e.Name_ID, e.ID });
        }
    }
}
