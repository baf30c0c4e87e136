/*
 * Drives a screen that picks vouchers by type, series and date range and prints barcode labels for
 * their items. The bound properties hold the user's choices, and fixed option lists feed the combo
 * boxes; the format list and the item list are read from services once, when the view-model is
 * built. Proceed checks the inputs in order and turns the item range into item codes. It then
 * fetches and filters the vouchers, rewrites the grid with them, and passes the generated label
 * rows to the barcode grid page. Back goes back in the navigation host, closes a secondary window,
 * or raises RequestClose for the host.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View-model for the print-barcode-from-voucher screen; the voucher grid starts with empty rows
    /// and Proceed fills it with the vouchers it prints.
    /// </summary>
    public class FrmBCPrintFromVchDirectViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Header bar model, built in the constructor, where its back command is wired to
        /// backCmdExecute.
        /// </summary>
        private TopBarMenuMasterViewModel _topMenu;
        private string _voucherType;
        /// <summary>
        /// "ALL" skips the series filter in proceedExecute; any other name must resolve to a series
        /// master, or Proceed stops.
        /// </summary>
        private string _voucherSeries = "ALL";
        /// <summary>
        /// Starts as the hint text, which fails the dd-MM-yyyy parse in proceedExecute, so Proceed
        /// warns until real dates are typed; the end date starts the same way.
        /// </summary>
        private string _startDateText = "DD-MM-YYYY";
        private string _endDateText = "DD-MM-YYYY";
        private string _unit;
        private string _format;
        /// <summary>
        /// Null, blank or "All Items" means every item; "Item Group" makes SelectItem name a group,
        /// and any other value makes it name a single item.
        /// </summary>
        private string _selectItemRange;
        private string _selectItem;
        private bool _dontClubItemWiseQty = true;

        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set => setProperty(ref _topMenu, value);
        }

        public string VoucherType
        {
            get => _voucherType;
            set => setProperty(ref _voucherType, value);
        }

        public string VoucherSeries
        {
            get => _voucherSeries;
            set => setProperty(ref _voucherSeries, value);
        }

        public string StartDateText
        {
            get => _startDateText;
            set => setProperty(ref _startDateText, value);
        }

        public string EndDateText
        {
            get => _endDateText;
            set => setProperty(ref _endDateText, value);
        }

        public string Unit
        {
            get => _unit;
            set => setProperty(ref _unit, value);
        }

        public string Format
        {
            get => _format;
            set => setProperty(ref _format, value);
        }

        public string SelectItemRange
        {
            get => _selectItemRange;
            set => setProperty(ref _selectItemRange, value);
        }

        public string SelectItem
        {
            get => _selectItem;
            set => setProperty(ref _selectItem, value);
        }

        public bool DontClubItemWiseQty
        {
            get => _dontClubItemWiseQty;
            set => setProperty(ref _dontClubItemWiseQty, value);
        }

        /// <summary>
        /// Grid rows. proceedExecute reads the ticked voucher numbers from this list and then
        /// replaces its contents, so the ticks set before Proceed decide which vouchers print.
        /// </summary>
        public ObservableCollection<VoucherDetailViewModel> VoucherList { get; set; }

        public ObservableCollection<string> VoucherTypeOptions { get; } = new ObservableCollection<string>
        {
            "Sales", "Purchase", "Sales Return", "Purchase Return"
        };

        public ObservableCollection<string> VoucherSeriesOptions { get; } = new ObservableCollection<string>
        {
            "ALL", "Main", "Branch"
        };

        public ObservableCollection<string> UnitOptions { get; } = new ObservableCollection<string>
        {
            "Main Unit", "Alt. Unit", "Tran. Unit"
        };

        /// <summary>The label formats kept by the bar code service.</summary>
        public ObservableCollection<string> FormatOptions { get; } = new ObservableCollection<string>(
            new Controller.Printing.Barcode_Printing.Services.BarCodeService().getAllFormatNames() ?? new System.Collections.Generic.List<string>());

        public ObservableCollection<string> ItemRangeOptions { get; } = new ObservableCollection<string>
        {
            "All Items", "Selected Items", "Item Group"
        };

        /// <summary>The company's items (for Selected Items; an item group's name is typed for Item Group).</summary>
        public ObservableCollection<string> ItemOptions { get; } = new ObservableCollection<string>(
            Controller.Helpers.OtherServices.getMasterNamesList(MasterConstants.ITEM_MAST, 0) ?? new System.Collections.Generic.List<string>());

        public ICommand ProceedCommand { get; }

        /// <summary>
        /// Raised by backCmdExecute whenever it does not navigate back, so the host can close the
        /// page.
        /// </summary>
        public event EventHandler RequestClose;

        public FrmBCPrintFromVchDirectViewModel()
        {
            _topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Print Barcode from Voucher",
                ShowStarButton = false,
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                UsedForListing = false
            };
            _topMenu.BackCommand = new RelayCommand(backCmdExecute);

            ProceedCommand = new RelayCommand(proceedExecute);

            // Fills the grid with six blank rows; their null voucher numbers keep them out of the
            // ticked list in proceedExecute.
            initializeVoucherList();
        }

        private void initializeVoucherList()
        {
            VoucherList = new ObservableCollection<VoucherDetailViewModel>();
            for (int i = 0; i < 6; i++)
            {
                VoucherList.Add(new VoucherDetailViewModel());
            }
        }

        private void backCmdExecute(object obj)
        {
            // A command parameter that is not a DependencyObject skips navigation and window
            // handling and only raises RequestClose.
            if (obj is DependencyObject d)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                // Inside a navigation host with history, going back is the whole action; returning
                // here means RequestClose is not raised.
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }
                var window = Window.GetWindow(d);
                // The application's main window is not closed here; a secondary window hosting the
                // page is closed before RequestClose is raised.
                if (window != Application.Current?.MainWindow) window?.Close();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows a warning box with this screen's title; each failed check in proceedExecute calls
        /// it and then returns.
        /// </summary>
        private static void warn(string msg) => MessageBox.Show(msg, "Print Barcode from Voucher", MessageBoxButton.OK, MessageBoxImage.Warning);

        /// <summary>
        /// Prints the item labels of the chosen vouchers as frmBCPrintfromVch does: the vouchers of
        /// the type and series dated between the two dates (only the ticked ones when any are
        /// ticked), their items in the chosen range, in the chosen format and unit.
        /// </summary>
        private void proceedExecute(object obj)
        {
            var fmtCulture = System.Globalization.CultureInfo.InvariantCulture;
            // A voucher type name that does not map gives 0, which is rejected just below.
            int vchType = Controller.Helpers.CommonFnc.fullName2VchType(VoucherType);
            // The non-short-circuit & runs both parses, so from and to are always assigned. dated
            // is true only when both texts match dd-MM-yyyy exactly; a text like "1-4-25" fails
            // because day, month and year need two, two and four digits.
            bool dated = DateTime.TryParseExact(StartDateText, "dd-MM-yyyy", fmtCulture, System.Globalization.DateTimeStyles.None, out DateTime from)
                & DateTime.TryParseExact(EndDateText, "dd-MM-yyyy", fmtCulture, System.Globalization.DateTimeStyles.None, out DateTime to);
            if (vchType == 0) { warn("Kindly select a Voucher Type to proceed further."); return; }
            // An end date before the start date is rejected; equal dates are allowed and cover a
            // single day.
            if (!dated || to < from) { warn("Kindly enter the starting and ending dates (DD-MM-YYYY)."); return; }
            if (string.IsNullOrWhiteSpace(Format)) { warn("Kindly select a Format Name to proceed further."); return; }
            var barCodes = new Controller.Printing.Barcode_Printing.Services.BarCodeService();
            var fmt = barCodes.loadFormat(Format);
            // A format that cannot be loaded, or is flagged as not configured, stops here before
            // any voucher is read.
            if (fmt == null || fmt.FormatNotConfigured) { warn("The labels of format '" + Format + "' are not configured."); return; }

            // When allItems is true, itemCodes stays empty. Otherwise the branch below fills it
            // with one item code, or with every item code under the group.
            var req = new Controller.Printing.DTOs.BCVchReqDTO { allItems = string.IsNullOrWhiteSpace(SelectItemRange) || SelectItemRange == "All Items" };
            if (!req.allItems)
            {
                bool group = SelectItemRange == "Item Group";
                // A result of 0 is treated as a missing master and gives the warning below.
                int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(SelectItem, group ? 5 : 6);
                if (code == 0) { warn((group ? "Item Group '" : "Item '") + SelectItem + "' does not exist."); return; }
                if (group)
                {
                    System.Collections.Generic.List<int> inGroup = null, codes;
                    // If the repository is not registered, the call is skipped, inGroup stays null
                    // and the no-items warning is shown.
                    Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IDashboardRepository>()?
                        .getMasterCodesUnderGroupFast(code, 6, MasterConstants.IGRP_MAST, out inGroup, out codes, false);
                    if (inGroup == null || inGroup.Count == 0) { warn("No items found under group '" + SelectItem + "'."); return; }
                    req.itemCodes.AddRange(inGroup);
                }
                else req.itemCodes.Add(code);
            }

            // The vouchers of the type (and series) in the period, as frmBCPrintfromVch lists them.
            var listing = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IVchListingRepository>();
            // A missing listing repository gives an empty list, so the grid is cleared and the
            // no-voucher warning follows; the loop below then never runs, so the null listing is
            // never used.
            var vouchers = listing?.getVchList4VchWise(vchType, from, to) ?? new System.Collections.Generic.List<Domain.Entities.Tran1Entity>();
            if (!string.IsNullOrWhiteSpace(VoucherSeries) && VoucherSeries != "ALL")
            {
                // The shown series name is turned into a master name for this voucher type before
                // its code is looked up; 0 means the series is unknown.
                int seriesCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(Controller.Helpers.MasterHelper.series2MasterName(vchType, VoucherSeries), MasterConstants.SERIES_MAST);
                if (seriesCode == 0) { warn("Series '" + VoucherSeries + "' does not exist."); return; }
                vouchers = vouchers.Where(v => v.VchSeriesCode == seriesCode).ToList();
            }
            // Read before the grid is cleared; an empty list means every voucher in the period is
            // chosen.
            var ticked = VoucherList.Where(v => v.IsSelected && !string.IsNullOrEmpty(v.VoucherNo)).Select(v => v.VoucherNo).ToList();
            // Voucher numbers are compared after trimming, the same way they are written into the
            // grid, so a ticked "S/12" matches a stored "S/12  ".
            var chosen = vouchers.Where(v => ticked.Count == 0 || ticked.Contains(v.VchNo?.Trim())).ToList();
            // The grid is rebuilt with every voucher of the period and series, ticked where
            // chosen, before the empty check, so the user sees the list even when nothing prints.
            VoucherList.Clear();
            foreach (var v in vouchers)
                VoucherList.Add(new VoucherDetailViewModel { IsSelected = chosen.Contains(v), VoucherNo = v.VchNo?.Trim(), Date = v.Date?.ToString("dd-MM-yyyy"), PartyName = listing.getMastNames(v.VchCode).partyName });
            if (chosen.Count == 0) { warn("There is no voucher to print."); return; }

            // "Alt. Unit" gives 1, "Tran. Unit" gives 3, and "Main Unit" or no selection gives 0.
            int unitCode = Unit == "Alt. Unit" ? 1 : Unit == "Tran. Unit" ? 3 : 0;
            // The format's own barcode type is used when it is set above 0; otherwise 1 is used.
            int barcodeType = fmt.PaperConfig != null && fmt.PaperConfig.BarcodeType > 0 ? fmt.PaperConfig.BarcodeType : 1;
            var data = barCodes.getBCPrintDataForVch(chosen.Select(v => v.VchCode).ToList(), req, unitCode);
            // Rows are filtered for the barcode type, and an empty result stops with a warning
            // instead of opening an empty grid.
            data = frmBCPrintfromVchViewModel.filterListForBarcodeType(data, barcodeType);
            if (data.Count == 0) { warn("No barcode rows were generated for the selected vouchers."); return; }
            Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.Barcode_Printing.FrmBCGrid(data, barcodeType, Format));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool setProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so an equal string or a repeated null returns false without
            // raising PropertyChanged.
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// One row of the voucher grid; each setter raises PropertyChanged only when the value actually
    /// changes.
    /// </summary>
    public class VoucherDetailViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _voucherNo;
        private string _date;
        private string _partyName;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    onPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string VoucherNo
        {
            get => _voucherNo;
            set
            {
                if (_voucherNo != value)
                {
                    _voucherNo = value;
                    onPropertyChanged(nameof(VoucherNo));
                }
            }
        }

        public string Date
        {
            get => _date;
            set
            {
                if (_date != value)
                {
                    _date = value;
                    onPropertyChanged(nameof(Date));
                }
            }
        }

        public string PartyName
        {
            get => _partyName;
            set
            {
                if (_partyName != value)
                {
                    _partyName = value;
                    onPropertyChanged(nameof(PartyName));
                }
            }
        }
        public VoucherDetailViewModel() { }
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
