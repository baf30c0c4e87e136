/*
 * Backs a dialog that sets selective-approval triggers: up to two condition blocks, each with a
 * main row and an optional sub row, optionally joined by AND or OR, plus a master range when the
 * context is a master type. SetContext fills the condition catalog from hardcoded name lists,
 * chosen by the voucher or master type name and by company settings. The four row view models
 * receive GetDef, which searches that catalog, so SetContext must run before Save for validation
 * to find any condition. LoadData pushes a SelectiveApprovalData block into the checkboxes and
 * rows; Save validates, builds a new block into Result, sets EntryDone and raises CloseRequested.
 * The static ToTriggerDTO and FromTriggerDTO convert that block to and from the stored trigger
 * record through small code tables, and list-condition values are stored as master codes resolved
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Configure Triggers — Selective Approval.
    ///
    /// Master groups and master name verification come from GetMasterList /
    /// MasterName2CodeIfExist via ServiceRegistry; available conditions are
    /// built from hardcoded catalogs per voucher or master type.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class frmConfigTriggersViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Order matters: a stored operator code is the index here plus one, so "&gt;" is 1 and
        /// "&lt;&gt;" is 6, and reordering or inserting entries changes the meaning of saved
        /// records.
        /// </summary>
        public static readonly string[] Operators = { ">", "<", ">=", "<=", "=", "<>" };

        /// <summary>name → kind (Numeric vs List vs Blank).</summary>
        private static readonly Dictionary<string, SaConditionKind> _kindByName =
            new Dictionary<string, SaConditionKind>(StringComparer.OrdinalIgnoreCase)
            {
                // Calculation (Numeric)
                { "Opening Balance", SaConditionKind.Numeric }, { "Total Value", SaConditionKind.Numeric },
                { "Total Qty", SaConditionKind.Numeric }, { "Total Gen Qty", SaConditionKind.Numeric },
                { "Total Consumed Qty", SaConditionKind.Numeric }, { "Account Value", SaConditionKind.Numeric },
                { "Item Discount Percent", SaConditionKind.Numeric }, { "Item Discount Value", SaConditionKind.Numeric },
                { "Item Discount Amount", SaConditionKind.Numeric }, { "Item Price", SaConditionKind.Numeric },
                { "Item Qty Main", SaConditionKind.Numeric }, { "Item Qty Alt", SaConditionKind.Numeric },
                { "Item Amount", SaConditionKind.Numeric }, { "Bill Sundry Amt", SaConditionKind.Numeric },
                { "Bill Sundry Percent", SaConditionKind.Numeric }, { "Master Balances", SaConditionKind.Numeric },
                { "Stock Status", SaConditionKind.Numeric },
                // List
                { "Party", SaConditionKind.List }, { "Party Group", SaConditionKind.List }, { "Item", SaConditionKind.List },
                { "Item Group", SaConditionKind.List }, { "Material Centre", SaConditionKind.List },
                { "MC Group", SaConditionKind.List }, { "Target MC", SaConditionKind.List }, { "Target MC Group", SaConditionKind.List },
                { "Bill Sundry", SaConditionKind.List }, { "Sale Type", SaConditionKind.List }, { "Purchase Type", SaConditionKind.List },
                { "Bill Of Material", SaConditionKind.List }, { "Broker", SaConditionKind.List }, { "Account", SaConditionKind.List },
                { "Account Group", SaConditionKind.List }, { "Executive", SaConditionKind.List }, { "Contact", SaConditionKind.List },
                { "Contact Group", SaConditionKind.List }, { "Source", SaConditionKind.List }, { "Support Call Category", SaConditionKind.List },
                { "Enquiry Call Category", SaConditionKind.List }, { "Next Action", SaConditionKind.List },
                { "Close Sub Status", SaConditionKind.List }, { "Open Sub Status", SaConditionKind.List },
                // Blank (boolean)
                { "Below min Sale Price", SaConditionKind.Blank }, { "Pending Due Bills", SaConditionKind.Blank },
                { "Party Credit Limit Crossed", SaConditionKind.Blank }, { "Credit limit Crossed", SaConditionKind.Blank },
                { "Max Level Crossed", SaConditionKind.Blank }, { "Min Level Crossed", SaConditionKind.Blank },
                { "Reorder Level Crossed", SaConditionKind.Blank }, { "Negative Stock Status", SaConditionKind.Blank }
            };

        /// <summary>list-condition name → master type.</summary>
        private static readonly Dictionary<string, int> _masterTypeByCondition =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
            {
                { "Party", 2 }, { "Account", 2 },
                { "Party Group", 1 }, { "Account Group", 1 },
                { "Item", 6 }, { "Item Group", 5 },
                { "Material Centre", 11 }, { "Target MC", 11 },
                { "MC Group", 10 }, { "Target MC Group", 10 },
                { "Bill Sundry", 9 }, { "Sale Type", 13 },
                { "Purchase Type", 14 }, { "Bill Of Material", 15 },
                { "Broker", 19 }, { "Executive", 33 },
                { "Contact", 36 }, { "Contact Group", 34 },
                { "Source", 61 }, { "Support Call Category", 67 },
                { "Enquiry Call Category", 66 }, { "Next Action", 63 },
                { "Close Sub Status", 62 }, { "Open Sub Status", 65 }
            };

        /// <summary>Hardcoded condition codes.</summary>
        private static readonly Dictionary<string, int> _codeByName =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
            {
                { "Opening Balance", 1 },
                { "Party", 101 }, { "Party Group", 102 }, { "Item", 103 }, { "Item Group", 104 },
                { "Material Centre", 105 }, { "MC Group", 106 }, { "Target MC", 107 }, { "Target MC Group", 108 },
                { "Bill Sundry", 109 }, { "Sale Type", 110 }, { "Purchase Type", 111 }, { "Bill Of Material", 112 },
                { "Broker", 113 }, { "Account", 114 }, { "Account Group", 115 }, { "Executive", 116 },
                { "Contact", 117 }, { "Contact Group", 118 }, { "Source", 119 }, { "Support Call Category", 120 },
                { "Next Action", 121 }, { "Enquiry Call Category", 122 }, { "Close Sub Status", 123 }, { "Open Sub Status", 124 },
                { "Party Credit Limit Crossed", 125 },
                { "Total Value", 201 }, { "Total Qty", 202 }, { "Total Gen Qty", 203 }, { "Total Consumed Qty", 204 },
                { "Account Value", 205 },
                { "Item Discount Percent", 301 }, { "Item Discount Value", 302 }, { "Item Price", 303 },
                { "Item Qty Main", 304 }, { "Item Qty Alt", 305 }, { "Item Amount", 306 }, { "Below min Sale Price", 307 },
                { "Item Discount Amount", 308 },
                { "Bill Sundry Amt", 401 }, { "Bill Sundry Percent", 402 }, { "Pending Due Bills", 403 },
                { "Master Balances", 501 },
                { "Credit limit Crossed", 502 }, { "Max Level Crossed", 503 }, { "Min Level Crossed", 504 },
                { "Reorder Level Crossed", 505 }, { "Stock Status", 506 }, { "Negative Stock Status", 507 }
            };

        /// <summary>name by code.</summary>
        private static readonly Dictionary<int, string> _nameByCode = _codeByName
            .GroupBy(kv => kv.Value).ToDictionary(g => g.Key, g => g.First().Key);

        /// <summary>
        /// Set only through IsMasterMode from SetContext; decides whether the range frame shows and
        /// whether the range settings are checked in validate and written in executeSave.
        /// </summary>
        private bool isMasterMode;
        /// <summary>
        /// Chosen in setupMasterRange from the type name; it is zero when the name matches neither
        /// accounts nor items, which leaves the group list empty.
        /// </summary>
        private int masterTypeCode;
        /// <summary>
        /// Backing field of IsMasterRangeGroup; its setter does not touch isMasterRangeAll, so
        /// callers such as LoadData set both.
        /// </summary>
        private bool isMasterRangeGroup;

        // --- condition definition (checkboxes + op boxes)
        private bool defineCondition1, subCondition1, defineCondition2, subCondition2;
        /// <summary>
        /// IsJoinOr and IsJoinAnd are separate flags; executeSave writes AND only when IsJoinAnd is
        /// set and otherwise falls back to OR.
        /// </summary>
        private bool joinEnabled, isJoinOr, isJoinAnd;

        // --- commands / state
        private readonly RelayCommand saveCommand;
        /// <summary>
        /// Save and Quit both end by raising CloseRequested, but only Save replaces Result and sets
        /// EntryDone.
        /// </summary>
        private readonly RelayCommand quitCommand;
        /// <summary>
        /// When true the top bar is hidden and Save shows no success popup.
        /// </summary>
        private bool isPopupMode;
        /// <summary>
        /// Default caption shown until SetContext replaces it.
        /// </summary>
        private string contextText = "Voucher Type : Sales ; Series : All Series";

        public frmConfigTriggersViewModel()
        {
            saveCommand = new RelayCommand(_ => executeSave());
            quitCommand = new RelayCommand(_ => executeQuit());

            // Each row gets the catalog lookup and the master-list loader as delegates; GetDef
            // reads the conditions list, which stays empty until SetContext loads a catalog.
            Cond1Main = new SaConditionRowViewModel(GetDef, loadMasterNames);
            Cond1Sub = new SaConditionRowViewModel(GetDef, loadMasterNames);
            Cond2Main = new SaConditionRowViewModel(GetDef, loadMasterNames);
            Cond2Sub = new SaConditionRowViewModel(GetDef, loadMasterNames);
            // Rows report ShowAppliedOn changes so that the computed Block1ShowAppliedOn and
            // Block2ShowAppliedOn can be re-raised for the view.
            foreach (var row in new[] { Cond1Main, Cond1Sub, Cond2Main, Cond2Sub })
                row.PropertyChanged += onCondRowChanged;

            // Top bar used when the form is not a popup; its back button navigates back instead of
            // raising CloseRequested.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Selective Approval",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        // ---- Context ------------------------------------------------------

        /// <summary>"Voucher Type : Sales ; Series : All Series" / "Master Type : Accounts".</summary>
        public string ContextText
        {
            get => contextText;
            set { if (contextText != value) { contextText = value; onPropertyChanged(); } }
        }

        public string FootnoteText =>
            "(Sub Condition will be Treated as AND with Main Condition)";

        public bool IsMasterMode
        {
            get => isMasterMode;
            // ShowMasterRange is computed from this field, so its change notification is raised
            // here as well.
            private set { if (isMasterMode != value) { isMasterMode = value; onPropertyChanged(); onPropertyChanged(nameof(ShowMasterRange)); } }
        }

        /// <summary>The range frame is only visible for master types.</summary>
        public bool ShowMasterRange => isMasterMode;

        /// <summary>
        /// This flag is independent of IsMasterRangeGroup; validate reads it in the
        /// at-least-one-condition check, while executeSave reads IsMasterRangeGroup.
        /// </summary>
        public bool IsMasterRangeAll
        {
            get => isMasterRangeAll;
            set { if (isMasterRangeAll != value) { isMasterRangeAll = value; onPropertyChanged(); } }
        }

        public bool IsMasterRangeGroup
        {
            get => isMasterRangeGroup;
            set
            {
                if (isMasterRangeGroup == value) return;
                isMasterRangeGroup = value;
                onPropertyChanged();
                onPropertyChanged(nameof(MasterGroupEnabled));
                // Unchecking the group option blanks the group name, so a stale name is neither
                // validated nor saved.
                if (!value) MasterGroupName = "";
            }
        }

        /// <summary>
        /// Computed, which is why the IsMasterRangeGroup setter raises its name.
        /// </summary>
        public bool MasterGroupEnabled => IsMasterRangeGroup;

        public string MasterGroupName
        {
            get => masterGroupName;
            set { if (masterGroupName != value) { masterGroupName = value; onPropertyChanged(); } }
        }

        /// <summary>
        /// Defaults to the All range, so a fresh dialog in master mode starts with no group
        /// selected.
        /// </summary>
        private bool isMasterRangeAll = true;
        private string masterGroupName = "";

        /// <summary>
        /// Rebuilt by loadConditionCatalog from the conditions list in the same order; its count
        /// drives CanDefineCondition.
        /// </summary>
        public ObservableCollection<string> ConditionOptions { get; } =
            new ObservableCollection<string>();

        /// <summary>
        /// Filled by setupMasterRange from the group master list for accounts or items; other
        /// master types leave it empty.
        /// </summary>
        public ObservableCollection<string> MasterGroupOptions { get; } =
            new ObservableCollection<string>();

        private string masterRangeAllLabel = "All Masters";
        private string masterRangeGroupLabel = "Group of Masters";

        /// <summary>"All Accounts" / "All Items" captions.</summary>
        public string MasterRangeAllLabel
        {
            get => masterRangeAllLabel;
            private set { if (masterRangeAllLabel != value) { masterRangeAllLabel = value; onPropertyChanged(); } }
        }

        public string MasterRangeGroupLabel
        {
            get => masterRangeGroupLabel;
            private set { if (masterRangeGroupLabel != value) { masterRangeGroupLabel = value; onPropertyChanged(); } }
        }

        /// <summary>
        /// Raised after MasterGroupOptions is rebuilt, even when the list ends up empty.
        /// </summary>
        public event EventHandler MasterGroupOptionsChanged;

        /// <summary>The filled data after Save.</summary>
        public SelectiveApprovalData Result { get; private set; } = new SelectiveApprovalData();

        /// <summary>
        /// Current catalog of condition definitions, replaced on each SetContext; GetDef searches
        /// it case-insensitively by name.
        /// </summary>
        private readonly List<SaConditionDef> conditions = new List<SaConditionDef>();

        public SaConditionRowViewModel Cond1Main { get; }
        public SaConditionRowViewModel Cond1Sub { get; }
        public SaConditionRowViewModel Cond2Main { get; }
        public SaConditionRowViewModel Cond2Sub { get; }

        /// <summary>The Applied On label is visible if either row of block 1 shows it.</summary>
        public bool Block1ShowAppliedOn => Cond1Main.ShowAppliedOn || Cond1Sub.ShowAppliedOn;
        /// <summary>
        /// Both block flags are computed from the rows, and onCondRowChanged re-raises them.
        /// </summary>
        public bool Block2ShowAppliedOn => Cond2Main.ShowAppliedOn || Cond2Sub.ShowAppliedOn;

        private void onCondRowChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only applied-on visibility matters here; other row changes are ignored. Both block
            // names are raised because the sender's block is not checked.
            if (e.PropertyName != nameof(SaConditionRowViewModel.ShowAppliedOn)) return;
            onPropertyChanged(nameof(Block1ShowAppliedOn));
            onPropertyChanged(nameof(Block2ShowAppliedOn));
        }

        // ---- Condition definition -----------------------------------------

        public bool DefineCondition1
        {
            get => defineCondition1;
            set
            {
                if (defineCondition1 == value) return;
                defineCondition1 = value;
                onPropertyChanged();
                // Unchecking the main condition also unchecks the sub condition, whose setter
                // clears the sub row, and clears the main row, so no hidden values reach Save.
                if (!value) { SubCondition1 = false; Cond1Main.Clear(); }
                // Raised after the cascade because SubCheckbox1Enabled is computed from
                // DefineCondition1.
                onPropertyChanged(nameof(SubCheckbox1Enabled));
            }
        }

        public bool SubCondition1
        {
            get => subCondition1;
            // Clearing the sub row on uncheck keeps leftover sub values out of executeSave.
            set { if (subCondition1 == value) return; subCondition1 = value; onPropertyChanged(); if (!value) Cond1Sub.Clear(); }
        }

        public bool SubCheckbox1Enabled => DefineCondition1;

        public bool DefineCondition2
        {
            get => defineCondition2;
            set
            {
                if (defineCondition2 == value) return;
                defineCondition2 = value;
                onPropertyChanged();
                // Same cascade as block 1: the sub flag and both condition 2 rows are cleared when
                // the main condition is unchecked.
                if (!value) { SubCondition2 = false; Cond2Main.Clear(); }
                onPropertyChanged(nameof(SubCheckbox2Enabled));
            }
        }

        public bool SubCondition2
        {
            get => subCondition2;
            set { if (subCondition2 == value) return; subCondition2 = value; onPropertyChanged(); if (!value) Cond2Sub.Clear(); }
        }

        public bool SubCheckbox2Enabled => DefineCondition2;

        public bool JoinEnabled
        {
            get => joinEnabled;
            set
            {
                if (joinEnabled == value) return;
                joinEnabled = value;
                onPropertyChanged();
                onPropertyChanged(nameof(Condition2Enabled));
                // Turning the join off resets both join flags and undefines condition 2, which in
                // turn clears its rows, so condition 2 cannot stay defined without a join.
                if (!value) { IsJoinOr = false; IsJoinAnd = false; DefineCondition2 = false; }
            }
        }

        public bool IsJoinOr
        {
            get => isJoinOr;
            set { if (isJoinOr != value) { isJoinOr = value; onPropertyChanged(); } }
        }

        public bool IsJoinAnd
        {
            get => isJoinAnd;
            set { if (isJoinAnd != value) { isJoinAnd = value; onPropertyChanged(); } }
        }

        /// <summary>
        /// False when the catalog is empty, for example for a master type that gets no Opening
        /// Balance condition.
        /// </summary>
        public bool CanDefineCondition => ConditionOptions.Count > 0;

        /// <summary>
        /// Condition 2 can be edited only when a join is on and the catalog has something to
        /// choose.
        /// </summary>
        public bool Condition2Enabled => JoinEnabled && CanDefineCondition;

        // ---- Commands / dialog chrome -------------------------------------

        public ICommand SaveCommand => saveCommand;
        public ICommand QuitCommand => quitCommand;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public bool IsPopupMode
        {
            get => isPopupMode;
            // ShowTopBar is the inverse of this flag, so its notification is raised too.
            set { if (isPopupMode != value) { isPopupMode = value; onPropertyChanged(); onPropertyChanged(nameof(ShowTopBar)); } }
        }

        public bool ShowTopBar => !isPopupMode;

        /// <summary>True only after Save completed the entry.</summary>
        public bool EntryDone { get; private set; }

        /// <summary>Raised when the dialog should close (after Save or Quit).</summary>
        public event EventHandler CloseRequested;

        // ---- Context loading ----------------------------------------------

        /// <summary>
        /// Sets the context text, populates the available conditions and
        /// sets the master range captions and groups.
        /// </summary>
        public void SetContext(string typeName, string seriesName, bool isMaster)
        {
            // Example: ("Sales", null, false) gives "Voucher Type : Sales ; Series : All Series";
            // ("Accounts", any, true) gives "Master Type : Accounts" and ignores the series.
            ContextText = isMaster
                ? "Master Type : " + typeName
                : "Voucher Type : " + typeName + " ; Series : " + (seriesName ?? "All Series");
            IsMasterMode = isMaster;
            // Range captions and the group list are set only in master mode; in voucher mode they
            // keep earlier values, but ShowMasterRange hides them.
            if (isMaster) setupMasterRange(typeName);
            // The catalog is loaded last; if it is empty, loadConditionCatalog unchecks both
            // conditions and the join, which also clears rows filled by an earlier LoadData.
            loadConditionCatalog(typeName, isMaster);
        }

        /// <summary>Master type → range captions + group list.</summary>
        private void setupMasterRange(string masterTypeName)
        {
            // Substring match on the lower-cased name, testing account before item: "Account
            // Group" maps to the account master and "Item Group" to the item master.
            string low = (masterTypeName ?? "").ToLowerInvariant();
            if (low.Contains("account"))
            {
                masterTypeCode = MasterConstants.ACC_MAST;
                MasterRangeAllLabel = "All Accounts";
                MasterRangeGroupLabel = "Group of Accounts";
            }
            else if (low.Contains("item"))
            {
                masterTypeCode = MasterConstants.ITEM_MAST;
                MasterRangeAllLabel = "All Items";
                MasterRangeGroupLabel = "Group of Items";
            }
            else
            {
                // Any other type gets generic captions and code zero, so groupTypeFor returns zero
                // and no group list is loaded.
                masterTypeCode = 0;
                MasterRangeAllLabel = "All Masters";
                MasterRangeGroupLabel = "Group of Masters";
            }

            // Cleared before the reload so that switching context never mixes the groups of two
            // master types.
            MasterGroupOptions.Clear();
            int groupType = groupTypeFor(masterTypeCode);
            if (groupType != 0)
            {
                // A null result, from a missing repository or a failed lookup, leaves the group
                // list empty.
                var names = loadMasterNames(groupType);
                if (names != null)
                    foreach (var n in names) MasterGroupOptions.Add(n);
            }
            MasterGroupOptionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Group master type for a master type.</summary>
        private static int groupTypeFor(int masterType)
        {
            // Only accounts and items have a group master type; ToTriggerDTO uses the same mapping
            // on the stored master type to resolve the group name into a code.
            if (masterType == MasterConstants.ACC_MAST) return MasterConstants.AGRP_MAST;
            if (masterType == MasterConstants.ITEM_MAST) return MasterConstants.IGRP_MAST;
            return 0;
        }

        // ---- Load / populate ----------------------------------------------

        /// <summary>
        /// Restores the 4 entries and join type from a (possibly unsaved) data block.
        /// </summary>
        public void LoadData(SelectiveApprovalData data)
        {
            // A null block leaves both the current state and Result untouched.
            if (data == null) return;
            // Result points at the caller's block until Save replaces it with a new one; Quit
            // leaves it as loaded.
            Result = data;

            // Each define flag is set before its row is loaded, because switching a flag off
            // clears rows; loading the row first and then unchecking would wipe the loaded values.
            DefineCondition1 = data.Condition1.Define;
            Cond1Main.LoadFrom(data.Condition1.Condition, data.Condition1.Operator, data.Condition1.Value,
                data.Condition1.DrCr, data.Condition1.Having, data.Condition1.AppliedOn);
            SubCondition1 = data.Condition1.SubDefine;
            // Sub rows get empty applied-on text, because a block's applied-on value is kept only
            // on its main row.
            Cond1Sub.LoadFrom(data.Condition1.SubCondition, data.Condition1.SubOperator, data.Condition1.SubValue,
                data.Condition1.SubDrCr, data.Condition1.SubHaving, "");

            // The join is set before condition 2, because turning the join off would reset
            // DefineCondition2 after it had been loaded.
            JoinEnabled = data.JoinApplied;
            // Both join flags require JoinApplied, so an unjoined block leaves both unchecked
            // whatever JoinType holds; matching is case-insensitive, and any other text leaves
            // both false.
            IsJoinOr = data.JoinApplied && string.Equals(data.JoinType, "OR", StringComparison.OrdinalIgnoreCase);
            IsJoinAnd = data.JoinApplied && string.Equals(data.JoinType, "AND", StringComparison.OrdinalIgnoreCase);

            DefineCondition2 = data.Condition2.Define;
            Cond2Main.LoadFrom(data.Condition2.Condition, data.Condition2.Operator, data.Condition2.Value,
                data.Condition2.DrCr, data.Condition2.Having, data.Condition2.AppliedOn);
            SubCondition2 = data.Condition2.SubDefine;
            Cond2Sub.LoadFrom(data.Condition2.SubCondition, data.Condition2.SubOperator, data.Condition2.SubValue,
                data.Condition2.SubDrCr, data.Condition2.SubHaving, "");

            // Both range flags are set explicitly because their setters do not update each other.
            IsMasterRangeGroup = data.RangeIsGroup;
            IsMasterRangeAll = !data.RangeIsGroup;
            // Set after IsMasterRangeGroup, because setting that flag to false blanks the name.
            MasterGroupName = data.MasterGroupName ?? "";
        }

        /// <summary>Available conditions for the voucher/master type.</summary>
        private void loadConditionCatalog(string typeName, bool isMaster)
        {
            // The list and the options collection are rebuilt together, so every option name
            // matches a definition that GetDef can find.
            conditions.Clear();
            conditions.AddRange(isMaster ? masterConditions(typeName) : voucherConditions(typeName));
            ConditionOptions.Clear();
            foreach (var c in conditions) ConditionOptions.Add(c.Name);
            // Both computed flags depend on the option count, so they are re-raised after the
            // rebuild.
            onPropertyChanged(nameof(CanDefineCondition));
            onPropertyChanged(nameof(Condition2Enabled));

            // With nothing to choose, the definition flags are forced off; turning the join off
            // resets DefineCondition2 as well.
            if (!CanDefineCondition)
            {
                DefineCondition1 = false;
                DefineCondition2 = false;
                JoinEnabled = false;
            }
        }

        // ---- Condition metadata resolution --------------------------------

        private SaConditionDef GetDef(string name)
        {
            // Null or empty names return null without a search, and a name that is not in the
            // current catalog also returns null.
            if (string.IsNullOrEmpty(name)) return null;
            return conditions.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>GetMasterList via registry; null for non-list conditions.</summary>
        private static string[] loadMasterNames(int masterType)
        {
            // Zero is the MasterType that makeDef leaves for conditions with no master list, so it
            // returns null without a lookup.
            if (masterType == 0) return null;
            try
            {
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                // The null-conditional calls turn a missing repository or a null list into null
                // rather than an exception.
                return repo?.getMasterList(masterType)?.ToArray();
            }
            catch { return null; }
        }

        // ---- Hardcoded condition catalogs (no DB table) --------------------

        /// <summary>
        /// Voucher-type context conditions.
        /// For manufacturing voucher types the item-level conditions are flagged
        /// IsItemGenCon so the row can show the Item Generated/Consumed combo.
        /// </summary>
        private static List<SaConditionDef> voucherConditions(string vchTypeName)
        {
            // If the type name cannot be converted, vchType stays zero, no case matches and the
            // catalog comes back empty.
            int vchType = 0;
            try { vchType = CommonFnc.fullName2VchType(vchTypeName); } catch { }

            var names = new List<string>();
            // Company settings are read once per call; they add or drop optional conditions such
            // as Broker, Pending Due Bills, Executive and the credit limit check.
            bool brokers = CompSettings.Brokers;
            bool billByBill = CompSettings.BillByBill;
            bool credit = CompSettings.CreditLimits;
            bool cl = CompSettings.ApplyCreditLimitInOrders;
            bool postAccSRPR = CompSettings.PostAccSRPR;
            bool execInIndent = CompSettings.EnableExecutiveInIndent;

            switch (vchType)
            {
                // One branch serves this whole set of types; the sale flag picks "Sale Type" or
                // "Purchase Type" and gates "Below min Sale Price".
                case 2 or 3 or 9 or 10 or 12 or 13 or 26 or 27:
                {
                    bool sale = vchType is 3 or 9 or 12 or 26;
                    names.Add(sale ? "Sale Type" : "Purchase Type");
                    names.Add("Party");
                    names.Add("Party Group");
                    names.Add("Material Centre");
                    names.Add("MC Group");
                    names.Add("Item");
                    names.Add("Item Group");
                    // Broker is offered only for the first four types of the set, and only when
                    // brokers are enabled.
                    if ((vchType is 2 or 3 or 9 or 10) && brokers)
                        names.Add("Broker");
                    names.Add("Item Discount Percent");
                    names.Add("Item Discount Value");
                    names.Add("Item Discount Amount");
                    names.Add("Item Price");
                    names.Add("Item Qty Main");
                    names.Add("Item Qty Alt");
                    names.Add("Item Amount");
                    if (sale) names.Add("Below min Sale Price");
                    names.Add("Bill Sundry");
                    names.Add("Bill Sundry Amt");
                    names.Add("Bill Sundry Percent");
                    if ((vchType is 9 or 12) && billByBill) names.Add("Pending Due Bills");
                    names.Add("Total Value");
                    names.Add("Total Qty");
                    // The credit limit condition needs the credit limits setting plus one of three
                    // cases: the sale type, the sale order type with order limits applied, or the
                    // purchase return type with posting enabled.
                    if ((vchType == VoucherConstants.SALE || (vchType == VoucherConstants.SALE_ORDER && cl) || (vchType == VoucherConstants.PURCHASE_RETURN && postAccSRPR)) && credit)
                        names.Add("Party Credit Limit Crossed");
                    break;
                }
                case VoucherConstants.PURCHASE_INDENT:
                {
                    // The indent catalog has no party, discount or bill sundry conditions, and
                    // Executive depends on a company setting.
                    names.Add("Material Centre");
                    names.Add("MC Group");
                    names.Add("Item");
                    names.Add("Item Group");
                    names.Add("Item Qty Main");
                    names.Add("Item Qty Alt");
                    names.Add("Total Qty");
                    if (execInIndent) names.Add("Executive");
                    if (credit) names.Add("Party Credit Limit Crossed");
                    break;
                }
                // The range pattern gives every type from 14 to 19 one account-based catalog.
                case >= 14 and <= 19:
                {
                    names.Add("Account");
                    names.Add("Account Group");
                    names.Add("Total Value");
                    names.Add("Account Value");
                    if (credit) names.Add("Party Credit Limit Crossed");
                    break;
                }
                case 6 or 7 or 8:
                {
                    names.Add("Material Centre");
                    names.Add("MC Group");
                    // Every type of this set except the stock journal also gets Bill Of Material.
                    if (vchType != VoucherConstants.STOCK_JOURNAL) names.Add("Bill Of Material");
                    names.Add("Item");
                    names.Add("Item Group");
                    names.Add("Total Value");
                    names.Add("Total Qty");
                    names.Add("Item Price");
                    names.Add("Item Qty Main");
                    names.Add("Item Qty Alt");
                    names.Add("Item Amount");
                    break;
                }
                case VoucherConstants.STOCK_TRANSFER:
                {
                    names.Add("Material Centre");
                    names.Add("MC Group");
                    names.Add("Target MC");
                    names.Add("Target MC Group");
                    names.Add("Item");
                    names.Add("Item Group");
                    names.Add("Item Discount Percent");
                    names.Add("Item Discount Value");
                    names.Add("Item Discount Amount");
                    names.Add("Item Price");
                    names.Add("Item Qty Main");
                    names.Add("Item Qty Alt");
                    names.Add("Item Amount");
                    names.Add("Bill Sundry");
                    names.Add("Bill Sundry Amt");
                    names.Add("Bill Sundry Percent");
                    names.Add("Total Value");
                    names.Add("Total Qty");
                    break;
                }
                case 4 or 11:
                {
                    names.Add("Party");
                    names.Add("Party Group");
                    names.Add("Material Centre");
                    names.Add("MC Group");
                    names.Add("Item");
                    names.Add("Item Group");
                    names.Add("Item Discount Percent");
                    names.Add("Item Discount Value");
                    names.Add("Item Discount Amount");
                    names.Add("Item Price");
                    names.Add("Item Qty Main");
                    names.Add("Item Qty Alt");
                    names.Add("Item Amount");
                    names.Add("Bill Sundry");
                    names.Add("Bill Sundry Amt");
                    names.Add("Bill Sundry Percent");
                    // Pending Due Bills appears in this branch only for the material issue type
                    // with bill-by-bill enabled.
                    if (vchType == VoucherConstants.MATERIAL_ISSUE && billByBill) names.Add("Pending Due Bills");
                    names.Add("Total Value");
                    names.Add("Total Qty");
                    if (credit) names.Add("Party Credit Limit Crossed");
                    break;
                }
                case 29 or 30 or 32:
                {
                    names.Add("Party");
                    names.Add("Party Group");
                    names.Add("Contact");
                    names.Add("Contact Group");
                    names.Add("Next Action");
                    // Only the call receipt type gets the source and call category conditions;
                    // Close Sub Status is limited to types 29 and 32, and Executive is left out
                    // for the call report type.
                    if (vchType == VoucherConstants.CALL_RECEIPT)
                    {
                        names.Add("Source");
                        names.Add("Support Call Category");
                        names.Add("Enquiry Call Category");
                    }
                    if (vchType is 29 or 32) names.Add("Close Sub Status");
                    names.Add("Open Sub Status");
                    if (vchType != VoucherConstants.CALL_REPORT) names.Add("Executive");
                    break;
                }
            }

            // This is the same type set as the branch at case 6 or 7 or 8; only for these types is
            // each definition flagged, by name, as an item generated/consumed condition.
            bool itemGen = vchType is 6 or 7 or 8;
            // makeDef gets false here, so in voucher context only "Account Value" carries a Dr/Cr
            // choice.
            return names.Select(n => makeDef(n, false)).Select(d =>
            {
                if (itemGen) d.IsItemGenCon = isItemGenConCondition(d.Name);
                return d;
            }).ToList();
        }

        private static bool isItemGenConCondition(string name)
        {
            switch (name)
            {
                case "Item": case "Item Group": case "Item Price": case "Total Value": case "Item Amount":
                case "Total Qty": case "Item Qty Main": case "Item Qty Alt":
                    return true;
                case "Material Centre": case "MC Group":
                    // Material centre conditions count as item generated/consumed only when the
                    // company keeps the material centre at item level.
                    return CompSettings.MCAtItemLevel;
                default:
                    return false;
            }
        }

        /// <summary>Master context conditions.</summary>
        private static List<SaConditionDef> masterConditions(string mastTypeName)
        {
            var names = new List<string>();
            string low = (mastTypeName ?? "").ToLowerInvariant();
            bool isAccount = low.Contains("account");
            // Substring tests: "item" excludes names that also contain "group", so "Item Group"
            // gets no conditions, while an "Account Group" name still counts as an account.
            bool isCostCentre = low.Contains("cost");
            bool isItem = low.Contains("item") && !low.Contains("group");
            // Opening Balance — account/cost/item only
            if (isAccount || isCostCentre || isItem) names.Add("Opening Balance");
            // Account and cost types pass true, which gives Opening Balance a Dr/Cr choice; for
            // items it stays a plain numeric condition.
            return names.Select(n => makeDef(n, isAccount || isCostCentre)).ToList();
        }

        private static SaConditionDef makeDef(string name, bool isAccountMaster)
        {
            // A name missing from the kind table gets the enum's default value.
            var kind = _kindByName.TryGetValue(name, out var k) ? k : default(SaConditionKind);
            // Account master + Opening Balance / Master Balances → Dr/Cr combo.
            bool hasDrCr = string.Equals(name, "Account Value", StringComparison.OrdinalIgnoreCase)
                           || (isAccountMaster && (string.Equals(name, "Opening Balance", StringComparison.OrdinalIgnoreCase)
                                                   || string.Equals(name, "Master Balances", StringComparison.OrdinalIgnoreCase)));
            // TryGetValue leaves mType at zero for non-list conditions, which loadMasterNames and
            // havingCode treat as having no master list.
            _masterTypeByCondition.TryGetValue(name, out int mType);
            return new SaConditionDef { Name = name, Kind = kind, HasDrCr = hasDrCr, MasterType = mType };
        }

        // ---- Trigger record conversion ------------------------------------

        /// <summary>Converts the filled data to the stored trigger record.</summary>
        public static SelectiveApprovalTriggerDTO ToTriggerDTO(SelectiveApprovalData d, int type, int masterVchType, int srNo)
        {
            // Type, master or voucher type and serial number are always copied, so a null data
            // block yields a record with only those keys.
            var t = new SelectiveApprovalTriggerDTO { Type = type, MasterVchType = masterVchType, SrNo = srNo };
            if (d == null) return t;

            // Range fields are filled only when type is 1; other types leave them at their
            // defaults.
            if (type == 1)
            {
                if (d.RangeIsGroup)
                {
                    // A group range is stored as 2 with the group's master code; the all range is
                    // stored as 3 with code 0.
                    t.RangeType = 2;
                    int groupType = groupTypeFor(masterVchType);
                    // The code is looked up only when the stored type has a group master (accounts
                    // or items) and a name was given; otherwise it stays 0.
                    t.RangeCode = groupType != 0 && !string.IsNullOrWhiteSpace(d.MasterGroupName)
                        ? MasterHelper.MasterName2CodeIfExist(d.MasterGroupName, groupType)
                        : 0;
                }
                else
                {
                    t.RangeType = 3;
                    t.RangeCode = 0;
                }
            }

            t.DefineCon1 = d.Condition1.Define;
            // Each field goes through its codec, and unknown or empty names become 0; for example
            // the condition "Item Price" becomes 303 and the operator ">=" becomes 3.
            t.Condition1 = condCode(d.Condition1.Condition);
            t.Operator1 = opCode(d.Condition1.Operator);
            // Example: "12.5" becomes 12.5, and empty text becomes 0, which fromDouble later turns
            // back into empty text.
            t.Value1 = toDouble(d.Condition1.Value);
            t.BalType1 = dcCode(d.Condition1.DrCr);
            // Having is stored as the code of the named master, looked up with the master type
            // mapped to the row's condition.
            t.Having1 = havingCode(d.Condition1.Condition, d.Condition1.Having);
            t.DefineSubCon1 = d.Condition1.SubDefine;
            t.SubCondition1 = condCode(d.Condition1.SubCondition);
            t.SubOperator1 = opCode(d.Condition1.SubOperator);
            t.SubValue1 = toDouble(d.Condition1.SubValue);
            t.SubBalType1 = dcCode(d.Condition1.SubDrCr);
            t.SubHaving1 = havingCode(d.Condition1.SubCondition, d.Condition1.SubHaving);

            t.DefineCon2 = d.Condition2.Define;
            t.Condition2 = condCode(d.Condition2.Condition);
            t.Operator2 = opCode(d.Condition2.Operator);
            t.Value2 = toDouble(d.Condition2.Value);
            t.BalType2 = dcCode(d.Condition2.DrCr);
            t.Having2 = havingCode(d.Condition2.Condition, d.Condition2.Having);
            t.DefineSubCon2 = d.Condition2.SubDefine;
            t.SubCondition2 = condCode(d.Condition2.SubCondition);
            t.SubOperator2 = opCode(d.Condition2.SubOperator);
            t.SubValue2 = toDouble(d.Condition2.SubValue);
            t.SubBalType2 = dcCode(d.Condition2.SubDrCr);
            t.SubHaving2 = havingCode(d.Condition2.SubCondition, d.Condition2.SubHaving);

            t.JoinApplied = d.JoinApplied;
            // The join type is 0 when there is no join; otherwise AND is 1 and OR is 2.
            t.JoinType = d.JoinApplied ? joinToCode(d.JoinType) : 0;

            // Applied-on codes are written only for the types whose catalog flags item
            // generated/consumed conditions.
            if (masterVchType is 6 or 7 or 8)
            {
                t.ItemGenOrCon1 = itemGenConCode(d.Condition1.AppliedOn);
                t.ItemGenOrCon2 = itemGenConCode(d.Condition2.AppliedOn);
            }
            return t;
        }

        /// <summary>Restores the data block from a stored trigger record.</summary>
        public static SelectiveApprovalData FromTriggerDTO(SelectiveApprovalTriggerDTO t)
        {
            var d = new SelectiveApprovalData();
            // A null record yields an empty block with default values.
            if (t == null) return d;

            d.Condition1.Define = t.DefineCon1;
            d.Condition1.Condition = condName(t.Condition1);
            d.Condition1.Operator = opName(t.Operator1);
            // A stored 0 becomes empty text, so a value of zero and an unset value read back the
            // same.
            d.Condition1.Value = fromDouble(t.Value1);
            d.Condition1.DrCr = dcName(t.BalType1);
            d.Condition1.Having = havingName(t.Having1);
            d.Condition1.SubDefine = t.DefineSubCon1;
            d.Condition1.SubCondition = condName(t.SubCondition1);
            d.Condition1.SubOperator = opName(t.SubOperator1);
            d.Condition1.SubValue = fromDouble(t.SubValue1);
            d.Condition1.SubDrCr = dcName(t.SubBalType1);
            d.Condition1.SubHaving = havingName(t.SubHaving1);
            // Applied-on is read back for every type; a record without it gives empty text.
            d.Condition1.AppliedOn = itemGenConName(t.ItemGenOrCon1);

            d.Condition2.Define = t.DefineCon2;
            d.Condition2.Condition = condName(t.Condition2);
            d.Condition2.Operator = opName(t.Operator2);
            d.Condition2.Value = fromDouble(t.Value2);
            d.Condition2.DrCr = dcName(t.BalType2);
            d.Condition2.Having = havingName(t.Having2);
            d.Condition2.SubDefine = t.DefineSubCon2;
            d.Condition2.SubCondition = condName(t.SubCondition2);
            d.Condition2.SubOperator = opName(t.SubOperator2);
            d.Condition2.SubValue = fromDouble(t.SubValue2);
            d.Condition2.SubDrCr = dcName(t.SubBalType2);
            d.Condition2.SubHaving = havingName(t.SubHaving2);
            d.Condition2.AppliedOn = itemGenConName(t.ItemGenOrCon2);

            d.JoinApplied = t.JoinApplied;
            // Any code other than 1, including 0 for an unjoined record, reads back as OR;
            // JoinApplied still tells whether the join is used.
            d.JoinType = codeToJoin(t.JoinType);
            d.RangeIsGroup = t.RangeType == 2;
            // The group name is recovered from the range code by master code alone; all-range
            // records and group records with code 0 give empty text.
            d.MasterGroupName = t.RangeType == 2 && t.RangeCode != 0 ? havingName(t.RangeCode) : "";
            // HasData is true when either condition is defined.
            d.HasData = d.Condition1.Define || d.Condition2.Define;
            return d;
        }

        // ---- Label/code codecs ---------------------------------------------

        /// <summary>Display name for a condition code.</summary>
        private static string condName(int code) => _nameByCode.TryGetValue(code, out var s) ? s : "";

        /// <summary>Condition code for a display name.</summary>
        private static int condCode(string name) => _codeByName.TryGetValue(name ?? "", out var c) ? c : 0;

        private static int opCode(string sym)
        {
            // Example: ">=" is at index 2 and is stored as 3; an unknown or null symbol gives
            // index -1 and code 0.
            int i = Array.IndexOf(Operators, sym ?? "");
            return i < 0 ? 0 : i + 1;
        }

        /// <summary>
        /// Inverse of opCode: codes 1 to 6 map back to symbols, and anything else maps to empty
        /// text.
        /// </summary>
        private static string opName(int code) =>
            code >= 1 && code <= Operators.Length ? Operators[code - 1] : "";

        private static int dcCode(string s)
        {
            // Only the first letter counts after trimming and upper-casing, so " cr " and "Credit"
            // both give 2, "Dr" gives 1 and blank text gives 0.
            s = (s ?? "").Trim().ToUpperInvariant();
            if (s.StartsWith("D")) return 1;
            if (s.StartsWith("C")) return 2;
            return 0;
        }

        private static string dcName(int code) => code switch
        {
            1 => "Dr",
            2 => "Cr",
            _ => ""
        };

        /// <summary>
        /// Case-insensitive; anything other than AND or OR, including null, gives 0.
        /// </summary>
        private static int joinToCode(string s)
        {
            if (string.Equals(s, "AND", StringComparison.OrdinalIgnoreCase)) return 1;
            if (string.Equals(s, "OR", StringComparison.OrdinalIgnoreCase)) return 2;
            return 0;
        }

        private static string codeToJoin(int code) => code == 1 ? "AND" : "OR";

        /// <summary>
        /// Matches the captions "Item Generated" and "Item Consumed" case-insensitively; other text
        /// gives 0.
        /// </summary>
        private static int itemGenConCode(string s)
        {
            if (string.Equals(s, "Item Generated", StringComparison.OrdinalIgnoreCase)) return 1;
            if (string.Equals(s, "Item Consumed", StringComparison.OrdinalIgnoreCase)) return 2;
            return 0;
        }

        private static string itemGenConName(int code) => code switch
        {
            1 => "Item Generated",
            2 => "Item Consumed",
            _ => ""
        };

        /// <summary>
        /// The value is parsed with the invariant culture first, matching fromDouble, and then with
        /// the current culture. Unparsable text is stored as 0.
        /// </summary>
        private static double toDouble(string s) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d
            : double.TryParse(s, out d) ? d : 0;

        private static string fromDouble(double v) =>
            v == 0 ? "" : v.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Having code for a row: list condition → MasterName2CodeIfExist(having, masterType).
        /// </summary>
        private static long havingCode(string conditionName, string havingName)
        {
            // Blank having text and conditions without a master type both store 0, and lookup
            // exceptions also give 0.
            if (string.IsNullOrWhiteSpace(havingName)) return 0;
            if (!_masterTypeByCondition.TryGetValue(conditionName ?? "", out int mType) || mType == 0) return 0;
            try { return MasterHelper.MasterName2CodeIfExist(havingName, mType); }
            catch { return 0; }
        }

        private static string havingName(long code)
        {
            // Code 0 means no master and yields empty text without a lookup.
            if (code == 0) return "";
            try { return MasterHelper.masterCode2NameIfExist(code) ?? ""; }
            catch { return ""; }
        }

        // ---- Save / Quit ---------------------------------------------------

        private void executeSave()
        {
            // On a failure validate shows a warning and Save returns before any state changes, so
            // the dialog stays open and Result is unchanged.
            if (!validate()) return;

            // A new block is built instead of editing the loaded one, so the caller's original
            // block is left as it was.
            var d = new SelectiveApprovalData();
            d.Condition1.Define = DefineCondition1;
            Cond1Main.WriteTo(d.Condition1, false);
            // A sub condition is recorded only when its main condition is also defined.
            d.Condition1.SubDefine = DefineCondition1 && SubCondition1;
            Cond1Sub.WriteTo(d.Condition1, true);
            // The applied-on text comes from the main row, but it is kept only when either row of
            // the block shows the applied-on choice.
            d.Condition1.AppliedOn = Block1ShowAppliedOn ? (Cond1Main.AppliedOnText ?? "") : "";

            d.Condition2.Define = DefineCondition2;
            Cond2Main.WriteTo(d.Condition2, false);
            d.Condition2.SubDefine = DefineCondition2 && SubCondition2;
            Cond2Sub.WriteTo(d.Condition2, true);
            d.Condition2.AppliedOn = Block2ShowAppliedOn ? (Cond2Main.AppliedOnText ?? "") : "";

            d.JoinApplied = JoinEnabled;
            // The join type is OR whenever AND is not checked; ToTriggerDTO writes 0 for it when
            // the join is off.
            d.JoinType = IsJoinAnd ? "AND" : "OR";
            // The group range is stored only in master mode, and the group name only with it.
            d.RangeIsGroup = IsMasterMode && IsMasterRangeGroup;
            d.MasterGroupName = d.RangeIsGroup ? MasterGroupName : "";
            // HasData counts a group range as data even with no conditions, in line with validate
            // accepting a group range alone.
            d.HasData = DefineCondition1 || DefineCondition2 || d.RangeIsGroup;
            Result = d;
            EntryDone = true;

            // Popup mode skips the success message; both modes close through CloseRequested.
            if (!IsPopupMode)
                PopupService.Instance.ShowSuccess("Selective Approval", "Conditions saved successfully.");
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Validation before Save.</summary>
        private bool validate()
        {
            // Checks run in a fixed order and stop at the first failure, so the user sees one
            // warning at a time.
            if (IsMasterMode && IsMasterRangeGroup && string.IsNullOrWhiteSpace(MasterGroupName))
            {
                warn("Master Group Name Not Specified");
                return false;
            }

            if (DefineCondition1)
            {
                if (!validateRow(Cond1Main)) return false;
                // A sub row is checked only when its main condition is defined and the sub box is
                // ticked.
                if (SubCondition1 && !validateRow(Cond1Sub)) return false;
            }
            if (DefineCondition2)
            {
                if (!validateRow(Cond2Main)) return false;
                if (SubCondition2 && !validateRow(Cond2Sub)) return false;
            }

            // A join needs a chosen type and both conditions, and two conditions without a join
            // are rejected too, so either both are joined or only one is used.
            if (JoinEnabled)
            {
                if (!IsJoinOr && !IsJoinAnd) { warn("Join Type for condition is not specified."); return false; }
                if (!DefineCondition1 || !DefineCondition2) { warn("Join Condition Can only be implemented if Both Condition are defined."); return false; }
            }
            else if (DefineCondition1 && DefineCondition2)
            {
                warn("Join Type for condition is not specified.");
                return false;
            }

            // Example: master mode with the group range chosen and no conditions passes this
            // check; voucher mode with no conditions fails it.
            if (!DefineCondition1 && !DefineCondition2 && !(IsMasterMode && !IsMasterRangeAll))
            {
                warn("Atleast one condition must be specified for Selective Approval.");
                return false;
            }

            // Applied-on is required whenever the block shows it, and the text is read from the
            // main row only.
            if (Block1ShowAppliedOn && string.IsNullOrWhiteSpace(Cond1Main.AppliedOnText))
            {
                warn("Please specify if the condition apply on Item Generated or Item Consumed.");
                return false;
            }
            if (Block2ShowAppliedOn && string.IsNullOrWhiteSpace(Cond2Main.AppliedOnText))
            {
                warn("Please specify if the condition apply on Item Generated or Item Consumed.");
                return false;
            }
            return true;
        }

        /// <summary>Per-row checks, including the master name lookup for list conditions.</summary>
        private bool validateRow(SaConditionRowViewModel row)
        {
            // Blank condition text is reported before the catalog lookup.
            if (string.IsNullOrWhiteSpace(row.ConditionText))
            {
                warn("Condition not Specified.");
                return false;
            }
            // A name that is not in the current catalog is refused.
            if (GetDef(row.ConditionText) == null)
            {
                warn("Condition does not belong to Voucher.");
                return false;
            }
            // Numeric rows need an operator; rows showing the having field need a name that
            // resolves to an existing master of the condition's type.
            if (row.ShowNumeric)
            {
                if (string.IsNullOrWhiteSpace(row.OperatorText))
                {
                    warn("Operator not Specified.");
                    return false;
                }
            }
            else if (row.ShowHaving)
            {
                if (string.IsNullOrWhiteSpace(row.HavingText))
                {
                    warn("Having condition not Specified.");
                    return false;
                }
                var def = GetDef(row.ConditionText);
                if (def != null && def.MasterType != 0)
                {
                    bool found;
                    try { found = MasterHelper.MasterName2CodeIfExist(row.HavingText, def.MasterType) != 0; }
                    catch { found = true; }
                    if (!found)
                    {
                        warn("Valid Master Name Not Specified.");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// All warnings share the dialog title, and callers return false right after showing one.
        /// </summary>
        private static void warn(string msg) =>
            PopupService.Instance.ShowWarning("Selective Approval", msg);

        private void executeQuit()
        {
            // Quit does not set EntryDone.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Used only by the top bar; it navigates back without setting EntryDone or raising
        /// CloseRequested.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// IDataErrorInfo reports no errors here; all checks run in validate at Save time and are
        /// shown as popups.
        /// </summary>
        public string Error => null;

        public string this[string columnName] =>
            null;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName lets setters call this without a name; computed properties are raised
        /// by name from the setters they depend on.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
