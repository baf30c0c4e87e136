using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One voucher row of the Update Transport Details / Update Purchase Bill Details grid (FrmUpdateTransportDet).
    /// </summary>
    public class TransportDetRow
    {
        public long VchCode { get; set; }
        public DateTime VchDate { get; set; }
        public string DateFormatted { get; set; } = "";
        public string VchNo { get; set; } = "";
        public string PartyName { get; set; } = "";
        public string Transport { get; set; } = "";
        public string GRNo { get; set; } = "";
        public string GRDate { get; set; } = "";
        public string VehicleNo { get; set; } = "";
        public string Station { get; set; } = "";
        public string PINCode { get; set; } = "";
        public bool EWayBillReqd { get; set; }
        public string Distance { get; set; } = "";
        public int TransportMode { get; set; } = -1;
        public string EWayBillNo { get; set; } = "";
        public DateTime EWayBillDate { get; set; }
        public string PortCode { get; set; } = "";
        public string PurchaseBillNo { get; set; } = "";
        public string PurchaseBillDate { get; set; } = "";
        public double PurchaseBillAmt { get; set; }
    }

    /// <summary>
    /// Update Transport Details (menu: Config, sale vouchers) and Update Purchase Bill Details (purchase vouchers):
    /// lists the vouchers of a type, series and date range picked in the filter options, lets the user edit the
    /// transport or purchase-bill fields in the grid and saves the changed rows back to each voucher.
    /// </summary>
    public class FrmUpdateTransportDetViewModel : ViewModelBase
    {
        private const string ALL = "<<-ALL->>";
        private const int OPT_VCH_TYPE = 272;
        private const int OPT_SERIES = 257;
        private const int OPT_FROM = 1;
        private const int OPT_TO = 2;
        private const int PURCHASE_VCH_TYPE = VoucherConstants.PURCHASE;

        private RepOptionsViewModel _repOptionsVM;
        private bool _isPopupOpen;
        private object _currentPopupPage;
        private Action _onPopupClosed;
        private string _selectedVchType;
        private string _selectedSeries = ALL;
        private DateTime _fromDate;
        private DateTime _toDate;

        public bool IsPurchaseBillMode { get; }
        public List<TransportDetRow> VoucherRows { get; private set; } = new List<TransportDetRow>();

        public event EventHandler TransportGridLoaded;
        public event EventHandler RequestClose;

        public ICommand SaveAndPrintCommand { get; }

        public FrmUpdateTransportDetViewModel(bool purchaseBillMode)
        {
            IsPurchaseBillMode = purchaseBillMode;
            _selectedVchType = CommonFnc.vchType2FullName(purchaseBillMode ? PURCHASE_VCH_TYPE : 9);
            _fromDate = CommonFnc.getFinancialYearStartDate();
            _toDate = DateTime.Today;
            SaveAndPrintCommand = new RelayCommand(_ => save(), _ => VoucherRows.Count > 0);
        }

        /// <summary>Voucher type (full name) whose vouchers are listed; set by the menu before the page loads.</summary>
        public string SelectedVchType
        {
            get => _selectedVchType;
            set
            {
                _selectedVchType = value;
                OnPropertyChanged();
                var c = findControl(OPT_VCH_TYPE);
                if (c != null) c.StringValue = value;
            }
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set => SetProperty(ref _currentPopupPage, value);
        }

        public RepOptionsViewModel RepOptionsVM => _repOptionsVM ?? (_repOptionsVM = buildRepOptionsVM());

        private RepOptionsViewModel buildRepOptionsVM()
        {
            var vmInstance = new RepOptionsViewModel();
            var controls = new ObservableCollection<RepOptionControlInfo>();

            controls.Add(new RepOptionControlInfo
            {
                OptionId = OPT_VCH_TYPE,
                Label = "Select Voucher Type",
                ControlType = RepOptionControlType.Dropdown,
                DropdownItems = new List<string> { _selectedVchType },
                StringValue = _selectedVchType,
                IsEnabled = false,
                IsVisible = true
            });

            var seriesItems = new List<string> { ALL };
            try
            {
                var list = new InvoiceService().GetSeriesList(CommonFnc.fullName2VchType(_selectedVchType));
                if (list != null) seriesItems.AddRange(list);
            }
            catch (Exception) { }
            controls.Add(new RepOptionControlInfo
            {
                OptionId = OPT_SERIES,
                Label = "Voucher Series",
                ControlType = RepOptionControlType.Dropdown,
                DropdownItems = seriesItems,
                StringValue = _selectedSeries,
                IsEnabled = true,
                IsVisible = true
            });
            controls.Add(new RepOptionControlInfo
            {
                OptionId = OPT_FROM,
                Label = "Starting Date",
                ControlType = RepOptionControlType.Date,
                DateValue = _fromDate,
                ForceShowInFilter = true,
                IsEnabled = true,
                IsVisible = true
            });
            controls.Add(new RepOptionControlInfo
            {
                OptionId = OPT_TO,
                Label = "Ending Date",
                ControlType = RepOptionControlType.Date,
                DateValue = _toDate,
                ForceShowInFilter = true,
                IsEnabled = true,
                IsVisible = true
            });

            vmInstance.SetManualOptionControls(controls);
            return vmInstance;
        }

        private RepOptionControlInfo findControl(int optionId)
            => _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == optionId);

        /// <summary>Reads the filter options (series, dates) into the values loadTransportData uses.</summary>
        public void ApplyFromRepOptions()
        {
            var vmOpt = RepOptionsVM;
            var series = findControl(OPT_SERIES);
            if (series != null && !string.IsNullOrEmpty(series.StringValue)) _selectedSeries = series.StringValue;
            var from = findControl(OPT_FROM);
            if (from?.DateValue != null) _fromDate = from.DateValue.Value;
            var to = findControl(OPT_TO);
            if (to?.DateValue != null) _toDate = to.DateValue.Value;
        }

        /// <summary>Loads the vouchers of the chosen type/series/dates with their present transport or bill details.</summary>
        public void loadTransportData()
        {
            var rows = new List<TransportDetRow>();
            try
            {
                int seriesCode = _selectedSeries == ALL ? 0 : MasterHelper.masterName2CodeIfExist(_selectedSeries, MasterConstants.SERIES_MAST);
                var invRepo = ServiceRegistry.Resolve<IInvoiceRepository>();
                var gstRepo = ServiceRegistry.Resolve<IGSTRepository>();

                List<EWayBillVchDTO> vouchers = IsPurchaseBillMode
                    ? invRepo.getVouchersForPurchaseBillDet(_fromDate, _toDate, "", seriesCode, 0L, false)
                    : invRepo.getVouchersForTransportDet(CommonFnc.fullName2VchType(_selectedVchType), _fromDate, _toDate, "", seriesCode, 0L, false);

                foreach (var v in vouchers ?? new List<EWayBillVchDTO>())
                {
                    VchOtherInfoDTO info = gstRepo.loadVchOtherInfo(v.VchCode) ?? new VchOtherInfoDTO();
                    rows.Add(new TransportDetRow
                    {
                        VchCode = v.VchCode,
                        VchDate = v.VchDate,
                        DateFormatted = v.VchDate.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                        VchNo = v.VchNo ?? "",
                        PartyName = v.PartyName ?? "",
                        Transport = info.Transport ?? "",
                        GRNo = info.GRNo ?? "",
                        GRDate = info.GrDate == DateTime.MinValue ? "" : info.GrDate.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                        VehicleNo = info.VehicleNo ?? "",
                        Station = info.Station ?? "",
                        PINCode = info.PINCode ?? "",
                        EWayBillReqd = info.EWayBillReqd,
                        Distance = info.Distance == 0 ? "" : info.Distance.ToString(CultureInfo.InvariantCulture),
                        TransportMode = info.TransportModeCode > 0 ? info.TransportModeCode : -1,
                        EWayBillNo = info.EWayBillNo ?? "",
                        EWayBillDate = info.EWayBillDate,
                        PurchaseBillNo = info.PurchaseBillNo ?? "",
                        PurchaseBillDate = info.PurchaseBillDate ?? "",
                        PurchaseBillAmt = v.OriginalInvValue ?? 0
                    });
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", ex.Message);
            }
            VoucherRows = rows;
            OnPropertyChanged(nameof(VoucherRows));
            TransportGridLoaded?.Invoke(this, EventArgs.Empty);
        }

        private void save()
        {
            try
            {
                var gstRepo = ServiceRegistry.Resolve<IGSTRepository>();
                foreach (var r in VoucherRows)
                {
                    if (IsPurchaseBillMode)
                    {
                        gstRepo.savePurcBillDet(r.VchCode, r.PurchaseBillNo ?? "", CommonFnc.str2Date(r.PurchaseBillDate ?? ""));
                    }
                    else
                    {
                        double distance;
                        double.TryParse(r.Distance, NumberStyles.Any, CultureInfo.InvariantCulture, out distance);
                        gstRepo.saveVchOtherInfo(r.VchCode, r.Transport ?? "", r.GRNo ?? "", CommonFnc.str2Date(r.GRDate ?? ""),
                                                 r.TransportMode, distance, r.VehicleNo ?? "", r.Station ?? "",
                                                 r.EWayBillNo ?? "", r.PortCode ?? "", r.EWayBillDate);
                    }
                }
                PopupService.Instance.ShowSuccess("Saved", IsPurchaseBillMode ? "Purchase bill details updated." : "Transport details updated.");
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", ex.Message);
            }
        }

        public void OpenPopup(Page page, Action onClose)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
            var callback = _onPopupClosed;
            _onPopupClosed = null;
            callback?.Invoke();
        }

        /// <summary>Opens the popup and waits (nested dispatcher frame) until it closes; returns getResult() then.</summary>
        public TResult OpenPopupModal<TResult>(Page page, Func<TResult> getResult)
        {
            TResult result = default(TResult);
            var frame = new System.Windows.Threading.DispatcherFrame();
            _onPopupClosed = () =>
            {
                result = getResult();
                frame.Continue = false;
            };
            CurrentPopupPage = page;
            IsPopupOpen = true;
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            return result;
        }
    }
}
