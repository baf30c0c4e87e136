/*
 * Edits the mapping of voucher fields to Excel columns for one voucher type (prid) and format
 * name. PartyItemColRow is one editable grid row. FrmPartyItemColsViewModel fills a list of these
 * rows on construction, either from the saved format config through OtherServicesExt or, when
 * nothing was saved and the caller opts in, from ImportVchFieldCatalog defaults, and pads the list
 * with blank rows up to MAX_ROWS. A view can push its grid values in with SaveWithSnapshot. save
 * then walks the rows in order, skips fully blank ones, validates each filled row against the
 * catalog and enforces the required-component rule for the voucher kind. It renumbers the kept
 * rows, writes them back and closes the popup on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// POCO row bound to the DataGrid (Type / ComponentName / ExcelColumn).
    /// </summary>
    public class PartyItemColRow : INotifyPropertyChanged
    {
        private string _type;
        private string _componentName;
        private string _excelColumn;

        public string Type
        {
            get => _type;
            set { _type = value; onPropertyChanged(); }
        }

        public string ComponentName
        {
            get => _componentName;
            set { _componentName = value; onPropertyChanged(); }
        }

        public string ExcelColumn
        {
            get => _excelColumn;
            set { _excelColumn = value; onPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Backing VM for FrmPartyItemCols. Owns the 128-row buffer for the
    /// "Configuration for importing <X> vouchers from excel" popup.
    /// Loads existing format rows and saves the validated rows via OtherServicesExt.
    /// </summary>
    public class FrmPartyItemColsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Size of the blank-padded buffer; a saved list longer than this is loaded whole, since
        /// padding only adds rows and never removes them.
        /// </summary>
        public const int MAX_ROWS = 128;

        private readonly int _prid;
        private readonly string _formatName;
        private readonly string _voucherDisplayName;
        private readonly FrmConfigPRRepViewModel _parentVm;
        private readonly OtherServicesExt _svc;
        /// <summary>
        /// Derived from the prid; it selects the catalog's type/id mapping and which
        /// required-component rule save applies.
        /// </summary>
        private readonly bool _isInventory;
        /// <summary>
        /// When true and no saved rows were found, loadRows fills the blank buffer with catalog
        /// defaults.
        /// </summary>
        private readonly bool _seedDefaultsIfEmpty;
        private string _pageTitle;
        private List<PartyItemColRow> _rows;

        public string FormatNameLabel => $"(Format Name - '{_formatName}')";

        #region Bindable props

        public string PageTitle
        {
            get => _pageTitle;
            set { _pageTitle = value; onPropertyChanged(); }
        }

        public List<PartyItemColRow> Rows
        {
            get => _rows;
            set { _rows = value; onPropertyChanged(); }
        }

        public int Prid => _prid;
        public bool IsInventory => _isInventory;

        public IList<string> AvailableTypes { get; }
        public IList<string> ExcelColumns { get; }

        #endregion

        #region Commands

        public RelayCommand SaveCommand { get; }
        public RelayCommand QuitCommand { get; }

        public Action CloseAction { get; set; }

        #endregion

        /// <summary>
        /// Minimal ctor — no voucher type or format name bound.
        /// Page title gets "Configuration for importing <voucherName> vouchers from excel".
        /// </summary>
        public FrmPartyItemColsViewModel(string voucherName)
            : this(prid: 0, formatName: string.Empty, voucherDisplayName: voucherName, parentVm: null)
        {
        }

        /// <summary>
        /// Full ctor — opens the popup with a specific voucher prid + format name.
        /// Loads existing format fields if format exists; else seeds defaults when requested.
        /// </summary>
        public FrmPartyItemColsViewModel(int prid, string formatName, string voucherDisplayName, FrmConfigPRRepViewModel parentVm, bool seedDefaultsIfEmpty = false)
        {
            _prid = prid;
            _formatName = formatName ?? string.Empty;
            _voucherDisplayName = voucherDisplayName ?? string.Empty;
            _parentVm = parentVm;
            _seedDefaultsIfEmpty = seedDefaultsIfEmpty;
            _svc = new OtherServicesExt();
            _isInventory = ImportVchFieldCatalog.IsInventoryPrid(prid);

            PageTitle = $"Configuration for Importing '{_voucherDisplayName}' Vouchers from Excel";

            AvailableTypes = ImportVchFieldCatalog.AvailableTypes(prid);
            ExcelColumns = ImportVchFieldCatalog.ExcelColumns();

            // Rows are loaded before the commands are created; loadRows only needs the fields set
            // above, including _isInventory for the type mapping.
            loadRows();

            SaveCommand = new RelayCommand(execute: _ => save(), canExecute: _ => true);
            QuitCommand = new RelayCommand(execute: _ => quit(), canExecute: _ => true);
        }

        private void loadRows()
        {
            _rows = new List<PartyItemColRow>();

            bool loadedExisting = false;
            // Nothing is read for prid 0 or a blank name, so such instances always start from
            // blank rows or defaults.
            if (_prid > 0 && !string.IsNullOrWhiteSpace(_formatName))
            {
                var existing = _svc.LoadImportVchFromExcelFormatConfig(_formatName, _prid);
                if (existing != null && existing.Count > 0)
                {
                    loadedExisting = true;
                    // Saved fields fill rows from the top in SrNo order; because save numbers only
                    // filled rows, blank gaps that were between rows on screen are not restored.
                    foreach (var f in existing.OrderBy(x => x.SrNo))
                    {
                        _rows.Add(new PartyItemColRow
                        {
                            Type = ImportVchFieldCatalog.PrsubIdToType(f.FldType, _isInventory),
                            ComponentName = f.FldName ?? string.Empty,
                            ExcelColumn = f.ExcelColValue ?? string.Empty
                        });
                    }
                }
            }

            // Pad to 128 blank rows so the grid shows the 128-row buffer regardless.
            for (int i = _rows.Count; i < MAX_ROWS; i++)
            {
                _rows.Add(new PartyItemColRow());
            }

            // Defaults are only seeded when the caller explicitly opts in.
            if (!loadedExisting && _seedDefaultsIfEmpty)
            {
                // Runs after padding because SeedDefaults writes into existing row slots by index
                // and needs them all present.
                SeedDefaults();
            }
        }

        /// <summary>
        /// Replace all rows with the defaults seeded by ImportVchFieldCatalog
        /// for the bound voucher type.
        /// </summary>
        public void SeedDefaults()
        {
            // Company settings are read at call time and passed to the catalog together with the
            // prid.
            var defaults = ImportVchFieldCatalog.BuildDefaultRows(
                _prid,
                CompSettings.DateType,
                CompSettings.EnableChallan,
                CompSettings.MCAtItemLevel);

            // Every row is blanked first, so slots no default covers end up empty instead of
            // keeping earlier edits; the row objects are reused and raise PropertyChanged, so a
            // grid bound to them refreshes.
            for (int i = 0; i < _rows.Count; i++)
            {
                _rows[i].Type = string.Empty;
                _rows[i].ComponentName = string.Empty;
                _rows[i].ExcelColumn = string.Empty;
            }

            foreach (var d in defaults)
            {
                // SrNo is one-based: a default with SrNo 3 lands in row index 2, and one outside 1
                // to the row count is dropped.
                int idx = d.SrNo - 1;
                if (idx >= 0 && idx < _rows.Count)
                {
                    _rows[idx].Type = ImportVchFieldCatalog.PrsubIdToType(d.FldType, _isInventory);
                    _rows[idx].ComponentName = d.FldName ?? string.Empty;
                    _rows[idx].ExcelColumn = d.ExcelColValue ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Copy the live grid edits back into the VM row list before Save.
        /// </summary>
        public void ApplyRowsFromGrid(IList<PartyItemColRow> snapshot)
        {
            if (snapshot == null) return;
            // Copies only as many rows as both lists share; extra snapshot rows are ignored and
            // nulls become empty strings. Values are written into the existing row objects instead
            // of replacing the list.
            for (int i = 0; i < _rows.Count && i < snapshot.Count; i++)
            {
                _rows[i].Type = snapshot[i].Type ?? string.Empty;
                _rows[i].ComponentName = snapshot[i].ComponentName ?? string.Empty;
                _rows[i].ExcelColumn = snapshot[i].ExcelColumn ?? string.Empty;
            }
        }

        public void SaveWithSnapshot(IList<PartyItemColRow> snapshot)
        {
            // The snapshot is merged first, so save validates and stores the snapshot's values
            // rather than whatever Rows held before.
            ApplyRowsFromGrid(snapshot);
            save();
        }

        private void save()
        {
            // The minimal constructor passes prid 0 and an empty name, so an instance built that
            // way can show the grid but every save stops here.
            if (_prid <= 0 || string.IsNullOrWhiteSpace(_formatName))
            {
                PopupService.Instance.ShowError("Save", "Cannot save — voucher type or format name is missing.");
                return;
            }

            // Build ordered, validated field list. Duplicates are matched on
            // Type + ComponentName (case-insensitive).
            var toSave = new List<OtherServicesExt.ImportVchFormatField>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int srNo = 0;
            bool itemFieldHasMustComponent = false;
            bool accFieldHasMustComponent = false;
            string error = null;

            for (int i = 0; i < _rows.Count; i++)
            {
                var r = _rows[i];
                // Trimmed values are used for every check and for what gets stored.
                string type = (r.Type ?? string.Empty).Trim();
                string comp = (r.ComponentName ?? string.Empty).Trim();
                string excelCol = (r.ExcelColumn ?? string.Empty).Trim();

                // Rows with all three cells blank are skipped and do not take a serial number.
                if (string.IsNullOrEmpty(type) && string.IsNullOrEmpty(comp) && string.IsNullOrEmpty(excelCol))
                    continue;

                // The first failing row stops the whole save, so nothing is written while any row
                // is invalid.
                if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(comp) || string.IsNullOrEmpty(excelCol))
                {
                    PopupService.Instance.ShowError("Validation",
                        $"Row {i + 1}: Type, Component Name and Excel Column are all required.");
                    return;
                }

                if (!AvailableTypes.Contains(type))
                {
                    PopupService.Instance.ShowError("Validation",
                        $"Row {i + 1}: '{type}' is not a valid Type.");
                    return;
                }

                if (!ImportVchFieldCatalog.IsValidComponentFor(_prid, type, comp))
                {
                    PopupService.Instance.ShowError("Validation",
                        $"Row {i + 1}: Component '{comp}' is not valid for Type '{type}'.");
                    return;
                }

                // The key joins the type as entered with the upper-cased component; with the set's
                // case-insensitive comparer, 'Item Field|ITEM_NAME' and 'item field|item_name'
                // collide.
                string key = type + "|" + comp.ToUpperInvariant();
                if (!seen.Add(key))
                {
                    PopupService.Instance.FieldInvalidMsg(
                        $"Duplicate entries at row no.-'{i + 1}'.", "Invalid Data !");
                    return;
                }

                // Component names here are compared case-sensitively; an inventory format needs at
                // least one such Item Field row to pass the check after the loop.
                if (_isInventory && string.Equals(type, "Item Field", StringComparison.OrdinalIgnoreCase))
                {
                    if (comp == "ITEM_NAME" || comp == "ITEM_ALIAS" || comp == "PARTY_ITEM_CODE" || comp == "MULTIPLE_ALIAS")
                        itemFieldHasMustComponent = true;
                }
                // The counterpart check for prids that are not inventory ones, looking at Body
                // Field rows.
                if (!_isInventory && string.Equals(type, "Body Field", StringComparison.OrdinalIgnoreCase))
                {
                    if (comp == "ACC_NAME" || comp == "ACC_ALIAS" || comp == "AMOUNT_DR" || comp == "AMOUNT_CR")
                        accFieldHasMustComponent = true;
                }

                // srNo counts kept rows only, so filled rows at grid positions 1 and 5 are saved
                // as SrNo 1 and 2.
                srNo++;
                toSave.Add(new OtherServicesExt.ImportVchFormatField
                {
                    SrNo = srNo,
                    FldType = ImportVchFieldCatalog.TypeToPrsubId(type, _isInventory),
                    FldName = comp,
                    ExcelColValue = excelCol
                });
            }

            // Reached when every row was blank.
            if (toSave.Count == 0)
            {
                PopupService.Instance.ShowError("Validation", "Configuration is empty.");
                return;
            }

            if (_isInventory && !itemFieldHasMustComponent)
            {
                PopupService.Instance.ShowError("Validation",
                    "Without 'ITEM_NAME' or 'ITEM_ALIAS' component configured format could not be saved.");
                return;
            }

            if (!_isInventory && !accFieldHasMustComponent)
            {
                PopupService.Instance.ShowError("Validation",
                    "Account voucher formats must include at least one ACC_NAME / ACC_ALIAS / AMOUNT_DR / AMOUNT_CR row.");
                return;
            }

            // The service reports failure through its return value and may fill error; a blank
            // error falls back to a generic message.
            if (!_svc.SaveImportVchFromExcelFormatConfig(_formatName, _prid, toSave, ref error))
            {
                PopupService.Instance.ShowError("Save", string.IsNullOrWhiteSpace(error) ? "Failed to save configuration." : error);
                return;
            }

            PopupService.Instance.ShowInfo("Saved", $"Format '{_formatName}' has been saved.");
            // Both close paths are invoked, one for a parent view model and one for a window that
            // set CloseAction.
            _parentVm?.ClosePopup();
            CloseAction?.Invoke();
        }

        private void quit()
        {
            // Closes the same two ways as a successful save but writes nothing.
            _parentVm?.ClosePopup();
            CloseAction?.Invoke();
        }

        #region IDataErrorInfo

        public string Error => null;

        public string this[string columnName]
        {
            // No per-column errors are reported; validation happens only in save, through popups.
            get { return null; }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #endregion
    }
}
