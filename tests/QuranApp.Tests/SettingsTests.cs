/*
 * Checks that Settings reads and writes each setting in the right SQLite database, and that
 * letter-weight sets are saved, replaced and removed together with their values. Each constructor
 * calls TestDatabase.Use, which copies the DB folder to a temporary folder once per process, so
 * rows written by one test are still there for the next. The shared "UserData" collection keeps
 * these xUnit classes from running at the same time over that copy.
 */
using System.Linq;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using Xunit;

namespace QuranApp.Tests
{
    [Collection("UserData")]
    public class SettingsTests
    {
        /// <summary>
        /// Runs before every test, but only the first call in the process copies the databases.
        /// </summary>
        public SettingsTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void SettingWrittenIsReadBackFromTheUserDatabase()
        {
            Settings.SetSetting(new TableSettings { ID = 11, Value = "01/02/2026 10:00:00" });

            Assert.Equal("01/02/2026 10:00:00", Settings.getSettingByID(11).Value);
            // Opening the user database directly shows the value reached that file, not only the
            // copy Settings returns.
            using (var user = new sqliteDBModel("DataDirectoryUser"))
                Assert.Equal("01/02/2026 10:00:00", user.TableSettings.Single(r => r.ID == 11).Value);
        }

        [Fact]
        public void FontSettingsLiveInTheDataDatabase()
        {
            // Setting 1 is kept in the "DataDirectory" database instead, and SystemFontSize parses
            // it to the int 31; the user database has its own row with ID 1, which must not pick
            // up the new value.
            Settings.SetSetting(new TableSettings { ID = 1, Value = "31" });

            Assert.Equal("31", Settings.getSettingByID(1).Value);
            Assert.Equal(31, new Settings().SystemFontSize);
            using (var data = new sqliteDBModel("DataDirectory"))
                Assert.Equal("31", data.TableSettings.Single(r => r.ID == 1).Value);
            using (var user = new sqliteDBModel("DataDirectoryUser"))
                Assert.NotEqual("31", user.TableSettings.Single(r => r.ID == 1).Value);
        }

        [Fact]
        public void UnknownSettingGivesNull()
        {
            // An ID with no row yields null rather than an exception.
            Assert.Null(Settings.getSettingByID(999));
        }
    }

    /// <summary>WeightsLettersPage saves and deletes letter-weight sets through Settings.</summary>
    [Collection("UserData")]
    public class LetterWeightsTests
    {
        public LetterWeightsTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void NewSetIsSavedUnderTheNextIdAndDeletedWithItsValues()
        {
            // The user database template ships letter-weight sets 1 and 2; the check on set 1's 28
            // values below relies on that.
            using (var user = new sqliteDBModel("DataDirectoryUser"))
                Assert.Equal(new[] { 1, 2 }, user.LetterWeights_NamesSet.Where(r => r.ID <= 2).Select(r => r.ID).OrderBy(i => i).ToArray());

            // The new set takes the next free ID: if the highest is 2, id is 3.
            int id = Settings.getMaxLetterWeightsNameID() + 1;
            // Values are numbered 1 and 2 inside the set, with weights (i+1)*7, that is 7 and 14.
            var values = new[] { "ا", "ب" }.Select((letter, i) => new LetterWeights_Values { Name_ID = id, ID = i + 1, Letter = letter, Weight = (i + 1) * 7 }).ToList();
            Assert.Equal(1, Settings.SetLetterWeights(new LetterWeights_Names { ID = id, Name = "تجربة", Division_Way_Type = 2, Division_Way_Value = 7, Calc_Weights_Type = 1 }, values));
            Assert.Equal(id, Settings.getMaxLetterWeightsNameID());
            // Selects the new set, after which setting 12 holds its ID and setting 14 holds the 0
            // passed in.
            Assert.Equal(1, Settings.SetSettingApp(id, 0));

            using (var user = new sqliteDBModel("DataDirectoryUser"))
            {
                Assert.Equal(7, user.LetterWeights_NamesSet.Single(r => r.ID == id).Division_Way_Value);
                Assert.Equal(new[] { 7, 14 }, user.LetterWeights_ValuesSet.Where(r => r.Name_ID == id).OrderBy(r => r.ID).Select(r => r.Weight).ToArray());
                // Saving the new set leaves the 28 values of set 1 untouched.
                Assert.Equal(28, user.LetterWeights_ValuesSet.Count(r => r.Name_ID == 1));
            }
            Assert.Equal(id.ToString(), Settings.getSettingByID(12).Value);
            Assert.Equal("0", Settings.getSettingByID(14).Value);

            // Deleting removes the name row and every value with that Name_ID, and setting 12,
            // which pointed at the deleted set, then reads "1".
            Assert.Equal(1, Settings.DeleteLetterWeights(id));

            using (var user = new sqliteDBModel("DataDirectoryUser"))
            {
                Assert.False(user.LetterWeights_NamesSet.Any(r => r.ID == id));
                Assert.False(user.LetterWeights_ValuesSet.Any(r => r.Name_ID == id));
            }
            Assert.Equal("1", Settings.getSettingByID(12).Value);
        }

        [Fact]
        public void SavingAnExistingSetReplacesItsValues()
        {
            int id = Settings.getMaxLetterWeightsNameID() + 1;
            var names = new LetterWeights_Names { ID = id, Name = "أ", Division_Way_Type = 1, Calc_Weights_Type = 1 };
            Settings.SetLetterWeights(names, new[] { new LetterWeights_Values { Name_ID = id, ID = 1, Letter = "ا", Weight = 1 }, new LetterWeights_Values { Name_ID = id, ID = 2, Letter = "ب", Weight = 2 } }.ToList());

            // Saving again under the same ID renames the set from "أ" to "ب" and replaces its two
            // values with one of weight 9 instead of adding to them.
            Assert.Equal(1, Settings.SetLetterWeights(new LetterWeights_Names { ID = id, Name = "ب", Division_Way_Type = 1, Calc_Weights_Type = 2 }, new[] { new LetterWeights_Values { Name_ID = id, ID = 1, Letter = "ا", Weight = 9 } }.ToList()));

            using (var user = new sqliteDBModel("DataDirectoryUser"))
            {
                Assert.Equal("ب", user.LetterWeights_NamesSet.Single(r => r.ID == id).Name);
                Assert.Equal(new[] { 9 }, user.LetterWeights_ValuesSet.Where(r => r.Name_ID == id).Select(r => r.Weight).ToArray());
            }
            // Removed because the database copy is shared with later tests, which would otherwise
            // see a higher maximum ID.
            Settings.DeleteLetterWeights(id);
        }
    }
}
