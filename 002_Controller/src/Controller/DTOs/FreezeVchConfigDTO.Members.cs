using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The FreezeVchConfigDTO members the program reads and sets.
    /// </summary>
    public partial class FreezeVchConfigDTO
    {
        public bool Frze { get { return IsFreezSrcoped; } set { IsFreezSrcoped = value; } }
        /// <summary>Not serialized: the list is kept once, as VchSrciesWiseToFreze (read back twice it doubled).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<SeriesWiseFrzeDTO> FrzeCol { get { return VchSrciesWiseToFreze; } set { VchSrciesWiseToFreze = value; } }
        public DateTime FrzeDate { get { return ToFreezeDate; } set { ToFreezeDate = value; } }
        public PartialFreezeMode FrzeType { get { return FreezeMode; } set { FreezeMode = value; } }
    }
}
