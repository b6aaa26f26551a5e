/*
 * Handles the page view's context menu: copying the selected text with verse numbers, sharing it,
 * opening a "save to memory" window for the selection, and playing audio for the selection, its
 * sura or the page. Selection bounds come either from getSelectPageAyahWordFromTo (sura, verse and
 * word at each end) or from the Tag of the Run or Paragraph at the selection edge, which holds
 * "sura##verse". Each audio handler first calls isDownloadedQuranReader, which returns false and
 * opens the readers window when no reader is configured. readAyah and readPage build a URL from an
 * App.config path and the configured reader ID, then drive the sound player's view model: stop,
 * set the input, play. The metroWindow field is shared by the memory and readers windows, and
 * nearly every handler swallows exceptions in an empty catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using MahApps.Metro.Controls;
using System.Windows.Media;
using NAudio.Wave;
using QuranApp.Utilities.SoundsControl;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Builds the selected text as plain text on the clipboard, with each verse followed by its
        /// number and a blank line between suras; the share handler reads its result back from the
        /// clipboard.
        /// </summary>
        private void mnuePageCopyOnly_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Sura_ID_From;
                int Ayah_ID_From;
                int M_ID_From;
                int Sura_ID_To;
                int Ayah_ID_To;
                int M_ID_To;
                getSelectPageAyahWordFromTo(out Sura_ID_From, out Ayah_ID_From, out M_ID_From, out Sura_ID_To, out Ayah_ID_To, out M_ID_To);

                // Joins suras to their verses and keeps the (sura, verse) pairs between both ends
                // inclusive, compared as pairs. Example: from 2:250 to 3:5 keeps 2:250 through the
                // end of sura 2 and then 3:1 through 3:5. Rows are ordered by Sura_Order_Download
                // when the sort combo's index is 1, else by Sura_ID, then by verse.
                var result = (from su in db.Suras
                              join ay in db.Ayahs on new
                              {
                                  Sura_ID = su.Sura_ID
                              } equals new
                              {
                                  Sura_ID = ay.Sura_ID
                              }
                              select new
                              {
                                  sura = su,
                                  ayah = ay
                              }).Where(r => (
                      r.sura.Sura_ID > Sura_ID_From || (r.sura.Sura_ID == Sura_ID_From && r.ayah.Ayah_ID >= Ayah_ID_From)
                  ) && (
                      r.sura.Sura_ID < Sura_ID_To || (r.sura.Sura_ID == Sura_ID_To && r.ayah.Ayah_ID <= Ayah_ID_To)
                  )).Select(ssa => new SurahAyahTemp
                  {
                      Sura_ID = ssa.sura.Sura_ID,
                      Sura_Name_Ar = ssa.sura.Sura_Name_Ar,
                      Sura_Name_En = ssa.sura.Sura_Name_En,
                      Ayah_ID = ssa.ayah.Ayah_ID,
                      Ayah_Text = ssa.ayah.Ayah_Text,
                      Ayah_Text_2 = ssa.ayah.Ayah_Text_2,
                      Ayah_Words_Count = ssa.ayah.Ayah_Words_Count,
                      Ayah_Letter_Count = ssa.ayah.Ayah_Letter_Count,
                      Sura_Order_Download = ssa.sura.Sura_Order_Download,
                      Sura_Place_Download = ssa.sura.Sura_Place_Download,
                      PageNO = ssa.ayah.PageNO,
                      PageNoDownload = ssa.ayah.PageNoDownload,
                      JuzuNo = ssa.ayah.JuzuNo,
                      _searchedStr = this.searchedStr,
                      _searchedType = this.searchedType,
                      Ayah_Words_Values = ssa.ayah.Ayah_Words_Values
                  }).OrderBy(r => cmbSortSearch.SelectedIndex == 1 ? (long)r.Sura_Order_Download : r.Sura_ID).ThenBy(r => r.Ayah_ID).ToList();

                // Records which sort order produced this list, as "1" or "0".
                CurrenSortSearch.Text = (cmbSortSearch.SelectedIndex == 1) ? "1" : "0";

                string contentCopy = "";

                // Holds the sura of the last written verse; 0 means nothing has been written yet,
                // so no blank line goes before the first sura.
                long firstSuraID = 0;
                for (int i = 0; i < result.Count; i++)
                {
                    SurahAyahTemp ssa = result[i];

                    if (firstSuraID != ssa.Sura_ID)
                    {
                        string NewLine_ = Environment.NewLine + Environment.NewLine;
                        if (firstSuraID == 0)
                        {
                            NewLine_ = "";
                        }
                        contentCopy += NewLine_;
                        firstSuraID = ssa.Sura_ID;
                    }

                    // The verse number in ornate brackets, with digits converted by
                    // getArabicNumber.
                    string txtAyahNo = " ﴿" + GeneralFunctions.getArabicNumber(ssa.Ayah_ID.ToString()) + "﴾ ";
                    // Words are split on single spaces after trimming; the 1-based word bounds
                    // index into this array.
                    string[] aya = ssa.Ayah_Text.Trim().Split(' ');
                    // One row means the range starts and ends in the same verse, so both word
                    // bounds apply to it.
                    if (result.Count == 1)
                    {
                        // When the selection lies inside one verse, this copies words M_ID_From
                        // through M_ID_To, which are 1-based and inclusive. Example: 2 and 4 take
                        // aya[1], aya[2] and aya[3]. An M_ID_To past the word count stops at the
                        // last word, and the number follows only when that word is copied.
                        for (int j = M_ID_From - 1; j < M_ID_To && j < aya.Length; j++)
                        {

                            contentCopy += aya[j] + " ";
                        }
                        if (M_ID_To < aya.Length)
                        {
                            txtAyahNo = "";
                        }
                        contentCopy += txtAyahNo;

                    }
                    else if (ssa.Sura_ID == Sura_ID_From && ssa.Ayah_ID == Ayah_ID_From)
                    {
                        for (int j = M_ID_From - 1; j < aya.Length; j++)
                        {
                            contentCopy += aya[j] + " ";
                        }
                        contentCopy += txtAyahNo;
                    }
                    else if (ssa.Sura_ID == Sura_ID_To && ssa.Ayah_ID == Ayah_ID_To)
                    {
                        // Runs j up to the smaller of M_ID_To and the word count. Example: with 10
                        // words, M_ID_To 4 copies aya[0] to aya[3], and M_ID_To 12 copies all 10.
                        for (int j = 0; (M_ID_To <= aya.Length || (M_ID_To > aya.Length && j < aya.Length)) && ((M_ID_To <= aya.Length && j < M_ID_To) || (M_ID_To > aya.Length)); j++)
                        {
                            contentCopy += aya[j] + " ";
                        }
                        // The number is kept only when the copy reaches the last word: with 10
                        // words it is dropped for M_ID_To 4 and kept for 10 or 12.
                        if (M_ID_To <= aya.Length)
                        {
                            if (M_ID_To != aya.Length)
                            {
                                txtAyahNo = "";
                            }
                        }
                        contentCopy += txtAyahNo;
                    }
                    else
                    {
                        // Verses strictly between the ends are copied whole, using the untrimmed
                        // text.
                        contentCopy += ssa.Ayah_Text + " " + txtAyahNo;
                    }
                }
                Clipboard.SetText(contentCopy);

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens a window hosting MemoryPage for the selected verse range of one sura.
        /// </summary>
        private void mnuePageSaveMemory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow pMainWindow = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                MetroAnimatedTabControl mainFormControl = (MetroAnimatedTabControl)(pMainWindow).FindName("mainTabs");
                Frame frame = new Frame() { HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch };

                TextPointer start = txtQuranPage.Selection.Start;
                TextPointer end = txtQuranPage.Selection.End;

                // The Run at the selection start carries "sura##verse" in its Tag; a start outside
                // a Run makes startRun null and the handler ends in the catch.
                Run startRun = start.Parent as Run;
                int Sura_ID_From = int.Parse(startRun.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int Ayah_ID_From = int.Parse(startRun.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);

                Run endRun = end.Parent as Run;
                int Sura_ID_To = Sura_ID_From;
                int Ayah_ID_To = Ayah_ID_From;
                // When the selection ends outside a Run, the end's parent is read as the Paragraph
                // and its Tag gives the end verse instead.
                if (endRun == null)
                {
                    Paragraph paragraph = (Paragraph)end.Parent;
                    Sura_ID_To = int.Parse(paragraph.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                    Ayah_ID_To = int.Parse(paragraph.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                }
                else
                {
                    Sura_ID_To = int.Parse(endRun.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                    Ayah_ID_To = int.Parse(endRun.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);
                }
                // A memory holds one sura, so a selection running into the next sura ends at the
                // last verse of the starting one.
                if (Sura_ID_To != Sura_ID_From)
                {
                    Ayah_ID_To = (int)db.Ayahs.Where(r => r.Sura_ID == Sura_ID_From).Max(r => r.Ayah_ID);
                }

                MemoryPage mp = new MemoryPage()
                {
                    Name = "SearchPageName",
                    Sura_ID = Sura_ID_From,
                    Ayah_ID = Ayah_ID_From,
                    Ayah_ID_TO = Ayah_ID_To
                };

                frame.Navigate(mp);

                // Only one window is kept in metroWindow, so an earlier one is closed before the
                // new one replaces it.
                if (metroWindow != null)
                {
                    metroWindow.Close();
                }
                metroWindow = new MetroWindow();

                // Centres the window on the enclosing MetroWindow and lays it out right to left.
                metroWindow.Owner = TreeHelper.TryFindParent<MetroWindow>(this);
                metroWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                metroWindow.FlowDirection = FlowDirection.RightToLeft;
                metroWindow.Title = "حفظ في الذاكرة";
                metroWindow.Width = 400D;
                metroWindow.Height = 350D;

                metroWindow.Closed += delegate (object o, EventArgs args)
                {
                  
                };

                metroWindow.Content = frame;
                // The glow follows the "AccentColorBrush" resource as a dynamic reference, so it
                // changes with the theme.
                metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                metroWindow.Show();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Returns true when the reader ID stored in the readerVoice setting matches a reader with
        /// a positive ID in ReadersPage's list; otherwise opens or restores the readers window and
        /// returns false.
        /// </summary>
        private bool isDownloadedQuranReader()
        {
            bool isDownloadedQuranReader = false;

            try
            {
                TableSettings readersSettingObj = Settings.getSettingByID((int)SettingsList.readerVoice);
                // No match yields null, so reading readerObj.ID throws and the catch leaves the
                // flag false; a setting value that is not a number fails the same way.
                readers readerObj = new ReadersPage().GetReadersList().Where(r => r.ID == int.Parse(readersSettingObj.Value)).DefaultIfEmpty().FirstOrDefault();

                {
                    if (readerObj.ID > 0)
                    {
                        isDownloadedQuranReader = true;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            if (!isDownloadedQuranReader)
            {
                try
                {
                    MainWindow MainWindowObj = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                    Frame frame = new Frame() { HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch };

                    // If a window titled as the readers window already exists, it is restored
                    // instead of opening a second one.
                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window.Title == "القراء")
                        {
                            window.WindowState = WindowState.Normal;
                            return false;
                        }
                    }

                    // The readers page is opened with ShowMsgReqDownload set, in a window stored
                    // in the shared metroWindow field.
                    ReadersPage readersPage = new ReadersPage() { ShowMsgReqDownload = true };
                    frame.Navigate(readersPage);
                    metroWindow = new MetroWindow();


                    metroWindow.Owner = TreeHelper.TryFindParent<MetroWindow>(this);
                    metroWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    metroWindow.FlowDirection = FlowDirection.RightToLeft;
                    metroWindow.Title = "القراء";
                    metroWindow.Width = 600D;
                    metroWindow.Height = 400D;

                    metroWindow.Closed += delegate (object o, EventArgs args)
                    {
                    };
                    metroWindow.Content = frame;
                    metroWindow.SetResourceReference(MetroWindow.GlowBrushProperty, "AccentColorBrush");
                    metroWindow.Show();
                }
                catch (Exception ex)
                {

                }
            }
            return isDownloadedQuranReader;
        }
        /// <summary>
        /// Plays the selected verse range; the word indexes at the ends are not passed on.
        /// </summary>
        private void mnuePageRead_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!isDownloadedQuranReader())
                {
                    return;
                }


                int Sura_ID_From;
                int Ayah_ID_From;
                int M_ID_From;
                int Sura_ID_To;
                int Ayah_ID_To;
                int M_ID_To;
                getSelectPageAyahWordFromTo(out Sura_ID_From, out Ayah_ID_From, out M_ID_From, out Sura_ID_To, out Ayah_ID_To, out M_ID_To);
                readAyahList(Sura_ID_From, Ayah_ID_From, Sura_ID_To, Ayah_ID_To);
            }
            catch (Exception ex)
            {

            }
        }
        private void mnuePageReadSura_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each audio handler stops here when no reader is set up, after
                // isDownloadedQuranReader has shown the readers window.
                if (!isDownloadedQuranReader())
                {
                    return;
                }

                TextPointer start = txtQuranPage.Selection.Start;

                Run startRun = start.Parent as Run;
                // The verse part of the Tag is parsed but its value is discarded.
                int Sura_ID_From = int.Parse(startRun.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[0]);
                int.Parse(startRun.Tag.ToString().Split(new string[] { "##" }, StringSplitOptions.None)[1]);

                int Ayah_ID_To = 999;

                // Passes verse 1 to 999 of the sura at the selection start, with the same sura at
                // both ends.
                readAyahList(Sura_ID_From, 1, Sura_ID_From, Ayah_ID_To);
            }
            catch (Exception ex)
            {

            }
        }
        private void mnuePageReadPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isDownloadedQuranReader())
                {
                    return;
                }

                // Plays the page from its first sura and verse held in firstSuraPage and
                // firstAyahPage.
                readPage(firstSuraPage, firstAyahPage);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Copies the selection through the copy handler, hands the clipboard text to the share
        /// page, then sets the clipboard to an empty string; the copy has to run first because the
        /// text travels through the clipboard.
        /// </summary>
        private void mnuePageSearhSahre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow pMainWindow = (MainWindow)GeneralFunctions.FindParent<MetroWindow>(this);

                mnuePageCopyOnly_Click(sender, e);
                pMainWindow.openSharePage("", System.Windows.Clipboard.GetText());
                System.Windows.Clipboard.SetText("");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Plays a single verse's audio and records the verse in ayahIdReaded and SuraIdReaded
        /// before any playback call.
        /// </summary>
        private void readAyah(int sura_Id, int ayah_Id)
        {
            try
            {
                ayahIdReaded = ayah_Id;
                SuraIdReaded = sura_Id;
                CloseWaveOut();
                TableSettings readersSettingObj = Settings.getSettingByID((int)SettingsList.readerVoice);
                readers readerObj = new ReadersPage().GetReadersList().Where(r => r.ID == int.Parse(readersSettingObj.Value)).DefaultIfEmpty().FirstOrDefault();
                // The file name is the sura and verse, each padded to three digits. Example: sura
                // 2, verse 255 gives "002255.mp3" under the reader's "VoicesAyatPath" folder.
                string newVoiceFile = ApiService.getUri(string.Format(System.Configuration.ConfigurationManager.AppSettings["VoicesAyatPath"], readerObj.ID)) + sura_Id.ToString("000") + ayah_Id.ToString("000") + ".mp3";
                List<string> urlList = new List<string>();
                urlList.Add(newVoiceFile);


                // Playback is stopped before the inputs change, then started on a list holding
                // just this one file.
                MediaFoundationPlaybackViewModel ucSoundPlayerVM = ucSoundPlayer.DataContext as MediaFoundationPlaybackViewModel;
                ucSoundPlayerVM.StopCommand.Execute(null);
                ucSoundPlayerVM.InputPath = newVoiceFile;
                ucSoundPlayerVM.InputPaths = urlList;
                ucSoundPlayerVM.PlayCommand.Execute(null);
                ucSoundPlayer.Visibility = Visibility.Visible;

            }
            catch (Exception ex)
            {

            }
        }
        private void readPage(int sura_Id, int ayah_Id)
        {
            try
            {

                // Page audio is picked by the page of the given verse. The file name is the page
                // number without padding, so page 5 gives "5.wma", in the reader's folder on the
                // content server (App.config's "VoicesPagesPath").
                int PageNO = db.Ayahs.Where(r => r.Sura_ID == sura_Id && r.Ayah_ID == ayah_Id).DefaultIfEmpty().FirstOrDefault().PageNO;
                // Same player sequence as readAyah, but the input list is left empty and only
                // InputPath names the page file.
                CloseWaveOut();
                TableSettings readersSettingObj = Settings.getSettingByID((int)SettingsList.readerVoice);
                readers readerObj = new ReadersPage().GetReadersList().Where(r => r.ID == int.Parse(readersSettingObj.Value)).DefaultIfEmpty().FirstOrDefault();
                string pageFilePath = ApiService.getUri(string.Format(System.Configuration.ConfigurationManager.AppSettings["VoicesPagesPath"], readerObj.ID)) + PageNO.ToString() + ".wma";



                MediaFoundationPlaybackViewModel ucSoundPlayerVM = ucSoundPlayer.DataContext as MediaFoundationPlaybackViewModel;
                ucSoundPlayerVM.StopCommand.Execute(null);
                ucSoundPlayerVM.InputPath = pageFilePath;
                ucSoundPlayerVM.InputPaths = new List<string>();
                ucSoundPlayerVM.PlayCommand.Execute(null);
                ucSoundPlayer.Visibility = Visibility.Visible;

            }
            catch (Exception ex)
            {

            }
        }

    }
}
