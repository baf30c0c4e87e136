using System;
using System.Linq;
using CrossCutting;
using Controller;
using Controller.DTOs;
using Controller.Constants;

namespace Presentation.ViewModels.Reports;

/// <summary>
/// ViewModel for RepOptions - handles report configuration options
/// </summary>
public partial class RepOptionsViewModel : ViewModelBase
{
    private void wireBatchExpiryItemRangeVisibility()
    {
        RepOptionControlInfo? itemRangeControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 553);
        RepOptionControlInfo? reportFormatControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 616);
        RepOptionControlInfo? itemInfoControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 268);

        if (itemRangeControl == null) return;

        Action updateVisibility = () =>
        {
            // Matching is case-insensitive, and a null value counts as not "One Item", which
            // leaves both dependent controls visible.
            bool isOneItem = itemRangeControl.StringValue != null &&
                             itemRangeControl.StringValue.Equals("One Item", StringComparison.OrdinalIgnoreCase);

            if (reportFormatControl != null)
                reportFormatControl.IsVisible = !isOneItem;
            if (itemInfoControl != null)
                itemInfoControl.IsVisible = !isOneItem;
        };

        // This runs once at wiring time so the initial state is correct before any change event
        // has fired.
        updateVisibility();

        itemRangeControl.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(RepOptionControlInfo.StringValue))
                updateVisibility();
        };
    }

    private void wireBatchExpiryWarehouseFilter()
    {
        RepOptionControlInfo? checkboxControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 120);
        RepOptionControlInfo? mcRangeControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 555);

        if (checkboxControl == null || mcRangeControl == null)
            return;

        // Visibility follows the checkbox directly, both at load and on every BoolValue change.
        mcRangeControl.IsVisible = checkboxControl.BoolValue;

        // If checkbox is unchecked, reset the MC range
        if (!checkboxControl.BoolValue)
            m_Repopt!.MCRange = 3;

        checkboxControl.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue))
            {
                mcRangeControl.IsVisible = checkboxControl.BoolValue;
                // Unchecking resets the range to 3 and clears the chosen master code, so a hidden
                // filter does not keep a stale selection.
                if (!checkboxControl.BoolValue)
                {
                    m_Repopt!.MCRange = 3;
                    m_Repopt!.tmpMasterCode2 = 0;
                }
            }
        };
    }

    /// <summary>
    /// Wires visibility for ParamPendingOrders controls.
    /// BasisForDueDays and VchSeriesGroup stay hidden, EntryStatus stays visible,
    /// ItemInformation follows ParamOrderStatus and SelectSalesman follows the Salesmanwise checkbox.
    /// </summary>
    private void wireParamPendingOrdersVisibility()
    {
        RepOptionControlInfo? groupByCtrl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 676);
        RepOptionControlInfo? basisForReportControl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 672);
        RepOptionControlInfo? vchSeriesGroupControl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 275);
        RepOptionControlInfo? entryStatusControl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 259);
        RepOptionControlInfo? itemRangeControl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 673);
        RepOptionControlInfo? itemInfoControl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 268);
        RepOptionControlInfo? filterOnSalesmanControl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 125);
        RepOptionControlInfo? selectSalesmanControl =
            m_OptionControls?.FirstOrDefault(c => c.OptionId == 261);

        // The whole wiring depends on the group-by control. Without it, none of the other controls
        // get an initial state or listeners.
        if (groupByCtrl == null)
            return;

        Action updateVisibility = () =>
        {
            // This flag is fixed at false, so both controls below are hidden on every refresh,
            // whatever groupByCtrl holds.
            bool isGroupOrMasterBill = false;

            // BasisForDueDays and VchSeriesGroup are always hidden
            if (basisForReportControl != null)
                basisForReportControl.IsVisible = isGroupOrMasterBill;
            if (vchSeriesGroupControl != null)
                vchSeriesGroupControl.IsVisible = isGroupOrMasterBill;

            // EntryStatus always visible
            if (entryStatusControl != null)
                entryStatusControl.IsVisible = true;

            // ItemInformation hidden when ParamOrderStatus is 3 or a "One ..." selection
            if (itemInfoControl != null && itemRangeControl != null)
            {
                // The control counts as "all mode" when its IntValue is 3 or its text starts with
                // "One" (ordinal and case-sensitive). In either case ItemInformation is hidden.
                bool isAllMode = itemRangeControl.IntValue == 3
                              || (itemRangeControl.StringValue != null && itemRangeControl.StringValue.StartsWith("One"));
                itemInfoControl.IsVisible = !isAllMode;
            }

            // SelectSalesman controls visibility check
            if (selectSalesmanControl != null && filterOnSalesmanControl != null)
                selectSalesmanControl.IsVisible = filterOnSalesmanControl.BoolValue;
        };

        updateVisibility();

        // A change to the group-by selection triggers a full refresh. The handlers below do the
        // same for the item range and the salesman checkbox, so all the rules are applied again
        // together.
        groupByCtrl.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(RepOptionControlInfo.StringValue))
                updateVisibility();
        };

        if (itemRangeControl != null)
        {
            itemRangeControl.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(RepOptionControlInfo.IntValue) ||
                    e.PropertyName == nameof(RepOptionControlInfo.StringValue))
                    updateVisibility();
            };
        }

        // Listen for Salesmanwise toggle to show/hide SelectSalesman
        if (filterOnSalesmanControl != null)
        {
            filterOnSalesmanControl.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue))
                    updateVisibility();
            };
        }
    }

    /// <summary>
    /// Wires visibility toggle for "Include Master" checkbox → "Name" field.
    /// When Include Master checkbox is unchecked, Name field should be hidden.
    /// </summary>
    private void wireIncludeMasterVisibility(int includeOptionId, int masterNameOptionId)
    {
        var includeControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == includeOptionId);
        var masterNameControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == masterNameOptionId);

        // Both controls must be present. If either is missing, nothing is wired and the Name field
        // keeps its current visibility.
        if (includeControl == null || masterNameControl == null) return;

        // Set initial visibility based on current Include Master value
        masterNameControl.IsVisible = includeControl.BoolValue;

        // React to changes
        includeControl.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue))
            {
                masterNameControl.IsVisible = includeControl.BoolValue;
            }
        };
    }

    /// <summary>
    /// Wires visibility of the Filing Status (OptionId=559) and Month (OptionId=253)
    /// controls to the PartySelectionOptions combo (OptionId=337).
    /// </summary>
    private void wirePartyFilingStatusVisibility()
    {
        // PartySelectionOptions combo (OptionId=337, Int2)
        var partySelectionControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 337);
        // Filing Status combo (OptionId=559)
        var accNameControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 559);
        // Month dropdown (OptionId=253)
        var monthControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 253);

        if (partySelectionControl == null) return;

        // Set initial visibility based on current Int2 value
        // If Int2 already has a saved value, use it
        int currentInt2 = m_Repopt!.Int2 > 0 ? m_Repopt.Int2 : partySelectionControl.IntValue;
        if (currentInt2 == 0) currentInt2 = 2;
        UpdatePartyFilingStatusVisibility(currentInt2);

        // React to changes in PartySelectionOptions
        partySelectionControl.PropertyChanged += OnPartySelectionChanged;
    }

    /// <summary>
    /// Wires the FilingStatusOptions combo (OptionId=700) to sync its
    /// IntValue into the DTO's Int3 field and CustomAction1Value.
    /// If no default value exists (Int3 == 0), sets Int3 = 3 (All Data).
    /// </summary>
    private void wireFilingStatusDataSourceSync()
    {
        var dataSourceControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 700);
        if (dataSourceControl == null) return;

        // Ensure Int3 has a value: if 0 (no default), set to All Data (3)
        int currentVal = m_Repopt!.Int3 > 0 ? m_Repopt.Int3 : 3;
        m_Repopt!.Int3 = currentVal;
        m_Repopt!.CustomAction1Value = currentVal;

        // Listen for changes from the combo and sync to Int3 + CustomAction1Value
        dataSourceControl.PropertyChanged += (sender, e) =>
        {
            // The null check covers the handler firing after m_Repopt has been cleared; the setup
            // code above instead assumes it is set.
            if (e.PropertyName == nameof(RepOptionControlInfo.IntValue)
                && m_Repopt != null)
            {
                m_Repopt.Int3 = dataSourceControl.IntValue;
                m_Repopt.CustomAction1Value = dataSourceControl.IntValue;
            }
        };
    }

    /// <summary>
    /// Wires the tax change filter combo (OptionId=692) to show, hide and relabel
    /// the master selection controls for "Item Group", "One Item" and "All Items".
    /// </summary>
    private void wireItemTaxChangeFilterVisibility()
    {
        var filterCtrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 692);
        if (filterCtrl == null) return;

        var masterName2Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 252);
        var bool1Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 400);
        var includeMaster1Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 119);
        var masterName1Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 251);

        // Nothing is applied when wiring, so the controls keep their initial state until the first
        // StringValue change. "One Item" hides masterName1Ctrl, and the other branches show it again
        // when Include Master is checked.
        filterCtrl.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName != nameof(RepOptionControlInfo.StringValue)) return;
            // A null selection is treated as "All Items", the same as any text that matches
            // neither branch below. The match is exact and case-sensitive.
            var selected = filterCtrl.StringValue ?? "All Items";

            if (selected == "Item Group")
            {
                // Switching a selection changes the master lookup itself and not just the label.
                // MasterType and RecType are set together with the label, so the picker and its
                // caption stay matched.
                if (masterName2Ctrl != null) { masterName2Ctrl.IsVisible = true; masterName2Ctrl.Label = "Select Item Group"; masterName2Ctrl.MasterType = MasterConstants.IGRP_MAST; masterName2Ctrl.RecType = 4; }
                if (bool1Ctrl != null) bool1Ctrl.IsVisible = true;
                if (includeMaster1Ctrl != null) includeMaster1Ctrl.IsVisible = true;
                if (masterName1Ctrl != null) masterName1Ctrl.IsVisible = includeMaster1Ctrl?.BoolValue ?? true;
            }
            else if (selected == "One Item")
            {
                if (masterName2Ctrl != null) { masterName2Ctrl.IsVisible = true; masterName2Ctrl.Label = "Select Item"; masterName2Ctrl.MasterType = MasterConstants.ITEM_MAST; masterName2Ctrl.RecType = 3; }
                if (bool1Ctrl != null) bool1Ctrl.IsVisible = false;
                if (includeMaster1Ctrl != null) includeMaster1Ctrl.IsVisible = false;
                if (masterName1Ctrl != null) masterName1Ctrl.IsVisible = false;
            }
            else // All Items
            {
                if (masterName2Ctrl != null) masterName2Ctrl.IsVisible = false;
                if (bool1Ctrl != null) bool1Ctrl.IsVisible = true;
                if (includeMaster1Ctrl != null) includeMaster1Ctrl.IsVisible = true;
                if (masterName1Ctrl != null) masterName1Ctrl.IsVisible = includeMaster1Ctrl?.BoolValue ?? true;
            }
        };
    }

    /// <summary>
    /// Checks if options should be divided into 2 sections.
    /// The threshold is 18 options for screen display and 12 for report.
    /// </summary>
    private void checkForDividingOptionsIntoSections()
    {
        int totalOptions = m_Options!.Count;
        // The split happens only when the count is strictly greater than the threshold, so exactly
        // 18 options on screen, or 12 for a report, stay in one section.
        int threshold = m_ScrRep ? 18 : 12;

        if (totalOptions > threshold)
        {
            m_DivideIntoSections = true;
            // Each section holds half the options, rounded up: 25 options give 13 and 12; 19 give
            // 10 and 9. Zero here marks that no split applies.
            m_SectionCount = (int)Math.Ceiling(totalOptions / 2.0);
        }
        else
        {
            m_DivideIntoSections = false;
            m_SectionCount = 0;
        }
    }

    // =========================================================
    //  GSTR 3B - INTEREST DETAILS OPTIONS WIRING
    // =========================================================

    private void wireGSTR3BInterestDetailsVisibility()
    {
        var dblWoZeroCtrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 211);
        var amt1Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 201);
        var amt2Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 202);
        var rateCtrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 203);
        var bool8Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 407);

        // Only the checkbox 407 is required. The other controls may be null and are passed through
        // as they are to the update method.
        if (bool8Ctrl == null) return;

        // This call applies the state for the current checkbox value before any toggle happens.
        updateGSTR3BInterestDetailsVisibility(bool8Ctrl, amt1Ctrl, amt2Ctrl, rateCtrl, dblWoZeroCtrl);

        bool8Ctrl.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue))
            {
                updateGSTR3BInterestDetailsVisibility(bool8Ctrl, amt1Ctrl, amt2Ctrl, rateCtrl, dblWoZeroCtrl);
            }
        };
    }


    /// <summary>
    /// Only these four report ids count as doc-wise pending statements; every other id returns
    /// false.
    /// </summary>
    private static bool isDocWisePendingStatement(int repId)
    {
        return repId == 1610 ||
               repId == 1609 ||
               repId == 1612 ||
               repId == 1620;
    }
}
