/*
 * Lets a user clear pending references of one kind, fixed at construction by voucher, reference
 * and transaction type, narrowed by warehouse, account and item scopes. Choosing a scope that
 * reveals a name picker makes its setter reload that picker's list from the master service.
 * Proceed validates scopes and names in order and asks for confirmation. It then resolves the
 * chosen names to master codes and hands them, with the parsed dates and remarks, to the static
 * clearPendingReferences, which reads pending references from the invoice repository and saves a
 * clearing for each. Outcomes and errors are reported in message boxes.
 */
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Backs the form that clears pending references of one kind (the voucher type, reference type and
    /// transaction type it is opened with), narrowed by warehouse, account and item, each of which can
    /// reveal a second name picker.
    /// </summary>
    public class PendingRefViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // Unified top-bar menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopBarMenu { get; set; }

        // Form Controls
        private string _referenceDate = "";
        private string _clearingDate = "";
        private string _remarks = "";
        private string _selectedWarehouse = "";
        private string _selectedWarehouseName = "";
        private string _selectedAccount = "";
        private string _selectedAccountName = "";
        private string _selectedItem = "";
        private string _selectedItemName = "";
        /// <summary>
        /// The three kinds are set once by the constructor; they build the title and are passed
        /// unchanged to clearPendingReferences.
        /// </summary>
        private readonly int _vchType, _refType, _tranType;

        #region Properties

        /// <summary>
        /// Stores and notifies only when the value differs under the default equality, and returns
        /// whether it did, so the scope setters reload their name lists only on a real change. For
        /// example, setting SelectedWarehouse from "One" to "One" returns false and keeps the
        /// chosen name.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            return true;
        }

        /// <summary>
        /// Raises PropertyChanged for a computed property such as IsWarehouseNameVisible, which has
        /// no setter of its own to raise it.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Dates are kept as the typed text and parsed only when processing, through parseDate.
        /// </summary>
        public string ReferenceDate { get => _referenceDate; set => Set(ref _referenceDate, value); }
        
        public string ClearingDate { get => _clearingDate; set => Set(ref _clearingDate, value); }
        
        public string Remarks { get => _remarks; set => Set(ref _remarks, value); }
        
        public string SelectedWarehouse
        {
            get => _selectedWarehouse;
            set
            {
                if (Set(ref _selectedWarehouse, value))
                {
                    // The visibility flag is notified before the reload so the picker shows or
                    // hides; loadWarehouseNames then empties it and refills it only for a "One"
                    // scope.
                    onPropertyChanged(nameof(IsWarehouseNameVisible));
                    loadWarehouseNames();
                }
            }
        }
        
        /// <summary>
        /// Name setters only store and notify; the chosen name is reset to "" by the load method
        /// whenever its scope changes.
        /// </summary>
        public string SelectedWarehouseName { get => _selectedWarehouseName; set => Set(ref _selectedWarehouseName, value); }
        
        public string SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                if (Set(ref _selectedAccount, value))
                {
                    onPropertyChanged(nameof(IsAccountNameVisible));
                    loadAccountNames();
                }
            }
        }
        
        public string SelectedAccountName { get => _selectedAccountName; set => Set(ref _selectedAccountName, value); }

        public string SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Set(ref _selectedItem, value))
                {
                    onPropertyChanged(nameof(IsItemNameVisible));
                    loadItemNames();
                }
            }
        }
        
        public string SelectedItemName { get => _selectedItemName; set => Set(ref _selectedItemName, value); }

        // Conditional visibility properties
        
        public bool IsWarehouseNameVisible => string.Equals(SelectedWarehouse, "One", StringComparison.OrdinalIgnoreCase);
        
        /// <summary>
        /// Unlike the warehouse, which reveals its picker only for "One", account and item accept
        /// "Group" or "One". Both compare ignoring case, so "group" also shows the picker, while
        /// "All" or "" hides it.
        /// </summary>
        public bool IsAccountNameVisible => string.Equals(SelectedAccount, "Group", StringComparison.OrdinalIgnoreCase) || string.Equals(SelectedAccount, "One", StringComparison.OrdinalIgnoreCase);
        
        public bool IsItemNameVisible => string.Equals(SelectedItem, "Group", StringComparison.OrdinalIgnoreCase) || string.Equals(SelectedItem, "One", StringComparison.OrdinalIgnoreCase);

        // Labels and Hints
        public string ReferenceDateLabel { get; set; } = "Reference Date";
        
        public string ClearingDateLabel { get; set; } = "Clearing Date";
        
        public string RemarksLabel { get; set; } = "Remarks:";
        
        public string WarehouseLabel { get; set; } = "Warehouse";
        
        public string AccountLabel { get; set; } = "Account";
        
        public string ItemLabel { get; set; } = "Item";

        // Collections for ComboBoxes
        public ObservableCollection<string> WarehouseList { get; set; }

        public ObservableCollection<string> WarehouseNameList { get; set; }

        public ObservableCollection<string> AccountList { get; set; }

        public ObservableCollection<string> AccountNameList { get; set; }

        public ObservableCollection<string> ItemList { get; set; }

        public ObservableCollection<string> ItemNameList { get; set; }

        // Commands
        public ICommand ProceedCommand { get; }
        
        public string ProceedButtonText { get; set; } = "Proceed";

        // Hints
        public string ReferenceDateHint { get; set; } = "DD-MM-YYYY";

        public string ClearingDateHint { get; set; } = "DD-MM-YYYY";

        public string RemarksHint { get; set; } = "Enter remarks";

        public string WarehouseHint { get; set; } = "Select warehouse";

        public string WarehouseNameHint { get; set; } = "Select";

        public string AccountHint { get; set; } = "Select account";

        public string AccountNameHint { get; set; } = "Select";

        public string ItemHint { get; set; } = "Select Item";

        public string ItemNameHint { get; set; } = "Select";
        #endregion Properties

        /// <summary>
        /// All three kinds default to 0; a reference type of 0 matches no case of
        /// getHeadingFromVchtype, so the title reads "Clear Pending References ()".
        /// </summary>
        public PendingRefViewModel(int vchtype = 0, int reftype = 0, int trantype = 0)
        {
            _vchType = vchtype;
            _refType = reftype;
            _tranType = trantype;
            // Initialize unified top-bar menu
            TopBarMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The heading comes from the three kinds through getHeadingFromVchtype.
                    TitleText = $"Clear Pending References ({getHeadingFromVchtype(vchtype, reftype, trantype)})",
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                }
            };
            
            // Initialize collections
            WarehouseList = new ObservableCollection<string> { "All", "One" };
            
            AccountList = new ObservableCollection<string> { "All", "Group", "One" };
            
            ItemList = new ObservableCollection<string> { "All", "Group", "One" };
            
            // The name lists start empty and are filled only by the load methods when a scope
            // reveals its picker.
            WarehouseNameList = new ObservableCollection<string>();
            
            AccountNameList = new ObservableCollection<string>();
            
            ItemNameList = new ObservableCollection<string>();

            // Set default values
            ReferenceDate = "";
            ClearingDate = "";
            Remarks = "";
            // The scope fields already hold "", so these setters change nothing: Set returns
            // false, nothing is notified and no names load until the user picks a scope.
            SelectedWarehouse = "";
            SelectedAccount = "";
            SelectedItem = "";

            // Commands
            ProceedCommand = new RelayCommand(onProceed);
        }

        

        #region Methods to load data from Databases

        /// <summary>
        /// Clears the list and the chosen name before the visibility check, so switching the scope
        /// back to "All" leaves an empty picker and no stale name; only a "One" scope fetches
        /// warehouse masters. A failure while fetching is reported in a message box instead of
        /// propagating.
        /// </summary>
        private void loadWarehouseNames()
        {
            WarehouseNameList.Clear();
            SelectedWarehouseName = "";

            if (!IsWarehouseNameVisible) return;

            try
            {
                addMasterNames(WarehouseNameList, Controller.Constants.MasterConstants.MC_MAST);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading warehouse names: " + ex.Message, "Database Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Follows the same reset-then-fill order as loadWarehouseNames. The master type comes from
        /// accountMasterType: groups for "Group", accounts for "One".
        /// </summary>
        private void loadAccountNames()
        {
            AccountNameList.Clear();
            SelectedAccountName = "";

            if (!IsAccountNameVisible) return;

            try
            {
                string query = "";
                if (string.Equals(SelectedAccount, "Group", StringComparison.OrdinalIgnoreCase))
                    query = "SELECT NAME FROM MASTER1 WHERE ITYPE = 2 ORDER BY NAME";
                else if (string.Equals(SelectedAccount, "One", StringComparison.OrdinalIgnoreCase))
                    query = "SELECT NAME FROM MASTER1 WHERE ITYPE = 1 ORDER BY NAME";

                if (!string.IsNullOrWhiteSpace(query))
                    addMasterNames(AccountNameList, accountMasterType());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading account names: " + ex.Message, "Database Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Follows the same reset-then-fill order, with the master type from itemMasterType: item
        /// groups for "Group", items for "One".
        /// </summary>
        private void loadItemNames()
        {
            ItemNameList.Clear();
            SelectedItemName = "";

            if (!IsItemNameVisible) return;

            try
            {
                string query = "";
                if (string.Equals(SelectedItem, "Group", StringComparison.OrdinalIgnoreCase))
                    query = "SELECT NAME FROM ITEMGROUP ORDER BY NAME";
                else if (string.Equals(SelectedItem, "One", StringComparison.OrdinalIgnoreCase))
                    query = "SELECT NAME FROM ITEM ORDER BY NAME";

                if (!string.IsNullOrWhiteSpace(query))
                    addMasterNames(ItemNameList, itemMasterType());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading item names: " + ex.Message, "Database Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        

        /// <summary>
        /// Appends each name to the bound collection without clearing it first, so callers clear it
        /// beforehand. A null list from the repository is treated as empty, and the picker stays
        /// empty.
        /// </summary>
        private static void addMasterNames(ObservableCollection<string> list, int masterType)
        {
            foreach (var name in ServiceRegistry.Resolve<IMasterServiceRepository>().getMasterList(masterType) ?? new List<string>())
                list.Add(name);
        }

        /// <summary>The master type the account and item pickers list: account / item groups for "Group", else accounts / items.</summary>
        private int accountMasterType() => string.Equals(SelectedAccount, "Group", StringComparison.OrdinalIgnoreCase) ? Controller.Constants.MasterConstants.AGRP_MAST : Controller.Constants.MasterConstants.ACC_MAST;

        private int itemMasterType() => string.Equals(SelectedItem, "Group", StringComparison.OrdinalIgnoreCase) ? Controller.Constants.MasterConstants.IGRP_MAST : Controller.Constants.MasterConstants.ITEM_MAST;

        #endregion Methods to load data from Databases

        /// <summary>
        /// Checks the three scopes first, then the names of visible pickers, and the first failure
        /// warns and returns, so one click shows at most one warning. Dates and remarks are not
        /// required here.
        /// </summary>
        private void onProceed(object obj)
        {
            // Validation logic here
            if (string.IsNullOrWhiteSpace(SelectedWarehouse))
            {
                MessageBox.Show("Please select Warehouse.", "Validation Error", 
                              MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedAccount))
            {
                MessageBox.Show("Please select Account.", "Validation Error", 
                              MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedItem))
            {
                MessageBox.Show("Please select Item.", "Validation Error", 
                              MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Additional validation for conditional fields
            if (IsWarehouseNameVisible && string.IsNullOrWhiteSpace(SelectedWarehouseName))
            {
                MessageBox.Show("Please select Warehouse Name.", "Validation Error", 
                              MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (IsAccountNameVisible && string.IsNullOrWhiteSpace(SelectedAccountName))
            {
                MessageBox.Show("Please select Account Name.", "Validation Error", 
                              MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (IsItemNameVisible && string.IsNullOrWhiteSpace(SelectedItemName))
            {
                MessageBox.Show("Please select Item Name.", "Validation Error", 
                              MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Show confirmation with entered data
            string message = $"Clear Pending References:\n\n";
            // The summary appends a chosen name only when its picker is visible, giving "Account:
            // Group - " followed by the name, but plain "Warehouse: All".
            message += $"Reference Date: {ReferenceDate}\n";
            message += $"Clearing Date: {ClearingDate}\n";
            message += $"Remarks: {Remarks}\n";
            message += $"Warehouse: {SelectedWarehouse}" + (IsWarehouseNameVisible ? $" - {SelectedWarehouseName}" : "") + "\n";
            message += $"Account: {SelectedAccount}" + (IsAccountNameVisible ? $" - {SelectedAccountName}" : "") + "\n";
            message += $"Item: {SelectedItem}" + (IsItemNameVisible ? $" - {SelectedItemName}" : "");

            var result = MessageBox.Show(message + "\n\nProceed?", "Confirm", 
                                       MessageBoxButton.YesNo, MessageBoxImage.Question);
            
            // Only Yes goes on to processPendingReferences; No returns without any change.
            if (result == MessageBoxResult.Yes)
            {
                processPendingReferences();
            }
        }

        /// <summary>A date of the screen's date boxes (BoxType 2: the company's separator, month first under DateFormat 2), or dd-MM-yyyy.</summary>
        public static DateTime? parseDate(string text)
        {
            // A null separator setting falls back to "/". The separator is quoted in the pattern
            // so it matches literally. For example, with separator "." and a DateFormat other than
            // 2, the patterns are dd'.'MM'.'yyyy and dd-MM-yyyy.
            string sep = Controller.Constants.CompSettings.DateSeperator ?? "/";
            string box = Controller.Constants.CompSettings.DateFormat == 2 ? $"MM'{sep}'dd'{sep}'yyyy" : $"dd'{sep}'MM'{sep}'yyyy";
            // The text is trimmed and parsed with the invariant culture; both patterns need a
            // two-digit day and month and a four-digit year. Blank, null or non-matching text
            // gives null.
            return DateTime.TryParseExact((text ?? "").Trim(), new[] { box, "dd-MM-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : (DateTime?)null;
        }

        private void processPendingReferences()
        {
            try
            {
                // A chosen name that is no master would narrow nothing, so it clears nothing.
                int mcCode = IsWarehouseNameVisible ? MasterHelper.MasterName2CodeIfExist(SelectedWarehouseName, Controller.Constants.MasterConstants.MC_MAST) : 0;
                int accCode = IsAccountNameVisible ? MasterHelper.MasterName2CodeIfExist(SelectedAccountName, accountMasterType()) : 0;
                int itemCode = IsItemNameVisible ? MasterHelper.MasterName2CodeIfExist(SelectedItemName, itemMasterType()) : 0;
                // A code of 0 is taken as no such master. A hidden picker contributes 0, which
                // clearPendingReferences reads as any, so only visible pickers can fail this
                // check.
                if ((IsWarehouseNameVisible && mcCode == 0) || (IsAccountNameVisible && accCode == 0) || (IsItemNameVisible && itemCode == 0))
                {
                    MessageBox.Show("The chosen name does not exist.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // A blank or unparsable reference date becomes null, meaning every reference
                // pending now. A blank or unparsable clearing date is passed as DateTime.MinValue.
                int cleared = clearPendingReferences(_vchType, _refType, _tranType, parseDate(ReferenceDate), parseDate(ClearingDate) ?? DateTime.MinValue, Remarks, mcCode, accCode, itemCode);
                // The count is of references saved; a count of zero still shows an information box
                // titled Success.
                MessageBox.Show(cleared > 0 ? "Pending references cleared successfully." : "No pending references found.", "Success", 
                              MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error clearing pending references: " + ex.Message, "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Clears each reference of the kind (refType) pending on refDate (all when null), made by the
        /// vouchers of vchType (a return: the challans it takes) and tranType, at the warehouse, of the
        /// party (or the accounts under the group) and of the item (or the items under the group), each
        /// 0 for any: its clearing, dated clearDate (today when none) with the remarks, takes all that
        /// is pending of it now (a voucher after refDate may have taken some). Returns how many it cleared.
        /// </summary>
        public static int clearPendingReferences(int vchType, int refType, int tranType, DateTime? refDate, DateTime clearDate, string remarks, long mcCode, long accCode, long itemCode)
        {
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            // Fetches the references pending on a date for the voucher, reference and transaction
            // types with the account and item codes. The warehouse is filtered here on tmpMCCode,
            // where a code of 0 keeps every row.
            List<Controller.DTOs.ReferenceDTO> pendingOn(DateTime date) => repo.getPendingOrderRefCol(date, 0, vchType, accCode, itemCode, refType, tranType, 0L, 0, 0)
                .Where(r => mcCode == 0 || r.tmpMCCode == mcCode).ToList();
            // Works in two passes. The codes pending on refDate, or on DateTime.MaxValue when it
            // is null, decide which references to clear. A second fetch at DateTime.MaxValue
            // supplies their current balances, so a chosen reference that is no longer pending is
            // dropped and not counted.
            var chosen = new HashSet<long>(pendingOn(refDate ?? DateTime.MaxValue).Select(r => r.tmpRefCode));
            var pending = pendingOn(DateTime.MaxValue).Where(r => chosen.Contains(r.tmpRefCode)).ToList();
            foreach (var r in pending)
            {
                // Both start at 0 and are passed by ref to ifCancelRefExist; whatever it leaves in
                // them is the quantity already cleared.
                double clearedQty = 0, clearedAltQty = 0;
                repo.ifCancelRefExist(r.tmpRefCode, ref clearedQty, ref clearedAltQty);
                // The clearing holds all that is cleared of the reference: what was before and the rest now.
                r.Value1 = clearedQty - r.tmpBalance1;
                // For example, with clearedQty 2 and tmpBalance1 5, Value1 is 2 - 5 = -3; the
                // alternate quantity is worked the same way from clearedAltQty and tmpBalance2.
                r.Value2 = clearedAltQty - r.tmpBalance2;
                r.Date = clearDate;
                // Null remarks are stored as an empty string.
                r.RefNarration = remarks ?? "";
                repo.saveCanceledRef(r);
            }
            // Returns the number of references saved, which can be smaller than the number that
            // were pending on refDate.
            return pending.Count;
        }

        /// <summary>
        /// Picks the heading by reference type first, then by voucher type, and for challans also
        /// by transaction type. Any combination not listed, such as a challan with
        /// VoucherConstants.SALE_ORDER, returns "" and leaves empty parentheses in the title.
        /// </summary>
        private string getHeadingFromVchtype(int vchtype = 0, int reftype = 0, int trantype = 0)
        {
            if (reftype == 3) // Challan
            {
                if (vchtype == VoucherConstants.MATERIAL_ISSUE && trantype == 3)
                {
                    return "Sales Challan";
                }
                else if (vchtype == VoucherConstants.MATERIAL_RECEIPT && trantype == 3)
                {
                    return "Purchase Challan";
                }
                else if (vchtype == VoucherConstants.SALE_RETURN && trantype == 4) // Sales Return
                {
                    return "Sales Return Challan";
                }
                else if (vchtype == VoucherConstants.PURCHASE_RETURN && trantype == 4) // Purchase Return
                {
                    return "Purchase Return Challan";
                }
            }
            else if (reftype == 4) // Order
            {
                if (vchtype == VoucherConstants.SALE_ORDER) // Sales Order
                {
                    return "Sales Order";
                }
                else if (vchtype == VoucherConstants.PURCHASE_ORDER) // Purchase Order
                {
                    return "Purchase Order";
                }
            }
            else if (reftype == 5) // Quotation
            {
                if (vchtype == VoucherConstants.SALE_QUOTATION) // Sales Quotation
                {
                    return "Sales Quotation";
                }
                else if (vchtype == VoucherConstants.PURCHASE_QUOTATION) // Purchase Quotation
                {
                    return "Purchase Quotation";
                }
            }
            else if (reftype == 6) // Purchase Indent
            {
                // A purchase indent heading ignores the voucher and transaction types.
                return "Purchase Indent";
            }

            return "";
        }
    }
}
