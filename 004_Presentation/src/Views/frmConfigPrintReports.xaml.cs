/*
 * Builds a print-report configuration page around a view model created from the report id, sub-id,
 * format name and title, and binds it as DataContext. The view model's RequestClose is wired to
 * back navigation, five numeric boxes get their input rules, and an unmodified F2 runs the save
 * command when it can execute.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Controls;
using CrossCutting;

namespace Presentation.Views
{
    public partial class frmConfigPrintReports : Page
    {
        /// <summary>
        /// Created once in the constructor and read by both the close handler and the F2 handler.
        /// </summary>
        private readonly frmConfigPrintReportsViewModel vm;

        public frmConfigPrintReports(int repId = 0, int repSubId = 0, string formatName = "", string titleText = "")
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            vm = new frmConfigPrintReportsViewModel(repId, repSubId, formatName, titleText);
            DataContext = vm;

            // Subscribe to ViewModel events
            vm.RequestClose += ViewModel_RequestClose;

            // This runs after DataContext is set. It only configures input rules on the QuaraNex
            // boxes declared in XAML.
            InitializeControls();

            // F2 (without modifiers) = Save
            PreviewKeyDown += (s, e) =>
            {
                // Any modifier skips saving, so Shift+F2 or Ctrl+F2 keep routing.
                if (e.Key == Key.F2
                    && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        // Handled is set only after a save runs, so F2 while saving is disabled
                        // still bubbles on.
                        e.Handled = true;
                    }
                }
            };
        }

        private void ViewModel_RequestClose(object? sender, EventArgs e)
        {
            // Close the page by navigating back (browser-like)
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                // Without navigation history, CanGoBack is false and the close request leaves the
                // page open.
                NavigationService.GoBack();
            }
        }

        private void InitializeControls()
        {
            // Integer only (max 3 chars for Lines per page)
            TxtLinesFirstPagePortrait.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer;
            // Integer boxes limited to three characters.
            TxtLinesFirstPagePortrait.MaxChar = 3;
            TxtLinesFirstPageLandscape.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer;
            TxtLinesFirstPageLandscape.MaxChar = 3;
            TxtLinesContinuousPagePortrait.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer;
            TxtLinesContinuousPagePortrait.MaxChar = 3;
            TxtLinesContinuousPageLandscape.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer;
            TxtLinesContinuousPageLandscape.MaxChar = 3;

            // Color Code (max 3 chars)
            TxtColorCode.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer;
            TxtColorCode.MaxChar = 3;
        }
    }
}
