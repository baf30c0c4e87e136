/*
 * Code-behind for a bank reconciliation details page. It binds the supplied view model as
 * DataContext and sets up the bank account picker at construction. The bank name picker is set up
 * only after the view model raises BankNamesLoaded. It builds a file preview thumbnail on first
 * load and turns date range dialog results into the view model's date text properties. The view
 * model's close request is re-raised as this page's RequestClose.
 */
using Presentation.ViewModels;
using Presentation.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Diagnostics;

namespace Presentation.Views
{
    public partial class frmAIBankRecoDetails : Page
    {
        private readonly frmBankRecoDetailsViewModel viewModel;

        public event EventHandler<bool> RequestClose;
        public frmBankRecoDetailsViewModel ViewModel => viewModel;

        public frmAIBankRecoDetails(frmBankRecoDetailsViewModel vm)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = vm;
            DataContext = viewModel;
            // Re-raises the view model's close request with the page as sender, so hosts can
            // subscribe to the page without reaching into the view model.
            viewModel.RequestClose += (s, ok) => RequestClose?.Invoke(this, ok);
            initializeBankAccountPicker();
            // Bank names arrive later than accounts, so that picker is wired from the event; if no
            // options exist the handler returns and the list is left as declared in XAML.
            viewModel.BankNamesLoaded += (s, e) => attachBankNamePicker();
            Loaded += onLoaded;
        }

        private void initializeBankAccountPicker()
        {
            LstBankAccount.Visibility = Visibility.Visible;
            LstBankAccount.ItemsSource = viewModel.BankAccounts;
            TxtBankAccount.BoxType = 4;
            TxtBankAccount.MaxChar = 50;
            // MaxElmt is the account count at this moment and is not refreshed here if the
            // collection changes afterwards.
            TxtBankAccount.MaxElmt = viewModel.BankAccounts.Count;
            TxtBankAccount.UpdateListBox(LstBankAccount);
            TxtBankAccount.ShowListAtStartup = true;
            ThemeManager.Attach(PopupBankAccountCard);
            ThemeManager.Attach(LstBankAccount);
        }

        private void attachBankNamePicker()
        {
            if (viewModel == null || !viewModel.HasBankNameOptions)
                return;
            LstBankName.Visibility = Visibility.Visible;
            LstBankName.ItemsSource = viewModel.BankNameOptions;
            TxtBankName.BoxType = 4;
            TxtBankName.MaxChar = 100;
            TxtBankName.MaxElmt = viewModel.BankNameOptions.Count;
            TxtBankName.UpdateListBox(LstBankName);
            // Unlike the account list, the bank name list does not open on startup.
            TxtBankName.ShowListAtStartup = false;
            ThemeManager.Attach(PopupBankNameCard);
            ThemeManager.Attach(LstBankName);
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps the thumbnail to the first Loaded only, since a WPF page can
            // raise Loaded again each time it is re-shown.
            Loaded -= onLoaded;
            viewModel.PreviewSource =
                Helpers.FilePreviewHelper.BuildThumbnail(viewModel.FilePath, 360, 470);
        }

        private void OpenCalendar_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Controls.CustomDateRangeDialog(
                viewModel.StartDate, viewModel.EndDate, false, null, null, "Select Date");
            // Cancelling, or confirming without a start date, leaves both date texts unchanged.
            if (dlg.ShowDialog(CalendarButton) != true || !dlg.SelectedFromDate.HasValue) return;
            var from = dlg.SelectedFromDate.Value;
            // A single-day pick has no end date, so start and end both become that day.
            var to = dlg.SelectedToDate ?? from;
            // Invariant culture keeps the month abbreviation the same on every machine locale,
            // giving text such as 01-Jan-2000.
            viewModel.StartDateText = from.ToString("dd-MMM-yyyy",
                System.Globalization.CultureInfo.InvariantCulture);
            viewModel.EndDateText = to.ToString("dd-MMM-yyyy",
                System.Globalization.CultureInfo.InvariantCulture);
        }

        private void BtnViewFile_Click(object sender, RoutedEventArgs e)
        {
            var path = viewModel.FilePath;
            // A blank path or a file that no longer exists makes the button do nothing.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return;
            try
            {
                // UseShellExecute hands the path to the shell, which opens it with the default
                // application for its file type.
                Process.Start(new ProcessStartInfo
                { FileName = path, UseShellExecute = true });
            }
            catch { }
        }

        /// <summary>
        /// The null-conditional call means the close button does nothing when the view model has no
        /// QuitCommand.
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e) =>
            viewModel.QuitCommand?.Execute(null);
    }
}
