/*
 * Contract for a named module that exposes a UserControl and can be deactivated.
 */
using System.Windows.Controls;

namespace QuranApp.Utilities.SoundsControl
{
    public interface IModule
    {
        string Name { get; }

        UserControl UserInterface { get; }

        void Deactivate();
    }
}
