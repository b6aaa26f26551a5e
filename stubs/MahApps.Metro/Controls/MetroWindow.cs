// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A Window that shows its RightWindowCommands in a row at the top right, above its content,
    /// and draws its border with GlowBrush.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty GlowBrushProperty =
            DependencyProperty.Register("GlowBrush", typeof(Brush), typeof(MetroWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty RightWindowCommandsProperty =
            DependencyProperty.Register("RightWindowCommands", typeof(WindowCommands), typeof(MetroWindow),
                new PropertyMetadata(null, OnRightWindowCommandsChanged));

        private static readonly ControlTemplate WindowTemplate = CreateTemplate();

        public MetroWindow()
        {
            Template = WindowTemplate;
        }

        public Brush GlowBrush
        {
            get { return (Brush)GetValue(GlowBrushProperty); }
            set { SetValue(GlowBrushProperty, value); }
        }

        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        /// <summary>
        /// The commands join the window's logical tree, so names and resources inside them resolve
        /// through the window.
        /// </summary>
        private static void OnRightWindowCommandsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (MetroWindow)d;
            if (e.OldValue != null)
                window.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null)
                window.AddLogicalChild(e.NewValue);
        }

        private static ControlTemplate CreateTemplate()
        {
            var commands = new FrameworkElementFactory(typeof(ContentPresenter));
            commands.SetValue(DockPanel.DockProperty, Dock.Top);
            commands.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            commands.SetBinding(ContentPresenter.ContentProperty, FromWindow(RightWindowCommandsProperty));

            var content = new FrameworkElementFactory(typeof(AdornerDecorator));
            content.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(commands);
            dock.AppendChild(content);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, FromWindow(BackgroundProperty));
            border.SetBinding(Border.BorderBrushProperty, FromWindow(GlowBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.AppendChild(dock);

            var template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = border };
            template.Seal();
            return template;
        }

        private static Binding FromWindow(DependencyProperty property)
        {
            return new Binding { Path = new PropertyPath(property), RelativeSource = RelativeSource.TemplatedParent };
        }
    }

    /// <summary>
    /// The row of commands a MetroWindow shows: its items side by side, each in a ContentControlEx.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        static WindowCommands()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(WindowCommands), new FrameworkPropertyMetadata(template));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ContentControlEx;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ContentControlEx();
        }
    }

    /// <summary>
    /// The container WindowCommands puts around each of its items.
    /// </summary>
    public class ContentControlEx : ContentControl
    {
    }
}
