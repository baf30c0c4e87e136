/*
 * Lists the vouchers that match a chosen voucher type, series and date range in a selectable grid.
 * It sends the selected vouchers, with an item range, a barcode format and a unit, to
 * BarCodeService to build barcode label rows. Changing voucherType, voucherSeries, startDate or
 * endDate rebuilds the grid through LoadVouchers. Changing bcFormat caches the format's barcode
 * type in _resolvedBarcodeType, which proceed later uses to filter the rows. proceed checks its
 * inputs in a fixed order, raises the progress events around the data call, and then navigates to
 * FrmBCGrid; the back button raises CloseRequested.
 */
using Controller.Printing.Barcode_Printing.Services;
using Controller.Printing.DTOs;
using Controller.Printing.Services;
using Domain.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Presentation.Views.Barcode_Printing;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Globalization;
using System.Collections.ObjectModel;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class frmBCPrintfromVchViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised only by the top bar's back command; the hosting view decides how to close.
        /// </summary>
        public event EventHandler? CloseRequested;

        private string _titleText;
        public string titleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        private string _voucherType;
        public string voucherType
        {
            get => _voucherType;
            set
            {
                // SetProperty returns false when the value is unchanged, so the grid reloads only
                // on a real change.
                if (SetProperty(ref _voucherType, value))
                    LoadVouchers();
            }
        }

        private string _voucherSeries;
        public string voucherSeries
        {
            get => _voucherSeries;
            set
            {
                if (SetProperty(ref _voucherSeries, value))
                    LoadVouchers();
            }
        }

        private string _startDate;
        public string startDate
        {
            get => _startDate;
            set
            {
                if (SetProperty(ref _startDate, value))
                {
                    // isVouchersGridVisible is computed from _startDate, so its change must be
                    // announced by hand before the reload.
                    OnPropertyChanged(nameof(isVouchersGridVisible)); LoadVouchers();
                }
            }
        }

        /// <summary>
        /// True only when startDate parses as dd-MM-yyyy and lies in the current financial year.
        /// For example, "31-13-2024" fails to parse and gives false. endDate plays no part here.
        /// </summary>
        public bool isVouchersGridVisible
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_startDate)) return false;
                var d = parseDate(_startDate);
                return d.HasValue && CommonFunctions.ValidDateInCurFY(d.Value);
            }
        }

        private string _endDate;
        public string endDate
        {
            get => _endDate;
            set
            {
                // An end date that does not parse does not clear the grid; LoadVouchers passes it
                // on as null.
                if (SetProperty(ref _endDate, value))
                    LoadVouchers();
            }
        }

        private string _format;
        public string format
        {
            get => _format;
            set => SetProperty(ref _format, value);
        }

        private string _unit;
        public string unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value);
        }

        private bool _unitEnabled;
        public bool unitEnabled
        {
            get => _unitEnabled;
            set => SetProperty(ref _unitEnabled, value);
        }

        /// <summary>
        /// Starts empty, so the cached barcode type stays 1 until a format is picked.
        /// </summary>
        private string _bcFormat = "";
        public string bcFormat
        {
            get => _bcFormat;
            set
            {
                if (SetProperty(ref _bcFormat, value))
                {
                    // Resolving the type once per change lets proceed read the cached value
                    // instead of working it out again.
                    _resolvedBarcodeType = resolveBarcodeTypeForFormat(_bcFormat);
                }
            }
        }

        /// <summary>
        /// The default must match a unitToIUT case; "Main Unit" maps to 0.
        /// </summary>
        private string _bcUnit = "Main Unit";
        public string bcUnit
        {
            get => _bcUnit;
            set => SetProperty(ref _bcUnit, value);
        }

        private string _itemRange;
        public string itemRange
        {
            get => _itemRange;
            set
            {
                if (SetProperty(ref _itemRange, value))
                {
                    // Both visibility flags are computed from itemRange, so each change must
                    // notify them.
                    OnPropertyChanged(nameof(isItemGroupNameVisible));
                    OnPropertyChanged(nameof(isItemNameVisible));
                }
            }
        }

        private string _itemGroupName;
        public string itemGroupName
        {
            get => _itemGroupName;
            set => SetProperty(ref _itemGroupName, value);
        }

        /// <summary>
        /// Compared with the exact strings in itemRangeList; proceed branches on the same strings.
        /// </summary>
        public bool isItemGroupNameVisible => itemRange == "Group of Items";

        private string _itemName;
        public string itemName
        {
            get => _itemName;
            set => SetProperty(ref _itemName, value);
        }

        public bool isItemNameVisible => itemRange == "One Item";

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> bcFormatList { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> bcUnitList { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> itemRangeList { get; set; }
        /// <summary>
        /// The constructor fills this with five blank rows whose VchCode is 0. proceed treats such
        /// rows as no voucher.
        /// </summary>
        public ObservableCollection<VoucherRowViewModel> Vouchers { get; set; }

        private bool _selectAll;
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                // Only the rows present now are changed; rows that LoadVouchers adds later are not
                // touched.
                if (SetProperty(ref _selectAll, value) && Vouchers != null)
                {
                    foreach (var voucher in Vouchers)
                    {
                        voucher.IsSelected = value;
                    }
                }
            }
        }

        public ICommand proceedCommand { get; }

        /// <summary>
        /// 1 is also the fallback that filterListForBarcodeType passes through unfiltered.
        /// </summary>
        private int _resolvedBarcodeType = 1;

        public bool IsGenerating { get => _isGenerating; set => SetProperty(ref _isGenerating, value); }
        private bool _isGenerating;

        /// <summary>
        /// Raised with an expected duration of 15 seconds before the data call;
        /// CompleteProgressRequested ends it in a finally block.
        /// </summary>
        public event Action<TimeSpan>? StartProgressRequested;
        public event Action? CompleteProgressRequested;

        public frmBCPrintfromVchViewModel()
        {
            titleText = "Print Bar-code from Voucher";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => backCommandExecute())
                }
            };

            Vouchers = new ObservableCollection<VoucherRowViewModel>();
            // Placeholder rows numbered 1 to 5, shown before any voucher type is chosen.
            for (int i = 1; i <= 5; i++)
            {
                Vouchers.Add(new VoucherRowViewModel { SN = i.ToString() });
            }

            // These assignments go through the property setters, so the four filter properties
            // each call LoadVouchers here, which may clear the placeholder rows.
            voucherType = "";
            voucherSeries = "";
            // Today's date in dd-MM-yyyy, the only pattern parseDate accepts.
            startDate = DateTime.Now.ToString("dd-MM-yyyy");
            endDate = DateTime.Now.ToString("dd-MM-yyyy");
            format = "";
            unit = "Main Unit";
            unitEnabled = true;
            itemRange = "All Items";
            itemGroupName = "";
            itemName = "";

            itemRangeList = new ObservableCollection<string> { "All Items", "Group of Items", "One Item" };

            // A failure to list format names is logged and leaves bcFormatList empty; construction
            // does not stop.
            try
            {
                List<string>? fmtNames = new Controller.Printing.Barcode_Printing.Services.BarCodeService().getAllFormatNames();
                if (fmtNames != null)
                {
                    foreach (string f in fmtNames)
                    {
                        bcFormatList.Add(f);
                    }
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("frmBCPrintfromVchViewModel.ctor.loadFormats", "error : " + ex.Message, ex, "", "", 0);
            }

            bcUnitList.Add("Main Unit");
            // "Alt. Unit" is listed only when the company setting allows alternate units.
            // "Packaging Unit" is never listed, although unitToIUT maps it.
            if (Controller.Constants.CompSettings.AlternateUnit)
            {
                bcUnitList.Add("Alt. Unit");
            }
            bcUnitList.Add("Tran. Unit");

            proceedCommand = new RelayCommand(_ => proceed());
        }

        /// <summary>
        /// Returns the format's PaperConfig.BarcodeType when it is positive. It returns 1 for a
        /// blank name, a missing format or paper config, a type of zero or less, or any exception
        /// (which is logged).
        /// </summary>
        private int resolveBarcodeTypeForFormat(string formatName)
        {
            if (string.IsNullOrWhiteSpace(formatName))
            {
                return 1;
            }

            try
            {
                BCPrintFormatDTO? fmt = new Controller.Printing.Barcode_Printing.Services.BarCodeService().loadFormat(formatName);
                if (fmt?.PaperConfig != null && fmt.PaperConfig.BarcodeType > 0)
                {
                    return fmt.PaperConfig.BarcodeType;
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("frmBCPrintfromVchViewModel.resolveBarcodeTypeForFormat", "error : " + ex.Message, ex, "", "", 0);
            }

            return 1;
        }

        /// <summary>
        /// Keeps only the rows that carry the references the barcode type needs: batch references
        /// for types 2 and 5, serial-number references for 3 and 6, and parameter references for 4,
        /// 7 and 8. For example, with type 3 and rows whose SrNoRefCol are [a], null and [], only
        /// the first row is kept. The filtering cases also drop null rows. Any other type returns
        /// the same list instance unchanged, and a null list gives a new empty list.
        /// </summary>
        internal static List<BCDataDTO> filterListForBarcodeType(List<BCDataDTO>? list, int barcodeType)
        {
            if (list == null) return new List<BCDataDTO>();

            switch (barcodeType)
            {
                case 2:
                case 5:
                    return list.Where(d => d != null && d.BatchRefCol != null && d.BatchRefCol.Count > 0).ToList();
                case 3:
                case 6:
                    return list.Where(d => d != null && d.SrNoRefCol != null && d.SrNoRefCol.Count > 0).ToList();
                case 4:
                case 7:
                case 8:
                    return list.Where(d => d != null && d.ParamRefCol != null && d.ParamRefCol.Count > 0).ToList();
                default:
                    return list;
            }
        }

        /// <summary>
        /// Turns the unit label into the code passed to getBCPrintDataForVch: "Alt. Unit" gives 1,
        /// "Tran. Unit" 3, "Packaging Unit" 5, and "Main Unit" or any other text 0.
        /// </summary>
        private static int unitToIUT(string unitName)
        {
            switch (unitName)
            {
                case "Alt. Unit":      return 1;
                case "Tran. Unit":     return 3;
                case "Packaging Unit": return 5;
                default:               return 0; // Main Unit
            }
        }

        /// <summary>
        /// async void, so nothing reaches the command caller; the outer catch logs every exception.
        /// </summary>
        private async void proceed()
        {
            try
            {
                // Stops re-entry while an earlier run is still waiting on the data call.
                if (IsGenerating)
                {
                    return;
                }

                // Rows with VchCode 0, such as the placeholders, do not count, so a grid holding
                // only placeholders is treated as empty.
                if (Vouchers == null || !Vouchers.Any(v => v != null && v.VchCode > 0))
                {
                    PopupService.Instance.FieldInvalidMsg("There is no voucher to print.", "Invalid Data !!");
                    return;
                }

                List<int> vchCodeList = Vouchers.Where(v => v != null && v.IsSelected && v.VchCode > 0).Select(v => v.VchCode).ToList();
                if (vchCodeList.Count == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Kindly select a voucher to proceed further.", "Invalid Data !!");
                    return;
                }

                if (string.IsNullOrWhiteSpace(bcFormat))
                {
                    PopupService.Instance.FieldInvalidMsg("Kindly select a Format Name to proceed further.", "Invalid Data !!");
                    return;
                }

                // Only a format that loads and is flagged FormatNotConfigured stops here; a null
                // result is let through.
                BCPrintFormatDTO? fmt = new Controller.Printing.Barcode_Printing.Services.BarCodeService().loadFormat(bcFormat);
                if (fmt != null && fmt.FormatNotConfigured)
                {
                    if (PopupService.Instance.AskYesNo("It seems like you have not configured the labels in this format. Would you like to configure it now?", "Format Not Configured"))
                    {
                        // Whether or not the user opens the sheet designer, this run ends without
                        // printing.
                        NavigationService.Instance.NavigateTo(new FrmBCSheet(bcFormat));
                    }
                    return;
                }

                BCVchReqDTO bcVchReq = new BCVchReqDTO();
                if (itemRange == "All Items")
                {
                    bcVchReq.allItems = true;
                }
                else if (itemRange == "One Item")
                {
                    if (string.IsNullOrWhiteSpace(itemName))
                    {
                        PopupService.Instance.FieldInvalidMsg("Kindly select an Item Name to proceed further.", "Invalid Data !!");
                        return;
                    }
                    // A result of 0 means no item master has this name.
                    int itemCode = MasterHelper.MasterName2CodeIfExist(itemName, MasterConstants.ITEM_MAST);
                    if (itemCode == 0)
                    {
                        PopupService.Instance.FieldInvalidMsg("Item '" + itemName + "' does not exist.", "Invalid Data !!");
                        return;
                    }
                    bcVchReq.itemCodes.Add(itemCode);
                }
                else if (itemRange == "Group of Items")
                {
                    if (string.IsNullOrWhiteSpace(itemGroupName))
                    {
                        PopupService.Instance.FieldInvalidMsg("Kindly select an Item Group Name to proceed further.", "Invalid Data !!");
                        return;
                    }
                    int groupCode = MasterHelper.MasterName2CodeIfExist(itemGroupName, MasterConstants.IGRP_MAST);
                    if (groupCode == 0)
                    {
                        PopupService.Instance.FieldInvalidMsg("Item Group '" + itemGroupName + "' does not exist.", "Invalid Data !!");
                        return;
                    }

                    // A group is expanded into its item codes through the dashboard repository.
                    IDashboardRepository? dataRepo = ServiceRegistry.Resolve<IDashboardRepository>();
                    if (dataRepo == null)
                    {
                        PopupService.Instance.ShowError("Error", "Unable to resolve item codes for the selected group.");
                        return;
                    }

                    List<int>? chkCodesArr;
                    List<int>? codesArr;
                    dataRepo.getMasterCodesUnderGroupFast(groupCode, 6, MasterConstants.IGRP_MAST, out chkCodesArr, out codesArr, false);

                    // Only chkCodesArr supplies the codes; an empty result stops the run.
                    if (chkCodesArr == null || chkCodesArr.Count == 0)
                    {
                        PopupService.Instance.FieldInvalidMsg("No items found under group '" + itemGroupName + "'.", "Invalid Data !!");
                        return;
                    }

                    bcVchReq.itemCodes.AddRange(chkCodesArr);
                    bcVchReq.allItems = false;
                }

                List<BCDataDTO>? lData = null;
                bool noData = false;
                // A cached type of zero or less falls back to 1.
                int barcodeTypeResolved = _resolvedBarcodeType > 0 ? _resolvedBarcodeType : 1;
                int iut = unitToIUT(bcUnit);

                // The flag is set before the first await, so a second click made during the wait
                // hits the IsGenerating guard.
                IsGenerating = true;
                StartProgressRequested?.Invoke(TimeSpan.FromSeconds(15));
                try
                {
                    // Yields briefly so the UI can show the progress indicator before the
                    // synchronous service call runs.
                    await Task.Delay(100);

                    lData = new Controller.Printing.Barcode_Printing.Services.BarCodeService().getBCPrintDataForVch(vchCodeList, bcVchReq, iut);

                    // Recorded before filtering so the two messages below can be told apart: the
                    // service returned nothing, or filtering removed everything.
                    noData = lData == null || lData.Count == 0;
                    if (!noData && lData != null)
                    {
                        lData = filterListForBarcodeType(lData, barcodeTypeResolved);
                    }
                }
                finally
                {
                    // Runs even if the service throws, so the progress display always closes and
                    // the flag is reset.
                    CompleteProgressRequested?.Invoke();
                    IsGenerating = false;
                }

                if (noData)
                {
                    PopupService.Instance.ShowWarning("No Data", "No barcode rows were generated for the selected vouchers.");
                    return;
                }
                if (lData == null || lData.Count == 0)
                {
                    PopupService.Instance.ShowError("Invalid Data !", "There are no items found for configured reference type in format to print.");
                    return;
                }

                // The grid receives the filtered rows, the barcode type used to filter them, and
                // the format name.
                FrmBCGrid grid = new FrmBCGrid(lData, barcodeTypeResolved, bcFormat);
                NavigationService.Instance.NavigateTo(grid);
            }
            catch (Exception ex)
            {
                // The cleanup is repeated for failures outside the inner try; its own errors are
                // swallowed so the logging still runs.
                try { CompleteProgressRequested?.Invoke(); IsGenerating = false; } catch { }
                Controller.Helpers.CommonFnc.logErrorToFile("frmBCPrintfromVchViewModel.proceed", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        private void backCommandExecute()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds Vouchers from the voucher listing repository. It clears the grid when the type
        /// name maps to 0 or the dates fail their checks. If the repository cannot be resolved, the
        /// grid is left as it was. Any exception is swallowed, which can leave the grid partly
        /// filled.
        /// </summary>
        private void LoadVouchers()
        {
            int typeCode = CommonFnc.fullName2VchType(voucherType);
            if (typeCode == 0)
            {
                Vouchers.Clear();
                return;
            }

            DateTime? fromDate = parseDate(startDate);
            DateTime? toDate   = parseDate(endDate);
            // A start date is required and must lie in the current financial year. An end date is
            // checked only when it parses, so a blank end date passes as null.
            if (!fromDate.HasValue || !CommonFunctions.ValidDateInCurFY(fromDate.Value)
                || (toDate.HasValue && !CommonFunctions.ValidDateInCurFY(toDate.Value)))
            {
                Vouchers.Clear();
                return;
            }

            try
            {
                IVchListingRepository? ro = ServiceRegistry.Resolve<IVchListingRepository>();
                if (ro == null) return;

                var list = ro.getVchList4VchWise(typeCode, fromDate, toDate) ?? new System.Collections.Generic.List<Domain.Entities.Tran1Entity>();

                // Filter by series if specific series is selected
                if (!string.IsNullOrWhiteSpace(voucherSeries) && voucherSeries != "ALL")
                {
                    // A series name that resolves to no master code leaves the list unfiltered
                    // rather than empty.
                    string seriesMasterName = MasterHelper.series2MasterName(typeCode, voucherSeries);
                    int seriesCode = MasterHelper.MasterName2CodeIfExist(seriesMasterName, MasterConstants.SERIES_MAST);
                    if (seriesCode != 0)
                    {
                        list = list.Where(e => e.VchSeriesCode == seriesCode).ToList();
                    }
                }

                Vouchers.Clear();
                // SN counts 1, 2, 3… in list order, apart from VchCode.
                int n = 1;
                foreach (var t in list)
                {
                    // One repository call per voucher to fetch the party name.
                    var (partyName, _, _) = ro.getMastNames(t.VchCode);
                    Vouchers.Add(new VoucherRowViewModel
                    {
                        SN        = n.ToString(),
                        VchCode   = t.VchCode,
                        VoucherNo = t.VchNo?.Trim() ?? "",
                        Date      = t.Date?.ToString("dd-MM-yyyy") ?? "",
                        PartyName = partyName ?? ""
                    });
                    n++;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Exact dd-MM-yyyy under the invariant culture; "05/03/2024", an empty string or null give
        /// null.
        /// </summary>
        private static DateTime? parseDate(string text)
        {
            if (DateTime.TryParseExact(text, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                return d;
            return null;
        }


    }
}
