/*
 * Edits the per-voucher entry limits. The constructor reads eight maximum counts from
 * MasterService into string properties bound to text boxes, and SaveCommand validates them, shows
 * progress and queues the save on the UI dispatcher. The queued work converts the strings back
 * into a MaxElmtInGridDTO and saves it through the same service. It reports the outcome with
 * popups and raises BackRequested on success. IsSaving and the two progress events bracket the
 * queued work, and its finally block ends them whether the save succeeds, fails or throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Services;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Limits are held as strings so the boxes can hold any text; conversion to int happens only in
    /// validation and in the save.
    /// </summary>
    public class frmMaxItemsInGridViewModel 
        : ViewModelBase
    {
        // Fields
        // ----------------------------------------------------------------------
        // Backing fields — INotifyPropertyChanged setters live in ViewModelBase.SetProperty(), never inline
        private bool _isSaving;
        /// <summary>
        /// Created in the constructor before loadVars and used both to read and to save the limits.
        /// </summary>
        private readonly MasterService _masterService;

        // UI data properties
        private string _titleText;
        private string _itemEntries;
        private string _accountEntries;
        private string _billSundryEntries;
        private string _costCentreEntries;
        private string _stFormsEntries;
        private string _billByBillEntries;
        private string _batchParamWiseEntries;
        private string _orderReferenceEntries;

        // Properties
        // ----------------------------------------------------------------------
        public bool IsSaving
        {
            // Set true just before the save is queued and false in its finally block.
            get => _isSaving;
            set => SetProperty(ref _isSaving, value);
        }

        // raised when progress should start and with duration
        public event Action<TimeSpan> StartProgressRequested;

        // raised when progress should complete immediately
        public event Action CompleteProgressRequested;

        // raised when user clicks back/close
        public event EventHandler BackRequested;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string ItemEntries
        {
            get => _itemEntries;
            set => SetProperty(ref _itemEntries, value);
        }

        public string AccountEntries
        {
            get => _accountEntries;
            set => SetProperty(ref _accountEntries, value);
        }

        public string BillSundryEntries
        {
            get => _billSundryEntries;
            set => SetProperty(ref _billSundryEntries, value);
        }

        public string CostCentreEntries
        {
            get => _costCentreEntries;
            set => SetProperty(ref _costCentreEntries, value);
        }

        public string STFormsEntries
        {
            get => _stFormsEntries;
            set => SetProperty(ref _stFormsEntries, value);
        }

        public string BillByBillEntries
        {
            get => _billByBillEntries;
            set => SetProperty(ref _billByBillEntries, value);
        }

        public string BatchParamWiseEntries
        {
            get => _batchParamWiseEntries;
            set => SetProperty(ref _batchParamWiseEntries, value);
        }

        public string OrderReferenceEntries
        {
            get => _orderReferenceEntries;
            set => SetProperty(ref _orderReferenceEntries, value);
        }

        public ICommand SaveCommand { get; }

        // ----------------------------------------------------------------------
        public frmMaxItemsInGridViewModel()
        {
            // Set before initializeTopMenu because the menu copies this string when it is built;
            // later changes to TitleText do not reach the menu.
            TitleText = "Maximum Entries in Vouchers";
            _masterService = new MasterService();

            initializeTopMenu();

            // CanExecute is always true; invalid input is caught inside saveRec.
            SaveCommand = new RelayCommand(_ => saveRec(), _ => true);

            loadVars();
        }

        // Initialize top menu with back button
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText              = TitleText,
                    UsedForListing         = false,
                    StarSource             = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource      = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource          = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand            = new RelayCommand(executeBack)
                }
            };
        }

        // Handles back command - requests navigation back
        private void executeBack(object obj)
        {
            // Raised both by the back arrow and after a successful save; the listener decides how
            // to navigate.
            BackRequested?.Invoke(this, EventArgs.Empty);
        }

        // ----------------------------------------------------------------------
        private void loadVars()
        {
            if (_masterService == null) return;

            // Each integer limit becomes its decimal text through ToString.
            var result = _masterService.getMaxElmtInGrid();
            ItemEntries              = result.MaxItem.ToString();
            AccountEntries           = result.MaxAcc.ToString();
            BillSundryEntries        = result.MaxBS.ToString();
            CostCentreEntries        = result.MaxCC.ToString();
            STFormsEntries           = result.MaxForm.ToString();
            BillByBillEntries        = result.MaxBill.ToString();
            BatchParamWiseEntries    = result.MaxBatch.ToString();
            OrderReferenceEntries    = result.MaxOrder.ToString();
        }

        // ----------------------------------------------------------------------
        private void saveRec()
        {
            // Validation runs before any progress is shown, so invalid input produces only a
            // popup.
            if (!validData()) return;

            // Show progress before the queued save
            IsSaving = true;
            // The ten-second duration goes to the listener; CompleteProgressRequested ends it
            // early once the queued save finishes.
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            // Run the save on the dispatcher at background priority
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    // BeginInvoke returned at once, and this delegate runs later on the UI thread
                    // at Background priority, after pending higher-priority work such as
                    // rendering, so the progress display can appear before the save blocks.
                    try
                    {
                        // The fallbacks apply only to text that does not parse as an int; a field
                        // that passed validFieldData always parses, so its typed value is used.
                        var maxElmtInGrid = new MaxElmtInGridDTO
                        {
                            MaxItem  = int.TryParse(ItemEntries, out int iItem) ? iItem : 128,
                            MaxAcc   = int.TryParse(AccountEntries, out int iAcc) ? iAcc : 128,
                            MaxBS    = int.TryParse(BillSundryEntries, out int iBS) ? iBS : 16,
                            MaxCC    = int.TryParse(CostCentreEntries, out int iCC) ? iCC : 64,
                            MaxBill  = int.TryParse(BillByBillEntries, out int iBill) ? iBill : 64,
                            MaxBatch = int.TryParse(BatchParamWiseEntries, out int iBatch) ? iBatch : 64,
                            MaxOrder = int.TryParse(OrderReferenceEntries, out int iOrder) ? iOrder : 64,
                            MaxForm  = int.TryParse(STFormsEntries, out int iForm) ? iForm : 256
                        };

                        // On success a popup is shown and BackRequested closes the form; on
                        // failure the form stays open with its values for another attempt.
                        bool bSaved = _masterService.saveMaxElmtInGrid(maxElmtInGrid);

                        if (bSaved)
                        {
                            PopupService.Instance.ShowSuccess(
                                "Success",
                                "Maximum Entries configuration saved successfully!");

                            BackRequested?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            PopupService.Instance.ShowError(
                                "Error",
                                "Failed to save Maximum Entries configuration.");
                        }
                    }
                    finally
                    {
                        // Runs even when the service throws, so the saving flag and the progress
                        // display never stay on.
                        IsSaving = false;
                        CompleteProgressRequested?.Invoke();
                    }
                }));
        }

        // ----------------------------------------------------------------------
        // ValidData
        // ----------------------------------------------------------------------
        private bool validData()
        {
            // Fields are checked in this order and the first failure stops with one popup. The
            // range is 1 to 999, except Bill-By-Bill, which allows up to 9999.
            if (!validFieldData(ItemEntries,          1, 999,  "Item Entries")) return false;
            if (!validFieldData(AccountEntries,       1, 999,  "Account Entries")) return false;
            if (!validFieldData(BillSundryEntries,    1, 999,  "Bill Sundry Entries")) return false;
            if (!validFieldData(CostCentreEntries,    1, 999,  "Cost Centre Entries")) return false;
            if (!validFieldData(BillByBillEntries,    1, 9999, "Bill-By-Bill Entries")) return false;
            if (!validFieldData(BatchParamWiseEntries,1, 999,  "Batch/Param.-wise Entries")) return false;
            if (!validFieldData(OrderReferenceEntries,1, 999,  "Order Reference Entries")) return false;
            return true;
        }

        /// <summary>
        /// Empty text, text int.TryParse rejects and an out-of-range number all give the same popup
        /// stating the range. "0" fails the minimum, "1000" fails a 999 maximum and "12.5" fails
        /// parsing. int.TryParse with its default style accepts surrounding spaces, so " 12 "
        /// passes as 12.
        /// </summary>
        private bool validFieldData(string value, int min, int max, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                PopupService.Instance.FieldInvalidMsg($"No. of entries should be between {min} to {max}.", "Invalid Data !!");
                return false;
            }

            if (!int.TryParse(value, out int intVal))
            {
                PopupService.Instance.FieldInvalidMsg($"No. of entries should be between {min} to {max}.", "Invalid Data !!");
                return false;
            }

            if (intVal < min || intVal > max)
            {
                PopupService.Instance.FieldInvalidMsg($"No. of entries should be between {min} to {max}.", "Invalid Data !!");
                return false;
            }

            return true;
        }
    }
}
