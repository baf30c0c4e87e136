/*
 * Backs a grid form where an account's opening balance is split into bill-by-bill references, each
 * with a date, amount, Dr/Cr side, due date, group and narration. Grid edits reach the row objects
 * through updateFromGrid, and each row's Amount or DC change recalculates the net footer total.
 * Rows arrive either as copies through SetData or from transfer records through
 * populateFromTran3List. On OK, pending grid values are synced, rows are validated and converted
 * back to transfer records, and the cross-branch check runs before save and close are raised. The
 * opening total handed in through SetData drives the full-allocation check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Registry;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Carries the converted reference records back to the caller when the form closes, plus a flag
    /// for whether the close followed a successful save.
    /// </summary>
    public class BBDetailResultEventArgs : EventArgs
    {
        public List<BillByBillDetDto> BBDetails { get; }
        public bool IsSaved { get; }

        public BBDetailResultEventArgs(List<BillByBillDetDto> bbDetails, bool isSaved)
        {
            BBDetails = bbDetails;
            IsSaved = isSaved;
        }
    }
    
    /// <summary>
    /// Holds one grid's worth of editable rows and keeps the footer total in step with them through
    /// each row's PropertyChanged subscription.
    /// </summary>
    public class FrmBBDetOfOpBalViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool isPopupMode = false;

        // Footer Properties
        private string _totalAmount;
        private string _totalDC;
        /// <summary>
        /// Opening total and side supplied by SetData; validateEntries compares the allocated rows
        /// against these when full adjustment is enabled.
        /// </summary>
        private string _originalTotalAmount;
        private string _originalTotalDC;

        // Header Properties
        private string _masterNameCaption;
        private string _valueInfoCaption;

        // Events for View to handle
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Receives the live row collection and the current footer strings, not copies.
        /// </summary>
        public event EventHandler<BBDetailsData> SaveRequested;
        public event EventHandler CloseRequested;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public string TotalAmount
        {
            get => _totalAmount;
            set { _totalAmount = value; onPropertyChanged(nameof(TotalAmount)); }
        }

        public string TotalDC
        {
            get => _totalDC;
            set { _totalDC = value; onPropertyChanged(nameof(TotalDC)); }
        }
        public string OriginalTotalAmount
        {
            get => _originalTotalAmount;
            set { _originalTotalAmount = value; onPropertyChanged(nameof(OriginalTotalAmount)); }
        }
        public string OriginalTotalDC
        {
            get => _originalTotalDC;
            set { _originalTotalDC = value; onPropertyChanged(nameof(OriginalTotalDC)); }
        }

        public ICommand OKCommand { get; }

        /// <summary>
        /// Invoked first on OK so that values still held by the grid control are written into the
        /// rows before they are validated.
        /// </summary>
        public System.Action SyncGridAction { get; set; }

        /// <summary>
        /// These two choose the branch stamped on converted records; see convertToTran3List.
        /// </summary>
        public bool OPBalBranchWise { get; set; }
        public int InputBranchCode { get; set; }
        public Func<List<BillByBillDetDto>, string> CrossBranchRefValidator { get; set; }

        /// <summary>
        /// Trims and compares references case-insensitively, and only against rows whose branch
        /// differs from p_BranchCode. Same-branch repeats therefore pass. It stops at the first
        /// clash and returns its message; null lists or no clash give an empty string. Example: a
        /// new row " inv1 " checked for branch 5 against an existing "INV1" of branch 7 returns a
        /// message naming both branches.
        /// </summary>
        public static string FindCrossBranchDuplicateRef(List<BillByBillDetDto> p_NewRows, List<BillByBillDetDto> p_AllRefs, long p_BranchCode)
        {
            if (p_NewRows == null || p_AllRefs == null) return "";

            foreach (var l_Row in p_NewRows)
            {
                string l_RefNo = l_Row?.RefNo?.Trim();
                if (string.IsNullOrWhiteSpace(l_RefNo)) continue;

                var l_ExistingRow = p_AllRefs.Find(r => r != null
                    && r.tmpBranchCode != p_BranchCode
                    && !string.IsNullOrWhiteSpace(r.RefNo)
                    && string.Equals(r.RefNo.Trim(), l_RefNo, StringComparison.OrdinalIgnoreCase));

                if (l_ExistingRow != null)
                {
                    return "Duplicate Reference (" + l_RefNo + "); of Branch " + 
                           getBranchStr(l_ExistingRow.tmpBranchCode) + " and " + 
                           getBranchStr(p_BranchCode) + ".";
                }
            }
            return "";
        }

        public string MasterNameCaption
        {
            get => _masterNameCaption;
            set { _masterNameCaption = value; onPropertyChanged(nameof(MasterNameCaption)); }
        }

        public string ValueInfoCaption
        {
            get => _valueInfoCaption;
            set { _valueInfoCaption = value; onPropertyChanged(nameof(ValueInfoCaption)); }
        }

        /// <summary>
        /// The branch part is added only when the current user's branch code is 0 and opening
        /// balances are branch-wise, so users tied to one branch see just the account name.
        /// </summary>
        public void setHeaderInfo(string p_MasterName1, double p_Value1, bool p_OPBalBranchWise, long p_BranchCode)
        {
            string l_BranchStr = "";
            if (MasterHelper.getBranchCodeForCurUser() == 0 && p_OPBalBranchWise)
            {
                l_BranchStr = " ; Branch : " + getBranchStr(p_BranchCode);
            }

            MasterNameCaption = "Account : " + (p_MasterName1 ?? "").Trim() + l_BranchStr;
            ValueInfoCaption = "Amount : " + Controller.Constants.CompSettings.CurSymbol + "  " + 
                                CommonFnc.formatAmountWithDC(p_Value1, 16, Controller.Constants.CompSettings.CurDecimal, false, true, false);
        }

        /// <summary>
        /// Branch code 0 is shown as the fixed "Other" label; any other code is looked up by name.
        /// Both forms are wrapped in single quotes.
        /// </summary>
        private static string getBranchStr(long p_BranchCode)
        {
            return p_BranchCode != 0 ? "' " + MasterHelper.masterCode2NameIfExist(p_BranchCode) + " '" : "' <<--Other-->> '";
        }

        /// <summary>
        /// Raised only after validation and the cross-branch check pass, with the records from
        /// convertToTran3List.
        /// </summary>
        public event EventHandler<BBDetailResultEventArgs> RequestClose;

        public ObservableCollection<BBDetailItem> BBDetails { get; set; } = new ObservableCollection<BBDetailItem>();


        /// <summary>
        /// Builds only the default rows and the zero footer; the top menu and OKCommand are created
        /// only by the other constructor.
        /// </summary>
        public FrmBBDetOfOpBalViewModel()
        {
            initializeDefaultRows();
            TotalAmount = "0.00";
            TotalDC = "D";
        }

        /// <summary>
        /// Replaces the collection created by the field initializer, then fills it with blank rows
        /// before the footer starts at 0.00 D.
        /// </summary>
        public FrmBBDetOfOpBalViewModel(bool isPopup)
        {
            this.isPopupMode = isPopup;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
                    {
                        new TopBarMenuMasterViewModel
                        {
                            TitleText = "Bill-by-Bill Details of Opening Balance",
                            UsedForListing = false,
                            StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                            BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                            SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                            BackCommand = new RelayCommand(executeBackCommand)
                        }
                    };
            BBDetails = new ObservableCollection<BBDetailItem>();
            initializeDefaultRows();
            TotalAmount = "0.00";
            TotalDC = "D";

            // Initialize commands
            OKCommand = new RelayCommand(executeOKCommand);
        }

        // Sets the data initially (e.g. from Popup call)
        public void SetData(ObservableCollection<BBDetailItem> items, string totalAmount, string totalDC)
        {
            // An empty or null list keeps the current rows. Otherwise each item is copied into a
            // new row with its own change subscription, so edits here do not touch the caller's
            // objects. The footer is recalculated from the copied rows rather than taken from
            // totalAmount; that argument only becomes the original total.
            if (items != null && items.Count > 0)
            {
                BBDetails.Clear();
                foreach (var item in items)
                {
                    // Copy so the rows can be edited independently
                    var newItem = new BBDetailItem
                    {
                        SN = item.SN,
                        Ref = item.Ref,
                        Dated = item.Dated,
                        Amount = item.Amount,
                        DC = item.DC,
                        DueDate = item.DueDate,
                        Group = item.Group,
                        Narration = item.Narration
                    };
                    newItem.PropertyChanged += onItemPropertyChanged;
                    BBDetails.Add(newItem);
                }
            }

            if (!string.IsNullOrEmpty(totalAmount))
            {
                OriginalTotalAmount = totalAmount;
            }
            if (!string.IsNullOrEmpty(totalDC))
            {
                OriginalTotalDC = totalDC;
            }

            // Initial calc
            calculateTotal();
        }

        /// <summary>
        /// Clears every row first, so each call leaves exactly the configured count of blank rows
        /// numbered from 1.
        /// </summary>
        private void initializeDefaultRows()
        {
            // Row count from the grid limits, 64 if not set
            BBDetails.Clear();

            MaxElmtInGridDTO l_MaxElmtInGridDTO = Controller.Registry.ServiceRegistry.Resolve<IMasterServiceRepository>().getMaxElmtInGrid();
            // A MaxBill of zero or less falls back to 64 rows.
            int maxRows = l_MaxElmtInGridDTO.MaxBill > 0 ? l_MaxElmtInGridDTO.MaxBill : 64;
            for (int i = 0; i < maxRows; i++)
            {
                var item = new BBDetailItem
                {
                    SN = i + 1, // Use 1-based as legacy
                    Ref = string.Empty,
                    Dated = null,
                    Amount = 0,
                    DC = string.Empty,
                    DueDate = null,
                    Group = string.Empty,
                    Narration = string.Empty
                };
                item.PropertyChanged += onItemPropertyChanged;
                BBDetails.Add(item);
            }
        }

        /// <summary>
        /// Ref edits do not trigger a recalculation here, although calculateTotal only counts rows
        /// that have a Ref.
        /// </summary>
        private void onItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BBDetailItem.Amount) || e.PropertyName == nameof(BBDetailItem.DC))
            {
                calculateTotal();
            }
        }

        /// <summary>
        /// Counts only rows with a non-blank Ref, and a DC other than exactly "D" or "C" adds to
        /// neither side. The net is debit minus credit, and its sign picks the footer side.
        /// Example: D 500 and C 200 gives 300.00 D, while D 100 and C 250 gives -150 and shows
        /// 150.00 C. A zero net shows 0.00 D.
        /// </summary>
        private void calculateTotal()
        {
            double total = 0;
            double totalDr = 0;
            double totalCr = 0;

            foreach (var item in BBDetails)
            {
                if (!string.IsNullOrWhiteSpace(item.Ref))
                {
                    if (item.DC == "D")
                    {
                        totalDr += item.Amount;
                    }
                    else if (item.DC == "C")
                    {
                        totalCr += item.Amount;
                    }
                }
            }

            total = totalDr - totalCr; // Net Amount

            // Legacy footer: Dr/Cr based on final amount sign
            string finalDC = (total >= 0) ? "D" : "C";
            total = Math.Abs(total);

            TotalAmount = total.ToString("F2");
            TotalDC = finalDC;
        }

        /// <summary>
        /// Returns null for a row outside the collection. Column 0 and unknown columns change
        /// nothing. Unparsable dates keep the previous date, but unparsable amounts become 0.
        /// Setting Amount or DC recalculates the footer through the row subscription.
        /// </summary>
        public BBDetailItem updateFromGrid(int row, int col, string value)
        {
            if (row < 0 || row >= BBDetails.Count) return null;

            var item = BBDetails[row];

            // Columns: 0=S, 1=Ref, 2=Date, 3=Amt, 4=D/C, 5=DueDate, 6=Group, 7=Narr

            switch (col)
            {
                case 1: // Ref
                    item.Ref = value;
                    break;
                case 2: // Dated
                    if (DateTime.TryParse(value, out DateTime d)) item.Dated = d;
                    break;
                case 3: // Amt
                    if (double.TryParse(value, out double amt))
                    {
                        item.Amount = amt;
                    }
                    else
                    {
                        item.Amount = 0;
                    }
                    break;
                case 4: // D/C
                    item.DC = value; // Expecting 'D' or 'C'
                    break;
                case 5: // Due Date
                    if (DateTime.TryParse(value, out DateTime dd)) item.DueDate = dd;
                    break;
                case 6: // Group
                    item.Group = value;
                    break;
                case 7: // Narr
                    item.Narration = value;
                    break;
            }
            
            return item;
        }

        // Logic to process Tran3 list (equivalent to Form_Load fill from gObj_FrmScreens_P)
        public void populateFromTran3List(List<BillByBillDetDto> tran3List)
        {
            // Resetting to blank rows first clears values from any earlier load. Records beyond
            // the row count are dropped, and an empty list leaves only blank rows.
            initializeDefaultRows();

            if (tran3List == null || tran3List.Count == 0) return;

            for (int i = 0; i < tran3List.Count && i < BBDetails.Count; i++)
            {
                var src = tran3List[i];
                BBDetails[i].Ref = src.RefNo ?? string.Empty;
                // DateTime.MinValue in the record means no date and becomes an empty cell;
                // convertToTran3List writes the reverse.
                BBDetails[i].Dated = src.Date == DateTime.MinValue ? (DateTime?)null : src.Date;
                BBDetails[i].Amount = Math.Abs(src.Value1);
                // A Value1 of zero becomes a credit row, since only negatives map to D.
                BBDetails[i].DC = src.Value1 < 0 ? "D" : "C"; // Negative = Debit, Positive = Credit
                BBDetails[i].DueDate = src.DueDate == DateTime.MinValue ? (DateTime?)null : src.DueDate;
                BBDetails[i].Narration = src.RefNarration ?? string.Empty;
                BBDetails[i].Group = src.RefGroup ?? string.Empty;
            }

            calculateTotal();
        }

        /// <summary>
        /// Rows with a blank Ref are skipped, and SrNo is renumbered consecutively, so gaps in the
        /// grid close up. Example: refs in rows 1 and 4 become SrNo "1" and "2".
        /// </summary>
        public List<BillByBillDetDto> convertToTran3List()
        {
            var list = new List<BillByBillDetDto>();
            int l_CurUserBranchCode = (int)MasterHelper.getBranchCodeForCurUser();
            // When branch-wise and the user belongs to a branch, that branch wins. Otherwise
            // InputBranchCode is used, including when the user's code is 0.
            int l_BranchCode = OPBalBranchWise && l_CurUserBranchCode != 0 ? l_CurUserBranchCode : InputBranchCode;

            for (int i = 0; i < BBDetails.Count; i++)
            {
                var row = BBDetails[i];
                if (!string.IsNullOrWhiteSpace(row.Ref))
                {
                    var item = new BillByBillDetDto
                    {
                        SrNo = (list.Count + 1).ToString(), // Renumber
                        Method = 1, // New Ref
                        RefNo = row.Ref,
                        Date = row.Dated ?? DateTime.MinValue,
                        Value1 = (row.DC == "D") ? -Math.Abs(row.Amount) : Math.Abs(row.Amount), // Negative for Debit, Positive for Credit
                        DueDate = row.DueDate ?? DateTime.MinValue,
                        RefNarration = row.Narration,
                        RefGroup = row.Group,
                        tmpBranchCode = l_BranchCode, // Branch the reference belongs to
                    };
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// The order matters: sync, validate, convert, then cross-branch check. A failure at any
        /// step shows a warning and leaves the form open without raising any event.
        /// </summary>
        private void executeOKCommand(object parameter)
        {
            SyncGridAction?.Invoke();

            if (!validateEntries())
            {
                return;
            }

            var l_BBDetails = convertToTran3List();

            // With no validator assigned, the result is null and the check passes.
            string l_DuplicateError = CrossBranchRefValidator?.Invoke(l_BBDetails);

            if(!string.IsNullOrWhiteSpace(l_DuplicateError))
            {
                PopupService.Instance.ShowWarning("Duplicate Reference !", 
                    l_DuplicateError);
                return;
            }

            // The save handler gets the grid rows and footer strings, while the close handler gets
            // the converted records.
            SaveRequested?.Invoke(this, new BBDetailsData { BBDetails = BBDetails, TotalAmount = TotalAmount, TotalDC = TotalDC });
            RequestClose?.Invoke(this, new BBDetailResultEventArgs(l_BBDetails, true));
        }

        /// <summary>
        /// Stops at the first failing row and reports its S.No. Rows with both a blank Ref and a
        /// zero amount are ignored. A DC left blank passes the per-row indexer but is rejected here
        /// for any row that has a Ref.
        /// </summary>
        private bool validateEntries()
        {
            // 1. Validate Rows
            foreach (var row in BBDetails)
            {
                // Legacy Check: If Amount > 0 then Ref is Required
                if (string.IsNullOrWhiteSpace(row.Ref) && row.Amount > 0)
                {
                    PopupService.Instance.ShowWarning("Invalid Data !", $"Blank Ref No. (S.No.: {row.SN}).");
                    return false;
                }

                if (!string.IsNullOrWhiteSpace(row.Ref))
                {
                    if (row.Amount <= 0)
                    {
                        PopupService.Instance.ShowWarning("Validation Error", $"Row {row.SN}: Amount must be greater than zero.");
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(row.DC) || (row.DC != "D" && row.DC != "C"))
                    {
                        PopupService.Instance.ShowWarning("Validation Error", $"Row {row.SN}: D/C must be 'D' or 'C'.");
                        return false;
                    }
                }
            }

            // 2. Full Allocation Check (Legacy: gObj_clsData.PV_D_C_FullAdj -> Constants.CompSettings.EnableFullAdj)
            if (Controller.Constants.CompSettings.EnableFullAdj)
            {
                // Net in record convention: debit negative, credit positive, the reverse of the
                // footer's debit-minus-credit sign.
                double newAmt = 0;
                foreach (var row in BBDetails)
                {
                    if (!string.IsNullOrWhiteSpace(row.Ref))
                    {
                        double amt = Math.Abs(row.Amount);
                        if (row.DC == "D") amt = -amt;
                        newAmt += amt;
                    }
                }

                // Commas are stripped before parsing, and a failed parse leaves origAmt at 0,
                // which skips the comparison below. Any original side other than "D", including
                // null, counts as credit.
                double.TryParse(_originalTotalAmount?.Replace(",", "") ?? "0", out double origAmt);
                double amtOp = Math.Abs(origAmt); 
                if (_originalTotalDC == "D") amtOp = -amtOp;

                // Differences up to 0.01 are tolerated, and a near-zero opening amount disables
                // the check. Example: an original total of "1,000.00" D gives -1000, and rows D
                // 600 plus D 300 give -900. The difference of 100 reports 1000.00 Dr against
                // 900.00 Dr.
                if (Math.Abs(newAmt - amtOp) > 0.01 && Math.Abs(amtOp) > 0.01)
                {
                    string allocatedSide = newAmt < 0 ? "Dr" : "Cr";
                    string openingSide = amtOp < 0 ? "Dr" : "Cr";

                    PopupService.Instance.ShowWarning("Invalid Data !", 
                        $"Amount not fully allocated. Opening Amt.: {Math.Abs(amtOp):F2} {openingSide} and Allocated Amt.: {Math.Abs(newAmt):F2} {allocatedSide}");
                    return false;
                }
            }

            return true;
        }

        private void executeBackCommand(object parameter)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
        
        // IDataErrorInfo Implementation
        public string Error => null;
        /// <summary>
        /// Only the two footer properties are checked, and only for being blank.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(TotalAmount):
                        if (string.IsNullOrWhiteSpace(TotalAmount)) result = "Total amount is required.";
                        break;
                    case nameof(TotalDC):
                        if (string.IsNullOrWhiteSpace(TotalDC)) result = "D/C indicator is required.";
                        break;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// One grid row. Every setter raises PropertyChanged even when the value is unchanged, so
    /// reassigning Amount or DC always triggers a footer recalculation in the owning view model.
    /// </summary>
    public class BBDetailItem : System.ComponentModel.INotifyPropertyChanged, IDataErrorInfo
    {
        private int _sn;
        private string _ref;
        private DateTime? _dated;
        private double _amount;
        private string _dc;
        private DateTime? _dueDate;
        private string _group;
        private string _narration;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int SN
        {
            get => _sn;
            set { _sn = value; onPropertyChanged(); }
        }

        public string Ref
        {
            get => _ref;
            set { _ref = value; onPropertyChanged(); }
        }

        public DateTime? Dated
        {
            get => _dated;
            set { _dated = value; onPropertyChanged(); }
        }

        public double Amount
        {
            get => _amount;
            set { _amount = value; onPropertyChanged(); }
        }

        public string DC
        {
            get => _dc;
            set { _dc = value; onPropertyChanged(); }
        }

        public DateTime? DueDate
        {
            get => _dueDate;
            set { _dueDate = value; onPropertyChanged(); }
        }

        public string Group
        {
            get => _group;
            set { _group = value; onPropertyChanged(); }
        }

        public string Narration
        {
            get => _narration;
            set { _narration = value; onPropertyChanged(); }
        }

        public string Error => null;
        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Rows without a Ref report no errors, so untouched blank rows in the grid stay
                // unmarked.
                if (!string.IsNullOrWhiteSpace(Ref))
                {
                    switch (columnName)
                    {
                        case nameof(Ref):
                            if (string.IsNullOrWhiteSpace(Ref)) result = "Reference is required.";
                            break;
                        case nameof(Amount):
                            if (Amount < 0) result = "Amount cannot be negative.";
                            break;
                        case nameof(DC):
                            if (!string.IsNullOrWhiteSpace(DC) && DC != "D" && DC != "C")
                                result = "D/C must be 'D' or 'C'.";
                            break;
                    }
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Payload of SaveRequested; BBDetails is the view model's own collection, so later edits
    /// remain visible through it.
    /// </summary>
    public class BBDetailsData
    {
        public ObservableCollection<BBDetailItem> BBDetails { get; set; }
        public string TotalAmount { get; set; }
        public string TotalDC { get; set; }
    }


}
