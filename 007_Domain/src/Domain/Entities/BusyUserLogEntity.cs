/*
 * Holds one user activity log row: when it happened, on which site, form and entry, by which user
 * and year, the master it touched, event and type codes, numeric tracking values, titles and the
 * text of changed properties. Each value has one private field shared by a lowercase and a
 * capitalised property, so a write through either is seen by both.
 */
using System;

namespace Domain.Entities
{
    public class BusyUserLogEntity
    {
        /// <summary>
        /// guid is a string in this class, unlike the int guid of the other entities here, so it
        /// can hold any text, including null or empty.
        /// </summary>
        private string _guid;
        public string guid { get { return _guid; } set { _guid = value; } }
        /// <summary>
        /// entrydate is a non-nullable DateTime, so an entry that is never set reads
        /// DateTime.MinValue, not null.
        /// </summary>
        private DateTime _entrydate;
        public DateTime entrydate { get { return _entrydate; } set { _entrydate = value; } }
        private short _dbsite;
        public short dbsite { get { return _dbsite; } set { _dbsite = value; } }
        private short _forms;
        public short forms { get { return _forms; } set { _forms = value; } }
        private short _entryid;
        public short entryid { get { return _entryid; } set { _entryid = value; } }
        private string _usrname;
        public string usrname { get { return _usrname; } set { _usrname = value; } }
        private string _masterid;
        public string masterid { get { return _masterid; } set { _masterid = value; } }
        private int _fcyear;
        public int fcyear { get { return _fcyear; } set { _fcyear = value; } }
        private int _userno;
        public int userno { get { return _userno; } set { _userno = value; } }
        private int _masteridno;
        public int masteridno { get { return _masteridno; } set { _masteridno = value; } }
        /// <summary>
        /// evntid, invtyp and isauditlog are short codes; isauditlog is not a bool, so any value
        /// from -32768 to 32767 is accepted, and code reading it must decide which values count as
        /// set.
        /// </summary>
        private short _evntid;
        public short evntid { get { return _evntid; } set { _evntid = value; } }
        private short _invtyp;
        public short invtyp { get { return _invtyp; } set { _invtyp = value; } }
        private short _isauditlog;
        public short isauditlog { get { return _isauditlog; } set { _isauditlog = value; } }
        /// <summary>
        /// tottrackid, sysid and workid are doubles, so whole-number ids above 2^53
        /// (9007199254740992) lose precision; for example 9007199254740993 is stored as
        /// 9007199254740992.
        /// </summary>
        private double _tottrackid;
        public double tottrackid { get { return _tottrackid; } set { _tottrackid = value; } }
        private double _sysid;
        public double sysid { get { return _sysid; } set { _sysid = value; } }
        private double _workid;
        public double workid { get { return _workid; } set { _workid = value; } }
        private string _dbtitle;
        public string dbtitle { get { return _dbtitle; } set { _dbtitle = value; } }
        private string _comptitle;
        public string comptitle { get { return _comptitle; } set { _comptitle = value; } }
        /// <summary>
        /// changedprop takes any text without parsing; its structure is whatever the writer puts
        /// there.
        /// </summary>
        private string _changedprop;
        public string changedprop { get { return _changedprop; } set { _changedprop = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public string Guid { get => _guid; set => _guid = value; }
        public DateTime Entrydate { get => _entrydate; set => _entrydate = value; }
        public short Dbsite { get => _dbsite; set => _dbsite = value; }
        public short Forms { get => _forms; set => _forms = value; }
        public short Entryid { get => _entryid; set => _entryid = value; }
        public string Usrname { get => _usrname; set => _usrname = value; }
        public string Masterid { get => _masterid; set => _masterid = value; }
        public int Fcyear { get => _fcyear; set => _fcyear = value; }
        public int Userno { get => _userno; set => _userno = value; }
        public int Masteridno { get => _masteridno; set => _masteridno = value; }
        public short Evntid { get => _evntid; set => _evntid = value; }
        public short Invtyp { get => _invtyp; set => _invtyp = value; }
        public short Isauditlog { get => _isauditlog; set => _isauditlog = value; }
        public double Tottrackid { get => _tottrackid; set => _tottrackid = value; }
        public double Sysid { get => _sysid; set => _sysid = value; }
        public double Workid { get => _workid; set => _workid = value; }
        public string Dbtitle { get => _dbtitle; set => _dbtitle = value; }
        public string Comptitle { get => _comptitle; set => _comptitle = value; }
        public string Changedprop { get => _changedprop; set => _changedprop = value; }
    }
}
