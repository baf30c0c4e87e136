/*
 * Opens add and modify pages for master records by master type, through NavigationService, and
 * carries the result of an add back to whoever asked for it. The class holds shared static state:
 * the pending created-master callback, the account add mode, the purchase/sales flag, the overlay
 * popup delegate and a one-shot focus flag. OpenAddMasterForm picks a page from the mode and type,
 * and navigateAddForm navigates to it with a return action that clears the focus flag once the
 * dispatcher is idle. The create form then hands the new master's name to the waiting caller
 * through NotifyMasterCreated, or discards it with CaptureReturnCallback. GetModifyPage first
 * resolves the name to a code and yields no page when the name is not found.
 */
using System;
using System.Windows.Controls;
using Controller.Helpers;
using Controller.Constants;

namespace Presentation.Services
{
    
    
    // Static helper for opening master forms from grid context menu Add/Modify.
   
    public static class MasterFormHelper
    {
        /// <summary>
        /// Holds at most one callback waiting for a newly created master's name.
        /// NotifyMasterCreated and CaptureReturnCallback both read it and set it to null, so a
        /// given callback runs at most once through them. OpenAddMasterForm also clears it when the
        /// options popup is cancelled.
        /// </summary>
        public static Action<string> PendingMasterCallback { get; set; }

        // Context in which an account master is being added; selects which create form opens.
        public static int AddAccountFormMode { get; set; }

        // Callback used to show the CustomerMast modal inside the VoucherForm's
        // VoucherOverlayPopup so the user stays on VoucherForm without tabs opening.
        // Signature: (popupPage, onCancelOrComplete)
        public static Action<Page, Action> ShowPopupInVoucherOverlay { get; set; }

        // Purchase voucher vs sales voucher — used to choose which create form options apply.
        public static bool IsPurchaseVoucher { get; set; }

        // One-shot flag: set by InvokeMasterCreatedCallback so the first Page_Loaded that
        // follows the synchronous navigation callback does NOT re-focus the page.
        public static bool SuppressPageFocusOnReturn { get; set; }

        /// <summary>
        /// Returns false when nothing is pending. Because the property is cleared before the
        /// callback runs, a callback that registers a new pending callback keeps it, and a nested
        /// call cannot fire the same callback twice.
        /// </summary>
        public static bool NotifyMasterCreated(string masterName)
        {
            var cb = PendingMasterCallback;
            PendingMasterCallback = null;
            return InvokeMasterCreatedCallback(cb, masterName);
        }

        /// <summary>
        /// Suppresses the next quit prompt and sets the focus flag before calling, so any
        /// navigation the callback triggers neither asks to quit nor refocuses the returning page.
        /// Returns true only when a callback actually ran.
        /// </summary>
        public static bool InvokeMasterCreatedCallback(Action<string> callback, string masterName)
        {
            if (callback == null) return false;
            NavigationService.Instance.SuppressNextQuitPrompt();
            SuppressPageFocusOnReturn = true;
            callback(masterName);
            return true;
        }
        // Reads and atomically clears PendingMasterCallback without invoking it.
        // Always call this in CreateForm.Closed even when DialogResult is false,
        // so stale callbacks from a prior Ctrl+Alt+M cancel do not fire later.
        public static Action<string> CaptureReturnCallback()
        {
            var cb = PendingMasterCallback;
            PendingMasterCallback = null;
            return cb;
        }

        // Wraps NavigateToAndOnReturn so that after the form closes, the page focus
        // suppression is cleared once the dispatcher is idle.
        private static void navigateAddForm(Page page, Action onReturn)
        {
            // With no return action this is a plain navigation and the focus flag is left as it
            // is.
            if (onReturn == null) { NavigationService.Instance.NavigateTo(page); return; }
            // The flag stays true from here until the dispatcher is idle after onReturn has
            // finished. Pages loaded in between therefore skip refocusing.
            SuppressPageFocusOnReturn = true;
            Action wrapped = () =>
            {
                try
                {
                    onReturn();
                }
                finally
                {
                    // This runs in finally, so the reset is queued even when onReturn throws.
                    // SystemIdle priority lets pending work such as Page_Loaded handlers run first
                    // while the flag is still set.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        (Action)(() => { SuppressPageFocusOnReturn = false; }),
                        System.Windows.Threading.DispatcherPriority.SystemIdle);
                }
            };
            NavigationService.Instance.NavigateToAndOnReturn(page, wrapped);
        }

        /// <summary>
        /// Account types go down one of two special paths, chosen by AddAccountFormMode: 1 opens
        /// the customer or supplier form directly, and 2, or 3 with fromGrid set, shows an options
        /// popup. Every other case falls through to GetAddPage.
        /// </summary>
        public static void OpenAddMasterForm(int masterType, bool fromGrid = false, Action onReturn = null)
        {
            // Type 2 = Account: open the customer/supplier form directly when called from voucher Alt+M
            // (AddAccountFormMode == 1 means voucher Alt+M, not grid)
            if (masterType == MasterConstants.ACC_MAST && AddAccountFormMode == 1)
            {
                // A purchase voucher opens the Supplier form with AccountType 117. Otherwise the
                // Customer form opens with AccountType 116.
                var page = IsPurchaseVoucher
                    ? (Page)new Views.CustomerMast("Supplier", 1, AccountType: 117)
                    : new Views.CustomerMast("Customer", 1, AccountType: 116);
                navigateAddForm(page, onReturn);
                return;
            }
            // From any grid (AddAccountFormMode == 2) or from a voucher grid (AddAccountFormMode == 3): show options menu.
            if (masterType == MasterConstants.ACC_MAST && (AddAccountFormMode == 2 || (AddAccountFormMode == 3 && fromGrid))
                && ShowPopupInVoucherOverlay != null)
            {
                // choice stays 0 unless the overlay's completion action copies SelectedOption from
                // the popup's view model.
                int choice = 0;
                bool isComplete = false;
                string customerType = IsPurchaseVoucher ? "Supplier" : "Customer";
                int acType = IsPurchaseVoucher ? 117 : 116;
                var optionsPopup = new Views.FrmOptions(
                    "Which type of account would you like to create?",
                    customerType,
                    "Other Account",
                    "Cancel",
                    isPopupMode: true);
                var optionsVm = (ViewModels.FrmOptionsViewModel)optionsPopup.DataContext;
                ShowPopupInVoucherOverlay(optionsPopup, () => { choice = optionsVm.SelectedOption; isComplete = true; });
                // Blocks the caller while pumping the dispatcher at Background priority, so the
                // overlay popup stays interactive. The loop ends only once the completion action
                // passed to ShowPopupInVoucherOverlay sets isComplete.
                while (!isComplete)
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background, (Action)(() => { }));
                // Choice 1 opens the customer or supplier form, and 2 opens the other-account
                // form. Any other value is treated as cancel: no page opens, any pending callback
                // is dropped, and onReturn runs right away.
                if (choice == 1)
                    navigateAddForm(new Views.CustomerMast(customerType, 1, AccountType: acType), onReturn);
                else if (choice == 2)
                    navigateAddForm(new Views.FrmAccountOther("Account", 1), onReturn);
                else if (onReturn != null)
                {
                    PendingMasterCallback = null;
                    onReturn();
                }
                return;
            }

            // Reached for non-account types, and also for accounts whose mode matches neither
            // branch or whose overlay delegate is null. For example, ACC_MAST with mode 3 and
            // fromGrid false gets FrmAccountOther from GetAddPage.
            Page addPage = GetAddPage(masterType);
            if (addPage != null)
                navigateAddForm(addPage, onReturn);
            else
                PopupService.Instance.ShowWarning("Not Supported", $"Add master form is not available for master type {masterType}.");
        }

        /// <summary>
        /// Navigates without a return action and without touching the focus flag. A null page,
        /// meaning an unsupported type or an unknown name, produces the same warning.
        /// </summary>
        public static void OpenModifyMasterForm(int masterType, string masterName)
        {
            var nav = NavigationService.Instance;
            Page modifyPage = GetModifyPage(masterType, masterName);
            if (modifyPage != null)
                nav.NavigateTo(modifyPage);
            else
                PopupService.Instance.ShowWarning("Not Supported", $"Modify master form is not available for master type {masterType}.");
        }

       
        // Returns true if modify menu item should be enabled for this master type
      
        public static bool CanOpenModifyMasterForm(int masterType)
        {
            // The list uses literal numbers and is kept apart from GetModifyPage's switch. A type
            // added there must also be added here for the modify menu item to be enabled.
            switch (masterType)
            {
                case 1: // Item Group
                case 2: // Account
                case 3: // Account Group
                case 5: // Classification
                case 6: // Item
                case 8: // Unit
                case 9: // Bank
                case 10: // Classification Group
                case 11: // MC
                case 13: // Sale
                case 14: // Purchase
                case 19: // Salesman
                case 22: // TDS
                case 25: // Tax Category
                case 26: // Payment Term
                case 30: // Cash Discount
                case 31: // Rate Discount
                case 32: // Scheme
                case 51: // Series
                case 52: // Zone
                case 55: // Broker
                case 56: // Area
                case 69: // Product Type
                case 70: // Manufacturer
                    return true;
                // Custom category masters count as modifiable across the inclusive range 1000 to
                // 5000.
                default:
                    // Custom category masters (1000-5000)
                    return masterType >= 1000 && masterType <= 5000;
            }
        }

        /// <summary>
        /// Every page is built with mode 1 for add. A null return makes OpenAddMasterForm show a
        /// "Not Supported" warning.
        /// </summary>
        private static Page GetAddPage(int masterType)
        {
            switch (masterType)
            {
                case MasterConstants.ACC_MAST: return new Views.FrmAccountOther("Account", 1);
                case MasterConstants.ITEM_MAST: return new Views.ItemMast(1);
                case MasterConstants.AGRP_MAST: return new Views.GroupMast(MasterConstants.AGRP_MAST, 1);
                case MasterConstants.IGRP_MAST: return new Views.GroupMast(MasterConstants.IGRP_MAST, 1);
                case MasterConstants.CC_MAST: return new Views.frmCCMast(1);
                case MasterConstants.CCGRP_MAST: return new Views.GroupMast(MasterConstants.CCGRP_MAST, 1);
                case MasterConstants.MCGRP_MAST: return new Views.GroupMast(MasterConstants.MCGRP_MAST, 1);
                case MasterConstants.BS_MAST: return new Views.BSMast(1);
                case MasterConstants.ST_MAST: return new Views.CreateSaleType(MasterConstants.ST_MAST, 1);
                case MasterConstants.PT_MAST: return new Views.CreateSaleType(MasterConstants.PT_MAST, 1);
                case MasterConstants.UNIT_MAST: return new Views.UnitMaster(1);
                case MasterConstants.MC_MAST: return new Views.Mast_MC(1);
                case MasterConstants.TAX_CATEGORY_MAST: return new Views.CreateTaxCategory(1);
                case MasterConstants.BROKER_MAST: return new Views.CreateSalesman(1);
                case MasterConstants.TDS_MAST: return new Views.frmTDSMast(1, "");
                case MasterConstants.ACC_CATEGORY_MAST: return new Views.FrmShortMaster(MasterConstants.ACC_CATEGORY_MAST, 0, 1);
                case MasterConstants.ITEM_CATEGORY_MAST: return new Views.FrmShortMaster(MasterConstants.ITEM_CATEGORY_MAST, 0, 1);
                case MasterConstants.COUNTRY_MAST: return new Views.FrmShortMaster(MasterConstants.COUNTRY_MAST, 0, 1);
                case MasterConstants.STATE_MAST: return new Views.FrmShortMaster(MasterConstants.STATE_MAST, 0, 1);
                case MasterConstants.DS_MAST: return new Views.DiscountMaster(MasterConstants.DS_MAST, 1);
                case MasterConstants.MS_MAST: return new Views.DiscountMaster(MasterConstants.MS_MAST, 1);
                case MasterConstants.SCHEME_MAST: return new Views.FrmSchemeMast(1);
                case MasterConstants.BILL_REFGRP_MAST: return new Views.FrmShortMaster(MasterConstants.BILL_REFGRP_MAST, 0, 1);
                case MasterConstants.MAST_SERIES_GRP_MAST: return new Views.FrmShortMaster(MasterConstants.MAST_SERIES_GRP_MAST, 0, 1);
                case MasterConstants.VCH_SERIES_GRP_MAST: return new Views.SeriesMaster(0, 1, masterType: MasterConstants.VCH_SERIES_GRP_MAST);
                case MasterConstants.EXECUTIVE_MAST: return new Views.FrmShortMaster((short)0, 33, 1);
                default:
                    // Types in the six blocks known to getOFRecType open FrmShortMaster with the
                    // mapped rec type; for example, 205 gives 305. Types 1000 to 5000 use rec type
                    // 0, and anything else gets no page.
                    int addOfRecType = getOFRecType(masterType);
                    if (addOfRecType > 0) return new Views.FrmShortMaster((short)masterType, addOfRecType, 1);
                    if (masterType >= 1000 && masterType <= 5000) return new Views.FrmShortMaster((short)masterType, 0, 1);
                    return null;
            }
        }

        /// <summary>
        /// Builds the edit page, with mode 2, for an existing master. The name lookup runs first,
        /// and a code of 0 means not found, so a supported type with an unknown name also yields
        /// null.
        /// </summary>
        public static Page GetModifyPage(int masterType, string masterName)
        {
            if (MasterHelper.masterName2CodeIfExist(masterName, masterType) == 0)
                return null;
            switch (masterType)
            {
                case MasterConstants.ACC_MAST:
                    // Party accounts open in CustomerMast and other accounts in FrmAccountOther.
                    // The zero check repeats the earlier lookup result.
                    long accCode = MasterHelper.masterName2CodeIfExist(masterName, MasterConstants.ACC_MAST);
                    return (accCode != 0 && MasterHelper.ifParty(accCode))
                        ? (Page)new Views.CustomerMast("Account", 2, masterName)
                        : new Views.FrmAccountOther("Account", 2, masterName);
                case MasterConstants.ITEM_MAST: return new Views.ItemMast(2, masterName);
                case MasterConstants.CC_MAST: return new Views.frmCCMast(2, masterName);
                case MasterConstants.AGRP_MAST: return new Views.GroupMast(MasterConstants.AGRP_MAST, 2, masterName);
                case MasterConstants.IGRP_MAST: return new Views.GroupMast(MasterConstants.IGRP_MAST, 2, masterName);
                case MasterConstants.CCGRP_MAST: return new Views.GroupMast(MasterConstants.CCGRP_MAST, 2, masterName);
                case MasterConstants.MCGRP_MAST: return new Views.GroupMast(MasterConstants.MCGRP_MAST, 2, masterName);
                case MasterConstants.BS_MAST: return new Views.BSMast(2, masterName);
                case MasterConstants.SCHEME_MAST: return new Views.FrmSchemeMast(2, masterName);
                case MasterConstants.ST_MAST: return new Views.CreateSaleType(MasterConstants.ST_MAST, 2, masterName);
                case MasterConstants.PT_MAST: return new Views.CreateSaleType(MasterConstants.PT_MAST, 2, masterName);
                case MasterConstants.UNIT_MAST: return new Views.UnitMaster(2, masterName);
                case MasterConstants.MC_MAST: return new Views.Mast_MC(2, masterName);
                case MasterConstants.TAX_CATEGORY_MAST: return new Views.CreateTaxCategory(2, masterName);
                case MasterConstants.BROKER_MAST: return new Views.CreateSalesman(2, masterName);
                case MasterConstants.TDS_MAST: return new Views.frmTDSMast(2, masterName);
                case MasterConstants.ACC_CATEGORY_MAST:
                case MasterConstants.ITEM_CATEGORY_MAST:
                case MasterConstants.COUNTRY_MAST:
                case MasterConstants.STATE_MAST:
                case MasterConstants.MAST_SERIES_GRP_MAST:
                case MasterConstants.BILL_REFGRP_MAST:
                    {
                        // Short masters are opened by code rather than by name, so the code is
                        // looked up again here.
                        long shortCode = MasterHelper.masterName2CodeIfExist(masterName, masterType);
                        if (shortCode == 0) return null;
                        return new Views.FrmShortMaster((short)masterType, 0, 2, shortCode);
                    }
                case MasterConstants.DS_MAST: return new Views.DiscountMaster(MasterConstants.DS_MAST, 2, masterName);
                case MasterConstants.MS_MAST: return new Views.DiscountMaster(MasterConstants.MS_MAST, 2, masterName);
                case MasterConstants.VCH_SERIES_GRP_MAST:
                    {
                        long seriesCode = MasterHelper.masterName2CodeIfExist(masterName, masterType);
                        if (seriesCode == 0) return null;
                        // The series form takes an int code, so the long lookup result is
                        // narrowed.
                        return new Views.SeriesMaster(0, 2, (int)seriesCode, MasterConstants.VCH_SERIES_GRP_MAST);
                    }
                default:
                    // Uses the same rec-type blocks and 1000 to 5000 category range as GetAddPage,
                    // but passes the looked-up code so the existing record is edited.
                    int modifyOfRecType = getOFRecType(masterType);
                    if (modifyOfRecType > 0)
                    {
                        long ofCode = MasterHelper.masterName2CodeIfExist(masterName, masterType);
                        if (ofCode == 0) return null;
                        return new Views.FrmShortMaster((short)masterType, modifyOfRecType, 2, ofCode);
                    }
                    if (masterType >= 1000 && masterType <= 5000)
                    {
                        long catCode = MasterHelper.masterName2CodeIfExist(masterName, masterType);
                        if (catCode == 0) return null;
                        return new Views.FrmShortMaster((short)masterType, 0, 2, catCode);
                    }
                    return null;
            }
        }

        /// <summary>
        /// Maps six blocks of ten master types onto rec types by offset within the block: 201–210
        /// to 301–310, 251–260 to 351–360, 301–310 to 401–410, 351–360 to 451–460, 401–410 to
        /// 551–560, and 451–460 to 601–610. For example, 358 gives 451 + 7 = 458. Any other type
        /// returns 0, which callers treat as no match.
        /// </summary>
        private static int getOFRecType(int masterType)
        {
            if (masterType >= 201 && masterType <= 210) return 301 + (masterType - 201);
            if (masterType >= 251 && masterType <= 260) return 351 + (masterType - 251);
            if (masterType >= 301 && masterType <= 310) return 401 + (masterType - 301);
            if (masterType >= 351 && masterType <= 360) return 451 + (masterType - 351);
            if (masterType >= 401 && masterType <= 410) return 551 + (masterType - 401);
            if (masterType >= 451 && masterType <= 460) return 601 + (masterType - 451);
            return 0;
        }
    }
}
