using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for InfoPage.xaml: the help of the advanced search, opened from
    /// AdvanceSearchPage in the tab "شرح البحث المتقدم".
    /// </summary>
    public partial class InfoPage : Page
    {
        public InfoPage()
        {
            InitializeComponent();
        }
    }
}
