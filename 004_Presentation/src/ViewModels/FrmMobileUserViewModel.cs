/*
 * Holds the bindable state of a WPF form built around a user name, a masked password and
 * confirmation, a signature image, account, item and salesman selection fields, tax and
 * purchase-type labels, a set of per-voucher-type on/off toggles with series names, and several
 * rights flags. Every settable property stores its value and raises PropertyChanged through
 * onPropertyChanged. The password boxes bind to star strings, and the real text is rebuilt from
 * each edit. Each voucher toggle reads its series code field when it turns on, so those code
 * fields must be filled before the toggles are set. Commands and events let the form and its owner
 * act on this state.
 */
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Domain;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Presentation.ViewModels
{
    public partial class FrmMobileUserViewModel : INotifyPropertyChanged, IKeyHandler
    {
        private int m_InputMode;
        private bool m_EnableCloudSync;
        private CloudSyncUserDTO m_DataSyncUser;
        private GeneralDTO m_udtData;
        /// <summary>
        /// A plain public field rather than a property, so changing it raises no PropertyChanged
        /// and bindings never see the change.
        /// </summary>
        public bool isLoadingData;

        /// <summary>
        /// The series code fields in this block feed the toggle setters below only at the moment a
        /// toggle turns on: m_SaleVchSeriesCode for SalesEnabled, m_SRVchSeriesCode for
        /// SReturnEnabled, m_SOVchSeriesCode for SOrderEnabled, m_SQVchSeriesCode for
        /// SQuotationEnabled, m_ReceiptVchSeriesCode for ReceiptEnabled, m_PaymentVchSeriesCode for
        /// PaymentEnabled, m_PurcVchSeriesCode for PurchaseEnabled and m_PRVchSeriesCode for
        /// PurchaseReturnEnabled. If a code changes while its toggle is already on, the shown
        /// series stays the same until the toggle goes off and on again.
        /// </summary>
        private long m_SaleVchSeriesCode;
        private long m_ReceiptVchSeriesCode;
        private long m_SOVchSeriesCode;
        private long m_SQVchSeriesCode;
        private long m_LocalSTCode;
        private long m_CentralSTCode;
        private long m_MCCode;
        private long m_SRVchSeriesCode;
        private long m_PaymentVchSeriesCode;
        private long m_PurcVchSeriesCode;
        private long m_PRVchSeriesCode;
        private long m_LocalPTCode;
        private long m_CentralPTCode;

        private bool m_RemoveSignFlag;
        private long m_UID;
        private bool m_QuitAfterSaving;
        private string m_FileName;

        private List<string> m_VchCol;

        private string m_LastAdded;
        private string m_RecordUserName;
        private string m_InvalidMsg;
        private bool m_LoadDataFromPreDefinedUDT;
        private CloudSyncUserDTO m_PreDefinedUdtData;
        private bool m_UsedForDuplicateVch;
        private string m_PasteSourceUserName;

        /// <summary>
        /// Raised by every property setter in this class through onPropertyChanged, always with the
        /// property's own name and sometimes also with the names of properties computed from it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private string _copyOfLabel = "";
        public string CopyOfLabel
        {
            get => _copyOfLabel;
            // IsCopyOfLabelVisible is computed from the same field, so it must be raised here too.
            // Without that second notification, a bound visibility would keep its old value after
            // the label changes.
            set { _copyOfLabel = value; onPropertyChanged(nameof(CopyOfLabel)); onPropertyChanged(nameof(IsCopyOfLabelVisible)); }
        }
        /// <summary>
        /// True for any non-empty text, including text made only of spaces.
        /// </summary>
        public bool IsCopyOfLabelVisible => !string.IsNullOrEmpty(_copyOfLabel);

        private TopBarMenuMasterViewModel _topMenu;
        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set { _topMenu = value; onPropertyChanged(nameof(TopMenu)); }
        }


        private string _userName = "";
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                onPropertyChanged(nameof(UserName));
                // AreCredentialsEntered depends on the user name, so it is raised after every
                // change to it. That keeps anything bound to it, such as an enabled state, up to
                // date.
                onPropertyChanged(nameof(AreCredentialsEntered));
            }
        }

        /// <summary>
        /// A user name of only spaces counts as missing, but the password is checked only for
        /// emptiness. So a password made of a single space counts as entered, while a user name of
        /// "  " does not.
        /// </summary>
        public bool AreCredentialsEntered =>
            !string.IsNullOrWhiteSpace(_userName) &&
            !string.IsNullOrEmpty(_realPassword);

        /// <summary>
        /// _isUpdatingPasswordMask blocks the write-back a binding may send while this class is
        /// raising its own notifications. _isSettingPasswordFromCode makes the setter store the
        /// incoming text as plain text instead of treating it as masked box text.
        /// </summary>
        private bool _isUpdatingPasswordMask = false;
        private bool _isSettingPasswordFromCode = false;

        public string Password
        {
            // The box only ever sees one star per real character, so a stored "abc" is shown as
            // "***".
            get => new string('*', _realPassword.Length);
            set
            {
                // This guard is true only while the notifications at the end of this setter run.
                // Any value pushed back during that window is dropped, so the mask cannot be fed
                // back into ApplyMaskedEdit.
                if (_isUpdatingPasswordMask)
                    return;

                // A null from the binding is treated like an empty box. Applied to a non-empty
                // stored value, it clears the password, because ApplyMaskedEdit returns an empty
                // substring for empty input.
                string input = value ?? "";

                // Code that assigns a real password should set _isSettingPasswordFromCode around
                // the assignment. Otherwise any '*' in the value would be read as a placeholder
                // for a stored character.
                if (_isSettingPasswordFromCode)
                {
                    _realPassword = input;
                }
                else
                {
                    // When the box sends back exactly the current mask, nothing was edited.
                    // Returning here skips the rebuild and the extra notifications.
                    string maskedCurrent = new string('*', _realPassword.Length);
                    if (input == maskedCurrent)
                        return;

                    // The stars before the first and after the last non-'*' keep the stored
                    // characters at those ends, and the text between them replaces the rest. For
                    // example, with "ab" stored and the box sending "*x*", 'x' goes in at index 1,
                    // giving "axb".
                    _realPassword = ApplyMaskedEdit(_realPassword, input);
                }

                // Both notifications are raised with the guard on: Password so the box redraws its
                // stars for the new length, and AreCredentialsEntered because an empty or
                // non-empty password changes it.
                _isUpdatingPasswordMask = true;
                onPropertyChanged(nameof(Password));
                onPropertyChanged(nameof(AreCredentialsEntered));
                _isUpdatingPasswordMask = false;
            }
        }

        /// <summary>
        /// The confirmation box uses the same masking scheme as Password, with its own pair of
        /// guard flags so edits in one box cannot block or mix with the other.
        /// </summary>
        private bool _isUpdatingRePasswordMask = false;
        private bool _isSettingRePasswordFromCode = false;

        public string RePassword
        {
            get => new string('*', _realRePassword.Length);
            set
            {
                if (_isUpdatingRePasswordMask)
                    return;

                string input = value ?? "";

                if (_isSettingRePasswordFromCode)
                {
                    _realRePassword = input;
                }
                else
                {
                    string maskedCurrent = new string('*', _realRePassword.Length);
                    if (input == maskedCurrent)
                        return;

                    _realRePassword = ApplyMaskedEdit(_realRePassword, input);
                }

                _isUpdatingRePasswordMask = true;
                // Only RePassword is raised here, because AreCredentialsEntered reads the user
                // name and the first password only.
                onPropertyChanged(nameof(RePassword));
                _isUpdatingRePasswordMask = false;
            }
        }

        /// <summary>
        /// Rebuilds a real value from the masked text sent back by the box. Text made only of
        /// stars gives no position, so it is taken as an edit at the end.
        /// </summary>
        private static string ApplyMaskedEdit(string real, string input)
        {
            // Finds the span of typed characters, meaning every character that is not '*'. first
            // and last stay at -1 when there are none.
            int first = -1, last = -1;
            for (int i = 0; i < input.Length; i++)
                if (input[i] != '*') { if (first < 0) first = i; last = i; }
            // With no typed characters, only the length carries meaning. For a stored "abc", input
            // "**" keeps "ab" and input "****" gives "abc*". A star typed at the end is stored as
            // a literal '*'.
            if (first < 0)
                return input.Length > real.Length
                    ? real + new string('*', input.Length - real.Length)
                    : real.Substring(0, input.Length);
            // The number of stored characters kept at the front. It is capped at the stored
            // length, so typing past the end keeps the whole old value as the prefix.
            int prefix = Math.Min(first, real.Length);
            // The number of stored characters kept at the back. It is capped so that prefix plus
            // suffix never exceeds the stored length, which stops the two ends from overlapping.
            // Because prefix is at most first and suffix is at most the stars after last, the
            // middle always holds every typed character.
            int suffix = Math.Min(input.Length - last - 1, real.Length - prefix);
            // Worked example: stored "abcd", input "*Z*" (the middle two characters replaced by
            // Z). first=1 and last=1, so prefix=1 and suffix=min(1, 3)=1, giving "a" + "Z" + "d" =
            // "aZd". Any stars that fall inside the middle span are kept as literal '*'
            // characters.
            return real.Substring(0, prefix)
                + input.Substring(prefix, input.Length - prefix - suffix)
                + real.Substring(real.Length - suffix);
        }

        private string _signaturePath = "";
        public string SignaturePath
        {
            get => _signaturePath;
            set { _signaturePath = value; onPropertyChanged(nameof(SignaturePath)); }
        }

        private BitmapImage _signatureImageSource = null;
        public BitmapImage SignatureImageSource
        {
            get => _signatureImageSource;
            set { _signatureImageSource = value; onPropertyChanged(nameof(SignatureImageSource)); }
        }

        private bool _isRemoveSignEnabled = false;
        public bool IsRemoveSignEnabled
        {
            get => _isRemoveSignEnabled;
            set { _isRemoveSignEnabled = value; onPropertyChanged(nameof(IsRemoveSignEnabled)); }
        }

        /// <summary>
        /// The string and bool properties from here down the form follow one pattern: store the
        /// value, then raise the property's own name. None of them compares with the old value, so
        /// assigning the same value still raises PropertyChanged.
        /// </summary>
        private string _accounts = "";
        public string Accounts { get => _accounts; set { _accounts = value; onPropertyChanged(nameof(Accounts)); } }

        private string _selectAccount = "";
        public string SelectAccount { get => _selectAccount; set { _selectAccount = value; onPropertyChanged(nameof(SelectAccount)); } }

        private string _item = "";
        public string Item { get => _item; set { _item = value; onPropertyChanged(nameof(Item)); } }

        private string _selectItem = "";
        public string SelectItem { get => _selectItem; set { _selectItem = value; onPropertyChanged(nameof(SelectItem)); } }

        private string _salesman = "";
        public string Salesman { get => _salesman; set { _salesman = value; onPropertyChanged(nameof(Salesman)); } }

        private string _selectSalesman = "";
        public string SelectSalesman { get => _selectSalesman; set { _selectSalesman = value; onPropertyChanged(nameof(SelectSalesman)); } }


        private string _localTaxIncl = "";
        public string LocalTaxIncl { get => _localTaxIncl; set { _localTaxIncl = value; onPropertyChanged(nameof(LocalTaxIncl)); } }

        private string _centralTaxIncl = "";
        public string CentralTaxIncl { get => _centralTaxIncl; set { _centralTaxIncl = value; onPropertyChanged(nameof(CentralTaxIncl)); } }

        private string _centralSaleLabel = "";
        public string CentralSaleLabel { get => _centralSaleLabel; set { _centralSaleLabel = value; onPropertyChanged(nameof(CentralSaleLabel)); } }

        private string _centralPurchaseLabel = "";
        public string CentralPurchaseLabel { get => _centralPurchaseLabel; set { _centralPurchaseLabel = value; onPropertyChanged(nameof(CentralPurchaseLabel)); } }

        private string _centralTaxLabel = "";
        public string CentralTaxLabel { get => _centralTaxLabel; set { _centralTaxLabel = value; onPropertyChanged(nameof(CentralTaxLabel)); } }

        private bool _isLocalTaxInclVisible = false;
        public bool IsLocalTaxInclVisible { get => _isLocalTaxInclVisible; set { _isLocalTaxInclVisible = value; onPropertyChanged(nameof(IsLocalTaxInclVisible)); } }

        private bool _isCentralTaxInclVisible = false;
        public bool IsCentralTaxInclVisible { get => _isCentralTaxInclVisible; set { _isCentralTaxInclVisible = value; onPropertyChanged(nameof(IsCentralTaxInclVisible)); } }

        private string _localPurchaseType = "";
        public string LocalPurchaseType { get => _localPurchaseType; set { _localPurchaseType = value; onPropertyChanged(nameof(LocalPurchaseType)); } }

        private string _centralPurchaseType = "";
        public string CentralPurchaseType { get => _centralPurchaseType; set { _centralPurchaseType = value; onPropertyChanged(nameof(CentralPurchaseType)); } }

        private bool _isLocalPurchaseTypeVisible = false;
        public bool IsLocalPurchaseTypeVisible { get => _isLocalPurchaseTypeVisible; set { _isLocalPurchaseTypeVisible = value; onPropertyChanged(nameof(IsLocalPurchaseTypeVisible)); } }

        private bool _isCentralPurchaseTypeVisible = false;
        public bool IsCentralPurchaseTypeVisible { get => _isCentralPurchaseTypeVisible; set { _isCentralPurchaseTypeVisible = value; onPropertyChanged(nameof(IsCentralPurchaseTypeVisible)); } }

        private string _materialCentre = "";
        public string MaterialCentre { get => _materialCentre; set { _materialCentre = value; onPropertyChanged(nameof(MaterialCentre)); } }

        private bool _isMaterialCentreVisible = false;
        public bool IsMaterialCentreVisible { get => _isMaterialCentreVisible; set { _isMaterialCentreVisible = value; onPropertyChanged(nameof(IsMaterialCentreVisible)); } }

        private bool _isSelectAccountVisible = false;
        public bool IsSelectAccountVisible { get => _isSelectAccountVisible; set { _isSelectAccountVisible = value; onPropertyChanged(nameof(IsSelectAccountVisible)); } }

        private bool _isSelectItemVisible = false;
        public bool IsSelectItemVisible { get => _isSelectItemVisible; set { _isSelectItemVisible = value; onPropertyChanged(nameof(IsSelectItemVisible)); } }

        /// <summary>
        /// These label and flag properties keep the same store-and-notify pattern. They never touch
        /// each other, so showing a label and enabling it are two separate assignments.
        /// </summary>
        public bool IsSalesmanRangeEnabled { get => _isSalesmanRangeEnabled; set { _isSalesmanRangeEnabled = value; onPropertyChanged(nameof(IsSalesmanRangeEnabled)); } }

        private bool _isSelectSalesmanVisible = false;
        public bool IsSelectSalesmanVisible { get => _isSelectSalesmanVisible; set { _isSelectSalesmanVisible = value; onPropertyChanged(nameof(IsSelectSalesmanVisible)); } }

        public string SelectedAccListLabel { get => _selectedAccListLabel; set { _selectedAccListLabel = value; onPropertyChanged(nameof(SelectedAccListLabel)); } }

        private bool _isSelectedAccListVisible = false;
        public bool IsSelectedAccListVisible { get => _isSelectedAccListVisible; set { _isSelectedAccListVisible = value; onPropertyChanged(nameof(IsSelectedAccListVisible)); } }

        public string SelectedItemListLabel { get => _selectedItemListLabel; set { _selectedItemListLabel = value; onPropertyChanged(nameof(SelectedItemListLabel)); } }

        private bool _isSelectedItemListVisible = false;
        public bool IsSelectedItemListVisible { get => _isSelectedItemListVisible; set { _isSelectedItemListVisible = value; onPropertyChanged(nameof(IsSelectedItemListVisible)); } }

        public string SelectedBrokerListLabel { get => _selectedBrokerListLabel; set { _selectedBrokerListLabel = value; onPropertyChanged(nameof(SelectedBrokerListLabel)); } }

        private bool _isSelectedBrokerListVisible = false;
        public bool IsSelectedBrokerListVisible { get => _isSelectedBrokerListVisible; set { _isSelectedBrokerListVisible = value; onPropertyChanged(nameof(IsSelectedBrokerListVisible)); } }

        public string AccCountLabel { get => _accCountLabel; set { _accCountLabel = value; onPropertyChanged(nameof(AccCountLabel)); } }

        private bool _isAccCountVisible = false;
        public bool IsAccCountVisible { get => _isAccCountVisible; set { _isAccCountVisible = value; onPropertyChanged(nameof(IsAccCountVisible)); } }

        public string ItemCountLabel { get => _itemCountLabel; set { _itemCountLabel = value; onPropertyChanged(nameof(ItemCountLabel)); } }

        private bool _isItemCountVisible = false;
        public bool IsItemCountVisible { get => _isItemCountVisible; set { _isItemCountVisible = value; onPropertyChanged(nameof(IsItemCountVisible)); } }

        public string BrokerCountLabel { get => _brokerCountLabel; set { _brokerCountLabel = value; onPropertyChanged(nameof(BrokerCountLabel)); } }

        private bool _isBrokerCountVisible = false;
        public bool IsBrokerCountVisible { get => _isBrokerCountVisible; set { _isBrokerCountVisible = value; onPropertyChanged(nameof(IsBrokerCountVisible)); } }

        public string AccNameLabel { get => _accNameLabel; set { _accNameLabel = value; onPropertyChanged(nameof(AccNameLabel)); } }

        public string SelectAccountHint { get => _selectAccountHint; set { _selectAccountHint = value; onPropertyChanged(nameof(SelectAccountHint)); } }

        public bool IsAccNameLabelVisible { get => _isAccNameLabelVisible; set { _isAccNameLabelVisible = value; onPropertyChanged(nameof(IsAccNameLabelVisible)); } }

        public bool IsAccNameLabelEnabled { get => _isAccNameLabelEnabled; set { _isAccNameLabelEnabled = value; onPropertyChanged(nameof(IsAccNameLabelEnabled)); } }

        public string ItemNameLabel { get => _itemNameLabel; set { _itemNameLabel = value; onPropertyChanged(nameof(ItemNameLabel)); } }

        public string SelectItemHint { get => _selectItemHint; set { _selectItemHint = value; onPropertyChanged(nameof(SelectItemHint)); } }

        public bool IsItemNameLabelVisible { get => _isItemNameLabelVisible; set { _isItemNameLabelVisible = value; onPropertyChanged(nameof(IsItemNameLabelVisible)); } }

        public bool IsItemNameLabelEnabled { get => _isItemNameLabelEnabled; set { _isItemNameLabelEnabled = value; onPropertyChanged(nameof(IsItemNameLabelEnabled)); } }

        public bool IsSalesmanRangeLabelEnabled { get => _isSalesmanRangeLabelEnabled; set { _isSalesmanRangeLabelEnabled = value; onPropertyChanged(nameof(IsSalesmanRangeLabelEnabled)); } }

        public string BrokerNameLabel { get => _brokerNameLabel; set { _brokerNameLabel = value; onPropertyChanged(nameof(BrokerNameLabel)); } }

        public bool IsSalesmanRowVisible { get => _isSalesmanRowVisible; set { _isSalesmanRowVisible = value; onPropertyChanged(nameof(IsSalesmanRowVisible)); } }

        public bool IsBrokerNameLabelVisible { get => _isBrokerNameLabelVisible; set { _isBrokerNameLabelVisible = value; onPropertyChanged(nameof(IsBrokerNameLabelVisible)); } }

        public bool IsBrokerNameLabelEnabled { get => _isBrokerNameLabelEnabled; set { _isBrokerNameLabelEnabled = value; onPropertyChanged(nameof(IsBrokerNameLabelEnabled)); } }


        /// <summary>
        /// Plain flags; setting one enables nothing else, unlike the voucher toggles below.
        /// </summary>
        private bool _isApproveRejectEnabled;
        public bool IsApproveRejectEnabled { get => _isApproveRejectEnabled; set { _isApproveRejectEnabled = value; onPropertyChanged(nameof(IsApproveRejectEnabled)); } }

        private bool _isEWayEInvEnabled;
        public bool IsEWayEInvEnabled { get => _isEWayEInvEnabled; set { _isEWayEInvEnabled = value; onPropertyChanged(nameof(IsEWayEInvEnabled)); } }

        private bool _createNewSeriesEnabled = false;
        /// <summary>
        /// Turning this off also clears SeriesName. CreateNewSeriesEnabled is raised first and
        /// SeriesName second, so a name typed earlier does not survive a disable and re-enable.
        /// </summary>
        public bool CreateNewSeriesEnabled
        {
            get => _createNewSeriesEnabled;
            set
            {
                _createNewSeriesEnabled = value;
                onPropertyChanged(nameof(CreateNewSeriesEnabled));
                if (!value) SeriesName = "";
            }
        }

        private string _seriesName = "";
        public string SeriesName { get => _seriesName; set { _seriesName = value; onPropertyChanged(nameof(SeriesName)); } }

        private bool _salesEnabled = false;
        /// <summary>
        /// One of the voucher toggles. It returns early when the value is unchanged. Otherwise,
        /// turning it on enables the matching cancel flag and fills the series text from
        /// m_SaleVchSeriesCode through MasterHelper, and turning it off disables cancel and clears
        /// the series.
        /// </summary>
        public bool SalesEnabled
        {
            get => _salesEnabled;
            set
            {
                // Without this check, re-asserting true would look up the series again and
                // overwrite any series text edited since the toggle was turned on.
                if (_salesEnabled == value) return;
                _salesEnabled = value;
                onPropertyChanged(nameof(SalesEnabled));
                // The series name is looked up from the stored code each time the toggle turns on.
                // A user who turns it off and on again therefore loses a series they edited and
                // gets the stored one back.
                if (value)
                {
                    SalesCancelEnabled = true;
                    SalesSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_SaleVchSeriesCode));
                }
                else { SalesCancelEnabled = false; SalesSeries = ""; }
                // Called last, once the toggle, cancel flag and series all hold their new values.
                enableDisableHeaderDetInTranRights();
            }
        }

        private string _salesSeries = "";
        public string SalesSeries { get => _salesSeries; set { _salesSeries = value; onPropertyChanged(nameof(SalesSeries)); } }

        private bool _salesCancelEnabled = false;
        public bool SalesCancelEnabled { get => _salesCancelEnabled; set { _salesCancelEnabled = value; onPropertyChanged(nameof(SalesCancelEnabled)); } }

        private bool _sReturnEnabled = false;
        /// <summary>
        /// Same behaviour as SalesEnabled, using m_SRVchSeriesCode and the SReturn cancel and
        /// series properties.
        /// </summary>
        public bool SReturnEnabled
        {
            get => _sReturnEnabled;
            set
            {
                if (_sReturnEnabled == value) return;
                _sReturnEnabled = value;
                onPropertyChanged(nameof(SReturnEnabled));
                if (value)
                {
                    SReturnCancelEnabled = true;
                    SReturnSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_SRVchSeriesCode));
                }
                else { SReturnCancelEnabled = false; SReturnSeries = ""; }
                enableDisableHeaderDetInTranRights();
            }
        }

        private string _sReturnSeries = "";
        public string SReturnSeries { get => _sReturnSeries; set { _sReturnSeries = value; onPropertyChanged(nameof(SReturnSeries)); } }

        private bool _sReturnCancelEnabled = false;
        public bool SReturnCancelEnabled { get => _sReturnCancelEnabled; set { _sReturnCancelEnabled = value; onPropertyChanged(nameof(SReturnCancelEnabled)); } }

        private bool _sOrderEnabled = false;
        /// <summary>
        /// Same behaviour as SalesEnabled, using m_SOVchSeriesCode and the SOrder cancel and series
        /// properties.
        /// </summary>
        public bool SOrderEnabled
        {
            get => _sOrderEnabled;
            set
            {
                if (_sOrderEnabled == value) return;
                _sOrderEnabled = value;
                onPropertyChanged(nameof(SOrderEnabled));
                if (value)
                {
                    SOrderCancelEnabled = true;
                    SOrderSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_SOVchSeriesCode));
                }
                else { SOrderCancelEnabled = false; SOrderSeries = ""; }
                enableDisableHeaderDetInTranRights();
            }
        }

        private string _sOrderSeries = "";
        public string SOrderSeries { get => _sOrderSeries; set { _sOrderSeries = value; onPropertyChanged(nameof(SOrderSeries)); } }

        private bool _sOrderCancelEnabled = false;
        public bool SOrderCancelEnabled { get => _sOrderCancelEnabled; set { _sOrderCancelEnabled = value; onPropertyChanged(nameof(SOrderCancelEnabled)); } }

        /// <summary>
        /// Read fresh from the company settings on each get. This class raises no PropertyChanged
        /// for it, so a settings change after binding is not seen.
        /// </summary>
        public bool ShowSalesOrder => Controller.Constants.CompSettings.OrderProcessing;

        /// <summary>
        /// Separate from SOrderEnabled: this flag is a plain store-and-notify value, and setting it
        /// neither turns the toggle on or off nor fills a series.
        /// </summary>
        private bool _isSOrderToggleEnabled = false;
        public bool IsSOrderToggleEnabled { get => _isSOrderToggleEnabled; set { _isSOrderToggleEnabled = value; onPropertyChanged(nameof(IsSOrderToggleEnabled)); } }

        private bool _sQuotationEnabled = false;
        /// <summary>
        /// Same behaviour as SalesEnabled, using m_SQVchSeriesCode and the SQuotation cancel and
        /// series properties.
        /// </summary>
        public bool SQuotationEnabled
        {
            get => _sQuotationEnabled;
            set
            {
                if (_sQuotationEnabled == value) return;
                _sQuotationEnabled = value;
                onPropertyChanged(nameof(SQuotationEnabled));
                if (value)
                {
                    SQuotationCancelEnabled = true;
                    SQuotationSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_SQVchSeriesCode));
                }
                else { SQuotationCancelEnabled = false; SQuotationSeries = ""; }
                enableDisableHeaderDetInTranRights();
            }
        }

        private string _sQuotationSeries = "";
        public string SQuotationSeries { get => _sQuotationSeries; set { _sQuotationSeries = value; onPropertyChanged(nameof(SQuotationSeries)); } }

        private bool _sQuotationCancelEnabled = false;
        public bool SQuotationCancelEnabled { get => _sQuotationCancelEnabled; set { _sQuotationCancelEnabled = value; onPropertyChanged(nameof(SQuotationCancelEnabled)); } }

        /// <summary>
        /// Like ShowSalesOrder, it reads the company settings on every get and raises no
        /// notification of its own.
        /// </summary>
        public bool ShowSalesQuotation => Controller.Constants.CompSettings.EnableSaleQuotation;

        private bool _isSQuotationToggleEnabled = false;
        public bool IsSQuotationToggleEnabled { get => _isSQuotationToggleEnabled; set { _isSQuotationToggleEnabled = value; onPropertyChanged(nameof(IsSQuotationToggleEnabled)); } }

        private bool _receiptEnabled = false;
        /// <summary>
        /// Same on/off handling as SalesEnabled with m_ReceiptVchSeriesCode, but this setter does
        /// not call enableDisableHeaderDetInTranRights.
        /// </summary>
        public bool ReceiptEnabled
        {
            get => _receiptEnabled;
            set
            {
                if (_receiptEnabled == value) return;
                _receiptEnabled = value;
                onPropertyChanged(nameof(ReceiptEnabled));
                if (value)
                {
                    ReceiptCancelEnabled = true;
                    ReceiptSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_ReceiptVchSeriesCode));
                }
                else { ReceiptCancelEnabled = false; ReceiptSeries = ""; }
            }
        }

        private string _receiptSeries = "";
        public string ReceiptSeries { get => _receiptSeries; set { _receiptSeries = value; onPropertyChanged(nameof(ReceiptSeries)); } }

        private bool _receiptCancelEnabled = false;
        public bool ReceiptCancelEnabled { get => _receiptCancelEnabled; set { _receiptCancelEnabled = value; onPropertyChanged(nameof(ReceiptCancelEnabled)); } }

        private bool _paymentEnabled = false;
        /// <summary>
        /// Same on/off handling as ReceiptEnabled with m_PaymentVchSeriesCode, and it also does not
        /// call enableDisableHeaderDetInTranRights.
        /// </summary>
        public bool PaymentEnabled
        {
            get => _paymentEnabled;
            set
            {
                if (_paymentEnabled == value) return;
                _paymentEnabled = value;
                onPropertyChanged(nameof(PaymentEnabled));
                if (value)
                {
                    PaymentCancelEnabled = true;
                    PaymentSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_PaymentVchSeriesCode));
                }
                else { PaymentCancelEnabled = false; PaymentSeries = ""; }
            }
        }

        private string _paymentSeries = "";
        public string PaymentSeries { get => _paymentSeries; set { _paymentSeries = value; onPropertyChanged(nameof(PaymentSeries)); } }

        private bool _paymentCancelEnabled = false;
        public bool PaymentCancelEnabled { get => _paymentCancelEnabled; set { _paymentCancelEnabled = value; onPropertyChanged(nameof(PaymentCancelEnabled)); } }

        private bool _purchaseEnabled = false;
        /// <summary>
        /// Same behaviour as SalesEnabled, using m_PurcVchSeriesCode and ending with the call to
        /// enableDisableHeaderDetInTranRights.
        /// </summary>
        public bool PurchaseEnabled
        {
            get => _purchaseEnabled;
            set
            {
                if (_purchaseEnabled == value) return;
                _purchaseEnabled = value;
                onPropertyChanged(nameof(PurchaseEnabled));
                if (value)
                {
                    PurchaseCancelEnabled = true;
                    PurchaseSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_PurcVchSeriesCode));
                }
                else { PurchaseCancelEnabled = false; PurchaseSeries = ""; }
                enableDisableHeaderDetInTranRights();
            }
        }

        private string _purchaseSeries = "";
        public string PurchaseSeries { get => _purchaseSeries; set { _purchaseSeries = value; onPropertyChanged(nameof(PurchaseSeries)); } }

        private bool _purchaseCancelEnabled = false;
        public bool PurchaseCancelEnabled { get => _purchaseCancelEnabled; set { _purchaseCancelEnabled = value; onPropertyChanged(nameof(PurchaseCancelEnabled)); } }

        private bool _purchaseReturnEnabled = false;
        /// <summary>
        /// Same behaviour as SalesEnabled, using m_PRVchSeriesCode and ending with the call to
        /// enableDisableHeaderDetInTranRights.
        /// </summary>
        public bool PurchaseReturnEnabled
        {
            get => _purchaseReturnEnabled;
            set
            {
                if (_purchaseReturnEnabled == value) return;
                _purchaseReturnEnabled = value;
                onPropertyChanged(nameof(PurchaseReturnEnabled));
                if (value)
                {
                    PurchaseReturnCancelEnabled = true;
                    PurchaseReturnSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(m_PRVchSeriesCode));
                }
                else { PurchaseReturnCancelEnabled = false; PurchaseReturnSeries = ""; }
                enableDisableHeaderDetInTranRights();
            }
        }

        private string _purchaseReturnSeries = "";
        public string PurchaseReturnSeries { get => _purchaseReturnSeries; set { _purchaseReturnSeries = value; onPropertyChanged(nameof(PurchaseReturnSeries)); } }

        private bool _purchaseReturnCancelEnabled = false;
        public bool PurchaseReturnCancelEnabled { get => _purchaseReturnCancelEnabled; set { _purchaseReturnCancelEnabled = value; onPropertyChanged(nameof(PurchaseReturnCancelEnabled)); } }

        /// <summary>
        /// Plain rights flags; each stores its value and raises only its own name.
        /// </summary>
        private bool _canApproveRejectMastersVoucher;
        public bool CanApproveRejectMastersVoucher { get => _canApproveRejectMastersVoucher; set { _canApproveRejectMastersVoucher = value; onPropertyChanged(nameof(CanApproveRejectMastersVoucher)); } }

        private bool _canGeneratePrintEWayBillEInvoice;
        public bool CanGeneratePrintEWayBillEInvoice { get => _canGeneratePrintEWayBillEInvoice; set { _canGeneratePrintEWayBillEInvoice = value; onPropertyChanged(nameof(CanGeneratePrintEWayBillEInvoice)); } }

        private bool _userRightsWarningAlarms;
        public bool UserRightsWarningAlarms { get => _userRightsWarningAlarms; set { _userRightsWarningAlarms = value; onPropertyChanged(nameof(UserRightsWarningAlarms)); } }

        private bool _canCreateMasters;
        public bool CanCreateMasters { get => _canCreateMasters; set { _canCreateMasters = value; onPropertyChanged(nameof(CanCreateMasters)); } }

        /// <summary>
        /// These setters raise no PropertyChanged, so a binding only sees a new collection instance
        /// if it is assigned before the binding reads it. Adding and removing items is reported by
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<string> AccountsOptions { get; set; }
        public ObservableCollection<string> SelectAccountOptions { get; set; }
        public ObservableCollection<string> ItemOptions { get; set; }
        public ObservableCollection<string> SelectItemOptions { get; set; }
        public ObservableCollection<string> SalesmanOptions { get; set; }
        public ObservableCollection<string> SelectSalesmanOptions { get; set; }
        public ObservableCollection<string> SeriesOptions { get; set; }

        /// <summary>
        /// Get-only properties, so each command can only be assigned in a constructor or an
        /// initializer.
        /// </summary>
        public ICommand SaveCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand BrowseSignatureCommand { get; }
        public ICommand RemoveSignatureCommand { get; }
        public ICommand PreviewSignatureCommand { get; }
        public ICommand BrowseSeriesNameCommand { get; }
        public ICommand AccountBooksConfigCommand { get; }
        public ICommand OutstandingAnalysisConfigCommand { get; }
        public ICommand InventoryBooksConfigCommand { get; }
        public ICommand TopReportsConfigCommand { get; }
        public ICommand VchListingRightsConfigCommand { get; }
        public ICommand OthersConfigCommand { get; }
        public ICommand UserRightsWarningConfigCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Requests sent to whoever owns the view. FocusRequested passes a string and the three
        /// Update*ListRequested events pass an int. This class only declares them; any handling
        /// lives with the subscriber.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler<string> FocusRequested;
        public event Action<int> UpdateAccListRequested;
        public event Action<int> UpdateItemListRequested;
        public event Action<int> UpdateBrokerListRequested;
        public event EventHandler SeriesListRefreshRequested;
        public event Action<string> DuplicateUserRequested;

        /// <summary>
        /// Static, so one value is shared by every instance of this view model in the process. Data
        /// stored by one form can be read by another form opened later.
        /// </summary>
        private static CloudSyncUserDTO s_ClipboardData;

        private bool _keyPressed;
        private bool _accRangeProcessing;
        private bool _itemRangeProcessing;
        private bool _brokerRangeProcessing;

        /// <summary>
        /// Popup state: _isPopupOpen tells whether a popup is showing, _currentPopupPage holds its
        /// content, and _onPopupClosed is an action kept to run when it closes.
        /// </summary>
        private bool _isPopupOpen = false;
        private object _currentPopupPage = null;
        private Action _onPopupClosed = null;
    }
}
