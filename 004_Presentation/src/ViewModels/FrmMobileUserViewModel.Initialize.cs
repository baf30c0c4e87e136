/*
 * Prepares the mobile user form before it is shown: the caller sets InputMode, EnableCloudSync and
 * RecordUserName, may call SetPreDefinedData or SetPasteSource, and then calls Initialize.
 * Initialize copies the voucher series and tax codes from company settings and sets the title and
 * labels. For any mode other than 2 it resets the form through initVars and may then fill it from
 * a source user or a predefined DTO; for mode 2 it loads the stored user through loadVar. The
 * loaders place their result in m_DataSyncUser (or m_udtData), and loadDataFromObject reads it
 * from there.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class FrmMobileUserViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Mode 1 gives the "Add" title and mode 2 the "Modify" title, and only mode 2 loads a
        /// stored record. Any other value leaves the title unchanged and still takes the reset
        /// path.
        /// </summary>
        public int InputMode
        {
            get { return m_InputMode; }
            set { m_InputMode = value; }
        }

        /// <summary>
        /// Sets the title wording, and in mode 2 it decides whether the record is read with
        /// LoadCloudSyncUser or with LoadMobileUser.
        /// </summary>
        public bool EnableCloudSync
        {
            get { return m_EnableCloudSync; }
            set { m_EnableCloudSync = value; }
        }

        public string LastAdded
        {
            get { return m_LastAdded; }
        }
        /// <summary>
        /// Holds the name of the stored user that loadVar loads in mode 2; initVars sets it back to
        /// empty.
        /// </summary>
        public string RecordUserName
        {
            get { return m_RecordUserName; }
            set { m_RecordUserName = value; }
        }

        /// <summary>
        /// Initialize assigns all eleven of these fields again from CompSettings, so values passed
        /// here are kept only if this is called after Initialize.
        /// </summary>
        public void SetData(long saleVchSeriesCode, long receiptVchSeriesCode, long soVchSeriesCode, long sqVchSeriesCode,
            long localSTCode, long centralSTCode, long mcCode, long paymentVchSeriesCode, long srVchSeriesCode, long purcVchSeriesCode, long prVchSeriesCode)
        {
            m_SaleVchSeriesCode = saleVchSeriesCode;
            m_ReceiptVchSeriesCode = receiptVchSeriesCode;
            m_SOVchSeriesCode = soVchSeriesCode;
            m_SQVchSeriesCode = sqVchSeriesCode;
            m_LocalSTCode = localSTCode;
            m_CentralSTCode = centralSTCode;
            m_MCCode = mcCode;
            m_PaymentVchSeriesCode = paymentVchSeriesCode;
            m_SRVchSeriesCode = srVchSeriesCode;
            m_PurcVchSeriesCode = purcVchSeriesCode;
            m_PRVchSeriesCode = prVchSeriesCode;
        }

        /// <summary>
        /// Initialize uses this DTO only outside mode 2 and only when no paste source name is set,
        /// because the paste branch is checked first.
        /// </summary>
        public void SetPreDefinedData(CloudSyncUserDTO preDefinedData, bool quitAfterSaving)
        {
            m_PreDefinedUdtData = preDefinedData;
            m_LoadDataFromPreDefinedUDT = true;
            m_UsedForDuplicateVch = true;
            m_QuitAfterSaving = quitAfterSaving;
        }

        // For Copy/Paste of User
        public void SetPasteSource(string sourceUserName)
        {
            // Initialize loads the cloud sync record stored under this name and copies it into the
            // new user; saving also closes the form.
            m_PasteSourceUserName = sourceUserName;
            m_QuitAfterSaving = true;
        }
        public void Initialize()
        {
            // Set before any of the property assignments below and not cleared in this method.
            isLoadingData = true;

            // Fresh lists replace any account, item or broker selection left from an earlier use
            // of this instance.
            m_SelectedAccCol = new List<long>();
            m_SelectedItemCol = new List<long>();
            m_SelectedBrokerCol = new List<long>();

            // get from CompanySettings
            m_SaleVchSeriesCode = CompSettings.SaleVchSeriesCode;
            m_ReceiptVchSeriesCode = CompSettings.ReceiptVchSeriesCode;
            m_SOVchSeriesCode = CompSettings.SOVchSeriesCode;
            m_SQVchSeriesCode = CompSettings.SQVchSeriesCode;
            m_SRVchSeriesCode = CompSettings.SRVchSeriesCode;
            m_PaymentVchSeriesCode = CompSettings.PaymentVchSeriesCode;
            m_PurcVchSeriesCode = CompSettings.PurcVchSeriesCode;
            m_PRVchSeriesCode = CompSettings.PRVchSeriesCode;
            m_LocalSTCode = CompSettings.LocalSTCode;
            m_CentralSTCode = CompSettings.CentralSTCode;
            m_LocalPTCode = CompSettings.LocalPTCode;
            m_CentralPTCode = CompSettings.CentralPTCode;
            m_MCCode = CompSettings.MCCode;

            // Only modes 1 and 2 set a title.
            if (m_InputMode == 1)
            {
                if (m_EnableCloudSync)
                {
                    TopMenu.TitleText = "Mobile App User - Add";
                }
                else
                {
                    TopMenu.TitleText = "Mobile User - Add";
                }

            }
            else if (m_InputMode == 2)
            {
                if (m_EnableCloudSync)
                {
                    TopMenu.TitleText = "Mobile App User - Modify";
                }
                else
                {
                    TopMenu.TitleText = "Mobile User - Modify";
                }

            }

            // Company Settings - defs
            IsApproveRejectEnabled = CompSettings.EnableAuthorisation;
            IsEWayEInvEnabled = CompSettings.EWayBillReqd || CompSettings.EInvoiceReq;
            // A Country value of 1 gives the "Central" labels and any other value gives the
            // "Export" labels.
            CentralTaxLabel = CompSettings.Country == 1 ? "Central" : "Export";
            CentralSaleLabel = CompSettings.Country == 1 ? "Central Sale" : "Export Sale";
            CentralPurchaseLabel = CompSettings.Country == 1 ? "Central Purchase" : "Export Purchase";

            // The form is reset to defaults first, so a copy or duplicate starts from a known
            // state before the source data is applied.
            if (m_InputMode != 2)
            {
                initVars(); // load initial variables

                // For Copy/Paste of User
                if (!string.IsNullOrEmpty(m_PasteSourceUserName))
                {

                    // errorMsg starts empty and the loader fills it through ref; an empty or
                    // whitespace-only message counts as success.
                    string errorMsg = "";
                    m_DataSyncUser = MobileUserHelper.LoadCloudSyncUser(m_PasteSourceUserName, ref errorMsg);
                    if (string.IsNullOrWhiteSpace(errorMsg))
                    {
                        loadDataFromObject();
                    }
                    else
                    {
                        // On failure the form keeps the initVars defaults, but m_DataSyncUser
                        // already holds whatever the loader returned.
                        PopupService.Instance.ShowWarning("Invalid !!", errorMsg);
                    }

                    // The label is set even when loading failed, so a source named "Sales1" shows
                    // "(Copy of 'Sales1')" in either case.
                    CopyOfLabel = "(Copy of '" + m_PasteSourceUserName + "')";
                }
                // For Duplicate Voucher
                else if (m_LoadDataFromPreDefinedUDT)
                {
                    // The defaults that initVars wrote into the earlier m_DataSyncUser no longer
                    // apply here; loadDataFromObject reads the predefined values instead.
                    m_DataSyncUser = m_PreDefinedUdtData;
                    loadDataFromObject();
                }

            }
            else
            {
                loadVar();
            }

            // These are set after loading in every mode, so settings the loaded data applied to
            // them are overwritten here.
            IsSOrderToggleEnabled = CompSettings.OrderProcessing;
            IsSQuotationToggleEnabled = CompSettings.EnableSaleQuotation;
        }

        /// <summary>
        /// Clears every form field and writes default rights into m_DataSyncUser, which must
        /// already be non-null because it is dereferenced here.
        /// </summary>
        private void initVars()
        {
            m_RecordUserName = "";
            UserName = "";
            // The flag is true only around the blank assignment, so code that checks it can tell
            // this reset apart from typed input.
            _isSettingPasswordFromCode = true;
            Password = "";
            _isSettingPasswordFromCode = false;
            _isSettingRePasswordFromCode = true;
            RePassword = "";
            _isSettingRePasswordFromCode = false;

            // A master range number is turned into the display name held by these fields; loadVar
            // turns the name back into a number with Name2MasterRange.
            Accounts = (string)BusyObj.os.MasterRange2Name(3);
            Item = (string)BusyObj.os.MasterRange2Name(3);
            SelectItem = "";
            SelectAccount = "";
            IsSelectItemVisible = false;
            IsSelectAccountVisible = false;

            // With Brokers off, the salesman row stays visible, but its range and label are
            // disabled and the salesman text is empty.
            if (CompSettings.Brokers)
            {
                IsSalesmanRowVisible = true;
                IsSalesmanRangeEnabled = true;
                IsSalesmanRangeLabelEnabled = true;
                Salesman = (string)BusyObj.os.MasterRange2Name(3);
                SelectSalesman = "";
                IsSelectSalesmanVisible = false;
                IsBrokerNameLabelEnabled = false;

            }
            else
            {
                IsSalesmanRowVisible = true;
                IsSalesmanRangeEnabled = false;
                IsSalesmanRangeLabelEnabled = false;
                IsBrokerNameLabelEnabled = false;
                Salesman = "";
                SelectSalesman = "";
                IsSelectSalesmanVisible = false;
            }
            // The backing fields are written directly and each change is raised by hand, so any
            // logic in the public setters is skipped while bindings still refresh.
            _salesEnabled = false;
            onPropertyChanged("SalesEnabled");
            _salesCancelEnabled = false;
            onPropertyChanged("SalesCancelEnabled");
            _receiptEnabled = false;
            onPropertyChanged("ReceiptEnabled");
            _receiptCancelEnabled = false;
            onPropertyChanged("ReceiptCancelEnabled");

            _sOrderEnabled = false;
            onPropertyChanged("SOrderEnabled");
            _sOrderCancelEnabled = false;
            onPropertyChanged("SOrderCancelEnabled");

            _sQuotationEnabled = false;
            onPropertyChanged("SQuotationEnabled");
            _sQuotationCancelEnabled = false;
            onPropertyChanged("SQuotationCancelEnabled");

            _sReturnEnabled = false;
            onPropertyChanged("SReturnEnabled");
            _sReturnCancelEnabled = false;
            onPropertyChanged("SReturnCancelEnabled");

            _paymentEnabled = false;
            onPropertyChanged("PaymentEnabled");
            _paymentCancelEnabled = false;
            onPropertyChanged("PaymentCancelEnabled");

            _purchaseEnabled = false;
            onPropertyChanged("PurchaseEnabled");
            _purchaseReturnEnabled = false;
            onPropertyChanged("PurchaseReturnEnabled");

            LocalTaxIncl = "";
            CentralTaxIncl = "";
            LocalPurchaseType = "";
            CentralPurchaseType = "";
            MaterialCentre = "";

            SalesSeries = "";
            SReturnSeries = "";
            SOrderSeries = "";
            SQuotationSeries = "";
            ReceiptSeries = "";
            PaymentSeries = "";

            // Runs after every transaction toggle has been set to false, so it sees the reset
            // state.
            enableDisableHeaderDetInTranRights();
            // Initialize already created these lists; creating them again leaves initVars correct
            // when it is called without Initialize.
            m_SelectedAccCol = new List<long>();
            m_SelectedItemCol = new List<long>();
            m_SelectedBrokerCol = new List<long>();
            UserRightsWarningAlarms = false;

            // The numeric defaults such as 1 and 2 are stored as they are; loadDataFromObject or
            // the save code decides what they mean.
            m_DataSyncUser.PriceChange = false;
            m_DataSyncUser.DiscChange = false;
            m_DataSyncUser.ShareInv = false;
            m_DataSyncUser.ShareReport = false;
            m_DataSyncUser.BackDateEntry = false;
            m_DataSyncUser.NegativeStock = 1;
            m_DataSyncUser.MinSalePrice = 1;
            m_DataSyncUser.SPGreaterThanMRP = 2;
            m_DataSyncUser.CreditLimit = 2;
            m_DataSyncUser.PendingBills = 1;
            m_DataSyncUser.DueBillsForOrder = false;
            m_DataSyncUser.CrLimitForClrCheq = false;
            m_DataSyncUser.PDCForCrLimit = false;
            m_DataSyncUser.PDCForDueBills = false;
            CanApproveRejectMastersVoucher = false;
            SignaturePath = "";
            m_FileName = "";
            _selectedSignatureFullPath = "";
            m_RemoveSignFlag = false;
            SignatureImageSource = null;
            IsRemoveSignEnabled = false;

            // Dashboard
            m_DataSyncUser.DashboardSalesTurnover = true;
            m_DataSyncUser.DashboardBillReceivable = true;
            m_DataSyncUser.DashboardAmountReceivable = true;
            m_DataSyncUser.DashboardPayment = true;
            m_DataSyncUser.AccountLedger = true;
            m_DataSyncUser.StockStatus = true;
            m_DataSyncUser.InactiveItems = true;
            m_DataSyncUser.TopCustomerlist = true;
            m_DataSyncUser.TopItemSoldbyQty = true;
            m_DataSyncUser.TopItemSoldbyValue = true;
            // OrderProcess is set to true only when at least one of these four features is on;
            // otherwise it keeps its current value in the DTO.
            if (CompSettings.OrderProcessing || CompSettings.EnableChallan || CompSettings.EnableSaleQuotation ||
                CompSettings.EnablePurchaseQuotation)
            {
                m_DataSyncUser.OrderProcess = true;
            }
            CanCreateMasters = true;
            CanGeneratePrintEWayBillEInvoice = false;
            m_DataSyncUser.DashboardPurchaseTurnover = true;
            m_DataSyncUser.DashboardReceipt = true;
            m_DataSyncUser.DashboardCashBalance = true;
            m_DataSyncUser.DashboardBankBalance = true;
            m_DataSyncUser.DashboardBillPayable = true;
            m_DataSyncUser.AccDayBook = true;
            m_DataSyncUser.TrialBalance = true;
            m_DataSyncUser.InactiveCustomers = true;
            m_DataSyncUser.StockLedger = true;
            m_DataSyncUser.TopSupplierlist = true;
            m_DataSyncUser.TopItemPurchasebyQty = true;
            m_DataSyncUser.TopItemPurchasebyValue = true;
            m_DataSyncUser.DashboardAmountPayable = true;

            // Trans Rights
            m_DataSyncUser.SalesListingRights = true;
            // Sales order and quotation listing rights follow their features, while the other
            // listing rights are always granted.
            if (CompSettings.OrderProcessing)
            {
                m_DataSyncUser.SOListingRights = true;
            }
            m_DataSyncUser.SRListingRights = true;
            m_DataSyncUser.PaymentListingRights = true;
            m_DataSyncUser.ReceiptListingRights = true;
            if (CompSettings.EnableSaleQuotation)
            {
                m_DataSyncUser.SQListingRights = true;
            }
            m_DataSyncUser.PurcListingRights = true;
            m_DataSyncUser.PRListingRights = true;
        }

        /// <summary>
        /// Loads the stored user in modify mode and fills the form and the account and item lists
        /// from it.
        /// </summary>
        private void loadVar()
        {
            m_SelectedAccCol = new List<long>();
            m_SelectedItemCol = new List<long>();
            m_SelectedBrokerCol = new List<long>();
            // These lists are cleared on the current DTO, which the cloud loader below may then
            // replace completely.
            m_DataSyncUser.SelectedAccCol = new List<long>();
            m_DataSyncUser.SelectedItemCol = new List<long>();
            m_DataSyncUser.SelectedBrokerCol = new List<long>();
            string errorMsg = "";
            // With an empty name no load happens and errorMsg stays empty, so loadDataFromObject
            // runs on the objects already present.
            if (!string.IsNullOrWhiteSpace(m_RecordUserName))
            {
                // Cloud sync users go into m_DataSyncUser and other users go into m_udtData, so
                // loadDataFromObject has to read the one that matches EnableCloudSync.
                if (m_EnableCloudSync)
                    m_DataSyncUser = MobileUserHelper.LoadCloudSyncUser(m_RecordUserName, ref errorMsg);
                else
                    m_udtData = MobileUserHelper.LoadMobileUser(m_RecordUserName, ref errorMsg);
            }

            if (string.IsNullOrWhiteSpace(errorMsg))
            {
                loadDataFromObject();
                // The range names in Accounts and Item, set by loadDataFromObject, are turned back
                // into numbers to fill the lists.
                loadAccList((int)BusyObj.os.Name2MasterRange(Accounts), false);
                loadItemList((int)BusyObj.os.Name2MasterRange(Item), false);
            }
            else
            {
                // On a load error the form gets no data, and the account and item lists are left
                // unfilled.
                PopupService.Instance.ShowWarning("Invalid !!", errorMsg);

            }

        }
    }
}
