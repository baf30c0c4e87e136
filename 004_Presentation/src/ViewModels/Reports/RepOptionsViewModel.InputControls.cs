/*
 * Picks the report variant that matches the chosen options, builds the option controls for the
 * report, and links controls so that some show, hide or lock as others change.
 * applyPendingReportFormatSwitching reads the chosen format either from StoredFormatOptions or
 * from fixed pairs of report IDs. It writes the resulting CsrName and RepID to both m_Repopt and
 * m_RepID. setInputControls rebuilds m_OptionControls from m_Options and then calls wiring methods
 * picked by report ID. Those methods find controls by OptionId and set IsVisible, and some attach
 * PropertyChanged handlers so visibility keeps following later edits. The public refresh methods
 * re-run one wiring step and raise OptionControls so bound views pick up the change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports;
using Controller.Reports.ReportRegistry;
using Domain.Users.Core;
using Controller.Constants;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Switches the report's CSR name and report ID to the format that matches the currently chosen options.
        /// </summary>
        internal void applyPendingReportFormatSwitching()
        {
            // Without options to read there is nothing to switch, so the method leaves every value
            // as it is.
            if (m_Repopt == null) return;

            // First branch: applies only when FormatType is 2 or more and option 616 is present. A
            // FormatType of 0 or 1 falls through to the later branches.
            if (m_Repopt.StoredFormatOptions != null && m_Repopt.StoredFormatOptions.Count > 0 && m_Repopt.FormatType > 1 && m_Options != null && m_Options.Contains(616))
            {
                // Takes the first stored format whose FormatChoice equals FormatType. If none
                // matches, nothing changes, but the return below still skips the other branches.
                var formatOpt = m_Repopt.StoredFormatOptions.FirstOrDefault(f => f.FormatChoice == m_Repopt.FormatType);
                if (formatOpt != null)
                {
                    m_Repopt.CsrName = formatOpt.CsrName;
                    // RepID is written to both m_Repopt and the m_RepID field so that later
                    // lookups keyed on either one agree.
                    if (formatOpt.RepID != m_Repopt.RepID)
                    {
                        m_Repopt.RepID = formatOpt.RepID;
                        m_RepID = formatOpt.RepID;
                    }
                    m_Repopt.lvwAllowSorting = formatOpt.AllowSorting;
                    m_Repopt.ShowOnLV = formatOpt.ShowOnLV;

                    // The report ID is tested after the switch, and Bool4/Int3 are captured before
                    // the InitializeOptions callback. For reports 4 and 5 with
                    // DoNotLoadSavedRepopt set, the values held before the callback are put back
                    // afterwards.
                    var userSelectedStringValues = m_Repopt.RepID == 5 || m_Repopt.RepID == 4;
                    var bool4 = m_Repopt.Bool4;
                    var int3 = m_Repopt.Int3;

                    formatOpt.InitializeOptions?.Invoke(m_Repopt);

                    if (userSelectedStringValues && m_Repopt.DoNotLoadSavedRepopt)
                    {
                        m_Repopt.Bool4 = bool4;
                        m_Repopt.Int3 = int3;
                    }

                    if (formatOpt.Options != null && formatOpt.Options.Count > 0)
                    {
                        // m_Options and RepOptions get separate list instances, so changing one
                        // list later does not change the other.
                        m_Options = formatOpt.Options.ToList();
                        m_Repopt.RepOptions = new List<int>(m_Options);
                        removeRedundantOptions();
                    }

                    if (!m_Repopt.DoNotLoadSavedRepopt)
                    {
                        // The save key falls back in order: a positive RepOptSaveID, then a
                        // non-negative tmpOrgRepID, then the already-switched m_RepID. For
                        // example, RepOptSaveID 0 and tmpOrgRepID -1 give m_RepID.
                        var optSaveID = m_Repopt.RepOptSaveID > 0
                            ? m_Repopt.RepOptSaveID
                            : (m_Repopt.tmpOrgRepID >= 0 ? m_Repopt.tmpOrgRepID : m_RepID);

                        OtherServices.getRepOptValues(m_Repopt, optSaveID, 1, m_Options, out string dbVersion);
                    }
                }
                // Returning here stops the later branches from switching the same report again.
                return;
            }

            // Second branch: needs options 700 and 702 and one of the listed report IDs. It builds
            // the format choice from two dropdown values instead of reading FormatType.
            if (m_Repopt.StoredFormatOptions != null && m_Repopt.StoredFormatOptions.Count > 0
                && m_Options != null && m_Options.Contains(700)
                && m_Options.Contains(702)
                && (m_RepID == 2 || m_RepID == 3 || m_RepID == 53 || m_RepID == 502 || m_RepID == 1054 || m_RepID == 501 || m_RepID == 506))
            {
                var ilis = m_Repopt.CustomAction1Value > 0 ? m_Repopt.CustomAction1Value : 1;
                var invs = m_Repopt.CustomAction3Value > 0 ? m_Repopt.CustomAction3Value : 1;
                // Non-positive values count as 1. Worked values: ilis 1 and invs 1 give 1, ilis 1
                // and invs 2 give 2, ilis 2 and invs 1 give 3, ilis 2 and invs 2 give 4.
                var formatChoice = (ilis - 1) * 2 + invs;
                var formatOpt = m_Repopt.StoredFormatOptions.FirstOrDefault(f => f.FormatChoice == formatChoice);
                if (formatOpt != null)
                {
                    m_Repopt.CsrName = formatOpt.CsrName;
                    if (formatOpt.RepID != m_Repopt.RepID)
                    {
                        m_Repopt.RepID = formatOpt.RepID;
                        m_RepID = formatOpt.RepID;
                    }
                    m_Repopt.lvwAllowSorting = formatOpt.AllowSorting;
                    m_Repopt.ShowOnLV = formatOpt.ShowOnLV;
                    // Unlike the first branch, this one neither replaces the option list nor
                    // reloads saved values.
                    formatOpt.InitializeOptions?.Invoke(m_Repopt);
                }
                // This runs even when no format matched. A sub-type of 2 sets tmpOpTrial, and any
                // other value, including an unset 0 (treated as 1), clears it.
                if (m_Options.Contains(701))
                {
                    var subType = m_Repopt.CustomAction2Value > 0 ? m_Repopt.CustomAction2Value : 1;
                    m_Repopt.tmpOpTrial = subType == 2;
                }
                return;
            }

            // Third branch: uses CustomAction2Value directly as the FormatChoice, and only when it
            // is positive and option 701 is present.
            if (m_Repopt.StoredFormatOptions != null && m_Repopt.StoredFormatOptions.Count > 0
                && m_Repopt.CustomAction2Value > 0
                && m_Options != null && m_Options.Contains(701))
            {
                var formatOpt = m_Repopt.StoredFormatOptions.FirstOrDefault(f => f.FormatChoice == m_Repopt.CustomAction2Value);
                if (formatOpt != null)
                {
                    m_Repopt.CsrName = formatOpt.CsrName;
                    if (formatOpt.RepID != m_Repopt.RepID)
                    {
                        m_Repopt.RepID = formatOpt.RepID;
                        m_RepID = formatOpt.RepID;
                    }
                    m_Repopt.lvwAllowSorting = formatOpt.AllowSorting;
                    m_Repopt.ShowOnLV = formatOpt.ShowOnLV;
                    formatOpt.InitializeOptions?.Invoke(m_Repopt);
                }
                return;
            }
            else
            {
                // Fallback when no stored format applies: switches between fixed detail and
                // summary report pairs, keyed on the report ID the screen was opened with.
                var orgRepID = m_Repopt.tmpOrgRepID;

                // These four IDs are left untouched whether they appear in m_RepID or in
                // m_Repopt.RepID.
                if (m_RepID == 1608 || m_RepID == 1603 || m_RepID == 1615 || m_RepID == 1621 ||
                    m_Repopt.RepID == 1608 || m_Repopt.RepID == 1603 || m_Repopt.RepID == 1615 || m_Repopt.RepID == 1621)
                {
                    return;
                }
                bool isPendingO = orgRepID == 1606 || orgRepID == 1607;
                bool isPendingS = orgRepID == 1613 || orgRepID == 1614;
                bool isParamPendingOrders = orgRepID == 1622 || orgRepID == 1623;
                // The parameter pending-order pair counts as a pending list but keeps its own IDs
                // (1622/1623) in the switch below.
                bool isPendingLists = orgRepID == 1601 || orgRepID == 1602 || isParamPendingOrders;
                bool isBatchExpiry = orgRepID == 1103 || orgRepID == 1104;
                bool isOnAccEntries = orgRepID == 206 || orgRepID == 207;

                bool isNoneOfThese = !isPendingO && !isPendingS && !isPendingLists && !isBatchExpiry && !isOnAccEntries;

                if (isNoneOfThese)
                {
                    return;
                }
                else if (isOnAccEntries)
                {
                    // Only a value of exactly 1 picks the detailed report 206. Every other value,
                    // including 0, picks the summary report 207.
                    if (m_Repopt.CustomAction1Value == 1)
                    {
                        m_Repopt.CsrName = "CSR_OnAccEntries";
                        m_Repopt.RepID = 206;
                        m_RepID = 206;
                    }
                    else
                    {
                        m_Repopt.CsrName = "CSR_OnAccEntriesSum";
                        m_Repopt.RepID = 207;
                        m_RepID = 207;
                    }
                    return;
                }
                else if (isBatchExpiry)
                {
                    if (m_Repopt.CustomAction1Value == 1)
                    {
                        m_Repopt.CsrName = "CSR_OnAccBatch";
                        m_Repopt.RepID = 1103;
                        m_RepID = 1103;

                        m_Repopt.BlockAccVchInReportForCustomColumn = true;
                        m_Repopt.BlockAccMastInReportForCustomColumn = false;
                        m_Repopt.BlockInvVchInReportForCustomColumn = false;

                        // The detailed and summary modes offer different item-range choices.
                        // Out-of-range values are reset: 0 becomes 3 here, and a 3 becomes 1 in
                        // summary mode, where only 1 and 2 exist.
                        m_Repopt.ItemRangeItems = new List<string>
                                        {
                                            "One Item",
                                            "Group of Items",
                                            "All Items"
                                        };
                        m_Repopt.ItemRangeValues = new List<int> { 1, 2, 3 };

                        if (m_Repopt.ItemRange < 1 || m_Repopt.ItemRange > 3)
                            m_Repopt.ItemRange = 3;
                    }
                    else
                    {
                        m_Repopt.CsrName = "CSR_OnAccBatchSum";
                        m_Repopt.RepID = 1104;
                        m_RepID = 1104;

                        m_Repopt.BlockAccMastInReportForCustomColumn = true;
                        m_Repopt.BlockInvVchInReportForCustomColumn = true;
                        m_Repopt.BlockAccVchInReportForCustomColumn = true;

                        m_Repopt.ItemRangeItems = new List<string>
                                        {
                                            "All Items",
                                            "Group of Items"
                                        };
                        m_Repopt.ItemRangeValues = new List<int> { 1, 2 };
                        if (m_Repopt.ItemRange < 1 || m_Repopt.ItemRange > 2)
                            m_Repopt.ItemRange = 1;
                    }
                    // Control 553 gets the new dropdown list. Its selection is found by matching
                    // ItemRange in ItemRangeValues and then using that index into the parallel
                    // ItemRangeItems list.
                    var itemRangeCtrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 553);
                    if (itemRangeCtrl != null)
                    {
                        itemRangeCtrl.DropdownItems = new List<string>(m_Repopt.ItemRangeItems);
                        var targetValue = m_Repopt.ItemRange;
                        if (m_Repopt.ItemRangeValues != null)
                        {
                            var idx = m_Repopt.ItemRangeValues.IndexOf(targetValue);
                            if (idx >= 0 && idx < m_Repopt.ItemRangeItems.Count)
                            {
                                itemRangeCtrl.StringValue = m_Repopt.ItemRangeItems[idx];
                                itemRangeCtrl.IntValue = targetValue;
                            }
                            else
                            {
                                // If the value is missing, the first entry is selected in both
                                // m_Repopt and the control so they stay consistent.
                                m_Repopt.ItemRange = m_Repopt.ItemRangeValues[0];
                                itemRangeCtrl.IntValue = m_Repopt.ItemRangeValues[0];
                                itemRangeCtrl.StringValue = m_Repopt.ItemRangeItems[0];
                            }
                        }
                    }
                    return;
                }
                else
                {
                    // masterRange uses MasterRange when positive. Otherwise, for POType 2,
                    // SecondaryMasterRange maps in reverse (1→3, 3→1, anything else→2), with
                    // non-positive treated as 1. Otherwise PrimaryMasterRange is used, defaulting
                    // to 3. For example, POType 2 with SecondaryMasterRange 0 gives 3, which
                    // selects the summary report.
                    int masterRange;
                    if (m_Repopt.MasterRange > 0) masterRange = m_Repopt.MasterRange;
                    else if (m_Repopt.POType == 2)
                    {
                        var secondaryRange = m_Repopt.SecondaryMasterRange > 0 ? m_Repopt.SecondaryMasterRange : 1;
                        masterRange = secondaryRange == 3 ? 1 : secondaryRange == 1 ? 3 : 2;
                    }
                    else masterRange = m_Repopt.PrimaryMasterRange > 0 ? m_Repopt.PrimaryMasterRange : 3;

                    // Only masterRange 1 selects the detailed reports. Every other value selects
                    // the summary variant.
                    if (masterRange == 1)
                    {
                        if (isPendingO)
                        {
                            m_Repopt.CsrName = "CSR_PenOrder";
                            m_Repopt.RepID = 1606;
                            m_RepID = 1606;
                        }
                        else if (isPendingS)
                        {
                            m_Repopt.CsrName = "CSR_PenOrder";
                            m_Repopt.RepID = 1613;
                            m_RepID = 1613;
                        }
                        else if (isPendingLists)
                        {
                            m_Repopt.CsrName = "CSR_PenOrder";
                            var listId = isParamPendingOrders ? 1622 : 1601;
                            m_Repopt.RepID = listId;
                            m_RepID = listId;
                        }
                        // The detailed variants allow inventory voucher custom columns, while the
                        // summary variants below block both kinds.
                        m_Repopt.BlockAccVchInReportForCustomColumn = true;
                        m_Repopt.BlockInvVchInReportForCustomColumn = false;
                    }
                    else
                    {
                        if (isPendingO)
                        {
                            m_Repopt.CsrName = "CSR_PenOrderSum";
                            m_Repopt.RepID = 1607;
                            m_RepID = 1607;
                        }
                        else if (isPendingS)
                        {
                            m_Repopt.CsrName = "CSR_PenOrderSum";
                            m_Repopt.RepID = 1614;
                            m_RepID = 1614;
                        }
                        else if (isPendingLists)
                        {
                            m_Repopt.CsrName = "CSR_PenOrderSum";
                            var listId = isParamPendingOrders ? 1623 : 1602;
                            m_Repopt.RepID = listId;
                            m_RepID = listId;
                        }
                        m_Repopt.BlockAccVchInReportForCustomColumn = true;
                        m_Repopt.BlockInvVchInReportForCustomColumn = true;
                    }
                }
            }
        }

        void setInputControls()
        {
            // A new collection is built on each call. Handlers attached earlier stay on the
            // discarded controls, so each wiring method must run again on the new ones.
            m_OptionControls = new ObservableCollection<RepOptionControlInfo>();
            checkForDividingOptionsIntoSections();

            for (int i = 0; i < m_Options.Count; i++)
            {
                // The option's position is passed along. A null result is skipped, so an OptionId
                // in m_Options may have no control, and every lookup below tolerates that.
                var control = createControlInfo(m_Options[i], i);
                if (control != null) m_OptionControls.Add(control);
            }

            // Option 257 is hidden when tmpVchType is 0.
            if (m_Repopt.tmpVchType == 0) setControlVisible(257, false);

            if (m_Repopt.RepID == 1622 || m_Repopt.RepID == 1623) wireParamPendingOrdersVisibility();

            wireIncludeMasterVisibility(120, 252);
            wireIncludeMasterVisibility(119, 251);
            wireItemTaxChangeFilterVisibility();
            wireIncludeMasterVisibility(149, 205);
            wireIncludeMasterVisibility(164, 663);
            wireIncludeMasterVisibility(124, 260);
            wireIncludeMasterVisibility(125, 261);

            // The previous-year wiring needs both option 59 and option 403, and it exits on its
            // own if 403 is absent.
            if (m_Options.Contains(59))
                wirePrevYearBalancesVisibility();

            if (m_Repopt.CustomActionType == 135 || m_Repopt.RepID == 4025 || m_Repopt.RepID == 4026)
                wireBool1DependentOptionsVisibility();

            if (m_Repopt.RepID == 1101 ||
                m_Repopt.RepID == 1102)
            {
                wireBatchExpiryItemRangeVisibility();
                wireBatchExpiryWarehouseFilter();
            }

            if (m_Repopt.RepID == 3999)
            {
                wirePartyFilingStatusVisibility();
                wireFilingStatusDataSourceSync();
            }

            if (m_Repopt.RepID == 4018 || m_Repopt.RepID == 4021)
                wireSkipDocSummaryDeliveryChallan();

            if (m_Repopt.RepID == 0 || m_Repopt.RepID == 4 || m_Repopt.RepID == 1 || m_Repopt.RepID == 5 ||
                m_Repopt.RepID == 46 || m_Repopt.RepID == 651 || m_Repopt.RepID == 652)
                wireScaleFactorCurStringVisibility();

            if (m_Repopt.RepID == 4048 || m_Repopt.RepID == 4049)
                wireGSTR3BInterestDetailsVisibility();

            if (m_Repopt.RepID == 142 || m_Repopt.tmpOrgRepID == 142)
                wireAuditTrailVisibility();

            if (m_Repopt.RepID == 120 || m_Repopt.tmpOrgRepID == 120)
                wireApprovalReportVisibility();

            if (m_Repopt.RepID == 1801)
                wireCashFlowVisibility();

            // Runs for every report, because the method checks report IDs 19/15 itself.
            wireAccLedgerYearWiseBalVisibility();
            // A single notification after all wiring lets the view rebind once, with final
            // visibility already set.
            OnPropertyChanged(nameof(OptionControls));
        }

        /// <summary>
        /// Option 407 is shown only when the chosen range starts before the current financial year.
        /// When hidden, both Bool8 and the control are cleared so an unseen option cannot stay set.
        /// </summary>
        void wireAccLedgerYearWiseBalVisibility()
        {
            if (m_Repopt == null) return;
            // Applies to report IDs 19 and 15, or to an original report ID of 19.
            if (m_Repopt.RepID != 19 &&
                m_Repopt.RepID != 15 &&
                m_Repopt.tmpOrgRepID != 19) return;

            var ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 407);
            if (ctrl == null) return;

            bool startsBeforeCurFy = rangeStartsBeforeCurrentFY();
            ctrl.IsVisible = startsBeforeCurFy;
            if (!startsBeforeCurFy)
            {
                m_Repopt.Bool8 = false;
                ctrl.BoolValue = false;
            }
        }

        /// <summary>
        /// AnyStartDate wins over StartDate, and an unset date gives false. The year start is
        /// CompSettings.CurFY when set, else April 1 of GlobalVars.curFy. Because the comparison is
        /// strict, a start on that exact day returns false, while one day earlier returns true.
        /// </summary>
        bool rangeStartsBeforeCurrentFY()
        {
            var userFrom = m_Repopt.AnyStartDate != default ? m_Repopt.AnyStartDate : m_Repopt.StartDate;
            if (userFrom == default) return false;
            var fyStart = Controller.Constants.CompSettings.CurFY != default ? Controller.Constants.CompSettings.CurFY.Date : new DateTime(Controller.Constants.GlobalVars.curFy, 4, 1);
            return userFrom.Date < fyStart;
        }

        /// <summary>
        /// Public entry that recomputes option 407 and notifies the view. The view model does not
        /// call it itself after the dates change.
        /// </summary>
        public void refreshAccLedgerYearWiseBalVisibility()
        {
            wireAccLedgerYearWiseBalVisibility();
            OnPropertyChanged(nameof(OptionControls));
        }

        /// <summary>
        /// CustomAction1Value 1 means format mode and 2 means log mode. For any other value the
        /// dropdown lists are left as they are and every dependent control below is hidden.
        /// </summary>
        void wireAuditTrailVisibility()
        {
            bool showFormat = m_Repopt.CustomAction1Value == 1;
            bool showLogs = m_Repopt.CustomAction1Value == 2;

            // Both values are read before they are normalized below, so visibility uses the raw
            // value. For example, in format mode a value of 3 is reset to 1, yet displayType stays
            // 3 and option 258 remains hidden.
            int displayType = m_Repopt.CustomAction2Value;
            int objectType = m_Repopt.CustomAction3Value;

            if (showFormat)
            {
                m_Repopt.StrCustomAction2 = "Details to be shown";
                m_Repopt.CustomAction2Items = new List<string>
                {
                    "Account Day Book", "Inventory Day Book", "List of Masters"
                };
                // The values list skips 3, so a stored 3 is treated as invalid and reset to 1
                // along with anything outside 1 to 4.
                m_Repopt.CustomAction2Values = new List<int> { 1, 2, 4 };
                if (m_Repopt.CustomAction2Value < 1 || m_Repopt.CustomAction2Value > 4 ||
                    m_Repopt.CustomAction2Value == 3)
                    m_Repopt.CustomAction2Value = 1;
            }
            else if (showLogs)
            {
                m_Repopt.StrCustomAction2 = "Object to be shown";
                m_Repopt.CustomAction2Items = new List<string>
                {
                    "Master", "Voucher", "Search Vch No History"
                };
                m_Repopt.CustomAction2Values = new List<int> { 1, 2, 3 };
                if (m_Repopt.CustomAction2Value < 1 || m_Repopt.CustomAction2Value > 3)
                    m_Repopt.CustomAction2Value = 1;
            }

            // Label, items and values of control 701 are copied from m_Repopt. The shown text is
            // set only when the current value is found in the values list.
            var formatChoiceCtrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 701);
            if (formatChoiceCtrl != null)
            {
                formatChoiceCtrl.Label = m_Repopt.StrCustomAction2;
                formatChoiceCtrl.DropdownItems = new List<string>(m_Repopt.CustomAction2Items);
                formatChoiceCtrl.DropdownItemValues = new List<int>(m_Repopt.CustomAction2Values);
                var targetIdx = m_Repopt.CustomAction2Values.IndexOf(m_Repopt.CustomAction2Value);
                if (targetIdx >= 0 && targetIdx < m_Repopt.CustomAction2Items.Count)
                    formatChoiceCtrl.StringValue = m_Repopt.CustomAction2Items[targetIdx];
            }

            setControlVisible(702, showLogs && displayType == 1);

            bool masterVisible = showLogs && displayType == 1;
            setControlVisible(251, masterVisible);
            // Object type 2 selects the account master. Any other value selects the item master.
            // The control's label, master type and record type are refreshed to match.
            if (masterVisible)
            {
                if (objectType == 2)
                {
                    m_Repopt.strMasterName1 = "Select Account";
                    m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                    m_Repopt.tmpRecType1 = 1;
                }
                else
                {
                    m_Repopt.strMasterName1 = "Select Item";
                    m_Repopt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                    m_Repopt.tmpRecType1 = 3;
                }
                var masterCtrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                if (masterCtrl != null)
                {
                    masterCtrl.Label = m_Repopt.strMasterName1;
                    masterCtrl.MasterType = m_Repopt.tmpMasterType1;
                    masterCtrl.RecType = m_Repopt.tmpRecType1;
                }
            }

            // Voucher filters appear only in log mode for object types 2 and 3, and the format
            // filters appear only in format mode.
            bool voucherVisible = showLogs && (displayType == 2 || displayType == 3);
            setControlVisible(272, voucherVisible);
            setControlVisible(257, voucherVisible);
            setControlVisible(302, voucherVisible);
            setControlVisible(278, showFormat);
            setControlVisible(400, showFormat);
            setControlVisible(401, showFormat);
            setControlVisible(402, showFormat);
            setControlVisible(258, showFormat && displayType == 2);
        }

        /// <summary>
        /// Does nothing when the list is null or has no control with that OptionId.
        /// </summary>
        void setControlVisible(int optionId, bool visible)
        {
            var ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == optionId);
            if (ctrl != null) ctrl.IsVisible = visible;
        }

        public void refreshAuditTrailControls()
        {
            wireAuditTrailVisibility();
            OnPropertyChanged(nameof(OptionControls));
        }

        public void refreshCashFlowControls()
        {
            wireCashFlowVisibility();
            OnPropertyChanged(nameof(OptionControls));
            // Also raises the filter-visibility notification, because the cash-flow controls also
            // change which filters apply.
            NotifyFilterVisibilityChanged();
        }

        void wireApprovalReportVisibility()
        {
            // A missing context or profile counts as a non-superuser.
            var isSuperUser = UserSession.userContext?.profile?.isSuperUser ?? false;

            // Non-superusers lose option 278 and are pinned to their own user name, which becomes
            // empty if no profile name is available.
            setControlVisible(278, isSuperUser);
            if (!isSuperUser)
                m_Repopt.UserName = UserSession.userContext?.profile?.userName ?? "";

            // AllowAllSeries is always forced on for this report.
            if (!m_Repopt.AllowAllSeries)
                m_Repopt.AllowAllSeries = true;
        }

        void wireCashFlowVisibility()
        {
            // A null m_Repopt counts as not direct, so all three controls are hidden.
            var isDirect = (m_Repopt != null && m_Repopt.CustomAction1Value == 2);
            setControlVisible(262, isDirect);
            setControlVisible(266, isDirect);
            setControlVisible(117, isDirect);
        }

        /// <summary>
        /// Option 59 follows the check state of option 403, set once now and again on each
        /// BoolValue change. Each call adds another handler to the current 403 control.
        /// </summary>
        void wirePrevYearBalancesVisibility()
        {
            var bool4Control = m_OptionControls?.FirstOrDefault(c => c.OptionId == 403);
            var int3Control = m_OptionControls?.FirstOrDefault(c => c.OptionId == 59);
            if (bool4Control == null || int3Control == null) return;

            int3Control.IsVisible = bool4Control.BoolValue;

            bool4Control.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue))
                    int3Control.IsVisible = bool4Control.BoolValue;
            };
        }

        /// <summary>
        /// While option 403 is checked, option 412 is cleared and disabled. Unchecking re-enables
        /// 412 but does not restore its earlier value.
        /// </summary>
        void wireSkipDocSummaryDeliveryChallan()
        {
            var bool4Control = m_OptionControls?.FirstOrDefault(c => c.OptionId == 403);
            var bool13Control = m_OptionControls?.FirstOrDefault(c => c.OptionId == 412);
            if (bool4Control == null || bool13Control == null) return;

            if (bool4Control.BoolValue) { bool13Control.BoolValue = false; bool13Control.IsEnabled = false; }

            bool4Control.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue))
                {
                    if (bool4Control.BoolValue)
                    { bool13Control.BoolValue = false; bool13Control.IsEnabled = false; }
                    else
                        bool13Control.IsEnabled = true;
                }
            };
        }

        /// <summary>
        /// Option 306 is shown whenever the scale factor is anything other than exactly 1, tested
        /// by exact double comparison. The panel-height flag is set only when both controls exist.
        /// </summary>
        void wireScaleFactorCurStringVisibility()
        {
            var scaleFactorControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 211);
            var curStringControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 306);
            if (scaleFactorControl == null || curStringControl == null) return;

            FixesPanelHeightForCurString = true;
            curStringControl.IsVisible = scaleFactorControl.DoubleValue != 1;

            scaleFactorControl.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(RepOptionControlInfo.DoubleValue))
                    curStringControl.IsVisible = scaleFactorControl.DoubleValue != 1;
            };
        }

        /// <summary>
        /// Shows the general list, Bool4 and round-off controls only while the Bool1 control is checked.
        /// Uses PropertyChanged event to detect changes.
        /// </summary>
        void wireBool1DependentOptionsVisibility()
        {
            // Without the 400 control nothing is wired. Each dependent control is optional and is
            // skipped when absent.
            var bool1Control = m_OptionControls?.FirstOrDefault(c => c.OptionId == 400);
            if (bool1Control == null) return;

            var generalList2Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 337);
            var bool4Ctrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 403);
            var roundOffCtrl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 659);

            // Initial visibility 
            Action updateVisibility = () =>
            {
                bool show = bool1Control.BoolValue;
                if (generalList2Ctrl != null) generalList2Ctrl.IsVisible = show;
                if (bool4Ctrl != null) bool4Ctrl.IsVisible = show;
                if (roundOffCtrl != null) roundOffCtrl.IsVisible = show;
            };

            // The rule is applied once for the current state, then again on each BoolValue change
            // of option 400.
            updateVisibility();

            bool1Control.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue))
                    updateVisibility();
            };
        }
    }
}
