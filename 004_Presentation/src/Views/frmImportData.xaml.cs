/*
 * Shows the import data page, reusing a view model handed over through a static property if one
 * was set, and focusing the file path box once loaded.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmImportData : Page
    {
        public static frmImportDataViewModel SharedViewModel { get; set; }

        private frmImportDataViewModel vm;

        public frmImportData()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // The handed-over model is used once and then cleared, so the next page built gets a
            // new one.
            vm = SharedViewModel ?? new frmImportDataViewModel();
            SharedViewModel = null;
            this.DataContext = vm;

            this.Loaded += (s, e) =>
            {
                TxtFilePath.Focus();
                // Null text counts as length 0, which puts the caret at the start.
                int len = TxtFilePath.Text?.Length ?? 0;
                TxtFilePath.CaretIndex = len;
                TxtFilePath.Select(len, 0);
            };
        }
    }
}
