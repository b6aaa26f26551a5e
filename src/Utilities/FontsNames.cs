using System.Collections.Generic;
using System.Linq;

namespace QuranApp.Utilities
{
    /// <summary>
    /// The fonts the Quran text can be shown in. Value is what setting 2 stores; Font_Name is
    /// the family name looked up in /Resources/Fonts/ (the Amiri fonts, SIL OFL).
    /// </summary>
    public class FontsNames
    {
        public string Font_Name { get; set; }

        public string Value { get; set; }

        public static List<FontsNames> getFontsNames()
        {
            return new List<FontsNames>
            {
                new FontsNames { Value = "1", Font_Name = "Amiri Quran" },
                new FontsNames { Value = "2", Font_Name = "Amiri" }
            };
        }

        /// <summary>An unknown value gives the first font.</summary>
        public static FontsNames getFontNameByValue(int value)
        {
            List<FontsNames> fonts = getFontsNames();
            return fonts.Where(r => r.Value == value.ToString()).FirstOrDefault() ?? fonts[0];
        }
    }
}
