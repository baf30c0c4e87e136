/*
 * Keeps the report-options form and its view model in step when the user changes the item range,
 * balance type, warehouse range or stock type. Each handler returns at once when _repOptionsVM is
 * null. Otherwise it finds option controls by numeric OptionId in OptionControls, writes the new
 * value back into the matching control, and sets labels and visibility of dependent options
 * through setOptionVisibility. It then copies the choice into RepOpt fields, with rules that
 * depend on the report ID. The handlers share RepOpt state: for reports 502 and 501,
 * handleMCRangeChange reads the Int1 that handleItemRangeChange wrote, so its visibility result
 * depends on the item range already chosen. The isInit flag lets setup keep names already entered,
 * while a change made by the user clears them.
 */
#nullable disable
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports;
using Domain.Entity;
using Heimdall;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Presentation.Controls;
using Presentation.ViewModels.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;


using Constants = Controller.Constants;
namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl
    {
        /// <summary>
        /// Applies an item-range choice, normally 1, 2 or 3, to the option controls, the
        /// master-name browse box and RepOpt; with isInit true, existing item and group names are
        /// kept.
        /// </summary>
        private void handleItemRangeChange(int itemRange, bool isInit = false)
        {
            if (_repOptionsVM == null) return;

            // When RepOpt is null the ID becomes 0, which matches none of the report lists below.
            int repId = _repOptionsVM.RepOpt?.RepID ?? 0;
            // These five reports take a short path and return early, so none of the
            // RepOpt.ItemRange, Int1, MasterRange or visibility updates further down run for them.
            if (repId == 1610 || repId == 1609 || repId == 1612 || repId == 1620 || repId == 1251)
            {
                var orderMode = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 553);
                if (orderMode != null)
                {
                    orderMode.IntValue = itemRange;
                }

                var groupField = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 561);
                var sortField = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 562);

                // Range 1 shows only option 561 and range 2 shows only option 562; range 3 or any
                // other value hides both.
                if (groupField != null) groupField.IsVisible = (itemRange == 1);
                if (sortField != null) sortField.IsVisible = (itemRange == 2);

                if (_repOptionsVM.RepOpt != null)
                {
                    // Only range 3 clears the stored item and group codes and names; switching
                    // between 1 and 2 keeps them.
                    if (itemRange == 3)
                    {
                        _repOptionsVM.RepOpt.tmpItemCode = 0;
                        _repOptionsVM.RepOpt.tmpIGRPCode = 0;
                        _repOptionsVM.RepOpt.ItemName = "";
                        _repOptionsVM.RepOpt.IGRPName = "";
                        if (groupField != null) groupField.StringValue = "";
                        if (sortField != null) sortField.StringValue = "";
                    }
                }
                return;
            }

            // Writes the range back into option 553 so the control shows it even when the change
            // comes from code rather than the user.
            var itemRangeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 553);
            if (itemRangeControl != null)
            {
                itemRangeControl.IntValue = itemRange;
            }

            var item1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            if (item1Control != null)
            {
                string rangeText = null;
                // ItemRangeValues and ItemRangeItems are parallel lists, so the caption for
                // itemRange sits at the same index. For example, with values [1,2,3] and items
                // ["One Item","Item Group","All Items"], itemRange 2 yields "Item Group".
                if (_repOptionsVM.RepOpt?.ItemRangeItems != null && _repOptionsVM.RepOpt?.ItemRangeValues != null)
                {
                    var index = _repOptionsVM.RepOpt.ItemRangeValues.IndexOf(itemRange);
                    // The bounds check covers lists of unequal length; when the value is missing,
                    // rangeText stays null and the numeric switch below decides instead.
                    if (index >= 0 && index < _repOptionsVM.RepOpt.ItemRangeItems.Count)
                    {
                        rangeText = _repOptionsVM.RepOpt.ItemRangeItems[index];
                    }
                }

                if (!string.IsNullOrEmpty(rangeText))
                {
                    var rangeUpper = rangeText.ToUpper();

                    // The order of the tests matters. "ALL" is tested first, so "All Items" hides
                    // the control instead of matching the ITEM test, and "GROUP" comes before
                    // ITEM, so "Item Group" selects the group master.
                    if (rangeUpper.Contains("ALL"))
                    {
                        item1Control.IsVisible = false;
                        item1Control.StringValue = "";
                        if (_repOptionsVM.RepOpt != null)
                        {
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                            _repOptionsVM.RepOpt.tmpMasterType1 = 0;
                            _repOptionsVM.RepOpt.tmpRecType1 = 0;
                            _repOptionsVM.RepOpt.MasterName1 = "";
                        }
                    }
                    else if (rangeUpper.Contains("GROUP"))
                    {
                        // Makes option 251 a group picker and records ItemGroup as the temporary
                        // master type.
                        item1Control.IsVisible = true;
                        item1Control.Label = "Specify the Group Name";
                        item1Control.MasterType = (int)MasterType.ItemGroup;
                        item1Control.RecType = (int)RecordType.ItemGroup;
                        if (_repOptionsVM?.RepOpt != null)
                        {
                            _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.ItemGroup;
                        }
                        // During init the stored name is kept; on a user change it is cleared, so
                        // a name picked under the previous master type does not stay in the box.
                        if (!isInit)
                        {
                            item1Control.StringValue = "";
                        }
                    }
                    else if (rangeUpper.Contains("ONE") || (rangeUpper.Contains("ITEM") && !rangeUpper.Contains("ALL") && !rangeUpper.Contains("UNMOVED")))
                    {
                        // Chosen for captions containing ONE, or ITEM without ALL or UNMOVED. A
                        // caption that matches none of the three tests leaves item1Control exactly
                        // as it was.
                        item1Control.IsVisible = true;
                        item1Control.Label = "Specify the Item Name";
                        item1Control.MasterType = (int)MasterType.Item;
                        item1Control.RecType = (int)RecordType.Item;
                        if (_repOptionsVM?.RepOpt != null)
                        {
                            _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.Item;
                        }
                        if (!isInit)
                        {
                            item1Control.StringValue = "";
                        }
                    }
                }
                else
                {
                    // Fallback when no caption is found: 1 picks an item, 2 picks a group, 3 hides
                    // the picker and clears it, and any other value changes nothing.
                    switch (itemRange)
                    {
                        case 1:
                            item1Control.IsVisible = true;
                            item1Control.Label = "Specify the Item Name";
                            item1Control.MasterType = (int)MasterType.Item;
                            item1Control.RecType = (int)RecordType.Item;
                            if (_repOptionsVM?.RepOpt != null)
                            {
                                _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.Item;
                            }
                            if (!isInit)
                            {
                                item1Control.StringValue = "";
                            }
                            break;
                        case 2:
                            item1Control.IsVisible = true;
                            item1Control.Label = "Specify the Group Name";
                            item1Control.MasterType = (int)MasterType.ItemGroup;
                            item1Control.RecType = (int)RecordType.ItemGroup;
                            if (_repOptionsVM?.RepOpt != null)
                            {
                                _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.ItemGroup;
                            }
                            if (!isInit)
                            {
                                item1Control.StringValue = "";
                            }
                            break;
                        case 3:
                            item1Control.IsVisible = false;
                            item1Control.StringValue = "";
                            if (_repOptionsVM.RepOpt != null)
                            {
                                _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                                _repOptionsVM.RepOpt.tmpMasterType1 = 0;
                                _repOptionsVM.RepOpt.tmpRecType1 = 0;
                                _repOptionsVM.RepOpt.MasterName1 = "";
                            }
                            break;
                    }
                }

                // Copies the control's master type to the browse box and its record type to the
                // browse helper, then calls UpdateBrowse so lookups list records of the new kind.
                // On the hide path the control keeps its old master type, so that type is what
                // gets copied.
                if (_masterName1QuaraNex != null)
                {
                    _masterName1QuaraNex.MasterType = item1Control.MasterType;
                    if (_masterName1BrHelp != null)
                    {
                        _masterName1BrHelp.RecType = item1Control.RecType;
                        _masterName1QuaraNex.UpdateBrowse(_masterName1BrHelp, false);
                    }
                    if (!isInit)
                    {
                        _masterName1QuaraNex.Text = "";
                    }
                }
            }

            if (_repOptionsVM.RepOpt != null)
            {
                // ItemRange and Int1 both receive the raw value. handleMCRangeChange later reads
                // Int1 for reports 502 and 501.
                _repOptionsVM.RepOpt.ItemRange = itemRange;
                _repOptionsVM.RepOpt.Int1 = itemRange;

                // MasterRange is not derived from the item range for these reports; for 502, 501
                // and 1061, handleMCRangeChange sets it from the warehouse range instead.
                bool hasItemRangeType0 = (_repOptionsVM.RepOpt.RepID == 502 ||
                                         _repOptionsVM.RepOpt.RepID == 1054 ||
                                         _repOptionsVM.RepOpt.RepID == 1058 ||
                                         _repOptionsVM.RepOpt.RepID == 1061 ||
                                         _repOptionsVM.RepOpt.RepID == 501 ||
                                         _repOptionsVM.RepOpt.RepID == 506);

                bool isSpecialRepId = (_repOptionsVM.RepOpt.RepID == 1114 ||
                                      _repOptionsVM.RepOpt.RepID == 1115 ||
                                      _repOptionsVM.RepOpt.RepID == 1109 ||
                                      _repOptionsVM.RepOpt.RepID == 1130 ||
                                      _repOptionsVM.RepOpt.RepID == 1101 ||
                                      _repOptionsVM.RepOpt.RepID == 1102);

                if (!hasItemRangeType0)
                {
                    if (isSpecialRepId)
                    {
                        // For these reports the scale is reversed: 1 gives MasterRange 3, 2 gives
                        // 2, 3 gives 1, and any other value falls back to 3.
                        switch (itemRange)
                        {
                            case 1:
                                _repOptionsVM.RepOpt.MasterRange = 3;
                                break;
                            case 2:
                                _repOptionsVM.RepOpt.MasterRange = 2;
                                break;
                            case 3:
                                _repOptionsVM.RepOpt.MasterRange = 1;
                                break;
                            default:
                                _repOptionsVM.RepOpt.MasterRange = 3;
                                break;
                        }
                    }
                    else
                    {
                        _repOptionsVM.RepOpt.MasterRange = itemRange;

                        // When IgnoreItemRangeType is Group and the range is 3, MasterRange takes
                        // the Group enum value instead of 3.
                        if (_repOptionsVM.RepOpt.IgnoreItemRangeType == ItemRangeFilter.Group && itemRange == 3)
                        {
                            _repOptionsVM.RepOpt.MasterRange = (int)ItemRangeFilter.Group;
                        }
                    }
                }

                // The selected code and name are cleared only on a user change, so initial setup
                // keeps the saved selection.
                if (!isInit)
                {
                    _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    _repOptionsVM.RepOpt.MasterName1 = "";
                }

                // These assignments run after the control branches, so they decide the final
                // tmpMasterType1 and tmpRecType1 for every report that reaches here and replace
                // the values set above: 3 gives Item, 2 gives ItemGroup, and anything else gives
                // 0.
                if (itemRange == 3)
                {
                    _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.Item;
                    _repOptionsVM.RepOpt.tmpRecType1 = (int)RecordType.Item;
                }
                else if (itemRange == 2)
                {
                    _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.ItemGroup;
                    _repOptionsVM.RepOpt.tmpRecType1 = (int)RecordType.ItemGroup;
                }
                else
                {
                    _repOptionsVM.RepOpt.tmpMasterType1 = 0;
                    _repOptionsVM.RepOpt.tmpRecType1 = 0;
                }

                // For the 1109/1130 pair the range switches the report itself. Range 1 makes both
                // RepID and tmpOrgRepID 1130, selects Item, and blocks all four custom-column
                // sources. Any other range makes them 1109, selects ItemGroup, and leaves item
                // masters unblocked. tmpOrgRepID always stays within the pair, so repeated calls
                // keep toggling between the two.
                if (_repOptionsVM.RepOpt?.tmpOrgRepID == 1109 || _repOptionsVM.RepOpt?.tmpOrgRepID == 1130)
                {
                    if (itemRange == 1)
                    {
                        _repOptionsVM.RepOpt.RepID = 1130;
                        _repOptionsVM.RepOpt.tmpOrgRepID = 1130;
                        _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.Item;
                        _repOptionsVM.RepOpt.tmpRecType1 = (int)RecordType.Item;
                        _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockAccMastInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = true;
                    }
                    else
                    {
                        _repOptionsVM.RepOpt.RepID = 1109;
                        _repOptionsVM.RepOpt.tmpOrgRepID = 1109;
                        _repOptionsVM.RepOpt.tmpMasterType1 = (int)MasterType.ItemGroup;
                        _repOptionsVM.RepOpt.tmpRecType1 = (int)RecordType.ItemGroup;
                        _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = false;
                        _repOptionsVM.RepOpt.BlockAccMastInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = true;
                    }
                }
            }

            // For 1109/1130, options 602/603 show only at range 2, and warehouse names show except
            // at range 1. Other reports show 602/603 at range 1 or 2 and warehouse names except at
            // range 3. For example, range 1 on 1109 hides 602, 603 and the warehouse name.
            bool handleGroupStkDetails = (_repOptionsVM.RepOpt?.tmpOrgRepID == 1109 || _repOptionsVM.RepOpt?.tmpOrgRepID == 1130);
            bool orderAndAlpMastVisible;
            bool wcNameVisible;
            if (handleGroupStkDetails)
            {
                orderAndAlpMastVisible = (itemRange == 2);
                wcNameVisible = (itemRange != 1);
            }
            else
            {
                orderAndAlpMastVisible = (itemRange == 1 || itemRange == 2);
                wcNameVisible = (itemRange != 3);
            }

            setOptionVisibility(602, orderAndAlpMastVisible);
            setOptionVisibility(603, orderAndAlpMastVisible);

            if (_repOptionsVM.RepOpt?.RepID == 502 ||
                _repOptionsVM.RepOpt?.RepID == 1054 ||
                _repOptionsVM.RepOpt?.RepID == 1058 ||
                _repOptionsVM.RepOpt?.RepID == 501 ||
                _repOptionsVM.RepOpt?.RepID == 506)
            {
                // When CustomAction1Value is 2, options 116, 163 and 401 are hidden whatever the
                // range is.
                bool isWarningVisible = _repOptionsVM.RepOpt?.CustomAction1Value == 2;
                setOptionVisibility(116, wcNameVisible && !isWarningVisible);
                // The warehouse range falls back to All when RepOpt supplies no value.
                int mcRange = _repOptionsVM.RepOpt?.MCRange ?? (int)MCRangeType.All;
                // Example: at range 3 wcNameVisible is false; with mcRange One and no warning,
                // option 163 still shows, while 292 is hidden because both of its conditions are
                // false.
                var shouldShowSkipEmptyWC = (!isWarningVisible && (wcNameVisible || (mcRange == (int)MCRangeType.One)));
                setOptionVisibility(163, shouldShowSkipEmptyWC);
                bool _yes = wcNameVisible || mcRange != (int)MCRangeType.One;
                setOptionVisibility(292, _yes);
                setOptionVisibility(401, !isWarningVisible);
            }

            if (_repOptionsVM.RepOpt?.RepID == 1114 || _repOptionsVM.RepOpt?.RepID == 1115)
            {
                setOptionVisibility(401, wcNameVisible);
            }

            if (_repOptionsVM.RepOpt?.RepID == 1101 || _repOptionsVM.RepOpt?.RepID == 1102)
            {
                // For 1101/1102 the flag is true when the caption contains ONE, or contains ITEM
                // without ALL or GROUP. Without the caption lists it is true only for range 3.
                // While the flag is true, options 616 and 268 are hidden.
                bool itemRangeIsAllMoved = false;
                var itemRangeItems = _repOptionsVM.RepOpt?.ItemRangeItems;
                var itemRangeValues = _repOptionsVM.RepOpt?.ItemRangeValues;
                if (itemRangeItems != null && itemRangeValues != null)
                {
                    int index = itemRangeValues.IndexOf(itemRange);
                    if (index >= 0 && index < itemRangeItems.Count)
                    {
                        var rangeText = itemRangeItems[index].ToUpper();
                        itemRangeIsAllMoved = rangeText.Contains("ONE") || (rangeText.Contains("ITEM") && !rangeText.Contains("ALL") && !rangeText.Contains("GROUP"));
                    }
                }
                else
                {
                    itemRangeIsAllMoved = itemRange == 3;
                }
                setOptionVisibility(616, !itemRangeIsAllMoved);
                setOptionVisibility(268, !itemRangeIsAllMoved);
            }
        }

        /// <summary>
        /// Stores the balance type and an opening flag in RepOpt and writes the type back into
        /// option 617. For an opening balance it relabels option 3 and hides options 616 and 134.
        /// </summary>
        private void handleBalanceTypeChange(int balanceType)
        {
            if (_repOptionsVM == null) return;

            bool isOpening = (balanceType == (int)BalanceType.Opening);

            if (_repOptionsVM.RepOpt != null)
            {
                _repOptionsVM.RepOpt.BalanceType = balanceType;
                _repOptionsVM.RepOpt.tmpOpTrial = isOpening;
            }

            var balanceTypeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 617);
            if (balanceTypeControl != null)
            {
                balanceTypeControl.IntValue = balanceType;
            }

            var stockAsOnDate = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 3);
            if (stockAsOnDate != null)
            {
                stockAsOnDate.Label = isOpening ? "Opening Stock as on" : "Stock Status as on";

                // Only the opening case resets the date, to the company's beginning date in both
                // the control and RepOpt.RepDate. Otherwise only the label changes and the
                // previously chosen date stays.
                if (isOpening)
                {
                    stockAsOnDate.DateValue = Constants.CompSettings.BegDate;
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.RepDate = Constants.CompSettings.BegDate;
                    }
                }
            }

            setOptionVisibility(616, !isOpening);
            setOptionVisibility(134, !isOpening);
        }

        /// <summary>
        /// Applies a warehouse-range choice (1 one warehouse, 2 a warehouse group, 3 none) to the
        /// name control, the browse boxes and RepOpt; with isInit true, entered names are kept.
        /// </summary>
        private void handleMCRangeChange(int mcRange, bool isInit = false)
        {
            if (_repOptionsVM == null) return;

            var mcRangeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 555);
            if (mcRangeControl != null)
            {
                mcRangeControl.IntValue = mcRange;
            }

            var mcNameControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
            var mcGrpNameControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 563);

            // Option 252 takes precedence; option 563 is used only when 252 is absent. In that
            // case its PropertyName is switched between MCName and MCGRPName so the bound value
            // goes to the matching RepOpt property.
            var targetControl = mcNameControl ?? mcGrpNameControl;

            if (targetControl != null)
            {
                switch (mcRange)
                {
                    case 1:
                        targetControl.IsVisible = true;
                        targetControl.Label = "Specify the Warehouse";
                        targetControl.MasterType = (int)MasterType.MFGClient;
                        targetControl.RecType = (int)RecordType.MfgClient;
                        if (!isInit)
                        {
                            targetControl.StringValue = "";
                        }

                        if (targetControl == mcGrpNameControl)
                        {
                            targetControl.PropertyName = "MCName";
                        }
                        break;

                    case 2:
                        targetControl.IsVisible = true;
                        targetControl.Label = "Specify the Warehouse Group";
                        targetControl.MasterType = (int)MasterType.MFGClientGroup;
                        targetControl.RecType = (int)RecordType.MfgClientGroup;
                        if (!isInit)
                        {
                            targetControl.StringValue = "";
                        }

                        if (targetControl == mcGrpNameControl)
                        {
                            targetControl.PropertyName = "MCGRPName";
                        }
                        break;

                    // Range 3 hides the control and clears it even during init. Values outside 1
                    // to 3 leave the control untouched.
                    case 3:
                        targetControl.IsVisible = false;
                        targetControl.StringValue = "";
                        break;
                }

                // The browse boxes are retargeted only for ranges 1 and 2; for range 3 they keep
                // their previous master type.
                if (_masterName2QuaraNex != null && mcRange != 3)
                {
                    _masterName2QuaraNex.MasterType = targetControl.MasterType;
                    _masterName2QuaraNex.RecType = targetControl.RecType;
                    if (_masterName2BrHelp != null)
                    {
                        _masterName2BrHelp.RecType = targetControl.RecType;
                        _masterName2QuaraNex.UpdateBrowse(_masterName2BrHelp, false);
                    }
                    if (!isInit)
                    {
                        _masterName2QuaraNex.Text = "";
                    }
                }

                // The second browse box is updated only when it is a different instance, so the
                // same box is not updated twice.
                if (_mcNameQuaraNex != null && _mcNameQuaraNex != _masterName2QuaraNex && mcRange != 3)
                {
                    _mcNameQuaraNex.MasterType = targetControl.MasterType;
                    _mcNameQuaraNex.RecType = targetControl.RecType;
                    if (_mcNameBrHelp != null)
                    {
                        _mcNameBrHelp.RecType = targetControl.RecType;
                        _mcNameQuaraNex.UpdateBrowse(_mcNameBrHelp, false);
                    }
                    if (!isInit)
                    {
                        _mcNameQuaraNex.Text = "";
                    }
                }
            }

            if (_repOptionsVM.RepOpt != null)
            {
                _repOptionsVM.RepOpt.MCRange = mcRange;

                // Int2 mirrors mcRange except for these reports. 1115 and 1064 get their own
                // mappings below; 1054, 1058, 502, 1061, 501 and 506 leave Int2 unchanged.
                bool shouldSetInt2 = !(_repOptionsVM.RepOpt.RepID == 1054 || _repOptionsVM.RepOpt.RepID == 1058 ||
                                      _repOptionsVM.RepOpt.RepID == 502 || _repOptionsVM.RepOpt.RepID == 1061 ||
                                      _repOptionsVM.RepOpt.RepID == 1064 || _repOptionsVM.RepOpt.RepID == 1115 ||
                                      _repOptionsVM.RepOpt.RepID == 501 || _repOptionsVM.RepOpt.RepID == 506);

                if (shouldSetInt2)
                {
                    _repOptionsVM.RepOpt.Int2 = mcRange;
                }

                if (_repOptionsVM.RepOpt.RepID == 1115)
                {
                    // Report 1115 stores 2 for range 3 and 1 for any other value.
                    _repOptionsVM.RepOpt.Int2 = mcRange == 3 ? 2 : 1;
                }

                if (_repOptionsVM.RepOpt.RepID == 1064)
                {
                    // Report 1064 maps the range to MCRangeType: 1 gives One, 3 gives Zero and 2
                    // gives All. Other values leave Int2 as it was.
                    switch (mcRange)
                    {
                        case 1:
                            _repOptionsVM.RepOpt.Int2 = (int)MCRangeType.One;
                            break;
                        case 3:
                            _repOptionsVM.RepOpt.Int2 = (int)MCRangeType.Zero;
                            break;
                        case 2:
                            _repOptionsVM.RepOpt.Int2 = (int)MCRangeType.All;
                            break;
                    }

                    // Option 292 is toggled only when MasterRange is 1. It shows for range 3 or
                    // whenever CustomAction2Value is not 1.
                    if (_repOptionsVM.RepOpt.MasterRange == 1)
                    {
                        bool _yes = (mcRange == 3 || _repOptionsVM.RepOpt.CustomAction2Value != 1);
                        setOptionVisibility(292, _yes);
                    }
                }

                // Clears the selected warehouse code and names only on a user change.
                if (!isInit)
                {
                    _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                    _repOptionsVM.RepOpt.MasterName2 = "";
                    _repOptionsVM.RepOpt.MCName = "";
                    _repOptionsVM.RepOpt.MCGRPName = "";
                }

                // Range 3 also clears the codes and names regardless of isInit, unlike ranges 1
                // and 2.
                if (mcRange == 1)
                {
                    _repOptionsVM.RepOpt.tmpMasterType2 = (int)MasterType.MFGClient;
                    _repOptionsVM.RepOpt.tmpRecType2 = (int)RecordType.MfgClient;
                }
                else if (mcRange == 2)
                {
                    _repOptionsVM.RepOpt.tmpMasterType2 = (int)MasterType.MFGClientGroup;
                    _repOptionsVM.RepOpt.tmpRecType2 = (int)RecordType.MfgClientGroup;
                }
                else if (mcRange == 3)
                {
                    _repOptionsVM.RepOpt.tmpMasterType2 = 0;
                    _repOptionsVM.RepOpt.tmpRecType2 = 0;
                    _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                    _repOptionsVM.RepOpt.MasterName2 = "";
                    _repOptionsVM.RepOpt.MCName = "";
                    _repOptionsVM.RepOpt.MCGRPName = "";
                }

                // Report 3749, matched by RepID or tmpOrgRepID, overwrites Int1 with the warehouse
                // range, replacing the item range that handleItemRangeChange stored there.
                if (_repOptionsVM.RepOpt.RepID == 3749 || _repOptionsVM.RepOpt.tmpOrgRepID == 3749)
                {
                    _repOptionsVM.RepOpt.Int1 = mcRange;
                }

                // 3404 is not in the exclusion list, so Int2 already equals mcRange. Here 1 stays
                // 1 and 3 becomes 2, so ranges 2 and 3 both end as 2.
                if (_repOptionsVM.RepOpt.RepID == 3404)
                {
                    if (mcRange == 1)
                    {
                        _repOptionsVM.RepOpt.Int2 = 1;
                    }
                    else if (mcRange == 3)
                    {
                        _repOptionsVM.RepOpt.Int2 = 2;
                    }
                }
            }

            // Whether option 400 is considered depends on an exact match of the strBool1 caption
            // text.
            if (_repOptionsVM.RepOpt?.strBool1 == "Show Bifurcation of WH ?")
            {
                setOptionVisibility(400, mcRange != (int)MCRangeType.One);
            }

            if (_repOptionsVM.RepOpt != null  && _repOptionsVM.RepOpt?.RepID == 1061)
            {
                _repOptionsVM.RepOpt.MasterRange = mcRange;
            }

            if (_repOptionsVM.RepOpt?.RepID == 502  || _repOptionsVM.RepOpt?.RepID == 501)
            {
                if (_repOptionsVM.RepOpt != null)
                {
                    _repOptionsVM.RepOpt.MasterRange = mcRange;
                }

                // Option 351 is hidden only when there is no warning and the range is One.
                bool isWarningVisible = _repOptionsVM.RepOpt?.CustomAction1Value == 2;
                setOptionVisibility(351, isWarningVisible || mcRange != (int)MCRangeType.One);

                // Reads the Int1 written by handleItemRangeChange, so the result depends on the
                // current item range. Example: Int1 3 with mcRange One hides 292 and shows 163.
                bool itemRangeIsAllMoved = (_repOptionsVM?.RepOpt?.Int1 == 3);

                setOptionVisibility(292, !itemRangeIsAllMoved || mcRange != (int)MCRangeType.One);
                setOptionVisibility(163, !itemRangeIsAllMoved || mcRange == (int)MCRangeType.One);
            }

            if (_repOptionsVM.RepOpt?.RepID == 1054 || _repOptionsVM.RepOpt?.RepID == 1058 || _repOptionsVM.RepOpt?.RepID == 506)
            {

                // For ranges 1, 2 and 3, and for any other value, Int3 ends up equal to mcRange.
                if (_repOptionsVM.RepOpt != null)
                {
                    if (mcRange == 3)
                    {
                        _repOptionsVM.RepOpt.Int3 = 3;
                    }
                    else if (mcRange == 1)
                    {
                        _repOptionsVM.RepOpt.Int3 = 1;
                    }
                    else if (mcRange == 2)
                    {
                        _repOptionsVM.RepOpt.Int3 = 2;
                    }
                    else
                    {
                        _repOptionsVM.RepOpt.Int3 = mcRange;
                    }
                }
                // This runs after the strBool1 check above, so for these reports and for 3404 it
                // decides option 400's final visibility: shown only for the All range.
                setOptionVisibility(400, mcRange == (int)MCRangeType.All);
            }

            if (_repOptionsVM.RepOpt?.RepID == 3404)
            {
                setOptionVisibility(400, mcRange == (int)MCRangeType.All);
            }

            // For 1622/1623, option 564 is hidden on every warehouse-range change.
            if (_repOptionsVM.RepOpt?.RepID == 1622 || _repOptionsVM.RepOpt?.RepID == 1623)
            {
                var fromDebtorGrpControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 564);
                if (fromDebtorGrpControl != null)
                {
                    fromDebtorGrpControl.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Switches the stock-type dropdown (option 681) between opening and non-opening mode and
        /// mirrors the result into option 680 and RepOpt. If option 681 is missing, the method
        /// returns before updating anything.
        /// </summary>
        private void handleStockTypeChange(bool isOpening)
        {
            if (_repOptionsVM == null) return;

            var stockTypeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 681);
            if (stockTypeControl == null) return;

            if (isOpening)
            {
                // Opening offers only "Balance Only" and forces both the text and the value to it.
                stockTypeControl.DropdownItems = new List<string> { "Balance Only" };
                stockTypeControl.StringValue = "Balance Only";
                stockTypeControl.IntValue = 1;
            }
            else
            {
                // Non-opening offers both choices but does not change the current selection, so
                // IntValue keeps whatever it held before.
                stockTypeControl.DropdownItems = new List<string> { "Balance Only", "Detailed" };
            }

            var stockTypeValueControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 680);
            if (stockTypeValueControl != null)
            {
                // Option 680 and Int2 follow isOpening, not the dropdown selection: non-opening
                // always stores 2.
                stockTypeValueControl.IntValue = isOpening ? 1 : 2;
            }

            if (_repOptionsVM.RepOpt != null)
            {
                _repOptionsVM.RepOpt.Int2 = isOpening ? 1 : 2;
                _repOptionsVM.RepOpt.tmpOpTrial = isOpening;
                _repOptionsVM.RepOpt.Bool4 = isOpening;
            }

            // In opening mode the range options are always set up as non-detailed.
            if (isOpening)
            {
                updateRangeOptionsForDetailed(false);
                return;
            }

            // After switching back from opening, IntValue is still 1 from the forced reset, so
            // updateRangeOptionsForDetailed receives false until the user picks "Detailed".
            bool isDetailed = stockTypeControl.IntValue == 2;
            updateRangeOptionsForDetailed(isDetailed);
        }
    }
}
