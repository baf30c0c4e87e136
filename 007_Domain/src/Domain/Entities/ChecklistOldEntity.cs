/*
 * Holds one row with forms and context keys plus an optional short id, an optional date, a chqno
 * text, five optional double amounts and a payorrcvdby text. Every value except forms and context
 * is nullable, and each private field is shared by a lowercase and a capitalised property, so
 * writes through either agree.
 */
using System;

namespace Domain.Entities
{
    public class ChecklistOldEntity
    {
        private short _forms;
        public short forms { get { return _forms; } set { _forms = value; } }
        /// <summary>
        /// context is int here but short in ChecklistEntity, so copying into that type needs an
        /// explicit cast; 70000 cast to short in an unchecked context becomes 4464.
        /// </summary>
        private int _context;
        public int context { get { return _context; } set { _context = value; } }
        /// <summary>
        /// id is short?, so a null id is allowed and must be handled before converting to the int
        /// id of ChecklistEntity.
        /// </summary>
        private short? _id;
        public short? id { get { return _id; } set { _id = value; } }
        private DateTime? _dated;
        public DateTime? dated { get { return _dated; } set { _dated = value; } }
        private string _chqno;
        public string chqno { get { return _chqno; } set { _chqno = value; } }
        private double? _openingamt;
        public double? openingamt { get { return _openingamt; } set { _openingamt = value; } }
        private double? _closingamt;
        public double? closingamt { get { return _closingamt; } set { _closingamt = value; } }
        private double? _chequedebitamt;
        public double? chequedebitamt { get { return _chequedebitamt; } set { _chequedebitamt = value; } }
        private double? _chequecreditamt;
        public double? chequecreditamt { get { return _chequecreditamt; } set { _chequecreditamt = value; } }
        /// <summary>
        /// currencyrate is a nullable double that no code in this class applies; the amount fields
        /// are stored as given, not converted by it.
        /// </summary>
        private double? _currencyrate;
        public double? currencyrate { get { return _currencyrate; } set { _currencyrate = value; } }
        private string _payorrcvdby;
        public string payorrcvdby { get { return _payorrcvdby; } set { _payorrcvdby = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public short Forms { get => _forms; set => _forms = value; }
        public int Context { get => _context; set => _context = value; }
        public short? Id { get => _id; set => _id = value; }
        public DateTime? Dated { get => _dated; set => _dated = value; }
        public string Chqno { get => _chqno; set => _chqno = value; }
        public double? Openingamt { get => _openingamt; set => _openingamt = value; }
        public double? Closingamt { get => _closingamt; set => _closingamt = value; }
        public double? Chequedebitamt { get => _chequedebitamt; set => _chequedebitamt = value; }
        public double? Chequecreditamt { get => _chequecreditamt; set => _chequecreditamt = value; }
        public double? Currencyrate { get => _currencyrate; set => _currencyrate = value; }
        public string Payorrcvdby { get => _payorrcvdby; set => _payorrcvdby = value; }
    }
}
