/*
 * Drives the form's popups and its item-range options panel. The three commands each open a new
 * frmGetText page inside this view model's own overlay through PopupTitle, PopupPage and
 * IsPopupOpen. A one-shot RequestClose handler then routes the result to a closed-handler. These
 * handlers either apply or clear the display filter, or stamp one HSN or Tax Category value onto
 * every loaded row and forward it to the host hooks. The options panel is built once, with three
 * controls whose visibility follows the range dropdown. ApplyFromRepOptions validates that panel,
 * copies its values into FilterItem* and the static _last* cache, and starts the background load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class frmBulkAccViewModel
    {
        #region ===== Open overlays =====

        private void filter(object parameter)
        {
            // The filter page starts blank. openOverlay uses its initial value only for the HSN
            // and Tax Category page types.
            openOverlay(GetTextFormType.Filter, "Filter", "", onFilterClosed);
        }

        private void updateAllHSN(object parameter)
        {
            // The popup is prefilled with the last value stamped through it, or blank the first
            // time.
            openOverlay(GetTextFormType.SpecifyHSN, "Update 'HSN Code' in All Rows",
                        DefaultHSN ?? "", onHSNClosed);
        }

        private void updateAllTaxCategory(object parameter)
        {
            openOverlay(GetTextFormType.SpecifyTaxCategory, "Update 'Tax Category' in All Rows",
                        DefaultTaxCategory ?? "", onTaxCategoryClosed);
        }

        /// <summary>
        /// A new page and page view model are created on every open, so no state carries over from
        /// one popup to the next.
        /// </summary>
        private void openOverlay(GetTextFormType formType, string title, string initialValue,
                                  EventHandler<bool> onClosed)
        {
            var page = new frmGetText(formType, true);
            var pageVm = page.ViewModel;

            switch (formType)
            {
                case GetTextFormType.SpecifyHSN:
                    pageVm.hsnCode = initialValue;
                    break;
                case GetTextFormType.SpecifyTaxCategory:
                    pageVm.taxCategory = initialValue;
                    // Populate the dropdown source on demand: only repopulate when the popup opens.
                    populateTaxCategoryListInPopup(pageVm);
                    break;
            }

            EventHandler<bool> handler = null;
            // The handler unsubscribes itself first, so each page delivers at most one result.
            // onClosed runs before closeOverlay and reads its values from the page view model
            // passed as sender.
            handler = (s, success) =>
            {
                pageVm.RequestClose -= handler;
                onClosed?.Invoke(pageVm, success);
                closeOverlay();
            };
            pageVm.RequestClose += handler;

            // The title and page are set before IsPopupOpen, so the overlay already has its
            // content when it becomes visible.
            PopupTitle = title;
            PopupPage = page;
            IsPopupOpen = true;
        }

        public void closeOverlay()
        {
            IsPopupOpen = false;
            PopupPage = null;
        }
        #endregion

        #region ===== Populate dropdown sources (called when an overlay opens) =====

        // Tax Category master source.
        private void populateTaxCategoryListInPopup(frmGetTextViewModel pageVm)
        {
            // The None marker is added first so it is always the top dropdown entry.
            // onTaxCategoryClosed turns it back into an empty string.
            if (pageVm?.TaxCategoryList == null) return;
            pageVm.TaxCategoryList.Clear();
            pageVm.TaxCategoryList.Add("<<---None--->>");   // clear-text marker; downstream maps to ""

            try
            {
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (repo != null)
                {
                    var cats = repo.getMasterList(MasterConstants.TAX_CATEGORY_MAST);
                    // Blank names and duplicates are skipped, so each category appears once.
                    if (cats != null)
                        foreach (var c in cats)
                            if (!string.IsNullOrWhiteSpace(c) && !pageVm.TaxCategoryList.Contains(c))
                                pageVm.TaxCategoryList.Add(c);
                }
            }
            catch { /* swallow - dropdown keeps only the None entry */ }
        }
        #endregion

        #region ===== Filter / range selector (View Options-style top entry point) =====

        /// <summary>
        /// Lazily built options panel for choosing which items to load.
        ///
        /// Three controls:
        ///   optionId=553 "Select Item Master Range" (Dropdown GROUP/ALL/SELECTED)
        ///                                           → FilterItemRange
        ///   optionId=252 "Select Item Group Name"   (MasterBrowse 4/5)
        ///                                           → FilterItemGroupName
        ///                                           → visible/enabled iff Range == "GROUP"
        ///   optionId=561 "Select Item Name"         (MasterBrowse 3/6)
        ///                                           → FilterItemName
        ///                                           → visible/enabled iff Range == "SELECTED"
        /// </summary>
        public RepOptionsViewModel RepOptionsVM
        {
            get
            {
                // The panel is built on first access and cached for the life of this view model.
                // Its controls take their initial values from FilterItem*, which start from the
                // static _last* cache.
                if (_repOptionsVM == null)
                    _repOptionsVM = buildRepOptionsVM();
                return _repOptionsVM;
            }
        }

        private RepOptionsViewModel buildRepOptionsVM()
        {
            var vm = new RepOptionsViewModel();
            var controls = new ObservableCollection<RepOptionControlInfo>();

            // optionId=553 "Select Item Master Range"
            // Range dropdown options:
            //   GROUP     -> load items in selected Item Group
            //   ALL       -> load every item
            //   SELECTED  -> load a single item specified via Item Name
            var rangeControl = new RepOptionControlInfo
            {
                OptionId = 553,
                Label = "Select Item Master Range",
                ControlType = RepOptionControlType.Dropdown,
                DropdownItems = new List<string> { "GROUP", "ALL", "SELECTED" },
                StringValue = FilterItemRange,
                IsEnabled = true,
                IsVisible = true
            };
            controls.Add(rangeControl);

            // optionId=252 "Select Item Group Name"
            var groupCtrl = new RepOptionControlInfo
            {
                OptionId = 252,
                Label = "Select Item Group Name",
                ControlType = RepOptionControlType.MasterBrowse,
                MasterType = MasterConstants.IGRP_MAST,
                RecType = 4,
                StringValue = FilterItemGroupName,
                IsEnabled = true,   // revisited by applyRangeVisibility below
                IsVisible = true    // revisited by applyRangeVisibility below
            };
            controls.Add(groupCtrl);

            // optionId=561 "Select Item Name"
            var itemCtrl = new RepOptionControlInfo
            {
                OptionId = 561,
                Label = "Select Item Name",
                ControlType = RepOptionControlType.MasterBrowse,
                MasterType = MasterConstants.ITEM_MAST,
                RecType = 3,
                StringValue = FilterItemName,
                IsEnabled = false,  // revisited by applyRangeVisibility below
                IsVisible = false   // revisited by applyRangeVisibility below
            };
            controls.Add(itemCtrl);

            // Wire range → visibility / enabling for the two MasterBrowse inputs.
            rangeControl.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == "StringValue")
                    applyRangeVisibility(controls, rangeControl.StringValue);
            };
            // Applied once now for the starting range: with the default "ALL", both browse
            // controls are hidden and disabled.
            applyRangeVisibility(controls, rangeControl.StringValue);

            vm.OptionControls = controls;
            return vm;
        }

        private void applyRangeVisibility(ObservableCollection<RepOptionControlInfo> controls, string range)
        {
            var groupCtrl = findOption(controls, 252);
            var itemCtrl = findOption(controls, 561);

            // The comparison is case-insensitive. A null or unknown range falls to the ALL branch.
            // Each hidden control also has its value cleared, so switching from GROUP to SELECTED
            // discards the chosen group name.
            switch ((range ?? "").ToUpperInvariant())
            {
                case "GROUP":
                    if (groupCtrl != null) { groupCtrl.IsVisible = true; groupCtrl.IsEnabled = true; }
                    if (itemCtrl != null) { itemCtrl.IsVisible = false; itemCtrl.IsEnabled = false; itemCtrl.StringValue = ""; }
                    break;
                case "SELECTED":
                    if (groupCtrl != null) { groupCtrl.IsVisible = false; groupCtrl.IsEnabled = false; groupCtrl.StringValue = ""; }
                    if (itemCtrl != null) { itemCtrl.IsVisible = true; itemCtrl.IsEnabled = true; }
                    break;
                default:    // ALL
                    if (groupCtrl != null) { groupCtrl.IsVisible = false; groupCtrl.IsEnabled = false; groupCtrl.StringValue = ""; }
                    if (itemCtrl != null) { itemCtrl.IsVisible = false; itemCtrl.IsEnabled = false; itemCtrl.StringValue = ""; }
                    break;
            }
        }

        private RepOptionControlInfo findOption(ObservableCollection<RepOptionControlInfo> controls, int optionId)
        {
            // This is a linear scan by option id. It returns null when the id is absent, and the
            // callers check for that.
            foreach (var c in controls)
                if (c.OptionId == optionId) return c;
            return null;
        }

        /// <summary>
        /// Validates FilterItemRange + the masterName when Group/Selected, then launches the
        /// load. Returns true if a load kicked off; false if validation rejected the input
        /// (a popup already shown via PopupService.Instance.FieldInvalidMsg).
        /// </summary>
        public bool ApplyFromRepOptions()
        {
            if (RepOptionsVM?.OptionControls == null) return false;

            // The range defaults to "GROUP" when the range control is missing or its value is
            // null. That default then requires a group name.
            string rng = "GROUP";
            string grp = "";
            string itm = "";
            foreach (var c in RepOptionsVM.OptionControls)
            {
                switch (c.OptionId)
                {
                    case 553: rng = c.StringValue ?? "GROUP"; break;
                    case 252: grp = c.StringValue ?? ""; break;
                    case 561: itm = c.StringValue ?? ""; break;
                }
            }

            // These checks ignore case, matching the upper-casing done by the loader. "ALL" needs
            // neither name.
            if (string.Equals(rng, "GROUP", StringComparison.OrdinalIgnoreCase)
                && string.IsNullOrWhiteSpace(grp))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Item Group Name.", "Invalid Data !!");
                return false;
            }
            if (string.Equals(rng, "SELECTED", StringComparison.OrdinalIgnoreCase)
                && string.IsNullOrWhiteSpace(itm))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Item Name.", "Invalid Data !!");
                return false;
            }

            // The values are stored exactly as entered. The loader upper-cases the range itself.
            FilterItemRange = rng;
            FilterItemGroupName = grp;
            FilterItemName = itm;
            // Cache for the next form open so the selection is pre-filled.
            _lastFilterItemRange = rng;
            _lastFilterItemGroupName = grp;
            _lastFilterItemName = itm;

            // A true result means the load has started, not finished. The work continues on the
            // background thread behind the loading overlay.
            loadItemsWithOverlay();
            return true;
        }
        #endregion

        #region ===== Overlay-closed handlers =====

        private void onFilterClosed(object sender, bool success)
        {
            if (!success) return;
            if (!(sender is frmGetTextViewModel pageVm)) return;

            FilterColumn = pageVm.filterOnColumn ?? "";
            FilterValue = pageVm.filterValue ?? "";
            // A blank column goes through clearFilter, which also blanks FilterValue and restores
            // the full snapshot. Either path does nothing to the grid until the host attaches
            // RefreshGrid.
            if (string.IsNullOrWhiteSpace(FilterColumn))
            {
                clearFilter();
                return;
            }
            applyFilter();
        }

        private void onHSNClosed(object sender, bool success)
        {
            if (!success) return;
            if (!(sender is frmGetTextViewModel pageVm)) return;

            // DefaultHSN is checked by the IDataErrorInfo indexer, but the rows are stamped
            // whatever that check reports. OriginalHSN is left unchanged, so save treats every
            // stamped row as changed.
            string hsn = pageVm.hsnCode ?? "";
            DefaultHSN = hsn;

            for (int i = 0; i < AccountList.Count; i++) AccountList[i].HSNCode = hsn;
            // Save reads the grid cells when GetGridText is wired, so the host must push the value
            // into the cells through this hook, not only into the rows.
            ApplyHSNToAllRows?.Invoke(hsn);
        }

        private void onTaxCategoryClosed(object sender, bool success)
        {
            if (!success) return;
            if (!(sender is frmGetTextViewModel pageVm)) return;

            string tc = pageVm.taxCategory ?? "";
            // The None marker becomes blank, so rows are cleared and save stores tax category code
            // 0.
            if (tc == "<<---None--->>") tc = "";   // clear-text marker -> empty downstream
            DefaultTaxCategory = tc;

            for (int i = 0; i < AccountList.Count; i++) AccountList[i].TaxCategory = tc;
            ApplyTaxCategoryToAllRows?.Invoke(tc);
        }
        #endregion

        #region ===== Validation =====

        /// <summary>
        /// This always returns true, so save goes straight to the confirmation prompt.
        /// </summary>
        private bool validateAll()
        {
            // No mandatory fields to check at save time.
            return true;
        }
        #endregion
    }
}
