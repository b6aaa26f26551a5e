/*
 * Shows an about page with the running assembly's name, version and a fixed Arabic description,
 * and caps the scroll viewer's height once the grid is laid out.
 */
using System;
using System.Reflection;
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
            AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
            // The version comes from the executing assembly, so it follows each build without
            // editing this text.
            txtMain.Text = assembly.Name + " " + assembly.Version + Environment.NewLine +
                "برنامج لقراءة القرآن الكريم وتدبره: قراءة الصفحات، والبحث بالجذر والكلمة والنمط، والتحليل الصرفي، وعدّ الحروف وأوزانها، والعلامات والمذكرات، والقرّاء، والمعاجم، والترجمات.";
        }

        private void mainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualHeight is only known after layout, hence this runs on Loaded; it keeps the
            // scroll area 145 units shorter than the grid.
            scrlMain.MaxHeight = MainGrid.ActualHeight - 145;
        }
    }
}
