/*
 * Backs a dialog that lists voucher types the current voucher may be switched to, or a
 * caller-supplied list of strings. The default constructor fills the list through showForm, which
 * keeps only entries that pass the type, access, group and feature filters, and records each kept
 * name's numeric type in _nameToVchTypeMap. If that lookup throws, showFormFallback applies the
 * same filters to a fixed array of types. OkCommand reads the selected name back through the map
 * into Result, sets DialogResult and raises RequestClose; CancelCommand and the top-bar back
 * command set DialogResult false and raise the same event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmGetVchType1ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The type being switched away from: it is excluded from the list and is the anchor for
        /// isInSameGroup. It stays 0 when the parameterless or options constructor is used.
        /// </summary>
        private short _currentVchType;
        private ObservableCollection<string> _voucherTypeList;
        private string _selectedVoucherType;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Holds one header entry whose back command behaves like Cancel; the options constructor
        /// never assigns it, so it is null there.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Raised only after DialogResult (and Result on OK) are set, so a handler can read the
        /// final values.
        /// </summary>
        public event EventHandler RequestClose;

        public bool DialogResult { get; private set; }
        public short Result { get; private set; }

        public string HeaderTitle
        {
            get => _headerTitle;
            set
            {
                _headerTitle = value;
                onPropertyChanged(nameof(HeaderTitle));
            }
        }

        /// <summary>
        /// Derived on each read from the position of SelectedVoucherType in the list: -1 when the
        /// list is null or the name is not in it. No change notification is raised for it.
        /// </summary>
        public int SelectedIndex 
        { 
            get
            {
                if (this.VoucherTypeList != null)
                {
                    return this.VoucherTypeList.IndexOf(this.SelectedVoucherType);
                }
                return -1;
            }
        }

        /// <summary>
        /// True only when built by the options constructor, which leaves TopMenu unset.
        /// </summary>
        public bool SelfChrome { get; private set; }

        private string _headerTitle = "Select Voucher Type";
        /// <summary>
        /// Maps a display name to its numeric voucher type; only showForm and its fallback fill it,
        /// so it stays empty for the options constructor.
        /// </summary>
        private Dictionary<string, int> _nameToVchTypeMap = new Dictionary<string, int>();

        public FrmGetVchType1ViewModel(short currentVchType = 0)
        {
            _currentVchType = currentVchType;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Select Voucher Type",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            // The list is built and the first item selected before the get-only commands are
            // assigned; a warning popup may appear during construction when nothing qualifies.
            showForm();
            OkCommand = new RelayCommand(executeOkCommand);
            CancelCommand = new RelayCommand(executeBackCommand);
        }

        // Public: external callers hand in a prepared option list instead of
        // the voucher types being looked up through BusyObjects.
        public FrmGetVchType1ViewModel(string title, IEnumerable<string> options)
        {
            // With this constructor the map is empty, so OK leaves Result at 0 and callers read
            // the chosen string instead; a null options sequence makes the ObservableCollection
            // constructor throw.
            SelfChrome      = true;
            HeaderTitle     = string.IsNullOrEmpty(title) ? "Select" : title;
            VoucherTypeList = new ObservableCollection<string>(options);
            if (VoucherTypeList.Count > 0)
                SelectedVoucherType = VoucherTypeList[0];
            OkCommand     = new RelayCommand(executeOkCommand);
            CancelCommand = new RelayCommand(executeBackCommand);
        }

        private void showForm()
        {
            VoucherTypeList = new ObservableCollection<string>();
            _nameToVchTypeMap = new Dictionary<string, int>();

            try
            {
                // A one-item Collection holding true is passed as the argument list; the returned
                // dynamic object is read from index 1 through Count.
                var pPrefixesColl = new Microsoft.VisualBasic.Collection();
                pPrefixesColl.Add(true, null, null, null);
                dynamic pPrefixes = Controller.BusyObjects.BusyObj.fi1.ShowBusyForms(56, pPrefixesColl);
                var pPrefCount = (int)pPrefixes.Count;

                for (int i = 1; i <= pPrefCount; i++)
                {
                    string vchName = (string)pPrefixes[i];
                    int tmpVchType = Controller.Helpers.CommonFnc.fullName2VchType(vchName);

                    // Entries that map to 0 and the current type are skipped before any access
                    // check is made.
                    if (tmpVchType != _currentVchType && tmpVchType != 0)
                    {
                        // Both the action check and the voucher check must return true for the
                        // entry to be offered.
                        bool hasActionAccess = (bool)Controller.BusyObjects.BusyObj.cl.UserHaveAccess2VoucherAction(tmpVchType, (short)1);
                        bool hasVoucherAccess = (bool)Controller.BusyObjects.BusyObj.cl.UserHaveAccess2Voucher(tmpVchType);
                        if (hasActionAccess && hasVoucherAccess)
                        {
                            if (isInSameGroup(_currentVchType, tmpVchType) && isFeatureEnabled(tmpVchType))
                            {
                                VoucherTypeList.Add(vchName);
                                // Indexer assignment, so a repeated name overwrites its map entry
                                // instead of throwing.
                                _nameToVchTypeMap[vchName] = tmpVchType;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Fallback if ShowBusyForms fails - populate with known voucher types
                showFormFallback();
            }

            // The first remaining entry is preselected; when none remain, the warning is shown but
            // the dialog object is still built with an empty list.
            if (VoucherTypeList.Count > 0)
            {
                SelectedVoucherType = VoucherTypeList[0];
            }
            else
            {
                PopupService.Instance.ShowWarning("Can't Change!", "This voucher can not be modified to others.");
            }
        }

        private void showFormFallback()
        {
            // Fixed set of types tried only when the lookup above threw; here the cheaper group
            // and feature tests run before the two access calls.
            var commonVoucherTypes = new short[] { 9, 2, 3, 10, 12, 13, 5, 11, 4, 26, 27, 19, 14, 16, 15, 17, 18, 6, 7, 8 };
            foreach (short type in commonVoucherTypes)
            {
                if (type != _currentVchType && isInSameGroup(_currentVchType, type) && isFeatureEnabled(type))
                {
                    bool hasActionAccess = (bool)Controller.BusyObjects.BusyObj.cl.UserHaveAccess2VoucherAction(type, (short)1);
                    bool hasVoucherAccess = (bool)Controller.BusyObjects.BusyObj.cl.UserHaveAccess2Voucher(type);
                    if (hasActionAccess && hasVoucherAccess)
                    {
                        // The name comes from the type, the reverse of showForm, so the map key is
                        // whatever vchType2FullName returns.
                        string name = vchType2FullName(type);
                        VoucherTypeList.Add(name);
                        _nameToVchTypeMap[name] = type;
                    }
                }
            }
        }

        /// <summary>
        /// True only when both types fall in the same family: trading and stock-movement types,
        /// accounting types, or production types. For example, SALE to PURCHASE_RETURN passes the
        /// first block, while SALE to JOURNAL reaches the final false.
        /// </summary>
        private bool isInSameGroup(int currentVchType, int tmpVchType)
        {
            if ((currentVchType == VoucherConstants.SALE || currentVchType == VoucherConstants.PURCHASE || currentVchType == VoucherConstants.SALE_ORDER || currentVchType == VoucherConstants.PURCHASE_ORDER || currentVchType == VoucherConstants.SALE_RETURN || currentVchType == VoucherConstants.PURCHASE_RETURN || currentVchType == VoucherConstants.STOCK_TRANSFER || currentVchType == VoucherConstants.MATERIAL_ISSUE || currentVchType == VoucherConstants.MATERIAL_RECEIPT || currentVchType == VoucherConstants.SALE_QUOTATION || currentVchType == VoucherConstants.PURCHASE_QUOTATION) &&
                (tmpVchType == VoucherConstants.SALE || tmpVchType == VoucherConstants.PURCHASE || tmpVchType == VoucherConstants.SALE_RETURN || tmpVchType == VoucherConstants.SALE_ORDER || tmpVchType == VoucherConstants.PURCHASE_RETURN || tmpVchType == VoucherConstants.PURCHASE_ORDER || tmpVchType == VoucherConstants.MATERIAL_ISSUE || tmpVchType == VoucherConstants.MATERIAL_RECEIPT || tmpVchType == VoucherConstants.STOCK_TRANSFER || tmpVchType == VoucherConstants.SALE_QUOTATION || tmpVchType == VoucherConstants.PURCHASE_QUOTATION))
            {
                return true;
            }

            // With DoubleEntry on, all six accounting types form one family; with it off they
            // split, so PAYMENT to RECEIPT is allowed but PAYMENT to JOURNAL is not.
            if (Controller.Constants.CompSettings.DoubleEntry)
            {
                if ((currentVchType == VoucherConstants.PAYMENT || currentVchType == VoucherConstants.RECEIPT || currentVchType == VoucherConstants.JOURNAL || currentVchType == VoucherConstants.CONTRA || currentVchType == VoucherConstants.DR_NOTE || currentVchType == VoucherConstants.CR_NOTE) &&
                    (tmpVchType == VoucherConstants.PAYMENT || tmpVchType == VoucherConstants.RECEIPT || tmpVchType == VoucherConstants.JOURNAL || tmpVchType == VoucherConstants.CONTRA || tmpVchType == VoucherConstants.DR_NOTE || tmpVchType == VoucherConstants.CR_NOTE))
                {
                    return true;
                }
            }
            else
            {
                if ((currentVchType == VoucherConstants.JOURNAL || currentVchType == VoucherConstants.CONTRA || currentVchType == VoucherConstants.DR_NOTE || currentVchType == VoucherConstants.CR_NOTE) &&
                    (tmpVchType == VoucherConstants.JOURNAL || tmpVchType == VoucherConstants.CONTRA || tmpVchType == VoucherConstants.DR_NOTE || tmpVchType == VoucherConstants.CR_NOTE))
                {
                    return true;
                }
                if ((currentVchType == VoucherConstants.PAYMENT || currentVchType == VoucherConstants.RECEIPT) &&
                    (tmpVchType == VoucherConstants.PAYMENT || tmpVchType == VoucherConstants.RECEIPT))
                {
                    return true;
                }
            }

            if ((currentVchType == VoucherConstants.PRODUCTION || currentVchType == VoucherConstants.UNASSEMBLE || currentVchType == VoucherConstants.STOCK_JOURNAL) &&
                (tmpVchType == VoucherConstants.PRODUCTION || tmpVchType == VoucherConstants.UNASSEMBLE || tmpVchType == VoucherConstants.STOCK_JOURNAL))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Types not named here return true, so only orders, quotations and stock transfer depend
        /// on company settings.
        /// </summary>
        private bool isFeatureEnabled(int vchType)
        {
            if (vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.PURCHASE_ORDER) {
                return Controller.Constants.CompSettings.OrderProcessing;
            }
            if (vchType == VoucherConstants.SALE_QUOTATION) {
                return Controller.Constants.CompSettings.EnableSaleQuotation;
            }
            if (vchType == VoucherConstants.PURCHASE_QUOTATION) {
                return Controller.Constants.CompSettings.EnablePurchaseQuotation;
            }
            if (vchType == VoucherConstants.STOCK_TRANSFER) {
                return Controller.Constants.CompSettings.MultiGodown;
            }
            return true;
        }

        /// <summary>
        /// Forwards with fixed extra arguments 0L and false; used only by the fallback path.
        /// </summary>
        private string vchType2FullName(short vchType) => 
            Controller.Helpers.CommonFnc.vchType2FullName(vchType, 0L, false);

        /// <summary>
        /// Public static and not called inside this class; narrows the helper's int result to
        /// short.
        /// </summary>
        public static short fullName2VchType(string displayName) => 
            (short)Controller.Helpers.CommonFnc.fullName2VchType(displayName);

        public ObservableCollection<string> VoucherTypeList
        {
            get => _voucherTypeList;
            set
            {
                _voucherTypeList = value;
                onPropertyChanged(nameof(VoucherTypeList));
            }
        }

        public string SelectedVoucherType
        {
            get => _selectedVoucherType;
            set
            {
                _selectedVoucherType = value;
                onPropertyChanged(nameof(SelectedVoucherType));
            }
        }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// An empty or null selection does nothing and the dialog stays open. A name missing from
        /// the map still closes with DialogResult true, leaving Result at its previous value, 0
        /// unless set before.
        /// </summary>
        private void executeOkCommand(object obj)
        {
            if (!string.IsNullOrEmpty(SelectedVoucherType))
            {
                if (_nameToVchTypeMap.TryGetValue(SelectedVoucherType, out int vchType))
                {
                    Result = (short)vchType;
                }
                DialogResult = true;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shared by CancelCommand and the top-bar BackCommand; Result is not reset.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            DialogResult = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // Helper method to get selected voucher type for programmatic use
        public string GetSelectedVoucherType()
        {
            // Returns the display string, not the numeric type in Result.
            return SelectedVoucherType;
        }
    }
}
