using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using QuranApp.sqliteModal;

namespace QuranApp.Utilities
{
    /// <summary>
    /// The program's settings (TableSettings rows), the letter-weight sets and the log.
    /// Settings 1 (font size) and 2 (font) live in the data database, as SettingsPage writes
    /// them; every other setting lives in the user database.
    /// </summary>
    public class Settings
    {
        public enum LogTypes
        {
            INFO,
            ERROR
        }

        /// <summary>
        /// The codes the reading page stores in searchedType for the word searches of the
        /// context menu (the same codes SurahAyahTemp colours by).
        /// </summary>
        public enum SearchTypes
        {
            srchWordExactly = 7,
            srchWordNonMshkl = 8,
            srchWordNonMshklAlef = 9
        }

        /// <summary>The codes SearchPage keeps in searchedType: a root, or a root in a dictionary.</summary>
        public enum SearchType
        {
            ROOT = 2,
            MOJAM = 3
        }

        /// <summary>SharePage.Type: 1 opens Facebook, 2 Twitter.</summary>
        public enum ShareTpyeFlag
        {
            FACEBOOK = 1,
            TWITTER = 2
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(Settings));

        /// <summary>The font of the Quran text as a pack-relative family path (setting 2).</summary>
        public string SystemFont
        {
            get
            {
                TableSettings setting = getSettingByID(2);
                return "/Resources/Fonts/#" + FontsNames.getFontNameByValue(int.Parse(setting.Value)).Font_Name;
            }
        }

        /// <summary>The font size of the Quran text (setting 1).</summary>
        public int SystemFontSize
        {
            get { return int.Parse(getSettingByID(1).Value); }
        }

        private static sqliteDBModel getSettingsDB(int id)
        {
            return new sqliteDBModel(id == 1 || id == 2 ? "DataDirectory" : "DataDirectoryUser");
        }

        /// <summary>Null when the setting does not exist.</summary>
        public static TableSettings getSettingByID(int id)
        {
            try
            {
                using (sqliteDBModel db = getSettingsDB(id))
                {
                    return db.TableSettings.Where(r => r.ID == id).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                setLog("Settings getSettingByID " + id, ex, LogTypes.ERROR);
                return null;
            }
        }

        public static void SetSetting(TableSettings setting)
        {
            try
            {
                using (sqliteDBModel db = getSettingsDB(setting.ID))
                {
                    TableSettings row = db.TableSettings.Where(r => r.ID == setting.ID).FirstOrDefault();
                    if (row == null)
                        db.TableSettings.Add(new TableSettings { ID = setting.ID, Value = setting.Value });
                    else
                        row.Value = setting.Value;
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                setLog("Settings SetSetting " + setting.ID, ex, LogTypes.ERROR);
            }
        }

        /// <summary>
        /// Saves the numeric-calculation settings: the chosen letter-weight set (12) and the
        /// start-up update check (14). Returns 1 on success.
        /// </summary>
        public static int SetSettingApp(int nameIDLetters, int checkDeleteLetters)
        {
            try
            {
                using (sqliteDBModel db = new sqliteDBModel("DataDirectoryUser"))
                {
                    db.TableSettings.Where(r => r.ID == 12).First().Value = nameIDLetters.ToString();
                    db.TableSettings.Where(r => r.ID == 14).First().Value = checkDeleteLetters.ToString();
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception ex)
            {
                setLog("Settings SetSettingApp", ex, LogTypes.ERROR);
                return 0;
            }
        }

        public static int getMaxLetterWeightsNameID()
        {
            using (sqliteDBModel db = new sqliteDBModel("DataDirectoryUser"))
            {
                return db.LetterWeights_NamesSet.Select(r => r.ID).DefaultIfEmpty(0).Max();
            }
        }

        /// <summary>
        /// Saves a letter-weight set: a new ID adds it, an existing ID replaces its name row and
        /// all its values. Returns 1 on success.
        /// </summary>
        public static int SetLetterWeights(LetterWeights_Names names, List<LetterWeights_Values> values)
        {
            try
            {
                using (sqliteDBModel db = new sqliteDBModel("DataDirectoryUser"))
                {
                    LetterWeights_Names row = db.LetterWeights_NamesSet.Where(r => r.ID == names.ID).FirstOrDefault();
                    if (row != null)
                        db.LetterWeights_NamesSet.Remove(row);
                    db.LetterWeights_ValuesSet.RemoveRange(db.LetterWeights_ValuesSet.Where(r => r.Name_ID == names.ID));
                    db.SaveChanges();
                    db.LetterWeights_NamesSet.Add(names);
                    db.LetterWeights_ValuesSet.AddRange(values);
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception ex)
            {
                setLog("Settings SetLetterWeights", ex, LogTypes.ERROR);
                return 0;
            }
        }

        /// <summary>
        /// Deletes a letter-weight set with its values. When it was the chosen set (setting 12),
        /// the first built-in set is chosen instead. Returns 1 on success.
        /// </summary>
        public static int DeleteLetterWeights(int nameId)
        {
            try
            {
                using (sqliteDBModel db = new sqliteDBModel("DataDirectoryUser"))
                {
                    db.LetterWeights_ValuesSet.RemoveRange(db.LetterWeights_ValuesSet.Where(r => r.Name_ID == nameId));
                    db.LetterWeights_NamesSet.RemoveRange(db.LetterWeights_NamesSet.Where(r => r.ID == nameId));
                    TableSettings chosen = db.TableSettings.Where(r => r.ID == 12).FirstOrDefault();
                    if (chosen != null && chosen.Value == nameId.ToString())
                        chosen.Value = "1";
                    db.SaveChanges();
                }
                return 1;
            }
            catch (Exception ex)
            {
                setLog("Settings DeleteLetterWeights", ex, LogTypes.ERROR);
                return 0;
            }
        }

        public static void setLog(string message, Exception ex, LogTypes type)
        {
            if (type == LogTypes.ERROR)
                log.Error(message, ex);
            else
                log.Info(message, ex);
        }
    }
}
