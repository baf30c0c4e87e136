/*
 * Backs the partial data freezing screen with one row per voucher type in vchRows, plus three
 * opening-balance flags. Each row is an enabled flag, a series name and a cut-off date kept as
 * text. The constructor gathers every voucher series the current user has for each type, then
 * fills the rows from the saved freeze config. Rows are reached by reflection as prefix+"Enabled",
 * prefix+"Series" and prefix+"Date", so property names must match the vchRows prefixes. Save
 * rebuilds the whole partial config from the properties and validates each row, stopping at the
 * first failure. It then writes through the freezing repository and reloads the freezing service's
 * cached config.
 */
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;
using System.Collections.ObjectModel;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using FreezingService = Controller.Services.FreezingService;

namespace Presentation.ViewModels
{
    public class FrmDataFreezSelectiveViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds a single top bar entry, assigned once in the constructor; its setter raises no
        /// change notice.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public FrmDataFreezSelectiveViewModel()
        {
            SaveCommand = new RelayCommand(_ => Save());
            // SeriesList must exist before loadSeriesList runs, since that method adds names to
            // it.
            SeriesList = new ObservableCollection<string>();
            loadSeriesList();
            initializeTopMenu();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Partial Data Freezing",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        private void backCmdExecute(object obj)
        {

        }

        /// <summary>Voucher type of each row's properties (the property names' prefix).</summary>
        private static readonly (string prefix, int vchType)[] vchRows =
        {
            ("Sale", 9), ("SaleReturn", 3), ("Purchase", 2), ("PurcReturn", 10), ("Payment", 19), ("Reciept", 14),
            ("Journal", 16), ("Contra", 15), ("DrNote", 17), ("CrNote", 18), ("SQuotation", 26), ("PQuotation", 27),
            ("SOrder", 12), ("POrder", 13), ("DeliveryChallan", 11), ("Indent", 31), ("StockTransfer", 5), ("StockJournal", 8)
        };

        /// <summary>
        /// A flat list of (code, name, voucher type) for every series found. A name used by several
        /// voucher types appears once per type here, and Save matches against this list by type and
        /// name.
        /// </summary>
        private List<SeriesWiseFrzeDTO> _series = new List<SeriesWiseFrzeDTO>();

        private void loadSeriesList()
        {
            // The company's voucher series (names shared by the voucher types are offered once);
            // a row's series is kept as that series of the row's voucher type.
            var repo = ServiceRegistry.Resolve<IFreezingRepository>();
            // Both repositories are needed; if either cannot be resolved, SeriesList stays empty
            // and no saved settings are shown.
            var masters = ServiceRegistry.Resolve<IMasterServiceRepository>();
            if (repo == null || masters == null) return;
            // Maps series code to name. A code with no name in this map is skipped below, and a
            // null map is treated as empty.
            var names = masters.getVchSeriesNameByCodeMap() ?? new Dictionary<int, string>();
            // Codes are fetched per voucher type for the current user, so the same code can be
            // gathered under more than one type.
            foreach (var (_, vchType) in vchRows)
                foreach (int code in masters.getAllVchSeriesCodes(vchType, Controller.Constants.GlobalVars.currUser) ?? new List<int>())
                    if (names.TryGetValue(code, out string name))
                        _series.Add(new SeriesWiseFrzeDTO { VchSeriesCode = code, VchSeriesName = name, VchType = vchType });
            // Distinct uses the default case-sensitive comparison, while Save matches series names
            // case-insensitively.
            foreach (string name in _series.Select(s => s.VchSeriesName).Distinct()) SeriesList.Add(name);
            // Runs once in the constructor, after the series lists are built; a null config is
            // ignored by loadSaved.
            loadSaved(repo.LoadFreezeConfig());
        }

        /// <summary>
        /// The name must be an existing public property: GetProperty returns null for an unknown
        /// name, and the call then throws. The value comes back boxed, and callers cast it to bool
        /// or string.
        /// </summary>
        private object get(string name) => GetType().GetProperty(name).GetValue(this);
        private void set(string name, object value) => GetType().GetProperty(name).SetValue(this, value);

        /// <summary>Shows the partial-freeze settings FreezingRepository keeps for the year.</summary>
        private void loadSaved(FreezeConfigDTO cfg)
        {
            // Only a partial freeze is shown. No saved config, or a full freeze, leaves every row
            // unchecked and empty.
            if (cfg == null || cfg.FreezeType != FreezeType.Partial) return;
            foreach (var (prefix, vchType) in vchRows)
            {
                // A voucher type missing from the saved dictionary, or saved as null, keeps
                // whatever its properties already hold.
                if (cfg.PartialFreezConfig == null || !cfg.PartialFreezConfig.TryGetValue(vchType, out FreezeVchConfigDTO row) || row == null) continue;
                // Each row has one series box, so only the first series of a series-wise row is
                // shown. A date-wise row shows no series.
                var ser = row.FrzeType == PartialFreezeMode.SeriesWise ? row.FrzeCol?.FirstOrDefault() : null;
                set(prefix + "Enabled", row.Frze);
                set(prefix + "Series", ser?.VchSeriesName);
                // A series entry's date takes precedence over the row date. DateTime.MinValue
                // means no date and is shown as empty text, which Save would then refuse if the
                // row is enabled.
                DateTime d = ser?.FrzeDate ?? row.FrzeDate;
                set(prefix + "Date", d == DateTime.MinValue ? "" : d.ToString("dd-MM-yyyy"));
            }
            // The opening-balance flags are copied as they stand, whether or not any voucher row
            // is enabled.
            AccountsOpBalEnabled = cfg.OpAccountBal;
            CostCentresOpBalEnabled = cfg.OpCostCentreBal;
            ItemOpBalEnabled = cfg.OpItemBal;
        }

        /// <summary>
        /// Distinct series names for the rows' series choices, filled by loadSeriesList.
        /// </summary>
        public ObservableCollection<string> SeriesList { get; set; }

        // Checkbox State
        private bool _showMoreVisible;
        public bool ShowMoreVisible
        {
            get => _showMoreVisible;
            set { _showMoreVisible = value; OnPropertyChanged(nameof(ShowMoreVisible)); }
        }

        // Data Freezing
        // Sale
        private bool _saleEnabled;
        /// <summary>
        /// Row for voucher type 9 through the prefix "Sale". As with every row, renaming one of
        /// these three properties breaks the reflection in loadSaved and Save.
        /// </summary>
        public bool SaleEnabled
        {
            get => _saleEnabled;
            set { _saleEnabled = value; OnPropertyChanged(nameof(SaleEnabled)); }
        }

        private string _saleSeries;
        public string SaleSeries
        {
            get => _saleSeries;
            set { _saleSeries = value; OnPropertyChanged(nameof(SaleSeries)); }
        }

        /// <summary>
        /// Each cut-off date is held as free text; Save reads it as DD-MM-YYYY for an enabled type
        /// and refuses an enabled type without one.
        /// </summary>
        private string _saleDate;
        public string SaleDate
        {
            get => _saleDate;
            set { _saleDate = value; OnPropertyChanged(nameof(SaleDate)); }
        }

        // Sale Return

        private bool _saleReturnEnabled;
        /// <summary>
        /// Row for voucher type 3 through the prefix "SaleReturn".
        /// </summary>
        public bool SaleReturnEnabled
        {
            get => _saleReturnEnabled;
            set { _saleReturnEnabled = value; OnPropertyChanged(nameof(SaleReturnEnabled)); }
        }

        private string _saleReturnSeries;
        public string SaleReturnSeries
        {
            get => _saleReturnSeries;
            set { _saleReturnSeries = value; OnPropertyChanged(nameof(SaleReturnSeries)); }
        }

        private string _saleReturnDate;
        public string SaleReturnDate
        {
            get => _saleReturnDate;
            set { _saleReturnDate = value; OnPropertyChanged(nameof(SaleReturnDate)); }
        }


        // Purchase

        private bool _purchaseEnabled;
        /// <summary>
        /// Row for voucher type 2 through the prefix "Purchase".
        /// </summary>
        public bool PurchaseEnabled
        {
            get => _purchaseEnabled;
            set { _purchaseEnabled = value; OnPropertyChanged(nameof(PurchaseEnabled)); }
        }

        private string _purchaseSeries;
        public string PurchaseSeries
        {
            get => _purchaseSeries;
            set { _purchaseSeries = value; OnPropertyChanged(nameof(PurchaseSeries)); }
        }

        private string _purchaseDate;
        public string PurchaseDate
        {
            get => _purchaseDate;
            set { _purchaseDate = value; OnPropertyChanged(nameof(PurchaseDate)); }
        }

        // Purchase Return

        private bool _purcReturnEnabled;
        /// <summary>
        /// Row for voucher type 10. The prefix is "PurcReturn", so these property names must keep
        /// that spelling.
        /// </summary>
        public bool PurcReturnEnabled
        {
            get => _purcReturnEnabled;
            set { _purcReturnEnabled = value; OnPropertyChanged(nameof(PurcReturnEnabled)); }
        }

        private string _purcReturnSeries;
        public string PurcReturnSeries
        {
            get => _purcReturnSeries;
            set { _purcReturnSeries = value; OnPropertyChanged(nameof(PurcReturnSeries)); }
        }

        private string _purcReturnDate;
        public string PurcReturnDate
        {
            get => _purcReturnDate;
            set { _purcReturnDate = value; OnPropertyChanged(nameof(PurcReturnDate)); }
        }


        // Payment

        private bool _paymentEnabled;
        /// <summary>
        /// Row for voucher type 19 through the prefix "Payment".
        /// </summary>
        public bool PaymentEnabled
        {
            get => _paymentEnabled;
            set { _paymentEnabled = value; OnPropertyChanged(nameof(PaymentEnabled)); }
        }

        private string _paymentSeries;
        public string PaymentSeries
        {
            get => _paymentSeries;
            set { _paymentSeries = value; OnPropertyChanged(nameof(PaymentSeries)); }
        }

        private string _paymentDate;
        public string PaymentDate
        {
            get => _paymentDate;
            set { _paymentDate = value; OnPropertyChanged(nameof(PaymentDate)); }
        }

        // Reciept

        private bool _recieptEnabled;
        /// <summary>
        /// Row for voucher type 14. The prefix is "Reciept", and the properties must keep that
        /// spelling to be found.
        /// </summary>
        public bool RecieptEnabled
        {
            get => _recieptEnabled;
            set { _recieptEnabled = value; OnPropertyChanged(nameof(RecieptEnabled)); }
        }

        private string _recieptSeries;
        public string RecieptSeries
        {
            get => _recieptSeries;
            set { _recieptSeries = value; OnPropertyChanged(nameof(RecieptSeries)); }
        }

        private string _recieptDate;
        public string RecieptDate
        {
            get => _recieptDate;
            set { _recieptDate = value; OnPropertyChanged(nameof(RecieptDate)); }
        }


        // Journal

        private bool _journalEnabled;
        /// <summary>
        /// Row for voucher type 16 through the prefix "Journal".
        /// </summary>
        public bool JournalEnabled
        {
            get => _journalEnabled;
            set { _journalEnabled = value; OnPropertyChanged(nameof(JournalEnabled)); }
        }

        private string _journalSeries;
        public string JournalSeries
        {
            get => _journalSeries;
            set { _journalSeries = value; OnPropertyChanged(nameof(JournalSeries)); }
        }

        private string _journalDate;
        public string JournalDate
        {
            get => _journalDate;
            set { _journalDate = value; OnPropertyChanged(nameof(JournalDate)); }
        }

        // Contra

        private bool _contraEnabled;
        /// <summary>
        /// Row for voucher type 15 through the prefix "Contra".
        /// </summary>
        public bool ContraEnabled
        {
            get => _contraEnabled;
            set { _contraEnabled = value; OnPropertyChanged(nameof(ContraEnabled)); }
        }

        private string _contraSeries;
        public string ContraSeries
        {
            get => _contraSeries;
            set { _contraSeries = value; OnPropertyChanged(nameof(ContraSeries)); }
        }

        private string _contraDate;
        public string ContraDate
        {
            get => _contraDate;
            set { _contraDate = value; OnPropertyChanged(nameof(ContraDate)); }
        }



        // Debit Note

        private bool _drNoteEnabled;
        /// <summary>
        /// Row for voucher type 17 through the prefix "DrNote".
        /// </summary>
        public bool DrNoteEnabled
        {
            get => _drNoteEnabled;
            set { _drNoteEnabled = value; OnPropertyChanged(nameof(DrNoteEnabled)); }
        }

        private string _drNoteSeries;
        public string DrNoteSeries
        {
            get => _drNoteSeries;
            set { _drNoteSeries = value; OnPropertyChanged(nameof(DrNoteSeries)); }
        }

        private string _drNoteDate;
        public string DrNoteDate
        {
            get => _drNoteDate;
            set { _drNoteDate = value; OnPropertyChanged(nameof(DrNoteDate)); }
        }


        // Credit Note

        private bool _crNoteEnabled;
        /// <summary>
        /// Row for voucher type 18 through the prefix "CrNote".
        /// </summary>
        public bool CrNoteEnabled
        {
            get => _crNoteEnabled;
            set { _crNoteEnabled = value; OnPropertyChanged(nameof(CrNoteEnabled)); }
        }

        private string _crNoteSeries;
        public string CrNoteSeries
        {
            get => _crNoteSeries;
            set { _crNoteSeries = value; OnPropertyChanged(nameof(CrNoteSeries)); }
        }

        private string _crNoteDate;
        public string CrNoteDate
        {
            get => _crNoteDate;
            set { _crNoteDate = value; OnPropertyChanged(nameof(CrNoteDate)); }
        }


        // Sales Quotation

        private bool _sQuotationEnabled;
        /// <summary>
        /// Row for voucher type 26 through the prefix "SQuotation".
        /// </summary>
        public bool SQuotationEnabled
        {
            get => _sQuotationEnabled;
            set { _sQuotationEnabled = value; OnPropertyChanged(nameof(SQuotationEnabled)); }
        }

        private string _sQuotationSeries;
        public string SQuotationSeries
        {
            get => _sQuotationSeries;
            set { _sQuotationSeries = value; OnPropertyChanged(nameof(SQuotationSeries)); }
        }

        private string _sQuotationDate;
        public string SQuotationDate
        {
            get => _sQuotationDate;
            set { _sQuotationDate = value; OnPropertyChanged(nameof(SQuotationDate)); }
        }

        // Purchase Quotation

        private bool _pQuotationEnabled;
        /// <summary>
        /// Row for voucher type 27 through the prefix "PQuotation".
        /// </summary>
        public bool PQuotationEnabled
        {
            get => _pQuotationEnabled;
            set { _pQuotationEnabled = value; OnPropertyChanged(nameof(PQuotationEnabled)); }
        }

        private string _pQuotationSeries;
        public string PQuotationSeries
        {
            get => _pQuotationSeries;
            set { _pQuotationSeries = value; OnPropertyChanged(nameof(PQuotationSeries)); }
        }

        private string _pQuotationDate;
        public string PQuotationDate
        {
            get => _pQuotationDate;
            set { _pQuotationDate = value; OnPropertyChanged(nameof(PQuotationDate)); }
        }


        // Sales Order

        private bool _sOrderEnabled;
        /// <summary>
        /// Row for voucher type 12 through the prefix "SOrder".
        /// </summary>
        public bool SOrderEnabled
        {
            get => _sOrderEnabled;
            set { _sOrderEnabled = value; OnPropertyChanged(nameof(SOrderEnabled)); }
        }

        private string _sOrderSeries;
        public string SOrderSeries
        {
            get => _sOrderSeries;
            set { _sOrderSeries = value; OnPropertyChanged(nameof(SOrderSeries)); }
        }

        private string _sOrderDate;
        public string SOrderDate
        {
            get => _sOrderDate;
            set { _sOrderDate = value; OnPropertyChanged(nameof(SOrderDate)); }
        }


        // Purchase Order

        private bool _pOrderEnabled;
        /// <summary>
        /// Row for voucher type 13 through the prefix "POrder".
        /// </summary>
        public bool POrderEnabled
        {
            get => _pOrderEnabled;
            set { _pOrderEnabled = value; OnPropertyChanged(nameof(POrderEnabled)); }
        }

        private string _pOrderSeries;
        public string POrderSeries
        {
            get => _pOrderSeries;
            set { _pOrderSeries = value; OnPropertyChanged(nameof(POrderSeries)); }
        }

        private string _pOrderDate;
        public string POrderDate
        {
            get => _pOrderDate;
            set { _pOrderDate = value; OnPropertyChanged(nameof(POrderDate)); }
        }


        // Delivery Challan

        private bool _deliveryChallanEnabled;
        /// <summary>
        /// Row for voucher type 11 through the prefix "DeliveryChallan".
        /// </summary>
        public bool DeliveryChallanEnabled
        {
            get => _deliveryChallanEnabled;
            set { _deliveryChallanEnabled = value; OnPropertyChanged(nameof(DeliveryChallanEnabled)); }
        }

        private string _deliveryChallanSeries;
        public string DeliveryChallanSeries
        {
            get => _deliveryChallanSeries;
            set { _deliveryChallanSeries = value; OnPropertyChanged(nameof(DeliveryChallanSeries)); }
        }

        private string _deliveryChallanDate;
        public string DeliveryChallanDate
        {
            get => _deliveryChallanDate;
            set { _deliveryChallanDate = value; OnPropertyChanged(nameof(DeliveryChallanDate)); }
        }


        // Indent

        private bool _indentEnabled;
        /// <summary>
        /// Row for voucher type 31 through the prefix "Indent".
        /// </summary>
        public bool IndentEnabled
        {
            get => _indentEnabled;
            set { _indentEnabled = value; OnPropertyChanged(nameof(IndentEnabled)); }
        }

        private string _indentSeries;
        public string IndentSeries
        {
            get => _indentSeries;
            set { _indentSeries = value; OnPropertyChanged(nameof(IndentSeries)); }
        }

        private string _indentDate;
        public string IndentDate
        {
            get => _indentDate;
            set { _indentDate = value; OnPropertyChanged(nameof(IndentDate)); }
        }


        // Stock Transfer

        private bool _stockTransferEnabled;
        /// <summary>
        /// Row for voucher type 5 through the prefix "StockTransfer".
        /// </summary>
        public bool StockTransferEnabled
        {
            get => _stockTransferEnabled;
            set { _stockTransferEnabled = value; OnPropertyChanged(nameof(StockTransferEnabled)); }
        }

        private string _stockTransferSeries;
        public string StockTransferSeries
        {
            get => _stockTransferSeries;
            set { _stockTransferSeries = value; OnPropertyChanged(nameof(StockTransferSeries)); }
        }

        private string _stockTransferDate;
        public string StockTransferDate
        {
            get => _stockTransferDate;
            set { _stockTransferDate = value; OnPropertyChanged(nameof(StockTransferDate)); }
        }


        // Stock Journal

        private bool _stockJournalEnabled;
        /// <summary>
        /// Row for voucher type 8 through the prefix "StockJournal".
        /// </summary>
        public bool StockJournalEnabled
        {
            get => _stockJournalEnabled;
            set { _stockJournalEnabled = value; OnPropertyChanged(nameof(StockJournalEnabled)); }
        }

        private string _stockJournalSeries;
        public string StockJournalSeries
        {
            get => _stockJournalSeries;
            set { _stockJournalSeries = value; OnPropertyChanged(nameof(StockJournalSeries)); }
        }

        private string _stockJournalDate;
        public string StockJournalDate
        {
            get => _stockJournalDate;
            set { _stockJournalDate = value; OnPropertyChanged(nameof(StockJournalDate)); }
        }


        // Opening Balances
        private bool _accountsOpBalEnabled;
        /// <summary>
        /// Saved as OpAccountBal. Any of the three opening-balance flags set to true makes
        /// DataFreezed true even with no voucher row enabled.
        /// </summary>
        public bool AccountsOpBalEnabled
        {
            get => _accountsOpBalEnabled;
            set { _accountsOpBalEnabled = value; OnPropertyChanged(nameof(AccountsOpBalEnabled)); }
        }

        private bool _costCentresOpBalEnabled;
        public bool CostCentresOpBalEnabled
        {
            get => _costCentresOpBalEnabled;
            set { _costCentresOpBalEnabled = value; OnPropertyChanged(nameof(CostCentresOpBalEnabled)); }
        }

        private bool _itemOpBalEnabled;
        public bool ItemOpBalEnabled
        {
            get => _itemOpBalEnabled;
            set { _itemOpBalEnabled = value; OnPropertyChanged(nameof(ItemOpBalEnabled)); }
        }



        // Command
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Keeps the flags, series and dates as the year's partial freeze in FreezingRepository's
        /// store (the same settings the data freezing screen's partial option keeps).
        /// </summary>
        private void Save()
        {
            // The repository is resolved again on each save rather than kept from construction.
            var repo = ServiceRegistry.Resolve<IFreezingRepository>();
            if (repo == null)
            {
                MessageBox.Show("Freezing service is not available.", "Partial Data Freezing", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Starts from the stored config so fields this screen does not edit, such as
            // CurrencyCon, are carried over; a null result starts from a new DTO.
            FreezeConfigDTO cfg = repo.LoadFreezeConfig() ?? new FreezeConfigDTO();
            // Must be captured here, before DataFreezed is overwritten further down.
            bool fullyFrozen = cfg.DataFreezed && cfg.FreezeType == FreezeType.Full;
            // The dictionary is replaced, so every voucher type in vchRows gets an entry, disabled
            // ones included.
            cfg.PartialFreezConfig = new Dictionary<int, FreezeVchConfigDTO>();
            foreach (var (prefix, vchType) in vchRows)
            {
                // The casts assume the Enabled property is bool and the Series and Date properties
                // are string.
                bool on = (bool)get(prefix + "Enabled");
                // A null series or date becomes empty text, and surrounding spaces are trimmed
                // before matching and parsing.
                string series = ((string)get(prefix + "Series") ?? "").Trim();
                string dateText = ((string)get(prefix + "Date") ?? "").Trim();
                // The format is exact, so a one-digit day or month fails to parse; on failure date
                // is left at DateTime.MinValue.
                bool dated = DateTime.TryParseExact(dateText, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date);
                // A disabled row needs no valid date and is still stored, with FrzeDate set to
                // MinValue.
                if (on && !dated)
                {
                    MessageBox.Show("Freezing date (DD-MM-YYYY) not specified for " + prefix + ".", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The financial-year check runs only for enabled rows. Its message is shown as
                // given, and nothing is written.
                if (on && !FreezingService.ValidDateInCurFY(date, "Date", out string fyErr))
                {
                    MessageBox.Show(fyErr, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Matches the typed name, ignoring case, against this voucher type's series only.
                // Two codes of the same type sharing a name both match, and every match carries
                // the row's date.
                var col = _series.Where(x => x.VchType == vchType && string.Equals(x.VchSeriesName, series, StringComparison.OrdinalIgnoreCase))
                    .Select(x => new SeriesWiseFrzeDTO { VchSeriesCode = x.VchSeriesCode, VchSeriesName = x.VchSeriesName, VchType = vchType, FrzeDate = date }).ToList();
                // An empty series means a date-wise freeze. A disabled row with an unknown series
                // is stored as date-wise without any warning.
                if (on && series.Length > 0 && col.Count == 0)
                {
                    MessageBox.Show("Series '" + series + "' is not a series of " + prefix + ".", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Example: Sale enabled, no series and a valid date gives type 9, Frze true,
                // DateWise, that date and an empty FrzeCol.
                cfg.PartialFreezConfig[vchType] = new FreezeVchConfigDTO
                {
                    VchType = vchType,
                    Frze = on,
                    FrzeType = col.Count > 0 ? PartialFreezeMode.SeriesWise : PartialFreezeMode.DateWise,
                    FrzeDate = dated ? date : DateTime.MinValue,
                    FrzeCol = col
                };
            }
            cfg.OpAccountBal = AccountsOpBalEnabled;
            cfg.OpCostCentreBal = CostCentresOpBalEnabled;
            cfg.OpItemBal = ItemOpBalEnabled;
            // DataFreezed is true if any row is enabled, any opening flag is set, or the
            // carried-over CurrencyCon is set. With all of them off it is stored as false.
            cfg.DataFreezed = cfg.PartialFreezConfig.Values.Any(v => v.Frze) || cfg.OpAccountBal || cfg.OpCostCentreBal || cfg.OpItemBal || cfg.CurrencyCon;
            // Asked only after every row has passed validation. Any answer but Yes discards the
            // edits and writes nothing.
            if (fullyFrozen && MessageBox.Show("The Data has already been frozen Fully. Do you want to change the Data freezing Level ?", "Continue ?",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            // The cache flush comes after the write, and the service reload comes last, so the
            // reload reads the new settings rather than cached ones.
            repo.UpdatePartialFreeze(cfg);
            repo.FlushDbContextCache();
            FreezingService.ReloadFreezeConfig();
            MessageBox.Show("Partial Data Freezing settings saved.", "Partial Data Freezing", MessageBoxButton.OK, MessageBoxImage.Information);
        }


    }
}
