/*
 * Maps to the CloudSyncIncrDet table through the Table attribute and holds an int crid, a short
 * entrynofield and a string incrid, each readable through a lowercase and a capitalised property
 * over one field.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("CloudSyncIncrDet")]
    public class CloudSyncIncrDetEntity 
    {
        private int _crid;
        public int crid { get { return _crid; } set { _crid = value; } }
        private short _entrynofield;
        public short entrynofield { get { return _entrynofield; } set { _entrynofield = value; } }
        private string _incrid;
        public string incrid { get { return _incrid; } set { _incrid = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public int Crid { get => _crid; set => _crid = value; }
        public short Entrynofield { get => _entrynofield; set => _entrynofield = value; }
        public string Incrid { get => _incrid; set => _incrid = value; }
    }
}
