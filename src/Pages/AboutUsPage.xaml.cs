using System.Windows;
using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for AboutUsPage.xaml
    /// </summary>
    public partial class AboutUsPage : Page
    {
        public AboutUsPage()
        {
            InitializeComponent();
        }

        private void mainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once on load because ActualHeight is zero before layout; 145 leaves room for
            // the header.
            scrlMain.MaxHeight = MainGrid.ActualHeight - 145;
        }
    }
}
