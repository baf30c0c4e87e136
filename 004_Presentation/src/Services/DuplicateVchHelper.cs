/*
 * Copies an existing voucher into a new create form. It loads the voucher and its cost-centre rows
 * by code, refuses salary vouchers, and runs the same-series reconcile step for some types in
 * multi-series mode. It then picks a form by the loaded voucher type. Each form's view model is
 * filled through a setDuplicateData overload, which first calls sanitizeForDuplicate to clear the
 * number, the voucher codes (including those nested in item rows) and the links to the source. The
 * loaded DTO is changed in place and nothing is saved here.
 */
using System;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.Services
{
    /// <summary>
    /// Duplicates a voucher by loading its full data and opening the create form
    /// with QuitAfterSaving + mode 1 (create).
    /// </summary>
    public static class DuplicateVchHelper
    {
        public static void duplicateVch(long vchCode, short vchType, System.Windows.Navigation.NavigationService navigationService)
        {
            // A null navigation service or a code of zero or less ends the call silently, with no
            // popup; the forms below are opened through NavigationService.Instance.
            if (navigationService == null || vchCode <= 0) return;

            // The salary check uses the vchType argument, while the form choice below uses the
            // type stored in the loaded voucher.
            if (vchType == VoucherConstants.SALARY_CALCULATION)
            {
                PopupService.Instance.ShowWarning("Can't Duplicate !!", "Cannot Duplicate Salary Voucher.");
                return;
            }

            InvoiceService vchService = new InvoiceService();
            InvoiceDTO vchData = vchService.getInvoiceByCode(vchCode, vchType);
            // A voucher that cannot be loaded stops the call here with an error popup, before any
            // form is created.
            if (vchData == null)
            {
                PopupService.Instance.ShowError("Duplicate Voucher", "Could not load voucher data.");
                return;
            }

            // Carry the cost centres into the new voucher.
            var ccEntries = vchService.getCCEntriesByVchCode(vchCode);
            // Each cost-centre row loses its voucher code and number, and null rows are skipped; a
            // null or empty list leaves CCEntries as loaded.
            if (ccEntries != null && ccEntries.Count > 0)
            {
                foreach (CCDataDTO cc in ccEntries)
                {
                    if (cc == null) continue;
                    cc.tmpVchCode = 0;
                    cc.VchNo = "";
                }
                vchData.CCEntries = ccEntries;
            }

            // Multi-series vouchers in multi-series mode go through the same-series reconcile flow.
            bool supportsDupReconcile =
                vchData.VchType == VoucherConstants.PAYMENT || vchData.VchType == VoucherConstants.RECEIPT || vchData.VchType == VoucherConstants.SALE ||
                vchData.VchType == VoucherConstants.SALE_ORDER || vchData.VchType == VoucherConstants.SALE_QUOTATION || vchData.VchType == VoucherConstants.SALE_RETURN ||
                vchData.VchType == VoucherConstants.PURCHASE || vchData.VchType == VoucherConstants.PURCHASE_RETURN;
            // Only SeriesType 1 combined with one of the eight types listed above enters this
            // step. A set reconcile flag aborts the duplicate with an error; otherwise the
            // reconcile form is shown and execution goes on to the switch once that call returns.
            if (CompSettings.SeriesType == 1 && supportsDupReconcile)
            {
                if (OtherServicesExt.LoadVchReconcileFlag())
                {
                    PopupService.Instance.ShowError("Review !!", "Voucher Review In progress...");
                    return;
                }
                Helpers.CloudSyncUIHelper.ShowSameSeriesReconcileForm(1, () =>
                {
                    // The callback only informs the user that the review was skipped; it does not
                    // stop the duplicate.
                    if (new OtherServicesExt().IsVchReviewSkipped())
                    {
                        PopupService.Instance.ShowInfo("Vouchers Review Pending !", "A temporary voucher number will be assigned.");
                    }
                });
            }

            // Any voucher type not listed in these cases falls to default and opens nothing, with
            // no message.
            switch (vchData.VchType)
            {
                case VoucherConstants.PAYMENT:
                case VoucherConstants.RECEIPT:
                    // Payment and receipt follow the DoubleEntry setting: false opens the
                    // single-entry form, true the double-entry form. Contra, journal and the two
                    // note types always use double entry.
                    if (!CompSettings.DoubleEntry)
                    {
                        CreateAccVchSingleEntry vwSingle = new CreateAccVchSingleEntry(vchData.VchType, 1);
                        setDuplicateData((CreateAccVchSingleEntryViewModel)vwSingle.DataContext, vchData);
                        NavigationService.Instance.NavigateTo(vwSingle);
                    }
                    else
                    {
                        CreateAccVchDoubleEntry vwDouble = new CreateAccVchDoubleEntry(vchData.VchType, 1);
                        setDuplicateData((CreateAccVchDoubleEntryViewModel)vwDouble.DataContext, vchData);
                        NavigationService.Instance.NavigateTo(vwDouble);
                    }
                    break;

                case VoucherConstants.CONTRA:
                case VoucherConstants.JOURNAL:
                case VoucherConstants.DR_NOTE:
                case VoucherConstants.CR_NOTE:
                    CreateAccVchDoubleEntry vwAccDouble = new CreateAccVchDoubleEntry(vchData.VchType, 1);
                    setDuplicateData((CreateAccVchDoubleEntryViewModel)vwAccDouble.DataContext, vchData);
                    NavigationService.Instance.NavigateTo(vwAccDouble);
                    break;

                case VoucherConstants.PRODUCTION:
                case VoucherConstants.UNASSEMBLE:
                    PopupService.Instance.ShowWarning("Duplicate Voucher",
                        "Production / Unassemble duplicate not yet supported.");
                    break;

                case VoucherConstants.STOCK_JOURNAL:
                    frmStockJournalVch vwSJ = new frmStockJournalVch(1);
                    setDuplicateData((frmStockJournalVchViewModel)vwSJ.DataContext, vchData);
                    NavigationService.Instance.NavigateTo(vwSJ);
                    break;

                case VoucherConstants.PURCHASE:
                case VoucherConstants.SALE_RETURN:
                case VoucherConstants.MATERIAL_RECEIPT:
                case VoucherConstants.STOCK_TRANSFER:
                case VoucherConstants.SALE:
                case VoucherConstants.PURCHASE_RETURN:
                case VoucherConstants.MATERIAL_ISSUE:
                case VoucherConstants.SALE_ORDER:
                case VoucherConstants.PURCHASE_ORDER:
                case VoucherConstants.SALE_QUOTATION:
                case VoucherConstants.PURCHASE_QUOTATION:
                case VoucherConstants.PURCHASE_INDENT:
                    // All twelve inventory types share CreateInvoice with the same argument list,
                    // differing only in the voucher type.
                    CreateInvoice vwInv = new CreateInvoice((short)vchData.VchType, 1, 0, false, false, 0, true, null);
                    setDuplicateData((CreateInvoiceViewModel)vwInv.DataContext, vchData);
                    NavigationService.Instance.NavigateTo(vwInv);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Voucher-specific reset for "Duplicate Vch", including GST return and e-Invoice fields
        /// for Indian-GST companies. The user then clicks Save to commit a fresh voucher.
        /// </summary>
        private static void sanitizeForDuplicate(InvoiceDTO dto)
        {
            // Keep the old number and blank VchNo so that saving creates a new voucher.
            dto.tmpOldVchNo = dto.VchNo;
            dto.VchNo = "";
            // The source's code is cleared alongside the blank number. The form statuses, approval
            // details, external flag and the image and document links are reset so none of them
            // carries over.
            dto.tmpVchCode = 0;
            dto.FormIssStatus = 0;
            dto.FormRecStatus = 0;
            dto.ApprovalDetails = new ApprovalDetailsDTO();
            dto.External = false;
            dto.SelfImageLink = "";
            dto.SelfImageName = "";
            dto.BusyDocLink = "";
            dto.BusyDocName = "";

            // Account rows keep their other values but lose the clearance date, bill references
            // and voucher code; a null AccEntries is left alone.
            if (dto.AccEntries != null)
            {
                foreach (AccDetail row in dto.AccEntries)
                {
                    row.ClrDate = DateTime.MinValue;
                    row.BillRefs = null;
                    row.tmpVchCode = 0;
                }
            }

            // Item rows and their nested parameter-stock and batch records get their voucher codes
            // zeroed through the two helpers below.
            resetChildVchCodesForDuplicate(dto);

            // DefaultDateType 1 = Now.
            VchConfigService vchConfigSrv = new VchConfigService();
            // The config is looked up by the copied series code. If none is found, or the type is
            // not 1, StockUpdationDate stays as in the source.
            VchConfigDTO vchConfig = vchConfigSrv.Load(dto.tmpVchSeriesCode);
            if (vchConfig != null && vchConfig.DefaultDateType == 1)
                dto.StockUpdationDate = DateTime.Now;

            // The purchase bill number and date are cleared for every company, while the GST
            // fields below are cleared only when ApplicableGSTIndia is set.
            if (dto.VchOtherInfoDetails != null)
            {
                dto.VchOtherInfoDetails.PurchaseBillDate = "";
                dto.VchOtherInfoDetails.PurchaseBillNo = "";
            }

            if (CompSettings.ApplicableGSTIndia)
            {
                if (dto.VchOtherInfoDetails != null)
                {
                    dto.VchOtherInfoDetails.Form31No = "";
                    dto.VchOtherInfoDetails.EWayBillDate = DateTime.MinValue;
                }
                dto.ITCClaimedMonth = 0;
                dto.ITCClaimedStatus = 0;
                dto.GSTR2BStatus = 0;
                dto.GSTR2BMonth = 0;
                dto.GSTR2BYear = 0;
                dto.EInvIRN = "";
                dto.EInvAckNo = "";
                dto.EInvAckDate = DateTime.MinValue;
                dto.EInvSignedInvoice = "";
                dto.EInvSignedQRCode = "";
            }

            // These lists are set to null rather than emptied, and clearing Cancelled means a copy
            // of a cancelled voucher starts active.
            dto.TrackingNo = "";
            dto.PendingBills = null;
            dto.PendingOrders = null;
            dto.PendingQuotations = null;
            dto.PendingChallans = null;
            dto.PendingIndents = null;
            dto.AMCEntries = null;
            dto.TDSDets = null;
            dto.TCSDets = null;
            dto.VchGstSumAcc = null;
            dto.Cancelled = false;
        }

        private static void resetChildVchCodesForDuplicate(InvoiceDTO dto)
        {
            // ItemEntries holds typed rows, while ItemEntries1 holds objects, of which only
            // ItemDetail rows are reset and the rest are skipped. A null DTO is allowed by the
            // null-conditional.
            if (dto?.ItemEntries != null)
            {
                foreach (var item in dto.ItemEntries)
                    flushChildVchCodesForSJDup(item);
            }

            if (dto?.ItemEntries1 != null)
            {
                foreach (object row in dto.ItemEntries1)
                {
                    if (row is ItemDetail item)
                        flushChildVchCodesForSJDup(item);
                }
            }
        }

        private static void flushChildVchCodesForSJDup(ItemDetail item)
        {
            // A null item is skipped. For any other item, its own code and every non-null
            // parameter-stock and batch entry code become 0, while the other values stay.
            if (item == null) return;

            item.tmpVchCode = 0;

            if (item.MultiParamStockDet != null)
            {
                foreach (object pd in item.MultiParamStockDet)
                {
                    if (pd is ParamStockDetails parm)
                        parm.VchCode = 0;
                }
            }

            if (item.ParamStockEntries != null)
            {
                foreach (var parm in item.ParamStockEntries)
                {
                    if (parm != null)
                        parm.VchCode = 0;
                }
            }

            if (item.tmpItemBatchesDet != null)
            {
                foreach (var batch in item.tmpItemBatchesDet)
                {
                    if (batch != null)
                        batch.VchCode = 0;
                }
            }
        }

        private static void setDuplicateData(CreateInvoiceViewModel vm, InvoiceDTO dto)
        {
            // Sanitizing runs before loadPreDefinedVchData so the form receives the blanked number
            // and zeroed codes. The cast at each call site picks which of the four identical
            // overloads runs.
            sanitizeForDuplicate(dto);
            vm.QuitAfterSaving = true;
            vm.UsedForDuplicateVch = true;
            vm.loadPreDefinedVchData(dto);
        }

        private static void setDuplicateData(CreateAccVchDoubleEntryViewModel vm, InvoiceDTO dto)
        {
            sanitizeForDuplicate(dto);
            vm.QuitAfterSaving = true;
            vm.UsedForDuplicateVch = true;
            vm.loadPreDefinedVchData(dto);
        }

        private static void setDuplicateData(CreateAccVchSingleEntryViewModel vm, InvoiceDTO dto)
        {
            sanitizeForDuplicate(dto);
            vm.QuitAfterSaving = true;
            vm.UsedForDuplicateVch = true;
            vm.loadPreDefinedVchData(dto);
        }

        private static void setDuplicateData(frmStockJournalVchViewModel vm, InvoiceDTO dto)
        {
            sanitizeForDuplicate(dto);
            vm.QuitAfterSaving = true;
            vm.UsedForDuplicateVch = true;
            vm.loadPreDefinedVchData(dto);
        }
    }
}
