/*
 * Builds the description of one report-option input control from a numeric option id.
 * createControlInfo copies the current value and caption out of m_Repopt and picks a control kind:
 * date, number, check box, text, dropdown, master picker or file path. It fills dropdown lists and
 * length limits, then decides visibility and enablement from the report id (RepID or tmpOrgRepID),
 * range settings, custom-action picks and CompSettings flags. Unhandled ids return null, as do
 * empty custom-action lists and the warehouse-group option outside reports 1622/1623. Several
 * branches write defaults or derived values back into m_Repopt that other branches read, so the
 * order in which options are built can change what later controls show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.Helpers;
using Controller.Printing;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        // ==================== Control Factory ====================

        private RepOptionControlInfo createControlInfo(int option, int index)
        {
            // The control starts visible and enabled, and each case below only changes those flags
            // under its own conditions, so a case that sets neither returns a visible, enabled
            // control. The option id and index are copied into the result unchanged.
            // createControlInfo returns this object after the switch, or null when a case returns
            // early.
            var info = new RepOptionControlInfo
            {
                OptionId = option,
                Index = index,
                IsVisible = true,
                IsEnabled = true
            };

            // Option ids are sparse codes, not positions, and each case sets its own label,
            // control kind, value and bound property name. Captions use the pattern caption ??
            // literal, which falls back only when the caption is null; an empty caption string is
            // kept and gives an empty label.
            switch (option)
            {
                case 1: // StartDate
                    // strStartDate overrides the label when it is non-null; the date value is the
                    // stored StartDate as it is at the time of this call.
                    info.Label = m_Repopt.strStartDate ?? "Starting Date";
                    info.ControlType = RepOptionControlType.Date;
                    info.DateValue = m_Repopt.StartDate;
                    info.PropertyName = "StartDate";
                    // In date modes 1 and 2 the start date is hidden because those modes show the
                    // month picker (option 253, visible only in mode 1) or the quarter pickers
                    // (visible only in mode 2) instead.
                    if (m_Repopt.ReportDateMode == 1 || m_Repopt.ReportDateMode == 2)
                    {
                        info.IsVisible = false;
                    }
                    // ForceShowInFilter is set independently of IsVisible, so under UseEReturn a
                    // start date hidden by date mode 1 or 2 still carries the flag.
                    if (m_Repopt.UseEReturn)
                    {
                        info.ForceShowInFilter = true;
                    }
                    break;

                // End date mirrors the start date rules exactly: the same date-mode hiding and the
                // same UseEReturn flag. A change to one of the two cases usually needs the same
                // change in the other.
                case 2: // EndDate
                    info.Label = m_Repopt.strEndDate ?? "Ending Date";
                    info.ControlType = RepOptionControlType.Date;
                    info.DateValue = m_Repopt.EndDate;
                    info.PropertyName = "EndDate";
                    // Same hiding rule as the start date, keyed on ReportDateMode 1 or 2.
                    if (m_Repopt.ReportDateMode == 1 || m_Repopt.ReportDateMode == 2)
                    {
                        info.IsVisible = false;
                    }
                    // Same UseEReturn rule as the start date, applied even when the control was
                    // just hidden.
                    if (m_Repopt.UseEReturn)
                    {
                        info.ForceShowInFilter = true;
                    }
                    break;

                // Report date is never hidden here; only its filter flag varies by report.
                case 3: // RepDate
                    info.Label = m_Repopt.strRepDate ?? "Report Date";
                    info.ControlType = RepOptionControlType.Date;
                    info.DateValue = m_Repopt.RepDate;
                    info.PropertyName = "RepDate";
                    // Report 3730 is the one report that forces the report date into the filter.
                    if (m_Repopt.RepID == 3730)
                    {
                        info.ForceShowInFilter = true;
                    }
                    break;

                // AnyStartDate is a second date pair separate from StartDate/EndDate and is not
                // affected by ReportDateMode.
                case 4: // AnyStartDate
                    info.Label = m_Repopt.strAnyStartDate ?? "Starting Date";
                    info.ControlType = RepOptionControlType.Date;
                    info.DateValue = m_Repopt.AnyStartDate;
                    info.PropertyName = "AnyStartDate";
                    // Reports 1101, 1102, 4041, 4085 and 1211 force this date into the filter. The
                    // list differs from the AnyEndDate list below, which has 1156 and 1158 instead
                    // of 1101 and 1102.
                    if (m_Repopt.RepID == 1101 || m_Repopt.RepID == 1102 ||
                        m_Repopt.RepID == 4041 || m_Repopt.RepID == 4085 || m_Repopt.RepID == 1211)
                    {
                        info.ForceShowInFilter = true;
                    }
                    break;

                // Counterpart of AnyStartDate with its own report list for the filter flag.
                case 5: // AnyEndDate
                    info.Label = m_Repopt.strAnyEndDate ?? "Ending Date";
                    info.ControlType = RepOptionControlType.Date;
                    info.DateValue = m_Repopt.AnyEndDate;
                    info.PropertyName = "AnyEndDate";
                    // Only 4041, 4085 and 1211 appear in both the start and end lists, so those
                    // reports force both dates into the filter.
                    if (m_Repopt.RepID == 4041 || m_Repopt.RepID == 4085 ||
                        m_Repopt.RepID == 1156 || m_Repopt.RepID == 1158 || m_Repopt.RepID == 1211)
                    {
                        info.ForceShowInFilter = true;
                    }
                    break;

                // AnyRepDate has no report-specific rules.
                case 6: // AnyRepDate
                    info.Label = m_Repopt.strAnyRepDate ?? "Report Date";
                    info.ControlType = RepOptionControlType.Date;
                    info.DateValue = m_Repopt.AnyRepDate;
                    info.PropertyName = "AnyRepDate";
                    // Unlike the other dates, this flag is set unconditionally.
                    info.ForceShowInFilter = true;
                    break;

                // Integer options fill both IntValue and DoubleValue with the same stored number,
                // so a numeric control reading either property shows the same figure.
                case 57: // Int1
                    info.Label = m_Repopt.strInt1 ?? "Value";
                    info.ControlType = RepOptionControlType.Numeric;
                    // VB: DblText shows value formatted 0 decimals when CaptionID=0, else as integer
                    info.IntValue = m_Repopt.Int1;
                    // The integer widens to double without loss, e.g. Int1 = 7 gives IntValue 7
                    // and DoubleValue 7.0.
                    info.DoubleValue = m_Repopt.Int1;
                    // Zero decimals keeps the numeric input to whole numbers, matching the integer
                    // field it is bound to.
                    info.MaxDecimal = 0;
                    info.PropertyName = "Int1";
                    break;

                case 58: // Int2
                    info.Label = m_Repopt.strInt2 ?? "Value";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.IntValue = m_Repopt.Int2;
                    info.DoubleValue = m_Repopt.Int2;
                    info.MaxDecimal = 0;
                    info.PropertyName = "Int2";
                    break;

                // Int3 follows the Int1/Int2 pattern but adds a length limit.
                case 59: // Int3
                    info.Label = m_Repopt.strInt3 ?? "Value";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.IntValue = m_Repopt.Int3;
                    info.DoubleValue = m_Repopt.Int3;
                    // A one-character limit allows at most a single digit, e.g. 0 through 9.
                    info.MaxChar = 1; // only 1 char allowed
                    info.MaxDecimal = 0;
                    info.PropertyName = "Int3";
                    break;

                // DaysInYear is an integer setting shown through the numeric control.
                case 51: // DaysInYear
                    info.Label = m_Repopt.strDaysInYear ?? "Days in Year";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.IntValue = m_Repopt.DaysInYear;
                    info.DoubleValue = m_Repopt.DaysInYear;
                    // VB: MaxNoOfChar = 4 (only 4 digits allowed in input)
                    info.MaxChar = 4;
                    info.MaxDecimal = 0;
                    info.PropertyName = "DaysInYear";
                    break;

                case 56: // GraceDays
                    info.Label = m_Repopt.strGraceDays ?? "Grace Days";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.IntValue = m_Repopt.GraceDays;
                    info.DoubleValue = m_Repopt.GraceDays;
                    // VB: MaxNoOfChar = 4 (only 4 digits allowed in input)
                    info.MaxChar = 4;
                    info.MaxDecimal = 0;
                    info.PropertyName = "GraceDays";
                    break;

                // Copy count has no length limit here, only the zero-decimal rule.
                case 55: // NoCopies
                    info.Label = m_Repopt.strNoCopies ?? "No. of Copies";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.IntValue = m_Repopt.NoCopies;
                    info.DoubleValue = m_Repopt.NoCopies;
                    info.MaxDecimal = 0;
                    info.PropertyName = "NoCopies";
                    break;

                // Bool1 has two independent hiding rules below; neither sets IsVisible back to
                // true, so either one can hide it.
                case 400: // Bool1
                    info.Label = m_Repopt.strBool1 ?? "Option 1";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool1;
                    info.PropertyName = "Bool1";
                    // VB logic for Bool1 visibility
                    if (m_Repopt.RepID == 1054 || m_Repopt.RepID == 1058)
                    {
                        // Item/Item-Group stock range: narration caption hidden when MCRange != 3
                        if (m_Repopt.MCRange != 3)
                        {
                            // For reports 1054 and 1058 this check box is shown only when MCRange
                            // is 3; any other warehouse range hides it.
                            info.IsVisible = false;
                        }
                    }
                    // For report 1006 without the BillSundryNarration company setting, the stored
                    // Bool1 is also forced to false, so the hidden option cannot carry a true
                    // value into the report.
                    if (m_Repopt.RepID == 1006 && !CompSettings.BillSundryNarration)
                    {
                        m_Repopt.Bool1 = false;
                        info.IsVisible = false;
                    }
                    break;

                // Bool2 is hidden for reports 321 and 322 when bill-by-bill is off; Bool4 and
                // Bool5 below repeat the same rule.
                case 401: // Bool2
                    info.Label = m_Repopt.strBool2 ?? "Option 2";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool2;
                    info.PropertyName = "Bool2";
                    // VB: Brokerage report — BillByBill must be enabled
                    if (m_Repopt.RepID == 321 || m_Repopt.RepID == 322)
                    {
                        // The check reads CompSettings at call time; the flag is the only
                        // condition for these two reports.
                        if (!CompSettings.BillByBill)
                        {
                            info.IsVisible = false;
                        }
                    }
                    break;

                // Bool3 has no rules beyond the common label, value and property binding.
                case 402: // Bool3
                    info.Label = m_Repopt.strBool3 ?? "Option 3";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool3;
                    info.PropertyName = "Bool3";
                    break;

                // Bool4 combines the 321/322 bill-by-bill rule with a caption rule for reports
                // 201, 203, 216 and 217.
                case 403: // Bool4
                    info.Label = m_Repopt.strBool4 ?? "Option 4";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool4;
                    info.PropertyName = "Bool4";
                    // VB: Brokerage report — BillByBill must be enabled
                    if (m_Repopt.RepID == 321 || m_Repopt.RepID == 322)
                    {
                        // Same bill-by-bill rule as Bool2.
                        if (!CompSettings.BillByBill)
                        {
                            info.IsVisible = false;
                        }
                    }
                    // VB: Purchase order-wise — hide if caption is empty
                    if (m_Repopt.RepID == 201 || m_Repopt.RepID == 203 ||
                        m_Repopt.RepID == 216 || m_Repopt.RepID == 217)
                    {
                        // The check reads the raw caption, not info.Label, so a missing caption
                        // hides the control instead of showing the "Option 4" fallback. Bool9
                        // below follows the same rule for the same four reports.
                        if (string.IsNullOrEmpty(m_Repopt.strBool4))
                        {
                            info.IsVisible = false;
                        }
                    }
                    break;

                // Bool5 can be hidden by either of two rules; both only ever set false.
                case 404: // Bool5
                    info.Label = m_Repopt.strBool5 ?? "Option 5";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool5;
                    info.PropertyName = "Bool5";
                    // VB: GSTR2 Assessable — hide when ITCTagging not required
                    if (m_Repopt.RepID == 4048 && !CompSettings.ITCTaggingReq)
                    {
                        // Report 4048 hides this check box when the ITCTaggingReq company setting
                        // is off.
                        info.IsVisible = false;
                    }
                    // VB: Brokerage report — BillByBill must be enabled
                    if (m_Repopt.RepID == 321 || m_Repopt.RepID == 322)
                    {
                        // Same bill-by-bill rule as Bool2 and Bool4.
                        if (!CompSettings.BillByBill)
                        {
                            info.IsVisible = false;
                        }
                    }
                    break;

                // Bool6 visibility depends on the custom-action pick, paired with the MasterName1
                // and AccountInfoChoice rules below.
                case 405: // Bool6
                    info.Label = m_Repopt.strBool6 ?? "Option 6";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool6;
                    info.PropertyName = "Bool6";
                    // VB: If CustomAction1Items has exactly 2 items and master type is 19, Bool6 visible when Index=2
                    if (m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 2
                        && m_Repopt.tmpMasterType1 == MasterConstants.BROKER_MAST)
                    {
                        // This applies only when CustomAction1Items has exactly two entries and
                        // tmpMasterType1 is BROKER_MAST. Bool6 then shows only for pick 2, while
                        // the MasterName1 broker branch hides for pick 2 and AccountInfoChoice
                        // shows only for pick 1, so the pick swaps which controls appear.
                        // tmpMasterType1 can be rewritten by the MasterName1 case, so build order
                        // matters.
                        info.IsVisible = (m_Repopt.CustomAction1Value == 2);
                    }
                    break;

                // Bool7 and the following generic Bool options up to Bool13 carry no extra rules.
                case 406: // Bool7
                    info.Label = m_Repopt.strBool7 ?? "Option 7";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool7;
                    info.PropertyName = "Bool7";
                    break;

                case 407: // Bool8
                    info.Label = m_Repopt.strBool8 ?? "Option 8";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool8;
                    info.PropertyName = "Bool8";
                    break;

                case 408: // Bool9
                    info.Label = m_Repopt.strBool9 ?? "Option 9";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool9;
                    info.PropertyName = "Bool9";
                    // VB: Purchase order-wise — paired with Bool4, hide if caption is empty
                    if (m_Repopt.RepID == 201 || m_Repopt.RepID == 203 ||
                        m_Repopt.RepID == 216 || m_Repopt.RepID == 217)
                    {
                        // Same empty-caption hiding as Bool4 for reports 201, 203, 216 and 217, so
                        // the two check boxes disappear together when both captions are missing.
                        if (string.IsNullOrEmpty(m_Repopt.strBool9))
                        {
                            info.IsVisible = false;
                        }
                    }
                    break;

                case 409: // Bool10
                    info.Label = m_Repopt.strBool10 ?? "Option 10";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool10;
                    info.PropertyName = "Bool10";
                    break;

                case 410: // Bool11
                    info.Label = m_Repopt.strBool11 ?? "Option 11";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool11;
                    info.PropertyName = "Bool11";
                    break;

                case 411: // Bool12
                    info.Label = m_Repopt.strBool12 ?? "Option 12";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool12;
                    info.PropertyName = "Bool12";
                    break;

                case 412: // Bool13
                    info.Label = m_Repopt.strBool13 ?? "Option 13";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.Bool13;
                    info.PropertyName = "Bool13";
                    break;

                // From here through the check boxes below, most cases are plain toggles: a caption
                // with a literal fallback, the stored boolean, and the property name used to write
                // the choice back.
                case 104: // PrintNar
                    info.Label = m_Repopt.strPrintNar ?? "Print Narration?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintNar;
                    info.PropertyName = "PrintNar";
                    break;

                case 105: // PrintAF
                    info.Label = m_Repopt.strPrintAF ?? "Show Additional Info?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintAF;
                    info.PropertyName = "PrintAF";
                    break;

                case 154: // PrintBillRefNar
                    info.Label = m_Repopt.strPrintBillRefNar ?? "Show Bill References Narration ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintBillRefNar;
                    info.PropertyName = "PrintBillRefNar";
                    break;

                case 106: // PrintOF
                    info.Label = m_Repopt.strPrintOF ?? "Show Optional Fields?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintOF;
                    info.PropertyName = "PrintOF";
                    break;

                case 111: // ItemDetails
                    info.Label = m_Repopt.strItemDetails ?? "Item Details?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ItemDetails;
                    info.PropertyName = "ItemDetails";
                    break;

                case 128: // BillDetails
                    info.Label = m_Repopt.strBillDetails ?? "Bill-by-bill Details?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.BillDetails;
                    info.PropertyName = "BillDetails";
                    break;

                case 112: // BatchDetails
                    info.Label = m_Repopt.strBatchDetails ?? "Batch Details?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.BatchDetails;
                    info.PropertyName = "BatchDetails";
                    break;

                case 134: // IncludeOrder
                    info.Label = m_Repopt.strIncludeOrder ?? "Include Pending Orders?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeOrder;
                    info.PropertyName = "IncludeOrder";
                    break;

                case 110: // IncludeZero
                    info.Label = m_Repopt.strIncludeZero ?? "Include Zero Balances?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeZero;
                    info.PropertyName = "IncludeZero";
                    break;

                case 135: // IncludePDC
                    info.Label = m_Repopt.strIncludePDC ?? "Include PDC?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludePDC;
                    info.PropertyName = "IncludePDC";
                    break;

                case 156: // ReconcileLedger
                    info.Label = m_Repopt.strReconcileLedger ?? "Enable Reconciliation";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ReconcileLedger;
                    info.PropertyName = "ReconcileLedger";
                    break;

                // The three entries are listed in display order, but the stored values are not
                // positions and no DropdownItemValues list is set.
                case 610: // ReconEntriesToBeShown
                    info.Label = m_Repopt.strReconEntriesToBeShown ?? "Entries to be shown by";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "--ALL--", "Reconciled", "UnReconciled" };
                    info.IntValue = m_Repopt.ReconEntriesToBeShown;
                    // Stored value 2 shows "Reconciled" (entry 2), value 1 shows "UnReconciled"
                    // (entry 3), and any other value, including 0, shows "--ALL--". Code that maps
                    // the chosen text back must go by the names, not by list position.
                    info.StringValue = m_Repopt.ReconEntriesToBeShown == 2 ? "Reconciled"
                        : m_Repopt.ReconEntriesToBeShown == 1 ? "UnReconciled" : "--ALL--";
                    info.PropertyName = "ReconEntriesToBeShown";
                    break;

                case 665: // PrintInstDet
                    info.Label = m_Repopt.strInstDet ?? "Show Instrument Details?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintInstDet;
                    info.PropertyName = "PrintInstDet";
                    break;

                // The six IncludeMaster options share the same fallback label, so a report that
                // shows more than one needs its own captions to tell them apart. IncludeMaster1
                // also gates MasterName1 visibility in case 251.
                case 119: // IncludeMaster1
                    info.Label = m_Repopt.strIncludeMaster1 ?? "Include Master?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeMaster1;
                    info.PropertyName = "IncludeMaster1";
                    break;

                case 120: // IncludeMaster2
                    info.Label = m_Repopt.strIncludeMaster2 ?? "Include Master?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeMaster2;
                    info.PropertyName = "IncludeMaster2";
                    break;

                case 124: // IncludeMaster3
                    info.Label = m_Repopt.strIncludeMaster3 ?? "Include Master?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeMaster3;
                    info.PropertyName = "IncludeMaster3";
                    break;

                case 125: // IncludeMaster4
                    info.Label = m_Repopt.strIncludeMaster4 ?? "Include Master?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeMaster4;
                    info.PropertyName = "IncludeMaster4";
                    break;

                case 144: // IncludeMaster5
                    info.Label = m_Repopt.strIncludeMaster5 ?? "Include Master?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeMaster5;
                    info.PropertyName = "IncludeMaster5";
                    break;

                case 145: // IncludeMaster6
                    info.Label = m_Repopt.strIncludeMaster6 ?? "Include Master?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeMaster6;
                    info.PropertyName = "IncludeMaster6";
                    break;

                // IncludeHSNCode is a plain toggle; the HSN code text itself is option 663.
                case 164: // IncludeHSNCode
                    info.Label = m_Repopt.strIncludeHSNCode ?? "Filter on HSN Code";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.IncludeHSNCode;
                    info.PropertyName = "IncludeHSNCode";
                    break;

                // HSN code is a free-text field bound to HSNCode.
                case 663: // HSNCode
                    info.Label = m_Repopt.strHSNCode ?? "Specify HSN Code";
                    info.ControlType = RepOptionControlType.Text;
                    info.StringValue = m_Repopt.HSNCode;
                    // The length limit comes from Text1Len, the same setting that limits Text1,
                    // with 20 as the fallback. For example, Text1Len 0 gives 20 and Text1Len 8
                    // gives 8 for both controls.
                    info.MaxChar = m_Repopt.Text1Len > 0 ? m_Repopt.Text1Len : 20;
                    info.PropertyName = "HSNCode";
                    break;

                // Option 116 binds FullDet, with a fallback caption about clubbing daily cash and
                // bank sales.
                case 116: // DetAvailable (FullDet)
                    info.Label = m_Repopt.strFullDet ?? "Club Daily Cash/Bank Sales";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.FullDet;
                    info.PropertyName = "FullDet";
                    break;

                case 614: // ExcludeStkTfrSTPT
                    info.Label = m_Repopt.strExcludeStkTfrSTPT ?? "Exclude Stock Transfer Sale Type Entries";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ExcludeStkTfrSTPT;
                    info.PropertyName = "ExcludeStkTfrSTPT";
                    break;

                case 137: // ShowFreeQtyBifurcation
                    info.Label = m_Repopt.strShowFreeQtyBifurcation ?? "Show Bifurcation of Free/Billed Qty ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowFreeQtyBifurcation;
                    info.PropertyName = "ShowFreeQtyBifurcation";
                    break;

                case 121: // PrintMC
                    info.Label = m_Repopt.strPrintMC ?? "Show Warehouse Name ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintMC;
                    info.PropertyName = "PrintMC";
                    break;

                case 142: // PrintBatchDet
                    info.Label = m_Repopt.strPrintBatchDet ?? "Show Batch Details ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintBatchDet;
                    info.PropertyName = "PrintBatchDet";
                    break;

                case 140: // PrintItemSerialNoDet
                    info.Label = m_Repopt.strPrintItemSerialNoDet ?? "Show Serial No. Details ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintItemSerialNoDet;
                    info.PropertyName = "PrintItemSerialNoDet";
                    break;

                case 143: // PrintParamDet
                    info.Label = m_Repopt.strPrintParamDet ?? "Show Parameter Details ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintParamDet;
                    info.PropertyName = "PrintParamDet";
                    break;

                // Text1 to Text3 each use their own length setting when it is positive.
                case 306: // Text1
                    info.Label = m_Repopt.strText1 ?? "Text 1";
                    info.ControlType = RepOptionControlType.Text;
                    info.StringValue = m_Repopt.Text1;
                    // A non-positive Text1Len falls back to 50 characters.
                    info.MaxChar = m_Repopt.Text1Len > 0 ? m_Repopt.Text1Len : 50;
                    info.PropertyName = "Text1";
                    break;

                case 307: // Text2
                    info.Label = m_Repopt.strText2 ?? "Text 2";
                    info.ControlType = RepOptionControlType.Text;
                    info.StringValue = m_Repopt.Text2;
                    info.MaxChar = m_Repopt.Text2Len > 0 ? m_Repopt.Text2Len : 50;
                    info.PropertyName = "Text2";
                    break;

                case 308: // Text3
                    info.Label = m_Repopt.strText3 ?? "Text 3";
                    info.ControlType = RepOptionControlType.Text;
                    info.StringValue = m_Repopt.Text3;
                    info.MaxChar = m_Repopt.Text3Len > 0 ? m_Repopt.Text3Len : 50;
                    info.PropertyName = "Text3";
                    break;

                // Voucher number input is fixed at 15 characters regardless of any length setting.
                case 302: // VchNo
                    info.Label = m_Repopt.strVchNo ?? "Specify No.";
                    info.ControlType = RepOptionControlType.Text;
                    info.StringValue = m_Repopt.VchNo;
                    // No caption or settings field changes this limit.
                    info.MaxChar = 15;
                    info.PropertyName = "VchNo";
                    break;

                // MasterName1 is the most heavily conditioned control. It starts from the tmp
                // master and record types, may derive a name from stored codes, then either takes
                // the 1156/1157/1158 path or a chain of item-range, account-range and
                // custom-action rules, with later assignments overriding earlier ones.
                case 251: // MasterName1
                    info.Label = m_Repopt.strMasterName1 ?? "Select Master";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.MasterName1;
                    info.MasterType = m_Repopt.tmpMasterType1;
                    info.RecType = m_Repopt.tmpRecType1;
                    // The browse button starts off; only the 1156/1157/1158 branch turns it on.
                    info.HasBrowseButton = false;
                    info.PropertyName = "MasterName1";
                    // Doc-wise pending statements with no stored name derive one from a code:
                    // tmpMasterCode1 if set, else tmpAGRPCode when AccRange is 2, else tmpAccCode.
                    if (isDocWisePendingStatement(m_Repopt.RepID) && string.IsNullOrEmpty(info.StringValue))
                    {
                        // For example, tmpMasterCode1 0, AccRange 2 and tmpAGRPCode 57 give code1
                        // = 57; with tmpMasterCode1 12 the stored code wins. A result of 0 means
                        // no code, and the name stays empty.
                        long code1 = m_Repopt.tmpMasterCode1 != 0
                            ? m_Repopt.tmpMasterCode1
                            : (m_Repopt.AccRange == 2
                                ? m_Repopt.tmpAGRPCode
                                : m_Repopt.tmpAccCode);
                        if (code1 != 0)
                        {
                            // The resolved name is written back to MasterName1 so the stored
                            // option matches what the control shows.
                            info.StringValue = Controller.Helpers.MasterHelper.masterCode2NameIfExist(code1);
                            m_Repopt.MasterName1 = info.StringValue;
                            if (m_Repopt.tmpMasterCode1 == 0)
                            {
                                m_Repopt.tmpMasterCode1 = code1;
                            }
                            // In group mode the same name is mirrored into AGRPName, and
                            // tmpAGRPCode is filled when the code came from tmpMasterCode1
                            // instead.
                            if (m_Repopt.AccRange == 2)
                            {
                                m_Repopt.AGRPName = info.StringValue;
                                if (m_Repopt.tmpAGRPCode == 0)
                                {
                                    m_Repopt.tmpAGRPCode = code1;
                                }
                            }
                        }
                    }
                    // Ledger-Wise Bill-by-Bill (1156), CR/DR Note (1157), Supplementary Ledger (1158):
                    // when picker is "Commission or Brokerage", master type 22,
                    // rec type 19 and Browse are required to resolve the account.
                    if (m_Repopt.RepID == 1157 ||
                        m_Repopt.RepID == 1156 ||
                        m_Repopt.RepID == 1158)
                    {
                        // Report 1157 takes its picker from CustomAction2Value, while 1156 and
                        // 1158 use CustomAction1Value.
                        int picker1157 = (m_Repopt.RepID == 1157)
                            ? m_Repopt.CustomAction2Value
                            : m_Repopt.CustomAction1Value;

                        // These three reports always get a browse button with TDS_MAST and record
                        // type 19, overriding the tmp types copied into info above.
                        info.HasBrowseButton = true;
                        info.MasterType = MasterConstants.TDS_MAST;
                        info.RecType = 19;
                        // VB: default only when user explicitly picked "Commission
                        // or Brokerage" (value 2).
                        if (string.IsNullOrEmpty(info.StringValue) &&
                            m_Repopt.tmpMasterCode1 != 0)
                        {
                            // A stored code is resolved first, so a name chosen earlier wins over
                            // the literal default below.
                            info.StringValue = Controller.Helpers.MasterHelper
                                .masterCode2NameIfExist(m_Repopt.tmpMasterCode1);
                            m_Repopt.MasterName1 = info.StringValue;
                        }
                        // The literal default applies only when no name was found and the picker
                        // is 2.
                        if (string.IsNullOrEmpty(info.StringValue) &&
                            picker1157 == 2)
                        {
                            // The default is written back in full: name, master type, record type
                            // and a code looked up by that name. The new tmpMasterType1 is what
                            // later Bool6, AccountInfoChoice and STName builds read.
                            info.StringValue = "Commission or Brokerage";
                            m_Repopt.MasterName1 = info.StringValue;
                            m_Repopt.tmpMasterType1 = MasterConstants.TDS_MAST;
                            m_Repopt.tmpRecType1 = 19;
                            m_Repopt.tmpMasterCode1 = Controller.Helpers.MasterHelper
                                .MasterName2CodeIfExist(
                                    info.StringValue,
                                    MasterConstants.TDS_MAST);
                        }
                        // The control shows only for picker value 2, even when a name was resolved
                        // above.
                        info.IsVisible = (picker1157 == 2);
                    }
                    else
                    {
                        // Voucher-wise Bill-by-bill: item group summary shows a fixed "General" group.
                        if ((m_Repopt.RepID == 1103 || m_Repopt.RepID == 1104) &&
                            m_Repopt.CustomAction1Value == 2 &&
                            m_Repopt.PrimaryMasterRange == 2)
                        {
                            // Reports 1103 and 1104 with CustomAction1Value 2 and
                            // PrimaryMasterRange 2 get a one-entry dropdown fixed to "General".
                            // The checks further down can still change IsVisible.
                            info.Label = "Select Item Group";
                            info.ShowAsDropdown = true;
                            info.DropdownItems = new List<string> { "General" };
                            info.StringValue = "General";
                            info.HasBrowseButton = false;
                        }
                        // Item range present
                        if (m_Options.Contains(553))
                        {
                            // When the report also has the ItemRange option (553), MasterName1
                            // becomes the group or item picker. Report 1058 keys this on Int2,
                            // other reports on Int1.
                            if (m_Repopt.RepID == 1058)
                            {
                                // VB: If Int2 = 2, show "Specify the Group Name" with Group type
                                // Otherwise hide the narration caption
                                if (m_Repopt.Int2 == 2)
                                {
                                    // The group type is written back to tmpMasterType1 and
                                    // tmpRecType1 so later builds see group mode.
                                    info.Label = "Specify the Group Name";
                                    info.MasterType = MasterConstants.IGRP_MAST;
                                    info.RecType = 4;
                                    m_Repopt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                                    m_Repopt.tmpRecType1 = 4;
                                }
                                else
                                {
                                    info.IsVisible = false;
                                }
                            }
                            else if (m_Repopt.Int1 == 1) // ALL
                            {
                                // Int1 1 hides the picker because no single master is needed.
                                info.IsVisible = false;
                            }
                            else if (m_Repopt.Int1 == 2) // Group
                            {
                                // Int1 2 switches to item groups and writes the group types back,
                                // as for report 1058.
                                info.Label = "Specify the Group Name";
                                info.MasterType = MasterConstants.IGRP_MAST;
                                info.RecType = 4;
                                m_Repopt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                                m_Repopt.tmpRecType1 = 4;
                            }
                            else if (m_Repopt.Int1 == 3) // One
                            {
                                // Int1 3 switches to single items; here the types are set only on
                                // info and are not written back to m_Repopt.
                                info.Label = "Specify the Item Name";
                                info.MasterType = MasterConstants.ITEM_MAST;
                                info.RecType = 3;
                            }
                        }
                        // Account range present
                        if (m_Options.Contains(551))
                        {
                            // When the account-range option is present, this assignment replaces
                            // any visibility set by the item-range block above, and the
                            // custom-action branches below are skipped. For example, Int1 1 hid
                            // the control, but AccRange 2 makes it visible again; only AccRange 4
                            // hides it.
                            info.IsVisible = m_Repopt.AccRange != 4; // Hide if Range = 4
                        }
                        else if (m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 4 &&
                                 (m_Repopt.RepID == 213 || m_Repopt.RepID == 214 || m_Repopt.RepID == 215))
                        {
                            // VB: 213/214/215 use same 4-item list; array indices differ from generic accounting 1/2/3 rows
                            info.IsVisible = (m_Repopt.CustomAction1Value == 2 || m_Repopt.CustomAction1Value == 1);
                            // Reports 213, 214 and 215 with a four-entry list show the picker for
                            // picks 1 and 2. This also clears any dropdown set above and reloads
                            // the stored name, giving a plain picker.
                            info.ShowAsDropdown = false;
                            info.HasBrowseButton = false;
                            info.DropdownItems = null;
                            info.StringValue = m_Repopt.MasterName1;
                        }
                        else if (m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 4)
                        {
                            // Other four-entry lists hide the picker only for pick 3.
                            info.IsVisible = (m_Repopt.CustomAction1Value != 3); // Hide if 4 items and index 3
                        }
                        else if (m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 3)
                        {
                            // Three-entry lists: 213 to 215 hide on pick 3 and become a plain
                            // picker; 201 and 216 keep it visible; 1004 hides on pick 1; 1810
                            // shows only on pick 2; all other reports hide on pick 3.
                            if (m_Repopt.RepID == 213 || m_Repopt.RepID == 214 || m_Repopt.RepID == 215)
                            {
                                info.IsVisible = (m_Repopt.CustomAction1Value != 3);
                                info.ShowAsDropdown = false;
                                info.HasBrowseButton = false;
                                info.DropdownItems = null;
                                info.StringValue = m_Repopt.MasterName1;
                            }
                            else
                            {
                                // VB: Purchase order-wise Outstanding (201) and General Daily Status (216)
                                // always show the account picker regardless of the Account/Item switch.
                                if (m_Repopt.RepID == 201 || m_Repopt.RepID == 216)
                                {
                                    // Reports 201 and 216 show the picker whatever the pick.
                                    info.IsVisible = true;
                                }
                                // BillByBill Due Summary reuses the statement layout (3 items).
                                else if (m_Repopt.RepID == 1004)
                                {
                                    // Report 1004 hides on pick 1 instead of pick 3.
                                    info.IsVisible = (m_Repopt.CustomAction1Value != 1);
                                }
                                // ITC Not Booked: Account Name is hidden until Account mode is selected.
                                else if (m_Repopt.RepID == 1810)
                                {
                                    // Report 1810 shows the name only for pick 2, so picks 1 and 3
                                    // both hide it.
                                    info.IsVisible = (m_Repopt.CustomAction1Value == 2);
                                }
                                else
                                {
                                    // Default three-entry rule: hide for pick 3.
                                    info.IsVisible = (m_Repopt.CustomAction1Value != 3); // Hide if 3 items and index 3
                                }
                            }
                        }
                        else if (m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 2)
                        {
                            // Two-entry lists are checked in order, and the broker test comes
                            // first. A broker-type report therefore takes this rule even if its
                            // RepID matches a later branch, and the picker shows for every pick
                            // except 2.
                            if (m_Repopt.tmpMasterType1 == MasterConstants.BROKER_MAST)
                            {
                                info.IsVisible = (m_Repopt.CustomAction1Value != 2); // Hide if 2
                            }
                            else if (m_Repopt.RepID == 66 || m_Repopt.RepID == 71) // Sales/Purchase custom report 1
                            {
                                // Reports 66 and 71 hide on pick 1 and show a plain picker loaded
                                // from the stored name.
                                info.IsVisible = (m_Repopt.CustomAction1Value != 1);
                                info.ShowAsDropdown = false;
                                info.HasBrowseButton = false;
                                info.DropdownItems = null;
                                info.StringValue = m_Repopt.MasterName1;
                            }
                            else if (m_Repopt.RepID == 1064) // Item-wise Expiry Status
                            {
                                // Report 1064 hides on pick 2; otherwise it shows unless
                                // CustomAction2Value is 3.
                                if (m_Repopt.CustomAction1Value == 2)
                                    info.IsVisible = false;
                                else
                                    info.IsVisible = (m_Repopt.CustomAction2Value != 3);

                                info.ShowAsDropdown = false;
                                info.HasBrowseButton = false;
                                info.DropdownItems = null;
                                info.StringValue = m_Repopt.MasterName1;
                            }
                            // VB: 64 = TDS Applicability, 65 = GST Applicability -> IdxOption_Click
                            // If CustomAction1Value = 2 (PER PARTY) -> Hide selector
                            else if (m_Repopt.RepID == 65 || m_Repopt.RepID == 64)
                            {
                                // Reports 64 and 65 hide the picker when the first pick is 2.
                                info.IsVisible = (m_Repopt.CustomAction1Value != 2);
                            }
                            else if (m_Repopt.RepID == 354)
                            {
                                // Report 354 always shows the picker with a two-entry list.
                                info.IsVisible = true;
                            }
                            // Voucher-wise BBB Balance enters with OrigRepID set
                            // to 1103 (Sale) / 1104 (Purchase).
                            else if (m_Repopt.tmpOrgRepID == 1103 || m_Repopt.tmpOrgRepID == 1104)
                            {
                                // Reports opened with tmpOrgRepID 1103 or 1104 always show it,
                                // which keeps the "General" dropdown set above visible.
                                info.IsVisible = true;
                            }
                            else
                            {
                                // Default two-entry rule: hide for pick 1.
                                info.IsVisible = (m_Repopt.CustomAction1Value != 1); // Hide if 2 items and index 1
                            }
                        }
                        // GST Registered/Unregistered Parties (CustomActionType 7): master picker follows STRange
                        if (m_Repopt.CustomActionType == 7 && m_Repopt.RepID == 10)
                        {
                            // For report 10 with custom-action type 7, this replaces every rule
                            // above: the picker shows only when CustomAction2Value is 2.
                            info.IsVisible = (m_Repopt.CustomAction2Value == 2);
                        }
                        // Reports gated by IncludeMaster1
                        if (m_Options.Contains(119) && !m_Repopt.IncludeMaster1)
                        {
                            // This check runs last, so an unticked IncludeMaster1 hides the picker
                            // whatever the earlier rules decided.
                            info.IsVisible = false;
                        }
                    }
                    break;

                // MasterName2 starts from tmpMasterType2 and tmpRecType2, which the MCName case
                // (563) may already have set, so its type can depend on which options were built
                // first.
                case 252: // MasterName2
                    info.Label = m_Repopt.strMasterName2 ?? "Select Master";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.MasterName2;
                    info.MasterType = m_Repopt.tmpMasterType2;
                    info.RecType = m_Repopt.tmpRecType2;
                    // State, broker and warehouse types get no browse button; every other type
                    // gets one.
                    info.HasBrowseButton = (m_Repopt.tmpMasterType2 != MasterConstants.STATE_MAST
                        && m_Repopt.tmpMasterType2 != MasterConstants.BROKER_MAST
                        && m_Repopt.tmpMasterType2 != MasterConstants.MC_MAST);
                    // Reports 1156 to 1158 follow a picker; all other reports pass through the
                    // warehouse, item and custom-action rules in the else branch.
                    info.PropertyName = "MasterName2";
                    // VB LnwAccountInfoChanged: visible only when
                    // picker 2 is selected.
                    if (m_Repopt.RepID == 1157 ||
                        m_Repopt.RepID == 1156 ||
                        m_Repopt.RepID == 1158)
                    {
                        // The picker sources are swapped compared with MasterName1: report 1157
                        // reads CustomAction1Value and the others read CustomAction3Value.
                        int option3 = (m_Repopt.RepID == 1157)
                            ? m_Repopt.CustomAction1Value
                            : m_Repopt.CustomAction3Value;

                        // Shown only when that picker is 2.
                        info.IsVisible = (option3 == 2);
                    }
                    else
                    {
                        // Reports 1054 and 1058 pick the master kind from MCRange: 2 is warehouse
                        // group, 1 is a single warehouse, and anything else hides the control.
                        if (m_Repopt.RepID == 1054 || m_Repopt.RepID == 1058)
                        {
                            // Both branches write the type, record type and caption back, so a
                            // later rebuild shows the same label through strMasterName2.
                            if (m_Repopt.MCRange == 2)
                            {
                                info.Label = "Warehouse Group Name";
                                info.MasterType = MasterConstants.MCGRP_MAST;
                                info.RecType = 14;
                                m_Repopt.tmpMasterType2 = MasterConstants.MCGRP_MAST;
                                m_Repopt.tmpRecType2 = 14;
                                m_Repopt.strMasterName2 = "Warehouse Group Name";
                            }
                            else if (m_Repopt.MCRange == 1)
                            {
                                info.Label = "Warehouse Name";
                                info.MasterType = MasterConstants.MC_MAST;
                                info.RecType = 10;
                                m_Repopt.tmpMasterType2 = MasterConstants.MC_MAST;
                                m_Repopt.tmpRecType2 = 10;
                                m_Repopt.strMasterName2 = "Warehouse Name";
                            }
                            else
                            {
                                info.IsVisible = false;
                            }
                        }
                        // Report 1475 uses ItemRange: 2 for item group, 3 for a single item,
                        // anything else hides. These types are not written back.
                        if (m_Repopt.RepID == 1475)
                        {
                            // The item-range values here mirror the MasterName1 Int1 mapping: 2 is
                            // group, 3 is one item.
                            if (m_Repopt.ItemRange == 2)
                            {
                                info.Label = "Select Item Group";
                                info.MasterType = MasterConstants.IGRP_MAST;
                                info.RecType = 4;
                            }
                            else if (m_Repopt.ItemRange == 3)
                            {
                                info.Label = "Select Item";
                                info.MasterType = MasterConstants.ITEM_MAST;
                                info.RecType = 3;
                            }
                            else
                            {
                                info.IsVisible = false;
                            }
                        }
                        // CustomActionType 111: picker2 follows the first custom action (3 = hide, 2 = group, other = account)
                        if (m_Repopt.CustomActionType == 111)
                        {
                            // Custom-action type 111 runs after the report checks and can undo
                            // their hiding. Pick 3 hides, pick 2 selects account groups, and any
                            // other pick selects accounts.
                            if (m_Repopt.CustomAction1Value == 3)
                            {
                                info.IsVisible = false;
                            }
                            else
                            {
                                info.IsVisible = true;
                                if (m_Repopt.CustomAction1Value == 2)
                                {
                                    info.Label = "Select Group";
                                    info.MasterType = MasterConstants.AGRP_MAST; // MasterType.Group
                                    info.RecType = 205;
                                }
                                else
                                {
                                    info.Label = "Select Account";
                                    info.MasterType = MasterConstants.ACC_MAST; // MasterType.Account
                                    info.RecType = 104;
                                }
                            }
                        }
                        // GST Registered/Unregistered span picker2: routed by STRange
                        // VB MonLed.frm.bas case 62/80: 3=Accounts (sundry→party), 2=Group, other=hide
                        if (m_Repopt.CustomActionType == 7)
                        {
                            // A non-positive CustomAction2Value counts as 1. For example, 0
                            // becomes 1 and hides the picker, 2 selects groups, and 3 or more
                            // selects accounts.
                            int stRange = m_Repopt.CustomAction2Value > 0 ? m_Repopt.CustomAction2Value : 1;

                            // This block follows the type-111 block but cannot overlap it, since
                            // CustomActionType holds one value.
                            if (stRange == 1)
                            {
                                // Don't Consider → hide picker2
                                info.IsVisible = false;
                            }
                            else if (stRange == 2)
                            {
                                // Any group
                                info.IsVisible = true;
                                info.Label = "Select Group";
                                info.MasterType = MasterConstants.AGRP_MAST; // MasterType.Group
                                info.RecType = 205;
                            }
                            else
                            {
                                // Any account (incl. SUNDRY DEBTORS / SUNDRY CREDITORS)
                                info.IsVisible = true;
                                info.Label = "Select Account";
                                info.MasterType = MasterConstants.ACC_MAST; // MasterType.Account
                                info.RecType = 104;
                            }
                        }
                    }
                    break;

                // MasterName3 has a browse button unless its type is STATE_MAST.
                case 260: // MasterName3
                    info.Label = m_Repopt.strMasterName3 ?? "Select Master";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.MasterName3;
                    info.MasterType = m_Repopt.tmpMasterType3;
                    info.RecType = m_Repopt.tmpRecType3;
                    // VB: HasBrowseButton = Not (tmpMasterType3 = 56)
                    info.HasBrowseButton = (m_Repopt.tmpMasterType3 != MasterConstants.STATE_MAST);
                    info.PropertyName = "MasterName3";
                    // The secondary range list (option 674) is All, Group, One, so value 1 ("All
                    // Accounts") and unset values hide this picker, while 2 and 3 show it.
                    info.IsVisible = (m_Repopt.SecondaryMasterRange > 1);
                    break;

                // Salesman picker with no browse button.
                case 261: // MasterName4
                    info.Label = m_Repopt.strMasterName4 ?? "Select Salesman";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.MasterName4;
                    // Non-positive tmp types fall back to master type 19 and record type 15; the
                    // fallback is not written back.
                    info.MasterType = m_Repopt.tmpMasterType4 > 0 ? m_Repopt.tmpMasterType4 : 19;
                    info.RecType = m_Repopt.tmpRecType4 > 0 ? m_Repopt.tmpRecType4 : 15;
                    info.HasBrowseButton = false;
                    info.PropertyName = "MasterName4";
                    break;

                // Account name always uses the Account master type, but borrows tmpRecType1 from
                // MasterName1, so changes made there carry over.
                case 559: // AccName (Account Name for masters browse)
                    info.Label = m_Repopt.strAccName ?? "Account Name";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.AccName;
                    info.MasterType = (int)DataBaseDescriptor.MasterType.Account;
                    // This shares the record type MasterName1 may have rewritten, e.g. 19 for
                    // reports 1156 to 1158.
                    info.RecType = m_Repopt.tmpRecType1;
                    info.HasBrowseButton = false; // Master browse only
                    info.PropertyName = "AccName";
                    break;

                // Account group picker with fixed record type 2.
                case 560: // AGRPName (Group Name for masters browse)
                    info.Label = m_Repopt.strAGRPName ?? "Account Group Name";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.AGRPName;
                    info.MasterType = (int)DataBaseDescriptor.MasterType.Group;
                    info.RecType = 2;
                    info.HasBrowseButton = false;
                    info.PropertyName = "AGRPName";
                    break;

                // Item picker typed from the descriptor enums.
                case 561: // ItemName (Item Name for masters browse)
                    info.Label = m_Repopt.strItemName ?? "Item Name";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.ItemName;
                    info.MasterType = (int)DataBaseDescriptor.MasterType.Item;
                    info.RecType = (int)DataBaseDescriptor.SQLRecType.ItemRecType;
                    info.HasBrowseButton = false;
                    info.PropertyName = "ItemName";
                    if (isDocWisePendingStatement(m_Repopt.RepID))
                    {
                        // In doc-wise pending statements the item picker shows only for ItemRange
                        // 1 and the group picker only for ItemRange 2, so at most one of the two
                        // is visible and ItemRange 3 hides both.
                        info.IsVisible = (m_Repopt.ItemRange == 1);
                    }
                    break;

                case 562: // IGRPName (Item Group Name for masters browse)
                    info.Label = m_Repopt.strIGRPName ?? "Item Group Name";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.IGRPName;
                    info.MasterType = (int)DataBaseDescriptor.MasterType.ItemGroup;
                    info.RecType = (int)DataBaseDescriptor.SQLRecType.ItemGroupRecType;
                    info.HasBrowseButton = false;
                    info.PropertyName = "IGRPName";
                    if (isDocWisePendingStatement(m_Repopt.RepID))
                    {
                        // Counterpart of the item rule above.
                        info.IsVisible = (m_Repopt.ItemRange == 2);
                    }
                    break;

                // The warehouse picker changes shape with MCRange: 2 turns it into a
                // warehouse-group picker, 3 hides it, and other values keep a single-warehouse
                // picker.
                case 563: // MCName (Warehouse Name for masters browse)
                    info.Label = m_Repopt.strMCName ?? "Warehouse";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.MCName;
                    info.MasterType = (int)DataBaseDescriptor.MasterType.ItemWarehouse;
                    info.RecType = (int)DataBaseDescriptor.SQLRecType.ItemWarehouseRecType;
                    info.HasBrowseButton = false;
                    info.PropertyName = "MCName";
                    // In group mode the control is rebound to MCGRPName, so edits go to a
                    // different field than in the other modes.
                    if (m_Repopt.MCRange == 2)
                    {
                        info.Label = m_Repopt.strMCGRPName ?? "Warehouse Group";
                        info.MasterType = (int)DataBaseDescriptor.MasterType.ItemWarehouseGroup;
                        info.RecType = (int)DataBaseDescriptor.SQLRecType.ItemWarehouseGroupRecType;
                        info.PropertyName = "MCGRPName";
                        info.StringValue = m_Repopt.MCGRPName;
                        // The group types are written to the tmpMasterType2 and tmpRecType2 slots
                        // that MasterName2 (case 252) reads, which makes the build order of 563
                        // and 252 significant.
                        m_Repopt.tmpMasterType2 = (int)DataBaseDescriptor.MasterType.ItemWarehouseGroup;
                        m_Repopt.tmpRecType2 = (int)DataBaseDescriptor.SQLRecType.ItemWarehouseGroupRecType;
                    }
                    else if (m_Repopt.MCRange == 3)
                    {
                        // MCRange 3 hides the picker without touching the tmp types.
                        info.IsVisible = false;
                    }
                    else if (m_Repopt.tmpMasterType2 == 0 && !string.IsNullOrEmpty(m_Repopt.MCName))
                    {
                        // The warehouse types fill the tmp slots only when nothing set them yet
                        // and a warehouse name is stored; an existing type is left alone.
                        m_Repopt.tmpMasterType2 = (int)DataBaseDescriptor.MasterType.ItemWarehouse;
                        m_Repopt.tmpRecType2 = (int)DataBaseDescriptor.SQLRecType.ItemWarehouseRecType;
                    }
                    break;

                // Cost centre picker with fixed descriptor types.
                case 565: // CCName (Cost Centre Name for masters browse)
                    info.Label = m_Repopt.strCCName ?? "Cost Centre";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.CCName;
                    info.MasterType = (int)DataBaseDescriptor.MasterType.CC;
                    info.RecType = (int)DataBaseDescriptor.SQLRecType.CCRecType;
                    info.HasBrowseButton = false;
                    info.PropertyName = "CCName";
                    break;

                case 566: // CCGRPName (Cost Centre Group Name for masters browse)
                    info.Label = m_Repopt.strCCGRPName ?? "Cost Centre Group";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.CCGRPName;
                    info.MasterType = (int)DataBaseDescriptor.MasterType.CCGRP;
                    info.HasBrowseButton = false;
                    info.RecType = (int)DataBaseDescriptor.SQLRecType.CCGRPRecType;
                    info.PropertyName = "CCGRPName";
                    break;

                // Cost centre range builds its list from up to four range names, dropping the ones
                // IgnoreCCRangeType excludes.
                case 557: // CCRange
                    info.Label = m_Repopt.strCCRange ?? "Cost Centre Range";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>();
                    // Type 1 drops range 1, 2 drops range 2, 3 drops range 3, 4 drops range 4, and
                    // 6 drops both 1 and 4. For example, type 6 leaves only the names for ranges 2
                    // and 3.
                    bool hideCCAll = (m_Repopt.IgnoreCCRangeType == 1 || m_Repopt.IgnoreCCRangeType == 6);
                    bool hideCCGroup = (m_Repopt.IgnoreCCRangeType == 4 || m_Repopt.IgnoreCCRangeType == 6);
                    if (!hideCCAll) info.DropdownItems.Add(OtherServices.masterRange2Name(1));
                    if (m_Repopt.IgnoreCCRangeType != 2) info.DropdownItems.Add(OtherServices.masterRange2Name(2));
                    if (m_Repopt.IgnoreCCRangeType != 3) info.DropdownItems.Add(OtherServices.masterRange2Name(3));
                    if (!hideCCGroup) info.DropdownItems.Add(OtherServices.masterRange2Name(4));
                    // A non-positive CCRange defaults to 3; the default is not written back.
                    int ccRangeVal = m_Repopt.CCRange > 0 ? m_Repopt.CCRange : 3;
                    info.IntValue = ccRangeVal;
                    // The shown text is built from the value itself, not looked up in the filtered
                    // list.
                    info.StringValue = OtherServices.masterRange2Name(ccRangeVal);
                    info.PropertyName = "CCRange";
                    break;

                case 294: // BranchName
                    // Report 1211 gets a single-branch selector from the branch sync repository;
                    // other reports use BranchService.
                    if (m_Repopt.RepID == 1211)
                    {
                        // VB: branch selector (single) for CST Declaration report.
                        info.Label = "Select Branch";
                        info.ControlType = RepOptionControlType.Dropdown;
                        info.DropdownItems = new List<string> { "<<-ALL->>" };
                        try
                        {
                            // Resolve may give null, and the null-conditional call then skips the
                            // list, leaving only "<<-ALL->>".
                            var branchSync = ServiceRegistry.Resolve<Controller.Interfaces.IBranchSyncRepository>();
                            var branches = branchSync?.ListBranches();
                            if (branches != null)
                            {
                                foreach (var branch in branches)
                                {
                                    info.DropdownItems.Add(branch.BranchName);
                                }
                            }
                        }
                        catch { }
                        // An empty stored name shows the ALL entry; a non-empty one is shown as
                        // stored.
                        info.StringValue = !string.IsNullOrEmpty(m_Repopt.BranchName) ? m_Repopt.BranchName : "<<-ALL->>";
                        info.PropertyName = "BranchName";
                        // Report 1211 also forces the selector into the filter.
                        info.ForceShowInFilter = true;
                    }
                    else
                    {
                        // The generic path uses BranchService and skips branches with empty names.
                        info.Label = m_Repopt.strBranchName ?? "Branch Name";
                        info.ControlType = RepOptionControlType.Dropdown;
                        info.DropdownItems = new List<string> { "<<-ALL->>" };
                        try
                        {
                            // Any exception from the service is swallowed, leaving just the ALL
                            // entry.
                            var branchSvc = new Controller.Services.BranchService();
                            var branches = branchSvc.getBranchList();
                            if (branches != null)
                            {
                                foreach (var b in branches)
                                {
                                    // Empty names are skipped so the list has no blank rows.
                                    if (!string.IsNullOrEmpty(b.Name))
                                        info.DropdownItems.Add(b.Name);
                                }
                            }
                        }
                        catch { }
                        info.StringValue = !string.IsNullOrEmpty(m_Repopt.BranchName) ? m_Repopt.BranchName : "<<-ALL->>";
                        info.PropertyName = "BranchName";
                    }
                    break;

                case 275: // VchSeriesGrpName
                    info.Label = m_Repopt.strVchSeriesGrp ?? "Select Voucher Series Group";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "<<-ALL->>" };
                    try
                    {
                        // If the lookup returns nothing the control is hidden. If it throws, the
                        // catch leaves the control visible with only "<<-ALL->>".
                        var seriesGrps = OtherServices.getVchSeriesGroupNames();
                        if (seriesGrps != null && seriesGrps.Count > 0)
                        {
                            info.DropdownItems.AddRange(seriesGrps);
                        }
                        else
                        {
                            // VB: Hide if no series groups defined
                            info.IsVisible = false;
                        }
                    }
                    catch { }
                    // The stored group name is shown even if it is not in the loaded list.
                    info.StringValue = !string.IsNullOrEmpty(m_Repopt.VchSeriesGrpName) ? m_Repopt.VchSeriesGrpName : "<<-ALL->>";
                    info.PropertyName = "VchSeriesGrpName";
                    break;

                // Master series group: the list is the ALL entry followed by any loaded names.
                case 292: // MastSeriesGrpName
                    info.Label = m_Repopt.strMastSeriesGrp ?? "Select Master Series Group";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "<<-ALL->>" };
                    try
                    {
                        // A null result leaves only the ALL entry; exceptions are swallowed.
                        var masterSeriesGrps = OtherServices.getMasterSeriesGroupNames();
                        if (masterSeriesGrps != null)
                        {
                            info.DropdownItems.AddRange(masterSeriesGrps);
                        }
                    }
                    catch { }
                    info.StringValue = !string.IsNullOrEmpty(m_Repopt.MastSeriesGrpName) ? m_Repopt.MastSeriesGrpName : "<<-ALL->>";
                    info.PropertyName = "MastSeriesGrpName";
                    // VB: 1065/1066/1067 (Ledger Info - Ref Group) keep it visible;
                    // VB Case 1004: BillByBill Due Summary keeps it visible
                    bool masterSeriesGrpHidden = (m_Repopt.RepID == 1065 || m_Repopt.RepID == 1066 || m_Repopt.RepID == 1067);
                    // Reports 1065 to 1067 and 1004 skip the rule below and keep the control
                    // visible.
                    bool billByBillDueSummary = (m_Repopt.RepID == 1004);
                    // For other reports with a three-entry first custom action, the control hides
                    // on pick 1.
                    if (!masterSeriesGrpHidden && !billByBillDueSummary &&
                        m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 3)
                        info.IsVisible = (m_Repopt.CustomAction1Value != 1);
                    break;

                // Month picker for date mode 1, listing months in financial-year order from April.
                case 253: // MonthName
                    info.Label = m_Repopt.strStartMonthName ?? "Select Month";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Positions run April = 1 through March = 12, so FinMonthNo maps straight onto
                    // this list.
                    info.DropdownItems = new List<string>
                    {
                        "April", "May", "June", "July", "August", "September",
                        "October", "November", "December", "January", "February", "March"
                    };
                    // VB: printMonth from Option definition and Fin year logic
                    if (!string.IsNullOrEmpty(m_Repopt.MonthName) && info.DropdownItems.Contains(m_Repopt.MonthName))
                    {
                        // A stored month name wins only on an exact, case-sensitive match with a
                        // list entry.
                        info.StringValue = m_Repopt.MonthName;
                    }
                    else if (m_Repopt.FinMonthNo >= 1 && m_Repopt.FinMonthNo <= 12)
                    {
                        // For example, FinMonthNo 10 selects entry 9, which is January. Only this
                        // branch writes the name back to MonthName.
                        info.StringValue = info.DropdownItems[m_Repopt.FinMonthNo - 1];
                        m_Repopt.MonthName = info.StringValue;
                    }
                    else
                    {
                        // Out-of-range values show April and leave MonthName unchanged.
                        info.StringValue = info.DropdownItems[0];
                    }
                    info.PropertyName = "MonthName";
                    // Visible only in date mode 1, the mode that hides the start and end dates.
                    info.IsVisible = (m_Repopt.ReportDateMode == 1);
                    break;

                // A single quarter picker for date mode 2.
                case 265: // QuarterNo
                    info.Label = m_Repopt.strStartQuarterName ?? "Select Quarter";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Ist", "IInd", "IIIrd", "IVth" };
                    // Values outside 1 to 4 count as 1. For example, QuarterNo 0 shows "Ist" and
                    // QuarterNo 3 shows "IIIrd".
                    int quarterVal = (m_Repopt.QuarterNo > 0 && m_Repopt.QuarterNo <= 4) ? m_Repopt.QuarterNo : 1;
                    info.IntValue = quarterVal;
                    info.StringValue = info.DropdownItems[quarterVal - 1];
                    info.PropertyName = "QuarterNo";
                    // Visible only in date mode 2.
                    info.IsVisible = (m_Repopt.ReportDateMode == 2);
                    break;

                // A two-way choice stored as a one-letter code.
                case 627: // VchPurcBillDateChs
                    info.Label = m_Repopt.strVchPurcBillDateChs ?? "Consider Voucher Date / Purchase Bill Date (V / P)";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Voucher Date (V)", "Purchase Bill Date (P)" };
                    // Only the exact string "P" selects the purchase bill date; lowercase "p",
                    // null or any other text shows the voucher date.
                    info.StringValue = m_Repopt.VchPurcBillDateChs == "P" ? "Purchase Bill Date (P)" : "Voucher Date (V)";
                    info.PropertyName = "VchPurcBillDateChs";
                    break;

                case 293: // LedgerType
                    info.Label = m_Repopt.strLedgerType ?? "Ledger Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // The list is in display order 0, 4, 1, 2, 3, not numeric order, and has no
                    // values list, so positions do not equal stored values and mapping back must
                    // go by text.
                    info.DropdownItems = new List<string>
                    {
                        OtherServices.GetLedgerTypeStr(0), // All
                        OtherServices.GetLedgerTypeStr(4), // Receivable
                        OtherServices.GetLedgerTypeStr(1), // Payable
                        OtherServices.GetLedgerTypeStr(2), // Employee
                        OtherServices.GetLedgerTypeStr(3)  // Sundry
                    };
                    // The shown text comes from the stored value through the same helper that
                    // builds the list entries.
                    info.StringValue = OtherServices.GetLedgerTypeStr(m_Repopt.LedgerType);
                    info.PropertyName = "LedgerType";
                    break;

                case 658: // AccDayBookType
                    info.Label = m_Repopt.strDayBookAccType ?? "Details To Be Shown By?";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { getDayBookAccTypeStr(0), getDayBookAccTypeStr(1) };
                    // The values list maps the two entries to 0 and 1, matching their positions.
                    info.DropdownItemValues = new List<int> { 0, 1 };
                    info.IntValue = m_Repopt.AccDayBookType;
                    info.StringValue = getDayBookAccTypeStr(m_Repopt.AccDayBookType);
                    info.PropertyName = "AccDayBookType";
                    break;

                case 276: // BalancingMode
                    info.Label = m_Repopt.strBalancingMode ?? "Balancing Mode";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Daily", "Monthly", "Final", "Entry Wise" };
                    // Four fixed entries with no values list; the text comes from
                    // getBalancingModeStr for the stored mode.
                    info.StringValue = getBalancingModeStr(m_Repopt.BalancingMode);
                    info.PropertyName = "BalancingMode";
                    break;

                case 282: // SummaryType
                    info.Label = m_Repopt.strSummaryType ?? "Summary Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // A report-supplied list replaces the three default entries, but the text
                    // still comes from getSummaryTypeStr, whichever list is used.
                    info.DropdownItems = m_Repopt.SummaryTypeItems ?? new List<string>
                    {
                        OtherServices.getSummaryTypeNum2Str(0),
                        OtherServices.getSummaryTypeNum2Str(1),
                        OtherServices.getSummaryTypeNum2Str(2)
                    };
                    info.IntValue = m_Repopt.SummaryType;
                    info.StringValue = getSummaryTypeStr(m_Repopt.SummaryType);
                    info.PropertyName = "SummaryType";
                    break;

                case 264: // InterestCalType
                    {
                        info.Label = m_Repopt.strInterestCalType ?? "Interest Calculation Type";
                        info.ControlType = RepOptionControlType.Dropdown;
                        info.DropdownItems = new List<string> { "Flat Rate", "Slabs (Day Basis)", "Slabs (Amt Basis)" };
                        // Entries pair with enum values by position, so lookups go through
                        // DropdownItemValues.
                        info.DropdownItemValues = new List<int> { (int)DataBaseDescriptor.InterestCalType.Flat, (int)DataBaseDescriptor.InterestCalType.DaySlab, (int)DataBaseDescriptor.InterestCalType.AmtSlab };

                        info.IntValue = m_Repopt.InterestCalType;
                        // An unknown stored value falls back to the first entry's text while
                        // IntValue keeps the raw number.
                        int icIdx = info.DropdownItemValues.IndexOf(m_Repopt.InterestCalType);
                        info.StringValue = icIdx >= 0 ? info.DropdownItems[icIdx] : info.DropdownItems[0];
                        // ShowSlabPicker, set below, compares the stored value with Flat, not the
                        // displayed text, so any non-Flat value turns the slab picker on.
                        info.PropertyName = "InterestCalType";
                        
                        // VB: CmdShowInterestDtls visible only if InterestCalType = Slab
                        info.ShowSlabPicker = (m_Repopt.InterestCalType != (int)DataBaseDescriptor.InterestCalType.Flat);
                        break;
                    }
                case 332: // InterestType
                    {
                        info.Label = m_Repopt.strInterestType ?? "Interest to be shown";
                        info.ControlType = RepOptionControlType.Dropdown;
                        info.DropdownItems = new List<string> { "Payable", "Receivable", "Both" };
                        // Values 1, 2 and 3 map to Payable, Receivable and Both.
                        info.DropdownItemValues = new List<int> { 1, 2, 3 };

                        info.IntValue = m_Repopt.InterestType;
                        int itIdx = info.DropdownItemValues.IndexOf(m_Repopt.InterestType);
                        // An unknown value shows "Both" (entry 2), e.g. a stored 0 displays "Both"
                        // while IntValue stays 0.
                        info.StringValue = itIdx >= 0 ? info.DropdownItems[itIdx] : info.DropdownItems[2];
                        info.PropertyName = "InterestType";
                        break;
                    }

                // The three entries come from itemInfoNumberToName, the same helper that builds
                // the item choice below.
                case 269: // AccountInfoChoice
                    info.Label = m_Repopt.StrAccountInfoChoice ?? "Account to be shown by";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>
                    {
                        OtherServices.itemInfoNumberToName(1),
                        OtherServices.itemInfoNumberToName(2),
                        OtherServices.itemInfoNumberToName(3)
                    };
                    // IntValue and the shown text both come straight from the stored value; there
                    // is no values list.
                    info.IntValue = m_Repopt.AccountInfoChoice;
                    info.StringValue = OtherServices.itemInfoNumberToName(m_Repopt.AccountInfoChoice);
                    info.PropertyName = "AccountInfoChoice";
                    // VB: VisibleInfoControl follows LnwAccountInfoChanged
                    if (m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 3
                        && m_Repopt.RepID != 3747 && m_Repopt.RepID != 3746)
                    {
                        // Purchase order-wise Outstanding and General Daily Status
                        // always show this picker.
                        if (m_Repopt.RepID == 201 || m_Repopt.RepID == 216)
                        {
                            // With a three-entry first custom action (except reports 3746 and
                            // 3747), 201 and 216 always show this picker.
                            info.IsVisible = true;
                        }
                        else if (m_Repopt.RepID == 1810)
                        {
                            // Report 1810 hides it only on pick 3, while MasterName1 for 1810
                            // shows only on pick 2.
                            info.IsVisible = (m_Repopt.CustomAction1Value != 3);
                        }
                        else
                        {
                            // Other three-entry reports hide it on pick 1.
                            info.IsVisible = (m_Repopt.CustomAction1Value != 1);
                        }
                    }
                    else if (m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 2
                        && m_Repopt.tmpMasterType1 == MasterConstants.BROKER_MAST)
                    {
                        // In the two-entry broker layout it shows only for pick 1, the complement
                        // of Bool6 which shows for pick 2.
                        info.IsVisible = (m_Repopt.CustomAction1Value == 1);
                    }
                    break;

                // Item info choice uses the same three names as the account choice, with no
                // visibility rules.
                case 268: // ItemInfoChoice
                    info.Label = m_Repopt.strItemInfoChoice ?? "Item to be shown by";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>
                    {
                        OtherServices.itemInfoNumberToName(1),
                        OtherServices.itemInfoNumberToName(2),
                        OtherServices.itemInfoNumberToName(3)
                    };
                    info.IntValue = m_Repopt.ItemInfoChoice;
                    info.StringValue = OtherServices.itemInfoNumberToName(m_Repopt.ItemInfoChoice);
                    info.PropertyName = "ItemInfoChoice";
                    break;

                case 295: // SVMType
                    {
                        info.Label = m_Repopt.strSVM ?? "Item's Cost Price Basis";
                        info.ControlType = RepOptionControlType.Dropdown;
                        info.DropdownItems = new List<string>
                        {
                            CommonFnc.stockValInt2Str(5), // MRP
                            CommonFnc.stockValInt2Str(9), // Sale Rate
                            CommonFnc.stockValInt2Str(1), // Cost Price
                            CommonFnc.stockValInt2Str(3), // FIFO
                            CommonFnc.stockValInt2Str(8), // FIFO Add Exp
                            CommonFnc.stockValInt2Str(10)  // FIFO sale rate
                        };
                        // Values pair by position with the label list above, so the list order and
                        // the values order must change together.
                        info.DropdownItemValues = new List<int>
                        {
                            (int)DataBaseDescriptor.SVMType.MRP,
                            (int)DataBaseDescriptor.SVMType.SaleRate,
                            (int)DataBaseDescriptor.SVMType.AvgPrice,
                            (int)DataBaseDescriptor.SVMType.FIFO,
                            (int)DataBaseDescriptor.SVMType.FIFOAddExp,
                            (int)DataBaseDescriptor.SVMType.FIFOSale
                        };
                        info.IntValue = m_Repopt.SVMType;

                        // The stored value is looked up among the paired values; an unknown value
                        // shows the first entry, the MRP label.
                        int svmIdx = info.DropdownItemValues.IndexOf(m_Repopt.SVMType);
                        info.StringValue = svmIdx >= 0 ? info.DropdownItems[svmIdx] : info.DropdownItems[0];
                        
                        info.PropertyName = "SVMType";
                        break;
                    }

                case 109: // ShowVal
                    info.Label = m_Repopt.strShowVal ?? "Show Value of Items ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowVal;
                    info.PropertyName = "ShowVal";
                    break;

                // The next several toggles use fixed labels and ignore any caption field.
                case 147: // ShowLastYearValues
                    info.Label = "Show Values of Previous Year ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowLastYearValues;
                    info.PropertyName = "ShowLastYearValues";
                    break;

                case 163: // ShowPackingUnit
                    info.Label = m_Repopt.strPackingUnit ?? "Show Packaging Unit";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowPackingUnit;
                    info.PropertyName = "ShowPackingUnit";
                    break;

                case 160: // ShowCompoundUnit
                    info.Label = "Treat Main/Alt. Unit as Compound Unit ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowCompoundUnit;
                    info.PropertyName = "ShowCompoundUnit";
                    break;

                // This toggle also controls whether the tax-rate input (option 205) is enabled
                // outside the bill-by-bill reports.
                case 149: // ApplyTaxRateFilter
                    info.Label = "Filter on Item Tax Rate ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ApplyTaxRateFilter;
                    info.PropertyName = "ApplyTaxRateFilter";
                    break;

                // The tax rate has two modes depending on the report.
                case 205: // TaxRate1
                    info.Label = m_Repopt.strTaxRate1 ?? "Item Tax Rate %";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.DoubleValue = m_Repopt.TaxRate1;
                    info.PropertyName = "TaxRate1";
                    // VB: Case 250/252/251/253 (BillByBill reports)
                    if (m_Repopt.RepID == 250 || m_Repopt.RepID == 252 || m_Repopt.RepID == 251 || m_Repopt.RepID == 253)
                    {
                        // VB: BillByBill has TaxRate always enabled
                        info.IsEnabled = true;
                        // Bill-by-bill reports 250 to 253 keep the field enabled with a
                        // 5-character, 2-decimal limit.
                        info.MaxChar = 5; // VB: FAmt - 2 decimals, 5 digits
                        info.MaxDecimal = 2;
                    }
                    else
                    {
                        // Other reports enable it from ApplyTaxRateFilter as stored at the time of
                        // this call.
                        info.IsEnabled = m_Repopt.ApplyTaxRateFilter;
                    }
                    break;

                case 141: // ApplyFilter
                    info.Label = m_Repopt.strApplyFilter ?? "Apply Filter?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ApplyFilter;
                    info.PropertyName = "ApplyFilter";
                    break;

                case 201: // Amt1
                    info.Label = m_Repopt.strAmt1 ?? "Amount";
                    info.ControlType = RepOptionControlType.Numeric;
                    // Amounts use the company currency decimals, not a fixed count, so the input
                    // precision follows CompSettings.CurDecimal.
                    info.DoubleValue = m_Repopt.Amt1;
                    // VB: Case 24 uses FAmt (Currency decimal), not FRate (2 dec)
                    info.MaxDecimal = CompSettings.CurDecimal;
                    info.PropertyName = "Amt1";
                    break;

                case 202: // Amt2
                    info.Label = m_Repopt.strAmt2 ?? "Amount";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.DoubleValue = m_Repopt.Amt2;
                    // VB: Case 25 uses FAmt (Currency decimal), not FRate (2 dec)
                    info.MaxDecimal = CompSettings.CurDecimal;
                    info.PropertyName = "Amt2";
                    break;

                // The rate is limited to 5 characters with 2 decimals.
                case 203: // Rate
                    info.Label = m_Repopt.strRate ?? "Rate";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.DoubleValue = m_Repopt.Rate;
                    info.MaxChar = 5;
                    info.MaxDecimal = 2;
                    info.PropertyName = "Rate";
                    // VB: Case 250/252/251/253 - Rate field enabled only for a flat interest rate
                    if (m_Repopt.RepID == 250 || m_Repopt.RepID == 252 || m_Repopt.RepID == 251 || m_Repopt.RepID == 253)
                    {
                        // For bill-by-bill reports the flat test reads InterestCalType from
                        // m_Repopt directly, not from the interest-type control built in case 264.
                        bool isFlat = m_Repopt.InterestCalType == (int)DataBaseDescriptor.InterestCalType.Flat;
                        info.IsEnabled = isFlat;
                        if (!isFlat)
                        {
                            // A slab calculation disables the field and zeroes the stored rate as
                            // well, so switching back to flat starts from 0.
                            m_Repopt.Rate = 0;
                            info.DoubleValue = 0;
                        }
                    }
                    break;

                case 551: // AccRange
                    // This label has no fallback, so a null caption gives a null label.
                    info.Label = m_Repopt.strAccRange;
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>();
                    // The filtering matches the cost-centre range, with one extra rule: reports
                    // 250 and 252 drop range 3.
                    bool hideAll = (m_Repopt.IgnoreAccRangeType == 1 || m_Repopt.IgnoreAccRangeType == 6);
                    bool hideGroup = (m_Repopt.IgnoreAccRangeType == 4 || m_Repopt.IgnoreAccRangeType == 6);
                    bool isGSTAcc = (m_Repopt.RepID == 250 || m_Repopt.RepID == 252);
                    if (!hideAll) info.DropdownItems.Add(OtherServices.masterRange2Name(1));
                    if (m_Repopt.IgnoreAccRangeType != 2) info.DropdownItems.Add(OtherServices.masterRange2Name(2));
                    // For example, IgnoreAccRangeType 6 on report 250 leaves only the range-2
                    // name: 1 and 4 are removed by type 6 and 3 by the report rule.
                    if (m_Repopt.IgnoreAccRangeType != 3 && !isGSTAcc) info.DropdownItems.Add(OtherServices.masterRange2Name(3));
                    if (!hideGroup) info.DropdownItems.Add(OtherServices.masterRange2Name(4));
                    // A non-positive AccRange defaults to 1, and the text comes from the value,
                    // not from the filtered list.
                    int accRangeVal = m_Repopt.AccRange > 0 ? m_Repopt.AccRange : 1;
                    info.IntValue = accRangeVal;
                    info.StringValue = OtherServices.masterRange2Name(accRangeVal);
                    info.PropertyName = "AccRange";
                    break;

                case 553: // ItemRange
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Item range has five layouts: report 1054, report 1058, a report-supplied
                    // list, a filtered standard list, and a default stock-status list. The bound
                    // property varies between ItemRange, Int2 and Int1.
                    if (m_Repopt.RepID == 1054)
                    {
                        // VB: VolItem case 1002/1054
                        info.Label = m_Repopt.strItemRange ?? m_Repopt.Caption + " to be shown for";
                        // The fallback label concatenates only when strItemRange is null, because
                        // + binds tighter than ??. A Caption of "Stock" gives "Stock to be shown
                        // for".
                        info.DropdownItems = new List<string> { "All Items", "Group of Items" };
                        // Values outside 1 and 2 count as 1.
                        int irVal = (m_Repopt.ItemRange > 0 && m_Repopt.ItemRange <= 2) ? m_Repopt.ItemRange : 1;
                        info.IntValue = irVal;
                        switch (irVal) { case 1: info.StringValue = "All Items"; break; case 2: info.StringValue = "Group of Items"; break; default: info.StringValue = "All Items"; break; }
                        info.PropertyName = "ItemRange";
                    }
                    else if (m_Repopt.RepID == 1058)
                    {
                        // VB: VolItem case 1058
                        info.Label = m_Repopt.strItemRange ?? m_Repopt.Caption + " to be shown for";
                        info.DropdownItems = new List<string> { "All Item Groups", "Group of Groups" };
                        // Report 1058 keeps its range in Int2, not ItemRange; this is the same
                        // Int2 that case 251 reads for report 1058.
                        int irVal = (m_Repopt.Int2 > 0 && m_Repopt.Int2 <= 2) ? m_Repopt.Int2 : 1;
                        info.IntValue = irVal;
                        switch (irVal) { case 1: info.StringValue = "All Item Groups"; break; case 2: info.StringValue = "Group of Groups"; break; default: info.StringValue = "All Item Groups"; break; }
                        // The binding to Int2 means edits here change what MasterName1 shows for
                        // report 1058.
                        info.PropertyName = "Int2";
                    }
                    else if (m_Repopt.ItemRangeItems != null && m_Repopt.ItemRangeItems.Count > 0)
                    {
                        // VB: Case 111, 552 or SalInt items
                        info.Label = m_Repopt.strItemRange ?? "Report to be shown for";
                        // A report-supplied list is copied into a new list.
                        info.DropdownItems = new List<string>();
                        info.DropdownItems.AddRange(m_Repopt.ItemRangeItems);
                        // Non-positive values count as 1, so the position branch below never
                        // indexes at -1.
                        int irVal = m_Repopt.ItemRange > 0 ? m_Repopt.ItemRange : 1;
                        info.IntValue = irVal;
                        // The value space is ItemRangeValues when present, not 1..Count.
                        if (m_Repopt.ItemRangeValues != null)
                        {
                            // Values with no matching entry fall back to the first item.
                            int idIdx = m_Repopt.ItemRangeValues.IndexOf(irVal);
                            // With a values list the stored value is looked up by content. For
                            // example, values [3, 1] and ItemRange 1 show the second entry; an
                            // unmatched value shows the first.
                            info.StringValue = (idIdx >= 0 && idIdx < m_Repopt.ItemRangeItems.Count)
                                ? m_Repopt.ItemRangeItems[idIdx]
                                : m_Repopt.ItemRangeItems[0];
                        }
                        else
                        {
                            // Without values the stored value is a one-based position. For
                            // example, ItemRange 5 with three entries falls back to the first.
                            info.StringValue = irVal <= m_Repopt.ItemRangeItems.Count
                                ? m_Repopt.ItemRangeItems[irVal - 1]
                                : m_Repopt.ItemRangeItems[0];
                        }
                        info.PropertyName = "ItemRange";
                    }
                    else if (m_Repopt.IgnoreItemRangeType > 0)
                    {
                        // VB: No other custom items
                        info.Label = m_Repopt.strItemRange ?? "Report to be shown for";
                        info.DropdownItems = new List<string>();
                        // IgnoreItemRangeType removes one of ranges 1 to 3; there is no range 4
                        // here.
                        if (m_Repopt.IgnoreItemRangeType != 1) info.DropdownItems.Add(OtherServices.masterRange2Name(1));
                        if (m_Repopt.IgnoreItemRangeType != 2) info.DropdownItems.Add(OtherServices.masterRange2Name(2));
                        if (m_Repopt.IgnoreItemRangeType != 3) info.DropdownItems.Add(OtherServices.masterRange2Name(3));

                        // Non-positive values count as 1, and the text comes from the value
                        // through masterRange2Name.
                        int irVal = m_Repopt.ItemRange > 0 ? m_Repopt.ItemRange : 1;
                        info.IntValue = irVal;
                        info.StringValue = OtherServices.masterRange2Name(irVal);
                        info.PropertyName = "ItemRange";
                    }
                    else
                    {
                        // VB: default ...
                        info.Label = "Stock Status for";
                        // When Int2 and Int3 are both 2, the "One Item" entry is left out of the
                        // list.
                        if (m_Repopt.Int2 == 2 && m_Repopt.Int3 == 2)
                        {
                            info.DropdownItems = new List<string> { "All Items", "Group of Items" };
                        }
                        else
                        {
                            info.DropdownItems = new List<string> { "All Items", "Group of Items", "One Item" };
                        }
                        // Values outside 1 to 3 count as 1; the text is chosen from the value, not
                        // from the list.
                        int irVal = (m_Repopt.Int1 > 0 && m_Repopt.Int1 <= 3) ? m_Repopt.Int1 : 1;
                        info.IntValue = irVal;
                        switch (irVal)
                        {
                            case 1: info.StringValue = "All Items"; break;
                            case 2: info.StringValue = "Group of Items"; break;
                            case 3: info.StringValue = "One Item"; break;
                            default: info.StringValue = "All Items"; break;
                        }
                        // This layout binds Int1, the same field case 251 reads to pick between
                        // hiding, group and item.
                        info.PropertyName = "Int1";
                    }
                    break;

                case 616: // FormatType
                    // Unlike the ?? fallbacks elsewhere, an empty caption also falls back to the
                    // default label here.
                    info.Label = !string.IsNullOrEmpty(m_Repopt.strReportFormatName) ? m_Repopt.strReportFormatName : "Report Format Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // The report's own list object is assigned, not copied, so changes to
                    // info.DropdownItems also change FormatTypeOptions.
                    info.DropdownItems = m_Repopt.FormatTypeOptions ?? new List<string>();
                    int ftVal = m_Repopt.FormatType > 0 ? m_Repopt.FormatType : 1;
                    info.IntValue = ftVal;
                    // StringValue is set only when the list has at least ftVal entries; otherwise
                    // it is left unset.
                    if (info.DropdownItems.Count >= ftVal)
                        info.StringValue = info.DropdownItems[ftVal - 1];
                    info.PropertyName = "FormatType";
                    break;

                case 671: // QuotationType
                    info.Label = m_Repopt.strQuotationType ?? "Type of Quotation";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Sale Quotation", "Purchase Quotation" };
                    // Only PU_QUOTATION maps to entry 2; any other value, including 0, shows the
                    // sale quotation.
                    info.IntValue = (m_Repopt.QuotationType == (int)DataBaseDescriptor.VchType.PU_QUOTATION) ? 2 : 1;
                    info.StringValue = (m_Repopt.QuotationType == (int)DataBaseDescriptor.VchType.PU_QUOTATION) ? "Purchase Quotation" : "Sale Quotation";
                    info.PropertyName = "QuotationType";
                    break;

                case 672: // POType
                    info.Label = m_Repopt.strPOType ?? "Type of Mode";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Item-wise", "Party-wise" };
                    // Only 2 is party-wise; every other value shows item-wise.
                    info.IntValue = (m_Repopt.POType == 2) ? 2 : 1;
                    info.StringValue = (m_Repopt.POType == 2) ? "Party-wise" : "Item-wise";
                    info.PropertyName = "POType";
                    break;

                case 673: // PrimaryMasterRange
                    info.Label = m_Repopt.strPrimaryMasterRange ?? "Quotations to be shown for";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Voucher-wise Pending BBB with balance summary offers only
                    // Group/All; other reports keep the One/Group/All list.
                    bool isVoucherWisePending = (m_Repopt.tmpOrgRepID == (int)ReportIDS.VoucherWisePend_Sale_Rpt
                        || m_Repopt.tmpOrgRepID == (int)ReportIDS.VoucherWisePend_Pur_Rpt);
                    // Voucher-wise pending sale or purchase reports with CustomAction1Value 2 get
                    // a shortened Group/All list whose values start at 2.
                    if (isVoucherWisePending)
                    {
                        if (m_Repopt.CustomAction1Value == 2)
                        {
                            // Balance summary: Group / All only.
                            info.DropdownItems = new List<string> { "Group of Items", "All Items" };
                        }
                        else
                        {
                            info.DropdownItems = new List<string> { "One Item", "Group of Items", "All Items" };
                        }
                        // Non-positive values count as 1 before clamping.
                        int prVal = m_Repopt.PrimaryMasterRange > 0 ? m_Repopt.PrimaryMasterRange : 1;
                        if (isVoucherWisePending && m_Repopt.CustomAction1Value == 2)
                        {
                            // Values start at 2 for the shortened list.
                            if (prVal < 2) prVal = 2;
                            // The short list clamps the value to 2..3. For example, 0 becomes 1,
                            // then 2 ("Group of Items"); 3 stays "All Items"; 5 becomes 3.
                            if (prVal > info.DropdownItems.Count + 1) prVal = info.DropdownItems.Count + 1;
                        }
                        else
                        {
                            // The full list clamps the value only from above, to the entry count.
                            if (prVal > info.DropdownItems.Count) prVal = info.DropdownItems.Count;
                        }
                        info.IntValue = prVal;
                        if (isVoucherWisePending && m_Repopt.CustomAction1Value == 2)
                        {
                            // The short list shifts the value down by 2 to get its index, so value
                            // 2 is entry 0.
                            int idx = prVal - 2;
                            if (idx >= 0 && idx < info.DropdownItems.Count)
                            {
                                info.StringValue = info.DropdownItems[idx];
                            }
                        }
                        else if (info.DropdownItems.Count >= prVal)
                        {
                            info.StringValue = info.DropdownItems[prVal - 1];
                        }
                    }
                    else
                    {
                        // Other reports use the full list, where 1 is one item, 2 a group and 3
                        // all.
                        info.DropdownItems = new List<string> { "One Item", "Group of Items", "All Items" };
                        int prVal = m_Repopt.PrimaryMasterRange > 0 ? m_Repopt.PrimaryMasterRange : 1;
                        // For example, PrimaryMasterRange 7 is clamped to 3 and shows "All Items".
                        if (prVal > info.DropdownItems.Count) prVal = info.DropdownItems.Count;
                        info.IntValue = prVal;
                        if (info.DropdownItems.Count >= prVal)
                            info.StringValue = info.DropdownItems[prVal - 1];
                    }
                    info.PropertyName = "PrimaryMasterRange";
                    break;

                case 674: // SecondaryMasterRange
                    info.Label = m_Repopt.strSecondaryMasterRange ?? "Secondary Filter";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "All Accounts", "Group of Accounts", "One Account" };
                    // Non-positive values count as 1, with no upper clamp.
                    int srVal = m_Repopt.SecondaryMasterRange > 0 ? m_Repopt.SecondaryMasterRange : 1;
                    info.IntValue = srVal;
                    // A value above 3 leaves StringValue unset.
                    if (info.DropdownItems.Count >= srVal)
                        info.StringValue = info.DropdownItems[srVal - 1];
                    info.PropertyName = "SecondaryMasterRange";
                    break;

                case 675: // ShowDeficiency
                    info.Label = m_Repopt.strShowDeficiency ?? "Show Current Stock & Deficiency ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowDeficiency;
                    // The control shows only for sale quotations or sale orders, and only when
                    // POType equals 1.
                    info.PropertyName = "ShowDeficiency";
                    // VB: visible only for sale quotation/order, item-wise
                    info.IsVisible = (m_Repopt.QuotationType == (int)DataBaseDescriptor.VchType.SA_QUOTATION
                        || m_Repopt.OrderType == (int)DataBaseDescriptor.VchType.SA_ORDER) && m_Repopt.POType == 1;
                    break;

                case 676: // OrderType
                    info.Label = m_Repopt.strOrderType ?? "Type of Order";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Item-wise order reports (1622/1623) use item-wise labels.
                    bool isOrderWiseItem = m_Repopt.RepID == (int)ReportIDS.Order_Rpt
                        || m_Repopt.RepID == (int)ReportIDS.Order_Pur_Rpt;
                    // Order reports Order_Rpt and Order_Pur_Rpt use item-wise labels; the stored
                    // value mapping is the same for both label sets.
                    string saleOrderLabel = isOrderWiseItem ? "Sale Order - item wise" : "Sale Order";
                    string purOrderLabel = isOrderWiseItem ? "Purchase Order - item wise" : "Purchase Order";
                    info.DropdownItems = new List<string> { saleOrderLabel, purOrderLabel };
                    info.IntValue = (m_Repopt.OrderType == (int)DataBaseDescriptor.VchType.PU_ORDER) ? 2 : 1;
                    info.StringValue = (m_Repopt.OrderType == (int)DataBaseDescriptor.VchType.PU_ORDER) ? purOrderLabel : saleOrderLabel;
                    info.PropertyName = "OrderType";
                    break;

                case 677: // ChallanType
                    info.Label = m_Repopt.strChallanType ?? "Type of Challan";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: 4 items (Sale, Purchase, Sale Return, Purchase Return)
                    info.DropdownItems = new List<string> { "Sale Challan", "Purchase Challan", "Sale Return Challan", "Purchase Return Challan" };
                    // Sale is the default, covering any value not matched below.
                    int chVal = 1;
                    string chStr = "Sale Challan";
                    // PURCHASE, CR_NOTE and DR_NOTE map to positions 2, 3 and 4, and IntValue is
                    // that position, not the voucher type.
                    switch (m_Repopt.ChallanType)
                    {
                        case (int)DataBaseDescriptor.VchType.PURCHASE: chVal = 2; chStr = "Purchase Challan"; break;
                        case (int)DataBaseDescriptor.VchType.CR_NOTE: chVal = 3; chStr = "Sale Return Challan"; break;
                        case (int)DataBaseDescriptor.VchType.DR_NOTE: chVal = 4; chStr = "Purchase Return Challan"; break;
                    }
                    info.IntValue = chVal;
                    info.StringValue = chStr;
                    info.PropertyName = "ChallanType";
                    break;

                case 281: // RefGroup
                    info.Label = m_Repopt.strRefGroup ?? "Select Reference Group";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: Populate combo with "All (Sorted)", "All (Unsorted)", then ref group names
                    var refItems = new List<string> { "All (Sorted)", "All (Unsorted)" };
                    // This lookup has no try/catch, so an exception from it propagates out of
                    // createControlInfo, and AddRange needs a non-null result.
                    var refNames = OtherServices.getMasterNamesList((int)DataBaseDescriptor.MasterType.REF_GROUP, 0);
                    refItems.AddRange(refNames);
                    info.DropdownItems = refItems;
                    // An empty stored group shows "All (Sorted)"; a non-empty one is shown as
                    // stored even if not in the list.
                    info.StringValue = !string.IsNullOrEmpty(m_Repopt.RefGroup) ? m_Repopt.RefGroup : "All (Sorted)";
                    info.PropertyName = "RefGroup";
                    break;

                case 259: // EntryStatus
                    info.Label = m_Repopt.strEntryStatus ?? "Type of Entries to be Considered";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Pending Cash/Bank Book (210) and Pending CR/DR Note (1602/1607) list
                    // {Pending, Due}; Card Summary (3730) lists {Pending, All}.
                    if (m_Repopt.RepID == 210 || m_Repopt.RepID == 1602 || m_Repopt.RepID == 1607)
                    {
                        // Reports 210, 1602 and 1607 offer Pending and Due; 3730 offers Pending
                        // and All; others offer all three.
                        info.DropdownItems = new List<string> { "Pending", "Due" };
                        info.DropdownItemValues = new List<int> { 1, 2 };
                    }
                    else if (m_Repopt.RepID == 3730)
                    {
                        info.DropdownItems = new List<string> { "Pending", "All(Including Cleared)" };
                        info.DropdownItemValues = new List<int> { 1, 3 };
                    }
                    else
                    {
                        info.DropdownItems = new List<string> { "Pending", "Due", "All(Including Cleared)" };
                        info.DropdownItemValues = new List<int> { 1, 2, 3 };
                    }
                    // The text is chosen from the stored value, not from the per-report list.
                    if (m_Repopt.EntryStatus == 2)
                    {
                        info.StringValue = "Due";
                    }
                    else if (m_Repopt.EntryStatus == 3)
                    {
                        info.StringValue = "All(Including Cleared)";
                    }
                    else
                    {
                        info.StringValue = "Pending";
                    }
                    // A non-positive status counts as Pending (1) for IntValue.
                    info.IntValue = m_Repopt.EntryStatus > 0 ? m_Repopt.EntryStatus : 1;
                    info.PropertyName = "EntryStatus";
                    break;

                case 300: // BatchStatusFor
                    info.Label = m_Repopt.strBatchStatusFor ?? "Batch Stock Status to be shown for";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: combobox items are ("--ALL--", "Issuable", "Receivable") with rowSource {0, 1, 2}
                    info.DropdownItems = new List<string> {"--ALL--", "Issuable", "Receivable" };
                    // Values 0, 1 and 2 match the entry positions.
                    info.DropdownItemValues = new List<int> { 0, 1, 2 };
                    if (m_Repopt.BatchStatusFor == 1) // Issuable
                    {
                        info.StringValue = "Issuable";
                    }
                    else if (m_Repopt.BatchStatusFor == 2) // Receivable
                    {
                        info.StringValue = "Receivable";
                    }
                    else // ALL
                    {
                        info.StringValue = "--ALL--";
                    }
                    // IntValue keeps the raw stored number, while any value other than 1 or 2
                    // shows "--ALL--".
                    info.IntValue = m_Repopt.BatchStatusFor; // default is 0
                    info.PropertyName = "BatchStatusFor";
                    break;

                case 297: // BatchEntryStatus
                    info.Label = m_Repopt.strBatchEntryStatus ?? "Type of Entries to be Considered";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // List is {Pending, Expired, All} with values {1, 2, 3}.
                    info.DropdownItems = new List<string> { "Pending", "Expired", "All(Including Cleared)" };
                    // Values 1 to 3 map to Pending, Expired and All.
                    info.DropdownItemValues = new List<int> { 1, 2, 3 };
                    if (m_Repopt.BatchEntryStatus == 2)
                    {
                        info.StringValue = "Expired";
                    }
                    else if (m_Repopt.BatchEntryStatus == 3)
                    {
                        info.StringValue = "All(Including Cleared)";
                    }
                    else
                    {
                        info.StringValue = "Pending";
                    }
                    // Non-positive values count as 1 for IntValue, matching the "Pending" fallback
                    // text.
                    info.IntValue = m_Repopt.BatchEntryStatus > 0 ? m_Repopt.BatchEntryStatus : 1;
                    info.PropertyName = "BatchEntryStatus";
                    break;

                case 139: // PrintMobileNo
                    info.Label = m_Repopt.strPrintMobileNo ?? "Show Mobile No. of Parties?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintMobileNo;
                    info.PropertyName = "PrintMobileNo";
                    break;

                case 165: // ShowReportNotesInCol
                    info.Label = m_Repopt.strShowReportNotesInCol ?? "Show Report Notes in Column?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowReportNotesInCol;
                    info.PropertyName = "ShowReportNotesInCol";
                    break;
                // Fixed label, ignoring any caption.
                case 166: // PrintPaymentQRCode
                    info.Label = "Print Payment QR Code ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintPaymentQRCode;
                    info.PropertyName = "PrintPaymentQRCode";
                    break;

                // An empty or missing first custom-action list returns null, so no control is
                // built for it. Cases 701 to 703 follow the same pattern for their own lists.
                case 700: // CustomAction1Value
                    // Direct binding to CustomAction1Value/Items
                    if (m_Repopt.CustomAction1Items == null || m_Repopt.CustomAction1Items.Count == 0)
                        return null;
                    info.Label = m_Repopt.StrCustomAction1 ?? "Select Option";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // The items and values lists are copied, so edits to the control's lists do
                    // not reach m_Repopt.
                    info.DropdownItems = new List<string>(m_Repopt.CustomAction1Items);
                    info.DropdownItemValues = m_Repopt.CustomAction1Values != null
                        ? new List<int>(m_Repopt.CustomAction1Values)
                        : null;
                    // IntValue keeps the raw stored value even when it matches no entry.
                    info.IntValue = m_Repopt.CustomAction1Value;
                    if (m_Repopt.CustomAction1Values != null)
                    {
                        // With a values list the stored value is looked up by content. For
                        // example, items [A, B, C], values [5, 7, 9] and value 7 show "B"; value 4
                        // shows "A".
                        int idx = m_Repopt.CustomAction1Values.IndexOf(m_Repopt.CustomAction1Value);
                        info.StringValue = idx >= 0 && idx < m_Repopt.CustomAction1Items.Count
                            ? m_Repopt.CustomAction1Items[idx]
                            : (m_Repopt.CustomAction1Items.Count > 0 ? m_Repopt.CustomAction1Items[0] : "");
                    }
                    else
                    {
                        // Without a values list, the stored value is a one-based position. A
                        // position outside the list shows the first entry.
                        info.StringValue = (m_Repopt.CustomAction1Value > 0 && m_Repopt.CustomAction1Value <= m_Repopt.CustomAction1Items.Count)
                            ? m_Repopt.CustomAction1Items[m_Repopt.CustomAction1Value - 1]
                            : m_Repopt.CustomAction1Items[0];
                    }
                    // Without a values list, the one-based fallback gives value 2 "B" and value 0
                    // "A".
                    info.PropertyName = "CustomAction1Value";
                    break;

                case 701: // CustomAction2Value
                    // The second custom action follows the same lookup as the first.
                    if (m_Repopt.CustomAction2Items == null || m_Repopt.CustomAction2Items.Count == 0)
                        return null;
                    info.Label = m_Repopt.StrCustomAction2 ?? "Select Option";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>(m_Repopt.CustomAction2Items);
                    info.DropdownItemValues = m_Repopt.CustomAction2Values != null
                        ? new List<int>(m_Repopt.CustomAction2Values)
                        : null;
                    info.IntValue = m_Repopt.CustomAction2Value;
                    if (m_Repopt.CustomAction2Values != null)
                    {
                        int idx = m_Repopt.CustomAction2Values.IndexOf(m_Repopt.CustomAction2Value);
                        info.StringValue = idx >= 0 && idx < m_Repopt.CustomAction2Items.Count
                            ? m_Repopt.CustomAction2Items[idx]
                            : (m_Repopt.CustomAction2Items.Count > 0 ? m_Repopt.CustomAction2Items[0] : "");
                    }
                    else
                    {
                        info.StringValue = (m_Repopt.CustomAction2Value > 0 && m_Repopt.CustomAction2Value <= m_Repopt.CustomAction2Items.Count)
                            ? m_Repopt.CustomAction2Items[m_Repopt.CustomAction2Value - 1]
                            : m_Repopt.CustomAction2Items[0];
                    }
                    info.PropertyName = "CustomAction2Value";
                    // VB: 1065/1066/1067, 3801, 3870, OrigRepID 1837, 1810 and CustomActionType 111/7 keep it visible
                    bool customAction2Hidden = (m_Repopt.RepID == 1065 || m_Repopt.RepID == 1066 || m_Repopt.RepID == 1067);
                    // Reports 1065 to 1067, 3801, 3870, 1810, tmpOrgRepID 1837 and custom-action
                    // types 111 and 7 skip the rule below.
                    bool stockGraphHidden = (m_Repopt.RepID == 3801 || m_Repopt.RepID == 3870);
                    bool gSTR9CompositionHidden = (m_Repopt.tmpOrgRepID == 1837);
                    bool itcNotBookedHidden = (m_Repopt.RepID == 1810);
                    // Other reports with a three-entry first custom action hide this control on
                    // first pick 1.
                    if (!customAction2Hidden && !stockGraphHidden && !gSTR9CompositionHidden && !itcNotBookedHidden &&
                        m_Repopt.CustomActionType != 111 && m_Repopt.CustomActionType != 7 &&
                        m_Repopt.CustomAction1Items != null && m_Repopt.CustomAction1Items.Count == 3)
                        info.IsVisible = (m_Repopt.CustomAction1Value != 1);
                    break;

                // Third custom action: same null-return, copy and lookup rules as the first.
                case 702: // CustomAction3Value
                    if (m_Repopt.CustomAction3Items == null || m_Repopt.CustomAction3Items.Count == 0)
                        return null;
                    info.Label = m_Repopt.StrCustomAction3 ?? "Select Option";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>(m_Repopt.CustomAction3Items);
                    info.DropdownItemValues = m_Repopt.CustomAction3Values != null
                        ? new List<int>(m_Repopt.CustomAction3Values)
                        : null;
                    info.IntValue = m_Repopt.CustomAction3Value;
                    if (m_Repopt.CustomAction3Values != null)
                    {
                        int idx = m_Repopt.CustomAction3Values.IndexOf(m_Repopt.CustomAction3Value);
                        info.StringValue = idx >= 0 && idx < m_Repopt.CustomAction3Items.Count
                            ? m_Repopt.CustomAction3Items[idx]
                            : (m_Repopt.CustomAction3Items.Count > 0 ? m_Repopt.CustomAction3Items[0] : "");
                    }
                    else
                    {
                        info.StringValue = (m_Repopt.CustomAction3Value > 0 && m_Repopt.CustomAction3Value <= m_Repopt.CustomAction3Items.Count)
                            ? m_Repopt.CustomAction3Items[m_Repopt.CustomAction3Value - 1]
                            : m_Repopt.CustomAction3Items[0];
                    }
                    info.PropertyName = "CustomAction3Value";
                    break;

                // Fourth custom action: same null-return, copy and lookup rules as the first.
                case 703: // CustomAction4Value
                    if (m_Repopt.CustomAction4Items == null || m_Repopt.CustomAction4Items.Count == 0)
                        return null;
                    info.Label = m_Repopt.StrCustomAction4 ?? "Select Option";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>(m_Repopt.CustomAction4Items);
                    info.DropdownItemValues = m_Repopt.CustomAction4Values != null
                        ? new List<int>(m_Repopt.CustomAction4Values)
                        : null;
                    info.IntValue = m_Repopt.CustomAction4Value;
                    if (m_Repopt.CustomAction4Values != null)
                    {
                        int idx = m_Repopt.CustomAction4Values.IndexOf(m_Repopt.CustomAction4Value);
                        info.StringValue = idx >= 0 && idx < m_Repopt.CustomAction4Items.Count
                            ? m_Repopt.CustomAction4Items[idx]
                            : (m_Repopt.CustomAction4Items.Count > 0 ? m_Repopt.CustomAction4Items[0] : "");
                    }
                    else
                    {
                        info.StringValue = (m_Repopt.CustomAction4Value > 0 && m_Repopt.CustomAction4Value <= m_Repopt.CustomAction4Items.Count)
                            ? m_Repopt.CustomAction4Items[m_Repopt.CustomAction4Value - 1]
                            : m_Repopt.CustomAction4Items[0];
                    }
                    info.PropertyName = "CustomAction4Value";
                    break;

                // The following toggles are plain bindings with a caption fallback.
                case 117: // ShowBifurcation
                    info.Label = m_Repopt.strShowBifurcation ?? "Show Bifurcation";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.ShowBifurcation;
                    info.PropertyName = "ShowBifurcation";
                    break;

                case 114: // PrintAddress
                    info.Label = m_Repopt.strPrintAddress ?? "Show Address of Parties/Accounts ?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.PrintAddress;
                    info.PropertyName = "PrintAddress";
                    break;

                case 161: // UpdateStock
                    info.Label = m_Repopt.strUpdateStock ?? "Update Stock?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.UpdateStock;
                    info.PropertyName = "UpdateStock";
                    break;

                case 211: // DoubleWoZero
                    info.Label = m_Repopt.strDoubleWoZero ?? "Scale Factor";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.DoubleValue = m_Repopt.DoubleWoZero;
                    // The scale factor allows two decimals and has no length limit.
                    info.MaxDecimal = 2;
                    info.PropertyName = "DoubleWoZero";
                    break;

                case 351: // Chs1 (Choice)
                    {
                        info.Label = m_Repopt.strChs1 ?? "Choice";
                        info.ControlType = RepOptionControlType.Dropdown;

                        // Known tmpChsList values have fixed labels; others derive the labels
                        // from the strChs1 "X - Heading / Alt" caption.
                        string chsList = m_Repopt.tmpChsList ?? "";
                        // Chs1 is a two-way choice. tmpChsList names the letter pair, and strChs1
                        // is both the label and, for unknown pairs, the source of the entry names.
                        string chsFull = m_Repopt.strChs1 ?? "";
                        string primaryLabel, secondaryLabel;
                        char secondaryKey;
                        // Known letter codes have fixed entry labels and a fixed letter for the
                        // second entry.
                        switch (chsList)
                        {
                            case "BDbd": primaryLabel = "D"; secondaryLabel = "B"; secondaryKey = 'B'; break; // Debit/Balance
                            case "AaSs": primaryLabel = "A"; secondaryLabel = "S"; secondaryKey = 'S'; break; // Amount/Sale Qty
                            case "PpDd": primaryLabel = "Party-Wise"; secondaryLabel = "Date-Wise"; secondaryKey = 'D'; break; // Party/Date-Wise
                            case "TtBb": primaryLabel = "T"; secondaryLabel = "B"; secondaryKey = 'B'; break; // Amount/Balance
                            case "CcRr": primaryLabel = "Electronic Cash Ledger"; secondaryLabel = "Electronic Credit Ledger"; secondaryKey = 'R'; break;
                            case "LlMm": primaryLabel = "List Price"; secondaryLabel = "MRP"; secondaryKey = 'M'; break;
                            default:
                                {
                                    // An unknown code takes its first letter as the first label (T
                                    // if the code is empty) and its third letter as the second key
                                    // (B if the code is shorter than three).
                                    char first = chsList.Length >= 1 ? char.ToUpper(chsList[0]) : 'T';
                                    secondaryKey = chsList.Length >= 3 ? char.ToUpper(chsList[2]) : 'B';
                                    primaryLabel = first.ToString();
                                    secondaryLabel = secondaryKey.ToString();

                                    // Derive labels from strChs1 caption "X - Heading / Alt"
                                    int parenIdx = chsFull.LastIndexOf('(');
                                    // Caption parsing drops everything from the last "(" onward,
                                    // then splits at the last "/".
                                    string body = parenIdx >= 0 ? chsFull.Substring(0, parenIdx).Trim() : chsFull.Trim();
                                    int slashIdx = body.LastIndexOf('/');
                                    if (slashIdx >= 0)
                                    {
                                        string primaryPart = body.Substring(0, slashIdx).Trim();
                                        string secondaryPart = body.Substring(slashIdx + 1).Trim();
                                        // For example, "X - Show Quantity / Rate only (Q/R)" gives
                                        // first label "Quantity" and second label "Rate". The text
                                        // after the last " - " is kept, and a leading "Show " and
                                        // a trailing " only" are removed.
                                        int dashIdx = primaryPart.LastIndexOf(" - ");
                                        if (dashIdx >= 0) primaryPart = primaryPart.Substring(dashIdx + 3).Trim();
                                        if (primaryPart.StartsWith("Show ", StringComparison.OrdinalIgnoreCase))
                                            primaryPart = primaryPart.Substring(5).Trim();
                                        if (secondaryPart.EndsWith(" only", StringComparison.OrdinalIgnoreCase))
                                            secondaryPart = secondaryPart.Substring(0, secondaryPart.Length - 5).Trim();
                                        // Empty parts keep the letter labels set above.
                                        if (!string.IsNullOrEmpty(primaryPart)) primaryLabel = primaryPart;
                                        if (!string.IsNullOrEmpty(secondaryPart)) secondaryLabel = secondaryPart;
                                    }
                                    break;
                                }
                        }

                        // The list always has two entries, primary first.
                        info.DropdownItems = new List<string> { primaryLabel, secondaryLabel };

                        // Current Chs1 wins; else "PpDd" uses Int1; default is the primary option.
                        string currentChs1 = (m_Repopt.Chs1 ?? "").Trim().ToUpper();
                        if (!string.IsNullOrEmpty(currentChs1))
                        {
                            // The stored Chs1 is trimmed and upper-cased. It selects the second
                            // entry when it equals the second key or the second label ignoring
                            // case, and selects the first entry otherwise. For example, "d" with
                            // PpDd shows "Date-Wise".
                            info.StringValue = (currentChs1 == secondaryKey.ToString().ToUpper()
                                || currentChs1 == secondaryLabel.ToUpper())
                                ? secondaryLabel
                                : primaryLabel;
                        }
                        else if (chsList == "PpDd" && m_Repopt.Int1 == 2)
                        {
                            // With no stored Chs1, the PpDd pair uses Int1 2 to pick Date-Wise.
                            info.StringValue = secondaryLabel;
                        }
                        else
                        {
                            // An empty Chs1 otherwise shows the primary label.
                            info.StringValue = primaryLabel;
                        }
                        info.PropertyName = "Chs1";
                        break;
                    }

                case 617: // BalanceType
                    info.Label = m_Repopt.strBalanceType ?? "Consider Balances as";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: Stock ledger (1054) / Volitem (1058) are hardcoded to
                    // "Closing Balance" only; the rest show both options.
                    if (m_Repopt.RepID == 1054 || m_Repopt.RepID == 1058)
                    {
                        info.DropdownItems = new List<string> { "Closing Balance" };
                    }
                    else
                    {
                        info.DropdownItems = new List<string> { "Closing Balance", "Opening Balance" };
                    }
                    // Non-positive balance types count as 1.
                    int btVal = (m_Repopt.BalanceType > 0) ? m_Repopt.BalanceType : 1;
                    info.IntValue = btVal;
                    // Only value 2 shows Opening Balance; reports 1054 and 1058 list just Closing
                    // Balance.
                    info.StringValue = (btVal == 2) ? "Opening Balance" : "Closing Balance";
                    info.PropertyName = "BalanceType";
                    break;

                case 555: // MCRange (Warehouse Range)
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Warehouse range has four layouts with different defaults: a report-supplied
                    // list (default 3), reports 1054/1058 (default 1), a filtered standard list
                    // (default 3), and the generic stock-ledger list (default 1).
                    if (m_Repopt.MCRangeItems != null && m_Repopt.MCRangeItems.Count > 0)
                    {
                        // VB: tmpMCRangeItems from case 553 (stock balance reports)
                        info.Label = m_Repopt.strMCRange ?? "Warehouse Range";
                        info.DropdownItems = new List<string>(m_Repopt.MCRangeItems);
                        info.DropdownItemValues = m_Repopt.MCRangeValues != null
                            ? new List<int>(m_Repopt.MCRangeValues)
                            : null;
                        // The report-supplied list defaults to 3 when MCRange is not positive.
                        int mrVal = m_Repopt.MCRange > 0 ? m_Repopt.MCRange : 3; // DEFAULT=3
                        info.IntValue = mrVal;
                        // With values, lookup is by content; without values, the stored number is
                        // a one-based position. Misses show the first entry.
                        if (info.DropdownItemValues != null)
                        {
                            int idx = info.DropdownItemValues.IndexOf(mrVal);
                            info.StringValue = (idx >= 0 && idx < info.DropdownItems.Count)
                                ? info.DropdownItems[idx]
                                : info.DropdownItems[0];
                        }
                        else
                        {
                            info.StringValue = (mrVal > 0 && mrVal <= info.DropdownItems.Count)
                                ? info.DropdownItems[mrVal - 1]
                                : info.DropdownItems[0];
                        }
                    }
                    else if (m_Repopt.RepID == 1054 || m_Repopt.RepID == 1058)
                    {
                        // VB: VolItem case 1054/1058
                        info.Label = m_Repopt.strMCRange ?? "Stock Ledger For ?";
                        // This fixed list is in the order All, One, Group, but values map 3 to
                        // All, 1 to One and 2 to Group, so positions do not equal values.
                        info.DropdownItems = new List<string> { "All WH", "One WH", "Group of WH" };
                        int mrVal = m_Repopt.MCRange > 0 ? m_Repopt.MCRange : 1;
                        info.IntValue = mrVal;
                        // For example, MCRange 0 becomes 1 and shows "One WH", the second entry.
                        switch (mrVal) { case 2: info.StringValue = "Group of WH"; break; case 3: info.StringValue = "All WH"; break; default: info.StringValue = "One WH"; break; }
                    }
                    else if (m_Repopt.IgnoreMCRangeType > 0)
                    {
                        // VB: No other custom items, IgnoreMCRangeType > 0
                        info.Label = m_Repopt.strMCRange ?? "Warehouse Range";
                        // IgnoreMCRangeType removes one of ranges 1 to 3.
                        info.DropdownItems = new List<string>();
                        if (m_Repopt.IgnoreMCRangeType != 1) info.DropdownItems.Add(OtherServices.masterRange2Name(1));
                        if (m_Repopt.IgnoreMCRangeType != 2) info.DropdownItems.Add(OtherServices.masterRange2Name(2));
                        if (m_Repopt.IgnoreMCRangeType != 3) info.DropdownItems.Add(OtherServices.masterRange2Name(3));

                        // The default here is 3, and the text comes from the value.
                        int mrVal = m_Repopt.MCRange > 0 ? m_Repopt.MCRange : 3;
                        info.IntValue = mrVal;
                        info.StringValue = OtherServices.masterRange2Name(mrVal);
                    }
                    else
                    {
                        // Stock ledger specific logic or Default generic
                        info.Label = m_Repopt.strMCRange ?? "Stock Ledger For ?";
                        // When Int2 and Int3 are both 2 the list drops "One WH"; reports 1002 and
                        // 1003 drop "Group of WH".
                        if (m_Repopt.Int2 == 2 && m_Repopt.Int3 == 2)
                        {
                            info.DropdownItems = new List<string> { "All WH", "Group of WH" };
                        }
                        else if (m_Repopt.RepID == 1002 || m_Repopt.RepID == 1003)
                        {
                            info.DropdownItems = new List<string> { "All WH", "One WH" };
                        }
                        else
                        {
                            info.DropdownItems = new List<string> { "All WH", "One WH", "Group of WH" };
                        }

                        // The generic layout defaults to 1 and uses the same value-to-text mapping
                        // as reports 1054 and 1058.
                        int mrVal = m_Repopt.MCRange > 0 ? m_Repopt.MCRange : 1;
                        info.IntValue = mrVal;
                        switch (mrVal) { case 2: info.StringValue = "Group of WH"; break; case 3: info.StringValue = "All WH"; break; default: info.StringValue = "One WH"; break; }
                    }
                    // All four layouts bind MCRange, which MasterName2, MCName, MCGRPName and
                    // Bool1 read for their visibility.
                    info.PropertyName = "MCRange";
                    break;

                case 258: // IUT
                    info.Label = m_Repopt.strIUT ?? "Report to be shown in";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: Dim voltype — IUT includes Both only when IUTAllowBoth
                    info.DropdownItems = new List<string> { CommonFnc.iutNo2Str(0), CommonFnc.iutNo2Str(1) };
                    // The third IUT entry is added only when IUTAllowBoth is set.
                    if (m_Repopt.IUTAllowBoth) info.DropdownItems.Add(CommonFnc.iutNo2Str(2));
                    info.IntValue = m_Repopt.IUT;
                    // The text comes from the stored IUT value even when the third entry is not in
                    // the list.
                    info.StringValue = CommonFnc.iutNo2Str(m_Repopt.IUT);
                    info.PropertyName = "IUT";
                    break;

                case 290: // PendingDocChoice — VB: "Documents to be Picked" with 3 items
                    info.Label = "Documents to be Picked";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "All Doc", "Pending Doc (All Items)", "Pending Doc (Pending Items)" };
                    info.DropdownItemValues = new List<int> { 1, 2, 3 };
                    // Values 1 to 3 map to the entries in order; anything else shows "All Doc".
                    if (m_Repopt.PendingDocChoice == 2)
                        info.StringValue = "Pending Doc (All Items)";
                    else if (m_Repopt.PendingDocChoice == 3)
                        info.StringValue = "Pending Doc (Pending Items)";
                    else
                        info.StringValue = "All Doc";
                    // Non-positive choices count as 1.
                    info.IntValue = m_Repopt.PendingDocChoice > 0 ? m_Repopt.PendingDocChoice : 1;
                    info.PropertyName = "PendingDocChoice";
                    break;

                case 583: // strItemCategoryName
                    // VB: LblText(3) = strItemCategoryName
                    info.Label = "Item Category";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "<<-ALL->>" };
                    // The category list is the ALL entry plus the first element of each loaded
                    // tuple; a failed lookup leaves only the ALL entry.
                    try
                    {
                        var itemCatService = new Controller.Services.MasterService();
                        // VB: Popup(69) = MenuItemGroupCategory (Item Category)
                        var itemCatList = itemCatService.getMastersNameList(
                            (int)DataBaseDescriptor.MasterType.MasterCategory, 0, 0, 0);
                        if (itemCatList != null)
                        {
                            foreach (var tuple in itemCatList)
                                info.DropdownItems.Add(tuple.Item1);
                        }
                    }
                    catch { }
                    string itemCatVal = m_Repopt.strItemCategoryName;
                    // The stored category is kept only on an exact match with a loaded name;
                    // otherwise the ALL entry is shown.
                    info.StringValue = !string.IsNullOrEmpty(itemCatVal) && info.DropdownItems.Contains(itemCatVal)
                        ? itemCatVal : "<<-ALL->>";
                    // The chosen text is written back, so a stale or empty stored name is replaced
                    // with "<<-ALL->>".
                    m_Repopt.strItemCategoryName = info.StringValue;
                    info.PropertyName = "strItemCategoryName";
                    break;

                // Account category mirrors item category, with the label taken from the company
                // category caption when that caption is set.
                case 584: // strAccCategoryName
                    // VB: LblText(4) = AccCategoryCaption (= MenuAccountsCategory)
                    info.Label = !string.IsNullOrEmpty(CompSettings.AccCategoryCaption) ? CompSettings.AccCategoryCaption : "Account Category";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "<<-ALL->>" };
                    try
                    {
                        var accCatService = new Controller.Services.MasterService();
                        // VB: Popup(70) = MenuAccountRef (Account Category)
                        var accCatList = accCatService.getMastersNameList(
                            (int)DataBaseDescriptor.MasterType.AccRef, 0, 0, 0);
                        if (accCatList != null)
                        {
                            foreach (var tuple in accCatList)
                                info.DropdownItems.Add(tuple.Item1);
                        }
                    }
                    catch { }
                    string accCatVal = m_Repopt.strAccCategoryName;
                    info.StringValue = !string.IsNullOrEmpty(accCatVal) && info.DropdownItems.Contains(accCatVal)
                        ? accCatVal : "<<-ALL->>";
                    // Same write-back as item category: an unmatched name becomes the ALL entry.
                    m_Repopt.strAccCategoryName = info.StringValue;
                    info.PropertyName = "strAccCategoryName";
                    break;

                case 317: // FilePath1
                    info.Label = m_Repopt.strFilePath1 ?? "File Path";
                    info.ControlType = RepOptionControlType.FilePath;
                    // A null path becomes an empty string.
                    info.StringValue = m_Repopt.FilePath1 ?? "";
                    info.HasBrowseButton = false;
                    info.PropertyName = "FilePath1";
                    break;

                case 319: // TemplateFilePath
                    info.Label = m_Repopt.strTemplateFilePath ?? "Template File Path";
                    info.ControlType = RepOptionControlType.FilePath;
                    info.StringValue = m_Repopt.TemplateFilePath ?? "";
                    info.HasBrowseButton = false;
                    info.PropertyName = "TemplateFilePath";
                    break;

                case 320: // SpecialCharacter
                    info.Label = "Special Characters to be Removed";
                    info.ControlType = RepOptionControlType.Text;
                    info.StringValue = m_Repopt.SpecialCharacter ?? "";
                    // The placeholder text shows only while the field is empty.
                    info.Placeholder = "Enter Special Characters";
                    info.PropertyName = "SpecialCharacter";
                    break;

                case 277: // GeneralListCol
                    info.Label = m_Repopt.strGeneralList ?? "Select GST Nature";
                    // The list comes from _generalListDropdownItems when that is set, else from
                    // the non-null entries of GeneralListCol converted to text.
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: PopulateCombWithCol(cmbMenu, GeneralListCol)
                    info.DropdownItems = _generalListDropdownItems ?? m_Repopt.GeneralListCol
                        .Where(x => x != null).Select(x => x.ToString()).ToList();
                    // VB: cmbMenu.ListIndex = tmpGeneralListPos - 1
                    if (m_Repopt.tmpGeneralListPos > 0 && info.DropdownItems.Count > 0)
                    {
                        // The stored one-based position wins when it is positive. For example,
                        // position 2 shows the second entry, and a position past the end shows the
                        // first.
                        int posIdx = m_Repopt.tmpGeneralListPos;
                        if (posIdx > 0 && posIdx <= info.DropdownItems.Count)
                            info.StringValue = info.DropdownItems[posIdx - 1];
                        else if (info.DropdownItems.Count > 0)
                            info.StringValue = info.DropdownItems[0];
                        info.IntValue = posIdx;
                    }
                    else
                    {
                        // Without a position the stored text is shown, defaulting to "--All--".
                        info.StringValue = (m_Repopt.tmpGeneralList ?? "--All--");
                        // Set IntValue based on matching item position or default
                        if (info.DropdownItems.Count > 0 && !string.IsNullOrEmpty(info.StringValue))
                        {
                            // IntValue becomes the one-based position of that text, or 1 when it
                            // is not found.
                            int idx = info.DropdownItems.IndexOf(info.StringValue);
                            info.IntValue = idx >= 0 ? idx + 1 : 1;
                        }
                    }
                    // Three overrides follow in order: 1103/1104 show only on first pick 2,
                    // 321/322 replace the list, and 63/80 show only on second pick 2. Later
                    // overrides win.
                    info.PropertyName = "tmpGeneralList";
                    // Voucher-wise Bill-by-bill (1103/1104): hidden unless CustomAction1Value = 2
                    if (m_Repopt.tmpOrgRepID == 1103
                        || m_Repopt.tmpOrgRepID == 1104)
                        info.IsVisible = (m_Repopt.CustomAction1Value == 2);
                    // VB: Brokerage report — party type (Int2 1/2/3: Sale/Purchase/Both),
                    // shown when brokerage is enabled in both sales and purchase
                    if (m_Repopt.RepID == 321 || m_Repopt.RepID == 322)
                    {
                        // For reports 321 and 322 the list becomes Sale/Purchase/Both with values
                        // 1 to 3 taken from Int2, and is visible only when brokerage is enabled in
                        // both sales and purchase. PropertyName stays tmpGeneralList.
                        bool brokerageCombo = CompSettings.BrokerageEnableInSales && CompSettings.BrokerageEnableInpurchase;
                        info.IsVisible = brokerageCombo;
                        info.DropdownItems = new List<string> { "Sale", "Purchase", "Both" };
                        info.DropdownItemValues = new List<int> { 1, 2, 3 };
                        info.IntValue = m_Repopt.Int2;
                        int brokIdx = info.DropdownItemValues.IndexOf(m_Repopt.Int2);
                        // An Int2 outside 1 to 3 shows "Both".
                        info.StringValue = brokIdx >= 0 ? info.DropdownItems[brokIdx] : "Both";
                    }
                    // VB: reports 63 / 80 — list shown only when CustomAction2Value = 2
                    if (m_Repopt.RepID == 63
                        || m_Repopt.tmpOrgRepID == 63
                        || m_Repopt.RepID == 80
                        || m_Repopt.tmpOrgRepID == 80)
                        info.IsVisible = (m_Repopt.CustomAction2Value == 2);
                    break;

                case 612: // RoundingOffChoice
                    info.Label = m_Repopt.StrRoundingOffChoice ?? "Amount Rounding off";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: Dim miRoundingoff
                    //     miRoundingoff(0) = Not Reqd.
                    //     miRoundingoff(1) = Automatic
                    //     miRoundingoff(2) = Always Upper
                    //     miRoundingoff(3) = Always Lower
                    info.DropdownItems = new List<string> { "Not Reqd.", "Automatic", "Always Upper", "Always Lower" };
                    // Entries are listed in display order, with values 4, 3, 1, 2 paired by
                    // position.
                    info.DropdownItemValues = new List<int> { 4, 3, 1, 2 };
                    info.IntValue = m_Repopt.RoundingOffChoice;
                    // An unknown value shows "Automatic" while IntValue keeps the raw number.
                    switch (m_Repopt.RoundingOffChoice)
                    {
                        case 1: info.StringValue = "Always Upper"; break;
                        case 2: info.StringValue = "Always Lower"; break;
                        case 3: info.StringValue = "Automatic"; break;
                        case 4: info.StringValue = "Not Reqd."; break;
                        default: info.StringValue = "Automatic"; break;
                    }
                    info.PropertyName = "RoundingOffChoice";
                    break;

                case 659: // RoundOffUptoAmt
                    info.Label = m_Repopt.strRoundOffUptoAmt ?? "Ignore Diff. of Amt UpTo Rs.";
                    info.ControlType = RepOptionControlType.Numeric;
                    info.MaxDecimal = 0;
                    // Two characters and no decimals cap the input at 99.
                    info.MaxChar = 2;
                    info.IntValue = m_Repopt.RoundOffUptoAmt;
                    info.DoubleValue = m_Repopt.RoundOffUptoAmt;
                    info.PropertyName = "RoundOffUptoAmt";
                    // VB: UpdateDisControl: visible only when nearestRound <> NRS_NotReqd
                    if (m_RepID == 3659 || m_RepID == 3661
                        || m_RepID == 1157)

                    {
                        // The visibility check reads the view model's m_RepID for reports 3659,
                        // 3661 and 1157 and hides the field when rounding is "Not Reqd." (4).
                        info.IsVisible = !(m_Repopt.RoundingOffChoice == 4); // Not Reqd.
                    }
                    if (m_Repopt.RepID == 250 || m_Repopt.RepID == 252
                        || m_Repopt.RepID == 251 || m_Repopt.RepID == 253)
                    {
                        // Bill-by-bill reports 250 to 253 keep the field visible but disable it
                        // under "Not Reqd.".
                        info.IsEnabled = !(m_Repopt.RoundingOffChoice == 4); // Not Reqd.
                    }
                    break;

                case 335: // ReportPeriod
                    info.Label = m_Repopt.strReportPeriod ?? "Report Period";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Current & Prev. Period", "Current Period Only", "Previous Period Only" };
                    // Stored values 0, 1 and 2 match the entry positions; any other value shows
                    // "Current & Prev. Period".
                    int repPeriod = m_Repopt.ReportPeriod;
                    info.IntValue = repPeriod;
                    info.StringValue = repPeriod == 2 ? "Previous Period Only"
                        : repPeriod == 1 ? "Current Period Only" : "Current & Prev. Period";
                    info.PropertyName = "ReportPeriod";
                    break;

                case 336: // GeneralList1Col
                    info.Label = m_Repopt.strGeneralList1 ?? "Select";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Null entries become empty strings, so the list length matches
                    // GeneralList1Col.
                    info.DropdownItems = m_Repopt.GeneralList1Col?.Select(x => x?.ToString() ?? "").ToList() ?? new List<string>();
                    // One-based position: a valid value selects that entry, and anything else
                    // shows the first entry if any.
                    int gl1Pos = m_Repopt.tmpGeneralList1Pos;
                    if (gl1Pos > 0 && gl1Pos <= info.DropdownItems.Count)
                        info.StringValue = info.DropdownItems[gl1Pos - 1];
                    else if (info.DropdownItems.Count > 0)
                        info.StringValue = info.DropdownItems[0];
                    // IntValue keeps the raw position, including 0 or out-of-range values.
                    info.IntValue = gl1Pos;
                    info.PropertyName = "tmpGeneralList1Pos";
                    break;

                case 337: // GeneralList2Col
                    info.Label = m_Repopt.strGeneralList2 ?? "Select";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // The second general list is copied with ToList and uses the same position
                    // rules.
                    info.DropdownItems = m_Repopt.GeneralList2Col?.ToList() ?? new List<string>();
                    int gl2Pos = m_Repopt.tmpGeneralList2Pos;
                    if (gl2Pos > 0 && gl2Pos <= info.DropdownItems.Count)
                        info.StringValue = info.DropdownItems[gl2Pos - 1];
                    else if (info.DropdownItems.Count > 0)
                        info.StringValue = info.DropdownItems[0];
                    info.IntValue = gl2Pos;
                    info.PropertyName = "tmpGeneralList2Pos";
                    break;

                case 279: // PDCEntryType
                    info.Label = m_Repopt.strPDCEntryType ?? "Type of Entries to be Included";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: 0 - All, 1 - Pending, 2 - Post Dated Entries
                    info.DropdownItems = new List<string> { OtherServices.getPDCEntryTypeNo2Str(2), OtherServices.getPDCEntryTypeNo2Str(0), OtherServices.getPDCEntryTypeNo2Str(1) };
                    // The list order is type 2, 0, 1, so positions do not match stored values; the
                    // text comes from the value.
                    int pdcType = m_Repopt.PDCEntryType;
                    info.IntValue = pdcType;
                    info.StringValue = OtherServices.getPDCEntryTypeNo2Str(pdcType);
                    info.PropertyName = "PDCEntryType";
                    break;
                case 680: // Stock Type
                    info.Label = m_Repopt.strInt2 ?? "Stock Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Opening Stock", "Closing Stock" };
                    // A non-positive Int2 defaults to closing stock without writing it back.
                    int stockType = m_Repopt.Int2 > 0 ? m_Repopt.Int2 : (int)OtherServices.StockType.ClosingStk;
                    info.IntValue = stockType;
                    info.StringValue = (stockType == (int)OtherServices.StockType.OpeningStk) ? "Opening Stock" : "Closing Stock";
                    info.PropertyName = "Int2";
                    // Building this control also sets tmpOpTrial and overwrites Bool4 from the
                    // stock type, replacing any earlier Bool4 choice.
                    m_Repopt.tmpOpTrial = (stockType == (int)OtherServices.StockType.OpeningStk);
                    m_Repopt.Bool4 = (stockType == (int)OtherServices.StockType.OpeningStk);
                    break;
                case 681: // Detail Type
                    info.Label = m_Repopt.strInt3 ?? "Detail Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // The detail picker reads the stored Int2, not the default chosen above. Since
                    // that default is closing stock, an unset Int2 still gets both entries.
                    if (m_Repopt.Int2 == (int)OtherServices.StockType.OpeningStk)
                    {
                        info.DropdownItems = new List<string> { "Balance Only" };
                        info.IntValue = (int)OtherServices.DetailType.BalanceOnly;
                        info.StringValue = "Balance Only";
                    }
                    else
                    {
                        info.DropdownItems = new List<string> { "Balance Only", "Detailed" };
                        // A non-positive Int3 defaults to Balance Only; only the Detailed value
                        // shows "Detailed".
                        int detailType = m_Repopt.Int3 > 0 ? m_Repopt.Int3 : (int)OtherServices.DetailType.BalanceOnly;
                        info.IntValue = detailType;
                        info.StringValue = (detailType == (int)OtherServices.DetailType.Detailed) ? "Detailed" : "Balance Only";
                    }
                    info.PropertyName = "Int3";
                    break;
                case 690: // TaxRateReportType
                    info.Label = "Report Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>
                    {
                        "Sales - Local", "Sales - Central", "Sales - Combined",
                        "Purchase - Local", "Purchase - Central", "Purchase - Combined",
                        "Acc. Vouchers"
                    };
                    // The label is derived by getTaxRateReportTypeLabel from the whole options
                    // object.
                    info.StringValue = getTaxRateReportTypeLabel(m_Repopt);
                    info.PropertyName = "TaxRateReportType";
                    break;
                case 620: // BrokerRange
                    // VB: LblText(9) = strBrokerRange ("Select Salesman Range"), Popup(9)
                    info.Label = m_Repopt.strBrokerRange ?? "Select Salesman Range";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Only ranges 1 and 3 are offered.
                    info.DropdownItems = new List<string> { OtherServices.masterRange2Name(1), OtherServices.masterRange2Name(3) };
                    // A non-positive range defaults to 3. The salesman picker (option 572) reads
                    // the raw BrokerRange, so an unset range shows 3 here but keeps that picker
                    // hidden.
                    int brokerRange = m_Repopt.BrokerRange > 0 ? m_Repopt.BrokerRange : 3;
                    info.IntValue = brokerRange;
                    info.StringValue = OtherServices.masterRange2Name(brokerRange);
                    info.PropertyName = "BrokerRange";
                    break;

                case 572: // BrokerName
                    // VB: LblText(24) = strBrokerName ("Select Salesman Name"), PopulateCombobox 19/15
                    info.Label = m_Repopt.strBrokerName ?? "Select Salesman Name";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.BrokerName ?? "";
                    // BrokerName shares tmpMasterType3 and tmpRecType3 with MasterName3, falling
                    // back to 19 and 15 when they are not positive.
                    info.MasterType = m_Repopt.tmpMasterType3 > 0 ? m_Repopt.tmpMasterType3 : 19;
                    info.RecType = m_Repopt.tmpRecType3 > 0 ? m_Repopt.tmpRecType3 : 15;
                    info.HasBrowseButton = false;
                    info.PropertyName = "BrokerName";
                    // The picker shows only when BrokerRange is exactly 1.
                    info.IsVisible = (m_Repopt.BrokerRange == 1);
                    break;

                case 660: // SchemeName
                    // VB: General single selection, DROPLIST with Scheme populate (32/29), browse strMasterName1
                    info.Label = m_Repopt.strSchemeName ?? "Select Scheme Name";
                    // Scheme picker with fixed descriptor types.
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.SchemeName ?? "";
                    info.MasterType = (int)DataBaseDescriptor.MasterType.Scheme;
                    info.RecType = (int)DataBaseDescriptor.SQLRecType.SchemeRecType;
                    info.HasBrowseButton = false;
                    info.PropertyName = "SchemeName";
                    break;

                case 569: // STName (Sale/Purchase Type)
                    // VB: LblText(17) = strSTName ("Select Sale/Purchase Type"), PopulateCombobox 13/152
                    info.Label = m_Repopt.strSTName ?? "Sale/Purchase Type";
                    info.ControlType = RepOptionControlType.MasterBrowse;
                    info.StringValue = m_Repopt.STName ?? "";
                    // The sale/purchase type picker borrows tmpMasterType1 and tmpRecType1 from
                    // MasterName1 when they are positive, so values written there, such as
                    // TDS_MAST, carry over.
                    info.MasterType = m_Repopt.tmpMasterType1 > 0 ? m_Repopt.tmpMasterType1 : (int)DataBaseDescriptor.MasterType.Category;
                    info.RecType = m_Repopt.tmpRecType1 > 0 ? m_Repopt.tmpRecType1 : (int)DataBaseDescriptor.SQLRecType.StCatRecType;
                    info.HasBrowseButton = false;
                    info.PropertyName = "STName";
                    break;

                case 272: // tmpVchType
                    // VB: "Select Voucher Type" with tokenized names by position
                    info.Label = "Select Voucher Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    {
                        // Name table for voucher types. Only types present here can appear in the
                        // list.
                        var vchTypeNames = new Dictionary<int, string> {
                          {  DataBaseDescriptor.VchType.ALL, "-- ALL --" },
                        {(int)DataBaseDescriptor.VchType.SALE, "Sales"},
                        {(int)DataBaseDescriptor.VchType.PURCHASE, "Purchase" },
                        {(int)DataBaseDescriptor.VchType.CR_NOTE, "Sales Return (Cr. Note)" },
                        {(int)DataBaseDescriptor.VchType.DR_NOTE,"Purchase Return (Dr. Note)" },
                        {(int)DataBaseDescriptor.VchType.SA_QUOTATION,"Sales Quotation" },
                        {(int)DataBaseDescriptor.VchType.PU_QUOTATION,"Purchase Quotation" },
                        {(int)DataBaseDescriptor.VchType.SA_ORDER,"Sales Order" },
                        {(int)DataBaseDescriptor.VchType.PU_ORDER,"Purchase Order" },
                        {(int)DataBaseDescriptor.VchType.RCPT,"Receipt" },
                        {(int)DataBaseDescriptor.VchType.PYMT,"Payment" },
                        {(int)DataBaseDescriptor.VchType.JRNL_V,"Journal" },
                        {(int)DataBaseDescriptor.VchType.CONTRA,"Contra" },
                        {(int)DataBaseDescriptor.VchType.DR_NOTE_AC,"Dr. Note (w/o Items)" },
                        {(int)DataBaseDescriptor.VchType.CR_NOTE_AC,"Cr. Note (w/o Items)" },
                        {(int)DataBaseDescriptor.VchType.STK_TRANSFER,"Stock Transfer" },
                        {(int)DataBaseDescriptor.VchType.PRODUCTION,"Production" },
                        {(int)DataBaseDescriptor.VchType.UNASSEMBLE,"Unassemble" },
                        {(int)DataBaseDescriptor.VchType.STK_JRNL_V,"Stock Journal" },
                        {(int)DataBaseDescriptor.VchType.MATERIAL_ISSUE_TO_PARTY,"Mat. Issued to Party" },
                        {(int)DataBaseDescriptor.VchType.MATERIAL_RCVD_FROM_PARTY,"Mat. Rcvd. from Party" },
                        };

                        info.DropdownItems = new List<string>();
                        info.DropdownItemValues = new List<int>();

                        // Populate from m_Repopt.tmpVchTypeCol
                        if (m_Repopt.tmpVchTypeCol != null)
                        {
                            // Entries follow the order of tmpVchTypeCol; types without a name are
                            // skipped, and repeated types are added again.
                            foreach (int vt in m_Repopt.tmpVchTypeCol.Select(l => (int)l))
                            {
                                if (vchTypeNames.TryGetValue(vt, out string name))
                                {
                                    info.DropdownItems.Add(name);
                                    info.DropdownItemValues.Add(vt);
                                }
                            }
                        }

                        int sStockVchType = m_Repopt.tmpVchType;

                        // A stored ALL is replaced by SALE when the values list has no 0; the
                        // replacement is not written back.
                        if (sStockVchType == DataBaseDescriptor.VchType.ALL && !info.DropdownItemValues.Contains(0))
                        {
                            sStockVchType = DataBaseDescriptor.VchType.SALE;
                        }
                        info.IntValue = sStockVchType;

                        // An unmatched type shows the first entry, or "Sale" when the list is
                        // empty.
                        int svtIdx = info.DropdownItemValues.IndexOf(sStockVchType);
                        info.StringValue = svtIdx >= 0 ? info.DropdownItems[svtIdx] : (info.DropdownItems.Count > 0 ? info.DropdownItems[0] : "Sale");

                        info.PropertyName = "tmpVchType";
                    }
                    break;

                case 257: // strVchSeries
                    // VB: Voucher Series combobox with "<<-All->>" + filtered series by tmpVchType + tmpVchSeriesGrpCode
                    info.Label = "Voucher Series";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>();
                    // The "<<-All->>" entry is added only when AllowAllSeries is set.
                    if (m_Repopt.AllowAllSeries)
                    {
                        info.DropdownItems.Add("<<-All->>");
                    }
                    try
                    {
                        // If GroupCode is 0, fall back to name lookup; default VchType to SALE when 0.
                        int vt = (m_Repopt.tmpVchType > 0) ? m_Repopt.tmpVchType : (int)DataBaseDescriptor.VchType.SALE;
                        // A zero group code with a real group name is resolved by name;
                        // "<<-ALL->>" is excluded from that lookup.
                        long grpCode = m_Repopt.tmpVchSeriesGrpCode;
                        if (grpCode == 0 && !string.IsNullOrEmpty(m_Repopt.VchSeriesGrpName)
                            && m_Repopt.VchSeriesGrpName != "<<-ALL->>")
                        {
                            grpCode = (long)OtherServices.getVchSeriesGroupCodeByName(m_Repopt.VchSeriesGrpName);
                        }
                        // The series list is filtered by voucher type (SALE when tmpVchType is not
                        // positive) and group code.
                        var seriesList = OtherServices.getVchSeriesNamesInGroup(vt, (int)grpCode);
                        if (seriesList != null)
                        {
                            info.DropdownItems.AddRange(seriesList);
                        }
                    }
                    catch { }
                    // The stored series name is shown even if absent from the list; otherwise the
                    // first entry, or "Main" for an empty list.
                    info.StringValue = !string.IsNullOrEmpty(m_Repopt.strVchSeries) ? m_Repopt.strVchSeries
                        : (info.DropdownItems.Count > 0 ? info.DropdownItems[0] : "Main");
                    info.PropertyName = "strVchSeries";
                    break;

                case 254: // DocFormatName
                    // VB: Label uses strDocFormatName when set, falling back to "Format Name".
                    // Items: print formats of the document type matching tmpVchType
                    // (CustomActionType 7 only); an empty list shows a placeholder.
                    info.Label = !string.IsNullOrEmpty(m_Repopt.strDocFormatName)
                        ? m_Repopt.strDocFormatName : "Format Name";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string>();
                    try
                    {
                        // Print formats are looked up only for custom-action type 7 and a voucher
                        // type listed below; otherwise docType stays 0 and no lookup runs.
                        int docType = 0;
                        if (m_Repopt.CustomActionType == 7)
                        {
                            switch (m_Repopt.tmpVchType)
                            {
                                case DataBaseDescriptor.VchType.SALE: docType = (int)DataBaseDescriptor.DocType.Sale; break;
                                case DataBaseDescriptor.VchType.PURCHASE: docType = (int)DataBaseDescriptor.DocType.Purchase; break;
                                case DataBaseDescriptor.VchType.CR_NOTE: docType = (int)DataBaseDescriptor.DocType.CrNote; break;
                                case DataBaseDescriptor.VchType.DR_NOTE: docType = (int)DataBaseDescriptor.DocType.DrNote; break;
                                case DataBaseDescriptor.VchType.RCPT: docType = (int)DataBaseDescriptor.DocType.Receipt; break;
                                case DataBaseDescriptor.VchType.PYMT: docType = (int)DataBaseDescriptor.DocType.Payment; break;
                                case DataBaseDescriptor.VchType.JRNL_V: docType = (int)DataBaseDescriptor.DocType.Journal; break;
                                case DataBaseDescriptor.VchType.CONTRA: docType = (int)DataBaseDescriptor.DocType.Contra; break;
                                case DataBaseDescriptor.VchType.DR_NOTE_AC: docType = (int)DataBaseDescriptor.DocType.DrNoteAc; break;
                                case DataBaseDescriptor.VchType.CR_NOTE_AC: docType = (int)DataBaseDescriptor.DocType.CrNoteAc; break;
                                case DataBaseDescriptor.VchType.MATERIAL_ISSUE_TO_PARTY: docType = (int)DataBaseDescriptor.DocType.MIssueParty; break;
                                case DataBaseDescriptor.VchType.MATERIAL_RCVD_FROM_PARTY: docType = (int)DataBaseDescriptor.DocType.MRcvdParty; break;
                                case DataBaseDescriptor.VchType.STK_TRANSFER: docType = (int)DataBaseDescriptor.DocType.StkTransfer; break;
                                case DataBaseDescriptor.VchType.SA_ORDER: docType = (int)DataBaseDescriptor.DocType.SaleOrder; break;
                                case DataBaseDescriptor.VchType.PU_ORDER: docType = (int)DataBaseDescriptor.DocType.PurOrder; break;
                                case DataBaseDescriptor.VchType.SA_QUOTATION: docType = (int)DataBaseDescriptor.DocType.SaleQuot; break;
                                case DataBaseDescriptor.VchType.PU_QUOTATION: docType = (int)DataBaseDescriptor.DocType.PurQuot; break;
                            }
                        }
                        if (docType > 0)
                        {
                            List<string> formats = null;
                            // A missing repository leaves formats null, which adds nothing.
                            var masterRepo = ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                            if (masterRepo != null)
                            {
                                formats = masterRepo.GetAllPRFormats(docType, 0);
                            }
                            if (formats != null && formats.Count > 0)
                            {
                                info.DropdownItems.AddRange(formats);
                            }
                        }
                    }
                    catch { }
                    // An empty list gets a placeholder entry so the dropdown is never empty.
                    if (info.DropdownItems.Count == 0)
                    {
                        info.DropdownItems.Add("<<-No Formats Configured->>");
                    }
                    if (!string.IsNullOrEmpty(m_Repopt.DocFormatName)
                        && info.DropdownItems.Contains(m_Repopt.DocFormatName))
                    {
                        info.StringValue = m_Repopt.DocFormatName;
                    }
                    else
                    {
                        // An unmatched or empty stored name is replaced by the first entry and
                        // written back, which can be the placeholder text.
                        info.StringValue = info.DropdownItems[0];
                        m_Repopt.DocFormatName = info.DropdownItems[0];
                    }
                    info.PropertyName = "DocFormatName";
                    break;

                case 278: // UserName
                    // VB: UpdateOtherOptions case 62/63/80/81/120/142 - user list only for the listed RepIDs;
                    // other reports keep UserName as a hidden text value.
                    info.Label = "Select User";
                    // The user control starts hidden and no branch below sets it visible.
                    info.IsVisible = false;
                    info.PropertyName = "UserName";
                    // Reports 62, 63, 80, 81, 120 and 142, by RepID or tmpOrgRepID, get a user
                    // dropdown; others keep a text value.
                    if (m_Repopt.RepID == 62 || m_Repopt.tmpOrgRepID == 62
                        || m_Repopt.RepID == 63 || m_Repopt.tmpOrgRepID == 63
                        || m_Repopt.RepID == 80 || m_Repopt.tmpOrgRepID == 80
                        || m_Repopt.RepID == 81 || m_Repopt.tmpOrgRepID == 81
                        || m_Repopt.RepID == 142 || m_Repopt.tmpOrgRepID == 142
                        || m_Repopt.RepID == 120 || m_Repopt.tmpOrgRepID == 120)
                    {
                        info.ControlType = RepOptionControlType.Dropdown;
                        // Users are merged from three sources in order, skipping blank names and
                        // case-insensitive duplicates.
                        var users = new List<string> { "--All Users--" };
                        try
                        {
                            // VB fills UserName from the user roster,
                            // plus the transaction user names.
                            var userService = new Controller.Authorization.AuthServices.UserService();
                            // Each source has its own try block, so a failure in one does not stop
                            // the others.
                            try
                            {
                                var list = userService.getUserList(true, false);
                                if (list != null)
                                {
                                    foreach (var u in list)
                                    {
                                        if (string.IsNullOrWhiteSpace(u)) continue;
                                        // Duplicate checks ignore case, so the first spelling seen
                                        // is kept.
                                        if (users.Contains(u, StringComparer.OrdinalIgnoreCase)) continue;
                                        users.Add(u);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                //ignore
                            }
                            var userRepo = ServiceRegistry.Resolve<Controller.Interfaces.IUserRepository>();
                            try
                            {
                                // Busy users are read through the same repository as transaction
                                // names; a null repository skips both.
                                var busyUsers = userRepo?.getBusyUsers();
                                if (busyUsers != null)
                                {
                                    foreach (var u in busyUsers)
                                    {
                                        var name = u?.userName;
                                        if (string.IsNullOrWhiteSpace(name)) continue;
                                        if (users.Contains(name, StringComparer.OrdinalIgnoreCase)) continue;
                                        users.Add(name);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                //ignore
                            }
                            try
                            {
                                // Transaction user names are added last.
                                var resolved = userRepo?.getTransactionUserNames();
                                if (resolved != null)
                                {
                                    foreach (var u in resolved)
                                    {
                                        if (string.IsNullOrWhiteSpace(u)) continue;
                                        if (users.Contains(u, StringComparer.OrdinalIgnoreCase)) continue;
                                        users.Add(u);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                //ignore
                            }
                        }
                        catch (Exception)
                        {
                            //ignore
                        }
                        // Reports 63 and 80 list only real users, without the all-users entry.
                        bool existingColOnly = m_Repopt.RepID == 80
                            || m_Repopt.tmpOrgRepID == 80
                            || m_Repopt.RepID == 63
                            || m_Repopt.tmpOrgRepID == 63;
                        if (existingColOnly)
                        {
                            users.RemoveAll(u =>
                                string.Equals(u, "--All Users--", StringComparison.OrdinalIgnoreCase));
                        }
                        info.DropdownItems = users;
                        var userName = m_Repopt.UserName;
                        bool showsAll = string.IsNullOrEmpty(userName)
                                        || userName == "All"
                                        || userName == "All Users"
                                        || userName == "--All Users--";
                        if (existingColOnly)
                        {
                            // For those reports an all-style or unknown stored name becomes the
                            // first user, or an empty string when there are none, and is written
                            // back.
                            if (showsAll
                                || !users.Contains(userName, StringComparer.OrdinalIgnoreCase))
                            {
                                userName = users.Count > 0 ? users[0] : "";
                                m_Repopt.UserName = userName;
                            }
                        }
                        else if (showsAll)
                        {
                            // Other reports turn an empty or all-style name into "--All Users--"
                            // and write it back; any other stored name is shown even if not in the
                            // list.
                            userName = "--All Users--";
                            m_Repopt.UserName = userName;
                        }
                        info.StringValue = userName;
                    }
                    else
                    {
                        // Reports outside the list keep UserName as plain text, with null shown as
                        // empty.
                        info.ControlType = RepOptionControlType.Text;
                        info.StringValue = m_Repopt.UserName ?? "";
                    }
                    break;

                case 564: // MCGRPName (Warehouse Group Name)
                    // Only used by reports 1622/1623
                    if (m_Repopt.RepID != 1622 && m_Repopt.RepID != 1623)
                        return null;
                        
                    // Warehouse group dropdown, built only for reports 1622 and 1623; other
                    // reports get null.
                    info.Label = "Select Warehouse Group";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "<<-ALL->>" };
                    try
                    {
                        var masterService = new Controller.Services.MasterService();
                        var list = masterService.getMastersNameList((int)DataBaseDescriptor.MasterType.ItemWarehouseGroup, 0, 0, 0);
                        if (list != null)
                        {
                            foreach (var tuple in list) info.DropdownItems.Add(tuple.Item1);
                        }
                    }
                    catch { }
                    // An empty stored group shows the ALL entry.
                    info.StringValue = !string.IsNullOrEmpty(m_Repopt.MCGRPName) ? m_Repopt.MCGRPName : "<<-ALL->>";
                    // MCGRPName is also what MCName (case 563) binds to in group mode.
                    info.PropertyName = "MCGRPName";
                    // VB: visible only when the range is "Group of WH"
                    info.IsVisible = (m_Repopt.MCRange == 2);
                    break;

                case 262: // StartMonthName
                    info.Label = m_Repopt.strStartMonthName ?? "Start Month";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // Month lists and their values come from shared helpers, and the text is
                    // looked up from the stored month number.
                    info.DropdownItems = getFinancialMonthList();
                    info.DropdownItemValues = getFinancialMonthValues();
                    info.StringValue = getFinMonthName(m_Repopt.StartMonth);
                    info.PropertyName = "StartMonthName";
                    // VB: Visibility matches dtpBetweenDateMonth
                    if (m_Repopt.ReportDateMode == 2) info.IsVisible = false; // Hidden for Quarter mode
                    // VB: Sale vs Purchase summary shows Start Month only for monthly comparisons
                    if (m_Repopt.RepID == 75) // SaleVsPurchaseSummary
                    {
                        // Report 75 runs after the quarter-mode rule and overrides it: the picker
                        // shows only when Int1 is 2, even in quarter mode.
                        info.IsVisible = (m_Repopt.Int1 == 2);
                    }
                    break;

                // End month follows the same rules as start month.
                case 266: // EndMonthName
                    info.Label = m_Repopt.strEndMonthName ?? "End Month";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = getFinancialMonthList();
                    info.DropdownItemValues = getFinancialMonthValues();
                    info.StringValue = getFinMonthName(m_Repopt.EndMonth);
                    info.PropertyName = "EndMonthName";
                    // VB: Visibility matches dtpBetweenDateMonth
                    if (m_Repopt.ReportDateMode == 2) info.IsVisible = false; // Hidden for Quarter mode
                    // VB: Sale vs Purchase summary shows End Month only for monthly comparisons
                    if (m_Repopt.RepID == 75) // SaleVsPurchaseSummary
                    {
                        info.IsVisible = (m_Repopt.Int1 == 2);
                    }
                    break;

                case 298: // StartQuarterName
                    info.Label = m_Repopt.strStartQuarterName ?? "From";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = getQuarterList();
                    info.DropdownItemValues = getFinancialQuarterValues();
                    info.StringValue = getQuarterName(m_Repopt.StartQuarter);
                    info.PropertyName = "StartQuarterName";
                    // The quarter range pickers show only in date mode 2.
                    info.IsVisible = (m_Repopt.ReportDateMode == 2);
                    break;

                case 299: // EndQuarterName
                    info.Label = m_Repopt.strEndQuarterName ?? "To";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = getQuarterList();
                    info.DropdownItemValues = getFinancialQuarterValues();
                    info.StringValue = getQuarterName(m_Repopt.EndQuarter);
                    info.PropertyName = "EndQuarterName";
                    info.IsVisible = (m_Repopt.ReportDateMode == 2);
                    break;

                case 628: // SeparateTaxableZero
                    info.Label = m_Repopt.strSeparateTaxableZero ?? "Show Exempt/NR/ZR Entries in Taxable Invoice separately?";
                    info.ControlType = RepOptionControlType.Boolean;
                    info.BoolValue = m_Repopt.SeparateTaxableZero;
                    info.PropertyName = "SeparateTaxableZero";
                    break;

                case 691: // ReconcileGSTReportType
                    info.Label = "Report Type";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "Sales", "Purchase", "Acc. Vouchers" };
                    // The report type label comes from getReconcileGSTReportTypeLabel.
                    info.StringValue = getReconcileGSTReportTypeLabel(m_Repopt);
                    info.PropertyName = "ReconcileGSTReportType";
                    break;

                case 692: // ItemTaxChange item filter
                    info.Label = "Report to be shown for";
                    info.ControlType = RepOptionControlType.Dropdown;
                    info.DropdownItems = new List<string> { "All Items", "Item Group", "One Item" };
                    // The item filter label comes from getItemTaxChangeFilterLabel.
                    info.StringValue = getItemTaxChangeFilterLabel(m_Repopt);
                    info.PropertyName = "ItemTaxChangeItemFilter";
                    break;

                case 622: // GSTReturnCategory
                    info.Label = m_Repopt.strGSTReturnCategory ?? "Select Section";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // The category list object is shared with GSTCategoryCol, not copied.
                    info.DropdownItems = m_Repopt.GSTCategoryCol ?? new List<string>();
                    // A stored category wins; otherwise the first category is shown, or an empty
                    // string when there is none.
                    info.StringValue = m_Repopt.GSTReturnCategory ?? (m_Repopt.GSTCategoryCol?.Count > 0 ? m_Repopt.GSTCategoryCol[0] : "");
                    info.PropertyName = "GSTReturnCategory";
                    break;

                case 61: // BrokerageMode
                    // VB: Case 61: Label LblNotes(19) + Popup(13), case 321/322 caption = "Commission"
                    info.Label = m_Repopt.strBrokerageMode ?? "Commission";
                    info.ControlType = RepOptionControlType.Dropdown;
                    // VB: Bro_perc=0, Bro_Lump=1(default), Bro_PerMainQty=2, Bro_PerAltQty=3
                    info.DropdownItems = new List<string> { "Percentage", "Lumpsum Amt", "Per Main Qty.", "Per Alt. Qty." };
                    // Values 0 to 3 match the entry positions.
                    info.DropdownItemValues = new List<int> { 0, 1, 2, 3 };
                    info.IntValue = m_Repopt.BrokerageMode;
                    info.StringValue = CommonFnc.getBrokerageType2Str(m_Repopt.BrokerageMode);
                    info.PropertyName = "BrokerageMode";
                    // Brokerage mode and rate (option 204) show only when brokerage is neither
                    // entered in the voucher nor given a company default.
                    info.IsVisible = !CompSettings.BrokerageInVch &&
                                     !CompSettings.DefaultBrokerageSpecified;
                    break;

                case 204: // BrokerageRate
                    // VB: Case 204: "Rate of Commission" visible if brokerage not in voucher and no default brokerage
                    info.Label = m_Repopt.strBrokerageRate ?? "Rate of Commission";
                    // The rate uses currency decimals and a 10-character limit.
                    info.ControlType = RepOptionControlType.Numeric;
                    info.MaxDecimal = CompSettings.CurDecimal; // VB: FAmt = Currency (2dec)
                    info.MaxChar = 10;
                    info.DoubleValue = m_Repopt.BrokerageRate;
                    info.PropertyName = "BrokerageRate";
                    info.IsVisible = !CompSettings.BrokerageInVch &&
                                     !CompSettings.DefaultBrokerageSpecified;
                    break;

                default:
                    // Unhandled ids return null, so callers must skip a null result.
                    return null; // Option not handled
            }

            // Reached by every case that ends with break; the early returns above give null
            // instead.
            return info;
        }

    }
}
