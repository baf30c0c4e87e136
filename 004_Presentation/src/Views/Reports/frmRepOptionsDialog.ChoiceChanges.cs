/*
 * Handles changes of choice in the report options dialog. Each handler receives the newly selected
 * integer, writes the matching report parameters into _viewModel.RepOpt, and reshapes the option
 * controls it finds in _viewModel.OptionControls by OptionId. Those controls are mostly the master
 * filters 251 and 252 and drop-downs such as 557 and 701. Other options are switched through
 * setOptionVisibility by id, and browse boxes are updated through updateMasterName1QuaraNex or by
 * setting the QuaraNex fields directly. The shared _isInitialLoad flag separates restoring a saved
 * selection, where existing names, codes and texts are generally kept, from a user change, where
 * they are cleared and defaults reapplied. Some handlers chain: the cost-centre format handler
 * ends by calling the cost-centre range handler, and the approval CA-1 handler ends by calling the
 * CA-2 handler, each passing values it has just written to the DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;
using Domain.Users.Core;
using Presentation.ViewModels.Reports;
using Presentation.Controls;
using UserControl = System.Windows.Controls.UserControl;
using TextBox = System.Windows.Controls.TextBox;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Report Options Dialog Window - MVVM Version
    /// Uses RepOptionsViewModel for all business logic
    /// </summary>
    public partial class frmRepOptionsDialog : Window
    {
        #region Control Event Handlers - Delegate to ViewModel

        /// <summary>
        /// Applies the master choice of the vertical inventory monthly summary: 1 targets items, 2
        /// targets item groups, and the raw value is kept in RepOpt.Int3 either way. It returns at
        /// once during the initial load, so everything below runs only for user changes. The DTO
        /// fields and option 251 are set together so the filter and the report parameters name the
        /// same master type and rec type. A value other than 1 or 2 only stores Int3 and then
        /// reapplies the browse settings from whatever 251 already holds.
        /// </summary>
        private void handleInvMonthlySummaryVerticalMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;
            if (_isInitialLoad) return;
            // Option 251 is looked up once because both switch branches and the browse update
            // after the switch use it. If the list is null or lacks id 251, the control changes
            // are skipped but the DTO is still updated.
            var opt251 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            _viewModel.RepOpt.Int3 = masterChs;

            switch (masterChs)
            {
                case 1:
                    _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                    _viewModel.RepOpt.tmpRecType1    = 3;
                    _viewModel.RepOpt.strMasterName1 = "Item Name";
                    _viewModel.RepOpt.tmpMasterType  = MasterConstants.ITEM_MAST;
                    _viewModel.RepOpt.IUTAllowBoth   = true;
                    if (opt251 != null)
                    {
                        opt251.Label      = "Item Name";
                        opt251.MasterType = MasterConstants.ITEM_MAST;
                        opt251.RecType    = 3;
                        opt251.IsVisible  = true;
                        if (!_isInitialLoad) { opt251.StringValue = ""; updateMasterName1QuaraNex(opt251); }
                    }
                    // In item mode, drop-down 258 offers three IUT entries, built by
                    // CommonFnc.iutNo2Str for 0, 1 and 2, in step with IUTAllowBoth being true.
                    var opt258i = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
                    if (opt258i != null)
                        opt258i.DropdownItems = new List<string>
                            { CommonFnc.iutNo2Str(0), CommonFnc.iutNo2Str(1), CommonFnc.iutNo2Str(2) };
                    // Option 252 follows the saved IncludeMaster2 flag, and option 120's checkbox
                    // is set from the same flag so the two agree. Option 268 is turned off for
                    // items.
                    setOptionVisibility(120, true);
                    setOptionVisibility(252, _viewModel.RepOpt.IncludeMaster2);
                    setOptionVisibility(268, false);
                    var opt120i = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 120);
                    if (opt120i != null) opt120i.BoolValue = _viewModel.RepOpt.IncludeMaster2;
                    break;
                case 2:
                    _viewModel.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                    _viewModel.RepOpt.tmpRecType1    = 4;
                    _viewModel.RepOpt.strMasterName1 = "Group Name";
                    _viewModel.RepOpt.tmpMasterType  = MasterConstants.IGRP_MAST;
                    _viewModel.RepOpt.IUTAllowBoth   = false;
                    if (opt251 != null)
                    {
                        opt251.Label      = "Group Name";
                        opt251.MasterType = MasterConstants.IGRP_MAST;
                        opt251.RecType    = 4;
                        opt251.IsVisible  = true;
                        if (!_isInitialLoad) { opt251.StringValue = ""; updateMasterName1QuaraNex(opt251); }
                    }
                    // Group mode offers only IUT 0 and 1. If the DTO still holds 2, which no
                    // longer has an entry, it is reset to 0 in both the DTO and the control so the
                    // selection never points past the list. For example, IUT 2 becomes 0 and the
                    // control shows iutNo2Str(0).
                    var opt258g = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
                    if (opt258g != null)
                    {
                        opt258g.DropdownItems = new List<string>
                            { CommonFnc.iutNo2Str(0), CommonFnc.iutNo2Str(1) };
                        if (_viewModel.RepOpt.IUT == 2)
                        {
                            _viewModel.RepOpt.IUT = 0;
                            opt258g.IntValue      = 0;
                            opt258g.StringValue   = CommonFnc.iutNo2Str(0);
                        }
                    }
                    // For groups, IncludeMaster2 is forced off and options 160, 120 and 252 are
                    // turned off, while 268 is turned on, the reverse of the item branch.
                    _viewModel.RepOpt.IncludeMaster2 = false;
                    setOptionVisibility(160, false);
                    setOptionVisibility(120, false);
                    setOptionVisibility(252, false);
                    setOptionVisibility(268, true);
                    break;
            }
            // Brings the first master's browse box in line with option 251. MasterType is copied
            // directly, while the rec type goes through _masterName1BrHelp and UpdateBrowse, which
            // run only when that helper exists. The text is then emptied so a code from the old
            // master type is not left showing.
            if (_masterName1QuaraNex != null && opt251 != null)
            {
                _masterName1QuaraNex.MasterType = opt251.MasterType;
                if (_masterName1BrHelp != null)
                {
                    _masterName1BrHelp.RecType = opt251.RecType;
                    _masterName1QuaraNex.UpdateBrowse(_masterName1BrHelp, false);
                }
                if (!_isInitialLoad)
                    _masterName1QuaraNex.Text = "";
            }
        }

        /// <summary>
        /// Switches the cost-centre monthly summary between vertical (1, RepID 152) and horizontal
        /// (2, RepID 155) layouts. It writes report name, project, sorting and column-resize flags
        /// to the DTO, reshapes drop-down 557, then passes the resulting CCRange to
        /// handleCCMonthlySummaryCCRangeChange. RepID must be written before that call, because the
        /// range handler branches on RepID 152. Other formatType values change nothing.
        /// </summary>
        private void handleCCMonthlySummaryFormatChange(int formatType)
        {
            if (_viewModel?.RepOpt == null) return;

            var opt557 = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 557);

            switch (formatType)
            {
                case 1:
                {
                    // Vertical - CSR_CCSumVer
                    _viewModel.RepOpt.CsrName         = "CSR_CCSumVer";
                    _viewModel.RepOpt.ProjectName      = "BMBR1";
                    _viewModel.RepOpt.RepID            = 152;
                    _viewModel.RepOpt.lvwAllowSorting   = false;
                    _viewModel.RepOpt.DisAllowColumnResize = false;
                    _viewModel.RepOpt.MasterRange      = 1;
                    // The saved DTO value is read before any control writes so the initial-load
                    // branch below can restore it.
                    int parsedCCVertCurrent = _viewModel.RepOpt.CCRange;
                    if (opt557 != null)
                    {
                        opt557.IsVisible = true;
                        opt557.Label     = "Monthly Summary for";

                        List<string> verCCOptions = new List<string> { "Cost Centre", "Cost Centre Group" };
                        // The list is replaced only when its contents differ from the vertical
                        // pair, so a repeat call with the same format keeps the existing list
                        // instance.
                        if (opt557.DropdownItems == null ||
                            opt557.DropdownItems.Count != verCCOptions.Count ||
                            !opt557.DropdownItems.SequenceEqual(verCCOptions))
                        {
                            opt557.DropdownItems = verCCOptions;
                        }

                        // A user switch to vertical always restarts at 1, "Cost Centre". On
                        // initial load the saved range is kept, with zero or negative treated as
                        // unset: saved 2 shows "Cost Centre Group", and saved 0 becomes 1 and
                        // shows "Cost Centre".
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.CCRange = 1;
                            opt557.IntValue    = 1;
                            opt557.StringValue = "Cost Centre";
                        }
                        else
                        {
                            // Preserve current DTO value; default to 1 only if unset
                            int safeVal = parsedCCVertCurrent > 0 ? parsedCCVertCurrent : 1;
                            _viewModel.RepOpt.CCRange = safeVal;
                            opt557.IntValue    = safeVal;
                            opt557.StringValue = safeVal == 2 ? "Cost Centre Group" : "Cost Centre";
                        }
                    }
                    // Falls back to 1 if CCRange is still unset, which can happen when option 557
                    // was not found and the block above was skipped.
                    int dtoCCVertVal = _viewModel.RepOpt.CCRange > 0 ? _viewModel.RepOpt.CCRange : 1;
                    handleCCMonthlySummaryCCRangeChange(dtoCCVertVal);
                    // Include FY Summary - show only for broken FY (BegFY != CurFY)
                    setOptionVisibility(147, CompSettings.BegFY != CompSettings.CurFY);
                    break;
                }
                case 2:
                {
                    // Horizontal - CSR_CCSumHor
                    _viewModel.RepOpt.CsrName              = "CSR_CCSumHor";
                    _viewModel.RepOpt.ProjectName          = "BMBR1";
                    _viewModel.RepOpt.RepID                = 155;
                    _viewModel.RepOpt.lvwAllowSorting      = true;
                    _viewModel.RepOpt.DisAllowColumnResize = true;

                    // Same pattern as the vertical case, but the horizontal default is 2 and the
                    // drop-down pairs 1 with "Cost Centre Group" and 2 with "All Cost Centres".
                    int parsedCCHorCurrent = _viewModel.RepOpt.CCRange;
                    if (opt557 != null)
                    {
                        opt557.IsVisible = true;
                        opt557.Label = "Monthly Summary for";

                        List<string> horCCOptions = new List<string> { "Cost Centre Group", "All Cost Centres" };
                        if (opt557.DropdownItems == null ||
                            opt557.DropdownItems.Count != horCCOptions.Count ||
                            !opt557.DropdownItems.SequenceEqual(horCCOptions))
                        {
                            opt557.DropdownItems = horCCOptions;
                        }

                        // A user switch to horizontal restarts at 2, "All Cost Centres". On
                        // initial load the saved value is kept: 1 shows "Cost Centre Group", and
                        // any other positive value, such as 2, shows "All Cost Centres".
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.CCRange = 2;
                            opt557.IntValue    = 2;
                            opt557.StringValue = "All Cost Centres";
                        }
                        else
                        {
                            // Preserve current DTO value; default to 2 only if unset
                            int safeVal = parsedCCHorCurrent > 0 ? parsedCCHorCurrent : 2;
                            _viewModel.RepOpt.CCRange = safeVal;
                            opt557.IntValue    = safeVal;
                            opt557.StringValue = safeVal == 1 ? "Cost Centre Group" : "All Cost Centres";
                        }
                    }
                    int dtoCCHorVal = _viewModel.RepOpt.CCRange > 0 ? _viewModel.RepOpt.CCRange : 2;
                    handleCCMonthlySummaryCCRangeChange(dtoCCHorVal);
                    // Include FY Summary - hidden for Horizontal
                    setOptionVisibility(147, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Applies a cost-centre range choice by storing it in CCRange and configuring the first
        /// master filter, which is option 251 plus tmpMasterType1, tmpRecType1 and strMasterName1,
        /// from both the range and the current RepID. Under RepID 152 the filter stays visible and
        /// switches between cost centres and cost-centre groups. Under any other RepID, value 2
        /// hides the filter and every other value shows it for cost-centre groups. The format
        /// handler calls it after setting RepID.
        /// </summary>
        private void handleCCMonthlySummaryCCRangeChange(int ccRangeValue)
        {
            if (_viewModel?.RepOpt == null) return;

            _viewModel.RepOpt.CCRange = ccRangeValue;
            var opt251 = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // =====================================================
            // 1. Resolve Visibility & Dynamic Naming for Input Box (251)
            // =====================================================
            if (_viewModel.RepOpt.RepID == 152)
            {
                // Vertical Monthly Summary: Cost Centre Level selection does NOT apply
                _viewModel.RepOpt.MasterRange = 1; // Groups only

                // In vertical mode, range 2 selects cost-centre groups (Int1 2, rec type 6), and
                // every other value, including 1, selects individual cost centres (Int1 1, rec
                // type 5).
                if (ccRangeValue == 2)
                {
                    // Filter remains visible, but dynamically shifts to Cost Centre Groups
                    _viewModel.RepOpt.Int1 = 2;
                    _viewModel.RepOpt.tmpMasterType1 = MasterConstants.CCGRP_MAST; 
                    _viewModel.RepOpt.tmpRecType1 = 6;
                    _viewModel.RepOpt.strMasterName1 = "Select Cost Centre Group";

                    if (opt251 != null)
                    {
                        opt251.IsVisible = true;
                        opt251.Label = "Select Cost Centre Group";
                        opt251.MasterType = MasterConstants.CCGRP_MAST;
                        opt251.RecType = 6;
                    }
                }
                else
                {
                    // Default Filter remains visible, but shifts to specific Cost Centres
                    _viewModel.RepOpt.Int1 = 1;
                    _viewModel.RepOpt.tmpMasterType1 = MasterConstants.CC_MAST; 
                    _viewModel.RepOpt.tmpRecType1 = 5;
                    _viewModel.RepOpt.strMasterName1 = "Select Cost Centre";

                    if (opt251 != null)
                    {
                        opt251.IsVisible = true;
                        opt251.Label = "Select Cost Centre";
                        opt251.MasterType = MasterConstants.CC_MAST;
                        opt251.RecType = 5;
                    }
                }
            }
            else
            {
                // Horizontal Monthly Summary: Cost Centre / Cost Centre Group toggles the Input Box visibility
                if (ccRangeValue == 2)
                {
                    // All Cost Centres selected -> Hide input box
                    if (opt251 != null)
                    {
                        opt251.IsVisible = false;
                        if (!_isInitialLoad) opt251.StringValue = "";
                    }
                    // With the filter hidden, the stored master code and name are zeroed even
                    // during the initial load, while the control text is cleared only for user
                    // changes.
                    _viewModel.RepOpt.tmpMasterCode1 = 0;
                    _viewModel.RepOpt.MasterName1    = "";
                }
                else
                {
                    // Cost Centre Group selected -> Show input box
                    _viewModel.RepOpt.tmpMasterType1 = MasterConstants.CCGRP_MAST; 
                    _viewModel.RepOpt.tmpRecType1 = 6;
                    _viewModel.RepOpt.strMasterName1 = "Select Cost Centre Group";

                    if (opt251 != null)
                    {
                        opt251.IsVisible = true;
                        opt251.Label = "Select Cost Centre Group";
                        opt251.MasterType = MasterConstants.CCGRP_MAST;
                        opt251.RecType = 6;
                    }
                }
            }

            // =====================================================
            // 2. Refresh Browse and Clear Old Entries
            // =====================================================
            if (!_isInitialLoad && opt251 != null && opt251.IsVisible)
            {
                // The browse box is updated only for user changes and only while the filter is
                // visible, so a hidden filter is left alone. The text is emptied before
                // updateMasterName1QuaraNex is called so an old code is not carried to the new
                // master type.
                opt251.StringValue = "";
                updateMasterName1QuaraNex(opt251);
            }
        }

        /// <summary>
        /// Sets report parameters for the cash-flow level: 1 is the statement and 2 the details,
        /// each with its own report name, project and RepID. Any other value leaves the DTO as is,
        /// but refreshCashFlowControls on the view model still runs.
        /// </summary>
        private void handleCashFlowLevelChange(int levelChoice)
        {
            // Break execution if the ViewModel or underlying DTO model is null
            if (_viewModel?.RepOpt == null) return;

            var dto = _viewModel.RepOpt;

            // 1 = Cash Flow Statement, 2 = Cash Flow Details
            if (levelChoice == 1) 
            {
                // Configure Parameters for Cash Flow Statement
                dto.CsrName              = "CSR_CashFlow";
                dto.ProjectName          = "BMBR1";
                dto.RepID                = 1801;
                dto.ShowOnLV             = true;
                dto.lvwAllowSorting      = true;
                dto.UsedForScrRepOnly    = true;
            }
            else if (levelChoice == 2)
            {
                // Configure Parameters for Cash Flow Details
                dto.CsrName              = "CSR_CashFlowDet";
                dto.ProjectName          = "BM2LA";
                dto.RepID                = 1802; 
                dto.Bool1                = false;
                dto.ApplyEffects         = true;
                dto.Int1                 = 5;
                dto.LargeProportionalFont= true;
                dto.ShowOnLV             = false;
                dto.lvwAllowSorting      = false;
                dto.UsedForScrRepOnly    = false;
                
                // The details layout sets the bifurcation caption but starts with ShowBifurcation
                // off, and supplies its own start and end month captions.
                dto.strShowBifurcation   = "Show Account Level Details";
                dto.ShowBifurcation      = false;
                dto.strStartMonthName    = "Start Month";
                dto.strEndMonthName       = "End Month";
                // FinMonthNo takes the EndMonth value as it stands at the moment the level
                // switches to details.
                dto.FinMonthNo           = dto.EndMonth;
            }

            // Refresh the cash flow controls
            _viewModel.refreshCashFlowControls();
        }
        
        /// <summary>
        /// Applies the item choice for the critical-level report: 1 all items, 2 item group, 3
        /// item. The choice is copied into Int1 and CustomAction1Value. Only choice 2 turns on
        /// option 251 with an item-group master type, while choices 1 and 3 turn it off and set
        /// tmpMasterType1 to 0. Control updates and DTO updates are guarded separately, so each
        /// runs even if the other target is missing.
        /// </summary>
        private void handleCriticalLevelItemChsChange(int masterChs)
        {
            if (_viewModel == null) return;
            var opt251 = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            if (_viewModel.RepOpt != null)
            {
                _viewModel.RepOpt.Int1               = masterChs;
                _viewModel.RepOpt.CustomAction1Value = masterChs;
            }
            switch (masterChs)
            {
                case 1: // All Items
                    if (opt251 != null)
                    {
                        opt251.IsVisible = false;
                        if (!_isInitialLoad) opt251.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        // tmpMasterType1 is zeroed even during the initial load, while the saved
                        // master name and code are cleared only for user changes.
                        _viewModel.RepOpt.tmpMasterType1 = 0;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1    = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;

                case 2: // Group Name
                    if (opt251 != null)
                    {
                        opt251.Label      = "Specify the Item Group";
                        opt251.MasterType = MasterConstants.IGRP_MAST;
                        opt251.RecType    = 4;
                        if (!_isInitialLoad) opt251.StringValue = "";
                        // The browse box is rebound before the option becomes visible, so it opens
                        // on item groups (5/4) rather than on the previous master type. The rebind
                        // clears the box, so it is skipped on the initial load to keep the saved group.
                        if (!_isInitialLoad) updateMasterName1QuaraNex(opt251);
                        opt251.IsVisible  = true;
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1    = 4;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1    = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;

                case 3: // Item
                    if (opt251 != null)
                    {
                        opt251.IsVisible = false;
                        if (!_isInitialLoad) opt251.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.tmpMasterType1 = 0;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1    = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Applies the warehouse choice for the critical-level report to the second master filter,
        /// option 252, and the DTO's tmpMasterType2, tmpRecType2, MasterName2 and tmpMasterCode2.
        /// The choice is kept in MasterRange and CustomAction2Value. Choice 1 uses MC_MAST with rec
        /// type 10, choice 2 uses MCGRP_MAST with rec type 14, and choice 3 turns 252 off. Option
        /// 400 is off for choice 1 and on for choices 2 and 3.
        /// </summary>
        private void handleCriticalLevelMCChsChange(int mcChs)
        {
            if (_viewModel == null) return;
            var opt252 = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
            if (_viewModel.RepOpt != null)
            {
                _viewModel.RepOpt.MasterRange        = mcChs;
                _viewModel.RepOpt.CustomAction2Value = mcChs;
            }
            switch (mcChs)
            {
                case 1: // Warehouse
                    if (opt252 != null)
                    {
                        opt252.Label      = "Specify the Warehouse";
                        opt252.MasterType = MasterConstants.MC_MAST;
                        opt252.RecType    = 10;
                        // The text is emptied before the option is turned on so a value from the
                        // other master type does not appear; during the initial load the saved
                        // text stays.
                        if (!_isInitialLoad) opt252.StringValue = "";
                        opt252.IsVisible  = true;
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.tmpMasterType2 = MasterConstants.MC_MAST;
                        _viewModel.RepOpt.tmpRecType2    = 10;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName2    = "";
                            _viewModel.RepOpt.tmpMasterCode2 = 0;
                        }
                    }
                    setOptionVisibility(400, false);
                    break;

                case 2: // WH Group
                    if (opt252 != null)
                    {
                        opt252.Label      = "Specify the WH Group";
                        opt252.MasterType = MasterConstants.MCGRP_MAST;
                        opt252.RecType    = 14;
                        if (!_isInitialLoad) opt252.StringValue = "";
                        opt252.IsVisible  = true;
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.tmpMasterType2 = MasterConstants.MCGRP_MAST;
                        _viewModel.RepOpt.tmpRecType2    = 14;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName2    = "";
                            _viewModel.RepOpt.tmpMasterCode2 = 0;
                        }
                    }
                    setOptionVisibility(400, true);
                    break;

                case 3: // All Warehouses
                    if (opt252 != null)
                    {
                        opt252.IsVisible = false;
                        if (!_isInitialLoad) opt252.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.tmpMasterType2 = 0;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName2    = "";
                            _viewModel.RepOpt.tmpMasterCode2 = 0;
                        }
                    }
                    setOptionVisibility(400, true);
                    break;
            }
        }

        /// <summary>
        /// Switches the approval report between vouchers (masterChs 1) and masters (any other
        /// value). Int1 records the mode as 2 for vouchers or 1 for masters, and
        /// handleApprovalCA2Change reads it, so Int1 must be set before the call at the end.
        /// Options 272, 104, 106 and 128 follow the mode. The CA-2 drop-down is rebuilt with
        /// mode-specific wording both on control 701 and in the DTO's CustomAction2 fields.
        /// </summary>
        private void handleApprovalCA1Change(int masterChs)
        {
            if (_viewModel?.RepOpt == null) return;
            var dto = _viewModel.RepOpt;

            bool isVouchers = (masterChs == 1);

            // DB depends on CA-1: Voucher → Int1=2 (TV), Master → Int1=1 (TM)
            dto.Int1 = isVouchers ? 2 : 1;   // 2=TV(Voucher), 1=TM(Master)

            // Voc Type is only relevant for Vouchers mode — hide entirely for Masters
            setOptionVisibility(272, isVouchers);                       // Voc Type label
            // The voucher-type drop-down also needs a nonzero tmpVchType, so with tmpVchType 0 it
            // stays off even in voucher mode.
            setOptionVisibility(257, isVouchers && dto.tmpVchType != 0); // Voc Type dropdown

            // Period (From-To) and Company Code — only for Vouchers
            setOptionVisibility(104, isVouchers);                       // Period From-To
            setOptionVisibility(106, isVouchers);                       // Company Code

            // Branch is only relevant for Vouchers — hide for Masters
            setOptionVisibility(128, isVouchers);                       // Branch

            // CA-2 label changes based on mode
            string modeWord = isVouchers ? "Vouchers" : "Masters";

            var opt701 = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 701);
            if (opt701 != null)
            {
                opt701.Label = isVouchers
                    ? "Show Voucher Approval Report for"
                    : "Show Master Approval Report for";

                opt701.DropdownItems = new System.Collections.Generic.List<string>
                {
                    "To Be Approved",
                    "Approved " + modeWord,
                    "Rejected " + modeWord + " for User",
                    "Rejected " + modeWord + " by User"
                };

                opt701.DropdownItemValues = new System.Collections.Generic.List<int> { 1, 2, 3, 4 };

                // Reselects the current CA-2 choice in the new list by its value. For example,
                // CustomAction2Value 3 gives index 2, so in master mode StringValue becomes
                // "Rejected Masters for User". A value outside 1 to 4, such as 0, gives -1 and
                // leaves StringValue unchanged.
                int indexFinder = opt701.DropdownItemValues.IndexOf(dto.CustomAction2Value);
                if (indexFinder >= 0 && indexFinder < opt701.DropdownItems.Count)
                    opt701.StringValue = opt701.DropdownItems[indexFinder];
            }

            dto.StrCustomAction2 = isVouchers ? "Show Voucher Approval Report for" : "Show Master Approval Report for";
            // The DTO gets its own lists, built with the same texts and values as control 701, so
            // the CA-2 data is present in RepOpt even when control 701 was not found.
            dto.CustomAction2Items = new System.Collections.Generic.List<string>
            {
                "To Be Approved",
                "Approved " + modeWord,
                "Rejected " + modeWord + " for User",
                "Rejected " + modeWord + " by User"
            };
            dto.CustomAction2Values = new System.Collections.Generic.List<int> { 1, 2, 3, 4 };
            
            // Check if user is super user to show "All Users" option
            bool isSuperUser = Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false;
            setOptionVisibility(278, isSuperUser);
            
            // If not super user, set default user to current user
            if (!isSuperUser)
            {
                dto.UserName = Domain.Users.Core.UserSession.userContext?.profile?.userName ?? "";
            }

            // Now refresh the UI state for the current CA-2 selection
            handleApprovalCA2Change(dto.CustomAction2Value);
        }

        /// <summary>
        /// Maps the CA-2 choice to Int2 (1→2, 2→1, 3→4, 4→5); any other value leaves Int2 as it
        /// was. It then sets Bool2 and the voucher-only options 1, 2, 4 and 5 from the mode in
        /// Int1, which handleApprovalCA1Change writes before calling here.
        /// </summary>
        private void handleApprovalCA2Change(int sumChs)
        {
            if (_viewModel?.RepOpt == null) return;
            var dto = _viewModel.RepOpt;

            // Map CA-2 selection to the report's Int2 values
            switch (sumChs)
            {
                case 1: // To Be Approved
                    dto.Int2 = 2;
                    break;
                case 2: // Approved
                    dto.Int2 = 1;
                    break;
                case 3: // Rejected for User
                    dto.Int2 = 4;
                    break;
                case 4: // Rejected by User
                    dto.Int2 = 5;
                    break;
            }

            bool tv = dto.Int1 == 2; // TV=2 vs TM=1
            bool isToBeApproved = (sumChs == 1);

            // Bool2 is true only in voucher mode with a choice other than To Be Approved. For
            // example, Int1 2 with sumChs 3 gives true, while Int1 1 gives false for every choice.
            dto.Bool2 = tv && !isToBeApproved;

            // Voucher-specific options are relevant ONLY in Voucher mode (Int1 == 2)
            // Hide entirely for Master Mode
            if (tv)
            {
                setOptionVisibility(1, isToBeApproved);  // To Be Passed  — only for To Be Approved
                setOptionVisibility(2, isToBeApproved);  // Not To Be Passed — only for To Be Approved
                setOptionVisibility(4, !isToBeApproved); // Post Dated Chqs  — only for non-To-Be-Approved
                setOptionVisibility(5, !isToBeApproved); // Ignored Chqs     — only for non-To-Be-Approved
            }
            else
            {
                setOptionVisibility(1, false);
                setOptionVisibility(2, false);
                setOptionVisibility(4, false);
                setOptionVisibility(5, false);
            }
        }

        /// <summary>
        /// Applies the ledger choice of the account transaction summary: MasterRange becomes 1 (all
        /// ledgers), 2 (ledger group) or 3 (ledger). Only choice 2 turns on option 251, as an
        /// account-group master with rec type 2, and calls updateMasterName1QuaraNex for user
        /// changes. Options 600 and 601 are on for choices 1 and 2 and off for 3. Other values
        /// change nothing.
        /// </summary>
        private void handleAccTranSumMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;
            var opt251 = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            switch (masterChs)
            {
                case 1: // AllLedgers
                    if (opt251 != null)
                    {
                        opt251.IsVisible = false;
                        if (!_isInitialLoad) opt251.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 1;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1    = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    break;

                case 2: // LedgerGroup
                    if (opt251 != null)
                    {
                        opt251.Label      = "Group Name";
                        opt251.MasterType = MasterConstants.AGRP_MAST;
                        opt251.RecType    = 2;
                        if (!_isInitialLoad) opt251.StringValue = "";
                        opt251.IsVisible  = true;
                        if (!_isInitialLoad) updateMasterName1QuaraNex(opt251);
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange    = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1    = 2;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1    = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    break;

                case 3: // Ledger
                    if (opt251 != null)
                    {
                        opt251.IsVisible = false;
                        if (!_isInitialLoad) opt251.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1    = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    break;
            }
        }

        /// <summary>
        /// Switches the salesman-wise report between two report definitions. Choice 1 (Salesman)
        /// uses CSR_BillsRecPay with RepID 209 and turns option 252 on. Choice 2
        /// (Consignee/Consignor) uses CSR_BrokerOutstandingSum with RepID 210 as an external report
        /// and turns 252 off. RepID is written to both RepOpt and the view model so the two agree.
        /// The setOptionVisibility calls mirror each other: options 600, 601, 269, 402, 154, 105,
        /// 104, 407 and 351 are on for 1 and off for 2, and 405 does the opposite.
        /// </summary>
        private void handleSalesmanWiseMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;
            var opt252 = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
            switch (masterChs)
            {
                case 1: // Salesman
                    if (opt252 != null)
                    {
                        opt252.IsVisible = true;
                        if (!_isInitialLoad)
                        {
                            opt252.StringValue = "";
                            // For a user change to Salesman, the second browse box is set to
                            // BROKER_MAST and emptied. Rec type 15 and UpdateBrowse apply only
                            // when _masterName2BrHelp exists. During the initial load the box is
                            // left untouched.
                            if (_masterName2QuaraNex != null)
                            {
                                _masterName2QuaraNex.MasterType = MasterConstants.BROKER_MAST;
                                if (_masterName2BrHelp != null)
                                {
                                    _masterName2BrHelp.RecType = 15;
                                    _masterName2QuaraNex.UpdateBrowse(_masterName2BrHelp, false);
                                }
                                _masterName2QuaraNex.Text = "";
                            }
                        }
                    }


                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.CsrName    = "CSR_BillsRecPay";
                        _viewModel.RepOpt.ProjectName = "BM2LA";
                        _viewModel.RepOpt.ExternalReport = false;
                        _viewModel.RepOpt.RepID      = 209;
                        _viewModel.RepID             = 209;
                        _viewModel.RepOpt.ShowVal    = true;
                        _viewModel.RepOpt.Bool7      = true;
                        // Int2 is 1 here and 2 in the consignee case. Int3 is written only here,
                        // so switching to consignee keeps whatever Int3 held.
                        _viewModel.RepOpt.Int2       = 1;
                        _viewModel.RepOpt.Int3       = 3;
                        _viewModel.RepOpt.IncludeMaster2 = true;
                        _viewModel.RepOpt.lvwAllowSorting = true;
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = false;
                        _viewModel.RepOpt.BlockInvVchInReportForCustomColumn   = false;
                        _viewModel.RepOpt.BlockAccVchInReportForCustomColumn   = false;
                    }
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
                    break;

                case 2: // Consignee/Consignor
                    if (opt252 != null)
                    {
                        opt252.IsVisible = false;
                        if (!_isInitialLoad) opt252.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.CsrName        = "CSR_BrokerOutstandingSum";
                        _viewModel.RepOpt.ProjectName    = "BMBR1";
                        _viewModel.RepOpt.ExternalReport = true;
                        _viewModel.RepOpt.DLLName        = "BMBR1";
                        _viewModel.RepOpt.RepID          = 210;
                        _viewModel.RepID                 = 210;
                        _viewModel.RepOpt.ShowVal        = false;
                        _viewModel.RepOpt.Bool7          = true;
                        _viewModel.RepOpt.Int2           = 2;
                        _viewModel.RepOpt.IncludeMaster2 = false;
                        _viewModel.RepOpt.lvwAllowSorting = true;
                        // The consignee report sets all three custom-column block flags to true,
                        // where the salesman case sets them to false.
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockInvVchInReportForCustomColumn   = true;
                        _viewModel.RepOpt.BlockAccVchInReportForCustomColumn   = true;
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
                    break;
            }
        }
        #endregion
    }
}
