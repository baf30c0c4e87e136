/*
 * Holds one stored barcode print format: its name, its format text, an owning masteridno,
 * timestamps and an issystemdefined flag. Each value sits in one private field reached through a
 * lowercase and a capitalised property, so both always agree.
 */
using System;

namespace Domain.Entities
{
    public class BarcodePrintFormatEntity
    {
        /// <summary>
        /// guid is an int here, not a System.Guid, and defaults to 0 on a new instance.
        /// </summary>
        private int _guid;
        public int guid { get { return _guid; } set { _guid = value; } }
        private string _formatname;
        public string formatname { get { return _formatname; }set { _formatname = value; } }
        /// <summary>
        /// The format text is stored exactly as given; this class does not parse or check it.
        /// </summary>
        private string _formatstring;
        public string formatstring { get { return _formatstring; }set { _formatstring = value; } }
        private int _masteridno;
        public int masteridno { get { return _masteridno; }set { _masteridno = value; } }
        private DateTime _createdon;
        public DateTime createdon { get { return _createdon; }set { _createdon = value; } }
        private DateTime _updatedon;
        public DateTime updatedon { get { return _updatedon; }set { _updatedon = value; } }
        /// <summary>
        /// Defaults to false, so a newly constructed format counts as not system defined until a
        /// caller sets it.
        /// </summary>
        private bool _issystemdefined;
        public bool issystemdefined { get { return _issystemdefined; }set { _issystemdefined = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public int Guid { get => _guid; set => _guid = value; }
        public string Formatname { get => _formatname; set => _formatname = value; }
        public string Formatstring { get => _formatstring; set => _formatstring = value; }
        public int Masteridno { get => _masteridno; set => _masteridno = value; }
        public DateTime Createdon { get => _createdon; set => _createdon = value; }
        public DateTime Updatedon { get => _updatedon; set => _updatedon = value; }
        public bool Issystemdefined { get => _issystemdefined; set => _issystemdefined = value; }
    }
}
