// How a voucher is stored (createInvoice writes it, getInvoiceByCode reads it back as the JSON of an
// InvoiceDTO; the listing, balances, dashboard and bill-reference readers read the same rows):
// - Tran1, one row per voucher: VchCode (key, the highest code + 1), VchType, Date, VchNo, AutoVchNo,
//   VchSeriesCode (the series master, SERIES_MAST with Option1 = voucher type), MasterCode1 = the
//   screens' MasterName1 (the party of an invoice, the cash/bank account of a single-entry voucher,
//   the generated-items material centre of a stock journal; else the first account line's account),
//   MasterCode2 = ConMCName (the material centre; the consumed-items one of a stock journal),
//   MasterCode3 = MasterName2 (the sale/purchase account; the BOM of a stock journal), CM1 = the
//   sale/purchase type (STPTName), VchAmtBaseCur = the voucher amount (items plus bill sundries, or
//   the total debit of an accounting voucher), VchSalePurcAmt = the items' total, TranType (1 = post-
//   dated, with PDCDate), GSTRectype, EInvAckNo, Narration (Narration1/2 of the other info, else the
//   DTO's Narration or ShortNar), VchStamp (raised on every save), AuditStatus.
// - Tran2, the lines, key (VchCode, RecType, SrNo), each with the header's Date, VchType, VchNo and
//   VchSeriesCode:
//   item lines RecType T2_ITEM_DATA (T2_ITEM_ORDER for orders, T2_QUOTATION_DATA, T2_INDENT_DATA):
//   MasterCode1 item, MasterCode2 material centre, Value1 quantity (inward positive, outward
//   negative), Value2 price, Value3 amount (signed as the quantity), UnitName, AltQty, Discount,
//   DiscountPercent, TaxPercent, TaxAmt, MRP, BatchNo (the line's first batch), SchemeCode,
//   Balance1 the pending quantity of an order, quotation, indent or challan; the consumed lines of a
//   stock journal (ItemEntries1) follow with SrNo raised by 1000;
//   account lines T2_ACC_DATA (T2_ACC_DATA_PDC when post-dated): MasterCode1 account, Value1 amount
//   (debit positive), ShortNar, InstrumentNo/Type; an invoice given no account lines gets two: the
//   party for the voucher amount and the sale/purchase account against it;
//   bill sundry lines T2_BS_DATA: MasterCode1 bill sundry, Value1 amount, Value2 percent;
//   cost-centre allocations T2_CC_DATA: MasterCode1 cost centre, MasterCode2 account, Value1, ShortNar.
//   A cancelled voucher keeps its lines under the cancelled record types.
// - Tran3, the bill references of the account lines: RefCode (a new reference gets the next code and
//   keeps it when the voucher is modified; an adjustment carries the code it adjusts), VchCode,
//   VchType, Date, DueDate, MasterCode1 account, AccSrNo its account line, RecType the reference
//   kind, Method, No the serial within the voucher, RefNo the reference number, Value1/Value2 the
//   amounts debit positive (ReferenceDTO keeps debit negative).
// - Config rows (Code = the voucher code): RECTYPE_VCH_OTHER_INFO the VchOtherInfoDTO as JSON,
//   RECTYPE_GST_JV the GstJvDTO, RECTYPE_VCH_GST_SUM the item-wise GST summary (VchGstSumDTO).
// - TDS rows, the voucher's TDS details (TDSRepository.Refs.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VC = Controller.Constants.VoucherConstants;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    public partial class InvoiceRepository
    {
        /// <summary>Tran2 RecType of a voucher's cost-centre allocations (no VoucherConstants code names one).</summary>
        public const short T2_CC_DATA = 40;

        /// <summary>Config RecType of a voucher's item-wise GST summary (JSON of its VchGstSumDTO).</summary>
        public const short RECTYPE_VCH_GST_SUM = 233;

        /// <summary>The consumed lines of a stock journal follow the generated ones, their SrNo raised by this (as its screen reads them).</summary>
        private const int CONSUMED_SRNO_OFFSET = 1000;

        /// <summary>"Consolidated RCM Payable", the GST nature the voucher screens look for once a day.</summary>
        private const short GST_NATURE_RCM_PAYABLE = 62;

        private static readonly short[] itemRecTypes = { VC.T2_ITEM_DATA, VC.T2_ITEM_ORDER, VC.T2_QUOTATION_DATA, VC.T2_INDENT_DATA, VC.T2_ITEM_DATA_CANCELLED, VC.T2_ITEM_ORDER_CANCELLED };
        private static readonly short[] accRecTypes = { VC.T2_ACC_DATA, VC.T2_ACC_DATA_PDC, VC.T2_ACC_DATA_CANCELLED };
        private static readonly short[] bsRecTypes = { VC.T2_BS_DATA, VC.T2_BS_DATA_CANCELLED };

        private static T asDto<T>(object o) where T : class => o as T ?? (o as JObject)?.ToObject<T>();

        private int masterCode(string name, short masterType)
            => string.IsNullOrWhiteSpace(name) ? 0 : Helpers.ShortMasterStore.FindByName(oDbcontext, masterType, name)?.Code ?? 0;

        private int seriesCodeOf(int vchType, string seriesName)
        {
            string key = vchKey(seriesName);
            if (key.Length == 0) return 0;
            return oDbcontext.Master1Set.Where(m => m.MasterType == MC.SERIES_MAST && m.Option1 == vchType).ToList()
                .Where(m => vchKey(m.Name) == key).Select(m => m.Code).FirstOrDefault();
        }

        private static bool inward(int vchType)
            => vchType == VC.PURCHASE || vchType == VC.SALE_RETURN || vchType == VC.MATERIAL_RECEIPT || vchType == VC.PRODUCTION
               || vchType == VC.PURCHASE_ORDER || vchType == VC.PURCHASE_QUOTATION || vchType == VC.PURCHASE_INDENT
               || vchType == VC.STOCK_JOURNAL || vchType == VC.STOCK_TRANSFER;

        private static bool purchaseSide(int vchType)
            => vchType == VC.PURCHASE || vchType == VC.PURCHASE_RETURN || vchType == VC.PURCHASE_ORDER || vchType == VC.PURCHASE_QUOTATION
               || vchType == VC.MATERIAL_RECEIPT;

        private static bool stockVch(int vchType)
            => vchType == VC.STOCK_JOURNAL || vchType == VC.STOCK_TRANSFER || vchType == VC.PRODUCTION || vchType == VC.UNASSEMBLE;

        private static short itemRecType(int vchType, bool cancelled)
        {
            if (vchType == VC.SALE_ORDER || vchType == VC.PURCHASE_ORDER) return (short)(cancelled ? VC.T2_ITEM_ORDER_CANCELLED : VC.T2_ITEM_ORDER);
            if (cancelled) return VC.T2_ITEM_DATA_CANCELLED;
            if (vchType == VC.SALE_QUOTATION || vchType == VC.PURCHASE_QUOTATION) return VC.T2_QUOTATION_DATA;
            return (short)(vchType == VC.PURCHASE_INDENT ? VC.T2_INDENT_DATA : VC.T2_ITEM_DATA);
        }

        /// <summary>Lines whose quantity stays pending until a later voucher takes it (Balance1).</summary>
        private static bool pendingQty(int vchType)
            => vchType == VC.SALE_ORDER || vchType == VC.PURCHASE_ORDER || vchType == VC.SALE_QUOTATION || vchType == VC.PURCHASE_QUOTATION
               || vchType == VC.PURCHASE_INDENT || vchType == VC.MATERIAL_ISSUE || vchType == VC.MATERIAL_RECEIPT;

        private static short cancelledOf(short recType)
        {
            switch (recType)
            {
                case VC.T2_ACC_DATA:
                case VC.T2_ACC_DATA_PDC: return VC.T2_ACC_DATA_CANCELLED;
                case VC.T2_ITEM_ORDER: return VC.T2_ITEM_ORDER_CANCELLED;
                case VC.T2_ITEM_DATA:
                case VC.T2_QUOTATION_DATA:
                case VC.T2_INDENT_DATA: return VC.T2_ITEM_DATA_CANCELLED;
                case VC.T2_BS_DATA: return VC.T2_BS_DATA_CANCELLED;
                default: return recType;
            }
        }

        private ConfigEntity configRow(short recType, int code) => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);

        /// <summary>Sets the voucher's Config row of the kind to the JSON of value; none is kept for null.</summary>
        private void putConfig(short recType, int code, object value)
        {
            var row = configRow(recType, code);
            if (value == null)
            {
                if (row != null) oDbcontext.ConfigSet.Remove(row);
                return;
            }
            string json = JsonConvert.SerializeObject(value);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = json });
            else row.Value = json;
        }

        private T configOf<T>(short recType, int code) where T : class
        {
            string json = configRow(recType, code)?.Value;
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>Runs the read or write on the data of another financial year (fyCode 0 or the open year: this one).</summary>
        private TResult inYear<TResult>(int fyCode, Func<InvoiceRepository, TResult> work)
        {
            if (fyCode == 0 || fyCode == ContextFactory.fy) return work(this);
            using (var year = ContextFactory.CreateContext(ContextFactory.compCode, fyCode))
                return work(new InvoiceRepository(year));
        }

        /// <summary>
        /// Saves the voucher given as the JSON of an InvoiceDTO (code: its voucher type when the DTO
        /// names none): a new one (vchCode gets its code) or, with modify, the voucher vchCode, whose
        /// header keeps its code and whose lines and references are replaced. The series is seriesCode,
        /// else the DTO's. A blank number in a series numbered automatically gets the next one; a
        /// number the series' numbering forbids to repeat is refused when another voucher of the type
        /// has it. An account, item, bill sundry or cost centre that is not a master refuses the save.
        /// </summary>
        public bool createInvoice(string invoiceXml, int code, ref string errorMessage, bool modify, int seriesCode, ref long vchCode, int fyCode = 0)
        {
            if (fyCode != 0 && fyCode != ContextFactory.fy)
            {
                string err = errorMessage;
                long vc = vchCode;
                bool ok = inYear(fyCode, r => r.createInvoice(invoiceXml, code, ref err, modify, seriesCode, ref vc));
                errorMessage = err;
                vchCode = vc;
                return ok;
            }
            var dto = string.IsNullOrWhiteSpace(invoiceXml) ? null : JsonConvert.DeserializeObject<InvoiceDTO>(invoiceXml);
            if (dto == null)
            {
                errorMessage = "No voucher to save.";
                return false;
            }
            int vchType = dto.VchType != 0 ? dto.VchType : code;
            if (seriesCode <= 0) seriesCode = dto.tmpVchSeriesCode > 0 ? dto.tmpVchSeriesCode : seriesCodeOf(vchType, dto.VchSeriesName);
            long excl = modify ? vchCode : 0L;
            Tran1Entity head = null;
            if (modify && (head = header(vchCode)) == null)
            {
                errorMessage = "Voucher not found.";
                return false;
            }

            // The number: the next automatic one when blank, refused when the series forbids a repeat.
            string vchNo = (dto.VchNo ?? "").Trim();
            var numRepo = new VoucherNumberingRepository(oDbcontext);
            var numbering = seriesCode > 0 ? numRepo.load(seriesCode) : null;
            int autoNo = dto.AutoVchNo;
            if (vchNo.Length == 0 && numbering != null && numbering.NumberingType == (int)enuNumType.Automatic)
            {
                autoNo = (int)Math.Max(numRepo.getLastAutoVchNo(seriesCode, 0, dto.Date) + 1, Math.Max(1, numbering.StartingNo));
                vchNo = (numbering.Prefix ?? "") + autoNo.ToString().PadLeft(Math.Max(0, numbering.NoOfDigits), '0') + (numbering.Suffix ?? "");
            }
            if (vchNo.Length > 0 && numbering != null && numbering.DuplicateBillNo == (int)enuDuplicateActionType.NotAllowed
                && checkDuplicateVoucherBySeriesCode(seriesCode, vchNo, vchType, excl))
            {
                errorMessage = "Voucher No. '" + vchNo + "' already exists in series '" + getMasterNameByCode(seriesCode) + "'.";
                return false;
            }

            bool cancelled = dto.Cancelled;
            bool pdc = dto.TranType == 1 && (vchType == VC.RECEIPT || vchType == VC.PAYMENT);
            int party = dto.tmpMasterCode1 > 0 ? dto.tmpMasterCode1 : masterCode(dto.MasterName1, stockVch(vchType) ? MC.MC_MAST : MC.ACC_MAST);
            int mc = dto.tmpOtherMCCode > 0 ? dto.tmpOtherMCCode : masterCode(dto.ConMCName, MC.MC_MAST);
            int second = masterCode(dto.MasterName2, vchType == VC.STOCK_JOURNAL ? MC.BOM_MAST : MC.ACC_MAST);

            // Lines first, so a name that is no master refuses the save before anything is written.
            var lines = new List<Tran2Entity>();
            var refs = new List<(ReferenceDTO r, int acc, int accSrNo)>();
            double itemTotal = 0;
            string missing = null;
            void addItems(IEnumerable<ItemDetail> rows, bool consumed)
            {
                int sr = 0;
                foreach (var d in rows.Where(d => d != null && (!string.IsNullOrWhiteSpace(d.ItemName) || d.tmpItemCode > 0)))
                {
                    int item = d.tmpItemCode > 0 ? d.tmpItemCode : masterCode(d.ItemName, MC.ITEM_MAST);
                    if (item == 0) { missing = missing ?? "Item '" + d.ItemName + "' does not exist."; continue; }
                    int lineMC = d.tmpMCCode > 0 ? d.tmpMCCode : masterCode(d.ItemMCName, MC.MC_MAST);
                    if (lineMC == 0) lineMC = vchType == VC.STOCK_JOURNAL && !consumed ? party : mc;
                    double sign = consumed || !inward(vchType) ? -1 : 1;
                    if (!consumed) itemTotal += Math.Abs(d.Amt);
                    lines.Add(new Tran2Entity
                    {
                        RecType = itemRecType(vchType, cancelled), SrNo = (consumed ? CONSUMED_SRNO_OFFSET : 0) + ++sr, MasterCode1 = item, MasterCode2 = lineMC,
                        Value1 = sign * Math.Abs(d.Qty), Value2 = d.Price, Value3 = sign * Math.Abs(d.Amt), UnitName = d.UnitName, AltQty = d.QtyAltUnit,
                        Discount = d.Discount, DiscountPercent = d.DiscountPercent, TaxPercent = d.STPercent, TaxAmt = d.STAmount, MRP = d.ItemMRP,
                        BatchNo = d.tmpItemBatchesDet?.FirstOrDefault(b => b != null && !string.IsNullOrWhiteSpace(b.BatchNo))?.BatchNo,
                        SchemeCode = (int)(d.tmpSchemeInfo?.tmpSMCode ?? 0), Balance1 = pendingQty(vchType) && !cancelled ? Math.Abs(d.Qty) : 0
                    });
                }
            }
            addItems(dto.ItemEntries ?? new List<ItemDetail>(), false);
            addItems((dto.ItemEntries1 ?? new List<object>()).Select(asDto<ItemDetail>), true);

            short accRecType = cancelled ? (short)VC.T2_ACC_DATA_CANCELLED : pdc ? (short)VC.T2_ACC_DATA_PDC : (short)VC.T2_ACC_DATA;
            int accSr = 0;
            foreach (var a in (dto.AccEntries ?? new List<AccDetail>()).Where(a => a != null && (!string.IsNullOrWhiteSpace(a.AccountName) || a.tmpAccCode > 0)))
            {
                int acc = a.tmpAccCode > 0 ? a.tmpAccCode : masterCode(a.AccountName, MC.ACC_MAST);
                if (acc == 0) { missing = missing ?? "Account '" + a.AccountName + "' does not exist."; continue; }
                double amount = a.AmountType == VC.CREDIT ? -Math.Abs(a.AmtMainCur) : a.AmountType == VC.DEBIT ? Math.Abs(a.AmtMainCur) : a.AmtMainCur;
                lines.Add(new Tran2Entity
                {
                    RecType = accRecType, SrNo = ++accSr, MasterCode1 = acc, Value1 = amount, ShortNar = a.ShortNar,
                    InstrumentNo = a.InstrumentNo, InstrumentType = (short)a.InstrumentType
                });
                // A cancelled voucher carries no bill references (as cancelInvoice leaves it).
                foreach (var r in (a.BillRefs ?? new List<object>()).Select(asDto<ReferenceDTO>).Where(r => r != null && !cancelled))
                    refs.Add((r, acc, accSr));
            }

            double bsTotal = 0;
            int bsSr = 0;
            foreach (var b in (dto.BSDetails ?? new List<BSDetail>()).Where(b => b != null && !string.IsNullOrWhiteSpace(b.BSName)))
            {
                var bs = Helpers.ShortMasterStore.FindByName(oDbcontext, MC.BS_MAST, b.BSName);
                if (bs == null) { missing = missing ?? "Bill Sundry '" + b.BSName + "' does not exist."; continue; }
                // A bill sundry master keeps its type in Option2: 1 additive, 0 subtractive.
                bsTotal += (bs.Option2 ?? 0) == 1 ? b.Amt : -b.Amt;
                lines.Add(new Tran2Entity { RecType = cancelled ? (short)VC.T2_BS_DATA_CANCELLED : (short)VC.T2_BS_DATA, SrNo = ++bsSr, MasterCode1 = bs.Code, Value1 = b.Amt, Value2 = b.PercentVal });
            }

            int ccSr = 0;
            foreach (var c in (dto.CCEntries ?? new List<CCDataDTO>()).Where(c => c != null && !string.IsNullOrWhiteSpace(c.CCName)))
            {
                int cc = masterCode(c.CCName, MC.CC_MAST);
                if (cc == 0) { missing = missing ?? "Cost Centre '" + c.CCName + "' does not exist."; continue; }
                lines.Add(new Tran2Entity
                {
                    RecType = T2_CC_DATA, SrNo = ++ccSr, MasterCode1 = cc, MasterCode2 = c.tmpAccCode > 0 ? c.tmpAccCode : masterCode(c.AccName, MC.ACC_MAST),
                    Value1 = c.AmtMainCur, ShortNar = c.ShortNar
                });
            }
            if (missing != null)
            {
                errorMessage = missing;
                return false;
            }

            bool itemVch = lines.Any(l => itemRecTypes.Contains(l.RecType));
            double amountOfVch = itemVch ? itemTotal + bsTotal : lines.Where(l => l.RecType == accRecType && l.Value1 > 0).Sum(l => l.Value1);
            // An invoice given no account lines posts the party against the sale/purchase account.
            if (accSr == 0 && party > 0 && (vchType == VC.SALE || vchType == VC.PURCHASE || vchType == VC.SALE_RETURN || vchType == VC.PURCHASE_RETURN))
            {
                double partySide = vchType == VC.SALE || vchType == VC.PURCHASE_RETURN ? 1 : -1;
                lines.Add(new Tran2Entity { RecType = accRecType, SrNo = ++accSr, MasterCode1 = party, Value1 = partySide * amountOfVch });
                if (second > 0) lines.Add(new Tran2Entity { RecType = accRecType, SrNo = ++accSr, MasterCode1 = second, Value1 = -partySide * amountOfVch });
            }
            if (party == 0) party = lines.Where(l => l.RecType == accRecType).Select(l => l.MasterCode1 ?? 0).FirstOrDefault();

            // Now the store: the old lines and references of a modified voucher go first.
            var ownNewRefs = new HashSet<int>();
            if (modify)
            {
                int old = head.VchCode;
                foreach (var t in oDbcontext.Tran3Set.Where(t => t.VchCode == old).ToList())
                {
                    if (t.Method == VC.METHOD_NEWREF) ownNewRefs.Add(t.RefCode);
                    oDbcontext.Tran3Set.Remove(t);
                }
                foreach (var t in oDbcontext.Tran2Set.Where(t => t.VchCode == old).ToList()) oDbcontext.Tran2Set.Remove(t);
            }
            else
            {
                head = new Tran1Entity { VchCode = (oDbcontext.Tran1Set.Select(t => (int?)t.VchCode).Max() ?? 0) + 1 };
                oDbcontext.Tran1Set.Add(head);
            }

            head.VchType = vchType;
            head.Date = dto.Date;
            head.VchNo = vchNo;
            head.AutoVchNo = autoNo;
            head.VchSeriesCode = seriesCode;
            head.MasterCode1 = party > 0 ? party : (int?)null;
            head.MasterCode2 = mc;
            head.MasterCode3 = second;
            head.CM1 = masterCode(dto.STPTName, purchaseSide(vchType) ? MC.PT_MAST : MC.ST_MAST);
            head.VchAmtBaseCur = amountOfVch;
            head.VchSalePurcAmt = itemTotal;
            head.TranType = dto.TranType;
            head.PDCDate = pdc ? dto.PDCDate : (DateTime?)null;
            head.GSTRectype = dto.GSTRectype;
            if (!string.IsNullOrEmpty(dto.EInvAckNo)) head.EInvAckNo = dto.EInvAckNo;
            var info = dto.VchOtherInfoDetails;
            string narration = string.Join("\n", new[] { info?.Narration1, info?.Narration2 }.Where(n => !string.IsNullOrEmpty(n)));
            head.Narration = narration.Length > 0 ? narration : !string.IsNullOrEmpty(dto.Narration) ? dto.Narration : dto.ShortNar;
            head.VchStamp++;
            // The header (and the removals) first: the lines take the code it was stored under.
            oDbcontext.SaveChanges();

            foreach (var l in lines)
            {
                l.VchCode = head.VchCode;
                l.VchType = (short)vchType;
                l.Date = dto.Date;
                l.VchNo = vchNo;
                l.VchSeriesCode = seriesCode;
                oDbcontext.Tran2Set.Add(l);
            }
            int nextRef = refs.Count == 0 ? 0 : Math.Max(new OpeningRefRepository(oDbcontext).GetNextRefCode(), ownNewRefs.DefaultIfEmpty(0).Max() + 1);
            int refNo = 0;
            foreach (var (r, acc, accSrNo) in refs)
            {
                int refCode = (int)r.tmpRefCode;
                if (r.Method == VC.METHOD_NEWREF && !ownNewRefs.Contains(refCode)) refCode = nextRef++;
                oDbcontext.Tran3Set.Add(new Tran3Entity
                {
                    RefCode = refCode, VchCode = head.VchCode, VchType = (short)vchType, Date = r.Date == DateTime.MinValue ? dto.Date : r.Date,
                    DueDate = r.DueDate == DateTime.MinValue ? (DateTime?)null : r.DueDate, MasterCode1 = acc, AccSrNo = accSrNo,
                    RecType = (short)(r.tmpRecType != 0 ? r.tmpRecType : 1), TranType = dto.TranType, Method = (short)r.Method, No = ++refNo,
                    RefNo = r.No, Value1 = -r.Value1, Value2 = -r.Value2
                });
            }
            if (info != null) putConfig(GSTRepository.RECTYPE_VCH_OTHER_INFO, head.VchCode, info);
            putConfig(GSTRepository.RECTYPE_GST_JV, head.VchCode, dto.GSTInfo);
            putConfig(RECTYPE_VCH_GST_SUM, head.VchCode, dto.VchGstSumAcc);
            new TDSRepository(oDbcontext).saveVchTDSDets(head.VchCode, vchType, dto.Date, dto.TDSDets);
            oDbcontext.SaveChanges();
            vchCode = head.VchCode;
            return true;
        }

        /// <summary>
        /// The voucher as an InvoiceDTO in the names its screens read: header, ItemEntries (the
        /// consumed lines of a stock journal in ItemEntries1), AccEntries with their bill references,
        /// BSDetails, CCEntries, the other info, GST JV and GST summary.
        /// </summary>
        private InvoiceDTO voucherOf(Tran1Entity t)
        {
            var dto = dtoOf(t);
            dto.AutoVchNo = t.AutoVchNo;
            dto.Date = t.Date ?? DateTime.MinValue;
            dto.NetAmt = dto.tmpTotalAmt = t.VchAmtBaseCur ?? 0;
            dto.tmpMasterCode1 = t.MasterCode1 ?? 0;
            dto.ConMCName = getMasterNameByCode(t.MasterCode2);
            dto.tmpOtherMCCode = t.MasterCode2;
            dto.MasterName2 = getMasterNameByCode(t.MasterCode3);
            dto.STPTName = getMasterNameByCode(t.CM1);
            dto.TranType = t.TranType;
            dto.PDCDate = t.PDCDate ?? DateTime.MinValue;
            dto.GSTRectype = t.GSTRectype;
            dto.EInvAckNo = t.EInvAckNo;
            dto.Narration = dto.ShortNar = t.Narration;
            dto.VchOtherInfoDetails = configOf<VchOtherInfoDTO>(GSTRepository.RECTYPE_VCH_OTHER_INFO, t.VchCode) ?? new VchOtherInfoDTO();
            dto.GSTInfo = configOf<GstJvDTO>(GSTRepository.RECTYPE_GST_JV, t.VchCode);
            dto.VchGstSumAcc = configOf<VchGstSumDTO>(RECTYPE_VCH_GST_SUM, t.VchCode);

            var lines = oDbcontext.Tran2Set.Where(l => l.VchCode == t.VchCode).ToList().OrderBy(l => l.SrNo).ToList();
            dto.Cancelled = lines.Any(l => l.RecType == VC.T2_ACC_DATA_CANCELLED || l.RecType == VC.T2_ITEM_DATA_CANCELLED || l.RecType == VC.T2_BS_DATA_CANCELLED || l.RecType == VC.T2_ITEM_ORDER_CANCELLED);
            foreach (var l in lines.Where(l => itemRecTypes.Contains(l.RecType)))
            {
                bool consumed = l.SrNo > CONSUMED_SRNO_OFFSET;
                var d = new ItemDetail
                {
                    SrNo = consumed ? l.SrNo - CONSUMED_SRNO_OFFSET : l.SrNo, ItemName = getMasterNameByCode(l.MasterCode1 ?? 0), tmpItemCode = l.MasterCode1 ?? 0,
                    Qty = Math.Abs(l.Value1), QtyMainUnit = Math.Abs(l.Value1), QtyAltUnit = l.AltQty, UnitName = l.UnitName ?? "", Price = l.Value2,
                    Amt = Math.Abs(l.Value3), NettAmount = Math.Abs(l.Value3), Discount = l.Discount, DiscountPercent = l.DiscountPercent,
                    STPercent = l.TaxPercent, STAmount = l.TaxAmt, ItemMRP = l.MRP, tmpMCCode = l.MasterCode2, ItemMCName = getMasterNameByCode(l.MasterCode2),
                    Date = l.Date, VchType = l.VchType, VchNo = l.VchNo, tmpVchCode = l.VchCode, RecType = l.RecType,
                    tmpItemBatchesDet = string.IsNullOrEmpty(l.BatchNo) ? new List<BatchReference>()
                        : new List<BatchReference> { new BatchReference { BatchNo = l.BatchNo, Qty = Math.Abs(l.Value1), ItemSrNo = l.SrNo, ItemCode = l.MasterCode1 ?? 0, MCCode = l.MasterCode2, VchCode = l.VchCode } },
                    tmpSchemeInfo = l.SchemeCode > 0 ? new SchemeInfoDTO { tmpSMCode = l.SchemeCode, SMName = getMasterNameByCode(l.SchemeCode) } : null
                };
                if (consumed) dto.ItemEntries1.Add(d);
                else dto.ItemEntries.Add(d);
            }
            var refs = oDbcontext.Tran3Set.Where(r => r.VchCode == t.VchCode).ToList().OrderBy(r => r.No).ToList();
            foreach (var l in lines.Where(l => accRecTypes.Contains(l.RecType)))
            {
                var a = new AccDetail
                {
                    SrNo = l.SrNo, AccountName = getMasterNameByCode(l.MasterCode1 ?? 0), tmpAccCode = l.MasterCode1 ?? 0,
                    AmountType = l.Value1 < 0 ? VC.CREDIT : VC.DEBIT, AmtMainCur = Math.Abs(l.Value1), ShortNar = l.ShortNar,
                    InstrumentNo = l.InstrumentNo, InstrumentType = l.InstrumentType, Date = l.Date, VchType = l.VchType, VchNo = l.VchNo,
                    VchSeriesCode = l.VchSeriesCode, tmpVchCode = l.VchCode, TranType = t.TranType
                };
                foreach (var r in refs.Where(r => r.AccSrNo == l.SrNo && r.MasterCode1 == a.tmpAccCode))
                    a.BillRefs.Add(new ReferenceDTO
                    {
                        tmpRefCode = r.RefCode, Method = r.Method, No = r.RefNo ?? "", Date = r.Date, DueDate = r.DueDate ?? r.Date, Value1 = -r.Value1,
                        Value2 = -r.Value2, VchType = r.VchType, SrNo = r.No, tmpRecType = r.RecType, tmpMasterCode1 = r.MasterCode1, tmpVchCode = r.VchCode,
                        ApprovalStatus = r.ApprovalStatus, TranType = r.TranType
                    });
                dto.AccEntries.Add(a);
            }
            foreach (var l in lines.Where(l => bsRecTypes.Contains(l.RecType)))
                dto.BSDetails.Add(new BSDetail { SrNo = l.SrNo, BSName = getMasterNameByCode(l.MasterCode1 ?? 0), Amt = l.Value1, PercentVal = l.Value2 });
            dto.CCEntries = ccOf(lines.Where(l => l.RecType == T2_CC_DATA));
            return dto;
        }

        private List<CCDataDTO> ccOf(IEnumerable<Tran2Entity> rows)
            => rows.OrderBy(l => l.SrNo).Select(l => new CCDataDTO
            {
                SrNo = l.SrNo, CCName = getMasterNameByCode(l.MasterCode1 ?? 0), AccName = getMasterNameByCode(l.MasterCode2), tmpAccCode = l.MasterCode2,
                AmtMainCur = l.Value1, ShortNar = l.ShortNar, VchType = l.VchType, VchNo = l.VchNo, Date = l.Date, tmpVchCode = l.VchCode
            }).ToList();

        /// <summary>The voucher as the JSON of an InvoiceDTO (see voucherOf); null when there is none.</summary>
        public string getInvoiceByCode(long code)
        {
            var t = header(code);
            return t == null ? null : JsonConvert.SerializeObject(voucherOf(t));
        }

        public string getInvoiceByCode(long code, int fyCode) => inYear(fyCode, r => r.getInvoiceByCode(code));

        public string getInvoiceXmlFromOtherFY(long vchCode, int fyCode) => inYear(fyCode, r => r.getInvoiceByCode(vchCode));

        /// <summary>The first voucher (by code) with the number, trimmed and case ignored; null when none.</summary>
        public string getInvoiceByNo(string invoiceNo)
        {
            string key = vchKey(invoiceNo);
            var hit = oDbcontext.Tran1Set.ToList().Where(t => key.Length > 0 && vchKey(t.VchNo) == key).OrderBy(t => t.VchCode).FirstOrDefault();
            return hit == null ? null : getInvoiceByCode(hit.VchCode);
        }

        public int getVchStamp(long vchCode) => header(vchCode)?.VchStamp ?? 0;

        public short getAuditStatus(long vchCode) => header(vchCode)?.AuditStatus ?? 0;

        /// <summary>1 when a bank line of the voucher has a clearing date (bank reconciliation), else 0.</summary>
        public int getVchClearingStatus(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.ConfigSet.Any(c => c.RecType == BankRecoExportRepository.RECTYPE_BANK_CLEARING && c.Code == code) ? 1 : 0;
        }

        public List<CCDataDTO> getCCEntriesByVchCode(long vchCode)
        {
            int code = (int)vchCode;
            return ccOf(oDbcontext.Tran2Set.Where(l => l.VchCode == code && l.RecType == T2_CC_DATA).ToList());
        }

        public VchGstSumDTO getVchGSTSumItemWiseByVchCode(long vchCode) => configOf<VchGstSumDTO>(RECTYPE_VCH_GST_SUM, (int)vchCode);

        /// <summary>The schemes of the voucher's item lines (those that carry one), in line order.</summary>
        public List<ItemSchemeTranInfo> getItemSchemeInfoForVch(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.Tran2Set.Where(l => l.VchCode == code && l.SchemeCode > 0).ToList().Where(l => itemRecTypes.Contains(l.RecType)).OrderBy(l => l.SrNo)
                .Select(l => new ItemSchemeTranInfo { ItemSrNo = l.SrNo, ItemCode = l.MasterCode1 ?? 0, SchemeCode = l.SchemeCode, SchemeName = getMasterNameByCode(l.SchemeCode) }).ToList();
        }

        /// <summary>The number of the latest voucher of the series (by date, then code) that has one; "" when none.</summary>
        public string getLastManualVchNo(long seriesCode)
        {
            int series = (int)seriesCode;
            return oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == series).ToList().Where(t => !string.IsNullOrWhiteSpace(t.VchNo))
                .OrderByDescending(t => t.Date).ThenByDescending(t => t.VchCode).Select(t => t.VchNo).FirstOrDefault() ?? "";
        }

        /// <summary>Deletes the voucher of the type, number, date and series (by name; any when blank), see delete.</summary>
        public bool deleteVch(int vchType, string vchNo, DateTime vchDate, string seriesName, ref string errorMessage)
        {
            var hit = lookupVchByVchNo(vchNo, vchType, seriesCodeOf(vchType, seriesName), vchDate);
            if (hit == null)
            {
                errorMessage = "Voucher not found.";
                return false;
            }
            return delete(hit.Value.vchCode, vchType, ref errorMessage);
        }

        /// <summary>
        /// See canBeDeleted; besides, when the next financial year's data exists, no voucher there may
        /// adjust a bill reference this voucher created.
        /// </summary>
        public bool canDeleteVch(long vchCode, DateTime vchDate, long seriesCode, ref string errorMessage)
        {
            if (!canBeDeleted(vchCode, 0, ref errorMessage)) return false;
            int code = (int)vchCode;
            var created = oDbcontext.Tran3Set.Where(t => t.VchCode == code && t.Method == VC.METHOD_NEWREF).Select(t => t.RefCode).ToList();
            int next = ContextFactory.fy + 1;
            if (created.Count == 0 || string.IsNullOrEmpty(ContextFactory.compCode) || !ContextFactory.FinancialYearAvailable(next)) return true;
            using (var year = ContextFactory.CreateContext(ContextFactory.compCode, next))
            {
                if (!year.Tran3Set.Any(t => t.VchCode != 0 && t.Method == VC.METHOD_ADJUSTMENT && created.Contains(t.RefCode))) return true;
            }
            errorMessage = "References of this voucher are adjusted in the next financial year.";
            return false;
        }

        /// <summary>
        /// Cancels the voucher: its lines move to the cancelled record types (out of balances and
        /// stock), its bill references go, and the reason becomes its narration. Refused when it is
        /// cancelled already or another voucher adjusts a reference it created.
        /// </summary>
        public bool cancelInvoice(long vchCode, string reason, ref string errorMessage)
        {
            var head = header(vchCode);
            string err = "";
            if (head == null || !canBeDeleted(vchCode, 0, ref err))
            {
                errorMessage = head == null ? "Voucher not found." : err;
                return false;
            }
            if (isVchCancelled(vchCode))
            {
                errorMessage = "The voucher is already cancelled.";
                return false;
            }
            var rows = oDbcontext.Tran2Set.Where(t => t.VchCode == head.VchCode).ToList();
            foreach (var r in rows) oDbcontext.Tran2Set.Remove(r);
            foreach (var t in oDbcontext.Tran3Set.Where(t => t.VchCode == head.VchCode).ToList()) oDbcontext.Tran3Set.Remove(t);
            oDbcontext.SaveChanges();
            foreach (var r in rows)
            {
                r.RecType = cancelledOf(r.RecType);
                r.Balance1 = 0;
                oDbcontext.Tran2Set.Add(r);
            }
            head.Narration = reason ?? "";
            head.VchStamp++;
            oDbcontext.SaveChanges();
            return true;
        }

        private bool underGroup(int code, int group)
        {
            for (int depth = 0; depth < 64 && code != 0; depth++)
            {
                int parent = oDbcontext.Master1Set.Where(m => m.Code == code).Select(m => m.ParentGroupCode).FirstOrDefault() ?? 0;
                if (parent == group) return true;
                if (parent == code) return false;
                code = parent;
            }
            return false;
        }

        /// <summary>
        /// The account's debits (side 1) or credits (side 2; the screens pass the side in vchType) on
        /// the day in other vouchers than exclVchCode, signed debit positive; cashAmount the part of
        /// them paid in cash: per voucher, the smaller of the account's amount and its cash lines.
        /// </summary>
        public double getDrCrAmtIn1DayWithCash(long accCode, DateTime date, int vchType, long exclVchCode, out double cashAmount)
        {
            int acc = (int)accCode, excl = (int)exclVchCode;
            DateTime day = date.Date, next = day.AddDays(1);
            var lines = oDbcontext.Tran2Set.Where(l => l.RecType == VC.T2_ACC_DATA && l.Date >= day && l.Date < next && l.VchCode != excl).ToList();
            var mine = lines.Where(l => l.MasterCode1 == acc && (vchType == VC.CREDIT ? l.Value1 < 0 : l.Value1 > 0)).ToList();
            var cash = new Dictionary<int, bool>();
            bool isCash(int code) => cash.TryGetValue(code, out bool c) ? c : cash[code] = underGroup(code, Controller.Helpers.MasterHelper.GRP_CASH);
            cashAmount = 0;
            foreach (var vch in mine.GroupBy(l => l.VchCode))
            {
                double cashInVch = lines.Where(l => l.VchCode == vch.Key && l.MasterCode1 != acc && isCash(l.MasterCode1 ?? 0)).Sum(l => Math.Abs(l.Value1));
                cashAmount += Math.Min(Math.Abs(vch.Sum(l => l.Value1)), cashInVch);
            }
            return mine.Sum(l => l.Value1);
        }

        /// <summary>
        /// A "Consolidated RCM Payable" voucher (GST nature 62) dated on the day: its number, and in
        /// vchType its series code (the screens name the series from it).
        /// </summary>
        public bool checkIfRCMLiabilityVchExistOnGivenDate(DateTime date, out string vchNo, out int vchType)
        {
            DateTime day = date.Date, next = day.AddDays(1);
            var hit = oDbcontext.Tran1Set.Where(t => t.GSTRectype == GST_NATURE_RCM_PAYABLE && t.Date >= day && t.Date < next).OrderBy(t => t.VchCode).FirstOrDefault();
            vchNo = hit?.VchNo ?? "";
            vchType = hit?.VchSeriesCode ?? 0;
            return hit != null;
        }

        /// <summary>
        /// The vouchers of the chosen types and series (VchDetCol; series 0 = all) dated StartDate..
        /// EndDate as XML: one Voucher element each with its header, items, accounts (with their bill
        /// references) and bill sundries. The voucher tables keep no entry or change dates, so the
        /// created / modified choices select nothing more. False with the reason in xmlData when no
        /// voucher is selected or the export is stopped.
        /// </summary>
        public bool exportVchData2XML(XMLVchExportInfoDTO exportInfo, out string xmlData)
        {
            var kinds = exportInfo?.VchDetCol ?? new List<XMLVchDetDTO>();
            DateTime from = exportInfo?.StartDate ?? DateTime.MinValue, to = exportInfo == null || exportInfo.EndDate == DateTime.MinValue ? DateTime.MaxValue : exportInfo.EndDate;
            var heads = oDbcontext.Tran1Set.ToList()
                .Where(t => t.Date >= from.Date && t.Date <= to && kinds.Any(k => k.VchType == t.VchType && (k.VchSeriesCode == 0 || k.VchSeriesCode == t.VchSeriesCode)))
                .OrderBy(t => t.Date).ThenBy(t => t.VchCode).ToList();
            if (heads.Count == 0)
            {
                xmlData = "No voucher of the selected types and series in the period.";
                return false;
            }
            var root = new XElement("Vouchers");
            for (int i = 0; i < heads.Count; i++)
            {
                if (exportInfo.AbortRequested)
                {
                    xmlData = "The export was stopped.";
                    return false;
                }
                var v = voucherOf(heads[i]);
                root.Add(new XElement("Voucher",
                    new XAttribute("VchType", v.VchType), new XAttribute("Series", v.VchSeriesName ?? ""), new XAttribute("VchNo", v.VchNo ?? ""),
                    new XAttribute("Date", v.Date.ToString("yyyy-MM-dd")), new XAttribute("Party", v.MasterName1 ?? ""), new XAttribute("Account", v.MasterName2 ?? ""),
                    new XAttribute("MaterialCentre", v.ConMCName ?? ""), new XAttribute("Amount", v.NetAmt), new XAttribute("Cancelled", v.Cancelled),
                    new XElement("Narration", v.Narration ?? ""),
                    v.ItemEntries.Concat(v.ItemEntries1.OfType<ItemDetail>()).Select(d => new XElement("Item", new XAttribute("Name", d.ItemName ?? ""),
                        new XAttribute("Qty", d.Qty), new XAttribute("Unit", d.UnitName ?? ""), new XAttribute("Price", d.Price), new XAttribute("Amount", d.Amt),
                        new XAttribute("MaterialCentre", d.ItemMCName ?? ""), new XAttribute("Consumed", v.ItemEntries1.Contains(d)))),
                    v.AccEntries.Select(a => new XElement("Account", new XAttribute("Name", a.AccountName ?? ""), new XAttribute("DrCr", a.AmountType == VC.CREDIT ? "Cr" : "Dr"),
                        new XAttribute("Amount", a.AmtMainCur), new XAttribute("ShortNar", a.ShortNar ?? ""),
                        a.BillRefs.OfType<ReferenceDTO>().Select(r => new XElement("BillRef", new XAttribute("Method", r.Method), new XAttribute("No", r.No ?? ""),
                            new XAttribute("Amount", r.Value1), new XAttribute("DueDate", r.DueDate.ToString("yyyy-MM-dd")))))),
                    v.BSDetails.Select(b => new XElement("BillSundry", new XAttribute("Name", b.BSName ?? ""), new XAttribute("Amount", b.Amt)))));
                exportInfo.ProgressReport?.Invoke(heads.Count, i + 1, "Exporting " + (v.VchNo ?? v.VchCode.ToString()));
            }
            xmlData = new XDocument(root).ToString();
            return true;
        }
    }
}
