// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A TabControl whose MetroTabItems can be closed: TabItemClosingEvent is raised first, and
    /// the tab is removed unless a handler cancels.
    /// </summary>
    public abstract class BaseMetroTabControl : TabControl
    {
        public delegate void TabItemClosingEventHandler(object sender, TabItemClosingEventArgs e);

        public event TabItemClosingEventHandler TabItemClosingEvent;

        internal void CloseItem(MetroTabItem item)
        {
            var args = new TabItemClosingEventArgs(item);
            TabItemClosingEvent?.Invoke(this, args);
            if (!args.Cancel)
                Items.Remove(item);
        }

        public class TabItemClosingEventArgs : CancelEventArgs
        {
            internal TabItemClosingEventArgs(MetroTabItem item)
            {
                ClosingTabItem = item;
            }

            public MetroTabItem ClosingTabItem { get; private set; }
        }
    }

    /// <summary>
    /// Fades the newly selected tab's content in.
    /// </summary>
    public class MetroAnimatedTabControl : BaseMetroTabControl
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var content = (SelectedItem as TabItem)?.Content as UIElement;
            if (content != null)
                content.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(250)));
        }
    }

    /// <summary>
    /// A TabItem whose header carries a close button while CloseButtonEnabled is true.
    /// </summary>
    public class MetroTabItem : TabItem
    {
        public static readonly DependencyProperty CloseButtonEnabledProperty =
            DependencyProperty.Register("CloseButtonEnabled", typeof(bool), typeof(MetroTabItem), new PropertyMetadata(false));

        /// <summary>
        /// The value that goes with closing this tab (QuranApp binds it to the Header).
        /// </summary>
        public static readonly DependencyProperty CloseTabCommandParameterProperty =
            DependencyProperty.Register("CloseTabCommandParameter", typeof(object), typeof(MetroTabItem), new PropertyMetadata(null));

        private static readonly DataTemplate HeaderWithCloseButton = CreateHeaderTemplate();

        public MetroTabItem()
        {
            // The close button lives in the header template here, so a HeaderTemplate set by a
            // caller or a style drops it; MahApps keeps the close button in the tab's control
            // template instead.
            HeaderTemplate = HeaderWithCloseButton;
        }

        public bool CloseButtonEnabled
        {
            get { return (bool)GetValue(CloseButtonEnabledProperty); }
            set { SetValue(CloseButtonEnabledProperty, value); }
        }

        private static DataTemplate CreateHeaderTemplate()
        {
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetBinding(ContentPresenter.ContentProperty, new Binding());
            header.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

            var close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(ContentProperty, "×");
            close.SetValue(MarginProperty, new Thickness(6, 0, 0, 0));
            close.SetValue(PaddingProperty, new Thickness(4, 0, 4, 0));
            close.SetBinding(VisibilityProperty, new Binding("CloseButtonEnabled")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MetroTabItem), 1),
                Converter = new BooleanToVisibilityConverter()
            });
            close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(CloseButton_Click));

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(header);
            panel.AppendChild(close);

            var template = new DataTemplate { VisualTree = panel };
            template.Seal();
            return template;
        }

        private static void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var item = ((DependencyObject)sender).TryFindParent<MetroTabItem>();
            var tabControl = ItemsControl.ItemsControlFromItemContainer(item) as BaseMetroTabControl;
            if (tabControl != null)
                tabControl.CloseItem(item);
            e.Handled = true;
        }
    }
}
