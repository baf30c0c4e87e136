using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Domain.Enums;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF.Helpers
{
    /// <summary>
    /// The DataSync queue of a company (masters and vouchers sent or received between the head office
    /// and its branches), kept as Config rows: RecType RECTYPE_DATA_SYNC, Code = the sync no., Value =
    /// the JSON of a Row. Row.Record is the SyncRecordDTO: RecordType (which way and in what state),
    /// Kind (master or voucher), I_Objectid (the master or voucher code), VmType (its master or voucher
    /// type), MasterName / VchNo, Date, ActionType and Payload (the data); I_SeqOrder carries the sync
    /// no. when a row is read.
    /// </summary>
    public static class DataSyncStore
    {
        public const short RECTYPE_DATA_SYNC = 139;

        public class Row
        {
            public int SyncNo;
            public long BranchCode;
            public string ErrorMessage;
            public string XmlData;
            public string Source;
            public DateTime SyncDate;
            public DataSyncApprovalDTO Approval;
            public SyncRecordDTO Record = new SyncRecordDTO();
        }

        public static List<(ConfigEntity Config, Row Row)> Rows(IMasterDbContext db)
            => db.ConfigSet.Where(c => c.RecType == RECTYPE_DATA_SYNC).OrderBy(c => c.Code).ToList()
                .Select(c => (c, JsonConvert.DeserializeObject<Row>(c.Value ?? "{}")))
                .Where(r => r.Item2?.Record != null)
                .Select(r => { r.Item2.SyncNo = r.c.Code; r.Item2.Record.I_SeqOrder = r.c.Code; return r; }).ToList();

        public static Row Add(IMasterDbContext db, Row row)
        {
            int next = (db.ConfigSet.Where(c => c.RecType == RECTYPE_DATA_SYNC).Select(c => (int?)c.Code).Max() ?? 0) + 1;
            row.SyncNo = next;
            row.Record.I_SeqOrder = next;
            db.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_DATA_SYNC, Code = next, Value = JsonConvert.SerializeObject(row) });
            return row;
        }

        public static void Save(ConfigEntity config, Row row) => config.Value = JsonConvert.SerializeObject(row);

        public static void Remove(IMasterDbContext db, IEnumerable<(ConfigEntity Config, Row Row)> rows)
        {
            foreach (var r in rows.ToList()) db.ConfigSet.Remove(r.Config);
        }
    }
}
