/*
 * Builds the InvoiceDTO that the Stock Journal save pipeline receives, and walks the after-save
 * print prompts. writeData2Object copies header fields and resolves the generated and consumed
 * material centres, falling back to the default centre. It may ask for a modification narration,
 * then fills ItemEntries and ItemEntries1 from the stored row lists or by converting the
 * ItemsGenerated and ItemsConsumed grid rows. Three passes then run in a fixed order: stamp
 * material centres on rows, fill blank header fields on rows and their param entries, and copy
 * MultiParamStockDet into ParamStockEntries. processNextPrintDocFormat chains print requests one
 * format at a time through callbacks.
 */
#region Using Directives

using System;
using System.ComponentModel;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Controller.BusyObjects;
using Controller.Constants;
using CrossCutting;
using System.Collections.Generic;
using System.Linq;
using Controller.Services;
using System.Windows;
using Presentation.Views;

#endregion

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Stock Journal Voucher
    /// </summary>
    public partial class frmStockJournalVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>Walks DocFormatNames prompting for each format with the configured prompt-flag.
        /// Index 0 = primary phase (already executed); index i&gt;=1 = PrintDocFormatToPrint
        /// order. A rejected prompt skips that format and moves on to the next one.</summary>
        private void processNextPrintDocFormat(int index, int total, long vchCode, Action onComplete)
        {
            // The recursion ends here; onComplete runs only once every index from the starting one
            // up to total has been handled, so a handler that never calls its continuation stops
            // the chain and onComplete never fires.
            if (index >= total) { onComplete?.Invoke(); return; }
            // Prompt flags and format names are read one slot ahead of index. For example, index 0
            // checks PromptToPrintDoc[1] and DocFormatNames[1], while the handler still receives
            // 0.
            int j = index + 1;
            // With no prompt configured for this slot, or a flags array too short to reach it, the
            // format prints without asking.
            bool proceed = true;
            if (m_udtVchConfig.PromptToPrintDoc != null && j < m_udtVchConfig.PromptToPrintDoc.Length && m_udtVchConfig.PromptToPrintDoc[j])
            {
                // The caption prefix is the display name of this voucher type; a blank name falls
                // back to the fixed Stock Journal label.
                string prefix = CommonFnc.prid2Name(CommonFnc.vchType2PRID(_vchType, false));
                if (string.IsNullOrWhiteSpace(prefix)) prefix = "Stock Journal";
                string docName = m_udtVchConfig.DocFormatNames != null && j < m_udtVchConfig.DocFormatNames.Length
                    ? m_udtVchConfig.DocFormatNames[j] : null;
                // For example, a prefix of Stock Journal and a format name A gives "Print Stock
                // Journal (A) ?". A blank format name drops the brackets.
                string caption = string.IsNullOrWhiteSpace(docName) ? ("Print " + prefix + " ?") : ("Print " + prefix + " (" + docName + ") ?");
                proceed = Presentation.Services.PopupService.Instance.AskYesNo(caption, prefix + " Printing !");
            }
            if (proceed)
            {
                // The handler receives index, not j, plus a continuation that moves to index + 1.
                // Printing the next format therefore waits until the handler invokes that
                // callback. With no subscriber, nothing is invoked and the chain stops here.
                AfterSaveActionRequested?.Invoke(frmStockJournalVchViewModel.AfterSaveActionType.PrintDoc, vchCode, index, () => processNextPrintDocFormat(index + 1, total, vchCode, onComplete));
            }
            else
            {
                // A declined prompt skips straight to the next format synchronously, without
                // raising the print event.
                processNextPrintDocFormat(index + 1, total, vchCode, onComplete);
            }
        }

        /// <summary>
        /// Applies item master defaults (e.g., MC code, descriptions).
        /// </summary>
        public void applyItemMasterDefaults(Controller.DTOs.ItemDetail itemData)
        {
            // Rows with no resolved item master get neither the material centre default nor the
            // description step.
            if (itemData?.tmpItemMast == null)
                return;

            var itemMast = itemData.tmpItemMast;

            // Apply default MC if configured
            if (CompSettings.MultiGodown && m_MCAtItemLevel && itemMast.AssignDefaultMC && !string.IsNullOrWhiteSpace(itemMast.DefaultMCName))
            {
                // The item's default centre is filled only when the row has no centre code yet, so
                // a centre already chosen on the row is kept.
                if (itemData.tmpMCCode == 0)
                {
                    itemData.tmpMCCode = MasterHelper.masterName2CodeIfExist(itemMast.DefaultMCName, eMasters.MaterialCentre);
                    itemData.ItemMCName = itemMast.DefaultMCName;
                }
            }

            // Check and apply item description template
            checkItemDesc(itemData);
        }

        /// <summary>
        /// Checks and applies item description if configured.
        /// </summary>
        public void checkItemDesc(Controller.DTOs.ItemDetail itemData)
        {
            // The comparison with true also returns early when the voucher config is null.
            if (m_udtVchConfig?.ItemWiseDesc != true)
                return;

            var itemMast = itemData?.tmpItemMast;
            if (itemMast == null)
                return;

            // Try to get address - use Address, then fall back to OFInfo (Other/ship-to address)
            var address = itemMast.Address ?? itemMast.OFInfo;
            // Address is preferred and OFInfo is used only when Address is null, not when Address
            // merely has blank lines.
            if (address == null)
                return;

            // Check if any address field has content
            if (string.IsNullOrEmpty(address.Address1) && string.IsNullOrEmpty(address.Address2) &&
                string.IsNullOrEmpty(address.Address3) && string.IsNullOrEmpty(address.Address4))
                return;

            // Initialize ItemDescInfo if needed
            if (itemData.ItemDescInfo == null)
                itemData.ItemDescInfo = new Controller.DTOs.ItemDescInfoDTO();

            // Initialize Desc array if needed
            if (itemData.ItemDescInfo.Desc == null || itemData.ItemDescInfo.Desc.Length < 21)
            {
                // A missing array, or one shorter than 21 slots, is replaced by a fresh 21-slot
                // array, which discards whatever the shorter array held.
                itemData.ItemDescInfo.Desc = new string[21];
            }

            // Set description fields from address
            itemData.ItemDescInfo.Desc[1] = address.Address1;
            // Slots 1 to 4 take the four address lines in order; slot 0 and slots 5 and up are
            // left as they were.
            itemData.ItemDescInfo.Desc[2] = address.Address2;
            itemData.ItemDescInfo.Desc[3] = address.Address3;
            itemData.ItemDescInfo.Desc[4] = address.Address4;

            // Also set the named properties for direct access
            itemData.ItemDescInfo.Description1 = address.Address1;
            // The named fields mirror the same four lines. A blank address line overwrites any
            // earlier description with that blank value.
            itemData.ItemDescInfo.Description2 = address.Address2;
            itemData.ItemDescInfo.Description3 = address.Address3;
            itemData.ItemDescInfo.Description4 = address.Address4;
        }

        /// <summary>
        /// Re-resolves the item master for one ItemDetail row when only
        /// an ItemName/MCCode is known and tmpItemMast is not populated.
        /// </summary>
        private void hydrateItemMast(Controller.DTOs.ItemDetail d, DateTime vchDateForLookup)
        {
            // Rows without an item name are left untouched, since the lookup is by name.
            if (d == null || string.IsNullOrWhiteSpace(d.ItemName)) return;
            try
            {
                // The lookup uses the voucher date passed in, so the master is resolved as of that
                // date.
                Controller.DTOs.ItemDTO itemMast = _invoiceService.getItemDetails(d.ItemName, vchDateForLookup);
                if (itemMast == null) return;
                // Mirror Code onto tmpCode so downstream save code that reads
                // d.tmpItemMast.tmpCode picks up a sane value.
                if (itemMast.Code > 0 && itemMast.tmpCode == 0) itemMast.tmpCode = itemMast.Code;
                // The fetched master replaces any master already on the row.
                d.tmpItemMast = itemMast;

                // Honour whatever params the row already had; only fill
                // MultiParamStockDet from ParamStockEntries when it is empty.
                if ((d.MultiParamStockDet == null || d.MultiParamStockDet.Count == 0) && d.ParamStockEntries != null && d.ParamStockEntries.Count > 0)
                {
                    // Existing MultiParamStockDet entries win; ParamStockEntries is only copied
                    // in, as the same element objects, when MultiParamStockDet is null or empty.
                    d.MultiParamStockDet = d.ParamStockEntries.Cast<object>().ToList();
                }
                if (string.IsNullOrEmpty(d.ItemMCName) && d.tmpMCCode != 0)
                {
                    // A centre name is filled from the code only when the name is blank and a code
                    // is present; a failed lookup yields an empty string.
                    d.ItemMCName = masterCode2NameIfExist(d.tmpMCCode);
                }
                // Each collection is replaced by a new list holding the same elements, so the row
                // no longer shares list instances with whatever built them.
                if (d.ItemSerialNoDet != null) d.ItemSerialNoDet = new List<Controller.DTOs.ItemSerialNoDataDTO>(d.ItemSerialNoDet);
                if (d.tmpItemBatchesDet != null) d.tmpItemBatchesDet = new List<Controller.DTOs.BatchReference>(d.tmpItemBatchesDet);
                if (d.MultiParamStockDet != null) d.MultiParamStockDet = new List<object>(d.MultiParamStockDet);
                if (d.ParamStockEntries != null) d.ParamStockEntries = new List<Controller.DTOs.ParamStockDetails>(d.ParamStockEntries);
                _ = d.tmpItemBatchesDet?.Count; _ = d.ItemSerialNoDet?.Count; _ = d.MultiParamStockDet?.Count; _ = d.ParamStockEntries?.Count;
            }
            catch (Exception) { /* best-effort hydration only */ }
        }

        /// <summary>
        /// Builds a transport <see cref="InvoiceDTO"/> from this viewmodel&#39;s state for
        /// the save pipeline.
        /// </summary>
        private InvoiceDTO writeData2Object()
        {
            // An unset voucher date becomes today, and the same value is used for both Date and
            // StockUpdationDate.
            var vd = Date ?? DateTime.Today;
            
            var dto = new Controller.DTOs.InvoiceDTO
            {
                VchType = _vchType,
                VchSeriesName = seriesName,
                VchNo = vchNumber ?? string.Empty,
                AutoVchNo = (int)_autoVchNo,
                Date = vd,
                Cancelled = IsCancelledVoucher,
                StockUpdationDate = vd,
                MasterName2 = string.Empty, // Stock Journal doesn't have a second party
                ExtraExpenseInBOM = _extraExpense,
                TranCurName = string.Empty,
                CurConFactor = 0.0,
                tmpVchConfig = m_udtVchConfig,
                tmpVchCode = (long)(int)_vchCode,
                tmpVchSeriesCode = _vchSeriesCode
            };
            {
                // When voucher other-info already exists, the narration is written into that same
                // object, not into a copy.
                dto.VchOtherInfoDetails = _vchOtherInfo ?? new Controller.DTOs.VchOtherInfoDTO();
                dto.VchOtherInfoDetails.Narration1 = narration ?? string.Empty;
            }
            // Material centre for generated items; falls back to the default centre.
            if (!CompSettings.MultiGodown)
            {
                // Without multiple godowns, the generated side always uses the default
                // totalisation centre for both name and code.
                dto.MasterName1 = masterCode2NameIfExist((int)eDefaultMaterialCentre.TOTALISATION);
                dto.tmpMasterCode1 = (int)eDefaultMaterialCentre.TOTALISATION;
            }
            else
            {
                dto.MasterName1 = matCentreGenerated;
                long masterCode = MasterHelper.masterName2CodeIfExist(matCentreGenerated, eMasters.MaterialCentre);
                // An unknown centre name resolves to 0 here and falls back to the default code,
                // while MasterName1 still carries the name as entered.
                if (masterCode == 0) masterCode = (long)eDefaultMaterialCentre.TOTALISATION;
                dto.tmpMasterCode1 = (int)masterCode;
            }

            // Material centre for consumed items; falls back to the default centre.
            if (!CompSettings.MultiGodown)
            {
                dto.ConMCName = masterCode2NameIfExist((int)eDefaultMaterialCentre.TOTALISATION);
                dto.tmpOtherMCCode = (int)eDefaultMaterialCentre.TOTALISATION;
            }
            else
            {
                dto.ConMCName = matCentreConsumed;
                long godownMasterCode = MasterHelper.masterName2CodeIfExist(matCentreConsumed, eMasters.MaterialCentre);
                if (godownMasterCode == 0) godownMasterCode = (long)eDefaultMaterialCentre.TOTALISATION;
                // The consumed side follows the same rule: an unresolved name keeps its text, but
                // the code becomes the default centre.
                dto.tmpOtherMCCode = (int)godownMasterCode;
            }

            // Capture Modification Narration.
            if (_inputMode == 2 && CompSettings.MaintainDetailedCheckList)
            {
                var crVw = new frmGetText(GetTextFormType.ModificationNarration, true);
                var crVM = crVw.ViewModel;
                if (crVM != null)
                {
                    crVM.cancellationNarration = _modifyRemarks ?? string.Empty;
                    crVM.RequestClose += (s, e) => ClosePopup();
                    var narrResult = this.OpenPopupModal(crVw, () => crVM.GetResultValue());
                    // An empty result from the popup keeps the previous remarks, so cancelling
                    // does not erase them.
                    if (!string.IsNullOrEmpty(narrResult)) _modifyRemarks = narrResult;
                }
                dto.ModifyRemarks = _modifyRemarks ?? string.Empty;
            }

            // Rows already held in m_udtItemData take precedence over the grid, and the same row
            // objects are added, so the stamping passes below change them in place.
            if (this.m_udtItemData != null && this.m_udtItemData.Count > 0)
            {
                foreach (var d in this.m_udtItemData)
                    dto.ItemEntries.Add(d);
            }
            else
            {
                // Grid rows are numbered from 1 on each side separately, so generated and consumed
                // rows can share serial numbers.
                int sn = 1;
                foreach (var item in this.ItemsGenerated)
                    dto.ItemEntries.Add(toItemDetail(item, sn++));
            }

            if (this.m_udtRMData != null && this.m_udtRMData.Count > 0)
            {
                foreach (var d in this.m_udtRMData)
                    dto.ItemEntries1.Add(d);
            }
            else
            {
                int sn = 1;
                foreach (var item in this.ItemsConsumed)
                    dto.ItemEntries1.Add(toItemDetail(item, sn++));
            }

            // Stamp MC on every item row from the voucher header (MasterName1 for
            // generated items, ConMCName for consumed items).
            stampItemMCName(dto, m_MCAtItemLevel);

            // Stamp every item row + every MultiParamStockDet with the parent
            // voucher&#39;s Date / VchType / VchNo / ItemCode / VchCode.
            stampItemHeaderFields(dto);

            // Move per-line params from MultiParamStockDet into ParamStockEntries.
            swapParamCollectionsForSJSave(dto);

            // Optional Cost Center entries
            if ((Controller.Constants.CompSettings.CostCentres) && (CCEntries != null) && (CCEntries.Count > 0))
            {
                // Cost centre rows are copied into new DTOs, each carrying this voucher's type,
                // number and date. They are sent only when cost centres are enabled and at least
                // one entry exists.
                dto.CCEntries = CCEntries.Select(c => new Controller.DTOs.CCDataDTO
                {
                    SrNo = c.SrNo,
                    CCName = c.CCName,
                    AccName = c.AccName,
                    AmtMainCur = c.AmtMainCur,
                    ShortNar = c.ShortNar,
                    tmpAccCode = c.tmpAccCode,
                    VchType = (int)_vchType,
                    VchNo = dto.VchNo,
                    Date = dto.Date
                }).ToList();
            }

            // ModifyRemarks is set only in the narration case above; in every other case the DTO
            // leaves it at its default.
            return dto;
        }

        /// <summary>
        /// Replace ItemDetail.ParamStockEntries with the per-line entries from MultiParamStockDet for every
        /// row on both lists.
        /// </summary>
        private static void swapParamCollectionsForSJSave(Controller.DTOs.InvoiceDTO dto)
        {
            // The consumed list holds plain objects, so only its ItemDetail entries are gathered
            // into a temporary list. That list shares the row objects, so changes made through it
            // reach the DTO.
            swapOnItemList(dto.ItemEntries);
            if (dto.ItemEntries1 != null)
            {
                var rebuilt = new System.Collections.Generic.List<Controller.DTOs.ItemDetail>();
                foreach (var o in dto.ItemEntries1)
                {
                    if (o is Controller.DTOs.ItemDetail id) rebuilt.Add(id);
                }
                swapOnItemList(rebuilt);
            }
        }

        /// <summary>Per-item param-source resolution: rows whose MultiParamStockDet
        /// holds parameter entries get them copied into ParamStockEntries.</summary>
        private static void swapOnItemList(System.Collections.Generic.List<Controller.DTOs.ItemDetail> items)
        {
            if (items == null) return;
            foreach (var d in items)
            {
                if (d == null) continue;
                if (d.MultiParamStockDet != null && d.MultiParamStockDet.Count > 0)
                {
                    var parsed = new System.Collections.Generic.List<Controller.DTOs.ParamStockDetails>();
                    foreach (var o in d.MultiParamStockDet)
                        if (o is Controller.DTOs.ParamStockDetails psd) parsed.Add(psd);
                    // ParamStockEntries is replaced only when at least one element is a
                    // ParamStockDetails; elements of any other type are dropped from the copy.
                    if (parsed.Count > 0) d.ParamStockEntries = parsed;
                }
            }
        }

        /// <summary>
        /// Stamp Date / VchType / VchNo / ItemCode from the parent voucher&#39;s
        /// header onto every item row and its MultiParamStockDet entries.
        /// </summary>
        private void stampItemHeaderFields(Controller.DTOs.InvoiceDTO dto)
        {
            // The date falls back from the view model's date to the DTO date, unless that is
            // MinValue, and finally to today.
            var vd = Date ?? (dto.Date != DateTime.MinValue ? dto.Date : DateTime.Today);
            var vt = _vchType;
            var vn = vchNumber ?? string.Empty;
            stampHeaderOnItemList(dto.ItemEntries, vd, vt, vn);
            if (dto.ItemEntries1 != null)
            {
                var rebuilt = new System.Collections.Generic.List<Controller.DTOs.ItemDetail>();
                foreach (var o in dto.ItemEntries1)
                {
                    // The temporary list holds the same ItemDetail objects as ItemEntries1, so
                    // stamping through it updates the DTO rows.
                    if (o is Controller.DTOs.ItemDetail id) rebuilt.Add(id);
                }
                stampHeaderOnItemList(rebuilt, vd, vt, vn);
            }
        }

        private static void stampHeaderOnItemList(System.Collections.Generic.List<Controller.DTOs.ItemDetail> items,
            DateTime vchD, short vt, string vn)
        {
            if (items == null) return;
            foreach (var d in items)
            {
                if (d == null) continue;
                // Each field is filled only when blank (MinValue, 0 or empty), so values already
                // on a row are kept.
                if (d.Date == DateTime.MinValue) d.Date = vchD;
                if (d.VchType == 0) d.VchType = vt;
                if (string.IsNullOrEmpty(d.VchNo)) d.VchNo = vn;
                if (d.tmpItemCode == 0 && d.tmpItemMast != null)
                {
                    // A missing item code is taken from the hydrated master's tmpCode, which
                    // hydrateItemMast mirrors from Code when it is 0.
                    var hydrated = d.tmpItemMast.tmpCode;
                    if (hydrated != 0) d.tmpItemCode = hydrated;
                }
                var parentCode = d.tmpItemCode;
                var parentConFactor = d.ConFactor;
                var parentVchCode = d.tmpVchCode;
                if (d.MultiParamStockDet != null)
                {
                    foreach (var o in d.MultiParamStockDet)
                    {
                        if (!(o is Controller.DTOs.ParamStockDetails p)) continue;
                        // Param entries inherit the row's item code, conversion factor and voucher
                        // code only when they have none and the row's value is non-zero. The
                        // voucher code is narrowed to int.
                        if (p.ItemCode == 0 && parentCode != 0) p.ItemCode = parentCode;
                        if (p.ConFactor == 0 && parentConFactor != 0) p.ConFactor = parentConFactor;
                        if (p.VchCode == 0 && parentVchCode != 0) p.VchCode = (int)parentVchCode;
                        if (p.Date == DateTime.MinValue) p.Date = vchD;
                        if (p.VchType == 0) p.VchType = vt;
                        if (string.IsNullOrEmpty(p.VchNo)) p.VchNo = vn;
                    }
                }
            }
        }

        /// <summary>
        /// With the warehouse chosen per voucher (not mcAtItemLevel) every row takes its side's header
        /// warehouse, so a warehouse changed on a modified voucher moves its rows; else only blank rows.
        /// </summary>
        public static void stampItemMCName(Controller.DTOs.InvoiceDTO dto, bool mcAtItemLevel)
        {
            string genMC = dto.MasterName1 ?? string.Empty;
            string conMC = dto.ConMCName ?? string.Empty;
            if (dto.ItemEntries != null)
            {
                foreach (var d in dto.ItemEntries)
                {
                    if (d == null) continue;
                    // At voucher level, every row takes the header centre, overwriting its own. At
                    // item level, only blank names are filled, and the next line does that.
                    if (!mcAtItemLevel) { d.ItemMCName = genMC; d.tmpMCCode = dto.tmpMasterCode1; }
                    if (string.IsNullOrEmpty(d.ItemMCName)) d.ItemMCName = genMC;
                    // A row with a centre name but no code gets the code by name lookup. For
                    // example, a blank item-level row first takes the header name, then its code.
                    if (d.tmpMCCode == 0 && !string.IsNullOrEmpty(d.ItemMCName))
                        d.tmpMCCode = MasterHelper.masterName2CodeIfExist(d.ItemMCName, eMasters.MaterialCentre);
                }
            }
            if (dto.ItemEntries1 != null)
            {
                foreach (var o in dto.ItemEntries1)
                {
                    // Non-ItemDetail entries in the consumed list are skipped. The null check
                    // after it cannot succeed, because a successful type pattern match never
                    // yields null.
                    if (!(o is Controller.DTOs.ItemDetail d)) continue;
                    if (d == null) continue;
                    if (!mcAtItemLevel) { d.ItemMCName = conMC; d.tmpMCCode = dto.tmpOtherMCCode; }
                    if (string.IsNullOrEmpty(d.ItemMCName)) d.ItemMCName = conMC;
                    if (d.tmpMCCode == 0 && !string.IsNullOrEmpty(d.ItemMCName))
                        d.tmpMCCode = MasterHelper.masterName2CodeIfExist(d.ItemMCName, eMasters.MaterialCentre);
                }
            }
        }

        private static string masterCode2NameIfExist(long masterCode)
        {
            try
            {
                // A missing master service, a lookup failure or a thrown exception all produce an
                // empty string, never null. Names that are found are trimmed.
                var name = BusyObj.ms?.MasterCode2NameIfExist(masterCode);
                return Convert.ToString(name)?.Trim() ?? string.Empty;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// The extra expense value is exposed read-only; writeData2Object sends it as
        /// ExtraExpenseInBOM.
        /// </summary>
        internal double ExtraExpense => _extraExpense;

        public string ModifyRemarks
        {
            get => _modifyRemarks;
            // The setter raises a change notification on every assignment, even when the value is
            // unchanged.
            set { _modifyRemarks = value; raisePropertyChanged(nameof(ModifyRemarks)); }
        }

        // Helper: Convert ViewModel to ItemDetail
        private Controller.DTOs.ItemDetail toItemDetail(CreateInvoiceViewModel.ItemViewModel vm, int srNo)
        {
            var vd = Date ?? System.DateTime.Today;
            // Converts a grid row into a save row stamped with this voucher's date, type and
            // number.
            return new Controller.DTOs.ItemDetail
            {
                Date = vd,
                VchType = _vchType,
                VchNo = vchNumber ?? string.Empty,
                SrNo = srNo,
                ItemName = vm.ItemName ?? string.Empty,
                UnitName = vm.MainUnit ?? string.Empty,
                AltUnitName = vm.AltUnit ?? string.Empty,
                ConFactor = vm.ConFactor,
                Qty = vm.Qty + vm.FreeQty,
                QtyMainUnit = vm.QtyMainUnit,
                QtyAltUnit = vm.AltQty,
                Price = vm.Price,
                PriceAltUnit = vm.PriceAltUnit,
                ListPrice = vm.ListPrice,
                Amt = vm.Amount,
                NettAmount = vm.Amount,
                DiscountPercent = vm.Discount,
                Discount = vm.DiscAmt,
                tmpMCCode = vm.tmpMCCode,
                ItemMCName = vm.ItemMCName ?? string.Empty,
                ItemMRP = vm.ItemMRP,
                SalesPrice = vm.SalesPrice,
                ItemDescInfo = new Controller.DTOs.ItemDescInfoDTO
                {
                    FreeQty = vm.FreeQty,
                    FreeQtyMainUnit = vm.FreeQty,
                    FreeQtyAltUnit = vm.FreeQtyAlt,
                    tmpSrNo = srNo
                },
                tmpItemBatchesDet = vm.tmpItemBatchesDet ?? new System.Collections.Generic.List<BatchReference>(),
                ItemSerialNoDet = convertSerialEntries(vm.SerialNoEntries),
                MultiParamStockDet = vm.ParamStockEntries != null
                    ? vm.ParamStockEntries.Cast<object>().ToList()
                    : new System.Collections.Generic.List<object>(),
                STAmount = 0.0,
                STPercent = 0.0,
                TaxBeforeSurcharge = 0.0,
                ACessAmt = 0.0,
                StateCessAmt = 0.0,
                TaxPaid = false,
                Exempted = false
            };
        }

        /// <summary>
/// Converts ItemSerialNoDetail list to ItemSerialNoDataDTO list for save operations.
/// </summary>
private static System.Collections.Generic.List<Controller.DTOs.ItemSerialNoDataDTO>
    convertSerialEntries(System.Collections.Generic.List<Controller.DTOs.ItemSerialNoDetail> src)
{
    var result = new System.Collections.Generic.List<Controller.DTOs.ItemSerialNoDataDTO>();
    // A null source yields an empty list rather than null, so the serial list on a converted row
    // is never null.
    if (src == null) return result;
    foreach (var s in src)
    {
        result.Add(new Controller.DTOs.ItemSerialNoDataDTO
        {
            Date = s.Date,
            VchType = s.VchType,
            VchNo = s.VchNo ?? string.Empty,
            ItemCode = s.ItemCode,
            MCCode = s.MCCode,
            SerialNo = s.SerialNo ?? string.Empty,
            VchItemSN = s.VchItemSN,
            GridSN = s.GridSN,
            MainQty = s.MainQty,
            AltQty = s.AltQty,
            MRP = s.MRP,
            SalesPrice = s.SalesPrice,
            MainUnitPrice = s.MainUnitPrice,
            AltUnitPrice = s.AltUnitPrice,
            WarrantyMonth = s.WarrantyMonth,
            WarrantyExpDate = s.WarrantyExpDate,
            Remark = s.Remark ?? string.Empty,
            AutoSrNo = s.AutoSrNo,
            tmpItemCode = s.tmpItemCode,
            tmpMCCode = s.tmpMCCode,
            tmpVchCode = s.tmpVchCode,
            Descriptions = s.Descriptions ?? new Controller.DTOs.Descriptions(),
        });
    }
    return result;
}

        /// <summary>
        /// The overload without a serial number always numbers the row 1.
        /// </summary>
        private Controller.DTOs.ItemDetail toItemDetail(CreateInvoiceViewModel.ItemViewModel vm) => toItemDetail(vm, 1);
    }
}
