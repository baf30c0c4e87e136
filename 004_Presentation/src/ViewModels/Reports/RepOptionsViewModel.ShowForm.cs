/*
 * Prepares the shared report-options DTO for an on-screen report just before its input controls
 * are built. It stores the requested option list, report id and DTO in the view model's fields. It
 * then snapshots several values the caller set and, unless the DTO says not to, loads saved
 * options. After that it applies a long run of report-specific rules keyed on the requested id,
 * the DTO's possibly remapped RepID, tmpOrgRepID and the CustomAction values. Those rules turn
 * selections such as party type, range or date mode into master and record types, resolved codes,
 * RepID and CsrName remaps, Int and Bool slots and captions. The snapshots are written back under
 * each restore step's own condition, dates are recomputed late, and setInputControls runs last on
 * the final state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Entry point for screen reports. The three arguments become m_Options, m_RepID and
        /// m_Repopt, which every later step and helper reads. Mutations land on repOpt itself, so
        /// the caller sees them. m_RepID keeps the requested id for the whole call, while
        /// m_Repopt.RepID may be remapped along the way. Later conditions test one or the other, so
        /// a block keyed on m_RepID still fires after a remap. For example, a request for 1801
        /// stays 1801 in m_RepID even after the DTO is switched to 1802.
        /// </summary>
        public void showFormScrRep(System.Collections.Generic.List<int> options, RepOptionsDTO repOpt, int repID)
        {
            m_Options = options;
            m_RepID = repID;
            m_Repopt = repOpt;
            // Set before any option logic runs, so helpers called later in this method already see
            // the flag.
            m_ScrRep = true;

            // For these eight report ids an empty caller list is replaced by a copy of the options
            // already on the DTO, so the form still gets its rows. Both the local and m_Options
            // are reassigned, which keeps every later Contains check in line with the list that is
            // used. With a non-empty caller list, or with any other id, the caller's list is used
            // as given.
            if ((m_RepID == 1601 || m_RepID == 1602 || m_RepID == 1606 || m_RepID == 1607 || m_RepID == 1613 || m_RepID == 1614 || m_RepID == 1622 || m_RepID == 1623) &&
                options.Count == 0 &&
                m_Repopt.RepOptions != null && m_Repopt.RepOptions.Count > 0)
            {
                options = new List<int>(m_Repopt.RepOptions);
                m_Options = options;
            }
            // RepOptions receives a new list built from options, so the DTO and m_Options share
            // contents but not the same list instance. RepID is written before
            // removeRedundantOptions runs, so that helper sees this report's id and option set.
            m_Repopt.RepOptions = new List<int>(options);
            m_Repopt.RepID = m_RepID;
            removeRedundantOptions();

            // Preserve options that callers set explicitly (before saved options may override)
            int preserveRecType1 = m_Repopt.tmpRecType1;
            // Each preserve variable captures the caller-supplied value before the party-level
            // clear and before the saved load. The restore steps near the end compare against
            // these copies to decide whether a loaded value replaces what the caller set. For the
            // ints the test is a non-zero snapshot; tmpOrgRepID is tested with zero or more.
            int preserveMasterType1 = m_Repopt.tmpMasterType1;
            int preserveRecType3 = m_Repopt.tmpRecType3;
            int preserveMasterType3 = m_Repopt.tmpMasterType3;
            int preserveOrgRepID = m_Repopt.tmpOrgRepID;
            bool preserveIncludeMaster1 = m_Repopt.IncludeMaster1;
            int preserveVchType = m_Repopt.tmpVchType;
            // The general-list collection is copied into a new list rather than referenced. The
            // snapshot therefore keeps its contents even if the DTO's list is later replaced or
            // changed. A null or empty collection is recorded as null, and that makes the later
            // restore step do nothing.
            List<object> preserveGeneralListCol = m_Repopt.GeneralListCol != null && m_Repopt.GeneralListCol.Count > 0
                ? new List<object>(m_Repopt.GeneralListCol) : null;
            string preserveStrGeneralList = m_Repopt.strGeneralList;
            string preserveMasterName = m_Repopt.MasterName1;
            // This reads the same field as preserveMasterType1. The restore logic uses it as the
            // fallback when the DTO ends up with a zero master type.
            int preserveMasterType = m_Repopt.tmpMasterType1;

            // Clear account pre-fill for party-level reports
            if (m_Options != null && m_Options.Contains(OptionType.PartyLevel))
            {
                // Clearing happens after the snapshots were taken, so preserveMasterName still
                // holds the caller's name. Because of that, the restore step further down puts the
                // name back whenever nothing after this point sets a non-empty MasterName1.
                m_Repopt.MasterName1 = "";
                m_Repopt.tmpMasterType1 = 0;
            }

            // Everything from here to the end of this block runs only when saved options are to be
            // loaded. The report-specific blocks after it run in both cases.
            if (!m_Repopt.DoNotLoadSavedRepopt)
            {
                // Picks the id whose saved options are read. A positive RepOptSaveID wins.
                // Otherwise tmpOrgRepID is used when it is zero or more, and only a negative
                // tmpOrgRepID falls through to the requested id. For example, with RepOptSaveID 0,
                // tmpOrgRepID -1 and repID 1601 the value is 1601. With tmpOrgRepID 50 it is 50.
                int savedReport = m_Repopt.RepOptSaveID > 0
                    ? m_Repopt.RepOptSaveID
                    : m_Repopt.tmpOrgRepID >= 0 ? m_Repopt.tmpOrgRepID : m_RepID;
                // Called with the DTO, the chosen id and the current options, and it fills
                // m_FormatName through its out parameter. Every step after it works on whatever
                // the DTO holds once the call returns. That is why the restores further down
                // compare against the earlier snapshots.
                Controller.Helpers.OtherServices.getRepOptValues(m_Repopt, savedReport, 1, m_Options, out m_FormatName);
                // Sort report - recalculate tmpGeneralList from GeneralListCol using tmpGenralListPos
                if (m_Repopt.RepID == 4025 || m_Repopt.RepID == 4026 || m_Repopt.RepID == 3996 || m_Repopt.RepID == 4000 || m_Repopt.RepID == 4054)
                {
                    // tmpGenralListPos is one-based, so position 2 reads element index 1. The
                    // range check skips positions of zero, negative values and values past the
                    // end, leaving tmpGeneralList as it was. A null element gives a null string
                    // through the conditional call. The second pair does the same for the second
                    // list.
                    if (m_Repopt.GeneralListCol != null && m_Repopt.tmpGenralListPos > 0 && m_Repopt.tmpGenralListPos <= m_Repopt.GeneralListCol.Count)
                        m_Repopt.tmpGeneralList = m_Repopt.GeneralListCol[m_Repopt.tmpGenralListPos - 1]?.ToString();
                    if (m_Repopt.GeneralList1Col != null && m_Repopt.tmpGeneralList1Pos > 0 && m_Repopt.tmpGeneralList1Pos <= m_Repopt.GeneralList1Col.Count)
                        m_Repopt.tmpGeneralList1 = m_Repopt.GeneralList1Col[m_Repopt.tmpGeneralList1Pos - 1]?.ToString();
                }

                // Cash & Bank Day Book - apply Report Date mode from CustomAction1
                if (m_Repopt.RepID == 4054 && m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
                    m_Repopt.ReportDateMode = m_Repopt.CustomAction1Value;

                // Cash & Bank Summary - apply Report Date mode and source
                if (m_RepID == 1801 && m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value == 2)
                {
                    // When Cash & Bank Summary is run with CustomAction1 value 2, the DTO is
                    // reshaped as a different report. The RepID becomes 1802 and the CSR, project,
                    // effects, font and list-view flags are set together. m_RepID stays 1801, so
                    // later blocks keyed on m_RepID still treat this as the summary request.
                    m_Repopt.CsrName = "CSR_CashFlowDet";
                    m_Repopt.ProjectName = "BM2LA";
                    m_Repopt.RepID = 1802;  // Cash & Bank Scheme Details
                    m_Repopt.Bool1 = false;  // Don't lock Report Date
                    m_Repopt.ApplyEffects = true;
                    m_Repopt.Int1 = 5;  // Cash & Bank Summary
                    m_Repopt.LargeProportionalFont = true;
                    m_Repopt.ShowOnLV = false;
                    m_Repopt.lvwAllowSorting = false;
                    m_Repopt.UsedForScrRepOnly = false;
                }

                // Branch Summary - apply CSR options
                if (m_RepID == 151 && m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value == 2)
                {
                    // Only CsrName and RepID change here. Every other option loaded for Branch
                    // Summary is carried into report 160 as it is.
                    m_Repopt.CsrName = "CSR_CCConSum";
                    m_Repopt.RepID = 160;  // Central CC Consolidated Summary
                }

                // Acc Monthly - apply CSR options based on CustomAction1 (Summary/Detailed)
                int biomActualRepID = (m_Repopt.tmpOrgRepID == 156 || m_Repopt.tmpOrgRepID == 157) ? 156 :
                                      (m_Repopt.tmpOrgRepID == 158 || m_Repopt.tmpOrgRepID == 159) ? 158 : 0;
                // An example: tmpOrgRepID 158 with CustomAction1 2 sets RepID 159. The inner
                // date-mode step is then skipped, leaving Int1 as loaded. Summary requests, and
                // every request in the 156 family, do take the date mode.
                if (m_Options.Contains(OptionType.CustomAction1) && biomActualRepID != 0)
                {
                    // Restore original report ID before applying new options
                    if (biomActualRepID == 156)
                        m_Repopt.RepID = (m_Repopt.CustomAction1Value == 2) ? 157 : 156;  // Detailed : Summary
                    else
                        m_Repopt.RepID = (m_Repopt.CustomAction1Value == 2) ? 159 : 158;  // Detailed : Summary

                    // Use CustomAction2 (Date Mode) when available; for BIOM mode keep monthly
                    if (biomActualRepID != 158 || m_Repopt.CustomAction1Value != 2)
                    {
                        // A CustomAction2 of zero or less defaults the date mode to 3. Mode 1 also
                        // sets SummaryType to 2. With CustomAction2 1, Int1 becomes 1 and
                        // SummaryType becomes 2. With CustomAction2 0, Int1 becomes 3 and
                        // SummaryType is left alone.
                        int dateMode = m_Repopt.CustomAction2Value > 0 ? m_Repopt.CustomAction2Value : 3;
                        m_Repopt.Int1 = dateMode;
                        if (dateMode == 1) m_Repopt.SummaryType = 2;  // Quarterly = SummaryType 2
                    }
                }

                // Account range - default to 1
                if (m_Options.Contains(OptionType.AccountRange))
                {
                    // A missing or non-positive AccRange becomes 1. The same value is written to
                    // both AccRange and MasterRange, so the two always agree after this step when
                    // the AccountRange option is present.
                    int brokeragePartyType = m_Repopt.AccRange > 0 ? m_Repopt.AccRange : 1;
                    m_Repopt.AccRange = brokeragePartyType;
                    m_Repopt.MasterRange = brokeragePartyType;
                }

                // Stock Summary - Vertical/Horizontal
                if (m_Repopt.CustomAction2Value == 2)
                {
                    if (m_Repopt.tmpOrgRepID == 50 || m_Repopt.RepID == 55 || m_Repopt.RepID == 50)
                    {
                        m_Repopt.RepID = 55;
                        m_Repopt.CsrName = "CSR_AccSumHorizontal";
                        m_Repopt.ProjectName = "BMBR1";
                        // The range defaults to 1 when CustomAction1 is zero or less. Range 1
                        // clears the master name and code, so a master left over from saved
                        // options does not filter an all-masters layout.
                        int stockRange = m_Repopt.CustomAction1Value > 0 ? m_Repopt.CustomAction1Value : 1;
                        m_Repopt.MasterRange = stockRange;
                        if (stockRange == 1)
                        {
                            m_Repopt.MasterName1 = "";
                            m_Repopt.tmpMasterCode1 = 0;
                        }
                    }
                }

                // Item Summary - Vertical/Horizontal
                if (m_Repopt.CustomAction2Value == 2)
                {
                    if (m_Repopt.tmpOrgRepID == 1051 || m_Repopt.RepID == 1056 || m_Repopt.RepID == 1051)
                    {
                        m_Repopt.RepID = 1056;
                        m_Repopt.CsrName = "CSR_ItemSumHorizontal";
                        m_Repopt.ProjectName = "BMBR1";
                        // Same rule as the stock layout: the range comes from CustomAction1 with a
                        // default of 1, and range 1 clears the master name and code.
                        int itemRange = m_Repopt.CustomAction1Value > 0 ? m_Repopt.CustomAction1Value : 1;
                        m_Repopt.MasterRange = itemRange;
                        if (itemRange == 1)
                        {
                            m_Repopt.MasterName1 = "";
                            m_Repopt.tmpMasterCode1 = 0;
                        }
                    }
                }

                // Cost Center Summary - Vertical/Horizontal
                if (m_Repopt.CustomAction2Value == 2)
                {
                    if (m_Repopt.tmpOrgRepID == 152 || m_Repopt.RepID == 155 || m_Repopt.RepID == 152)
                    {
                        m_Repopt.RepID = 155;
                        m_Repopt.CsrName = "CSR_CCSumHor";
                        m_Repopt.ProjectName = "BMBR1";
                        // Unlike the two blocks above, the range is read from CCRange, defaults to
                        // 2 and is not written back to MasterRange. It only decides whether the
                        // master name and code are cleared.
                        int ccRange = m_Repopt.CCRange > 0 ? m_Repopt.CCRange : 2;
                        if (ccRange == 2)
                        {
                            m_Repopt.MasterName1 = "";
                            m_Repopt.tmpMasterCode1 = 0;
                        }
                    }
                }

                // Blank names and the sentinel text are skipped, so the code keeps its earlier
                // value. The branch step below can overwrite this code when the branch specifies
                // its own series group.
                if (m_Options.Contains(OptionType.VchSeriesGroup) && !string.IsNullOrEmpty(m_Repopt.VchSeriesGrpName) && m_Repopt.VchSeriesGrpName != "<<-ALL->>")
                    m_Repopt.tmpVchSeriesGrpCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.VchSeriesGrpName, MasterConstants.VCH_SERIES_GRP_MAST);

                // A branch code that is already non-zero is kept. Otherwise the name is looked up,
                // and a zero result skips the branch-details step that follows.
                if (m_Options.Contains(OptionType.BranchName) && !string.IsNullOrEmpty(m_Repopt.BranchName) && m_Repopt.BranchName != "<<-ALL->>")
                {
                    if (m_Repopt.tmpBranchCode == 0)
                        m_Repopt.tmpBranchCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.BranchName, MasterConstants.BRANCH_MAST);
                    if (m_Repopt.tmpBranchCode != 0)
                    {
                        // The branch record can impose its voucher series group and, when the
                        // company setting allows it, its master series group. These overwrite any
                        // values resolved from names above. Any exception from the service or the
                        // lookups is caught and ignored, so the DTO keeps whatever was set before
                        // the failing call.
                        try
                        {
                            var branchSvc = new Controller.Services.BranchService();
                            var branch = branchSvc.getBranch(m_Repopt.BranchName);
                            if (branch != null)
                            {
                                if (branch.SpecifyVchSeriesGrp && branch.VchSeriesGrpCode > 0)
                                {
                                    m_Repopt.tmpVchSeriesGrpCode = branch.VchSeriesGrpCode;
                                    m_Repopt.VchSeriesGrpName = branch.VchSeriesGrpName ?? "";
                                }
                                if (CompSettings.EnableMasterSeriesGroup && branch.SpecifyMasterSeriesGrp && branch.MasterSeriesGrpCode > 0)
                                {
                                    m_Repopt.tmpMastSeriesGrpCode = branch.MasterSeriesGrpCode;
                                    m_Repopt.MastSeriesGrpName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(branch.MasterSeriesGrpCode);
                                }
                            }
                        }
                        catch { }
                    }
                }

                // Resolves the name only when no code is set yet. This runs after the branch step,
                // so a group code imposed by the branch is not replaced by a lookup from the saved
                // name.
                if (m_Options.Contains(OptionType.ScreenMastSeriesGroup) && !string.IsNullOrEmpty(m_Repopt.MastSeriesGrpName) && m_Repopt.MastSeriesGrpName != "<<-ALL->>" && m_Repopt.tmpMastSeriesGrpCode == 0)
                    m_Repopt.tmpMastSeriesGrpCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MastSeriesGrpName, MasterConstants.MAST_SERIES_GRP_MAST);

                // The series string is copied even when no voucher type is known. The code is
                // resolved only when tmpVchType is positive, and a zero lookup result leaves the
                // previous tmpVchSeriesCode in place. The sentinel compared here is written in a
                // different case from the one used in the group checks above.
                if (m_Options.Contains(OptionType.VchSeries) && !string.IsNullOrEmpty(m_Repopt.strVchSeries) && m_Repopt.strVchSeries != "<<-All->>")
                {
                    m_Repopt.VchSeries = m_Repopt.strVchSeries;
                    if (m_Repopt.tmpVchType > 0)
                    {
                        int seriesCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(Controller.Helpers.MasterHelper.series2MasterName(m_Repopt.tmpVchType, m_Repopt.strVchSeries), MasterConstants.SERIES_MAST);
                        if (seriesCode != 0)
                            m_Repopt.tmpVchSeriesCode = seriesCode;
                    }
                }

                // Lookup needs both a name and a non-zero master type. The result is written even
                // when it is zero.
                if (m_Options.Contains(OptionType.Master_2) && !string.IsNullOrEmpty(m_Repopt.MasterName2) && m_Repopt.tmpMasterType2 != 0)
                    m_Repopt.tmpMasterCode2 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName2, m_Repopt.tmpMasterType2);
                if (m_Options.Contains(OptionType.SchemeName) && !string.IsNullOrEmpty(m_Repopt.SchemeName))
                    m_Repopt.tmpSchemeCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.SchemeName, MasterConstants.SCHEME_MAST);

                // Broker row
                if (m_Options.Contains(OptionType.BrokerList) && m_Repopt.BrokerRange == 1 && !string.IsNullOrEmpty(m_Repopt.BrokerName))
                    m_Repopt.tmpMasterCode3 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.BrokerName, MasterConstants.BROKER_MAST);

                // Market Report - apply MCRange to Int2
                if (m_Repopt.RepID == 1107 || m_Repopt.tmpOrgRepID == 1107)
                {
                    if (m_Options.Contains(OptionType.MCSelection) && m_Repopt.MCRange > 0)
                    {
                        // For the Market Report, the same MCRange value drives both Int2 and
                        // MasterRange. A range of zero or less leaves both unchanged.
                        m_Repopt.Int2 = m_Repopt.MCRange;
                        m_Repopt.MasterRange = m_Repopt.MCRange; // 1=Misc Only, 2=Commodity Only, 3=Misc and Commodity
                    }
                }

                // Item Movement Statement - apply MCRange to Int2
                if (m_Repopt.RepID == 1064 || m_Repopt.tmpOrgRepID == 1064)
                {
                    if (m_Options.Contains(OptionType.MCSelection) && m_Repopt.MCRange > 0)
                    {
                        // Item Movement uses a different numbering from the Market Report, so
                        // MCRange 2 maps to Int2 3 and MCRange 3 maps to Int2 2. Any value outside
                        // 1 to 3 leaves Int2 unchanged.
                        switch (m_Repopt.MCRange)
                        {
                            case 1: m_Repopt.Int2 = 1; break; // Misc Only
                            case 2: m_Repopt.Int2 = 3; break; // Commodity Only
                            case 3: m_Repopt.Int2 = 2; break; // Both (Misc and Commodity)
                        }
                    }
                }

                // Cost Center selection
                if (m_Options != null && m_Options.Contains(OptionType.MasterCC))
                {
                    // Only the lookup that matches CCRange runs: 2 resolves the group code and 1
                    // resolves the single cost-center code. Other ranges, or blank names, leave
                    // both codes unchanged.
                    if (m_Repopt.CCRange == 2 && !string.IsNullOrEmpty(m_Repopt.CCGRPName))
                        m_Repopt.tmpCCGRPCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.CCGRPName, MasterConstants.CCGRP_MAST);
                    if (m_Repopt.CCRange == 1 && !string.IsNullOrEmpty(m_Repopt.CCName))
                        m_Repopt.tmpCCCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.CCName, MasterConstants.CC_MAST);
                }

                // Statement of Expenses (80) - View By (CustomAction1) and Amount Type (CustomAction2: 2=Non-Cumulative)
                if (m_Repopt.RepID == 80 || m_Repopt.tmpOrgRepID == 80)
                {
                    // CustomAction1 is copied unchanged to both Int2 and MasterRange. Bool1 is
                    // true unless CustomAction2 is 2. Only in the non-cumulative case does a
                    // positive tmpGenralListPos also become Int1. For example, CustomAction2 2
                    // with position 4 gives Bool1 false and Int1 4.
                    if (m_Options.Contains(OptionType.CustomAction1)) { m_Repopt.Int2 = m_Repopt.CustomAction1Value; m_Repopt.MasterRange = m_Repopt.CustomAction1Value; }
                    if (m_Options.Contains(OptionType.CustomAction2)) { m_Repopt.Bool1 = m_Repopt.CustomAction2Value != 2; if (m_Repopt.CustomAction2Value == 2 && m_Repopt.tmpGenralListPos > 0) m_Repopt.Int1 = m_Repopt.tmpGenralListPos; }
                }
                // Statement of Income (81) - Income By (CustomAction1)
                if (m_Repopt.RepID == 81 || m_Repopt.tmpOrgRepID == 81)
                {
                    // Value 2 gives MasterRange 1. Every other value, including 0, gives
                    // MasterRange 2, while Int1 takes the raw value.
                    if (m_Options.Contains(OptionType.CustomAction1)) { m_Repopt.Int1 = m_Repopt.CustomAction1Value; m_Repopt.MasterRange = (m_Repopt.CustomAction1Value == 2) ? 1 : 2; }
                }
                // Report 3661 - CustomAction1 into tmpGenralListPos
                if (m_Repopt.RepID == 3661 && m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
                    m_Repopt.tmpGenralListPos = m_Repopt.CustomAction1Value;

                // Statement of Transactions (1157) - CustomAction1 into Int2, CustomAction2 into Int3
                if (m_Repopt.RepID == 1157)
                {
                    // Each slot is written only when its option is present and the value is
                    // positive, so zero values keep the loaded Int2 and Int3.
                    if (m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
                        m_Repopt.Int2 = m_Repopt.CustomAction1Value;
                    if (m_Options.Contains(OptionType.CustomAction2) && m_Repopt.CustomAction2Value > 0)
                        m_Repopt.Int3 = m_Repopt.CustomAction2Value;
                }

                // TDS Details (1156, 1158) - CustomAction1..3 into Int1..Int3
                if (m_Repopt.RepID == 1156 || m_Repopt.RepID == 1158)
                {
                    if (m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
                        m_Repopt.Int1 = m_Repopt.CustomAction1Value;
                    if (m_Options.Contains(OptionType.CustomAction2) && m_Repopt.CustomAction2Value > 0)
                        m_Repopt.Int2 = m_Repopt.CustomAction2Value;
                    if (m_Options.Contains(OptionType.CustomAction3) && m_Repopt.CustomAction3Value > 0)
                        m_Repopt.Int3 = m_Repopt.CustomAction3Value;
                    // The title is built after the Int slots are set, so a CustomAction2 of 2
                    // written into Int2 just above gives the pending-references suffix. A null
                    // company caption falls back to the text TDS. For example, Int2 2 gives "TDS
                    // Details (Pending References)", and any other Int2 gives the all-references
                    // title. The same text goes to both RepTitle and Caption.
                    string tdsRepTitle = (CompSettings.TDSCaption ?? "TDS") + (m_Repopt.Int2 == 2 ? " Details (Pending References)" : " Details (All References)");
                    m_Repopt.RepTitle = tdsRepTitle;
                    m_Repopt.Caption = tdsRepTitle;
                }

                // Purchases (120) - CustomAction1 = report mode, CustomAction2 = second amount type
                if (m_Repopt.RepID == 120)
                {
                    // Unlike most blocks here, this one does not check the option list.
                    // CustomAction1 values other than 1 or 2 leave Int1 as loaded. The
                    // CustomAction2 switch likewise ignores values outside 1 to 4.
                    if (m_Repopt.CustomAction1Value == 1) m_Repopt.Int1 = 2;       // Month wise
                    else if (m_Repopt.CustomAction1Value == 2) m_Repopt.Int1 = 1;  // Invoice date
                    switch (m_Repopt.CustomAction2Value)
                    {
                        case 1: m_Repopt.Int2 = 2; break;
                        case 2: m_Repopt.Int2 = 1; break;
                        case 3: m_Repopt.Int2 = 4; break;
                        case 4: m_Repopt.Int2 = 5; break;
                    }
                    // Bool2 needs month-wise mode and a second amount that is not Int2 2. For
                    // example, CustomAction1 1 with CustomAction2 2 gives Int1 2 and Int2 1, so
                    // Bool2 is true. CustomAction2 1 gives Int2 2, so Bool2 is false.
                    bool monthWise = m_Repopt.Int1 == 2;
                    bool secondAmountCashCredit = m_Repopt.Int2 == 2;
                    m_Repopt.Bool2 = monthWise && !secondAmountCashCredit;
                }

                // Sales (75) - CustomAction1 = voucher type, CustomAction2 = report mode
                if (m_Repopt.RepID == 75)
                {
                    if (m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
                    {
                        // The voucher type chosen in CustomAction1 also becomes RepSubID. The
                        // title test below then reads this updated tmpVchType.
                        m_Repopt.tmpVchType = m_Repopt.CustomAction1Value;
                        m_Repopt.RepSubID = m_Repopt.CustomAction1Value;
                    }
                    if (m_Options.Contains(OptionType.CustomAction2) && m_Repopt.CustomAction2Value > 0)
                    {
                        m_Repopt.Int1 = m_Repopt.CustomAction2Value;
                        // Int1 2 maps to date mode 1, Int1 3 to date mode 2, and anything else to
                        // 0. For example, CustomAction2 3 gives Int1 3 and ReportDateMode 2.
                        m_Repopt.ReportDateMode = m_Repopt.Int1 == 2 ? 1 : (m_Repopt.Int1 == 3 ? 2 : 0);
                    }
                    if (!m_Repopt.Bool7)
                    {
                        // The title is rewritten only when Bool7 is false. It depends only on
                        // whether tmpVchType equals the purchase voucher constant.
                        m_Repopt.RepTitle = (m_Repopt.tmpVchType == VoucherConstants.PURCHASE) ? "Cash / Credit Purchase Summary" : "Cash / Credit Sales Summary";
                        m_Repopt.Caption = m_Repopt.RepTitle;
                    }
                }
            }

            // New Customers (1810) - 1st=Master Type, 2nd=Date Mode (All/Custom)
            if (m_Repopt.RepID == 1810)
            {
                // This block sits outside the saved-load block, so it applies whether or not
                // options were loaded. CustomAction1 3 selects master type 1 and other positive
                // values select 2. That same value 3 also turns on month-name handling near the
                // end.
                if (m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
                {
                    m_Repopt.Int3 = m_Repopt.CustomAction1Value;
                    m_Repopt.tmpMasterType = m_Repopt.CustomAction1Value == 3 ? 1 : 2;
                }
                if (m_Options.Contains(OptionType.CustomAction2) && m_Repopt.CustomAction2Value > 0)
                    m_Repopt.Chs1 = m_Repopt.CustomAction2Value == 2 ? "A" : "C"; // A=All, C=Custom
            }

            // Restore master name if saved options cleared it
            if (string.IsNullOrEmpty(m_Repopt.MasterName1) && !string.IsNullOrEmpty(preserveMasterName))
                m_Repopt.MasterName1 = preserveMasterName;

            // Statement of Transactions (1157) with CustomAction2 = 2: account master type
            if (m_Repopt.RepID == 1157 && m_Repopt.CustomAction2Value == 2)
            {
                // These types are written before the restore steps below. So when the caller
                // supplied non-zero record or master types of its own, those values replace the
                // TDS ones set here. The account code is resolved against the TDS master, and a
                // zero result keeps the old code.
                m_Repopt.tmpMasterType1 = MasterConstants.TDS_MAST;
                m_Repopt.tmpRecType1 = 19;
                if (!string.IsNullOrEmpty(m_Repopt.MasterName1))
                {
                    long acCd = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, MasterConstants.TDS_MAST);
                    if (acCd != 0)
                        m_Repopt.tmpMasterCode1 = acCd;
                }
            }

            // Restore explicitly provided options that saved options may have overridden
            if (preserveRecType1 != 0 && m_Repopt.tmpRecType1 != preserveRecType1)
                m_Repopt.tmpRecType1 = preserveRecType1;
            if (m_Repopt.tmpMasterType1 == 0)
                m_Repopt.tmpMasterType1 = preserveMasterType1 != 0 ? preserveMasterType1 : preserveMasterType;
            else if (preserveMasterType1 != 0 && m_Repopt.tmpMasterType1 != preserveMasterType1)
                m_Repopt.tmpMasterType1 = preserveMasterType1;
            // Cost Center Summary (152 / 155): block Master filter after overrides
            syncCCSummaryMasterFromScope();
            // Runs after syncCCSummaryMasterFromScope, so the caller's third-slot types are put
            // back regardless of what that call did. The original report id is restored only when
            // the snapshot was zero or more.
            if (preserveRecType3 != 0 && m_Repopt.tmpRecType3 != preserveRecType3)
                m_Repopt.tmpRecType3 = preserveRecType3;
            if (preserveMasterType3 != 0 && m_Repopt.tmpMasterType3 != preserveMasterType3)
                m_Repopt.tmpMasterType3 = preserveMasterType3;
            if (preserveOrgRepID >= 0 && m_Repopt.tmpOrgRepID != preserveOrgRepID)
                m_Repopt.tmpOrgRepID = preserveOrgRepID;
            // For the cross-summary ids, RepID 159 or CustomAction2 3 clears the first master.
            // This happens after the master type restore, so only the name and code are reset, not
            // the type.
            if (isCCCrossSummaryRepID() && (m_Repopt.RepID == 159 || m_Repopt.CustomAction2Value == 3))
            {
                m_Repopt.tmpMasterCode1 = 0;
                m_Repopt.MasterName1 = "";
            }
            // The caller's voucher type is put back only for custom action types 111 and 7. For
            // any other type, a loaded voucher type stays.
            if (preserveVchType != 0 && m_Repopt.tmpVchType != preserveVchType)
            {
                if (m_Repopt.CustomActionType == 111 ||
                    m_Repopt.CustomActionType == 7)
                    m_Repopt.tmpVchType = preserveVchType;
            }

            // Restore options that saved settings may have overridden
            if (m_Options.Contains(OptionType.IncludeMasterLevel1))
            {
                // The caller's IncludeMaster1 flag is put back no matter what was loaded. When
                // that flag is false, the master name and code are cleared too, so no
                // single-master filter remains.
                m_Repopt.IncludeMaster1 = preserveIncludeMaster1;
                if (!preserveIncludeMaster1)
                {
                    m_Repopt.tmpMasterCode1 = 0;
                    m_Repopt.MasterName1 = "";
                }
            }
            // The preserved collection is reinstated only when the DTO's collection is now null or
            // empty. A non-empty loaded collection is kept. The string form follows the same rule.
            if (preserveGeneralListCol != null)
            {
                if (m_Repopt.GeneralListCol == null || m_Repopt.GeneralListCol.Count == 0)
                    m_Repopt.GeneralListCol = preserveGeneralListCol;
            }
            if (!string.IsNullOrEmpty(preserveStrGeneralList) && string.IsNullOrEmpty(m_Repopt.strGeneralList))
                m_Repopt.strGeneralList = preserveStrGeneralList;
            // Only for original report 19. AccRange 2 selects the group master and record type 2,
            // and AccRange 1 selects the account master and 107. Other ranges leave the types as
            // restored above.
            if (m_Options != null && m_Options.Contains(OptionType.AccountRange) && m_Repopt.tmpOrgRepID == 19)
            {
                int party = m_Repopt.AccRange;
                if (party == 2)
                {
                    m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                    m_Repopt.tmpRecType1 = 2;
                }
                else if (party == 1)
                {
                    m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                    m_Repopt.tmpRecType1 = 107;
                }
            }

            // Book Summary (24): Party = Customer (1), Supplier (2), Both (3), Staff (4)
            if (m_RepID == 24 || m_Repopt.tmpOrgRepID == 24)
            {
                // Matches on either the requested id or tmpOrgRepID, so it also applies when 24 is
                // the original id behind another report. Value 3 only sets MasterRange and keeps
                // whatever master and record types earlier steps left. Values outside 1 to 4
                // change nothing.
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Customer
                        m_Repopt.tmpRecType1 = 107;
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.MasterRange = 1;
                        break;
                    case 2: // Supplier
                        m_Repopt.tmpRecType1 = 2;
                        m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        m_Repopt.MasterRange = 2;
                        break;
                    case 3: // Both
                        m_Repopt.MasterRange = 3;
                        break;
                    case 4: // Staff
                        m_Repopt.tmpRecType1 = 1;
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.MasterRange = 4;
                        break;
                }
            }

            // TDS Amount Information (1004): Type (1=All, 2=Customer, 3=Supplier)
            if (m_Repopt.RepID == 1004 && m_Options != null && m_Options.Contains(OptionType.CustomAction1))
            {
                // Any value other than 2 or 3, including 1 and 0, takes the default case and sets
                // both ranges to 1. For the customer case the record type becomes 205 when it was
                // 104, and 203 otherwise.
                switch (m_Repopt.CustomAction1Value)
                {
                    case 2: // Customer
                        m_Repopt.MasterRange = 2;
                        m_Repopt.AccRange = 2;
                        m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        m_Repopt.tmpRecType1 = m_Repopt.tmpRecType1 == 104 ? 205 : 203;
                        // The name is resolved only when no code exists yet. The group name and
                        // code are copied only on a non-zero match, so a failed lookup leaves the
                        // AGRP fields untouched.
                        if (m_Repopt.tmpMasterCode1 == 0 && !string.IsNullOrEmpty(m_Repopt.MasterName1))
                        {
                            m_Repopt.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, MasterConstants.AGRP_MAST);
                            if (m_Repopt.tmpMasterCode1 != 0)
                            {
                                m_Repopt.AGRPName = m_Repopt.MasterName1;
                                m_Repopt.tmpAGRPCode = m_Repopt.tmpMasterCode1;
                            }
                        }
                        break;
                    case 3: // Supplier
                        m_Repopt.MasterRange = 3;
                        m_Repopt.AccRange = 3;
                        if (m_Repopt.tmpMasterCode1 == 0 && !string.IsNullOrEmpty(m_Repopt.MasterName1))
                        {
                            // Unlike the customer case, tmpAccCode is written even when the lookup
                            // returns zero.
                            m_Repopt.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, MasterConstants.ACC_MAST);
                            m_Repopt.tmpAccCode = m_Repopt.tmpMasterCode1;
                        }
                        break;
                    default: // All
                        m_Repopt.MasterRange = 1;
                        m_Repopt.AccRange = 1;
                        break;
                }
            }

            // Goods Sales & Purchase (76)
            if (m_Repopt.RepID == 76 && m_Options != null && m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
            {
                // The selection is copied to both MasterRange and AccRange before the switch picks
                // master and record types. Value 3 clears the master, and the resolution test
                // below skips it. tmpAccCode is then copied from the master code in every case,
                // even when that code is zero.
                m_Repopt.MasterRange = m_Repopt.CustomAction1Value;
                m_Repopt.AccRange = m_Repopt.CustomAction1Value;
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Sales
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType1 = 1;
                        break;
                    case 2: // Purchase
                        m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        m_Repopt.tmpRecType1 = 2;
                        break;
                    case 3: // Both
                        m_Repopt.MasterName1 = "";
                        m_Repopt.tmpMasterCode1 = 0;
                        break;
                }
                if (m_Repopt.CustomAction1Value != 3 && !string.IsNullOrEmpty(m_Repopt.MasterName1) && m_Repopt.tmpMasterCode1 == 0)
                    m_Repopt.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, m_Repopt.tmpMasterType1);
                m_Repopt.tmpAccCode = m_Repopt.tmpMasterCode1;
            }

            // Report 10 - CustomAction2 = 2 selects mode 2, else 1
            if (m_Repopt.RepID == 10)
            {
                // Any CustomAction2 value other than 2, including 0, gives Int1 1.
                m_Repopt.Int1 = (m_Repopt.CustomAction2Value == 2) ? 2 : 1;
            }

            // Report 141 - CustomAction1 = Party Type
            if (m_RepID == 141)
            {
                // Starts an if / else-if chain, so only the first matching branch runs. The later
                // branches are for 201/203/216/217 and original ids 206/207, then 213/214/215,
                // then 204/205, then 24, and last custom action type 111. The record type for
                // customers and suppliers depends on the BillByBillForAllAcc company setting.
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Customer
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 1 : 111;
                        m_Repopt.MasterRange = 1;
                        break;
                    case 2: // Supplier
                        m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        m_Repopt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 2 : 204;
                        m_Repopt.MasterRange = 2;
                        break;
                    case 3: // Both
                        m_Repopt.MasterRange = 3;
                        break;
                }
            }
            // Bills Outstanding / Bill Register (201, 203, 216, 217) and Day Books (206, 207) - CustomAction1 = Party Type, CustomAction2 = Invoice Wise or Day Wise
            else if (m_RepID == 201 || m_RepID == 216 || m_RepID == 203 || m_RepID == 217 ||
                m_Repopt.tmpOrgRepID == 206 ||
                m_Repopt.tmpOrgRepID == 207)
            {
                // The branch is skipped only when UsedForScrRepOnly and DoNotLoadSavedRepopt are
                // both true. In every other combination the party-type mapping and CSR remap run.
                if (!m_Repopt.UsedForScrRepOnly || !m_Repopt.DoNotLoadSavedRepopt)
                {
                    switch (m_Repopt.CustomAction1Value)
                    {
                        case 1: // Customer
                            m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                            m_Repopt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 104 : 111;
                            m_Repopt.MasterRange = 1;
                            m_Repopt.ShowVal = false;
                            m_Repopt.Bool7 = true;
                            // Picking Customer forces CustomAction2 to 1, so the remap below
                            // always chooses the invoice-wise CSR for customers. For example, 216
                            // with CustomAction1 1 ends as CSR_BillsRecPay with RepID 216 and
                            // BillDetails true.
                            m_Repopt.CustomAction2Value = 1;
                            break;
                        case 2: // Supplier
                            m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                            m_Repopt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 205 : 204;
                            m_Repopt.MasterRange = 2;
                            m_Repopt.Bool7 = false;
                            break;
                        case 3: // Both
                            m_Repopt.MasterRange = 3;
                            m_Repopt.Bool7 = false;
                            break;
                    }
                    // CSR remapping based on Invoice/Day Wise selection (0 = report default)
                    if (m_Repopt.CustomAction2Value > 0)
                    {
                        // Monthly status is taken from the requested id. So original ids 206 and
                        // 207 reached through another m_RepID map to 201 or 203. CustomAction2
                        // values other than 1 or 2 change neither the CSR nor RepID.
                        bool isMonthlyStatement = m_RepID == 216 || m_RepID == 217;
                        switch (m_Repopt.CustomAction2Value)
                        {
                            case 1: // Invoice Wise
                                m_Repopt.CsrName = "CSR_BillsRecPay";
                                m_Repopt.RepID = isMonthlyStatement ? 216 : 201;
                                m_Repopt.BillDetails = true;
                                break;
                            case 2: // Day Wise
                                m_Repopt.CsrName = "CSR_BillsRecPaySum";
                                m_Repopt.RepID = isMonthlyStatement ? 217 : 203;
                                m_Repopt.BillDetails = false;
                                break;
                        }
                    }
                }
            }
            // FIFO Bills Outstanding / FIFO Ageing Statement (213, 215, 214) - CustomAction1 = Party Type, CustomAction2 = Invoice Wise/Day Wise
            else if (m_RepID == 213 || m_RepID == 215 || m_RepID == 214)
            {
                // Skipped only when 214 is requested without saved options. Customer again forces
                // CustomAction2 to 1, which makes the next switch pick RepID 213. Value 2 gives
                // 215, and other values keep the current RepID and CSR.
                if (!(m_RepID == 214 && m_Repopt.DoNotLoadSavedRepopt))
                {
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Customer
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType1 = 103;
                        m_Repopt.MasterRange = 1;
                        m_Repopt.CustomAction2Value = 1;
                        break;
                    case 2: // Supplier
                        m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        m_Repopt.tmpRecType1 = 203;
                        m_Repopt.MasterRange = 2;
                        break;
                    case 3: // Both
                        m_Repopt.MasterRange = 3;
                        break;
                }
                switch (m_Repopt.CustomAction2Value)
                {
                    case 1: m_Repopt.CsrName = "CSR_BillsRecPay_FIFO"; m_Repopt.RepID = 213; break; // FIFO Bills Outstanding
                    case 2: m_Repopt.CsrName = "CSR_BillsRecPay_FIFO"; m_Repopt.RepID = 215; break; // FIFO Outstanding Ageing
                }
                }
            }
            // Receivable/Payable Outstanding Ageing Statement (204, 205) - CustomAction1 = Party Type
            else if (m_RepID == 204 || m_RepID == 205)
            {
                // Skipped only when 204 is requested without saved options. Customer maps to the
                // detailed ageing CSR and RepID 204. Supplier and Both share the summary CSR and
                // RepID 205, and only Supplier sets the group master types.
                if (!(m_RepID == 204 && m_Repopt.DoNotLoadSavedRepopt))
                {
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Customer
                        m_Repopt.CsrName = "CSR_Ageing";
                        m_Repopt.RepID = 204;
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 1 : 111;
                        m_Repopt.MasterRange = 1;
                        break;
                    case 2: // Supplier
                        m_Repopt.CsrName = "CSR_AgeingSum";
                        m_Repopt.RepID = 205;
                        m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        m_Repopt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 2 : 204;
                        m_Repopt.MasterRange = 2;
                        break;
                    case 3: // Both
                        m_Repopt.CsrName = "CSR_AgeingSum";
                        m_Repopt.RepID = 205;
                        m_Repopt.MasterRange = 3;
                        break;
                }
                }
            }
            // Book Summary (24): CustomAction1 = Party Type (1=Customer, 2=Supplier, 3=Both, 4=Staff)
            else if (m_RepID == 24)
            {
                // Reached only when m_RepID is 24 and no earlier branch of this chain matched.
                // Value 3 sets only MasterRange, and values outside 1 to 4 change nothing.
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Customer
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType1 = 107;
                        m_Repopt.MasterRange = 1;
                        break;
                    case 2: // Supplier
                        m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        m_Repopt.tmpRecType1 = 2;
                        m_Repopt.MasterRange = 2;
                        break;
                    case 3: // Both
                        m_Repopt.MasterRange = 3;
                        break;
                    case 4: // Staff
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType1 = 1;
                        m_Repopt.MasterRange = 4;
                        break;
                }
            }
            // Custom action type 111: CustomAction1 = second master type
            else if (m_Repopt.CustomActionType == 111)
            {
                // This mapping fills the second master slot, not the first. Value 3 only sets
                // MasterRange, so second-slot types from earlier steps remain.
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1:
                        m_Repopt.tmpMasterType2 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType2 = 104;
                        m_Repopt.MasterRange = 1;
                        break;
                    case 2:
                        m_Repopt.tmpMasterType2 = MasterConstants.AGRP_MAST;
                        m_Repopt.tmpRecType2 = 205;
                        m_Repopt.MasterRange = 2;
                        break;
                    case 3: // Both
                        m_Repopt.MasterRange = 3;
                        break;
                }
            }

            // Reports 1837 / 1827: CustomAction1 = master selection
            if ((m_Repopt.tmpOrgRepID == 1837 || m_Repopt.tmpOrgRepID == 1827) && m_Options != null && m_Options.Contains(OptionType.CustomAction1) && m_Repopt.CustomAction1Value > 0)
            {
                // The original id picks between two numeric type sets: 1837 uses 6/3 and 5/4,
                // while 1827 uses 2/104 and 1/205. The name is then resolved against whichever
                // master type was just chosen, but only when no code is set and Both is not
                // selected.
                bool itemwiseSel = m_Repopt.tmpOrgRepID == 1837;
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1:
                        m_Repopt.tmpMasterType1 = itemwiseSel ? 6 : 2;
                        m_Repopt.tmpRecType1 = itemwiseSel ? 3 : 104;
                        m_Repopt.MasterRange = 1;
                        break;
                    case 2:
                        m_Repopt.tmpMasterType1 = itemwiseSel ? 5 : 1;
                        m_Repopt.tmpRecType1 = itemwiseSel ? 4 : 205;
                        m_Repopt.MasterRange = 2;
                        break;
                    case 3: // Both
                        m_Repopt.MasterRange = 3;
                        break;
                }
                if (m_Repopt.CustomAction1Value != 3 && !string.IsNullOrEmpty(m_Repopt.MasterName1) && m_Repopt.tmpMasterCode1 == 0)
                    m_Repopt.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, m_Repopt.tmpMasterType1);
            }

            // Santax option (569)
            if (m_Options.Contains(OptionType.Santax) && !string.IsNullOrEmpty(m_Repopt.STName) && m_Repopt.CustomAction2Value == 1) // 1 = Name
            {
                // A master type of zero or less falls back to 13 for the lookup. Only a positive
                // result replaces tmpMasterCode1, so a failed lookup keeps the old code.
                int masterType = m_Repopt.tmpMasterType1 > 0 ? m_Repopt.tmpMasterType1 : 13;
                long code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.STName, masterType);
                if (code > 0) m_Repopt.tmpMasterCode1 = code;
            }

            // Item range into Int1
            if (m_Options.Contains(OptionType.ItemList) && m_Repopt.ItemRange > 0)
                m_Repopt.Int1 = m_Repopt.ItemRange;

            // MC selection - apply MCRange to tmpMasterType2
            if (m_Options != null && m_Options.Contains(OptionType.MCSelection))
            {
                // 1 and 2 each set a second-slot master and record type. Every other value,
                // including 0, clears the second slot's type, record type and code, so no second
                // master filter is left.
                int mc = m_Repopt.MCRange; // 1=Misc Only, 2=Commodity Only, else Both
                if (mc == 1) // Misc Only
                {
                    m_Repopt.tmpMasterType2 = MasterConstants.MC_MAST;
                    m_Repopt.tmpRecType2 = 10;
                }
                else if (mc == 2) // Commodity Only
                {
                    m_Repopt.tmpMasterType2 = MasterConstants.MCGRP_MAST;
                    m_Repopt.tmpRecType2 = 14;
                }
                else // Both
                {
                    m_Repopt.tmpMasterType2 = 0;
                    m_Repopt.tmpRecType2 = 0;
                    m_Repopt.tmpMasterCode2 = 0;
                }
            }

            // Reports 1065-1067 - MC range from CustomAction2
            if (m_Options != null && m_Options.Contains(OptionType.CustomAction2))
            {
                if (m_Repopt.RepID == 1065 || m_Repopt.RepID == 1066 || m_Repopt.RepID == 1067)
                {
                    // For reports 1065 to 1067 the selection comes from CustomAction2 instead of
                    // MCRange, and it runs after the MCSelection step. Its values therefore win. A
                    // value of zero or less defaults to 3, which clears the second slot and sets
                    // MasterRange 3.
                    int mc = m_Repopt.CustomAction2Value > 0 ? m_Repopt.CustomAction2Value : 3; // default both
                    if (mc == 1) { m_Repopt.tmpMasterType2 = MasterConstants.MC_MAST; m_Repopt.tmpRecType2 = 10; m_Repopt.MasterRange = mc; }
                    else if (mc == 2) { m_Repopt.tmpMasterType2 = MasterConstants.MCGRP_MAST; m_Repopt.tmpRecType2 = 14; m_Repopt.MasterRange = mc; }
                    else { m_Repopt.tmpMasterType2 = 0; m_Repopt.tmpRecType2 = 0; m_Repopt.tmpMasterCode2 = 0; m_Repopt.MasterRange = 3; }
                }
            }

            // Item selection without CustomAction: default item range list
            bool includeItemSelectionWithoutCA = m_Options.Contains(OptionType.ItemList) && m_Repopt.ItemRangeItems == null && !m_Options.Contains(OptionType.CustomAction1) && !isDocWisePendingStatement(m_Repopt.RepID);
            // The default three-entry list is supplied only when no list exists, there is no
            // CustomAction1 option and the report is not a doc-wise pending statement. The values
            // list is built position for position with the texts, which the item-range mapping
            // further down depends on.
            if (includeItemSelectionWithoutCA)
            {
                m_Repopt.ItemRangeItems = new System.Collections.Generic.List<string> { "All Items", "Group of Items", "One Item" };
                m_Repopt.ItemRangeValues = new System.Collections.Generic.List<int> { 1, 2, 3 };
            }

            // Doc Wise Pending Statement (1609, 1610, 1612)
            if (isDocWisePendingStatement(m_Repopt.RepID))
            {
                if (m_Repopt.RepID == 1610)
                {
                    // Challans
                    m_Repopt.tmpVchType = (m_Repopt.ChallanType == 2 || m_Repopt.ChallanType == 3) ? 4 : 11;
                    // For challans, ChallanType 2 or 3 selects voucher type 4 and any other type
                    // selects 11. The caption has its own four-way choice in which ChallanType 10
                    // is named separately. For example, ChallanType 10 gives voucher type 11 with
                    // the caption Purchase Return Challan.
                    m_Repopt.RepSubID = m_Repopt.tmpVchType;
                    m_Repopt.Int2 = m_Repopt.ChallanType; // Preserve challan type for Excel export
                    m_Repopt.Caption = m_Repopt.ChallanType == 2 ? "Purchase Challan" : m_Repopt.ChallanType == 3 ? "Sale Return Challan" : m_Repopt.ChallanType == 10 ? "Purchase Return Challan" : "Sales Challan";
                    m_Repopt.RepTitle = m_Repopt.Caption;
                }
                else if (m_Repopt.RepID == 1609)
                {
                    // Orders
                    m_Repopt.tmpVchType = m_Repopt.OrderType;
                    // The order type is copied unchanged to the voucher type, the sub id and Int2.
                    // Only order type 13 gives the purchase caption.
                    m_Repopt.RepSubID = m_Repopt.OrderType;
                    m_Repopt.Int2 = m_Repopt.OrderType; // Preserve order type for Excel export
                    m_Repopt.Caption = m_Repopt.OrderType == 13 ? "Purchase Orders" : "Sales Orders";
                    m_Repopt.RepTitle = m_Repopt.Caption;
                }
                else if (m_Repopt.RepID == 1612)
                {
                    // Quotations
                    m_Repopt.tmpVchType = m_Repopt.QuotationType;
                    // Quotations follow the same pattern, and only type 27 gives the purchase
                    // caption.
                    m_Repopt.RepSubID = m_Repopt.QuotationType;
                    m_Repopt.Int2 = m_Repopt.QuotationType; // Preserve quotation type for Excel export
                    m_Repopt.Caption = m_Repopt.QuotationType == 27 ? "Purchase Quotation" : "Sales Quotation";
                    m_Repopt.RepTitle = m_Repopt.Caption;
                }

                // Resolve item/group code from name
                if (m_Repopt.ItemRange == 1 && m_Repopt.tmpItemCode == 0 && !string.IsNullOrEmpty(m_Repopt.ItemName))
                    m_Repopt.tmpItemCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.ItemName, MasterConstants.ITEM_MAST);
                if (m_Repopt.ItemRange == 2 && m_Repopt.tmpIGRPCode == 0 && !string.IsNullOrEmpty(m_Repopt.IGRPName))
                    m_Repopt.tmpIGRPCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.IGRPName, MasterConstants.IGRP_MAST);

                // Resolve account code for Pending Statement (Doc Wise)
                if (m_Repopt.AccRange == 1)
                {
                    // For a single account, a non-zero master code is also copied to tmpAccCode
                    // when that is still zero. For a group range, the AGRP name and code are
                    // filled only where they are empty or zero.
                    if (m_Repopt.tmpMasterCode1 == 0 && !string.IsNullOrEmpty(m_Repopt.MasterName1))
                        m_Repopt.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, MasterConstants.ACC_MAST);
                    if (m_Repopt.tmpMasterCode1 != 0 && m_Repopt.tmpAccCode == 0)
                        m_Repopt.tmpAccCode = m_Repopt.tmpMasterCode1;
                }
                else if (m_Repopt.AccRange == 2)
                {
                    if (m_Repopt.tmpMasterCode1 == 0 && !string.IsNullOrEmpty(m_Repopt.MasterName1))
                        m_Repopt.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, MasterConstants.AGRP_MAST);
                    if (m_Repopt.tmpMasterCode1 != 0)
                    {
                        if (string.IsNullOrEmpty(m_Repopt.AGRPName)) m_Repopt.AGRPName = m_Repopt.MasterName1;
                        if (m_Repopt.tmpAGRPCode == 0) m_Repopt.tmpAGRPCode = m_Repopt.tmpMasterCode1;
                    }
                }

                // Without a resolved item or group, fall back to all items
                m_Repopt.tmpRecType1 = 205;
                // Just before this, the record type is set to 205 for all three doc-wise reports.
                // If the item or group code could not be resolved, the range falls back to 3 and
                // all item and group names and codes are cleared. For example, ItemRange 1 with a
                // name that matches nothing ends as ItemRange 3 with a blank ItemName.
                bool itemSelected = (m_Repopt.ItemRange == 1 && m_Repopt.tmpItemCode != 0);
                bool groupSelected = (m_Repopt.ItemRange == 2 && m_Repopt.tmpIGRPCode != 0);
                if (!itemSelected && !groupSelected)
                {
                    m_Repopt.ItemRange = 3; // All items
                    m_Repopt.tmpItemCode = 0;
                    m_Repopt.tmpIGRPCode = 0;
                    m_Repopt.ItemName = "";
                    m_Repopt.IGRPName = "";
                }
            }

            // Item Movement Statement (1064) - CustomAction1 = child mode, CustomAction2 = grouping
            if (m_RepID == 1064)
            {
                // Skipped only when saved options are off, MasterRange is 1 and DirectChildOnly is
                // already true. In that combination the caller's direct-child setup is left as it
                // is.
                if (!(m_Repopt.DoNotLoadSavedRepopt && m_Repopt.MasterRange == 1 && m_Repopt.DirectChildOnly))
                {
                    switch (m_Repopt.CustomAction1Value)
                    {
                        case 1: // Child Items Only
                            // CustomAction1 1 turns off direct-child mode, and CustomAction2 then
                            // picks item-wise, group-wise or title selection. Title selection
                            // zeroes the master type but keeps the record type. Value 2 switches
                            // to direct children, zeroes Int1 and clears the master.
                            m_Repopt.DirectChildOnly = false;
                            m_Repopt.MasterRange = m_Repopt.CustomAction1Value;
                            switch (m_Repopt.CustomAction2Value)
                            {
                                case 1: // Item Wise
                                    m_Repopt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                                    m_Repopt.tmpRecType1 = 3;
                                    m_Repopt.Int1 = 3;
                                    break;
                                case 2: // Item Group Wise
                                    m_Repopt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                                    m_Repopt.tmpRecType1 = 4;
                                    m_Repopt.Int1 = 2;
                                    break;
                                case 3: // Title Selection
                                    m_Repopt.tmpMasterType1 = 0;
                                    m_Repopt.Int1 = 1;
                                    break;
                            }
                            break;
                        case 2: // Direct Child Items Only
                            m_Repopt.DirectChildOnly = true;
                            m_Repopt.Int1 = 0;
                            m_Repopt.MasterRange = m_Repopt.CustomAction1Value;
                            m_Repopt.MasterName1 = "";
                            m_Repopt.tmpMasterCode1 = 0;
                            break;
                    }
                }
            }

            // Reports 3856, 3857 - CustomAction1 sets range and master type
            if (m_RepID == 3856 || m_RepID == 3857)
            {
                // The raw CustomAction1 value is copied to Int1 and MasterRange before the switch.
                // Value 1 zeroes both types, so no first-slot master filter applies.
                m_Repopt.Int1 = m_Repopt.CustomAction1Value;
                m_Repopt.MasterRange = m_Repopt.CustomAction1Value;
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: m_Repopt.tmpMasterType1 = 0; m_Repopt.tmpRecType1 = 0; break;
                    case 2: m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST; m_Repopt.tmpRecType1 = 2; break;
                    case 3: m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST; m_Repopt.tmpRecType1 = 107; break;
                }
            }

            // Total Quantity Movement (3747) / Total Value Movement (3746) - CustomAction1 into Int1; resolve group code for CustomAction1 = 2
            if (m_RepID == 3747 || m_RepID == 3746)
            {
                // Int1 always takes CustomAction1 for these two reports. The group in the second
                // slot is resolved only for value 2 with a name and a positive type, and only a
                // positive result is stored.
                m_Repopt.Int1 = m_Repopt.CustomAction1Value;
                if (m_Repopt.CustomAction1Value == 2 && !string.IsNullOrEmpty(m_Repopt.MasterName2) && m_Repopt.tmpMasterType2 > 0)
                {
                    long grpCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName2, m_Repopt.tmpMasterType2);
                    if (grpCode > 0) m_Repopt.tmpMasterCode2 = grpCode;
                }
            }

            // FIFO Ageing (66 Party Wise, 71 Account Wise) - CustomAction1 = statement type, CustomAction2 = party type
            if (m_RepID == 66 || m_RepID == 71)
            {
                // Skipped when 66 is requested without saved options. Int2 records the statement
                // type. Party-wise remaps to 66 and picks master types from CustomAction2: any
                // value other than 1 or 2 zeroes the master type and gives Int1 1. Account-wise
                // remaps to 71, sets direct-child mode and clears the master.
                if (!(m_RepID == 66 && m_Repopt.DoNotLoadSavedRepopt))
                {
                m_Repopt.Int2 = m_Repopt.CustomAction1Value;
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Party Wise
                        m_Repopt.RepID = 66;
                        m_Repopt.CsrName = "CSR_AccAgeing_FIFO";
                        m_Repopt.DirectChildOnly = false;
                        switch (m_Repopt.CustomAction2Value)
                        {
                            case 1: m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST; m_Repopt.tmpRecType1 = 103; m_Repopt.Int1 = 3; m_Repopt.MasterRange = 1; break; // Customer
                            case 2: m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST; m_Repopt.tmpRecType1 = 203; m_Repopt.Int1 = 2; m_Repopt.MasterRange = 2; break; // Supplier
                            default: m_Repopt.tmpMasterType1 = 0; m_Repopt.Int1 = 1; break; // All
                        }
                        break;
                    case 2: // Account Wise
                        m_Repopt.RepID = 71;
                        m_Repopt.CsrName = "CSR_AccAgeing_FIFO";
                        m_Repopt.DirectChildOnly = true;
                        m_Repopt.MasterName1 = "";
                        m_Repopt.tmpMasterCode1 = 0;
                        break;
                }
                }
            }

            // PDC Cheque Position Statement (209, 210)
            if (m_RepID == 209 || m_RepID == 210)
            {
                if (!(m_RepID == 209 && m_Repopt.DoNotLoadSavedRepopt))
                {
                // Skipped when 209 is requested without saved options. Each cheque direction sets
                // a full group of fields: RepID, CSR, project, external flag, value display, Int
                // slots and the second-master flag. The payable case also sets DLLName. Values
                // other than 1 or 2 change nothing.
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Receivable Cheques
                        m_Repopt.RepID = 209;
                        m_Repopt.CsrName = "CSR_BillsRecPay";
                        m_Repopt.ProjectName = "BM2LA";
                        m_Repopt.ExternalReport = false;
                        m_Repopt.ShowVal = true;
                        m_Repopt.Bool7 = true;
                        m_Repopt.Int2 = 1;
                        m_Repopt.Int3 = 3;
                        m_Repopt.IncludeMaster2 = true;
                        break;
                    case 2: // Payable Cheques
                        m_Repopt.RepID = 210;
                        m_Repopt.CsrName = "CSR_BrokerOutstandingSum";
                        m_Repopt.ProjectName = "BMBR1";
                        m_Repopt.ExternalReport = true;
                        m_Repopt.DLLName = "BMBR1";
                        m_Repopt.ShowVal = false;
                        m_Repopt.Bool7 = true;
                        m_Repopt.Int2 = 2;
                        m_Repopt.IncludeMaster2 = false;
                        break;
                }
                }
            }

            // Post-Dated Cheque Statement (64, 65) - CustomAction1 = Statement Type (1=Detailed, 2=Summary)
            if (m_RepID == 65 || m_RepID == 64)
            {
                if (!(m_RepID == 65 && m_Repopt.DoNotLoadSavedRepopt))
                {
                // Skipped when 65 is requested without saved options. Only the detailed case sets
                // account master and record types. The summary case changes only RepID and CSR.
                switch (m_Repopt.CustomAction1Value)
                {
                    case 1: // Detailed
                        m_Repopt.RepID = 65;
                        m_Repopt.CsrName = "CSR_PDCDet";
                        m_Repopt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        m_Repopt.tmpRecType1 = 108;
                        break;
                    case 2: // Summary
                        m_Repopt.RepID = 64;
                        m_Repopt.CsrName = "CSR_PDCSum";
                        break;
                }
                }
            }

            // End Dated Stock Statement (4082), Stock Movement Statement (4079) - CustomAction1 into ReportDateMode
            if (m_RepID == 4082 || m_RepID == 4079)
            {
                // Value 1 gives date mode 1 and any other positive value gives 2. Zero or less
                // keeps the loaded mode.
                if (m_Repopt.CustomAction1Value > 0)
                    m_Repopt.ReportDateMode = (m_Repopt.CustomAction1Value == 1) ? 1 : 2;
            }
            // Report 3992 - CustomAction1 from company return filling mode
            if (m_RepID == 3992 && CompSettings.ReturnFillingMode > 0)
                m_Repopt.CustomAction1Value = CompSettings.ReturnFillingMode;
            // GST TSC Return reports (4080, 4081, 4083, 4084, 3992, 3994) - CustomAction1 = month or quarter mode
            if (m_RepID == 4080 || m_RepID == 4081 || m_RepID == 4083 || m_RepID == 4084 || m_RepID == 3992 || m_RepID == 3994)
            {
                if (m_Repopt.CustomAction1Value > 0)
                {
                    // Month mode is value 1 and any other positive value is quarter mode. Both
                    // paths work out StartDate, EndDate and the display month names from financial
                    // month numbers in the current financial year.
                    m_Repopt.ReportDateMode = (m_Repopt.CustomAction1Value == 1) ? 1 : 2;
                    var repSvc = new Controller.Helpers.OtherServices();
                    // Month mode: apply StartMonth/EndMonth to StartDate/EndDate
                    if (m_Repopt.ReportDateMode == 1)
                    {
                        DateTime startMonthStartDate, endMonthStartDate, endMonthEndDate;
                        // The second call reuses the middle out variable, so only the first call's
                        // start date and the second call's end date are kept. Month names come
                        // from converting financial months back to calendar months relative to the
                        // company's beginning date.
                        CommonFnc.GetFinMonthStartDateEndDate(m_Repopt.StartMonth, CompSettings.CurFY, out startMonthStartDate, out endMonthStartDate);
                        CommonFnc.GetFinMonthStartDateEndDate(m_Repopt.EndMonth, CompSettings.CurFY, out endMonthStartDate, out endMonthEndDate);
                        m_Repopt.StartDate = startMonthStartDate;
                        m_Repopt.EndDate = endMonthEndDate;
                        m_Repopt.StartMonthName = repSvc.GetFullMonthStr(CommonFnc.Fin2ActualMonth(m_Repopt.StartMonth, CompSettings.BegDate, 0), 0);
                        m_Repopt.EndMonthName = repSvc.GetFullMonthStr(CommonFnc.Fin2ActualMonth(m_Repopt.EndMonth, CompSettings.BegDate, 0), 0);
                    }
                    else
                    {
                        // Quarter mode: StartQuarter/EndQuarter define the months
                        if (m_Repopt.StartQuarter <= 0)
                        {
                            // Missing quarters are derived from the months, with month 0 treated
                            // as 1. For example, StartMonth 5 gives (5-1)/3+1 = 2. The quarters
                            // then set the months back: quarter 2 gives start month 4 and end
                            // month 6, so partial-quarter months are widened to whole quarters.
                            int m = m_Repopt.StartMonth > 0 ? m_Repopt.StartMonth : 1;
                            m_Repopt.StartQuarter = (m - 1) / 3 + 1;
                        }
                        if (m_Repopt.EndQuarter <= 0)
                        {
                            int m = m_Repopt.EndMonth > 0 ? m_Repopt.EndMonth : 1;
                            m_Repopt.EndQuarter = (m - 1) / 3 + 1;
                        }
                        int startMonthFromQuarter = (m_Repopt.StartQuarter - 1) * 3 + 1;
                        int endMonthFromQuarter = m_Repopt.EndQuarter * 3;
                        m_Repopt.StartMonth = startMonthFromQuarter;
                        m_Repopt.EndMonth = endMonthFromQuarter;
                        DateTime startMonthSt, startMonthEnd, endMonthNd;
                        CommonFnc.GetFinMonthStartDateEndDate(startMonthFromQuarter, CompSettings.CurFY, out startMonthSt, out startMonthEnd);
                        CommonFnc.GetFinMonthStartDateEndDate(endMonthFromQuarter, CompSettings.CurFY, out startMonthEnd, out endMonthNd);
                        m_Repopt.StartDate = startMonthSt;
                        m_Repopt.EndDate = endMonthNd;
                        m_Repopt.StartMonthName = repSvc.GetFullMonthStr(CommonFnc.Fin2ActualMonth(startMonthFromQuarter, CompSettings.BegDate, 0), 0);
                        m_Repopt.EndMonthName = repSvc.GetFullMonthStr(CommonFnc.Fin2ActualMonth(endMonthFromQuarter, CompSettings.BegDate, 0), 0);
                    }
                }
            }

            // Purchase/Sales Order Statement (1103, 1104) - POType from CustomAction1
            if (m_RepID == 1103 || m_RepID == 1104)
            {
                // CustomAction1 1 gives POType 2 and any other positive value gives POType 1. The
                // primary master range step below reads POType 1 as purchase, so this step has to
                // run first.
                if (m_Repopt.CustomAction1Value > 0)
                    m_Repopt.POType = (m_Repopt.CustomAction1Value == 1) ? 2 : 1;
            }
            // Report 354 - display format from CustomAction1
            if (m_RepID == 354 && m_Repopt.CustomAction1Value > 0)
                m_Repopt.Int1 = m_Repopt.CustomAction1Value;

            // Apply tmpMasterType1 and tmpRecType1 based on ItemRange selection (not for 1251)
            if (m_Options.Contains(OptionType.ItemList) && m_Repopt.ItemRangeItems != null && m_Repopt.ItemRangeItems.Count > 0 && m_Repopt.ItemRangeValues != null && m_Repopt.RepID != 1251)
            {
                // Find the index of the current ItemRange value in the dynamic list
                int dynamicIndex = m_Repopt.ItemRangeValues.IndexOf(m_Repopt.ItemRange);
                // The index is looked up in the values list and then used to read the text list,
                // so the two lists must stay aligned. The text tests run in order: ALL, then
                // GROUP, then ONE or ITEM. The order matters because "All Items" and "Group of
                // Items" also contain ITEM. For example, ItemRange 2 with the default lists reads
                // "GROUP OF ITEMS" and selects the item group master with record type 4.
                if (dynamicIndex >= 0 && dynamicIndex < m_Repopt.ItemRangeItems.Count)
                {
                    string itemText = m_Repopt.ItemRangeItems[dynamicIndex].ToUpper();

                    // Apply values based on the selected item type
                    if (itemText.Contains("ALL"))
                    {
                        m_Repopt.tmpMasterType1 = 0;
                        m_Repopt.tmpRecType1 = 0;
                    }
                    else if (itemText.Contains("GROUP"))
                    {
                        m_Repopt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        m_Repopt.tmpRecType1 = 4;
                    }
                    else if (itemText.Contains("ONE") || itemText.Contains("ITEM"))
                    {
                        m_Repopt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        m_Repopt.tmpRecType1 = 3;
                    }
                }
            }

            // Primary master range (673): 1=Item Wise, 2=Group Wise, 3=All
            if (m_Options.Contains(OptionType.PrimaryMasterRange) && m_Repopt.PrimaryMasterRange > 0)
            {
                // This runs after the item-range mapping, so it overrides those types. For
                // example, POType 1 with range 1 gives master type 6 and record type 3, while any
                // other POType gives 2 and 104.
                bool isPurchase = m_Repopt.POType == 1;
                switch (m_Repopt.PrimaryMasterRange)
                {
                    case 1: // Item Wise
                        m_Repopt.tmpMasterType1 = isPurchase ? 6 : 2;
                        m_Repopt.tmpRecType1 = isPurchase ? 3 : 104;
                        break;
                    case 2: // Group Wise
                        m_Repopt.tmpMasterType1 = isPurchase ? 5 : 1;
                        m_Repopt.tmpRecType1 = isPurchase ? 4 : 205;
                        break;
                    case 3: // All
                        m_Repopt.tmpMasterType1 = 0;
                        m_Repopt.tmpRecType1 = 0;
                        break;
                }
            }

            // CustomAction4 = 2 sets master type
            if (m_Options.Contains(OptionType.CustomAction4) && m_Repopt.CustomAction4Value == 2)
            {
                 // This comes after the range-based steps above, so when CustomAction4 is 2 the
                 // group master and record type 2 win over them.
                 m_Repopt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                 m_Repopt.tmpRecType1 = 2;
            }

            // Cash & Bank Position Statement (1160) - detailed format
            if (m_RepID == 1160)
            {
                // Int1 is zeroed for this report. When a name and master type are present, the
                // looked-up code is written to both the master code and tmpAccCode, even when the
                // lookup finds nothing and returns zero.
                m_Repopt.Int1 = 0;
                // Apply MasterName1 to tmpMasterCode1/tmpAccCode if provided
                if (!string.IsNullOrEmpty(m_Repopt.MasterName1) && m_Repopt.tmpMasterType1 != 0)
                {
                    m_Repopt.tmpMasterCode1 = (long)Controller.Helpers.MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, m_Repopt.tmpMasterType1);
                    m_Repopt.tmpAccCode = m_Repopt.tmpMasterCode1;
                }
            }

            // Capture combo items (tmpGeneralCol preferred; else GeneralListCol)
            if (m_Repopt.tmpGeneralCol != null && m_Repopt.tmpGeneralCol.Count > 0)
            {
                // tmpGeneralCol takes precedence over GeneralListCol, and null entries are dropped
                // before conversion to strings. When both collections are empty or null, the
                // dropdown items keep their previous value.
                _generalListDropdownItems = m_Repopt.tmpGeneralCol.Where(x => x != null).Select(x => x.ToString()).ToList();
            }
            else if (m_Repopt.GeneralListCol != null && m_Repopt.GeneralListCol.Count > 0)
            {
                _generalListDropdownItems = m_Repopt.GeneralListCol.Where(x => x != null).Select(x => x.ToString()).ToList();
            }

            // Runs after every option and RepID rewrite above and before the final date
            // calculations, so it sees the settled DTO.
            applyPendingReportFormatSwitching();

            // ReportDate mode date calculation (after all options are applied)
            if (m_Options != null && m_Options.Contains(OptionType.MonthStartEndWise) && m_Options.Contains(OptionType.QuarterStartEndWise))
            {
                // Needs both the month and the quarter option. Month mode takes the first day of
                // StartMonth and the last day of EndMonth. Quarter mode, like the GST path, keeps
                // only the first call's start date and the second call's end date. Any other mode
                // leaves the dates as they were.
                if (m_Repopt.ReportDateMode == 1) // MonthWise
                {
                    m_Repopt.StartDate = CommonFnc.GetMonthStartDate(m_Repopt.StartMonth);
                    m_Repopt.EndDate = CommonFnc.GetMonthLastDate(m_Repopt.EndMonth);
                }
                else if (m_Repopt.ReportDateMode == 2) // QuarterWise
                {
                    DateTime startDate, endDate, lastDate;
                    CommonFnc.GetQuarterStartDateEndDate(m_Repopt.StartQuarter, CompSettings.CurFY, out startDate, out endDate);
                    CommonFnc.GetQuarterStartDateEndDate(m_Repopt.EndQuarter, CompSettings.CurFY, out endDate, out lastDate);
                    m_Repopt.StartDate = startDate;
                    m_Repopt.EndDate = lastDate;
                }
            }

            // Month Name option: convert month name to financial month and date range
            bool isMonthNameMode = m_Repopt.RepID == 1810 && m_Repopt.CustomAction1Value == 3;
            if (m_Options != null && m_Options.Contains(OptionType.MonthName) && (m_Repopt.ReportDateMode == 1 || isMonthNameMode))
            {
                if (!string.IsNullOrEmpty(m_Repopt.MonthName))
                {
                    // A blank or unrecognised name leaves FinMonthNo as loaded, and the step below
                    // still uses it if it is positive. The calendar month is converted to a
                    // financial month relative to the company's beginning date.
                    int monthNo = CommonFnc.fullMonthStr2No(m_Repopt.MonthName.Trim());
                    if (monthNo > 0)
                    {
                        m_Repopt.FinMonthNo = CommonFnc.Actual2FinMonth(monthNo, CompSettings.BegDate, 0);
                    }
                }
                if (m_Repopt.FinMonthNo > 0)
                {
                    // One financial month becomes both the start and the end month, and its
                    // quarter becomes the start, end and current quarter. For example, FinMonthNo
                    // 5 gives quarter (5-1)/3+1 = 2. The date range is that month's start and end
                    // in the current financial year, and it replaces any dates set earlier.
                    m_Repopt.StartMonth = m_Repopt.FinMonthNo;
                    m_Repopt.EndMonth = m_Repopt.FinMonthNo;
                    int quarterNo = ((m_Repopt.FinMonthNo - 1) / 3) + 1;
                    m_Repopt.QuarterNo = quarterNo;
                    m_Repopt.StartQuarter = quarterNo;
                    m_Repopt.EndQuarter = quarterNo;
                    DateTime stDate, endDate;
                    CommonFnc.GetFinMonthStartDateEndDate(m_Repopt.FinMonthNo, CompSettings.CurFY, out stDate, out endDate);
                    m_Repopt.StartDate = stDate;
                    m_Repopt.EndDate = endDate;
                }
            }

            // Called last, so the input controls are built from the DTO as every step above left
            // it.
            setInputControls();
        }
    }
}
