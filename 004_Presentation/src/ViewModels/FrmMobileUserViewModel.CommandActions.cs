/*
 * Drives the mobile-user form's command actions: record navigation, copy and paste through a
 * static clipboard shared by all instances, report preference popups, master range selection,
 * transaction-rights fields, signature image handling and multi-series voucher creation. Popups
 * are shown through one slot: OpenPopup stores a page and a close callback, and ClosePopup clears
 * the slot before it runs that callback. Most results come back asynchronously through these close
 * callbacks, which write into m_DataSyncUser or into the selected-code lists. Behaviour branches
 * on m_InputMode, where mode 1 allows paste and mode 2 allows copy and gates the confirmed,
 * online-only signature removal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class FrmMobileUserViewModel : INotifyPropertyChanged, IKeyHandler
    {
        #region CommandActions

        public void quitRec()
        {
            // Leaves the form by popping the shared navigation stack, not by raising RequestClose
            // as backCmdExecute does.
            NavigationService.Instance.GoBack();
        }

        public void prevRec()
        {
            PrevRec();
        }

        public void nextRec()
        {
            NextRec();
        }

        public void printRec()
        {
        }

        public void pasteRec()
        {
            // Paste only works in input mode 1. It also needs something already copied, because
            // s_ClipboardData stays null until a copy runs.
            if (m_InputMode != 1) return;
            if (s_ClipboardData == null) return;

            // The clipboard object itself becomes the working record. loadDataFromObject then
            // pushes its values into the bound properties, and the label shows where the data came
            // from.
            m_DataSyncUser = s_ClipboardData;
            loadDataFromObject();
            CopyOfLabel = "(Pasted from Clipboard)";
        }

        public void copyRec()
        {
            // Copying is only offered in input mode 2, the mode where an existing record is
            // loaded.
            if (m_InputMode != 2) return;

            PopupService.Instance.ShowMessageWithResult(MessageBoxType.Information, "Copy Data !", "Proceed to:", "Duplicate Master", "Copy to Clipboard", result =>
            {
                // Result 1 hands the user name to whoever subscribes to DuplicateUserRequested.
                // This view model does no duplication itself.
                if (result == 1)
                {
                    DuplicateUserRequested?.Invoke(UserName);
                    return;
                }
                if (result == 2)
                {
                    // The snapshot goes into a static field, so any other instance of this view
                    // model can paste it later or read it through GetClipboardData.
                    s_ClipboardData = CopyRec();
                    PopupService.Instance.ShowSuccess("Master Copied !", "Master copied to Clip Board.", null);
                }
            });
        }

        public static CloudSyncUserDTO GetClipboardData()
        {
            // Returns null until copyRec has stored a snapshot.
            return s_ClipboardData;
        }

        private void accountBooksConfigExecute(object parameter)
        {
            // Each report-configuration command passes a caption to showReports. The caption has
            // to match one of the switch cases there exactly, or the popup opens in
            // AccountBookConfiguration mode.
            var reportsCol = new List<string> {
                "DayBook", "Account Ledger", "Trial Balance", "Cash Balance", "Bank Balance", "Sales", "Payment", "Receipt", "Purchase" };

            // showReports returns the same object it was given, so this assignment leaves the
            // field unchanged. The edited data arrives later, when the popup's close callback
            // runs.
            m_DataSyncUser = showReports(m_DataSyncUser, reportsCol, "Accounts Book Configuration");
        }

        private void outstandingAnalysisConfigExecute(object parameter)
        {
            var reportsCol = new List<string> {
                "Amount Receivable", "Amount Payable", "Bill Receivable", "Bill Payable" };

            m_DataSyncUser = showReports(m_DataSyncUser, reportsCol, "Outstanding Analysis Reports Configuration");
        }

        private void inventoryBooksConfigExecute(object parameter)
        {
            var reportsCol = new List<string> {
                "Stock Ledger", "Quotation/Order/Challan", "Stock Status/Stock Group" };

            m_DataSyncUser = showReports(m_DataSyncUser, reportsCol, "Inventory Books Configuration");
        }

        private void topReportsConfigExecute(object parameter)
        {
            var reportsCol = new List<string> {
                "Customers", "Suppliers", "Item Sold by Value", "Item Sold by Qty", "Item Purchased by Value", "Item Purchased by Qty" };

            m_DataSyncUser = showReports(m_DataSyncUser, reportsCol, "Top Reports Configuration");
        }

        private void othersConfigExecute(object parameter)
        {
            var reportsCol = new List<string> {
                "Inactive Item", "Inactive Customer" };

            m_DataSyncUser = showReports(m_DataSyncUser, reportsCol, "Other Reports Configuration");
        }

        private void vchListingRightsConfigExecute(object parameter)
        {
            var reportsCol = new List<string> {
                "Sales Order", "Sales Quotation", "Sales Invoice", "Receipt List", "Payment List", "Sales Return", "Purchase", "Purchase Return" };

            m_DataSyncUser = showReports(m_DataSyncUser, reportsCol, "Voucher Listing Rights Configuration");
        }

        /// Opens the new MobileUserPreference popup
        private CloudSyncUserDTO showReports(CloudSyncUserDTO config, List<string> reportCol, string caption)
        {
            // Maps the caption text to a preference mode. An unknown caption falls back to
            // AccountBookConfiguration; for example, a mistyped "Inventory Book Configuration"
            // would open the account-book page.
            var prefMode = caption switch
            {
                "Accounts Book Configuration" => MobileUserPreferenceMode.AccountBookConfiguration,
                "Outstanding Analysis Reports Configuration" => MobileUserPreferenceMode.OutstandingAnalysisReport,
                "Inventory Books Configuration" => MobileUserPreferenceMode.InventoryBook,
                "Top Reports Configuration" => MobileUserPreferenceMode.TopReportsConfiguration,
                "Voucher Listing Rights Configuration" => MobileUserPreferenceMode.VoucherListingRightsConfiguration,
                "Other Reports Configuration" => MobileUserPreferenceMode.OtherReportsConfiguration,
                _ => MobileUserPreferenceMode.AccountBookConfiguration,
            };

            // The popup view model starts from the current config. Its CloseAction goes through
            // ClosePopup, so the callback registered below actually runs.
            var prefVm = new MobileUserPreferenceViewModel(prefMode);
            prefVm.SetData(config);
            prefVm.CloseAction = () => ClosePopup();

            var prefView = new MobileUserPreference(prefVm);
            OpenPopup(prefView, () =>
            {
                // The working record is replaced only if the popup reports EntryDone; cancelling
                // keeps the previous data.
                if (prefVm.EntryDone)
                {
                    m_DataSyncUser = prefVm.GetData();
                }
            });

            // Returns before the popup closes, so the value returned is still the original config.
            return config;
        }

        #endregion

        #region Selected Master List Popups

        /// <summary>
        /// Updates the count label & selected-names label for the given masterType.
        /// </summary>
        private void updateLabelForSelected(int masterType)
        {
            // The three cases build their labels the same way. For example, selected codes
            // resolving to "A", "B" and "C" with a count of 3 give "Account - 3" and "( A, B, C
            // )". Once the joined text goes past 225 characters it is cut to its first 225
            // characters and " ...)" is added.
            switch (masterType)
            {
                case (int)EnumMasterType.Accounts:
                    {
                        var selectedCol = m_SelectedAccCol;
                        // An empty or null selection returns early without clearing the labels, so
                        // text from an earlier selection stays on screen.
                        if (selectedCol == null || selectedCol.Count == 0) return;

                        AccCountLabel = "Account - " + selectedCol.Count.ToString();
                        string selectedAccStr = "( ";
                        for (int i = 0; i < selectedCol.Count; i++)
                        {
                            // Codes that do not resolve to a name are passed to
                            // masterCode2NameIfExist unchanged, and whatever it returns is shown.
                            selectedAccStr += MasterHelper.masterCode2NameIfExist(selectedCol[i]);
                            if (i < selectedCol.Count - 1) selectedAccStr += ", ";
                        }
                        if (selectedAccStr.Length > 225)
                            SelectedAccListLabel = selectedAccStr.Substring(0, 225) + " ...)";
                        else
                            SelectedAccListLabel = selectedAccStr + " )";
                    }
                    break;

                case (int)EnumMasterType.Item:
                    {
                        var selectedCol = m_SelectedItemCol;
                        if (selectedCol == null || selectedCol.Count == 0) return;

                        ItemCountLabel = "Item - " + selectedCol.Count.ToString();
                        string selectedStr = "( ";
                        for (int i = 0; i < selectedCol.Count; i++)
                        {
                            selectedStr += MasterHelper.masterCode2NameIfExist(selectedCol[i]);
                            if (i < selectedCol.Count - 1) selectedStr += ", ";
                        }
                        if (selectedStr.Length > 225)
                            SelectedItemListLabel = selectedStr.Substring(0, 225) + " ...)";
                        else
                            SelectedItemListLabel = selectedStr + " )";
                    }
                    break;

                case (int)EnumMasterType.Broker:
                    {
                        var selectedCol = m_SelectedBrokerCol;
                        if (selectedCol == null || selectedCol.Count == 0) return;

                        // The broker caption uses the company's configured representative wording
                        // instead of a fixed word.
                        BrokerCountLabel = CompSettings.BrokerRepStr + " - " + selectedCol.Count.ToString();
                        string selectedStr = "( ";
                        for (int i = 0; i < selectedCol.Count; i++)
                        {
                            selectedStr += MasterHelper.masterCode2NameIfExist(selectedCol[i]);
                            if (i < selectedCol.Count - 1) selectedStr += ", ";
                        }
                        if (selectedStr.Length > 225)
                            SelectedBrokerListLabel = selectedStr.Substring(0, 225) + " ...)";
                        else
                            SelectedBrokerListLabel = selectedStr + " )";
                    }
                    break;
            }
        }

        public void OnAccountsRangeChanged(bool openDialog = true)
        {
            // A re-entrancy guard. If loadAccList or the popup it opens triggers another range
            // change while this call is running, the nested call returns at once instead of
            // recursing. The finally block resets the flag even if loading throws.
            if (_accRangeProcessing) return;
            _accRangeProcessing = true;
            try
            {
                // A null Accounts text is passed as an empty string, and the name-to-range lookup
                // decides what that maps to.
                loadAccList((int)BusyObj.os.Name2MasterRange(Accounts ?? ""), openDialog);
            }
            finally
            {
                _accRangeProcessing = false;
            }
        }

        public void OnItemRangeChanged(bool openDialog = true)
        {
            // Uses the same re-entrancy guard as the accounts handler, with its own flag so that
            // item and account changes do not block each other.
            if (_itemRangeProcessing) return;
            _itemRangeProcessing = true;
            try
            {
                loadItemList((int)BusyObj.os.Name2MasterRange(Item ?? ""), openDialog);
            }
            finally
            {
                _itemRangeProcessing = false;
            }
        }

        public void OnSalesmanRangeChanged(bool openDialog = true)
        {
            // Uses the same guard pattern for the salesman range, backed by the broker flag and
            // loader.
            if (_brokerRangeProcessing) return;
            _brokerRangeProcessing = true;
            try
            {
                loadBrokerList((int)BusyObj.os.Name2MasterRange(Salesman ?? ""), openDialog);
            }
            finally
            {
                _brokerRangeProcessing = false;
            }
        }

        private void loadAccList(int accRange, bool openDialog = false)
        {
            // Range 1 shows a single account name picker and range 2 shows a group picker. Range 4
            // swaps the picker for the selected-list and count labels, and any other value
            // disables the name picker and clears its text.
            if (accRange == 1)
            {
                IsSelectedAccListVisible = false;
                IsAccCountVisible = false;
                IsAccNameLabelVisible = true;
                AccNameLabel = "Account Name";
                SelectAccountHint = "Select Account";
                IsAccNameLabelEnabled = true;
                IsSelectAccountVisible = true;
            }
            else if (accRange == 2)
            {
                IsSelectedAccListVisible = false;
                IsAccCountVisible = false;
                IsAccNameLabelVisible = true;
                AccNameLabel = "Account Group";
                SelectAccountHint = "Select Group";
                IsAccNameLabelEnabled = true;
                IsSelectAccountVisible = true;
            }
            else if (accRange == 4)
            {
                IsSelectedAccListVisible = true;
                IsAccCountVisible = true;
                IsAccNameLabelVisible = false;
                SelectAccount = "";
                IsSelectAccountVisible = false;
                // Range 4 opens the multi-select popup only when openDialog is true; otherwise it
                // just redraws the labels from the codes already held. The range-changed handlers
                // pass true by default.
                if (openDialog)
                    openSelectedMastersPopup((int)EnumMasterType.Accounts, m_SelectedAccCol, () => updateLabelForSelected((int)EnumMasterType.Accounts));
                else
                    updateLabelForSelected((int)EnumMasterType.Accounts);
            }
            else
            {
                IsSelectedAccListVisible = false;
                IsAccCountVisible = false;
                IsAccNameLabelVisible = true;
                IsAccNameLabelEnabled = false;
                SelectAccount = "";
                IsSelectAccountVisible = false;
            }
            // Raised for every range value, after the visibility flags are set, so a subscriber
            // sees the final state.
            UpdateAccListRequested?.Invoke(accRange);
        }

        private void loadItemList(int itemRange, bool openDialog = false)
        {
            // Mirrors loadAccList, with item captions and item-specific flags.
            if (itemRange == 1)
            {
                IsSelectedItemListVisible = false;
                IsItemCountVisible = false;
                IsItemNameLabelVisible = true;
                ItemNameLabel = "Item Name";
                SelectItemHint = "Select Item";
                IsItemNameLabelEnabled = true;
                IsSelectItemVisible = true;
            }
            else if (itemRange == 2)
            {
                IsSelectedItemListVisible = false;
                IsItemCountVisible = false;
                IsItemNameLabelVisible = true;
                ItemNameLabel = "Item Group";
                SelectItemHint = "Select Group";
                IsItemNameLabelEnabled = true;
                IsSelectItemVisible = true;
            }
            else if (itemRange == 4)
            {
                IsSelectedItemListVisible = true;
                IsItemCountVisible = true;
                IsItemNameLabelVisible = false;
                SelectItem = "";
                IsSelectItemVisible = false;
                if (openDialog)
                    openSelectedMastersPopup((int)EnumMasterType.Item, m_SelectedItemCol, () => updateLabelForSelected((int)EnumMasterType.Item));
                else
                    updateLabelForSelected((int)EnumMasterType.Item);
            }
            else
            {
                IsSelectedItemListVisible = false;
                IsItemCountVisible = false;
                IsItemNameLabelVisible = true;
                IsItemNameLabelEnabled = false;
                SelectItem = "";
                IsSelectItemVisible = false;
            }
            // Raised on every call with the range value, as in the accounts loader.
            UpdateItemListRequested?.Invoke(itemRange);
        }

        private void loadBrokerList(int brokerRange, bool openDialog = false)
        {
            // The broker loader has no range-2 branch, so a value of 2 falls into the final else
            // and disables the name picker like any other unhandled value.
            if (brokerRange == 1)
            {
                IsSelectedBrokerListVisible = false;
                IsBrokerCountVisible = false;
                IsBrokerNameLabelVisible = true;
                // The caption is built from the company's representative wording, for example that
                // wording followed by " Name".
                BrokerNameLabel = CompSettings.BrokerRepStr + " Name";
                IsBrokerNameLabelEnabled = true;
                IsSelectSalesmanVisible = true;
            }
            else if (brokerRange == 4)
            {
                IsSelectedBrokerListVisible = true;
                IsBrokerCountVisible = true;
                IsBrokerNameLabelVisible = false;
                SelectSalesman = "";
                IsSelectSalesmanVisible = false;
                if (openDialog)
                    openSelectedMastersPopup((int)EnumMasterType.Broker, m_SelectedBrokerCol, () => updateLabelForSelected((int)EnumMasterType.Broker));
                else
                    updateLabelForSelected((int)EnumMasterType.Broker);
            }
            else
            {
                IsSelectedBrokerListVisible = false;
                IsBrokerCountVisible = false;
                IsBrokerNameLabelVisible = true;
                IsBrokerNameLabelEnabled = false;
                SelectSalesman = "";
                IsSelectSalesmanVisible = false;
            }
            UpdateBrokerListRequested?.Invoke(brokerRange);
        }

        private void enableDisableHeaderDetInTranRights()
        {
            // Sales-side rights cover invoice, order, quotation and return. Purchase-side rights
            // cover purchase and purchase return. With the non-short-circuit "|" on two bools, the
            // result is the same as "||".
            bool salesRights = SalesEnabled || SOrderEnabled || SQuotationEnabled || SReturnEnabled;
            bool purchaseRights = PurchaseEnabled || PurchaseReturnEnabled;
            bool anyRights = salesRights | purchaseRights;

            if (salesRights)
            {
                // The tax-inclusion fields matter only when sales-tax reports are on. When they
                // are shown, blank fields are filled from the stored codes, and a value the user
                // already entered is kept.
                if (CompSettings.SalesTaxReports)
                {
                    IsLocalTaxInclVisible = true;
                    IsCentralTaxInclVisible = true;
                    if (string.IsNullOrWhiteSpace(LocalTaxIncl))
                        LocalTaxIncl = MasterHelper.masterCode2NameIfExist(m_LocalSTCode);
                    if (string.IsNullOrWhiteSpace(CentralTaxIncl))
                        CentralTaxIncl = MasterHelper.masterCode2NameIfExist(m_CentralSTCode);
                }
            }
            else if (CompSettings.SalesTaxReports)
            {
                IsLocalTaxInclVisible = false;
                IsCentralTaxInclVisible = false;
                LocalTaxIncl = "";
                CentralTaxIncl = "";
            }

            // The material-centre field depends on any sales or purchase right, but only in
            // multi-godown companies. Outside that mode it is never touched here.
            if (CompSettings.MultiGodown)
            {
                if (anyRights)
                {
                    IsMaterialCentreVisible = true;
                    if (string.IsNullOrWhiteSpace(MaterialCentre))
                        MaterialCentre = MasterHelper.masterCode2NameIfExist(m_MCCode);
                }
                else
                {
                    IsMaterialCentreVisible = false;
                    MaterialCentre = "";
                }
            }

            // The purchase-type fields follow the same show-and-default or hide-and-clear pattern
            // as the sales tax fields, driven by purchase rights.
            if (purchaseRights)
            {
                if (CompSettings.SalesTaxReports)
                {
                    IsLocalPurchaseTypeVisible = true;
                    IsCentralPurchaseTypeVisible = true;
                    if (string.IsNullOrWhiteSpace(LocalPurchaseType))
                        LocalPurchaseType = MasterHelper.masterCode2NameIfExist(m_LocalPTCode);
                    if (string.IsNullOrWhiteSpace(CentralPurchaseType))
                        CentralPurchaseType = MasterHelper.masterCode2NameIfExist(m_CentralPTCode);
                }
            }
            else if (CompSettings.SalesTaxReports)
            {
                IsLocalPurchaseTypeVisible = false;
                IsCentralPurchaseTypeVisible = false;
                LocalPurchaseType = "";
                CentralPurchaseType = "";
            }
        }

        private void backCmdExecute(object obj)
        {
            // Closing is left to the RequestClose subscriber. Compare quitRec, which navigates
            // back directly.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void browseSignatureExecute(object parameter)
        {
            var fileDialog = new OpenFileDialog
            {
                Filter = "JPG Files (*.jpg)|*.jpg|BMP Files (*.bmp)|*.bmp|All Image Files|*.jpg;*.jpeg;*.bmp;*.png",
                Title = "Select Signature Image"
            };
            // A cancelled or dismissed dialog returns a result other than true and leaves the
            // current signature untouched.
            if (fileDialog.ShowDialog() != true) return;

            string fileName = fileDialog.FileName;
            // The chosen path is resolved through GetActualImageFileNameBONL. An empty result
            // means the chosen file itself is used; a non-empty result must exist on disk, or the
            // selection is rejected.
            string actualFileName = CommonFnc.GetActualImageFileNameBONL(fileName);
            if (!string.IsNullOrEmpty(actualFileName) && !File.Exists(actualFileName))
            {
                PopupService.Instance.ShowError("Could Not load !", "Signature does not exist.", null);
                return;
            }

            var fileInfo = new FileInfo(string.IsNullOrEmpty(actualFileName) ? fileName : actualFileName);
            // The size cap is 100000 bytes, measured on the resolved file. For example, a
            // 120000-byte image is refused, while a 95000-byte one passes.
            if (fileInfo.Exists && fileInfo.Length > 100000L)
            {
                PopupService.Instance.FieldInvalidMsg("Maximum File size allowed to be uploaded is 100 kb.", "Invalid File !");
                return;
            }

            // SignaturePath keeps the name picked in the dialog, while _selectedSignatureFullPath
            // holds the resolved file that is actually loaded for the preview.
            SignaturePath = fileName;
            _selectedSignatureFullPath = string.IsNullOrEmpty(actualFileName) ? fileName : actualFileName;
            loadSignatureImage(_selectedSignatureFullPath);
            IsRemoveSignEnabled = true;
        }

        private async void removeSignatureExecute(object parameter)
        {
            // In mode 2 with a stored cloud link, removal needs both an internet connection and a
            // yes/no confirmation. Only then is m_RemoveSignFlag set, marking the stored signature
            // for removal.
            if (m_InputMode == 2)
            {
                if (!string.IsNullOrEmpty(m_DataSyncUser.SignatureImageLink))
                {
                    if (await bwsService.isInternetAvailable())
                    {
                        if (PopupService.Instance.AskYesNo("Do you want to remove Signature ?", "Remove Signature ?"))
                        {
                            SignaturePath = "";
                            _selectedSignatureFullPath = "";
                            SignatureImageSource = null;
                            IsRemoveSignEnabled = false;
                            m_RemoveSignFlag = true;
                        }
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Internet Connection Error !", "Internet Connection is not available. Please connect your machine to the internet.", null);
                    }
                }
                else
                {
                    // With no stored link in mode 2, only the local selection is cleared and
                    // m_RemoveSignFlag is not set.
                    PopupService.Instance.ShowSuccess("Signature Removed !", "User Signature removed successfully.", null);
                    SignaturePath = "";
                    _selectedSignatureFullPath = "";
                    SignatureImageSource = null;
                    IsRemoveSignEnabled = false;
                }
            }
            else
            {
                // In any other mode the signature is cleared without a prompt and the removal flag
                // is set.
                SignaturePath = "";
                _selectedSignatureFullPath = "";
                SignatureImageSource = null;
                IsRemoveSignEnabled = false;
                m_RemoveSignFlag = true;
            }
        }

        private void previewSignatureExecute(object parameter)
        {
            string imagePath = "";
            // Mode 1 previews the locally chosen path. Other modes preview the stored cloud link
            // if there is one, and nothing happens when neither exists.
            if (m_InputMode == 1)
                imagePath = SignaturePath;
            else if (!string.IsNullOrEmpty(m_DataSyncUser.SignatureImageLink))
                imagePath = m_DataSyncUser.SignatureImageLink;

            if (string.IsNullOrEmpty(imagePath)) return;

            // Errors raised while building or showing the preview window, such as an unreadable
            // image path, are reported in a popup instead of escaping the command.
            try
            {
                var showImage = new FrmShowImage();
                showImage.setImagePath(imagePath);
                showImage.ShowDialog();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Preview Error", ex.Message, null);
            }
        }

        private bool canBeSavedVchSeries()
        {
            // The series name must be non-blank and at most 10 characters once trimmed. For
            // example, "  NORTH2024 " trims to 9 characters and passes.
            if (string.IsNullOrWhiteSpace(SeriesName))
            {
                PopupService.Instance.FieldInvalidMsg("Vch. Series not specified.", "Invalid Data !!");
                return false;
            }
            if (SeriesName.Trim().Length > 10)
            {
                PopupService.Instance.FieldInvalidMsg("Vch. Series Name can not be more than 10 characters.", "Invalid Data !!");
                return false;
            }
            return true;
        }

        private void browseSeriesNameExecute(object parameter)
        {
            if (!canBeSavedVchSeries()) return;

            // One series is created with the same name for each of these eight voucher types,
            // keyed by their numeric voucher-type codes.
            var vchTypes = new (int VchType, string Caption)[]
            {
                (9, "Sales"), (14, "Receipt"), (12, "Sales Order"), (26, "Sales Quotation"),
                (3, "Sales Return (Cr. Note)"), (19, "Payment"), (2, "Purchase"), (10, "Purchase Return (Dr. Note)")
            };

            var createdCol = new List<string>();
            string seriesName = SeriesName.Trim();
            foreach (var vchType in vchTypes)
            {
                // The existing code is looked up before saving. If the save returns a different
                // code, a new series was created for that type; an equal code means it was already
                // there.
                int existingCode = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(vchType.VchType, seriesName), MasterConstants.SERIES_MAST);
                long savedCode = VchHelper.SaveVchSeriesForMultiSeriesCreation(seriesName, vchType.VchType);
                if (existingCode != savedCode)
                    createdCol.Add(vchType.Caption);
            }

            if (createdCol.Count > 0)
            {
                string createdStr;
                // Builds a readable list from the types that were created. For example, ["Sales",
                // "Receipt", "Payment"] gives "Sales, Receipt and Payment.", and a single entry
                // gives "Sales.".
                if (createdCol.Count == 1)
                    createdStr = createdCol[0] + ".";
                else
                    createdStr = string.Join(", ", createdCol.GetRange(0, createdCol.Count - 1)) + " and " + createdCol[createdCol.Count - 1] + ".";
                PopupService.Instance.ShowSuccess("Series Creation !!", "Series created successfully For " + createdStr, null);
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg("Voucher Series already exists.", "Invalid Data !!");
            }
            // Subscribers are told to refresh the series list whatever the outcome, including when
            // nothing new was created.
            SeriesListRefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        private void userRightsWarningConfigExecute(object parameter)
        {
            // The rights popup starts from the current working record, and its close action goes
            // through ClosePopup so the registered callback runs.
            var rightsVm = new CSUserRightsViewModel();
            rightsVm.SetData(m_DataSyncUser);
            rightsVm.CloseAction = () => ClosePopup();

            var rightsView = new CSUserRights(rightsVm);
            OpenPopup(rightsView, () =>
            {
                if (rightsVm.EntryDone)
                {
                    rightsVm.GetData();
                }
            });
        }

        /// <summary>
        /// Raised just before a master-selection popup opens, so the view can close any open
        /// dropdowns first.
        /// </summary>
        public event EventHandler RequestCloseDropdowns;

        /// <summary>
        /// Opens the SelectMast popup for the given master type.
        /// </summary>
        private void openSelectedMastersPopup(int masterType, List<long> selectedCodes, Action onDone)
        {
            // Dropdowns are closed before the popup is shown so none stays open over it.
            RequestCloseDropdowns?.Invoke(this, EventArgs.Empty);

            // The current selected codes seed the selection popup, so previously chosen masters
            // show as already selected.
            var selectMast = new SelectMast(masterType, selectedCodes, 0, 0, false, "");
            var selectMastVm = selectMast.ViewModel;

            selectMastVm.RequestModalClose += (sender, success) =>
            {
                if (success)
                {
                    var newSelected = selectMastVm.GetSelectedCodes();
                    // The caller's list is changed in place instead of being replaced. This is how
                    // m_SelectedAccCol and the other selected-code fields pick up the new
                    // selection without being reassigned.
                    selectedCodes.Clear();
                    selectedCodes.AddRange(newSelected);
                }
                // OpenPopup below is called without a callback, so ClosePopup finds no stored
                // callback to run. The label refresh is done through onDone instead, after the
                // popup has closed.
                ClosePopup();
                onDone?.Invoke();
            };

            OpenPopup(selectMast);
        }

        #endregion

        #region Popup Management (MVVM-compliant)

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; onPropertyChanged(nameof(IsPopupOpen)); }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// Only one popup at a time is tracked. Opening another before closing replaces both the
        /// page and the pending close callback, and the earlier callback is then never run.
        /// </summary>
        public void OpenPopup(object page, Action onClose = null)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// The popup is hidden first, then the callback is taken out of its slot before it runs.
        /// That way a callback that opens a new popup keeps that popup's callback, and a second
        /// ClosePopup call does not run the old one again.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
            var cb = _onPopupClosed;
            _onPopupClosed = null;
            cb?.Invoke();
        }

        #endregion

        private void loadSignatureImage(string filePath)
        {
            // A missing or empty path, or any failure while decoding, leaves no image shown.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(filePath, UriKind.Absolute);
                    // With OnLoad the whole file is read during EndInit, so the file is not kept
                    // open. IgnoreImageCache makes a replaced file at the same path load fresh.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmap.EndInit();
                    // Freezing makes the bitmap read-only, so it can be used from threads other
                    // than the one that created it.
                    bitmap.Freeze();
                    SignatureImageSource = bitmap;
                }
                catch
                {
                    SignatureImageSource = null;
                }
            }
            else
            {
                SignatureImageSource = null;
            }
        }

        private void downloadSignatureOnLoad()
        {
            string signatureLink = m_DataSyncUser.SignatureImageLink ?? "";

            // When cloud-sync credentials exist, the signature is downloaded using the stored
            // token and the user id. A downloaded file that exists on disk is loaded and becomes
            // the working path.
            if (csLoginService.CheckIfUIDExistsForCloudSync(out long uid, out string token, out string _))
            {
                m_UID = uid;
                string downloadedPath = csLoginService.DownloadUserSignature(signatureLink, token, "", m_UID, UserName);
                if (!string.IsNullOrEmpty(downloadedPath) && File.Exists(downloadedPath))
                {
                    loadSignatureImage(downloadedPath);
                    _selectedSignatureFullPath = downloadedPath;
                    if (m_InputMode == 2)
                        SignaturePath = CommonFnc.GetActualImageFileNameBONL(downloadedPath);
                    m_FileName = SignaturePath;
                    IsRemoveSignEnabled = true;
                    return;
                }
                // If the download gives no usable file, the cloud link itself is kept as the path
                // and removal stays enabled, but no image is shown.
                if (!string.IsNullOrEmpty(signatureLink))
                {
                    SignaturePath = signatureLink;
                    m_FileName = signatureLink;
                    IsRemoveSignEnabled = true;
                    return;
                }
                // With credentials but no file and no link, the signature fields are cleared and
                // removal is disabled.
                SignaturePath = "";
                SignatureImageSource = null;
                IsRemoveSignEnabled = false;
                return;
            }

            // Without cloud-sync credentials, nothing is downloaded; only a non-empty link is
            // recorded, and the image area is left unchanged.
            if (!string.IsNullOrEmpty(signatureLink))
            {
                SignaturePath = signatureLink;
                m_FileName = signatureLink;
                IsRemoveSignEnabled = true;
            }
        }
    }
}
