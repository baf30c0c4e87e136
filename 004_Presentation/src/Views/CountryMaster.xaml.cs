/*
 * Code-behind for a master-entry page whose view model is built from the master type, mode and
 * name passed in. The view model's RequestClose and the Escape key both navigate back through the
 * shared NavigationService. The constructor sets character limits on the name and code boxes by
 * master type. Once loaded, the page also caps the TextBox inside each box and focuses the name
 * box. Name validation goes to the view model, except while the mouse is pressing the page's top
 * bar, side bar, menu or window buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Presentation.Services;
using Presentation.Controls;
using Presentation.ViewModels;
using Domain.Models;

namespace Presentation.Views

{
    /// <summary>
    /// Interaction logic for CountryMaster.xaml
    /// </summary>
    public partial class CountryMaster : Page
    {
        /// <summary>
        /// Master type; InitializeControls uses it to choose the character limits.
        /// </summary>
        short _mastType;
        int _mode;
        string _mastName, _oldMastName;

        // CountryMaster Constructor
        public CountryMaster(short mastType, int mode, string mastName = "")
        {
            _mastType = mastType;
            _mode = mode;
            // Keeps the name the page was opened with; the same name is also handed to the view
            // model below.
            _oldMastName = mastName;

            InitializeComponent();

            _mastType = mastType;
            _mode = mode;

            Presentation.ViewModels.CountryMasterViewModel cp = new ViewModels.CountryMasterViewModel(mastType, mode, mastName);
            this.DataContext = cp;
            // Closing from the view model leaves the page through the same back navigation that
            // Escape uses.
            cp.RequestClose += delegate { Presentation.Services.NavigationService.Instance.GoBack(); };

            InitializeControls();
            
            // Capture GLOBAL key presses to catch Escape even if focus is on internal grids/buttons
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        /// <summary>
        /// Runs on the tunnelling pass, so it sees Escape before the focused child does; marking it
        /// handled stops the child from acting on the key too.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Must run after InitializeComponent, which creates txtName and txtCode. Example: type 52
        /// gives the name 10 characters, and 55 or 56 give the name 40 and the code 2. Any other
        /// listed type gives the name 40, and an unlisted type gives it 30; in both cases
        /// txtCode.MaxChar is not set here.
        /// </summary>
        public void InitializeControls()
        {
            // Initialize max characters  
            if (_mastType == (short)52)
                txtName.MaxChar = 10;
            else if (_mastType == (short)55 || _mastType == (short)56 || _mastType == (short)57 ||
                     _mastType == (short)59 || _mastType == (short)26 || _mastType == (short)58 ||
                     _mastType == (short)60 || _mastType == (short)68 || _mastType == (short)69 ||
                     _mastType == (short)70)
            {
                txtName.MaxChar = 40;
                if (_mastType == (short)56 || _mastType == (short)55)
                    txtCode.MaxChar = 2;
            }
            else
                txtName.MaxChar = 30;

            txtName.BoxType = 0;
            txtCode.BoxType = 0;

            // Events to validate
            txtName.ValidateEntry += new EventHandler<Presentation.Controls.ValidateEntryEventArgs>(txtName_ValidateEntry);
            this.Loaded += CountryMaster_Loaded;
        }

        /// <summary>
        /// The TextBox inside each box exists in the visual tree only once the page is loaded, so
        /// the search has to wait for this event.
        /// </summary>
        private void CountryMaster_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting character limits at runtime by finding child TextBoxes  
            AttachMaxLengthValidation("txtName", 40);
            AttachMaxLengthValidation("txtCode", 2);

            // Focus handling using Dispatcher
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                // Queued at Input priority, which is below Loaded and Render, so focus is set
                // after the pending load and layout work has finished.
                txtName.Focus();
                Keyboard.Focus(txtName);
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Does nothing when no element has that name or when no TextBox lies beneath it.
        /// </summary>
        private void AttachMaxLengthValidation(string controlName, int maxLength)
        {
            var ctrlObj = this.FindName(controlName) as System.Windows.FrameworkElement;
            if (ctrlObj != null)
            {
                var textBox = FindTextBoxInVisualTree(ctrlObj);
                if (textBox != null)
                {
                    textBox.MaxLength = maxLength;
                }
            }
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first TextBox descendant, never the
        /// parent itself, or null when there is none.
        /// </summary>
        private System.Windows.Controls.TextBox FindTextBoxInVisualTree(System.Windows.DependencyObject parent)
        {
            if (parent == null) return null;
            int childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is System.Windows.Controls.TextBox tb) return tb;
                var result = FindTextBoxInVisualTree(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>  
        /// This function is an event to validate Name control  
        /// </summary>  
        private void txtName_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // If navigating away via toolbar/sidebar, skip validation
            if (IsNavigationBypass())
            {
                // Accepting here means a failing name check does not hold the user on the page
                // while they click the application chrome.
                e.IsValid = true;
                return;
            }

            Presentation.ViewModels.CountryMasterViewModel objCp = (ViewModels.CountryMasterViewModel)DataContext;
            e.IsValid = objCp.validateCountryName();
        }

        /// <summary>
        /// True only while the left button is down and the element under the mouse, or one of its
        /// visual ancestors, is the top menu, top bar, side bar or window buttons. The walk ends at
        /// the root, where GetParent returns null.
        /// </summary>
        private bool IsNavigationBypass()
        {
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                var dependencyObj = System.Windows.Input.Mouse.DirectlyOver as System.Windows.DependencyObject;
                while (dependencyObj != null)
                {
                    if (dependencyObj is Presentation.Controls.TopBarMenuMaster ||
                        dependencyObj is TopBar ||
                        dependencyObj is SideBar ||
                        dependencyObj is Presentation.Controls.WindowControlButtons)
                    {
                        return true;
                    }
                    dependencyObj = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObj);
                }
            }
            return false;
        }

        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // PageUp with no modifier moves to the previous record and PageDown to the next. With
            // Ctrl, Shift or Alt held the key is left unhandled, and nothing moves if the data
            // context is not a CountryMasterViewModel.
            if (e.Key == System.Windows.Input.Key.Prior && Keyboard.Modifiers == ModifierKeys.None)
            {
                (this.DataContext as Presentation.ViewModels.CountryMasterViewModel)?.prevRec();
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Next && Keyboard.Modifiers == ModifierKeys.None)
            {
                (this.DataContext as Presentation.ViewModels.CountryMasterViewModel)?.nextRec();
                e.Handled = true;
            }
        }
    }
}
