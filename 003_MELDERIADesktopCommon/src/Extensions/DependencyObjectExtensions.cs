using System.Windows;
using System.Windows.Media;

namespace MELDERIA.Desktop.Common.Extensions;

public static class DependencyObjectExtensions
{
    /// <summary>
    /// Depth-first search of the visual tree below the element for the first child of type T.
    /// </summary>
    public static T GetChildOfType<T>(this DependencyObject element) where T : DependencyObject
    {
        if (element == null) return null;
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var child = VisualTreeHelper.GetChild(element, i);
            var result = child as T ?? child.GetChildOfType<T>();
            if (result != null) return result;
        }
        return null;
    }
}
