/*
 * Backs a dialog that edits an item's multiple aliases in a fixed-size grid and writes the result
 * back into the input object it was given. The host calls SetData first. SetData reads the company
 * setting, the stored barcode preference and the existing aliases, pads the grid to 100 rows and
 * then raises AfterSetData. The chosen option string maps to a basis of 0, 1 or 2, and that basis
 * decides which grid columns are validated and copied. OK raises BeforeSave, validates, copies the
 * non-blank rows into InputData, stores the barcode preference and closes with IsConfirmed true;
 * back and quit close with it false.
 */
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;

namespace Presentation.ViewModels
{
    public class FrmItemAddAliasViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;
        public event EventHandler AfterSetData;
        public event EventHandler BeforeSave;

        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        // Top menu ViewModel
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Item info
        private ItemAddAliasInput _inputData;
        /// <summary>
        /// Holds the same object that was passed to SetData, so the copying done on OK changes the
        /// caller's instance in place. It stays null until SetData assigns it or GetData or an OK
        /// creates one.
        /// </summary>
        public ItemAddAliasInput InputData => _inputData;

        /// <summary>
        /// True only while SetData runs. It keeps SelectOptionsChanged from firing and lets
        /// loadAliasData replace the option with the one stored on the first alias.
        /// </summary>
        private bool _isLoading = false;
        public bool IsLoading => _isLoading;

        // IsConfirmed - set to true when OK is clicked (for form mode)
        private bool _isConfirmed = false;
        /// <summary>
        /// Becomes true only in okExecute, after every check passes and the rows are copied. The
        /// host can read it after RequestClose to tell OK apart from back or quit.
        /// </summary>
        public bool IsConfirmed
        {
            get { return _isConfirmed; }
            set { _isConfirmed = value; onPropertyChanged(); }
        }

        // ItemInfo - displays "Item: {ItemName}"
        private string _itemInfo = "";
        public string ItemInfo
        {
            get { return _itemInfo; }
            set { _itemInfo = value; onPropertyChanged(); }
        }

        // MainUnitName - for displaying in MRP column header
        private string _mainUnitName = "";
        public string MainUnitName
        {
            get { return _mainUnitName; }
            set { _mainUnitName = value; onPropertyChanged(); }
        }

        // SelectOptions - None, Different MRP, or Different Qty., Unit, Price
        private string _selectOptions = "None";
        /// <summary>
        /// When the dropdown is hidden, the getter reports "None" and the setter ignores writes,
        /// whatever the backing field holds. SelectOptionsBasis and GetData read the field
        /// directly, so they still see a value placed by SetData while this getter says "None".
        /// </summary>
        public string SelectOptions
        {
            get
            {
                if (!ShowSelectOptionsDropdown) return "None";

                return _selectOptions;
            }
            set
            {
                if (!ShowSelectOptionsDropdown) return;

                // Writing the same value again raises nothing. A real change also refreshes
                // SelectOptionsBasis, which is derived from the same field.
                if (_selectOptions != value)
                {
                    _selectOptions = value;
                    onPropertyChanged();
                    onPropertyChanged(nameof(SelectOptionsBasis));
                    // Suppressed while loading, so handlers see changes made after SetData has
                    // finished and not the values placed during loading.
                    if (!_isLoading)
                        SelectOptionsChanged?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        public event EventHandler SelectOptionsChanged;

        /// <summary>
        /// Turns the option string into the stored number: "Different MRP" gives 1 and "Different
        /// Qty., Unit, Price" gives 2, while "None" and any other string give 0. These strings must
        /// match SelectOptionsList and GetSelectOptionFromBasis exactly.
        /// </summary>
        public int SelectOptionsBasis
        {
            get
            {
                switch (_selectOptions)
                {
                    case "Different MRP": return 1;
                    case "Different Qty., Unit, Price": return 2;
                    default: return 0;
                }
            }
        }

        // Show "Select Options" dropdown based on license setting
        private bool _showSelectOptionsDropdown = true;
        /// <summary>
        /// Starts true, but SetData overwrites it with the company setting, so before SetData runs
        /// the option behaves as editable.
        /// </summary>
        public bool ShowSelectOptionsDropdown
        {
            get { return _showSelectOptionsDropdown; }
            set { _showSelectOptionsDropdown = value; onPropertyChanged(); }
        }

        // EnableBarcodeReading - "Y" or "N"
        private string _enableBarcodeReading = "N";
        /// <summary>
        /// Kept as "Y" or "N" for binding. Every conversion back to bool compares with "Y" exactly,
        /// so "y" or an empty string counts as false.
        /// </summary>
        public string EnableBarcodeReading
        {
            get { return _enableBarcodeReading; }
            set { _enableBarcodeReading = value; onPropertyChanged(); }
        }

        // Collections
        public ObservableCollection<string> SelectOptionsList { get; set; }
        /// <summary>
        /// Grid rows in display order. The constructor puts 13 blank rows here and loading pads the
        /// grid to 100. InsertRow trims back and DeleteRow appends a blank row, so the count set by
        /// loading (100, or more when more aliases exist) does not change.
        /// </summary>
        public ObservableCollection<AliasItemViewModel> AliasItems { get; set; }

        // AliasItemViewModel - represents each row in the grid
        public class AliasItemViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void onPropertyChanged([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

            private string _itemAlias;
            public string ItemAlias
            {
                get { return _itemAlias; }
                set { _itemAlias = value; onPropertyChanged(); }
            }

            /// <summary>
            /// Carries the MRP when the basis is 1. Loading fills it from MultipleAlias.MRP, and
            /// copying writes it back to that field.
            /// </summary>
            private double _mrpUnitName;
            public double MrpUnitName
            {
                get { return _mrpUnitName; }
                set { _mrpUnitName = value; onPropertyChanged(); }
            }

            /// <summary>
            /// Carries SalePriceOfMU for basis 1; it is loaded from and copied back to that field.
            /// </summary>
            private double _spUnitName;
            public double SpUnitName
            {
                get { return _spUnitName; }
                set { _spUnitName = value; onPropertyChanged(); }
            }

            /// <summary>
            /// Qty, Unit, SalePrice and PurcPrice are copied only when the basis is 2, and Unit
            /// must then pass validUnit.
            /// </summary>
            private double _qty;
            public double Qty
            {
                get { return _qty; }
                set { _qty = value; onPropertyChanged(); }
            }

            private string _unit;
            public string Unit
            {
                get { return _unit; }
                set { _unit = value; onPropertyChanged(); }
            }

            private double _salePrice;
            public double SalePrice
            {
                get { return _salePrice; }
                set { _salePrice = value; onPropertyChanged(); }
            }

            private double _purcPrice;
            public double PurcPrice
            {
                get { return _purcPrice; }
                set { _purcPrice = value; onPropertyChanged(); }
            }
        }

        // Commands
        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Builds the top bar, the option list and a first set of 13 blank rows. Those rows are
        /// replaced when SetData loads the aliases.
        /// </summary>
        public FrmItemAddAliasViewModel()
        {
            // Initialize TopMenu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Multiple Aliases",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // Initialize collections
            SelectOptionsList = new ObservableCollection<string>
            {
                "None"
            };

            // Check license setting for Different MRP / Different Qty option
            if (Controller.Constants.CompSettings.SpecifyDiffMrpQtyMultiAlias)
            {
                // These two strings must stay identical to the cases in SelectOptionsBasis and
                // GetSelectOptionFromBasis; otherwise a chosen option falls back to basis 0.
                SelectOptionsList.Add("Different MRP");
                SelectOptionsList.Add("Different Qty., Unit, Price");

            }

            AliasItems = new ObservableCollection<AliasItemViewModel>();

            // Add initial rows (13 rows as per requirements)
            for (int i = 0; i < 13; i++)
            {
                AliasItems.Add(new AliasItemViewModel());
            }

            // Initialize commands
            OkCommand = new RelayCommand(okExecute);
            QuitCommand = new RelayCommand(quitExecute);
        }

        // Command implementations
        private void backCommandExecute(object obj)
        {
            // Back and quit behave the same way: nothing is copied or saved, and the host sees
            // IsConfirmed false.
            IsConfirmed = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        private void quitExecute(object obj)
        {
            IsConfirmed = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        private void okExecute(object obj)
        {
            // Raised before any row is read, so whatever its handlers change in the grid is what
            // validation and copying see.
            BeforeSave?.Invoke(this, EventArgs.Empty);

            // On a failed check the popup has already been shown. The dialog stays open and
            // nothing is copied or saved.
            if (!validateData())
                return;

            // Copying runs only after validation passes, so InputData.MultipleAliases is replaced
            // only with a set that passed every check.
            copyDataToCollection();

            // Save barcode reading preference
            var masterService = new Controller.Services.MasterService();
            // The barcode preference is written only here on OK, not on back or quit, even though
            // SetData read it from storage to display it.
            masterService.updateEnableBarcodeReadingForMultipleAlias(EnableBarcodeReading == "Y");

            IsConfirmed = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // SetData - Called before showing the form to set input data
        public void SetData(ItemAddAliasInput inputData)
        {
            // Set before anything else so that loadAliasData, called below, takes the option from
            // the first alias.
            _isLoading = true;
            _inputData = inputData;

            // Set ItemInfo
            ItemInfo = "Item : " + inputData?.ItemName?.Trim();

            // Set MainUnitName from MainUnitName
            MainUnitName = inputData?.MainUnitName ?? "";

            // Show "Select Options" only when license setting is enabled
            ShowSelectOptionsDropdown = Controller.Constants.CompSettings.SpecifyDiffMrpQtyMultiAlias;

            // Set initial SelectOptions
            _selectOptions = !string.IsNullOrEmpty(inputData?.SelectOptions) ? inputData.SelectOptions : "None";
            // The field is written directly above, bypassing the setter, which ignores writes
            // while the dropdown is hidden and can raise SelectOptionsChanged. These two calls
            // refresh the bindings instead. For example, a null or empty input option stores
            // "None".
            onPropertyChanged(nameof(SelectOptions));
            onPropertyChanged(nameof(SelectOptionsBasis));

            // Fetch EnableBarcodeReading from DB
            var masterService = new Controller.Services.MasterService();
            bool enableBarcodeReading = masterService.getEnableBarcodeReadingForMultipleAlias();
            // The stored boolean becomes "Y" or "N" for the binding.
            EnableBarcodeReading = enableBarcodeReading ? "Y" : "N";

            // Load multiple aliases
            loadAliasData();
            // Cleared only after loading, so later changes to SelectOptions raise
            // SelectOptionsChanged. AfterSetData follows, so listeners see the final option and
            // rows.
            _isLoading = false;

            // Fire event to update DataGrid columns
            AfterSetData?.Invoke(this, EventArgs.Empty);
        }

        // GetData - Returns the modified data after user interaction
        public ItemAddAliasInput GetData()
        {
            // Create new InputData with updated data
            if (_inputData == null)
            {
                // GetData does not copy grid rows; rows reach InputData only through okExecute.
                // After back or quit it therefore returns the aliases as they were loaded, with
                // only the option and barcode flag refreshed.
                _inputData = new ItemAddAliasInput();
            }

            // Reads the field, not the getter, so the option taken from the input is returned even
            // when the dropdown is hidden.
            _inputData.SelectOptions = _selectOptions;
            _inputData.EnableBarcodeReading = EnableBarcodeReading == "Y";

            return _inputData;
        }

        // Static method to convert basis to SelectOptions string
        public static string GetSelectOptionFromBasis(int basis)
        {
            // Inverse of SelectOptionsBasis: 1 gives "Different MRP", 2 gives "Different Qty.,
            // Unit, Price", and 0 or any other number gives "None".
            switch (basis)
            {
                case 1: return "Different MRP";
                case 2: return "Different Qty., Unit, Price";
                default: return "None";
            }
        }

        // Load alias data into grid
        private void loadAliasData()
        {
            // Discards the rows present before the call, including the 13 the constructor created.
            AliasItems.Clear();

            if (_inputData?.MultipleAliases != null && _inputData.MultipleAliases.Count > 0)
            {
                // Set SelectOptions from the first alias row's MultipleAliasBasis
                int basis = _inputData.MultipleAliases[0].MultipleAliasBasis;
                // Only the first alias's basis is read; the bases of the other aliases are not
                // checked. For example, a first alias with basis 2 sets "Different Qty., Unit,
                // Price", which overrides the option SetData took from the input. This happens
                // only while loading, so ReloadFromSource never changes the option.
                if (_isLoading)
                {
                    _selectOptions = GetSelectOptionFromBasis(basis);
                    onPropertyChanged(nameof(SelectOptions));
                    onPropertyChanged(nameof(SelectOptionsBasis));
                }

                foreach (var alias in _inputData.MultipleAliases)
                {
                    // Every field is loaded whatever the basis, so values for columns the option
                    // does not use still appear in the rows. Null alias and unit names become
                    // empty strings.
                    AliasItems.Add(new AliasItemViewModel
                    {
                        ItemAlias = alias.Alias ?? "",
                        MrpUnitName = alias.MRP,
                        SpUnitName = alias.SalePriceOfMU,
                        Qty = alias.Qty,
                        Unit = alias.UnitName ?? "",
                        SalePrice = alias.SP,
                        PurcPrice = alias.PP
                    });
                }
            }

            // Fill remaining rows up to 100 with empty rows
            while (AliasItems.Count < 100)
            {
                // Pads only upward: with more than 100 stored aliases, every alias is kept and no
                // blank rows are added.
                AliasItems.Add(new AliasItemViewModel());
            }
        }

        /// <summary>
        /// Rebuilds the grid from InputData.MultipleAliases like loadAliasData, but leaves the
        /// selected option untouched. After an OK those aliases are the copied rows, with blank
        /// rows removed and unused columns zeroed.
        /// </summary>
        public void ReloadFromSource()
        {
            AliasItems.Clear();

            if (_inputData?.MultipleAliases != null && _inputData.MultipleAliases.Count > 0)
            {
                foreach (var alias in _inputData.MultipleAliases)
                {
                    AliasItems.Add(new AliasItemViewModel
                    {
                        ItemAlias = alias.Alias ?? "",
                        MrpUnitName = alias.MRP,
                        SpUnitName = alias.SalePriceOfMU,
                        Qty = alias.Qty,
                        Unit = alias.UnitName ?? "",
                        SalePrice = alias.SP,
                        PurcPrice = alias.PP
                    });
                }
            }

            while (AliasItems.Count < 100)
            {
                AliasItems.Add(new AliasItemViewModel());
            }
        }

        // Apply data to input model
        private void copyDataToCollection()
        {
            // Creates an input object when SetData was never called, so an OK still produces a
            // result.
            if (_inputData == null)
            {
                _inputData = new ItemAddAliasInput();
            }

            // Create new list for multiple aliases
            _inputData.MultipleAliases = new List<MultipleAlias>();

            // Read once, so every copied alias gets the same basis.
            int basis = SelectOptionsBasis;

            // Walks from the last row upward. Combined with the insert at index 0 below, rows "A"
            // and "B" followed by 98 blanks end up as [A, B] in that order.
            for (int i = AliasItems.Count - 1; i >= 0; i--)
            {
                AliasItemViewModel row = AliasItems[i];

                // Skip rows where ItemAlias is null or empty
                if (!string.IsNullOrWhiteSpace(row.ItemAlias))
                {
                    // Reached only for aliases with at least one non-whitespace character. The
                    // alias text is stored as typed, without trimming.
                    MultipleAlias alias = new MultipleAlias();
                    alias.Alias = row.ItemAlias;
                    alias.MultipleAliasBasis = basis;

                    // Based on basis type, populate different fields
                    if (basis == 1) // Different MRP
                    {
                        // Basis 1 keeps only the two price columns from the row and zeroes the
                        // rest. Quantity or unit values typed under another option are therefore
                        // not stored.
                        alias.MRP = row.MrpUnitName;
                        alias.SalePriceOfMU = row.SpUnitName;
                        alias.UnitName = "";
                        alias.SP = 0;
                        alias.PP = 0;
                        alias.Qty = 0;
                    }
                    else if (basis == 2) // Different Qty., Unit, Price
                    {
                        // Basis 2 keeps quantity, unit and both prices, and zeroes the two MRP
                        // columns.
                        alias.Qty = row.Qty;
                        alias.UnitName = row.Unit;
                        alias.SP = row.SalePrice;
                        alias.PP = row.PurcPrice;
                        alias.MRP = 0;
                        alias.SalePriceOfMU = 0;
                    }
                    else // None (basis = 0)
                    {
                        // With no option, only the alias text and basis 0 are stored.
                        alias.UnitName = "";
                        alias.SalePriceOfMU = 0;
                        alias.PP = 0;
                        alias.Qty = 0;
                        alias.MRP = 0;
                        alias.SP = 0;
                    }

                    // Insert at position 0 to preserve order
                    _inputData.MultipleAliases.Insert(0, alias);
                }
            }

            // Update SelectOptions and EnableBarcodeReading in inputData
            _inputData.SelectOptions = SelectOptions;
            // SelectOptions here goes through the getter, so with the dropdown hidden "None" is
            // stored even when the basis used above came from the field.
            _inputData.EnableBarcodeReading = EnableBarcodeReading == "Y";
        }

        // Validate data
        private bool validateData()
        {
            // Checks run in this order and stop at the first failure, after its popup has been
            // shown: blank gaps, duplicates, units for basis 2, clash with the master alias, and
            // clash with the item name.
            bool isAliasFound = false;

            // Validate blank aliases (from last to first)
            for (int i = AliasItems.Count - 1; i >= 0; i--)
            {
                // Scanning from the bottom, the first non-blank alias marks the end of the filled
                // block, and any blank row above it is a gap. Example: "A" in row 1, a blank row 2
                // and "B" in row 3 report Row No.-2, while trailing blank rows pass.
                if (!isAliasFound && !CommonFunctions.BlankStr(AliasItems[i].ItemAlias))
                {
                    isAliasFound = true;
                }

                if (isAliasFound && CommonFunctions.BlankStr(AliasItems[i].ItemAlias))
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Alias can't be Blank at Row No.-" + (i + 1).ToString(),
                        "Invalid Data !!");
                    return false;
                }
            }

            // Validate duplicate aliases
            for (int i = 0; i < AliasItems.Count; i++)
            {
                // Each non-blank alias is compared with every later row using ==, an exact
                // case-sensitive match. The first pair found is reported with 1-based row numbers,
                // for example rows 2 and 5.
                if (!CommonFunctions.BlankStr(AliasItems[i].ItemAlias))
                {
                    for (int j = i + 1; j < AliasItems.Count; j++)
                    {
                        if (i != j && AliasItems[i].ItemAlias == AliasItems[j].ItemAlias)
                        {
                            PopupService.Instance.FieldInvalidMsg(
                                "Duplicate Item Alias  ( No. - " + (i + 1).ToString() + " & " + (j + 1).ToString().ToString() + " ).",
                                "Invalid Data !!");
                            return false;
                        }
                    }
                }
            }

            // Validate units (only for basis 2 - "Different Qty., Unit, Price")
            if (SelectOptionsBasis == 2)
            {
                // Units are checked only for non-blank rows and only under basis 2, the one basis
                // that stores the unit.
                for (int i = 0; i < AliasItems.Count; i++)
                {
                    if (!CommonFunctions.BlankStr(AliasItems[i].ItemAlias))
                    {
                        if (!validUnit(AliasItems[i].Unit))
                        {
                            PopupService.Instance.FieldInvalidMsg(
                                "Invalid Unit ( No. - " + (i + 1).ToString() + " ).",
                                "Invalid Data !!");
                            return false;
                        }
                    }
                }
            }

            // Validate with master alias
            if (!CommonFunctions.BlankStr(_inputData?.MasterAlias))
            {
                // Skipped when the master alias is blank. The comparison uses
                // CommonFunctions.CompareStr instead of ==, and a result of 0 counts as the same.
                for (int i = 0; i < AliasItems.Count; i++)
                {
                    if (!CommonFunctions.BlankStr(AliasItems[i].ItemAlias))
                    {
                        if (CommonFunctions.CompareStr(AliasItems[i].ItemAlias, _inputData.MasterAlias, false) == 0)
                        {
                            PopupService.Instance.FieldInvalidMsg(
                                "Item Alias And Master Alias cannot be same.",
                                "Invalid Data !!");
                            return false;
                        }
                    }
                }
            }

            // Validate with item name
            if (!CommonFunctions.BlankStr(_inputData?.ItemName))
            {
                // Same rule as the master alias check, applied against the item name.
                for (int i = 0; i < AliasItems.Count; i++)
                {
                    if (!CommonFunctions.BlankStr(AliasItems[i].ItemAlias))
                    {
                        if (CommonFunctions.CompareStr(AliasItems[i].ItemAlias, _inputData.ItemName, false) == 0)
                        {
                            PopupService.Instance.FieldInvalidMsg(
                                " Item Alias and Master Name cannot be same",
                                "Invalid Data !!");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        // Validate unit
        public bool validUnit(string p_UnitName)
        {
            // Accepts the unit when it matches the item's main, alternate or packing unit. Failing
            // those, it accepts the unit when MasterService reports a link between the main unit's
            // code and this unit's code. Blank alternate and packing names are never matched.
            bool blnValid = false;

            // Validate unit from Item's unit info
            // Check MainUnitName
            if (CommonFunctions.CompareStr(p_UnitName, _inputData?.MainUnitName, false) == 0)
            {
                blnValid = true;
            }

            // Check AltUnitName
            if (!CommonFunctions.BlankStr(_inputData?.AltUnitName) &&
                CommonFunctions.CompareStr(p_UnitName, _inputData.AltUnitName, false) == 0)
            {
                blnValid = true;
            }

            // Check PackingUnitName
            if (!CommonFunctions.BlankStr(_inputData?.PackingUnitName) &&
                CommonFunctions.CompareStr(p_UnitName, _inputData.PackingUnitName, false) == 0)
            {
                blnValid = true;
            }

            // If not in main unit names, check unit linking table
            if (!blnValid)
            {
                // Reached only when no name matched. Both names are turned into unit master codes
                // before the link lookup.
                long p_MainUnitLink = MasterHelper.masterName2CodeIfExist(_inputData?.MainUnitName, MasterConstants.UNIT_MAST);
                long p_LinkedUnitCode = MasterHelper.masterName2CodeIfExist(p_UnitName, MasterConstants.UNIT_MAST);

                var masterService = new Controller.Services.MasterService();
                if (masterService.ifUnitConExist(p_MainUnitLink, p_LinkedUnitCode, 16))
                {
                    blnValid = true;
                }
            }

            return blnValid;
        }

        // Insert row at specified index
        public void InsertRow(int rowIndex)
        {
            // An index outside the current rows does nothing. Otherwise the later rows shift down,
            // and the last row is removed, whatever it holds, whenever the count exceeds 100.
            if (rowIndex >= 0 && rowIndex < AliasItems.Count)
            {
                AliasItems.Insert(rowIndex, new AliasItemViewModel());

                // Remove last row if count exceeds 100
                if (AliasItems.Count > 100)
                {
                    AliasItems.RemoveAt(AliasItems.Count - 1);
                }
            }
        }

        // Delete row at specified index
        public void DeleteRow(int rowIndex)
        {
            // An index outside the current rows does nothing. Otherwise the rows below move up and
            // a blank row is appended, so the count stays the same.
            if (rowIndex >= 0 && rowIndex < AliasItems.Count)
            {
                AliasItems.RemoveAt(rowIndex);

                // Add empty row at end to maintain 100 rows
                AliasItems.Add(new AliasItemViewModel());
            }
        }
    }
}
