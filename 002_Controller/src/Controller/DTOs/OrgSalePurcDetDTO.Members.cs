using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The OrgSalePurcDetDTO members the program reads and sets.
    /// </summary>
    public partial class OrgSalePurcDetDTO
    {
        public int RegType { get; set; }
        public decimal SchgAmt { get; set; }
        public decimal TaxAmt { get; set; }
        public decimal TaxAmt1 { get; set; }
        public decimal TaxableAmt { get; set; }
        public DateTime VchDate { get; set; }
        public string VchNo { get; set; }
        public bool tmpFound { get; set; }
        public long tmpVchCode { get; set; }
    }
}
