/*
 * Shows the data grid's selected ayah rows in txtSelectedAyah with search matches in red, and adds
 * up their letter counts in SelectionRowsletterCountSearch. A simple search scans the joined
 * selection text one character at a time. A root search looks up db.Ayah_Words and colors whole
 * words. The SelectionChanged handler only sets isChangeSelectionGrid. The mouse-up and key-up
 * handlers call CalcLettersDuplicatesSearch when that flag is set and then clear it, so the work
 * runs once per click or key release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QuranApp.Entities;
using QuranApp.sqliteModal;
using QuranApp.Utilities;
using MahApps.Metro;
using MahApps.Metro.Controls;
using static QuranApp.Utilities.Settings;

using Microsoft.Win32;

namespace QuranApp.Pages
{
	public partial class MainPage : Page
	{
		private void fillSelectionRows()
		{
			try
			{
				SelectionRowsletterCountSearch = 0;
				string selectionStr = "";
				for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
				{
					SurahAyahTemp SurahAyahObj_ = (SurahAyahTemp)dataGrid.SelectedItems[i];
					selectionStr += SurahAyahObj_.Ayah_Text.ToString() + Environment.NewLine;
					SelectionRowsletterCountSearch += SurahAyahObj_.Ayah_Letter_Count;
				}
				// With nothing selected, reading item 0 throws, the catch at the end logs it, and
				// the text box is left as it was.
				SurahAyahTemp SurahAyahObj = (SurahAyahTemp)dataGrid.SelectedItems[0];

				if (_searchedType == (int)GeneralFunctions.PageSearchType.Simple)
				{
					#region
					List<int> lstStart = new List<int>();
					List<int> lstEnd = new List<int>();
					if (_searchedStr.Length > 0)
					{
						int pos = 0;
						for (int i = 0; i < selectionStr.Length; i++)
						{
							// pos is never changed, so a match attempt only starts where the
							// character equals the first search character.
							if (selectionStr[i] == _searchedStr[pos])
							{
								bool found = false;
								int startPos = -1, endPos = -1;
								int s = i;
								for (int j = 0; j < _searchedStr.Length; j++)
								{
									if (_searchedStr[j] == selectionStr[s])
									{
										if (j == 0)
											startPos = s;
										if (j == _searchedStr.Length - 1)
										{
											// Once the last search character matches, one
											// following character that isCharsArabicOnly rejects
											// is also included in the red range.
											if (s + 1 < selectionStr.Length)
											{
												if (!GeneralFunctions.isArabicCharsOnly(selectionStr[s + 1].ToString()))
													s++;
											}
											endPos = s;
											// Moving i to the match end makes the outer loop's
											// increment continue after it, so matches never
											// overlap.
											i = s;
											found = true;
											break;
										}
									}
									else
									{
										// A character that isArabicCharsOnly rejects is stepped
										// over by holding j back, so a match may span such
										// characters. An Arabic mismatch ends the attempt.
										if (!GeneralFunctions.isArabicCharsOnly(selectionStr[s].ToString()))
										{
											j--;
										}
										else
										{
											found = false;
											break;
										}
									}
									s++;
									if (s >= selectionStr.Length)
										break;
								}
								if (found)
								{
									lstStart.Add(startPos);
									lstEnd.Add(endPos);
								}
							}
						}
					}
					Paragraph pSelection = new Paragraph();
					int curPos = 0;
					if (lstStart.Count > 0)
					{
						for (int i = 0; i < lstStart.Count; i++)
						{
							// Text between matches becomes a plain run. For example, a match at
							// positions 3 to 5 with curPos 0 gives a plain Substring(0,3), a red
							// Substring(3,3), and then curPos 6.
							pSelection.Inlines.Add(new Run(selectionStr.Substring(curPos, lstStart[i] - curPos)));
							pSelection.Inlines.Add(new Run(selectionStr.Substring(lstStart[i], lstEnd[i] - lstStart[i] + 1))
							{
								Foreground = Brushes.Red
							});
							curPos = lstEnd[i] + 1;
						}
					}
					// Subtracting 1 leaves out the last character of the text, which belongs to
					// the final Environment.NewLine.
					pSelection.Inlines.Add(new Run(selectionStr.Substring(curPos, selectionStr.Length - curPos - 1)));
					txtSelectedAyah.Document.Blocks.Clear();
					txtSelectedAyah.Document.Blocks.Add(pSelection);
					#endregion
				}
				else if (_searchedType == (int)GeneralFunctions.PageSearchType.Roots)
				{
					#region
					Paragraph pSelection = new Paragraph();
					for (int selectionPos = 0; selectionPos < dataGrid.SelectedItems.Count; selectionPos++)
					{
						SurahAyahTemp SurahAyahObj_ = (SurahAyahTemp)dataGrid.SelectedItems[selectionPos];
						selectionStr = SurahAyahObj_.Ayah_Text.ToString() + Environment.NewLine;
						string searchStrStart = _searchedStr.Trim();
						string searchStrEnd = _searchedStr.Trim();
						// Character code 1610 is the Arabic yeh. Swapping a leading or trailing
						// yeh for alef maksura lets roots spelled either way match.
						if(searchStrStart.Trim().Length > 0 && searchStrStart[0] == 1610)
							searchStrStart = "ى" + searchStrStart.Substring(1);
						if(searchStrEnd.Trim().Length > 0 && searchStrEnd[searchStrEnd.Trim().Length - 1] == 1610)
							searchStrEnd = searchStrEnd.Remove(searchStrEnd.Trim().Length - 1) + "ى";
						 

						// Fetches this ayah's words whose Word_Root_2 contains the original search
						// string or either swapped form.
						var Ayah_Words = db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID && (r.Word_Root_2.Contains(_searchedStr) || r.Word_Root_2.Contains(searchStrStart) || r.Word_Root_2.Contains(searchStrEnd)))
						.Select(r => new
						{
							r.Ayah_ID,
							r.Sura_ID,
							r.Word_ID,
							r.Word_Text,
							r.Word_Text_2
						}).ToList();

						string[] ayaWords = selectionStr.Split(' ');

						var Word_ID_Min = db.Ayah_Words.Where(r => r.Sura_ID == SurahAyahObj_.Sura_ID && r.Ayah_ID == SurahAyahObj_.Ayah_ID).Min(r => r.Word_ID);

						for (int i = 0; i < ayaWords.Length; i++)
						{
							bool found = false;
							for (int j = 0; j < Ayah_Words.Count(); j++)
							{
								// Newline characters are removed before comparing, so the last
								// word of an ayah can still match. Each word is written back with
								// a trailing space whether or not it is colored.
								if (ayaWords[i].Replace("\r","").Replace("\n","").Trim() == Ayah_Words[j].Word_Text.Trim())
								{
									found = true;
									pSelection.Inlines.Add(new Run(ayaWords[i] + " ")
									{
										Foreground = Brushes.Red
									});
									break;
								}
							}
							if (!found)
							{
								pSelection.Inlines.Add(new Run(ayaWords[i] + " "));
							}
						}
					}
					txtSelectedAyah.Document.Blocks.Clear();
					txtSelectedAyah.Document.Blocks.Add(pSelection);
					#endregion
				}
			}
			catch (Exception ex)
			{
				setLog("MainPage fillSelectionRows", ex, LogTypes.ERROR);
			}
		}

		private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// This only marks the change. Recalculation waits for the mouse-up or key-up handlers.
			isChangeSelectionGrid = true;
		}

		private void dataGrid_MouseUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (isChangeSelectionGrid)
				{
					CalcLettersDuplicatesSearch();
				}
			}
			catch (Exception ex)
			{
			  setLog("MainPage dataGrid_MouseUp", ex, LogTypes.ERROR);
			}
			// The flag is cleared even when recalculation throws, so a failed recalculation is not
			// retried until the selection changes again.
			isChangeSelectionGrid = false;
		}

		private void dataGrid_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if (isChangeSelectionGrid)
				{
					CalcLettersDuplicatesSearch();
				}
			}
			catch (Exception ex)
			{
				 setLog("MainPage dataGrid_KeyUp", ex, LogTypes.ERROR);
			}
			isChangeSelectionGrid = false;
		}
	}
}
