// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System.Windows.Markup;

// Lets XAML name the controls as xmlns:Controls="http://metro.mahapps.com/winfx/xaml/controls".
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
