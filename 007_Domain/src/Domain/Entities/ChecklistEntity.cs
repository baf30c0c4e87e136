/*
 * Holds one row keyed by context and id, with an optional eid, an optional date, a chqno text, two
 * optional double amounts (dbhamt and crhamt) and a payorrcvdby text. Each private field is shared
 * by a lowercase and a capitalised property.
 */
using System;

namespace Domain.Entities
{
    public class ChecklistEntity
    {
        private short _context;
        public short context { get { return _context; } set { _context = value; } }
        /// <summary>
        /// id is an int here but short? in ChecklistOldEntity, so an id of 40000 does not fit the
        /// other type, whose short range stops at 32767.
        /// </summary>
        private int _id;
        public int id { get { return _id; } set { _id = value; } }
        /// <summary>
        /// Only context and id are non-nullable; eid, dated, dbhamt and crhamt start as null, which
        /// callers must handle separately from 0.
        /// </summary>
        private short? _eid;
        public short? eid { get { return _eid; } set { _eid = value; } }
        private DateTime? _dated;
        public DateTime? dated { get { return _dated; } set { _dated = value; } }
        private string _chqno;
        public string chqno { get { return _chqno; } set { _chqno = value; } }
        private double? _dbhamt;
        public double? dbhamt { get { return _dbhamt; } set { _dbhamt = value; } }
        private double? _crhamt;
        public double? crhamt { get { return _crhamt; } set { _crhamt = value; } }
        private string _payorrcvdby;
        public string payorrcvdby { get { return _payorrcvdby; } set { _payorrcvdby = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public short Context { get => _context; set => _context = value; }
        public int Id { get => _id; set => _id = value; }
        public short? Eid { get => _eid; set => _eid = value; }
        public DateTime? Dated { get => _dated; set => _dated = value; }
        public string Chqno { get => _chqno; set => _chqno = value; }
        public double? Dbhamt { get => _dbhamt; set => _dbhamt = value; }
        public double? Crhamt { get => _crhamt; set => _crhamt = value; }
        public string Payorrcvdby { get => _payorrcvdby; set => _payorrcvdby = value; }
    }
}
