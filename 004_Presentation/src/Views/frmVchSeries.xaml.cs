/*
 * Runs a page that validates a branch name and saves through its view model. It shows a progress
 * bar fed by the view model's SaveProgressChanged event. Escape quits, and F2 saves only after
 * validation and the user's confirmation.
 */
using Presentation.Services;
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class frmVchSeries : Page
    {
        private readonly frmVchSeriesViewModel vm;

        public frmVchSeriesViewModel ViewModel => vm;

        public frmVchSeries()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmVchSeriesViewModel();
            DataContext = vm;

            vm.SaveProgressChanged += percent =>
            {
                // A negative percent hides the bar, and any other value shows it and sets its
                // position. UpdateLayout applies the change at once.
                SaveProgress.Visibility = percent < 0 ? Visibility.Collapsed : Visibility.Visible;
                if (percent >= 0) SaveProgress.Value = percent;
                SaveProgress.UpdateLayout();
            };
            TxtBranchName.ValidateEntry += TxtBranchName_ValidateEntry;
            Loaded += page_Loaded;
            PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // These settings are reapplied on every load before the field takes focus.
            TxtBranchName.BoxType = 0;
            TxtBranchName.MaxChar = 10;
            TxtBranchName.Focus();
        }

        private void TxtBranchName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // While the page is not visible the field always passes, so leaving the page is never
            // blocked.
            e.IsValid = !IsVisible || vm.validateBranchName();
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm.QuitCommand?.Execute(null); e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // Saves only if validateBeforeSave passes and the user confirms. F2 is marked
                // handled either way.
                if (vm.validateBeforeSave() &&
                    PopupService.Instance.ToSaveMaster(
                        "Save this Branch ?", "Save?"))
                    vm.SaveCommand?.Execute(null);
                e.Handled = true;
            }
        }
    }
}
