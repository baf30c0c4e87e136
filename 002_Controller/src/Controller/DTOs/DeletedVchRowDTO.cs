/*
 * Describes one deleted voucher: device, type codes, prefix, date, suffix, record id, location
 * table, insert timestamp and computer name. Both dates are nullable, so a row may lack either
 * one.
 */
using System;

namespace Controller.DTOs
{
    public class DeletedVchRowDTO
    {
        public int DELTDEVICEID { get; set; }
        public short DELVOUCHERTYPE { get; set; }
        public short DELADJUSTMENTTYPE { get; set; }
        public short DELTXNTYPE { get; set; }
        public string DELVOUCHERPREFIX { get; set; }
        public System.Nullable<System.DateTime> DELVOUCHERDATE { get; set; }
        public string DELVOUCHERSUFFIX { get; set; }
        public int DELRECORDID { get; set; }
        public string LOCATIONTABLE { get; set; }
        public System.Nullable<System.DateTime> DELINSERTLOCALTIMESTAMP { get; set; }
        public string DELCOMPUTERNAME { get; set; }
    }
}
