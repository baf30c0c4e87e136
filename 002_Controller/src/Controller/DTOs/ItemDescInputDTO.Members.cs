using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemDescInputDTO members the program reads and sets.
    /// </summary>
    public partial class ItemDescInputDTO
    {
        public string AF { get; set; }
        public string AFName { get; set; }
        public bool CanBeChangedItemDesc { get; set; }
        public ItemDescInfoDTO ItemDesc { get; set; }
        public ItemDescConfigDTO ItemDescConfig { get; set; }
        public string ItemName { get; set; }
        public bool ItemSerialNoDescRequired { get; set; }
        public bool ItemSizingChanged { get; set; }
        public bool ItemSizingRequired { get; set; }
        public double ItemSizingValue { get; set; }
        public bool ItemWiseAF { get; set; }
        public bool ItemWiseDesc { get; set; }
        public bool PickDescFromItemMast { get; set; }
        public int SrNo { get; set; }
        public int VchType { get; set; }
        public long tmpVSCode { get; set; }
    }
}
