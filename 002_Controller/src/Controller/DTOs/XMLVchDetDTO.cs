/*
 * Holds one entry's ids, _fldId, _fldNo and _folioId, plus a list of long ids in _hshVchsEntd.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class XMLVchDetDTO
    {
        private int _fldId;
        private long _fldNo;
        private long _folioId;
        private List<long> _hshVchsEntd;

    }
}
