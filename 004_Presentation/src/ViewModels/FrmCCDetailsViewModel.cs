using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels;

/// <summary>
/// Cost Centre allocation form.
///
/// The host builds the initial list of CCDataDTO rows from whatever existing
/// allocation it has, hands it to this VM with the target amount, and waits
/// for the user to press Ok/Quit. On Ok the (possibly edited) rows are
/// returned via the <see cref="GetData"/> method.
///
/// Rows beyond <see cref="MaxRowInGrid"/> are clipped.
/// </summary>
public partial class FrmCCDetailsViewModel : ViewModelBase
{
    public const int DEFAULT_MAX_ROW_INGRID = 64;

    /// <summary>
    /// Raised when the form closes (Ok or Quit).
    /// </summary>
    public event EventHandler? RequestClose;

    /// <summary>True once the user pressed Ok and the entered rows were
    /// validated. Host reads <see cref="GetData"/> when true.</summary>
    public bool EntryDone { get; private set; }

    // ── Commands ──────────────────────────────────────────────────────────
    public ICommand OkCommand { get; }

    public FrmCCDetailsViewModel()
    {
        OkCommand = new RelayCommand(_ => executeOk(), null);
    }

    // ── Captions ──────────────────────────────────────────────────────────
    private string _headerText = "";

    /// <summary>"Account : Sales  ;  Amount : Rs. 5,000.00 Cr"</summary>
    public string HeaderText
    {
        get => _headerText;
        private set => SetProperty(ref _headerText, value);
    }

    private string _unadjustedText = "";

    public string UnadjustedText
    {
        get => _unadjustedText;
        private set => SetProperty(ref _unadjustedText, value);
    }

    private string _totalText = "Rs.  0.00";

    public string TotalText
    {
        get => _totalText;
        private set => SetProperty(ref _totalText, value);
    }

    private string _totalTypeText = "";

    /// <summary>"Cr" / "Dr" / "" depending on running sum sign.</summary>
    public string TotalTypeText
    {
        get => _totalTypeText;
        private set => SetProperty(ref _totalTypeText, value);
    }

    /// <summary>
    /// Row cap, resolved in <see cref="resolveMaxRows"/>.
    /// </summary>
    public int MaxRowInGrid { get; private set; } = DEFAULT_MAX_ROW_INGRID;

    /// <summary>Working rows. Caller seeds with whatever was passed
    /// in; user can edit, append, or delete during the dialog's life.</summary>
    public List<CCDataDTO> Rows { get; } = new();

    /// <summary>The account name shown next to Amount.</summary>
    public string AccountName { get; private set; } = "";

    /// <summary>Resolve the row cap from the master service's grid limits.</summary>
    public int resolveMaxRows(int existingCount)
    {
        int backendMax = DEFAULT_MAX_ROW_INGRID;
        try
        {
            IMasterServiceRepository masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
            MaxElmtInGridDTO? caps = masterService.getMaxElmtInGrid();
            // A missing result or a non-positive MaxCC keeps the default of 64. An exception while
            // resolving the service or reading the limits also keeps the default.
            if (caps != null && caps.MaxCC > 0)
                backendMax = caps.MaxCC;
        }
        catch { /* fall back to default */ }

        // Take the larger of the configured cap and the existing row
        // count so saved rows are not clipped.
        if (existingCount > backendMax) backendMax = existingCount;

        // The result is at least the number of non-null seed rows, so rows already saved are never
        // clipped. With a configured cap of 64 and 70 seed rows, the cap becomes 70.
        MaxRowInGrid = backendMax;
        return backendMax;
    }

    // ── Initial seed ──────────────────────────────────────────────────────

    /// <summary>
    /// Target amount of the allocation.
    /// </summary>
    public double Value1 { get; private set; }

    /// <summary>
    /// Secondary amount used by inventory vouchers.
    /// </summary>
    public double Value2 { get; private set; } = 0.0;

    /// <summary>
    /// VchType of the calling form. Drives the caption and the sign of the
    /// amount for inventory vouchers.
    /// </summary>
    public int VchType { get; private set; }

    /// <summary>
    /// True when constructed for an inventory-voucher host. The header
    /// text + Dr/Cr sign flip differ.
    /// </summary>
    public bool InvVch { get; private set; }

    /// <summary>Set by the view to collect the grid edits into
    /// <c>Rows</c>; returning false cancels Ok.
    /// </summary>
    public Func<bool>? HarvestRows { get; set; }

    /// <summary>
    /// Seed the dialog with the target account / amount and optional
    /// existing CC rows. <c>existingRows</c> may be empty.
    /// </summary>
    public void SetData(
        string accountName,
        double amount,
        IEnumerable<CCDataDTO>? existingRows,
        int vchType = 0,
        bool invVch = false,
        double amount2 = 0.0,
        int vchSeriesCode = 0,
        ControlMastersInVchDTO? controlMasters = null)
    {
        AccountName = accountName ?? "";
        VchType = vchType;
        InvVch = invVch;
        Value2 = amount2;
        VchSeriesCode = vchSeriesCode;
        ControlMasters = controlMasters;

        // Inventory branch: normalise the sign of the amount by voucher type.
        if (invVch)
        {
            // For inventory hosts the stored sign comes from the voucher type, not from the
            // caller: Payment, PurchaseReturn and Journal are forced negative (Dr), while
            // SalesReturn, Purchase and CreditNote are forced positive (Cr). Any other type keeps
            // the sign it was passed with.
            if (vchType == (int)DBConstants.VchType.Payment || vchType == (int)DBConstants.VchType.PurchaseReturn || vchType == (int)DBConstants.VchType.Journal)
                amount = -Math.Abs(amount);
            else if (vchType == (int)DBConstants.VchType.SalesReturn || vchType == (int)DBConstants.VchType.Purchase || vchType == (int)DBConstants.VchType.CreditNote)
                amount = Math.Abs(amount);
        }
        Value1 = amount;

        // Resolve cap once before seeding so the loop below can clip
        // without re-querying.
        int seedCount = 0;
        if (existingRows != null)
            foreach (CCDataDTO row in existingRows)
                if (row is not null) seedCount++;
        // The cap must be known before the copy loop below, which stops adding rows once
        // Rows.Count reaches MaxRowInGrid. Null rows are not counted, so they cannot raise the
        // cap.
        resolveMaxRows(seedCount);

        Rows.Clear();
        if (existingRows != null)
        {
            foreach (CCDataDTO row in existingRows)
            {
                if (row is null) continue;
                Rows.Add(row);
                if (Rows.Count >= MaxRowInGrid) break;
            }
        }

        // Refresh header + total.
        HeaderText = buildHeaderText();
        UpdateTotal();
    }

    /// <summary>
    /// Build the top caption:
    ///   non-inv:  "Account : Sales  ;  Amount : Rs. 5,000.00 Cr"
    ///   inv     :  "Value of Items Generated = ...  ;  Items Consumed = ..."
    ///             "Value of Items : ..."
    /// </summary>
    private string buildHeaderText()
    {
        if (!InvVch)
        {
            if (!string.IsNullOrWhiteSpace(AccountName))
                return "Account : " + AccountName + "  ;  Amount : " + formatWithDC(Value1);
            return "Amount : " + formatPlain(Value1);
        }

        // Inventory branch
        if (VchType == (int)DBConstants.VchType.DebitNote || VchType == (int)DBConstants.VchType.CreditNote || VchType == (int)DBConstants.VchType.Journal)
            return "Value of Items : " + formatPlain(Math.Abs(Value1));
        return "Value of Items Generated = " + formatPlain(Math.Abs(Value2))
             + "  ;  Items Consumed = " + formatPlain(Math.Abs(Value1));
    }

    // ── Public read API ───────────────────────────────────────────────────

    /// <summary>
    /// Controlling master info of the voucher, used by the per-row
    /// master-control check. May be null.
    /// </summary>
    public ControlMastersInVchDTO? ControlMasters { get; private set; }

    /// <summary>The voucher's series code, forwarded to the per-row
    /// master-control check.</summary>
    public int VchSeriesCode { get; private set; }

    /// <summary>Snapshot of working rows after the user pressed Ok.</summary>
    public List<CCDataDTO> GetData() => Rows;

    /// <summary>Sum of all row amounts.</summary>
    public double TotalAllocated()
    {
        // Null rows contribute nothing to the sum.
        double total = 0.0;
        foreach (CCDataDTO row in Rows)
        {
            if (row is null) continue;
            total += row.AmtMainCur;
        }
        return total;
    }

    /// <summary>Target amount minus the running total.</summary>
    public double UnadjustedAmount() => targetAmount() - TotalAllocated();

    private double targetAmount()
    {
        // For inventory vouchers other than DebitNote, CreditNote and Journal, the target is the
        // sum of both amounts. For example, Value1 = -300 and Value2 = 500 give a target of 200.
        if (InvVch && VchType != (int)DBConstants.VchType.DebitNote && VchType != (int)DBConstants.VchType.CreditNote
            && VchType != (int)DBConstants.VchType.Journal)
            return Value2 + Value1;
        return Value1;
    }

    /// <summary>Refresh <see cref="TotalText"/>, <see cref="TotalTypeText"/>,
    /// <see cref="UnadjustedText"/>.</summary>
    public void UpdateTotal()
    {
        double total = TotalAllocated();

        // The sign of the total determines the Dr/Cr label; the amount
        // text itself is always absolute.
        TotalText = formatAbs(total);
        TotalTypeText = drCrStr(total);

        // Inventory hosts never show an unadjusted caption, even when the total differs from the
        // target.
        if (InvVch)
        {
            UnadjustedText = "";
            return;
        }

        // Totals within half a paisa of the target count as equal, so floating-point rounding does
        // not show a spurious 0.00 rest.
        if (CommonFunctionsEqual(total, targetAmount()))
            UnadjustedText = "";
        else
            UnadjustedText = "( Unadjusted Amount - " + formatWithDC(targetAmount() - total) + " )";
    }

    /// <summary>
    /// Validate that the allocated total equals the target amount.
    /// Returns false + sets <paramref name="error"/> on mismatch.
    /// Skipped when AccountName is empty and !isAccountingVoucher(VchType).
    /// </summary>
    public bool ValidateComplete(out string error)
    {
        error = "";

        // The company setting CCCompAmtAdjustment decides whether the CC
        // total must equal the target amount at all.
        if (!Controller.Constants.CompSettings.CCCompAmtAdjustment)
            return true;

        // Non-accounting voucher types with no account name skip the completeness check entirely.
        if (!isAccountingVoucher(VchType) && string.IsNullOrWhiteSpace(AccountName))
            return true;

        // Returns skip the check unless PostAccSRPR is set.
        if (VchType == (int)DBConstants.VchType.SalesReturn || VchType == (int)DBConstants.VchType.PurchaseReturn)
            if (!Controller.Constants.CompSettings.PostAccSRPR)
                return true;

        // This compares against Value1 only, not targetAmount(). For inventory hosts that add
        // Value2, the check can therefore disagree with the unadjusted amount shown on screen.
        if (!CommonFunctionsEqual(TotalAllocated(), Value1))
        {
            error = "Amount is not completely allocated between Cost Centers.";
            return false;
        }
        return true;
    }

    /// <summary>Per-row master-control check for a cost centre. Returns
    /// false and sets <paramref name="error"/> when the user may not use
    /// it.</summary>
    public bool CheckCCMasterControl(string ccName, int rowNo, out string error)
    {
        error = "";
        if (string.IsNullOrWhiteSpace(ccName)) return true;

        long ccCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(ccName.Trim(),
            (int)DBConstants.MasterType.CreditCardCompany);
        // A name that does not resolve to a code (a code of zero or less) passes without any
        // permission check.
        if (ccCode <= 0) return true;   // unknown name: nothing to check

        bool allowed = Domain.Users.Policies.MasterControlPolicy.canUseMasterInVoucher(
            (int)DBConstants.MasterType.CreditCardCompany,
            (int)ccCode,
            VchType,
            VchSeriesCode,
            autoEntry: true,
            voucherCode: 0,
            controlMasters: ControlMasters).Invoke();
        if (!allowed)
        {
            error = $"Data Entry with this  " +
                    "Cost Center " +
                    $" - '{ccName}'" + (rowNo > 0 ? $" (S.No - {rowNo})" : "") + " is not allowed to user - " +
                    (Domain.Users.Core.UserSession.userContext?.profile?.userName ?? "current user") + ".";
            return false;
        }

        // The second validation runs only when controlling-master info was supplied. It may fill
        // error itself, and that text is returned unchanged.
        if (ControlMasters is not null
            && !new Controller.Helpers.OtherServices().checkMasterControlValidation(ControlMasters, ccName,
                (int)DBConstants.MasterType.CreditCardCompany, MasterConstants.CC_MAST, rowNo, ref error, false))
            return false;

        // Clears any text the validation call may have written on success, so a passing row always
        // returns an empty error.
        error = "";
        return true;
    }

    // ── Ok / Quit ─────────────────────────────────────────────────────────

    private void executeOk()
    {
        // Grid edits are collected into Rows first. If HarvestRows returns false, Ok is abandoned
        // without closing, and EntryDone stays unchanged.
        if (HarvestRows is not null && !HarvestRows())
            return;

        // The captions are refreshed from the harvested rows before validating, so a refused Ok
        // still shows the current totals.
        UpdateTotal();

        string err;
        if (!ValidateComplete(out err))
        {
            PopupService.Instance.ShowWarning("Invalid Entry", err);
            return;
        }

        // Per-row permission check; a disallowed cost centre refuses Ok.
        for (int i = 0; i < Rows.Count; i++)
        {
            string? rowError2;
            // Row numbers passed on are 1-based to match the grid's S.No. Null rows are skipped,
            // and the first disallowed row stops the loop.
            if (Rows[i] is not null && !CheckCCMasterControl(Rows[i].CCName, i + 1, out rowError2))
            {
                PopupService.Instance.ShowWarning("Invalid Entry", rowError2 + " in Row " + (i + 1));
                return;
            }
        }

        // EntryDone is set before RequestClose is raised, so handlers that read it during the
        // event see true.
        EntryDone = true;
        RequestClose?.Invoke(this, EventArgs.Empty);
    }

    public void Quit()
    {
        // Closing through Quit leaves Rows as edited. Hosts must check EntryDone rather than
        // trusting GetData alone.
        EntryDone = false;
        RequestClose?.Invoke(this, EventArgs.Empty);
    }

    // ── Helpers ───────────────────────────────────────────────────────────

    private static bool isAccountingVoucher(int vchType)
    {
        return vchType == (int)DBConstants.VchType.Payment        // Payment
            || vchType == (int)DBConstants.VchType.Purchase       // Purchase
            || vchType == (int)DBConstants.VchType.SalesReturn    // SalesReturn
            || vchType == (int)DBConstants.VchType.PurchaseReturn // PurchaseReturn
            || vchType == (int)DBConstants.VchType.JournalAdj     // JournalAdj
            || vchType == (int)DBConstants.VchType.Contra
            || vchType == (int)DBConstants.VchType.OpeningStkAdj
            || vchType == (int)DBConstants.VchType.StockIn
            || vchType == (int)DBConstants.VchType.OpeningOrderAdj
            || vchType == (int)DBConstants.VchType.OpeningDraftAdj;
    }

    private static bool CommonFunctionsEqual(double a, double b)
    {
        // The tolerance is 0.005, so 100.004 and 100.000 count as equal, but 100.005 and 100.000
        // do not.
        return Math.Abs(a - b) < 0.005;
    }

    private static string formatAbs(double v) => "Rs.  " + Math.Abs(v).ToString("N2");

    private static string drCrStr(double v)
    {
        // Totals within 1e-9 of zero get no Dr/Cr label. Positive totals are Cr, negative totals
        // are Dr.
        if (v > 0.000000001) return "Cr";
        if (v < -0.000000001) return "Dr";
        return "";
    }

    private static string formatPlain(double v) => "Rs.  " + v.ToString("N2");

    /// <summary>
    /// Format a double as "Rs. 12,345.67 Cr" / "Rs. 12,345.67 Dr":
    /// "Rs. " + N2 + " " + "Dr"/"Cr".
    /// </summary>
    private static string formatWithDC(double v) =>
        "Rs. " + Math.Abs(v).ToString("N2") + " " + (v < 0 ? "Dr" : "Cr");

}
