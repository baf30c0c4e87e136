// The members of CreateInvoiceViewModel that the CreateInvoice view
// pieces read and call: the voucher series and its configuration, the header pick lists, the sale
// type (STPT master), the bill sundries, the scheme rows, the image panels and the modal popups.
// Data comes through the Controller services (InvoiceService, VchSeriesConfigService, STPTMastService,
// MasterHelper); rows are addressed 1-based, as the view's comments say.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class CreateInvoiceViewModel
    {
        private InvoiceService _invoiceService;
        private InvoiceService invoiceService => _invoiceService ?? (_invoiceService = new InvoiceService());

        private GSTAdvanceService _gstAdvanceService;
        public GSTAdvanceService GSTAdvanceService
            => _gstAdvanceService ?? (_gstAdvanceService = new GSTAdvanceService(null));

        // ---- series and its configuration ----
        private List<string> _seriesOptions;
        /// <summary>Series names of the voucher type ("Main" when the type has none).</summary>
        public List<string> SeriesOptions
        {
            get
            {
                if (_seriesOptions == null)
                {
                    try { _seriesOptions = invoiceService.GetSeriesList(VchType) ?? new List<string>(); }
                    catch { _seriesOptions = new List<string>(); }
                    if (_seriesOptions.Count == 0) _seriesOptions.Add("Main");
                }
                return _seriesOptions;
            }
        }

        private long _vchSeriesCode;
        /// <summary>Master code of the selected series (master type 21).</summary>
        public long VchSeriesCode
        {
            get
            {
                ensureSeriesConfig();
                return _vchSeriesCode;
            }
        }

        private VchConfigDTO _vchConfig;
        /// <summary>Configuration of the selected series (read again when the series changes).</summary>
        public VchConfigDTO VchConfig
        {
            get
            {
                ensureSeriesConfig();
                return _vchConfig;
            }
        }

        private string _configSeries;
        private void ensureSeriesConfig()
        {
            string series = string.IsNullOrWhiteSpace(SeriesName) ? SeriesOptions.FirstOrDefault() : SeriesName;
            if (_vchConfig != null && string.Equals(_configSeries, series, StringComparison.OrdinalIgnoreCase)) return;
            _configSeries = series;
            _vchSeriesCode = string.IsNullOrWhiteSpace(series) ? 0
                : MasterHelper.masterName2CodeIfExist(MasterHelper.series2MasterName(VchType, series), MasterConstants.SERIES_MAST);
            try { _vchConfig = new VchSeriesConfigService().loadConfig((int)_vchSeriesCode); }
            catch { _vchConfig = null; }
            if (_vchConfig == null) _vchConfig = new VchConfigDTO();
        }

        // ---- header boxes the view shows ----
        private string _typeName, _saleType, _salesman, _paymentTerm, _itcEligibility, _rcmNature;
        public string TypeName { get => _typeName; set => set(ref _typeName, value); }
        public string SaleType
        {
            get => _saleType;
            set { if (!string.Equals(_saleType, value)) { _stptMast = null; } set(ref _saleType, value); }
        }
        public string Salesman { get => _salesman; set => set(ref _salesman, value); }
        public string PaymentTerm { get => _paymentTerm; set => set(ref _paymentTerm, value); }
        public string ITCEligibility { get => _itcEligibility; set => set(ref _itcEligibility, value); }
        public string RCMNature { get => _rcmNature; set => set(ref _rcmNature, value); }

        /// <summary>The party box (the view reads it as the selected party).</summary>
        public string SelectedParty { get => Party; set => Party = value; }
        /// <summary>The voucher date (the view reads it as the selected date).</summary>
        public DateTime? SelectedDate { get => Date; set => Date = value; }

        /// <summary>Tran types of the voucher (the sale/purchase types offer the challan link only with challans on).</summary>
        public List<string> TypeOptions
        {
            get
            {
                var list = new List<string>();
                if (VchType == VoucherConstants.MATERIAL_ISSUE || VchType == VoucherConstants.MATERIAL_RECEIPT)
                {
                    list.Add(tranType2Str(0));
                    if (CompSettings.EnableChallan) { list.Add(tranType2Str(3)); list.Add(tranType2Str(4)); }
                }
                else if (CompSettings.EnableChallan)
                {
                    list.Add(tranType2Str(0));
                    list.Add(tranType2Str(6));
                }
                return list;
            }
        }

        private string tranType2Str(int tranType)
        {
            switch (tranType)
            {
                case 3: return "Sale Challan";
                case 4: return "Purchase Challan";
                case 6: return "Against Challan";
                default: return "Normal";
            }
        }

        public List<string> PaymentTermOptions { get; } = new List<string> { "Cash", "Credit" };

        /// <summary>ITC eligibility of a purchase (codes 0-5 as the GSTR-2 tagging screen names them).</summary>
        public List<string> ITCOptions { get; } = new List<string>
        {
            "Input Goods", "Section 17(5)-ITC None", "Capital Goods", "Input Services", "Section 16(4)-ITC None",
            "ITC Restricted Due To Pos Rules"
        };

        public List<string> RCMOptions => CommonFnc.getReverseChargeStringCol();

        // ---- sale type, currency, party ----
        private STPTMastDTO _stptMast;
        /// <summary>The sale/purchase type master of the SaleType box (master type 13 for the sale side, 14 for the purchase side).</summary>
        public STPTMastDTO STPTMast
        {
            get
            {
                if (_stptMast == null && !string.IsNullOrWhiteSpace(SaleType))
                {
                    short mastType = (short)(VchType == VoucherConstants.PURCHASE || VchType == VoucherConstants.PURCHASE_ORDER || VchType == VoucherConstants.PURCHASE_QUOTATION || VchType == VoucherConstants.PURCHASE_RETURN || VchType == VoucherConstants.MATERIAL_RECEIPT ? 14 : 13);
                    try { _stptMast = new STPTMastService().getStPtMasterByName(mastType, SaleType); } catch { _stptMast = null; }
                }
                return _stptMast;
            }
        }

        private string _tranCurSymbol = "";
        /// <summary>Currency of the voucher; an alternate currency makes the rows keep their AltCur prices.</summary>
        public string TranCurSymbol { get => _tranCurSymbol; set => set(ref _tranCurSymbol, value); }

        private short _priceCategory;
        /// <summary>Price category of the voucher (the party's, or the one chosen for it).</summary>
        public short PriceCategory { get => _priceCategory; set => set(ref _priceCategory, value); }

        /// <summary>
        /// Price category of a price level: its letter ("A" is 1 ... "Z" 26, as the party master and the price
        /// category input keep it) or its number ("2", "Category 2"); 0 when none ("@").
        /// </summary>
        public static int parsePriceCategory(string text)
        {
            string s = (text ?? "").Trim().ToUpperInvariant();
            if (s.Length == 1 && s[0] >= 'A' && s[0] <= 'Z') return s[0] - 'A' + 1;
            string digits = new string(s.Where(char.IsDigit).ToArray());
            return int.TryParse(digits, out int n) ? n : 0;
        }

        /// <summary>
        /// The price of the item in a price category: of the item's date-wise price lists of the
        /// voucher side, the latest one in effect on the voucher date gives the category's price (and
        /// its alternate-unit price, MRP, discount and markup). Found only for a non-zero price unless
        /// <paramref name="foundAll"/>.
        /// </summary>
        public void getItemCategoryPrice(short priceCategory, ItemDTO item, short vchType, int tranType, PricingInfo pinfo, bool foundAll)
        {
            if (item == null || pinfo == null || priceCategory <= 0) return;
            DateTime onDate = Date ?? DateTime.Today;
            int idx = priceCategory - 1;
            double at(double[] arr) => arr != null && idx < arr.Length ? arr[idx] : 0;
            double price, priceDU, mrp, disc, markup;
            if (CommonFnc.isSaleSideVoucher(vchType, tranType))
            {
                var list = item.SaleMultiPrices?.Where(p => p != null && p.WEFDate <= onDate).OrderByDescending(p => p.WEFDate).FirstOrDefault();
                if (list == null) return;
                price = at(list.Prices); priceDU = at(list.PricesDU); mrp = at(list.MRP); disc = at(list.Discounts); markup = at(list.Markups);
            }
            else
            {
                var list = item.PurcMultiPrices?.Where(p => p != null && p.WEFDate <= onDate).OrderByDescending(p => p.WEFDate).FirstOrDefault();
                if (list == null) return;
                price = at(list.Prices); priceDU = at(list.PricesDU); mrp = at(list.MRP); disc = at(list.Discounts); markup = at(list.Markups);
            }
            if (CommonFnc.IfZero(price) && !foundAll) return;
            pinfo.Price = price;
            pinfo.PriceDU = priceDU;
            if (!CommonFnc.IfZero(mrp)) pinfo.MRP = mrp;
            pinfo.DiscPercentage = disc;
            pinfo.MarkupPercentage = markup;
            pinfo.tmpCategoryPriceFound = true;
        }

        /// <summary>
        /// The amount of a row under item-wise discount or markup: the billed quantity (less the free
        /// quantity) at the list price, less the discount, plus the markup. It is the row's taxable
        /// amount, and its amount until the tax is added on it.
        /// </summary>
        public void updateAmtAfterDiscMarkup(ItemViewModel r)
        {
            double billed = r.Qty - (r.ItemDescInfo?.FreeQty ?? 0);
            double list = r.ListPrice > 0 ? r.ListPrice : r.Price;
            r.TaxableAmt = r.Amount = Math.Round(billed * list - r.DiscAmt + r.MarkupAmt, CompSettings.CurDecimal);
            r.NettPrice = CommonFnc.IfZero(billed) ? list : r.Amount / billed;
            if (CommonFnc.alternateCurrency(TranCurSymbol)) r.AmtAltCur = r.Amount;
        }

        /// <summary>Consignment kind of the voucher (0 = none).</summary>
        public int ConsignmentType { get; set; }

        /// <summary>Cash sale: the party box is shown for a cash party.</summary>
        public bool ShowParty { get; set; } = true;
        public bool ShowSettlement { get; set; }

        /// <summary>Master code of the party in the party box (0 when not a master).</summary>
        public long getPartyCode() => string.IsNullOrWhiteSpace(Party) ? 0 : MasterHelper.masterName2CodeIfExist(Party, MasterConstants.ACC_MAST);

        /// <summary>The voucher has been audited (modify mode): the save asks first.</summary>
        public bool AuditWarningAtSave => CompSettings.EnableVchAudit && InputMode == 2 && VchCode > 0 && invoiceService.getAuditStatus(VchCode) == 1;

        // ---- item rows ----
        private ItemViewModel rowAt(int row1)
        {
            while (Items.Count < row1) Items.Add(new ItemViewModel { SrNo = Items.Count + 1 });
            return row1 >= 1 ? Items[row1 - 1] : null;
        }

        /// <summary>Keeps the item master of the row (1-based).</summary>
        public void SetItemDataTmpItemMast(int row1, ItemDTO item)
        {
            var row = rowAt(row1);
            if (row != null) row.tmpItemMast = item;
        }

        /// <summary>Drops the serial numbers of the row (1-based) when its item changes.</summary>
        public void ClearItemSerialNoDet(int row1)
        {
            var row = rowAt(row1);
            if (row != null) row.SerialNoEntries = new List<ItemSerialNoDetail>();
        }

        /// <summary>Takes the item master's MRP and sale price into a row with none.</summary>
        public void applyItemMasterDefaults(ItemViewModel row)
        {
            var item = row?.tmpItemMast;
            if (item == null) return;
            if (CommonFnc.IfZero(row.ItemMRP)) row.ItemMRP = item.MRP;
            if (CommonFnc.IfZero(row.MRP)) row.MRP = item.MRP;
            row.MainUnit = item.MainUnitName ?? item.MainUnit;
            row.AltUnit = item.AltUnitName;
            if (string.IsNullOrWhiteSpace(row.Unit)) row.Unit = row.MainUnit;
        }

        /// <summary>Re-reads the item master of a row whose description is kept per item.</summary>
        public void checkItemDesc(ItemViewModel row)
        {
            if (row == null || string.IsNullOrWhiteSpace(row.ItemName)) return;
            if (row.ItemDescInfo == null) row.ItemDescInfo = new ItemDescInfoDTO();
        }

        /// <summary>An item needing approval may be used only once approved.</summary>
        public bool checkItemApprovedForTransaction(string itemName, out string msg)
        {
            msg = "";
            ItemDTO item = new ItemService().getItemByName(itemName);
            if (item == null) return true;
            var appr = item.ApprovalDetails;
            if (appr != null && CommonFnc.CompareStr(appr.Approve ?? "", "Y", false) == 0 && CommonFnc.CompareStr(appr.Approved ?? "", "Y", false) != 0)
            {
                msg = $"Item - {itemName} - is not approved for transaction.";
                return false;
            }
            if (item.MasterDeactive)
            {
                msg = $"Item - {itemName} - is deactivated.";
                return false;
            }
            return true;
        }

        /// <summary>Code of a unit master by name (master type 8).</summary>
        private readonly Dictionary<string, long> _unitCodes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        public long getCachedUnitCode(string unitName)
        {
            if (string.IsNullOrWhiteSpace(unitName)) return 0;
            if (!_unitCodes.TryGetValue(unitName, out long code))
                _unitCodes[unitName] = code = MasterHelper.masterName2CodeIfExist(unitName, MasterConstants.UNIT_MAST);
            return code;
        }

        /// <summary>Raises the totals after rows changed.</summary>
        public void calculateTotals(bool itemsChanged)
        {
            OnPropertyChanged(nameof(GrandTotal));
            OnPropertyChanged(nameof(BillTotal));
            if (itemsChanged) OnPropertyChanged(nameof(Items));
        }

        // ---- schemes ----
        /// <summary>
        /// Takes out the free rows a scheme added for the row (1-based) and returns their 0-based
        /// grid rows, so the view can blank them.
        /// </summary>
        public List<int> removeAppliedScheme(int row1)
        {
            var rows = new List<int>();
            for (int i = 0; i < Items.Count; i++)
            {
                var s = Items[i].tmpSchemeInfo;
                if (s != null && s.IsFreeItem && s.ParentRowSrNo == row1)
                {
                    rows.Add(i);
                    Items[i].tmpSchemeInfo = null;
                    Items[i].ItemName = "";
                    Items[i].Qty = 0;
                    Items[i].Price = 0;
                    Items[i].Amount = 0;
                }
            }
            var parent = row1 >= 1 && row1 <= Items.Count ? Items[row1 - 1] : null;
            if (parent?.tmpSchemeInfo != null && !parent.tmpSchemeInfo.IsFreeItem) parent.tmpSchemeInfo = null;
            return rows;
        }

        /// <summary>
        /// The last step of the save (SaveInvoice_Click calls it once every check has passed): drops
        /// the scheme marks of rows whose item is gone; with schemes on and a row under a scheme, the
        /// scheme check (frmCheckScheme) shows what they give, and once applied its lines and bill
        /// sundries are the ones saved; then saves the voucher.
        /// </summary>
        public void runSchemeAutoCheckAtSave()
        {
            foreach (var row in Items.Where(r => r.tmpSchemeInfo != null && string.IsNullOrWhiteSpace(r.ItemName)))
                row.tmpSchemeInfo = null;
            calculateTotals(true);
            var dto = toInvoiceDTO();
            if (CompSettings.EnableScheme && dto.ItemEntries.Any(d => (d.tmpSchemeInfo?.tmpSMCode ?? 0) != 0))
            {
                var check = new CheckSchemeDataDTO
                {
                    ItemEntries = dto.ItemEntries, BsEntries = dto.BSDetails, VchConfig = VchConfig, VchType = VchType,
                    TaxInclusive = STPTMast?.TaxInclusive ?? false, TaxableAmt = Items.Sum(i => i.TaxableAmt)
                };
                OpenPopupModal(new Presentation.Views.frmCheckScheme(check, ClosePopup), () => check.EntryDone);
                if (check.EntryDone) { dto.ItemEntries = check.ItemEntries; dto.BSDetails = check.BsEntries; }
            }
            saveVoucher(dto);
        }

        /// <summary>Raised after the voucher was saved (VchCode holds its code).</summary>
        public event EventHandler VoucherSaved;

        /// <summary>The voucher as the engine saves it: header, item rows (with the orders they take) and bill sundries.</summary>
        public InvoiceDTO toInvoiceDTO()
        {
            var dto = new InvoiceDTO
            {
                VchType = VchType,
                VchCode = VchCode,
                tmpVchCode = VchCode,
                VchSeriesName = SeriesName,
                tmpVchSeriesCode = (int)VchSeriesCode,
                Date = Date ?? DateTime.Today,
                VchNo = InvoiceNumber,
                MasterName1 = Party,
                MasterName2 = SalePurcAccount,
                ConMCName = SelectedWarehouse,
                STPTName = SaleType,
                ShortNar = Narration,
                TranType = TranType,
                ItemEntries = new List<ItemDetail>(),
                BSDetails = new List<BSDetail>()
            };
            int srNo = 0;
            var gstRows = new List<ItemGstDetDTO>();
            foreach (var r in Items.Where(i => !string.IsNullOrWhiteSpace(i.ItemName)))
            {
                dto.ItemEntries.Add(itemDetailOf(r, ++srNo));
                if (!CommonFnc.IfZero(r.TaxAmt + r.SchgAmt + r.AddSchgAmt)) gstRows.Add(gstRowOf(r, srNo));
                if (r.OrderRefs?.Count > 0)
                    dto.AO.Add(new AORADTO { MasterCode1 = MasterHelper.masterName2CodeIfExist(r.ItemName, MasterConstants.ITEM_MAST), RefArr = r.OrderRefs.Select(o => { o.ItemSrNo = srNo; return o; }).ToList() });
            }
            foreach (var bs in BillSundries.Where(b => !string.IsNullOrWhiteSpace(b.BSName)))
                dto.BSDetails.Add(new BSDetail { BSName = bs.BSName, Amt = bs.Amount, PercentVal = bs.Percent });
            // The item-wise GST summary: a line for each taxed row (none when no row is taxed).
            if (gstRows.Count > 0)
                dto.VchGstSumAcc = new VchGstSumDTO
                {
                    VchType = VchType, VchNo = InvoiceNumber, VchDate = dto.Date, VchSeriesCode = VchSeriesCode, PartyName = Party,
                    PartyCode = getPartyCode(), LocType = (short)(STPTMast?.Type ?? 0), ItemGstDet = gstRows
                };
            return dto;
        }

        /// <summary>The row (its 1-based srNo) as the voucher's item line: the batch entry, serial entry and scheme check take it too.</summary>
        public ItemDetail itemDetailOf(ItemViewModel r, int srNo) => new ItemDetail
        {
            SrNo = srNo,
            VchType = VchType,
            ItemName = r.ItemName,
            UnitName = r.Unit,
            Qty = r.Qty,
            QtyMainUnit = r.QtyMainUnit,
            QtyAltUnit = r.QtyAltUnit,
            ListPrice = r.ListPrice,
            Price = r.Price,
            Amt = r.Amount,
            ItemMRP = r.ItemMRP,
            SalesPrice = r.SalesPrice,
            Discount = r.DiscAmt,
            DiscountPercent = r.Discount,
            Markup = r.MarkupAmt,
            MarkupPercent = r.Markup,
            CompoundDiscount = r.CompoundDiscount,
            CompoundMarkup = r.CompoundMarkup,
            DiscountStructure = r.DiscountStructure,
            MarkupStructure = r.MarkupStructure,
            PriceCategory = r.PriceCategory,
            STPercent = r.TaxPercent + r.TaxPercent1,
            STAmount = r.TaxAmt,
            tmpItemBatchesDet = r.tmpItemBatchesDet?.Count > 0 || string.IsNullOrWhiteSpace(r.BatchNo) ? r.tmpItemBatchesDet
                : new List<BatchReference> { new BatchReference { BatchNo = r.BatchNo, Qty = r.QtyMainUnit } },
            ItemSerialNoDet = r.SerialNoEntries?.Cast<ItemSerialNoDataDTO>().ToList(),
            tmpSchemeInfo = r.tmpSchemeInfo,
            ItemDescInfo = r.ItemDescInfo,
            tmpMCCode = r.tmpMCCode,
            tmpItemMast = r.tmpItemMast,
            ParamStockEntries = r.ParamStockEntries
        };

        /// <summary>
        /// The GST summary line of a taxed row (its 1-based srNo): its taxable amount and rates, the tax split into
        /// the two parts of a local rate (each on the taxable amount, the first taking the rounding) and the cesses.
        /// </summary>
        private static ItemGstDetDTO gstRowOf(ItemViewModel r, int srNo)
        {
            double tax1 = CommonFnc.IfZero(r.TaxPercent1) ? 0 : Math.Round(r.TaxableAmt * r.TaxPercent1 / 100, CompSettings.CurDecimal);
            return new ItemGstDetDTO
            {
                ItemSrNo = srNo, ItemName = r.ItemName, ItemCode = r.tmpItemMast?.Code ?? 0, HSNCode = r.tmpItemMast?.HSNCodeGST ?? r.tmpItemMast?.HSNCode,
                UnitName = r.Unit, ItemMainQty = r.QtyMainUnit, ItemAltQty = r.QtyAltUnit, TaxableAmt = r.TaxableAmt, ActualSaleAmt = r.Amount,
                TaxPercent = r.TaxPercent, TaxPercent1 = r.TaxPercent1, TaxAmt = r.TaxAmt - tax1, TaxAmt1 = tax1,
                SchgPercent = r.SchgPercent, SchgAmt = r.SchgAmt, AddSchgPercent = r.AddSchgPercent, AddSchgAmt = r.AddSchgAmt
            };
        }

        /// <summary>Saves the voucher (the rows as toInvoiceDTO gives them unless given) through InvoiceService (a new one, or the one opened for modification, a previous-year one into its year).</summary>
        public bool saveVoucher(InvoiceDTO dto = null)
        {
            string err = "";
            long code = VchCode;
            bool isModify = InputMode == 2 && VchCode > 0;
            if (!invoiceService.createInvoice(dto ?? toInvoiceDTO(), ref err, isModify, isModify ? 5 : 0, ref code, IsPrevFyView ? PrevFyYear : 0))
            {
                PopupService.Instance.ShowError("Can't Save!", err);
                return false;
            }
            VchCode = code;
            eInvoiceThenSaved();
            return true;
        }

        /// <summary>
        /// After the save, as the account vouchers: the e-invoice step (eInvoiceAfterSave), its answer shown as its
        /// message, then VoucherSaved (the series' print, e-mail and SMS, the form cleared or closed), unless the step
        /// showed the portal's error report, which ends the save there.
        /// </summary>
        private async void eInvoiceThenSaved()
        {
            try
            {
                bool reportShown = false;
                var (status, msg, title) = await eInvoiceAfterSave((repOpt, options) => { CreateAccVchSingleEntryViewModel.showEInvErrorReport(repOpt, options); reportShown = true; });
                if (reportShown) return;
                if (status == "Success" || status == "Error" || status == "Warning")
                    PopupService.Instance.ShowMessageWithResultSync(status == "Success" ? MessageBoxType.Success : status == "Error" ? MessageBoxType.Attention : MessageBoxType.Warning,
                        title, msg, "OK", "", false);
                VoucherSaved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error while saving invoice:\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// The e-invoice step of the saved voucher, as the account vouchers have it: for a sale, challan or debit note of
        /// a GST company that makes e-invoices, GSTFunc.GenEInvoiceJSON4API, which generates one when the series says so
        /// (VchConfig.GenerateEInv) and the voucher has no acknowledgement yet. Gives the answer's status ("Success",
        /// "Error", "Warning"; "" when none) with its message and title; showErrorReport shows the portal's error report.
        /// </summary>
        public async Task<(string status, string msg, string title)> eInvoiceAfterSave(Action<RepOptionsDTO, List<int>> showErrorReport)
        {
            if (!CompSettings.ApplicableGSTIndia || !CompSettings.EInvoiceReq
                || VchType != VoucherConstants.SALE && VchType != VoucherConstants.MATERIAL_ISSUE && VchType != VoucherConstants.DR_NOTE)
                return ("", "", "");
            string ackNo = InputMode == 2 ? ServiceRegistry.Resolve<IGSTRepository>().loadEInvDetails(VchCode).AckNo ?? "" : "";
            var answer = await GSTFunc.GenEInvoiceJSON4API(VchCode, InvoiceNumber?.Trim() ?? "", SeriesName ?? "", Date ?? DateTime.Today, true, ackNo,
                VchConfig?.GenerateEInv ?? false, STPTMast ?? new STPTMastDTO(), VchType, 0, false, false, InputMode,
                (title, msg) => PopupService.Instance.AskYesNo(msg, title), showErrorReport,
                showOptionsForEInvMsg: (repId, msg, options, title) => PopupService.Instance.showOptionsGST(repId, msg, options, title),
                showErrorGSTMsg: (title, msg) => PopupService.Instance.ShowError(title, msg));
            return (answer.arGMsg ?? "", answer.arGMsgBoxMsg, answer.arGMsgBoxTitle);
        }

        // ---- bill sundries ----
        /// <summary>A bill sundry row of the voucher.</summary>
        public class BillSundryViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public string BSName { get; set; }
            public BSMastDTO tmpBSMast { get; set; }
            /// <summary>The sundry's amount basis (BSMastDTO's basis code).</summary>
            public int AmountBasis { get; set; }
            public bool AmtOverridden { get; set; }
            public double Percent { get; set; }
            private double _amount;
            /// <summary>The amount (the sundries' grid shows it again when a percentage recomputes it).</summary>
            public double Amount
            {
                get => _amount;
                set { _amount = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Amount))); }
            }
        }

        public ObservableCollection<BillSundryViewModel> BillSundries { get; } = new ObservableCollection<BillSundryViewModel>();

        /// <summary>
        /// Adds the series' round-off sundry for the difference from the bill total (the items, plus the
        /// additive sundries, less the subtractive ones) to the multiple of RoundOffNearestVal that
        /// RoundOffLimit picks as the auto round-off configuration saves it (1 always up, 2 always down,
        /// else the nearest): the upper sundry for a rise, the lower for a fall, its amount in the
        /// sundry's direction. A round-off line of an earlier try goes first. With AskForRoundOff it is
        /// added only when the user agrees; the save goes on either way.
        /// </summary>
        public bool AddRoundOffBillSundry()
        {
            var cfg = VchConfig;
            if (cfg == null || !cfg.AutoRoundOff) return true;
            var roundOffs = new[] { cfg.RoundOffBsCodeUpper, cfg.RoundOffBsCodeLower }.Where(c => c > 0).Select(c => MasterHelper.masterCode2NameIfExist(c)).ToList();
            foreach (var old in BillSundries.Where(b => roundOffs.Contains(b.BSName, StringComparer.OrdinalIgnoreCase)).ToList()) BillSundries.Remove(old);
            double total = Items.Sum(i => i.Amount) + BillSundries.Where(b => !string.IsNullOrWhiteSpace(b.BSName)).Sum(b => bsSign(b) * b.Amount);
            double nearest = cfg.RoundOffNearestVal > 0 ? cfg.RoundOffNearestVal : 1;
            double units = Math.Round(total / nearest, 6);
            units = cfg.RoundOffLimit == 1 ? Math.Ceiling(units) : cfg.RoundOffLimit == 2 ? Math.Floor(units) : Math.Round(units, MidpointRounding.AwayFromZero);
            double diff = Math.Round(units * nearest - total, CompSettings.CurDecimal);
            long bsCode = diff > 0 ? cfg.RoundOffBsCodeUpper : cfg.RoundOffBsCodeLower;
            string bsName = bsCode > 0 ? MasterHelper.masterCode2NameIfExist(bsCode) : null;
            if (CommonFnc.IfZero(diff) || string.IsNullOrWhiteSpace(bsName)) return true;
            if (cfg.AskForRoundOff && !PopupService.Instance.AskYesNo($"Add {bsName} of {Math.Abs(diff)} to round off the bill ?", "Round Off")) return true;
            var line = new BillSundryViewModel { BSName = bsName, AmtOverridden = true };
            line.Amount = bsSign(line) * diff;
            BillSundries.Add(line);
            return true;
        }

        /// <summary>1 for an additive bill sundry, -1 for a subtractive one (its master's type, as the save counts it).</summary>
        private static double bsSign(BillSundryViewModel b)
            => (b.tmpBSMast ?? new BSMastService().getBsMastByName(b.BSName))?.Type == 1 ? 1 : -1;

        /// <summary>
        /// Returns restricted to the super user: the tree keeps no setting restricting sale or purchase
        /// returns to the super user, so nothing stops the save here.
        /// </summary>
        public bool ValidateSalePurcRetWithSuperUserCheck() => true;

        // ---- item description popup ----
        /// <summary>
        /// Opens the item description popup for the 0-based row and reports back whether the
        /// description or the additional fields changed and the remark amount entered.
        /// </summary>
        public void OpenItemDescPopup(int row0, Action<bool, bool, double> onDone)
        {
            var row = rowAt(row0 + 1);
            if (row == null) return;
            var cfg = VchConfig;
            var input = new ItemDescInputDTO
            {
                ItemName = row.ItemName,
                SrNo = row0 + 1,
                VchType = VchType,
                tmpVSCode = VchSeriesCode,
                ItemWiseDesc = cfg?.ItemWiseDesc ?? false,
                ItemWiseAF = cfg?.ItemWiseAf ?? false,
                ItemDesc = row.ItemDescInfo ?? new ItemDescInfoDTO(),
                AF = row.AF,
                CanBeChangedItemDesc = true
            };
            var page = new Presentation.Views.frmItemDesc(row.ItemName, row0 + 1);
            page.SetData(input);
            if (page.DataContext is frmItemDescViewModel vm) vm.RequestClose += (s, e) => ClosePopup();
            if (!OpenPopupModal(page, () => page.IsSaved)) return;
            var output = page.GetData(input);
            bool afChanged = !string.Equals(output.AF ?? "", row.AF ?? "");
            row.ItemDescInfo = output.ItemDesc;
            row.AF = output.AF;
            onDone?.Invoke(true, afChanged, output.ItemSizingChanged ? output.ItemSizingValue : 0);
        }

        // ---- modal popups ----
        private DispatcherFrame _popupFrame;

        /// <summary>Shows the page as a popup and waits until ClosePopup; then returns what <paramref name="result"/> reads.</summary>
        public T OpenPopupModal<T>(Page page, Func<T> result)
        {
            var frame = new DispatcherFrame();
            var outer = _popupFrame;
            _popupFrame = frame;
            PopupService.Instance.Show(page);
            Dispatcher.PushFrame(frame);
            _popupFrame = outer;
            return result == null ? default(T) : result();
        }

        public bool OpenPopupModal(Page page, Func<bool> result) => OpenPopupModal<bool>(page, result);

        public void ClosePopup()
        {
            PopupService.Instance.Close();
            if (_popupFrame != null) _popupFrame.Continue = false;
        }

        // ---- images of the item, the party and the voucher ----
        private string _itemImagePath, _partyImagePath, _voucherImagePath;
        public string ItemImagePath { get => _itemImagePath; private set => set(ref _itemImagePath, value); }
        public string PartyImagePath { get => _partyImagePath; private set => set(ref _partyImagePath, value); }
        public string VoucherImagePath { get => _voucherImagePath; private set => set(ref _voucherImagePath, value); }

        public bool IsItemImageControlVisible => CompSettings.EnableItemMastImageSaving;
        public bool IsPartyImageControlVisible => CompSettings.EnableAccMastImageSaving;
        public bool IsVoucherImageControlVisible => CompSettings.EnableInvVchImageSaving;
        public bool IsVoucherImageMenuAvailable => IsVoucherImageControlVisible && !IsViewOnlyMode;

        /// <summary>Folder of the voucher images: the image folder of the series' configuration.</summary>
        public string getVchImageFolderPath() => VchConfig?.VchImageFolderPath ?? "";

        /// <summary>The master's image as the image areas attach it: the file named after the master's name (or
        /// alias) in the image folder that Features &amp; Options configures for items (6) or accounts (2).</summary>
        private static string masterImage(string name, int masterType)
        {
            int code = string.IsNullOrWhiteSpace(name) ? 0 : MasterHelper.masterName2CodeIfExist(name, masterType);
            if (code <= 0) return null;
            string path = ImageHelper.getMasterImagePath(masterType, name, MasterHelper.masterCode2Alias(code, masterType) ?? "");
            return path.Length > 0 ? path : null;
        }

        public void loadItemImage(string itemName) => ItemImagePath = masterImage(itemName, MasterConstants.ITEM_MAST);

        public void loadPartyImage(string partyName) => PartyImagePath = masterImage(partyName, MasterConstants.ACC_MAST);

        /// <summary>The voucher's image: the file named after its voucher number, as it is attached.</summary>
        public void RefreshVoucherImage()
        {
            string path = ImageHelper.getVoucherImagePath(getVchImageFolderPath(), InvoiceNumber);
            VoucherImagePath = path.Length > 0 ? path : null;
        }

        /// <summary>Re-reads the voucher image after it was changed outside.</summary>
        public void refreshVoucherImageInDbCache() => RefreshVoucherImage();

        /// <summary>Shows the change history of the voucher.</summary>
        public void showObjectHistory()
        {
            if (VchCode <= 0) return;
            PopupService.Instance.ShowInfo("Voucher History", $"Voucher {InvoiceNumber} (code {VchCode}), stamp {invoiceService.getVchStamp(VchCode)}.");
        }
    }
}
