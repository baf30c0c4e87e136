/*
 * Attached property for a Frame that, while true, makes the Page shown in it transparent so the
 * frame's surroundings show through. Setting it true subscribes to LoadCompleted and
 * DataContextChanged and clears the current page at once; setting it false unsubscribes, but pages
 * already made transparent stay that way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Presentation.Helpers
{
    public static class PopupFrameBehavior
    {
        public static readonly DependencyProperty ClearPageBackgroundProperty =
            DependencyProperty.RegisterAttached(
                "ClearPageBackground", typeof(bool), typeof(PopupFrameBehavior),
                new PropertyMetadata(false, OnClearPageBackgroundChanged));

        public static bool GetClearPageBackground(DependencyObject obj) =>
            (bool)obj.GetValue(ClearPageBackgroundProperty);

        public static void SetClearPageBackground(DependencyObject obj, bool value) =>
            obj.SetValue(ClearPageBackgroundProperty, value);

        private static void OnClearPageBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Frame frame) return;

            if ((bool)e.NewValue)
            {
                // Both events re-run the clearing, so a Page that arrives through navigation or is
                // present after a DataContext change is also made transparent.
                frame.LoadCompleted += Frame_LoadCompleted;
                frame.DataContextChanged += Frame_DataContextChanged;
                // Covers a page loaded before the property was set, which the handlers subscribed
                // above would not see.
                ClearCurrentPageBackground(frame);
            }
            else
            {
                frame.LoadCompleted -= Frame_LoadCompleted;
                frame.DataContextChanged -= Frame_DataContextChanged;
            }
        }

        private static void Frame_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (sender is Frame frame) ClearCurrentPageBackground(frame);
        }

        private static void Frame_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is Frame frame) ClearCurrentPageBackground(frame);
        }

        private static void ClearCurrentPageBackground(Frame frame)
        {
            // Content that is not a Page, including null, is left untouched.
            if (frame.Content is Page page) page.Background = Brushes.Transparent;
        }
    }

}
