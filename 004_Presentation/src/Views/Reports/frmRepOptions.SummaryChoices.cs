/*
 * Rewrites the shared report settings in _repOptionsVM.RepOpt and the option controls in
 * _repOptionsVM.OptionControls, found by numeric OptionId, for a chosen mode index. Each handler
 * maps the index to report fields such as CsrName and RepID, retargets the master-name picker's
 * label, MasterType and RecType, and shows or hides options through setOptionVisibility. The
 * _isInitialLoad flag marks the restoring of stored settings: most handlers clear typed names and
 * call updateMasterName1QuaraNex only when it is false. The Cost Centre format handler sets RepID
 * before calling the range handler, which branches on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Controller.Helpers;
using Controller.Constants;
using Domain.Entities;
using Domain.DTOs;
using Presentation.Helpers;
using Presentation.Controls;
using ClosedXML.Excel;
using Presentation.ViewModels.Reports;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl
    {
    // Handle Vertical Format: Sum of transactions for All Items/Item Groups
    private void handleInvMonthlySummaryVerticalMasterChsChange(int masterChs)
    {
      if (_repOptionsVM == null) return;

      // While _isInitialLoad is true the method leaves RepOpt and every option control untouched,
      // so Int3 and the master fields keep whatever they already held.
      if (_isInitialLoad)
      {
        return;
      }

      // Option 251 is the option whose label, MasterType and RecType are retargeted below to items
      // or item groups.
      var masterTypeOption = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

      // Int3 records the raw choice; a value other than 1 or 2 is stored here but matches no case,
      // so every other field stays unchanged.
      _repOptionsVM.RepOpt.Int3 = masterChs;

      switch (masterChs)
      {
        case 1:
          // Item mode pairs ITEM_MAST with RecType 3 in both RepOpt and the picker control, and
          // sets IUTAllowBoth true alongside the three-entry IUT list built below.
          _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
          _repOptionsVM.RepOpt.tmpRecType1 = 3;
          _repOptionsVM.RepOpt.strMasterName1 = "Item Name";
          _repOptionsVM.RepOpt.tmpMasterType = MasterConstants.ITEM_MAST;
          _repOptionsVM.RepOpt.IUTAllowBoth = true;

          if (masterTypeOption != null)
          {
            masterTypeOption.Label = "Item Name";
            masterTypeOption.MasterType = MasterConstants.ITEM_MAST;
            masterTypeOption.RecType = 3;
            masterTypeOption.IsVisible = true;
            // StringValue is cleared before updateMasterName1QuaraNex, so a name chosen under the
            // other master type is not carried into the call.
            if (!_isInitialLoad) { masterTypeOption.StringValue = ""; updateMasterName1QuaraNex(masterTypeOption); }
          }

          // Option 258 gets three IUT entries, built by CommonFnc.iutNo2Str for indices 0, 1 and
          // 2.
          var iutOption4 = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
          if (iutOption4 != null)
          {
            iutOption4.DropdownItems = new List<string> { CommonFnc.iutNo2Str(0), CommonFnc.iutNo2Str(1), CommonFnc.iutNo2Str(2) };
          }

          // Option 252 is shown only when RepOpt.IncludeMaster2 is true, and option 120's
          // BoolValue is set from the same flag so both agree; 268 is hidden in item mode.
          setOptionVisibility(120, true);
          setOptionVisibility(252, _repOptionsVM.RepOpt.IncludeMaster2);
          setOptionVisibility(268, false);
          var includeMaster2Option = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 120);
          if (includeMaster2Option != null) includeMaster2Option.BoolValue = _repOptionsVM.RepOpt.IncludeMaster2;
          break;

        case 2:
          // Group mode uses IGRP_MAST with RecType 4 and sets IUTAllowBoth false.
          _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
          _repOptionsVM.RepOpt.tmpRecType1 = 4;
          _repOptionsVM.RepOpt.strMasterName1 = "Group Name";
          _repOptionsVM.RepOpt.tmpMasterType = MasterConstants.IGRP_MAST;
          _repOptionsVM.RepOpt.IUTAllowBoth = false;

          if (masterTypeOption != null)
          {
            masterTypeOption.Label = "Group Name";
            masterTypeOption.MasterType = MasterConstants.IGRP_MAST;
            masterTypeOption.RecType = 4;
            masterTypeOption.IsVisible = true;
            if (!_isInitialLoad) { masterTypeOption.StringValue = ""; updateMasterName1QuaraNex(masterTypeOption); }
          }

          var iutOption5 = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
          if (iutOption5 != null)
          {
            iutOption5.DropdownItems = new List<string> { CommonFnc.iutNo2Str(0), CommonFnc.iutNo2Str(1) };
            // The group list holds only indices 0 and 1, so a stored IUT of 2 would point past it.
            // For example, IUT 2 becomes 0 in RepOpt, in the control's IntValue and in its text,
            // while IUT 0 or 1 is kept.
            if (_repOptionsVM.RepOpt.IUT == 2)
            {
              _repOptionsVM.RepOpt.IUT = 0;
              iutOption5.IntValue = 0;
              iutOption5.StringValue = CommonFnc.iutNo2Str(0);
            }
          }

          // IncludeMaster2 is forced false and options 160, 120 and 252 are hidden, while 268,
          // which is hidden in item mode, is shown.
          _repOptionsVM.RepOpt.IncludeMaster2 = false;
          setOptionVisibility(160, false);
          setOptionVisibility(120, false);
          setOptionVisibility(252, false);
          setOptionVisibility(268, true);
          break;
      }
    }

    // Handle Cost Centre Monthly Summary Vertical/Horizontal Format Change
    // Updates dropdown items based on format type - carrying forward selected values
    private void handleCCMonthlySummaryFormatChange(int formatType)
        {
            // RepOpt is needed as well as the view model, because every branch writes report
            // fields.
            if (_repOptionsVM?.RepOpt == null) return;

            // Option 557 is the "Monthly Summary for" dropdown, whose entries and selected index
            // depend on the format.
            var masterTypeOption = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 557);

      // A formatType other than 1 or 2 changes nothing.
      switch (formatType)
      {
        case 1: // Vertical format
          // Vertical format selects report 152 with CSR_CCSumVer, turns sorting off and sets
          // MasterRange 1. RepID must be set here because handleCCMonthlySummaryCCRangeChange
          // tests it for 152.
          _repOptionsVM.RepOpt.CsrName = "CSR_CCSumVer";
          _repOptionsVM.RepOpt.ProjectName = "BMBR1";
          _repOptionsVM.RepOpt.RepID = 152;
          _repOptionsVM.RepOpt.lvwAllowSorting = false;
          _repOptionsVM.RepOpt.DisAllowColumnResize = false;
          _repOptionsVM.RepOpt.MasterRange = 1;
          // The previous CCRange is captured before any branch overwrites it, so that initial load
          // can restore it.
          var oldCCRange = _repOptionsVM.RepOpt.CCRange;

          if (masterTypeOption != null)
          {
            masterTypeOption.IsVisible = true;
            masterTypeOption.Label = "Monthly Summary for";
            // Vertical format uses Index values 1=Cost Centre, 2=Cost Centre Group
            // These match RepOpt.CCRange: 1=Cost Centre, 2=Cost Centre Group
            var verticalDropdownItems = new List<string>
            {
              "Cost Centre",
              "Cost Centre Group"
            };
            // The list is replaced only when its count or contents differ, so an equal list keeps
            // its existing instance; the count check avoids SequenceEqual on an obvious mismatch.
            if (masterTypeOption.DropdownItems == null ||
                masterTypeOption.DropdownItems.Count != verticalDropdownItems.Count ||
                !masterTypeOption.DropdownItems.SequenceEqual(verticalDropdownItems))
            {
              masterTypeOption.DropdownItems = verticalDropdownItems;
            }
            // A live switch resets the index to 1, Cost Centre, because the old index meant
            // something else in the horizontal layout. For example, horizontal index 1 (Cost
            // Centre Group) would otherwise be read as vertical Cost Centre.
            if (!_isInitialLoad)
            {
              _repOptionsVM.RepOpt.CCRange = 1;
              masterTypeOption.IntValue = 1;
              masterTypeOption.StringValue = "Cost Centre";
            }
            else
            {
              // On initial load a positive stored index is kept, else 1 is used. For example,
              // CCRange 2 shows Cost Centre Group and CCRange 0 becomes 1, Cost Centre.
              var vertCCRange = oldCCRange > 0 ? oldCCRange : 1;
              _repOptionsVM.RepOpt.CCRange = vertCCRange;
              masterTypeOption.IntValue = vertCCRange;
              masterTypeOption.StringValue = vertCCRange == 2 ? "Cost Centre Group" : "Cost Centre";
            }
          }
          // CCRange is re-read so the range handler still runs when option 557 is missing; in that
          // case CCRange keeps its old value, or 1 if that value was zero or negative.
          var vertCCRange2 = _repOptionsVM.RepOpt.CCRange > 0 ? _repOptionsVM.RepOpt.CCRange : 1;
          handleCCMonthlySummaryCCRangeChange(vertCCRange2);
          // Show financial year filter only when the current year is not the beginning financial year
          setOptionVisibility(147, CompSettings.BegFY != CompSettings.CurFY);
          break;

        case 2: // Horizontal format
          // Horizontal format selects report 155 with CSR_CCSumHor and turns sorting on.
          // MasterRange is not touched here, so it keeps its earlier value.
          _repOptionsVM.RepOpt.CsrName = "CSR_CCSumHor";
          _repOptionsVM.RepOpt.ProjectName = "BMBR1";
          _repOptionsVM.RepOpt.RepID = 155;
          _repOptionsVM.RepOpt.lvwAllowSorting = true;
          _repOptionsVM.RepOpt.DisAllowColumnResize = true;
          var oldCCRange2 = _repOptionsVM.RepOpt.CCRange;

          if (masterTypeOption != null)
          {
            masterTypeOption.IsVisible = true;
            masterTypeOption.Label = "Monthly Summary for";
            // Horizontal format uses Index values 1=Cost Centre Group, 2=All Cost Centres
            // These match RepOpt.CCRange: 1=Cost Centre Group, 2=All Cost Centres
            var horizontalDropdownItems = new List<string>
            {
              "Cost Centre Group",
              "All Cost Centres"
            };
            if (masterTypeOption.DropdownItems == null ||
                masterTypeOption.DropdownItems.Count != horizontalDropdownItems.Count ||
                !masterTypeOption.DropdownItems.SequenceEqual(horizontalDropdownItems))
            {
              masterTypeOption.DropdownItems = horizontalDropdownItems;
            }
            // A live switch defaults to index 2, All Cost Centres, which the range handler turns
            // into a hidden master-name option.
            if (!_isInitialLoad)
            {
              _repOptionsVM.RepOpt.CCRange = 2;
              masterTypeOption.IntValue = 2;
              masterTypeOption.StringValue = "All Cost Centres";
            }
            else
            {
              // Initial load keeps a positive stored index, else 2 is used. CCRange 1 gets the
              // text Cost Centre Group, and any other value is labelled All Cost Centres.
              var horizCCRange = oldCCRange2 > 0 ? oldCCRange2 : 2;
              _repOptionsVM.RepOpt.CCRange = horizCCRange;
              masterTypeOption.IntValue = horizCCRange;
              masterTypeOption.StringValue = horizCCRange == 1 ? "Cost Centre Group" : "All Cost Centres";
            }
          }
          // This uses the same fallback as the vertical case, but defaults to 2 when CCRange is
          // not positive.
          var horizCCRange2 = _repOptionsVM.RepOpt.CCRange > 0 ? _repOptionsVM.RepOpt.CCRange : 2;
          handleCCMonthlySummaryCCRangeChange(horizCCRange2);
          setOptionVisibility(147, false); // Hide Financial Year filter for horizontal format
          break;
      }
    }

        // Handle Cost Centre Range Change (Cost Centre / Cost Centre Group / All Cost Centres)
        private void handleCCMonthlySummaryCCRangeChange(int ccRangeValue)
        {
            // The chosen index is stored first, then option 251 is retargeted by RepID: 152 takes
            // the vertical branch and any other RepID takes the horizontal one.
            if (_repOptionsVM?.RepOpt == null) return;

            // RepOpt.CCRange matches the dropdown Index values of the current format
            _repOptionsVM.RepOpt.CCRange = ccRangeValue;

            var masterName1Option = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // In vertical format, index 2 means Cost Centre Group and any other index means Cost
            // Centre. Int1 is set to 2 or 1 to match, and MasterRange is fixed at 1.
            if (_repOptionsVM.RepOpt.RepID == 152) // Vertical format
            {
                _repOptionsVM.RepOpt.MasterRange = 1;

                if (ccRangeValue == 2) // Cost Centre Group
                {
            _repOptionsVM.RepOpt.Int1 = 2; // IUTType_CostCentreGrp
            _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.CCGRP_MAST;
            _repOptionsVM.RepOpt.tmpRecType1 = 6;
            _repOptionsVM.RepOpt.strMasterName1 = "Select Cost Centre Group";

            if (masterName1Option != null)
            {
              masterName1Option.IsVisible = true;
              masterName1Option.Label = "Select Cost Centre Group";
              masterName1Option.MasterType = MasterConstants.CCGRP_MAST;
              masterName1Option.RecType = 6;
            }
          }
          else // Cost Centre
          {
            // Every value except 2 lands here, so an out-of-range index is treated as Cost Centre,
            // with CC_MAST and RecType 5.
            _repOptionsVM.RepOpt.Int1 = 1;
            _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.CC_MAST;
            _repOptionsVM.RepOpt.tmpRecType1 = 5;
            _repOptionsVM.RepOpt.strMasterName1 = "Select Cost Centre";

            if (masterName1Option != null)
            {
              masterName1Option.IsVisible = true;
              masterName1Option.Label = "Select Cost Centre";
              masterName1Option.MasterType = MasterConstants.CC_MAST;
              masterName1Option.RecType = 5;
            }
          }
        }
        else // HORIZONTAL format
        {
          // Horizontal format hides master name for All Cost Centres
          if (ccRangeValue == 2) // All Cost Centres
          {
            // Index 2 hides the picker. RepOpt's tmpMasterCode1 and MasterName1 are cleared even
            // during initial load, whereas the control's StringValue is kept then.
            if (masterName1Option != null)
            {
              masterName1Option.IsVisible = false;
              if (!_isInitialLoad) masterName1Option.StringValue = "";
            }
            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
            _repOptionsVM.RepOpt.MasterName1 = "";
          }
          else // Cost Centre Group
          {
            // Any index other than 2 means Cost Centre Group, with CCGRP_MAST and RecType 6; Int1
            // is not set in horizontal format.
            _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.CCGRP_MAST;
            _repOptionsVM.RepOpt.tmpRecType1 = 6;
            _repOptionsVM.RepOpt.strMasterName1 = "Select Cost Centre Group";

            if (masterName1Option != null)
            {
              masterName1Option.IsVisible = true;
              masterName1Option.Label = "Select Cost Centre Group";
              masterName1Option.MasterType = MasterConstants.CCGRP_MAST;
              masterName1Option.RecType = 6;
            }
          }
        }

        // Only a live change that leaves the picker visible clears its text and calls
        // updateMasterName1QuaraNex, so the hidden All Cost Centres case and initial load skip
        // this step.
        if (!_isInitialLoad && masterName1Option != null && masterName1Option.IsVisible)
        {
          masterName1Option.StringValue = "";
          updateMasterName1QuaraNex(masterName1Option);
        }
    }

    // Handle Salesman-wise masterChs dropdown (Statements vs Summary)
    // masterChs: 1=Statements, 2=Summary
    private void handleSalesmanWiseMasterChsChange(int masterChs)
    {
      // Only the view model is required; RepOpt is null-checked separately, so visibility and the
      // entry-status list still update without it.
      if (_repOptionsVM == null) return;

      // Option 252 is the second master-name field, shown for Statements and hidden for Summary.
      var masterName2Option = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);

      switch (masterChs)
      {
        case 1: // Statements
          if (masterName2Option != null)
          {
            masterName2Option.IsVisible = true;
            // On a live change the second name is cleared. When _masterName2QuaraNex exists, its
            // MasterType is set to BenchMark and its text is emptied; UpdateBrowse runs only when
            // _masterName2BrHelp also exists, after that helper's RecType is set to
            // TradersOrSalesman.
            if (!_isInitialLoad)
            {
              masterName2Option.StringValue = "";
              if (_masterName2QuaraNex != null)
              {
                _masterName2QuaraNex.MasterType = (short)MasterType.BenchMark;
                if (_masterName2BrHelp != null)
                {
                  _masterName2BrHelp.RecType = (short)RecType.TradersOrSalesman;
                  _masterName2QuaraNex.UpdateBrowse(_masterName2BrHelp, false);
                }
                _masterName2QuaraNex.Text = "";
              }
            }
          }

          if (_repOptionsVM.RepOpt != null)
          {
            // Statements select report 209 (CSR_BillsRecPay, BM2LA) and write RepID to both RepOpt
            // and the view model so the two agree. Int3 3 and IncludeMaster2 true are set only in
            // this mode.
            _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPay";
            _repOptionsVM.RepOpt.ProjectName = "BM2LA";
            _repOptionsVM.RepOpt.ExternalReport = false;
            _repOptionsVM.RepOpt.RepID = 209;
            _repOptionsVM.RepID = 209;
            _repOptionsVM.RepOpt.ShowVal = true;
            _repOptionsVM.RepOpt.Bool7 = true;
            _repOptionsVM.RepOpt.Int2 = 1;
            _repOptionsVM.RepOpt.Int3 = 3;
            _repOptionsVM.RepOpt.IncludeMaster2 = true;
            _repOptionsVM.RepOpt.lvwAllowSorting = true;
            _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = false;
            _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = false;
            _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = false;
          }

          // The nine options shown here are the same nine hidden in Summary, and 405 is the
          // reverse; updateEntryStatusDropdown(false) offers Pending, Due and All.
          setOptionVisibility(600, true);
          setOptionVisibility(601, true);
          setOptionVisibility(269, true);
          setOptionVisibility(402, true);
          setOptionVisibility(154, true);
          setOptionVisibility(105, true);
          setOptionVisibility(104, true);
          setOptionVisibility(407, true);
          setOptionVisibility(351, true);
          setOptionVisibility(405, false);
          updateEntryStatusDropdown(false);
          break;

        case 2: // Summary
          if (masterName2Option != null)
          {
            masterName2Option.IsVisible = false;
            if (!_isInitialLoad) masterName2Option.StringValue = "";
          }

          if (_repOptionsVM.RepOpt != null)
          {
            // Summary selects the external report 210 (CSR_BrokerOutstandingSum) with DLLName
            // BMBR1 and ShowVal false, and blocks all three custom-column sources; Int3 is left as
            // it was.
            _repOptionsVM.RepOpt.CsrName = "CSR_BrokerOutstandingSum";
            _repOptionsVM.RepOpt.ProjectName = "BMBR1";
            _repOptionsVM.RepOpt.ExternalReport = true;
            _repOptionsVM.RepOpt.DLLName = "BMBR1";
            _repOptionsVM.RepOpt.RepID = 210;
            _repOptionsVM.RepID = 210;
            _repOptionsVM.RepOpt.ShowVal = false;
            _repOptionsVM.RepOpt.Bool7 = true;
            _repOptionsVM.RepOpt.Int2 = 2;
            _repOptionsVM.RepOpt.IncludeMaster2 = false;
            _repOptionsVM.RepOpt.lvwAllowSorting = true;
            _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = true;
            _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = true;
            _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = true;
          }

          setOptionVisibility(600, false);
          setOptionVisibility(601, false);
          setOptionVisibility(269, false);
          setOptionVisibility(402, false);
          setOptionVisibility(154, false);
          setOptionVisibility(105, false);
          setOptionVisibility(104, false);
          setOptionVisibility(407, false);
          setOptionVisibility(351, false);
          setOptionVisibility(405, true);
          // Passing true drops the All entry and resets an All selection to Pending.
          updateEntryStatusDropdown(true);
          break;
      }
    }

    // Handle PDC Details masterChs dropdown (Summary vs Bank wise)
    // masterChs: 1=Bank wise Details, 2=Summary
    private void handlePDCDetailsMasterChsChange(int masterChs)
    {
      if (_repOptionsVM == null) return;

      // Option 251 becomes the bank picker in Bank wise mode and is hidden in Summary.
      var masterName1Option = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

      switch (masterChs)
      {
        case 1: // Bank wise Details
          // Show Bank Name option (hidden in Summary mode)
          if (masterName1Option != null)
          {
            // Label, MasterType ACC_MAST and RecType 108 are set before updateMasterName1QuaraNex,
            // so the call receives the option already retargeted; the option is made visible last.
            masterName1Option.Label = "Bank Name";
            masterName1Option.MasterType = MasterConstants.ACC_MAST;
            masterName1Option.RecType = 108;
            if (!_isInitialLoad) masterName1Option.StringValue = "";
            if (!_isInitialLoad) updateMasterName1QuaraNex(masterName1Option);
            masterName1Option.IsVisible = true;
          }
          if (_repOptionsVM.RepOpt != null)
          {
            // Bank wise selects report 65 (CSR_PDCDet) with Bool1, SmallFont and ApplyEffects
            // true. RepOpt's master type mirrors the picker's ACC_MAST/108 pair, and RepID is
            // written to both RepOpt and the view model.
            _repOptionsVM.RepOpt.CsrName = "CSR_PDCDet";
            _repOptionsVM.RepOpt.RepID = 65;
            _repOptionsVM.RepID = 65;
            _repOptionsVM.RepOpt.Caption = "PDC DETAILS";
            _repOptionsVM.RepOpt.RepTitle = "PDC DETAILS";
            _repOptionsVM.RepOpt.Bool1 = true;
            _repOptionsVM.RepOpt.SmallFont = true;
            _repOptionsVM.RepOpt.ApplyEffects = true;
            _repOptionsVM.RepOpt.lvwAllowSorting = true;
            _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST; // Bank
            _repOptionsVM.RepOpt.tmpRecType1 = 108; // Banks
            // A live change drops the previously chosen master code and name; initial load keeps
            // them.
            if (!_isInitialLoad)
            {
              _repOptionsVM.RepOpt.MasterName1 = "";
              _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
            }
            _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = true;
            _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = true;
            _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = false;
          }
          setOptionVisibility(665, true);
          setOptionVisibility(269, true);
          break;

        case 2: // Summary
          if (masterName1Option != null)
          {
            masterName1Option.IsVisible = false;
            if (!_isInitialLoad) masterName1Option.StringValue = "";
          }
          if (_repOptionsVM.RepOpt != null)
          {
            // Summary selects report 64 (CSR_PDCSum) with those three flags false; tmpMasterType1
            // and tmpRecType1 are left as they were.
            _repOptionsVM.RepOpt.CsrName = "CSR_PDCSum";
            _repOptionsVM.RepOpt.RepID = 64;
            _repOptionsVM.RepID = 64;
            _repOptionsVM.RepOpt.Caption = "PDC Summary";
            _repOptionsVM.RepOpt.RepTitle = "PDC Summary";
            _repOptionsVM.RepOpt.Bool1 = false;
            _repOptionsVM.RepOpt.SmallFont = false;
            _repOptionsVM.RepOpt.ApplyEffects = false;
            _repOptionsVM.RepOpt.lvwAllowSorting = true;
            if (!_isInitialLoad)
            {
              _repOptionsVM.RepOpt.MasterName1 = "";
              _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
            }
            _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = true;
            _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = true;
            _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = true;
          }
          setOptionVisibility(665, false);
          break;
      }
    }

    // Handle Bank Reco Summary entries type dropdown (All Bank Entries vs Uncleared)
    // Controls visibility of pattern code filter options
    private void handleBankRecoEntriesTypeChange(int entriesType)
    {
      // entriesType: 1=All Bank Entries, 2=Bank Entries Uncleared, 3=Show Cleared Entries (Detailed only)

      if (_repOptionsVM == null) return;

      // Keep report selection dropdown (Reconciliation) visible in this report context
      setOptionVisibility(251, true);
      // Before the mode switch, options 251 and 269 are shown and option 3 gets ForceShowInFilter,
      // whatever the entries type; an unknown type stops after this common part.
      setOptionVisibility(269, true);
      var reportOptFilter = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 3);
      if (reportOptFilter != null)
      {
        reportOptFilter.ForceShowInFilter = true;
      }

      // Each mode writes its own Bool1/Bool2 pair plus a matching Caption: All is (true, false),
      // Uncleared is (false, false) and Cleared is (false, true).
      switch (entriesType)
      {
        case 1: // All Bank Entries
          if (_repOptionsVM.RepOpt != null)
          {
            _repOptionsVM.RepOpt.Bool1 = true;
            _repOptionsVM.RepOpt.Bool2 = false;
            _repOptionsVM.RepOpt.Caption = "Bank Reconciliation - All Bank Entries";
          }
          // Keep reconciliation pattern options visible for all bank entries
          setOptionVisibility(4, true);   // Pattern From Date
          setOptionVisibility(5, true);   // Pattern End Date
          // Hide entries-type options that should not show in All Bank Entries mode
          setOptionVisibility(1, false);  // Entries From Date
          setOptionVisibility(2, false);  // Entries End Date
          setOptionVisibility(3, false);  // Show Cleared Entries
          break;

        case 2: // Bank Entries Uncleared
          // Uncleared differs from All Bank Entries only in Bool1 false, the caption, and showing
          // option 3.
          if (_repOptionsVM.RepOpt != null)
          {
            _repOptionsVM.RepOpt.Bool1 = false;
            _repOptionsVM.RepOpt.Bool2 = false;
            _repOptionsVM.RepOpt.Caption = "Bank Reconciliation - Uncleared Bank Entries";
          }
          // Uncleared mode shows full reconciliation controls, including Show Cleared Entries
          setOptionVisibility(4, true);   // Pattern From Date
          setOptionVisibility(5, true);   // Pattern End Date
          setOptionVisibility(1, false);  // Entries From Date
          setOptionVisibility(2, false);  // Entries End Date
          setOptionVisibility(3, true);   // Show Cleared Entries
          break;

        case 3: // Show Cleared Entries (when Detailed + All Bank Entries)
          // Option visibility here is the reverse of the other two modes for options 1, 2, 4 and
          // 5, and option 3 is hidden again.
          if (_repOptionsVM.RepOpt != null)
          {
            _repOptionsVM.RepOpt.Bool1 = false;
            _repOptionsVM.RepOpt.Bool2 = true;
            _repOptionsVM.RepOpt.Caption = "Bank Reconciliation - Cleared Bank Entries";
          }
          // Cleared mode uses date range controls and hides pattern range
          setOptionVisibility(4, false);  // Pattern From Date
          setOptionVisibility(5, false);  // Pattern End Date
          setOptionVisibility(1, true);   // Entries From Date
          setOptionVisibility(2, true);   // Entries End Date
          setOptionVisibility(3, false);  // Show Cleared Entries
          break;
      }
    }

    // Update Entry Status dropdown items based on broker mode
    // All Brokers (Outstanding Summary): Pending, Due only (no All option)
    // One Broker (Bills Receivable/Payable): Pending, Due, All
    private void updateEntryStatusDropdown(bool allBrokersMode)
        {
            // The method does nothing when the view model or option 259 is missing.
            if (_repOptionsVM == null) return;

      var entryStatusOption = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 259);
      if (entryStatusOption == null) return;

      // Always rebuild items to guarantee correct labels and ItemsSource binding.
      if (allBrokersMode)
      {
        // Labels and DropdownItemValues are parallel lists, so index 0 maps to value 1 (Pending)
        // and index 1 to value 2 (Due).
        entryStatusOption.DropdownItems = new List<string> { "Pending", "Due" };
        entryStatusOption.DropdownItemValues = new List<int> { 1, 2 };

        // If "All" was selected in one-broker mode, reset to "Pending"
        if (entryStatusOption.IntValue == 3)
        {
          // Value 3 has no entry in the two-item list, so it falls back to 1 in the control and in
          // RepOpt.EntryStatus; values 1 and 2 are kept.
          entryStatusOption.StringValue = "Pending";
          entryStatusOption.IntValue = 1;

          if (_repOptionsVM.RepOpt != null)
          {
            _repOptionsVM.RepOpt.EntryStatus = 1;
          }
        }
      }
      else
      {
        // One-broker mode adds value 3. No stored value is reset, since 1, 2 and 3 all have
        // entries.
        entryStatusOption.DropdownItems = new List<string> { "Pending", "Due", "All(Including Cleared)" };
        entryStatusOption.DropdownItemValues = new List<int> { 1, 2, 3 };
      }
    }

    // Handle Unbilled Parties masterChs dropdown (All Account Groups vs Account Group Wise)
    // masterChs: 1=All Account Groups, 2=Account Group Wise
    private void handleUnbilledPartiesMasterChsChange(int masterChs)
    {
      if (_repOptionsVM == null) return;

      // Option 251 is reused here as the account group picker.
      var masterName1Option = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

      // Set Int2 to match masterChs so the report uses the correct range
      if (_repOptionsVM.RepOpt != null)
        _repOptionsVM.RepOpt.Int2 = masterChs;

      // Int2 already holds the raw choice. Only 2 selects Account Group Wise, and every other
      // value, not just 1, takes the All Account Groups branch.
      if (masterChs == 2) // Account Group Wise
      {
        if (masterName1Option != null)
        {
          masterName1Option.IsVisible = true;
          masterName1Option.Label = "Specify the Account Group Name";
          masterName1Option.MasterType = MasterConstants.AGRP_MAST; // MasterType 1 = Account Group
          masterName1Option.RecType = 205; // RecType 205 = Account Groups
          if (!_isInitialLoad) masterName1Option.StringValue = "";
          if (!_isInitialLoad)
            updateMasterName1QuaraNex(masterName1Option);
        }

        if (_repOptionsVM.RepOpt != null)
        {
          // Group-wise mode sets MasterRange and AccRange to 2 and RepOpt's master type to
          // AGRP_MAST/205, matching the picker.
          _repOptionsVM.RepOpt.MasterRange = 2;  // Account Group
          _repOptionsVM.RepOpt.AccRange = 2;     // Account Group Range
          _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
          _repOptionsVM.RepOpt.tmpRecType1 = 205;
          if (!_isInitialLoad)
          {
            _repOptionsVM.RepOpt.MasterName1 = "";
            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
          }
        }
      }
      else // All Account Groups
      {
        if (masterName1Option != null)
        {
          masterName1Option.IsVisible = false;
          if (!_isInitialLoad) masterName1Option.StringValue = "";
        }

        if (_repOptionsVM.RepOpt != null)
        {
          // All Account Groups sets both ranges to 3 and leaves tmpMasterType1 and tmpRecType1
          // unchanged; on a live change the chosen code and name are cleared.
          _repOptionsVM.RepOpt.MasterRange = 3;
          _repOptionsVM.RepOpt.AccRange = 3;     // All Account Groups
          if (!_isInitialLoad)
          {
            _repOptionsVM.RepOpt.MasterName1 = "";
            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
          }
        }
      }
    }
  }
}
