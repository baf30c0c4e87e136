/*
 * Runs the pre-save chain for an item master. ProcessAtSaving runs a fixed sequence of checks and
 * detail-entry steps, each guarded by blnFlag, so the first failed check or cancelled popup skips
 * every later step and the save is refused. Each step reads view-model fields and CompSettings,
 * writes its results into the ItemDTO, and often opens a modal page first. The popup helpers here
 * share one pattern: set CurrentPopupPage and IsPopupOverlayOpen, hook the page view model's
 * RequestClose, then pump the dispatcher until the handler sets isComplete or PopupForceClosed
 * becomes true. The call stays synchronous while the UI keeps running, and results come back
 * through captured locals or fields such as _multipleItemAliases and the _spFromPP values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Controller.Helpers;
using Domain;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Services;
using Presentation.Views;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        #region Process At Saving

        /// <summary>
        /// Returns true only if every enabled step passes or is confirmed. Order matters:
        /// OPStockDetails is built or reset before the MRP, batch, serial and parameter steps fill
        /// each of its entries, and Name and unit fields are copied onto the dto before the price
        /// pages read them.
        /// </summary>
        private bool ProcessAtSaving(ItemDTO dto)
        {
            // Both flags are reset on every save attempt, so the date-wise and branch-wise price
            // pages can each open once per call; they are set to true after those pages run.
            bool blnFlag = true;
            _dateWiseEntry = false;
            _branchWiseEntry = false;

            // MRP-wise detail cannot be combined with batch, serial-number or parameter tracking,
            // so this combination stops the save at once with a warning.
            if (blnFlag && IsMRPDetEnabled)
            {
                if (IsBatchEnabled || IsSerialNoEnabled || IsParameterEnabled)
                {
                    blnFlag = false;
                    PopupService.Instance.ShowWarning("Can\'t Proceed!", "MRP-wise Stock can not be maintained if Batch-wise/Parameterized/Serial No.-wise is enabled.");
                }
            }

            if (blnFlag)
            {
                // Asks whether to carry the rename into other financial years only when CompareStr
                // reports a difference from _oldAccName, other years exist, and _mode is 2. In
                // every other case the flag is forced to false.
                if (CommonFunctions.CompareStr(_oldAccName, Name) != 0 && new CompanyService().checkIfOtherFinYearsExist() && _mode == 2)
                {
                    dto.ChangeNameInOtherFY = PopupService.Instance.ToChangeName("Name of this master has been changed. Do you want this change to be reflected in other financial years also?", "Reflect Name Change?");
                }
                else
                {
                    dto.ChangeNameInOtherFY = false;
                }

                double dOpStockMain = 0;
                // TryParse leaves 0 when the text is blank or not numeric, so such input counts as
                // zero opening stock and clears OPAmount.
                double.TryParse(OpStockMainUnit, out dOpStockMain);
                if (dOpStockMain == 0) dto.OPAmount = 0;

                // With alternate units on, non-zero main stock and an alternate unit that differs
                // from the main unit, a zero or blank alternate quantity is recalculated by
                // ReCalAltQty before later steps read it.
                if (!CommonFnc.IfZero(dOpStockMain) && CompSettings.AlternateUnit)
                {
                    if (CommonFunctions.CompareStr(SelectedUnit, SelectedAltUnit) != 0)
                    {
                        double dOpStockAlt = 0;
                        double.TryParse(OpStockAltUnit, out dOpStockAlt);
                        if (CommonFnc.IfZero(dOpStockAlt))
                        {
                            ReCalAltQty();
                        }
                    }
                }
            }

            if (blnFlag)
            {
                // When _mode is 2, the main unit changed and transactions exist, the user must
                // confirm; answering No makes this the failing step.
                if (_mode == 2 && CommonFunctions.CompareStr(_oldMainUnitName, SelectedUnit) != 0 && _tranExist)
                {
                    blnFlag = PopupService.Instance.AskYesNo("Since, Main Unit of this Item is changed, all the Transactions in which this unit is used will be changed automatically. Do you want to continue?", "Change Item Unit?");
                }
            }

            if (blnFlag)
            {
                if (CommonFunctions.CompareStr(_oldGroupName, SelectedGroup) != 0 && new CompanyService().checkIfOtherFinYearsExist() && _mode == 2)
                {
                    dto.ChangeGrpNameInOtherFY = PopupService.Instance.ToChangeName("Group name of this master has been changed. Do you want this change to be reflected in other financial years also?", "Reflect Group Name Change?");
                }
                else
                {
                    dto.ChangeGrpNameInOtherFY = false;
                }
            }

            if (blnFlag)
            {
                // A unit resolving to code 455 in the unit master, or named "N.A." after trimming
                // and ignoring case, turns DoNotMaintainStkBal on.
                if (MasterHelper.masterName2CodeIfExist(SelectedUnit, MasterConstants.UNIT_MAST) == 455 || string.Equals(SelectedUnit?.Trim(), "N.A.", StringComparison.OrdinalIgnoreCase))
                {
                    DoNotMaintainStkBal = true;
                }
            }

            if (blnFlag)
            {
                double dOpStockMain = 0;
                double.TryParse(OpStockMainUnit, out dOpStockMain);
                bool ifOpStockZero = CommonFnc.IfZero(dOpStockMain);
                bool isFirstFY = CompSettings.CurFY == CompSettings.BegFY;
                int currentMCCount = dto.OPStockDetails?.Count ?? 0;

                // Example: zero opening stock in the first year gives an empty list with no popup.
                // In a later year with 3 existing entries, the page still opens so those entries
                // can be edited or cleared. Zero stock in a later year with no entries also gives
                // an empty list.
                if (ifOpStockZero && (isFirstFY || currentMCCount == 0))
                {
                    dto.OPStockDetails = new List<Controller.DTOs.OPMCStockDetail>();
                }
                else
                {
                    // GetMCOpStockDetailsSync fills dto.OPStockDetails, which the following MRP,
                    // batch, serial and parameter steps iterate; a false result stops the chain
                    // here.
                    blnFlag = GetMCOpStockDetailsSync(dto);
                }
            }

            if (blnFlag)
            {
                double dOpStockMainMRP = 0;
                double.TryParse(OpStockMainUnit, out dOpStockMainMRP);
                bool boolEnableMRPWiseStock = CompSettings.EnableMRPWiseStock;
                bool ifOpStockNotZeroMRP = CommonFnc.ifNotZero(dOpStockMainMRP);
                bool isMRPDetEnabledLocal = IsMRPDetEnabled;

                // MRP details are collected only when the company setting, non-zero stock and the
                // item flag are all on. Otherwise MRPOpStockDet is nulled on every entry so
                // earlier MRP data is not saved with it.
                if (boolEnableMRPWiseStock && ifOpStockNotZeroMRP && isMRPDetEnabledLocal)
                {
                    blnFlag = GetMRPWiseDetSync(dto);
                }
                else
                {
                    if (dto.OPStockDetails != null)
                    {
                        foreach (var op in dto.OPStockDetails) op.MRPOpStockDet = null;
                    }
                }
            }

            if (blnFlag)
            {
                // The batch number type page comes first. Batch details are collected only if it
                // is confirmed and stock is non-zero. Every other path, including declining the
                // type page, replaces PendingBatches with empty lists.
                if (CompSettings.BatchByBatch && IsBatchEnabled)
                {
                    // Note that declining the batch type page sets blnFlag to false, so the inner
                    // else clears batches and the save still stops.
                    blnFlag = showItemBatchNoTypeSync(dto);
                    if (blnFlag)
                    {
                        double dOpStockMainBatch = 0;
                        double.TryParse(OpStockMainUnit, out dOpStockMainBatch);
                        if (CommonFnc.ifNotZero(dOpStockMainBatch))
                        {
                            blnFlag = getBatchWiseDetSync(dto);
                        }
                        else
                        {
                            if (dto.OPStockDetails != null)
                            {
                                foreach (var op in dto.OPStockDetails) op.PendingBatches = new List<BatchReference>();
                            }
                        }
                    }
                    else
                    {
                        if (dto.OPStockDetails != null)
                        {
                            foreach (var op in dto.OPStockDetails) op.PendingBatches = new List<BatchReference>();
                        }
                    }
                }
                else
                {
                    if (dto.OPStockDetails != null)
                    {
                        foreach (var op in dto.OPStockDetails) op.PendingBatches = new List<BatchReference>();
                    }
                }
            }

            if (blnFlag)
            {
                if (CompSettings.EnableSerialNoTracking && IsSerialNoEnabled)
                {
                    blnFlag = showItemSrNoTypeSync(dto);
                    if (blnFlag)
                    {
                        double dOpStockMainSerial = 0;
                        double.TryParse(OpStockMainUnit, out dOpStockMainSerial);
                        // The cast truncates, so 0.5 becomes 0 and a fractional stock below one
                        // unit does not by itself open serial-number entry.
                        int iOpStockMainInt = (int)dOpStockMainSerial;
                        bool boolHasExistingSerialData = dto.OPStockDetails != null && dto.OPStockDetails.Any(mc => mc.ItemSerialNoEntries != null && mc.ItemSerialNoEntries.Count > 0);
                        bool isFirstFY = CompSettings.CurFY == CompSettings.BegFY;

                        // Entry opens for a whole-number stock of at least 1, or in a later year
                        // when any entry already holds serial data. Example: stock 0 in a later
                        // year with 2 saved serials still opens, so they can be removed.
                        if (iOpStockMainInt != 0 || (!isFirstFY && boolHasExistingSerialData))
                        {
                            if (dto.OPStockDetails != null)
                            {
                                var listMCCode = new HashSet<long>();
                                foreach (var op in dto.OPStockDetails)
                                {
                                    long mcCode = MasterHelper.masterName2CodeIfExist(op.MCName, MasterConstants.MC_MAST);
                                    if (mcCode != 0) listMCCode.Add(mcCode);
                                }
                                foreach (var op in dto.OPStockDetails)
                                {
                                    if (op.ItemSerialNoEntries != null)
                                    {
                                        MasterHelper.masterName2CodeIfExist(op.MCName, MasterConstants.MC_MAST);
                                    }
                                }
                            }
                            // The serial-number page result decides whether the chain continues.
                            blnFlag = getItemSerialNumberWiseOpDet(dto);
                        }
                        else
                        {
                            if (dto.OPStockDetails != null)
                            {
                                // Zero stock in the first year, or in a later year with no saved
                                // serials, clears serial entries on every line.
                                foreach (var op in dto.OPStockDetails) op.ItemSerialNoEntries = new List<ItemSerialNoDetail>();
                            }
                        }
                    }
                }
                else
                {
                    if (dto.OPStockDetails != null)
                    {
                        foreach (var op in dto.OPStockDetails) op.ItemSerialNoEntries = new List<ItemSerialNoDetail>();
                    }
                }
            }

            if (blnFlag)
            {
                bool boolEnableMultiParamStock = CompSettings.EnableMultiParamStock;
                bool boolIsParameterEnabled = IsParameterEnabled;
                double dOpStockMainParam = 0;
                double.TryParse(OpStockMainUnit, out dOpStockMainParam);
                bool ifOpStockNotZeroParam = CommonFnc.ifNotZero(dOpStockMainParam);
                bool isFirstFYParam = CompSettings.CurFY == CompSettings.BegFY;
                // Sums parameter rows over all stock entries; for example, entries with 2 and 3
                // rows give 5. A later year with a non-zero total keeps the page open even when
                // stock is zero.
                int paramCount = 0;
                if (dto.OPStockDetails != null)
                {
                    foreach (var op in dto.OPStockDetails)
                    {
                        if (op.ParamStockEntries != null) paramCount += op.ParamStockEntries.Count;
                    }
                }

                if (boolEnableMultiParamStock && boolIsParameterEnabled)
                {
                    // Mirrors the serial rule: non-zero stock, or a later year with existing
                    // parameter rows, opens the parameter page. Otherwise the rows are cleared.
                    if (ifOpStockNotZeroParam || (!isFirstFYParam && paramCount > 0))
                    {
                        if (dto.OPStockDetails != null)
                        {
                            var listMCCode = new HashSet<long>();
                            foreach (var op in dto.OPStockDetails)
                            {
                                long mcCode = MasterHelper.masterName2CodeIfExist(op.MCName, MasterConstants.MC_MAST);
                                if (mcCode != 0) listMCCode.Add(mcCode);
                            }
                        }
                        // A false result from the parameter page ends the chain.
                        blnFlag = getMultiParamOpStockDetSync(dto);
                    }
                    else
                    {
                        if (dto.OPStockDetails != null)
                        {
                            foreach (var op in dto.OPStockDetails) op.ParamStockEntries = new List<ParamStockDetails>();
                        }
                    }
                }
                else
                {
                    if (dto.OPStockDetails != null)
                    {
                        foreach (var op in dto.OPStockDetails) op.ParamStockEntries = new List<ParamStockDetails>();
                    }
                }
            }

            if (blnFlag && CompSettings.MultipleItemAlias)
            {
                // The alias page runs before validation because it is what writes
                // dto.MultipleItemAliases when confirmed.
                blnFlag = showItemAddAlias(dto);
            }

            if (blnFlag && CompSettings.MultipleItemAlias)
            {
                // Validation runs only if the alias page was confirmed, since a cancelled page
                // already set blnFlag to false.
                blnFlag = validateMultipleItemAliases(dto);
            }

            if (blnFlag && CompSettings.MultiplePriceList)
            {
                // Current name and units are copied onto the dto so the sale price page works with
                // unsaved edits; getItemPrices is called with 9 here and 2 in the purchase block.
                dto.Name = Name;
                dto.DefaultPricesAppliedOnSales = (short)CommonFunctions.PricingStr2Type(SalePriceAppliedOn);
                dto.MainUnitName = SelectedUnit;
                dto.AltUnitName = SelectedAltUnit;
                dto.PackingUnitName = PackagingUnit;
                blnFlag = getItemPrices(dto, 9);
            }

            // Purchase prices follow the same pattern, using the purchase applied-on setting
            // instead of the sale one.
            if (blnFlag && CompSettings.MultiplePriceListForPurc)
            {
                dto.Name = Name;
                dto.DefaultPricesAppliedOnPurc = (short)CommonFunctions.PricingStr2Type(PurcPriceAppliedOn);
                dto.MainUnitName = SelectedUnit;
                dto.AltUnitName = SelectedAltUnit;
                dto.PackingUnitName = PackagingUnit;
                blnFlag = getItemPrices(dto, 2);
            }

            if (blnFlag)
            {
                // Date-wise prices are asked for when enabled and either sale or purchase pricing
                // mode is 0. _dateWiseEntry is set even if the page returned false.
                if (CompSettings.EnableDatewisePricing && !_dateWiseEntry && (CompSettings.PricingMode == 0 || CompSettings.PricingModeForPurc == 0))
                {
                    blnFlag = getDateWiseItemPrices(dto);
                    _dateWiseEntry = true;
                }
            }

            if (blnFlag)
            {
                // Each policy member is invoked and its result is called again. A restricted
                // branch user is an initialized session, not a super user, holding the
                // specify-branch permission.
                bool hasMultiBranchDet = UserSession.isInitialized && !UserPolicy.isSuperUser()() && GeneralPermissionPolicy.specifyBranch()();
                // Branch-wise prices are offered only to super users, setups with no users, or
                // users not restricted as above.
                bool allBranchesAccess = UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()() || !hasMultiBranchDet;

                // Same pricing-mode gate as the date-wise step; _branchWiseEntry is then set
                // regardless of the page result.
                if (CompSettings.MaintainMultiBranchDet && allBranchesAccess && !_branchWiseEntry && (CompSettings.PricingMode == 0 || CompSettings.PricingModeForPurc == 0))
                {
                    blnFlag = getBranchWiseItemPrices(dto);
                    _branchWiseEntry = true;
                }
            }

            if (blnFlag && CompSettings.Brokers && CompSettings.BrokerageLevel == 1)
            {
                // Broker details are gathered only when brokers are on and BrokerageLevel is 1.
                blnFlag = getBrokerDetailsForItemMast(dto);
            }

            if (blnFlag)
            {
                // When SalePurcAccWith is 1, any non-zero posting option needs a valid sales
                // account; otherwise only option 1 does. Example: option 2 is checked in the first
                // case but skipped in the second.
                int salesOptionNo = CommonFunctions.GetSpecifyTypeStr2No(AccPostingOptionForSale);
                if (CompSettings.SalePurcAccWith == 1)
                {
                    if (salesOptionNo != 0)
                    {
                        // A blank name becomes an empty string after the null guard and so fails
                        // the existence check.
                        if (!MasterHelper.MasterNameExist(AccPostingForSale?.Trim() ?? "", MasterConstants.ACC_MAST, false))
                        {
                            blnFlag = false;
                            PopupService.Instance.FieldInvalidMsg("Invalid Sales Account.", "Invalid Data !!");
                        }
                    }
                }
                else
                {
                    if (salesOptionNo == 1)
                    {
                        if (!MasterHelper.MasterNameExist(AccPostingForSale?.Trim() ?? "", MasterConstants.ACC_MAST, false))
                        {
                            blnFlag = false;
                            PopupService.Instance.FieldInvalidMsg("Invalid Sales Account.", "Invalid Data !!");
                        }
                    }
                }
            }

            // The purchase account is checked only for posting option 1, whatever SalePurcAccWith
            // holds.
            if (blnFlag && CommonFunctions.GetSpecifyTypeStr2No(AccPostingOptionForPurc) == 1)
            {
                if (!MasterHelper.MasterNameExist(AccPostingForPurc?.Trim() ?? "", MasterConstants.ACC_MAST, false))
                {
                    blnFlag = false;
                    PopupService.Instance.FieldInvalidMsg("Invalid Purchase Account.", "Invalid Data !!");
                }
            }

            // A default warehouse name is required to exist in the MC master only when MC is kept
            // at item level and a default MC is assigned.
            if (blnFlag && CompSettings.MCAtItemLevel && AssignDefaultMC)
            {
                if (!MasterHelper.MasterNameExist(DefaultMCName?.Trim() ?? "", MasterConstants.MC_MAST, false))
                {
                    blnFlag = false;
                    PopupService.Instance.FieldInvalidMsg("Invalid Warehouse !", "Invalid Data !!");
                }
            }

            if (blnFlag && CompSettings.SalesTaxReports && _warningAlarms != null)
            {
                // BlankHSNinItem: 1 ignores a blank HSN, 3 refuses with an error, 2 asks the user.
                // Any other value lets a blank HSN pass silently. Both refusal paths send focus to
                // the ItemHSN field.
                if (_warningAlarms.BlankHSNinItem != 1 && string.IsNullOrWhiteSpace(ItemHSN))
                {
                    if (_warningAlarms.BlankHSNinItem == 3)
                    {
                        PopupService.Instance.ShowError("Blank HSN/SAC", "Please specify HSN/SAC No.");
                        FocusRequested?.Invoke(this, "ItemHSN");
                        blnFlag = false;
                    }
                    else if (_warningAlarms.BlankHSNinItem == 2)
                    {
                        if (!PopupService.Instance.AskYesNo("You have not entered HSN/SAC. Do you want to continue ?", "Blank HSN/SAC"))
                        {
                            FocusRequested?.Invoke(this, "ItemHSN");
                            blnFlag = false;
                        }
                    }
                }
            }

            if (blnFlag && CompSettings.EnableItemMastNotes)
            {
                // The notes page result is not assigned to blnFlag, so it cannot stop the save.
                showNotesSync(dto);
            }

            if (blnFlag)
            {
                // Runs whenever earlier steps pass; it returns true by itself when master series
                // grouping does not apply.
                blnFlag = showMasterSeriesGroup(dto);
            }

            if (blnFlag && CompSettings.EnableItemSPFromPP && !CompSettings.ShowSPFromPPAtVchSaving)
            {
                // When _mode is 1, SPFromPPMode is set to 1 before the configuration page reads
                // the dto.
                if (_mode == 1) dto.SPFromPPMode = 1;
                blnFlag = getItemSPFromPPConfigDet(dto);
            }

            return blnFlag;
        }

        #endregion

        #region Get Item SP From PP Config Det

        /// <summary>
        /// Opens the sale-price-from-purchase-price configuration page for the dto. On a confirmed
        /// close it copies the six result values into the _spFromPP fields, not into the dto.
        /// Returns entryDone, so both a cancelled and a force-closed page give false.
        /// </summary>
        private bool getItemSPFromPPConfigDet(ItemDTO dto)
        {
            var configPage = new Presentation.Views.Config_ItemSalesPrice();
            configPage.setData(dto, dto.EnableMRPWiseStock, dto.EnableMultiParamStock);
            bool isComplete = false;
            bool entryDone = false;

            configPage.viewModel.RequestClose += () =>
            {
                entryDone = configPage.entryDone;
                if (entryDone)
                {
                    var result = configPage.getData();
                    _spFromPPLevel = result.SPFromPPLevel;
                    _spFromPPMode = result.SPFromPPMode;
                    _spFromPPValue = result.SPFromPPValue;
                    _spFromPPRoundOffLimit = result.SPFromPPRoundOffLimit;
                    _spFromPPRoundOffNearestTo = result.SPFromPPRoundOffNearestTo;
                    _spFromPPBasis = result.SPFromPPBasis;
                }
                ClosePopup();
                isComplete = true;
            };

            CurrentPopupPage = configPage;
            IsPopupOverlayOpen = true;

            // Invoking an empty action at Background priority makes the dispatcher first process
            // queued higher-priority work such as input and rendering. This lets the page run
            // while this method waits for isComplete or PopupForceClosed.
            while (!isComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            return entryDone;
        }

        #endregion

        #region Show Master Series Group

        /// <summary>
        /// Opens the master series group tagging page for the dto. It returns true without a page
        /// when the feature or tagging is off, when lookups throw, or when the page or its view
        /// model cannot be created.
        /// </summary>
        private bool showMasterSeriesGroup(ItemDTO dto)
        {
            if (!CompSettings.EnableMasterSeriesGroup)
                return true;

            bool enableMasterSeriesTagging;
            try
            {
                // An exception while reading the tagging setting is treated as tagging off, so it
                // does not block the save.
                enableMasterSeriesTagging = BusyObj.os.IfMasterSeriesTaggingEnableInMasterType((short)MasterType.Item);
            }
            catch
            {
                enableMasterSeriesTagging = false;
            }

            if (!enableMasterSeriesTagging)
                return true;

            long userMasterSeriesCode = 0;
            try
            {
                // A failed lookup is treated as the user having no own group, which leads to the
                // tagging page.
                userMasterSeriesCode = BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
            }
            catch
            {
                userMasterSeriesCode = 0;
            }

            // A user tied to a group gets no page. When _mode is 1 the group name is prefilled if
            // it resolves, and the dto receives the current MasterSeriesGroupCol.
            if (userMasterSeriesCode != 0)
            {
                if (_mode == 1)
                {
                    string userMasterSeriesName = MasterHelper.masterCode2NameIfExist(userMasterSeriesCode);
                    if (!string.IsNullOrWhiteSpace(userMasterSeriesName))
                        MasterSeriesGroupCol = userMasterSeriesName;
                }
                if (dto != null) dto.MasterSeriesGroup = MasterSeriesGroupCol;
                return true;
            }

            FrmTagMasterSeries secPage;
            try
            {
                secPage = new FrmTagMasterSeries(3);
            }
            catch
            {
                return true;
            }

            var pageVm = secPage.DataContext as FrmTagMasterSeriesViewModel;
            if (pageVm == null) return true;

            // The grid is preloaded from the current MasterSeriesGroupCol, so reopening shows the
            // earlier selection.
            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            secPage.reloadGridFromViewModel();

            bool isComplete = false;
            bool isConfirmed = false;

            pageVm.RequestClose += (s, e) =>
            {
                if (e.IsSaved)
                {
                    // Only a saved close writes the selection back to the field and the dto.
                    MasterSeriesGroupCol = pageVm.getAccCatCol();
                    if (dto != null) dto.MasterSeriesGroup = MasterSeriesGroupCol;
                    isConfirmed = true;
                }
                ClosePopup();
                isComplete = true;
            };

            CurrentPopupPage = secPage;
            IsPopupOverlayOpen = true;

            while (!isComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // Saved gives true. A normal cancel gives false, because PopupForceClosed is false. A
            // forced close gives true.
            return isConfirmed ? true : PopupForceClosed;
        }

        #endregion

        #region Validate Multiple Item Aliases

        /// <summary>
        /// Checks the dto's multiple aliases in four passes and stops at the first problem. Blank
        /// aliases are skipped. A match on code 0 means not found, and a match on _code is the item
        /// itself, so both are allowed. An empty or missing list passes.
        /// </summary>
        private bool validateMultipleItemAliases(ItemDTO dto)
        {
            var multiItemAlias = dto?.MultipleItemAliases;
            if (multiItemAlias == null || multiItemAlias.Count == 0)
                return true;

            string invalidMsg = null;

            foreach (var item in multiItemAlias)
            {
                string aliasVal = item?.Alias;
                if (CommonFnc.BlankStr(aliasVal)) continue;

                // The comparison is ordinal, so "Abc" and "ABC" do not match in this pass.
                if (string.Equals(dto.Alias ?? "", aliasVal, StringComparison.Ordinal))
                {
                    invalidMsg = " Item Alias Already exist.";
                    break;
                }
                if (string.Equals(dto.Name ?? "", aliasVal, StringComparison.Ordinal))
                {
                    invalidMsg = "Item Alias and MasterName cannot be same.";
                    break;
                }
            }

            if (invalidMsg == null)
            {
                foreach (var item in multiItemAlias)
                {
                    string aliasVal = item?.Alias;
                    if (CommonFnc.BlankStr(aliasVal)) continue;

                    // Second pass: the alias must not be the primary alias of another item.
                    long mstCode = MasterHelper.masterAlias2Code(aliasVal, MasterConstants.ITEM_MAST);
                    if (mstCode != 0 && mstCode != _code)
                    {
                        invalidMsg = "Item Alias (" + aliasVal + ") already exist in Item (" + MasterHelper.masterCode2NameIfExist(mstCode) + ").";
                        break;
                    }
                }
            }

            if (invalidMsg == null)
            {
                foreach (var item in multiItemAlias)
                {
                    string aliasVal = item?.Alias;
                    if (CommonFnc.BlankStr(aliasVal)) continue;

                    // Third pass: the alias must not be the name of another item.
                    long mstCodeName = MasterHelper.masterName2CodeIfExist(aliasVal, MasterConstants.ITEM_MAST);
                    if (mstCodeName != 0 && mstCodeName != _code)
                    {
                        invalidMsg = "Item Multiple Alias (" + aliasVal + ") already exist in \'" + MasterHelper.masterCode2NameIfExist(mstCodeName) + "\'.";
                        break;
                    }
                }
            }

            if (invalidMsg == null)
            {
                foreach (var item in multiItemAlias)
                {
                    string aliasVal = item?.Alias;
                    if (CommonFnc.BlankStr(aliasVal)) continue;

                    string currMstName;
                    // Fourth pass: the alias must not already be one of another item's multiple
                    // aliases; the name output is not used.
                    long currCode = MasterHelper.masterMultipleAlias2CodeIfExist(aliasVal, MasterConstants.ITEM_MAST, out currMstName);

                    if (currCode != 0 && currCode != _code)
                    {
                        invalidMsg = "Item Alias (" + aliasVal + ") already exist in Item (" + MasterHelper.masterCode2NameIfExist(currCode) + ").";
                        break;
                    }
                }
            }

            // Only the first message found is shown, and false stops the save chain.
            if (invalidMsg != null)
            {
                PopupService.Instance.FieldInvalidMsg(invalidMsg, "Invalid Data !!");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Opens the multiple-alias page prefilled from the dto and the _multipleItemAliases field.
        /// Returns true only on a confirmed close, which also stores the aliases on the field and
        /// the dto and saves the barcode-reading setting.
        /// </summary>
        private bool showItemAddAlias(ItemDTO dto)
        {
            var itemAddAliasPage = new Presentation.Views.FrmItemAddAlias();
            bool eBarcode = _masterService.getEnableBarcodeReadingForMultipleAlias();

            var data = new ItemAddAliasInput
            {
                ItemName = dto.Name,
                MasterAlias = dto.Alias,
                MainUnitName = dto.MainUnitName ?? dto.MainUnit,
                AltUnitName = dto.AltUnitName ?? dto.AltUnit,
                PackingUnitName = dto.PackingUnitName,
                EnableBarcodeReading = eBarcode,
                SelectOptions = "None",
                MultipleAliases = _multipleItemAliases ?? new List<Controller.DTOs.MultipleAlias>()
            };

            // With existing aliases, the selection option comes from the first alias's basis;
            // otherwise it stays "None".
            if (data.MultipleAliases.Count > 0)
            {
                var basis = data.MultipleAliases[0].MultipleAliasBasis;
                data.SelectOptions = Presentation.ViewModels.FrmItemAddAliasViewModel.GetSelectOptionFromBasis(basis);
            }

            itemAddAliasPage.SetData(data);

            bool isComplete = false;
            bool entryDone = false;

            var vmObj = itemAddAliasPage.DataContext;
            var vm = vmObj as Presentation.ViewModels.FrmItemAddAliasViewModel;

            if (vm != null)
            {
                vm.RequestClose += (s, e) =>
                {
                    if (vm.IsConfirmed)
                    {
                        var outputData = itemAddAliasPage.GetData();
                        // The returned aliases go into a new list, with an empty list when none
                        // come back. The field and the dto then share that same list.
                        _multipleItemAliases = outputData.MultipleAliases != null ? new List<Controller.DTOs.MultipleAlias>(outputData.MultipleAliases) : new List<Controller.DTOs.MultipleAlias>();
                        dto.MultipleItemAliases = _multipleItemAliases;
                        _masterService.updateEnableBarcodeReadingForMultipleAlias(outputData.EnableBarcodeReading);
                        entryDone = true;
                    }
                    else
                    {
                        entryDone = false;
                    }
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = itemAddAliasPage;
            IsPopupOverlayOpen = true;

            // The close handler is attached only when DataContext is a FrmItemAddAliasViewModel.
            // Without it, isComplete never becomes true and only PopupForceClosed ends this loop.
            while (!isComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            return entryDone;
        }

        #endregion
    }
}
