using System.Windows;
using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for EmptyPage.xaml
    /// </summary>
    public partial class EmptyPage : Page
    {
        /// <summary>
        /// A page with no content of its own.
        /// </summary>
        public EmptyPage()
        {
            InitializeComponent();
        }
    }
}
