/*
 * Trims the list of report option codes in m_Options to those that the company settings, the user
 * session and the report ID make meaningful. For each option it drops, it usually writes a fixed
 * value into the matching m_Repopt field, so the hidden choice still has a defined value.
 * removeRedundantOptions edits m_Options in place while it walks it. optionExists lets the
 * single_branch and single_master_srs_grp cases depend on whether multi_branch is listed;
 * multi_branch has no case of its own, so the walk never removes it and the answer cannot change
 * partway through. syncPendingReportMasterRanges copies the chosen PO, order, quotation or challan
 * type and the primary and secondary master ranges into the m_Repopt fields shown, then calls
 * applyPendingReportFormatSwitching.
 */
using Controller.DTOs;
using Controller.Helpers;
using Controller;
using Controller.Constants;
using Domain.Users.Core;
using Domain.Users.Policies;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Each case either keeps the option by leaving removeOption false, or sets removeOption
        /// after forcing the matching m_Repopt field. A code with no matching case is always kept,
        /// with nothing written.
        /// </summary>
        void removeRedundantOptions()
        {
            // i advances only when nothing is removed, because RemoveAt shifts the next code into
            // slot i. Example: for [a, b] where a is dropped, i stays 0 and b is checked next at
            // index 0; advancing i there would skip b.
            int i = 0;
            while (i < m_Options.Count)
            {
                var removeOption = false;
                // m_Options holds plain ints (optionExists looks them up by int), so each code is
                // cast to repOption here to match the named cases.
                switch ((repOption)m_Options[i])
                {
                    // Most cases follow this pattern: when the feature setting is on, break keeps
                    // the option; otherwise the backing field gets a neutral value and the option
                    // is dropped.
                    case repOption.single_unit_or_iut:
                        if (CompSettings.AlternateUnit)
                            break;
                        m_Repopt.IUT = 0;
                        removeOption = true;
                        break;

                    case repOption.currency_type:
                        if (CompSettings.MultiCurrency)
                            break;
                        m_Repopt.CurType = 2; //in A/c C = fgParent of SQL = 2
                        removeOption = true;
                        break;

                    // apply_filter_on_jobID and jobID share one condition, so both stay or both
                    // go. They are dropped when either EnableJobWork or MaintainJobID is off, and
                    // each clears its own field.
                    case repOption.apply_filter_on_jobID:
                        if (CompSettings.EnableJobWork && CompSettings.MaintainJobID)
                            break;
                        m_Repopt.ApplyFilterOnJobID = 0;
                        removeOption = true;
                        break;

                    case repOption.jobID:
                        if (CompSettings.EnableJobWork && CompSettings.MaintainJobID)
                            break;
                        m_Repopt.JobID = "";
                        removeOption = true;
                        break;

                    case repOption.cur_tran_enabled:
                        if (CompSettings.MultiCurrency)
                            break;
                        // CurTran gets the fixed all-currencies label from getAllCurStr, and the
                        // code becomes -1 to match.
                        m_Repopt.CurTran = getAllCurStr();
                        m_Repopt.tmpCurTranCode = -1; //all currency
                        removeOption = true;
                        break;

                    // Without multi-branch details the option is dropped without touching any
                    // field. It is kept unchanged for the reportsData report, when no session is
                    // initialized, or for a super user or a setup with no users. Otherwise the
                    // report is pinned to the user's branch and series groups.
                    case repOption.branch_disabled:
                        if (!CompSettings.MaintainMultiBranchDet)
                        {
                            removeOption = true;
                            break;
                        }
                        if (m_Repopt.RepID == (int)ReportIDs.reportsData)
                            break;
                        // isSuperUser and isNoUserExists return something that the second ()
                        // invokes; the result of that call is what decides.
                        if (!UserSession.isInitialized || UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()())
                            break;

                        var branchCode = MasterHelper.getBranchCodeForCurUser();
                        // A branch code of 0 is treated as "no branch for this user". The branch
                        // fields then stay as they were, and the series-group lookups below cannot
                        // fall back to a branch.
                        if (branchCode != 0)
                        {
                            m_Repopt.tmpBranchCode = branchCode;
                            m_Repopt.BranchName = MasterHelper.masterCode2NameIfExist(branchCode);
                        }

                        var branchVchSeriesGroup = 0L;
                        // The group named by the user's permission wins. If that gives 0 (no
                        // permission, empty name, or a name that maps to 0), the branch's own
                        // voucher series group is used. Example: a specified name giving 0 with
                        // branchCode 12 takes branch 12's group.
                        if (GeneralPermissionPolicy.specifyVchSeriesGrp()())
                        {
                            var specifiedVchSeriesGroup = GeneralPermissionPolicy.vchSeriesGrpName()();
                            if (!string.IsNullOrEmpty(specifiedVchSeriesGroup))
                            {
                                branchVchSeriesGroup = MasterHelper.MasterName2CodeIfExist(specifiedVchSeriesGroup, (int)MasterTypes.VchSeriesGrp);
                            }
                        }
                        if (branchVchSeriesGroup == 0 && branchCode != 0)
                        {
                            branchVchSeriesGroup = MasterHelper.getVchSeriesGrpCodeForBranch(branchCode);
                        }
                       
                        if (branchVchSeriesGroup != 0)
                        {
                            m_Repopt.tmpVchSeriesGrpCode = branchVchSeriesGroup;
                            m_Repopt.VchSeriesGrpName = MasterHelper.masterCode2NameIfExist(branchVchSeriesGroup);
                        }

                        var branchMasterSeriesGroup = 0L;
                        // This is the same two-step lookup as the voucher series group above,
                        // against master series groups (MastSrsGrp).
                        if (GeneralPermissionPolicy.specifyMasterSeriesGrp()())
                        {
                            var specifiedMasterSeriesGroup = GeneralPermissionPolicy.masterSeriesGrpName()();
                            if (!string.IsNullOrEmpty(specifiedMasterSeriesGroup))
                            {
                                branchMasterSeriesGroup = MasterHelper.MasterName2CodeIfExist(specifiedMasterSeriesGroup, (int)MasterTypes.MastSrsGrp);
                            }
                        }
                        if (branchMasterSeriesGroup == 0 && branchCode != 0)
                        {
                            branchMasterSeriesGroup = MasterHelper.getMastSeriesGrpCodeForBranch(branchCode);
                        }
                        
                        if (branchMasterSeriesGroup != 0)
                        {
                            m_Repopt.tmpMastSeriesGrpCode = branchMasterSeriesGroup;
                            m_Repopt.MastSeriesGrpName = MasterHelper.masterCode2NameIfExist(branchMasterSeriesGroup);
                        }

                        // If no branch and neither group could be fixed, the option stays so the
                        // user can still choose. Otherwise it is dropped because the values are
                        // now set.
                        if (branchCode == 0 && branchVchSeriesGroup == 0 && branchMasterSeriesGroup == 0)
                        {
                            break;
                        }
                        removeOption = true;
                        break;

                    case repOption.show_cur_bifurcation:
                        if (CompSettings.MultiCurrency)
                            break;
                        m_Repopt.ShowCurBifurcation = false;
                        removeOption = true;
                        break;

                    case repOption.print_st_no:
                        if (CompSettings.SalesTaxReports)
                            break;
                        m_Repopt.PrintSTNo = false;
                        removeOption = true;
                        break;

                    case repOption.bill_details:
                        if (CompSettings.BillByBill)
                            break;
                        m_Repopt.BillDetails = false;
                        removeOption = true;
                        break;

                    case repOption.batch_details:
                        if (CompSettings.BatchByBatch)
                            break;
                        m_Repopt.BatchDetails = false;
                        removeOption = true;
                        break;

                    case repOption.order_details:
                    case repOption.order_info:
                        // order_details and order_info share this rule. They are kept when order
                        // processing is on, or for the job dispatch, PO realization and job
                        // receipt reports even without it. Otherwise OrderDetails is cleared.
                        if (CompSettings.OrderProcessing || m_Repopt.RepID == (int)ReportIDs.Job_Dispatch || m_Repopt.RepID == (int)ReportIDs.PO_Realization || m_Repopt.RepID == (int)ReportIDs.Job_Rec)
                            break;
                        m_Repopt.OrderDetails = false;
                        removeOption = true;
                        break;

                    case repOption.hide_values_of_items:
                        // This option is dropped only when the hide-values permission is granted
                        // and the report is neither indent report. No field is written.
                        if (m_Repopt.RepID == (int)ReportIDs.IndentRegister || m_Repopt.RepID == (int)ReportIDs.IndentStatus || !GeneralPermissionPolicy.hideValOfItemsInReports()())
                            break;
                        removeOption = true;
                        break;

                    case repOption.show_report_notes:
                        // Without a session the option is kept. It is dropped only when
                        // reportNotes equals "not allowed" in any letter case; a null, empty or
                        // any other value keeps it.
                        if (!UserSession.isInitialized)
                            break;
                        var isReportNotesAllowed = UserSession.userContext.general.reportNotes;
                        if (string.IsNullOrEmpty(isReportNotesAllowed) || !isReportNotesAllowed.Equals("not allowed", System.StringComparison.OrdinalIgnoreCase))
                            break;
                        removeOption = true;
                        break;


                    // These codes are dropped on every report whatever the settings, and no
                    // m_Repopt field is changed.
                    case repOption.repSubID:
                    case repOption.exp_type:
                    case repOption.filter_option:
                    case repOption.report_date:
                    case repOption.showco_exp:
                    case repOption.showqtybelowzero:
                    case repOption.sort_ord_wise:
                    case repOption.stat_option:
                    case repOption.show_ac_gr:
                    case repOption.show_without_group:
                    case repOption.show_with_group:
                    case repOption.show_ac_type:
                    case repOption.pur_fifo_or_sales_fifo:
                    case repOption.body_options:
                        removeOption = true;
                        break;

                    case repOption.single_branch:
                        // The option is dropped when multi-branch details are on and the
                        // multi_branch option is listed, unless the report is LOS_Finish.
                        if (CompSettings.MaintainMultiBranchDet && optionExists((int)repOption.multi_branch) && m_Repopt.RepID != (int)ReportIDs.LOS_Finish)
                        {
                            removeOption = true;
                        }
                        // If the permission disables the voucher series group filter, the option
                        // is kept without pinning a group.
                        if (removeOption || GeneralPermissionPolicy.disableVchSeriesGrpFilterOnReports()())
                            break;
                        var branchVchSeriesGroup1 = 0L;
                        if (GeneralPermissionPolicy.specifyVchSeriesGrp()())
                        {
                            var specifiedVchSeriesGroup = GeneralPermissionPolicy.vchSeriesGrpName()();
                            if (!string.IsNullOrEmpty(specifiedVchSeriesGroup))
                            {
                                branchVchSeriesGroup1 = MasterHelper.MasterName2CodeIfExist(specifiedVchSeriesGroup, (int)MasterTypes.VchSeriesGrp);
                            }
                        }
                        // This case has no branchCode of its own, so the user's branch is looked
                        // up here for the fallback.
                        if (branchVchSeriesGroup1 == 0)
                        {
                            var userBranchCode = MasterHelper.getBranchCodeForCurUser();
                            if (userBranchCode != 0)
                            {
                                branchVchSeriesGroup1 = MasterHelper.getVchSeriesGrpCodeForBranch(userBranchCode);
                            }
                        }
                        // No group was found, so the option stays for the user to fill in.
                        if (branchVchSeriesGroup1 == 0)
                            break;

                        m_Repopt.tmpVchSeriesGrpCode = branchVchSeriesGroup1;
                        m_Repopt.VchSeriesGrpName = MasterHelper.masterCode2NameIfExist(branchVchSeriesGroup1);
                        removeOption = true;
                        break;

                    case repOption.print_stock_in_value:
                        // This option is kept only when EnablePDC is on; no field is written when
                        // it is dropped.
                        if (CompSettings.EnablePDC)
                            break;
                        removeOption = true;
                        break;
                       
                    case repOption.ledger_reco:
                    case repOption.ledger_reco_status:
                        // ledger_reco and ledger_reco_status both depend only on EnableLedgerReco.
                        if (CompSettings.EnableLedgerReco)
                            break;
                        removeOption = true;
                        break;

                    case repOption.print_stock_in_chq_status:
                        if (CompSettings.EnablePDC)
                            break;
                        removeOption = true;
                        break;

                    case repOption.show_freeqty_bifurcation:
                        if (CompSettings.EnableFreeQty)
                            break;
                        m_Repopt.ShowFreeQtyBifurcation = false;
                        removeOption = true;
                        break;

                    case repOption.bill_to_bill_ref_grp:
                        if (CompSettings.BillByBillRefGroup)
                            break;
                        m_Repopt.tmpRefGroupCode = 0;
                        removeOption = true;
                        break;

                    case repOption.print_serialno_det:
                        if (CompSettings.EnableSerialNoTracking)
                            break;
                        m_Repopt.PrintItemSerialNoDet = false;
                        removeOption = true;
                        break;

                    case repOption.print_batch_det:
                        if (CompSettings.BatchByBatch)
                            break;
                        m_Repopt.PrintBatchDet = false;
                        removeOption = true;
                        break;
                    case repOption.print_param_det:
                        if (CompSettings.EnableMultiParamStock)
                            break;
                        m_Repopt.PrintParamDet = false;
                        removeOption = true;
                        break;

                    case repOption.print_mc:
                        if (CompSettings.MultiGodown)
                            break;
                        m_Repopt.PrintMC = false;
                        removeOption = true;
                        break;

                    case repOption.approval_status:
                        if (CompSettings.EnableAuthorisation)
                            break;
                        // With authorisation off, the approval status is fixed to the all value of
                        // statpage.
                        m_Repopt.ApprovalStatus = (int)Controller.Constants.statpage.all;
                        removeOption = true;
                        break;

                    case repOption.incl_unapproved:
                        if (CompSettings.EnableAuthorisation)
                            break;
                        m_Repopt.IncludeUnapprovedVch = false;
                        removeOption = true;
                        break;

                    case repOption.single_master_srs_grp:
                        // This mirrors single_branch, but no report is exempt from the
                        // multi_branch rule, and the option is also dropped when master series
                        // groups are disabled.
                        if ((CompSettings.MaintainMultiBranchDet && optionExists((int)repOption.multi_branch)) || !CompSettings.EnableMasterSeriesGroup)
                            removeOption = true;

                        // When the permission disables the master series group filter, the option
                        // stays and no group is pinned.
                        if (removeOption || GeneralPermissionPolicy.disableMasterSeriesGrpFilterOnReports()())
                            break;
                        var branchMasterSeriesGroup1 = 0L;
                        if (GeneralPermissionPolicy.specifyMasterSeriesGrp()())
                        {
                            var specifiedMasterSeriesGroup = GeneralPermissionPolicy.masterSeriesGrpName()();
                            if (!string.IsNullOrEmpty(specifiedMasterSeriesGroup))
                            {
                                branchMasterSeriesGroup1 = MasterHelper.MasterName2CodeIfExist(specifiedMasterSeriesGroup, (int)MasterTypes.MastSrsGrp);
                            }
                        }
                        // Falls back to the master series group of the user's branch, if the user
                        // has one.
                        if (branchMasterSeriesGroup1 == 0)
                        {
                            var userBranchCode = MasterHelper.getBranchCodeForCurUser();
                            if (userBranchCode != 0)
                            {
                                branchMasterSeriesGroup1 = MasterHelper.getMastSeriesGrpCodeForBranch(userBranchCode);
                            }
                        }
                        if (branchMasterSeriesGroup1 == 0)
                            break;

                        m_Repopt.tmpMastSeriesGrpCode = branchMasterSeriesGroup1;
                        m_Repopt.MastSeriesGrpName = MasterHelper.masterCode2NameIfExist(branchMasterSeriesGroup1);
                        removeOption = true;
                        break;

                    case repOption.print_bill_ref_nar:
                        // The day book and cash book reports, in short and complete form, keep
                        // this option even when narration by bill reference is off.
                        var isPaymentOrReceipt = (m_Repopt.RepID == (int)ReportIDs.Daybook
                            || m_Repopt.RepID == (int)ReportIDs.Cashbook
                            || m_Repopt.RepID == (int)ReportIDs.Daybook_complete
                            || m_Repopt.RepID == (int)ReportIDs.Cashbook_complete);

                        if (CompSettings.BillByBillRefNarration || isPaymentOrReceipt)
                            break;
                        m_Repopt.PrintBillRefNar = false;
                        removeOption = true;
                        break;

                    case repOption.print_alt_unit_qty:
                        if (CompSettings.AlternateUnit)
                            break;
                        removeOption = true;
                        break;

                    case repOption.sort_option:
                    case repOption.mc_sort_option:
                    case repOption.mc_group_option:
                        // These three sort and group options are dropped only when IfSingleMC()
                        // returns true.
                        if (!MasterHelper.IfSingleMC())
                            break;
                        removeOption = true;
                        break;

                    case repOption.filter:
                        // This case reads m_RepID rather than m_Repopt.RepID. It is dropped only
                        // for Stock_Journal when IfSingleMC() returns true.
                        if (m_RepID != (int)ReportIDs.Stock_Journal || !MasterHelper.IfSingleMC())
                            break;
                        removeOption = true;
                        break;

                    case repOption.tot_cash_rec_by_ac:
                        // This case tests tmpOrgRepID. It is kept for the three listed reports, or
                        // when Country equals 1 and sales tax reports are on.
                        if (m_Repopt.tmpOrgRepID == (int)ReportIDs.Bal_Confirm ||
                            m_Repopt.tmpOrgRepID == (int)ReportIDs.Outstanding_out_of_selected_grp || m_Repopt.tmpOrgRepID == (int)ReportIDs.NarWise_Statement ||
                            (Controller.Constants.CompSettings.Country == 1 && Controller.Constants.CompSettings.SalesTaxReports))
                            break;
                        removeOption = true;
                        break;

                    case repOption.alt_unit_detail:
                    case repOption.alt_unit_info:
                        if (Controller.Constants.CompSettings.AlternateUnit)
                            break;
                        removeOption = true;
                        break;

                    case repOption.incl_cgst_scheme_taxes:
                        // This option is kept only when alternate units are on and packaging units
                        // are off.
                        if (Controller.Constants.CompSettings.AlternateUnit && !Controller.Constants.CompSettings.PackagingUnit)
                            break;
                        removeOption = true;
                        break;

                    case repOption.freeqty_as_qty:
                    case repOption.sales_tax_details:
                        if (Controller.Constants.CompSettings.SalesTaxReports)
                            break;
                        removeOption = true;
                        break;

                    case repOption.match_by_itemlineno:
                        if (Controller.Constants.CompSettings.PackagingUnit)
                            break;
                        removeOption = true;
                        break;

                    case repOption.item_category:
                        if (Controller.Constants.CompSettings.MaintainItemCategory)
                            break;
                        m_Repopt.tmpItemCategoryCode = 0;
                        removeOption = true;
                        break;
                    
                    case repOption.acc_category:
                        if (Controller.Constants.CompSettings.MaintainAccCategory)
                            break;
                        m_Repopt.tmpAccCategoryCode = 0;
                        removeOption = true;
                        break;

                    case repOption.digital_signature:
                        if (Controller.Constants.CompSettings.DigitalSignature)
                            break;
                        m_Repopt.DigitalSignature = false;
                        removeOption = true;
                        break;

                    case repOption.digital_signature_search_text:
                        if (Controller.Constants.CompSettings.DigitalSignature)
                            break;
                        m_Repopt.DigitalSignatureSearchText = "";
                        removeOption = true;
                        break;

                    case repOption.print_QR_code:
                        // The option is kept if either UPI id is non-blank by CommonFnc.BlankStr.
                        // It is dropped, with PrintPaymentQRCode false, only when both are blank.
                        if (!CommonFnc.BlankStr(Controller.Constants.CompSettings.UPIId) || !CommonFnc.BlankStr(Controller.Constants.CompSettings.PaymentUPIID))
                            break;
                        m_Repopt.PrintPaymentQRCode = false;
                        removeOption = true;
                        break;

                    case repOption.include_other_master_customizations:
                        // Three independent checks follow. None resets removeOption to false, so
                        // any one that matches clears Bool1 and drops the option. Contains is
                        // case-sensitive. Example: strBool1 "Stock Transfer" with sub-ledger off
                        // and IfSingleMC() true fails the first check (strBool1 is not empty) but
                        // matches the third.
                        bool overRide = (!string.IsNullOrEmpty(m_Repopt.strBool1) && m_Repopt.strBool1.Contains("Serial No"));
                        // The first part needs "Serial No" in strBool1 with the item serial-number
                        // description off. The second needs sub-ledger off and no strBool1 at all.
                        if ((overRide && !Controller.Constants.CompSettings.MaintainItemSerialNoDescAlso) || (!Controller.Constants.CompSettings.MaintainSubLedger && string.IsNullOrEmpty(m_Repopt.strBool1)))
                        {
                            m_Repopt.Bool1 = false;
                            removeOption = true;
                        }

                        if (m_RepID == (int)ReportIDs.Job_Dispatch
                            || m_RepID == (int)ReportIDs.PO_Realization
                            || m_RepID == (int)ReportIDs.Job_Rec
                            || m_RepID == (int)ReportIDs.Stkin_detail_project
                            )
                        {
                            if (MasterHelper.IfSingleMC())
                            {
                                m_Repopt.Bool1 = false;
                                removeOption = true;
                            }
                        }

                        if (!string.IsNullOrEmpty(m_Repopt.strBool1))
                        {
                            if (m_Repopt.strBool1.Contains("Stock Transfer") && MasterHelper.IfSingleMC())
                            {
                                m_Repopt.Bool1 = false;
                                removeOption = true;
                            }
                        }
                        break;

                    case repOption.show_std_in_value:
                        // On the MRP-wise stock report without MRP-wise stock enabled, the option
                        // is dropped at once, whatever the challan setting.
                        if (m_Repopt.RepID == (int)ReportIDs.MRPWise_Stock && !CompSettings.EnableMRPWiseStock)
                        {
                            m_Repopt.Bool3 = false;
                            removeOption = true;
                            break;
                        }
                        // The option is kept when challans are on, or for any report outside
                        // sales, purchase, credit note, debit note and material issue. It is
                        // dropped for those five when challans are off.
                        if (CompSettings.EnableChallan || (m_Repopt.RepID != (int)ReportIDs.Sales && m_Repopt.RepID != (int)ReportIDs.Purchase && m_Repopt.RepID != (int)ReportIDs.CreditNote && m_Repopt.RepID != (int)ReportIDs.DebitNote && m_Repopt.RepID != (int)ReportIDs.MaterialIssue))
                            break;
                        m_Repopt.Bool3 = false;
                        removeOption = true;
                        break;

                    case repOption.show_non_tf_mat_in_cs:
                        // Four independent checks follow, and any match drops the option. Example:
                        // Period_Stock is exempt from this first check even when IfSingleMC() is
                        // true, but is still dropped below if cost centres are off.
                        if (MasterHelper.IfSingleMC() && m_Repopt.RepID != (int)ReportIDs.Stock_Valuation
                            && m_Repopt.RepID != (int)ReportIDs.Period_Stock && m_Repopt.RepID != (int)ReportIDs.Stock_Summary)
                        {
                            removeOption = true;
                        }
                        if (m_Repopt.RepID == (int)ReportIDs.Period_Stock || m_Repopt.RepID == (int)ReportIDs.Stock_Summary)
                        {
                            if (!CompSettings.CostCentres)
                            {
                                removeOption = true;
                            }
                        }
                        if (m_Repopt.RepID == (int)ReportIDs.Daybook || m_Repopt.RepID == (int)ReportIDs.Daybook_complete || m_Repopt.RepID == (int)ReportIDs.Cashbook || m_Repopt.RepID == (int)ReportIDs.Cashbook_complete)
                        {
                            // On day and cash books this option needs brokers enabled with
                            // brokerage at voucher level (AcFunc.Voucher).
                            if (!CompSettings.Brokers || CompSettings.BrokerageLevel != (int)AcFunc.Voucher)
                            {
                                removeOption = true;
                            }
                        }
                        if (m_Repopt.RepID == (int)ReportIDs.Stock_Valuation && (!CompSettings.Brokers || CompSettings.BrokerageLevel != (int)AcFunc.Voucher))
                        {
                            removeOption = true;
                        }
                        break;

                    case repOption.broker_details:
                    case repOption.broker_info:
                        // The option is dropped only for the three listed report IDs when brokers
                        // are off; it is kept on every other report.
                        if ((m_Repopt.RepID != 1602 && m_Repopt.RepID != 1614 && m_Repopt.RepID != 1623) || CompSettings.Brokers)
                            break;
                        removeOption = true;
                        break;

                    case repOption.multi_godown:
                        // With a single MC, this option is dropped unless the custom action type
                        // or the report ID is one of those listed. The checks after this one apply
                        // the same cost-centre and broker rules as show_non_tf_mat_in_cs.
                        if (MasterHelper.IfSingleMC() && m_Repopt.CustomActionType != 111 && m_Repopt.CustomActionType != 7
                            && m_Repopt.RepID != 209 && m_Repopt.RepID != 210 && m_Repopt.RepID != 1475
                            && m_Repopt.RepID != 3747 && m_Repopt.RepID != 3746 && m_Repopt.RepID != 3801 && m_Repopt.RepID != 3870
                            && m_Repopt.RepID != 1157 && m_Repopt.RepID != 1156 && m_Repopt.RepID != 1158
                            && m_Repopt.RepID != (int)ReportIDs.Stock_Valuation && m_Repopt.RepID != (int)ReportIDs.Period_Stock && m_Repopt.RepID != (int)ReportIDs.Stock_Summary)
                        {
                            removeOption = true;
                        }
                        if (m_Repopt.RepID == (int)ReportIDs.Period_Stock || m_Repopt.RepID == (int)ReportIDs.Stock_Summary)
                        {
                            if (!CompSettings.CostCentres)
                            {
                                removeOption = true;
                            }
                        }
                        if (m_Repopt.RepID == (int)ReportIDs.Daybook || m_Repopt.RepID == (int)ReportIDs.Daybook_complete || m_Repopt.RepID == (int)ReportIDs.Cashbook || m_Repopt.RepID == (int)ReportIDs.Cashbook_complete)
                        {
                            if (!CompSettings.Brokers || CompSettings.BrokerageLevel != (int)AcFunc.Voucher)
                            {
                                removeOption = true;
                            }
                        }
                        if (m_Repopt.RepID == (int)ReportIDs.Stock_Valuation && (!CompSettings.Brokers || CompSettings.BrokerageLevel != (int)AcFunc.Voucher))
                        {
                            removeOption = true;
                        }
                        break;

                    case repOption.update_stock:
                        // A setting of 0 leaves the choice to the user. Any other value fixes
                        // UpdateStock, true only for 2, and drops the option. Example: 1 gives
                        // UpdateStock false.
                        if (CompSettings.UpdateBalSheetStockOption != 0)
                        {
                            m_Repopt.UpdateStock = CompSettings.UpdateBalSheetStockOption == 2;
                            removeOption = true;
                        }
                        break;

                    case repOption.call_type:
                        // With both CRM modules on, the user chooses. With only enquiry on,
                        // CallType is 1. In every other case, including neither module on,
                        // CallType is 2.
                        if (CompSettings.EnableCRMEnquiryMgmt && CompSettings.EnableCRMSupportMgmt)
                            break;
                        if (CompSettings.EnableCRMEnquiryMgmt)
                            m_Repopt.CallType = 1;
                        else
                            m_Repopt.CallType = 2;
                        removeOption = true;
                        break;

                    case repOption.print_inst_det:
                        if (CompSettings.MaintainBankInstrumentDet)
                            break;
                        m_Repopt.PrintInstDet = false;
                        removeOption = true;
                        break;

                    case repOption.show_sl_det:
                        if (CompSettings.EnableSecondLanguage)
                            break;
                        m_Repopt.ShowSLDet = false;
                        removeOption = true;
                        break;

                    case repOption.job_mc_details:
                        // The option is dropped only for the job dispatch, PO realization and job
                        // receipt reports when IfSingleMC() returns true.
                        if ((m_RepID != (int)ReportIDs.Job_Dispatch && m_RepID != (int)ReportIDs.PO_Realization && m_RepID != (int)ReportIDs.Job_Rec) || !MasterHelper.IfSingleMC())
                            break;
                        removeOption = true;
                        break;

                }
                if (removeOption)
                {
                    // After RemoveAt, i is not advanced, so the code that moved into slot i is
                    // checked next.
                    m_Options.RemoveAt(i);
                }
                else
                    i++;
            }
        }

        bool optionExists(int option)
        {
            // The result is true if the code appears anywhere in the current list, including codes
            // already accepted earlier in the walk.
            return m_Options.IndexOf(option) > -1;
        }

        string getAllCurStr()
        {
            // This is the fixed label stored in CurTran when the currency-transaction option is
            // removed.
            return "---All---";
        }

        internal void syncPendingReportMasterRanges()
        {
            // Nothing is synced unless both objects exist and the pending_report_master_only
            // option is listed.
            if (m_Repopt == null || m_Options == null)
                return;
            if (!m_Options.Contains((int)repOption.pending_report_master_only))
                return;

            // Only positive values are copied. A 0 or negative type leaves the earlier tmp value
            // in place, which swapRanges below then reads.
            if (m_Options.Contains((int)repOption.po_type) && m_Repopt.POType > 0)
            {
                m_Repopt.tmpPOType = m_Repopt.POType;
            }
            if (m_Options.Contains((int)repOption.order_type) && m_Repopt.OrderType > 0)
            {
                m_Repopt.tmpVchType = m_Repopt.OrderType;
                m_Repopt.RepSubID = m_Repopt.OrderType;
            }
            if (m_Options.Contains((int)repOption.quotation_type) && m_Repopt.QuotationType > 0)
            {
                m_Repopt.tmpVchType = m_Repopt.QuotationType;
                m_Repopt.RepSubID = m_Repopt.QuotationType;
            }
            // Order, quotation and challan types all write tmpVchType and RepSubID. If several are
            // listed with positive values, the later check wins, so challan beats quotation and
            // quotation beats order.
            if (m_Options.Contains((int)repOption.challan_type) && m_Repopt.ChallanType > 0)
            {
                m_Repopt.tmpVchType = m_Repopt.ChallanType;
                m_Repopt.RepSubID = m_Repopt.ChallanType;
            }

            // tmpPOType 2 flips which range goes to MasterRange and which to Int1.
            var swapRanges = m_Repopt.tmpPOType == 2;
            // A non-positive stored range falls back to 3 for the primary and 1 for the secondary.
            var primaryMasterRange = m_Repopt.PrimaryMasterRange > 0 ? m_Repopt.PrimaryMasterRange : 3;
            var secondaryMasterRange = m_Repopt.SecondaryMasterRange > 0 ? m_Repopt.SecondaryMasterRange : 1;

            int secondaryRangeCode;
            // The secondary range is recoded: 3 becomes 1, 1 becomes 3, and anything else becomes
            // 2. Example: a stored 0 defaults to 1 and becomes code 3.
            switch (secondaryMasterRange)
            {
                case 3:
                    secondaryRangeCode = 1;
                    break;
                case 1:
                    secondaryRangeCode = 3;
                    break;
                default:
                    secondaryRangeCode = 2;
                    break;
            }

            // Example: with tmpPOType 2, primary 2 and secondary 3, MasterRange becomes 1 and Int1
            // becomes 2. Without the swap, MasterRange becomes 2 and Int1 becomes 1.
            if (swapRanges)
            {
                m_Repopt.MasterRange = secondaryRangeCode;
                m_Repopt.Int1 = primaryMasterRange;
            }
            else
            {
                m_Repopt.MasterRange = primaryMasterRange;
                m_Repopt.Int1 = secondaryRangeCode;
            }

            // PrimaryMasterRange: 3=All, 2=Item Wise, 1=Dept Wise
            if (m_Repopt.PrimaryMasterRange == 3)
            {
                // For All, the first master slot is emptied, which drops any earlier selection.
                m_Repopt.tmpMasterCode1 = 0;
                m_Repopt.MasterName1 = "";
                m_Repopt.tmpMasterType1 = 0;
                m_Repopt.tmpRecType1 = 0;
            }
            else if (m_Repopt.PrimaryMasterRange == 2)
            {
                // Item-wise and department-wise set only the master type and record type; the code
                // and name picked earlier are kept.
                m_Repopt.tmpMasterType1 = (int)MasterTypes.Product;// master_type 5
                m_Repopt.tmpRecType1 = (int)RecTypes.group;        // rec_type 4
            }
            else
            {
                m_Repopt.tmpMasterType1 = (int)MasterTypes.Department; // master_type 6
                m_Repopt.tmpRecType1 = (int)RecTypes.Category;         // rec_type 3
            }

            // SecondaryMasterRange: 1=All, 2=Customer Wise, 3=Supplier Wise
            if (m_Options.Contains((int)repOption.pending_report_master_range_secondary) && m_Repopt.SecondaryMasterRange == 1)
            {
                // Slot 3 is reset or typed only when the secondary range option is listed;
                // otherwise its fields are left as they were.
                m_Repopt.tmpMasterCode3 = 0;
                m_Repopt.MasterName3 = "";
                m_Repopt.tmpMasterType3 = 0;
                m_Repopt.tmpRecType3 = 0;
            }
            else if (m_Options.Contains((int)repOption.pending_report_master_range_secondary))
            {
                if (m_Repopt.SecondaryMasterRange == 2)
                {
                    // A raw value of 2 selects the account and debtors pairing. Every other value,
                    // including 0, falls to the customer and creditors pairing below.
                    m_Repopt.tmpMasterType3 = (int)MasterTypes.Account;    // master_type 1
                    m_Repopt.tmpRecType3 = (int)RecTypes.SundryDebtorsAc;  // rec_type 205
                }
                else
                {
                    m_Repopt.tmpMasterType3 = (int)MasterTypes.Customer;   // master_type 2
                    m_Repopt.tmpRecType3 = (int)RecTypes.SundryCreditorsAc;// rec_type 104
                }
            }

            // This is reached only after both early returns pass, so format switching never runs
            // for reports without the pending-master option.
            applyPendingReportFormatSwitching();
        }

    }
}
