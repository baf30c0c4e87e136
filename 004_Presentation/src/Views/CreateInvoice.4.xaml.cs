/*
 * Code-behind for the invoice entry page that re-prices grid rows and handles clicks on images and
 * the user label. The repricing loops walk viewModel.Items in order and stop at the first row with
 * no item name. Each row gets a price from the voucher date, from a price category or from MRP
 * data, and shared helpers push it into the row; totals are recomputed once after the loop.
 * Choosing a price category for the party or for one item passes through settings gates, a modal
 * picker and yes/no prompts, and can write the choice back to the party master. _oldPartyCode and
 * each row's OldItemCode remember the last party and item, so defaults are reseeded only when
 * these change.
 */
using Presentation.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Helpers;
using Controller.DTOs;
using Controller.Services;
using ClosedXML.Excel;
using Controller.Helpers;
using PdfSharp.Pdf;
using Newtonsoft.Json;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for CreateInvoice.xaml
    /// </summary>
    public partial class CreateInvoice : Page
    {

        /// <summary>
        /// Re-reads every filled row's item master for the voucher date, or today when no date is
        /// set, and recomputes discount/markup structure, description, pricing-mode price and
        /// amount for each row before refreshing the totals.
        /// </summary>
        private void UpdateAllPriceForDateWise()
        {
            if (viewModel == null || viewModel.Items == null) return;

            for (int i = 0; i < viewModel.Items.Count; i++)
            {
                var row = viewModel.Items[i];
                PricingInfo pinfo = new PricingInfo();
                pinfo.Init();

                // Rows are filled from the top, so the first blank item name ends the loop and
                // later rows are left untouched.
                if (string.IsNullOrWhiteSpace(row.ItemName)) break;

                var item = m_InvoiceService.getItemDetails(row.ItemName, viewModel.Date ?? DateTime.Today);

                // A lookup that returns no item, or an item with tmpCode 0, also ends the loop
                // rather than skipping the row, so rows after it keep their old prices.
                if (item == null || item.tmpCode==0) break;

                row.tmpItemMast = item;

                // The view model's setter takes a one-based row number, hence i + 1.
                viewModel.SetItemDataTmpItemMast(i + 1, item);

                // Structures 1 and 2 are refreshed one after the other, and values are initialised
                // only afterwards, so they are built from the freshly loaded item.
                UpdateDiscMarkupStructureInItemData(1, row);
                UpdateDiscMarkupStructureInItemData(2, row);

                InitDiscMarkupValueInItemData(row); 

                viewModel.checkItemDesc(row);

                // A stock transfer always prices against the warehouse picked on the voucher.
                // Other vouchers use the item's default warehouse when m_MCAtItemLevel is set, and
                // the voucher's warehouse otherwise; a blank name is passed as an empty string.
                long warehouse;
                if (_vchType == VoucherConstants.STOCK_TRANSFER)
                    warehouse = Controller.Helpers.MasterHelper.masterName2CodeIfExist(viewModel?.SelectedWarehouse ?? "", MasterConstants.MC_MAST);
                else if (m_MCAtItemLevel)
                    warehouse = Controller.Helpers.MasterHelper.masterName2CodeIfExist(item.DefaultMCName ?? "", MasterConstants.MC_MAST);
                else
                    warehouse = Controller.Helpers.MasterHelper.masterName2CodeIfExist(viewModel?.SelectedWarehouse ?? "", MasterConstants.MC_MAST);

                string party = viewModel.Party;
                int ratebestmatchfor = 0;
                pinfo = GetPriceFromPricingMode(row, warehouse, party,ref ratebestmatchfor, row.Unit);

                CheckForPricingModeEntry(i, row, pinfo, skipRowEnter: false);

                // The alternate-unit default price (PriceDU) is copied only when the voucher has
                // neither itemwise discount nor itemwise markup, and only for a purchase or sale
                // whose item enables default prices for that side; otherwise it is cleared. The
                // currency symbol decides whether the alternate-currency field or the plain one is
                // written.
                if (viewModel?.VchConfig != null && !viewModel.VchConfig.ItemwiseDiscount && !viewModel.VchConfig.ItemwiseMarkup) 
                { 
                    if((item.DefaultPricesAppliedOnPurc == 1 && _vchType == VoucherConstants.PURCHASE) || (item.DefaultPricesAppliedOnSales == 1 && _vchType == VoucherConstants.SALE))
                    {
                        if (CommonFnc.alternateCurrency(viewModel?.TranCurSymbol))
                            row.PriceAltUnitAltCur = pinfo.PriceDU;
                        else
                            row.PriceAltUnit = pinfo.PriceDU;
                    }
                }
                else
                {
                    if (CommonFnc.alternateCurrency(viewModel?.TranCurSymbol))
                        row.PriceAltUnitAltCur = 0;
                    else
                        row.PriceAltUnit = 0;
                }

                // This branch runs only when pricing mode applies to this voucher and transaction
                // type and CheckForPricingModeEntry flagged the row as having an entry; in that
                // case the MRP is refreshed too.
                if (CommonFnc.PricingModeApplicableForVchType(_vchType, viewModel.TranType) && row.tmpPricingModeEntryFound)
                {
                    UpdateItemMRPInItemData(pinfo.MRP, row, viewModel?.TranCurSymbol);
                    // The challan skip settings are crossed between issue and receipt: an issue
                    // with TranType 3 checks the sale-challan setting, while a receipt with
                    // TranType 3 checks the purchase-challan setting, and the reverse holds for
                    // TranType 4.
                    if (_vchType == VoucherConstants.MATERIAL_ISSUE)
                    {
                        if ((viewModel.TranType == 3 && CompSettings.SkipDefaultPriceInSaleChallan)
                            || (viewModel.TranType == 4 && CompSettings.SkipDefaultPriceInPurcChallan))
                            pinfo.Price = 0.0;
                    }
                    else if (_vchType == VoucherConstants.MATERIAL_RECEIPT)
                    {
                        if ((viewModel.TranType == 3 && CompSettings.SkipDefaultPriceInPurcChallan)
                            || (viewModel.TranType == 4 && CompSettings.SkipDefaultPriceInSaleChallan))
                            pinfo.Price = 0.0;
                    }

                    // The price is written unless all three hold: _inputMode is 2, a party is
                    // entered and SkipPriceInModify is on.
                    if (_inputMode != 2 || string.IsNullOrWhiteSpace(party) || !CompSettings.SkipPriceInModify)
                    {
                        // The tax-inclusive split works through ref parameters, so the price is
                        // copied into a local and written back into pinfo before the grid update.
                        double tmpPrice = pinfo.Price;
                        bool tmpNewItem = false;
                        SplitPriceForItemTaxInclPrice(i, row, ref tmpPrice, ref tmpNewItem);
                        pinfo.Price = tmpPrice;

                        UpdateItemPriceInGrid(i, row, pinfo, skipRowEnter: true, skipCalcAmt: true);
                    }
                }
                else
                {
                    // Without a pricing-mode entry the price is rounded to the currency precision
                    // before the split, e.g. with CurDecimal 2 a price of 12.3456 becomes 12.35.
                    pinfo.Price = Math.Round(pinfo.Price, CompSettings.CurDecimal);
                    double tmpPrice = pinfo.Price;
                    bool tmpNewItem = false;
                    SplitPriceForItemTaxInclPrice(i, row, ref tmpPrice, ref tmpNewItem);
                    pinfo.Price = tmpPrice;

                    UpdateItemPriceInGrid(i, row, pinfo, skipRowEnter: true, skipCalcAmt: true);
                }

                // Grid updates above skip the amount calculation, so the row amount is computed
                // here once per row.
                UpdateAmtInGrid(i, row);
            }

            // Totals and the balance-sheet amounts are refreshed once, after all rows are
            // repriced.
            UpdateTotalQty();
            UpdateBSAmtsBasedOnAmt(0);
        }

        /// <summary>
        /// Sale-side vouchers are sale, sale return, sale order and sale quotation, plus material
        /// issue with TranType 3 and material receipt with TranType 4. Everything else is treated
        /// as purchase-side by the price-category code.
        /// </summary>
        private bool isSaleTypeVoucher()
        {
            if (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.SALE_RETURN
                || _vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION
                || (_vchType == VoucherConstants.MATERIAL_ISSUE && viewModel?.TranType == 3)
                || (_vchType == VoucherConstants.MATERIAL_RECEIPT && viewModel?.TranType == 4))
                return true;
            else
                return false;
        }

        /// <summary>
        /// True as soon as any row has a non-blank item name; false for a missing or empty list.
        /// </summary>
        private bool itemEntriesExist()
        {
            if (viewModel?.Items == null) return false;

            foreach (var item in viewModel.Items)
            {
                if (!string.IsNullOrWhiteSpace(item.ItemName)) return true;
            }
            return false;
        }

        /// <summary>
        /// Works out the party's price category after the party changes, lets the user confirm it
        /// in a picker when configured, offers to reprice all rows, and may offer to save the
        /// category back to the party master.
        /// </summary>
        private void setPartyPriceCategory(bool partyChanged)
        {
            if (viewModel == null) return;

            // Only the eight sale/purchase grid voucher types and challans with TranType 3 or 4
            // take part; any other voucher returns immediately.
            bool isGridVchType = _vchType == VoucherConstants.SALE
                || _vchType == VoucherConstants.SALE_RETURN
                || _vchType == VoucherConstants.SALE_ORDER
                || _vchType == VoucherConstants.SALE_QUOTATION
                || _vchType == VoucherConstants.PURCHASE
                || _vchType == VoucherConstants.PURCHASE_RETURN
                || _vchType == VoucherConstants.PURCHASE_ORDER
                || _vchType == VoucherConstants.PURCHASE_QUOTATION;

            bool isSaleChallan = (_vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.MATERIAL_RECEIPT) && (viewModel.TranType == 3 || viewModel.TranType == 4);

            if (!isGridVchType && !isSaleChallan) return;

            bool BoolS = isSaleTypeVoucher();

            if (BoolS)
            {
                // Sale and purchase sides each need both their multiple-price-list setting and
                // their party-input setting switched on.
                if (!CompSettings.MultiplePriceList || !CompSettings.InputPCWithParty) return;
            }
            else
            {
                if (!CompSettings.MultiplePriceListForPurc || !CompSettings.InputPCWithPartyForPurc) return;
            }

            int tranType = viewModel.TranType;
            long partyCode = viewModel.getPartyCode();
            var currParty = partyCode > 0 ? Controller.Helpers.MasterHelper.getAccountDTO(partyCode) : null;
            var oldParty = _oldPartyCode > 0 ? Controller.Helpers.MasterHelper.getAccountDTO(_oldPartyCode) : null;

            short priceCategory;

            // Defaults are recomputed only on a party change. CategoryType 0 reads the party's
            // price level and 1 reads the logged-in user's setting; any other value, or an
            // uninitialised session, keeps the current category.
            if (partyCode != _oldPartyCode)
            {
                priceCategory = viewModel.PriceCategory;

                if (BoolS)
                {
                    if (CompSettings.CategoryTypeSales == 0)
                    {
                        priceCategory = (short)parsePriceCategory(currParty?.PriceLevel);
                    }
                    else if (CompSettings.CategoryTypeSales == 1 && UserSession.isInitialized)
                    {
                        priceCategory = (short)parsePriceCategory(UserSession.userContext.general.priceCategoryForSales);
                    }
                }
                else
                {
                    if (CompSettings.CategoryTypePurc == 0)
                    {
                        priceCategory = (short)parsePriceCategory(currParty?.PriceLevelForPurc);
                    }
                    else if (CompSettings.CategoryTypePurc == 1 && UserSession.isInitialized)
                    {
                        priceCategory = (short)parsePriceCategory(UserSession.userContext.general.priceCategoryForPurchase);
                    }
                }

                // Compare with old party's price level (only real price level changes trigger prompt)
                bool isRealPriceLevelChange;
                // Comparing the old and new parties' price-level strings, ignoring case, stops a
                // prompt when the party changes but both parties carry the same level.
                if (BoolS)
                    isRealPriceLevelChange = !string.Equals(oldParty?.PriceLevel, currParty?.PriceLevel, StringComparison.OrdinalIgnoreCase);
                else
                    isRealPriceLevelChange = !string.Equals(oldParty?.PriceLevelForPurc, currParty?.PriceLevelForPurc, StringComparison.OrdinalIgnoreCase);

                // The user is asked only if the category changed, the level truly differs, rows
                // exist and ConsignmentType is 0. Either answer stores the new category, but only
                // Yes reprices the existing rows.
                if (priceCategory != viewModel.PriceCategory
                    && isRealPriceLevelChange
                    && itemEntriesExist()
                    && viewModel.ConsignmentType == 0)
                {
                    if (Presentation.Services.PopupService.Instance.AskYesNo("Update prices of all items according to new 'Price Category' ?", "Update Prices !"))
                    {
                        viewModel.PriceCategory = priceCategory;
                        updateAllPriceForPriceCategory(priceCategory);
                    }
                    else
                    {
                        viewModel.PriceCategory = priceCategory;
                    }
                }
                else
                {
                    viewModel.PriceCategory = priceCategory;
                }
            }

            // This value is the baseline for detecting a change made in the picker below.
            priceCategory = viewModel.PriceCategory;

            // A pricing-category mode of 0 opens the modal picker; a cancelled picker leaves the
            // category unchanged.
            if (CommonFunctions.GetPricingCategory(_vchType, tranType, true) == 0)
            {
                var popupPage = FrmInputPriceCategory.CreateForPopup(viewModel.PriceCategory, _vchType, "Price Category for Party");

                popupPage.ViewModel.RequestClose += (s, e) => viewModel.ClosePopup();

                int newPriceCategory = viewModel.OpenPopupModal<int>(popupPage, () => popupPage.getData());

                if (popupPage.ViewModel.IsConfirmed)
                {
                    viewModel.PriceCategory = (short)newPriceCategory;
                }
            }

            // AskYesNo is the last operand, so the prompt appears only when the picker actually
            // changed the category and rows exist.
            if (viewModel.PriceCategory != priceCategory
                && itemEntriesExist()
                && Presentation.Services.PopupService.Instance.AskYesNo("Update prices of all items according to new 'Price Category' ?", "Update Prices !"))
            {
                updateAllPriceForPriceCategory(viewModel.PriceCategory);
            }

            // Saving back to the party master is offered only when the category does not come from
            // the user setting (CategoryType 1) and the user may modify accounts.
            bool priceCategoryOnVchOnly =
                   (BoolS && CompSettings.CategoryTypeSales != 1)
                 || (!BoolS && !(CompSettings.CategoryTypePurc == 1));

            if (viewModel.PriceCategory != priceCategory
                && priceCategoryOnVchOnly
                && MasterPolicy.canModify(MasterType.Account).Invoke())
            {
                updateAccMast4PartyPriceCategory();
            }

            // Stored last so the next call can tell whether the party changed.
            _oldPartyCode = partyCode;
        }

        /// <summary>
        /// Asks, then writes the voucher's price category into the party's sale or purchase price
        /// level and saves the account, showing an error on failure.
        /// </summary>
        private void updateAccMast4PartyPriceCategory()
        {
            if (viewModel == null) return;

            long partyCode = viewModel.getPartyCode();
            if (partyCode <= 0) return;

            string vchTypeStr = _vchType.vchType2FullName();

            if (!Presentation.Services.PopupService.Instance.AskYesNo($"Do you want to update price category for {vchTypeStr} in Party Master ?", "Update Price Category !")) return;

            AccountDTO account = Controller.Helpers.MasterHelper.getAccountDTO(partyCode);
            if (account == null || string.IsNullOrWhiteSpace(account.Name)) return;

            string priceLevel = "@";
            // Categories 1 to 26 map to letters A to Z, e.g. 3 gives 'C'; any other value is saved
            // as "@".
            if (viewModel.PriceCategory >= 1 && viewModel.PriceCategory <= 26)
                priceLevel = ((char)('A' + viewModel.PriceCategory - 1)).ToString();

            if (isSaleTypeVoucher())
                account.PriceLevel = priceLevel;
            else
                account.PriceLevelForPurc = priceLevel;

            AccountService accountService = new AccountService();
            string message = "";
            // When saving fails and no message comes back, a generic error text is shown instead.
            if (!accountService.modifyAccount(account.Name, account, ref message))
                Presentation.Services.PopupService.Instance.ShowError("Could Not Save !!", string.IsNullOrEmpty(message) ? "Failed to update party master." : message);
        }

        /// <summary>
        /// Handles a change of price category for one grid row, given as a zero-based index. A
        /// blank row, or one with no resolved item, is ignored.
        /// </summary>
        private void setItemPriceCategory(int row)
        {
            if (viewModel?.Items == null || row < 0 || row >= viewModel.Items.Count) return;

            var rowData = viewModel.Items[row];
            if (rowData == null || string.IsNullOrWhiteSpace(rowData.ItemName)) return;
            if (rowData.tmpItemMast == null || rowData.tmpItemMast.tmpCode == 0) return;

            bool BoolS = isSaleTypeVoucher();

            if (BoolS)
            {
                if (!CompSettings.MultiplePriceList || !CompSettings.InputPCWithItem) return;
            }
            else
            {
                if (!CompSettings.MultiplePriceListForPurc || !CompSettings.InputPCWithItemForPurc) return;
            }

            int tranType = viewModel.TranType;
            // Only pricing-category mode 1 allows a per-item category.
            if (CommonFunctions.GetPricingCategory(_vchType, tranType, false) != 1) return;

            // Captured before any defaults are applied, so seeding from the invoice or party also
            // counts as a change below.
            short currPriceCategory = rowData.PriceCategory;

            int currItem = rowData.tmpItemMast.tmpCode;

            bool isItemChanged = rowData.OldItemCode != currItem;

            // A row with no category whose item just changed takes the invoice category. If that
            // is 0 too, it falls back to the party's price level or the user setting, as for the
            // party.
            if (rowData.PriceCategory == 0 && isItemChanged)
            {
                short invPriceCategory = viewModel.PriceCategory;

                if (invPriceCategory == 0)
                {
                    long partyCode = viewModel.getPartyCode();
                    var party = partyCode > 0 ? Controller.Helpers.MasterHelper.getAccountDTO(partyCode) : null;

                    if (BoolS)
                    {
                        if (CompSettings.CategoryTypeSales == 0)
                            invPriceCategory = (short)parsePriceCategory(party?.PriceLevel);
                        else if (CompSettings.CategoryTypeSales == 1 && UserSession.isInitialized)
                            invPriceCategory = (short)parsePriceCategory(UserSession.userContext.general.priceCategoryForSales);
                    }
                    else
                    {
                        if (CompSettings.CategoryTypePurc == 0)
                            invPriceCategory = (short)parsePriceCategory(party?.PriceLevelForPurc);
                        else if (CompSettings.CategoryTypePurc == 1 && UserSession.isInitialized)
                            invPriceCategory = (short)parsePriceCategory(UserSession.userContext.general.priceCategoryForPurchase);
                    }
                }

                rowData.PriceCategory = invPriceCategory;
            }

            // The picker always opens once the gates pass, preset to the current or seeded
            // category.
            var popupPage = FrmInputPriceCategory.CreateForPopup(rowData.PriceCategory, _vchType, "Price Category for Item");

            popupPage.ViewModel.RequestClose += (s, e) => viewModel.ClosePopup();

            int newPriceCategory = viewModel.OpenPopupModal<int>(popupPage, () => popupPage.getData());

            if (popupPage.ViewModel.IsConfirmed)
            {
                rowData.PriceCategory = (short)newPriceCategory;
            }

            // Recorded before the early return so the next call on the same item does not reseed
            // the category.
            rowData.OldItemCode = currItem;

            // E.g. a row at 0 seeded with invoice category 2, with the picker cancelled, differs
            // from 0 and is still repriced using category 2.
            if (rowData.PriceCategory == currPriceCategory) return;

            PricingInfo pinfo = new PricingInfo();
            pinfo.Init();

            bool usedMRPPrice = false;
            // With MakeMRPAsSalePrice, category 1 takes its price from MRP data; a result of 0
            // means none was found and the normal category lookup is used.
            if (rowData.PriceCategory == 1 && CompSettings.MakeMRPAsSalePrice)
            {
                double mrpBasedPrice = getMRPWiseCategoryAPrice(row);

                if (mrpBasedPrice != 0)
                {
                    pinfo.Price = mrpBasedPrice;
                    pinfo.tmpCategoryPriceFound = true;
                    usedMRPPrice = true;
                }
            }

            if (!usedMRPPrice)
            {
                GetItemCategoryPrice(rowData.PriceCategory, rowData.tmpItemMast, _vchType, tranType, pinfo, foundAll: false);

                // A category price is dropped when the pricing mode that applies to this voucher
                // has no entry in pinfo.
                if (pinfo.tmpCategoryPriceFound
                    && !CommonFunctions.CheckIfPricingModeEntryFound(
                        CommonFunctions.GetPricingModeApplicableToVal(_vchType, tranType), pinfo))
                {
                    pinfo.tmpCategoryPriceFound = false;
                }
            }

            // Without a usable price the row keeps its old price, while its new PriceCategory
            // stays set.
            if (!pinfo.tmpCategoryPriceFound) return;

            CheckForPricingModeEntry(row, rowData, pinfo, skipRowEnter: false);
            UpdateItemPriceInGrid(row, rowData, pinfo, skipRowEnter: true, skipCalcAmt: false);
            UpdateAmtInGrid(row, rowData);
            UpdateTotalQty();
            UpdateBSAmtsBasedOnAmt(0);
        }

        /// <summary>
        /// Applies one price category to every filled row and reprices each row that has a usable
        /// category price, using the same MRP and category lookup as the single-row path.
        /// </summary>
        private void updateAllPriceForPriceCategory(short priceCategory)
        {
            if (viewModel?.Items == null) return;

            int tranType = viewModel.TranType;

            for (int i = 0; i < viewModel.Items.Count; i++)
            {
                var row = viewModel.Items[i];
                // A blank row ends the loop, while a row with no resolved item is only skipped.
                if (string.IsNullOrWhiteSpace(row.ItemName)) break;

                var item = row.tmpItemMast;
                if (item == null || item.tmpCode == 0) continue;

                // The category is stored even when no price is found, so the row shows the new
                // category with its old price.
                row.PriceCategory = priceCategory;

                PricingInfo pinfo = new PricingInfo();
                pinfo.Init();

                bool usedMRPPrice = false;
                if (priceCategory == 1 && CompSettings.MakeMRPAsSalePrice)
                {
                    double mrpBasedPrice = getMRPWiseCategoryAPrice(i);

                    if (mrpBasedPrice != 0)
                    {
                        pinfo.Price = mrpBasedPrice;
                        pinfo.tmpCategoryPriceFound = true;
                        usedMRPPrice = true;
                    }
                }

                if (!usedMRPPrice)
                {
                    GetItemCategoryPrice(priceCategory, item, _vchType, tranType, pinfo, foundAll: false);

                    if (pinfo.tmpCategoryPriceFound
                        && !CommonFunctions.CheckIfPricingModeEntryFound(
                            CommonFunctions.GetPricingModeApplicableToVal(_vchType, tranType), pinfo))
                    {
                        pinfo.tmpCategoryPriceFound = false;
                    }
                }

                if (pinfo.tmpCategoryPriceFound)
                {
                    CheckForPricingModeEntry(i, row, pinfo, skipRowEnter: false);
                    UpdateItemPriceInGrid(i, row, pinfo, skipRowEnter: true, skipCalcAmt: false);
                    UpdateAmtInGrid(i, row);
                }
            }

            UpdateTotalQty();
            UpdateBSAmtsBasedOnAmt(0);
        }

        /// <summary>
        /// Returns the first non-zero MRPDateWise1 value, searching the sale or purchase
        /// multi-price list from the last entry back to the first, so later entries win; 0 means
        /// none was found or the row index is out of range.
        /// </summary>
        private double getMRPWiseCategoryAPrice(int row)
        {
            if (viewModel?.Items == null || row < 0 || row >= viewModel.Items.Count) return 0;

            var item = viewModel.Items[row]?.tmpItemMast;
            if (item == null) return 0;

            bool isSaleType = isSaleTypeVoucher();

            if (isSaleType && item.SaleMultiPrices != null)
            {
                for (int i = item.SaleMultiPrices.Count - 1; i >= 0; i--)
                {
                    double? cat = item.SaleMultiPrices[i]?.MultiMRPDateWise?.MRPDateWise1;
                    if (cat.HasValue && cat != 0) return cat.Value;
                }
            }
            else if (!isSaleType && item.PurcMultiPrices != null)
            {
                for (int i = item.PurcMultiPrices.Count - 1; i >= 0; i--)
                {
                    double? cat = item.PurcMultiPrices[i]?.MultiMRPDateWise?.MRPDateWise1;
                    if (cat.HasValue && cat != 0) return cat.Value;
                }
            }

            return 0;
        }

        /// <summary>
        /// With an onReturn callback the barcode page is opened so that the callback runs when the
        /// user comes back; otherwise it is a plain navigation.
        /// </summary>
        private void navigateToBarcodePrint(CreateInvoiceViewModel viewModel, int vchCode, Action onReturn)
        {
            var page = new Presentation.Views.Barcode_Printing.FrmBCGrid(vchCode);
            if (onReturn != null) Presentation.Services.NavigationService.Instance.NavigateToAndOnReturn(page, onReturn);
            else Presentation.Services.NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Opens the item image if one is loaded. Otherwise it lets the user browse for a file to
        /// attach under the latest item name in the grid, then reloads the image.
        /// </summary>
        private void BdrItemImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var vm = this.DataContext as CreateInvoiceViewModel;
            if (vm == null) return;

            if (!string.IsNullOrEmpty(vm.ItemImagePath))
            {
                openImage(vm.ItemImagePath);
                return;
            }

            // Browsing is blocked when the provider is not BM and item images are saved through
            // the item master setting.
            if (GlobalVars.provider != SoftwareTypeOption.BM && CompSettings.EnableItemMastImageSaving)
                return;
            if (!vm.IsItemImageControlVisible)
                return;

            // Use the most recent non-empty item name in the grid.
            string itemName = "";
            for (int i = vm.Items.Count - 1; i >= 0; i--)
            {
                var name = vm.Items[i]?.ItemName;
                if (!string.IsNullOrWhiteSpace(name)) { itemName = name; break; }
            }

            // The item name is the key for the attached file; the settings path and label are
            // passed to the helper for its messages.
            if (ImageBrowseHelper.TryBrowseAndAttach(
                Controller.Constants.CompSettings.ItemMastImageFolderPath,
                itemName,
                "Features & Options → Inventory → Configure Images",
                "item name",
                out _))
            {
                vm.loadItemImage(itemName);
            }
        }

        /// <summary>
        /// Same flow as the item image, keyed by the party name and gated by the account image
        /// settings.
        /// </summary>
        private void BdrPartyImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var vm = this.DataContext as CreateInvoiceViewModel;
            if (vm == null) return;

            if (!string.IsNullOrEmpty(vm.PartyImagePath))
            {
                openImage(vm.PartyImagePath);
                return;
            }

            if (GlobalVars.provider != SoftwareTypeOption.BM && CompSettings.EnableAccMastImageSaving)
                return;
            if (!vm.IsPartyImageControlVisible)
                return;

            string partyName = vm.Party;

            if (ImageBrowseHelper.TryBrowseAndAttach(
                Controller.Constants.CompSettings.AccMastImageFolderPath,
                partyName,
                "Features & Options → Accounts → Configure Images",
                "party name",
                out _))
            {
                vm.loadPartyImage(partyName);
            }
        }

        /// <summary>
        /// Same flow again, keyed by the invoice number and stored in the folder the view model
        /// gives for voucher images.
        /// </summary>
        private void BdrVchImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var vm = this.DataContext as CreateInvoiceViewModel;
            if (vm == null) return;

            if (!string.IsNullOrEmpty(vm.VoucherImagePath))
            {
                openImage(vm.VoucherImagePath);
                return;
            }

            if (GlobalVars.provider != SoftwareTypeOption.BM && CompSettings.EnableInvVchImageSaving)
                return;
            if (!vm.IsVoucherImageControlVisible)
                return;

            if (ImageBrowseHelper.TryBrowseAndAttach(
                vm.getVchImageFolderPath(),
                vm.InvoiceNumber,
                "Voucher Series Configuration (Configure → Series)",
                "voucher number",
                out _))
            {
                vm.RefreshVoucherImage();
            }
        }

        /// <summary>
        /// Marking the event handled suppresses the menu when the view model is missing or the menu
        /// is unavailable; otherwise the cached voucher image is refreshed before the menu shows.
        /// </summary>
        private void BdrVchImage_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var vm = this.DataContext as CreateInvoiceViewModel;
            if (vm == null || !vm.IsVoucherImageMenuAvailable)
            {
                e.Handled = true;
                return;
            }
            vm.refreshVoucherImageInDbCache();
        }

        /// <summary>
        /// Files ending in "pdf" in any case go to the shell's default handler; everything else
        /// opens in the image preview. E.g. "scan.PDF" gives "PDF", which matches.
        /// </summary>
        private void openImage(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            string extension = path.Length >= 3
                ? path.Substring(path.Length - 3)
                : string.Empty;

            if (string.Equals(extension, "Pdf", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = path,
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    // Launch failures are caught and shown as a friendly error instead of escaping
                    // the click handler.
                    Presentation.Services.PopupService.Instance.ShowError(
                        "Could not Load Image !",
                        ImageLoader.getFriendlyImageErrorMessage(ex));
                }
                return;
            }

            FrmImagePreview.OpenFor(path);
        }
        private void LblUserDetails_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click opens the object history; single clicks pass through unhandled.
            if (e.ClickCount != 2) return;
            e.Handled = true;
            if (this.DataContext is CreateInvoiceViewModel vm)
                vm.showObjectHistory();
        }
    }
}
