/*
 * Backs a WPF page for adding, renaming or deleting one bookmark row in the user SQLite database
 * through Entity Framework. The host sets the position properties, and ID for an existing
 * bookmark, before the page is used, calling PreviewEditMode to switch from add to edit. Reads go
 * through the page-lifetime context, while each write opens its own short-lived context and saves
 * at once. After any successful write, isChangedData is set to true and the enclosing MetroWindow
 * is closed, so the opener can check the flag to decide whether to refresh.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for BookMarkPage.xaml
    /// </summary>
    public partial class BookMarkPage : Page
    {
        #region Fields
        /// <summary>
        /// Key of the existing bookmark; edit and delete look up or build the row by this value
        /// alone.
        /// </summary>
        public int ID { get; set; }
        public int Sura_ID { get; set; }
        public int Ayah_ID { get; set; }
        /// <summary>
        /// Copied into new rows only; edit leaves it as loaded and delete does not set it.
        /// </summary>
        public int Ayah_ID_TO { get; set; }

        /// <summary>
        /// Context kept for the page's lifetime and used for the lookups in PreviewEditMode and
        /// BtnSaveEdit_Click.
        /// </summary>
        private sqliteDBModel dbUser;
        /// <summary>
        /// Stays false until a create, update or delete has been saved.
        /// </summary>
        public bool isChangedData = false;
        #endregion Fields

        #region Methods

        public BookMarkPage()
        {
            InitializeComponent();

            if (dbUser == null)
            {
                // Opens the context with the "DataDirectoryUser" connection name, the same one
                // each write handler uses.
                dbUser = new sqliteDBModel("DataDirectoryUser");

            }

            txtTitle.Focus();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// تجهيز وضع الثعديل
        /// </summary>
        public void PreviewEditMode()
        {
            // ID must be set before this call. If no row matches, record is null, reading Title
            // throws, and the empty catch swallows it after the buttons have already been switched
            // to edit mode.
            try
            {
                BtnSave.Visibility = Visibility.Collapsed;
                BtnSaveEdit.Visibility = Visibility.Visible;
                BtnDelete.Visibility = Visibility.Visible;
                var record = dbUser.BookMarks.Where(r => r.ID == this.ID).DefaultIfEmpty().FirstOrDefault();

                txtTitle.Text = record.Title;
                txtTitle.Focus();
                // Puts the caret after the loaded title so typing appends to it.
                txtTitle.CaretIndex = txtTitle.Text.Length;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// الحفظ
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                var dialogSettings = new MetroDialogSettings();
                dialogSettings.AffirmativeButtonText = "إغلاق";
                dialogSettings.AnimateShow = true;
                dialogSettings.AnimateHide = false;

                // A title made only of whitespace is rejected, but a valid title is stored
                // untrimmed, so " abc " keeps its spaces.
                if (txtTitle.Text.Trim().Length == 0)
                {
                    MessageBox.Show("نرجو المعدرة، يرجى إدخال العنوان!", "تنبية", MessageBoxButton.OK);

                    return;
                }
                var record = new QuranApp.sqliteModal.BookMarks();
                record.Sura_ID = this.Sura_ID;
                record.Ayah_ID = this.Ayah_ID;
                record.Ayah_ID_TO = this.Ayah_ID_TO;

                record.Title = txtTitle.Text;

                // Local time, not UTC.
                record.Create_Date = System.DateTime.Now;


                // ID is not set here, so the key comes from the database on SaveChanges.
                using (var context = new sqliteDBModel("DataDirectoryUser"))
                {
                    context.BookMarks.Add(record);
                    context.SaveChanges();
                }
                BtnSave.Visibility = Visibility.Collapsed;
                this.isChangedData = true;

                // The page expects to be hosted inside a MetroWindow; closing it ends the dialog.
                var window = TreeHelper.TryFindParent<MetroWindow>(this);
                window.Close();

            }
            catch (Exception)
            {

                var dialogSettings = new MetroDialogSettings();
                dialogSettings.AffirmativeButtonText = "إغلاق";
                dialogSettings.AnimateShow = true;
                dialogSettings.AnimateHide = false;

                MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
            }
        }

        private void BtnSaveEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialogSettings = new MetroDialogSettings();
                dialogSettings.AffirmativeButtonText = "إغلاق";
                dialogSettings.AnimateShow = true;
                dialogSettings.AnimateHide = false;

                if (txtTitle.Text.Trim().Length == 0)
                {
                    MessageBox.Show("نرجو المعدرة، يرجى إدخال العنوان!", "تنبيه", MessageBoxButton.OK);

                    return;
                }
                // A missing row makes record null, so the next assignment throws and the catch
                // shows the error message.
                var record = dbUser.BookMarks.Where(r => r.ID == this.ID).DefaultIfEmpty().FirstOrDefault();


                //UPDATE MODE (UPDATE CONTENT)
                record.Title = txtTitle.Text;
                using (var context = new sqliteDBModel("DataDirectoryUser"))
                {

                    context.BookMarks.Attach(record);
                    // Marking the whole entity Modified makes the new context write every column
                    // of the row, not just Title.
                    context.Entry(record).State = EntityState.Modified;
                    context.SaveChanges();

                }

                this.isChangedData = true;
                var window = TreeHelper.TryFindParent<MetroWindow>(this);
                window.Close();

            }
            catch (Exception)
            {

                var dialogSettings = new MetroDialogSettings();
                dialogSettings.AffirmativeButtonText = "إغلاق";
                dialogSettings.AnimateShow = true;
                dialogSettings.AnimateHide = false;

                MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
            }
        }

        private async void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialogSettings = new MetroDialogSettings();
                dialogSettings.AffirmativeButtonText = "نعم";
                dialogSettings.NegativeButtonText = "لا";


                // Nothing is deleted unless the user answers Yes; No just returns with the window
                // still open.
                if (MessageBox.Show("هل أنت متأكد من الحذف؟", "تنبية", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // A stub entity carrying the key is enough for Entity Framework to issue the
                    // delete without loading the row first.
                    var record = new QuranApp.sqliteModal.BookMarks();

                    record.ID = this.ID;
                    record.Sura_ID = this.Sura_ID;
                    record.Ayah_ID = this.Ayah_ID;
                    record.Title = txtTitle.Text;


                    using (var context = new sqliteDBModel("DataDirectoryUser"))
                    {

                        context.BookMarks.Attach(record);
                        // Remove on the just-attached entity marks it Deleted, so SaveChanges
                        // deletes the row whose key equals this.ID.
                        context.BookMarks.Remove(record);
                        context.SaveChanges();

                    }

                    this.isChangedData = true;
                    var window = TreeHelper.TryFindParent<MetroWindow>(this);
                    window.Close();
                }


            }
            catch (Exception)
            {

                var dialogSettings = new MetroDialogSettings();
                dialogSettings.AffirmativeButtonText = "إغلاق";
                dialogSettings.AnimateShow = true;
                dialogSettings.AnimateHide = false;

                MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "تنبية", MessageBoxButton.OK);
            }

        }

        private void txtTitle_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each focus creates a new provider and switches the touch keyboard to Arabic; any
                // failure is ignored so focusing the box never raises an error.
                var keyboardProvider = new TouchKeyboardProvider();
                keyboardProvider.ChangeLanguageToArabic();
            }
            catch
            {
            }
        }

        #endregion Methods
    }
}
