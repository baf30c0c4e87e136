/*
 * Edits batch settings for an item and hands them back through the RequestClose event instead of
 * storing them itself. Yes/no options are held as "Y"/"N" strings for binding and become booleans
 * only when Save packs them into a BatchDetailsResultEventArgs with Saved true. Back and the popup
 * close button raise the same event with Saved false and no values. ExpiryDate and
 * IssueExpiredBatch drive two computed flags, and choosing no expiry clears the expiry-dependent
 * options. Popup mode, fixed at construction, swaps the title bar's icons for a close button.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Saved is fixed by the constructor; the other values are filled only on save, so a cancel
    /// result has null strings and every flag false.
    /// </summary>
    public class BatchDetailsResultEventArgs : System.EventArgs
    {
        public bool Saved { get; }
        public string MfrDate { get; set; }
        public string ExpiryDate { get; set; }
        public string? WarnDays { get; set; }
        public bool MRP { get; set; }
        public bool SalePrice { get; set; }
        public bool ZeroBatchInList { get; set; }
        public bool ExpiredAdjustment { get; set; }
        public bool PendingBatchTillDate { get; set; }
        public bool DisallowNegativeBatchNextFY { get; set; }
        public bool AllocateFullQty { get; set; }
        public bool DisallowExpiredNextFY { get; set; }
        public bool Narration { get; set; }
        public string? IssueExpiredBatch { get; set; }
        public string? NegativeStockWarning { get; set; }
        public string? DuplicateBatchWarning { get; set; }

        public BatchDetailsResultEventArgs(bool saved)
        {
            Saved = saved;
        }
    }

    public class BatchDetailsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Raised once per Save, Back or popup close; with no subscriber the ?. makes the raise do
        /// nothing.
        /// </summary>
        public event EventHandler<BatchDetailsResultEventArgs>? RequestClose;
        private void Notify(string p) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));

        private bool _isPopupMode = false;

        /// <summary>
        /// The constructor writes the field directly, so no notification fires then; setting this
        /// later notifies but does not rerun ConfigureForPopupMode, so the title-bar icons stay as
        /// they were.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                _isPopupMode = value;
                Notify(nameof(IsPopupMode));
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Plain auto-properties without notification: the view can write them, but values set from
        /// code after binding won't show in the view.
        /// </summary>
        public string? MfrDate { get; set; }
        public string? WarnDays { get; set; }

        /// <summary>
        /// Flags start as "N"; at save only the exact upper-case "Y" becomes true, so "y" or any
        /// other text counts as false.
        /// </summary>
        private string _mrp = "N";
        public string MRP
        {
            get => _mrp;
            set { _mrp = value; Notify(nameof(MRP)); }
        }

        private string _salePrice = "N";
        public string SalePrice
        {
            get => _salePrice;
            set { _salePrice = value; Notify(nameof(SalePrice)); }
        }

        private string _zeroBatchInList = "N";
        public string ZeroBatchInList
        {
            get => _zeroBatchInList;
            set { _zeroBatchInList = value; Notify(nameof(ZeroBatchInList)); }
        }

        private string _expiredAdjustment = "N";
        public string ExpiredAdjustment
        {
            get => _expiredAdjustment;
            set { _expiredAdjustment = value; Notify(nameof(ExpiredAdjustment)); }
        }

        private string _pendingBatchTillDate = "N";
        public string PendingBatchTillDate
        {
            get => _pendingBatchTillDate;
            set { _pendingBatchTillDate = value; Notify(nameof(PendingBatchTillDate)); }
        }

        private string? _expiryDate;
        public string? ExpiryDate
        {
            get => _expiryDate;
            set
            {
                // The guard keeps repeated writes from re-notifying and from clearing the expiry
                // options again.
                if (_expiryDate == value) return;
                _expiryDate = value;
                Notify(nameof(ExpiryDate));
                // Both computed properties read _expiryDate and have no setters, so they are
                // re-announced here.
                Notify(nameof(IsExpiryRequired));
                Notify(nameof(IsWarnDaysVisible));

                // Picking "Not Required" in any case forces the two expiry-dependent options back
                // to "N" through their setters; a null ExpiryDate counts as required because it
                // doesn't equal "Not Required", so nothing is cleared before a choice is made.
                if (!IsExpiryRequired)
                {
                    ExpiredAdjustment = "N";
                    DisallowExpiredNextFY = "N";
                }
            }
        }

        // True when ExpiryDate is anything other than "Not Required"
        public bool IsExpiryRequired => !string.Equals(
            _expiryDate,
            "Not Required",
            StringComparison.OrdinalIgnoreCase);

        // WarnDays row: only shown if expiry is required AND issue expired is not "Allow"
        public bool IsWarnDaysVisible =>
            IsExpiryRequired &&
            !string.Equals(_issueExpiredBatch, "Allow", StringComparison.OrdinalIgnoreCase);

        private string _disallowNegative = "N";
        public string DisallowNegativeBatchNextFY
        {
            get => _disallowNegative;
            set { _disallowNegative = value; Notify(nameof(DisallowNegativeBatchNextFY)); }
        }

        private string _allocateFullQty = "N";
        public string AllocateFullQty
        {
            get => _allocateFullQty;
            set { _allocateFullQty = value; Notify(nameof(AllocateFullQty)); }
        }

        private string _disallowExpiredNextFY = "N";
        public string DisallowExpiredNextFY
        {
            get => _disallowExpiredNextFY;
            set { _disallowExpiredNextFY = value; Notify(nameof(DisallowExpiredNextFY)); }
        }

        private string _narration = "N";
        public string Narration
        {
            get => _narration;
            set { _narration = value; Notify(nameof(Narration)); }
        }

        public ObservableCollection<string>? MfrDateFormat { get; set; }
        public ObservableCollection<string>? ExpireDateFormat { get; set; }
        public ObservableCollection<string>? IssueExpiredBatchList { get; set; }
        public ObservableCollection<string>? NegativeStockWarningList { get; set; }
        public ObservableCollection<string>? DuplicateBatchWarningList { get; set; }

        private string? _issueExpiredBatch;
        public string? IssueExpiredBatch
        {
            get => _issueExpiredBatch;
            set
            {
                if (_issueExpiredBatch == value) return;
                _issueExpiredBatch = value;
                Notify(nameof(IssueExpiredBatch));
                // Only IsWarnDaysVisible depends on this value; for example, switching from "Don't
                // Allow" to "Allow" flips it to false even while expiry is required.
                Notify(nameof(IsWarnDaysVisible));
            }
        }

        private string? _negativeStockWarning;
        public string? NegativeStockWarning
        {
            get => _negativeStockWarning;
            set { _negativeStockWarning = value; Notify(nameof(NegativeStockWarning)); }
        }

        private string? _duplicateBatchWarning;
        public string? DuplicateBatchWarning
        {
            get => _duplicateBatchWarning;
            set { _duplicateBatchWarning = value; Notify(nameof(DuplicateBatchWarning)); }
        }

        public BatchDetailsViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Batch Details",

                    UsedForListing = false,
                    StarSource = "Assets/Icons/Black_Color_Icons/star-empty.png".LoadImage(),
                    BackCommandSource = "Assets/Icons/Black_Color_Icons/arrow-left.png".LoadImage(),
                    SettingSource = "Assets/Icons/Black_Color_Icons/settings.png".LoadImage(),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };

            // Must follow the TopMenu setup because it edits TopMenu[0] and overrides the icons
            // set there.
            if (isPopupMode)
            {
                ConfigureForPopupMode();
            }

            SaveCommand = new RelayCommand(SaveExecute);

            MfrDateFormat = new ObservableCollection<string>
            {
                "Full Date Format", "Month Year Format", "Not Required"
            };

            ExpireDateFormat = new ObservableCollection<string>
            {
                "Full Date Format", "Month Year Format", "Not Required"
            };

            // The three warning lists offer the same choices; only IssueExpiredBatch is compared
            // against "Allow" for IsWarnDaysVisible.
            IssueExpiredBatchList = new ObservableCollection<string>()
            {
                "Allow", "Don't Allow", "Allow with Warning"
            };
            NegativeStockWarningList = new ObservableCollection<string>()
            {
                "Allow", "Don't Allow", "Allow with Warning"
            };
            DuplicateBatchWarningList = new ObservableCollection<string>()
            {
                "Allow", "Don't Allow", "Allow with Warning"
            };
        }
        private void SaveExecute(object? obj)
        {
            // Text values, including the three warning choices, pass through as bound (null if
            // never chosen); each flag becomes a bool by comparing with "Y", so options cleared by
            // choosing no expiry arrive as false.
            var result = new BatchDetailsResultEventArgs(true)
            {
                MfrDate = MfrDate,
                ExpiryDate = ExpiryDate,
                WarnDays = WarnDays,
                MRP = MRP == "Y",
                SalePrice = SalePrice == "Y",
                ZeroBatchInList = ZeroBatchInList == "Y",
                ExpiredAdjustment = ExpiredAdjustment == "Y",
                PendingBatchTillDate = PendingBatchTillDate == "Y",
                DisallowNegativeBatchNextFY = DisallowNegativeBatchNextFY == "Y",
                AllocateFullQty = AllocateFullQty == "Y",
                DisallowExpiredNextFY = DisallowExpiredNextFY == "Y",
                Narration = Narration == "Y",
                IssueExpiredBatch = IssueExpiredBatch,
                NegativeStockWarning = NegativeStockWarning,
                DuplicateBatchWarning = DuplicateBatchWarning
            };

            RequestClose?.Invoke(this, result);
        }
        private void BackCommandExecute(object? obj)
        {
            // All values other than Saved stay at their defaults here, so they mean something only
            // when Saved is true.
            RequestClose?.Invoke(this, new BatchDetailsResultEventArgs(false));
        }
        private void ConfigureForPopupMode()
        {
            // Null sources leave the back and star slots empty; the settings slot becomes a close
            // button whose toggle command closes with Saved false, like Back.
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = "Assets/Icons/Black_Color_Icons/x.png".LoadImage();
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ =>
                RequestClose?.Invoke(this, new BatchDetailsResultEventArgs(false)));
        }
    }
}
