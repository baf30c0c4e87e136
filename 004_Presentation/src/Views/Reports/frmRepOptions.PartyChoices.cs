/*
 * Handlers on the report-options control that react when a report's master choice (an integer)
 * changes, for several report families. Each one finds the control with OptionId 251 in the view
 * model's OptionControls and, for the chosen value, sets that control's label, master type, record
 * type and visibility. It copies the same values into RepOpt and shows or hides other options by
 * id through setOptionVisibility. The shared _isInitialLoad flag decides whether the current
 * selection is kept or cleared, so a selection restored during load is not wiped. The
 * profitability handler ends by calling applyItemwiseModeVisibility, which uses
 * setItemScopeDropdown and can overwrite the report id and cursor name chosen in the switch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Controller.DTOs;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : System.Windows.Controls.UserControl
    {
        #region Master Choice Handlers

        // Sub: handlePartyCashSummaryMasterChsChange()
        private void handlePartyCashSummaryMasterChsChange(int masterChs)
        {
            // Returns without changes when the view model is absent. A missing RepOpt does not
            // stop it, because each branch checks the control and RepOpt for null separately.
            if (_repOptionsVM == null)
            {
                return;
            }

            // The control with OptionId 251 is looked up again on each call. If OptionControls is
            // null or has no such entry, masterCtrl is null and only RepOpt is updated.
            RepOptionControlInfo masterCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            RepOptionsDTO repOpt = _repOptionsVM.RepOpt;

            // Only 1, 2 and 3 are handled. There is no default branch, so any other value leaves
            // both the control and RepOpt untouched.
            switch (masterChs)
            {
                case 1:
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Account";
                        masterCtrl.MasterType = MasterConstants.ACC_MAST;
                        masterCtrl.RecType = 1;
                        // While _isInitialLoad is set, the existing text is kept, so a saved
                        // selection survives the type change. Otherwise the text is emptied before
                        // updateMasterName1QuaraNex runs, so that call gets a control that already
                        // has the new label, master type and record type.
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        // MasterRange and AccRange are both set to the choice number, so for
                        // choice 1 both become 1. tmpMasterType1 and tmpRecType1 repeat the values
                        // just put on the control, so RepOpt and the control agree.
                        repOpt.MasterRange = 1;
                        repOpt.AccRange = 1;
                        repOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        repOpt.tmpRecType1 = 1;
                        if (!_isInitialLoad)
                        {
                            // The name is cleared and the code zeroed together, so RepOpt does not
                            // keep a code that belongs to the previous master type.
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;

                // Mirrors choice 1 with the group master, so MasterRange, AccRange and tmpRecType1
                // all become 2.
                case 2:
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Group";
                        masterCtrl.MasterType = MasterConstants.AGRP_MAST;
                        masterCtrl.RecType = 2;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 2;
                        repOpt.AccRange = 2;
                        repOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        repOpt.tmpRecType1 = 2;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;

                case 3:
                    if (masterCtrl != null)
                    {
                        // Choice 3 hides the selector and leaves its master type and record type
                        // as they were. updateMasterName1QuaraNex is not called for this choice.
                        masterCtrl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 3;
                        repOpt.AccRange = 3;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;
            }
        }

        // Sub: handleProfitabilityMasterChsChange()
        private void handleProfitabilityMasterChsChange(int masterChs)
        {
            // Unlike the cash-summary handler, this one needs RepOpt, because every branch writes
            // to it without a null check.
            if (_repOptionsVM?.RepOpt == null)
            {
                return;
            }

            RepOptionsDTO repOpt = _repOptionsVM.RepOpt;
            // The item-wise mode depends on the original report id, not the current RepID, because
            // the branches below and applyItemwiseModeVisibility rewrite RepID. For example, RepID
            // may become 1836 while tmpOrgRepID stays 1837.
            bool isItemwise = (repOpt.tmpOrgRepID == 1837);
            RepOptionControlInfo masterCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Option 252 is shown only when the item-wise mode and IncludeMaster2 are both true.
            // This is decided before the switch and does not depend on masterChs.
            setOptionVisibility(252, isItemwise && repOpt.IncludeMaster2);

            switch (masterChs)
            {
                // Choice 1 picks values by mode. Item-wise gives report id 1837, master type 6 and
                // record type 3; otherwise the values are 1827, 2 and 104. They are written to
                // RepOpt first and then copied to the control, so the two stay equal.
                case 1:
                    repOpt.MasterRange = 1;
                    repOpt.CsrName = "CSR_BillwiseProfit";
                    repOpt.RepID = isItemwise ? 1837 : 1827;
                    repOpt.strMasterName1 = isItemwise ? "Specify the Item Name" : "Select Account";
                    repOpt.tmpMasterType1 = isItemwise ? 6 : 2;
                    repOpt.tmpRecType1 = isItemwise ? 3 : 104;
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = repOpt.strMasterName1;
                        masterCtrl.MasterType = repOpt.tmpMasterType1;
                        masterCtrl.RecType = repOpt.tmpRecType1;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }
                    }

                    // The stored name and code are cleared even when masterCtrl is null, as long
                    // as this is not the initial load.
                    if (!_isInitialLoad)
                    {
                        repOpt.MasterName1 = "";
                        repOpt.tmpMasterCode1 = 0;
                    }

                    // For choice 1, option 400 is shown and options 268 and 269 are hidden. Choice
                    // 2 hides 400 and shows 268 or 269 depending on the mode.
                    setOptionVisibility(400, true);
                    setOptionVisibility(268, false);
                    setOptionVisibility(269, false);
                    break;

                // Choice 2 uses the summary cursor name. In item-wise mode the report id stays
                // 1837 with master type 5 and record type 4. Otherwise it becomes 1839 with master
                // type 1 and record type 205.
                case 2:
                    repOpt.MasterRange = 2;
                    repOpt.CsrName = "CSR_BillwiseProfitSum";
                    repOpt.RepID = isItemwise ? 1837 : 1839;
                    repOpt.strMasterName1 = isItemwise ? "Specify the Group Name" : "Select Account Group";
                    repOpt.tmpMasterType1 = isItemwise ? 5 : 1;
                    repOpt.tmpRecType1 = isItemwise ? 4 : 205;
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = repOpt.strMasterName1;
                        masterCtrl.MasterType = repOpt.tmpMasterType1;
                        masterCtrl.RecType = repOpt.tmpRecType1;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }
                    }

                    if (!_isInitialLoad)
                    {
                        repOpt.MasterName1 = "";
                        repOpt.tmpMasterCode1 = 0;
                    }

                    setOptionVisibility(400, false);
                    setOptionVisibility(268, isItemwise);
                    setOptionVisibility(269, !isItemwise);
                    break;

                // Every value other than 1 and 2, not only 3, lands here: MasterRange becomes 3
                // and the selector is hidden. The master type and record type on RepOpt and the
                // control are left unchanged, and option 269 is shown in both modes, unlike in
                // choice 2.
                default:
                    repOpt.MasterRange = 3;
                    repOpt.CsrName = "CSR_BillwiseProfitSum";
                    repOpt.RepID = isItemwise ? 1837 : 1839;
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }
                    }

                    if (!_isInitialLoad)
                    {
                        repOpt.MasterName1 = "";
                        repOpt.tmpMasterCode1 = 0;
                    }

                    setOptionVisibility(400, false);
                    setOptionVisibility(268, isItemwise);
                    setOptionVisibility(269, true);
                    break;
            }

            // Value 3 reaches the default branch, which hides the master control, so quaranex is
            // skipped for it. Any other value that reaches default still triggers the call.
            if ((!_isInitialLoad && masterChs != 3 && masterCtrl != null))
            {
                updateMasterName1QuaraNex(masterCtrl);
            }

            // Runs last so that, for report 1837, its own CsrName, RepID and option visibility
            // overwrite what the switch set above.
            applyItemwiseModeVisibility();
        }

        // Sub: handleCreditLimitMasterChsChange()
        private void handleCreditLimitMasterChsChange(int masterChs)
        {
            // Returns early when RepOpt is missing, because every branch writes to it directly.
            if (_repOptionsVM?.RepOpt == null)
            {
                return;
            }

            RepOptionsDTO repOpt = _repOptionsVM.RepOpt;
            RepOptionControlInfo masterCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // The raw choice is copied to Int3 before the switch, so a value that falls to the
            // default branch is still stored there exactly as given.
            repOpt.Int3 = masterChs;
            switch (masterChs)
            {
                // Choice 2 works by account group. tmpMasterType stays the account master, while
                // tmpMasterType1 and the selector use the group master with record type 206.
                // Options 3 and 269 are shown, 253 is hidden, and
                // BlockAccMastInReportForCustomColumn is cleared.
                case 2:
                    repOpt.tmpMasterType = MasterConstants.ACC_MAST;
                    repOpt.MasterRange = 2;
                    repOpt.strMasterName1 = "Account Group";
                    repOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                    repOpt.tmpRecType1 = 206;
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = repOpt.strMasterName1;
                        masterCtrl.MasterType = repOpt.tmpMasterType1;
                        masterCtrl.RecType = repOpt.tmpRecType1;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }
                    }

                    if (!_isInitialLoad)
                    {
                        repOpt.MasterName1 = "";
                        repOpt.tmpMasterCode1 = 0;
                    }

                    setOptionVisibility(3, true);
                    setOptionVisibility(253, false);
                    setOptionVisibility(269, true);
                    repOpt.BlockAccMastInReportForCustomColumn = false;
                    break;

                // Choice 3 hides the selector and, unlike choice 2, clears the control text,
                // MasterName1 and tmpMasterCode1 even during initial load. It is the only branch
                // that puts the group master in tmpMasterType, shows option 253, hides options 3
                // and 269, and sets BlockAccMastInReportForCustomColumn.
                case 3:
                    repOpt.tmpMasterType = MasterConstants.AGRP_MAST;
                    repOpt.MasterRange = 3;
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = false;
                        masterCtrl.StringValue = "";
                    }

                    repOpt.MasterName1 = "";
                    repOpt.tmpMasterCode1 = 0;
                    setOptionVisibility(3, false);
                    setOptionVisibility(253, true);
                    setOptionVisibility(269, false);
                    repOpt.BlockAccMastInReportForCustomColumn = true;
                    break;

                // Every other value, including 1, also sets MasterRange to 3 and clears the
                // selection unconditionally. It keeps the account master in tmpMasterType and sets
                // option visibility the same way as choice 2.
                default:
                    repOpt.tmpMasterType = MasterConstants.ACC_MAST;
                    repOpt.MasterRange = 3;
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = false;
                        masterCtrl.StringValue = "";
                    }

                    repOpt.MasterName1 = "";
                    repOpt.tmpMasterCode1 = 0;
                    setOptionVisibility(3, true);
                    setOptionVisibility(253, false);
                    setOptionVisibility(269, true);
                    repOpt.BlockAccMastInReportForCustomColumn = false;
                    break;
            }

            // Quaranex is refreshed only for the group choice, because the other branches hide
            // the master control.
            if ((!_isInitialLoad && masterChs == 2 && masterCtrl != null))
            {
                updateMasterName1QuaraNex(masterCtrl);
            }
        }

        // Sub: applyItemwiseModeVisibility()
        private void applyItemwiseModeVisibility()
        {
            // Exits when there is no RepOpt, and again below when the original report id is not
            // 1837, so other reports keep whatever the caller set.
            if (_repOptionsVM?.RepOpt == null)
            {
                return;
            }

            RepOptionsDTO repOpt = _repOptionsVM.RepOpt;
            if ((repOpt.tmpOrgRepID != 1837))
            {
                return;
            }

            // Each of the three controls may be null. The dropdown helper and the label writes
            // below check for that before using them.
            ObservableCollection<RepOptionControlInfo> controls = _repOptionsVM.OptionControls;
            RepOptionControlInfo scopeCtrl = controls?.FirstOrDefault(c => c.OptionId == 700);
            RepOptionControlInfo showQtyCtrl = controls?.FirstOrDefault(c => c.OptionId == 400);
            RepOptionControlInfo excludeCtrl = controls?.FirstOrDefault(c => c.OptionId == 401);

            // When CustomAction2Value is 2, the scope list is cut to two entries with values 3 and
            // 2. CsrName and RepID become CSR_ItemWiseGP and 1836, replacing the 1837 that the
            // profitability handler had just set.
            if ((repOpt.CustomAction2Value == 2))
            {
                setItemScopeDropdown(scopeCtrl, new List<string> { "All Items", "Group of Items" }, new List<int> { 3, 2 });
                repOpt.CsrName = "CSR_ItemWiseGP";
                repOpt.RepID = 1836;
                // The same captions go into strBool1 and strBool2 and onto the labels of options
                // 400 and 401, so RepOpt and the visible controls match.
                repOpt.strBool1 = "Show Qty. also ?";
                repOpt.strBool2 = "Exclude items for 'Non Maintaining of Stock' ?";
                if (showQtyCtrl != null)
                {
                    showQtyCtrl.Label = "Show Qty. also ?";
                }

                if (excludeCtrl != null)
                {
                    excludeCtrl.Label = "Exclude items for 'Non Maintaining of Stock' ?";
                }

                setOptionVisibility(400, true);
                setOptionVisibility(401, true);
                setOptionVisibility(269, false);
                setOptionVisibility(116, false);
                setOptionVisibility(295, false);
                setOptionVisibility(614, false);
                // Returning here stops the code below from reversing the visibility just set. In
                // this mode option 269 is hidden, while the other mode leaves 269 as the caller
                // set it.
                return;
            }

            // In any other mode, the full three-entry scope list comes back with values 1, 2 and
            // 3, and options 116, 295 and 614 are shown. CsrName and RepID are left as the
            // profitability handler set them.
            setItemScopeDropdown(scopeCtrl, new List<string> { "One Item", "Group of Items", "All Items" }, new List<int> { 1, 2, 3 });
            setOptionVisibility(400, false);
            setOptionVisibility(401, false);
            setOptionVisibility(116, true);
            setOptionVisibility(295, true);
            setOptionVisibility(614, true);
        }

        // Sub: setItemScopeDropdown()
        private void setItemScopeDropdown(RepOptionControlInfo ca1Ctrl, List<string> items, List<int> values)
        {
            // Needs RepOpt because the item and value lists are stored there first. Without it,
            // the control is not touched either.
            RepOptionsDTO repOpt = _repOptionsVM?.RepOpt;
            if (repOpt == null)
            {
                return;
            }

            // New list copies are stored, so later changes to the caller's lists do not reach
            // RepOpt or the control. items and values are read as parallel lists: the label at an
            // index goes with the value at the same index.
            repOpt.CustomAction1Items = new List<string>(items);
            repOpt.CustomAction1Values = new List<int>(values);
            // A current value that is not among the new values is reset to 3. For example,
            // switching to {3, 2} while CustomAction1Value is 1 makes it 3.
            if (!values.Contains(repOpt.CustomAction1Value))
            {
                repOpt.CustomAction1Value = 3;
            }

            if (ca1Ctrl != null)
            {
                ca1Ctrl.DropdownItems = new List<string>(items);
                ca1Ctrl.DropdownItemValues = new List<int>(values);
                // The control shows the label at the value's index. With items {"All Items",
                // "Group of Items"} and values {3, 2}, value 3 gives index 0 and the text "All
                // Items". If the value is still not found, the last label is shown.
                int selectedIndex = values.IndexOf(repOpt.CustomAction1Value);
                ca1Ctrl.IntValue = repOpt.CustomAction1Value;
                ca1Ctrl.StringValue = selectedIndex >= 0 ? items[selectedIndex] : items[items.Count - 1];
            }
        }

        // Sub: handleBillsRecPayMasterChsChange()
        private void handleBillsRecPayMasterChsChange(int masterChs, RepOptionControlInfo customAction2Control)
        {
            // Returns when the view model is absent. A null RepOpt does not stop it, because each
            // write to RepOpt inside the branches is guarded.
            if (_repOptionsVM == null)
            {
                return;
            }

            RepOptionControlInfo masterCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            RepOptionsDTO repOpt = _repOptionsVM.RepOpt;
            // The company setting picks the record type. Choice 1 uses 104 when
            // BillByBillForAllAcc is true and 111 when it is false; choice 2 uses 205 or 204.
            bool billByBillForAll = Controller.Constants.CompSettings.BillByBillForAllAcc;

            switch (masterChs)
            {
                case 1:
                    // Choice 1 hides the custom-action-2 control passed in by the caller; choices
                    // 2 and 3 show it.
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = false;
                    }

                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Account";
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }

                        masterCtrl.MasterType = MasterConstants.ACC_MAST;
                        masterCtrl.RecType = billByBillForAll ? 104 : 111;
                        // updateMasterName1QuaraNex is called only after the master type and
                        // record type are set, so it gets the updated control even though the text
                        // was cleared earlier.
                        if (!_isInitialLoad)
                        {
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 1;
                        repOpt.ShowVal = false;
                        repOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        repOpt.tmpRecType1 = billByBillForAll ? 104 : 111;
                        // Choice 1 sets Bool7 and Bool1. The group and all choices clear them, and
                        // also Bool2 and Bool6.
                        repOpt.Bool7 = true;
                        repOpt.Bool1 = true;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    setOptionVisibility(292, false);
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    setOptionVisibility(269, false);
                    setOptionVisibility(407, false);
                    setOptionVisibility(141, false);
                    setOptionVisibility(139, false);
                    setOptionVisibility(165, false);
                    setOptionVisibility(400, true);
                    setOptionVisibility(401, true);
                    setOptionVisibility(405, true);
                    setOptionVisibility(124, false);
                    setOptionVisibility(260, false);
                    break;

                case 2:
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }

                    if (masterCtrl != null)
                    {
                        // For the group choice the selector is forced to a browse field rather
                        // than a dropdown. The other choices leave ShowAsDropdown and
                        // HasBrowseButton as they were.
                        masterCtrl.ShowAsDropdown = false;
                        masterCtrl.HasBrowseButton = true;
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Group";
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }

                        masterCtrl.MasterType = MasterConstants.AGRP_MAST;
                        masterCtrl.RecType = billByBillForAll ? 205 : 204;
                        if (!_isInitialLoad)
                        {
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 2;
                        repOpt.ShowVal = true;
                        repOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        repOpt.tmpRecType1 = billByBillForAll ? 205 : 204;
                        repOpt.Bool7 = false;
                        repOpt.Bool1 = false;
                        repOpt.Bool2 = false;
                        repOpt.Bool6 = false;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    setOptionVisibility(292, true);
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    setOptionVisibility(269, true);
                    setOptionVisibility(407, true);
                    setOptionVisibility(141, true);
                    setOptionVisibility(139, true);
                    setOptionVisibility(165, true);
                    setOptionVisibility(400, false);
                    setOptionVisibility(401, false);
                    setOptionVisibility(405, false);
                    setOptionVisibility(124, true);
                    // Option 260 follows the current BoolValue of option 124, so it appears only
                    // when that option is ticked. A missing option 124 counts as false.
                    RepOptionControlInfo groupDetailCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 124);
                    setOptionVisibility(260, groupDetailCtrl?.BoolValue ?? false);
                    break;

                case 3:
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }

                    if (masterCtrl != null)
                    {
                        // Choice 3 hides the selector without changing its master type or record
                        // type, and sets the same option visibility as choice 2.
                        masterCtrl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 3;
                        repOpt.ShowVal = true;
                        repOpt.Bool7 = false;
                        repOpt.Bool1 = false;
                        repOpt.Bool2 = false;
                        repOpt.Bool6 = false;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    setOptionVisibility(292, true);
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    setOptionVisibility(269, true);
                    setOptionVisibility(407, true);
                    setOptionVisibility(141, true);
                    setOptionVisibility(139, true);
                    setOptionVisibility(165, true);
                    setOptionVisibility(400, false);
                    setOptionVisibility(401, false);
                    setOptionVisibility(405, false);
                    setOptionVisibility(124, true);
                    RepOptionControlInfo allDetailCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 124);
                    setOptionVisibility(260, allDetailCtrl?.BoolValue ?? false);
                    break;
            }

            // Option 269 is shown after the switch for every value, including choice 1 and values
            // outside 1 to 3, so it ends up visible whatever the branches set.
            setOptionVisibility(269, true);

            // A missing RepOpt counts as CustomAction2Value 1, which keeps both of the modes below
            // off.
            int customAction2Value = _repOptionsVM.RepOpt?.CustomAction2Value ?? 1;
            // Option 351 is hidden only for choice 3 with CustomAction2Value 2. Choice 2 with
            // value 2 still shows it.
            bool hideForAllSummary = (masterChs == 3 && customAction2Value == 2);
            setOptionVisibility(351, !hideForAllSummary);

            // Entry-status mode applies to any choice other than 1 when CustomAction2Value is 2.
            // It hides options 402, 407, 154, 105 and 104. For example, choice 2 with value 2
            // hides 407 even though case 2 just showed it.
            bool entryStatusMode = (masterChs != 1 && customAction2Value == 2);
            updateEntryStatusDropdown(entryStatusMode);
            setOptionVisibility(402, !entryStatusMode);
            setOptionVisibility(407, !entryStatusMode);
            setOptionVisibility(154, !entryStatusMode);
            setOptionVisibility(105, !entryStatusMode);
            setOptionVisibility(104, !entryStatusMode);

            repOpt = _repOptionsVM.RepOpt;
            // Only reports whose original id is 206 or 207 are switched here. Choice 1 gives
            // CSR_OnAccEntries with RepID 206; every other value, including 3, gives the summary
            // cursor with RepID 207.
            if (repOpt != null && (repOpt.tmpOrgRepID == 206 || repOpt.tmpOrgRepID == 207))
            {
                if ((masterChs == 1))
                {
                    repOpt.CsrName = "CSR_OnAccEntries";
                    repOpt.RepID = 206;
                }
                else
                {
                    repOpt.CsrName = "CSR_OnAccEntriesSum";
                    repOpt.RepID = 207;
                }
            }
        }

        // Sub: handleMSMEAuditInfoMasterChsChange()
        private void handleMSMEAuditInfoMasterChsChange(int masterChs)
        {
            // Returns when the view model is absent. Each branch checks the control and RepOpt for
            // null separately.
            if (_repOptionsVM == null)
            {
                return;
            }

            RepOptionControlInfo masterCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            RepOptionsDTO repOpt = _repOptionsVM.RepOpt;
            // Record types here differ from the bills handler. With BillByBillForAllAcc true,
            // account choices use 1 and group choices 2; when it is false, they use 111 and 204.
            bool billByBillForAll = Controller.Constants.CompSettings.BillByBillForAllAcc;

            // Values outside 1 to 5 leave everything unchanged, because there is no default branch
            // and no code after the switch.
            switch (masterChs)
            {
                case 1:
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Account";
                        masterCtrl.MasterType = MasterConstants.ACC_MAST;
                        masterCtrl.RecType = billByBillForAll ? 1 : 111;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 1;
                        repOpt.ShowVal = false;
                        repOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        repOpt.tmpRecType1 = billByBillForAll ? 1 : 111;
                        repOpt.Bool7 = true;
                        repOpt.Bool1 = true;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    // Only choice 1 shows options 400 and 401 and hides 292, 269 and 139. Choices
                    // 2 to 5 all do the reverse.
                    setOptionVisibility(292, false);
                    setOptionVisibility(269, false);
                    setOptionVisibility(139, false);
                    setOptionVisibility(400, true);
                    setOptionVisibility(401, true);
                    break;

                case 2:
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Group";
                        masterCtrl.MasterType = MasterConstants.AGRP_MAST;
                        masterCtrl.RecType = billByBillForAll ? 2 : 204;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 2;
                        repOpt.ShowVal = true;
                        repOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        repOpt.tmpRecType1 = billByBillForAll ? 2 : 204;
                        repOpt.Bool7 = false;
                        repOpt.Bool1 = false;
                        repOpt.Bool2 = false;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    setOptionVisibility(292, true);
                    setOptionVisibility(269, true);
                    setOptionVisibility(139, true);
                    setOptionVisibility(400, false);
                    setOptionVisibility(401, false);
                    break;

                case 3:
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 3;
                        repOpt.ShowVal = true;
                        repOpt.Bool7 = false;
                        repOpt.Bool1 = false;
                        repOpt.Bool2 = false;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    setOptionVisibility(292, true);
                    setOptionVisibility(269, true);
                    setOptionVisibility(139, true);
                    setOptionVisibility(400, false);
                    setOptionVisibility(401, false);
                    break;

                // Choice 4 uses the same account master and record type as choice 1. For RepOpt
                // flags and option visibility it behaves like the group choices: ShowVal is true,
                // Bool7, Bool1 and Bool2 are false, and MasterRange is 4.
                case 4:
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Account";
                        masterCtrl.MasterType = MasterConstants.ACC_MAST;
                        masterCtrl.RecType = billByBillForAll ? 1 : 111;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 4;
                        repOpt.ShowVal = true;
                        repOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        repOpt.tmpRecType1 = billByBillForAll ? 1 : 111;
                        repOpt.Bool7 = false;
                        repOpt.Bool1 = false;
                        repOpt.Bool2 = false;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    setOptionVisibility(292, true);
                    setOptionVisibility(269, true);
                    setOptionVisibility(139, true);
                    setOptionVisibility(400, false);
                    setOptionVisibility(401, false);
                    break;

                // Choice 5 repeats choice 2's group master, record type, flags and visibility,
                // differing only in MasterRange 5.
                case 5:
                    if (masterCtrl != null)
                    {
                        masterCtrl.IsVisible = true;
                        masterCtrl.Label = "Select Group";
                        masterCtrl.MasterType = MasterConstants.AGRP_MAST;
                        masterCtrl.RecType = billByBillForAll ? 2 : 204;
                        if (!_isInitialLoad)
                        {
                            masterCtrl.StringValue = "";
                            updateMasterName1QuaraNex(masterCtrl);
                        }
                    }

                    if (repOpt != null)
                    {
                        repOpt.MasterRange = 5;
                        repOpt.ShowVal = true;
                        repOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        repOpt.tmpRecType1 = billByBillForAll ? 2 : 204;
                        repOpt.Bool7 = false;
                        repOpt.Bool1 = false;
                        repOpt.Bool2 = false;
                        if (!_isInitialLoad)
                        {
                            repOpt.MasterName1 = "";
                            repOpt.tmpMasterCode1 = 0;
                        }
                    }

                    setOptionVisibility(292, true);
                    setOptionVisibility(269, true);
                    setOptionVisibility(139, true);
                    setOptionVisibility(400, false);
                    setOptionVisibility(401, false);
                    break;
            }
        }

        #endregion
    }
}
