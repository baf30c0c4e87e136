// The main part of CreateInvoiceViewModel holds the
// invoice's header and item rows and the members the other screens call on it: the menus and the
// voucher listings open it through CreateInvoice, DuplicateVchHelper and the cloud-sync import
// preload a voucher with loadPreDefinedVchData, the OCR batch scan queues its result with
// SetPendingOcr/ApplyPendingOcr, MainWindowViewModel reads VchType and IsPrevFyView.
// A voucher opened for modification is read through InvoiceService.getInvoiceByCode (Load.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.OCR;

namespace Presentation.ViewModels
{
    public partial class CreateInvoiceViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private InvoiceDTO _pendingOcrDto;
        private OcrUnmappedDataDTO _pendingOcrUnmapped;
        private OcrValidationDTO _pendingOcrValidation;
        private int _batchOcrLogId;

        /// <param name="vchType">voucher type (9 sale, 2 purchase, 3 sale return, 4 purchase return, 11/12 material, ...)</param>
        /// <param name="mode">1 = add, 2 = modify</param>
        /// <param name="asChallan">the screen is the challan (delivery challan / GRN) form of the type</param>
        public CreateInvoiceViewModel(short vchType, int mode, long vchCode = 0, bool asChallan = false, bool isPrevFyView = false, int prevFyYear = 0)
        {
            VchType = vchType;
            InputMode = mode;
            VchCode = vchCode;
            AsChallan = asChallan;
            // A challan (the Delivery Challan and GRN menus, the challan list) is the or receipt's challan type.
            if (asChallan) TranType = CHALLAN_TRAN_TYPE;
            IsPrevFyView = isPrevFyView;
            PrevFyYear = prevFyYear;
            Items = new ObservableCollection<ItemViewModel>();
            Date = DateTime.Today;
            if (mode == 2 && vchCode > 0) loadVoucher(vchCode);
        }

        public short VchType { get; }
        /// <summary>1 = add, 2 = modify.</summary>
        public int InputMode { get; }
        public long VchCode { get; private set; }
        public bool AsChallan { get; }
        /// <summary>Tran type of a challan: the sale challan of a material issue, the purchase challan of a receipt (VchHelper.ifSaleChallan, ifPurcChallan).</summary>
        public const short CHALLAN_TRAN_TYPE = 3;
        public bool IsPrevFyView { get; }
        public int PrevFyYear { get; }

        /// <summary>Leave the screen once the voucher is saved (duplicate and imported vouchers).</summary>
        public bool QuitAfterSaving { get; set; }
        public bool UsedForDuplicateVch { get; set; }
        public bool LoadDataFromCSMobileApp { get; set; }
        private bool _isViewOnlyMode;
        public bool IsViewOnlyMode { get => _isViewOnlyMode; set => set(ref _isViewOnlyMode, value); }

        private string _seriesName;
        public string SeriesName { get => _seriesName; set => set(ref _seriesName, value); }
        private DateTime? _date;
        public DateTime? Date { get => _date; set => set(ref _date, value); }
        private string _invoiceNumber;
        public string InvoiceNumber { get => _invoiceNumber; set => set(ref _invoiceNumber, value); }
        private string _party;
        public string Party { get => _party; set => set(ref _party, value); }
        private string _salePurcAccount;
        public string SalePurcAccount { get => _salePurcAccount; set => set(ref _salePurcAccount, value); }
        private string _selectedWarehouse;
        public string SelectedWarehouse { get => _selectedWarehouse; set => set(ref _selectedWarehouse, value); }
        private string _narration;
        public string Narration { get => _narration; set => set(ref _narration, value); }
        private short _tranType;
        public short TranType { get => _tranType; set => set(ref _tranType, value); }

        public ObservableCollection<ItemViewModel> Items { get; private set; }

        /// <summary>Sum of the item amounts.</summary>
        public double GrandTotal => Items.Sum(i => i.Amount);

        /// <summary>The footer's total, the bill's as it is saved: the items with the bill sundries (a subtractive one taken off).</summary>
        public double BillTotal => GrandTotal + BillSundries.Where(b => !string.IsNullOrWhiteSpace(b.BSName))
            .Sum(b => (b.tmpBSMast ?? new Controller.Services.BSMastService().getBsMastByName(b.BSName))?.Type == 0 ? -b.Amount : b.Amount);

        /// <summary>
        /// Fills the form from a voucher given by the caller (a duplicate, or a voucher from the
        /// cloud-sync import): header, party, account, warehouse and item rows.
        /// </summary>
        public void loadPreDefinedVchData(InvoiceDTO dto)
        {
            if (dto == null) return;
            SeriesName = dto.VchSeriesName;
            if (dto.Date != default(DateTime)) Date = dto.Date;
            InvoiceNumber = dto.VchNo;
            Party = dto.MasterName1;
            SalePurcAccount = dto.MasterName2;
            SelectedWarehouse = dto.ConMCName;
            Narration = dto.ShortNar;
            TranType = dto.TranType;
            SaleType = dto.STPTName;
            Items.Clear();
            int srNo = 0;
            foreach (var d in dto.ItemEntries ?? new List<ItemDetail>())
            {
                // The row's GST summary line gives its rates and taxable amount; without one the line's tax stands alone.
                var gst = dto.VchGstSumAcc?.ItemGstDet?.FirstOrDefault(g => g.ItemSrNo == srNo + 1);
                Items.Add(new ItemViewModel
                {
                    SrNo = ++srNo,
                    ItemName = d.ItemName,
                    Unit = d.UnitName,
                    Qty = d.Qty,
                    QtyMainUnit = d.QtyMainUnit,
                    QtyAltUnit = d.QtyAltUnit,
                    AltQty = d.QtyAltUnit,
                    // A line's own material centre is kept where the items take theirs (else they follow the header's).
                    tmpMCCode = CompSettings.MCAtItemLevel ? d.tmpMCCode : 0,
                    ItemMCName = CompSettings.MCAtItemLevel ? d.ItemMCName : null,
                    Price = d.Price,
                    SalesPrice = d.SalesPrice,
                    PriceCategory = (short)d.PriceCategory,
                    Amount = d.Amt,
                    ListPrice = d.ListPrice,
                    ItemMRP = d.ItemMRP,
                    Discount = d.DiscountPercent,
                    DiscAmt = d.Discount,
                    Markup = d.MarkupPercent,
                    MarkupAmt = d.Markup,
                    CompoundDiscount = d.CompoundDiscount,
                    CompoundMarkup = d.CompoundMarkup,
                    DiscountStructure = d.DiscountStructure,
                    MarkupStructure = d.MarkupStructure,
                    ItemDescInfo = d.ItemDescInfo,
                    tmpItemMast = d.tmpItemMast,
                    ParamStockEntries = d.ParamStockEntries,
                    TaxPercent = gst?.TaxPercent ?? d.STPercent,
                    TaxPercent1 = gst?.TaxPercent1 ?? 0,
                    TaxAmt = d.STAmount,
                    TaxableAmt = gst?.TaxableAmt ?? d.Amt - d.STAmount,
                    SchgPercent = gst?.SchgPercent ?? 0,
                    SchgAmt = gst?.SchgAmt ?? 0,
                    AddSchgPercent = gst?.AddSchgPercent ?? 0,
                    AddSchgAmt = gst?.AddSchgAmt ?? 0,
                    tmpItemBatchesDet = d.tmpItemBatchesDet,
                    tmpSchemeInfo = d.tmpSchemeInfo,
                    BatchNo = d.tmpItemBatchesDet?.FirstOrDefault()?.BatchNo,
                    SerialNoEntries = serialNosOf(d)
                });
            }
            BillSundries.Clear();
            // A percentage sundry follows the items again; one without a percentage keeps its amount.
            foreach (var bs in dto.BSDetails ?? new List<BSDetail>())
                BillSundries.Add(new BillSundryViewModel { BSName = bs.BSName, Percent = bs.PercentVal, Amount = bs.Amt, AmtOverridden = CommonFnc.IfZero(bs.PercentVal) });
            OnPropertyChanged(nameof(GrandTotal));
            OnPropertyChanged(nameof(BillTotal));
        }

        /// <summary>A line's serial numbers as the rows keep them.</summary>
        public static List<ItemSerialNoDetail> serialNosOf(ItemDetail d)
            => d.ItemSerialNoDet?.Select(s => s as ItemSerialNoDetail
                ?? Newtonsoft.Json.JsonConvert.DeserializeObject<ItemSerialNoDetail>(Newtonsoft.Json.JsonConvert.SerializeObject(s))).ToList();

        /// <summary>Queues an OCR batch result until the form has loaded.</summary>
        public void SetPendingOcr(InvoiceDTO dto, OcrUnmappedDataDTO unmapped, OcrValidationDTO validation, int logId = 0)
        {
            _pendingOcrDto = dto;
            _pendingOcrUnmapped = unmapped;
            _pendingOcrValidation = validation;
            _batchOcrLogId = logId;
        }

        public bool HasPendingOcr => _pendingOcrDto != null;

        /// <summary>
        /// Applies the queued OCR result once, then clears the queue: the scan's units and items that have no master
        /// are mapped or created first (the mapping screen, a pass each, as receipts and payments map their
        /// accounts), the form is filled with the scan's notes as narration, its checks are shown, and the batch
        /// entry (log id) is marked processed once the new voucher is saved.
        /// </summary>
        public void ApplyPendingOcr()
        {
            if (_pendingOcrDto == null) return;
            var dto = _pendingOcrDto;
            _pendingOcrDto = null;
            try
            {
                if (!resolveOcrMasters(dto, OcrMasterMappingService.buildInvoiceUnitPass) || !resolveOcrMasters(dto, OcrMasterMappingService.buildInvoiceItemPass))
                    return;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("ApplyPendingOcr", "Batch OCR apply failed", ex);
                Services.PopupService.Instance.ShowError("Scan & Create", "Could not create or map the items. Please try again.");
                return;
            }
            loadPreDefinedVchData(dto);
            string notes = _pendingOcrUnmapped?.Get("voucher_details", "notes");
            if (!string.IsNullOrEmpty(notes)) Narration = notes;
            Helpers.OcrValidationPresenter.ShowIfAny(_pendingOcrValidation);
            if (_batchOcrLogId > 0 && InputMode != 2)
            {
                int logId = _batchOcrLogId;
                EventHandler saved = null;
                saved = (s, e) => { VoucherSaved -= saved; _batchOcrLogId = 0; Services.OcrBatchScanService.MarkProcessed(logId); };
                VoucherSaved += saved;
            }
        }

        /// <summary>Opens the mapping screen for the pass when it has masters to map; true when none or committed.</summary>
        private bool resolveOcrMasters(InvoiceDTO dto, Func<InvoiceDTO, OcrMasterMappingDataDTO> pass)
        {
            OcrMasterMappingDataDTO data = pass(dto);
            if (data == null || !data.HasAny) return true;
            var page = new Views.FrmOcrMasterMapping();
            page.ViewModel.SetData(data);
            string commitErr = null;
            bool committed = false;
            page.ViewModel.CloseRequested += (s, e) => ClosePopup();
            page.ViewModel.ProceedRequested += (s, e) =>
            {
                try
                {
                    OcrMasterMappingService.commitItemMappings(dto, data);
                    committed = true;
                }
                catch (Exception exCommit)
                {
                    commitErr = exCommit.Message;
                }
                page.ViewModel.Finish();
            };
            OpenPopupModal(page, () => committed);
            if (!committed && !string.IsNullOrEmpty(commitErr))
                Services.PopupService.Instance.ShowError("Scan & Create", commitErr);
            return committed;
        }

        /// <summary>
        /// Reads the voucher opened for modification (CreateInvoiceViewModel.Load.cs, which joins
        /// the build once InvoiceService returns the voucher as its other callers use it).
        /// </summary>
        partial void loadVoucher(long vchCode);

        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private void set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(name);
        }
    }
}
