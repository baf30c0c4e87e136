/*
 * Turns the form's bound fields into a mobile-user record and runs save, delete, record stepping
 * and copy for it. m_EnableCloudSync picks the target: writeData2Object fills m_udtData in plain
 * mode and m_DataSyncUser in cloud-sync mode, and saveExecute validates, calls it, checks for a
 * duplicate name and saves through MobileUserHelper, reporting through PopupService.
 * m_RecordUserName is shared state: it is the name the record was loaded under, the old name
 * passed on edit (input mode 2), the key for delete and the anchor for previous/next. The
 * IKeyHandler members expose these actions to key handling, with copy, previous and next enabled
 * only in mode 2.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Heimdall;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public partial class FrmMobileUserViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Plain mode sets only the three m_udtData fields and returns. Cloud mode assigns most of
        /// m_DataSyncUser, and any field not assigned here keeps the value it already had.
        /// </summary>
        private void writeData2Object()
        {
            if (!m_EnableCloudSync)
            {
                m_udtData.I5 = 0;
                m_udtData.S1 = UserName?.Trim() ?? "";
                // The password comes from _realPassword, not a bound property, and is trimmed and
                // null-coalesced like the name.
                m_udtData.S2 = _realPassword?.Trim() ?? "";
                return;
            }
            // Cloud Sync Mode
            m_DataSyncUser.Rectype = 1;
            m_DataSyncUser.UserName = UserName?.Trim() ?? "";
            m_DataSyncUser.Password = _realPassword?.Trim() ?? "";

            // Sale
            m_DataSyncUser.EnableSaleVchSeries = SalesEnabled;
            m_DataSyncUser.EnableReceiptVchSeries = ReceiptEnabled;
            m_DataSyncUser.EnableSOVchSeries = SOrderEnabled;
            m_DataSyncUser.EnableSQVchSeries = SQuotationEnabled;

            // Each series block follows one pattern. When the series is enabled, the text is
            // turned into a master name by series2MasterName with that block's fixed number, then
            // into a code. When disabled, the code becomes 0 and the cancel right is forced to
            // false, so a cancel right is never stored for a disabled series.
            if (m_DataSyncUser.EnableSaleVchSeries)
            {
                m_DataSyncUser.SaleVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(9, SalesSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelSale = SalesCancelEnabled;
            }
            else
            {
                m_DataSyncUser.SaleVchSeriesCode = 0;
                m_DataSyncUser.CancelSale = false;
            }

            if (m_DataSyncUser.EnableReceiptVchSeries)
            {
                m_DataSyncUser.ReceiptVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(14, ReceiptSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelReceipt = ReceiptCancelEnabled;
            }
            else
            {
                m_DataSyncUser.ReceiptVchSeriesCode = 0;
                m_DataSyncUser.CancelReceipt = false;
            }
            if (m_DataSyncUser.EnableSOVchSeries)
            {
                m_DataSyncUser.SOVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(12, SOrderSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelSO = SOrderCancelEnabled;
            }
            else
            {
                m_DataSyncUser.SOVchSeriesCode = 0;
                m_DataSyncUser.CancelSO = false;
            }
            if (m_DataSyncUser.EnableSQVchSeries)
            {
                m_DataSyncUser.SQVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(26, SQuotationSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelSQ = SQuotationCancelEnabled;
            }
            else
            {
                m_DataSyncUser.SQVchSeriesCode = 0;
                m_DataSyncUser.CancelSQ = false;
            }

            m_DataSyncUser.LocalSTCode = MasterHelper.MasterName2CodeIfExist(LocalTaxIncl ?? "", MasterConstants.ST_MAST);
            m_DataSyncUser.CentralSTCode = MasterHelper.MasterName2CodeIfExist(CentralTaxIncl ?? "", MasterConstants.ST_MAST);
            m_DataSyncUser.LocalPTCode = MasterHelper.MasterName2CodeIfExist(LocalPurchaseType ?? "", MasterConstants.PT_MAST);
            m_DataSyncUser.CentralPTCode = MasterHelper.MasterName2CodeIfExist(CentralPurchaseType ?? "", MasterConstants.PT_MAST);

            // Without MultiGodown, MCCode is always the fixed 201L, and MaterialCentre is ignored.
            if (CompSettings.MultiGodown)
            {
                m_DataSyncUser.MCCode = MasterHelper.MasterName2CodeIfExist(MaterialCentre ?? "", MasterConstants.MC_MAST);
            }
            else
            {
                m_DataSyncUser.MCCode = 201L;
            }

            // Ranges
            m_DataSyncUser.AccRange = (int)BusyObj.os.Name2MasterRange(Accounts ?? "");
            m_DataSyncUser.ItemRange = (int)BusyObj.os.Name2MasterRange(Item ?? "");
            m_DataSyncUser.BrokerRange = (int)BusyObj.os.Name2MasterRange(Salesman ?? "");

            // The lists are rebuilt on each call, so any range other than 1, 2 or 4 saves an empty
            // selection. The later new List<long>(...) copies mean changes to the m_Selected*Col
            // fields after this do not alter the DTO.
            m_DataSyncUser.SelectedAccCol = new List<long>();
            m_DataSyncUser.SelectedItemCol = new List<long>();
            m_DataSyncUser.SelectedBrokerCol = new List<long>();

            // For example, AccRange 2 replaces m_SelectedAccCol with one code, SelectAccount
            // looked up in AGRP_MAST. AccRange 1 looks it up in ACC_MAST instead. Either way, any
            // earlier multi-selection in the field is discarded.
            if (m_DataSyncUser.AccRange == 2 || m_DataSyncUser.AccRange == 1)
            {
                m_SelectedAccCol = new List<long>();
                if (m_DataSyncUser.AccRange == 2)
                    m_SelectedAccCol.Add(MasterHelper.MasterName2CodeIfExist(SelectAccount ?? "", MasterConstants.AGRP_MAST));
                else if (m_DataSyncUser.AccRange == 1)
                    m_SelectedAccCol.Add(MasterHelper.MasterName2CodeIfExist(SelectAccount ?? "", MasterConstants.ACC_MAST));
                m_DataSyncUser.SelectedAccCol = new List<long>(m_SelectedAccCol);
            }
            else if (m_DataSyncUser.AccRange == 4)
            {
                // Range 4 copies whatever m_SelectedAccCol already holds, so that field must be
                // non-null here.
                m_DataSyncUser.SelectedAccCol = new List<long>(m_SelectedAccCol);
            }

            if (m_DataSyncUser.ItemRange == 2 || m_DataSyncUser.ItemRange == 1)
            {
                m_SelectedItemCol = new List<long>();
                if (m_DataSyncUser.ItemRange == 2)
                    m_SelectedItemCol.Add(MasterHelper.MasterName2CodeIfExist(SelectItem ?? "", MasterConstants.IGRP_MAST));
                else if (m_DataSyncUser.ItemRange == 1)
                    m_SelectedItemCol.Add(MasterHelper.MasterName2CodeIfExist(SelectItem ?? "", MasterConstants.ITEM_MAST));
                m_DataSyncUser.SelectedItemCol = new List<long>(m_SelectedItemCol);
            }
            else if (m_DataSyncUser.ItemRange == 4)
            {
                m_DataSyncUser.SelectedItemCol = new List<long>(m_SelectedItemCol);
            }

            // Brokers have only the single-pick range 1, looked up in BROKER_MAST, besides the
            // copied list for range 4.
            if (m_DataSyncUser.BrokerRange == 1)
            {
                m_SelectedBrokerCol = new List<long>();
                m_SelectedBrokerCol.Add(MasterHelper.MasterName2CodeIfExist(SelectSalesman ?? "", MasterConstants.BROKER_MAST));
                m_DataSyncUser.SelectedBrokerCol = new List<long>(m_SelectedBrokerCol);
            }
            else if (m_DataSyncUser.BrokerRange == 4)
            {
                m_DataSyncUser.SelectedBrokerCol = new List<long>(m_SelectedBrokerCol);
            }

            // Range 0 is stored as 3 only after the selection blocks have run, so those blocks saw
            // 0 and left the lists empty.
            if (m_DataSyncUser.AccRange == 0) m_DataSyncUser.AccRange = 3;
            if (m_DataSyncUser.ItemRange == 0) m_DataSyncUser.ItemRange = 3;
            if (m_DataSyncUser.BrokerRange == 0) m_DataSyncUser.BrokerRange = 3;

            // With rights off, every individual right is cleared to false or 0. With rights on,
            // only EnableRights is set, and the individual rights keep their current values in
            // m_DataSyncUser.
            if (UserRightsWarningAlarms)
            {
                m_DataSyncUser.EnableRights = true;
            }
            else
            {
                m_DataSyncUser.EnableRights = false;
                m_DataSyncUser.PriceChange = false;
                m_DataSyncUser.DiscChange = false;
                m_DataSyncUser.ShareInv = false;
                m_DataSyncUser.ShareReport = false;
                m_DataSyncUser.BackDateEntry = false;
                m_DataSyncUser.NegativeStock = 0;
                m_DataSyncUser.MinSalePrice = 0;
                m_DataSyncUser.SPGreaterThanMRP = 0;
                m_DataSyncUser.CreditLimit = 0;
                m_DataSyncUser.PendingBills = 0;
                m_DataSyncUser.DueBillsForOrder = false;
                m_DataSyncUser.CrLimitForClrCheq = false;
                m_DataSyncUser.PDCForCrLimit = false;
                m_DataSyncUser.PDCForDueBills = false;
            }
            // ApprovalRights is set whether or not the rights toggle is on.
            m_DataSyncUser.ApprovalRights = CanApproveRejectMastersVoucher;
            // A signature failure does not stop the save. The link is coalesced to an empty
            // string, the error is shown, and the remaining fields are still written and saved.
            try
            {
                handleSignatureOnSave();
            }
            catch (Exception ex)
            {
                m_DataSyncUser.SignatureImageLink = m_DataSyncUser.SignatureImageLink ?? "";
                PopupService.Instance.ShowError("Signature Error", "Signature operation failed: " + ex.Message);
            }

            // Sale Return
            m_DataSyncUser.EnableSRVchSeries = SReturnEnabled;
            if (m_DataSyncUser.EnableSRVchSeries)
            {
                m_DataSyncUser.SRVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(3, SReturnSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelSR = SReturnCancelEnabled;
            }
            else
            {
                m_DataSyncUser.SRVchSeriesCode = 0;
                m_DataSyncUser.CancelSR = false;
            }

            // Payment
            m_DataSyncUser.EnablePaymentVchSeries = PaymentEnabled;
            if (m_DataSyncUser.EnablePaymentVchSeries)
            {
                m_DataSyncUser.PaymentVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(19, PaymentSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelPayment = PaymentCancelEnabled;
            }
            else
            {
                m_DataSyncUser.PaymentVchSeriesCode = 0;
                m_DataSyncUser.CancelPayment = false;
            }

            // Like ApprovalRights, these two rights are copied straight from the form, independent
            // of UserRightsWarningAlarms.
            m_DataSyncUser.MasterCreationRights = CanCreateMasters;
            m_DataSyncUser.EWayAndEInvRights = CanGeneratePrintEWayBillEInvoice;

            // Purchase
            m_DataSyncUser.EnablePurcVchSeries = PurchaseEnabled;
            if (m_DataSyncUser.EnablePurcVchSeries)
            {
                m_DataSyncUser.PurcVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(2, PurchaseSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelPurc = PurchaseCancelEnabled;
            }
            else
            {
                m_DataSyncUser.PurcVchSeriesCode = 0;
                m_DataSyncUser.CancelPurc = false;
            }

            // Purchase Return
            m_DataSyncUser.EnablePRVchSeries = PurchaseReturnEnabled;
            if (m_DataSyncUser.EnablePRVchSeries)
            {
                m_DataSyncUser.PRVchSeriesCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(10, PurchaseReturnSeries ?? ""), MasterConstants.SERIES_MAST);
                m_DataSyncUser.CancelPR = PurchaseReturnCancelEnabled;
            }
            else
            {
                m_DataSyncUser.PRVchSeriesCode = 0;
                m_DataSyncUser.CancelPR = false;
            }
        }
        
        /// <summary>
        /// Runs validateData first. Only valid data is written, checked for a duplicate name and
        /// saved; otherwise a warning shows invalidMsg.
        /// </summary>
        private void saveExecute(object parameter)
        {
            string invalidMsg = "";
            string focusField = "";
            if (validateData(ref invalidMsg, ref focusField))
            {
                writeData2Object();
                bool userSaved = false;
                if (m_EnableCloudSync)
                {
                    // The duplicate check is skipped only when editing (mode 2) with a name
                    // unchanged apart from case and surrounding spaces. For example, renaming
                    // "ABC" to " abc" skips it, while renaming it to "ABD" runs it.
                    bool chkExist = m_InputMode != 2 || !string.Equals(UserName?.Trim(), m_RecordUserName?.Trim(), StringComparison.OrdinalIgnoreCase);
                    string errMsg = "";
                    if (chkExist && MobileUserHelper.ChkCloudSyncUserExist(UserName?.Trim() ?? "", ref errMsg))
                    {
                        userSaved = false;
                        invalidMsg = errMsg;
                    }
                    else
                    {
                        // In edit mode the loaded name is passed so the helper can locate the
                        // stored record. In add mode the current, untrimmed name is passed.
                        string oldUserName = m_InputMode == 2 ? m_RecordUserName : UserName;
                        userSaved = MobileUserHelper.SaveCloudSyncUser(m_InputMode, oldUserName, m_DataSyncUser, ref invalidMsg);
                    }
                }
                else
                {
                    // Mirrors the cloud branch, but checks and saves through the plain mobile-user
                    // helpers with m_udtData.
                    bool chkExist = m_InputMode != 2 || !string.Equals(UserName?.Trim(), m_RecordUserName?.Trim(), StringComparison.OrdinalIgnoreCase);
                    string errMsg = "";
                    if (chkExist && MobileUserHelper.ChkMobileUserExist(UserName?.Trim() ?? "", ref errMsg))
                    {
                        userSaved = false;
                        invalidMsg = errMsg;
                    }
                    else
                    {
                        string oldUserName = m_InputMode == 2 ? m_RecordUserName : UserName;
                        userSaved = MobileUserHelper.SaveMobileUser(m_InputMode, oldUserName, m_udtData, ref invalidMsg);
                    }
                }

                // On failure, invalidMsg holds either the duplicate message from the existence
                // check or the message set by the save helper.
                if (!userSaved)
                {
                    PopupService.Instance.ShowWarning("Save !!", invalidMsg);
                }
                else
                {
                    // Both fields take the new name, so a later delete or previous/next uses the
                    // saved name rather than the one first loaded.
                    m_LastAdded = UserName;
                    m_RecordUserName = UserName;
                    // initVars resets the form only in add mode and only when it is not set to
                    // quit after saving. The RequestClose request is raised from the success
                    // popup's callback in every success case.
                    if (m_InputMode != 2 && !m_QuitAfterSaving)
                        initVars();
                    PopupService.Instance.ShowSuccess("Save", "Saved successfully.", () =>
                    {
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    });
                }
            }
            else
            {
                // focusField comes from validateData. It is raised through FocusRequested only
                // after the warning closes, and only when it is non-empty.
                PopupService.Instance.ShowWarning("Invalid Data !!", invalidMsg, () =>
                {
                    if (!string.IsNullOrEmpty(focusField))
                    {
                        FocusRequested?.Invoke(this, focusField);
                    }
                });
            }
        }
        
        /// <summary>
        /// Deletes by the name the record was loaded under. Nothing happens unless the user
        /// confirms.
        /// </summary>
        private void deleteExecute(object parameter)
        {
            if (!PopupService.Instance.AskYesNo("Delete this Mobile user ?", "Delete !!"))
                return;

            // Both delete helpers report their message through the m_InvalidMsg field rather than
            // a local variable.
            bool deleted = false;
            if (m_EnableCloudSync)
            {
                // Any exception from signature cleanup is swallowed, so the cloud delete still
                // runs.
                try
                {
                    handleSignatureOnDelete();
                }
                catch { }
                deleted = MobileUserHelper.DeleteCloudSyncUser(m_RecordUserName, ref m_InvalidMsg);
            }
            else
            {
                deleted = MobileUserHelper.DeleteMobileUser(m_RecordUserName, ref m_InvalidMsg);
            }

            // The form is asked to close only after a successful delete. On failure it stays open
            // showing m_InvalidMsg.
            if (!deleted)
            {
                PopupService.Instance.ShowWarning("Could Not Delete !!", m_InvalidMsg);
            }
            else
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Steps backward from m_RecordUserName. A null or empty result means there is no earlier
        /// record, and the current record is left unchanged.
        /// </summary>
        public void PrevRec()
        {
            string prevRec = MobileUserHelper.GetPrevMobileUser(m_RecordUserName);
            if (!string.IsNullOrEmpty(prevRec))
            {
                m_RecordUserName = prevRec;
                // loadVar loads the record for the new m_RecordUserName. The account and item
                // lists are then reloaded from the range text that this load set.
                loadVar();
                loadAccList((int)BusyObj.os.Name2MasterRange(Accounts), false);
                loadItemList((int)BusyObj.os.Name2MasterRange(Item), false);
            }
            else
            {
                PopupService.Instance.ShowInfo("Mobile User", "No more previous records.");
            }
        }

        /// <summary>
        /// Mirrors PrevRec, stepping forward from m_RecordUserName.
        /// </summary>
        public void NextRec()
        {
            string nextRec = MobileUserHelper.GetNextMobileUser(m_RecordUserName);
            if (!string.IsNullOrEmpty(nextRec))
            {
                m_RecordUserName = nextRec;
                loadVar();
                loadAccList((int)BusyObj.os.Name2MasterRange(Accounts), false);
                loadItemList((int)BusyObj.os.Name2MasterRange(Item), false);
            }
            else
            {
                PopupService.Instance.ShowInfo("Mobile User", "No more next records.");
            }
        }
        
        /// <summary>
        /// Writes the current fields and returns the m_DataSyncUser instance itself, not a copy. In
        /// plain mode writeData2Object does not touch it, so it keeps its earlier contents.
        /// </summary>
        public CloudSyncUserDTO CopyRec()
        {
            writeData2Object();
            return m_DataSyncUser;
        }
        
        public string FormTag => "MASTER";
        public int FormState => 0;
        /// <summary>
        /// Any input mode other than 2 is reported to the key handler as 1.
        /// </summary>
        int IKeyHandler.InputMode => m_InputMode != 2 ? 1 : 2;
        /// <summary>
        /// Copy, previous and next are offered only while a loaded record is being edited. Printing
        /// is never offered.
        /// </summary>
        public bool AllowCopyRec => m_InputMode == 2;
        public bool AllowPrevRec => m_InputMode == 2;
        public bool AllowNextRec => m_InputMode == 2;
        public bool AllowPrintRec => false;

        public bool KeyPressed
        {
            get => _keyPressed;
            set => _keyPressed = value;
        }

        /// <summary>
        /// Key-handler entry points call the command methods with a null parameter, which neither
        /// method reads.
        /// </summary>
        public void saveRec() => saveExecute(null);

        public void deleteRec() => deleteExecute(null);
    }
}
