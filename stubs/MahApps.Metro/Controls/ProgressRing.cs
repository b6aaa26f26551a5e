// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A spinning dashed ring, shown while IsActive is true.
    /// </summary>
    public class ProgressRing : UserControl
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(false, OnIsActiveChanged));

        public ProgressRing()
        {
            Visibility = Visibility.Collapsed;
            var spin = new RotateTransform();
            var turn = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1.2)) { RepeatBehavior = RepeatBehavior.Forever };
            Content = new Ellipse
            {
                Width = 40,
                Height = 40,
                Stroke = SystemColors.HighlightBrush,
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection { 4, 2 },
                RenderTransform = spin,
                RenderTransformOrigin = new Point(0.5, 0.5)
            };
            // The ring only turns while it can be seen.
            IsVisibleChanged += (s, e) => spin.BeginAnimation(RotateTransform.AngleProperty, IsVisible ? turn : null);
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
