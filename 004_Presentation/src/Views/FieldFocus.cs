using System.Windows;
using System.Windows.Data;

namespace Presentation.Views
{
    /// <summary>
    /// Puts the focus on the field a view model names (a box name such as "TxtAlias"): the page's box of
    /// that name, else the box bound to the property the name stands for ("Alias"), else the fallback.
    /// </summary>
    internal static class FieldFocus
    {
        public static void To(FrameworkElement page, string field, UIElement fallback)
        {
            var box = page.FindName(field ?? "") as UIElement ?? bound(page, propertyOf(field ?? ""));
            (box ?? fallback)?.Focus();
        }

        private static string propertyOf(string field)
        {
            foreach (string prefix in new[] { "Txt", "Cmb", "Lst", "Tgl", "Chk" })
                if (field.StartsWith(prefix) && field.Length > prefix.Length) return field.Substring(prefix.Length);
            return field;
        }

        private static UIElement bound(DependencyObject parent, string path)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (!(child is DependencyObject d)) continue;
                if (d is UIElement el)
                {
                    var values = d.GetLocalValueEnumerator();
                    while (values.MoveNext())
                        if (BindingOperations.GetBinding(d, values.Current.Property)?.Path?.Path == path && el.Focusable) return el;
                }
                var found = bound(d, path);
                if (found != null) return found;
            }
            return null;
        }
    }
}
