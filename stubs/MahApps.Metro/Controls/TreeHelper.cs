// Stand-in for MahApps.Metro 1.x (not served by any registry here), written from QuranApp's callers.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Walks the visual and logical trees of WPF elements.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// The nearest ancestor of type T (visual parent first, else logical parent), or null.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);
            while (parent != null && !(parent is T))
                parent = GetParent(parent);
            return parent as T;
        }

        /// <summary>
        /// Every descendant of type T, depth first. Unless forced to the visual tree, an element's
        /// logical children are followed, and its visual children only when it has no logical ones.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source, bool useVisualTree = false) where T : DependencyObject
        {
            foreach (DependencyObject child in GetChildren(source, useVisualTree))
            {
                var match = child as T;
                if (match != null)
                    yield return match;
                foreach (T descendant in FindChildren<T>(child, useVisualTree))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The first descendant in the visual tree of type T whose Name is childName, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            return FindChildren<T>(parent, true).FirstOrDefault(child => (child as FrameworkElement)?.Name == childName);
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            DependencyObject parent = null;
            if (child is ContentElement)
                parent = ContentOperations.GetParent((ContentElement)child);
            else if (child is Visual || child is Visual3D)
                parent = VisualTreeHelper.GetParent(child);
            return parent ?? LogicalTreeHelper.GetParent(child);
        }

        private static List<DependencyObject> GetChildren(DependencyObject parent, bool useVisualTree)
        {
            if (!useVisualTree)
            {
                List<DependencyObject> logical = LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>().ToList();
                if (logical.Count > 0)
                    return logical;
            }
            var visual = new List<DependencyObject>();
            if (parent is Visual || parent is Visual3D)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                    visual.Add(VisualTreeHelper.GetChild(parent, i));
            }
            return visual;
        }
    }
}
