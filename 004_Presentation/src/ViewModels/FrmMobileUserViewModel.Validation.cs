/*
 * Validates the mobile-user form before it is saved, running checks in a fixed order where each
 * one runs only while `validated` is still true. Once a check fails, later checks are skipped, and
 * the failing check's message and control name go back to the caller through the ref parameters.
 * The checks cover, in order: credentials, then the account, item and broker selections by their
 * range code, then whether the named masters exist, then user-name uniqueness, then cloud-sync
 * voucher series and sale, purchase and warehouse fields, and last a user-name existence check
 * aware of edit mode. They read view-model properties, the selection collections,
 * m_RecordUserName, m_InputMode and m_DataSyncUser, and change no state except m_InvalidMsg and
 * the two ref arguments.
 */
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using CrossCutting;
using Domain.Enums;
using Presentation.Services;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;

namespace Presentation.ViewModels
{
    public partial class FrmMobileUserViewModel : INotifyPropertyChanged, IKeyHandler
    {
        #region Validate
        /// <summary>
        /// Returns true when every applicable check passes. On failure, errMsg holds the text to
        /// show and focusField names the control to focus (for example "TxtPassword"). Callers
        /// should read errMsg only when false is returned, because the final check hands errMsg by
        /// ref to a helper even when validation ends up passing.
        /// </summary>
        private bool validateData(ref string errMsg, ref string focusField)
        {
            // Every later block tests this flag first, so the first failure wins and its errMsg
            // and focusField are the ones returned.
            var validated = true;

            #region [Validate UserName]
            if (validated && string.IsNullOrWhiteSpace(UserName))
            {
                validated = false;
                errMsg = "User Name is blank.";
                focusField = "TxtUserName";
            }
            #endregion

            #region [Validate Password]
            // The check reads _realPassword rather than a bound property, so both this test and
            // the match test below use the stored values.
            if (validated && string.IsNullOrWhiteSpace(_realPassword))
            {
                validated = false;
                errMsg = "Password is blank.";
                focusField = "TxtPassword";
            }
            #endregion

            #region [Validate Confirm Password]
            // Ordinal comparison is case-sensitive, so "Abc" and "abc" fail to match. A null
            // re-password against a non-blank password also fails.
            if (validated && !string.Equals(_realRePassword, _realPassword, StringComparison.Ordinal))   // Direct string compare
            {
                validated = false;
                errMsg = "Password does not match with Recheck Password.";
                focusField = "TxtRePassword";
            }
            #endregion

            #region [Validate Accounts]
            if (validated)
            {
                // Name2MasterRange turns the range text (null treated as "") into a code. Code 4
                // relies on the multi-select collection, codes 1 and 2 need a name in
                // SelectAccount, and any other code passes without a check here.
                int accountRange = (int)BusyObj.os.Name2MasterRange(Accounts ?? "");
                if (accountRange == 4)
                {
                    // A multi-selection must hold between 1 and 3000 entries. Exactly 3000 passes,
                    // while 0 or 3001 fails.
                    if (m_SelectedAccCol.Count == 0)
                    {
                        validated = false;
                        errMsg = "No Account is selected.";
                        focusField = "TxtSelectAccount";
                    }
                    else if (m_SelectedAccCol.Count > 3000)
                    {
                        validated = false;
                        errMsg = "More than 3000 Accoounts can't be selected.";
                        focusField = "TxtSelectAccount";
                    }
                }
                else if (accountRange == 1 || accountRange == 2)
                {
                    // A name is only required to be non-blank here. Whether it exists is checked
                    // in the second pass below.
                    if (string.IsNullOrWhiteSpace(SelectAccount))
                    {
                        validated = false;
                        errMsg = "Specify Account Name";
                        focusField = "TxtSelectAccount";
                    }
                }
            }
            #endregion

            #region [Validate Items]
            if (validated)
            {
                // Same range rules as accounts, applied to the item range, m_SelectedItemCol and
                // SelectItem.
                int itemRange = (int)BusyObj.os.Name2MasterRange(Item ?? "");
                if (itemRange == 4)
                {
                    if (m_SelectedItemCol.Count == 0)
                    {
                        validated = false;
                        errMsg = "No Item is selected.";
                        focusField = "TxtSelectItem";
                    }
                    else if (m_SelectedItemCol.Count > 3000)
                    {
                        validated = false;
                        errMsg = "More than 3000 Items can't be selected.";
                        focusField = "TxtSelectItem";
                    }
                }
                else if (itemRange == 1 || itemRange == 2)
                {
                    if (string.IsNullOrWhiteSpace(SelectItem))
                    {
                        validated = false;
                        errMsg = "Specify Item Name";
                        focusField = "TxtSelectItem";
                    }
                }
            }
            #endregion

            #region [Validate Salesman]
            // Broker selection is required only when the company setting CompSettings.Brokers is
            // on. Otherwise this block is skipped entirely.
            if (validated && CompSettings.Brokers)
            {
                int salesmanRange = (int)BusyObj.os.Name2MasterRange(Salesman ?? "");
                if (salesmanRange == 4)
                {
                    if (m_SelectedBrokerCol.Count == 0)
                    {
                        validated = false;
                        errMsg = "No Broker is selected.";
                        focusField = "TxtSelectSalesman";
                    }
                    else if (m_SelectedBrokerCol.Count > 3000)
                    {
                        validated = false;
                        errMsg = "More than 3000 Brokers can't be selected.";
                        focusField = "TxtSelectSalesman";
                    }
                }
                else if (salesmanRange == 1 || salesmanRange == 2)
                {
                    if (string.IsNullOrWhiteSpace(SelectSalesman))
                    {
                        validated = false;
                        errMsg = "Specify Broker Name";
                        focusField = "TxtSelectSalesman";
                    }
                }
            }
            #endregion

            // Second pass, which checks that typed names exist. Range codes are computed again
            // from the same properties. A result of 0 from MasterName2CodeIfExist counts as "not
            // found".
            if (validated)
            {
                #region [Validate Selected Account]
                int accountRange = (int)BusyObj.os.Name2MasterRange(Accounts ?? "");
                // Code 1 is looked up in the account master and code 2 in the account-group
                // master. Blank names are skipped because the first pass already rejected them for
                // these codes.
                if (accountRange == 1
                    && !string.IsNullOrWhiteSpace(SelectAccount)
                    && MasterHelper.MasterName2CodeIfExist(SelectAccount, MasterConstants.ACC_MAST) == 0)
                {
                    validated = false;
                    errMsg = "Invalid Account.";
                    focusField = "TxtSelectAccount";
                }
                if (validated
                    && accountRange == 2
                    && !string.IsNullOrWhiteSpace(SelectAccount)
                    && MasterHelper.MasterName2CodeIfExist(SelectAccount, MasterConstants.AGRP_MAST) == 0)
                {
                    validated = false;
                    errMsg = "Invalid Account Group.";
                    focusField = "TxtSelectAccount";
                }
                #endregion

                #region [Validate Selected Item]
                // Item names are checked the same way: code 1 against the item master and code 2
                // against the item-group master.
                int itemRange = (int)BusyObj.os.Name2MasterRange(Item ?? "");
                if (validated
                    && itemRange == 1
                    && !string.IsNullOrWhiteSpace(SelectItem)
                    && MasterHelper.MasterName2CodeIfExist(SelectItem, MasterConstants.ITEM_MAST) == 0)
                {
                    validated = false;
                    errMsg = "Invalid Item.";
                    focusField = "TxtSelectItem";
                }
                if (validated
                    && itemRange == 2
                    && !string.IsNullOrWhiteSpace(SelectItem)
                    && MasterHelper.MasterName2CodeIfExist(SelectItem, MasterConstants.IGRP_MAST) == 0)
                {
                    validated = false;
                    errMsg = "Invalid Item Group.";
                    focusField = "TxtSelectItem";
                }
                #endregion

                #region [Validate Selected Broker]
                // For brokers, only code 1 is looked up, against BROKER_MAST. This block has no
                // CompSettings.Brokers test of its own.
                int salesmanRange = (int)BusyObj.os.Name2MasterRange(Salesman ?? "");
                if (validated
                    && salesmanRange == 1
                    && !string.IsNullOrWhiteSpace(SelectSalesman)
                    && MasterHelper.MasterName2CodeIfExist(SelectSalesman, MasterConstants.BROKER_MAST) == 0)
                {
                    validated = false;
                    errMsg = "Invalid Broker.";
                    focusField = "TxtSelectSalesman";
                }
                #endregion
            }


            #region [Validate Same User Name]
            // The uniqueness lookup runs only when the name differs, ignoring case, from
            // m_RecordUserName. Re-saving a record as "ADMIN" when it was loaded as "Admin"
            // therefore skips the lookup. The helper's message arrives through m_InvalidMsg.
            if (validated && !string.Equals(UserName, m_RecordUserName, StringComparison.OrdinalIgnoreCase))
            {
                if (MobileUserHelper.ChkMobileUserExist(UserName ?? "", ref m_InvalidMsg))
                {
                    validated = false;
                    errMsg = m_InvalidMsg;
                    focusField = "TxtUserName";
                }
            }
            #endregion

            #region [Validate Same Busy Mob User Name]
            // Same rule as above, but checked through ChkBusyUserExist, with its message again
            // passed back through m_InvalidMsg.
            if (validated && !string.Equals(UserName, m_RecordUserName, StringComparison.OrdinalIgnoreCase))
            {
                if (MobileUserHelper.ChkBusyUserExist(UserName ?? "", ref m_InvalidMsg))
                {
                    validated = false;
                    errMsg = m_InvalidMsg;
                    focusField = "TxtUserName";
                }
            }
            #endregion

            #region [Validate Cloud User]
            // The cloud-sync checks run only when m_EnableCloudSync is set. Inside, each check
            // still tests validated, so the order matters: sales, receipt, order and quotation
            // series first, then the sale, purchase and warehouse fields, then return and payment
            // series.
            if (m_EnableCloudSync)
            {
                if (validated && SalesEnabled)
                {
                    // The service receives the series name (null treated as ""), a fixed numeric
                    // type for this voucher kind, m_InputMode and the series code currently stored
                    // on m_DataSyncUser. Its bool result replaces validated directly, and its out
                    // message becomes errMsg.
                    validated = bdepService.ValidateVchSeries4CSUser(SalesSeries ?? "", 9, m_InputMode,
                                    (int)m_DataSyncUser.SaleVchSeriesCode, out string vError);
                    if (!validated)
                    {
                        errMsg = vError;
                        focusField = "TxtSalesSeries";
                    }
                }

                // Receipt series, validated only when receipts are enabled, in the same way as the
                // sales series.
                if (validated && ReceiptEnabled)
                {
                    validated = bdepService.ValidateVchSeries4CSUser(ReceiptSeries ?? "", 14, m_InputMode,
                                    (int)m_DataSyncUser.ReceiptVchSeriesCode, out string vError);
                    if (!validated)
                    {
                        errMsg = vError;
                        focusField = "TxtReceiptSeries";
                    }
                }

                // Sales-order series, checked only when SOrderEnabled is true.
                if (validated && SOrderEnabled)
                {
                    validated = bdepService.ValidateVchSeries4CSUser(SOrderSeries ?? "", 12, m_InputMode,
                                    (int)m_DataSyncUser.SOVchSeriesCode, out string vError);
                    if (!validated)
                    {
                        errMsg = vError;
                        focusField = "TxtSOrderSeries";
                    }
                }

                // Sales-quotation series, checked only when SQuotationEnabled is true.
                if (validated && SQuotationEnabled)
                {
                    validated = bdepService.ValidateVchSeries4CSUser(SQuotationSeries ?? "", 26, m_InputMode,
                                    (int)m_DataSyncUser.SQVchSeriesCode, out string vError);
                    if (!validated)
                    {
                        errMsg = vError;
                        focusField = "TxtSQuotationSeries";
                    }
                }

                // Blank fields are rejected only while their control is visible. A hidden field
                // passes even when empty.
                if (validated && string.IsNullOrWhiteSpace(LocalTaxIncl) && IsLocalTaxInclVisible)
                {
                    validated = false;
                    errMsg = "Local Sale Type cannot be blank";
                    focusField = "TxtLocalTaxIncl";
                }

                // Central sale and purchase types additionally require CompSettings.Country == 1.
                // For any other value, a blank central type passes.
                if (validated && string.IsNullOrWhiteSpace(CentralTaxIncl)
                    && IsCentralTaxInclVisible && CompSettings.Country == 1)
                {
                    validated = false;
                    errMsg = "Central Sale Type cannot be blank";
                    focusField = "TxtCentralTaxIncl";
                }

                if (validated && string.IsNullOrWhiteSpace(LocalPurchaseType) && IsLocalPurchaseTypeVisible)
                {
                    validated = false;
                    errMsg = "Local Purchase Type cannot be blank";
                    focusField = "TxtLocalPurchaseType";
                }

                if (validated && string.IsNullOrWhiteSpace(CentralPurchaseType)
                    && IsCentralPurchaseTypeVisible && CompSettings.Country == 1)
                {
                    validated = false;
                    errMsg = "Central Purchase Type cannot be blank";
                    focusField = "TxtCentralPurchaseType";
                }

                // The warehouse must be filled only when IsMaterialCentreVisible is true.
                if (validated && string.IsNullOrWhiteSpace(MaterialCentre) && IsMaterialCentreVisible)
                {
                    validated = false;
                    errMsg = "Warehouse cannot be blank";
                    focusField = "TxtMaterialCentre";
                }

                // Because return and payment series come after the sale, purchase and warehouse
                // fields, a blank sale type is reported before a bad return series.
                if (validated && SReturnEnabled)
                {
                    validated = bdepService.ValidateVchSeries4CSUser(SReturnSeries ?? "", 3, m_InputMode,
                                    (int)m_DataSyncUser.SRVchSeriesCode, out string vError);
                    if (!validated)
                    {
                        errMsg = vError;
                        focusField = "TxtSReturnSeries";
                    }
                }

                if (validated && PaymentEnabled)
                {
                    validated = bdepService.ValidateVchSeries4CSUser(PaymentSeries ?? "", 19, m_InputMode,
                                    (int)m_DataSyncUser.PaymentVchSeriesCode, out string vError);
                    if (!validated)
                    {
                        errMsg = vError;
                        focusField = "TxtPaymentSeries";
                    }
                }
            }
            #endregion

            #region [Validate Other User Name]
            // A final existence check writes the helper's message straight into errMsg. It fails
            // when the name exists and the form is either not in mode 2 or the name was changed.
            // For example, in mode 2 with m_RecordUserName "Admin" and UserName "admin", an
            // existing name passes; in any other mode it fails.
            if (validated)
            {
                if (MobileUserHelper.ChkMobileUserExist(UserName ?? "", ref errMsg))
                {
                    if (m_InputMode != 2
                        || !string.Equals(UserName, m_RecordUserName, StringComparison.OrdinalIgnoreCase))
                    {
                        validated = false;
                    }
                }
            }
            #endregion

            // Reaching this point with true means no check set the flag to false. Otherwise errMsg
            // and focusField describe the first failure met.
            return validated;
        }
        #endregion
    }
}
