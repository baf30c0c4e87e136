/*
 * Edits one zero-value validation configuration object through bindable checkbox properties.
 * SetData takes the object, a voucher type and a series code, picks the title and which sections
 * are visible or enabled from the voucher type, then copies the fourteen flags into properties.
 * The view toggles those properties, and nothing reaches the object until OkCommand runs. OK
 * writes every flag back into the same instance, raises OnSaveCompleted with it and then
 * OnCloseRequested. Until SetData is called, all flags stay false and every section is visible and
 * enabled.
 */
using Controller.DTOs;
using Presentation.Commands;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmConfigVchQtyAmtValidationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by every property setter below with the property's own name, so bound controls
        /// refresh on each assignment, including those made by loadVars.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Held by reference, because the object is a reference type. saveRec mutates the caller's
        /// own instance in place rather than a copy.
        /// </summary>
        private DisAllowZeroQtyAmtConfigDTO _config;
        private short _vchType;
        private long _seriesCode;

        // ─── View Properties ──────────────────────────────────────────────────

        private string _formTitle = "Zero Qty / Price / Amount Validation";
        /// <summary>
        /// The default equals the non-amount-only title that SetData chooses, so a view model never
        /// given data shows the full title.
        /// </summary>
        public string FormTitle
        {
            get => _formTitle;
            set { _formTitle = value; onPropertyChanged(nameof(FormTitle)); }
        }

        /// <summary>
        /// Made false by SetData for the six amount-only voucher types, which hides the item-level
        /// checkboxes.
        /// </summary>
        private bool _isItemLevelVisible = true;
        public bool IsItemLevelVisible
        {
            get => _isItemLevelVisible;
            set { _isItemLevelVisible = value; onPropertyChanged(nameof(IsItemLevelVisible)); }
        }

        /// <summary>
        /// True only when item level is visible and the company alternate-unit setting is on.
        /// </summary>
        private bool _isAltQtyVisible = true;
        public bool IsAltQtyVisible
        {
            get => _isAltQtyVisible;
            set { _isAltQtyVisible = value; onPropertyChanged(nameof(IsAltQtyVisible)); }
        }

        /// <summary>
        /// Only greys out the checkbox. A true value loaded from the configuration stays true and
        /// is saved back unchanged.
        /// </summary>
        private bool _isZeroItemQtyEnabled = true;
        public bool IsZeroItemQtyEnabled
        {
            get => _isZeroItemQtyEnabled;
            set { _isZeroItemQtyEnabled = value; onPropertyChanged(nameof(IsZeroItemQtyEnabled)); }
        }

        private bool _isZeroItemAltQtyEnabled = true;
        public bool IsZeroItemAltQtyEnabled
        {
            get => _isZeroItemAltQtyEnabled;
            set { _isZeroItemAltQtyEnabled = value; onPropertyChanged(nameof(IsZeroItemAltQtyEnabled)); }
        }

        /// <summary>
        /// Each flag mirrors the configuration field of the same name. Edits stay here until
        /// okExecute calls saveRec.
        /// </summary>
        private bool _zeroItemQty;
        public bool ZeroItemQty { get => _zeroItemQty; set { _zeroItemQty = value; onPropertyChanged(nameof(ZeroItemQty)); } }

        private bool _zeroItemPrice;
        public bool ZeroItemPrice { get => _zeroItemPrice; set { _zeroItemPrice = value; onPropertyChanged(nameof(ZeroItemPrice)); } }

        private bool _zeroItemAmount;
        public bool ZeroItemAmount { get => _zeroItemAmount; set { _zeroItemAmount = value; onPropertyChanged(nameof(ZeroItemAmount)); } }

        private bool _zeroItemAltQty;
        public bool ZeroItemAltQty { get => _zeroItemAltQty; set { _zeroItemAltQty = value; onPropertyChanged(nameof(ZeroItemAltQty)); } }

        private bool _zeroItemAltPrice;
        public bool ZeroItemAltPrice { get => _zeroItemAltPrice; set { _zeroItemAltPrice = value; onPropertyChanged(nameof(ZeroItemAltPrice)); } }

        private bool _zeroVoucherQty;
        public bool ZeroVoucherQty { get => _zeroVoucherQty; set { _zeroVoucherQty = value; onPropertyChanged(nameof(ZeroVoucherQty)); } }

        private bool _zeroVoucherAmount;
        public bool ZeroVoucherAmount { get => _zeroVoucherAmount; set { _zeroVoucherAmount = value; onPropertyChanged(nameof(ZeroVoucherAmount)); } }

        /// <summary>
        /// A second set of the same seven flags, each mapped one-to-one to the configuration field
        /// with the same suffixed name.
        /// </summary>
        private bool _zeroItemQty1;
        public bool ZeroItemQty1 { get => _zeroItemQty1; set { _zeroItemQty1 = value; onPropertyChanged(nameof(ZeroItemQty1)); } }

        private bool _zeroItemPrice1;
        public bool ZeroItemPrice1 { get => _zeroItemPrice1; set { _zeroItemPrice1 = value; onPropertyChanged(nameof(ZeroItemPrice1)); } }

        private bool _zeroItemAmount1;
        public bool ZeroItemAmount1 { get => _zeroItemAmount1; set { _zeroItemAmount1 = value; onPropertyChanged(nameof(ZeroItemAmount1)); } }

        private bool _zeroItemAltQty1;
        public bool ZeroItemAltQty1 { get => _zeroItemAltQty1; set { _zeroItemAltQty1 = value; onPropertyChanged(nameof(ZeroItemAltQty1)); } }

        private bool _zeroItemAltPrice1;
        public bool ZeroItemAltPrice1 { get => _zeroItemAltPrice1; set { _zeroItemAltPrice1 = value; onPropertyChanged(nameof(ZeroItemAltPrice1)); } }

        private bool _zeroVoucherQty1;
        public bool ZeroVoucherQty1 { get => _zeroVoucherQty1; set { _zeroVoucherQty1 = value; onPropertyChanged(nameof(ZeroVoucherQty1)); } }

        private bool _zeroVoucherAmount1;
        public bool ZeroVoucherAmount1 { get => _zeroVoucherAmount1; set { _zeroVoucherAmount1 = value; onPropertyChanged(nameof(ZeroVoucherAmount1)); } }

        // ─── Callbacks ────────────────────────────────────────────────────────

        public event Action<DisAllowZeroQtyAmtConfigDTO> OnSaveCompleted;
        public event Action OnCloseRequested;

        /// <summary>
        /// Lets outside code fire the same events as OK, without running saveRec first.
        /// </summary>
        public void RaiseSaveCompleted(DisAllowZeroQtyAmtConfigDTO config) => OnSaveCompleted?.Invoke(config);
        public void RaiseCloseRequested() => OnCloseRequested?.Invoke();

        public ICommand OkCommand { get; private set; }

        public FrmConfigVchQtyAmtValidationViewModel()
        {
            _config = new DisAllowZeroQtyAmtConfigDTO();
            // okExecute receives the command parameter but does not use it.
            OkCommand = new RelayCommand(okExecute, null);
        }

        public void SetData(DisAllowZeroQtyAmtConfigDTO config, short vchType = 0, long seriesCode = 0)
        {
            // A null argument is replaced with a fresh object, so GetData never returns null after
            // SetData.
            _config = config ?? new DisAllowZeroQtyAmtConfigDTO();
            _vchType = vchType;
            _seriesCode = seriesCode;

            // Amount-only validation — hide Item-Level sections entirely for these vch types
            bool isAmountOnly = vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.CONTRA ||
                                vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE;

            // For example, vchType equal to PAYMENT makes isAmountOnly true, which hides item
            // level, switches the title to "Zero Amount Validation" and also hides the
            // alternate-quantity fields on the next line.
            IsItemLevelVisible = !isAmountOnly;
            FormTitle = isAmountOnly ? "Zero Amount Validation" : "Zero Qty / Price / Amount Validation";

            // Alt quantity fields only shown when alternate unit is enabled and item level is relevant
            IsAltQtyVisible = IsItemLevelVisible && Controller.Constants.CompSettings.AlternateUnit;

            // Item-level qty checkboxes are disabled for certain voucher types
            bool isItemQtyLocked = vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.SALE_QUOTATION || vchType == VoucherConstants.PURCHASE_QUOTATION ||
                                   vchType == VoucherConstants.MATERIAL_ISSUE || vchType == VoucherConstants.MATERIAL_RECEIPT;
            // For example, SALE_ORDER keeps the item sections visible but disables both quantity
            // checkboxes. Price and amount stay editable.
            IsZeroItemQtyEnabled    = !isItemQtyLocked;
            IsZeroItemAltQtyEnabled = !isItemQtyLocked;

            // Runs after the visibility and enabled flags are set, so the view already has its
            // final layout when the values arrive.
            loadVars();
        }

        /// <summary>
        /// Returns the held instance itself. Before OK it holds what SetData received; after OK it
        /// also holds the edits.
        /// </summary>
        public DisAllowZeroQtyAmtConfigDTO GetData() => _config;

        /// <summary>
        /// Copies all fourteen flags, whether or not their controls are visible or enabled.
        /// </summary>
        private void loadVars()
        {
            ZeroItemQty      = _config.ZeroItemQty;
            ZeroItemPrice    = _config.ZeroItemPrice;
            ZeroItemAmount   = _config.ZeroItemAmount;
            ZeroItemAltQty   = _config.ZeroItemAltQty;
            ZeroItemAltPrice = _config.ZeroItemAltPrice;
            ZeroVoucherQty   = _config.ZeroVoucherQty;
            ZeroVoucherAmount = _config.ZeroVoucherAmount;

            ZeroItemQty1      = _config.ZeroItemQty1;
            ZeroItemPrice1    = _config.ZeroItemPrice1;
            ZeroItemAmount1   = _config.ZeroItemAmount1;
            ZeroItemAltQty1   = _config.ZeroItemAltQty1;
            ZeroItemAltPrice1 = _config.ZeroItemAltPrice1;
            ZeroVoucherQty1   = _config.ZeroVoucherQty1;
            ZeroVoucherAmount1 = _config.ZeroVoucherAmount1;
        }

        /// <summary>
        /// Writes back all fourteen flags, including hidden ones. Hidden flags were never editable,
        /// so they keep their loaded values.
        /// </summary>
        private void saveRec()
        {
            _config.ZeroItemQty      = ZeroItemQty;
            _config.ZeroItemPrice    = ZeroItemPrice;
            _config.ZeroItemAmount   = ZeroItemAmount;
            _config.ZeroItemAltQty   = ZeroItemAltQty;
            _config.ZeroItemAltPrice = ZeroItemAltPrice;
            _config.ZeroVoucherQty   = ZeroVoucherQty;
            _config.ZeroVoucherAmount = ZeroVoucherAmount;

            _config.ZeroItemQty1      = ZeroItemQty1;
            _config.ZeroItemPrice1    = ZeroItemPrice1;
            _config.ZeroItemAmount1   = ZeroItemAmount1;
            _config.ZeroItemAltQty1   = ZeroItemAltQty1;
            _config.ZeroItemAltPrice1 = ZeroItemAltPrice1;
            _config.ZeroVoucherQty1   = ZeroVoucherQty1;
            _config.ZeroVoucherAmount1 = ZeroVoucherAmount1;
        }

        /// <summary>
        /// Saving must come before the events, so OnSaveCompleted handlers receive the updated
        /// object before the close request fires.
        /// </summary>
        private void okExecute(object parameter)
        {
            saveRec();
            OnSaveCompleted?.Invoke(_config);
            OnCloseRequested?.Invoke();
        }
    }
}
