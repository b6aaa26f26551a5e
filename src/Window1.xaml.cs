/*
 * Shows a window whose constructor opens a SQLite database file at a fixed path and sets a
 * password on it, ignoring any error. The other methods are Excel imports. Each loads a workbook
 * with OfficeOpenXml, picks one worksheet and walks its data rows, reading cells by column number
 * and writing to tables of the sqliteDBModel context. Every row uses its own context and
 * SaveChanges call, so earlier rows stay saved when a later one fails. A row failure is logged
 * with its row number and the loop goes on, while a failure to open the file or sheet is logged
 * once and ends the method.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MediaPlayer = System.Windows.Media.MediaPlayer;
using System.Windows.Media;
using MessageBox = System.Windows.MessageBox;
using System.Data.SQLite;

namespace QuranApp
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        #region Constructor

        public Window1()
        {
            InitializeComponent();

            // ddd runs straight after InitializeComponent, during construction and before the
            // window is shown.
            ddd();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void ddd()
        {
            try
            {
                // ChangePassword needs an open connection, which is why Open comes first. The
                // password applies to the database file itself, so later connections to that file
                // must supply it. Any exception, such as a missing file, is swallowed and the
                // window still opens.
                var conn = new System.Data.SQLite.SQLiteConnection("Data Source=E:\\Projects\\QuranApp\\QuranApp\\QuranApp\\bin\\Debug\\DB\\db.db;Version=3;");
                conn.Open();
                conn.ChangePassword("<db-password>");

            }
            catch (Exception)
            {


            }
        }
        /// <summary>
        /// Marks words as IsRasm. Each data row of the sheet at index 4 holds a sura id in column
        /// 2, an ayah id in column 3 and a word id in column 4. Together these select one
        /// Ayah_Words record.
        /// </summary>
        void runUpdateWords()
        {
            try
            {
                bool isHDR = true;
                var fileName = "C:\\Users\\devuser\\Downloads\\222.xlsx";
                // The package is created empty and loaded from a read-only stream. The stream is
                // closed right after Load, while the package stays open for the row loop.
                using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage())
                {
                    using (var stream = System.IO.File.OpenRead(fileName))
                    {
                        package.Load(stream);
                    }
                    // When isHDR is true, row 1 is a header and data starts at row 2. A sheet with
                    // no cells has a null Dimension, and the outer catch then logs it and ends the run.
                    var worksheet = package.Workbook.Worksheets[4];
                    // rows
                    for (int item = (isHDR ? 2 : 1); item <= worksheet.Dimension.End.Row; item++)
                    {
                        // colums number of the above
                        var row = worksheet.Cells[item, 1, item, worksheet.Dimension.End.Column];
                        try
                        {
                            var model = new sqliteModal.Ayah_Words();
                            // The cell's Text of an empty cell is an empty string, and
                            // Convert.ToInt64 throws FormatException on it, so a row missing any
                            // id is logged and skipped.
                            var SuraId = Convert.ToInt64(row[item, 2].Text);
                            var Ayah_ID = Convert.ToInt64(row[item, 3].Text);
                            var Word_ID = Convert.ToInt64(row[item, 4].Text);

                            using (var db = new sqliteModal.sqliteDBModel())
                            {

                                // FirstOrDefault yields null when no record matches. The next
                                // assignment then throws, and that row is logged like any other
                                // failure with nothing saved.
                                model = (db.Ayah_Words.Where(r => r.Sura_ID == SuraId && r.Ayah_ID == Ayah_ID && r.Word_ID == Word_ID)).FirstOrDefault();
                                
                                model.IsRasm = true;

                                // Setting the entity state to Modified marks every property as
                                // changed, so SaveChanges writes all of the record's columns, not
                                // only IsRasm.
                                db.Entry(model).State = System.Data.Entity.EntityState.Modified;
                                db.SaveChanges();

                            }

                        }
                        catch (Exception e)
                        {
                            // The log text carries the sheet row number; for example, a failure on
                            // row 17 is logged as "Excel :  17##" followed by the exception
                            // message.
                            QuranApp.Utilities.Settings.setLog("Excel :  " + item + "##" + e.Message, null, QuranApp.Utilities.Settings.LogTypes.ERROR);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                QuranApp.Utilities.Settings.setLog("Window1 runUpdateWords", err, QuranApp.Utilities.Settings.LogTypes.ERROR);
            }

        }
        /// <summary>
        /// Follows the same flow as runUpdateWords but reads the sheet at index 1. The ids come
        /// from columns 1 to 3, and each matched word gets its letter count from column 11 and its
        /// AdnanLetters text from column 6.
        /// </summary>
        void runUpdateWordsAdnan()
        {
            var fileName = "C:\\Users\\devuser\\Desktop\\New folder (9)\\WordsLetters.xlsx";
            try
            {
                bool isHDR = true;
                using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage())
                {
                    using (var stream = System.IO.File.OpenRead(fileName))
                    {
                        package.Load(stream);
                    }
                    var worksheet = package.Workbook.Worksheets[1];
                    // rows
                    for (int item = (isHDR ? 2 : 1); item <= worksheet.Dimension.End.Row; item++)
                    {
                        // colums number of the above
                        var row = worksheet.Cells[item, 1, item, worksheet.Dimension.End.Column];
                        try
                        {
                            var model = new sqliteModal.Ayah_Words();
                            var SuraId = Convert.ToInt64(row[item, 1].Text);
                            var Ayah_ID = Convert.ToInt64(row[item, 2].Text);
                            var Word_ID = Convert.ToInt64(row[item, 3].Text);

                            using (var db = new sqliteModal.sqliteDBModel())
                            {

                                model = (db.Ayah_Words.Where(r => r.Sura_ID == SuraId && r.Ayah_ID == Ayah_ID && r.Word_ID == Word_ID)).FirstOrDefault();
                                
                                // A blank or non-numeric cell in column 11 makes Convert.ToInt32
                                // throw before AdnanLetters is set or anything is saved, so that
                                // word keeps its stored values and the row is logged.
                                model.Word_Letters_Count = Convert.ToInt32(row[item, 11].Text);
                                model.AdnanLetters = row[item, 6].Text;


                                db.Entry(model).State = System.Data.Entity.EntityState.Modified;
                                db.SaveChanges();

                            }

                        }
                        catch (Exception e)
                        {
                            QuranApp.Utilities.Settings.setLog("Excel :  " + item + "##" + e.Message, null, QuranApp.Utilities.Settings.LogTypes.ERROR);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                QuranApp.Utilities.Settings.setLog("Window1 runUpdateWordsAdnan", err, QuranApp.Utilities.Settings.LogTypes.ERROR);
            }

        }
        /// <summary>
        /// Adds the rows of the sheet at index 2 as new Similar_Letters records. The caller
        /// supplies the workbook path, and every record inserted in this run gets the SimType
        /// passed in.
        /// </summary>
        void runInsertSimilars(string path, int SimType)
        {
            try
            {
                bool isHDR = true;
                using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage())
                {
                    using (var stream = System.IO.File.OpenRead(path))
                    {
                        package.Load(stream);
                    }
                    var worksheet = package.Workbook.Worksheets[2];
                    // rows
                    for (int item = (isHDR ? 2 : 1); item <= worksheet.Dimension.End.Row; item++)
                    {
                        // colums number of the above
                        var row = worksheet.Cells[item, 1, item, worksheet.Dimension.End.Column];
                        try
                        {
                            var model = new sqliteModal.Similar_Letters();

                            using (var db = new sqliteModal.sqliteDBModel())
                            {


                                // Column mapping: 2 is the sura, 3 the ayah, 4 the words text, 6
                                // SimID and 7 the record ID. The ID value is read from the sheet.
                                model.Sura_ID = Convert.ToInt64(row[item, 2].Text);
                                model.Ayah_ID = Convert.ToInt64(row[item, 3].Text);
                                model.SimID = Convert.ToInt32(row[item, 6].Text);
                                model.Words = row[item, 4].Text;
                                model.ID = Convert.ToInt32(row[item, 7].Text);
                                model.SimType = SimType;
                                // The Added state makes SaveChanges insert the record. If the
                                // database rejects the insert, the exception is logged for that
                                // row and later rows are still tried.
                                db.Entry(model).State = System.Data.Entity.EntityState.Added;
                                db.SaveChanges();

                            }

                        }
                        catch (Exception e)
                        {
                            QuranApp.Utilities.Settings.setLog("Excel :  " + item + "##" + e.Message, null, QuranApp.Utilities.Settings.LogTypes.ERROR);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                QuranApp.Utilities.Settings.setLog("Window1 runInsertSimilars", err, QuranApp.Utilities.Settings.LogTypes.ERROR);
            }

        }
        void runInsertSimilars2(string path, int SimType)
        {

        }
        /// <summary>
        /// Updates FORMNM on Corpus records from the sheet at index 1. A record is matched on four
        /// values, the sura, ayah, word and sub-word ids from columns 1 to 4, so each sheet row
        /// addresses a single sub-word entry.
        /// </summary>
        void runUpdateCorpes()
        {
            try
            {
                bool isHDR = true;
                var fileName = "C:\\Users\\devuser\\Downloads\\CorpusTEMP\\CorpusTEMP.xlsx";
                using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage())
                {
                    using (var stream = System.IO.File.OpenRead(fileName))
                    {
                        package.Load(stream);
                    }
                    var worksheet = package.Workbook.Worksheets[1];
                    // rows
                    for (int item = (isHDR ? 2 : 1); item <= worksheet.Dimension.End.Row; item++)
                    {
                        // colums number of the above
                        var row = worksheet.Cells[item, 1, item, worksheet.Dimension.End.Column];
                        try
                        {
                            var model = new sqliteModal.Corpus();
                            var SuraId = Convert.ToInt64(row[item, 1].Text);
                            var Ayah_ID = Convert.ToInt64(row[item, 2].Text);
                            var Word_ID = Convert.ToInt64(row[item, 3].Text);
                            var Sub_Word_ID = Convert.ToInt32(row[item, 4].Text);

                            using (var db = new sqliteModal.sqliteDBModel())
                            {

                                // With no record matching all four ids the query yields null, and
                                // setting FORMNM on it throws into the per-row catch.
                                model = (from c in db.CorpusSet

                                         where
                                            c.Sura_ID == SuraId && c.Ayah_ID == Ayah_ID && c.Word_ID == Word_ID && c.Sub_Word_ID == Sub_Word_ID
                                         select c)
                                         .FirstOrDefault();
                                // FORMNM takes the displayed text of column 7, so an empty cell
                                // stores an empty string instead of causing an error.
                                model.FORMNM = row[item, 7].Text;



                                db.Entry(model).State = System.Data.Entity.EntityState.Modified;
                                db.SaveChanges();




                            }

                        }
                        catch (Exception e)
                        {
                            QuranApp.Utilities.Settings.setLog("Excel :  " + item + "##" + e.Message, null, QuranApp.Utilities.Settings.LogTypes.ERROR);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // This catch receives failures in opening the file or reading the sheet, and
                // passes the whole exception object to setLog rather than only its message.
                QuranApp.Utilities.Settings.setLog("Window1 runUpdateCorpes", err, QuranApp.Utilities.Settings.LogTypes.ERROR);
            }

        }
        #endregion

    }


}
