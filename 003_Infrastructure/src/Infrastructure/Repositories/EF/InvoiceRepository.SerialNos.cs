using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The serial numbers, batches and parameter rows of a voucher's item lines, kept as ItemSerialNo /
    /// ItemParamDet rows in the layouts MasterServiceRepository.SerialNos.cs / .Params.cs and
    /// ItemRepository read (the pending serials, batches and parameter stock), each with ItemSrNo = its
    /// item line's SrNo; a batch row's SerialNo is its batch number. createInvoice
    /// writes them, and replaces them on modify; delete and cancel take them away.
    /// </summary>
    public partial class InvoiceRepository
    {
        /// <summary>
        /// Writes each line's ItemSerialNoDet, tmpItemBatchesDet (a line's only batch given no quantity
        /// has the line's) and ParamStockEntries (else MultiParamStockDet, as the stock journal holds
        /// them) signed as the line's quantity: inward positive, outward negative.
        /// </summary>
        private void addItemStockDetails(Tran1Entity head, List<(Tran2Entity line, ItemDetail d, double sign)> itemLines)
        {
            short row = 0;
            foreach (var (l, d, sign) in itemLines)
            {
                foreach (var s in (d.ItemSerialNoDet ?? new List<ItemSerialNoDataDTO>()).Where(s => !string.IsNullOrWhiteSpace(s?.SerialNo)))
                    oDbcontext.ItemSerialNoSet.Add(new ItemSerialNoEntity
                    {
                        RecordType = ItemRepository.RECORD_SERIAL, SerialNo = s.SerialNo.Trim(), VoucherType = l.VchType, Date = l.Date, VoucherCode = head.VchCode,
                        VoucherNo = l.VchNo, ItemCode = l.MasterCode1 ?? 0, MaterialCentreCode = l.MasterCode2, AccountCode = head.MasterCode1 ?? 0, ItemSrNo = (short)l.SrNo,
                        Quantity = sign * (s.MainQty == 0 ? 1 : Math.Abs(s.MainQty)), AltQuantity = sign * Math.Abs(s.AltQty), Mrp = s.MRP,
                        Price = s.MainUnitPrice != 0 ? s.MainUnitPrice : l.Value2, Warranty = s.WarrantyMonth.ToString(), Remarks = s.Remark,
                        AutoSrNo = s.AutoSrNo > 0 ? s.AutoSrNo : (long?)null
                    });
                var batches = (d.tmpItemBatchesDet ?? new List<BatchReference>()).Where(b => !string.IsNullOrWhiteSpace(b?.BatchNo)).ToList();
                foreach (var b in batches)
                    oDbcontext.ItemSerialNoSet.Add(new ItemSerialNoEntity
                    {
                        RecordType = ItemRepository.RECORD_BATCH, SerialNo = b.BatchNo.Trim(), BatchNo = b.BatchNo.Trim(), VoucherType = l.VchType, Date = l.Date,
                        VoucherCode = head.VchCode, VoucherNo = l.VchNo, ItemCode = l.MasterCode1 ?? 0, MaterialCentreCode = l.MasterCode2, AccountCode = head.MasterCode1 ?? 0,
                        ItemSrNo = (short)l.SrNo, Quantity = sign * Math.Abs(b.Qty == 0 && batches.Count == 1 ? l.Value1 : b.Qty), AltQuantity = sign * Math.Abs(b.QtyAltUnit),
                        Mrp = b.ItemMRP, Price = b.MainUnitPrice != 0 ? b.MainUnitPrice : l.Value2, Narration1 = b.BatchNarration,
                        MfgDate = b.MfgDate == DateTime.MinValue ? null : b.MfgDate.ToString("yyyy-MM-dd"), ExpiryDate = b.ExpiryDate == DateTime.MinValue ? null : b.ExpiryDate.ToString("yyyy-MM-dd")
                    });
                var entries = d.ParamStockEntries?.Count > 0 ? d.ParamStockEntries : (d.MultiParamStockDet ?? new List<object>()).Select(asDto<ParamStockDetails>).ToList();
                foreach (var p in entries.Where(p => p != null))
                    oDbcontext.ItemParamDetSet.Add(new ItemParamDetEntity
                    {
                        RecordType = MasterServiceRepository.RECORD_PARAM_STOCK, VoucherCode = head.VchCode, VoucherType = l.VchType, Date = l.Date,
                        AccountCode = head.MasterCode1, ItemCode = l.MasterCode1 ?? 0, MaterialCentreCode = l.MasterCode2, ItemSrNo = (short)l.SrNo, SerialNo = ++row,
                        ParamText1 = p.Param1, ParamText2 = p.Param2, ParamText3 = p.Param3, ParamText4 = p.Param4, ParamText5 = p.Param5,
                        BatchNo = string.IsNullOrEmpty(p.BCN) ? p.BarcodeNo : p.BCN, ParamValue1 = sign * Math.Abs(p.MainQty != 0 ? p.MainQty : p.Qty),
                        ParamValue2 = sign * Math.Abs(p.AltQty), ParamValue3 = p.MRP, ParamValue4 = p.SalesPrice,
                        ParamValue5 = p.MainUnitPrice != 0 ? p.MainUnitPrice : (double)p.Price, ParamValue6 = p.AutoBCN
                    });
            }
        }

        private void removeItemStockDetails(int vchCode)
        {
            foreach (var r in oDbcontext.ItemSerialNoSet.Where(r => r.VoucherCode == vchCode).ToList()) oDbcontext.ItemSerialNoSet.Remove(r);
            foreach (var r in oDbcontext.ItemParamDetSet.Where(r => r.VoucherCode == vchCode).ToList()) oDbcontext.ItemParamDetSet.Remove(r);
        }

        /// <summary>The voucher's serial numbers by item line (its SrNo), quantities as entered (unsigned).</summary>
        public Dictionary<int, List<ItemSerialNoDataDTO>> getSerialNumbersByVchCode(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.ItemSerialNoSet.Where(r => r.VoucherCode == code && r.RecordType == ItemRepository.RECORD_SERIAL).ToList()
                .GroupBy(r => (int)r.ItemSrNo).ToDictionary(g => g.Key, g => g.Select(r => (ItemSerialNoDataDTO)MasterServiceRepository.serialDetail(r)).ToList());
        }

        /// <summary>The voucher's batches by item line (its SrNo), quantities unsigned.</summary>
        private Dictionary<int, List<BatchReference>> batchesOf(int vchCode)
            => oDbcontext.ItemSerialNoSet.Where(r => r.VoucherCode == vchCode && r.RecordType == ItemRepository.RECORD_BATCH).ToList()
                .GroupBy(r => (int)r.ItemSrNo).ToDictionary(g => g.Key, g => g.Select(r =>
                {
                    var batchRef = ItemRepository.toBatchRef(r, Math.Abs(r.Quantity ?? 0));
                    batchRef.QtyAltUnit = Math.Abs(r.AltQuantity ?? 0);
                    return batchRef;
                }).ToList());

        /// <summary>The voucher's parameter rows by item line (its SrNo), in entry order, quantities unsigned.</summary>
        private Dictionary<int, List<ParamStockDetails>> paramEntriesOf(int vchCode)
            => oDbcontext.ItemParamDetSet.Where(r => r.VoucherCode == vchCode && r.RecordType == MasterServiceRepository.RECORD_PARAM_STOCK).ToList()
                .GroupBy(r => (int)(r.ItemSrNo ?? 0)).ToDictionary(g => g.Key, g => g.OrderBy(r => r.SerialNo).Select(r =>
                {
                    var p = MasterServiceRepository.paramStock(new[] { r });
                    p.MainQty = p.Qty = Math.Abs(p.MainQty);
                    p.AltQty = Math.Abs(p.AltQty);
                    return p;
                }).ToList());
    }
}
