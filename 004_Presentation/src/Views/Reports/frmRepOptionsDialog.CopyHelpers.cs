/*
 * Checks report options before they are used and copies values from the option controls into a
 * report options DTO. It also handles the dialog's input and browse events.
 * copyValueUsingReflection finds the DTO property named by each control and picks a conversion by
 * control type. Dropdowns go through setDropdownValue, which turns the shown text into an int
 * code. The validators return a bool and give a message through an out parameter.
 * MasterQuaraNex_Loaded wires each master-name box to its popup list. It keeps the boxes for
 * option ids 251, 252 and 563 in form fields, so other code in the class can reach them later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.ViewModels.Reports;
using Presentation.ViewModels;
using Controller.DTOs;
using Presentation.Services;
using Microsoft.VisualBasic;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        /// <summary>
        /// Returns true, meaning the check passed, whenever there is nothing to check against. That
        /// is the case for a null DTO, for a branch code that stays zero after falling back to the
        /// current user's branch, and for a branch with no MC codes. Otherwise only the first MC
        /// reference found is tested, in this order: the direct MC when MCRange is 1, then master
        /// slots 1 to 6 whose type is MC_MAST. For example, if slot 1 holds an MC in the branch and
        /// slot 3 holds one that is not, the method still returns true.
        /// </summary>
        private bool validateSelectedMCBelongsToBranch(Controller.DTOs.RepOptionsDTO repOpt, out string errMsg)
        {
            errMsg = "";
            if (repOpt == null) return true;
            long effectiveBranchCode = repOpt.tmpBranchCode;
            if (effectiveBranchCode == 0)
                effectiveBranchCode = Controller.Helpers.MasterHelper.getBranchCodeForCurUser();
            if (effectiveBranchCode == 0) return true;
            // A HashSet gives constant-time lookups for the Contains checks below, and it
            // collapses any duplicate codes.
            var branchMCCodes = new HashSet<long>(Controller.Helpers.MasterHelper.getMCCodesForBranch(effectiveBranchCode));
            if (branchMCCodes.Count == 0) return true;

            // tmpMCCode only counts when MCRange is 1. With any other range, control falls through
            // to the master slots.
            if (repOpt.tmpMCCode != 0 && repOpt.MCRange == 1)
            {
                if (!branchMCCodes.Contains(repOpt.tmpMCCode))
                {
                    errMsg = "Selected MC does not belong to the selected branch.";
                    return false;
                }
                return true;
            }
            if (repOpt.tmpMasterCode1 != 0 && repOpt.tmpMasterType1 == MasterConstants.MC_MAST)
            {
                if (!branchMCCodes.Contains(repOpt.tmpMasterCode1))
                {
                    errMsg = "Selected MC does not belong to the selected branch.";
                    return false;
                }
                return true;
            }
            if (repOpt.tmpMasterCode2 != 0 && repOpt.tmpMasterType2 == MasterConstants.MC_MAST)
            {
                if (!branchMCCodes.Contains(repOpt.tmpMasterCode2))
                {
                    errMsg = "Selected MC does not belong to the selected branch.";
                    return false;
                }
                return true;
            }
            if (repOpt.tmpMasterCode3 != 0 && repOpt.tmpMasterType3 == MasterConstants.MC_MAST)
            {
                if (!branchMCCodes.Contains(repOpt.tmpMasterCode3))
                {
                    errMsg = "Selected MC does not belong to the selected branch.";
                    return false;
                }
                return true;
            }
            if (repOpt.tmpMasterCode4 != 0 && repOpt.tmpMasterType4 == MasterConstants.MC_MAST)
            {
                if (!branchMCCodes.Contains(repOpt.tmpMasterCode4))
                {
                    errMsg = "Selected MC does not belong to the selected branch.";
                    return false;
                }
                return true;
            }
            if (repOpt.tmpMasterCode5 != 0 && repOpt.tmpMasterType5 == MasterConstants.MC_MAST)
            {
                if (!branchMCCodes.Contains(repOpt.tmpMasterCode5))
                {
                    errMsg = "Selected MC does not belong to the selected branch.";
                    return false;
                }
                return true;
            }
            if (repOpt.tmpMasterCode6 != 0 && repOpt.tmpMasterType6 == MasterConstants.MC_MAST)
            {
                if (!branchMCCodes.Contains(repOpt.tmpMasterCode6))
                {
                    errMsg = "Selected MC does not belong to the selected branch.";
                    return false;
                }
                return true;
            }
            return true;
        } // validateSelectedMCBelongsToBranch

        /// <summary>
        /// A null date and a default (MinValue) date both give the same "Invalid" message. A real
        /// date must then fall within the financial year that starts in GlobalVars.curFy.
        /// </summary>
        private bool validateDateInCurrentFY(DateTime? date, string fieldName, out string errMsg)
        {
            errMsg = "";

            if (!date.HasValue)
            {
                errMsg = "Invalid " + fieldName + ".";
                return false;
            }

            // Check if date is valid (not default DateTime)
            if (date.Value == DateTime.MinValue)
            {
                errMsg = "Invalid " + fieldName + ".";
                return false;
            }

            // Check date is within current financial year
            // Financial year runs from April 1 to March 31
            DateTime fyStart = new DateTime(Controller.Constants.GlobalVars.curFy, 4, 1);
            DateTime fyEnd = new DateTime(Controller.Constants.GlobalVars.curFy + 1, 3, 31);

            if (date.Value < fyStart || date.Value > fyEnd)
            {
                errMsg = fieldName + " is out of range in current financial year.";
                return false;
            }

            return true;
        } // validateDateInCurrentFY

        /// <summary>
        /// Only blankness is checked: whitespace-only counts as blank and fails only when
        /// isRequired is set. Any non-blank name passes whatever masterType is.
        /// </summary>
        private bool validateMasterName(string masterName, int masterType, bool isRequired, string fieldName, out string errMsg)
        {
            errMsg = "";

            if (string.IsNullOrWhiteSpace(masterName))
            {
                if (isRequired)
                {
                    errMsg = "Invalid " + fieldName + ".";
                    return false;
                }
                return true; // Empty and not required is valid
            }

            return true;
        } // validateMasterName

        /// <summary>
        /// Linear scan of the view model's option controls. It returns false, rather than throwing,
        /// when the view model or its list is null.
        /// </summary>
        private bool optionExists(int optionId)
        {
            if (_viewModel?.OptionControls == null)
                return false;

            foreach (var control in _viewModel.OptionControls)
            {
                if (control.OptionId == optionId)
                    return true;
            }
            return false;
        } // optionExists

        /// <summary>
        /// Matches the control to a DTO property by its exact PropertyName through GetProperty. A
        /// missing name or an unknown property is skipped without error, so the DTO keeps its
        /// current value.
        /// </summary>
        private void copyValueUsingReflection(RepOptionControlInfo control, RepOptionsDTO repOpt)
        {
            if (string.IsNullOrEmpty(control.PropertyName))
                return;
            
            var propInfo = repOpt.GetType().GetProperty(control.PropertyName);
            if (propInfo == null)
                return;
            
            try
            {
                switch (control.ControlType)
                {
                    case RepOptionControlType.Date:
                        // An empty date leaves the DTO's existing date untouched instead of
                        // clearing it.
                        if (control.DateValue.HasValue)
                            propInfo.SetValue(repOpt, control.DateValue.Value);
                        break;
                    
                    case RepOptionControlType.Text:
                    case RepOptionControlType.Choice:
                    case RepOptionControlType.MasterBrowse:
                        // Null text is stored as an empty string, so string properties never
                        // receive null from here.
                        propInfo.SetValue(repOpt, control.StringValue ?? "");
                        break;
                    
                    case RepOptionControlType.Numeric:
                        // The numeric value is chosen to match the property's type. A property of
                        // any other type, such as decimal, is left unchanged.
                        if (propInfo.PropertyType == typeof(int))
                            propInfo.SetValue(repOpt, control.IntValue);
                        else if (propInfo.PropertyType == typeof(double))
                            propInfo.SetValue(repOpt, control.DoubleValue);
                        else if (propInfo.PropertyType == typeof(long))
                            propInfo.SetValue(repOpt, control.LongValue);
                        break;
                    
                    case RepOptionControlType.Boolean:
                        propInfo.SetValue(repOpt, control.BoolValue);
                        break;
                    
                    case RepOptionControlType.Dropdown:
                        // Handle specific dropdown mappings
                        setDropdownValue(control, propInfo);
                        break;
                }
            }
            catch (Exception)
            {
                // Property might not match expected type, skip
            }
        } // copyValueUsingReflection

        /// <summary>
        /// The converted value is written to _viewModel.RepOpt, the object held by the view model.
        /// Properties that are neither int nor string are ignored.
        /// </summary>
        private void setDropdownValue(RepOptionControlInfo control, System.Reflection.PropertyInfo property)
        {
            if (property.PropertyType == typeof(int))
            {
                // Handle specific dropdown to int conversions
                int value = 0;
                
                switch (control.PropertyName)
                {
                    // Known property names use fixed text-to-number conversions, and any unmatched
                    // text maps to 0 in the first two cases. LedgerType uses getLedgerTypeNo, and
                    // the others call Controller helpers.
                    case "LedgerType":
                        value = getLedgerTypeNo(control.StringValue);
                        break;
                    case "ReconEntriesToBeShown":
                        switch (control.StringValue)
                        {
                            case "Reconciled": value = 1; break;
                            case "UnReconciled": value = 2; break;
                            default: value = 0; break;
                        }
                        break;
                    case "BalancingMode":
                        value = Controller.Helpers.CommonFnc.balancingModeStr2No(control.StringValue);
                        break;
                    case "SummaryType":
                        value = Controller.Helpers.OtherServices.getSummaryTypeStr2Num(control.StringValue);
                        break;
                    case "ReportPeriod":
                        // ReportPeriod stores the zero-based position in the item list. Text not
                        // in the list gives -1 from IndexOf.
                        if (control.DropdownItems != null)
                            value = control.DropdownItems.IndexOf(control.StringValue);
                        break;
                    default:
                        // Other dropdowns use DropdownItemValues as a list parallel to
                        // DropdownItems when it is long enough; otherwise they use the 1-based
                        // position. For example, with items A, B, C and selected B, the result is
                        // 20 if the values are 10, 20, 30, and 2 with no values list. Text not
                        // found gives 0, and so does a null item list.
                        if (control.DropdownItems != null)
                        {
                            int idx = control.DropdownItems.IndexOf(control.StringValue);
                            if (idx >= 0 && control.DropdownItemValues != null && idx < control.DropdownItemValues.Count)
                                value = control.DropdownItemValues[idx];
                            else
                                value = idx >= 0 ? idx + 1 : 0; // 1-based
                        }
                        break;
                }
                
                property.SetValue(_viewModel.RepOpt, value);
            }
            else if (property.PropertyType == typeof(string))
            {
                property.SetValue(_viewModel.RepOpt, control.StringValue ?? "");
            }
        } // setDropdownValue

        /// <summary>
        /// Unrecognised text returns 0, the same code as "Single Account (Auto)", so a missing
        /// selection cannot be told apart from that choice.
        /// </summary>
        private int getLedgerTypeNo(string str)
        {
            switch (str)
            {
                case "Single Account (Auto)": return 0;
                case "All Other Accounts": return 1;
                case "Full Voucher Details": return 2;
                case "Single Account (First)": return 3;
                case "Other Accounts (Auto)": return 4;
                default: return 0;
            }
        }

        /// <summary>
        /// Thin wrapper over the Controller helper that setDropdownValue also calls directly for
        /// SummaryType.
        /// </summary>
        private int getSummaryTypeNo(string str)
        {
            return Controller.Helpers.OtherServices.getSummaryTypeStr2Num(str);
        }

        /// <summary>
        /// Builds the text as it would look after the typed characters are inserted at the caret.
        /// It rejects the keystroke (Handled = true) unless the result is an optional leading
        /// minus, digits and at most one dot. Partial entries such as "-" or "." are accepted so
        /// the user can keep typing, while "1.2.3" or "1-" are blocked.
        /// </summary>
        private void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            var fullText = textBox.Text.Insert(textBox.CaretIndex, e.Text);
            var regex = new Regex(@"^-?\d*\.?\d*$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag must carry the RepOptionControlInfo. Without it the click does
            // nothing.
            var button = sender as Button;
            if (button?.Tag is RepOptionControlInfo control)
            {
                // Only shows a warning popup with the control's label and master type; no master
                // is chosen or stored.
                PopupService.Instance.ShowWarning("Browse", 
                    $"Master Browse for: {control.Label}\nMasterType: {control.MasterType}", null);
            }
        }

        private void FilePathBrowse_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button?.Tag is RepOptionControlInfo control)
            {
                // Starts in the control's current path only when that folder still exists. The
                // chosen path is written back only when the user confirms with OK.
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = control.Label;
                if (!string.IsNullOrEmpty(control.StringValue) && System.IO.Directory.Exists(control.StringValue))
                    dialog.SelectedPath = control.StringValue;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    control.StringValue = dialog.SelectedPath;
                }
            }
        }

        // Handles the Loaded event of the master name QuaraNex controls.
        // Locates its associated ListBox inside a Popup, configures BrHelp, and triggers initial population.
        private void MasterQuaraNex_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is Presentation.Controls.QuaraNex bt)) return;
            if (!(bt.Tag is RepOptionControlInfo control)) return;

            // The box must sit directly in a Grid, and the Popup is expected to be one of its
            // siblings.
            if (!(bt.Parent is Grid parentGrid)) return;

            Popup popup = null;
            System.Windows.Controls.ListBox listBox = null;

            // Every child is scanned, so if the grid holds several Popups, the last one wins. The
            // ListBox is found only through the shape Popup, then Border, then ListBox.
            foreach (var child in parentGrid.Children)
            {
                if (child is Popup p)
                {
                    popup = p;
                    if (popup.Child is Border b)
                    {
                        if (b.Child is System.Windows.Controls.ListBox lb)
                        {
                            listBox = lb;
                        }
                    }
                }
            }

            // Without a list to show results in, the box is left unconfigured and no browse helper
            // is attached.
            if (listBox == null) return;

            bt.BoxType = 5; // SINGLE
            bt.MaxElmt = 10;
            bt.ShowListAtStartup = true;
            bt.MasterType = control.MasterType;
            bt.AutoResizeList = true;

            // Each box gets its own CBrHelp1, so record-type settings are not shared between
            // option controls.
            var localBrHelp = new CBrHelp1();
            localBrHelp.MaxElmt = 10;
            localBrHelp.ShowAllMasters = false;
            localBrHelp.RecType = control.RecType;
            
            bt.RecType = control.RecType;
            bt.MasterType = control.MasterType;

            // Option ids 251, 252 and 563 keep the box and its helper in form fields. Id 260 only
            // subscribes to the shared McNameQuaraNex_RequestMasterAction handler.
            if (control.OptionId == 251)
            {
                _masterName1QuaraNex = bt;
                _masterName1BrHelp = localBrHelp;

                bt.RequestMasterAction += (s, args) =>
                {
                    // When an account master is added from this box and the current voucher type
                    // is one of the listed codes, static MasterFormHelper settings are set before
                    // the add form opens. Form mode 1 is used, and codes 2, 10, 13 and 27 also
                    // mark the voucher as a purchase. Other voucher types leave those static
                    // settings as they were.
                    if (args.ActionType == "Add" && args.MasterType == MasterConstants.ACC_MAST)
                    {
                        int vType = _viewModel?.RepOpt?.tmpVchType ?? 0;
                        if (vType == 9 || vType == 3 || vType == 2 || vType == 10 || vType == 12 || vType == 13 || vType == 26 || vType == 27)
                        {
                            bool isPurchase = (vType == 2 || vType == 10 || vType == 13 || vType == 27);
                            Presentation.Services.MasterFormHelper.AddAccountFormMode = 1;
                            Presentation.Services.MasterFormHelper.IsPurchaseVoucher = isPurchase;
                        }

                    }
                };
            }
            else if (control.OptionId == 563)
            {
                _mcNameQuaraNex = bt;
                _mcNameBrHelp = localBrHelp;
            }
            else if (control.OptionId == 252)
            {
                _masterName2QuaraNex = bt;
                _masterName2BrHelp = localBrHelp;

                bt.RequestMasterAction += (s, args) =>
                {
                    // Same rule as the handler for option 251, applied to the second master name
                    // box.
                    if (args.ActionType == "Add" && args.MasterType == MasterConstants.ACC_MAST)
                    {
                        int vType = _viewModel?.RepOpt?.tmpVchType ?? 0;
                        if (vType == 9 || vType == 3 || vType == 2 || vType == 10 || vType == 12 || vType == 13 || vType == 26 || vType == 27)
                        {
                            bool isPurchase = (vType == 2 || vType == 10 || vType == 13 || vType == 27);
                            Presentation.Services.MasterFormHelper.AddAccountFormMode = 1;
                            Presentation.Services.MasterFormHelper.IsPurchaseVoucher = isPurchase;
                        }
                    }
                };
            }
            else if (control.OptionId == 260)
            {
                bt.RequestMasterAction += McNameQuaraNex_RequestMasterAction;
            }

            // Runs after all properties and handlers are set, so the browse helper and the popup
            // list see the final configuration. The second argument passes false to UpdateBrowse.
            bt.UpdateBrowse(localBrHelp, false);
            bt.UpdateListBox(listBox, popup);
        }
    }
}
