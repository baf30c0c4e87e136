using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Clearing pending order, quotation and challan references (ClearBillRefViewModel, FrmCancelRef):
    /// one clearing row per reference (layout: InvoiceRepository.Refs.cs). The callers name the
    /// reference by its code where the interface says vchCode. A parameter combination of an order
    /// line (the line's ItemParamDet rows, VoucherCode the order, ItemSrNo the line) cleared is one
    /// ItemParamDet row RECORD_PARAM_CLEARED of the order: VoucherType CANCEL_REF, the parameters,
    /// ParamValue1/2 the quantity cleared, ParamValue3 the MRP, Remarks the clearing's VchNo.
    /// </summary>
    public partial class InvoiceRepository
    {
        public const short RECORD_PARAM_CLEARED = 2;

        private Tran3Entity clearingRow(long refCode)
        {
            int rc = (int)refCode;
            return oDbcontext.Tran3Set.FirstOrDefault(t => t.VchCode == CLEARING_VCH_CODE && t.RefCode == rc);
        }

        /// <summary>Whether the reference is cleared; the quantities cleared come back in the refs.</summary>
        public bool ifCancelRefExist(long refCode, ref double qty, ref double altQty)
        {
            var c = clearingRow(refCode);
            if (c == null) return false;
            qty = c.Value1;
            altQty = c.Value2;
            return true;
        }

        public bool getCancelRefDateNarration(long refCode, out DateTime opDate, out string narration)
        {
            var c = clearingRow(refCode);
            opDate = c?.Date ?? DateTime.MinValue;
            narration = c?.RefNarration ?? "";
            return c != null;
        }

        /// <summary>The quantity cleared of the reference (altQty: in the alternate unit); 0 when it is not cleared.</summary>
        public double getCancelRefQtyForRefCode(long refCode, ref double altQty)
        {
            var c = clearingRow(refCode);
            altQty = c?.Value2 ?? 0;
            return c?.Value1 ?? 0;
        }

        public bool saveCanceledRef(ReferenceDTO cancelRef) => saveCanceledRefCom(cancelRef);

        /// <summary>
        /// Sets the clearing of the reference cancelRef.tmpRefCode to its Value1/Value2 (the whole
        /// quantity cleared, against the reference's sign), Date and RefNarration; a clearing of
        /// nothing removes it. False when the reference does not exist.
        /// </summary>
        public bool saveCanceledRefCom(ReferenceDTO cancelRef)
        {
            var origin = cancelRef == null ? null : newRef(cancelRef.tmpRefCode);
            if (origin == null) return false;
            var row = clearingRow(origin.RefCode);
            if (Math.Abs(cancelRef.Value1) <= VC.ZERO_VAL && Math.Abs(cancelRef.Value2) <= VC.ZERO_VAL)
            {
                if (row != null) oDbcontext.Tran3Set.Remove(row);
            }
            else
            {
                if (row == null)
                {
                    row = new Tran3Entity
                    {
                        RefCode = origin.RefCode, VchCode = CLEARING_VCH_CODE, VchType = VC.CANCEL_REF, MasterCode1 = origin.MasterCode1, MasterCode2 = origin.MasterCode2,
                        CM1 = origin.CM1, AccSrNo = origin.AccSrNo, RecType = origin.RecType, TranType = origin.TranType, Method = VC.METHOD_ADJUSTMENT,
                        No = origin.RefCode, RefNo = origin.RefNo
                    };
                    oDbcontext.Tran3Set.Add(row);
                }
                row.Date = cancelRef.Date == DateTime.MinValue ? DateTime.Today : cancelRef.Date;
                row.Value1 = cancelRef.Value1;
                row.Value2 = cancelRef.Value2;
                row.RefNarration = cancelRef.RefNarration ?? "";
            }
            oDbcontext.SaveChanges();
            syncPendingQty(new[] { origin.RefCode });
            return true;
        }

        private static bool sameParams(ItemParamDetEntity r, string param1, string param2, string param3, string param4, string param5)
            => vchKey(r.ParamText1) == vchKey(param1) && vchKey(r.ParamText2) == vchKey(param2) && vchKey(r.ParamText3) == vchKey(param3)
               && vchKey(r.ParamText4) == vchKey(param4) && vchKey(r.ParamText5) == vchKey(param5);

        /// <summary>The order's rows of the parameter combination (of its line itemSrNo when given; of the MRP when given) of the record kind.</summary>
        private List<ItemParamDetEntity> paramRowsOf(long vchCode, int itemSrNo, short record, string param1, string param2, string param3, string param4, string param5, double mrp)
        {
            int code = (int)vchCode;
            return oDbcontext.ItemParamDetSet.Where(r => r.VoucherCode == code && r.RecordType == record).ToList()
                .Where(r => (itemSrNo <= 0 || record == RECORD_PARAM_CLEARED || r.ItemSrNo == itemSrNo) && sameParams(r, param1, param2, param3, param4, param5)
                            && (mrp == 0 || Math.Abs((r.ParamValue3 ?? 0) - mrp) < 0.001)).ToList();
        }

        private MultiParamStockDataDTO paramDto(long vchCode, List<ItemParamDetEntity> rows, string param1, string param2, string param3, string param4, string param5)
            => new MultiParamStockDataDTO
            {
                Date = rows.Select(r => r.Date).DefaultIfEmpty(DateTime.MinValue).Min(), MainQty = rows.Sum(r => r.ParamValue1 ?? 0), AltQty = rows.Sum(r => r.ParamValue2 ?? 0),
                MRP = rows.Select(r => r.ParamValue3 ?? 0).FirstOrDefault(), Param1 = param1, Param2 = param2, Param3 = param3, Param4 = param4, Param5 = param5,
                OrgVchCode = vchCode, VchNo = header(vchCode)?.VchNo ?? "", VchType = header(vchCode)?.VchType ?? 0, tmpVchCode = (int)vchCode
            };

        /// <summary>
        /// The clearing of the parameter combination of the order (vchCode) line (vchType: the
        /// caller's item grid serial) and MRP (qty: the caller's MRP): tmpVchCode CLEARING_VCH_CODE
        /// when there is one, else 0.
        /// </summary>
        public MultiParamStockDataDTO getCanceledParamRefDetails(long vchCode, int vchType, string param1, string param2, string param3, string param4, string param5, double qty)
        {
            var rows = paramRowsOf(vchCode, vchType, RECORD_PARAM_CLEARED, param1, param2, param3, param4, param5, qty);
            if (rows.Count == 0) return new MultiParamStockDataDTO { Param1 = param1, Param2 = param2, Param3 = param3, Param4 = param4, Param5 = param5 };
            var dto = paramDto(vchCode, rows, param1, param2, param3, param4, param5);
            dto.VchType = VC.CANCEL_REF;
            dto.VchNo = rows[0].Remarks ?? "";
            dto.tmpVchCode = CLEARING_VCH_CODE;
            return dto;
        }

        /// <summary>The order's rows of the parameter combination on the line (vchType: the caller's item grid serial; qty the MRP).</summary>
        public MultiParamStockDataDTO getParamRefDets(long vchCode, int vchType, string param1, string param2, string param3, string param4, string param5, int index, double qty)
            => paramDto(vchCode, paramRowsOf(vchCode, vchType, MasterServiceRepository.RECORD_PARAM_STOCK, param1, param2, param3, param4, param5, qty), param1, param2, param3, param4, param5);

        /// <summary>
        /// What is pending of the parameter combination on the line that made the reference: its
        /// quantity less what is cleared of it (qty: in the alternate unit; price: the MRP, when given).
        /// </summary>
        public double getParamRefBalances(long refCode, long itemCode, string param1, string param2, string param3, string param4, string param5, ref double qty, double price)
        {
            var origin = newRef(refCode);
            if (origin == null)
            {
                qty = 0;
                return 0;
            }
            var made = paramRowsOf(origin.VchCode, origin.AccSrNo, MasterServiceRepository.RECORD_PARAM_STOCK, param1, param2, param3, param4, param5, price);
            var cleared = paramRowsOf(origin.VchCode, 0, RECORD_PARAM_CLEARED, param1, param2, param3, param4, param5, price);
            qty = made.Sum(r => Math.Abs(r.ParamValue2 ?? 0)) - cleared.Sum(r => Math.Abs(r.ParamValue2 ?? 0));
            return made.Sum(r => Math.Abs(r.ParamValue1 ?? 0)) - cleared.Sum(r => Math.Abs(r.ParamValue1 ?? 0));
        }

        /// <summary>The type of the order whose parameter combination is cleared; 0 when there is none.</summary>
        public int getParamVchTypeFromVchCode(long vchCode, int vchType, string param1, string param2, string param3, string param4, string param5)
            => header(vchCode)?.VchType ?? 0;

        /// <summary>
        /// Sets the clearing of the parameter combination of the order cancelRef.OrgVchCode (and its
        /// MRP) to cancelRef's quantities, Date and VchNo; a clearing of nothing removes it.
        /// </summary>
        public bool saveCanceledParamRefCom(MultiParamStockDataDTO cancelRef)
        {
            if (cancelRef == null || header(cancelRef.OrgVchCode) == null) return false;
            var made = paramRowsOf(cancelRef.OrgVchCode, 0, MasterServiceRepository.RECORD_PARAM_STOCK, cancelRef.Param1, cancelRef.Param2, cancelRef.Param3, cancelRef.Param4, cancelRef.Param5, cancelRef.MRP);
            foreach (var old in paramRowsOf(cancelRef.OrgVchCode, 0, RECORD_PARAM_CLEARED, cancelRef.Param1, cancelRef.Param2, cancelRef.Param3, cancelRef.Param4, cancelRef.Param5, cancelRef.MRP))
                oDbcontext.ItemParamDetSet.Remove(old);
            oDbcontext.SaveChanges();
            if (Math.Abs(cancelRef.MainQty) <= VC.ZERO_VAL && Math.Abs(cancelRef.AltQty) <= VC.ZERO_VAL) return true;
            int code = (int)cancelRef.OrgVchCode;
            short serial = (short)(oDbcontext.ItemParamDetSet.Where(r => r.VoucherCode == code && r.RecordType == RECORD_PARAM_CLEARED).ToList().Select(r => (int)r.SerialNo).DefaultIfEmpty(0).Max() + 1);
            oDbcontext.ItemParamDetSet.Add(new ItemParamDetEntity
            {
                RecordType = RECORD_PARAM_CLEARED, VoucherCode = code, VoucherType = VC.CANCEL_REF, Date = cancelRef.Date == DateTime.MinValue ? DateTime.Today : cancelRef.Date,
                ItemCode = made.Select(r => r.ItemCode).FirstOrDefault(), ItemSrNo = made.Select(r => r.ItemSrNo).FirstOrDefault(), SerialNo = serial,
                ParamText1 = cancelRef.Param1, ParamText2 = cancelRef.Param2, ParamText3 = cancelRef.Param3, ParamText4 = cancelRef.Param4, ParamText5 = cancelRef.Param5,
                ParamValue1 = cancelRef.MainQty, ParamValue2 = cancelRef.AltQty, ParamValue3 = cancelRef.MRP, Remarks = cancelRef.VchNo
            });
            oDbcontext.SaveChanges();
            return true;
        }
    }
}
