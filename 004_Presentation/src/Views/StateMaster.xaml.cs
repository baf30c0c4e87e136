/*
 * Hosts the state master page: it binds a new StateMasterViewModel, caps the length of the state
 * name and code inputs once the page has loaded, and sends Escape back through the shared
 * navigation service singleton.
 */
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class StateMaster : Page
    {
        public StateMaster()
        {
            InitializeComponent();
            this.DataContext = new ViewModels.StateMasterViewModel();
            // Length limits are applied on Loaded because the inner visual trees of the named
            // controls can only be searched after the page has been laid out and its templates
            // applied.
            this.Loaded += StateMaster_Loaded;
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        private void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }

        private void StateMaster_Loaded(object sender, RoutedEventArgs e)
        {
            // Set max length for StateName and StateCode
            AttachMaxLengthValidation("StateNameTextBox", 40);
            AttachMaxLengthValidation("StateCodeTextBox", 2);
        }

        private void AttachMaxLengthValidation(string controlName, int maxLength)
        {
            // If FindName can't resolve the name, or the control has no TextBox inside it, no
            // limit is applied and nothing is reported.
            var control = FindName(controlName) as FrameworkElement;
            if (control != null)
            {
                var textBox = FindTextBoxInVisualTree(control);
                if (textBox != null)
                {
                    textBox.MaxLength = maxLength;
                }
            }
        }

        /// <summary>
        /// Searches depth-first and returns the first TextBox among the descendants of parent,
        /// visiting children in index order. Parent itself is never tested.
        /// </summary>
        private TextBox? FindTextBoxInVisualTree(DependencyObject? parent)
        {
            if (parent == null) return null;

            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is TextBox textBox)
                    return textBox;

                var result = FindTextBoxInVisualTree(child);
                if (result != null)
                    return result;
            }
            return null;
        }
    }
}
