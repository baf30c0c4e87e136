/*
 * Lets the user choose which master types are tagged in series, and keeps that choice in the
 * shared company setting `MastTypesTagInSeries`. The constructor builds the OK and Quit commands
 * and a one-item top bar, then `loadData` reads the comma-delimited setting into a
 * case-insensitive set and sets one flag per type when either its numeric ID or its name is
 * present. `executeOk` adds implied base types, writes the ticked flags back into the same setting
 * as comma-joined IDs and raises `CloseRequested`. `executeQuit` only raises `CloseRequested`, so
 * the setting keeps its earlier value.
 */
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Presentation.Commands;
using System.Collections.ObjectModel;
using System;

namespace Presentation.ViewModels
{
    public class frmCompConfigOptionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// `loadData` runs last, after the commands and the top bar exist, so the flags show the
        /// setting as it is when the view model is built. Later changes to the setting are not read
        /// again.
        /// </summary>
        public frmCompConfigOptionsViewModel()
        {
            // Initialize command :
            okCommand = new RelayCommand(obj => executeOk());
            quitCommand = new RelayCommand(obj => executeQuit());

            // TopBar menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The Back command calls `NavigationService.GoBack` instead of raising
                    // `CloseRequested`, so it leaves the view without saving, the same way Quit
                    // does.
                    TitleText = "Select Master Type for Master Series Group",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            // Load data :
            loadData();
        }

        #region Declaration :
        /// <summary>
        /// Each `Is*` field backs one checkbox. Its setter raises `PropertyChanged` only when the
        /// value actually changes. `executeOk` reads and writes these fields directly rather than
        /// through the properties.
        /// </summary>
        bool isAccount;
        public bool IsAccount
        {
            get { return this.isAccount; }
            set
            {
                if (this.isAccount != value)
                {
                    this.isAccount = value;
                    onPropertyChanged();
                }
            }
        }

        bool isAccountGroup;
        public bool IsAccountGroup
        {
            get { return this.isAccountGroup; }
            set
            {
                if (this.isAccountGroup != value)
                {
                    this.isAccountGroup = value;
                    onPropertyChanged();
                }
            }
        }

        bool isItem;
        public bool IsItem
        {
            get { return this.isItem; }
            set
            {
                if (this.isItem != value)
                {
                    this.isItem = value;
                    onPropertyChanged();
                }
            }
        }

        bool isItemGroup;
        public bool IsItemGroup
        {
            get { return this.isItemGroup; }
            set
            {
                if (this.isItemGroup != value)
                {
                    this.isItemGroup = value;
                    onPropertyChanged();
                }
            }
        }

        bool isBillSundry;
        public bool IsBillSundry
        {
            get { return this.isBillSundry; }
            set
            {
                if (this.isBillSundry != value)
                {
                    this.isBillSundry = value;
                    onPropertyChanged();
                }
            }
        }

        bool isWarehouse;
        public bool IsWarehouse
        {
            get { return this.isWarehouse; }
            set
            {
                if (this.isWarehouse != value)
                {
                    this.isWarehouse = value;
                    onPropertyChanged();
                }
            }
        }

        bool isWarehouseGroup;
        public bool IsWarehouseGroup
        {
            get { return this.isWarehouseGroup; }
            set
            {
                if (this.isWarehouseGroup != value)
                {
                    this.isWarehouseGroup = value;
                    onPropertyChanged();
                }
            }
        }

        bool isCostCentre;
        public bool IsCostCentre
        {
            get { return this.isCostCentre; }
            set
            {
                if (this.isCostCentre != value)
                {
                    this.isCostCentre = value;
                    onPropertyChanged();
                }
            }
        }

        bool isCostCentreGroup;
        public bool IsCostCentreGroup
        {
            get { return this.isCostCentreGroup; }
            set
            {
                if (this.isCostCentreGroup != value)
                {
                    this.isCostCentreGroup = value;
                    onPropertyChanged();
                }
            }
        }

        bool isSaleType;
        public bool IsSaleType
        {
            get { return this.isSaleType; }
            set
            {
                if (this.isSaleType != value)
                {
                    this.isSaleType = value;
                    onPropertyChanged();
                }
            }
        }

        bool isPurchaseType;
        public bool IsPurchaseType
        {
            get { return this.isPurchaseType; }
            set
            {
                if (this.isPurchaseType != value)
                {
                    this.isPurchaseType = value;
                    onPropertyChanged();
                }
            }
        }

        bool isEmployee;
        public bool IsEmployee
        {
            get { return this.isEmployee; }
            set
            {
                if (this.isEmployee != value)
                {
                    this.isEmployee = value;
                    onPropertyChanged();
                }
            }
        }

        bool isEmployeeGroup;
        public bool IsEmployeeGroup
        {
            get { return this.isEmployeeGroup; }
            set
            {
                if (this.isEmployeeGroup != value)
                {
                    this.isEmployeeGroup = value;
                    onPropertyChanged();
                }
            }
        }

        bool isContact;
        public bool IsContact
        {
            get { return this.isContact; }
            set
            {
                if (this.isContact != value)
                {
                    this.isContact = value;
                    onPropertyChanged();
                }
            }
        }

        bool isContactGroup;
        public bool IsContactGroup
        {
            get { return this.isContactGroup; }
            set
            {
                if (this.isContactGroup != value)
                {
                    this.isContactGroup = value;
                    onPropertyChanged();
                }
            }
        }

        bool isScheme;
        public bool IsScheme
        {
            get { return this.isScheme; }
            set
            {
                if (this.isScheme != value)
                {
                    this.isScheme = value;
                    onPropertyChanged();
                }
            }
        }

        /// <summary>
        /// These getters read the company settings on every access and raise no change
        /// notification, so a bound view will not refresh them by itself. Hiding a checkbox does
        /// not clear its flag, and `executeOk` writes every ticked flag whether or not it is shown.
        /// </summary>
        public bool ShowWarehouse { get { return Controller.Constants.CompSettings.MultiGodown; } }
        public bool ShowCostCentre { get { return Controller.Constants.CompSettings.CostCentres; } }
        public bool ShowSalesPurchase { get { return Controller.Constants.CompSettings.SalesTaxReports; } }
        public bool ShowPayroll { get { return Controller.Constants.CompSettings.EnablePayroll; } }
        public bool ShowCRM { get { return Controller.Constants.CompSettings.EnableCRMEnquiryMgmt; } }
        public bool ShowScheme { get { return Controller.Constants.CompSettings.EnableScheme; } }

        /// <summary>
        /// `ShowTopBar` is derived from this field, so the setter also announces `ShowTopBar` or
        /// bindings to it would go stale.
        /// </summary>
        bool isPopupMode;
        public bool IsPopupMode
        {
            get { return this.isPopupMode; }
            set
            {
                if (this.isPopupMode != value)
                {
                    this.isPopupMode = value;
                    onPropertyChanged();
                    onPropertyChanged(nameof(ShowTopBar));
                }
            }
        }

        public bool ShowTopBar => !this.isPopupMode;
        #endregion

        #region Command :
        private readonly RelayCommand okCommand;
        public ICommand OkCommand { get { return okCommand; } }
        private readonly RelayCommand quitCommand;
        public ICommand QuitCommand { get { return quitCommand; } }
        #endregion

        #region Methods :
        /// <summary>
        /// Both OK and Quit raise this with empty args, so a handler cannot tell them apart. The
        /// caller must subscribe for either button to close anything.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// An entry matches by the ID's decimal text or by the type's name. The set ignores case,
        /// so "ITEM" or "6" both tick Item. "06" does not match, because `short.ToString` gives
        /// "6".
        /// </summary>
        private bool hasEntry(System.Collections.Generic.HashSet<string> set, short id, string name)
        {
            return set.Contains(id.ToString()) || set.Contains(name);
        }

        // Parse the comma-delimited tag text and tick matching checkboxes.
        // An entry may be the type ID or the type's name:
        // Account=2, Account Group=1, Item=6, Item Group=5, Bill Sundry=9,
        // Material Centre=11, Material Centre Group=10, Cost Centre=4,
        // Cost Centre Group=3, Sale Type=13, Purchase Type=14, Employee=27,
        // Employee Group=28, Contact=36, Contact Group=34, Scheme=32.
        private void loadData()
        {
            // A null setting is read as empty. Splitting "" gives one empty part, which the length
            // check drops, so every flag ends up false.
            string mstTypesTags = Controller.Constants.CompSettings.MastTypesTagInSeries ?? "";
            var selected = new System.Collections.Generic.HashSet<string>(
                System.StringComparer.OrdinalIgnoreCase);
            // Example: " 2, item group ,x" gives the set {"2","item group","x"}. That ticks
            // Account and Item Group and ignores "x". Repeated entries collapse in the set, and
            // matching is on whole entries, so "Account" does not tick Account Group.
            foreach (string part in mstTypesTags.Split(','))
            {
                string value = part.Trim();
                if (value.Length > 0)
                    selected.Add(value);
            }

            IsAccount = hasEntry(selected, 2, "Account");
            IsAccountGroup = hasEntry(selected, 1, "Account Group");
            IsItem = hasEntry(selected, 6, "Item");
            IsItemGroup = hasEntry(selected, 5, "Item Group");
            IsBillSundry = hasEntry(selected, 9, "Bill Sundry");
            IsWarehouse = hasEntry(selected, 11, "Material Centre");
            IsWarehouseGroup = hasEntry(selected, 10, "Material Centre Group");
            IsCostCentre = hasEntry(selected, 4, "Cost Centre");
            IsCostCentreGroup = hasEntry(selected, 3, "Cost Centre Group");
            IsSaleType = hasEntry(selected, 13, "Sale Type");
            IsPurchaseType = hasEntry(selected, 14, "Purchase Type");
            IsEmployee = hasEntry(selected, 27, "Employee");
            IsEmployeeGroup = hasEntry(selected, 28, "Employee Group");
            IsContact = hasEntry(selected, 36, "Contact");
            IsContactGroup = hasEntry(selected, 34, "Contact Group");
            IsScheme = hasEntry(selected, 32, "Scheme");
        }

        // Saves the selection as a comma-delimited string of type IDs.
        private void executeOk()
        {
            // A ticked group implies its base type.
            if (isAccountGroup && !isAccount) isAccount = true;
            // Account and Item are implied by their groups unconditionally, but Material Centre
            // and Cost Centre only when their feature setting is on. Assigning the fields directly
            // raises no `PropertyChanged`, so the view is not told about the implied ticks.
            if (isItemGroup && !isItem) isItem = true;
            if (isWarehouseGroup && !isWarehouse && Controller.Constants.CompSettings.MultiGodown) isWarehouse = true;
            if (isCostCentreGroup && !isCostCentre && Controller.Constants.CompSettings.CostCentres) isCostCentre = true;
            // The order of the output comes from this fixed sequence, not from the order the user
            // ticked or the loaded string used. Example: ticking only Account Group and Item Group
            // yields "2,1,6,5" once the implied base types are added. Names read in by `loadData`
            // are saved back as IDs.
            var tags = new System.Collections.Generic.List<string>();
            // The `short` cast prints the same digits as the plain number and matches the
            // `id.ToString()` form `hasEntry` looks for. That lets a saved string load back with
            // the same boxes ticked.
            if (isAccount) tags.Add(((short)2).ToString());
            if (isAccountGroup) tags.Add(((short)1).ToString());
            if (isItem) tags.Add(((short)6).ToString());
            if (isItemGroup) tags.Add(((short)5).ToString());
            if (isBillSundry) tags.Add(((short)9).ToString());
            if (isWarehouse) tags.Add(((short)11).ToString());
            if (isWarehouseGroup) tags.Add(((short)10).ToString());
            if (isCostCentre) tags.Add(((short)4).ToString());
            if (isCostCentreGroup) tags.Add(((short)3).ToString());
            if (isSaleType) tags.Add(((short)13).ToString());
            if (isPurchaseType) tags.Add(((short)14).ToString());
            if (isEmployee) tags.Add(((short)27).ToString());
            if (isEmployeeGroup) tags.Add(((short)28).ToString());
            if (isContact) tags.Add(((short)36).ToString());
            if (isContactGroup) tags.Add(((short)34).ToString());
            if (isScheme) tags.Add(((short)32).ToString());

            // The setting is written before `CloseRequested` is raised, so handlers already see
            // the new value. Ticking nothing stores an empty string.
            Controller.Constants.CompSettings.MastTypesTagInSeries = string.Join(",", tags);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nothing is written back here, so the setting keeps whatever it held before the dialog
        /// opened.
        /// </summary>
        private void executeQuit()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            Presentation.Services.NavigationService.Instance.GoBack();
        }
        #endregion

        #region TopMenu:
        /// <summary>
        /// Holds a single `TopBarMenuMasterViewModel`, set in the constructor.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region INotifyPropertyChanged Implementation :
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// `CallerMemberName` fills in the calling property's name. `IsPopupMode` passes
        /// `ShowTopBar` explicitly because that property has no setter of its own.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
