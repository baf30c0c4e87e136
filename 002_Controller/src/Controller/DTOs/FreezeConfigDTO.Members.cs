using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The FreezeConfigDTO members the program reads and sets.
    /// </summary>
    public partial class FreezeConfigDTO
    {
        public bool CurrencyCon { get; set; }
        public DateTime CurrencyConDate { get; set; }
        public bool DataFreezed { get; set; }
        public DateTime FreezeDate { get; set; }
        public FreezeType FreezeType { get { return FreezenType; } set { FreezenType = value; } }
        public bool OpAccountBal { get; set; }
        public bool OpCostCentreBal { get; set; }
        public bool OpItemBal { get; set; }
        /// <summary>
        /// Partial freeze settings keyed by voucher type.
        /// </summary>
        public Dictionary<int, FreezeVchConfigDTO> PartialFreezConfig { get; set; } = new Dictionary<int, FreezeVchConfigDTO>();
    }
}
