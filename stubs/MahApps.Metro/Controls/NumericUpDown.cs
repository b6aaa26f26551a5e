// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A number box with + and - buttons. Value is null when empty, and each change raises
    /// ValueChanged. No caller sets bounds, so none are kept.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TextBox text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged;

        public NumericUpDown()
        {
            var up = new RepeatButton { Content = "+", Width = 22 };
            var down = new RepeatButton { Content = "-", Width = 22 };
            up.Click += (s, e) => Value = (Value ?? 0) + 1;
            down.Click += (s, e) => Value = (Value ?? 0) - 1;
            text.LostFocus += (s, e) => ReadText();
            text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    ReadText();
            };

            var panel = new DockPanel();
            DockPanel.SetDock(up, Dock.Right);
            DockPanel.SetDock(down, Dock.Right);
            panel.Children.Add(up);
            panel.Children.Add(down);
            panel.Children.Add(text);
            Content = panel;
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Takes the typed number; text that is not a number is replaced by the current value.
        /// </summary>
        private void ReadText()
        {
            double number;
            if (text.Text.Trim().Length == 0)
                Value = null;
            else if (double.TryParse(text.Text, out number))
                Value = number;
            ShowValue();
        }

        private void ShowValue()
        {
            text.Text = Value.HasValue ? Value.Value.ToString() : "";
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericUpDown)d;
            box.ShowValue();
            box.ValueChanged?.Invoke(box, new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, (double?)e.NewValue));
        }
    }
}
