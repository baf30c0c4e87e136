/*
 * Describes one table's sync mapping for a station: group and table names, nullable sync and
 * create switches, a sequence, alias, record id, timestamp, mode flag, and index, option, primary
 * key and create text.
 */
using System;

namespace Controller.DTOs
{
    public class MAPPEDTABLECONFIG
    {
        public short STATIONID { get; set; }
        public int TABLEID { get; set; }
        public string GROUPNAME { get; set; }
        public string TABLENAME { get; set; }
        public bool? SYNCAVAILABLE { get; set; }
        public bool? CREATETABLE { get; set; }
        public short? SEQUENCE { get; set; }
        public string ALIAS { get; set; }
        public int? RID { get; set; }
        public DateTime? TIMESTAMP { get; set; }
        public string MODEFLAG { get; set; }
        public string Index1 { get; set; }
        public string Option1 { get; set; }
        public string PrimaryKey { get; set; }
        public string CreateString { get; set; }
    }
}
