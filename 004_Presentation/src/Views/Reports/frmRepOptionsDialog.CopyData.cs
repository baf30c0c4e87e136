/*
 * Copies the values of the dialog's visible option controls into the view model's report options
 * DTO, checking many of them on the way, and returns false with a message at the first value it
 * rejects. copyData walks OptionControls in list order and switches on each control's numeric
 * OptionId. Each case writes one or more DTO fields, often turning a typed name into a master code
 * through MasterHelper; ids without a case go to copyValueUsingReflection. Many cases read fields
 * that other cases write, so the result depends on control order. After the loop come report-id
 * fix-ups, format switching and whole-DTO checks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports;
using Controller.Services;
using Presentation.ViewModels.Reports;
using CommonFunctions = Controller.Helpers.CommonFnc;

namespace Presentation.Views.Reports;

public partial class frmRepOptionsDialog : Window
{
    // ═══════════════════════════════════════════════════════════════
    //  copyData — map ViewModel values to RepOptionsDTO
    // ═══════════════════════════════════════════════════════════════

    internal bool copyData(out string errMsg, out int failedIndex)
    {
        // Both outputs start in their empty state. Failures raised after the loop never assign
        // failedIndex, so the caller then receives -1 with a message. A true result means every
        // visited control was accepted; false means errMsg holds the text to show and, for
        // failures inside the loop, failedIndex is the position of the offending control within
        // OptionControls, not its OptionId.
        errMsg = "";
        failedIndex = -1;
        // When the view model, its control list or its DTO is missing, nothing is mapped and the
        // method still reports success, so a caller cannot tell this case apart from a fully valid
        // dialog.
        if (_viewModel?.OptionControls == null || _viewModel?.RepOpt == null) return true;

        // Every case writes into this DTO, and the post-loop code reads it again, including the
        // fix-ups that may rewrite RepID and CsrName after all controls are mapped.
        var repOpt = _viewModel.RepOpt;

        // Map controls back to RepOptionsDTO
        for (int i = 0; i < _viewModel.OptionControls.Count; i++)
        {
            // Controls are visited strictly by list position, and failedIndex reports this
            // position. Any case that reads a DTO field set by another case therefore sees that
            // case's value only if its control comes earlier in the list; otherwise it sees
            // whatever the DTO held before copyData ran.
            var control = _viewModel.OptionControls[i];
            // Hidden controls are skipped, so their DTO fields keep their earlier values.
            // Visibility is read at the moment each control is reached, and cases 691 and 692
            // change IsVisible on other controls, so a control placed after them may be mapped or
            // skipped depending on the choice made there.
            if (!control.IsVisible) continue;

            // Each control's mapping has its own try block. An exception inside one case is caught
            // below, any fields that case already wrote stay written, and the loop goes on with
            // the next control. A validation failure returns false from inside the try and so
            // leaves the method at once.
            try
            {
                // OptionId picks the mapping. Ids are grouped by kind: low numbers for dates and
                // page or number fields, about 100 to 166 for check boxes, 200s for amounts, rates
                // and master names, 300s for text, and higher ids for ranges and report-specific
                // combos. Ids with no case fall to the reflection copy in the default branch.
                switch (control.OptionId)
                {
                    // ═══════ DATE OPTIONS ═══════

                    case 1: // db_FromDt
                        // The helper fills errMsg itself when it rejects the date. The date is
                        // range-checked before the null test, and a null value is written nowhere,
                        // so StartDate keeps its previous value when the picker is empty.
                        if (!validateDateInCurrentFY(control.DateValue, "Starting Date", out errMsg)) { failedIndex = i; return false; }
                        if (control.DateValue.HasValue) repOpt.StartDate = control.DateValue.Value;
                        break;

                    case 2: // db_ToDt
                        if (!validateDateInCurrentFY(control.DateValue, "Ending Date", out errMsg)) { failedIndex = i; return false; }
                        if (control.DateValue.HasValue)
                        {
                            // The comparison uses repOpt.StartDate as it stands now: the value
                            // case 1 wrote if the starting-date control came earlier, or else the
                            // DTO's prior value. For example, a start of the 10th and an end of
                            // the 5th of the same month is rejected at this control's index, while
                            // an equal start and end passes.
                            if (control.DateValue.Value < repOpt.StartDate)
                            {
                                errMsg = "Ending date should not be before the starting date.";
                                failedIndex = i;
                                return false;
                            }
                            repOpt.EndDate = control.DateValue.Value;
                        }
                        break;

                    case 3: // db_RepDt
                        if (!validateDateInCurrentFY(control.DateValue, "Report Date", out errMsg)) { failedIndex = i; return false; }
                        if (control.DateValue.HasValue) repOpt.RepDate = control.DateValue.Value;
                        break;

                    // Any-date pickers fill their own field and also overwrite the general
                    // StartDate. When both case 1 and case 4 are visible, whichever control comes
                    // later in the list decides StartDate.
                    case 4: // db_AnyStartDate
                        if (control.DateValue.HasValue)
                        {
                            repOpt.AnyStartDate = control.DateValue.Value;
                            repOpt.StartDate = control.DateValue.Value;
                        }
                        break;

                    case 5: // db_AnyEndDate
                        if (control.DateValue.HasValue)
                        {
                            // The ending any-date is checked only against AnyStartDate as it
                            // stands when this control is reached. On success it also overwrites
                            // EndDate, mirroring how case 4 writes StartDate.
                            if (control.DateValue.Value < repOpt.AnyStartDate)
                            {
                                errMsg = "Ending date should not be before the starting date.";
                                failedIndex = i;
                                return false;
                            }
                            repOpt.AnyEndDate = control.DateValue.Value;
                            repOpt.EndDate = control.DateValue.Value;
                        }
                        break;

                    case 6: // db_AnyDate (Report Date)
                        if (control.DateValue.HasValue) repOpt.AnyRepDate = control.DateValue.Value;
                        break;

                    case 7: // db_SignDt
                        // The signing date and the credit start date in the next case are copied
                        // without any range or order check. An empty picker leaves the field as it
                        // was.
                        if (control.DateValue.HasValue) repOpt.SignDate = control.DateValue.Value;
                        break;

                    case 8: // db_AnyFrmDtCr
                        if (control.DateValue.HasValue) repOpt.AnyStartDateCr = control.DateValue.Value;
                        break;

                    case 9: // db_AnyEndDtCr
                        if (control.DateValue.HasValue)
                        {
                            // The credit-date pair is compared only with each other, not with
                            // StartDate or with the other date pairs.
                            if (control.DateValue.Value < repOpt.AnyStartDateCr)
                            {
                                errMsg = "Ending date should not be before the starting date.";
                                failedIndex = i;
                                return false;
                            }
                            repOpt.AnyEndDateCr = control.DateValue.Value;
                        }
                        break;

                    // ═══════ PRINT / NUMBER OPTIONS ═══════

                    case 51: // pn_DaysInYear
                        // The double is truncated toward zero before the test, so 0.9 becomes 0
                        // and is rejected, while 365.7 is accepted and stored as 365. Negative
                        // values pass this check unchanged.
                        if ((int)control.DoubleValue == 0)
                        {
                            errMsg = "Days in year can not be zero.";
                            failedIndex = i;
                            return false;
                        }
                        repOpt.DaysInYear = (int)control.DoubleValue;
                        break;

                    case 56: // pn_GraceDays
                        // Grace days get no check at all, so zero and negative whole numbers are
                        // stored as they come after truncation.
                        repOpt.GraceDays = (int)control.DoubleValue;
                        break;

                    case 52: // pn_StPgNo
                        // The lower bound is PrintStartPageNoFrom as set by case 62 if that
                        // control came earlier, or else the prior value. With a bound of 3,
                        // entering 2 fails here and entering 3 passes.
                        if ((int)control.DoubleValue < repOpt.PrintStartPageNoFrom)
                        {
                            errMsg = "Starting page no. can not be less than Show Starting Page No.";
                            failedIndex = i;
                            return false;
                        }
                        repOpt.StartPageNo = (int)control.DoubleValue;
                        break;

                    case 62: // pn_PriPgNo (Show Starting Page No.)
                        // PrintPageNo is whatever case 101 wrote if its check box came earlier,
                        // otherwise the DTO's prior flag. This case reads LongValue rather than
                        // the truncated DoubleValue that the other page fields use.
                        if (repOpt.PrintPageNo)
                        {
                            if (control.LongValue == 0)
                            {
                                errMsg = "Show Starting Page No. can not be zero";
                                failedIndex = i;
                                return false;
                            }
                            repOpt.PrintStartPageNoFrom = control.LongValue;
                        }
                        else
                        {
                            // With page numbering off, the starting page bound is reset to 1, so
                            // case 52 then only rejects starting page numbers below 1.
                            repOpt.PrintStartPageNoFrom = 1;
                        }
                        break;

                    case 53: // pn_EnPgNo
                        // Zero is let through without comparison, and any other ending page must
                        // be at least StartPageNo. With a start of 5, an end of 3 fails, an end of
                        // 5 or 0 passes, and 0 is stored as it is.
                        if ((int)control.DoubleValue < repOpt.StartPageNo && (int)control.DoubleValue != 0)
                        {
                            errMsg = "Ending page no. can not be less than starting page no.";
                            failedIndex = i;
                            return false;
                        }
                        repOpt.EndPageNo = (int)control.DoubleValue;
                        break;

                    case 55: // pn_NoCopies
                        // A copy count that truncates to zero is stored as 1; for example 0.4
                        // becomes 1 copy and 2.9 becomes 2 copies. Negative counts pass unchanged.
                        repOpt.NoCopies = (int)control.DoubleValue == 0 ? 1 : (int)control.DoubleValue;
                        break;

                    case 57: // pn_Int1
                        repOpt.Int1 = (int)control.DoubleValue;
                        break;

                    case 58: // pn_Int2
                        repOpt.Int2 = (int)control.DoubleValue;
                        break;

                    case 59: // pn_Int3 (1-3 range validation)
                        // The range test runs on the truncated value, so 3.9 counts as 3 and is
                        // accepted, while 0.5 counts as 0 and is rejected with the range message.
                        if ((int)control.DoubleValue < 1 || (int)control.DoubleValue > 3)
                        {
                            errMsg = "Please enter a value between 1 and 3.";
                            failedIndex = i;
                            return false;
                        }
                        repOpt.Int3 = (int)control.DoubleValue;
                        break;

                    case 63: // pn_CopyTitleNo
                        repOpt.CopyTitleNo = (int)control.DoubleValue;
                        break;

                    case 54: // pn_PgOffset
                        repOpt.PageOffset = (int)control.DoubleValue;
                        break;

                    // ═══════ BOOLEAN OPTIONS ═══════

                    case 101: // cb_PrintPageNo
                        // Check-box options copy BoolValue straight into one DTO flag with no
                        // validation. Several DTO field names here differ from the control ids in
                        // the case comments, so the mapping must be read case by case. A flag set
                        // here may later be read by other cases, such as PrintPageNo by case 62.
                        repOpt.PrintPageNo = control.BoolValue;
                        break;
                    case 102: // cb_PrintVchNo
                        repOpt.PrintVchNo = control.BoolValue;
                        break;
                    case 103: // cb_SkipPage
                        repOpt.SkipPage = control.BoolValue;
                        break;
                    case 104: // cb_PrintNar
                        repOpt.PrintNar = control.BoolValue;
                        break;
                    case 115: // cb_PrintDoc
                        repOpt.PrintDoc = control.BoolValue;
                        break;
                    case 105: // cb_PrintAF
                        repOpt.PrintAF = control.BoolValue;
                        break;
                    case 665: // cb_PrintInstDet
                        repOpt.PrintInstDet = control.BoolValue;
                        break;
                    case 116: // cb_FullDet
                        repOpt.FullDet = control.BoolValue;
                        break;
                    case 117: // cb_ShowBifur
                        repOpt.ShowBifurcation = control.BoolValue;
                        break;
                    case 118: // cb_ClubProGr
                        repOpt.PrintHeaderOnce = control.BoolValue;
                        break;
                    case 122: // cb_PrintShortNar
                        repOpt.PrintShortNar = control.BoolValue;
                        break;
                    case 123: // cb_PrintGRNo.
                        repOpt.PrintGRNo = control.BoolValue;
                        break;
                    case 121: // cb_PrintMC
                        repOpt.PrintMC = control.BoolValue;
                        break;
                    case 119: // cb_IncMaster1
                        repOpt.IncludeMaster1 = control.BoolValue;
                        // Unticking the first include box also blanks the first master name and
                        // its code, whatever case 251 resolved earlier. If the name control comes
                        // later in the list, case 251 can still fill them again.
                        if (!repOpt.IncludeMaster1)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                        break;
                    case 120: // cb_IncMaster2
                        repOpt.IncludeMaster2 = control.BoolValue;
                        // Unticking the second include box blanks master two. For report ids 1101
                        // and 1102 it also sets MCRange to 3, which case 555 can override if its
                        // control comes later in the list.
                        if (!repOpt.IncludeMaster2)
                        {
                            repOpt.MasterName2 = "";
                            repOpt.tmpMasterCode2 = 0;
                            if (repOpt.RepID == 1101 || repOpt.RepID == 1102)
                                repOpt.MCRange = 3; // Default to Individual when batch filter unchecked
                        }
                        else
                        {
                            // When the box is ticked, the text of the master-name-2 control (id
                            // 252) is resolved here even if that control is hidden, using
                            // tmpMasterType2 as it stands. A missing control skips the check; a
                            // name resolving to 0 fails, and the failure is reported at the
                            // include box's index.
                            var masterName2Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
                            if (masterName2Ctrl != null)
                            {
                                long code2 = MasterHelper.MasterName2CodeIfExist(masterName2Ctrl.StringValue, repOpt.tmpMasterType2);
                                if (code2 == 0)
                                {
                                    errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType2)} Name.";
                                    failedIndex = i;
                                    return false;
                                }
                            }
                        }
                        break;
                    case 124: // cb_IncMaster3
                        repOpt.IncludeMaster3 = control.BoolValue;
                        // Include boxes three to six follow one pattern, pairing 124 with 260, 125
                        // with 261, 144 with 285 and 145 with 286. Unticking blanks only the name
                        // and keeps the stored code; ticking requires the paired name control's
                        // text to resolve under its tmpMasterType.
                        if (!repOpt.IncludeMaster3) repOpt.MasterName3 = "";
                        else
                        {
                            var masterName3Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 260);
                            if (masterName3Ctrl != null)
                            {
                                long code3 = MasterHelper.MasterName2CodeIfExist(masterName3Ctrl.StringValue, repOpt.tmpMasterType3);
                                if (code3 == 0)
                                {
                                    errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType3)} Name.";
                                    failedIndex = i;
                                    return false;
                                }
                            }
                        }
                        break;
                    case 125: // cb_IncMaster4
                        repOpt.IncludeMaster4 = control.BoolValue;
                        if (!repOpt.IncludeMaster4) repOpt.MasterName4 = "";
                        else
                        {
                            var masterName4Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 261);
                            if (masterName4Ctrl != null)
                            {
                                long code4 = MasterHelper.MasterName2CodeIfExist(masterName4Ctrl.StringValue, repOpt.tmpMasterType4);
                                if (code4 == 0)
                                {
                                    errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType4)} Name.";
                                    failedIndex = i;
                                    return false;
                                }
                            }
                        }
                        break;
                    case 144: // cb_IncMaster5
                        repOpt.IncludeMaster5 = control.BoolValue;
                        if (!repOpt.IncludeMaster5) repOpt.MasterName5 = "";
                        else
                        {
                            var masterName5Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 285);
                            if (masterName5Ctrl != null)
                            {
                                long code5 = MasterHelper.MasterName2CodeIfExist(masterName5Ctrl.StringValue, repOpt.tmpMasterType5);
                                if (code5 == 0)
                                {
                                    errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType5)} Name.";
                                    failedIndex = i;
                                    return false;
                                }
                            }
                        }
                        break;
                    case 145: // cb_IncMaster6
                        repOpt.IncludeMaster6 = control.BoolValue;
                        if (!repOpt.IncludeMaster6) repOpt.MasterName6 = "";
                        else
                        {
                            var masterName6Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 286);
                            if (masterName6Ctrl != null)
                            {
                                long code6 = MasterHelper.MasterName2CodeIfExist(masterName6Ctrl.StringValue, repOpt.tmpMasterType6);
                                if (code6 == 0)
                                {
                                    errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType6)} Name.";
                                    failedIndex = i;
                                    return false;
                                }
                            }
                        }
                        break;
                    case 164: // cb_IncludeHSNCode
                        // Unticking the HSN filter clears HSNCode. A later pn_HSNCode control
                        // (663) writes it again regardless of this flag, so the list order decides
                        // the final value.
                        repOpt.IncludeHSNCode = control.BoolValue;
                        if (!repOpt.IncludeHSNCode)
                            repOpt.HSNCode = "";
                        break;
                    case 106: // cb_PrintOF
                        repOpt.PrintOF = control.BoolValue;
                        break;
                    case 110: // chk_InclZero→cb_IncZero
                        repOpt.IncludeZero = control.BoolValue;
                        break;
                    case 107: // cb_AltUnit
                        repOpt.AltUnit = control.BoolValue;
                        break;
                    case 108: // cb_AltCur
                        repOpt.AltCur = control.BoolValue;
                        break;
                    case 109: // cb_ShowVal
                        repOpt.ShowVal = control.BoolValue;
                        break;
                    case 165: // chb_ShowReportNotesInCol → cb_ShowReportNotesInCol
                        repOpt.ShowReportNotesInCol = control.BoolValue;
                        break;
                    case 111: // cb_ItemDet
                        repOpt.ItemDetails = control.BoolValue;
                        break;
                    case 136: // cb_PrintDetailContact
                        repOpt.PrintContactDetail = control.BoolValue;
                        break;
                    case 112: // cb_PrBatDet
                        repOpt.BatchDetails = control.BoolValue;
                        break;
                    case 113: // cb_CovrLetter
                        repOpt.CoveringLetter = control.BoolValue;
                        break;
                    case 114: // cb_PrintAddress
                        repOpt.PrintAddress = control.BoolValue;
                        break;
                    case 130: // cb_PrintBillDet
                        repOpt.PrintBillingDet = control.BoolValue;
                        break;
                    case 127: // cb_PrintAlias
                        repOpt.ShowItemAliasDesc = control.BoolValue;
                        break;
                    case 126: // cb_PrintSTNo
                        repOpt.PrintSTNo = control.BoolValue;
                        break;
                    case 132: // chk_AdditionalSalesOrderInfo
                        repOpt.PrintAdditionalInfo = control.BoolValue;
                        break;

                    // Bool1..Bool13 (chkOption UI-generated)
                    case 400: repOpt.Bool1 = control.BoolValue; break;
                    // Ids 400 to 412 map to Bool1 to Bool13 in order. Bool1 and Bool4 are also
                    // written by cases 675, 680 and 692, and Bool4 can be changed after the loop,
                    // so the last writer wins.
                    case 401: repOpt.Bool2 = control.BoolValue; break;
                    case 402: repOpt.Bool3 = control.BoolValue; break;
                    case 403: repOpt.Bool4 = control.BoolValue; break;
                    case 404: repOpt.Bool5 = control.BoolValue; break;
                    case 405: repOpt.Bool6 = control.BoolValue; break;
                    case 406: repOpt.Bool7 = control.BoolValue; break;
                    case 407: repOpt.Bool8 = control.BoolValue; break;
                    case 408: repOpt.Bool9 = control.BoolValue; break;
                    case 409: repOpt.Bool10 = control.BoolValue; break;
                    case 410: repOpt.Bool11 = control.BoolValue; break;
                    case 411: repOpt.Bool12 = control.BoolValue; break;
                    case 412: repOpt.Bool13 = control.BoolValue; break;

                    case 128: // chb_BillDetail
                        repOpt.BillDetails = control.BoolValue;
                        break;
                    case 134: // cob_IncordWithOrder
                        repOpt.IncludeOrder = control.BoolValue;
                        break;
                    case 135: // cb_IncordWithPDC
                        repOpt.IncludePDC = control.BoolValue;
                        break;
                    case 156: // chk_ReconcileLedger
                        repOpt.ReconcileLedger = control.BoolValue;
                        break;
                    case 610: // cmb_ReconEntriesToBeShown
                        // The combo text is matched exactly: "Reconciled" stores 2, "UnReconciled"
                        // stores 1, and any other text, including null or a different
                        // capitalisation, stores 0.
                        switch (control.StringValue)
                        {
                            case "Reconciled": repOpt.ReconEntriesToBeShown = 2; break;
                            case "UnReconciled": repOpt.ReconEntriesToBeShown = 1; break;
                            default: repOpt.ReconEntriesToBeShown = 0; break; // All
                        }
                        break;
                    case 137: // cb_ShowFreeQtyBifurcation
                        repOpt.ShowFreeQtyBifurcation = control.BoolValue;
                        break;
                    case 138: // cb_IncReturn
                        repOpt.IncludeReturn = control.BoolValue;
                        break;
                    case 139: // cb_PrintMobileNo
                        repOpt.PrintMobileNo = control.BoolValue;
                        break;
                    case 140: // cb_PrintItemSerialNoDet
                        repOpt.PrintItemSerialNoDet = control.BoolValue;
                        break;
                    case 141: // cb_ApplyFilter
                        repOpt.ApplyFilter = control.BoolValue;
                        break;
                    case 142: // cb_PrintBatchDet
                        repOpt.PrintBatchDet = control.BoolValue;
                        break;
                    case 143: // cb_PrintParamDet
                        repOpt.PrintParamDet = control.BoolValue;
                        break;
                    case 146: // cb_TaxBifurcation
                        repOpt.TaxBifurcation = control.BoolValue;
                        break;
                    case 147: // cb_ShowLastYearValues
                        repOpt.ShowLastYearValues = control.BoolValue;
                        break;
                    case 148: // cb_IncludeUnapprovedVch
                        repOpt.IncludeUnapprovedVch = control.BoolValue;
                        break;
                    case 149: // cb_ApplyTaxRateFilter
                        repOpt.ApplyTaxRateFilter = control.BoolValue;
                        break;
                    case 150: // cb_PrintReportAccWise
                        repOpt.PrintReportAccWise = control.BoolValue;
                        break;
                    case 151: // cb_PrintReportItemWise
                        repOpt.PrintReportItemWise = control.BoolValue;
                        break;
                    case 157: // cb_PrintReportEmpWise
                        repOpt.PrintReportEmpWise = control.BoolValue;
                        break;
                    case 131: // cb_CurBifur
                        repOpt.ShowCurBifurcation = control.BoolValue;
                        break;
                    case 664: // cb_NewPageForEachEntry
                        repOpt.NewPageForEachEntry = control.BoolValue;
                        break;
                    case 628: // cb_SepTabZeroParam
                        repOpt.SeparateTaxableZero = control.BoolValue;
                        break;
                    case 666: // cb_ShowSLDet
                        repOpt.ShowSLDet = control.BoolValue;
                        break;
                    case 585: // cb_DigSig
                        repOpt.DigitalSignature = control.BoolValue;
                        break;
                    case 166: // cb_PrintPaymentQRCode
                        repOpt.PrintPaymentQRCode = control.BoolValue;
                        break;

                    // ═══════ NUMERIC OPTIONS (Amount pairs) ═══════

                    case 201: // db_Amt1
                        // Amounts and rates are copied raw as doubles, with no truncation and no
                        // range check, unlike the page and count fields above.
                        repOpt.Amt1 = control.DoubleValue;
                        break;
                    case 202: // db_Amt2
                        repOpt.Amt2 = control.DoubleValue;
                        break;
                    case 211: // db_DoubleWoZero
                        repOpt.DoubleWoZero = control.DoubleValue;
                        break;
                    case 203: // db_Rate (main numeric rate)
                        repOpt.Rate = control.DoubleValue;
                        break;
                    case 204: // db_BrokRate
                        repOpt.BrokerageRate = control.DoubleValue;
                        break;

                    // ═══════ DROPDOWN OPTIONS ═══════

                    case 61: // cmb_BrokerageMode → mode int
                        // Dropdowns keep display texts and stored numbers in two parallel lists.
                        // The shown text is looked up in DropdownItems and the number at the same
                        // index is stored. For example, texts A and B with values 5 and 7 and the
                        // text B give index 1, which stores 7. Unknown text or a shorter value
                        // list leaves the field unchanged.
                        if (control.DropdownItems != null && control.DropdownItemValues != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.BrokerageMode = control.DropdownItemValues[idx];
                        }
                        break;
                    case 612: // cmb_RndOff → decimal int value
                        if (control.DropdownItems != null && control.DropdownItemValues != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.RoundingOffChoice = control.DropdownItemValues[idx];
                        }
                        break;
                    case 264: // cmb_ApplChargesOn→cob_InterestCalType → DoInd enum
                        if (control.DropdownItems != null && control.DropdownItemValues != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.InterestCalType = control.DropdownItemValues[idx];
                        }
                        break;
                    case 332: // cmb_InterestTypeName→cmb_InterestType
                        if (control.DropdownItems != null && control.DropdownItemValues != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.InterestType = control.DropdownItemValues[idx];
                        }
                        break;
                    case 205: // db_TaxRate1
                        // For report ids 250 and 252, a positive TDS rate needs InterestType 1, as
                        // set by case 332 if that combo came earlier. For example, rate 2 with
                        // InterestType 2 fails, while rate 0 always passes. Other reports store
                        // the rate unchecked.
                        if (repOpt.RepID == 250 || repOpt.RepID == 252)
                        {
                            if (control.DoubleValue > 0 && repOpt.InterestType != 1) // 1 = IT_Payable
                            {
                                errMsg = "TDS can only be calculated if Interest is 'Payable'.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        repOpt.TaxRate1 = control.DoubleValue;
                        break;
                    case 206: // db_TaxRate2
                        repOpt.TaxRate2 = control.DoubleValue;
                        break;
                    case 207: // db_TaxRate3
                        repOpt.TaxRate3 = control.DoubleValue;
                        break;
                    case 208: // db_TaxRate4
                        repOpt.TaxRate4 = control.DoubleValue;
                        break;
                    case 209: // db_TaxRate5
                        repOpt.TaxRate5 = control.DoubleValue;
                        break;
                    case 210: // db_TaxRate6
                        repOpt.TaxRate6 = control.DoubleValue;
                        break;

                    // ═══════ MASTER NAME STRINGS (with code resolution) ═══════

                    case 251: // cb_MasterName1
                        // Account range 4 (set by case 551 when earlier) empties every master-1
                        // field and tmpAccCode, and no name check runs.
                        if (!control.IsVisible || !control.IsEnabled || repOpt.AccRange == 4)
                            { repOpt.tmpMasterCode1 = 0; repOpt.tmpAccCode = 0; repOpt.tmpMasterType1 = 0; repOpt.tmpRecType1 = 0; repOpt.MasterName1 = ""; break; }
                        {
                            // Prefer per-control MasterType/RecType (overridden by SetAccDropDown/SetItmDropDown at runtime)
                            int ct = control.MasterType != 0 ? control.MasterType : repOpt.tmpMasterType1;
                            // The control's own MasterType wins when it is non-zero, so a runtime
                            // retyping of the dropdown decides which master table the name is
                            // searched in. Otherwise the DTO's tmpMasterType1 is used.
                            long code1 = MasterHelper.MasterName2CodeIfExist(control.StringValue, ct);
                            if (code1 != 0)
                            {
                                // On success the name, code and chosen master type are stored
                                // together. The record type is also copied except for report 74,
                                // and the same code is mirrored into tmpAccCode for reports that
                                // read that field instead.
                                repOpt.MasterName1 = control.StringValue ?? "";
                                repOpt.tmpMasterCode1 = code1;
                                // Also set tmpMasterType1 from per-control MasterType so mapping is canonical
                                repOpt.tmpMasterType1 = ct;
                                // Sync runtime RecType from control
                                if (repOpt.RepID != 74) repOpt.tmpRecType1 = control.RecType;
                                // STSummWise: also set tmpAccCode
                                repOpt.tmpAccCode = code1;
                                // BuildFormat7SalesPurchase (1192): AccRange 2 = group → set AGRPName
                                if (repOpt.AccRange == 2 || ct == 1) // IM_AccGrp
                                {
                                    // When the range is a group range (AccRange 2) or the master
                                    // type is 1, the resolved name and code are mirrored into the
                                    // account-group fields as well.
                                    repOpt.AGRPName = repOpt.MasterName1;
                                    repOpt.tmpAGRPCode = code1;
                                }
                            }
                            else if (!optionExists(119) || repOpt.IncludeMaster1) // cb_IncMaster1
                            {
                                // An unresolved name is tolerated only when option 119 exists and
                                // IncludeMaster1 is false. In that case no master-1 field is
                                // written here, so earlier values stay. The error names the master
                                // kind using the chosen type.
                                errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)ct)} Name.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        break;
                    case 252: // cb_MasterName2
                        if (!control.IsVisible)
                            { repOpt.tmpMasterCode2 = 0; repOpt.tmpMasterType2 = 0; repOpt.tmpRecType2 = 0; repOpt.MasterName2 = ""; break; }
                        {
                            // Master two always resolves under tmpMasterType2 as it stands. That
                            // type can be changed by cases 692 and 555, but only if their controls
                            // come earlier in the list.
                            long code2 = MasterHelper.MasterName2CodeIfExist(control.StringValue, repOpt.tmpMasterType2);
                            if (code2 != 0)
                            {
                                repOpt.MasterName2 = control.StringValue ?? "";
                                repOpt.tmpMasterCode2 = code2;
                            }
                            else if (!optionExists(120) || repOpt.IncludeMaster2) // cb_IncMaster2
                            {
                                // As with master one, an unresolvable name is an error unless
                                // option 120 exists and its include box is off; in the tolerated
                                // case the stored name and code are left untouched.
                                errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType2)} Name.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        break;
                    case 260: // cb_MasterName3
                    {
                        // Masters three, five and six use the same resolve-or-fail rule against
                        // their own include option, and on a tolerated failure they keep their
                        // previous name and code.
                        long code3 = MasterHelper.MasterName2CodeIfExist(control.StringValue, repOpt.tmpMasterType3);
                        if (code3 != 0)
                        {
                            repOpt.MasterName3 = control.StringValue ?? "";
                            repOpt.tmpMasterCode3 = code3;
                        }
                        else if (!optionExists(124) || repOpt.IncludeMaster3) // cb_IncMaster3
                        {
                            errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType3)} Name.";
                            failedIndex = i;
                            return false;
                        }
                        break;
                    }
                    case 261: // cb_MasterName4
                    {
                        long code4 = MasterHelper.MasterName2CodeIfExist(control.StringValue, repOpt.tmpMasterType4);
                        if (code4 != 0)
                        {
                            repOpt.MasterName4 = control.StringValue ?? "";
                            repOpt.tmpMasterCode4 = code4;
                        }
                        else
                        {
                            // Unlike masters three, five and six, a tolerated unresolved fourth
                            // name also clears MasterName4 and tmpMasterCode4, so no stale code
                            // survives.
                            if (!optionExists(125) || repOpt.IncludeMaster4) // cb_IncMaster4
                            {
                                errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType4)} Name.";
                                failedIndex = i;
                                return false;
                            }
                            repOpt.MasterName4 = "";
                            repOpt.tmpMasterCode4 = 0;
                        }
                        break;
                    }
                    case 285: // cb_MasterName5
                    {
                        long code5 = MasterHelper.MasterName2CodeIfExist(control.StringValue, repOpt.tmpMasterType5);
                        if (code5 != 0)
                        {
                            repOpt.MasterName5 = control.StringValue ?? "";
                            repOpt.tmpMasterCode5 = code5;
                        }
                        else if (!optionExists(144) || repOpt.IncludeMaster5) // cb_IncMaster5
                        {
                            errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType5)} Name.";
                            failedIndex = i;
                            return false;
                        }
                        break;
                    }
                    case 286: // cb_MasterName6
                    {
                        long code6 = MasterHelper.MasterName2CodeIfExist(control.StringValue, repOpt.tmpMasterType6);
                        if (code6 != 0)
                        {
                            repOpt.MasterName6 = control.StringValue ?? "";
                            repOpt.tmpMasterCode6 = code6;
                        }
                        else if (!optionExists(145) || repOpt.IncludeMaster6) // cb_IncMaster6
                        {
                            errMsg = $"Invalid {MasterHelper.GetMasterNameFromMasterType((short)repOpt.tmpMasterType6)} Name.";
                            failedIndex = i;
                            return false;
                        }
                        break;
                    }

                    // ═══════ STRING VALUE OPTIONS ═══════

                    // pn_BalMode (balancing mode string → int)
                    case 276:
                        // The text is converted to a number by CommonFnc.balancingModeStr2No, and
                        // a result of 0 is treated as invalid. A null text is passed as an empty
                        // string.
                        repOpt.BalancingMode = CommonFunctions.balancingModeStr2No(control.StringValue ?? "");
                        if (repOpt.BalancingMode == 0)
                        {
                            errMsg = "Invalid Balancing Mode.";
                            failedIndex = i;
                            return false;
                        }
                        break;

                    case 253: // pn_MonthName
                        repOpt.MonthName = control.StringValue ?? "";
                        // Also sync start/end month numbers from the selected month name
                        int monthNoFromName = 0;
                        // Month names map to positions in a financial year that starts in April,
                        // so April is 1 and March is 12. Unknown text leaves the number at 0, and
                        // then only MonthName is stored.
                        switch ((control.StringValue ?? "").Trim())
                        {
                            case "April":     monthNoFromName = 1; break;
                            case "May":       monthNoFromName = 2; break;
                            case "June":      monthNoFromName = 3; break;
                            case "July":      monthNoFromName = 4; break;
                            case "August":    monthNoFromName = 5; break;
                            case "September": monthNoFromName = 6; break;
                            case "October":   monthNoFromName = 7; break;
                            case "November":  monthNoFromName = 8; break;
                            case "December":  monthNoFromName = 9; break;
                            case "January":   monthNoFromName = 10; break;
                            case "February":  monthNoFromName = 11; break;
                            case "March":     monthNoFromName = 12; break;
                        }
                        if (monthNoFromName > 0)
                        {
                            // A single month sets the financial month number, the month range and
                            // the quarter range to the same value, so a later start and end month
                            // or quarter check cannot fail for this choice.
                            repOpt.FinMonthNo = monthNoFromName;
                            repOpt.StartMonth = monthNoFromName;
                            repOpt.EndMonth = monthNoFromName;
                            // Sync quarter: 1=Apr-Jun, 2=Jul-Sep, 3=Oct-Dec, 4=Jan-Mar
                            int qNo = (monthNoFromName - 1) / 3 + 1;
                            // The quarter is derived as (month - 1) / 3 + 1 with integer division.
                            // September is month 6, so (6 - 1) / 3 + 1 gives quarter 2, and March
                            // (12) gives quarter 4.
                            repOpt.QuarterNo = qNo;
                            repOpt.StartQuarter = qNo;
                            repOpt.EndQuarter = qNo;
                            // Update dates from FY start month
                            Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(monthNoFromName, Controller.Constants.CompSettings.CurFY, out DateTime dtStart, out DateTime dtEnd);
                            // The report dates become the first and last day of that month within
                            // the current financial year, as given by GetFinMonthStartDateEndDate.
                            // They replace any StartDate or EndDate written by earlier controls.
                            repOpt.StartDate = dtStart;
                            repOpt.EndDate = dtEnd;
                        }
                        break;
                    case 265: // pn_QuarterName
                        repOpt.QuarterName = control.StringValue ?? "";
                        int quarterNoFromName = 0;
                        // A numeric selection from 1 to 4 wins. Otherwise the text is matched
                        // against the four fixed labels, and any other text falls back to its
                        // index in the dropdown. For example, the third item gives index 2 and
                        // quarter 3.
                        if (control.IntValue > 0 && control.IntValue <= 4)
                        {
                            quarterNoFromName = control.IntValue;
                        }
                        else if (!string.IsNullOrEmpty(control.StringValue))
                        {
                            switch (control.StringValue.Trim())
                            {
                                case "Ist":  quarterNoFromName = 1; break;
                                case "IInd": quarterNoFromName = 2; break;
                                case "IIIrd": quarterNoFromName = 3; break;
                                case "IVth":  quarterNoFromName = 4; break;
                                default:
                                    if (control.DropdownItems != null && !string.IsNullOrEmpty(control.StringValue))
                                    {
                                        int dropIndex = control.DropdownItems.IndexOf(control.StringValue.Trim());
                                        if (dropIndex >= 0 && dropIndex < 4)
                                            quarterNoFromName = dropIndex + 1;
                                    }
                                    break;
                            }
                        }
                        if (quarterNoFromName > 0)
                        {
                            repOpt.QuarterNo = quarterNoFromName;
                            repOpt.StartQuarter = quarterNoFromName;
                            repOpt.EndQuarter = quarterNoFromName;
                            // A quarter spans financial months (q - 1) * 3 + 1 to q * 3. Quarter 3
                            // gives months 7 and 9, so the start date comes from the first and the
                            // end date from the last of those two calls.
                            int staticMonth = (quarterNoFromName - 1) * 3 + 1;
                            int endMonth = quarterNoFromName * 3;
                            Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(staticMonth, Controller.Constants.CompSettings.CurFY, out DateTime dtS, out _);
                            Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(endMonth, Controller.Constants.CompSettings.CurFY, out _, out DateTime dtE);
                            repOpt.StartDate = dtS;
                            repOpt.EndDate = dtE;
                        }
                        break;
                    case 262: // pn_StartMonth
                        repOpt.StartMonthName = control.StringValue ?? "";
                        int idxSM = control.DropdownItems?.IndexOf(repOpt.StartMonthName) ?? -1;
                        // Only a name found in the dropdown with a matching value updates
                        // StartMonth and StartDate; an unknown name still overwrites
                        // StartMonthName but leaves the number and the date as they were.
                        if (idxSM >= 0 && control.DropdownItemValues != null && idxSM < control.DropdownItemValues.Count)
                        {
                            repOpt.StartMonth = control.DropdownItemValues[idxSM];
                            Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(repOpt.StartMonth, Controller.Constants.CompSettings.CurFY, out DateTime dtSM, out _);
                            repOpt.StartDate = dtSM;
                        }
                        break;
                    case 266: // pn_EndMonth
                        repOpt.EndMonthName = control.StringValue ?? "";
                        int idxEM = control.DropdownItems?.IndexOf(repOpt.EndMonthName) ?? -1;
                        if (idxEM >= 0 && control.DropdownItemValues != null && idxEM < control.DropdownItemValues.Count)
                        {
                            repOpt.EndMonth = control.DropdownItemValues[idxEM];
                            // The end date is the last day of the chosen financial month, so a
                            // start month 2 and end month 4 cover three whole months.
                            Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(repOpt.EndMonth, Controller.Constants.CompSettings.CurFY, out _, out DateTime dtEM);
                            repOpt.EndDate = dtEM;
                        }
                        break;
                    case 298: // pn_StartQuat
                        repOpt.StartQuarterName = control.StringValue ?? "";
                        int idxSQ = control.DropdownItems?.IndexOf(repOpt.StartQuarterName) ?? -1;
                        if (idxSQ >= 0 && control.DropdownItemValues != null && idxSQ < control.DropdownItemValues.Count)
                        {
                            repOpt.StartQuarter = control.DropdownItemValues[idxSQ];
                            // The stored quarter value is turned into its first financial month.
                            // For example, stored 2 gives month 4, and the start date becomes the
                            // first day of that month.
                            Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate((repOpt.StartQuarter - 1) * 3 + 1, Controller.Constants.CompSettings.CurFY, out DateTime dtSQ, out _);
                            repOpt.StartDate = dtSQ;
                        }
                        else
                        {
                            // When the name is not in the list, the index is -1 and StartQuarter
                            // becomes 0. The start-after-end quarter check after the loop treats 0
                            // as unset, and StartDate is not changed.
                            repOpt.StartQuarter = idxSQ + 1;
                        }
                        break;
                    case 299: // pn_EndQuat
                        repOpt.EndQuarterName = control.StringValue ?? "";
                        int idxEQ = control.DropdownItems?.IndexOf(repOpt.EndQuarterName) ?? -1;
                        if (idxEQ >= 0 && control.DropdownItemValues != null && idxEQ < control.DropdownItemValues.Count)
                        {
                            repOpt.EndQuarter = control.DropdownItemValues[idxEQ];
                            // EndQuarter * 3 is the last month of that quarter, so quarter 4 ends
                            // with financial month 12. The same rule as for the start quarter sets
                            // EndQuarter to 0 when no entry matches.
                            Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(repOpt.EndQuarter * 3, Controller.Constants.CompSettings.CurFY, out _, out DateTime dtEQ);
                            repOpt.EndDate = dtEQ;
                        }
                        else
                        {
                            repOpt.EndQuarter = idxEQ + 1;
                        }
                        break;
                    case 257: // pn_VchSeries
                        repOpt.VchSeries = control.StringValue ?? "";
                        repOpt.strVchSeries = control.StringValue ?? "";
                        // Resolve series name → code
                        if (!string.IsNullOrEmpty(control.StringValue) && repOpt.tmpVchType > 0)
                        {
                            // The series is resolved only when a voucher type is already known,
                            // from case 272 or the quotation, order and challan cases if their
                            // controls came earlier. The text is first turned into its master
                            // name, then looked up. An empty text or type 0 leaves the old series
                            // code.
                            string seriesName = MasterHelper.series2MasterName(repOpt.tmpVchType, control.StringValue);
                            repOpt.tmpVchSeriesCode = MasterHelper.MasterName2CodeIfExist(seriesName, MasterConstants.SERIES_MAST); // MT_Series=21
                        }
                        break;
                    case 275: // pn_VchSeriesGrpName
                        repOpt.VchSeriesGrpName = control.StringValue ?? "";
                        repOpt.tmpVchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.VCH_SERIES_GRP_MAST); // MT_VGS
                        break;
                    case 294: // cb_BranchName
                        repOpt.BranchName = control.StringValue ?? "";
                        // An empty branch or the all-branches entry clears the branch code and
                        // both series-group selections, so no stale group filter survives a switch
                        // back to all branches.
                        if (string.IsNullOrEmpty(control.StringValue) || control.StringValue == "<<-ALL->>")
                        {
                            repOpt.tmpBranchCode = 0;
                            repOpt.tmpVchSeriesGrpCode = 0;
                            repOpt.VchSeriesGrpName = "";
                            repOpt.tmpMastSeriesGrpCode = 0;
                            repOpt.MastSeriesGrpName = "";
                        }
                        else
                        {
                            repOpt.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.BRANCH_MAST); // MT_Branch
                            if (repOpt.tmpBranchCode != 0)
                            {
                                // Sync vchSeriesGrp and masterSeriesGrp from branch record
                                try
                                {
                                    // A found branch replaces the voucher series group, and when
                                    // master series groups are enabled also the master series
                                    // group, but only with non-zero codes. Any exception during
                                    // this lookup is caught, so the branch code stays set while
                                    // the group fields keep their earlier values.
                                    long vsg = MasterHelper.getVchSeriesGrpCodeForBranch(repOpt.tmpBranchCode);
                                    if (vsg != 0) { repOpt.tmpVchSeriesGrpCode = vsg; repOpt.VchSeriesGrpName = MasterHelper.masterCode2NameIfExist(vsg); }
                                    if (Controller.Constants.CompSettings.EnableMasterSeriesGroup)
                                    {
                                        long msg = MasterHelper.getMastSeriesGrpCodeForBranch(repOpt.tmpBranchCode);
                                        if (msg != 0) { repOpt.tmpMastSeriesGrpCode = msg; repOpt.MastSeriesGrpName = MasterHelper.masterCode2NameIfExist(msg); }
                                    }
                                }
                                catch { /* sync skipped if branch record unavailable at options-dialog time */ }
                            }
                        }
                        break;
                    case 292: // cb_MastSeriesGrpName
                        repOpt.MastSeriesGrpName = control.StringValue ?? "";
                        repOpt.tmpMastSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.MAST_SERIES_GRP_MAST); // MT_MastSeriesGrp
                        break;
                    case 254: // pn_DocFormt (No Formats Configured = none)
                        var docFormat = control.StringValue ?? "";
                        // The placeholder entry shown when no document formats exist is stored as
                        // an empty format name; any other text is stored as it is.
                        repOpt.DocFormatName = docFormat == "<<-No Formats Configured->>" ? "" : docFormat;
                        break;
                    case 608: // pn_RepFormt
                        repOpt.ReportFormatName = control.StringValue ?? "";
                        break;
                    case 616: // cmb_FormatName
                        repOpt.FormatType = control.IntValue;
                        break;
                    case 617: // cmb_BalType
                        repOpt.BalanceType = control.IntValue;
                        // Balance type 2 turns on tmpOpTrial, and an unset report date then
                        // defaults to the company's beginning date. An explicitly chosen RepDate
                        // is kept. Case 680 also writes tmpOpTrial, so the later control wins.
                        repOpt.tmpOpTrial = control.IntValue == 2; // Opening Trial
                        if (repOpt.tmpOpTrial && repOpt.RepDate == default)
                            repOpt.RepDate = Controller.Constants.CompSettings.BegDate;
                        break;

                    case 255: // pn_WinDrvName
                        repOpt.WinDrvName = control.StringValue ?? "";
                        break;
                    case 256: // pn_DosDrvName
                        repOpt.DosDrvName = control.StringValue ?? "";
                        break;
                    case 278: // pn_User
                        repOpt.UserName = control.StringValue ?? "";
                        break;
                    case 270: // cb_CurTran
                        repOpt.CurTran = control.StringValue ?? "";
                        break;
                    case 293: // cb_LedgerType
                        // These combos turn display text into numbers through helper lookups in
                        // the dialog and service classes; their results are stored without any
                        // check here.
                        repOpt.LedgerType = getLedgerTypeNo(control.StringValue);
                        break;
                    case 282: // cb_SummaryType
                        repOpt.SummaryType = OtherServices.getSummaryTypeStr2Num(control.StringValue);
                        break;
                    case 269: // cob_ShowCostMRP
                        repOpt.AccountInfoChoice = OtherServices.itemInfoNameToNumber(control.StringValue);
                        break;
                    case 258: // cb_IUT
                        repOpt.IUT = CommonFnc.iutStr2No(control.StringValue);
                        break;
                    case 259: // pn_passing
                        if (control.DropdownItemValues != null && control.DropdownItems != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.EntryStatus = control.DropdownItemValues[idx];
                        }
                        break;
                    case 300: // cmb_BatchStatus
                        if (control.DropdownItemValues != null && control.DropdownItems != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.BatchStatusFor = control.DropdownItemValues[idx];
                        }
                        break;
                    case 297: // pn_EntryStatus
                        if (control.DropdownItemValues != null && control.DropdownItems != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.BatchEntryStatus = control.DropdownItemValues[idx];
                        }
                        break;
                    case 272: // pn_VchType
                        if (control.DropdownItemValues != null && control.DropdownItems != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.tmpVchType = control.DropdownItemValues[idx];
                        }
                        break;
                    case 290: // pn_ShowPending
                        if (control.DropdownItemValues != null && control.DropdownItems != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.PendingDocChoice = control.DropdownItemValues[idx];
                        }
                        break;
                    case 277: // pn_GenralList / pn_VchRegister  (also syncs Int1/GenListPos from dropdown index)
                        // A null selection is stored as the literal all-entry text. For reports
                        // 321 and 322 the dropdown's parallel value also goes into Int2, in the
                        // same way as the other dropdown cases.
                        repOpt.tmpGeneralList = control.StringValue ?? "--All--";
                        // StkOutInReg ChoiceID / GST Value / Custom summary — use DropdownItemValues for DTO int
                        if (repOpt.RepID == 321 || repOpt.RepID == 322)
                        {
                            if (control.DropdownItemValues != null && control.DropdownItems != null)
                            {
                                int idx = control.DropdownItems.IndexOf(control.StringValue);
                                if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                    repOpt.Int2 = control.DropdownItemValues[idx];
                            }
                        }
                        // General list position from SelectedGeneralListPos (copied by SetGeneralListCol)
                        if (!string.IsNullOrEmpty(control.StringValue) && repOpt.GeneralListCol != null && repOpt.GeneralListCol.Count > 0)
                        {
                            // The 1-based position is set from the first source that applies. The
                            // chain picks a branch by its preconditions, not by success, so a
                            // non-empty GeneralListCol with no matching entry sets no position and
                            // does not try the dropdown. For example, a match at index 1 stores
                            // position 2 in both spellings of the field.
                            int listIdx = -1;
                            for (int gi = 0; gi < repOpt.GeneralListCol.Count; gi++)
                            {
                                if (repOpt.GeneralListCol[gi]?.ToString() == control.StringValue)
                                {
                                    listIdx = gi;
                                    break;
                                }
                            }
                            if (listIdx >= 0)
                            {
                                repOpt.tmpGeneralListPos = listIdx + 1; // 1-based
                                repOpt.tmpGenralListPos = listIdx + 1;
                            }
                        }
                        else if (control.DropdownItems != null && !string.IsNullOrEmpty(control.StringValue))
                        {
                            int dropIdx = control.DropdownItems.IndexOf(control.StringValue);
                            if (dropIdx >= 0)
                            {
                                repOpt.tmpGeneralListPos = dropIdx + 1; // 1-based
                                repOpt.tmpGenralListPos = dropIdx + 1;
                            }
                        }
                        else if (control.IntValue > 0)
                        {
                            repOpt.tmpGeneralListPos = control.IntValue;
                            repOpt.tmpGenralListPos = control.IntValue;
                        }
                        else if (control.DropdownItemValues != null && control.DropdownItems != null)
                        {
                            // Fallback: use DropdownItemValues to get DTO int via index
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            // This fallback runs only when the text is empty and IntValue is not
                            // positive. Because IndexOf of an empty or null text rarely matches,
                            // Int1 is usually left as it was.
                            if (idx >= 0 && idx < control.DropdownItemValues.Count)
                                repOpt.Int1 = control.DropdownItemValues[idx];
                        }
                        // For reports 63 and 80, Int1 becomes the 1-based dropdown position and
                        // replaces any Int1 written above or by earlier controls. The third
                        // dropdown item gives Int1 = 3.
                        if (repOpt.RepID == 63 || repOpt.RepID == 80 /* StPriceUpReg, StSalesValReg */)
                        {
                            // Int1 = pn_GenListPos ListIndex + 1 (only these RepIDs)
                            if (control.DropdownItems != null)
                            {
                                int comboIdx = control.DropdownItems.IndexOf(control.StringValue);
                                if (comboIdx >= 0)
                                {
                                    repOpt.Int1 = comboIdx + 1;
                                }
                            }
                        }
                        break;
                    case 336: // pn_GeneralList1 (ComboBox index-based)
                        repOpt.tmpGeneralList1 = control.StringValue ?? "";
                        // A positive numeric index wins. Otherwise the text is searched in
                        // GeneralList1Col by string form, and a match at index 0 stores position
                        // 1. No match leaves the previous position.
                        if (control.IntValue > 0)
                        {
                            repOpt.tmpGeneralList1Pos = control.IntValue;
                        }
                        else if (!string.IsNullOrEmpty(control.StringValue) && repOpt.GeneralList1Col != null)
                        {
                            int gl1Idx = repOpt.GeneralList1Col.FindIndex(x => x?.ToString() == control.StringValue);
                            if (gl1Idx >= 0)
                                repOpt.tmpGeneralList1Pos = gl1Idx + 1;
                        }
                        // VB Case 42: tmpGeneralList1 = pn_GeneralList1.Text (always string)
                        repOpt.tmpGeneralList1 = control.StringValue ?? "";
                        break;
                    case 337: // pn_GeneralList2 (ComboBox index-based)
                        // VB Case 43: tmpGeneralList2 = pn_GeneralList2.Text (string value from combo)
                        if (control.IntValue > 0)
                        {
                            repOpt.tmpGeneralList2Pos = control.IntValue;
                        }
                        else if (!string.IsNullOrEmpty(control.StringValue) && repOpt.GeneralList2Col != null)
                        {
                            // The second general list uses IndexOf, which depends on how the
                            // list's items compare with the string, whereas the first list
                            // compares each item's ToString().
                            int gl2Idx = repOpt.GeneralList2Col.IndexOf(control.StringValue);
                            if (gl2Idx >= 0)
                                repOpt.tmpGeneralList2Pos = gl2Idx + 1;
                        }
                        // VB Case 43: tmpGeneralList2 = pn_GeneralList2.Text (always string)
                        repOpt.tmpGeneralList2 = control.StringValue ?? "";
                        break;
                    case 279: // PDC Entry Type
                        repOpt.PDCEntryType = OtherServices.getPDCEntryTypeStr2No(control.StringValue);
                        // Choosing entry type 2 forces IncludeUnapprovedVch on. A visible check
                        // box for id 148 that comes later in the list would overwrite it with its
                        // own state.
                        if (repOpt.PDCEntryType == 2) // Outstanding
                            repOpt.IncludeUnapprovedVch = true;
                        break;
                    case 281: // pn_RefGrp
                        repOpt.RefGroup = control.StringValue ?? "";
                        // The two all-entries and an empty text mean no reference-group filter
                        // (code 0). Any other name is resolved and its long code is narrowed to
                        // int.
                        if (control.StringValue == "All (Sorted)" || control.StringValue == "All (Unsorted)"
                            || string.IsNullOrEmpty(control.StringValue))
                        {
                            repOpt.tmpRefGroupCode = 0;
                        }
                        else
                        {
                            long code = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.BILL_REFGRP_MAST); // MT_RG
                            repOpt.tmpRefGroupCode = (int)code;
                        }
                        break;
                    case 289: // cmb_ApprovalStatus combo
                        repOpt.strApprovalStatus = control.StringValue ?? "";
                        break;
                    case 626: // cmbSalesAppStatus (RTCC region type combo)
                        repOpt.strRegionType = control.StringValue ?? "";
                        break;
                    case 301: // pn_SpFile
                        repOpt.SpoolFile = control.StringValue ?? "";
                        break;
                    case 302: // pn_VchNo
                        repOpt.VchNo = control.StringValue ?? "";
                        // VB validateData Case "pn_VchNo" for cmd-only variant (RepID=142)
                        if (repOpt.tmpOrgRepID == 142 && !string.IsNullOrWhiteSpace(repOpt.VchNo) && repOpt.tmpVchSeriesCode > 0)
                        {
                            // For original report 142 with a series chosen, the voucher number
                            // must exist in that series. The lookup's outputs are used only for
                            // this check. A not-found result, or a date left at its minimum,
                            // rejects the number.
                            DateTime vchNoVchDate = default;
                            long vchNoVchCode = 0, vchNoBCode = 0;
                            int vchNoRecType = 0;
                            bool isFound = new InvoiceService().vchNoExistInSeries(
                                repOpt.tmpVchSeriesCode, repOpt.VchNo,
                                ref vchNoVchDate, ref vchNoVchCode,
                                ref vchNoBCode, 0, 0, ref vchNoRecType);
                            if (!isFound || vchNoVchDate <= DateTime.MinValue)
                            {
                                errMsg = "Invalid Voucher No.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        break;
                    case 305: // pn_OtherVchNo
                        repOpt.SecondVchNo = control.StringValue ?? "";
                        break;
                    case 306: // pn_Text1
                        repOpt.Text1 = control.StringValue ?? "";
                        break;
                    case 307: // pn_Text2
                        repOpt.Text2 = control.StringValue ?? "";
                        break;
                    case 308: // pn_Text3
                        repOpt.Text3 = control.StringValue ?? "";
                        break;
                    case 309: // op_Text4
                        repOpt.Text4 = control.StringValue ?? "";
                        break;
                    case 310: // pn_Text5
                        repOpt.Text5 = control.StringValue ?? "";
                        break;
                    case 311: // pn_Text6
                        repOpt.Text6 = control.StringValue ?? "";
                        break;
                    case 312: // pn_Text7
                        repOpt.Text7 = control.StringValue ?? "";
                        break;
                    case 313: // pn_Text8
                        repOpt.Text8 = control.StringValue ?? "";
                        break;
                    case 314: // pn_Text9
                        repOpt.Text9 = control.StringValue ?? "";
                        break;
                    case 315: // pn_Text10
                        repOpt.Text10 = control.StringValue ?? "";
                        break;
                    case 316: // pn_SignPlace
                        repOpt.SignPlace = control.StringValue ?? "";
                        break;
                    case 321: // pn_UnitText
                        repOpt.UnitText = control.StringValue ?? "";
                        break;
                    case 322: // pn_AltUnitText
                        repOpt.AltUnitText = control.StringValue ?? "";
                        break;
                    case 317: // pn_File1
                        repOpt.FilePath1 = control.StringValue ?? "";
                        break;
                    case 323: // pn_File2
                        repOpt.FilePath2 = control.StringValue ?? "";
                        break;
                    case 333: // pn_File3
                        repOpt.FilePath3 = control.StringValue ?? "";
                        break;
                    case 334: // pn_File4
                        repOpt.FilePath4 = control.StringValue ?? "";
                        break;
                    case 318: // pn_SearchStr
                        // Global search needs non-blank text. Only whitespace is rejected, and the
                        // text is stored without trimming.
                        if (string.IsNullOrWhiteSpace(control.StringValue))
                        {
                            errMsg = "Search String can not be blank";
                            failedIndex = i;
                            return false;
                        }
                        repOpt.GlobalSearchString = control.StringValue;
                        break;
                    case 319: // pn_ExportTemplateFilePath
                        repOpt.TemplateFilePath = control.StringValue ?? "";
                        break;
                    case 320: // pn_SpecialCharacter
                        repOpt.SpecialCharacter = control.StringValue ?? "";
                        break;
                    case 586: // cb_DigSigNo
                        // The search text is kept only when DigitalSignature is on, as set by case
                        // 585 if its control came earlier; otherwise it is stored empty.
                        repOpt.DigitalSignatureSearchText = repOpt.DigitalSignature ? (control.StringValue ?? "") : "";
                        break;

                    case 663: // pn_HSNCode
                        repOpt.HSNCode = control.StringValue ?? "";
                        break;

                    // ═══════ CHARACTER/CHOICE OPTIONS ═══════

                    case 351: // pn_Chs1 (Library="Choice")
                        if (string.IsNullOrWhiteSpace(control.StringValue))
                        {
                            errMsg = $"Option '{control.Label ?? "Choice 1"}' is blank!";
                            failedIndex = i;
                            return false;
                        }
                        {
                            string chRaw = control.StringValue ?? "";
                            string chsList = repOpt.tmpChsList ?? "";
                            // With a choice list of at least three characters and at least two
                            // dropdown entries, the stored letter comes from the list and not from
                            // the shown text. The second entry takes the list's third character,
                            // and any other position, including not found, takes its first. For
                            // example, the list ABab and the second entry give A.
                            if (chsList.Length >= 3 && control.DropdownItems != null && control.DropdownItems.Count >= 2)
                            {
                                int visIdx = control.DropdownItems.IndexOf(chRaw);
                                // For this exact choice list, the second entry stores B and every
                                // other position stores D. When the list is shorter or the
                                // dropdown is missing, the first letter of the shown text is
                                // stored in upper case instead.
                                if (chsList == "BDbd")
                                    repOpt.Chs1 = visIdx == 1 ? "B" : "D";
                                else
                                    repOpt.Chs1 = visIdx == 1 ? chsList[2].ToString().ToUpper() : chsList[0].ToString().ToUpper();
                            }
                            else
                                repOpt.Chs1 = chRaw.Length > 0 ? chRaw.Substring(0, 1).ToUpper() : "";
                        }
                        break;
                    case 352: // pn_Chs2 (Library="Choice")
                        if (string.IsNullOrWhiteSpace(control.StringValue))
                        {
                            errMsg = $"Option '{control.Label ?? "Choice 2"}' is blank!";
                            failedIndex = i;
                            return false;
                        }
                        // The whole text is stored in upper case, not just one letter as for the
                        // first choice.
                        repOpt.Chs2 = (control.StringValue ?? "").ToUpper();
                        break;
                    case 361: // pn_Chr1 (Library="Choice")
                        repOpt.Char1 = control.StringValue ?? "";
                        break;
                    case 627: // VB Case 28: cmb_VchPurcBillDate — VchPurcBillDateChs = "P"/"V"
                        if (string.IsNullOrWhiteSpace(control.StringValue))
                        {
                            errMsg = $"Option '{control.Label ?? "Voucher Bill Date"}' is blank!";
                            failedIndex = i;
                            return false;
                        }
                        string vchBillDateVal = control.StringValue ?? "";
                        // Text that contains a parenthesised P or starts with a capital P stores
                        // P; everything else, including lower-case text, stores V.
                        if (vchBillDateVal.Contains("(P)") || vchBillDateVal.StartsWith("P"))
                            repOpt.VchPurcBillDateChs = "P";
                        else
                            repOpt.VchPurcBillDateChs = "V";
                        break;

                    // ═══════ MASTER NAME SETTERS (binary named option groups) ═══════

                    case 659: // pn_RndOffDigit (RoundOffUptoAmt) — VB Case 29: validate when RepID=250/252
                        // The at-least-1 rule is applied only for report ids 250 and 252 or
                        // original id 250, on the truncated value, so 0.9 fails there. Other
                        // reports store any whole number.
                        if (repOpt.RepID == 250 || repOpt.RepID == 252 || repOpt.tmpOrgRepID == 250)
                        {
                            if ((int)control.DoubleValue < 1)
                            {
                                errMsg = "Please enter a valid digit.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        repOpt.RoundOffUptoAmt = (int)control.DoubleValue;
                        break;
                    case 680: // chk_PrintBalanceSummary → pn_InwardStock (Int2) int cast + Bool4 derivation
                        // The numeric choice is stored in Int2, and choice 1 also sets both
                        // tmpOpTrial and Bool4, replacing what cases 617 or 403 wrote if they ran
                        // earlier.
                        repOpt.Int2 = control.IntValue;
                        repOpt.tmpOpTrial = control.IntValue == 1;
                        repOpt.Bool4 = control.IntValue == 1;
                        break;
                    case 691: // cmb_TaxType → switch RepID
                        var taxTypeStr = control.StringValue ?? "Sales";
                        var incTaxbleExpIncomeCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 401); // chkIncludeExpenseInTaxbleAmt
                        // The tax type switches the report itself: RepID, Int1 and caption change
                        // together. The option-401 check box is shown or hidden and relabelled
                        // here, so whether it is mapped this pass depends on it coming after this
                        // control.
                        if (taxTypeStr == "Purchase")
                        {
                            repOpt.RepID = 3760;
                            repOpt.Int1 = 2;
                            repOpt.Caption = "Reconcile GST and Account (Purchase)";
                            if (incTaxbleExpIncomeCtrl != null)
                            {
                                incTaxbleExpIncomeCtrl.IsVisible = true;
                                incTaxbleExpIncomeCtrl.Label = "Include Expense in Taxable Amt. ?";
                            }
                        }
                        else if (taxTypeStr == "Acc. Vouchers")
                        {
                            repOpt.RepID = 3761;
                            repOpt.Int1 = 3;
                            repOpt.Caption = "Reconcile GST and Account (Acc. Vouchers)";
                            if (incTaxbleExpIncomeCtrl != null)
                                incTaxbleExpIncomeCtrl.IsVisible = false;
                        }
                        else
                        {
                            repOpt.RepID = 3759;
                            repOpt.Int1 = 1;
                            repOpt.Caption = "Reconcile GST and Account (Sales)";
                            if (incTaxbleExpIncomeCtrl != null)
                            {
                                incTaxbleExpIncomeCtrl.IsVisible = true;
                                incTaxbleExpIncomeCtrl.Label = "Include Income in Taxable Amt. ?";
                            }
                        }
                        break;
                    case 692: // pn_Option (ItemRange combo)
                        // Four related controls are looked up by id, and their visibility and
                        // labels are changed to match the chosen item range. As in case 691,
                        // changing visibility here affects only those controls that come later in
                        // the list.
                        var itemRangeCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
                        var chkIncremental = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 400);
                        var chkIncChildItems = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 119);
                        var showAlsoChildItems = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                        var itemRangeStr = control.StringValue ?? "All Items";
                        if (itemRangeStr == "Item Group")
                        {
                            // An item group range retypes master two to item groups with record
                            // type 4 and points the name control at that type, so case 252
                            // resolves the name as a group if it comes later.
                            repOpt.ItemRange = 2;
                            repOpt.tmpMasterType2 = MasterConstants.IGRP_MAST; // MT_IGRP
                            repOpt.tmpRecType2 = 4; // RT_IGRP
                            repOpt.strMasterName2 = "Select Item Group";
                            if (itemRangeCtrl != null)
                            {
                                itemRangeCtrl.IsVisible = true;
                                itemRangeCtrl.Label = "Select Item Group";
                                itemRangeCtrl.MasterType = MasterConstants.IGRP_MAST;
                                itemRangeCtrl.RecType = 4;
                            }
                            if (chkIncremental != null) chkIncremental.IsVisible = true;
                            if (chkIncChildItems != null) chkIncChildItems.IsVisible = true;
                        }
                        else if (itemRangeStr == "One Item")
                        {
                            repOpt.ItemRange = 3;
                            repOpt.tmpMasterType2 = MasterConstants.ITEM_MAST; // MT_ITEM
                            repOpt.tmpRecType2 = 3; // RT_ITEM
                            repOpt.strMasterName2 = "Select Item";
                            if (itemRangeCtrl != null)
                            {
                                itemRangeCtrl.IsVisible = true;
                                itemRangeCtrl.Label = "Select Item";
                                itemRangeCtrl.MasterType = MasterConstants.ITEM_MAST;
                                itemRangeCtrl.RecType = 3;
                            }
                            // A single-item range turns off Bool1 and the first include flag,
                            // clears master one, and hides the controls that make no sense for one
                            // item.
                            repOpt.Bool1 = false;
                            repOpt.IncludeMaster1 = false;
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                            if (chkIncremental != null)
                            {
                                chkIncremental.IsVisible = false;
                            }
                            if (chkIncChildItems != null)
                            {
                                chkIncChildItems.IsVisible = false;
                            }
                            if (showAlsoChildItems != null)
                            {
                                showAlsoChildItems.IsVisible = false;
                            }
                        }
                        else // All Items
                        {
                            // All items clears the master-two selection and hides its name
                            // control, while keeping it typed as an item group so it is ready if
                            // the range changes back.
                            repOpt.ItemRange = 1;
                            repOpt.tmpMasterType2 = MasterConstants.IGRP_MAST; // MT_IGRP
                            repOpt.tmpRecType2 = 4; // RT_IGRP
                            repOpt.strMasterName2 = "Select Item Group";
                            repOpt.MasterName2 = "";
                            repOpt.tmpMasterCode2 = 0;
                            if (itemRangeCtrl != null)
                                itemRangeCtrl.IsVisible = false;
                            if (chkIncremental != null)
                                chkIncremental.IsVisible = true;
                            if (chkIncChildItems != null)
                                chkIncChildItems.IsVisible = true;
                        }
                        break;
                    case 551: // pn_AccRange → IR_Ind
                        repOpt.AccRange = control.IntValue;
                        // Range 4 means a list of selected accounts. The dialog's current
                        // selection is copied into a new list only when it is non-empty; otherwise
                        // any previous list on the DTO stays.
                        if (control.IntValue == 4 && _selectedAccCodes.Count > 0)
                            repOpt.AccRangeSelectedCol = new System.Collections.Generic.List<long>(_selectedAccCodes);
                        break;
                    case 553: // pn_ItemRange → IR_Ind
                        // Int1 mirrors the item range for all reports except 1609, 1610, 1612,
                        // 1620 and 1251, which read ItemRange directly. Case 551 and case 692 also
                        // write ItemRange, so the later control wins.
                        repOpt.ItemRange = control.IntValue;
                        // StockStatement (1610) = ItemRange (All/IG/One); SI model layer also wants Int1.
                        // StockSummary (1609/1612), FinanceCostPer (1251), StockMonthWise (1620) = ItemRange (swData includes "All").
                        if (repOpt.RepID != 1610 && repOpt.RepID != 1609 && repOpt.RepID != 1612 && repOpt.RepID != 1620 && repOpt.RepID != 1251)
                            repOpt.Int1 = repOpt.ItemRange;
                        break;
                    case 555: // pn_MasterRange → MasterRange (ItemAccLedger 1101/1102); VB Dimension + case 21 copy repOption.MasterRange
                        repOpt.MCRange = control.IntValue;
                        // ItemAccLedger: a chosen name switches to "As per Master Control" (1)
                        if (repOpt.RepID == 1101 || repOpt.RepID == 1102)
                        {
                            // For the item-account ledgers (1101 and 1102), a typed name forces
                            // MCRange to 1 and fills master two with the resolved code. The lookup
                            // here uses masterName2Code rather than the IfExist variant, and its
                            // result is not checked.
                            if (!string.IsNullOrEmpty(control.StringValue))
                            {
                                repOpt.MCRange = 1; // As per Master Control
                                repOpt.MasterName2 = control.StringValue;
                                repOpt.tmpMasterCode2 = CommonFnc.masterName2Code(control.StringValue, MasterConstants.MC_MAST);
                                repOpt.tmpMasterType2 = MasterConstants.MC_MAST;
                                repOpt.tmpRecType2 = 10; // RT_POS
                            }
                        }
                        break;
                    case 557: // pn_CCRange
                        // Reports 152 and 155 take the numeric index and default to 1 when it is
                        // not positive; all others convert the range text through
                        // name2MasterRange.
                        if (repOpt.RepID == 152 || repOpt.RepID == 155) // PendingDocs / GenerateDocuments
                            repOpt.CCRange = control.IntValue > 0 ? control.IntValue : 1;
                        else
                            repOpt.CCRange = OtherServices.name2MasterRange(control.StringValue ?? "");
                        break;
                    case 576: // pn_EmpRange (Employee List, Pay Roll, DebitCreditNoteRegister 284, AppointmentLetter 5702-04)
                        repOpt.EmpRange = OtherServices.name2MasterRange(control.StringValue ?? "");
                        break;
                    case 620: // pn_BrkrRange (OrdinaryRep BrokerAccLedgerPD)
                        repOpt.BrokerRange = OtherServices.name2MasterRange(control.StringValue ?? "");
                        break;
                    case 559: // pn_AccName
                        repOpt.AccName = control.StringValue ?? "";
                        if (repOpt.RepID is 3856 or 3857 or 3999 or 1251 or 150 or 156) // OrdinaryRep: PDC(3856), Approvals(3857), ItemWiseSaleError(3999), FinanceCostSummary(1251), AccountPL(150), DayBook(156)
                            repOpt.tmpAccCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.ACC_MAST); // MT_Acc
                        // The account code is resolved only for the listed report ids. For report
                        // 156 with range 1, a code that is still 0, including a stale 0 from
                        // before, rejects the name.
                        if (repOpt.RepID == 156 && repOpt.AccRange == 1 && repOpt.tmpAccCode == 0)
                        {
                            errMsg = "Invalid Account Name.";
                            failedIndex = i;
                            return false;
                        }
                        break;
                    case 560: // pn_AGRPName
                        repOpt.AGRPName = control.StringValue ?? "";
                        if (repOpt.RepID is 3856 or 3857 or 1251 or 150 or 156) // OrdinaryRep: PDC(3856), Approvals(3857), FinanceCostSummary(1251), AccountPL(150), DayBook(156)
                            repOpt.tmpAGRPCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.AGRP_MAST); // MT_AccGrp
                        // The group name follows the same rule as the account name, and range 2 of
                        // report 156 needs a resolved group code.
                        if (repOpt.RepID == 156 && repOpt.AccRange == 2 && repOpt.tmpAGRPCode == 0)
                        {
                            errMsg = "Invalid Account Group Name.";
                            failedIndex = i;
                            return false;
                        }
                        break;
                    case 561: // pn_ItemName
                        // The item and item-group codes are resolved only for the statement
                        // reports listed. Each code is kept only when ItemRange selects that kind
                        // (1 for item, 2 for group), and is reset to 0 otherwise.
                        repOpt.ItemName = control.StringValue ?? "";
                        if (repOpt.RepID is 1610 or 1609 or 1612 or 1620 or 1251) // StatementReports, FinanceCostPer
                            repOpt.tmpItemCode = (repOpt.ItemRange == 1 && control.IsVisible)
                                ? MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.ITEM_MAST) : 0; // MT_Item
                        break;
                    case 562: // pn_IGRPName
                        repOpt.IGRPName = control.StringValue ?? "";
                        if (repOpt.RepID is 1610 or 1609 or 1612 or 1620 or 1251) // StatementReports, FinanceCostPer
                            repOpt.tmpIGRPCode = (repOpt.ItemRange == 2 && control.IsVisible)
                                ? MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.IGRP_MAST) : 0; // MT_ItemGrp
                        break;
                    case 563: // pn_MasterName  (If MCRange==2 the group name is resolved, else the master name)
                        if (!control.IsVisible)
                        {
                            repOpt.tmpMasterCode2 = 0; repOpt.tmpMasterType2 = 0; repOpt.tmpRecType2 = 0;
                            repOpt.MasterName2 = ""; repOpt.MCName = ""; repOpt.MCGRPName = "";
                            break;
                        }
                        // A shown name field must not be blank. MCRange, set by case 555 if it
                        // came earlier, decides whether the text is searched as a group (2) or as
                        // a single master. Only a non-zero code updates MasterName2 and its code,
                        // so an unknown name keeps the old code.
                        if (string.IsNullOrWhiteSpace(control.StringValue))
                        {
                            errMsg = "Warehouse name cannot be blank.";
                            failedIndex = i;
                            return false;
                        }
                        if (repOpt.MCRange == 2)
                        {
                            repOpt.MCGRPName = control.StringValue ?? "";
                            if (!string.IsNullOrEmpty(control.StringValue))
                            {
                                long code6b = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.MCGRP_MAST); // MT_PlaceGrp
                                if (code6b != 0)
                                {
                                    repOpt.MasterName2 = control.StringValue;
                                    repOpt.tmpMasterCode2 = code6b;
                                }
                            }
                        }
                        else
                        {
                            repOpt.MCName = control.StringValue ?? "";
                            if (!string.IsNullOrEmpty(control.StringValue))
                            {
                                long code6b = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.MC_MAST); // MT_Place
                                if (code6b != 0)
                                {
                                    repOpt.MasterName2 = control.StringValue;
                                    repOpt.tmpMasterCode2 = code6b;
                                }
                            }
                        }
                        break;
                    case 564: // pn_MasterGrpName  (VB: resolve grp code always; master code set separately if needed)
                        repOpt.MCGRPName = control.StringValue ?? "";
                        // The group name always goes into the code slot of master two; the
                        // all-entry or an empty text resets that code to 0.
                        if (!string.IsNullOrEmpty(control.StringValue) && control.StringValue != "<<-ALL->>")
                        {
                            long code6c = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.MCGRP_MAST); // MT_PlaceGrp
                            repOpt.tmpMasterCode2 = code6c;
                        }
                        else
                        {
                            repOpt.tmpMasterCode2 = 0;
                        }
                        break;
                    case 660: // pn_SchemeName → tmpSchemeCode
                        // A scheme must resolve, and for report 1251 its type must also be one
                        // that the scheme report can render; the name and code are stored before
                        // that second check.
                        long schemeCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.SCHEME_MAST); // MT_Scheme
                        if (schemeCode == 0)
                        {
                            errMsg = "Please Select a valid Scheme Name";
                            failedIndex = i;
                            return false;
                        }
                        repOpt.SchemeName = control.StringValue ?? "";
                        repOpt.tmpSchemeCode = schemeCode;
                        if (repOpt.RepID == 1251 && !SchemeMastService.isRenderableInSchemeReport(SchemeMastService.schemeCode2Type(schemeCode)))
                        {
                            errMsg = "The Report cannot be generated for this Scheme";
                            failedIndex = i;
                            return false;
                        }
                        break;
                    case 565: // pn_CCName
                        // The cost-centre code is resolved only for a non-empty name, so an empty
                        // name keeps the old code. For report 157 in single-centre range (CCRange
                        // 1), the name is resolved again, and an empty or unknown name resets the
                        // code and fails.
                        repOpt.CCName = control.StringValue ?? "";
                        if (!string.IsNullOrEmpty(repOpt.CCName))
                            repOpt.tmpCCCode = MasterHelper.MasterName2CodeIfExist(repOpt.CCName, MasterConstants.CC_MAST); // MT_CC
                        if (repOpt.RepID == 157 && repOpt.CCRange == 1) // cc_Ind
                        {
                            if ((CommonFunctions.BlankStr(repOpt.CCName) ? 0L : MasterHelper.MasterName2CodeIfExist(repOpt.CCName, MasterConstants.CC_MAST)) == 0)
                            {
                                repOpt.tmpCCCode = 0;
                                errMsg = "Invalid Cost Centre Name.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        break;
                    case 566: // pn_CCGRPName
                        // Cost-centre groups follow the same pattern, with range 2 of report 157
                        // requiring a name that resolves.
                        repOpt.CCGRPName = control.StringValue ?? "";
                        if (!string.IsNullOrEmpty(repOpt.CCGRPName))
                            repOpt.tmpCCGRPCode = MasterHelper.MasterName2CodeIfExist(repOpt.CCGRPName, MasterConstants.CCGRP_MAST); // MT_CCGrp
                        if (repOpt.RepID == 157 && repOpt.CCRange == 2) // cc_AccGrp
                        {
                            if ((CommonFunctions.BlankStr(repOpt.CCGRPName) ? 0L : MasterHelper.MasterName2CodeIfExist(repOpt.CCGRPName, MasterConstants.CCGRP_MAST)) == 0)
                            {
                                repOpt.tmpCCGRPCode = 0;
                                errMsg = "Invalid Cost Centre Group Name.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        break;
                    case 577: // pn_EmpName (SetEmployeeList; RepID 383 / pos 89) — no tmpEmpCode in VB
                        repOpt.EmpName = control.StringValue ?? "";
                        break;
                    case 578: // pn_EGRPName (SetEmployeeList; RepID 383 / pos 90) — no tmpEGRPCode in VB
                        repOpt.EGRPName = control.StringValue ?? "";
                        break;
                    case 567: // pn_UnitName
                        repOpt.UnitName = control.StringValue ?? "";
                        break;
                    case 572: // pn_BrokerName (Broker, MasterControl=19)
                        repOpt.BrokerName = control.StringValue ?? "";
                        if (!string.IsNullOrEmpty(control.StringValue))
                        {
                            // The broker's code is stored in the master-three code slot, which
                            // cases 260 and 272 also write, so the last of them to run decides
                            // tmpMasterCode3.
                            long brCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.BROKER_MAST); // MT_Master
                            repOpt.tmpMasterCode3 = brCode;
                        }
                        else
                        {
                            repOpt.tmpMasterCode3 = 0;
                        }
                        break;
                    case 622: // pn_ReturnType (GSTReturnData/GSTR3BData/GSTR3BSummary/GSTHSNWise)
                    case 623: // pn_GSTRType (GSTR2Data)
                        // Both GST return ids share one check: a selection is required, and the
                        // text is stored as the category.
                        if (string.IsNullOrWhiteSpace(control.StringValue))
                        {
                            errMsg = "Please Select GST Return Category.";
                            failedIndex = i;
                            return false;
                        }
                        repOpt.GSTReturnCategory = control.StringValue;
                        break;
                    case 671: // Quotation Type (Pending Sales/Purchase Quotations)
                        if (control.IntValue >= 1)
                        {
                            // Choice 2 selects voucher type 27 and any other positive choice
                            // selects 26. The value also becomes the voucher type and sub-id.
                            // Report 1612 also gets Int2 and both titles set, while other reports
                            // get a Pending caption.
                            repOpt.QuotationType = control.IntValue == 2 ? 27 : 26;
                            repOpt.tmpVchType = repOpt.QuotationType;
                            repOpt.RepSubID = repOpt.QuotationType;
                            if (repOpt.RepID == 1612 || repOpt.tmpOrgRepID == 1612) // QuotationStatus
                            {
                                repOpt.Int2 = repOpt.QuotationType;
                                string qTitle = repOpt.QuotationType == 26 ? "Sales Quotation" : "Purchase Quotation";
                                repOpt.Caption = qTitle;
                                repOpt.RepTitle = qTitle;
                            }
                            else
                            {
                                string qCap = repOpt.QuotationType == 26 ? "Sales" : "Purchase";
                                repOpt.Caption = "Pending " + qCap + " Quotations";
                            }
                        }
                        break;
                    case 672: // PO Type (PendingPO)
                        if (control.IntValue >= 1)
                        {
                            repOpt.POType = control.IntValue == 2 ? 2 : 1;
                            repOpt.tmpPOType = repOpt.POType;
                            string noun = GetPendingReportNoun(repOpt);
                            // The zero-balance prompt text is rebuilt from the purchase-order
                            // type, parties for type 2 and items otherwise, using the noun that
                            // GetPendingReportNoun returns for this DTO.
                            repOpt.strIncludeZero = repOpt.POType == 2 ? "Show Parties with Zero " + noun + " ?" : "Show Items with Zero " + noun + " ?";
                        }
                        break;
                    case 673: // HSN/SAC Range (PendingHSN)
                        // The HSN range fills both the primary and the general master range. The
                        // report range in the next case fills the secondary range and Int1.
                        repOpt.PrimaryMasterRange = control.IntValue;
                        repOpt.MasterRange = control.IntValue;
                        break;
                    case 674: // Report Range (PendingHSN)
                        repOpt.SecondaryMasterRange = control.IntValue;
                        repOpt.Int1 = control.IntValue;
                        break;
                    case 675: // cb_DefVch (PendingHSN "Show Deficiency") — VB cmd_OK: tmpOrgRptChs.Bool1 = cb_DefVch.Checked
                        // The deficiency flag is mirrored into Bool1, overriding any earlier Bool1
                        // write from case 400 or 692.
                        repOpt.ShowDeficiency = control.BoolValue;
                        repOpt.Bool1 = control.BoolValue;
                        break;
                    case 676: // Order Type (PendingOrders)
                        if (control.IntValue >= 1)
                        {
                            // Choice 2 maps to order type 13 and anything else to 12. Report 1609
                            // then uses this value in Int2 and its titles, while other reports get
                            // a Pending caption.
                            repOpt.OrderType = control.IntValue == 2 ? 13 : 12;
                            repOpt.tmpVchType = repOpt.OrderType;
                            repOpt.RepSubID = repOpt.OrderType;
                            if (repOpt.RepID == 1609 || repOpt.tmpOrgRepID == 1609) // PendingPurcSaleOrders
                            {
                                repOpt.Int2 = repOpt.OrderType;
                                string orderTitle = repOpt.OrderType == 12 ? "Sales Orders" : "Purchase Orders";
                                repOpt.Caption = orderTitle;
                                repOpt.RepTitle = orderTitle;
                            }
                            else
                            {
                                string ordCap = repOpt.OrderType == 12 ? "Sales" : "Purchase";
                                repOpt.Caption = "Pending " + ordCap + " Orders";
                            }
                        }
                        break;
                    case 677: // Challan Type (PendingChallanReport)
                        if (control.IntValue >= 1)
                        {
                            // Choices 2, 3 and 4 map to challan types 2, 3 and 10, and any other
                            // positive choice to 9. For report 1610 the voucher type and sub-id
                            // are then replaced: types 2 and 3 use 4, types 10 and 9 use 11. For
                            // example, choice 4 gives challan 10, voucher type 11 and a
                            // return-challan title.
                            if (control.IntValue == 2) repOpt.ChallanType = 2;
                            else if (control.IntValue == 3) repOpt.ChallanType = 3;
                            else if (control.IntValue == 4) repOpt.ChallanType = 10;
                            else repOpt.ChallanType = 9;
                            repOpt.tmpVchType = repOpt.ChallanType;
                            repOpt.RepSubID = repOpt.ChallanType;
                            if (repOpt.RepID == 1610 || repOpt.tmpOrgRepID == 1610) // PendingInvoiceChallan
                            {
                                int vType;
                                string invChallanTitle;
                                switch (repOpt.ChallanType)
                                {
                                    case 2: vType = 4; invChallanTitle = "Purchase Challan"; break;
                                    case 3: vType = 4; invChallanTitle = "Sale Return Challan"; break;
                                    case 10: vType = 11; invChallanTitle = "Purchase Return Challan"; break;
                                    default: vType = 11; invChallanTitle = "Sales Challan"; break;
                                }
                                repOpt.Int2 = repOpt.ChallanType;
                                repOpt.tmpVchType = vType;
                                repOpt.RepSubID = vType;
                                repOpt.Caption = invChallanTitle;
                                repOpt.RepTitle = invChallanTitle;
                            }
                            else
                            {
                                string chalCap;
                                switch (repOpt.ChallanType)
                                {
                                    case 2: chalCap = "Purchase"; break;
                                    case 3: chalCap = "Sales Return"; break;
                                    case 10: chalCap = "Purchase Return"; break;
                                    default: chalCap = "Sales"; break;
                                }
                                repOpt.Caption = "Pending " + chalCap + " Challans";
                            }
                        }
                        break;
                    case 700: // pn_CA1Name (CustomAction1)
                    {
                        // The first custom action takes the parallel dropdown value, or the
                        // 1-based position when no value list exists. An unknown text leaves
                        // CustomAction1Value unchanged before the report-specific mappings below
                        // read it.
                        int ca1Idx = control.DropdownItems?.IndexOf(control.StringValue) ?? -1;
                        if (ca1Idx >= 0 && control.DropdownItemValues != null && ca1Idx < control.DropdownItemValues.Count)
                            repOpt.CustomAction1Value = control.DropdownItemValues[ca1Idx];
                        else if (ca1Idx >= 0)
                            repOpt.CustomAction1Value = ca1Idx + 1; // 1-based fallback
                        // ConvertNGToJsonCtrl common mappings
                        if (repOpt.RepID == 213 || repOpt.RepID == 215 || repOpt.RepID == 201 || repOpt.RepID == 203 || repOpt.RepID == 216 || repOpt.RepID == 217)
                        {
                            // For these account-book style reports, action 1, 2 and 3 become
                            // AccRange 1, 2, 3 directly and Int1 2, 3, 1 in that rotated order.
                            // Values outside 1 to 3 change AccRange but leave Int1 as it was.
                            repOpt.AccRange = repOpt.CustomAction1Value; // AccBook 1|2|3 direct
                            // Int1 for AccAgeing / BillsRecPay / Ageing
                            if (repOpt.CustomAction1Value == 1) repOpt.Int1 = 2;
                            else if (repOpt.CustomAction1Value == 2) repOpt.Int1 = 3;
                            else if (repOpt.CustomAction1Value == 3) repOpt.Int1 = 1;
                        }
                        if (repOpt.RepID == 3856 || repOpt.RepID == 3857) // PDC / Approvals
                            repOpt.Int1 = repOpt.CustomAction1Value;
                        if (repOpt.RepID == 354) // LevelWiseAccountReports
                            repOpt.Int1 = repOpt.CustomAction1Value;
                        if (repOpt.RepID == 3999) // ItemWiseSalesError — Int3 = CA1 value (5 or 6)
                            repOpt.Int3 = repOpt.CustomAction1Value;
                        if (repOpt.RepID == 1157) // StockInventoryYearly
                            repOpt.Int2 = repOpt.CustomAction1Value;
                        if (repOpt.RepID == 1156 || repOpt.RepID == 1158) // TDSSummary / TDS194Q
                        {
                            repOpt.Int1 = repOpt.CustomAction1Value;
                            // The TDS reports also copy the third custom action into Int3, as it
                            // stands when this control is reached, so a later mapping of that
                            // action is not reflected here.
                            repOpt.Int3 = repOpt.CustomAction3Value;
                        }
                        if (repOpt.RepID == 1480 || repOpt.RepID == 1481) // ReconVchVAT/ReconVchWiseVAT
                        {
                            // For reports 1480 and 1481, action 4 switches to the account-voucher
                            // cursor with voucher type and Int1 cleared. Otherwise action 3
                            // selects voucher type 2 with a Purchase caption, and any other action
                            // selects 9 with a Sales caption.
                            if (repOpt.CustomAction1Value == 4) // Acc. Vouchers
                            {
                                repOpt.CsrName = "CSR_InvalidTaxRateAccVch";
                                repOpt.tmpVchType = 0;
                                repOpt.Int1 = 0;
                                repOpt.Caption = "Invalid Tax Rate in Acc. Vouchers";
                            }
                            else
                            {
                                repOpt.CsrName = "CSR_ReconVchWiseVAT";
                                repOpt.tmpVchType = repOpt.CustomAction1Value == 3 ? 2 : 9;
                                string gstOrdCap = repOpt.CustomAction1Value == 3 ? "Purchase" : "Sales";
                                repOpt.Caption = $"Invalid Tax Rate in {gstOrdCap} Vouchers";
                            }
                        }
                        break;
                    }
                    case 701: // pn_CA2Name (CustomAction2)
                    {
                        int ca2Idx = control.DropdownItems?.IndexOf(control.StringValue) ?? -1;
                        if (ca2Idx >= 0 && control.DropdownItemValues != null && ca2Idx < control.DropdownItemValues.Count)
                            repOpt.CustomAction2Value = control.DropdownItemValues[ca2Idx];
                        else if (ca2Idx >= 0)
                            repOpt.CustomAction2Value = ca2Idx + 1; // 1-based fallback
                        else if (control.IsVisible)
                        {
                            // Visible with no match: InvoiceStatusReport requires option (else returns empty filter).
                            if (repOpt.RepID == 142 || repOpt.tmpOrgRepID == 142)
                            {
                                errMsg = $"\"{control.Label}\" cannot be empty.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        if (repOpt.RepID == 1480 || repOpt.RepID == 1481)
                        {
                            // Int1 is derived by subtracting 3 from the second action, so 4 gives
                            // 1 and 5 gives 2; this happens only when the first action is not the
                            // account-voucher choice 4.
                            if (repOpt.CustomAction1Value != 4) // not Acc. Vouchers
                                repOpt.Int1 = repOpt.CustomAction2Value - 3; // TransStatus: 1=All,2=Pending
                        }
                        if (repOpt.RepID == 1157) // StockInventoryYearly
                            repOpt.Int3 = repOpt.CustomAction2Value;
                        if (repOpt.RepID == 1156 || repOpt.RepID == 1158) // TDS
                        {
                            repOpt.Int2 = repOpt.CustomAction2Value;
                            // The TDS title uses the company's TDS caption, or the literal TDS
                            // when none is set, followed by a pending-references suffix for Int2 =
                            // 2 and an all-references suffix otherwise.
                            string tdsTitle = (Controller.Constants.CompSettings.TDSCaption ?? "TDS") + (repOpt.Int2 == 2 ? " Details (Pending References)" : " Details (All References)");
                            repOpt.RepTitle = tdsTitle;
                            repOpt.Caption = tdsTitle;
                        }
                        break;
                    }
                    case 569: // pn_STName / lbl_STName
                        repOpt.STName = control.StringValue ?? "";
                        // The error label reads Purchase Type when the prompt text contains
                        // Purchase, otherwise Sale Type; it affects only the message.
                        string stLabel = (!string.IsNullOrEmpty(repOpt.strSTName) && repOpt.strSTName.Contains("Purchase"))
                            ? "Purchase Type" : "Sale Type";
                        if (!string.IsNullOrEmpty(control.StringValue))
                        {
                            // A typed name resolves under tmpMasterType1, or type 13 when that is
                            // not positive, and must exist. A blank name is refused only when the
                            // second custom action is 1 and the field is shown, otherwise it
                            // clears the code.
                            int stMasterType = repOpt.tmpMasterType1 > 0 ? repOpt.tmpMasterType1 : 13; // MT_SaleType default
                            long stCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, stMasterType);
                            if (stCode != 0)
                                repOpt.tmpMasterCode1 = stCode;
                            else
                            {
                                errMsg = $"Invalid {stLabel} Name.";
                                failedIndex = i;
                                return false;
                            }
                        }
                        else
                        {
                            // A blank name is refused only while the range asks for one sale type
                            // by name (CA2 = 1) and the field is shown
                            if (repOpt.CustomAction2Value == 1 && control.IsVisible)
                            {
                                errMsg = $"Invalid {stLabel} Name.";
                                failedIndex = i;
                                return false;
                            }
                            repOpt.tmpMasterCode1 = 0;
                        }
                        break;
                    case 583: // pn_ItemCategoryName (ProductionRep / MeltingReport)
                        // The all-entry and an empty text both mean every category: the code is 0
                        // and the stored name is the all-entry text. Any other name stores
                        // whatever code the lookup returns, including 0.
                        if (control.StringValue == "<<-ALL->>" || string.IsNullOrEmpty(control.StringValue))
                        {
                            repOpt.tmpItemCategoryCode = 0;
                            repOpt.strItemCategoryName = "<<-ALL->>";
                        }
                        else
                        {
                            repOpt.strItemCategoryName = control.StringValue;
                            repOpt.tmpItemCategoryCode = MasterHelper.MasterName2CodeIfExist(control.StringValue, MasterConstants.ITEM_CATEGORY_MAST); // MT_ItemCategory
                        }
                        break;

                    // ═══════ ALL OTHER OPTIONS (via reflection) ═══════
                    default:
                        // Ids with no explicit case are copied by copyValueUsingReflection, which
                        // receives the control and the DTO.
                        copyValueUsingReflection(control, repOpt);
                        break;
                }
            }
            catch (Exception)
            {
                // Silently skip mapping failures
            }
        }

        // Post-VB: Sync sub-group values after mapping all controls
        if (repOpt.RepID == 3749) // TrialBalance (1750)
        {
            // Report 3749 takes Int1 from MCRange and maps ItemRange 3 to MasterRange 1, keeping
            // other ranges as they are; for example ItemRange 2 gives MasterRange 2.
            repOpt.Int1 = repOpt.MCRange;
            repOpt.MasterRange = (repOpt.ItemRange == 3) ? 1 : repOpt.ItemRange;
        }
        if (repOpt.RepID == 1475) // AccBook: MasterRange = ItemRange (grp selection)
        {
            repOpt.Int1 = repOpt.ItemRange;
            repOpt.MasterRange = repOpt.ItemRange;
        }
        if (repOpt.RepID == 3404) // AccStRep: Int1 = ItemRange, Int2 = 1 for MCRange 1, 2 for MCRange 3
        {
            repOpt.Int1 = repOpt.ItemRange;
            // Report 3404 sets Int2 to 1 for MCRange 1 and to 2 for MCRange 3; any other MCRange
            // leaves Int2 as it was.
            if (repOpt.MCRange == 1) repOpt.Int2 = 1;
            else if (repOpt.MCRange == 3) repOpt.Int2 = 2;
        }
        // For report 3661 a positive first custom action becomes the general-list position.
        if (repOpt.RepID == 3661 && repOpt.CustomAction1Value > 0) // BoardMeeting BookPos
            repOpt.tmpGenralListPos = repOpt.CustomAction1Value;
        if (repOpt.RepID == 1103 || repOpt.RepID == 1104) // ItemLevelAccLedger (Batch) / BatchLevelAccLedger (Summary)
        {
            // Reports 1103 and 1104 switch between each other on the first custom action: 1 picks
            // 1103 with its cursor, and any other positive value picks 1104. A value of 0 keeps
            // the current report and leaves Int1 and MasterRange untouched.
            int catBatchVal = repOpt.CustomAction1Value;
            if (catBatchVal > 0)
            {
                repOpt.Int1 = repOpt.ItemRange;
                repOpt.MasterRange = catBatchVal;
                if (catBatchVal == 1) { repOpt.RepID = 1103; repOpt.CsrName = "CSR_OnAccBatch"; }
                else { repOpt.RepID = 1104; repOpt.CsrName = "CSR_OnAccBatchSum"; }
            }
        }

        // Dynamic format switching at OK time for pending reports
        if (repOpt != null && _viewModel?.OptionControls?.Any(c => c.OptionId == 673) == true)
        {
            // When an HSN-range control exists, visible or not, the view model first syncs its
            // pending-report ranges, and then the format is switched using the now-final
            // MasterRange. That is why this runs after the loop and not inside case 673.
            _viewModel.syncPendingReportMasterRanges();
            applyPendingReportFormatSwitching(repOpt, repOpt.MasterRange);
        }
        // StoredFormatOptions: route by FormatType (cmb_FormatName) in copyData.
        if (repOpt != null && _viewModel?.RepOpt?.StoredFormatOptions != null && _viewModel.RepOpt.StoredFormatOptions.Count > 0
            && _viewModel.OptionControls?.Any(c => c.OptionId == 616) == true && repOpt.FormatType > 0)
        {
            // A stored format whose FormatChoice matches FormatType replaces the cursor, report id
            // and list-view settings. No match leaves the report as mapped.
            var matchingFormat = _viewModel.RepOpt.StoredFormatOptions.FirstOrDefault(f => f.FormatChoice == repOpt.FormatType);
            if (matchingFormat != null)
            {
                repOpt.CsrName = matchingFormat.CsrName;
                repOpt.RepID = matchingFormat.RepID;
                repOpt.lvwAllowSorting = matchingFormat.AllowSorting;
                repOpt.ShowOnLV = matchingFormat.ShowOnLV;
                bool keepBool4 = repOpt.Bool4;
                int keepInt3 = repOpt.Int3;
                // The check runs after RepID has been replaced, so it tests the matched format's
                // id. For ids 4 and 5, Bool4 and Int3 are saved before InitializeOptions and put
                // back after it, so the user's previous-year choice survives.
                bool preserveGstChoiceState = repOpt.RepID == 5 || repOpt.RepID == 4;
                matchingFormat.InitializeOptions?.Invoke(repOpt);
                if (preserveGstChoiceState)
                {
                    repOpt.Bool4 = keepBool4;
                    repOpt.Int3 = keepInt3;
                }
                // Apply format-specific options as backing field so opts control shows correct items
                if (matchingFormat.Options != null && matchingFormat.Options.Count > 0 && _viewModel.Options != null)
                {
                    // The format's option list replaces the view model's list, and RepOptions gets
                    // its own copy, so each list can then have ids removed on its own.
                    _viewModel.Options = matchingFormat.Options.ToList();
                    repOpt.RepOptions = new System.Collections.Generic.List<int>(_viewModel.Options);
                    // GSTR1/GSTR2 branch filter (ff294): strip from Options + RepOptions AFTER bCmd_OK assignment above (else re-added).
                    bool isGstSubType = repOpt.RepID == 0 || repOpt.RepID == 4
                        || repOpt.RepID == 1 || repOpt.RepID == 5;
                    bool isGSTR1SubType = repOpt.RepID == 4 || repOpt.RepID == 0 || repOpt.RepID == 1 || repOpt.RepID == 5;
                    if (isGstSubType)
                    {
                        if (!isGSTR1SubType)
                        {
                            _viewModel.Options.Remove(294);
                            repOpt.RepOptions.Remove(294);
                        }
                        // For the GST sub-report ids 0, 1, 4 and 5, option 402 is dropped from
                        // both lists when challans are disabled in the company settings.
                        if (!Controller.Constants.CompSettings.EnableChallan)
                        {
                            _viewModel.Options.Remove(402);
                            repOpt.RepOptions.Remove(402);
                        }
                    }
                }
            }
        }
        // CmdGenerateDocl+AccLedgerFIFO+MasterName1 — clear MasterName1
        if (repOpt.CsrName == "CSR_AccAgeing_FIFO" || repOpt.CsrName == "CSR_AccAgeingFIFO")
        {
            // VB: Case 1 (FIFO, InclMaster=0) clears MasterName1; Case 4 (OnBalance) does NOT
            if (repOpt.Int1 == 1 || repOpt.Int2 == 2)
            {
                // For the FIFO ageing cursors, Int1 = 1 or Int2 = 2 clears master one, so those
                // modes run without a master-one filter.
                repOpt.MasterName1 = "";
                repOpt.tmpMasterCode1 = 0;
            }
        }
        // BillsRecPayFIFO-like reports: clear MasterName1 when AgeingType is OnBillWise/OnVchWise
        if (repOpt.CsrName == "CSR_BillsRecPay_FIFO" || repOpt.CsrName == "CSR_BillsRecPayFIFO"
            || repOpt.CsrName == "CSR_BillsRecPayFIFOSum")
        {
            // Bills receivable and payable FIFO cursors drop the master-one filter when the first
            // custom action is 3 or 4.
            if (repOpt.CustomAction1Value == 3 || repOpt.CustomAction1Value == 4) // OnBillWise=3, OnVchWise=4
            {
                repOpt.MasterName1 = "";
                repOpt.tmpMasterCode1 = 0;
            }
        }
        // Plain ageing cursors clear master one only for custom action 3.
        if ((repOpt.CsrName == "CSR_Ageing" || repOpt.CsrName == "CSR_AgeingSum")
            && repOpt.CustomAction1Value == 3) // OnAccount (MasterControl="OnAccount")
        {
            repOpt.MasterName1 = "";
            repOpt.tmpMasterCode1 = 0;
        }

        // Previous year balances: count back from the current F.Y. start date
        if (repOpt.RepID == 5 && repOpt.Bool4)
        {
            // Validate the Number of years before setting last F.Y. values using the number of years.
            if (repOpt.Int3 == 0) { errMsg = "Years to display previous year balance can't be zero!"; return false; }
            // When report 5 asks for previous-year balances, the year count must be 1 to 3. For
            // example, 0 or 4 fails here with failedIndex still -1, because no single control is
            // blamed.
            if (repOpt.Int3 > 3) // Due to the size of the report, it allows to show a maximum of three years data
            {
                errMsg = "Maximum number of years to show previous year balances is three!";
                return false;
            }
            // Years are checked only when the start date equals the current financial year's date;
            // otherwise Int3 is kept as entered.
            if (repOpt.StartDate == CompSettings.CurFY)
            {
                // The loop walks back one year at a time from the year before the current one and
                // stops at the first year that does not exist.
                int year = CompSettings.CurFY.Year - 1;
                for (int cnt = 1; cnt <= repOpt.Int3; cnt++)
                {
                    if (!BusyObj.fi1.FinYrExist(year))
                    {
                        // When even the first earlier year is missing, the comparison is turned
                        // off and the user is told that only the current year will be shown.
                        if (year == CompSettings.CurFY.Year - 1)
                        {
                            repOpt.Bool4 = false;
                            Presentation.Services.PopupService.Instance.ShowInfo("Year Not Found", "Previous Financial Year does not exist. Reports will be shown only for current F.Y. year!", null);
                            break;
                        }
                        // VB: repOption.Int3 = cnt - 1; repOption.Bool4 = true
                        repOpt.Int3 = cnt - 1;
                        // Otherwise the count is cut to the years found. For example, Int3 = 3
                        // with only two earlier years gives Int3 = 2 and a message that names the
                        // missing year.
                        string yrText = (cnt - 1) == 1 ? " year" : " years";
                        Presentation.Services.PopupService.Instance.ShowInfo($"FY {year}-{year + 1} not found", $"Reports will be generated for {cnt - 1}{yrText} as FY {year}-{year + 1} doesn't exist!", null);
                        break;
                    }
                    year--;
                }
            }
        }

        // Validate date ranges (MD CmdGenerate)
        if (repOpt.StartMonth > 0 && repOpt.EndMonth > 0 && repOpt.StartMonth > repOpt.EndMonth)
        {
            // Month numbers follow the financial-year order from case 253, so a start of 5 with an
            // end of 3 is rejected, while either value being 0 skips the check.
            errMsg = "Start Month cannot be greater than End Month.";
            return false;
        }
        // Quarters use the same rule; a quarter left at 0 by an unmatched name in case 298 or 299
        // is treated as unset.
        if (repOpt.StartQuarter > 0 && repOpt.EndQuarter > 0 && repOpt.StartQuarter > repOpt.EndQuarter)
        {
            errMsg = "Start Quarter cannot be greater than End Quarter.";
            return false;
        }

        // VB AccLedger/ItemAccLedger: Individual A/c → getSelectedMCCodes each code belongs to selected branch
        if (!validateSelectedMCBelongsToBranch(repOpt, out errMsg))
            return false;

        // Reached only after the branch-membership check for selected master codes passes; that
        // check writes errMsg itself and its failure also leaves failedIndex at -1.
        return true;
    }
}
