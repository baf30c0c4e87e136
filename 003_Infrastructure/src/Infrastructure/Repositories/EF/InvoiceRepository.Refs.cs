// References are Tran3 rows (the whole voucher layout: InvoiceRepository.Vouchers.cs), RecType the kind:
// - REF_BILL, the bill-by-bill references of account lines: MasterCode1 the account, MasterCode2 the
//   reference group, RefNarration, Value1/Value2 debit positive (ReferenceDTO keeps debit negative).
// - REF_CHALLAN, REF_ORDER, REF_QUOTATION, REF_INDENT, the item references: MasterCode1 the item,
//   MasterCode2 the party, CM1 the material centre, AccSrNo the item line, Value1/Value2 the quantity
//   in the main and alternate unit, positive on the line that makes the reference and negative where
//   a voucher takes it or it is cleared (ReferenceDTO the same). Each item line of an order,
//   quotation, indent or challan (material issue / receipt) makes one new reference under the
//   voucher number, which keeps its code while the voucher is modified; a voucher takes it with an
//   adjustment given in InvoiceDTO.AO (per item: RefArr, each with ItemSrNo its line, tmpRefCode the
//   reference and Value1/Value2 the quantity taken). The line's Balance1 is kept at what is pending.
// - A reference cleared by the clear references screens has one clearing row: VchCode
//   CLEARING_VCH_CODE, VchType CANCEL_REF, No the reference code, Date, RefNarration the remarks;
//   a parameter combination of it cleared is an ItemParamDet row RECORD_PARAM_CLEARED of the order.
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    public partial class InvoiceRepository
    {
        public const short REF_BILL = 1;
        public const short REF_CHALLAN = 3;
        public const short REF_ORDER = 4;
        public const short REF_QUOTATION = 5;
        public const short REF_INDENT = 6;

        /// <summary>The voucher code of clearing rows (the cancel reference screen tells a clearing by it).</summary>
        public const int CLEARING_VCH_CODE = -1300;

        private static bool itemRef(short kind) => kind >= REF_CHALLAN;

        /// <summary>The kind of reference the item lines of the voucher type make (0: none).</summary>
        private static short refKindOf(int vchType)
        {
            switch (vchType)
            {
                case VC.SALE_ORDER:
                case VC.PURCHASE_ORDER: return REF_ORDER;
                case VC.SALE_QUOTATION:
                case VC.PURCHASE_QUOTATION: return REF_QUOTATION;
                case VC.PURCHASE_INDENT: return REF_INDENT;
                case VC.MATERIAL_ISSUE:
                case VC.MATERIAL_RECEIPT: return REF_CHALLAN;
                default: return 0;
            }
        }

        /// <summary>
        /// The voucher types whose references of the kind a voucher on the direction's side takes, as
        /// the reference entry passes it (orders and quotations: 1 the sale side; challans: 2 the
        /// delivery challans a sale or purchase return takes); null: all.
        /// </summary>
        private static int[] originTypes(int kind, int direction)
        {
            if (direction != 1 && direction != 2) return null;
            switch (kind)
            {
                case REF_ORDER: return new[] { direction == 1 ? VC.SALE_ORDER : VC.PURCHASE_ORDER };
                case REF_QUOTATION: return new[] { direction == 1 ? VC.SALE_QUOTATION : VC.PURCHASE_QUOTATION };
                case REF_CHALLAN: return new[] { direction == 2 ? VC.MATERIAL_ISSUE : VC.MATERIAL_RECEIPT };
                default: return null;
            }
        }

        /// <summary>A reference: its new reference (else its first row) and its balance in ReferenceDTO's sign.</summary>
        private sealed class RefState
        {
            public Tran3Entity Origin;
            public double Balance1, Balance2;
        }

        /// <summary>
        /// The references of the rows, their balances over the rows dated up to tillDate (all when null)
        /// of the vouchers other than exclVchCode; a reference made after tillDate or by exclVchCode is left out.
        /// </summary>
        private static List<RefState> refStates(IEnumerable<Tran3Entity> rows, long exclVchCode, DateTime? tillDate)
        {
            int excl = (int)exclVchCode;
            var result = new List<RefState>();
            foreach (var g in rows.GroupBy(t => t.RefCode))
            {
                var origin = g.FirstOrDefault(t => t.Method == VC.METHOD_NEWREF) ?? g.OrderBy(t => t.Date).First();
                if ((excl != 0 && origin.VchCode == excl) || (tillDate.HasValue && origin.Date > tillDate.Value)) continue;
                var counted = g.Where(t => (excl == 0 || t.VchCode != excl) && (!tillDate.HasValue || t.Date <= tillDate.Value)).ToList();
                double sign = itemRef(origin.RecType) ? 1 : -1;
                result.Add(new RefState { Origin = origin, Balance1 = sign * counted.Sum(t => t.Value1), Balance2 = sign * counted.Sum(t => t.Value2) });
            }
            return result.OrderBy(s => s.Origin.Date).ThenBy(s => s.Origin.RefCode).ToList();
        }

        /// <summary>The item line that made an item reference.</summary>
        private Tran2Entity originLine(Tran3Entity origin)
        {
            if (origin == null || !itemRef(origin.RecType)) return null;
            return oDbcontext.Tran2Set.Where(l => l.VchCode == origin.VchCode && l.SrNo == origin.AccSrNo).ToList().FirstOrDefault(l => itemRecTypes.Contains(l.RecType));
        }

        private ReferenceDTO refDto(RefState s)
        {
            var o = s.Origin;
            double price = originLine(o)?.Value2 ?? 0;
            return new ReferenceDTO
            {
                tmpRefCode = o.RefCode, Method = VC.METHOD_NEWREF, No = o.RefNo ?? "", RefNo = o.RefNo ?? "", Date = o.Date, DueDate = o.DueDate ?? o.Date,
                tmpBalance1 = s.Balance1, tmpBalance2 = s.Balance2, Value1 = s.Balance1, Value2 = s.Balance2, VchType = o.VchType, NewRefVchType = o.VchType,
                tmpVchCode = o.VchCode, TranType = o.TranType, tmpRecType = o.RecType, tmpMasterCode1 = o.MasterCode1, tmpMasterCode2 = o.MasterCode2,
                tmpMasterName1 = getMasterNameByCode(o.MasterCode1), tmpRefGrpCode = itemRef(o.RecType) ? 0 : o.MasterCode2, tmpMCCode = o.CM1,
                ItemSrNo = o.AccSrNo, RefNarration = o.RefNarration ?? "", NewRefPrice = price, MainTranPrice = price, NewRefAmount = price * s.Balance1,
                ApprovalStatus = o.ApprovalStatus
            };
        }

        /// <summary>
        /// The account's bill references still pending (tillDate: made and adjusted up to it) on the
        /// side that adjusts a line of amount's sign (a credit, positive, adjusts debit bills; 0 both
        /// sides), of the reference group when given, leaving out what exclVchCode made or adjusted;
        /// includeAll lists the settled ones too. tmpBalance1 is the balance, debit negative.
        /// </summary>
        public List<ReferenceDTO> GetPendingReferences(long accCode, double amount, DateTime? tillDate = default, long exclVchCode = 0L, long refCode = 0L, long groupCode = 0L, bool includeAll = false)
        {
            int acc = (int)accCode, rc = (int)refCode, grp = (int)groupCode;
            var rows = oDbcontext.Tran3Set.Where(t => t.MasterCode1 == acc && t.RecType == REF_BILL && (rc == 0 || t.RefCode == rc)).ToList();
            return refStates(rows, exclVchCode, tillDate)
                .Where(s => (grp == 0 || s.Origin.MasterCode2 == grp)
                            && (includeAll || (Math.Abs(s.Balance1) > VC.ZERO_VAL && (amount == 0 || Math.Sign(s.Balance1) == -Math.Sign(amount)))))
                .Select(refDto).ToList();
        }

        /// <summary>
        /// The new reference refNo (trimmed, case ignored) of the kind (0: any) of the account or item,
        /// of the second master when given: the callers pass the bill's reference group or the order's party.
        /// </summary>
        private Tran3Entity newRefByNo(int refType, long accCode, long masterCode2, string refNo)
        {
            int acc = (int)accCode, second = (int)masterCode2;
            string key = vchKey(refNo);
            if (key.Length == 0) return null;
            return oDbcontext.Tran3Set.Where(t => t.MasterCode1 == acc && t.Method == VC.METHOD_NEWREF && (refType == 0 || t.RecType == refType) && (second == 0 || t.MasterCode2 == second))
                .ToList().Where(t => vchKey(t.RefNo) == key).OrderBy(t => t.Date).ThenBy(t => t.RefCode).FirstOrDefault();
        }

        /// <summary>
        /// Whether the new reference refNo exists (see newRefByNo); the outs name the voucher that made
        /// it, as the reference entries read them: its code (0 for an opening reference), type, date and number.
        /// </summary>
        public bool NewRefExist(int refType, long accCode, long masterCode2, string refNo, out long vchCode, out int vchType, out DateTime vchDate, out string vchNo)
        {
            var r = newRefByNo(refType, accCode, masterCode2, refNo);
            vchCode = r?.VchCode ?? 0;
            vchType = r?.VchType ?? 0;
            vchDate = r?.Date ?? DateTime.MinValue;
            vchNo = r == null ? "" : header(r.VchCode)?.VchNo ?? "";
            return r != null;
        }

        /// <summary>The code of the new reference refNo (see newRefByNo); 0 when there is none.</summary>
        public long GetNewRefCodeFromRefNo(int refType, long accCode, long masterCode2, string refNo) => newRefByNo(refType, accCode, masterCode2, refNo)?.RefCode ?? 0;

        public void GetRefGrpNarrationFromRefcode(long refCode, out long groupCode, out string narration)
        {
            var r = newRef(refCode);
            groupCode = r == null || itemRef(r.RecType) ? 0 : r.MasterCode2;
            narration = r?.RefNarration ?? "";
        }

        /// <summary>
        /// The reference's balance over the vouchers other than exclVchCode (of the item when given):
        /// qty and altQty in ReferenceDTO's sign, amount the quantity at the price of the line that
        /// made it (a bill's: its balance).
        /// </summary>
        public void getRefBalances(long refCode, int vchType, long itemCode, long exclVchCode, ref double qty, ref double altQty, ref double amount)
        {
            int rc = (int)refCode, item = (int)itemCode;
            var s = refStates(oDbcontext.Tran3Set.Where(t => t.RefCode == rc && (item == 0 || t.MasterCode1 == item)).ToList(), exclVchCode, null).FirstOrDefault();
            qty = s?.Balance1 ?? 0;
            altQty = s?.Balance2 ?? 0;
            amount = s == null ? 0 : itemRef(s.Origin.RecType) ? qty * (originLine(s.Origin)?.Value2 ?? 0) : qty;
        }

        public void getRefBalancesByRefCode(long refCode, ref double qty, ref double altQty, ref double amount, long exclVchCode = 0L)
            => getRefBalances(refCode, 0, 0, exclVchCode, ref qty, ref altQty, ref amount);

        /// <summary>The price of the line that made the item reference; 0 when there is none.</summary>
        public double getRefPrice(long refCode, int vchType, long itemCode, long partyCode) => originLine(newRef(refCode))?.Value2 ?? 0;

        /// <summary>The highest code of the kind's references of the item (and party), or of the account when no item is given.</summary>
        public long getMaxRefCode(int refType, long partyCode, long itemCode)
        {
            int party = (int)partyCode, item = (int)itemCode;
            return oDbcontext.Tran3Set.Where(t => t.RecType == refType && (item == 0 ? t.MasterCode1 == party : t.MasterCode1 == item && (party == 0 || t.MasterCode2 == party)))
                .Select(t => (int?)t.RefCode).Max() ?? 0;
        }

        /// <summary>The date of the reference's latest row; DateTime.MinValue when there is none.</summary>
        public DateTime getRefLastDate(long refCode)
        {
            int rc = (int)refCode;
            return oDbcontext.Tran3Set.Where(t => t.RefCode == rc).Select(t => (DateTime?)t.Date).Max() ?? DateTime.MinValue;
        }

        /// <summary>The type of the voucher that made the reference; 0 when there is none.</summary>
        public int getVchTypeFromRefCode(long refCode) => newRef(refCode)?.VchType ?? 0;

        public void getNewRefNoDate(long refCode, out string refNo, out DateTime opDate)
        {
            var r = newRef(refCode);
            refNo = r?.RefNo ?? "";
            opDate = r?.Date ?? DateTime.MinValue;
        }

        /// <summary>
        /// The item references of the kind (refType) still pending for the item and party (each when
        /// given), made by the voucher types of the direction (see originTypes) at the material centre
        /// (when given), over the rows up to tillDate of the vouchers other than exclVchCode.
        /// </summary>
        public List<ReferenceDTO> getPendingRefs(int refType, int vchType, long partyCode, long itemCode, long exclVchCode = 0L, DateTime? tillDate = default, long mcCode = 0L, long refCode = 0L)
        {
            int party = (int)partyCode, item = (int)itemCode, mc = (int)mcCode, rc = (int)refCode;
            var types = originTypes(refType, vchType);
            var rows = oDbcontext.Tran3Set.Where(t => t.RecType == refType && (item == 0 || t.MasterCode1 == item) && (party == 0 || t.MasterCode2 == party) && (rc == 0 || t.RefCode == rc)).ToList();
            return refStates(rows, exclVchCode, tillDate)
                .Where(s => Math.Abs(s.Balance1) > VC.ZERO_VAL && (types == null || types.Contains(s.Origin.VchType)) && (mc == 0 || s.Origin.CM1 == mc))
                .Select(refDto).ToList();
        }

        private bool isOrUnder(int code, long filter) => filter == 0 || code == filter || underGroup(code, (int)filter);

        /// <summary>
        /// The item references pending on date made by vouchers of vchType (0: any; a sales / purchase
        /// return names its challans) of the kind orderType (0: any), of the party or the accounts under
        /// the group partyCode, of the item or the items under the group itemCode, of the series and, for
        /// challans, of the tran type salesType (each 0: any), leaving out exclVchCode; Value1/Value2 the
        /// pending quantity. No consignment orders or approval states are kept: consignOption and status
        /// select nothing more.
        /// </summary>
        public List<ReferenceDTO> getPendingOrderRefCol(DateTime date, int seriesCode, int vchType, long partyCode, long itemCode, int orderType, int salesType, long exclVchCode, int consignOption, int status)
        {
            int origin = vchType == VC.SALE_RETURN ? VC.MATERIAL_RECEIPT : vchType == VC.PURCHASE_RETURN ? VC.MATERIAL_ISSUE : vchType;
            var rows = oDbcontext.Tran3Set.Where(t => t.RecType >= REF_CHALLAN && (orderType == 0 || t.RecType == orderType)).ToList();
            return refStates(rows, exclVchCode, date)
                .Where(s => Math.Abs(s.Balance1) > VC.ZERO_VAL && (origin == 0 || s.Origin.VchType == origin) && (salesType == 0 || s.Origin.TranType == salesType)
                            && isOrUnder(s.Origin.MasterCode2, partyCode) && isOrUnder(s.Origin.MasterCode1, itemCode)
                            && (seriesCode == 0 || header(s.Origin.VchCode)?.VchSeriesCode == seriesCode))
                .Select(refDto).ToList();
        }

        /// <summary>Another voucher (or a clearing) takes a reference of the kind the voucher made.</summary>
        private bool itemRefsTaken(long vchCode, short kind)
        {
            int code = (int)vchCode;
            var made = oDbcontext.Tran3Set.Where(t => t.VchCode == code && t.Method == VC.METHOD_NEWREF && t.RecType == kind).Select(t => t.RefCode).ToList();
            return made.Count > 0 && oDbcontext.Tran3Set.Any(t => t.VchCode != code && made.Contains(t.RefCode));
        }

        public bool checkIfOrderAdjustmentExist(long vchCode) => itemRefsTaken(vchCode, REF_ORDER);

        public bool checkIfChallanAdjustmentExist(long vchCode) => itemRefsTaken(vchCode, REF_CHALLAN);

        /// <summary>
        /// The item lines of the kind still pending (on vchDate when given) for the party, voucher,
        /// reference number, series and voucher type (each when given), whose voucher number, item or
        /// reference contains filterText; ordered by sortField (a PendingVchItem member), else by date.
        /// </summary>
        private PendingVchItemResult pendingItems(short kind, long partyCode, long vchCode, string refNo, int seriesCode, int vchType, DateTime? vchDate, string filterText, string sortField)
        {
            int party = (int)partyCode, vch = (int)vchCode;
            string key = vchKey(refNo), filter = vchKey(filterText);
            var rows = oDbcontext.Tran3Set.Where(t => t.RecType == kind && (party == 0 || t.MasterCode2 == party)).ToList();
            var items = new List<PendingVchItem>();
            foreach (var s in refStates(rows, 0, vchDate).Where(s => s.Balance1 > VC.ZERO_VAL && (vch == 0 || s.Origin.VchCode == vch)
                         && (vchType == 0 || s.Origin.VchType == vchType) && (key.Length == 0 || vchKey(s.Origin.RefNo) == key)))
            {
                var head = header(s.Origin.VchCode);
                if (seriesCode != 0 && head?.VchSeriesCode != seriesCode) continue;
                var line = originLine(s.Origin);
                double price = line?.Value2 ?? 0;
                var item = new PendingVchItem
                {
                    VchNo = head?.VchNo ?? s.Origin.RefNo ?? "", VchId = s.Origin.VchCode, ItemName = getMasterNameByCode(s.Origin.MasterCode1), TLinNo = s.Origin.AccSrNo,
                    Quantity = s.Balance1, iQty = s.Balance1, SecQty = s.Balance2, fTotalQty = s.Origin.Value1, fTotalSecQty = s.Origin.Value2, iItemID = s.Origin.MasterCode1,
                    InvoicePrice = price, fUserRate = price, fNetAmount = price * s.Balance1, ItemUnit = line?.UnitName ?? "", ReferenceVch = s.Origin.RefNo ?? "",
                    CreateStamp = s.Origin.Date, Narration = head?.Narration ?? ""
                };
                if (filter.Length == 0 || new[] { item.VchNo, item.ItemName, item.ReferenceVch }.Any(t => vchKey(t).Contains(filter))) items.Add(item);
            }
            var sortBy = string.IsNullOrWhiteSpace(sortField) ? null : typeof(PendingVchItem).GetProperty(sortField.Trim());
            if (sortBy != null) items = items.OrderBy(i => sortBy.GetValue(i)).ToList();
            return new PendingVchItemResult { Items = items.Select((item, i) => (item, i)).ToDictionary(x => x.i + 1, x => x.item) };
        }

        public PendingVchItemResult getPenOrderItemsInVch(long partyCode, long vchCode = 0L, string refNo = "", int seriesCode = 0, int vchType = 0, DateTime? vchDate = default, string filterText = "", string sortField = "")
            => pendingItems(REF_ORDER, partyCode, vchCode, refNo, seriesCode, vchType, vchDate, filterText, sortField);

        public PendingVchItemResult getPenOrderItemsInVchForYear(int fyCode, long vchCode = 0L) => inYear(fyCode, r => r.getPenOrderItemsInVch(0L, vchCode));

        public PendingVchItemResult getPenChallanItemsInVch(long partyCode, int vchType, long vchCode = 0L, string refNo = "", DateTime? vchDate = default, string filterText = "", string sortField = "")
            => pendingItems(REF_CHALLAN, partyCode, vchCode, refNo, 0, vchType, vchDate, filterText, sortField);

        public PendingVchItemResult getPenQtnItemsInVch(long partyCode, long vchCode = 0L, string refNo = "", int seriesCode = 0, int vchType = 0, DateTime? vchDate = default, string filterText = "", string sortField = "")
            => pendingItems(REF_QUOTATION, partyCode, vchCode, refNo, seriesCode, vchType, vchDate, filterText, sortField);

        /// <summary>Whether the account's record (as the account screen saved it) keeps its balance bill by bill.</summary>
        private bool keptBillByBill(int accCode)
        {
            string json = configRow(AccountRepository.RECTYPE_ACCOUNT_DTO, accCode)?.Value;
            return !string.IsNullOrEmpty(json) && ((bool?)Newtonsoft.Json.Linq.JObject.Parse(json)["BillByBillBalancing"] ?? false);
        }

        /// <summary>The code of the new bill reference the voucher made for the account; 0 when none.</summary>
        private int defaultRefOf(int vchCode, int accCode)
            => oDbcontext.Tran3Set.Where(t => t.VchCode == vchCode && t.Method == VC.METHOD_NEWREF && t.RecType == REF_BILL && t.MasterCode1 == accCode)
                .Select(t => t.RefCode).FirstOrDefault();

        /// <summary>The item references the voucher made or took (before it is changed or removed).</summary>
        private List<Tran3Entity> itemRefsOf(int vchCode)
            => oDbcontext.Tran3Set.Where(t => t.VchCode == vchCode && t.RecType >= REF_CHALLAN).ToList();

        /// <summary>The first adjustment AO gives whose reference does not exist, as the save's refusal; null when none.</summary>
        private string itemRefsMissing(InvoiceDTO dto)
        {
            var bad = (dto.AO ?? new List<AORADTO>()).Where(a => a?.RefArr != null).SelectMany(a => a.RefArr)
                .FirstOrDefault(r => r != null && r.Method == VC.METHOD_ADJUSTMENT && newRef(r.tmpRefCode) == null);
            return bad == null ? null : "Reference '" + (bad.No ?? bad.RefNo ?? "") + "' does not exist.";
        }

        /// <summary>
        /// Writes the item references of the voucher being saved (see the top of this file): a new
        /// reference for each pending item line (the line's old code when the voucher is modified) and
        /// the adjustments InvoiceDTO.AO gives; returns the codes of the references written.
        /// </summary>
        private List<int> writeItemRefs(Tran1Entity head, InvoiceDTO dto, List<Tran2Entity> lines, List<Tran3Entity> oldRefs, HashSet<int> ownNewRefs, ref int nextRef, ref int no)
        {
            short kind = refKindOf(head.VchType ?? 0);
            var taken = (dto.AO ?? new List<AORADTO>()).Where(a => a?.RefArr != null)
                .SelectMany(a => a.RefArr.Where(r => r != null && r.Method == VC.METHOD_ADJUSTMENT).Select(r => (r, line: lines.FirstOrDefault(l => itemRecTypes.Contains(l.RecType)
                    && (r.ItemSrNo > 0 ? l.SrNo == r.ItemSrNo : l.MasterCode1 == a.MasterCode1))))).ToList();
            var pending = kind == 0 ? new List<Tran2Entity>() : lines.Where(l => l.Balance1 > 0).ToList();
            if (nextRef == 0 && pending.Count > 0) nextRef = Math.Max(new OpeningRefRepository(oDbcontext).GetNextRefCode(), ownNewRefs.DefaultIfEmpty(0).Max() + 1);
            var written = new List<int>();
            foreach (var l in pending)
            {
                int code = oldRefs.Where(t => t.Method == VC.METHOD_NEWREF && t.AccSrNo == l.SrNo).Select(t => t.RefCode).FirstOrDefault();
                written.Add(code != 0 ? code : nextRef++);
                oDbcontext.Tran3Set.Add(new Tran3Entity
                {
                    RefCode = written.Last(), VchCode = head.VchCode, VchType = (short)(head.VchType ?? 0), Date = dto.Date, MasterCode1 = l.MasterCode1 ?? 0,
                    MasterCode2 = head.MasterCode1 ?? 0, CM1 = l.MasterCode2, AccSrNo = l.SrNo, RecType = kind, TranType = dto.TranType,
                    Method = VC.METHOD_NEWREF, No = ++no, RefNo = head.VchNo, Value1 = l.Balance1, Value2 = Math.Abs(l.AltQty)
                });
            }
            foreach (var (r, l) in taken)
            {
                var origin = newRef(r.tmpRefCode);
                written.Add(origin.RefCode);
                oDbcontext.Tran3Set.Add(new Tran3Entity
                {
                    RefCode = origin.RefCode, VchCode = head.VchCode, VchType = (short)(head.VchType ?? 0), Date = dto.Date, MasterCode1 = origin.MasterCode1,
                    MasterCode2 = origin.MasterCode2, CM1 = origin.CM1, AccSrNo = l?.SrNo ?? r.ItemSrNo, RecType = origin.RecType, TranType = dto.TranType,
                    Method = VC.METHOD_ADJUSTMENT, No = ++no, RefNo = origin.RefNo, Value1 = -Math.Abs(r.Value1), Value2 = -Math.Abs(r.Value2)
                });
            }
            return written;
        }

        /// <summary>The voucher's item references as InvoiceDTO.AO: one entry per item, RefArr its references (quantities positive).</summary>
        private List<AORADTO> itemRefsDto(int vchCode)
            => itemRefsOf(vchCode).OrderBy(t => t.No).GroupBy(t => t.MasterCode1).Select(g => new AORADTO
            {
                MasterCode1 = g.Key,
                RefArr = g.Select(t => new ReferenceDTO
                {
                    tmpRefCode = t.RefCode, Method = t.Method, No = t.RefNo ?? "", RefNo = t.RefNo ?? "", Date = t.Date, DueDate = t.DueDate ?? t.Date,
                    Value1 = Math.Abs(t.Value1), Value2 = Math.Abs(t.Value2), ItemSrNo = t.AccSrNo, tmpRecType = t.RecType, VchType = t.VchType,
                    tmpMasterCode1 = t.MasterCode1, tmpMasterCode2 = t.MasterCode2, tmpMCCode = t.CM1, tmpVchCode = t.VchCode
                }).ToList()
            }).ToList();

        /// <summary>
        /// Sets Balance1 of the item lines that made the references to what is still pending on them
        /// (the sum of all rows of their references).
        /// </summary>
        private void syncPendingQty(IEnumerable<int> refCodes)
        {
            var codes = refCodes.Distinct().ToList();
            var made = oDbcontext.Tran3Set.Where(t => codes.Contains(t.RefCode) && t.Method == VC.METHOD_NEWREF && t.RecType >= REF_CHALLAN).ToList();
            foreach (var g in made.GroupBy(t => new { t.VchCode, t.AccSrNo }))
            {
                var line = originLine(g.First());
                if (line == null) continue;
                var lineRefs = oDbcontext.Tran3Set.Where(t => t.VchCode == g.Key.VchCode && t.AccSrNo == g.Key.AccSrNo && t.Method == VC.METHOD_NEWREF && t.RecType >= REF_CHALLAN)
                    .Select(t => t.RefCode).ToList();
                line.Balance1 = oDbcontext.Tran3Set.Where(t => lineRefs.Contains(t.RefCode)).ToList().Sum(t => t.Value1);
            }
            if (made.Count > 0) oDbcontext.SaveChanges();
        }
    }
}
