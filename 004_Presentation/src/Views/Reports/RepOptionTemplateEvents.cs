// Joins the event handlers of the report option templates of frmRepOptions
// to the view. frmRepOptions' generated style connector
// (frmRepOptions.StyleConnector, IStyleConnector.Connect with connection ids 1-10) is kept apart from its XAML; the
// frmRepOptions.xaml names each template element's connection id with ConnectionId, and
// this helper hands the element to that Connect once, when it first loads. LoadedHandler names a
// handler of the view that runs on the element's Loaded event (as Loaded="..." would).
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Presentation.Views.Reports
{
    public static class RepOptionTemplateEvents
    {
        public static readonly DependencyProperty ConnectionIdProperty = DependencyProperty.RegisterAttached(
            "ConnectionId", typeof(int), typeof(RepOptionTemplateEvents), new PropertyMetadata(0, OnAttached));

        public static readonly DependencyProperty LoadedHandlerProperty = DependencyProperty.RegisterAttached(
            "LoadedHandler", typeof(string), typeof(RepOptionTemplateEvents), new PropertyMetadata(null, OnAttached));

        private static readonly DependencyProperty ConnectedProperty = DependencyProperty.RegisterAttached(
            "Connected", typeof(bool), typeof(RepOptionTemplateEvents), new PropertyMetadata(false));

        public static int GetConnectionId(DependencyObject d) => (int)d.GetValue(ConnectionIdProperty);
        public static void SetConnectionId(DependencyObject d, int value) => d.SetValue(ConnectionIdProperty, value);
        public static string GetLoadedHandler(DependencyObject d) => (string)d.GetValue(LoadedHandlerProperty);
        public static void SetLoadedHandler(DependencyObject d, string value) => d.SetValue(LoadedHandlerProperty, value);

        private static void OnAttached(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement fe)
            {
                fe.Loaded -= Element_Loaded;
                fe.Loaded += Element_Loaded;
            }
        }

        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            var fe = (FrameworkElement)sender;
            var owner = findOwner(fe);
            if (owner == null) return;
            int id = GetConnectionId(fe);
            if (id > 0 && !(bool)fe.GetValue(ConnectedProperty))
            {
                fe.SetValue(ConnectedProperty, true);
                ((IStyleConnector)owner).Connect(id, fe);
            }
            string handler = GetLoadedHandler(fe);
            if (!string.IsNullOrEmpty(handler))
            {
                var method = owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(owner, new object[] { sender, e });
            }
        }

        // The nearest view above the element that connects template events (frmRepOptions).
        private static FrameworkElement findOwner(DependencyObject d)
        {
            for (var cur = VisualTreeHelper.GetParent(d); cur != null; cur = VisualTreeHelper.GetParent(cur))
                if (cur is frmRepOptions view) return view;
            return null;
        }
    }
}
