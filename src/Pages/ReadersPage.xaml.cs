/*
 * Lists a fixed set of fifteen readers in a grid, lets the user pick one as the saved reader
 * voice, and downloads a reader's zip archive into a per-reader folder under Sounds, where it is
 * extracted. GetReadersList builds the rows, marking each by comparing its ID with the stored
 * readerVoice setting, and fillData binds them to ReadersGrid. A download click records the row's
 * button, progress bar and cancel button in fields, then starts one asynchronous WebClient
 * transfer. The completion handler cleans up or extracts, clears those fields and rebuilds the
 * grid. Until that handler runs, the non-null btnDownloadObj blocks new downloads and reader
 * selection.
 */
namespace QuranApp.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data.Entity;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Cache;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using QuranApp.sqliteModal;
    using QuranApp.Utilities;

    /// <summary>
    /// Interaction logic for ReadersPage.xaml
    /// </summary>
    public partial class ReadersPage : Page
    {
        // dwonloading
        Button btCancelDownloadObj;
        /// <summary>
        /// Full path of the zip being downloaded, so the completion handler knows which file to
        /// extract or delete; reset to "" afterwards.
        /// </summary>
        string FileDownloadPath = "";

        // downloading
        ProgressBar ProgressBarObj;

        // downloading
        Button btnDownloadObj;

        // Request download
        public bool ShowMsgReqDownload;

        // selected Reader
        int SelectedID;

        /// <summary>
        /// The active download client; null before the first download and after StopDownload.
        /// </summary>
        WebClient client;

        bool isClosing;

        #region BasicMethods

        /// <summary>
        /// Open Page
        /// </summary>
        public ReadersPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// when page loaded
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Rows are rebuilt from the stored setting each time the page loads.
            this.fillData();

            // Set by the caller before the page loads to show the request-download label.
            if (this.ShowMsgReqDownload)
            {
                this.lblReqMsg.Visibility = Visibility.Visible;
            }
        }

        #endregion BasicMethods

        /// <summary>
        /// get list of readers
        /// </summary>
        public List<readers> GetReadersList()
        {
            var list = new List<readers>();

            try
            {
                var exePath = Assembly.GetExecutingAssembly().Location;
                var sourceDir = AppDomain.CurrentDomain.BaseDirectory + @"Sounds\";

                // Read once and shared by all fifteen rows; if it is null, every getType call
                // below fails inside its own try and gives TypeID 0.
                TableSettings model = Settings.getSettingByID((int)SettingsList.readerVoice);

                // 1
                list.Add(new readers
                {
                    ID = 1,
                    Title = "أبو بكر الشاطري",
                    TypeID = this.getType(model, 1),
                });

                // 2
                list.Add(new readers
                {
                    ID = 2,
                    Title = "أحمد العجمي",
                    TypeID = this.getType(model, 2),
                });

                // 3
                list.Add(new readers
                {
                    ID = 3,
                    Title = "سعد الغامدي",
                    TypeID = this.getType(model, 3),
                });

                // 4
                list.Add(new readers
                {
                    ID = 4,
                    Title = "سعود الشريم",
                    TypeID = this.getType(model, 4),
                });

                // 5
                list.Add(new readers
                {
                    ID = 5,
                    Title = "صلاح البدير",
                    TypeID = this.getType(model, 5),
                });

                // 6
                list.Add(new readers
                {
                    ID = 6,
                    Title = "عبدالباسط عبدالصمد",
                    TypeID = this.getType(model, 6),
                });

                // 7
                list.Add(new readers
                {
                    ID = 7,
                    Title = "عبدالرحمن السديس",
                    TypeID = this.getType(model, 7),
                });

                // 8
                list.Add(new readers
                {
                    ID = 8,
                    Title = "عبدالله عواد الجهني",
                    TypeID = this.getType(model, 8),
                });

                // 9
                list.Add(new readers
                {
                    ID = 9,
                    Title = "علي الحذيفي",
                    TypeID = this.getType(model, 9),
                });

                // 10
                list.Add(new readers
                {
                    ID = 10,
                    Title = "محمد الطبلاوي",
                    TypeID = this.getType(model, 10),
                });

                // 11
                list.Add(new readers
                {
                    ID = 11,
                    Title = "محمد ايوب",
                    TypeID = this.getType(model, 11),
                });

                // 12
                list.Add(new readers
                {
                    ID = 12,
                    Title = "محمد جبريل",
                    TypeID = this.getType(model, 12),
                });

                // 13
                list.Add(new readers
                {
                    ID = 13,
                    Title = "مشاري العفاسي",
                    TypeID = this.getType(model, 13),
                });

                // 14
                list.Add(new readers
                {
                    ID = 14,
                    Title = "نبيل الرفاعي",
                    TypeID = this.getType(model, 14),
                });

                // 15
                list.Add(new readers
                {
                    ID = 15,
                    Title = "عبدالله بصفر",
                    TypeID = this.getType(model, 15),
                });

                // Each reader's audio archive on the content server; App.config's "ReadersPath"
                // holds the address format with the reader's ID.
                foreach (readers reader in list)
                {
                    // string.Format puts the reader's ID into the configured pattern, so reader 7
                    // gets its own address, which ApiService.getUri turns into the final URI.
                    reader.Path = ApiService.getUri(string.Format(ConfigurationManager.AppSettings["ReadersPath"], reader.ID)).ToString();
                }
            }
            catch (Exception ex)
            {
            }

            // If anything above throws, the rows added so far are still returned, possibly an
            // empty list.
            return list;
        }

        /// <summary>
        /// fill Data
        /// </summary>
        private void fillData()
        {
            try
            {
                // Rebinding replaces the whole grid, which is how the selected and download states
                // get refreshed after a change.
                this.ReadersGrid.ItemsSource = this.GetReadersList().OrderBy(r => r.ID);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// get Type of download
        /// </summary>
        /// <param name="path">path of reader</param>
        /// <param name="ID">id of reader</param>
        /// <returns></returns>
        private int getType(string path, int ID)
        {
            var Type = 0;
            try
            {
                // Uses the cached SelectedID through getIsSelected, not a setting passed in.
                bool isSelected = this.getIsSelected(ID);

                bool IsEmpty = this.IsDirectoryEmpty(path);

                if (isSelected)
                {
                    Type = 2;
                }
                else
                {
                    Type = 4;
                }
            }
            catch (Exception ec)
            {
            }

            return Type;
        }

        /// <summary>
        /// get Type for download page
        /// </summary>
        /// <param name="readersSettingObj">setting of the selected reader</param>
        /// <param name="ID">id of reader</param>
        /// <returns></returns>
        private int getType(TableSettings readersSettingObj, int ID)
        {
            var Type = 0;
            try
            {
                // The setting stores the ID as text, so Value "13" matches reader 13 and gives 2;
                // every other reader gets 4.
                if (readersSettingObj.Value == ID.ToString())
                {
                    Type = 2;
                }
                else
                {
                    Type = 4;
                }
            }
            catch (Exception ec)
            {
            }

            return Type;
        }

        /// <summary>
        /// check if the directory empty
        /// </summary>
        /// <param name="path">path of voice</param>
        /// <returns></returns>
        public bool IsDirectoryEmpty(string path)
        {
            try
            {
                // Searches subfolders too, so Sounds\03\x\a.mp3 counts as not empty; a missing
                // folder makes GetFiles throw, which ends in true below.
                return !Directory.GetFiles(path, "*.mp3", SearchOption.AllDirectories).Any();
            }
            catch (Exception ec)
            {
            }

            return true;
        }

        /// <summary>
        /// get Is this reader selected? if it selected then return true
        /// </summary>
        /// <param name="ID">ID of reader</param>
        /// <returns></returns>
        public bool getIsSelected(int ID)
        {
            try
            {
                // Zero means the setting has not been read yet; btnSelectReaders_Click resets it
                // to zero to force a reread.
                if (this.SelectedID == 0)
                {
                    TableSettings readersSettingObj = Settings.getSettingByID((int)SettingsList.readerVoice);

                    // A non-numeric value makes int.Parse throw, SelectedID stays 0 and the catch
                    // returns true for every ID.
                    this.SelectedID = int.Parse(readersSettingObj.Value);
                }

                return this.SelectedID == ID;
            }
            catch (Exception ec)
            {
            }

            return true;
        }

        /// <summary>
        /// btnDownload click
        /// </summary>
        private void btnDownloadReaders_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one download at a time: the field stays set until
                // client_DownloadFileCompleted clears it.
                if (this.btnDownloadObj != null)
                {
                    return;
                }

                Button bt = (Button)sender;
                // Walks up from the clicked button to its grid row, then finds the named controls
                // inside that row's template.
                DataGridRow row = GeneralFunctions.FindParent<DataGridRow>(bt);

                TextBlock readerIdText = TreeHelper.FindChild<TextBlock>(row, "txtReaderId");

                ProgressBar downlaodProgressBar = TreeHelper.FindChild<ProgressBar>(row, "downlaodProgressBar");

                Button btnCancelDownload = TreeHelper.FindChild<Button>(row, "btnCancelDownload");

                this.ProgressBarObj = downlaodProgressBar;
                this.btnDownloadObj = bt;
                this.btCancelDownloadObj = btnCancelDownload;

                readers readerObj = row.DataContext as readers;

                // download it
                var exePath = Assembly.GetExecutingAssembly().Location;
                string homeFolder = AppDomain.CurrentDomain.BaseDirectory + @"Sounds\";
                // For reader 3 this gives BaseDirectory\Sounds\03\<new guid>.zip, so each attempt
                // writes a fresh zip next to that reader's audio.
                string path = homeFolder + readerObj.ID.ToString("00") + @"\" + Guid.NewGuid() + ".zip";

                // get temp file
                var tempFile = Path.GetTempFileName();
                // If this throws, the catch clears the three fields so the guard at the top lets a
                // new attempt through.
                this.downloadFile(readerObj.Path, path);

                // Swaps the row's download button for the progress bar and cancel button while the
                // transfer runs.
                this.ProgressBarObj.Visibility = Visibility.Visible;
                this.btCancelDownloadObj.Visibility = Visibility.Visible;
                this.btnDownloadObj.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                this.ProgressBarObj = null;
                this.btCancelDownloadObj = null;
                this.btnDownloadObj = null;
                MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما أثناء تنزيل ملفات الصوت، يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// btnSelect click
        /// </summary>
        private void btnSelectReaders_Click(object sender, RoutedEventArgs e)
        {
            // Changing the reader is ignored while a download is pending.
            if (this.btnDownloadObj != null)
            {
                return;
            }

            Button bt = (Button)sender;
            DataGridRow row = GeneralFunctions.FindParent<DataGridRow>(bt);

            TextBlock readerIdText = TreeHelper.FindChild<TextBlock>(row, "txtReaderId");

            // Builds a detached settings entity carrying the row's reader ID text as the new
            // value.
            TableSettings readersSettingObj = new TableSettings() { ID = (int)SettingsList.readerVoice, Value = readerIdText.Text.ToString() };

            // save new value
            using (var db = new sqliteDBModel("DataDirectoryUser"))
            {
                // Marking the detached entity Modified attaches it and makes SaveChanges issue an
                // update of the existing readerVoice row without loading it first.
                db.Entry(readersSettingObj).State = EntityState.Modified;
                db.SaveChanges();
            }

            // Clears the cache so getIsSelected rereads the value just saved.
            this.SelectedID = 0;

            this.fillData();
        }

        /// <summary>
        /// function to download file
        /// </summary>
        /// <param name="url">url of file</param>
        /// <param name="path">path of new file</param>
        private void downloadFile(string url, string path)
        {
            try
            {
                // Cancels and drops any earlier client first; on the first download client is null
                // and the resulting exception is swallowed there.
                this.StopDownload();

                string folderPath = Path.GetDirectoryName(path);
                // Create the directory if it does not exist
                if (!Directory.Exists(folderPath))
                {
                    // Creates both Sounds and the reader's subfolder when they are missing.
                    Directory.CreateDirectory(folderPath);
                }

                // Start the download
                this.client = new WebClient();

                // Set pretend adding headers for some downloads
                this.client.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 8.0)");

                // Work with cache
                this.client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

                // Bind the events and set our local path/filename
                this.client.DownloadFileCompleted += new AsyncCompletedEventHandler(this.client_DownloadFileCompleted);
                this.client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.client_DownloadProgressCallback);
                // Stored before the transfer starts so the completion handler can find the file.
                this.FileDownloadPath = path;

                // solve the problem of caching in the server
                url = url + "?q=" + Guid.NewGuid();

                // Just download it async
                this.client.DownloadFileAsync(new Uri(url), path);
            }
            catch (Exception ex)
            {
                // Rethrown so the caller releases the one-download guard; no completion follows.
                Settings.setLog("ReadersPage downloadFile", ex, Settings.LogTypes.ERROR);
                throw;
            }
        }

        /// <summary>
        /// fires when file downloaded
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // display error
            if (e.Error != null)
            {
                // Cleanup of the partly written file; failures here are ignored so the UI reset
                // below still runs.
                try
                {
                    try
                    {
                        // The client may already be null after StopDownload; the inner catch
                        // absorbs that so File.Delete still runs.
                        this.client.Dispose();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    File.Delete(this.FileDownloadPath);
                }
                catch (Exception ex)
                {
                }

                // A cancelled transfer can also carry an error; the message is shown only when the
                // user did not cancel.
                if (!e.Cancelled)
                {
                    MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما أثناء تنزيل ملفات الصوت، يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
                }
            }
            else if (e.Cancelled)
            {
                // Reached when the cancel button called StopDownload; the partial zip is removed.
                try
                {
                    try
                    {
                        this.client.Dispose();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    File.Delete(this.FileDownloadPath);
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                // extract the file
                GeneralFunctions.ExtractZipFile(this.FileDownloadPath, string.Empty, Path.GetDirectoryName(this.FileDownloadPath));

                // delete zip file after extracting
                File.Delete(this.FileDownloadPath);
            }

            // The cancel button may already have restored these controls; repeating it here does
            // no harm.
            try
            {
                this.btCancelDownloadObj.Visibility = Visibility.Collapsed;
                this.ProgressBarObj.Visibility = Visibility.Collapsed;
                this.btnDownloadObj.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // null
            }

            // Clearing these releases the one-download guard in both click handlers.
            this.ProgressBarObj = null;
            this.btnDownloadObj = null;
            this.btCancelDownloadObj = null;
            this.FileDownloadPath = "";

            // update details
            this.fillData();
        }

        /// <summary>
        /// fires when file download progress changed
        /// </summary>
        private void client_DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // ProgressPercentage runs 0 to 100; a late callback after the fields are cleared
                // throws and is swallowed.
                this.ProgressBarObj.Value = e.ProgressPercentage;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Stops a pending download
        /// </summary>
        public void StopDownload()
        {
            // With client null this throws and is ignored, so calling it with no download is
            // harmless.
            try
            {
                // Trap any errors
                this.client.CancelAsync();
                // The client is dropped after cancelling, so later code must not rely on it still
                // being set.
                this.client.Dispose();
                this.client = null;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// fires when cancel download click
        /// </summary>
        private void btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CancelAsync still raises client_DownloadFileCompleted with Cancelled set, which
                // deletes the zip and clears the guard fields.
                this.StopDownload();
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Gives the row its download button back at once; with no download started these
                // fields are null and the exception is ignored.
                this.btCancelDownloadObj.Visibility = Visibility.Collapsed;
                this.ProgressBarObj.Visibility = Visibility.Collapsed;
                this.btnDownloadObj.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // null
            }
        }

        // check if any process in this page running to stop them
        public void check_Page_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing is blocked by default and allowed again below only when no transfer is
                // running.
                e.Cancel = true;
                MetroDialogSettings MetroDialogOptions = new MetroDialogSettings();
                MetroDialogOptions.AffirmativeButtonText = "نعم";
                MetroDialogOptions.NegativeButtonText = "إلغاء";

                // A null client, meaning nothing was ever downloaded, throws here and the catch
                // lets the close go ahead.
                if (!this.client.IsBusy)
                {
                    e.Cancel = false;
                    return;
                }
                // While a transfer is busy the window is minimized instead of closed, and Cancel
                // stays true so the download continues.
                TreeHelper.TryFindParent<MetroWindow>(this).WindowState = WindowState.Minimized;
            }
            catch (Exception)
            {
                e.Cancel = false;
            }
        }
    }

    /// <summary>
    /// is not equal converter
    /// </summary>
    public class IsNotEqualConverter : IValueConverter
    {
        /// <summary>
        /// A shared instance that bindings can reference statically instead of creating their own.
        /// </summary>
        public static readonly IValueConverter Instance = new IsNotEqualConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed int, otherwise the cast throws.
            int valueNo = (int)value;
            int parameterNo = int.Parse(parameter.ToString());

            // With TypeID 2 and parameter "2" this gives false; with TypeID 4 it gives true.
            return !(valueNo == parameterNo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For one-way bindings only.
            throw new NotSupportedException();
        }
    }

    // class to show readers
    public class readers
    {
        /// <summary>
        /// Fixed reader number from 1 to 15; also names the Sounds subfolder in two-digit form.
        /// </summary>
        public int ID { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Download address of the reader's archive, filled in by GetReadersList.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 2 for the reader saved in the readerVoice setting, 4 for the others, 0 when the setting
        /// could not be read.
        /// </summary>
        public int TypeID { get; set; }

        public string ReadPath { get; set; }
    }
}
