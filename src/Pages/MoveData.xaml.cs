/*
 * Updates stored Quran records from Excel sheets. Building the page runs runUpdateWords. It reads
 * the first worksheet row by row and uses columns 1 to 3 as sura, ayah and word IDs. It finds the
 * matching Ayah_Words record and overwrites its ArabicWordNM with the text of column 7.
 * runUpdateCorpes follows the same path for Corpus records: it also matches on a sub-word ID from
 * column 4 and writes column 7 into FORMNM. A failing row is logged with its number and the loop
 * moves on. ddd opens a SQLite file directly and changes its password.
 */
using OfficeOpenXml;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MoveData.xaml
    /// </summary>
    public partial class MoveData : Page
    {
        public MoveData()
        {
            InitializeComponent();
            // The import runs synchronously on the UI thread, so the page only appears after every
            // row has been processed or the run has failed.
            runUpdateWords();
        }
        /// <summary>
        /// Opens the SQLite file at a fixed path and sets a new password on it. Any exception is
        /// discarded by the empty catch.
        /// </summary>
        private void ddd()
        {
            try
            {


                SQLiteConnection conn = new SQLiteConnection(@"Data Source=E:\Projects\QuranApp\QuranApp\QuranApp\bin\Debug\DB\db.db;Version=3;");
                conn.Open();
                conn.ChangePassword("DB_PASSWORD_PLACEHOLDER");



            }
            catch (Exception ex)
            {
            }
        }
        private void runUpdateWords()
        {
            try
            {


                bool hasHeader = true;
                string pathToFile = @"C:\Users\appuser\Desktop\New folder (9)\1.xlsx";

                // The path is fixed. A missing file or a sheet with no cells (Dimension is null)
                // throws here or in the loop header, and the outer catch logs it and ends the run.
                using (var package = new ExcelPackage())
                {
                    // The stream is closed as soon as Load returns, so the loop below works on the
                    // workbook the package holds in memory.
                    using (var stream = System.IO.File.OpenRead(pathToFile))
                    {
                        package.Load(stream);
                    }

                    var worksheet = package.Workbook.Worksheets[1];

                    // With hasHeader true, row 1 is skipped. For example, a sheet whose last used
                    // row is 5 gives rows 2 to 5, four records.
                    for (int i = (hasHeader) ? 2 : 1; i <= worksheet.Dimension.End.Row; i++)
                    {

                        // Indexing this range as row[i, n] addresses the sheet cell at row i,
                        // column n, so i is always the sheet row.
                        ExcelRange row = worksheet.Cells[i, 1, i, worksheet.Dimension.End.Column];

                        try
                        {
                            Ayah_Words ayah_Word = new Ayah_Words();
                            // Text of an empty or non-numeric cell makes Convert.ToInt64 throw a
                            // FormatException, and the row is logged and skipped.
                            var SuraId = Convert.ToInt64(row[i, 1].Text);
                            var Ayah_ID = Convert.ToInt64(row[i, 2].Text);
                            var Word_ID = Convert.ToInt64(row[i, 3].Text);
                            // Each row gets its own context and SaveChanges, so rows saved before
                            // a failure stay saved.
                            using (var db = new sqliteDBModel())
                            {
                               
                                // When no record matches, FirstOrDefault gives null and the next
                                // line throws. The row is then logged and skipped.
                                ayah_Word = db.Ayah_Words.Where(r => r.Sura_ID == SuraId && r.Ayah_ID == Ayah_ID && r.Word_ID == Word_ID).FirstOrDefault();
                                ayah_Word.ArabicWordNM = row[i, 7].Text;
                                // Marking the entity Modified makes SaveChanges write every mapped
                                // column, not only ArabicWordNM.
                                db.Entry(ayah_Word).State = System.Data.Entity.EntityState.Modified;
                                db.SaveChanges();
                            }
                        }

                        catch (Exception ex)
                        {
                            // Only the message is logged, with the sheet row number, so the
                            // failing row can be found in the workbook.
                            Settings.setLog("Excel :  " + i + "##" + ex.Message, null, Settings.LogTypes.ERROR);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MoveData runUpdateWords", ex, Settings.LogTypes.ERROR);
            }
        }
        /// <summary>
        /// Follows the same steps as runUpdateWords, but against CorpusSet, with a fourth key
        /// column and FORMNM as the target.
        /// </summary>
        private void runUpdateCorpes()
        {
            try
            {
                

                bool hasHeader = true;
                string pathToFile = @"C:\Users\appuser\Downloads\Corpus.xlsx";

                using (var package = new ExcelPackage())
                {
                    using (var stream = System.IO.File.OpenRead(pathToFile))
                    {
                        package.Load(stream);
                    }

                    var worksheet = package.Workbook.Worksheets[1];

                    for (int i = (hasHeader) ? 2 : 1; i <= worksheet.Dimension.End.Row; i++)
                    {

                        ExcelRange row = worksheet.Cells[i, 1, i, worksheet.Dimension.End.Column];
                        
                            try
                            {
                                Corpus corpus = new Corpus();
                            var SuraId = Convert.ToInt64(row[i, 1].Text);
                            var Ayah_ID = Convert.ToInt64(row[i, 2].Text);
                            var Word_ID = Convert.ToInt64(row[i, 3].Text);
                            // Sub_Word_ID is parsed as Int32. A value outside the Int32 range
                            // throws an OverflowException, and the row is logged.
                            var Sub_Word_ID = Convert.ToInt32(row[i, 4].Text);
                            using (var db = new sqliteDBModel())
                            {
                               
                               
                                    // A row with no matching record leaves corpus null, so the
                                    // assignment below throws and the row is logged.
                                    corpus = db.CorpusSet.Where(r => r.Sura_ID == SuraId && r.Ayah_ID == Ayah_ID && r.Word_ID == Word_ID && r.Sub_Word_ID == Sub_Word_ID).FirstOrDefault();
                                    corpus.FORMNM = row[i, 7].Text;
                                    db.Entry(corpus).State = System.Data.Entity.EntityState.Modified;
                                    db.SaveChanges();
                                
                                
                            }
                        }
                            
                            catch (Exception ex)
                            {
                                Settings.setLog("Excel :  " + i + "##" + ex.Message, null, Settings.LogTypes.ERROR);
                            }
                       
                    }
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MoveData runUpdateCorpes", ex, Settings.LogTypes.ERROR);
            }
        }
    }
}
