/*
 * Maps to the CloudSyncStatus table through the Table attribute and holds a syncid with an attempt
 * count, a run interval text, an application id, an IP address text, a database name and a last
 * update time. Each private field is shared by a lowercase and a capitalised property.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CloudSyncStatus")]
    public class CloudSyncStatusEntity
    {
        private int _syncid;
        public int syncid { get { return _syncid; } set { _syncid = value; } }
        /// <summary>
        /// attemptno is short?, null until set and at most 32767; incrementing 32767 in an
        /// unchecked context wraps to -32768.
        /// </summary>
        private short? _attemptno;
        public short? attemptno { get { return _attemptno; } set { _attemptno = value; } }
        /// <summary>
        /// autoruminterval is a string, so an interval such as "30" must be parsed by the caller.
        /// </summary>
        private string _autoruminterval;
        public string autoruminterval { get { return _autoruminterval; } set { _autoruminterval = value; } }
        private string _applicationid;
        public string applicationid { get { return _applicationid; } set { _applicationid = value; } }
        private string _ipaddress;
        public string ipaddress { get { return _ipaddress; } set { _ipaddress = value; } }
        private string _dbname;
        public string dbname { get { return _dbname; } set { _dbname = value; } }
        private DateTime? _updatedat;
        public DateTime? updatedat { get { return _updatedat; } set { _updatedat = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public int Syncid { get => _syncid; set => _syncid = value; }
        public short? Attemptno { get => _attemptno; set => _attemptno = value; }
        public string Autoruminterval { get => _autoruminterval; set => _autoruminterval = value; }
        public string Applicationid { get => _applicationid; set => _applicationid = value; }
        public string Ipaddress { get => _ipaddress; set => _ipaddress = value; }
        public string Dbname { get => _dbname; set => _dbname = value; }
        public DateTime? Updatedat { get => _updatedat; set => _updatedat = value; }
    }
}
