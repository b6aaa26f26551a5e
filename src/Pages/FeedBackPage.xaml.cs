using MahApps.Metro.Controls;
using QuranApp.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for FeedBackPage.xaml: sends the user's feedback to the content server.
    /// MainWindow shows it in the window "التغذية الراجعة".
    /// </summary>
    public partial class FeedBackPage : Page
    {
        public FeedBackPage()
        {
            InitializeComponent();
        }

        private async void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtFeedback.Text.Trim().Length == 0)
                {
                    MessageBox.Show("نرجو المعدرة، يرجى إدخال الملاحظات!", "تنبية", MessageBoxButton.OK);
                    return;
                }
                // Disabled while the request runs so one text is not sent twice.
                btnSend.IsEnabled = false;
                if (await ApiService.SendFeedback(txtFeedback.Text) == 1)
                {
                    MessageBox.Show("تم إرسال ملاحظاتك بنجاح، شكراً لك", "", MessageBoxButton.OK);
                    txtFeedback.Text = "";
                    // Outside a window (no MetroWindow parent) the page simply stays open.
                    MetroWindow window = TreeHelper.TryFindParent<MetroWindow>(this);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
                else
                {
                    MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما، يرجى التأكد من الإتصال بالإنترنت والمحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                Settings.setLog("FeedBackPage btnSend_Click", ex, Settings.LogTypes.ERROR);
            }
            btnSend.IsEnabled = true;
        }
    }
}
