using System.Windows.Controls;

namespace QuranApp.Utilities.SoundsControl
{
    /// <summary>
    /// Interaction logic for MediaFoundationPlaybackView.xaml: the recitation player of the
    /// reading page, with its own MediaFoundationPlaybackViewModel as DataContext.
    /// </summary>
    public partial class MediaFoundationPlaybackView : UserControl
    {
        public MediaFoundationPlaybackView()
        {
            InitializeComponent();
            DataContext = new MediaFoundationPlaybackViewModel();
        }
    }
}
