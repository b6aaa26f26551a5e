/*
 * Menu handlers on the main page open analysis views and copy text for the ayahs selected in
 * txtQuranPage. Each click handler reads the Run at the start of the selection to get the sura and
 * ayah ids. It passes them, with the menu item's Header (and its Tag as an item id), to one of the
 * OpenPageSearh methods. Each Open method builds a TranslationPage and awaits fillIrab or
 * fillMajaz; when the result is 0 or less it shows openNoFoundDataMsg and stops. Otherwise it
 * hosts the page in a Frame, either in one shared metroWindow popup or in a new tab of the
 * window's mainTabs. The copy handler turns the selection into a sura/ayah range, queries db and
 * puts a text block, grouped by sura, on the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using QuranApp.Utilities;
using MahApps.Metro.Controls;
using System.Linq;
using Newtonsoft.Json.Linq;
using static QuranApp.Utilities.GeneralFunctions;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Microsoft.Win32;
using MenuItem = System.Windows.Controls.MenuItem;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Documents;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Data.Entity;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using System.Windows.Controls.Primitives;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {

        /// <summary>
        /// Shows one item, chosen by IrabID, for one ayah in a floating popup rather than a tab.
        /// The metroWindow field holds at most one popup at a time: an open one is closed before
        /// the new one is built.
        /// </summary>
        private async void OpenPageSearhIrabItem(int IrabID, int Sura_ID, int Ayah_ID, string IrabName)
        {
            try
            {
                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)((MainWindow)GeneralFunctions.FindParent<MetroWindow>(this)).FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();


                Frame f = new Frame
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch,
                };

                TranslationPage objSearchPage = new TranslationPage();
                objSearchPage.ID = IrabID;
                objSearchPage.Sura_ID = Sura_ID;
                objSearchPage.Ayah_ID = Ayah_ID;
                // The page loads its data before anything is shown. A result of 0 or less means
                // nothing was found, so no window is closed or created and the current popup stays
                // open.
                int result = await objSearchPage.fillIrab(0);
                if (result <= 0)
                {
                    openNoFoundDataMsg(result);
                    return;
                }


                // Navigation happens only after the result check, so a page without data is never
                // placed in a Frame.
                f.Navigate(objSearchPage);
                // Closing the old popup raises its Closed handler, which clears the field; the
                // field is then set again to the new window.
                if (metroWindow != null)
                {
                    metroWindow.Close();
                }
                // Owner ties the popup to the main window so CenterOwner can center it there.
                // RightToLeft flows the hosted page from right to left, and the title is the menu
                // item's Header text.
                metroWindow = new MetroWindow()
                {
                    Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    FlowDirection = System.Windows.FlowDirection.RightToLeft,
                    Title = IrabName,
                    Width = 800,
                    Height = 700
                };

                // Clears the shared field when the user closes the popup, so the next call finds
                // null and skips Close.
                metroWindow.Closed += delegate { metroWindow = null; };

                metroWindow.Content = f;
                // SetResourceReference, unlike a plain assignment, keeps the glow following the
                // AccentColorBrush resource if the theme changes it later.
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                metroWindow.Show();
            }
            catch (Exception ex)
            {
                // The method is async void, so no caller could observe an exception thrown from
                // it. Every failure is logged under this method's name and shown to the user as a
                // fixed message box.
                Settings.setLog("MainPage OpenPageSearhIrabItem", ex, Settings.LogTypes.ERROR);
                System.Windows.MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية", System.Windows.MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Opens the results for a whole ayah in a new closable tab, appended to mainTabs and
        /// selected, instead of in the popup.
        /// </summary>
        private async void OpenPageSearhIrabNewTab(int Sura_ID, int Ayah_ID, string IrabName)
        {
            try
            {
                // The loader covers the awaited fill. The finally block hides it again on the
                // early return and on the exception path.
                showLoader();
                MainWindow parent = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)parent.FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();
                // The tab's right-click menu comes from GeneralFunctions.getCloseTabMenu, built
                // for the parent window.
                objTab.ContextMenu = GeneralFunctions.getCloseTabMenu(parent);

                Frame f = new Frame
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch,
                };

                TranslationPage objSearchPage = new TranslationPage();
                // No item id is passed here; the page gets -1, and only Sura_ID and Ayah_ID pick
                // what is loaded.
                objSearchPage.ID = -1;
                objSearchPage.Sura_ID = Sura_ID;
                objSearchPage.Ayah_ID = Ayah_ID;

                int result = await objSearchPage.fillIrab(0);
                if (result <= 0)
                {
                    openNoFoundDataMsg(result);
                    return;
                }


                f.Navigate(objSearchPage);
                objTab.Content = f;
                objTab.CloseButtonEnabled = true;

                // The binding uses RelativeSource Self, so CloseTabCommandParameter always carries
                // this tab's own current Header.
                System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Header");
                binding.RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self);

                objTab.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);
                // The loader is hidden before the tab is shown, so it does not stay over the new
                // tab.
                hideLoader();

                string strName = IrabName;
                // GeneralFunctions.Truncate with 30 limits the header built from the menu item's
                // text.
                objTab.Header = GeneralFunctions.Truncate(strName, 30);

                objTab.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                // Inserting at Items.Count appends the tab after all existing tabs; selecting it
                // makes it the visible one.
                objMainTabs.Items.Insert(objMainTabs.Items.Count, objTab);
                objMainTabs.SelectedItem = objTab;
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage OpenPageSearhIrabNewTab", ex, Settings.LogTypes.ERROR);
                System.Windows.MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية", System.Windows.MessageBoxButton.OK);
            }
            finally
            {
                hideLoader();
            }
        }

        /// <summary>
        /// Menu handler for whole-ayah results: it finds the ayah containing the selection start
        /// and opens its results in a new tab named after the clicked menu item.
        /// </summary>
        private void mnuePageSearhMajaz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem button_sender = (MenuItem)sender;

                string strSeleted = txtQuranPage.Selection.Text.Trim();


                TextPointer tpStart = txtQuranPage.Selection.Start;
                TextPointer tpEnd = txtQuranPage.Selection.End;

                // The text of the current Run on each side of the selection start is joined into
                // the word under the caret. Example: before "ab cd" and after "ef gh" give "cd" +
                // "ef" = "cdef".
                string before = tpStart.GetTextInRun(LogicalDirection.Backward);
                string after = tpStart.GetTextInRun(LogicalDirection.Forward);

                string selectedWord = before.Split(' ')[before.Split(' ').Length - 1] + after.Split(' ')[0];

                // The start pointer's Parent must be a Run whose Tag text is sura and ayah joined
                // by "##". Example: "2##255" gives sura 2 and ayah 255. Any other parent or Tag
                // form throws, and the catch turns the click into a no-op.
                Run run = (Run)tpStart.Parent;
                int int_Sura_ID = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int int_Ayah_ID = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);

                // The call is not awaited. Loading, the no-data message and errors are all handled
                // inside OpenPageSearhMajazNewTab.
                OpenPageSearhMajazNewTab(int_Sura_ID, int_Ayah_ID, button_sender.Header.ToString());

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same ayah lookup as the handler above, but it opens one item in the popup. The item id
        /// is read from the clicked menu item's Tag.
        /// </summary>
        private void mnuePageSearhMajazItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem button_sender = (MenuItem)sender;

                string strSeleted = txtQuranPage.Selection.Text.Trim();


                TextPointer tpStart = txtQuranPage.Selection.Start;
                TextPointer tpEnd = txtQuranPage.Selection.End;

                string before = tpStart.GetTextInRun(LogicalDirection.Backward);
                string after = tpStart.GetTextInRun(LogicalDirection.Forward);

                string selectedWord = before.Split(' ')[before.Split(' ').Length - 1] + after.Split(' ')[0];

                Run run = (Run)tpStart.Parent;
                int int_Sura_ID = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int int_Ayah_ID = int.Parse(run.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);

                // The menu item's Tag must be integer text, or int.Parse throws and the click is
                // ignored.
                OpenPageSearhMajazItem(int.Parse(button_sender.Tag.ToString()), int_Sura_ID, int_Ayah_ID, button_sender.Header.ToString());

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Works like OpenPageSearhIrabItem but loads through fillMajaz. It also shows the loader
        /// while waiting, and finally hides it on every path.
        /// </summary>
        private async void OpenPageSearhMajazItem(int MajazID, int Sura_ID, int Ayah_ID, string MajazName)
        {
            try
            {
                showLoader();
                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)((MainWindow)GeneralFunctions.FindParent<MetroWindow>(this)).FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();


                Frame f = new Frame
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch,
                };

                TranslationPage objSearchPage = new TranslationPage();
                objSearchPage.ID = MajazID;
                objSearchPage.Sura_ID = Sura_ID;
                objSearchPage.Ayah_ID = Ayah_ID;
                int result = await objSearchPage.fillMajaz(0);
                // A result of 0 or less counts as no data, and the result is passed on so that -1
                // gets the connection message.
                if (result <= 0)
                {
                    openNoFoundDataMsg(result);
                    return;
                }


                f.Navigate(objSearchPage);
                // Replaces any popup already open from this page, whichever kind it was, since
                // both popup methods share metroWindow.
                if (metroWindow != null)
                {
                    metroWindow.Close();
                }
                metroWindow = new MetroWindow()
                {
                    Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    FlowDirection = System.Windows.FlowDirection.RightToLeft,
                    Title = MajazName,
                    Width = 800,
                    Height = 700
                };

                // Resets the shared field once the user closes the popup, so the next open does
                // not call Close on a closed window.
                metroWindow.Closed += delegate { metroWindow = null; };

                metroWindow.Content = f;

                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");

                metroWindow.Show();
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage OpenPageSearhMajazItem", ex, Settings.LogTypes.ERROR);
                System.Windows.MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية", System.Windows.MessageBoxButton.OK);
            }
            finally
            {
                hideLoader();
            }
        }

        /// <summary>
        /// Works like OpenPageSearhIrabNewTab but loads through fillMajaz. No ContextMenu is
        /// assigned to this tab.
        /// </summary>
        private async void OpenPageSearhMajazNewTab(int Sura_ID, int Ayah_ID, string MajazName)
        {
            try
            {
                showLoader();
                MainWindow parent = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                MetroAnimatedTabControl objMainTabs = (MetroAnimatedTabControl)parent.FindName("mainTabs");
                MetroTabItem objTab = new MetroTabItem();


                Frame f = new Frame
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch,
                };

                TranslationPage objSearchPage = new TranslationPage();
                // -1 stands in place of an item id, so the page is driven only by Sura_ID and
                // Ayah_ID.
                objSearchPage.ID = -1;
                objSearchPage.Sura_ID = Sura_ID;
                objSearchPage.Ayah_ID = Ayah_ID;

                int result = await objSearchPage.fillMajaz(0);
                if (result <= 0)
                {
                    openNoFoundDataMsg(result);
                    return;
                }


                f.Navigate(objSearchPage);
                objTab.Content = f;
                objTab.CloseButtonEnabled = true;

                System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Header");
                binding.RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self);

                // The close command parameter follows the tab's Header through a self binding, as
                // in the other tab method.
                objTab.SetBinding(MetroTabItem.CloseTabCommandParameterProperty, binding);

                hideLoader();

                string strName = MajazName;
                objTab.Header = GeneralFunctions.Truncate(strName, 30);

                objTab.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                // The tab goes at the end of the strip and becomes the selected tab.
                objMainTabs.Items.Insert(objMainTabs.Items.Count, objTab);
                objMainTabs.SelectedItem = objTab;
            }
            catch (Exception ex)
            {
                Settings.setLog("MainPage OpenPageSearhMajazNewTab", ex, Settings.LogTypes.ERROR);
                System.Windows.MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية", System.Windows.MessageBoxButton.OK);
            }
            finally
            {
                hideLoader();
            }
        }

        /// <summary>
        /// Copies every ayah in the current selection to the clipboard as plain text, grouped under
        /// sura headings.
        /// </summary>
        private void mnuePageCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Sura_ID_From = 0;
                int Ayah_ID_From = 0;
                int Word_ID_From = 0;
                int Sura_ID_To = 0;
                int Ayah_ID_To = 0;
                int Word_ID_To = 0;

                // Fills the start and end sura, ayah and word of the selection; the six zeros
                // above are only initial values for the out parameters.
                getSelectPageAyahWordFromTo(out Sura_ID_From, out Ayah_ID_From, out Word_ID_From, out Sura_ID_To, out Ayah_ID_To, out Word_ID_To);
                // A word id of -1 at the end moves the upper bound back one ayah. Example: an end
                // of ayah 5 with word -1 makes the range stop at ayah 4.
                if (Word_ID_To == -1)
                {
                    Ayah_ID_To -= 1;
                }

                // The where clause compares (sura, ayah) pairs in order, so both ends are
                // inclusive. Example: from 2:250 to 3:5 keeps sura 2 from ayah 250 on, every whole
                // sura in between, and sura 3 up to ayah 5.
                List<SurahAyahTemp> lstSurahsAyahs = (from su in db.Suras
                                                      join ay in db.Ayahs on su.Sura_ID equals ay.Sura_ID
                                                      where (su.Sura_ID > Sura_ID_From || (su.Sura_ID == Sura_ID_From && ay.Ayah_ID >= Ayah_ID_From)) &&
                                                                    (su.Sura_ID < Sura_ID_To || (su.Sura_ID == Sura_ID_To && ay.Ayah_ID <= Ayah_ID_To))
                                                      select new
                                                      {
                                                          // Each joined sura and ayah pair becomes a
                                                          // SurahAyahTemp that also carries the page's
                                                          // searchedStr and searchedType. Rows are sorted by
                                                          // Sura_Order_Download when cmbSortSearch index is 1
                                                          // and by Sura_ID otherwise, then by Ayah_ID.
                                                          sura = su,
                                                          ayah = ay
                                                      }).Select(ssa => new SurahAyahTemp
                                                      {
                                                          Sura_ID = (ssa.sura.Sura_ID),
                                                          Sura_Name_Ar = ssa.sura.Sura_Name_Ar,
                                                          Sura_Name_En = ssa.sura.Sura_Name_En,
                                                          Ayah_ID = (ssa.ayah.Ayah_ID),
                                                          Ayah_Text = ssa.ayah.Ayah_Text,
                                                          Ayah_Text_2 = ssa.ayah.Ayah_Text_2,
                                                          Ayah_Words_Count = (ssa.ayah.Ayah_Words_Count),
                                                          Ayah_Letter_Count = (ssa.ayah.Ayah_Letter_Count),
                                                          Sura_Order_Download = (ssa.sura.Sura_Order_Download),
                                                          Sura_Place_Download = ssa.sura.Sura_Place_Download,
                                                          PageNO = ssa.ayah.PageNO,
                                                          PageNoDownload = ssa.ayah.PageNoDownload,
                                                          JuzuNo = ssa.ayah.JuzuNo,
                                                          _searchedStr = this.searchedStr,
                                                          _searchedType = this.searchedType,
                                                          Ayah_Words_Values = ssa.ayah.Ayah_Words_Values,
                                                      }).OrderBy(r => (cmbSortSearch.SelectedIndex == 1) ? r.Sura_Order_Download : r.Sura_ID).ThenBy(r => r.Ayah_ID).ToList();

                // Records the sort mode as "1" or "0"; the loop reads it back to choose which
                // number each sura heading shows.
                CurrenSortSearch.Text = (cmbSortSearch.SelectedIndex == 1) ? "1" : "0";

                string strsurahText = "";
                // 0 means no sura has been written yet, so the first heading gets no blank lines
                // before it.
                long Sura_ID = 0;
                for (int tmpCount = 0; tmpCount < lstSurahsAyahs.Count; tmpCount++)
                {
                    SurahAyahTemp objSurahAyah = lstSurahsAyahs[tmpCount];

                    // A heading is written whenever the row's sura differs from the previous
                    // row's. Every heading after the first is preceded by two line breaks.
                    if (Sura_ID != objSurahAyah.Sura_ID)
                    {

                        string StrBetweenSurah = Environment.NewLine + Environment.NewLine;
                        if (Sura_ID == 0)
                        {
                            StrBetweenSurah = "";
                        }

                        // The heading is a fixed Arabic label, the sura number in parentheses, two
                        // spaces, the Arabic sura name and a line break. The number is the
                        // download order in mode "1" and Sura_ID otherwise.
                        strsurahText += StrBetweenSurah + "سورة رقم " + "(" + ((CurrenSortSearch.Text == "1") ? objSurahAyah.Sura_Order_Download : objSurahAyah.Sura_ID) + ")" + "  " + objSurahAyah.Sura_Name_Ar + Environment.NewLine;

                        Sura_ID = objSurahAyah.Sura_ID;

                    }

                    {
                        // Every row adds one line: a fixed label, the ayah id in parentheses, a
                        // colon and Ayah_Text.
                        strsurahText += " اية رقم " + "(" + objSurahAyah.Ayah_ID + ")" + ": " + objSurahAyah.Ayah_Text + Environment.NewLine;
                    }
                }

                // Replaces the clipboard text with the whole block. Any exception in the handler,
                // including from the query or the clipboard, is caught and the click has no
                // effect.
                Clipboard.SetText(strsurahText);
            }
            catch (Exception ex)
            {
            }
        }

    }
}
