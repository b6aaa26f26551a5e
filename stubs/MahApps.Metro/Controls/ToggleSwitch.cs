// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// An on/off switch: a click toggles IsChecked (bool?) and raises Checked or Unchecked, as a
    /// stock CheckBox does.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
    }
}
