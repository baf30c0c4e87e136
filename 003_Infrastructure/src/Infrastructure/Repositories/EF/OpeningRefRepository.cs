using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Opening references held against a party's opening stock or opening orders. Each reference is
    /// a Config row (RecType RECTYPE_OPENING_REF, Code = the reference code) holding the JSON of a
    /// Row: its party, voucher code, serial no., item, stock type and the OpeningRefDTO. Adjustments
    /// against a reference are bill references (Tran3) with its RefCode and Method METHOD_ADJUSTMENT.
    /// </summary>
    public class OpeningRefRepository : IOpeningRefRepository
    {
        public const short RECTYPE_OPENING_REF = 136;

        private readonly IMasterDbContext oDbcontext;

        public OpeningRefRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private class Row
        {
            public int PartyCode;
            public int VchCode;
            public int SrNo;
            public int ItemCode;
            public int StockType;
            public OpeningRefDTO Ref;
        }

        private List<(ConfigEntity Config, Row Row)> rows()
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_OPENING_REF).OrderBy(c => c.Code).ToList()
                .Select(c => (c, JsonConvert.DeserializeObject<Row>(c.Value ?? "{}"))).Where(r => r.Item2?.Ref != null).ToList();

        public List<OpeningRefDTO> LoadReferences(int partyCode, int vchCode, int srNo, int stockType)
            => rows().Where(r => r.Row.PartyCode == partyCode && r.Row.VchCode == vchCode && r.Row.SrNo == srNo && r.Row.StockType == stockType)
                .Select(r => { r.Row.Ref.HasAdjustments = HasAdjustments(partyCode, r.Row.Ref.RefCode); return r.Row.Ref; }).ToList();

        public bool SaveNewReference(int partyCode, int vchCode, int srNo, int itemCode, int stockType, OpeningRefDTO dto, ref string error)
        {
            if (dto == null || string.IsNullOrWhiteSpace(dto.RefNo))
            {
                error = "Reference No. cannot be blank.";
                return false;
            }
            if (dto.RefCode <= 0) dto.RefCode = GetNextRefCode();
            else if (rows().Any(r => r.Row.Ref.RefCode == dto.RefCode))
            {
                error = "Reference code " + dto.RefCode + " is already used.";
                return false;
            }
            var row = new Row { PartyCode = partyCode, VchCode = vchCode, SrNo = srNo, ItemCode = itemCode, StockType = stockType, Ref = dto };
            oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_OPENING_REF, Code = dto.RefCode, Value = JsonConvert.SerializeObject(row) });
            oDbcontext.SaveChanges();
            return true;
        }

        public bool ModifyReference(int partyCode, int itemCode, int vchCode, int srNo, OpeningRefDTO dto, ref string error)
        {
            var found = dto == null ? default : rows().FirstOrDefault(r => r.Row.Ref.RefCode == dto.RefCode && r.Row.PartyCode == partyCode
                && r.Row.ItemCode == itemCode && r.Row.VchCode == vchCode && r.Row.SrNo == srNo);
            if (found.Row == null)
            {
                error = "Reference not found.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(dto.RefNo))
            {
                error = "Reference No. cannot be blank.";
                return false;
            }
            found.Row.Ref = dto;
            found.Config.Value = JsonConvert.SerializeObject(found.Row);
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// A reference that has adjustments against it is refused.
        /// </summary>
        public bool DeleteReference(int partyCode, int itemCode, int refCode, int vchCode, int srNo, ref string error)
        {
            var found = rows().FirstOrDefault(r => r.Row.Ref.RefCode == refCode && r.Row.PartyCode == partyCode
                && r.Row.ItemCode == itemCode && r.Row.VchCode == vchCode && r.Row.SrNo == srNo);
            if (found.Row == null)
            {
                error = "Reference not found.";
                return false;
            }
            if (HasAdjustments(partyCode, refCode))
            {
                error = "Reference '" + found.Row.Ref.RefNo + "' has adjustments against it.";
                return false;
            }
            oDbcontext.ConfigSet.Remove(found.Config);
            oDbcontext.SaveChanges();
            return true;
        }

        public bool HasAdjustments(int partyCode, int refCode)
            => oDbcontext.Tran3Set.Any(t => t.RefCode == refCode && t.MasterCode1 == partyCode && t.Method == VC.METHOD_ADJUSTMENT);

        /// <summary>
        /// One more than the highest reference code in use (opening references and bill references).
        /// </summary>
        public int GetNextRefCode()
        {
            int fromConfig = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_OPENING_REF).Select(c => (int?)c.Code).Max() ?? 0;
            int fromTran3 = oDbcontext.Tran3Set.Select(t => (int?)t.RefCode).Max() ?? 0;
            return Math.Max(fromConfig, fromTran3) + 1;
        }

        /// <summary>
        /// The voucher type is the stock type's own (each is saved under its stock type), so the number
        /// is looked for among the references of the party, voucher and stock type (case ignored).
        /// </summary>
        public bool NewRefNoExists(int vchType, int partyCode, int vchCode, string refNo, int stockType)
            => rows().Any(r => r.Row.PartyCode == partyCode && r.Row.VchCode == vchCode && r.Row.StockType == stockType
                && string.Equals((r.Row.Ref.RefNo ?? "").Trim(), (refNo ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

        public List<OpeningRefDTO> LoadItemReferences(int partyCode, int itemCode, int stockType)
            => rows().Where(r => r.Row.PartyCode == partyCode && r.Row.ItemCode == itemCode && r.Row.StockType == stockType && r.Row.VchCode == 0)
                .OrderBy(r => r.Row.Ref.RefCode)
                .Select(r => { r.Row.Ref.HasAdjustments = HasAdjustments(partyCode, r.Row.Ref.RefCode); return r.Row.Ref; }).ToList();

        public bool ItemRefNoExists(int partyCode, int itemCode, int stockType, string refNo, int excludeRefCode)
            => rows().Any(r => r.Row.PartyCode == partyCode && r.Row.ItemCode == itemCode && r.Row.StockType == stockType
                && r.Row.Ref.RefCode != excludeRefCode
                && string.Equals((r.Row.Ref.RefNo ?? "").Trim(), (refNo ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
