/*
 * Backs the screen that lists vouchers received through BDEP and saves them into the books.
 * ReceivedVouchers is filled by LoadReceivedVouchers, which runs when called or when
 * ShowDownloadedRejected changes. Save walks the list and loads each voucher's data from
 * BDEPService.Instance. It applies the type and series chosen in VoucherToBeSavedAs and
 * SelectedSeries, hands the voucher to InvoiceService, and drops each saved entry so only failures
 * remain. Results and errors reach the user through message boxes, not return values.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View-model for the screen of vouchers received through BDEP: Save stores the received vouchers through
    /// InvoiceService; reject and block only show a confirmation message box.
    /// </summary>
    public class frmImportVchFromBDEPViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private bool _showDownloadedRejected;
        public bool ShowDownloadedRejected
        {
            get => _showDownloadedRejected;
            set
            {
                // The old value is compared before assigning, so the list reloads only on a real
                // change, while PropertyChanged is raised either way. The field starts false, so
                // initializeDefaults setting it to false triggers no load at construction.
                bool reload = _showDownloadedRejected != value;
                _showDownloadedRejected = value;
                onPropertyChanged(nameof(ShowDownloadedRejected));
                if (reload) LoadReceivedVouchers();
            }
        }

        private bool _showAtStartup;
        public bool ShowAtStartup
        {
            get => _showAtStartup;
            set
            {
                _showAtStartup = value;
                onPropertyChanged(nameof(ShowAtStartup));
            }
        }

        private string _voucherToBeSavedAs;
        public string VoucherToBeSavedAs
        {
            get => _voucherToBeSavedAs;
            set
            {
                _voucherToBeSavedAs = value;
                onPropertyChanged(nameof(VoucherToBeSavedAs));
            }
        }

        private string _selectedSeries;
        public string SelectedSeries
        {
            get => _selectedSeries;
            set
            {
                _selectedSeries = value;
                onPropertyChanged(nameof(SelectedSeries));
            }
        }

        public ObservableCollection<string> SeriesList { get; set; }

        public ICommand BlockWhiteLabelCommand { get; set; }
        public ICommand RejectCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        public frmImportVchFromBDEPViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Voucher Received via BDEP",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            // ReceivedVouchers already exists here because field initializers run before the
            // constructor body, so a default that did trigger a reload would find the collection
            // ready.
            initializeDefaults();

            BlockWhiteLabelCommand = new RelayCommand(blockWhiteLabel);
            RejectCommand = new RelayCommand(reject);
            SaveCommand = new RelayCommand(save);
        }

        private void initializeDefaults()
        {
            ShowDownloadedRejected = false;
            ShowAtStartup = false;
            VoucherToBeSavedAs = string.Empty;
            SelectedSeries = string.Empty;
            SeriesList = new ObservableCollection<string>();
        }

        /// <summary>
        /// The vouchers the BDEP service keeps for the company's BDEP ID (those already loaded too with
        /// ShowDownloadedRejected), which the screen lists.
        /// </summary>
        public ObservableCollection<Controller.Services.BDEPService.BDEPVoucher> ReceivedVouchers { get; } = new ObservableCollection<Controller.Services.BDEPService.BDEPVoucher>();

        /// <summary>Lists what the BDEP service keeps for the company (BDEPService.GetListOfDataAsRecipient).</summary>
        public void LoadReceivedVouchers()
        {
            // Clearing first means a failed call leaves the list empty rather than showing stale
            // entries; the warning carries the service's own error text.
            ReceivedVouchers.Clear();
            if (!Controller.Services.BDEPService.Instance.GetListOfDataAsRecipient(ShowDownloadedRejected, out var list, out string err))
            {
                MessageBox.Show(err, "Voucher Received via BDEP", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            foreach (var v in list) ReceivedVouchers.Add(v);
        }

        /// <summary>
        /// Loads each listed voucher from the BDEP service and saves it through InvoiceService as a new voucher (as the
        /// voucher screens save), as the chosen voucher type and in the chosen series when given; the saved ones leave
        /// the list.
        /// </summary>
        private void save(object obj)
        {
            try
            {
                // An empty list ends early, before any InvoiceService is created.
                if (ReceivedVouchers.Count == 0)
                {
                    MessageBox.Show("There is no voucher received via BDEP to save.", "Save", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                var service = new Controller.Services.InvoiceService();
                // A blank VoucherToBeSavedAs gives 0, and only a positive type replaces
                // dto.VchType below, so 0 keeps the type the loaded data already has.
                int asType = string.IsNullOrWhiteSpace(VoucherToBeSavedAs) ? 0 : Controller.Helpers.CommonFnc.fullName2VchType(VoucherToBeSavedAs.Trim());
                var errors = new System.Collections.Generic.List<string>();
                int saved = 0;
                // Iterates over a copy because saved entries are removed from ReceivedVouchers
                // inside the loop, and changing a collection while enumerating it directly throws
                // InvalidOperationException.
                foreach (var entry in new System.Collections.Generic.List<Controller.Services.BDEPService.BDEPVoucher>(ReceivedVouchers))
                {
                    string err = "";
                    // A voucher whose data cannot be loaded is reported by its listed VchNo,
                    // skipped, and left in the list.
                    if (!Controller.Services.BDEPService.Instance.LoadVchData(entry, out var dto, out err)) { errors.Add("Vch No. " + entry.VchNo + ": " + err); continue; }
                    if (asType > 0) dto.VchType = asType;
                    // A series that is only whitespace counts as blank and leaves the loaded
                    // series unchanged.
                    if (!string.IsNullOrWhiteSpace(SelectedSeries)) dto.VchSeriesName = SelectedSeries.Trim();
                    long code = 0;
                    // Only a successful createInvoice removes the entry, so after a partial
                    // failure the list holds the vouchers still to retry.
                    if (service.createInvoice(dto, ref err, false, 0, ref code)) { saved++; ReceivedVouchers.Remove(entry); }
                    else errors.Add("Vch No. " + dto.VchNo + ": " + err);
                }
                // Example: with three vouchers where the second fails to load, the box shows "2
                // voucher(s) saved." and then one "Vch No. ..." line, titled Save with a warning
                // icon. With no errors the title is Success and the icon is informational.
                MessageBox.Show(saved + " voucher(s) saved." + (errors.Count == 0 ? "" : "\n" + string.Join("\n", errors)),
                    errors.Count == 0 ? "Success" : "Save",
                    MessageBoxButton.OK,
                    errors.Count == 0 ? MessageBoxImage.Information : MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                // An exception ends the loop at once; vouchers saved before it have already left
                // the list.
                MessageBox.Show($"Error saving vouchers: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void reject(object obj)
        {
            try
            {
                MessageBox.Show("Voucher rejected!",
                    "Reject",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error rejecting voucher: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void blockWhiteLabel(object obj)
        {
            try
            {
                MessageBox.Show("Block/White Label BDEP ID",
                    "Block/White Label",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void backCmdExecute(object obj)
        {
            // Back only shows this message box.
            MessageBox.Show("Back Command Executed");
        }
    }
}
