/*
 * A WPF page bound to frmUploadImagesViewModel that runs either as a popup or as a navigated page,
 * depending on the constructor flag. The view model carries that mode. Its RequestClose event and
 * the Escape key both leave the page the same way: they close the popup in popup mode and
 * otherwise navigate back. F2 runs the view model's SaveCommand when it can execute. When the page
 * loads, focus goes to the popup's file path box, or else to the page itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.Helpers;
using Presentation.ViewModels;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class frmUploadImages : Page
    {
        private frmUploadImagesViewModel vm;
        public frmUploadImagesViewModel ViewModel => vm;

        /// <summary>
        /// The parameterless constructor gives the non-popup, navigated mode.
        /// </summary>
        public frmUploadImages() : this(false) { }

        public frmUploadImages(bool popupMode)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            
            // IsPopupMode is set in the initializer, before any handler here reads it.
            vm = new frmUploadImagesViewModel { IsPopupMode = popupMode };
            this.DataContext = vm;

            vm.RequestClose += (s, e) =>
            {
                if (vm.IsPopupMode)
                    PopupService.Instance.Close();
                else
                    Presentation.Services.NavigationService.Instance.GoBack();
            };

            // Initialize control properties
            initializeControls();

            this.PreviewKeyDown += page_PreviewKeyDown;
            
            this.Loaded += (s, e) => {
                // Focus is queued at Background priority, so it runs only after the dispatcher has
                // finished its higher-priority layout and input work for the newly loaded page.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    if (vm.IsPopupMode && TxtPopupImageFilePath != null) {
                        TxtPopupImageFilePath.Focus();
                        System.Windows.Input.Keyboard.Focus(TxtPopupImageFilePath);
                    } else {
                        this.Focus();
                        System.Windows.Input.Keyboard.Focus(this);
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            };
        }

        private void initializeControls()
        {
            // The page's file path box accepts any text, up to 255 characters.
            TxtImageFilePath.BoxType = (int)CConsSystem.CSBoxText.AnyText;
            TxtImageFilePath.MaxChar = 255;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare Escape or F2 is handled here; with Ctrl, Alt or Shift held, the key
            // passes on unhandled.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm.IsPopupMode)
                    PopupService.Instance.Close();
                else
                    Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
            else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.SaveCommand?.CanExecute(null) == true)
                {
                    vm.SaveCommand.Execute(null);
                }
                // F2 is marked handled even when saving cannot run, so it never reaches child
                // controls.
                e.Handled = true;
            }
        }
    }
}
