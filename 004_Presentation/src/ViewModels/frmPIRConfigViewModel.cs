/*
 * Maintains party-wise price, discount and mark-up records for one voucher type, sale or purchase.
 * The constructor builds the commands and calls SetInputControls, which picks the mode from
 * company settings and opens on the selection pane. OK (MoveDownCommand → cmdOk_Click →
 * DisplayItemsIntoGrid) checks the branch, party and item inputs, loads stored rows through
 * OtherServices.loadPIR, merges them with the item list of the scope in buildGridRows, and hands
 * them to the host through InsertItemIntoGrid. The host owns the grid: saveRec and
 * defaultRowsInGrid read it back through GridCellText and GridRowCount, by the column positions
 * setgrdItem lays out. The import frame maps program fields to spreadsheet columns, and
 * runImportRows saves one record per sheet row. m_Processing gates the commands and lets EndTask
 * stop a running import, and SetMasterCodeAndRecType must refresh m_Rectype and m_MasterCode
 * before any load, save or import.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Domain.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

// Party-Item-wise Price / Discount / MarkUp structure maintenance (Sales and Purchase): a selection pane
// (mode, branch, party / party group, item scope) followed by the PIR grid, plus Excel / Google Sheet import.
namespace Presentation.ViewModels
{
    /// <summary>
    /// The view is reached only through bindable properties, commands and the Action/Func hooks the
    /// host assigns. Action hooks are invoked null-conditionally, so an unassigned one is skipped.
    /// GridCellText is called directly by saveRec and defaultRowsInGrid, so the host must set it
    /// before either of them runs.
    /// </summary>
    public class frmPIRConfigViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by EndTask once the user confirms quitting. The host is expected to close the
        /// screen in response.
        /// </summary>
        public event EventHandler RequestClose;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// The constructor overwrites this initializer with its argument. Purchase vs anything else
        /// picks the headers, the caption and the price-note text. The value is also the key for
        /// every GetPricingModeApplicableToVal lookup and every load and save call.
        /// </summary>
        public int VchType { get; set; } = 9;
        /// <summary>
        /// Item or item-group name shown above the grid. DisplayItemsIntoGrid copies it from
        /// GroupText on entering the grid. saveRec resolves the group or single-item code from this
        /// copy, not from the live picker text.
        /// </summary>
        public string GrpText { get; set; } = "";
        /// <summary>
        /// Live text of the item / item-group picker. Because it is an auto-property, every writer
        /// raises "GroupText" by hand. DisplayItemsIntoGrid validates it and buildGridRows resolves
        /// it to a code.
        /// </summary>
        public string GroupText { get; set; } = "";
        public int ItemMasterType { get; private set; } = 6;     // 6 = item, 5 = item group (drives item-picker type & column header)

        // ---- state fields ----
        private bool m_Processing;
        /// <summary>
        /// Branch of the current load or save. The user profile sets it for a branch-locked login;
        /// cmdOk_Click, DisplayItemsIntoGrid and the export/default handlers set it again from
        /// BranchText.
        /// </summary>
        private long m_BranchCode;
        /// <summary>
        /// Party or party-group code resolved from Party by SetMasterCodeAndRecType. It is the
        /// master code passed to loadPIR and savePIR, and enableImportFrame copies it as the
        /// fallback import party.
        /// </summary>
        private long m_MasterCode;
        /// <summary>
        /// Record type of the mode: 4 Party-Item, 2 Party Group-Item, 3 Party-Item Group, 1 Party
        /// Group-Item Group. It goes to every load, save and import call, and saveRec stores it
        /// back as CompSettings.PIRMode.
        /// </summary>
        private int m_Rectype;
        /// <summary>
        /// Mode number written by the four mode handlers and overwritten by SetInputControls from
        /// resolvePIRMode. InitializeForm chooses the item column header from it, and
        /// PIRModeChanged compares it with the configured mode.
        /// </summary>
        private int m_PIRMode;
        /// <summary>
        /// Master-series group code of the selected branch, 0 for the head office.
        /// getSeriesScopedPartyList and buildGridRows pass it to limit the master lists to that
        /// series.
        /// </summary>
        private long m_MSCode;
        /// <summary>
        /// Stays false until the first mode handler runs. The mode radio set during construction
        /// therefore neither clears Party nor moves focus; every later mode switch does both.
        /// </summary>
        private bool m_Flag;
        /// <summary>
        /// Backing field of Changed. The host sets it through the setter, and cmdSave_Click clears
        /// it before saving.
        /// </summary>
        private bool m_Changed;
        /// <summary>
        /// Set when the logged-in user is bound to a branch. It keeps the branch picker disabled
        /// through InitializeForm and the grid-load error paths.
        /// </summary>
        private bool m_BranchLocked;
        /// <summary>
        /// True only while the Save-and-Export choice saves. saveRec then skips its success popup
        /// so the export page opens without an extra message.
        /// </summary>
        private bool _savingForExport;
        private bool _isPopupOverlayOpen;
        private object _currentPopupPage;
        /// <summary>
        /// Column model from the last setgrdItem call, read by FirstEditableGridCol. It stays null
        /// until the host asks for the columns.
        /// </summary>
        private List<PirColumn> _cols;
        private string _selectedBusyField;
        private string _selectedExcelField;
        private ConnectedFieldRow _selectedConnectedField;
        /// <summary>
        /// Starts in connect mode. The focus handlers and cmdDown_Click / cmdUp_Click flip this and
        /// _canDisconnect as the user moves between the lists.
        /// </summary>
        private bool _canConnect = true;
        private bool _canDisconnect;
        /// <summary>
        /// Party or party-group code of the record being imported. enableImportFrame seeds it from
        /// m_MasterCode. A non-empty PARTY_NAME or PARTY_GROUP_NAME cell replaces it, and it is not
        /// reset between rows, so a row with a blank party cell reuses the last party read.
        /// </summary>
        private long m_PartyCode;

        /// <summary>
        /// _masterService and _otherServices are field initializers, so they already exist when
        /// this body uses them. TopMenu must be built before SetInputControls, which writes
        /// TopMenu[0].TitleText and sets the mode and scope radios through their setters.
        /// </summary>
        public frmPIRConfigViewModel(int vchType = VoucherConstants.SALE)
        {
            VchType = vchType;
            FieldInBusyList = new ObservableCollection<string>();
            ExcelFieldList = new ObservableCollection<string>();
            ConnectedFields = new ObservableCollection<ConnectedFieldRow>();
            BranchText = _otherServices.GetHeadOfficeStr(true);
            BranchList = new ObservableCollection<string> { _otherServices.GetHeadOfficeStr(true) };
            // The head-office entry comes first. Each further entry's name is looked up again from
            // its code with masterCode2NameIfExist rather than taken from the returned tuple.
            foreach ((string name, int code) branch in _masterService.getMastersNameList(24, 0))
                BranchList.Add(MasterHelper.masterCode2NameIfExist((long)branch.code));

            // OK is allowed only on the selection pane, and Move Up only on the grid pane; both
            // are blocked during processing or an open import frame. These predicates are
            // re-evaluated when CommandManager.InvalidateRequerySuggested runs, which is why the
            // state setters call it.
            MoveDownCommand = new RelayCommand(cmdOk_Click, _ => !m_Processing && !GridPaneActive && !IsImportMode);
            MoveUpCommand = new RelayCommand(_ => InitializeForm(), _ => !m_Processing && GridPaneActive && !IsImportMode);
            ConnectFieldCommand = new RelayCommand(cmdDown_Click, _ => CanConnect);
            DisconnectFieldCommand = new RelayCommand(cmdUp_Click, _ => CanDisconnect);
            BrowseExcelPathCommand = new RelayCommand(cmdBrowse_Click, null);
            QuitCommand = new RelayCommand(cmdQuit_Click, null);
            // Save, import/export and Load Default share the grid-pane condition, so none of them
            // can run before DisplayItemsIntoGrid has filled the grid.
            SaveCommand = new RelayCommand(save, _ => !m_Processing && GridPaneActive && !IsImportMode);
            LoadDefaultPriceDiscCommand = new RelayCommand(cmdDefaultValues_Click, canDefaultValues);
            ImportExportCommand = new RelayCommand(cmdDatImpExp_Click, _ => !m_Processing && GridPaneActive && !IsImportMode);
            // HO sync commands need one of the sync settings on; ShowHOMenu reads them live from
            // CompSettings.
            RecFromHOCommand = new RelayCommand(_ => mnuRecFromHO_Click(), _ => ShowHOMenu && !m_Processing);
            SendToHOCommand = new RelayCommand(_ => mnuSendToHO_Click(), _ => ShowHOMenu && !m_Processing);
            ShowAllDatePricesCommand = new RelayCommand(command1_Click, _ => CanShowAllDatePrices);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = buildCaption(),
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(cmdQuit_Click, null)
                }
            };
            // Runs last so that the mode radio it sets reaches its handler while m_Flag is still
            // false.
            SetInputControls();
        }

        // ---- option radios ----
        private bool _isPartyItemGroupWise = true;
        /// <summary>
        /// Party-Item Group mode, the default when the settings select nothing else. Like the other
        /// three mode flags, setting it true runs its handler and setting it false runs nothing.
        /// The other flags are not cleared here, so exclusivity depends on how the view binds the
        /// radios.
        /// </summary>
        public bool IsPartyItemGroupWise
        {
            get { return _isPartyItemGroupWise; }
            set { _isPartyItemGroupWise = value; OnPropertyChanged("IsPartyItemGroupWise"); if (value) { optPartyIgrp_Click(); } }
        }

        private bool _isPartyGroupItemGroupWise;
        /// <summary>
        /// Party Group-Item Group mode. Its handler switches the party browse to groups and locks
        /// the item scope to All Items.
        /// </summary>
        public bool IsPartyGroupItemGroupWise
        {
            get { return _isPartyGroupItemGroupWise; }
            set { _isPartyGroupItemGroupWise = value; OnPropertyChanged("IsPartyGroupItemGroupWise"); if (value) { optPgrpIgrp_Click(); } }
        }

        private bool _isPartyGroupItemWise;
        /// <summary>
        /// Party Group-Item mode. Its handler switches the party browse to groups and keeps the
        /// item-scope radios usable.
        /// </summary>
        public bool IsPartyGroupItemWise
        {
            get { return _isPartyGroupItemWise; }
            set { _isPartyGroupItemWise = value; OnPropertyChanged("IsPartyGroupItemWise"); if (value) { optPgrpItem_Click(); } }
        }

        private bool _isPartyItemWise;
        /// <summary>
        /// Party-Item mode. Its handler keeps the item-scope radios usable, and
        /// CanShowAllDatePrices can be true in this mode.
        /// </summary>
        public bool IsPartyItemWise
        {
            get { return _isPartyItemWise; }
            set { _isPartyItemWise = value; OnPropertyChanged("IsPartyItemWise"); if (value) { optPartyItem_Click(); } }
        }

        // The selected party / party-group name.
        private string _party = "";
        /// <summary>
        /// Resolved by name against the party or party-group master in DisplayItemsIntoGrid,
        /// SetMasterCodeAndRecType and command1_Click. An unknown name stops the grid load with an
        /// error.
        /// </summary>
        public string Party
        {
            get { return _party; }
            set { _party = value; OnPropertyChanged("Party"); }
        }

        // Item scope: one item, an item group, all items or a picked item selection.
        private bool _isItemsOne;
        /// <summary>
        /// Single item: GroupText must name an existing item. buildGridRows then yields one row for
        /// it, and saveRec sends item scope 1.
        /// </summary>
        public bool IsItemsOne
        {
            get { return _isItemsOne; }
            set { _isItemsOne = value; OnPropertyChanged("IsItemsOne"); if (value) { optOneItem_Click(); } }
        }

        private bool _isItemsGroup;
        /// <summary>
        /// Item group: GroupText must name an existing item group. buildGridRows expands it to the
        /// group's child items through _lastGrpCode.
        /// </summary>
        public bool IsItemsGroup
        {
            get { return _isItemsGroup; }
            set { _isItemsGroup = value; OnPropertyChanged("IsItemsGroup"); if (value) { optGrpOfItems_Click(); } }
        }

        // the initial item scope
        private bool _isItemsAll = true;
        /// <summary>
        /// Starts true. optPartyIgrp_Click and optPgrpIgrp_Click force it back, because the
        /// item-group modes have no narrower scope.
        /// </summary>
        public bool IsItemsAll
        {
            get { return _isItemsAll; }
            set { _isItemsAll = value; OnPropertyChanged("IsItemsAll"); if (value) { optAllItems_Click(); } }
        }

        private bool _isItemsSelected;
        /// <summary>
        /// Selected items: the pick is requested as soon as the radio is set, and OK uses the codes
        /// the pick returned.
        /// </summary>
        public bool IsItemsSelected
        {
            get { return _isItemsSelected; }
            set { _isItemsSelected = value; OnPropertyChanged("IsItemsSelected"); if (value) { optSelectedItem_Click(); } }
        }

        // ---- item radio handlers ----
        private void optAllItems_Click()
        {
            // All Items hides the item picker and empties the item-group field
            GroupPickerVisible = false;
            // GroupText is an auto-property, so the change is raised by hand.
            GroupText = "";
            OnPropertyChanged("GroupText");
            GrpTextVisible = false;
        }

        private void optGrpOfItems_Click()
        {
            // Clears both the picker text and the caption copy so that no stale name from the
            // previous scope survives.
            GrpText = "";
            GroupText = "";
            OnPropertyChanged("GrpText");
            OnPropertyChanged("GroupText");
            GroupPickerVisible = true;
            // true tells the host to switch the picker to item groups and focus it.
            FocusGroup?.Invoke(true);   // item group
        }

        private void optOneItem_Click()
        {
            // GrpText is left as it is here; DisplayItemsIntoGrid overwrites it from GroupText
            // when the grid is entered.
            GroupText = "";
            OnPropertyChanged("GroupText");
            GroupPickerVisible = true;
            FocusGroup?.Invoke(false);  // single item
        }

        // "Selected Item" — only the pick: OK fills the grid from the picked items.
        private void optSelectedItem_Click()
        {
            GroupText = "";
            OnPropertyChanged("GroupText");
            // The list is reset before the pick, so a pick that returns null leaves it empty, and
            // cmdOk_Click then does not load the grid.
            m_RstCol = new List<long>();
            // The host calls back with the picked codes, either synchronously or later. Only a
            // non-null result replaces m_RstCol.
            PickSelectedItems?.Invoke(delegate (List<long> picked)
            {
                if (picked != null) m_RstCol = picked;
            });
        }

        // ---- state ----
        private bool _gridPaneActive;
        public bool GridPaneActive
        {
            get { return _gridPaneActive; }
            // Every property derived from the pane state is raised together, and command
            // availability is requeried because most commands test GridPaneActive.
            set
            { _gridPaneActive = value; OnPropertyChanged("GridPaneActive"); OnPropertyChanged("SelectionPaneEnabled"); OnPropertyChanged("GridEditable"); OnPropertyChanged("CanShowAllDatePrices"); OnPropertyChanged("DateStripVisible"); CommandManager.InvalidateRequerySuggested(); }
        }

        /// <summary>
        /// The view binds the selection controls here; they lock while the grid is being edited.
        /// </summary>
        public bool SelectionPaneEnabled { get { return !GridPaneActive; } }
        /// <summary>
        /// The grid is editable only with the grid showing and no import frame open, matching the
        /// Save and Load Default conditions.
        /// </summary>
        public bool GridEditable { get { return GridPaneActive && !IsImportMode; } }

        // "Party : <name>" line shown above the grid
        private string _partyTextCaption = "";
        /// <summary>
        /// DisplayItemsIntoGrid fills it with the validated Party text, and InitializeForm hides it
        /// through PartyTextVisible.
        /// </summary>
        public string PartyTextCaption
        {
            get { return _partyTextCaption; }
            set { _partyTextCaption = value; OnPropertyChanged("PartyTextCaption"); }
        }
        private bool _partyTextVisible;
        public bool PartyTextVisible
        {
            get { return _partyTextVisible; }
            set { _partyTextVisible = value; OnPropertyChanged("PartyTextVisible"); }
        }

        // shown after picking an item group
        private bool _grpTextVisible;
        /// <summary>
        /// DisplayItemsIntoGrid sets it to true and InitializeForm and optAllItems_Click to false;
        /// the grid-load error paths also reset it.
        /// </summary>
        public bool GrpTextVisible
        {
            get { return _grpTextVisible; }
            set { _grpTextVisible = value; OnPropertyChanged("GrpTextVisible"); }
        }

        // Item-group / single-item picker row visibility
        private bool _groupPickerVisible;
        /// <summary>
        /// Set true by the item-group and single-item radios and false by All Items. The
        /// selected-items radio leaves it unchanged.
        /// </summary>
        public bool GroupPickerVisible
        {
            get { return _groupPickerVisible; }
            set { _groupPickerVisible = value; OnPropertyChanged("GroupPickerVisible"); }
        }

        // Enablement of the item-scope radios.
        private bool _itemsRadiosEnabled = true;
        /// <summary>
        /// Item-group modes disable these radios, and InitializeForm re-enables them only in the
        /// two item modes.
        /// </summary>
        public bool ItemsRadiosEnabled
        {
            get { return _itemsRadiosEnabled; }
            set { _itemsRadiosEnabled = value; OnPropertyChanged("ItemsRadiosEnabled"); }
        }

        // Branch row: shown only when multi-branch details are maintained.
        public bool ShowBranchPicker { get { return CompSettings.MaintainMultiBranchDet; } }

        private bool _branchPickerEnabled = true;
        /// <summary>
        /// Disabled while the grid is shown and permanently for a branch-locked user.
        /// InitializeForm re-enables it only with multi-branch on and no lock.
        /// </summary>
        public bool BranchPickerEnabled
        {
            get { return _branchPickerEnabled; }
            set { _branchPickerEnabled = value; OnPropertyChanged("BranchPickerEnabled"); }
        }

        private bool _dateWiseEnabled;
        /// <summary>
        /// Set to false on reset, on opening and on switching to an item-group mode.
        /// </summary>
        public bool DateWiseEnabled
        {
            get { return _dateWiseEnabled; }
            set { _dateWiseEnabled = value; OnPropertyChanged("DateWiseEnabled"); }
        }

        // note about leaving prices blank to pick the item master defaults
        private string _priceNote = "";
        /// <summary>
        /// SetInputControls picks the sale or purchase wording by voucher type.
        /// </summary>
        public string PriceNote
        {
            get { return _priceNote; }
            set { _priceNote = value; OnPropertyChanged("PriceNote"); }
        }

        private bool _priceNoteVisible;
        /// <summary>
        /// SetOptions shows it only when the first master type is the item master, since the
        /// defaults it mentions come from items.
        /// </summary>
        public bool PriceNoteVisible
        {
            get { return _priceNoteVisible; }
            set { _priceNoteVisible = value; OnPropertyChanged("PriceNoteVisible"); }
        }

        // item column header: "Item" or "Item Group"
        private string _itemColHeader = "Item Group";
        /// <summary>
        /// SetOptions and InitializeForm set it. setgrdItem computes its own header from the mode
        /// flags instead of reading this one.
        /// </summary>
        public string ItemColHeader
        {
            get { return _itemColHeader; }
            set { _itemColHeader = value; OnPropertyChanged("ItemColHeader"); }
        }

        // label of the party textbox: "Party : " or "Party Group : "
        private string _partyLabel = "Party : ";
        /// <summary>
        /// SetOptions switches it with the party-side master type.
        /// </summary>
        public string PartyLabel
        {
            get { return _partyLabel; }
            set { _partyLabel = value; OnPropertyChanged("PartyLabel"); }
        }

        // PIR price mode preference: 4 = Party-Item, 3 = Party-Item Group, 2 = Party Group-Item,
        // 1 = Party Group-Item Group; any other value leaves all modes enabled.
        private int m_PIRPriceMode;

        private bool _modePartyItemEnabled = true;
        /// <summary>
        /// Each of the four mode enables starts true. SetInputControls disables the three that a
        /// fixed price mode excludes, and InitializeForm only turns the allowed one back on, so
        /// excluded modes stay disabled for the life of the screen.
        /// </summary>
        public bool ModePartyItemEnabled
        {
            get { return _modePartyItemEnabled; }
            set { _modePartyItemEnabled = value; OnPropertyChanged("ModePartyItemEnabled"); }
        }
        private bool _modePartyItemGroupEnabled = true;
        public bool ModePartyItemGroupEnabled
        {
            get { return _modePartyItemGroupEnabled; }
            set { _modePartyItemGroupEnabled = value; OnPropertyChanged("ModePartyItemGroupEnabled"); }
        }
        private bool _modePartyGroupItemEnabled = true;
        public bool ModePartyGroupItemEnabled
        {
            get { return _modePartyGroupItemEnabled; }
            set { _modePartyGroupItemEnabled = value; OnPropertyChanged("ModePartyGroupItemEnabled"); }
        }
        private bool _modePartyGroupItemGroupEnabled = true;
        public bool ModePartyGroupItemGroupEnabled
        {
            get { return _modePartyGroupItemGroupEnabled; }
            set { _modePartyGroupItemGroupEnabled = value; OnPropertyChanged("ModePartyGroupItemGroupEnabled"); }
        }

        // ---- host hooks ----
        public Action DescendIntoGrid { get; set; }
        /// <summary>
        /// Invoked near the end of InitializeForm, after the grid pane is closed, so the host can
        /// clear and unlock its pickers.
        /// </summary>
        public Action ResetToSelectionPane { get; set; }
        /// <summary>
        /// Invoked after every mode switch, once PartyBrowseIsGroup, the labels and m_PIRMode have
        /// been updated.
        /// </summary>
        public Action RebuildPartyBrowse { get; set; }
        public Action FocusParty { get; set; }
        /// <summary>
        /// The argument is true for an item-group picker and false for a single-item picker.
        /// </summary>
        public Action<bool> FocusGroup { get; set; }
        public Action FocusBranch { get; set; }
        public Action FocusStartRow { get; set; }
        public Action FocusSheet { get; set; }
        public Action FocusPath { get; set; }
        public Action FocusEndRow { get; set; }
        public Action FocusExpDate { get; set; }
        public Action FocusImportExpDate { get; set; }
        /// <summary>
        /// The host shows a multi-item picker and calls the given callback with the picked codes,
        /// or with null.
        /// </summary>
        public Action<Action<List<long>>> PickSelectedItems { get; set; }

        // ---- grid/view behaviours ----
        // Column model of the PIR grid: item column, then price columns and / or discount & mark-up columns
        // depending on the pricing mode applicable to the voucher type.
        #region pirgrid
        public List<PirColumn> setgrdItem()
        {
            // ItemWiseDiscountType 3 removes the discount column and 1 adds the compound discount
            // column; ItemWiseMarkupType 3 and 1 do the same for mark-up.
            bool lIsDiscType = !(CompSettings.ItemWiseDiscountType == 3);
            bool lIsFixedDisc = (CompSettings.ItemWiseDiscountType == 1);
            bool lIsMarkUpType = !(CompSettings.ItemWiseMarkupType == 3);
            bool lIsFixedMarkUp = (CompSettings.ItemWiseMarkupType == 1);
            bool lIsAlternateUnit = CompSettings.AlternateUnit;
            bool lIsPackagingUnit = CompSettings.PackagingUnit;
            // Pricing mode of the voucher type: 2 gives price columns only, 1 gives discount and
            // mark-up columns only, and any other value gives both, as chosen below.
            int lLPCols = CommonFunctions.GetPricingModeApplicableToVal(VchType, 0);
            int lDecimal = CompSettings.CurDecimal;
            int lItemDecimal = CompSettings.ItemwiseDiscDecimal;
            bool isPurchase = VchType == VoucherConstants.PURCHASE;
            string lPriceHdr = isPurchase ? "Purc. Price" : "Sale Price";
            string lPriceDUHdr = isPurchase ? "Purc. Price(DU)" : "Sale Price(DU)";
            string lPricePUHdr = isPurchase ? "Purc. Price(Pckg.)" : "Sale Price(Pckg.)";
            // The header follows the mode flags: item modes list items, item-group modes list
            // groups.
            string lItemHdr = (IsPartyItemWise || IsPartyGroupItemWise) ? "Item" : "Item Group";

            // The read-only item column is grid column 1. All the cell reads elsewhere
            // (GridCellText(row, 1) and the price columns from 2) count from it.
            List<PirColumn> item = new List<PirColumn>
            {
                new PirColumn { Kind = PirColKind.Item,      Header = lItemHdr,   Width = 300, BoxType = 0, MaxChar = 50, ReadOnly = true },
            };
            List<PirColumn> tmpPriceFields = new List<PirColumn>
                    {
                        new PirColumn { Kind = PirColKind.MRP,             Header = "MRP",                    Width = 140, BoxType = 1, MaxChar = 12, MaxDecimal = lDecimal, RightAlign = true },
                        new PirColumn { Kind = PirColKind.Price,           Header = lPriceHdr,                Width = 140, BoxType = 1, MaxChar = 12, MaxDecimal = lDecimal, RightAlign = true },
                    };
            // Alternate-unit and packaging-unit prices each add one column after Price, so later
            // column numbers shift by one for each.
            if (lIsAlternateUnit)
                tmpPriceFields.Add(new PirColumn { Kind = PirColKind.PriceDU, Header = lPriceDUHdr, Width = 150, BoxType = 1, MaxChar = 12, MaxDecimal = lDecimal, RightAlign = true });
            if (lIsPackagingUnit)
                tmpPriceFields.Add(new PirColumn { Kind = PirColKind.PricePU, Header = lPricePUHdr, Width = 160, BoxType = 1, MaxChar = 12, MaxDecimal = lDecimal, RightAlign = true });

            List<PirColumn> tmpDiscFields = new List<PirColumn>();
            if (lIsDiscType)
                tmpDiscFields.Add(new PirColumn { Kind = PirColKind.Disc, Header = "Disc.", Width = 120, BoxType = 1, MaxChar = 6, MaxDecimal = lItemDecimal, RightAlign = true });
            // Compound discount is a text box (BoxType 0) holding a '+'-separated list,
            // right-aligned unless the screen is discount-only.
            if (lIsFixedDisc)
                tmpDiscFields.Add(new PirColumn { Kind = PirColKind.CompoundDisc, Header = "Compound Disc. %", Width = 150, BoxType = 0, MaxChar = 20,  RightAlign = lLPCols != 1 });
            // The Mark Up column appears whenever ItemWiseMarkupType is not 3.
            if (lIsMarkUpType || lIsFixedMarkUp)
                tmpDiscFields.Add(new PirColumn { Kind = PirColKind.MarkUp, Header = "Mark Up", Width = 120, BoxType = 1, MaxChar = 6, MaxDecimal = lItemDecimal, RightAlign = true });
            if (lIsFixedMarkUp)
                tmpDiscFields.Add(new PirColumn { Kind = PirColKind.CompoundMarkUp, Header = "Compound Mark Up%", Width = 160, BoxType = 0, MaxChar = 20, RightAlign = false });

            // Example: both mode, alternate unit on, discount type 1, mark-up type 2 gives Item,
            // MRP, Price, Price(DU), Disc., Compound Disc. %, Mark Up as grid columns 1 to 7,
            // which is the order saveRec walks when it reads them back.
            if (lLPCols == 2)
                item.AddRange(tmpPriceFields);
            else if (lLPCols == 1)
                item.AddRange(tmpDiscFields);
            else
            {
                item.AddRange(tmpPriceFields);
                item.AddRange(tmpDiscFields);
            }
            // Kept so that FirstEditableGridCol can answer without rebuilding the list.
            _cols = item;
            return item;

        }
        #endregion pirgrid

        /// <summary>
        /// 1-based grid column of the first editable column, or -1 before setgrdItem or when every
        /// column is read-only. Example: Item, MRP, … gives FindIndex 1, so the result is 2.
        /// </summary>
        public int FirstEditableGridCol
        {
            get
            {
                int idx = _cols?.FindIndex(c => !c.ReadOnly) ?? -1;
                return idx >= 0 ? idx + 1 : -1;
            }
        }



        // ModifyExistingValues — 'Y' = existing values are replaced by imported ones; 'N' = existing values are kept.
        private string _modifyExistingValues = "N";
        /// <summary>
        /// enableImportFrame sets it to "Y" and disableImportFrame back to "N". The import loop
        /// reads it through OverwritePIRDet.
        /// </summary>
        public string ModifyExistingValues
        {
            get { return _modifyExistingValues; }
            set { _modifyExistingValues = value; OnPropertyChanged("ModifyExistingValues"); OnPropertyChanged("OverwritePIRDet"); }
        }
        /// <summary>
        /// Case-insensitive, so "y" also turns overwrite on.
        /// </summary>
        public bool OverwritePIRDet { get { return string.Equals(_modifyExistingValues, "Y", StringComparison.OrdinalIgnoreCase); } }

        // Resets the form back to the selection pane: re-enables the allowed modes, unlocks the pickers and hides the grid.
        public void InitializeForm()
        {
            // Only the mode allowed by the price-mode preference is re-enabled. With no fixed
            // mode, all four are.
            if (m_PIRPriceMode == 4)
                ModePartyItemEnabled = true;
            else if (m_PIRPriceMode == 3)
                ModePartyItemGroupEnabled = true;
            else if (m_PIRPriceMode == 2)
                ModePartyGroupItemEnabled = true;
            else if (m_PIRPriceMode == 1)
                ModePartyGroupItemGroupEnabled = true;
            else
            {
                ModePartyItemGroupEnabled = true; ModePartyItemEnabled = true;
                ModePartyGroupItemGroupEnabled = true; ModePartyGroupItemEnabled = true;
            }

            // Branch editing returns only when multi-branch details are kept and the login is not
            // bound to a branch.
            BranchPickerEnabled = CompSettings.MaintainMultiBranchDet && !m_BranchLocked;
            // Item-group modes keep the item radios disabled as their handlers left them.
            if (IsPartyItemWise || IsPartyGroupItemWise)
                ItemsRadiosEnabled = true;
            DateWiseEnabled = false;

            // ItemColHeader by m_PIRMode: 3 / 1 → "Item Group", 2 / 4 → "Item".
            if (m_PIRMode == 3 || m_PIRMode == 1) ItemColHeader = "Item Group";
            else if (m_PIRMode == 2 || m_PIRMode == 4) ItemColHeader = "Item";


            // Hides the captions that DisplayItemsIntoGrid showed above the grid.
            PartyTextVisible = false;
            GrpTextVisible = false;

            // Leaving the grid pane re-enables OK and disables Save, Load Default and Move Up
            // through the command predicates.
            GridPaneActive = false;

            // Focus then goes to the branch picker when it is shown, otherwise to the party.
            ResetToSelectionPane?.Invoke();       // unlock + clear the selection-pane pickers
            if (CompSettings.MaintainMultiBranchDet)
                FocusBranch?.Invoke();
            else
                FocusParty?.Invoke();
            CommandManager.InvalidateRequerySuggested();
        }

        // Branch validation on blur: resolves the branch code and its master series.
        public void txtBranch_ValidateEntry()
        {
            // An exact match with the head-office text sets only the series to 0 and leaves
            // m_BranchCode as it was.
            if (this.BranchText != _otherServices.GetHeadOfficeStr(true))
            {
                m_BranchCode = MasterHelper.masterName2CodeIfExist(this.BranchText, MasterConstants.BRANCH_MAST);
                m_MSCode = _masterService.getMastSeriesGrpCodeForBranch(m_BranchCode);
            }
            else
            {
                m_MSCode = 0;
            }
        }

        // Master series code of the selected branch (0 for the head office).
        public long MSCode { get { return m_MSCode; } }

        // Party / party-group picker source list, scoped to the branch's master series: groups skip 108, 109 and 115;
        // parties are limited to those passing MasterHelper.ifPartyCashBank.
        public List<(string name, long code)> getSeriesScopedPartyList(bool groupMode)
        {
            // Party or party-group picker entries as name and code, in the order the master
            // service returns them.
            List<(string name, long code)> list = new List<(string name, long code)>();
            // groupMode lists party groups (type 1), otherwise parties (type 2), both limited to
            // the branch's series.
            int mastTypeCode = groupMode ? 1 : 2;
            foreach ((string name, int code) m in _masterService.getMastersNameList(mastTypeCode, (int)m_MSCode))
            {
                if (groupMode)
                {
                    // These group codes are left out of the group list.
                    if (m.code == 108 || m.code == 109) continue;
                    if (m.code == 115) continue;
                }
                else if (!MasterHelper.ifPartyCashBank(m.code))
                    continue;
                // The name is looked up again from the code rather than taken from the returned
                // tuple.
                list.Add((MasterHelper.masterCode2NameIfExist(m.code), (long)m.code));
            }
            return list;
        }

        #region grid

        // Host inserts the rows into its grid model.
        public Action<List<PIRData>> InsertItemIntoGrid { get; set; }
        // Live-read hooks the host binds its grid model to (0-based row, column index).
        public Func<int, int, string> GridCellText { get; set; }
        /// <summary>
        /// Number of grid rows. Saving and default loading treat an unassigned hook as zero rows.
        /// </summary>
        public Func<int> GridRowCount { get; set; }

        /// <summary>
        /// Both helpers read the pricing mode again on each access, so a settings change applies at
        /// the next save.
        /// </summary>
        private bool m_PricingModeApp2Prices { get { return CommonFunctions.GetPricingModeApplicableToVal(VchType, 0) == 2; } }
        private bool m_PricingModeApp2Both { get { return CommonFunctions.GetPricingModeApplicableToVal(VchType, 0) == 0; } }
        /// <summary>
        /// True when the grid has price columns, that is in every mode except discount-only.
        /// </summary>
        public bool PricingModeIsPricesOrBoth { get { return m_PricingModeApp2Prices || m_PricingModeApp2Both; } }

        // Per grid row: the item's default-price flags and packing-unit requirement.
        private readonly List<ItemMastUnitDetails> m_ItemCol = new List<ItemMastUnitDetails>();
        /// <summary>
        /// Used only to read item-master flags by name for m_ItemCol.
        /// </summary>
        private readonly ItemService _itemService = new ItemService();
        /// <summary>
        /// The host rebuilds m_ItemCol alongside its grid: reset, then one entry per row in row
        /// order, so getItemColAt(rowNo) matches grid row rowNo.
        /// </summary>
        public void resetItemCol() { m_ItemCol.Clear(); }
        public void addItemColEntry(string itemName) { m_ItemCol.Add(getItemMastUnitDetailsByName(itemName)); }
        public int itemColCount { get { return m_ItemCol.Count; } }
        /// <summary>
        /// Returns null for a row outside the list rather than throwing.
        /// </summary>
        public ItemMastUnitDetails getItemColAt(int rowNo) { return (rowNo < 0 || rowNo >= m_ItemCol.Count) ? null : m_ItemCol[rowNo]; }


        // Reads the default-price flags and packing-unit requirement from the item master by name.
        private ItemMastUnitDetails getItemMastUnitDetailsByName(string itemName)
        {
            // A new object is returned in every case. When the item is missing or the lookup
            // throws, its fields keep their defaults.
            ItemMastUnitDetails d = new ItemMastUnitDetails();
            try
            {
                ItemDTO item = _itemService.getItemByName(itemName);
                if (item != null)
                {
                    d.DefaultPricesAppliedOnSales = item.DefaultPricesAppliedOnSales;
                    d.DefaultPricesAppliedOnPurc = item.DefaultPricesAppliedOnPurc;
                    d.PackingUnitReq = item.PackingUnitReq;
                }
            }
            catch { }
            return d;
        }

        /// <summary>
        /// Compared with the head-office text and resolved to a branch code by name wherever the
        /// branch is needed.
        /// </summary>
        public string BranchText
        {
            get { return _branchText; }
            set { _branchText = value; OnPropertyChanged("BranchText"); }
        }
        private string _branchText = "";

        public ObservableCollection<string> BranchList { get; set; }

        // HO / BO data sync menu
        public bool ShowHOMenu { get { return CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO; } }
        /// <summary>
        /// When both sync settings are on, the HO wording wins.
        /// </summary>
        public string SendToHOCaption { get { return CompSettings.EnableDataSyncToHO ? "Send Data to HO" : "Send Data to BO"; } }
        public string RecFromHOCaption { get { return CompSettings.EnableDataSyncToHO ? "Receive Data from HO" : "Receive Data from BO"; } }

        // WEF Date (dd-MM-yyyy), default today.
        public DateTime WEFDate { get; set; } = System.DateTime.Today;
        /// <summary>
        /// Text that is blank or does not parse as dd-MM-yyyy is ignored and the previous WEFDate
        /// kept. WEFDate is an auto-property, so only WEFDateText is raised here.
        /// </summary>
        public string WEFDateText
        {
            get { return WEFDate.ToString("dd-MM-yyyy"); }
            set
            {
                string s = value?.Trim();
                if (string.IsNullOrEmpty(s)) return;
                DateTime dt;
                if (System.DateTime.TryParseExact(s, "dd-MM-yyyy",
                        System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out dt))
                {
                    WEFDate = dt;
                    OnPropertyChanged("WEFDateText");
                }
            }
        }

        // Import date (default today) and the "( Last Entry Date : ... )" caption.
        private DateTime _importDate = System.DateTime.Today;
        /// <summary>
        /// Bound as a date; its setter also raises the text form so both controls stay in step.
        /// </summary>
        public DateTime ImportDate
        {
            get { return _importDate; }
            set { _importDate = value; OnPropertyChanged("ImportDate"); OnPropertyChanged("ImportDateText"); }
        }
        /// <summary>
        /// Same parsing rules as WEFDateText; text that does not parse leaves the date unchanged.
        /// </summary>
        public string ImportDateText
        {
            get { return _importDate.ToString("dd-MM-yyyy"); }
            set
            {
                string s = value?.Trim();
                if (string.IsNullOrEmpty(s)) return;
                DateTime dt;
                if (System.DateTime.TryParseExact(s, "dd-MM-yyyy",
                        System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out dt))
                {
                    _importDate = dt;
                    OnPropertyChanged("ImportDateText");
                    OnPropertyChanged("ImportDate");
                }
            }
        }
        private string _lastEntryDateText = "";
        /// <summary>
        /// Filled by DisplayItemsIntoGrid when date-wise pricing is on. It stays blank when no
        /// earlier entry is found.
        /// </summary>
        public string LastEntryDateText
        {
            get { return _lastEntryDateText; }
            set { _lastEntryDateText = value; OnPropertyChanged("LastEntryDateText"); }
        }

        #region datewise
        // "Show All Dates": every date-wise price/discount row of the current grid item.
        public bool CanShowAllDatePrices
        {
            // Requires date-wise pricing, an item mode and the grid pane. SetOptions and
            // GridPaneActive raise it when these change.
            get
            {
                if (!CompSettings.EnableDatewisePricing) return false;
                if (!(IsPartyItemWise || IsPartyGroupItemWise)) return false;
                return GridPaneActive;
            }
        }
        public bool ShowAllDatePricesVisible { get { return CompSettings.EnableDatewisePricing && (IsPartyItemWise || IsPartyGroupItemWise); } }

        public ICommand ShowAllDatePricesCommand { get; private set; }

        // Current grid row (0-based).
        public Func<int> CurrentGridRow { get; set; }

        // Host opens the date-wise price details page.
        public Action<List<PIRData>, int, long> ShowItemPriceDetailsDateWise { get; set; }

        #region popup page overlay
        public bool IsPopupOverlayOpen
        {
            get { return _isPopupOverlayOpen; }
            set { _isPopupOverlayOpen = value; OnPropertyChanged("IsPopupOverlayOpen"); }
        }
        public object CurrentPopupPage
        {
            get { return _currentPopupPage; }
            set { _currentPopupPage = value; OnPropertyChanged("CurrentPopupPage"); }
        }
        #endregion popup page overlay

        // Loads the date-wise rows of one item for the given date range and passes them to the host.
        private void showItemPriceDetailsDateWiseFromPIR(int recType, long masterCode, int vchType, DateTime date, long branchCode, DateTime date1, bool itemDateWise, long partyCode)
        {
            // Loads with the start and end dates of the range and the party code, then hands the
            // rows, voucher type and item code to the host page.
            List<PIRData> loadedPIRTypes = _otherServices.loadPIR(recType, masterCode, vchType, new Nullable<DateTime>(date), branchCode, true, partyCode, new Nullable<DateTime>(date1), false, null, 0L);
            ShowItemPriceDetailsDateWise?.Invoke(loadedPIRTypes, vchType, masterCode);
        }

        // "Show All Dates" button: the whole financial year for the item of the current grid row.
        private void command1_Click(object parameter)
        {
            // The same guard as the command predicate, kept in case the handler is reached some
            // other way.
            if (!CompSettings.EnableDatewisePricing) return;
            DateTime fromDate, toDate, unused;
            // The start of month 1 and the end of month 12 of CurFY bound the range to the whole
            // financial year.
            CommonFnc.GetFinMonthStartDateEndDate(1, CompSettings.CurFY, out fromDate, out unused);
            CommonFnc.GetFinMonthStartDateEndDate(12, CompSettings.CurFY, out unused, out toDate);
            // Row 0 is used when the host has not set CurrentGridRow.
            int rowNo = CurrentGridRow?.Invoke() ?? 0;
            // The item name comes from grid column 1; with no cell hook the name is blank and
            // resolves to code 0.
            long itemCode = MasterHelper.masterName2CodeIfExist(GridCellText != null ? GridCellText(rowNo, 1) : "", MasterConstants.ITEM_MAST);
            long partyCode = 0;
            // Date-wise details are filtered by party in Party-Item mode and by party group in
            // Party Group-Item mode.
            if (IsPartyItemWise)
                partyCode = MasterHelper.masterName2CodeIfExist(Party, MasterConstants.ACC_MAST);
            else if (IsPartyGroupItemWise)
                partyCode = MasterHelper.masterName2CodeIfExist(Party, MasterConstants.AGRP_MAST);
            // A blank or unknown item name resolves to 0 and does nothing.
            if (itemCode > 0)
                showItemPriceDetailsDateWiseFromPIR(m_Rectype, itemCode, VchType, fromDate, m_BranchCode, toDate, true, partyCode);
        }
        #endregion datewise

        // Reloads the grid rows for the current mode and scope.
        public void loadVars()
        {
            // m_Processing blocks the commands for the duration, and finally clears it even on the
            // early return below.
            m_Processing = true;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                long branchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
                // Loads with no item or group filter; buildGridRows then decides which rows to
                // show.
                List<PIRData> pirRows = _otherServices.loadPIR(m_Rectype, m_MasterCode, VchType, new Nullable<DateTime>(WEFDate), branchCode, false, 0L, null, false, null, 0L) ?? new List<PIRData>();
                if (IsPartyItemWise)
                    SetOptions(MasterConstants.ITEM_MAST, MasterConstants.ACC_MAST);
                else if (IsPartyItemGroupWise)
                    SetOptions(MasterConstants.IGRP_MAST, MasterConstants.ACC_MAST);
                else if (IsPartyGroupItemWise)
                    SetOptions(MasterConstants.ITEM_MAST, MasterConstants.AGRP_MAST);
                else if (IsPartyGroupItemGroupWise)
                    SetOptions(MasterConstants.IGRP_MAST, MasterConstants.AGRP_MAST);

                List<PIRData> gridRows = buildGridRows(pirRows);
                // A result over 32000 rows shows an error and inserts nothing.
                if (gridRows.Count > 32000)
                {
                    PopupService.Instance.ShowError("Cannot Load Data !!",
                        "Data is too large. Maximum number of Rows which can be shown in grid is 32000.");
                    return;
                }
                InsertItemIntoGrid?.Invoke(gridRows);
            }
            finally
            {
                m_Processing = false;
                Mouse.OverrideCursor = null;
            }
        }

        // OK button pressed
        private void cmdOk_Click(object parameter)
        {
            // The branch and series are resolved here and again inside DisplayItemsIntoGrid.
            if (BranchText != _otherServices.GetHeadOfficeStr(true))
            {
                m_BranchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
                m_MSCode = _masterService.getMastSeriesGrpCodeForBranch(m_BranchCode);
            }
            else
            {
                m_MSCode = 0;
            }
            // With a Selected-Item scope the grid is filled only when items were picked.
            if (IsItemsSelected)
            {
                // An empty pick leaves the selection pane in place without a message.
                if (m_RstCol.Count > 0)
                    DisplayItemsIntoGrid();
            }
            else
            {
                DisplayItemsIntoGrid();
            }
        }

        // DisplayItemsIntoGrid — the core PIR grid fill. Sets the grid mode (ItemColHeader + PartyLabel),
        // validates the party and item inputs, loads the price/discount data for the chosen
        // scope and enters grid-maintenance mode.
        public void DisplayItemsIntoGrid()
        {
            // --- grid mode ---
            if (IsPartyItemWise)
                SetOptions(MasterConstants.ITEM_MAST, MasterConstants.ACC_MAST);
            else if (IsPartyItemGroupWise)
                SetOptions(MasterConstants.IGRP_MAST, MasterConstants.ACC_MAST);
            else if (IsPartyGroupItemWise)
                SetOptions(MasterConstants.ITEM_MAST, MasterConstants.AGRP_MAST);
            else if (IsPartyGroupItemGroupWise)
                SetOptions(MasterConstants.IGRP_MAST, MasterConstants.AGRP_MAST);

            // --- branch validation ---
            if (CompSettings.MaintainMultiBranchDet && string.IsNullOrWhiteSpace(BranchText))
            {
                // Only a blank branch is rejected here; an unmatched name resolves to code 0
                // further down.
                PopupService.Instance.FieldInvalidMsg("Invalid Branch Name.", "Invalid Data !!");
                FocusBranch?.Invoke();
                return;
            }

            // --- party / party-group validation ---
            if (IsPartyItemWise || IsPartyItemGroupWise)
            {
                // Name checks run before any state changes, so a failure leaves the selection pane
                // as it was and moves focus to the bad field.
                if (!MasterHelper.MasterNameExist(Party, MasterConstants.ACC_MAST, false)) { PopupService.Instance.FieldInvalidMsg("Invalid Party Name.", "Invalid Data !!"); FocusParty?.Invoke(); return; }
            }
            if (IsPartyGroupItemWise || IsPartyGroupItemGroupWise)
            {
                if (!MasterHelper.MasterNameExist(Party, MasterConstants.AGRP_MAST, false)) { PopupService.Instance.FieldInvalidMsg("Invalid Party Group Name.", "Invalid Data !!"); FocusParty?.Invoke(); return; }
            }
            // --- item-group validation ---
            if (IsItemsGroup && !MasterHelper.MasterNameExist(GroupText, MasterConstants.IGRP_MAST, false))
            { PopupService.Instance.FieldInvalidMsg("Invalid Item Group Name.", "Invalid Data !!"); FocusGroup?.Invoke(IsItemsGroup); return; }
            // A single item is checked against the item master, and focus goes to the picker in
            // item form.
            if (IsItemsOne && !MasterHelper.MasterNameExist(GroupText, MasterConstants.ITEM_MAST, false))
            { PopupService.Instance.FieldInvalidMsg("Invalid Item Name.", "Invalid Data !!"); FocusGroup?.Invoke(false); return; }

            // From here the grid state is committed, so each later early return must undo it, as
            // the 32000-row paths below do.
            m_Processing = true;
            PartyTextVisible = true;
            PartyTextCaption = Party;       // "Party : …"
            GrpTextVisible = true;
            GrpText = GroupText;
            OnPropertyChanged("GrpText");
            // Switching panes disables OK and enables Save through the command predicates.
            GridPaneActive = true;
            BranchPickerEnabled = false;

            // Must run before loadPIR, which takes m_Rectype and m_MasterCode from here.
            SetMasterCodeAndRecType();

            // With date-wise pricing the grid always opens for today's date.
            if (CompSettings.EnableDatewisePricing)
                WEFDate = DateTime.Today;

            // --- branch and its master series ---
            m_BranchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
            m_MSCode = _masterService.getMastSeriesGrpCodeForBranch(m_BranchCode);

            // scope for single-item / item-group / selected modes
            long lItemGroupCode = 0;
            // null means no item filter; the item-group scope filters by lItemGroupCode instead.
            List<long> itemCodes = null;
            if (IsItemsOne)
            {
                long lItemCode = MasterHelper.masterName2CodeIfExist(GroupText, MasterConstants.ITEM_MAST);
                // An item that does not resolve leaves the list null, meaning no filter.
                if (lItemCode != 0)
                    itemCodes = new List<long> { lItemCode };
            }
            else if (IsItemsGroup)
            {
                lItemGroupCode = MasterHelper.masterName2CodeIfExist(GroupText, MasterConstants.IGRP_MAST);
            }
            else if (IsItemsSelected)           // Selected-Item: use the picked codes
            {
                // More than 32000 picked items would exceed the grid cap, so the committed state
                // is undone before returning.
                if (m_RstCol.Count > 32000)
                {
                    PopupService.Instance.ShowError("Cannot Load Data !!", "Data is too large. Maximum number of Rows which can be shown in grid is 32000.");
                    GridPaneActive = false;
                    BranchPickerEnabled = !m_BranchLocked;
                    PartyTextVisible = false;
                    GrpTextVisible = false;
                    m_Processing = false;
                    return;
                }
                itemCodes = new List<long>(m_RstCol);
            }

            // buildGridRows reads the group from this field rather than taking it as a parameter.
            _lastGrpCode = lItemGroupCode;       // for buildGridRows (item-group expansion)
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            // --- Load the price/discount/markup data ---
            List<PIRData> pirRows = _otherServices.loadPIR(
                m_Rectype, m_MasterCode, VchType,
                    (CompSettings.EnableDatewisePricing ? new Nullable<DateTime>(WEFDate) : null), m_BranchCode,
                    false, 0, null, false, itemCodes, lItemGroupCode) ?? new List<PIRData>();

            // Turns the loaded rows into one row per scope entry.
            List<PIRData> gridRows = buildGridRows(pirRows);

            // The cap applies to the built rows, which in all-items scope can far exceed the
            // stored rows.
            if (gridRows.Count > 32000)
            {
                Mouse.OverrideCursor = null;
                PopupService.Instance.ShowError("Cannot Load Data !!",
                    "Data is too large. Maximum number of Rows which can be shown in grid is 32000.");
                GridPaneActive = false;
                BranchPickerEnabled = !m_BranchLocked;
                PartyTextVisible = false;
                GrpTextVisible = false;
                m_Processing = false;
                return;
            }
            InsertItemIntoGrid?.Invoke(gridRows);

            // --- Datewise pricing: WEF date = today and the last entry date caption ---
            if (CompSettings.EnableDatewisePricing)
            {
                // Without multi-branch details the last-entry lookup uses branch 0.
                long lBranchCode = 0;
                if (CompSettings.MaintainMultiBranchDet)
                {
                    m_BranchCode = MasterHelper.masterName2CodeIfExist(this.BranchText, MasterConstants.BRANCH_MAST);
                    lBranchCode = m_BranchCode;
                }
                DateTime? lastEntry = _otherServices.GetLastDateForIQDAndPIR(m_Rectype, m_MasterCode, VchType, lBranchCode);
                WEFDate = System.DateTime.Today;
                OnPropertyChanged("WEFDate"); OnPropertyChanged("WEFDateText");
                // A missing or default date shows no caption.
                LastEntryDateText = (lastEntry.HasValue && lastEntry.Value != default
                        ? "( Last Entry Date : " + CommonFnc.formatDate(lastEntry.Value, true) + ")"
                        : "");
            }

            CommandManager.InvalidateRequerySuggested();
            // The host moves focus into the grid only after the rows are inserted and the commands
            // requeried.
            DescendIntoGrid?.Invoke();
            Mouse.OverrideCursor = null;
            m_Processing = false;
        }

        // Produces one grid row per item / item group of the current scope, reusing the loaded
        // price/disc row of that code when there is one and a blank row otherwise.
        private List<PIRData> buildGridRows(List<PIRData> pirRows)
        {
            // Order matters: the item-group modes list every item-group master (type 5) of the
            // series whatever the scope radio says; the item modes follow the item-scope radio.
            List<(long code, string name)> scope = new List<(long, string)>();
            if (IsPartyItemGroupWise || IsPartyGroupItemGroupWise)
            {
                List<(string name, int code)> childItems =
                    _masterService.getMastersNameList(5, (int)m_MSCode);
                foreach ((string name, int code) in childItems)
                    scope.Add((code, name));
            }
            else if (IsItemsOne)            // single selected item
            {
                long lItemCode = MasterHelper.masterName2CodeIfExist(GroupText, MasterConstants.ITEM_MAST);
                if (lItemCode != 0) scope.Add((lItemCode, GroupText));
            }
            else if (IsItemsSelected)       // explicit selected-item list
            {
                foreach (long code in m_RstCol)
                    scope.Add((code, MasterHelper.masterCode2NameIfExist(code)));
            }
            else if (IsItemsGroup)          // items of the picked item group
            {
                // Child items of the picked item group, found through _lastGrpCode set by
                // DisplayItemsIntoGrid.
                foreach (long code in _masterService.getAllChildArr(_lastGrpCode, MasterConstants.ITEM_MAST))
                    scope.Add((code, MasterHelper.masterCode2NameIfExist(code)));
            }
            else                            // all items
            {
                // All Items lists every item master (type 6) of the branch's series.
                List<(string name, int code)> allItems =
                    _masterService.getMastersNameList(6, (int)m_MSCode);
                foreach ((string name, int code) in allItems)
                    scope.Add((code, name));
            }

            // An empty scope returns the loaded rows as they are, so nothing is lost when the
            // master list comes back empty.
            if (scope.Count == 0) return pirRows;

            // first loaded row per code
            Dictionary<long, PIRData> rowByCode = new Dictionary<long, PIRData>();
            foreach (PIRData d in pirRows)
                if (!rowByCode.ContainsKey(d.MasterCode)) rowByCode[d.MasterCode] = d;

            List<PIRData> gridRows = new List<PIRData>();
            // Example: scope codes 10, 11, 12 with loaded rows for 11, 11 and 40 gives a blank row
            // for 10, the first 11 row and a blank row for 12. Code 40 is dropped because it is
            // outside the scope.
            foreach ((long code, string name) in scope)
            {
                PIRData row;
                // Blank rows get empty compound strings and default numbers, matching what saveRec
                // writes for an empty row.
                if (!rowByCode.TryGetValue(code, out row))
                    row = new PIRData
                    {
                        MasterCode = code,
                        CompoundDiscount = "",
                        CompoundMarkup = ""
                    };
                gridRows.Add(row);
            }
            return gridRows;
        }
        #endregion grid
        /// <summary>
        /// Field initializers, so these services exist before the constructor body runs.
        /// </summary>
        private readonly MasterService _masterService = new MasterService();
        private readonly OtherServices _otherServices = new OtherServices();
        private List<long> m_RstCol = new List<long>();  // picked item codes of the Selected-Item scope
        private long _lastGrpCode;                       // last picked item-group code

        #region selection pane — option/branch/party mode logic
        // optPartyItem_Click — Party-Item mode (m_PIRMode=4).
        private void optPartyItem_Click()
        {
            // Party-Item uses the party list, not the group list; the host reads this when
            // rebuilding the browse.
            PartyBrowseIsGroup = false;   // party/group label
            ItemsRadiosEnabled = true;
            // Skipped on the very first mode set during construction, so the form does not clear
            // Party or take focus while it is being built.
            if (m_Flag)
            {
                Party = "";
                FocusParty?.Invoke();
            }
            m_Flag = true;
            // Updates the labels and column header before m_PIRMode changes and the host rebuilds
            // its party list.
            SetOptions(MasterConstants.ITEM_MAST, MasterConstants.ACC_MAST);
            m_PIRMode = 4;
            RebuildPartyBrowse?.Invoke();
        }

        // optPartyIgrp_Click — Party-Item Group mode (m_PIRMode=3).
        private void optPartyIgrp_Click()
        {
            PartyBrowseIsGroup = false;
            // Setting IsItemsAll runs optAllItems_Click, which hides the item picker before the
            // radios are locked.
            IsItemsAll = true;
            ItemsRadiosEnabled = false;
            DateWiseEnabled = false;
            if (m_Flag)
            {
                Party = "";
                FocusParty?.Invoke();
            }
            m_Flag = true;
            SetOptions(MasterConstants.IGRP_MAST, MasterConstants.ACC_MAST);
            m_PIRMode = 3;
            RebuildPartyBrowse?.Invoke();
        }

        // optPgrpIgrp_Click — Party Group-Item Group mode (m_PIRMode=1).
        private void optPgrpIgrp_Click()
        {
            // Group modes browse party groups, and validation uses the party-group master.
            PartyBrowseIsGroup = true;
            IsItemsAll = true;
            ItemsRadiosEnabled = false;
            DateWiseEnabled = false;
            if (m_Flag)
            {
                Party = "";
                FocusParty?.Invoke();
            }
            m_Flag = true;
            SetOptions(MasterConstants.IGRP_MAST, MasterConstants.AGRP_MAST);
            m_PIRMode = 1;
            RebuildPartyBrowse?.Invoke();
        }

        // optPgrpItem_Click — Party Group-Item mode (m_PIRMode=2).
        private void optPgrpItem_Click()
        {
            // Party Group-Item keeps item-scope radios usable, like Party-Item.
            PartyBrowseIsGroup = true;
            ItemsRadiosEnabled = true;
            if (m_Flag)
            {
                Party = "";
                FocusParty?.Invoke();
            }
            m_Flag = true;
            SetOptions(MasterConstants.ITEM_MAST, MasterConstants.AGRP_MAST);
            m_PIRMode = 2;
            RebuildPartyBrowse?.Invoke();
        }

        // SetOptions(pMastType1, pMastType2): 1=party group 2=party 5=item group 6=item — labels/column + PriceNote visibility.
        private void SetOptions(int pMastType1, int pMastType2)
        {
            // ItemMasterType and the header change only for the item and item-group masters; any
            // other first type leaves them as they were.
            if (pMastType1 == MasterConstants.ITEM_MAST)
            {
                PriceNoteVisible = true;
                ItemColHeader = "Item";
                ItemMasterType = pMastType1;
            }
            else if (pMastType1 == MasterConstants.IGRP_MAST)
            {
                PriceNoteVisible = false;
                ItemColHeader = "Item Group";
                ItemMasterType = pMastType1;
            }
            // The party label follows the second master type, party or party group.
            if (pMastType2 == MasterConstants.ACC_MAST)
            {
                PartyLabel = "Party : ";
            }
            else if (pMastType2 == MasterConstants.AGRP_MAST)
            {
                PartyLabel = "Party Group : ";
            }

            // The host realigns its item picker with the new ItemMasterType.
            SyncGridItemMasterType?.Invoke();

            // "Show All Dates" depends on the party/party-group mode.
            OnPropertyChanged("ShowAllDatePricesVisible");
            OnPropertyChanged("CanShowAllDatePrices");
            CommandManager.InvalidateRequerySuggested();
        }

        // Host syncs its item picker with ItemMasterType.
        public Action SyncGridItemMasterType { get; set; }

        // SetMasterCodeAndRecType — rectype from the mode and master code from the party / party group.
        public void SetMasterCodeAndRecType()
        {
            // The tests are independent, so if more than one mode flag is true the last matching
            // test wins.
            if (IsPartyItemWise) m_Rectype = 4;
            if (IsPartyGroupItemWise) m_Rectype = 2;
            if (IsPartyItemGroupWise) m_Rectype = 3;
            if (IsPartyGroupItemGroupWise) m_Rectype = 1;
            // Party-group modes resolve Party in the party-group master, and party modes in the
            // party master.
            if (IsPartyGroupItemGroupWise || IsPartyGroupItemWise)
                m_MasterCode = CommonFnc.masterName2Code(Party, MasterConstants.AGRP_MAST);
            if (IsPartyItemGroupWise || IsPartyItemWise)
                m_MasterCode = CommonFnc.masterName2Code(Party, MasterConstants.ACC_MAST);
        }

        public long BranchCode { get { return m_BranchCode; } }

        /// <summary>
        /// Whether the current mode works on party groups or on single parties, by the mode flags.
        /// </summary>
        public bool PartyIsGroupMode { get { return IsPartyGroupItemGroupWise || IsPartyGroupItemWise; } }
        public bool PartyIsAccMode { get { return IsPartyItemGroupWise || IsPartyItemWise; } }

        /// <summary>
        /// Set by the mode handlers before RebuildPartyBrowse runs.
        /// </summary>
        public bool PartyBrowseIsGroup { get; private set; }  // current party picker list = groups
        #endregion selection pane

        public void SetInputControls()
        {
            // Sale and purchase get different wording about leaving the price blank to take
            // item-master defaults.
            if (VchType == VoucherConstants.SALE) { PriceNote = "(To Pick Default Sale Price/MRP From Item Master, Leave Sale Price/MRP. Blank.)"; }
            else { PriceNote = "(To Pick Default Purchase Price From Item Master, Leave Purchase Price Blank.)"; }

            // The caption depends on voucher type and mark-up setting, so it is rebuilt here.
            TopMenu[0].TitleText = buildCaption();

            int pirModeSaved = CompSettings.PIRMode;
            // Purchase has its own price-mode preference.
            m_PIRPriceMode = VchType == VoucherConstants.SALE ? CompSettings.PIRPriceMode : CompSettings.PIRPriceModeForPurc;

            // A set price mode enables only that mode; otherwise the saved mode is selected.
            if (m_PIRPriceMode == 4) { ModePartyItemGroupEnabled = false; ModePartyGroupItemGroupEnabled = false; ModePartyGroupItemEnabled = false; IsPartyItemWise = true; }
            else if (m_PIRPriceMode == 3) { ModePartyItemEnabled = false; ModePartyGroupItemGroupEnabled = false; ModePartyGroupItemEnabled = false; IsPartyItemGroupWise = true; }
            else if (m_PIRPriceMode == 2) { ModePartyItemEnabled = false; ModePartyGroupItemGroupEnabled = false; ModePartyItemGroupEnabled = false; IsPartyGroupItemWise = true; }
            else if (m_PIRPriceMode == 1) { ModePartyItemEnabled = false; ModePartyGroupItemEnabled = false; ModePartyItemGroupEnabled = false; IsPartyGroupItemGroupWise = true; }
            else
            {
                // With no fixed price mode, the saved mode is selected. A saved 0 falls to
                // Party-Item Group, which is also the field default.
                if (pirModeSaved == 4) IsPartyItemWise = true;
                if (pirModeSaved == 2) IsPartyGroupItemWise = true;
                if (pirModeSaved == 3 || pirModeSaved == 0) IsPartyItemGroupWise = true;
                if (pirModeSaved == 1) IsPartyGroupItemGroupWise = true;
            }

            // Opening state: no captions, All Items scope and the selection pane.
            PartyTextVisible = false;
            GrpTextVisible = false;

            IsItemsAll = true;

            GridPaneActive = false;   // opens on the selection pane
            DateWiseEnabled = false;

            // Taken after the radios are set so that PIRModeChanged starts false.
            m_PIRMode = resolvePIRMode();

            // A branch-bound login locks the branch picker to the user's branch.
            try
            {
                // Any failure to read the profile is swallowed and the branch stays editable.
                BusyUserProfileDTO userInfo = ServiceRegistry.Resolve<BusyUserProfileDTO>();
                if (userInfo != null && !userInfo.SuperUser && userInfo.BranchCode != 0)
                {
                    // A branch-bound, non-super user sees the branch name and cannot change it.
                    BranchText = MasterHelper.masterCode2NameIfExist(userInfo.BranchCode);
                    m_BranchLocked = true;
                    BranchPickerEnabled = false;
                    m_BranchCode = userInfo.BranchCode;
                }
            }
            catch { }
        }

        // Mode from the price mode preference; 30 = use the saved PIRMode (0 → 3).
        private int resolvePIRMode()
        {
            // Example: price mode 30 with saved mode 0 gives 3 and with saved mode 2 gives 2;
            // price mode 4 gives 4.
            if (m_PIRPriceMode == 30)
            {
                int code = CompSettings.PIRMode;
                return code == 0 ? 3 : code;
            }
            return m_PIRPriceMode;
        }

        /// <summary>
        /// Also used as ExportTitleCaption.
        /// </summary>
        private string buildCaption()
        {
            string voucherName = VchType == VoucherConstants.PURCHASE ? "Purchase" : "Sales";
            // Mark-up type 3 drops "MarkUp" from the title.
            string structureName = CompSettings.ItemWiseMarkupType == 3 ? "Price / Discount Structure" : "Price/Discount/MarkUp Structure";
            return $"Party-Item-wise {voucherName} {structureName}";
        }

        #region grid cell defaults
        /// <summary>
        /// The host writes the default values into the grid rows.
        /// </summary>
        public Action<List<PIRData>> InsertDefaultValueIntoGrid { get; set; }

        /// <summary>
        /// Where the item master's defaults go (Load Default Price/Disc): each grid row whose item
        /// (column 1) has one, with that default; rows of other items and blank rows are left.
        /// </summary>
        public List<(int row, PIRData values)> defaultRowsInGrid(List<PIRData> defaults)
        {
            // Example: rows "Soap", blank and "Oil", with defaults for Soap only, give one entry
            // (0, Soap defaults); the blank row resolves to code 0 and is skipped.
            var rows = new List<(int row, PIRData values)>();
            int count = GridRowCount?.Invoke() ?? 0;
            for (int r = 0; r < count; r++)
            {
                long code = MasterHelper.masterName2CodeIfExist(GridCellText(r, 1) ?? "", MasterConstants.ITEM_MAST);
                // The first default with the row's item code is used.
                PIRData values = code == 0 ? null : defaults.Find(d => d.MasterCode == code);
                if (values != null) rows.Add((r, values));
            }
            return rows;
        }

        public bool Changed { get { return m_Changed; } set { m_Changed = value; } }
        /// <summary>
        /// True when the mode configured in the settings no longer equals the one the screen opened
        /// with or last switched to.
        /// </summary>
        public bool PIRModeChanged { get { return resolvePIRMode() != m_PIRMode; } }
        public bool Processing { get { return m_Processing; } }
        public bool ExportGridData { get; set; }     // when set, saving does not reset the form nor report success
        /// <summary>
        /// The branch code of the last resolution, as used by the export page.
        /// </summary>
        public long BranchCodeForExport { get { return m_BranchCode; } }
        public string ExportTitleCaption { get { return buildCaption(); } }
        #endregion grid cell defaults

        #region save / HO sync / defaults
        /// <summary>
        /// Commands set once in the constructor; their availability comes from the predicates given
        /// there.
        /// </summary>
        public ICommand MoveDownCommand { get; }
        public ICommand MoveUpCommand { get; }
        public ICommand QuitCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand LoadDefaultPriceDiscCommand { get; }
        public ICommand ImportExportCommand { get; }
        public ICommand RecFromHOCommand { get; }
        public ICommand SendToHOCommand { get; }

        // Host shows the XML export / import page: (vchType, recType, export, date, branchCode, HO sync).
        public Action<int, int, bool, DateTime, long, bool> ShowPIRExportImportXML { get; set; }
        /// <summary>
        /// The host shows the import/export choices; they lead to the XML and spreadsheet handlers.
        /// </summary>
        public Action ShowImportExportMenu { get; set; }

        // Quit / abort a running operation.
        public void EndTask()
        {
            // While processing, confirming only clears m_Processing; runImportRows checks it
            // before every row and stops.
            if (m_Processing)
            {
                if (PopupService.Instance.AskYesNo("Do You Want to Abort this Operation ?", "Abort Confirmation !"))
                    m_Processing = false;
            }
            else if (PopupService.Instance.AskYesNo("Do You Want to Quit ?", "Quit !"))
            {
                // Quitting raises RequestClose; the host does the closing.
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        private void cmdQuit_Click(object parameter)
        {
            EndTask();
        }

        private void save(object parameter)
        {
            cmdSave_Click();
        }

        public void cmdSave_Click()
        {
            // The change flag is cleared before saving.
            m_Changed = false;
            saveRec();
        }

        // Reads every grid row into a PIR record and saves them for the current mode, party and item scope.
        public void saveRec()
        {
            // The flag and wait cursor are set before anything can fail, and finally restores both
            // on every exit.
            m_Processing = true;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            CommandManager.InvalidateRequerySuggested();
            try
            {
                // Refreshes m_Rectype and m_MasterCode from the current mode and Party before they
                // go to savePIR.
                SetMasterCodeAndRecType();
                long branchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
                // Without date-wise pricing every row is dated CurFY.
                DateTime wefDate = CompSettings.EnableDatewisePricing ? WEFDate : CompSettings.CurFY;
                bool lIsDiscType = !(CompSettings.ItemWiseDiscountType == 3);
                bool lIsFixedDisc = (CompSettings.ItemWiseDiscountType == 1);
                bool lIsMarkUpType = !(CompSettings.ItemWiseMarkupType == 3);
                bool lIsFixedMarkUp = (CompSettings.ItemWiseMarkupType == 1);
                bool lIsAlternateUnit = CompSettings.AlternateUnit;
                bool lIsPackagingUnit = CompSettings.PackagingUnit;
                // Discount-only mode (1) reads discount and mark-up from column 2 onward.
                bool lDiscOnly = CommonFunctions.GetPricingModeApplicableToVal(VchType, 0) == 1;
                List<PIRData> pirRows = new List<PIRData>();
                List<long> itemCodes = new List<long>();
                int rowCount = GridRowCount?.Invoke() ?? 0;
                // An empty grid saves nothing; the finally block still resets the state.
                if (rowCount == 0)
                {
                    PopupService.Instance.ShowError("Can't Save !", "There is no data to save.");
                    return;
                }

                for (int rowNo = 0; rowNo < rowCount; rowNo++)
                {
                    // Copied so the local functions close over this row's index.
                    int row = rowNo;
                    // Cell text goes through pirText2Dbl, so asterisks and " Dr"/" Cr" suffixes
                    // are handled the same as in imports.
                    double cellDbl(int col) { return pirText2Dbl(GridCellText(row, col)); }
                    string cellStr(int col) { return GridCellText(row, col) ?? ""; }

                    PIRData pir = new PIRData { CompoundDiscount = "", CompoundMarkup = "" };
                    string itemName = GridCellText(row, 1);
                    // Item modes resolve column 1 as an item and item-group modes as an item
                    // group.
                    if (IsPartyItemWise || IsPartyGroupItemWise)
                    {
                        pir.MasterCode = MasterHelper.masterName2CodeIfExist(itemName, MasterConstants.ITEM_MAST);
                        // Only the single-item and selected scopes send an explicit item list to
                        // savePIR.
                        if (IsItemsOne || IsItemsSelected)
                            itemCodes.Add(pir.MasterCode);
                    }
                    else
                    {
                        pir.MasterCode = MasterHelper.masterName2CodeIfExist(itemName, MasterConstants.IGRP_MAST);
                    }
                    pir.BranchCode = branchCode;
                    pir.PIRWEF = wefDate;
                    // Rows whose name does not resolve, blank rows included, are left out of the
                    // save.
                    if (pir.MasterCode == 0) continue;

                    // The same column walk as setgrdItem. Example: alternate unit on and packaging
                    // off puts Price(DU) at 4 and the discount at 5.
                    if (m_PricingModeApp2Both)
                    {
                        // prices, then discount / compound discount, then mark up / compound mark up
                        pir.MRP = cellDbl(2);
                        pir.Price = cellDbl(3);
                        int col = 4;
                        if (lIsAlternateUnit) { pir.PriceDU = cellDbl(col); col++; }
                        if (lIsPackagingUnit) { pir.PricePU = cellDbl(col); col++; }
                        if (lIsDiscType)
                        {
                            pir.DiscPerc = cellDbl(col); col++;
                            if (lIsFixedDisc)
                            {
                                string compoundDisc = cellStr(col);
                                if (!CommonFunctions.BlankStr(compoundDisc))
                                {
                                    string errMsg = "";
                                    // An invalid compound discount stops the whole save before
                                    // savePIR, so no row of this grid is written.
                                    if (!CommonFunctions.ValidateCompoundDiscount(compoundDisc, ref errMsg))
                                    {
                                        PopupService.Instance.ShowError("Invalid Data!", CommonFunctions.BlankStr(errMsg) ? "Compound Discount is Invalid." : errMsg);
                                        return;
                                    }
                                }
                                pir.CompoundDiscount = cellStr(col); col++;
                            }
                        }
                        if (lIsFixedMarkUp)
                        {
                            pir.MarkUpPerc = cellDbl(col);
                            pir.CompoundMarkup = cellStr(col + 1);
                        }
                        else if (lIsMarkUpType)
                        {
                            pir.MarkUpPerc = cellDbl(col);
                        }
                    }
                    else if (lDiscOnly)
                    {
                        // Discount-only grids start at column 2, right after the item.
                        int col = 2;
                        if (lIsDiscType)
                        {
                            pir.DiscPerc = cellDbl(col); col++;
                            if (lIsFixedDisc) { pir.CompoundDiscount = cellStr(col); col++; }
                        }
                        if (lIsMarkUpType) { pir.MarkUpPerc = cellDbl(col); col++; }
                        if (lIsFixedMarkUp) pir.CompoundMarkup = cellStr(col);
                    }
                    else if (m_PricingModeApp2Prices)
                    {
                        // Prices-only grids stop after the unit prices; discount and mark-up keep
                        // their zero defaults.
                        pir.MRP = cellDbl(2);
                        pir.Price = cellDbl(3);
                        int col = 4;
                        if (lIsAlternateUnit) { pir.PriceDU = cellDbl(col); col++; }
                        if (lIsPackagingUnit) pir.PricePU = cellDbl(col);
                    }
                    // Amount-based discount and mark-up are always sent as 0 from this grid.
                    pir.DiscAmt = 0;
                    pir.MarkupAmt = 0;
                    pirRows.Add(pir);
                }

                // Item scope sent to savePIR: 1 single item, 2 item group, 3 all items, 4 selected
                // items.
                long itemGroupCode = 0;
                long itemCode = 0;
                int itemScope;
                if (IsItemsGroup)
                {
                    itemScope = 2;
                    // The group or item code comes from GrpText, the copy taken when the grid
                    // opened.
                    itemGroupCode = CommonFnc.masterName2Code(GrpText, MasterConstants.IGRP_MAST);
                }
                else if (IsItemsOne)
                {
                    itemScope = 1;
                    itemCode = CommonFnc.masterName2Code(GrpText, MasterConstants.ITEM_MAST);
                }
                else if (IsItemsSelected)
                    itemScope = 4;
                else
                    itemScope = 3;

                _otherServices.savePIR(m_Rectype, m_MasterCode, itemGroupCode, pirRows, VchType, itemCode, itemCodes, itemScope, new Nullable<DateTime>(wefDate), branchCode);
                // The mode saved in is the company's saved mode (kept with its settings), selected
                // when the screen opens again.
                if (CompSettings.PIRMode != m_Rectype)
                {
                    CompSettings.PIRMode = m_Rectype;
                    string settingsErr = "";
                    if (!new CompanyService().saveCompSettings(ref settingsErr)) PopupService.Instance.ShowError("Error", settingsErr);
                }
                // An export-driven save keeps the grid open and skips the message; a
                // Save-and-Export save also skips the message.
                if (!ExportGridData)
                    InitializeForm();
                if (!ExportGridData && !_savingForExport)
                    PopupService.Instance.ShowSuccess("Saved", "Price / discount structure saved successfully.");
            }
            catch (Exception ex)
            {
                // Any failure shows its message, and the finally block restores the screen state.
                PopupService.Instance.ShowError("Error", ex.Message);
            }
            finally
            {
                m_Processing = false;
                Mouse.OverrideCursor = null;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        // Receive PIR data from HO / BO.
        public void mnuRecFromHO_Click()
        {
            // Refused when HO sync is off and the branch is 0.
            if (CompSettings.EnableDataSyncToHO || m_BranchCode != 0)
            {
                // 0 cancels; 1 receives for the current record type and 2 passes 0 for all modes.
                int option = PopupService.Instance.GetOption2("Data to be received for", "Selected Mode", "All Modes", "Receive PIR", false);
                if (option != 0)
                {
                    ShowPIRExportImportXML?.Invoke(VchType, option == 1 ? m_Rectype : 0, false, ConvertHelper.GetZeroDate(), m_BranchCode, true);
                    // Reloads the grid so received data shows at once.
                    cmdOk_Click(null);
                }
            }
            else
            {
                PopupService.Instance.ShowError("Can't Receive Data", "Head Office can not receive data from any Branch");
            }
        }

        // Send PIR data to HO / BO (asks to save pending changes first).
        public void mnuSendToHO_Click()
        {
            // Without date-wise pricing the zero date marks an undated export.
            DateTime exportDate = CompSettings.EnableDatewisePricing ? WEFDate : ConvertHelper.GetZeroDate();
            m_BranchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
            // Pending changes or a mode change ask first: 1 saves only, 2 saves and then exports,
            // anything else does nothing.
            if (PIRModeChanged || Changed)
            {
                if (!m_Processing)
                {
                    int option = PopupService.Instance.GetOption3("You have made some changes.Do you want to save it?", "Save", "Save and Export", "Don't Save", "Save Changes!", 1, false);
                    if (option == 1)
                    {
                        cmdSave_Click();
                    }
                    else if (option == 2)
                    {
                        // The flag brackets only this save so its success popup is suppressed.
                        _savingForExport = true;
                        cmdSave_Click();
                        _savingForExport = false;
                        ShowPIRExportImportXML?.Invoke(VchType, m_Rectype, true, exportDate, m_BranchCode, true);
                        cmdOk_Click(null);
                    }
                }
            }
            else
            {
                // With nothing pending, the same mode choice as receiving: 1 sends the current
                // record type and 2 sends all.
                int option = PopupService.Instance.GetOption2("Data to be Send for", "Selected Mode", "All Modes", "Send PIR", false);
                if (option != 0)
                {
                    ShowPIRExportImportXML?.Invoke(VchType, option == 1 ? m_Rectype : 0, true, exportDate, m_BranchCode, true);
                    cmdOk_Click(null);
                }
            }
        }

        // Export PIR data to XML (asks to save pending changes first).
        public void mnuExpXML_click()
        {
            // Same flow as sending to HO, except the page opens as a plain XML export and the grid
            // is not reloaded.
            DateTime exportDate = CompSettings.EnableDatewisePricing ? WEFDate : ConvertHelper.GetZeroDate();
            m_BranchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
            if (PIRModeChanged || Changed)
            {
                if (!m_Processing)
                {
                    int option = PopupService.Instance.GetOption3("You have made some changes.Do you want to save it?", "Save", "Save and Export", "Don't Save", "Save Changes!", 1, false);
                    if (option == 1)
                    {
                        cmdSave_Click();
                    }
                    else if (option == 2)
                    {
                        _savingForExport = true;
                        cmdSave_Click();
                        _savingForExport = false;
                        ShowPIRExportImportXML?.Invoke(VchType, m_Rectype, true, exportDate, m_BranchCode, false);
                    }
                }
            }
            else
            {
                ShowPIRExportImportXML?.Invoke(VchType, m_Rectype, true, exportDate, m_BranchCode, false);
            }
        }

        // Import PIR data from XML.
        public void mnuImpXML_Click()
        {
            // Imports for the current record type and branch; the date rule is the same as for
            // export.
            DateTime importDate = CompSettings.EnableDatewisePricing ? WEFDate : ConvertHelper.GetZeroDate();
            ShowPIRExportImportXML?.Invoke(VchType, m_Rectype, false, importDate, m_BranchCode, false);
        }

        // Loads the item master default price/discount into the grid after confirmation.
        private void cmdDefaultValues_Click(object parameter)
        {
            // Also blocked while processing, on top of the command predicate.
            if (m_Processing) return;
            // The dialog returns through this callback, and only result 1 (Yes) goes on.
            PopupService.Instance.ShowMessageWithResult(MessageBoxType.Warning, "Load Default Data?", "Overwrite current details with Price/Disc. from Item Master?", "Yes", "No", result =>
            {
                if (result != 1) return;
                m_Processing = true;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                CommandManager.InvalidateRequerySuggested();
                try
                {
                    long itemGroupCode = 0;
                    List<long> itemCodes = new List<long>();
                    // The filter follows the item scope: group code from GrpText, a single item
                    // from GroupText, or the picked codes.
                    if (IsItemsGroup)
                        itemGroupCode = CommonFnc.masterName2Code(GrpText, MasterConstants.IGRP_MAST);
                    if (IsItemsOne)
                        itemCodes.Add(MasterHelper.masterName2CodeIfExist(GroupText, MasterConstants.ITEM_MAST));
                    if (IsItemsSelected)
                        itemCodes = new List<long>(m_RstCol);
                    m_BranchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
                    List<PIRData> defaults;
                    // Without multi-branch details and without date-wise pricing the branch is 0.
                    // Every other combination uses the branch lookup, with WEFDate when date-wise
                    // pricing is on and the default date otherwise.
                    if (!CompSettings.MaintainMultiBranchDet)
                    {
                        if (!CompSettings.EnableDatewisePricing)
                            defaults = _masterService.getItemsDefaultPriceDisc(VchType, itemGroupCode, 0L, itemCodes);
                        else
                            defaults = _masterService.getItemsDefaultPriceDiscForBranch(m_BranchCode, VchType, itemGroupCode, WEFDate, itemCodes);
                    }
                    else if (!CompSettings.EnableDatewisePricing)
                        defaults = _masterService.getItemsDefaultPriceDiscForBranch(m_BranchCode, VchType, itemGroupCode, default(DateTime), itemCodes);
                    else
                        defaults = _masterService.getItemsDefaultPriceDiscForBranch(m_BranchCode, VchType, itemGroupCode, WEFDate, itemCodes);
                    // Nothing is written to the grid when no defaults come back.
                    if (defaults != null && defaults.Count > 0)
                        InsertDefaultValueIntoGrid?.Invoke(defaults);
                }
                finally
                {
                    m_Processing = false;
                    Mouse.OverrideCursor = null;
                    CommandManager.InvalidateRequerySuggested();
                }
            });
        }

        private bool canDefaultValues(object parameter)
        {
            // Defaults are per item, so only the two item modes can load them.
            return !m_Processing && GridPaneActive && !IsImportMode && (IsPartyItemWise || IsPartyGroupItemWise);
        }

        private void cmdDatImpExp_Click(object parameter)
        {
            ShowImportExportMenu?.Invoke();
        }
        #endregion save / HO sync / defaults

        #region datewise UI state
        public bool ShowDateField { get { return CompSettings.EnableDatewisePricing; } }
        /// <summary>
        /// The date strip shows only with date-wise pricing on and the grid open; GridPaneActive
        /// raises it.
        /// </summary>
        public bool DateStripVisible { get { return ShowDateField && GridPaneActive; } }
        /// <summary>
        /// The browse button is hidden when running online or importing from a Google Sheet.
        /// </summary>
        public bool ShowBrowseButton { get { return !GlobalVars.BusyOnline && !IsGoogleSheetImport; } }
        public bool ExcelPathEnabled { get { return !IsGoogleSheetImport || !GlobalVars.BusyOnline; } }
        #endregion datewise UI state

        #region Import/Export
        private string _excelFilePath;
        private string _excelSheetNumber = "1"; // 1-based sheet number
        private string _startingRow = "1";
        private string _endRow = "0";           // 0 = auto-detect
        private bool _isImportMode;
        private bool _isGoogleSheetImport;
        /// <summary>
        /// Opening the frame locks the grid and the main commands through their !IsImportMode
        /// tests.
        /// </summary>
        public bool IsImportMode
        {
            get { return _isImportMode; }
            set { _isImportMode = value; OnPropertyChanged("IsImportMode"); OnPropertyChanged("GridEditable"); CommandManager.InvalidateRequerySuggested(); }
        }
        /// <summary>
        /// Switches the path label, hint, sheet-number visibility and browse button between file
        /// and URL input.
        /// </summary>
        public bool IsGoogleSheetImport
        {
            get { return _isGoogleSheetImport; }
            set { _isGoogleSheetImport = value; OnPropertyChanged("IsGoogleSheetImport"); OnPropertyChanged("ExcelPathLabel"); OnPropertyChanged("ExcelPathHint"); OnPropertyChanged("IsSheetNumberVisible"); OnPropertyChanged("ExcelPathEnabled"); OnPropertyChanged("ShowBrowseButton"); }
        }
        public string ExcelPathLabel { get { return IsGoogleSheetImport ? "Google Sheet URL" : "Excel File Path"; } }
        public string ExcelPathHint { get { return IsGoogleSheetImport ? "Paste Google Sheet URL" : "Select Excel file"; } }
        public bool IsSheetNumberVisible { get { return !IsGoogleSheetImport; } }

        // field mapping lists
        public ObservableCollection<string> FieldInBusyList { get; set; }
        /// <summary>
        /// Spreadsheet column letters not yet mapped, kept in column order.
        /// </summary>
        public ObservableCollection<string> ExcelFieldList { get; set; }
        /// <summary>
        /// Pairs of program field and spreadsheet column; each field and column appears in at most
        /// one pair, since connecting removes both from their lists.
        /// </summary>
        public ObservableCollection<ConnectedFieldRow> ConnectedFields { get; set; }

        public string SelectedBusyField
        {
            get { return _selectedBusyField; }
            set { _selectedBusyField = value; OnPropertyChanged("SelectedBusyField"); }
        }
        public string SelectedExcelField
        {
            get { return _selectedExcelField; }
            set { _selectedExcelField = value; OnPropertyChanged("SelectedExcelField"); }
        }
        public ConnectedFieldRow SelectedConnectedField
        {
            get { return _selectedConnectedField; }
            set { _selectedConnectedField = value; OnPropertyChanged("SelectedConnectedField"); }
        }
        public bool CanConnect
        {
            get { return _canConnect; }
            set { _canConnect = value; OnPropertyChanged("CanConnect"); CommandManager.InvalidateRequerySuggested(); }
        }
        public bool CanDisconnect
        {
            get { return _canDisconnect; }
            set { _canDisconnect = value; OnPropertyChanged("CanDisconnect"); CommandManager.InvalidateRequerySuggested(); }
        }

        /// <summary>
        /// Focusing either source list returns to connect mode and drops the mapping selection.
        /// </summary>
        public void lstbusyFields_GotFocus()
        {
            if (ConnectedFields.Count > 0) SelectedConnectedField = null;
            CanConnect = true;
            CanDisconnect = false;
        }

        public void lstExcelFields_GotFocus()
        {
            if (ConnectedFields.Count > 0) SelectedConnectedField = null;
            CanConnect = true;
            CanDisconnect = false;
        }

        /// <summary>
        /// Focusing the mapping list switches to disconnect mode when it has entries and drops the
        /// source selections.
        /// </summary>
        public void lstCombination_GotFocus()
        {
            if (ConnectedFields.Count != 0)
            {
                CanConnect = false;
                CanDisconnect = true;
                SelectedBusyField = null;
                SelectedExcelField = null;
                return;
            }
            CanConnect = true;
            CanDisconnect = false;
        }

        public string ExcelFilePath { get { return _excelFilePath; } set { _excelFilePath = value; OnPropertyChanged("ExcelFilePath"); } }
        public string ExcelSheetNumber { get { return _excelSheetNumber; } set { _excelSheetNumber = value; OnPropertyChanged("ExcelSheetNumber"); } }
        public string StartingRow { get { return _startingRow; } set { _startingRow = value; OnPropertyChanged("StartingRow"); } }
        public string EndRow { get { return _endRow; } set { _endRow = value; OnPropertyChanged("EndRow"); } }
        public ICommand ConnectFieldCommand { get; }
        public ICommand DisconnectFieldCommand { get; }
        public ICommand BrowseExcelPathCommand { get; }
        /// <summary>
        /// A new command object is created on each read.
        /// </summary>
        public ICommand EnterExcelImportCommand { get { return new RelayCommand(mnuImpExcel_click, _ => !m_Processing); } }
        public ICommand EnterGoogleSheetImportCommand { get { return new RelayCommand(mnuImpGSheet_Click, _ => !m_Processing); } }
        public ICommand Ok1Command { get { return new RelayCommand(cmdOk1_Click, _ => !m_Processing); } }
        public ICommand Cancel1Command { get { return new RelayCommand(cmdCancel1_Click, _ => !m_Processing); } }

        // Connects the selected program field with the selected Excel column.
        private void cmdDown_Click(object parameter)
        {
            // With no spreadsheet column left, nothing can be connected.
            if (ExcelFieldList == null || ExcelFieldList.Count == 0)
            {
                PopupService.Instance.FieldInvalidMsg("You have no excel column to choose.", "Invalid Excel Column !");
                return;
            }
            string busyField;
            if (!string.IsNullOrEmpty(SelectedBusyField))
                busyField = SelectedBusyField;
            else
            {
                // With no program field selected, the user is prompted and the first field is
                // preselected, but this click connects nothing.
                if (FieldInBusyList.Count > 0 && !string.IsNullOrEmpty(FieldInBusyList[0]))
                {
                    PopupService.Instance.FieldInvalidMsg("Select A Busy Field.", "Invalid Data !!");
                    SelectedBusyField = FieldInBusyList[0];
                }
                busyField = "";
                System.Media.SystemSounds.Beep.Play();
            }
            string excelField;
            if (!string.IsNullOrEmpty(SelectedExcelField))
                excelField = SelectedExcelField;
            else
            {
                // The same for a missing spreadsheet column: the first one is preselected and
                // nothing is connected.
                PopupService.Instance.FieldInvalidMsg("Select An Excel Field.", "Invalid Data !!");
                SelectedExcelField = ExcelFieldList[0];
                excelField = "";
                System.Media.SystemSounds.Beep.Play();
            }
            // Example: program fields [PARTY_NAME, ITEM_NAME] with ITEM_NAME and column C selected
            // adds the pair, removes both, then preselects PARTY_NAME and the first remaining
            // column.
            if (busyField.Length != 0 && excelField.Length != 0)
            {
                ConnectedFields.Add(new ConnectedFieldRow { BusyField = busyField, ExcelField = excelField });
                FieldInBusyList.Remove(busyField);
                ExcelFieldList.Remove(excelField);
                SelectedBusyField = null;
                SelectedExcelField = null;
            }
            // Once every program field is mapped, the screen moves to disconnect mode with the
            // first mapping selected.
            if (string.IsNullOrEmpty(SelectedBusyField))
            {
                if (FieldInBusyList.Count > 0)
                    SelectedBusyField = FieldInBusyList[0];
                else
                {
                    SelectedExcelField = null;
                    if (ConnectedFields.Count > 0)
                        SelectedConnectedField = ConnectedFields[0];
                    CanConnect = false;
                    CanDisconnect = true;
                }
            }
            if (ExcelFieldList.Count > 0 && string.IsNullOrEmpty(SelectedExcelField))
                SelectedExcelField = ExcelFieldList[0];
        }

        // Fills the importable program fields for the current mode and pricing settings.
        private void addBusyFields()
        {
            // Clearing ConnectedFields too means that reopening the frame drops any earlier
            // mapping.
            if (FieldInBusyList == null) return;
            FieldInBusyList.Clear();
            ConnectedFields.Clear();
            // The final else covers Party-Item Group.
            if (IsPartyItemWise)
            {
                FieldInBusyList.Add("PARTY_NAME");
                FieldInBusyList.Add("ITEM_NAME");
            }
            else if (IsPartyGroupItemWise)
            {
                FieldInBusyList.Add("PARTY_GROUP_NAME");
                FieldInBusyList.Add("ITEM_NAME");
            }
            else if (IsPartyGroupItemGroupWise)
            {
                FieldInBusyList.Add("PARTY_GROUP_NAME");
                FieldInBusyList.Add("ITEM_GROUP_NAME");
            }
            else
            {
                FieldInBusyList.Add("PARTY_NAME");
                FieldInBusyList.Add("ITEM_GROUP_NAME");
            }
            bool lIsDiscType = !(CompSettings.ItemWiseDiscountType == 3);
            bool lIsFixedDisc = (CompSettings.ItemWiseDiscountType == 1);
            bool lIsMarkUpType = !(CompSettings.ItemWiseMarkupType == 3);
            bool lIsFixedMarkUp = (CompSettings.ItemWiseMarkupType == 1);
            bool mAltOrPackingUnit = CompSettings.AlternateUnit;
            bool mPckgUnitPrice = CompSettings.PackagingUnit;
            bool isSale = VchType == VoucherConstants.SALE;

            // Used only by the prices-only branch; the both branch repeats its own price fields in
            // a different order.
            void addPriceCols()
            {
                FieldInBusyList.Add("ITEM_MRP");
                if (isSale)
                {
                    FieldInBusyList.Add("ITEM_SALE_PRICE");
                    if (mAltOrPackingUnit) FieldInBusyList.Add("ITEM_SALE_PRICE_DU");
                    if (mPckgUnitPrice) FieldInBusyList.Add("ITEM_SALE_PCKG_PRICE");
                }
                else
                {
                    FieldInBusyList.Add("ITEM_PURCHASE_PRICE");
                    if (mAltOrPackingUnit) FieldInBusyList.Add("ITEM_PURC_PRICE_DU");
                    if (mPckgUnitPrice) FieldInBusyList.Add("ITEM_PURC_PCKG_PRICE");
                }
            }

            int lLPCols = CommonFunctions.GetPricingModeApplicableToVal(VchType, 0);
            // Both mode lists discount first, then prices, then MRP and mark-up.
            if (lLPCols == 0)
            {
                FieldInBusyList.Add("ITEM_DISC");
                if (lIsFixedDisc) FieldInBusyList.Add("ITEM_COMPOUND_DISCOUNT");
                if (isSale)
                {
                    FieldInBusyList.Add("ITEM_SALE_PRICE");
                    if (mAltOrPackingUnit) FieldInBusyList.Add("ITEM_SALE_PRICE_DU");
                    if (mPckgUnitPrice) FieldInBusyList.Add("ITEM_SALE_PCKG_PRICE");
                }
                else
                {
                    FieldInBusyList.Add("ITEM_PURCHASE_PRICE");
                    if (mAltOrPackingUnit) FieldInBusyList.Add("ITEM_PURC_PRICE_DU");
                    if (mPckgUnitPrice) FieldInBusyList.Add("ITEM_PURC_PCKG_PRICE");
                }
                FieldInBusyList.Add("ITEM_MRP");
                if (lIsMarkUpType)
                {
                    FieldInBusyList.Add("ITEM_MARKUP");
                    if (lIsFixedMarkUp) FieldInBusyList.Add("ITEM_COMPOUND_MARKUP");
                }
            }
            else if (lLPCols == 1)
            {
                if (lIsDiscType)
                {
                    FieldInBusyList.Add("ITEM_DISC");
                    if (lIsFixedDisc) FieldInBusyList.Add("ITEM_COMPOUND_DISCOUNT");
                }
                if (lIsMarkUpType)
                {
                    FieldInBusyList.Add("ITEM_MARKUP");
                    if (lIsFixedMarkUp) FieldInBusyList.Add("ITEM_COMPOUND_MARKUP");
                }
            }
            else
            {
                addPriceCols();
            }
            OnPropertyChanged("CanShowAllDatePrices");
            CommandManager.InvalidateRequerySuggested();
            // Column letters are refilled each time the program fields are.
            rebuildExcelFields();
        }

        // Excel column letters A .. IV (256 columns).
        private void rebuildExcelFields()
        {
            ExcelFieldList.Clear();
            // Example: colNo 28 takes rem 1 ('B') and then rem 0 ('A'), giving "AB"; colNo 256
            // gives "IV".
            for (int colNo = 1; colNo <= 256; colNo++)
            {
                string letters = "";
                for (int n = colNo; n > 0; n = (n - 1) / 26)
                {
                    int rem = (n - 1) % 26;
                    letters = ((char)('A' + rem)).ToString() + letters;
                }
                ExcelFieldList.Add(letters);
            }
        }

        // Disconnects the selected mapping and puts its Excel column back in column order.
        private void cmdUp_Click(object parameter)
        {
            // With nothing mapped, the screen returns to connect mode with the first entries
            // selected.
            if (ConnectedFields == null || ConnectedFields.Count == 0)
            {
                CanConnect = true;
                CanDisconnect = false;
                if (FieldInBusyList.Count > 0) SelectedBusyField = FieldInBusyList[0];
                if (ExcelFieldList.Count > 0) SelectedExcelField = ExcelFieldList[0];
                return;
            }
            if (SelectedConnectedField == null)
            {
                PopupService.Instance.FieldInvalidMsg("No Item Selected.", "Invalid Data !!");
                SelectedConnectedField = ConnectedFields[0];
                return;
            }
            ConnectedFieldRow selected = SelectedConnectedField;
            string busyField = selected.BusyField;
            string excelField = selected.ExcelField;
            // The program field goes back at the end of its list, not at its old position.
            ConnectedFields.Remove(selected);
            FieldInBusyList.Add(busyField);
            // Puts the column back before the first letter with a higher column number. Example:
            // [A, C, D] with "B" returned stops at C, so B goes in at position 1.
            if (ExcelFieldList.Count > 0)
            {
                bool inserted = false;
                int pos = 0;
                while (!inserted && pos < ExcelFieldList.Count)
                {
                    if (getHexValue(excelField) < getHexValue(ExcelFieldList[pos]))
                        inserted = getListPosition(pos, excelField);
                    else
                        pos++;
                }
                // A column higher than every remaining one ends the loop with pos at the end, so
                // it is appended.
                if (!inserted && getHexValue(excelField) > getHexValue(ExcelFieldList[ExcelFieldList.Count - 1]))
                    inserted = getListPosition(pos, excelField);
            }
            else
            {
                ExcelFieldList.Add(excelField);
            }
            // Selects the first remaining mapping, or none.
            SelectedConnectedField = ConnectedFields.Count > 0 ? ConnectedFields[0] : null;
        }

        private bool getListPosition(int i, string str2)
        {
            ExcelFieldList.Insert(i, str2);
            return true;
        }

        // Column letters → 1-based column number (0 for anything that isn't letters).
        private static int getHexValue(string s)
        {
            // Example: "AB" gives 1 × 26 + 2 = 28. Lowercase counts the same; a digit or space
            // anywhere gives 0.
            if (string.IsNullOrEmpty(s)) return 0;
            int value = 0;
            string upper = s.ToUpperInvariant();
            foreach (char ch in upper)
            {
                if (ch < 'A' || ch > 'Z') return 0;
                value = value * 26 + (ch - 'A' + 1);
            }
            return value;
        }

        private void cmdBrowse_Click(object parameter)
        {
            ExcelFilePath = browseFile();
        }

        private string browseFile()
        {
            // A cancelled dialog returns an empty path.
            using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
            {
                dlg.Filter = "ExcelFiles (*.xls;*.xlsx)|*.xls;*.xlsx";
                dlg.FilterIndex = 1;
                dlg.Title = "Select File To Be Imported";
                return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.FileName : "";
            }
        }

        // Field checks before an import.
        private bool canBeSaved()
        {
            // At least one mapping is needed, and one of them must be the item or item-group name,
            // since each record is keyed by it.
            if (ConnectedFields.Count == 0)
            {
                showError("No Field To Be Imported.");
                return false;
            }
            bool hasItemField = false;
            foreach (ConnectedFieldRow row in ConnectedFields)
            {
                if (row.BusyField == "ITEM_NAME" || row.BusyField == "ITEM_GROUP_NAME")
                {
                    hasItemField = true;
                    break;
                }
            }
            if (!hasItemField)
            {
                showError("Select Item Name or Item Group Name Field.");
                return false;
            }
            // Text that does not parse becomes 0, and an end row of 0 means detect the end
            // automatically, so it is not compared.
            int startRow;
            int.TryParse(StartingRow, out startRow);
            int endRow;
            int.TryParse(EndRow, out endRow);
            if (endRow != 0 && endRow < startRow)
            {
                showError("EndRow Should Be Greater Than Starting Row.");
                FocusEndRow?.Invoke();
                return false;
            }
            return true;
        }

        private void showError(string message)
        {
            PopupService.Instance.FieldInvalidMsg(message, "Invalid Data !!");
        }

        // Cancel: leave the import frame and reset the form.
        private void cmdCancel1_Click(object parameter)
        {
            // Leaving the frame also resets the whole form to the selection pane.
            disableImportFrame();
            InitializeForm();
        }

        // Excel Import
        private void mnuImpExcel_click(object parameter)
        {
            IsGoogleSheetImport = false;
            enableImportFrame();
        }
        // Import From Google Sheets
        private void mnuImpGSheet_Click(object parameter)
        {
            IsGoogleSheetImport = true;
            enableImportFrame();
        }
        // Shows the import frame with fresh field lists and default settings.
        private void enableImportFrame()
        {
            // Fixes m_Rectype for every imported row and seeds the party from the current
            // selection.
            SetMasterCodeAndRecType();
            m_PartyCode = m_MasterCode;
            addBusyFields();
            rebuildExcelFields();

            // Preselects the first entry of each list so Connect works at once.
            SelectedBusyField = FieldInBusyList.Count > 0 ? FieldInBusyList[0] : null;
            SelectedExcelField = ExcelFieldList.Count > 0 ? ExcelFieldList[0] : null;

            StartingRow = "1"; EndRow = "0"; ExcelSheetNumber = "1"; ExcelFilePath = "";
            ImportDate = System.DateTime.Today;
            // Imports default to replacing existing values.
            ModifyExistingValues = "Y";
            IsImportMode = true;
        }

        // disableImportFrame: hide the panel and clear its fields
        private void disableImportFrame()
        {
            // Clears the lists and inputs; the next enableImportFrame restores the defaults.
            IsImportMode = false;
            IsGoogleSheetImport = false;
            FieldInBusyList.Clear(); ExcelFieldList.Clear(); ConnectedFields.Clear();
            ExcelFilePath = ""; ExcelSheetNumber = ""; StartingRow = ""; EndRow = "";
            ModifyExistingValues = "N";
        }

        // Import button: validate → confirm → import → hide frame.
        private void cmdOk1_Click(object parameter)
        {
            string impDateErr;
            // With date-wise pricing the import date must fall in the current financial year.
            if (CompSettings.EnableDatewisePricing && !CommonFunctions.ValidDateInCurFY(ImportDate, "Date For Import", out impDateErr))
            { PopupService.Instance.FieldInvalidMsg(impDateErr, "Invalid Data !!"); FocusImportExpDate?.Invoke(); return; }
            // The frame closes and the form resets only when at least one row was imported.
            if (processAtSaving())
            {
                disableImportFrame();
                InitializeForm();
            }
        }

        // Confirms, checks the fields, remembers the settings and runs the import.
        private bool processAtSaving()
        {
            // Confirmation comes first, then the field checks, so a refusal leaves the frame as it
            // is.
            if (!PopupService.Instance.AskYesNo("Start Data Import ?", "Data Import !"))   // confirmation
                return false;
            if (!canBeSaved())                                                         // field checks
                return false;

            // Stored only after the checks pass.
            save2Registry();

            // The import loop keeps going only while m_Processing stays true; EndTask clears it to
            // stop.
            m_Processing = true;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            CommandManager.InvalidateRequerySuggested();
            // The main window is told a bulk process is running; any failure is swallowed so it
            // cannot block the import.
            try { if (MainWindowViewModel.Instance != null) MainWindowViewModel.Instance.BulkProcessStarted = true; } catch { }
            try
            {
                return IsGoogleSheetImport ? importFromGoogleSheet() : importFromExcel();
            }
            finally
            {
                try { if (MainWindowViewModel.Instance != null) MainWindowViewModel.Instance.BulkProcessStarted = false; } catch { }
                m_Processing = false;
                Mouse.OverrideCursor = null;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        // Remembers the file path and sheet number.
        private void save2Registry()
        {
            try
            {
                // The path and sheet number are stored under their own keys; a failure is ignored.
                RegistrySettings.SaveSetting("BusyPIRImportFromExcel", "filepath", ExcelFilePath ?? "");
                RegistrySettings.SaveSetting("BusyPIRImportFromSheet", "SheetNo", ExcelSheetNumber ?? "");
            }
            catch (Exception) { }
        }

        // PIR record being imported, reset before every row.
        private PIRData m_PIRData;
        private void initUdtPIR()
        {
            // Fresh record per row, so values from the previous row never carry over except the
            // party in m_PartyCode.
            m_PIRData = new PIRData
            {
                MasterCode = 0,
                BranchCode = 0,
                MRP = 0,
                Price = 0,
                DiscAmt = 0,
                DiscPerc = 0,
                CompoundDiscount = "",
                CompoundMarkup = "",
                PricePU = 0,
                PriceDU = 0,
                MarkUpPerc = 0
            };
        }

        // True when the record carries no price, discount or mark-up value.
        private bool incompleteEntry(PIRData p)
        {
            // Pack and alternate-unit prices and compound mark-up also count as values.
            bool extra = p.PricePU != 0 || p.PriceDU != 0 || !string.IsNullOrEmpty(p.CompoundMarkup);
            // The compound discount counts as a value only with discount type 1. Example: a row
            // holding only "5+2" is complete under type 1 and incomplete otherwise.
            if (CompSettings.ItemWiseDiscountType == 1)
                return p.MRP == 0 && p.Price == 0 && p.DiscAmt == 0 && p.DiscPerc == 0
                    && string.IsNullOrEmpty(p.CompoundDiscount) && p.MarkUpPerc == 0 && !extra;
            return p.MRP == 0 && p.Price == 0 && p.DiscAmt == 0 && p.DiscPerc == 0
                && p.MarkUpPerc == 0 && !extra;
        }

        // validCompoundDiscount: every '+'-separated token must parse as a number.
        private static bool validCompoundDiscount(string val)
        {
            // Example: "5+2.5" passes, "5+" fails on its empty second part, and "abc" fails; the
            // parse follows the current culture.
            if (val == null) return false;
            string[] tokens = val.Split('+');
            if (tokens.Length > 1)
            {
                foreach (string tok in tokens)
                {
                    double d0;
                    if (!double.TryParse(tok, out d0)) return false;
                }
                return true;
            }
            double d;
            return double.TryParse(val, out d);
        }

        private void setValForImportFields(string fieldName, string excelValue)
        {
            // Cell text is trimmed before mapping.
            excelValue = (excelValue ?? "").Trim();
            switch (fieldName)
            {
                case "PARTY_NAME":
                    if (excelValue != "")
                    {
                        // A party, group or item name not found in the masters is created as a new
                        // default master, so an import can add masters.
                        m_PartyCode = MasterHelper.masterName2CodeIfExist(excelValue, MasterConstants.ACC_MAST);
                        if (m_PartyCode == 0)
                            m_PartyCode = _masterService.createDefaultMaster(MasterConstants.ACC_MAST, excelValue, 0, 0, "", 0);
                    }
                    break;
                case "PARTY_GROUP_NAME":
                    if (excelValue != "")
                    {
                        m_PartyCode = MasterHelper.masterName2CodeIfExist(excelValue, MasterConstants.AGRP_MAST);
                        if (m_PartyCode == 0)
                            m_PartyCode = _masterService.createDefaultMaster(MasterConstants.AGRP_MAST, excelValue, 0, 0, "", 0);
                    }
                    break;
                case "ITEM_NAME":
                    if (excelValue != "")
                    {
                        m_PIRData.MasterCode = MasterHelper.masterName2CodeIfExist(excelValue, MasterConstants.ITEM_MAST);
                        if (m_PIRData.MasterCode == 0)
                            m_PIRData.MasterCode = _masterService.createDefaultMaster(MasterConstants.ITEM_MAST, excelValue, 0, 0, "", 0);
                    }
                    break;
                case "ITEM_GROUP_NAME":
                    if (excelValue != "")
                    {
                        m_PIRData.MasterCode = MasterHelper.masterName2CodeIfExist(excelValue, MasterConstants.IGRP_MAST);
                        if (m_PIRData.MasterCode == 0)
                            m_PIRData.MasterCode = _masterService.createDefaultMaster(MasterConstants.IGRP_MAST, excelValue, 0, 0, "", 0);
                    }
                    break;
                case "ITEM_SALE_PRICE":
                case "ITEM_PURCHASE_PRICE":
                    m_PIRData.Price = pirText2Dbl(excelValue);
                    break;
                case "ITEM_SALE_PCKG_PRICE":
                case "ITEM_PURC_PCKG_PRICE":
                    m_PIRData.PricePU = pirText2Dbl(excelValue);
                    break;
                case "ITEM_MRP":
                    m_PIRData.MRP = pirText2Dbl(excelValue);
                    break;
                case "ITEM_DISC":
                    m_PIRData.DiscPerc = pirText2Dbl(excelValue);
                    break;
                case "ITEM_COMPOUND_DISCOUNT":
                    // An invalid compound value is ignored, and the field keeps its empty default.
                    if (validCompoundDiscount(excelValue))
                        m_PIRData.CompoundDiscount = excelValue;
                    break;
                case "ITEM_MARKUP":
                    m_PIRData.MarkUpPerc = pirText2Dbl(excelValue);
                    break;
                case "ITEM_COMPOUND_MARKUP":
                    if (validCompoundDiscount(excelValue))
                        m_PIRData.CompoundMarkup = excelValue;
                    break;
                case "ITEM_SALE_PRICE_DU":
                case "ITEM_PURC_PRICE_DU":
                    m_PIRData.PriceDU = pirText2Dbl(excelValue);
                    break;
            }
        }

        // Cell text to number: all asterisks = 1e12; " Dr" / " Cr" suffixes are dropped.
        private static double pirText2Dbl(string text)
        {
            if (text == null) return 0;
            string t = text.Trim();
            // Example: "***" reads as 1e12 and "150 Dr" reads as 150.
            if (t.Length > 0 && t.All(ch => ch == '*')) return 1e12;
            // Removed wherever they occur, not only at the end.
            t = t.Replace(" Dr", "").Replace(" Cr", "");
            return CommonFnc.Text2Dbl(t);
        }

        // updatePIRValue(existingPIR): copy the mapped fields over the existing PIR row.
        private void updatePIRValue(PIRData existing)
        {
            // Only mapped fields overwrite the stored row; unmapped ones keep their stored values.
            foreach (ConnectedFieldRow row in ConnectedFields)
            {
                switch (row.BusyField)
                {
                    case "ITEM_NAME":
                    case "ITEM_GROUP_NAME":
                        existing.MasterCode = m_PIRData.MasterCode;
                        break;
                    case "ITEM_SALE_PRICE":
                    case "ITEM_PURCHASE_PRICE":
                        existing.Price = m_PIRData.Price;
                        break;
                    case "ITEM_SALE_PCKG_PRICE":
                    case "ITEM_PURC_PCKG_PRICE":
                        existing.PricePU = m_PIRData.PricePU;
                        break;
                    case "ITEM_MRP":
                        existing.MRP = m_PIRData.MRP;
                        break;
                    case "ITEM_DISC":
                        existing.DiscPerc = m_PIRData.DiscPerc;
                        break;
                    case "ITEM_COMPOUND_DISCOUNT":
                        existing.CompoundDiscount = m_PIRData.CompoundDiscount;
                        break;
                    case "ITEM_MARKUP":
                        existing.MarkUpPerc = m_PIRData.MarkUpPerc;
                        break;
                    case "ITEM_COMPOUND_MARKUP":
                        existing.CompoundMarkup = m_PIRData.CompoundMarkup;
                        break;
                    case "ITEM_SALE_PRICE_DU":
                    case "ITEM_PURC_PRICE_DU":
                        existing.PriceDU = m_PIRData.PriceDU;
                        break;
                }
            }
            existing.PIRWEF = ImportDate;
            // The merged stored row becomes the record that saveImportFromExcelData writes.
            m_PIRData = existing;
        }

        // Saves the current import record — WEF: Datewise = ImportDate, otherwise CurFY.
        private void saveImportFromExcelData(long masterCode, long branchCode)
        {
            // Without date-wise pricing the record is dated CurFY, while savePIRForItem still
            // receives ImportDate.
            m_PIRData.PIRWEF = CompSettings.EnableDatewisePricing ? ImportDate : CompSettings.CurFY;
            m_PIRData.BranchCode = branchCode;
            _otherServices.savePIRForItem(m_Rectype, masterCode, m_PIRData, VchType, ImportDate, branchCode);
        }

        // importFromExcel — returns true when at least one row was imported.
        private bool importFromExcel()
        {
            // Row numbers that do not parse become 0; the start row is then rejected below.
            int startRow;
            int.TryParse(StartingRow, out startRow);
            int endRow;
            int.TryParse(EndRow, out endRow);
            int sheetNo;
            if (!int.TryParse(ExcelSheetNumber, out sheetNo) || sheetNo <= 0)
            { showError("Invalid Sheet Number."); FocusSheet?.Invoke(); return false; }
            if (startRow <= 0)
            { showError("Starting Row Can Not Be Zero."); FocusStartRow?.Invoke(); return false; }
            // Sheet number, start row and file path are checked before the file is opened.
            if (string.IsNullOrWhiteSpace(ExcelFilePath) || !System.IO.File.Exists(ExcelFilePath))
            { PopupService.Instance.ShowError("Invalid File Path", "File Specified Does Not Exist"); FocusPath?.Invoke(); return false; }

            long branchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);

            // highest mapped Excel column — used for end-row detection
            int maxCol = 1;
            // Example: columns B and AB mapped give maxCol 28, so end-row detection looks up to
            // column AB.
            foreach (ConnectedFieldRow r in ConnectedFields)
            {
                int c = getHexValue(r.ExcelField);
                if (c > maxCol) maxCol = c;
            }

            bool impInDB = false;
            // The error log covers the whole run, and each exit path ends it.
            var log = new Controller.Helpers.ImportErrorLogger();
            log.Begin();
            try
            {
                using (var reader = new Controller.Helpers.NpoiExcelReader())
                {
                    reader.Open(ExcelFilePath, sheetNo);
                    // The sheet count is known only after Open, so this check comes after it.
                    if (sheetNo > reader.SheetCount) { showError("Invalid Sheet Number."); FocusSheet?.Invoke(); log.Dispose(); return false; }

                    // A given end row is used as is; 0 asks the reader to find the last used row.
                    int lastRow = endRow != 0 ? endRow : reader.DetectEndRow(startRow, maxCol);

                    try
                    {
                        // Cells are read through a delegate so the Excel and Google Sheet paths
                        // share one row loop.
                        impInDB = runImportRows(
                            (row, col) => reader.GetCell(row, col),
                            startRow, lastRow, branchCode, log);
                    }
                    catch (Exception ex)
                    {
                        log.WriteLine("Error during import processing: " + ex.GetBaseException().Message);
                        log.End(false);
                        PopupService.Instance.ShowError("Could Not Import !", "Error while processing import data: " + ex.GetBaseException().Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLine("Error while reading Excel: " + ex.GetBaseException().Message);
                log.End(false);
                PopupService.Instance.ShowError("Could Not Import !", "Could not read/open input file (" + ex.GetBaseException().Message + ").");
                return false;
            }

            // A run with no saved rows shows an info message and returns false, so the frame stays
            // open.
            log.End(false);
            if (impInDB) PopupService.Instance.ShowSuccess("Data Import", "Data has been Imported Successfully!!!");
            else PopupService.Instance.ShowInfo("Data Import", "No Data imported !!!");
            return impInDB;
        }

        // importFromGoogleSheet: same row loop as importFromExcel, reading cells from the fetched Google Sheet.
        private bool importFromGoogleSheet()
        {
            int startRow;
            int.TryParse(StartingRow, out startRow);
            int endRow;
            int.TryParse(EndRow, out endRow);
            if (startRow <= 0)
            { showError("Starting Row Can Not Be Zero."); FocusStartRow?.Invoke(); return false; }
            if (string.IsNullOrWhiteSpace(ExcelFilePath))
            { PopupService.Instance.ShowError("Invalid Data !", "Please provide the url for google sheet !"); FocusPath?.Invoke(); return false; }

            long branchCode = MasterHelper.masterName2CodeIfExist(BranchText, MasterConstants.BRANCH_MAST);
            bool impInDB = false;
            Controller.Helpers.ImportErrorLogger log = new Controller.Helpers.ImportErrorLogger();
            log.Begin();
            try
            {
                string fetchFail = null;
                Func<string, string, bool> askYesNo = (msg, title) => PopupService.Instance.AskYesNo(msg, title);
                // The fetch can fill endRow when it is 0 and reports a failure text through
                // fetchFail.
                using (Controller.Helpers.MemoryExcelReader memReader = Controller.Helpers.GoogleSheetHelpers.FetchAsMemoryReader(ExcelFilePath, startRow, ref endRow, ref fetchFail, askYesNo))
                {
                    if (memReader == null)
                    { log.End(false); PopupService.Instance.ShowError("Google Sheet Import", string.IsNullOrEmpty(fetchFail) ? "Invalid Url or Busy can not access Google Sheet." : fetchFail); return false; }

                    // An end row before the start row means there is nothing to import.
                    if (endRow < startRow)
                    { log.End(false); PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row."); return false; }

                    // Same row loop and error handling as the Excel path.
                    try { impInDB = runImportRows((row, col) => memReader.GetCell(row, col), startRow, endRow, branchCode, log); }
                    catch (Exception ex)
                    {
                        log.WriteLine("Error during import processing: " + ex.GetBaseException().Message);
                        log.End(false);
                        PopupService.Instance.ShowError("Could Not Import !", "Error while processing import data: " + ex.GetBaseException().Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLine("Error while reading Google Sheet: " + ex.GetBaseException().Message);
                log.End(false);
                PopupService.Instance.ShowError("Could Not Import !", "Could not read/open input file (" + ex.GetBaseException().Message + ").");
                return false;
            }

            log.End(false);
            if (impInDB) PopupService.Instance.ShowSuccess("Data Import", "Data has been Imported Successfully!!!");
            else PopupService.Instance.ShowInfo("Data Import", "No Data imported !!!");
            return impInDB;
        }

        // Shared Excel/Google-Sheet row loop: per row reset the record, map the connected columns and save it
        // when party, item and some value are present.
        private bool runImportRows(Func<int, int, string> readCell, int startRow, int endRow, long branchCode, Controller.Helpers.ImportErrorLogger log)
        {
            bool impInDB = false;
            // Both row bounds are inclusive.
            for (int rowNo = startRow; rowNo <= endRow; rowNo++)
            {
                // aborted by the user
                if (!m_Processing) break;
                // let the UI process pending input between rows
                try { System.Windows.Application.Current?.Dispatcher?.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() => { })); } catch { }
                initUdtPIR();
                foreach (ConnectedFieldRow u in ConnectedFields)
                {
                    // Column letters become the 1-based index the reader takes.
                    int colIdx = getHexValue(u.ExcelField);
                    m_PIRData.BranchCode = branchCode;
                    string csvVal = readCell(rowNo, colIdx);
                    // Empty cells are skipped, so their fields keep the defaults from initUdtPIR.
                    if (!string.IsNullOrEmpty(csvVal))
                        setValForImportFields(u.BusyField, csvVal);
                }
                // A row is saved only with a party, an item or group, and at least one value.
                if (m_PartyCode != 0 && m_PIRData.MasterCode != 0 && !incompleteEntry(m_PIRData))
                {
                    if (OverwritePIRDet)                                            // ModifyExistingValues 'Y'
                    {
                        // Overwrite mode inserts when the party/item combination is missing for
                        // the date and branch, and otherwise merges into the stored row.
                        if (!_masterService.checkPIRCombinationExist(m_Rectype, m_PartyCode, m_PIRData.MasterCode, VchType, ImportDate, branchCode))
                        {
                            // no existing PIR record >> create a new one
                            impInDB = true;
                            saveImportFromExcelData(m_PartyCode, branchCode);
                        }
                        else
                        {
                            // existing record — update the first matching row, or save a new one if not found
                            List<PIRData> pirRows = _otherServices.loadPIR(m_Rectype, m_PartyCode, VchType,
                                new Nullable<DateTime>(ImportDate),
                                branchCode, false, 0, null, false, null, 0) ?? new List<PIRData>();
                            bool rowFound = false;
                            foreach (PIRData p in pirRows)
                            {
                                if (p.MasterCode == m_PIRData.MasterCode)
                                {
                                    updatePIRValue(p);
                                    impInDB = true;
                                    saveImportFromExcelData(m_PartyCode, branchCode);
                                    rowFound = true;
                                    break;
                                }
                            }
                            // If no loaded row matches, the imported record is saved as new.
                            if (!rowFound)
                            {
                                impInDB = true;
                                saveImportFromExcelData(m_PartyCode, branchCode);
                            }
                        }
                    }
                    else if (!_masterService.checkPIRCombinationExist(           // ModifyExistingValues 'N': insert only when missing
                        m_Rectype, m_PartyCode, m_PIRData.MasterCode, VchType, ImportDate, branchCode))
                    {
                        impInDB = true;
                        saveImportFromExcelData(m_PartyCode, branchCode);
                    }
                }
            }
            return impInDB;
        }

        #endregion Import/Export

        /// <summary>
        /// IDataErrorInfo is implemented with no errors, so bound fields never show validation
        /// messages from here.
        /// </summary>
        public string Error { get { return null; } }
        public string this[string columnName] { get { return null; } }

        /// <summary>
        /// Callers here pass the property name explicitly, so the CallerMemberName default is not
        /// relied on.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
