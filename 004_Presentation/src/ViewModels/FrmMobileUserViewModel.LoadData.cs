/*
 * Fills the server user form's bindable properties from whichever DTO the current mode loaded, and
 * checks a typed voucher series against the stored series codes. loadDataFromObject reads
 * m_udtData or m_DataSyncUser and turns stored master codes into display names and series through
 * MasterHelper. It then sets visibility and enable flags for the account, item and salesman
 * selectors, and fills those lists through loadAccList, loadItemList, updateLabelForSelected and
 * the UpdateBrokerListRequested event. The code fields and selected-code lists it writes are
 * shared with the rest of the partial class. ValidateSeriesField reports problems through
 * PopupService and passes non-blank, non-purchase series to bdepService.ValidateVchSeries4CSUser,
 * together with the code stored on m_DataSyncUser for that voucher type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Services;

namespace Presentation.ViewModels
{
    // ─────────────────────────────────────────────────────────────────────────
    //  FrmMobileUserViewModel
    //
    //  Partial viewmodel for the server user form.
    //
    //  This partial file owns:
    //    - loadDataFromObject() — populates properties from one of two sources
    //    - ValidateSeriesField() — helper used during series validation
    //
    //  Dual load path:
    //    EnableCloudSync = false → data comes from a GeneralDTO (user name
    //    and password only); EnableCloudSync = true → data comes from a
    //    CloudSyncUserDTO.  loadDataFromObject() picks the source by
    //    branching on m_EnableCloudSync.
    // ─────────────────────────────────────────────────────────────────────────
    public partial class FrmMobileUserViewModel
    {
        #region loadDataFromObject

        /// <summary>
        /// Populates the form properties from the appropriate data source.
        ///
        /// Branch on m_EnableCloudSync:
        ///   - false: reads user name and password from m_udtData (GeneralDTO)
        ///   - true:  reads all settings from m_DataSyncUser (CloudSyncUserDTO)
        ///
        /// Side effects (cloud-sync branch):
        ///   - Sets m_LocalSTCode / m_CentralSTCode / m_LocalPTCode /
        ///     m_CentralPTCode.
        ///   - Sets m_RecordUserName.
        ///   - Sets m_SelectedAccCol / m_SelectedItemCol / m_SelectedBrokerCol.
        ///   - Resets the user's rights to defaults when rights are disabled.
        /// </summary>
        private void loadDataFromObject()
        {
            // ── Legacy PC-Server user ─────────────────────────────────────────
            if (!m_EnableCloudSync)
            {
                // m_RecordUserName keeps the trimmed name as loaded, separate from the bound
                // UserName property. A null S1 becomes an empty string instead of throwing.
                m_RecordUserName = m_udtData.S1?.Trim() ?? "";
                UserName         = m_udtData.S1?.Trim() ?? "";

                // The flag brackets exactly one assignment: it is raised before Password is set
                // and lowered right after, so it reads true only while that assignment runs.
                // Password and RePassword both get the same trimmed S2, so the two fields start
                // out equal.
                _isSettingPasswordFromCode  = true;
                Password                    = m_udtData.S2?.Trim() ?? "";
                _isSettingPasswordFromCode  = false;

                _isSettingRePasswordFromCode = true;
                RePassword                   = m_udtData.S2?.Trim() ?? "";
                _isSettingRePasswordFromCode = false;
                // Returning here skips every cloud-sync section and also the
                // enableDisableHeaderDetInTranRights call at the end of the method, so that call
                // runs only on the cloud-sync path.
                return;
            }
            // ── Cloud-sync user ───────────────────────────────────────────────
            else
            {
                // This follows the legacy pattern, but the name and password come from
                // m_DataSyncUser, and null values become empty strings.
                m_RecordUserName = m_DataSyncUser.UserName?.Trim() ?? "";
                UserName         = m_DataSyncUser.UserName?.Trim() ?? "";

                _isSettingPasswordFromCode  = true;
                Password                    = m_DataSyncUser.Password?.Trim() ?? "";
                _isSettingPasswordFromCode  = false;

                _isSettingRePasswordFromCode = true;
                RePassword                   = m_DataSyncUser.Password?.Trim() ?? "";
                _isSettingRePasswordFromCode = false;

                // ── Sales ──────────────────────────────────────────────────────
                if (m_DataSyncUser.EnableSaleVchSeries)
                {
                    // The backing field is written directly and the change notification is raised
                    // by hand, so the view refreshes SalesEnabled without the assignment passing
                    // through the SalesEnabled property itself. Every voucher type below uses the
                    // same pattern.
                    _salesEnabled = true; onPropertyChanged(nameof(SalesEnabled));
                    // The stored series is a master code. masterCode2NameIfExist turns it into a
                    // name, and MasterName2Series turns that name into the series value held in
                    // SalesSeries.
                    SalesSeries      = MasterHelper.MasterName2Series(
                                           MasterHelper.masterCode2NameIfExist(m_DataSyncUser.SaleVchSeriesCode));
                    SalesCancelEnabled = m_DataSyncUser.CancelSale;
                }
                else
                {
                    // When the series is disabled, only the cancel right is cleared. SalesSeries
                    // keeps whatever value it already held, unlike the Sales Order and Estimate
                    // branches below, which blank their series when the company setting is off.
                    _salesEnabled = false; onPropertyChanged(nameof(SalesEnabled));
                    SalesCancelEnabled = false;
                }

                // ── Receipt ────────────────────────────────────────────────────
                if (m_DataSyncUser.EnableReceiptVchSeries)
                {
                    _receiptEnabled = true; onPropertyChanged(nameof(ReceiptEnabled));
                    ReceiptSeries      = MasterHelper.MasterName2Series(
                                             MasterHelper.masterCode2NameIfExist(m_DataSyncUser.ReceiptVchSeriesCode));
                    ReceiptCancelEnabled = m_DataSyncUser.CancelReceipt;
                }
                else
                {
                    _receiptEnabled = false; onPropertyChanged(nameof(ReceiptEnabled));
                    ReceiptCancelEnabled = false;
                }

                // ── Sales Order (gated by OrderProcessing flag) ────────────────
                if (CompSettings.OrderProcessing)
                {
                    if (m_DataSyncUser.EnableSOVchSeries)
                    {
                        // The user's own Sales Order flag is honoured only when the company has
                        // order processing on. Otherwise the outer else forces Sales Order off,
                        // whatever the DTO says.
                        _sOrderEnabled = true; onPropertyChanged(nameof(SOrderEnabled));
                        SOrderSeries      = MasterHelper.MasterName2Series(
                                                MasterHelper.masterCode2NameIfExist(m_DataSyncUser.SOVchSeriesCode));
                        SOrderCancelEnabled = m_DataSyncUser.CancelSO;
                    }
                    else
                    {
                        _sOrderEnabled = false; onPropertyChanged(nameof(SOrderEnabled));
                        SOrderCancelEnabled = false;
                    }
                }
                else
                {
                    // With order processing off, the toggle itself is disabled, the flag is
                    // cleared and SOrderSeries is set to an empty string, so no series from the
                    // DTO is shown.
                    IsSOrderToggleEnabled = false;
                    _sOrderEnabled = false; onPropertyChanged(nameof(SOrderEnabled));
                    SOrderSeries = ""; SOrderCancelEnabled = false;
                }

                // ── Sales Estimate (gated by EnableSaleQuotation flag) ─────────
                if (CompSettings.EnableSaleQuotation)
                {
                    if (m_DataSyncUser.EnableSQVchSeries)
                    {
                        _sQuotationEnabled = true; onPropertyChanged(nameof(SQuotationEnabled));
                        SQuotationSeries      = MasterHelper.MasterName2Series(
                                                    MasterHelper.masterCode2NameIfExist(m_DataSyncUser.SQVchSeriesCode));
                        SQuotationCancelEnabled = m_DataSyncUser.CancelSQ;
                    }
                    else
                    {
                        _sQuotationEnabled = false; onPropertyChanged(nameof(SQuotationEnabled));
                        SQuotationCancelEnabled = false;
                    }
                }
                else
                {
                    // This mirrors the Sales Order case: with quotations off company-wide, the
                    // toggle is disabled and both the series and the cancel right are blanked.
                    IsSQuotationToggleEnabled = false;
                    _sQuotationEnabled = false; onPropertyChanged(nameof(SQuotationEnabled));
                    SQuotationSeries = ""; SQuotationCancelEnabled = false;
                }

                // ── Sales / Purchase types & sales-tax incl.
                //    (only when sales-tax reports are enabled)
                if (CompSettings.SalesTaxReports)
                {
                    // Raw codes go into the m_ fields and the matching display names go to the
                    // bound properties. When SalesTaxReports is off, none of these four fields or
                    // four properties is touched, so they keep their previous values.
                    m_LocalSTCode   = m_DataSyncUser.LocalSTCode;
                    m_CentralSTCode = m_DataSyncUser.CentralSTCode;
                    LocalTaxIncl     = MasterHelper.masterCode2NameIfExist(m_DataSyncUser.LocalSTCode);
                    CentralTaxIncl   = MasterHelper.masterCode2NameIfExist(m_DataSyncUser.CentralSTCode);

                    m_LocalPTCode    = m_DataSyncUser.LocalPTCode;
                    m_CentralPTCode  = m_DataSyncUser.CentralPTCode;
                    LocalPurchaseType   = MasterHelper.masterCode2NameIfExist(m_DataSyncUser.LocalPTCode);
                    CentralPurchaseType = MasterHelper.masterCode2NameIfExist(m_DataSyncUser.CentralPTCode);
                }

                // ── Material centre (only when multi-godown is enabled) ────────
                if (CompSettings.MultiGodown)
                {
                    // Only the display name is set here; this method stores no code field for the
                    // material centre.
                    MaterialCentre = MasterHelper.masterCode2NameIfExist(m_DataSyncUser.MCCode);
                }

                // ── Accounts list ──────────────────────────────────────────────
                if (m_DataSyncUser.AccRange != 0)
                {
                    // A nonzero range is passed to MasterRange2Name as is and the result is cast
                    // to string. A zero range is shown as range 3 and the single-name box is
                    // hidden. Example: AccRange 0 gives Accounts = MasterRange2Name(3) and later
                    // reaches the final else of the selection block, which calls loadAccList(3,
                    // false).
                    Accounts = (string)BusyObj.os.MasterRange2Name(m_DataSyncUser.AccRange);
                }
                else
                {
                    Accounts = (string)BusyObj.os.MasterRange2Name(3);
                    IsSelectAccountVisible = false;
                }

                // ── Items list ─────────────────────────────────────────────────
                if (m_DataSyncUser.ItemRange != 0)
                {
                    // ItemRange follows the same zero-means-3 rule as Accounts.
                    Item = (string)BusyObj.os.MasterRange2Name(m_DataSyncUser.ItemRange);
                }
                else
                {
                    Item = (string)BusyObj.os.MasterRange2Name(3);
                    IsSelectItemVisible = false;
                }

                // ── Brokers list ───────────────────────────────────────────────
                if (m_DataSyncUser.BrokerRange != 0)
                {
                    // BrokerRange follows the same rule. The broker block further down can show
                    // the salesman box again after it is hidden here.
                    Salesman = (string)BusyObj.os.MasterRange2Name(m_DataSyncUser.BrokerRange);
                }
                else
                {
                    Salesman = (string)BusyObj.os.MasterRange2Name(3);
                    IsSelectSalesmanVisible = false;
                }

                // ── Selected lists ─────────────────────────────────────────────
                m_SelectedAccCol    = m_DataSyncUser.SelectedAccCol    ?? new List<long>();
                // Together with the line above, these replace a null list from the DTO with a new
                // empty list, so the Count checks and [0] lookups in the selection blocks below
                // never meet null. These assignments must stay ahead of those blocks.
                m_SelectedItemCol   = m_DataSyncUser.SelectedItemCol   ?? new List<long>();
                m_SelectedBrokerCol = m_DataSyncUser.SelectedBrokerCol ?? new List<long>();

                // ── Account list selection control ─────────────────────────────
                if (m_DataSyncUser.AccRange == 2 || m_DataSyncUser.AccRange == 1)
                {
                    // Specific account: show text box pre-filled with first account name
                    if (m_SelectedAccCol.Count > 0)
                        SelectAccount = MasterHelper.masterCode2NameIfExist(m_SelectedAccCol[0]);
                    // Ranges 1 and 2 show the single-name box. When the selected list is empty,
                    // SelectAccount keeps its previous text. loadAccList then fills the list for
                    // that range.
                    IsSelectAccountVisible = true;
                    loadAccList(m_DataSyncUser.AccRange, false);
                }
                else if (m_DataSyncUser.AccRange == 4)
                {
                    // Range 4 switches to the multi-select view: the selected list and its count
                    // are shown, and the name label and single box are hidden. Instead of loading
                    // a list, updateLabelForSelected is called with the account master constant.
                    IsSelectedAccListVisible = true;
                    IsAccCountVisible        = true;
                    IsAccNameLabelVisible    = false;
                    IsSelectAccountVisible   = false;
                    updateLabelForSelected(MasterConstants.ACC_MAST);
                }
                else
                {
                    IsSelectAccountVisible = false;
                    // This covers 0, 3 and any other value not handled above. 0 is mapped to 3
                    // again before loadAccList is called.
                    loadAccList(m_DataSyncUser.AccRange != 0 ? m_DataSyncUser.AccRange : 3, false);
                }

                // ── Item list selection control ────────────────────────────────
                if (m_DataSyncUser.ItemRange == 2 || m_DataSyncUser.ItemRange == 1)
                {
                    // Item selection uses the same three cases as accounts: ranges 1 and 2, range
                    // 4, and everything else.
                    if (m_SelectedItemCol.Count > 0)
                        SelectItem = MasterHelper.masterCode2NameIfExist(m_SelectedItemCol[0]);
                    IsSelectItemVisible = true;
                    loadItemList(m_DataSyncUser.ItemRange, false);
                }
                else if (m_DataSyncUser.ItemRange == 4)
                {
                    IsSelectedItemListVisible = true;
                    IsItemCountVisible        = true;
                    IsItemNameLabelVisible    = false;
                    IsSelectItemVisible       = false;
                    updateLabelForSelected(MasterConstants.ITEM_MAST);
                }
                else
                {
                    IsSelectItemVisible = false;
                    // Example: ItemRange 0 leads to loadItemList(3, false), while ItemRange 5 is
                    // passed through unchanged.
                    loadItemList(m_DataSyncUser.ItemRange != 0 ? m_DataSyncUser.ItemRange : 3, false);
                }

                // ── Broker / salesman list ─────────────────────────────────────
                if (CompSettings.Brokers)
                {
                    // With brokers enabled, the salesman row and its range controls are switched
                    // on before the range decides which selector is shown.
                    IsSalesmanRowVisible       = true;
                    IsSalesmanRangeEnabled     = true;
                    IsSalesmanRangeLabelEnabled = true;
                    IsBrokerNameLabelVisible    = true;

                    // Unlike accounts and items, only range 1 shows the single-name box here;
                    // range 2 falls to the final else.
                    if (m_DataSyncUser.BrokerRange == 1)
                    {
                        if (m_SelectedBrokerCol.Count > 0)
                            SelectSalesman = MasterHelper.masterCode2NameIfExist(m_SelectedBrokerCol[0]);
                        IsSelectSalesmanVisible = true;
                        // The list is filled by raising UpdateBrokerListRequested instead of
                        // calling a load method in this class. If nothing subscribes, the
                        // null-conditional call does nothing and no list is loaded.
                        UpdateBrokerListRequested?.Invoke(m_DataSyncUser.BrokerRange);
                    }
                    else if (m_DataSyncUser.BrokerRange == 4)
                    {
                        IsSelectedBrokerListVisible = true;
                        IsBrokerCountVisible        = true;
                        IsSelectSalesmanVisible     = false;
                        updateLabelForSelected(MasterConstants.BROKER_MAST);
                    }
                    else
                    {
                        IsSelectSalesmanVisible = false;
                        // Example: BrokerRange 2 hides the single-name box and raises the event
                        // with 2. BrokerRange 0 raises it with 3.
                        UpdateBrokerListRequested?.Invoke(m_DataSyncUser.BrokerRange != 0 ? m_DataSyncUser.BrokerRange : 3);
                    }
                }
                else
                {
                    // With brokers off, the row stays visible, but its range controls and name
                    // label are disabled or hidden, and the single-name box is hidden.
                    IsSalesmanRowVisible       = true;
                    IsSalesmanRangeEnabled     = false;
                    IsSalesmanRangeLabelEnabled = false;
                    IsBrokerNameLabelEnabled   = false;
                    IsBrokerNameLabelVisible   = false;
                    IsSelectSalesmanVisible    = false;
                }

                // ── User rights / alarms ───────────────────────────────────────
                if (m_DataSyncUser.EnableRights)
                {
                    UserRightsWarningAlarms = true;
                }
                else
                {
                    // When rights are off, the fields below are overwritten on m_DataSyncUser
                    // itself. Any later read of that object sees these fixed values instead of the
                    // ones it was loaded with.
                    UserRightsWarningAlarms  = false;
                    m_DataSyncUser.EnableRights         = false;
                    m_DataSyncUser.PriceChange          = true;
                    m_DataSyncUser.DiscChange           = true;
                    m_DataSyncUser.ShareInv             = true;
                    m_DataSyncUser.ShareReport          = true;
                    m_DataSyncUser.BackDateEntry        = false;
                    m_DataSyncUser.NegativeStock        = 1;
                    m_DataSyncUser.MinSalePrice         = 1;
                    m_DataSyncUser.SPGreaterThanMRP     = 2;
                    m_DataSyncUser.CreditLimit          = 2;
                    m_DataSyncUser.PendingBills         = 1;
                    m_DataSyncUser.DueBillsForOrder     = false;
                    m_DataSyncUser.CrLimitForClrCheq    = false;
                    m_DataSyncUser.PDCForCrLimit        = false;
                    m_DataSyncUser.PDCForDueBills       = false;
                }

                // ── Approval rights ────────────────────────────────────────────
                CanApproveRejectMastersVoucher = m_DataSyncUser.ApprovalRights
                                                  && CompSettings.EnableAuthorisation;
                // The approval flag above needs both the user's right and the company's
                // EnableAuthorisation. Any exception from downloadSignatureOnLoad is discarded
                // here, so a failure there does not stop the return, payment and purchase sections
                // below from loading.
                try { downloadSignatureOnLoad(); } catch { /* signature is optional */ }

                // ── Sales Return ───────────────────────────────────────────────
                if (m_DataSyncUser.EnableSRVchSeries)
                {
                    // Sales Return, Payment, Purchase and Purchase Return follow the same enable,
                    // series and cancel pattern as Sales, and no company setting gates them.
                    _sReturnEnabled = true; onPropertyChanged(nameof(SReturnEnabled));
                    SReturnSeries      = MasterHelper.MasterName2Series(
                                            MasterHelper.masterCode2NameIfExist(m_DataSyncUser.SRVchSeriesCode));
                    SReturnCancelEnabled = m_DataSyncUser.CancelSR;
                }
                else
                {
                    _sReturnEnabled = false; onPropertyChanged(nameof(SReturnEnabled));
                    SReturnCancelEnabled = false;
                }

                // ── Payment ────────────────────────────────────────────────────
                if (m_DataSyncUser.EnablePaymentVchSeries)
                {
                    _paymentEnabled = true; onPropertyChanged(nameof(PaymentEnabled));
                    PaymentSeries      = MasterHelper.MasterName2Series(
                                            MasterHelper.masterCode2NameIfExist(m_DataSyncUser.PaymentVchSeriesCode));
                    PaymentCancelEnabled = m_DataSyncUser.CancelPayment;
                }
                else
                {
                    _paymentEnabled = false; onPropertyChanged(nameof(PaymentEnabled));
                    PaymentCancelEnabled = false;
                }

                // ── Master-creation / EWay-EInvoice rights ─────────────────────
                CanCreateMasters             = m_DataSyncUser.MasterCreationRights;
                // Both rights are copied straight from the DTO with no company-setting check,
                // unlike the approval right, which also needs EnableAuthorisation.
                CanGeneratePrintEWayBillEInvoice = m_DataSyncUser.EWayAndEInvRights;

                // ── Purchase ───────────────────────────────────────────────────
                if (m_DataSyncUser.EnablePurcVchSeries)
                {
                    _purchaseEnabled = true; onPropertyChanged(nameof(PurchaseEnabled));
                    PurchaseSeries      = MasterHelper.MasterName2Series(
                                             MasterHelper.masterCode2NameIfExist(m_DataSyncUser.PurcVchSeriesCode));
                    PurchaseCancelEnabled = m_DataSyncUser.CancelPurc;
                }
                else
                {
                    _purchaseEnabled = false; onPropertyChanged(nameof(PurchaseEnabled));
                    PurchaseCancelEnabled = false;
                }

                // ── Purchase Return ────────────────────────────────────────────
                if (m_DataSyncUser.EnablePRVchSeries)
                {
                    _purchaseReturnEnabled = true; onPropertyChanged(nameof(PurchaseReturnEnabled));
                    PurchaseReturnSeries      = MasterHelper.MasterName2Series(
                                                   MasterHelper.masterCode2NameIfExist(m_DataSyncUser.PRVchSeriesCode));
                    PurchaseReturnCancelEnabled = m_DataSyncUser.CancelPR;
                }
                else
                {
                    _purchaseReturnEnabled = false; onPropertyChanged(nameof(PurchaseReturnEnabled));
                    PurchaseReturnCancelEnabled = false;
                }
            }

            // ── Common post-load step ─────────────────────────────────────────
            enableDisableHeaderDetInTranRights();
        }

        #endregion

        #region Public Helper

        /// <summary>
        /// Validates a voucher-series text/combobox field.
        /// Shows an appropriate popup message and returns false when invalid.
        /// </summary>
        /// <param name="seriesName">Value from the series text-box</param>
        /// <param name="vchType">Voucher type constant (e.g. 9 = Sale)</param>
        /// <param name="fieldLabel">Human-readable label shown in the error popup</param>
        /// <returns>true when valid; false when user must correct the value</returns>
        public bool ValidateSeriesField(string seriesName, int vchType, string fieldLabel)
        {
            // IsNullOrWhiteSpace treats null, empty and all-whitespace input alike. The popup text
            // is fieldLabel followed by " series is blank.".
            if (string.IsNullOrWhiteSpace(seriesName))
            {
                PopupService.Instance.FieldInvalidMsg(string.Concat(fieldLabel, " series is blank."), "Invalid Data !!");
                return false;
            }

            // Voucher types 2 and 10 only require a non-blank value.
            if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN) return true;

            // masterCode stays 0 for any voucher type not listed in the switch, so such types
            // reach the service with 0 as the stored code.
            long masterCode = 0;
            int  vchCode = vchType;
            switch (vchCode)
            {
                // Each case picks the series code already stored on m_DataSyncUser for that
                // voucher type. For example, vchType 9 passes SaleVchSeriesCode.
                case 9:  masterCode = m_DataSyncUser.SaleVchSeriesCode; break;
                case 14: masterCode = m_DataSyncUser.ReceiptVchSeriesCode; break;
                case 3:  masterCode = m_DataSyncUser.SRVchSeriesCode; break;
                case 19: masterCode = m_DataSyncUser.PaymentVchSeriesCode; break;
                case 12: masterCode = m_DataSyncUser.SOVchSeriesCode; break;
                case 26: masterCode = m_DataSyncUser.SQVchSeriesCode; break;
            }

            // The service decides validity from the typed name, the voucher type, m_InputMode and
            // the stored code cast to int. On failure, its out message is shown as is and false is
            // returned.
            if (!bdepService.ValidateVchSeries4CSUser(seriesName, vchCode,
                                                      m_InputMode, (int)masterCode, out string vchSeriesMsg))
            {
                PopupService.Instance.FieldInvalidMsg(vchSeriesMsg, "Invalid Data !!");
                return false;
            }

            // This is reached only when the text is non-blank and either the type is a purchase
            // type or the service accepted it.
            return true;
        }
        #endregion
    }
}
