/*
 * Shows one ayah of the Quran with its translation, irab or majaz text, pages to the neighbouring
 * ayah, searches inside the shown text and shares it. One of fillTranslation, fillIrab or
 * fillMajaz has to run first. That call sets searchType, loads the entry from ApiService and the
 * Arabic ayah and sura name from the local sqlite model, and fills Translation_Text,
 * Translation_Text_Header and Translation_Text_Body. The paging buttons call the same method again
 * with a direction. The search runs on a BackgroundWorker that rebuilds txtTranslation from the
 * header and body lists, with matches highlighted.
 */
using MahApps.Metro.Controls;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace QuranApp.Pages
{
	/// <summary>
	/// Interaction logic for TranslationPage.xaml
	/// </summary>
	public partial class TranslationPage : Page
	{
		/// <summary>
		/// Position of the shown ayah. The fill methods overwrite it with the ayah they actually
		/// loaded, so paging and getUrl always start from what is on screen.
		/// </summary>
		public int Sura_ID { get; set; }

		public int Ayah_ID { get; set; }

		/// <summary>
		/// Translation identifier, used to pick the matching entry from the names list and from the
		/// translation rows ApiService returns.
		/// </summary>
		public int ID { get; set; }

		public string Name { get; set; }

		public int Sura_ID_To { get; set; }

		public int Ayah_ID_To { get; set; }

		/// <summary>
		/// Which fill method ran last: 1 translation, 2 irab, 3 majaz. The paging handlers and
		/// getUrl branch on it. While it is 0, paging does nothing.
		/// </summary>
		private int searchType { get; set; }

		/// <summary>
		/// Highlight colour for search matches, opaque with red 255, green 242, blue 157.
		/// </summary>
		SolidColorBrush brushBackground = new SolidColorBrush(Color.FromArgb(255, 255, 242, 157));

		private MetroWindow metroWindow;
		private sqliteDBModel db;
		/// <summary>
		/// Plain text of the shown entry, joined after txtOrginal.Text when sharing.
		/// </summary>
		private string Translation_Text;
		/// <summary>
		/// Parallel to Translation_Text_Body, with one entry per section. The search worker writes
		/// each header as a bold run and then searches only the body at the same index.
		/// </summary>
		private List<string> Translation_Text_Header;
		private List<string> Translation_Text_Body;
		/// <summary>
		/// Creates the page's own database model and wires the search worker's events. The worker
		/// field is initialised before this body runs, so the handlers can be attached here.
		/// </summary>
		public TranslationPage()
		{
			InitializeComponent();

			if (db == null)
			{
				db = new sqliteDBModel("DataDirectory");
			}
			workerSearch.DoWork += workerSearch_DoWork;
			workerSearch.RunWorkerCompleted += workerSearch_RunWorkerCompleted;
			workerSearch.ProgressChanged += workerSearch_ProgressChanged;
		}

		private void MainGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// Measured once at load: the container is capped 200 pixels below the grid's height
			// and does not follow later resizes.
			pnlContainer.MaxHeight = MainGrid.ActualHeight - 200;
		}

		/// <summary>
		/// Direc 0 loads the ayah in Sura_ID and Ayah_ID; btnPageNext passes 1 and btnPagePrev
		/// passes 2 to fetch a neighbour through the pagination call. Returns a negative API status
		/// on failure, 1 when translation text was shown, and 0 otherwise. Exceptions are rethrown
		/// to the caller.
		/// </summary>
		public async Task<int> fillTranslation(int Direc = 0)
		{
			try
			{
				searchType = 1;
				List<Translation_Names> objTranslation_Names = await ApiService.GetTranslationsNames();
				// DefaultIfEmpty().FirstOrDefault() yields null when no name has this ID, and the
				// member reads below then throw to the caller.
				Translation_Names objTranslation_Name = objTranslation_Names.Where(r => r.ID == ID).DefaultIfEmpty().FirstOrDefault();

				Translation_Text_Header = new List<string>();
				Translation_Text_Body = new List<string>();

				this.Dispatcher.Invoke(() =>
				{
					// The author panel is hidden only when both author fields are empty.
					if (string.IsNullOrEmpty(objTranslation_Name.Author) && string.IsNullOrEmpty(objTranslation_Name.Author_Info))
					{
						InfoPnl.Visibility = Visibility.Collapsed;
					}
					else
					{
						txtAuthor.Text = objTranslation_Name.Author;
						txtAuthor_Info.Text = objTranslation_Name.Author_Info;
					}
				});

				string strOrginal = "";
				string strTranslation = "";

				// Carried into the UI step below, where a true value switches txtTranslation to
				// left-to-right. The search worker later reads that FlowDirection to decide
				// whether to skip non-Arabic characters.
				bool Is_LTR = objTranslation_Name.Is_LTR;

				Ayah objAyah = new Ayah();
				Sura objSura = new Sura();

				Translations objTranslation = new Translations();
				if (Direc == 0)
				{
					objAyah = db.Ayahs.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID).DefaultIfEmpty().FirstOrDefault();

					var objTranslationApiData = await ApiService.GetTranslationsDetails(ID, Sura_ID, Ayah_ID);
					List<Translations> objTranslations = objTranslationApiData.TranslationsApi;
					objTranslation = objTranslations.Where(r => r.Translation_ID == ID && r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID).DefaultIfEmpty().FirstOrDefault();

					// The status is checked only after the row lookup, so a negative status still
					// returns before any ayah text is shown.
					if (objTranslationApiData.Status < 0) return objTranslationApiData.Status;
				}
				else
				{
					var objTranslationApiData = await ApiService.GetTranslationsPagination(ID, Sura_ID, Ayah_ID, Direc);
					List<Translations> objTranslations = objTranslationApiData.TranslationsApi;
					// An empty page of results returns the API status unchanged, leaving the
					// current ayah and position untouched.
					if (objTranslations.Count == 0) return objTranslationApiData.Status;

					objTranslation = objTranslations.Where(r => r.Translation_ID == ID).DefaultIfEmpty().FirstOrDefault();

					objAyah = db.Ayahs.Where(r => r.Sura_ID == objTranslation.Sura_ID && r.Ayah_ID == objTranslation.Ayah_ID).DefaultIfEmpty().FirstOrDefault();
				}

				// The page moves to the ayah the service returned, so the next paging step
				// continues from it.
				Sura_ID = objTranslation.Sura_ID;
				Ayah_ID = objTranslation.Ayah_ID;

				objSura = db.Suras.Where(r => r.Sura_ID == objTranslation.Sura_ID).DefaultIfEmpty().FirstOrDefault();

				// Heading with the Arabic sura name and ayah number, then the ayah text on the
				// next line. The same format is used by fillIrab and fillMajaz.
				strOrginal += $"سورة {objSura.Sura_Name_Ar} - آية رقم ({objAyah.Ayah_ID}) {Environment.NewLine}{objAyah.Ayah_Text}";
				strTranslation += objTranslation.Translation + Environment.NewLine;

				this.Dispatcher.Invoke(() =>
				{
					txtOrginal.Text = strOrginal;
					txtTranslation.Text = strTranslation;
					Translation_Text = strTranslation;

					// A translation is a single section with an empty header, so search results
					// show no heading above it.
					Translation_Text_Header.Add("");
					Translation_Text_Body.Add(strTranslation);

					if (Is_LTR)
						txtTranslation.FlowDirection = FlowDirection.LeftToRight;
				});

				// Sura 1 ayah 1 and sura 114 ayah 6 are the first and last ayahs of the Quran, so
				// the matching paging button is disabled there.
				if (Sura_ID == 1 && Ayah_ID == 1)
					btnPagePrev.IsEnabled = false;
				else
					btnPagePrev.IsEnabled = true;

				if (Sura_ID == 114 && Ayah_ID == 6)
					btnPageNext.IsEnabled = false;
				else
					btnPageNext.IsEnabled = true;

				if (!string.IsNullOrEmpty(strTranslation))
					return 1;
			}
			catch (Exception)
			{
				throw;
			}

			return 0;
		}

		/// <summary>
		/// Loads the irab sections for the current ayah or a neighbour, using Direc and the return
		/// values as fillTranslation does. Each section is a bold name followed by its text.
		/// </summary>
		public async Task<int> fillIrab(int Direc = 0)
		{
			try
			{
				searchType = 2;

				List<IrabApi> listIrab = new List<IrabApi>();

				if (Direc == 0)
				{
					var irabApiData = await ApiService.GetIrabDetails(Sura_ID, Ayah_ID);
					listIrab = irabApiData.irabApi;

					if (irabApiData.Status < 0) return irabApiData.Status;
				}
				else
				{
					var irabApiData = await ApiService.GetIrabPagination(Sura_ID, Ayah_ID, Direc);
					listIrab = irabApiData.irabApi;

					if (listIrab.Count > 0)
					{
						// The pagination result carries sura and ayah as strings; the first
						// section's values become the new position. int.Parse throws on a
						// non-numeric value, and that error reaches the caller.
						Sura_ID = int.Parse(listIrab[0].Sura_ID);
						Ayah_ID = int.Parse(listIrab[0].Ayah_ID);
					}
					else return irabApiData.Status;
				}

				Translation_Text_Header = new List<string>();
				Translation_Text_Body = new List<string>();

				// Setting Text to empty clears the existing inlines, so the runs added below
				// replace the previous content instead of appending to it.
				txtTranslation.Text = "";
				Translation_Text = "";

				this.Dispatcher.Invoke(() =>
				{
					InfoPnl.Visibility = Visibility.Collapsed;
					// Each section is written three times in the same shape: as inline runs (bold
					// 28 heading, size 18 body followed by three newlines), into Translation_Text
					// for sharing, and into the header and body lists, so a later search can
					// rebuild the same layout.
					for (int i = 0; i < listIrab.Count; i++)
					{
						IrabApi objIrab = listIrab[i];
						txtTranslation.Inlines.Add(new Run("* " + objIrab.Irab_Name + Environment.NewLine) { FontSize = 28, FontWeight = FontWeights.Bold });
						Translation_Text += "* " + objIrab.Irab_Name + Environment.NewLine;
						Translation_Text_Header.Add("* " + objIrab.Irab_Name + Environment.NewLine);

						txtTranslation.Inlines.Add(new Run(objIrab.Irab_Text + Environment.NewLine + Environment.NewLine + Environment.NewLine) { FontSize = 18 });
						Translation_Text += objIrab.Irab_Text + Environment.NewLine + Environment.NewLine + Environment.NewLine;
						Translation_Text_Body.Add(objIrab.Irab_Text + Environment.NewLine + Environment.NewLine + Environment.NewLine);
					}

					// Read after the loop, so the shown ayah matches the position just taken from
					// the pagination result.
					Ayah objAyah = db.Ayahs.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID).DefaultIfEmpty().FirstOrDefault();
					Sura objSura = db.Suras.Where(r => r.Sura_ID == Sura_ID).DefaultIfEmpty().FirstOrDefault();
					string strOrginal = $"سورة {objSura.Sura_Name_Ar} - آية رقم ({objAyah.Ayah_ID}) {Environment.NewLine}{objAyah.Ayah_Text}";

					txtOrginal.Text = strOrginal;
				});

				if (Sura_ID == 1 && Ayah_ID == 1)
					btnPagePrev.IsEnabled = false;
				else
					btnPagePrev.IsEnabled = true;

				if (Sura_ID == 114 && Ayah_ID == 6)
					btnPageNext.IsEnabled = false;
				else
					btnPageNext.IsEnabled = true;

				// Returns 1 only when at least one section was added. An empty list returns 0.
				if (!string.IsNullOrEmpty(Translation_Text))
					return 1;
			}
			catch (Exception)
			{
				throw;
			}

			return 0;
		}

		/// <summary>
		/// Same flow as fillIrab, but against the majaz endpoints and fields, with searchType 3.
		/// </summary>
		public async Task<int> fillMajaz(int Direc = 0)
		{
			try
			{
				searchType = 3;

				List<MajazApi> listMajaz = new List<MajazApi>();

				if (Direc == 0)
				{
					var majazApiData = await ApiService.GetMajazDetails(Sura_ID, Ayah_ID);
					listMajaz = majazApiData.majazApi;

					if (majazApiData.Status < 0) return majazApiData.Status;
				}
				else
				{
					var majazApiData = await ApiService.GetMajazPagination(Sura_ID, Ayah_ID, Direc);
					listMajaz = majazApiData.majazApi;

					if (listMajaz.Count > 0)
					{
						Sura_ID = int.Parse(listMajaz[0].Sura_ID);
						Ayah_ID = int.Parse(listMajaz[0].Ayah_ID);
					}
					else return majazApiData.Status;
				}

				Translation_Text_Header = new List<string>();
				Translation_Text_Body = new List<string>();

				txtTranslation.Text = "";
				Translation_Text = "";

				this.Dispatcher.Invoke(() =>
				{
					InfoPnl.Visibility = Visibility.Collapsed;
					for (int i = 0; i < listMajaz.Count; i++)
					{
						MajazApi objMajaz = listMajaz[i];
						txtTranslation.Inlines.Add(new Run("* " + objMajaz.Majaz_Name + Environment.NewLine) { FontSize = 28, FontWeight = FontWeights.Bold });
						Translation_Text += "* " + objMajaz.Majaz_Name + Environment.NewLine;
						Translation_Text_Header.Add("* " + objMajaz.Majaz_Name + Environment.NewLine);

						txtTranslation.Inlines.Add(new Run(objMajaz.Majaz_Text + Environment.NewLine + Environment.NewLine + Environment.NewLine) { FontSize = 18 });
						Translation_Text += objMajaz.Majaz_Text + Environment.NewLine + Environment.NewLine + Environment.NewLine;
						Translation_Text_Body.Add(objMajaz.Majaz_Text + Environment.NewLine + Environment.NewLine + Environment.NewLine);
					}

					Ayah objAyah = db.Ayahs.Where(r => r.Sura_ID == Sura_ID && r.Ayah_ID == Ayah_ID).DefaultIfEmpty().FirstOrDefault();
					Sura objSura = db.Suras.Where(r => r.Sura_ID == Sura_ID).DefaultIfEmpty().FirstOrDefault();
					string strOrginal = $"سورة {objSura.Sura_Name_Ar} - آية رقم ({objAyah.Ayah_ID}) {Environment.NewLine}{objAyah.Ayah_Text}";

					txtOrginal.Text = strOrginal;
				});

				if (Sura_ID == 1 && Ayah_ID == 1)
					btnPagePrev.IsEnabled = false;
				else
					btnPagePrev.IsEnabled = true;

				if (Sura_ID == 114 && Ayah_ID == 6)
					btnPageNext.IsEnabled = false;
				else
					btnPageNext.IsEnabled = true;

				if (!string.IsNullOrEmpty(Translation_Text))
					return 1;
			}
			catch (Exception)
			{
				throw;
			}

			return 0;
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void txtSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			try
			{
				if (e.Key == System.Windows.Input.Key.Enter)
				{
					Search();
				}
			}
			catch (Exception ex) { }
		}

		private void btnSearch_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Search();
			}
			catch (Exception ex) { }
		}

		/// <summary>
		/// Runs off the UI thread, so every control read or write goes through Dispatcher.Invoke,
		/// which blocks until the UI thread has run it. Exceptions are swallowed, and the loader is
		/// hidden in finally.
		/// </summary>
		private void workerSearch_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				this.Dispatcher.Invoke(async () =>
				{
					showLoader();
				}, System.Windows.Threading.DispatcherPriority.Background);

				Run selectedFirstSearchRun = null;
				this.Dispatcher.Invoke(async () =>
				{
					txtTranslation.Text = "";
				}, System.Windows.Threading.DispatcherPriority.Background);

				bool isMatchSearch = false;
				// Each body section is searched on its own. Ranges are indexes into that section,
				// and matches never span two sections.
				for (int countBody = 0; countBody < Translation_Text_Body.Count; countBody++)
				{
					List<int> fromIndexList = new List<int>();
					List<int> toIndexList = new List<int>();
					string Text_Copy = Translation_Text_Body[countBody];
					string searchedStr = "";
					// A left-to-right translation has no Arabic marks to step over.
					bool isLTR = false;

					// Invoke waits for the delegate, so searchedStr is read on the UI thread
					// before the length check below.
					this.Dispatcher.Invoke(async () =>
					{
						searchedStr = txtSearch.Text.Trim();
						isLTR = txtTranslation.FlowDirection == FlowDirection.LeftToRight;
					}, System.Windows.Threading.DispatcherPriority.Background);

					if (searchedStr.Length > 0)
					{
						// Example in left-to-right text: searching "ab" in "xaby" starts at i = 1,
						// matches both characters, and records the range 1 to 2.
						for (int i = 0; i < Text_Copy.Length; i++)
						{
							if (Text_Copy[i] == searchedStr[0])
							{
								bool isFoundString = false;
								int firstIndex = -1;
								int lastIndex = -1;
								int textIndex = i;
								for (int i0 = 0; i0 < searchedStr.Length; i0++)
								{
									if (searchedStr[i0] == Text_Copy[textIndex])
									{
										if (i0 == 0) firstIndex = textIndex;
										if (i0 == searchedStr.Length - 1)
										{
											// Once the last search character matches, one
											// following character that isArabicCharsOnly rejects
											// is pulled into the highlight (right-to-left text
											// only).
											if (textIndex + 1 < Text_Copy.Length)
											{
												if (!isLTR && !GeneralFunctions.isArabicCharsOnly(Text_Copy[textIndex + 1].ToString()))
													textIndex++;
											}
											lastIndex = textIndex;
											// Restarting after the match end means matches never
											// overlap. For example, "aa" in "aaa" yields only the
											// range 0 to 1.
											i = textIndex; // just for optimization
											isFoundString = true;
											break;
										}
									}
									else
									{
										// In right-to-left text, a character that
										// isArabicCharsOnly rejects is stepped over: i0 is held
										// back, so the same search character is tried again
										// against the next text character. Any other mismatch
										// ends this attempt.
										if (!isLTR && !GeneralFunctions.isArabicCharsOnly(Text_Copy[textIndex].ToString())) i0--;
										else
										{
											isFoundString = false;
											break;
										}
									}
									textIndex++;
									// If the text ends before every search character has matched,
									// isFoundString stays false and nothing is recorded.
									if (textIndex >= Text_Copy.Length) break;
								}

								if (isFoundString)
								{
									fromIndexList.Add(firstIndex);
									toIndexList.Add(lastIndex);
								}
							}
						}
					}

					this.Dispatcher.Invoke(async () =>
					{
						txtTranslation.Inlines.Add(new Run(Translation_Text_Header[countBody]) { FontSize = 28, FontWeight = FontWeights.Bold });
					}, System.Windows.Threading.DispatcherPriority.Background);

					// Start of the text not yet written. Each match writes the gap before it as a
					// plain run and the match as a highlighted run, then moves this past the
					// match.
					int lastIndexSubsring = 0;
					if (fromIndexList.Count > 0)
					{
						isMatchSearch = true;
						for (int li = 0; li < fromIndexList.Count; li++)
						{
							this.Dispatcher.Invoke(async () =>
							{
								txtTranslation.Inlines.Add(new Run(Text_Copy.Substring(lastIndexSubsring, fromIndexList[li] - lastIndexSubsring)));
							}, System.Windows.Threading.DispatcherPriority.Background);
							// Only the very first highlight across all sections is kept in
							// selectedFirstSearchRun, because it is assigned only while still
							// null.
							if (li == 0 && selectedFirstSearchRun == null)
							{
								this.Dispatcher.Invoke(async () =>
								{
									// The first highlight of all sections is kept so it can
									// be scrolled into view once all runs are added.
									selectedFirstSearchRun = new Run(Text_Copy.Substring(fromIndexList[li], toIndexList[li] - fromIndexList[li] + 1)) { Background = brushBackground };
									txtTranslation.Inlines.Add(selectedFirstSearchRun);
								}, System.Windows.Threading.DispatcherPriority.Background);
							}
							else
							{
								this.Dispatcher.Invoke(async () =>
								{
									txtTranslation.Inlines.Add(new Run(Text_Copy.Substring(fromIndexList[li], toIndexList[li] - fromIndexList[li] + 1)) { Background = brushBackground });
								}, System.Windows.Threading.DispatcherPriority.Background);
							}
							// Example: for ranges 1 to 2 in "xaby", this becomes 3, so the tail
							// run starts at "y".
							lastIndexSubsring = toIndexList[li] + 1;
						}
					}
					this.Dispatcher.Invoke(async () =>
					{
						txtTranslation.Inlines.Add(new Run(Text_Copy.Substring(lastIndexSubsring, Text_Copy.Length - lastIndexSubsring-1)));
					}, System.Windows.Threading.DispatcherPriority.Background);
				}

				// The box is re-read here. An empty search shows a prompt; otherwise a run with no
				// matches in any section shows a no-result message.
				this.Dispatcher.Invoke(async () =>
				{
					if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
					{
						MessageBox.Show("الرجاء إدخال كلمة البحث", "تنبية", MessageBoxButton.OK);
					}
					else if (!isMatchSearch)
					{
						MessageBox.Show("نرجو المعدرة! لا نتائج بحث!", "تنبية", MessageBoxButton.OK);
					}

					// DoEvents lets pending layout run first, so the run has a position when it is
					// scrolled into view.
					if (selectedFirstSearchRun != null)
					{
						DoEvents();
						selectedFirstSearchRun.BringIntoView();
					}
				}, System.Windows.Threading.DispatcherPriority.Background);
			}
			catch (Exception ex) { }
			finally
			{
				this.Dispatcher.Invoke(async () =>
				{
					hideLoader();
				}, System.Windows.Threading.DispatcherPriority.Background);
			}
		}

		private void workerSearch_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{

		}

		private void workerSearch_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{

		}

		private readonly BackgroundWorker workerSearch = new BackgroundWorker();
		/// <summary>
		/// RunWorkerAsync throws while the worker is still busy; the empty catch means a second
		/// search request during a running one is ignored.
		/// </summary>
		private void Search()
		{
			try
			{
				workerSearch.RunWorkerAsync();
			}
			catch (Exception ex) { }
		}

		/// <summary>
		/// Repeats the last fill method with direction 2. A negative status points to a connection
		/// problem and gets its own message. Any exception is logged and a general error is shown.
		/// The loader is hidden in every case.
		/// </summary>
		private async void btnPagePrev_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				showLoader();

				int status = 0;
				if (searchType == 1) status = await fillTranslation(2);
				else if (searchType == 2) status = await fillIrab(2);
				else if (searchType == 3) status = await fillMajaz(2);
				if (status < 0)
					MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما، يرجى التأكد من الإتصال بالإنترنت والمحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
			}
			catch (Exception ex)
			{
				Settings.setLog("TranslationPage btnPagePrev_Click", ex, Settings.LogTypes.ERROR);
				MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
			}
			finally
			{
				hideLoader();
			}
		}

		/// <summary>
		/// Same as btnPagePrev_Click, with direction 1.
		/// </summary>
		private async void btnPageNext_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				showLoader();

				int status = 0;
				if (searchType == 1) status = await fillTranslation(1);
				else if (searchType == 2) status = await fillIrab(1);
				else if (searchType == 3) status = await fillMajaz(1);
				if (status < 0)
					MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما، يرجى التأكد من الإتصال بالإنترنت والمحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
			}
			catch (Exception ex)
			{
				Settings.setLog("TranslationPage btnPageNext_Click", ex, Settings.LogTypes.ERROR);
				MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
			}
			finally
			{
				hideLoader();
			}
		}

		private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
		{
			// Switches the touch keyboard to Arabic each time the search box gains focus; failures
			// are ignored.
			try
			{
				Utilities.TouchKeyboardProvider objTouch = new Utilities.TouchKeyboardProvider();
				objTouch.ChangeLanguageToArabic();
			}
			catch (Exception ex) { }
		}

		/// <summary>
		/// Invokes an empty delegate at Background priority on the application dispatcher and
		/// waits, so work queued at higher priority, such as layout and rendering, runs first.
		/// </summary>
		public static void DoEvents()
		{
			System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
		}

		private MainWindow getMainWindow()
		{
			// The program's main window, also when the page is shown in a window of its own.
			return (MainWindow)System.Windows.Application.Current.MainWindow;
		}

		private void showLoader()
		{
			this.Dispatcher.Invoke(() =>
			{
				getMainWindow().showLoader(true);
			}, System.Windows.Threading.DispatcherPriority.Background);
		}
		/// <summary>
		/// Unlike showLoader, failures here are swallowed, because this is called from finally
		/// blocks where an exception would hide the original outcome.
		/// </summary>
		private void hideLoader()
		{
			this.Dispatcher.Invoke(() =>
			{
				try { getMainWindow().showLoader(false); }
				catch (Exception ex) { }
			}, System.Windows.Threading.DispatcherPriority.Background);
		}

		/// <summary>
		/// Builds a share link from the current Sura_ID and Ayah_ID for irab and majaz.
		/// Translations and an unset searchType give an empty link.
		/// </summary>
		private string getUrl()
		{
			string strUrl = "";
			if (searchType == 1)
				strUrl = "";
			else if (searchType == 2)
				strUrl = "https://www.quran-site.example/irab/sura" + Sura_ID + "/aya" + Ayah_ID;
			else if (searchType == 3)
				strUrl = "https://www.quran-site.example/majaz/sura" + Sura_ID + "/aya" + Ayah_ID;
			return strUrl;
		}

		/// <summary>
		/// Shares the heading and ayah from txtOrginal followed by the full entry text, not the
		/// highlighted search view.
		/// </summary>
		private void btnFacebook_Click(object sender, RoutedEventArgs e)
		{
			MainWindow mainWind = getMainWindow();
			mainWind.openSharePage(getUrl(), txtOrginal.Text + Environment.NewLine + Translation_Text, (int)Settings.ShareTpyeFlag.FACEBOOK);
		}

		/// <summary>
		/// Same content as the Facebook share, with the Twitter share flag.
		/// </summary>
		private void btTwitter_Click(object sender, RoutedEventArgs e)
		{
			MainWindow mainWind = getMainWindow();
			mainWind.openSharePage(getUrl(), txtOrginal.Text + Environment.NewLine + Translation_Text, (int)Settings.ShareTpyeFlag.TWITTER);
		}
	}
}
