/*
 * Drives the stock journal voucher form: it runs the save and close commands, keeps the favourite
 * star in step with the favorites service, checks the header fields before saving, and prefills
 * empty header fields from the last voucher or from values cached on the form. Generated items
 * live in m_udtItemData, mirrored by the ItemsGenerated rows, and consumed items live in
 * m_udtRMData, mirrored by ItemsConsumed. The two consolidate methods merge duplicate lines in
 * each pair while keeping list and grid indexes aligned. Static helpers attach pending batch
 * references to a line, list the sub-detail columns an item tracks and compare two items on them.
 * Header checks stop at the first failing rule, while checkForDuplicateBatch looks for batch
 * numbers already stored for the item and for repeats within the voucher, following the company's
 * duplicate-batch setting.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Domain.Users.Policies;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using static Controller.Registry.ServiceRegistry;
using System.Linq;
using System.Data;
using System.Net.Mail;
using System.Windows;


namespace Presentation.ViewModels
{
    /// <summary>
    /// Stock Journal Voucher ViewModel
    /// </summary>
    public partial class frmStockJournalVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Commands

        public ICommand CloseCommand { get; }
        public ICommand AddVoucherCommand { get; }
        public ICommand ToggleStarCommand { get; }
        #endregion

        #region Command Execute Methods

        private void saveExecute()
        {
            // Saving is refused first when blockedInPrevFyView reports a blocked previous-year
            // view; only after that does saveRec run.
            if (blockedInPrevFyView())
                return;

            saveRec();
        }

        private void closeExecute()
        {
            // Close goes through the same path as the Escape key, so both share one quit
            // confirmation.
            escapeKeyHandler();
        }

        /// <summary>
        /// Once true, escapeKeyHandler treats the form as holding unsaved input in any input mode.
        /// </summary>
        public bool KeyPressed { get; set; }
        /// <summary>
        /// Asks for confirmation only when there is something to lose: in InputMode 1 when the
        /// first item row has a name, or in any mode once KeyPressed is true. Declining the prompt
        /// leaves the form open. Otherwise, or when there was nothing to lose, RequestClose is
        /// raised with empty arguments.
        /// </summary>
        public void escapeKeyHandler()
        {
            bool hasData = false;
            if (InputMode == 1 && hasItemData())
                hasData = true;
            else if (KeyPressed)
                hasData = true;

            if (hasData)
            {
                if (!Services.PopupService.Instance.ToQuitRec("Do you want to quit?", "Quit?")) { return; }

                // After the user has confirmed here, the navigation service is told to suppress
                // its next quit prompt, so the same question is not asked twice.
                Services.NavigationService.Instance.SuppressNextQuitPrompt();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only row 0 is checked, so a voucher whose first row is blank counts as having no item
        /// data even if later rows are filled.
        /// </summary>
        bool hasItemData()
        {
            return m_udtItemData != null
                   && m_udtItemData.Count > 0
                   && m_udtItemData[0] != null
                   && !CommonFnc.BlankStr(m_udtItemData[0].ItemName);
        }

        private void addVoucherExecute()
        {
        }

        private void toggleStarExecute()
        {
            // Nothing happens without a page title, because the title is the key the favorites
            // service stores. The local flag flips first and the service then toggles the same
            // title, so the two stay in step when they start in step.
            if (!string.IsNullOrEmpty(Labels.PageTitle))
            {
                IsStarred = !IsStarred;
                Services.FavoritesService.ToggleFavorite(Labels.PageTitle);
            }
        }

        public void UpdateStarState()
        {
            if (!string.IsNullOrEmpty(Labels.PageTitle))
            {
                // Just update state, don't toggle!
                isStarred = Services.FavoritesService.IsFavoriteByOriginalTitle(Labels.PageTitle);
                // The backing field is written and the notification raised by hand, so the view
                // refreshes from the stored favourite state without a toggle being sent.
                raisePropertyChanged(nameof(IsStarred));           
            }
        }

        private void onFavoriteRemoved(object sender, Services.FavoriteItem item)
        {
            // Check if this is the current page being removed WITHOUT clicking star
            if (item.OriginalTitle == Labels.PageTitle)
            {
                // Favorites can be removed from another screen. When the removed entry's original
                // title equals this page's title, the star is cleared here too, without calling
                // back into the favorites service.
                isStarred = false;
                raisePropertyChanged(nameof(IsStarred));
            }
        }

        // Handle favorites added from elsewhere
        private void onFavoriteAdded(object sender, Services.FavoriteItem item)
        {
            if (item.OriginalTitle == Labels.PageTitle)
            {
                // Mirror of onFavoriteRemoved: the star is set when the same title is added
                // elsewhere.
                isStarred = true;
                raisePropertyChanged(nameof(IsStarred));
            }
        }

        #endregion

        public static ReferenceDTO initUdtReference()
        {
            // Each call returns a new default ReferenceDTO, so callers never share one instance.
            return new ReferenceDTO();
        }

        #region Validation Methods

        /// <summary>
        /// Checks if header entries are valid
        /// </summary>
        public bool checkHeaderEntries()
        {
            // Series validation
            if (CommonFnc.BlankStr(seriesName))
            {
                // Rules are checked in a fixed order, and the method returns false at the first
                // failure after showing its popup, so the user sees one message at a time. A true
                // result means every header rule passed. The series must be chosen before its code
                // can be checked.
                Services.PopupService.Instance.ShowWarning("Validation Error", "Please select a Series.");
                return false;
            }

            // A series name alone is not enough: the series code must also be registered for this
            // voucher type in the master data.
            if (!new MasterService().seriesExistForVch(Convert.ToInt64(_vchSeriesCode), (int)_vchType))
            {
                Services.PopupService.Instance.FieldInvalidMsg("Invalid Voucher Series.");
                return false;
            }

            if (!Date.HasValue)
            {
                Services.PopupService.Instance.ShowWarning("Validation Error", "Date is required.");
                return false;
            }

            // Date.HasValue was checked just above, so reading Value here cannot throw.
            DateTime dtVchDate = Date.Value;

            // Validate date range for current financial year
            string errMsg;
            if (!Helpers.CommonFunctions.ValidDateInCurFY(dtVchDate, "Voucher Date", out errMsg))
            {
                Services.PopupService.Instance.FieldInvalidMsg(errMsg);
                return false;
            }

            // Date freeze validation
            FreezingService.ReloadFreezeConfig();
            string freezeMsg;
            // The freeze configuration is reloaded right before this check, so a freeze set after
            // the form opened is applied. The check covers voucher type, series and date together.
            if (FreezingService.IsDateFrozen(_vchType, _vchSeriesCode, dtVchDate, out freezeMsg))
            {
                Services.PopupService.Instance.ShowWarning("Cannot Save", freezeMsg);
                return false;
            }

            // Back date entry validation
            if (!UserPolicy.isSuperUser()())
            {
                // Back-date rules apply only to users the policy does not mark as super user. The
                // policy receives the last voucher date and the current financial year, and
                // returns a pair: the first item allows the entry and the second holds an optional
                // message.
                DateTime lastVchDate = CommonFnc.getLastVchDate();
                var backDateResult = BackDatePolicy.canCreateBackDateVch(_vchType, _vchSeriesCode, dtVchDate, lastVchDate, GlobalVars.curFy)();
                if (!backDateResult.Item1)
                {
                    // When the policy supplies no message, a default text is shown instead.
                    Services.PopupService.Instance.ShowError("Back Date Entry!", !String.IsNullOrEmpty(backDateResult.Item2) ? backDateResult.Item2 : "You are not allowed to make backdate entries of this voucher");
                    return false;
                }
            }

            // Voucher number validation
            if (!txtVchNo_ValidateEntry())
                return false;

            // Numbering limitation validation
            bool showAskYesNo;
            // The automatic-numbering limitation is checked only when both the numbering settings
            // and the voucher's old data are loaded. Without either one, this step is skipped and
            // validation goes on.
            if (m_udtVchNum != null && _oldVchData != null)
            {
                if (!new OtherServices().checkLimitationForAutomaticVchNo(_oldVchData, m_udtVchNum, out string m_ErrMsg, out showAskYesNo, dtVchDate))
                {
                    Services.PopupService.Instance.FieldInvalidMsg(m_ErrMsg, "Can't Proceed !");
                    // RequestFocusOnVchNo lets the view move the cursor back to the voucher number
                    // that failed.
                    RequestFocusOnVchNo?.Invoke(this, EventArgs.Empty);
                    return false;
                }

                // A passing check can still carry a message. When showAskYesNo is set and a
                // message exists, it is shown as a plain warning and validation continues.
                if (showAskYesNo && !CommonFnc.BlankStr(m_ErrMsg))
                {
                    Services.PopupService.Instance.ShowWarning("Warning", m_ErrMsg);
                }
            }

            // Material Centre validation
            if (ShowWarehouse)
            {
                // Both warehouse codes are required only while the warehouse fields are shown. A
                // code of 0 means no warehouse was resolved, and the matching focus event sends
                // the user to that field.
                if (m_GenMCCode == 0)
                {
                    Services.PopupService.Instance.FieldInvalidMsg("Invalid Warehouse.(Generated)");
                    RequestFocusOnGenMC?.Invoke(this, EventArgs.Empty);
                    return false;
                }

                if (m_ConMCCode == 0)
                {
                    Services.PopupService.Instance.FieldInvalidMsg("Invalid Warehouse.(Consumed)");
                    RequestFocusOnConMC?.Invoke(this, EventArgs.Empty);
                    return false;
                }
            }

            return true;
        }                        

      

        #endregion

        #region Events
        /// <summary>
        /// These events are raised by the validation code, so keyboard focus is moved by the view
        /// rather than by the view model.
        /// </summary>
        public event EventHandler RequestFocusOnVchNo;
        public event EventHandler RequestFocusOnGenMC;
        public event EventHandler RequestFocusOnConMC;
        public event EventHandler RequestFormOpenFocus;
        public event EventHandler RequestRefreshItemList;
        #endregion

        #region Repeat Function

        /// <summary>
        /// Cache current form field values as the repeat source for F5/F6/F7 functions.
        /// </summary>
        public void updateRepeatVars()
        {
            // Snapshots the header as the values the repeat keys will offer later. Null fields are
            // stored as empty strings, so repeatData can assign them without null checks.
            _repeatVchSeriesName = seriesName ?? string.Empty;
            _repeatVchNo = vchNumber ?? string.Empty;
            _repeatMasterName1 = matCentreGenerated ?? string.Empty;
            // The second master name is cleared rather than copied.
            _repeatMasterName2 = string.Empty;
            _repeatMatCentreCon = matCentreConsumed  ?? string.Empty;
            _repeatNarration1 = narration ?? string.Empty;

            // vchDate text is parsed only in dd-MM-yyyy form with the invariant culture. If
            // parsing fails, the previously cached date is kept while the other fields are still
            // replaced.
            if (DateTime.TryParseExact(vchDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime tmpDate))
                _repeatVchDate = tmpDate;
            // The flag is set even when the date did not parse, which lets setLastVchDet use the
            // cached names.
            _repeatDataLoaded = true;
        }

        /// <summary>
        /// Load the last saved vch repeat info. Called once on EntryLoaded when a new form is opening.
        /// </summary>
        void loadRepeatDataByVchType()
        {
            // Input mode 2 returns at once, so the last voucher is looked up only in other modes.
            if (_inputMode == 2) return;
            // Any exception from the lookup or the copy is caught and ignored. Fields copied
            // before the failure stay set, but _repeatDataLoaded is not raised.
            try
            {
                // The true argument is passed through to getLastVch. When there is no previous
                // voucher of this type, the method returns and _repeatDataLoaded keeps its earlier
                // value.
                InvoiceDTO m_LastVch = new VchSeriesConfigService().getLastVch(_vchType, true);
                if (m_LastVch is null) return;
                _repeatVchSeriesName = m_LastVch.VchSeriesName ?? string.Empty;
                _repeatVchNo = m_LastVch.VchNo ?? string.Empty;
                _repeatMasterName1 = m_LastVch.MasterName1 ?? string.Empty;
                _repeatMatCentreCon = m_LastVch.ConMCName ?? string.Empty;
                // Narration comes from the optional other-info details and falls back to empty
                // when those are missing.
                _repeatNarration1 = m_LastVch.VchOtherInfoDetails?.Narration1 ?? string.Empty;
                _repeatVchDate = m_LastVch.Date;
                _repeatDataLoaded = true;
            }
            catch { }
        }

        private void setLastVchDet()
        {
            // Runs only outside input mode 2, and only after one of the two methods above has
            // loaded repeat data.
            if (_inputMode == 2) return;
            if (!_repeatDataLoaded) return;

            // An empty warehouse field is filled from the cached name only while that name is
            // still in MatCentreList, so a warehouse that no longer exists is not put back.
            // Assignment goes through the property, not the backing field.
            if (string.IsNullOrWhiteSpace(matCentreGenerated) && !string.IsNullOrWhiteSpace(_repeatMasterName1))
            {
                if (MatCentreList.Contains(_repeatMasterName1))
                    MatCentreGenerated = _repeatMasterName1;
            }
            if (string.IsNullOrWhiteSpace(matCentreConsumed) && !string.IsNullOrWhiteSpace(_repeatMatCentreCon))
            {
                if (MatCentreList.Contains(_repeatMatCentreCon))
                    MatCentreConsumed = _repeatMatCentreCon;
            }
        }
        /// <summary>
        /// BOM has no case in repeatData, so requesting it changes nothing.
        /// </summary>
        public enum RepeatField { VchSeries, VchNo, MCName, Narration, BOM }
        /// <summary>
        /// Apply the repeat value for the requested field, but only if the field
        /// currently contains no user-entered text. Called from View on F5/F6/F7.
        /// Also called from EntryLoaded to pre-fill on new form.
        /// </summary>
        public void repeatData(RepeatField field)
        {
            // Each case fills its field only while the field is blank, so pressing a repeat key
            // never overwrites typed text.
            switch (field)
            {
                case RepeatField.VchSeries:
                    if (CommonFnc.BlankStr(seriesName))
                        SeriesName = _repeatVchSeriesName;
                    break;
                case RepeatField.VchNo:
                    // The voucher number is repeated only when numbering settings exist and
                    // NumberingType is not 1. With NumberingType 1 the field is never filled from
                    // the cache.
                    if (m_udtVchNum != null && m_udtVchNum.NumberingType != 1 && CommonFnc.BlankStr(vchNumber))
                        VchNumber = _repeatVchNo;
                    break;
                case RepeatField.MCName:
                    if (CommonFnc.BlankStr(matCentreGenerated))
                        MatCentreGenerated = _repeatMasterName1;
                    break;
                case RepeatField.Narration:
                    if (CommonFnc.BlankStr(narration))
                        Narration = _repeatNarration1;
                    break;

            }
        }

        #endregion

        /// <summary>
        /// Reloads the form from the current _vchCode, passing false as the second argument of
        /// loadDataFromObject.
        /// </summary>
        public void loadVars() => loadDataFromObject(_vchCode, false);

        #region Conversion method
        public static void allocateBatchRef2Item(ItemDetail p_ItemData, bool p_QtyIn, List<AORADTO> pendingBatchesGenerated, List<AORADTO> pendingBatchesConsumed)
        {
            // Rebuilds the line's batch list from scratch: an existing list is cleared in place
            // and a missing one is created, so earlier allocations never linger.
            if (p_ItemData.tmpItemBatchesDet == null)
                p_ItemData.tmpItemBatchesDet = new List<BatchReference>();
            else
                p_ItemData.tmpItemBatchesDet.Clear();

            // p_QtyIn picks the generated pending batches; otherwise the consumed ones are used.
            List<AORADTO> source = p_QtyIn ? pendingBatchesGenerated : pendingBatchesConsumed;

            // With no pending batches, the line ends with an empty list, not null.
            if (source == null || source.Count == 0)
                return;

            // A line with no item master uses code 0, so it only matches pending entries whose
            // MasterCode1 is 0.
            int itemCode = p_ItemData.tmpItemMast?.tmpCode ?? 0;


            for (int i = 0; i < source.Count; i++)
            {
                var sourceItem = source[i];
                // Pending entries for other items, or with no references, are skipped.
                if (itemCode != sourceItem.MasterCode1 || sourceItem.RefArr == null)
                    continue;

                for (int j = 0; j < sourceItem.RefArr.Count; j++)
                {
                    var r = sourceItem.RefArr[j];
                    // Row numbers above STOCK_TRANSFER_OFFSET have the offset removed before
                    // comparison, so a reference stored at offset + 3 matches line SrNo 3. Lower
                    // values are used unchanged.
                    int cleanItemSrNo = r.ItemSrNo > STOCK_TRANSFER_OFFSET ? r.ItemSrNo - STOCK_TRANSFER_OFFSET : r.ItemSrNo;

                    if (p_ItemData.SrNo != cleanItemSrNo)
                        continue;

                    // Batch numbers are trimmed before comparison and storage, and a null number
                    // becomes an empty string.
                    string batchNo = (r.No ?? string.Empty).Trim();
                    bool exists = false;
                    // This linear scan keeps the first reference for each batch number. Later
                    // references with the same trimmed number, as judged by CommonFnc.CompareStr,
                    // are dropped.
                    foreach (var existing in p_ItemData.tmpItemBatchesDet)
                    {
                        if (CommonFnc.CompareStr((existing.BatchNo ?? string.Empty).Trim(), batchNo, false) == 0)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (exists)
                        continue;

                    // ItemCode and MasterCode1 both take tmpMasterCode1, and Qty and Value1 both
                    // take Value1, so the batch carries these values under two names each.
                    p_ItemData.tmpItemBatchesDet.Add(new BatchReference
                    {
                        SrNo = r.SrNo,
                        BatchNo = batchNo,
                        Date = r.Date,
                        ExpiryDate = r.DueDate,
                        Qty = r.Value1,
                        QtyAltUnit = r.Value2,
                        MainUnitPrice = r.MainTranPrice,
                        AltUnitPrice = r.AltTranPrice,
                        ItemSrNo = cleanItemSrNo,
                        MfgDate = r.MfgDate,
                        ItemMRP = r.MRP,
                        SalesPrice = r.SalePrice,
                        BatchNarration = r.RefNarration ?? string.Empty,
                        VchType = (short)r.VchType,
                        VchCode = (int)r.tmpVchCode,
                        ItemCode = r.tmpMasterCode1,
                        MCCode = r.tmpMCCode,
                        MasterCode1 = r.tmpMasterCode1,
                        MasterCode2 = r.tmpMasterCode2,
                        Value1 = r.Value1,
                        Value2 = r.Value2,
                        NewRefAmount = r.NewRefAmount,
                        BatchConFactor = r.tmpBatchConFactor
                    });
                }
            }
        }

        #endregion

        #region Items Entry

        #region Sub-detail columns enabled in ItemMast (Batch / SrNo / MRP / Param / BCN)

        /// <summary>
        /// Returns the list of sub-detail column names that are enabled for the given item.
        /// A column is considered "enabled" when the company-level flag is on
        /// AND the individual item has tracking turned on for it.
        /// </summary>
        public static List<string> getSubDetailsColEnabledInItemMast(ItemDTO p_ItemMast, int p_VchType = 0)
        {
            List<string> enabled = new List<string>();
            // A null item yields an empty list rather than null.
            if (p_ItemMast == null) return enabled;

            // Columns are added in a fixed order (Batch, SrNo, MRP, then Param or BCN), and each
            // needs both the company switch and the item's own switch. For example, an item with
            // batch and MRP tracking under matching company settings gives ["Batch", "MRP"].
            if (CompSettings.BatchByBatch && p_ItemMast.BatchByBatchDetails) enabled.Add("Batch");
            if (CompSettings.EnableSerialNoTracking && p_ItemMast.MaintainItemSrNoTracking) enabled.Add("SrNo");
            if (CompSettings.EnableMRPWiseStock && p_ItemMast.EnableMRPWiseStock) enabled.Add("MRP");

            if (CompSettings.EnableMultiParamStock && p_ItemMast.EnableMultiParamStock)
            {
                // With BCN generation on, order and quotation voucher types get "Param" and every
                // other type gets "BCN". With it off, the column is always "Param".
                if (CompSettings.EnableParamBCNGeneration)
                {
                    if (p_VchType == VoucherConstants.SALE_ORDER || p_VchType == VoucherConstants.PURCHASE_ORDER || p_VchType == VoucherConstants.SALE_QUOTATION || p_VchType == VoucherConstants.PURCHASE_QUOTATION)
                        enabled.Add("Param");
                    else
                        enabled.Add("BCN");
                }
                else
                {
                    enabled.Add("Param");
                }
            }

            return enabled;
        }

        /// <summary>
        /// Returns true when both items have the same set of enabled sub-detail columns
        /// and every column's data-type (Batch/SrNo/MRP/Param/BCN) matches position-by-position.
        /// </summary>
        public static bool compareItemMastSubDetailsForConsolidation(
            ItemDTO p_ItemMast1, ItemDTO p_ItemMast2,
            out bool moreThanOneSubDetailEnabled, out string subDetailStr, int p_VchType = 0)
        {
            // Both outputs are reset first, so they hold defined values on every return path.
            moreThanOneSubDetailEnabled = false;
            subDetailStr = string.Empty;

            List<string> list1 = getSubDetailsColEnabledInItemMast(p_ItemMast1, p_VchType);
            List<string> list2 = getSubDetailsColEnabledInItemMast(p_ItemMast2, p_VchType);

            // Different column counts mean the two items cannot be merged.
            if (list1.Count != list2.Count) return false;
            // The flag is raised even when the lists match. consolidateItems and
            // consolidateItemsRM refuse to merge when it is set.
            if (list1.Count > 1) moreThanOneSubDetailEnabled = true;

            for (int k = 0; k < list1.Count; k++)
            {
                // A position-by-position comparison works because both lists are built in the same
                // fixed order.
                if (CommonFnc.CompareStr(list1[k], list2[k], false) != 0) return false;
            }

            // subDetailStr names the column only when exactly one is enabled. With zero columns
            // the result is true and the string stays empty.
            if (list1.Count == 1) subDetailStr = list1[0];
            return true;
        }
        #endregion

        /// <summary>
        /// Consolidation of duplicate line items.
        /// Merges quantities and amounts for items with identical item name, unit, rate, MRP and MC.
        /// </summary>
        public void consolidateItems()
        {
            // m_Consolidation stays true for the whole merge and is reset in finally even if an
            // exception escapes.
            m_Consolidation = true;
            try
            {
                int count = m_udtItemData.Count;
                // Walks from the last row down to row 1 and merges each row into the first earlier
                // row that matches, so RemoveAt(i) never shifts a row still to be visited.
                // Example: rows [A 2 @ 10, B 1 @ 5, A 3 @ 10] merge row 2 into row 0, leaving [A 5
                // @ 10 amount 50, B 1 @ 5].
                for (int i = count - 1; i >= 1; i--)
                {
                    var ii = m_udtItemData[i];
                    // Rows without a resolved item master are never merged into an earlier row.
                    if ((ii.tmpItemMast?.tmpCode ?? 0) == 0) continue;

                    // showAltValues is fixed at false, so the base Price and ItemMRP are compared.
                    bool showAltValues = false;
                    double rate  = showAltValues ? ii.PriceAltCur   : ii.Price;
                    double mrp = showAltValues ? ii.ItemMRPAltCur : ii.ItemMRP;
                    long   mc    = ii.tmpMCCode;

                    for (int j = 0; j < i; j++)
                    {
                        var jj = m_udtItemData[j];

                        double jjRate = showAltValues ? jj.PriceAltCur   : jj.Price;
                        double jjMrp = showAltValues ? jj.ItemMRPAltCur : jj.ItemMRP;
                        long   jjMc    = jj.tmpMCCode;

                        bool itemNameMatch = CommonFnc.CompareStr(ii.ItemName, jj.ItemName, false) == 0;
                        bool unitMatch     = CommonFnc.CompareStr(ii.UnitName, jj.UnitName, false) == 0;
                        // Rates and MRPs are compared by passing their difference to
                        // CommonFnc.IfZero rather than by using ==.
                        bool rateEqual     = CommonFnc.IfZero(rate - jjRate);
                        bool mrpEqual      = CommonFnc.IfZero(mrp - jjMrp);
                        // The warehouse has to match only when m_MCAtItemLevel is set; otherwise
                        // lines from different warehouses can merge.
                        bool mcMatch       = !m_MCAtItemLevel || mc == jjMc;

                        if (!(itemNameMatch && unitMatch && rateEqual && mrpEqual && mcMatch))
                            continue;

                        bool lessThanTwoSubDetails = compareItemMastSubDetailsForConsolidation(
                            ii.tmpItemMast, jj.tmpItemMast,
                            out bool moreThanOneSubDetailEnabled, out string subDetailStrEnabled, _vchType);

                        // Items whose sub-detail columns differ, or that track more than one kind,
                        // stay as separate lines.
                        if (!lessThanTwoSubDetails || moreThanOneSubDetailEnabled)
                            continue;

                        var upd = m_udtItemData[j];
                        // Quantities in every unit and the amount are added into the earlier row
                        // j. The rate is left alone because both rows already share it.
                        double newQty     = m_udtItemData[j].Qty + ii.Qty;
                        double newMainQty = m_udtItemData[j].QtyMainUnit + ii.QtyMainUnit;
                        double newAltQty  = m_udtItemData[j].QtyAltUnit + ii.QtyAltUnit;
                        double newAmount  = m_udtItemData[j].Amt + ii.Amt;
                        upd.Qty          = newQty;
                        upd.QtyMainUnit  = newMainQty;
                        upd.QtyAltUnit   = newAltQty;
                        upd.Amt    = newAmount;
                        m_udtItemData[j] = upd;

                        // The grid row is updated only if one exists at that index.
                        // SuppressAltQtyUpdate is raised before the four assignments and lowered
                        // after them.
                        if (j < ItemsGenerated.Count)
                        {
                            var rowVM = ItemsGenerated[j];
                            rowVM.SuppressAltQtyUpdate = true;
                            rowVM.Qty          = newQty;
                            rowVM.QtyMainUnit  = newMainQty;
                            rowVM.QtyAltUnit   = newAltQty;
                            rowVM.Amount = newAmount;
                            rowVM.SuppressAltQtyUpdate = false;
                        }

                        // Only the single enabled sub-detail kind is merged from both rows into
                        // row j. MRP tracking, or no sub-detail at all, needs nothing beyond the
                        // summed quantities.
                        switch (subDetailStrEnabled)
                        {
                            case "Batch":
                                m_udtItemData[j].tmpItemBatchesDet = OtherServices.consolidateBatch(ii, jj);
                                break;
                            case "SrNo":
                                m_udtItemData[j].ItemSerialNoDet = OtherServices.consolidateItemSrNo(ii, jj);
                                break;
                            case "Param":
                                List<ParamStockDetails> paramDets = OtherServices.consolidateParams(ii, jj);
                                // The merged parameter details are cast to object because
                                // MultiParamStockDet is a list of objects.
                                m_udtItemData[j].MultiParamStockDet = paramDets.Cast<object>().ToList();
                                break;
                            case "BCN":
                                List<ParamStockDetails> paramDets2 = OtherServices.consolidateBCN(ii, jj);
                                m_udtItemData[j].MultiParamStockDet = paramDets2.Cast<object>().ToList();
                                break;
                            case "MRP":
                            default:
                                break;
                        }

                        // Row i is removed from the data list and, when present, from the grid.
                        // The inner loop then stops because row i no longer exists.
                        m_udtItemData.RemoveAt(i);
                        if (i < ItemsGenerated.Count)
                            ItemsGenerated.RemoveAt(i);

                        break;
                    }
                }
            }
            finally
            {
                m_Consolidation = false;
            }
        }

        /// <summary>
        /// Consolidates duplicate raw material lines (same item + rate + unit)
        /// by merging quantity, amount, batch details, sub-details (BCN/Param/SrNo/MRP).
        /// </summary>
        public void consolidateItemsRM()
        {
            // Applies the same merge as consolidateItems to the consumed lines in m_udtRMData and
            // their ItemsConsumed rows. The match rules, sub-detail handling and backward walk are
            // identical, so a rule changed in one method has to be changed in the other to keep
            // both lists treated alike.
            m_Consolidation = true;
            try
            {
                int count = m_udtRMData.Count;
                for (int i = count - 1; i >= 1; i--)
                {
                    var ii = m_udtRMData[i];
                    if ((ii.tmpItemMast?.tmpCode ?? 0) == 0) continue;

                    bool showAltValues = false;
                    double rate = showAltValues ? ii.PriceAltCur : ii.Price;
                    double mrp = showAltValues ? ii.ItemMRPAltCur : ii.ItemMRP;
                    long mc = ii.tmpMCCode;

                    for (int j = 0; j < i; j++)
                    {
                        var jj = m_udtRMData[j];

                        double jjRate = showAltValues ? jj.PriceAltCur : jj.Price;
                        double jjMrp = showAltValues ? jj.ItemMRPAltCur : jj.ItemMRP;
                        long jjMc = jj.tmpMCCode;

                        bool itemNameMatch = CommonFnc.CompareStr(ii.ItemName, jj.ItemName, false) == 0;
                        bool unitMatch = CommonFnc.CompareStr(ii.UnitName, jj.UnitName, false) == 0;
                        bool rateEqual = CommonFnc.IfZero(rate - jjRate);
                        bool mrpEqual = CommonFnc.IfZero(mrp - jjMrp);
                        bool mcMatch = !m_MCAtItemLevel || mc == jjMc;

                        if (!(itemNameMatch && unitMatch && rateEqual && mrpEqual && mcMatch))
                            continue;

                        bool lessThanTwoSubDetails = compareItemMastSubDetailsForConsolidation(
                            ii.tmpItemMast, jj.tmpItemMast,
                            out bool moreThanOneSubDetailEnabled, out string subDetailStrEnabled, _vchType);

                        if (!lessThanTwoSubDetails || moreThanOneSubDetailEnabled)
                            continue;

                        var upd = m_udtRMData[j];
                        double newQty = m_udtRMData[j].Qty + ii.Qty;
                        double newMainQty = m_udtRMData[j].QtyMainUnit + ii.QtyMainUnit;
                        double newAltQty = m_udtRMData[j].QtyAltUnit + ii.QtyAltUnit;
                        double newAmount = m_udtRMData[j].Amt + ii.Amt;
                        upd.Qty = newQty;
                        upd.QtyMainUnit = newMainQty;
                        upd.QtyAltUnit = newAltQty;
                        upd.Amt = newAmount;
                        m_udtRMData[j] = upd;

                        // Grid rows for consumed items are updated under the same
                        // SuppressAltQtyUpdate guard.
                        if (j < ItemsConsumed.Count)
                        {
                            var rowVM = ItemsConsumed[j];
                            rowVM.SuppressAltQtyUpdate = true;
                            rowVM.Qty = newQty;
                            rowVM.QtyMainUnit = newMainQty;
                            rowVM.QtyAltUnit = newAltQty;
                            rowVM.Amount = newAmount;
                            rowVM.SuppressAltQtyUpdate = false;
                        }

                        switch (subDetailStrEnabled)
                        {
                            case "Batch":
                                m_udtRMData[j].tmpItemBatchesDet = OtherServices.consolidateBatch(ii, jj);
                                break;
                            case "SrNo":
                                m_udtRMData[j].ItemSerialNoDet = OtherServices.consolidateItemSrNo(ii, jj);
                                break;
                            case "Param":
                                List<ParamStockDetails> paramDets = OtherServices.consolidateParams(ii, jj);
                                m_udtRMData[j].MultiParamStockDet = paramDets.Cast<object>().ToList();
                                break;
                            case "BCN":
                                List<ParamStockDetails> paramDets2 = OtherServices.consolidateBCN(ii, jj);
                                m_udtRMData[j].MultiParamStockDet = paramDets2.Cast<object>().ToList();
                                break;
                            case "MRP":
                            default:
                                break;
                        }

                        // The merged-away row leaves both the consumed data list and its grid,
                        // keeping their indexes aligned.
                        m_udtRMData.RemoveAt(i);
                        if (i < ItemsConsumed.Count)
                            ItemsConsumed.RemoveAt(i);

                        break;
                    }
                }
            }
            finally
            {
                m_Consolidation = false;
            }
        }

        /// <summary>
        /// Returns true if the item row has no meaningful user-entered data.
        /// </summary>
        public static bool blankEntryItem(CreateInvoiceViewModel.ItemViewModel p_udt)
        {
            // A row counts as blank only when its name and main unit are blank and both quantity
            // and amount are zero. Any one filled value makes it non-blank.
            return CommonFnc.BlankStr(p_udt.ItemName)
                && CommonFnc.BlankStr(p_udt.MainUnit)
                && CommonFnc.IfZero(p_udt.Qty)
                && CommonFnc.IfZero(p_udt.Amount);
        }

        /// <summary>
        /// Merges item quantities into the provided running totals arrays.
        /// </summary>
        public void getItemSum(
            List<CreateInvoiceViewModel.ItemViewModel> p_ItemDataArr,
            List<int> p_ItemCodes,
            List<double> p_ItemQtys,
            List<double> p_ItemAltQtys,
            List<ItemDTO> p_ItemUDTs,
            List<int> p_MCCodes,
            int p_Type)
        {
            // p_ItemCodes, p_ItemQtys, p_ItemAltQtys and p_ItemUDTs are parallel lists sharing one
            // index, and p_MCCodes joins them when m_MCAtItemLevel is set. p_Type 1 adds absolute
            // quantities and appends unseen items; any other type subtracts from known items and
            // ignores unseen ones. Example: code 7 holding 10, then a row of item 7 with quantity
            // -4, gives 14 under type 1 and 6 otherwise.
            for (int i = 0; i < p_ItemDataArr.Count; i++)
            {
                var ii = p_ItemDataArr[i];

                bool found = false;
                int foundIdx = 0;
                for (int j = 0; j < p_ItemCodes.Count; j++)
                {
                    // A row matches an entry by item code, and also by warehouse when
                    // m_MCAtItemLevel is set. Rows without an item master never match.
                    if (ii.tmpItemMast != null && ii.tmpItemMast.tmpCode == p_ItemCodes[j])
                    {
                        if (!m_MCAtItemLevel)
                        {
                            found = true;
                            foundIdx = j;
                            break;
                        }
                        else if (m_MCAtItemLevel && ii.tmpMCCode == p_MCCodes[j])
                        {
                            found = true;
                            foundIdx = j;
                            break;
                        }
                    }
                }

                if (found)
                {
                    double newQty, newAltQty;
                    if (p_Type == 1)
                    {
                        newQty    = p_ItemQtys[foundIdx]    + Math.Abs(ii.QtyMainUnit);
                        newAltQty = p_ItemAltQtys[foundIdx] + Math.Abs(ii.QtyAltUnit);
                    }
                    else
                    {
                        newQty    = p_ItemQtys[foundIdx]    - Math.Abs(ii.QtyMainUnit);
                        newAltQty = p_ItemAltQtys[foundIdx] - Math.Abs(ii.QtyAltUnit);
                    }
                    p_ItemQtys[foundIdx]    = newQty;
                    p_ItemAltQtys[foundIdx] = newAltQty;
                }
                else if (p_Type == 1)
                {
                    // An unmatched type-1 row with no item master adds code 0 and a null master,
                    // so every such row adds its own entry.
                    p_ItemCodes.Add(ii.tmpItemMast?.tmpCode ?? 0);
                    p_ItemUDTs.Add(ii.tmpItemMast);
                    p_ItemQtys.Add(Math.Abs(ii.QtyMainUnit));
                    p_ItemAltQtys.Add(Math.Abs(ii.QtyAltUnit));
                    if (m_MCAtItemLevel)
                        p_MCCodes.Add(ii.tmpMCCode);
                }
            }
        }

        /// <summary>
        /// Computes sum of main-unit BCN qty-out amounts per (BCN, MC) pair across all items.
        /// Used for a running-total stock availability check.
        /// </summary>
        public static Dictionary<string, double> getItemBCNQtyOutSum(List<ItemDetail> p_ItemCol)
        {
            // Keys compare ordinally, so BCN values that differ only in case are summed
            // separately.
            Dictionary<string, double> bcnQtySum = new Dictionary<string, double>(StringComparer.Ordinal);

            for (int i = 0; i < p_ItemCol.Count; i++)
            {
                ItemDetail item = p_ItemCol[i];
                // Lines without parameter details, entries of another type and entries with a
                // blank BCN add nothing.
                if (item.MultiParamStockDet == null) continue;

                for (int j = 0; j < item.MultiParamStockDet.Count; j++)
                {
                    ParamStockDetails udtParamStockDet = item.MultiParamStockDet[j] as ParamStockDetails;
                    if (udtParamStockDet == null || CommonFnc.BlankStr(udtParamStockDet.BCN) == true)
                        continue;

                    // The key joins BCN and warehouse code with a separator character, and adds
                    // MRP when MaintainMultipleMRPwithBCN is on. This way the same BCN in two
                    // warehouses, or at two MRPs, sums apart. Example: BCN X in warehouse 5 with
                    // quantities -2 and 3 sums to 5.
                    string key = udtParamStockDet.BCN + "ÿ" + udtParamStockDet.tmpMCCode.ToString();
                    if (CompSettings.MaintainMultipleMRPwithBCN)
                        key += "ÿ" + udtParamStockDet.MRP.ToString();

                    if (!bcnQtySum.TryGetValue(key, out double existing))
                        bcnQtySum.Add(key, Math.Abs(udtParamStockDet.MainQty));
                    else
                        bcnQtySum[key] = existing + Math.Abs(udtParamStockDet.MainQty);
                }
            }

            return bcnQtySum;
        }

        #endregion

        #region Duplicate batch check

        /// <summary>
        /// Validates duplicate batch numbers across items.
        /// Returns false only when settings are non-permissive (1) and user/system blocks save.
        /// </summary>
        public bool checkForDuplicateBatch()
        {
            // With batch tracking off company-wide, or TreatDuplicateBatches set to 1, nothing is
            // checked. Setting 3 blocks the save on the first duplicate, setting 2 asks and blocks
            // only on a no, and any other value checks without blocking.
            if (!CompSettings.BatchByBatch) return true;

            int treatDuplicateBatches = CompSettings.TreatDuplicateBatches;
            if (treatDuplicateBatches == 1) return true;

            if (m_udtItemData == null || m_udtItemData.Count == 0) return true;

            Dictionary<string, Controller.DTOs.BatchReference> batchMap =
                new Dictionary<string, Controller.DTOs.BatchReference>(StringComparer.OrdinalIgnoreCase);

            // rowNo counts only rows with an item name and is incremented before the batch
            // filters, so it matches the named-row position shown in messages.
            int rowNo = 0;
            foreach (var item in m_udtItemData)
            {
                if (item == null || string.IsNullOrWhiteSpace(item.ItemName)) continue;
                rowNo++;
                if (item.tmpItemMast == null || item.tmpItemMast.BatchByBatchDetails == false) continue;
                // Rows whose main-unit quantity is at or below 1e-09, meaning zero or negative,
                // are skipped.
                if (item.QtyMainUnit <= 1e-09) continue;
                if (item.tmpItemBatchesDet == null || item.tmpItemBatchesDet.Count == 0) continue;
                long vchItemCode = item.tmpItemMast.tmpCode;
                // Exceptions from the stored-batch lookup are caught and ignored, and the
                // in-voucher check below still runs for the row.
                try
                {
                    // Blank batch numbers are left out, but each kept number remembers its
                    // position in tmpItemBatchesDet.
                    var itemBatchNos = new List<(string BatchNo, int Index)>();
                    for (int i = 0; i < item.tmpItemBatchesDet.Count; i++)
                    {
                        string batchNo = item.tmpItemBatchesDet[i]?.BatchNo?.Trim();
                        if (!string.IsNullOrEmpty(batchNo))
                            itemBatchNos.Add((batchNo, i));
                    }

                    var batchNosToProcess = itemBatchNos.Select(x => x.BatchNo).ToList();

                    if (batchNosToProcess.Count > 0 && vchItemCode > 0)
                    {
                        // The repository receives the item code, the non-blank batch numbers and
                        // _vchCode, and a positive result is read as a 1-based index into that
                        // list. Example: batches ["A", "", "B"] send ["A", "B"], and a result of 2
                        // maps back to position 2, batch B.
                        int existingBatchIndex = Resolve<IItemRepository>().CheckIfBatchExist(vchItemCode, batchNosToProcess, _vchCode);

                        if (existingBatchIndex > 0)
                        {
                            int matchedPos = itemBatchNos[existingBatchIndex - 1].Index;
                            var message = item.tmpItemBatchesDet[matchedPos];
                            string msg = @"Batch No. " + message.BatchNo?.Trim()
                                          + @"' for Item '" + item.ItemName + @"' at Row No. - " + rowNo
                                          + @" already exist.";
                            if (treatDuplicateBatches == 3)
                            {
                                Services.PopupService.Instance.FieldInvalidMsg(msg, "Duplicate Batches !!");
                                return false;
                            }
                            else if (treatDuplicateBatches == 2)
                            {
                                if (!Services.PopupService.Instance.AskYesNo(msg, "Duplicate Batches !!")) return false;
                            }
                        }
                    }
                }
                catch (Exception) { }

                // batchMap is shared across all rows and keyed by trimmed batch number ignoring
                // case, so it catches repeats within one row and between rows.
                foreach (var vchBatch in item.tmpItemBatchesDet)
                {
                    string vchBatchKey = vchBatch.BatchNo?.Trim();
                    if (string.IsNullOrEmpty(vchBatchKey)) continue;

                    Controller.DTOs.BatchReference prevBatch;
                    if (batchMap.TryGetValue(vchBatchKey, out prevBatch))
                    {
                        // The same number on a different item is not a duplicate, and the first
                        // item's entry stays in the map.
                        if (prevBatch.MasterCode1 != vchBatch.MasterCode1) continue;

                        string msg;
                        // Different ItemSrNo values name the two rows involved; equal values name
                        // the two batch serials within one row.
                        if (prevBatch.ItemSrNo != vchBatch.ItemSrNo)
                            msg = "Duplicate Batch '" + vchBatchKey + "' for Items at Row No. - " + prevBatch.ItemSrNo + " & " + vchBatch.ItemSrNo + ".";
                        else
                            msg = "Duplicate Batch '" + vchBatchKey + "' (Sr. No. - " + prevBatch.SrNo + " & " + vchBatch.SrNo + ") for Item - '" + item.ItemName + "' at Item Row No. - " + vchBatch.ItemSrNo + ".";

                        if (treatDuplicateBatches == 3)
                        {
                            Services.PopupService.Instance.FieldInvalidMsg(msg, "Duplicate Batches !!");
                            return false;
                        }
                        else if (treatDuplicateBatches == 2)
                        {
                            if (!Services.PopupService.Instance.AskYesNo(msg, "Duplicate Batches !!")) return false;
                        }
                        // After one reported duplicate, whether accepted or under a non-blocking
                        // setting, the rest of this row's batches are skipped.
                        break;
                    }
                    else
                    {
                        // A batch without a row number is given the current rowNo. This changes
                        // the batch reference itself, and later messages use the new value.
                        if (vchBatch.ItemSrNo == 0) vchBatch.ItemSrNo = rowNo;
                        batchMap[vchBatchKey] = vchBatch;
                    }
                }
            }
            // True means no blocking duplicate was found, or the user accepted every warning.
            return true;
        }
        #endregion
    }
}
