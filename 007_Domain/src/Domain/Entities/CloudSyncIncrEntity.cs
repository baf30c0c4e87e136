/*
 * Maps to the CloudSyncIncr table through the Table attribute and holds one change event: event
 * and form codes, site, master id, entry date and id, user name, a second event code, event text,
 * a merge text and an update query text. Only guid is non-nullable; every other value starts as
 * null. Each private field is shared by a lowercase and a capitalised property, so a write through
 * either is seen by both.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CloudSyncIncr")]
    public class CloudSyncIncrEntity
    {
        /// <summary>
        /// guid is an int defaulting to 0 on a new instance.
        /// </summary>
        private int _guid;
        public int guid { get { return _guid; } set { _guid = value; } }
        private short? _evntid;
        public short? evntid { get { return _evntid; } set { _evntid = value; } }
        private short? _forms;
        public short? forms { get { return _forms; } set { _forms = value; } }
        private short? _dbsite;
        public short? dbsite { get { return _dbsite; } set { _dbsite = value; } }
        private int? _masteridno;
        public int? masteridno { get { return _masteridno; } set { _masteridno = value; } }
        private DateTime? _entrydate;
        public DateTime? entrydate { get { return _entrydate; } set { _entrydate = value; } }
        private short? _entryid;
        public short? entryid { get { return _entryid; } set { _entryid = value; } }
        private string _usrnm;
        public string usrnm { get { return _usrnm; } set { _usrnm = value; } }
        /// <summary>
        /// evntidcr and evntid are separate fields; setting one leaves the other unchanged.
        /// </summary>
        private short? _evntidcr;
        public short? evntidcr { get { return _evntidcr; } set { _evntidcr = value; } }
        private string _evntstr;
        public string evntstr { get { return _evntstr; } set { _evntstr = value; } }
        /// <summary>
        /// merge is a string, not a bool, so any text is kept as written.
        /// </summary>
        private string _merge;
        public string merge { get { return _merge; } set { _merge = value; } }
        /// <summary>
        /// updatequerystr is stored as plain text; this class neither builds nor runs it.
        /// </summary>
        private string _updatequerystr;
        public string updatequerystr { get { return _updatequerystr; } set { _updatequerystr = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public int Guid { get => _guid; set => _guid = value; }
        public short? Evntid { get => _evntid; set => _evntid = value; }
        public short? Forms { get => _forms; set => _forms = value; }
        public short? Dbsite { get => _dbsite; set => _dbsite = value; }
        public int? Masteridno { get => _masteridno; set => _masteridno = value; }
        public DateTime? Entrydate { get => _entrydate; set => _entrydate = value; }
        public short? Entryid { get => _entryid; set => _entryid = value; }
        public string Usrnm { get => _usrnm; set => _usrnm = value; }
        public short? Evntidcr { get => _evntidcr; set => _evntidcr = value; }
        public string Evntstr { get => _evntstr; set => _evntstr = value; }
        public string Merge { get => _merge; set => _merge = value; }
        public string Updatequerystr { get => _updatequerystr; set => _updatequerystr = value; }
    }
}
