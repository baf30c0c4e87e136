/*
 * Holds one record to synchronise: its record type, action and entity kind from the sync enums,
 * identifying codes and IDs, dates, approval data, amounts and a Payload string. CreatedAt, I_Date
 * and I_EnteredDate are non-nullable DateTimes, so when unset they read DateTime.MinValue.
 */
using System;
using Domain.Enums;

namespace Controller.DTOs
{
    public partial class SyncRecordDTO
    {
        public long I_AccID { get; set; }
        public long I_ParentID { get; set; }
        public string ExternalCode { get; set; }
        public long I_ParentAssVouID { get; set; }
        public SyncRecordType RecordType { get; set; }
        public SyncEntityKind I_LedgerType { get; set; }
        public int I_SeqOrder { get; set; }
        public DateTime CreatedAt { get; set; }
        public SyncAction ActionType { get; set; }
        public string I_Code { get; set; }
        public string I_Name { get; set; }
        public string SecondaryKey { get; set; }
        public string SearchAlias { get; set; }
        public string Payload { get; set; }
        public string I_PrintHeading { get; set; }
        public long I_LedgerID { get; set; }
        /// <summary>
        /// I_FDate and I_TDate are strings, unlike the DateTime dates below, so no date format is
        /// checked.
        /// </summary>
        public string I_FDate { get; set; }
        public string I_TDate { get; set; }
        public DateTime I_Date { get; set; }
        public DateTime I_EnteredDate { get; set; }
        public int I_ApprovalStatus { get; set; }
        public long I_ConUserID { get; set; }
        public string I_ByWhom { get; set; }
        public string I_Narration { get; set; }
        public int I_Type { get; set; }
        public int I_SubType { get; set; }
        public bool I_IsFromMobApp { get; set; }
        public long I_Objectid { get; set; }
        /// <summary>
        /// These amounts are doubles, so they carry binary floating-point rounding.
        /// </summary>
        public double I_DepAmt { get; set; }
        public double I_FDepAmt { get; set; }
        public string I_GuidNo { get; set; }
        /// <summary>
        /// This is a reference type, so it is null until assigned.
        /// </summary>
        public ApprovalDetailsDTO I_ApprovalDet { get; set; }
    }
}
