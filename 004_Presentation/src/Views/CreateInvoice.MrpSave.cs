/*
 * Configures the invoice page's header lookup boxes for the current voucher type, handles the
 * per-row item description and MRP popups, and runs the checks that must pass before a save
 * continues. The header boxes are set up in two ways. Some are filled straight from option lists
 * on the view model. Others are given a CBrHelp1 browse spec whose RecType and MasterType depend
 * on the voucher type. The row handlers work on the item at a given index in viewModel.Items and
 * write results back into grid columns 4 (MRP) and 17 (rate), then recompute totals. The save
 * click commits the grid editor, then runs ProcessAtVchSaving's ordered checks, and calls the
 * scheme auto-check only when every check passes.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;

namespace Presentation.Views
{
	public partial class CreateInvoice : Page
	{
        #region Populate Top Box Dropdowns

        /// <summary>
        /// Each header box gets BoxType, MaxChar, MaxElmt and ShowListAtStartup, and then
        /// UpdateListBox with its list. Boxes set to BoxType 4 are filled from viewModel option
        /// collections. The others are given a CBrHelp1 through UpdateBrowse, so their list
        /// contents come from the browse spec instead.
        /// </summary>
        private void PopulateTopComboBoxes(short vchType)
        {
            // Most of the fills below read viewModel collections, so with no view model the method
            // leaves every box untouched.
            if (viewModel == null)
                return;

            // Series
            LstSeries.Visibility = Visibility.Visible;
            TxtSeriesName.BoxType = 4;
            TxtSeriesName.MaxChar = 40;
            TxtSeriesName.MaxElmt = 3;
            TxtSeriesName.ShowListAtStartup = true;
            LstSeries.Items.Clear();
            foreach (var s in viewModel.SeriesOptions)
                LstSeries.Items.Add(s);
            // UpdateListBox is called after the list is filled, so the box is linked to the
            // current items.
            TxtSeriesName.UpdateListBox(LstSeries);

            // Party
            lstParty.Visibility = Visibility.Visible;
            txtParty.BoxType = 5;
            txtParty.MaxChar = 40;
            txtParty.MaxElmt = 10;
            txtParty.ShowListAtStartup = true;
            // The party box's master source depends on the voucher type and is set by
            // applyPartyMasterForVchType rather than inline.
            applyPartyMasterForVchType(vchType);

            // Series
            TxtSeriesName.BoxType = 4;
            // The series box is configured a second time here. Because these later values come
            // after the first block, the box ends with MaxElmt 6 and a freshly refilled list.
            TxtSeriesName.MaxChar = 40;
            TxtSeriesName.MaxElmt = 6;
            TxtSeriesName.ShowListAtStartup = true;
            LstSeries.Items.Clear();
            if (viewModel != null && viewModel.SeriesOptions != null)
            {
                foreach (var s in viewModel.SeriesOptions)
                    LstSeries.Items.Add(s);
            }
            TxtSeriesName.UpdateListBox(LstSeries);

            // Sale type
            lstSaleType.Visibility = Visibility.Visible;
            txtSaleType.BoxType = 5;
            txtSaleType.MaxElmt = 10;
            txtSaleType.ShowListAtStartup = true;
            // lApp is the browse spec for the sale/purchase type box. Only its RecType varies by
            // voucher type.
            var lApp = new CBrHelp1();
            lApp.MaxElmt = 10;
            lApp.ShowAllMasters = false;

            // Sale-side vouchers (sale, sale return, sale quotation, sale order) use ST_MAST with
            // RecType 12. Purchase-side ones, including material receipt, use PT_MAST with RecType
            // 13. Any other type, such as STOCK_TRANSFER, falls into the last branch and gets the
            // same settings as the sale side.
            if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.SALE_QUOTATION || vchType == VoucherConstants.SALE_ORDER)
            {
                txtSaleType.MaxChar = 30;
                txtSaleType.MasterType = MasterConstants.ST_MAST;
                lApp.RecType = 12;
            }
            else if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.PURCHASE_QUOTATION || vchType == VoucherConstants.PURCHASE_RETURN || vchType == VoucherConstants.MATERIAL_RECEIPT)
            {
                txtSaleType.MaxChar = 30;
                txtSaleType.MasterType = MasterConstants.PT_MAST;
                lApp.RecType = 13;
            }
            else
            {
                txtSaleType.MaxChar = 30;
                txtSaleType.MasterType = MasterConstants.ST_MAST;
                lApp.RecType = 12;
            }

            txtSaleType.UpdateBrowse(lApp, false);
            txtSaleType.UpdateListBox(lstSaleType);
            lApp = null;

            // Sale Pur Acc
            lstSalePurcAcc.Visibility = Visibility.Visible;
            txtSalePurcAcc.BoxType = 5;
            txtSalePurcAcc.MaxChar = 40;
            txtSalePurcAcc.MaxElmt = 10;
            txtSalePurcAcc.ShowListAtStartup = true;
            // The sale/purchase account box always browses ACC_MAST with RecType 1, whatever the
            // voucher type.
            txtSalePurcAcc.MasterType = MasterConstants.ACC_MAST;
            var lApp1 = new CBrHelp1();
            lApp1.MaxElmt = 10;
            lApp1.ShowAllMasters = false;
            lApp1.RecType = 1;
            txtSalePurcAcc.UpdateBrowse(lApp1, false);
            txtSalePurcAcc.UpdateListBox(lstSalePurcAcc);
            lApp1 = null;

            // Warehouse
            lstWarehouse.Visibility = Visibility.Visible;
            txtWarehouse.BoxType = 5;
            txtWarehouse.MaxChar = 40;
            txtWarehouse.MaxElmt = 9;
            txtWarehouse.ShowListAtStartup = true;
            var lApp2 = new CBrHelp1();
            // The warehouse box and its browse spec both use MaxElmt 9, one fewer than the party
            // and type boxes.
            lApp2.MaxElmt = 9;
            lApp2.ShowAllMasters = false;
            // For stock transfer, ShowAllMastForUser is set on top of ShowAllMasters = false.
            if (vchType == VoucherConstants.STOCK_TRANSFER)
                lApp2.ShowAllMastForUser = true;
            // For purchase indent, this box browses EXECUTIVE_MAST with RecType 28. Every other
            // voucher type uses MC_MAST with RecType 10.
            if (vchType == VoucherConstants.PURCHASE_INDENT)
            {
                lApp2.RecType = 28;
                txtWarehouse.MasterType = MasterConstants.EXECUTIVE_MAST;
            }
            else
            {
                lApp2.RecType = 10;
                txtWarehouse.MasterType = MasterConstants.MC_MAST;
            }
            txtWarehouse.UpdateBrowse(lApp2, false);
            txtWarehouse.UpdateListBox(lstWarehouse);
            lApp2 = null;

            // Payment Term
            lstPaymentTerm.Visibility = Visibility.Visible;
            txtPaymentTerm.BoxType = 4;
            txtPaymentTerm.MaxChar = 40;
            txtPaymentTerm.MaxElmt = 3;
            txtPaymentTerm.ShowListAtStartup = true;
            lstPaymentTerm.Items.Clear();
            foreach (var t in viewModel.PaymentTermOptions)
                lstPaymentTerm.Items.Add(t);
            txtPaymentTerm.UpdateListBox(lstPaymentTerm);

            // Salesman
            lstSalesman.Visibility = Visibility.Visible;
            lstSalesman.Items.Clear();
            txtSalesman.MaxChar = 40;
            txtSalesman.MaxElmt = 10;
            txtSalesman.ShowListAtStartup = true;
            var lApp3 = new CBrHelp1();
            lApp3.MaxElmt = 10;
            lApp3.ShowAllMasters = false;
            // The salesman box browses BROKER_MAST with RecType 15. Its BoxType is assigned only
            // after the browse and list are set up.
            lApp3.RecType = 15;
            txtSalesman.MasterType = MasterConstants.BROKER_MAST;
            txtSalesman.UpdateBrowse(lApp3, false);
            txtSalesman.UpdateListBox(lstSalesman);
            txtSalesman.BoxType = 5;

            // Type
            lstType.Visibility = Visibility.Visible;
            txtType.BoxType = 4;
            txtType.MaxChar = 40;
            txtType.MaxElmt = 6;
            txtType.ShowListAtStartup = true;

            // The handler is removed before it is added. If this method runs more than once, each
            // key press and focus event still reaches the handler only once.
            txtType.PreviewKeyDown -= txtType_PreviewKeyDown;
            txtType.PreviewKeyDown += txtType_PreviewKeyDown;

            txtType.GotFocus -= txtType_GotFocus;
            txtType.GotFocus += txtType_GotFocus;

            lstType.Items.Clear();
            foreach (var t in viewModel.TypeOptions)
                lstType.Items.Add(t);
            txtType.UpdateListBox(lstType);

            // ITC
            lstITC.Visibility = Visibility.Visible;
            txtITC.BoxType = 4;
            // The ITC box allows 120 characters, three times the 40 used by the other text boxes
            // here.
            txtITC.MaxChar = 120;
            txtITC.MaxElmt = 3;
            txtITC.ShowListAtStartup = true;
            lstITC.Items.Clear();
            foreach (var c in viewModel.ITCOptions)
                lstITC.Items.Add(c);
            txtITC.UpdateListBox(lstITC);

            // RCM
            lstRCM.Visibility = Visibility.Visible;
            txtRCM.BoxType = 4;
            txtRCM.MaxChar = 40;
            txtRCM.MaxElmt = 3;
            txtRCM.ShowListAtStartup = true;
            lstRCM.Items.Clear();
            foreach (var r in viewModel.RCMOptions)
                lstRCM.Items.Add(r);
            txtRCM.UpdateListBox(lstRCM);
        }

        #endregion

        #region UpdateItemDesc (V.Imp)
        /// <summary>
        /// Update Item Description and Additional Info. (V.Imp)
        /// </summary>
        private void UpdateItemDesc(int p_Row)
        {
            // The method does nothing when there is no view model or voucher config, when the row
            // index is outside viewModel.Items, or when the row has no item name.
            if (viewModel == null || viewModel.VchConfig == null)
                return;
            if (p_Row < 0 || p_Row >= viewModel.Items.Count)
                return;

            var item = viewModel.Items[p_Row];
            var vchConfig = viewModel.VchConfig;

            if (string.IsNullOrEmpty(item.ItemName))
            {
                return;
            }

            // The popup opens only when the voucher config enables item-wise description or
            // item-wise additional fields. Its callback reports whether each part changed, along
            // with a remark amount.
            if (vchConfig.ItemWiseDesc || vchConfig.ItemWiseAf)
            {
                viewModel.OpenItemDescPopup(p_Row, (descChanged, afChanged, itemRemarkAmt) =>
                {
                    // Column 17 is overwritten only when something changed and the amount is
                    // positive; zero or a negative amount leaves the cell as it was. The value is
                    // formatted with CurDecimal places, for example 12.5 with 2 decimals becomes
                    // "12.50". Totals are then recalculated.
                    if ((descChanged || afChanged) && itemRemarkAmt > 0)
                    {
                        grdItem.SetGridText(p_Row, 17, itemRemarkAmt.ToString(
                            string.Format("F{0}", CompSettings.CurDecimal)));
                        viewModel.calculateTotals(true);
                    }
                });
            }
        }
        #endregion


        #region Show MRP Wise Details

        /// <summary>
        /// Decides whether the row needs MRP input. For MRP-wise stock items on outward vouchers it
        /// first offers a stock pick. Otherwise, when the rules allow, it opens the frmItemMRP
        /// dialog. Any chosen MRP and sales price are copied back to the item, grid columns 4 and
        /// 17 are refreshed, and totals are recomputed.
        /// </summary>
        private void ShowMRPWiseDet(int p_Row)
        {
            if (viewModel == null || viewModel.VchConfig == null)
                return;

            if (p_Row < 0 || p_Row >= viewModel.Items.Count)
                return;

            var item = viewModel.Items[p_Row];
            var vchConfig = viewModel.VchConfig;

            // itemDetail is a working copy that the service calls may modify. The row item takes
            // its new values only after a successful pick or a saved dialog.
            var itemDetail = new ItemDetail
            {
                ItemName = item.ItemName,
                ItemMRP = item.ItemMRP,
                ItemMRPAltCur = item.ItemMRPAltCur,
                SalesPrice = item.SalesPrice,
                Price = item.Price,
                PriceCategory = (int)item.PriceCategory,
                tmpMCCode = item.tmpMCCode,
                tmpItemMast = item.tmpItemMast
            };

            // p_ItemMRP holds the row's MRP before any change, in whichever currency the
            // transaction uses, and is later passed to ApplyMRPChanges.
            double p_ItemMRP = CommonFnc.alternateCurrency(viewModel.TranCurSymbol)
                ? item.ItemMRPAltCur
                : item.ItemMRP;

            bool showMrpDialog = false;

            // Determine if MRP dialog should be shown
            if (_vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.SALE_RETURN || _vchType == VoucherConstants.MATERIAL_RECEIPT || _vchType == VoucherConstants.PURCHASE_ORDER || _vchType == VoucherConstants.PURCHASE_QUOTATION)
            {
                // This branch covers inward vouchers. maintainMrpCheck is true when the item
                // carries its MRP on batch, parameter or serial stock, enabled both company-wide
                // and on the item. The dialog is shown for MRP-wise stock items, or when the
                // config asks for MRP input and MRP is not carried that way. Example: InputMrp
                // true with batch-by-batch and MaintainMRPwithBatch gives no dialog, unless
                // MRP-wise stock is on.
                bool maintainMrpCheck =
                    (CompSettings.BatchByBatch && item.tmpItemMast.BatchByBatch &&
                     CompSettings.MaintainMRPwithBatch) ||
                    (CompSettings.EnableMultiParamStock && item.tmpItemMast.EnableMultiParamStock &&
                     CompSettings.MaintainMRPwithParam) ||
                    (CompSettings.EnableSerialNoTracking && item.tmpItemMast.MaintainItemSrNoTracking &&
                     CompSettings.MaintainMRPwithSrNo);

                showMrpDialog = (CompSettings.EnableMRPWiseStock && item.tmpItemMast.EnableMRPWiseStock) ||
                                (vchConfig.InputMrp && !maintainMrpCheck);
            }
            else if ((_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE_RETURN) && viewModel.TranType == 0 ||
                     _vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.STOCK_TRANSFER || _vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION || _vchType == VoucherConstants.PURCHASE_INDENT)
            {
                // Because && binds tighter than ||, TranType 0 is required only for sale and
                // purchase return. Material issue, stock transfer, sale order, sale quotation and
                // purchase indent reach this branch at any TranType.
                if (CompSettings.EnableMRPWiseStock && item.tmpItemMast.EnableMRPWiseStock)
                {
                    string r_WhName;
                    // The stock lookup needs a warehouse name. Stock transfer and purchase indent
                    // take it from SelectedParty. An item-level warehouse takes the name of the
                    // row's tmpMCCode. Otherwise the header warehouse is used.
                    if (_vchType == VoucherConstants.STOCK_TRANSFER || _vchType == VoucherConstants.PURCHASE_INDENT)
                        r_WhName = viewModel.SelectedParty ?? string.Empty;
                    else if (m_MCAtItemLevel)
                        r_WhName = MasterHelper.masterCode2NameIfExist((long)item.tmpMCCode);
                    else
                        r_WhName = viewModel.SelectedWarehouse ?? string.Empty;

                    int rowAdded;
                    // The old MRP and sales price are kept so the grid is refreshed only if the
                    // pick actually changed them.
                    double itemMRPOld = itemDetail.ItemMRP;
                    double salesPriceOld = itemDetail.SalesPrice;

                    // ShowPickMRPDialog is passed as the callback the service uses to let the user
                    // pick. In edit mode (_inputMode 2) the current VchCode is passed so the
                    // voucher's own stock can be accounted for; otherwise 0 is passed.
                    showMrpDialog = m_InvoiceService.ShowItemMRPWiseStock(
                        p_Row,
                        false,
                        itemDetail,
                        vchConfig,
                        (int)_vchType,
                        (int)viewModel.TranType,
                        viewModel.SelectedDate ?? DateTime.Now,
                        r_WhName,
                        _inputMode == 2 ? viewModel.VchCode : 0,
                        _inputMode,
                        viewModel.ConsignmentType,
                        viewModel.TranCurSymbol,
                        out rowAdded,
                        new InvoiceService.ShowPickMRPDialogDelegate(ShowPickMRPDialog)
                    );

                    // A positive rowAdded means an MRP row was picked. Its values are copied to
                    // the item and the method returns, so the MRP dialog is skipped.
                    if (rowAdded > 0)
                    {
                        item.ItemMRP = itemDetail.ItemMRP;
                        item.ItemMRPAltCur = itemDetail.ItemMRPAltCur;
                        item.SalesPrice = itemDetail.SalesPrice;

                        // EqualNums is used for the comparison so tiny floating differences do not
                        // trigger a grid rewrite and a total recalculation.
                        if (!CommonFnc.EqualNums(itemDetail.ItemMRP, itemMRPOld) ||
                            !CommonFnc.EqualNums(itemDetail.SalesPrice, salesPriceOld))
                        {
                            double gridMRP = CommonFnc.alternateCurrency(viewModel.TranCurSymbol)
                                ? itemDetail.ItemMRPAltCur
                                : itemDetail.ItemMRP;

                            grdItem.SetGridText(p_Row, 4, CommonFnc.FormatNum(
                                gridMRP, 15, CompSettings.CurDecimal, true, false));

                            // The rate in column 17 is the per-unit price scaled by the main unit
                            // factor. A factor of zero or less counts as 1. Example: SalesPrice 10
                            // with factor 12 writes 120.
                            double ucFactor = item.tmpMainUCFactor > 0 ? item.tmpMainUCFactor : 1.0;

                            // A nonzero sales price wins when MaintainSalesPriceAlso is set. Only
                            // otherwise is a nonzero MRP used as the rate under
                            // MakeMRPAsSalePrice.
                            if (CompSettings.MaintainSalesPriceAlso &&
                                !CommonFnc.ifZero(itemDetail.SalesPrice))
                            {
                                setGridTextAndApply(p_Row, 17, CommonFnc.FormatNum(
                                    itemDetail.SalesPrice * ucFactor, 15, CompSettings.CurDecimal, true, false));
                            }
                            else if (CompSettings.MakeMRPAsSalePrice &&
                                     !CommonFnc.ifZero(itemDetail.ItemMRP))
                            {
                                setGridTextAndApply(p_Row, 17, CommonFnc.FormatNum(
                                    itemDetail.ItemMRP * ucFactor, 15, CompSettings.CurDecimal, true, false));
                            }

                            viewModel.calculateTotals(true);
                        }
                        return;
                    }

                    // No row added → treat as show dialog
                    showMrpDialog = true;
                }
                else if (CompSettings.BatchByBatch &&
                         item.tmpItemMast.BatchByBatch &&
                         CompSettings.MaintainMRPwithBatch ||
                         (CompSettings.EnableSerialNoTracking &&
                          item.tmpItemMast.MaintainItemSrNoTracking &&
                          CompSettings.MaintainMRPwithSrNo) ||
                         (CompSettings.EnableMultiParamStock &&
                          item.tmpItemMast.EnableMultiParamStock &&
                          CompSettings.MaintainMRPwithParam))
                {
                    // Items whose MRP rides on batch, serial or parameter stock get their MRP
                    // elsewhere, so no dialog is shown here.
                    showMrpDialog = false;
                }
                else
                {
                    // For items not tracked in any of those ways, the voucher config's InputMrp
                    // flag alone decides.
                    showMrpDialog = vchConfig.InputMrp;
                }
            }
            else
            {
                // Voucher types outside both lists never open the MRP dialog.
                showMrpDialog = false;
            }

            if (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.SALE_RETURN || _vchType == VoucherConstants.PURCHASE_RETURN)
            {
                // TranType 6 on sale, purchase, sale return or purchase return suppresses the
                // dialog, whatever was decided above.
                if (viewModel.TranType == 6)
                    showMrpDialog = false;
            }

            if (!string.IsNullOrWhiteSpace(item.ItemName) && showMrpDialog)
            {
                // The dialog input is built from the working copy, the series and the date. The
                // current time is used when no date is selected.
                var itemMRPInput = m_InvoiceService.PrepareMRPInput(
                    p_Row, _vchType, viewModel.TranType, itemDetail,
                    vchConfig, viewModel.VchSeriesCode,
                    viewModel.SelectedDate ?? DateTime.Now,
                    viewModel.TranCurSymbol);

                var frmMRP = new Presentation.Views.frmItemMRP();
                frmMRP.SetData(itemMRPInput);
                frmMRP.ViewModel.RequestClose += (s, e) => viewModel.ClosePopup();
                // OpenPopupModal reports success through frmMRP.IsSaved. If the dialog is not
                // saved, the else-if below is skipped as well, so the row is left unchanged.
                if (viewModel.OpenPopupModal(frmMRP, () => frmMRP.IsSaved))
                {
                    var mrpData = frmMRP.GetData();
                    bool ucCalled = false;

                    m_InvoiceService.ApplyMRPChanges(itemDetail, mrpData,
                        p_ItemMRP, viewModel.TranCurSymbol, ref ucCalled);

                    item.ItemMRP = itemDetail.ItemMRP;
                    item.ItemMRPAltCur = itemDetail.ItemMRPAltCur;
                    item.SalesPrice = itemDetail.SalesPrice;

                    double gridMRP = CommonFnc.alternateCurrency(viewModel.TranCurSymbol)
                        ? itemDetail.ItemMRPAltCur
                        : itemDetail.ItemMRP;

                    grdItem.SetGridText(p_Row, 4, CommonFnc.FormatNum(
                        gridMRP, 15, CompSettings.CurDecimal, true, false));

                    // Only outward vouchers copy the sales price into column 17. Inward vouchers
                    // keep the rate already entered.
                    if (_vchType != VoucherConstants.PURCHASE && _vchType != VoucherConstants.SALE_RETURN && _vchType != VoucherConstants.MATERIAL_RECEIPT &&
                        _vchType != VoucherConstants.PURCHASE_ORDER && _vchType != VoucherConstants.PURCHASE_QUOTATION)
                    {
                        setGridTextAndApply(p_Row, 17,
                            itemDetail.SalesPrice.ToString(
                                $"F{CompSettings.CurDecimal}"));
                        viewModel.calculateTotals(true);
                    }

                    // ucCalled is set by ApplyMRPChanges. Prices, discount and markup are
                    // refreshed only when it is true.
                    if (ucCalled)
                    {
                        if (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.SALE_QUOTATION || _vchType == VoucherConstants.SALE_ORDER ||
                            (_vchType == VoucherConstants.MATERIAL_ISSUE && viewModel.TranType == 3))
                        {
                            if (CompSettings.MakeMRPAsSalePrice)
                            {
                                // Inside this block ucCalled is already true, so whenever this
                                // condition holds the rate is recomputed from the new MRP through
                                // getPriceFromSubDetails, even if Price already has a value. The
                                // condition skips this only for MRP-wise stock items that also
                                // keep a sales price.
                                if (!CompSettings.EnableMRPWiseStock ||
                                    !item.tmpItemMast.EnableMRPWiseStock ||
                                    !CompSettings.MaintainSalesPriceAlso)
                                {
                                    double refVal = item.ItemMRP;
                                    if (CommonFnc.ifZero(item.Price) || ucCalled)
                                    {
                                        double pPrice, pListPrice;
                                        pPrice = getPriceFromSubDetails(
                                            item.tmpItemMast, refVal,
                                            item.tmpItemMast.ConFactor, out pListPrice);
                                        updatePriceFromSubDetails(p_Row, pPrice, pListPrice, item);
                                    }
                                }
                            }
                        }

                        // Recalc Discount / Markup / PIR
                        if (viewModel.VchConfig.ItemwiseDiscount || viewModel.VchConfig.ItemwiseMarkup)
                        {
                            // The base passed on is ListPrice when item-wise discount or markup is
                            // on, and Price otherwise, each in the transaction's currency. It is
                            // passed only when the MRP in that currency is nonzero.
                            if (CommonFnc.alternateCurrency(viewModel.TranCurSymbol))
                            {
                                if (CommonFnc.ifNotZero(item.ItemMRPAltCur))
                                    updateConfiguredPIRValuesStub(item.ListPriceAltCur, true, true);
                            }
                            else
                            {
                                if (CommonFnc.ifNotZero(item.ItemMRP))
                                    updateConfiguredPIRValuesStub(item.ListPrice, true, true);
                            }
                        }
                        else
                        {
                            if (CommonFnc.alternateCurrency(viewModel.TranCurSymbol))
                            {
                                if (CommonFnc.ifNotZero(item.ItemMRPAltCur))
                                    updateConfiguredPIRValuesStub(item.PriceAltCur, true, true);
                            }
                            else
                            {
                                if (CommonFnc.ifNotZero(item.ItemMRP))
                                    updateConfiguredPIRValuesStub(item.Price, true, true);
                            }
                        }

                        // Discount and markup cells are updated after the base values, and totals
                        // are computed last so they include both.
                        if (viewModel.VchConfig.ItemwiseDiscount)
                            updateDiscountValInGridStub(p_Row);
                        if (viewModel.VchConfig.ItemwiseMarkup)
                            updateMarkupValInGridStub(p_Row);

                        viewModel.calculateTotals(true);
                    }

                    // A saved dialog ends the method here, so the default-price step below never
                    // runs after a dialog.
                    return;
                }
            }
            else if ((_vchType == VoucherConstants.SALE && viewModel.TranType == 0) ||
                     (_vchType == VoucherConstants.MATERIAL_ISSUE && viewModel.TranType == 3) ||
                     _vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION)
            {
                // This step runs when no dialog was shown on sale with TranType 0, material issue
                // with TranType 3, sale order or sale quotation. If the item is not batch, serial
                // or parameter tracked and MRP serves as sale price, an empty price is filled in.
                if (!(CompSettings.BatchByBatch && item.tmpItemMast.BatchByBatch) &&
                    !(CompSettings.EnableSerialNoTracking && item.tmpItemMast.MaintainItemSrNoTracking) &&
                    !(CompSettings.EnableMultiParamStock && item.tmpItemMast.EnableMultiParamStock) &&
                    CompSettings.MakeMRPAsSalePrice)
                {
                    // The default comes from SalesPrice when sales prices are maintained, and from
                    // MRP otherwise. An existing nonzero Price is never replaced.
                    double refVal = CompSettings.MaintainSalesPriceAlso
                        ? item.SalesPrice
                        : item.ItemMRP;

                    if (CommonFnc.ifZero(item.Price))
                    {
                        // Scheme-generated rows are skipped unless their parent row is this row,
                        // so free or derived lines keep their own price.
                        if ((item.tmpSchemeInfo.tmpSMCode != 0 && item.tmpSchemeInfo.ParentRowSrNo == p_Row) ||
                            item.tmpSchemeInfo.tmpSMCode == 0)
                        {
                            if (viewModel.VchConfig.SkipItemQtyUnitPrice ||
                                ifSkipPriceAmtDueToConsignmentStub())
                            {
                                item.Price = refVal;
                            }
                            else
                            {
                                item.Price = refVal;
                            }

                            if (viewModel.VchConfig.ItemwiseDiscount ||
                                viewModel.VchConfig.ItemwiseMarkup)
                            {
                                // ListPrice mirrors the new Price so discount and markup have a
                                // base to work from.
                                item.ListPrice = item.Price;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Save / Process / Validation Delegation

        /// <summary>
        /// The audit prompt comes first, then the grid commit, then ProcessAtVchSaving, and only
        /// after all of them the scheme auto-check. Any exception is shown as an error popup
        /// instead of escaping the click handler.
        /// </summary>
        private void SaveInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Audited warning
                if (viewModel != null && viewModel.AuditWarningAtSave)
                {
                    // Answering No abandons the save before the grid editor is committed.
                    if (!PopupService.Instance.AskYesNo(
                        "This voucher has been Audited. Do you want to continue?",
                        "Warning for Audited Voucher!!"))
                    {
                        return;
                    }
                }

                // The cell being typed is taken first (F2 saves from inside it); one its column refuses stops the save.
                grdItem.ForceCommitCurrentEditor();
                if (grdItem.GetActiveEditorText() != null) return;

                if (!ProcessAtVchSaving())
                    return;

                // This is reached only when every check in ProcessAtVchSaving returned true.
                viewModel.runSchemeAutoCheckAtSave();
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the save simply stops.
                PopupService.Instance.ShowError("Error", "Error while saving invoice:\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// Main pre-save validation / preparation.
        /// </summary>
        private bool ProcessAtVchSaving()
        {
            // Runs the checks in a fixed order and stops at the first one that returns false. Some
            // checks only warn and let the user continue. Returning true means the caller may go
            // on with the save.
            if (viewModel == null)
                return false;

            // 1. Empty last row logic
            bool firstEmptyFound = false;
            // The scan runs from the last row up. Empty rows after the last filled row are
            // allowed, but an empty row above any filled row fails. Example: rows A, empty, B fail
            // with "S.No. - 2"; rows A, B, empty pass.
            for (int i = viewModel.Items.Count - 1; i >= 0; i--)
            {
                var it = viewModel.Items[i];
                // A row counts as empty only when the name and unit are both blank and the
                // quantity and amount are both zero.
                bool isEmptyRow = string.IsNullOrWhiteSpace(it.ItemName) &&
                                   string.IsNullOrWhiteSpace(it.Unit) &&
                                   it.Qty == 0 && it.Amount == 0;
                if (isEmptyRow)
                {
                    if (firstEmptyFound)
                    {
                        PopupService.Instance.FieldInvalidMsg($"Invalid Item Name (S.No. - {i + 1})", "Invalid Data !");
                        return false;
                    }
                }
                else
                {
                    if (!firstEmptyFound)
                        firstEmptyFound = true;
                }
            }

            // 2. GST Voucher Number length.
            if (CompSettings.ApplicableGSTIndia)
            {
                if (viewModel.VchType == VoucherConstants.SALE ||
                    viewModel.VchType == VoucherConstants.SALE_RETURN ||
                    viewModel.VchType == VoucherConstants.PURCHASE ||
                    viewModel.VchType == VoucherConstants.PURCHASE_RETURN)
                {
                    // With GST India on the four main voucher types, a trimmed number longer than
                    // 16 characters only warns, and the user may continue. A null number is
                    // treated as empty.
                    if ((viewModel.InvoiceNumber ?? "").Trim().Length > 16)
                    {
                        if (!PopupService.Instance.AskYesNo(
                            "Voucher Number should not be greater than 16 Characters. Do you want to continue ?",
                            "Continue ?"))
                        {
                            return false;
                        }
                    }
                }
            }

            // 3. Sorting
            if (viewModel.VchConfig != null &&
                viewModel.VchConfig.SortedType != 0)
            {
                // getSortedItem runs with the configured SortedType before the amount checks and
                // the validations. SortedType 0 skips it.
                getSortedItem(viewModel.VchConfig.SortedType);
            }

            // 4. Sum validations
            if (viewModel.Items.Sum(i => i.Amount) < -0.000000001)
            {
                PopupService.Instance.ShowError("Can't Save!", "Total of Item Amount cannot be less than zero.");
                return false;
            }
            // The bill total is checked separately because bill sundries can push it below zero
            // even when item amounts are not.
            if (viewModel.GrandTotal < -0.000000001)
            {
                PopupService.Instance.ShowError("Can't Save!", "Total Bill Amount cannot be less than zero.");
                return false;
            }

            // 5. Add RoundOff Bill Sundry
            if (!viewModel.AddRoundOffBillSundry())
                return false;

            // 6. Deactivated Item
            if (!ValidateDeactivatedItems())
                return false;

            // 7. Party Status Validation
            if (!ValidateDeactivatedParty())
                return false;

            // 8. Duplicate Batch Check (batch by batch)
            if (CompSettings.BatchByBatch && !ValidateDuplicateBatch())
                return false;

            // 9. Zero Qty / Amount Validation
            if (!ValidateZeroQtyAmount())
                return false;

            // 10. Mandatory Fields
            if (!ValidateMandatoryFields())
                return false;

            // 11. Multi-currency tax
            if (!ValidateAltCurrencyMultiTax())
                return false;

            // 12. Tax Rate Check
            if (!ValidateTaxRates())
                return false;

            // 13. Purchase/Sales/Return rate check (super user logic)
            if (!viewModel.ValidateSalePurcRetWithSuperUserCheck())
                return false;

            // 14. Drug License
            if (!ValidateDrugLicenceNo())
                return false;

            // 14.5 Due Bills Warning (before cash transaction limit check)
            if (!checkDueBillsWarning())
                return false;

            // 15. Party PAN for Receipts
            if (!ValidateSaleReceiptPAN())
                return false;

            // 16. Cash Limit Transaction
            if (!ValidateCashTransactionLimit())
                return false;

            // 17. Bill Sundry account spec
            if (!ValidateBSAccountSpecification())
                return false;

            // 18. Credit Limit (user + party)
            if (!ValidateCreditLimit())
                return false;

            // 19. Batch Over Batch (−ve Stock)
            if (!ValidateBCNNegativeStock())
                return false;

            // 19b. Param Over Param (−ve Param Stock)
            if (!ValidateNegativeParamStock())
                return false;

            // 20. MRP wise negative stock
            if (!ValidateMRPNegativeStock())
                return false;

            // 21. Item-Warehouse Minimum / Reorder / Maximum Checks
            if (!ValidateMinimumStockLevel())
                return false;
            // The reorder and maximum stock checks, then the sale price versus MRP check, come
            // last, and each one can still cancel the save.
            if (!ValidateReorderLevel())
                return false;
            if (!ValidateMaximumStockLevel())
                return false;
            if (!ValidateSalePriceGreaterThanMRP())
                return false;


            // notify settlement factor
            try
            {
                // When settlement details are enabled and shown, any value still being typed in
                // the settlement grid is committed. An error here is ignored and does not block
                // the save.
                if (viewModel?.VchConfig != null && viewModel.VchConfig.AllowSettlementDet && viewModel.ShowSettlement)
                {
                    grdSettlement?.ForceCommitCurrentEditor();
                }
            }
            catch { }

            // Reaching here means every check passed or the user chose to continue past each
            // warning.
            return true;
        }
        #endregion
    }
}
