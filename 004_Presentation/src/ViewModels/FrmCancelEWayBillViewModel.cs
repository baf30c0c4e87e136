/*
 * Finds a voucher by its E-Way Bill number and cancels that E-Way Bill through
 * EWayBillCancelService. The user enters a number in EWayBillNo and runs SearchCommand. search
 * normalizes it, checks the repository for an earlier cancellation, looks up the voucher, fills
 * the display text and warnings, and stores the voucher in _found. CancelEWayBillCommand checks
 * the reason and remarks, asks for confirmation and calls the service, then clears the form,
 * reconciles an already-cancelled bill or searches again, depending on the result. _found links
 * the two commands: typing a different number drops it, so a cancellation acts only on the voucher
 * found for the number on screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// A selectable row holding a voucher's E-Invoice and E-Way Bill fields. Only IsSelected raises
    /// PropertyChanged when set; every other property is a plain auto-property.
    /// </summary>
    public class EWayBillVoucherItem : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isSelected;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsSelected { get => _isSelected; set { _isSelected = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsSelected))); } }
        public long VchCode { get; set; }
        public int VchTypeCode { get; set; }
        public string VchType { get; set; }
        public string VchNo { get; set; }
        public DateTime? Date { get; set; }
        public string PartyName { get; set; }
        public decimal Amount { get; set; }
        public string EInvoiceAckNo { get; set; }
        public DateTime? AckDate { get; set; }
        public string EWayBillNo { get; set; }
        public DateTime? EWayBillDate { get; set; }
        public string TransportName { get; set; }
        public string GRRRNo { get; set; }
        public DateTime? GRRRDate { get; set; }
        public string Station { get; set; }
        public int MCCode { get; set; }
        public int MCCode1 { get; set; }
        public string VchSeries { get; set; }
        public int ApprovalStatus { get; set; }
        public string EInvIRN { get; set; }
        public bool CombinedEInvEWB { get; set; }
        public string QRCode { get; set; }
        public bool IsGrayed { get; set; }
        public bool IsUnapproved { get; set; }

        /// <summary>
        /// The auto-properties give no change notification, so after code sets the E-Invoice or
        /// E-Way Bill fields or IsGrayed directly, calling this makes bound views re-read those
        /// five properties.
        /// </summary>
        public void RefreshBindings()
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(EInvoiceAckNo)));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(AckDate)));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(EWayBillNo)));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(EWayBillDate)));
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsGrayed)));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Holds the search and cancel state for the Cancel E-Way Bill screen. The setters on most
    /// display properties raise PropertyChanged without checking whether the value changed.
    /// </summary>
    public class FrmCancelEWayBillViewModel : ViewModelBase
    {
        private readonly IGSTRepository _gstRepository;
        private readonly EWayBillCancelService _cancelService;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }

        public ObservableCollection<string> ReasonList { get; }

        public string PageTitle => "Cancel E-Way Bill";

        /// <summary>The voucher the search found (null until a successful search; reset when the E-Way Bill No. no longer matches it).</summary>
        private EWayBillVchDTO _found;

        private string _eWayBillNo = "";
        private bool _isDetailsVisible;
        private string _vchNoText = "";
        private string _vchDateText = "";
        private string _vchTypeText = "";
        private string _partyNameText = "";
        private string _amountText = "";
        private string _eWayBillDateText = "";
        private string _transportText = "";
        private string _vehicleNoText = "";
        private string _warningText = "";
        private string _statusText = "";
        private string _selectedReason = "";
        private string _remarks = "";
        private bool _isProcessing;
        private string _processingMessage = "";

        public FrmCancelEWayBillViewModel()
        {
            // The repository comes from the service registry, but the cancel service is built
            // directly and is not shared with other screens.
            _gstRepository = ServiceRegistry.Resolve<IGSTRepository>();
            _cancelService = new EWayBillCancelService();

            // These display strings are mapped to numeric codes by
            // GSTFunc.EWayEInvoiceReasonStr2Num in cancelAsync. Any string that maps to zero or
            // below is rejected there.
            ReasonList = new ObservableCollection<string>
            {
                "Duplicate",
                "Order Cancelled",
                "Data Entry Mistake",
                "Others"
            };

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = PageTitle,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ =>
                    {
                        // When the navigation stack is empty, Back does nothing.
                        if (NavigationService.Instance.CanGoBack)
                            NavigationService.Instance.GoBack();
                    })
                }
            };
            SearchCommand = new RelayCommand(_ => search());
            // The task is discarded, so cancelAsync handles its own failures. Its service call
            // sits inside a try/catch that shows errors in a popup.
            CancelEWayBillCommand = new RelayCommand(o => _ = cancelAsync());
        }

        public string EWayBillNo
        {
            get => _eWayBillNo;
            set
            {
                // Returning early on an equal value avoids clearing StatusText or the found
                // voucher when the view writes back the same text.
                if (_eWayBillNo == value) return;
                _eWayBillNo = value;
                OnPropertyChanged();
                // Any edit hides the result message from the previous search or cancellation.
                StatusText = "";
                // a different number must be searched again before cancellation
                if (_found != null && !string.Equals(
                        EWayBillCancelService.normalizeEWayBillNo(_found.EWayBillNo),
                        EWayBillCancelService.normalizeEWayBillNo(value),
                        StringComparison.OrdinalIgnoreCase))
                    clearFoundOnly();
            }
        }

        public bool IsDetailsVisible
        {
            get => _isDetailsVisible;
            set { _isDetailsVisible = value; OnPropertyChanged(); }
        }

        public string VchNoText
        {
            get => _vchNoText;
            set { _vchNoText = value; OnPropertyChanged(); }
        }

        public string VchDateText
        {
            get => _vchDateText;
            set { _vchDateText = value; OnPropertyChanged(); }
        }

        public string VchTypeText
        {
            get => _vchTypeText;
            set { _vchTypeText = value; OnPropertyChanged(); }
        }

        public string PartyNameText
        {
            get => _partyNameText;
            set { _partyNameText = value; OnPropertyChanged(); }
        }

        public string AmountText
        {
            get => _amountText;
            set { _amountText = value; OnPropertyChanged(); }
        }

        public string EWayBillDateText
        {
            get => _eWayBillDateText;
            set { _eWayBillDateText = value; OnPropertyChanged(); }
        }

        public string TransportText
        {
            get => _transportText;
            set { _transportText = value; OnPropertyChanged(); }
        }

        public string VehicleNoText
        {
            get => _vehicleNoText;
            set { _vehicleNoText = value; OnPropertyChanged(); }
        }

        public string WarningText
        {
            get => _warningText;
            set { _warningText = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsWarningVisible)); }
        }
        /// <summary>
        /// Visibility is derived from the backing field, so the WarningText setter also raises the
        /// change event for this property.
        /// </summary>
        public bool IsWarningVisible => !CommonFnc.BlankStr(_warningText);

        public string StatusText
        {
            get => _statusText;
            set { _statusText = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsStatusVisible)); }
        }
        public bool IsStatusVisible => !CommonFnc.BlankStr(_statusText);

        public string SelectedReason
        {
            get => _selectedReason;
            set { _selectedReason = value; OnPropertyChanged(); }
        }

        public string Remarks
        {
            get => _remarks;
            set { _remarks = value; OnPropertyChanged(); }
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            set { _isProcessing = value; OnPropertyChanged(); }
        }

        public string ProcessingMessage
        {
            get => _processingMessage;
            set { _processingMessage = value; OnPropertyChanged(); }
        }

        public ICommand SearchCommand { get; }
        public ICommand CancelEWayBillCommand { get; }

        /// <summary>
        /// The argument is true only when search finds a voucher. It is false after a blank number,
        /// an already-cancelled bill, a missing voucher, or clear().
        /// </summary>
        public event EventHandler<bool> SearchCompleted;

        /// <summary>
        /// Drops the found voucher and its warnings but keeps the typed number, reason and remarks.
        /// The EWayBillNo setter relies on this so that editing the field does not erase what the
        /// user typed.
        /// </summary>
        private void clearFoundOnly()
        {
            _found = null;
            IsDetailsVisible = false;
            WarningText = "";
        }

        /// <summary>
        /// Runs after a successful cancellation or reconciliation. Setting EWayBillNo here goes
        /// through its setter, and clearFoundOnly then runs again explicitly.
        /// </summary>
        private void clear()
        {
            EWayBillNo = "";
            SelectedReason = "";
            Remarks = "";
            StatusText = "";
            clearFoundOnly();
            SearchCompleted?.Invoke(this, false);
        }

        /// <summary>
        /// Starts from a cleared state, so a failed search never leaves the details of an earlier
        /// voucher visible.
        /// </summary>
        private void search()
        {
            StatusText = "";
            clearFoundOnly();

            var ewb = EWayBillCancelService.normalizeEWayBillNo(EWayBillNo);
            if (CommonFnc.BlankStr(ewb))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify E-Way Bill No.", "E-Way Bill No. !");
                SearchCompleted?.Invoke(this, false);
                return;
            }
            // The normalized text is written to the backing field so the view shows it without
            // running the setter. The setter would clear StatusText and compare against _found,
            // which is already null here.
            if (!string.Equals(EWayBillNo, ewb, StringComparison.Ordinal))
            {
                _eWayBillNo = ewb;
                OnPropertyChanged(nameof(EWayBillNo));
            }

            // already cancelled — don't look the voucher up again
            if (_gstRepository.wasEWayBillAlreadyCancelled(0, ewb, out var cancelledOn, out var cancelledBy))
            {
                // For example, a cancellation time of 5 March 2024 14:30 is shown as 05-03-2024
                // 14:30. The "by" part is left out when cancelledBy is blank.
                StatusText = $"This E-Way Bill was already cancelled on {cancelledOn:dd-MM-yyyy HH:mm}" +
                    (CommonFnc.BlankStr(cancelledBy) ? "" : $" by {cancelledBy}") +
                    ". See the Cancelled E-Way Bills report for details.";
                SearchCompleted?.Invoke(this, false);
                return;
            }

            // Runs only when no earlier cancellation was recorded, and a null result means no
            // matching voucher in the current financial year.
            var vch = _gstRepository.getVchByEWayBillNo(ewb);
            if (vch == null)
            {
                StatusText = "No voucher found with this E-Way Bill No. in the current F.Y. If it belongs to another F.Y., switch to it and cancel from there.";
                SearchCompleted?.Invoke(this, false);
                return;
            }

            _found = vch;
            VchNoText = vch.VchNo ?? "";
            VchDateText = fmtDate(vch.VchDate);
            PartyNameText = vch.PartyName ?? "";
            AmountText = CommonFnc.FormatNum(vch.Amount, 16, 2, true, false);
            EWayBillDateText = fmtDate(vch.EWayBillDate);
            TransportText = vch.TransportName ?? "";
            VehicleNoText = vch.VehicleNo ?? "";
            // Any exception from the type-name lookup leaves the type blank instead of failing the
            // whole search.
            try { VchTypeText = new TranServices().VchType2ShortName(vch.VchTypeCode, 0, true) ?? ""; }
            catch { VchTypeText = ""; }

            // The context says whether the bill is more than 24 hours old and whether the voucher
            // has an E-Invoice. Both only add warning text; neither stops the cancellation.
            var ctx = _cancelService.getCancelContext(vch.VchCode);

            string warnings = "";
            if (ctx.IsBeyond24Hours)
                warnings = "The govt. portal allows cancellation only within 24 hours of generation. " +
                    $"This E-Way Bill was generated on {fmtDate(vch.EWayBillDate)}, which is more than 24 hours ago" +
                    " — the portal will most likely refuse the cancellation.";
            if (ctx.HasEInvoice)
            {
                // The line break is added only when both warnings apply, so a single warning has
                // no leading blank line.
                if (!CommonFnc.BlankStr(warnings)) warnings += "\r\n";
                warnings += "This voucher also has an E-Invoice. Cancelling the E-Way Bill will NOT cancel the E-Invoice — the IRN stays active on the portal.";
            }
            WarningText = warnings;

            // Resets the reason and remarks on each successful search, so values typed for one
            // voucher are not reused for another.
            SelectedReason = "";
            Remarks = "";
            IsDetailsVisible = true;
            SearchCompleted?.Invoke(this, true);
        }

        /// <summary>
        /// Checks run in this order: a voucher must be found, then a reason and remarks must be
        /// given, then the reason must map to a positive code, and finally the user must confirm.
        /// Only then is the portal called.
        /// </summary>
        private async System.Threading.Tasks.Task cancelAsync()
        {
            // _found is null until a search succeeds, and becomes null again if the number is
            // edited to one that no longer matches.
            if (_found == null)
            {
                PopupService.Instance.ShowError("Nothing to Cancel!", "Please search for an E-Way Bill No. first.");
                return;
            }

            if (CommonFnc.BlankStr(SelectedReason))
            {
                PopupService.Instance.FieldInvalidMsg("Reason is mandatory.", "Reason !");
                return;
            }
            if (CommonFnc.BlankStr(Remarks))
            {
                PopupService.Instance.FieldInvalidMsg("Remarks is mandatory.", "Remarks !");
                return;
            }
            int reasonCode = GSTFunc.EWayEInvoiceReasonStr2Num(SelectedReason);
            if (reasonCode <= 0)
            {
                PopupService.Instance.FieldInvalidMsg("Please select a valid cancellation reason.", "Reason !");
                return;
            }

            // Answering No returns before IsProcessing is set, so no busy indicator appears.
            if (!PopupService.Instance.AskYesNo(
                    $"E-Way Bill {_found.EWayBillNo} will be cancelled on the govt. portal.\r\n\r\n" +
                    "A cancelled E-Way Bill cannot be re-activated.\r\n\r\n" +
                    $"Voucher {_found.VchNo} will NOT be cancelled. Do you want to continue?",
                    "Cancel E-Way Bill"))
                return;

            EWayBillCancelResult result;
            try
            {
                // The busy state is cleared both after the await and in the catch block, so a
                // thrown exception does not leave the indicator showing.
                IsProcessing = true;
                ProcessingMessage = "Please wait while the E-Way Bill is being cancelled !!";
                result = await _cancelService.cancelEWayBillAsync(
                    _found.VchCode, reasonCode, Remarks,
                    _found.VchTypeCode, _found.VchSeries ?? "", _found.VchNo ?? "",
                    _found.VchDate, _found.PartyName ?? "");
                IsProcessing = false;

                // On success the form is cleared only after the success popup's callback runs.
                if (result.Success)
                {
                    PopupService.Instance.ShowSuccess(result.Title, result.Message, () => clear());
                    return;
                }

                // The portal reports the bill as already cancelled. If the user agrees, a fresh
                // cancel context is read and passed to reconcileAlreadyCancelled, which records
                // the cancellation and removes the E-Way Bill from the voucher. Its return value
                // decides between the success and warning popups.
                if (result.PortalSaysAlreadyCancelled)
                {
                    if (PopupService.Instance.AskYesNo(result.Message, result.Title))
                    {
                        // record the cancellation and strip the E-Way Bill off the voucher
                        var ctx = _cancelService.getCancelContext(_found.VchCode);
                        bool updated = _cancelService.reconcileAlreadyCancelled(
                            _found.VchCode, _found.VchTypeCode, _found.VchNo ?? "",
                            _found.VchDate, _found.PartyName ?? "", ctx, reasonCode, Remarks);
                        if (updated)
                            PopupService.Instance.ShowSuccess("Updated",
                                $"E-Way Bill {_found.EWayBillNo} has been removed from voucher {_found.VchNo}.\r\n\r\n" +
                                "The entry has been recorded in the Cancelled E-Way Bills Report.",
                                () => clear());
                        else
                            PopupService.Instance.ShowWarning("Not Updated",
                                $"E-Way Bill {_found.EWayBillNo} could not be removed from voucher {_found.VchNo}." +
                                " Please try again, or clear the E-Way Bill details on the voucher manually.");
                    }
                    return;
                }

                // A blocked result with an empty message returns silently. Otherwise, when the
                // popup closes, search runs again unless BlockedForAllVouchers is set, so the
                // details and warnings are refreshed for this voucher.
                if (result.Blocked)
                {
                    if (!CommonFnc.BlankStr(result.Message))
                        PopupService.Instance.ShowWarning(result.Title, result.Message,
                            () => { if (!result.BlockedForAllVouchers) search(); });
                    return;
                }

                // This is any other failure. The form keeps its found voucher, reason and remarks,
                // so the user can retry without searching again.
                PopupService.Instance.ShowWarning(result.Title, result.Message);
            }
            catch (Exception ex)
            {
                // This only matters if the exception happened before the await completed, because
                // the normal path has already cleared the busy flag.
                IsProcessing = false;
                PopupService.Instance.ShowError("Error", $"Error cancelling E-Way Bill: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns an empty string for null, for dates CommonFnc.ifZeroDate treats as zero, and for
        /// any year before 2002. For example, a date in March 2001 shows blank, while one in 2024
        /// is passed to CommonFnc.formatDate.
        /// </summary>
        private static string fmtDate(DateTime? d)
            => d == null || CommonFnc.ifZeroDate((DateTime)d) || ((DateTime)d).Year < 2002
                ? ""
                : CommonFnc.formatDate((DateTime)d, true);
    }
}
