/*
 * Edits two app settings: the letter-weights name set used as the weight calculation source
 * (setting 12) and a yes/no flag (setting 14). On the first Loaded, fillData builds the combo from
 * LetterWeights_NamesSet in the user database, appends a "+" item, selects the stored entry and
 * sets the radio buttons. Choosing an entry shows a WeightsLettersPage for that ID in the embedded
 * frame, or for -1 when "+" is chosen. Save validates the choice, writes both values through
 * Settings.SetSettingApp, and on success closes the tab hosting this page.
 */
using MahApps.Metro;
using MahApps.Metro.Controls;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for SettingsAppPage.xaml
    /// </summary>
    public partial class SettingsAppPage : Page
    {
        public SettingsAppPage()
        {
            InitializeComponent();
            // Hides the navigation chrome this page would otherwise show inside its hosting frame.
            ShowsNavigationUI = false;
        }

        /// <summary>
        /// Loaded can fire again whenever the page re-enters the visual tree, so this flag keeps
        /// fillData from rebuilding the combo and discarding the user's unsaved choices.
        /// </summary>
        bool isFirstOpen = true;
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirstOpen)
            {
                try
                {
                    fillData();
                }
                catch (Exception)
                {

                }
                // Cleared after the try, so a failed fill is not retried on later loads.
                isFirstOpen = false;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            loaderGrid.Visibility = Visibility.Visible;
            try
            {
                bool isOk = true;
                int nameIDLetters = -1;
                int checkDeleteLetters = -1;
                string message = "";

                // A null SelectedItem throws here; the outer catch logs it and finally still hides
                // the loader.
                string Value = ((ComboBoxItem)cmbSourceCalcLetters.SelectedItem).Tag.ToString();

                // The "+" item carries no numeric ID, so nameIDLetters stays -1; a Tag that fails
                // TryParse gives 0; both are rejected by the check below.
                if (Value != "+")
                {
                    int.TryParse(((ComboBoxItem)cmbSourceCalcLetters.SelectedItem).Tag.ToString(), out nameIDLetters);
                }
                if (nameIDLetters <= 0)
                {
                    message = "يرجى إختيار مصدر حساب الأوزان";
                    isOk = false;
                }
                // "No" maps to 0 and anything else to 1, matching fillData, which reads only "0"
                // as No.
                if (rbtnCheckNo.IsChecked.Value)
                {
                    checkDeleteLetters = 0;
                }
                else
                {
                    checkDeleteLetters = 1;
                }
                if (isOk)
                {
                    int result = Settings.SetSettingApp(nameIDLetters, checkDeleteLetters);
                    // Only a return value of 1 counts as success; any other value shows the retry
                    // error.
                    if (result == 1)
                    {
                        MessageBox.Show("تم الحفظ بنجاح", "", MessageBoxButton.OK);
                        MainWindow window = TreeHelper.TryFindParent<MetroWindow>(this) as MainWindow;
                        for (int i = 0; i < window.mainTabs.Items.Count; i++)
                        {
                            // Each tab is expected to be a MetroTabItem holding a Frame. The loop
                            // removes the first tab whose frame shows a SettingsAppPage, then
                            // selects tab 0; the break matters because RemoveAt shifts the later
                            // indices.
                            if (((System.Windows.Controls.Frame)((MahApps.Metro.Controls.MetroTabItem)window.mainTabs.Items[i]).Content).Content is SettingsAppPage)
                            {
                                window.mainTabs.Items.RemoveAt(i);
                                window.mainTabs.SelectedIndex = 0;
                                break;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("حصل خطأ أثناء الحفظ، يرجى المحاولة مرة اخرى", "خطأ!", MessageBoxButton.OK);
                    }
                }
                else
                {
                    MessageBox.Show(message, "خطأ!", MessageBoxButton.OK);

                }
            }
            catch (Exception ex)
            {
                Settings.setLog("SettingsAppPage btnSave_Click", ex, Settings.LogTypes.ERROR);
            }
            finally
            {

                // Runs on every path, including logged exceptions, so the loader never stays
                // visible.
                loaderGrid.Visibility = Visibility.Hidden;
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void fillData()
        {
            try
            {
                TableSettings tableSetting = Settings.getSettingByID(12);
                TableSettings settingLetterOpen = Settings.getSettingByID(14);

                // ToList loads the rows before Select, so the ComboBoxItem objects are built in
                // memory and never in the database query.
                using (sqliteDBModel context = new sqliteDBModel("DataDirectoryUser"))
                {
                    var TableWeightsLetterNames = context.LetterWeights_NamesSet.ToList().Select(r => new ComboBoxItem
                    {
                        Content = r.Name,
                        Tag = r.ID,
                    }).ToList();
                    // "+" is appended last, so it is at index 0 only when the table is empty.
                    TableWeightsLetterNames.Add(new ComboBoxItem { Content = "إضافة طريقة حساب جديدة", Tag = "+" });
                    cmbSourceCalcLetters.ItemsSource = TableWeightsLetterNames;


                    // Falls back to index 0 when the setting is missing or matches nothing. For
                    // example, a stored "3" against Tags 1 and 3 compares "1" and then "3", giving
                    // index 1.
                    int selectedIndex = 0;
                    if (tableSetting != null)
                    {
                        for (int i = 0; i < TableWeightsLetterNames.Count; i++)
                        {
                            if (TableWeightsLetterNames[i].Tag.ToString() == tableSetting.Value)
                            {
                                selectedIndex = i;
                                break;
                            }
                        }
                    }
                    // Changing the index raises SelectionChanged, which loads the matching letters
                    // page into the frame.
                    cmbSourceCalcLetters.SelectedIndex = selectedIndex;
                }
                // A missing setting 14, or any value other than "0", selects Yes.
                if (settingLetterOpen != null && settingLetterOpen.Value == "0")
                {
                    rbtnCheckNo.IsChecked = true;
                }
                else
                {
                    rbtnCheckYes.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("SettingsAppPage fillData", ex, Settings.LogTypes.ERROR);
            }
        }








        /// <summary>
        /// NameID is the selected Tag as text. "+" opens an empty page with Name_ID -1. A
        /// non-numeric value makes int.Parse throw, and the empty catch leaves the frame unchanged.
        /// A null value skips navigation but still hides the navigation UI.
        /// </summary>
        private void fillLetters(string NameID)
        {
            if (NameID != null)
            {
                if (NameID == "+")
                {
                    try
                    {
                        WeightsLettersPage page = new WeightsLettersPage();
                        page.ShowsNavigationUI = false;
                        page.Name_ID = -1;
                        frmWeightsLetters.Navigate(page);
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    try
                    {
                        WeightsLettersPage page = new WeightsLettersPage();
                        page.ShowsNavigationUI = false;
                        page.Name_ID = int.Parse(NameID);
                        frmWeightsLetters.Navigate(page);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            this.ShowsNavigationUI = false;
            frmWeightsLetters.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
        }

        private void cmbSourceCalcLetters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // Handled stops this routed event from bubbling to ancestor selectors such as an
                // enclosing TabControl.
                string Value = ((ComboBoxItem)cmbSourceCalcLetters.SelectedItem).Tag.ToString();
                fillLetters(Value);
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }
        private void frmWeightsLetters_ContentRendered(object sender, EventArgs e)
        {
            // Hidden again after each navigation renders, on top of the setting in fillLetters.
            this.frmWeightsLetters.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
        }
    }
}
