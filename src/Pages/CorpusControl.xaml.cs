using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for CorpusControl.xaml: the morphological breakdown of one verse, shown
    /// by a CorpusPage over all the words of that verse.
    /// </summary>
    public partial class CorpusControl : UserControl
    {
        public CorpusControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the breakdown of verse ayahId of sura suraId; ayahText is the verse as the title
        /// shows it.
        /// </summary>
        public async Task initCtl(int suraId, int ayahId, string ayahText)
        {
            try
            {
                int wordsCount;
                using (sqliteDBModel db = new sqliteDBModel("DataDirectory"))
                {
                    wordsCount = await db.Ayahs.Where(r => r.Sura_ID == suraId && r.Ayah_ID == ayahId).Select(r => r.Ayah_Words_Count).FirstOrDefaultAsync();
                }
                txtTitle.Text = "تحليل الآية " + ayahText;
                // Words are numbered from 1 in each verse.
                CorpusPage cp = new CorpusPage();
                cp.Sura_ID_From = suraId;
                cp.Ayah_ID_From = ayahId;
                cp.Word_ID_From = 1;
                cp.Sura_ID_To = suraId;
                cp.Ayah_ID_To = ayahId;
                cp.Word_ID_To = wordsCount;
                frmCorpus.Navigate(cp);
            }
            catch (Exception ex)
            {
                Settings.setLog("CorpusControl initCtl", ex, Settings.LogTypes.ERROR);
            }
        }
    }
}
