using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.SharpZipLib.Zip;

namespace QuranApp.Utilities
{
    /// <summary>
    /// General helpers: Arabic text rules, the visual-tree walks and small conversions. The tree
    /// walks constrain T to a class, not to DependencyObject, so this class also loads where WPF
    /// does not run (the tests on .NET).
    /// </summary>
    public static class GeneralFunctions
    {
        /// <summary>
        /// The codes the reading page keeps in _searchedType; SurahAyahTemp colours the found
        /// words by the same codes.
        /// </summary>
        public enum PageSearchType
        {
            Simple = 1,
            Roots = 2,
            SearchTextbox = 5,
            SearchRootTextbox = 6,
            WordExactly = 7,
            WordNonMshkl = 8,
            WordNonMshklAlif = 9,
            Advance = 10,
            RasmSearch = 11
        }

        /// <summary>Set while the program closes, so the closing handlers do not ask again.</summary>
        public static bool isClosing = false;

        /// <summary>Every start index of value in text.</summary>
        public static List<int> AllIndexesOf(string text, string value)
        {
            List<int> indexes = new List<int>();
            if (string.IsNullOrEmpty(value))
                return indexes;
            for (int index = text.IndexOf(value, StringComparison.Ordinal); index != -1; index = text.IndexOf(value, index + value.Length, StringComparison.Ordinal))
                indexes.Add(index);
            return indexes;
        }

        /// <summary>Every start index of a match of the regular expression pattern in text.</summary>
        public static List<int> AllIndexesOfRegex(string text, string pattern)
        {
            return Regex.Matches(text, pattern).Cast<Match>().Select(m => m.Index).ToList();
        }

        /// <summary>
        /// Keeps the Arabic letters and the space. Inside the negated class the commas and the
        /// later carets are literal characters, so ',' and '^' are kept too.
        /// </summary>
        public static string getArabicCharsOnly(this string str)
        {
            var rgx = new Regex("[^\u0621-\u063A,^\u0641-\u064A,^\u0020,^\u0671-\u0673,^\u0676]");
            return rgx.Replace(str, string.Empty);
        }

        /// <summary>
        /// True when any character of str is an Arabic letter or a space (or a comma). Callers
        /// pass single characters, so diacritics and signs give false.
        /// </summary>
        public static bool isArabicCharsOnly(this string str)
        {
            var rgx = new Regex("[\u0621-\u063A,\u0641-\u064A,\u0020,\u0671-\u0673,\u0676]");
            return rgx.IsMatch(str);
        }

        /// <summary>Writes the digits 0-9 as Arabic-Indic digits.</summary>
        public static string getArabicNumber(string digits)
        {
            StringBuilder arabic = new StringBuilder(digits.Length);
            foreach (char c in digits)
                arabic.Append(c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
            return arabic.ToString();
        }

        /// <summary>The first maxLength characters of s, with "..." when it was longer.</summary>
        public static string Truncate(this string s, int maxLength)
        {
            if (string.IsNullOrEmpty(s) || s.Length <= maxLength)
                return s;
            return s.Substring(0, maxLength) + "...";
        }

        /// <summary>Keeps the first element of each key, in the order of the source.</summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                    yield return element;
            }
        }

        /// <summary>
        /// The context menu of a tab: close it, close all, close the others. The menu must be set
        /// on the tab item itself, because the window's handlers take the tab from PlacementTarget.
        /// </summary>
        public static ContextMenu getCloseTabMenu(this MainWindow window)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem close = new MenuItem { Header = "إغلاق" };
            close.Click += window.CloseTabMenu_Click;
            MenuItem closeAll = new MenuItem { Header = "إغلاق الكل" };
            closeAll.Click += window.CloseTabMenuAll_Click;
            MenuItem closeOthers = new MenuItem { Header = "إغلاق الأخرى" };
            closeOthers.Click += window.CloseTabMenuOthers_Click;
            menu.Items.Add(close);
            menu.Items.Add(closeAll);
            menu.Items.Add(closeOthers);
            return menu;
        }

        public static bool CheckConnection()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>Extracts every entry of the zip file into outFolder; an empty password means none.</summary>
        public static void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
        {
            FastZip fastZip = new FastZip();
            if (!string.IsNullOrEmpty(password))
                fastZip.Password = password;
            fastZip.ExtractZip(archiveFilenameIn, outFolder, null);
        }

        /// <summary>The nearest ancestor of type T in the visual tree (the logical tree where there is no visual parent), or null.</summary>
        public static T FindParent<T>(this DependencyObject child) where T : class
        {
            DependencyObject parent = child;
            do
            {
                parent = (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(parent) ?? LogicalTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent);
            }
            while (parent != null && !(parent is T));
            return parent as T;
        }

        /// <summary>The first descendant of type T in the visual tree, or null.</summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : class
        {
            return FindVisualChildren<T>(parent).FirstOrDefault();
        }

        /// <summary>Every descendant of type T in the visual tree, depth first.</summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : class
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    yield return child as T;
                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>Redraws the element now: waits on the dispatcher until the render work is done.</summary>
        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(delegate { }));
        }
    }
}
