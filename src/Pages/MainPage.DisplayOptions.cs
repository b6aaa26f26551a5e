/*
 * Handles display events of the main page. It applies the chosen font to the search results grid
 * and scrolls the grid to a group when its expander opens. It also switches the touch keyboard to
 * Arabic on focus, maps Ctrl+C to the page copy handler, and saves the difference drawing switch
 * before reloading the page. Several handlers only re-run another handler with null arguments, so
 * one code path rebuilds the view. Many handlers swallow exceptions silently.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using QuranApp.Entities;
using QuranApp.Utilities;
using QuranApp.Utilities.SoundsControl;
using QuranApp.sqliteModal;

namespace QuranApp.Pages
{
    public partial class MainPage
    {
        #region [====== Commands ======]

        /// <summary>
        /// Static, so these commands are shared by every MainPage instance.
        /// </summary>
        public static RoutedCommand keyCmndNext = new RoutedCommand();

        public static RoutedCommand keyCmndPrev = new RoutedCommand();

        public static RoutedCommand keyCmndCopy = new RoutedCommand();

        #endregion

        #region [====== Home left menu and Bar setting ======]

        public void FillFontsSearch(string SystemFont = "", double SystemFontSize = 0)
        {
            try
            {
                if (SystemFont == "")
                    SystemFont = new Settings().SystemFont;
                if (SystemFontSize == 0)
                    SystemFontSize = new Settings().SystemFontSize;

                var font = new FontFamily(new Uri("pack://application:,,,/"), SystemFont);
                // SystemFont now holds the same font as a pack URI string, for the item properties
                // below, while the visible text blocks get the FontFamily built above.
                SystemFont = "pack://application:,,," + SystemFont;
                // ItemsSource is null before any results are loaded, and then nothing is changed.
                var source= dataGrid.ItemsSource;


                if (source != null)
                {
                    // The cast to SurahAyahTemp throws on any other item type. This catch ends the
                    // item loop but still lets the text block pass below run.
                    try
                    {
                        foreach (SurahAyahTemp Item in source)
                        {
                            Item.SystemFontStyle = SystemFont;
                            Item.SystemFontSizeStyle = SystemFontSize;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The visual tree holds only rows that have been generated, so this reaches
                    // only those text blocks. The item properties set above are the other route.
                    foreach (var tb in (from r in GeneralFunctions.FindVisualChildren<TextBlock>(dataGrid) where r.Name == "Grid_Ayah_Text" select r).ToList())
                    {
                        tb.FontFamily = font;
                        tb.FontSize = SystemFontSize;
                    }
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage FillFontsSearch", ex, Settings.LogTypes.ERROR);
            }
        }

        #endregion

        #region [====== Search ======]
        private void txtSearchSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Switching the keyboard language is best effort, and a provider error is ignored
                // so focus still proceeds.
                _touchKeyboardProvider.ChangeLanguageToArabic();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region [====== Quran Page ======]

        private void switchFullSura_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both checking and unchecking re-run the ayah selection handler with null event args,
            // so that handler must accept a null argument.
            cmbAyah_SelectionChanged(sender, null);
        }

        private void switchFullSura_Checked(object sender, RoutedEventArgs e)
        {
            cmbAyah_SelectionChanged(sender, null);
        }
        #endregion

        #region [====== Quran Page2 ======]

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // hideLoader sits after the try/catch, so the loader is hidden even when scrolling
                // fails.
                showLoader();
                var expander = (sender as Expander);

                var item = expander.DataContext as CollectionViewGroup;

                var gi = GeneralFunctions.FindParent<GroupItem>(expander);

                var es = GeneralFunctions.FindVisualChildren<GroupItem>(dataGrid);

                // The offset is the summed height of the group items before the expanded one. For
                // example, groups of 40 and 60 before it give an offset of 100. If the group is
                // not found, the offset is the height of all groups.
                double v = 0;
                foreach (var e1 in es)
                {
                    // DoEvents lets pending UI work run during the loop.
                    DoEvents();
                    if (e1 == gi)
                        break;
                    v += e1.ActualHeight;
                }

                var firstSurah = (SurahAyahTemp)item.Items.First();

                // The scroll only happens when the grid's first visual child is a Decorator. If
                // its child is not a ScrollViewer, the null dereference is swallowed by the catch.
                var decorator =
                    VisualTreeHelper.GetChild(dataGrid, 0) as Decorator;
                if (decorator != null)
                {
                    (decorator.Child as ScrollViewer).ScrollToVerticalOffset(v);
                }
            }
            catch (Exception)
            {
            }
            hideLoader();
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region [====== Quran Page ToolBar ======]

        private void cmSura_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                _touchKeyboardProvider.ChangeLanguageToArabic();
            }
            catch (Exception)
            {
            }
        }

        private void txtQuranPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The mask test passes whenever Ctrl is held, even with other modifiers. Marking the
            // event handled stops the text box's own copy.
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                mnuePageCopyOnly_Click(null, null);
                e.Handled = true;
            }
        }

        #endregion

        #region [====== Sound Controls ======]

        private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        #region [====== Sound Setting ======]

        private void soundSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }


        private void switchDifferenceQuranDrawing_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateRunDiffrentQuranDraw();
                // With sort index 1 the page is reloaded from the download page number, otherwise
                // from the current page number.
                if (cmbSort.SelectedIndex == 1)
                    fillPageData(_CurrentPageNoDownload, _CurrentSuraNo, -1L, true);
                else
                    fillPageData(_CurrentPageNo, _CurrentSuraNo, -1L, true);
            }
            catch (Exception)
            {
            }
        }

        private void switchDifferenceQuranDrawing_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateRunDiffrentQuranDraw();
                // Same reload as the Checked handler, since the saved setting already reflects the
                // new switch state.
                if (cmbSort.SelectedIndex == 1)
                    fillPageData(_CurrentPageNoDownload, _CurrentSuraNo, -1L, true);
                else
                    fillPageData(_CurrentPageNo, _CurrentSuraNo, -1L, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores setting 13 as "1" when checked and "0" otherwise. A null IsChecked makes Value
        /// throw, and the catch then skips saving.
        /// </summary>
        private void UpdateRunDiffrentQuranDraw()
        {
            try
            {
                int val = 0;
                if (switchDifferenceQuranDrawing.IsChecked.Value)
                    val = 1;

                Settings.SetSetting(new TableSettings() {ID = 13, Value = val.ToString()});
            }
            catch (Exception)
            {
            }
        }

        #endregion

        private void cmbSearchSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any change of the search option re-runs the search through the button handler with
            // null arguments.
            btnSearchSearch_Click(null, null);
        }
    }
}
