/*
 * Edits the reading font size (setting 1) and font family (setting 2). Page_Loaded fills the
 * family list, loads the stored values, and only then subscribes the change handlers. Each change
 * re-applies the font to the MainPage shown in the main window's first frame as a preview. Save
 * writes both values to the "DataDirectory" database and reports the outcome in a Metro dialog.
 */
using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Data.Entity;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                fillFonts();

                fillData();

                // Subscribed after fillData so that assigning the stored values does not trigger a
                // preview. If fillData throws, these lines are skipped and no preview handlers are
                // attached.
                this.numericFontSize.ValueChanged += numericFontSize_ValueChanged;
                this.cmbFontFamily.SelectionChanged += cmbFontFamily_SelectionChanged;
            }
            catch (Exception ex)
            {
                Settings.setLog("SettingsPage Page_Loaded", ex, Settings.LogTypes.ERROR);
            }
        }

        private void fillFonts()
        {
           cmbFontFamily.ItemsSource = FontsNames.getFontsNames();
        }

        private void fillData()
        {
            // A missing row 1 or 2 returns null and throws on .Value; Page_Loaded catches and logs
            // it.
            var TableSettingFontSize = Settings.getSettingByID(1);
            var TableSettingFontFamily = Settings.getSettingByID(2);
            // The stored text is parsed for the numeric control, for example "18" becomes 18.
            numericFontSize.Value = int.Parse(TableSettingFontSize.Value.ToString());
            cmbFontFamily.SelectedValue = TableSettingFontFamily.Value.ToString();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Value is a double?, so an empty box throws on .Value, and a fractional size such
                // as "18.5" fails int.Parse. Both cases reach the catch and show the error dialog.
                int fontSize = int.Parse(numericFontSize.Value.Value.ToString());
                int fontFamily = int.Parse(cmbFontFamily.SelectedValue.ToString());
                using (sqliteDBModel db = new sqliteDBModel("DataDirectory"))
                {

                    // The entities are built with known keys and marked Modified, so SaveChanges
                    // updates rows 1 and 2 without loading them first. If a row is missing, no row
                    // is affected and Entity Framework throws, which shows the error dialog.
                    TableSettings fontSizeSetting = new TableSettings()
                    {

                        ID = 1,
                        Value = fontSize.ToString()

                    };
                    TableSettings fontFamilySetting = new TableSettings()
                    {

                        ID = 2,
                        Value = fontFamily.ToString()

                    };
                    db.Entry(fontSizeSetting).State = EntityState.Modified;
                    db.Entry(fontFamilySetting).State = EntityState.Modified;
                    db.SaveChanges();

                }
                MetroDialogSettings settings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "إغلاق",
                    AnimateShow = true,
                    AnimateHide = false
                };

                MetroWindow window = TreeHelper.TryFindParent<MetroWindow>(this);

                // The dialog call is not awaited, so the handler returns while the message is
                // still showing.
                DialogManager.ShowMessageAsync(window, "", "تم الحفظ بنجاح", MessageDialogStyle.Affirmative, settings);
            }
            catch (Exception ex)
            {
                MetroDialogSettings settings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "إغلاق",
                    AnimateShow = true,
                    AnimateHide = false
                };

                MetroWindow window = TreeHelper.TryFindParent<MetroWindow>(this);

                DialogManager.ShowMessageAsync(window, "خطأ!", "نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", MessageDialogStyle.Affirmative, settings);
                Settings.setLog("SettingsPage BtnSave_Click", ex, Settings.LogTypes.ERROR);

            }
        }
        /// <summary>
        /// Live preview only, with nothing saved until Save. It targets the reading page in the
        /// first Frame of the main window, and any other content throws into the empty catch. The "#" separates
        /// the font folder from the family name in a WPF font URI.
        /// </summary>
        private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int fontSize = int.Parse(numericFontSize.Value.Value.ToString());
                int fontFamily = int.Parse(cmbFontFamily.SelectedValue.ToString());
                var frm = TreeHelper.FindChildren<Frame>(Application.Current.MainWindow, false).FirstOrDefault();

                (frm.Content as MainPage).FillFonts("/Resources/Fonts/#" + FontsNames.getFontNameByValue(fontFamily).Font_Name, fontSize);
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Mirrors the family preview for size changes. Both handlers read both controls, so either
        /// change previews the current combination of size and family.
        /// </summary>
        private void numericFontSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            try
            {
                int fontSize = int.Parse(numericFontSize.Value.Value.ToString());
                int fontFamily = int.Parse(cmbFontFamily.SelectedValue.ToString());
                var frm = TreeHelper.FindChildren<Frame>(Application.Current.MainWindow, false).FirstOrDefault();

                (frm.Content as MainPage).FillFonts("/Resources/Fonts/#" + FontsNames.getFontNameByValue(fontFamily).Font_Name, fontSize);

            }
            catch (Exception)
            {

            }


        }


    }
}
