/*
 * Opens popups from the item master page for multi-prices, date-wise and branch-wise prices,
 * broker details and parameter-wise opening stock, and reconciles branch price rows when an item
 * is loaded and saved. Each popup method builds a view, hooks its view model's close event, shows
 * it through CurrentPopupPage and IsPopupOverlayOpen, then pumps the dispatcher until the close
 * handler sets a local flag or PopupForceClosed is raised, and returns whether the user confirmed.
 * Confirmed results are copied into this view model's fields and into the ItemDTO.
 * ManipulatePricesBranchWiseForLoading and ManipulatePricesBranchWiseForSaving share
 * _branchWisePriceInfo, _branchWisePriceCol and _hoPriceInfo: loading may narrow the list to a
 * branch-restricted user's editable rows and park the rest in _branchWisePriceCol, and saving
 * merges them back, so saving relies on loading having run first for the same item.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.VisualBasic;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        private bool getItemPrices(ItemDTO dto, int saleOrPurc)
        {
            // Only a saleOrPurc of 9 selects the sale list and the sale conversion below; every
            // other value is handled as purchase.
            bool isSale = saleOrPurc == 9;
            // A null stored list is treated as empty, so the popup always receives a list it can
            // add to.
            List<MultiPriceDateWiseUI> existingList = isSale
                ? (this._saleMultiPrices ?? new List<MultiPriceDateWiseUI>())
                : (this._purcMultiPrices ?? new List<MultiPriceDateWiseUI>());

            // The mode passed to the popup is derived from saleOrPurc alone, with a fixed second
            // argument of 0.
            int pricingModeApplicableTo = Presentation.Helpers.CommonFunctions.GetPricingModeApplicableToVal(saleOrPurc, 0);

            var inputData = new ItemPricesInput
            {
                SaleOrPurc = saleOrPurc,
                PricingAppliedOnSales = (int)dto.DefaultPricesAppliedOnSales,
                PricingAppliedOnPurc = (int)dto.DefaultPricesAppliedOnPurc,
                MainUnitName = dto.MainUnitName ?? dto.MainUnit ?? "",
                DualUnitName = dto.AltUnitName ?? dto.AltUnit ?? "",
                PackingUnitName = dto.PackingUnitName ?? "",
                ItemName = dto.Name ?? "",
                PricingModeApplicableTo = pricingModeApplicableTo,
                // Pass a copy so cancel leaves the original untouched
                MultiPricesDateWiseCol = new List<MultiPriceDateWiseUI>(existingList)
            };

            // The result is read back from inputData, not from the view model, so the popup is
            // expected to leave its edits in inputData.MultiPricesDateWiseCol.
            var pricesPage = new FrmItemPrices();
            bool isComplete = false;
            bool entryDone = false;

            // If the page's DataContext is not this view model type, no close handler is attached
            // and the wait below ends only through PopupForceClosed, returning false.
            if (pricesPage.DataContext is FrmItemPricesViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.SetData(inputData);

                // RequestClose is subscribed after SetData so that only the user's
                // confirm or cancel closes the popup.
                vm.RequestClose += (s, e) =>
                {
                    // Nothing is written back on cancel, so the stored list and the dto keep their
                    // values from before the popup opened.
                    if (vm.IsConfirmed)
                    {
                        // Copy modified list back into SyteRia's stored field
                        if (isSale)
                        {
                            // A fresh list is stored, so later edits to inputData's list cannot
                            // reach the stored field; a null result clears the prices.
                            this._saleMultiPrices = inputData.MultiPricesDateWiseCol != null
                                ? new List<MultiPriceDateWiseUI>(inputData.MultiPricesDateWiseCol)
                                : new List<MultiPriceDateWiseUI>();
                            // The dto gets one converted entry per stored UI row, in the same
                            // order.
                            dto.SaleMultiPrices = this._saleMultiPrices.Select(ui => ui.ToSaleMultiPricesInfo()).ToList();
                        }
                        else
                        {
                            this._purcMultiPrices = inputData.MultiPricesDateWiseCol != null
                                ? new List<MultiPriceDateWiseUI>(inputData.MultiPricesDateWiseCol)
                                : new List<MultiPriceDateWiseUI>();
                            dto.PurcMultiPrices = this._purcMultiPrices.Select(ui => ui.ToPurcMultiPricesInfo()).ToList();
                        }
                        // The service is handed the updated dto with DateTime.MinValue as its date
                        // argument.
                        _masterService.getUpdatedItemMastMultiPricesDateWise(dto, DateTime.MinValue);
                        entryDone = true;
                    }
                    else
                    {
                        entryDone = false;
                    }

                    // ClosePopup runs before isComplete is set, so the overlay is gone by the time
                    // the waiting loop returns to the caller.
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = pricesPage;
            IsPopupOverlayOpen = true;

            // The method blocks its caller while still serving the UI: each pass flushes the
            // dispatcher queue so the popup can take input and raise RequestClose.
            while (!isComplete && !PopupForceClosed)
            {
                // Invoking an empty action at Background priority returns only after
                // higher-priority queued work, such as input and rendering, has run.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // False is returned both for cancel and for a forced close.
            return entryDone;
        }
        // ==========================================
        // 4. BRANCH ROUTING & PRICING LOGIC
        // ==========================================
        #region getDateWiseItemPrices
        private bool getDateWiseItemPrices(ItemDTO dto)
        {
            // Always read current unit selections before passing to the popup,
            // dto unit names may be stale.
            dto.MainUnitName = this.SelectedUnit;
            dto.AltUnitName = this.SelectedAltUnit;
            dto.PackingUnitName = this.PackagingUnit;

            // An existing list on the dto is kept; otherwise the stored rows are passed, and the
            // popup edits that same list instance.
            if (dto.MaintainMultiBranchDet == null)
            {
                dto.MaintainMultiBranchDet = _branchWisePriceInfo ?? new List<BranchWisePriceInfo>();
            }

            var datewisePage = new DateWiseItemPrice();
            bool isComplete = false;
            bool entryDone = false;

            // The same wait-and-close pattern as getItemPrices applies, including the forced-close
            // exit when the DataContext type does not match.
            if (datewisePage.DataContext is DateWiseItemPriceViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.SetItemDTO(dto);

                vm.RequestClose += (s, e) =>
                {
                    if (vm.IsConfirmed)
                    {
                        // Copy the modified list back to SyteRia's stored field
                        this._branchWisePriceInfo = dto.MaintainMultiBranchDet != null
                            ? new List<BranchWisePriceInfo>(dto.MaintainMultiBranchDet)
                            : new List<BranchWisePriceInfo>();

                        // Take the head-office price in force today as the primary one (a later
                        // one applies to vouchers from its date)
                        BranchWisePriceInfo primary = null;
                        // Among the rows with tmpBranchCode 0 and a WEFDate not after today, the
                        // latest wins; for rows effective ten days ago, yesterday and next week,
                        // yesterday's row is chosen.
                        foreach (var p in _branchWisePriceInfo)
                        {
                            if (p.tmpBranchCode == 0 && p.WEFDate.Date <= DateTime.Today)
                            {
                                // With equal dates the first row in list order stays primary,
                                // because only a strictly later date replaces it.
                                if (primary == null || p.WEFDate > primary.WEFDate) primary = p;
                            }
                        }

                        // Without a current row, such as when every row belongs to a branch or
                        // starts in the future, the page fields and dto prices stay as they were,
                        // though the new list is still stored and true is returned.
                        if (primary != null)
                        {
                            // Sync page-level fields
                            this.SalesPrice = primary.SalePrice.ToString("0.00");
                            this.PurcPrice = primary.PurchasePrice.ToString("0.00");
                            this.MRP = primary.MRP.ToString("0.00");
                            this.MinSalePrice = primary.MinSalePrice.ToString("0.00");
                            this.SelfVal = primary.SelfValPrice.ToString("0.00");

                            this.AltSalePrice = primary.SalePriceDU.ToString("0.00");
                            this.AltPurcPrice = primary.PurcPriceDU.ToString("0.00");
                            this.AltMinSalePrice = primary.MinSalePriceDU.ToString("0.00");

                            this.PkgSalesPrice = primary.SalePricePU.ToString("0.00");
                            this.PkgPurcPrice = primary.PurcPricePU.ToString("0.00");

                            this.SaleDisc = primary.SalesDiscount.ToString("0.00");
                            this.PurcDisc = primary.PurcDiscount.ToString("0.00");


                            // 🔥 Sync DTO — keep zero on non-applicable unit to prevent stale DB values
                            // from appearing in fields the user hasn't entered.
                            int pricingSales = dto.DefaultPricesAppliedOnSales;
                            int pricingPurc  = dto.DefaultPricesAppliedOnPurc;

                            // A DefaultPricesAppliedOnSales of 1 zeroes the main-unit sale prices
                            // and keeps the DU ones, 0 does the reverse, and any other value keeps
                            // both; purchase prices follow DefaultPricesAppliedOnPurc the same
                            // way.
                            dto.SalePrice       = pricingSales == 1 ? 0 : primary.SalePrice;
                            dto.SalePriceDU     = pricingSales == 0 ? 0 : primary.SalePriceDU;
                            dto.MinSalePrice    = pricingSales == 1 ? 0 : primary.MinSalePrice;
                            dto.MinSalePriceDU  = pricingSales == 0 ? 0 : primary.MinSalePriceDU;
                            dto.PurchasePrice   = pricingPurc  == 1 ? 0 : primary.PurchasePrice;
                            dto.PurchasePriceDU = pricingPurc  == 0 ? 0 : primary.PurcPriceDU;
                            // MRP, stock valuation, packing prices, discounts and markups are
                            // copied whatever the pricing mode.
                            dto.MRP = primary.MRP;
                            dto.StockValPrice = primary.SelfValPrice;

                            dto.SalePricePU = primary.SalePricePU;
                            dto.PurcPricePU = primary.PurcPricePU;
                            dto.SalesDiscount = primary.SalesDiscount;
                            dto.PurcDiscount = primary.PurcDiscount;
                            dto.SaleMarkup = primary.SalesMarkup;
                            dto.PurcMarkup = primary.PurcMarkup;

                            // Null compound strings are stored as empty strings.
                            dto.CompoundSalesDisc = primary.CompoundSaleDiscount ?? "";
                            dto.CompoundPurcDisc = primary.CompoundPurcDiscount ?? "";
                            dto.CompoundSalesMarkup = primary.CompoundSaleMarkup ?? "";
                            dto.CompoundPurcMarkup = primary.CompoundPurcMarkup ?? "";
                        }

                        // True is returned whenever the popup is confirmed, whether or not a
                        // current head-office row was found.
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

            CurrentPopupPage = datewisePage;
            IsPopupOverlayOpen = true;

            while (!isComplete && !this.PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            return entryDone;
        }

        /// <summary>
        /// Follows the same flow as getDateWiseItemPrices but only stores the confirmed list; page
        /// fields and dto prices are left unchanged.
        /// </summary>
        private bool getBranchWiseItemPrices(ItemDTO dto)
        {
            // Same as getDateWiseItemPrices — read current unit selections, not stale dto fields.
            dto.MainUnitName = this.SelectedUnit;
            dto.AltUnitName = this.SelectedAltUnit;
            dto.PackingUnitName = this.PackagingUnit;

            if (dto.MaintainMultiBranchDet == null)
            {
                dto.MaintainMultiBranchDet = _branchWisePriceInfo ?? new List<BranchWisePriceInfo>();
            }

            // The page is built with true passed to its constructor.
            var branchPricePage = new frmGetItemPriceBranchWise(true);
            bool isComplete = false;
            bool entryDone = false;

            if (branchPricePage.DataContext is frmGetItemPriceBranchWiseViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.SetItemDTO(dto);

                vm.RequestClose += (s, e) =>
                {
                    // On confirm, the list the popup edited through dto.MaintainMultiBranchDet is
                    // copied into _branchWisePriceInfo.
                    if (vm.IsConfirmed)
                    {
                        // Copy the modified list back to SyteRia's stored field
                        this._branchWisePriceInfo = dto.MaintainMultiBranchDet != null
                            ? new List<BranchWisePriceInfo>(dto.MaintainMultiBranchDet)
                            : new List<BranchWisePriceInfo>();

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

            CurrentPopupPage = branchPricePage;
            IsPopupOverlayOpen = true;

            while (!isComplete && !this.PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            return entryDone;
        }
        #endregion

        #region ManipulatePricesBranchWise
        /// <summary>
        /// Expects _branchWisePriceInfo to be non-null, since the first loop enumerates it
        /// directly.
        /// </summary>
        private void ManipulatePricesBranchWiseForLoading(ItemDTO dto)
        {
            // Set when at least one row has tmpBranchCode 0, that is, a head-office row already
            // exists.
            bool anyBranchMastersAdded = false;
            foreach (BranchWisePriceInfo item in this._branchWisePriceInfo)
            {
                if (item.tmpBranchCode == 0L)
                {
                    anyBranchMastersAdded = true;
                    break;
                }
            }
            // _hoPriceInfo is rebuilt from the dto's current prices on every load, with branch
            // code argument 0.
            this._hoPriceInfo = this._masterService.buildPriceInfoFromItemDTO(dto, 0L);

            bool branchOrDatewisePricing = Controller.Constants.CompSettings.MaintainMultiBranchDet || Controller.Constants.CompSettings.EnableDatewisePricing;
            if (branchOrDatewisePricing)
            {
                // A head-office row is added only when none exists, so loading twice does not add
                // a second one.
                if (!anyBranchMastersAdded)
                {
                    this._branchWisePriceInfo.Add(_hoPriceInfo);
                }

                // Without date-wise pricing, each branch keeps a single row and the head office
                // keeps a single row.
                if (!Controller.Constants.CompSettings.EnableDatewisePricing)
                {
                    // Branch names are compared case-insensitively and a null name is grouped
                    // under the empty string, so "North" and "NORTH" collapse into one entry.
                    Dictionary<string, BranchWisePriceInfo> bestBranchPrices = new Dictionary<string, BranchWisePriceInfo>(StringComparer.OrdinalIgnoreCase);
                    foreach (BranchWisePriceInfo p in _branchWisePriceInfo)
                    {
                        if (p.tmpBranchCode != 0)
                        {
                            string bName = p.BranchName ?? "";
                            // A row replaces the kept one when its WEFDate is MinValue or not
                            // earlier than the kept row's, so among equal dates the last row wins;
                            // for rows dated 5 and then 9 days into the year, the second is kept.
                            if (!bestBranchPrices.ContainsKey(bName) ||
                                p.WEFDate == DateTime.MinValue || p.WEFDate >= bestBranchPrices[bName].WEFDate)
                            {
                                bestBranchPrices[bName] = p;
                            }
                        }
                    }

                    // Keep only the latest HO price
                    BranchWisePriceInfo latestHoPrice = null;
                    foreach (BranchWisePriceInfo p in _branchWisePriceInfo)
                    {
                        if (p.tmpBranchCode == 0)
                        {
                            // Unlike the branch rows, ties here keep the first head-office row,
                            // since only a strictly later date replaces it.
                            if (latestHoPrice == null || p.WEFDate > latestHoPrice.WEFDate)
                            {
                                latestHoPrice = p;
                            }
                        }
                    }

                    // The rebuilt list places the branch rows first and the head-office row last,
                    // so the original order is not kept.
                    List<BranchWisePriceInfo> filteredList = new List<BranchWisePriceInfo>(bestBranchPrices.Values);
                    if (latestHoPrice != null)
                    {
                        filteredList.Add(latestHoPrice);
                    }
                    _branchWisePriceInfo = filteredList;
                }
            }
            bool isSuperUser = Domain.Users.Policies.UserPolicy.isSuperUser()();
            bool noUserExists = Domain.Users.Policies.UserPolicy.isNoUserExists()();
            bool hasSpecifyBranchPermission = Domain.Users.Core.UserSession.isInitialized && Domain.Users.Policies.GeneralPermissionPolicy.specifyBranch()();

            // The narrowing below runs only for a user in a branch-restricted session: not a super
            // user, users defined, a session holding the specify-branch permission, and
            // multi-branch details turned on.
            if (!isSuperUser && !noUserExists && hasSpecifyBranchPermission && CompSettings.MaintainMultiBranchDet)
            {
                long currentBranchCode = Controller.Helpers.MasterHelper.getBranchCodeForCurUser();
                if (Controller.Constants.CompSettings.EnableDatewisePricing)
                {
                    // The user's own branch rows are relabelled in place as head-office rows with
                    // no name, so the date-wise editing works on them as head-office rows.
                    var datewisePricesToEdit = new List<BranchWisePriceInfo>();
                    foreach (var item in _branchWisePriceInfo)
                    {
                        if (item.tmpBranchCode == currentBranchCode)
                        {
                            // These are the same objects that stay in _branchWisePriceInfo, so the
                            // change is visible there too until the list is replaced.
                            item.tmpBranchCode = 0;
                            item.BranchName = "";
                            datewisePricesToEdit.Add(item);
                        }
                    }

                    // The full list, without the user's own branch rows, is kept in
                    // _branchWisePriceCol before _branchWisePriceInfo is narrowed to the editable
                    // rows, because saving rebuilds the full list from it and adds the edited rows
                    // back.
                    _branchWisePriceCol = this._branchWisePriceInfo.Where(p => !datewisePricesToEdit.Any(e => object.ReferenceEquals(e, p))).ToList();

                    // When the user's branch has no dated rows yet, copies of the existing
                    // head-office rows are used as the starting set instead, so saving them under
                    // the user's branch leaves the head-office rows in _branchWisePriceCol as they are.
                    if (datewisePricesToEdit.Count == 0)
                    {
                        foreach (var item in _branchWisePriceInfo)
                        {
                            // Copy is used so that editing the starting set cannot alter the
                            // head-office objects kept in _branchWisePriceCol.
                            if (item.tmpBranchCode == 0) datewisePricesToEdit.Add(item.Copy());
                        }
                    }

                    // 🔥 Populate the DTO array properties from the list
                    _masterService.updateItemDataFromPriceDetDateWise(dto, datewisePricesToEdit, 0L);

                    // From here on _branchWisePriceInfo holds only the rows the user may edit.
                    this._branchWisePriceInfo = datewisePricesToEdit;
                }
                else
                {
                    // Without date-wise pricing, an entry is built from the dto's current prices
                    // with branch code argument 0.
                    var branchPrice = _masterService.buildPriceInfoFromItemDTO(dto, 0L);

                    bool found = false;
                    for (int i = 0; i < this._branchWisePriceInfo.Count; i++)
                    {
                        if (this._branchWisePriceInfo[i].tmpBranchCode == currentBranchCode)
                        {
                            var item = this._branchWisePriceInfo[i];
                            // The first row of the user's branch is replaced by that entry, and
                            // the dto is then refilled from the replaced row, so the page shows
                            // the branch's own prices.
                            this._branchWisePriceInfo[i] = branchPrice;
                            _masterService.updateItemDataFromPriceDet(dto, item);
                            found = true;
                            break;
                        }
                    }
                    // When the user's branch has no row, the entry built from the dto is appended
                    // and the dto keeps its prices.
                    if (!found)
                    {
                        this._branchWisePriceInfo.Add(branchPrice);
                    }
                }
            }
            else
            {
                // Null tells saving that no full list was parked, so it keeps _branchWisePriceInfo
                // as it is.
                this._branchWisePriceCol = null;
            }

            // With date-wise pricing on, the dto is given a copy of the final list before the
            // service is called with the current financial year.
            if (Controller.Constants.CompSettings.EnableDatewisePricing)
            {
                dto.MaintainMultiBranchDet = new List<BranchWisePriceInfo>(this._branchWisePriceInfo);
                this._masterService.getUpdatedItemMastDateWisePricing(dto, Controller.Constants.CompSettings.CurFY);
            }
        }
        /// <summary>
        /// Reverses ManipulatePricesBranchWiseForLoading and ends by giving the dto a copy of the
        /// final rows in MaintainMultiBranchDet.
        /// </summary>
        private void ManipulatePricesBranchWiseForSaving(ItemDTO dto)
        {
            bool isSuperUser = Domain.Users.Policies.UserPolicy.isSuperUser()();
            bool noUserExists = Domain.Users.Policies.UserPolicy.isNoUserExists()();
            bool hasSpecifyBranchPermission = Domain.Users.Core.UserSession.isInitialized && Domain.Users.Policies.GeneralPermissionPolicy.specifyBranch()();

            // The restriction test matches loading, so the same user is treated the same way on
            // both sides.
            if (!isSuperUser && !noUserExists && hasSpecifyBranchPermission && CompSettings.MaintainMultiBranchDet)
            {
                long userBranch = MasterHelper.getBranchCodeForCurUser();

                if (Controller.Constants.CompSettings.EnableDatewisePricing)
                {
                    // The list is snapshotted before it is replaced, because these are the user's
                    // edited rows.
                    List<BranchWisePriceInfo> editedPricesByBranch = new List<BranchWisePriceInfo>(this._branchWisePriceInfo);
                    if (this._branchWisePriceCol != null)
                    {
                        // The full list is rebuilt from the rows parked at loading, and any rows
                        // still carrying the user's branch code are dropped so they are not
                        // duplicated.
                        this._branchWisePriceInfo = new List<BranchWisePriceInfo>(this._branchWisePriceCol);
                        this._branchWisePriceInfo.RemoveAll((BranchWisePriceInfo p) => p.tmpBranchCode == userBranch);
                        // If BusyObj.ms is null or returns null, the branch name falls back to an
                        // empty string.
                        string branchName = (string)(BusyObj.ms?.MasterCode2NameIfExist(userBranch) ?? "");
                        foreach (BranchWisePriceInfo item in editedPricesByBranch)
                        {
                            // Edited rows are stamped back with the user's branch code and name,
                            // undoing the relabelling done at loading, before being appended.
                            item.tmpBranchCode = userBranch;
                            item.BranchName = branchName;
                            this._branchWisePriceInfo.Add(item);
                        }
                    }

                    // 🔥 Extract prices directly from the explicit list instead of relying on _branchWisePriceInfo
                    _masterService.updateItemDataFromPriceDetDateWise(dto, editedPricesByBranch, userBranch);
                }
                else
                {
                    // The user's edits on the page become an entry for their branch, carrying its
                    // branch name.
                    var branchPrice = _masterService.buildPriceInfoFromItemDTO(dto, userBranch);
                    branchPrice.BranchName = (string)(BusyObj.ms?.MasterCode2NameIfExist(userBranch) ?? "");

                    bool found = false;
                    for (int i = 0; i < this._branchWisePriceInfo.Count; i++)
                    {
                        // The first head-office row is swapped for the branch entry and the dto is
                        // refilled from the removed row, so the dto saves with that row's prices
                        // while the user's edits remain in the branch entry.
                        if (this._branchWisePriceInfo[i].tmpBranchCode == 0L)
                        {
                            var item = this._branchWisePriceInfo[i];
                            this._branchWisePriceInfo[i] = branchPrice;

                            // 🔥 Extract prices to DTO
                            _masterService.updateItemDataFromPriceDet(dto, item);

                            found = true;
                            break;
                        }
                    }
                    // With no head-office row, the branch entry is appended and the dto prices
                    // come from a new empty price entry.
                    if (!found)
                    {
                        this._branchWisePriceInfo.Add(branchPrice);
                        // Populate the DTO from an empty price entry when no head-office entry exists.
                        _masterService.updateItemDataFromPriceDet(dto, new BranchWisePriceInfo());
                    }
                }
            }
            else if (!Controller.Constants.CompSettings.EnableDatewisePricing && Controller.Constants.CompSettings.MaintainMultiBranchDet)
            {
                // For an unrestricted user without date-wise pricing, every head-office row is
                // replaced by one rebuilt from the dto, so the page prices become the head-office
                // prices.
                this._branchWisePriceInfo.RemoveAll((BranchWisePriceInfo p) => p.tmpBranchCode == 0L);
                _hoPriceInfo = _masterService.buildPriceInfoFromItemDTO(dto, 0L);
                this._branchWisePriceInfo.Add(_hoPriceInfo);
            }

            // Storing a copy means later changes to the dto's list do not alter
            // _branchWisePriceInfo.
            dto.MaintainMultiBranchDet = new List<BranchWisePriceInfo>(this._branchWisePriceInfo);
        }
        #endregion

        #region getBrokerDetailsForItemMast
        /// <summary>
        /// Unlike the other popups, confirm and cancel arrive on two different events, RequestClose
        /// and CloseRequested.
        /// </summary>
        private bool getBrokerDetailsForItemMast(ItemDTO dto)
        {
            var brokerPage = new Presentation.Views.FrmBrokerDetails();

            // Push the current state into the popup
            brokerPage.setDataForItemMast(dto, this._mode);

            bool isComplete = false;
            bool entryDone = false;

            // If the DataContext is not this view model type, neither handler is attached and only
            // PopupForceClosed ends the wait.
            if (brokerPage.DataContext is FrmBrokerDetailsViewModel vm)
            {
                // Any RequestClose is taken as a confirm: the popup's values are written into the
                // dto and true is returned.
                vm.RequestClose += (s, e) =>
                {
                    // Pull the user's choices out of the popup and INTO the DTO
                    brokerPage.getDataForItemMast(dto);

                    // The broker fields mirror the dto so the page keeps showing what was chosen;
                    // a null broker name is stored as empty.
                    _brokerAssigned = dto.BrokerAssigned;
                    _brokerName = dto.BrokerName ?? "";
                    _freezeBroker = dto.FreezeBroker;
                    _defaultBrokerage = dto.DefaultBrokerage;
                    _brokerage = dto.Brokerage;
                    _brokerageMode = dto.BrokerageMode;
                    _freezeBrokerage = dto.FreezeBrokerage;

                    entryDone = true;
                    ClosePopup();
                    isComplete = true;
                };

                // Ensure Cancel simply drops back to the page
                vm.CloseRequested += (s, e) =>
                {
                    // Cancel leaves the dto and the broker fields untouched.
                    entryDone = false;
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = brokerPage;
            IsPopupOverlayOpen = true;

            // Wait for user input
            while (!isComplete && !this.PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            return entryDone;
        }
        #endregion

        #region getMultiParamOpStockDetSync
        /// <summary>
        /// Walks each opening-stock MC entry in turn, showing one parameter popup after another,
        /// and returns false as soon as one is cancelled.
        /// </summary>
        private bool getMultiParamOpStockDetSync(ItemDTO dto)
        {
            List<OPMCStockDetail> opStockDetails = dto.OPStockDetails ?? new List<OPMCStockDetail>();
            // With no entries there is nothing to collect, and true is returned without showing a
            // popup or updating the dto.
            if (opStockDetails.Count == 0) return true;



            bool allCompleted = true;
            double totAltQty = 0.0;

            foreach (var mcStock in opStockDetails)
            {
                long mcCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(mcStock.MCName, MasterConstants.MC_MAST);
                // Only entries whose MC name resolves to a code and that carry a non-zero
                // main-unit quantity get a popup; the others are skipped and add nothing to the
                // total.
                if (mcCode != 0 && mcStock.OPStockMainUnit != 0)
                {
                    mcStock.MainCurUnitName = this.SelectedUnit;
                    mcStock.AltCurUnitName = this.SelectedAltUnit;
                    // The alternate unit is needed only when the setting is on, an alternate unit
                    // is chosen, and it differs from the main unit ignoring case, so "Kg" and "KG"
                    // do not count as different.
                    mcStock.AltCurUnitReq = Controller.Constants.CompSettings.AlternateUnit &&
                        !string.IsNullOrEmpty(this.SelectedAltUnit) &&
                        !string.Equals(this.SelectedUnit, this.SelectedAltUnit, StringComparison.OrdinalIgnoreCase);
                    mcStock.DefaultPricesAppliedOnSales = this.DefaultPricesAppliedOnSales;
                    mcStock.ItemAlias = this.Alias ?? "";

                    // A group name that does not resolve gives whatever code
                    // masterName2CodeIfExist returns for a missing name.
                    mcStock.tmpIGRPCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(this.SelectedGroup, MasterConstants.IGRP_MAST);
                    mcStock.VchDate = Controller.Constants.CompSettings.CurFY;

                    bool isComplete = false;
                    bool isConfirmed = false;

                    var popupView = new Presentation.Views.FrmMultiStockParamInput();
                    if (popupView.DataContext is MultiStockParamInputViewModel vm)
                    {
                        vm.IsPopupMode = true;

                        List<StockParamDetail> stockParamConfig = null;
                        // A parameter configuration is loaded only when the group name is not
                        // blank, resolves to a positive code, the group is found with parameters,
                        // and its StockParamConfMode is 1 or 2; otherwise null is passed on.
                        if (!string.IsNullOrWhiteSpace(_selectedGroup))
                        {
                            int groupCode = _masterService.getMasterCodeByNameOrAlias(_selectedGroup, MasterConstants.IGRP_MAST);
                            if (groupCode > 0)
                            {
                                var grpMast = new GroupService().GetGroupByName(5, _selectedGroup);
                                if (grpMast != null && grpMast.NoOfStockParam > 0)
                                {
                                    if (grpMast.StockParamConfMode == 1 || grpMast.StockParamConfMode == 2)
                                        stockParamConfig = _masterService.loadStockParamConfig(groupCode, grpMast.NoOfStockParam);
                                }
                            }
                        }

                        // The popup receives the parameter entries of every other MC, skipping
                        // this one by reference and skipping empty lists.
                        List<List<ParamStockDetails>> tmpItemMastArr = new List<List<ParamStockDetails>>();
                        foreach (var existingMc in opStockDetails)
                        {
                            if (object.ReferenceEquals(existingMc, mcStock)) continue;
                            var entries = existingMc.ParamStockEntries;
                            if (entries != null && entries.Count > 0)
                                tmpItemMastArr.Add(entries);
                        }
                        vm.SetTmpItemMastArr(tmpItemMastArr);

                        // A blank or non-numeric MRP or sales price parses as 0.
                        double.TryParse(this.MRP, out double parsedMRP);
                        double.TryParse(this.SalesPrice, out double parsedSalesPrice);

                        vm.SetData(mcStock, this.Name, 1, mcCode, this.IsBCNEnabled, stockParamConfig, false, false, true, parsedMRP, parsedSalesPrice);

                        // The result is written into the MC entry as soon as it is raised, before
                        // RequestClose, and a null result leaves the entry unchanged.
                        vm.ResultConfirmed += (s, result) =>
                        {
                            if (result != null)
                            {
                                mcStock.OPStockMainUnit = result.MainQty;
                                mcStock.OPStockAltUnit = result.AltQty;
                                mcStock.ParamStockEntries = result.ParamStockList;
                            }
                        };

                        vm.RequestClose += (s, e) =>
                        {
                            isConfirmed = vm.IsConfirmed;
                            ClosePopup();
                            isComplete = true;
                        };
                    }

                    CurrentPopupPage = popupView;
                    IsPopupOverlayOpen = true;

                    while (!isComplete && !PopupForceClosed)
                    {
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                    }

                    // The first cancelled or force-closed popup ends the loop, so the remaining
                    // MCs get no popup and nothing is collected into the dto.
                    if (!isConfirmed)
                    {
                        allCompleted = false;
                        break;
                    }
                    // Only the alternate quantities of confirmed popups are added up.
                    totAltQty += mcStock.OPStockAltUnit;
                }
            }

            // The total is compared with the page's opening alternate quantity only when every
            // popup was confirmed, alternate units are on, and the two unit names differ.
            if (allCompleted && Controller.Constants.CompSettings.AlternateUnit &&
                CommonFunctions.CompareStr(this.SelectedUnit, this.SelectedAltUnit, false) != 0)
            {
                double.TryParse(this.OpStockAltUnit, out double opAltQty);
                // The question is asked only in the first financial year, when BegFY equals CurFY.
                bool isFirstFY = Controller.Constants.CompSettings.BegFY == Controller.Constants.CompSettings.CurFY;

                // For an opening alternate quantity of 10 and a parameter total of 12 the user is
                // asked; a total of zero never prompts.
                if (!Controller.Helpers.CommonFnc.equalNums(opAltQty, totAltQty, -1) && Controller.Helpers.CommonFnc.ifNotZero(totAltQty) && isFirstFY)
                {
                    if (Presentation.Services.PopupService.Instance.AskYesNo(
                        "Total Parameter alt. qty does not match with Op. alt qty. Do you want to update Op. alt qty. ?", "Alt. Qty. Mismatch !"))
                    {
                        // On yes, the page and the dto both get the total with two decimals, such
                        // as "12.00".
                        this.OpStockAltUnit = totAltQty.ToString("F2");
                        dto.OPStockInAltUnit = totAltQty.ToString("F2");
                    }
                }
            }

            // The parameter entries of the MCs are gathered into the dto only when every popup
            // that was shown was confirmed.
            if (allCompleted)
            {
                CollectParamStockEntriesFromMCs(dto);
            }

            if (allCompleted)
            {
                CollectParamStockEntriesFromMCs(dto);
            }

            // False means at least one popup was cancelled or force-closed.
            return allCompleted;
        }
        #endregion
    }
}
