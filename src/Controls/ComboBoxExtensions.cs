using System.Windows.Controls;
using System.Windows.Input;

namespace QuranApp.Controls
{
    public static class ComboBoxExtensions
    {
        /// <summary>
        /// Lets the user type in the combo box: the first item whose text starts with the typed
        /// text is selected (the editable combo box's own text search). Enter closes the list and
        /// moves to next when there is one.
        /// </summary>
        public static void MakeComboBoxSearchable(this ComboBox target, ComboBox next = null)
        {
            target.IsEditable = true;
            target.IsTextSearchEnabled = true;
            target.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    target.IsDropDownOpen = false;
                    if (next != null)
                    {
                        next.Focus();
                        e.Handled = true;
                    }
                }
            };
        }
    }
}
