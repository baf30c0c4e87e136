using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Controller;
using Controller.Helpers;
using Controller.OCR;
using Controller.Services;
using Domain.Masters;
using Microsoft.VisualBasic;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// A single OCR-extracted master row. It wraps an <see cref="OcrPendingMasterDTO"/> and exposes
    /// kind-aware, validated properties for the grid's inline editors. Static lookup lists
    /// (groups, UQCs, states, etc.) are injected from <see cref="OcrMasterMappingDataDTO"/>, and
    /// the row computes its own validity state for the review-checklist indicator column.
    /// </summary>
    public class OcrMasterRowViewModel : INotifyPropertyChanged
    {
        private readonly OcrPendingMasterDTO _dto;
        private readonly OcrMasterMappingDataDTO _data;

        private bool _isCreate;

        // Backing fields
        private string _mapToName;
        private string _name;
        private string _nameConflict;
        private string _alias;
        private string _printName;
        private string _parentGroup;
        private string _gstNo;
        private string _stateName;
        private string _opBalText;
        private string _drCr;
        private string _dealerType;
        private string _mobile;
        private string _email;
        private string _address;
        private string _bankName;
        private string _ifsc;
        private string _accNo;
        private string _mainUnit;
        private string _altUnit;
        private string _conversionFactorText;
        private string _taxCategory;
        private string _hsnCode;
        private string _uqc;
        private string _uqcEInvoice;
        private string _uqcEWayBill;
        private string _bsType;
        private string _bsNature;
        private string _bsBasis;
        private string _bsAppliedOn;

        // Lookup caches
        private string _grpCacheKey;
        private bool _grpCacheVal;
        private string _mapCacheKey;
        private bool _mapCacheVal;
        private string _gstStateCacheKey;
        private string _gstStateCacheVal;

        public OcrMasterRowViewModel(OcrPendingMasterDTO dto, OcrMasterMappingDataDTO data)
        {
            _dto = dto;
            _data = data;
            // Create and Map are the only two states. IsCreate and IsMap are both derived from
            // this one flag, so they can never disagree.
            _isCreate = dto.Action == OcrMasterAction.Create;

            _mapToName = dto.MapToName;
            _name = dto.Name;
            _alias = dto.Alias;
            _printName = dto.PrintName;
            _parentGroup = dto.ParentGroup;
            _gstNo = dto.GSTNo;
            // Normalise the AI-extracted state ("Haryana/06") onto an exact StateList entry
            // (or "") so the grid can bind straight to it.
            _stateName = resolveOcrState(dto.StateName, data?.StateList);
            _mobile = dto.Mobile;
            _email = dto.Email;
            _address = dto.Address;
            _bankName = dto.BankName;
            _ifsc = dto.IFSC;
            _accNo = dto.AccNo;

            // Opening balance always starts at zero; Dr/Cr defaults to "C" unless a value was supplied.
            _opBalText = "0";
            _drCr = string.IsNullOrWhiteSpace(dto.DrCr) ? "C" : dto.DrCr;
            _dealerType = CommonFnc.getDealerStr(dto.TypeOfDealer);

            _mainUnit = dto.MainUnit;
            _altUnit = dto.AltUnit;
            _taxCategory = dto.TaxCategory;
            _hsnCode = dto.HSNCode;
            // The invariant culture keeps the "." separator that tryParseFactor expects. For
            // example, 2.5 becomes "2.5", 12 becomes "12" and 1.234567 becomes "1.2346".
            _conversionFactorText = dto.ConversionFactor.ToString("0.####", CultureInfo.InvariantCulture);

            _uqc = dto.UQC;
            _uqcEInvoice = dto.UQCEInvoice;
            _uqcEWayBill = dto.UQCEWayBill;

            _bsType = string.IsNullOrWhiteSpace(dto.BSType) ? "Additive" : dto.BSType;
            _bsNature = string.IsNullOrWhiteSpace(dto.BSNature) ? "Others" : dto.BSNature;
            _bsBasis = string.IsNullOrWhiteSpace(dto.BSBasis) ? "Percentage" : dto.BSBasis;
            // EMPTY (not the default) when not chosen.
            _bsAppliedOn = dto.BSAppliedOn ?? string.Empty;
        }

        // ================= Backing-model pass-throughs =================

        public OcrMasterKind Kind => _dto.Kind;
        public string OcrName => _dto.OcrName;
        public bool IsUnit => Kind == OcrMasterKind.Unit;
        public bool IsItem => Kind == OcrMasterKind.Item;
        public bool IsAccount => Kind == OcrMasterKind.Account;
        public bool IsBillSundry => Kind == OcrMasterKind.BillSundry;
        /// <summary>
        /// Shown for unit, item and bill sundry rows, because those kinds carry no opening balance.
        /// </summary>
        public bool IsNotAccount => !IsAccount; // hides op.bal/mapping for kinds that have none

        /// <summary>The master-table this row belongs to, for the kind legend and Map-dialog caption.</summary>
        public string KindLabel => IsUnit ? "Unit" : IsItem ? "Item" : IsBillSundry ? "Bill Sundry" : "Account";

        /// <summary>True for a new master that gets created; false when mapped onto an existing one.</summary>
        public bool IsCreate
        {
            get => _isCreate;
            // Setting false only re-notifies. Unchecking one radio button must not flip the
            // action; only the radio being checked chooses it.
            set { if (value) SetAction(true); else Raise(); }
        }

        /// <summary>True when this OCR master is mapped onto an existing user master.</summary>
        public bool IsMap
        {
            get => !_isCreate;
            set { if (value) SetAction(false); else Raise(); }
        }

        private void SetAction(bool create)
        {
            // This guard stops a repeated radio click from clearing the name conflict and
            // revalidating.
            if (_isCreate == create) return;
            _isCreate = create;
            _nameConflict = null;         // a different name is being tried - recheck on demand
            Raise(nameof(IsCreate)); Raise(nameof(IsMap));
            RaiseAll();
        }

        #region Properties

        /// <summary>Name of the existing master to map onto. Only meaningful when <see cref="IsMap"/>.</summary>
        public string MapToName
        {
            get => _mapToName;
            set { _mapToName = value; Raise(); RaiseAll(); }
        }

        /// <summary>masterType used when resolving the map target (8 = unit, 6 = item, 9 = bill sundry, 2 = account).</summary>
        public short MapMasterType => IsUnit ? (short)8 : IsItem ? (short)6 : IsBillSundry ? (short)9 : (short)2;

        /// <summary>Canonical recType stored on a unit/item/bill sundry/account master row.</summary>
        public int MapRecType => IsUnit ? 7 : IsItem ? 3
            : IsBillSundry ? 9 : 1;

        public string Name
        {
            get => _name;
            set
            {
                // Returning early on an unchanged value stops the Print Name mirror from firing
                // again when the binding writes back the same text.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                // Mirror the typed name into Print Name while Print Name is still untouched/empty -
                // the pair moves together until the user edits Print Name by hand.
                if (string.IsNullOrEmpty(_printName)
                    || string.Equals(_printName, _name, StringComparison.OrdinalIgnoreCase))
                    PrintName = value;
                _name = value;
                _nameConflict = null;     // typed value changed - clear any stale taken-name warning
                Raise(); RaiseAll();
            }
        }

        /// <summary>
        /// Sets the taken-name warning from the backend taken-name check (shown as an alert).
        /// Raised without Name's print-name mirroring - a conflict message must never be typed
        /// into Print Name.
        /// </summary>
        public void SetNameConflict(string message)
        {
            _nameConflict = message;
            RaiseAll();
        }

        public string Alias
        {
            get => _alias;
            set { _alias = value; Raise(); RaiseAll(); }
        }

        public string PrintName
        {
            get => _printName;
            set { _printName = value; Raise(); }
        }

        public string ParentGroup
        {
            get => _parentGroup;
            set { _parentGroup = value; Raise(); RaiseAll(); }
        }

        public string GSTNo
        {
            get => _gstNo;
            set { _gstNo = value; Raise(); RaiseAll(); }
        }

        public string StateName
        {
            get => _stateName;
            set { _stateName = value; Raise(); RaiseAll(); }
        }

        public string OpBalText
        {
            get => _opBalText;
            set { _opBalText = value; Raise(); RaiseAll(); }
        }

        public string DrCr
        {
            get => _drCr;
            set { _drCr = value; Raise(); }
        }

        public string DealerType
        {
            get => _dealerType;
            set { _dealerType = value; Raise(); Raise(nameof(IsGstinRequired)); RaiseAll(); }
        }

        public string Mobile { get => _mobile; set { _mobile = value; Raise(); } }
        public string Email { get => _email; set { _email = value; Raise(); } }
        public string Address { get => _address; set { _address = value; Raise(); } }
        public string BankName { get => _bankName; set { _bankName = value; Raise(); } }
        public string IFSC { get => _ifsc; set { _ifsc = value; Raise(); } }
        public string AccNo { get => _accNo; set { _accNo = value; Raise(); } }

        /// <summary>True when the chosen dealer type is a registered one, so a GSTIN must be given.</summary>
        public bool IsGstinRequired
        {
            get
            {
                int code = DealerTypeCode();
                // Codes 1 to 3 count as registered and need a GSTIN. Code 0 is treated as
                // un-registered elsewhere, and DealerTypeCode also returns 0 when the lookup
                // throws.
                return code == 1 || code == 2 || code == 3;
            }
        }

        public string MainUnit
        {
            get => _mainUnit;
            set
            {
                // WinForms parity: the alt unit mirrors main unit while both are equal (or alt is
                // empty). Tracked by value - after a main-unit EDIT the alt still mirrors, and must
                // follow the edit while that pairing holds.
                bool mirrorAlt = string.IsNullOrWhiteSpace(_altUnit) ||
                    string.Equals(_altUnit.Trim(), (_mainUnit ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
                _mainUnit = value;
                Raise();
                if (mirrorAlt) { _altUnit = value; Raise(nameof(AltUnit)); }
                // This runs after both units are updated, so the match test sees the new pair.
                ResetFactorWhenUnitsMatch();   // tied units always factor exactly 1
                Raise(nameof(ShowConversionFactor));
                RaiseAll();
            }
        }

        /// <summary>Tying alt to main (either side) resets the factor to 1 and hides it - WinForms parity.</summary>
        public string AltUnit
        {
            get => _altUnit;
            set { _altUnit = value; Raise(); ResetFactorWhenUnitsMatch(); Raise(nameof(ShowConversionFactor)); RaiseAll(); }
        }

        public string ConversionFactorText
        {
            get => _conversionFactorText;
            set { _conversionFactorText = value; Raise(); RaiseAll(); }
        }

        public string TaxCategory
        {
            get => _taxCategory;
            set { _taxCategory = value; Raise(); RaiseAll(); }
        }

        /// <summary>
        /// Tax category is shown (and required) only under the Sales Tax compliance setting.
        /// </summary>
        public bool IsTaxCategoryRequired => Controller.Constants.CompSettings.SalesTaxReports;

        public string HSNCode
        {
            get => _hsnCode;
            set { _hsnCode = value; Raise(); RaiseAll(); }
        }

        public string UQC
        {
            get => _uqc;
            set { _uqc = value; Raise(); RaiseAll(); }
        }

        public string UQCEInvoice
        {
            get => _uqcEInvoice;
            set { _uqcEInvoice = value; Raise(); RaiseAll(); }
        }

        public string UQCEWayBill
        {
            get => _uqcEWayBill;
            set { _uqcEWayBill = value; Raise(); RaiseAll(); }
        }

        public string BSType
        {
            get => _bsType;
            set { _bsType = value; Raise(); RaiseAll(); }
        }

        public string BSNature
        {
            get => _bsNature;
            set
            {
                // "Explicitly chosen" under the OLD default is not explicit under the NEW one -
                // reset, so the applied-on value follows the new default.
                var oldDefault = OcrBsOptions.DefaultAppliedOn(_bsNature, _bsBasis);
                _bsNature = value;
                Raise();
                // Applied-on follows the new default only if it still equals the old one. A value
                // the user picked by hand is kept.
                if (string.Equals(_bsAppliedOn, oldDefault, StringComparison.Ordinal))
                { _bsAppliedOn = OcrBsOptions.DefaultAppliedOn(_bsNature, _bsBasis); Raise(nameof(BSAppliedOn)); }
                RaiseAll();
            }
        }

        public string BSBasis
        {
            get => _bsBasis;
            set
            {
                _bsBasis = value;
                Raise();
                // A valid Applied-on choice survives a basis change. One that the new basis does
                // not offer is replaced by the default, which may be "" when the basis offers no
                // options.
                if (!ListContains(BSAppliedOnOptions, _bsAppliedOn))
                {
                    _bsAppliedOn = OcrBsOptions.DefaultAppliedOn(_bsNature, _bsBasis);
                    Raise(nameof(BSAppliedOn));
                }
                Raise(nameof(BSAppliedOnOptions)); Raise(nameof(ShowBSAppliedOn)); RaiseAll();
            }
        }

        public string BSAppliedOn
        {
            get => _bsAppliedOn;
            set { _bsAppliedOn = value; Raise(); RaiseAll(); }
        }

        #endregion

        #region Lookup lists (immutable masters, set once per preview)

        public List<string> BSTypes => _data.BSTypes;
        public List<string> BSNatures => _data.BSNatures;
        public List<string> BSBases => _data.BSBases;
        public List<string> BSAppliedOnOptions => OcrBsOptions.AppliedOn(BSBasis);

        /// <summary>Shown only for a bill sundry whose basis offers Applied-on choices.</summary>
        public bool ShowBSAppliedOn => IsBillSundry && BSAppliedOnOptions.Count > 0;

        public List<string> AccountGroups => _data.AccountGroups;
        public List<string> DealerTypes => _data.DealerTypes;
        public List<string> ItemGroups => _data.ItemGroups;

        public List<string> TaxCategories => _data.TaxCategories;

        public List<string> StateList => _data.StateList;
        public List<string> UqcList => _data.UqcList;
        public List<string> UqcEInvoiceList => _data.UqcEInvoiceList;
        public List<string> UqcEWayBillList => _data.UqcEWayBillList;

        /// <summary>Alt unit applies to items only, and only when the alt-unit setting is on.</summary>
        public bool ShowAltUnit => IsItem && _data.ShowAltUnit;

        /// <summary>
        /// The conversion factor is only meaningful between two DIFFERENT units - when alt unit
        /// ties the main unit the factor is pinned at 1 (WinForms parity).
        /// </summary>
        public bool ShowConversionFactor =>
            ShowAltUnit && !string.IsNullOrWhiteSpace(AltUnit) && !UnitsMatch();

        private bool UnitsMatch() =>
            string.Equals((AltUnit ?? string.Empty).Trim(), (MainUnit ?? string.Empty).Trim(),
                StringComparison.OrdinalIgnoreCase);

        private void ResetFactorWhenUnitsMatch()
        {
            // An empty alt unit never pins the factor, even though "" would match an empty main
            // unit.
            if (!UnitsMatch() || string.IsNullOrWhiteSpace(AltUnit)) return;
            if (_conversionFactorText != "1")
            {
                _conversionFactorText = "1";
                Raise(nameof(ConversionFactorText));
            }
        }

        /// <summary>UQC fields only matter for units under the matching compliance settings.</summary>
        public bool ShowUqc => IsUnit && _data.RequireUqc;
        public bool ShowUqcEInvoice => IsUnit && _data.RequireUqcEInvoice;
        public bool ShowUqcEWayBill => IsUnit && _data.RequireUqcEWayBill;

        #endregion

        #region Validation & review state

        /// <summary>Empty when the row is ready; otherwise a short reason shown on the red indicator.</summary>
        public string ValidationMessage => Validate();

        /// <summary>True when every required input for this row's action is present and valid.</summary>
        public bool IsReady => string.IsNullOrEmpty(Validate());

        /// <summary>Indicator glyph. Scheme: ✓ = ready to create, ⇄ = mapped onto an existing
        /// master, △ = needs attention (hover for the reason).</summary>
        public string StatusChip => !IsReady ? "△" : IsMap ? "⇄" : "✓";

        public string AlertMessage
        {
            get
            {
                // Map rows are only checked for their target in Validate, so the alert stays blank
                // for them.
                if (IsMap) return string.Empty;   // a mapped row carries a name on purpose - never an alert
                // A taken name reported by the backend check wins over the live rules.
                if (!string.IsNullOrEmpty(_nameConflict)) return _nameConflict;
                if (IsUnit) return UnitSemantic();
                // Items have no lighter live check, so the alert shows the full item rule set,
                // including the rules for blank fields.
                if (IsItem) return validateItem();
                if (IsBillSundry) return BsSemantic();
                return AccountSemantic();
            }
        }

        /// <summary>Unit screen: Name != Alias, UQC list membership while compliance flags are on.</summary>
        private string UnitSemantic()
        {
            if (AliasEqualsName()) return "Unit Name and Alias cannot be same.";
            // While a compliance flag is on, a prefix the user is still typing is not flagged. The
            // stricter validateUnit still blocks it from being ready.
            if (_data.RequireUqc && !ListContains(_data.UqcList, UQC) && !couldStillMatch(_data.UqcList, UQC)) return "Invalid UQC.";
            if (_data.RequireUqcEInvoice && !ListContains(_data.UqcEInvoiceList, UQCEInvoice) && !couldStillMatch(_data.UqcEInvoiceList, UQCEInvoice)) return "Invalid UQC for E-Invoice.";
            if (_data.RequireUqcEWayBill && !ListContains(_data.UqcEWayBillList, UQCEWayBill) && !couldStillMatch(_data.UqcEWayBillList, UQCEWayBill)) return "Invalid UQC For E-Way Bill.";
            return string.Empty;
        }

        /// <summary>BSType/BSNature/BSBasis are combo data-source members - live typing must
        /// also accept a value still being typed, or the red △ lingers until blur.</summary>
        private string BsSemantic()
        {
            if (AliasEqualsName()) return "Bill Sundry Name and Alias cannot be same.";
            if (!ListContains(BSTypes, BSType) && !couldStillMatch(BSTypes, BSType)) return "Invalid Type.";
            if (!ListContains(BSNatures, BSNature) && !couldStillMatch(BSNatures, BSNature)) return "Invalid Nature.";
            if (!ListContains(BSBases, BSBasis) && !couldStillMatch(BSBases, BSBasis)) return "Invalid Amount Calculation basis.";
            if (ShowBSAppliedOn && !ListContains(BSAppliedOnOptions, BSAppliedOn)
                && !couldStillMatch(BSAppliedOnOptions, BSAppliedOn)) return "Invalid Applied on.";
            return string.Empty;
        }

        /// <summary>Live account checks: Name != Alias, parent group / state actually exist.</summary>
        private string AccountSemantic()
        {
            if (AliasEqualsName()) return "Account Name and Alias cannot be the same.";
            // A blank group is tolerated in the live alert. validateAccount is the check that
            // rejects it.
            if (!string.IsNullOrWhiteSpace(ParentGroup) && !ParentGroupExists(MasterConstants.AGRP_MAST)) return "Invalid Parent Group.";
            if (!string.IsNullOrWhiteSpace(StateName) && !ListContains(StateList, StateName) && !couldStillMatch(StateList, StateName)) return "Invalid State.";
            if (DealerTypeCode() == 0 && !string.IsNullOrWhiteSpace(GSTNo))
                return "GSTIN is set, but 'Type of Dealer' is Un-Registered.";
            return gstinStateMismatch();
        }

        private bool AliasEqualsName() =>
            !string.IsNullOrWhiteSpace(Alias) && string.Equals((Name ?? string.Empty).Trim(), Alias.Trim(), StringComparison.OrdinalIgnoreCase);

        private bool ParentGroupExists(int masterType)
        {
            var p = (ParentGroup ?? string.Empty).Trim();
            if (p.Length == 0) return false;
            // The separator keeps the master type and the name from running together in the key.
            // The comparison ignores case, so a case-only edit reuses the cached result instead of
            // probing again.
            var key = masterType.ToString(CultureInfo.InvariantCulture) + "\u0001" + p;
            if (!string.Equals(key, _grpCacheKey, StringComparison.OrdinalIgnoreCase))
            {
                _grpCacheKey = key;
                // This probe goes to the master tables, which is why it is cached by key rather
                // than run on every notification.
                _grpCacheVal = MasterHelper.MasterNameExist(p, masterType, false);
            }
            return _grpCacheVal;
        }

        // Live Map-validity probe - same lazy keyed cache as the group probe, so the check
        // re-runs only when the map target actually changes.
        private bool mapTargetExists()
        {
            var p = (MapToName ?? string.Empty).Trim();
            if (p.Length == 0) return false;
            // All MapMasterType values are single digits, so the key splits unambiguously even
            // without a separator.
            var key = MapMasterType.ToString(CultureInfo.InvariantCulture) + p;
            if (!string.Equals(key, _mapCacheKey, StringComparison.OrdinalIgnoreCase))
            {
                _mapCacheKey = key;
                // A code above 0 means the named master exists for this kind.
                _mapCacheVal = MasterHelper.masterName2CodeIfExist(p, MapMasterType) > 0;
            }
            return _mapCacheVal;
        }

        /// <summary>
        /// Forces a fresh group probe on the next validation pass. Call after a commit has
        /// grown the master table.
        /// </summary>
        public void InvalidateGroupCache()
        {
            _grpCacheKey = null;
            // Only the group probe is cleared here; the map and GSTIN caches keep their entries.
            RaiseAll();    // re-run validation
        }

        /// <summary>
        /// Recomputes the validity reason. Kind-aware so a unit / stock item / bill sundry / account
        /// each get their full rule set, plus - in Map mode - a check that the mapped-to master
        /// is actually chosen and exists in the matching master list.
        /// </summary>
        private string Validate()
        {
            // Map mode must name an existing master to map onto.
            if (IsMap)
            {
                // In Map mode every other rule is skipped. Name, alias and group are not judged
                // for a mapped row.
                if (!mapTargetExists())
                    return "Select an existing " + KindLabel.ToLowerInvariant() + " to map \"" + OcrName + "\" to.";
                return string.Empty;
            }

            // A taken name beats the per-kind rules.
            if (!string.IsNullOrEmpty(_nameConflict)) return _nameConflict;

            if (IsUnit) return validateUnit();
            if (IsItem) return validateItem();
            if (IsBillSundry) return validateBillSundry();
            return validateAccount();
        }

        /// <summary>Unit screen - not-empty, != alias, plus the UQC membership rules under the
        /// matching compliance flags.</summary>
        private string validateUnit()
        {
            if (string.IsNullOrWhiteSpace(Name)) return "Unit Name cannot be blank.";
            if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(Name.Trim(), Alias.Trim(), StringComparison.OrdinalIgnoreCase))
                return "Unit Name and Alias cannot be same.";

            if (_data.RequireUqc)
            {
                if (string.IsNullOrWhiteSpace(UQC)) return "Please specify UQC for GST e-Return.";
                // Unlike the live alert, a partial prefix fails here, so a row is ready only with
                // an exact list entry.
                if (!ListContains(_data.UqcList, UQC)) return "Invalid UQC.";
            }
            if (_data.RequireUqcEInvoice)
            {
                if (string.IsNullOrWhiteSpace(UQCEInvoice)) return "Please specify UQC for E-Invoice.";
                if (!ListContains(_data.UqcEInvoiceList, UQCEInvoice)) return "Invalid UQC for E-Invoice.";
            }
            if (_data.RequireUqcEWayBill)
            {
                if (string.IsNullOrWhiteSpace(UQCEWayBill)) return "Please specify UQC for E-Way Bill.";
                if (!ListContains(_data.UqcEWayBillList, UQCEWayBill)) return "Invalid UQC For E-Way Bill.";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bill Sundry - Name/Alias plus the BSType / BSNature / BSBasis / BSAppliedOn values,
        /// which are legal only inside each combo's own data source.
        /// </summary>
        private string validateBillSundry()
        {
            if (string.IsNullOrWhiteSpace(Name)) return "Bill Sundry Name cannot be blank.";
            if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(Name.Trim(), Alias.Trim(), StringComparison.OrdinalIgnoreCase))
                return "Bill Sundry Name and Alias cannot be same.";

            if (!ListContains(BSTypes, BSType)) return "Please select a valid Type.";
            if (!ListContains(BSNatures, BSNature)) return "Please select a valid Nature.";
            if (!ListContains(BSBases, BSBasis)) return "Please select a valid Amount Calculation basis.";
            // Applied-on is judged only when the basis offers options. Otherwise ToDto writes "".
            if (ShowBSAppliedOn && !ListContains(BSAppliedOnOptions, BSAppliedOn)) return "Please select a valid Applied on.";
            return string.Empty;
        }

        /// <summary>
        /// Stock item - name, alias, group, units, tax category and the HSN code rule.
        /// </summary>
        private string validateItem()
        {
            if (string.IsNullOrWhiteSpace(Name)) return "Name is required.";
            if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(Name.Trim(), Alias.Trim(), StringComparison.OrdinalIgnoreCase))
                return "Item Name and Alias cannot be the same.";
            if (string.IsNullOrWhiteSpace(ParentGroup)) return "Please select a Group.";
            // Items probe their group with master type 5, while accounts use 1.
            if (!ParentGroupExists(MasterConstants.IGRP_MAST)) return "Invalid item group name.";

            if (string.IsNullOrWhiteSpace(MainUnit)) return "Main Unit is required.";
            if (ShowAltUnit && string.IsNullOrWhiteSpace(AltUnit)) return "Alt Unit is required.";
            if (Controller.Constants.CompSettings.SalesTaxReports && string.IsNullOrWhiteSpace(TaxCategory)) return "Please select a Tax Category.";

            if (!string.IsNullOrWhiteSpace(HSNCode))
            {
                // Numeric only, 2-8 digits.
                if (!HSNCode.Trim().All(char.IsDigit)) return "The specified HSN/SAC code must consist of numeric values only.";
                int len = HSNCode.Trim().Length;
                if (len < 2 || len > 8) return "The specified HSN/SAC code must contain a minimum of 2 digits and a maximum of 8 digits.";
            }
            return string.Empty;
        }

        /// <summary>
        /// Account - the WinForms account rules, in the same order and with the same reason text.
        /// </summary>
        private string validateAccount()
        {
            // 1 Master name is blank
            if (string.IsNullOrWhiteSpace(Name)) return "Master name is blank";

            // 2 Name and Alias cannot be the same
            if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(Name.Trim(), Alias.Trim(), StringComparison.OrdinalIgnoreCase))
                return "Account Name and Alias cannot be the same.";

            // 3 Group Name can't be blank
            if (string.IsNullOrWhiteSpace(ParentGroup)) return "Group Name can't be blank";
            // 4 Invalid group name
            if (!ParentGroupExists(MasterConstants.AGRP_MAST)) return "Invalid Parent Group.";

            // 5 State is required
            if (string.IsNullOrWhiteSpace(StateName)) return "State is required.";
            // 6 Invalid state
            if (!ListContains(StateList, StateName)) return "Invalid State.";

            // 7 GSTIN given, but dealer type is Un-Registered
            if (DealerTypeCode() == 0 && !string.IsNullOrWhiteSpace(GSTNo))
                return "You have specified GSTIN, but 'Type of Dealer' is Un-Registered.";

            // 8 GSTIN is required for a registered dealer
            if (IsGstinRequired && string.IsNullOrWhiteSpace(GSTNo)) return "GSTIN is required for a registered dealer.";

            // 9 State in GSTIN vs the chosen State. Only judged against a recognised StateList entry.
            var mismatch = gstinStateMismatch();
            if (mismatch.Length > 0) return mismatch;

            return string.Empty;
        }

        /// <summary>
        /// Mismatch note between the GSTIN's state code and the chosen State - shown to the user
        /// before Create. Empty when there is nothing to report (no GSTIN yet, not 15 chars, the
        /// chosen state is unknown, or the values agree).
        /// </summary>
        public string GstinStateMismatch => IsAccount && !IsMap ? gstinStateMismatch() : string.Empty;

        private string gstinStateMismatch()
        {
            var gst = (GSTNo ?? string.Empty).Trim().ToUpperInvariant();
            var chosen = (StateName ?? string.Empty).Trim();
            // Only a 15-character GSTIN and a known state are compared. Anything shorter stays
            // silent, so the user can keep typing.
            if (gst.Length != 15 || !ListContains(StateList, chosen)) return string.Empty;

            var cacheKey = chosen + "|" + gst;
            // The result is cached even when it is empty, so an unchanged pair skips the
            // state-code lookups.
            if (string.Equals(cacheKey, _gstStateCacheKey, StringComparison.OrdinalIgnoreCase)) return _gstStateCacheVal;

            var msg = string.Empty;
            // The first two characters are the state code. For example, a GSTIN starting "07"
            // against a state whose code is "06" produces a mismatch.
            var gstinTin = gst.Substring(0, 2);
            var chosenTin = CommonFnc.stateName2TinDigit(chosen);
            if (!string.IsNullOrWhiteSpace(chosenTin)
                && !string.Equals(chosenTin.Trim(), gstinTin, StringComparison.OrdinalIgnoreCase))
            {
                // Name the state the GSTIN actually belongs to, when it maps to one.
                var owner = StateList.FirstOrDefault(s =>
                    string.Equals(CommonFnc.stateName2TinDigit(s)?.Trim(), gstinTin, StringComparison.OrdinalIgnoreCase));
                msg = string.IsNullOrWhiteSpace(owner)
                    ? "GSTIN code '" + gstinTin + "' does not match State '" + chosen + "' (" + chosenTin.Trim() + ")."
                    : "GSTIN belongs to '" + owner + " (" + gstinTin + ")' but State is '" + chosen + "'. Correct the State or the GSTIN.";
            }

            _gstStateCacheKey = cacheKey;
            _gstStateCacheVal = msg;
            return msg;
        }

        /// <summary>
        /// Resolves an AI/XML state value onto an exact <paramref name="states"/> entry -
        /// exact match first, then longest-first word-boundary containment search ("Haryana"
        /// inside "Haryana/06"; "Delhi" must not match "New Delhi"), then a 1-2 digit block
        /// number matched against state codes. Unrecognised: StateName is LEFT EMPTY for the user to pick.
        /// </summary>
        private static string resolveOcrState(string raw, List<string> states)
        {
            var s = (raw ?? string.Empty).Trim();
            if (s.Length == 0 || states == null || states.Count == 0) return s;
            try
            {
                var exact = states.FirstOrDefault(x => string.Equals(x?.Trim(), s, StringComparison.OrdinalIgnoreCase));
                if (exact != null) return exact;

                // Names are tried longest first, and a match may not sit next to other letters. So
                // a longer name that contains a shorter one wins, while "Haryana/06" still matches
                // "Haryana".
                var byName = states.Where(x => !string.IsNullOrWhiteSpace(x))
                    .OrderByDescending(x => x.Trim().Length)
                    .FirstOrDefault(x => System.Text.RegularExpressions.Regex.IsMatch(
                        s, @"(?<![A-Za-z])" + System.Text.RegularExpressions.Regex.Escape(x.Trim()) + @"(?![A-Za-z])",
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                if (byName != null) return byName;

                // The number is compared as an int, so "06" matches a state code of "6" or "06".
                // The check code > 0 rules out "0" and "00".
                var block = System.Text.RegularExpressions.Regex.Match(s, @"(?<!\d)\d{1,2}(?!\d)");
                if (block.Success && int.TryParse(block.Value, out var code) && code > 0)
                {
                    var byCode = states.FirstOrDefault(x =>
                        int.TryParse(CommonFnc.stateName2TinDigit(x)?.Trim(), out var c) && c == code);
                    if (byCode != null) return byCode;
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is logged, and the state is left empty for the user to pick.
                CommonFnc.logErrorToFile(nameof(OcrMasterRowViewModel) + "." + nameof(resolveOcrState), s, ex, string.Empty, string.Empty, 0);
            }
            return string.Empty;
        }

        /// <summary>Box text can still hold an in-flight, non-exact prefix while typing down the
        /// dropdown. Empty text, or any entry the text prefixes, keeps the value acceptable.</summary>
        private static bool couldStillMatch(List<string> list, string val)
        {
            var v = (val ?? string.Empty).Trim();
            // Empty text always counts as still possibly matching, so a blank combo is never
            // flagged live.
            return v.Length == 0 || (list != null && list.Any(x => (x ?? string.Empty).Trim().StartsWith(v, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Case/whitespace-insensitive membership - list entries can carry trailing spaces.</summary>
        private static bool ListContains(List<string> list, string val) =>
            list != null && list.Any(x => string.Equals(x?.Trim(), (val ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));

        private bool tryParseFactor(out double cf) =>
            double.TryParse(ConversionFactorText?.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out cf);

        /// <summary>TypeOfDealer text -> backend code, via the AccountService.</summary>
        private int DealerTypeCode()
        {
            // Any exception maps to 0, which the rules treat as un-registered.
            try { return new AccountService().getTypeOfDealer(DealerType ?? string.Empty); }
            catch { return 0; }
        }

        #endregion

        #region Commit

        /// <summary>
        /// Writes the (possibly edited) view-model values back onto the DTO so the grid's
        /// edits survive into the commit.
        /// </summary>
        public OcrPendingMasterDTO ToDto()
        {
            // This mutates and returns the same DTO instance the row was built from, rather than a
            // copy.
            _dto.Action = IsCreate ? OcrMasterAction.Create : OcrMasterAction.Map;
            _dto.MapToName = MapToName;

            _dto.Name = Name;
            _dto.Alias = Alias;
            _dto.PrintName = PrintName;

            if (IsAccount)
            {
                _dto.ParentGroup = ParentGroup;
                _dto.GSTNo = GSTNo;
                _dto.StateName = StateName;
                _dto.Mobile = Mobile;
                _dto.Email = Email;
                _dto.Address = Address;
                _dto.BankName = BankName;
                _dto.IFSC = IFSC;
                _dto.AccNo = AccNo;
                _dto.TypeOfDealer = DealerTypeCode();
                // An account's opening balance is always written as 0, whatever OpBalText holds.
                _dto.OpBalAmount = 0; // op.bal is never entered here
            }
            else if (IsItem)
            {
                _dto.ParentGroup = ParentGroup;
                _dto.MainUnit = MainUnit;
                _dto.AltUnit = AltUnit;
                _dto.TaxCategory = TaxCategory;
                _dto.HSNCode = HSNCode;
                // A tied alt unit is "no factor" - pinned at 1 whatever is in the box;
                // an unreadable factor also falls back to 1.
                _dto.ConversionFactor = UnitsMatch() ? 1
                    : (tryParseFactor(out var cf) ? cf : 1);
            }
            else if (IsUnit)
            {
                _dto.UQC = UQC;
                _dto.UQCEInvoice = UQCEInvoice;
                _dto.UQCEWayBill = UQCEWayBill;
            }
            else if (IsBillSundry)
            {
                _dto.BSType = BSType;
                _dto.BSNature = BSNature;
                _dto.BSBasis = BSBasis;
                // Empty when Applied-on is not applicable.
                _dto.BSAppliedOn = ShowBSAppliedOn ? BSAppliedOn : string.Empty;
            }

            return _dto;
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Raise fires synchronously for each name. RaiseAll recomputes Validate once per status
        /// property, so every edit runs the rules several times.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires when any validated property changes - the backstop the grid subscribes to, so
        /// all rows can revalidate live.
        /// </summary>
        public event System.Action RowChanged;

        private void Raise([CallerMemberName] string p = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
        private void RaiseAll()
        {
            Raise(nameof(IsReady));
            Raise(nameof(StatusChip));
            Raise(nameof(ValidationMessage));
            Raise(nameof(AlertMessage));
            // This fires after every validated edit, with no batching, so the grid revalidates all
            // rows on each keystroke.
            RowChanged?.Invoke();
        }

        #endregion
    }
}
