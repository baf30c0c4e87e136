using Presentation.ViewModels;
using Presentation.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Presentation.Views
{
    /// <summary>
    /// Save GSTR-2A View
    /// </summary>
    public partial class FrmSaveGSTR2A : Page
    {
        private SaveGSTR2AViewModel viewModel;

        /// <summary>
        /// Constructor with automatic RecType determination
        /// </summary>
        /// <param name="recType">Record Type: 0=B2B, 1=CDN, 2=IMPG</param>
        /// <param name="mode">B2B Saving Mode: "Automatic" or "Manual" (for B2B only)</param>
        public FrmSaveGSTR2A(int recType, string mode = "Automatic")
        {
            InitializeComponent();

            // Attach ThemeManager to page and components
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupSavingModeCard);

            // recType is 0=B2B, 1=CDN or 2=IMPG; mode applies to B2B only and defaults to
            // "Automatic".
            viewModel = new SaveGSTR2AViewModel(recType, mode);
            
            // On a load error the page never gets a DataContext, controls, close handler or key
            // handler. Going back waits for Loaded so it happens after this page has been
            // navigated to.
            if (viewModel.HasLoadError)
            {
                Loaded += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
                return;
            }
            
            this.DataContext = viewModel;
            
            InitializeControls();
            
            // Subscribe to close event
            viewModel.CloseRequested += (s, e) =>
            {
                Presentation.Services.NavigationService.Instance.GoBack();
            };
            
            viewModel.RequestFocusField = setFocusToField;
            // KeyDown bubbles, so a focused child that marks F2 or Esc handled stops it from
            // reaching this page.
            this.KeyDown += Page_KeyDown;
        }

        /// <summary>
        /// Initialize controls after InitializeComponent
        /// </summary>
        private void InitializeControls()
        {
            // Saving Mode Field - Editable with suggestion list
            LstSavingMode.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, or WPF throws.
            LstSavingMode.Items.Clear();
            TxtSavingMode.BoxType = 4; // 4 = Editable with suggestion list
            TxtSavingMode.MaxChar = 20;
            TxtSavingMode.MaxElmt = 2;
            LstSavingMode.ItemsSource = viewModel.SavingModeList;
            TxtSavingMode.UpdateListBox(LstSavingMode, PopupSavingMode);
            TxtSavingMode.ShowListAtStartup = true;
        }

        #region Focus Management

        /// <summary>
        /// Set focus to a specific field
        /// </summary>
        private void setFocusToField(string fieldName)
        {
            // Only "TxtSavingMode" is recognised; any other name is ignored.
            if (fieldName == "TxtSavingMode")
            {
                TxtSavingMode.Focus();
            }
        }

        #endregion

        #region Page Events

        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // The view model takes Windows virtual-key codes: 113 is F2 and 27 is Escape.
                viewModel.handleKeyDown(113); // F2
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                viewModel.handleKeyDown(27); // ESC
                e.Handled = true;
            }
        }

        #endregion

        #region Field Event Handlers

        private void TxtSavingMode_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtSavingMode_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region ListBox Event Handlers

        private void LstSavingMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion

        #region Popup Close Handler

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // Check if popup is showing a form with styled buttons
                if (PopupFrame?.Content is Page page && page.DataContext is frmGetTextViewModel formVM)
                {
                    // Use the form's own close handler so cancel works via _cancelAction
                    formVM.FireRequestClose(false);
                }
                else
                {
                    // Regular popup (YesNoAll, formatted text, etc.) - close via ViewModel
                    viewModel.ClosePopup();
                }
            }
        }

        #endregion
    }
}
