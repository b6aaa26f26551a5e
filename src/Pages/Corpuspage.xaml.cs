/*
 * Loads a range of corpus rows, each a segment of a word, and renders them as colored Arabic text
 * in the txtCorpus text block when the main grid loads. The six public bounds mark an inclusive
 * range keyed on sura, then ayah, then word. FillData queries and sorts the rows and groups them
 * into words. It passes each finished word to fillInlines, which appends a large line of the
 * word's segments, its root, and one detail line per segment. getColor picks each segment's color.
 * displaySeperator is computed once per load, before any word is flushed, and decides whether
 * separators go between words.
 */
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace QuranApp.Pages
{
    /// <summary>
    /// Interaction logic for CorpusPage.xaml
    /// </summary>
    public partial class CorpusPage : Page
    {
        /// <summary>
        /// True when the loaded rows span more than one distinct word. fillInlines then adds a
        /// separator after each word, so a single-word range shows none.
        /// </summary>
        private bool displaySeperator;

        public CorpusPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns a new brush for each segment. Stems are red whatever Order is. Non-stem orders 1
        /// to 5 map to five fixed colors, and any other value, including 0 or a negative, gives
        /// AliceBlue. FillData passes Sub_Word_ID minus the stems seen so far in the word, so for
        /// segments 1, 2 (stem) and 3 the non-stems get orders 1 and 2.
        /// </summary>
        private SolidColorBrush getColor(int Order, bool isStem)
        {
            SolidColorBrush color = new SolidColorBrush(Colors.AliceBlue);
            if (isStem)
            {
                color = new SolidColorBrush(Color.FromRgb(233, 31, 43));
            }
            else
            {
                switch (Order)
                {
                    case 1:
                        {
                            color = new SolidColorBrush(Color.FromRgb(3, 64, 127));
                        }

                        break;
                    case 2:
                        {
                            color = new SolidColorBrush(Color.FromRgb(2, 2, 252));
                        }
                        break;
                    case 3:
                        {
                            color = new SolidColorBrush(Color.FromRgb(5, 128, 193));
                        }
                        break;
                    case 4:
                        {
                            color = new SolidColorBrush(Color.FromRgb(127, 128, 249));
                        }
                        break;
                    case 5:
                        {
                            color = new SolidColorBrush(Colors.Magenta);
                        }
                        break;
                    default:
                        {
                            color = new SolidColorBrush(Colors.AliceBlue);
                        }
                        break;
                }
            }
            return color;
        }
        /// <summary>
        /// Lower bound of the range, compared together with Ayah_ID_From and Word_ID_From as one
        /// key; the bound word itself is included.
        /// </summary>
        public int Sura_ID_From
        {
            get;
            set;
        }
        public int Ayah_ID_From
        {
            get;
            set;
        }
        public int Word_ID_From
        {
            get;
            set;
        }
        /// <summary>
        /// Upper bound, inclusive in the same way. FillData reads both bounds when the grid loads,
        /// so they must be set before then.
        /// </summary>
        public int Sura_ID_To
        {
            get;
            set;
        }
        public int Ayah_ID_To
        {
            get;
            set;
        }
        public int Word_ID_To
        {
            get;
            set;
        }
        private void FillData()
        {
            try
            {
                sqliteDBModel db = new sqliteDBModel("DataDirectory");
                // A row passes the lower bound if its sura is later, or it has the same sura and a
                // later ayah, or the same sura and ayah with a word at or after Word_ID_From. The
                // upper bound mirrors this, so From 2:5:3 admits 2:5:3 and 2:6:1 but not 2:5:2.
                // Sorting by Sub_Word_ID last keeps each word's segments together and in order,
                // which the grouping loop relies on.
                List<Corpus> Data = db.CorpusSet.Where(r => (r.Sura_ID > Sura_ID_From || (r.Sura_ID == Sura_ID_From && r.Ayah_ID > Ayah_ID_From) || (r.Sura_ID == Sura_ID_From && r.Ayah_ID == Ayah_ID_From && r.Word_ID >= Word_ID_From))
                                                        && (r.Sura_ID < Sura_ID_To || (r.Sura_ID == Sura_ID_To && r.Ayah_ID < Ayah_ID_To) || (r.Sura_ID == Sura_ID_To && r.Ayah_ID == Ayah_ID_To && r.Word_ID <= Word_ID_To)))
                                            .OrderBy(r => r.Sura_ID)
                                            .ThenBy(r => r.Ayah_ID)
                                            .ThenBy(r => r.Word_ID)
                                            .ThenBy(r => r.Sub_Word_ID)
                                            .ToList();
                // ToList has already materialized the rows, so the context can be disposed before
                // rendering.
                db.Dispose();
                List<Run> WordInlines = new List<Run>();
                List<Run> WordSubsInlines = new List<Run>();
                // Holds the current word's key. It is seeded from the first row so that row is not
                // treated as a word change.
                long Sura_ID = -1, Ayah_ID = -1, Word_ID = -1;
                int StemIconCount = 0;
                // Computed before the loop because fillInlines, called inside it, reads this flag.
                displaySeperator = Data.Select(r => new { Sura_Id = r.Sura_ID, Ayah_ID = r.Ayah_ID, Word_Id = r.Word_ID }).Distinct().ToList().Count > 1;
                if (Data.Count > 0)
                {
                    Sura_ID = Data[0].Sura_ID;
                    Ayah_ID = Data[0].Ayah_ID;
                    Word_ID = Data[0].Word_ID;
                }
                // Holds the ROOT of the most recently processed segment, so each flushed word is
                // labelled with the root of its last segment.
                string root = "";
                for (int i = 0; i < Data.Count; i++)
                {
                    Corpus item = Data[i];
                    // A first segment starts a new word, so the previous word's runs are flushed.
                    // On the first row both lists are empty and fillInlines returns with no
                    // output.
                    if (item.Sub_Word_ID == 1)
                    {
                        fillInlines(WordInlines, WordSubsInlines, root);
                        WordInlines = new List<Run>();
                        WordSubsInlines = new List<Run>();
                    }
                    // Resetting on a key change keeps the stem count per word, so getColor's
                    // numbering restarts for each word.
                    if (Sura_ID != item.Sura_ID || Ayah_ID != item.Ayah_ID || Word_ID != item.Word_ID)
                    {
                        StemIconCount = 0;
                        Sura_ID = item.Sura_ID;
                        Ayah_ID = item.Ayah_ID;
                        Word_ID = item.Word_ID;
                    }
                    bool isStem = item.FEATURES.ToLower().Trim() == "stem";
                    if (isStem)
                    {
                        StemIconCount += 1;
                    }
                    SolidColorBrush color = getColor(item.Sub_Word_ID - StemIconCount, isStem);

                    // Each segment appears twice with one shared brush: large and bold in the word
                    // line, and at 18 pt at the start of its detail line.
                    WordInlines.Add(new Run(item.FORM)
                    {
                        FontSize = 28,
                        FontWeight = FontWeights.Bold,
                        Foreground = color
                    });
                    WordSubsInlines.Add(new Run(item.FORM)
                    {
                        FontSize = 18,
                        Foreground = color
                    });

                    WordSubsInlines.Add(new Run(": ")
                    {
                        FontSize = 18
                    });
                    // Each annotation field is trimmed and added only when non-empty. TAG, Field11
                    // and Field12 get a trailing space; Field13 and TERM8 do not.
                    if (item.TAG.Trim().Length > 0)
                    {
                        WordSubsInlines.Add(new Run(item.TAG.Trim() + " ")
                        {
                            FontSize = 18
                        });
                    }
                    if (item.Field11.Trim().Length > 0)
                    {
                        WordSubsInlines.Add(new Run(item.Field11.Trim() + " ")
                        {
                            FontSize = 18
                        });
                    }
                    if (item.Field12.Trim().Length > 0)
                    {
                        WordSubsInlines.Add(new Run(item.Field12.Trim() + " ")
                        {
                            FontSize = 18
                        });
                    }
                    if (item.Field13.Trim().Length > 0)
                    {
                        WordSubsInlines.Add(new Run(item.Field13.Trim())
                        {
                            FontSize = 18
                        });
                    }
                    if (item.TERM8.Trim().Length > 0)
                    {
                        WordSubsInlines.Add(new Run(item.TERM8.Trim())
                        {
                            FontSize = 18
                        });
                    }

                    // Ends this segment's detail line.
                    WordSubsInlines.Add(new Run(Environment.NewLine)
                    {
                        FontSize = 18
                    });
                    root = item.ROOT;
                }
                // Flushes the last word, since no later first segment will trigger it.
                fillInlines(WordInlines, WordSubsInlines, root);

            }
            catch (Exception ex)
            {
                // Any failure, in the query or in rendering, is logged and reported with an Arabic
                // message box. Runs already added to txtCorpus stay in place.
                Settings.setLog("CorpusPage FillData", ex, Settings.LogTypes.ERROR);
                MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
            }

        }

        /// <summary>
        /// Appends one word to txtCorpus in this order: a 32 pt line break, the large segment runs,
        /// the root in parentheses when non-empty, a 10 pt break, the detail lines, and a separator
        /// when displaySeperator is set.
        /// </summary>
        private void fillInlines(List<Run> wordInlines, List<Run> wordSubsInlines , string root)
        {
            // Covers the first flush in FillData and an empty result, where no word has been
            // collected yet.
            if (wordInlines.Count == 0)
                return;

            txtCorpus.Inlines.Add(new Run(Environment.NewLine)
            {
                FontSize = 32
            });
            for (int i = 0; i < wordInlines.Count; i++)
            {
                txtCorpus.Inlines.Add(wordInlines[i]);
            }
            if (root.Trim().Length > 0)
            {
                txtCorpus.Inlines.Add(new Run(" و جذرها ("  + root + " )")
                {
                    FontSize = 28,
                    FontWeight = FontWeights.Bold
                });
            }

            txtCorpus.Inlines.Add(new Run(Environment.NewLine)
            {
                FontSize = 10
            });
            for (int i = 0; i < wordSubsInlines.Count; i++)
            {
                txtCorpus.Inlines.Add(wordSubsInlines[i]);
            }
            // Separator is a UIElement, so the Inlines collection wraps it in an inline container.
            // Its width comes from txtCorpus.ActualWidth at this moment and does not follow later
            // resizing.
            if (displaySeperator)
                txtCorpus.Inlines.Add(new Separator() { FontSize = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch , HorizontalAlignment=HorizontalAlignment.Stretch  , Background  = new SolidColorBrush(Colors.DarkGray) , Width= txtCorpus.ActualWidth - 30});


        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            

        }

        /// <summary>
        /// Data loads here rather than in the constructor, so bounds set after construction are the
        /// ones used.
        /// </summary>
        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            FillData();
        }
    }
}
