/*
 * Lets the user add, edit or delete one memory note tied to a sura and ayah range, stored through
 * an Entity Framework model of the user database. The host sets ID, Sura_ID, Ayah_ID and
 * Ayah_ID_TO, and for an existing note then calls PreviewEditMode, which swaps the buttons and
 * fills the text boxes from the long-lived dbUser context. Saves first require a non-blank title
 * and description. Each write goes through a fresh short-lived context, sets isChangedData and
 * closes the enclosing MetroWindow, and any exception shows an error box instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using QuranApp.Utilities;
using QuranApp.sqliteModal;
using System.Windows.Input;
using NAudio.Wave;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;


namespace QuranApp.Pages
{
	public partial class MemoryPage : Page
	{
		#region Private
		/// <summary>
		/// Long-lived context used only for reads: the edit-mode prefill and the row fetched before
		/// an update.
		/// </summary>
		private sqliteModal.sqliteDBModel dbUser;
		#endregion
		#region Public
		public int ID { get; set; }
		public int Sura_ID { get; set; }
		public int Ayah_ID { get; set; }
		public int Ayah_ID_TO { get; set; }
		/// <summary>
		/// Set true just before the host window closes after a successful insert, update or delete,
		/// so code holding the page can tell whether the stored notes changed.
		/// </summary>
		public bool isChangedData = false;
		#endregion

		public MemoryPage()
		{
			InitializeComponent();

			// dbUser is always null at this point, so the read context is always opened on
			// construction.
			if (dbUser == null)
			{
				dbUser = new sqliteModal.sqliteDBModel("DataDirectoryUser");
			}
			txtTitle.Focus();
		}
		public void PreviewEditMode()
		{
			try
			{
				BtnSave.Visibility = Visibility.Collapsed;
				BtnSaveEdit.Visibility = Visibility.Visible;
				BtnDelete.Visibility = Visibility.Visible;


				// DefaultIfEmpty then FirstOrDefault yields null when no row has this ID. The next
				// line then throws and the empty catch leaves the boxes as they were, so ID must
				// be set before this call.
				var item = dbUser.Memories.Where(r => r.ID == ID).DefaultIfEmpty().FirstOrDefault();
				this.txtTitle.Text = item.Title;
				this.txtDescription.Text = item.Description;
				txtTitle.Focus();
				txtTitle.CaretIndex = txtTitle.Text.Length;
				

			}
			catch (Exception)
			{

			}
		}

		#region private Events

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{

		}
		private void BtnSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var mySettings = new MetroDialogSettings()
				{
					AffirmativeButtonText = "إغلاق",
					AnimateShow = true,
					AnimateHide = false
				};

				// Trim makes a title of only spaces count as empty: "   " has a trimmed length of
				// 0 and stops the save.
				if (txtTitle.Text.Trim().Length == 0)
				{
					MessageBox.Show("نرجو المعدرة، يرجى إدخال العنوان!", "تنبية", MessageBoxButton.OK);
					return;
				}
				if (txtDescription.Text.Trim().Length == 0)
				{
					MessageBox.Show("نرجو المعدرة، يرجى إدخال الوصف!", "تنبية", MessageBoxButton.OK);
					return;
				}

				var newMemo = new Memories
				{
					Sura_ID = this.Sura_ID,
					Ayah_ID = this.Ayah_ID,
					Ayah_ID_TO = this.Ayah_ID_TO,
					Title = this.txtTitle.Text,
					Description = this.txtDescription.Text ,
					Create_Date = DateTime.Now

				};

				// The context is disposed right after SaveChanges, by which point the generated
				// key has been written back into newMemo.ID.
				using (var context = new sqliteModal.sqliteDBModel("DataDirectoryUser"))
				{
					context.Memories.Add(newMemo);
					context.SaveChanges();
					int memoryId = newMemo.ID;
				}

				BtnSave.Visibility = Visibility.Collapsed;

				isChangedData = true;
				// Walks up from the page to its hosting MetroWindow; closing it ends the dialog.
				TreeHelper.TryFindParent<MetroWindow>(this).Close();
			}
			catch (Exception)
			{
				var mySettings = new MetroDialogSettings()
				{
					AffirmativeButtonText = "إغلاق",
					AnimateShow = true,
					AnimateHide = false
				};

				MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
				return;
			}
		}
		private void BtnSaveEdit_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var mySettings = new MetroDialogSettings()
				{
					AffirmativeButtonText = "إغلاق",
					AnimateShow = true,
					AnimateHide = false
				};

				if (txtTitle.Text.Trim().Length == 0)
				{
					MessageBox.Show("نرجو المعدرة، يرجى إدخال العنوان!", "تنبية", MessageBoxButton.OK);
					return;
				}
				if (txtDescription.Text.Trim().Length == 0)
				{
					MessageBox.Show("نرجو المعدرة، يرجى إدخال الوصف!", "تنبية", MessageBoxButton.OK);
					return;
				}
				// The row is read through dbUser and then attached to a separate fresh context
				// below for the write.
				var updateObj = dbUser.Memories.Where(r => r.ID == ID).DefaultIfEmpty().FirstOrDefault();
				updateObj.Title = this.txtTitle.Text;
				updateObj.Description = this.txtDescription.Text;

				using (var context = new sqliteModal.sqliteDBModel("DataDirectoryUser"))
				{
					context.Memories.Attach(updateObj);

					// Marking the entity Modified makes SaveChanges write every mapped column of
					// the row, not only the two edited ones.
					context.Entry(updateObj).State = System.Data.Entity.EntityState.Modified;

					context.SaveChanges();

				}
				isChangedData = true;
				TreeHelper.TryFindParent<MetroWindow>(this).Close();
			}
			catch (Exception)
			{
				var mySettings = new MetroDialogSettings()
				{
					AffirmativeButtonText = "إغلاق",
					AnimateShow = true,
					AnimateHide = false
				};

				MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
				return;
			}
		}
		private async void BtnDelete_Click(object sender, RoutedEventArgs e)
		{

			try
			{

				var mySettings = new MetroDialogSettings()
				{
					AffirmativeButtonText = "نعم",
					NegativeButtonText = "لا"
				};

				// Nothing is written unless the user answers Yes; otherwise the window stays open.
				if (MessageBox.Show("هل أنت متأكد من الحذف؟", "تنبية", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					// Only the key matters here: attaching a stub carrying ID and then removing it
					// makes SaveChanges delete by key without loading the row first.
					var delObj = new Memories
					{
						ID=this.ID,
						Sura_ID = this.Sura_ID,
						Ayah_ID =this.Ayah_ID,
						Title = this.txtTitle.Text,
						Description = this.txtDescription.Text
					};

					using (var context = new sqliteModal.sqliteDBModel("DataDirectoryUser"))
					{
						context.Memories.Attach(delObj);
						context.Memories.Remove(delObj);
						context.SaveChanges();
					}

					isChangedData = true;
					TreeHelper.TryFindParent<MetroWindow>(this).Close();
				}


			}
			catch (Exception)
			{


				var mySettings = new MetroDialogSettings()
				{
					AffirmativeButtonText = "إغلاق",
					AnimateShow = true,
					AnimateHide = false
				};

				MessageBox.Show("نرجو المعدرة! لقد حصل خطأ ما،يرجى المحاولة مرة اخرى!", "خطأ!", MessageBoxButton.OK);
				return;
			}

		}
		#endregion

		#region Touch Keyboard
		/// <summary>
		/// Switches the touch keyboard to Arabic each time a text box gains focus; any failure is
		/// ignored so focusing still goes ahead.
		/// </summary>
		private void txt_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				TouchKeyboardProvider touchKeyboard = new TouchKeyboardProvider();
				touchKeyboard.ChangeLanguageToArabic();
			}
			catch (Exception)
			{

			}
		}
		#endregion

	}
}
