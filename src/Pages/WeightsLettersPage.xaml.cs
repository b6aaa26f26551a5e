/*
 * Page for viewing, adding, editing and deleting a named set of letter weights kept in the user
 * SQLite database. Grid_Loaded reads Name_ID to pick the mode. A positive ID lists that set's
 * stored letters, and anything else opens the add form filled with the default letters.
 * btnSave_Click checks the form, writes one names row and one value row per weight text box
 * through Settings, and then refreshes other views. btnEdit_Click fills the same form from the
 * stored set, and btnDelete_Click removes it; both refresh through updateLetters. dbUser is
 * created on load, so edit needs the load to have run first.
 */
using MahApps.Metro.Controls;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

/// <summary>
/// Interaction logic for WeightsLettersPage.xaml
/// </summary>
namespace QuranApp.Pages
{
    public partial class WeightsLettersPage : Page
    { 
        /// <summary>
        /// Created lazily in Grid_Loaded; btnEdit_Click reads it without a null check, so it
        /// depends on the grid having loaded first.
        /// </summary>
        private sqliteDBModel dbUser;
        /// <summary>
        /// Zero or less means add mode. After a successful save it holds the new set's ID, so a
        /// later save on this page updates that set instead of adding another.
        /// </summary>
        public int Name_ID { get; set; }
        /// <summary>
        /// Holds at most one popup from GetMetroWindow; the Closed handler sets it back to null.
        /// </summary>
        private MetroWindow metroWindow;

        public WeightsLettersPage()
        {
            InitializeComponent();
            this.ShowsNavigationUI = false;
        }

        private void Grid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            { 
                // Keeps one database model across repeated Loaded events instead of opening a new
                // one each time.
                if (dbUser == null)
                {
                    dbUser = new sqliteDBModel("DataDirectoryUser");
                }

                // WPF throws from Items.Clear when ItemsSource is already in use, so this clear is
                // wrapped and its failure ignored.
                try
                {
                    LettersList.Items.Clear();
                }
                catch (Exception se) { }

                if (Name_ID > 0)
                {
                   // Loads the whole values table into memory, then filters by Name_ID and turns
                   // each row into a letter and weight pair for display.
                   List<LettersWeight> letters = dbUser.LetterWeights_ValuesSet.ToList().Where(r=> r.Name_ID == Name_ID).Select(r=> new LettersWeight(r.Letter, r.Weight)).ToList();
                    LettersList.ItemsSource = letters;
                    
                    // Sets with ID 1 or 2 never get the edit and delete buttons; only higher IDs
                    // do.
                    if (Name_ID > 2)
                    {
                        btnDelete.Visibility = System.Windows.Visibility.Visible;
                        btnEdit.Visibility = System.Windows.Visibility.Visible;
                    }
                } else
                {
                    // Add mode hides the read-only list and shows the input form, seeded with the
                    // default letter list.
                    LettersList.Visibility = System.Windows.Visibility.Collapsed;
                    stckAdd.Visibility = System.Windows.Visibility.Visible;
                    LettersListAdd.ItemsSource = LettersWeight.getLettersWeight().ToList();
                } 

            }
            catch (Exception se) { Settings.setLog("WeightsLettersPage Grid_Loaded", se, Settings.LogTypes.ERROR); }
        }

        /// <summary>
        /// Matches any run of non-digit characters, so typed text containing anything but 0 to 9 is
        /// rejected.
        /// </summary>
        Regex regex = new Regex("[^0-9]+");
        private void NumberValidationTextBox(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Setting Handled to true stops the typed text from reaching the text box. Weights are
            // still parsed again on save.
            e.Handled = regex.IsMatch(e.Text);
        }

         

        private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            loaderGrid.Visibility = System.Windows.Visibility.Visible;
            try
            {
                // The checks run in order, and each later one overwrites msg. The weight loop runs
                // even after an earlier check failed, so a bad weight replaces the earlier
                // message.
                bool save = true;
                int divisionWay2Value = 0;
                string msg = "";

                if (txtLettersName.Text.Trim().Length == 0)
                {
                    msg = "يرجى إدخال الإسم";
                    save = false;
                }
                else if (rbtnDivisionWay1.IsChecked == false && rbtnDivisionWay2.IsChecked == false)
                {
                    msg = "يرجى إختيار نوع القسمة";
                    save = false;
                }
                else if (rbtnDivisionWay2.IsChecked == true)
                {
                    // Only the second division type needs a value. For the first type
                    // divisionWay2Value stays 0, and that 0 is what gets stored.
                    if (!int.TryParse(txtDivisionWay2Required.Text.Trim(), out divisionWay2Value))
                    {
                        msg = "يرجى إدخال قيمة القسمة";
                        save = false;
                    } else if (divisionWay2Value <= 0)
                    {
                        msg = "يرجى إدخال قيمة القسمة أكبر من صفر";
                        save = false;
                    }
                }

                if (save && rbtnCalcWeights1.IsChecked == false && rbtnCalcWeights2.IsChecked == false)
                {
                    msg = "يرجى إختيار نوع إحتساب أوزان الأحرف";
                    save = false;
                }

                List<TextBox> textboxList = new List<TextBox>();
                textboxList = GeneralFunctions.FindVisualChildren<TextBox>(LettersListAdd).ToList();
                LetterWeights_Names letter_Names = new LetterWeights_Names();
                List<LetterWeights_Values> letter_Values = new List<LetterWeights_Values>();
                // Edit mode reuses the current ID. Add mode takes the highest stored ID plus one;
                // for example, a highest ID of 5 gives 6.
                int name_id = Name_ID > 0 ? Name_ID : (Settings.getMaxLetterWeightsNameID() + 1);
                // Every text box under LettersListAdd is one letter weight. The row ID is its
                // position plus one, and the letter comes from the box's Tag, so each box needs a
                // Tag.
                for (int i = 0; i < textboxList.Count; i++)
                {
                    int weight = 0;
                    // An empty, non-numeric or negative weight stops the loop at that box. A
                    // weight of 0 is accepted.
                    if (textboxList[i].Text.Trim().Length == 0 || !int.TryParse(textboxList[i].Text, out weight) || weight < 0)
                    {
                        msg = "يرجى إدخال أوزان الأحرف";
                        save = false;
                        break;
                    }

                    letter_Values.Add(new LetterWeights_Values
                    {
                        ID = (i + 1),
                        Letter = textboxList[i].Tag.ToString(),
                        Weight = weight,
                        Name_ID = name_id
                    });

                }

                if (!save)
                {
                    System.Windows.MessageBox.Show(msg, "خطأ!", System.Windows.MessageBoxButton.OK);
                    return;
                }

                letter_Names.ID = name_id;
                letter_Names.Name = txtLettersName.Text.Trim();
                // Each radio pair is stored as type 1 when its first button is checked, and as
                // type 2 otherwise.
                letter_Names.Division_Way_Type = rbtnDivisionWay1.IsChecked == true ? 1 : 2;
                letter_Names.Division_Way_Value = divisionWay2Value;
                letter_Names.Calc_Weights_Type = rbtnCalcWeights1.IsChecked == true ? 1 : 2;

                int result = Settings.SetLetterWeights(letter_Names, letter_Values);
                // Settings.SetLetterWeights signals success with exactly 1; any other value shows
                // the save error.
                if(result == 1)
                {
                    // Storing the ID here turns a new set into the current one for later saves.
                    Name_ID = name_id;
                    System.Windows.MessageBox.Show("تم الحفظ بنجاح", "", System.Windows.MessageBoxButton.OK);
                    updateLetters();

                    // This cast chain expects a "mainTabs" control holding "mainTabItem" whose
                    // Frame hosts the page. If any step fails, the outer catch logs it and shows the
                    // save error after the success message has already been shown.
                    MainPage mainPage = ((Frame)((MetroTabItem)((MetroAnimatedTabControl)GeneralFunctions.FindParent<MetroWindow>(this)
                         .FindName("mainTabs")).FindName("mainTabItem")).Content).Content as MainPage;
                    if(mainPage != null)
                    {
                        mainPage.CalcLettersDuplicates();
                        mainPage.CalcLettersDuplicatesSearch();
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("حصل خطأ أثناء الحفظ، يرجى المحاولة مرة اخرى", "خطأ!", System.Windows.MessageBoxButton.OK);
                }
            }
            catch (Exception se)
            {
                Settings.setLog("WeightsLettersPage btnSave_Click", se, Settings.LogTypes.ERROR);
                System.Windows.MessageBox.Show("حصل خطأ أثناء الحفظ، يرجى المحاولة مرة اخرى", "خطأ!", System.Windows.MessageBoxButton.OK);
            }
            finally
            {
                loaderGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Closes any popup already open so that only one exists, then builds a right-to-left 400
        /// by 350 window centred on the parent MetroWindow.
        /// </summary>
        private MetroWindow GetMetroWindow()
        {
            if (metroWindow != null)
                metroWindow.Close();

            metroWindow = new MetroWindow()
            {
                Owner = TreeHelper.TryFindParent<MetroWindow>(this),
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                FlowDirection = System.Windows.FlowDirection.RightToLeft,
                Title = "أوزان الحروف",
                Width  = 400,
                Height  = 350,
            };
            // Clearing the field on close stops the next call from calling Close on a window that
            // is already closed.
            metroWindow.Closed += (object o, EventArgs args) => { metroWindow = null; };
            return metroWindow;
        }

        /// <summary>
        /// When the second division type is not checked, its value panel is hidden. When it is
        /// checked, an empty value is set to 1 so the save check finds a positive number.
        /// </summary>
        private void rbtnDivisionWay2_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (rbtnDivisionWay2.IsChecked == null || rbtnDivisionWay2.IsChecked == false)
            {
                stckDivisionWay2Required.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                stckDivisionWay2Required.Visibility = System.Windows.Visibility.Visible;
                if (txtDivisionWay2Required.Text.Trim().Length == 0)
                    txtDivisionWay2Required.Text = "1";
            }
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try {
                // DefaultIfEmpty and FirstOrDefault yield null when no names row has this ID. The
                // property reads below then throw, and the empty catch leaves the page unchanged.
                LetterWeights_Names letterWeights_Names = dbUser.LetterWeights_NamesSet.ToList().Where(r => r.ID == Name_ID).DefaultIfEmpty().FirstOrDefault();

                // The form is filled with this set's stored weights instead of the default letter
                // list.
                List<LettersWeight> letters = dbUser.LetterWeights_ValuesSet.ToList().Where(r => r.Name_ID == Name_ID).Select(r => new LettersWeight(r.Letter, r.Weight)).ToList();
                LettersListAdd.ItemsSource = letters;

                txtLettersName.Text = letterWeights_Names.Name;
                txtDivisionWay2Required.Text = letterWeights_Names.Division_Way_Value + "";
                // A stored value of 0, which is what the first division type saves, is shown as 1.
                if (txtDivisionWay2Required.Text.Trim().Length == 0 || txtDivisionWay2Required.Text.Trim() == "0")
                {
                    txtDivisionWay2Required.Text = "1";
                }

                // Any division type other than 2 checks the first button. Any weight type other
                // than 1 checks the second.
                if(letterWeights_Names.Division_Way_Type == 2)
                {
                    rbtnDivisionWay2.IsChecked = true;
                } else
                {
                    rbtnDivisionWay1.IsChecked = true;
                }

                if (letterWeights_Names.Calc_Weights_Type == 1)
                {
                    rbtnCalcWeights1.IsChecked = true;
                } else
                {
                    rbtnCalcWeights2.IsChecked = true;
                }

                // Switches the page into the same form layout that add mode uses, hiding the list
                // and the edit and delete buttons.
                btnDelete.Visibility = System.Windows.Visibility.Collapsed;
                btnEdit.Visibility = System.Windows.Visibility.Collapsed;
                LettersList.Visibility = System.Windows.Visibility.Collapsed;
                stckAdd.Visibility = System.Windows.Visibility.Visible;
            }
            catch(Exception se) { }
        }

        private void CenterWindowOnScreen(MetroWindow window)
        {
        }

        /// <summary>
        /// Puts a new TranslateTransform on the window and animates its X and Y over ten seconds.
        /// Each animation starts from the window's Canvas Left or Top and ends at the new
        /// coordinate minus the current one.
        /// </summary>
        public static void MoveTo(MetroWindow target, double newX, double newY)
        {
            double currentY = Canvas.GetTop(target);
            double currentX = Canvas.GetLeft(target);

            TranslateTransform trans = new TranslateTransform();
            target.RenderTransform = trans;

            // Create animations for both axis
            DoubleAnimation anim1 = new DoubleAnimation(currentY, newY - currentY, TimeSpan.FromSeconds(10));
            DoubleAnimation anim2 = new DoubleAnimation(currentX, newX - currentX, TimeSpan.FromSeconds(10));

            // Start the animations
            trans.BeginAnimation(TranslateTransform.XProperty, anim2);
            trans.BeginAnimation(TranslateTransform.YProperty, anim1);
        }

        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            loaderGrid.Visibility = System.Windows.Visibility.Visible;
            try
            {
                // Nothing is deleted unless the user answers Yes.
                var result = System.Windows.MessageBox.Show("هل أنت متأكد من الحذف؟", "تنبيه", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    // A result other than 1 shows the delete error. updateLetters still runs
                    // either way, and Name_ID keeps the deleted ID.
                    int res = Settings.DeleteLetterWeights(Name_ID);
                    if (res != 1)
                        System.Windows.MessageBox.Show("حصل خطأ أثناء الحذف، يرجى المحاولة مرة اخرى", "خطأ!", System.Windows.MessageBoxButton.OK);
                    updateLetters();
                }
                
            }
            catch(Exception se)
            {
                System.Windows.MessageBox.Show("حصل خطأ أثناء الحذف، يرجى المحاولة مرة اخرى", "خطأ!", System.Windows.MessageBoxButton.OK);
            }
            finally
            {
                loaderGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void updateLetters()
        {
            try
            {
                // Assumes the page's parent MetroWindow is the MainWindow. If the cast or any
                // lookup below fails, the empty catch skips the refresh silently.
                MainWindow mainWindow = ((MainWindow)TreeHelper.TryFindParent<MetroWindow>(this));
                mainWindow.fillPopupLettersWeigth();
                // Searches the main tabs for the first frame hosting a SettingsAppPage, reloads
                // its data, and stops there.
                for (int i = 0; i < mainWindow.mainTabs.Items.Count; i++)
                {
                    if(((Frame)(mainWindow.mainTabs.Items[i] as MetroTabItem).Content).Content is SettingsAppPage)
                    {
                        ((((Frame)(mainWindow.mainTabs.Items[i] as MetroTabItem).Content).Content) as SettingsAppPage).fillData();

                        break;
                    }
                }
            }
            catch(Exception se) { }
        }

       
    }
}
