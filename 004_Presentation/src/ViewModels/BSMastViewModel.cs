/*
 * Backs the create and modify form for a bill sundry master. A nested observable model holds every
 * field the view binds to, and the outer view model turns changes in that model into visibility
 * and enabled flags for the form's sections. Data comes in through loadFieldsFromDTO, which fills
 * the model with change handling switched off and then rebuilds all flags at once. It goes out
 * through populateDTO, which converts captions back to numeric codes for the service that creates
 * or modifies the record. The three pure-inventory options share one set of on-screen fields, so
 * their values live in three-slot arrays that are swapped whenever the selected option changes.
 * Saving runs permission checks, field validation, a formula check, account-head checks and an
 * optional blocking master-series popup, in that order, before the service call.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Form view model that also supplies the record actions and form flags required by
    /// IKeyHandler. Most captions it compares against, such as "Percentage" or "Specify Acc. in
    /// Voucher", are hard-coded literals. They must stay spelled exactly like the captions produced
    /// by the No2Str helpers and option lists further down, or the comparisons silently stop
    /// matching.
    /// </summary>
    public class BSMastViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Raised only after a successful delete, once the user dismisses the success popup.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised after a new bill sundry has been saved and the form cleared for the next entry,
        /// so the view can return the cursor to the name field.
        /// </summary>
        public event EventHandler FocusNameRequested;
        /// <summary>
        /// Holds a single top-bar entry carrying the title, icons and back command. It is built
        /// once in the constructor from the TitleText value at that moment.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Plain bindable holder for every field of the form. Every setter raises PropertyChanged
        /// unconditionally, even when the value is unchanged, and the outer view model listens to
        /// these notifications to recompute its visibilities. The model itself enforces just two
        /// rules: Name copies into PrintName, and NoOfBillSundry is clamped.
        /// </summary>
        public class BillSundryModel : ViewModelBase
        {
            private string _name;
            private string _printName;
            private string _alias;
            private string _type;
            private string _nature;
            private double _defaultValue;
            private string _percentOfAmount;
            private string _subTotalHeading;

            private bool _accountingInSale;
            private bool _adjustInSaleAmt;
            private string _specifySaleAcc;
            private string _specifyPartyAcc;
            private string _acHeadToPostSale1;
            private bool _adjustInPartyAmtSale;
            private string _specifyPurcAcc;
            private string _specifyPartyPurcAcc;
            private string _acHeadToPostSale2;
            private bool _postOverAboveSale;
            private bool _impactZeroTaxItemsSale;

            private bool _accountingInPurc;
            private bool _adjustInPurcAmt;
            private string _acHeadToPostPurc1;
            private bool _adjustInPartyAmtPurc;
            private string _acHeadToPostPurc2;
            private bool _postOverAbovePurc;
            private bool _impactZeroTaxItemsPurc;

            /// <summary>
            /// Initial basis and point of calculation use the same captions that getBasisNo2Str and
            /// getBasisOfNo2Str produce; the outer view model compares these strings literally.
            /// </summary>
            private string _basis = "Percentage";
            private string _basisOf = "Nett Bill amount";
            private bool _selectiveCalculation;
            private string _itemDescription;
            /// <summary>
            /// Starts at 1 because the setter never stores a value below 1.
            /// </summary>
            private int _noOfBillSundry = 1;
            private bool _noOfBillSundryToggle;

            private bool _costInSale;
            private bool _costInPurc;
            private bool _costInMatIssue;
            private bool _costInMatReceipt;
            private bool _costInStockTransfer;

            private string _invAccountingIn;
            private bool _affectAccounting;
            private string _invOtherSide;
            private string _invAcHeadToPost;
            private bool _invAdjustInParty;
            private string _invBasis;
            private string _invAcHeadToPost2;
            private bool _postOverAndAbove;

            /// <summary>
            /// Inclusion flags edited through the selective-calculation options popup. List amount,
            /// first discount and tax amount start included; the rest start excluded.
            /// </summary>
            private bool _includeListAmt = true;
            private bool _includeDiscAmt1 = true, _includeDiscAmt2, _includeDiscAmt3, _includeDiscAmt4, _includeDiscAmt5;
            private bool _includeMarkUpAmt1, _includeMarkUpAmt2, _includeMarkUpAmt3, _includeMarkUpAmt4, _includeMarkUpAmt5;
            private bool _includeTaxAmt = true, _includeMRPAmt, _includeSTAmt, _includeAddCessAmt;

            private bool _roundOff;
            private string _roundOffBasis;
            private string _nearestRounding;
            /// <summary>
            /// Selects which of the two codes sharing the "Other Bill Sundry" caption is saved,
            /// "Applied On" or "Amount".
            /// </summary>
            private string _billSundryToCalc = "Amount";

            /// <summary>
            /// Defaults are assigned through the properties, several repeating the field
            /// initialisers. The effective defaults are: percentage "100.00", sub-total heading
            /// "Total", and both accounting and amount adjustment switched on for sale and
            /// purchase, own amount and party amount alike.
            /// </summary>
            public BillSundryModel()
            {
                DefaultValue = 0;
                PercentOfAmount = "100.00";
                SubTotalHeading = "Total";
                AccountingInSale = true;
                AccountingInPurc = true;
                AdjustInSaleAmt = true;
                AdjustInPurcAmt = true;
                AdjustInPartyAmtSale = true;
                AdjustInPartyAmtPurc = true;
                IncludeListAmt = true;
                IncludeDiscAmt1 = true;
                IncludeTaxAmt = true;
            }

            /// <summary>
            /// Setting Name always overwrites PrintName with the same text. Code that needs a
            /// different print name must assign PrintName after Name, as loadFieldsFromDTO does.
            /// </summary>
            public string Name { get => _name; set { _name = value; PrintName = value; OnPropertyChanged(nameof(Name)); } }
            public string PrintName { get => _printName; set { _printName = value; OnPropertyChanged(nameof(PrintName)); } }
            public string Alias { get => _alias; set { _alias = value; OnPropertyChanged(nameof(Alias)); } }
            public string Type { get => _type; set { _type = value; OnPropertyChanged(nameof(Type)); } }
            public string Nature { get => _nature; set { _nature = value; OnPropertyChanged(nameof(Nature)); } }
            public double DefaultValue { get => _defaultValue; set { _defaultValue = value; OnPropertyChanged(nameof(DefaultValue)); } }
            public string PercentOfAmount { get => _percentOfAmount; set { _percentOfAmount = value; OnPropertyChanged(nameof(PercentOfAmount)); } }
            public string SubTotalHeading { get => _subTotalHeading; set { _subTotalHeading = value; OnPropertyChanged(nameof(SubTotalHeading)); } }

            public bool AccountingInSale { get => _accountingInSale; set { _accountingInSale = value; OnPropertyChanged(nameof(AccountingInSale)); } }
            public bool AdjustInSaleAmt { get => _adjustInSaleAmt; set { _adjustInSaleAmt = value; OnPropertyChanged(nameof(AdjustInSaleAmt)); } }
            public string SpecifyPartyAcc { get => _specifyPartyAcc; set { _specifyPartyAcc = value; OnPropertyChanged(nameof(SpecifyPartyAcc)); } }
            public string SpecifySaleAcc { get => _specifySaleAcc; set { _specifySaleAcc = value; OnPropertyChanged(nameof(SpecifySaleAcc)); } }
            public string SpecifyPartyPurcAcc { get => _specifyPartyPurcAcc; set { _specifyPartyPurcAcc = value; OnPropertyChanged(nameof(SpecifyPartyPurcAcc)); } }
            public string SpecifyPurcAcc { get => _specifyPurcAcc; set { _specifyPurcAcc = value; OnPropertyChanged(nameof(SpecifyPurcAcc)); } }
            public string AcHeadToPostSale1 { get => _acHeadToPostSale1; set { _acHeadToPostSale1 = value; OnPropertyChanged(nameof(AcHeadToPostSale1)); } }
            public bool AdjustInPartyAmtSale { get => _adjustInPartyAmtSale; set { _adjustInPartyAmtSale = value; OnPropertyChanged(nameof(AdjustInPartyAmtSale)); } }
            public string AcHeadToPostSale2 { get => _acHeadToPostSale2; set { _acHeadToPostSale2 = value; OnPropertyChanged(nameof(AcHeadToPostSale2)); } }
            public bool PostOverAboveSale { get => _postOverAboveSale; set { _postOverAboveSale = value; OnPropertyChanged(nameof(PostOverAboveSale)); } }
            public bool ImpactZeroTaxItemsSale { get => _impactZeroTaxItemsSale; set { _impactZeroTaxItemsSale = value; OnPropertyChanged(nameof(ImpactZeroTaxItemsSale)); } }

            public bool AccountingInPurc { get => _accountingInPurc; set { _accountingInPurc = value; OnPropertyChanged(nameof(AccountingInPurc)); } }
            public bool AdjustInPurcAmt { get => _adjustInPurcAmt; set { _adjustInPurcAmt = value; OnPropertyChanged(nameof(AdjustInPurcAmt)); } }
            public string AcHeadToPostPurc1 { get => _acHeadToPostPurc1; set { _acHeadToPostPurc1 = value; OnPropertyChanged(nameof(AcHeadToPostPurc1)); } }
            public bool AdjustInPartyAmtPurc { get => _adjustInPartyAmtPurc; set { _adjustInPartyAmtPurc = value; OnPropertyChanged(nameof(AdjustInPartyAmtPurc)); } }
            public string AcHeadToPostPurc2 { get => _acHeadToPostPurc2; set { _acHeadToPostPurc2 = value; OnPropertyChanged(nameof(AcHeadToPostPurc2)); } }
            public bool PostOverAbovePurc { get => _postOverAbovePurc; set { _postOverAbovePurc = value; OnPropertyChanged(nameof(PostOverAbovePurc)); } }
            public bool ImpactZeroTaxItemsPurc { get => _impactZeroTaxItemsPurc; set { _impactZeroTaxItemsPurc = value; OnPropertyChanged(nameof(ImpactZeroTaxItemsPurc)); } }

            public string Basis { get => _basis; set { _basis = value; OnPropertyChanged(nameof(Basis)); } }
            public string BasisOf { get => _basisOf; set { _basisOf = value; OnPropertyChanged(nameof(BasisOf)); } }
            public bool SelectiveCalculation { get => _selectiveCalculation; set { _selectiveCalculation = value; OnPropertyChanged(nameof(SelectiveCalculation)); } }
            public string ItemDescription { get => _itemDescription; set { _itemDescription = value; OnPropertyChanged(nameof(ItemDescription)); } }
            /// <summary>
            /// Clamps to the range 1 to 9: for example 0 or -3 becomes 1 and 12 becomes 9, so the
            /// stored count is never zero or above nine.
            /// </summary>
            public int NoOfBillSundry { get => _noOfBillSundry; set { _noOfBillSundry = value < 1 ? 1 : (value > 9 ? 9 : value); OnPropertyChanged(nameof(NoOfBillSundry)); } }
            public bool NoOfBillSundryToggle { get => _noOfBillSundryToggle; set { _noOfBillSundryToggle = value; OnPropertyChanged(nameof(NoOfBillSundryToggle)); } }

            public bool CostInSale { get => _costInSale; set { _costInSale = value; OnPropertyChanged(nameof(CostInSale)); } }
            public bool CostInPurc { get => _costInPurc; set { _costInPurc = value; OnPropertyChanged(nameof(CostInPurc)); } }
            public bool CostInMatIssue { get => _costInMatIssue; set { _costInMatIssue = value; OnPropertyChanged(nameof(CostInMatIssue)); } }
            public bool CostInMatReceipt { get => _costInMatReceipt; set { _costInMatReceipt = value; OnPropertyChanged(nameof(CostInMatReceipt)); } }
            public bool CostInStockTransfer { get => _costInStockTransfer; set { _costInStockTransfer = value; OnPropertyChanged(nameof(CostInStockTransfer)); } }

            public string InvAccountingIn { get => _invAccountingIn; set { _invAccountingIn = value; OnPropertyChanged(nameof(InvAccountingIn)); } }
            public bool AffectAccounting { get => _affectAccounting; set { _affectAccounting = value; OnPropertyChanged(nameof(AffectAccounting)); } }
            public string InvOtherSide { get => _invOtherSide; set { _invOtherSide = value; OnPropertyChanged(nameof(InvOtherSide)); } }
            public string InvAcHeadToPost { get => _invAcHeadToPost; set { _invAcHeadToPost = value; OnPropertyChanged(nameof(InvAcHeadToPost)); } }
            public bool InvAdjustInParty { get => _invAdjustInParty; set { _invAdjustInParty = value; OnPropertyChanged(nameof(InvAdjustInParty)); } }
            public string InvBasis { get => _invBasis; set { _invBasis = value; OnPropertyChanged(nameof(InvBasis)); } }
            public string InvAcHeadToPost2 { get => _invAcHeadToPost2; set { _invAcHeadToPost2 = value; OnPropertyChanged(nameof(InvAcHeadToPost2)); } }
            public bool PostOverAndAbove { get => _postOverAndAbove; set { _postOverAndAbove = value; OnPropertyChanged(nameof(PostOverAndAbove)); } }

            public bool RoundOff { get => _roundOff; set { _roundOff = value; OnPropertyChanged(nameof(RoundOff)); } }
            public string RoundOffBasis { get => _roundOffBasis; set { _roundOffBasis = value; OnPropertyChanged(nameof(RoundOffBasis)); } }
            public string NearestRounding { get => _nearestRounding; set { _nearestRounding = value; OnPropertyChanged(nameof(NearestRounding)); } }
            public string BillSundryToCalc { get => _billSundryToCalc; set { _billSundryToCalc = value; OnPropertyChanged(nameof(BillSundryToCalc)); } }

            public bool IncludeListAmt { get => _includeListAmt; set { _includeListAmt = value; OnPropertyChanged(nameof(IncludeListAmt)); } }
            public bool IncludeDiscAmt1 { get => _includeDiscAmt1; set { _includeDiscAmt1 = value; OnPropertyChanged(nameof(IncludeDiscAmt1)); } }
            public bool IncludeDiscAmt2 { get => _includeDiscAmt2; set { _includeDiscAmt2 = value; OnPropertyChanged(nameof(IncludeDiscAmt2)); } }
            public bool IncludeDiscAmt3 { get => _includeDiscAmt3; set { _includeDiscAmt3 = value; OnPropertyChanged(nameof(IncludeDiscAmt3)); } }
            public bool IncludeDiscAmt4 { get => _includeDiscAmt4; set { _includeDiscAmt4 = value; OnPropertyChanged(nameof(IncludeDiscAmt4)); } }
            public bool IncludeDiscAmt5 { get => _includeDiscAmt5; set { _includeDiscAmt5 = value; OnPropertyChanged(nameof(IncludeDiscAmt5)); } }
            public bool IncludeMarkUpAmt1 { get => _includeMarkUpAmt1; set { _includeMarkUpAmt1 = value; OnPropertyChanged(nameof(IncludeMarkUpAmt1)); } }
            public bool IncludeMarkUpAmt2 { get => _includeMarkUpAmt2; set { _includeMarkUpAmt2 = value; OnPropertyChanged(nameof(IncludeMarkUpAmt2)); } }
            public bool IncludeMarkUpAmt3 { get => _includeMarkUpAmt3; set { _includeMarkUpAmt3 = value; OnPropertyChanged(nameof(IncludeMarkUpAmt3)); } }
            public bool IncludeMarkUpAmt4 { get => _includeMarkUpAmt4; set { _includeMarkUpAmt4 = value; OnPropertyChanged(nameof(IncludeMarkUpAmt4)); } }
            public bool IncludeMarkUpAmt5 { get => _includeMarkUpAmt5; set { _includeMarkUpAmt5 = value; OnPropertyChanged(nameof(IncludeMarkUpAmt5)); } }
            public bool IncludeTaxAmt { get => _includeTaxAmt; set { _includeTaxAmt = value; OnPropertyChanged(nameof(IncludeTaxAmt)); } }
            public bool IncludeMRPAmt { get => _includeMRPAmt; set { _includeMRPAmt = value; OnPropertyChanged(nameof(IncludeMRPAmt)); } }
            public bool IncludeSTAmt { get => _includeSTAmt; set { _includeSTAmt = value; OnPropertyChanged(nameof(IncludeSTAmt)); } }
            public bool IncludeAddCessAmt { get => _includeAddCessAmt; set { _includeAddCessAmt = value; OnPropertyChanged(nameof(IncludeAddCessAmt)); } }
        }

        /// <summary>
        /// Checks that a name or alias does not clash with an existing master of this type.
        /// </summary>
        private readonly IMasterValidatorService _validatorService;
        /// <summary>
        /// Service used to load, create and modify the record, and to convert nature captions to
        /// and from their numeric codes.
        /// </summary>
        private readonly BSMastService bsMast;

        /// <summary>
        /// Open mode, compared against FormOpenType.CREATE and FormOpenType.MODIFY. It decides the
        /// title, whether a record is loaded, which service call saves, and which record actions
        /// are allowed.
        /// </summary>
        private int _mode;
        /// <summary>
        /// Name and alias the record had when loaded in modify mode. They are passed to the
        /// validator alongside the current values, used as the key for the modify call and rights
        /// checks, and used as the position for previous/next navigation.
        /// </summary>
        private string _oldAccName;
        private string _oldAlias;
        /// <summary>
        /// Re-entrancy guard: while it is set, further validation or result popups are skipped, so
        /// one user action cannot stack several dialogs.
        /// </summary>
        private bool _isShowingMessage;
        /// <summary>
        /// Once set after a successful modify, validateAccName, validateAlias and
        /// validatePercentOfAmount return true immediately.
        /// </summary>
        private bool _suppressValidation;
        /// <summary>
        /// Full ordered list of point-of-calculation captions. updateBasisOfOptions filters it per
        /// basis and restores all of it for Percentage.
        /// </summary>
        private List<string> _allBasisOfOptions;
        /// <summary>
        /// When true, updateBasisOfOptions rebuilds the option list but leaves BillSundry.BasisOf
        /// untouched.
        /// </summary>
        private bool _suppressBasisOfDefault;

        private BillSundryModel _billSundry;
        /// <summary>
        /// Replacing the model moves the change subscription from the old instance to the new one.
        /// A discarded model, for example after clearFields, then no longer drives the form's
        /// flags.
        /// </summary>
        public BillSundryModel BillSundry
        {
            get => _billSundry;
            set
            {
                if (_billSundry != null) _billSundry.PropertyChanged -= BillSundry_PropertyChanged;
                _billSundry = value;
                if (_billSundry != null) _billSundry.PropertyChanged += BillSundry_PropertyChanged;
                OnPropertyChanged(nameof(BillSundry));
            }
        }

        /// <summary>
        /// Central dispatcher from model field changes to the view-state updaters. One change can
        /// run several updaters. A Basis change rebuilds the point-of-calculation options and then
        /// recomputes selective calculation and MRP visibility. A Nature change reaches both the
        /// MRP row and the zero-tax rows.
        /// </summary>
        private void BillSundry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While a DTO is being loaded, each assignment would otherwise run partial updates
            // against half-filled data. For InvAccountingIn it would also run an inventory swap
            // that overwrites freshly loaded slots. loadFieldsFromDTO calls refreshAllFieldStates
            // once at the end instead.
            if (_isLoading) return;
            if (e.PropertyName == nameof(BillSundryModel.Basis)) updateBasisOfOptions();
            if (e.PropertyName == nameof(BillSundryModel.Basis) || e.PropertyName == nameof(BillSundryModel.BasisOf))
                updateSelectiveCalcEnabled();
            if (e.PropertyName == nameof(BillSundryModel.SelectiveCalculation)) updateSelectOptionsVisibility();
            // MRP over-and-above depends on basis, point of calculation, the exact percentage and
            // whether the nature is an MRP tax, so all four fields trigger it.
            if (e.PropertyName == nameof(BillSundryModel.Basis) || e.PropertyName == nameof(BillSundryModel.BasisOf)
                || e.PropertyName == nameof(BillSundryModel.PercentOfAmount)
                || e.PropertyName == nameof(BillSundryModel.Nature))
                updateMrpOverNAboveVisibility();
            if (e.PropertyName == nameof(BillSundryModel.AffectAccounting))
            {
                updateInvFieldsState();
                updateInvAccHeadVisibility();
            }
            // Every input read by updateAdjustFieldsState is listed here, so any of them changing
            // recomputes all sale and purchase account rows together.
            if (e.PropertyName == nameof(BillSundryModel.AdjustInSaleAmt) || e.PropertyName == nameof(BillSundryModel.AdjustInPartyAmtSale) ||
                e.PropertyName == nameof(BillSundryModel.AdjustInPurcAmt) || e.PropertyName == nameof(BillSundryModel.AdjustInPartyAmtPurc) ||
                e.PropertyName == nameof(BillSundryModel.SpecifySaleAcc) || e.PropertyName == nameof(BillSundryModel.SpecifyPartyAcc) ||
                e.PropertyName == nameof(BillSundryModel.SpecifyPurcAcc) || e.PropertyName == nameof(BillSundryModel.SpecifyPartyPurcAcc) ||
                e.PropertyName == nameof(BillSundryModel.AccountingInSale) || e.PropertyName == nameof(BillSundryModel.AccountingInPurc) ||
                e.PropertyName == nameof(BillSundryModel.Nature))
                updateAdjustFieldsState();
            if (e.PropertyName == nameof(BillSundryModel.NoOfBillSundry))
                updateConsolidateVisibility();
            // Switching the pure-inventory option saves the shared on-screen fields into the old
            // option's slot and loads the new option's slot.
            if (e.PropertyName == nameof(BillSundryModel.InvAccountingIn))
                handleInvAccountingInChanged();
            if (e.PropertyName == nameof(BillSundryModel.InvAdjustInParty))
                updateInvPartyAccVisibility();
            if (e.PropertyName == nameof(BillSundryModel.InvOtherSide))
                updateInvAccHeadVisibility();
            if (e.PropertyName == nameof(BillSundryModel.InvBasis))
                updateInvPartyAccHeadVisibility();
        }

        /// <summary>
        /// Rebuilds BasisOfOptions in place, so the bound collection instance stays the same.
        /// Absolute Amount and Per Main Qty. allow only Nett Bill amount and Item Description, and
        /// Percentage allows the full list. Any other basis, such as Per Alt. Qty. or Per Packaging
        /// Qty., leaves the list empty, which collapses the Basis Of row.
        /// </summary>
        private void updateBasisOfOptions()
        {
            // Captured before the list is edited, so the previous choice can be restored if the
            // new basis still allows it.
            var currentBasisOf = BillSundry.BasisOf;
            var validOptions = new List<string>();

            if (BillSundry.Basis == "Absolute Amount")
            {
                validOptions.Add("Nett Bill amount");
                validOptions.Add("Item Description");
            }
            else if (BillSundry.Basis == "Per Main Qty.")
            {
                validOptions.Add("Nett Bill amount");
                validOptions.Add("Item Description");
            }
            else if (BillSundry.Basis == "Percentage")
            {
                foreach (var opt in _allBasisOfOptions)
                    validOptions.Add(opt);
            }

            // Removes entries the new basis does not allow. Walking backwards keeps removals from
            // shifting indexes that are still to be visited.
            for (int i = BasisOfOptions.Count - 1; i >= 0; i--)
            {
                if (!validOptions.Contains(BasisOfOptions[i]))
                    BasisOfOptions.RemoveAt(i);
            }
            // Brings the remaining entries into the order of validOptions by moving existing ones
            // and inserting missing ones. Example: the list is [Nett Bill amount, Item
            // Description] and the basis goes back to Percentage. Position 0 already matches,
            // Items Basic Amt. is inserted at 1, then MRP, Taxable, Previous and Other at 2 to 5,
            // leaving Item Description at 6.
            for (int i = 0; i < validOptions.Count; i++)
            {
                if (i < BasisOfOptions.Count && BasisOfOptions[i] == validOptions[i])
                    continue;
                if (i < BasisOfOptions.Count && BasisOfOptions.Contains(validOptions[i]))
                    BasisOfOptions.Move(BasisOfOptions.IndexOf(validOptions[i]), i);
                else if (!BasisOfOptions.Contains(validOptions[i]))
                    BasisOfOptions.Insert(i, validOptions[i]);
            }

            // BasisOf is reassigned even when it is unchanged, which raises PropertyChanged and
            // reruns the BasisOf-dependent updaters. If the old choice is gone, the first allowed
            // option is picked. An empty list leaves BasisOf as it was.
            if (!_suppressBasisOfDefault)
            {
                if (!string.IsNullOrEmpty(currentBasisOf) && BasisOfOptions.Contains(currentBasisOf))
                {
                    BillSundry.BasisOf = currentBasisOf;
                }
                else if (BasisOfOptions.Count > 0)
                {
                    BillSundry.BasisOf = BasisOfOptions[0];
                }
            }

            updateBasisDependentVisibility();
        }

        /// <summary>
        /// Derives four row visibilities from Basis, BasisOf and the option count. It must run
        /// after BasisOfOptions is rebuilt, because the last flag reads that count.
        /// </summary>
        private void updateBasisDependentVisibility()
        {
            var basis = BillSundry.Basis;

            PercentOfAmountVisibility = (basis == "Percentage") ? Visibility.Visible : Visibility.Collapsed;
            // The Item Description row shows only when that point of calculation is chosen under
            // one of the three bases that offer it.
            ItemDescVisibility = (BillSundry.BasisOf == "Item Description" && (basis == "Absolute Amount" || basis == "Per Main Qty." || basis == "Percentage")) ? Visibility.Visible : Visibility.Collapsed;
            // The round-off row is hidden only for Absolute Amount.
            RoundOffRowVisibility = (basis != "Absolute Amount") ? Visibility.Visible : Visibility.Collapsed;
            BasisOfVisibility = BasisOfOptions.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private Visibility _itemDescVisibility;
        public Visibility ItemDescVisibility
        {
            get => _itemDescVisibility;
            set { _itemDescVisibility = value; OnPropertyChanged(nameof(ItemDescVisibility)); }
        }

        private Visibility _roundOffRowVisibility;
        public Visibility RoundOffRowVisibility
        {
            get => _roundOffRowVisibility;
            set { _roundOffRowVisibility = value; OnPropertyChanged(nameof(RoundOffRowVisibility)); }
        }

        private Visibility _percentOfAmountVisibility = Visibility.Collapsed;
        public Visibility PercentOfAmountVisibility
        {
            get => _percentOfAmountVisibility;
            set { _percentOfAmountVisibility = value; OnPropertyChanged(nameof(PercentOfAmountVisibility)); }
        }

        private Visibility _basisOfVisibility;
        public Visibility BasisOfVisibility
        {
            get => _basisOfVisibility;
            set { _basisOfVisibility = value; OnPropertyChanged(nameof(BasisOfVisibility)); }
        }

        private Visibility _consolidateVisibility = Visibility.Collapsed;
        public Visibility ConsolidateVisibility
        {
            get => _consolidateVisibility;
            set { _consolidateVisibility = value; OnPropertyChanged(nameof(ConsolidateVisibility)); }
        }

        /// <summary>
        /// Shows the previous- or other-bill-sundry inputs for their matching point of calculation,
        /// and hides the selective-calculation row in both cases. Dependent visibilities that read
        /// IsSelectiveCalcEnabled or BasisOf are refreshed at the end.
        /// </summary>
        private void updateSelectiveCalcEnabled()
        {
            var basisOf = BillSundry.BasisOf;
            bool isPreviousBS = basisOf == "Previous Bill Sundry(s) Amount";
            bool isOtherBS = basisOf == "Other Bill Sundry";

            PrevBillSundryVisibility = isPreviousBS ? Visibility.Visible : Visibility.Collapsed;
            OtherBillSundryVisibility = isOtherBS ? Visibility.Visible : Visibility.Collapsed;

            SelectiveCalcVisibility = (isPreviousBS || isOtherBS) ? Visibility.Collapsed : Visibility.Visible;

            // Enabled only for Percentage on Nett Bill amount or Items Basic Amt. For example,
            // Percentage on Taxable Amount leaves the row visible but disabled.
            IsSelectiveCalcEnabled = BillSundry.Basis == "Percentage" &&
                        (BillSundry.BasisOf == "Nett Bill amount" || BillSundry.BasisOf == "Items Basic Amt.");

            updateSelectOptionsVisibility();
            updateBasisDependentVisibility();
            updateConsolidateVisibility();
        }

        /// <summary>
        /// The options button shows only when selective calculation is both ticked and currently
        /// allowed. Changing the basis can therefore hide the button while the tick itself stays
        /// set.
        /// </summary>
        private void updateSelectOptionsVisibility()
        {
            SelectOptionsVisibility = BillSundry.SelectiveCalculation && IsSelectiveCalcEnabled
                ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The consolidation row appears for "Previous Bill Sundry(s) Amount" with a count above
        /// one. For example, a count of 2 shows it and the minimum of 1 hides it.
        /// </summary>
        private void updateConsolidateVisibility()
        {
            ConsolidateVisibility = (BillSundry.BasisOf == "Previous Bill Sundry(s) Amount" && BillSundry.NoOfBillSundry > 1)
                ? Visibility.Visible : Visibility.Collapsed;
        }

        private Visibility _prevBillSundryVisibility = Visibility.Collapsed;
        public Visibility PrevBillSundryVisibility
        {
            get => _prevBillSundryVisibility;
            set { _prevBillSundryVisibility = value; OnPropertyChanged(nameof(PrevBillSundryVisibility)); }
        }

        private Visibility _otherBillSundryVisibility = Visibility.Collapsed;
        public Visibility OtherBillSundryVisibility
        {
            get => _otherBillSundryVisibility;
            set { _otherBillSundryVisibility = value; OnPropertyChanged(nameof(OtherBillSundryVisibility)); }
        }

        private Visibility _selectiveCalcVisibility = Visibility.Collapsed;
        public Visibility SelectiveCalcVisibility
        {
            get => _selectiveCalcVisibility;
            set { _selectiveCalcVisibility = value; OnPropertyChanged(nameof(SelectiveCalcVisibility)); }
        }

        private Visibility _selectOptionsVisibility = Visibility.Collapsed;
        public Visibility SelectOptionsVisibility
        {
            get => _selectOptionsVisibility;
            set { _selectOptionsVisibility = value; OnPropertyChanged(nameof(SelectOptionsVisibility)); }
        }

        private bool _isSelectiveCalcEnabled;
        public bool IsSelectiveCalcEnabled
        {
            get => _isSelectiveCalcEnabled;
            set { _isSelectiveCalcEnabled = value; OnPropertyChanged(nameof(IsSelectiveCalcEnabled)); }
        }

        private bool _isSaleFieldsEnabled = true;
        public bool IsSaleFieldsEnabled
        {
            get => _isSaleFieldsEnabled;
            set { _isSaleFieldsEnabled = value; OnPropertyChanged(nameof(IsSaleFieldsEnabled)); }
        }

        private Visibility _saleFieldsVisibility = Visibility.Collapsed;
        public Visibility SaleFieldsVisibility
        {
            get => _saleFieldsVisibility;
            set { _saleFieldsVisibility = value; OnPropertyChanged(nameof(SaleFieldsVisibility)); }
        }

        private bool _isPurcFieldsEnabled = true;
        public bool IsPurcFieldsEnabled
        {
            get => _isPurcFieldsEnabled;
            set { _isPurcFieldsEnabled = value; OnPropertyChanged(nameof(IsPurcFieldsEnabled)); }
        }

        private Visibility _purcFieldsVisibility = Visibility.Collapsed;
        public Visibility PurcFieldsVisibility
        {
            get => _purcFieldsVisibility;
            set { _purcFieldsVisibility = value; OnPropertyChanged(nameof(PurcFieldsVisibility)); }
        }

        /// <summary>
        /// Wrapper over the model flag, so a change made through the view model also refreshes the
        /// sale section. Code that sets BillSundry.AccountingInSale directly raises this property's
        /// change itself, as loadFieldsFromDTO and clearFields do.
        /// </summary>
        public bool AccountingInSale
        {
            get => BillSundry.AccountingInSale;
            set { BillSundry.AccountingInSale = value; OnPropertyChanged(nameof(AccountingInSale)); updateSaleFieldsState(); }
        }

        public bool AccountingInPurc
        {
            get => BillSundry.AccountingInPurc;
            set { BillSundry.AccountingInPurc = value; OnPropertyChanged(nameof(AccountingInPurc)); updatePurcFieldsState(); }
        }

        /// <summary>
        /// The section flags follow the accounting toggle. The adjust-field visibilities are then
        /// recomputed, because the post-over and zero-tax rows also read it.
        /// </summary>
        private void updateSaleFieldsState()
        {
            IsSaleFieldsEnabled = AccountingInSale;
            SaleFieldsVisibility = AccountingInSale ? Visibility.Visible : Visibility.Collapsed;
            updateAdjustFieldsState();
        }

        private void updatePurcFieldsState()
        {
            IsPurcFieldsEnabled = AccountingInPurc;
            PurcFieldsVisibility = AccountingInPurc ? Visibility.Visible : Visibility.Collapsed;
            updateAdjustFieldsState();
        }

        private Visibility _invFieldsVisibility = Visibility.Collapsed;
        public Visibility InvFieldsVisibility
        {
            get => _invFieldsVisibility;
            set { _invFieldsVisibility = value; OnPropertyChanged(nameof(InvFieldsVisibility)); }
        }

        private Visibility _pureInventorySectionVisibility = Visibility.Collapsed;
        public Visibility PureInventorySectionVisibility
        {
            get => _pureInventorySectionVisibility;
            set { _pureInventorySectionVisibility = value; OnPropertyChanged(nameof(PureInventorySectionVisibility)); }
        }

        private bool _materialIssueEnabled = true;
        public bool MaterialIssueEnabled
        {
            get => _materialIssueEnabled;
            set { _materialIssueEnabled = value; OnPropertyChanged(nameof(MaterialIssueEnabled)); }
        }

        private bool _materialReceiptEnabled = true;
        public bool MaterialReceiptEnabled
        {
            get => _materialReceiptEnabled;
            set { _materialReceiptEnabled = value; OnPropertyChanged(nameof(MaterialReceiptEnabled)); }
        }

        private bool _stockTransferEnabled = true;
        public bool StockTransferEnabled
        {
            get => _stockTransferEnabled;
            set { _stockTransferEnabled = value; OnPropertyChanged(nameof(StockTransferEnabled)); }
        }

        /// <summary>
        /// Slot index whose values are currently shown in the shared inventory fields: 0 Material
        /// Issue, 1 Material Receipt, 2 Stock Transfer.
        /// </summary>
        private int _currentInvOptionIndex;
        /// <summary>
        /// Set while slots are being loaded or the option is being reset, so an InvAccountingIn
        /// change raised meanwhile does not trigger a save-and-load swap.
        /// </summary>
        private bool _suppressInvSwap;

        /// <summary>
        /// Parallel per-option storage for the pure-inventory fields, indexed by the same 0/1/2
        /// slots. The selected slot's values are copied into the model for display and copied back
        /// before validation and saving. The two string choices start as "Specify Acc. Here".
        /// </summary>
        private bool[] _invAffectAcc = new bool[3];
        private string[] _invOtherSide = { "Specify Acc. Here", "Specify Acc. Here", "Specify Acc. Here" };
        private string[] _invAccName = new string[3];
        private bool[] _invAdjustInParty = new bool[3];
        private string[] _invBasis = { "Specify Acc. Here", "Specify Acc. Here", "Specify Acc. Here" };
        private string[] _invPartyAccName = new string[3];
        private bool[] _invPostOverAbove = new bool[3];

        /// <summary>
        /// Other bill sundries this one is calculated from. The single name is kept as the first
        /// entry of the collection and both are written to the DTO.
        /// </summary>
        private string _otherBSName = "";
        private List<string> _otherBSNameCol = new List<string>();

        private void updateInvFieldsState()
        {
            InvFieldsVisibility = BillSundry.AffectAccounting
                ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Enables the three inventory options from company settings and shows the section if any
        /// is on. The option list is built in the fixed order Issue, Receipt, Transfer, but list
        /// position is not the slot index. With only receipt and transfer enabled, the list is
        /// [Material Receipt, Stock Transfer] and receipt still maps to slot 1.
        /// </summary>
        private void initializePureInventorySection()
        {
            MaterialIssueEnabled = CompSettings.AccountingInMatIssue;
            MaterialReceiptEnabled = CompSettings.AccountingInMatRcpt;
            StockTransferEnabled = CompSettings.AccountingInStkTransfer;

            bool anyEnabled = MaterialIssueEnabled || MaterialReceiptEnabled || StockTransferEnabled;
            PureInventorySectionVisibility = anyEnabled ? Visibility.Visible : Visibility.Collapsed;

            var enabledOptions = new List<string>();
            if (MaterialIssueEnabled) enabledOptions.Add("Material Issue");
            if (MaterialReceiptEnabled) enabledOptions.Add("Material Receipt");
            if (StockTransferEnabled) enabledOptions.Add("Stock Transfer");

            InvAccountingOptions = new ObservableCollection<string>(enabledOptions);
            OnPropertyChanged(nameof(InvAccountingOptions));

            // A default is chosen only when none is set. The assignment goes through
            // BillSundry_PropertyChanged, which saves the model's current inventory fields into
            // slot 0 and loads the chosen option's slot.
            if (enabledOptions.Count > 0 && string.IsNullOrEmpty(BillSundry.InvAccountingIn))
                BillSundry.InvAccountingIn = enabledOptions[0];
        }

        private Visibility _specifySaleAccVisibility = Visibility.Collapsed;
        public Visibility SpecifySaleAccVisibility
        {
            get => _specifySaleAccVisibility;
            set { _specifySaleAccVisibility = value; OnPropertyChanged(nameof(SpecifySaleAccVisibility)); }
        }

        private Visibility _saleAcc1Visibility = Visibility.Collapsed;
        public Visibility SaleAcc1Visibility
        {
            get => _saleAcc1Visibility;
            set { _saleAcc1Visibility = value; OnPropertyChanged(nameof(SaleAcc1Visibility)); }
        }

        private Visibility _specifyPartyAccVisibility = Visibility.Collapsed;
        public Visibility SpecifyPartyAccVisibility
        {
            get => _specifyPartyAccVisibility;
            set { _specifyPartyAccVisibility = value; OnPropertyChanged(nameof(SpecifyPartyAccVisibility)); }
        }

        private Visibility _partyAcc1Visibility = Visibility.Collapsed;
        public Visibility PartyAcc1Visibility
        {
            get => _partyAcc1Visibility;
            set { _partyAcc1Visibility = value; OnPropertyChanged(nameof(PartyAcc1Visibility)); }
        }

        private Visibility _specifyPurcAccVisibility = Visibility.Collapsed;
        public Visibility SpecifyPurcAccVisibility
        {
            get => _specifyPurcAccVisibility;
            set { _specifyPurcAccVisibility = value; OnPropertyChanged(nameof(SpecifyPurcAccVisibility)); }
        }

        private Visibility _purcAcc1Visibility = Visibility.Collapsed;
        public Visibility PurcAcc1Visibility
        {
            get => _purcAcc1Visibility;
            set { _purcAcc1Visibility = value; OnPropertyChanged(nameof(PurcAcc1Visibility)); }
        }

        private Visibility _specifyPartyPurcAccVisibility = Visibility.Collapsed;
        public Visibility SpecifyPartyPurcAccVisibility
        {
            get => _specifyPartyPurcAccVisibility;
            set { _specifyPartyPurcAccVisibility = value; OnPropertyChanged(nameof(SpecifyPartyPurcAccVisibility)); }
        }

        private Visibility _purcAcc2Visibility = Visibility.Collapsed;
        public Visibility PurcAcc2Visibility
        {
            get => _purcAcc2Visibility;
            set { _purcAcc2Visibility = value; OnPropertyChanged(nameof(PurcAcc2Visibility)); }
        }

        private Visibility _postOverSaleVisibility = Visibility.Collapsed;
        public Visibility PostOverSaleVisibility
        {
            get => _postOverSaleVisibility;
            set { _postOverSaleVisibility = value; OnPropertyChanged(nameof(PostOverSaleVisibility)); }
        }

        private Visibility _postOverPurcVisibility = Visibility.Collapsed;
        public Visibility PostOverPurcVisibility
        {
            get => _postOverPurcVisibility;
            set { _postOverPurcVisibility = value; OnPropertyChanged(nameof(PostOverPurcVisibility)); }
        }

        private Visibility _impactZeroTaxSaleVisibility = Visibility.Collapsed;
        public Visibility ImpactZeroTaxSaleVisibility
        {
            get => _impactZeroTaxSaleVisibility;
            set { _impactZeroTaxSaleVisibility = value; OnPropertyChanged(nameof(ImpactZeroTaxSaleVisibility)); }
        }

        private Visibility _impactZeroTaxPurcVisibility = Visibility.Collapsed;
        public Visibility ImpactZeroTaxPurcVisibility
        {
            get => _impactZeroTaxPurcVisibility;
            set { _impactZeroTaxPurcVisibility = value; OnPropertyChanged(nameof(ImpactZeroTaxPurcVisibility)); }
        }

        /// <summary>
        /// Recomputes every sale and purchase account row. An account-choice row shows when that
        /// amount is not adjusted. Its account-name row additionally needs the choice to be
        /// "Specify Acc. Here". These rows do not read the accounting toggles; the post-over and
        /// zero-tax rows do.
        /// </summary>
        private void updateAdjustFieldsState()
        {
            SpecifySaleAccVisibility = BillSundry.AdjustInSaleAmt ? Visibility.Collapsed : Visibility.Visible;
            SaleAcc1Visibility = !BillSundry.AdjustInSaleAmt && BillSundry.SpecifySaleAcc == "Specify Acc. Here" ? Visibility.Visible : Visibility.Collapsed;
            SpecifyPartyAccVisibility = BillSundry.AdjustInPartyAmtSale ? Visibility.Collapsed : Visibility.Visible;
            PartyAcc1Visibility = !BillSundry.AdjustInPartyAmtSale && BillSundry.SpecifyPartyAcc == "Specify Acc. Here" ? Visibility.Visible : Visibility.Collapsed;

            SpecifyPurcAccVisibility = BillSundry.AdjustInPurcAmt ? Visibility.Collapsed : Visibility.Visible;
            PurcAcc1Visibility = !BillSundry.AdjustInPurcAmt && BillSundry.SpecifyPurcAcc == "Specify Acc. Here" ? Visibility.Visible : Visibility.Collapsed;
            SpecifyPartyPurcAccVisibility = BillSundry.AdjustInPartyAmtPurc ? Visibility.Collapsed : Visibility.Visible;
            PurcAcc2Visibility = !BillSundry.AdjustInPartyAmtPurc && BillSundry.SpecifyPartyPurcAcc == "Specify Acc. Here" ? Visibility.Visible : Visibility.Collapsed;

            // Post over-and-above needs accounting on, the own amount not adjusted, and the party
            // amount adjusted.
            PostOverSaleVisibility = AccountingInSale && !BillSundry.AdjustInSaleAmt && BillSundry.AdjustInPartyAmtSale ? Visibility.Visible : Visibility.Collapsed;
            PostOverPurcVisibility = AccountingInPurc && !BillSundry.AdjustInPurcAmt && BillSundry.AdjustInPartyAmtPurc ? Visibility.Visible : Visibility.Collapsed;

            // The nature caption becomes a numeric code through the service. Only the three codes
            // listed count toward zero-tax impact, and only under the company GST setting.
            int nature = bsMast.BSNatureStr2No(BillSundry.Nature);
            bool isGstNature = nature == 0 || nature == 31 || nature == 93;
            bool isImpactZeroTaxApplicable = CompSettings.ApplicableGSTIndia && isGstNature;

            ImpactZeroTaxSaleVisibility = (AccountingInSale && !BillSundry.AdjustInSaleAmt && isImpactZeroTaxApplicable) ? Visibility.Visible : Visibility.Collapsed;
            ImpactZeroTaxPurcVisibility = (AccountingInPurc && !BillSundry.AdjustInPurcAmt && isImpactZeroTaxApplicable) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Dropdown sources filled by initializeDropdownOptions. BasisOfOptions is later edited in
        /// place, and InvAccountingOptions is replaced by initializePureInventorySection.
        /// </summary>
        public ObservableCollection<string> TypeOptions { get; set; }
        public ObservableCollection<string> NatureOptions { get; set; }
        public ObservableCollection<string> AdjustAmountOptions { get; set; }
        public ObservableCollection<string> BasisOptions { get; set; }
        public ObservableCollection<string> BasisOfOptions { get; set; }
        public ObservableCollection<string> RoundOffBasisOptions { get; set; }
        public ObservableCollection<string> InvAccountingOptions { get; set; }
        public ObservableCollection<string> BillSundryToCalcOptions { get; set; }

        public ObservableCollection<string> InvOtherSideOptions { get; set; }
        public ObservableCollection<string> InvBasisOptions { get; set; }

        private int _bsCode;
        /// <summary>
        /// Set in modify mode while loading, when the record already has transactions. It locks the
        /// type and calculation frame and is passed to the other-bill-sundry picker with a refusal
        /// message.
        /// </summary>
        private bool _tranExist;

        /// <summary>
        /// Both locks follow the same flag; their change is raised by hand after loading because
        /// they are computed.
        /// </summary>
        public bool IsBSTypeEditable => !_tranExist;
        public bool IsCalculationFrameEditable => !_tranExist;

        private Visibility _invAccHeadVisibility = Visibility.Collapsed;
        public Visibility InvAccHeadVisibility
        {
            get => _invAccHeadVisibility;
            set { _invAccHeadVisibility = value; OnPropertyChanged(nameof(InvAccHeadVisibility)); }
        }

        private Visibility _invPartyAccVisibility = Visibility.Collapsed;
        public Visibility InvPartyAccVisibility
        {
            get => _invPartyAccVisibility;
            set { _invPartyAccVisibility = value; OnPropertyChanged(nameof(InvPartyAccVisibility)); }
        }

        /// <summary>
        /// The account-head row appears only when inventory accounting is on and the account is not
        /// left to the voucher.
        /// </summary>
        private void updateInvAccHeadVisibility()
        {
            InvAccHeadVisibility = (BillSundry.AffectAccounting && BillSundry.InvOtherSide != "Specify Acc. in Voucher")
                ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The party account row is the inverse of the adjust-in-party tick.
        /// </summary>
        private void updateInvPartyAccVisibility()
        {
            InvPartyAccVisibility = BillSundry.InvAdjustInParty
                ? Visibility.Collapsed : Visibility.Visible;
        }

        private Visibility _invPartyAccHeadVisibility = Visibility.Collapsed;
        public Visibility InvPartyAccHeadVisibility
        {
            get => _invPartyAccHeadVisibility;
            set { _invPartyAccHeadVisibility = value; OnPropertyChanged(nameof(InvPartyAccHeadVisibility)); }
        }

        private void updateInvPartyAccHeadVisibility()
        {
            InvPartyAccHeadVisibility = (BillSundry.InvBasis == "Specify Acc. in Voucher")
                ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Maps an option caption to its storage slot. Any unknown or null caption falls back to
        /// slot 0, the Material Issue slot.
        /// </summary>
        private int getInvOptionIndex(string option)
        {
            switch (option)
            {
                case "Material Receipt": return 1;
                case "Stock Transfer": return 2;
                default: return 0;
            }
        }

        /// <summary>
        /// Inverse of getInvOptionIndex; any index other than 1 or 2 gives "Material Issue".
        /// </summary>
        private string getInvOptionName(int index)
        {
            switch (index)
            {
                case 1: return "Material Receipt";
                case 2: return "Stock Transfer";
                default: return "Material Issue";
            }
        }

        /// <summary>
        /// Copies the shared inventory fields into the slot of the option being displayed. It must
        /// run before the selection moves and before anything reads the arrays, or edits made on
        /// screen for that option are lost.
        /// </summary>
        private void saveCurrentInvState()
        {
            _invAffectAcc[_currentInvOptionIndex] = BillSundry.AffectAccounting;
            _invOtherSide[_currentInvOptionIndex] = BillSundry.InvOtherSide;
            _invAccName[_currentInvOptionIndex] = BillSundry.InvAcHeadToPost;
            _invAdjustInParty[_currentInvOptionIndex] = BillSundry.InvAdjustInParty;
            _invBasis[_currentInvOptionIndex] = BillSundry.InvBasis;
            _invPartyAccName[_currentInvOptionIndex] = BillSundry.InvAcHeadToPost2;
            _invPostOverAbove[_currentInvOptionIndex] = BillSundry.PostOverAndAbove;
        }

        /// <summary>
        /// Makes index the current slot and copies its stored values into the model. The inventory
        /// visibilities are refreshed explicitly, because during loading the change handler is off
        /// and would not do it.
        /// </summary>
        private void loadInvState(int index)
        {
            _suppressInvSwap = true;
            _currentInvOptionIndex = index;
            BillSundry.AffectAccounting = _invAffectAcc[index];
            BillSundry.InvOtherSide = _invOtherSide[index];
            BillSundry.InvAcHeadToPost = _invAccName[index];
            BillSundry.InvAdjustInParty = _invAdjustInParty[index];
            BillSundry.InvBasis = _invBasis[index];
            BillSundry.InvAcHeadToPost2 = _invPartyAccName[index];
            BillSundry.PostOverAndAbove = _invPostOverAbove[index];
            _suppressInvSwap = false;
            updateInvFieldsState();
            updateInvAccHeadVisibility();
            updateInvPartyAccVisibility();
            updateInvPartyAccHeadVisibility();
        }

        /// <summary>
        /// Order matters here: saving uses the old _currentInvOptionIndex, and loadInvState then
        /// moves it. Example: while Material Issue (slot 0) is shown, choosing Stock Transfer saves
        /// the fields into slot 0 and loads slot 2.
        /// </summary>
        private void handleInvAccountingInChanged()
        {
            if (_suppressInvSwap) return;
            saveCurrentInvState();
            loadInvState(getInvOptionIndex(BillSundry.InvAccountingIn));
        }

        /// <summary>
        /// Setting IsPopupOpen to false is also what ends showMasterSeriesGroup's wait frame.
        /// </summary>
        public bool IsPopupOpen { get => _isPopupOpen; set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); } }
        public object CurrentPopupPage { get => _currentPopupPage; set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); } }

        /// <summary>
        /// Closes whichever popup is open. For the bill-sundry picker it only detaches the close
        /// handler. Any other popup, such as the master-series page, is simply closed.
        /// </summary>
        public void ClosePopup()
        {
            if (_currentSelectMastPage != null)
            {
                if (_currentSelectMastPage.ViewModel != null)
                    _currentSelectMastPage.ViewModel.RequestClose -= onSelectMastPopupClosed;
                _currentSelectMastPage = null;
                IsPopupOpen = false;
                CurrentPopupPage = null;
                return;
            }

            // The selective-calculation page is read back first: it writes into a throwaway DTO,
            // and its fifteen include flags are copied into the model.
            if (_currentBSMastChsPage != null)
            {
                var dto = new BSMastDTO();
                _currentBSMastChsPage.WriteToDTO(dto);
                BillSundry.IncludeListAmt = dto.IncludeListAmt;
                BillSundry.IncludeDiscAmt1 = dto.IncludeDiscAmt1;
                BillSundry.IncludeDiscAmt2 = dto.IncludeDiscAmt2;
                BillSundry.IncludeDiscAmt3 = dto.IncludeDiscAmt3;
                BillSundry.IncludeDiscAmt4 = dto.IncludeDiscAmt4;
                BillSundry.IncludeDiscAmt5 = dto.IncludeDiscAmt5;
                BillSundry.IncludeMarkUpAmt1 = dto.IncludeMarkUpAmt1;
                BillSundry.IncludeMarkUpAmt2 = dto.IncludeMarkUpAmt2;
                BillSundry.IncludeMarkUpAmt3 = dto.IncludeMarkUpAmt3;
                BillSundry.IncludeMarkUpAmt4 = dto.IncludeMarkUpAmt4;
                BillSundry.IncludeMarkUpAmt5 = dto.IncludeMarkUpAmt5;
                BillSundry.IncludeTaxAmt = dto.IncludeTaxAmt;
                BillSundry.IncludeMRPAmt = dto.IncludeMRPAmt;
                BillSundry.IncludeSTAmt = dto.IncludeSTAmt;
                BillSundry.IncludeAddCessAmt = dto.IncludeAddCessAmt;
                _currentBSMastChsPage = null;
            }
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        private string _masterSeriesGroupCol = "";
        public string MasterSeriesGroupCol
        {
            get => _masterSeriesGroupCol;
            set { _masterSeriesGroupCol = value; OnPropertyChanged(nameof(MasterSeriesGroupCol)); }
        }

        /// <summary>
        /// Handles master-series group tagging before saving and returns true to proceed. Tagging
        /// is skipped, returning true, when it is off in settings, off for this master type, when a
        /// lookup or page creation throws, or when the user already has a group. Otherwise the
        /// tagging page opens and the method blocks until it closes, returning true only if the
        /// page reports a save.
        /// </summary>
        private bool showMasterSeriesGroup()
        {
            bool isConfirmed = false;

            if (!CompSettings.EnableMasterSeriesGroup)
                return true;

            try
            {
                // Any failure in this lookup is treated as tagging not required, so the save
                // continues.
                if (!BusyObj.os.IfMasterSeriesTaggingEnableInMasterType((short)MastTag.BILLSUNDRY))
                    return true;
            }
            catch { return true; }

            long existingGroupCode = 0;
            try
            {
                existingGroupCode = BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
            }
            catch { existingGroupCode = 0; }

            // A non-zero code means the user's own group applies, so no page is shown. In create
            // mode that group's name is shown on the form.
            if (existingGroupCode != 0)
            {
                if (_mode == FormOpenType.CREATE)
                {
                    string existingGroupName = MasterHelper.masterCode2NameIfExist(existingGroupCode);
                    if (!string.IsNullOrWhiteSpace(existingGroupName))
                        MasterSeriesGroupCol = existingGroupName;
                }
                return true;
            }
            FrmTagMasterSeries page;
            try { page = new FrmTagMasterSeries(3); }
            catch (Exception) { return true; }

            var pageVm = page.DataContext as FrmTagMasterSeriesViewModel;
            if (pageVm == null) return true;

            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            page.reloadGridFromViewModel();

            // Nested message loop: PushFrame returns once Continue is set false. The handler below
            // does that when IsPopupOpen turns false, so this method can hand the page's result
            // synchronously to saveBillSundry while the UI keeps processing input.
            var waitFrame = new DispatcherFrame();

            PropertyChangedEventHandler propHandler = (s, ev) =>
            {
                if (ev.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                    waitFrame.Continue = false;
            };
            this.PropertyChanged += propHandler;

            // The edited group list is copied back only on save. ClosePopup then clears
            // IsPopupOpen, which ends the wait frame.
            EventHandler<TagMasterSeriesResultEventArgs> closeHandler = (s, e) =>
            {
                if (e.IsSaved)
                {
                    MasterSeriesGroupCol = pageVm.getAccCatCol();
                    isConfirmed = true;
                }
                ClosePopup();
            };
            pageVm.RequestClose += closeHandler;

            CurrentPopupPage = page;
            IsPopupOpen = true;
            try
            {
                Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                // Detached in finally so this handler cannot end a frame for a later popup.
                this.PropertyChanged -= propHandler;
            }

            return isConfirmed;
        }

        private bool _isPopupOpen;
        private object _currentPopupPage;

        /// <summary>
        /// Callback captured at construction. After a create it receives the new name, and a true
        /// result sends the form back instead of clearing it for another entry.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();
        private string _modifyName = "";

        public RelayCommand SaveCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand ToggleAffectCostCommand { get; set; }
        public ICommand ToggleAccountingInventoryCommand { get; set; }
        public ICommand SelectBillSundryCommand { get; set; }
        public ICommand SelectOptionsCommand { get; set; }

        private string titleText;

        /// <summary>
        /// Captions for the MRP inclusion choice; the choice itself is stored as a bool.
        /// </summary>
        public ObservableCollection<string> MrpOverNAboveOptions { get; } = new ObservableCollection<string> { "Inclusive", "Over And Above" };

        private bool _mrpOverNAbove = true;
        /// <summary>
        /// Any value other than "Inclusive" means over-and-above, with case and surrounding spaces
        /// ignored; null also counts. A change is raised only when the flag actually flips.
        /// </summary>
        public string MrpOverNAboveText
        {
            get => _mrpOverNAbove ? "Over And Above" : "Inclusive";
            set
            {
                bool isOver = !string.Equals(value?.Trim(), "Inclusive", StringComparison.OrdinalIgnoreCase);
                if (_mrpOverNAbove != isOver)
                {
                    _mrpOverNAbove = isOver;
                    OnPropertyChanged(nameof(MrpOverNAboveText));
                }
            }
        }

        private Visibility _mrpOverNAboveVisibility = Visibility.Collapsed;
        public Visibility MrpOverNAboveVisibility
        {
            get => _mrpOverNAboveVisibility;
            set { _mrpOverNAboveVisibility = value; OnPropertyChanged(nameof(MrpOverNAboveVisibility)); }
        }

        /// <summary>
        /// The over-and-above choice shows only for Percentage on "Total MRP of Items" at exactly
        /// 100 percent, with an MRP tax nature.
        /// </summary>
        private void updateMrpOverNAboveVisibility()
        {
            bool basisIsPercentage = BillSundry.Basis == "Percentage";
            bool basisOfIsMrp = BillSundry.BasisOf == "Total MRP of Items";
            // Parsed from text with a small tolerance: "100.00" qualifies, while "99.50" or
            // unparsable text hides the row.
            bool percentIs100 = double.TryParse(BillSundry.PercentOfAmount, out double pct) && Math.Abs(pct - 100.0) < 0.0001;
            MrpOverNAboveVisibility = (basisIsPercentage && basisOfIsMrp && percentIs100 && isMrpTaxNature())
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Which nature codes count as MRP tax depends on the company GST setting; the two sets of
        /// codes do not overlap.
        /// </summary>
        private bool isMrpTaxNature()
        {
            int nature = bsMast.BSNatureStr2No(BillSundry.Nature);
            if (CompSettings.ApplicableGSTIndia)
                return nature == 52
                    || nature == 51
                    || nature == 53
                    || nature == 54
                    || nature == 55;
            return nature == 1
                || nature == 2
                || nature == 3;
        }

        /// <summary>
        /// Builds the services and a fresh model, fills the dropdowns and the inventory section,
        /// then either loads the named record (modify) or computes the initial flags for a blank
        /// form.
        /// </summary>
        public BSMastViewModel(int mode, String billSundryName = "")
        {
            _mode = mode;
            _modifyName = billSundryName;
            bsMast = new BSMastService();
            _validatorService = new MasterValidatorService();

            BillSundry = new BillSundryModel();

            // Dropdowns must exist before either path below, because updateBasisOfOptions and the
            // loading code read them.
            initializeDropdownOptions();
            initializePureInventorySection();

            TitleText = (_mode == FormOpenType.CREATE) ? "Create Bill Sundry" : "Modify Bill Sundry";
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel{ TitleText = TitleText, UsedForListing = false, StarSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"), BackCommandSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"), SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"), BackCommand=new RelayCommand(backCmdExectute)}
            };

            SaveCommand = new RelayCommand(saveBillSundry, canSave);
            ToggleAffectCostCommand = new RelayCommand(toggleAffectCost);
            ToggleAccountingInventoryCommand = new RelayCommand(toggleAccountingInventory);
            SelectOptionsCommand = new RelayCommand(selectOptions);
            SelectBillSundryCommand = new RelayCommand(selectBillSundry);

            // In modify mode, refreshAllFieldStates runs at the end of loading instead of here.
            if (_mode == FormOpenType.MODIFY)
                loadFieldsFromDTO(_modifyName);
            else
                refreshAllFieldStates();

        }

        /// <summary>
        /// Recomputes every derived flag from the model in dependency order. It is used for a new
        /// form, after loading and after clearing, where per-field change handling did not run.
        /// </summary>
        private void refreshAllFieldStates()
        {
            updateBasisOfOptions();
            updateSelectiveCalcEnabled();
            updateMrpOverNAboveVisibility();
            // Raised because _mrpOverNAbove can change without a notification, for example when
            // loading.
            OnPropertyChanged(nameof(MrpOverNAboveText));
            updateSaleFieldsState();
            updatePurcFieldsState();
            updateInvFieldsState();
            updateInvAccHeadVisibility();
            updateInvPartyAccVisibility();
            updateInvPartyAccHeadVisibility();
            updateConsolidateVisibility();
        }

        /// <summary>
        /// Fills the form from a DTO. Change handling is switched off while fields are assigned,
        /// and all flags are rebuilt at the end. In modify mode it also records the code, old name
        /// and alias, checks for transactions and shows blocked status. It is public so copyRec can
        /// preload a new create-mode form.
        /// </summary>
        public void loadFieldsFromDTO(BSMastDTO dto)
        {
            // Runs before the null check; with a null dto, the label helper receives null approval
            // details.
            updateUserDetailsLabel(dto);

            if (dto == null) return;
            _isLoading = true;

            if (_mode == FormOpenType.MODIFY)
            {
                _bsCode = dto.tmpCode;
                string txnTables = "";
                var masterService = new MasterService();
                // Existing transactions lock the type and calculation frame through the two
                // computed properties raised below.
                _tranExist = masterService.isTranExistForMaster(_bsCode, (int)MastTag.BILLSUNDRY, ref txnTables);

                OnPropertyChanged(nameof(IsBSTypeEditable));
                OnPropertyChanged(nameof(IsCalculationFrameEditable));

                // Kept so the validator and the modify call refer to the stored name, even after
                // the user edits it.
                _oldAccName = dto.Name;
                _oldAlias = dto.Alias;
            }

            // A null group is stored as empty text.
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";

            BillSundry.Name = dto.Name;
            BillSundry.PrintName = dto.PrintName;
            BillSundry.Alias = dto.Alias;

            BillSundry.Type = getBSTypeNo2Str(dto.Type);
            BillSundry.Nature = bsMast.BSNatureNo2Str(dto.BSNatureInt);
            BillSundry.DefaultValue = dto.DefaultValue;
            BillSundry.SubTotalHeading = dto.SubTotalDesc;

            // Sets the model directly, bypassing the view-model wrapper, so its change is raised
            // by hand.
            BillSundry.AccountingInSale = dto.AffectAccountingInSale;
            OnPropertyChanged(nameof(AccountingInSale));
            // An empty account name means the amount was adjusted, unless the account is to be
            // given in the voucher; a stored name means it was not. Example: a blank name, not
            // voucher-specified, gives true. A blank name that is voucher-specified gives false.
            // Any name gives false.
            BillSundry.AdjustInSaleAmt = string.IsNullOrWhiteSpace(dto.SalesAccName) ? !dto.SaleAccToBeSpecifiedInVch : false;
            BillSundry.SpecifySaleAcc = dto.SaleAccToBeSpecifiedInVch ? getSpecifyTypeNo2Str(SPECIFY_TYPE_NARRATION) : getSpecifyTypeNo2Str(SPECIFY_TYPE_HERE);
            BillSundry.AdjustInPartyAmtSale = string.IsNullOrWhiteSpace(dto.PartySalesAccName) ? !dto.PartySaleAccToBeSpecifiedInVch : false;
            BillSundry.SpecifyPartyAcc = dto.PartySaleAccToBeSpecifiedInVch ? getSpecifyTypeNo2Str(SPECIFY_TYPE_NARRATION) : getSpecifyTypeNo2Str(SPECIFY_TYPE_HERE);

            BillSundry.AccountingInPurc = dto.AffectAccountingInPurc;
            OnPropertyChanged(nameof(AccountingInPurc));
            BillSundry.AdjustInPurcAmt = string.IsNullOrWhiteSpace(dto.PurcAccName) ? !dto.PurcAccToBeSpecifiedInVch : false;
            BillSundry.SpecifyPurcAcc = dto.PurcAccToBeSpecifiedInVch ? getSpecifyTypeNo2Str(SPECIFY_TYPE_NARRATION) : getSpecifyTypeNo2Str(SPECIFY_TYPE_HERE);
            BillSundry.AdjustInPartyAmtPurc = string.IsNullOrWhiteSpace(dto.PartyPurcAccName) ? !dto.PartyPurcAccToBeSpecifiedInVch : false;
            BillSundry.SpecifyPartyPurcAcc = dto.PartyPurcAccToBeSpecifiedInVch ? getSpecifyTypeNo2Str(SPECIFY_TYPE_NARRATION) : getSpecifyTypeNo2Str(SPECIFY_TYPE_HERE);

            BillSundry.PostOverAboveSale = dto.PostOverNAbovesale;
            BillSundry.PostOverAbovePurc = dto.PostOverNAbovepurc;

            BillSundry.AcHeadToPostSale1 = dto.SalesAccName;
            BillSundry.AcHeadToPostSale2 = dto.PartySalesAccName;
            BillSundry.AcHeadToPostPurc1 = dto.PurcAccName;
            BillSundry.AcHeadToPostPurc2 = dto.PartyPurcAccName;

            // Both pass through No2Str helpers whose defaults, Absolute Amount and Nett Bill
            // amount, absorb unknown codes.
            BillSundry.Basis = getBasisNo2Str(dto.AmountBasis);
            BillSundry.BasisOf = getBasisOfNo2Str(dto.PointOfCalculation);
            // Two decimals: 12.5 becomes "12.50" and 100 becomes "100.00", which
            // updateMrpOverNAboveVisibility parses back.
            BillSundry.PercentOfAmount = dto.PercentOfAmount.ToString("F2");
            // Set on the field, so no change is raised here; refreshAllFieldStates raises
            // MrpOverNAboveText.
            _mrpOverNAbove = dto.MRPOverNAbove;
            BillSundry.SelectiveCalculation = dto.IfSelectiveCalc;

            BillSundry.CostInSale = dto.AffactSale;
            BillSundry.CostInPurc = dto.AffactPurc;
            BillSundry.CostInMatIssue = dto.AffactMatIss;
            BillSundry.CostInMatReceipt = dto.AffactMatRec;
            BillSundry.CostInStockTransfer = dto.AffactStkTfr;

            // Goes through the model's clamp, so a stored 0 loads as 1.
            BillSundry.NoOfBillSundry = dto.NoOfPBS;
            BillSundry.NoOfBillSundryToggle = dto.AddPBS;
            // Any round-off type above zero switches rounding on. Example: type 3 gives rounding
            // on with caption "Automatic", and type 0 gives off with an empty caption.
            BillSundry.RoundOff = dto.RoundOffType > 0;
            BillSundry.RoundOffBasis = getRoundOffBasisNo2Str(dto.RoundOffType);
            // A zero or negative nearest value shows as blank, which parseIntSafe turns back into
            // 0 when saving.
            BillSundry.NearestRounding = dto.RoundOffNearestVal > 0 ? dto.RoundOffNearestVal.ToString() : "";

            // Build three inventory states from Pure Inventory fields
            _invAffectAcc[0] = dto.AffectAccInMI;
            // Slot 0 is Material Issue. The voucher flags become the two-choice captions used by
            // the inventory dropdowns.
            _invOtherSide[0] = dto.MIAccSpecifiedInVch ? "Specify Acc. in Voucher" : "Specify Acc. Here";
            _invAccName[0] = dto.MIAccName;
            _invAdjustInParty[0] = dto.MIAdjustInParty;
            _invBasis[0] = dto.MIPartyAccSpecifiedInVch ? "Specify Acc. in Voucher" : "Specify Acc. Here";
            _invPartyAccName[0] = dto.MIPartyAccName;
            _invPostOverAbove[0] = dto.MIOverNAbove;

            _invAffectAcc[1] = dto.AffectAccInMR;
            _invOtherSide[1] = dto.MRAccSpecifiedInVch ? "Specify Acc. in Voucher" : "Specify Acc. Here";
            _invAccName[1] = dto.MRAccName;
            _invAdjustInParty[1] = dto.MRAdjustInParty;
            _invBasis[1] = dto.MRPartyAccSpecifiedInVch ? "Specify Acc. in Voucher" : "Specify Acc. Here";
            _invPartyAccName[1] = dto.MRPartyAccName;
            _invPostOverAbove[1] = dto.MROverNAbove;

            _invAffectAcc[2] = dto.AffectAccInStk;
            _invOtherSide[2] = dto.StkAccSpecifiedInVch ? "Specify Acc. in Voucher" : "Specify Acc. Here";
            _invAccName[2] = dto.StkAccName;
            _invAdjustInParty[2] = dto.StkAdjustInParty;
            _invBasis[2] = dto.StkPartyAccSpecifiedInVch ? "Specify Acc. in Voucher" : "Specify Acc. Here";
            _invPartyAccName[2] = dto.StkPartyAccName;
            _invPostOverAbove[2] = dto.StkOverNAbove;

            // Select appropriate inventory state and load it
            string selectedOption = "Material Issue";
            // Chooses which inventory option to show first: Stock Transfer if it posts accounts
            // and is enabled, else Material Receipt under the same test, else the first enabled
            // option in Issue, Receipt, Transfer order. Example: Issue and Transfer both affect
            // accounting and Transfer is enabled, so Stock Transfer is shown.
            if (dto.AffectAccInStk && StockTransferEnabled)
                selectedOption = "Stock Transfer";
            else if (dto.AffectAccInMR && MaterialReceiptEnabled)
                selectedOption = "Material Receipt";
            else if (MaterialIssueEnabled)
                selectedOption = "Material Issue";
            else if (MaterialReceiptEnabled)
                selectedOption = "Material Receipt";
            else if (StockTransferEnabled)
                selectedOption = "Stock Transfer";

            // Falls back to the first listed option. With no enabled options, InvAccountingIn
            // keeps its previous value.
            if (InvAccountingOptions.Contains(selectedOption))
                BillSundry.InvAccountingIn = selectedOption;
            else if (InvAccountingOptions.Count > 0)
                BillSundry.InvAccountingIn = InvAccountingOptions[0];

            // The change handler is off, so no swap ran for the assignment above. The slot is set
            // and loaded explicitly, so the model shows the DTO's values for that option and stale
            // fields are not saved over them.
            _currentInvOptionIndex = getInvOptionIndex(BillSundry.InvAccountingIn);
            loadInvState(_currentInvOptionIndex);

            // Only code 9 means "Applied On". This lets getBasisOfStr2No return 9 rather than 8
            // for the shared "Other Bill Sundry" caption when saving.
            BillSundry.BillSundryToCalc = (dto.PointOfCalculation == BILLSUNDRY_POC_OTHER_BS_APPLIED_ON) ? "Applied On" : "Amount";

            _otherBSName = dto.OtherBSName ?? "";
            // Copied into a new list, so later picker results replace this form's list rather than
            // the DTO's.
            _otherBSNameCol = dto.OtherBSNameCol != null ? new List<string>(dto.OtherBSNameCol) : new List<string>();

            BillSundry.ImpactZeroTaxItemsSale = dto.ImpactZeroTaxSale;
            BillSundry.ImpactZeroTaxItemsPurc = dto.ImpactZeroTaxPurc;

            BillSundry.IncludeListAmt = dto.IncludeListAmt;
            BillSundry.IncludeDiscAmt1 = dto.IncludeDiscAmt1;
            BillSundry.IncludeDiscAmt2 = dto.IncludeDiscAmt2;
            BillSundry.IncludeDiscAmt3 = dto.IncludeDiscAmt3;
            BillSundry.IncludeDiscAmt4 = dto.IncludeDiscAmt4;
            BillSundry.IncludeDiscAmt5 = dto.IncludeDiscAmt5;

            BillSundry.IncludeMarkUpAmt1 = dto.IncludeMarkUpAmt1;
            BillSundry.IncludeMarkUpAmt2 = dto.IncludeMarkUpAmt2;
            BillSundry.IncludeMarkUpAmt3 = dto.IncludeMarkUpAmt3;
            BillSundry.IncludeMarkUpAmt4 = dto.IncludeMarkUpAmt4;
            BillSundry.IncludeMarkUpAmt5 = dto.IncludeMarkUpAmt5;

            BillSundry.IncludeTaxAmt = dto.IncludeTaxAmt;
            BillSundry.IncludeMRPAmt = dto.IncludeMRPAmt;
            BillSundry.IncludeSTAmt = dto.IncludeSTAmt;
            BillSundry.IncludeAddCessAmt = dto.IncludeAddCessAmt;

            BillSundry.ItemDescription = dto.ItemDescFormula;

            // Handling is turned back on before the refresh. The BasisOf reassignment inside
            // updateBasisOfOptions then reaches the handler as usual.
            _isLoading = false;
            refreshAllFieldStates();

            if (_mode == FormOpenType.MODIFY)
            {
                // Kept so populateDTO writes the blocked and deactivated flags back unchanged.
                _masterBlocked = dto.MasterBlocked;
                _masterDeactive = dto.MasterDeactive;
                UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);
            }
        }

        private bool _isLoading;

        /// <summary>
        /// Looks the record up by name. An unknown name shows an error and leaves the form as it
        /// was.
        /// </summary>
        private void loadFieldsFromDTO(String name)
        {
            var dto = bsMast.getBsMastByName(name);
            if (dto == null)
            {
                PopupService.Instance.ShowError("Error", "Bill Sundry not found!");
                return;
            }
            loadFieldsFromDTO(dto);
        }

        /// <summary>
        /// Fills every dropdown. The nature list starts with code 0 and ends with codes 31 and 15,
        /// any country-specific codes, and then 93; the middle depends on the country, state and
        /// feature settings tested below. Basis options include the alternate and packaging
        /// quantity bases only when those units are enabled, and Percentage is always last.
        /// </summary>
        private void initializeDropdownOptions()
        {
            // Additive is listed first even though its code is 1.
            TypeOptions = new ObservableCollection<string> { getBSTypeNo2Str(BS_ADDITIVE), getBSTypeNo2Str(BS_SUBTRACTIVE) };

            var natureList = new List<string>();

            natureList.Add(bsMast.BSNatureNo2Str(0));

            if (CompSettings.Country == 1)
            {
                natureList.Add(bsMast.BSNatureNo2Str(1));
                natureList.Add(bsMast.BSNatureNo2Str(2));
                natureList.Add(bsMast.BSNatureNo2Str(3));
                natureList.Add(bsMast.BSNatureNo2Str(52));

                // The listed state codes get the literal caption "UTGST" and all others get
                // "SGST"; these two entries do not come from the service.
                if (CompSettings.State == 6 || CompSettings.State == 19 ||
                    CompSettings.State == 1 || CompSettings.State == 9 ||
                    CompSettings.State == 8 || CompSettings.State == 37)
                    natureList.Add("UTGST");
                else
                    natureList.Add("SGST");

                natureList.Add(bsMast.BSNatureNo2Str(53));
                natureList.Add(bsMast.BSNatureNo2Str(54));
                natureList.Add(bsMast.BSNatureNo2Str(55));
                natureList.Add(bsMast.BSNatureNo2Str(56));
                natureList.Add(bsMast.BSNatureNo2Str(58));
                natureList.Add(bsMast.BSNatureNo2Str(59));
                natureList.Add(bsMast.BSNatureNo2Str(60));

                if (CompSettings.State == 34 && CompSettings.EnableEntryTax)
                    natureList.Add(bsMast.BSNatureNo2Str(41));

                natureList.Add(bsMast.BSNatureNo2Str(71));

                if (CompSettings.EnableMandi)
                {
                    natureList.Add(bsMast.BSNatureNo2Str(61));
                    natureList.Add(bsMast.BSNatureNo2Str(62));
                }
            }
            else
            {
                natureList.Add(bsMast.BSNatureNo2Str(1));
                natureList.Add(bsMast.BSNatureNo2Str(2));
                natureList.Add(bsMast.BSNatureNo2Str(3));

                if (CompSettings.State == 34 && CompSettings.EnableEntryTax)
                    natureList.Add(bsMast.BSNatureNo2Str(41));

                if (CompSettings.Country == 3)
                    natureList.Add(bsMast.BSNatureNo2Str(81));
            }

            natureList.Add(bsMast.BSNatureNo2Str(31));
            natureList.Add(bsMast.BSNatureNo2Str(15));

            if (CompSettings.Country == 9)
            {
                natureList.Add(bsMast.BSNatureNo2Str(91));
                natureList.Add(bsMast.BSNatureNo2Str(92));
                natureList.Add(bsMast.BSNatureNo2Str(94));
            }

            natureList.Add(bsMast.BSNatureNo2Str(93));

            NatureOptions = new ObservableCollection<string>(natureList);

            AdjustAmountOptions = new ObservableCollection<string> { getSpecifyTypeNo2Str(SPECIFY_TYPE_HERE), getSpecifyTypeNo2Str(SPECIFY_TYPE_NARRATION) };
            var basisList = new List<string> { getBasisNo2Str(BILLSUNDRY_BASIS_ABS), getBasisNo2Str(BILLSUNDRY_BASIS_QTY) };
            if (CompSettings.AlternateUnit) basisList.Add(getBasisNo2Str(BILLSUNDRY_BASIS_ALTQTY));
            if (CompSettings.PackagingUnit) basisList.Add(getBasisNo2Str(BILLSUNDRY_BASIS_PACKQTY));
            basisList.Add(getBasisNo2Str(BILLSUNDRY_BASIS_PERCENT));
            BasisOptions = new ObservableCollection<string>(basisList);

            // Full point-of-calculation list in display order. Code 9 has no entry of its own
            // because it shares the "Other Bill Sundry" caption with code 8.
            _allBasisOfOptions = new List<string>
            {
                getBasisOfNo2Str(BILLSUNDRY_POC_BILL_AMT),
                getBasisOfNo2Str(BILLSUNDRY_POC_ITEM_AMT),
                getBasisOfNo2Str(BILLSUNDRY_POC_MRP_AMT),
                getBasisOfNo2Str(BILLSUNDRY_POC_TAXIBLE_AMT),
                getBasisOfNo2Str(BILLSUNDRY_POC_PREVIOUS_BS_APPLIED_ON),
                getBasisOfNo2Str(BILLSUNDRY_POC_OTHER_BS_AMOUNT),
                getBasisOfNo2Str(BILLSUNDRY_BASIS_ITEM_DESC)
            };
            // Starts as a full copy; updateBasisOfOptions trims it to match the current basis.
            BasisOfOptions = new ObservableCollection<string>(_allBasisOfOptions);

            // Listed as Lower, Upper, Automatic. The normal round-off code has no caption and is
            // produced only when rounding is off or the caption is unrecognised.
            RoundOffBasisOptions = new ObservableCollection<string> { getRoundOffBasisNo2Str(BS_ROUNDOFF_LOWLIMIT), getRoundOffBasisNo2Str(BS_ROUNDOFF_UPLIMIT), getRoundOffBasisNo2Str(BS_ROUNDOFF_NEAREST) };

            InvOtherSideOptions = new ObservableCollection<string> { "Specify Acc. Here", "Specify Acc. in Voucher" };
            InvBasisOptions = new ObservableCollection<string> { "Specify Acc. Here", "Specify Acc. in Voucher" };

            BillSundryToCalcOptions = new ObservableCollection<string> { "Amount", "Applied On" };
        }

        /// <summary>
        /// Checks in order: a blank name, a duplicate name through the validator with the old name
        /// passed for modify mode, and a name equal to the alias ignoring case. Each failure shows
        /// one warning, unless another is already showing, and returns false.
        /// </summary>
        public bool validateAccName()
        {
            if (_suppressValidation) return true;

            ClearErrors(nameof(BillSundry.Name));
            if (string.IsNullOrWhiteSpace(BillSundry.Name))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Master name is blank.", null);
                    _isShowingMessage = false;
                }
                return false;
            }

            string activeErrorMessage;
            if (!_validatorService.validateMasterName((int)MastTag.BILLSUNDRY, BillSundry.Name, _oldAccName, _mode, 0, out activeErrorMessage, nameof(BillSundry.Name)))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Master already exists.", null);
                    _isShowingMessage = false;
                }
                return false;
            }
            if (!string.IsNullOrWhiteSpace(BillSundry.Alias) && string.Equals(BillSundry.Name, BillSundry.Alias, StringComparison.OrdinalIgnoreCase))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Account Name and Alias cannot be the same.", null);
                    _isShowingMessage = false;
                }
                return false;
            }
            // Success refreshes the save command's enabled state, which depends on the name.
            raiseCanExecuteChanged();
            return true;
        }

        private void raiseCanExecuteChanged()
        {
            if (SaveCommand != null) SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Skipped while no name is entered, and an empty alias is always accepted. A duplicate
        /// alias is checked through the validator, with the old alias passed for modify mode.
        /// </summary>
        public bool validateAlias()
        {
            if (_suppressValidation) return true;
            ClearErrors(nameof(BillSundry.Alias));

            // Skip if Name is not yet entered
            if (string.IsNullOrWhiteSpace(BillSundry?.Name))
                return true;

            if (!string.IsNullOrWhiteSpace(BillSundry.Alias))
            {
                if (string.Equals(BillSundry.Alias, BillSundry.Name, StringComparison.OrdinalIgnoreCase))
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation Error", "Account Name and Alias cannot be the same.", null);
                        _isShowingMessage = false;
                    }
                    // An alias equal to the name, ignoring case, is cleared after the warning
                    // rather than left for the user to fix.
                    BillSundry.Alias = "";
                    return false;
                }

                string activeErrorMessage;
                if (!_validatorService.validateMasterName((int)MastTag.BILLSUNDRY, BillSundry.Alias, _oldAlias, _mode, 0, out activeErrorMessage, nameof(BillSundry.Name)))
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation Error", "Alias already exists.", null);
                        _isShowingMessage = false;
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies only to the Percentage basis. Unparsable text counts as zero, and anything
        /// within 0.0001 of zero is rejected: "abc", "0" and "0.00005" fail, while "0.5" passes.
        /// </summary>
        public bool validatePercentOfAmount()
        {
            if (_suppressValidation) return true;
            if (BillSundry.Basis != getBasisNo2Str(BILLSUNDRY_BASIS_PERCENT)) return true;
            double pct = double.TryParse(BillSundry.PercentOfAmount, out double p) ? p : 0;
            if (Math.Abs(pct) < 0.0001)
            {
                PopupService.Instance.FieldInvalidMsg("Percentage of Amount can not be zero.", "Validation");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires an account name wherever the form says one will be posted. For sale and
        /// purchase, the own amount and the party amount each need a name when accounting is on,
        /// the amount is not adjusted, and the account is not left to the voucher. Inventory slots
        /// are checked from the arrays under the same pattern, for enabled options only. The first
        /// failure shows a message and stops.
        /// </summary>
        private bool validateAccountHeads()
        {
            // Flushes the displayed inventory option into its slot, so the array checks below see
            // on-screen edits.
            saveCurrentInvState();
            if (BillSundry.AccountingInSale && !BillSundry.AdjustInSaleAmt && BillSundry.SpecifySaleAcc != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(BillSundry.AcHeadToPostSale1))
                {
                    PopupService.Instance.FieldInvalidMsg("Sales Account To Post is invalid.", "Validation");
                    return false;
                }
            }

            if (BillSundry.AccountingInPurc && !BillSundry.AdjustInPurcAmt && BillSundry.SpecifyPurcAcc != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(BillSundry.AcHeadToPostPurc1))
                {
                    PopupService.Instance.FieldInvalidMsg("Purchase Account To Post is invalid.", "Validation");
                    return false;
                }
            }

            if (BillSundry.AccountingInSale && !BillSundry.AdjustInPartyAmtSale && BillSundry.SpecifyPartyAcc != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(BillSundry.AcHeadToPostSale2))
                {
                    PopupService.Instance.FieldInvalidMsg("'Sales Account if not Party to Post' is invalid.", "Validation");
                    return false;
                }
            }

            if (BillSundry.AccountingInPurc && !BillSundry.AdjustInPartyAmtPurc && BillSundry.SpecifyPartyPurcAcc != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(BillSundry.AcHeadToPostPurc2))
                {
                    PopupService.Instance.FieldInvalidMsg("'Purchase Account if not Party to Post' is invalid.", "Validation");
                    return false;
                }
            }

            // Pure Inventory Section Validation
            if (MaterialIssueEnabled && _invAffectAcc[0] && _invOtherSide[0] != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(_invAccName[0]))
                {
                    PopupService.Instance.FieldInvalidMsg("'Account to Post in Material Issue' is Invalid.", "Validation");
                    return false;
                }
            }

            if (MaterialReceiptEnabled && _invAffectAcc[1] && _invOtherSide[1] != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(_invAccName[1]))
                {
                    PopupService.Instance.FieldInvalidMsg("'Account to Post in Material Receipt' is Invalid.", "Validation");
                    return false;
                }
            }

            if (MaterialIssueEnabled && _invAffectAcc[0] && !_invAdjustInParty[0] && _invBasis[0] != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(_invPartyAccName[0]))
                {
                    PopupService.Instance.FieldInvalidMsg("'Party Account to Post in Material Issue' is Invalid.", "Validation");
                    return false;
                }
            }

            if (MaterialReceiptEnabled && _invAffectAcc[1] && !_invAdjustInParty[1] && _invBasis[1] != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(_invPartyAccName[1]))
                {
                    PopupService.Instance.FieldInvalidMsg("'Party Account to Post in Material Receipt' is Invalid.", "Validation");
                    return false;
                }
            }

            if (StockTransferEnabled && _invAffectAcc[2] && _invOtherSide[2] != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(_invAccName[2]))
                {
                    PopupService.Instance.FieldInvalidMsg("'Account to Post in Stock Transfer' is Invalid.", "Validation");
                    return false;
                }
            }

            if (StockTransferEnabled && _invAffectAcc[2] && !_invAdjustInParty[2] && _invBasis[2] != "Specify Acc. in Voucher")
            {
                if (string.IsNullOrWhiteSpace(_invPartyAccName[2]))
                {
                    PopupService.Instance.FieldInvalidMsg("'WH Account to Post in Stock Transfer' is Invalid.", "Validation");
                    return false;
                }
            }

            if (BillSundry.BasisOf == "Previous Bill Sundry" && BillSundry.NoOfBillSundry == 0)
            {
                PopupService.Instance.FieldInvalidMsg("No. of Previous Bill Sundries can not be zero.", "Validation");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save is enabled whenever a non-blank name is present; full validation happens inside
        /// saveBillSundry.
        /// </summary>
        private bool canSave(object parameter)
        {
            return !string.IsNullOrWhiteSpace(BillSundry?.Name);
        }

        /// <summary>
        /// Save pipeline: create or modify permission, modify rights for the old name, a non-blank
        /// name, name and alias, the item-description formula, account heads, then the
        /// master-series popup. Any failure stops with nothing saved. Only after all of these is
        /// the DTO built and sent to modify, keyed by the old name, or to create.
        /// </summary>
        private void saveBillSundry(object parameter)
        {
            // canCreate and canModify return delegates, which are invoked immediately here.
            if (_mode == FormOpenType.CREATE && !MasterPolicy.canCreate(MastTag.BILLSUNDRY)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == FormOpenType.MODIFY && !MasterPolicy.canModify(MastTag.BILLSUNDRY)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }
            if (_mode == FormOpenType.MODIFY && !HoBoMasterRights.canSaveModify((int)MastTag.BILLSUNDRY, _oldAccName))
                return;
            if (string.IsNullOrWhiteSpace(BillSundry?.Name))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    // The guard is reset from the popup's close callback, not right after the
                    // call.
                    PopupService.Instance.ShowWarning("Validation Error", "Master Name is required.", () => { _isShowingMessage = false; });
                }
                return;
            }
            if (!validateAccName() || !validateAlias()) return;
            if (!validateItemDescFormula()) return;
            if (!validateAccountHeads()) return;
            if (!showMasterSeriesGroup()) return;

            var dto = populateDTO();
            string errorMessage = "";
            bool result;

            if (_mode == FormOpenType.MODIFY)
                result = bsMast.modifyBSMast(_oldAccName, dto, ref errorMessage);
            else
                result = bsMast.createBSMast(dto, ref errorMessage);

            if (!result)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowError("Error", errorMessage, () => { _isShowingMessage = false; });
                }
                return;
            }

            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                if (_mode == FormOpenType.MODIFY)
                {
                    // From here on, validateAccName, validateAlias and validatePercentOfAmount
                    // return true immediately; the form goes back when the success popup closes.
                    _suppressValidation = true;
                    PopupService.Instance.ShowSuccess("Success", $"Bill Sundry '{BillSundry.Name}' modified successfully!", () => { _isShowingMessage = false; backCmdExectute(parameter); });
                }
                else
                {
                    // In create mode the guard is released straight away, before the callback or
                    // success popup.
                    _isShowingMessage = false;
                    // If a pending caller accepts the new name, the form returns to that caller
                    // without a success popup.
                    if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, BillSundry.Name))
                    {
                        backCmdExectute(parameter);
                        return;
                    }
                    PopupService.Instance.ShowSuccess("Success", $"Bill Sundry '{BillSundry.Name}' saved successfully!", () =>
                    {
                        clearFields();
                        FocusNameRequested?.Invoke(this, EventArgs.Empty);
                    });
                }
            }
        }

        /// <summary>
        /// Resets the form to a blank entry while keeping the selected inventory option. The new
        /// model gets a fresh subscription through the BillSundry setter.
        /// </summary>
        private void clearFields()
        {
            BillSundry = new BillSundryModel();
            _oldAccName = String.Empty;
            _oldAlias = String.Empty;
            _otherBSName = "";
            _otherBSNameCol = new List<string>();
            MasterSeriesGroupCol = "";
            _invAffectAcc = new bool[3];
            _invOtherSide = new string[] { "Specify Acc. Here", "Specify Acc. Here", "Specify Acc. Here" };
            _invAccName = new string[3];
            _invAdjustInParty = new bool[3];
            _invBasis = new string[] { "Specify Acc. Here", "Specify Acc. Here", "Specify Acc. Here" };
            _invPartyAccName = new string[3];
            _invPostOverAbove = new bool[3];

            if (InvAccountingOptions != null && InvAccountingOptions.Count > 0)
            {
                // Swapping is suppressed so the blank model's empty fields are not saved into the
                // newly reset slot; loadInvState then shows that slot explicitly.
                _suppressInvSwap = true;
                BillSundry.InvAccountingIn = getInvOptionName(_currentInvOptionIndex);
                _suppressInvSwap = false;
                loadInvState(_currentInvOptionIndex);
            }
            OnPropertyChanged(nameof(AccountingInSale));
            OnPropertyChanged(nameof(AccountingInPurc));

            refreshAllFieldStates();
        }

        /// <summary>
        /// Clears any pending create callback and queues the back navigation at background
        /// priority, so it runs after the current UI work, such as a closing popup, has been
        /// processed.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            MasterFormHelper.PendingMasterCallback = null;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                    NavigationService.Instance.GoBack();
            }, DispatcherPriority.Background);
        }

        public string TitleText { get => titleText; set { titleText = value; OnPropertyChanged(nameof(TitleText)); } }

        private void toggleAffectCost(object p) { }
        private void toggleAccountingInventory(object p) { }

        /// <summary>
        /// Opens the selective-calculation options page only while selective calculation is
        /// allowed. The page is seeded from a full DTO, which also flushes the inventory fields
        /// into their slot. Its values come back through ClosePopup.
        /// </summary>
        private void selectOptions(object p)
        {
            if (!IsSelectiveCalcEnabled) return;
            var page = new FrmBSMastChs(populateDTO());
            _currentBSMastChsPage = page;

            if (page.DataContext is FrmBSMastChsViewModel vm)
            {
                vm.CloseAction = () => ClosePopup();
            }

            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        private FrmBSMastChs _currentBSMastChsPage;
        private bool _masterBlocked = false;
        private bool _masterDeactive = false;

        /// <summary>
        /// Opens the master picker for other bill sundries, preselecting the current names
        /// converted to codes; names that no longer resolve to a code are dropped.
        /// </summary>
        private void selectBillSundry(object p)
        {
            var selectedCodes = new List<long>();
            foreach (string bsName in _otherBSNameCol)
            {
                int code = MasterHelper.MasterName2CodeIfExist(bsName, (int)MastTag.BILLSUNDRY);
                if (code != 0)
                    selectedCodes.Add(code);
            }

            // The transaction flag and message are passed so the picker can refuse changes for a
            // record that already has transactions.
            var selectMast = new SelectMast((int)MastTag.BILLSUNDRY, selectedCodes, 0, 0, _tranExist,
                "Can't save the changes as transaction exists for this Bill Sundry.");
            _currentSelectMastPage = selectMast;

            if (selectMast.ViewModel != null)
                selectMast.ViewModel.RequestClose += onSelectMastPopupClosed;

            CurrentPopupPage = selectMast;
            IsPopupOpen = true;
        }

        private SelectMast _currentSelectMastPage;

        /// <summary>
        /// Rebuilds the name list from the chosen codes only when the picker reports a saved,
        /// completed entry. Codes whose name lookup is empty or throws are skipped. The first name
        /// becomes the single other-bill-sundry name, or empty if none remain. The popup is closed
        /// in every case.
        /// </summary>
        private void onSelectMastPopupClosed(object sender, SelectMastPopupResultEventArgs e)
        {
            if (sender is SelectMastViewModel viewModel)
            {
                viewModel.RequestClose -= onSelectMastPopupClosed;
                if (e.IsSaved && viewModel.EntryDone)
                {
                    List<long> selectedCodes = viewModel.GetSelectedCodes();
                    _otherBSNameCol.Clear();
                    foreach (long code in selectedCodes)
                    {
                        try
                        {
                            string activeMasterName = BusyObj.ms.MasterCode2NameIfExist(code);
                            if (!string.IsNullOrEmpty(activeMasterName))
                                _otherBSNameCol.Add(activeMasterName);
                        }
                        catch { }
                    }
                    _otherBSName = _otherBSNameCol.Count > 0 ? _otherBSNameCol[0] : "";
                }
            }
            _currentSelectMastPage = null;
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Converts the model back into a DTO. Captions become codes through the Str2No helpers.
        /// Voucher-specified flags are set only when the matching amount is not adjusted. MRP
        /// over-and-above is kept only for Percentage on "Total MRP of Items", and the three
        /// inventory slots are spread into their prefixed fields.
        /// </summary>
        private BSMastDTO populateDTO()
        {
            // Flushes the shown inventory option first; without this the arrays would hold that
            // option's values from the last swap.
            saveCurrentInvState();
            return new BSMastDTO
            {
                Name = BillSundry.Name?.Trim(),
                PrintName = BillSundry.PrintName,
                Alias = BillSundry.Alias,

                Type = getBSTypeStr2No(BillSundry.Type),
                BSNature = BillSundry.Nature,
                BSNatureInt = bsMast.BSNatureStr2No(BillSundry.Nature),
                DefaultValue = BillSundry.DefaultValue,
                SubTotalDesc = BillSundry.SubTotalHeading,

                AffectAccountingInSale = BillSundry.AccountingInSale,
                AdjustInSaleAmt = BillSundry.AdjustInSaleAmt,
                SaleAccToBeSpecifiedInVch = !BillSundry.AdjustInSaleAmt && getSpecifyTypeStr2No(BillSundry.SpecifySaleAcc) == SPECIFY_TYPE_NARRATION,
                AdjustSaleInPartyAmt = BillSundry.AdjustInPartyAmtSale,
                PartySaleAccToBeSpecifiedInVch = !BillSundry.AdjustInPartyAmtSale && getSpecifyTypeStr2No(BillSundry.SpecifyPartyAcc) == SPECIFY_TYPE_NARRATION,

                AffectAccountingInPurc = BillSundry.AccountingInPurc,
                AdjustInPurcAmt = BillSundry.AdjustInPurcAmt,
                PurcAccToBeSpecifiedInVch = !BillSundry.AdjustInPurcAmt && getSpecifyTypeStr2No(BillSundry.SpecifyPurcAcc) == SPECIFY_TYPE_NARRATION,
                AdjustPurcInPartyAmt = BillSundry.AdjustInPartyAmtPurc,
                PartyPurcAccToBeSpecifiedInVch = !BillSundry.AdjustInPartyAmtPurc && getSpecifyTypeStr2No(BillSundry.SpecifyPartyPurcAcc) == SPECIFY_TYPE_NARRATION,

                PostOverNAbovepurc = BillSundry.PostOverAbovePurc,
                PostOverNAbovesale = BillSundry.PostOverAboveSale,

                SalesAccName = BillSundry.AcHeadToPostSale1,
                PartySalesAccName = BillSundry.AcHeadToPostSale2,
                PurcAccName = BillSundry.AcHeadToPostPurc1,
                PartyPurcAccName = BillSundry.AcHeadToPostPurc2,

                AmountBasis = getBasisStr2No(BillSundry.Basis),
                PointOfCalculation = getBasisOfStr2No(BillSundry.BasisOf),
                PercentOfAmount = double.TryParse(BillSundry.PercentOfAmount, out double p) ? p : 0,
                MRPOverNAbove = (BillSundry.Basis == "Percentage" && BillSundry.BasisOf == "Total MRP of Items") ? _mrpOverNAbove : false,
                IfSelectiveCalc = BillSundry.SelectiveCalculation,
                IfSelectiveCalcOfBS = BillSundry.SelectiveCalculation,

                AffactSale = BillSundry.CostInSale,
                AffactPurc = BillSundry.CostInPurc,
                AffactMatIss = BillSundry.CostInMatIssue,
                AffactMatRec = BillSundry.CostInMatReceipt,
                AffactStkTfr = BillSundry.CostInStockTransfer,

                NoOfPBS = BillSundry.NoOfBillSundry,
                AddPBS = BillSundry.NoOfBillSundryToggle,
                RoundOffType = getRoundOffBasisStr2No(BillSundry.RoundOffBasis),
                RoundOffNearestVal = parseIntSafe(BillSundry.NearestRounding),

                // Pure Inventory Section - convert three states to single boolean fields
                AffectAccInMI = _invAffectAcc[0],
                MIAccSpecifiedInVch = _invOtherSide[0] == "Specify Acc. in Voucher",
                MIAccName = _invAccName[0],
                MIAdjustInParty = _invAdjustInParty[0],
                MIPartyAccSpecifiedInVch = _invBasis[0] == "Specify Acc. in Voucher",
                MIPartyAccName = _invPartyAccName[0],
                MIOverNAbove = _invPostOverAbove[0],

                AffectAccInMR = _invAffectAcc[1],
                MRAccSpecifiedInVch = _invOtherSide[1] == "Specify Acc. in Voucher",
                MRAccName = _invAccName[1],
                MRAdjustInParty = _invAdjustInParty[1],
                MRPartyAccSpecifiedInVch = _invBasis[1] == "Specify Acc. in Voucher",
                MRPartyAccName = _invPartyAccName[1],
                MROverNAbove = _invPostOverAbove[1],

                AffectAccInStk = _invAffectAcc[2],
                StkAccSpecifiedInVch = _invOtherSide[2] == "Specify Acc. in Voucher",
                StkAccName = _invAccName[2],
                StkAdjustInParty = _invAdjustInParty[2],
                StkPartyAccSpecifiedInVch = _invBasis[2] == "Specify Acc. in Voucher",
                StkPartyAccName = _invPartyAccName[2],
                StkOverNAbove = _invPostOverAbove[2],

                OtherBSName = _otherBSName,
                OtherBSNameCol = _otherBSNameCol != null ? new List<string>(_otherBSNameCol) : new List<string>(),
                ImpactZeroTaxSale = BillSundry.ImpactZeroTaxItemsSale,
                ImpactZeroTaxPurc = BillSundry.ImpactZeroTaxItemsPurc,
                IncludeListAmt = BillSundry.IncludeListAmt,
                IncludeDiscAmt1 = BillSundry.IncludeDiscAmt1,
                IncludeDiscAmt2 = BillSundry.IncludeDiscAmt2,
                IncludeDiscAmt3 = BillSundry.IncludeDiscAmt3,
                IncludeDiscAmt4 = BillSundry.IncludeDiscAmt4,
                IncludeDiscAmt5 = BillSundry.IncludeDiscAmt5,
                IncludeMarkUpAmt1 = BillSundry.IncludeMarkUpAmt1,
                IncludeMarkUpAmt2 = BillSundry.IncludeMarkUpAmt2,
                IncludeMarkUpAmt3 = BillSundry.IncludeMarkUpAmt3,
                IncludeMarkUpAmt4 = BillSundry.IncludeMarkUpAmt4,
                IncludeMarkUpAmt5 = BillSundry.IncludeMarkUpAmt5,
                IncludeTaxAmt = BillSundry.IncludeTaxAmt,
                IncludeMRPAmt = BillSundry.IncludeMRPAmt,
                IncludeSTAmt = BillSundry.IncludeSTAmt,
                IncludeAddCessAmt = BillSundry.IncludeAddCessAmt,
                ItemDescFormula = BillSundry.ItemDescription,

                MasterBlocked = _masterBlocked,
                MasterDeactive = _masterDeactive,
                MasterSeriesGroup = MasterSeriesGroupCol
            };
        }

        /// <summary>
        /// Numeric codes stored in the DTO. Each Str2No/No2Str pair below maps them to and from
        /// dropdown captions. Those captions are also compared as literals across this class, so
        /// renaming one here must be matched everywhere.
        /// </summary>
        private const int BS_SUBTRACTIVE = 0;
        private const int BS_ADDITIVE = 1;

        private const int BILLSUNDRY_BASIS_ABS = 0;
        private const int BILLSUNDRY_BASIS_PERCENT = 1;
        private const int BILLSUNDRY_BASIS_QTY = 2;
        private const int BILLSUNDRY_BASIS_ALTQTY = 3;
        private const int BILLSUNDRY_BASIS_PACKQTY = 5;

        private const int BILLSUNDRY_POC_ITEM_AMT = 0;
        private const int BILLSUNDRY_POC_MRP_AMT = 1;
        private const int BILLSUNDRY_POC_BILL_AMT = 2;
        private const int BILLSUNDRY_POC_PREVIOUS_BS_APPLIED_ON = 4;
        private const int BILLSUNDRY_POC_TAXIBLE_AMT = 6;
        private const int BILLSUNDRY_POC_OTHER_BS_AMOUNT = 8;
        private const int BILLSUNDRY_POC_OTHER_BS_APPLIED_ON = 9;
        private const int BILLSUNDRY_BASIS_ITEM_DESC = 10;

        private const int BS_ROUNDOFF_NORMAL = 0;
        private const int BS_ROUNDOFF_UPLIMIT = 1;
        private const int BS_ROUNDOFF_LOWLIMIT = 2;
        private const int BS_ROUNDOFF_NEAREST = 3;

        /// <summary>
        /// Unknown or null captions save as Subtractive, and unknown codes show an empty type.
        /// </summary>
        private int getBSTypeStr2No(string p_Str)
        {
            switch (p_Str)
            {
                case "Additive": return BS_ADDITIVE;
                case "Subtractive": return BS_SUBTRACTIVE;
                default: return BS_SUBTRACTIVE;
            }
        }
        private string getBSTypeNo2Str(int p_No)
        {
            switch (p_No)
            {
                case BS_SUBTRACTIVE: return "Subtractive";
                case BS_ADDITIVE: return "Additive";
                default: return String.Empty;
            }
        }

        private const int SPECIFY_TYPE_HERE = 0;
        private const int SPECIFY_TYPE_NARRATION = 1;

        private string getSpecifyTypeNo2Str(int no)
        {
            switch (no)
            {
                case SPECIFY_TYPE_HERE: return "Specify Acc. Here";
                case SPECIFY_TYPE_NARRATION: return "Specify Acc. in Voucher";
                default: return String.Empty;
            }
        }
        /// <summary>
        /// Unknown captions, null included, count as "Specify Acc. Here".
        /// </summary>
        private int getSpecifyTypeStr2No(string str)
        {
            switch (str)
            {
                case "Specify Acc. Here": return SPECIFY_TYPE_HERE;
                case "Specify Acc. in Voucher": return SPECIFY_TYPE_NARRATION;
                default: return SPECIFY_TYPE_HERE;
            }
        }

        private string getBasisNo2Str(int p_No)
        {
            switch (p_No)
            {
                case BILLSUNDRY_BASIS_ABS: return "Absolute Amount";
                case BILLSUNDRY_BASIS_PERCENT: return "Percentage";
                case BILLSUNDRY_BASIS_QTY: return "Per Main Qty.";
                case BILLSUNDRY_BASIS_ALTQTY: return "Per Alt. Qty.";
                case BILLSUNDRY_BASIS_PACKQTY: return "Per Packaging Qty.";
                default: return "Absolute Amount";
            }
        }
        /// <summary>
        /// Unknown captions save as Absolute Amount. Code 4 is not a basis, so loading it shows
        /// Absolute Amount.
        /// </summary>
        private int getBasisStr2No(string p_Str)
        {
            switch (p_Str)
            {
                case "Absolute Amount": return BILLSUNDRY_BASIS_ABS;
                case "Percentage": return BILLSUNDRY_BASIS_PERCENT;
                case "Per Main Qty.": return BILLSUNDRY_BASIS_QTY;
                case "Per Alt. Qty.": return BILLSUNDRY_BASIS_ALTQTY;
                case "Per Packaging Qty.": return BILLSUNDRY_BASIS_PACKQTY;
                default: return BILLSUNDRY_BASIS_ABS;
            }
        }

        /// <summary>
        /// Codes 8 and 9 both show as "Other Bill Sundry", and unknown codes show Nett Bill amount.
        /// </summary>
        private string getBasisOfNo2Str(int p_No)
        {
            switch (p_No)
            {
                case BILLSUNDRY_POC_ITEM_AMT: return "Items Basic Amt.";
                case BILLSUNDRY_POC_MRP_AMT: return "Total MRP of Items";
                case BILLSUNDRY_POC_BILL_AMT: return "Nett Bill amount";
                case BILLSUNDRY_POC_PREVIOUS_BS_APPLIED_ON: return "Previous Bill Sundry(s) Amount";
                case BILLSUNDRY_POC_TAXIBLE_AMT: return "Taxable Amount";
                case BILLSUNDRY_POC_OTHER_BS_AMOUNT: return "Other Bill Sundry";
                case BILLSUNDRY_POC_OTHER_BS_APPLIED_ON: return "Other Bill Sundry";
                case BILLSUNDRY_BASIS_ITEM_DESC: return "Item Description";
                default: return "Nett Bill amount";
            }
        }
        /// <summary>
        /// Example: "Other Bill Sundry" saves as 9 when BillSundryToCalc is "Applied On" and as 8
        /// otherwise. Unknown captions save as the Nett Bill amount code.
        /// </summary>
        private int getBasisOfStr2No(string p_Str)
        {
            switch (p_Str)
            {
                case "Items Basic Amt.": return BILLSUNDRY_POC_ITEM_AMT;
                case "Total MRP of Items": return BILLSUNDRY_POC_MRP_AMT;
                case "Nett Bill amount": return BILLSUNDRY_POC_BILL_AMT;
                case "Previous Bill Sundry(s) Amount": return BILLSUNDRY_POC_PREVIOUS_BS_APPLIED_ON;
                case "Taxable Amount": return BILLSUNDRY_POC_TAXIBLE_AMT;
                case "Other Bill Sundry": return BillSundry.BillSundryToCalc == "Applied On" ? BILLSUNDRY_POC_OTHER_BS_APPLIED_ON : BILLSUNDRY_POC_OTHER_BS_AMOUNT;
                case "Item Description": return BILLSUNDRY_BASIS_ITEM_DESC;
                default: return BILLSUNDRY_POC_BILL_AMT;
            }
        }
        /// <summary>
        /// Returns the normal code whenever rounding is off, whatever caption is still selected. An
        /// unrecognised caption with rounding on also gives the normal code.
        /// </summary>
        private int getRoundOffBasisStr2No(string p_Str)
        {
            if (!BillSundry.RoundOff) return BS_ROUNDOFF_NORMAL;
            switch (p_Str)
            {
                case "Upper Limit": return BS_ROUNDOFF_UPLIMIT;
                case "Lower Limit": return BS_ROUNDOFF_LOWLIMIT;
                case "Automatic": return BS_ROUNDOFF_NEAREST;
                default: return BS_ROUNDOFF_NORMAL;
            }
        }
        private string getRoundOffBasisNo2Str(int p_No)
        {
            switch (p_No)
            {
                case BS_ROUNDOFF_UPLIMIT: return "Upper Limit";
                case BS_ROUNDOFF_LOWLIMIT: return "Lower Limit";
                case BS_ROUNDOFF_NEAREST: return "Automatic";
                default: return "";
            }
        }

        /// <summary>
        /// Returns 0 for blank or non-numeric text, since TryParse sets the output to 0 on failure.
        /// </summary>
        private int parseIntSafe(string s) { int.TryParse(s, out int r); return r; }

        /// <summary>
        /// Validates the item-description formula only when its row is visible, and a blank formula
        /// passes. The text is bracketed if needed and upper-cased, then checked for allowed
        /// tokens, bracket counts, bracket order and doubled operators. On success the normalised
        /// text is written back. Example: "l1+l2*2" is stored as "(L1+L2*2)".
        /// </summary>
        private bool validateItemDescFormula()
        {
            if (ItemDescVisibility != Visibility.Visible)
            {
                return true;
            }

            // Only line references L1 to L20 are accepted.
            int Formulastartline = 1;
            int Formulaendline = 20;
            string formula = BillSundry.ItemDescription ?? "";

            if (string.IsNullOrWhiteSpace(formula))
            {
                return true;
            }

            // Wraps only when either end lacks a bracket; "(L1)+(L2)" already starts and ends with
            // one and is left as it is.
            if (!formula.StartsWith("(") || !formula.EndsWith(")"))
            {
                formula = "(" + formula + ")";
            }

            formula = formula.ToUpper();

            string errorMsg;
            if (!validateFormulaTokens(formula, Formulastartline, Formulaendline, out errorMsg))
            {
                PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                return false;
            }

            if (!checkBalancedBrackets(formula, out errorMsg))
            {
                PopupService.Instance.ShowWarning("Invalid Data !", errorMsg);
                return false;
            }

            if (!checkSequenceOfBrackets(formula, out errorMsg))
            {
                PopupService.Instance.ShowWarning("Invalid Data !", errorMsg);
                return false;
            }

            if (!checkOperandSequence(formula, out errorMsg))
            {
                PopupService.Instance.ShowWarning("Invalid Data !", errorMsg);
                return false;
            }

            formula = insertMultiplication(formula);
            BillSundry.ItemDescription = formula;
            return true;
        }

        /// <summary>
        /// Splits on the operators, brackets and "X", then requires every non-blank token to be a
        /// line reference in range or a number. Example: "(L3*2.5)" passes, while "(L21)" or
        /// "(ABC)" fail with a message listing [L1,L2,...,L20].
        /// </summary>
        private bool validateFormulaTokens(string formula, int startLine, int endLine, out string errorMsg)
        {
            errorMsg = "";
            char[] separators = { '+', '-', '*', 'X', '/', '(', ')' };
            string[] tokens = formula.Split(separators);
            string lineRange = "[";
            for (int i = startLine; i <= endLine; i++)
            {
                lineRange += "L" + i;
                if (i < endLine) lineRange += ",";
            }
            lineRange += "]";

            foreach (string token in tokens)
            {
                string trimmed = token.Trim();
                if (string.IsNullOrEmpty(trimmed)) continue;

                double temp;
                if (trimmed.StartsWith("L"))
                {
                    int lineNo;
                    if (!int.TryParse(trimmed.Substring(1), out lineNo) || lineNo < startLine || lineNo > endLine)
                    {
                        errorMsg = "Only Line Numbers " + lineRange + " or +,-,*,/,(,) Operators are allowed in Formula.";
                        return false;
                    }
                }
                else if (!double.TryParse(trimmed, out temp))
                {
                    errorMsg = "Only Line Numbers " + lineRange + " or +,-,*,/,(,) Operators are allowed in Formula.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts only; order is checked separately, so ")(" passes here.
        /// </summary>
        private bool checkBalancedBrackets(string formula, out string errorMsg)
        {
            errorMsg = "";
            int leftBrackets = 0, rightBrackets = 0;
            string temp = formula;
            for (int i = 0; i < temp.Length; i++)
            {
                char ch = temp[i];
                if (ch == '(') leftBrackets++;
                else if (ch == ')') rightBrackets++;
            }

            if (leftBrackets != rightBrackets)
            {
                errorMsg = "No. of Left Brackets and Right Brackets not same.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// At the first ")", looks backwards for the nearest bracket. A "(" pairs with it, both are
        /// removed and the shortened text is checked again; a ")" with no earlier "(" fails.
        /// Example: "(L1)(L2)" becomes "(L2)", then empty, and passes, while ")(L1(" fails at once.
        /// </summary>
        private bool checkSequenceOfBrackets(string formula, out string errorMsg)
        {
            errorMsg = "";
            int len = formula.Length;
            for (int i = 0; i < len; i++)
            {
                if (formula[i] == ')')
                {
                    string subFormula = formula.Substring(0, i);
                    bool foundPair = false;
                    for (int j = 1; j <= i; j++)
                    {
                        char ch = subFormula[i - j];
                        if (ch == '(')
                        {
                            foundPair = true;
                            string newFormula = formula.Substring(0, i - j) + formula.Substring(i + 1);
                            // Removing the last pair leaves nothing more to check.
                            if (string.IsNullOrEmpty(newFormula)) return true;
                            return checkSequenceOfBrackets(newFormula, out errorMsg);
                        }
                        else if (ch == ')')
                        {
                            errorMsg = "Sequence of Brackets not correct.";
                            return false;
                        }
                    }
                    if (!foundPair)
                    {
                        errorMsg = "Sequence of Brackets not correct.";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rejects two of + - * / in a row, ignoring spaces between them; any other character,
        /// including "X" and brackets, resets the check. Example: "(L1+-L2)" and "(L1+ *L2)" fail,
        /// while "(L1+(-L2))" passes.
        /// </summary>
        private bool checkOperandSequence(string formula, out string errorMsg)
        {
            errorMsg = "";
            bool prevWasOperator = false;
            string temp = formula;
            for (int i = 0; i < temp.Length; i++)
            {
                char ch = temp[i];
                if (ch == '+' || ch == '-' || ch == '*' || ch == '/')
                {
                    if (prevWasOperator)
                    {
                        errorMsg = "Two Consecutive Operators not allowed.";
                        return false;
                    }
                    prevWasOperator = true;
                }
                else if (ch != ' ')
                {
                    prevWasOperator = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts "*" at each adjacent ")(" and restarts the scan after every insertion. Example:
        /// "(L1)(L2)(L3)" becomes "(L1)*(L2)*(L3)".
        /// </summary>
        private string insertMultiplication(string formula)
        {
            int len = formula.Length;
            for (int i = 0; i < len - 1; i++)
            {
                if (formula[i] == ')' && formula[i + 1] == '(')
                {
                    formula = formula.Substring(0, i + 1) + "*" + formula.Substring(i + 1);
                    return insertMultiplication(formula);
                }
            }
            return formula;
        }

        /// <summary>
        /// Values read by the key-handling host: the form tag, the state, and input mode 2 for
        /// modify or 1 for create.
        /// </summary>
        public string FormTag => "MASTER";
        public int FormState => 0;
        int IKeyHandler.InputMode => (_mode == FormOpenType.MODIFY) ? 2 : 1;

        private bool _keyPressed;
        public bool KeyPressed
        {
            get => _keyPressed;
            set => _keyPressed = value;
        }

        /// <summary>
        /// Copy, previous and next are offered only in modify mode, and printing never.
        /// </summary>
        public bool AllowCopyRec => _mode == FormOpenType.MODIFY;
        public bool AllowPrevRec => _mode == FormOpenType.MODIFY;
        public bool AllowNextRec => _mode == FormOpenType.MODIFY;
        public bool AllowPrintRec => false;

        public void saveRec()
        {
            saveBillSundry(null);
        }

        /// <summary>
        /// Deletion needs the delete permission and rights for the old name, and runs only for a
        /// loaded record with a positive code. Existing transactions block it, listing their tables
        /// when known.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete(MastTag.BILLSUNDRY)())
            {
                Presentation.Services.PopupService.Instance.ShowError("Can't Proceed !!",
                    "You are not allowed to delete this master.");
                return;
            }
            if (!HoBoMasterRights.canDelete((int)MastTag.BILLSUNDRY, _oldAccName))
                return;

            if (_mode == FormOpenType.MODIFY && _bsCode > 0)
            {
                string txnTables = "";
                var masterService = new MasterService();
                if (masterService.isTranExistForMaster(_bsCode, (int)MastTag.BILLSUNDRY, ref txnTables))
                {
                    PopupService.Instance.ShowError("Cannot Delete",
                        String.IsNullOrEmpty(txnTables) ? "Transactions exist for this master." : txnTables);
                    return;
                }
                // A result of 1 from the Yes/No prompt runs the delete; a successful delete raises
                // RequestClose once its popup is dismissed.
                PopupService.Instance.ShowMessageWithResult(
                    MessageBoxType.Attention,
                    "Delete ?", "Delete this master ?", "Yes", "No",
                    new Action<int>((int result) =>
                    {
                        if (result == 1)
                        {
                            string err = "";
                            if (new MasterService().deleteMasterByCode(_bsCode, ref err))
                            {
                                PopupService.Instance.ShowSuccess("Deleted", "Bill Sundry deleted successfully.", () =>
                                {
                                    RequestClose?.Invoke(this, EventArgs.Empty);
                                });
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Delete Failed", err);
                            }
                        }
                    }));
            }
        }

        public void quitRec()
        {
        }

        /// <summary>
        /// Opens a new create-mode form preloaded from the current record's stored data and shows
        /// it in place of this page.
        /// </summary>
        public void copyRec()
        {
            if (_mode == FormOpenType.MODIFY && !String.IsNullOrEmpty(_oldAccName))
            {
                long billSundryCode = CommonFnc.masterName2Code(_oldAccName, (int)MastTag.BILLSUNDRY);
                // Codes from 1 to 999 are refused with the pre-defined-master message.
                if (billSundryCode > 0 && billSundryCode < 1000)
                {
                    PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                    return;
                }

                var dto = bsMast.getBsMastByName(_oldAccName);
                if (dto == null) return;

                // loadFieldsFromDTO runs in create mode here, so no code, old name or transaction
                // state is carried over to the copy.
                var page = new BSMast(FormOpenType.CREATE);
                var vm = (BSMastViewModel)page.DataContext;
                vm.loadFieldsFromDTO(dto);

                NavigationService.Instance.GoBack();
                NavigationService.Instance.NavigateTo(page);
            }
        }

        /// <summary>
        /// Loads the record before the current one, using the old name as the position. The loaded
        /// record becomes the new position because loading in modify mode updates _oldAccName.
        /// Nothing happens outside modify mode or without a loaded code.
        /// </summary>
        public void prevRec()
        {
            if (_mode != FormOpenType.MODIFY || _bsCode <= 0) return;

            var masterService = new MasterService();
            long prevCode = masterService.getPrevMaster(_oldAccName, (short)MastTag.BILLSUNDRY);
            if (prevCode != 0)
            {
                string prevName = CommonFnc.masterCode2Name((int)prevCode);
                if (!String.IsNullOrEmpty(prevName))
                {
                    loadFieldsFromDTO(prevName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Same as prevRec but moves forward, warning when there is no next record.
        /// </summary>
        public void nextRec()
        {
            if (_mode != FormOpenType.MODIFY || _bsCode <= 0) return;

            var masterService = new MasterService();
            long nextCode = masterService.getNextMaster(_oldAccName, (short)MastTag.BILLSUNDRY);
            if (nextCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)nextCode);
                if (!String.IsNullOrEmpty(nextName))
                {
                    loadFieldsFromDTO(nextName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        public void printRec()
        {
        }

        private string _blockedStatusText = "";
        public string BlockedStatusText
        {
            get => _blockedStatusText;
            set { _blockedStatusText = value; OnPropertyChanged(nameof(BlockedStatusText)); }
        }

        private bool _isBlockedStatusVisible = false;
        public bool IsBlockedStatusVisible
        {
            get => _isBlockedStatusVisible;
            set { _isBlockedStatusVisible = value; OnPropertyChanged(nameof(IsBlockedStatusVisible)); }
        }

        /// <summary>
        /// Both flags give the combined message; otherwise the one set flag is named, and with
        /// neither set the label is cleared and hidden.
        /// </summary>
        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            if (masterBlocked && masterDeactive)
            {
                BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterBlocked)
            {
                BlockedStatusText = "[This master has been BLOCKED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterDeactive)
            {
                BlockedStatusText = "[This master has been DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else
            {
                BlockedStatusText = "";
                IsBlockedStatusVisible = false;
            }
        }

        private string _userDetailsText = "";
        public string UserDetailsText
        {
            get => _userDetailsText;
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }

        private bool _isUserDetailsVisible = false;
        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        /// <summary>
        /// Shows the approval and checklist caption in modify mode only; an empty caption hides the
        /// label.
        /// </summary>
        private void updateUserDetailsLabel(BSMastDTO dto)
        {
            string label = (_mode == FormOpenType.MODIFY)
                ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false)
                : "";
            UserDetailsText = label;
            IsUserDetailsVisible = !string.IsNullOrEmpty(label);
        }
    }
}
