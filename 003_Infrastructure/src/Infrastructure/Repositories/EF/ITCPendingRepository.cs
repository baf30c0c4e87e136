using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Pending ITC entries carried into the next financial year. The open year's pending entries are its
    /// purchases and purchase returns with input tax (their GST summary's tax, else their item lines' tax)
    /// whose ITC is not tagged yet (GSTRepository.ITC.cs), and the entries carried in from earlier years that
    /// are still pending. A carried entry is a GSTITCPendingVchDet row of the year it was carried into:
    /// Number1 = its voucher code, Number2 = its financial year (first calendar year), ShortValue = the
    /// voucher type, Text1 = the party, Text2 = the voucher no., Date1 = its date, Amount1 = the ITC
    /// pending; OptionalShort1 its ITC status (0 pending), OptionalShort2 the month it was claimed in,
    /// OptionalShort3/4 and OptionalNumber1 the GSTR-2B status, month and year. The next year is the
    /// company's data for the open year + 1 (ContextFactory).
    /// </summary>
    public class ITCPendingRepository : IITCPendingRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public ITCPendingRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>The next financial year's data (owned by the caller); null when the company has none.</summary>
        private static IMasterDbContext nextYear()
        {
            int next = ContextFactory.fy + 1;
            if (string.IsNullOrEmpty(ContextFactory.compCode) || !ContextFactory.FinancialYearAvailable(next)) return null;
            return ContextFactory.CreateContext(ContextFactory.compCode, next);
        }

        private double itcAmount(Tran1Entity vch)
        {
            string json = oDbcontext.ConfigSet.Where(c => c.RecType == InvoiceRepository.RECTYPE_VCH_GST_SUM && c.Code == vch.VchCode).Select(c => c.Value).FirstOrDefault();
            var lines = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<VchGstSumDTO>(json))?.ItemGstDet;
            if (lines != null && lines.Count > 0)
                return lines.Sum(l => Math.Abs(l.TaxAmt) + Math.Abs(l.TaxAmt1) + Math.Abs(l.SchgAmt) + Math.Abs(l.AddSchgAmt) + Math.Abs(l.StateCessAmt));
            return oDbcontext.Tran2Set.Where(t => t.VchCode == vch.VchCode && t.RecType == VC.T2_ITEM_DATA).Select(t => t.TaxAmt).ToList().Sum(a => Math.Abs(a));
        }

        public List<GeneralDTO> getITCPendingVchDet()
        {
            var gst = new GSTRepository(oDbcontext);
            var result = new List<GeneralDTO>();
            foreach (var v in oDbcontext.Tran1Set.Where(t => t.VchType == VC.PURCHASE || t.VchType == VC.PURCHASE_RETURN).ToList().OrderBy(t => t.Date).ThenBy(t => t.VchCode))
            {
                if ((gst.getVchITCTag(v.VchCode)?.Status ?? 0) != 0) continue;
                double itc = itcAmount(v);
                if (itc <= 0) continue;
                string party = v.MasterCode1 == null ? "" : oDbcontext.Master1Set.Where(m => m.Code == v.MasterCode1.Value).Select(m => m.Name).FirstOrDefault() ?? "";
                result.Add(new GeneralDTO { L1 = v.VchCode, I1 = (short)(v.VchType ?? 0), S1 = party, S2 = v.VchNo ?? "", Date1 = v.Date ?? DateTime.MinValue, D1 = itc });
            }
            result.AddRange(oDbcontext.GSTITCPendingVchDetSet.ToList().Where(r => (r.OptionalShort1 ?? 0) == 0).OrderBy(r => r.Date1).ThenBy(r => r.Number1)
                .Select(r => new GeneralDTO { L1 = r.Number1, I1 = r.ShortValue, S1 = r.Text1 ?? "", S2 = r.Text2 ?? "", Date1 = r.Date1 ?? DateTime.MinValue, D1 = r.Amount1 ?? 0 }));
            return result;
        }

        public bool mastersExistInNextFY(List<GeneralDTO> rows)
        {
            using (var next = nextYear())
            {
                if (next == null) return false;
                var accounts = new HashSet<string>(next.Master1Set.Where(m => m.MasterType == MC.ACC_MAST).Select(m => m.Name).ToList().Select(n => (n ?? "").Trim()), StringComparer.OrdinalIgnoreCase);
                return (rows ?? new List<GeneralDTO>()).Select(r => (r.S1 ?? "").Trim()).Where(n => n.Length > 0).All(accounts.Contains);
            }
        }

        public void saveITCPendingVchs(string fyKey, List<GeneralDTO> rows)
        {
            if (!int.TryParse((fyKey ?? "").Trim(), out int year)) throw new ArgumentException("Not a financial year: " + fyKey, nameof(fyKey));
            using (var next = nextYear())
            {
                if (next == null) throw new InvalidOperationException("The company has no data for the next financial year.");
                foreach (var old in next.GSTITCPendingVchDetSet.Where(r => r.Number2 == year).ToList()) next.GSTITCPendingVchDetSet.Remove(old);
                next.SaveChanges();
                foreach (var r in (rows ?? new List<GeneralDTO>()).GroupBy(r => (r.L1, r.I1)).Select(g => g.First()))
                    next.GSTITCPendingVchDetSet.Add(new GSTITCPendingVchDetEntity
                    {
                        Number1 = r.L1, Number2 = year, ShortValue = r.I1, Text1 = r.S1 ?? "", Text2 = r.S2 ?? "",
                        Date1 = r.Date1, Amount1 = r.D1, OptionalShort1 = 0
                    });
                next.SaveChanges();
            }
        }
    }
}
