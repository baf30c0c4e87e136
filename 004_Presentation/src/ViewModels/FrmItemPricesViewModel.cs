/*
 * Backs a window for entering one item's sales or purchase price list for a single effective date.
 * The caller passes an ItemPricesInput to SetData, which sets the title, picks the visible grid
 * columns from the pricing mode and company settings, and chooses the entry to edit
 * (_currentPriceData) and its date from the existing collection. On OK, BeforeSave is raised
 * first, then the edited entry is merged into the input's MultiPricesDateWiseCol by calendar day,
 * and the confirm flags are set before RequestClose. Back clears both flags instead. GetData
 * returns the collection, so SetData must run first or an empty list comes back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Domain.Utility;
namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Multiple Price List Entry
    /// </summary>
    public class FrmItemPricesViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Input from the caller; OK edits its price collection or replaces it with a sorted list,
        /// and GetData hands that collection back.
        /// </summary>
        private ItemPricesInput _inputData;
        private bool _isPopupMode;
        /// <summary>
        /// IsConfirmed and EntryDone move together: ConfirmSave sets both true and Back sets both
        /// false, so the caller can tell how the window closed once RequestClose fires.
        /// </summary>
        private bool _isConfirmed;
        private bool _entryDone;
        private bool _showDateField = true;
        private string _titleText;
        private string _itemInfo;
        /// <summary>
        /// Effective date of the entry being edited; loadPriceData sets it to today, or to the
        /// company start date when date-wise pricing is off.
        /// </summary>
        private DateTime _wefDate;
        private string _lastDateInfo;
        /// <summary>
        /// Entry being edited; when it is taken from the collection it is that same object, so
        /// edits go straight into the stored entry.
        /// </summary>
        private MultiPriceDateWiseUI _currentPriceData;
        // Column visibility
        private bool _showPriceDUColumn;
        private bool _showPricePUColumn;
        private bool _showDiscountColumn;
        private bool _showCompoundDiscountColumn;
        private bool _showMarkupColumn;
        private bool _showCompoundMarkupColumn;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;
        /// <summary>
        /// AfterSetData fires at the end of SetData, and BeforeSave fires at the start of OK,
        /// before the entry is copied.
        /// </summary>
        public event EventHandler AfterSetData;
        public event EventHandler BeforeSave;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }
        // TopBar Menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        // Commands
        public ICommand OkCommand { get; set; }
        public ICommand BackCommand { get; set; }
        // Properties
        public ItemPricesInput InputData => _inputData;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            // ShowTopBar is derived from this flag, so it is notified as well.
            set { _isPopupMode = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowTopBar)); }
        }
        public bool ShowTopBar => !IsPopupMode;
        public bool IsConfirmed
        {
            get => _isConfirmed;
            set { _isConfirmed = value; OnPropertyChanged(); }
        }
        public bool EntryDone
        {
            get => _entryDone;
            set { _entryDone = value; OnPropertyChanged(); }
        }
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(); }
        }
        public string ItemInfo
        {
            get => _itemInfo;
            set { _itemInfo = value; OnPropertyChanged(); }
        }
        public DateTime WEFDate
        {
            get => _wefDate;
            set { _wefDate = value; OnPropertyChanged(); }
        }
        public string LastDateInfo
        {
            get => _lastDateInfo;
            set { _lastDateInfo = value; OnPropertyChanged(); }
        }
        public bool ShowDateField
        {
            get => _showDateField;
            set { _showDateField = value; OnPropertyChanged(); }
        }
        public MultiPriceDateWiseUI CurrentPriceData
        {
            get => _currentPriceData;
            set { _currentPriceData = value; OnPropertyChanged(); }
        }
        // Column Visibility Properties
        public bool ShowPriceDUColumn
        {
            get => _showPriceDUColumn;
            set { _showPriceDUColumn = value; OnPropertyChanged(); }
        }
        public bool ShowPricePUColumn
        {
            get => _showPricePUColumn;
            set { _showPricePUColumn = value; OnPropertyChanged(); }
        }
        public bool ShowDiscountColumn
        {
            get => _showDiscountColumn;
            set { _showDiscountColumn = value; OnPropertyChanged(); }
        }
        public bool ShowCompoundDiscountColumn
        {
            get => _showCompoundDiscountColumn;
            set { _showCompoundDiscountColumn = value; OnPropertyChanged(); }
        }
        public bool ShowMarkupColumn
        {
            get => _showMarkupColumn;
            set { _showMarkupColumn = value; OnPropertyChanged(); }
        }
        public bool ShowCompoundMarkupColumn
        {
            get => _showCompoundMarkupColumn;
            set { _showCompoundMarkupColumn = value; OnPropertyChanged(); }
        }
        // Input data properties for easy access
        public int SaleOrPurc => _inputData?.SaleOrPurc ?? 1;
        public int PricingAppliedOnSales => _inputData?.PricingAppliedOnSales ?? 0;
        public int PricingAppliedOnPurc => _inputData?.PricingAppliedOnPurc ?? 0;
        public string MainUnitName => _inputData?.MainUnitName ?? "";
        public string DualUnitName => _inputData?.DualUnitName ?? "";
        public string PackingUnitName => _inputData?.PackingUnitName ?? "";

        public FrmItemPricesViewModel()
        {
            initializeTopMenu();
            initializeCommands();
            // Both are written to backing fields here; SetData overwrites them again through
            // loadPriceData.
            _wefDate = DateTime.Today;
            _currentPriceData = new MultiPriceDateWiseUI();
            TitleText = "Multiple Price List";
        }
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Sales Price Levels",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }
        private void initializeCommands()
        {
            OkCommand = new RelayCommand(executeOkCommand);
            BackCommand = new RelayCommand(executeBackCommand);
        }
        /// <summary>
        /// Set data from calling window
        /// </summary>
        public void SetData(ItemPricesInput inputData)
        {
            _inputData = inputData;
            // Set title based on sale/purchase
            if (inputData.SaleOrPurc == 2)
            {
                TitleText = "Purchase Price Levels";
                if (TopMenu.Count > 0)
                    TopMenu[0].TitleText = TitleText;
            }
            else
            {
                TitleText = "Sales Price Levels";
                if (TopMenu.Count > 0)
                    TopMenu[0].TitleText = TitleText;
            }
            // A null ItemName turns into an empty string in the concatenation, which leaves just
            // the label.
            ItemInfo = "Item : " + inputData.ItemName?.Trim();
            // Configure column visibility based on CompSettings
            configureColumnVisibility();
            // Load existing price data
            loadPriceData();
            // Raised only after the columns and the price data are ready, so handlers see the
            // final state.
            AfterSetData?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Get data to return to calling window
        /// </summary>
        public List<MultiPriceDateWiseUI> GetData()
        {
            // Returns the live list, not a copy; after an OK that adds a day, this is the newly
            // sorted list that replaced the original.
            return _inputData?.MultiPricesDateWiseCol ?? new List<MultiPriceDateWiseUI>();
        }
        /// <summary>
        /// Set the modified prices collection back to input data
        /// </summary>
        public void SetMultiPricesCol(List<MultiPriceDateWiseUI> pricesCol)
        {
            // This call does nothing before SetData, because there is no input object to hold the
            // list.
            if (_inputData != null)
            {
                _inputData.MultiPricesDateWiseCol = pricesCol;
            }
        }
        /// <summary>
        /// Update current price data from UI bindings
        /// </summary>
        public void UpdateCurrentPriceData(MultiPriceDateWiseUI priceData)
        {
            // Adopts the given object as the edited entry and stamps it with the current WEFDate;
            // passing null throws on the next line.
            _currentPriceData = priceData;
            _currentPriceData.WEFDate = WEFDate;
        }
        private void configureColumnVisibility()
        {
            if (_inputData == null) return;
            // Uses the purchase pricing mode when SaleOrPurc is 2 and the sales mode otherwise.
            // The dual-unit price column shows for modes 1 and 2, and the packing-unit column
            // shows whenever a packing unit name exists.
            int pricingAppliedOn = _inputData.SaleOrPurc == 2
                ? PricingAppliedOnPurc
                : PricingAppliedOnSales;
            // Price columns
            ShowPriceDUColumn = (pricingAppliedOn == 1 || pricingAppliedOn == 2);
            ShowPricePUColumn = !string.IsNullOrEmpty(_inputData.PackingUnitName);
            // Discount columns - show based on ItemWiseDiscountType
            ShowDiscountColumn = Controller.Constants.CompSettings.ItemWiseDiscountType != 3; // Hide for compound only
            ShowCompoundDiscountColumn = Controller.Constants.CompSettings.ItemWiseDiscountType == 1 || Controller.Constants.CompSettings.ItemWiseDiscountType == 2;
            // Markup columns - show based on ItemWiseMarkupType
            ShowMarkupColumn = Controller.Constants.CompSettings.ItemWiseMarkupType != 3; // Hide for compound only
            ShowCompoundMarkupColumn = Controller.Constants.CompSettings.ItemWiseMarkupType == 1 || Controller.Constants.CompSettings.ItemWiseMarkupType == 2;
        }
        private void loadPriceData()
        {
            // With date-wise pricing off, the date field is hidden and the date is pinned to the
            // company start date, or to today if that is DateTime.MinValue, so every save lands on
            // the same day key.
            ShowDateField = Controller.Constants.CompSettings.EnableDatewisePricing;
            if (!Controller.Constants.CompSettings.EnableDatewisePricing)
                _wefDate = (Controller.Constants.CompSettings.BegDate > DateTime.MinValue) ? Controller.Constants.CompSettings.BegDate : DateTime.Today;
            else
                _wefDate = DateTime.Today;

            // Initialize with empty data if no existing data
            if (_inputData?.MultiPricesDateWiseCol == null || _inputData.MultiPricesDateWiseCol.Count == 0)
            {
                _currentPriceData = new MultiPriceDateWiseUI();
                _currentPriceData.WEFDate = _wefDate;
                LastDateInfo = "";
                return;
            }
            // Get the last (most recent) price entry
            var lastPriceData = _inputData.MultiPricesDateWiseCol
                .OrderByDescending(p => p.WEFDate)
                .FirstOrDefault();
            if (Controller.Constants.CompSettings.EnableDatewisePricing)
            {
                // When date-wise pricing is on, the latest entry is edited only if it is dated
                // today. Otherwise a blank entry for today is started, so OK adds a new dated row
                // instead of changing an older one.
                if (lastPriceData != null && lastPriceData.WEFDate.Date == DateTime.Today.Date)
                    _currentPriceData = lastPriceData;
                else
                {
                    _currentPriceData = new MultiPriceDateWiseUI();
                    _currentPriceData.WEFDate = _wefDate;
                }
            }
            else
            {
                // Without date-wise pricing, the latest entry is reused and restamped here with
                // the pinned date, so on OK copyDataToCollection looks it up under that same day.
                _currentPriceData = lastPriceData ?? new MultiPriceDateWiseUI(); 
                _currentPriceData.WEFDate = _wefDate;
            }

            // A MinValue date counts as no date, so no last-entry text is shown.
            if (lastPriceData != null && lastPriceData.WEFDate > DateTime.MinValue)
            {
                LastDateInfo = $"(Last Entry Date {lastPriceData.WEFDate:dd-MM-yyyy})";
            }
            else
            {
                LastDateInfo = "";
            }
        }
        private void executeBackCommand(object obj)
        {
            EntryDone = false;
            IsConfirmed = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        private void executeOkCommand(object obj)
        {
            // Handlers run before the copy, so they can still push edits into the entry or
            // WEFDate, for example through UpdateCurrentPriceData.
            BeforeSave?.Invoke(this, EventArgs.Empty);
            // Copy data from UI to collection
            copyDataToCollection();
            // Raise confirm event
            ConfirmSave();
        }
        private void copyDataToCollection()
        {
            // Before SetData nothing is merged, yet executeOkCommand still calls ConfirmSave, so
            // the window closes as confirmed.
            if (_inputData == null) return;
            // Update the price data with current WEF date
            _currentPriceData.WEFDate = WEFDate;
            if (_inputData.MultiPricesDateWiseCol == null)
                _inputData.MultiPricesDateWiseCol = new List<MultiPriceDateWiseUI>();
            // Find existing entry for this date
            var existingEntry = _inputData.MultiPricesDateWiseCol
                .FirstOrDefault(p => p.WEFDate.Date == WEFDate.Date);
            // If a row exists for that day and the entry has data, the row is replaced at the same
            // index. If the entry has no data, the row is deleted, so clearing every field removes
            // that day's prices.
            if (existingEntry != null)
            {
                // Check if data was actually entered
                if (hasPriceData(_currentPriceData))
                {
                    // Update existing entry
                    int index = _inputData.MultiPricesDateWiseCol.IndexOf(existingEntry);
                    _inputData.MultiPricesDateWiseCol[index] = _currentPriceData;
                }
                else
                {
                    // Remove empty entry
                    _inputData.MultiPricesDateWiseCol.Remove(existingEntry);
                }
            }
            else
            {
                // Add new entry only if data was entered
                if (hasPriceData(_currentPriceData))
                {
                    // A new day is appended and the list is rebuilt in ascending date order; the
                    // result is a new list object that replaces the one held by the input.
                    _inputData.MultiPricesDateWiseCol.Add(_currentPriceData);
                    // Sort by date
                    _inputData.MultiPricesDateWiseCol = _inputData.MultiPricesDateWiseCol
                        .OrderBy(p => p.WEFDate)
                        .ToList();
                }
            }
        }
        
        private bool hasPriceData(MultiPriceDateWiseUI priceData)
        {
            // Check if any price/discount/markup field was entered
            for (int i = 0; i <= 25; i++)
            {
                if (priceData.Prices[i] != 0 ||
                    priceData.PricesDU[i] != 0 ||
                    priceData.PricesPU[i] != 0 ||
                    priceData.MRP[i] != 0 ||
                    priceData.Discounts[i] != 0 ||
                    priceData.Markups[i] != 0 ||
                    !string.IsNullOrEmpty(priceData.CompoundDiscounts[i]) ||
                    !string.IsNullOrEmpty(priceData.CompoundMarkups[i]))
                {
                    return true;
                }
            }
            return false;
        }
        public void ConfirmSave()
        {
            // Can also be called directly, which confirms and closes without merging the entry.
            // Both flags are set before RequestClose, so closing code already sees them.
            EntryDone = true;
            IsConfirmed = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
