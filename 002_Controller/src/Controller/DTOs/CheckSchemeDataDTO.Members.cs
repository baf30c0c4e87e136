using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CheckSchemeDataDTO members the program reads and sets.
    /// </summary>
    public partial class CheckSchemeDataDTO
    {
        public List<BSDetail> BsEntries { get; set; }
        public bool EntryDone { get; set; }
        public List<ItemDetail> ItemEntries { get; set; }
        public List<SchemeMasterDTO> SchemeDataCol { get; set; }
        public bool TaxInclusive { get; set; }
        public double TaxableAmt { get; set; }
        public VchConfigDTO VchConfig { get; set; }
        public List<SchemeMasterDTO> VchSchemeDataCol { get; set; }
        public SchemeInfoDTO VchSchemeInfo { get; set; }
        public int VchType { get; set; }
    }
}
